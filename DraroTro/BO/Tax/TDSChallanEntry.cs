/*
 * Challan entry options: year range, employee count, and balance-tax and yearly switches.
 */
namespace DraroTro.BO.Tax
{
    public class TDSChallanEntry
    {
        public int EmpCount { get; set; }
        public bool empWithBalTax { get; set; }
        public int fromYear { get; set; }
        public int toYear { get; set; }
        public bool yearlyInfo { get; set; }
    }
}
