namespace SpinePayCommon.BO
{
    /// <summary>The password history of the users (UA_UserPassLog); deleting it clears the history.</summary>
    public class UserPassLog
    {
    }
}
