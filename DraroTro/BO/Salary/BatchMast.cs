/*
 * Describes one batch: its ids, code and serial number, the filter selections, the processing date
 * and date range, remark, user and employee count, and its BatchTrans rows and SalaryProgress
 * entries.
 */
using System;
using System.Collections.Generic;

namespace DraroTro.BO.Salary
{
    public class BatchMast
    {
        public string BatchCode { get; set; }
        public byte BatchFor { get; set; }
        public int Batchid { get; set; }
        public int Batchsrno { get; set; }
        /// <summary>
        /// The ...Ids properties and Emp_codes are single strings, so several ids have to fit into
        /// one text value.
        /// </summary>
        public string BranchIds { get; set; }
        public string CategoryIds { get; set; }
        /// <summary>
        /// Date_of_process, FromDate and ToDate are non-nullable, so unset values read as
        /// DateTime.MinValue.
        /// </summary>
        public DateTime Date_of_process { get; set; }
        public string DeptIds { get; set; }
        public string DesigIds { get; set; }
        public string DivisionIds { get; set; }
        public string Emp_codes { get; set; }
        public DateTime FromDate { get; set; }
        public string GU_BatchId { get; set; }
        public string GradeIds { get; set; }
        public string GroupIds { get; set; }
        public string Remark { get; set; }
        public byte SettledEmp { get; set; }
        public DateTime ToDate { get; set; }
        public int TotalEmps { get; set; }
        public string UnitIds { get; set; }
        public int Userid { get; set; }
        /// <summary>
        /// lstBatchTrans has no initializer and stays null until assigned, unlike
        /// lstSalaryProgress, which starts as an empty list.
        /// </summary>
        public List<BatchTrans> lstBatchTrans { get; set; }
        public List<SalaryProgress> lstSalaryProgress { get; set; } = new List<SalaryProgress>();
        public int mnth_year { get; set; }
        /// <summary>
        /// objStandardFilters starts as a new StandardFilters, so callers can set its members
        /// without a null check.
        /// </summary>
        public StandardFilters objStandardFilters { get; set; } = new StandardFilters();
    }
}
