namespace SpinePayCommon.BO
{
    /// <summary>Which settled (left) employees a report takes in.</summary>
    public enum EmpSettleType
    {
        None = 0,
        AcrossAll = 1,
        NormalInAndFail = 2,
        OnlyInCurrMonthSalary = 3
    }
}
