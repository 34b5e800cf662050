/*
 * Empty class with no members; instances carry no data.
 */
namespace DraroTro.BO.Tax
{
    public class MonthlyHeadList
    {
    }
}
