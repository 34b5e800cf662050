using System.Collections.Generic;
using DraroTro.BO;

namespace SpinePayCommon.BO
{
    /// <summary>
    /// A report request: the employee filters, the fields (columns) to select, the report
    /// filters and any extra condition.
    /// </summary>
    public class FilterAndFields
    {
        public string AccBaseType { get; set; }
        public string CompCode { get; set; }
        public CurrentEmpFilter CurrentEmpFilter { get; set; }
        public ExtraFilterCondition ExtraFilterCondition { get; set; } = new ExtraFilterCondition();
        public StandardFilters Filters { get; set; } = new StandardFilters();
        public List<PageField> PageFieldList { get; set; } = new List<PageField>();
        public ReportFilters ReportFilters { get; set; } = new ReportFilters();
        public ReportTitle RpTitle { get; set; } = new ReportTitle();
    }
}
