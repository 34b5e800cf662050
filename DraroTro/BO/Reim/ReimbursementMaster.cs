/*
 * Holds one employee's reimbursement figures for a year1 to year2 span: opening, available, used,
 * balance, yearly, monthly, supporting and tax declaration amounts as doubles, with an increment
 * column code.
 */
using DraroTro.BO.Salary;

namespace DraroTro.BO.Reim
{
    public class ReimbursementMaster
    {
        public double AvailableBal { get; set; }
        public double bal_amount { get; set; }
        public string Increment_col_code { get; set; }
        public double MonthlyIncrem { get; set; }
        /// <summary>
        /// objEmployee and objSalaryColumn have no initializer and stay null until assigned.
        /// </summary>
        public Employee objEmployee { get; set; }
        public SalaryColumn objSalaryColumn { get; set; }
        public double OpBal { get; set; }
        public double SupportingAmt { get; set; }
        public double used_amount { get; set; }
        public int year1 { get; set; }
        public int year2 { get; set; }
        public double YearAmt { get; set; }
        public double TaxDecAmt { get; set; }
    }
}
