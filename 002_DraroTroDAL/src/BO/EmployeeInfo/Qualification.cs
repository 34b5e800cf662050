namespace DraroTro.BO.EmployeeInfo
{
    public class Qualification
    {
    }
}
