/*
 * Filter and paging values for lists and reports, covering the batch and its month-year range,
 * company, employee, grade, state and sponsor. It also holds organisation names, search text, sort
 * column and direction, and page index and size. Only values are held here; the code that reads
 * the object applies them.
 */
using System;

namespace DraroTro.BO
{
    public class StandardFilters
    {
        public bool BasedOnMasterActual { get; set; }
        public string BatchFor { get; set; }
        public int BatchFromMnthYear { get; set; }
        public string BatchID { get; set; }
        public int BatchToMnthYear { get; set; }
        public bool Batch_Is_MnthYear { get; set; }
        public string CompId { get; set; }
        public bool CurrentEmpFilter { get; set; }
        /// <summary>
        /// EmpFromDate and EmpToDate are non-nullable, so when unset they read DateTime.MinValue
        /// rather than null.
        /// </summary>
        public DateTime EmpFromDate { get; set; }
        public DateTime EmpToDate { get; set; }
        public string EmployeeID { get; set; }
        public string EmployeeStatus { get; set; }
        public string ExtraFilterCond { get; set; }
        public string GradeID { get; set; }
        public string GradeName { get; set; }
        public string HideFilters { get; set; }
        public bool IncludeArrearInPTReport { get; set; }
        /// <summary>
        /// PageIndex and PageSize default to 0, and nothing here checks their range.
        /// </summary>
        public int PageIndex { get; set; }
        public int PageSize { get; set; }
        public bool RangeLeft { get; set; }
        public string SearchText { get; set; }
        public string SponsorID { get; set; }
        public string StateID { get; set; }
        public string StateName { get; set; }
        public int StdMonthYear { get; set; }
        public string orderByColumn { get; set; }
        public string orderByDirection { get; set; }
        public string BankName { get; set; }
        public string BranchName { get; set; }
        public string DepartmentName { get; set; }
        /// <summary>
        /// SponsorId_UAE is an int here, while SponsorID above is a string.
        /// </summary>
        public int SponsorId_UAE { get; set; }
        public string CategoryName { get; set; }
        public string DesignationName { get; set; }
        public string DivisionName { get; set; }
        public string EmployeeName { get; set; }
        public string GroupName { get; set; }
        public string UnitName { get; set; }
    }
}
