/*
 * Tax section with its exemption limit, head, details, starting year and active byte, plus old
 * limit and old active values.
 */
namespace DraroTro.BO.Tax
{
    public class TaxSection
    {
        public double ExeptionLimit { get; set; }
        public string FromFy { get; set; }
        public byte IsActive { get; set; }
        public double OldExeptionLimit { get; set; }
        public byte oldIsActive { get; set; }
        public string SectionDetails { get; set; }
        public string SectionHead { get; set; }
        public int SectionId { get; set; }
    }
}
