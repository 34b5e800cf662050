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
        public ExtraFilterCondition ExtraFilterCondition { get; set; }
        public StandardFilters Filters { get; set; }
        public List<PageField> PageFieldList { get; set; }
        public ReportFilters ReportFilters { get; set; }
        public ReportTitle RpTitle { get; set; }
    }
}
