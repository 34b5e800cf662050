/*
 * Plain property bag holding a salary month and year, supplementary-adjustment and PF options, an
 * employee count, and nested batch, upload and filter objects.
 */
using DraroTro.BO;
using DraroTro.BO.Salary;

namespace AlreRex.Areas.PaySalary.Models
{
    /// <summary>
    /// Page model of the PaySalary area (supplementary and multiple salary structure pages).
    /// </summary>
    public class PaySalaryBO
    {
        public int AdjustInMnth_Year { get; set; }
        public bool AdjustSuppDayAbsForMonth { get; set; }
        public byte DoNotRestrictPF { get; set; }
        public int NoOfEmployees { get; set; }
        public bool ViewPayBaskSalaryDays { get; set; }
        public int mnth_year { get; set; }
        /// <summary>
        /// These start as new instances, so model binding and views reach their members without
        /// null checks.
        /// </summary>
        public BatchMast objBatchMast { get; set; } = new BatchMast();
        public FileUploder objFileUploder { get; set; } = new FileUploder();
        public StandardFilters objStandardFilters { get; set; } = new StandardFilters();
    }
}
