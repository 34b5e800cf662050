/*
 * Computes income tax and withholding for a salary tax projection. CalculateTDSAmount picks the
 * employee's regime for the tax year that FromPeriod starts, loads that year's slabs and limits,
 * works out the woman, senior, super senior and NRI flags, and sends periods from 202504 to
 * CalculateIncomeTax_2025_26 and earlier ones to CalculateIncomeTax. The 2025-26 routine taxes
 * income slab by slab, then applies the 87A rebate, surcharge with relief, cess, an optional
 * rounding setup and new-regime marginal relief. It also builds a readable slab-wise note. The
 * private helpers build gross salary, taxable salary, deductions and house property loss from a
 * TaxProjection and from expense rows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;

using SpinePayCommon.BO;
using SpinePayCommon.BLL;
using DraroTro.BO;
using DraroTro.BO.Tax;
using DraroTro.BO.Salary.ListView;
using DraroTro.DAL;
using SpinePayCommon.DAL;
using DaldeNix.DAL.Tax;

namespace DaldeNix.BLL.Tax
{
    #region Public Class ProjectionManager
    
    /// <summary>
    /// This class handles all Tax Projection and IT Return computation related options
    /// This method is driven by business rules built into Salary Process
    /// </summary>
    public partial class TaxProjectionManager
    {
        /// <summary>
        /// This method calculates Tax on Taxable Income and any Tax Rebates.
        /// BE SURE Taxable Income & the Tax Slabs are For the same Tax Year !!
        /// In addition to Tax Slabs and Taxable Income, set the Sex, Age, Rebate limits etc. 
        /// Applicable Surcharge will only be calculated if the Tax Slab passed has both Surcharge Rates in it
        /// </summary>
        /// <param name="taxableIncome"></param>
        /// <param name="objTaxSlabList"></param>
        /// <param name="FromPeriod"></param>
        /// <param name="TdsOnOtherIncome"></param>
        /// <param name="TDSPaidByEmployer"></param>
        /// <returns></returns>
        public IncomeTaxComp CalculateIncomeTax_2025_26(double taxableIncome, List<TaxSlab> objTaxSlabList, TaxInfo taxInfo, int FromPeriod, double TdsOnOtherIncome = 0, double TDSPaidByEmployer = 0, double rebateLimit = 2500.00, byte regimeRType = (byte)0)
        {
            IncomeTaxComp objIncomeTaxComp = new IncomeTaxComp();
            StringBuilder sb = new StringBuilder();
            // Reused across each slab: first the income above the slab start, then capped to the
            // slab width, and finally overwritten with the tax for that slab.
            double dblTaxableIncome = 0.0;
            double dblSlabFrom = 0.0;
            // Running total of slab tax across all slabs the income reaches.
            double dblTaxOnIncome = 0.0;
            // These three rates keep the values of the last slab the income reaches, and surcharge
            // and cess later use them.
            double dblSurchargeRate = 0.0;
            double dblCessRate = 0.0;
            double dblHCessRate = 0.0;
            double dblTaxOnAmount = 0.0;

            // The note starts with the income heading only when the income is positive.
            if (taxableIncome > 0)
            {
                sb.AppendLine("Taxable Income   :   " + formatNumber(taxableIncome, true, true));
            }
            // With a null slab list, the method returns a new IncomeTaxComp with no amounts set
            // and no note.
            if (objTaxSlabList != null)
            {
                foreach (TaxSlab objTaxSlab in objTaxSlabList)
                {
                    // The slab is copied so that the age adjustments below change only this copy
                    // and never the objects in the list passed in.
                    TaxSlab objCTaxSlab = new TaxSlab();

                    objCTaxSlab.SrNo = objTaxSlab.SrNo;
                    objCTaxSlab.IncomeFrom = objTaxSlab.IncomeFrom;
                    objCTaxSlab.IncomeTo = objTaxSlab.IncomeTo;
                    objCTaxSlab.Rate = objTaxSlab.Rate;
                    objCTaxSlab.Surcharge = objTaxSlab.Surcharge;
                    objCTaxSlab.f_year = objTaxSlab.f_year;
                    objCTaxSlab.t_year = objTaxSlab.t_year;
                    objCTaxSlab.Cess = objTaxSlab.Cess;
                    objCTaxSlab.HCess = objTaxSlab.HCess;

                    // check super senior citizen

                    // Check for Senior Citizens
                    if (taxInfo.IsSeniorCitizen && !taxInfo.IsSuperSeniorCitizen && objCTaxSlab.IncomeTo == 250000 && regimeRType == 0)
                    {
                        // Under regime 0, a senior who is not a super senior gets a first slab
                        // ending at 250000 widened to 300000, which adds 50000 to the band it
                        // covers.
                        objCTaxSlab.IncomeTo = objCTaxSlab.IncomeTo + 50000;
                    }

                    if (taxInfo.IsSuperSeniorCitizen && objCTaxSlab.IncomeTo == 250000 && regimeRType == 0)
                    {
                        // A super senior under regime 0 gets the first slab ending at 250000
                        // widened to 500000.
                        objCTaxSlab.IncomeTo = objCTaxSlab.IncomeTo + 250000;
                    }

                    if (taxInfo.IsSeniorCitizen && !taxInfo.IsSuperSeniorCitizen && objCTaxSlab.IncomeFrom == 250001 && regimeRType == 0)
                    {
                        // The slab starting at 250001 moves to 300001, so it begins right after
                        // the widened first slab and no income is taxed twice.
                        objCTaxSlab.IncomeFrom = objCTaxSlab.IncomeFrom + 50000;
                    }

                    if (taxInfo.IsSuperSeniorCitizen && objCTaxSlab.IncomeFrom == 250001 && regimeRType == 0)
                    {
                        // For a super senior the slab starting at 250001 is skipped, because its
                        // lower part is now inside the widened first slab.
                        continue;
                    }

                    // The loop does not stop at the first slab above the income. It checks every
                    // slab, so the last matching slab in list order supplies the rates and Last*
                    // values.
                    dblSlabFrom = objCTaxSlab.IncomeFrom;

                    dblTaxOnAmount = 0.0;

                    if (dblSlabFrom <= taxableIncome)
                    {
                        // This is the income above the slab start. For example, income 600000 in a
                        // slab from 500001 gives 99999.
                        dblTaxableIncome = taxableIncome - dblSlabFrom;

                        sb.AppendLine();

                        // If the income runs past this slab, only the slab width is taxed here,
                        // and the rest goes to later slabs.
                        if (dblTaxableIncome > (objCTaxSlab.IncomeTo - objCTaxSlab.IncomeFrom))
                        {
                            // The amount shown counts both ends of the range, except for a slab
                            // starting at 0. For example, a slab of 250001 to 500000 shows 250000.
                            dblTaxOnAmount = objCTaxSlab.IncomeFrom == 0 ? (objCTaxSlab.IncomeTo - objCTaxSlab.IncomeFrom) : objCTaxSlab.IncomeTo - objCTaxSlab.IncomeFrom + 1;
                            dblTaxableIncome = (objCTaxSlab.IncomeTo - objCTaxSlab.IncomeFrom);
                        }
                        else
                        {
                            // For a partly used slab the amount shown adds 1 back to the count of
                            // rupees, matching the +1 in the tax formula below.
                            dblTaxOnAmount = dblTaxableIncome + 1;
                        }

                        sb.Append("    Slab From    :    " + formatNumber(objCTaxSlab.IncomeFrom, true, false) + "    To    " + formatNumber(objCTaxSlab.IncomeTo, true, false));

                        sb.Append("    Tax on amount    :    " + formatNumber(dblTaxOnAmount, true, false) + "    Rate    :    " + formatNumber(objCTaxSlab.Rate, true, false) + " %    ");

                        // No tax for Women Rule changed
                        if (taxInfo.IsWoman && !taxInfo.IsSeniorCitizen && objCTaxSlab.IncomeTo == 150000 && (taxInfo.IsSeniorCitizen && objCTaxSlab.IncomeTo == 150000 && regimeRType == 0))
                        {
                            dblTaxableIncome = ((dblTaxableIncome + 1) * 0 / 100.00);
                        }
                        else
                        {
                            // Tax is (amount + 1) × rate / 100. For example, 99999 above 500001 at
                            // 20% gives 100000 × 20 / 100 = 20000.
                            dblTaxableIncome = ((dblTaxableIncome + 1) * objCTaxSlab.Rate / 100.00);
                        }

                        sb.Append("    Tax    :    " + formatNumber(dblTaxableIncome, true, true));
                        // LastIncomeSlab is the income level where the top slab starts taxing.
                        // LastTaxCharged is set before this slab's tax is added, so it holds the
                        // tax on income up to that level, which the surcharge relief needs.
                        objIncomeTaxComp.LastIncomeSlab = objCTaxSlab.IncomeFrom - 1;
                        objIncomeTaxComp.LastTaxCharged = dblTaxOnIncome;

                        objIncomeTaxComp.LastTaxRate = objCTaxSlab.Rate;

                        dblTaxOnIncome += dblTaxableIncome;

                        // Surcharge and cess rates come from the slab, so a slab list without them
                        // yields no surcharge or cess.
                        dblSurchargeRate = objCTaxSlab.Surcharge;
                        dblCessRate = objCTaxSlab.Cess;
                        dblHCessRate = objCTaxSlab.HCess;
                    }
                }

                sb.AppendLine();

                // For an NRI the slab tax and rate are zeroed, so the rebate, surcharge and cess
                // that follow all work from zero tax.
                if (taxInfo.IsNRI)
                {
                    dblTaxOnIncome = 0;
                    objIncomeTaxComp.LastTaxRate = 0;
                    objIncomeTaxComp.SlabwiseCalCNote = string.Empty;
                }

                // Surcharge and then cess are compounded onto the top slab rate here, before any
                // rebate or relief. The rate therefore reflects the top slab even when the rebate
                // wipes out the tax.
                objIncomeTaxComp.LastTaxRate = objIncomeTaxComp.LastTaxRate + objIncomeTaxComp.LastTaxRate * dblSurchargeRate / 100;
                objIncomeTaxComp.LastTaxRate = objIncomeTaxComp.LastTaxRate + objIncomeTaxComp.LastTaxRate * (dblCessRate + dblHCessRate) / 100;

                // Tax is rounded to whole rupees, and the working total takes the rounded value so
                // every later step uses the same figure as TaxAmt.
                objIncomeTaxComp.TaxAmt = SylaTec.CommonFunctions.RoundOff(dblTaxOnIncome, 0);
                dblTaxOnIncome = objIncomeTaxComp.TaxAmt;

                // Rebate u/s 87A
                if (taxableIncome <= (regimeRType == 1 ? 1200000 : 500000))
                {
                    // The rebate applies only up to 1200000 under regime 1 and 500000 otherwise.
                    // Above that threshold there is no gradual rebate; regime 1 gets marginal
                    // relief further down instead.
                    double mLimit = 0;

                    if (regimeRType == 1)
                    {
                        // Regime 1 uses this fixed cap and ignores the rebateLimit argument.
                        mLimit = 62400.00;

                        objIncomeTaxComp.RebateAmt = Math.Min(dblTaxOnIncome, mLimit);
                    }
                    else if (regimeRType == 0)
                    {
                        // Regime 0 takes its cap from rebateLimit, which CalculateTDSAmount fills
                        // from the year's m87A limit. Any other regime value leaves RebateAmt as
                        // it was.
                        objIncomeTaxComp.RebateAmt = Math.Min(dblTaxOnIncome, rebateLimit);
                    }

                    if (objIncomeTaxComp.RebateAmt > 0)
                    {
                        // The rebate is never more than the tax, so tax after rebate bottoms out
                        // at 0. For example, 12500 tax with a 12500 cap leaves 0.
                        dblTaxOnIncome -= objIncomeTaxComp.RebateAmt;
                    }

                    // The rebate is rounded only after it has been subtracted, so a fractional cap
                    // reduces tax by the unrounded amount.
                    objIncomeTaxComp.RebateAmt = SylaTec.CommonFunctions.RoundOff(objIncomeTaxComp.RebateAmt, 0);
                }
                else
                {
                    objIncomeTaxComp.RebateAmt = 0;
                }


                // Calculate Surcharge and Cess only if there is income tax to be paid and if Surcharge and Cess is applicable to this Slab (as per ITD Rules)
                if ((dblTaxOnIncome > 0) && (dblSurchargeRate > 0))
                {
                    if (dblSurchargeRate > 0)
                    {
                        // The surcharge is capped at the income above LastIncomeSlab, less the
                        // extra tax on that income. For example, if the top slab starts at
                        // 5000001, income is 5010000 and the tax on the 10000 above 5000000 is
                        // 3000, the surcharge can be at most 7000.
                        objIncomeTaxComp.SurchargeAmt = SylaTec.CommonFunctions.RoundOff(Math.Min(dblTaxOnIncome * dblSurchargeRate / 100, taxableIncome - objIncomeTaxComp.LastIncomeSlab - (dblTaxOnIncome - objIncomeTaxComp.LastTaxCharged)), 0);

                        // When the cap bites at 15%, 10% of the tax up to the threshold is added
                        // back as the lower-tier surcharge on that part. The result never goes
                        // beyond the full 15%.
                        if (dblSurchargeRate == 15 && (dblTaxOnIncome * dblSurchargeRate / 100) > objIncomeTaxComp.SurchargeAmt)
                        {
                            if (objIncomeTaxComp.SurchargeAmt + objIncomeTaxComp.LastTaxCharged * 10 / 100 < (dblTaxOnIncome * dblSurchargeRate / 100))
                            {
                                objIncomeTaxComp.SurchargeAmt = objIncomeTaxComp.SurchargeAmt + (objIncomeTaxComp.LastTaxCharged * 10 / 100);
                            }
                            else
                            {
                                objIncomeTaxComp.SurchargeAmt = (dblTaxOnIncome * dblSurchargeRate / 100);
                            }
                        }
                        else if (dblSurchargeRate == 25 && (dblTaxOnIncome * dblSurchargeRate / 100) > objIncomeTaxComp.SurchargeAmt)
                        {
                            // The same relief at 25% adds back 15% of the tax up to the threshold,
                            // limited to the full 25%.
                            if (objIncomeTaxComp.SurchargeAmt + objIncomeTaxComp.LastTaxCharged * 15 / 100 < (dblTaxOnIncome * dblSurchargeRate / 100))
                            {
                                objIncomeTaxComp.SurchargeAmt = objIncomeTaxComp.SurchargeAmt + (objIncomeTaxComp.LastTaxCharged * 15 / 100);
                            }
                            else
                            {
                                objIncomeTaxComp.SurchargeAmt = (dblTaxOnIncome * dblSurchargeRate / 100);
                            }
                        }
                        else if (dblSurchargeRate == 37 && (dblTaxOnIncome * dblSurchargeRate / 100) > objIncomeTaxComp.SurchargeAmt)
                        {
                            // The same relief at 37% adds back 25% of the tax up to the threshold,
                            // limited to the full 37%.
                            if (objIncomeTaxComp.SurchargeAmt + objIncomeTaxComp.LastTaxCharged * 25 / 100 < (dblTaxOnIncome * dblSurchargeRate / 100))
                            {
                                objIncomeTaxComp.SurchargeAmt = objIncomeTaxComp.SurchargeAmt + (objIncomeTaxComp.LastTaxCharged * 25 / 100);
                            }
                            else
                            {
                                objIncomeTaxComp.SurchargeAmt = (dblTaxOnIncome * dblSurchargeRate / 100);
                            }
                        }

                        objIncomeTaxComp.SurchargeAmt = SylaTec.CommonFunctions.RoundOff(objIncomeTaxComp.SurchargeAmt, 0);
                    }
                }

                if ((dblTaxOnIncome > 0) && (dblCessRate + dblHCessRate > 0))
                {
                    if (dblCessRate + dblHCessRate > 0)
                    {
                        // Cess is charged on tax plus surcharge, and each part is rounded
                        // separately. For example, tax 100000 with surcharge 10000 at 4% gives
                        // 4400.
                        objIncomeTaxComp.CessAmt = SylaTec.CommonFunctions.RoundOff(((dblTaxOnIncome + objIncomeTaxComp.SurchargeAmt) * dblCessRate / 100), 0);
                        objIncomeTaxComp.HCessAmt = SylaTec.CommonFunctions.RoundOff(((dblTaxOnIncome + objIncomeTaxComp.SurchargeAmt) * dblHCessRate / 100), 0);
                        objIncomeTaxComp.TotalCessAmt = objIncomeTaxComp.CessAmt + objIncomeTaxComp.HCessAmt;
                    }
                }
                // If the cess block was skipped, TotalCessAmt keeps whatever value the object
                // already had.
                objIncomeTaxComp.TotalTaxPayableAmt = dblTaxOnIncome + objIncomeTaxComp.SurchargeAmt + objIncomeTaxComp.TotalCessAmt;

                if (dblTaxOnIncome > 0)
                {
                    // The effective rates are back-calculated from the rounded amounts, and the
                    // projection stores them with the employee. They stay 0 when tax after the
                    // rebate is zero, which also avoids dividing by zero.
                    objIncomeTaxComp.SurchargeRate = SylaTec.CommonFunctions.RoundOff(objIncomeTaxComp.SurchargeAmt / dblTaxOnIncome * 100, 4);
                    objIncomeTaxComp.CessRate = SylaTec.CommonFunctions.RoundOff(objIncomeTaxComp.CessAmt / (dblTaxOnIncome + objIncomeTaxComp.SurchargeAmt) * 100, 4);
                    objIncomeTaxComp.HCessRate = SylaTec.CommonFunctions.RoundOff(objIncomeTaxComp.HCessAmt / (dblTaxOnIncome + objIncomeTaxComp.SurchargeAmt) * 100, 4);
                }

                // round off total Tax if setup exists
                if (objIncomeTaxComp.TotalTaxPayableAmt > 0 && (dblCessRate + dblHCessRate > 0))
                {
                    // The rounding setup is read only when there is payable tax and a cess rate.
                    // genrateTaxforHRMS decides which AppSetUpManager constructor is used.
                    AppSetUpManager objAppSetUpMgr = null;

                    if (genrateTaxforHRMS)
                    {
                        objAppSetUpMgr = new AppSetUpManager(provider, objSpineUserIdentity, dbType);
                    }
                    else
                    {
                        objAppSetUpMgr = new AppSetUpManager(objSpineUserIdentity);
                    }

                    AppSetUp objAppSetUp = objAppSetUpMgr.GetItem("Form16", "TdsRndOff");

                    if (objAppSetUp != null)
                    {
                        // A value of "0" turns rounding off. Any other value is parsed as an
                        // integer for roundRupee, and a non-numeric value makes Convert.ToInt32
                        // throw a FormatException.
                        if (objAppSetUp.SetupValue != "0")
                        {
                            double dblTotalTax = objIncomeTaxComp.TotalTaxPayableAmt;

                            objIncomeTaxComp.TotalTaxPayableAmt = SylaTec.CommonFunctions.roundRupee(objIncomeTaxComp.TotalTaxPayableAmt, Convert.ToInt32(objAppSetUp.SetupValue));

                            // The rounding difference is folded into CessAmt, so tax + surcharge +
                            // cess still equals the rounded total. For example, if rounding adds
                            // 2, CessAmt grows by 2.
                            objIncomeTaxComp.CessAmt = objIncomeTaxComp.CessAmt + (objIncomeTaxComp.TotalTaxPayableAmt - dblTotalTax);
                            objIncomeTaxComp.TotalCessAmt = objIncomeTaxComp.CessAmt + objIncomeTaxComp.HCessAmt;
                        }
                    }
                }

                // Marginal Relief
                if (regimeRType == 1 && taxableIncome > 1200000 && taxableIncome <= 1270588.2)
                {
                    // Regime 1 just above 1200000 limits slab tax to the income over 1200000. For
                    // example, at income 1250000 a slab tax of 65000 becomes 50000.
                    objIncomeTaxComp.TaxAmt = Math.Min(objIncomeTaxComp.TaxAmt, taxableIncome - 1200000);
                    // Cess is recomputed at a fixed 4% with no HCess. Surcharge is left out of
                    // this total, and Math.Round here uses round-half-to-even.
                    objIncomeTaxComp.CessAmt = Math.Round(objIncomeTaxComp.TaxAmt * 4 / 100, 0);
                    objIncomeTaxComp.HCessAmt = 0;
                    objIncomeTaxComp.TotalCessAmt = objIncomeTaxComp.CessAmt + objIncomeTaxComp.HCessAmt;
                    objIncomeTaxComp.TotalTaxPayableAmt = objIncomeTaxComp.TaxAmt + objIncomeTaxComp.TotalCessAmt;

                    // Relief is the rounded slab tax less the limited tax, and it is written into
                    // the note in brackets.
                    double marginalReliefAmt = dblTaxOnIncome - objIncomeTaxComp.TaxAmt;

                    sb.AppendLine(" Marginal Relief Amount  : (" + formatNumber(marginalReliefAmt, true, true) + ")");
                    sb.AppendLine();
                }

                sb.AppendLine("  <b>  Total Tax Before Cess    :    " + formatNumber(objIncomeTaxComp.TaxAmt, true, true) + " </b> ");
                // The note is kept empty for an NRI, even though the lines were built above.
                objIncomeTaxComp.SlabwiseCalCNote = taxInfo.IsNRI ? string.Empty : sb.ToString();
            }

            return objIncomeTaxComp;
        }

        /// <summary>
        /// FromPeriod is a yyyymm value. A tax year normally starts in April, or in March when
        /// TaxMarchToFeb is set, and a period that matches no start month leaves regimeRType at 0.
        /// </summary>
        public IncomeTaxComp CalculateTDSAmount(SalaryProcessEmployeeListView objEmpListView, double taxableIncome, int FromPeriod, bool TaxMarchToFeb = false)
        {
            IncomeTaxComp objIncomeTaxComp = null;
            Employee objModEmployee = new Employee();

            TaxSlabDB objTaxSlabDB = new TaxSlabDB(mCompanyCode);

            ExpensesDB objExpensesDP = new ExpensesDB(mCompanyCode, objSpineUserIdentity);

            byte regimeRType = 0;

            if (FromPeriod == 202004 || (TaxMarchToFeb && FromPeriod == 202003))
            {
                regimeRType = (byte)objEmpListView.Taxregime_2021;
            }
            else if (FromPeriod == 202104 || (TaxMarchToFeb && FromPeriod == 202103))
            {
                regimeRType = (byte)objEmpListView.Taxregime_2122;
            }
            else if (FromPeriod == 202204 || (TaxMarchToFeb && FromPeriod == 202203))
            {
                regimeRType = (byte)objEmpListView.Taxregime_2223;
            }
            else if (FromPeriod == 202304 || (TaxMarchToFeb && FromPeriod == 202303))
            {
                regimeRType = (byte)objEmpListView.Taxregime_2324;
            }
            else if (FromPeriod == 202404 || (TaxMarchToFeb && FromPeriod == 202403))
            {
                regimeRType = (byte)objEmpListView.Taxregime_2425;
            }
            else if (FromPeriod == 202504 || (TaxMarchToFeb && FromPeriod == 202503))
            {
                regimeRType = (byte)objEmpListView.Taxregime_2526;
            }
            else if (FromPeriod == 202604 || (TaxMarchToFeb && FromPeriod == 202603))
            {
                regimeRType = (byte)objEmpListView.Taxregime_2627;
            }


            // Slabs are loaded for the year taken from the period and the chosen regime, and the
            // year's limits supply the 87A cap.
            List<TaxSlab> objTaxSlabList = objTaxSlabDB.GetList(SylaTec.CommonFunctions.GetYearFromMnthYear(FromPeriod), regimeRType);

            TaxLimits taxlimit = objExpensesDP.GetTaxLimit(SylaTec.CommonFunctions.GetYearFromMnthYear(FromPeriod));

            objModEmployee.sex = objEmpListView.sex;
            objModEmployee.do_birth = objEmpListView.do_birth;

            // Sex must not be null, because ToUpper is called on it. Only "F", in any case, marks
            // a woman.
            bool mWoman = objModEmployee.sex.ToUpper() == "F";
            bool mSeniorCitizen = IsSeniorCitizen(FromPeriod, objModEmployee.do_birth);
            bool mSuperSeniorCitizen = IsSuperSeniorCitizen(FromPeriod, objModEmployee.do_birth);
            bool mNRI = objEmpListView.IsNRI;

            // Periods from 202504 on, or 202503 under March-to-February, use the TaxInfo-based
            // calculation. Earlier periods go to CalculateIncomeTax with the flags passed one by
            // one.
            if (FromPeriod >= 202504 || (TaxMarchToFeb && FromPeriod >= 202503))
            {
                TaxInfo taxInfo = new TaxInfo();

                taxInfo.IsWoman = mWoman;
                taxInfo.IsSeniorCitizen = mSeniorCitizen;
                taxInfo.IsSuperSeniorCitizen = mSuperSeniorCitizen;
                taxInfo.IsNRI = mNRI;

                objIncomeTaxComp = CalculateIncomeTax_2025_26(taxableIncome, objTaxSlabList, taxInfo, FromPeriod, 0, 0, taxlimit.m87A, regimeRType);
            }
            else
            {
                objIncomeTaxComp = CalculateIncomeTax(taxableIncome, objTaxSlabList, mWoman, mSeniorCitizen, mSuperSeniorCitizen, mNRI, FromPeriod, 0, 0, taxlimit.m87A, regimeRType);

            }
            return objIncomeTaxComp;
        }
        /// <summary>
        /// This gives the compounded withholding rate. The tax calculation has already applied
        /// surcharge to the last slab rate, then cess to that result, in LastTaxRate. For example,
        /// 30 with 10 and 4 gives 34.32.
        /// </summary>
        public double CalculateTDSRate(IncomeTaxComp objIncomeTaxComp)
        {
            double dblTaxRate = 0.0;

            dblTaxRate = objIncomeTaxComp.LastTaxRate;

            return dblTaxRate;
        }

        /// <summary>
        /// This method determines age of employee and checks if person is oldie
        /// </summary>
        /// <param name="mFromPeriod"></param>
        /// <param name="do_birth"></param>
        /// <returns></returns>
        public bool IsSeniorCitizen(int mFromPeriod, DateTime? do_birth)
        {
            // The senior age threshold is 60 for years from 2011 and 65 before that.
            int age = 0;
            if (SylaTec.CommonFunctions.GetYearFromMnthYear(mFromPeriod) >= 2011)
                age = 60;
            else
                age = 65;

            // Someone counts as senior if they reach that age by the end of the period month,
            // because the comparison is with the first day of the next month. For example, for
            // 202504 a birthday on 1965-04-30 gives 2025-04-30 < 2025-05-01. A null birth date
            // becomes DateTime.MinValue, so it counts as senior.
            if (Convert.ToDateTime(do_birth).AddYears(age) < Microsoft.VisualBasic.DateAndTime.DateAdd(Microsoft.VisualBasic.DateInterval.Month, 1, Convert.ToDateTime(new DateTime(SylaTec.CommonFunctions.GetYearFromMnthYear(mFromPeriod), SylaTec.CommonFunctions.GetMnthFromMnthYear(mFromPeriod), 1))))
                return true;
            else
                return false;
        }

        public bool IsSuperSeniorCitizen(int mFromPeriod, DateTime? do_birth)
        {
            // The same end-of-month test as IsSeniorCitizen, with a fixed age of 80 for every
            // year.
            if (Convert.ToDateTime(do_birth).AddYears(80) < Microsoft.VisualBasic.DateAndTime.DateAdd(Microsoft.VisualBasic.DateInterval.Month, 1, Convert.ToDateTime(new DateTime(SylaTec.CommonFunctions.GetYearFromMnthYear(mFromPeriod), SylaTec.CommonFunctions.GetMnthFromMnthYear(mFromPeriod), 1))))
                return true;
            else
                return false;
        }

        private int CalculateProjectMonths(int lastProcessMnthYear, int toPeriod, int processCount = 0, int calendarPattern = 0)
        {
            int months = 0;

            // The third argument to GetMonthDiff changes depending on whether any process has run
            // yet. A negative gap is clamped to 0 months.
            months = processCount == 0 ? SylaTec.CommonFunctions.GetMonthDiff(toPeriod, lastProcessMnthYear, true) : SylaTec.CommonFunctions.GetMonthDiff(toPeriod, lastProcessMnthYear, false);

            if (months < 0)
                months = 0;
            return months;
        }

        private double CalculateGrossSalary(TaxProjection objTaxProjection, bool isProject = true)
        {
            double grossIncome = 0.0;
            // Allowances less itemised and lump exemptions form the base. The Count checks make
            // empty lists add 0, but a null list throws.
            if (objTaxProjection.AllowList.Count > 0)
                grossIncome = objTaxProjection.AllowList.Sum(a => a.TotalAmount);

            if (objTaxProjection.ExemptionList.Count > 0)
                grossIncome = grossIncome - objTaxProjection.ExemptionList.Sum(a => a.TotalAmount);

            grossIncome = grossIncome - objTaxProjection.Exemption;

            grossIncome = grossIncome + objTaxProjection.AccommodationPerk;

            grossIncome = grossIncome + objTaxProjection.HotelAccommodationPerk;

            grossIncome = grossIncome + objTaxProjection.VehiclePerk;

            // Car expense borne by the employee lowers gross, while every other item here raises
            // it.
            grossIncome = grossIncome - objTaxProjection.CarExpenseByEmployee;

            grossIncome = grossIncome + objTaxProjection.CarExpenseByEmployer;

            if (isProject)
            {
                // Rent paid by the employer counts only when projecting.
                // CalculateGrossSalaryForBalTaxLiability uses the same flag to take it back out.
                grossIncome = grossIncome + objTaxProjection.RentPaidByEmployer;
            }

            grossIncome = grossIncome + objTaxProjection.SmallCar;

            grossIncome = grossIncome + objTaxProjection.BigCar;

            grossIncome = grossIncome + objTaxProjection.OtherVehicle;

            grossIncome = grossIncome + objTaxProjection.ConcessionalTravelExpense;

            grossIncome = grossIncome + objTaxProjection.SweeperExpense;

            grossIncome = grossIncome + objTaxProjection.GasExpense;

            grossIncome = grossIncome + objTaxProjection.TaxableLTA;

            grossIncome = grossIncome + objTaxProjection.TaxableMedical;

            grossIncome = grossIncome + objTaxProjection.TourTravelExpense;

            grossIncome = grossIncome + objTaxProjection.TaxableFreeMeal;

            grossIncome = grossIncome + objTaxProjection.CerimonialExpense;

            grossIncome = grossIncome + objTaxProjection.CreditCardExpense;

            grossIncome = grossIncome + objTaxProjection.ClubExpense;

            grossIncome = grossIncome + objTaxProjection.GiftExpense;

            grossIncome = grossIncome + objTaxProjection.MovableAssets;

            grossIncome = grossIncome + objTaxProjection.TransferAssets;

            grossIncome = grossIncome + objTaxProjection.StockOptions;

            grossIncome = grossIncome + objTaxProjection.StockOptionQualified;

            grossIncome = grossIncome + objTaxProjection.AdditionalAnnualAcce;

            grossIncome = grossIncome + objTaxProjection.OtherBenifits;

            grossIncome = grossIncome + objTaxProjection.PaidInLieu;

            grossIncome = grossIncome + objTaxProjection.LoanPerk;

            return grossIncome;
        }

        private double CalculateGrossSalaryForLeasedAcc(TaxProjection objTaxProjection)
        {
            // Builds the allowance base only, as in CalculateGrossSalary but without any perks.
            double grossIncome = 0.0;
            if (objTaxProjection.AllowList.Count > 0)
                grossIncome = objTaxProjection.AllowList.Sum(a => a.TotalAmount);

            if (objTaxProjection.ExemptionList.Count > 0)
                grossIncome = grossIncome - objTaxProjection.ExemptionList.Sum(a => a.TotalAmount);

            grossIncome = grossIncome - objTaxProjection.Exemption;

            return grossIncome;
        }

        private double CalculateGrossSalaryForBalTaxLiability(TaxProjection objTaxProjection, bool isProject = true)
        {
            double grossIncome = 0.0;

            // Starts from the stored GrossSalary and subtracts the perks CalculateGrossSalary
            // adds. CarExpenseByEmployee was never added, so it is not taken out here, and
            // isProject should match the value used when building gross.
            grossIncome = objTaxProjection.GrossSalary;

            grossIncome = grossIncome - objTaxProjection.AccommodationPerk;

            grossIncome = grossIncome - objTaxProjection.HotelAccommodationPerk;

            grossIncome = grossIncome - objTaxProjection.VehiclePerk;

            grossIncome = grossIncome - objTaxProjection.CarExpenseByEmployer;

            if (isProject)
            {
                grossIncome = grossIncome - objTaxProjection.RentPaidByEmployer;
            }

            grossIncome = grossIncome - objTaxProjection.SmallCar;

            grossIncome = grossIncome - objTaxProjection.BigCar;

            grossIncome = grossIncome - objTaxProjection.OtherVehicle;

            grossIncome = grossIncome - objTaxProjection.ConcessionalTravelExpense;

            grossIncome = grossIncome - objTaxProjection.SweeperExpense;

            grossIncome = grossIncome - objTaxProjection.GasExpense;

            grossIncome = grossIncome - objTaxProjection.TaxableLTA;

            grossIncome = grossIncome - objTaxProjection.TaxableMedical;

            grossIncome = grossIncome - objTaxProjection.TourTravelExpense;

            grossIncome = grossIncome - objTaxProjection.TaxableFreeMeal;

            grossIncome = grossIncome - objTaxProjection.CerimonialExpense;

            grossIncome = grossIncome - objTaxProjection.CreditCardExpense;

            grossIncome = grossIncome - objTaxProjection.ClubExpense;

            grossIncome = grossIncome - objTaxProjection.GiftExpense;

            grossIncome = grossIncome - objTaxProjection.MovableAssets;

            grossIncome = grossIncome - objTaxProjection.TransferAssets;

            grossIncome = grossIncome - objTaxProjection.StockOptions;

            grossIncome = grossIncome - objTaxProjection.StockOptionQualified;

            grossIncome = grossIncome - objTaxProjection.AdditionalAnnualAcce;

            grossIncome = grossIncome - objTaxProjection.OtherBenifits;

            grossIncome = grossIncome - objTaxProjection.PaidInLieu;

            grossIncome = grossIncome - objTaxProjection.LoanPerk;

            return grossIncome;
        }

        private double CalculateTaxableIncome(TaxProjection objTaxProjection)
        {
            double mTaxableIncome = 0.0;

            // Taxable income is TaxableSalary less the same deductions CalculateDeduction6A sums,
            // plus ActualNPSPF_Cont_Add, floored at 0.
            mTaxableIncome = objTaxProjection.TaxableSalary;

            mTaxableIncome = mTaxableIncome - objTaxProjection.sec80C;

            mTaxableIncome = mTaxableIncome - objTaxProjection.sec80CCC;

            mTaxableIncome = mTaxableIncome - objTaxProjection.sec80CCD1B;

            mTaxableIncome = mTaxableIncome - objTaxProjection.sec80CCD1B_DT;

            mTaxableIncome = mTaxableIncome - objTaxProjection.sec80CCD2;

            mTaxableIncome = mTaxableIncome - objTaxProjection.sec80CCF;

            mTaxableIncome = mTaxableIncome - objTaxProjection.sec80CCG;

            mTaxableIncome = mTaxableIncome - objTaxProjection.sec80D;

            mTaxableIncome = mTaxableIncome - objTaxProjection.sec80DD;

            mTaxableIncome = mTaxableIncome - objTaxProjection.sec80DD1B;

            mTaxableIncome = mTaxableIncome - objTaxProjection.sec80DDB;

            mTaxableIncome = mTaxableIncome - objTaxProjection.sec80E;

            mTaxableIncome = mTaxableIncome - objTaxProjection.sec80EE;

            mTaxableIncome = mTaxableIncome - objTaxProjection.sec80G;

            mTaxableIncome = mTaxableIncome - objTaxProjection.sec80GG;

            mTaxableIncome = mTaxableIncome - objTaxProjection.sec80U;

            mTaxableIncome = mTaxableIncome - objTaxProjection.MedicalSSR;

            // Seniors deduct sec80TTB and everyone else sec80TTA, never both. CalculateDeduction6A
            // makes the same choice, so the two stay in step.
            mTaxableIncome = mTaxableIncome - (objTaxProjection.objTaxInfo.IsSeniorCitizen ? objTaxProjection.sec80TTB : objTaxProjection.sec80TTA);

            mTaxableIncome = mTaxableIncome - objTaxProjection.sec80EEA;

            mTaxableIncome = mTaxableIncome - objTaxProjection.sec80EEB;

            mTaxableIncome = mTaxableIncome - objTaxProjection.sec80GGC;

            mTaxableIncome = mTaxableIncome + objTaxProjection.ActualNPSPF_Cont_Add;

            if (mTaxableIncome < 0)
            {
                mTaxableIncome = 0;
            }

            return mTaxableIncome;
        }

        private double CalculateDeduction6A(TaxProjection objTaxProjection)
        {
            double mTaxableIncome = 0.0;
            // Sums the deductions with no floor, and without the ActualNPSPF_Cont_Add that
            // CalculateTaxableIncome adds back.
            mTaxableIncome = mTaxableIncome + objTaxProjection.sec80C;

            mTaxableIncome = mTaxableIncome + objTaxProjection.sec80CCC;

            mTaxableIncome = mTaxableIncome + objTaxProjection.sec80CCD1B;

            mTaxableIncome = mTaxableIncome + objTaxProjection.sec80CCD1B_DT;

            mTaxableIncome = mTaxableIncome + objTaxProjection.sec80CCD2;

            mTaxableIncome = mTaxableIncome + objTaxProjection.sec80CCF;

            mTaxableIncome = mTaxableIncome + objTaxProjection.sec80CCG;

            mTaxableIncome = mTaxableIncome + objTaxProjection.sec80D;

            mTaxableIncome = mTaxableIncome + objTaxProjection.sec80DD;

            mTaxableIncome = mTaxableIncome + objTaxProjection.sec80DD1B;

            mTaxableIncome = mTaxableIncome + objTaxProjection.sec80DDB;

            mTaxableIncome = mTaxableIncome + objTaxProjection.sec80E;

            mTaxableIncome = mTaxableIncome + objTaxProjection.sec80EE;

            mTaxableIncome = mTaxableIncome + objTaxProjection.sec80G;

            mTaxableIncome = mTaxableIncome + objTaxProjection.sec80GG;

            mTaxableIncome = mTaxableIncome + objTaxProjection.sec80U;

            mTaxableIncome = mTaxableIncome + objTaxProjection.MedicalSSR;

            mTaxableIncome = mTaxableIncome + (objTaxProjection.objTaxInfo.IsSeniorCitizen ? objTaxProjection.sec80TTB : objTaxProjection.sec80TTA);

            mTaxableIncome = mTaxableIncome + objTaxProjection.sec80EEA;

            mTaxableIncome = mTaxableIncome + objTaxProjection.sec80EEB;

            mTaxableIncome = mTaxableIncome + objTaxProjection.sec80GGC;

            return mTaxableIncome;
        }

        private double CalculateTaxableSalary(TaxProjection objTaxProjection)
        {
            double mTaxableSalary = 0.0;

            // This writes back to the projection: the standard deduction is capped at gross less
            // professional tax and never goes below 0. For example, gross 40000, PT 2500 and a
            // deduction of 50000 store 37500.
            objTaxProjection.StandardDeduction = Math.Min(objTaxProjection.GrossSalary - objTaxProjection.PTTotal, objTaxProjection.StandardDeduction);
            if (objTaxProjection.StandardDeduction < 0) objTaxProjection.StandardDeduction = 0;

            // House property loss lowers taxable salary and OtherInvestment raises it. The result
            // is floored at 0, so the loss cannot push it negative.
            mTaxableSalary = objTaxProjection.GrossSalary - objTaxProjection.StandardDeduction - objTaxProjection.PTTotal - objTaxProjection.LossFromHouseProperty + objTaxProjection.OtherInvestment;

            if (mTaxableSalary < 0)
            {
                mTaxableSalary = 0;
            }
            return mTaxableSalary;
        }

        private DataTable CreateResultTable(string tabName)
        {
            // Returns an empty table with these string and double columns and no rows.
            DataTable dt = new DataTable(tabName);

            dt.Columns.Add("ColCode", Type.GetType("System.String"));
            dt.Columns.Add("ColName", Type.GetType("System.String"));
            dt.Columns.Add("SalAmt", Type.GetType("System.Double"));
            dt.Columns.Add("ProjAmt", Type.GetType("System.Double"));
            dt.Columns.Add("ActualAmt", Type.GetType("System.Double"));
            dt.Columns.Add("ProjExemptAmt", Type.GetType("System.Double"));
            dt.Columns.Add("ActualExemptAmt", Type.GetType("System.Double"));
            dt.Columns.Add("TotalAllowance", Type.GetType("System.Double"));
            dt.Columns.Add("MonthlyExemptAmt", Type.GetType("System.Double"));
            dt.Columns.Add("MonthlyAmt", Type.GetType("System.Double"));
            dt.Columns.Add("ex_limit", Type.GetType("System.Double"));
            dt.Columns.Add("Taxable", Type.GetType("System.Double"));
            dt.Columns.Add("loan_part", Type.GetType("System.Double"));

            return dt;
        }

        public double CalculatePerk(List<Expenses> expenseList, string mTypeOfPayment, string mType, string FinYear = "", bool ConsiderAsTCS = false)
        {
            double mTotalPerk = 0.0;
            List<Expenses> objTypeofPaymentList = null;
            if (expenseList != null)
            {
                // With no FinYear, every row matching the payment type and type is summed. FinYear
                // is compared as a four-digit number such as "2425", and a non-numeric value
                // throws a FormatException.
                if (string.IsNullOrWhiteSpace(FinYear))
                {
                    objTypeofPaymentList = expenseList.Where(a => a.type_of_payment == mTypeOfPayment && a.type == mType).ToList();
                }
                else if ((Convert.ToInt32(FinYear) >= Convert.ToInt32("2425")))
                {
                    if (ConsiderAsTCS)
                    {
                        // From 2425, rows marked as let out are summed when ConsiderAsTCS is set,
                        // and rows that are blank or "N" are summed otherwise.
                        objTypeofPaymentList = expenseList.Where(a => a.type_of_payment == mTypeOfPayment && a.type == mType && !string.IsNullOrWhiteSpace(a.IsHouseLetOut) && a.IsHouseLetOut == "Y").ToList();
                    }
                    else
                    {
                        objTypeofPaymentList = expenseList.Where(a => a.type_of_payment == mTypeOfPayment && a.type == mType && ( string.IsNullOrWhiteSpace(a.IsHouseLetOut) || a.IsHouseLetOut == "N")).ToList();
                    }
                }


                // A FinYear below 2425 leaves the list null, so the result is 0. For example,
                // "2324" returns 0.
                if (objTypeofPaymentList != null && objTypeofPaymentList.Count > 0)
                {
                    mTotalPerk = objTypeofPaymentList.Sum(a => a.InvAmt);
                }
            }
            return mTotalPerk;
        }

        private double CalculateLossFromHouseProperty(List<Expenses> expenseList, string FinYear, double lossLimit, bool DoNotProvideAdditionalDeductionLossFromHouse = false, double letOutLimit = 200000)
        {
            double mTotalLoss = 0.0;
            double totalHouseExp = 0.0;
            double selfOccupiedExp = 0.0;
            double letoutOccupiedExp = 0.0;
            double mLossAcqBuildInt = 0.0;
            List<Expenses> objExpList;

            if (expenseList != null)
            {
                // Only house-loan rows (type "H", payment "L") count.
                objExpList = expenseList.Where(a => a.type == "H" && a.type_of_payment == "L").ToList();

                if (objExpList.Count > 0)
                {
                    foreach (Expenses objRow in objExpList)
                    {
                        totalHouseExp = totalHouseExp + objRow.InvAmt;

                        // A row flagged both let out and AddHsgExempt adds to both totals. A row
                        // with neither flag counts as self-occupied.
                        if (objRow.IsHouseLetOut == "Y" || objRow.AddHsgExempt == "Y")
                        {
                            if (objRow.IsHouseLetOut == "Y")
                            {
                                letoutOccupiedExp = letoutOccupiedExp + objRow.InvAmt;
                            }
                            if (objRow.AddHsgExempt == "Y")
                            {
                                mLossAcqBuildInt = mLossAcqBuildInt + objRow.InvAmt;
                            }
                        }
                        else
                        {
                            selfOccupiedExp = selfOccupiedExp + objRow.InvAmt;
                        }
                    }
                }
            }

            if (Convert.ToInt32(FinYear) >= Convert.ToInt32("2122"))
            {
                // From 2122 the self-occupied part is recomputed as total less let-out, so
                // AddHsgExempt-only rows count toward it as well. It is capped at lossLimit.
                selfOccupiedExp = Math.Min(lossLimit, (totalHouseExp - letoutOccupiedExp));

                // The let-out part is capped at letOutLimit unless
                // DoNotProvideAdditionalDeductionLossFromHouse is set, in which case lossLimit
                // applies. For example, self 250000, let-out 300000, lossLimit 200000 and
                // letOutLimit 200000 give 400000.
                letoutOccupiedExp = DoNotProvideAdditionalDeductionLossFromHouse ? Math.Min(lossLimit, letoutOccupiedExp) : Math.Min(letOutLimit, letoutOccupiedExp);

                mTotalLoss = letoutOccupiedExp + selfOccupiedExp;
            }
            else if (Convert.ToInt32(FinYear) >= Convert.ToInt32("1718") && (Convert.ToInt32(FinYear) < Convert.ToInt32("2122")))
            {
                // From 1718 to 2021, both parts are capped at lossLimit.
                selfOccupiedExp = Math.Min(lossLimit, (totalHouseExp - letoutOccupiedExp));

                letoutOccupiedExp = Math.Min(lossLimit, letoutOccupiedExp);

                mTotalLoss = letoutOccupiedExp + selfOccupiedExp;

            }
            if (Convert.ToInt32(FinYear) >= Convert.ToInt32("1314") && Convert.ToInt32(FinYear) <= Convert.ToInt32("1617"))
            {
                // From 1314 to 1617, only the non-let-out part is capped, and the let-out amount
                // is added in full. A year before 1314 leaves the loss at 0.
                mTotalLoss = Math.Min(lossLimit, (totalHouseExp - letoutOccupiedExp)) + letoutOccupiedExp;
            }

            // This cap is applied before the extra deduction below, so the extra amount can take
            // the total above 200000.
            if (DoNotProvideAdditionalDeductionLossFromHouse)
                mTotalLoss = Math.Min(mTotalLoss, 200000);

            // From 1617, AddHsgExempt interest adds up to 50000 of the non-let-out amount above
            // lossLimit. For example, 250000 non-let-out with a 200000 limit and 50000 flagged
            // adds 50000.
            if (Convert.ToInt32(FinYear) >= Convert.ToInt32("1617") && (mLossAcqBuildInt > 0) && (totalHouseExp - letoutOccupiedExp > lossLimit))
                mTotalLoss = mTotalLoss + Math.Min(50000, Math.Min(mLossAcqBuildInt, totalHouseExp - letoutOccupiedExp - lossLimit));
            else if (Convert.ToInt32(FinYear) >= Convert.ToInt32("1314") && (mLossAcqBuildInt > 0) && (totalHouseExp - letoutOccupiedExp > lossLimit))
                mTotalLoss = mTotalLoss + Math.Min(100000, Math.Min(letoutOccupiedExp, totalHouseExp - letoutOccupiedExp - lossLimit));

            return mTotalLoss;
        }
    }

    #endregion

}
