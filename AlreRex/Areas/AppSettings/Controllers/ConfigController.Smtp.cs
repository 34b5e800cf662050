/*
 * Runs the admin settings pages for the password policy, SMTP mail and an external API. After a
 * password policy save, it removes the password history or marks users to change password at next
 * login, depending on the saved values. SMTP values are read from and written to the site's
 * web.config, with one audit log entry for each changed field. API keys live in a separate XML
 * file at appConfigFile, which the private helpers rewrite by deleting a key and appending it
 * again. GetSetup loads setup rows through objAppSetUpManager, which it reassigns on each call,
 * and turns them into a dictionary keyed by SetupType and DisplayValue for the views.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Web.Configuration;
using System.Text;
using System.Web;
using System.Web.Mvc;
using System.Xml;
using SylaTec;
using SpinePayCommon.BO;
using SpinePayCommon.BLL;
using AlreRex.Models;

namespace AlreRex.Areas.AppSettings.Controllers
{
    public partial class ConfigController : Controller
    {
        /// <summary>
        /// This function save and display password policy
        /// </summary>
        /// <returns></returns>
        [MenuAccessFilter(UserAction.Add, 1)]
        [HttpPost]
        public ActionResult PasswordPolicy(List<SpinePayCommon.BO.AppSetUp> lstAppSetUp)
        {
            // SaveAppSetup reports success. The side effects below run only when it returns true,
            // but both branches reload the view from fresh GetSetup data, so the page shows what
            // is stored rather than what was posted.
            bool isSaved = SaveAppSetup(lstAppSetUp, appSetup_PasswordPolicy);
            if (isSaved)
            {
                UserPassPolicyManager userPassPolicyManager = new UserPassPolicyManager(objSpineUserIdentity);

                // delete history if history length set to zero
                int historyLength = Convert.ToInt32(AppSetUpManager.GetSetupValue(lstAppSetUp, "PasswordHistory"));
                if (historyLength == 0)
                {
                    // A new UserPassLog with no fields set is passed as the delete criteria; what
                    // it removes is decided inside DeleteUserPassLog.
                    SpinePayCommon.BO.UserPassLog objLog = new SpinePayCommon.BO.UserPassLog();
                    userPassPolicyManager.DeleteUserPassLog(objLog);
                }

                // set FirstLogFlag to Y if "Change Password on First Login" has value 1
                int changeOnFirstLogin = Convert.ToInt32(AppSetUpManager.GetSetupValue(lstAppSetUp, "FirstLogChangePass"));
                if (changeOnFirstLogin == 1)
                {
                    // UserId 1 is left out, so that account is never forced to change its
                    // password. The null-conditional operators let a null list fall through
                    // without looping.
                    var lsUserPassPolicyList = userPassPolicyManager.GetList()?.Where(a => a.UserId != 1)?.ToList();
                    if (lsUserPassPolicyList != null)
                    {
                        foreach (var item in lsUserPassPolicyList)
                        {
                            item.FirstLogFlag = "Y";
                            // Each record is saved on its own, so a failure partway leaves the
                            // earlier users already flagged.
                            userPassPolicyManager.Save(item);
                        }
                    }
                }

                return View(GetSetup(appSetup_PasswordPolicy));
            }
            else
                return View(GetSetup(appSetup_PasswordPolicy));
        }

        [MenuAccessFilter(UserAction.View, 1)]
        public ActionResult Smtp()
        {
            // Only Host, Port, UserName and EnableSsl are copied from mailSettings; the stored
            // password is never sent to the view.
            SpinePayCommon.BO.Helpers.SMTPSettings objSMTPSettings = new SpinePayCommon.BO.Helpers.SMTPSettings();

            System.Configuration.Configuration config = WebConfigurationManager.OpenWebConfiguration("~");
            var mailSettings = (System.Net.Configuration.MailSettingsSectionGroup)config.GetSectionGroup("system.net/mailSettings");

            objSMTPSettings.Host = mailSettings.Smtp.Network.Host;
            objSMTPSettings.Port = mailSettings.Smtp.Network.Port;
            objSMTPSettings.UserName = mailSettings.Smtp.Network.UserName;
            objSMTPSettings.EnableSsl = mailSettings.Smtp.Network.EnableSsl;

            // FromAddress is an appSettings key of web.config and may be absent, in which case the
            // view's default is kept.
            if (config.AppSettings.Settings["FromAddress"] != null)
            {
                objSMTPSettings.FromAddress = config.AppSettings.Settings["FromAddress"].Value;
            }
            return View(objSMTPSettings);
        }

        [MenuAccessFilter(UserAction.Add, 1)]
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Smtp(SpinePayCommon.BO.Helpers.SMTPSettings objSMTPSettings)
        {
            // Validate.InputString fills result with the validation message, which is shown after
            // "From" when the address is rejected.
            string result = "";

            System.Configuration.Configuration config = WebConfigurationManager.OpenWebConfiguration("~");
            var mailSettings = (System.Net.Configuration.MailSettingsSectionGroup)config.GetSectionGroup("system.net/mailSettings");

            //old Setup for compare
            string old_FromAddress = config.AppSettings.Settings["FromAddress"]?.Value;
            string old_Host = mailSettings.Smtp.Network.Host;
            int old_Port = mailSettings.Smtp.Network.Port;
            string old_UserName = mailSettings.Smtp.Network.UserName;
            string old_Password = mailSettings.Smtp.Network.Password;
            bool old_EnableSsl = mailSettings.Smtp.Network.EnableSsl;

            // These changes stay in memory until config.Save. If FromAddress fails validation,
            // nothing is written.
            mailSettings.Smtp.Network.Host = objSMTPSettings.Host;
            mailSettings.Smtp.Network.Port = objSMTPSettings.Port;
            mailSettings.Smtp.Network.UserName = objSMTPSettings.UserName;
            // a blank password field keeps the stored password
            string new_Password = string.IsNullOrEmpty(objSMTPSettings.Password) ? old_Password : objSMTPSettings.Password;
            mailSettings.Smtp.Network.Password = new_Password;
            mailSettings.Smtp.Network.EnableSsl = objSMTPSettings.EnableSsl;

            // Whether the email pattern is enforced depends on General.ValidateEmailPatter(): it
            // passes false when that returns "Y" and true otherwise.
            if (Validate.InputString(objSMTPSettings.FromAddress, ref result, true, false, false, 0, General.ValidateEmailPatter() == "Y" ? false : true, false))
            {

                if (config.AppSettings.Settings["FromAddress"] != null)
                {
                    config.AppSettings.Settings["FromAddress"].Value = objSMTPSettings.FromAddress;
                }
                else
                {
                    // Adding the key covers a web.config that had no FromAddress yet.
                    config.AppSettings.Settings.Add("FromAddress", objSMTPSettings.FromAddress);
                }


                try
                {
                    // Writing web.config makes ASP.NET restart the application, which is why the
                    // success toast warns that the session will expire. Log entries are written
                    // only after a successful save.
                    config.Save();
                    
                    StringBuilder logDetails = new StringBuilder();
                    // One UserLog object is reused, and its Remarks are overwritten before each
                    // AddLog call, so each changed field gives a separate entry prefixed with
                    // "SMTP Settings".
                    UserLog objUserLog = new UserLog
                    {
                        ActionId = (byte)SylaTec.AppAction.Add,
                        ModuleId = "SMTP Settings"
                    };

                    // A change is logged only when there was an earlier non-empty address, so
                    // setting FromAddress for the first time leaves no entry.
                    if (!string.IsNullOrEmpty(old_FromAddress) &
                        old_FromAddress != objSMTPSettings.FromAddress)
                    {
                        logDetails.Clear();
                        logDetails.Append("From Address changed from ");
                        logDetails.Append(old_FromAddress);
                        logDetails.Append(" to ");
                        logDetails.Append(objSMTPSettings.FromAddress);

                        objUserLog.Remarks = string.Format("{0} {1}", objUserLog.ModuleId, logDetails.ToString());
                        AddLog(objUserLog);
                    }

                    if (old_UserName != objSMTPSettings.UserName)
                    {
                        logDetails.Clear();
                        logDetails.Append("User Name changed from ");
                        logDetails.Append(old_UserName);
                        logDetails.Append(" to ");
                        logDetails.Append(objSMTPSettings.UserName);

                        objUserLog.Remarks = string.Format("{0} {1}", objUserLog.ModuleId, logDetails.ToString());
                        AddLog(objUserLog);
                    }


                    // A blank posted password kept old_Password, so this fires only when a new
                    // password was typed. The entry never records the password text.
                    if (old_Password != new_Password)
                    {
                        logDetails.Clear();
                        logDetails.Append("Password has been changed");

                        objUserLog.Remarks = string.Format("{0} {1}", objUserLog.ModuleId, logDetails.ToString());
                        AddLog(objUserLog);
                    }


                    if (old_Host != objSMTPSettings.Host)
                    {
                        logDetails.Clear();
                        logDetails.Append("Host changed from ");
                        logDetails.Append(old_Host);
                        logDetails.Append(" to ");
                        logDetails.Append(objSMTPSettings.Host);

                        objUserLog.Remarks = string.Format("{0} {1}", objUserLog.ModuleId, logDetails.ToString());
                        AddLog(objUserLog);
                    }

                    if (old_Port != objSMTPSettings.Port)
                    {
                        logDetails.Clear();
                        logDetails.Append("Port changed from ");
                        logDetails.Append(old_Port);
                        logDetails.Append(" to ");
                        logDetails.Append(objSMTPSettings.Port);

                        objUserLog.Remarks = string.Format("{0} {1}", objUserLog.ModuleId, logDetails.ToString());
                        AddLog(objUserLog);
                    }


                    if (old_EnableSsl != objSMTPSettings.EnableSsl)
                    {
                        logDetails.Clear();
                        logDetails.Append("Enable Ssl changed from ");
                        // Booleans are logged as Checked or Unchecked to match the form's
                        // checkbox. For example, false to true gives "Enable Ssl changed from
                        // Unchecked to Checked".
                        logDetails.Append(old_EnableSsl ? "Checked" : "Unchecked");
                        logDetails.Append(" to ");
                        logDetails.Append(objSMTPSettings.EnableSsl ? "Checked" : "Unchecked");
                        
                        objUserLog.Remarks = string.Format("{0} {1}", objUserLog.ModuleId, logDetails.ToString());
                        AddLog(objUserLog);
                    }

                    this.AddToastMessage("Success", string.Format("{0} Session will expire shortly.", SylaTec.Properties.Resources.AppSettingsSave), ToastType.Info);
                }
                catch (Exception)
                {
                    // Any exception from saving or logging lands here and shows the read-only
                    // message, whatever its real cause.
                    this.AddToastMessage("Error", "Failed to save configuration as file is in readonly mode.", ToastType.Error);
                }
            }
            else
                this.AddToastMessage("Error", string.Format("From {0}", result), ToastType.Error);

            return View(objSMTPSettings);
        }

        [MenuAccessFilter(UserAction.View, 1)]
        public ActionResult APIConfig()
        {
            SpinePayCommon.BO.Helpers.APIConfig objAPIConfig = new SpinePayCommon.BO.Helpers.APIConfig();

            // Each API1:ParamN value is stored as "name=value". For example, "id=42" gives
            // ParameterName "id" and ParameterValue "42".
            objAPIConfig.URL = ConfigurationManager.AppSettings["API1:URL"];

            string param1 = ConfigurationManager.AppSettings["API1:Param1"];
            objAPIConfig.ParameterName1 = param1?.Substring(0, param1.IndexOf("="));
            objAPIConfig.ParameterValue1 = param1?.Substring(param1.IndexOf("=") + 1);

            string param2 = ConfigurationManager.AppSettings["API1:Param2"];
            objAPIConfig.ParameterName2 = param2?.Substring(0, param2.IndexOf("="));
            objAPIConfig.ParameterValue2 = param2?.Substring(param2.IndexOf("=") + 1);

            string param3 = ConfigurationManager.AppSettings["API1:Param3"];
            objAPIConfig.ParameterName3 = param3?.Substring(0, param3.IndexOf("="));
            objAPIConfig.ParameterValue3 = param3?.Substring(param3.IndexOf("=") + 1);

            string param4 = ConfigurationManager.AppSettings["API1:Param4"];
            objAPIConfig.ParameterName4 = param4?.Substring(0, param4.IndexOf("="));
            objAPIConfig.ParameterValue4 = param4?.Substring(param4.IndexOf("=") + 1);

            string param5 = ConfigurationManager.AppSettings["API1:Param5"];
            objAPIConfig.ParameterName5 = param5?.Substring(0, param5.IndexOf("="));
            objAPIConfig.ParameterValue5 = param5?.Substring(param5.IndexOf("=") + 1);

            string param6 = ConfigurationManager.AppSettings["API1:Param6"];
            // Param6 and Param7 are written as "{Month}=MyMonth" and "{Year}=MyYear", so only the
            // text before "=" is read back.
            objAPIConfig.Month = param6?.Substring(0, param6.IndexOf("="));

            string param7 = ConfigurationManager.AppSettings["API1:Param7"];
            objAPIConfig.Year = param7?.Substring(0, param7.IndexOf("="));

            return View(objAPIConfig);
        }

        [MenuAccessFilter(UserAction.Add, 1)]
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult APIConfig(SpinePayCommon.BO.Helpers.APIConfig objAPIConfig)
        {

            // Each UpdateAppConfig call loads and saves the file separately, so an exception
            // partway leaves the keys before it already rewritten. Its message is shown as the
            // toast.
            try
            {
                UpdateAppConfig("API1:URL", objAPIConfig.URL);
                UpdateAppConfig("API1:Param1", string.Format("{0}={1}", objAPIConfig.ParameterName1, objAPIConfig.ParameterValue1));
                UpdateAppConfig("API1:Param2", string.Format("{0}={1}", objAPIConfig.ParameterName2, objAPIConfig.ParameterValue2));
                UpdateAppConfig("API1:Param3", string.Format("{0}={1}", objAPIConfig.ParameterName3, objAPIConfig.ParameterValue3));
                UpdateAppConfig("API1:Param4", string.Format("{0}={1}", objAPIConfig.ParameterName4, objAPIConfig.ParameterValue4));
                UpdateAppConfig("API1:Param5", string.Format("{0}={1}", objAPIConfig.ParameterName5, objAPIConfig.ParameterValue5));
                // The fixed suffix means Param6 and Param7 never reduce to an empty value, so
                // these keys are always written, even with a blank Month or Year.
                UpdateAppConfig("API1:Param6", string.Format("{0}=MyMonth", objAPIConfig.Month));
                UpdateAppConfig("API1:Param7", string.Format("{0}=MyYear", objAPIConfig.Year));

                this.AddToastMessage("Success", "Settings Saved successfully.", ToastType.Info);
                return View(objAPIConfig);
            }
            catch(Exception ex)
            {
                this.AddToastMessage("Error", ex.Message, ToastType.Error);
                return View(objAPIConfig);
            }
        }

        #region Common Method

        /// <summary>
        /// The key is always deleted first, so re-adding never leaves duplicates. A value that is
        /// null, empty or only "=" marks, such as "=" from a blank name and value, leaves the key
        /// removed.
        /// </summary>
        private void UpdateAppConfig(string key, string value)
        {
            DeleteAppConfig(key);

            if(!string.IsNullOrEmpty(value?.Replace("=", "")))
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(Server.MapPath(appConfigFile));

                XmlNode dElement = doc.DocumentElement;
                // The absolute path "/appSettings" matches only a root element named appSettings,
                // so the file is expected to have that as its document element.
                XmlNode appSettings = dElement.SelectSingleNode("/appSettings");
                XmlElement node = doc.CreateElement("add");
                node.SetAttribute("key", key);
                node.SetAttribute("value", value);
                appSettings.AppendChild(node);

                doc.Save(Server.MapPath(appConfigFile));
            }
                    
        }

        private void DeleteAppConfig(string key)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(Server.MapPath(appConfigFile));

            // The key is placed into the XPath text unescaped. Only the first matching add element
            // is removed.
            XmlNode node = doc.SelectSingleNode(string.Format("//appSettings/add[@key='{0}']", key));
            if (node != null)
            {
                node.ParentNode.RemoveChild(node);
                doc.Save(Server.MapPath(appConfigFile));
            }
        }

        /// <summary>
        /// Loads one module's setup rows, including the entries for the Reports server account.
        /// </summary>
        private Dictionary<string, AppSetUp> GetSetup(string forModule)
        {
            
            List<AppSetUp> lstAppSetUp = new List<AppSetUp>();
            objAppSetUpManager = new AppSetUpManager(objSpineUserIdentity);
            lstAppSetUp = objAppSetUpManager.GetList(forModule, true);

            // The Reports password is read here but left as stored; only the user name is
            // replaced.
            string reportsUserName = lstAppSetUp.Where(x => x.SetupType == AppSetUp.CommonSetupType.ServerUserName.ToString() && x.DisplayValue == "Reports").FirstOrDefault()?.SetupValue;      //UserName
            string reportsPass = lstAppSetUp.Where(x => x.SetupType == AppSetUp.CommonSetupType.ServerUserPass.ToString() && x.DisplayValue == "Reports").FirstOrDefault()?.SetupValue;     // Pass
            if (!string.IsNullOrWhiteSpace(reportsUserName))
            {
                // The decrypted user name overwrites SetupValue on the same list element, so the
                // dictionary built below carries the decrypted text rather than the stored one.
                lstAppSetUp.Where(x => x.SetupType == AppSetUp.CommonSetupType.ServerUserName.ToString() && x.DisplayValue == "Reports").FirstOrDefault().SetupValue = SylaTec.GlobalFunctions.SpineDecrypt(SylaTec.GlobalFunctions.getHashKey(SylaTec.GlobalFunctions._DOTNETCOSNT), reportsUserName);
            }

            return GetDictionaryObj(lstAppSetUp);
        }

        /// <summary>
        /// Overload for several modules; it does no decryption of the Reports entries.
        /// </summary>
        Dictionary<string, AppSetUp> GetSetup(List<string> forModule)
        {
            List<AppSetUp> lstAppSetUp = new List<AppSetUp>();
            objAppSetUpManager = new AppSetUpManager(objSpineUserIdentity);
            lstAppSetUp = objAppSetUpManager.GetList(forModule, true);
            return GetDictionaryObj(lstAppSetUp);
        }

        /// <summary>
        /// A null list gives a null dictionary. The key joins SetupType and DisplayValue, for
        /// example "ServerUserName_Reports". When two rows share a key, the first one wins and
        /// later ones are skipped.
        /// </summary>
        private Dictionary<string, AppSetUp> GetDictionaryObj(List<AppSetUp> lstAppSetUp)
        {
            Dictionary<string, AppSetUp> result = null;
            if (lstAppSetUp != null)
            {
                result = new Dictionary<string, AppSetUp>();
                foreach (var appSetting in lstAppSetUp)
                {
                    if (!result.Keys.Contains(string.Format("{0}_{1}", appSetting.SetupType, appSetting.DisplayValue)))
                    {
                        result.Add(string.Format("{0}_{1}", appSetting.SetupType, appSetting.DisplayValue), appSetting);
                    }
                }
            }
            return result;
        }

        #endregion

    }
}
