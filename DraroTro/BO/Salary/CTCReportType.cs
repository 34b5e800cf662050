namespace DraroTro.BO.Salary
{
    /// <summary>
    /// EmployeeCTC.CTCReportType; the CTC report code takes 2 as the tabular format.
    /// </summary>
    public enum CTCReportType
    {
        TABULAR_FORMAT = 2
    }
}
