/*
 * Builds or refreshes one month's salary working set in Atten_Basket for the employees selected by
 * the current filters, driven entirely by GenerateSalaryData. The method first copies pay into
 * EMPPAYHIS and inserts missing employees from empinfo and emppay. It then drops rows outside the
 * filters, restores each employee's existing history row, and stamps rows with the batch GUID in
 * PFRemarks. Once a row is stamped, every later step filters on that GUID, so only this batch's
 * rows are touched. The remaining steps load leave opening balances, fill default attendance days,
 * work out days lost to joining or resigning inside the month, and derive day_paid. Work shares
 * class state: mCmd1 carries the positional parameters, objDB runs each statement, and dr holds
 * the open reader. On an exception, rows carrying the GUID are deleted from both tables.
 */
using SylaTec;
using PelriZa;
using SpinePayCommon.BO;
using SpinePayCommon.DAL;
using DraroTro.BO.Salary;
using DraroTro.DAL;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Data.OleDb;
using System.Data.Common;
using SpineDBHelper;

namespace DaldeNix.DAL
{
    public partial class SalaryProcessDB
    {
        /// <summary>
        /// Method to generate salary data first time and on sheet refresh.
        /// </summary>        
        /// <param name="mnth">current month that user is set by default (not system date).</param>
        /// <param name="yr">current year that user is set by default (not system date).</param>
        /// <returns>boolean value to indicate success and failure.</returns>
        public bool GenerateSalaryData(byte mnth, int yr, SpineDBHelper.SpinePayFilters.EmpSettleType SettledEmp,
                                            string GU_BatchId, int batchId, ref string ErrorMsg)
        {
            // boolVal is set to false only by the outer catch; every other failure returns false
            // directly. When CheckBatchAlreadyExists reports that GU_BatchId is already present,
            // nothing runs and the method returns true.
            bool boolVal = true;
            string SQLString = string.Empty;
            SalaryMonthDB objSalaryMonthDB;
            // intCount is reused. It first holds the count of changed salary structures, then the
            // result of PushEmpPayToEmpPayHis, and after that the affected-row count of each step
            // for the log.
            int intCount = 0;
            StringBuilder sb = new StringBuilder();

            try
            {
                sb.Clear();
                // mCmd1 is prepared once. From here on, its Parameters collection is cleared and
                // refilled before each statement and handed to objDB, so nothing from one step may
                // carry over into the next.
                DBCommon.GetCommand(ref mCmd1);

                if (!CheckBatchAlreadyExists(GU_BatchId))
                {
                    // Get one month information
                    objSalaryMonthDB = new SalaryMonthDB(mCompanyCode);
                    // objSalaryMonth is a class field, not a local. The month it holds (mnth,
                    // year, mnth_year, the period dates, tot_day and the holiday counts) feeds
                    // nearly every statement below.
                    objSalaryMonth = objSalaryMonthDB.GetItem(mnth, yr);

                    // A null result or a mnth_year of zero or less ends the run with "Cannot fetch
                    // month for this batch." Nothing has been written by then.
                    if ((objSalaryMonth != null) && objSalaryMonth.mnth_year > 0)
                    {
                        // Salary structure is modified after this batch revised, so revise salary batch.
                        if ((objSalaryMonthDB.GetMaxMonthYear() == objSalaryMonth.mnth_year))
                        {
                            intCount = 0;
                            SalaryStructureDB objSalaryStrDB = new SalaryStructureDB(SalaryStructure.SalaryPayType.Monthly, objSpineUserIdentity);
                            // A nonzero count from GetEmpStructureChanged for this batch and month
                            // sends control to the else branch. That branch asks for the salary
                            // structures to be saved first and returns false.
                            intCount = objSalaryStrDB.GetEmpStructureChanged(batchId, objSalaryMonth.mnth_year);
                        }

                        if (intCount == 0)
                        {
                            byte bytTotDays = 0;
                            bool DefaultDaysZero = false;

                            AppSetUpDB objAppSetUPDB = new AppSetUpDB(mCompanyCode);
                            AppSetUp objAppSetUp = new AppSetUp();

                            objAppSetUp = objAppSetUPDB.GetItem("Process", "ProcTotDays");
                            // Convert.ToByte throws on a setup value that is not a whole number
                            // from 0 to 255. The outer catch handles that. bytTotDays later
                            // decides whether step P18 runs: it runs for any value other than 1.
                            bytTotDays = Convert.ToByte(objAppSetUp.SetupValue);
                            objAppSetUp = objAppSetUPDB.GetItem("Process", "DefaultDaysZeroForAttendance");
                            // Val reads the leading number of the setup text, and the appended ""
                            // turns null into an empty string. So "1" gives true, while an empty
                            // or non-numeric value gives 0 and therefore false.
                            // Convert.ToBoolean(double) is true for any nonzero number.
                            DefaultDaysZero = Convert.ToBoolean(Microsoft.VisualBasic.Conversion.Val(objAppSetUp.SetupValue + ""));
                            // The log folder is ProcessLogPath followed by mnth_year, mapped
                            // through HttpContext.Current. This line therefore needs a live web
                            // request; without one, Current is null and the outer catch is
                            // reached.
                            string logFilePath = System.Web.HttpContext.Current.Server.MapPath(string.Format("{0}/{1}/", ProcessLogPath, objSalaryMonth.mnth_year));
                            // These employee codes are excluded from steps P16 to P23, but only
                            // when DefaultDaysZero is on and the list is non-empty. They are
                            // written into the SQL as a literal comma-separated list, not as
                            // parameters.
                            List<string> alreadyReleasedEmp = SalaryProcessedEmployeeList(batchId);
                            ExceptionHandler.ProcessLogInFile(logFilePath, GU_BatchId, "GenerateSalaryData method execution started.");


                            // Step P1 copies pay into EMPPAYHIS for the month before anything
                            // touches Atten_Basket. A negative return stops the run here, so no
                            // basket rows are created for a failed push.
                            intCount = PushEmpPayToEmpPayHis(objSalaryMonth, SettledEmp, 0, "emppayHis", objSalaryMonth.mnth_year);

                            if (intCount < 0) { ErrorMsg = "Failed to push data in EmppayHis for all employees."; return false; }

                            ExceptionHandler.ProcessLogInFile(logFilePath, GU_BatchId, String.Format("P1 executed successfully, {0} records affected.", intCount));

                            sb.Clear();
                            mCmd1.Parameters.Clear();
                            // The column list must match the SELECT list below position by
                            // position. Both sides therefore call GetColForSql with identical
                            // arguments for the a, d and v column groups. Changing one call
                            // without the other shifts every later column.
                            sb.Append(" Insert into atten_Basket (mnth, year, mnth_year, emp_code, gr_code, month_daily, basic, new_basic,");
                            sb.Append(" Batchid, br_code,dept,divisionId,desigid,GroupId,UnitID,CategoryID,Mode_Pay, CurrencyId,");
                            sb.Append(" Freeze, PaidIn, SlipSrNo, SlipType, dd_no, TDSIdNo, ");
                            sb.Append(SalaryStructureDB.GetColForSql("a", "", false, "", "", false, 1, "", false, false));
                            sb.Append(",");
                            sb.Append(SalaryStructureDB.GetColForSql("d", "", false, "", "", false, 1, "", false, false));
                            sb.Append(",");
                            sb.Append(SalaryStructureDB.GetColForSql("v", "", false, "", "", false, 1, "", false, false));
                            sb.Append(",");

                            sb.Append(" P_Count, AdjustIn, SupSubType, net_sal, netpaid,");
                            sb.Append(" SupType, Narration, ticket_no, GradeId, BranchId, DeptId, ot_hours, ");

                            sb.Append(" cri_point, mda_point, plb_point) ");

                            sb.Append(" Select ");
                            // mnth, year and mnth_year are written as literal numbers into the
                            // SELECT, not bound as parameters. This keeps the only placeholder in
                            // this statement the one inside the NOT IN subquery.
                            sb.Append(objSalaryMonth.mnth);
                            sb.Append(",");
                            sb.Append(objSalaryMonth.year);
                            sb.Append(",");
                            sb.Append(objSalaryMonth.mnth_year);
                            sb.Append(",");
                            sb.Append(" empinfo.emp_code, empinfo.gr_code, month_daily, basic, new_basic, ");
                            // An empty string is inserted for Batchid here. The real batch id is
                            // written later, in P5, together with the PFRemarks stamp.
                            sb.Append(" '',");
                            sb.Append(" empinfo.br_code, empinfo.dept, empinfo.divisionId, empinfo.desigid,");
                            sb.Append(" empinfo.GroupId, empinfo.UnitID, empinfo.CategoryID, Mode_Pay, CurrencyId,");
                            sb.Append(" emppay.Freeze, PaidIn, SlipSrNo, SlipType, dd_no, TDSIdNo, ");
                            sb.Append(SalaryStructureDB.GetColForSql("a", "", false, "", "", false, 1, "", false, false));
                            sb.Append(",");
                            sb.Append(SalaryStructureDB.GetColForSql("d", "", false, "", "", false, 1, "", false, false));
                            sb.Append(",");
                            sb.Append(SalaryStructureDB.GetColForSql("v", "", false, "", "", false, 1, "", false, false));
                            sb.Append(",");
                            sb.Append(" emppay.P_Count, emppay.AdjustIn, emppay.SupSubType, emppay.net_sal, emppay.netpaid,");
                            sb.Append(" emppay.SupType, emppay.Narration, empinfo.ticket_no, empinfo.GradeId, empinfo.BranchId, empinfo.DeptId, 0 as ot_hours, ");

                            // The month-level cri, da and plb values go into the cri_point,
                            // mda_point and plb_point columns in that order. Every inserted row
                            // receives the same three numbers.
                            sb.Append(string.Format(" {0}, {1},{2} ", objSalaryMonth.cri, objSalaryMonth.da, objSalaryMonth.plb));

                            sb.Append(" FROM empinfo INNER JOIN emppay ON empinfo.emp_code = emppay.emp_code");
                            // The NOT IN subquery means a refresh inserts only employees who have
                            // no row for this mnth_year yet. Existing rows keep their data and are
                            // never duplicated.
                            sb.Append(" AND empinfo.emp_code NOT IN (SELECT Atten_Basket.emp_code FROM Atten_Basket WHERE Atten_Basket.mnth_year = ?) ");
                            sb.Append(" WHERE 1=1 ");
                            // OleDb binds parameters by position, not by name. This value must be
                            // added before BuildCurrentEmpCond runs, because that helper receives
                            // mCmd1 by ref. Any parameters it adds will sit after this one,
                            // matching their later placeholders in the text.
                            mCmd1.Parameters.Add("@mnth_year1", OleDbType.Integer).Value = objSalaryMonth.mnth_year;
                            sb.Append(SpineDBHelper.SpinePayFilters.BuildStdCondition(objStandardFilters, objSpineUserIdentity, "empinfo"));
                            sb.Append(SpineDBHelper.SpinePayFilters.BuildCurrentEmpCond(ref mCmd1, Convert.ToDateTime(objSalaryMonth.DtFrom1), Convert.ToDateTime(objSalaryMonth.DtTo1), SettledEmp, "", false));

                            intCount = objDB.ExecNonQuery(sb.ToString(), mCmd1.Parameters);

                            ExceptionHandler.ProcessLogInFile(logFilePath, GU_BatchId, String.Format("P2 executed successfully, {0} records affected.", intCount));

                            /// remove invalid employee records, who are not belong to any filter.
                            mCmd1.Parameters.Clear();
                            mCmd1.Parameters.Add("@mnth_year1", OleDbType.Integer).Value = objSalaryMonth.mnth_year;
                            sb.Clear();
                            sb.Append(" DELETE FROM Atten_Basket WHERE 1=1  ");
                            sb.Append(" AND Atten_Basket.emp_code  NOT IN (SELECT Atten_Basket.emp_code FROM Atten_Basket INNER JOIN empinfo ");
                            sb.Append(" ON empinfo.emp_code = Atten_Basket.emp_code And Atten_Basket.mnth_year = ? ");
                            sb.Append(" WHERE 1=1 ");
                            sb.Append(SpineDBHelper.SpinePayFilters.BuildStdCondition(objStandardFilters, objSpineUserIdentity, "empinfo"));
                            sb.Append(" OR (1=1 ");
                            sb.Append(SpineDBHelper.SpinePayFilters.BuildCurrentEmpCond(ref mCmd1, Convert.ToDateTime(objSalaryMonth.DtFrom1), Convert.ToDateTime(objSalaryMonth.DtTo1), SettledEmp, "", false));
                            sb.Append(")) ");
                            // This second placeholder restricts the delete to the current month,
                            // so rows belonging to other months are never removed. Its parameter
                            // is added after the filter helper so the positional order matches the
                            // text.
                            sb.Append(" AND Atten_Basket.mnth_year = ? ");
                            mCmd1.Parameters.Add("@mnth_year2", OleDbType.Integer).Value = objSalaryMonth.mnth_year;
                            intCount = objDB.ExecNonQuery(sb.ToString(), mCmd1.Parameters);

                            ExceptionHandler.ProcessLogInFile(logFilePath, GU_BatchId, String.Format("P3 executed successfully, {0} records affected.", intCount));


                            /// Restore salary components of employee if he exists already in the same month.***/
                            sb.Clear();
                            mCmd1.Parameters.Clear();
                            List<string> salColList = null;
                            try
                            {
                                // This reader returns each employee's existing EMPPAYHIS row for
                                // the month, limited to employees now in the basket under the same
                                // filters. Ordering by gradeid lets the loop fetch the grade's
                                // column list only when the grade changes.
                                sb.Append(" SELECT EMPPAYHIS.*, empinfo.gradeid FROM EMPPAYHIS INNER JOIN EMPINFO ");
                                sb.Append(" ON EMPPAYHIS.emp_code = empinfo.emp_code ");
                                sb.Append(" WHERE EMPPAYHIS.EMP_CODE IN ");
                                sb.Append(" (SELECT Atten_Basket.emp_code from Atten_Basket inner join empinfo  ");
                                sb.Append(" ON Atten_Basket.emp_code = empinfo.emp_code ");
                                sb.Append(" WHERE 1 = 1  ");
                                sb.Append(SpineDBHelper.SpinePayFilters.BuildStdCondition(objStandardFilters, objSpineUserIdentity, "empinfo"));
                                sb.Append(SpineDBHelper.SpinePayFilters.BuildCurrentEmpCond(ref mCmd1, Convert.ToDateTime(objSalaryMonth.DtFrom1), Convert.ToDateTime(objSalaryMonth.DtTo1), SettledEmp, "", false));
                                sb.Append(" AND Atten_Basket.mnth_year = ? )");
                                sb.Append(" AND EMPPAYHIS.mnth_year = ? ");
                                sb.Append(" order by empinfo.gradeid, EMPPAYHIS.emp_code ");
                                mCmd1.Parameters.Add("@mnth_year1", OleDbType.Integer).Value = objSalaryMonth.mnth_year;
                                mCmd1.Parameters.Add("@mnth_year2", OleDbType.Integer).Value = objSalaryMonth.mnth_year;
                                // dr is the shared reader field. It is also closed in the finally
                                // block, so a reader left open by an exception is still released.
                                dr = objDB.ExecReader(sb.ToString(), mCmd1.Parameters);

                                // grdid starts at 0. A row whose gradeid reads as 0 never triggers
                                // the lookup, so if such rows come first, salColList is still null
                                // and only the fixed fields are written for them.
                                int grdid = 0;
                                intCount = 0; SalaryColumnDB objSalColDB;
                                objSalColDB = new SalaryColumnDB(mCompanyCode, objSpineUserIdentity);

                                if (dr != null)
                                {
                                    if (dr.HasRows)
                                    {
                                        int Rec_Count = 0;
                                        while (dr.Read())
                                        {
                                            // Each history row produces its own UPDATE. The fixed
                                            // SET list below holds 45 placeholders, and the
                                            // parameters added right after must follow the same
                                            // order, because OleDb matches them by position.
                                            sb.Clear();
                                            sb.Append(" Update Atten_basket set ");
                                            sb.Append(" AdjustIn = ? ,amt_bf = ? ,amt_cf = ? ,basic = ? ,Batchid = ? ,");
                                            sb.Append(" BkStatId = ? ,br_code = ? ,BranchId = ? ,CategoryID = ? ,ConvRate = ? ,");
                                            sb.Append(" cri_point = ? ,CurrencyId = ? ,dd_com = ? ,dd_no = ? ,DDDate = ? ,");
                                            sb.Append(" dept = ? ,DeptId = ? ,desigid = ? ,divisionId = ? , ESICChallanId = ? , ");
                                            sb.Append(" Freeze = ? , SlipSrNo = ? , SlipType = ? , PaidIn = ? ,");
                                            sb.Append(" gr_code = ? ,GradeId = ? ,GroupID = ?,");
                                            sb.Append(" hraexempt = ? ,mda_point = ? ,mnth = ? , Mode_Pay = ?,");
                                            sb.Append(" month_daily = ? ,Narration = ? ,net_sal = ? ,NetPaid = ? ,new_basic = ?,");
                                            sb.Append(" ot_amount = ? ,P_Count = ? ,PFChallanId = ? ,");
                                            sb.Append(" plb_point = ? ,prev_mnth_adj = ? ,ProcessType = ? ,PTChallanId = ? ,");
                                            sb.Append(" SupSubType = ? ,SupType = ? ,TDSIdNo = ? ,ticket_no = ?, ");
                                            sb.Append(" UnitID = ? , WebFlag = ? ,year = ?, rpe = ? ");

                                            mCmd1.Parameters.Clear();

                                            // Val turns null or text into a number, treating a
                                            // missing value as 0. Convert.ToInt32 then rounds half
                                            // to even: a stored 2.5 becomes 2 and 3.5 becomes 4.
                                            mCmd1.Parameters.Add("@AdjustIn", OleDbType.Integer).Value = Convert.ToInt32(Microsoft.VisualBasic.Conversion.Val(dr["AdjustIn"] + ""));
                                            mCmd1.Parameters.Add("@amt_bf", OleDbType.Double).Value = Microsoft.VisualBasic.Conversion.Val(dr["amt_bf"] + "");
                                            mCmd1.Parameters.Add("@amt_cf", OleDbType.Double).Value = Microsoft.VisualBasic.Conversion.Val(dr["amt_cf"] + "");
                                            mCmd1.Parameters.Add("@basic", OleDbType.Double).Value = Microsoft.VisualBasic.Conversion.Val(dr["basic"] + "");
                                            mCmd1.Parameters.Add("@Batchid", OleDbType.Integer).Value = Convert.ToInt32(Microsoft.VisualBasic.Conversion.Val(dr["Batchid"] + ""));
                                            mCmd1.Parameters.Add("@BkStatId", OleDbType.Integer).Value = Convert.ToInt32(Microsoft.VisualBasic.Conversion.Val(dr["BkStatId"] + ""));
                                            // String fields become an empty string when null,
                                            // because of the appended "". The original null is not
                                            // restored.
                                            mCmd1.Parameters.Add("@br_code", OleDbType.VarChar).Value = Convert.ToString(dr["br_code"] + "");
                                            mCmd1.Parameters.Add("@BranchId", OleDbType.Integer).Value = Convert.ToInt32(Microsoft.VisualBasic.Conversion.Val(dr["BranchId"] + ""));
                                            mCmd1.Parameters.Add("@CategoryID", OleDbType.Integer).Value = Convert.ToInt32(Microsoft.VisualBasic.Conversion.Val(dr["CategoryID"] + ""));
                                            mCmd1.Parameters.Add("@ConvRate", OleDbType.Double).Value = Microsoft.VisualBasic.Conversion.Val(dr["ConvRate"] + "");
                                            mCmd1.Parameters.Add("@cri_point", OleDbType.Double).Value = Microsoft.VisualBasic.Conversion.Val(dr["cri_point"] + "");
                                            mCmd1.Parameters.Add("@CurrencyId", OleDbType.Integer).Value = Convert.ToInt32(Microsoft.VisualBasic.Conversion.Val(dr["CurrencyId"] + ""));
                                            mCmd1.Parameters.Add("@dd_com", OleDbType.Double).Value = Microsoft.VisualBasic.Conversion.Val(dr["dd_com"] + "");
                                            mCmd1.Parameters.Add("@dd_no", OleDbType.VarChar).Value = Convert.ToString(dr["dd_no"] + "");
                                            // DDDate is the one field that passes DBNull through
                                            // unchanged. A null date stays null instead of
                                            // becoming a default date.
                                            mCmd1.Parameters.Add("@DDDate", OleDbType.Date).Value = (dr["DDDate"] == DBNull.Value) ? dr["DDDate"] : Convert.ToDateTime(dr["DDDate"]);
                                            mCmd1.Parameters.Add("@dept", OleDbType.VarChar).Value = Convert.ToString(dr["dept"] + "");
                                            mCmd1.Parameters.Add("@DeptId", OleDbType.Integer).Value = Convert.ToInt32(Microsoft.VisualBasic.Conversion.Val(dr["DeptId"] + ""));
                                            mCmd1.Parameters.Add("@desigid", OleDbType.Integer).Value = Convert.ToInt32(Microsoft.VisualBasic.Conversion.Val(dr["desigid"] + ""));
                                            mCmd1.Parameters.Add("@divisionId", OleDbType.Integer).Value = Convert.ToInt32(Microsoft.VisualBasic.Conversion.Val(dr["divisionId"] + ""));
                                            mCmd1.Parameters.Add("@ESICChallanId", OleDbType.Integer).Value = Convert.ToInt32(Microsoft.VisualBasic.Conversion.Val(dr["ESICChallanId"] + ""));
                                            mCmd1.Parameters.Add("@Freeze", OleDbType.VarChar).Value = Convert.ToString(dr["Freeze"] + "");
                                            mCmd1.Parameters.Add("@SlipSrNo", OleDbType.Integer).Value = Convert.ToInt32(Microsoft.VisualBasic.Conversion.Val(dr["SlipSrNo"] + ""));
                                            mCmd1.Parameters.Add("@SlipType", OleDbType.VarChar).Value = Convert.ToString(dr["SlipType"] + "");
                                            mCmd1.Parameters.Add("@PaidIn", OleDbType.Integer).Value = Convert.ToInt32(Microsoft.VisualBasic.Conversion.Val(dr["PaidIn"] + ""));
                                            mCmd1.Parameters.Add("@gr_code", OleDbType.VarChar).Value = Convert.ToString(dr["gr_code"] + "");
                                            mCmd1.Parameters.Add("@GradeId", OleDbType.Integer).Value = Convert.ToInt32(Microsoft.VisualBasic.Conversion.Val(dr["GradeId"] + ""));
                                            mCmd1.Parameters.Add("@GroupID", OleDbType.Integer).Value = Convert.ToInt32(Microsoft.VisualBasic.Conversion.Val(dr["GroupID"] + ""));
                                            mCmd1.Parameters.Add("@hraexempt", OleDbType.Double).Value = Microsoft.VisualBasic.Conversion.Val(dr["hraexempt"] + "");
                                            mCmd1.Parameters.Add("@mda_point", OleDbType.Double).Value = Microsoft.VisualBasic.Conversion.Val(dr["mda_point"] + "");
                                            mCmd1.Parameters.Add("@mnth", OleDbType.Integer).Value = Convert.ToInt32(Microsoft.VisualBasic.Conversion.Val(dr["mnth"] + ""));
                                            mCmd1.Parameters.Add("@Mode_Pay", OleDbType.VarChar).Value = Convert.ToString(dr["Mode_Pay"] + "");
                                            mCmd1.Parameters.Add("@month_daily", OleDbType.VarChar).Value = Convert.ToString(dr["month_daily"] + "");
                                            mCmd1.Parameters.Add("@Narration", OleDbType.VarChar).Value = Convert.ToString(dr["Narration"] + "");
                                            mCmd1.Parameters.Add("@net_sal", OleDbType.Double).Value = Microsoft.VisualBasic.Conversion.Val(dr["net_sal"] + "");
                                            mCmd1.Parameters.Add("@NetPaid", OleDbType.Double).Value = Microsoft.VisualBasic.Conversion.Val(dr["NetPaid"] + "");
                                            mCmd1.Parameters.Add("@new_basic", OleDbType.Double).Value = Microsoft.VisualBasic.Conversion.Val(dr["new_basic"] + "");
                                            mCmd1.Parameters.Add("@ot_amount", OleDbType.Double).Value = Microsoft.VisualBasic.Conversion.Val(dr["ot_amount"] + "");
                                            // P_Count and WebFlag are bound as TinyInt through
                                            // Convert.ToByte. A value outside 0 to 255 throws,
                                            // which lands in the inner catch and rolls the batch
                                            // back.
                                            mCmd1.Parameters.Add("@P_Count", OleDbType.TinyInt).Value = Convert.ToByte(Microsoft.VisualBasic.Conversion.Val(dr["P_Count"] + ""));
                                            mCmd1.Parameters.Add("@PFChallanId", OleDbType.Integer).Value = Convert.ToInt32(Microsoft.VisualBasic.Conversion.Val(dr["PFChallanId"] + ""));
                                            mCmd1.Parameters.Add("@plb_point", OleDbType.Double).Value = Microsoft.VisualBasic.Conversion.Val(dr["plb_point"] + "");
                                            mCmd1.Parameters.Add("@prev_mnth_adj", OleDbType.Double).Value = Microsoft.VisualBasic.Conversion.Val(dr["prev_mnth_adj"] + "");
                                            mCmd1.Parameters.Add("@ProcessType", OleDbType.VarChar).Value = Convert.ToString(dr["ProcessType"] + "");
                                            mCmd1.Parameters.Add("@PTChallanId", OleDbType.Integer).Value = Convert.ToInt32(Microsoft.VisualBasic.Conversion.Val(dr["PTChallanId"] + ""));
                                            mCmd1.Parameters.Add("@SupSubType", OleDbType.VarChar).Value = Convert.ToString(dr["SupSubType"] + "");
                                            mCmd1.Parameters.Add("@SupType", OleDbType.VarChar).Value = Convert.ToString(dr["SupType"] + "");
                                            mCmd1.Parameters.Add("@TDSIdNo", OleDbType.VarChar).Value = Convert.ToString(dr["TDSIdNo"] + "");
                                            mCmd1.Parameters.Add("@ticket_no", OleDbType.Integer).Value = Convert.ToInt32(Microsoft.VisualBasic.Conversion.Val(dr["ticket_no"] + ""));
                                            mCmd1.Parameters.Add("@UnitID", OleDbType.Integer).Value = Convert.ToInt32(Microsoft.VisualBasic.Conversion.Val(dr["UnitID"] + ""));
                                            mCmd1.Parameters.Add("@WebFlag", OleDbType.TinyInt).Value = Convert.ToByte(Microsoft.VisualBasic.Conversion.Val(dr["WebFlag"] + ""));
                                            mCmd1.Parameters.Add("@year", OleDbType.Integer).Value = Convert.ToInt32(Microsoft.VisualBasic.Conversion.Val(dr["year"] + ""));
                                            mCmd1.Parameters.Add("@rpe", OleDbType.Double).Value = Microsoft.VisualBasic.Conversion.Val(dr["rpe"] + "");

                                            //Start to update salary components in case of employee already exists in the same month.
                                            /// Set, update salary colums that are allocated to employee.***/
                                            if (grdid != Convert.ToInt32(Microsoft.VisualBasic.Conversion.Val(dr["gradeid"] + "")))
                                            {
                                                grdid = Convert.ToInt32(Microsoft.VisualBasic.Conversion.Val(dr["gradeid"] + ""));
                                                List<object> objTypes = new List<object>();
                                                objTypes.Add(SalaryColumn.SalaryColumnType.Component); objTypes.Add(SalaryColumn.SalaryColumnType.OTherSummary);
                                                // Only col_code values are kept, with duplicates
                                                // removed. If GetList returns null, salColList
                                                // becomes null and the a, d and v restoration below
                                                // is skipped for that grade.
                                                salColList = objSalColDB.GetList(grdid, objTypes)?.Select(a => a.col_code).Distinct().ToList<string>();
                                            }

                                            if (salColList != null)
                                            {
                                                /// SALARY MAIN COLUMNS ***/
                                                for (int i = 1; i <= 60; i++)
                                                {
                                                    if (!(salColList.Exists(x => x.Equals("a" + i.ToString()))))
                                                    {
                                                        sb.Append(", a");
                                                        sb.Append(i);
                                                        sb.Append(" = ? ");
                                                        // Each restored column is read from the history row
                                                        // by name. A missing a, d or v column in EMPPAYHIS
                                                        // throws, and the inner catch handles it.
                                                        mCmd1.Parameters.Add(("@a" + i.ToString()), OleDbType.Double).Value = Microsoft.VisualBasic.Conversion.Val(dr["a" + i.ToString()] + "");
                                                    }
                                                }
                                                /// SALARY LOAN ***/
                                                for (int i = 1; i <= 60; i++)
                                                {
                                                    if (!(salColList.Exists(x => x.Equals("d" + i.ToString()))))
                                                    {
                                                        sb.Append(", d");
                                                        sb.Append(i);
                                                        sb.Append(" = ? ");
                                                        mCmd1.Parameters.Add(("@d" + i.ToString()), OleDbType.Double).Value = Microsoft.VisualBasic.Conversion.Val(dr["d" + i.ToString()] + "");
                                                    }
                                                }
                                                /// Report columns ***/
                                                for (int i = 1; i <= 200; i++)
                                                {
                                                    if (!(salColList.Exists(x => x.Equals("v" + i.ToString()))))
                                                    {
                                                        sb.Append(", v");
                                                        sb.Append(i);
                                                        sb.Append(" = ? ");
                                                        mCmd1.Parameters.Add(("@v" + i.ToString()), OleDbType.Double).Value = Microsoft.VisualBasic.Conversion.Val(dr["v" + i.ToString()] + "");
                                                    }
                                                }
                                            }
                                            //Finish to update salary components in case of employee already exists in the same month.

                                            sb.Append(" Where emp_code = ? and mnth_year = ? ");

                                            // emp_code must convert to an integer. A null code
                                            // throws and ends the restore through the inner catch.
                                            mCmd1.Parameters.Add("@emp_code", OleDbType.Integer).Value = Convert.ToInt32(dr["emp_code"]);
                                            mCmd1.Parameters.Add("@mnth_year", OleDbType.Integer).Value = objSalaryMonth.mnth_year;

                                            int i1 = objDB.ExecNonQuery(sb.ToString(), mCmd1.Parameters);

                                            // Rec_Count counts only updates that changed at least
                                            // one row. This is the P4 figure written to the log.
                                            if (i1 > 0) { Rec_Count = Rec_Count + 1; }
                                        }

                                        dr.Close();

                                        ExceptionHandler.ProcessLogInFile(logFilePath, GU_BatchId, String.Format("P4 executed successfully, {0} records affected.", Rec_Count));
                                    }
                                }
                            }
                            catch (Exception excVal)
                            {
                                objUserLog = new SpinePayCommon.BO.UserLog();
                                objUserLog.ActionId = (Byte)SpinePayCommon.BO.UserLog.OTypeNo_Action.Process;
                                objUserLog.ModuleId = "At Pay Days";
                                objUserLog.UserId = objSpineUserIdentity.UserId;
                                objUserLog.Remarks = "Update Atten_basket failed in GenerateSalaryData.";
                                objUserLogDB.Save(objUserLog);

                                sb.Clear();
                                mCmd1.Parameters.Clear();
                                // The EMPPAYHIS delete must run before the basket delete. It finds
                                // its targets through the join on Atten_Basket.PFRemarks, and that
                                // join would find nothing once the basket rows are gone.
                                sb.Append(" Delete emppayhis from emppayhis inner join atten_basket on emppayhis.emp_code = atten_basket.emp_code ");
                                sb.Append(" and emppayhis.mnth_year = atten_basket.mnth_year where atten_basket.PFremarks = ? ");
                                mCmd1.Parameters.Add("PFRemarks", OleDbType.VarChar).Value = GU_BatchId;
                                objDB.ExecNonQuery(sb.ToString(), mCmd1.Parameters);

                                sb.Clear();
                                mCmd1.Parameters.Clear();
                                sb.Append(" Delete from atten_basket where PFRemarks = ? ");
                                mCmd1.Parameters.Add("PFRemarks", OleDbType.VarChar).Value = GU_BatchId;
                                objDB.ExecNonQuery(sb.ToString(), mCmd1.Parameters);

                                ErrorMsg = excVal.Message;
                                return false;
                            }

                            sb.Clear();
                            sb.Append(" UPDATE a ");
                            // This step (P5) claims rows for the batch. Only rows of this month
                            // whose PFRemarks is null or empty receive the GUID, batch id and
                            // processed = 'N'. Rows already stamped by another batch are left
                            // alone, and every later step and the rollback select rows by this
                            // GUID.
                            sb.Append(" SET a.PFRemarks = ?, BatchId = ?, processed ='N' from Atten_Basket a, empinfo b ");
                            sb.Append(" WHERE b.emp_code = a.emp_code  ");
                            sb.Append(" AND a.mnth_year = ? AND (a.PFRemarks is null or a.PFRemarks = '') ");
                            mCmd1.Parameters.Clear();
                            mCmd1.Parameters.Add("@PFRemarks", OleDbType.VarChar).Value = GU_BatchId;
                            mCmd1.Parameters.Add("@BatchId", OleDbType.Integer).Value = batchId;
                            mCmd1.Parameters.Add("@mnth_year2", OleDbType.Integer).Value = objSalaryMonth.mnth_year;

                            // The filter fragments are written for empinfo. The whole fragment is
                            // lowercased and empinfo is replaced with the alias b, so they apply
                            // to this aliased join. Any literal text inside the fragment is
                            // lowercased as well.
                            sb.Append(SpineDBHelper.SpinePayFilters.BuildStdCondition(objStandardFilters, objSpineUserIdentity, "empinfo").ToLower().Replace("empinfo", "b"));
                            sb.Append(SpineDBHelper.SpinePayFilters.BuildCurrentEmpCond(ref mCmd1, Convert.ToDateTime(objSalaryMonth.DtFrom1), Convert.ToDateTime(objSalaryMonth.DtTo1), SettledEmp, "", false).ToLower().Replace("empinfo", "b"));
                            intCount = objDB.ExecNonQuery(sb.ToString(), mCmd1.Parameters);

                            ExceptionHandler.ProcessLogInFile(logFilePath, GU_BatchId, String.Format("P5 executed successfully, {0} records affected. BatchId was {1}", intCount, batchId));


                            // sb2 holds the shared FROM and WHERE for the ten leave updates. It
                            // selects employees who have no atten row for the month, were employed
                            // during the month, have a leave_mast row whose year1 to year2 range
                            // covers mnth_year, and have LeaveCredit starting on or before
                            // mnth_year. The parenthesis it opens is closed by each statement's
                            // LeaveType suffix.
                            StringBuilder sb2 = new StringBuilder();
                            sb2.Clear();
                            sb2.Append(" From Atten_Basket a, leave_mast b, empinfo c ");
                            sb2.Append(" WHERE a.emp_code not in (select emp_code from atten where mnth_year = ? ) ");
                            sb2.Append(" AND c.emp_code = a.emp_code ");
                            sb2.Append(" AND (c.do_resign >= ? and c.do_join <= ?) ");
                            sb2.Append(" and b.emp_code = a.emp_code and b.year1 <= ? and b.year2 >= ? ");
                            sb2.Append(" and a.emp_code in ( Select LeaveCredit.emp_code from LeaveCredit, ");
                            sb2.Append(" Atten_Basket Where Atten_Basket.emp_code=LeaveCredit.emp_code ");
                            sb2.Append(" and LeaveCredit.start_mnth_year <= ?  ");
                            mCmd1.Parameters.Clear();
                            mCmd1.Parameters.Add("@mnth_year1", OleDbType.Integer).Value = objSalaryMonth.mnth_year;
                            // These two dates use DTFrom and DTto, whereas the other date steps
                            // use DtFrom1 and DtTo1. An employee qualifies when do_resign is on or
                            // after DTFrom and do_join is on or before DTto.
                            mCmd1.Parameters.Add("@do_resign", OleDbType.Date).Value = objSalaryMonth.DTFrom;
                            mCmd1.Parameters.Add("@do_join", OleDbType.Date).Value = objSalaryMonth.DTto;
                            mCmd1.Parameters.Add("@mnth_year2", OleDbType.Integer).Value = objSalaryMonth.mnth_year;
                            mCmd1.Parameters.Add("@mnth_year3", OleDbType.Integer).Value = objSalaryMonth.mnth_year;
                            mCmd1.Parameters.Add("@mnth_year4", OleDbType.Integer).Value = objSalaryMonth.mnth_year;
                            // The same seven parameters serve all ten leave statements, since each
                            // has identical placeholders in the same order. For that reason mCmd1
                            // is not cleared between them.
                            mCmd1.Parameters.Add("@PFRemarks", OleDbType.VarChar).Value = GU_BatchId;

                            sb.Clear();
                            // Each leave statement (P6 to P15) copies one leave type's yearly
                            // opening balance into its increment column. In order they are SL, OL,
                            // PL, CL, CO and L1 to L5, and each is limited by LeaveType and this
                            // batch's PFRemarks.
                            sb.Append(" UPDATE Atten_Basket SET Atten_Basket.sk_increm = b.y_sk_leave ");
                            sb.Append(sb2.ToString());
                            sb.Append("  and LeaveType='SL' ) and a.PFRemarks = ? ");
                            intCount = objDB.ExecNonQuery(sb.ToString(), mCmd1.Parameters);

                            ExceptionHandler.ProcessLogInFile(logFilePath, GU_BatchId, String.Format("P6 executed successfully, {0} records affected.", intCount));

                            sb.Clear();
                            sb.Append(" UPDATE Atten_Basket SET Atten_Basket.OthIncrement = b.y_oth_leave ");
                            sb.Append(sb2.ToString());
                            sb.Append("  and LeaveType='OL' ) and a.PFRemarks = ? ");
                            intCount = objDB.ExecNonQuery(sb.ToString(), mCmd1.Parameters);

                            ExceptionHandler.ProcessLogInFile(logFilePath, GU_BatchId, String.Format("P7 executed successfully, {0} records affected.", intCount));

                            sb.Clear();
                            sb.Append(" UPDATE Atten_Basket SET Atten_Basket.priv_increm = b.y_priv_leave + b.pr");
                            // For PL, the amount also adds a per-month column of leave_mast whose
                            // name is pr plus characters five and six of mnth_year. For a
                            // mnth_year of 202403 this appends "03", giving b.y_priv_leave +
                            // b.pr03.
                            sb.Append(objSalaryMonth.mnth_year.ToString().Substring(4, 2));
                            sb.Append(sb2.ToString());
                            sb.Append("  and LeaveType='PL' ) and a.PFRemarks = ? ");
                            intCount = objDB.ExecNonQuery(sb.ToString(), mCmd1.Parameters);

                            ExceptionHandler.ProcessLogInFile(logFilePath, GU_BatchId, String.Format("P8 executed successfully, {0} records affected.", intCount));

                            sb.Clear();
                            sb.Append(" UPDATE Atten_Basket SET Atten_Basket.cas_increm = b.y_cas_leave ");
                            sb.Append(sb2.ToString());
                            sb.Append("  and LeaveType='CL' ) and a.PFRemarks = ? ");
                            intCount = objDB.ExecNonQuery(sb.ToString(), mCmd1.Parameters);

                            ExceptionHandler.ProcessLogInFile(logFilePath, GU_BatchId, String.Format("P9 executed successfully, {0} records affected.", intCount));

                            sb.Clear();
                            sb.Append(" UPDATE Atten_Basket SET Atten_Basket.compen_increm = b.y_compen_leave ");
                            sb.Append(sb2.ToString());
                            sb.Append("  and LeaveType='CO' ) and a.PFRemarks = ? ");
                            intCount = objDB.ExecNonQuery(sb.ToString(), mCmd1.Parameters);

                            ExceptionHandler.ProcessLogInFile(logFilePath, GU_BatchId, String.Format("P10 executed successfully, {0} records affected.", intCount));

                            sb.Clear();
                            sb.Append(" UPDATE Atten_Basket SET Atten_Basket.l1_increm = b.y_l1_leave ");
                            sb.Append(sb2.ToString());
                            sb.Append("  and LeaveType='L1' ) and a.PFRemarks = ? ");
                            intCount = objDB.ExecNonQuery(sb.ToString(), mCmd1.Parameters);

                            ExceptionHandler.ProcessLogInFile(logFilePath, GU_BatchId, String.Format("P11 executed successfully, {0} records affected.", intCount));

                            sb.Clear();
                            sb.Append(" UPDATE Atten_Basket SET Atten_Basket.l2_increm = b.y_l2_leave ");
                            sb.Append(sb2.ToString());
                            sb.Append("  and LeaveType='L2' ) and a.PFRemarks = ? ");
                            intCount = objDB.ExecNonQuery(sb.ToString(), mCmd1.Parameters);

                            ExceptionHandler.ProcessLogInFile(logFilePath, GU_BatchId, String.Format("P12 executed successfully, {0} records affected.", intCount));

                            sb.Clear();
                            sb.Append(" UPDATE Atten_Basket SET Atten_Basket.l3_increm = b.y_l3_leave ");
                            sb.Append(sb2.ToString());
                            sb.Append("  and LeaveType='L3' ) and a.PFRemarks = ? ");
                            intCount = objDB.ExecNonQuery(sb.ToString(), mCmd1.Parameters);

                            ExceptionHandler.ProcessLogInFile(logFilePath, GU_BatchId, String.Format("P13 executed successfully, {0} records affected.", intCount));

                            sb.Clear();
                            sb.Append(" UPDATE Atten_Basket SET Atten_Basket.l4_increm = b.y_l4_leave ");
                            sb.Append(sb2.ToString());
                            sb.Append("  and LeaveType='L4' ) and a.PFRemarks = ? ");
                            intCount = objDB.ExecNonQuery(sb.ToString(), mCmd1.Parameters);

                            ExceptionHandler.ProcessLogInFile(logFilePath, GU_BatchId, String.Format("P14 executed successfully, {0} records affected.", intCount));

                            sb.Clear();
                            sb.Append(" UPDATE Atten_Basket SET Atten_Basket.l5_increm = b.y_l5_leave ");
                            sb.Append(sb2.ToString());
                            sb.Append("  and LeaveType='L5' ) and a.PFRemarks = ? ");
                            intCount = objDB.ExecNonQuery(sb.ToString(), mCmd1.Parameters);

                            ExceptionHandler.ProcessLogInFile(logFilePath, GU_BatchId, String.Format("P15 executed successfully, {0} records affected.", intCount));

                            /*Fill default days*/
                            sb.Clear();
                            // This step (P16) fills default attendance for rows where day_present
                            // is null or 0. tot_day, day_paid and day_present all become the
                            // month's tot_day, and hr_rate is reset to 0.
                            sb.Append(" update Atten_Basket set  hr_rate = 0, tot_day = ?, day_paid = ?, day_present = ?, Paid_Holiday  = ?, wkly_off = ? ");
                            // With DefaultDaysZero, paid holidays and weekly offs are set to 0 and
                            // day_absent is set to tot_day. Otherwise the month's paidholiday and
                            // wkly_off are used and day_absent is left alone. The parameters are
                            // added in the same order in both branches, so the positions match.
                            if (DefaultDaysZero) { sb.Append(", day_absent = ? "); }
                            sb.Append(" WHERE (day_present is null OR day_present = 0) AND Atten_Basket.mnth_year = ? AND Atten_Basket.PFRemarks = ? ");
                            if (DefaultDaysZero && alreadyReleasedEmp != null && alreadyReleasedEmp.Any())
                            {
                                sb.Append(" and emp_code not in (" + SylaTec.CsharpHelper.ConvertToCommaSeperatedString(alreadyReleasedEmp) + ") ");
                            }
                            mCmd1.Parameters.Clear();
                            mCmd1.Parameters.Add("@tot_day", OleDbType.Integer).Value = objSalaryMonth.tot_day;
                            mCmd1.Parameters.Add("@day_paid", OleDbType.Integer).Value = objSalaryMonth.tot_day;
                            mCmd1.Parameters.Add("@day_present", OleDbType.Integer).Value = objSalaryMonth.tot_day;
                            if (DefaultDaysZero)
                            {
                                mCmd1.Parameters.Add("@Paid_Holiday", OleDbType.Integer).Value = 0;
                                mCmd1.Parameters.Add("@wkly_off", OleDbType.Integer).Value = 0;
                                mCmd1.Parameters.Add("@day_absent", OleDbType.Integer).Value = objSalaryMonth.tot_day;
                            }
                            else
                            {
                                mCmd1.Parameters.Add("@Paid_Holiday", OleDbType.Integer).Value = objSalaryMonth.paidholiday;
                                mCmd1.Parameters.Add("@wkly_off", OleDbType.Integer).Value = objSalaryMonth.wkly_off;
                            }
                            mCmd1.Parameters.Add("@mnth_year", OleDbType.Integer).Value = objSalaryMonth.mnth_year;
                            mCmd1.Parameters.Add("@PFRemarks", OleDbType.VarChar).Value = GU_BatchId;
                            intCount = objDB.ExecNonQuery(sb.ToString(), mCmd1.Parameters);

                            ExceptionHandler.ProcessLogInFile(logFilePath, GU_BatchId, String.Format("P16 executed successfully, {0} records affected.", intCount));


                            sb.Clear();
                            sb.Append(" update Atten_Basket set  hr_rate = 0, tot_day = ? ");
                            // This step (P17) resets hr_rate to 0 and tot_day to the month's value
                            // for this batch's rows that are not yet paid (netpaid 0 or null).
                            // Because day_present is compared with >= 0, rows still holding a null
                            // day_present are skipped; P16 has just filled those.
                            sb.Append(" WHERE day_present >= 0 and (netpaid = 0 or netpaid is null) AND Atten_Basket.mnth_year = ?  AND Atten_Basket.PFRemarks = ?  ");
                            if (DefaultDaysZero && alreadyReleasedEmp != null && alreadyReleasedEmp.Any())
                            { sb.Append(" and emp_code not in (" + SylaTec.CsharpHelper.ConvertToCommaSeperatedString(alreadyReleasedEmp) + ") "); }
                            mCmd1.Parameters.Clear();
                            mCmd1.Parameters.Add("@tot_day", OleDbType.Integer).Value = objSalaryMonth.tot_day;
                            mCmd1.Parameters.Add("@mnth_year", OleDbType.Integer).Value = objSalaryMonth.mnth_year;
                            mCmd1.Parameters.Add("@PFRemarks", OleDbType.VarChar).Value = GU_BatchId;
                            intCount = objDB.ExecNonQuery(sb.ToString(), mCmd1.Parameters);

                            ExceptionHandler.ProcessLogInFile(logFilePath, GU_BatchId, String.Format("P17 executed successfully, {0} records affected.", intCount));


                            // P18 runs only when the ProcTotDays setting is not 1. It overwrites
                            // tot_day with GetDaysDiff over DtFrom1 to DtTo1 for employees who
                            // join after the start, resign within the period, or resigned before
                            // it. Unlike the steps around it, this one does not test netpaid.
                            if (bytTotDays != 1)
                            {
                                sb.Clear();
                                sb.Append(" update a ");
                                sb.Append(" set a.tot_day = ? from Atten_Basket a, empinfo b ");
                                sb.Append(" where b.emp_code = a.emp_code and ( ");
                                sb.Append(" ( b.do_join > ? And b.do_join <= ? ) or ( b.do_resign >= ? And b.do_resign < ? ) OR ( b.do_resign < ? )) ");
                                sb.Append(" and a.PFRemarks = ?   ");
                                if (DefaultDaysZero && alreadyReleasedEmp != null && alreadyReleasedEmp.Any())
                                { sb.Append(" and a.emp_code not in (" + SylaTec.CsharpHelper.ConvertToCommaSeperatedString(alreadyReleasedEmp) + ") "); }
                                mCmd1.Parameters.Clear();
                                mCmd1.Parameters.Add("@tot_day", OleDbType.Integer).Value = SylaTec.CommonFunctions.GetDaysDiff(objSalaryMonth.DtTo1, objSalaryMonth.DtFrom1, true);
                                mCmd1.Parameters.Add("@do_join1", OleDbType.DBDate).Value = objSalaryMonth.DtFrom1;
                                mCmd1.Parameters.Add("@do_join2", OleDbType.DBDate).Value = objSalaryMonth.DtTo1;
                                mCmd1.Parameters.Add("@do_resign1", OleDbType.DBDate).Value = objSalaryMonth.DtFrom1;
                                mCmd1.Parameters.Add("@do_resign2", OleDbType.DBDate).Value = objSalaryMonth.DtTo1;
                                mCmd1.Parameters.Add("@do_resign3", OleDbType.DBDate).Value = objSalaryMonth.DtFrom1;
                                mCmd1.Parameters.Add("@PFRemarks", OleDbType.VarChar).Value = GU_BatchId;
                                intCount = objDB.ExecNonQuery(sb.ToString(), mCmd1.Parameters);

                                ExceptionHandler.ProcessLogInFile(logFilePath, GU_BatchId, String.Format("P18 executed successfully, {0} records affected.", intCount));

                            }

                            sb.Clear();
                            sb.Append(" update a ");
                            // This step (P19) covers employees who both join after DtFrom1 and
                            // resign before DtTo1 in the same period. hr_rate becomes the days
                            // before joining plus the days after resigning, converted to an
                            // integer. With a period from the 1st to the 30th, joining on the 5th
                            // and resigning on the 20th, that is 4 + 10 = 14.
                            sb.Append(" set hr_rate= CONVERT(integer,(b.do_join - ?) + (? - b.do_resign)) ");
                            // With DefaultDaysZero, day_absent is reduced by the same days not
                            // employed, so they are not counted twice. The two extra date
                            // parameters are added only in that case, matching the two extra
                            // placeholders.
                            if (DefaultDaysZero) { sb.Append(" , day_absent = day_absent - CONVERT(integer,(b.do_join - ?) + (? - b.do_resign)) "); }
                            sb.Append("  from Atten_Basket a, empinfo b  ");
                            sb.Append("  where b.emp_code = a.emp_code and ( netpaid = 0 or netpaid is null)  and  ");
                            sb.Append("  b.do_join > ? And b.do_join <= ? And b.do_resign >= ? And b.do_resign < ? ");
                            sb.Append(" and a.PFRemarks = ?   ");
                            if (DefaultDaysZero && alreadyReleasedEmp != null && alreadyReleasedEmp.Any())
                            { sb.Append(" and a.emp_code not in (" + SylaTec.CsharpHelper.ConvertToCommaSeperatedString(alreadyReleasedEmp) + ") "); }
                            mCmd1.Parameters.Clear();
                            mCmd1.Parameters.Add("@do_join1", OleDbType.DBDate).Value = objSalaryMonth.DtFrom1;
                            mCmd1.Parameters.Add("@do_resign1", OleDbType.DBDate).Value = objSalaryMonth.DtTo1;
                            if (DefaultDaysZero)
                            {
                                mCmd1.Parameters.Add("@do_join_1", OleDbType.DBDate).Value = objSalaryMonth.DtFrom1;
                                mCmd1.Parameters.Add("@do_resign_1", OleDbType.DBDate).Value = objSalaryMonth.DtTo1;
                            }
                            mCmd1.Parameters.Add("@do_join2", OleDbType.DBDate).Value = objSalaryMonth.DtFrom1;
                            mCmd1.Parameters.Add("@do_join3", OleDbType.DBDate).Value = objSalaryMonth.DtTo1;
                            mCmd1.Parameters.Add("@do_resign2", OleDbType.DBDate).Value = objSalaryMonth.DtFrom1;
                            mCmd1.Parameters.Add("@do_resign3", OleDbType.DBDate).Value = objSalaryMonth.DtTo1;
                            mCmd1.Parameters.Add("@PFRemarks", OleDbType.VarChar).Value = GU_BatchId;
                            intCount = objDB.ExecNonQuery(sb.ToString(), mCmd1.Parameters);

                            ExceptionHandler.ProcessLogInFile(logFilePath, GU_BatchId, String.Format("P19 executed successfully, {0} records affected.", intCount));


                            sb.Clear();
                            sb.Append(" update a ");
                            // This step (P20) sets hr_rate to the days between DtFrom1 and joining
                            // for every mid-period joiner. That also overwrites P19's total for
                            // people who resign in the same period; P21 then adds the resignation
                            // part back.
                            sb.Append(" set hr_rate= CONVERT(integer,(b.do_join - ?)) ");
                            // The CASE returns 0 for employees who also resign within the period.
                            // Their day_absent was already reduced in P19, so the joining days are
                            // not taken off a second time.
                            if (DefaultDaysZero) { sb.Append(" , day_absent = day_absent - CASE WHEN b.do_resign >= ? And b.do_resign < ? THEN 0 ELSE CONVERT(integer,(b.do_join - ?)) END "); }
                            sb.Append("  from Atten_Basket a, empinfo b  ");
                            sb.Append("  where b.emp_code = a.emp_code and ( netpaid = 0 or netpaid is null)  and  ");
                            sb.Append("  b.do_join > ? And b.do_join <= ?  ");
                            sb.Append(" and a.PFRemarks = ?   ");
                            if (DefaultDaysZero && alreadyReleasedEmp != null && alreadyReleasedEmp.Any())
                            { sb.Append(" and a.emp_code not in (" + SylaTec.CsharpHelper.ConvertToCommaSeperatedString(alreadyReleasedEmp) + ") "); }
                            mCmd1.Parameters.Clear();
                            mCmd1.Parameters.Add("@do_join1", OleDbType.DBDate).Value = objSalaryMonth.DtFrom1;
                            if (DefaultDaysZero)
                            {
                                mCmd1.Parameters.Add("@do_resign_1", OleDbType.DBDate).Value = objSalaryMonth.DtFrom1;
                                mCmd1.Parameters.Add("@do_resign_2", OleDbType.DBDate).Value = objSalaryMonth.DtTo1;
                                mCmd1.Parameters.Add("@do_join_1", OleDbType.DBDate).Value = objSalaryMonth.DtFrom1;
                            }
                            mCmd1.Parameters.Add("@do_join2", OleDbType.DBDate).Value = objSalaryMonth.DtFrom1;
                            mCmd1.Parameters.Add("@do_join3", OleDbType.DBDate).Value = objSalaryMonth.DtTo1;
                            mCmd1.Parameters.Add("@PFRemarks", OleDbType.VarChar).Value = GU_BatchId;
                            intCount = objDB.ExecNonQuery(sb.ToString(), mCmd1.Parameters);

                            ExceptionHandler.ProcessLogInFile(logFilePath, GU_BatchId, String.Format("P20 executed successfully, {0} records affected.", intCount));


                            sb.Clear();
                            sb.Append(" update a ");
                            // This step (P21) adds the days from resigning to DtTo1 onto hr_rate,
                            // building on the value set by P17 or P20. It must therefore run after
                            // them. With a period ending on the 30th and resignation on the 20th,
                            // 10 is added. For someone who also joined mid-period, this restores
                            // P19's total.
                            sb.Append(" set hr_rate= hr_rate + CONVERT(integer,(? - b.do_resign)) ");
                            // As in P20, the CASE skips employees who also joined within the
                            // period, since P19 has already reduced their day_absent.
                            if (DefaultDaysZero) { sb.Append(" , day_absent = day_absent - CASE WHEN b.do_join > ? And b.do_join <= ? THEN 0 ELSE CONVERT(integer,(? - b.do_resign)) END "); }
                            sb.Append("  from Atten_Basket a, empinfo b  ");
                            sb.Append("  where b.emp_code = a.emp_code and ( netpaid = 0 or netpaid is null)  and  ");
                            sb.Append("  b.do_resign >= ? And b.do_resign < ? ");
                            sb.Append(" and a.PFRemarks = ?   ");
                            if (DefaultDaysZero && alreadyReleasedEmp != null && alreadyReleasedEmp.Any())
                            { sb.Append(" and a.emp_code not in (" + SylaTec.CsharpHelper.ConvertToCommaSeperatedString(alreadyReleasedEmp) + ") "); }
                            mCmd1.Parameters.Clear();
                            mCmd1.Parameters.Add("@do_resign1", OleDbType.DBDate).Value = objSalaryMonth.DtTo1;
                            if (DefaultDaysZero)
                            {
                                mCmd1.Parameters.Add("@do_join_1", OleDbType.DBDate).Value = objSalaryMonth.DtFrom1;
                                mCmd1.Parameters.Add("@do_join_2", OleDbType.DBDate).Value = objSalaryMonth.DtTo1;
                                mCmd1.Parameters.Add("@do_resign_1", OleDbType.DBDate).Value = objSalaryMonth.DtTo1;
                            }
                            mCmd1.Parameters.Add("@do_resign2", OleDbType.DBDate).Value = objSalaryMonth.DtFrom1;
                            mCmd1.Parameters.Add("@do_resign3", OleDbType.DBDate).Value = objSalaryMonth.DtTo1;
                            mCmd1.Parameters.Add("@PFRemarks", OleDbType.VarChar).Value = GU_BatchId;
                            intCount = objDB.ExecNonQuery(sb.ToString(), mCmd1.Parameters);

                            ExceptionHandler.ProcessLogInFile(logFilePath, GU_BatchId, String.Format("P21 executed successfully, {0} records affected.", intCount));


                            // Every term of this sum must be non-null. In SQL a single null makes
                            // the whole sum null, and day_present then becomes null.
                            SQLString = " (sk_leave + priv_leave + cas_leave + compen_leave_enjoy+ othleave + leave_wo_pay + day_absent + hr_rate + l1 + l2 + l3 + l4 + l5) ";
                            sb.Clear();
                            sb.Append(" update a ");
                            // This step (P22) recomputes day_present for mid-period joiners and
                            // leavers as tot_day minus all leave, absence and hr_rate days. With
                            // tot_day 30, hr_rate 14 and no leave or absence, day_present is 16.
                            sb.Append(" set day_present = tot_day - " + SQLString + " ");
                            sb.Append(" from Atten_Basket a, empinfo b  ");
                            sb.Append(" where b.emp_code = a.emp_code and ( netpaid = 0 or netpaid is null)  and  ");
                            sb.Append(" ((b.do_join > ? And b.do_join <= ?) or (b.do_resign >= ? And b.do_resign < ? )) ");
                            sb.Append(" and a.PFRemarks = ?   ");
                            if (DefaultDaysZero && alreadyReleasedEmp != null && alreadyReleasedEmp.Any())
                            { sb.Append(" and a.emp_code not in (" + SylaTec.CsharpHelper.ConvertToCommaSeperatedString(alreadyReleasedEmp) + ") "); }
                            mCmd1.Parameters.Clear();
                            mCmd1.Parameters.Add("@do_join1", OleDbType.DBDate).Value = objSalaryMonth.DtFrom1;
                            mCmd1.Parameters.Add("@do_join2", OleDbType.DBDate).Value = objSalaryMonth.DtTo1;
                            mCmd1.Parameters.Add("@do_resign1", OleDbType.DBDate).Value = objSalaryMonth.DtFrom1;
                            mCmd1.Parameters.Add("@do_resign2", OleDbType.DBDate).Value = objSalaryMonth.DtTo1;
                            mCmd1.Parameters.Add("@PFRemarks", OleDbType.VarChar).Value = GU_BatchId;
                            intCount = objDB.ExecNonQuery(sb.ToString(), mCmd1.Parameters);

                            ExceptionHandler.ProcessLogInFile(logFilePath, GU_BatchId, String.Format("P22 executed successfully, {0} records affected.", intCount));


                            sb.Clear();
                            sb.Append(" update a ");
                            // This step (P23) applies to employees who resigned before DtFrom1.
                            // They receive the whole month as hr_rate and a day_present of 0; with
                            // DefaultDaysZero, day_absent is also 0, so the not-employed days are
                            // not also counted as absence.
                            sb.Append(" set hr_rate = tot_day, day_present = 0 ");
                            if (DefaultDaysZero) { sb.Append(" , day_absent = 0 "); }
                            sb.Append(" from Atten_Basket a, empinfo b  ");
                            sb.Append(" where b.emp_code = a.emp_code and (netpaid = 0 or netpaid is null)  and  ");
                            sb.Append(" b.do_resign < ? ");
                            sb.Append(" and a.PFRemarks = ?   ");
                            if (DefaultDaysZero && alreadyReleasedEmp != null && alreadyReleasedEmp.Any())
                            { sb.Append(" and a.emp_code not in (" + SylaTec.CsharpHelper.ConvertToCommaSeperatedString(alreadyReleasedEmp) + ") "); }
                            mCmd1.Parameters.Clear();
                            mCmd1.Parameters.Add("@do_resign1", OleDbType.DBDate).Value = objSalaryMonth.DtFrom1;
                            mCmd1.Parameters.Add("@PFRemarks", OleDbType.VarChar).Value = GU_BatchId;
                            intCount = objDB.ExecNonQuery(sb.ToString(), mCmd1.Parameters);

                            ExceptionHandler.ProcessLogInFile(logFilePath, GU_BatchId, String.Format("P23 executed successfully, {0} records affected.", intCount));


                            string strWklyOff = string.Empty;

                            sb.Clear();
                            mCmd1.Parameters.Clear();
                            // The grade's WklyOff flag decides which day counts are taken off
                            // tot_day to give day_paid. The reader lists each of this batch's rows
                            // for the month with that flag.
                            sb.Append(" SELECT Atten_Basket.emp_code, empgrade.WklyOff from Atten_Basket ");
                            sb.Append(" inner join empinfo on Atten_Basket.emp_code = empinfo.emp_code ");
                            sb.Append(" inner join empgrade on empinfo.gradeid = empgrade.gradeid");
                            sb.Append(" Where Atten_Basket.mnth_year = ? and Atten_Basket.PFRemarks = ? ");

                            mCmd1.Parameters.Add("@mnth_year", OleDbType.Integer).Value = objSalaryMonth.mnth_year;
                            mCmd1.Parameters.Add("@PFRemarks", OleDbType.VarChar).Value = GU_BatchId;
                            dr = objDB.ExecReader(sb.ToString(), mCmd1.Parameters);
                            if (dr != null)
                            {
                                if (dr.HasRows)
                                {
                                    intCount = 0;
                                    while (dr.Read())
                                    {
                                        strWklyOff = Convert.ToString(dr["WklyOff"] + "");

                                        sb.Clear();
                                        sb.Append(" update Atten_Basket ");
                                        // For "Y", weekly offs and paid holidays are subtracted
                                        // too; for "W", only weekly offs; any other value
                                        // subtracts only hr_rate, absence and unpaid leave. With
                                        // tot_day 30, hr_rate 0, day_absent 2, leave_wo_pay 1,
                                        // wkly_off 4 and paid_holiday 1, the results are 22, 23
                                        // and 27.
                                        if (strWklyOff == "Y") { sb.Append(" set day_paid = tot_day - (hr_rate + day_absent + leave_wo_pay + wkly_off + paid_holiday) "); }
                                        else if (strWklyOff == "W") { sb.Append(" set day_paid = tot_day - (hr_rate + day_absent + leave_wo_pay + wkly_off) "); }
                                        else { sb.Append(" set day_paid = tot_day - (hr_rate + day_absent + leave_wo_pay) "); }
                                        sb.Append(" Where emp_code = ? and mnth_year = ? and PFRemarks = ? ");

                                        mCmd1.Parameters.Clear();
                                        mCmd1.Parameters.Add("@emp_code", OleDbType.Integer).Value = Convert.ToInt32(dr["emp_code"]);
                                        mCmd1.Parameters.Add("@mnth_year", OleDbType.Integer).Value = objSalaryMonth.mnth_year;
                                        mCmd1.Parameters.Add("PFRemarks", OleDbType.VarChar).Value = GU_BatchId;

                                        // Each update runs while dr is still open on the same
                                        // data, one statement per employee. intCount counts those
                                        // that changed a row.
                                        int i1 = objDB.ExecNonQuery(sb.ToString(), mCmd1.Parameters);
                                        if (i1 > 0) { intCount = intCount + 1; }
                                    }

                                    dr.Close();
                                    // This runs the last built statement once more with the final
                                    // row's parameters. Its result replaces the loop's tally in
                                    // intCount and is the P24 figure logged.
                                    intCount = objDB.ExecNonQuery(sb.ToString(), mCmd1.Parameters);

                                    ExceptionHandler.ProcessLogInFile(logFilePath, GU_BatchId, String.Format("P24 executed successfully, {0} records affected.", intCount));

                                }
                            }

                            /// Update tot_day in emppayhis to tot_day in attenbasket
                            sb.Clear();
                            // This step (P25) copies tot_day from the basket into EMPPAYHIS rows
                            // for the month where it is still null. The scalar subquery needs at
                            // most one basket row per employee and month, which the NOT IN in P2
                            // preserves. Employees with no basket row get null.
                            sb.Append(" UPDATE EMPPAYHIS SET tot_day = ");
                            sb.Append(" (Select tot_day from Atten_Basket where Atten_Basket.mnth_year = ? ");
                            sb.Append(" and Atten_Basket.emp_code = EmpPayHis.emp_code ) ");
                            sb.Append(" WHERE EMPPAYHIS.tot_day IS NULL AND EMPPAYHIS.mnth_year = ? ");
                            mCmd1.Parameters.Clear();
                            mCmd1.Parameters.Add("@mnth_year1", OleDbType.Integer).Value = objSalaryMonth.mnth_year;
                            mCmd1.Parameters.Add("@mnth_year2", OleDbType.Integer).Value = objSalaryMonth.mnth_year;
                            intCount = objDB.ExecNonQuery(sb.ToString(), mCmd1.Parameters);

                            ExceptionHandler.ProcessLogInFile(logFilePath, GU_BatchId, String.Format("P25 executed successfully, {0} records affected.", intCount));
                        }
                        else { ErrorMsg = "Save salary structure of employees belong to this batch before processing."; return false; }

                    }
                    else { ErrorMsg = "Cannot fetch month for this batch."; return false; }
                }
            }

            catch (Exception excVal)
            {
                // The outer catch receives every exception not handled by the restore step,
                // including those from configuration reads, mapping the log path and each later
                // statement. It writes the exception log and the user log, then deletes this
                // batch's EMPPAYHIS and Atten_Basket rows in the same order as the inner catch.
                Type objType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Update Atten_basket failed in GenerateSalaryData.", excVal, objType, ExceptionHandler.ExceptionType.DatabaseException);

                objUserLog = new SpinePayCommon.BO.UserLog();
                objUserLog.ActionId = (Byte)SpinePayCommon.BO.UserLog.OTypeNo_Action.Process;
                objUserLog.ModuleId = "At Pay Days";
                objUserLog.UserId = objSpineUserIdentity.UserId;
                objUserLog.Remarks = "Update Atten_basket failed in GenerateSalaryData.";
                objUserLogDB.Save(objUserLog);

                sb.Clear();
                mCmd1.Parameters.Clear();
                sb.Append(" Delete emppayhis from emppayhis inner join atten_basket on emppayhis.emp_code = atten_basket.emp_code ");
                sb.Append(" and emppayhis.mnth_year = atten_basket.mnth_year where atten_basket.PFremarks = ? ");
                mCmd1.Parameters.Add("PFRemarks", OleDbType.VarChar).Value = GU_BatchId;
                objDB.ExecNonQuery(sb.ToString(), mCmd1.Parameters);

                sb.Clear(); mCmd1.Parameters.Clear();
                sb.Append(" Delete from atten_basket where PFRemarks = ? ");
                mCmd1.Parameters.Add("PFRemarks", OleDbType.VarChar).Value = GU_BatchId;
                objDB.ExecNonQuery(sb.ToString(), mCmd1.Parameters);

                // Unlike the inner catch, this path does not return straight away. It sets boolVal
                // to false and the message, lets the finally block close the reader, and then
                // reaches the return below.
                boolVal = false;
                ErrorMsg = excVal.Message;
            }
            finally
            {
                // dr is shared class state and may still be open after an exception in either
                // reader loop. Closing it here frees the connection for later calls.
                if (dr != null)
                {
                    if (dr.IsClosed != true)
                    {
                        dr.Close();
                    }
                }
            }
            // boolVal is true after a complete run, or when the batch already existed and nothing
            // was done. It is false only when the outer catch ran.
            return boolVal;
        }
    }
}
