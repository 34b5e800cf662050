/*
 * Pairs a group id with the group's name.
 */
namespace DraroTro.BO
{
    public class Group
    {
        public int GroupID { get; set; }
        public string GroupName { get; set; }
    }
}
