/*
 * Tax projection options: employee code, year range, end month, and negative tax and reimbursement
 * switches.
 */
namespace DraroTro.BO.Tax
{
    public class TaxProjectionFilters
    {
        public int empcode { get; set; }
        public int FromYear { get; set; }
        public bool NegativeTax { get; set; }
        public int ToMonth { get; set; }
        public int ToYear { get; set; }
        public bool Reimbursement { get; set; }
    }
}
