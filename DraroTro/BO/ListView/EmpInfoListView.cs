/*
 * Pairs an employee's string code emp_t_code with its integer emp_code.
 */
namespace DraroTro.BO.ListView
{
    public class EmpInfoListView
    {
        public string emp_t_code { get; set; }
        public int emp_code { get; set; }
    }
}
