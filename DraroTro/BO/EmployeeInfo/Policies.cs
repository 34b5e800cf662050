/*
 * One policy premium for an employee, with nullable from and to month-year bounds.
 */
namespace DraroTro.BO.EmployeeInfo
{
    public class Policies
    {
        public string Col_code { get; set; }
        public int emp_code { get; set; }
        public double PremiumAmt { get; set; }
        public int? FromMnthYear { get; set; }
        public int? ToMnthYear { get; set; }
    }
}
