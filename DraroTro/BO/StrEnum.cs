using System;
using System.Reflection;

namespace DraroTro.BO
{
    /// <summary>
    /// Enums whose members carry a stored text through [StringValue("...")], and the look-ups
    /// between member and text.
    /// </summary>
    public static class StrEnum
    {
        [AttributeUsage(AttributeTargets.Field)]
        public class StringValueAttribute : Attribute
        {
            public string StringValue { get; }

            public StringValueAttribute(string value)
            {
                StringValue = value;
            }

            /// <summary>The text of the member's StringValue, or null when it has none.</summary>
            public static string GetStringValue(Enum value)
            {
                FieldInfo fi = value.GetType().GetField(value.ToString());
                StringValueAttribute[] attrs = fi?.GetCustomAttributes(typeof(StringValueAttribute), false) as StringValueAttribute[];
                return attrs != null && attrs.Length > 0 ? attrs[0].StringValue : null;
            }

            /// <summary>The member of T whose StringValue is value, or default(T) when none is.</summary>
            public static T GetEnumFromAttribute<T>(string value)
            {
                foreach (FieldInfo fi in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Static))
                {
                    StringValueAttribute[] attrs = fi.GetCustomAttributes(typeof(StringValueAttribute), false) as StringValueAttribute[];
                    if (attrs != null && attrs.Length > 0 && attrs[0].StringValue == value)
                        return (T)fi.GetValue(null);
                }
                return default(T);
            }
        }

        /// <summary>Kind of a loan perquisite row (LoanPerkSummary.projtype).</summary>
        public enum ProjectionType : byte
        {
            /// <summary>Interest at the tax rate.</summary>
            LoanIntInst = 0,
            /// <summary>Actual or capitalised interest.</summary>
            LoanIntCap = 1,
            LoanIntergration = 2
        }

        public static string GetStringValue(this Enum value)
        {
            return StringValueAttribute.GetStringValue(value);
        }
    }
}
