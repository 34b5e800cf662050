/*
 * One perk row for an employee and year, with its perk name and value, four amounts QlyAmt1 to
 * QlyAmt4, and the recovered and taxable amounts under a serial number.
 */
namespace DraroTro.BO.Tax
{
    public class Form12BA
    {
        public int emp_code { get; set; }
        public int ForYear { get; set; }
        public string PerkName { get; set; }
        public double PerkValue { get; set; }
        public double QlyAmt1 { get; set; }
        public double QlyAmt2 { get; set; }
        public double QlyAmt3 { get; set; }
        public double QlyAmt4 { get; set; }
        public double RecoveredAmt { get; set; }
        public int Srno { get; set; }
        public double TaxableAmt { get; set; }
    }
}
