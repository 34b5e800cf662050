/*
 * Turns a batch's recorded absent days into leave usage, logs batch salary actions, and totals
 * loan deductions for payroll. UpdateAbsentToCL walks the employees with absence in one batch and
 * month. It charges their absence against leave types in the priority order set in the app setup.
 * GetABSDays_Leave does the charging for one leave type, passing the remaining absence to the next
 * type through ref parameters. CalculateLoanAmountAndInterest adds up loan principal and interest
 * per code for one employee. SaveUserLog writes audit entries; both methods use the partial
 * class's shared fields such as objSpineUserIdentity, objSalaryAtPayDB and objUserLogManager.
 */
#region NameSpace

using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;

using SpinePayCommon.BO;
using DaldeNix.DAL;
using SpinePayCommon.BLL;
using DraroTro.BLL;
using DraroTro.DAL;

using DraroTro.BO;
using DraroTro.BO.Salary;
using DraroTro.BO.Loan;
using static DraroTro.BO.StrEnum;


using DraroTro.BLL.Loan;
using SpinePayCommon.BO;
using static DraroTro.BO.Salary.SalaryStructure;

using SpineDBHelper;
using SylaTec;
using SpinePayCommon.DAL;
using DraroTro.DAL.Leave;
using DraroTro.BLL.Leave;
using Microsoft.VisualBasic;
using DraroTro.BO.Leave;

#endregion

