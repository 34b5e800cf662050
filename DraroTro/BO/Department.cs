/*
 * Pairs a department id with its name, which is held in dept.
 */
namespace DraroTro.BO
{
    public class Department
    {
        public int DeptId { get; set; }
        public string dept { get; set; }
    }
}
