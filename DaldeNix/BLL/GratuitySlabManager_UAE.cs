/*
 * Manages gratuity slab records and builds gratuity report rows for one company. The constructor
 * decrypts the company code from the user identity, and every data call goes through a
 * GratuitySlab_UAEDB built for that code. After a successful save or delete, entries are written
 * to the user log. The report methods fetch one or two DataTables and merge them into per-row
 * dictionaries, replacing amount columns with values from the second table where an employee
 * matches. Public methods catch exceptions, log them, and return false or null instead of
 * throwing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using SpinePayCommon.BO;
using SylaTec;
using DaldeNix.DAL;
using DraroTro.BO.Salary;
using DraroTro.BO;
using SpinePayCommon.BLL;
using static DraroTro.BO.Salary.SalaryStructure;

namespace DaldeNix.BLL
{
    public class GratuitySlabManager_UAE
    {

        /// <summary>
        /// Passed to Type.GetType in every catch block so the exception logger gets a type for
        /// context.
        /// </summary>
        private const string MYNAMESPACE = "DaldeNix.BLL.GratuitySlab_UAEManager";
        private SpineUserIdentity objSpineUserIdentity = null;
        private string mCompanyCode = string.Empty;
        private GratuitySlab_UAEDB objGratuitySlab_UAEDB = null;
        /// <summary>
        /// Shared instance state that Save and Delete overwrite before each log call, so one
        /// manager should not run those calls concurrently.
        /// </summary>
        string remark = String.Empty;

        public GratuitySlabManager_UAE(SpineUserIdentity objSpineUserIdentity)
        {
            this.objSpineUserIdentity = objSpineUserIdentity;
            // The identity carries the company code encrypted; the decrypted value scopes all
            // database access made through this manager.
            mCompanyCode = GlobalFunctions.SpineDecrypt(GlobalFunctions.getHashKey(GlobalFunctions._DOTNETCOSNT), objSpineUserIdentity.CompanyCode);
            objGratuitySlab_UAEDB = new GratuitySlab_UAEDB(mCompanyCode, objSpineUserIdentity);
        }
        /// <summary>
        /// Returns true only when validation passes and the database save succeeds. On failure,
        /// errMsg holds either the captioned validation message or whatever the database layer set.
        /// </summary>
        public bool Save(GratuitySlab_UAE obj, List<PageField> lstPageField, ref string errMsg)
        {
            try
            {
                bool result = false;
                // Captured before the database call so the log records Add for a new slab (ID 0 on
                // entry) and Edit for an existing one, whatever the save does to obj.
                int originalId = obj.SlabID;
                if (ValidateData(obj, lstPageField, ref errMsg))
                {
                    result = objGratuitySlab_UAEDB.Save(obj, ref errMsg);
                }
                if (result)
                {
                    remark = " with grade: " + obj.objSingleSelection.Sngl_GradeName + ", contract type: " + obj.ContractTypeName + ", exit type: " + obj.ExitTypeName + ", country: " + obj.CountryIdName;
                    AddLog((originalId == 0 ? UserLog.UserLogMode.Add : UserLog.UserLogMode.Edit), remark);
                }
                return result;
            }
            catch (Exception exp)
            {
                Type t = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Can not Save Gratuity UAE Data.", exp, t);
                return false;
            }
        }
        /// <summary>
        /// Returns null both when the lookup throws and, possibly, when the database layer finds
        /// nothing, so callers cannot tell the two apart.
        /// </summary>
        public GratuitySlab_UAE GetItem(int slabId)
        {
            try
            {
                return objGratuitySlab_UAEDB.GetItem(slabId);
            }
            catch (Exception exp)
            {
                Type t = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Can not Get Gratuity UAE Data.", exp, t);
                return null;
            }
        }
        /// <summary>
        /// The database returns one row per slab and grade. This collapses them into one item per
        /// SlabID whose Grade holds all of that slab's grades.
        /// </summary>
        public List<GratuitySlab_UAE> GetList()
        {
            try
            {
                var list = objGratuitySlab_UAEDB.GetList();
                List<GratuitySlab_UAE> gratuitySlab_UAEList = new List<GratuitySlab_UAE>();
                if (list != null && list.Count > 0)
                {
                    // Example: rows (1,A), (1,B), (2,C) yield IDs 1 and 2, giving two result
                    // items.
                    var slabIds = list.Select(x => x.SlabID).Distinct().ToList();
                    GratuitySlab_UAE gratuitySlab_UAE = null;
                    foreach (var slab in slabIds)
                    {
                        gratuitySlab_UAE = new GratuitySlab_UAE();
                        // The first row for the slab becomes the result item and is changed in
                        // place, so its other fields come from that row only.
                        gratuitySlab_UAE = list.Where(x => x.SlabID == slab).FirstOrDefault();
                        // For slab 1 above, the grades A and B are joined by
                        // CsharpHelper.ConvertToCommaSeperatedString into that item's Grade.
                        gratuitySlab_UAE.Grade = CsharpHelper.ConvertToCommaSeperatedString(list.Where(x => x.SlabID == slab).Select(x => x.Grade).ToList());
                        gratuitySlab_UAEList.Add(gratuitySlab_UAE);
                    }
                }
               
                return gratuitySlab_UAEList;
            }
            catch (Exception exp)
            {
                Type t = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Can not Get Gratuity UAE Data list.", exp, t);
                return null;
            }

        }
        /// <summary>
        /// Deletes by the ID list, but writes one log entry per item in dataParaList. The two lists
        /// are independent, so the log reflects what the caller passes, not what was deleted.
        /// </summary>
        public bool Delete(List<int> slabIds, List<GratuitySlab_UAE> dataParaList)
        {
            try
            {
                bool result = true;
                result = objGratuitySlab_UAEDB.Delete(slabIds);
                if (result)
                {
                    // Only runs after the whole delete call reports success; a failed delete
                    // writes no log entries.
                    foreach (GratuitySlab_UAE gst in dataParaList)
                    {
                        remark = " with grade: " + gst.Grade + ", contract type: " + gst.ContractTypeName + ", exit type: " + gst.ExitTypeName + ", country: " + gst.CountryIdName;
                        AddLog(UserLog.UserLogMode.Delete, remark);
                    }
                }
                return result;
            }
            catch (Exception exp)
            {
                Type t = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Can not delete Gratuity.", exp, t);
                return false;
            }
        }

        /// <summary>
        /// Header fields are checked in order and stop at the first failure. Each failure prefixes
        /// the validator's message with the page's caption for that field.
        /// </summary>
        private bool ValidateData(GratuitySlab_UAE obj, List<PageField> lstPageField, ref string errMsg)
        {
            bool result = true;
            if (!Validate.InputString(obj.objSingleSelection.Sngl_GradeID, ref errMsg, true))
            {
                result = false;
                errMsg = FieldCaption(lstPageField, "GradeId") + " " + errMsg;
            }
            else if (!Validate.InputInteger(Convert.ToInt32(obj.ContractType), ref errMsg, true))
            {
                result = false;
                errMsg = FieldCaption(lstPageField, "ContractType") + " " + errMsg;
            }
            else if (!Validate.InputInteger(Convert.ToInt32(obj.ExitType), ref errMsg, true))
            {
                result = false;
                errMsg = FieldCaption(lstPageField, "ExitType") + " " + errMsg;
            }
            else if (!Validate.InputInteger(obj.CountryId, ref errMsg, true))
            {
                result = false;
                errMsg = FieldCaption(lstPageField, "CountryId") + " " + errMsg;
            }
            else
            {
                // The loop does not break. Once any slab row fails, result stays false, and errMsg
                // is reassigned on each failing row, so the last failing row's message is the one
                // returned.
                foreach (SlabMast_UAE smu in obj.lstSlabMast)
                {
                    if (!Validate.InputInteger(smu.FromDays, ref errMsg, true))
                    {
                        result = false;
                        errMsg = FieldCaption(lstPageField, "FromDays") + " " + errMsg;
                    }
                    else if (!Validate.InputInteger(smu.ToDays, ref errMsg, true))
                    {
                        result = false;
                        errMsg = FieldCaption(lstPageField, "ToDays") + " " + errMsg;
                    }
                    else if (!Validate.InputDouble(Convert.ToDouble(smu.Graduity), ref errMsg, false, true, 0, 999999999))
                    {
                        result = false;
                        errMsg = FieldCaption(lstPageField, "GratuityDays") + " " + errMsg;
                    }
                }
            }
            return result;
        }
        public string FieldCaption(List<PageField> lstPageField, string FieldName)
        {
            return PageFieldManager.FieldCaption(lstPageField, FieldName);
        }

        /// <summary>
        /// Checks a formula by delegating to SalaryStructureManager with the monthly pay type and
        /// cell reference "a1". It returns an error text or the message left by the check, and any
        /// exception becomes "Invalid Formula".
        /// </summary>
        public string ValidateFields(FarPoint.Mvc.Spread.FpSpread sp, string formula)
        {
            try
            {

                string errMsg = "";
                SalaryStructureManager objSalaryStructureManager = new SalaryStructureManager(SalaryPayType.Month, objSpineUserIdentity);
                if (!objSalaryStructureManager.IsValidFormula(sp, "a1", ref formula, ref errMsg))
                {
                    return "Formula is not valid. " + errMsg;
                }
                return errMsg;
            }
            catch (Exception)
            {
                return "Invalid Formula";
            }

        }

        /// <summary>
        /// A fresh database object is created for each call. The first query always runs with the
        /// flag true. The second runs with false only when chkOnSalStruct is off, and its amounts
        /// then take precedence per employee in GetTableRows.
        /// </summary>
        public List<Dictionary<string, object>> GetGratuity(StandardFilters objStandardFilters, int fromMonthYear, string calculateOn, string formula, bool chkOnSalStruct, string contractType, string exitType, string countryId, string sponsor, ref string errMsg)
        {
            try
            {
                DataTable dt = new DataTable();
                DataTable dtEmppay = new DataTable();
                List<Dictionary<string, object>> rows = null;
                objGratuitySlab_UAEDB = new GratuitySlab_UAEDB(mCompanyCode, objSpineUserIdentity);
                dt = objGratuitySlab_UAEDB.GetGratuityData_UAE(objStandardFilters, fromMonthYear, calculateOn, formula, true, contractType, exitType, countryId, sponsor, ref errMsg);
                if (!chkOnSalStruct)
                {
                    // Both queries share errMsg, so a message from the first call can be
                    // overwritten by the second.
                    dtEmppay = objGratuitySlab_UAEDB.GetGratuityData_UAE(objStandardFilters, fromMonthYear, calculateOn, formula, false, contractType, exitType, countryId, sponsor, ref errMsg);
                }
                rows = GetTableRows(dt, dtEmppay);
                return rows;
            }
            catch (Exception exp)
            {
                Type t = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Can not Get Gratuity UAE Data list.", exp, t);
                return null;
            }
        }

        /// <summary>
        /// Builds and saves a user log entry stamped with the current user and local time. Modes
        /// other than Add, Edit and Delete leave Remarks unset.
        /// </summary>
        private void AddLog(UserLog.UserLogMode pAction, string pRemark)
        {
            UserLog objUserLog = new UserLog();
            UserPageManager objUserPageManager = new UserPageManager(objSpineUserIdentity);

            objUserLog.UserId = objSpineUserIdentity.UserId;
            objUserLog.EntryTime = DateTime.Now;
            objUserLog.ModuleId = "Gratuity Slab UAE";
            objUserLog.ActionId = Convert.ToByte(pAction);
            if (pAction == UserLog.UserLogMode.Add)
            {
                objUserLog.Remarks = objUserLog.ModuleId + " new record added " + pRemark;
            }
            else if (pAction == UserLog.UserLogMode.Edit)
            {
                objUserLog.Remarks = objUserLog.ModuleId + " record edited " + pRemark;
            }
            else if (pAction == UserLog.UserLogMode.Delete)
            {
                objUserLog.Remarks = objUserLog.ModuleId + " record deleted " + pRemark;
            }
            UserLogManager objUserLogManager = new UserLogManager(objSpineUserIdentity);
            objUserLogManager.Save(objUserLog);
        }

        /// <summary>
        /// Turns each row of dt into a column-name-to-value dictionary. Columns named amount or
        /// formulaamt (case-insensitive) take the matching employee's value from dtEmppay when one
        /// can be read, and otherwise their own value.
        /// </summary>
        private List<Dictionary<string, object>> GetTableRows(DataTable dt, DataTable dtEmppay)
        {
            try
            {
                // Null is returned only when both tables are null. When chkOnSalStruct is on,
                // dtEmppay is an empty table, so every amount falls back to dt.
                if (dt == null && dtEmppay == null)
                    return null;
                List<Dictionary<string, object>> list = new List<Dictionary<string, object>>();
                List<string> columns = new List<string>();
                Dictionary<string, object> dict = new Dictionary<string, object>();
                double? dtAmt = 0;
                // The column set and order come from dt alone; extra columns in dtEmppay are
                // ignored.
                foreach (DataColumn col in dt.Columns)
                {
                    columns.Add(col.ColumnName);
                }

                foreach (DataRow dr in dt.Rows)
                {
                    dict = new Dictionary<string, object>();
                    foreach (string col in columns)
                    {
                        if (col.ToLower() == "amount" || col.ToLower() == "formulaamt")
                        {
                            dtAmt = null;
                            try
                            {
                                // Rows are matched by comparing dtEmppay's emp_T_code with the
                                // first column of the dt row, so dt's first column must hold the
                                // employee code.
                                if (dtEmppay.AsEnumerable().Where((x) => x["emp_T_code"].ToString() == dr[0].ToString()).Count() > 0)
                                {
                                    dtAmt = dtEmppay.AsEnumerable().Where((x) => x["emp_T_code"].ToString() == dr[0].ToString()).Select((x) => Convert.ToDouble(x[col])).FirstOrDefault();
                                }
                                else
                                {
                                    dtAmt = default(double?);
                                }
                            }
                            catch (Exception)
                            {
                                dtAmt = null;
                            }
                            if (dtAmt == null)
                            {
                                // Fallback for no match or an unreadable override: dt's own value,
                                // with DBNull treated as 0.
                                dtAmt = dr[col] == DBNull.Value ? 0 : Convert.ToDouble(dr[col]);
                            }
                            // Every amount column is stored as a double rounded by
                            // CommonFunctions.RoundOff to 2 places, so those columns are never
                            // DBNull in the output.
                            dict.Add(col, CommonFunctions.RoundOff(Convert.ToDouble(dtAmt), 2));
                        }
                        else
                        {
                            dict.Add(col, dr[col]);
                        }
                    }
                    list.Add(dict);
                }
                return list;
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Same flow as GetGratuity but uses the Qatar query on the same database class. Its logged
        /// error text matches the UAE method's.
        /// </summary>
        public List<Dictionary<string, object>> GetGratuity_QATAR(StandardFilters objStandardFilters, int fromMonthYear, string calculateOn, string formula, bool chkOnSalStruct, string contractType, string exitType, string countryId, string sponsor, ref string errMsg)
        {
            try
            {
                DataTable dt = new DataTable();
                DataTable dtEmppay = new DataTable();
                List<Dictionary<string, object>> rows = null;
                objGratuitySlab_UAEDB = new GratuitySlab_UAEDB(mCompanyCode, objSpineUserIdentity);
                dt = objGratuitySlab_UAEDB.GetGratuityData_QATAR(objStandardFilters, fromMonthYear, calculateOn, formula, true, contractType, exitType, countryId, sponsor, ref errMsg);
                if (!chkOnSalStruct)
                {
                    dtEmppay = objGratuitySlab_UAEDB.GetGratuityData_QATAR(objStandardFilters, fromMonthYear, calculateOn, formula, false, contractType, exitType, countryId, sponsor, ref errMsg);
                }
                rows = GetTableRows(dt, dtEmppay);
                return rows;
            }
            catch (Exception exp)
            {
                Type t = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Can not Get Gratuity UAE Data list.", exp, t);
                return null;
            }
        }
    }
}
