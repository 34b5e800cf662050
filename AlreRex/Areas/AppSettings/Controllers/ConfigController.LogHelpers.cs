/*
 * Helpers for the configuration controller that turn stored setting codes into display texts for
 * change logs, save user log entries stamped with the current user and time, and list which
 * section each app setting key belongs to. The two lookup helpers match codes against a list of
 * option items and return comma-joined texts, while AddLog reports success only when the save call
 * returns an empty string.
 */
using Newtonsoft.Json;
using SpinePayCommon.BLL;
using SpinePayCommon.BO;
using SpineDBHelper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Caching;
using System.Web.Mvc;
using FarPoint.Mvc.Spread;
using System.Configuration;
using System.Data;
using System.Net.Http;
using RestSharp;
using SylaTec;
namespace AlreRex.Areas.AppSettings.Controllers
{
    public partial class ConfigController : Controller
    {
        #region Setting Common Variable

        #region "Common Methods"
        /// <summary>
        /// Example: old "1" and new "2" with options 1→"Yes" and 2→"No" give "Yes,No"; an unmatched
        /// code leaves its side empty, and a null list gives ",".
        /// </summary>
        private string GetSetupOld_NewVal(string oldSetupVal, string newSetupVal, List<SelectListItem> lstOption)
        {
            string SetupOldVal = string.Empty;
            string SetupNewVal = string.Empty;
            if (lstOption != null)
            {
                foreach (var item in lstOption)
                {
                    if (oldSetupVal == item.Value)
                    {
                        SetupOldVal = item.Text;
                    }
                    if (newSetupVal == item.Value)
                    {
                        SetupNewVal = item.Text;
                    }
                    // Stops scanning once both texts are found; if either is never found, the
                    // whole list is scanned.
                    if (!string.IsNullOrEmpty(SetupOldVal) && !string.IsNullOrEmpty(SetupNewVal))
                    {
                        break;
                    }
                }
            }
            return SetupOldVal + "," + SetupNewVal;
        }

        /// <summary>
        /// Matching ignores case and each term gets a leading comma, so "a,b" yields
        /// ",TextA,TextB"; an unmatched term adds only a comma, and PayColVar must not be null
        /// because Split is called on it.
        /// </summary>
        private string GetPaymentColVariableName(string PayColVar, List<SelectListItem> lstOption)
        {
            string VariableName = "";
            string[] PayCol = PayColVar.Split(',');
            foreach (string sterms in PayCol)
            {
                if (lstOption != null)
                    VariableName = VariableName + "," + lstOption.Where(a => a.Value.ToLower() == sterms.ToLower()).Select(a => a.Text).FirstOrDefault();
            }
            return VariableName;
        }
        #endregion


        #region App Setting
        /// <summary>
        /// Sets the user id and entry time on the caller's object before saving it.
        /// </summary>
        private bool AddLog(UserLog objUserLog)
        {
            //Fill user log entity
            objUserLog.UserId = objSpineUserIdentity.UserId;
            objUserLog.EntryTime = System.DateTime.Now;

            //Save Manager call for log
            UserLogManager objUserLogManager = new UserLogManager(objSpineUserIdentity);
            // The manager signals success with an empty string; any other text counts as failure.
            if (objUserLogManager.Save(objUserLog) == string.Empty)
            {
                return true;
            }
            else
            {
                return false;
            }
        }


        /// <summary>
        /// Maps each setting key to its section name; Add throws ArgumentException if DicAppSetup
        /// already holds one of these keys, so they must not be present beforehand.
        /// </summary>
        public Dictionary<string, string> GetAppSetup()
        {
            DicAppSetup.Add("RoundBasic", "Process");
            DicAppSetup.Add("RoundNetSalary", "Process");
            DicAppSetup.Add("UploadExpenseCol", "Process");
            DicAppSetup.Add("PaymentCol", "Process");
            DicAppSetup.Add("SubProcess", "Process");
            DicAppSetup.Add("HRAExemption", "Form16");
            DicAppSetup.Add("ConfirmMonths", "Masters");
            DicAppSetup.Add("ConfirmDays", "Masters");
            DicAppSetup.Add("EmpCodePrefixSett", "Masters");
            DicAppSetup.Add("EmpNameFormat", "Masters");
            DicAppSetup.Add("AbsLeaveType", "Leave");
            DicAppSetup.Add("EmpTANForm16Field", "Form16");
            DicAppSetup.Add("SetDefProcessDate", "Process");
            DicAppSetup.Add("KeepMinPercentAmtOfNetSal", "Process");
            DicAppSetup.Add("ConsiderTDSRate", "TaxProjection");
            DicAppSetup.Add("EmpCodeLength", "Masters");
            return DicAppSetup;
        }
        #endregion App Setting

        #region Setting Methods
        #endregion Setting Methods
        #endregion Setting Common Variable
    }
}