namespace DaldeNix.BLL
{
    public partial class SalaryProcessManager
    {
        /// <summary>
        /// Loads the attendance rows and leave master rows for the batch and month. For each
        /// employee with positive day_absent and a leave master row, it charges the absence to each
        /// listed leave type in turn and saves the new used-leave columns plus the leftover
        /// day_absent. Returns false at the first failed save; employees saved before that stay
        /// saved. Also returns false on any exception. Returns true otherwise, including when a
        /// required source comes back null and nothing is updated.
        /// </summary>
        private bool UpdateAbsentToCL(BatchMast objBatchMast, int pForMnthYr)
        {
            SalaryStructureDB objSalaryStructureDB = null;
            DataTable dtAtten_Basket = null;
            LeaveMasterManager objLeaveMasterManager = null;
            AppSetUpDB objAppSetUpDB = null;
            AppSetUp objAppSetUp = null;
            DataTable dtLeave_Mast = null;
            DataRow drLeave_Mast = null;
            List<LeaveUsed> lstLeaveUsed = null;

            try
            {
                // ABSDay is the absence still to be charged, and day_absent mirrors it as the
                // value written back. Each *_ABSDay holds the new used total for its leave type,
                // not the number of days charged.
                double ABSDay = 0D, day_absent = 0D, sk_ABSDay = 0D, priv_ABSDay = 0D, cas_ABSDay = 0D, Oth_ABSDay = 0D, CO_ABSDay = 0D, L1_ABSDay = 0D, L2_ABSDay, L3_ABSDay, L4_ABSDay, L5_ABSDay;
                L2_ABSDay = 0; L3_ABSDay = 0; L4_ABSDay = 0; L5_ABSDay = 0;
                int usedfromperiod = 0;
                objAppSetUpDB = new AppSetUpDB(mCompanyCode);
                objSalaryStructureDB = new SalaryStructureDB(SalaryPayType.Until_Next_Increment_Days, objSpineUserIdentity);
                objLeaveMasterManager = new LeaveMasterManager(objSpineUserIdentity);
                LeaveUsedManager objLeaveUsedManager = new LeaveUsedManager(objSpineUserIdentity);
                // The setup value is a comma-separated list of leave codes in priority order. For
                // example, "CL,PL" charges casual leave before privileged leave.
                objAppSetUp = objAppSetUpDB.GetItem("Leave", "AbsLeaveType");
                // For each leave type, the basket gives the used days (sk_leave, L1…), the
                // increment for the period (*_increm) and the encashed days (*ench, *_ench).
                // GetABSDays_Leave needs these three values.
                List<string> salaryCols = new List<string>() { "atten_basket.emp_code", "atten_basket.mnth_year", "atten_basket.GradeId" ,"day_absent", "sk_leave", "priv_leave", "cas_leave", "othleave", "compen_leave_enjoy", "compen_leave_accrued",
                    "L1","L2","L3","L4","L5",
                    "sk_increm","cas_increm","priv_increm","compen_increm","OthIncrement",
                    "L1_increm","L2_increm","L3_increm","L4_increm","L5_increm",
                    "plench", "clench", "skench", "otench", "coench",
                    "L1_ench","L2_ench","L3_ench","L4_ench","L5_ench"};
                // The balances in these columns are not read below; the employee's row is only
                // tested for existence. Opening balances come instead from the summary report
                // built per employee.
                List<string> cols = new List<string> { "leave_mast.emp_code", "bal_sk_leave", "bal_cas_leave", "bal_priv_leave", "bal_compen_leave",
                    "bal_Oth_leave","bal_L1_leave","bal_L2_leave","bal_L3_leave","bal_L4_leave","bal_L5_leave" };
                dtAtten_Basket = objSalaryStructureDB.GetList(null, salaryCols, pForMnthYr, objBatchMast.Batchid);
                dtLeave_Mast = objLeaveMasterManager.GetList(null, objSpineUserIdentity, null, cols, pForMnthYr, 0, 0, objBatchMast.Batchid);
              
                // Each entry gives, per employee and leave type, the month-year from which that
                // leave may absorb absence.
                lstLeaveUsed = objLeaveUsedManager.GetList();

                // If any of the four sources is null, no employee is updated and the method still
                // returns true.
                if (dtAtten_Basket != null && dtLeave_Mast != null && objAppSetUp != null && lstLeaveUsed !=null)
                {
                    // A null setup value gives an empty array, so no employee is updated.
                    // RemoveEmptyEntries drops blank entries such as the middle of "CL,,PL".
                    // Entries are not trimmed, so "CL, PL" yields " PL", which matches no case
                    // below and is ignored.
                    string[] AbsLeaveOrder = Convert.ToString(objAppSetUp.SetupValue??"").Split(new char[] { ',' },StringSplitOptions.RemoveEmptyEntries);
                    Dictionary<string, object> objDictionary = null;

                    EmployeeManager empmanager = new EmployeeManager(objSpineUserIdentity);
                    LeaveMasterDB objLeaveBalDB = new LeaveMasterDB(mCompanyCode);
                    LeaveInfoDB objLeaveInfoDB = new LeaveInfoDB(mCompanyCode,objSpineUserIdentity);

                  // Every accumulator is reset per employee, so leftover absence from one employee
                  // never carries into the next.
                  foreach (DataRow drAtten_Basket in dtAtten_Basket.Rows)
                  {
                      day_absent = 0D;
                      sk_ABSDay = 0D;
                      priv_ABSDay = 0D;
                      cas_ABSDay = 0D;
                      Oth_ABSDay = 0D;
                      CO_ABSDay = 0D;
                      L1_ABSDay = 0D; L2_ABSDay = 0D; L3_ABSDay = 0D; L4_ABSDay = 0D; L5_ABSDay = 0D;
                      ABSDay = 0D;
                      day_absent = 0D;
                      usedfromperiod = 0;
                      int emp_code = Convert.ToInt32(drAtten_Basket["emp_code"]);

                      //leaveBal
                      StandardFilters objFilters = new StandardFilters();
                      objFilters.EmployeeID = emp_code.ToString();
                      DataTable dt = null;
                      // The employee's grade selects the leave settings. Its cal value sets the
                      // year pattern used to locate the leave period.
                      var emp=empmanager.GetItem(emp_code);
                      var grid = objLeaveInfoDB.GetItem(emp.GradeId);
                      // Without leave settings for the grade, dt stays null and is passed as is to
                      // every GetLeaveBal call below.
                      if (grid != null)
                      {
                          int period_Rpt = 0;
                          // The month-year is mapped to a year under the grade's pattern.
                          // ReturnPeriod then gives the period value and fills period_Rpt, which
                          // the balance summary report needs for all ten leave codes.
                          int Year = CommonFunctions.GetYearAsPerYearPatternFromMnthYear(pForMnthYr, (int)grid.cal);
                          int period_value = CommonFunctions.ReturnPeriod((CommonFunctions.YearPatternType)((int)grid.cal), Year, ref period_Rpt);
                          dt = objLeaveBalDB.GetLeaveBalanceSummaryReport(objFilters, objSpineUserIdentity, period_value, period_Rpt, "SL,PL,CL,CO,OL,L1,L2,L3,L4,L5");
                      }

                      // Appending "" turns DBNull into an empty string, which Conversion.Val reads
                      // as 0. Rows with no absence are therefore skipped untouched.
                      if (Conversion.Val(drAtten_Basket["day_absent"] + "") > 0)
                      {
                          ABSDay = Conversion.Val(drAtten_Basket["day_absent"] + "");
                          day_absent = ABSDay;
                          // Employees with no leave master row are skipped, even when they have
                          // absence.
                          drLeave_Mast = dtLeave_Mast.AsEnumerable().Where(x => Convert.ToInt32(x["emp_code"]) == Convert.ToInt32(drAtten_Basket["emp_code"])).FirstOrDefault();
                          if (drLeave_Mast != null && AbsLeaveOrder.Length > 0)
                          {
                              objDictionary = new Dictionary<string, object>();
                              
                              // The array's order matters. Each call below can only charge what
                              // earlier leave types left in ABSDay.
                              for (int i = 0; i < AbsLeaveOrder.Length; i++)
                              {
                                  // The lookup matches the leave code exactly as written in the
                                  // setup value, while the switch compares it lowercased. With no
                                  // matching entry, FirstOrDefault gives 0, which never blocks
                                  // charging for a positive month-year.
                                  usedfromperiod =lstLeaveUsed.Where(x=>x.emp_code==Convert.ToInt32(drAtten_Basket["emp_code"])&&x.LeaveType==AbsLeaveOrder[i]).Select(x=>x.start_mnth_year).FirstOrDefault();

                                  // Unknown codes are ignored. A repeated code, or any two of co,
                                  // co- and co+, adds the same dictionary key twice. The second
                                  // Add then throws ArgumentException, the outer catch handles it
                                  // and the method returns false.
                                  switch (AbsLeaveOrder[i].ToLower())
                                  {
                                      case "cl":
                                          cas_ABSDay = GetABSDays_Leave(usedfromperiod, pForMnthYr, objLeaveMasterManager.GetLeaveBal(dt, "CL"),
                                              Conversion.Val(drAtten_Basket["cas_increm"] + ""),
                                              Conversion.Val(drAtten_Basket["cas_leave"] + ""),
                                              Conversion.Val(drAtten_Basket["clench"] + ""),
                                              ref ABSDay, ref day_absent);
                                          objDictionary.Add("cas_leave", cas_ABSDay);
                                          break;
                                      case "pl":
                                          priv_ABSDay = GetABSDays_Leave(usedfromperiod, pForMnthYr, objLeaveMasterManager.GetLeaveBal(dt, "PL"),
                                              Conversion.Val(drAtten_Basket["priv_increm"] + ""),
                                              Conversion.Val(drAtten_Basket["priv_leave"] + ""),
                                              Conversion.Val(drAtten_Basket["plench"] + ""),
                                              ref ABSDay, ref day_absent);
                                          objDictionary.Add("priv_leave", priv_ABSDay);
                                          break;
                                      case "sl":
                                          sk_ABSDay = GetABSDays_Leave(usedfromperiod, pForMnthYr, objLeaveMasterManager.GetLeaveBal(dt, "SL"),
                                              Conversion.Val(drAtten_Basket["sk_increm"] + ""),
                                              Conversion.Val(drAtten_Basket["sk_leave"] + ""),
                                              Conversion.Val(drAtten_Basket["skench"] + ""),
                                              ref ABSDay, ref day_absent);
                                          objDictionary.Add("sk_leave", sk_ABSDay);
                                          break;
                                      case "ol":
                                      case "oth":
                                          Oth_ABSDay = GetABSDays_Leave(usedfromperiod, pForMnthYr, objLeaveMasterManager.GetLeaveBal(dt, "OL"),
                                              Conversion.Val(drAtten_Basket["OthIncrement"] + ""),
                                              Conversion.Val(drAtten_Basket["othleave"] + ""),
                                              Conversion.Val(drAtten_Basket["otench"] + ""),
                                              ref ABSDay, ref day_absent);
                                          objDictionary.Add("othleave", Oth_ABSDay);
                                          break;
                                      case "co":
                                          // For compensatory leave, the credit for the period is
                                          // the increment plus the accrued days, and enjoyed days
                                          // count as used. The co, co- and co+ cases compute the
                                          // same way.
                                          CO_ABSDay = GetABSDays_Leave(usedfromperiod, pForMnthYr, objLeaveMasterManager.GetLeaveBal(dt, "CO"),
                                              Conversion.Val(drAtten_Basket["compen_increm"] + "") + Conversion.Val(drAtten_Basket["compen_leave_accrued"] + ""),
                                              Conversion.Val(drAtten_Basket["compen_leave_enjoy"] + ""),
                                              Conversion.Val(drAtten_Basket["coench"] + ""),
                                              ref ABSDay, ref day_absent);
                                          objDictionary.Add("compen_leave_enjoy", CO_ABSDay);
                                          break;
                                      case "co-":
                                          CO_ABSDay = GetABSDays_Leave(usedfromperiod, pForMnthYr, objLeaveMasterManager.GetLeaveBal(dt, "CO"),
                                               Conversion.Val(drAtten_Basket["compen_increm"] + "") + Conversion.Val(drAtten_Basket["compen_leave_accrued"] + ""),
                                               Conversion.Val(drAtten_Basket["compen_leave_enjoy"] + ""),
                                               Conversion.Val(drAtten_Basket["coench"] + ""),
                                              ref ABSDay, ref day_absent);
                                          objDictionary.Add("compen_leave_enjoy", CO_ABSDay);
                                          break;
                                      case "co+":
                                          CO_ABSDay = GetABSDays_Leave(usedfromperiod, pForMnthYr, objLeaveMasterManager.GetLeaveBal(dt, "CO"),
                                                Conversion.Val(drAtten_Basket["compen_increm"] + "") + Conversion.Val(drAtten_Basket["compen_leave_accrued"] + ""),
                                                Conversion.Val(drAtten_Basket["compen_leave_enjoy"] + ""),
                                                Conversion.Val(drAtten_Basket["coench"] + ""),
                                              ref ABSDay, ref day_absent);
                                          objDictionary.Add("compen_leave_enjoy", CO_ABSDay);
                                          break;
                                      case "l1":
                                          L1_ABSDay = GetABSDays_Leave(usedfromperiod, pForMnthYr, objLeaveMasterManager.GetLeaveBal(dt, "L1"), Conversion.Val(drAtten_Basket["L1_increm"] + ""),
                                              Conversion.Val(drAtten_Basket["L1"] + ""), Conversion.Val(drAtten_Basket["L1_ench"] + ""), ref ABSDay, ref day_absent);
                                          objDictionary.Add("L1", L1_ABSDay);
                                          break;
                                      case "l2":
                                          L2_ABSDay = GetABSDays_Leave(usedfromperiod, pForMnthYr, objLeaveMasterManager.GetLeaveBal(dt, "L2"), Conversion.Val(drAtten_Basket["L2_increm"] + ""),
                                              Conversion.Val(drAtten_Basket["L2"] + ""), Conversion.Val(drAtten_Basket["L2_ench"] + ""), ref ABSDay, ref day_absent);
                                          objDictionary.Add("L2", L2_ABSDay);
                                          break;

                                      case "l3":
                                          L3_ABSDay = GetABSDays_Leave(usedfromperiod, pForMnthYr, objLeaveMasterManager.GetLeaveBal(dt, "L3"), Conversion.Val(drAtten_Basket["L3_increm"] + ""),
                                              Conversion.Val(drAtten_Basket["L3"] + ""), Conversion.Val(drAtten_Basket["L3_ench"] + ""), ref ABSDay, ref day_absent);
                                          objDictionary.Add("L3", L3_ABSDay);
                                          break;
                                      case "l4":
                                          L4_ABSDay = GetABSDays_Leave(usedfromperiod, pForMnthYr, objLeaveMasterManager.GetLeaveBal(dt, "L4"), Conversion.Val(drAtten_Basket["L4_increm"] + ""),
                                              Conversion.Val(drAtten_Basket["L4"] + ""), Conversion.Val(drAtten_Basket["L4_ench"] + ""), ref ABSDay, ref day_absent);
                                          objDictionary.Add("L4", L4_ABSDay);
                                          break;

                                      case "l5":
                                          L5_ABSDay = GetABSDays_Leave(usedfromperiod, pForMnthYr, objLeaveMasterManager.GetLeaveBal(dt, "L5"), Conversion.Val(drAtten_Basket["L5_increm"] + ""),
                                              Conversion.Val(drAtten_Basket["L5"] + ""), Conversion.Val(drAtten_Basket["L5_ench"] + ""), ref ABSDay, ref day_absent);
                                          objDictionary.Add("L5", L5_ABSDay);
                                          break;
                                  }

                              }
                            
                              // After the loop, day_absent holds the absence that no listed leave
                              // type could cover.
                              objDictionary.Add("day_absent", day_absent);
                             
                              // The dictionary keys are the column names to update; this covers
                              // only the leave types listed in the setup plus day_absent.
                              int retSaveEmpStr = objSalaryStructureDB.Save(objDictionary, pForMnthYr, emp_code, "", 0, 0);
                              if (retSaveEmpStr < 0)
                              {
                                  ErrorMsg = string.Format("failed to execute for employee code: {0} and month - year: {1}.", emp_code, pForMnthYr);
                                  return false;
                              }
                          }
                      }

                  }
                }

                return true;
            }
            catch (Exception ex)
            {
                // The exception detail is dropped; callers see only this generic message.
                ErrorMsg = "failed to execute";
                return false;
            }
        }

