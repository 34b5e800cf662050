/*
 * Runs the business rules for signatory records on top of SignatureDB: listing, loading,
 * validating, saving and deleting them, and writing an audit entry after each successful save or
 * delete. The constructor derives a company code once, and both the database object and the audit
 * lookup use it. Save sends input through ValidateData, which reports the first failing field
 * through the shared ErrorMsg field, and only then calls the database. Public methods catch every
 * exception, log it and return null or an error string, so callers check return values rather than
 * catching exceptions.
 */
using System;
using System.Data;
using System.Linq;
using System.Collections.Generic;
using SpinePayCommon.BO;

using DaldeNix.DAL.Tax;
using DraroTro.BO.Tax;
using SpinePayCommon.BLL;
using System.Web.UI.HtmlControls;
using FarPoint.Web.Spread;
using FarPoint.Web.Spread.Model;
using FarPoint.Web.Spread.Model.CoreModel;
using System.Reflection;
using SpinePayCommon.DAL;

namespace DaldeNix.BLL.Tax
{
    /// <summary>
    /// Holds per-user state (identity, company code, last error and last result), so each instance
    /// serves one user, and ErrorMsg carries text from a validation run into the Save call that
    /// started it.
    /// </summary>
    public class SignatureManager
    {
        #region Private Variables
        /// <summary>
        /// Define the Module Name
        /// </summary>
        public static string MODULENAME = "Signature Master";
        /// <summary>
        /// Passed to Type.GetType in every catch block so the logger receives this class's Type;
        /// the string must stay equal to the full class name, or Type.GetType returns null.
        /// </summary>
        private const string MYNAMESPACE = "DaldeNix.BLL.Tax.SignatureManager";
        private SignatureDB objSignatureDB = null;
        private SpineUserIdentity objSpineUserIdentity = null;
        public bool IsImport = false;
        /// <summary>
        /// Written by ValidateData through ref arguments and read by Save to pick the message it
        /// returns.
        /// </summary>
        private string ErrorMsg = "";
        /// <summary>
        /// Shared by Save and Delete to hold the database result; ValidateData declares its own
        /// local retVal that hides this field.
        /// </summary>
        private int retVal = 0;

        /// <summary>
        /// Set once in the constructor and reused for SignatureDB and for UserPageDB in AddLog.
        /// </summary>
        string mCompanyCode = string.Empty;
        #endregion

        #region Constructor
        public SignatureManager(SpineUserIdentity objSpineUserIdentity)
        {
            this.objSpineUserIdentity = objSpineUserIdentity;
            // The identity's CompanyCode is passed through SpineDecrypt with a key from
            // getHashKey, and every database object in this class is built from the result.
            mCompanyCode = SylaTec.GlobalFunctions.SpineDecrypt(SylaTec.GlobalFunctions.getHashKey(SylaTec.GlobalFunctions._DOTNETCOSNT), objSpineUserIdentity.CompanyCode);
            objSignatureDB = new SignatureDB(mCompanyCode);
        }
        #endregion

        #region Public Methods

        #region GetList
        public List<DraroTro.BO.Tax.Signature> GetList()
        {
            try
            {
                List<DraroTro.BO.Tax.Signature> lstSignature = null;
                // On success the list is handed back exactly as the database layer returns it.
                lstSignature = objSignatureDB.GetList();
                return lstSignature;
            }
            catch (Exception ex)
            {
                // On any exception the error is logged as a BLL exception and null is returned
                // instead of rethrowing.
                Type myType = Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Cannot fetch Signature list.", ex, myType, SylaTec.ExceptionHandler.ExceptionType.BLLException);
                return null;
            }
        }
        #endregion


