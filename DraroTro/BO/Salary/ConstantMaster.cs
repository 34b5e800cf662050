/*
 * Describes one constant list item: its type, field and table names, integer id and code, and its
 * index, text, type id and value as strings.
 */
namespace DraroTro.BO.Salary
{
    public class ConstantMaster
    {
        public string ConstType { get; set; }
        public string FieldName { get; set; }
        public int ItemId { get; set; }
        /// <summary>
        /// ItemIndex, ItemTypeId and ItemVal are strings, while ItemId and ItemCode are ints.
        /// </summary>
        public string ItemIndex { get; set; }
        public string ItemText { get; set; }
        public string ItemTypeId { get; set; }
        public string ItemVal { get; set; }
        public string TabName { get; set; }
        public int ItemCode { get; set; }
    }
}
