/*
 * Reads candidates' employment details from the recruitment tables and moves them into the
 * employee master. GetCandidateMast lists the candidates who join in a date range and are still
 * missing from empinfo. GetDuplicateNumbers checks one candidate's Aadhaar, PAN and bank account
 * numbers against existing records. SaveCandidateRecord copies the candidate into empinfo with a
 * single INSERT ... SELECT. Each method builds its SQL with positional ? markers on the shared
 * command field mCmd1, and the reading methods share the reader field dr, so calls on one instance
 * must not overlap.
 */
using Microsoft.VisualBasic;
using SylaTec;
using PelriZa;
using PelriZa.Factory;
using SpinePayCommon.BO;
using DraroTro.BO;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.OleDb;
using DraroTro.BO.Recruitment;

namespace DraroTro.DAL.Recruitment
{
    /// <summary>
    /// Data access for the employee details of candidates (CanEmpInfo).
    /// </summary>
    public class CanEmpInfoDB
    {
        private const string MYNAMESPACE = "DraroTro.DAL.Recruitment.CanEmpInfoDB";

        System.Text.StringBuilder sb = null;
        PelriZa.Interface.IDatabase objDB = null;

        /// <summary>
        /// Shared command whose Parameters carry the ? values; OleDb binds them by position, so
        /// each method clears the list and then adds values in the order their markers appear in
        /// the SQL.
        /// </summary>
        OleDbCommand mCmd1 = null;
        /// <summary>
        /// Kept as a field so the finally blocks can close a reader that an exception left open in
        /// the middle of the read loop.
        /// </summary>
        System.Data.Common.DbDataReader dr = null;
        /// <summary>
        /// The company's connection string after GlobalFunctions.EncodeData; this encoded form goes
        /// both to the database factory and to the DBCommon helpers.
        /// </summary>
        string mProvider = "";
        int mGDatabaseType = 0;
        String mCompanyCode = "";
        SpineUserIdentity objSpineUserIdentity = null;

        public CanEmpInfoDB(String mCompanyCode, SpineUserIdentity objSpineUserIdentity)
        {
            this.mCompanyCode = mCompanyCode;
            this.objSpineUserIdentity = objSpineUserIdentity;
            // The company code must name a connectionStrings entry; for a missing name the indexer
            // returns null and this line throws, so the object is never built.
            mProvider = ConfigurationManager.ConnectionStrings[mCompanyCode].ConnectionString;
            mGDatabaseType = GlobalFunctions.SetDatabaseType(ConfigurationManager.ConnectionStrings[mCompanyCode].ProviderName);
            mProvider = GlobalFunctions.EncodeData(mProvider);
            objDB = SpineDatabaseFactory.CreateFactory(mProvider, mGDatabaseType);
        }

