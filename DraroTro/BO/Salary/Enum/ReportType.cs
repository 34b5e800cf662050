/*
 * Lists two report layouts: Horizontal, the default 0, and Vertical, 1.
 */
namespace DraroTro.BO.Salary.Enum
{
    public enum ReportType
    {
        Horizontal,
        Vertical
    }
}
