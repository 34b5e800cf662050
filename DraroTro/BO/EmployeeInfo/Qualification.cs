/*
 * One qualification: its name, the institute and the passing year as an int.
 */
namespace DraroTro.BO.EmployeeInfo
{
    public class Qualification
    {
        public string QualName { get; set; }
        public string Institute { get; set; }
        public int PassingYear { get; set; }
    }
}
