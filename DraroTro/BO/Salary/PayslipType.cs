namespace DraroTro.BO.Salary
{
    /// <summary>
    /// ReportFilters.PayslipType: 0 the regular payslip, 1 the supplementary (month-wise) one; 2 and 3 are the
    /// supplementary payslips that the DAL reads by mnth_year.
    /// </summary>
    public enum PayslipType
    {
        Payslip = 0,
        SalSupp = 1,
        SupplementaryMonthlyPayslip = 2,
        RegularSupplementaryMonthlyPayslip = 3
    }
}
