/*
 * Holds a transaction reply: status, error code, message, response text and the request and URN
 * references, all as text.
 */
namespace DraroTro.BO.BankAPI
{
    public class BankAPI_TransResponse_IC
    {
        public string ERRORCODE { get; set; }
        public string Message { get; set; }
        public string REQID { get; set; }
        public string RESPONSE { get; set; }
        public string STATUS { get; set; }
        public string URN { get; set; }
    }
}