        #region Save
        /// <summary>
        /// Returns an empty string on success, otherwise a message for display; lstPageField
        /// supplies captions and mandatory flags and may be null.
        /// </summary>
        public string Save(DraroTro.BO.Tax.Signature objSignature, List<PageField> lstPageField)
        {
            try
            {
                int mAction = 0;
                // Reset first so a result left by an earlier Save or Delete on this instance
                // cannot make a failed validation look like a success.
                retVal = 0;
                if (ValidateData(objSignature, lstPageField))
                {
                    // Read before the database call, so the add-or-edit choice reflects the id the
                    // caller passed: SignId 0 logs Add, and SignId 5 logs Edit.
                    mAction = objSignature.SignId;
                    retVal = objSignatureDB.Save(objSignature);
                }
                // When validation fails, retVal stays 0 and control falls to the else branch,
                // which returns the validation message.
                if (retVal >= 1)
                {
                    AddLog((mAction == 0) ? UserLog.UserLogMode.Add : UserLog.UserLogMode.Edit, objSignature);
                    return "";
                }
                else
                {
                    // An empty ErrorMsg means validation passed but the database returned less
                    // than 1, so the generic save error is shown.
                    if (ErrorMsg == string.Empty)
                        return SylaTec.Properties.Resources.SaveError;
                    else
                        return ErrorMsg;
                }
            }
            catch (Exception ex)
            {
                Type myType = Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Cannot save Signature master.", ex, myType, SylaTec.ExceptionHandler.ExceptionType.BLLException);
                return SylaTec.Properties.Resources.SaveError;
            }
        }
        public string Save(DraroTro.BO.Tax.Signature objSignature)
        {
            // Passing null makes ValidateData load the field definitions for the "SignatureMaster"
            // page itself.
            return Save(objSignature, null);
        }
        #endregion


        #region GetItem
        public DraroTro.BO.Tax.Signature GetItem(int SignId)
        {
            try
            {
                DraroTro.BO.Tax.Signature _objSignature = null;
                _objSignature = objSignatureDB.GetItem(SignId);
                return _objSignature;
            }
            catch (Exception ex)
            {
                Type myType = Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Cannot fetch Signature record.", ex, myType, SylaTec.ExceptionHandler.ExceptionType.BLLException);
                return null;
            }
        }
        #endregion

        #region Delete
        public string Delete(DraroTro.BO.Tax.Signature objSignature)
        {
            try
            {
                // A result of 1 or more counts as success; only then is a Delete audit entry
                // written.
                retVal = objSignatureDB.Delete(objSignature);
                if (retVal >= 1)
                {
                    AddLog(UserLog.UserLogMode.Delete, objSignature);
                    return "";
                }
                else
                {
                    return SylaTec.Properties.Resources.DeleteError;
                }
            }
            catch (Exception ex)
            {
                Type myType = Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Cannot delete Signature master.", ex, myType, SylaTec.ExceptionHandler.ExceptionType.BLLException);
                return SylaTec.Properties.Resources.DeleteError;
            }
        }
        #endregion

        #endregion

        #region Private Methods

