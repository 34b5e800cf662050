using System;

namespace SpinePayCommon.BO
{
    /// <summary>The password state of a user: locked, to be changed at first login, expiry date.</summary>
    public class UserPassPolicy
    {
        public DateTime ExpDate { get; set; }
        public string FirstLogFlag { get; set; }
        public string PassLock { get; set; }
        public int UserId { get; set; }
    }
}
