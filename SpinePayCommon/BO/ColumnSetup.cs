namespace SpinePayCommon.BO
{
    /// <summary>
    /// One row of the ColumnSetup table: which salary column (col_code) a named setup (SetupName,
    /// e.g. "ESIC Gross") uses.
    /// </summary>
    public class ColumnSetup
    {
        public string AllowDeduct { get; set; }
        public string col_code { get; set; }
        public string flg { get; set; }
        public string SetupName { get; set; }
    }
}
