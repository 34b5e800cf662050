/*
 * Holds four heading strings and an int SalaryCols as plain settable properties.
 */
namespace DraroTro.BO.Salary
{
    public class SalaryHeading
    {
        public string Col_Head { get; set; }
        public string CumuHead { get; set; }
        public string GrossHead { get; set; }
        public string NormalHead { get; set; }
        public int SalaryCols { get; set; }
    }
}
