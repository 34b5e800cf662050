/*
 * One loan line for display: Amount, Int, LoanNo and date_taken are strings, while BalAmount and
 * BalInt are doubles.
 */
namespace DraroTro.BO.Salary
{
    public class LoanDetails
    {
        public string Amount { get; set; }
        public double BalAmount { get; set; }
        public double BalInt { get; set; }
        public string Int { get; set; }
        public string LoanName { get; set; }
        public string LoanNo { get; set; }
        public string date_taken { get; set; }
    }
}
