/*
 * Holds a yearly_ctc figure for the month mnth_year.
 */
namespace DraroTro.BO.Salary
{
    public class SalaryCard
    {
        public double yearly_ctc { get; set; }
        public int mnth_year { get; set; }
    }
}