        #region ValidateData
        /// <summary>
        /// Returns true only if every built-in string check and every user-defined mandatory check
        /// passes; on failure ErrorMsg holds the caption-prefixed reason for the first field that
        /// failed.
        /// </summary>
        private bool ValidateData(DraroTro.BO.Tax.Signature objSignature, List<PageField> lstPageField)
        {
            bool retVal = false;
            try
            {
                retVal = true;

                // Without caller-supplied definitions, captions and mandatory flags come from the
                // page field list for "SignatureMaster".
                if (lstPageField == null)
                {
                    PageFieldManager objPage = new PageFieldManager(objSpineUserIdentity);
                    lstPageField = objPage.GetList("SignatureMaster", false);
                }


                // The else-if chain stops at the first failing field, so only one message is
                // reported; the arguments vary by field, for example length 100 for names, 10 for
                // Pincode, Phone, Mobile and PanNo, 5 for STDCode and 50 for Email and Branch.
                if (!SylaTec.Validate.InputString(objSignature.SignName, ref ErrorMsg, true, true, true,100, false))
                {
                    retVal = false;
                    // The field's caption is put before the message from the validator; if no
                    // PageField matches, FieldCaption returns null and C# concatenation leaves
                    // just the message.
                    ErrorMsg = FieldCaption(lstPageField, "SignName") + ErrorMsg;
                }
                else if (!SylaTec.Validate.InputString(objSignature.SignFatherName, ref ErrorMsg, true, true, true, 100, false))
                {
                    retVal = false;
                    ErrorMsg = FieldCaption(lstPageField, "SignFatherName") + ErrorMsg;
                }
                else if (!SylaTec.Validate.InputString(objSignature.SignRelation, ref ErrorMsg, true, true, true, 100, false))
                {
                    retVal = false;
                    ErrorMsg = FieldCaption(lstPageField, "SignRelation") + ErrorMsg;
                }
                else if (!SylaTec.Validate.InputString(objSignature.SignDesig, ref ErrorMsg, true, true, true, 100, false))
                {
                    retVal = false;
                    ErrorMsg = FieldCaption(lstPageField, "SignDesig") + ErrorMsg;
                }
                else if (!SylaTec.Validate.InputString(objSignature.AuthoName, ref ErrorMsg, true, true, true, 100, false))
                {
                    retVal = false;
                    ErrorMsg = FieldCaption(lstPageField, "AuthoName") + ErrorMsg;
                }
                else if (!SylaTec.Validate.InputString(objSignature.AuthoDesig, ref ErrorMsg, true, true, true, 100, false))
                {
                    retVal = false;
                    ErrorMsg = FieldCaption(lstPageField, "AuthoDesig") + ErrorMsg;
                }
                else if (!SylaTec.Validate.InputString(objSignature.AuthoPlace, ref ErrorMsg, true, true, true, 100, false))
                {
                    retVal = false;
                    ErrorMsg = FieldCaption(lstPageField, "AuthoPlace") + ErrorMsg;
                }
                else if (!SylaTec.Validate.InputString(objSignature.AuthoTDS1, ref ErrorMsg, false, true, true, 100, false))
                {
                    retVal = false;
                    ErrorMsg = FieldCaption(lstPageField, "AuthoTDS1") + ErrorMsg;
                }
                else if (!SylaTec.Validate.InputString(objSignature.AuthoTDS2, ref ErrorMsg, false, true, true, 100, false))
                {
                    retVal = false;
                    ErrorMsg = FieldCaption(lstPageField, "AuthoTDS2") + ErrorMsg;
                }
                else if (!SylaTec.Validate.InputString(objSignature.AuthoSign, ref ErrorMsg, false, true, true, 100, false))
                {
                    retVal = false;
                    ErrorMsg = FieldCaption(lstPageField, "AuthoSign") + ErrorMsg;
                }
                else if (!SylaTec.Validate.InputString(objSignature.FlatNo, ref ErrorMsg, false, true, true, 100, false))
                {
                    retVal = false;
                    ErrorMsg = FieldCaption(lstPageField, "FlatNo") + ErrorMsg;
                }
                else if (!SylaTec.Validate.InputString(objSignature.Building, ref ErrorMsg, false, true, true, 100, false))
                {
                    retVal = false;
                    ErrorMsg = FieldCaption(lstPageField, "Building") + ErrorMsg;
                }
                else if (!SylaTec.Validate.InputString(objSignature.Road, ref ErrorMsg, false, true, true, 100, false))
                {
                    retVal = false;
                    ErrorMsg = FieldCaption(lstPageField, "Road") + ErrorMsg;
                }
                else if (!SylaTec.Validate.InputString(objSignature.Area, ref ErrorMsg, false, true, true, 100, false))
                {
                    retVal = false;
                    ErrorMsg = FieldCaption(lstPageField, "Area") + ErrorMsg;
                }
                else if (!SylaTec.Validate.InputString(objSignature.City, ref ErrorMsg, false, true, true, 100, false))
                {
                    retVal = false;
                    ErrorMsg = FieldCaption(lstPageField, "City") + ErrorMsg;
                }
                else if (!SylaTec.Validate.InputString(objSignature.State, ref ErrorMsg, false, true, true, 100, false))
                {
                    retVal = false;
                    ErrorMsg = FieldCaption(lstPageField, "State") + ErrorMsg;
                }
                else if (!SylaTec.Validate.InputString(objSignature.Pincode, ref ErrorMsg, false, true, true, 10, false))
                {
                    retVal = false;
                    ErrorMsg = FieldCaption(lstPageField, "Pincode") + ErrorMsg;
                }
                else if (!SylaTec.Validate.InputString(objSignature.STDCode, ref ErrorMsg, false, true, true, 5, false))
                {
                    retVal = false;
                    ErrorMsg = FieldCaption(lstPageField, "STDCode") + ErrorMsg;
                }
                else if (!SylaTec.Validate.InputString(objSignature.Email, ref ErrorMsg, false, false,true, 50, true))
                {
                    retVal = false;
                    ErrorMsg = FieldCaption(lstPageField, "Email") + ErrorMsg;
                }
                else if (!SylaTec.Validate.InputString(objSignature.Phone, ref ErrorMsg, false, true, true, 10, false))
                {
                    retVal = false;
                    ErrorMsg = FieldCaption(lstPageField, "Phone") + ErrorMsg;
                }
                else if (!SylaTec.Validate.InputString(objSignature.Mobile, ref ErrorMsg, false, true, true, 10, false))
                {
                    retVal = false;
                    ErrorMsg = FieldCaption(lstPageField, "Mobile") + ErrorMsg;
                }
                    
                    else if (!SylaTec.Validate.InputString(objSignature.Branch, ref ErrorMsg, false, true,true, 50, false))
                    {
                        retVal = false;
                        ErrorMsg = FieldCaption(lstPageField, "Branch") + ErrorMsg;
                    }
                    else if (!SylaTec.Validate.InputString(objSignature.PanNo, ref ErrorMsg, false, true, true, 10, false))
                    {
                        retVal = false;
                        ErrorMsg = FieldCaption(lstPageField, "PanNo") + ErrorMsg;
                    }
                    


                

                // The second phase runs only when every fixed check has passed.
                if (retVal)
                {
                    // These seven names are exactly the fields checked above with the first flag
                    // set to true, so they are left out of the mandatory pass that follows.
                    List<string> lstAlreadyValidated = new List<string> { "SignName", "SignFatherName", "SignRelation", "SignDesig", "AuthoName", "AuthoDesig", "AuthoPlace" };
                    // Keeps the page fields marked IsMendatory == 1 whose FieldName is not in the
                    // list above; names are compared exactly, including case.
                    List<PageField> lstToValidate = lstPageField.Where(a => a.IsMendatory == 1 && !lstAlreadyValidated.Exists(b=> b.Equals(a.FieldName))).ToList();

                    if (lstToValidate != null)
                    {
                        foreach (PageField item in lstToValidate)
                        {
                            // Looks up a Signature property named after the page field; the
                            // null-conditional gives null when no such property exists, and that
                            // field is then skipped.
                            var myType = objSignature.GetType().GetProperty(item.FieldName)?.PropertyType;

                            if (myType != null)
                            {
                                // Reads the current value by reflection and passes it with its
                                // type and caption to the user-defined mandatory check.
                                var myValue = objSignature.GetType().GetProperty(item.FieldName).GetValue(objSignature);                                
                                retVal = SylaTec.Validate.UserDefinedMandatory(item.FieldCaption, myType, myValue, ref ErrorMsg);
                                // Stops at the first mandatory failure so ErrorMsg keeps that
                                // field's message.
                                if (!retVal) break;
                            }

                        }
                    }
                }


            }
            catch (Exception ex)
            {
                Type myType = Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Validation failed for Signature master.", ex, myType, SylaTec.ExceptionHandler.ExceptionType.BLLException);
                // On an exception the message starts with a space and has no caption before it,
                // and validation reports failure.
                ErrorMsg = " failed to validate!";
                retVal = false;
            }
            return retVal;
        }
        #endregion


