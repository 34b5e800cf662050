/*
 * One log row: serial number, employee code, company id and template name.
 */
namespace DraroTro.BO
{
    public class LetterMailLog
    {
        public int SrNo { get; set; }
        public int Emp_Code { get; set; }
        public int CompId { get; set; }
        public string TemplateName { get; set; }
    }
}
