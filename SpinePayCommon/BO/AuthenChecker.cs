/*
 * Declares ActionCode, an enum whose only member, Select, equals 1.
 */
namespace SpinePayCommon.BO
{
    public class AuthenChecker
    {
        public enum ActionCode
        {
            Select = 1
        }
    }
}
