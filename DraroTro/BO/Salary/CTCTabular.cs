/*
 * Holds a tabular CTC report's header and content as two strings.
 */
namespace DraroTro.BO.Salary
{
    public class CTCTabular
    {
        public string TableContent { get; set; }
        public string TableHeader { get; set; }
    }
}
