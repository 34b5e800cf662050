/*
 * Pairs a nullable category id with a category name.
 */
namespace DraroTro.BO
{
    public class Category
    {
        public int? CategoryID { get; set; }
        public string CategoryName { get; set; }
    }
}
