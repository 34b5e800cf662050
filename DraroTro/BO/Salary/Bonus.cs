/*
 * Holds one employee's bonus row: identity and personal fields as strings, grade id, salary, days
 * and bonus totals, advance and Puja bonuses, deduction amounts and company name.
 */
namespace DraroTro.BO.Salary
{
    public class Bonus
    {
        public double Income_Tax_Dept { get; set; }
        /// <summary>
        /// Paid_Date and completed_year are strings rather than dates or numbers, so they carry
        /// whatever text the caller sets.
        /// </summary>
        public string Paid_Date { get; set; }
        public double Puja_bonus { get; set; }
        public double advance_bonus { get; set; }
        public string company_name { get; set; }
        public string completed_year { get; set; }
        public string desig { get; set; }
        public int emp_code { get; set; }
        public string emp_name { get; set; }
        public string emp_t_code { get; set; }
        public string father_name { get; set; }
        public double fnf_loss_misconduct { get; set; }
        public int gradeid { get; set; }
        public string husband_name { get; set; }
        public string marital_status { get; set; }
        public string sex { get; set; }
        /// <summary>
        /// total_bonus is a plain property; it is not computed from advance_bonus, Puja_bonus or
        /// the deduction amounts.
        /// </summary>
        public double total_bonus { get; set; }
        public double total_days { get; set; }
        public double total_salary { get; set; }
    }
}
