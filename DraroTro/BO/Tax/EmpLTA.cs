/*
 * Employee record for LTA across four numbered years, holding an amount, exemption text, year and
 * Form16 flag for each year. It also carries a carry-forward switch, a column code and a company.
 * Linked employee, selection and filter objects hang off it.
 */
namespace DraroTro.BO.Tax
{
    public class EmpLTA
    {
        public bool AllowCarryForward { get; set; }
        /// <summary>
        /// Members that share a suffix from 1 to 4 form four parallel sets: Amount1, ExemptedYear1,
        /// ExmpYear1 and IsForm16ExistFY1, and so on.
        /// </summary>
        public double Amount1 { get; set; }
        public double Amount2 { get; set; }
        public double Amount3 { get; set; }
        public double Amount4 { get; set; }
        public string Col_code { get; set; }
        public int CompId { get; set; }
        public string Exempted { get; set; }
        public string ExemptedYear1 { get; set; }
        public string ExemptedYear2 { get; set; }
        public string ExemptedYear3 { get; set; }
        public string ExemptedYear4 { get; set; }
        public int ExmpYear { get; set; }
        public int ExmpYear1 { get; set; }
        public int ExmpYear2 { get; set; }
        public int ExmpYear3 { get; set; }
        public int ExmpYear4 { get; set; }
        public bool IsForm16ExistFY1 { get; set; }
        public bool IsForm16ExistFY2 { get; set; }
        public bool IsForm16ExistFY3 { get; set; }
        public bool IsForm16ExistFY4 { get; set; }
        public Employee objEmployee { get; set; }
        public SingleSelection objSingleSelection { get; set; }
        public StandardFilters objStandardFilters { get; set; }
    }
}
