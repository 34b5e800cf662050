/*
 * Empty class with no members; an instance carries no data.
 */
namespace DraroTro.BO
{
    public class TablesData
    {
    }
}
