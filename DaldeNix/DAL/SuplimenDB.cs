/*
 * Saves and deletes supplementary ("S") and arrear ("A") salary rows grouped under a batch, and
 * lists supplementary rows for editing. Save and Delete each run their database steps inside one
 * transaction on objDB, rolling back and returning -1 at the first failing step. User-log entries
 * are written only after the commit. Save checks and stores the batch master, then saves each row.
 * For "S" rows it moves arrear-change amounts into a Suplimen_Flag table, restricts statutory PF,
 * and recomputes net salary and net paid. The fields sb, mCmd1 and dr are shared, and each method
 * reassigns them, so a helper call replaces whatever command text, parameters or reader the caller
 * had built.
 */
#region Namespace Declaration
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.OleDb;
using System.Data.Common;
using DraroTro.DAL;
using DraroTro.BO.Salary;
using DraroTro.BO.Salary.ListView;
using DraroTro.BO;
using SpinePayCommon.DAL;
using SpinePayCommon.BO;
using hrdb = PelriZa.DBCommon;
using PelriZa.Factory;
using PelriZa.Interface;
using SylaTec;
using SpineDBHelper;
using Microsoft.VisualBasic;
using System.Configuration;
using System.Reflection;
#endregion Namespace Declaration

namespace DaldeNix.DAL
{
    /// <summary>
    /// Save, Delete and the logging helpers read mCompanyCode and objSpineUserIdentity, so they
    /// need the first constructor. The second constructor only creates objDB and leaves the company
    /// code empty and the identity null.
    /// </summary>
    public class SuplimenDB
    {
        #region Local Variable Declaration
        /// <summary>
        /// Resolved with Type.GetType in every catch block so the exception log receives this
        /// class's type.
        /// </summary>
        const string MYNAMESPACE = "DaldeNix.DAL.SuplimenDB";
        /// <summary>
        /// Builder for SQL text; each query method replaces it with a new instance or clears it.
        /// </summary>
        private StringBuilder sb = null;
        private IDatabase objDB = null;
        /// <summary>
        /// Command used only as a holder for positional OleDb parameters and command text;
        /// GetCommand hands back the instance that every method then reuses.
        /// </summary>
        private System.Data.OleDb.OleDbCommand mCmd1 = null;
        /// <summary>
        /// Reader shared by the query methods; each one closes it in a finally block when an early
        /// exit left it open.
        /// </summary>
        private DbDataReader dr = null;
        UserLogDB objUserLogDB = null;
        UserLog objUserLog = null;
        /// <summary>
        /// Key into the connectionStrings section of the configuration file, used for both the
        /// connection string and its provider name.
        /// </summary>
        private string mCompanyCode = "";
        private int mGDatabaseType = 0;
        SpineUserIdentity objSpineUserIdentity = null;
        StandardFilters objStandardFilters = null;
        /// <summary>
        /// Holds the raw connection string first, then its EncodeData form, which is what the
        /// factory receives.
        /// </summary>
        string mProvider = "";
        /// <summary>
        /// These three are filled after a commit and are used only to build user-log text.
        /// </summary>
        private UserPageDB objUserPageDB = null;
        private BudgetDB objBudgetDB = null;
        private List<PageField> lstPageField = null;
        #endregion
        #region Constructor
        /// <summary>
        /// If the configuration has no connection string under mCompanyCode, the indexer returns
        /// null and the next line throws NullReferenceException.
        /// </summary>
        public SuplimenDB(string mCompanyCode, SpineUserIdentity objSpineUserIdentity, StandardFilters objStandardFilters)
        {
            this.objSpineUserIdentity = objSpineUserIdentity;
            this.objStandardFilters = objStandardFilters;
            this.mCompanyCode = mCompanyCode;
            mProvider = System.Configuration.ConfigurationManager.ConnectionStrings[mCompanyCode].ConnectionString;
            // The provider name is mapped to a numeric database type that selects the IDatabase
            // implementation.
            mGDatabaseType = GlobalFunctions.SetDatabaseType(System.Configuration.ConfigurationManager.ConnectionStrings[mCompanyCode].ProviderName);
            mProvider = GlobalFunctions.EncodeData(mProvider);
            objDB = SpineDatabaseFactory.CreateFactory(mProvider, mGDatabaseType);
            objUserLogDB = new UserLogDB(mCompanyCode);
        }
        public SuplimenDB(string mProvider, int dbType)
        {
            objDB = SpineDatabaseFactory.CreateFactory(mProvider, dbType);
        }

        #endregion
        #region function for save

