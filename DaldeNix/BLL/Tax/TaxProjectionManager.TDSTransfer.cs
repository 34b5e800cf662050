/*
 * Holds the tax-projection arithmetic for the 80D and 80G deductions and for total perquisites,
 * plus lookups that pass filters through to objTaxProjectionDB. It also holds two utilities that
 * push TDS amounts into salary data. Both utilities call GetList for the projected employees and
 * read the TDS column code and AppSetUp flags. They then work out one amount per employee, save
 * it, and tally outcomes. Each one writes a summary through UtilityAddLog and returns true only
 * when at least one employee was saved. Public methods catch every exception, log it under the
 * MYNAMESPACE type, and return null or false instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data;

//Common Library 
using SylaTec;
using SpineDBHelper;

//Business Object required
using DaldeNix.DAL.Tax;
using DraroTro.BO.Tax;
using DraroTro.BO;
using SpinePayCommon.DAL;
using SpinePayCommon.BO;
using SpinePayCommon.BLL;
using DaldeNix.DAL;
using DraroTro.BO.Salary;
using DaldeNix.DAL.ReportWriter;
using System.Linq.Expressions;

namespace DaldeNix.BLL.Tax
{
    /// <summary>
    /// Bussiness Logic Layer - handles the bussiness logic for TaxProjection .
    /// </summary>
    public partial class TaxProjectionManager
    {
        /// <summary>
        /// Splits qualifying 80D payments into two pools, caps each one, records both capped parts
        /// on taxProjection, and returns their sum. The caller must pass a non-null taxProjection
        /// because it is written even when expenseList is null. For example, with m80DLimit 25000,
        /// IsSrCitizen true, self payments 40000, parent payments 30000 and no parent flags: self =
        /// min(50000, 40000) = 40000, parent = min(25000, 30000) = 25000, and the return is 65000.
        /// </summary>
        private double Calculate80D(List<Expenses> expenseList, double m80DLimit, bool IsSrCitizen, bool ParentSrCitizen_ExtraDed, bool ParentSuperSrCitizen_ExtraDed,
            bool SpouseAsSrCitizen, TaxProjection taxProjection)
        {
            // inv60orMoreSC collects the first pool and invQuotient the second; both stay 0 when
            // there is no expense list, so the method then returns 0.
            double parentExp = 0, invQuotient = 0, inv60orMoreSC = 0;
            List<Expenses> expenses80D = new List<Expenses>();

            if (expenseList != null)
            {
                // Only rows whose type and type_of_payment are both "D" count toward 80D; every
                // other expense row is ignored here.
                expenses80D = expenseList.Where(a => a.type == "D" && a.type_of_payment == "D").ToList();
                if (expenses80D.Count > 0)
                {
                    foreach (Expenses p in expenses80D)
                    {
                        // Rows with IsHouseLetOut "N" go to the capped-by-m80DLimit pool; any
                        // other value, including null, goes to the pool capped later at 25000 or
                        // 50000.
                        if (p.IsHouseLetOut == "N")
                        {
                            inv60orMoreSC += p.InvAmt;
                        }
                        else
                        {
                            invQuotient += p.InvAmt;
                        }
                    }
                }
            }

            // The first cap rises by 25000 when either the employee or the spouse flag is set; the
            // non-short-circuit | on two plain bools gives the same result as ||.
            if (IsSrCitizen | SpouseAsSrCitizen)
            {
                parentExp = Math.Min(m80DLimit + 25000, inv60orMoreSC);
            }
            else
            {
                parentExp = Math.Min(m80DLimit, inv60orMoreSC);
            }
            // The self share is stored before the second pool is added, so sec80D_self holds only
            // the first capped amount.
            taxProjection.sec80D_self = parentExp;
            // Either parent flag lifts the second pool's cap from 25000 to 50000; sec80D_parent
            // receives the same capped value that is added to the total.
            if (ParentSrCitizen_ExtraDed | ParentSuperSrCitizen_ExtraDed)
            {
                parentExp += Math.Min(50000, invQuotient);
                taxProjection.sec80D_parent = Math.Min(50000, invQuotient);
            }
            else
            {
                parentExp += Math.Min(25000, invQuotient);
                taxProjection.sec80D_parent = Math.Min(25000, invQuotient);
            }

            double m80D = parentExp;
            return m80D;
        }

        /// <summary>
        /// To Calculate Total Perk
        /// </summary>
        /// <param name="objTaxProjection"></param>
        /// <returns></returns>
        private double CalculateTotalPerk(TaxProjection objTaxProjection, bool isProject = true)
        {
            // Adds up the individual perquisite amounts on the projection into one total; the
            // caller must pass a non-null projection.
            double totalPerk = 0;

            // CarExpenseByEmployee is the only term subtracted, so what the employee pays toward
            // the car lowers the perk total.
            totalPerk = objTaxProjection.HotelAccommodationPerk + objTaxProjection.VehiclePerk +
            objTaxProjection.AccommodationPerk + objTaxProjection.LoanPerk + objTaxProjection.SmallCar +
            objTaxProjection.BigCar + objTaxProjection.OtherVehicle +
            objTaxProjection.CarExpenseByEmployer - objTaxProjection.CarExpenseByEmployee +
            objTaxProjection.ConcessionalTravelExpense + objTaxProjection.SweeperExpense +
            objTaxProjection.GasExpense + objTaxProjection.TaxableLTA + objTaxProjection.TaxableMedical
            + objTaxProjection.TourTravelExpense + objTaxProjection.TaxableFreeMeal;

            totalPerk += objTaxProjection.CerimonialExpense + objTaxProjection.CreditCardExpense
                + objTaxProjection.ClubExpense + objTaxProjection.GiftExpense + objTaxProjection.MovableAssets + objTaxProjection.TransferAssets + objTaxProjection.StockOptions + objTaxProjection.StockOptionQualified +
                objTaxProjection.AdditionalAnnualAcce+ objTaxProjection.OtherBenifits + objTaxProjection.AccommodationPerk_Leased+ objTaxProjection.ActualNPSPF_Cont_Add;

            // RentPaidByEmployer is counted only when isProject is true, which is the default;
            // passing false leaves rent out of the total.
            if (isProject)
            {
                totalPerk = totalPerk + objTaxProjection.RentPaidByEmployer;
            }

            return totalPerk;
        }
        #region "Deduction Calculation(Section wise)"

        /// <summary>
        /// Increase By 100% restrection implemented from 2015.
        /// So return amount for the deducation 80G would be reduced.
        /// </summary>
        /// <param name="objTaxProjection"></param>
        public double CalculateDeduction80G(TaxProjection objTaxProjection, string FinYear, int FromYear, int RestrictDed80G)
        {
            // Starts from the full declared 80G amount; that value is returned unchanged unless
            // every restriction condition below holds.
            double deduct80G = objTaxProjection.sec80G;
            double grossTaxableSalary = objTaxProjection.TaxableSalary;

            // Sums all chapter deductions, including 80G itself. Either 80TTB or 80TTA is taken
            // depending on the senior-citizen flag, never both.
            double totalDeductions = objTaxProjection.sec80C + objTaxProjection.sec80CCC + objTaxProjection.sec80D +
                                    objTaxProjection.sec80DD + objTaxProjection.sec80DDB + objTaxProjection.sec80E +
                                    objTaxProjection.sec80G + objTaxProjection.sec80GG + objTaxProjection.sec80CCD2 +
                                    objTaxProjection.sec80CCG + objTaxProjection.sec80EE + objTaxProjection.sec80CCD1B +
                                    objTaxProjection.sec80U + (objTaxProjection.objTaxInfo.IsSeniorCitizen 
                                    ? objTaxProjection.sec80TTB : objTaxProjection.sec80TTA)+objTaxProjection.sec80EEA+objTaxProjection.sec80EEB+objTaxProjection.sec80GGC;

            // The restriction applies only when the RestrictDed80G switch is 1 and there is a
            // positive 80G claim.
            if (RestrictDed80G == 1 && objTaxProjection.sec80G > 0)
            {
                if (FromYear >= 2015)
                {
                    // Adding sec80G back gives income after every other deduction, i.e. income
                    // before 80G. When that is zero or negative, the full declared 80G is
                    // returned.
                    if (grossTaxableSalary - totalDeductions + objTaxProjection.sec80G > 0)
                    {
                        double taxableInc = grossTaxableSalary - totalDeductions + objTaxProjection.sec80G;

                        // FinYear is compared as a number against 1718, so it must be a numeric
                        // string; a non-numeric value makes Convert.ToInt32 throw out of this
                        // method.
                        if (Convert.ToInt32(FinYear) >= Convert.ToInt32("1718"))
                        {
                            // The limit is 10% of that income with .49 taken off before rounding
                            // to zero places. For example, TaxableSalary 500000 with 150000 total
                            // deductions including 20000 of 80G gives 370000, and 10% of that is
                            // 37000 before the .49 adjustment.
                            deduct80G = CommonFunctions.RoundOff(((taxableInc * 10) / 100) - .49, 0);

                            //consider 100% deduction 80G capping restriction
                            if (objTaxProjection.objEmployee.Sec80GCapPer != 0 && deduct80G != 0)
                            {
                                // A non-zero Sec80GCapPer scales the 10% limit by that percentage.
                                // With the 37000 above and a cap of 50, the result is 18500.
                                deduct80G = CommonFunctions.RoundOff((deduct80G * objTaxProjection.objEmployee.Sec80GCapPer) / 100, 0);
                            }

                            // The result never exceeds what was declared, so in the example
                            // min(18500, 20000) keeps 18500.
                            deduct80G = Math.Min(deduct80G, objTaxProjection.sec80G);
                        }
                    }
                }
            }

            return deduct80G;
        }
        #endregion


        #region "Tax Projection"

        /// <summary>
        /// Function to get the List of Employee for the filters for Tax Projection.
        /// </summary>
        /// <param name="StandardFilter"></param>
        /// <returns></returns>
        public List<TaxProjection> GetList(StandardFilters objStandardFilters, int year1, int year2, string SessionId, bool ShowTaxableEmp, ref string errMsg, bool CurrentEmpWithPAN = false, bool EmpWithoutPAN = false, bool currentLiveEmp = false, bool currentShowLeft = false, bool newLiveEmp = false, bool newLeftEmp = false, string monthArr = "", bool showAdharPanNotLink=false)
        {
            // Any exception below is logged and turned into a null return, so callers such as the
            // TDS utilities must check for null.
            try
            { 
                // showLeftEmp is always passed as false from here.
                bool showLeftEmp = false;
                bool notIncludeNotProcessedMonthEmp = false;

                SalaryMonthDB objSalaryMonthDB = null;
                // genrateTaxforHRMS picks which constructor the DB helpers use: the provider and
                // dbType pair, or the company code.
                if (genrateTaxforHRMS)
                {
                    objSalaryMonthDB = new SalaryMonthDB(provider, dbType);
                }
                else
                {
                    objSalaryMonthDB = new SalaryMonthDB(mCompanyCode);
                }
                AppSetUpDB objAppSetUp = null;
                if (genrateTaxforHRMS)
                {
                    objAppSetUp = new AppSetUpDB(provider, dbType);
                }
                else
                {
                    objAppSetUp = new AppSetUpDB(mCompanyCode);
                }

                List<AppSetUp> appSetUpList = objAppSetUp.GetList("TaxProjection", false);

                // The "notincludeempmnthnotprocess" setup is matched case-insensitively with a
                // null-safe SetupType; only the exact value "1" turns the flag on, and a missing
                // row leaves it off.
                var appSetup = appSetUpList.Where(x => Convert.ToString(x.SetupType ?? "").ToLower() == "notincludeempmnthnotprocess").Select(x => x.SetupValue).FirstOrDefault();
                if (appSetup == "1")
                {
                    notIncludeNotProcessedMonthEmp = true;
                }

                // fromDt is the first day of the year1 month-year.
                DateTime fromDt = CommonFunctions.GetStartDateOfMonth(year1);
                DateTime LastProcessedDate = new DateTime().Date;
                // When year2 is the current month-year, the cut-off is today's date; otherwise it
                // is the first day of the year2 month.
                LastProcessedDate = CommonFunctions.MonthYear(DateTime.Now) != year2 ? CommonFunctions.GetStartDateOfMonth(year2) : DateTime.Now.Date;

                // monthArr is split on commas, so the default empty string reaches the data layer
                // as an array holding one empty element.
                return objTaxProjectionDB.GetList(objStandardFilters, year1, year2, SessionId, showLeftEmp, LastProcessedDate, fromDt, notIncludeNotProcessedMonthEmp, ShowTaxableEmp, ref errMsg, CurrentEmpWithPAN, EmpWithoutPAN, currentLiveEmp, currentShowLeft, newLiveEmp, newLeftEmp, monthArr.Split(','), showAdharPanNotLink);
            }
            catch (Exception Ex)
            {
                Type t = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Failed to GenerateTaxProjection.", Ex, t, ExceptionHandler.ExceptionType.GeneralException);
                return null;
            }
        }

        /// <summary>
        /// Function to get the Tax Projection details of an Employee.
        /// </summary>
        /// <param name="emp_code"></param>
        /// <returns></returns>
        public TaxProjection GetItem(int emp_code, int year1, int year2, string SessionId)
        {
            try
            {
                // Passes straight through to the data layer; on error the failure is logged and
                // null is returned.
                return objTaxProjectionDB.GetItem(emp_code, year1, year2, SessionId);
            }
            catch (Exception Ex)
            {
                Type t = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Failed to Get Employee Tax Projection Details.", Ex, t, ExceptionHandler.ExceptionType.GeneralException);
                return null;
            }
        }
        /// <summary>
        /// Tax Projection Salary Employee list
        /// </summary>
        /// <param name="objStandardFilters"></param>
        /// <returns></returns>
        public DataTable GetEmployeeList(StandardFilters objStandardFilters, bool showLeftEmp, DateTime LastProcessedDate,
            DateTime fromDt, bool notIncludeNotProcessedMonthEmp, int frmMnthYear, int toMnthYear, bool chkSalaryStructure,
            bool CurrentEmpWithPAN, bool EmpWithoutPAN, bool currentLiveEmp, bool currentShowLeft,
            bool newLiveEmp, bool newLeftEmp, string monthArr, ref string errMsg, bool showAdharPanNotLink=false)
        {
            try
            {
                // monthArr is split on commas before the call, so an empty string becomes a single
                // empty entry rather than an empty array.
                return objTaxProjectionDB.GetEmployeeList(objStandardFilters, showLeftEmp, LastProcessedDate, fromDt,
                    notIncludeNotProcessedMonthEmp, frmMnthYear, toMnthYear, chkSalaryStructure, CurrentEmpWithPAN, EmpWithoutPAN, currentLiveEmp, currentShowLeft, newLiveEmp, newLeftEmp, monthArr.Split(','), ref errMsg, showAdharPanNotLink);
            }
            catch (Exception Ex)
            {
                Type t = Type.GetType(MYNAMESPACE); ExceptionHandler.ExceptionLog("Cannot fetch Tax Projection Employee list [Generate].", Ex, t, ExceptionHandler.ExceptionType.GeneralException);
                return null;
            }
        }

        #region "Transfer TDS to setting Calculation"
        /// <summary>
        /// To transfer and update balance tax Liability 
        /// amount to salary setting grid
        /// </summary>
        /// <param name="objStandardFilters"></param>
        /// <param name="year1"></param>
        /// <param name="year2"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        public bool TransferTDStoSalarySetting(StandardFilters objStandardFilters, int year1, int year2, bool ShowTaxableEmp, ref string msg, ref string infoMsg)
        {
            // Writes one TDS amount per projected employee into the salary structure (the
            // Structure pay type). msg and infoMsg report the outcome, and the method returns true
            // only when at least one save succeeded.
            try
            {
                msg = string.Empty;
                bool retVal = false;
                double mTDS = 0;
                string mColCode = string.Empty;
                // mNetPaid counts successful saves. mSuccessTDScount counts skipped and failed
                // employees and is reported as the Fail Count.
                int Processed = 0, mNetPaid = 0, mSuccessTDScount = 0;
                string strAction = string.Empty;

                SalaryStructureDB objSalaryStructureDB = new SalaryStructureDB(DraroTro.BO.Salary.SalaryStructure.SalaryPayType.Structure, objSpineUserIdentity);
                // msg is passed into GetList, so it can already carry a data-layer error text
                // before any employee is handled.
                List<TaxProjection> objList = this.GetList(objStandardFilters, year1, year2, string.Empty, ShowTaxableEmp, ref msg);

                ColumnSetupDB objColumnSetupDB = new ColumnSetupDB(mCompanyCode);
                StringBuilder mstr = new StringBuilder();
                // The TDS head's column code becomes the key of the saved amount; if no TDS column
                // is set up, reading col_code throws and the catch returns false.
                ColumnSetup obj = objColumnSetupDB.GetItem("TDS");
                mColCode = obj.col_code;

                AppSetUpDB objAppSetupDB = new AppSetUpDB(mCompanyCode);
                // A missing AverageMthdCalcTDS setup gives a null string, which Convert.ToByte
                // turns into 0, so the divide-by-months method is the default.
                var appSetup = (objAppSetupDB.GetItem("TaxProjection", "AverageMthdCalcTDS"))?.SetupValue;
                byte AverageMthdCalcTDS = Convert.ToByte(appSetup);
                Dictionary<string, object> htSalaryStruct = new Dictionary<string, object>();

                if (objList != null)
                {
                    foreach (TaxProjection objtax in objList)
                    {
                        // mstr is reused for each employee's log line and must be cleared first.
                        mstr.Clear();
                        // Setup value 1 takes the whole remaining liability from the income-tax
                        // computation; no computation means no TDS.
                        if (AverageMthdCalcTDS == 1)
                        {
                            if (objtax.objIncomeTaxComp != null)
                            {
                                mTDS = CommonFunctions.RoundOff(objtax.objIncomeTaxComp.BalTaxLiability, 0);
                            }
                            else
                            {
                                mTDS = 0;
                            }
                        }
                        else
                        {
                            // SalaryMonth 0 means no salary months are left to spread the balance
                            // over. The employee is skipped and counted under the Fail Count.
                            if (objtax.SalaryMonth == 0)
                            {
                                mSuccessTDScount++;
                                msg = "Utility - Transfer TDS to Salary Setting not run for employee " + objtax.objEmployee.emp_name + " - " + objtax.objEmployee.emp_t_code + " as last month of financial year is processed.";
                                continue;
                            }
                            // The balance is spread evenly over the remaining months; for example,
                            // 24000 over 4 months gives 6000 per month.
                            mTDS = CommonFunctions.RoundOff(objtax.BalanceTaxAmt / objtax.SalaryMonth, 0);
                        }
                        // A negative result is clamped to 0, so it falls into the zero-tax branch
                        // below.
                        mTDS = mTDS >= 0 ? mTDS : 0;

                        if (mTDS <= 0)
                        {
                            mSuccessTDScount++;
                            // Both messages carry the running count, so after the loop they show
                            // how many employees were skipped so far.
                            infoMsg = string.Format("Utility - Transfer TDS to Salary Setting not run for {0} employee/s due to zero tax.", mSuccessTDScount);
                            msg = string.Format("Utility - Transfer TDS to Salary Setting not run for {0} employee/s due to zero tax.", mSuccessTDScount);
                        }
                        else
                        {
                            // The dictionary is cleared so each Save call receives exactly one
                            // entry: the TDS column code mapped to this employee's amount.
                            htSalaryStruct.Clear();
                            htSalaryStruct.Add(mColCode, mTDS);
                            // Save TDS for employee Salary Structure
                            Processed = objSalaryStructureDB.Save(htSalaryStruct, 0, objtax.objEmployee.emp_code, string.Empty, 0, 0);
                            mstr.Append(String.Format("TDS Transfer In Salary Structure For Employee : {0} - {1} with TDS Amount : {2} for Head : {3} ", objtax.objEmployee.emp_name, objtax.objEmployee.emp_t_code, mTDS, mColCode.ToUpper()));
                            this.UtilityAddLog(mstr.ToString(), objtax.emp_code);
                            // A negative return from Save marks a failure; zero or positive counts
                            // as a success.
                            if (Processed < 0)
                            {
                                mSuccessTDScount++;
                            }
                            else
                                mNetPaid++;
                        }
                    }
                }

                // One successful save is enough for a true result; msg is then replaced by the
                // range summary with total, success and fail counts.
                if (mNetPaid > 0)
                {
                    retVal = true;
                    strAction = "Utility - Transfer TDS to Salary Setting run successfully [" + CommonFunctions.GetMonthYearName(year1, "MMM") + " - " + CommonFunctions.GetMonthYearName(year2, "MMM") + "]";
                    strAction += string.Format(" Total Count: {0}, Success Count: {1}, Fail Count: {2} for Employee(s).", objList?.Count, mNetPaid, mSuccessTDScount);
                    msg = strAction;
                }
                else
                {
                    // When nothing was saved, msg keeps the last per-employee text and only the
                    // log receives the failure line.
                    strAction = "Utility - Transfer TDS to Salary Setting failed [" + CommonFunctions.GetMonthYearName(year1, "MMM") + " - " + CommonFunctions.GetMonthYearName(year2, "MMM") + "]";
                }

                this.UtilityAddLog(strAction, null);

                // infoMsg is set only by the zero-tax branch, so the success count is appended
                // only when some employees were skipped for zero tax.
                if (retVal && !string.IsNullOrEmpty(infoMsg))
                {
                    infoMsg = infoMsg + string.Format(" Utility successfully run for {0} employee/s.", mNetPaid);
                }

                return retVal;
            }
            catch (Exception Ex)
            {
                msg = Ex.Message;
                Type t = Type.GetType(MYNAMESPACE);

                ExceptionHandler.ExceptionLog("Error occured while running utility - Transfer TDS to Salary Setting.", Ex, t, ExceptionHandler.ExceptionType.GeneralException);
                return false;
            }
        }
        #endregion

        #region "Transfer TDS in Last Month"

        /// <summary>
        /// To Transfer TDS in Last Month - pick tds from Projection and save in last processed month
        /// </summary>
        /// <param name="objStandardFilters"></param>
        /// <param name="year1"></param>
        /// <param name="year2"></param>
        /// <param name="msg"></param>
        /// <param name="sbWarning"></param>
        /// <returns></returns>
        public bool TransferTDSinLastMonth(StandardFilters objStandardFilters, int year1, int year2, bool ShowTaxableEmp, ref string msg, ref string infoMsg, ref StringBuilder sbWarning)
        {
            // Writes a TDS amount into each employee's latest processed salary month (the Process
            // pay type). The employee is skipped when the utility already ran, when tax is zero,
            // when the month is locked or missing, or when net pay would not cover the amount.
            // Per-category employee lists are collected into sbWarning.
            try
            {
                msg = string.Empty;
                bool retVal = false;
                double mTDS = 0;
                string mColCode = string.Empty;
                // mSuccessTDScount again counts every skipped or failed employee and is reported
                // as the Fail Count. mNetPaid counts successful saves.
                int Processed = 0, mLatestProcessedMnthYr = 0, mFailTDScount = 0, mNetPaid = 0, mSuccessTDScount = 0, mZeroTaxCount = 0, mLastMnthTdsCount = 0,
                 mNotProcessedCount = 0;

                SalaryStructureDB objSalaryStructureDB = new SalaryStructureDB(DraroTro.BO.Salary.SalaryStructure.SalaryPayType.Process, objSpineUserIdentity);
                List<TaxProjection> objList = this.GetList(objStandardFilters, year1, year2, string.Empty, ShowTaxableEmp, ref msg);

                ColumnSetupDB objColumnSetupDB = new ColumnSetupDB(mCompanyCode);
                SalaryProcessDB processDB = new SalaryProcessDB(mCompanyCode);
                SalaryMonthDB objSalaryMonthDB = new SalaryMonthDB(mCompanyCode);

                ColumnSetup obj = objColumnSetupDB.GetItem("TDS");
                mColCode = obj.col_code;
                AppSetUpDB objAppSetupDB = new AppSetUpDB(mCompanyCode);
                StringBuilder mstr = new StringBuilder();

                // Missing setup rows read as null strings, which Convert.ToByte turns into 0, so
                // each switch defaults to off.
                var appSetup = (objAppSetupDB.GetItem("TaxProjection", "AverageMthdCalcTDS"))?.SetupValue;
                byte AverageMthdCalcTDS = Convert.ToByte(appSetup);

                var FactorInMinus1MnthApplySetup = (objAppSetupDB.GetItem("TaxProjection", "projectionFactorMinusOneMonth"))?.SetupValue;
                byte projectionFactorMinusOneMonth = Convert.ToByte(FactorInMinus1MnthApplySetup);

                var objTaxSetup = (objAppSetupDB.GetItem("Process", "RoundNetSalary"))?.SetupValue;
                byte RoundNetSalary = Convert.ToByte(objTaxSetup);

                // Loads the salary months for the years that contain year1 and year2; it is used
                // below to check whether the employee's latest processed month exists and whether
                // it is locked.
                var salaryMonthList = objSalaryMonthDB.GetList(CommonFunctions.GetYearFromMnthYear(year1), CommonFunctions.GetYearFromMnthYear(year2), 0, 0, null, null, false);

                string _err = string.Empty;

                ReportWriterDB objReportWriterDB = new ReportWriterDB(mCompanyCode);
                List<PageField> PageFieldList = new List<PageField>();
                // The report request asks only for emp_code and the netpaid salary field; these
                // are the two columns read back from the resulting table.
                PageFieldList.Add(new PageField()
                {
                    TabName = "empinfo",
                    FieldName = "emp_code",
                    DefaultCaption = "emp_code",
                    FieldCaption = "emp_code"
                });

                PageFieldList.Add(new PageField()
                {
                    TabName = "allowsal",
                    FieldName = "netpaid",
                    DefaultCaption = "netpaid",
                    FieldCaption = "netpaid",
                    ColType = "SALARY"
                });

                FilterAndFields objRWField = new FilterAndFields();
                objRWField.PageFieldList = PageFieldList;
                // objRWField reuses the caller's filters object, and its EmployeeID is overwritten
                // for each employee before the report is fetched.
                objRWField.Filters = objStandardFilters;
                int mShowAlertNotprocessedCount = 0, mShowAlertLockedCount = 0,
                    mTotTdsCountLess=0;
                StringBuilder strShowAlertLocked = new StringBuilder();
                StringBuilder strShowAlertNotProcessed = new StringBuilder();
                StringBuilder strTotTdsCountLess = new StringBuilder();
                StringBuilder strYearMonth2 = new StringBuilder();
                Dictionary<string, object> htAmt = new Dictionary<string, object>();
                if (objList != null)
                {
                    if (salaryMonthList != null)
                    {
                        foreach (TaxProjection objtax in objList)
                        {
                            mstr.Clear();
                            // A positive LastMonthTDS means TDS was already written for the last
                            // month. The employee is skipped and counted only in
                            // mLastMnthTdsCount, not in the Fail Count.
                            if (objtax.LastMonthTDS > 0)
                            {
                                mLastMnthTdsCount++;
                                infoMsg = string.Format("Utility - Transfer TDS in Last Month : Can not run for {0} employee/s as utility already run.", mLastMnthTdsCount);
                                continue;
                            }

                            // Average method: the amount is the rounded remaining liability from
                            // the income-tax computation, or 0 when there is none.
                            if (AverageMthdCalcTDS == 1)
                            {
                                if (objtax.objIncomeTaxComp != null)
                                {
                                    mTDS = CommonFunctions.RoundOff(objtax.objIncomeTaxComp.BalTaxLiability, 0);
                                }
                                else
                                {
                                    mTDS = 0;
                                }
                                // In the average method the zero-tax test uses both BalanceTaxAmt
                                // and the BalTaxLiability amount just picked, so an mTDS of 0 or
                                // less is never saved.
                                if (objtax.BalanceTaxAmt <= 0 || mTDS <= 0)
                                {
                                    mSuccessTDScount++;
                                    mZeroTaxCount++;
                                    if (mZeroTaxCount == 1)
                                    {
                                        sbWarning.AppendLine("Employee List With Zero Tax : ");
                                    }
                                    sbWarning.AppendLine(objtax.objEmployee.emp_t_code + "-" + objtax.objEmployee.emp_name);
                                    infoMsg = string.Format("Utility - Transfer TDS in Last Month : Can not run for {0} employee/s due to zero tax.", mSuccessTDScount);
                                    continue;
                                }
                            }
                            else
                            {
                                // Non-average method: a balance of zero or less skips the employee
                                // and adds them to the zero-tax list in sbWarning.
                                if (objtax.BalanceTaxAmt <= 0)
                                {
                                    mSuccessTDScount++;
                                    mZeroTaxCount++;
                                    if (mZeroTaxCount == 1)
                                    {
                                        sbWarning.AppendLine(" Employee List With Zero Tax : ");
                                    }
                                    sbWarning.AppendLine(objtax.objEmployee.emp_t_code + "-" + objtax.objEmployee.emp_name);
                                    infoMsg = string.Format("Utility - Transfer TDS in Last Month : Can not run for {0} employee/s due to zero tax.", mSuccessTDScount);
                                    continue;
                                }
                                // Consider setup for consider in Factor (0 to 1 etc)
                                if ((projectionFactorMinusOneMonth == 1) && (objtax.SalaryMonth > 0))
                                {
                                    mTDS = CommonFunctions.RoundOff(objtax.BalanceTaxAmt / objtax.SalaryMonth, 0);
                                }
                                else
                                {
                                    mTDS = CommonFunctions.RoundOff(objtax.BalanceTaxAmt / (objtax.SalaryMonth + 1), 0);
                                }
                            }

                            // htAmt is cleared so the save below receives only the TDS column code
                            // and this employee's amount.
                            htAmt.Clear();
                            htAmt.Add(mColCode, mTDS);
                            // Asks for the employee's latest processed month-year within the
                            // projection range; 0 or less means none was processed.
                            mLatestProcessedMnthYr = objSalaryMonthDB.GetLatestProcessedMnthYr(objtax.objEmployee.emp_code, objtax.year1, objtax.year2);

                            if (mLatestProcessedMnthYr > 0)
                            {
                                // The latest processed month must appear in the loaded
                                // salary-month list. If it does not, the employee goes to the
                                // not-processed list.
                                var existMonth = salaryMonthList.Where(x => CommonFunctions.MonthYear(x.year, (int)x.mnth) == mLatestProcessedMnthYr).FirstOrDefault();
                                if (existMonth != null)
                                {
                                    // A locked month cannot take new TDS, so the employee is
                                    // listed with that month-year and skipped.
                                    if (existMonth.lock_st == "Y")
                                    {
                                        if (mShowAlertLockedCount == 0)
                                        {
                                            strShowAlertLocked.AppendLine(" Employee List whose last processed month is locked : ");
                                        }
                                        strShowAlertLocked.AppendLine(string.Format(" Month Year: {0}, {1} ", CommonFunctions.MonthYear(existMonth.year, (int)existMonth.mnth), objtax.objEmployee.emp_t_code + "-" + objtax.objEmployee.emp_name));
                                        Processed = 0;
                                        mShowAlertLockedCount++;
                                        mSuccessTDScount++;
                                        continue;
                                    }
                                }
                                else
                                {
                                    if (mShowAlertNotprocessedCount == 0)
                                    {
                                        strShowAlertNotProcessed.AppendLine(" Employee List which are not processed : ");
                                    }
                                    strShowAlertNotProcessed.AppendLine(objtax.objEmployee.emp_t_code + "-" + objtax.objEmployee.emp_name);
                                    Processed = 0;
                                    mShowAlertNotprocessedCount++;
                                    mSuccessTDScount++;
                                    continue;
                                }

                                // The report is limited to the single latest processed month and
                                // this employee, so it returns at most that month's net pay.
                                objRWField.ReportFilters.fromMnth_year = mLatestProcessedMnthYr;
                                objRWField.ReportFilters.toMnth_year = mLatestProcessedMnthYr;
                                objRWField.Filters.EmployeeID = Convert.ToString(objtax.objEmployee.emp_code);
                                DataTable dt = objReportWriterDB.GetReportWriterDataNew(objRWField, objSpineUserIdentity, ref _err);
                                // Takes netpaid from the first row whose emp_code matches. A null
                                // table or a missing row reads as 0, which sends the employee to
                                // the list below.
                                double netpaid = Convert.ToDouble(dt?.AsEnumerable()?.Where(x => Convert.ToInt32(x["emp_code"]) == objtax.objEmployee.emp_code)?.Select(a => Convert.ToDouble(a["netpaid"])).FirstOrDefault());

                                // TDS equal to or above net pay is refused, so the saved deduction
                                // always stays below that month's net pay.
                                if (mTDS >= netpaid)
                                {
                                    mTotTdsCountLess++;
                                    if (mTotTdsCountLess == 1)
                                    {
                                        strTotTdsCountLess.AppendLine("List of employees with netpaid less than tds amount : ");
                                    }
                                    strTotTdsCountLess.AppendLine(objtax.objEmployee.emp_t_code + "-" + objtax.objEmployee.emp_name);
                                    msg = "Utility - Transfer TDS in Last Month : Can not run as netpaid can not be less than tds amount for Employee : " + objtax.objEmployee.emp_name + " - " + objtax.objEmployee.emp_t_code;
                                    mSuccessTDScount++;
                                }
                                else
                                {
                                    // Save TDS for employee Salary Structure, and recompute net paid and
                                    // net salary from it (SaveTDSAndNetPay): if any of them fails, the
                                    // saved TDS is rolled back and the employee is reported as failed.
                                    Processed = SaveTDSAndNetPay(objSalaryStructureDB, processDB, htAmt, mLatestProcessedMnthYr, objtax.objEmployee.emp_code, objtax.GradeId, RoundNetSalary);

                                    if (Processed < 0)
                                    {
                                        msg = "Utility - Transfer TDS in Last Month failed for Employee : " + objtax.objEmployee.emp_name + " - " + objtax.objEmployee.emp_t_code;
                                        if (mFailTDScount == 0)
                                        {
                                            strYearMonth2.AppendLine(" Employee List which are failed to transfer tds in last month : ");
                                        }
                                        strYearMonth2.AppendLine(objtax.objEmployee.emp_t_code + "-" + objtax.objEmployee.emp_name);
                                        mFailTDScount++;
                                        mSuccessTDScount++;
                                    }
                                    else
                                    {
                                        mstr.Append(String.Format("TDS Transfer For Salary Month : {0} For Employee : {1} - {2} with TDS Amount : {3} for Head : {4} ", CommonFunctions.GetMonthYearName(mLatestProcessedMnthYr, "MMM"), objtax.objEmployee.emp_name, objtax.objEmployee.emp_t_code, mTDS, mColCode.ToUpper()));
                                        this.UtilityAddLog(mstr.ToString(), objtax.emp_code);
                                        mNetPaid++;
                                    }
                                }
                            }
                            else
                            {
                                // No processed month at all: the employee is added to the same
                                // not-processed list as a missing salary month, but it is counted
                                // under mNotProcessedCount.
                                msg = "Utility - Transfer TDS in Last Month : Month not processed for Employee : " + objtax.objEmployee.emp_name + " - " + objtax.objEmployee.emp_t_code;
                                if (mNotProcessedCount == 0)
                                {
                                    strShowAlertNotProcessed.AppendLine(" Employee List which are not processed : ");
                                }
                                strShowAlertNotProcessed.AppendLine(objtax.objEmployee.emp_t_code + "-" + objtax.objEmployee.emp_name);
                                mNotProcessedCount++;
                                Processed = 0;
                                mSuccessTDScount++;
                            }
                        }
                        #region show result
                        // Each category list is appended to sbWarning whether it is filled or not;
                        // an empty list adds only a blank line.
                        sbWarning.AppendLine(string.Empty);
                        sbWarning.AppendLine(strTotTdsCountLess.ToString());
                        sbWarning.AppendLine(strShowAlertLocked.ToString());
                        sbWarning.AppendLine(strShowAlertNotProcessed.ToString());
                        sbWarning.AppendLine(strYearMonth2.ToString());
                        #endregion
                    }
                    else
                    {
                        // With no salary months loaded, no employee is handled and msg carries
                        // this text unless a save later replaces it, which cannot happen here.
                        msg = "Utility - Transfer TDS in Last Month : Can not run as Month not processed.";
                        Processed = 0;
                    }
                }

                string strAction = string.Empty;
                // As in the salary-setting utility, one successful save makes the result true and
                // replaces msg with the summary. Otherwise msg keeps the last per-employee text.
                if (mNetPaid > 0)
                {
                    retVal = true;
                    strAction = "Utility - Transfer TDS in Last Month run successfully [" + CommonFunctions.GetMonthYearName(year1, "MMM") + " - " + CommonFunctions.GetMonthYearName(year2, "MMM") + "]";
                    strAction += string.Format(" Total Count: {0}, Success Count: {1}, Fail Count: {2} for Employee(s).", objList?.Count, mNetPaid, mSuccessTDScount);
                    msg = strAction;
                }
                else
                {
                    strAction = "Utility - Transfer TDS in Last Month failed [" + CommonFunctions.GetMonthYearName(year1, "MMM") + " - " + CommonFunctions.GetMonthYearName(year2, "MMM") + "]";
                }

                this.UtilityAddLog(strAction, null);

                // infoMsg comes from the already-run or zero-tax branches. The success count is
                // appended to it only when those produced a message and at least one save
                // succeeded.
                if (retVal && !string.IsNullOrEmpty(infoMsg))
                {
                    infoMsg = infoMsg + string.Format(" Utility successfully run for {0} employee/s.", mNetPaid);
                }

                return retVal;
            }
            catch (Exception Ex)
            {
                msg = Ex.Message;
                Type t = Type.GetType(MYNAMESPACE);

                ExceptionHandler.ExceptionLog("Error occured while running utility - Transfer TDS in Last Month.", Ex, t, ExceptionHandler.ExceptionType.GeneralException);
                return false;
            }
        }
        #endregion

        #endregion
    }
}
