namespace SylaTec
{
    /// <summary>
    /// Setup codes of the leave heads, the salary batch stages and statuses kept in
    /// SalaryProgressMast, and date format numbers for CommonFunctions.FormatDate.
    /// </summary>
    public class SpineConstants
    {
        public const string PriviledgeLeave = "PriviledgeLeave";
        public const string SickLeave = "SickLeave";
        public const string CasualLeave = "CasualLeave";
        public const string OtherLeave = "OtherLeave";
        public const string L1Leave = "L1Leave";
        public const string L2Leave = "L2Leave";
        public const string L3Leave = "L3Leave";
        public const string L4Leave = "L4Leave";
        public const string L5Leave = "L5Leave";

        /// <summary>Stages of a salary batch; stage 4 is the processed salary.</summary>
        public static class SalaryProcessStage
        {
            public const int DaysPPP = 1;
            public const int DaysEntry = 2;
            public const int CalculatePay = 3;
            public const int Revoke = 5;
        }

        public static class ProcessStatus
        {
            public const byte Pending = 1;
            public const byte InProgress = 2;
            public const byte Completed = 3;
        }

        public static class DateFormat
        {
            public static readonly int DD_MM_YYYY = CommonFunctions.dateFormatNo;
        }
    }

    public class SpineGlobalConstants
    {
        /// <summary>Data types of a page field's text box.</summary>
        public enum TextBoxDataType
        {
            Text = 0,
            Integer,
            Integer2,
            Integer3,
            Integer4,
            Integer5,
            PositiveInteger,
            NumericValue,
            NumericRange,
            Date,
            ShortTime
        }
    }

    /// <summary>The action of a user log entry.</summary>
    public enum AppAction
    {
        Add = 1
    }
}
