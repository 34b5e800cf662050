/*
 * Recomputes an employee's tax projection under one tax regime, on top of the ordinary projection.
 * GenerateTaxProjection_2021_NewRegime first runs GenerateTaxProjection, then takes the regime
 * from its argument or, failing that, from the employee through EmployeeTaxRegime. Under the new
 * regime it zeroes the deduction sections, caps the house-property loss and the standard
 * deduction, and works the taxable figures out again. Under either regime it then takes the tax
 * from that regime's slabs, rounds it as the setup says, and works out the balance and monthly
 * withholding from the credits already on the projection.
 */
using System;
using System.Collections.Generic;
using SylaTec;
using SpinePayCommon.BO;
using SpinePayCommon.BLL;
using SpinePayCommon.DAL;
using DraroTro.BLL;
using DraroTro.BO;
using DraroTro.BO.Tax;
using DraroTro.BO.InvestmentDeclaration;
using DaldeNix.DAL.Tax;

namespace DaldeNix.BLL.Tax
{
    public partial class TaxProjectionManager
    {
        /// <summary>
        /// The projection of GenerateTaxProjection worked out under a tax regime (Finance Act
        /// 2020): TaxRegime 0 is the old regime, 1 the new one and any other value the regime the
        /// employee chose for the financial year of FromPeriod (Taxregime_2021 ... on the
        /// employee). Under the new regime the Chapter VI-A deductions, the house-property loss
        /// and the standard deduction count only as far as GetTaxLimitAsPerNewRegime leaves
        /// their limits; the tax is taken from the regime's slabs. TaxRegimeFY, Taxregime and
        /// TaxOnIncome_Old or TaxOnIncome_New tell the regime used and its tax. Null after a
        /// logged failure.
        /// </summary>
        public TaxProjection GenerateTaxProjection_2021_NewRegime(int emp_code, int FromPeriod, int ToPeriod, string MadeOrDec, bool Reimbursement, bool NegativeTax, bool ProjectWith, bool isProject, byte TaxRegime)
        {
            try
            {
                TaxProjection objTaxProjection = GenerateTaxProjection(emp_code, FromPeriod, ToPeriod, MadeOrDec, Reimbursement, NegativeTax, ProjectWith, isProject);
                if (objTaxProjection == null)
                {
                    return null;
                }

                ExpensesDB objExpensesDB = null;
                AppSetUpDB objAppSetUpDB = null;
                TaxSlabDB objTaxSlabDB = null;
                EmployeeManager objEmpManager = null;
                // Both branches build the same four objects: over the provider when
                // genrateTaxforHRMS is set, and over mCompanyCode otherwise.
                if (genrateTaxforHRMS)
                {
                    objExpensesDB = new ExpensesDB(provider, objSpineUserIdentity, dbType);
                    objAppSetUpDB = new AppSetUpDB(provider, dbType);
                    objTaxSlabDB = new TaxSlabDB(provider, dbType);
                    objEmpManager = new EmployeeManager(provider, objSpineUserIdentity, dbType);
                }
                else
                {
                    objExpensesDB = new ExpensesDB(mCompanyCode, objSpineUserIdentity);
                    objAppSetUpDB = new AppSetUpDB(mCompanyCode);
                    objTaxSlabDB = new TaxSlabDB(mCompanyCode);
                    objEmpManager = new EmployeeManager(objSpineUserIdentity);
                }

                byte regime = TaxRegime;
                // Any TaxRegime value other than Old or New is resolved from the employee record
                // for FromPeriod's year.
                if (regime != Convert.ToByte(CommonConstants.TaxRegime.Old) && regime != Convert.ToByte(CommonConstants.TaxRegime.New))
                {
                    regime = EmployeeTaxRegime(objEmpManager.GetItem(emp_code), FromPeriod);
                }
                // Only New counts as the new regime. Any other byte, including one stored on the
                // employee, is handled as the old regime, though TaxRegimeFY keeps the byte as it
                // is.
                bool isNewRegime = regime == Convert.ToByte(CommonConstants.TaxRegime.New);
                objTaxProjection.TaxRegimeFY = regime;
                objTaxProjection.Taxregime = isNewRegime ? "New Regime" : "Old Regime";

                // Slabs and limits are looked up by the calendar year of FromPeriod's month-year.
                int year = CommonFunctions.GetYearFromMnthYear(FromPeriod);
                List<AppSetUp> objSetup = objAppSetUpDB.GetList(new List<string> { "TaxProjection", "Form16" }, false);
                // The limits go through GetTaxLimitAsPerNewRegime for either regime, so the old
                // regime's tax also uses its result, e.g. m87A.
                TaxLimits objTaxLimits = GetTaxLimitAsPerNewRegime(objExpensesDB.GetTaxLimit(year), regime);

                if (isNewRegime)
                {
                    // The sections are zeroed before the taxable figures are worked out again, so
                    // the new income leaves them out. Under the old regime, the figures from
                    // GenerateTaxProjection stand.
                    objTaxProjection.sec80C = 0;
                    objTaxProjection.sec80CCC = 0;
                    objTaxProjection.sec80CCD1B = 0;
                    objTaxProjection.sec80CCD1B_DT = 0;
                    objTaxProjection.sec80CCF = 0;
                    objTaxProjection.sec80CCG = 0;
                    objTaxProjection.sec80D = 0;
                    objTaxProjection.sec80DD = 0;
                    objTaxProjection.sec80DD1B = 0;
                    objTaxProjection.sec80DDB = 0;
                    objTaxProjection.sec80E = 0;
                    objTaxProjection.sec80EE = 0;
                    objTaxProjection.sec80EEA = 0;
                    objTaxProjection.sec80EEB = 0;
                    objTaxProjection.sec80G = 0;
                    objTaxProjection.sec80GG = 0;
                    objTaxProjection.sec80GGC = 0;
                    objTaxProjection.sec80TTA = 0;
                    objTaxProjection.sec80TTB = 0;
                    objTaxProjection.sec80U = 0;
                    // Each value is kept only up to the regime's limit, e.g. a standard deduction
                    // of 60000 against a limit of 40000 becomes 40000.
                    objTaxProjection.LossFromHouseProperty = Math.Min(objTaxProjection.LossFromHouseProperty, objTaxLimits.mLOSSHP99);
                    objTaxProjection.StandardDeduction = Math.Min(objTaxProjection.StandardDeduction, objTaxLimits.StandardDed);

                    objTaxProjection.TaxableSalary = CalculateTaxableSalary(objTaxProjection);
                    // Taxable income is rounded to whole units, and when IncRoundRs10 is not "0"
                    // it is then passed to roundRupee with that setting as a number.
                    objTaxProjection.TaxableIncome = CommonFunctions.RoundOff(CalculateTaxableIncome(objTaxProjection), 0);
                    if (AppSetUpManager.GetSetupValue(objSetup, "IncRoundRs10") != "0")
                    {
                        objTaxProjection.TaxableIncome = CommonFunctions.roundRupee(objTaxProjection.TaxableIncome, Convert.ToInt32(AppSetUpManager.GetSetupValue(objSetup, "IncRoundRs10")));
                    }
                    objTaxProjection.Deduction6A = CalculateDeduction6A(objTaxProjection);
                }

                List<TaxSlab> lstTaxSlab = objTaxSlabDB.GetList(year, regime);
                // Without tax info on the projection, an empty TaxInfo is used, so the gender, age
                // and residence flags take their defaults.
                TaxInfo objTaxInfo = objTaxProjection.objTaxInfo ?? new TaxInfo();
                IncomeTaxComp objIncomeTaxComp = null;
                // From FromPeriod 202504 on, the whole TaxInfo goes to CalculateIncomeTax_2025_26.
                // Earlier periods pass the four flags one by one to CalculateIncomeTax.
                if (FromPeriod >= 202504)
                {
                    objIncomeTaxComp = CalculateIncomeTax_2025_26(objTaxProjection.TaxableIncome, lstTaxSlab, objTaxInfo, FromPeriod, objTaxProjection.TDSOnOtherIncome, objTaxProjection.TDSByEmployer, objTaxLimits.m87A, regime);
                }
                else
                {
                    objIncomeTaxComp = CalculateIncomeTax(objTaxProjection.TaxableIncome, lstTaxSlab, objTaxInfo.IsWoman, objTaxInfo.IsSeniorCitizen, objTaxInfo.IsSuperSeniorCitizen, objTaxInfo.IsNRI, FromPeriod, objTaxProjection.TDSOnOtherIncome, objTaxProjection.TDSByEmployer, objTaxLimits.m87A, regime);
                }
                // With TdsRndOff set to anything but "0", the total tax goes through roundRupee
                // with that number; otherwise it is rounded to whole units.
                if (AppSetUpManager.GetSetupValue(objSetup, "TdsRndOff") != "0")
                {
                    objIncomeTaxComp.TotalTaxPayableAmt = CommonFunctions.roundRupee(objIncomeTaxComp.TotalTaxPayableAmt, Convert.ToInt32(AppSetUpManager.GetSetupValue(objSetup, "TdsRndOff")));
                }
                else
                {
                    objIncomeTaxComp.TotalTaxPayableAmt = CommonFunctions.RoundOff(objIncomeTaxComp.TotalTaxPayableAmt, 0);
                }
                // The TDS already deducted month by month does not depend on the regime.
                objIncomeTaxComp.TDSMonthly = objTaxProjection.objIncomeTaxComp?.TDSMonthly;
                // The earlier balance liability is kept, or 0 when the first projection had no tax
                // computation.
                objIncomeTaxComp.BalTaxLiability = objTaxProjection.objIncomeTaxComp == null ? 0 : objTaxProjection.objIncomeTaxComp.BalTaxLiability;
                // The new computation replaces the earlier one on the projection, and its total
                // becomes the projection's total tax.
                objTaxProjection.objIncomeTaxComp = objIncomeTaxComp;
                objTaxProjection.TotalTaxPayableAmt = objIncomeTaxComp.TotalTaxPayableAmt;

                // The balance and the monthly withholding as GenerateTaxProjection works them out.
                objTaxProjection.BalanceTaxAmt = objTaxProjection.TotalTaxPayableAmt - (Math.Abs(objTaxProjection.TDSDeducted + objTaxProjection.objPreviousJobSalary.Tds + objTaxProjection.TDSRefund + objTaxProjection.TDSOnOtherIncome + objTaxProjection.TDSByEmployer + objTaxProjection.ReliefSec89));
                // Trace: a tax of 50000 less 20000 TDS deducted and 5000 previous-job TDS leaves
                // 25000. When the balance is negative and NegativeTax is set, only TDSDeducted is
                // counted: a tax of 10000 with 8000 deducted and 5000 previous-job TDS gives
                // -3000, then 2000. Without NegativeTax, a negative balance becomes 0.
                if (objTaxProjection.BalanceTaxAmt < 0 && NegativeTax)
                {
                    objTaxProjection.BalanceTaxAmt = objTaxProjection.TotalTaxPayableAmt - Math.Abs(objTaxProjection.TDSDeducted);
                }
                else if (objTaxProjection.BalanceTaxAmt < 0 && !NegativeTax)
                {
                    objTaxProjection.BalanceTaxAmt = 0;
                }
                // The monthly amount stays 0 unless both the balance and SalaryMonth are positive,
                // which also keeps the division away from zero months.
                objTaxProjection.MonthlyBalanceTax = 0;
                if (objTaxProjection.BalanceTaxAmt > 0 && objTaxProjection.SalaryMonth > 0)
                {
                    // For example, 25000 over 4 salary months is 6250. The two rounding steps run
                    // only when TdsRndOff is set; otherwise the quotient keeps its decimals.
                    objTaxProjection.MonthlyBalanceTax = objTaxProjection.BalanceTaxAmt / objTaxProjection.SalaryMonth;
                    if (AppSetUpManager.GetSetupValue(objSetup, "TdsRndOff") != "0")
                    {
                        objTaxProjection.MonthlyBalanceTax = CommonFunctions.roundRupee(objTaxProjection.MonthlyBalanceTax, Convert.ToInt32(AppSetUpManager.GetSetupValue(objSetup, "TdsRndOff")));
                        objTaxProjection.MonthlyBalanceTax = CommonFunctions.RoundOff(objTaxProjection.MonthlyBalanceTax, 0);
                    }
                }

                // Only the field for the regime used is written; the other keeps whatever
                // GenerateTaxProjection set.
                if (isNewRegime)
                    objTaxProjection.TaxOnIncome_New = objTaxProjection.TotalTaxPayableAmt;
                else
                    objTaxProjection.TaxOnIncome_Old = objTaxProjection.TotalTaxPayableAmt;
                return objTaxProjection;
            }
            catch (Exception ex)
            {
                // Any failure here is logged and null is returned. A null from
                // GenerateTaxProjection also returns null above, without a log entry from this
                // method.
                ExceptionHandler.ExceptionLog("Failed to Generate TaxProjection as per tax regime.", ex, Type.GetType(MYNAMESPACE), ExceptionHandler.ExceptionType.Error);
                return null;
            }
        }

        /// <summary>
        /// The regime the employee chose for the financial year that starts in FromPeriod's year
        /// (Taxregime_2021 for 2020-21 ... Taxregime_2627 for 2026-27); old regime before 2020-21
        /// or without an employee.
        /// </summary>
        private static byte EmployeeTaxRegime(Employee objEmp, int FromPeriod)
        {
            if (objEmp == null)
            {
                return Convert.ToByte(CommonConstants.TaxRegime.Old);
            }
            // Switches on the calendar year of FromPeriod and returns the stored byte unchanged;
            // the caller treats anything but New as the old regime.
            switch (CommonFunctions.GetYearFromMnthYear(FromPeriod))
            {
                case 2020: return objEmp.Taxregime_2021;
                case 2021: return objEmp.Taxregime_2122;
                case 2022: return objEmp.Taxregime_2223;
                case 2023: return objEmp.Taxregime_2324;
                case 2024: return objEmp.Taxregime_2425;
                case 2025: return objEmp.Taxregime_2526;
                case 2026: return objEmp.Taxregime_2627;
                default: return Convert.ToByte(CommonConstants.TaxRegime.Old);
            }
        }
    }
}
