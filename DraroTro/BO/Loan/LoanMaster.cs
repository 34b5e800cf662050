/*
 * Describes one employee loan: balance, instalment and interest amounts as doubles, the date
 * taken, code and formula strings, tax category and rate, account names, and the linked
 * SalaryColumn.
 */
using System;
using DraroTro.BO.Salary;

namespace DraroTro.BO.Loan
{
    public class LoanMaster
    {
        public double bal_loan { get; set; }
        public DateTime date_taken { get; set; }
        public string Emi_Loan { get; set; }
        public int emp_code { get; set; }
        public double ins_loan { get; set; }
        /// <summary>
        /// int_amount and int_amt are two separate properties; setting one leaves the other
        /// unchanged.
        /// </summary>
        public double int_amount { get; set; }
        public double int_amt { get; set; }
        public string IntCode { get; set; }
        public string IntFormula { get; set; }
        public string loan_code { get; set; }
        public int loan_no { get; set; }
        public int LoanTaxCategory { get; set; }
        /// <summary>
        /// objSalaryColumn has no initializer, so it stays null until a caller assigns it.
        /// </summary>
        public SalaryColumn objSalaryColumn { get; set; }
        public double TaxIntRate { get; set; }
        public string loan_ac_code { get; set; }
        public string TlyLoanAcName { get; set; }
    }
}
