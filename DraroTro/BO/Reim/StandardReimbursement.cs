/*
 * Holds one grade-level reimbursement standard: a string AllowCF, a byte cal, an increment column
 * code, and linked Grade and SalaryColumn objects that stay null until assigned.
 */
using DraroTro.BO.Salary;

namespace DraroTro.BO.Reim
{
    public class StandardReimbursement
    {
        public string AllowCF { get; set; }
        public byte cal { get; set; }
        public string Increment_col_code { get; set; }
        public Grade objGrade { get; set; }
        public SalaryColumn objSalaryColumn { get; set; }
    }
}
