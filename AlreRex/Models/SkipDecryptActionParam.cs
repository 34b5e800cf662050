using System;

namespace AlreRex.Models
{
    /// <summary>
    /// Marks an action (or a controller) whose parameters come as plain text, so
    /// DecryptActionParam leaves them as they are.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = false)]
    public class SkipDecryptActionParamAttribute : Attribute
    {
    }
}
