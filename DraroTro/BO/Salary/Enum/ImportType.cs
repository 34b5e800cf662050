/*
 * Lists six import kinds; with no explicit values, Attendance is 0 and SalaryStructure is 5.
 */
namespace DraroTro.BO.Salary.Enum
{
    public enum ImportType
    {
        Attendance,
        AttendanceStructure,
        Column,
        Earnings,
        Present_AbsentDays,
        SalaryStructure
    }
}
