/*
 * Groups an employee's code, month-year value, grade id and SupType text.
 */
namespace DraroTro.BO.Salary
{
    public class SalaryEmployee
    {
        public int GradeId { get; set; }
        public string SupType { get; set; }
        public int emp_code { get; set; }
        public int mnth_year { get; set; }
    }
}
