/*
 * Manages per-employee tax and labour flags such as the 80D parent and spouse options, the yearly
 * tax-regime choices, the NRI, director and LWF markers, the occupation code, the staying-in city
 * class and the 80G cap. Reads go straight to EmployeeFlagSettingDB, which the constructor builds
 * with the decrypted company code. Save keeps only ticked rows, runs ValidateData on them and
 * saves each row on its own. After each successful save it compares the row with a snapshot taken
 * before the loop and writes one user-log entry per changed field through SaveLog. GetReportData
 * turns the same list into an all-text DataTable with Yes/No values for export.
 */
using System;
using System.Collections.Generic;
using DraroTro.BO;
using System.Linq;
using SpinePayCommon.BO;
using SylaTec;
using DraroTro.BO.Tax;
using SpinePayCommon.BLL;
using System.Data;

namespace DaldeNix.BLL.Tax
{
    public class EmployeeFlagSettingManager
    {
        /// <summary>
        /// Type name given to Type.GetType when an exception is logged, so each log entry carries
        /// this module's type.
        /// </summary>
        private const string MYNAMESPACE = "DaldeNix.BLL.Tax.EmployeeFlagSetting";
        /// <summary>
        /// Data-access object built once in the constructor and used by GetList, Save and
        /// GetReportData.
        /// </summary>
        private DaldeNix.DAL.Tax.EmployeeFlagSettingDB objEmployeeFlagSettingDB = null;
        private SpineUserIdentity objSpineUserIdentity = null;
        /// <summary>
        /// Built afresh on each GetReportData call. It is only used there, to read the staying-in
        /// lookup list.
        /// </summary>
        private SpinePayCommon.DAL.EntityConstantDB objEntityConstantDB = null;
        /// <summary>
        /// Holds the message from the last failed ValidateData check. Save returns it when it is
        /// not empty.
        /// </summary>
        string ErrorMsg = "";

        /// <summary>
        /// Written as ModuleId on every user-log entry that Save creates through SaveLog.
        /// </summary>
        public static string MODULENAME = "Employee Flag Setting";
        /// <summary>
        /// Company code in plain form, decrypted once from the identity and shared by both
        /// data-access objects.
        /// </summary>
        string mCompanyCode = string.Empty;
        /// <summary>
        /// The identity is kept for the user id on log entries and for creating UserLogManager. Its
        /// encrypted CompanyCode is decrypted with a key from GlobalFunctions before the DB object
        /// is made, so the constructor must finish before any other member is used.
        /// </summary>
        public EmployeeFlagSettingManager(SpineUserIdentity objSpineUserIdentity)
        {
            this.objSpineUserIdentity = objSpineUserIdentity;
            this.mCompanyCode = GlobalFunctions.SpineDecrypt(GlobalFunctions.getHashKey(GlobalFunctions._DOTNETCOSNT), objSpineUserIdentity.CompanyCode);
            objEmployeeFlagSettingDB = new DaldeNix.DAL.Tax.EmployeeFlagSettingDB(mCompanyCode, objSpineUserIdentity);
        }

        /// <summary>
        /// This funcation will return Employee Flag Setting
        /// </summary>
        /// <param name="objStandardFilters"></param>
        /// <returns></returns>

        public List<DraroTro.BO.Tax.EmployeeFlagSetting> GetList(StandardFilters objStandardFilters)
        {
            // Returns whatever list the DB layer gives for the filters. On any exception it logs
            // the error and returns null, so callers must test for null before use.
            List<EmployeeFlagSetting> lstEmployeeFlagSetting = null;
            try
            {
                lstEmployeeFlagSetting = new List<EmployeeFlagSetting>();
                lstEmployeeFlagSetting = objEmployeeFlagSettingDB.GetList(objStandardFilters);
                return lstEmployeeFlagSetting;
            }
            catch (Exception ex)
            {
                // The logged module type comes from MYNAMESPACE. The message marks this as a fetch
                // failure.
                Type moduleName = System.Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch Employee Flag Setting list.", ex, moduleName, ExceptionHandler.ExceptionType.UI);
                lstEmployeeFlagSetting = null;
                return null;
            }
        }

