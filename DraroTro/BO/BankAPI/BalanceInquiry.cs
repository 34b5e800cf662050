/*
 * Carries the account number whose balance is requested.
 */
namespace DraroTro.BO.BankAPI
{
    public class BalanceInquiry
    {
        public string ACCOUNTNO { get; set; }
    }
}
