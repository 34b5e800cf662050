/*
 * Builds and stores one employee's perquisite statement for a tax period, and removes stored
 * statements. FillForm12BA clears the employee's stored rows and loads the Form16 record for
 * FromPeriod and the expense entries dated inside the period. It then builds a fixed sequence of
 * perquisite rows and passes them to Save12BA. Amounts come from Form16 fields or GetAmount
 * lookups over the expenses, and descriptions come from the tax investment list. Both public
 * methods create data-access objects into instance fields on every call, and return -1 after
 * logging any exception. GetPerkAndRecoverdValues works out one row's value and recovered amount,
 * preferring caller figures over expense lookups.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DaldeNix.DAL.Tax;
using DraroTro.DAL;
using SpinePayCommon.BO;
using System.Data;
using SpinePayCommon.BLL;
using SpinePayCommon.DAL;
using DraroTro.BO;
using DraroTro.BLL;
using DraroTro.BO.Tax;

namespace DaldeNix.BLL.Tax
{
    public partial class Form16Manager
    {
        #region Public Methods
        /// <summary>
        /// Returns the Save12BA result, the DeleteForm12BA result when no Form16 record exists for
        /// FromPeriod, or -1 on any exception. FromPeriod and ToPeriod are years: the lookups run
        /// from 1 April of FromPeriod to 31 March of ToPeriod, so FromPeriod N and ToPeriod N+1
        /// span one financial year.
        /// </summary>
        public int FillForm12BA(int emp_code,int FromPeriod, int ToPeriod)
        {
            retVal = 0;
            // When FromPeriod is at or after this year, four rows are added: Q/U, the
            // non-qualified ESOP line, the employer fund contribution and C/A. They replace the
            // single C/U row used for earlier years.
            int maxTaxYear = 2020;
            double accomodationAmt = 0.0;
            double vehicleAmt = 0.0;
            double interestFreeLoanAMt = 0.0;
            double dedVal = 0.0;
            double _ep_taxAmt = 0.0;
            double _ep_lta = 0.0;
            double _emp_gov_contribution_NPS_amt = 0.0;
            double recAccomodationAmt = 0.0;
            double recVehicleAmt = 0.0;
            double recInterestFreeLoanAMt = 0.0;
            double recDedVal = 0.0;
            double recVehicleAmt1 = 0.0;
            try
            {
                // New data-access objects are created on every call and kept in instance fields,
                // so concurrent calls on one manager instance would share them.
                objExpenceDB = new ExpensesDB(mCompanyCode, this.objSpineUserIdentity);
                objForm12BADB = new Form12BADB(mCompanyCode, this.objSpineUserIdentity);
                objForm16DB = new Form16DB(mCompanyCode, this.objSpineUserIdentity);
                DraroTro.BO.Tax.Form12BA form12BA = new Form12BA();
                List<Expenses> expenseList = null;
                List<Expenses> perkList = null;
                DateTime fdate = new DateTime(FromPeriod, 4, 1);
                DateTime tdate = new DateTime(ToPeriod, 3, 31);
                form12BA.emp_code = emp_code;
                form12BA.ForYear = FromPeriod;
                // Existing rows are removed first with ForYear 0, the same value Delete12BA passes
                // by default. This runs before the Form16 check, so an employee without a Form16
                // record ends up with rows removed and nothing written back.
                retVal = objForm12BADB.DeleteForm12BA(emp_code, 0);
                DraroTro.BO.Tax.Form16 objForm16 = objForm16DB.GetItem(emp_code, FromPeriod);
                if (objForm16 != null)
                {
                    // A null result becomes an empty list, so every GetAmount call below always
                    // receives a list.
                    expenseList = objExpenceDB.GetList(emp_code, fdate, tdate, "m");
                    if (expenseList == null)
                    {
                        expenseList = new List<Expenses>();
                    }
                    vehicleAmt = objForm16.prk_car;
                    dedVal = objForm16.AccomodationSalary;
                    // GetAmount takes the payment code, then the type code, then "PA" for figures
                    // used as perquisite values or "RA" for recovered amounts.
                    // GetPerkAndRecoverdValues calls it the same way.
                    accomodationAmt = GetAmount("H", "A", expenseList, "PA");
                    if (accomodationAmt > 0)
                    {
                        // The accommodation amount is capped at 24% of AccomodationSalary. With an
                        // expense total of 30000 and AccomodationSalary of 100000, the cap is
                        // 24000, so recAccomodationAmt becomes 24000. A total of 20000 would stay
                        // 20000, and a zero or negative total leaves it at 0.
                        if (accomodationAmt < (0.24 * dedVal))
                        {
                            recAccomodationAmt = accomodationAmt;
                        }
                        else
                        {
                            recAccomodationAmt = (0.24 * dedVal);
                        }
                    }
                    interestFreeLoanAMt = objForm16.prk_loan_int;
                    _ep_taxAmt = objForm16.TaxableMed;
                    _ep_lta = objForm16.TaxableLTA;
                    // The Form16 accommodation perquisite is added after the cap, so it is never
                    // limited by the 24% rule.
                    recAccomodationAmt += objForm16.prk_accomodation;
                    _emp_gov_contribution_NPS_amt = objForm16.prk_NPSPF;
                    // recDedVal is reused for each recovery lookup, and a zero or negative result
                    // keeps the earlier 0. The A/P recovery goes into recVehicleAmt1 and is used
                    // as the accommodation row's recovery below.
                    recDedVal = GetAmount("A", "P", expenseList, "RA");
                    if (recDedVal > 0)
                    {
                        recVehicleAmt1 = recDedVal;
                    }
                    recDedVal = GetAmount("M", "P", expenseList, "RA");
                    if (recDedVal > 0)
                    {
                        recVehicleAmt = recDedVal;
                    }
                    recDedVal = GetAmount("L", "I", expenseList, "RA");
                    if (recDedVal > 0)
                    {
                        recInterestFreeLoanAMt = recDedVal;
                    }




                    perkList = new List<Expenses>();
                    // Most row descriptions come from the first investment entry whose type and
                    // payment code match. When none matches, FirstOrDefault yields null and nar
                    // stays null.
                    List<TaxInvestment> invlist = objExpenceDB.GetTaxInvestmentList(-1, false, FromPeriod);
                    if(invlist == null)
                    {
                        invlist = new List<TaxInvestment>();
                    }
                    // Rows reach Save12BA in the order they are added here. Rows that set no amt
                    // or RecrAmtFromEmp keep whatever defaults Expenses gives them.
                    perkList.Add(new Expenses() { nar = "Accommodation", type_of_payment = "P", type = "2", amt = recAccomodationAmt, RecrAmtFromEmp = recVehicleAmt1 });
                    perkList.Add(new Expenses() { nar = "Cars/Other automotive", type_of_payment = "P", type = "1", amt = vehicleAmt, RecrAmtFromEmp = recVehicleAmt });
                    perkList.Add(new Expenses() { nar = invlist.Where(x => x.Type=="E" && x.Type_Of_Payment=="S").FirstOrDefault()?.InvDetails, type_of_payment = "S", type = "E" });
                    perkList.Add(new Expenses() { nar = invlist.Where(x => x.Type == "E" && x.Type_Of_Payment == "G").FirstOrDefault()?.InvDetails, type_of_payment = "G", type = "E" });
                    perkList.Add(new Expenses() { nar = "Interest free or concessional loans", type_of_payment = "P", type = "3", amt = interestFreeLoanAMt, RecrAmtFromEmp = recInterestFreeLoanAMt });
                    perkList.Add(new Expenses() { nar = invlist.Where(x => x.Type == "H" && x.Type_Of_Payment == "T").FirstOrDefault()?.InvDetails, type_of_payment = "T", type = "H" });
                    perkList.Add(new Expenses() { nar = invlist.Where(x => x.Type == "E" && x.Type_Of_Payment == "T").FirstOrDefault()?.InvDetails, type_of_payment = "T", type = "E" });
                    perkList.Add(new Expenses() { nar = invlist.Where(x => x.Type == "M" && x.Type_Of_Payment == "E").FirstOrDefault()?.InvDetails, type_of_payment = "E", type = "M" });

                    // The E/E row takes both its value and its recovery straight from the expense
                    // list. After this line dedVal holds the E/E total, not the accommodation
                    // salary.
                    recDedVal = GetAmount("E", "E", expenseList, "RA");
                    dedVal = GetAmount("E", "E", expenseList, "PA");
                    perkList.Add(new Expenses() { nar = invlist.Where(x => x.Type == "E" && x.Type_Of_Payment == "E").FirstOrDefault()?.InvDetails, type_of_payment = "E", type = "E", amt = dedVal, RecrAmtFromEmp = recDedVal });
                    perkList.Add(new Expenses() { nar = invlist.Where(x => x.Type == "G" && x.Type_Of_Payment == "E").FirstOrDefault()?.InvDetails, type_of_payment = "E", type = "G" });
                    perkList.Add(new Expenses() { nar = invlist.Where(x => x.Type == "F" && x.Type_Of_Payment == "E").FirstOrDefault()?.InvDetails, type_of_payment = "E", type = "F" });
                    perkList.Add(new Expenses() { nar = invlist.Where(x => x.Type == "C" && x.Type_Of_Payment == "T").FirstOrDefault()?.InvDetails, type_of_payment = "T", type = "C" });
                    perkList.Add(new Expenses() { nar = invlist.Where(x => x.Type == "A" && x.Type_Of_Payment == "U").FirstOrDefault()?.InvDetails, type_of_payment = "U", type = "A" });
                    perkList.Add(new Expenses() { nar = invlist.Where(x => x.Type == "B" && x.Type_Of_Payment == "U").FirstOrDefault()?.InvDetails, type_of_payment = "U", type = "B" });
                    perkList.Add(new Expenses() { nar = "Value of any other benefit/amenity/service/privilege", type_of_payment = "X", type = "X" });
                    if (FromPeriod >= maxTaxYear)
                    {
                        perkList.Add(new Expenses() { nar = invlist.Where(x => x.Type == "Q" && x.Type_Of_Payment == "U").FirstOrDefault()?.InvDetails, type_of_payment = "U", type = "Q" });
                        perkList.Add(new Expenses() { nar = "Stock options (ESOP Non Qualified)", type_of_payment = "U", type = "C" });
                        perkList.Add(new Expenses() { nar = "Contribution by employer to fund", type_of_payment = "N", type = "P", amt = _emp_gov_contribution_NPS_amt });
                        perkList.Add(new Expenses() { nar = invlist.Where(x => x.Type == "C" && x.Type_Of_Payment == "A").FirstOrDefault()?.InvDetails, type_of_payment = "A", type = "C" });
                    }
                    else
                    {
                        perkList.Add(new Expenses() { nar = invlist.Where(x => x.Type == "C" && x.Type_Of_Payment == "U").FirstOrDefault()?.InvDetails, type_of_payment = "U", type = "C" });
                    }
                    perkList.Add(new Expenses() { nar = invlist.Where(x => x.Type == "D" && x.Type_Of_Payment == "U").FirstOrDefault()?.InvDetails, type_of_payment = "U", type = "D" });
                    // The C/E row is added only when its expense total is positive, although its
                    // amount is not set on the row.
                    dedVal = GetAmount("E", "C", expenseList, "PA");
                    if (dedVal > 0)
                    {
                        perkList.Add(new Expenses() { nar = invlist.Where(x => x.Type == "C" && x.Type_Of_Payment == "E").FirstOrDefault()?.InvDetails, type_of_payment = "E", type = "C" });
                    }
                    // dedVal is cleared, so the L/T row's amount is _ep_lta alone, and the row
                    // appears only when TaxableLTA is positive.
                    dedVal = 0;
                    if (dedVal + _ep_lta > 0)
                    {
                        perkList.Add(new Expenses() { nar = invlist.Where(x => x.Type == "L" && x.Type_Of_Payment == "T").FirstOrDefault()?.InvDetails, type_of_payment = "T", type = "L", amt = dedVal + _ep_lta });
                    }
                    // The T/M row adds the T/M expense total to TaxableMed and is added only when
                    // that sum is positive.
                    dedVal = GetAmount("T", "M", expenseList, "PA");
                    if (dedVal + _ep_taxAmt > 0)
                    {
                        perkList.Add(new Expenses() { nar = invlist.Where(x => x.Type == "M" && x.Type_Of_Payment == "T").FirstOrDefault()?.InvDetails, type_of_payment = "T", type = "M", amt = dedVal + _ep_taxAmt });
                    }

                    // The total sums the Form16 figures, the capped accommodation and the E/E
                    // expense total. E/E is looked up again because dedVal has since been
                    // overwritten. Its recovery adds only the A/P and M/P lookups. Example:
                    // accommodation 24000, car 5000, E/E 1000 and the other parts 0 give 30000.
                    perkList.Add(new Expenses() { nar = "Total value of perquisites", type_of_payment = "A", type = "A", amt = recAccomodationAmt + vehicleAmt + interestFreeLoanAMt + _ep_lta + _ep_taxAmt + _emp_gov_contribution_NPS_amt + GetAmount("E", "E", expenseList, "PA") , RecrAmtFromEmp = recVehicleAmt1 + recVehicleAmt });
                    perkList.Add(new Expenses() { nar = invlist.Where(x => x.Type == "E" && x.Type_Of_Payment == "U").FirstOrDefault()?.InvDetails, type_of_payment = "U", type = "E" });
                    // Save12BA receives both the built rows and the expense list, and its result
                    // becomes the return value.
                    retVal = Save12BA(perkList, expenseList, form12BA, FromPeriod, ToPeriod);
                }
            }
            catch (Exception ex)
            {
                // Failures are logged under the type named by MYNAMESPACE and reported as -1
                // rather than rethrown.
                System.Type SourceClass = System.Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Cannot save Form12BA.", ex, SourceClass, SylaTec.ExceptionHandler.ExceptionType.DataBaseException);
                return -1;
            }
            return retVal;
        }
        /// <summary>
        /// Passes ForYear through unchanged, 0 when omitted, which is also what FillForm12BA
        /// passes. Returns the data layer's result, or -1 after logging an exception.
        /// </summary>
        public int Delete12BA(int empCode, int ForYear = 0)
        {
            try
            {
                objForm12BADB = new Form12BADB(mCompanyCode, this.objSpineUserIdentity);
                return objForm12BADB.DeleteForm12BA(empCode, ForYear);

            }
            catch (Exception ex)
            {
                System.Type SourceClass = System.Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Cannot delete Form12BA record.", ex, SourceClass, SylaTec.ExceptionHandler.ExceptionType.DataBaseException);
                return -1;
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Returns the value for one row and writes its recovered amount to recoveredAmt. Some
        /// branches read the nullable arguments with .Value, which throws InvalidOperationException
        /// on null. So E/O rows need vehical, A/A rows need amt and Recramt, and P/1 rows need
        /// Recramt.
        /// </summary>
        private double GetPerkAndRecoverdValues(Expenses objExpenses, List<Expenses> expenseList, double? vehical, double? amt, double? Recramt, ref double recoveredAmt)
        {
            double dedVal = 0;
            double recvalue = 0;
            if (objExpenses.type_of_payment == "E" && objExpenses.type == "O")
            {
                // For E/O rows the value is the caller's vehicle figure, and the recovery is the
                // S/E "RA" total.
                dedVal = vehical.Value;
                recvalue = GetAmount("S", "E", expenseList, "RA");
            }
            else if (objExpenses.type_of_payment == "A" && objExpenses.type == "A")
            {
                // For the A/A total row, the value starts from amt and adds the "PA" totals of the
                // listed codes. The recovery starts from Recramt and adds the "RA" totals.
                dedVal = amt.Value
                       + GetAmount("S", "E", expenseList, "PA")
                       + GetAmount("G", "E", expenseList, "PA")
                       + GetAmount("T", "H", expenseList, "PA")
                       + GetAmount("T", "E", expenseList, "PA")
                       + GetAmount("E", "M", expenseList, "PA")
                       + GetAmount("E", "G", expenseList, "PA")
                       + GetAmount("E", "F", expenseList, "PA")
                       + GetAmount("T", "C", expenseList, "PA")
                       + GetAmount("U", "A", expenseList, "PA")
                       + GetAmount("U", "B", expenseList, "PA")
                       + GetAmount("U", "C", expenseList, "PA")
                       + GetAmount("U", "D", expenseList, "PA")
                       + GetAmount("T", "M", expenseList, "PA")
                       + GetAmount("E", "C", expenseList, "PA")
                       + GetAmount("A", "C", expenseList, "PA")
                       + GetAmount("U", "Q", expenseList, "PA");

                recvalue = Recramt.Value
                       + GetAmount("S", "E", expenseList, "RA")
                       + GetAmount("G", "E", expenseList, "RA")
                       + GetAmount("T", "H", expenseList, "RA")
                       + GetAmount("T", "E", expenseList, "RA")
                       + GetAmount("E", "M", expenseList, "RA")
                       + GetAmount("E", "G", expenseList, "RA")
                       + GetAmount("E", "F", expenseList, "RA")
                       + GetAmount("T", "C", expenseList, "RA")
                       + GetAmount("U", "A", expenseList, "RA")
                       + GetAmount("U", "B", expenseList, "RA")
                       + GetAmount("U", "C", expenseList, "RA")
                       + GetAmount("U", "D", expenseList, "RA")
                       + GetAmount("T", "L", expenseList, "RA")
                       + GetAmount("T", "M", expenseList, "RA")
                       + GetAmount("E", "C", expenseList, "RA")
                       + GetAmount("A", "C", expenseList, "RA")
                       + GetAmount("U", "Q", expenseList, "RA");
                // The summed recovery is added to the returned value and is also reported through
                // recoveredAmt. Example: amt 30000, "PA" totals 2000, Recramt 500 and "RA" totals
                // 100 give recoveredAmt 600 and a result of 32600.
                dedVal += recvalue;
            }
            else if (objExpenses.type_of_payment == "P" && objExpenses.type == "1")
            {
                // A null amt compares false with 0, so it falls back to the P/1 expense total just
                // like a zero or negative amt.
                if (amt > 0)
                {
                    dedVal = amt.Value;
                }
                else
                {
                    dedVal = GetAmount("P", "1", expenseList, "PA");
                }
                recvalue = Recramt.Value;
            }
            else
            {
                // Other rows use positive caller figures and otherwise fall back to lookups under
                // the row's own codes. For example, amt 0 and Recramt 250 give the "PA" total as
                // the value and 250 as the recovery.
                if (amt > 0)
                {
                    dedVal = amt.Value;
                }
                else
                {
                    dedVal = GetAmount(objExpenses.type_of_payment, objExpenses.type, expenseList, "PA");
                }
                if (Recramt > 0)
                {
                    recvalue = Recramt.Value;
                }
                else
                {
                    recvalue = GetAmount(objExpenses.type_of_payment, objExpenses.type, expenseList, "RA");
                }
            }
            recoveredAmt = recvalue;
            return dedVal;
        } 
        #endregion
    }
}
