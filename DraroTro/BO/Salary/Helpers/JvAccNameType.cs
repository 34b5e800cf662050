namespace DraroTro.BO.Salary.Helpers
{
    /// <summary>
    /// How journal voucher lines are named (JvFilters.DrAccountName / CrAccountName).
    /// </summary>
    public enum JvAccNameType
    {
        Employee,
        Grade,
        Aggregate,
        Bank
    }
}
