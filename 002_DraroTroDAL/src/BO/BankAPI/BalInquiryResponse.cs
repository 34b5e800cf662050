namespace DraroTro.BO.BankAPI
{
    public class BalInquiryResponse
    {
    }
}
