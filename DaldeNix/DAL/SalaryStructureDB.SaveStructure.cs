/*
 * Writes one employee's salary-structure row into the table named by the class's tabName field. It
 * inserts the row when CheckIfExistsTrans finds no match and updates it otherwise, either through
 * a caller's transaction or through the class's objDB. SaveTrans first copies identifying values
 * from the attached employee onto the structure. For the emppay table it then compares against the
 * stored row to decide whether a change-log entry is written after the save. Both SQL shapes use
 * positional OLE DB "?" markers, so one parameter-binding sequence serves insert and update, and
 * the column order in each statement must match the order in which parameters are added.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Microsoft.VisualBasic;
using System.Collections.Generic;
using System.Text;
using System.Reflection;
using SpinePayCommon.BO;
using DraroTro.BO.Salary;
using PelriZa;
using SylaTec;
using SpinePayCommon.DAL;
using DraroTro.DAL;
using DaldeNix.DAL;
using DraroTro.BO;
using System.Linq;

namespace DaldeNix.DAL
{
    public partial class SalaryStructureDB
    {
        #region Overloaded Save with Attendance Cols

        /// <summary>
        /// Returns the affected-row count from the insert or update, or -1 when any step throws;
        /// the exception is logged, not rethrown, so callers must test for -1 (and for 0, which the
        /// statement itself can return). When objDBTrans is null, the SlipSrNo lookup and the write
        /// both go through the non-transactional calls.
        /// </summary>
        public Int32 SaveTrans(DraroTro.BO.Salary.SalaryStructure obj, PelriZa.Interface.IDatabase objDBTrans)
        {
            try
            {
                // GetCommand receives mCmd1 by reference so it can prepare the class's shared
                // command; only its CommandText and Parameters are used below, and execution goes
                // through objDBTrans or objDB rather than the command itself.
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                // sInner collects one "?" marker per a, d and v column for the insert's VALUES
                // list; on the update path it stays empty because markers are written inline.
                StringBuilder sInner = new StringBuilder();
                Int32 BatchId = 0;

                // These copies overwrite the caller's values with the employee record's, so
                // ticket_no, GradeId, gr_code, Mode_Pay and Freeze are always saved as the
                // employee holds them; obj.objGrade itself is modified, so anything else sharing
                // that grade object sees the change.
                obj.ticket_no = obj.objEmployee.ticket_no;
                obj.objGrade.GradeId = obj.objEmployee.GradeId;
                obj.objGrade.grade = obj.objEmployee.gr_code;
                obj.Mode_Pay = obj.objEmployee.mode;
                obj.Freeze = obj.objEmployee.Freeze;
                // With no batch attached the null-conditional comparison is false, so BatchId
                // stays 0; it feeds CheckIfExistsTrans and the suplimen batch filter.
                if (obj.objBatch?.Batchid > 0)
                {
                    BatchId = obj.objBatch.Batchid;
                }

                #region Log Modifications - salary edit

                // flgLogModifications decides whether SaveSalaryStructureLog runs after a
                // successful write, and objSS2 is the structure handed to it; outside the emppay
                // table both keep these defaults, so no log entry is written.
                bool flgLogModifications = false;
                DraroTro.BO.Salary.SalaryStructure objSS2 = new DraroTro.BO.Salary.SalaryStructure();
                // The table name is compared case-insensitively here, unlike the exact
                // "emppay_proposed" test in the update branch.
                if (tabName.ToLower() == "emppay")
                {
                    // The stored structure is looked up by employee code with 0 as the second
                    // argument; objDBTrans is not passed to this lookup.
                    var objSS = GetItem(obj.objEmployee.emp_code, 0);

                    // With no stored row the whole new structure becomes the log record (objSS2
                    // now refers to obj itself) and logging is always wanted.
                    if (objSS == null)
                    {
                        objSS2 = obj;
                        flgLogModifications = true;
                    }
                    else
                    {
                        // Compare receives the stored structure, the new one and the empty objSS2;
                        // its boolean result alone decides whether anything is logged.
                        flgLogModifications = Compare(objSS, obj, objSS2);
                    }

                    // The organisational objects are attached to the log record in both cases so
                    // it carries the same employee, branch, department, grade and other links as
                    // the row being saved; when objSS2 is obj these are self-assignments.
                    objSS2.objEmployee = obj.objEmployee;
                    objSS2.objBranch = obj.objBranch;
                    objSS2.objCategory = obj.objCategory;
                    objSS2.objDepartment = obj.objDepartment;
                    objSS2.objDesignation = obj.objDesignation;
                    objSS2.objDivision = obj.objDivision;
                    objSS2.objEmpUnit = obj.objEmpUnit;
                    objSS2.objGrade = obj.objGrade;
                    objSS2.objGroup = obj.objGroup;
                }

                #endregion

                // The existence check is keyed on employee code, mnth_year, SlipSrNo and BatchId
                // and is given objDBTrans; its answer alone selects the INSERT or the UPDATE
                // statement.
                if (!CheckIfExistsTrans(obj.objEmployee.emp_code, obj.mnth_year, objDBTrans, obj.SlipSrNo, BatchId))
                {
                    // INSERT column list: 98 named columns, then a1–a60, d1–d60 and v1–v200, then
                    // emp_code and, only when mnth_year is nonzero, mnth_year.
                    sb = new System.Text.StringBuilder();
                    sb.Append(" Insert into "); sb.Append(tabName); sb.Append(" ( ");
                    sb.Append(" month_daily, hr_rate"); sb.Append(", basic, net_sal, year, mnth");
                    sb.Append(", wkly_off, tot_day, day_present, gr_code");
                    sb.Append(", sk_leave, priv_leave, cas_leave, compen_leave_enjoy");
                    sb.Append(", ot_hours, ot_amount, compen_leave_accrued, new_basic");
                    sb.Append(", leave_wo_pay, paid_holiday"); sb.Append(", prev_mnth_adj, amt_bf, amt_cf, day_absent");
                    sb.Append(", shift_1, shift_2, shift_3, plench");
                    sb.Append(", sk_increm, cas_increm, priv_increm, compen_increm ");
                    sb.Append(", OthLeave, OthIncrement, NetPaid, dd_no");
                    sb.Append(", br_code, dept, divisionId, Mode_Pay");
                    sb.Append(", SlipType, Freeze, PaidIn, SlipSrNo");
                    sb.Append(", TDSIdNo, DDDate, hraexempt,rpe");
                    sb.Append(", PFRemarks, clench, skench, otench");
                    sb.Append(", coench, BkStatId, dd_com, day_paid");
                    sb.Append(", not_hours, ProcessType, UnitID, CategoryID");
                    sb.Append(", GroupID, desigid, Batchid");
                    sb.Append(", ConvRate,WebFlag, ESICChallanId, PTChallanId");
                    sb.Append(", PFChallanId, L1, L1_increm, L1_ench");
                    sb.Append(", L2, L2_increm, L2_ench, L3");
                    sb.Append(", L3_increm, L3_ench, L4, L4_increm");
                    sb.Append(", L4_ench, L5, L5_increm, L5_ench");
                    sb.Append(", CurrencyId, P_Count, AdjustIn, SupSubType");
                    sb.Append(", SupType, Narration, ticket_no, GradeId, BranchId, DeptId");
                    sb.Append(", mda_point, plb_point, cri_point, processed,RedProc, ");

                    // Each loop pass adds a column name here and a matching "?" to sInner, so the
                    // 320 generated columns and their markers stay in step.
                    for (int i = 0; i < 60; i++)
                    {
                        sb.Append("a" + (i + 1)); sb.Append(", ");
                        sInner.Append("? , ");
                    }
                    for (int i = 0; i < 60; i++)
                    {
                        sb.Append("d" + (i + 1)); sb.Append(", ");
                        sInner.Append("? , ");
                    }
                    for (int i = 0; i < 200; i++)
                    {
                        sb.Append("v" + (i + 1)); sb.Append(", ");
                        sInner.Append("? , ");
                    }

                    // emp_code comes last so its marker follows the 320 generated ones; with
                    // mnth_year 0 that column is left out of the insert and the row gets whatever
                    // the table supplies for it.
                    sb.Append(" emp_code");
                    if (obj.mnth_year != 0) { sb.Append(", mnth_year "); }
                    sb.Append(" )");

                    // The fixed markers below add up to 98 (10+10+12+12+12+4+7+8+8+4+11), one per
                    // named column before a1; adding or removing a column means changing both
                    // lists and the binding order together.
                    sb.Append(" values ( ");
                    sb.Append(" ? , ? "); sb.Append(", ? , ? , ? , ? "); sb.Append(", ? , ? , ? , ? ");
                    sb.Append(", ? , ? , ? , ? "); sb.Append(", ? , ? , ? , ? "); sb.Append(", ? , ? ");
                    sb.Append(", ? , ? , ? , ? "); sb.Append(", ? , ? , ? , ? "); sb.Append(", ? , ? , ? , ? ");
                    sb.Append(", ? , ? , ? , ? "); sb.Append(", ? , ? , ? , ? "); sb.Append(", ? , ? , ? , ? ");
                    sb.Append(", ? , ? , ? , ? "); sb.Append(", ? , ? , ? , ? "); sb.Append(", ? , ? , ? , ? ");
                    sb.Append(", ? , ? , ? , ? ");
                    sb.Append(", ? , ? , ? "); sb.Append(", ? , ? , ? , ? ");
                    sb.Append(", ? , ? , ? , ? "); sb.Append(", ? , ? , ? , ? ");
                    sb.Append(", ? , ? , ? , ? "); sb.Append(", ? , ? , ? , ? ");
                    sb.Append(", ? , ? , ? , ? ");
                    sb.Append(", ?,?,?,?,?,?"); sb.Append(", ? , ? , ? , ? , ?, ");

                    // The fixed markers end with ", " so sInner can follow directly, and sInner's
                    // own trailing ", " is closed off by the emp_code marker.
                    sb.Append(sInner.ToString()); sb.Append("? ");
                    if (obj.mnth_year != 0) { sb.Append(", ? "); }
                    sb.Append(" )");
                    // A new row with SlipSrNo 0 takes its number from DBCommon.GetMaxID over this
                    // table's SlipSrNo column, using the transaction when present. This runs
                    // before binding, so the @SlipSrNo parameter carries the new number and obj
                    // keeps it after the call; rows with a nonzero SlipSrNo keep the caller's
                    // value.
                    if (obj.SlipSrNo == 0)
                    {
                        if (objDBTrans == null)
                        {
                            obj.SlipSrNo = DBCommon.GetMaxID(tabName, "SlipSrNo", mProvider);
                        }
                        else
                        {
                            obj.SlipSrNo = DBCommon.GetMaxID(tabName, "SlipSrNo", mProvider,objDBTrans);
                        }
                    }
                }
                else
                {
                    // UPDATE sets the same 98 named columns in the same order as the INSERT, so
                    // one binding sequence fits both statements.
                    sb = new System.Text.StringBuilder();
                    sb.Append(" Update "); sb.Append(tabName); sb.Append(" SET ");

                    sb.Append(" month_daily = ?, hr_rate = ?");
                    sb.Append(", basic = ?, net_sal = ?, year = ?, mnth = ?");
                    sb.Append(", wkly_off = ?, tot_day = ?, day_present = ?, gr_code = ?");
                    sb.Append(", sk_leave = ?, priv_leave = ?, cas_leave = ?, compen_leave_enjoy = ?");
                    sb.Append(", ot_hours = ?, ot_amount = ?, compen_leave_accrued = ?, new_basic = ?");
                    sb.Append(", leave_wo_pay = ?, paid_holiday = ?");
                    sb.Append(", prev_mnth_adj = ?, amt_bf = ?, amt_cf = ?, day_absent = ?");
                    sb.Append(", shift_1 = ?, shift_2 = ?, shift_3 = ?");
                    sb.Append(", plench = ?, sk_increm = ?");
                    sb.Append(", cas_increm = ?, priv_increm = ?, compen_increm = ?, OthLeave = ?");
                    sb.Append(", OthIncrement = ?, NetPaid = ?, dd_no = ?");
                    sb.Append(", br_code = ?, dept = ?, divisionId = ?, Mode_Pay = ?");
                    sb.Append(", SlipType = ?, Freeze = ?, PaidIn = ?, SlipSrNo = ?");
                    sb.Append(", TDSIdNo = ?, DDDate = ?, hraexempt = ?,rpe = ?");
                    sb.Append(", PFRemarks = ?, clench = ?, skench = ?, otench = ?");
                    sb.Append(", coench = ?, BkStatId = ?, dd_com = ?, day_paid = ?");
                    sb.Append(", not_hours = ?, ProcessType = ?, UnitID = ?, CategoryID = ?");
                    sb.Append(", GroupID = ?, desigid = ?, Batchid = ?");
                    sb.Append(", ConvRate = ?,WebFlag = ?, ESICChallanId = ?, PTChallanId = ?");
                    sb.Append(", PFChallanId = ?, L1 = ?, L1_increm = ?, L1_ench = ?");
                    sb.Append(", L2 = ?, L2_increm = ?, L2_ench = ?, L3 = ?");
                    sb.Append(", L3_increm = ?, L3_ench = ?, L4 = ?, L4_increm = ?");
                    sb.Append(", L4_ench = ?, L5 = ?, L5_increm = ?, L5_ench = ?");
                    sb.Append(", CurrencyId = ?, P_Count = ?, AdjustIn = ?, SupSubType = ?");
                    sb.Append(", SupType = ?, Narration = ?, ticket_no = ?, GradeId = ?");
                    sb.Append(", BranchId = ?, DeptId = ?, mda_point = ?, plb_point = ?");
                    sb.Append(",  cri_point = ?, processed = ?, RedProc = ?");

                    // Generated assignments a1=? through v200=? follow, in the same order their
                    // parameters are bound further down.
                    for (int i = 0; i < 60; i++)
                    {
                        sb.Append(", "); sb.Append("a" + (i + 1)); sb.Append("=? ");
                    }
                    for (int i = 0; i < 60; i++)
                    {
                        sb.Append(", "); sb.Append("d" + (i + 1)); sb.Append("=? ");
                    }
                    for (int i = 0; i < 200; i++)
                    {
                        sb.Append(", "); sb.Append("v" + (i + 1)); sb.Append("=? ");
                    }

                    // The WHERE filters come after every SET marker, so their parameters are bound
                    // last. With mnth_year 0 the month filter is omitted and every row for the
                    // employee that meets the remaining filters is updated.
                    sb.Append(" Where emp_code = ? ");
                    if (obj.mnth_year != 0) { sb.Append(" AND mnth_year = ? "); }
                    // This comparison is case-sensitive and adds a SlipSrNo filter only for
                    // emppay_proposed; the suplimen batch filter is added only when a positive
                    // batch id was found above.
                    if (tabName == "emppay_proposed") { sb.Append(" AND SlipSrNo = ? "); }
                    if (tabName.ToLower() == "suplimen" && BatchId > 0)
                    {
                        sb.Append(" AND batchId = ? ");
                    }


                }
                // The text is taken from sb, which holds whichever statement the branch above
                // built.
                mCmd1.CommandText = sb.ToString();

                // Clearing drops parameters left on the shared command by earlier use, since
                // positional markers would otherwise consume stale values first.
                mCmd1.Parameters.Clear();

                // The Leave/LeaveRoundOff setup value is read on every call for this company and
                // passed to CommonFunctions.RoundOff for the leave figures below: the leave
                // balances, the increm and ench values, OthLeave, OthIncrement,
                // compen_leave_accrued and L1–L5 with their increm and ench values.
                SpinePayCommon.DAL.AppSetUpDB objAppSet = new AppSetUpDB(mCompanyCode);
                int intRoundOff = 2;
                int.TryParse(objAppSet.GetItem("Leave", "LeaveRoundOff")?.SetupValue, out intRoundOff);

                // From here, parameters are added in exactly the column order of both statements,
                // because OLE DB matches "?" markers by position and the names given here do not
                // link them to columns. An empty or null month_daily is stored as NULL.
                if (string.IsNullOrEmpty(obj.month_daily)) { mCmd1.Parameters.Add("@month_daily", OleDbType.VarChar).Value = DBNull.Value; }
                else { mCmd1.Parameters.Add("@month_daily", OleDbType.VarChar).Value = obj.month_daily; }
                mCmd1.Parameters.Add("@hr_rate", OleDbType.Double).Value = obj.hr_rate;

                mCmd1.Parameters.Add("@basic", OleDbType.Double).Value = obj.basic;
                mCmd1.Parameters.Add("@net_sal", OleDbType.Double).Value = obj.net_sal;
                mCmd1.Parameters.Add("@year", OleDbType.Integer).Value = obj.year;
                mCmd1.Parameters.Add("@mnth", OleDbType.Integer).Value = obj.mnth;

                mCmd1.Parameters.Add("@wkly_off", OleDbType.Double).Value = obj.wkly_off;
                mCmd1.Parameters.Add("@tot_day", OleDbType.Double).Value = obj.tot_day;
                mCmd1.Parameters.Add("@day_present", OleDbType.Double).Value = obj.day_present;
                // gr_code here, and GradeId later, come from objGrade, which was overwritten from
                // the employee record above.
                mCmd1.Parameters.Add("@gr_code", OleDbType.VarChar).Value = obj.objGrade.grade;

                // Leave balances are rounded with the setup value before saving; ot_hours,
                // ot_amount and the pay figures are saved as given.
                mCmd1.Parameters.Add("@sk_leave", OleDbType.Double).Value = CommonFunctions.RoundOff(obj.sk_leave, intRoundOff);
                mCmd1.Parameters.Add("@priv_leave", OleDbType.Double).Value = CommonFunctions.RoundOff(obj.priv_leave, intRoundOff);
                mCmd1.Parameters.Add("@cas_leave", OleDbType.Double).Value = CommonFunctions.RoundOff(obj.cas_leave, intRoundOff);
                mCmd1.Parameters.Add("@compen_leave_enjoy", OleDbType.Double).Value = CommonFunctions.RoundOff(obj.compen_leave_enjoy, intRoundOff);


                mCmd1.Parameters.Add("@ot_hours", OleDbType.Double).Value = obj.ot_hours;
                mCmd1.Parameters.Add("@ot_amount", OleDbType.Double).Value = obj.ot_amount;
                mCmd1.Parameters.Add("@compen_leave_accrued", OleDbType.Double).Value = CommonFunctions.RoundOff(obj.compen_leave_accrued, intRoundOff);
                mCmd1.Parameters.Add("@new_basic", OleDbType.Double).Value = obj.new_basic;

                mCmd1.Parameters.Add("@leave_wo_pay", OleDbType.Double).Value = obj.leave_wo_pay;
                mCmd1.Parameters.Add("@paid_holiday", OleDbType.Double).Value = obj.paid_holiday;

                mCmd1.Parameters.Add("@prev_mnth_adj", OleDbType.Double).Value = obj.prev_mnth_adj;
                mCmd1.Parameters.Add("@amt_bf", OleDbType.Double).Value = obj.amt_bf;
                mCmd1.Parameters.Add("@amt_cf", OleDbType.Double).Value = obj.amt_cf;
                mCmd1.Parameters.Add("@day_absent", OleDbType.Double).Value = obj.day_absent;

                mCmd1.Parameters.Add("@shift_1", OleDbType.Double).Value = obj.shift_1;
                mCmd1.Parameters.Add("@shift_2", OleDbType.Double).Value = obj.shift_2;
                mCmd1.Parameters.Add("@shift_3", OleDbType.Double).Value = obj.shift_3;


                mCmd1.Parameters.Add("@plench", OleDbType.Double).Value = CommonFunctions.RoundOff(obj.PLEnch, intRoundOff);
                mCmd1.Parameters.Add("@sk_increm", OleDbType.Double).Value = CommonFunctions.RoundOff(obj.sk_increm, intRoundOff);


                mCmd1.Parameters.Add("@cas_increm", OleDbType.Double).Value = CommonFunctions.RoundOff(obj.cas_increm, intRoundOff);
                mCmd1.Parameters.Add("@priv_increm", OleDbType.Double).Value = CommonFunctions.RoundOff(obj.priv_increm, intRoundOff);
                mCmd1.Parameters.Add("@compen_increm", OleDbType.Double).Value = CommonFunctions.RoundOff(obj.compen_increm, intRoundOff);
                mCmd1.Parameters.Add("@OthLeave", OleDbType.Double).Value = CommonFunctions.RoundOff(obj.OthLeave, intRoundOff);


                mCmd1.Parameters.Add("@OthIncrement", OleDbType.Double).Value = CommonFunctions.RoundOff(obj.OthIncrement, intRoundOff);
                mCmd1.Parameters.Add("@NetPaid", OleDbType.Double).Value = obj.NetPaid;
                mCmd1.Parameters.Add("@dd_no", OleDbType.VarChar).Value = obj.dd_no;


                // Branch, department and division objects are dereferenced without null checks; a
                // missing one throws, and the catch turns that into -1.
                mCmd1.Parameters.Add("@br_code", OleDbType.VarChar).Value = obj.objBranch.branch;
                mCmd1.Parameters.Add("@dept", OleDbType.VarChar).Value = obj.objDepartment.dept;
                mCmd1.Parameters.Add("@divisionId", OleDbType.Integer).Value = obj.objDivision.DivisionId;

                mCmd1.Parameters.Add("@Mode_Pay", OleDbType.VarChar).Value = obj.Mode_Pay;
                mCmd1.Parameters.Add("@SlipType", OleDbType.VarChar).Value = obj.SlipType;
                mCmd1.Parameters.Add("@Freeze", OleDbType.VarChar).Value = obj.Freeze;


                // Nullable values (PaidIn, the ESIC, PT and PF challan ids, CurrencyId and
                // AdjustIn) are written as NULL when unset rather than as 0.
                if (!obj.PaidIn.HasValue) { mCmd1.Parameters.Add("@PaidIn", OleDbType.Integer).Value = DBNull.Value; }
                else { mCmd1.Parameters.Add("@PaidIn", OleDbType.Integer).Value = obj.PaidIn; }
                // SlipSrNo is bound after any GetMaxID assignment above, so an insert saves the
                // freshly obtained number.
                mCmd1.Parameters.Add("@SlipSrNo", OleDbType.Integer).Value = obj.SlipSrNo;
                mCmd1.Parameters.Add("@TDSIdNo", OleDbType.VarChar).Value = obj.TDSIdNo;


                // A DDDate equal to DateTime.MinValue is treated like no date and stored as NULL.
                if (!obj.DDDate.HasValue || obj.DDDate == DateTime.MinValue) { mCmd1.Parameters.Add("@DDDate", OleDbType.Date).Value = DBNull.Value; }
                else { mCmd1.Parameters.Add("@DDDate", OleDbType.Date).Value = obj.DDDate; }

                mCmd1.Parameters.Add("@hraexempt", OleDbType.Double).Value = obj.hraexempt;
                mCmd1.Parameters.Add("@rpe", OleDbType.Double).Value = obj.rpe;

                mCmd1.Parameters.Add("@PFRemarks", OleDbType.VarChar).Value = obj.PFRemarks;

                mCmd1.Parameters.Add("@clench", OleDbType.Double).Value = CommonFunctions.RoundOff(obj.CLEnch, intRoundOff);
                mCmd1.Parameters.Add("@skench", OleDbType.Double).Value = CommonFunctions.RoundOff(obj.skench, intRoundOff);

                mCmd1.Parameters.Add("@otench", OleDbType.Double).Value = CommonFunctions.RoundOff(obj.OTEnch, intRoundOff);
                mCmd1.Parameters.Add("@coench", OleDbType.Double).Value = CommonFunctions.RoundOff(obj.COEnch, intRoundOff);
                mCmd1.Parameters.Add("@BkStatId", OleDbType.Integer).Value = obj.BkStatId;

                mCmd1.Parameters.Add("@dd_com", OleDbType.Double).Value = obj.dd_com;
                mCmd1.Parameters.Add("@day_paid", OleDbType.Double).Value = obj.day_paid;
                mCmd1.Parameters.Add("@not_hours", OleDbType.Double).Value = obj.not_hours;

                mCmd1.Parameters.Add("@ProcessType", OleDbType.VarChar).Value = obj.ProcessType;

                mCmd1.Parameters.Add("@UnitID", OleDbType.Integer).Value = obj.objEmpUnit.UnitID;
                mCmd1.Parameters.Add("@CategoryID", OleDbType.Integer).Value = obj.objCategory.CategoryID;
                mCmd1.Parameters.Add("@GroupID", OleDbType.Integer).Value = obj.objGroup.GroupID;
                mCmd1.Parameters.Add("@desigid", OleDbType.Integer).Value = obj.objDesignation.DesigId;
                // Batchid is read from objBatch directly, so a missing batch saves 0, while a
                // non-positive id is written as it stands, unlike the local BatchId.
                mCmd1.Parameters.Add("@Batchid", OleDbType.Integer).Value = obj.objBatch?.Batchid ?? 0;

                mCmd1.Parameters.Add("@ConvRate", OleDbType.Double).Value = obj.ConvRate;

                // WebFlag, and later P_Count and RedProc, are bound as TinyInt.
                mCmd1.Parameters.Add("@WebFlag", OleDbType.TinyInt).Value = obj.WebFlag;

                if (!obj.ESICChallanId.HasValue) { mCmd1.Parameters.Add("@ESICChallanId", OleDbType.Integer).Value = DBNull.Value; }
                else { mCmd1.Parameters.Add("@ESICChallanId", OleDbType.Integer).Value = obj.ESICChallanId; }


                if (!obj.PTChallanId.HasValue) { mCmd1.Parameters.Add("@PTChallanId", OleDbType.Integer).Value = DBNull.Value; }
                else { mCmd1.Parameters.Add("@PTChallanId", OleDbType.Integer).Value = obj.PTChallanId; }


                if (!obj.PFChallanId.HasValue) { mCmd1.Parameters.Add("@PFChallanId", OleDbType.Integer).Value = DBNull.Value; }
                else { mCmd1.Parameters.Add("@PFChallanId", OleDbType.Integer).Value = obj.PFChallanId; }

                mCmd1.Parameters.Add("@L1", OleDbType.Double).Value = CommonFunctions.RoundOff(obj.L1, intRoundOff);
                mCmd1.Parameters.Add("@L1_increm", OleDbType.Double).Value = CommonFunctions.RoundOff(obj.L1_increm, intRoundOff);
                mCmd1.Parameters.Add("@L1_ench", OleDbType.Double).Value = CommonFunctions.RoundOff(obj.L1_ench, intRoundOff);
                mCmd1.Parameters.Add("@L2", OleDbType.Double).Value = CommonFunctions.RoundOff(obj.L2, intRoundOff);
                mCmd1.Parameters.Add("@L2_increm", OleDbType.Double).Value = CommonFunctions.RoundOff(obj.L2_increm, intRoundOff);
                mCmd1.Parameters.Add("@L2_ench", OleDbType.Double).Value = CommonFunctions.RoundOff(obj.L2_ench, intRoundOff);
                mCmd1.Parameters.Add("@L3", OleDbType.Double).Value = CommonFunctions.RoundOff(obj.L3, intRoundOff);
                mCmd1.Parameters.Add("@L3_increm", OleDbType.Double).Value = CommonFunctions.RoundOff(obj.L3_increm, intRoundOff);
                mCmd1.Parameters.Add("@L3_ench", OleDbType.Double).Value = CommonFunctions.RoundOff(obj.L3_ench, intRoundOff);
                mCmd1.Parameters.Add("@L4", OleDbType.Double).Value = CommonFunctions.RoundOff(obj.L4, intRoundOff);
                mCmd1.Parameters.Add("@L4_increm", OleDbType.Double).Value = CommonFunctions.RoundOff(obj.L4_increm, intRoundOff);
                mCmd1.Parameters.Add("@L4_ench", OleDbType.Double).Value = CommonFunctions.RoundOff(obj.L4_ench, intRoundOff);
                mCmd1.Parameters.Add("@L5", OleDbType.Double).Value = CommonFunctions.RoundOff(obj.L5, intRoundOff);
                mCmd1.Parameters.Add("@L5_increm", OleDbType.Double).Value = CommonFunctions.RoundOff(obj.L5_increm, intRoundOff);
                mCmd1.Parameters.Add("@L5_ench", OleDbType.Double).Value = CommonFunctions.RoundOff(obj.L5_ench, intRoundOff);


                if (!obj.CurrencyId.HasValue) { mCmd1.Parameters.Add("@CurrencyId", OleDbType.Integer).Value = DBNull.Value; }
                else { mCmd1.Parameters.Add("@CurrencyId", OleDbType.Integer).Value = obj.CurrencyId; }
                mCmd1.Parameters.Add("@P_Count", OleDbType.TinyInt).Value = obj.P_Count;
                if (!obj.AdjustIn.HasValue) { mCmd1.Parameters.Add("@AdjustIn", OleDbType.Integer).Value = DBNull.Value; }
                else { mCmd1.Parameters.Add("@AdjustIn", OleDbType.Integer).Value = obj.AdjustIn; }
                mCmd1.Parameters.Add("@SupSubType", OleDbType.VarChar).Value = obj.SupSubType;
                mCmd1.Parameters.Add("@SupType", OleDbType.VarChar).Value = obj.SupType;
                mCmd1.Parameters.Add("@Narration", OleDbType.VarChar).Value = obj.Narration;

                mCmd1.Parameters.Add("@ticket_no", OleDbType.Integer).Value = obj.ticket_no;
                mCmd1.Parameters.Add("@GradeId", OleDbType.Integer).Value = obj.objGrade.GradeId;
                mCmd1.Parameters.Add("@BranchId", OleDbType.Integer).Value = obj.objBranch.BranchId;
                mCmd1.Parameters.Add("@DeptId", OleDbType.Integer).Value = obj.objDepartment.DeptId;

                mCmd1.Parameters.Add("@mda_point", OleDbType.Double).Value = obj.mda_point;
                mCmd1.Parameters.Add("@plb_point", OleDbType.Double).Value = obj.plb_point;
                mCmd1.Parameters.Add("@cri_point", OleDbType.Double).Value = obj.cri_point;


                // An empty processed value becomes "N" in the suplimen table and NULL in every
                // other table; a non-empty value is saved as given.
                if (string.IsNullOrEmpty(obj.processed))
                {
                    if (tabName.ToLower() == "suplimen")
                    {
                        mCmd1.Parameters.Add("@processed", OleDbType.VarChar).Value = "N";
                    }
                    else
                    {
                        mCmd1.Parameters.Add("@processed", OleDbType.VarChar).Value = DBNull.Value;
                    }
                }
                else { mCmd1.Parameters.Add("@processed", OleDbType.VarChar).Value = obj.processed; }
                mCmd1.Parameters.Add("@RedProc", OleDbType.TinyInt).Value = obj.RedProc;


                // Each generated value is read by reflection from the property named like its
                // column. string.Concat turns null into "", and Conversion.Val reads the leading
                // number of the text, so null or non-numeric values save as 0 and "12.5x" saves as
                // 12.5. If a property is absent, GetProperty returns null and the call throws,
                // ending in -1.
                for (int i = 0; i < 60; i++)
                {
                    mCmd1.Parameters.Add(("@a" + (i + 1)), OleDbType.Double).Value = Microsoft.VisualBasic.Conversion.Val(string.Concat(obj.GetType().GetProperty("a" + (i + 1)).GetValue(obj)));
                }
                for (int i = 0; i < 60; i++)
                {
                    mCmd1.Parameters.Add(("@d" + (i + 1)), OleDbType.Double).Value = Microsoft.VisualBasic.Conversion.Val(string.Concat(obj.GetType().GetProperty("d" + (i + 1)).GetValue(obj)));
                }
                for (int i = 0; i < 200; i++)
                {
                    mCmd1.Parameters.Add(("@v" + (i + 1)), OleDbType.Double).Value = Microsoft.VisualBasic.Conversion.Val(string.Concat(obj.GetType().GetProperty("v" + (i + 1)).GetValue(obj)));
                }
                // The trailing parameters follow the same conditions as the SQL: emp_code, then
                // mnth_year only when nonzero, then the table-specific filters.
                mCmd1.Parameters.Add("@emp_code", OleDbType.Integer).Value = obj.objEmployee.emp_code;
                if (obj.mnth_year != 0) { mCmd1.Parameters.Add("@mnth_year", OleDbType.Integer).Value = obj.mnth_year; }
                // Matches the emppay_proposed SlipSrNo filter and uses the same case-sensitive
                // comparison.
                if (tabName == "emppay_proposed")
                {
                    mCmd1.Parameters.Add("@SlipSrNo2", OleDbType.Integer).Value = obj.SlipSrNo;
                }


                // Matches the suplimen batch filter, added under the same condition as in the SQL.
                if (tabName.ToLower() == "suplimen" && BatchId > 0)
                {
                    mCmd1.Parameters.Add("@batchIdNew", OleDbType.Integer).Value = BatchId;
                }

                // With objDBTrans the statement runs through ExecTrans on the caller's
                // transaction; otherwise it runs through objDB.ExecNonQuery.
                int response = 0;
                if (objDBTrans != null)
                {
                    response = objDBTrans.ExecTrans(mCmd1.CommandText, mCmd1.Parameters);
                }
                else
                {
                    response = objDB.ExecNonQuery(mCmd1.CommandText, mCmd1.Parameters);
                }

                // The log is written only when at least one row was affected, and it goes through
                // the same transaction when there is one. SlipSrNo is saved and restored around
                // the call, so objSS2 keeps its slip number whatever the log call does to it; when
                // no stored row existed, objSS2 is obj, so this also protects the caller's value.
                if (response > 0 & flgLogModifications)
                {
                    var zSlipSrNo = objSS2.SlipSrNo;
                    SaveSalaryStructureLog(objSS2, objDBTrans);
                    objSS2.SlipSrNo = zSlipSrNo;
                }

                return response;
            }
            catch (Exception ex)
            {
                // Exceptions are logged as database exceptions against the type named by
                // MYNAMESPACE and then swallowed; the -1 result is the only signal the caller
                // gets, and nothing here rolls back objDBTrans.
                Type currentType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot Save .", ex, currentType, ExceptionHandler.ExceptionType.DatabaseException);
                return -1;
            }
        }

        /// <summary>
        /// Dictionary-based save that forwards to the SaveTrans overload taking a column
        /// dictionary, passing null as the transaction argument; SupType, BatchId and GradeId
        /// default to "", 0 and 0.
        /// </summary>
        public Int32 Save(Dictionary<string, Object> colDictionary, int mnth_year, int emp_code, string SupType = "", Int32 BatchId = 0, Int32 GradeId = 0)
        {
            return SaveTrans(colDictionary, mnth_year, emp_code, null, SupType, BatchId, GradeId);
        }
        #endregion



    }
}
