namespace SpinePayCommon.BO
{
    /// <summary>A macro of a template (e.g. "@@emp_code") and the value it is replaced with.</summary>
    public class MacroTemplate
    {
        public string MacroField { get; set; }
        public string MacroName { get; set; }
        public string MacroTabName { get; set; }
        public object MacroValue { get; set; }
    }
}
