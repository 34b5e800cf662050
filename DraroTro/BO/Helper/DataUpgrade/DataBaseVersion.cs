/*
 * Bundles four string values: a lookup query, a function, a version and a country code; each
 * starts null.
 */
namespace DraroTro.BO.Helper.DataUpgrade
{
    public class DataBaseVersion
    {
        public string LookUpQuery { get; set; }
        public string Function { get; set; }
        public string Version { get; set; }
        public string CountryCode { get; set; }
    }
}
