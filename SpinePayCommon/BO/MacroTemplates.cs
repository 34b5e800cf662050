/*
 * Holds only a macro name, unlike MacroTemplate, which also carries the value.
 */
namespace SpinePayCommon.BO
{
    public class MacroTemplates
    {
        public string MacroName { get; set; }
    }
}
