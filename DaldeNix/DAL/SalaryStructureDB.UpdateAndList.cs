/*
 * Updates, deletes and lists salary-structure rows in the table named by tabName. Each method
 * builds OLE DB SQL with positional '?' placeholders on the shared mCmd1 command and sb builder.
 * SaveTrans and Delete run inside the caller's transaction when one is passed, or directly on
 * objDB otherwise. They return the affected count, or -1 after logging. GetList joins empinfo to
 * tabName and adds batch, attendance, standard-filter and maker-checker conditions, sometimes
 * joining several SELECT branches with UNION behind a CTE. Because every method reassigns the
 * shared command and builder, calls on one instance must not overlap.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Linq;
using System.Data.Common;
using System.Data.OleDb;
using Microsoft.VisualBasic;

using SylaTec;
using PelriZa;
using PelriZa.Interface;
using SpineDBHelper;
using SpinePayCommon.BO;
using SpinePayCommon.DAL;
using DraroTro.BO.Salary;
using DraroTro.BO;

namespace DaldeNix.DAL
{
    #region "SalaryStructureDB Class"
    /// <summary>
    /// DataBase Class for Salary Structure
    /// </summary>
    public partial class SalaryStructureDB
    {


        #region "SaveTrans method 1"
        /// <summary>
        /// update existing items
        /// </summary>
        public int SaveTrans(Dictionary<string, object> colDictionary, int mnth_year, int emp_code, IDatabase objDBTrans, string SupType = "", int BatchId = 0,int GradeId=0)
        {
            // sb and mCmd1 are class-level fields reset here, so this method must not run
            // alongside another call on the same instance.
            sb = new StringBuilder();
            DBCommon.GetCommand(ref mCmd1);

            int i = 0;
            try
            {
                // Each dictionary entry becomes one "key = ?" pair, and the key is written
                // straight into the SQL text as a column name. Example: {"Basic": 5000.0,
                // "Remark": "x"} gives "SET Basic = ? , Remark = ?" with a Double parameter and
                // then a VarChar parameter.
                sb.Append(" UPDATE " + tabName + " SET ");
                mCmd1.Parameters.Clear();
                // SQL text and parameters are appended in the same loop pass, so their positional
                // order stays aligned whatever order the dictionary enumerates in.
                foreach (var item in colDictionary)
                {
                    sb.Append(item.Key);
                    sb.Append(" = ? ");
                    if (i < colDictionary.Count - 1)
                    {
                        sb.Append(", ");
                    }
                    // A null value throws here on GetType, and the catch turns that into -1.
                    if (item.Value.GetType() == typeof(string))
                    {
                        mCmd1.Parameters.Add("@" + item.Key, OleDbType.VarChar).Value = item.Value;
                    }
                    else if (item.Value.GetType() == typeof(Double))
                    {
                        mCmd1.Parameters.Add("@" + item.Key, OleDbType.Double).Value = item.Value;
                    }
                    else if (item.Value.GetType() == typeof(int))
                    {
                        mCmd1.Parameters.Add("@" + item.Key, OleDbType.Integer).Value = item.Value;
                    }

                    i++;
                }
                // WHERE 1=1 lets every optional filter start with AND. Filters of 0 or less are
                // left out, so when all four ids are 0 the update reaches every row of tabName
                // that the remaining clauses allow.
                sb.Append(" WHERE 1=1 ");
                if (emp_code > 0)
                {
                    // WHERE parameters follow all SET parameters, in the same order as their
                    // placeholders, because OLE DB binds '?' by position.
                    sb.Append(" AND emp_code = ?");
                    mCmd1.Parameters.Add("@emp_code", OleDbType.Integer).Value = emp_code;
                }
                if (mnth_year > 0)
                {
                    sb.Append(" AND mnth_year = ?");
                    mCmd1.Parameters.Add("@mnth_year", OleDbType.Integer).Value = mnth_year;
                }
                if (BatchId > 0)
                {
                    sb.Append(" AND BatchId = ?");
                    mCmd1.Parameters.Add("@BatchId", OleDbType.Integer).Value = BatchId;
                }
                if (GradeId > 0)
                {
                    sb.Append(" AND GradeId = ? ");
                    mCmd1.Parameters.Add("@GradeId", OleDbType.Integer).Value = GradeId;
                }
                // SupType narrows only the Suplimen table; for any other table it is ignored even
                // when given.
                if ((tabName == "Suplimen"))
                {
                    if (!(string.IsNullOrEmpty(SupType)))
                    {
                        sb.Append(" AND SupType = ?");
                        mCmd1.Parameters.Add("@SupType", OleDbType.VarChar).Value = SupType;
                    }
                }

                // For the two arrears tables, when the SET list writes Batchid, only rows not yet
                // tied to a batch (NULL or 0) are updated. The key is looked up exactly as
                // spelled, "Batchid".
                if ((tabName == "EmpPayHisArrears") || (tabName == "Arrears_Basket"))
                {
                    if (colDictionary.Keys.Contains("Batchid"))
                    {
                        sb.Append(" AND (BatchId IS NULL OR BatchId = 0)");
                    }
                }

                mCmd1.CommandText = sb.ToString();

                // A non-null objDBTrans runs the update inside the caller's transaction, which
                // owns commit and rollback; otherwise the update runs directly on objDB.
                if (objDBTrans != null)
                {

                    return objDBTrans.ExecTrans(mCmd1.CommandText, mCmd1.Parameters);
                }

                return objDB.ExecNonQuery(mCmd1.CommandText, mCmd1.Parameters);
            }
            catch (Exception ex)
            {
                // Any failure is logged and reported as -1, so a caller inside a transaction can
                // test for it and roll back.
                Type objType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot Save record in " + tabName + ".", ex, objType, ExceptionHandler.ExceptionType.SystemException);
                return -1;
            }
        }
        #endregion

        #region "Delete Salary Structure"
        /// <summary>
        /// delete item
        /// </summary>
        public int Delete(SalaryStructure objSalaryStructure, IDatabase objDBTrans)
        {
            int returnValue = 0;
            DBCommon.GetCommand(ref mCmd1);
            try
            {
                sb = new StringBuilder();
                sb.Append(" DELETE FROM ");
                sb.Append(tabName);
                // Employee and month always filter the delete. objEmployee and objBatch must be
                // non-null, or the exception path returns -1.
                sb.Append(" WHERE emp_code = ? AND mnth_year = ? ");

                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@emp_code", OleDbType.Integer).Value = objSalaryStructure.objEmployee.emp_code;
                mCmd1.Parameters.Add("@mnth_year", OleDbType.Integer).Value = objSalaryStructure.mnth_year;

                // A Batchid of 0 or less leaves the batch out, so the employee's rows for that
                // month are removed across all batches.
                if (objSalaryStructure.objBatch.Batchid > 0)
                {
                    sb.Append(" AND BatchId = ? ");
                    mCmd1.Parameters.Add("@BatchId", OleDbType.Integer).Value = objSalaryStructure.objBatch.Batchid;
                }


                mCmd1.CommandText = sb.ToString();

                if (objDBTrans != null)
                {
                    returnValue = objDBTrans.ExecTrans(mCmd1.CommandText, mCmd1.Parameters);
                }
                else
                {
                    returnValue = objDB.ExecNonQuery(mCmd1.CommandText, mCmd1.Parameters);
                }
            }
            catch (Exception ex)
            {
                Type objType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot delete .", ex, objType, ExceptionHandler.ExceptionType.SystemException);
                returnValue = -1;
            }
            return returnValue;
        }
        #endregion

        #region Get list
        /// <summary>
        /// Builds and runs one query over empinfo joined to tabName and returns its first table, or
        /// null after logging. A non-empty pColumn is used as the column list; otherwise
        /// plstColumns is joined with commas.
        /// </summary>
        private DataTable GetList(StandardFilters objStandardFilters, string pColumn, List<string> plstColumns, int mnth_year, int batchId, bool DoNotShowProcessedEmp, string extraCondition = "", bool isMultiStruct = false)
        {
            DBCommon.GetCommand(ref mCmd1);
            sb = new StringBuilder();
            StringBuilder sbbase = new StringBuilder();
            StringBuilder sbextrcond = new StringBuilder();
            mCmd1.Parameters.Clear();
            SalaryProcessDB objspy = new SalaryProcessDB(mCompanyCode);

            AppSetUpDB objApp = new AppSetUpDB(mCompanyCode);
            bool BlnIsReviewer = false;
            // A missing setup item or value becomes "", which Val turns into 0 and so false. Any
            // non-zero number switches on the reviewer variants of the "C" and "R" filters.
            BlnIsReviewer = Convert.ToBoolean(Conversion.Val(objApp.GetItem("Masters", "ReviewerReq")?.SetupValue ?? ""));
            try
            {
                if (objStandardFilters != null && !string.IsNullOrEmpty(objStandardFilters.ExtraFilterCond))
                {
                    // CTEDATA keeps one maker-checker row per employee, the one with the highest
                    // SlipSrNo, through ROW_NUMBER partitioned by emp_code. It is declared only
                    // when ExtraFilterCond is set, because only those branches use it.
                    sbbase.Append(" WITH CTEDATA(Emp_Code,Checker,SlipSrNo)");
                    sbbase.Append(" AS (select A.Emp_Code,A.Checker, A.SlipSrNo FROM ");
                    sbbase.Append(" (SELECT ROW_NUMBER() OVER (PARTITION BY EMP_CODE ORDER BY SlipSrNo DESC)AS RNM, * FROM Emppay_Proposed_Mkr_Ckr) ");
                    sbbase.Append(" A WHERE A.rnm = 1) ");
                }
                sb.Append(" Select DISTINCT ");
                // sbextrcond is a second SELECT whose column list is the extraCondition text. It
                // is used only as the last UNION branch for filter "M".
                sbextrcond.Append(" Select DISTINCT ");
                if (!string.IsNullOrEmpty(pColumn))
                {
                    sb.Append(pColumn);
                }
                else
                {
                    sb.Append(CsharpHelper.ConvertToCommaSeperatedString(plstColumns));
                }
                if (!string.IsNullOrEmpty(extraCondition))
                {
                    sbextrcond.Append(extraCondition);
                }
                if (objStandardFilters != null && !string.IsNullOrEmpty(objStandardFilters.ExtraFilterCond))
                {
                    // SlipSrNo is the proposed slip number when the checker flag is 'N', the slip
                    // number or 0 when no checker row joined, and 0 for any other flag.
                    sb.Append(", CASE WHEN Emppay_Proposed_Mkr_Ckr.Checker = 'N' THEN emppay_proposed.SlipSrNo ");
                    sb.Append(" WHEN Emppay_Proposed_Mkr_Ckr.Checker IS NULL THEN ISNULL(emppay_proposed.SlipSrNo,0) ");
                    sb.Append(" ELSE 0 END SlipSrNo ");

                    sbextrcond.Append(", CASE WHEN Emppay_Proposed_Mkr_Ckr.Checker = 'N' THEN emppay_proposed.SlipSrNo ");
                    sbextrcond.Append(" WHEN Emppay_Proposed_Mkr_Ckr.Checker IS NULL THEN ISNULL(emppay_proposed.SlipSrNo,0) ");
                    sbextrcond.Append(" ELSE 0 END SlipSrNo ");
                }
                sb.Append(" from empinfo left outer join ");
                sb.Append(tabName);
                sb.Append(" on empinfo.emp_code = ");
                sb.Append(tabName + ".emp_code ");

                sbextrcond.Append(" from empinfo left outer join ");
                sbextrcond.Append(tabName);
                sbextrcond.Append(" on empinfo.emp_code = ");
                sbextrcond.Append(tabName + ".emp_code ");

                if (mnth_year > 0)
                {
                    // The month test sits in the join's ON clause, not the WHERE, so employees
                    // with no row for that month still appear, with NULL tabName columns.
                    sb.Append(" AND ");
                    sb.Append(tabName);
                    sb.Append(".mnth_year = ?");
                    mCmd1.Parameters.Add("@mnth_year", OleDbType.Integer).Value = mnth_year;
                }
                if (tabName.ToLower() == "emppay")
                {
                    sb.Append(" left outer join ");
                    sb.Append(" Emppay_Proposed_Mkr_Ckr ");
                    sb.Append(" on EmpPay.emp_code = ");
                    sb.Append("Emppay_Proposed_Mkr_Ckr");
                    // 1 = 2 never holds, so every Emppay_Proposed_Mkr_Ckr column is NULL for
                    // EmpPay. The join only makes the table name available to the CASE above and
                    // to the Checker filter below, which then always passes through its IS NULL
                    // branch.
                    sb.Append(".emp_code " + " AND 1 = 2 ");

                    sbextrcond.Append(" left outer join ");
                    sbextrcond.Append(" Emppay_Proposed_Mkr_Ckr ");
                    sbextrcond.Append(" on EmpPay.emp_code = ");
                    sbextrcond.Append(" Emppay_Proposed_Mkr_Ckr");
                    sbextrcond.Append(".emp_code" + " and 1 = 2 ");
                }

                if (batchId > 0)
                {
                    // The inner joins keep only employees listed in BatchTrans; the batch id
                    // itself is filtered in the WHERE.
                    sb.Append(" inner join BatchTrans on empinfo.emp_code = BatchTrans.emp_code ");
                    sb.Append(" inner join BatchMast on BatchTrans.BatchId = BatchMast.BatchId ");
                }

                //when set donotview processed then join atten for the month
                if (DoNotShowProcessedEmp && mnth_year > 0)
                {
                    // Together with "atten.emp_code is NUll" below, this keeps only employees with
                    // no attendance row for the month. mnth_year is an int, so it is written into
                    // the text as a number.
                    sb.Append(" left outer join atten on atten.emp_code = empinfo.emp_code ");
                    sb.Append(" and atten.mnth_year = " + mnth_year);
                }
                if (objStandardFilters != null && !string.IsNullOrEmpty(objStandardFilters.ExtraFilterCond))
                {
                    // The emppay_proposed join is added only when that exact join text, compared
                    // in upper case, is not already present, so the table is never joined twice.
                    if (!sb.ToString().ToUpper().Contains("LEFT OUTER JOIN EMPPAY_PROPOSED ON EMPINFO.EMP_CODE = EMPPAY_PROPOSED.EMP_CODE"))
                    {
                        sb.Append(" LEFT OUTER JOIN emppay_proposed ON empinfo.emp_code = emppay_proposed.emp_code ");
                    }
                    // For EmpPay, the maker-checker table is already joined above.
                    if (tabName.ToLower() != "emppay")
                    {
                        sb.Append(" LEFT OUTER JOIN Emppay_Proposed_Mkr_Ckr ON Emppay_Proposed_Mkr_Ckr.SlipSrNo = emppay_proposed.SlipSrNo ");
                    }
                    sb.Append(" LEFT OUTER JOIN CTEDATA ON CTEDATA.SlipSrNo = Emppay_Proposed_Mkr_Ckr.SlipSrNo ");

                    if (!sbextrcond.ToString().ToUpper().Contains("LEFT OUTER JOIN EMPPAY_PROPOSED ON EMPINFO.EMP_CODE = EMPPAY_PROPOSED.EMP_CODE"))
                    {
                        sbextrcond.Append(" LEFT OUTER JOIN emppay_proposed ON empinfo.emp_code = emppay_proposed.emp_code ");
                    }
                    if (tabName.ToLower() != "emppay")
                    {
                        sbextrcond.Append(" LEFT OUTER JOIN Emppay_Proposed_Mkr_Ckr ON Emppay_Proposed_Mkr_Ckr.SlipSrNo = emppay_proposed.SlipSrNo ");
                    }
                    sbextrcond.Append(" LEFT OUTER JOIN CTEDATA ON CTEDATA.SlipSrNo = Emppay_Proposed_Mkr_Ckr.SlipSrNo ");

                }

                sb.Append(" WHERE 1=1 ");
                sbextrcond.Append(" WHERE 1=1 ");
                //when set donotview processed then whree atten. emp_code is null
                if (DoNotShowProcessedEmp && mnth_year > 0)
                {
                    sb.Append(" AND atten.emp_code is NUll ");
                }
                if (batchId > 0)
                {
                    sb.Append(" AND BatchMast.batchId = ? ");
                    mCmd1.Parameters.Add("@batchId", OleDbType.Integer).Value = batchId;
                }
                if (tabName.ToLower() == "emppay")
                {
                    sb.Append("  AND  (Emppay_Proposed_Mkr_Ckr.Checker = 'Y' or Emppay_Proposed_Mkr_Ckr.Checker is null) ");
                }
                sb.Append(SpinePayFilters.BuildStdCondition(objStandardFilters, objSpineUserIdentity, "empinfo"));
                // A null filter object adds no search text; otherwise SearchText is appended as
                // raw SQL.
                sb.Append(objStandardFilters != null ? objStandardFilters.SearchText : "");

                sbextrcond.Append(SpinePayFilters.BuildStdCondition(objStandardFilters, objSpineUserIdentity, "empinfo"));
                sbextrcond.Append(objStandardFilters != null ? objStandardFilters.SearchText : "");

                if (mnth_year != 0)
                {
                    // Month and year are split out of mnth_year to fetch the salary month. Its
                    // DtFrom1 to DtTo1 range decides which employees count as current.
                    byte month = Convert.ToByte(SylaTec.CommonFunctions.GetMnthFromMnthYear(mnth_year));
                    int year = SylaTec.CommonFunctions.GetYearFromMnthYear(mnth_year);
                    SalaryMonthDB objSMonthDB = new SalaryMonthDB(mCompanyCode);

                    DraroTro.BO.Salary.SalaryMonth objSalaryMonth = objSMonthDB.GetItem(month, year);
                    if (objStandardFilters != null)
                    {
                        sb.Append(SpinePayFilters.BuildCurrentEmpCond(ref mCmd1, Convert.ToDateTime(objSalaryMonth.DtFrom1), Convert.ToDateTime(objSalaryMonth.DtTo1), SpinePayFilters.GetEmpSettleType(objStandardFilters.EmployeeStatus)));
                    }

                }
                else
                {
                    if (objStandardFilters != null)
                    {
                        // Without a month, multi-structure lists pass the filters with the suffix
                        // "_01"; all other lists use today's date as both ends of the range.
                        if (isMultiStruct == true)
                        {
                            sb.Append(SpinePayFilters.BuildCurrentEmpCond(ref mCmd1, objStandardFilters, "_01"));
                        }
                        else { sb.Append(SpinePayFilters.BuildCurrentEmpCond(ref mCmd1, DateTime.Now, DateTime.Now, SpinePayFilters.GetEmpSettleType(objStandardFilters.EmployeeStatus))); }
                    }
                }

                // The CTE text, if any, comes first, then the first SELECT. Conditions appended to
                // sbbase from here on attach to whichever SELECT branch is currently last.
                sbbase.Append(" " + sb);
                if (objStandardFilters != null && !string.IsNullOrEmpty(objStandardFilters.ExtraFilterCond))
                {
                    // "M" keeps employees with no maker-checker row at all, and "C" keeps slips
                    // whose latest row has the flag 'N'. "R" applies only when the reviewer
                    // setting is on.
                    if (objStandardFilters.ExtraFilterCond == "M")
                    {
                        sbbase.Append(" AND empinfo.emp_code NOT IN (SELECT DISTINCT emp_code FROM CTEDATA) ");
                    }
                    else if (objStandardFilters.ExtraFilterCond == "C")
                    {
                        if (BlnIsReviewer == true)
                        {
                            sbbase.Append(" AND emppay_proposed.SlipSrNo IN (SELECT DISTINCT SlipSrNo FROM CTEDATA WHERE Checker = 'N' AND Reviewer = 'Y') ");
                        }
                        else
                        {
                            sbbase.Append(" AND emppay_proposed.SlipSrNo IN (SELECT DISTINCT SlipSrNo FROM CTEDATA WHERE Checker = 'N') ");
                        }
                    }
                    else if (objStandardFilters.ExtraFilterCond == "R" & BlnIsReviewer == true)
                    {
                        sbbase.Append(" AND emppay_proposed.SlipSrNo IN (SELECT DISTINCT SlipSrNo FROM CTEDATA WHERE Checker = 'N' AND Reviewer = 'N') ");
                    }
                }

                //Union
                if (objStandardFilters != null && objStandardFilters.ExtraFilterCond == "M")
                {
                    // Filter "M" repeats the first SELECT as a second UNION branch. Its
                    // placeholders need their own values, so each existing parameter is appended
                    // again, in order, with "_" and its index added to the name. With three
                    // parameters there are then six.
                    sbbase.Append(" UNION ");
                    sbbase.Append(" " + sb);
                    int TmpLen = mCmd1.Parameters.Count;

                    for (int i1 = 0; i1 < TmpLen; i1++)
                    {
                        mCmd1.Parameters.Add(mCmd1.Parameters[i1].ParameterName + "_" + i1, mCmd1.Parameters[i1].OleDbType).Value = mCmd1.Parameters[i1].Value;
                    }
                }
                if (objStandardFilters != null && !string.IsNullOrEmpty(objStandardFilters.ExtraFilterCond))
                {
                    if (objStandardFilters.ExtraFilterCond == "M")
                    {
                        // This condition lands on the second branch and keeps slips whose latest
                        // maker-checker row has a NULL checker flag.
                        sbbase.Append(" AND emppay_proposed.SlipSrNo IN (SELECT DISTINCT SlipSrNo FROM CTEDATA WHERE Checker IS NULL) ");
                    }
                }
                //Union
                if (objStandardFilters != null && objStandardFilters.ExtraFilterCond == "M" && !string.IsNullOrEmpty(extraCondition))
                {

                    // A third branch built from extraCondition is added for "M" when
                    // extraCondition is set. Only the first half of the parameter list, the values
                    // from before the first copy, is appended again, with the suffix "__".
                    sbbase.Append(" UNION ");
                    sbbase.Append(" " + sbextrcond);
                    int TmpLen = mCmd1.Parameters.Count;

                    for (int i1 = 0; i1 < TmpLen / 2; i1++)
                    {
                        mCmd1.Parameters.Add(mCmd1.Parameters[i1].ParameterName + "__" + i1, mCmd1.Parameters[i1].OleDbType).Value = mCmd1.Parameters[i1].Value;
                    }
                }
                if (objStandardFilters != null && !string.IsNullOrEmpty(objStandardFilters.ExtraFilterCond) && !string.IsNullOrEmpty(extraCondition))
                {
                    if (objStandardFilters.ExtraFilterCond == "M")
                    {
                        // The third branch keeps slips whose latest row is already checked ('Y').
                        sbbase.Append(" AND emppay_proposed.SlipSrNo IN (SELECT DISTINCT SlipSrNo FROM CTEDATA WHERE Checker = 'Y') ");
                    }
                }

                //variable is added to fix sameindex when rule additioncodeupdation use this function with multiple columns called twice
                if (objStandardFilters != null &&
                    (objStandardFilters.ExtraFilterCond == "C" | objStandardFilters.ExtraFilterCond == "M"))
                {
                    // The sequence is one past the current parameter count, for example 7 with six
                    // parameters, so the names added here differ from all earlier ones.
                    int tmpseq = mCmd1.Parameters.Count + 1;
                    if (isMultiStruct == true)
                    {
                        // This employee condition attaches only to the last UNION branch.
                        sbbase.Append(SpinePayFilters.BuildCurrentEmpCond(ref mCmd1, objStandardFilters, tmpseq.ToString()));
                    }
                    else
                    {
                        sbbase.Append(SpinePayFilters.BuildCurrentEmpCond(ref mCmd1, DateTime.Now, DateTime.Now, SpinePayFilters.GetEmpSettleType(objStandardFilters.EmployeeStatus), tmpseq.ToString()));
                    }

                }

                // The list form matches gradeid and emp_t_code as whole names, ignoring case. The
                // text form only checks that both occur somewhere in pColumn. Without both, the
                // result has no ORDER BY.
                if ((plstColumns != null && plstColumns.Any(x => x.ToLower() == "gradeid") && plstColumns.Any(x => x.ToLower() == "emp_t_code")) 
                    || (pColumn.ToLower().Contains("gradeid") && pColumn.ToLower().Contains("emp_t_code")))
                {
                    if (isMultiStruct==true)
                    {
                        sbbase.Append(" order by  empinfo.gradeid, empinfo.emp_t_code ");
                    }
                    else { sbbase.Append(" order by empinfo.emp_t_code "); } 
                        
                }
                mCmd1.CommandText = sbbase.ToString();
                // Only the first result table is returned; any error is logged and gives null.
                return objDB.ExecDataSet(mCmd1.CommandText, mCmd1.Parameters).Tables[0];
            }
            catch (Exception ex)
            {
                ExceptionHandler.ExceptionLog("Can not fatch SalaryColumn list.", ex, Type.GetType(MYNAMESPACE), ExceptionHandler.ExceptionType.SystemException);
                return null;
            }
        }

        public DataTable GetList(StandardFilters objStandardFilters, string pColumn, int mnth_year, int batchId, bool DoNotShowProcessedEmp = false, string extraCondition = "", bool isMultiStruct = false)
        {
            // The text-column form passes a null column list, so pColumn alone decides the
            // selected columns.
            return GetList(objStandardFilters, pColumn, null, mnth_year, batchId, DoNotShowProcessedEmp, extraCondition,isMultiStruct);
        }

        public DataTable GetList(StandardFilters objStandardFilters, List<string> plstColumns, int mnth_year = 0, int batchId = 0)
        {
            // The list form passes an empty pColumn so the list is used. Processed employees stay
            // visible, and no extra condition or multi-structure ordering applies.
            return GetList(objStandardFilters, String.Empty, plstColumns, mnth_year, batchId, false);
        }

        #endregion
    }

    #endregion
}
