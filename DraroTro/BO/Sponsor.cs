/*
 * Sponsor name and UAE id, with payer bank short name and PayerEID.
 */
namespace DraroTro.BO
{
    public class Sponsor
    {
        public string PayerBankShortName { get; set; }
        public int PayerEID { get; set; }
        public string SponsorId_UAE { get; set; }
        public string SponsorName { get; set; }
    }
}
