using SpinePayCommon.BO;

namespace DaldeNix.BO.ReportWriter
{
    /// <summary>
    /// Report writer filters of a cross-tab report: the row, sub-row and column field names.
    /// </summary>
    public class CrossTabReport : FilterAndFields
    {
        public string column { get; set; }
        public string row { get; set; }
        public string subRow { get; set; }
    }
}
