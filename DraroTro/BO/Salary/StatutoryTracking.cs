/*
 * Record of one statutory payment item with its amounts due, interest and penalty, and its
 * created, due and execution dates. It also holds the delay in days, the status, department and
 * pay type as ids with display names, up to five document strings, a remark, the responsible
 * person and the user. Nullable Frm and To pairs for the created, due and execution dates stay
 * null until set.
 */
using System;

namespace DraroTro.BO.Salary
{
    public class StatutoryTracking
    {
        public string AmtCond { get; set; }
        public double AmtDue { get; set; }
        public double AmtInterest { get; set; }
        public double AmtPenalty { get; set; }
        public int AppStatus { get; set; }
        public string AppStatusName { get; set; }
        public DateTime CreatedDt { get; set; }
        public int DelayDays { get; set; }
        public string Doc1 { get; set; }
        public string Doc2 { get; set; }
        public string Doc3 { get; set; }
        public string Doc4 { get; set; }
        public string Doc5 { get; set; }
        /// <summary>
        /// DueDt, ExecDt and CreatedDt are non-nullable and read DateTime.MinValue when unset;
        /// DelayDays is stored, not computed from them.
        /// </summary>
        public DateTime DueDt { get; set; }
        public DateTime ExecDt { get; set; }
        public DateTime? FrmCreatedDt { get; set; }
        public DateTime? FrmDueDt { get; set; }
        public DateTime? FrmExeDt { get; set; }
        public int GovDept { get; set; }
        public string GovDeptName { get; set; }
        public int PayType { get; set; }
        public string PayTypeName { get; set; }
        public string Remark { get; set; }
        public string RespPer { get; set; }
        public int SrNo { get; set; }
        public DateTime? ToCreatedDt { get; set; }
        public DateTime? ToDueDt { get; set; }
        public DateTime? ToExeDt { get; set; }
        public int UserId { get; set; }
        public string UserName { get; set; }
    }
}
