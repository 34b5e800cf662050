/*
 * Writes a snapshot of an employee's salary structure into the emppay_log table, and restarts
 * salary processing for an attendance batch. SaveSalaryStructureLog first copies the grade,
 * ticket, pay-mode and freeze values from the attached employee onto the structure. It then builds
 * one positional OleDb INSERT whose column list, placeholder list and parameter additions must
 * stay in the same order, with the a, d and v series produced by matching loops. StartReprocess
 * runs a delete, a copy from atten and a counter update on Atten_Basket, plus two progress
 * entries, inside one transaction on objDB, and commits only if every step reports success.
 * GetColumns supplies the column list for that copy, and both public paths reuse the class-level
 * sb builder and mCmd1 command.
 */
#region

using System;
using System.Data;
using System.Data.OleDb;
using System.Linq;
using System.Text;
using Microsoft.VisualBasic;
using SylaTec;
using PelriZa;
using PelriZa.Interface;
using SpinePayCommon.BO;
using SpinePayCommon.DAL;
using DraroTro.BO;
using DraroTro.BO.Atten;
using DraroTro.BO.Salary;
using static DraroTro.BO.StrEnum;

#endregion

namespace DaldeNix.DAL
{
    [Serializable]
    public partial class SalaryStructureDB
    {
        #region "Private Methods"

