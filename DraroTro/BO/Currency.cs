/*
 * Names a currency and the unit words for its two parts, with an int retire flag.
 */
namespace DraroTro.BO
{
    public class Currency
    {
        public int CurrencyId { get; set; }
        public string CurrencyName { get; set; }
        public int IsRetire { get; set; }
        public string PaisaUnitName { get; set; }
        public string RupeeUnitName { get; set; }
    }
}
