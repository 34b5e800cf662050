/*
 * Plain carrier of mail server settings with no logic; whoever fills it decides host, port, SSL
 * use and login credentials.
 */
namespace SpinePayCommon.BO.Helpers
{
    /// <summary>The mail server settings (system.net/mailSettings and appSettings "FromAddress").</summary>
    public class SMTPSettings
    {
        public bool EnableSsl { get; set; }
        public string FromAddress { get; set; }
        public string Host { get; set; }
        public string Password { get; set; }
        public int Port { get; set; }
        public string UserName { get; set; }
    }
}
