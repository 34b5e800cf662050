/*
 * Posts the final salary for one month and batch. It reads application and column setup into class
 * fields, then stops with a message if any employee in the batch has no leave master row. Next it
 * updates the leave increment columns in Atten_Basket. After that, one transaction on objDB
 * replaces the month's atten rows with the basket rows and runs the follow-up steps: statutory
 * restriction, net salary and net paid rounding, supplementary marking, loan posting, priority
 * deduction and batch progress updates. One shared command, mCmd1, carries the parameters for
 * every statement and is cleared before each one. The keeptracks dictionary records which labelled
 * steps have finished, so a failure message can name the first unfinished one.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Linq;
using System.Web;
using PelriZa;
using Microsoft.VisualBasic;
using SylaTec;
using SpineDBHelper;
using DraroTro.BO;
using DraroTro.BO.Salary;
using System.Data.SqlTypes;
using System.Text;
using System.Data.Common;

namespace DaldeNix.DAL
{
    public partial class SalaryProcessDB
    {
        /// <summary>
        /// Returns true only when the transaction is committed at the end. Every other exit leaves
        /// the result false and writes a reason into ErrorMsg. mnth and yr select the salary month.
        /// batchId matches the batchid columns, while GU_BatchId matches Atten_Basket.PFRemarks in
        /// the leave increment and supplementary queries.
        /// </summary>
        public bool SaveFinalSalary(byte mnth, int yr, byte SettledEmp, string GU_BatchId, int batchId, ref string ErrorMsg)
        {
            // Holds the last row count or status code returned by a data call. The final progress
            // check reads whatever value the most recent assignment left here.
            int i = 0;
            DataTable dt = null;
            bool result = false;
            StringBuilder str = new StringBuilder();
            StringBuilder str1;
            // Maps each step label to whether that step has finished. Each step adds its label as
            // false before it starts and sets it to true afterwards. On failure, the first entry
            // still false is put into the message as "Failed <label> for all employees.".
            Dictionary<string, bool> keeptracks = new Dictionary<string, bool>();
            try
            {
                // mCmd1 serves only as a holder for CommandText and Parameters. OLE DB binds ?
                // placeholders by position, not by name, so every statement below clears and
                // refills the parameters in the order its placeholders appear.
                DBCommon.GetCommand(ref mCmd1);
                SalaryMonthDB objSalaryMonthDB = new SalaryMonthDB(mCompanyCode);
                // objSalaryMonth supplies mnth_year, DTFrom, DTto, year and mnth to every query
                // that follows. Because it is a class field, helper methods called later can read
                // the same month.
                objSalaryMonth = objSalaryMonthDB.GetItem(mnth, yr);
                SpinePayCommon.DAL.ColumnSetupDB dbCommon = new SpinePayCommon.DAL.ColumnSetupDB(mCompanyCode);
                List<SpinePayCommon.BO.ColumnSetup> lstColumnSetup = dbCommon.GetList(true);
                // Convert.ToByte turns a null SetupValue into 0, so a missing
                // InternationalPayHierarchy entry counts as 0 and lets the statutory restriction
                // run later. A non-numeric value throws and ends in the catch block.
                bool isFullColumnSetupSane = false; byte InternationalPayHierarchy = Convert.ToByte(lstAppSetUp.Where(p => p.SetupCode == "InternationalPayHierarchy").FirstOrDefault()?.SetupValue);
                string leaveAE = "";
                SpinePayCommon.DAL.AppSetUpDB aPPSetupDB1 = new SpinePayCommon.DAL.AppSetUpDB(mCompanyCode);
                // If the LeaveRoundOff entry is missing or not an integer, TryParse leaves the
                // field at 0. The ROUND calls in the leave increment SQL then round to whole
                // numbers.
                int.TryParse(aPPSetupDB1.GetItem("Leave", "LeaveRoundOff")?.SetupValue, out LeaveRoundOff);
                // The international and UAE versions skip the column setup check completely.
                if (SpinePayFilters.International_version || SpinePayFilters.UAE_Version)
                {
                    isFullColumnSetupSane = true;
                }
                else if (lstColumnSetup != null && lstColumnSetup.Count == 29 && lstColumnSetup.Exists(p => p.AllowDeduct == "H" && p.flg == "A"))
                {
                    // For other versions the setup passes only if the list has exactly 29 columns
                    // and at least one column has AllowDeduct "H" and flg "A". A null list or any
                    // other count falls through to the "settings are missing" message and nothing
                    // is written.
                    isFullColumnSetupSane = true;
                }
                if (isFullColumnSetupSane == true)
                {
                    // Takes the first column setup entry, in list order, whose col_code is one of
                    // the six listed codes, or "" when none match. The value is passed unchanged
                    // to every UpdateNetPaid call.
                    leaveAE = Convert.ToString(lstColumnSetup?.Where(p => p.col_code == "LE"
                            || p.col_code == "LN" || p.col_code == "LP" || p.col_code == "LO" || p.col_code == "LC"
                            || p.col_code == "LSL").FirstOrDefault()?.col_code ?? "");
                    // The leave flags default to 0 when their setup entry is absent. PLIncFlag is
                    // read directly in the PL statement below. The SL, CL, other and L1–L5 flags
                    // go to UpdateLeaveIncrement for their own leave types.
                    PLIncFlag = Convert.ToByte(lstAppSetUp.Where(p => p.SetupCode == SpineConstants.PriviledgeLeave).FirstOrDefault()?.SetupValue);
                    SLIncFlag = Convert.ToByte(lstAppSetUp.Where(p => p.SetupCode == SpineConstants.SickLeave).FirstOrDefault()?.SetupValue);
                    CLIncFlag = Convert.ToByte(lstAppSetUp.Where(p => p.SetupCode == SpineConstants.CasualLeave).FirstOrDefault()?.SetupValue);
                    OLIncFlag = Convert.ToByte(lstAppSetUp.Where(p => p.SetupCode == SpineConstants.OtherLeave).FirstOrDefault()?.SetupValue);
                    L1IncFlag = Convert.ToByte(lstAppSetUp.Where(p => p.SetupCode == SpineConstants.L1Leave).FirstOrDefault()?.SetupValue);
                    L2IncFlag = Convert.ToByte(lstAppSetUp.Where(p => p.SetupCode == SpineConstants.L2Leave).FirstOrDefault()?.SetupValue);
                    L3IncFlag = Convert.ToByte(lstAppSetUp.Where(p => p.SetupCode == SpineConstants.L3Leave).FirstOrDefault()?.SetupValue);
                    L4IncFlag = Convert.ToByte(lstAppSetUp.Where(p => p.SetupCode == SpineConstants.L4Leave).FirstOrDefault()?.SetupValue);
                    L5IncFlag = Convert.ToByte(lstAppSetUp.Where(p => p.SetupCode == SpineConstants.L5Leave).FirstOrDefault()?.SetupValue);
                    // When WeeklyOffFlag is 0, weekly offs plus paid holidays are subtracted from
                    // both the numerator and the denominator of the increment formula. Any other
                    // value subtracts 0 instead.
                    WeeklyOffFlag = Convert.ToByte(lstAppSetUp.Where(p => p.SetupCode == "WeeklyOffInDedLeave").FirstOrDefault()?.SetupValue);
                    RoundNetSalary = Convert.ToByte(lstAppSetUp.Where(p => p.SetupCode == "RoundNetSal").FirstOrDefault()?.SetupValue);
                    // DeductionPriority equal to 1 turns on the priority deduction pass.
                    // DedPriBasedOn "NS" makes that pass test net_sal, and any other value makes
                    // it test NetPaid.
                    DeductionPriority = Convert.ToByte(lstAppSetUp.Where(p => p.SetupCode == "DedPriority").FirstOrDefault()?.SetupValue);
                    DedPriBasedOn = Convert.ToString(lstAppSetUp.Where(p => p.SetupCode == "DedPriBasedOn").FirstOrDefault()?.SetupValue);
                    DedPriBasedOn = Convert.ToString(lstAppSetUp.Where(p => p.SetupCode == "DedPriBasedOn").FirstOrDefault()?.SetupValue);
                    string keepMinPercent = Convert.ToString(lstAppSetUp.Where(p => p.SetupCode == "KeepMinPercentAmtOfNetSal")?.FirstOrDefault()?.SetupValue);
                    // A blank value gives 0, which disables the minimum-percentage top-up. A value
                    // outside the Int16 range or a non-numeric value throws.
                    KeepMinPercentAmtOfNetSal = string.IsNullOrWhiteSpace(keepMinPercent) ? 0 : Convert.ToInt16(keepMinPercent);


                    SalaryStructureDB objSalaryStructureDB = new SalaryStructureDB(SalaryStructure.SalaryPayType.Software, objSpineUserIdentity);
                    // Loads the salary structures for this month and batch. If the list is null,
                    // every later step is skipped, the method returns false and ErrorMsg is left
                    // as it was.
                    List<DraroTro.BO.Salary.SalaryStructure> lst = objSalaryStructureDB.GetList(null, 0, objSalaryMonth.mnth_year, objSalaryMonth.mnth_year, batchId, false, "", 0, "Y");
                    if (lst != null)
                    {
                        DraroTro.DAL.Leave.LeaveMasterDB leaveDB = new DraroTro.DAL.Leave.LeaveMasterDB(mCompanyCode);
                        var dtLeaveMaster = leaveDB.GetList(null, objSpineUserIdentity, "empinfo.emp_code", null, objSalaryMonth.mnth_year, 0, 0, batchId, null, null, true);

                        List<int> lstEmpCode = lst.Select(p => p.objEmployee.emp_code).ToList();
                        // Lists the employee codes that have no row in the leave master table.
                        // Each code is tested with a DataTable.Select filter such as "emp_code =
                        // 102". For example, with codes 101, 102 and 103 and leave rows only for
                        // 101 and 103, the result is [102] and the method takes the error branch.
                        // ToList never returns null, so the count alone decides the branch.
                        List<int> lstEmpCodeLE = lstEmpCode.Where(p => !dtLeaveMaster.Select("emp_code = " + p).Any()).ToList();
                        if (lstEmpCodeLE == null || lstEmpCodeLE.Count == 0)
                        {
                            // An extra filter appended to each leave increment statement. It
                            // limits updates to employees in Atten_Basket that have a LeaveCredit
                            // row of the current leave type starting on or before this month. Its
                            // two placeholders come last, after those of the main statement.
                            StringBuilder sbLeaveCredit = new StringBuilder();
                            sbLeaveCredit.Append(" and a.emp_code in ( Select LeaveCredit.emp_code from LeaveCredit,  Atten_Basket ");
                            sbLeaveCredit.Append(" Where Atten_Basket.emp_code=LeaveCredit.emp_code  and LeaveCredit.start_mnth_year <= ? ");
                            sbLeaveCredit.Append(" and LeaveType = ? ) ");

                            keeptracks.Add("to save PL Increm", false);
                            str.Clear();
                            // Worked example, with PLIncFlag 1 and WeeklyOffFlag 0: day_present 20
                            // plus 2 leave days, minus 4 weekly offs and 1 paid holiday, gives 17.
                            // 17 × (monthly PL 1 + y_priv_leave 0.5) / (tot_day 30 − 5) = 1.02,
                            // which is then rounded to LeaveRoundOff digits. When PLIncFlag is not
                            // 1, only day_present counts towards the numerator.
                            str.Append(" update Atten_Basket set priv_increm = ROUND((day_present  ");
                            if (PLIncFlag == 1)
                            {
                                str.Append(" + a.sk_leave + a.OthLeave + a.cas_leave + a.priv_leave + a.compen_leave_enjoy + a.l1 + a.l2 + a.l3 + a.l4  + a.l5 ");
                            }
                            else { str.Append(" + 0 "); }
                            str.Append(" - (");
                            if (WeeklyOffFlag == 0)
                            {
                                str.Append(" wkly_off + paid_holiday ");
                            }
                            else
                            {
                                str.Append(" 0 ");
                            }
                            str.Append(" )) * ( b.pr");
                            // Takes characters 4 and 5 of mnth_year's decimal text to choose the
                            // monthly PL column. A value whose digits are 123407 reads b.pr07. A
                            // value shorter than six digits makes Substring throw.
                            str.Append(objSalaryMonth.mnth_year.ToString().Substring(4, 2));
                            str.Append(" + b.y_priv_leave ) / (tot_day - (");
                            if (WeeklyOffFlag == 0)
                            {
                                str.Append("wkly_off + paid_holiday");
                            }
                            else
                            {
                                str.Append(" 0 ");
                            }

                            // LeaveRoundOff is written into the SQL text as the number of digits
                            // for ROUND.
                            str.Append(String.Format(" )),{0})  From Atten_Basket a,leave_mast b ,leave_info c, empinfo d ", LeaveRoundOff));
                            // Restricts the update to basket rows tagged with GU_BatchId. The
                            // employee must not have resigned before the month start or joined
                            // after the month end. The employee's grade must have proportional PL
                            // enabled, and the leave_mast year range must cover the month.
                            str.Append(" WHERE a.PFRemarks = ?  ");
                            str.Append(" and a.emp_code = b.emp_code and c.prop_pl = 1 ");
                            str.Append(" AND a.emp_code = d.emp_code ");
                            str.Append(" AND (d.do_resign >= ? and d.do_join <= ?) ");
                            str.Append(" and b.year1 <= ? and b.year2 >= ? and a.gradeid = c.gradeid and (tot_day - (");
                            if (WeeklyOffFlag == 0)
                            {
                                str.Append(" wkly_off + paid_holiday ");
                            }
                            else
                            {
                                str.Append(" 0 ");
                            }
                            // Leaves out rows whose denominator would be zero or negative, so the
                            // division in the SET clause can never divide by zero.
                            str.Append(" )) > 0 ");
                            str.Append(sbLeaveCredit);

                            // These seven parameters follow the placeholder order exactly:
                            // PFRemarks, month start (DTFrom), month end (DTto), year1, year2,
                            // then the two sbLeaveCredit values. Despite its name, @do_resign
                            // carries DTFrom, compared with d.do_resign >=.
                            mCmd1.Parameters.Clear();
                            mCmd1.Parameters.Add("@PFRemarks", OleDbType.VarChar).Value = GU_BatchId;
                            mCmd1.Parameters.Add("@do_resign", OleDbType.Date).Value = objSalaryMonth.DTFrom;
                            mCmd1.Parameters.Add("@do_join", OleDbType.Date).Value = objSalaryMonth.DTto;
                            mCmd1.Parameters.Add("@year1", OleDbType.Integer).Value = objSalaryMonth.mnth_year;
                            mCmd1.Parameters.Add("@year2", OleDbType.Integer).Value = objSalaryMonth.mnth_year;
                            mCmd1.Parameters.Add("@start_mnth_year", OleDbType.Integer).Value = objSalaryMonth.mnth_year;
                            mCmd1.Parameters.Add("@LeaveType", OleDbType.VarChar).Value = "PL";
                            // This statement and the other leave increment updates run through
                            // ExecNonQuery before BeginTrans is called, outside the ExecTrans
                            // calls made later.
                            objDB.ExecNonQuery(str.ToString(), mCmd1.Parameters);
                            keeptracks["to save PL Increm"] = true;

                            keeptracks.Add("to save SL Increm", false);
                            str.Clear();
                            // Builds the matching statement for another leave type from its target
                            // column, flag, yearly column and grade switch. The reused parameter
                            // list only works if UpdateLeaveIncrement produces the same
                            // placeholder order as the PL statement.
                            str.Append(UpdateLeaveIncrement("sk_increm", SLIncFlag, "b.y_sk_leave", "c.prop_sl"));
                            str.Append(sbLeaveCredit);

                            // Only the final LeaveType value changes, so that the LeaveCredit
                            // filter matches the leave type being updated.
                            mCmd1.Parameters["@LeaveType"].Value = "SL";
                            objDB.ExecNonQuery(str.ToString(), mCmd1.Parameters);
                            keeptracks["to save SL Increm"] = true;

                            keeptracks.Add("to save CL Increm", false);
                            str.Clear();
                            str.Append(UpdateLeaveIncrement("cas_increm", CLIncFlag, "b.y_cas_leave", "c.prop_cl"));
                            str.Append(sbLeaveCredit);

                            mCmd1.Parameters["@LeaveType"].Value = "CL";
                            objDB.ExecNonQuery(str.ToString(), mCmd1.Parameters);
                            keeptracks["to save CL Increm"] = true;

                            keeptracks.Add("to save Oth. Increm", false);
                            str.Clear();
                            str.Append(UpdateLeaveIncrement("OthIncrement", OLIncFlag, "b.y_oth_leave", "c.prop_oth"));
                            str.Append(sbLeaveCredit);

                            mCmd1.Parameters["@LeaveType"].Value = "OL";
                            objDB.ExecNonQuery(str.ToString(), mCmd1.Parameters);
                            keeptracks["to save Oth. Increm"] = true;

                            keeptracks.Add("to save CO Increm", false);
                            str.Clear();
                            str.Append(UpdateLeaveIncrement("compen_increm", COIncFlag, "b.y_compen_leave", "c.prop_co"));
                            str.Append(sbLeaveCredit);

                            mCmd1.Parameters["@LeaveType"].Value = "CO";
                            objDB.ExecNonQuery(str.ToString(), mCmd1.Parameters);
                            keeptracks["to save CO Increm"] = true;

                            keeptracks.Add("to save L1 Increm", false);
                            str.Clear();
                            str.Append(UpdateLeaveIncrement("L1_increm", L1IncFlag, "b.y_L1_leave", "c.prop_L1"));
                            str.Append(sbLeaveCredit);

                            mCmd1.Parameters["@LeaveType"].Value = "L1";
                            objDB.ExecNonQuery(str.ToString(), mCmd1.Parameters);
                            keeptracks["to save L1 Increm"] = true;

                            keeptracks.Add("to save L2 Increm", false);
                            str.Clear();
                            str.Append(UpdateLeaveIncrement("L2_increm", L2IncFlag, "b.y_L2_leave", "c.prop_L2"));
                            str.Append(sbLeaveCredit);

                            mCmd1.Parameters["@LeaveType"].Value = "L2";
                            objDB.ExecNonQuery(str.ToString(), mCmd1.Parameters);
                            keeptracks["to save L2 Increm"] = true;

                            keeptracks.Add("to save L3 Increm", false);
                            str.Clear();
                            str.Append(UpdateLeaveIncrement("L3_increm", L3IncFlag, "b.y_L3_leave", "c.prop_L3"));
                            str.Append(sbLeaveCredit);

                            mCmd1.Parameters["@LeaveType"].Value = "L3";
                            objDB.ExecNonQuery(str.ToString(), mCmd1.Parameters);
                            keeptracks["to save L3 Increm"] = true;

                            keeptracks.Add("to save L4 Increm", false);
                            str.Clear();
                            str.Append(UpdateLeaveIncrement("L4_increm", L4IncFlag, "b.y_L4_leave", "c.prop_L4"));
                            str.Append(sbLeaveCredit);

                            mCmd1.Parameters["@LeaveType"].Value = "L4";
                            objDB.ExecNonQuery(str.ToString(), mCmd1.Parameters);
                            keeptracks["to save L4 Increm"] = true;

                            keeptracks.Add("to save L5 Increm", false);
                            str.Clear();
                            str.Append(UpdateLeaveIncrement("L5_increm", L5IncFlag, "b.y_L5_leave", "c.prop_L5"));
                            str.Append(sbLeaveCredit);

                            mCmd1.Parameters["@LeaveType"].Value = "L5";
                            objDB.ExecNonQuery(str.ToString(), mCmd1.Parameters);
                            keeptracks["to save L5 Increm"] = true;





                            // From here on, every write made through objDB is part of one
                            // transaction. Each failure path calls RollbackTrans before returning,
                            // and only the path that reaches CommitTrans keeps the changes.
                            objDB.BeginTrans();
                            str.Clear();
                            // Deletes this month's and batch's atten rows for the employees about
                            // to be copied from the basket, so the insert below does not add
                            // second rows for them. The four parameters fill the four placeholders
                            // in order.
                            str.Append(" delete from atten where atten.emp_code in ");
                            str.Append(" (Select emp_code from Atten_Basket where RedProc = 1 and mnth_year = ? and batchid = ? ) ");
                            str.Append(" and atten.mnth_year = ? and batchid = ? ");
                            mCmd1.Parameters.Clear();
                            mCmd1.Parameters.Add("@mnth_year1", OleDbType.Integer).Value = objSalaryMonth.mnth_year;
                            mCmd1.Parameters.Add("@batchid1", OleDbType.Integer).Value = batchId;
                            mCmd1.Parameters.Add("@mnth_year2", OleDbType.Integer).Value = objSalaryMonth.mnth_year;
                            mCmd1.Parameters.Add("@batchid2", OleDbType.Integer).Value = batchId;
                            objDB.ExecTrans(str.ToString(), mCmd1.Parameters);

                            keeptracks.Add("to save salary slip", false);
                            str.Clear();
                            // The same column list is used both as the INSERT target list and as
                            // the SELECT list, so source and target columns line up position by
                            // position. A column added to one side is added to both.
                            str1 = new StringBuilder();
                            str1.Append(" emp_code, month_daily, ");
                            // The three lists generated by GetColForSql with prefixes "a", "d" and
                            // "v" are joined by commas. Each must produce at least one column, or
                            // the result contains an empty entry between two commas.
                            str1.Append(SalaryStructureDB.GetColForSql("a", "", false, "", "", false, 1, "", false, false));
                            str1.Append(",");
                            str1.Append(SalaryStructureDB.GetColForSql("d", "", false, "", "", false, 1, "", false, false));
                            str1.Append(",");
                            str1.Append(SalaryStructureDB.GetColForSql("v", "", false, "", "", false, 1, "", false, false));
                            str1.Append(",");
                            str1.Append(" hr_rate, basic, net_sal, year, mnth, wkly_off, tot_day, day_present, gr_code, ");
                            str1.Append(" sk_leave, priv_leave, cas_leave, compen_leave_enjoy, ot_hours, ot_amount, ");
                            str1.Append(" compen_leave_accrued, new_basic, mnth_year, leave_wo_pay, paid_holiday, ");
                            str1.Append(" prev_mnth_adj, amt_bf, amt_cf, day_absent, shift_1, shift_2, shift_3, plench,");
                            str1.Append(" sk_increm, cas_increm, priv_increm, compen_increm, OthLeave, OthIncrement, ");
                            str1.Append(" NetPaid, dd_no, br_code, dept, divisionId, Mode_Pay, SlipType, Freeze, PaidIn, ");
                            str1.Append(" SlipSrNo, TDSIdNo, DDDate, hraexempt, rpe, PFRemarks, clench, skench, otench, coench, BkStatId, ");
                            str1.Append(" dd_com, day_paid, not_hours, ProcessType, UnitID, CategoryID, GroupID, WebFlag,");
                            str1.Append(" Batchid, ConvRate, desigid, ESICChallanId, PTChallanId, PFChallanId, L1, L1_increm, ");
                            str1.Append(" L1_ench, L2, L2_increm, L2_ench, L3, L3_increm, L3_ench, L4, L4_increm, L4_ench,");
                            str1.Append(" L5, L5_increm, L5_ench, CurrencyId, P_Count, RedProc, AdjustIn, SupSubType, SupType,");
                            str1.Append(" Narration, ticket_no, GradeId, BranchId, DeptId, mda_point, plb_point, cri_point ");
                            str.Append(" INSERT INTO atten (");
                            str.Append(str1);
                            str.Append(" )");
                            str.Append(" Select ");
                            str.Append(str1);
                            // The copy selects basket rows by RedProc = 1 and batchId only, while
                            // the delete above also filters on mnth_year.
                            str.Append(" from atten_basket where RedProc = 1 and Atten_Basket.batchId = ? ");
                            mCmd1.Parameters.Clear();
                            mCmd1.Parameters.Add("@batchId", OleDbType.Integer).Value = batchId;
                            i = objDB.ExecTrans(str.ToString(), mCmd1.Parameters);
                            // Zero rows copied counts as failure. At this point every earlier
                            // label is already true, so the message reads "Failed to save salary
                            // slip for all employees.".
                            if (i <= 0)
                            {
                                objDB.RollbackTrans(true);
                                string key = keeptracks.FirstOrDefault(c1 => c1.Value == false).Key;
                                ErrorMsg = "Failed " + key + " for all employees.";
                                return false;
                            }
                            keeptracks["to save salary slip"] = true;

                            // The statutory restriction runs only outside the international and
                            // UAE versions, and only when InternationalPayHierarchy is 0.
                            if (!SpinePayFilters.International_version && !SpinePayFilters.UAE_Version && InternationalPayHierarchy == 0)
                            {
                                keeptracks.Add("in restricting Statutory", false);
                                // objDB is passed in so the restriction's writes join the open
                                // transaction. A result of 0 or less rolls everything back.
                                i = RestrictStatutoryPF(lstColumnSetup, lstAppSetUp, batchId, objSalaryMonth.mnth_year, objSalaryMonth.mnth_year, 0, objDB);
                                if (i <= 0)
                                {
                                    string key = keeptracks.FirstOrDefault(c1 => c1.Value == false).Key;
                                    ErrorMsg = "Failed " + key + " for all employees.";
                                    objDB.RollbackTrans(true);
                                    return false;
                                }
                                keeptracks["in restricting Statutory"] = true;
                            }


                            keeptracks.Add("in rounding off net salary", false);
                            // Only a negative return counts as failure here; zero is accepted.
                            if (UpdateNetSalary(objSalaryMonth.mnth_year, 0, RoundNetSalary, objDB, "ATTEN", "", batchId) < 0)
                            {
                                string key = keeptracks.FirstOrDefault(c1 => c1.Value == false).Key;
                                ErrorMsg = "Failed " + key + " for all employees.";
                                objDB.RollbackTrans(true);
                                return false;
                            }
                            keeptracks["in rounding off net salary"] = true;

                            dt = null;
                            keeptracks.Add("in rounding off net paid", false);
                            str.Clear();
                            // Net paid is recalculated once per distinct grade found in this
                            // month's and batch's atten rows. The first negative result rolls back
                            // the whole transaction.
                            str.Append(" SELECT distinct gradeid from atten where mnth_year = ? AND batchId = ? ");
                            mCmd1.Parameters.Clear();
                            mCmd1.Parameters.Add("@mnth_year", OleDbType.Integer).Value = objSalaryMonth.mnth_year;
                            mCmd1.Parameters.Add("@batchId", OleDbType.Integer).Value = batchId;
                            dt = objDB.TransDataSet(str.ToString(), mCmd1.Parameters).Tables[0];
                            foreach (DataRow dr in dt.Rows)
                            {
                                if (UpdateNetPaid(objSalaryMonth.mnth_year, 0, Convert.ToInt32(dr["gradeid"]), RoundNetSalary, objDB, "ATTEN", "", batchId, leaveAE) < 0)
                                {
                                    string key = keeptracks.FirstOrDefault(c1 => c1.Value == false).Key;
                                    ErrorMsg = "Failed " + key + " for all employees.";
                                    objDB.RollbackTrans(true);
                                    return false;
                                }
                            }
                            keeptracks["in rounding off net paid"] = true;

                            keeptracks.Add("in updating supplementary", false);
                            dt = null;
                            str.Clear();
                            // Collects the basket employees tagged with GU_BatchId. Their SUPLIMEN
                            // rows paid in this month are marked Processed = 'Y', and the update
                            // counts are not checked.
                            str.Append(" SELECT emp_code  from Atten_Basket WHERE PFRemarks = ?  ");
                            mCmd1.Parameters.Clear();
                            mCmd1.Parameters.Add("@PFRemarks", OleDbType.VarChar).Value = GU_BatchId;
                            dt = objDB.TransDataSet(str.ToString(), mCmd1.Parameters).Tables[0];
                            foreach (DataRow dr in dt.Rows)
                            {
                                str.Clear();
                                str.Append(" UPDATE SUPLIMEN SET Processed = 'Y' where PaidIn = ? and emp_code = ? ");
                                mCmd1.Parameters.Clear();
                                mCmd1.Parameters.Add("@PaidIn", OleDbType.Integer).Value = objSalaryMonth.mnth_year;
                                // Conversion.Val reads the leading number of the text form of
                                // emp_code, so a null value becomes "" and then 0.
                                mCmd1.Parameters.Add("@emp_code", OleDbType.Integer).Value = Convert.ToInt32(Conversion.Val(dr["emp_code"] + ""));
                                objDB.ExecTrans(str.ToString(), mCmd1.Parameters);
                            }
                            keeptracks["in updating supplementary"] = true;

                            BatchMastDB batchMastDB = new BatchMastDB(mCompanyCode, objSpineUserIdentity);
                            DraroTro.BO.Salary.BatchMast objBatchMast = batchMastDB.GetItem(batchId, 0);
                            // With exactly four progress rows, the loan and priority deduction
                            // steps run and stages 1–4 are updated. With more than four, only the
                            // newest stage above 4 is updated. With fewer than four, neither
                            // branch runs and the final check reads i from an earlier step.
                            if (objBatchMast.lstSalaryProgress.Count == 4)
                            {
                                aPPSetupDB1 = new SpinePayCommon.DAL.AppSetUpDB(mCompanyCode);
                                // Convert.ToInt32 of a missing DontDeductInterest value gives 0.
                                // With 0, initial and closure/further loan entries skip the loan
                                // master update but are still saved as transactions.
                                SpinePayCommon.BO.AppSetUp objAppSetUp = aPPSetupDB1.GetItem("Loan", "DontDeductInterest");

                                keeptracks.Add("in updating Loan balance", false);
                                DraroTro.DAL.Loan.LoanMasterDB objLoanMasterDB = new DraroTro.DAL.Loan.LoanMasterDB(mCompanyCode, objSpineUserIdentity);
                                DraroTro.DAL.Loan.LoanProcessDB objLoanProcessDB = new DraroTro.DAL.Loan.LoanProcessDB(mCompanyCode, objSpineUserIdentity);
                                DraroTro.DAL.Loan.LoanTransactionDB objLoanTransactionDB = new DraroTro.DAL.Loan.LoanTransactionDB(mCompanyCode, objSpineUserIdentity);
                                // A null basket list skips all loan posting, yet the step is still
                                // marked finished. It also leaves the loan part of the priority
                                // deduction pass with nothing to match.
                                List<DraroTro.BO.Loan.LoanTransaction> lstLoanBasket = objLoanProcessDB.GetLoanBasketList(objStandardFilters, objSalaryMonth.mnth_year, 1, batchId, "N");
                                if (lstLoanBasket != null)
                                {
                                    var distinctLoanNos = lstLoanBasket.Select(c => c.Loan_No).Distinct().ToList();

                                    str.Clear();
                                    // Totals, per loan and employee, the EmpRequest amounts and
                                    // interest for this month that are not yet processed. A
                                    // Processed value of 'N', empty or NULL all count as
                                    // unprocessed.
                                    str.Append(" select SUM(Amount) Amount, SUM(IntAmt) IntAmt, EmpRequest.loan_no, EmpRequest.emp_code ");
                                    str.Append(" from EmpRequest ");
                                    str.Append(" where mnth_year = ? AND (Processed = 'N' OR Processed = '' OR Processed IS NULL) ");
                                    str.Append(" GROUP BY EmpRequest.Loan_no, EmpRequest.emp_code ");
                                    mCmd1.Parameters.Clear();
                                    mCmd1.Parameters.Add("@mnth_year", OleDbType.Integer).Value = objSalaryMonth.mnth_year;
                                    DataTable dtLoanRequest = objDB.TransDataSet(str.ToString(), mCmd1.Parameters).Tables[0];

                                    foreach (var loan in distinctLoanNos)
                                    {
                                        DateTime orderDateTime = new DateTime();
                                        // Sorts each loan's basket entries by their position in C,
                                        // S, I. Entries I, S, C are therefore processed as C, S,
                                        // I. An entry type not in the list gets IndexOf −1 and
                                        // sorts first, and entries of equal rank keep their basket
                                        // order.
                                        List<string> insertOrder = new List<string> { "C", "S", "I" };
                                        List<DraroTro.BO.Loan.LoanTransaction> lstLoanTransTemp = null;
                                        lstLoanTransTemp = lstLoanBasket?.Where(c => c.Loan_No == loan)?.OrderBy(c => insertOrder.IndexOf(c.EntryType)).ToList();
                                        // lt1 is the type passed to UpdateLoanMast: InitialLoan
                                        // for an initial loan entry, Interest for every other
                                        // entry.
                                        string lt1 = DraroTro.BO.Loan.EntryType.Interest.GetStringValue();
                                        foreach (DraroTro.BO.Loan.LoanTransaction objLoanTrans in lstLoanTransTemp)
                                        {
                                            // After the loop, orderDateTime holds the date of the
                                            // last entry processed for this loan. The adjustment
                                            // entry below reuses it as its date.
                                            orderDateTime = objLoanTrans.Dt;
                                            if (objLoanTrans.EntryType == DraroTro.BO.Loan.EntryType.InitialLoan.GetStringValue())
                                            {
                                                lt1 = DraroTro.BO.Loan.EntryType.InitialLoan.GetStringValue();
                                            }
                                            else
                                            {
                                                lt1 = DraroTro.BO.Loan.EntryType.Interest.GetStringValue();
                                            }
                                            // The first two branches apply initial and
                                            // closure/further loan amounts to the loan master only
                                            // when DontDeductInterest is non-zero. The third
                                            // branch applies every other entry type
                                            // unconditionally.
                                            if (objLoanTrans.EntryType == DraroTro.BO.Loan.EntryType.InitialLoan.GetStringValue() && Convert.ToInt32(objAppSetUp?.SetupValue) != 0)
                                            {
                                                // The employee is taken from the first basket row of
                                                // this loan, so all entries of a loan are posted
                                                // against one employee code.
                                                i = objLoanMasterDB.UpdateLoanMast(loan, lstLoanBasket.Where(c => c.Loan_No == loan).First().objEmployee.emp_code, objLoanTrans.Amt, "A", lt1, objDB);
                                            }
                                            else if (objLoanTrans.EntryType == DraroTro.BO.Loan.EntryType.ClosureOrFurtherLoan.GetStringValue() && Convert.ToInt32(objAppSetUp?.SetupValue) != 0)
                                            {
                                                i = objLoanMasterDB.UpdateLoanMast(loan, lstLoanBasket.Where(c => c.Loan_No == loan).First().objEmployee.emp_code, objLoanTrans.Amt, "A", lt1, objDB);
                                            }
                                            else if (objLoanTrans.EntryType != DraroTro.BO.Loan.EntryType.InitialLoan.GetStringValue() && objLoanTrans.EntryType != DraroTro.BO.Loan.EntryType.ClosureOrFurtherLoan.GetStringValue())
                                            {
                                                i = objLoanMasterDB.UpdateLoanMast(loan, lstLoanBasket.Where(c => c.Loan_No == loan).First().objEmployee.emp_code, objLoanTrans.Amt, "A", lt1, objDB);
                                            }
                                            if (i < 0)
                                            {
                                                string key = keeptracks.FirstOrDefault(c1 => c1.Value == false).Key;
                                                ErrorMsg = string.Format("Failed {0} for all employees. Updating Loan Master amount, Check Loan no : {1}", key, loan);
                                                objDB.RollbackTrans(true);
                                                return false;
                                            }


                                            objLoanTrans.SrNo = 0;
                                            // Every basket entry is saved as a loan transaction
                                            // with SrNo 0, whichever loan master branch ran.
                                            i = objLoanTransactionDB.SaveTrans(objLoanTrans, objDB, true);
                                            if (i < 0)
                                            {
                                                string key = keeptracks.FirstOrDefault(c1 => c1.Value == false).Key;
                                                ErrorMsg = string.Format("Failed {0} for all employees. Updating Loan Transaction, Check Loan no : {1}", key, objLoanTrans.Loan_No);
                                                objDB.RollbackTrans(true);
                                                return false;
                                            }
                                            else
                                            {
                                                str.Clear();
                                                // After a successful save, the basket rows for this
                                                // month, loan and entry type get SubType 'Y'.
                                                str.Append(" UPDATE LoanBasket SET SubType = 'Y' where loan_mnth_year = ? and loan_no = ? and EntryType = ? ");
                                                mCmd1.Parameters.Clear();
                                                mCmd1.Parameters.Add("@mnth_year", OleDbType.Integer).Value = objSalaryMonth.mnth_year;
                                                mCmd1.Parameters.Add("@loan_no", OleDbType.Integer).Value = loan;
                                                mCmd1.Parameters.Add("@EntryType", OleDbType.VarChar).Value = objLoanTrans.EntryType;
                                                objDB.ExecTrans(str.ToString(), mCmd1.Parameters);
                                            }
                                        }


                                        // The count check comes first because CopyToDataTable
                                        // throws on an empty sequence. Only loans that appear in
                                        // the basket are checked for requests.
                                        if (dtLoanRequest.AsEnumerable()?.Where(x => x.Field<Int32>("loan_no") == loan)?.Count() > 0)
                                        {
                                            DataTable dtAdjustmentPrep = dtLoanRequest.AsEnumerable()?.Where(x => x.Field<Int32>("loan_no") == loan)?.CopyToDataTable();
                                            if (dtAdjustmentPrep != null)
                                            {
                                                DraroTro.BO.Loan.LoanTransaction objLoanTrans = new DraroTro.BO.Loan.LoanTransaction();
                                                objLoanTrans.SrNo = 0;
                                                objLoanTrans.Dt = orderDateTime;
                                                objLoanTrans.subtype = "";
                                                objLoanTrans.Loan_No = loan;
                                                objLoanTrans.loan_mnth_year = objSalaryMonth.mnth_year;
                                                objLoanTrans.Narration = "Adjustment";
                                                // Amount and interest are summed across all employee
                                                // groups of this loan to build one SalaryAdjustment
                                                // transaction. For example, two groups with 500 and
                                                // 300 give Amt 800.
                                                objLoanTrans.Amt = dtAdjustmentPrep.AsEnumerable().Sum(x => Convert.ToDouble(x["Amount"]));
                                                objLoanTrans.SalInt = dtAdjustmentPrep.AsEnumerable().Sum(x => Convert.ToDouble(x["IntAmt"]));
                                                objLoanTrans.EntryType = DraroTro.BO.Loan.EntryType.SalaryAdjustment.GetStringValue();

                                                // The adjustment amount is posted to the loan master
                                                // with the Interest type, for the same employee as
                                                // the basket entries.
                                                i = objLoanMasterDB.UpdateLoanMast(loan, lstLoanBasket.Where(c => c.Loan_No == loan).First().objEmployee.emp_code, objLoanTrans.Amt, "A", DraroTro.BO.Loan.EntryType.Interest.GetStringValue(), objDB);
                                                if (i < 0)
                                                {
                                                    string key = keeptracks.FirstOrDefault(c1 => c1.Value == false).Key;
                                                    ErrorMsg = string.Format("Failed {0} for all employees. Updating Loan Adjustmeny amount, Check Loan no : {1}", key, loan);
                                                    objDB.RollbackTrans(true);
                                                    return false;
                                                }

                                                i = objLoanTransactionDB.SaveTrans(objLoanTrans, objDB, true);
                                                if (i < 0)
                                                {
                                                    string key = keeptracks.FirstOrDefault(c1 => c1.Value == false).Key;
                                                    ErrorMsg = string.Format("Failed {0} for all employees. Updating Loan Transaction amount, Adjustment, Check Loan no : {1}", key, loan);
                                                    objDB.RollbackTrans(true);
                                                    return false;
                                                }

                                                str.Clear();
                                                // Marks all of this month's EmpRequest rows for the
                                                // loan as processed, so a second run does not apply
                                                // the same adjustment again.
                                                str.Append(" UPDATE EmpRequest SET Processed = 'Y' where mnth_year = ? and loan_no = ? ");
                                                mCmd1.Parameters.Clear();
                                                mCmd1.Parameters.Add("@mnth_year", OleDbType.Integer).Value = objSalaryMonth.mnth_year;
                                                mCmd1.Parameters.Add("@loan_no", OleDbType.Integer).Value = loan;
                                                objDB.ExecTrans(str.ToString(), mCmd1.Parameters);
                                            }
                                        }
                                    }
                                }
                                keeptracks["in updating Loan balance"] = true;

                                if (DeductionPriority == 1)
                                {
                                    List<string> dedCols = null;
                                    List<string> existingDedCols = null;

                                    keeptracks.Add("in updating priority deduction", false);
                                    str.Clear();
                                    // Collects the deduction columns with a priority between 1 and
                                    // 999 for the grades present in this batch's atten rows, in
                                    // ascending priority. The LIKE '%d%' pattern selects columns
                                    // by their code.
                                    str.Append(" select distinct col_code,dedPriOrder,col_mast.gradeid ");
                                    str.Append(" from col_mast ");
                                    str.Append(" inner join atten on col_mast.gradeid=atten.gradeid ");
                                    str.Append(" where batchid = ? and col_code like '%d%' ");
                                    str.Append(" and dedPriOrder > 0 and dedPriOrder < 1000 ");
                                    str.Append(" order by dedPriOrder ");
                                    mCmd1.CommandText = str.ToString();
                                    mCmd1.Parameters.Clear();
                                    mCmd1.Parameters.Add("@batch_id", OleDbType.Integer).Value = batchId;

                                    DataTable dtDedPri = objDB.TransDataSet(mCmd1.CommandText, mCmd1.Parameters).Tables[0];
                                    // Only decides whether any priority column exists at all. The
                                    // same variable is reused per employee below to hold the
                                    // columns actually changed.
                                    existingDedCols = dtDedPri?.DefaultView.ToTable(true, "col_code")?.AsEnumerable().Select(p => p.Field<string>("col_code"))?.ToList();
                                    if (existingDedCols != null && existingDedCols.Count > 0)
                                    {
                                        str.Clear();
                                        str.Append(" select emp_code,net_sal,NetPaid,gradeid, ");
                                        str.Append(CsharpHelper.ConvertToCommaSeperatedString(existingDedCols));
                                        // Each comma in the generated column list becomes a plus
                                        // sign. totalAllow is therefore new_basic plus the sum of
                                        // those columns, and it feeds the minimum-percentage
                                        // top-up.
                                        str.Append(" , new_basic + " + SalaryStructureDB.GetColForSql("a", "", false, "", "", false, 1, "", false, false).Replace(",", "+") + " as totalAllow ");
                                        str.Append(" from atten ");
                                        str.Append(" where batchid = ? ");
                                        // Only employees whose chosen net figure is negative are
                                        // loaded, so the pass leaves everyone else unchanged.
                                        if (DedPriBasedOn == "NS")
                                        {
                                            str.Append(" and net_sal < 0 ");
                                        }
                                        else
                                        {
                                            str.Append(" and NetPaid < 0 ");
                                        }
                                        mCmd1.CommandText = str.ToString();
                                        mCmd1.Parameters.Clear();
                                        mCmd1.Parameters.Add("@batchid", OleDbType.Integer).Value = batchId;
                                        DataTable dt1 = objDB.TransDataSet(mCmd1.CommandText, mCmd1.Parameters).Tables[0];

                                        Dictionary<string, object> mdlEmpSal = null;
                                        Dictionary<string, object> mdlLoanColCodeDedAmt = null;

                                        // Code to adjust negative generated salary
                                        if (dt1 != null && dt1.Rows.Count > 0)
                                        {
                                            double netSalPaid = 0;
                                            double netDedAmt = 0;
                                            for (int i1 = 0; i1 < dt1.Rows.Count; i1++)
                                            {
                                                dedCols = new List<string>();
                                                existingDedCols = new List<string>();
                                                mdlEmpSal = new Dictionary<string, object>();
                                                mdlLoanColCodeDedAmt = new Dictionary<string, object>();


                                                int emp_code = Convert.ToInt32(dt1.Rows[i1]["emp_code"]);
                                                // Keeps the grade's columns in dedPriOrder order,
                                                // because Where preserves the sorted order of
                                                // dtDedPri. Lower priority numbers are reduced
                                                // first.
                                                dedCols = dtDedPri?.AsEnumerable().Where(c => Convert.ToInt32(c["gradeid"]) == Convert.ToInt32(dt1.Rows[i1]["gradeid"]))
                                                                                ?.Select(x => x.Field<string>("col_code"))?.ToList();

                                                if (DedPriBasedOn == "NS")
                                                {
                                                    // The negative net figure becomes a positive
                                                    // shortfall to recover from deductions; for example,
                                                    // −300 becomes 300.
                                                    netSalPaid = Convert.ToDouble(Math.Abs(Convert.ToDecimal(dt1.Rows[i1]["net_sal"])));
                                                }
                                                else
                                                {
                                                    netSalPaid = Convert.ToDouble(Math.Abs(Convert.ToDecimal(dt1.Rows[i1]["NetPaid"])));
                                                }
                                                if (KeepMinPercentAmtOfNetSal > 0)
                                                {
                                                    double perc = KeepMinPercentAmtOfNetSal;
                                                    double allow = Convert.ToDouble(Convert.ToDecimal(dt1.Rows[i1]["totalAllow"]));
                                                    // Adds the rounded percentage of totalAllow to the
                                                    // shortfall. With a shortfall of 300, 10 percent and
                                                    // a totalAllow of 2000, the target becomes 300 + 200
                                                    // = 500.
                                                    netSalPaid = netSalPaid + Math.Round(((allow * perc) / 100), 0);
                                                }
                                                double dedAmt = 0;
                                                // Worked example, target 500 with deductions 400,
                                                // 250 and 100 by priority. The first loses 400 and
                                                // keeps a balance of 0, leaving 100 to recover. The
                                                // second loses 100 and keeps a balance of 150, the
                                                // target reaches 0 and the loop stops. mdlEmpSal
                                                // then holds the balances {0, 150} and
                                                // mdlLoanColCodeDedAmt holds the reductions {400,
                                                // 100}.
                                                for (int j = 0; j < dedCols.Count; j++)
                                                {
                                                    // Zero or negative deduction values are skipped and
                                                    // do not enter either dictionary.
                                                    netDedAmt = Convert.ToDouble(dt1.Rows[i1][dedCols[j]]);
                                                    if (netDedAmt > 0)
                                                    {
                                                        dedAmt = Math.Min(netDedAmt, netSalPaid);
                                                        netSalPaid -= dedAmt;

                                                        double balAmt = netDedAmt - dedAmt;
                                                        mdlEmpSal.Add(dedCols[j], balAmt);
                                                        existingDedCols.Add(dedCols[j]);
                                                        mdlLoanColCodeDedAmt.Add(dedCols[j], dedAmt);
                                                    }
                                                    if (netSalPaid == 0)
                                                    {
                                                        break;
                                                    }
                                                }
                                                // Only employees with at least one reduced column
                                                // are written. The new balance of each touched
                                                // column goes to SaveTrans for this employee, month
                                                // and batch inside the transaction.
                                                if (mdlEmpSal.Count > 0)
                                                {
                                                    objSalaryStructureDB = new SalaryStructureDB(SalaryStructure.SalaryPayType.ATTEN, objSpineUserIdentity);
                                                    i = objSalaryStructureDB.SaveTrans(mdlEmpSal, objSalaryMonth.mnth_year, emp_code, objDB, "", batchId, 0);

                                                    #region set Loan balance as per priority deduction

                                                    if (lstLoanBasket != null && lstLoanBasket?.Count > 0)
                                                    {
                                                        List<DraroTro.BO.Loan.LoanTransaction> lstLoanTransTemp = lstLoanBasket?.Where(ltb => ltb.objEmployee.emp_code == emp_code).ToList();

                                                        if (lstLoanTransTemp != null && lstLoanTransTemp?.Count() > 0)
                                                        {

                                                            foreach (var lt in lstLoanTransTemp)
                                                            {
                                                                // The first anonymous object fixes the anonymous
                                                                // type with a string member colCode. Both branches
                                                                // of the conditional below then create that same
                                                                // type and can be assigned to the variable.
                                                                var loanColCode = new
                                                                {
                                                                    colCode = ""
                                                                };
                                                                // An "S" entry is matched against the loan's
                                                                // principal column code; every other entry type is
                                                                // matched against its interest column code.
                                                                loanColCode = lt?.EntryType == "S" ? new { colCode = lt?.objLoanMaster?.loan_code } : new { colCode = lt?.objLoanMaster?.IntCode };
                                                                if (lt?.objLoanMaster != null && !string.IsNullOrEmpty(loanColCode?.colCode))
                                                                {
                                                                    // The code is compared case-insensitively against
                                                                    // the reduced columns. Only a loan whose column was
                                                                    // actually reduced has its transaction changed, by
                                                                    // the amount removed from that column.
                                                                    if (mdlLoanColCodeDedAmt.Where(x1 => x1.Key?.ToUpper() == loanColCode.colCode?.ToUpper())?.Count() > 0)
                                                                    {
                                                                        double updAmt = Convert.ToDouble(mdlLoanColCodeDedAmt[loanColCode.colCode]);
                                                                        bool upd = UpdateLoanTransAsPerPriorityDeduction(lt.loan_mnth_year, lt.Loan_No, updAmt, lt.EntryType);
                                                                        if (!upd)
                                                                        {
                                                                            string key = keeptracks.FirstOrDefault(c1 => c1.Value == false).Key;
                                                                            ErrorMsg = string.Format("Failed {0} for all employees. Updating Employee Loan amount, Check Loan no : {1}", key, lt.Loan_No);
                                                                            objDB.RollbackTrans(true);
                                                                            return false;
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                    #endregion

                                                    // SaveTrans must report at least 1. Anything lower
                                                    // ends the run with a rollback.
                                                    if (i >= 1)
                                                    {
                                                        str.Clear();
                                                        mCmd1.Parameters.Clear();
                                                        str.Append(" insert into atten_priority ");
                                                        str.Append("(emp_code, year, mnth, mnth_year, ");
                                                        // The column names come from existingDedCols, and
                                                        // the values come from mdlLoanColCodeDedAmt. Both
                                                        // were filled in the same iterations in the same
                                                        // order, so each ? lines up with its column after
                                                        // the four leading emp_code, year, mnth and
                                                        // mnth_year values.
                                                        str.Append(CsharpHelper.ConvertToCommaSeperatedString(existingDedCols));
                                                        str.Append(") values ");
                                                        str.Append("( ?, ?, ?, ? ");
                                                        mCmd1.Parameters.Add("@emp_code", OleDbType.Integer).Value = emp_code;
                                                        mCmd1.Parameters.Add("@year", OleDbType.Integer).Value = objSalaryMonth.year;
                                                        mCmd1.Parameters.Add("@mnth", OleDbType.Integer).Value = objSalaryMonth.mnth;
                                                        mCmd1.Parameters.Add("@mnth_year", OleDbType.Integer).Value = objSalaryMonth.mnth_year;
                                                        foreach (var d in mdlLoanColCodeDedAmt)
                                                        {
                                                            str.Append(", ? ");
                                                            mCmd1.Parameters.Add("@" + d.Key, OleDbType.Double).Value = d.Value;
                                                        }
                                                        str.Append(")");
                                                        mCmd1.CommandText = str.ToString();
                                                        i = objDB.ExecTrans(mCmd1.CommandText, mCmd1.Parameters);
                                                        if (i < 0)
                                                        {
                                                            string key = keeptracks.FirstOrDefault(c1 => c1.Value == false).Key;
                                                            ErrorMsg = "Failed " + key + " for all employees.";
                                                            objDB.RollbackTrans(true);
                                                            return false;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        string key = keeptracks.FirstOrDefault(c1 => c1.Value == false).Key;
                                                        ErrorMsg = "Failed " + key + " for all employees.";
                                                        objDB.RollbackTrans(true);
                                                        return false;
                                                    }
                                                }
                                            }
                                            // The earlier labels are set back to false so a
                                            // failure in these recalculations reports them. The
                                            // indexer is used because the keys already exist, and
                                            // Add would throw on a duplicate key.
                                            keeptracks["in rounding off net salary"] = false;
                                            // Net salary and net paid are recalculated because the
                                            // reduced deductions changed the atten rows they are
                                            // derived from.
                                            if (UpdateNetSalary(objSalaryMonth.mnth_year, 0, RoundNetSalary, objDB, "ATTEN", "", batchId) < 0)
                                            {
                                                string key = keeptracks.FirstOrDefault(c1 => c1.Value == false).Key;
                                                ErrorMsg = "Failed " + key + " for all employees.";
                                                objDB.RollbackTrans(true);
                                                return false;
                                            }
                                            keeptracks["in rounding off net salary"] = true;

                                            dt = null;
                                            keeptracks["in rounding off net paid"] = false;
                                            str.Clear();
                                            str.Append(" SELECT distinct gradeid from atten where mnth_year = ? AND batchId = ? ");
                                            mCmd1.Parameters.Clear();
                                            mCmd1.Parameters.Add("@mnth_year", OleDbType.Integer).Value = objSalaryMonth.mnth_year;
                                            mCmd1.Parameters.Add("@batchId", OleDbType.Integer).Value = batchId;
                                            dt = objDB.TransDataSet(str.ToString(), mCmd1.Parameters).Tables[0];
                                            foreach (DataRow dr in dt.Rows)
                                            {
                                                if (UpdateNetPaid(objSalaryMonth.mnth_year, 0, Convert.ToInt32(dr["gradeid"]), RoundNetSalary, objDB, "ATTEN", "", batchId, leaveAE) < 0)
                                                {
                                                    string key = keeptracks.FirstOrDefault(c1 => c1.Value == false).Key;
                                                    ErrorMsg = "Failed " + key + " for all employees.";
                                                    objDB.RollbackTrans(true);
                                                    return false;
                                                }
                                            }
                                            keeptracks["in rounding off net paid"] = true;
                                        }
                                    }
                                }
                                // Uses the indexer instead of Add, so it also creates the entry
                                // when DeductionPriority is not 1 and the label was never added.
                                keeptracks["in updating priority deduction"] = true;

                                // Stages 1–3 are each set to status 3 with their stored
                                // LastModified. If any of those stages is missing from the
                                // progress list, FirstOrDefault gives null and reading
                                // LastModified throws into the catch block.
                                DraroTro.BO.Salary.SalaryProgress objSalaryProgress = objBatchMast.lstSalaryProgress.Where(p1 => p1.ProcessStage == 1).FirstOrDefault();
                                i = batchMastDB.UpdateSalaryProgressTrans(new SalaryProgress()
                                {
                                    BatchId = batchId,
                                    ProcessStage = 1,
                                    ProcessStatus = 3,
                                    LastModified = objSalaryProgress.LastModified
                                }, objDB);

                                objSalaryProgress = objBatchMast.lstSalaryProgress.Where(p1 => p1.ProcessStage == 2).FirstOrDefault();
                                i = batchMastDB.UpdateSalaryProgressTrans(new SalaryProgress()
                                {
                                    BatchId = batchId,
                                    ProcessStage = 2,
                                    ProcessStatus = 3,
                                    LastModified = objSalaryProgress.LastModified
                                }, objDB);
                                objSalaryProgress = objBatchMast.lstSalaryProgress.Where(p1 => p1.ProcessStage == 3).FirstOrDefault();
                                i = batchMastDB.UpdateSalaryProgressTrans(new SalaryProgress()
                                {
                                    BatchId = batchId,
                                    ProcessStage = 3,
                                    ProcessStatus = 3,
                                    LastModified = objSalaryProgress.LastModified
                                }, objDB);
                                // Stage 4 is set to status 3 with the current time plus one second
                                // as LastModified.
                                i = batchMastDB.UpdateSalaryProgressTrans(new SalaryProgress()
                                {
                                    BatchId = batchId,
                                    ProcessStage = 4,
                                    ProcessStatus = 3,
                                    LastModified = System.DateTime.Now.AddSeconds(1)
                                }, objDB);
                            }
                            else if (objBatchMast.lstSalaryProgress.Count > 4)
                            {
                                // Picks the most recently modified progress row with a stage above
                                // 4. It is updated once with its own LastModified and once more
                                // with the current time plus one second. If no such row exists,
                                // olp is null and the next line throws.
                                var olp = objBatchMast.lstSalaryProgress.OrderByDescending(p1 => p1.LastModified).Where(x1 => x1.ProcessStage > 4).FirstOrDefault();
                                olp.ProcessStatus = 3;
                                olp.LastModified = olp.LastModified;
                                batchMastDB.UpdateSalaryProgressTransByName(olp, objDB);

                                olp = objBatchMast.lstSalaryProgress.OrderByDescending(p1 => p1.LastModified).Where(x1 => x1.ProcessStage > 4).FirstOrDefault();
                                olp.ProcessStatus = 3;
                                olp.LastModified = System.DateTime.Now.AddSeconds(1);
                                batchMastDB.UpdateSalaryProgressTransByName(olp, objDB);
                            }

                            // Only a negative i aborts here. In the four-stage branch, i comes
                            // from the stage 4 update.
                            if (i < 0)
                            {
                                ErrorMsg = "Failed to save salary slips for all employees.";
                                objDB.RollbackTrans(true);
                                return false;
                            }

                            // Commits every change made since BeginTrans. This is the only path
                            // that returns true.
                            objDB.CommitTrans(true);
                            result = true;
                        }
                        else
                        {
                            string empName = string.Empty;
                            foreach (int emp_code in lstEmpCodeLE)
                            {
                                // Every code in the missing list came from lst, so the lookup
                                // always finds an employee and the display code is appended
                                // followed by ", ".
                                empName += lst.Where(l => l.objEmployee.emp_code == emp_code).FirstOrDefault().objEmployee.emp_t_code + ", ";
                            }
                            // Removes the final ", " from the list. For example, "E01, E07, "
                            // becomes "E01, E07".
                            ErrorMsg = "EmployeeWise Leave data is not present for Employee Code: " + empName.Remove(empName.Length - 2, 2) + ".";
                            result = false;
                        }
                    }
                }
                else
                {
                    ErrorMsg = "Some Column Setup settings are missing, please add them before processing.";
                    result = false;
                }
            }
            catch (Exception ex)
            {
                // Any exception ends here. The message names the first step still marked false,
                // the error is logged and the transaction is rolled back.
                result = false;
                // If the exception happens before any label is added, FirstOrDefault returns a
                // default pair whose Key is null, and the message becomes "Failed  for all
                // employees.".
                string key = keeptracks.FirstOrDefault(c1 => c1.Value == false).Key;
                ErrorMsg = "Failed " + key + " for all employees.";
                Type myType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog(ErrorMsg, ex, myType, ExceptionHandler.ExceptionType.ApplicationError);
                objDB.RollbackTrans(true);
            }
            return result;
        }
    }
}
