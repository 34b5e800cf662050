/*
 * Wraps the constant-master data layer for one company: the constructor decrypts the user's
 * company code and builds a ConstantMasterDB for it, and each public method forwards to that
 * object. No public method other than the constructor lets an exception escape; each logs it
 * through ExceptionHandler and returns null or a fixed message instead. Save runs ValidateData
 * first, and ValidateData reads IsAddMode to decide whether a uniqueness check against stored rows
 * is needed. Writes report success as an empty string and failure as non-empty text.
 */
using System;
using System.Linq;
using System.Web;
using System.Data.SqlClient;
using System.Collections.Generic;
using DraroTro.BO.Salary;
using DaldeNix.DAL;
using SylaTec;

namespace DaldeNix.BLL
{
    public class ConstantMasterManager
    {
        private SpinePayCommon.BO.SpineUserIdentity objSpineUserIdentity;
        private const string MYNAMESPACE = "DaldeNix.BLL.ConstantMasterManager";
        /// <summary>
        /// Shared data-layer object bound to the decrypted company code; GetList(Filter) replaces
        /// it with a fresh instance, and later calls use that one.
        /// </summary>
        ConstantMasterDB objConstantMasterDB = null;

        /// <summary>
        /// Callers set this to true before saving a new entry so ValidateData also runs the
        /// duplicate check; it defaults to false, so edits skip it.
        /// </summary>
        public bool IsAddMode = false;

        int retVal = 0;
        /// <summary>
        /// Receives the message from Validate.InputString and keeps it between calls, so it can
        /// hold text from an earlier validation.
        /// </summary>
        String ErrorMsg = "";
        String mCompanyCode = string.Empty;


        public ConstantMasterManager(SpinePayCommon.BO.SpineUserIdentity objSpineUserIdentity)
        {
            this.objSpineUserIdentity = objSpineUserIdentity;
            // The stored company code is encrypted, so it is decrypted once here and reused for
            // every data-layer instance this manager creates.
            this.mCompanyCode = GlobalFunctions.SpineDecrypt(GlobalFunctions.getHashKey(GlobalFunctions._DOTNETCOSNT), objSpineUserIdentity.CompanyCode);
            objConstantMasterDB = new ConstantMasterDB(this.mCompanyCode);


        }

        public String Delete(ConstantMaster obj)
        {
            try
            {
                retVal = objConstantMasterDB.Delete(obj);
                // An empty string signals success; the caller treats any non-empty return as an
                // error to show.
                return "";
            }
            catch (Exception ex)
            {
                // MYNAMESPACE is this class's full name, so Type.GetType resolves it within this
                // assembly to tag the log entry.
                Type objErrorType = System.Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot delete Constant Master.", ex, objErrorType, ExceptionHandler.ExceptionType.BLL);
                return "Record not deleted.";
            }
        }

        public ConstantMaster GetItem(ConstantMaster obj)
        {
            try
            {
                return objConstantMasterDB.GetItem(obj);
            }
            catch (Exception ex)
            {
                Type objErrorType = System.Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch Constant Master record.", ex, objErrorType, ExceptionHandler.ExceptionType.BLL);
                // Callers must check for null, which here means the lookup failed and was logged.
                return null;
            }
        }

        public List<ConstantMaster> GetList(string pTabName, string pFieldName)
        {
            try
            {
                return objConstantMasterDB.GetList(pTabName, pFieldName);
            }
            catch (Exception ex)
            {
                Type objErrorType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch Constant Master list from fn GetList(string pTabName, string pFieldName).", ex, objErrorType, ExceptionHandler.ExceptionType.BLL);
                return null;
            }
        }

        public List<ConstantMaster> GetList(SylaTec.Filter objFilter)
        {
            List<ConstantMaster> objList = null;
            // Builds a new data-layer object before each filtered query instead of reusing the one
            // from the constructor.
            objConstantMasterDB = new ConstantMasterDB(this.mCompanyCode);
            try
            {
                objList = new List<ConstantMaster>();

                //Select Fields
                List<string> fldList = new List<string>();
                // Only these four columns are requested, so other properties of the returned items
                // keep their defaults.
                fldList.Add("FieldName");
                fldList.Add("TabName");
                fldList.Add("ItemText");
                fldList.Add("ItemVal");

                objList = objConstantMasterDB.GetList(objFilter, fldList);
                return objList;
            }
            catch (Exception ex)
            {
                Type objErrorType = System.Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch Constant Master list.", ex, objErrorType, ExceptionHandler.ExceptionType.BLL);
                return null;
            }
        }

        public String Save(ConstantMaster obj)
        {
            int result = 0;
            string errMsg = string.Empty;
            try
            {
                // The data layer is reached only when validation passes; otherwise the validation
                // message is returned unchanged and nothing is written.
                if (ValidateData(obj, ref errMsg) == true)
                {
                    result = objConstantMasterDB.Save(obj);
                    return "";
                }
                else
                    return errMsg;
            }
            catch (Exception ex)
            {
                Type objErrorType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot save Constant Master.", ex, objErrorType, ExceptionHandler.ExceptionType.BLL);
                return "Record not saved.";
            }
        }

        private bool ValidateData(ConstantMaster obj, ref string errMsg)
        {
            try
            {
                bool flag = true;
                // The uniqueness check runs before any field check and returns at once, so a
                // duplicate entry is reported even if its fields are also invalid.
                if (IsAddMode == true)
                {
                    if (objConstantMasterDB.IsRecordUnique(obj) == false)
                    {
                        errMsg = "Entry with same Table Name, FieldName and Item Text already exists.";
                        return false;
                    }
                }
                // The else-if chain stops at the first failing field, in the order FieldName,
                // ItemText, ItemVal, TabName; each gets the same Validate arguments, and its label
                // is prefixed to the returned message.
                if (Validate.InputString(obj.FieldName, ref ErrorMsg, true, true, true, 255, false, false, false, Validate.SpecialChar.NONE) == false)
                {
                    flag = false;
                    ErrorMsg = "Field Name" + ErrorMsg;
                }
                else if (Validate.InputString(obj.ItemText, ref ErrorMsg, true, true, true, 255, false, false, false, Validate.SpecialChar.NONE) == false)
                {
                    flag = false;
                    ErrorMsg = "Item Text" + ErrorMsg;
                }
                else if (Validate.InputString(obj.ItemVal, ref ErrorMsg, true, true, true, 255, false, false, false, Validate.SpecialChar.NONE) == false)
                {
                    flag = false;
                    ErrorMsg = "Item Value" + ErrorMsg;
                }
                else if (Validate.InputString(obj.TabName, ref ErrorMsg, true, true, true, 255, false, false, false, Validate.SpecialChar.NONE) == false)
                {
                    flag = false;
                    ErrorMsg = "Table Name" + ErrorMsg;
                }

                // errMsg is written only on failure, so a valid record leaves the caller's string
                // empty.
                if (flag == false)
                    errMsg = ErrorMsg;

                return flag;
            }
            catch (Exception ex)
            {
                Type objErrorType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot validate record in fn Validate.", ex, objErrorType, ExceptionHandler.ExceptionType.BLL);
                // A failure inside validation counts as invalid and sets errMsg, so Save returns
                // a non-empty message.
                errMsg = "Record not saved.";
                return false;
            }
        }
    }
}
