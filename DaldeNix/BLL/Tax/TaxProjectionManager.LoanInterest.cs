/*
 * Works out, for one loan over a span of whole months, how much interest at the tax rate on the
 * running balance exceeds the interest the loan itself bears, and returns that excess rounded to a
 * whole amount. LoanInterestProj first rebuilds the opening balance from the transactions dated up
 * to the start. It then walks the transactions inside the span and projects month by month to the
 * span's end, once at the tax rate and once at the loan's own rate. Each step appends a row to a
 * summary list, which LoanPerkSummaryManager saves only when the result is positive. For housing
 * loans it also writes interest and repayment entries into the caller's expense list and saves
 * them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.Common;
using DaldeNix.DAL.Tax;
using DraroTro.BLL.Loan;
using DraroTro.BO.Loan;

namespace DaldeNix.BLL.Tax
{
    public partial class TaxProjectionManager 
    {

        #region Intrest  LoanInterestProj


        /// <summary>
        /// Returns max(TotalInt - TotalIntOnIntAmt, 0), rounded. TotalInt is interest at
        /// objLoanMaster.TaxIntRate. TotalIntOnIntAmt is the interest from Intrest_Cap and
        /// Intrest_Paid entries plus the interest projected at the loan's own rate. When
        /// isHousingLoan is true, IntMadeOrDec must be non-null because ToLower is called on it,
        /// and a null expenseList is replaced with a new list that the caller receives.
        /// </summary>
        private double LoanInterestProj(LoanMaster objLoanMaster, List<LoanTransaction> lstLoanTrans, int loan_mnthyear, int last_mnthyear, bool isHousingLoan, string IntMadeOrDec, ref List<DraroTro.BO.Tax.Expenses> expenseList)
        {
           
            int days = 0;
            double TaxPaid = 0.0, TotalIntOnIntAmt = 0, BalIntBeforeTaxFiscalYear = 0, BalForIntCalc = 0, TotalInt = 0, ActualTotalInt = 0;
            bool flgShowData = false;
            double MaxFinAmt = 0, BalAmt = 0, BalAmtForLoanDed = 0, IntAmt = 0, BalInt = 0;
            int intdays = 0, remdays = 0;
            double IntAmtCaledOnOpeningBalPlusTransaction = 0;
            DateTime PrevTransDate;
            double PrevBalWithIntOnProceeds = 0;
            double TotalPrincAmtRecovered = 0;
            SpinePayCommon.BLL.AppSetUpManager objAppSetUp = null;
            string setupvalue = "0";
            string setupval1 = "0";
            // TotalDaysInYear is the divisor that turns a yearly interest figure into a share. It
            // becomes 12 in monthly mode, so each interest line then yields one month's worth with
            // no day count.
            int TotalDaysInYear = 365;
            LoanProcessManager objLoanProcBLL = null;
            LoanPerkSummaryManager objLoanPerkSummBLL = null;
            // Collects one summary row per interest step across all phases; the whole list is
            // saved in one call at the end.
            List<DraroTro.BO.Loan.LoanPerkSummary> lstLoanPerkSumm = new List<DraroTro.BO.Loan.LoanPerkSummary>();
            // The two constructor sets differ only in their inputs: the HRMS path passes the
            // shared provider and dbType, while the other passes only the user identity.
            if (this.genrateTaxforHRMS)
            {
                objLoanProcBLL = new LoanProcessManager(this.provider, this.objSpineUserIdentity, this.dbType);
                objAppSetUp = new SpinePayCommon.BLL.AppSetUpManager(provider, this.objSpineUserIdentity, this.dbType);
                objLoanPerkSummBLL = new LoanPerkSummaryManager(provider, this.objSpineUserIdentity, this.dbType);
            }
            else
            {
                objLoanProcBLL = new LoanProcessManager(this.objSpineUserIdentity);
                objAppSetUp = new SpinePayCommon.BLL.AppSetUpManager(this.objSpineUserIdentity);
                objLoanPerkSummBLL = new LoanPerkSummaryManager(this.objSpineUserIdentity);
            }
            
            // The first setup value falls back to "0" when the item is missing. The second comes
            // back null in that case, and null is neither "0" nor "1", so its branches are skipped.
            setupvalue = objAppSetUp.GetItem("TaxProjection", "CalLoanIntOnMnthly")?.SetupValue ?? "0";
            setupval1 = objAppSetUp.GetItem("TaxProjection", "CalLoanPerkIntBasedOnMonthly")?.SetupValue;
            // rateint holds the tax rate for the transaction walk and the first projection. The
            // last projection overwrites it with objLoanMaster.int_amount, and that value is what
            // the LoanIntergration rows record.
            double rateint = objLoanMaster.TaxIntRate;
            // With setupval1 "1", every tax-rate BalInt formula below drops its day factor and
            // divides by 12. For example, 80000 at 8% gives 6400 / 12 = 533.33 per entry, instead
            // of 6400 / 365 × 31 = 543.56 for a 31-day gap.
            if (setupval1 == "1")
            {
                TotalDaysInYear = 12;
            }

            // Interest starts on the first day of loan_mnthyear's month, or on the loan date if
            // the loan was taken later. dtTillDate is the last day of last_mnthyear's month.
            DateTime IntFromDate = SylaTec.CommonFunctions.GetStartDateOfMonth(loan_mnthyear);
            if (objLoanMaster.date_taken > IntFromDate)
            {
                IntFromDate = Convert.ToDateTime(objLoanMaster.date_taken);
            }
            DateTime dtTillDate = SylaTec.CommonFunctions.GetLastDateOfMonth(last_mnthyear);

            // With a null transaction list, every total stays zero, flgShowData stays false and
            // the method returns 0. Any housing-loan entries written below then carry zero
            // amounts.
            if (lstLoanTrans != null)
            {
                // Groups every transaction dated on or before the start date by entry type and
                // sums Amt within each group, giving one opening total per type.
                var q = (from a in lstLoanTrans where a.Dt <= IntFromDate group a by a.EntryType into b select new { BalAmt = b.Sum(a => a.Amt), EntryType = b.Select(c => c.EntryType).FirstOrDefault() }).ToList();
                if (q != null)
                {
                    // MaxFinAmt is the total of Credit entries before the span. BalAmt first
                    // gathers what reduced the balance: Receipt, Instalment, Intrest_Cap and
                    // Debit, plus the Intrest group only when its sum is zero or negative.
                    MaxFinAmt = Convert.ToDouble(q.Where(a => a.EntryType == DraroTro.BO.StrEnum.StringValueAttribute.GetStringValue(DraroTro.BO.Loan.EntryType.Credit)).Sum(b => b.BalAmt));
                    BalAmt = Convert.ToDouble(q.Where(a => a.EntryType == DraroTro.BO.StrEnum.StringValueAttribute.GetStringValue(DraroTro.BO.Loan.EntryType.Receipt) || a.EntryType == DraroTro.BO.StrEnum.StringValueAttribute.GetStringValue(DraroTro.BO.Loan.EntryType.Instalment) || a.EntryType == DraroTro.BO.StrEnum.StringValueAttribute.GetStringValue(DraroTro.BO.Loan.EntryType.Intrest_Cap) || (a.EntryType == DraroTro.BO.StrEnum.StringValueAttribute.GetStringValue(DraroTro.BO.Loan.EntryType.Intrest) && a.BalAmt <= 0) || a.EntryType == DraroTro.BO.StrEnum.StringValueAttribute.GetStringValue(DraroTro.BO.Loan.EntryType.Debit)).Sum(b => b.BalAmt));
                    // Withdrawals, negative Intrest entries (taken as absolute values) and the
                    // SalInt of Intrest entries are subtracted from the repaid total. This raises
                    // the outstanding balance computed next.
                    BalAmt = BalAmt - Convert.ToDouble(lstLoanTrans.Where(a => a.Dt <= IntFromDate && a.EntryType == DraroTro.BO.StrEnum.StringValueAttribute.GetStringValue(DraroTro.BO.Loan.EntryType.Withdrawal)).Sum(x => x.Amt));
                    BalAmt = BalAmt - Convert.ToDouble(lstLoanTrans.Where(a => a.Dt <= IntFromDate && a.EntryType == DraroTro.BO.StrEnum.StringValueAttribute.GetStringValue(DraroTro.BO.Loan.EntryType.Intrest) && a.Amt < 0).Sum(x => Math.Abs(x.Amt)));
                    BalAmt = BalAmt - Convert.ToDouble(lstLoanTrans.Where(a => a.Dt <= IntFromDate && a.EntryType == DraroTro.BO.StrEnum.StringValueAttribute.GetStringValue(DraroTro.BO.Loan.EntryType.Intrest) && a.SalInt != 0).Sum(x => x.SalInt));
                }
                // BalForIntCalc is never changed from 0, so flgShowData is set only when positive
                // Credit exists on or before the start date. Without it the method returns 0, even
                // if summary rows get saved.
                if (MaxFinAmt > BalForIntCalc)
                {
                    flgShowData = true;
                }
                // Opening balance = amount lent minus net amount repaid. For example, credits of
                // 100000, instalments of 20000 and a withdrawal of 5000 give 100000 − (20000 −
                // 5000) = 85000.
                BalAmt = MaxFinAmt - BalAmt;
                // Selects transactions strictly after the start date through dtTillDate, oldest
                // first. Withdrawal and Intrest_Cap entries are left out; Intrest_Cap amounts are
                // instead summed by month inside the instalment branch.
                var qBal = (from a in lstLoanTrans where a.Dt > IntFromDate && a.Dt <= dtTillDate where a.EntryType != DraroTro.BO.StrEnum.StringValueAttribute.GetStringValue(DraroTro.BO.Loan.EntryType.Withdrawal) && a.EntryType != DraroTro.BO.StrEnum.StringValueAttribute.GetStringValue(DraroTro.BO.Loan.EntryType.Intrest_Cap) orderby a.Dt select a).ToList();


                // ToList never returns null, so this block runs whenever lstLoanTrans is non-null,
                // including when no transaction falls inside the span.
                if (qBal != null)
                {
                    remdays = 0;
                    BalInt = 0;
                    // Three balances start from the opening figure. BalAmtForLoanDed carries the
                    // tax-rate phases. BalIntBeforeTaxFiscalYear is copied from it after
                    // transactions and then projected at the loan's own rate.
                    // PrevBalWithIntOnProceeds only grows with credits, so it can later yield the
                    // principal repaid.
                    BalAmtForLoanDed = BalAmt;
                    BalIntBeforeTaxFiscalYear = BalAmt;
                    // IntFromDate marks where the next tax-rate interest gap begins. PrevTransDate
                    // marks the last Instalment, Receipt or Intrest_Paid date, which is where the
                    // final projection restarts.
                    PrevTransDate = IntFromDate;
                    PrevBalWithIntOnProceeds = BalAmt;
                    TotalIntOnIntAmt = 0;
                    bool lastRecOfDefault = false;
                    double tempIntAmt = 0, tempBalAmt = 0, tempIntOnIntAmt = 0, tempIntDays = 0;
                    bool isDefault = false;
                    bool isPerk = false;
                    DraroTro.BO.Loan.LoanPerkSummary objLoanPerkSumm = null;
                    foreach (var loanTrans in qBal)
                    {
                        tempIntDays = 0;
                        tempIntAmt = 0;
                        tempBalAmt = 0;
                        tempIntOnIntAmt = 0;
                        isDefault = false;
                        isPerk = false;
                        // A fresh summary object for each transaction keeps rows already added to
                        // lstLoanPerkSumm from being overwritten.
                        objLoanPerkSumm = new DraroTro.BO.Loan.LoanPerkSummary();
                        if (qBal.Count() > 1 && qBal.IndexOf(loanTrans) == qBal.Count() - 1) // On last Transaction
                        {
                            lastRecOfDefault = true;
                        }

                        // A Credit closes the gap since IntFromDate. Interest is charged on the
                        // balance for remdays days, counted inclusively; for example, 1 April to 1
                        // May gives 30 + 1 = 31 days.
                        if (loanTrans.EntryType == DraroTro.BO.StrEnum.StringValueAttribute.GetStringValue(DraroTro.BO.Loan.EntryType.Credit))
                        {
                            remdays = Convert.ToInt32(Microsoft.VisualBasic.DateAndTime.DateDiff("d", IntFromDate, loanTrans.Dt, Microsoft.VisualBasic.FirstDayOfWeek.Sunday, Microsoft.VisualBasic.FirstWeekOfYear.System)) + 1;
                            // setupvalue decides when the credited amount counts. With "0" it is
                            // added before the interest, so it earns interest for the gap already
                            // passed; with "1" it is added afterwards and earns interest only from
                            // the next gap.
                            if (setupvalue == "0")
                            {
                                BalAmtForLoanDed = BalAmtForLoanDed + loanTrans.Amt;
                            }

                            if (setupval1 == "1")
                            {
                                BalInt = ((BalAmtForLoanDed * rateint) / 100) / TotalDaysInYear;
                            }
                            else
                            {
                                BalInt = ((BalAmtForLoanDed * rateint) / 100) / TotalDaysInYear * remdays;
                            }
                            // TotalInt accumulates every tax-rate interest amount from the gaps
                            // and the projection. It is the figure from which TotalIntOnIntAmt is
                            // subtracted at the end.
                            TotalInt = TotalInt + BalInt;
                            tempBalAmt = BalAmtForLoanDed;
                            tempIntAmt = rateint;

                            if (setupvalue == "1")
                            {
                                BalAmtForLoanDed = BalAmtForLoanDed + loanTrans.Amt;
                            }
                            BalIntBeforeTaxFiscalYear = BalAmtForLoanDed;
                            // The next gap starts the day after this transaction so its date is
                            // not counted twice. A Credit does not move PrevTransDate.
                            IntFromDate = loanTrans.Dt.AddDays(1);
                            PrevBalWithIntOnProceeds = PrevBalWithIntOnProceeds + loanTrans.Amt;
                            if (remdays > 0)
                            {
                                isDefault = true;
                            }
                        }
                        else if (loanTrans.EntryType == DraroTro.BO.StrEnum.StringValueAttribute.GetStringValue(DraroTro.BO.Loan.EntryType.Instalment) || loanTrans.EntryType == DraroTro.BO.StrEnum.StringValueAttribute.GetStringValue(DraroTro.BO.Loan.EntryType.Receipt))
                        {

                            // An Instalment or Receipt reduces the balance by its own amount plus
                            // every Intrest entry in the whole list that shares its
                            // loan_mnth_year. The before-or-after choice is the same as for a
                            // Credit.
                            remdays = Convert.ToInt32(Microsoft.VisualBasic.DateAndTime.DateDiff("d", IntFromDate, loanTrans.Dt, Microsoft.VisualBasic.FirstDayOfWeek.Sunday, Microsoft.VisualBasic.FirstWeekOfYear.System)) + 1;
                            if (setupvalue == "0")
                            {
                                BalAmtForLoanDed = BalAmtForLoanDed - (loanTrans.Amt + Convert.ToDouble(lstLoanTrans.Where(a => a.loan_mnth_year == loanTrans.loan_mnth_year && a.EntryType == DraroTro.BO.StrEnum.StringValueAttribute.GetStringValue(DraroTro.BO.Loan.EntryType.Intrest)).Sum(c => c.Amt)));
                            }
                            if (setupval1 == "1")
                            {
                                BalInt = ((BalAmtForLoanDed * rateint) / 100) / TotalDaysInYear;
                            }
                            else
                            {
                                BalInt = ((BalAmtForLoanDed * rateint) / 100) / TotalDaysInYear * remdays;
                            }
                            TotalInt = TotalInt + BalInt;
                            tempBalAmt = BalAmtForLoanDed;
                            tempIntAmt = rateint;

                            if (setupvalue == "1")
                            {
                                BalAmtForLoanDed = BalAmtForLoanDed - (loanTrans.Amt + Convert.ToDouble(lstLoanTrans.Where(a => a.loan_mnth_year == loanTrans.loan_mnth_year && a.EntryType == DraroTro.BO.StrEnum.StringValueAttribute.GetStringValue(DraroTro.BO.Loan.EntryType.Intrest)).Sum(c => c.Amt)));
                            }
                            // Intrest_Cap entries with the same loan_mnth_year count as interest
                            // the loan already bears. They are added to TotalIntOnIntAmt and also
                            // become this transaction's LoanIntCap amount.
                            TotalIntOnIntAmt = TotalIntOnIntAmt + Convert.ToDouble(lstLoanTrans.Where(a => a.loan_mnth_year == loanTrans.loan_mnth_year && a.EntryType == DraroTro.BO.StrEnum.StringValueAttribute.GetStringValue(DraroTro.BO.Loan.EntryType.Intrest_Cap)).Sum(c => c.Amt));
                            BalIntBeforeTaxFiscalYear = BalAmtForLoanDed;
                            IntFromDate = loanTrans.Dt.AddDays(1);
                            PrevTransDate = loanTrans.Dt;
                            tempIntOnIntAmt = Convert.ToDouble(lstLoanTrans.Where(a => a.loan_mnth_year == loanTrans.loan_mnth_year && a.EntryType == DraroTro.BO.StrEnum.StringValueAttribute.GetStringValue(DraroTro.BO.Loan.EntryType.Intrest_Cap)).Sum(c => c.Amt));
                            // An instalment yields two rows, a LoanIntInst row for the interest
                            // gap and a LoanIntCap row for the capitalized interest. Both are
                            // added when either the gap or that amount is positive.
                            if (remdays > 0 || tempIntOnIntAmt > 0)
                            {
                                isDefault = true;
                                isPerk = true;
                            }
                        }
                        else if (loanTrans.EntryType == DraroTro.BO.StrEnum.StringValueAttribute.GetStringValue(DraroTro.BO.Loan.EntryType.Withdrawal) || loanTrans.EntryType == DraroTro.BO.StrEnum.StringValueAttribute.GetStringValue(DraroTro.BO.Loan.EntryType.Intrest_Paid))
                        {
                            if (loanTrans.EntryType != "N")
                            {
                                // Entries in this branch add their amount directly to
                                // TotalIntOnIntAmt and produce only a LoanIntCap row. IntFromDate
                                // is not moved, so the next tax-rate gap still runs from the last
                                // Credit or Instalment.
                                TotalIntOnIntAmt = TotalIntOnIntAmt + loanTrans.Amt;
                                BalIntBeforeTaxFiscalYear = BalAmtForLoanDed;
                                PrevTransDate = loanTrans.Dt;
                                tempBalAmt = BalAmtForLoanDed;
                                tempIntOnIntAmt = loanTrans.Amt;
                                tempIntAmt = objLoanMaster.int_amount;
                                isPerk = true;
                            }
                        }

                        int MthYear = 0;
                        int yr1, mth;
                        yr1 = 0;
                        mth = 0;
                        // loan_mnth_year is read as yyyymm digits; for example, 202403 gives yr1
                        // 2024 and mth 3. It needs at least six digits or Substring throws, and a
                        // failed parse leaves 0. When the value is not positive, the month comes
                        // from the transaction date instead.
                        if (loanTrans.loan_mnth_year > 0)
                        {
                            int.TryParse(loanTrans.loan_mnth_year.ToString().Substring(4, 2), out mth);
                            int.TryParse(loanTrans.loan_mnth_year.ToString().Substring(0, 4), out yr1);
                        }
                        else
                        {
                            MthYear = SylaTec.CommonFunctions.MonthYear(loanTrans.Dt);
                            int.TryParse(MthYear.ToString().Substring(4, 2), out mth);
                            int.TryParse(MthYear.ToString().Substring(0, 4), out yr1);
                        }
                        // The row stores the balance and rate captured before any after-interest
                        // balance change, with intdays set to the gap length and intamt to the
                        // interest just added.
                        if (isDefault)
                        {
                            objLoanPerkSumm.emp_code = objLoanMaster.emp_code;
                            objLoanPerkSumm.Loan_no = loanTrans.Loan_No;
                            objLoanPerkSumm.mnth = mth;
                            objLoanPerkSumm.yr = yr1;
                            objLoanPerkSumm.mnth_year = loanTrans.loan_mnth_year > 0 ? loanTrans.loan_mnth_year : MthYear;
                            objLoanPerkSumm.balamt = tempBalAmt;
                            objLoanPerkSumm.intdays = remdays;
                            objLoanPerkSumm.intper = tempIntAmt;
                            objLoanPerkSumm.intamt = BalInt;
                            objLoanPerkSumm.projtype = (byte)DraroTro.BO.StrEnum.ProjectionType.LoanIntInst;
                            objLoanPerkSumm.intperk = 0;
                            objLoanPerkSumm.IsPerk = 0;
                            lstLoanPerkSumm.Add(objLoanPerkSumm);
                        }
                        if (isPerk)
                        {
                            // A new object is needed here because the LoanIntInst row may already
                            // hold the previous one inside the list.
                            objLoanPerkSumm = new DraroTro.BO.Loan.LoanPerkSummary();
                            objLoanPerkSumm.emp_code = objLoanMaster.emp_code;
                            objLoanPerkSumm.Loan_no = loanTrans.Loan_No;
                            objLoanPerkSumm.mnth = mth;
                            objLoanPerkSumm.yr = yr1;
                            objLoanPerkSumm.mnth_year = loanTrans.loan_mnth_year > 0 ? loanTrans.loan_mnth_year : MthYear;
                            objLoanPerkSumm.balamt = tempBalAmt;
                            objLoanPerkSumm.intdays = remdays;
                            objLoanPerkSumm.intper = objLoanMaster.int_amount;
                            objLoanPerkSumm.intamt = tempIntOnIntAmt;
                            objLoanPerkSumm.projtype = (byte)DraroTro.BO.StrEnum.ProjectionType.LoanIntCap;
                            objLoanPerkSumm.intperk = 0;
                            objLoanPerkSumm.IsPerk = 0;
                            lstLoanPerkSumm.Add(objLoanPerkSumm);
                        }
                    }
                    // Balance After All Trans
                    days = 0;
                    // After the last transaction, the rest of the span, counted inclusively from
                    // IntFromDate to dtTillDate, is projected at the tax rate one month step at a
                    // time.
                    remdays = Convert.ToInt32(Microsoft.VisualBasic.DateAndTime.DateDiff("d", IntFromDate, dtTillDate, Microsoft.VisualBasic.FirstDayOfWeek.Sunday, Microsoft.VisualBasic.FirstWeekOfYear.System)) + 1;// For Number days from start date till end of FinYear-Dtfin
                    double TiltDatePlus30Days = 0;
                    int TotalDaysLeft = 0;
                    if (remdays > 0)
                    {
                        // Integer division gives the number of month steps; for example, 75 days
                        // gives 2 steps. The block after the loop adds one more step for any
                        // remainder.
                        TiltDatePlus30Days = remdays / 30;
                        TotalDaysLeft = 0;
                        for (int i = 0; i < TiltDatePlus30Days; i++)
                        {
                            // Each step uses IntFromDate's calendar month: days is that month's
                            // length, unless GetDaysDiff between the month end and IntFromDate
                            // returns a positive count, which is then used instead.
                            days = SylaTec.CommonFunctions.GetLastDateOfMonth(IntFromDate.Month, IntFromDate.Year).Day;
                            TotalDaysLeft = SylaTec.CommonFunctions.GetDaysDiff(SylaTec.CommonFunctions.GetLastDateOfMonth(IntFromDate.Month, IntFromDate.Year), IntFromDate, true);
                            if (TotalDaysLeft > 0)
                                days = TotalDaysLeft;
                            if (setupvalue == "0")
                            {
                                // The projected instalment ins_loan pays interest first when
                                // Emi_Loan is set and not "N"; the rest comes off the balance,
                                // capped at the balance. For example, with ins_loan 5000, balance
                                // 80000, int_amount 9 and 30 days, interest is 7200 / 365 × 30 =
                                // 591.78, so 4408.22 comes off, leaving 75591.78.
                                IntAmt = objLoanMaster.ins_loan - (objLoanMaster.Emi_Loan != null && objLoanMaster.Emi_Loan != "N" ? ((BalAmtForLoanDed * objLoanMaster.int_amount) / 100) / 365 * days : 0);
                                BalAmtForLoanDed = BalAmtForLoanDed - (BalAmtForLoanDed < IntAmt ? BalAmtForLoanDed : IntAmt);
                            }
                            // A negative balance skips the step's charge, and IntFromDate and
                            // remdays then stay where they are.
                            if (BalAmtForLoanDed >= BalForIntCalc)
                            {
                                if (setupval1 == "1")
                                {
                                    BalInt = ((BalAmtForLoanDed * rateint) / 100) / TotalDaysInYear;
                                }
                                else
                                {
                                    BalInt = ((BalAmtForLoanDed * rateint) / 100) / TotalDaysInYear * days;
                                }
                                TotalInt = TotalInt + BalInt;
                                tempBalAmt = BalAmtForLoanDed;
                                tempIntAmt = rateint;

                                if (setupvalue == "1")
                                {
                                    IntAmt = objLoanMaster.ins_loan - (objLoanMaster.Emi_Loan != null && objLoanMaster.Emi_Loan != "N" ? ((BalAmtForLoanDed * objLoanMaster.int_amount) / 100) / 365 * days : 0);
                                    BalAmtForLoanDed = BalAmtForLoanDed - (BalAmtForLoanDed < IntAmt ? BalAmtForLoanDed : IntAmt);
                                }

                                // A row is written only for a positive day count, though the
                                // interest has already been added to TotalInt.
                                if (days > 0)
                                {
                                    objLoanPerkSumm = new DraroTro.BO.Loan.LoanPerkSummary();
                                    objLoanPerkSumm.emp_code = objLoanMaster.emp_code;
                                    objLoanPerkSumm.Loan_no = objLoanMaster.loan_no;
                                    objLoanPerkSumm.mnth = IntFromDate.Month;
                                    objLoanPerkSumm.yr = IntFromDate.Year;
                                    objLoanPerkSumm.mnth_year = SylaTec.CommonFunctions.MonthYear(IntFromDate.Year, IntFromDate.Month);
                                    objLoanPerkSumm.balamt = tempBalAmt;
                                    objLoanPerkSumm.intdays = days;
                                    objLoanPerkSumm.intper = tempIntAmt;
                                    objLoanPerkSumm.intamt = BalInt;
                                    objLoanPerkSumm.projtype = (byte)DraroTro.BO.StrEnum.ProjectionType.LoanIntInst;
                                    objLoanPerkSumm.intperk = 0;
                                    objLoanPerkSumm.IsPerk = 0;
                                    lstLoanPerkSumm.Add(objLoanPerkSumm);
                                }

                                // IntFromDate advances by the days just charged, so the next step
                                // begins after them, and remdays shrinks by the same amount.
                                IntFromDate = IntFromDate.AddDays(days);
                                remdays = remdays - days;
                            }
                        }
                        // The remainder step uses the month-based day count rather than remdays,
                        // so it may charge more days than remain. It adds interest but does not
                        // reduce the balance.
                        if (remdays > 0)
                        {
                            if (BalAmtForLoanDed >= BalForIntCalc)
                            {
                                {
                                    days = SylaTec.CommonFunctions.GetLastDateOfMonth(IntFromDate.Month, IntFromDate.Year).Day;
                                    TotalDaysLeft = SylaTec.CommonFunctions.GetDaysDiff(SylaTec.CommonFunctions.GetLastDateOfMonth(IntFromDate.Month, IntFromDate.Year), IntFromDate, true);
                                    if (TotalDaysLeft > 0)
                                        days = TotalDaysLeft;
                                    if (setupval1 == "1")
                                    {
                                        BalInt = ((BalAmtForLoanDed * rateint) / 100) / TotalDaysInYear;
                                    }
                                    else
                                    {
                                        BalInt = ((BalAmtForLoanDed * rateint) / 100) / TotalDaysInYear * days;
                                    }
                                    TotalInt = TotalInt + BalInt;
                                    tempBalAmt = BalAmtForLoanDed;
                                    tempIntAmt = rateint;
                                    if (days > 0)
                                    {
                                        objLoanPerkSumm = new DraroTro.BO.Loan.LoanPerkSummary();
                                        objLoanPerkSumm.emp_code = objLoanMaster.emp_code;
                                        objLoanPerkSumm.Loan_no = objLoanMaster.loan_no;
                                        objLoanPerkSumm.mnth = IntFromDate.Month;
                                        objLoanPerkSumm.yr = IntFromDate.Year;
                                        objLoanPerkSumm.mnth_year = SylaTec.CommonFunctions.MonthYear(IntFromDate.Year, IntFromDate.Month);
                                        objLoanPerkSumm.balamt = tempBalAmt;
                                        objLoanPerkSumm.intdays = days;
                                        objLoanPerkSumm.intper = tempIntAmt;
                                        objLoanPerkSumm.intamt = BalInt;
                                        objLoanPerkSumm.projtype = (byte)DraroTro.BO.StrEnum.ProjectionType.LoanIntInst;
                                        objLoanPerkSumm.intperk = 0;
                                        objLoanPerkSumm.IsPerk = 0;
                                        lstLoanPerkSumm.Add(objLoanPerkSumm);
                                    }
                                    IntFromDate = IntFromDate.AddDays(days);
                                }
                            }
                        }
                    }
                    // The second projection starts at PrevTransDate, counts days without the +1
                    // and works on BalIntBeforeTaxFiscalYear at the loan's own rate. Its interest
                    // goes into TotalIntOnIntAmt, the amount set against TotalInt.
                    remdays = Convert.ToInt32(Microsoft.VisualBasic.DateAndTime.DateDiff("d", PrevTransDate, dtTillDate, Microsoft.VisualBasic.FirstDayOfWeek.Sunday, Microsoft.VisualBasic.FirstWeekOfYear.System));
                    if (remdays > 0)
                    {
                        TiltDatePlus30Days = remdays / 30;
                        for (int j = 0; j < TiltDatePlus30Days; j++)
                        {
                            if (BalIntBeforeTaxFiscalYear >= BalForIntCalc)
                            {
                                // Each step begins the day after PrevTransDate, so the month and
                                // the day count are taken from PrevTransDate.AddDays(1).
                                days = SylaTec.CommonFunctions.GetLastDateOfMonth(PrevTransDate.AddDays(1).Month, PrevTransDate.AddDays(1).Year).Day;
                                TotalDaysLeft = SylaTec.CommonFunctions.GetDaysDiff(SylaTec.CommonFunctions.GetLastDateOfMonth(PrevTransDate.AddDays(1).Month, PrevTransDate.AddDays(1).Year), PrevTransDate.AddDays(1), true);
                                if (TotalDaysLeft > 0)
                                    days = TotalDaysLeft;
                                rateint = objLoanMaster.int_amount;
                                // A nonzero int_amt is used as a fixed interest per step.
                                // Otherwise interest is balance × int_amount / 100 / 365 × days,
                                // replaced by CalcIntSlab on IntFormula when a formula is set;
                                // that call gets bal_loan rather than the running balance.
                                if (objLoanMaster.int_amt != 0)
                                {
                                    IntAmtCaledOnOpeningBalPlusTransaction = objLoanMaster.int_amt;
                                }
                                else
                                {
                                    IntAmtCaledOnOpeningBalPlusTransaction = (BalIntBeforeTaxFiscalYear * rateint) / 100 / 365 * days;
                                }
                                if (objLoanMaster.int_amt != 0)
                                {
                                    TotalIntOnIntAmt = TotalIntOnIntAmt + objLoanMaster.int_amt;
                                }
                                else
                                {
                                    if (!string.IsNullOrEmpty(objLoanMaster.IntFormula))
                                    {
                                        IntAmtCaledOnOpeningBalPlusTransaction = objLoanProcBLL.CalcIntSlab(FpSpread1, objLoanMaster.IntFormula, objLoanMaster.bal_loan, Convert.ToDouble(365), days);
                                    }
                                    TotalIntOnIntAmt = TotalIntOnIntAmt + IntAmtCaledOnOpeningBalPlusTransaction;
                                }
                                if (days > 0)
                                {
                                    objLoanPerkSumm = new DraroTro.BO.Loan.LoanPerkSummary();
                                    objLoanPerkSumm.emp_code = objLoanMaster.emp_code;
                                    objLoanPerkSumm.Loan_no = objLoanMaster.loan_no;
                                    objLoanPerkSumm.mnth = PrevTransDate.AddDays(1).Month;
                                    objLoanPerkSumm.yr = PrevTransDate.AddDays(1).Year;
                                    objLoanPerkSumm.mnth_year = SylaTec.CommonFunctions.MonthYear(PrevTransDate.AddDays(1).Year, PrevTransDate.AddDays(1).Month);
                                    objLoanPerkSumm.balamt = BalIntBeforeTaxFiscalYear;
                                    objLoanPerkSumm.intdays = days;
                                    objLoanPerkSumm.intper = rateint;
                                    objLoanPerkSumm.intamt = IntAmtCaledOnOpeningBalPlusTransaction;
                                    objLoanPerkSumm.projtype = (byte)DraroTro.BO.StrEnum.ProjectionType.LoanIntergration;
                                    objLoanPerkSumm.intperk = 0;
                                    objLoanPerkSumm.IsPerk = 0;
                                    lstLoanPerkSumm.Add(objLoanPerkSumm);
                                }
                                // The balance drops by ins_loan minus the interest part (int_amt
                                // or the day-based amount), capped at the balance. Here a null
                                // Emi_Loan counts as not "N", so the interest part is subtracted.
                                if (objLoanMaster.int_amt != 0)
                                {
                                    IntAmt = objLoanMaster.ins_loan - (objLoanMaster.Emi_Loan != "N" ? objLoanMaster.int_amt : 0);

                                    BalIntBeforeTaxFiscalYear = BalIntBeforeTaxFiscalYear - (BalIntBeforeTaxFiscalYear < IntAmt ? BalIntBeforeTaxFiscalYear : IntAmt);
                                }
                                else
                                {
                                    IntAmt = objLoanMaster.ins_loan - (objLoanMaster.Emi_Loan != "N" ? ((BalIntBeforeTaxFiscalYear * objLoanMaster.int_amount) / 100) / 365 * days : 0);
                                    BalIntBeforeTaxFiscalYear = BalIntBeforeTaxFiscalYear - (BalIntBeforeTaxFiscalYear < IntAmt ? BalIntBeforeTaxFiscalYear : IntAmt);
                                }
                                // PrevTransDate advances by the days just covered, so the next
                                // step and the remainder step start after them.
                                PrevTransDate = PrevTransDate.AddDays(days);

                                remdays = remdays - days;
                            }
                        }
                        // The remainder step charges one more month at the loan's rate. When
                        // int_amt is nonzero, IntAmtCaledOnOpeningBalPlusTransaction is not
                        // recomputed, so the row records the value from the last loop step, or 0
                        // if no step ran.
                        if (remdays > 0)
                        {
                            if (BalIntBeforeTaxFiscalYear >= BalForIntCalc)
                            {
                                days = SylaTec.CommonFunctions.GetLastDateOfMonth(PrevTransDate.AddDays(1).Month, PrevTransDate.AddDays(1).Year).Day;
                                TotalDaysLeft = SylaTec.CommonFunctions.GetDaysDiff(SylaTec.CommonFunctions.GetLastDateOfMonth(PrevTransDate.AddDays(1).Month, PrevTransDate.AddDays(1).Year), PrevTransDate.AddDays(1), true);
                                if (TotalDaysLeft > 0)
                                    days = TotalDaysLeft;
                                rateint = objLoanMaster.int_amount;
                                if (objLoanMaster.int_amt == 0)
                                {
                                    if (!string.IsNullOrEmpty(objLoanMaster.IntFormula))
                                    {
                                        IntAmtCaledOnOpeningBalPlusTransaction = objLoanProcBLL.CalcIntSlab(FpSpread1, objLoanMaster.IntFormula, objLoanMaster.bal_loan, Convert.ToDouble(365), days);
                                    }
                                    else
                                    {
                                        IntAmtCaledOnOpeningBalPlusTransaction = (BalIntBeforeTaxFiscalYear * rateint) / 100 / 365 * days;
                                    }
                                }
                                if (objLoanMaster.int_amt != 0)
                                {
                                    TotalIntOnIntAmt = TotalIntOnIntAmt + objLoanMaster.int_amt;
                                }
                                else
                                {
                                    TotalIntOnIntAmt = TotalIntOnIntAmt + IntAmtCaledOnOpeningBalPlusTransaction;
                                }
                                if (days > 0)
                                {
                                    objLoanPerkSumm = new DraroTro.BO.Loan.LoanPerkSummary();
                                    objLoanPerkSumm.emp_code = objLoanMaster.emp_code;
                                    objLoanPerkSumm.Loan_no = objLoanMaster.loan_no;
                                    objLoanPerkSumm.mnth = PrevTransDate.AddDays(1).Month;
                                    objLoanPerkSumm.yr = PrevTransDate.AddDays(1).Year;
                                    objLoanPerkSumm.mnth_year = SylaTec.CommonFunctions.MonthYear(PrevTransDate.AddDays(1).Year, PrevTransDate.AddDays(1).Month);
                                    objLoanPerkSumm.balamt = BalIntBeforeTaxFiscalYear;
                                    objLoanPerkSumm.intdays = days;
                                    objLoanPerkSumm.intper = rateint;
                                    objLoanPerkSumm.intamt = IntAmtCaledOnOpeningBalPlusTransaction;
                                    objLoanPerkSumm.projtype = (byte)DraroTro.BO.StrEnum.ProjectionType.LoanIntergration;
                                    objLoanPerkSumm.intperk = 0;
                                    objLoanPerkSumm.IsPerk = 0;
                                    lstLoanPerkSumm.Add(objLoanPerkSumm);
                                }
                                if (objLoanMaster.int_amt != 0)
                                {
                                    IntAmt = objLoanMaster.ins_loan - (objLoanMaster.Emi_Loan != "N" ? objLoanMaster.int_amt : 0);

                                    BalIntBeforeTaxFiscalYear = BalIntBeforeTaxFiscalYear - (BalIntBeforeTaxFiscalYear < IntAmt ? BalIntBeforeTaxFiscalYear : IntAmt);
                                }
                                else
                                {
                                    IntAmt = objLoanMaster.ins_loan - (objLoanMaster.Emi_Loan != "N" ? ((BalAmtForLoanDed * objLoanMaster.int_amount) / 100) / 365 * days : 0);
                                    BalIntBeforeTaxFiscalYear = BalIntBeforeTaxFiscalYear - (BalIntBeforeTaxFiscalYear < IntAmt ? BalIntBeforeTaxFiscalYear : IntAmt);
                                }
                                PrevTransDate = PrevTransDate.AddDays(days);
                            }
                        }
                    }
                }
            }

            // For housing loans, the interest borne and the principal repaid are written as
            // expense entries, and the ref list may be created here for the caller.
            if (isHousingLoan)
            {
                if (expenseList == null)
                {
                    expenseList = new List<DraroTro.BO.Tax.Expenses>();
                }
                ExpensesDB objExpDB = null;
                if (this.genrateTaxforHRMS)
                {
                    objExpDB = new ExpensesDB(provider, this.objSpineUserIdentity, dbType);
                }
                else
                {
                    objExpDB = new ExpensesDB(mCompanyCode, objSpineUserIdentity);
                }
                // An existing H/L entry is removed, updated and added back, so the list keeps a
                // single one holding the latest amounts.
                DraroTro.BO.Tax.Expenses objExp = expenseList.Where(a => a.type == "H" && a.type_of_payment == "L").FirstOrDefault();
                if (objExp == null)
                {
                    objExp = new DraroTro.BO.Tax.Expenses();
                }
                else
                {
                    expenseList.Remove(objExp);
                }
                objExp.emp_code = objLoanMaster.emp_code;
                objExp.dt = dtTillDate;
                objExp.type = "H";
                objExp.type_of_payment = "L";
                objExp.nar = "HUSG LOAN INT **";
                objExp.amt = TotalIntOnIntAmt;
                objExp.decamt = TotalIntOnIntAmt;
                // Save runs before InvAmt is set below, so the InvAmt choice is made on the
                // in-memory entry after saving.
                objExpDB.Save(objExp);
                // InvAmt follows IntMadeOrDec, matched without regard to case: "d" takes decamt,
                // "m" takes amt and "w" takes WebDecAmt. Any other value leaves InvAmt unchanged.
                if (IntMadeOrDec.ToLower() == "d") { objExp.InvAmt = objExp.decamt; } else if (IntMadeOrDec.ToLower() == "m") { objExp.InvAmt = objExp.amt; }
                else if (IntMadeOrDec.ToLower() == "w") { objExp.InvAmt = objExp.WebDecAmt; }
                expenseList.Add(objExp);
                // Unlike the interest entry, an existing P/H entry is kept unchanged and no new
                // one is created.
                if (!expenseList.Exists(a => a.type == "P" && a.type_of_payment == "H"))
                {
                    objExp = new DraroTro.BO.Tax.Expenses();
                    objExp.emp_code = objLoanMaster.emp_code;
                    objExp.dt = dtTillDate;
                    objExp.type = "P";
                    objExp.type_of_payment = "H";
                    objExp.nar = "HUSG LOAN REPAY **";
                    // Principal repaid = opening balance plus credits in the span minus the
                    // balance left after the final projection; for example, 80000 + 0 − 60000 =
                    // 20000.
                    objExp.amt = PrevBalWithIntOnProceeds - BalIntBeforeTaxFiscalYear;
                    objExp.decamt = PrevBalWithIntOnProceeds - BalIntBeforeTaxFiscalYear;
                    objExpDB.Save(objExp);
                    if (IntMadeOrDec.ToLower() == "d") { objExp.InvAmt = objExp.decamt; } else if (IntMadeOrDec.ToLower() == "m") { objExp.InvAmt = objExp.amt; }
                    else if (IntMadeOrDec.ToLower() == "w") { objExp.InvAmt = objExp.WebDecAmt; }
                    expenseList.Add(objExp);
                }
            }

            // For example, TotalInt 7000 and TotalIntOnIntAmt 5200 give 1800, and a negative
            // difference becomes 0. Math.Round with no mode rounds halves to even, so 1800.5
            // becomes 1800.
            double totalIntPerk = TotalInt - TotalIntOnIntAmt > 0 ? TotalInt - TotalIntOnIntAmt : 0;

            totalIntPerk = Math.Round(totalIntPerk, 0);
            // Rows are saved for this loan and month range only when the rounded amount is
            // positive. This happens before flgShowData is checked, so rows can be saved even when
            // the method returns 0.
            if (lstLoanPerkSumm != null && lstLoanPerkSumm.Count > 0 && totalIntPerk > 0)
            {
                objLoanPerkSummBLL.Save(lstLoanPerkSumm, loan_mnthyear, last_mnthyear, objLoanMaster.loan_no);
            }


            // A false flgShowData forces the result to 0 whatever the computed amount, so only
            // loans with positive credit before the span return a value.
            if (!flgShowData)
            {
                totalIntPerk = 0;
            }
            TaxPaid = totalIntPerk;
            if (!flgShowData) { TaxPaid = 0; }
            return TaxPaid;
        }

        #endregion
    }
}
