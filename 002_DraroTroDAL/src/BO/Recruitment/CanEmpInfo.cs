namespace DraroTro.BO.Recruitment
{
    public class CanEmpInfo
    {
    }
}
