namespace SpinePayCommon.BO
{
    public static class Enums
    {
        /// <summary>Actions logged in UserLog.ActionId, as UserLog.UserLogMode numbers them.</summary>
        public enum UserLogActions
        {
            Save = UserLog.UserLogMode.Add,
            Error = 24
        }
    }
}
