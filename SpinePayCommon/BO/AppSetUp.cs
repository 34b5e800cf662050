namespace SpinePayCommon.BO
{
    /// <summary>
    /// One row of the AppSetUp table: a setting (SetupType) of a module (DisplayValue).
    /// </summary>
    public class AppSetUp
    {
        public enum CommonSetupType
        {
            ServerUserName,
            ServerUserPass
        }

        public string DefaultValue { get; set; }
        public int DisplayOrder { get; set; }
        public string DisplayValue { get; set; }
        public int IsActive { get; set; }
        public string OldSetupValue { get; set; }
        /// <summary>The setting's code, which is its SetupType.</summary>
        public string SetupCode { get { return SetupType; } }
        public string SetupDesc { get; set; }
        public string SetupRemark { get; set; }
        public string SetupType { get; set; }
        public string SetupValue { get; set; }
        public int ValueType { get; set; }
    }
}
