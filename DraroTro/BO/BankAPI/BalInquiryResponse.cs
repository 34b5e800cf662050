/*
 * Holds the effective balance in the reply, kept as text.
 */
namespace DraroTro.BO.BankAPI
{
    public class BalInquiryResponse
    {
        public string EFFECTIVEBAL { get; set; }
    }
}
