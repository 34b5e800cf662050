/*
 * Carries a report's scope as plain properties with no checks. Nothing here stops a caller from
 * setting conflicting flags together, such as both Supplementary options or both arrears options.
 */
namespace SpinePayCommon.BO
{
    /// <summary>
    /// What a salary report or payslip covers: the month-year range, the batch, and which
    /// amounts (master, arrears, supplementary, final settlement) it takes.
    /// </summary>
    public class ReportFilters
    {
        public bool ArrearsAdjustIn { get; set; }
        public bool ArrearsPaidIn { get; set; }
        public bool BaseOnFreezeActual { get; set; }
        public bool BaseOnMasterActual { get; set; }
        public bool BaseOnMasterLatest { get; set; }
        public int BatchId { get; set; }
        public bool DailySupplementary { get; set; }
        public int empCode { get; set; }
        public string EmpFreeze_UnFreeze { get; set; }
        public bool ExclusiveAmt { get; set; }
        /// <summary>
        /// The month-year bounds are ints, like PaySlipFilter's FrmMnthYr and ToMnthYr, and default
        /// to zero when unset.
        /// </summary>
        public int fromMnth_year { get; set; }
        public bool GetArrearsPayslipData { get; set; }
        public bool GetFinalSettlementData { get; set; }
        public bool GetSupplementaryPayslipData { get; set; }
        public bool GetYearlyPayslip { get; set; }
        /// <summary>
        /// A new instance starts with InclusiveAmt true while every other flag starts false, so
        /// inclusive amounts apply unless a caller clears the flag. ExclusiveAmt is a separate flag
        /// and does not reset it.
        /// </summary>
        public bool InclusiveAmt { get; set; } = true;
        public bool IsPaidIn { get; set; }
        /// <summary>
        /// Has no initializer, so it stays null until a caller sets it.
        /// </summary>
        public DraroTro.BO.Tax.TaxProjectionFilters objTaxProjectionFilters { get; set; }
        public string payMode { get; set; }
        public int PayslipType { get; set; }
        public bool PrintArrearsSeparate { get; set; }
        public int PrintInPayslip { get; set; }
        public bool PrintSupplementarySeparate { get; set; }
        public bool ShowArrearColumn { get; set; }
        public bool ShowSupplementaryColumn { get; set; }
        public bool shwMonthWisePaySlip { get; set; }
        public bool Supplementary { get; set; }
        public bool SupplementaryFnF { get; set; }
        public int toMnth_year { get; set; }
    }
}
