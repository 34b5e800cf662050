using System;

namespace SpinePayCommon.BO
{
    /// <summary>Which employees count as current between StartDate and EndDate.</summary>
    public class CurrentEmpFilter
    {
        public string EmployeeStatus { get; set; }
        public DateTime? EndDate { get; set; }
        public EmpSettleType SettledEmp { get; set; }
        public DateTime? StartDate { get; set; }
    }
}