        /// <summary>
        /// Appends one row to emppay_log describing changedStructure, through objDBTrans when it is
        /// given and directly on objDB otherwise. The sub-objects objEmployee, objGrade, objBranch,
        /// objDepartment, objDivision, objEmpUnit, objCategory, objGroup, objDesignation and
        /// objBatch are all dereferenced, so each must be set; a null one raises an exception that
        /// the catch below logs.
        /// </summary>
        private void SaveSalaryStructureLog(SalaryStructure changedStructure, IDatabase objDBTrans)
        {
            try
            {
                // Obtains the shared mCmd1 through DBCommon before its text and parameters are
                // filled in further down.
                DBCommon.GetCommand(ref mCmd1);
                // Collects one placeholder per generated a, d and v column, so the VALUES list
                // grows in step with the column list: 60 + 60 + 200 = 320 placeholders.
                var sbVvalues = new StringBuilder();

                // These assignments change the caller's object, not a copy: the logged ticket,
                // grade, pay mode and freeze flag always come from objEmployee, and the caller
                // sees the new values after the method returns.
                changedStructure.ticket_no = changedStructure.objEmployee.ticket_no;
                changedStructure.objGrade.GradeId = changedStructure.objEmployee.GradeId;
                changedStructure.objGrade.grade = changedStructure.objEmployee.gr_code;
                changedStructure.Mode_Pay = changedStructure.objEmployee.mode;
                changedStructure.Freeze = changedStructure.objEmployee.Freeze;

                // Starts a fresh builder in the class-level sb, discarding any SQL left there by
                // an earlier call.
                sb = new StringBuilder();

                sb.Append(" Insert into emppay_log ");
                sb.Append(" ( ");

                // The fixed columns, 98 in all through RedProc, are matched one for one by the 98
                // placeholders in the VALUES clause and by the parameters added in the same order
                // below. OleDb binds ? markers by position, not by parameter name, so adding a
                // column means editing all three places at the same position.
                sb.Append(@" month_daily, hr_rate");
                sb.Append(@", basic, net_sal, year, mnth");
                sb.Append(@", wkly_off, tot_day, day_present, gr_code");
                sb.Append(@", sk_leave, priv_leave, cas_leave, compen_leave_enjoy");
                sb.Append(@", ot_hours, ot_amount, compen_leave_accrued, new_basic");
                sb.Append(@", leave_wo_pay, paid_holiday");
                sb.Append(
                    @", prev_mnth_adj, amt_bf, amt_cf, day_absent");
                sb.Append(@", shift_1, shift_2, shift_3, plench");
                sb.Append(
                    @", sk_increm, cas_increm, priv_increm, compen_increm ");
                sb.Append(@", OthLeave, OthIncrement, NetPaid, dd_no");
                sb.Append(@", br_code, dept, divisionId, Mode_Pay");
                sb.Append(@", SlipType, Freeze, PaidIn, SlipSrNo");
                sb.Append(@", TDSIdNo, DDDate, hraexempt, rpe");
                sb.Append(@", PFRemarks, clench, skench, otench");
                sb.Append(@", coench, BkStatId, dd_com, day_paid");
                sb.Append(@", not_hours, ProcessType, UnitID, CategoryID");
                sb.Append(@", GroupID, desigid, Batchid");
                sb.Append(@", ConvRate, WebFlag, ESICChallanId, PTChallanId");
                sb.Append(@", PFChallanId, L1, L1_increm, L1_ench");
                sb.Append(@", L2, L2_increm, L2_ench, L3");
                sb.Append(@", L3_increm, L3_ench, L4, L4_increm");
                sb.Append(@", L4_ench, L5, L5_increm, L5_ench");
                sb.Append(@", CurrencyId, P_Count, AdjustIn, SupSubType");
                sb.Append(@", SupType, Narration, ticket_no, GradeId, BranchId, DeptId");
                sb.Append(@", mda_point, plb_point, cri_point, processed, RedProc, ");

                // Generates a1..a60. With the two loops after it, every generated name is followed
                // by a comma, so emp_code can follow directly.
                for (var i = 0; i < 60; i++)
                {
                    sb.Append("a" + (i + 1));
                    sb.Append(", ");
                    sbVvalues.Append("? , ");
                }

                for (var i = 0; i < 60; i++)
                {
                    sb.Append("d" + (i + 1));
                    sb.Append(", ");
                    sbVvalues.Append("? , ");
                }

                // v1..v200 complete the 320 generated columns; the counts 60, 60 and 200 must
                // equal those in the parameter loops further down.
                for (var i = 0; i < 200; i++)
                {
                    sb.Append("v" + (i + 1));
                    sb.Append(", ");
                    sbVvalues.Append("? , ");
                }
                sb.Append(" emp_code");

                // mnth_year is listed only when it is non-zero. The same test guards its
                // placeholder and its parameter, so all three stay aligned; when it is zero the
                // column is left out of the insert.
                if (changedStructure.mnth_year != 0)
                {
                    sb.Append(", mnth_year ");
                }

                // UserID and EntryDate always close the column list, after the optional mnth_year.
                sb.Append(",UserID, EntryDate ");
                sb.Append(" )");
                sb.Append(" values ( ");
                // Placeholders for the 98 fixed columns, grouped like the column list: 2 + 16 + 2
                // + 40 + 3 + 24 + 6 + 5 = 98.
                sb.Append(" ? , ? ");
                sb.Append(", ? , ? , ? , ? ");
                sb.Append(", ? , ? , ? , ? ");
                sb.Append(", ? , ? , ? , ? ");
                sb.Append(", ? , ? , ? , ? ");
                sb.Append(", ? , ? ");
                sb.Append(", ? , ? , ? , ? ");
                sb.Append(", ? , ? , ? , ? ");
                sb.Append(", ? , ? , ? , ? ");
                sb.Append(", ? , ? , ? , ? ");
                sb.Append(", ? , ? , ? , ? ");
                sb.Append(", ? , ? , ? , ? ");
                sb.Append(", ? , ? , ? , ? ");
                sb.Append(", ? , ? , ? , ? ");
                sb.Append(", ? , ? , ? , ? ");
                sb.Append(", ? , ? , ? , ? ");
                sb.Append(", ? , ? , ? ");
                sb.Append(", ? , ? , ? , ? ");
                sb.Append(", ? , ? , ? , ? ");
                sb.Append(", ? , ? , ? , ? ");
                sb.Append(", ? , ? , ? , ? ");
                sb.Append(", ? , ? , ? , ? ");
                sb.Append(", ? , ? , ? , ? ");
                sb.Append(", ? , ? , ? , ? , ? , ? ");
                sb.Append(", ? , ? , ? , ? , ? , ");
                // Appends the 320 generated placeholders, each already followed by a comma, and
                // then the single ? for emp_code.
                sb.Append(sbVvalues.ToString());
                sb.Append("? ");

                if (changedStructure.mnth_year != 0)
                {
                    sb.Append(", ? ");
                }

                // The last two placeholders, for UserID and EntryDate.
                sb.Append(",?, ? ");

                sb.Append(" )");

                // SlipSrNo is set to 0 on the caller's object before binding, so every log row is
                // written with 0 in SlipSrNo.
                changedStructure.SlipSrNo = 0;

                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();

                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();

                // A null or empty month_daily is stored as database NULL rather than as an empty
                // string.
                if (string.IsNullOrEmpty(changedStructure.month_daily))
                    mCmd1.Parameters.Add("@month_daily", OleDbType.VarChar).Value = DBNull.Value;
                else
                    mCmd1.Parameters.Add("@month_daily", OleDbType.VarChar).Value = changedStructure.month_daily;

                mCmd1.Parameters.Add("@hr_rate", OleDbType.Double).Value = changedStructure.hr_rate;
                mCmd1.Parameters.Add("@basic", OleDbType.Double).Value = changedStructure.basic;
                mCmd1.Parameters.Add("@net_sal", OleDbType.Double).Value = changedStructure.net_sal;

                mCmd1.Parameters.Add("@year", OleDbType.Integer).Value = changedStructure.year;
                mCmd1.Parameters.Add("@mnth", OleDbType.Integer).Value = changedStructure.mnth;
                mCmd1.Parameters.Add("@wkly_off", OleDbType.Double).Value = changedStructure.wkly_off;
                mCmd1.Parameters.Add("@tot_day", OleDbType.Double).Value = changedStructure.tot_day;
                mCmd1.Parameters.Add("@day_present", OleDbType.Double).Value = changedStructure.day_present;
                mCmd1.Parameters.Add("@gr_code", OleDbType.VarChar).Value = changedStructure.objGrade.grade;
                mCmd1.Parameters.Add("@sk_leave", OleDbType.Double).Value = changedStructure.sk_leave;
                mCmd1.Parameters.Add("@priv_leave", OleDbType.Double).Value = changedStructure.priv_leave;
                mCmd1.Parameters.Add("@cas_leave", OleDbType.Double).Value = changedStructure.cas_leave;
                mCmd1.Parameters.Add("@compen_leave_enjoy", OleDbType.Double).Value = changedStructure.compen_leave_enjoy;
                mCmd1.Parameters.Add("@ot_hours", OleDbType.Double).Value = changedStructure.ot_hours;
                mCmd1.Parameters.Add("@ot_amount", OleDbType.Double).Value = changedStructure.ot_amount;
                mCmd1.Parameters.Add("@compen_leave_accrued", OleDbType.Double).Value =
                    changedStructure.compen_leave_accrued;
                mCmd1.Parameters.Add("@new_basic", OleDbType.Double).Value = changedStructure.new_basic;
                mCmd1.Parameters.Add("@leave_wo_pay", OleDbType.Double).Value = changedStructure.leave_wo_pay;
                mCmd1.Parameters.Add("@paid_holiday", OleDbType.Double).Value = changedStructure.paid_holiday;
                mCmd1.Parameters.Add("@prev_mnth_adj", OleDbType.Double).Value = changedStructure.prev_mnth_adj;
                mCmd1.Parameters.Add("@amt_bf", OleDbType.Double).Value = changedStructure.amt_bf;
                mCmd1.Parameters.Add("@amt_cf", OleDbType.Double).Value = changedStructure.amt_cf;
                mCmd1.Parameters.Add("@day_absent", OleDbType.Double).Value = changedStructure.day_absent;
                mCmd1.Parameters.Add("@shift_1", OleDbType.Double).Value = changedStructure.shift_1;
                mCmd1.Parameters.Add("@shift_2", OleDbType.Double).Value = changedStructure.shift_2;
                mCmd1.Parameters.Add("@shift_3", OleDbType.Double).Value = changedStructure.shift_3;
                mCmd1.Parameters.Add("@plench", OleDbType.Double).Value = changedStructure.PLEnch;
                mCmd1.Parameters.Add("@sk_increm", OleDbType.Double).Value = changedStructure.sk_increm;
                mCmd1.Parameters.Add("@cas_increm", OleDbType.Double).Value = changedStructure.cas_increm;
                mCmd1.Parameters.Add("@priv_increm", OleDbType.Double).Value = changedStructure.priv_increm;
                mCmd1.Parameters.Add("@compen_increm", OleDbType.Double).Value = changedStructure.compen_increm;
                mCmd1.Parameters.Add("@OthLeave", OleDbType.Double).Value = changedStructure.OthLeave;
                mCmd1.Parameters.Add("@OthIncrement", OleDbType.Double).Value = changedStructure.OthIncrement;
                mCmd1.Parameters.Add("@NetPaid", OleDbType.Double).Value = changedStructure.NetPaid;
                mCmd1.Parameters.Add("@dd_no", OleDbType.VarChar).Value = changedStructure.dd_no;
                mCmd1.Parameters.Add("@br_code", OleDbType.VarChar).Value = changedStructure.objBranch.branch;
                mCmd1.Parameters.Add("@dept", OleDbType.VarChar).Value = changedStructure.objDepartment.dept;
                mCmd1.Parameters.Add("@divisionId", OleDbType.Integer).Value = changedStructure.objDivision.DivisionId;
                mCmd1.Parameters.Add("@Mode_Pay", OleDbType.VarChar).Value = changedStructure.Mode_Pay;
                mCmd1.Parameters.Add("@SlipType", OleDbType.VarChar).Value = changedStructure.SlipType;
                mCmd1.Parameters.Add("@Freeze", OleDbType.VarChar).Value = changedStructure.Freeze;

                // Nullable ids such as PaidIn, and later the challan, currency and adjustment ids,
                // are written as database NULL when the property is null.
                if (changedStructure.PaidIn == null)
                    mCmd1.Parameters.Add("@PaidIn", OleDbType.Integer).Value = DBNull.Value;
                else
                    mCmd1.Parameters.Add("@PaidIn", OleDbType.Integer).Value = changedStructure.PaidIn;

                mCmd1.Parameters.Add("@SlipSrNo", OleDbType.Integer).Value = changedStructure.SlipSrNo;
                mCmd1.Parameters.Add("@TDSIdNo", OleDbType.VarChar).Value = changedStructure.TDSIdNo;

                // Both a null DDDate and DateTime.MinValue become NULL, so an unset date never
                // reaches the table as year 1.
                if (changedStructure.DDDate == null)
                    mCmd1.Parameters.Add("@DDDate", OleDbType.Date).Value = DBNull.Value;
                else if (changedStructure.DDDate == DateTime.MinValue)
                    mCmd1.Parameters.Add("@DDDate", OleDbType.Date).Value = DBNull.Value;
                else
                    mCmd1.Parameters.Add("@DDDate", OleDbType.Date).Value = changedStructure.DDDate;

                mCmd1.Parameters.Add("@hraexempt", OleDbType.Double).Value = changedStructure.hraexempt;
                mCmd1.Parameters.Add("@rpe", OleDbType.Double).Value = changedStructure.rpe;
                mCmd1.Parameters.Add("@PFRemarks", OleDbType.VarChar).Value = changedStructure.PFRemarks;
                mCmd1.Parameters.Add("@clench", OleDbType.Double).Value = changedStructure.CLEnch;
                mCmd1.Parameters.Add("@skench", OleDbType.Double).Value = changedStructure.skench;
                mCmd1.Parameters.Add("@otench", OleDbType.Double).Value = changedStructure.OTEnch;
                mCmd1.Parameters.Add("@coench", OleDbType.Double).Value = changedStructure.COEnch;
                mCmd1.Parameters.Add("@BkStatId", OleDbType.Integer).Value = changedStructure.BkStatId;
                mCmd1.Parameters.Add("@dd_com", OleDbType.Double).Value = changedStructure.dd_com;
                mCmd1.Parameters.Add("@day_paid", OleDbType.Double).Value = changedStructure.day_paid;
                mCmd1.Parameters.Add("@not_hours", OleDbType.Double).Value = changedStructure.not_hours;
                mCmd1.Parameters.Add("@ProcessType", OleDbType.VarChar).Value = changedStructure.ProcessType;
                mCmd1.Parameters.Add("@UnitID", OleDbType.Integer).Value = changedStructure.objEmpUnit.UnitID;
                mCmd1.Parameters.Add("@CategoryID", OleDbType.Integer).Value = changedStructure.objCategory.CategoryID;
                mCmd1.Parameters.Add("@GroupID", OleDbType.Integer).Value = changedStructure.objGroup.GroupID;
                mCmd1.Parameters.Add("@desigid", OleDbType.Integer).Value = changedStructure.objDesignation.DesigId;
                mCmd1.Parameters.Add("@Batchid", OleDbType.Integer).Value = changedStructure.objBatch.Batchid;
                mCmd1.Parameters.Add("@ConvRate", OleDbType.Double).Value = changedStructure.ConvRate;
                mCmd1.Parameters.Add("@WebFlag", OleDbType.TinyInt).Value = changedStructure.WebFlag;
                if (changedStructure.ESICChallanId == null)
                    mCmd1.Parameters.Add("@ESICChallanId", OleDbType.Integer).Value = DBNull.Value;
                else
                    mCmd1.Parameters.Add("@ESICChallanId", OleDbType.Integer).Value = changedStructure.ESICChallanId;

                if (changedStructure.PTChallanId == null)
                    mCmd1.Parameters.Add("@PTChallanId", OleDbType.Integer).Value = DBNull.Value;
                else
                    mCmd1.Parameters.Add("@PTChallanId", OleDbType.Integer).Value = changedStructure.PTChallanId;


                if (changedStructure.PFChallanId == null)
                    mCmd1.Parameters.Add("@PFChallanId", OleDbType.Integer).Value = DBNull.Value;
                else
                    mCmd1.Parameters.Add("@PFChallanId", OleDbType.Integer).Value = changedStructure.PFChallanId;

                mCmd1.Parameters.Add("@L1", OleDbType.Double).Value = changedStructure.L1;
                mCmd1.Parameters.Add("@L1_increm", OleDbType.Double).Value = changedStructure.L1_increm;
                mCmd1.Parameters.Add("@L1_ench", OleDbType.Double).Value = changedStructure.L1_ench;
                mCmd1.Parameters.Add("@L2", OleDbType.Double).Value = changedStructure.L2;
                mCmd1.Parameters.Add("@L2_increm", OleDbType.Double).Value = changedStructure.L2_increm;
                mCmd1.Parameters.Add("@L2_ench", OleDbType.Double).Value = changedStructure.L2_ench;
                mCmd1.Parameters.Add("@L3", OleDbType.Double).Value = changedStructure.L3;
                mCmd1.Parameters.Add("@L3_increm", OleDbType.Double).Value = changedStructure.L3_increm;
                mCmd1.Parameters.Add("@L3_ench", OleDbType.Double).Value = changedStructure.L3_ench;
                mCmd1.Parameters.Add("@L4", OleDbType.Double).Value = changedStructure.L4;
                mCmd1.Parameters.Add("@L4_increm", OleDbType.Double).Value = changedStructure.L4_increm;
                mCmd1.Parameters.Add("@L4_ench", OleDbType.Double).Value = changedStructure.L4_ench;
                mCmd1.Parameters.Add("@L5", OleDbType.Double).Value = changedStructure.L5;
                mCmd1.Parameters.Add("@L5_increm", OleDbType.Double).Value = changedStructure.L5_increm;
                mCmd1.Parameters.Add("@L5_ench", OleDbType.Double).Value = changedStructure.L5_ench;

                if (changedStructure.CurrencyId == null)
                    mCmd1.Parameters.Add("@CurrencyId", OleDbType.Integer).Value = DBNull.Value;
                else
                    mCmd1.Parameters.Add("@CurrencyId", OleDbType.Integer).Value = changedStructure.CurrencyId;

                mCmd1.Parameters.Add("@P_Count", OleDbType.TinyInt).Value = changedStructure.P_Count;

                if (changedStructure.AdjustIn == null)
                    mCmd1.Parameters.Add("@AdjustIn", OleDbType.Integer).Value = DBNull.Value;
                else
                    mCmd1.Parameters.Add("@AdjustIn", OleDbType.Integer).Value = changedStructure.AdjustIn;

                mCmd1.Parameters.Add("@SupSubType", OleDbType.VarChar).Value = changedStructure.SupSubType;
                mCmd1.Parameters.Add("@SupType", OleDbType.VarChar).Value = changedStructure.SupType;
                mCmd1.Parameters.Add("@Narration", OleDbType.VarChar).Value = changedStructure.Narration;
                mCmd1.Parameters.Add("@ticket_no", OleDbType.Integer).Value = changedStructure.ticket_no;
                mCmd1.Parameters.Add("@GradeId", OleDbType.Integer).Value = changedStructure.objGrade.GradeId;
                mCmd1.Parameters.Add("@BranchId", OleDbType.Integer).Value = changedStructure.objBranch.BranchId;
                mCmd1.Parameters.Add("@DeptId", OleDbType.Integer).Value = changedStructure.objDepartment.DeptId;
                mCmd1.Parameters.Add("@mda_point", OleDbType.Double).Value = changedStructure.mda_point;
                mCmd1.Parameters.Add("@plb_point", OleDbType.Double).Value = changedStructure.plb_point;
                mCmd1.Parameters.Add("@cri_point", OleDbType.Double).Value = changedStructure.cri_point;

                // An empty processed flag becomes 'N' when the class-level tabName is suplimen in
                // any letter case, and NULL for any other table name; a non-empty flag is logged
                // as it is.
                if (string.IsNullOrEmpty(changedStructure.processed))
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
                else
                    mCmd1.Parameters.Add("@processed", OleDbType.VarChar).Value = changedStructure.processed;

                mCmd1.Parameters.Add("@RedProc", OleDbType.TinyInt).Value = changedStructure.RedProc;


                // Each a, d and v value is read by reflection from the property of the same name,
                // so the type must expose all of them; otherwise GetProperty returns null and the
                // call throws into the catch. The value is turned into text, with null giving an
                // empty string, and parsed by Conversion.Val, which reads the leading number:
                // 1250.5 stays 1250.5 and an empty string becomes 0.
                for (var i = 0; i < 60; i++)
                {
                    mCmd1.Parameters.Add("@a" + (i + 1), OleDbType.Double).Value =
                        Conversion.Val(changedStructure.GetType().GetProperty("a" + (i + 1)).GetValue(changedStructure) + "");
                }

                for (var i = 0; i < 60; i++)
                {
                    mCmd1.Parameters.Add("@d" + (i + 1), OleDbType.Double).Value =
                        Conversion.Val(changedStructure.GetType().GetProperty("d" + (i + 1)).GetValue(changedStructure) + "");
                }

                for (var i = 0; i < 200; i++)
                {
                    mCmd1.Parameters.Add("@v" + (i + 1), OleDbType.Double).Value =
                        Conversion.Val(changedStructure.GetType().GetProperty("v" + (i + 1)).GetValue(changedStructure) + "");
                }

                // emp_code is added after the 320 generated parameters, matching its place after
                // v200 in the column list.
                mCmd1.Parameters.Add("@emp_code", OleDbType.Integer).Value = changedStructure.objEmployee.emp_code;

                if (changedStructure.mnth_year != 0)
                {
                    mCmd1.Parameters.Add("@mnth_year", OleDbType.Integer).Value = changedStructure.mnth_year;
                }

                // UserID and EntryDate record who wrote the log row and when, using the local
                // clock at insert time.
                mCmd1.Parameters.Add("@UserId", OleDbType.Integer).Value = objSpineUserIdentity.UserId;
                mCmd1.Parameters.Add("@EntryDate", OleDbType.Date).Value = DateTime.Now;

                // With a caller-supplied transaction, the insert commits or rolls back together
                // with the caller's other work; otherwise it is sent directly through objDB.
                if (objDBTrans != null)
                {
                    objDBTrans.ExecTrans(mCmd1.CommandText, mCmd1.Parameters);
                }
                else
                {
                    objDB.ExecNonQuery(mCmd1.CommandText, mCmd1.Parameters);
                }
            }
            catch (Exception ex)
            {
                // Failures are logged under the type named by MYNAMESPACE and are not rethrown, so
                // the caller carries on as if the log row had been written.
                var currentType = Type.GetType(MYNAMESPACE);

                ExceptionHandler.ExceptionLog("Cannot Save Salary Structure Log.", ex, currentType,
                    ExceptionHandler.ExceptionType.LogException);
            }
        }

