using System;
using System.Collections.Generic;
using System.Reflection;
using System.Web.Mvc;

namespace AlreRex.Models
{
    /// <summary>
    /// A field of a controller's model that is checked on post (the controller's static list
    /// lstSessFields): IsSessCheckReq fields must come back as they were when the record was opened
    /// (StoreFieldsSess / ValidateFieldsSess); IsConstant fields take their values from a constant
    /// table (TabName), IsConstReq when a value is required. FieldParent names the property of the
    /// model that holds the field; FieldTypeId 12 marks a date.
    /// </summary>
    public class ValidateFields
    {
        public string FieldName { get; set; }
        public string FieldParent { get; set; }
        public int FieldTypeId { get; set; }
        public bool IsConstant { get; set; }
        public bool IsConstReq { get; set; }
        public bool IsSessCheckReq { get; set; }
        public string TabName { get; set; }

        /// <summary>
        /// The name the field has in a posted form, e.g. "objPersonalDetails.BloodGroup".
        /// </summary>
        public string FormName
        {
            get { return string.IsNullOrEmpty(FieldParent) ? FieldName : FieldParent + "." + FieldName; }
        }

        /// <summary>
        /// The field's value as kept in the session: dates as yyyy-MM-dd, empty for none.
        /// </summary>
        public string ToSessValue(object value)
        {
            if (value == null || Convert.ToString(value).Trim() == string.Empty)
                return string.Empty;
            if (FieldTypeId == 12)
            {
                DateTime date;
                return DateTime.TryParse(Convert.ToString(value), out date) ? date.ToString("yyyy-MM-dd") : Convert.ToString(value).Trim();
            }
            return Convert.ToString(value).Trim();
        }

        /// <summary>
        /// The controller's fields checked in the session (its static lstSessFields), or none.
        /// </summary>
        public static List<ValidateFields> SessFields(ControllerBase controller)
        {
            FieldInfo field = controller.GetType().GetField("lstSessFields", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy);
            return (field == null ? null : field.GetValue(null) as List<ValidateFields>) ?? new List<ValidateFields>();
        }
    }
}
