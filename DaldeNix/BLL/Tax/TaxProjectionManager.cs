/*
 * Builds the income-tax projection list for a filtered set of employees over a month-year range,
 * either by recomputing and saving each employee's projection or by reading back what was last
 * saved. The two constructors choose between a company-code connection and a
 * provider/database-type connection, and the genrateTaxforHRMS flag they set picks the data-access
 * constructors used later. In the recompute path, each employee row is passed to
 * GenerateTaxProjection_2021_NewRegime, saved through TaxProjectionDB, and copied as TDS, cess and
 * surcharge figures into the employee record. Both paths then read the list back through GetList
 * and mask PAN numbers when the app setup asks for it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using Microsoft.VisualBasic;
using FarPoint.Mvc.Spread;
using FarPoint.Web.Spread;
using Newtonsoft.Json;
using SpinePayCommon.BO;
using DraroTro.BO;
using DraroTro.BO.Tax;
using DraroTro.DAL;
using DaldeNix.DAL.Tax;
using SpinePayCommon.DAL;
using SpinePayCommon.BLL;
using DraroTro.BLL;
using SylaTec;
using SpineDBHelper;
using System.Linq.Expressions;
using DaldeNix.DAL;
using System.Xml.Serialization;
using System.Security.Cryptography;
using System.Web.UI.WebControls;

namespace DaldeNix.BLL.Tax
{
    public partial class TaxProjectionManager
    {

        /// <summary>
        /// Identity passed to the constructors and handed on to every TaxProjectionDB and
        /// ExpensesDB built here.
        /// </summary>
        private SpinePayCommon.BO.SpineUserIdentity objSpineUserIdentity;
        private const string MYNAMESPACE = "DraroTro.BLL.Tax.TaxProjectionManager";
        /// <summary>
        /// Public message fields for callers; GenerateTaxProjectionList reports errors through its
        /// ref errMsg parameter and only clears WarningMsg.
        /// </summary>
        public string ErrorMsg = "";
        public string WarningMsg = "";
        /// <summary>
        /// Class-level counter; GenerateTaxProjectionList declares its own bool retVal that hides
        /// this field inside that method.
        /// </summary>
        private int retVal = 0;
        /// <summary>
        /// Filled only by the company-code constructor, so it stays empty when the provider
        /// constructor is used.
        /// </summary>
        private string mCompanyCode = string.Empty;
        private TaxProjectionDB objTaxProjectionDB = null;
        public FarPoint.Mvc.Spread.FpSpread FpSpread1 = null;

        /// <summary>
        /// True only after the provider constructor runs; every data-access object in
        /// GenerateTaxProjectionList is then built from provider and dbType instead of
        /// mCompanyCode.
        /// </summary>
        private bool genrateTaxforHRMS { get; set; } = false;
        private string provider = string.Empty;
        private int dbType = 0;

        /// <summary>
        /// Company-code mode: the encrypted CompanyCode from the identity is decrypted with
        /// SylaTec's hash key before any database object is created, because TaxProjectionDB is
        /// opened with the plain code.
        /// </summary>
        public TaxProjectionManager(SpinePayCommon.BO.SpineUserIdentity objSpineUserIdentity)
        {
            this.objSpineUserIdentity = objSpineUserIdentity;
            mCompanyCode = SylaTec.GlobalFunctions.SpineDecrypt(SylaTec.GlobalFunctions.getHashKey(SylaTec.GlobalFunctions._DOTNETCOSNT), objSpineUserIdentity.CompanyCode);
            objTaxProjectionDB = new TaxProjectionDB(mCompanyCode, objSpineUserIdentity);

        }

        /// <summary>
        /// Provider mode: no company code is decrypted, and genrateTaxforHRMS is set so later calls
        /// reuse provider and dbType.
        /// </summary>
        public TaxProjectionManager(string provider, SpinePayCommon.BO.SpineUserIdentity objSpineUserIdentity, int dbType)
        {
            this.provider = provider;
            this.dbType = dbType;
            this.objSpineUserIdentity = objSpineUserIdentity;
            genrateTaxforHRMS = true;
            objTaxProjectionDB = new TaxProjectionDB(this.provider, objSpineUserIdentity, dbType);
        }

        /// <summary>
        /// Returns the projection list, or null when tax limits are missing, no employee qualifies,
        /// one employee fails, or an exception is thrown; errMsg then holds the reason.
        /// totalRecords is not touched here.
        /// </summary>
        public List<TaxProjection> GenerateTaxProjectionList(StandardFilters objStandardFilters, int FromPeriod, int ToPeriod, string MadeOrDec,
                                    bool Reimbursement, string SessionId, bool NegativeTax, bool ProjectWith, bool DispLastProcessData, bool ShowTaxableEmp, bool CurrentEmpWithPAN, bool EmpWithoutPAN,
                                    bool currentLiveEmp, bool currentShowLeft, bool newLiveEmp, bool newLeftEmp, string monthArr
                                    , ref int totalRecords, ref string errMsg, byte TaxRegimeEmp = 2, bool showAdharPanNotLink = false, bool showReportForVariance = false, string taxProjNotes = "")
        {
            try
            {
                bool retVal = false;
                errMsg = string.Empty;
                // Stays false and is passed to GetEmployeeList as its calculate-tax argument.
                bool calculateTax = false;//for calculate tax annually
                bool Consider_affected_emp = false;//for witin month join and left employee
                bool Consider_Not_Process_Month = false;//for month not proess
                bool showGrossUp = false;
                WarningMsg = "";
                SalaryMonthDB objSalaryMonthDB = null;
                // Each of these paired blocks builds the same DAL class through the connection
                // style chosen by the constructor, so both modes reach the same tables.
                if (genrateTaxforHRMS)
                {
                    objSalaryMonthDB = new SalaryMonthDB(provider, dbType);
                }
                else
                {
                    objSalaryMonthDB = new SalaryMonthDB(mCompanyCode);
                }
                AppSetUpDB objAppSetUpDB = null;
                if (genrateTaxforHRMS)
                {
                    objAppSetUpDB = new SpinePayCommon.DAL.AppSetUpDB(provider, dbType);
                }
                else
                {
                    objAppSetUpDB = new SpinePayCommon.DAL.AppSetUpDB(mCompanyCode);
                }

                TaxLimits objTaxLimit = new TaxLimits();
                ExpensesDB objExpensesDB = null;
                if (genrateTaxforHRMS)
                {
                    objExpensesDB = new ExpensesDB(provider, objSpineUserIdentity, dbType);
                }
                else
                {
                    objExpensesDB = new ExpensesDB(mCompanyCode, objSpineUserIdentity);
                }

                int year = SylaTec.CommonFunctions.GetYearFromMnthYear(ToPeriod);
                List<SpinePayCommon.BO.AppSetUp> lstAppsetup = objAppSetUpDB.GetList("TaxProjection");

                // A setting is on only when its SetupValue is exactly "1"; SetupType is compared
                // case-insensitively, and a missing entry counts as off.
                if (lstAppsetup.Where(x => Convert.ToString(x.SetupType??"").ToLower() == "notincludeempmnthnotprocess").Select(x => x.SetupValue).FirstOrDefault() == "1")
                    Consider_Not_Process_Month = true;

                DateTime EmpFromDate = SylaTec.CommonFunctions.GetStartDateOfMonth(FromPeriod);
                DateTime ToDate = DateAndTime.Today.Date;

                // Writes today's date into the caller's filter object, so the change is still
                // visible to the caller after the method returns.
                objStandardFilters.EmpFromDate = DateAndTime.Today.Date;

                if (lstAppsetup.Where(x => Convert.ToString(x.SetupType ?? "").ToLower() == "showgrossup").Select(x => x.SetupValue).FirstOrDefault() == "1")
                    showGrossUp = true;

                // If ToPeriod is the current month-year, the cut-off is today; otherwise it is the
                // first day of the ToPeriod month.
                ToDate = Convert.ToInt32(SylaTec.CommonFunctions.MonthYear(DateTime.Now)) == ToPeriod ? DateTime.Now.Date : SylaTec.CommonFunctions.GetStartDateOfMonth(ToPeriod);


                // When DispLastProcessData is true this whole block is skipped and only the stored
                // results are read back.
                if (DispLastProcessData == false)
                {
                    string errMessage = string.Empty;
                    string weekOff = string.Empty;

                    EmployeeDB objEmployeeDB = null;
                    if (genrateTaxforHRMS)
                    {
                        objEmployeeDB = new EmployeeDB(provider, dbType,"");
                    }
                    else
                    {
                        objEmployeeDB = new EmployeeDB(mCompanyCode);
                    }

                    if (genrateTaxforHRMS)
                    {
                        // Rebuilt with the same arguments the constructor used, so this instance
                        // keeps the connection mode chosen at construction.
                        objTaxProjectionDB = new TaxProjectionDB(provider, objSpineUserIdentity, dbType);
                    }
                    else
                    {
                        objTaxProjectionDB = new TaxProjectionDB(mCompanyCode, objSpineUserIdentity);
                    }

                    // The true argument here is set to false in the retry further down, which
                    // tells apart the two "not generated" messages.
                    DataTable dt = GetEmployeeList(objStandardFilters, calculateTax, ToDate, EmpFromDate, Consider_Not_Process_Month, FromPeriod, ToPeriod, true, CurrentEmpWithPAN, EmpWithoutPAN
                        , currentLiveEmp, currentShowLeft, newLiveEmp, newLeftEmp, monthArr, ref errMsg, showAdharPanNotLink);

                    TaxProjection objTaxProjection = null;

                    Dictionary<string, object> dic = new Dictionary<string, object>();
                    string surcharge = "N";
                    objTaxLimit = null;
                    // Limits are looked up by the year of FromPeriod; without them nothing is
                    // computed and null is returned before any employee is touched.
                    objTaxLimit = objExpensesDB.GetTaxLimit(SylaTec.CommonFunctions.GetYearFromMnthYear(FromPeriod));
                    int currentYear = SylaTec.CommonFunctions.GetYearFromMnthYear(FromPeriod); ;
                    byte taxRegimFY = 0;

                    if (objTaxLimit == null)
                    {
                        errMsg = "Selected financial year is not allowed as Tax Limites are not defined.";
                        return null;
                    }

                    if (dt != null && dt.Rows.Count > 0)
                    {
                        foreach (DataRow dr in dt.Rows)
                        {
                            // Computed under the regime passed in TaxRegimeEmp (default 2); the
                            // variance block below recomputes under a regime chosen from the
                            // result.
                            objTaxProjection = GenerateTaxProjection_2021_NewRegime(System.Convert.ToInt32(dr["emp_code"]), FromPeriod, ToPeriod, MadeOrDec,
                                                    Reimbursement, NegativeTax, ProjectWith, true,TaxRegimeEmp);

                            if (objTaxProjection != null)
                            {
                                objTaxProjection.TransId = SessionId;
                                objTaxProjection.MadeOrDec = MadeOrDec;
                                if (genrateTaxforHRMS)
                                {
                                    // In provider mode the notes come from the already saved
                                    // projection for this employee and period, replacing the
                                    // parameter, and become null when nothing is stored; in
                                    // company-code mode the caller's notes apply to every
                                    // employee.
                                    TaxProjection ta = objTaxProjectionDB.GetItem(objTaxProjection.emp_code, FromPeriod,ToPeriod, "");
                                    taxProjNotes = ta?.taxProjNotes;
                                }
                                objTaxProjection.taxProjNotes = taxProjNotes;
                                string panNo = Convert.ToString(dr["Pan_no_new"]);  
                                byte isAdharLink = Convert.ToByte(Conversion.Val(Convert.ToString(dr["IsAdharPanLink"])));
                                // The stored PAN is decoded only when the with-PAN and without-PAN
                                // filters have the same value; otherwise the raw column value is
                                // used in the check below.
                                if(!string.IsNullOrWhiteSpace(panNo) && CurrentEmpWithPAN == EmpWithoutPAN)
                                {
                                     panNo = GlobalFunctions.dCodePwd(Convert.ToString(dr["Pan_no_new"]),27);
                                }

                                if(objTaxProjection.GrossSalary > 0 && showGrossUp)
                                {
                                    // Uses the tax rate before the PAN check below can replace it.
                                    // Example: TotalTaxPayableAmt 30000 at LastTaxRate 30 gives
                                    // 30000 / 0.7 = 42857.14.
                                    objTaxProjection.GrossUp = (objTaxProjection.TotalTaxPayableAmt/(1-(objTaxProjection.objIncomeTaxComp.LastTaxRate/100)));
                                }

                                // Falls back to the row's TDSRate when the PAN is blank or
                                // "PANNOTAVBL", or when IsAdharPanLink is 0; an unparsable rate
                                // leaves 0, and any employee with no balance tax gets 0.
                                if (!(!string.IsNullOrWhiteSpace(panNo) && !(panNo.ToUpper() == "PANNOTAVBL")) || isAdharLink == 0)
                                {
                                    double lastTaxRate = 0;
                                     double.TryParse(Convert.ToString(dr["TDSRate"]), out lastTaxRate);
                                    objTaxProjection.objIncomeTaxComp.LastTaxRate = objTaxProjection.BalanceTaxAmt == 0 ? 0 : lastTaxRate; //20% TDS rate dedatct if Pan not found
                                }

                                // A return of 1 or more counts as saved; only then is the employee
                                // record updated.
                                if (objTaxProjectionDB.Save(objTaxProjection) >= 1)
                                {
                                    // The same dictionary is reused for every employee, so it is
                                    // cleared before this employee's values are added.
                                    dic.Clear();
                                    dic.Add("TdsRate", objTaxProjection.BalanceTaxAmt == 0 ? 0 : objTaxProjection.objIncomeTaxComp.LastTaxRate);
                                    dic.Add("rem_paid", objTaxProjection.TaxableIncome);
                                    // Example: taxable income of 5,000,001 marks surcharge "Y";
                                    // exactly 5,000,000 stays "N".
                                    if (objTaxProjection.TaxableIncome > 5000000) //Taxable Income is more than 50 lacs
                                    {
                                        surcharge = "Y";
                                    }
                                    else  //Taxable Income is less than 50 lacs
                                    {
                                        surcharge = "N";
                                    }
                                    dic.Add("SurchargeApp", surcharge);
                                    var tdsAmt = objTaxProjection.objIncomeTaxComp.TaxAmt;
                                    // TDS is the larger of computed tax and tax already deducted,
                                    // less the rebate. Example: TaxAmt 12000, TDSDeducted 15000,
                                    // RebateAmt 2000 gives 13000.
                                    if (objTaxProjection.objIncomeTaxComp.TaxAmt < objTaxProjection.TDSDeducted)
                                    {
                                        tdsAmt = objTaxProjection.TDSDeducted;
                                    }
                                    tdsAmt -= objTaxProjection.objIncomeTaxComp.RebateAmt;
                                    dic.Add("TotalTaxPayable", objTaxProjection.objIncomeTaxComp.TotalTaxPayableAmt);
                                    dic.Add("TDSAmt", tdsAmt);
                                    dic.Add("CessAmt", objTaxProjection.objIncomeTaxComp.CessAmt);
                                    dic.Add("HCessAmt", objTaxProjection.objIncomeTaxComp.HCessAmt);
                                    dic.Add("SurchageAmt", objTaxProjection.objIncomeTaxComp.SurchargeAmt);
                                    dic.Add("SurchargeRate", objTaxProjection.objIncomeTaxComp.SurchargeRate);
                                    dic.Add("CessRate", objTaxProjection.objIncomeTaxComp.CessRate);
                                    dic.Add("HCessRate", objTaxProjection.objIncomeTaxComp.HCessRate);
                                    // Stores the sum of the two cess rates alongside the separate
                                    // rates.
                                    dic.Add("TotalCessRate", (objTaxProjection.objIncomeTaxComp.CessRate+objTaxProjection.objIncomeTaxComp.HCessRate));

                                    objEmployeeDB.Save(dic, Convert.ToInt32(dr["emp_code"]), "empinfo");

                                    // For variance reporting, the tax under the regime just used
                                    // is kept, the projection is recomputed under the other
                                    // regime, and the old-minus-new difference is saved to the
                                    // TaxProjection table.
                                    if (showReportForVariance == true)
                                    {
                                        dic.Clear();
                                        if (objTaxProjection.TaxRegimeFY == 0)
                                        {
                                            dic.Add("TaxOnIncome_Old", objTaxProjection.TaxOnIncome_Old);
                                        }
                                        else
                                        {
                                            dic.Add("TaxOnIncome_New", objTaxProjection.TaxOnIncome_New);
                                        }

                                        // Regime 0 switches to 1, and any other value switches to
                                        // 0, so the second pass always fills the key the first
                                        // pass left empty.
                                        taxRegimFY = objTaxProjection.TaxRegimeFY == 0 ? Convert.ToByte(1) : Convert.ToByte(0);

                                        objTaxProjection = null;
                                        objTaxProjection = GenerateTaxProjection_2021_NewRegime(System.Convert.ToInt32(dr["emp_code"]), FromPeriod, ToPeriod, MadeOrDec,
                                                     Reimbursement, NegativeTax, ProjectWith, true, taxRegimFY);
                                        if (objTaxProjection != null)
                                        {
                                            if (taxRegimFY == 0)
                                            {
                                                dic.Add("TaxOnIncome_Old", objTaxProjection.TaxOnIncome_Old);
                                                // dic holds TaxOnIncome_New from the first pass
                                                // here. Example: old 50000 and new 42000 store a
                                                // variance of 8000; the result is negative when the
                                                // new regime costs more.
                                                dic.Add("TaxOnIncome_Var", (objTaxProjection.TaxOnIncome_Old - Conversion.Val(Convert.ToString(dic["TaxOnIncome_New"]))));
                                            }
                                            else
                                            {
                                                dic.Add("TaxOnIncome_New", objTaxProjection.TaxOnIncome_New);
                                                dic.Add("TaxOnIncome_Var", (Conversion.Val(Convert.ToString(dic["TaxOnIncome_Old"])) - objTaxProjection.TaxOnIncome_New));
                                            }
                                            if (dic.Count > 0)
                                            {
                                                // Saved against year1 of the recomputed projection;
                                                // if the recompute returns null, only the first-pass
                                                // figure is lost and the loop goes on.
                                                objTaxProjectionDB.Save(dic, Convert.ToInt32(dr["emp_code"]), objTaxProjection.year1, "TaxProjection");
                                            }
                                        }
                                    }

                                    // Marks success so far; a later failing employee sets it back
                                    // to false and the method returns null even though earlier
                                    // employees stay saved.
                                    retVal = true;
                                }
                                else
                                {
                                    // Removes this employee's projection and stops the loop;
                                    // errMsg names the employee so the caller can locate the row.
                                    objTaxProjectionDB.Delete(System.Convert.ToInt32(dr["emp_code"]));
                                    retVal = false;
                                    errMsg = "Some error occured while generating Tax projection for Employee : " + Convert.ToString(dr["emp_name"]) + " - " + Convert.ToString(dr["emp_t_code"]);
                                    break;
                                }
                            }
                            else
                            {
                                // Same cleanup as a failed save, used when the calculation itself
                                // returned nothing.
                                objTaxProjectionDB.Delete(System.Convert.ToInt32(dr["emp_code"]));
                                retVal = false;
                                errMsg = "Some error occured while generating Tax projection for Employee : " + Convert.ToString(dr["emp_name"]) + " - " + Convert.ToString(dr["emp_t_code"]);
                                break;
                            }
                        }
                    }
                    else
                    {
                        // GetEmployeeList may already have set errMsg; only when it did not is the
                        // list queried again with that argument false. Rows found then mean
                        // employees exist but lack a salary structure.
                        if (errMsg == string.Empty)
                        {
                            dt = null;
                            dt = GetEmployeeList(objStandardFilters, calculateTax, ToDate, EmpFromDate, Consider_Not_Process_Month, FromPeriod, ToPeriod, false, CurrentEmpWithPAN, EmpWithoutPAN
                                                 , currentLiveEmp, currentShowLeft, newLiveEmp, newLeftEmp, monthArr, ref errMsg, showAdharPanNotLink);

                            if (dt != null && dt.Rows.Count > 0)
                                errMsg = "Tax projection not generated as Employee(s) Salary Structure not defined.";
                            else
                                errMsg = "Tax projection not generated as Employee(s) record not found.";
                        }
                    }
                }
                else
                {
                    // Nothing is recomputed, so the read-back below always runs.
                    retVal = true;
                }

                if (retVal)
                {
                    // Reads the saved projections with the same employee filters, applying
                    // ShowTaxableEmp only at this stage.
                    List<TaxProjection> lst = GetList(objStandardFilters, FromPeriod, ToPeriod, string.Empty, ShowTaxableEmp, ref errMsg,CurrentEmpWithPAN, EmpWithoutPAN, currentLiveEmp, currentShowLeft, newLiveEmp,
                                            newLeftEmp, monthArr, showAdharPanNotLink);

                    // A null list with no earlier error gets this message and null is still
                    // returned; a null list with an error falls to the masking branch, whose null
                    // check skips it.
                    if (lst == null && errMsg == string.Empty)
                        errMsg = "No record(s) found for Tax Projection as per last process.";
                    else
                    {
                        bool showAdharPanMasking = false;
                        var lstAppSetup = objAppSetUpDB.GetItem("Masters", "ShowAdharPanWithMasking");
                        // A missing setting gives Val(null) = 0, so masking is off by default.
                        showAdharPanMasking = Convert.ToBoolean(Conversion.Val(lstAppSetup?.SetupValue));

                        if(showAdharPanMasking && lst !=null && lst.Count > 0)
                        {
                            foreach (var item in lst) 
                            {
                                int panLen = item.objEmployee.Pan_no_new?.Length ?? 0;
                                if (!string.IsNullOrWhiteSpace(item.objEmployee.Pan_no_new) && panLen > 4)
                                {
                                    // All but the last four characters become X; for example the
                                    // 10-character "ABCDEFGHIJ" becomes "XXXXXXGHIJ". PANs of four
                                    // characters or fewer are left as they are.
                                    item.objEmployee.Pan_no_new = item.objEmployee.Pan_no_new.Replace(Convert.ToString(item.objEmployee.Pan_no_new).Substring(0, panLen - 4), new String('X', panLen - 4));
                                }
                            }
                        }

                    }

                    return lst;
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged, its message goes to errMsg, and null is returned, so
                // callers cannot tell it apart from other failures except by the text.
                Type type = Type.GetType(MYNAMESPACE);
                errMsg = ex.Message;
                ExceptionHandler.ExceptionLog("Some Error occured while generating tax projection.", ex, type, ExceptionHandler.ExceptionType.Error);
                return null;
            }
        }
    }
}
