/*
 * Holds only a nullable designation id, with no name.
 */
namespace DraroTro.BO
{
    public class Designation
    {
        public int? DesigId { get; set; }
    }
}
