/*
 * Carries one payroll month's settings and progress as plain properties: date ranges, day counts,
 * employee counts by state, lock and pass text, and maker and checker codes. The OT dates are
 * nullable and start null, the other dates start at DateTime.MinValue, and the employee counts are
 * doubles.
 */
using System;

namespace DraroTro.BO.Salary
{
    public class SalaryMonth
    {
        public double ActiveEmpCount { get; set; }
        public string Checker { get; set; }
        public int CheckerCode { get; set; }
        public DateTime DTFrom { get; set; }
        public DateTime DTto { get; set; }
        public DateTime DtFrom1 { get; set; }
        public DateTime DtTo1 { get; set; }
        public int MakerCode { get; set; }
        public DateTime? OTFromDate { get; set; }
        public DateTime? OTToDate { get; set; }
        public double PendingEmpCount { get; set; }
        public DateTime ProcessDT { get; set; }
        public double ProcessedEmpCount { get; set; }
        public double cri { get; set; }
        public double da { get; set; }
        public string lock_st { get; set; }
        /// <summary>
        /// A byte, unlike SalaryStructure.mnth, which is an int.
        /// </summary>
        public byte mnth { get; set; }
        public string mnth_pass { get; set; }
        public int mnth_year { get; set; }
        public string mnth_year_name { get; set; }
        public double paidholiday { get; set; }
        public double plb { get; set; }
        public byte status { get; set; }
        public double tot_day { get; set; }
        public double wkly_off { get; set; }
        public int year { get; set; }
    }
}