        /// <summary>
        /// Available leave is balance + increment − used − encashed. For example, 5 + 1 − 2 − 0
        /// gives 4. With ABSDay 6, the method returns 6 (2 + 4), and ABSDay and day_absent become
        /// 2. With ABSDay 3, it returns 5 and both become 0. When nothing is left to charge, the
        /// month is before Start_mnth_year, or available leave is not positive, it returns
        /// used_leave unchanged. The method returns the new used total, not the days charged.
        /// </summary>
        private double GetABSDays_Leave(int Start_mnth_year,int pForMnthYr, double balance_leave, double increment_leave,double used_leave ,double encash_leave ,ref double ABSDay,ref double day_absent)
        {
            double TotBal = 0D;
            double Used = 0D;
             TotBal = balance_leave + increment_leave - used_leave - encash_leave;
             if (ABSDay > 0 && pForMnthYr >= Start_mnth_year && TotBal > 0)
             {
                 // The leave type covers at most its available days; any absence beyond that stays
                 // for the next type in the order.
                 if (ABSDay >= TotBal)
                 {
                     Used = used_leave + TotBal;
                     ABSDay = ABSDay - TotBal;
                     day_absent = ABSDay;
                 }
                 else
                 {      
                     Used = used_leave + ABSDay;
                     ABSDay = 0D;
                     day_absent = 0D;
                 }
             }
             else
             {
                 // day_absent is resynced to ABSDay here too, so it always matches the remaining
                 // absence after each call.
                 day_absent = ABSDay;
                 Used = used_leave;
             }

            return Used;
        }

