/*
 * Reads and writes payroll data through OleDb for one salary-structure class, all sharing the
 * instance fields mCmd1, sb, dr and objDB. Each method prepares mCmd1, builds its SQL text in sb,
 * binds positional "?" parameters and runs it through objDB. RestrictEsic decides an employee's
 * esic_flag from attendance rows and the wage column in emppay. SaveSalaryMakerChecker inserts or
 * updates an approval row in Emppay_Proposed_Mkr_Ckr, keyed by slip number and user role. The
 * other methods return counts, sums or tables and mostly log errors and return 0 or null. Any
 * helper that reuses mCmd1 or sb inside another method resets them, so the caller must clear them
 * again afterwards.
 */
#region Namespace
using Microsoft.VisualBasic;
using SylaTec;
using PelriZa;
using SpinePayCommon.BO;
using SpinePayCommon.DAL;
using DraroTro.BO;
using DraroTro.BO.Salary;
using DraroTro.DAL;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;
using System.Linq;
using System.Text;
using SpineDBHelper;
#endregion

#region DaldeNix.DAL.SalaryStructureDB
namespace DaldeNix.DAL
{
    public partial class SalaryStructureDB
    {
        #region Restrict ESIC
        /// <summary>
        /// This method is used to hold Esic contribution if there is no attendence
        /// </summary>
        /// <param name="lstColumnSetup">ESIC Code Details</param>
        /// <param name="esic_code_Name">ESIC Code</param>
        /// <param name="ESIC_Limit">ESIC Limit To Restrict</param>
        /// <param name="isNewJoinee">Support To Restrict Esic or Not</param>
        /// <param name="adjustInMnthYear">Salary Month Year</param>
        /// <param name="objSalaryEmp">List of Employees for Salary Process</param>
        public byte RestrictEsic(List<ColumnSetup> lstColumnSetup, string esic_code_Name, double ESIC_Limit, bool isNewJoinee,
            int adjustInMnthYear, DraroTro.BO.Salary.ListView.SalaryProcessEmployeeListView objSalaryEmp)
        {
            // If anything in the block throws, the error is logged and the method still returns
            // whatever esic_flag holds at that point.
            try
            {
                // Finds the wage column code from the setup entry named "ESIC Gross";
                // FirstOrDefault with ?. yields null when no entry matches.
                string esic_wages_code = (from a in lstColumnSetup where a.SetupName == "ESIC Gross" select a).FirstOrDefault()?.col_code;

                // The contribution column code comes from the setup entry whose name equals
                // esic_code_Name.
                string esic_code = (from a in lstColumnSetup where a.SetupName == esic_code_Name select a).FirstOrDefault()?.col_code;

                if (String.IsNullOrEmpty(esic_wages_code))
                {
                    // When no wage column is configured, the column code "v7" is used instead.
                    esic_wages_code = "v7";
                }
                    
                // Every query below runs only when the contribution code is not the empty string.
                if (esic_code != "")
                {
                    // GetCommand prepares the shared mCmd1, which every method in this class
                    // reuses.
                    DBCommon.GetCommand(ref mCmd1);

                    mCmd1.Parameters.Clear();

                    sb = new StringBuilder();

                    // The contribution column code is placed straight into the select list, so it
                    // must name a real column of atten.
                    sb.Append(" Select ");
                    sb.Append(esic_code);
                    sb.Append(", day_present, net_sal from atten  where emp_code = ? ");
                    // Both bounds come from the same CheckForDecember result; the lower bound is
                    // that value passed through ReturnMonthforEsic.
                    sb.Append(" and mnth_year >= ? ");
                    sb.Append(" and mnth_year <= ? ");

                    // OleDb binds "?" markers by position, so parameters must be added in the
                    // order emp_code, lower month, upper month.
                    mCmd1.Parameters.Add("@emp_code", OleDbType.Integer).Value = objSalaryEmp.emp_code;
                    mCmd1.Parameters.Add("@mnth_year1", OleDbType.Integer).Value = CommonFunctions.ReturnMonthforEsic
                        (CommonFunctions.CheckForDecember(adjustInMnthYear, "S"));

                    mCmd1.Parameters.Add("@mnth_year2", OleDbType.Integer).Value = CommonFunctions.CheckForDecember(adjustInMnthYear, "S");

                    mCmd1.CommandText = sb.ToString();

                    // Tables[0] holds this employee's atten rows inside the month range.
                    DataTable dt1 = objDB.ExecDataSet(mCmd1.CommandText, mCmd1.Parameters).Tables[0];

                    if (dt1 != null && dt1.Rows.Count > 0)
                    {
                        var presentRows = from a in dt1.AsEnumerable()
                                          where Convert.ToDouble(a["day_present"]) > 0 || Convert.ToDouble(a["net_sal"]) > 0
                                          select a;
                        // CopyToDataTable throws on an empty sequence, so Any is checked first and
                        // null stands for no attended rows.
                        DataTable dt2 = presentRows.Any() ? presentRows.CopyToDataTable() : null;

                        if (dt2 != null && dt2.Rows.Count > 0)
                        {
                            // The sum covers every row in dt1, not only the attended ones.
                            // Example: contributions 0, 0 and 150 give 150, so the flag is kept.
                            double totEsicAmount = (from a in dt1.AsEnumerable()
                                                    select Convert.ToDouble(a[esic_code])).Sum(a => a);

                            // An employee marked as covered whose contributions over the whole
                            // range add up to 0 is switched off.
                            if (objSalaryEmp.esic_flag == 1 && totEsicAmount == 0)
                            {
                                objSalaryEmp.esic_flag = 0;
                            }

                            // The same command and builder are cleared and reused for the emppay
                            // lookup.
                            mCmd1.Parameters.Clear();
                            sb.Clear();
                            sb.Append(" Select ");
                            sb.Append(esic_wages_code);
                            sb.Append(" from emppay where emp_code = ? ");

                            mCmd1.Parameters.Add("@emp_code", OleDbType.Integer).Value = objSalaryEmp.emp_code;

                            mCmd1.CommandText = sb.ToString();

                            // dr is the shared reader field and is closed before the branch ends.
                            dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);

                            if (dr != null)
                            {
                                if (dr.HasRows)
                                {
                                    dr.Read();
                                    // A switched-off employee is switched back on only if the wage
                                    // is at or below ESIC_Limit and the month part of the adjusted
                                    // month is 4 or 10. Example: flag 0, wage 20000, limit 21000,
                                    // month 10 gives 1; the same wage in month 7 leaves 0.
                                    if (objSalaryEmp.esic_flag == 0 && (Conversion.Val(dr[esic_wages_code].ToString()) <= ESIC_Limit)
                                        && (CommonFunctions.GetMnthFromMnthYear
                                        (CommonFunctions.CheckForDecember(adjustInMnthYear, "S")) == 4 || CommonFunctions.GetMnthFromMnthYear
                                        (CommonFunctions.CheckForDecember(adjustInMnthYear, "S")) == 10))
                                    {
                                        objSalaryEmp.esic_flag = 1;
                                    }
                                }
                                dr.Close();
                            }
                        }
                        else
                        {
                            // Rows exist but none show attendance or net salary; this path only
                            // turns the flag off and never on.
                            sb.Clear();
                            mCmd1.Parameters.Clear();
                            sb.Append(" Select ");
                            sb.Append(esic_wages_code);
                            sb.Append(" from emppay where emp_code = ? ");

                            mCmd1.Parameters.Add("@emp_code", OleDbType.Integer).Value = objSalaryEmp.emp_code;

                            mCmd1.CommandText = sb.ToString();

                            dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);

                            if (dr != null)
                            {
                                if (dr.HasRows)
                                {
                                    dr.Read();

                                    // The flag is cleared when the wage is above ESIC_Limit and
                                    // the employee is either flagged or a new joinee. Example:
                                    // limit 21000, wage 22000, flag 1 gives 0; a wage of exactly
                                    // 21000 is not above the limit, so the flag stays.
                                    if ((objSalaryEmp.esic_flag == 1 && Conversion.Val(dr[esic_wages_code].ToString()) > ESIC_Limit)
                                        || (isNewJoinee && Conversion.Val(dr[esic_wages_code].ToString()) > ESIC_Limit))
                                    {
                                        objSalaryEmp.esic_flag = 0;
                                    }
                                }
                                dr.Close();
                            }
                        }
                    }
                    else
                    {
                        // No atten rows at all in the range; the same rule applies as when rows
                        // exist without attendance.
                        sb.Clear();
                        mCmd1.Parameters.Clear();
                        sb.Append(" Select ");
                        sb.Append(esic_wages_code);
                        sb.Append(" from emppay where emp_code = ? ");

                        mCmd1.Parameters.Add("@emp_code", OleDbType.Integer).Value = objSalaryEmp.emp_code;

                        mCmd1.CommandText = sb.ToString();

                        dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);

                        if (dr != null)
                        {
                            if (dr.HasRows)
                            {
                                dr.Read();

                                if ((objSalaryEmp.esic_flag == 1 && Conversion.Val(dr[esic_wages_code].ToString()) > ESIC_Limit)
                                    || (isNewJoinee && Conversion.Val(dr[esic_wages_code].ToString()) > ESIC_Limit))
                                {
                                    objSalaryEmp.esic_flag = 0;
                                }
                            }
                            dr.Close();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // MYNAMESPACE is resolved to a Type so the log entry records which class failed.
                var type = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Failed to Restrict Esic.", ex, type);
            }

            // The result is written on objSalaryEmp itself and also returned, so the caller's
            // object already carries it.
            return objSalaryEmp.esic_flag;
        }
        #endregion

