namespace DraroTro.BO
{
    public class Division
    {
        public int? DivisionId { get; set; }
    }
}
