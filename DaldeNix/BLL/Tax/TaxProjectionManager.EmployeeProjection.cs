/*
 * Computes one employee's income-tax projection for a span of months. It combines actual payroll
 * figures for months already processed with projected figures for the months still to come. All
 * the work runs inside one long method, in stages: employee and setup lookups, then projected,
 * actual and monthly allowance tables collected in a DataSet, then the HRA exemption, perks and
 * chapter deductions taken from saved expense rows. After that come professional tax and PF, a
 * merge of the allowance tables into head lists, accommodation and loan perks, and finally taxable
 * income, slab tax, balance tax and monthly TDS. Later stages read running totals that earlier
 * loops build up, such as accomValue, AttachToHRA, Basic2, BasicForALV and SalaryMonthsBasic, so
 * the stages must stay in this order. Along the way it can also save gratuity- and
 * retrenchment-derived expense rows through ExpensesDB.
 */
using Microsoft.VisualBasic;

using SylaTec;

using SpinePayCommon.BLL;

using SpinePayCommon.BO;

using SpinePayCommon.DAL;

using DraroTro.BLL;

using DraroTro.BLL.EmployeeInfo;

using DraroTro.BLL.Reim;

using DraroTro.BO;

using DraroTro.BO.EmployeeInfo;

using DraroTro.BO.Loan;

using DraroTro.BO.Reim;

using DraroTro.BO.Salary;

using DraroTro.BO.Tax;

using DraroTro.DAL.EmployeeInfo;

using DraroTro.DAL.Loan;

using DaldeNix.DAL;

using DaldeNix.DAL.Tax;

using System;

using System.Collections.Generic;

using System.Data;

using System.Linq;



namespace DaldeNix.BLL.Tax

{

    public partial class TaxProjectionManager

    {

        /// <summary>
        /// Builds one employee's income-tax projection for the period FromPeriod..ToPeriod. Both
        /// periods are month-year values as read and built by CommonFunctions. MadeOrDec picks
        /// which expense amount is used: "M" for made and "D" for declared. Reimbursement zeroes
        /// the projected exemption on reimbursement heads. NegativeTax allows a negative balance
        /// tax and keeps zero or negative monthly TDS entries. ProjectWith chooses
        /// last-processed-month figures over salary-structure figures. When isProject is false, the
        /// projection months are zero and only actual figures count. Any exception is logged and
        /// the method returns null.
        /// </summary>
        public TaxProjection GenerateTaxProjection(int emp_code, int FromPeriod, int ToPeriod, string MadeOrDec, bool Reimbursement, bool NegativeTax, bool ProjectWith,bool isProject = true)

