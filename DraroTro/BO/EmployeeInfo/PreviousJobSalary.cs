/*
 * Pay and deduction totals from an employee's earlier job, over a from-to year span and a month
 * count.
 */
namespace DraroTro.BO.EmployeeInfo
{
    public class PreviousJobSalary
    {
        public int emp_code { get; set; }
        public int FromFy { get; set; }
        public int Noofmths { get; set; }
        public Employee objEmployee { get; set; }
        /// <summary>
        /// All amounts are doubles, so sums of many values can show binary rounding.
        /// </summary>
        public double ProfTax { get; set; }
        public double Tds { get; set; }
        public int ToFy { get; set; }
        public double Totalallow { get; set; }
        public double TotalBasic { get; set; }
        public double TotalDA { get; set; }
        public double TotalHra { get; set; }
        public double TotalPF { get; set; }
    }
}