        /// <summary>
        /// Save Suplimen(add sup) .
        /// </summary>
        public int Save(List<ColumnSetup> lstColumnSetup, List<AppSetUp> lstAppSetUp, List<SalaryStructure> lstSupplimen,
            BatchMast objBatchMast, byte doNotRestrictPF, ref string errMsg)
        {
            // Returns -1 in these cases: a duplicate GUID or batch code, a failing step, an
            // invalid batch code, or an exception. Otherwise it returns the last positive result,
            // normally from UpdateNetPaid. errMsg is set only for the duplicate and invalid-code
            // cases.
            int result = 0;
            try
            {
                AppSetUpDB objAppSetUp = new AppSetUpDB(mCompanyCode);
                // A missing setting gives a null string, which Convert.ToByte turns into 0. The
                // byte is passed to both net-salary updates later.
                var flag = Convert.ToByte(objAppSetUp.GetItem("Process", "RoundNetSalary")?.SetupValue);
                // Conversion.Val reads the leading number of the text. A missing setting becomes
                // "" and then 0, which gives false. Any nonzero value, such as "1", gives true.
                bool isDuplicacyConditionBatchCode = Convert.ToBoolean(Conversion.Val(objAppSetUp.GetItem("Process", "DntAllowDupBatchCode")?.SetupValue ?? ""));
                List<SalaryColumn> lstArrearColumn = null;
                List<SalaryColumn> lstChngColumn = null;
                Dictionary<string, double> dicValues = null;
                string roundOffColCode = "";
                // BatchFor 1 loads the "Changes" salary columns used by the "S" branch to split
                // out arrear-change amounts. BatchFor 2 only looks up the round-off column for
                // UpdateNetPaid. Any other value does neither.
                if (objBatchMast.BatchFor == 1)
                {
                    // One lookup covers every grade in the batch. For example, rows in grades 3, 3
                    // and 5 query grades [3, 5].
                    List<int> lstGradeId = lstSupplimen.Select(a => a.objGrade.GradeId).Distinct().ToList();
                    List<object> filters = new List<object>();
                    filters.Add(SalaryColumn.SalaryColumnType.Changes);
                    SalaryColumnDB objSalaryColumnDB = new SalaryColumnDB(mCompanyCode, objSpineUserIdentity);
                    lstArrearColumn = objSalaryColumnDB.GetList(lstGradeId, filters);
                }
                else if (objBatchMast.BatchFor == 2)
                {
                    // Matches the setup name case-insensitively; the value stays "" when there is
                    // no "roundoff" entry.
                    roundOffColCode = Convert.ToString(lstColumnSetup?.Where(x => x.SetupName.ToLower() == "roundoff")?.FirstOrDefault()?.col_code ?? "");
                }
                BatchMastDB objBatchMastDB = new BatchMastDB(mCompanyCode, objSpineUserIdentity);

                // A Batchid of 0 means a new batch. Both duplicate checks run before BeginTrans,
                // so returning here needs no rollback.
                if (objBatchMast.Batchid == 0 && (objBatchMastDB.IsGuidExist(objBatchMast.GU_BatchId)))
                {
                    errMsg = "Batch already exist.";
                    return -1;
                }
                // The batch-code uniqueness check applies only when the DntAllowDupBatchCode
                // setting is on and the batch is new.
                if (isDuplicacyConditionBatchCode && objBatchMast.Batchid == 0 && (objBatchMastDB.IsBatchCodeExist(objBatchMast.BatchCode, objBatchMast.Batchid)))
                {
                    errMsg = "Batch Code " + objBatchMast.BatchCode + " already exist.";
                    return -1;
                }
                // From here on, every early return first calls RollbackTrans so no partial batch
                // is left.
                objDB.BeginTrans();
                // mCmd1 serves only as a parameter collection here; each SaveTrans call receives
                // objDB so it joins this transaction.
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                SalaryProcessDB objSalaryProcessDB = new SalaryProcessDB(mCompanyCode);
                SalaryStructureDB objSalaryStructureDB = null;

                objBatchMast.Date_of_process = DateTime.Now;
                objBatchMast.Userid = objSpineUserIdentity.UserId;
                // When validation fails, result stays 0, so the else branch at the end rolls back
                // and returns -1 with this message.
                if (!objBatchMastDB.ValidateBatchCode(objBatchMast.BatchCode))
                {
                    errMsg = "Batch Code should not contain ><%/&\\ special characters.";
                }
                else
                {
                    // An existing BatchFor 2 batch is not saved again. Setting result to 1 lets
                    // the row processing continue.
                    if (objBatchMast.BatchFor == 2 && objBatchMast.Batchid != 0)
                    {
                        result = 1;
                    }
                    else
                    {
                        result = objBatchMastDB.Save(objBatchMast, objDB);
                    }

                }

                if (result > 0)
                {
                    mCmd1.Parameters.Clear();

                    // Rows are handled by SupType. Rows with any other value are not saved here,
                    // though the later loops still visit them.
                    foreach (SalaryStructure suplimen in lstSupplimen)
                    {
                        // For an arrear, the row is saved to Suplimen and then to the ArrearMain
                        // and ArrearChange stores. The last two are keyed by month, employee code
                        // and the single Batchid value in amt.
                        if (suplimen.SupType == "A")
                        {
                            suplimen.objBatch = objBatchMast;
                            objSalaryStructureDB = new SalaryStructureDB(SalaryStructure.SalaryPayType.Suplimen, objSpineUserIdentity);
                            result = objSalaryStructureDB.SaveTrans(suplimen, objDB);
                            if (result <= 0)
                            {
                                objDB.RollbackTrans(true);
                                return -1;
                            }

                            // The column-to-value map holds only Batchid, so the two arrear saves
                            // stamp the batch onto the employee's month.
                            Dictionary<string, object> amt = new Dictionary<string, object>();
                            amt.Add("Batchid", suplimen.objBatch.Batchid);
                            objSalaryStructureDB = new SalaryStructureDB(SalaryStructure.SalaryPayType.ArrearMain, objSpineUserIdentity);
                            result = objSalaryStructureDB.SaveTrans(amt, suplimen.mnth_year, suplimen.objEmployee.emp_code, objDB);
                            if (result <= 0)
                            {
                                objDB.RollbackTrans(true);
                                return -1;
                            }
                            objSalaryStructureDB = new SalaryStructureDB(SalaryStructure.SalaryPayType.ArrearChange, objSpineUserIdentity);
                            result = objSalaryStructureDB.SaveTrans(amt, suplimen.mnth_year, suplimen.objEmployee.emp_code, objDB);
                            if (result <= 0)
                            {
                                objDB.RollbackTrans(true);
                                return -1;
                            }
                        }
                        else if (suplimen.SupType == "S")
                        {
                            suplimen.objBatch = objBatchMast;
                            #region Suplimen As Arrear Changes
                            // lstArrearColumn is non-null only for BatchFor 1. For each change
                            // column of this row's grade, the property named by col_code is read
                            // by reflection, stored, and then zeroed on the row. For example,
                            // column a5 holding 1200 gives dicValues["a5"] = 1200 and row.a5 = 0.
                            // The Suplimen row saved next therefore carries 0 there. A col_code
                            // that repeats within a grade, or that names no property, throws, and
                            // the catch rolls back.
                            if (lstArrearColumn != null)
                            {
                                // A fresh map for each row keeps one employee's amounts from
                                // leaking into the next employee's flag row.
                                dicValues = new Dictionary<string, double>();
                                // Where never returns null, so this list can be empty but not
                                // null, and the null check below always passes.
                                lstChngColumn = lstArrearColumn.Where(a => a.objGrade.GradeId == suplimen.objGrade.GradeId)?.ToList();
                                if (lstChngColumn != null)
                                {
                                    foreach (var col in lstChngColumn)
                                    {
                                        dicValues.Add(col.col_code, Convert.ToDouble(suplimen.GetType().GetProperty(col.col_code).GetValue(suplimen)));
                                        suplimen.GetType().GetProperty(col.col_code).SetValue(suplimen, 0);
                                    }
                                }
                            }
                            #endregion Suplimen As Arrear Changes

                            objSalaryStructureDB = new SalaryStructureDB(SalaryStructure.SalaryPayType.Suplimen, objSpineUserIdentity);
                            result = objSalaryStructureDB.SaveTrans(suplimen, objDB);
                            if (result <= 0)
                            {
                                objDB.RollbackTrans(true);
                                return -1;
                            }
                            #region Suplimen as Flags Save
                            // Makes sure Suplimen_Flag exists, using the transaction. A negative
                            // result means the helper failed and has already logged the error.
                            int flagRes = CreateSuplimen_Flag(objDB);
                            if (flagRes < 0)
                            {
                                objDB.RollbackTrans(true);
                                return -1;
                            }
                            if (flagRes >= 0)
                            {
                                // A flag row is written only when this row had change-column
                                // amounts. SetFlagValues rewrites the row so that only those
                                // amounts remain, and it is then saved through the SupplimentFlags
                                // store.
                                if (dicValues != null && dicValues.Count > 0)
                                {
                                    SetFlagValues(lstChngColumn, dicValues, suplimen);
                                    objSalaryStructureDB = new SalaryStructureDB(SalaryStructure.SalaryPayType.SupplimentFlags, objSpineUserIdentity);
                                    result = objSalaryStructureDB.SaveTrans(suplimen, objDB);
                                    if (result <= 0)
                                    {
                                        objDB.RollbackTrans(true);
                                        return -1;
                                    }
                                }
                            }
                            #endregion
                        }
                    }
                    // PF restriction is skipped for the international and UAE versions, and
                    // whenever the caller passes a nonzero doNotRestrictPF.
                    if (!SpinePayFilters.International_version && !SpinePayFilters.UAE_Version && doNotRestrictPF == 0)
                    {
                        // This stays null when there are no "A" rows, and null == 0 is false, so
                        // an all-"S" batch takes the per-month branch. With "A" rows and the
                        // setting missing or "0", a single call is made. With any other setting,
                        // the per-month loop runs.
                        byte? batchForStatutoryPFOn = null;
                        if (lstSupplimen.Any(a => a.SupType == "A"))
                        {
                            // A missing RestrictPFStatBasedOn entry becomes "", which Val turns
                            // into 0.
                            batchForStatutoryPFOn = Convert.ToByte(Conversion.Val(lstAppSetUp.Where(a => a.SetupType == "RestrictPFStatBasedOn")?.FirstOrDefault()?.SetupValue ?? ""));
                        }
                        if (batchForStatutoryPFOn == 0 && lstSupplimen.Any(a => a.SupType == "A"))
                        {
                            // Both month arguments come from the first row's PaidIn. A null PaidIn
                            // is converted to 0.
                            result = objSalaryProcessDB.RestrictStatutoryPF(lstColumnSetup, lstAppSetUp, objBatchMast.Batchid,
                                Convert.ToInt32(lstSupplimen.FirstOrDefault()?.PaidIn), Convert.ToInt32(lstSupplimen.FirstOrDefault()?.PaidIn), objBatchMast.BatchFor, objDB);
                            if (result <= 0)
                            {
                                objDB.RollbackTrans(true);
                                return -1;
                            }
                        }
                        else
                        {
                            // Makes one call for each distinct mnth_year. For example, rows for
                            // months M1, M1 and M2 give two calls, each using the first row's
                            // PaidIn.
                            foreach (var mnthYear in lstSupplimen.Select(a => a.mnth_year).Distinct().ToList())
                            {
                                result = objSalaryProcessDB.RestrictStatutoryPF(lstColumnSetup, lstAppSetUp, objBatchMast.Batchid, mnthYear,
                                    Convert.ToInt32(lstSupplimen.FirstOrDefault()?.PaidIn), objBatchMast.BatchFor, objDB);
                                if (result <= 0)
                                {
                                    objDB.RollbackTrans(true);
                                    return -1;
                                }
                            }
                        }
                    }
                    // Runs after every row and the PF restriction are stored, still inside the
                    // transaction. An employee-month that appears twice in the list is recomputed
                    // twice.
                    foreach (SalaryStructure suplimen in lstSupplimen)
                    {
                        result = objSalaryProcessDB.UpdateNetSalary(suplimen.mnth_year, suplimen.objEmployee.emp_code, flag, objDB, "suplimen");
                        if (result <= 0)
                        {
                            objDB.RollbackTrans(true);
                            return -1;
                        }

                        // roundOffColCode is "" unless the batch is BatchFor 2.
                        result = objSalaryProcessDB.UpdateNetPaid(suplimen.mnth_year, suplimen.objEmployee.emp_code, suplimen.objEmployee.GradeId, flag, objDB, "suplimen", "", 0, roundOffColCode);
                        if (result <= 0)
                        {
                            objDB.RollbackTrans(true);
                            return -1;
                        }
                    }
                    // Everything below is logging and runs outside the transaction.
                    objDB.CommitTrans(true);

                    objUserPageDB = new UserPageDB(mCompanyCode);
                    objBudgetDB = new BudgetDB(mCompanyCode);
                    lstPageField = objBudgetDB.GetFieldCaption();
                    // Caption shown for the employee code in log text; it is null when no page
                    // field is named emp_t_code.
                    var empFieldCaption = FieldCaption(lstPageField, "emp_t_code");

                    foreach (SalaryStructure suplimen in lstSupplimen)
                    {
                        // Month name, in "MMM" form, of the month the amount belongs to.
                        string amt = CommonFunctions.GetMonthYearName(suplimen.mnth_year, "MMM");
                        objUserLog = new UserLog();
                        // Arrears are logged under the RunArrears page as "paid in", and
                        // supplementaries under RunSupp as "adjust in". Both take the month from
                        // AdjustIn.
                        if (suplimen.SupType == "A")
                        {
                            objUserLog.ModuleId = objUserPageDB.GetPageHeader("RunArrears");
                            objUserLog.ActionId = Convert.ToByte((int)SpinePayCommon.BO.UserLog.UserLogMode.Add);
                            objUserLog.Remarks = "Arrear with Batch Remark : " + objBatchMast.Remark 
                                + " is given to " + empFieldCaption + " - " + suplimen.objEmployee.emp_t_code + " for " + amt
                                + " and paid in " + CommonFunctions.GetMonthYearName(suplimen.AdjustIn.Value, "MMM");
                            objUserLog.IPAddress = Convert.ToString(objSpineUserIdentity.IPAddress);
                        }
                        else if (suplimen.SupType == "S")
                        {
                            objUserLog.ModuleId = objUserPageDB.GetPageHeader("RunSupp");
                            objUserLog.ActionId = Convert.ToByte((int)SpinePayCommon.BO.UserLog.UserLogMode.Add);
                            objUserLog.Remarks = "Supplimentary with Batch Remark : " + objBatchMast.Remark
                                + " is given to " + empFieldCaption + " - " + suplimen.objEmployee.emp_t_code + " for " + amt
                                + " and adjust in " + CommonFunctions.GetMonthYearName(suplimen.AdjustIn.Value, "MMM");
                            objUserLog.IPAddress = Convert.ToString(objSpineUserIdentity.IPAddress);
                        }

                        AddLog(objUserLog);
                    }

                }
                else
                {
                    // Reached when the batch-code validation failed or the batch save returned
                    // zero or less.
                    objDB.RollbackTrans(true);
                    result = -1;
                }
            }
            catch (Exception ex)
            {
                // RollbackTrans runs before the error is logged so that a half-written batch is
                // discarded.
                objDB.RollbackTrans(true);
                Type thisType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot save Suplimen.", ex, thisType, ExceptionHandler.ExceptionType.Static);
                result = -1;
            }
            return result;
        }
        #endregion

