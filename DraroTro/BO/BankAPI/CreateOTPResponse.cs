/*
 * Holds the unique id in an OTP reply.
 */
namespace DraroTro.BO.BankAPI
{
    public class CreateOTPResponse
    {
        public string UNIQUEID { get; set; }
    }
}
