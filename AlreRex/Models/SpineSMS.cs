/*
 * Sends text messages through two HTTP gateways using RestSharp. SendSMS posts every field as a
 * query-string parameter to an endpoint read from configuration. SendWhatApp posts a JSON body
 * with a bearer token asynchronously. Both strip tag-like markup from the message first and turn
 * any exception into a false return, so callers learn only success or failure, not why.
 */
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Text;
using System.Threading.Tasks;
using static System.Net.WebRequestMethods;

namespace AlreRex.Models
{
    public class SpineSMS
    {
        /// <summary>
        /// Read once, when the class is first used; the fallback applies only when the "SMS:URL"
        /// app setting is absent.
        /// </summary>
        public static readonly string apiBaseUrl = System.Configuration.ConfigurationManager.AppSettings["SMS:URL"] ?? "http://smsjust.com/blank/sms/user/urlsms.php";
        public const string userName = "SMS_USERNAME";
        public const string password = "SMS_PASSWORD";
        public const string senderid = "SENDERID";
        public const string ContentLength = "684";
        public const string Accept = "*/*";
        public const string host = "smsjust.com";
        public const string ContentType = "application/json";

        /// <summary>
        /// Sends an SMS message
        /// </summary>
        /// <param name="mobileNo">Mobile no</param>
        /// <param name="message">Sent message</param>
        public static bool SendSMS(string mobileNo, string message)
        {
            // Stays false through the catch, so any thrown error, such as a null message reaching
            // Regex.Replace, returns false.
            bool isSuccess = false;
            // The lazy pattern removes each tag separately, e.g. "Hi <b>there</b>" becomes "Hi
            // there"; a lone "<" with no closing ">" is kept.
            try
            {
                //for SMS there should no HTML tags :)
                message = System.Text.RegularExpressions.Regex.Replace(message, "<.*?>", string.Empty);

                var client = new RestClient("" + apiBaseUrl + "");

                var request = new RestRequest(Method.POST);
                request.AddHeader("Content-Length", ContentLength);
                request.AddHeader("Accept", Accept);
               
                // Credentials, sender and message all travel in the query string, where RestSharp
                // encodes them, so spaces or "&" in the message stay inside their parameter.
                request.AddParameter("username", userName, ParameterType.QueryString);
                request.AddParameter("pass", password, ParameterType.QueryString);
                request.AddParameter("senderid", senderid, ParameterType.QueryString); 
                request.AddParameter("dest_mobileno", mobileNo, ParameterType.QueryString); 
                request.AddParameter("message", message, ParameterType.QueryString);
                request.AddParameter("response", "Y", ParameterType.QueryString); 
                IRestResponse response = client.Execute(request);

                // Only the HTTP status is checked: IsSuccessful needs a completed transfer and a
                // 2xx status, and the response body is not read.
                if (response.IsSuccessful)
                {
                    isSuccess = true;
                }
                return isSuccess;
            }
            catch (Exception)
            {
                return isSuccess;
            }
        }

        /// <summary>
        /// Sends a WhatsApp message
        /// </summary>
        /// <param name="mobileNo">Mobile no</param>
        /// <param name="message">Sent message</param>
        /// <param name="countryCode">Country code</param>
        public static async Task<bool> SendWhatApp(string mobileNo, string message, string countryCode)
        {
            bool isSuccess=false;
            try
            {
                // Read on every call, unlike the SMS URL; the fallback applies when "WhatsApp:URL"
                // is missing.
                string baseUrl = System.Configuration.ConfigurationManager.AppSettings["WhatsApp:URL"] ?? "https://gate.whapi.cloud/messages/text";
                string authorizationToken= "Bearer WHAPI_TOKEN";

                //for SMS there should no HTML tags :)
                countryCode = string.IsNullOrWhiteSpace(countryCode) ? "91" : countryCode;
                // Plain concatenation with no trimming, e.g. code "91" and number "98765" give
                // "9198765".
                string phoneNumber = countryCode + mobileNo;
                message = System.Text.RegularExpressions.Regex.Replace(message, "<.*?>", string.Empty);


                var payload = new
                {
                    typing_time = 0,
                    to = phoneNumber,
                    body = message,
                };
                string jsonPayload = JsonConvert.SerializeObject(payload);
                // The UTF-8 byte count sets Content-Length, so non-ASCII text counts by bytes,
                // e.g. "é" adds 2.
                var byteArr = Encoding.UTF8.GetBytes(jsonPayload.ToString());
                var client = new RestClient(baseUrl);
                var request = new RestRequest("", Method.POST);
                request.AddHeader("Authorization", authorizationToken);
                request.AddHeader("Content-Type", ContentType);
                request.AddHeader("Content-Length", byteArr.Length.ToString()); // Optional
                request.AddHeader("Accept", ContentType); // Optional
                request.AddHeader("Host", "gate.whapi.cloud"); // Optional
                request.AddJsonBody(payload);
                var response = await client.ExecuteAsync(request);
                // A null response or a non-2xx status leaves the result false.
                if(response != null && response.IsSuccessful)
                {
                    isSuccess = true;
                }
                return isSuccess;
            }
            catch (Exception)
            {
                // Exceptions, such as a null message reaching Regex.Replace, end here and return
                // false.
                return isSuccess;
            }
        }
    }
}