        #region function for delete

        /// <summary>
        /// Delete details from Suplimen by emp_code.
        /// </summary>
        public int Delete(List<SalaryDaysListView> lstSupplimen, string SupType, string SuppBasedOn = "")
        {
            // The command is fetched before the try, and the transaction starts inside it.
            PelriZa.DBCommon.GetCommand(ref mCmd1);
            mCmd1.Parameters.Clear();
            // Holds the last statement's result, so after a full run it may be 0. For an empty
            // list, the method commits nothing and returns 0.
            int result = 0;
            try
            {
                SalaryStructureDB objSalaryStructureDB = null;
                BatchMastDB objBatchMastDB = new BatchMastDB(mCompanyCode, objSpineUserIdentity);
                objDB.BeginTrans();
                foreach (SalaryDaysListView suplimen in lstSupplimen)
                {
                    sb = new StringBuilder();
                    mCmd1.Parameters.Clear();
                    // Parameters are positional, so each Add must follow the order of the '?'
                    // placeholders. When mnth_year or BatchToMnthYear is 0, that filter is
                    // omitted. The delete then covers every month or adjust month of the employee
                    // within the batch.
                    sb.Append(" DELETE FROM Suplimen ");
                    sb.Append(" WHERE emp_code = ? AND batchId = ?  AND SupType = ? ");
                    mCmd1.Parameters.Add("@emp_code", OleDbType.Integer).Value = (object)suplimen.emp_code;
                    mCmd1.Parameters.Add("@Batchid", OleDbType.Integer).Value = (object)suplimen.objBatchMast.Batchid;
                    mCmd1.Parameters.Add("@SupType", OleDbType.VarChar).Value = (object)SupType;
                    if (suplimen.objBatchMast.mnth_year > 0)
                    {
                        sb.Append(" and mnth_year = ? ");
                        mCmd1.Parameters.Add("@mnth_year", OleDbType.Integer).Value = (object)suplimen.objBatchMast.mnth_year;
                    }
                    if (suplimen.objBatchMast.objStandardFilters.BatchToMnthYear > 0)
                    {
                        sb.Append(" and AdjustIn = ? ");
                        mCmd1.Parameters.Add("@AdjustIn", OleDbType.Integer).Value = (object)suplimen.objBatchMast.objStandardFilters.BatchToMnthYear;
                    }
                    result = objDB.ExecTrans(sb.ToString(), mCmd1.Parameters);
                    // Only a negative result counts as failure; deleting zero rows is accepted.
                    if (result < 0)
                    {
                        objDB.RollbackTrans(true);
                        return -1;
                    }
                    // Arrear rows also remove the matching ArrearMain and ArrearChange records for
                    // the same employee, batch and month.
                    if (SupType == "A")
                    {
                        objSalaryStructureDB = new SalaryStructureDB(SalaryStructure.SalaryPayType.ArrearMain, objSpineUserIdentity);
                        result = objSalaryStructureDB.Delete(new SalaryStructure
                        {
                            objEmployee = new Employee { emp_code = suplimen.emp_code },
                            objBatch = new BatchMast { Batchid = suplimen.objBatchMast.Batchid },
                            mnth_year = suplimen.objBatchMast.mnth_year,
                        }, objDB);
                        if (result < 0)
                        {
                            objDB.RollbackTrans(true);
                            return -1;
                        }
                        objSalaryStructureDB = new SalaryStructureDB(SalaryStructure.SalaryPayType.ArrearChange, objSpineUserIdentity);
                        result = objSalaryStructureDB.Delete(new SalaryStructure
                        {
                            objEmployee = new Employee { emp_code = suplimen.emp_code },
                            objBatch = new BatchMast { Batchid = suplimen.objBatchMast.Batchid },
                            mnth_year = suplimen.objBatchMast.mnth_year,
                        }, objDB);
                        if (result < 0)
                        {
                            objDB.RollbackTrans(true);
                            return -1;
                        }
                    }
                    else if (SupType == "S")
                    {
                        // The table is ensured first so the delete cannot fail on a missing table.
                        // When the helper returns a negative value, the flag delete is skipped.
                        // Unlike the Suplimen delete, this one always filters on mnth_year.
                        if (CreateSuplimen_Flag(objDB) >= 0)
                        {
                            sb = new StringBuilder();
                            sb.Append(" DELETE FROM Suplimen_Flag ");
                            sb.Append(" WHERE emp_code = ? AND batchId = ? and mnth_year = ? AND SupType = ? ");
                            mCmd1.Parameters.Clear();
                            mCmd1.Parameters.Add("@emp_code", OleDbType.Integer).Value = (object)suplimen.emp_code;
                            mCmd1.Parameters.Add("@Batchid", OleDbType.Integer).Value = (object)suplimen.objBatchMast.Batchid;
                            mCmd1.Parameters.Add("@mnth_year", OleDbType.Integer).Value = (object)suplimen.objBatchMast.mnth_year;
                            mCmd1.Parameters.Add("@SupType", OleDbType.VarChar).Value = (object)SupType;
                            result = objDB.ExecTrans(sb.ToString(), mCmd1.Parameters);
                            if (result < 0)
                            {
                                objDB.RollbackTrans(true);
                                return -1;
                            }
                        }
                    }

                    // The batch master is deleted only once no Suplimen row still references its
                    // Batchid. The check runs after this row's deletes.
                    if (!CheckParticularBatchDeletedFromSuplimen(suplimen.objBatchMast.Batchid))
                    {
                        // Empties the builder and parameters left by the check query before the
                        // batch delete is issued.
                        sb.Clear();
                        mCmd1.Parameters.Clear();
                        result = objBatchMastDB.Delete(suplimen.objBatchMast, objDB);
                        if (result < 0)
                        {
                            objDB.RollbackTrans(true);
                            return -1;
                        }
                    }

                }
                // Log entries are written after the commit, one for each deleted row.
                objDB.CommitTrans(true);

                objUserPageDB = new UserPageDB(mCompanyCode);
                objBudgetDB = new BudgetDB(mCompanyCode);
                lstPageField = objBudgetDB.GetFieldCaption();
                var empFieldCaption = FieldCaption(lstPageField, "emp_t_code");


                foreach(var suplimen in lstSupplimen)
                {
                    string amt = CommonFunctions.GetMonthYearName(suplimen.objBatchMast.mnth_year, "MMM");
                    objUserLog = new UserLog();
                    // Arrears are logged under DeleteArrears as "paid in", and supplementaries
                    // under DelSupp with the SuppBasedOn prefix. Both use BatchToMnthYear as the
                    // second month.
                    if (SupType == "A")
                    {
                        objUserLog.ModuleId = objUserPageDB.GetPageHeader("DeleteArrears");
                        objUserLog.ActionId = Convert.ToByte((int)SpinePayCommon.BO.UserLog.UserLogMode.Delete);
                        objUserLog.Remarks = "Record is deleted for " + empFieldCaption + " - " + suplimen.emp_t_code + " for " + amt +
                          " and paid in " + CommonFunctions.GetMonthYearName(suplimen.objBatchMast.objStandardFilters.BatchToMnthYear, "MMM") +
                          " having Batch Remark : " + suplimen.objBatchMast.Remark;
                        objUserLog.IPAddress = Convert.ToString(objSpineUserIdentity.IPAddress);
                    }
                    else if (SupType == "S")
                    {
                        objUserLog.ModuleId = objUserPageDB.GetPageHeader("DelSupp");
                        objUserLog.ActionId = Convert.ToByte((int)SpinePayCommon.BO.UserLog.UserLogMode.Delete);
                        objUserLog.Remarks = SuppBasedOn + " record is deleted for " + empFieldCaption + " - " + suplimen.emp_t_code + " for " + amt +
                           " and adjust in " + CommonFunctions.GetMonthYearName(suplimen.objBatchMast.objStandardFilters.BatchToMnthYear, "MMM") +
                           " having Batch Remark : " + suplimen.objBatchMast.Remark;
                        objUserLog.IPAddress = Convert.ToString(objSpineUserIdentity.IPAddress);
                    }

                    AddLog(objUserLog);
                }

                return result;
            }
            catch (Exception ex)
            {
                objDB.RollbackTrans(true);
                Type thisType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot delete .", ex, thisType, ExceptionHandler.ExceptionType.Static);
                return -1;
            }
        }
        #endregion
        /// <summary>
        /// Returns true when at least one suplimen row still carries batchId, and false when none
        /// does. On an exception it rolls back objDB and returns false.
        /// </summary>
        private bool CheckParticularBatchDeletedFromSuplimen(int batchId)
        {
            bool flag = false;
            sb = new StringBuilder();
            PelriZa.DBCommon.GetCommand(ref mCmd1);
            try
            {
                sb.Append(" Select batchid from suplimen ");
                sb.Append(" Where batchid = ? ");
                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@batchId", OleDbType.Integer).Value = (object)batchId;
                dr = objDB.TransReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        // The loop only drains the reader; flag becomes true on the first row.
                        while (dr.Read())
                        {
                            flag = true;
                        }
                    }
                    dr.Close();
                }
                return flag;
            }
            catch (Exception ex)
            {
                objDB.RollbackTrans(true);
                Type thisType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot check particular batch deleted from suplimen .", ex, thisType, ExceptionHandler.ExceptionType.Static);
                return false;
            }
            finally
            {
                // Closes the reader when an exception skipped the Close above.
                if (dr != null)
                {
                    if (!dr.IsClosed)
                    {
                        dr.Close();
                    }
                }
            }

        }
        /// <summary>
        /// Create Suplimen_Flag table if not present.
        /// </summary>
        private int CreateSuplimen_Flag(IDatabase objDbTrans)
        {
            // Returns 1 when dbo.Suplimen_Flag already exists. Otherwise it creates the table and
            // returns the create statement's result, or 0 if no reader came back. With a null
            // argument, it works on objDB outside any transaction.
            try
            {
                int result = 0;
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();
                // sys.tables and SCHEMA_NAME are SQL Server catalog features, so this check
                // expects a SQL Server database.
                sb.Append(" SELECT '['+SCHEMA_NAME(schema_id)+'].['+name+']' AS TableName FROM sys.tables where SCHEMA_NAME(schema_id) = 'dbo' AND name = 'Suplimen_Flag' ");
                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();
                if (objDbTrans != null)
                {
                    dr = objDbTrans.TransReader(mCmd1.CommandText, mCmd1.Parameters);
                }
                else
                {
                    dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                }

                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        // The reader is closed before the next command runs on the same
                        // connection.
                        dr.Close();
                        result = 1;
                    }
                    else
                    {
                        dr.Close();
                        sb.Clear();
                        // Because 1 = 2 is false for every row, SELECT INTO copies only suplimen's
                        // column layout into the new table.
                        sb.Append(" SELECT * INTO dbo.Suplimen_Flag From dbo.suplimen where 1 = 2 ");
                        mCmd1.CommandText = sb.ToString();
                        mCmd1.Parameters.Clear();
                        if (objDbTrans != null)
                        {
                            result = objDbTrans.ExecTrans(mCmd1.CommandText, mCmd1.Parameters);
                        }
                        else
                        {
                            result = objDB.ExecNonQuery(mCmd1.CommandText, mCmd1.Parameters);
                        }
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                // The catch rolls back on objDB, the class's own database object, rather than the
                // argument passed in.
                objDB.RollbackTrans(true);
                Type thisType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Failed to create Suplimen_Flag table.", ex, thisType, ExceptionHandler.ExceptionType.Static);
                return -1;
            }
            finally
            {
                if (dr != null)
                {
                    if (!dr.IsClosed)
                    {
                        dr.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Set values for new Flag columns
        /// </summary>
        private void SetFlagValues(List<DraroTro.BO.Salary.SalaryColumn> lstSalaryColumn, Dictionary<string, double> dicValues, SalaryStructure suplimen)
        {
            // Each a1..a60 and d1..d60 property gets its moved amount from dicValues, or 0 when it
            // has none. For example, dicValues {a5: 1200} leaves a5 = 1200 and every other a and d
            // value at 0. Each of these names must exist as a property of SalaryStructure, or
            // GetProperty returns null and the call throws.
            for (int cnt = 1; cnt <= 60; cnt++)
            {
                List<string> lst = new List<string>();
                lst.Add("a");
                lst.Add("d");
                foreach (var str in lst)
                {
                    if (dicValues.ContainsKey(str + cnt))
                        suplimen.GetType().GetProperty(str + cnt).SetValue(suplimen, dicValues[str + cnt]);
                    else
                        suplimen.GetType().GetProperty(str + cnt).SetValue(suplimen, 0);
                }
            }
            // The same rule applies to v1..v200. With {v10: 50}, only v10 is nonzero.
            for (int cnt = 1; cnt <= 200; cnt++)
            {
                string str = "v";
                if (dicValues.ContainsKey(str + cnt))
                    suplimen.GetType().GetProperty(str + cnt).SetValue(suplimen, dicValues[str + cnt]);
                else
                    suplimen.GetType().GetProperty(str + cnt).SetValue(suplimen, 0);
            }
            // Day, leave, hour and shift counts, leave slots L1..L5, and the net figures are
            // cleared so that the flag row carries only the moved amounts.
            suplimen.tot_day = 0;
            suplimen.day_paid = 0;
            suplimen.day_present = 0;
            suplimen.sk_leave = 0;
            suplimen.priv_leave = 0;
            suplimen.cas_leave = 0;
            suplimen.compen_leave_enjoy = 0;
            suplimen.compen_leave_accrued = 0;
            suplimen.OthLeave = 0;
            suplimen.wkly_off = 0;
            suplimen.paid_holiday = 0;
            suplimen.leave_wo_pay = 0;
            suplimen.day_absent = 0;
            suplimen.PLEnch = 0;
            suplimen.CLEnch = 0;
            suplimen.skench = 0;
            suplimen.OTEnch = 0;
            suplimen.COEnch = 0;
            suplimen.ot_hours = 0;
            suplimen.not_hours = 0;
            suplimen.shift_1 = 0;
            suplimen.shift_2 = 0;
            suplimen.shift_3 = 0;
            suplimen.sk_increm = 0;
            suplimen.cas_increm = 0;
            suplimen.priv_increm = 0;
            suplimen.compen_increm = 0;
            suplimen.OthIncrement = 0;
            suplimen.hr_rate = 0;
            suplimen.L1_ench = suplimen.L1_increm = suplimen.L1 = 0;
            suplimen.L2_ench = suplimen.L2_increm = suplimen.L2 = 0;
            suplimen.L3_ench = suplimen.L3_increm = suplimen.L3 = 0;
            suplimen.L4_ench = suplimen.L4_increm = suplimen.L4 = 0;
            suplimen.L5_ench = suplimen.L5_increm = suplimen.L5 = 0;
            suplimen.net_sal = suplimen.NetPaid = 0;
        }
        /// <summary>
        /// Stamps the current user and time, then saves through a new UserLogDB outside any
        /// transaction.
        /// </summary>
        private void AddLog(UserLog objUserLog)
        {
            objUserLog.UserId = objSpineUserIdentity.UserId;
            objUserLog.EntryTime = DateTime.Now;
            UserLogDB objUserLogDB = new UserLogDB(mCompanyCode);
            objUserLogDB.Save(objUserLog);
        }
        /// <summary>
        /// Returns the caption of the first field whose name matches exactly, or null when there is
        /// none.
        /// </summary>
        private string FieldCaption(List<PageField> lstPageField, string FieldName)
        {
            return lstPageField.Where(a => a.FieldName == FieldName)?.FirstOrDefault()?.FieldCaption;
        }

        /// <summary>
        /// Lists "S" rows for editing, joined to employee and batch details. Left joins yield empty
        /// strings when the employee or batch is missing. totalRecords is set only when rows are
        /// found, otherwise it keeps the caller's value. Returns null on an exception.
        /// </summary>
        public List<object> GetSuplimenEditEmployeesList(StandardFilters objStandardFilters, ref int totalRecords)
        {
            try
            {
                List<object> lstSupplimen = new List<object>();
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();
                sb.Append(" Select ");
                sb.Append(" suplimen.emp_code,empinfo.emp_t_code,empinfo.emp_name,BatchMast.BatchCode,suplimen.mnth_year,suplimen.PaidIn,suplimen.Batchid from suplimen ");
                sb.Append(" left join empinfo on suplimen.emp_code = empinfo.emp_code  ");
                sb.Append(" left join BatchMast on BatchMast.Batchid = suplimen.Batchid  ");
                // WHERE 1=1 lets the standard-filter text and each optional condition be appended
                // after it.
                sb.Append(" WHERE 1=1 ");
                sb.Append(SpinePayFilters.BuildStdCondition(objStandardFilters, objSpineUserIdentity, "empinfo"));
                sb.Append(" AND SupType = 'S' ");

                mCmd1.Parameters.Clear();
                // A month filter of 0 is treated as "no filter" for both mnth_year and PaidIn.
                if (objStandardFilters.BatchFromMnthYear != 0)
                {
                    sb.Append(" AND suplimen.mnth_year = ? ");
                    mCmd1.Parameters.Add("@mnth_year", OleDbType.Integer).Value = (object)objStandardFilters.BatchFromMnthYear;
                }
                if (objStandardFilters.BatchToMnthYear != 0)
                {
                    sb.Append(" AND suplimen.PaidIn = ? ");
                    mCmd1.Parameters.Add("@PaidIn", OleDbType.Integer).Value = (object)objStandardFilters.BatchToMnthYear;
                }
                mCmd1.CommandText = sb.ToString();
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                string emp_code;
                string Batchid = "";

                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        while (dr.Read())
                        {
                            // Batchid goes through Val, so an empty value becomes "0" before
                            // encryption. emp_code is encrypted as its raw text. Both encrypted
                            // values form the query string of the Edit link.
                            emp_code = GlobalFunctions.SpineEncryptURL(dr["emp_code"] + "").ToString();
                            Batchid = GlobalFunctions.SpineEncryptURL(Conversion.Val(dr["Batchid"] + "").ToString());

                            // The nine grid values run in this order: blank check-box column,
                            // emp_code, emp_t_code, emp_name, BatchCode, mnth_year, PaidIn,
                            // Batchid, and the Edit link.
                            lstSupplimen.Add(new GridRow<string, int, string, string, string, int, int, int, string>(
                                "",        //0  Disabled Check Box
                                Convert.ToInt32(Conversion.Val(dr["emp_code"] + "")),       //1 emp_code
                                Convert.ToString(dr["emp_t_code"] + ""),           //2 emp_t_code
                                 Convert.ToString(dr["emp_name"] + ""),          //3 emp_name
                                Convert.ToString(dr["BatchCode"] + ""),          //4 batchcode 
                                Convert.ToInt32(Conversion.Val(dr["mnth_year"] + "")),          //5 mnth_year 
                                Convert.ToInt32(Conversion.Val(dr["PaidIn"] + "")),  //6 PaidIn
                                 Convert.ToInt32(Conversion.Val(dr["Batchid"] + "")),  //7 batchid
                                Convert.ToString(" <a href = '../Supplementary/LoadSpread?emp_code=" + emp_code + "&batchId=" + Batchid + "' > Edit </a> ")));        //8 action 
                        }
                        dr.Close();
                    }
                }
                if (lstSupplimen.Count > 0)
                {
                    totalRecords = lstSupplimen.Count;
                }
                return lstSupplimen;

            }
            catch(Exception ex)
            {
                Type thisType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch records for supplementary edit.", ex, thisType, ExceptionHandler.ExceptionType.Static);
                return null;
            }
            finally
            {
                if (dr != null)
                {
                    if (!dr.IsClosed)
                    {
                        dr.Close();
                    }
                }
            }
        }
    }
}
