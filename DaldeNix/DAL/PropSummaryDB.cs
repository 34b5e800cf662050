/*
 * Reads, inserts and deletes PropSummary rows, each tying an employee and month to a master value
 * of one type, with day and report factors and upload details. GetList builds a report query:
 * rptFor picks the master table that supplies MasterText and also filters MasterType, groupBy
 * picks a GroupBy column and any extra join, and filters are bound as positional parameters. Save
 * inserts a batch inside one transaction, calling GetItem and IsRecordExists on the same shared
 * command before each insert to reject duplicates or conflicting upload types, and commits only
 * when the last insert returned a positive count. Delete removes rows by upload ID, and
 * GetMaxUploadId reads the highest upload ID. The command, reader and string builder are instance
 * fields shared across these calls.
 */
using System;
using System.Data.OleDb;
using System.Data.Common;
using System.Collections.Generic;
using System.Text;
using Microsoft.VisualBasic;
using SpinePayCommon.BO;
using DraroTro.BO;
using DraroTro.BO.Salary;
using SylaTec;
using SylaTec.Properties;
using PelriZa;
using PelriZa.Interface;
using PelriZa.Factory;
using System.Configuration;
using SpineDBHelper;

namespace DaldeNix.DAL
{
    /// <summary>
    /// Define all the method for Proportionate Summary DB
    /// </summary>
    public class PropSummaryDB
    {
        private const string MYNAMESPACE = "DaldeNix.DAL.PropSummaryDB";
        private StringBuilder sb = null;
        private IDatabase objDB = null;
        private OleDbCommand mCmd1 = null;
        /// <summary>
        /// Shared reader; each reading method closes it after reading or in its finally block so
        /// the next call starts with it closed.
        /// </summary>
        private DbDataReader dr = null;
        private PropSummary obj = null;
        /// <summary>
        /// Kept as a field, so GetList assigns a fresh list only when the reader has rows.
        /// </summary>
        private List<PropSummary> objList = null;
        private string mCompanyCode = "";
        private string mProvider = "";
        private int mGDatabaseType = 0;
        private SpineUserIdentity objSpineUserIdentity = null;

        /// <summary>
        /// Constructor defination
        /// </summary>
        /// <param name="mCompanyCode"></param>
        /// <param name="objSpineUserIdentity"></param>
        public PropSummaryDB(string mCompanyCode, SpineUserIdentity objSpineUserIdentity)
        {
            this.mCompanyCode = mCompanyCode;
            mProvider = ConfigurationManager.ConnectionStrings[mCompanyCode].ConnectionString;
            mGDatabaseType = GlobalFunctions.SetDatabaseType(ConfigurationManager.ConnectionStrings[mCompanyCode].ProviderName);
            mProvider = GlobalFunctions.EncodeData(mProvider);
            this.objDB = SpineDatabaseFactory.CreateFactory(mProvider, mGDatabaseType);
            this.objSpineUserIdentity = objSpineUserIdentity;
        }