        /// <summary>
        /// The selected candidates (those with employment details, CanEmpInfo) not yet transferred
        /// to the employee master (no employee has their staff code) whose joining date lies in
        /// fromDate..toDate, by joining date. Null on error.
        /// </summary>
        public List<CanEmpInfo> GetCandidateMast(DateTime fromDate, DateTime toDate)
        {
            try
            {
                List<CanEmpInfo> objList = new List<CanEmpInfo>();
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                sb = new System.Text.StringBuilder();
                mCmd1.Parameters.Clear();
                sb.Append(" SELECT CanEmpInfo.CandidateID, CandidateMaster.CanName, CanEmpInfo.Emp_t_code, CanEmpInfo.do_join ");
                sb.Append(" FROM CanEmpInfo INNER JOIN CandidateMaster ON CandidateMaster.CandidateID = CanEmpInfo.CandidateID ");
                // Both bounds are inclusive.
                sb.Append(" WHERE CanEmpInfo.do_join >= ? AND CanEmpInfo.do_join <= ? ");
                // Candidates whose staff code already exists in empinfo are left out, so a
                // candidate drops off this list once SaveCandidateRecord has inserted them.
                sb.Append(" AND NOT EXISTS (SELECT 1 FROM empinfo WHERE empinfo.emp_t_code = CanEmpInfo.Emp_t_code) ");
                sb.Append(" ORDER BY CanEmpInfo.do_join, CandidateMaster.CanName ");
                // Added in the order of the two ? markers, fromDate first.
                mCmd1.Parameters.Add("@fromDate", OleDbType.Date).Value = fromDate;
                mCmd1.Parameters.Add("@toDate", OleDbType.Date).Value = toDate;
                mCmd1.CommandText = sb.ToString();

                // A null reader is treated like no rows and gives an empty list.
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        while (dr.Read())
                        {
                            CanEmpInfo obj = new CanEmpInfo();
                            // DBNull + "" gives an empty string, which Conversion.Val reads as 0,
                            // so a missing id becomes 0 instead of throwing.
                            obj.CandidateID = Convert.ToInt32(Conversion.Val(dr["CandidateID"] + ""));
                            obj.CanName = Convert.ToString(dr["CanName"] + "");
                            obj.Emp_t_code = Convert.ToString(dr["Emp_t_code"] + "");
                            // A NULL join date is passed on as null, which Convert.ToDateTime
                            // turns into DateTime.MinValue.
                            obj.do_join = Convert.ToDateTime(dr["do_join"] == DBNull.Value ? null : dr["do_join"]);
                            objList.Add(obj);
                        }
                    }
                    dr.Close();
                }
                return objList;
            }
            catch (Exception ex)
            {
                Type type = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch selected candidates.", ex, type, ExceptionHandler.ExceptionType.BOL);
                // Null rather than an empty list lets callers tell a failed query from one that
                // found no candidates.
                return null;
            }
            finally
            {
                // Closes the reader only when an exception skipped the close above; on success it
                // is already closed.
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
        /// Which of the candidate's Aadhaar, PAN and bank account numbers (CanEmpInfo) an employee
        /// already has, comma separated ("Aadhar No, PAN No, Bank A/c No"); empty when none. The
        /// employees' Aadhaar and PAN are stored encoded, so the candidate's are encoded the same
        /// way before comparing. Empty on error (logged).
        /// </summary>
        public string GetDuplicateNumbers(CanEmpInfo obj)
        {
            try
            {
                List<string> lstDuplicate = new List<string>();
                string aadhar = "", pan = "", bankAcNo = "";
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@CandidateID", OleDbType.Integer).Value = obj.CandidateID;
                // With no CanEmpInfo row all three numbers stay empty, no lookup runs and the
                // result is an empty string.
                dr = objDB.ExecReader(" SELECT AadharNo, pan_no, bank_acno FROM CanEmpInfo WHERE CandidateID = ? ", mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        // Only the first row is used.
                        dr.Read();
                        aadhar = Convert.ToString(dr["AadharNo"] + "").Trim();
                        pan = Convert.ToString(dr["pan_no"] + "").Trim();
                        bankAcNo = Convert.ToString(dr["bank_acno"] + "").Trim();
                    }
                    dr.Close();
                }
                // Blank numbers are skipped. The Aadhaar is encoded with EnCodePwd before the
                // lookup in empinfo.AadharNo_new, so a match needs the stored value in that same
                // encoding with the same second argument.
                if (aadhar != "" && DBCommon.IsRecordExist<string>("empinfo", "AadharNo_new", mProvider, GlobalFunctions.EnCodePwd(aadhar, 27), OleDbType.VarChar))
                {
                    lstDuplicate.Add("Aadhar No");
                }
                // The PAN is looked up in EmpUserLogin, not in empinfo, in its encoded column
                // Pan_no_new.
                if (pan != "" && DBCommon.IsRecordExist<string>("EmpUserLogin", "Pan_no_new", mProvider, GlobalFunctions.EnCodePwd(pan, 27), OleDbType.VarChar))
                {
                    lstDuplicate.Add("PAN No");
                }
                // The bank account number is compared as plain trimmed text, without encoding.
                if (bankAcNo != "" && DBCommon.IsRecordExist<string>("empinfo", "bank_acno", mProvider, bankAcNo, OleDbType.VarChar))
                {
                    lstDuplicate.Add("Bank A/c No");
                }
                // Example: if the Aadhaar and the bank account number are found, the result is
                // "Aadhar No, Bank A/c No"; if nothing is found, the result is an empty string,
                // the same as on error.
                return string.Join(", ", lstDuplicate);
            }
            catch (Exception ex)
            {
                Type type = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot check candidate numbers.", ex, type, ExceptionHandler.ExceptionType.BOL);
                return string.Empty;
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
        /// Transfers the candidate to the employee master: a new employee (new emp_code) with the
        /// candidate's name and employment details (CanEmpInfo; grade, branch and department found
        /// by their names), waiting for the checker (Checker 'N') when isMakerChecker, else
        /// approved. The affected row count (0 when the candidate has no employment details), or
        /// -1 on error.
        /// </summary>
        public int SaveCandidateRecord(CanEmpInfo obj, bool isMakerChecker)
        {
            try
            {
                // The new emp_code comes from DBCommon.GetMaxID over empinfo.emp_code and is
                // fetched before the insert runs.
                int emp_code = DBCommon.GetMaxID("empinfo", "emp_code", mProvider);
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                sb = new System.Text.StringBuilder();
                sb.Append(" INSERT INTO empinfo (emp_code, emp_t_code, emp_name, do_join, date_cm, ProbDate, gr_code, GradeId, br_code, BranchId, ");
                sb.Append(" dept, DeptId, DesigId, DivisionId, CategoryId, GroupId, UnitId, Compid, esic_flag, pf_flag, lab_flag, Checker) ");
                // The first ? is the new emp_code; the other columns are copied from the joined
                // CanEmpInfo and CandidateMaster rows.
                sb.Append(" SELECT ?, CanEmpInfo.Emp_t_code, CandidateMaster.CanName, CanEmpInfo.do_join, CanEmpInfo.date_cm, CanEmpInfo.ProbDate, ");
                // Grade, branch and department ids are looked up by name. MAX picks one id when
                // several rows share a name, and a name with no match leaves the id NULL.
                sb.Append(" CanEmpInfo.gr_code, (SELECT MAX(GradeId) FROM empgrade WHERE empgrade.grade = CanEmpInfo.gr_code), ");
                sb.Append(" CanEmpInfo.br_code, (SELECT MAX(BranchId) FROM empbranch WHERE empbranch.branch = CanEmpInfo.br_code), ");
                sb.Append(" CanEmpInfo.dept, (SELECT MAX(DeptId) FROM empdept WHERE empdept.dept = CanEmpInfo.dept), ");
                sb.Append(" CanEmpInfo.desigId, CanEmpInfo.DivisionId, CanEmpInfo.CategoryID, CanEmpInfo.GroupId, CanEmpInfo.UnitID, CanEmpInfo.Compid, ");
                // This ? takes the Checker flag, second in marker order.
                sb.Append(" CanEmpInfo.esic_flag, CanEmpInfo.pf_flag, CanEmpInfo.lab_flag, ? ");
                sb.Append(" FROM CanEmpInfo INNER JOIN CandidateMaster ON CandidateMaster.CandidateID = CanEmpInfo.CandidateID ");
                // When the id has no CanEmpInfo row or no CandidateMaster row, the SELECT is empty
                // and nothing is inserted.
                sb.Append(" WHERE CanEmpInfo.CandidateID = ? ");
                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();
                // Values are added in marker order: emp_code, Checker, CandidateID.
                mCmd1.Parameters.Add("@emp_code", OleDbType.Integer).Value = emp_code;
                // 'N' leaves the new employee pending for the checker; 'Y' stores it as approved.
                mCmd1.Parameters.Add("@Checker", OleDbType.VarChar).Value = isMakerChecker ? "N" : "Y";
                mCmd1.Parameters.Add("@CandidateID", OleDbType.Integer).Value = obj.CandidateID;
                return objDB.ExecNonQuery(mCmd1.CommandText, mCmd1.Parameters);
            }
            catch (Exception ex)
            {
                Type type = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot transfer candidate to employee master.", ex, type, ExceptionHandler.ExceptionType.BOL);
                return -1;
            }
        }
    }
}
