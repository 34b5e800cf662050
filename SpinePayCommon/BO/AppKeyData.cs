namespace SpinePayCommon.BO
{
    /// <summary>The application's name, which prefixes the key columns of its report data (e.g. "SpineEmpCode").</summary>
    public static class AppKeyData
    {
        public const string AppName = "Spine";
    }
}
