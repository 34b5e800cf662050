/*
 * Carries the identifiers used to ask about a transaction by its unique id.
 */
namespace DraroTro.BO.BankAPI
{
    public class TransactionInquiry
    {
        public string AGGRID { get; set; }
        public string CORPID { get; set; }
        public string UNIQUEID { get; set; }
        public string URN { get; set; }
        public string USERID { get; set; }
    }
}
