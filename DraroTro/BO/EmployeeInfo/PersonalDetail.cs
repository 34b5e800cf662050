/*
 * Holds nationality text plus the nationality and origin country kept under the PF_ prefix.
 */
namespace DraroTro.BO.EmployeeInfo
{
    public class PersonalDetail
    {
        public string Nationality { get; set; }
        public string PF_Nationality { get; set; }
        public string PF_OriginCountry { get; set; }
    }
}
