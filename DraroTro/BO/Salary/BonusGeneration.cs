/*
 * Gathers the settings for one bonus run: a frmMnth_year to toMnth_year range, limits and amounts
 * as doubles, boolean switches for rounding, printing, inclusion and limits, sort and basis
 * strings, and twelve per-month amounts mnth01 to mnth12.
 */
namespace DraroTro.BO.Salary
{
    public class BonusGeneration
    {
        public string AdvanceBonus { get; set; }
        public double Bonus { get; set; }
        public double CalcOnMaximumSalary { get; set; }
        public string CalculateOn { get; set; }
        public bool CheckOnSalaryStructure { get; set; }
        /// <summary>
        /// CompId is a string here, while LetterMailLog and SalaryProcessEmployeeListView hold a
        /// company id as an int.
        /// </summary>
        public string CompId { get; set; }
        public double DaysPresentGreater { get; set; }
        public bool DisplayAdvanceBonus { get; set; }
        public bool IncludeLeftEmployees { get; set; }
        /// <summary>
        /// LowerLimit and UpperLimit are independent doubles; no code here relates one to the
        /// other.
        /// </summary>
        public double LowerLimit { get; set; }
        public bool MaxSalaryonPresentDay { get; set; }
        public double MinRs { get; set; }
        public string OrderBy { get; set; }
        public bool PaidIn { get; set; }
        public bool PrintDaysPresent { get; set; }
        public bool PrintGrandTotal { get; set; }
        public bool ReduceLowerLimit { get; set; }
        /// <summary>
        /// RoundOfFinal and RoundOfIndividual are separate switches, so both can be set at once.
        /// </summary>
        public bool RoundOfFinal { get; set; }
        public bool RoundOfIndividual { get; set; }
        public double UpperLimit { get; set; }
        public bool UptoBonusAmt { get; set; }
        public bool WithOutDays { get; set; }
        public int frmMnth_year { get; set; }
        /// <summary>
        /// mnth01 to mnth12 are twelve separate doubles rather than an array, so a month is reached
        /// by property name, not by index.
        /// </summary>
        public double mnth01 { get; set; }
        public double mnth02 { get; set; }
        public double mnth03 { get; set; }
        public double mnth04 { get; set; }
        public double mnth05 { get; set; }
        public double mnth06 { get; set; }
        public double mnth07 { get; set; }
        public double mnth08 { get; set; }
        public double mnth09 { get; set; }
        public double mnth10 { get; set; }
        public double mnth11 { get; set; }
        public double mnth12 { get; set; }
        public int toMnth_year { get; set; }
    }
}
