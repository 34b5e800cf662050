/*
 * Pairs an integer Code with a display Name; Name starts null.
 */
namespace DraroTro.BO.Loan
{
    public class LoanDist
    {
        public int Code { get; set; }
        public string Name { get; set; }
    }
}
