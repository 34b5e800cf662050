/*
 * Holds one column's payable, paid and difference amounts as doubles, with column code, name,
 * month and year as strings.
 */
namespace DraroTro.BO.Salary
{
    public class MonthwiseSalaryAmount
    {
        public string Col_Code { get; set; }
        public string Col_name { get; set; }
        /// <summary>
        /// DiffrenceAmount is stored as given; it is not computed from PayableAmount and
        /// PaidAmount.
        /// </summary>
        public double DiffrenceAmount { get; set; }
        public double PaidAmount { get; set; }
        public double PayableAmount { get; set; }
        public string mnth { get; set; }
        public string year { get; set; }
    }
}
