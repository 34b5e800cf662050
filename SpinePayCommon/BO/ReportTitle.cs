/*
 * Holds boolean flags and a batch name, with no logic. A new FilterAndFields creates this with
 * every print option false and BatchName null until a caller sets them.
 */
namespace SpinePayCommon.BO
{
    /// <summary>The print settings of a report (FilterAndFields.RpTitle).</summary>
    public class ReportTitle
    {
        public string BatchName { get; set; }
        /// <summary>
        /// CalcFieldRoundOff and CalcFieldRoundUp are separate flags, and nothing here stops both
        /// from being true.
        /// </summary>
        public bool CalcFieldRoundOff { get; set; }
        public bool CalcFieldRoundUp { get; set; }
        public bool CustFltCndFrClubAmt { get; set; }
        public bool ForGrossConsiderOnlyProcessAmt { get; set; }
        public bool isHDFCFormate { get; set; }
        public bool PrintDecimalPlaces { get; set; }
        public bool PrintEmployeeCode { get; set; }
        public bool PrintNoSeparator { get; set; }
        public bool PrintSerialNo { get; set; }
        public bool ShowColCntValgtZero { get; set; }
        public bool ShowColumnTotal { get; set; }
        public bool ShowRowTotal { get; set; }
        public bool ShowSalaryHeadWiseTotal { get; set; }
        public bool ShowSubTotal { get; set; }
    }
}
