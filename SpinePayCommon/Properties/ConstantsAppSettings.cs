namespace SpinePayCommon.Properties
{
    public class ConstantsAppSettings
    {
        /// <summary>The steps of the salary days process, numbered as SalaryProcessManager.SubProcessList() lists them.</summary>
        public enum SubProcess
        {
            AttFromTextFile = 1,
            MonthlySummary = 2,
            PaidHolidays = 3,
            WklyOffs = 4,
            OPExpense = 5,
            Reimbursements = 9,
            AbsentValToCL = 10,
            OtherAllowances = 15,
            AbsentValToWeeklyOff = 16,
            AdjustLeaveEnch = 17,
            AdjustLeaveBalance = 18,
            MonthlyOTSummary = 20,
            AttFromAPI = 21,
            AttFromSQLDorriNo = 22
        }

        /// <summary>Log entries (UserLog.ActionId) that record a failure.</summary>
        public enum LogType
        {
            Error = SpinePayCommon.BO.Enums.UserLogActions.Error
        }
    }
}