        #region FieldCaption
        private string FieldCaption(List<PageField> lstPageField, string FieldName)
        {
            // Returns the first PageField whose name matches exactly, or null through the
            // null-conditional when none matches.
            PageField objPage = lstPageField.Where(items => items.FieldName == FieldName).FirstOrDefault();
            return objPage?.FieldCaption;
        }
        #endregion


        #region AddLog
        /// <summary>
        /// Builds an audit entry for an add, edit or delete, with the signatory name in the
        /// remarks.
        /// </summary>
        private bool AddLog(UserLog.UserLogMode pAction, DraroTro.BO.Tax.Signature objSignature)
        {
            UserPageDB objUserPage = new UserPageDB(mCompanyCode);
            // The page header for "SignatureMaster" becomes both the ModuleId of the entry and the
            // start of its remarks, for example "<header> record edited : <SignName>".
            string ModuleId = objUserPage.GetPageHeader("SignatureMaster");
            UserLog objUserLog = new UserLog
            {
                UserId = objSpineUserIdentity.UserId,
                EntryTime = DateTime.Now,
                ModuleId = ModuleId,
                ActionId = (byte)pAction,
            };

            // Only Add, Edit and Delete set Remarks; any other mode leaves it unset.
            if (pAction == UserLog.UserLogMode.Add)
            {
                objUserLog.Remarks = objUserLog.ModuleId + " new record added : " + objSignature.SignName;
            }
            else if (pAction == UserLog.UserLogMode.Edit)
            {
                objUserLog.Remarks = objUserLog.ModuleId + " record edited : " + objSignature.SignName;
            }
            else if (pAction == UserLog.UserLogMode.Delete)
            {
                objUserLog.Remarks = objUserLog.ModuleId + " record deleted : " + objSignature.SignName;
            }

            UserLogManager objUserLogManager = new UserLogManager(objSpineUserIdentity);
            // Follows the same convention as this class's Save: an empty string from
            // UserLogManager.Save means the entry was stored.
            if (objUserLogManager.Save(objUserLog) == string.Empty)
                return true;
            else
                return false;
        }
        #endregion

        #endregion
    }
}
