namespace SpinePayCommon.BO
{
    /// <summary>
    /// One row of the EntityConstant table: an item (ItemVal, ItemText) of a fixed list named by
    /// TabName and FieldName.
    /// </summary>
    public class EntityConstant
    {
        public string FieldName { get; set; }
        public string ItemText { get; set; }
        public string ItemVal { get; set; }
        public string TabName { get; set; }
    }
}
