/*
 * One visa record for a family member id, with the visa number and document.
 */
namespace DraroTro.BO.EmployeeInfo
{
    public class VisaInfo
    {
        public string VisaDoc { get; set; }
        public string MemName { get; set; }
        public int Mem_Id { get; set; }
        public string VisaNo { get; set; }
    }
}
