/*
 * Per-employee attendance, shift and overtime figures as doubles, keyed by emp_code and
 * emp_t_code, with a list of salary columns.
 */
using System.Collections.Generic;

namespace DraroTro.BO.Salary
{
    public class SuplementaryMultiple
    {
        public double PLEnch { get; set; }
        public double day_present { get; set; }
        public int emp_code { get; set; }
        public string emp_t_code { get; set; }
        public double leave_wo_pay { get; set; }
        /// <summary>
        /// Starts as an empty list, so items can be added without a null check.
        /// </summary>
        public List<SalaryColumn> lstSalaryColumn { get; set; } = new List<SalaryColumn>();
        public double not_hours { get; set; }
        public double ot_hours { get; set; }
        public double paid_holiday { get; set; }
        public double shift_1 { get; set; }
        public double shift_2 { get; set; }
        public double shift_3 { get; set; }
        public double wkly_off { get; set; }
    }
}
