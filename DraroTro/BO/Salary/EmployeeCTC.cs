/*
 * Holds the options of a CTC report for the month forMnthYr: switches for annual, ESIC, PF and PT
 * figures and for excluding deductions, print and comma-format flags, notes, a payslip print flag
 * and macro templates.
 */
using System.Collections.Generic;

namespace DraroTro.BO.Salary
{
    public class EmployeeCTC
    {
        public bool AvoidPayTimeData { get; set; }
        /// <summary>
        /// CTCReportType is an int, not the CTCReportType enum, so comparing it with TABULAR_FORMAT
        /// needs an explicit cast.
        /// </summary>
        public int CTCReportType { get; set; }
        public bool ExcludeDeductions { get; set; }
        public bool IncludeAnnually { get; set; }
        public bool IncludeESIC { get; set; }
        public bool IncludePF { get; set; }
        public bool IncludePT { get; set; }
        public bool IsCTCCommaSeparated { get; set; }
        /// <summary>
        /// MacroTemplates has no initializer and stays null until assigned.
        /// </summary>
        public List<SpinePayCommon.BO.MacroTemplates> MacroTemplates { get; set; }
        public string Notes { get; set; }
        public string PrintInPayslipFlag { get; set; }
        public bool PrintLeftDate { get; set; }
        public bool PrintResigDate { get; set; }
        public int forMnthYr { get; set; }
    }
}
