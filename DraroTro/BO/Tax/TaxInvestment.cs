/*
 * Investment heading under a tax section: description, details, section id, tax code, type,
 * payment type and type code.
 */
namespace DraroTro.BO.Tax
{
    public class TaxInvestment
    {
        public string InvDesc { get; set; }
        public string InvDetails { get; set; }
        public int SectionId { get; set; }
        public string TaxCode { get; set; }
        public string Type { get; set; }
        public string Type_Of_Payment { get; set; }
        public string TypeCode { get; set; }
    }
}
