/*
 * A company master record made only of settable properties with no logic: names and codes, tax and
 * registration numbers, two sets of address parts, and a text member for each attachment document.
 */
namespace DraroTro.BO
{
    public class Company
    {
        public string Authorised { get; set; }
        public string BBCI_Doc { get; set; }
        public int BankId { get; set; }
        public string BusinessCategory { get; set; }
        public string CompAlias { get; set; }
        public string CompCode { get; set; }
        public string Logo1 { get; set; }
        /// <summary>
        /// CompId is the numeric id, while CompCode and CompAlias are text.
        /// </summary>
        public int CompId { get; set; }
        public string DDOCode { get; set; }
        public string EHSNo { get; set; }
        public string EHS_Attachment { get; set; }
        public string ESIC_Attachment { get; set; }
        public string EstaClass { get; set; }
        public string GST_Attachment { get; set; }
        public string Gstn { get; set; }
        /// <summary>
        /// IsDefault and IsRetire are ints, not bools, so any integer can be stored in them.
        /// </summary>
        public int IsDefault { get; set; }
        public int IsRetire { get; set; }
        public string MSME_Attachment { get; set; }
        public string OrgType { get; set; }
        public string PAN_Attachment { get; set; }
        public string PAOCode { get; set; }
        public string PF_Attachment { get; set; }
        public string PTREG_Attachment { get; set; }
        public string PTRegNo { get; set; }
        public string PayNxNo { get; set; }
        public string TAN_Attachment { get; set; }
        /// <summary>
        /// The T_ members form a second address split into flat, building, road, area, city and
        /// pin, kept apart from add1 to add3, city and pin_code.
        /// </summary>
        public string T_Address { get; set; }
        public string T_Area { get; set; }
        public string T_Building { get; set; }
        public string T_City { get; set; }
        public string T_FlatNo { get; set; }
        public string T_Pin { get; set; }
        public string T_Road { get; set; }
        public string UpgradeVersion { get; set; }
        public string add1 { get; set; }
        public string add2 { get; set; }
        public string add3 { get; set; }
        public string city { get; set; }
        public string com_name { get; set; }
        public string email { get; set; }
        public string pan_no { get; set; }
        public string phone { get; set; }
        public string pin_code { get; set; }
        public string stdcode { get; set; }
        public string tan_no { get; set; }
    }
}
