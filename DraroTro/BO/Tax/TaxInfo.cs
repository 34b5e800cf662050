/*
 * Employee context for a tax computation: the financial year with its start and end dates, the
 * join and leave months, processed months, last processed date and salary month. It also carries
 * flags for age band, woman, NRI, disability, joining, leaving and parent deductions.
 */
using System;

namespace DraroTro.BO.Tax
{
    public class TaxInfo
    {
        public bool AddSeriousDisability { get; set; }
        /// <summary>
        /// Present and total day counts come in pairs for the first and last month, and nothing
        /// here relates them.
        /// </summary>
        public int DaysPresentInFirstMonth { get; set; }
        public int DaysPresentInLastMonth { get; set; }
        public DateTime FinEndDate { get; set; }
        public DateTime FinStartDate { get; set; }
        public string FinYear { get; set; }
        public bool IsHandicaped { get; set; }
        public bool IsLeaving { get; set; }
        public bool IsNewJoinee { get; set; }
        public bool IsNRI { get; set; }
        public bool IsSeniorCitizen { get; set; }
        public bool IsSuperSeniorCitizen { get; set; }
        public bool IsWoman { get; set; }
        public DateTime LastProcessedDate { get; set; }
        public int MonthOfJoin { get; set; }
        public int MonthOfLeft { get; set; }
        public bool ParentNotSrCitizen_ExtraDed { get; set; }
        public bool ParentSrCitizen_ExtraDed { get; set; }
        public bool ParentSuperSrCitizen_ExtraDed { get; set; }
        public int ProcessedMonths { get; set; }
        public int SalaryMonth { get; set; }
        public int TotDaysinFirstMonth { get; set; }
        public int TotDaysinLastMonth { get; set; }
    }
}