        /// <summary>
        /// Returns string.Empty when every ticked row saved, the validation message when validation
        /// stopped the save, and the resource SaveError text in all other cases, including an
        /// exception. An empty list also returns SaveError, because res is never set true.
        /// </summary>
        public string Save(List<EmployeeFlagSetting> lstEmployeeFlagSetting)
        {
            try
            {
                bool res = false;
                bool anyFailed = false;
                // A new, unset StandardFilters object is passed to the DB GetList below, so the
                // snapshot of old values is read under default filters.
                var virstual = new StandardFilters();
                // Only rows with IsChecked equal to 1 are validated, saved and logged. Unticked
                // rows are dropped here and never reach the database.
                lstEmployeeFlagSetting = lstEmployeeFlagSetting.Where(x => x.IsChecked == 1).ToList();
                // If any ticked row fails validation, nothing is saved. res stays false and the
                // method returns the ErrorMsg that ValidateData set.
                if (ValidateData(lstEmployeeFlagSetting))
                {
                    // Snapshot of stored values taken before any row is saved. The change log
                    // below compares each saved row against it rather than against the
                    // just-written data.
                    var oldData = objEmployeeFlagSettingDB.GetList(virstual);
                    foreach (EmployeeFlagSetting objEmployeeFlagSetting in lstEmployeeFlagSetting)
                    {
                        if (objEmployeeFlagSetting.IsChecked == 1)
                        {
                            // Each row is saved on its own with no shared transaction. res holds
                            // the outcome of this save and anyFailed records any failed save, so
                            // the return value shows whether every row succeeded.
                            res = objEmployeeFlagSettingDB.Save(objEmployeeFlagSetting);
                            if (!res)
                            {
                                anyFailed = true;
                            }

                            // Change logging runs only for rows whose save succeeded, so a failed
                            // row writes no log entries.
                            if (res)
                            {
                                // The old row is found by emp_code. Log entries use emp_t_code and
                                // emp_name from the new row.
                                var check = oldData.Where(x => x.emp_code == objEmployeeFlagSetting.emp_code).FirstOrDefault();
                                // Numeric flags are compared as strings. For example, an old value
                                // of 0 and a new value of 1 give "0" against "1", which differ, so
                                // SaveLog records the change as Unchecked to Checked.
                                if (!(Convert.ToString(check.Add80D).Equals(Convert.ToString(objEmployeeFlagSetting.Add80D))))
                                    if (((Convert.ToString(check.Add80D)) != null) && ((Convert.ToString(objEmployeeFlagSetting.Add80D)) != null))
                                        SaveLog("Extra Deduction For 80D & 80DDB (Parents Sr. Citizen)", Convert.ToString(check.Add80D), Convert.ToString(objEmployeeFlagSetting.Add80D), objEmployeeFlagSetting.emp_t_code, objEmployeeFlagSetting.emp_name, MODULENAME);
                                if (!(Convert.ToString(check.Add80D1).Equals(Convert.ToString(objEmployeeFlagSetting.Add80D1))))
                                    if (((Convert.ToString(check.Add80D1)) != null) && ((Convert.ToString(objEmployeeFlagSetting.Add80D1)) != null))
                                        SaveLog("Extra Deduction For 80D (Parents not Sr. Citizen)", Convert.ToString(check.Add80D1), Convert.ToString(objEmployeeFlagSetting.Add80D1), objEmployeeFlagSetting.emp_t_code, objEmployeeFlagSetting.emp_name, MODULENAME);
                                if (!(Convert.ToString(check.Add80DD).Equals(Convert.ToString(objEmployeeFlagSetting.Add80DD))))
                                    if (((Convert.ToString(check.Add80DD)) != null) && ((Convert.ToString(objEmployeeFlagSetting.Add80DD)) != null))
                                        SaveLog("DED Under 80DD (Serious Disability)", Convert.ToString(check.Add80DD), Convert.ToString(objEmployeeFlagSetting.Add80DD), objEmployeeFlagSetting.emp_t_code, objEmployeeFlagSetting.emp_name, MODULENAME);
                                if (!(Convert.ToString(check.Add80DSSR).Equals(Convert.ToString(objEmployeeFlagSetting.Add80DSSR))))
                                    if (((Convert.ToString(check.Add80DSSR)) != null) && ((Convert.ToString(objEmployeeFlagSetting.Add80DSSR)) != null))
                                        SaveLog("Extra Deduction For 80D & 80DDB (Parents Super Sr. Citizen)", Convert.ToString(check.Add80DSSR), Convert.ToString(objEmployeeFlagSetting.Add80DSSR), objEmployeeFlagSetting.emp_t_code, objEmployeeFlagSetting.emp_name, MODULENAME);
                                // A null desig on either side counts as an empty string for this
                                // test. So null against "" writes no log, while "" against "12"
                                // does.
                                if (!(check.desig ?? "").Equals(objEmployeeFlagSetting.desig ?? ""))
                                    if (((Convert.ToString(check.desig)) != null) && ((Convert.ToString(objEmployeeFlagSetting.desig)) != null))
                                        SaveLog("Occupational Classification of Employment (Code)", Convert.ToString(check.desig), Convert.ToString(objEmployeeFlagSetting.desig), objEmployeeFlagSetting.emp_t_code, objEmployeeFlagSetting.emp_name, MODULENAME);
                                // The "N" default is set after the row was already passed to the
                                // DB Save. It only affects this comparison and the log text: a
                                // null director flag compares as "N", not as a change to empty.
                                if (objEmployeeFlagSetting.IsDirector == null)
                                {
                                    objEmployeeFlagSetting.IsDirector = "N";
                                }
                                if (!(check.IsDirector ?? "").Equals(objEmployeeFlagSetting.IsDirector ?? ""))
                                    if (((Convert.ToString(check.IsDirector)) != null) && ((objEmployeeFlagSetting.IsDirector) != null))
                                        SaveLog("Is the employee a director or a person with substantial interest in the company", Convert.ToString(check.IsDirector), Convert.ToString(objEmployeeFlagSetting.IsDirector), objEmployeeFlagSetting.emp_t_code, objEmployeeFlagSetting.emp_name, MODULENAME);
                                // Each tax-regime year is checked and logged on its own. A user
                                // who flips two years in one save gets two log entries.
                                if (!(Convert.ToString(check.Taxregime_2021).Equals(Convert.ToString(objEmployeeFlagSetting.Taxregime_2021))))
                                    if (((Convert.ToString(check.Taxregime_2021)) != null) && ((Convert.ToString(objEmployeeFlagSetting.Taxregime_2021)) != null))
                                        SaveLog("Tax Regime 20-21", Convert.ToString(check.Taxregime_2021), Convert.ToString(objEmployeeFlagSetting.Taxregime_2021), objEmployeeFlagSetting.emp_t_code, objEmployeeFlagSetting.emp_name, MODULENAME);
                                if (!(Convert.ToString(check.Taxregime_2122).Equals(Convert.ToString(objEmployeeFlagSetting.Taxregime_2122))))
                                    if (((Convert.ToString(check.Taxregime_2122)) != null) && ((Convert.ToString(objEmployeeFlagSetting.Taxregime_2122)) != null))
                                        SaveLog("Tax Regime 21-22", Convert.ToString(check.Taxregime_2122), Convert.ToString(objEmployeeFlagSetting.Taxregime_2122), objEmployeeFlagSetting.emp_t_code, objEmployeeFlagSetting.emp_name, MODULENAME);
                                if (!(Convert.ToString(check.Taxregime_2223).Equals(Convert.ToString(objEmployeeFlagSetting.Taxregime_2223))))
                                    if (((Convert.ToString(check.Taxregime_2223)) != null) && ((Convert.ToString(objEmployeeFlagSetting.Taxregime_2223)) != null))
                                        SaveLog("Tax Regime 22-23", Convert.ToString(check.Taxregime_2223), Convert.ToString(objEmployeeFlagSetting.Taxregime_2223), objEmployeeFlagSetting.emp_t_code, objEmployeeFlagSetting.emp_name, MODULENAME);
                                if (!(Convert.ToString(check.Taxregime_2324).Equals(Convert.ToString(objEmployeeFlagSetting.Taxregime_2324))))
                                    if (((Convert.ToString(check.Taxregime_2324)) != null) && ((Convert.ToString(objEmployeeFlagSetting.Taxregime_2324)) != null))
                                        SaveLog("Tax Regime 23-24", Convert.ToString(check.Taxregime_2324), Convert.ToString(objEmployeeFlagSetting.Taxregime_2324), objEmployeeFlagSetting.emp_t_code, objEmployeeFlagSetting.emp_name, MODULENAME);
                                if (!(Convert.ToString(check.Taxregime_2425).Equals(Convert.ToString(objEmployeeFlagSetting.Taxregime_2425))))
                                    if (((Convert.ToString(check.Taxregime_2425)) != null) && ((Convert.ToString(objEmployeeFlagSetting.Taxregime_2425)) != null))
                                        SaveLog("Tax Regime 24-25", Convert.ToString(check.Taxregime_2425), Convert.ToString(objEmployeeFlagSetting.Taxregime_2425), objEmployeeFlagSetting.emp_t_code, objEmployeeFlagSetting.emp_name, MODULENAME);
                                if (!(Convert.ToString(check.Taxregime_2526).Equals(Convert.ToString(objEmployeeFlagSetting.Taxregime_2526))))
                                    if (((Convert.ToString(check.Taxregime_2526)) != null) && ((Convert.ToString(objEmployeeFlagSetting.Taxregime_2526)) != null))
                                        SaveLog("Tax Regime 25-26", Convert.ToString(check.Taxregime_2526), Convert.ToString(objEmployeeFlagSetting.Taxregime_2526), objEmployeeFlagSetting.emp_t_code, objEmployeeFlagSetting.emp_name, MODULENAME);
                                if (!(Convert.ToString(check.Taxregime_2627).Equals(Convert.ToString(objEmployeeFlagSetting.Taxregime_2627))))
                                    if (((Convert.ToString(check.Taxregime_2627)) != null) && ((Convert.ToString(objEmployeeFlagSetting.Taxregime_2627)) != null))
                                        SaveLog("Tax Regime 26-27", Convert.ToString(check.Taxregime_2627), Convert.ToString(objEmployeeFlagSetting.Taxregime_2627), objEmployeeFlagSetting.emp_t_code, objEmployeeFlagSetting.emp_name, MODULENAME);
                                // Same pattern as IsDirector: a null new value becomes "N" before
                                // comparison, so null and "N" are treated as equal.
                                if (objEmployeeFlagSetting.IsLwfManager == null)
                                {
                                    objEmployeeFlagSetting.IsLwfManager = "N";
                                }
                                if (!(check.IsLwfManager ?? "").Equals(objEmployeeFlagSetting.IsLwfManager ?? ""))
                                    if (((Convert.ToString(check.IsLwfManager)) != null) && ((objEmployeeFlagSetting.IsLwfManager) != null))
                                        SaveLog("LWF Manager", Convert.ToString(check.IsLwfManager), Convert.ToString(objEmployeeFlagSetting.IsLwfManager), objEmployeeFlagSetting.emp_t_code, objEmployeeFlagSetting.emp_name, MODULENAME);
                                // A null professional flag is normalised to "N" before the
                                // compare, and only after the row has been saved.
                                if (objEmployeeFlagSetting.IsProfessional == null)
                                {
                                    objEmployeeFlagSetting.IsProfessional = "N";
                                }
                                if (!(check.IsProfessional ?? "").Equals(objEmployeeFlagSetting.IsProfessional ?? ""))
                                    if (((Convert.ToString(check.IsProfessional)) != null) && ((objEmployeeFlagSetting.IsProfessional) != null))
                                        SaveLog("Professional Employee", Convert.ToString(check.IsProfessional), Convert.ToString(objEmployeeFlagSetting.IsProfessional), objEmployeeFlagSetting.emp_t_code, objEmployeeFlagSetting.emp_name, MODULENAME);
                                // A null supervisor flag is normalised to "N" before the compare
                                // and the log.
                                if (objEmployeeFlagSetting.IsSupervisor == null)
                                {
                                    objEmployeeFlagSetting.IsSupervisor = "N";
                                }
                                if (!(check.IsSupervisor ?? "").Equals(objEmployeeFlagSetting.IsSupervisor ?? ""))
                                    if (((Convert.ToString(check.IsSupervisor)) != null) && ((objEmployeeFlagSetting.IsSupervisor) != null))
                                        SaveLog("LWF Supervisor", Convert.ToString(check.IsSupervisor), Convert.ToString(objEmployeeFlagSetting.IsSupervisor), objEmployeeFlagSetting.emp_t_code, objEmployeeFlagSetting.emp_name, MODULENAME);
                                // A null NRI flag is normalised to "N" before the compare and the
                                // log.
                                if (objEmployeeFlagSetting.NRIFlag == null)
                                {
                                    objEmployeeFlagSetting.NRIFlag = "N";
                                }
                                if (!(check.NRIFlag ?? "").Equals(objEmployeeFlagSetting.NRIFlag ?? ""))
                                    if (((Convert.ToString(check.NRIFlag)) != null) && ((objEmployeeFlagSetting.NRIFlag) != null))
                                        SaveLog("NRI Employee", Convert.ToString(check.NRIFlag), Convert.ToString(objEmployeeFlagSetting.NRIFlag), objEmployeeFlagSetting.emp_t_code, objEmployeeFlagSetting.emp_name, MODULENAME);
                                if (!(Convert.ToString(check.pf_noncont).Equals(Convert.ToString(objEmployeeFlagSetting.pf_noncont))))
                                    if (((Convert.ToString(check.pf_noncont)) != null) && ((Convert.ToString(objEmployeeFlagSetting.pf_noncont)) != null))
                                        SaveLog("Physically Disable / Blind / Handicapped", Convert.ToString(check.pf_noncont), Convert.ToString(objEmployeeFlagSetting.pf_noncont), objEmployeeFlagSetting.emp_t_code, objEmployeeFlagSetting.emp_name, MODULENAME);
                                // The staying-in code is compared with null read as "". SaveLog
                                // then turns "M" into Metro Cities and any other code into Non
                                // Metro Cities.
                                if (!(check.stayingin ?? "").Equals(objEmployeeFlagSetting.stayingin ?? ""))
                                    if (((Convert.ToString(check.stayingin)) != null) && ((Convert.ToString(objEmployeeFlagSetting.stayingin)) != null))
                                        SaveLog("Staying In", Convert.ToString(check.stayingin), Convert.ToString(objEmployeeFlagSetting.stayingin), objEmployeeFlagSetting.emp_t_code, objEmployeeFlagSetting.emp_name, MODULENAME);
                                if (!(Convert.ToString(check.SpouseSrCitizen).Equals(Convert.ToString(objEmployeeFlagSetting.SpouseSrCitizen))))
                                    if (((Convert.ToString(check.SpouseSrCitizen)) != null) && ((Convert.ToString(objEmployeeFlagSetting.SpouseSrCitizen)) != null))
                                        SaveLog("Extra Deduction For 80D (Spouse Sr. Citizen)", Convert.ToString(check.SpouseSrCitizen), Convert.ToString(objEmployeeFlagSetting.SpouseSrCitizen), objEmployeeFlagSetting.emp_t_code, objEmployeeFlagSetting.emp_name, MODULENAME);
                                // The 80G cap is compared as a number and logged only when both
                                // old and new are non-zero. For example, 50 to 100 is logged as
                                // "changed from 50 to 100", but 0 to 50 writes no entry.
                                if (!(check.Sec80GCapPer == objEmployeeFlagSetting.Sec80GCapPer))
                                    if (((Convert.ToDouble(check.Sec80GCapPer)) != 0) && ((Convert.ToDouble(objEmployeeFlagSetting.Sec80GCapPer)) != 0))
                                        SaveLog("Cap % for Gross Income for 80G", Convert.ToString(check.Sec80GCapPer), Convert.ToString(objEmployeeFlagSetting.Sec80GCapPer), objEmployeeFlagSetting.emp_t_code, objEmployeeFlagSetting.emp_name, MODULENAME);
                                if (!(Convert.ToString(check.IsAdharPanLink).Equals(Convert.ToString(objEmployeeFlagSetting.IsAdharPanLink))))
                                    if (((Convert.ToString(check.IsAdharPanLink)) != null) && ((Convert.ToString(objEmployeeFlagSetting.IsAdharPanLink)) != null))
                                        SaveLog("Is Aadhar Pan Card Link", Convert.ToString(check.IsAdharPanLink), Convert.ToString(objEmployeeFlagSetting.IsAdharPanLink), objEmployeeFlagSetting.emp_t_code, objEmployeeFlagSetting.emp_name, MODULENAME);

                            }
                        }
                    }
                }
                // Success needs at least one save to have happened (res true) and none to have
                // failed (anyFailed false).
                if (res && !anyFailed)
                {
                    return (string.Empty);
                }
                else
                {
                    // An empty ErrorMsg means validation passed but a save failed, so the generic
                    // resource text is returned instead.
                    if (ErrorMsg == string.Empty)
                    {
                        return (SylaTec.Properties.Resources.SaveError);
                    }
                    else
                    {
                        return ErrorMsg;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception during the snapshot, the saves or the logging lands here. Rows
                // saved before the exception stay saved, since there is no shared transaction.
                Type moduleName = System.Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot save Employee Flag Setting.", ex, moduleName, ExceptionHandler.ExceptionType.UI);
                return (SylaTec.Properties.Resources.SaveError);
            }
        }

        /// <summary>
        /// This function will check all validation
        /// </summary>
        /// <param name="lstEmployeeFlagSetting"></param>
        /// <returns></returns>

        public bool ValidateData(List<EmployeeFlagSetting> lstEmployeeFlagSetting)
        {
            // Checks rows in list order and stops at the first row that fails. Returns false with
            // ErrorMsg set for that row, or true if all pass. An empty list returns true.
            try
            {
                bool result = true;
                foreach (EmployeeFlagSetting objEmployeeFlagSetting in lstEmployeeFlagSetting)
                {
                    // The three 80D parent options must not be combined in pairs. For example,
                    // Add80D1=1 with Add80D=1 fails on the first branch, even if Add80DSSR is also
                    // 1.
                    if (objEmployeeFlagSetting.Add80D1 == 1 && objEmployeeFlagSetting.Add80D == 1)
                    {
                        result = false;
                        ErrorMsg = "Please Select either Extra Deduction For 80D (Parents not Sr. Citizen) or Extra Deduction For 80D & 80DDB (Parents Sr. Citizen)";
                    }
                    else if (objEmployeeFlagSetting.Add80D1 == 1 && objEmployeeFlagSetting.Add80DSSR == 1)
                    {
                        result = false;
                        ErrorMsg = "Please Select either Extra Deduction For 80D (Parents not Sr. Citizen) or Extra Deduction For 80D & 80DDB (Parents Super Sr. Citizen)";
                    }
                    else if (objEmployeeFlagSetting.Add80D == 1 && objEmployeeFlagSetting.Add80DSSR == 1)
                    {
                        result = false;
                        ErrorMsg = "Please Select Extra Deduction For 80D & 80DDB (Parents Sr. Citizen) or Extra Deduction For 80D & 80DDB (Parents Super Sr. Citizen)";
                    }
                    else if (!Validate.InputString(Convert.ToString(objEmployeeFlagSetting.desig ?? "").Trim(), ref ErrorMsg, false, false, true, 2, false, false))
                    {
                        result = false;
                        ErrorMsg = ("Occupational Classification of Employment (Code)}") + ErrorMsg;

                    }
                    else if (!(objEmployeeFlagSetting.Sec80GCapPer == 50 || objEmployeeFlagSetting.Sec80GCapPer == 100))
                    {
                        result = false;
                        ErrorMsg = ("Cap % for Gross Income for 80G Should Be 100 Or 50") + ErrorMsg;
                    }
                    // Only one rule is reported per row, because the checks are an else-if chain.
                    // The first failing row ends the loop, so ErrorMsg names just that problem.
                    if (result == false)
                    {
                        break;
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                // On an exception, ErrorMsg is replaced with a generic text and false is returned,
                // so Save returns that text without saving anything.
                Type moduleName = System.Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Validation failed for employee flag setting.", ex, moduleName, ExceptionHandler.ExceptionType.UI);
                ErrorMsg = (" failed to validate!");
                return false;
            }
        }

        #region Save Log

        /// <summary>
        /// This funcation will Save User Log
        /// </summary>
        /// <param name="fieldname"></param>
        /// <param name="olditem"></param>
        /// <param name="newitem"></param>
        /// <param name="emp_t_code"></param>
        /// <param name="emp_name"></param>
        /// <param name="forModule"></param>

        private void SaveLog(string fieldname, string olditem, string newitem, string emp_t_code, string emp_name, string forModule)
        {
            // Writes one Modify entry to the user log, with a readable remark, only when both old
            // and new text are non-null. Three field names get special wording, and all others are
            // read as checkbox flags.
            if (((olditem) != null) && (newitem != null))
            {
                UserLog objUserLog = null;
                // A new UserLogManager is made per entry from the stored identity. Each call saves
                // one UserLog record.
                UserLogManager objUserLogManager = new UserLogManager(objSpineUserIdentity);
                objUserLog = new UserLog();

                objUserLog.UserId = objSpineUserIdentity.UserId;
                objUserLog.EntryTime = DateTime.Now; ;
                objUserLog.ModuleId = forModule;
                objUserLog.ActionId = ((byte)SpinePayCommon.BO.UserLog.UserLogMode.Modify);
                // The field name string decides the wording, so it must match the label Save
                // passes exactly, or the value falls through to the Checked/Unchecked form.
                if (fieldname == "Staying In")
                {
                    // Only "M" maps to Metro Cities, and any other code, including empty, is shown
                    // as Non Metro Cities. For example, "M" to "N" reads "from Metro Cities to Non
                    // Metro Cities".
                    objUserLog.Remarks = ("For " + emp_name + "-" + emp_t_code + " : " + fieldname + " has been changed from " + (olditem == "M" ? "Metro Cities" : "Non Metro Cities") + " to " + (newitem == "M" ? "Metro Cities" : "Non Metro Cities"));
                }
                else if (fieldname == "Occupational Classification of Employment (Code)")
                {
                    // The occupation code is shown as its raw text, since it is not a yes/no flag.
                    objUserLog.Remarks = ("For " + emp_name + "-" + emp_t_code + " : " + fieldname + " has been changed from " + (olditem) + " to " + (newitem));
                }
                else if (fieldname == "Cap % for Gross Income for 80G")
                {
                    // The cap percentage is shown as its number, for example "from 50 to 100".
                    objUserLog.Remarks = ("For " + emp_name + "-" + emp_t_code + " : " + fieldname + " has been changed from " + (olditem) + " to " + (newitem));
                }
                else
                {
                    // "0" and "N" read as Unchecked and any other value as Checked. So old "0" and
                    // new "1" read "from Unchecked to Checked", and old "N" and new "Y" read the
                    // same way.
                    objUserLog.Remarks = ("For " + emp_name + "-" + emp_t_code + " : " + fieldname + " has been changed from " + (olditem == "0" || olditem == "N" ? "Unchecked" : "Checked") + " to " + (newitem == "0" || newitem == "N" ? "Unchecked" : "Checked"));
                }
                objUserLogManager.Save(objUserLog);
            }
        }
        #endregion


        #region Export
        /// <summary>
        /// To generate DataTable for export
        /// </summary>
        /// <param name="objStandardFilters"></param>
        /// <param name="errMsg"></param>
        /// <returns></returns>
        public DataTable GetReportData(StandardFilters objStandardFilters, ref string errMsg)
        {
            // Returns null when the DB list is null or when any exception is thrown. Otherwise it
            // returns a table with one row per employee in list order.
            DataTable dtable = null;
            List<SpinePayCommon.BO.EntityConstant> lstEntityConstant;
            try
            {
                dtable = null;
                objEntityConstantDB = new SpinePayCommon.DAL.EntityConstantDB(mCompanyCode);
                // The staying-in lookup list, matched on ItemVal below to show the display text in
                // place of the stored code.
                lstEntityConstant = objEntityConstantDB.GetList("EXPENSES", "STAYINGIN");
                List<EmployeeFlagSetting> lstEmployeeFlagSetting = objEmployeeFlagSettingDB.GetList(objStandardFilters);
                if (lstEmployeeFlagSetting != null)
                {
                    // Columns are added by name only, so each column holds strings, and numeric
                    // values such as Sec80GCapPer are stored as text.
                    dtable = new DataTable();
                    dtable.Columns.Add("EmployeeCode");
                    dtable.Columns.Add("EmployeeName");
                    dtable.Columns.Add("Add80D1");
                    dtable.Columns.Add("Add80D");
                    dtable.Columns.Add("Add80DSSR");
                    dtable.Columns.Add("Add80DD");
                    dtable.Columns.Add("SpouseSrCitizen");
                    dtable.Columns.Add("NRIFlag");
                    dtable.Columns.Add("pf_noncont");
                    dtable.Columns.Add("IsProfessional");
                    dtable.Columns.Add("IsLwfManager");
                    dtable.Columns.Add("IsSupervisor");
                    dtable.Columns.Add("desig");
                    dtable.Columns.Add("stayingin");
                    dtable.Columns.Add("Sec80GCapPer");
                    dtable.Columns.Add("IsDirector");
                    dtable.Columns.Add("IsAdharPanLink");
                    dtable.Columns.Add("Taxregime_2021");
                    dtable.Columns.Add("Taxregime_2122");
                    dtable.Columns.Add("Taxregime_2223");
                    dtable.Columns.Add("Taxregime_2324");
                    dtable.Columns.Add("Taxregime_2425");
                    dtable.Columns.Add("Taxregime_2526");
                    dtable.Columns.Add("Taxregime_2627");

                    for (int i = 0; i < lstEmployeeFlagSetting.Count; i++)
                    {
                        // Adds an empty row at index i, which the next lines fill by column name.
                        // This depends on the table gaining exactly one row per pass of the loop.
                        dtable.Rows.Add("");
                        dtable.Rows[i]["EmployeeCode"] = lstEmployeeFlagSetting[i].emp_t_code;
                        dtable.Rows[i]["EmployeeName"] = lstEmployeeFlagSetting[i].emp_name;
                        // For numeric flags, 0 shows No and any other value shows Yes.
                        dtable.Rows[i]["Add80D1"] = lstEmployeeFlagSetting[i].Add80D1 == 0 ? "No" : "Yes";
                        dtable.Rows[i]["Add80D"] = lstEmployeeFlagSetting[i].Add80D == 0 ? "No" : "Yes";
                        dtable.Rows[i]["Add80DSSR"] = lstEmployeeFlagSetting[i].Add80DSSR == 0 ? "No" : "Yes";
                        dtable.Rows[i]["Add80DD"] = lstEmployeeFlagSetting[i].Add80DD == 0 ? "No" : "Yes";
                        dtable.Rows[i]["SpouseSrCitizen"] = lstEmployeeFlagSetting[i].SpouseSrCitizen == 0 ? "No" : "Yes";
                        // For string flags, only "N" shows No. Any other value, null included,
                        // shows Yes.
                        dtable.Rows[i]["NRIFlag"] = lstEmployeeFlagSetting[i].NRIFlag == "N" ? "No" : "Yes";
                        dtable.Rows[i]["pf_noncont"] = lstEmployeeFlagSetting[i].pf_noncont == 0 ? "No" : "Yes";
                        dtable.Rows[i]["IsProfessional"] = lstEmployeeFlagSetting[i].IsProfessional == "N" ? "No" : "Yes";
                        dtable.Rows[i]["IsLwfManager"] = lstEmployeeFlagSetting[i].IsLwfManager == "N" ? "No" : "Yes";
                        dtable.Rows[i]["IsSupervisor"] = lstEmployeeFlagSetting[i].IsSupervisor == "N" ? "No" : "Yes";
                        dtable.Rows[i]["desig"] = lstEmployeeFlagSetting[i].desig;
                        // If the lookup list is null, or no entry has a matching ItemVal, the cell
                        // is left null rather than showing the raw code.
                        dtable.Rows[i]["stayingin"] = lstEntityConstant == null ? null : lstEntityConstant.Where(x => x.ItemVal == lstEmployeeFlagSetting[i].stayingin).Select(x => x.ItemText).FirstOrDefault();
                        // The cap is copied as is, not mapped to Yes/No, so a row shows "50" or
                        // "100".
                        dtable.Rows[i]["Sec80GCapPer"] = lstEmployeeFlagSetting[i].Sec80GCapPer;
                        dtable.Rows[i]["IsDirector"] = lstEmployeeFlagSetting[i].IsDirector == "N" ? "No" : "Yes";
                        dtable.Rows[i]["Taxregime_2021"] = lstEmployeeFlagSetting[i].Taxregime_2021 == 0 ? "No" : "Yes";
                        dtable.Rows[i]["Taxregime_2122"] = lstEmployeeFlagSetting[i].Taxregime_2122 == 0 ? "No" : "Yes";
                        dtable.Rows[i]["Taxregime_2223"] = lstEmployeeFlagSetting[i].Taxregime_2223 == 0 ? "No" : "Yes";
                        dtable.Rows[i]["Taxregime_2324"] = lstEmployeeFlagSetting[i].Taxregime_2324 == 0 ? "No" : "Yes";
                        // Columns are filled by name, so the order of these lines need not follow
                        // the order of the columns added above.
                        dtable.Rows[i]["IsAdharPanLink"] = lstEmployeeFlagSetting[i].IsAdharPanLink == 0 ? "No" : "Yes";
                        dtable.Rows[i]["Taxregime_2425"] = lstEmployeeFlagSetting[i].Taxregime_2425 == 0 ? "No" : "Yes";
                        dtable.Rows[i]["Taxregime_2526"] = lstEmployeeFlagSetting[i].Taxregime_2526 == 0 ? "No" : "Yes";
                        dtable.Rows[i]["Taxregime_2627"] = lstEmployeeFlagSetting[i].Taxregime_2627 == 0 ? "No" : "Yes";
                    }
                }
                return (dtable);
            }
            catch (Exception ex)
            {
                // The error is logged as a report-data fetch failure, and the caller gets null
                // instead of a partial table.
                Type moduleName = System.Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch Employee Flag Setting Report Data .", ex, moduleName, ExceptionHandler.ExceptionType.UI);
                return (null);
            }
        }
        #endregion

    }
}
