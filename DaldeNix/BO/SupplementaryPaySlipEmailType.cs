namespace DaldeNix.BO
{
    /// <summary>ReportFilters.PayslipType of a supplementary payslip (2 and 3 read by mnth_year).</summary>
    public enum SupplementaryPaySlipEmailType
    {
        Supplemetary = 1
    }
}
