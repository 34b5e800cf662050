/*
 * Holds one month's loan perk figures for an employee and loan: balance, interest amount, days and
 * percent, perk markers, month and year keys, and a projection type.
 */
namespace DraroTro.BO.Loan
{
    public class LoanPerkSummary
    {
        public double balamt { get; set; }
        public int emp_code { get; set; }
        public double intamt { get; set; }
        public int intdays { get; set; }
        public double intper { get; set; }
        public int intperk { get; set; }
        public int IsPerk { get; set; }
        public int Loan_no { get; set; }
        public int mnth { get; set; }
        public int mnth_year { get; set; }
        /// <summary>
        /// projtype is a byte, and projTypeDesc is not derived from it; a caller sets both.
        /// </summary>
        public byte projtype { get; set; }
        public string projTypeDesc { get; set; }
        public int yr { get; set; }
    }
}
