/*
 * The type of a PageField (objFieldType): its name and display name.
 */
namespace SpinePayCommon.BO
{
    public class FieldType
    {
        public string FieldTypeName { get; set; }
        public string UserDisplayName { get; set; }
    }
}