        /// <summary>
        /// For one employee, groups loan transactions by loan number, skipping loans whose master
        /// shows no positive balance. Principal is the non-interest entries plus request amounts
        /// for that loan; interest is the AutoInt entries. Both are stored under the loan's
        /// lowercased loan code and interest code. Returns 1 on success or when there is nothing to
        /// save, and -1 on a failed save or a logged exception.
        /// </summary>
        public int CalculateLoanAmountAndInterest(List<LoanTransaction> lstLoanBasket,List<EmpRequest> lstEmpRequest, int emp_code, int mnth_year)
        {
            try
            {
                if (lstLoanBasket != null)
                {

                    var EmpLoanTran = lstLoanBasket.Where(a => a.objEmployee.emp_code == emp_code).ToList();
                    // ToList never returns null, so this block always runs. An employee with no
                    // transactions gives an empty loan list, and nothing is saved.
                    if (EmpLoanTran != null)
                    {
                        Dictionary<string, object> Dictionary = new Dictionary<string, object>();

                        List<int> lstLoanNo = EmpLoanTran.Select(a => a.Loan_No).Distinct().ToList();
                        double LoanAmt;
                        double IntAmt;
                        List<EmpRequest> lstEntryForLoan;

                        foreach (int loan_no in lstLoanNo)
                        {
                            // The loan master of the first transaction for the loan stands for the
                            // whole loan.
                            var LoanMaster = EmpLoanTran.Where(a => a.Loan_No == loan_no).First().objLoanMaster;
                            if (LoanMaster.bal_loan > 0)
                            {

                                // Entries of type Int count toward neither total; only AutoInt
                                // counts as interest. For example, entries of 1000 (another type),
                                // 50 (AutoInt) and 20 (Int) give LoanAmt 1000 and IntAmt 50.
                                LoanAmt = EmpLoanTran.Where(a => ((a.Loan_No == loan_no) && (a.EntryType != StringValueAttribute.GetStringValue(EntryType.Int))
                                       && (a.EntryType != StringValueAttribute.GetStringValue(EntryType.AutoInt)))).Sum(a => a.Amt);

                                IntAmt = EmpLoanTran.Where(a => ((a.Loan_No == loan_no) && (a.EntryType == StringValueAttribute.GetStringValue(EntryType.AutoInt)))).Sum(a => a.Amt);

                                // Requests are matched on loan number alone. A null request list
                                // leaves lstEntryForLoan null and adds nothing.
                                lstEntryForLoan = lstEmpRequest?.Where(a => a.loan_no == loan_no).ToList();

                                if (lstEntryForLoan != null)
                                {
                                    LoanAmt += lstEntryForLoan.Sum(b => b.Amount);
                                }

                                // Keys are lowercased, so codes that differ only in case share one
                                // column. Loans sharing a code are added together: for example,
                                // 1000 under "HL" and 500 under "hl" give "hl" = 1500.
                                if (!string.IsNullOrEmpty(LoanMaster.loan_code))
                                {
                                    if (Dictionary.ContainsKey(LoanMaster.loan_code.ToLower()))
                                    {
                                        Dictionary[LoanMaster.loan_code.ToLower()] = Convert.ToDouble(Dictionary[LoanMaster.loan_code.ToLower()]) + LoanAmt;
                                    }
                                    else
                                    {
                                        Dictionary.Add(LoanMaster.loan_code.ToLower(), LoanAmt);
                                    }
                                }
                                // The interest column is written even when IntAmt is 0, as long as
                                // the loan has an interest code.
                                if (!string.IsNullOrEmpty(LoanMaster.IntCode))
                                {
                                    if (Dictionary.ContainsKey(LoanMaster.IntCode.ToLower()))
                                    {
                                        Dictionary[LoanMaster.IntCode.ToLower()] = Convert.ToDouble(Dictionary[LoanMaster.IntCode.ToLower()]) + IntAmt;
                                    }
                                    else
                                    {
                                        Dictionary.Add(LoanMaster.IntCode.ToLower(), IntAmt);
                                    }
                                }

                            }
                        }
                        // If every loan of the employee has no positive balance, the dictionary
                        // stays empty and nothing is written.
                        if (Dictionary.Count > 0)
                        {
                            int ret = objSalaryAtPayDB.Save(Dictionary, mnth_year, emp_code, 0);
                            if (ret < 0)
                            {
                                
                                return -1;
                            }
                        }

                    }

                }
                return 1;

            }
            catch (Exception ex)
            {
                // The type named by MYNAMESPACE is passed to the exception log as the source type.
                Type objType = Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Failed to CalculateLoanAmountAndInterest.", ex, objType, SylaTec.ExceptionHandler.ExceptionType.BLL);

                return -1;
            }
        }

