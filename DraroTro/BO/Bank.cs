/*
 * Pairs a bank's numeric id with its display name.
 */
namespace DraroTro.BO
{
    public class Bank
    {
        public int Bankid { get; set; }
        public string BankName { get; set; }
    }
}