        /// <summary>
        /// To get List from DataBase
        /// </summary>
        /// <param name="rptFor"></param>
        /// <param name="objFilterAndFields"></param>
        /// <param name="reportBasedOn"></param>
        /// <param name="groupBy"></param>
        /// <param name="empList"></param>
        /// <returns>List of PropSummary</returns>
        public List<PropSummary> GetList(int rptFor, FilterAndFields objFilterAndFields, string reportBasedOn, string groupBy = "", string empList = "")
        {
            try
            {
                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();
                // The ORDER BY uses the GroupBy alias, so the selected columns must include a
                // GroupBy column; each groupBy value handled below adds one.
                string orderByQuery = " ORDER BY GroupBy, PropSummary.mnth_year,MasterText";
                string fromTables = "";
                // "&" is a placeholder that is replaced with the MasterText expression once rptFor
                // is examined below. DISTINCT collapses rows that repeat identically, such as
                // those the join to DAYSSAL can multiply.
                sb.Append(" SELECT DISTINCT PropSummary.emp_code, &");
                sb.Append(" MasterType,MasterVal, ");
                sb.Append(" DayFactor,ReportFactor,PropSummary.mnth_year,UploadID,UploadType, ");
                sb.Append(" SheetMastId,PropSummary.UserId,UserName ");
                // Grade, branch, department and designation read empinfo columns directly and need
                // no extra join; the name-based options below also set fromTables.
                if (groupBy == "grade")
                {
                    sb.Append( " ,empinfo.gr_code GroupBy ");
                }
                else if (groupBy == "branch")
                {
                    sb.Append(" ,empinfo.br_code GroupBy ");
                }
                else if (groupBy == "department")
                {
                    sb.Append(" ,empinfo.dept GroupBy ");
                }              
                else if (groupBy == "designation")
                {
                    sb.Append(" ,empinfo.desig GroupBy ");
                }
                else if (groupBy == "division")
                {
                    sb.Append(" ,GrpDivision.DivisionName GroupBy");
                    fromTables = " LEFT JOIN DivisionMaster GrpDivision ON empinfo.DivisionId = GrpDivision.DivisionId ";
                }
                else if (groupBy == "unit")
                {
                    sb.Append(" ,GrpUnit.UnitName GroupBy");
                    fromTables = " LEFT JOIN EmpUnit GrpUnit ON empinfo.UnitId = GrpUnit.UnitId ";
                }
                else if (groupBy == "group")
                {
                    sb.Append(" ,GrpGroup.GroupName GroupBy");
                    fromTables = " LEFT JOIN EmpGroup GrpGroup ON empinfo.GroupId = GrpGroup.GroupId ";
                }
                else if (groupBy == "category")
                {
                    sb.Append(" ,GrpCategory.CategoryName GroupBy");
                    fromTables = " LEFT JOIN EmpCategory GrpCategory ON empinfo.CategoryId = GrpCategory.CategoryId ";
                }
                else if (groupBy == "bank")
                {
                    sb.Append(" ,bankMaster.BankName GroupBy");
                    fromTables = " LEFT JOIN bankMaster ON empinfo.BankId = bankMaster.BankId ";
                }
                else if (groupBy == "state")
                {                    
                    sb.Append(" ,StateMast.State_name GroupBy");
                    // The state option needs two joins, from the employee to its branch and from
                    // the branch to its state.
                    fromTables = " INNER JOIN empbranch GrpBranch ON empinfo.BranchId = GrpBranch.BranchId ";
                    fromTables += " INNER JOIN StateMast ON StateMast.State_Id = GrpBranch.State_Id ";
                }
                else if (groupBy == "salaryMonth")
                {
                    // Month numbers are selected here and turned into month names when each row is
                    // read.
                    sb.Append(" ,mnth_year GroupBy");
                }
                else if (groupBy == "")
                {
                    // An empty groupBy selects a blank constant so ORDER BY GroupBy still resolves
                    // and every row falls into one group.
                    sb.Append(" ,' '  GroupBy ");
                }
                sb.Append(" FROM PropSummary ");
                sb.Append(" INNER JOIN empinfo ON empinfo.emp_code = PropSummary.emp_code ");
                sb.Append(" INNER JOIN DAYSSAL ON DAYSSAL.emp_code = empinfo.emp_code");
                sb.Append(" INNER JOIN UA_UserMaster ON UA_UserMaster.UserId=PropSummary.UserId ");
                // rptFor chooses the master table joined on MasterVal and the text that replaces
                // "&"; for example rptFor 3 joins empdept and selects empdept.dept as MasterText.
                // Any value outside 1 to 6 uses EmpCategory.
                if (1 == rptFor)
                {                        
                   sb.Append(" INNER JOIN empgrade ON empgrade.GradeId = PropSummary.MasterVal ");
                   sb.Replace("&", "empgrade.Grade as MasterText,");
                }
                else if (2 == rptFor)
                {
                    sb.Append(" INNER JOIN empbranch ON empbranch.BranchId = PropSummary.MasterVal ");
                    sb.Replace("&", "empbranch.branch as MasterText,");
                }
                else if (3 == rptFor)
                {                    
                    sb.Append(" INNER JOIN empdept ON empdept.DeptId = PropSummary.MasterVal ");
                    sb.Replace("&", "empdept.dept as MasterText,");
                }                
                else if (4 == rptFor)
                {                    
                    sb.Append(" INNER JOIN DivisionMaster ON DivisionMaster.divisionId = PropSummary.MasterVal ");
                    sb.Replace("&", "DivisionMaster.DivisionName as MasterText,");
                }
                else if (5 == rptFor)
                {
                    sb.Append(" INNER JOIN EmpGroup ON EmpGroup.GroupId = PropSummary.MasterVal ");
                    sb.Replace("&", "EmpGroup.GroupName as MasterText,");
                }
                else if (6 == rptFor)
                {
                    sb.Append(" INNER JOIN EmpUnit ON EmpUnit.UnitId = PropSummary.MasterVal ");
                    sb.Replace("&", "EmpUnit.UnitName as MasterText,");
                }
                else
                {                    
                    sb.Append(" INNER JOIN EmpCategory ON EmpCategory.CategoryId = PropSummary.MasterVal ");
                    sb.Replace("&", "EmpCategory.CategoryName as MasterText,");
                }               
                // Only the groupBy options that set fromTables append it, after the master-table
                // join.
                if (groupBy == "division" || groupBy == "unit" || groupBy == "group" || groupBy == "category" || groupBy == "bank" ||groupBy=="state")
                {
                    sb.Append(" " + fromTables + " ");
                }
                sb.Append(" WHERE 1=1 ");
                // From here on, each '?' appended to the text and each parameter added must stay
                // in the same order, since OleDb binds by position.
                mCmd1.Parameters.Clear();
                sb.Append(" AND PropSummary.MasterType = ? ");
                // MasterType is bound to rptFor itself, so the stored type matches the master
                // table chosen above.
                mCmd1.Parameters.Add("@MasterType", OleDbType.Integer).Value = rptFor;
                if (reportBasedOn!="")
                {
                    sb.Append(" AND PropSummary.UploadType = ? ");
                    mCmd1.Parameters.Add("@UploadType", OleDbType.VarChar).Value = reportBasedOn;
                }
                if (objFilterAndFields != null)
                {
                    // The month range, company, pay mode and standard filters apply only when
                    // objFilterAndFields is supplied; without it only MasterType, the upload type
                    // and the employee list filter the rows.
                    sb.Append(" AND PropSummary.Mnth_year >= ? AND PropSummary.mnth_year <= ? ");
                    mCmd1.Parameters.Add("@fromMnthYear", OleDbType.Integer).Value = objFilterAndFields.ReportFilters.fromMnth_year;
                    mCmd1.Parameters.Add("@toMnthYear", OleDbType.Integer).Value = objFilterAndFields.ReportFilters.toMnth_year;
                    if (!String.IsNullOrEmpty(objFilterAndFields.CompCode))
                    {
                        sb.Append(" AND Compid = ? ");
                        mCmd1.Parameters.Add("@compId", OleDbType.Integer).Value = objFilterAndFields.CompCode;
                    }
                    if (!String.IsNullOrEmpty(objFilterAndFields.ReportFilters.payMode))
                    {
                        sb.Append(" AND empinfo.mode = ?");
                        mCmd1.Parameters.Add("@mode", OleDbType.VarChar).Value = objFilterAndFields.ReportFilters.payMode;
                    }
                    sb.Append(SpinePayFilters.BuildStdCondition(objFilterAndFields.Filters, objSpineUserIdentity, "empinfo"));
                    // BuildCurrentEmpCond receives the command by ref and can add its own
                    // parameters, so its condition is appended after all earlier placeholders; it
                    // is given the current time for both dates.
                    sb.Append(SpinePayFilters.BuildCurrentEmpCond(ref mCmd1, DateTime.Now, DateTime.Now, SpinePayFilters.GetEmpSettleType(objFilterAndFields.CurrentEmpFilter.EmployeeStatus), "1", false, false));
                }

                if (!String.IsNullOrEmpty(empList))
                    {
                        // Each item is trimmed of spaces and single quotes and kept only if it
                        // parses as an integer, then written into the SQL text; for example "'12',
                        // 7,abc" gives IN (12,7).
                        List<string> lstEmpCode = new List<string>();
                        foreach (string empCode in empList.Split(','))
                        {
                            int iEmpCode;
                            if (int.TryParse(empCode.Trim().Trim('\''), out iEmpCode))
                            {
                                lstEmpCode.Add(iEmpCode.ToString());
                            }
                        }
                        sb.Append(" AND empinfo.emp_code IN (" + string.Join(",", lstEmpCode) + ")");
                    }
                sb.Append(" " + orderByQuery);
                mCmd1.CommandText = sb.ToString();

                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        objList = new List<PropSummary>();
                        // Each column is concatenated with "" so DBNull becomes an empty string,
                        // which Conversion.Val turns into 0 for the numeric fields.
                        while (dr.Read())
                        {
                            obj = new PropSummary();
                            obj.emp_code = Convert.ToInt32(dr["emp_code"] + "");
                            obj.MasterType = Convert.ToInt32(dr["MasterType"] + "");
                            obj.MasterVal = Convert.ToInt32(Conversion.Val(dr["MasterVal"] + ""));
                            obj.MasterText = Convert.ToString(dr["MasterText"] + "");
                            obj.DayFactor = Conversion.Val(dr["DayFactor"] + "");
                            obj.ReportFactor = Conversion.Val(dr["ReportFactor"] + "");
                            obj.mnth_year = Convert.ToInt32(Conversion.Val(dr["mnth_year"] + ""));
                            obj.UploadID = Convert.ToInt32(Conversion.Val(dr["UploadID"] + ""));
                            obj.UploadType = Convert.ToString(dr["UploadType"] + "");
                            obj.SheetMastId = Convert.ToInt32(Conversion.Val(dr["SheetMastId"] + ""));
                            obj.UserId = Convert.ToInt32(Conversion.Val(dr["UserId"] + ""));
                            // For salaryMonth the GroupBy value is a month number converted to its
                            // "MMM" name; for every other option it is kept as text.
                            obj.GroupBy = (groupBy == "salaryMonth") ? CommonFunctions.GetMonthYearName(Convert.ToInt32(Convert.ToString(dr["GroupBy"] + "")), "MMM") : Convert.ToString(dr["GroupBy"] + "");
                            obj.mnth_year_name = Convert.ToString(CommonFunctions.GetMonthYearName(Convert.ToInt32(Conversion.Val(dr["mnth_year"] + "")),"MMM"));
                            obj.UserName = Convert.ToString(dr["UserName"] + "");
                            objList.Add(obj);
                        }
                    }
                }
                return objList;
            }
            catch (Exception ex)
            {
                Type objType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch record of Proportinate Master.", ex, objType, ExceptionHandler.ExceptionType.Business);
                // Null after logging signals a failure to the caller.
                return null;
            }
            finally
            {
                // Closes the reader even when mapping a row throws.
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
        /// To insert in the DataBase
        /// </summary>
        /// <param name="objList"></param>
        /// <param name="ErrorMsg"></param>
        /// <returns>int</returns>
        public int Save(List<PropSummary> objList, ref string ErrorMsg)
        {
            try
            {
                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();
                int iRet = 0;
                PropSummary objItem = null;
                // The transaction starts before the loop so GetItem and IsRecordExists read
                // through TransReader inside it, and all inserts of the batch commit or roll back
                // together.
                objDB.BeginTrans();
                foreach (PropSummary obj in objList)
                {
                    // GetItem and IsRecordExists both overwrite mCmd1's text and parameters and
                    // replace sb, so the insert statement and its parameters are rebuilt from
                    // scratch after them on each pass.
                    objItem = GetItem(obj,ref mCmd1);
                    // An exact match on employee, month, type, value and upload type stops the
                    // batch with iRet 0, which rolls back any rows already inserted in this batch.
                    if (IsRecordExists(obj, ref mCmd1))
                    {
                        iRet = 0;
                        ErrorMsg = string.Format("Record is already exists at line no. {0}", obj.iLineNo);
                        break;
                    }
                    if (objItem != null)
                    {
                       // A row for the same employee, month and type but a different upload type
                       // is a conflict. Both sides are trimmed and null is treated as empty, so a
                       // stored "" and an incoming null count as equal.
                       if ((Convert.ToString(objItem.UploadType??"")).Trim() != (Convert.ToString(obj.UploadType ?? "")).Trim())
                        {
                            iRet = 0;
                            ErrorMsg = string.Format("Record is already exists for {0} for {1} at line no. {2}", CommonFunctions.GetMonthYearName(obj.mnth_year, "MMM"), obj.MasterText, obj.iLineNo);
                            break;
                        }
                    }                    
                    sb.Clear();
                    sb.Append(" Insert into PropSummary( ");
                    sb.Append(" MasterType, MasterVal, DayFactor ");
                    sb.Append(" ,ReportFactor,mnth_year, UploadID, UploadType, SheetMastId ");
                    sb.Append(" ,UserId, emp_code ) ");
                    sb.Append(" values ( ");
                    sb.Append(" ?, ?, ?, ?");
                    sb.Append(", ?, ?, ?, ?");
                    sb.Append(", ?, ? ) ");
                    mCmd1.CommandText = sb.ToString();
                    mCmd1.Parameters.Clear();
                    // Ten parameters are added in the order of the column list above, matching the
                    // ten positional placeholders.
                    mCmd1.Parameters.Add("@MasterType", OleDbType.TinyInt);
                    mCmd1.Parameters.Add("@MasterVal", OleDbType.Integer);
                    mCmd1.Parameters.Add("@DayFactor", OleDbType.Double);
                    mCmd1.Parameters.Add("@ReportFactor", OleDbType.Double);
                    mCmd1.Parameters.Add("@mnth_year", OleDbType.Integer);
                    mCmd1.Parameters.Add("@UploadID", OleDbType.Integer);
                    mCmd1.Parameters.Add("@UploadType", OleDbType.VarChar);
                    mCmd1.Parameters.Add("@SheetMastId", OleDbType.Integer);
                    mCmd1.Parameters.Add("@UserId", OleDbType.Integer);
                    mCmd1.Parameters.Add("@emp_code", OleDbType.Integer);
                    mCmd1.Parameters["@MasterType"].Value = obj.MasterType;
                    mCmd1.Parameters["@MasterVal"].Value = obj.MasterVal;
                    mCmd1.Parameters["@DayFactor"].Value = obj.DayFactor;
                    mCmd1.Parameters["@ReportFactor"].Value = obj.ReportFactor;
                    mCmd1.Parameters["@mnth_year"].Value = obj.mnth_year;
                    mCmd1.Parameters["@UploadID"].Value = obj.UploadID;
                    mCmd1.Parameters["@UploadType"].IsNullable = true;
                    // A null UploadType is stored as DBNull.
                    if (obj.UploadType == null)
                    {
                        mCmd1.Parameters["@UploadType"].Value = DBNull.Value;
                    }
                    else
                    {
                        mCmd1.Parameters["@UploadType"].Value = obj.UploadType;
                    }                    
                    mCmd1.Parameters["@SheetMastId"].Value = obj.SheetMastId;
                    mCmd1.Parameters["@UserId"].Value = obj.UserId;
                    mCmd1.Parameters["@emp_code"].Value = obj.emp_code;
                    iRet = objDB.ExecTrans(mCmd1.CommandText, mCmd1.Parameters);
                    // A negative result stops the loop; iRet keeps that value and leads to a
                    // rollback.
                    if (iRet < 0)
                    {
                        break;
                    }
                }
                // The commit depends only on the last ExecTrans result. An empty list leaves iRet
                // at 0, so nothing is committed and 0 is returned; a duplicate or conflict break
                // also gives 0.
                if (iRet > 0)
                {
                    objDB.CommitTrans(true);
                }
                else
                {
                    objDB.RollbackTrans(true);
                }
                return iRet;
            }
            catch (Exception ex)
            {
                // Any exception, including the one IsRecordExists rethrows, rolls back the whole
                // batch; ErrorMsg is then set to the generic save error and -1 is returned.
                objDB.RollbackTrans(true);
                Type objType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot save record of Proportinate Master.", ex, objType, ExceptionHandler.ExceptionType.Business);
                ErrorMsg = Resources.SaveError;
                return -1;
            }
        }


        /// <summary>
        /// To get Item(Master) from the DataBase
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="mCmd1"></param>
        /// <returns></returns>
        public PropSummary GetItem(PropSummary obj, ref OleDbCommand mCmd1)
        {

            // Looks up by employee, month and master type only, ignoring MasterVal and UploadType,
            // and reads the first matching row; runs on the caller's command through TransReader
            // so it sees Save's transaction.
            try
            {
                sb = new StringBuilder();
                sb.Append(" SELECT  ");
                sb.Append(" emp_code, MasterType,MasterVal,mnth_year, ");
                sb.Append(" DayFactor,ReportFactor,UploadID,UploadType, ");
                sb.Append(" SheetMastId,UserId ");
                sb.Append(" FROM PropSummary ");
                sb.Append(" WHERE emp_code = ? and mnth_year= ? and MasterType= ? ");
                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@emp_code", OleDbType.Integer).Value = obj.emp_code;
                mCmd1.Parameters.Add("@mnth_year", OleDbType.Integer).Value = obj.mnth_year;
                mCmd1.Parameters.Add("@MasterType", OleDbType.TinyInt).Value = obj.MasterType;
                dr = objDB.TransReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        dr.Read();
                        // A new object replaces the argument, so the caller's object is left
                        // unchanged and null is returned when no row matches.
                        obj = new PropSummary();
                        obj.emp_code = Convert.ToInt32(dr["emp_code"] + "");
                        obj.MasterType =  Convert.ToInt32(dr["MasterType"] + "");
                        obj.MasterVal = Convert.ToInt32(Conversion.Val(dr["MasterVal"] + ""));
                        obj.mnth_year = Convert.ToInt32(Conversion.Val(dr["mnth_year"] + ""));
                        obj.DayFactor =  Conversion.Val(dr["DayFactor"] + "");
                        obj.ReportFactor = Conversion.Val(dr["ReportFactor"] + "");
                        obj.UploadID =  Convert.ToInt32(Conversion.Val(dr["UploadID"] + ""));
                        // A NULL stored upload type becomes an empty string here, which Save's
                        // comparison treats the same as null.
                        obj.UploadType =  Convert.ToString(dr["UploadType"] + "");
                        obj.SheetMastId = Convert.ToInt32(Conversion.Val(dr["SheetMastId"] + ""));
                        obj.UserId = Convert.ToInt32(Conversion.Val(dr["UserId"] + ""));
                    }
                    else
                    {
                        obj = null;
                    }
                    dr.Close();
                }
                return obj;
            }
            catch (Exception ex)
            {
                Type objType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch record of Proportinate Master.", ex, objType, ExceptionHandler.ExceptionType.Business);
                // Save treats this null the same as no existing row, so a failed lookup skips the
                // conflict check.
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

        /// <summary>
        /// To delete by UploadId
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public int Delete(PropSummary obj)
        {
            try
            {
                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();
                // Removes every row with this upload ID, across all employees and months; returns
                // ExecNonQuery's result, or -1 after logging if it throws.
                sb.Append(" Delete from  PropSummary Where UploadId = ? ");
                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@uploadId", OleDbType.Integer).Value = obj.UploadID;
                return objDB.ExecNonQuery(mCmd1.CommandText, mCmd1.Parameters);
            }
            catch (Exception ex)
            {
                Type objType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot delete record of Proportinate Master.", ex, objType, ExceptionHandler.ExceptionType.Business);
                return -1;
            }
        }

        /// <summary>
        /// To Get Max UploadId
        /// </summary>
        /// <returns></returns>
        public int GetMaxUploadId()
        {
            try
            {
                DBCommon.GetCommand(ref mCmd1);
                // Passes the encoded connection string stored by the constructor; returns -1 after
                // logging if the lookup throws.
                return DBCommon.GetMaxID("PropSummary", "UploadID", mProvider);
            }
            catch (Exception ex)
            {
                Type objType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot delete record of Proportinate Master.", ex, objType, ExceptionHandler.ExceptionType.Business);
                return -1;
            }
        }

        /// <summary>
        /// To check whether the User has entered duplicate entry
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="mCmd1"></param>
        /// <returns></returns>
        public bool IsRecordExists(PropSummary obj, ref OleDbCommand mCmd1)
        {
            try
            {
                // All five key fields must match for a duplicate, and any returned row counts as
                // one; runs on Save's command through TransReader.
                sb = new StringBuilder();
                bool blExist = false;
                sb.Append(" SELECT  ");
                sb.Append(" emp_code, MasterType,MasterVal,mnth_year, ");
                sb.Append(" DayFactor,ReportFactor,UploadID,UploadType, ");
                sb.Append(" SheetMastId,UserId ");
                sb.Append(" FROM PropSummary ");
                sb.Append(" WHERE emp_code = ? and mnth_year=? and MasterType=? and MasterVal=? and UploadType=? ");
                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@emp_code", OleDbType.Integer).Value = obj.emp_code;
                mCmd1.Parameters.Add("@mnth_year", OleDbType.Integer).Value = obj.mnth_year;
                mCmd1.Parameters.Add("@MasterType", OleDbType.TinyInt).Value = obj.MasterType;
                mCmd1.Parameters.Add("@MasterVal", OleDbType.Integer).Value = obj.MasterVal;
                mCmd1.Parameters.Add("@UploadType", OleDbType.VarChar).Value = obj.UploadType;
                dr = objDB.TransReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        blExist = true;
                    }
                    dr.Close();
                }
                return blExist;
            }
            catch (Exception ex)
            {
                Type objType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch record of Proportinate Master.", ex, objType, ExceptionHandler.ExceptionType.Business);
                // Rethrows after logging, unlike the other methods, so Save's catch rolls back the
                // batch.
                throw;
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