        /// <summary>
        /// Resets an attendance batch for another salary run. It replaces the batch's Atten_Basket
        /// rows with fresh copies from atten, raises their process counter and records two progress
        /// stages, all in one transaction on objDB. It returns an empty string on success and 'Some
        /// Error Occured' on any failure, reporting the failure this way instead of throwing.
        /// </summary>
        public string StartReprocess(BatchMast batchMast)
        {
            var msg = "";

            try
            {
                // batchMastDB saves the progress stages inside the open transaction; userLogDB is
                // used only after the commit.
                var batchMastDB = new BatchMastDB(mCompanyCode, objSpineUserIdentity);
                var userLogDB = new UserLogDB(mCompanyCode);

                // The transaction opens before the first command so that the delete, the copy and
                // the update can be undone together.
                objDB.BeginTrans();
                DBCommon.GetCommand(ref mCmd1);

                sb = new StringBuilder();

                mCmd1.Parameters.Clear();

                var result = 0;

                // Rows are chosen by Batchid and by a paidin equal to the batch's mnth_year.
                sb.Append(" DELETE Atten_Basket WHERE Batchid = ? AND paidin = ? ");

                // These two parameters stay in mCmd1.Parameters and are reused unchanged by the
                // copy and the update below, each of which has the same two ? markers in the same
                // order.
                mCmd1.Parameters.Add("@BatchId", OleDbType.Integer).Value = batchMast.Batchid;
                mCmd1.Parameters.Add("@Paidin", OleDbType.Integer).Value = batchMast.mnth_year;

                mCmd1.CommandText = sb.ToString();

                result = objDB.ExecTrans(mCmd1.CommandText, mCmd1.Parameters);

                // Zero deleted rows also aborts: if the batch has no rows in Atten_Basket, the
                // transaction is rolled back and the error text is returned.
                if (result <= 0)
                {
                    objDB.RollbackTrans(true);
                    
                    msg = "Some Error Occured";
                    return msg;
                }

                // The same column list is used on both sides of INSERT ... SELECT, so each value
                // lands in the column of the same name.
                var columns = GetColumns();

                sb = new StringBuilder();

                sb.Append(string.Format(" INSERT INTO Atten_Basket ({0}) ", columns));
                sb.Append(string.Format(" SELECT {0} FROM atten ", columns));
                sb.Append(" WHERE Batchid = ? AND paidin = ? ");
                
                mCmd1.CommandText = sb.ToString();

                result = objDB.ExecTrans(mCmd1.CommandText, mCmd1.Parameters);

                // Zero copied rows means atten holds nothing for this batch and month; the delete
                // above is rolled back with it, leaving the basket as it was.
                if (result <= 0)
                {
                    objDB.RollbackTrans(true);
                    
                    msg = "Some Error Occured";
                    return msg;
                }

                sb.Clear();

                // Every copied row gets its P_Count raised by one, with NULL counted as 0 (NULL
                // becomes 1 and 2 becomes 3), and its processed flag reset to 'N'.
                sb.Append(" UPDATE Atten_Basket SET P_Count = ISNULL(P_Count,0) + 1, processed ='N' WHERE Batchid = ? AND  paidin = ? ");

                result = objDB.ExecTrans(sb.ToString(), mCmd1.Parameters);

                if (result <= 0)
                {
                    objDB.RollbackTrans(true);
                    
                    msg = "Some Error Occured";
                    return msg;
                }

                // The run number counts the earlier AttInBasket stages in lstSalaryProgress, plus
                // one. For example, with two such stages already listed, both new entries are
                // named with #3.
                var processCount = batchMast.lstSalaryProgress.Where(x => x.ProcessStage == (byte)SalaryProcessName.AttInBasket).Count() + 1;

                var objSalaryProgress = new SalaryProgress();
                // BatchId is left at 0 here; the batch itself is passed to SaveSalaryProgress
                // alongside the entry.
                objSalaryProgress.BatchId = 0;
                objSalaryProgress.ProcessStage = (byte)SalaryProcessName.AttInBasket;
                objSalaryProgress.ProcessName = SalaryProcessName.AttInBasket.GetStringValue() + string.Format(" #{0}", processCount);
                objSalaryProgress.ProcessStatus = (byte)Status.Saved;
                objSalaryProgress.LastModified = DateTime.Now;

                result = batchMastDB.SaveSalaryProgress(objSalaryProgress, batchMast, objDB);

                // SaveSalaryProgress results are tested with < 0, unlike the row counts above, so
                // a result of 0 still counts as success.
                if (result < 0)
                {
                    objDB.RollbackTrans(true);
                    
                    msg = "Some Error Occured";
                    return msg;
                }

                objSalaryProgress = new SalaryProgress();
                objSalaryProgress.BatchId = 0;
                objSalaryProgress.ProcessStage = (byte)SalaryProcessName.InitializeSalaryStructure;
                objSalaryProgress.ProcessName = SalaryProcessName.InitializeSalaryStructure.GetStringValue() + string.Format(" #{0}", processCount);
                objSalaryProgress.ProcessStatus = (byte)Status.Saved;
                // The second stage is stamped at least one second after the first, so its
                // LastModified is later than the first entry's.
                objSalaryProgress.LastModified = DateTime.Now.AddSeconds(1);

                result = batchMastDB.SaveSalaryProgress(objSalaryProgress, batchMast, objDB);

                if (result < 0)
                {
                    objDB.RollbackTrans(true);
                    
                    msg = "Some Error Occured";
                    return msg;
                }

                // The commit comes before the user log, so the audit entry is written outside the
                // transaction and only after the reprocess is saved.
                objDB.CommitTrans(true);

                var userLog = new UserLog();
                userLog.UserId = objSpineUserIdentity.UserId;
                userLog.EntryTime = DateTime.Now;
                userLog.ModuleId = "Batch Process";
                userLog.ActionId = 2;
                // Remarks record the month-year and the batch code that were reprocessed.
                userLog.Remarks = string.Format("Reprocess started for Month Year: {0} and Batch: {1}", batchMast.mnth_year, batchMast.BatchCode);

                userLogDB.Save(userLog);

                msg = "";
            }
            catch (Exception ex)
            {
                // Any exception, from the SQL steps, GetColumns or the user log, lands here;
                // RollbackTrans is called and only the generic error text is returned, with the
                // exception details dropped.
                objDB.RollbackTrans(true);

                msg = "Some Error Occured";
            }

            return msg;
        }

