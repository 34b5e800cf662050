/*
 * Names one family member by id and links back to its employee.
 */
namespace DraroTro.BO.EmployeeInfo
{
    public class FamilyMembers
    {
        public string MemName { get; set; }
        public int Mem_Id { get; set; }
        public Employee objEmployee { get; set; }
    }
}
