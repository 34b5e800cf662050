/*
 * Identifies a leave use by integer employee code, a leave type string and an integer
 * start_mnth_year.
 */
namespace DraroTro.BO.Leave
{
    public class LeaveUsed
    {
        public int emp_code { get; set; }
        public string LeaveType { get; set; }
        public int start_mnth_year { get; set; }
    }
}