        {

            // The result object is filled step by step through the whole method and returned at
            // the end. When anything inside the try block throws, null is returned instead, so
            // callers must check for null.
            TaxProjection objTaxProjection = new TaxProjection();

            // Each collaborator below is built in one of two ways. When genrateTaxforHRMS is set
            // it gets provider and dbType; otherwise it gets mCompanyCode and/or the user
            // identity. PoliciesDB, SlabMastDB and the loan data objects further down are always
            // built with mCompanyCode, whatever this flag says.
            EmployeeManager objEmpManager = null;
            if (genrateTaxforHRMS)
            {
                objEmpManager = new EmployeeManager(provider,objSpineUserIdentity, dbType);
            }
            else
            {
                objEmpManager = new EmployeeManager(objSpineUserIdentity);
            }
            ColumnSetupDB objColumnSetupDB = null;
            if (genrateTaxforHRMS)
            {
                objColumnSetupDB = new ColumnSetupDB(provider,dbType);
            }
            else
            {
                objColumnSetupDB = new ColumnSetupDB(mCompanyCode);
            }
            ExpensesDB objExpensesDB = null;
            if (genrateTaxforHRMS)
            {
                objExpensesDB = new ExpensesDB(provider,objSpineUserIdentity, dbType);
            }
            else
            {
                objExpensesDB = new ExpensesDB(mCompanyCode, objSpineUserIdentity);
            }
            AppSetUpDB objAppSetUpDB = null;
            if (genrateTaxforHRMS)
            {
                objAppSetUpDB = new AppSetUpDB(provider,dbType);
            }
            else
            {
                objAppSetUpDB = new AppSetUpDB(mCompanyCode);
            }
            SalaryMonthDB objSalaryMonthDB = null;
            if (genrateTaxforHRMS)
            {
                objSalaryMonthDB = new SalaryMonthDB(provider,dbType);
            }
            else
            {
                objSalaryMonthDB = new SalaryMonthDB(mCompanyCode);
            }
            TaxProjectionDB objTaxProjDB = null;
            if (genrateTaxforHRMS)
            {
                objTaxProjDB = new TaxProjectionDB(provider,objSpineUserIdentity, dbType);
            }
            else
            {
                objTaxProjDB = new TaxProjectionDB(mCompanyCode, objSpineUserIdentity);
            }
            ReimMasterManager objReimManager = null;
            if (genrateTaxforHRMS)
            {
                objReimManager = new ReimMasterManager(provider,objSpineUserIdentity, dbType);
            }
            else
            {
                objReimManager = new ReimMasterManager(objSpineUserIdentity);
            }
            PreviousJobSalaryManager objPrevJobSal = null;
            if (genrateTaxforHRMS)
            {
                objPrevJobSal = new PreviousJobSalaryManager(provider, objSpineUserIdentity, dbType);
            }
            else
            {
                objPrevJobSal = new PreviousJobSalaryManager(objSpineUserIdentity);
            }
            SalaryStructureManager objSalInsManager = null;
            if (genrateTaxforHRMS)
            {
                // The salary structure manager is fixed to the Regular pay type, so the structure
                // values read by reflection for reimbursement heads come from regular-pay
                // structures only.
                objSalInsManager = new SalaryStructureManager(provider, SalaryStructure.SalaryPayType.Regular, objSpineUserIdentity, dbType);
            }
            else
            {
                objSalInsManager = new SalaryStructureManager(SalaryStructure.SalaryPayType.Regular, objSpineUserIdentity);
            }


            List<ColumnSetup> ObjColSetup = null;

            TaxLimits ObjTaxLimits = null;

            List<AppSetUp> objSetup = null;

            PreviousJobSalary objPrevJob = null;



            int mnthProcessedPrev = 0;

            int mnthProcessed = 0;

            TaxInfo objTaxInfo = new TaxInfo();

            // The employee is loaded before the try block, so an exception thrown by GetItem
            // itself is not caught by the handler at the end. A null result is different: it fails
            // at the first use of objEmp inside the try block, which is caught and makes the
            // method return null.
            Employee objEmp = objEmpManager.GetItem(emp_code);

            // Project picks where projected amounts come from. When it is true and some month has
            // been processed, the figures are those of the latest processed month. Otherwise they
            // come from the salary structure.
            bool Project = ProjectWith;

            double projBasicDA = 0;

            double projBasicDAAmt = 0;

            double projRent = 0;

            double projRentAmt = 0;

            double projRentWitOutDA = 0;

            double SalaryMonthsBasic = 0;

            double Basic = 0;

            double Basic2 = 0;

            double BasicForALV = 0;

            double Basic1 = 0;

            double accomValue = 0;

            // MedicalLimit is the exemption cap that ex_limit values are compared against in the
            // projection, monthly and merge steps. It is doubled when IsHandicaped is set, and it
            // is divided by 12 for heads whose loan_part is 6.
            double MedicalLimit = 19200;

            double SalaryMonths = 0;

            // AttachToHRA is a comma-delimited list of column codes with a comma at both ends, for
            // example ",A,B,". A test such as Contains(",A,") then matches whole codes only, never
            // part of a longer code.
            string AttachToHRA = "";

            // SalaryYear is the year of FromPeriod. It is only passed on to CalculateDeduction80G.
            int SalaryYear = CommonFunctions.GetYearFromMnthYear(FromPeriod);

            // flagNotprocessedOldEmp is set when the joining month falls inside the period but no
            // month has been processed yet. It forces structure-based projection and turns off the
            // latest-month basic fallback for the actuals.
            bool flagNotprocessedOldEmp = false;

            DataSet dsTaxProjection = new DataSet();

            try
            {
                // FinYear is made of two two-digit years. A period that starts in 2018 and ends in
                // 2019 gives "1819". Later code converts it to an int and compares it with
                // thresholds such as 1516, 1819 and 1617 to switch rules on by year.
                objTaxInfo.FinYear = CommonFunctions.GetStartDateOfMonth(FromPeriod).ToString("yy") + CommonFunctions.GetStartDateOfMonth(ToPeriod).ToString("yy");

                // For an employee who has left, ToPeriod is cut back to the salary month that
                // holds the leaving date. If no salary-month record matches, the calendar month of
                // do_left is used instead. The parameter itself is reassigned, so FinEndDate and
                // every later lookup use the shortened period.
                if (objEmp.do_left != null)
                {
                    DraroTro.BO.Salary.SalaryMonth objSalMonth = objSalaryMonthDB.GetList(0, 0, 0, 0, objEmp.do_left, objEmp.do_left, false)?.FirstOrDefault();

                    ToPeriod = Math.Min(ToPeriod, objSalMonth != null ? CommonFunctions.MonthYear(objSalMonth.year, (int)objSalMonth.mnth) : CommonFunctions.MonthYear(Convert.ToDateTime(objEmp.do_left)));
                }

                // FinStartDate starts as the first day of FromPeriod's month. It may later be
                // moved to the joining date, and it sets the lower bound of the expense list.
                objTaxInfo.FinStartDate = new DateTime(CommonFunctions.GetYearFromMnthYear(FromPeriod), CommonFunctions.GetMnthFromMnthYear(FromPeriod), 1);

                objTaxInfo.FinEndDate = CommonFunctions.GetLastDateOfMonth(ToPeriod);



                // mnthProcessedPrev counts the months already processed in the period. A zero here
                // sends reimbursement projection to the salary structure, caps monthly
                // reimbursement claims, and feeds the accommodation months count.
                mnthProcessedPrev = objSalaryMonthDB.GetTotalProcessedMnth(emp_code, FromPeriod, ToPeriod, false);

                objTaxInfo.ProcessedMonths = mnthProcessedPrev;



                // mnthProcessed is the latest processed period, or 0 when none exists. It is the
                // anchor for single-month lookups throughout the method.
                mnthProcessed = objSalaryMonthDB.GetLatestProcessedMnthYr(emp_code, FromPeriod, ToPeriod);



                // The joining month lies strictly after FromPeriod and no later than ToPeriod, and
                // nothing has been processed yet: this is the "joined in the period but never
                // paid" case.
                if (CommonFunctions.MonthYear(Convert.ToDateTime(objEmp.do_join)) > FromPeriod && CommonFunctions.MonthYear(Convert.ToDateTime(objEmp.do_join)) <= ToPeriod && mnthProcessed == 0)

                {

                    flagNotprocessedOldEmp = true;

                }



                // With no processed month, the projection covers a full 12 months. mnthProcessed
                // is set to FromPeriod so that LastProcessedDate and the single-month lookups
                // still get a real period. Many later branches treat SalaryMonth == 12 as "use
                // structure figures or unprorated amounts".
                if (mnthProcessed == 0)

                {

                    objTaxInfo.SalaryMonth = 12;

                    mnthProcessed = FromPeriod;

                }



                // Otherwise the number of months still to project is counted by
                // CalculateProjectMonths, from the latest processed period up to ToPeriod.
                if (objTaxInfo.SalaryMonth != 12)

                {

                    objTaxInfo.SalaryMonth = CalculateProjectMonths(mnthProcessed, ToPeriod, 0, 0);

                }



                //Salary Ever Processed

                if (CommonFunctions.MonthYear(Convert.ToDateTime(objEmp.do_join)) > FromPeriod && CommonFunctions.MonthYear(Convert.ToDateTime(objEmp.do_join)) <= ToPeriod)

                {

                    // For a joiner inside the period, if salary has been processed since joining,
                    // the count runs from the latest processed month. Otherwise the month before
                    // joining is passed in the same role, so counting starts at the joining month.
                    if (mnthProcessed >= CommonFunctions.MonthYear(Convert.ToDateTime(objEmp.do_join)))

                    {

                        objTaxInfo.SalaryMonth = CalculateProjectMonths(mnthProcessed, ToPeriod, 0, 0);

                    }

                    //Salary Never Processed

                    else

                    {

                        objTaxInfo.SalaryMonth = CalculateProjectMonths(CommonFunctions.MonthYear(Convert.ToDateTime(objEmp.do_join).AddMonths(-1)), ToPeriod, 0, 0);

                    }

                    // The start date moves to the joining date, so the expense list and any
                    // prorating start there rather than at FromPeriod.
                    objTaxInfo.FinStartDate = Convert.ToDateTime(objEmp.do_join);

                }



                // A resignation date inside the period recounts the months to project. The count
                // runs from mnthProcessed when that is after the joining month, and from the
                // joining month otherwise.
                if (CommonFunctions.MonthYear(Convert.ToDateTime(objEmp.do_resign)) > FromPeriod && CommonFunctions.MonthYear(Convert.ToDateTime(objEmp.do_resign)) <= ToPeriod)

                {

                    if (mnthProcessed > CommonFunctions.MonthYear(Convert.ToDateTime(objEmp.do_join)))

                    {

                        objTaxInfo.SalaryMonth = CalculateProjectMonths(mnthProcessed, ToPeriod, 0, 0);

                    }

                    else

                    {

                        objTaxInfo.SalaryMonth = CalculateProjectMonths(CommonFunctions.MonthYear(Convert.ToDateTime(objEmp.do_join)), ToPeriod, 0, 0);

                    }

                }



                // When isProject is false the months to project are zero. The whole projection
                // block below is skipped, and only actual figures feed the result.
                if (!isProject)

                {

                    objTaxInfo.SalaryMonth = 0;

                }



                objTaxInfo.IsSeniorCitizen = IsSeniorCitizen(ToPeriod, objEmp.do_birth);

                objTaxInfo.IsSuperSeniorCitizen = IsSuperSeniorCitizen(ToPeriod, objEmp.do_birth);

                // Sex, the pf_noncont value and NRIFlag are mapped to the woman, handicapped and
                // NRI flags. Each flag is true only on an exact match ("F" after upper-casing, 1,
                // "Y").
                objTaxInfo.IsWoman = objEmp.sex.ToUpper() == "F" ? true : false;

                objTaxInfo.IsHandicaped = objEmp.pf_noncont == 1 ? true : false;

                objTaxInfo.IsNRI = objEmp.NRIFlag == "Y" ? true : false;



                // The Add80D flags are nullable and are converted through a byte, so any stored
                // non-zero value means true. A null value leaves the TaxInfo default in place.
                if (objEmp.Add80D != null)

                {

                    objTaxInfo.ParentSrCitizen_ExtraDed = Convert.ToBoolean(Convert.ToByte(objEmp.Add80D));

                }



                if (objEmp.Add80D1 != null)

                {

                    objTaxInfo.ParentNotSrCitizen_ExtraDed = Convert.ToBoolean(Convert.ToByte(objEmp.Add80D1));

                }



                if (objEmp.Add80DSSR != null)

                {

                    objTaxInfo.ParentSuperSrCitizen_ExtraDed = Convert.ToBoolean(Convert.ToByte(objEmp.Add80DSSR));

                }



                if (objEmp.Add80DD != null)

                {

                    objTaxInfo.AddSeriousDisability = Convert.ToBoolean(Convert.ToByte(objEmp.Add80DD));

                }



                // At most two children count for the per-child exemptions. This changes the loaded
                // employee object itself, so later readers of objEmp see the capped value too.
                if (objEmp.child > 2)

                {

                    objEmp.child = 2;

                }



                // Children in hostel are capped at two from FinYear 1516 on and counted as zero
                // before that. For example, "1415" converts to 1415, which is below 1516, so the
                // hostel count becomes 0.
                if (Convert.ToInt32(objTaxInfo.FinYear) >= Convert.ToInt32("1516"))

                {

                    if (objEmp.ChildInHostel > 2)

                    {

                        objEmp.ChildInHostel = 2;

                    }

                }

                else

                {

                    objEmp.ChildInHostel = 0;

                }



                // objTaxInfo is passed by ref here, before the joiner and leaver fields
                // (IsNewJoinee, MonthOfJoin, the day counts) are read in the monthly exemption
                // loop.
                objTaxProjDB.EmpLeftJoinDetails(objEmp, ref objTaxInfo);



                // Each special column code is looked up by its SetupName. A missing setup gives
                // null, which then never matches any row. PTCode, TDSCode and HRACode are often
                // compared with lowercased column codes, so those comparisons match only codes
                // stored in lower case.
                ObjColSetup = objColumnSetupDB.GetList(false);



                string HRACode = ObjColSetup.Where(a => a.SetupName == "H.R.A").Select(a => a.col_code).FirstOrDefault();

                string DACode = ObjColSetup.Where(a => a.SetupName == "D.A").Select(a => a.col_code).FirstOrDefault();

                string ExcludeAllowance = ObjColSetup.Where(a => a.SetupName == "ExcludeAccomodation").Select(a => a.col_code).FirstOrDefault();

                string PTCode = ObjColSetup.Where(a => a.SetupName == "P.Tax").Select(a => a.col_code).FirstOrDefault();

                string TDSCode = ObjColSetup.Where(a => a.SetupName == "TDS").Select(a => a.col_code).FirstOrDefault();

                string PFCode = ObjColSetup.Where(a => a.SetupName == "PROV.FUND").Select(a => a.col_code).FirstOrDefault();

                string NPSPFCode = ObjColSetup.Where(a => a.SetupName == "NPS_PF").Select(a => a.col_code).FirstOrDefault();

                string TPFCode = ObjColSetup.Where(a => a.SetupName == "T_PROV.FUND").Select(a => a.col_code).FirstOrDefault();

                string TVPFode = ObjColSetup.Where(a => a.SetupName == "T_VPF").Select(a => a.col_code).FirstOrDefault();

                string VPFcode = ObjColSetup.Where(a => a.SetupName == "VPF").Select(a => a.col_code).FirstOrDefault();

                string NPSPFContri80CCDcode = ObjColSetup.Where(a => a.SetupName == "NPS_PFCONT").Select(a => a.col_code).FirstOrDefault();

                List<ReimbursementMaster> lstProjReimMast = null;

                // Reimbursement masters for the period. When the list is null, reimbursement heads
                // get no projected amount from masters.
                lstProjReimMast = objReimManager.GetList(FromPeriod, emp_code);

                // Tax limits for the year of FromPeriod supply every capped deduction below. If
                // the object is null, the first limit read throws, and the method returns null
                // through the catch.
                ObjTaxLimits = objExpensesDB.GetTaxLimit(CommonFunctions.GetYearFromMnthYear(FromPeriod));

                objSetup = objAppSetUpDB.GetList(new List<string> { "TaxProjection", "Form16" }, false);



                // HRAExempt picks the HRA exemption method. Values 1 and 2 use the split between
                // processed and future months; any other value uses the whole-year calculation.
                // Value 2 also makes BasicForALV add up monthly exemptions instead of monthly HRA.
                byte HRAExempt = Convert.ToByte(AppSetUpManager.GetSetupValue(objSetup, "HRAExemption"));

                // The include-DA and exclude-previous-job switches shape accomValue, the salary
                // base used for the accommodation and hotel perks.
                bool blnIncludeDA = Convert.ToBoolean(Convert.ToByte(AppSetUpManager.GetSetupValue(objSetup, "IncludeDAforAcc")));

                bool blnExcludePrevJobAccommodation = Convert.ToBoolean(Convert.ToByte(AppSetUpManager.GetSetupValue(objSetup, "ExcludePrevJobAcc")));

                // When ActualExemptInDec is "1", reimbursement claims use SupportingAmt even in
                // declared mode.
                string ActualExemptInDec = AppSetUpManager.GetSetupValue(objSetup, "ActualExemptInDec");

                int Ded80GType = 0;

                // A missing or non-numeric RestrictDed80G leaves Ded80GType at 0, because TryParse
                // fails without throwing.
                int.TryParse(AppSetUpManager.GetSetupValue(objSetup, "RestrictDed80G"), out Ded80GType);

                // Saved expense declarations between FinStartDate and FinEndDate, with amounts
                // chosen by MadeOrDec. This one list drives HRA, the perks and the chapter
                // deductions. Rows are added to it during this run: the gratuity row, the
                // mediclaim row, and possibly loan interest through the ref parameter.
                List<Expenses> LstExpSaved = objExpensesDB.GetList(emp_code, objTaxInfo.FinStartDate, objTaxInfo.FinEndDate, MadeOrDec);

                objPrevJob = new PreviousJobSalary();

                // When no previous-job record exists, an empty one takes its place, so later reads
                // of its totals never meet null.
                objPrevJob = objPrevJobSal.GetItem(emp_code, CommonFunctions.GetYearFromMnthYear(FromPeriod));

                if (objPrevJob == null)
                {
                    objPrevJob = new PreviousJobSalary();
                }
                objTaxProjection.objPreviousJobSalary = objPrevJob;
                // The Form16 copy keeps the original previous-job figures before any of them are
                // zeroed below.
                objTaxProjection.objPreviousJobSalaryForm16 = new PreviousJobSalary();
                objTaxProjection.objPreviousJobSalaryForm16.Noofmths = objPrevJob.Noofmths;
                objTaxProjection.objPreviousJobSalaryForm16.Tds = objPrevJob.Tds;
                objTaxProjection.objPreviousJobSalaryForm16.Totalallow = objPrevJob.Totalallow;
                objTaxProjection.objPreviousJobSalaryForm16.TotalBasic = objPrevJob.TotalBasic;
                objTaxProjection.objPreviousJobSalaryForm16.TotalDA = objPrevJob.TotalDA;
                objTaxProjection.objPreviousJobSalaryForm16.TotalHra = objPrevJob.TotalHra;
                objTaxProjection.objPreviousJobSalaryForm16.ProfTax = objPrevJob.ProfTax;
                objTaxProjection.objPreviousJobSalaryForm16.TotalPF = objPrevJob.TotalPF;

                // When PrevJob is "0" and nothing is projected, the previous-job figures are
                // zeroed, except ProfTax and TotalPF. objPrevJob is the same object, so its later
                // reads also see zeros.
                if (AppSetUpManager.GetSetupValue(objSetup, "PrevJob") == "0" && isProject == false)

                {

                    objTaxProjection.objPreviousJobSalary.Noofmths = 0;

                    objTaxProjection.objPreviousJobSalary.Tds = 0;

                    objTaxProjection.objPreviousJobSalary.Totalallow = 0;

                    objTaxProjection.objPreviousJobSalary.TotalBasic = 0;

                    objTaxProjection.objPreviousJobSalary.TotalDA = 0;

                    objTaxProjection.objPreviousJobSalary.TotalHra = 0;

                }



                // LastProcessedDate is the first day of the month after mnthProcessed. For
                // example, a September period gives 1 October. Rent rows on or after this date
                // count as future months in the HRA calculation.
                objTaxInfo.LastProcessedDate = new DateTime(CommonFunctions.GetYearFromMnthYear(mnthProcessed), CommonFunctions.GetMnthFromMnthYear(mnthProcessed), 1).AddMonths(1);



                // The TaxInfo is attached by reference, so its later changes, such as SalaryMonth,
                // stay visible through objTaxProjection.
                objTaxProjection.objTaxInfo = objTaxInfo;

                //Creating DataTable required for Projections & Actual



                if (isProject)
                {

                    DataTable dtAllow = CreateResultTable("AllowProjection");

                    DataTable dtProj = null;



                    // Latest-month figures are used only when some month has been processed,
                    // Project is set, and the employee is not a never-paid joiner. Otherwise the
                    // salary structure supplies the amounts.
                    if (objTaxInfo.SalaryMonth != 12 && Project != false && flagNotprocessedOldEmp == false)

                    {

                        dtProj = objTaxProjDB.AllowanceList(emp_code, mnthProcessed, mnthProcessed, false, false);



                        //Added for Attendence Allowance

                        if (dtProj.Rows.Count == 0)

                        {

                            // When the latest month has no allowance rows, a basic-only row is
                            // built from that month's pay record, so basic can still be projected.
                            DataTable dtProj2 = objTaxProjDB.GetEmpPayBasicByAllowance(emp_code, mnthProcessed, mnthProcessed);

                            if (dtProj2 != null && dtProj2.Rows.Count > 0)

                            {

                                DataRow rowProjAllow2 = dtProj.NewRow();

                                rowProjAllow2["col_code"] = "New_basic";

                                rowProjAllow2["col_Name"] = "New_basic";

                                rowProjAllow2["sNew_Basic"] = dtProj2.Rows[0]["sNew_Basic"];

                                rowProjAllow2["month_daily"] = dtProj2.Rows[0]["month_daily"];

                                rowProjAllow2["slip"] = 1;

                                dtProj.Rows.Add(rowProjAllow2);

                            }

                        }

                    }

                    else

                    {

                        // Structure-based path. If the structure gives no allowance rows, the
                        // employee's pay basic supplies a single New_basic row.
                        dtProj = objTaxProjDB.AllowancesAsPerStructure(emp_code);



                        if (dtProj.Rows.Count == 0)

                        {

                            DataTable dtProj2 = objTaxProjDB.GetEmpPayBasic(emp_code);

                            if (dtProj2 != null && dtProj2.Rows.Count > 0)

                            {

                                DataRow rowProjAllow2 = dtProj.NewRow();

                                rowProjAllow2["col_code"] = "New_basic";

                                rowProjAllow2["col_Name"] = "New_basic";

                                rowProjAllow2["sNew_Basic"] = dtProj2.Rows[0]["sNew_Basic"];

                                rowProjAllow2["month_daily"] = dtProj2.Rows[0]["month_daily"];

                                rowProjAllow2["slip"] = 1;

                                dtProj.Rows.Add(rowProjAllow2);

                            }

                        }

                    }



                    // A New_basic row is appended, copying sNew_Basic from the first row. Its
                    // "s"+col_code lookup then reads sNew_Basic, which projects basic salary as a
                    // head of its own.
                    if (dtProj != null && dtProj.Rows.Count > 0)

                    {

                        DataRow rowProjAllow1 = dtProj.NewRow();

                        rowProjAllow1["col_code"] = "New_basic";

                        rowProjAllow1["col_Name"] = "New_basic";

                        rowProjAllow1["sNew_Basic"] = dtProj.Rows[0]["sNew_Basic"];

                        rowProjAllow1["month_daily"] = dtProj.Rows[0]["month_daily"];

                        rowProjAllow1["slip"] = 1;

                        dtProj.Rows.Add(rowProjAllow1);

                    }

                    // No sort or filter is set on this view, so dvAtten[i] and
                    // dvAtten.Table.Rows[i] refer to the same row.
                    DataView dvAtten = dtProj.DefaultView;



                    //Adding Projection Amount



                    if (objTaxInfo.SalaryMonth != 0)

                    {

                        // One dtAllow row is added per source row in the same order, so
                        // dtAllow.Rows[i] always matches dvAtten[i]. Dividing by SalaryMonth
                        // inside the loop is protected by the non-zero guard around it.
                        for (int i = 0; i < dvAtten.Count; i++)

                        {

                            // Each source row carries its amount in a column named "s" plus its
                            // head code. For example, head X reads column sX.
                            string col_code = "s" + dvAtten.Table.Rows[i]["col_code"];

                            dtAllow.Rows.Add(dtAllow.NewRow());

                            dtAllow.Rows[i]["ColCode"] = dvAtten[i]["col_code"];

                            dtAllow.Rows[i]["ColName"] = dvAtten[i]["col_Name"];

                            dtAllow.Rows[i]["SalAmt"] = dvAtten[i][col_code];

                            dtAllow.Rows[i]["ex_limit"] = dvAtten[i]["ex_limit"];

                            dtAllow.Rows[i]["taxable"] = dvAtten[i]["taxable"];

                            dtAllow.Rows[i]["loan_part"] = dvAtten[i]["loan_part"];

                            double salamt = 0;

                            salamt = Conversion.Val(dvAtten[i][col_code]) * Conversion.Val(dvAtten[i]["stot_days"]) / Conversion.Val(dvAtten[i]["sDays"]) * objTaxInfo.SalaryMonth;

                            // && binds tighter than ||. So the branch matches monthly heads with
                            // f_slab "F", or monthly heads with f_slab XD, XR or F1 whose p_day is
                            // 1.
                            if (dvAtten[i]["Month_Daily"].ToString() == "M" && (dvAtten[i]["f_slab"].ToString() == "F" || (dvAtten[i]["f_slab"].ToString() == "XD" || dvAtten[i]["f_slab"].ToString() == "XR" || dvAtten[i]["f_slab"].ToString() == "F1") && dvAtten[i]["p_day"].ToString() == "1"))

                            {



                                // XR and F1 heads with no reimbursement masters leave ProjAmt
                                // unset.
                                if (((dvAtten[i]["f_slab"].ToString() == "XR" || dvAtten[i]["f_slab"].ToString() == "F1") && lstProjReimMast == null))

                                { }

                                else

                                {

                                    // In a partial year, the monthly amount is prorated by days:
                                    // for example 10,000 × 25 / 30 × 6 = 50,000. For a full-year
                                    // projection, or when sDays is 0, it is the amount × months.
                                    if (objTaxInfo.SalaryMonth != 12 && Conversion.Val(dvAtten[i]["sDays"]) > 0)

                                    {

                                        dtAllow.Rows[i]["ProjAmt"] = Conversion.Val(dvAtten[i][col_code]) * Conversion.Val(dvAtten[i]["stot_days"]) / Conversion.Val(dvAtten[i]["sDays"]) * objTaxInfo.SalaryMonth;

                                    }

                                    else

                                    {

                                        dtAllow.Rows[i]["ProjAmt"] = Conversion.Val(dvAtten[i][col_code]) * objTaxInfo.SalaryMonth;

                                    }
                                }

                            }

                            else if (dvAtten[i]["f_slab"].ToString() == "R" || dvAtten[i]["f_slab"].ToString() == "XR" || dvAtten[i]["f_slab"].ToString() == "F1")

                            {

                                // Reimbursement heads are matched to masters by column code,
                                // ignoring case. When months have been processed, the projection
                                // is the remaining balance from GetBalAmount. When nothing has
                                // been processed, it comes from the structure. A zero or negative
                                // balance, or taxable 4, sets it to 0.
                                if (lstProjReimMast != null)

                                {

                                    List<SalaryStructure> objSalaryStructure = new List<SalaryStructure>();

                                    if (mnthProcessedPrev == 0)

                                    {

                                        // The salary structure is read only when no month has been
                                        // processed, because only that path uses it.
                                        objSalaryStructure = objSalInsManager.GetList(null, emp_code, 0, 0, 0, false, string.Empty, 0);

                                    }

                                    foreach (ReimbursementMaster objReim in lstProjReimMast)
                                    {
                                        if (dvAtten[i]["col_code"].ToString().ToLower() == objReim.objSalaryColumn.col_code.ToLower())
                                        {
                                            if (Conversion.Val(objReim.bal_amount) > 0 && Conversion.Val(dvAtten[i]["taxable"]) != 4)
                                            {
                                                if (mnthProcessedPrev > 0)
                                                {
                                                    dtAllow.Rows[i]["ProjAmt"] = objReimManager.GetBalAmount(emp_code, objReim.year1, objReim.year2, objReim.objSalaryColumn.col_code);

                                                }
                                                else
                                                {
                                                    if (objSalaryStructure != null && objSalaryStructure.Count > 0)
                                                    {
                                                        dtAllow.Rows[i]["ProjAmt"] = !string.IsNullOrEmpty(objReim.Increment_col_code) ?
                                                      Convert.ToDouble(objSalaryStructure[0].GetType().GetProperty(objReim.Increment_col_code)?.GetValue(objSalaryStructure[0])) * objTaxInfo.SalaryMonth :
                                                      objReim.YearAmt + objReim.OpBal;
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                dtAllow.Rows[i]["ProjAmt"] = 0;
                                            }

                                        }
                                    }
                                }

                            }

                            else if (dvAtten[i]["col_code"].ToString().ToLower() == "new_basic")

                            {

                                // Basic is prorated by days in a partial year. Otherwise a daily
                                // rate is scaled by 30 days a month: for example 500 × 30 × 12 =
                                // 180,000. A monthly rate is the amount × months.
                                if (objTaxInfo.SalaryMonth != 12 && Conversion.Val(dvAtten[i]["sDays"]) > 0)

                                {

                                    dtAllow.Rows[i]["ProjAmt"] = Conversion.Val(dvAtten[i][col_code]) * Conversion.Val(dvAtten[i]["stot_days"]) / Conversion.Val(dvAtten[i]["sDays"]) * objTaxInfo.SalaryMonth;

                                }

                                else

                                {

                                    if (Convert.ToString(dvAtten[i]["month_daily"]) == "D")

                                    {

                                        dtAllow.Rows[i]["ProjAmt"] = Conversion.Val(dvAtten[i][col_code]) * objTaxInfo.SalaryMonth * 30;

                                    }

                                    else

                                    {

                                        dtAllow.Rows[i]["ProjAmt"] = Conversion.Val(dvAtten[i][col_code]) * objTaxInfo.SalaryMonth;

                                    }

                                }

                            }

                            else

                            {

                                // All other heads project the monthly amount × months, with no day
                                // proration.
                                dtAllow.Rows[i]["ProjAmt"] = Conversion.Val(dvAtten[i][col_code]) * objTaxInfo.SalaryMonth;

                            }



                            // Heads with loan_part 10 are added once to AttachToHRA, and a leading
                            // comma is kept. For example, "" becomes "A,", then ",A,", then
                            // ",A,B,". They are then treated like basic and DA for the HRA base.
                            if (Conversion.Val(dvAtten[i]["loan_part"]) == 10)

                            {

                                if (!AttachToHRA.Contains(@"," + dvAtten[i]["col_code"].ToString() + @","))

                                {

                                    AttachToHRA = AttachToHRA + dvAtten[i]["col_code"].ToString() + @",";



                                }

                                if (AttachToHRA.Length > 0 && !AttachToHRA.StartsWith(@","))

                                {

                                    AttachToHRA = @"," + AttachToHRA;

                                }

                            }



                            // Basic, DA and attached heads build both a monthly base (ProjAmt /
                            // months) and a period total. For example, 60,000 over 6 months adds
                            // 10,000 to projBasicDA.
                            if (dvAtten[i]["col_code"].ToString().ToLower() == "new_basic" || DACode == dvAtten[i]["col_code"].ToString() || AttachToHRA.Contains(@"," + dvAtten[i]["col_code"].ToString() + @","))

                            {

                                projBasicDA = projBasicDA + Conversion.Val(dtAllow.Rows[i]["ProjAmt"]) / objTaxInfo.SalaryMonth;

                                projBasicDAAmt = projBasicDAAmt + Conversion.Val(dtAllow.Rows[i]["ProjAmt"]);

                            }



                            // For the HRA head, projRent holds the monthly HRA, and it is
                            // overwritten rather than summed. projRentAmt adds up the period HRA
                            // used by the whole-year HRA method.
                            if (HRACode == dvAtten[i]["col_code"].ToString())

                            {

                                projRent = Conversion.Val(dtAllow.Rows[i]["ProjAmt"]) / objTaxInfo.SalaryMonth;

                                projRentAmt = projRentAmt + Conversion.Val(dtAllow.Rows[i]["ProjAmt"]);

                                projRentWitOutDA = Conversion.Val(dtAllow.Rows[i]["ProjAmt"]);

                            }



                            // In reimbursement mode, R, XR and F1 heads get no projected
                            // exemption. Their exemption comes from claims in the monthly table
                            // instead.
                            if (Reimbursement && (dvAtten[i]["f_slab"].ToString() == "R" || dvAtten[i]["f_slab"].ToString() == "XR" || dvAtten[i]["f_slab"].ToString() == "F1"))

                            {

                                dtAllow.Rows[i]["ProjExemptAmt"] = 0;

                            }

                            else

                            {

                                if (Conversion.Val(dvAtten[i]["ex_limit"]) > 0)

                                {



                                    // When loan_part is neither 2 nor 6, ex_limit is taken as the
                                    // exemption for the whole period, without scaling by months.
                                    // The MedicalLimit case is doubled for a handicapped employee.
                                    if (Conversion.Val(dvAtten[i]["loan_part"]) != 2 && Conversion.Val(dvAtten[i]["loan_part"]) != 6)

                                    {

                                        if (Conversion.Val(dvAtten[i]["ex_limit"]) != MedicalLimit && Conversion.Val(dvAtten[i]["ex_limit"]) != 19200)
                                        {
                                            dtAllow.Rows[i]["ProjExemptAmt"] = Convert.ToSingle(dvAtten[i]["ex_limit"]);
                                        }
                                        else
                                        {
                                            if (objTaxInfo.IsHandicaped)
                                            {
                                                dtAllow.Rows[i]["ProjExemptAmt"] = MedicalLimit * 2;
                                            }
                                            else
                                            {
                                                dtAllow.Rows[i]["ProjExemptAmt"] = MedicalLimit;
                                            }
                                        }

                                    }

                                    else if (Conversion.Val(dvAtten[i]["loan_part"]) != 2 && Conversion.Val(dvAtten[i]["loan_part"]) == 6)

                                    {

                                        // For loan_part 6 the limit is yearly, so one twelfth is
                                        // scaled by the months to project. For example, 19,200 /
                                        // 12 × 5 = 8,000, or 16,000 when handicapped.
                                        if (Conversion.Val(dvAtten[i]["ex_limit"]) == MedicalLimit || Conversion.Val(dvAtten[i]["ex_limit"]) == 19200)
                                        {
                                            if (objTaxInfo.IsHandicaped)
                                            {
                                                dtAllow.Rows[i]["ProjExemptAmt"] = MedicalLimit * 2 / 12;
                                            }
                                            else
                                            {
                                                dtAllow.Rows[i]["ProjExemptAmt"] = MedicalLimit / 12;
                                            }
                                        }
                                        else
                                        {
                                            dtAllow.Rows[i]["ProjExemptAmt"] = Conversion.Val(dvAtten[i]["ex_limit"]) / 12;
                                        }


                                        dtAllow.Rows[i]["ProjExemptAmt"] = Convert.ToDouble(Conversion.Val(dtAllow.Rows[i]["ProjExemptAmt"])) * objTaxInfo.SalaryMonth;

                                    }

                                    else

                                    {

                                        // For loan_part 2 the limit applies per child plus double
                                        // per child in hostel. For example, ex_limit 1,200 with 2
                                        // children and 1 in hostel over 6 months gives 1,200 +
                                        // 1,200 = 2,400.
                                        dtAllow.Rows[i]["ProjExemptAmt"] = Conversion.Val(dvAtten[i]["ex_limit"]) * objEmp.child / 12 * objTaxInfo.SalaryMonth;

                                        dtAllow.Rows[i]["ProjExemptAmt"] = Conversion.Val(dtAllow.Rows[i]["ProjExemptAmt"]) + Conversion.Val(dvAtten[i]["ex_limit"]) * objEmp.ChildInHostel * 2 / 12 * objTaxInfo.SalaryMonth;

                                    }

                                    // From FinYear 1819 on, heads whose ex_limit is 19,200 or
                                    // 15,000 get no projected exemption.
                                    if (Convert.ToInt32(objTaxInfo.FinYear) >= Convert.ToInt32("1819") && (Conversion.Val(dvAtten[i]["ex_limit"]) == 19200 || Conversion.Val(dvAtten[i]["ex_limit"]) == 15000))
                                    {
                                        dtAllow.Rows[i]["ProjExemptAmt"] = 0;

                                    }

                                }

                                else if (Conversion.Val(dvAtten[i]["tax_percent"]) > 0 && Conversion.Val(dvAtten[i]["tax_percent"]) != 100)

                                {

                                    // When there is no ex_limit, a tax_percent between 0 and 100
                                    // replaces ProjAmt with a per-child figure, stored as a "0.00"
                                    // string. For example, 50 × 2 / 100 × 12 gives "12.00".
                                    // Conversion.Val reads it back as a number.
                                    dtAllow.Rows[i]["ProjAmt"] = string.Format("{0:0.00}", Conversion.Val(dvAtten[i]["tax_percent"]) * objEmp.child / 100 * objTaxInfo.SalaryMonth);

                                    dtAllow.Rows[i]["ProjAmt"] = string.Format("{0:0.00}", Conversion.Val(dtAllow.Rows[i]["ProjAmt"]) + Conversion.Val(dvAtten[i]["tax_percent"]) * objEmp.ChildInHostel * 2 / 100 * objTaxInfo.SalaryMonth);

                                }



                                // The projected exemption never exceeds the projected amount. For
                                // example, ProjAmt 5,000 with exemption 8,000 leaves 5,000.
                                dtAllow.Rows[i]["ProjExemptAmt"] = Conversion.Val(dtAllow.Rows[i]["ProjAmt"]) - Conversion.Val(dtAllow.Rows[i]["ProjExemptAmt"]) < 0 ? Conversion.Val(dtAllow.Rows[i]["ProjAmt"]) : Conversion.Val(dtAllow.Rows[i]["ProjExemptAmt"]);

                            }

                            // For taxable 4 heads with a limit, the projected amount is stored net
                            // of its exemption.
                            if (Conversion.Val(dvAtten[i]["Taxable"]) == 4 && Conversion.Val(dvAtten[i]["ex_limit"]) > 0)

                            {

                                dtAllow.Rows[i]["ProjAmt"] = Conversion.Val(dtAllow.Rows[i]["ProjAmt"]) - Conversion.Val(dtAllow.Rows[i]["ProjExemptAmt"]);

                            }



                            // Projected amounts add to accomValue, except the DA head unless
                            // blnIncludeDA is set.
                            if (dvAtten[i]["col_code"].ToString() != DACode || blnIncludeDA)

                            {

                                accomValue = accomValue + Conversion.Val(dtAllow.Rows[i]["ProjAmt"]);

                            }

                            if (ExcludeAllowance != "")

                            {

                                if (dvAtten[i]["col_code"].ToString() == ExcludeAllowance)

                                {

                                    // The projected amount is already a total for the period, and
                                    // it is subtracted as it stands.
                                    accomValue = accomValue - Conversion.Val(dtAllow.Rows[i]["ProjAmt"]);

                                }



                            }

                        }

                    }

                    // The table is named "AllowProjection" by CreateResultTable, and the merge
                    // step below fetches it by that name.
                    dsTaxProjection.Tables.Add(dtAllow);

                }
                else
                {
                    // An empty projection table is still added so that the lookup by name below
                    // finds it.
                    DataTable dtAllow = CreateResultTable("AllowProjection");
                    dsTaxProjection.Tables.Add(dtAllow);
                }
                //Creating DataTable required for Actual



                DataTable dtActual = null;



                // Actual allowances are summed over the whole period. A New_basic row copies
                // sNew_Basic from the first row so basic appears as its own actual head.
                dtActual = objTaxProjDB.AllowanceList(emp_code, FromPeriod, ToPeriod, true, true);



                if (dtActual.Rows.Count > 0)

                {

                    DataRow dtrow = dtActual.NewRow();

                    dtrow["col_code"] = "New_basic";

                    dtrow["col_Name"] = "New_basic";

                    dtrow["sNew_Basic"] = dtActual.Rows[0]["sNew_Basic"];

                    dtrow["slip"] = 1;

                    dtActual.Rows.Add(dtrow);

                }



                else if (dtActual.Rows.Count == 0 && objTaxInfo.SalaryMonth != 12 && flagNotprocessedOldEmp == false)

                {

                    DataTable dtProj = new DataTable();

                    // With no actual rows, a partial year and not a never-paid joiner, the latest
                    // processed month's pay basic gives a single New_basic actual row.
                    dtProj = objTaxProjDB.GetEmpPayBasicByAllowance(emp_code, mnthProcessed, mnthProcessed);

                    if (dtProj != null && dtProj.Rows.Count > 0)

                    {

                        DataRow dtrow = dtActual.NewRow();

                        dtrow["col_code"] = "New_basic";

                        dtrow["col_Name"] = "New_basic";

                        dtrow["sNew_Basic"] = dtProj.Rows[0]["sNew_Basic"];

                        dtrow["slip"] = 1;

                        dtActual.Rows.Add(dtrow);

                    }

                }



                DataView dvAccd = null;

                dvAccd = dtActual.DefaultView;



                // dtActual is reused as the result table, while dvAccd still views the source rows
                // built above.
                dtActual = CreateResultTable("AllowActual");



                for (int i = 0; i < dvAccd.Count; i++)

                {

                    string col_code = "s" + dvAccd.Table.Rows[i]["col_code"];

                    dtActual.Rows.Add(dtActual.NewRow());

                    dtActual.Rows[i]["ColCode"] = dvAccd[i]["col_code"];

                    dtActual.Rows[i]["ColName"] = dvAccd[i]["col_Name"];

                    dtActual.Rows[i]["ActualAmt"] = dvAccd[i][col_code];

                    dtActual.Rows[i]["ex_limit"] = dvAccd[i]["ex_limit"];

                    dtActual.Rows[i]["taxable"] = dvAccd[i]["taxable"];

                    dtActual.Rows[i]["loan_part"] = dvAccd[i]["loan_part"];

                    // Actual amounts add to accomValue under the same DA and excluded-head rules
                    // as projected ones.
                    if (dvAccd[i]["col_code"].ToString() != DACode || blnIncludeDA)
                    {
                        accomValue = accomValue + Conversion.Val(dtActual.Rows[i]["ActualAmt"]);
                    }

                    if (ExcludeAllowance != "")

                    {

                        if (dvAccd[i]["col_code"].ToString() == ExcludeAllowance)

                        {

                            accomValue = accomValue - Conversion.Val(dtActual.Rows[i]["ActualAmt"]);

                        }

                    }

                }



                dsTaxProjection.Tables.Add(dtActual);



                //Calc Reim Allow



                string reimAllowCols = "";

                double? reimAllowCt = 0;

                List<ReimbursementMaster> lstReim = null;



                dtActual = null;

                DataView dvAllow = null;

                // Actual allowances month by month, one row per head per paid month.
                dtActual = objTaxProjDB.AllowanceList(emp_code, FromPeriod, ToPeriod, false, true);



                if (dtActual.Rows.Count > 0)
                {
                    // For every row of the first head, a New_basic row is added with that row's
                    // basic, pay mode and PaidIn. For example, a head present in 8 months yields 8
                    // monthly basic rows.
                    var result = dtActual.AsEnumerable().Where(a => Convert.ToString(a["col_code"]) == Convert.ToString(dtActual.Rows[0]["col_code"])).Select(a => new
                    {
                        newBasic = Conversion.Val(a["sNew_Basic"]),
                        MnthDaily = Convert.ToString(a["month_daily"]),
                        paidIn = Conversion.Val(a["PaidIn"])
                    }).ToList();
                    foreach (var rs in result)
                    {
                        DataRow dtrow = dtActual.NewRow();
                        dtrow["col_code"] = "New_basic";
                        dtrow["col_Name"] = "New_basic";
                        dtrow["sNew_Basic"] = rs.newBasic;
                        dtrow["month_daily"] = rs.MnthDaily;
                        dtrow["paidIn"] = rs.paidIn;
                        dtrow["slip"] = 1;
                        dtActual.Rows.Add(dtrow);
                    }
                }

                dvAllow = dtActual.DefaultView;



                // Result rows are added in the same order as dvAllow, so dtActual.Rows[i] matches
                // dvAllow[i].
                dtActual = CreateResultTable("AllowActualMonthly");

                // The reimbursement masters are read again with the same arguments as for the
                // projection.
                lstReim = objReimManager.GetList(FromPeriod, emp_code);



                for (int i = 0; i < dvAllow.Count; i++)

                {

                    string col_code = "s" + dvAllow.Table.Rows[i]["col_code"];

                    dtActual.Rows.Add(dtActual.NewRow());

                    dtActual.Rows[i]["ColCode"] = dvAllow[i]["col_code"];

                    dtActual.Rows[i]["ColName"] = dvAllow[i]["col_Name"];

                    dtActual.Rows[i]["MonthlyAmt"] = dvAllow[i][col_code];

                    dtActual.Rows[i]["ex_limit"] = dvAllow[i]["ex_limit"];

                    dtActual.Rows[i]["taxable"] = dvAllow[i]["taxable"];

                    dtActual.Rows[i]["loan_part"] = dvAllow[i]["loan_part"];

                    if (dvAllow[i]["f_slab"].ToString() == "R" || dvAllow[i]["f_slab"].ToString() == "XR" || dvAllow[i]["f_slab"].ToString() == "F1")

                    {

                        if (Conversion.Val(dvAllow[i]["ex_limit"]) > 0 && Reimbursement)

                        {

                            // reimAllowCols records the heads already handled, so a head's claimed
                            // total is written only once, on its first monthly row, and never once
                            // per month.
                            if (!reimAllowCols.Contains(dvAllow[i]["col_name"].ToString().Trim()))

                            {

                                if (reimAllowCols != "")

                                {

                                    reimAllowCols = reimAllowCols + "," + dvAllow[i]["col_name"].ToString().Trim();

                                }

                                else

                                {

                                    reimAllowCols = dvAllow[i]["col_name"].ToString().Trim();

                                }

                                if (lstReim != null)

                                {

                                    // Claims are summed per head: SupportingAmt in made mode or
                                    // when ActualExemptInDec is "1", TaxDecAmt otherwise. A null
                                    // sum is reset to 0 just below.
                                    reimAllowCt = lstReim.Where(a => a.objSalaryColumn.col_code == dvAllow[i]["col_code"].ToString()).Sum(a => MadeOrDec == "M" || ActualExemptInDec == "1" ? a.SupportingAmt : a.TaxDecAmt);

                                }

                                if (reimAllowCt == null)

                                {

                                    reimAllowCt = 0;

                                }



                                // When nothing has been processed, the claim is capped at the
                                // monthly amount. For example, a claim of 9,000 against 6,000
                                // gives 6,000.
                                if (mnthProcessedPrev == 0)

                                {

                                    reimAllowCt = Conversion.Val(dtActual.Rows[i]["MonthlyAmt"]) - reimAllowCt < 0 ? Conversion.Val(dtActual.Rows[i]["MonthlyAmt"]) : reimAllowCt;

                                }

                                if (Convert.ToInt32(objTaxInfo.FinYear) >= Convert.ToInt32("1819") && (Conversion.Val(dvAllow[i]["ex_limit"]) == 19200 || Conversion.Val(dvAllow[i]["ex_limit"]) == 15000))

                                {

                                    reimAllowCt = 0;

                                }



                                dtActual.Rows[i]["MonthlyExemptAmt"] = reimAllowCt;



                            }



                        }



                    }

                    else

                    {

                        // Heads that are not reimbursements follow the same loan_part rules as the
                        // projection, but for one month. A full ex_limit or MedicalLimit applies
                        // when loan_part is neither 2 nor 6, a twelfth applies for 6, and a
                        // per-child twelfth applies for 2.
                        if (Conversion.Val(dvAllow[i]["ex_limit"]) > 0)

                        {

                            if (Conversion.Val(dvAllow[i]["loan_part"]) != 2 && Conversion.Val(dvAllow[i]["loan_part"]) != 6)

                            {

                                if (Conversion.Val(dvAllow[i]["ex_limit"]) != MedicalLimit && Conversion.Val(dvAllow[i]["ex_limit"]) != 19200)
                                {
                                    dtActual.Rows[i]["MonthlyExemptAmt"] = Conversion.Val(dvAllow[i]["ex_limit"]);
                                }
                                else
                                {
                                    if (objTaxInfo.IsHandicaped)
                                    {
                                        dtActual.Rows[i]["MonthlyExemptAmt"] = MedicalLimit * 2;
                                    }
                                    else
                                    {
                                        dtActual.Rows[i]["MonthlyExemptAmt"] = MedicalLimit;
                                    }

                                }
                                dtActual.Rows[i]["MonthlyExemptAmt"] = Conversion.Val(dtActual.Rows[i]["MonthlyExemptAmt"]);

                            }

                            else if (Conversion.Val(dvAllow[i]["loan_part"]) != 2 && Conversion.Val(dvAllow[i]["loan_part"]) == 6)

                            {

                                if (Conversion.Val(dvAllow[i]["ex_limit"]) == MedicalLimit || Conversion.Val(dvAllow[i]["ex_limit"]) == 19200)
                                {
                                    if (objTaxInfo.IsHandicaped)
                                    {
                                        dtActual.Rows[i]["MonthlyExemptAmt"] = (MedicalLimit * 2) / 12;
                                    }
                                    else
                                    {
                                        dtActual.Rows[i]["MonthlyExemptAmt"] = (MedicalLimit) / 12;
                                    }
                                }
                                else
                                {
                                    dtActual.Rows[i]["MonthlyExemptAmt"] = Conversion.Val(dtActual.Rows[i]["ex_limit"]) / 12;
                                }
                                dtActual.Rows[i]["MonthlyExemptAmt"] = Conversion.Val(dtActual.Rows[i]["MonthlyExemptAmt"]);

                                // From FinYear 0809 on, the joining and leaving months are
                                // prorated by days present. For example, 1,600 / 30 × 20 =
                                // 1,066.67.
                                if (Convert.ToInt32(objTaxInfo.FinYear) >= Convert.ToInt32("0809"))

                                {

                                    if (objTaxInfo.IsNewJoinee && objTaxInfo.MonthOfJoin == Convert.ToInt32(dvAllow[i]["PaidIn"]))

                                    {

                                        dtActual.Rows[i]["MonthlyExemptAmt"] = Conversion.Val(dtActual.Rows[i]["MonthlyExemptAmt"]) / objTaxInfo.TotDaysinFirstMonth * objTaxInfo.DaysPresentInFirstMonth;

                                    }



                                    if (objTaxInfo.IsLeaving && objTaxInfo.MonthOfLeft == Convert.ToInt32(dvAllow[i]["PaidIn"]))

                                    {

                                        dtActual.Rows[i]["MonthlyExemptAmt"] = Conversion.Val(dtActual.Rows[i]["MonthlyExemptAmt"]) / objTaxInfo.TotDaysinLastMonth * objTaxInfo.DaysPresentInLastMonth;

                                    }

                                }



                            }

                            else

                            {

                                dtActual.Rows[i]["MonthlyExemptAmt"] = Conversion.Val(dvAllow[i]["ex_limit"]) * objEmp.child / 12;

                                dtActual.Rows[i]["MonthlyExemptAmt"] = Conversion.Val(dtActual.Rows[i]["MonthlyExemptAmt"]) + Conversion.Val(dvAllow[i]["ex_limit"]) * objEmp.ChildInHostel * 2 / 12;

                                if (Convert.ToInt32(objTaxInfo.FinYear) >= Convert.ToInt32("0809"))

                                {

                                    if (objTaxInfo.IsNewJoinee && objTaxInfo.MonthOfJoin == Convert.ToInt32(dvAllow[i]["PaidIn"]))

                                    {

                                        dtActual.Rows[i]["MonthlyExemptAmt"] = Conversion.Val(dtActual.Rows[i]["MonthlyExemptAmt"]) / objTaxInfo.TotDaysinFirstMonth * objTaxInfo.DaysPresentInFirstMonth;

                                    }



                                    if (objTaxInfo.IsLeaving && objTaxInfo.MonthOfLeft == Convert.ToInt32(dvAllow[i]["PaidIn"]))

                                    {

                                        dtActual.Rows[i]["MonthlyExemptAmt"] = Conversion.Val(dtActual.Rows[i]["MonthlyExemptAmt"]) / objTaxInfo.TotDaysinLastMonth * objTaxInfo.DaysPresentInLastMonth;

                                    }

                                }

                            }

                            if (Convert.ToInt32(objTaxInfo.FinYear) >= Convert.ToInt32("1819") && (Conversion.Val(dvAllow[i]["ex_limit"]) == 19200 || Conversion.Val(dvAllow[i]["ex_limit"]) == 15000))

                            {

                                dtActual.Rows[i]["MonthlyExemptAmt"] = 0;

                            }

                        }

                        else if (Conversion.Val(dvAllow[i]["tax_percent"]) > 0 && Conversion.Val(dvAllow[i]["tax_percent"]) != 100)

                        {

                            // With only a tax_percent, the exempt part is the share that is not
                            // taxed. For example, 2,000 × (100 − 40) / 100 gives "1200.00".
                            dtActual.Rows[i]["MonthlyExemptAmt"] = string.Format("{0:0.00}", Conversion.Val(dtActual.Rows[i]["MonthlyAmt"]) * (100 - Conversion.Val(dvAllow[i]["tax_percent"])) / 100);

                        }



                    }



                    // Outside reimbursement mode, a positive exemption on heads with loan_part
                    // other than 2 or 6 is reset to the smaller of the monthly amount and
                    // ex_limit. Otherwise the exemption is capped at the monthly amount, or set to
                    // 0 when nothing was paid.
                    if (!Reimbursement)

                    {

                        if (Conversion.Val(dtActual.Rows[i]["MonthlyExemptAmt"]) > 0 && Convert.ToInt16(dvAllow[i]["loan_part"]) != 2 && Convert.ToInt16(dvAllow[i]["loan_part"]) != 6)

                        {

                            dtActual.Rows[i]["MonthlyExemptAmt"] = Conversion.Val(dtActual.Rows[i]["MonthlyAmt"]) > Conversion.Val(dtActual.Rows[i]["ex_limit"]) ? Conversion.Val(dtActual.Rows[i]["ex_limit"]) : Conversion.Val(dtActual.Rows[i]["MonthlyAmt"]);

                        }

                        else

                        {

                            if (dvAllow[i]["f_slab"].ToString() == "R" || dvAllow[i]["f_slab"].ToString() == "XR" || dvAllow[i]["f_slab"].ToString() == "F1")

                            {

                                dtActual.Rows[i]["MonthlyExemptAmt"] = Conversion.Val(dtActual.Rows[i]["MonthlyAmt"]) > Conversion.Val(dtActual.Rows[i]["ex_limit"]) ? Conversion.Val(dtActual.Rows[i]["ex_limit"]) : Conversion.Val(dtActual.Rows[i]["MonthlyAmt"]);

                            }

                            else if (Conversion.Val(dtActual.Rows[i]["MonthlyAmt"]) > 0)

                            {

                                dtActual.Rows[i]["MonthlyExemptAmt"] = Conversion.Val(dtActual.Rows[i]["MonthlyAmt"]) - Conversion.Val(dtActual.Rows[i]["MonthlyExemptAmt"]) < 0 ? Conversion.Val(dtActual.Rows[i]["MonthlyAmt"]) : Conversion.Val(dtActual.Rows[i]["MonthlyExemptAmt"]);

                            }

                            else

                            {

                                dtActual.Rows[i]["MonthlyExemptAmt"] = 0;

                            }



                            if (Convert.ToInt32(objTaxInfo.FinYear) >= Convert.ToInt32("1819") && (Conversion.Val(dvAllow[i]["ex_limit"]) == 19200 || Conversion.Val(dvAllow[i]["ex_limit"]) == 15000))

                            {

                                dtActual.Rows[i]["MonthlyExemptAmt"] = 0;

                            }



                        }

                    }





                    // SalaryMonthsBasic adds up actual monthly basic, DA and attached heads over
                    // all paid months, as the actual part of the HRA base.
                    if (dvAllow[i]["col_code"].ToString().ToLower() == "new_basic" || DACode == dvAllow[i]["col_code"].ToString() || AttachToHRA.Contains(@"," + dvAllow[i]["col_code"].ToString() + @","))

                    {

                        SalaryMonthsBasic = SalaryMonthsBasic + Conversion.Val(dtActual.Rows[i]["MonthlyAmt"]);

                    }



                    // Heads with loan_part 10 that were not already counted as basic, DA or
                    // attached are added too. This covers heads never listed in AttachToHRA
                    // because the projection loop skipped them.
                    if (Conversion.Val(dvAllow[i]["loan_part"]) == 10 && (dvAllow[i]["col_code"].ToString() != "new_basic" && dvAllow[i]["col_code"].ToString() != DACode && !AttachToHRA.Contains(@"," + dvAllow[i]["col_code"].ToString() + @",")))

                    {

                        SalaryMonthsBasic = SalaryMonthsBasic + Conversion.Val(dtActual.Rows[i]["MonthlyAmt"]);

                    }



                    // HRA is matched against the lowercased column code, and only months that paid
                    // HRA are used.
                    if (dvAllow[i]["col_code"].ToString().ToLower() == HRACode && Conversion.Val(dtActual.Rows[i]["MonthlyAmt"]) > 0)

                    {

                        if (AttachToHRA.Length > 0)

                        {

                            // Basic is worked out for this month only: the HRA amount and DA are
                            // added once, and then each attached head is added.
                            string[] attachs = AttachToHRA.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

                            Basic = Conversion.Val(dtActual.Rows[i]["MonthlyAmt"]) + Conversion.Val(dvAllow[i][@"s" + DACode]);

                            for (int k = 0; k < attachs.Length; k++)

                            {

                                Basic = Basic + Conversion.Val(dvAllow[i][@"s" + attachs[k]]);

                            }

                        }

                        else

                        {

                            Basic = Conversion.Val(dtActual.Rows[i]["MonthlyAmt"]) + Conversion.Val(dvAllow[i][@"s" + DACode]);

                        }

                        if (LstExpSaved != null)
                        {
                            // Rent rows are matched to the paid month by calendar month number
                            // only, then grouped by stayingin. Each group with rent adds its
                            // CalculateHRA result to that month's exemption.
                            var rowActual = LstExpSaved.Where(a => a.type == "P" && a.type_of_payment == "R" && a.dt.Month == CommonFunctions.GetMnthFromMnthYear(Convert.ToInt32(dvAllow[i]["paidin"]))).
                                GroupBy(a => a.stayingin).Select(b => new { RentPaid = b.Sum(a => a.InvAmt), Stay = b.Key });
                            if (rowActual != null)
                            {
                                foreach (var rs in rowActual)
                                {
                                    if (rs.RentPaid > 0)
                                    {
                                        dtActual.Rows[i]["MonthlyExemptAmt"] = Conversion.Val(dtActual.Rows[i]["MonthlyExemptAmt"]) + CalculateHRA(Basic, Conversion.Val(dvAllow[i][@"s" + HRACode]), rs.RentPaid, rs.Stay);
                                    }
                                }
                            }
                        }
                        // Basic2 adds up monthly bases and BasicForALV adds up either monthly
                        // exemptions (mode 2) or monthly HRA. Basic1 keeps only the last HRA
                        // month's base.
                        Basic2 = Basic2 + Basic;

                        if (HRAExempt == 2)

                        {

                            BasicForALV = BasicForALV + Conversion.Val(dtActual.Rows[i]["MonthlyExemptAmt"]);

                        }

                        else

                        {

                            BasicForALV = BasicForALV + Conversion.Val(dvAllow[i][@"s" + HRACode]);

                        }



                        Basic1 = Basic;

                    }

                    // SalaryMonths adds up every head paid in the latest processed month and is
                    // returned rounded as LastPaid.
                    if (mnthProcessed > 0)

                    {

                        if (mnthProcessed == Convert.ToInt32(dvAllow[i]["paidin"]))

                        {

                            SalaryMonths = SalaryMonths + Conversion.Val(dvAllow[i][col_code]);

                        }

                    }

                }





                dsTaxProjection.Tables.Add(dtActual);

                //Calc Exemptions

                double? actexemptHRA = null;

                double projBasicDApart = 0;

                double projBasicDARec = 0;

                string mnths = "";

                double exemptionHRA = 0;

                List<Expenses> actExpList = null;

                List<Expenses> projHRAEx = null;

                // The HRA exemption is projected only when projecting with months left. Otherwise
                // ActulaHRAExemption works from actual months, including previous-job figures.
                if (isProject && objTaxInfo.SalaryMonth != 0)
                {

                    if (HRAExempt == 1 || HRAExempt == 2)
                    {

                        if (HRAExempt == 1)
                        {

                            if (LstExpSaved != null)
                            {

                                // HRAExempt 1 uses all rent rows. Each distinct future rent month
                                // adds the processed-month totals (Project) or one month of
                                // structure rent and base. The actual bases are then added, and a
                                // single CalculateHRA runs over the combined totals and total
                                // rent.
                                var rowActual = LstExpSaved.Where(a => a.type == "P" && a.type_of_payment == "R");

                                projHRAEx = rowActual != null ? rowActual.ToList() : null;

                                if (projHRAEx != null)
                                {
                                    var rowActual2 = projHRAEx.Where(a => a.dt >= objTaxInfo.LastProcessedDate);
                                    var rowActual1 = rowActual2 != null ? rowActual2.Select(b => CommonFunctions.MonthYear(b.dt)).Distinct().ToList() : null;
                                    if (rowActual1 != null && rowActual1.Count > 0)
                                    {
                                        foreach (int item in rowActual1)
                                        {
                                            if (Project)
                                            {
                                                projBasicDARec = projBasicDARec + BasicForALV;
                                                projBasicDApart = projBasicDApart + Basic2;
                                            }
                                            else
                                            {
                                                projBasicDARec = projBasicDARec + projRent;
                                                projBasicDApart = projBasicDApart + projBasicDA;
                                            }
                                        }

                                        // mnths becomes "M" only when every relevant rent row has
                                        // stayingin "M"; otherwise it stays empty.
                                        if (projHRAEx.Where(a => a.dt >= objTaxInfo.LastProcessedDate).All(a => a.stayingin == "M"))
                                        {
                                            mnths = "M";
                                        }

                                    }
                                    else
                                    {
                                        if (projHRAEx.All(a => a.stayingin == "M"))
                                        {
                                            mnths = "M";
                                        }
                                    }
                                    actexemptHRA = projHRAEx.Sum(a => a.InvAmt);
                                }
                            }
                            projBasicDApart = projBasicDApart + SalaryMonthsBasic;
                            projBasicDARec = projBasicDARec + BasicForALV;
                            exemptionHRA = CalculateHRA(projBasicDApart, projBasicDARec, actexemptHRA == null ? 0 : Convert.ToDouble(actexemptHRA), mnths);

                        }

                        else
                        {

                            if (LstExpSaved != null)
                            {

                                // HRAExempt 2 calls CalculateHRA once per future rent row with one
                                // month's base and that row's amount, and sums the results.
                                // ActulaHRAExemption then adds the exemption for months already
                                // processed.
                                actExpList = LstExpSaved.Where(a => a.dt >= objTaxInfo.LastProcessedDate
                                                    && a.type == "P" && a.type_of_payment == "R").ToList();
                                if (actExpList.Count > 0)
                                {
                                    foreach (Expenses drRow in actExpList)
                                    {
                                        mnths = drRow.stayingin;
                                        actexemptHRA = (MadeOrDec == "D" ? drRow.decamt : drRow.amt);
                                        if (Project)
                                        {
                                            projBasicDApart = Basic1;
                                        }
                                        else
                                        {
                                            // SalaryMonth is non-zero inside this block, so the
                                            // division gives the average monthly base over the
                                            // projected months.
                                            projBasicDApart = projBasicDAAmt / objTaxInfo.SalaryMonth;
                                        }

                                        if (Project)

                                        {
                                            projBasicDARec = BasicForALV;
                                        }
                                        else
                                        {
                                            projBasicDARec = projRent;
                                        }


                                        exemptionHRA = exemptionHRA + CalculateHRA(projBasicDApart, projBasicDARec, Convert.ToDouble(actexemptHRA), mnths);

                                    }
                                }

                                exemptionHRA = exemptionHRA + ActulaHRAExemption(HRAExempt, dvAllow.Table, LstExpSaved, HRACode, DACode, null);
                            }
                        }
                    }
                    else
                    {
                        if (LstExpSaved != null)
                        {
                            // Any other HRAExempt value does one whole-year calculation. Rent from
                            // all rows is summed, and the base adds previous-job basic and DA to
                            // projected and actual bases. stayingin is taken from the last rent
                            // row.
                            actExpList = LstExpSaved.Where(a => a.type == "P" && a.type_of_payment == "R").ToList();
                            actexemptHRA = 0;
                            foreach (Expenses drRow in actExpList)
                            {
                                mnths = drRow.stayingin;
                                actexemptHRA = actexemptHRA + (MadeOrDec == "D" ? drRow.decamt : drRow.amt);
                            }
                        }

                        projBasicDARec = objPrevJob.TotalHra + projRentAmt + BasicForALV;
                        projBasicDApart = objPrevJob.TotalBasic + objPrevJob.TotalDA + projBasicDAAmt + SalaryMonthsBasic;
                        exemptionHRA = exemptionHRA + CalculateHRA(projBasicDApart, projBasicDARec, actexemptHRA == null ? 0 : Convert.ToDouble(actexemptHRA), mnths);

                    }



                    // The HRA exemption is rounded to whole units. The merge step below puts it on
                    // the HRA head.
                    objTaxProjection.HRAExemption = CommonFunctions.RoundOff(exemptionHRA, 0);

                }

                else
                {
                    objTaxProjection.HRAExemption = CommonFunctions.RoundOff(ActulaHRAExemption(HRAExempt, dvAllow.Table, LstExpSaved, HRACode, DACode, objTaxProjection.objPreviousJobSalary), 0);
                }


                // Calculating Perks

                double DaysProj = 0;

                double CarPerk = 0;

                double lux1 = 0;

                double lux2 = 0;

                double lux3 = 0;

                double lux1_1= 0;

                double lux2_2 = 0;

                double nvperc1 = 0;

                double nvperc23 = 0;

                double LuxPerc = 0;

                if (LstExpSaved != null)

                {

                    actExpList = LstExpSaved.Where(a => a.type == "1" && a.type_of_payment == "V").ToList();

                    if (actExpList.Count > 0)

                    {

                        foreach (Expenses drRow in actExpList)

                        {

                            // Each type-1 vehicle row gets a fixed amount chosen by Vehiexpby and
                            // hp. Other combinations keep the value set for the previous row, or 0
                            // for the first row. CalculateVehicle1Perk adds the amount for each
                            // row.
                            if (drRow.Vehiexpby == "R" && drRow.hp == "L")

                            {

                                lux1_1 = 21600;

                            }

                            else if (drRow.Vehiexpby == "R" && drRow.hp == "G")

                            {

                                lux1_1 = 28800;

                            }

                            else if (drRow.Vehiexpby == "E" && drRow.hp == "L")

                            {

                                lux1_1 = 7200;

                            }

                            else if (drRow.Vehiexpby == "E" && drRow.hp == "G")

                            {

                                lux1_1 = 10800;

                            }

                            lux2_2 = 10800;

                            lux1 = lux1 + CalculateVehicle1Perk(drRow.InvAmt, drRow.providedfor, drRow.driver == "1" ? true : false, lux1_1, lux2_2);

                        }

                    }

                    // Type-2 and type-3 vehicle perks take a percentage from CalculatePerk and a
                    // fixed 0.10 rate for each row's value.
                    LuxPerc = CalculatePerk(LstExpSaved, "E", "2");

                    actExpList = LstExpSaved.Where(a => a.type == "2" && a.type_of_payment == "V").ToList();

                    nvperc1 = 0.10;

                    if (actExpList.Count > 0)

                    {

                        foreach (Expenses drRow in actExpList)

                        {

                            lux2 = lux2 + CalculateVehicle2Perk(drRow.InvAmt, drRow.VehicleValue, nvperc1, LuxPerc);

                        }

                    }



                    LuxPerc = CalculatePerk(LstExpSaved, "E", "3");

                    actExpList = LstExpSaved.Where(a => a.type == "3" && a.type_of_payment == "V").ToList();

                    nvperc23 = 0.10;

                    if (actExpList.Count > 0)

                    {

                        foreach (Expenses drRow in actExpList)

                        {

                            lux3 = lux3 + CalculateVehicle3Perk(drRow.InvAmt, drRow.VehicleValue, nvperc23, LuxPerc);

                        }

                    }

                }



                CarPerk = lux1 + lux2 + lux3;

                // The vehicle perk is kept to two decimals when projecting and rounded to whole
                // units otherwise. The accommodation perk follows the same rule.
                if (isProject)

                {

                    objTaxProjection.VehiclePerk = CommonFunctions.RoundOff(CarPerk, 2);

                }

                else

                {

                    objTaxProjection.VehiclePerk = CommonFunctions.RoundOff(CarPerk, 0);

                }

                // Each of these figures is CalculatePerk over the saved expenses with a fixed pair
                // of codes. Exemption alone adds to its existing value instead of replacing it.
                objTaxProjection.CarExpenseByEmployee = CalculatePerk(LstExpSaved, "M", "R");

                objTaxProjection.CarExpenseByEmployer = CalculatePerk(LstExpSaved, "M", "P");

                objTaxProjection.SmallCar = CalculatePerk(LstExpSaved, "E", "S");

                objTaxProjection.BigCar = CalculatePerk(LstExpSaved, "E", "B");

                objTaxProjection.OtherVehicle = CalculatePerk(LstExpSaved, "E", "O");

                objTaxProjection.ConcessionalTravelExpense = CalculatePerk(LstExpSaved, "T", "E");

                objTaxProjection.SweeperExpense = CalculatePerk(LstExpSaved, "S", "E");

                objTaxProjection.GasExpense = CalculatePerk(LstExpSaved, "G", "E");

                objTaxProjection.TaxableLTA = CalculatePerk(LstExpSaved, "T", "L");

                objTaxProjection.TaxableMedical = CalculatePerk(LstExpSaved, "T", "M");

                objTaxProjection.TourTravelExpense = CalculatePerk(LstExpSaved, "T", "H");

                objTaxProjection.TaxableFreeMeal = CalculatePerk(LstExpSaved, "E", "M");

                objTaxProjection.CerimonialExpense = CalculatePerk(LstExpSaved, "E", "C");

                objTaxProjection.CreditCardExpense = CalculatePerk(LstExpSaved, "E", "F");

                objTaxProjection.ClubExpense = CalculatePerk(LstExpSaved, "T", "C");

                objTaxProjection.GiftExpense = CalculatePerk(LstExpSaved, "E", "G");

                objTaxProjection.MovableAssets = CalculatePerk(LstExpSaved, "U", "A");

                objTaxProjection.TransferAssets = CalculatePerk(LstExpSaved, "U", "B");

                objTaxProjection.StockOptions = CalculatePerk(LstExpSaved, "U", "C");

                objTaxProjection.OtherBenifits = CalculatePerk(LstExpSaved, "U", "D");

                objTaxProjection.PaidInLieu = CalculatePerk(LstExpSaved, "U", "E");

                objTaxProjection.Exemption = objTaxProjection.Exemption + CalculatePerk(LstExpSaved, "U", "F");

                objTaxProjection.OtherInvestment = CalculatePerk(LstExpSaved, "U", "G");



                // Exactly one of 80TTB (senior) and 80TTA (others) is set. Each is capped by its
                // limit, and the _Invest field keeps the uncapped amount. For example, 60,000
                // against a 50,000 limit gives 50,000 and 60,000.
                if (objTaxProjection.objTaxInfo.IsSeniorCitizen)

                {

                    DaysProj = CalculatePerk(LstExpSaved, "D", "W");

                    objTaxProjection.OtherInvestment = objTaxProjection.OtherInvestment + DaysProj;

                    objTaxProjection.sec80TTB = Math.Min(ObjTaxLimits.m80TTB, DaysProj);

                    objTaxProjection.sec80TTB_Invest = DaysProj;



                }

                else
                {

                    DaysProj = CalculatePerk(LstExpSaved, "D", "V");

                    objTaxProjection.OtherInvestment = objTaxProjection.OtherInvestment + DaysProj;

                    objTaxProjection.sec80TTA = Math.Min(ObjTaxLimits.m80TTA, DaysProj);

                    objTaxProjection.sec80TTA_Invest = DaysProj;

                }

                DaysProj = CalculatePerk(LstExpSaved, "D", "A");

                objTaxProjection.sec80EEA = Math.Min(ObjTaxLimits.m80EEA, DaysProj);

                objTaxProjection.sec80EEA_Invest = DaysProj;



                DaysProj = CalculatePerk(LstExpSaved, "D", "B");

                objTaxProjection.sec80EEB = Math.Min(ObjTaxLimits.m80EEB, DaysProj);

                objTaxProjection.sec80EEB_Invest = DaysProj;



                DaysProj = CalculatePerk(LstExpSaved, "D", "P");

                objTaxProjection.sec80GGC = DaysProj;

                objTaxProjection.sec80GGC_Invest = DaysProj;



                objTaxProjection.PTbyEmployer = objTaxProjection.PTbyEmployer + CalculatePerk(LstExpSaved, "P", "P");



                DaysProj = CalculatePerk(LstExpSaved, "D", "H");

                if (objTaxInfo.AddSeriousDisability)

                {

                    // Serious disability raises the 80DD cap by 50,000 over the configured limit.
                    objTaxProjection.sec80DD = Math.Min(ObjTaxLimits.m80DD + 50000, DaysProj);

                }

                else

                {

                    objTaxProjection.sec80DD = Math.Min(ObjTaxLimits.m80DD, DaysProj);

                }

                objTaxProjection.sec80DD_Invest = DaysProj;



                DaysProj = 0;

                DaysProj = CalculatePerk(LstExpSaved, "D", "M");

                if (Convert.ToInt32(objTaxInfo.FinYear) >= Convert.ToInt32("1516"))

                {

                    // From FinYear 1516 on, a senior employee or parent, or a super-senior
                    // employee or parent, raises the 80DDB cap by 60,000. Other cases, and earlier
                    // years, use the plain limit.
                    if ((objTaxInfo.IsSeniorCitizen || objTaxInfo.ParentSrCitizen_ExtraDed) && objTaxInfo.IsSuperSeniorCitizen == false)

                    {

                        objTaxProjection.sec80DDB = Math.Min(ObjTaxLimits.m80DDB + 60000, DaysProj);

                    }

                    else if (objTaxInfo.IsSuperSeniorCitizen || objTaxInfo.ParentSuperSrCitizen_ExtraDed)

                    {

                        objTaxProjection.sec80DDB = Math.Min(ObjTaxLimits.m80DDB + 60000, DaysProj);

                    }

                    else

                    {

                        objTaxProjection.sec80DDB = Math.Min(ObjTaxLimits.m80DDB, DaysProj);

                    }

                }

                else

                {

                    objTaxProjection.sec80DDB = Math.Min(ObjTaxLimits.m80DDB, DaysProj);

                }

                objTaxProjection.sec80DDB_Invest = DaysProj;



                DaysProj = 0;

                if (Convert.ToInt32(objTaxInfo.FinYear) >= Convert.ToInt32("1516") && objTaxInfo.IsSuperSeniorCitizen)

                {

                    objTaxProjection.MedicalSSR = 0;

                }

                else

                {

                    objTaxProjection.MedicalSSR = 0;

                }

                DaysProj = CalculatePerk(LstExpSaved, "D", "E");

                objTaxProjection.sec80E = Math.Min(ObjTaxLimits.m80E, DaysProj);

                objTaxProjection.sec80E_Invest = DaysProj;



                DaysProj = CalculatePerk(LstExpSaved, "D", "U");

                // The 80U cap rises by 50,000 for a handicapped employee.
                objTaxProjection.sec80U = Math.Min(ObjTaxLimits.m80U + (objTaxInfo.IsHandicaped ? 50000 : 0), DaysProj);

                objTaxProjection.sec80U_Invest = DaysProj;



                DaysProj = CalculatePerk(LstExpSaved, "D", "G");

                // 80G is taken uncapped here. When projecting, CalculateDeduction80G replaces it
                // further down.
                objTaxProjection.sec80G = DaysProj;

                objTaxProjection.sec80G_Invest = DaysProj;



                DaysProj = CalculatePerk(LstExpSaved, "D", "R");

                objTaxProjection.sec80GG = Math.Min(ObjTaxLimits.m80GG, DaysProj);

                objTaxProjection.sec80GG_Invest = DaysProj;



                objTaxProjection.sec80CCF = 0;



                DaysProj = CalculatePerk(LstExpSaved, "D", "Q");

                objTaxProjection.sec80CCG = Math.Min(ObjTaxLimits.m80CCG, DaysProj);

                objTaxProjection.sec80CCG_Invest = DaysProj;



                DaysProj = CalculatePerk(LstExpSaved, "D", "L");

                objTaxProjection.sec80EE = Math.Min(ObjTaxLimits.m80EE, DaysProj);

                objTaxProjection.sec80EE_Invest = DaysProj;



                DaysProj = CalculatePerk(LstExpSaved, "D", "C");

                objTaxProjection.sec80CCC = Math.Min(ObjTaxLimits.m80CCC, DaysProj);

                objTaxProjection.sec80CCC_Invest = DaysProj;



                objTaxProjection.StandardDeduction = ObjTaxLimits.StandardDed;





                //List calc

                double Gratuity = 0;

                double Retrencehment = 0;

                double ProfTaxActual = 0;

                double ProjBasPF = 0;

                double Remi = 0;

                double Retiral = 0;

                double TransERContri = 0;

                double TransBasPF = 0;

                double ProjResProf = 0;

                int ProcessedMonth = 0;

                double NPSPFProj = 0;

                double PFProj = 0;

                double NPSPFActual = 0;

                double PFActual = 0;

                double ContriEmpPFMaster = 0;

                string ActBasis = string.Empty;

                double ActualTDS = 0;



                DataTable dtProf = null;

                // Actual deductions over the period. loan_part 7 rows add to Gratuity and
                // loan_part 8 rows to Retrencehment. PT and TDS rows are summed, and ActBasis
                // comes from the last PT row seen.
                dtProf = objTaxProjDB.DeductionList(emp_code, FromPeriod, ToPeriod, true, false);

                dvAccd = null;

                dvAccd = dtProf.DefaultView;

                DataTable dtActual1 = CreateResultTable("ActualDeduction");

                for (int i = 0; i < dvAccd.Count; i++)

                {

                    string col_code = "s" + dvAccd.Table.Rows[i]["col_code"];

                    dtActual1.Rows.Add(dtActual1.NewRow());

                    dtActual1.Rows[i]["ColCode"] = dvAccd[i]["col_code"];

                    dtActual1.Rows[i]["ColName"] = dvAccd[i]["col_Name"];

                    dtActual1.Rows[i]["ActualAmt"] = dvAccd[i][col_code];

                    dtActual1.Rows[i]["ex_limit"] = dvAccd[i]["ex_limit"];

                    dtActual1.Rows[i]["taxable"] = dvAccd[i]["taxable"];

                    dtActual1.Rows[i]["loan_part"] = dvAccd[i]["loan_part"];

                    if (Convert.ToInt16(dvAccd[i]["loan_part"]) == 7)

                    {

                        Gratuity = Gratuity + Conversion.Val(dtActual1.Rows[i]["ActualAmt"]);

                    }

                    else if (Convert.ToInt16(dvAccd[i]["loan_part"]) == 8)

                    {

                        Retrencehment = Retrencehment + Conversion.Val(dtActual1.Rows[i]["ActualAmt"]);

                    }



                    if (dvAccd[i]["col_code"].ToString().ToLower() == PTCode)

                    {

                        ProfTaxActual = ProfTaxActual + Conversion.Val(dtActual1.Rows[i]["ActualAmt"]);

                        ActBasis = Convert.ToString(dvAccd[i]["ActualBasis"]);

                    }

                    else if (dvAccd[i]["col_code"].ToString().ToLower() == TDSCode)

                    {

                        ActualTDS = ActualTDS + Conversion.Val(dtActual1.Rows[i]["ActualAmt"]);

                    }

                }

                // The actual deduction table joins the DataSet only when it has rows.
                if (dtActual1.Rows.Count > 0)

                {

                    dsTaxProjection.Tables.Add(dtActual1);

                }



                // Professional tax paid by the employer, from the expenses, counts as actual PT.
                ProfTaxActual = ProfTaxActual + objTaxProjection.PTbyEmployer;



                if (isProject)

                {

                    PoliciesDB objPoliciesDB = new PoliciesDB(mCompanyCode);

                    // In declared mode, the projected policy premiums for gratuity and
                    // retrenchment are added to the actual amounts.
                    if (MadeOrDec == "D")

                    {

                        Gratuity = Gratuity + objPoliciesDB.GetProjPremiumAmount(objEmp.GradeId, emp_code, DraroTro.BO.Salary.SalaryColumn.AttachAs.Grauity, mnthProcessed, FromPeriod, ToPeriod);

                        Retrencehment = Retrencehment + objPoliciesDB.GetProjPremiumAmount(objEmp.GradeId, emp_code, DraroTro.BO.Salary.SalaryColumn.AttachAs.RetrenchmentComp, mnthProcessed, FromPeriod, ToPeriod);

                    }



                    // PT is projected from slabs unless ActBasis is "Y". CalculateSlabValue also
                    // fills TransBasPF, Remi, ProcessedMonth and Retiral through ref. Only
                    // lab_flag 1 keeps a projection; any other non-null lab_flag sets it to 0.
                    if (ActBasis != "Y")

                    {

                        SlabMastDB objSlab = new SlabMastDB(mCompanyCode);



                        ProjBasPF = objSlab.CalculateSlabValue(objEmp, ToPeriod, false, mnthProcessed, ref TransBasPF, ref Remi, ref ProcessedMonth, ref Retiral, PTCode);



                        if (objEmp.lab_flag != null)

                        {

                            if (Convert.ToByte(objEmp.lab_flag) == 1)

                            {

                                // With latest-month figures and a partial year, the monthly PT is
                                // that month's PT amount minus TransBasPF. Otherwise the slab is
                                // worked out again and used only when it is positive.
                                if (objTaxInfo.SalaryMonth != 12 && Project)

                                {

                                    dtProf = null;

                                    dtProf = objTaxProjDB.DeductionList(emp_code, mnthProcessed, mnthProcessed, true, isProject);

                                    dvAccd = null;

                                    dvAccd = dtProf.DefaultView;

                                    for (int i = 0; i < dvAccd.Count; i++)

                                    {

                                        string col_code = "s" + dvAccd.Table.Rows[i]["col_code"];

                                        if (dvAccd[i]["col_code"].ToString().ToLower() == PTCode)

                                        {

                                            ProjBasPF = Conversion.Val(dvAccd[i][col_code]) - TransBasPF;

                                        }

                                    }

                                }

                                else

                                {

                                    ProjResProf = objSlab.CalculateSlabValue(objEmp, ToPeriod, false, mnthProcessed, ref TransBasPF, ref Remi, ref ProcessedMonth, ref Retiral, PTCode);



                                    if (ProjResProf > 0)

                                    {

                                        ProjBasPF = ProjResProf;

                                    }



                                }

                                TransERContri = ProjBasPF;



                                if (objTaxInfo.SalaryMonth > 0)

                                {

                                    // Remi comes from CalculateFebAmount. The equality holds only
                                    // when Remi is 0, so a non-zero Remi is added to the monthly
                                    // PT × months. For example, 200 × 5 + 300 = 1,300.
                                    Remi = objSlab.CalculateFebAmount(emp_code, objTaxInfo.IsWoman, mnthProcessed, objTaxInfo.SalaryMonth, TransERContri, ProcessedMonth, PTCode);



                                    if (ProjBasPF == ProjBasPF + Remi)

                                    {

                                        ProjBasPF = ProjBasPF * objTaxInfo.SalaryMonth - Remi;

                                    }

                                    else

                                    {

                                        ProjBasPF = ProjBasPF * objTaxInfo.SalaryMonth + Remi;

                                    }

                                }

                                else

                                {

                                    ProjBasPF = ProjBasPF * objTaxInfo.SalaryMonth;

                                }

                                // Retiral from the slab calculation is added to the projected PT.
                                ProjBasPF = ProjBasPF + Retiral;

                            }

                            else

                            {

                                ProjBasPF = 0;

                            }

                        }



                    }

                }



                // A positive gratuity is kept as an expense row with narration "LIC PREMIUM PAID
                // **", type M and payment I. An existing row is updated, or a new one is dated at
                // the end of mnthProcessed. The row is saved on every run, so the stored row
                // follows the latest total.
                if (Gratuity > 0)

                {

                    Expenses objExpGrat = null;

                    if (LstExpSaved == null)

                    {

                        LstExpSaved = new List<Expenses>();

                    }

                    else

                    {

                        objExpGrat = LstExpSaved.Where(a => a.type == "M" && a.type_of_payment == "I" && a.nar == "LIC PREMIUM PAID **").FirstOrDefault();

                    }

                    if (objExpGrat != null)

                    {

                        // On update, InvAmt is refreshed as in the new-entry path below and the
                        // mediclaim update.
                        objExpGrat.amt = objExpGrat.decamt = Gratuity;

                        // InvAmt uses decamt in declared mode, amt in made mode, and WebDecAmt for
                        // any other MadeOrDec.
                        objExpGrat.InvAmt = MadeOrDec == "D" ? objExpGrat.decamt : MadeOrDec == "M" ? objExpGrat.amt : objExpGrat.WebDecAmt;

                    }

                    else

                    {

                        objExpGrat = new Expenses();

                        objExpGrat.emp_code = emp_code;

                        objExpGrat.nar = "LIC PREMIUM PAID **";

                        objExpGrat.type = "M";

                        objExpGrat.type_of_payment = "I";

                        objExpGrat.amt = Gratuity;

                        objExpGrat.decamt = Gratuity;

                        objExpGrat.dt = CommonFunctions.GetLastDateOfMonth(mnthProcessed);

                        objExpGrat.InvAmt = MadeOrDec == "D" ? objExpGrat.decamt : MadeOrDec == "M" ? objExpGrat.amt : objExpGrat.WebDecAmt;

                        LstExpSaved.Add(objExpGrat);

                    }

                    objExpensesDB.Save(objExpGrat);

                }



                // PTTotal adds the previous-job ProfTax, which the PrevJob setting never zeroes.
                objTaxProjection.PTActual = ProfTaxActual;

                objTaxProjection.PTProjected = ProjBasPF;

                objTaxProjection.PTTotal = ProfTaxActual + ProjBasPF + objTaxProjection.objPreviousJobSalary.ProfTax;

                // PF is read only when pf_flag is set. Only the configured codes join the
                // component list. Any of them matches a row, and every code other than NPS-PF and
                // employer NPS lands in PF.
                if (objEmp.pf_flag != null)

                {

                    List<string> SComponent = new List<string>();

                    if (!string.IsNullOrEmpty(PFCode))

                    {

                        SComponent.Add(PFCode);

                    }

                    if (!string.IsNullOrEmpty(NPSPFCode))

                    {

                        SComponent.Add(NPSPFCode);

                    }

                    if (!string.IsNullOrEmpty(TPFCode))

                    {

                        SComponent.Add(TPFCode);

                    }

                    if (!string.IsNullOrEmpty(TVPFode))

                    {

                        SComponent.Add(TVPFode);

                    }

                    if (!string.IsNullOrEmpty(VPFcode))

                    {

                        SComponent.Add(VPFcode);

                    }

                    if (!string.IsNullOrEmpty(NPSPFContri80CCDcode))

                    {

                        SComponent.Add(NPSPFContri80CCDcode);

                    }



                    if (Convert.ToByte(objEmp.pf_flag) == 1)

                    {



                        if (isProject)
                        {

                            if (objTaxInfo.SalaryMonth != 12 && Project)
                            {

                                dtProf = null;

                                // With latest-month figures, each component is prorated by days
                                // and scaled by the months. Math.Max keeps a zero sDays from
                                // dividing by zero. For example, 1,800 × 26 / 30 × 4 = 6,240.
                                dtProf = objTaxProjDB.GetStatutoryList(SComponent, emp_code, mnthProcessed, mnthProcessed, false, false);

                                dvAccd = null;

                                dvAccd = dtProf.DefaultView;

                                for (int i = 0; i < dvAccd.Count; i++)

                                {

                                    string col_code = "s" + dvAccd.Table.Rows[i]["col_code"];

                                    if (dvAccd.Table.Rows[i]["col_code"].ToString() == NPSPFCode)

                                    {

                                        NPSPFProj = NPSPFProj + (Conversion.Val(dvAccd[i][col_code]) * (Conversion.Val(dvAccd[i]["stot_days"]) / Math.Max(1, Conversion.Val(dvAccd[i]["sDays"]))) * objTaxInfo.SalaryMonth);
                                    }

                                    else if (dvAccd.Table.Rows[i]["col_code"].ToString() == NPSPFContri80CCDcode)

                                    {

                                        ContriEmpPFMaster = ContriEmpPFMaster + (Conversion.Val(dvAccd[i][col_code]) * (Conversion.Val(dvAccd[i]["stot_days"]) / Math.Max(1, Conversion.Val(dvAccd[i]["sDays"]))) * objTaxInfo.SalaryMonth);
                                    }

                                    else

                                    {

                                        PFProj = PFProj + (Conversion.Val(dvAccd[i][col_code]) * (Conversion.Val(dvAccd[i]["stot_days"]) / Math.Max(1, Conversion.Val(dvAccd[i]["sDays"]))) * objTaxInfo.SalaryMonth);
                                    }

                                }

                            }

                            else
                            {

                                dtProf = null;

                                // Structure path: each component's monthly amount × months, split
                                // into NPS-PF, employer contribution and PF.
                                dtProf = objTaxProjDB.ColumnsAsPerStructure(SComponent, emp_code);

                                dvAccd = null;

                                dvAccd = dtProf.DefaultView;

                                for (int i = 0; i < dvAccd.Count; i++)
                                {

                                    string col_code = "s" + dvAccd.Table.Rows[i]["col_code"].ToString();

                                    if (dvAccd.Table.Rows[i]["col_code"].ToString() == PFCode || dvAccd.Table.Rows[i]["col_code"].ToString() == NPSPFCode || dvAccd.Table.Rows[i]["col_code"].ToString() == TPFCode || dvAccd.Table.Rows[i]["col_code"].ToString() == TVPFode || dvAccd.Table.Rows[i]["col_code"].ToString() == VPFcode || dvAccd.Table.Rows[i]["col_code"].ToString() == NPSPFContri80CCDcode)

                                    {

                                        if (dvAccd.Table.Rows[i]["col_code"].ToString() == NPSPFCode)
                                        {
                                            NPSPFProj = NPSPFProj + (Conversion.Val(dvAccd[i][col_code]) * objTaxInfo.SalaryMonth);
                                        }

                                        else if (dvAccd.Table.Rows[i]["col_code"].ToString() == NPSPFContri80CCDcode)

                                        {

                                            ContriEmpPFMaster = ContriEmpPFMaster + (Conversion.Val(dvAccd[i][col_code]) * objTaxInfo.SalaryMonth);
                                        }

                                        else

                                        {

                                            PFProj = PFProj + (Conversion.Val(dvAccd[i][col_code]) * objTaxInfo.SalaryMonth);
                                        }

                                    }

                                }

                            }

                        }

                    }

                    dtProf = null;

                    // Actual statutory amounts for the whole period, whether or not projection
                    // ran. The employer contribution adds to the same ContriEmpPFMaster as the
                    // projected one.
                    dtProf = objTaxProjDB.GetStatutoryList(SComponent, emp_code, FromPeriod, ToPeriod, true, true);

                    dvAccd = null;

                    dvAccd = dtProf.DefaultView;

                    for (int i = 0; i < dvAccd.Count; i++)

                    {

                        string col_code = "s" + dvAccd.Table.Rows[i]["col_code"].ToString();

                        if (dvAccd.Table.Rows[i]["col_code"].ToString() == NPSPFCode)

                        {

                            NPSPFActual = NPSPFActual + Conversion.Val(dvAccd[i][col_code]);
                        }

                        else if (dvAccd.Table.Rows[i]["col_code"].ToString() == NPSPFContri80CCDcode)

                        {

                            ContriEmpPFMaster = ContriEmpPFMaster + Conversion.Val(dvAccd[i][col_code]);
                        }

                        else

                        {

                            PFActual = PFActual + Conversion.Val(dvAccd[i][col_code]);
                        }

                    }

                }



                objTaxProjection.PFProjected = PFProj;

                objTaxProjection.PFActual = PFActual;

                // PFTotal includes previous-job PF. The NPS-PF total has no previous-job part.
                objTaxProjection.PFTotal = objTaxProjection.PFProjected + objTaxProjection.PFActual + objTaxProjection.objPreviousJobSalary.TotalPF;

                objTaxProjection.NPSPFActual = NPSPFActual;

                objTaxProjection.NPSPFProjected = NPSPFProj;

                objTaxProjection.NPSPFTotal = objTaxProjection.NPSPFActual + objTaxProjection.NPSPFProjected;



                // Investment starts collecting the 80C-type amounts. Housing loan, NPS-PF and
                // 80CCC are added and taken back out further down.
                objTaxProjection.Investment = objTaxProjection.Investment + objTaxProjection.PFTotal;

                objTaxProjection.Investment = objTaxProjection.Investment + CalculatePerk(LstExpSaved, "I", "M");

                // Retrenchment is kept as a "MEDICLAIM PAID **" row of type D and payment D, found
                // or created and saved like the gratuity row. It is in place before Calculate80D
                // reads the list.
                if (Retrencehment > 0)

                {

                    Expenses objExpGrat = null;

                    if (LstExpSaved == null)

                    {

                        LstExpSaved = new List<Expenses>();

                    }

                    else

                    {

                        objExpGrat = LstExpSaved.Where(a => a.type == "D" && a.type_of_payment == "D" && a.nar == "MEDICLAIM PAID **").FirstOrDefault();

                    }

                    if (objExpGrat != null)

                    {

                        objExpGrat.amt = objExpGrat.decamt = Retrencehment;

                        objExpGrat.InvAmt = MadeOrDec == "D" ? objExpGrat.decamt : MadeOrDec == "M" ? objExpGrat.amt : objExpGrat.WebDecAmt;

                    }

                    else

                    {

                        objExpGrat = new Expenses();

                        objExpGrat.emp_code = emp_code;

                        objExpGrat.nar = "MEDICLAIM PAID **";

                        objExpGrat.type = "D";

                        objExpGrat.type_of_payment = "D";

                        objExpGrat.amt = Retrencehment;

                        objExpGrat.decamt = Retrencehment;

                        objExpGrat.dt = CommonFunctions.GetLastDateOfMonth(mnthProcessed);

                        objExpGrat.InvAmt = MadeOrDec == "D" ? objExpGrat.decamt : MadeOrDec == "M" ? objExpGrat.amt : objExpGrat.WebDecAmt;

                        LstExpSaved.Add(objExpGrat);

                    }

                    objExpensesDB.Save(objExpGrat);

                }

                // 80D is worked out from the list that now holds the mediclaim row. The _Invest
                // field gets the uncapped declared total.
                objTaxProjection.sec80D = Calculate80D(LstExpSaved, ObjTaxLimits.m80D, objTaxInfo.IsSeniorCitizen, objTaxInfo.ParentSrCitizen_ExtraDed, objTaxInfo.ParentSuperSrCitizen_ExtraDed, false, objTaxProjection);

                objTaxProjection.sec80D_Invest = CalculatePerk(LstExpSaved, "D", "D");



                objTaxProjection.ReliefSec89 = CalculatePerk(LstExpSaved, "R", "S");

                objTaxProjection.RentPaidByEmployer = CalculatePerk(LstExpSaved, "R", "R");

                objTaxProjection.TDSByEmployer = CalculatePerk(LstExpSaved, "U", "T");

                objTaxProjection.TDSOnOtherIncome = CalculatePerk(LstExpSaved, "U", "H");

                // TDSDeducted is the TDS actually deducted in the period, taken from the deduction
                // rows.
                objTaxProjection.TDSDeducted = ActualTDS;

                objTaxProjection.TDSRefund = CalculatePerk(LstExpSaved, "U", "R");



                // Gross Salary Calculations

                DataRow drTempRow = null;

                // The three allowance tables are fetched from the DataSet by the names
                // CreateResultTable gave them.
                DataTable dtAllowProjection = dsTaxProjection.Tables["AllowProjection"];

                DataTable dtAllowActual = dsTaxProjection.Tables["AllowActual"];

                DataTable dtAllowActualMnthly = dsTaxProjection.Tables["AllowActualMonthly"];

                if (isProject)
                {
                    // Sorting the view by ColCode lets Find look up heads. The view is live, so
                    // rows added during the loop are searchable straight away.
                    dtAllowActual.DefaultView.Sort = "ColCode";

                    // Heads present only in the projection are copied into the actual table, and
                    // then the reverse. Afterwards both tables hold every head.
                    for (int i = 0; i < dtAllowProjection.Rows.Count; i++)
                    {
                        if (dtAllowActual.DefaultView.Find(dtAllowProjection.Rows[i]["ColCode"]) == -1)
                        {
                            drTempRow = dtAllowActual.NewRow();
                            drTempRow["ColCode"] = dtAllowProjection.Rows[i]["ColCode"];
                            drTempRow["ColName"] = dtAllowProjection.Rows[i]["ColName"];
                            drTempRow["SalAmt"] = dtAllowProjection.Rows[i]["SalAmt"];
                            drTempRow["ProjAmt"] = dtAllowProjection.Rows[i]["ProjAmt"];
                            drTempRow["ActualAmt"] = dtAllowProjection.Rows[i]["ActualAmt"];
                            drTempRow["ProjExemptAmt"] = dtAllowProjection.Rows[i]["ProjExemptAmt"];
                            drTempRow["ActualExemptAmt"] = dtAllowProjection.Rows[i]["ActualExemptAmt"];
                            drTempRow["MonthlyExemptAmt"] = dtAllowProjection.Rows[i]["MonthlyExemptAmt"];
                            drTempRow["MonthlyAmt"] = dtAllowProjection.Rows[i]["MonthlyAmt"];
                            drTempRow["ex_limit"] = dtAllowProjection.Rows[i]["ex_limit"];
                            drTempRow["taxable"] = dtAllowProjection.Rows[i]["taxable"];
                            drTempRow["loan_part"] = dtAllowProjection.Rows[i]["loan_part"];
                            dtAllowActual.Rows.Add(drTempRow);
                        }

                    }

                    dtAllowProjection.DefaultView.Sort = "ColCode";

                    for (int i = 0; i < dtAllowActual.Rows.Count; i++)
                    {
                        if (dtAllowProjection.DefaultView.Find(dtAllowActual.Rows[i]["ColCode"]) == -1)
                        {
                            drTempRow = dtAllowProjection.NewRow();
                            drTempRow["ColCode"] = dtAllowActual.Rows[i]["ColCode"];
                            drTempRow["ColName"] = dtAllowActual.Rows[i]["ColName"];
                            drTempRow["SalAmt"] = dtAllowActual.Rows[i]["SalAmt"];
                            drTempRow["ProjAmt"] = dtAllowActual.Rows[i]["ProjAmt"];
                            drTempRow["ActualAmt"] = dtAllowActual.Rows[i]["ActualAmt"];
                            drTempRow["ProjExemptAmt"] = dtAllowActual.Rows[i]["ProjExemptAmt"];
                            drTempRow["ActualExemptAmt"] = dtAllowActual.Rows[i]["ActualExemptAmt"];
                            drTempRow["MonthlyExemptAmt"] = dtAllowActual.Rows[i]["MonthlyExemptAmt"];
                            drTempRow["MonthlyAmt"] = dtAllowActual.Rows[i]["MonthlyAmt"];
                            drTempRow["ex_limit"] = dtAllowActual.Rows[i]["ex_limit"];
                            drTempRow["taxable"] = dtAllowActual.Rows[i]["taxable"];
                            drTempRow["loan_part"] = dtAllowActual.Rows[i]["loan_part"];
                            dtAllowProjection.Rows.Add(drTempRow);
                        }

                    }

                    // Each actual row takes ProjAmt and ProjExemptAmt from the first projection
                    // row with the same ColCode. TotalAllowance is actual plus projected, plus the
                    // previous-job HRA for the HRA head.
                    for (int i = 0; i < dtAllowActual.Rows.Count; i++)
                    {
                        for (int j = 0; j < dtAllowProjection.Rows.Count; j++)
                        {
                            if (Convert.ToString(dtAllowActual.Rows[i]["ColCode"]) == Convert.ToString(dtAllowProjection.Rows[j]["ColCode"]))
                            {
                                dtAllowActual.Rows[i]["ProjAmt"] = dtAllowProjection.Rows[j]["ProjAmt"];
                                dtAllowActual.Rows[i]["ProjExemptAmt"] = dtAllowProjection.Rows[j]["ProjExemptAmt"];
                                break;
                            }
                        }

                        if (Convert.ToString(dtAllowActual.Rows[i]["ColCode"]) == HRACode && objTaxProjection.objPreviousJobSalary != null)
                        {
                            dtAllowActual.Rows[i]["TotalAllowance"] = Conversion.Val(dtAllowActual.Rows[i]["ActualAmt"]) + Conversion.Val(dtAllowActual.Rows[i]["ProjAmt"]) + objTaxProjection.objPreviousJobSalary.TotalHra;
                        }
                        else
                        {
                            dtAllowActual.Rows[i]["TotalAllowance"] = Conversion.Val(dtAllowActual.Rows[i]["ActualAmt"]) + Conversion.Val(dtAllowActual.Rows[i]["ProjAmt"]);
                        }
                    }

                }

                // Every month's exemption for a head adds to its ActualExemptAmt. For example, 8
                // months of 1,600 give 12,800.
                for (int i = 0; i < dtAllowActual.Rows.Count; i++)
                {
                    for (int j = 0; j < dtAllowActualMnthly.Rows.Count; j++)
                    {
                        if (Convert.ToString(dtAllowActual.Rows[i]["ColCode"]) == Convert.ToString(dtAllowActualMnthly.Rows[j]["ColCode"]))
                        {
                            dtAllowActual.Rows[i]["ActualExemptAmt"] = Conversion.Val(dtAllowActual.Rows[i]["ActualExemptAmt"]) + Conversion.Val(dtAllowActualMnthly.Rows[j]["MonthlyExemptAmt"]);
                        }
                    }
                    // For taxable 1 or 2 heads with a limit and loan_part other than 2, actual
                    // plus projected exemption may not exceed the limit. For a medical head with
                    // actual 12,800 and projected 8,000, the projected part becomes 6,400.
                    if (Conversion.Val(dtAllowActual.Rows[i]["loan_part"]) != 2 && Conversion.Val(dtAllowActual.Rows[i]["ex_limit"]) > 0 && (Conversion.Val(dtAllowActual.Rows[i]["taxable"]) == 1 || Conversion.Val(dtAllowActual.Rows[i]["taxable"]) == 2))

                    {

                        if (Conversion.Val(dtAllowActual.Rows[i]["ex_limit"]) == MedicalLimit || Conversion.Val(dtAllowActual.Rows[i]["ex_limit"]) == 19200)

                        {

                            if (Conversion.Val(dtAllowActual.Rows[i]["ActualExemptAmt"]) + Conversion.Val(dtAllowActual.Rows[i]["ProjExemptAmt"]) > MedicalLimit)

                            {

                                dtAllowActual.Rows[i]["ProjExemptAmt"] = MedicalLimit - Conversion.Val(dtAllowActual.Rows[i]["ActualExemptAmt"]);

                            }

                        }

                        else

                        {

                            // Above the limit, the projected part shrinks to the room left. For
                            // example, a limit of 10,000 with actual 7,000 and projected 5,000
                            // gives projected 3,000. With no room left, or no projected part, the
                            // actual part is set to the limit.
                            if (Conversion.Val(dtAllowActual.Rows[i]["ActualExemptAmt"]) + Conversion.Val(dtAllowActual.Rows[i]["ProjExemptAmt"]) > Conversion.Val(dtAllowActual.Rows[i]["ex_limit"]))

                            {

                                if (Conversion.Val(dtAllowActual.Rows[i]["ProjExemptAmt"]) == 0)

                                {

                                    dtAllowActual.Rows[i]["ActualExemptAmt"] = Conversion.Val(dtAllowActual.Rows[i]["ex_limit"]);

                                }

                                else

                                {

                                    if (Conversion.Val(dtAllowActual.Rows[i]["ex_limit"]) - Conversion.Val(dtAllowActual.Rows[i]["ActualExemptAmt"]) > 0)

                                    {

                                        dtAllowActual.Rows[i]["ProjExemptAmt"] = Conversion.Val(dtAllowActual.Rows[i]["ex_limit"]) - Conversion.Val(dtAllowActual.Rows[i]["ActualExemptAmt"]);

                                    }

                                    else

                                    {

                                        dtAllowActual.Rows[i]["ActualExemptAmt"] = Conversion.Val(dtAllowActual.Rows[i]["ex_limit"]);
                                        dtAllowActual.Rows[i]["ProjExemptAmt"] = 0;

                                    }

                                }

                            }

                        }

                    }

                    if (Convert.ToString(dtAllowActual.Rows[i]["ColCode"]) == HRACode && objTaxProjection.objPreviousJobSalary != null)

                    {

                        dtAllowActual.Rows[i]["TotalAllowance"] = Conversion.Val(dtAllowActual.Rows[i]["ActualAmt"]) + Conversion.Val(dtAllowActual.Rows[i]["ProjAmt"]) + objTaxProjection.objPreviousJobSalary.TotalHra;

                    }
                    else
                    {
                        dtAllowActual.Rows[i]["TotalAllowance"] = Conversion.Val(dtAllowActual.Rows[i]["ActualAmt"]) + Conversion.Val(dtAllowActual.Rows[i]["ProjAmt"]);
                    }

                    // The HRA head carries the HRA exemption as projected when projecting, and as
                    // actual otherwise.
                    if (isProject)
                    {
                        if (Convert.ToString(dtAllowActual.Rows[i]["ColCode"]) == HRACode)

                        {

                            dtAllowActual.Rows[i]["ProjExemptAmt"] = objTaxProjection.HRAExemption;

                        }
                    }
                    else
                    {
                        if (Convert.ToString(dtAllowActual.Rows[i]["ColCode"]) == HRACode)

                        {

                            dtAllowActual.Rows[i]["ProjExemptAmt"] = 0;
                            dtAllowActual.Rows[i]["ActualExemptAmt"] = objTaxProjection.HRAExemption;

                        }
                    }

                }



                dvAllow = dtAllowActual.DefaultView;



                List<HeadList> lstTotHeads = new List<HeadList>();

                List<HeadList> lstExemptHeads = new List<HeadList>();



                HeadList objHead = null;

                for (int i = 0; i < dtAllowActual.Rows.Count; i++)

                {

                    // Taxable 2 heads are turned into net taxable amounts, and their exemptions
                    // are then zeroed so they never reach the exemption list. For example, actual
                    // 30,000 with ex_limit 20,000 leaves 10,000. Otherwise each amount is reduced
                    // by its own exemption, capped at that amount.
                    if (Conversion.Val(dtAllowActual.Rows[i]["taxable"]) == 2)

                    {

                        if (Conversion.Val(dtAllowActual.Rows[i]["ex_limit"]) < Conversion.Val(dtAllowActual.Rows[i]["ActualAmt"]))

                        {

                            dtAllowActual.Rows[i]["ActualAmt"] = Conversion.Val(dtAllowActual.Rows[i]["ActualAmt"]) - Conversion.Val(dtAllowActual.Rows[i]["ex_limit"]);

                        }

                        else

                        {

                            if (Conversion.Val(dtAllowActual.Rows[i]["ProjAmt"]) > 0)

                            {

                                dtAllowActual.Rows[i]["ProjAmt"] = Conversion.Val(dtAllowActual.Rows[i]["ProjAmt"]) - Math.Min(Conversion.Val(dtAllowActual.Rows[i]["ProjExemptAmt"]), Conversion.Val(dtAllowActual.Rows[i]["ProjAmt"]));

                            }

                            if (Conversion.Val(dtAllowActual.Rows[i]["ActualAmt"]) > 0)

                            {

                                dtAllowActual.Rows[i]["ActualAmt"] = Conversion.Val(dtAllowActual.Rows[i]["ActualAmt"]) - Math.Min(Conversion.Val(dtAllowActual.Rows[i]["ActualExemptAmt"]), Conversion.Val(dtAllowActual.Rows[i]["ActualAmt"]));

                            }

                        }

                        dtAllowActual.Rows[i]["TotalAllowance"] = Conversion.Val(dtAllowActual.Rows[i]["ProjAmt"]) + Conversion.Val(dtAllowActual.Rows[i]["ActualAmt"]);

                        dtAllowActual.Rows[i]["ProjExemptAmt"] = 0;

                        dtAllowActual.Rows[i]["ActualExemptAmt"] = 0;



                    }



                    // Each head goes into the allowance list with its previous-job amount for HRA,
                    // DA and basic. Heads whose total is 0 are left out.
                    objHead = new HeadList();

                    objHead.col_code = Convert.ToString(dtAllowActual.Rows[i]["ColCode"]);

                    objHead.col_name = Convert.ToString(dtAllowActual.Rows[i]["Colname"]);

                    objHead.ProjAmount = Conversion.Val(dtAllowActual.Rows[i]["ProjAmt"]);

                    objHead.ActualAmount = Conversion.Val(dtAllowActual.Rows[i]["ActualAmt"]);

                    if (Convert.ToString(dtAllowActual.Rows[i]["ColCode"]) == HRACode)

                    {

                        objHead.PrevAmount = objTaxProjection.objPreviousJobSalary.TotalHra;

                    }

                    if (Convert.ToString(dtAllowActual.Rows[i]["ColCode"]) == DACode)

                    {

                        objHead.PrevAmount = objTaxProjection.objPreviousJobSalary.TotalDA;

                    }

                    if (Convert.ToString(dtAllowActual.Rows[i]["ColCode"]).ToLower() == "new_basic")

                    {

                        objHead.PrevAmount = objTaxProjection.objPreviousJobSalary.TotalBasic;

                    }



                    objHead.TotalAmount = objHead.ProjAmount + objHead.ActualAmount + objHead.PrevAmount;

                    if (objHead.TotalAmount != 0)

                    {

                        lstTotHeads.Add(objHead);

                    }

                }



                // Previous-job HRA, DA, basic and other allowance get heads of their own when no
                // current head exists. The HRA and DA matches compare against lowercased codes.
                if (objTaxProjection.objPreviousJobSalary != null)

                {

                    if (!lstTotHeads.Any(a => Convert.ToString(a.col_code ?? "").ToLower() == HRACode) && objTaxProjection.objPreviousJobSalary.TotalHra > 0)

                    {

                        objHead = new HeadList();

                        objHead.col_code = HRACode;

                        objHead.col_name = ObjColSetup.Where(a => a.SetupName == "H.R.A").Select(a => a.SetupName).FirstOrDefault();

                        objHead.ProjAmount = 0;

                        objHead.ActualAmount = 0;

                        objHead.PrevAmount = objTaxProjection.objPreviousJobSalary.TotalHra;



                        objHead.TotalAmount = objHead.ProjAmount + objHead.ActualAmount + objHead.PrevAmount;

                        if (objHead.TotalAmount != 0)

                        {

                            lstTotHeads.Add(objHead);

                        }

                    }

                    if (!lstTotHeads.Any(a => Convert.ToString(a.col_code ?? "").ToLower() == DACode) && objTaxProjection.objPreviousJobSalary.TotalDA > 0)

                    {

                        objHead = new HeadList();

                        objHead.col_code = DACode;

                        objHead.col_name = ObjColSetup.Where(a => a.SetupName == "D.A").Select(a => a.SetupName).FirstOrDefault();

                        objHead.ProjAmount = 0;

                        objHead.ActualAmount = 0;

                        objHead.PrevAmount = objTaxProjection.objPreviousJobSalary.TotalDA;



                        objHead.TotalAmount = objHead.ProjAmount + objHead.ActualAmount + objHead.PrevAmount;

                        if (objHead.TotalAmount != 0)

                        {

                            lstTotHeads.Add(objHead);

                        }

                    }

                    if (!lstTotHeads.Any(a => Convert.ToString(a.col_code ?? "").ToLower() == "new_basic") && objTaxProjection.objPreviousJobSalary.TotalBasic > 0)

                    {

                        objHead = new HeadList();

                        objHead.col_code = "new_basic";

                        objHead.col_name = "new_basic";

                        objHead.ProjAmount = 0;

                        objHead.ActualAmount = 0;

                        objHead.PrevAmount = objTaxProjection.objPreviousJobSalary.TotalBasic;



                        objHead.TotalAmount = objHead.ProjAmount + objHead.ActualAmount + objHead.PrevAmount;

                        if (objHead.TotalAmount != 0)

                        {

                            lstTotHeads.Add(objHead);

                        }
                    }

                    if (!lstTotHeads.Any(a => Convert.ToString(a.col_code ?? "").ToLower() == "otherallowance") && objTaxProjection.objPreviousJobSalary.Totalallow > 0)

                    {

                        objHead = new HeadList();

                        objHead.col_code = "otherallowance";

                        objHead.col_name = "Other Allowance";

                        objHead.ProjAmount = 0;

                        objHead.ActualAmount = 0;

                        objHead.PrevAmount = objTaxProjection.objPreviousJobSalary.Totalallow;

                        objHead.TotalAmount = objHead.ProjAmount + objHead.ActualAmount + objHead.PrevAmount;

                        if (objHead.TotalAmount != 0)

                        {

                            lstTotHeads.Add(objHead);

                        }

                    }

                }



                objTaxProjection.AllowList = lstTotHeads;



                // The exemption list takes each head's projected and actual exemption, with HRA
                // replaced by the HRA exemption. A total above the allowance reduces the projected
                // part by the excess and is then capped at ex_limit. For example, 5,000 + 4,000
                // against 7,000 gives projected 3,000.
                for (int i = 0; i < dtAllowActual.Rows.Count; i++)

                {

                    objHead = new HeadList();

                    objHead.col_code = Convert.ToString(dtAllowActual.Rows[i]["ColCode"]);

                    objHead.col_name = Convert.ToString(dtAllowActual.Rows[i]["Colname"]);

                    objHead.ProjAmount = Conversion.Val(dtAllowActual.Rows[i]["ProjExemptAmt"]);

                    objHead.ActualAmount = Conversion.Val(dtAllowActual.Rows[i]["ActualExemptAmt"]);

                    if (Convert.ToString(dtAllowActual.Rows[i]["ColCode"]) == HRACode)

                    {

                        objHead.ProjAmount = 0;

                        objHead.ActualAmount = objTaxProjection.HRAExemption;

                    }



                    objHead.TotalAmount = objHead.ProjAmount + objHead.ActualAmount + objHead.PrevAmount;

                    if (objHead.TotalAmount > Conversion.Val(dtAllowActual.Rows[i]["totalallowance"]))

                    {

                        objHead.ProjAmount = objHead.ProjAmount - (objHead.TotalAmount - Conversion.Val(dtAllowActual.Rows[i]["totalallowance"]));

                        objHead.TotalAmount = objHead.ProjAmount + objHead.ActualAmount + objHead.PrevAmount;

                        objHead.TotalAmount = objHead.TotalAmount > Conversion.Val(dtAllowActual.Rows[i]["ex_limit"]) ? Conversion.Val(dtAllowActual.Rows[i]["ex_limit"]) : objHead.TotalAmount;

                    }



                    // Only heads with a positive exemption are listed. A head whose ex_limit is 0
                    // that went through the cap above ends at 0 and is dropped.
                    if (objHead.TotalAmount > 0)

                    {

                        lstExemptHeads.Add(objHead);

                    }

                }



                objTaxProjection.ExemptionList = lstExemptHeads;



                // For Accomodation perk



                double TotDecls = 0;

                double? InvestmentACC = null;

                int months = 0;

                double perkValue = 0;

                double HotelPerk = 0;

                DaysProj = 0;

                // Previous-job DA counts toward accomValue only when DA is included and
                // previous-job pay is not excluded. The other previous-job figures count whenever
                // they are not excluded.
                if (blnIncludeDA)

                {

                    accomValue = accomValue + objTaxProjection.objPreviousJobSalary.TotalDA;

                }

                if (blnExcludePrevJobAccommodation && blnIncludeDA)

                {

                    accomValue = accomValue - objTaxProjection.objPreviousJobSalary.TotalDA;

                }

                if (!blnExcludePrevJobAccommodation)

                {

                    accomValue = accomValue + objTaxProjection.objPreviousJobSalary.Totalallow + objTaxProjection.objPreviousJobSalary.TotalBasic + objTaxProjection.objPreviousJobSalary.TotalHra;

                }

                if (LstExpSaved != null)

                {

                    // Rows of types M and L with payment T add to the accommodation base, and rows
                    // of type F with payment U are taken off.
                    InvestmentACC = LstExpSaved.Where(a => (a.type == "M" && a.type_of_payment == "T") || (a.type == "L" && a.type_of_payment == "T")).Sum(a => a.InvAmt)
                        - LstExpSaved.Where(a => a.type == "F" && a.type_of_payment == "U").Sum(a => a.InvAmt);

                }

                accomValue = accomValue + (InvestmentACC == null ? 0 : Convert.ToDouble(InvestmentACC));

                // Total listed exemptions come off the base, and a negative base is raised to 0.
                if (objTaxProjection.ExemptionList != null && objTaxProjection.ExemptionList.Count > 0)

                {

                    TotDecls = objTaxProjection.ExemptionList.Sum(x => x.TotalAmount);

                    accomValue = accomValue - TotDecls;

                }

                if (accomValue < 0)

                {

                    accomValue = 0;

                }

                if (LstExpSaved != null)

                {

                    // months is remaining plus processed plus previous-job months, capped at 12.
                    // For example, 6 + 7 + 2 becomes 12. Each accommodation row with an amount
                    // goes through CalculateAccommodationPerk. Without any such rows, the stored
                    // PerkValue of zero-amount rows is summed.
                    actExpList = LstExpSaved.Where(a => a.type == "P" && a.type_of_payment == "A" && a.InvAmt>0).ToList();
                    months = objTaxInfo.SalaryMonth + mnthProcessedPrev + objPrevJob.Noofmths < 12 ? objTaxInfo.SalaryMonth + mnthProcessedPrev + objPrevJob.Noofmths : 12;

                    if (actExpList.Count > 0)

                    {

                        foreach (Expenses objExp in actExpList)

                        {

                            perkValue = perkValue + CalculateAccommodationPerk(objExp.InvAmt, accomValue, objExp.rent_value, objExp.cost_of_fur, objExp.rent_per_a, months, objExp.stayingin, ObjTaxLimits);

                        }

                    }
                    else
                    {
                        actExpList = LstExpSaved.Where(a => a.type == "P" && a.type_of_payment == "A" && a.InvAmt == 0).ToList();

                        if (actExpList.Count > 0)
                        {
                            foreach (Expenses objExp in actExpList)
                            {
                                perkValue += objExp.PerkValue;
                            }

                        }
                    }
                    // When not projecting, rent paid by the employer is added to the accommodation
                    // perk.
                    if (isProject == false)
                    {
                        perkValue = perkValue + objTaxProjection.RentPaidByEmployer;
                    }
                }

                if (isProject)

                {

                    objTaxProjection.AccommodationPerk = CommonFunctions.RoundOff(perkValue, 2);

                }

                else

                {

                    objTaxProjection.AccommodationPerk = CommonFunctions.RoundOff(perkValue, 0);

                }



                if (LstExpSaved != null)

                {

                    actExpList = LstExpSaved.Where(a => a.type == "A" && a.type_of_payment == "H").ToList();



                    if (actExpList.Count > 0)

                    {

                        foreach (Expenses objExp in actExpList)

                        {

                            HotelPerk = HotelPerk + objExp.InvAmt;

                        }

                        // The hotel perk is capped at 24% of the accommodation base. For example,
                        // a base of 500,000 caps it at 120,000.
                        HotelPerk = Math.Min(accomValue * 0.24, HotelPerk);

                    }

                }

                objTaxProjection.HotelAccommodationPerk = CommonFunctions.RoundOff(HotelPerk, 0);







                // Loan transactions up to FinEndDate are grouped by EntryType. Only when the four
                // listed purposes together exceed 20,000 is interest projected for each loan
                // master whose LoanTaxCategory is not 1.
                LoanTransactionDB objLoanTDB = new LoanTransactionDB(mCompanyCode, objSpineUserIdentity);

                List<LoanTransaction> lsTLoanTrans = objLoanTDB.GetList(0, emp_code);



                List<LoanTransaction> objLoanMast = lsTLoanTrans?.Where(a => a.Dt <= objTaxInfo.FinEndDate).ToList();



                LoanMasterDB objLoanMasterDB = new LoanMasterDB(mCompanyCode, objSpineUserIdentity);



                int YearMastLoan = 0;

                List<LoanMaster> ObjLoanMaster = objLoanMasterDB.GetList(objSpineUserIdentity, null, emp_code, 0, false);



                List<LoanMaster> lstPeriodWiseLoanMast = null;

                lstPeriodWiseLoanMast = ObjLoanMaster?.Where(x => x.LoanTaxCategory != 1).ToList();



                if (objLoanMast != null)

                {

                    var result = objLoanMast.GroupBy(a => a.EntryType).Select(b => new { Amt = b.Sum(a => a.Amt), EntryType = b.Select(c => c.EntryType).FirstOrDefault() }).ToList();

                    double purpose8368 = 0;

                    foreach (var rs in result)

                    {

                        if (rs.EntryType == StrEnum.StringValueAttribute.GetStringValue(DraroTro.BO.Loan.EntryType.Purpose8366RULE88E)

                            || rs.EntryType == StrEnum.StringValueAttribute.GetStringValue(DraroTro.BO.Loan.EntryType.Purpose8366ArrearEncash)

                                || rs.EntryType == StrEnum.StringValueAttribute.GetStringValue(DraroTro.BO.Loan.EntryType.Purpose8366LeaveEncashment)

                            || rs.EntryType == StrEnum.StringValueAttribute.GetStringValue(DraroTro.BO.Loan.EntryType.Purpose383))



                        {

                            purpose8368 = purpose8368 + rs.Amt;

                        }

                    }



                    if (purpose8368 > 20000)

                    {

                        if (lstPeriodWiseLoanMast != null)

                        {

                            foreach (LoanMaster loanMast in lstPeriodWiseLoanMast)

                            {

                                bool isHousingLoan = false;

                                // Interest starts at the later of FromPeriod and the month the
                                // loan was taken. HugLoan "Y" marks a housing loan.
                                YearMastLoan = CommonFunctions.MonthYear(Convert.ToDateTime(loanMast.date_taken));

                                if (FromPeriod > YearMastLoan)

                                {

                                    YearMastLoan = FromPeriod;

                                }

                                if (loanMast.objSalaryColumn.HugLoan == "Y")

                                {

                                    isHousingLoan = true;

                                }



                                // Each loan's transactions come from the full transaction list,
                                // not the one filtered by date. LstExpSaved is passed by ref, so
                                // LoanInterestProj can change it.
                                List<LoanTransaction> lsTLoanTrans1 = lsTLoanTrans.Where(a => a.Loan_No == loanMast.loan_no).ToList();

                                objTaxProjection.LoanPerk = objTaxProjection.LoanPerk + LoanInterestProj(loanMast, lsTLoanTrans1, YearMastLoan, ToPeriod, isHousingLoan, MadeOrDec, ref LstExpSaved);

                            }

                        }

                    }

                }



                // The L/I perk is read after the loan loop, so it sees any change that loop made
                // to LstExpSaved.
                objTaxProjection.LoanPerk = objTaxProjection.LoanPerk + CalculatePerk(LstExpSaved, "L", "I");

                objTaxProjection.HousingLoan = CalculatePerk(LstExpSaved, "H", "P");

                objTaxProjection.Investment = objTaxProjection.Investment + objTaxProjection.HousingLoan;

                // sec80C_Invest is a snapshot taken before NPS-PF and 80CCC are added to
                // Investment.
                objTaxProjection.sec80C_Invest = objTaxProjection.Investment;

                objTaxProjection.LossFromHouseProperty = CalculateLossFromHouseProperty(LstExpSaved, objTaxInfo.FinYear, ObjTaxLimits.mLOSSHP99, false, 200000);

                objTaxProjection.GrossSalary = CalculateGrossSalary(objTaxProjection, isProject);

                objTaxProjection.TaxableSalary = CalculateTaxableSalary(objTaxProjection);



                double mAGGRARate = 0;

                // mAGGRARate is gross salary less PT, house-property loss and standard deduction,
                // floored at 0. When it is 0, current-employer PF is taken out of PFTotal and
                // Investment, and previous-job PF stays.
                mAGGRARate = objTaxProjection.GrossSalary - objTaxProjection.PTTotal - objTaxProjection.LossFromHouseProperty - objTaxProjection.StandardDeduction;

                if (mAGGRARate < 0) { mAGGRARate = 0; }

                if (mAGGRARate <= 0 && objTaxProjection.PFActual + objTaxProjection.PFProjected > 0)

                {

                    objTaxProjection.PFTotal = objTaxProjection.PFTotal - (objTaxProjection.PFActual + objTaxProjection.PFProjected);

                    objTaxProjection.Investment = objTaxProjection.Investment - (objTaxProjection.PFActual + objTaxProjection.PFProjected);

                    objTaxProjection.PFActual = 0;

                    objTaxProjection.PFProjected = 0;

                }



                // NPS-PF is capped at 10% of mAGGRARate. For example, 600,000 allows 60,000.
                objTaxProjection.NPSPFTotal = Math.Min(mAGGRARate * 10 / 100, objTaxProjection.NPSPFTotal);

                objTaxProjection.Investment = objTaxProjection.Investment + objTaxProjection.NPSPFTotal;

                objTaxProjection.Investment = objTaxProjection.Investment + objTaxProjection.sec80CCC_Invest;



                double Excess80C = 0;

                double Excess80CNPS = 0;



                // From FinYear 1617 on, investment above the 80C limit is moved out, up to the
                // NPS-PF total. For example, a limit of 150,000 with investment 190,000 and NPS
                // 30,000 moves 30,000. That amount then counts toward 80CCD1B.
                if (objTaxProjection.Investment > ObjTaxLimits.m80C && objTaxProjection.NPSPFTotal > 0 && !(Convert.ToInt32(objTaxInfo.FinYear) < Convert.ToInt32("1617")))
                {

                    Excess80C = Math.Min(objTaxProjection.Investment - ObjTaxLimits.m80C, objTaxProjection.NPSPFTotal);

                    Excess80CNPS = Excess80C;



                    objTaxProjection.Investment = objTaxProjection.Investment - Excess80C;

                }

                else
                {

                    Excess80C = 0;

                }

                // 80CCC is taken back out after the excess test, so it counted only toward
                // reaching the 80C limit.
                objTaxProjection.Investment = objTaxProjection.Investment - objTaxProjection.sec80CCC_Invest;



                DaysProj = Excess80C;

                DaysProj = DaysProj + CalculatePerk(LstExpSaved, "D", "T");

                // 80CCD1B is the moved excess plus D/T declarations, capped by its limit. The
                // _Invest field holds the declarations alone.
                objTaxProjection.sec80CCD1B = Math.Min(ObjTaxLimits.m80CCD1B, DaysProj);

                objTaxProjection.sec80CCD1B_Invest = CalculatePerk(LstExpSaved, "D", "T");



                DaysProj = CalculatePerk(LstExpSaved, "D", "S");

                // When CalNPSContri80CCD2 is "1", employer contributions from PF columns are added
                // to 80CCD2, which is not capped.
                if (AppSetUpManager.GetSetupValue(objSetup, "CalNPSContri80CCD2") == "1")

                {

                    DaysProj = DaysProj + ContriEmpPFMaster;

                }

                objTaxProjection.sec80CCD2 = DaysProj;

                objTaxProjection.sec80CCD2_Invest = DaysProj;

                // 80C is Investment capped at the 80C limit minus the capped 80CCC.
                objTaxProjection.sec80C = Math.Min(ObjTaxLimits.m80C - objTaxProjection.sec80CCC, objTaxProjection.Investment);



                if (isProject)
                {
                    objTaxProjection.sec80G = CalculateDeduction80G(objTaxProjection, objTaxInfo.FinYear, SalaryYear, Ded80GType);
                }

                objTaxProjection.TaxableIncome = CalculateTaxableIncome(objTaxProjection);



                // Taxable income is rounded to whole units, then by IncRoundRs10 when that setting
                // is not "0".
                objTaxProjection.TaxableIncome = CommonFunctions.RoundOff(objTaxProjection.TaxableIncome, 0);

                if (AppSetUpManager.GetSetupValue(objSetup, "IncRoundRs10") != "0")

                {

                    objTaxProjection.TaxableIncome = CommonFunctions.roundRupee(objTaxProjection.TaxableIncome, Convert.ToInt32(AppSetUpManager.GetSetupValue(objSetup, "IncRoundRs10")));

                }



                TaxSlabDB objTaxSlabDB = null;

                if (genrateTaxforHRMS)
                {
                    objTaxSlabDB = new TaxSlabDB(provider, dbType);
                }
                else
                {
                    objTaxSlabDB = new TaxSlabDB(mCompanyCode);
                }



                // Slabs are chosen by the year of FromPeriod.
                List<TaxSlab> lstTaxSlab = objTaxSlabDB.GetList(CommonFunctions.GetYearFromMnthYear(FromPeriod), 0);



                objTaxProjection.objIncomeTaxComp = CalculateIncomeTax(objTaxProjection.TaxableIncome, lstTaxSlab, objTaxInfo.IsWoman, objTaxInfo.IsSeniorCitizen, objTaxInfo.IsSuperSeniorCitizen, objTaxInfo.IsNRI, FromPeriod, objTaxProjection.TDSOnOtherIncome, objTaxProjection.TDSByEmployer, ObjTaxLimits.m87A);

                // Total tax is rounded by TdsRndOff when that is not "0", and to whole units
                // otherwise.
                if (AppSetUpManager.GetSetupValue(objSetup, "TdsRndOff") != "0")

                {

                    objTaxProjection.objIncomeTaxComp.TotalTaxPayableAmt = CommonFunctions.roundRupee(objTaxProjection.objIncomeTaxComp.TotalTaxPayableAmt, Convert.ToInt32(AppSetUpManager.GetSetupValue(objSetup, "TdsRndOff")));

                }

                else

                {

                    objTaxProjection.objIncomeTaxComp.TotalTaxPayableAmt = CommonFunctions.RoundOff(objTaxProjection.objIncomeTaxComp.TotalTaxPayableAmt, 0);

                }

                DataTable dtActual2 = objTaxProjDB.DeductionList(emp_code, FromPeriod, ToPeriod, false, true);

                if (dtActual2 != null && dtActual2.Rows.Count > 0)

                {

                    // TDS actually deducted is grouped by paid month and keyed by short month
                    // name. Dictionary.Add throws on a repeated name, which the catch turns into a
                    // null result. Unless NegativeTax is set, zero and negative months are
                    // skipped.
                    var montWiseTDS = dtActual2.AsEnumerable().Where(a => Convert.ToString(a["col_code"]) == TDSCode).GroupBy(a => Convert.ToInt32(a["PaidIn"])).Select(b => new
                    {
                        TDSAmt = b.Sum(a => Conversion.Val(a["s" + Convert.ToString(a["col_code"])])),
                        Mnth = b.Key
                    });

                    if (montWiseTDS != null)
                    {
                        objTaxProjection.objIncomeTaxComp.TDSMonthly = new Dictionary<string, double>();
                        foreach (var rs in montWiseTDS)
                        {
                            if (NegativeTax)
                            {
                                objTaxProjection.objIncomeTaxComp.TDSMonthly.Add(CommonFunctions.GetMonthName(CommonFunctions.GetMnthFromMnthYear(Convert.ToInt32(Conversion.Val(rs.Mnth))), "MMM"), rs.TDSAmt);
                            }
                            else
                            {
                                if (rs.TDSAmt > 0)
                                {
                                    objTaxProjection.objIncomeTaxComp.TDSMonthly.Add(CommonFunctions.GetMonthName(CommonFunctions.GetMnthFromMnthYear(Convert.ToInt32(Conversion.Val(rs.Mnth))), "MMM"), rs.TDSAmt);
                                }
                            }
                        }
                    }

                }

                objTaxProjection.TotalTaxPayableAmt = objTaxProjection.objIncomeTaxComp.TotalTaxPayableAmt;

                // The balance is payable tax less the absolute sum of TDS, previous-job TDS,
                // refunds, TDS on other income, employer TDS and section 89 relief. For example,
                // 50,000 against 60,000 gives −10,000.
                objTaxProjection.BalanceTaxAmt = objTaxProjection.TotalTaxPayableAmt - (Math.Abs(objTaxProjection.TDSDeducted + objTaxProjection.objPreviousJobSalary.Tds + objTaxProjection.TDSRefund + objTaxProjection.TDSOnOtherIncome + objTaxProjection.TDSByEmployer + objTaxProjection.ReliefSec89));

                // A negative balance is recomputed against deducted TDS alone when NegativeTax is
                // set, and is set to 0 otherwise.
                if (objTaxProjection.BalanceTaxAmt < 0 && NegativeTax)

                {

                    objTaxProjection.BalanceTaxAmt = objTaxProjection.TotalTaxPayableAmt - Math.Abs(objTaxProjection.TDSDeducted);

                }

                else if (objTaxProjection.BalanceTaxAmt < 0 && !NegativeTax)

                {

                    objTaxProjection.BalanceTaxAmt = 0;

                }

                objTaxProjection.SalaryMonth = objTaxProjection.objTaxInfo.SalaryMonth;



                objTaxProjection.Deduction6A = CalculateDeduction6A(objTaxProjection);

                // The positive balance is spread over the remaining months. For example, 24,000
                // over 5 months gives 4,800. It is rounded only when TdsRndOff is not "0".
                if (objTaxProjection.BalanceTaxAmt > 0 && objTaxProjection.SalaryMonth > 0)

                {

                    objTaxProjection.MonthlyBalanceTax = objTaxProjection.BalanceTaxAmt / objTaxProjection.SalaryMonth;

                    if (AppSetUpManager.GetSetupValue(objSetup, "TdsRndOff") != "0")

                    {
                        objTaxProjection.MonthlyBalanceTax = CommonFunctions.roundRupee(objTaxProjection.MonthlyBalanceTax, Convert.ToInt32(AppSetUpManager.GetSetupValue(objSetup, "TdsRndOff")));

                        objTaxProjection.MonthlyBalanceTax = CommonFunctions.RoundOff(objTaxProjection.MonthlyBalanceTax, 0);

                    }

                }



                // Average method: liability = rounded ActualSal / TaxableSalary × total tax, minus
                // TDS and previous-job TDS, floored at 0. ActualSal is the actual head amounts
                // less actual non-HRA exemptions. TaxableSalary comes from
                // CalculateGrossSalaryForBalTaxLiability plus the HRA exemption total. For
                // example, 400,000 / 800,000 × 60,000 − 20,000 = 10,000.
                if (AppSetUpManager.GetSetupValue(objSetup, "AverageMthdCalcTDS") == "1")

                {

                    double ActualSal = 0;

                    double Allownce = 0;

                    double RentVal = 0;

                    double TaxableSalary = 0;



                    TaxableSalary = CalculateGrossSalaryForBalTaxLiability(objTaxProjection, isProject);



                    if (lstTotHeads.Count > 0)

                    {

                        ActualSal = lstTotHeads.Sum(a => a.ActualAmount);

                    }

                    if (lstExemptHeads != null)

                    {

                        Allownce = lstExemptHeads.Where(x => x.col_code != HRACode).Sum(x => x.ActualAmount);

                        ActualSal = ActualSal - Allownce;

                        RentVal = lstExemptHeads.Where(x => x.col_code == HRACode).Sum(x => x.TotalAmount);



                        TaxableSalary = TaxableSalary + RentVal;

                    }

                    if (AppSetUpManager.GetSetupValue(objSetup, "TdsRndOff") != "0" && TaxableSalary * objTaxProjection.TotalTaxPayableAmt != 0)

                    {

                        objTaxProjection.objIncomeTaxComp.BalTaxLiability = TaxableSalary > 0 ? CommonFunctions.roundRupee(Math.Max(0, CommonFunctions.RoundOff((ActualSal / TaxableSalary * objTaxProjection.TotalTaxPayableAmt), 0) - (objTaxProjection.TDSDeducted + objTaxProjection.objPreviousJobSalary.Tds)), Convert.ToInt32(AppSetUpManager.GetSetupValue(objSetup, "TdsRndOff"))) : 0;

                    }

                    else

                    {

                        objTaxProjection.objIncomeTaxComp.BalTaxLiability = TaxableSalary > 0 ? Math.Max(0, CommonFunctions.RoundOff((ActualSal / TaxableSalary * objTaxProjection.TotalTaxPayableAmt), 0) - (objTaxProjection.TDSDeducted + objTaxProjection.objPreviousJobSalary.Tds)) : 0;

                    }



                    if (objTaxProjection.objIncomeTaxComp.BalTaxLiability < 0)

                    {

                        objTaxProjection.objIncomeTaxComp.BalTaxLiability = 0;

                    }

                }



                if (objTaxProjection.objTaxInfo != null)
                {

                    // Later checks overwrite earlier ones, so the last match wins: NR beats SS, SR
                    // and WO. FR is set when a nationality is given and, once trimmed and
                    // upper-cased, is none of INDIAN, INDIA or IND.
                    objTaxProjection.PType = "O";

                    if (objTaxProjection.objTaxInfo.IsWoman)

                    {

                        objTaxProjection.PType = "WO";

                    }

                    if (objTaxProjection.objTaxInfo.IsSeniorCitizen)

                    {

                        objTaxProjection.PType = "SR";

                    }

                    if (objTaxProjection.objTaxInfo.IsSuperSeniorCitizen)

                    {

                        objTaxProjection.PType = "SS";

                    }

                    if (objTaxProjection.objTaxInfo.IsNRI)

                    {

                        objTaxProjection.PType = "NR";

                    }

                    if (objEmp != null)
                    {

                        if (objEmp.objPersonalDetails != null)
                        {

                            if (Convert.ToString(objEmp.objPersonalDetails.Nationality ?? "") != string.Empty)

                            {

                                if (Convert.ToString(objEmp.objPersonalDetails.Nationality ?? "").Trim().ToUpper() != "INDIAN"
                                    && Convert.ToString(objEmp.objPersonalDetails.Nationality ?? "").Trim().ToUpper() != "INDIA"
                                    && Convert.ToString(objEmp.objPersonalDetails.Nationality ?? "").Trim().ToUpper() != "IND")
                                {

                                    objTaxProjection.PType = "FR";

                                }

                            }

                        }

                    }

                }



                objTaxProjection.emp_code = emp_code;

                objTaxProjection.year1 = FromPeriod;

                objTaxProjection.year2 = ToPeriod;

                objTaxProjection.GradeId = objEmp.GradeId;

                // ExpenseList includes the gratuity, mediclaim and any loan rows added during this
                // run.
                objTaxProjection.ExpenseList = LstExpSaved;

                objTaxProjection.LastPaid = CommonFunctions.RoundOff(SalaryMonths, 0);

                objTaxProjection.TotalPerks = CalculateTotalPerk(objTaxProjection, isProject);

                objTaxProjection.AccomodationSalary = accomValue;

                // After 80C is computed, the moved NPS excess is added back, so the reported
                // Investment includes NPS-PF but not 80CCC.
                objTaxProjection.Investment = objTaxProjection.Investment + Excess80CNPS;



                return objTaxProjection;
            }
            catch (Exception ex)
            {
                // Every failure is logged and turned into a null result. Partial results are never
                // returned.
                ExceptionHandler.ExceptionLog("Failed to Generate TaxProjection.", ex, Type.GetType(MYNAMESPACE), ExceptionHandler.ExceptionType.Error);

                return null;
            }

        }

    }
}
