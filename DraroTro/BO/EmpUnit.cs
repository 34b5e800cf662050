/*
 * Pairs a nullable unit id with the unit's name.
 */
namespace DraroTro.BO
{
    public class EmpUnit
    {
        public int? UnitID { get; set; }
        public string UnitName { get; set; }
    }
}
