namespace DraroTro.BO.BankAPI
{
    public class BalanceInquiry
    {
    }
}