        /// <summary>
        /// Builds the comma-separated column list used on both sides of the reprocess copy: fixed
        /// columns from emp_code to mda_point, then a1..a60, d1..d60 and v1..v200, then plb_point,
        /// cri_point, RedProc and processed. The order need not match the emppay_log insert,
        /// because INSERT ... SELECT pairs the two sides by position within this one list.
        /// </summary>
        private string GetColumns()
        {
            try
            {
                var sb = new StringBuilder();

                sb.Append(@"emp_code,month_daily,hr_rate,basic,net_sal,year,mnth,wkly_off,tot_day,day_present,gr_code,");
                sb.Append(@"sk_leave,priv_leave,cas_leave,compen_leave_enjoy,ot_hours,ot_amount,compen_leave_accrued,");
                sb.Append(@"new_basic,mnth_year,leave_wo_pay,paid_holiday,prev_mnth_adj,amt_bf,amt_cf,day_absent,");
                sb.Append(@"shift_1,shift_2,shift_3,plench,sk_increm,cas_increm,priv_increm,compen_increm,");
                sb.Append(@"OthLeave,OthIncrement,NetPaid,dd_no,br_code,dept,divisionId,Mode_Pay,SlipType,Freeze,");
                sb.Append(@"PaidIn,SlipSrNo,TDSIdNo,DDDate,hraexempt,rpe,PFRemarks,clench,skench,otench,coench,");
                sb.Append(@"BkStatId,dd_com,day_paid,not_hours,ProcessType,UnitID,CategoryID,GroupID,WebFlag,Batchid,");
                sb.Append(@"ConvRate,desigid,ESICChallanId,PTChallanId,PFChallanId,L1,L1_increm,L1_ench,L2,L2_increm,");
                sb.Append(@"L2_ench,L3,L3_increm,L3_ench,L4,L4_increm,L4_ench,L5,L5_increm,L5_ench,CurrencyId,P_Count,");
                sb.Append(@"AdjustIn,SupSubType,SupType,Narration,ticket_no,GradeId,DeptId,BranchId,mda_point,");

                // Each generated name is followed by ', ', so after v200 the list runs straight
                // into plb_point and ends without a trailing comma.
                for (var i = 0; i < 60; i++)
                {
                    sb.Append("a" + (i + 1));
                    sb.Append(", ");
                }

                for (var i = 0; i < 60; i++)
                {
                    sb.Append("d" + (i + 1));
                    sb.Append(", ");
                }

                for (var i = 0; i < 200; i++)
                {
                    sb.Append("v" + (i + 1));
                    sb.Append(", ");
                }
                sb.Append("plb_point,cri_point,RedProc,processed");

                return sb.ToString();
            }
            catch(Exception ex)
            {
                // The exception is rethrown unchanged, so the catch in StartReprocess handles it.
                throw;
            }
        }

        #endregion

    }
}
