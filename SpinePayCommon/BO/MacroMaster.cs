namespace SpinePayCommon.BO
{
    /// <summary>
    /// One row of the MacroMaster table: a macro (MacroName, e.g. "@@emp_code") of a module's
    /// templates and the table field (TabName, FieldName) that fills it.
    /// </summary>
    public class MacroMaster
    {
        public string ColType { get; set; }
        public string FieldAlias { get; set; }
        public string FieldCaption { get; set; }
        public string FieldName { get; set; }
        public int FieldTypeId { get; set; }
        public string MacroName { get; set; }
        public string ModuleName { get; set; }
        public int Srno { get; set; }
        public string TabName { get; set; }
    }
}