        /// <summary>
        /// Writes audit entries for a batch salary action. When the new values, the current table
        /// and the field list are all given, it first logs one entry per column whose new value
        /// differs from the employee's current value. It then writes one summary entry chosen by
        /// the first true flag, in this order: locked, unlocked, revoke, save-and-lock, save-slip;
        /// otherwise a plain save entry. Exceptions are swallowed, so a logging failure never
        /// reaches the caller.
        /// </summary>
        private void SaveUserLog(Dictionary<string, object> colDictionary, DataTable dt, int emp_code,FilterAndFields objFilterAndFields ,int mnth_year,string emp_name,bool isLocked=false,bool isUnlocked=false,bool isRevoke=false,bool isSaveNLock=false,bool isSaveSlip=false, string batchId="" ,bool isReprocess=false, string emp_t_code="")
        {
            try
            {
                UserLog objLog = null;
                if (colDictionary != null && dt!=null && objFilterAndFields !=null)
                {
                    Dictionary<string, object> colDataValue = new Dictionary<string, object>();
                    // CopyToDataTable throws InvalidOperationException when the employee has no
                    // row. The catch below swallows it, so no entry at all is written in that
                    // case.
                    DataTable dtfilter = dt.AsEnumerable().Where(x => Conversion.Val(x["emp_code"]) == emp_code).CopyToDataTable();
                    foreach (var obj in objFilterAndFields.PageFieldList)
                    {
                        // Current values are read from the employee's first matching row,
                        // converted to double through Conversion.Val.
                        colDataValue.Add(obj.FieldName, dtfilter.AsEnumerable().Select(x => Microsoft.VisualBasic.Conversion.Val(x[obj.FieldName])).FirstOrDefault());
                    }


                    foreach (var obj in colDictionary)
                    {
                        // Values are compared as strings. A double 2.5 and "2.5" are equal, but
                        // the string "2.50" counts as a change and is logged. A key missing from
                        // the page field list throws KeyNotFoundException, which ends logging
                        // silently.
                        if (obj.Value.ToString() != colDataValue[obj.Key].ToString() )
                        {
                            objLog = new UserLog();
                            objLog.UserId = objSpineUserIdentity.UserId;
                            objLog.EntryTime = DateTime.Now;
                            objLog.ModuleId = "Batch Process";
                            objLog.ActionId = Convert.ToByte(DataAction.DataSaved);
                            objLog.Remarks = string.Format("Salary days updated column {0} from {1} to {2} for Employee: {3}-{4} and Month Year: {5} for Batch: {6} ", obj.Key, (colDataValue[obj.Key]),obj.Value, emp_t_code,emp_name, mnth_year,batchId);
                            objUserLogManager.Save(objLog);
                        }
                    }

                    // For save-and-lock with column details, only the per-column entries are
                    // written. Without details, the save-and-lock summary below is written
                    // instead.
                    if (isSaveNLock == true) return;
                }

                if (isLocked)
                {
                    objLog = new UserLog();
                    objLog.UserId = objSpineUserIdentity.UserId;
                    objLog.EntryTime = DateTime.Now;
                    objLog.ModuleId = "Batch Process";
                    objLog.ActionId = Convert.ToByte(DataAction.DataSaved);
                    objLog.Remarks = string.Format("Salary days locked for Month Year: {0} and Batch: {1}", mnth_year, batchId);
                    objUserLogManager.Save(objLog);
                }
                else if (isUnlocked)
                {
                    objLog = new UserLog();
                    objLog.UserId = objSpineUserIdentity.UserId;
                    objLog.EntryTime = DateTime.Now;
                    objLog.ModuleId = "Batch Process";
                    objLog.ActionId = Convert.ToByte(DataAction.DataSaved);
                    objLog.Remarks = string.Format("Salary days unlocked for Month Year: {0} and Batch: {1}", mnth_year, batchId);
                    objUserLogManager.Save(objLog);
                }
                else if (isRevoke)
                {
                    objLog = new UserLog();
                    objLog.UserId = objSpineUserIdentity.UserId;
                    objLog.EntryTime = DateTime.Now;
                    objLog.ModuleId = "Batch Process";
                    objLog.ActionId = Convert.ToByte(DataAction.DataDeleted);
                    objLog.Remarks = string.Format("Payslip revoke for Month Year: {0} and Batch: {1}", mnth_year, batchId);
                    objUserLogManager.Save(objLog);
                }
                else if (isSaveNLock)
                {
                    objLog = new UserLog();
                    objLog.UserId = objSpineUserIdentity.UserId;
                    objLog.EntryTime = DateTime.Now;
                    objLog.ModuleId = "Batch Process";
                    objLog.ActionId = Convert.ToByte(DataAction.DataSaved);
                    objLog.Remarks = string.Format("Salary days save and lock for Month Year: {0} and Batch: {1}", mnth_year, batchId);
                    objUserLogManager.Save(objLog);
                }
                else if (isSaveSlip)
                {
                    // This branch alone replaces the shared objUserLogManager field with a new
                    // manager before saving.
                    objUserLogManager = new UserLogManager(objSpineUserIdentity);
                    objLog = new UserLog();
                    objLog.UserId = objSpineUserIdentity.UserId;
                    objLog.EntryTime = DateTime.Now;
                    objLog.ModuleId = "Batch Process";
                    objLog.ActionId = Convert.ToByte(DataAction.DataAdded);
                    // When isReprocess is false, the remark starts with an empty prefix followed
                    // by a space.
                    objLog.Remarks = string.Format("{0} Payslip saved for Month Year: {1} and Batch: {2}", isReprocess ? "Reprocessed":"", mnth_year, batchId);
                    objUserLogManager.Save(objLog);
                    
                }
                else
                {
                    objLog = new UserLog();
                    objLog.UserId = objSpineUserIdentity.UserId;
                    objLog.EntryTime = DateTime.Now;
                    objLog.ModuleId = "Batch Process";
                    objLog.ActionId = Convert.ToByte(DataAction.DataSaved);
                    objLog.Remarks = string.Format("Salary days save for Month Year: {0} and Batch: {1}",  mnth_year, batchId);
                    objUserLogManager.Save(objLog);
                }


            }
            catch (Exception ex)
            {

            }
        }
    }
}
