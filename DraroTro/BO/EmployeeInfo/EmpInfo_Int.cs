/*
 * Holds an employee's country id and the contract type, exit type, pay mode and sponsor id members
 * suffixed _UAE.
 */
namespace DraroTro.BO.EmployeeInfo
{
    public class EmpInfo_Int
    {
        public string ContractType_UAE { get; set; }
        public int CountryId { get; set; }
        public string ExitType_UAE { get; set; }
        public string PayMode_UAE { get; set; }
        public int SponsorId_UAE { get; set; }
    }
}
