namespace DraroTro.BLL.Enums
{
    /// <summary>
    /// The action of a user log entry written by the managers; the value is the UserLog action id
    /// (2 = edit).
    /// </summary>
    public enum SpineLogActionType
    {
        UPDATE = 2
    }
}
