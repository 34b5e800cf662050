/*
 * Pairs a country id, held as text rather than a number, with its name.
 */
namespace DraroTro.BO
{
    public class Country
    {
        public string CountryId { get; set; }
        public string CountryName { get; set; }
    }
}
