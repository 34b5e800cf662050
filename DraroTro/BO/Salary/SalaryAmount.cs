/*
 * Holds one salary column's normal, gross and cumulative amounts, keyed by column code and name.
 */
namespace DraroTro.BO.Salary
{
    public class SalaryAmount
    {
        public string Col_Code { get; set; }
        public string Col_name { get; set; }
        public double CumuAmount { get; set; }
        public double GrossAmount { get; set; }
        public double NormalAmount { get; set; }
    }
}
