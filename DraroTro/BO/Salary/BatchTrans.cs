/*
 * Flags, for one batch, employee and month, whether a leave master, a reimbursement master and a
 * salary structure exist and whether reimbursement is required.
 */
namespace DraroTro.BO.Salary
{
    public class BatchTrans
    {
        public int BatchId { get; set; }
        public bool LeaveMastExist { get; set; }
        public bool ReimMastExist { get; set; }
        public bool ReimRequired { get; set; }
        public bool SalaryStructureExist { get; set; }
        public int mnth_year { get; set; }
        /// <summary>
        /// objEmployee starts as a new Employee and is not null unless it is reassigned.
        /// </summary>
        public Employee objEmployee { get; set; } = new Employee();
    }
}
