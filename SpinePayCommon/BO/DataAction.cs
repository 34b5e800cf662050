namespace SpinePayCommon.BO
{
    /// <summary>Actions of the batch process logged in UserLog.ActionId (SalaryProcessManager), as UserLog.UserLogMode numbers them.</summary>
    public enum DataAction
    {
        DataAdded = UserLog.UserLogMode.Add,
        DataSaved = UserLog.UserLogMode.Edit,
        DataDeleted = UserLog.UserLogMode.Delete
    }
}
