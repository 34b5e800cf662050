/*
 * Reads and writes proposed and supplementary salary data through the class's shared command,
 * string builder, reader and database fields. Each method calls DBCommon.GetCommand on mCmd1,
 * builds SQL in sb with OleDb "?" placeholders, and reads results through the shared dr field, so
 * calls on one instance must not overlap. SaveSuplimen runs three steps in order inside one objDB
 * transaction: SaveTrans, UpdateNetSalary, then UpdateNetPaid. It rolls back and returns -1 as
 * soon as any step returns zero or less. GetCandidateSalaryStructure loads a candidate's row into
 * the same list-view shape used for employees, with CandidateID standing in as emp_code.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.OleDb;
using System.Text;
using Microsoft.VisualBasic;
using PelriZa;
using PelriZa.Interface;
using SylaTec;
using SpinePayCommon.BO;
using SpinePayCommon.DAL;
using DraroTro.DAL;
using DraroTro.BO.Salary;
using DraroTro.BO.Salary.ListView;

namespace DaldeNix.DAL
{
    public partial class SalaryStructureDB
    {
        #region "Public Methods"
        /// <summary>
        /// Maps each of an employee's proposed slip numbers to the Checker value from the
        /// maker/checker table. The map holds the single entry {0: ""} when the reader is null or
        /// returns no rows. If rows exist but every SlipSrNo is null, the map is empty instead, so
        /// callers see two different "nothing" results.
        /// </summary>
        public Dictionary<int, string> CheckEmpExistsInEmpayProposed(int emp_code)
        {
            try
            {
                Dictionary<int, string> dt = new Dictionary<int, string>();

                DBCommon.GetCommand(ref mCmd1);

                sb = new StringBuilder();
                sb.Append(" Select emppay_proposed.SlipSrNo,Emppay_Proposed_Mkr_Ckr.Checker from emppay_proposed  ");
                sb.Append(" left join Emppay_Proposed_Mkr_Ckr on emppay_proposed.emp_code = Emppay_Proposed_Mkr_Ckr.Emp_code ");
                // OleDb binds "?" placeholders by position, not by name, so the "@emp_code" label
                // below is only descriptive.
                sb.Append(" where emppay_proposed.emp_code =  ?  order by Checker asc  ");

                mCmd1.CommandText = sb.ToString();

                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@emp_code", OleDbType.Integer).Value = (emp_code);

                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);

                if (dr != null)
                {
                    if (dr.HasRows)
                        while (dr.Read())
                        {
                            if (dr["SlipSrNo"] != DBNull.Value)
                            {
                                // Rows arrive sorted by Checker ascending, and only the first
                                // value per slip is kept. With rows 'Y' and 'N' for slip 3, the
                                // map stores 3 → "N".
                                if (!dt.ContainsKey(Convert.ToInt32(dr["SlipSrNo"])))
                                {
                                    // When the left join finds no checker row, Checker is DBNull
                                    // and Convert.ToString turns it into "".
                                    dt.Add(Convert.ToInt32(dr["SlipSrNo"]), Convert.ToString((dr["Checker"])));
                                }
                            }
                        }
                    else
                        dt.Add(0, "");
                    dr.Close();
                }
                else
                {
                    dt.Add(0, "");
                }
                return dt;
            }
            catch (Exception ex)
            {
                // Rethrows with the original stack trace, so callers handle any database error.
                throw;
            }
        }
        /// <summary>
        /// Returns the positive result of UpdateNetPaid on success, or -1 when any step fails or
        /// throws.
        /// </summary>
        public int SaveSuplimen(SalaryStructure obj)
        {
            int functionReturnValue = 0;
            SalaryProcessDB DAL = new SalaryProcessDB(this.mCompanyCode);
            AppSetUpDB objSetup = new AppSetUpDB(this.mCompanyCode);
            // Runs before the try, so an error reading or converting this setting escapes to the
            // caller before any transaction starts. A missing setting gives a null value, which
            // Convert.ToByte turns into 0.
            byte RoundNetSal = (Convert.ToByte(objSetup.GetItem("Process", "RoundNetSalary")?.SetupValue));
            try
            {
                objDB.BeginTrans();
                DBCommon.GetCommand(ref mCmd1);
                // Passing objDB lets SaveTrans write inside the transaction opened just above, so
                // the rollbacks below undo its rows.
                functionReturnValue = SaveTrans(obj, objDB);
                if (!(functionReturnValue > 0))
                {
                    objDB.RollbackTrans(true);
                    return -1;
                }
                // Net salary is recalculated only after the supplementary rows are saved, because
                // it depends on them.
                functionReturnValue = DAL.UpdateNetSalary(obj.mnth_year, obj.objEmployee.emp_code, RoundNetSal, objDB, "suplimen", "", 0);
                if (!(functionReturnValue > 0))
                {
                    objDB.RollbackTrans(true);
                    return -1;
                }
                // Net paid follows net salary, because it is computed from that updated figure.
                functionReturnValue = DAL.UpdateNetPaid(obj.mnth_year, obj.objEmployee.emp_code, obj.objEmployee.GradeId, RoundNetSal, objDB, "suplimen", "", 0,"");
                if (!(functionReturnValue > 0))
                {
                    objDB.RollbackTrans(true);
                    return -1;
                }


                // Commits only after all three steps return positive values.
                objDB.CommitTrans(true);
            }
            catch (Exception ex)
            {
                // Undoes any partial writes, logs the error and reports -1 instead of throwing.
                objDB.RollbackTrans(true);
                Type myType = Type.GetType(SalaryStructureDB.MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot save Suplimen.", ex, myType, ExceptionHandler.ExceptionType.DataLayer);
                functionReturnValue = -1;
            }
            return functionReturnValue;
        }

        /// <summary>
        /// Returns true when a maker/checker row exists for the employee that has not been checked
        /// yet (Checker is 'N' or NULL). Any exception also yields false, which looks the same as
        /// "no pending row".
        /// </summary>
        public bool CheckIfExistsInEmpPayProposed(int emp_code, string Type)
        {
            try
            {
                bool isReviewerReq = false;
                AppSetUpDB DAL = new AppSetUpDB(this.mCompanyCode);
                // An absent setting becomes "", which Val turns into 0, which becomes false. A
                // value of "1" gives true.
                isReviewerReq = Convert.ToBoolean(Conversion.Val(DAL.GetItem("Masters", "ReviewerReq")?.SetupValue ?? ""));

                DBCommon.GetCommand(ref mCmd1);

                sb = new StringBuilder();
                Boolean res = false;

                sb.Append(" SELECT 1 FROM Emppay_Proposed_Mkr_Ckr ");
                sb.Append(" Where emp_code = ? ");
                mCmd1.Parameters.Clear();
                // The parameter is added before the SQL is finished, which works because the
                // statement has only one placeholder.
                mCmd1.Parameters.Add("@emp_code", OleDbType.Integer).Value = (emp_code);
                        
                // When reviewers are required and Type is "M" or "R", rows whose Reviewer is
                // anything other than 'N', 'Y' or NULL are excluded. Any other Type skips this
                // filter.
                if (isReviewerReq && Type == "M")
                {
                    sb.Append(" AND ( Reviewer = 'N' OR Reviewer = 'Y' OR Reviewer IS NULL ) ");
                }
                else   if (isReviewerReq && Type == "R")
                {
                    sb.Append(" AND ( Reviewer = 'N' OR Reviewer = 'Y' OR Reviewer IS NULL  ) ");
                }

                sb.Append(" AND ( Checker = 'N' OR Checker IS NULL ) ");

                mCmd1.CommandText = sb.ToString();
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    // The query only tests whether a row exists; no columns are read.
                    if (dr.HasRows)
                        res = true;
                    dr.Close();
                }

                return res;
            }
            catch (Exception ex)
            {
                return false;
            }
            finally
            {
                // Closes the shared reader if an exception left it open, so the next call on this
                // instance can use dr.
                if (dr != null)
                {
                    if (!dr.IsClosed)
                        dr.Close();
                }
            }
        }

        /// <summary>
        /// Builds a SalaryProcessEmployeeListView for a candidate from CandidateMaster joined to
        /// CanEmpInfo and the lookup masters. It returns null when no row matches, or when an error
        /// occurs, which is logged.
        /// </summary>
        public SalaryProcessEmployeeListView GetCandidateSalaryStructure(int CandidateID)
        {
            try
            {
                DBCommon.GetCommand(ref mCmd1);
                SalaryProcessEmployeeListView objSalaryProcessEmployeeListView = null;
                sb = new StringBuilder();
                // The table name is a fixed constant concatenated into the SQL; only CandidateID
                // goes in as a parameter.
                string TableName = "CanEmpInfo";
                sb.Append(" SELECT");
                sb.Append(" CandidateMaster.CandidateID, " + TableName + ".Emp_t_code, ");  
                sb.Append(" CandidateMaster.CanName as emp_name, empgrade.GradeId, ");
                sb.Append(" BrFlagVal, ColCodeFlagVal, SalStructFlagVal,");
                sb.Append(" GrFlagVal, DeptFlagVal, DesigFlagVal,");
                sb.Append(" DivFlagVal, GroupFlagVal, CateFlagVal,");
                sb.Append(" UnitFlagVal, STAFlagVal,");
                sb.Append(" pf_flag, " + TableName + ".esic_flag, lab_flag, ");
                sb.Append(" CandidateMaster.CanDob as do_birth, " + TableName + ".do_join, ");
                // PF_joindt and groupjoindt take the database's current date, because the
                // candidate has no stored values for them.
                sb.Append(" " + TableName + ".date_cm, getdate() as PF_joindt,ProbDate, getdate() as groupjoindt, ");
                sb.Append(" CandidateMaster.gender as sex, empdept.DeptId, ");
                sb.Append(" " + TableName + ".DivisionId, " + TableName + ".CategoryID, ");
                sb.Append(" " + TableName + ".UnitID," + TableName + ".GroupId, ");
                sb.Append(" empbranch.esic_flag as BrEsic, empbranch.BranchId, ");
                sb.Append(" empbranch.State_ID, empgrade.gr_basic, ");
                sb.Append(" " + TableName + ".Compid ");
                sb.Append(" from CandidateMaster ");
                sb.Append(" inner join " + TableName + " on " + TableName + ".CandidateID = CandidateMaster.CandidateID ");
                sb.Append(" left join empgrade on " + TableName + ".gr_code = empgrade.grade ");
                sb.Append(" left join empbranch on " + TableName + ".br_code = empbranch.branch ");
                sb.Append(" left join empdept on " + TableName + ".dept = empdept.dept ");
                sb.Append(" left outer join DesigMaster on " + TableName + ".desigId = DesigMaster.desigId ");
                sb.Append(" left outer join DivisionMaster on " + TableName + ".divisionid = DivisionMaster.divisionid ");
                sb.Append(" left outer join empunit on " + TableName + ".unitid = empunit.unitid ");
                sb.Append(" left outer join empgroup on " + TableName + ".groupid = empgroup.groupid ");
                sb.Append(" left outer join empcategory on " + TableName + ".categoryid = empcategory.categoryid ");
                sb.Append(" left outer join StateMast on empbranch.State_ID = StateMast.State_ID ");
                // "1=1" lets the following condition be appended with a leading AND.
                sb.Append(" Where 1=1 ");

                mCmd1.Parameters.Clear();

                sb.Append(" AND " + TableName + ".CandidateID = ? ");
                mCmd1.Parameters.Add("@CandidateID", OleDbType.Integer).Value = (CandidateID);

                mCmd1.CommandText = sb.ToString();
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);

                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        // Only the first matching row is used; any further CanEmpInfo rows for the
                        // same candidate are ignored.
                        dr.Read();

                        objSalaryProcessEmployeeListView = new SalaryProcessEmployeeListView();
                        // Appending "" turns DBNull into "", and Val("") gives 0, so null numeric
                        // columns become 0. For example, a grade with no empgrade match gives
                        // gradeId 0, and Val reads leading digits, so "12x" gives 12.
                        objSalaryProcessEmployeeListView.emp_code = Convert.ToInt32(Conversion.Val(dr["CandidateID"] + ""));
                        objSalaryProcessEmployeeListView.emp_name = Convert.ToString(dr["emp_name"]);
                        objSalaryProcessEmployeeListView.gradeId = Convert.ToInt32(Conversion.Val(dr["gradeId"] + ""));
                        objSalaryProcessEmployeeListView.gr_basic = (Conversion.Val(dr["gr_basic"] + ""));
                        objSalaryProcessEmployeeListView.BrFlagVal = Convert.ToInt32(Conversion.Val(dr["BrFlagVal"] + ""));
                        objSalaryProcessEmployeeListView.BrColCodeFlagVal =Convert.ToString((dr["ColCodeFlagVal"]));
                        objSalaryProcessEmployeeListView.SalStructFlagVal = Convert.ToByte(Conversion.Val(dr["SalStructFlagVal"] + ""));
                        objSalaryProcessEmployeeListView.GrFlagVal = Convert.ToInt32(Conversion.Val(dr["GrFlagVal"] + ""));
                        objSalaryProcessEmployeeListView.DeptFlagVal = Convert.ToInt32(Conversion.Val(dr["DeptFlagVal"] + ""));
                        objSalaryProcessEmployeeListView.DesigFlagVal = Convert.ToInt32(Conversion.Val(dr["DesigFlagVal"] + ""));
                        objSalaryProcessEmployeeListView.DivFlagVal = Convert.ToInt32(Conversion.Val(dr["DivFlagVal"] + ""));
                        objSalaryProcessEmployeeListView.GroupFlagVal = Convert.ToInt32(Conversion.Val(dr["GroupFlagVal"] + ""));
                        objSalaryProcessEmployeeListView.CateFlagVal = Convert.ToInt32(Conversion.Val(dr["CateFlagVal"] + ""));
                        objSalaryProcessEmployeeListView.UnitFlagVal = Convert.ToInt32(Conversion.Val(dr["UnitFlagVal"] + ""));
                        objSalaryProcessEmployeeListView.STAFlagVal = Convert.ToInt32(Conversion.Val(dr["STAFlagVal"] + ""));
                        objSalaryProcessEmployeeListView.pf_flag = Convert.ToByte(Conversion.Val(dr["pf_flag"] + ""));
                        objSalaryProcessEmployeeListView.esic_flag = Convert.ToByte(Conversion.Val(dr["esic_flag"] + ""));
                        objSalaryProcessEmployeeListView.lab_flag = Convert.ToByte(Conversion.Val(dr["lab_flag"] + ""));
                        // A DBNull date becomes null, and Convert.ToDateTime(null) returns
                        // DateTime.MinValue, so missing dates show up as MinValue rather than
                        // throwing.
                        objSalaryProcessEmployeeListView.do_birth = Convert.ToDateTime(dr["do_birth"] == DBNull.Value ? null : dr["do_birth"]);
                        objSalaryProcessEmployeeListView.do_join = Convert.ToDateTime(dr["do_join"] == DBNull.Value ? null : dr["do_join"]);
                        objSalaryProcessEmployeeListView.date_cm = Convert.ToDateTime(dr["date_cm"] == DBNull.Value ? null : dr["date_cm"]);
                        objSalaryProcessEmployeeListView.PF_joindt = Convert.ToDateTime(dr["PF_joindt"] == DBNull.Value ? null : dr["PF_joindt"]);
                        objSalaryProcessEmployeeListView.ProbDate = Convert.ToDateTime(dr["ProbDate"] == DBNull.Value ? null : dr["ProbDate"]);
                        objSalaryProcessEmployeeListView.groupjoindt = Convert.ToDateTime(dr["groupjoindt"] == DBNull.Value ? null : dr["groupjoindt"]);
                        // A null gender becomes "" through Convert.ToString.
                        objSalaryProcessEmployeeListView.sex = Convert.ToString(dr["sex"]);
                        objSalaryProcessEmployeeListView.deptId = Convert.ToInt32(Conversion.Val(dr["deptid"] + ""));
                        objSalaryProcessEmployeeListView.divisionid = Convert.ToInt32(Conversion.Val(dr["divisionid"] + ""));
                        objSalaryProcessEmployeeListView.categoryid = Convert.ToInt32(Conversion.Val(dr["categoryid"] + ""));
                        objSalaryProcessEmployeeListView.unitid = Convert.ToInt32(Conversion.Val(dr["unitid"] + ""));
                        objSalaryProcessEmployeeListView.groupid = Convert.ToInt32(Conversion.Val(dr["groupid"] + ""));
                        objSalaryProcessEmployeeListView.branchId = Convert.ToInt32(Conversion.Val(dr["branchId"] + ""));
                        objSalaryProcessEmployeeListView.BrEsic = Convert.ToByte(Conversion.Val(dr["BrEsic"] + ""));
                        objSalaryProcessEmployeeListView.stateId = Convert.ToInt32(Conversion.Val(dr["State_ID"] + ""));
                        objSalaryProcessEmployeeListView.CompId = Convert.ToInt32(Conversion.Val(dr["CompId"] + ""));
                        // The reader is closed here on success; the finally block covers the paths
                        // where this line is skipped.
                        dr.Close();
                    }
                }
                return objSalaryProcessEmployeeListView;
            }
            catch (Exception ex)
            {
                Type myType = Type.GetType(SalaryStructureDB.MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch Get Candidate Salary Structure.", ex, myType, ExceptionHandler.ExceptionType.DataLayer);
                // Errors are logged and turned into null, the same result as "candidate not
                // found".
                return null;
            }
            finally
            {
                if (dr != null)
                {
                    if (!dr.IsClosed)
                        dr.Close();
                }
            }
        }
        #endregion
    }
}
