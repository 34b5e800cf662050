/*
 * Builds and runs OLE DB SQL for the salary processing steps. It covers leave-increment updates on
 * the attendance basket, lookups of locked and unprocessed months and employees, weekly-off and
 * holiday counts, monthly expense totals, copying pay rows into a history table, approved leave
 * adjustment transactions, and reversing a loan deduction. The methods share the instance fields
 * sb, mCmd1, dr and objDB: most rebuild sb and fetch mCmd1 through DBCommon.GetCommand before use,
 * so two of them must not run at the same time on one instance. Parameters use positional ?
 * placeholders, so the order in which they are added must match the order of the placeholders in
 * the text. Most failures are caught and turned into null, false, 0 or -1, and some are first
 * logged through ExceptionHandler.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.XPath;
using SylaTec;
using PelriZa;
using SpineDBHelper;
using DaldeNix.DAL;
using DraroTro.BO;
using SpinePayCommon.BO;
using DraroTro.DAL;
using Microsoft.VisualBasic;

namespace DaldeNix.DAL
{
    #region SalaryProc
    public partial class SalaryProcessDB
    {
        /// <summary>
        /// add conditions for updating increment leaves 
        /// </summary>
        /// <param name="LeaveIncr"></param>
        /// <param name="IncrFlag"></param>
        /// <param name="YearlyLeave"></param>
        /// <param name="PropLeave"></param>
        private string UpdateLeaveIncrement(string LeaveIncr, byte IncrFlag, string YearlyLeave, string PropLeave)
        {
            // Only builds the UPDATE text and does not run it. The caller must bind five ? values
            // in this order: the batch id for PFRemarks, the lower bound for do_resign, the upper
            // bound for do_join, the bound for year1, and the bound for year2. LeaveIncr,
            // YearlyLeave and PropLeave are spliced in as raw column names or expressions.
            sb = new StringBuilder();
            sb.Append(" update Atten_Basket set ");
            sb.Append(LeaveIncr);
            // Result is ROUND((day_present [+ leaves taken] - offs) * YearlyLeave / (tot_day -
            // offs), LeaveRoundOff). Example with WeeklyOffFlag 0 and IncrFlag 0: day_present 26,
            // wkly_off 4, paid_holiday 1, tot_day 30, YearlyLeave 12 gives (26 - 5) * 12 / (30 -
            // 5) = 252 / 25 = 10.08.
            sb.Append(" = ROUND((day_present  ");
            // IncrFlag 1 also counts every leave-taken column (sick, other, casual, privilege,
            // comp-off enjoyed, l1 to l5) as earning days. Any other value adds 0, so only days
            // present earn leave.
            if (IncrFlag == 1)
            {
                sb.Append(" + a.sk_leave + a.OthLeave + a.cas_leave + a.priv_leave + a.compen_leave_enjoy + a.l1 + a.l2 + a.l3 + a.l4  + a.l5  ");
            }
            else
            {
                sb.Append(" + 0 ");
            }
            sb.Append(" - (");
            // WeeklyOffFlag 0 removes weekly offs and paid holidays from the numerator here and
            // from the divisor and the guard below. Any other value subtracts 0 in all three
            // places, so the three branches must stay in step.
            if (WeeklyOffFlag == 0)
            {
                sb.Append(" wkly_off + paid_holiday ");
            }
            else
            {
                sb.Append(" 0 ");
            }
            sb.Append(" )) * ");
            sb.Append(YearlyLeave);
            sb.Append(" / (tot_day - (");
            if (WeeklyOffFlag == 0)
            {
                sb.Append("wkly_off + paid_holiday");
            }
            else
            {
                sb.Append(" 0 ");
            }
            // The FROM list joins the target Atten_Basket as alias a with leave_mast, leave_info
            // and empinfo. LeaveRoundOff gives the number of decimal places ROUND keeps.
            sb.Append(string.Format(" )),{0})  From Atten_Basket a,leave_mast b ,leave_info c, empinfo d ", LeaveRoundOff));
            sb.Append(" WHERE a.PFRemarks = ? ");
            sb.Append(" and a.emp_code = b.emp_code and ");
            // Only rows whose PropLeave column equals 1 get an increment.
            sb.Append(PropLeave);
            sb.Append("  = 1  ");
            sb.Append(" AND a.emp_code = d.emp_code ");
            sb.Append(" AND (d.do_resign >= ? and d.do_join <= ?) ");
            // leave_mast rows are picked by their year1/year2 window, and leave_info is matched on
            // the basket row's gr_code.
            sb.Append(" and b.year1 <= ? and b.year2 >= ? and a.gr_code= c.gr_code and (tot_day - (");
            if (WeeklyOffFlag == 0)
            {
                sb.Append(" wkly_off + paid_holiday ");
            }
            else
            {
                sb.Append(" 0 ");
            }
            // This keeps only rows whose divisor (tot_day minus any subtracted offs) is above
            // zero, so the division above never meets a zero or negative divisor.
            sb.Append(" )) > 0 ");
            return sb.ToString();
        }


        public List<int> GetLockedMonths()
        {
            // Returns the distinct mnth_year values of basket rows flagged RedProc = 1. It returns
            // an empty list when there are none, and null after logging if the query fails.
            try
            {
                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();
                List<int> objData = new List<int>();
                sb.Append(" SELECT distinct mnth_year as mnth_year from atten_basket Where RedProc = 1");

                mCmd1.CommandText = sb.ToString();
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);

                if (dr != null)
                {
                    if (dr.HasRows == true)
                    {
                        while (dr.Read() == true)
                        {
                            // Conversion.Val over string.Concat turns a DBNull month into 0
                            // instead of throwing.
                            objData.Add(Convert.ToInt32(Conversion.Val(string.Concat(dr["mnth_year"]))));
                        }
                    }
                    dr.Close();
                }
                return objData;
            }
            catch (Exception ex)
            {
                Type MethodBase = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch locked month list.", ex, MethodBase, ExceptionHandler.ExceptionType.CriticalStop);
                return null;
            }
            finally
            {
                // Closes the shared reader when an exception came after it was opened but before
                // the normal Close.
                if (dr != null)
                {
                    if (dr.IsClosed == false)
                        dr.Close();
                }
            }
        }

        public bool CheckBatchAlreadyExists(string GU_BatchId)
        {
            // Any exception is swallowed and the result stays false, so a failed query reads the
            // same as "no such batch".
            bool blu = false;
            DBCommon.GetCommand(ref mCmd1);
            sb = new StringBuilder();
            try
            {

                // The CASE always yields exactly one row holding 1 or 0, so one Read is enough.
                // Convert.ToBoolean then maps 1 to true and 0 to false.
                sb.Append(" SELECT CASE WHEN (SELECT COUNT(1) FROM atten_basket ");
                sb.Append(" Where PFRemarks = ? )> 0 THEN 1 ELSE 0 END as Count");
                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@PFRemarks", OleDbType.VarChar).Value = GU_BatchId;

                dr = objDB.ExecReader(sb.ToString(), mCmd1.Parameters);

                if (dr != null)
                {
                    if (dr.HasRows == true)
                    {
                        dr.Read();
                        blu = Convert.ToBoolean(dr["Count"]);
                    }
                    dr.Close();
                }
            }
            catch (Exception ex)
            {
                blu = false;
            }
            finally
            {
                if (dr != null)
                {
                    if (dr.IsClosed == false)
                        dr.Close();
                }
            }
            return blu;
        }

        /// <summary>
        /// Sets Weekly Offs based on Weekly offs defined in WklyOffDay column of emp_mast
        /// </summary>
        public bool CalculateWklyOff(bool pChkCombined, int mnth_year, int emp_code)
        {
            // Counts the month's weekly offs and holidays for one employee and saves them into
            // wkly_off and paid_holiday through SalaryAtPayDB. If the employee row is missing,
            // nothing is saved and the method still returns true. Any exception returns false
            // without being logged.
            try
            {
                double WklyCount = 0;
                double HolidayCount = 0;
                // Day of the month that counting starts from. If the employee joined within the
                // processed month it becomes the join day; for example, a join on the 15th counts
                // weekly offs from the 15th onward.
                int offset = 1; // if employee join entered holidays can be taken from join date

                int intMnth = CommonFunctions.GetMnthFromMnthYear(mnth_year);
                int intYr = CommonFunctions.GetYearFromMnthYear(mnth_year);

                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();
                sb.Append("select WklyOff, empCalendar, do_join  from empinfo where emp_code= ? ");
                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@emp_code", OleDbType.Integer).Value = emp_code;
                mCmd1.CommandText = sb.ToString();
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);

                if (dr != null)
                {
                    if (dr.HasRows == true)
                    {
                        dr.Read();
                        string strWklyOffDay = Convert.ToString(dr["WklyOff"]);
                        string pEmpCalendar = Convert.ToString(dr["empCalendar"]);
                        // A DBNull do_join throws here, and the catch below turns that into false.
                        DateTime dtJoinDt = Convert.ToDateTime(dr["do_join"]);
                        if (CommonFunctions.MonthYear(dtJoinDt) == mnth_year)
                        {
                            offset = dtJoinDt.Day;
                        }
                        // ReturnWklyOff gets the employee's weekly-off pattern string, the start
                        // day, the month and the year, and returns the weekly-off count used
                        // below.
                        WklyCount = CommonFunctions.ReturnWklyOff(strWklyOffDay, offset, intMnth, intYr);
                        dr.Close();
                        // The reader is closed and set to null so the shared field can be reused
                        // for the holiday query, and the finally block does not act on the old
                        // reader.
                        dr = null;

                        sb.Clear();
                        // Returns one row per holiday of the employee's calendar in the month, and
                        // each row also carries the whole month's count as TotHolidays from the
                        // scalar subquery. The six parameters below repeat calendar, month and
                        // year in placeholder order.
                        sb.Append(" select (");
                        sb.Append(" select Count(dt) from Holidays where empCalendar = ?");
                        sb.Append(" and Month(dt) = ? and year(dt) = ? ");
                        sb.Append(" ) as TotHolidays, dt from Holidays where empCalendar = ?");
                        sb.Append(" and Month(dt) = ? and year(dt) = ? ");

                        mCmd1.Parameters.Clear();
                        mCmd1.Parameters.Add("@empCalendar1", OleDbType.VarChar).Value = pEmpCalendar;
                        mCmd1.Parameters.Add("@month1", OleDbType.Integer).Value = intMnth;
                        mCmd1.Parameters.Add("@year1", OleDbType.Integer).Value = intYr;
                        mCmd1.Parameters.Add("@empCalendar2", OleDbType.VarChar).Value = pEmpCalendar;
                        mCmd1.Parameters.Add("@month2", OleDbType.Integer).Value = intMnth;
                        mCmd1.Parameters.Add("@year2", OleDbType.Integer).Value = intYr;
                        mCmd1.CommandText = sb.ToString();

                        dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);

                        if (dr != null)
                        {
                            if (dr.HasRows == true)
                            {
                                // With a weekly-off pattern, each holiday is checked on its own.
                                // With an empty pattern, the count from the first row is used as
                                // is, and no join-date check is applied.
                                if (strWklyOffDay != "")
                                {
                                    //Count holidays which fall on week days
                                    while (dr.Read() == true)
                                    {
                                        DateTime holydate = Convert.ToDateTime(dr["dt"]);
                                        // The key is DayOfWeek + 1 (Sunday 1 to Saturday 7)
                                        // followed by ReturnSaturdayNo's suffix for that date. If
                                        // the pattern contains the key, the holiday already falls
                                        // on a weekly off and is not counted again. Only holidays
                                        // strictly after the join date are added.
                                        if (!(strWklyOffDay.Contains(Convert.ToString((((int)holydate.DayOfWeek) + 1)) + CommonFunctions.ReturnSaturdayNo(holydate))))
                                        {
                                            if (holydate.Date > dtJoinDt.Date)
                                            {
                                                HolidayCount = HolidayCount + 1;
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    dr.Read();
                                    // Only the first row is read, because TotHolidays is the same
                                    // on every row.
                                    HolidayCount = Convert.ToInt32(Conversion.Val(string.Concat(dr["TotHolidays"])));
                                }
                                dr.Close();
                            }
                        }

                        //Store the result
                        SalaryAtPayDB objSalAtPayDB = new SalaryAtPayDB(mCompanyCode);
                        Dictionary<string, object> SalpayUpd = new Dictionary<string, object>();
                        // Combined mode folds holidays into wkly_off and stores paid_holiday as 0.
                        // Example: 4 weekly offs and 2 holidays give wkly_off 6 and paid_holiday
                        // 0; otherwise they are stored as 4 and 2.
                        if (pChkCombined)
                        {
                            SalpayUpd.Add("wkly_off", WklyCount + HolidayCount);
                            SalpayUpd.Add("paid_holiday", 0d);
                        }
                        else
                        {
                            SalpayUpd.Add("wkly_off", WklyCount);
                            SalpayUpd.Add("paid_holiday", HolidayCount);
                        }
                        // A negative result from Save is reported as false.
                        int r = objSalAtPayDB.Save(SalpayUpd, mnth_year, emp_code);
                        if (r < 0)
                        {
                            return false;
                        }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
            finally
            {
                if (dr != null)
                    if (dr.IsClosed == false)
                        dr.Close();

            }
        }



        /// <summary>
        /// Returns the approved expense and travel expense total of an employee for the month
        /// mnth_year : month year 
        /// </summary>
        public double UploadExpense(int mnth_year, int emp_code)
        {
            // Adds the month's approved amounts from ExpenseDetail to the TotApproveAmt of travel
            // rows whose ApproveFlag is 'A'. Any failure returns 0, the same value as having no
            // expenses.
            try
            {
                double lvExpense = 0;
                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();

                sb.Clear();
                // Each SUM sits in its own SELECT, so the UNION ALL result has two rows, tagged
                // 'E' and 'T'. Parameters are added next to their SELECT so their order follows
                // the text: month and employee for the expense half, then month and employee for
                // the travel half.
                sb.Append(" select sum(Approved), 'E' FROM ExpenseDetail ");
                sb.Append(" where MnthYear = ? and emp_code = ?");
                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@mnth_year1", OleDbType.Integer).Value = mnth_year;
                mCmd1.Parameters.Add("@emp_code1", OleDbType.Integer).Value = emp_code;

                sb.Append(" UNION ALL select sum(TotApproveAmt), 'T' FROM TravelExpenseMast ");
                sb.Append(" where mnth_year = ? and emp_code = ?");
                sb.Append(" and ApproveFlag = 'A' ");
                mCmd1.Parameters.Add("@mnth_year2", OleDbType.Integer).Value = mnth_year;
                mCmd1.Parameters.Add("@emp_code2", OleDbType.Integer).Value = emp_code;

                mCmd1.CommandText = sb.ToString();
                DataTable dtExp = objDB.ExecDataSet(mCmd1.CommandText, mCmd1.Parameters).Tables[0];

                if (dtExp != null && dtExp.Rows.Count > 0)
                {
                    // A SUM with no matching rows returns NULL, which Conversion.Val turns into 0.
                    // For example, expenses of 1500 and no approved travel give 1500.
                    lvExpense = dtExp.AsEnumerable().Sum(a => Conversion.Val(string.Concat(a[0])));
                }
                return lvExpense;
            }
            catch 
            {
                return 0;
            }
            finally
            {
                // This method reads through a DataSet, so this only closes a shared reader left
                // open by an earlier call.
                if (dr != null)
                    if (dr.IsClosed == false)
                        dr.Close();
            }
        }

        public int PushEmpPayToEmpPayHis(DraroTro.BO.Salary.SalaryMonth objSalaryMonth, SpinePayFilters.EmpSettleType SettledEmp, int emp_code = 0, string tabName = "emppayHis", int PaidIn = 0)
        {
            // Copies pay rows for the salary month from empinfo joined with emppay into tabName
            // with INSERT ... SELECT. It returns the affected row count, or -1 on a bad table name
            // or any exception.
            try
            {
                // tabName is concatenated into the SQL, so it must look like a plain identifier (a
                // letter or underscore, then letters, digits or underscores). Anything else
                // returns -1.
                if (string.IsNullOrEmpty(tabName) || !Regex.IsMatch(tabName, "^[A-Za-z_][A-Za-z0-9_]*$"))
                {
                    return -1;
                }

                sb = new StringBuilder();
                DBCommon.GetCommand(ref mCmd1);
                // When PaidIn is 0 it defaults to the salary month. The value is written into both
                // PaidIn and AdjustIn.
                if (PaidIn == 0)
                {
                    PaidIn = objSalaryMonth.mnth_year;
                }


                DataTable dt = null;
                // Only the exact spelling "EmpPayHisArrears" takes this path and the one further
                // down. In that path, organisational fields and the point and weekly-off values
                // come from the employee's existing EmpPayHis row for the month, not from current
                // empinfo.
                if (tabName == "EmpPayHisArrears")
                {
                    sb.Append(" Select ");
                    sb.Append(" br_code, dept, divisionId, desigid, ");
                    sb.Append(" GroupId, UnitID, CategoryID, ");
                    sb.Append(" gr_code, GradeId, BranchId, DeptId,cri_point,mda_point,plb_point,wkly_off ");
                    sb.Append(" from EmpPayHis ");
                    sb.Append(" WHERE 1=1 ");
                    sb.Append(" AND mnth_year = ? AND emp_code = ? ");
                    // These parameters serve only this lookup, and mCmd1.Parameters is cleared
                    // again before the insert's parameters are added.
                    mCmd1.Parameters.Add("@mnth_year", OleDbType.Integer).Value = objSalaryMonth.mnth_year;
                    mCmd1.Parameters.Add("@emp_code", OleDbType.Integer).Value = emp_code;
                    dt = objDB.ExecDataSet(sb.ToString(), mCmd1.Parameters).Tables[0];
                }

                sb.Clear();
                // The column list and the SELECT list must match in order and count. GetColForSql
                // is called with the same arguments for prefixes a, d and v in both halves, so the
                // salary-head columns line up.
                sb.Append(" Insert into " + tabName + " (mnth,year,mnth_year,emp_code,month_daily,basic,new_basic, ");
                sb.Append(SalaryStructureDB.GetColForSql("a", "", false, "", "", false, 1, "", false, false));
                sb.Append(",");
                sb.Append(SalaryStructureDB.GetColForSql("d", "", false, "", "", false, 1, "", false, false));
                sb.Append(",");
                sb.Append(SalaryStructureDB.GetColForSql("v", "", false, "", "", false, 1, "", false, false));
                sb.Append(",");
                sb.Append(" dd_no, TDSIdNo, ");
                sb.Append(" PfRemarks,batchid,Mode_pay,Freeze,");
                sb.Append(" PaidIn ,SlipSrNo,SlipType,CurrencyId,  P_Count,");
                sb.Append(" AdjustIn, SupSubType, SupType, Narration, ticket_no, ");
                sb.Append(" br_code,dept,divisionId,desigid,GroupId,UnitID, ");
                sb.Append(" CategoryID, gr_code, GradeId, BranchId, DeptId,cri_point,mda_point,plb_point,wkly_off) ");
                sb.Append(" Select ");
                sb.Append(objSalaryMonth.mnth);
                sb.Append(",");
                sb.Append(objSalaryMonth.year);
                sb.Append(",");
                sb.Append(objSalaryMonth.mnth_year);
                sb.Append(",");
                sb.Append(" empinfo.emp_code,month_daily,basic,new_basic, ");
                sb.Append(SalaryStructureDB.GetColForSql("a", "", false, "", "", false, 1, "", false, false));
                sb.Append(",");
                sb.Append(SalaryStructureDB.GetColForSql("d", "", false, "", "", false, 1, "", false, false));
                sb.Append(",");
                sb.Append(SalaryStructureDB.GetColForSql("v", "", false, "", "", false, 1, "", false, false));
                sb.Append(",");

                sb.Append(" dd_no, TDSIdNo, ");
                // PfRemarks and batchid are inserted as empty strings, SlipSrNo is written as 1,
                // and SlipType as 'M'.
                sb.Append(" '', '' , Mode_Pay,emppay.Freeze, ");
                sb.Append(PaidIn);
                sb.Append(",");
                sb.Append("1");
                sb.Append(",");
                sb.Append(" 'M',emppay.CurrencyId, P_Count,");
                sb.Append(PaidIn);
                sb.Append(",");
                sb.Append(" SupSubType, SupType, Narration, empinfo.ticket_no, ");
                if (tabName == "EmpPayHisArrears")
                {
                    // If the lookup returned no row, FirstOrDefault yields null and the indexer
                    // throws, so the catch returns -1 and nothing is inserted.
                    if (dt != null)
                    {
                        // This local dr is a DataRow and hides the shared reader field of the same
                        // name inside this block.
                        DataRow dr = dt.AsEnumerable().FirstOrDefault();
                        // Text values are written as quoted literals with single quotes doubled.
                        // Numeric values pass through Conversion.Val, so DBNull becomes 0.
                        sb.Append(string.Format(" '{0}', ", Convert.ToString(dr["br_code"]).Replace("'", "''")));
                        sb.Append(string.Format(" '{0}', ", Convert.ToString(dr["dept"]).Replace("'", "''")));
                        sb.Append(string.Format(" {0}, ", Conversion.Val(string.Concat(dr["divisionId"]))));
                        sb.Append(string.Format(" {0}, ", Conversion.Val(string.Concat(dr["desigid"]))));
                        sb.Append(string.Format(" {0}, ", Conversion.Val(string.Concat(dr["GroupId"]))));
                        sb.Append(string.Format(" {0}, ", Conversion.Val(string.Concat(dr["UnitID"]))));
                        sb.Append(string.Format(" {0}, ", Conversion.Val(string.Concat(dr["CategoryID"]))));
                        sb.Append(string.Format(" '{0}', ", Convert.ToString(dr["gr_code"]).Replace("'", "''")));
                        sb.Append(string.Format(" {0}, ", Conversion.Val(string.Concat(dr["GradeId"]))));
                        sb.Append(string.Format(" {0}, ", Conversion.Val(string.Concat(dr["BranchId"]))));
                        sb.Append(string.Format(" {0}, ", Conversion.Val(string.Concat(dr["DeptId"]))));
                        sb.Append(string.Format(" {0}, ", Conversion.Val(string.Concat(dr["cri_point"]))));
                        sb.Append(string.Format(" {0}, ", Conversion.Val(string.Concat(dr["mda_point"]))));
                        sb.Append(string.Format(" {0}, ", Conversion.Val(string.Concat(dr["plb_point"]))));
                        sb.Append(string.Format(" {0} ", Conversion.Val(string.Concat(dr["wkly_off"]))));
                    }
                }
                else
                {
                    sb.Append(" empinfo.br_code, empinfo.dept, empinfo.divisionId, empinfo.desigid, ");
                    sb.Append(" empinfo.GroupId, empinfo.UnitID, empinfo.CategoryID, ");
                    sb.Append(" empinfo.gr_code, empinfo.GradeId, empinfo.BranchId, empinfo.DeptId, ");
                    // Outside the arrears path, cri, da, plb and wkly_off come from
                    // objSalaryMonth, so every employee inserted by this call gets the same four
                    // values; da goes into mda_point.
                    sb.Append(string.Format(" {0},{1},{2},{3} ", objSalaryMonth.cri, objSalaryMonth.da, objSalaryMonth.plb, objSalaryMonth.wkly_off));
                }
                sb.Append(" FROM empinfo INNER JOIN emppay ON empinfo.emp_code = emppay.emp_code ");
                sb.Append(" WHERE 1=1 ");

                mCmd1.Parameters.Clear();

                if (tabName.ToLower() != "emppayhisarrears")
                {
                    // Employees already present in tabName for the month are skipped, so a rerun
                    // does not insert duplicates. The arrears table is exempt, and that check here
                    // ignores case.
                    sb.Append(" AND emppay.emp_code NOT IN (SELECT emp_code from " + tabName + " where mnth_year = ? )  ");
                    mCmd1.Parameters.Add("@mnth_year1", OleDbType.Integer).Value = objSalaryMonth.mnth_year;
                }
                if (emp_code > 0)
                {
                    sb.Append(" AND emppay.emp_code = ?");
                    mCmd1.Parameters.Add("@emp_code", OleDbType.Integer).Value = emp_code;
                }
                // Standard filters come from the objStandardFilters and objSpineUserIdentity
                // fields. BuildCurrentEmpCond gets mCmd1 by reference, so any parameters it adds
                // come after the ones above, matching its text coming last.
                sb.Append(SpinePayFilters.BuildStdCondition(objStandardFilters, objSpineUserIdentity, "empinfo"));
                sb.Append(SpinePayFilters.BuildCurrentEmpCond(ref mCmd1, Convert.ToDateTime(objSalaryMonth.DtFrom1), Convert.ToDateTime(objSalaryMonth.DtTo1), SettledEmp));

                return objDB.ExecNonQuery(sb.ToString(), mCmd1.Parameters);
            }
            catch (Exception ex)
            {
                return -1;
            }
        }

        /// <summary>
        /// Get data from Leave Adjustment project
        // Get Data for Employees which are processed by = this month processing
        //  For this id AppStatus = 'A' and Approved date between processing dates
        //  Add LeaveAdjust according to AppType
        //  Get Latest TransNo of employee from Leave_gen and add to current gen.
        //  Pull Transno of Employee And do update for each employee in Leave_Gen.
        /// </summary>
        public DataTable GetLeaveAdjTrans(List<int> empCodeList, DateTime dtcurFrom, DateTime dtto, string adjType, int mnth_year)
        {
            // Returns approved ('A') LeaveAdjTrans rows for the listed employees with the given
            // adjType and mnth_year, where Appr_Date falls in the window. It returns null after
            // logging on failure.
            try
            {
                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();
                sb.Append(" select emp_code,TransNo,AppType,EnchDays,Appr_Date ");
                sb.Append(" from LeaveAdjTrans ");
                sb.Append(" where  Appr_Date >= ? ");
                // adjType "1" uses an exclusive upper bound; other values are inclusive. For "2"
                // the bound is also moved to 23:59:59 of dtto, so for example a dtto of 31 Jan at
                // midnight still includes approvals made later on 31 Jan.
                if (adjType == "1")
                {
                    sb.Append(" and Appr_Date < ? ");
                }
                else
                {
                    sb.Append(" and Appr_Date <= ? ");
                }
                sb.Append(" and adjType = ? AND mnth_year = ? and appstatus='A' ");

                sb.Append(" and emp_code IN (");
                // The employee codes are written into the text as a comma-separated list rather
                // than bound as parameters.
                sb.Append(CsharpHelper.ConvertToCommaSeperatedString(empCodeList));
                sb.Append(")");

                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();
                // The four values are bound in placeholder order: start date, end date, adjType,
                // mnth_year.
                mCmd1.Parameters.Add("@Appr_Date1", OleDbType.Date).Value = dtcurFrom;
                mCmd1.Parameters.Add("@Appr_Date2", OleDbType.Date).Value = adjType == "2" ? new DateTime(dtto.Year, dtto.Month, dtto.Day, 23, 59, 59) : dtto;
                mCmd1.Parameters.Add("@adjType", OleDbType.VarChar).Value = adjType;
                mCmd1.Parameters.Add("@mnth_year", OleDbType.Integer).Value = mnth_year;

                return objDB.ExecDataSet(mCmd1.CommandText, mCmd1.Parameters).Tables[0];
            }
            catch (Exception ex)
            {
                Type MethodBase = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch Leave Adj Trans", ex, MethodBase, ExceptionHandler.ExceptionType.CriticalStop);
                return null;
            }
        }

        /// <summary>
        /// Get data from Leave Adjustment project
        // Get Data for Employees
        //  For this id AppStatus = 'A' and Approved date between processing dates
        //  Add LeaveAdjust according to AppType
        //  Get Latest TransNo of employee from Leave_gen and add to current gen.
        //  Pull Transno of Employee And do update for each employee in Leave_Gen.
        /// </summary>
        public DataTable GetLeaveAdjTransNew(List<int> empCodeList, DateTime dtcurFrom, DateTime dtto, string adjType, int mnth_year)
        {
            // Same as GetLeaveAdjTrans except that it has no mnth_year filter, and the window may
            // start the day after the previous month's ProcessDT instead of at dtcurFrom.
            try
            {
                SalaryMonthDB objSalMonth = new SalaryMonthDB(mCompanyCode);
                int mnth = CommonFunctions.GetMnthFromMnthYear(mnth_year);
                int Year = CommonFunctions.GetYearFromMnthYear(mnth_year);
                var tmpobj = objSalMonth.GetPreviousMonthFromCurrentMonthYear(Convert.ToByte(mnth), Year);
                if (tmpobj != null)
                {
                    // For example, if the previous month was processed on 28 Feb, approvals are
                    // read from 1 Mar onward. If there is no previous month, the passed dtcurFrom
                    // is kept.
                    dtcurFrom = tmpobj.ProcessDT.AddDays(1);
                }

                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();
                sb.Append(" select emp_code,TransNo,AppType,EnchDays,Appr_Date ");
                sb.Append(" from LeaveAdjTrans ");
                sb.Append(" where  Appr_Date >= ? ");
                if (adjType == "1")
                {
                    sb.Append(" and Appr_Date < ? ");
                }
                else
                {
                    sb.Append(" and Appr_Date <= ? ");
                }
                sb.Append(" and adjType = ? and appstatus='A' ");

                sb.Append(" and emp_code IN (");
                sb.Append(CsharpHelper.ConvertToCommaSeperatedString(empCodeList));
                sb.Append(")");

                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@Appr_Date1", OleDbType.Date).Value = dtcurFrom;
                mCmd1.Parameters.Add("@Appr_Date2", OleDbType.Date).Value = adjType == "2" ? new DateTime(dtto.Year, dtto.Month, dtto.Day, 23, 59, 59) : dtto;
                // Only three values are bound here, because this query has no mnth_year
                // placeholder.
                mCmd1.Parameters.Add("@adjType", OleDbType.VarChar).Value = adjType;

                return objDB.ExecDataSet(mCmd1.CommandText, mCmd1.Parameters).Tables[0];
            }
            catch (Exception ex)
            {
                Type MethodBase = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch Leave Adj Trans", ex, MethodBase, ExceptionHandler.ExceptionType.CriticalStop);
                return null;
            }
        }

        public List<int> GetNotProcessMonthYear()
        {
            // Returns each month that has at least one basket row without a matching atten row for
            // the same employee and month. The left join with an IS NULL check keeps only the
            // unmatched rows. It returns null after logging on failure.
            try
            {
                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();
                List<int> objData = new List<int>();
                sb.Append(" select distinct atten_basket.mnth_year ");
                sb.Append(" from atten_basket left outer join atten on atten_basket.emp_code = atten.emp_code ");
                sb.Append(" and atten_basket.mnth_year = atten.mnth_year where atten.emp_code is null ");

                mCmd1.CommandText = sb.ToString();
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);

                if (dr != null)
                {
                    if (dr.HasRows == true)
                    {
                        while (dr.Read() == true)
                        {
                            objData.Add(Convert.ToInt32(Conversion.Val(string.Concat(dr["mnth_year"]))));
                        }
                    }
                    dr.Close();
                }
                return objData;
            }
            catch (Exception ex)
            {
                Type MethodBase = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch month year list.", ex, MethodBase, ExceptionHandler.ExceptionType.CriticalStop);
                return null;
            }
            finally
            {
                if (dr != null)
                {
                    if (dr.IsClosed == false)
                        dr.Close();
                }
            }
        }
        public List<int> GetNotProcessEmpcode(int mnth_year)
        {
            // Returns the employees flagged redproc = 1 in the month's basket who have no atten
            // row for that month. The same month is bound twice, once for the subquery and once
            // for the outer filter.
            try
            {
                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();
                List<int> objData = new List<int>();
                sb.Append(" select distinct emp_code from atten_basket ");
                sb.Append(" where emp_code not in (select distinct emp_code from atten where mnth_year = ?) ");
                sb.Append(" and mnth_year = ? and redproc = 1 ");
                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@mnth_year1", OleDbType.Integer).Value = mnth_year;
                mCmd1.Parameters.Add("@mnth_year2", OleDbType.Integer).Value = mnth_year;
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);

                if (dr != null)
                {
                    if (dr.HasRows == true)
                    {
                        while (dr.Read() == true)
                        {
                            objData.Add(Convert.ToInt32(Conversion.Val(string.Concat(dr["emp_code"]))));
                        }
                    }
                    dr.Close();
                }
                return objData;
            }
            catch (Exception ex)
            {
                Type MethodBase = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch employee code list.", ex, MethodBase, ExceptionHandler.ExceptionType.CriticalStop);
                return null;
            }
            finally
            {
                if (dr != null)
                {
                    if (dr.IsClosed == false)
                        dr.Close();
                }
            }

        }

        /// <summary>
        /// Update Leave in ATTEN Table
        /// </summary>
        /// <param name="emp_code"></param>
        /// <param name="mnth_year"></param>
        /// <param name="leaveIncrem"></param>
        /// <param name="columnName"></param>
        /// <returns></returns>
        public bool UpdateLeaveIncrementValues(int emp_code, int mnth_year, decimal leaveIncrem, string columnName)
        {
            // Writes leaveIncrem into one atten column for the employee's row whose PaidIn equals
            // mnth_year. It returns true only when at least one row changed, so a missing row
            // gives false.
            try
            {
                // columnName is concatenated into the UPDATE, so it must be a plain identifier.
                // Otherwise the method returns false without logging.
                if (string.IsNullOrEmpty(columnName) || !Regex.IsMatch(columnName, "^[A-Za-z_][A-Za-z0-9_]*$"))
                {
                    return false;
                }

                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();
                sb.Append(" UPDATE atten SET " + columnName + " = ? WHERE emp_code = ? AND PaidIn = ? ");
                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@leaveIncrem", OleDbType.Decimal).Value = leaveIncrem;
                mCmd1.Parameters.Add("@emp_code", OleDbType.Integer).Value = emp_code;
                mCmd1.Parameters.Add("@mnth_year", OleDbType.Integer).Value = mnth_year;
                int r = objDB.ExecNonQuery(mCmd1.CommandText, mCmd1.Parameters);
                return r > 0 ? true : false;
            }
            catch (Exception ex)
            {
                Type MethodBase = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot Update leave increment value", ex, MethodBase, ExceptionHandler.ExceptionType.CriticalStop);
                return false;
            }
        }


        /// <summary>
        /// Update LoanTrans And Emploan after loan amount is deducted as per Loan deduction Priority
        /// </summary>
        /// <param name="mnth_year"></param>
        /// <param name="Loan_No"></param>
        /// <param name="amt"></param>
        /// <returns></returns>
        public bool UpdateLoanTransAsPerPriorityDeduction(int mnth_year, int Loan_No, double amt, string entryType = "S")
        {
            // Takes amt off the loan's LoanTrans entry for the month and entry type, then adds it
            // back to emploan's balance and removes it from repay_amt. Example: amt 500 turns Amt
            // 2000 into 1500, bal_loan 10000 into 10500, and repay_amt 3000 into 2500. sb and
            // mCmd1 are not recreated here, so an earlier method must already have set them up.
            try
            {
                sb.Clear();
                sb.Append(" UPDATE LoanTrans SET Amt = Amt - ? WHERE Loan_No = ? AND Loan_mnth_Year = ? AND EntryType = ? ");
                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@Amt", OleDbType.Decimal).Value = amt;
                mCmd1.Parameters.Add("@Loan_No", OleDbType.Integer).Value = Loan_No;
                mCmd1.Parameters.Add("@mnth_year", OleDbType.Integer).Value = mnth_year;
                // A null entryType is bound as an empty string, so it matches only rows whose
                // EntryType is empty.
                mCmd1.Parameters.Add("@EntryType", OleDbType.VarChar).Value = entryType ?? string.Empty;

                // emploan is updated only when the LoanTrans update affected at least one row. The
                // result is true only when both updates affected rows.
                if (objDB.ExecTrans(sb.ToString(), mCmd1.Parameters) > 0)
                {
                    sb.Clear();
                    sb.Append("UPDATE emploan SET bal_loan = bal_loan + ?, repay_amt = repay_amt - ? WHERE Loan_No = ? ");
                    mCmd1.Parameters.Clear();
                    mCmd1.Parameters.Add("@Amt1", OleDbType.Decimal).Value = amt;
                    mCmd1.Parameters.Add("@Amt2", OleDbType.Decimal).Value = amt;
                    mCmd1.Parameters.Add("@Loan_No", OleDbType.Integer).Value = Loan_No;

                    if (objDB.ExecTrans(sb.ToString(), mCmd1.Parameters) > 0)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }

            }
            catch (Exception ex)
            {
                Type MethodBase = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot Update Loan Trans AsPer Priority Deduction", ex, MethodBase, ExceptionHandler.ExceptionType.CriticalStop);
                return false;
            }
        }


    }
    #endregion SalaryProc
}
