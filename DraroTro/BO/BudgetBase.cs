/*
 * Holds a single field id and nothing else.
 */
namespace DraroTro.BO
{
    public class BudgetBase
    {
        public int FieldId { get; set; }
    }
}
