/*
 * Per-employee tax flags: byte switches for the 80D and related additions, PF and the Adhar-PAN
 * link, and string flags for director, professional, supervisor, LWF manager and NRI. It also
 * holds a Sec80G cap percentage, the staying place, and one Taxregime byte for each suffix from
 * 2021 to 2627.
 */
namespace DraroTro.BO.Tax
{
    public class EmployeeFlagSetting
    {
        public byte Add80D { get; set; }
        public byte Add80D1 { get; set; }
        public byte Add80DD { get; set; }
        public byte Add80DSSR { get; set; }
        public string desig { get; set; }
        public string emp_code { get; set; }
        public string emp_name { get; set; }
        public string emp_t_code { get; set; }
        public byte IsAdharPanLink { get; set; }
        /// <summary>
        /// IsChecked is an int, while the other Is members are strings or bytes.
        /// </summary>
        public int IsChecked { get; set; }
        public string IsDirector { get; set; }
        public string IsLwfManager { get; set; }
        public string IsProfessional { get; set; }
        public string IsSupervisor { get; set; }
        public string NRIFlag { get; set; }
        public byte pf_noncont { get; set; }
        public double Sec80GCapPer { get; set; }
        public byte SpouseSrCitizen { get; set; }
        public string stayingin { get; set; }
        public byte Taxregime_2021 { get; set; }
        public byte Taxregime_2122 { get; set; }
        public byte Taxregime_2223 { get; set; }
        public byte Taxregime_2324 { get; set; }
        public byte Taxregime_2425 { get; set; }
        public byte Taxregime_2526 { get; set; }
        public byte Taxregime_2627 { get; set; }
    }
}
