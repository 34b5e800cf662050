namespace DraroTro.BO
{
    public class GroupMultiMast
    {
        public string FlagVal { get; set; }
        public int IsMendatory { get; set; }
    }
}
