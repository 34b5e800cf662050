/*
 * Records one loan transaction: amount, date, entry type code, loan month and number, lock byte,
 * narration, interest, serial number and subtype.
 */
using System;

namespace DraroTro.BO.Loan
{
    public class LoanTransaction
    {
        public double Amt { get; set; }
        public DateTime Dt { get; set; }
        /// <summary>
        /// EntryType holds the code string, not an EntryType enum value.
        /// </summary>
        public string EntryType { get; set; }
        public int loan_mnth_year { get; set; }
        public int Loan_No { get; set; }
        public byte Locked { get; set; }
        public string Narration { get; set; }
        /// <summary>
        /// objEmployee and objLoanMaster have no initializer and stay null until assigned.
        /// </summary>
        public Employee objEmployee { get; set; }
        public LoanMaster objLoanMaster { get; set; }
        public double SalInt { get; set; }
        public int SrNo { get; set; }
        public string subtype { get; set; }
    }
}
