using System.Collections.Generic;
using DraroTro.BO;

namespace SpinePayCommon.BO.Helpers
{
    /// <summary>
    /// A request to fill a bank/Excel template: the filters, the macros of its header and body,
    /// what data it takes in, and the macro values (dic) gathered for the file.
    /// </summary>
    public class XLBuilder
    {
        public List<string> bodyMacroList { get; set; }
        public Dictionary<string, string> dic { get; set; }
        public List<string> headerMacroList { get; set; }
        public bool includeAttendence { get; set; }
        public bool includeFNF { get; set; }
        public bool includeSalary { get; set; }
        public bool includeStructure { get; set; }
        public bool includeWPSCoverPage { get; set; }
        public List<string> macroList { get; set; }
        public string maxSrNo { get; set; }
        public ReportFilters objReportFilters { get; set; }
        public StandardFilters objStandardFilters { get; set; }
        public bool printDecimalPlace { get; set; }
        public string refNo { get; set; }
        public bool showTotal { get; set; }
        public List<string> sortingOrder { get; set; }
        public string totMacro { get; set; }
    }
}
