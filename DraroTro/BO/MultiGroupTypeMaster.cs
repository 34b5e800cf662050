/*
 * Pairs a group name with its AttachVariable string; both start null.
 */
namespace DraroTro.BO
{
    public class MultiGroupTypeMaster
    {
        public string GroupName { get; set; }
        public string AttachVariable { get; set; }
    }
}