        #region Values

        #region All General Values
        /// <summary>
        /// Counts employees of one batch and month that have an emppay row and RedProc = 1; returns
        /// 0 when nothing matches or on error.
        /// </summary>
        public int GetEmpStructureChanged(int batchId, int mnth_year)
        {
            try
            {
                int functionReturnValue = 0;
                DBCommon.GetCommand(ref mCmd1);

                sb = new StringBuilder();
                // COUNT always yields one row, so the reader normally has a row even when the
                // count is 0.
                sb.Append(" SELECT COUNT(1) Total FROM BatchTrans ");
                sb.Append(" INNER JOIN emppay on BatchTrans.emp_code = emppay.emp_code ");
                sb.Append(" where batchTrans.batchId = ? AND RedProc = 1 ");
                sb.Append(" AND BatchTrans.mnth_year = ? ");

                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@batchId", OleDbType.Integer).Value = batchId;
                mCmd1.Parameters.Add("@mnth_year", OleDbType.Integer).Value = mnth_year;
                mCmd1.CommandText = sb.ToString();
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);


                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        dr.Read();
                        // The value is parsed with Val and then converted, so an empty or
                        // non-numeric value becomes 0.
                        functionReturnValue = Convert.ToInt32(Conversion.Val(dr["Total"].ToString()));
                    }
                    dr.Close();
                }
                return functionReturnValue;
            }

            catch (Exception ex)
            {
                // Errors are logged and reported as 0, the same result as an empty batch.
                var mType = System.Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot GetEmpStructureChanged .", ex, mType);
                return 0;
            }
            finally
            {
                // Closes the reader only if an exception left it open; the normal path has already
                // closed it.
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
        /// Sums one emppay column over the other employees who share the grouping fields listed in
        /// budgetBaseOrder with objEmployee.
        /// </summary>
        public double GetBudgetSalaryAmount(List<BudgetBase> budgetBaseOrder, SalaryStructure objEmployee, string BudgExpenditureAmtColumn)
        {
            try
            {
                double functionReturnValue = 0;
                DBCommon.GetCommand(ref mCmd1);

                sb = new StringBuilder();
                mCmd1.Parameters.Clear();

                // The column name is concatenated into SUM, so BudgExpenditureAmtColumn must name
                // a real emppay column.
                sb.Append(" SELECT SUM(" + BudgExpenditureAmtColumn + ") BudgetSum FROM emppay");
                sb.Append(" WHERE emp_code IN (");
                // "WHERE 1=1" lets every later filter begin with AND, whether or not any filter is
                // added.
                sb.Append(" SELECT emp_code FROM EMPINFO WHERE 1=1 ");

                // Filters and parameters are added in list order, and positional binding depends
                // on that match. Example: FieldIds 4 then 1 give "AND DeptId = ? AND Compid = ?"
                // with DeptId bound first. A FieldId outside 1 to 8 adds nothing; a repeated one
                // adds its condition twice.
                for (var i = 0; i < budgetBaseOrder.Count; i++)
                {
                    if (budgetBaseOrder[i].FieldId == 1)
                    {
                        sb.Append(" AND Compid = ?");
                        // Each branch reads a nested object of objEmployee, so the object for
                        // every FieldId in the list must be present.
                        mCmd1.Parameters.Add("@CompanyId", OleDbType.Integer).Value = objEmployee.objEmployee.Compid;

                    }
                    else if (budgetBaseOrder[i].FieldId == 2)
                    {
                        sb.Append(" AND GradeId = ?");
                        mCmd1.Parameters.Add("@GradeId", OleDbType.Integer).Value = objEmployee.objGrade.GradeId;

                    }
                    else if (budgetBaseOrder[i].FieldId == 4)
                    {
                        sb.Append(" AND DeptId = ?");
                        mCmd1.Parameters.Add("@DeptId", OleDbType.Integer).Value = objEmployee.objDepartment.DeptId;

                    }
                    else if (budgetBaseOrder[i].FieldId == 5)
                    {
                        sb.Append(" AND DivisionId = ?");
                        mCmd1.Parameters.Add("@DivisionId", OleDbType.Integer).Value = objEmployee.objDivision.DivisionId;

                    }
                    else if (budgetBaseOrder[i].FieldId == 6)
                    {
                        sb.Append(" AND UnitId = ?");
                        mCmd1.Parameters.Add("@UnitId", OleDbType.Integer).Value = objEmployee.objEmpUnit.UnitID;

                    }
                    else if (budgetBaseOrder[i].FieldId == 8)
                    {
                        sb.Append(" AND GroupId = ?");
                        mCmd1.Parameters.Add("@GroupId", OleDbType.Integer).Value = objEmployee.objGroup.GroupID;

                    }
                    else if (budgetBaseOrder[i].FieldId == 7)
                    {
                        sb.Append(" AND CategoryId = ?");
                        mCmd1.Parameters.Add("@CategoryId", OleDbType.Integer).Value = objEmployee.objCategory.CategoryID;

                    }
                    else if (budgetBaseOrder[i].FieldId == 3)
                    {
                        sb.Append(" AND BranchId = ?");
                        mCmd1.Parameters.Add("@BranchId", OleDbType.Integer).Value = objEmployee.objBranch.BranchId;
                    }
                }

                // Removes the employee himself and keeps only rows with Checker = 'Y' whose
                // leaving date is not before now and whose joining date is not after now.
                sb.Append(" AND emp_code NOT IN (?) AND empinfo.Checker = 'Y'  AND empinfo.do_left >= ? AND empinfo.do_join <= ? )");

                mCmd1.Parameters.Add("@EmpCode", OleDbType.Integer).Value = objEmployee.objEmployee.emp_code;
                // Both date bounds use the same moment, DateTime.Now, including the time of day.
                mCmd1.Parameters.Add("@do_left", OleDbType.DBDate).Value = DateTime.Now;
                mCmd1.Parameters.Add("@do_join", OleDbType.DBDate).Value = DateTime.Now;

                mCmd1.CommandText = sb.ToString();
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);

                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        dr.Read();
                        // SUM over no rows returns NULL, which gives an empty string and so 0
                        // through Val.
                        functionReturnValue = Conversion.Val(dr["BudgetSum"].ToString());
                    }
                    dr.Close();
                }

                return functionReturnValue;
            }
            catch (Exception ex)
            {
                var mType = System.Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot GetBudgetSalaryAmount .", ex, mType);
                // Failures are logged and reported as a budget of 0.
                return 0;
            }
            finally
            {
                if (dr != null)
                {
                    if (!dr.IsClosed) dr.Close();
                }
            }
        }
        #endregion

        #region Salary Process

        /// <summary>
        /// Records a maker ("M"), checker ("C") or reviewer ("R") action by the current user for a
        /// slip. It inserts a row when the slip number is new and otherwise updates that slip's
        /// row, with saveType choosing the Checker and Reviewer values.
        /// </summary>
        public void SaveSalaryMakerChecker(int emp_code, string makerCheckerType, string saveType, int slipSrNo)
        {
            try
            {
                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();

                //Checker for Record Exists
                bool isRecordUpdate = CheckSlipSrNo(slipSrNo);

                AppSetUpDB objAppSetUpDB = new AppSetUpDB(mCompanyCode);

                bool isReviewerRequired = false;
                // A ReviewerReq value of "1" gives true; a missing setting becomes "" and Val
                // turns it into 0, which gives false.
                isReviewerRequired = Convert.ToBoolean(Conversion.Val(objAppSetUpDB.GetItem("Masters", "ReviewerReq")?.SetupValue ?? ""));

                sb.Clear();
                mCmd1.Parameters.Clear();

                if (isRecordUpdate == false)
                {
                    // Ten columns are filled by ten positional parameters, which must be added in
                    // exactly this column order.
                    sb.Append(" INSERT INTO Emppay_Proposed_Mkr_Ckr ");
                    sb.Append(" (Emp_code,MakerCode,CheckerCode,Checker,Reviewer,ReviewerCode,EmpMakerDt,EmpReviewerDt,EmpCheckerDt,SlipSrNo) ");
                    sb.Append(" VALUES (?, ?, ?, ?, ?, ?, ?,");
                    sb.Append(" ?,?,?)");

                    mCmd1.Parameters.Add("@Emp_code", OleDbType.Integer).Value = emp_code;

                    // Maker insert: the checker code stays null. Checker and Reviewer get "N" only
                    // when saveType is "S", with Reviewer left null if reviewing is off.
                    if (makerCheckerType == "M")
                    {
                        mCmd1.Parameters.Add("@MakerCode", OleDbType.Integer).Value = objSpineUserIdentity.UserMapId;
                        mCmd1.Parameters.Add("@CheckerCode", OleDbType.Integer).Value = DBNull.Value;

                        if (saveType == "S")
                        {
                            mCmd1.Parameters.Add("@Checker", OleDbType.VarChar).Value = "N";

                            if (isReviewerRequired)
                            {
                                mCmd1.Parameters.Add("@Reviewer", OleDbType.VarChar).Value = "N";
                            }
                            else
                            {
                                mCmd1.Parameters.Add("@Reviewer", OleDbType.VarChar).Value = DBNull.Value;
                            }
                        }
                        else
                        {
                            mCmd1.Parameters.Add("@Checker", OleDbType.VarChar).Value = DBNull.Value;
                            mCmd1.Parameters.Add("@Reviewer", OleDbType.VarChar).Value = DBNull.Value;
                        }

                        mCmd1.Parameters.Add("@ReviewerCode", OleDbType.Integer).Value = DBNull.Value;
                    }
                    else if (makerCheckerType == "C")
                    {
                        // Checker insert: maker and checker codes are both the current user, and
                        // Checker starts as "N".
                        mCmd1.Parameters.Add("@MakerCode", OleDbType.Integer).Value = objSpineUserIdentity.UserMapId;
                        mCmd1.Parameters.Add("@CheckerCode", OleDbType.Integer).Value = objSpineUserIdentity.UserMapId;
                        mCmd1.Parameters.Add("@Checker", OleDbType.VarChar).Value = "N";

                        if (isReviewerRequired)
                        {
                            // With reviewing on, the checker's insert marks Reviewer "Y" and
                            // records the same user as reviewer.
                            mCmd1.Parameters.Add("@Reviewer", OleDbType.VarChar).Value = "Y";

                            mCmd1.Parameters.Add("@ReviewerCode", OleDbType.Integer).Value = objSpineUserIdentity.UserMapId;
                        }
                        else
                        {
                            mCmd1.Parameters.Add("@Reviewer", OleDbType.VarChar).Value = DBNull.Value;
                            mCmd1.Parameters.Add("@ReviewerCode", OleDbType.Integer).Value = DBNull.Value;
                        }

                    }
                    else if (makerCheckerType == "R")
                    {
                        // Reviewer insert is like the checker insert, except that Reviewer is "N".
                        mCmd1.Parameters.Add("@MakerCode", OleDbType.Integer).Value = objSpineUserIdentity.UserMapId;
                        mCmd1.Parameters.Add("@CheckerCode", OleDbType.Integer).Value = objSpineUserIdentity.UserMapId;
                        mCmd1.Parameters.Add("@Checker", OleDbType.VarChar).Value = "N";


                        if (isReviewerRequired)
                        {
                            mCmd1.Parameters.Add("@Reviewer", OleDbType.VarChar).Value = "N";

                            mCmd1.Parameters.Add("@ReviewerCode", OleDbType.Integer).Value = objSpineUserIdentity.UserMapId;
                        }
                        else
                        {
                            mCmd1.Parameters.Add("@Reviewer", OleDbType.VarChar).Value = DBNull.Value;
                            mCmd1.Parameters.Add("@ReviewerCode", OleDbType.Integer).Value = DBNull.Value;
                        }
                    }

                    // A new row records only the maker date as today; the reviewer and checker
                    // dates start null.
                    mCmd1.Parameters.Add("@EmpMakerDt", OleDbType.Date).Value = DateTime.Today;
                    mCmd1.Parameters.Add("@EmpReviewerDt", OleDbType.Date).Value = DBNull.Value;
                    mCmd1.Parameters.Add("@EmpCheckerDt", OleDbType.Date).Value = DBNull.Value;
                    mCmd1.Parameters.Add("@SlipSrNo", OleDbType.Integer).Value = slipSrNo;
                }
                else
                {
                    // Each SET fragment ends with ", " so the next one can follow, and parameters
                    // are added in the same order as the fragments.
                    sb.Append(" UPDATE Emppay_Proposed_Mkr_Ckr SET Emp_code = ?, ");


                    mCmd1.Parameters.Add("@Emp_code", OleDbType.Integer).Value = emp_code;

                    // At most one role code column is set; "R" with reviewing off sets none.
                    if (makerCheckerType == "M")
                    {
                        sb.Append(" MakerCode = ? , ");

                        mCmd1.Parameters.Add("@MakerCode", OleDbType.Integer).Value = objSpineUserIdentity.UserMapId;
                    }
                    else
                    {
                        if (makerCheckerType == "C")
                        {
                            sb.Append(" CheckerCode = ? , ");

                            mCmd1.Parameters.Add("@CheckerCode", OleDbType.Integer).Value = objSpineUserIdentity.UserMapId;
                        }
                        else if (isReviewerRequired && makerCheckerType == "R")
                        {
                            sb.Append(" ReviewerCode = ? , ");

                            mCmd1.Parameters.Add("@ReviewerCode", OleDbType.Integer).Value = objSpineUserIdentity.UserMapId;
                        }
                    }

                    // Both Checker and Reviewer are always written, with values taken from the
                    // first matching role and saveType case below.
                    sb.Append(" Checker = ?, Reviewer = ?, ");

                    // A maker saving with an empty saveType clears both marks; a maker with any
                    // other saveType falls to the final else.
                    if (makerCheckerType == "M" && saveType == "")
                    {
                        mCmd1.Parameters.Add("@Checker", OleDbType.VarChar).Value = DBNull.Value;
                        mCmd1.Parameters.Add("@Reviewer", OleDbType.VarChar).Value = DBNull.Value;
                    }
                    else if (makerCheckerType == "C" && saveType == "A")
                    {
                        // Checker approval ("A") sets Checker "Y", and Reviewer "Y" when reviewing
                        // is on.
                        mCmd1.Parameters.Add("@Checker", OleDbType.VarChar).Value = "Y";

                        if (isReviewerRequired)
                        {
                            mCmd1.Parameters.Add("@Reviewer", OleDbType.VarChar).Value = "Y";
                        }
                        else
                        {
                            mCmd1.Parameters.Add("@Reviewer", OleDbType.VarChar).Value = DBNull.Value;
                        }
                    }
                    else if (makerCheckerType == "C" && saveType == "R")
                    {
                        // Checker rejection ("R") resets both marks to "N" when reviewing is on,
                        // and otherwise clears both.
                        if (isReviewerRequired)
                        {
                            mCmd1.Parameters.Add("@Checker", OleDbType.VarChar).Value = "N";
                            mCmd1.Parameters.Add("@Reviewer", OleDbType.VarChar).Value = "N";
                        }
                        else
                        {
                            mCmd1.Parameters.Add("@Checker", OleDbType.VarChar).Value = DBNull.Value;
                            mCmd1.Parameters.Add("@Reviewer", OleDbType.VarChar).Value = DBNull.Value;
                        }
                    }
                    else if (makerCheckerType == "C" && String.IsNullOrWhiteSpace(saveType))
                    {
                        // A checker with a blank or whitespace saveType leaves Checker "N" and
                        // sets Reviewer "Y" when reviewing is on.
                        mCmd1.Parameters.Add("@Checker", OleDbType.VarChar).Value = "N";

                        if (isReviewerRequired)
                        {
                            mCmd1.Parameters.Add("@Reviewer", OleDbType.VarChar).Value = "Y";
                        }
                        else
                        {
                            mCmd1.Parameters.Add("@Reviewer", OleDbType.VarChar).Value = DBNull.Value;
                        }
                    }
                    else if (isReviewerRequired && makerCheckerType == "R" && saveType == "A")
                    {
                        // Reviewer approval keeps Checker "N" and sets Reviewer "Y".
                        mCmd1.Parameters.Add("@Checker", OleDbType.VarChar).Value = "N";

                        if (isReviewerRequired)
                        {
                            mCmd1.Parameters.Add("@Reviewer", OleDbType.VarChar).Value = "Y";
                        }
                        else
                        {
                            mCmd1.Parameters.Add("@Reviewer", OleDbType.VarChar).Value = DBNull.Value;
                        }
                    }
                    else if (isReviewerRequired && makerCheckerType == "R" && saveType == "R")
                    {
                        // Reviewer rejection clears both marks.
                        mCmd1.Parameters.Add("@Checker", OleDbType.VarChar).Value = DBNull.Value;
                        mCmd1.Parameters.Add("@Reviewer", OleDbType.VarChar).Value = DBNull.Value;
                    }
                    else
                    {
                        // Every other combination, including any "R" action with reviewing off,
                        // sets Checker "N" and Reviewer "N" or null.
                        mCmd1.Parameters.Add("@Checker", OleDbType.VarChar).Value = "N";

                        if (isReviewerRequired)
                        {
                            mCmd1.Parameters.Add("@Reviewer", OleDbType.VarChar).Value = "N";
                        }
                        else
                        {
                            mCmd1.Parameters.Add("@Reviewer", OleDbType.VarChar).Value = DBNull.Value;
                        }

                    }


                    // Exactly one date column is stamped today; "R" with reviewing off stamps the
                    // checker date.
                    if (makerCheckerType == "M")
                    {
                        sb.Append(" EmpMakerDt = ? ");
                        mCmd1.Parameters.Add("@EmpMakerDt", OleDbType.Date).Value = DateTime.Today;
                    }
                    else if (isReviewerRequired && makerCheckerType == "R")
                    {
                        sb.Append(" EmpReviewerDt = ? ");
                        mCmd1.Parameters.Add("@EmpReviewerDt", OleDbType.Date).Value = DateTime.Today;
                    }
                    else
                    {
                        sb.Append(" EmpCheckerDt = ? ");
                        mCmd1.Parameters.Add("@EmpCheckerDt", OleDbType.Date).Value = DateTime.Today;
                    }

                    // The date fragment has no trailing comma, so WHERE follows it directly.
                    sb.Append(" WHERE SlipSrNo = ?");
                    mCmd1.Parameters.Add("@SlipSrNo", OleDbType.Integer).Value = slipSrNo;
                }

                mCmd1.CommandText = sb.ToString();
                // The affected-row count is read but not checked.
                int Status = objDB.ExecNonQuery(mCmd1.CommandText, mCmd1.Parameters);
            }
            catch (Exception)
            {
                // Errors are rethrown to the caller here, unlike the read methods in this class,
                // which log and return a default.
                throw;
            }
        }

        /// <summary>
        /// Returns true when Emppay_Proposed_Mkr_Ckr already has a row for the slip number; it
        /// overwrites the shared mCmd1, sb and dr.
        /// </summary>
        private bool CheckSlipSrNo(int slipSrNo)
        {
            try
            {
                bool isRecordUpdate = false;
                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();
                sb.Append("SELECT 1 FROM Emppay_Proposed_Mkr_Ckr WHERE slipSrNo = ? ");
                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@slipSrNo", OleDbType.Integer).Value = slipSrNo;
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);

                if (dr != null)
                {
                    // Only the presence of a row matters, so no row is read.
                    if (dr.HasRows) isRecordUpdate = true;
                    dr.Close();
                }

                return isRecordUpdate;
            }
            catch (Exception)
            {

                throw;
            }

        }

        /// <summary>
        /// Returns the highest slip number recorded for the employee, or 0 when there is none.
        /// </summary>
        private int GetSlipSrNo(int empCode)
        {
            try
            {
                int slipSrNo = 0;
                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();
                sb.Append("SELECT MAX(SlipSrNo) SlipSrNo FROM Emppay_Proposed_Mkr_Ckr WHERE Emp_Code = ? ");
                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@Emp_code", OleDbType.Integer).Value = empCode;
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);

                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        // MAX yields a single row that is NULL when the employee has no rows,
                        // which is why DBNull is checked before converting.
                        while (dr.Read())
                        {
                            if (dr["SlipSrNo"] != DBNull.Value)
                            {
                                slipSrNo = Convert.ToInt32(dr["SlipSrNo"]);
                            }
                        }
                    }
                    dr.Close();
                }

                return slipSrNo;
            }
            catch (Exception)
            {

                throw;
            }

        }

        #endregion

        #region Salary Structure

        /// <summary>
        /// Evaluates a SQL expression over the employee's emppay row; formula is placed inside SUM,
        /// e.g. "a1+a2". Returns 0 when there is no row, the result is NULL, or an error occurs.
        /// </summary>
        public double GetSalStructValue(int emp_code, string formula)
        {
            try
            {
                double functionReturnValue = 0;
                DBCommon.GetCommand(ref mCmd1);

                sb = new StringBuilder();
                mCmd1.Parameters.Clear();
                sb.Append(" SELECT SUM(" + formula + ") Amount FROM emppay ");
                sb.Append(" WHERE emp_code = ? ");
                mCmd1.Parameters.Add("@emp_code", OleDbType.Integer).Value = emp_code;
                mCmd1.CommandText = sb.ToString();
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);


                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        dr.Read();
                        functionReturnValue = Conversion.Val(dr["Amount"].ToString());
                    }
                    dr.Close();
                }
                return functionReturnValue;
            }
            catch (Exception ex)
            {
                var mType = System.Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot GetSalStructValue .", ex, mType);
                return 0;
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


        #endregion

        #region Taxation

        /// <summary>
        /// Returns atten_priority rows for filtered employees in an inclusive month range, with one
        /// column per dictionary value plus their row total.
        /// </summary>
        public DataTable GetAttenPriorityData(StandardFilters objStandardFilters, Dictionary<string, string> lstSalaryColumn, int FromMnthYear, int ToMnthYear)
        {
            try
            {
                //Define Variables
                DBCommon.GetCommand(ref mCmd1);
                mCmd1.Parameters.Clear();
                sb = new StringBuilder();
                StringBuilder column_sum = new StringBuilder();

                sb.Append(" select empinfo.emp_t_code, empinfo.emp_name , atten_priority.mnth_year ");

                var count = 0;

                // Dictionary values are used as column expressions and keys are ignored. Example:
                // values a1, a2, a3 add ",a1,a2,a3" to the select list and "a1+a2+a3" as Total.
                foreach (var item in lstSalaryColumn)
                {
                    count += 1;
                    sb.Append(",");
                    sb.Append(item.Value);
                    column_sum.Append(item.Value);

                    // A "+" goes between terms but not after the last one, found by comparing the
                    // running count with Count.
                    if (lstSalaryColumn.Count != count)
                    {
                        column_sum.Append("+");
                    }
                }

                sb.Append(",");
                sb.Append(column_sum.ToString());
                sb.Append(" as Total");

                sb.Append(" from atten_priority inner join empinfo on atten_priority.emp_code = empinfo.emp_code ");
                sb.Append(" where 1=1 ");

                // The standard filter text is built against the empinfo alias and joined to the
                // "1=1" start.
                sb.Append(SpinePayFilters.BuildStdCondition(objStandardFilters, objSpineUserIdentity, "empinfo"));
                sb.Append(" and mnth_year >= ? and mnth_year <= ? ");

                mCmd1.CommandText = sb.ToString();
                // The two parameters bind to the month-range markers in order, from then to.
                mCmd1.Parameters.Add("@from_mnth_year", OleDbType.Integer).Value = FromMnthYear;
                mCmd1.Parameters.Add("@to_mnth_year", OleDbType.Integer).Value = ToMnthYear;

                return objDB.ExecDataSet(mCmd1.CommandText, mCmd1.Parameters).Tables[0];
            }
            catch (Exception ex)
            {
                var mType = System.Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch Atten Priority Data", ex, mType);
                // Errors are logged and null is returned, so callers must check for null before
                // using the table.
                return null;
            }

        }


        #endregion

        #endregion


    }
}
#endregion
