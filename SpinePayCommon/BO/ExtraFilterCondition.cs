using System.Collections.Generic;

namespace SpinePayCommon.BO
{
    /// <summary>
    /// An extra SQL condition a report appends (" AND ..."), the values of its named parameters,
    /// and the tables the condition needs joined.
    /// </summary>
    public class ExtraFilterCondition
    {
        public Dictionary<string, object> fieldParameters { get; set; }
        public string FilterCondition { get; set; }
        public List<string> lstFilterCondTables { get; set; }
    }
}
