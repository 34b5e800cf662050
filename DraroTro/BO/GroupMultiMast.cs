/*
 * Pairs an integer flag value with an integer IsMendatory marker; both start at zero.
 */
namespace DraroTro.BO
{
    public class GroupMultiMast
    {
        public int FlagVal { get; set; }
        public int IsMendatory { get; set; }
    }
}
