// Stand-in for the licence check (SpineEssData), which cannot be had here. It validates no
// licence key and always refuses: ValidateWebPay answers false for any key, and the licence
// details keep their defaults (nothing licensed). No key is made or accepted.
namespace SpineEssData
{
    public class SpineEssData
    {
        public int AmcExtentionDays { get; set; }
        public int ClientID { get; set; }
        public bool DonotAllowProcess { get; set; }
        public string ExpDate { get; set; }
        public bool isDemo { get; set; }
        public bool isSaasClient { get; set; }
        public bool isSaasClientOnPremise { get; set; }
        public bool MakerChecker { get; set; }
        public int MaxEmpCount { get; set; }
        public bool MultiGroup { get; set; }
        public int NoOfSubCompany { get; set; }
        public int StartMnthYear { get; set; }
        public bool TaxFebtoMarch { get; set; }
        public bool TaxProjEnableFormat2 { get; set; }

        /// <summary>Always false: the licence check refuses every key.</summary>
        public bool ValidateWebPay(string userKey)
        {
            return false;
        }
    }
}
