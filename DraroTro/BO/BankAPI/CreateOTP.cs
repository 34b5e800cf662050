/*
 * Carries the aggregator, corporate, user, URN and unique-id values for an OTP request.
 */
namespace DraroTro.BO.BankAPI
{
    public class CreateOTP
    {
        public string AGGRID { get; set; }
        public string AGGRNAME { get; set; }
        public string CORPID { get; set; }
        public string UNIQUEID { get; set; }
        public string URN { get; set; }
        public string USERID { get; set; }
    }
}
