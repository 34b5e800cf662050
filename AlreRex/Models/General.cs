using System;
using System.Web;
using System.Web.Mvc;
using SylaTec;
using System.Security.Cryptography;
using DraroTro.BO;
using DraroTro.BLL;
using SpinePayCommon.BO;
using System.Configuration;
using SpinePayCommon.BLL;
using AlreRex.Models;

namespace AlreRex.Models
{
    /// <summary>
    /// Class to hold all general methods and variables
    /// </summary>
    public class General
    {
        /// <summary>
        /// Message type
        /// </summary>
        public enum Msg : int
        {
            Error = 0,
            Info
        }

        /// <summary>
        /// constant to set errors in model - error field
        /// </summary>
        private const string ErrorMsgField = "ErrMsg";

        /// <summary>
        /// constant to set errors in model - info field
        /// </summary>
        private const string InfoMsgField = "InfoMsg";

        /// <summary>
        /// Function to set error or information message in model state dictionary
        /// </summary>
        /// <param name="msg">Message to set</param>
        /// <param name="msgType">Type of message</param>
        /// <param name="modelState">Model state dictionary</param>
        public static void ShowMsg(string msg, Msg msgType, ModelStateDictionary modelState)
        {
            // Compares enum names, so any value other than Error or Info adds nothing to the model
            // state.
            if (Enum.GetName(typeof(Msg), msgType) == Enum.GetName(typeof(Msg), Msg.Error))
                modelState.AddModelError(ErrorMsgField, msg);
            else if (Enum.GetName(typeof(Msg), msgType) == Enum.GetName(typeof(Msg), Msg.Info))
                modelState.AddModelError(InfoMsgField, msg);
        }

        /// <summary>
        /// Function to set page title, which will contain -
        /// Module name to be added, Module name to be deleted, Module details, Add Module, Edit Module and Modulewise list
        /// </summary>
        /// <param name="moduleName">Module name</param>
        /// <param name="action">Action method name</param>
        /// <returns>Page title</returns>
        public static string SetTitle(string moduleName, string action)
        {
            // Null becomes empty, so a null module or action never throws here.
            moduleName = Convert.ToString(moduleName ?? "").Trim();
            action = Convert.ToString(action ?? "").Trim();

            string sTitle = string.Empty;

            // At most two passes: the first tries the action as given, the second tries the short
            // action found after the first pass.
            for (int i = 0; (sTitle == string.Empty && i < 2); i++)
            {
                switch (action.ToLower())
                {
                    case "list":
                    case "delete":
                    case "index":
                        // The trailing space is part of the list title, e.g. "Employee ".
                        sTitle = string.Format("{0} ", moduleName);
                        break;
                    case "add":
                        sTitle = string.Format("Add {0}", moduleName);
                        break;
                    case "edit":
                        sTitle = string.Format("Edit {0}", moduleName);
                        break;
                    case "details":
                        sTitle = string.Format("{0} Details", moduleName);
                        break;
                }

                // An action like "ListEmployee" for module "Employee" is reduced to "list"; spaces
                // in the module name are removed first, so "Pay Slip" matches "addpayslip".
                if ((sTitle == string.Empty && i == 0))
                {
                    if (string.Format("list{0}", moduleName.Replace(" ", "").ToLower()) == action.ToLower())
                        action = "list";
                    else if (string.Format("add{0}", moduleName.Replace(" ", "").ToLower()) == action.ToLower())
                        action = "add";
                    else if (string.Format("edit{0}", moduleName.Replace(" ", "").ToLower()) == action.ToLower())
                        action = "edit";
                    else if (string.Format("details{0}", moduleName.Replace(" ", "").ToLower()) == action.ToLower())
                        action = "details";
                }
            }

            // Empty when the action matches neither a known word nor one of the module-suffixed
            // forms.
            return sTitle;
        }

        public static string ValidateEmailPatter()
        {
            string regularEx = "";
            // Returns whatever the skipEmailValidation setting holds, or null when it is not set.
            regularEx = ConfigurationManager.AppSettings["skipEmailValidation"];
            return regularEx;
        }

        public static SpineEssData.SpineEssData GetEssData(string userKey)
        {
            var essDataClass = new SpineEssData.SpineEssData();

            // Returns null when ValidateWebPay rejects the key, so callers must check before use.
            if (essDataClass.ValidateWebPay(userKey))
                return essDataClass;
            else
                return null;
        }
    }
}
