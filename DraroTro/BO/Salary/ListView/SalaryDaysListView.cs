/*
 * Holds one employee's day figures for a salary month: present, absent, paid, paid holiday,
 * weekly-off and total days, per-kind leave amounts with increment-style and encash-style values,
 * overtime and shift values, basic and new basic, an arrears date, codes, grade and the owning
 * BatchMast.
 */
using System;

namespace DraroTro.BO.Salary.ListView
{
    public class SalaryDaysListView
    {
        public double CLEnch { get; set; }
        public double COEnch { get; set; }
        /// <summary>
        /// DateArrears is non-nullable, so an unset value reads as DateTime.MinValue.
        /// </summary>
        public DateTime DateArrears { get; set; }
        /// <summary>
        /// L1 to L5 each have three doubles: the amount, an _ench value and an _increm value.
        /// </summary>
        public double L1 { get; set; }
        public double L1_ench { get; set; }
        public double L1_increm { get; set; }
        public double L2 { get; set; }
        public double L2_ench { get; set; }
        public double L2_increm { get; set; }
        public double L3 { get; set; }
        public double L3_ench { get; set; }
        public double L3_increm { get; set; }
        public double L4 { get; set; }
        public double L4_ench { get; set; }
        public double L4_increm { get; set; }
        public double L5 { get; set; }
        public double L5_ench { get; set; }
        public double L5_increm { get; set; }
        /// <summary>
        /// Besides L1_ench to L5_ench, the other encash-style values are named CLEnch, COEnch,
        /// OTEnch, PLEnch and skench, so each must be read by its exact name.
        /// </summary>
        public double OTEnch { get; set; }
        public double OthIncrement { get; set; }
        public double OthLeave { get; set; }
        public double PLEnch { get; set; }
        /// <summary>
        /// P_Count is a byte, so it holds 0 to 255.
        /// </summary>
        public byte P_Count { get; set; }
        public double basic { get; set; }
        public double cas_increm { get; set; }
        public double cas_leave { get; set; }
        public double compen_increm { get; set; }
        /// <summary>
        /// compen has separate accrued and enjoy figures, while cas, priv and sk each hold a single
        /// leave amount.
        /// </summary>
        public double compen_leave_accrued { get; set; }
        public double compen_leave_enjoy { get; set; }
        public double day_absent { get; set; }
        public double day_paid { get; set; }
        public double day_present { get; set; }
        public int emp_code { get; set; }
        public string emp_t_code { get; set; }
        public int gradeId { get; set; }
        public double leave_wo_pay { get; set; }
        public double new_basic { get; set; }
        public double not_hours { get; set; }
        /// <summary>
        /// objBatchMast starts as a new BatchMast, which itself creates a SalaryProgress list and a
        /// StandardFilters, so each instance allocates all three objects.
        /// </summary>
        public BatchMast objBatchMast { get; set; } = new BatchMast();
        public double ot_amount { get; set; }
        public double ot_hours { get; set; }
        public double paid_holiday { get; set; }
        /// <summary>
        /// post_absent and post_leave_wo_pay are strings, while day_absent and leave_wo_pay are
        /// doubles.
        /// </summary>
        public string post_absent { get; set; }
        public string post_leave_wo_pay { get; set; }
        public double priv_increm { get; set; }
        public double priv_leave { get; set; }
        public double shift_1 { get; set; }
        public double shift_2 { get; set; }
        public double shift_3 { get; set; }
        public double sk_increm { get; set; }
        public double sk_leave { get; set; }
        public double skench { get; set; }
        public int ticket_no { get; set; }
        public double tot_day { get; set; }
        public double wkly_off { get; set; }
    }
}
