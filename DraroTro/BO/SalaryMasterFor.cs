namespace DraroTro.BO
{
    /// <summary>
    /// Passed as the tax projection's TaxRegimeEmp, whose default is 2.
    /// </summary>
    public enum SalaryMasterFor
    {
        Tax = 2
    }
}
