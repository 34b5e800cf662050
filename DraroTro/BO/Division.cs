/*
 * Pairs a nullable division id with the division's name.
 */
namespace DraroTro.BO
{
    public class Division
    {
        public int? DivisionId { get; set; }
        public string DivisionName { get; set; }
    }
}
