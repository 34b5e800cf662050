/*
 * One superannuation fund entry for an employee, with its amount, average rate, TDS deducted and
 * include flag, fund name and year range. Its three dates are nullable.
 */
using System;

namespace DraroTro.BO.Tax
{
    public class SuperAnnuation
    {
        public double Amt { get; set; }
        public double AvgRate { get; set; }
        public DateTime? dt { get; set; }
        public int emp_code { get; set; }
        public string emp_name { get; set; }
        public string emp_t_code { get; set; }
        public DateTime? EndDate { get; set; }
        public string FromYear { get; set; }
        public string FundName { get; set; }
        public byte IncludeTds { get; set; }
        public DateTime? StartDate { get; set; }
        public double TdsDeduct { get; set; }
        public string ToYear { get; set; }
        public int TransNo { get; set; }
    }
}
