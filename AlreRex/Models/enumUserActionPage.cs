namespace AlreRex.Models
{
    /// <summary>
    /// Actions of a settings page as they are written to UserLog.ActionId (the numbers of
    /// UserLog.UserLogMode: 2 is an edit).
    /// </summary>
    public enum enumUserActionPage
    {
        ViewEdit = 2
    }
}
