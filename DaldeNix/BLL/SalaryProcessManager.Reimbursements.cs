/*
 * Private salary-processing steps for one batch and one payroll month (mnth_year). Each step
 * returns false after setting ErrorMsg, or after logging through ExceptionHandler, and returns
 * true otherwise. UploadReimbursements, UploadExpense and ApplyLeaveRule read per-employee rows
 * and write computed columns back to the month's salary rows through SalaryStructureDB.Save with
 * the Salary pay type. CalPaidHolidaysWklyOff hands each batch employee to
 * SalaryProcessDB.CalculateWklyOff. GetABSDays caps the leave used per leave type and counts the
 * excess as absent days. The steps share mCompanyCode, objSpineUserIdentity, ErrorMsg and the
 * objSalaryProcessDB field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SpinePayCommon.BO;
using Employee = DraroTro.BO.Employee;
using System.Data;
using DaldeNix.DAL;
using SylaTec;
using DraroTro.BLL;
using DraroTro.BO.Leave;
using DraroTro.BO.Salary;
using DraroTro.DAL.Leave;
using DraroTro.BLL.Leave;
using DraroTro.BO.Reim;
using DraroTro.BLL.Reim;
using SpinePayCommon.DAL;
using SpinePayCommon.BLL;
using Microsoft.VisualBasic;

namespace DaldeNix.BLL
{
    public partial class SalaryProcessManager
    {
        #region Methods

        /// <summary>
        /// Posts each employee's reimbursement amount for the month into that reimbursement's
        /// salary column. It joins four sources on emp_code: attendance-basket rows for the month,
        /// emppay rows, employee left dates, and reimbursement masters. For each master it derives
        /// an amount from the available balance and increments, rounds it per the column's rule,
        /// then saves either that amount or a capped claim. Stops at the first failed save; earlier
        /// saves stay written.
        /// </summary>
        private bool UploadReimbursements(bool mCheckYearly, BatchMast objBatchMast, int mnth_year)
        {
            try
            {
                string mStatus = string.Empty;
                AppSetUpDB objAppSetUpDB = new AppSetUpDB(mCompanyCode);
                ReimMasterManager objReimMastMgr = new ReimMasterManager(objSpineUserIdentity);
                EmployeeManager objEmployeeManager = new EmployeeManager(objSpineUserIdentity);
                SalaryStructureDB objsaldb = new SalaryStructureDB(SalaryStructure.SalaryPayType.AtPayTime, objSpineUserIdentity);
                SalaryStructureDB objsaldb1 = new SalaryStructureDB(SalaryStructure.SalaryPayType.Salary, objSpineUserIdentity);
                List<AppSetUp> mappsetupList = objAppSetUpDB.GetList("Reim", false);
                // Only the value "1" turns on proration by paid days. A missing setup yields null,
                // which takes the flat branches below.
                string mReimburseCalc = mappsetupList.Where(a => a.SetupType == "ReimburseCalc").FirstOrDefault()?.SetupValue;
                StandardReimManager objstdreimmgr = new StandardReimManager(objSpineUserIdentity);
                List<StandardReimbursement> mstdreimLst = objstdreimmgr.GetList();
                // Codes are joined into one comma-separated string and added as a single list
                // entry, so GetList receives several columns through one element.
                string mstdreimLstCode = mstdreimLst.Select(a => a.objSalaryColumn.col_code).Distinct().ToList().ConvertToCommaSeperatedString();
                string mstdreimIncremLstCode = mstdreimLst.Where(a => !string.IsNullOrEmpty(a.Increment_col_code)).Select(a => a.Increment_col_code).Distinct().ToList().ConvertToCommaSeperatedString();
                SalaryColumnManager objsalColmgr = new SalaryColumnManager(objSpineUserIdentity);
                List<SalaryColumn> objSalColList = objsalColmgr.GetList(0);
                // The increment column codes must be fetched, because the loop reads the columns
                // named by Increment_col_code from both tables.
                List<string> DbColumns = new List<string>() { mstdreimLstCode, mstdreimIncremLstCode, "atten_basket.emp_code", "atten_basket.mnth_year", "day_present", "sk_leave",
                    "priv_leave", "cas_leave","othleave","compen_leave_enjoy","tot_day","net_sal","netpaid","atten_basket.GradeId" };
                DataTable dtAtBasket = objsaldb1.GetList((DraroTro.BO.StandardFilters)null, DbColumns, mnth_year, objBatchMast.Batchid);
                // The same column list is reused for the emppay source by swapping the table
                // prefix. That query passes month 0 instead of mnth_year.
                DbColumns = DbColumns.Select(a => a.Replace("atten_basket", "emppay")).ToList();
                DataTable dteMPPay = objsaldb.GetList((DraroTro.BO.StandardFilters)null, DbColumns, 0, objBatchMast.Batchid);
                Dictionary<string, string> filters = new Dictionary<string, string>();
                filters.Add("emp_code", "empinfo");
                filters.Add("do_left", "empinfo");
                DataTable dtEmpinfo = objEmployeeManager.GetList((DraroTro.BO.StandardFilters)null, filters, objBatchMast.Batchid);
                // Masters whose salary column is Monthly_Complex are excluded. The
                // null-conditional turns a null result into a null list, which sends control to
                // the error branch below.
                List<ReimbursementMaster> objreimMastLst = objReimMastMgr.GetList(objBatchMast.Batchid, mnth_year, mnth_year)?.Where(a => a.objSalaryColumn.f_slab != SalaryColumn.SalaryColumnType.Monthly_Complex)?.ToList();
                if (dtAtBasket != null && dteMPPay != null && dtEmpinfo != null && objreimMastLst != null)
                {
                    foreach (DataRow drAttenBasket in dtAtBasket.Rows)
                    {
                        bool IsUploadReimbuse = false;
                        bool IscheckLeftDate = false;
                        // Conversion.Val reads a leading number from the text and gives 0 when
                        // there is none, so a blank or DBNull cell becomes 0 instead of throwing.
                        int emp_code = Convert.ToInt32(Conversion.Val(Convert.ToString(drAttenBasket["emp_code"])));
                        double mNetSal = Conversion.Val(Convert.ToString(drAttenBasket["net_sal"]));
                        double mNetPaid = Conversion.Val(Convert.ToString(drAttenBasket["netpaid"]));
                        double mday_present = Conversion.Val(Convert.ToString(drAttenBasket["day_present"]));
                        double sk_leave = Conversion.Val(Convert.ToString(drAttenBasket["sk_leave"]));
                        double priv_leave = Conversion.Val(Convert.ToString(drAttenBasket["priv_leave"]));
                        double cas_leave = Conversion.Val(Convert.ToString(drAttenBasket["cas_leave"]));
                        double oth_leave = Conversion.Val(Convert.ToString(drAttenBasket["othleave"]));
                        double dateInMonth = Conversion.Val(Convert.ToString(drAttenBasket["tot_day"]));
                        double paid_compen_leave = Conversion.Val(Convert.ToString(drAttenBasket["compen_leave_enjoy"]));
                        // When several rows match, FirstOrDefault takes the first one; when none
                        // match, it gives null.
                        DataRow drEMpay = dteMPPay.AsEnumerable().Where(a => Convert.ToInt32(a["emp_code"]) == emp_code).FirstOrDefault();
                        DataRow drEMpinfo = dtEmpinfo.AsEnumerable().Where(a => Convert.ToInt32(a["emp_code"]) == emp_code).FirstOrDefault();
                        // A DBNull leaving date maps to DateTime.MinValue, which the next check
                        // treats as "has not left".
                        DateTime mLeftDate = Convert.IsDBNull(drEMpinfo["do_left"]) ? DateTime.MinValue : Convert.ToDateTime(drEMpinfo["do_left"]);
                        if (mLeftDate != DateTime.MinValue)
                        {
                            // Both month bounds are inclusive, so leaving on the first or the last
                            // day of mnth_year counts as leaving this month.
                            if (mLeftDate >= CommonFunctions.GetStartDateOfMonth(mnth_year) && mLeftDate <= CommonFunctions.GetLastDateOfMonth(mnth_year))
                            {
                                IsUploadReimbuse = true;
                                IscheckLeftDate = true;
                            }
                        }

                        List<ReimbursementMaster> filterempReim = objreimMastLst.Where(a => a.objEmployee.emp_code == emp_code).ToList();
                        foreach (ReimbursementMaster reimMast in filterempReim)
                        {
                            // Grade comes from the attendance row's GradeId, not from the employee
                            // master. The standard reimbursement must match on both grade and
                            // column code.
                            StandardReimbursement objStdreim = mstdreimLst.Where(a => a.objGrade.GradeId == Convert.ToInt32(Conversion.Val(Convert.ToString(drAttenBasket["GradeId"]))) && a.objSalaryColumn.col_code == reimMast.objSalaryColumn.col_code).FirstOrDefault();
                            SalaryColumn objSalCol = objSalColList.Where(a => a.objGrade.GradeId == Convert.ToInt32(Conversion.Val(Convert.ToString(drAttenBasket["GradeId"]))) && a.col_code == reimMast.objSalaryColumn.col_code).FirstOrDefault();
                            mStatus = string.Empty;
                            if (objStdreim != null)
                            {
                                // mStatus is reset per reimbursement and takes the AllowCF
                                // value of the matching standard reimbursement.
                                mStatus = objStdreim.AllowCF;
                            }
                            // The flag is recomputed for every master. This overwrites the value
                            // set by the left-date check, so only IscheckLeftDate carries that
                            // check through. If no standard reimbursement matches, mStatus stays
                            // empty and only an employee leaving this month takes the
                            // direct-upload path.
                            if ((reimMast.year2 == mnth_year && mStatus == "N") || IscheckLeftDate)
                            {
                                IsUploadReimbuse = true;
                            }
                            else
                            {
                                IsUploadReimbuse = false;
                            }
                            double mMnthyInc = 0;
                            // With a nonzero net salary or net paid, the increment is
                            // pre-subtracted here and added back below, so it cancels out.
                            // Prorated example: AvailableBal 1000, MonthlyIncrem 500, 15 paid of
                            // 30 days gives -250 + 1000 + 250 = 1000. With zero pay nothing is
                            // subtracted, giving 1250.
                            if (mNetSal != 0 || mNetPaid != 0)
                            {
                                if (mReimburseCalc == "1")
                                {
                                    mMnthyInc = -(reimMast.MonthlyIncrem * (mday_present + sk_leave + priv_leave + cas_leave + oth_leave + paid_compen_leave)) / dateInMonth;
                                }
                                else
                                {
                                    mMnthyInc = -reimMast.MonthlyIncrem;
                                }
                                if (!string.IsNullOrEmpty(reimMast.Increment_col_code))
                                {
                                    // Removes the value the attendance row already holds in the
                                    // increment column. The emppay value for the same column is
                                    // added back below.
                                    mMnthyInc = mMnthyInc - Conversion.Val(Convert.ToString(drAttenBasket[reimMast.Increment_col_code]));
                                }
                            }
                            // Paid days are present days plus sick, privilege, casual, other and
                            // paid compensatory leave, divided by tot_day. A tot_day of 0 gives a
                            // double infinity or NaN, not an exception.
                            if (mReimburseCalc == "1")
                            {
                                mMnthyInc = mMnthyInc + reimMast.AvailableBal + ((reimMast.MonthlyIncrem * (mday_present + sk_leave + priv_leave + cas_leave + oth_leave + paid_compen_leave)) / dateInMonth);
                                if (!string.IsNullOrEmpty(reimMast.Increment_col_code))
                                {
                                    // This increment comes from the emppay row, scaled by the same
                                    // paid-days ratio.
                                    mMnthyInc = mMnthyInc + ((Conversion.Val(Convert.ToString(drEMpay[reimMast.Increment_col_code]))) * (mday_present + sk_leave + priv_leave + cas_leave + oth_leave + paid_compen_leave)) / dateInMonth;
                                }
                            }
                            else
                            {
                                mMnthyInc = mMnthyInc + reimMast.AvailableBal + reimMast.MonthlyIncrem;
                                if (!string.IsNullOrEmpty(reimMast.Increment_col_code))
                                    mMnthyInc = mMnthyInc + (Conversion.Val(Convert.ToString(drEMpay[reimMast.Increment_col_code])));
                            }
                            // The salary column for the employee's grade decides the rounding.
                            // Floor rounds to zero decimals, Ceiling uses a 0.05 step, Nearest
                            // keeps one decimal, and any other setting keeps two decimals.
                            if (objSalCol.round_to == SalaryColumn.RoundOff.Floor)
                            {
                                mMnthyInc = CommonFunctions.RoundOff(mMnthyInc, 0);
                            }
                            else if (objSalCol.round_to == SalaryColumn.RoundOff.Ceiling)
                            {
                                mMnthyInc = CommonFunctions.Ceiling(mMnthyInc, 0.05);
                            }
                            else if (objSalCol.round_to == SalaryColumn.RoundOff.Nearest)
                            {
                                // Scaling by ten, rounding to zero places and dividing by ten
                                // leaves one decimal place.
                                mMnthyInc = CommonFunctions.RoundOff(mMnthyInc * 10, 0) / 10;
                            }
                            else
                            {
                                mMnthyInc = CommonFunctions.RoundOff(mMnthyInc, 2);
                            }
                            Dictionary<string, object> colcontainer = new Dictionary<string, object>();
                            // mResult stays 0 when nothing is saved, and 0 does not count as a
                            // failure below.
                            int mResult = 0;
                            if (IsUploadReimbuse == true)
                            {
                                // The direct path writes the rounded amount as it is, including
                                // zero or negative values.
                                colcontainer.Add(reimMast.objSalaryColumn.col_code, mMnthyInc);
                                mResult = objsaldb1.Save(colcontainer, mnth_year, emp_code, "", 0, 0);
                            }
                            else
                            {
                                double mMnthyIncAbs = 0;
                                if (mCheckYearly)
                                {
                                    // Yearly mode replaces the computed amount with the remaining
                                    // yearly entitlement, YearAmt minus used_amount. The claim is
                                    // capped by the supporting amount left after used_amount and
                                    // the column's current value. Example: YearAmt 5000, used 300,
                                    // SupportingAmt 800, current 100 gives min(400, 4700) = 400.
                                    mMnthyInc = reimMast.YearAmt - reimMast.used_amount;
                                    if (Math.Min((reimMast.SupportingAmt - reimMast.used_amount - Conversion.Val(Convert.ToString(drAttenBasket[reimMast.objSalaryColumn.col_code]))), mMnthyInc) > 0)
                                        mMnthyIncAbs = Math.Min((reimMast.SupportingAmt - reimMast.used_amount - Conversion.Val(Convert.ToString(drAttenBasket[reimMast.objSalaryColumn.col_code]))), mMnthyInc);

                                }
                                else
                                {
                                    // Here the computed amount is capped by SupportingAmt minus
                                    // the part of used_amount beyond the column's current value,
                                    // floored at zero. Example: SupportingAmt 800, used 300,
                                    // current 100, amount 1000 gives min(800 - 200, 1000) = 600.
                                    mMnthyIncAbs = Math.Min((reimMast.SupportingAmt - Math.Max(reimMast.used_amount - Conversion.Val(Convert.ToString(drAttenBasket[reimMast.objSalaryColumn.col_code])),0)), mMnthyInc);
                                }
                                // A non-positive claim is not saved, so the column keeps whatever
                                // value it already had.
                                if (mMnthyIncAbs > 0)
                                {
                                    colcontainer.Add(reimMast.objSalaryColumn.col_code, mMnthyIncAbs);
                                    mResult = objsaldb1.Save(colcontainer, mnth_year, emp_code, "", 0, 0);
                                }
                            }
                            // A failed save stops the step, naming the employee and month. Saves
                            // made before it remain.
                            if (mResult < 0)
                            {
                                ErrorMsg = $"failed to execute for employee code: {emp_code} and month - year: {mnth_year}.";
                                return false;
                            }
                        }
                    }
                }
                else
                {
                    // Only the first missing source, in this order, is reported.
                    if(dtAtBasket == null)
                    {
                        ErrorMsg = "failed to execute, couldn't fetch At Pay Time data.";
                    }
                    else if(dteMPPay == null)
                    {
                        ErrorMsg = "failed to execute, couldn't fetch Salary Structure data.";
                    }
                    else if(dtEmpinfo == null)
                    {
                        ErrorMsg = "failed to execute, couldn't fetch employee details.";
                    }
                    else if(objreimMastLst == null)
                    {
                        ErrorMsg = "failed to execute, Reimbursement details are not available.";
                    }
                    return false;
                }
                return true;

            }
            catch (Exception ex)
            {
                // Any exception is logged with the type resolved from MYNAMESPACE, and only a
                // generic message is left in ErrorMsg.
                Type mType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Failed to execute UploadReimbursements.", ex, mType, ExceptionHandler.ExceptionType.BLLError);

                this.ErrorMsg = "failed to execute.";
                return false;
            }

        }
        /// <summary>
        /// Runs the weekly-off calculation for every employee in the batch for the month, in the
        /// order GetBatchTransList returns them. The first employee whose calculation returns false
        /// stops the loop; employees already processed keep their results.
        /// </summary>
        private bool CalPaidHolidaysWklyOff(bool pChkCombined, int batchId, int mnth_year)
        {
            try
            {
                // Replaces the shared objSalaryProcessDB field, so other methods using that field
                // afterwards see this instance.
                objSalaryProcessDB = new SalaryProcessDB(mCompanyCode);
                BatchMastManager objBatchMastMgr = new BatchMastManager(objSpineUserIdentity);
                List<BatchTrans> lstBatchTrans = objBatchMastMgr.GetBatchTransList(batchId);
                foreach (BatchTrans mBatchTrans in lstBatchTrans)
                {
                    bool mResult = objSalaryProcessDB.CalculateWklyOff(pChkCombined, mnth_year, mBatchTrans.objEmployee.emp_code);
                    if (mResult == false)
                    {
                        ErrorMsg = $"failed to execute for employee code :{mBatchTrans.objEmployee.emp_code} and month - year: {mnth_year}.";
                        return false;
                    }
                }
                return true;
            }
            catch(Exception)
            {
                // The exception is not logged here; callers see only this message.
                ErrorMsg = "failed to execute";
                return false;
            }
        }
        /// <summary>
        /// Writes expense amounts for each batch employee into the columns listed by the
        /// Process/UploadExpenseCol setup. All column values for one employee go out in one save,
        /// and a failed save stops the loop.
        /// </summary>
        private bool UploadExpense(int batchId, int mnth_year)
        {
            try
            {
                AppSetUpDB objAppSetUpDB = new AppSetUpDB(mCompanyCode);
                AppSetUp objsetup = objAppSetUpDB.GetItem("Process", "UploadExpenseCol");
                // RemoveEmptyEntries drops blank segments, so "a,,b" yields two columns and a
                // blank setting yields none.
                List<string> colLst = Convert.ToString(objsetup.SetupValue ?? "").Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries)?.ToList();
                // When no column is configured, the setup's DefaultValue becomes the only target
                // column.
                if(colLst == null)
                {
                    colLst.Add(objsetup.DefaultValue);
                }
                else if(colLst.Count == 0)
                {
                    colLst.Add(objsetup.DefaultValue);
                }
                SalaryProcessDB objsaldb = new SalaryProcessDB(mCompanyCode, objSpineUserIdentity, (DraroTro.BO.StandardFilters)null);
                BatchMastManager objBatchMastMgr = new BatchMastManager(objSpineUserIdentity);
                List<BatchTrans> lstBatchTrans = objBatchMastMgr.GetBatchTransList(batchId);
                SalaryStructureDB objsaldb1 = new SalaryStructureDB(SalaryStructure.SalaryPayType.Salary, objSpineUserIdentity);

                foreach (BatchTrans mBatchTrans in lstBatchTrans)
                {
                    Dictionary<string, object> colcontainer = new Dictionary<string, object>();
                    foreach (string column in colLst)
                    {
                        // The call takes no column argument, so every configured column receives
                        // the same per-employee amount.
                        double mResult = objsaldb.UploadExpense(mnth_year, mBatchTrans.objEmployee.emp_code);
                        if (mResult != 0)
                        {
                            // A column name repeated in the setting makes Add throw, which the
                            // catch turns into a failure for the whole step.
                            colcontainer.Add(column, mResult);
                        }
                    }
                    // An employee whose amounts are all zero is skipped with no save.
                    if(colcontainer.Count > 0)
                    {
                        int save_mResult = objsaldb1.Save(colcontainer, mnth_year, mBatchTrans.objEmployee.emp_code, "", 0, 0);
                        if (save_mResult < 0)
                        {
                            ErrorMsg = $"failed to execute for employee code :{mBatchTrans.objEmployee.emp_code} and month - year: {mnth_year}.";
                            return false;
                        }
                    }
                }
                return true;
            }
            catch (Exception)
            {
                ErrorMsg = "failed to execute";
                return false;
            }
        }

        /// <summary>
        /// Caps each leave type's used days at the employee's available balance and moves the
        /// excess into day_absent. Salary rows give the used and increment values; a leave balance
        /// summary report, built for the grade's leave year pattern, gives the opening balances.
        /// Only employees that have a leave master row are saved. Returns false on the first failed
        /// save or on an exception.
        /// </summary>
        private bool ApplyLeaveRule( BatchMast objBatchMast, int pForMnthYr)
        {
            SalaryStructureDB objsalValueDB = null;
            LeaveMasterManager objLevMastMgr = null;
            EmployeeManager obempmanager = new EmployeeManager(objSpineUserIdentity);

            LeaveMasterDB objLeaveMasterDB = new LeaveMasterDB(mCompanyCode);
            LeaveInfoDB objLeaveInfoDB = new LeaveInfoDB(mCompanyCode, objSpineUserIdentity);

            DataTable mdtsal = null;
            DataTable mdtleavemast = null;
            DataTable mdtLeaveSummRpt = null;
            double PrivABS;
            double CasABS;
            double SICKABS;
            double OthABS;
            double CompABS;
            double L1ABS;
            double L2ABS;
            double L3ABS;
            double L4ABS;
            double L5ABS;
            double ABSDay;


            try
            {
                objsalValueDB = null;
                objLevMastMgr = null;

                mdtsal = null;
                mdtleavemast = null;
                mdtLeaveSummRpt = null;
                ABSDay = 0;

                PrivABS = 0;
                CasABS = 0;
                SICKABS = 0;
                OthABS = 0;
                CompABS = 0;
                L1ABS = 0;
                L2ABS = 0;
                L3ABS = 0;
                L4ABS = 0;
                L5ABS = 0;
                // Used-leave, increment and absence columns for the ten leave types. They are read
                // back from the month's salary rows by these bare names.
                List<string> dbcoll = new List<string>()
                            {"atten_basket.emp_code" , "atten_basket.mnth_year",
                        "atten_basket.GradeId" ,
                        "sk_leave","priv_leave","cas_leave","othleave","compen_leave_enjoy","compen_leave_accrued", "L1","L2","L3","L4","L5",
                        "sk_increm","cas_increm","priv_increm","compen_increm","OthIncrement","L1_increm","L2_increm","L3_increm","L4_increm","L5_increm", "day_absent"};

                // Balance columns from the leave master. Below, these rows are only checked for an
                // employee's presence; their balance values are not read.
                List<string> FD = new List<string>()
                    {
                        "leave_mast.emp_code",
                        "bal_sk_leave","bal_cas_leave","bal_priv_leave","bal_compen_leave","bal_Oth_leave",
                        "bal_L1_leave","bal_L2_leave","bal_L3_leave","bal_L4_leave","bal_L5_leave"
                    };
                objsalValueDB = new SalaryStructureDB(SalaryStructure.SalaryPayType.Salary, objSpineUserIdentity);
                objLevMastMgr = new LeaveMasterManager(objSpineUserIdentity);

                mdtsal = objsalValueDB.GetList((DraroTro.BO.StandardFilters)null, dbcoll, pForMnthYr, objBatchMast.Batchid);
                mdtleavemast = objLevMastMgr.GetList((DraroTro.BO.StandardFilters)null, objSpineUserIdentity, null, FD, pForMnthYr, 0, 0, objBatchMast.Batchid, null, null, true);

                // If either source is null, the method returns true without changing anything.
                if (mdtsal != null && mdtleavemast != null)
                {
                    Dictionary<string, object> colcontainer = null;

                    foreach (DataRow mdr in mdtsal.Rows)
                    {
                        colcontainer = new Dictionary<string, object>();
                        // Counters are reset per employee, so one employee's excess days never
                        // flow into the next one's day_absent.
                        ABSDay = 0;
                        mdtLeaveSummRpt = null;
                        PrivABS = 0;
                        CasABS = 0;
                        SICKABS = 0;
                        OthABS = 0;
                        CompABS = 0;
                        L1ABS = 0;
                        L2ABS = 0;
                        L3ABS = 0;
                        L4ABS = 0;
                        L5ABS = 0;

                        int emp_code = Convert.ToInt32(mdr["emp_code"]);
                        DraroTro.BO.StandardFilters filters = new DraroTro.BO.StandardFilters();
                        filters.EmployeeID = emp_code.ToString();
                        Employee empinfo = obempmanager.GetItem(emp_code);
                        // The leave configuration is looked up by the grade on the employee
                        // master, not by the salary row's GradeId.
                        LeaveInfo obj = objLeaveInfoDB.GetItem(empinfo.GradeId);
                        if(obj != null)
                        {
                            int mnthno = 0;
                            // The month is converted to the grade's leave-year pattern and then
                            // split into a period year and a month number for the balance report.
                            int mnthyear = CommonFunctions.GetYearAsPerYearPatternFromMnthYear(pForMnthYr, (int)obj.cal);
                            int year = CommonFunctions.ReturnPeriod((CommonFunctions.YearPatternType)((int)obj.cal), mnthyear, ref mnthno);

                            // With no leave configuration the report stays null and is still
                            // passed to GetLeaveBal below.
                            mdtLeaveSummRpt = objLeaveMasterDB.GetLeaveBalanceSummaryReport(filters, objSpineUserIdentity, year, mnthno, "SL,PL,CL,CO,OL,L1,L2,L3,L4,L5");
                        }
                        DataRow leavemast = mdtleavemast.AsEnumerable().Where(x => Convert.ToInt32(x["emp_code"]) == emp_code).FirstOrDefault();
                        // Employees without a leave master row are skipped and their salary row is
                        // left untouched.
                        if (leavemast != null)
                        {
                            // Each call adds its excess to the shared ABSDay by ref, so after the
                            // ten calls ABSDay holds the total excess across all leave types.
                            PrivABS = GetABSDays(objLevMastMgr.GetLeaveBal(mdtLeaveSummRpt, "PL"), Conversion.Val(Convert.ToString(mdr["priv_increm"])), Conversion.Val(Convert.ToString(mdr["priv_leave"])), ref ABSDay);
                            colcontainer.Add("priv_leave", PrivABS);
                            CasABS = GetABSDays(objLevMastMgr.GetLeaveBal(mdtLeaveSummRpt, "CL"), Conversion.Val(Convert.ToString(mdr["cas_increm"])), Conversion.Val(Convert.ToString(mdr["cas_leave"])), ref ABSDay);
                            colcontainer.Add("cas_leave", CasABS);
                            SICKABS = GetABSDays(objLevMastMgr.GetLeaveBal(mdtLeaveSummRpt, "SL"), Conversion.Val(Convert.ToString(mdr["sk_increm"])), Conversion.Val(Convert.ToString(mdr["sk_leave"])), ref ABSDay);
                            colcontainer.Add("sk_leave", SICKABS);
                            OthABS = GetABSDays(objLevMastMgr.GetLeaveBal(mdtLeaveSummRpt, "OL"), Conversion.Val(Convert.ToString(mdr["OthIncrement"])), Conversion.Val(Convert.ToString(mdr["othleave"])), ref ABSDay);
                            colcontainer.Add("othleave", OthABS);
                            // For compensatory leave, accrued days are added to the increment
                            // before the cap is applied.
                            CompABS = GetABSDays(objLevMastMgr.GetLeaveBal(mdtLeaveSummRpt, "CO"), Conversion.Val(Convert.ToString(mdr["compen_increm"])) + Conversion.Val(Convert.ToString(mdr["compen_leave_accrued"])), Conversion.Val(Convert.ToString(mdr["compen_leave_enjoy"])), ref ABSDay);
                            colcontainer.Add("compen_leave_enjoy", CompABS);
                            L1ABS = GetABSDays(objLevMastMgr.GetLeaveBal(mdtLeaveSummRpt, "L1"), Conversion.Val(Convert.ToString(mdr["L1_increm"])), Conversion.Val(Convert.ToString(mdr["L1"])), ref ABSDay);
                            colcontainer.Add("L1", L1ABS);
                            L2ABS = GetABSDays(objLevMastMgr.GetLeaveBal(mdtLeaveSummRpt, "L2"), Conversion.Val(Convert.ToString(mdr["L2_increm"])), Conversion.Val(Convert.ToString(mdr["L2"])), ref ABSDay);
                            colcontainer.Add("L2", L2ABS);
                            L3ABS = GetABSDays(objLevMastMgr.GetLeaveBal(mdtLeaveSummRpt, "L3"), Conversion.Val(Convert.ToString(mdr["L3_increm"])), Conversion.Val(Convert.ToString(mdr["L3"])), ref ABSDay);
                            colcontainer.Add("L3", L3ABS);
                            L4ABS = GetABSDays(objLevMastMgr.GetLeaveBal(mdtLeaveSummRpt, "L4"), Conversion.Val(Convert.ToString(mdr["L4_increm"])), Conversion.Val(Convert.ToString(mdr["L4"])), ref ABSDay);
                            colcontainer.Add("L4", L4ABS);
                            L5ABS = GetABSDays(objLevMastMgr.GetLeaveBal(mdtLeaveSummRpt, "L5"), Conversion.Val(Convert.ToString(mdr["L5_increm"])), Conversion.Val(Convert.ToString(mdr["L5"])), ref ABSDay);
                            colcontainer.Add("L5", L5ABS);
                            // Excess leave days are added on top of the absence already recorded,
                            // not written in place of it.
                            colcontainer.Add("day_absent", ABSDay + Conversion.Val(Convert.ToString(mdr["day_absent"])));

                            int mResult = objsalValueDB.Save(colcontainer, pForMnthYr, emp_code, "", 0, 0);
                            if (mResult < 0)
                            {
                                ErrorMsg = $"failed to execute for employee code: {emp_code} and month - year: {pForMnthYr}.";
                                return false;
                            }
                        }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                // Logs the exception but leaves ErrorMsg unchanged.
                Type mType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Error occured while updating Leaves through Leave Rule.", ex, mType, ExceptionHandler.ExceptionType.BLLError);
                return false;
            }
        }
        /// <summary>
        /// Returns the leave days that can be paid from balance + increment, and adds the uncovered
        /// days to ABSDay. Example: balance 2, increment 1, used 5 gives a shortfall of 2, returns
        /// 3 and adds 2 to ABSDay. With no shortfall, used_leave is returned unchanged.
        /// </summary>
        private double GetABSDays(double balance_leave, double increment_leave, double used_leave, ref double ABSDay)
        {
            double mUsedLeave = 0;
            double balleave = 0;

            balleave = balance_leave + increment_leave - used_leave;

            if (balleave < 0)
            {
                // The shortfall is capped at the days actually used, so the result is never below
                // zero. Example: balance -3, increment 0, used 2 gives -5, capped to -2, which
                // returns 0 and adds 2.
                if (Math.Abs(balleave) > used_leave)
                    balleave = used_leave * -1;
                mUsedLeave = used_leave + balleave; // balaleave in negative
                ABSDay += Math.Abs(balleave);
            }
            else
                mUsedLeave = used_leave;

            return mUsedLeave;
        }
        #endregion
    }
}
