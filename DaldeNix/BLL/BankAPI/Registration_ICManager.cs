using System;
using System.Configuration;
using System.Net;
using RestSharp;
using SylaTec;
using SpinePayCommon.BO;
using DraroTro.BO.BankAPI;
using DaldeNix.DAL.BankAPI;

namespace DaldeNix.BLL.BankAPI
{
    /// <summary>
    /// Business logic of the bank registrations (Registration_IC) and the calls to the bank's
    /// payment API that the payment batches make.
    /// </summary>
    public class Registration_ICManager
    {
        private const string MYNAMESPACE = "DaldeNix.BLL.BankAPI.Registration_ICManager";
        /// <summary>
        /// appSettings key holding the base address of the bank API; the action name ("Create",
        /// "TransactionOTP", "TransactionInquiry", "BalanceInquiry") is appended to it.
        /// </summary>
        public const string BANKAPIURLKEY = "BankAPI:URL";

        private Registration_ICDB objRegistration_ICDB = null;
        private SpineUserIdentity objSpineUserIdentity = null;
        private string mCompanyCode = string.Empty;

        public Registration_ICManager(SpineUserIdentity objSpineUserIdentity)
        {
            this.objSpineUserIdentity = objSpineUserIdentity;
            mCompanyCode = GlobalFunctions.SpineDecrypt(GlobalFunctions.getHashKey(GlobalFunctions._DOTNETCOSNT), objSpineUserIdentity.CompanyCode);
            objRegistration_ICDB = new Registration_ICDB(mCompanyCode);
        }

        /// <summary>
        /// The registration with the given ID; an object with ID 0 when there is none, null after
        /// a logged failure.
        /// </summary>
        public Registration_IC GetItem(int id)
        {
            try
            {
                return objRegistration_ICDB.GetItem(id);
            }
            catch (Exception ex)
            {
                Type t = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch Bank Registration details.", ex, t, ExceptionHandler.ExceptionType.SpineError);
                return null;
            }
        }

        /// <summary>
        /// Posts the JSON request to the bank API action and returns the JSON answer. When the
        /// address is not configured, the bank does not answer with 200 or the call fails, the
        /// ContactErrICICI message is returned, which the callers test for. logRequest writes the
        /// request and the answer to the error log.
        /// </summary>
        public static string BankAPIPost(string apiName, string jsonData, bool logRequest)
        {
            try
            {
                string baseUrl = ConfigurationManager.AppSettings[BANKAPIURLKEY];
                if (string.IsNullOrEmpty(baseUrl))
                {
                    return SylaTec.Properties.Resources.ContactErrICICI;
                }

                var client = new RestClient(baseUrl.TrimEnd('/') + "/" + apiName);
                var request = new RestRequest(Method.POST);
                request.AddHeader("Content-Type", "application/json");
                request.AddParameter("application/json", jsonData, ParameterType.RequestBody);
                IRestResponse response = client.Execute(request);

                if (logRequest)
                {
                    ExceptionHandler.ExceptionLog(String.Format("Bank API {0} request {1} : response {2} {3}", apiName, jsonData, (int)response.StatusCode, response.Content), null, Type.GetType(MYNAMESPACE), ExceptionHandler.ExceptionType.SpineWarning);
                }

                if (response.StatusCode == HttpStatusCode.OK && !string.IsNullOrEmpty(response.Content))
                {
                    return response.Content;
                }
                return SylaTec.Properties.Resources.ContactErrICICI;
            }
            catch (Exception ex)
            {
                Type t = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot post to the bank API (" + apiName + ").", ex, t, ExceptionHandler.ExceptionType.SpineError);
                return SylaTec.Properties.Resources.ContactErrICICI;
            }
        }

        /// <summary>
        /// Text shown for an error code that the bank answers; a code without its own text shows
        /// the bank's response word.
        /// </summary>
        public static string GetErrorMessage(string errorCode, string response)
        {
            switch ((errorCode ?? "").Trim().ToUpper())
            {
                case "107889":
                    return "Invalid OTP.";
                case "INSUFFICIENT BALANCE":
                    return "Insufficient balance in the debit account.";
                default:
                    return response;
            }
        }
    }
}
