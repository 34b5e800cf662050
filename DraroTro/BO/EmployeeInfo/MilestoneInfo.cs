/*
 * Wraps one file uploader, which starts null, unlike the uploaders on Employee.
 */
namespace DraroTro.BO.EmployeeInfo
{
    public class MilestoneInfo
    {
        public FileUploder objFileUploader { get; set; }
    }
}
