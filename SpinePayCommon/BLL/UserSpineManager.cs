using SylaTec;
using SpinePayCommon.BO;
using SpinePayCommon.BO.ListView;
using SpinePayCommon.DAL;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.SqlClient;
using System.Linq;

namespace SpinePayCommon.BLL
{
    /// <summary>
    /// Contains the business logic of the users of the application. Passwords are kept
    /// encrypted with GlobalFunctions.SpineEncrypt; the user's employee is chosen through
    /// Sngl_EmployeeID.
    /// </summary>
    public class UserSpineManager
    {
        private const string MYNAMESPACE = "SpinePayCommon.BLL.UserSpineManager";

        /// <summary>The page header of the users page, used as title and as log module.</summary>
        public static string MODULENAME = "Users";

        /// <summary>"Y" turns the e-mail pattern check off (appSettings skipEmailValidation).</summary>
        public string skipEmailValidation = "";

        private UserSpineDB objUserSpineDB = null;
        SpineUserIdentity objSpineUserIdentity = null;
        private string mCompanyCode = string.Empty;
        private string ErrorMsg = "";

        public UserSpineManager(SpineUserIdentity objSpineUserIdentity)
        {
            this.objSpineUserIdentity = objSpineUserIdentity;
            mCompanyCode = GlobalFunctions.SpineDecrypt(GlobalFunctions.getHashKey(GlobalFunctions._DOTNETCOSNT), objSpineUserIdentity.CompanyCode);
            objUserSpineDB = new UserSpineDB(mCompanyCode);
        }

        public UserSpine GetItem(int userId)
        {
            return objUserSpineDB.GetItem(userId);
        }

        public UserSpine GetItem(string userName)
        {
            return objUserSpineDB.GetItem(userName);
        }

        /// <summary>The user mapped to the employee, or null.</summary>
        public UserSpine GetItemByUserMapID(int userMapId)
        {
            return objUserSpineDB.GetItemByUserMapID(userMapId);
        }

        public List<UserSpineListView> GetUsersList()
        {
            return objUserSpineDB.GetUsersList();
        }

        /// <summary>
        /// The mail addresses of the users who made (isReviewer: reviewed) the proposed salary
        /// structures of the employees, with the employee code in UserMapCode.
        /// </summary>
        public List<UserSpine> GetUserEmailByEmpTCode(List<string> lstEmpTCode, bool isReviewer)
        {
            return objUserSpineDB.GetUserEmailByEmpTCode(lstEmpTCode, isReviewer);
        }

        /// <summary>True when another user than userId is already mapped to the employee.</summary>
        public bool CheckUserMapId(int userMapId, int userId)
        {
            return objUserSpineDB.CheckUserMapId(userMapId, userId);
        }

        /// <summary>The number of employees made by the user's employee that wait for the checker.</summary>
        public int CheckEmpPresenInMaker(int userId)
        {
            return objUserSpineDB.CheckEmpPresenInMaker(userId);
        }

        /// <summary>The database name (Initial Catalog) of the company's connection string.</summary>
        public string GetDataBaseNameFromConnectionString()
        {
            return new SqlConnectionStringBuilder(ConfigurationManager.ConnectionStrings[mCompanyCode].ConnectionString).InitialCatalog;
        }

        /// <summary>
        /// Checks and saves the user: name and password are required, the mail address must be
        /// valid, the name must be unused, and every active field marked mandatory in
        /// lstPageField must be filled. The password is stored encrypted and the user is mapped
        /// to the employee Sngl_EmployeeID. Returns an empty string on success, else the error.
        /// </summary>
        public string Save(UserSpine obj, List<PageField> lstPageField)
        {
            try
            {
                ErrorMsg = "";
                if (!Validate.InputString(obj.UserName, ref ErrorMsg, true, false, true, 50))
                {
                    return PageFieldManager.FieldCaption(lstPageField, "UserName", "User Name") + " " + ErrorMsg;
                }
                if (!Validate.InputString(obj.UserPass, ref ErrorMsg, true, false, true, 50))
                {
                    return PageFieldManager.FieldCaption(lstPageField, "UserPass", "Password") + " " + ErrorMsg;
                }
                if (!string.IsNullOrWhiteSpace(obj.Email) && !Validate.InputString(obj.Email, ref ErrorMsg, true, false, true, 80, skipEmailValidation == "Y" ? false : true))
                {
                    return PageFieldManager.FieldCaption(lstPageField, "Email", "Email") + " " + ErrorMsg;
                }
                if (lstPageField != null)
                {
                    foreach (PageField objPageField in lstPageField.Where(x => x.IsMendatory == 1 && x.IsActive != 0))
                    {
                        System.Reflection.PropertyInfo objProp = obj.GetType().GetProperty(objPageField.FieldName);
                        if (objProp != null && string.IsNullOrWhiteSpace(Convert.ToString(objProp.GetValue(obj, null))))
                        {
                            return string.Format(SylaTec.Properties.Resources.CannotBeBlank, objPageField.FieldCaption).TrimEnd(',');
                        }
                    }
                }
                if (objUserSpineDB.IsUserNameExist(obj.UserName, obj.UserId))
                {
                    return PageFieldManager.FieldCaption(lstPageField, "UserName", "User Name") + " " + obj.UserName + " already exists.";
                }

                bool isNew = obj.UserId == 0;
                obj.UserMapId = obj.Sngl_EmployeeID;
                string userPass = obj.UserPass;
                obj.UserPass = GlobalFunctions.SpineEncrypt(GlobalFunctions.getHashKey(GlobalFunctions._DOTNETCOSNT), userPass);
                int result = objUserSpineDB.Save(obj);
                obj.UserPass = userPass;
                if (result < 0)
                {
                    return string.Format(SylaTec.Properties.Resources.SaveError, obj.UserName);
                }

                AddLog(isNew ? UserLog.UserLogMode.Add : UserLog.UserLogMode.Edit,
                    string.Format("User {0} {1}", obj.UserName, obj.isChangePassword ? "changed password" : (isNew ? "added" : "edited")));
                return string.Empty;
            }
            catch (Exception ex)
            {
                Type type = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot save user.", ex, type, ExceptionHandler.ExceptionType.BLL);
                return string.Format(SylaTec.Properties.Resources.SaveError, obj.UserName);
            }
        }

        /// <summary>Deletes the user. Returns an empty string on success, else the error.</summary>
        public string Delete(UserSpine obj)
        {
            if (objUserSpineDB.Delete(obj.UserId) <= 0)
            {
                return string.Format(SylaTec.Properties.Resources.DeleteError, obj.UserName);
            }
            AddLog(UserLog.UserLogMode.Delete, string.Format("User {0} deleted", obj.UserName));
            return string.Empty;
        }

        private void AddLog(UserLog.UserLogMode pAction, string remarks)
        {
            UserLog objUserLog = new UserLog();
            objUserLog.UserId = objSpineUserIdentity.UserId;
            objUserLog.EntryTime = DateTime.Now;
            objUserLog.ModuleId = MODULENAME;
            objUserLog.ActionId = (byte)pAction;
            objUserLog.Remarks = remarks;
            new UserLogManager(objSpineUserIdentity).Save(objUserLog);
        }
    }
}
