/*
 * Options for a PF challan: company, month-year, gross salary code, and switches for arrears,
 * process, supplementary and PF.
 */
namespace DraroTro.BO.Tax
{
    public class PFChallan
    {
        public bool checkArrears { get; set; }
        public bool checkProcess { get; set; }
        public bool checkSupplementry { get; set; }
        public int CompId { get; set; }
        public int forMnthYear { get; set; }
        public string GrossSalCode { get; set; }
        public bool PfCheck { get; set; }
    }
}
