/*
 * A plain data carrier with no logic. It bundles a statement's bank, account, pay mode, salary
 * head and sort order with the same ReportFilters and StandardFilters types that FilterAndFields
 * and XLBuilder use.
 */
using DraroTro.BO;

namespace SpinePayCommon.BO
{
    /// <summary>A request for a salary payment or bank statement.</summary>
    public class GenerateStatement
    {
        public string AccBaseType { get; set; }
        public string BankAccNo { get; set; }
        public int BankId { get; set; }
        public string Compid { get; set; }
        public bool DoNotIncludeFNFEmp { get; set; }
        public bool IncludeNegativeRecords { get; set; }
        /// <summary>
        /// Neither filter object has an initializer, so both stay null until a caller sets them.
        /// </summary>
        public ReportFilters objReportFilters { get; set; }
        public StandardFilters objStandardFilters { get; set; }
        public string OrderBy { get; set; }
        public string PaymentSalaryHead { get; set; }
        public string PayMode { get; set; }
        public string SalaryType { get; set; }
        public string VariableCode { get; set; }
    }
}
