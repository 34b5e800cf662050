/*
 * Carries one employee's row for salary processing: name, codes and dates, grade and organization
 * ids with their FlagVal counterparts, statutory flags, day and leave figures, pay rates, tax
 * amounts, and one Taxregime byte for each year pair from 2021 to 2627.
 */
using System;

namespace DraroTro.BO.Salary.ListView
{
    public class SalaryProcessEmployeeListView
    {
        /// <summary>
        /// BrColCodeFlagVal is a string, while the other FlagVal members are ints and
        /// SalStructFlagVal is a byte.
        /// </summary>
        public string BrColCodeFlagVal { get; set; }
        /// <summary>
        /// BrEsic, esic_flag, pf_flag and lab_flag are bytes rather than bools, so they are tested
        /// against numbers.
        /// </summary>
        public byte BrEsic { get; set; }
        public int BrFlagVal { get; set; }
        public int CateFlagVal { get; set; }
        /// <summary>
        /// CessAmt, HCessAmt, SurchageAmt, TDSAmt, TaxableIncome and TotalTaxPayable are
        /// independent doubles; TotalTaxPayable is not summed from the others here.
        /// </summary>
        public double CessAmt { get; set; }
        public int CompId { get; set; }
        public double ConvRate { get; set; }
        public int DeptFlagVal { get; set; }
        public int DesigFlagVal { get; set; }
        public int DivFlagVal { get; set; }
        public int GrFlagVal { get; set; }
        public int GroupFlagVal { get; set; }
        public double HCessAmt { get; set; }
        /// <summary>
        /// IsNRI is the only bool member.
        /// </summary>
        public bool IsNRI { get; set; }
        public double OthLeave { get; set; }
        /// <summary>
        /// All DateTime members here are non-nullable, so an unset date such as do_left reads as
        /// DateTime.MinValue rather than null.
        /// </summary>
        public DateTime PF_joindt { get; set; }
        public byte P_Count { get; set; }
        public DateTime ProbDate { get; set; }
        public int STAFlagVal { get; set; }
        public byte SalStructFlagVal { get; set; }
        public double SurchageAmt { get; set; }
        public double TDSAmt { get; set; }
        public double TaxableIncome { get; set; }
        /// <summary>
        /// Each year pair has its own byte, so covering a new year means adding a member here;
        /// CommonConstants.TaxRegime is int-based, so comparing these bytes with it needs a cast.
        /// </summary>
        public byte Taxregime_2021 { get; set; }
        public byte Taxregime_2122 { get; set; }
        public byte Taxregime_2223 { get; set; }
        public byte Taxregime_2324 { get; set; }
        public byte Taxregime_2425 { get; set; }
        public byte Taxregime_2526 { get; set; }
        public byte Taxregime_2627 { get; set; }
        public double TotalTaxPayable { get; set; }
        public int UnitFlagVal { get; set; }
        public double basic { get; set; }
        public int branchId { get; set; }
        public double cas_increm { get; set; }
        public int categoryid { get; set; }
        public double compen_leave_enjoy { get; set; }
        public DateTime date_cm { get; set; }
        public double day_present { get; set; }
        public int deptId { get; set; }
        public int divisionid { get; set; }
        public DateTime do_birth { get; set; }
        public DateTime do_join { get; set; }
        public DateTime do_left { get; set; }
        public DateTime do_resign { get; set; }
        public DateTime do_resignOffer { get; set; }
        public int emp_code { get; set; }
        public string emp_name { get; set; }
        public byte esic_flag { get; set; }
        public double gr_basic { get; set; }
        public int gradeId { get; set; }
        public int groupid { get; set; }
        public DateTime groupjoindt { get; set; }
        public double hr_rate { get; set; }
        public byte lab_flag { get; set; }
        /// <summary>
        /// mnth, year and mnth_year are three separate ints; none is derived from the others here,
        /// so a caller sets all three.
        /// </summary>
        public int mnth { get; set; }
        public int mnth_year { get; set; }
        /// <summary>
        /// month_daily and wkly_off are strings here, while SalaryDaysListView keeps wkly_off as a
        /// double.
        /// </summary>
        public string month_daily { get; set; }
        public double new_basic { get; set; }
        public double paid_holiday { get; set; }
        public byte pf_flag { get; set; }
        public double priv_increm { get; set; }
        public string sex { get; set; }
        public double sk_leave { get; set; }
        public int stateId { get; set; }
        public double tot_day { get; set; }
        public int unitid { get; set; }
        public string wkly_off { get; set; }
        public int year { get; set; }
    }
}
