using System.Collections.Generic;

namespace SpinePayCommon.BO
{
    /// <summary>
    /// A field of a page (a column of a table) with its caption, as the PageField table holds it;
    /// also used to name the columns a report or grid selects.
    /// </summary>
    public class PageField
    {
        public static class ColumnGroupName
        {
            public const string ALLOWSAL = "ALLOWSAL";
            public const string EmpInfo = "EmpInfo";
        }

        public static class ColumnType
        {
            public const string SALARY = "SALARY";
        }

        public bool AllowToWriteCustomQuery { get; set; }
        public string ColType { get; set; }
        public string DefaultCaption { get; set; }
        public string FieldCaption { get; set; }
        public int FieldId { get; set; }
        public string FieldName { get; set; }
        public string FieldSize { get; set; }
        public string FieldValue { get; set; }
        public int GridDisp { get; set; }
        public int GridOrder { get; set; }
        public bool Groupby { get; set; }
        public int? IsActive { get; set; }
        public bool isAdditionalIndex { get; set; }
        public int IsMendatory { get; set; }
        public string KeyInfo { get; set; }
        public List<string> lstCalcFieldTables { get; set; }
        public FieldType objFieldType { get; set; }
        public string RefTabName { get; set; }
        public bool RowTotal { get; set; }
        public string SearchText { get; set; }
        public bool Sorting { get; set; }
        public string TabName { get; set; }
    }
}
