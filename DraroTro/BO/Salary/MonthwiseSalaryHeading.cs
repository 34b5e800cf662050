/*
 * Holds the heading texts of a month-wise salary report for the particulars, month, year, payable,
 * paid and difference columns, with an int SalaryCols.
 */
namespace DraroTro.BO.Salary
{
    public class MonthwiseSalaryHeading
    {
        public string DiffrenceHead { get; set; }
        public string Month_Head { get; set; }
        public string PaidHead { get; set; }
        public string ParticularsHead { get; set; }
        public int SalaryCols { get; set; }
        public string Year_Head { get; set; }
        public string payableHead { get; set; }
    }
}
