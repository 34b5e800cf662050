/*
 * One promotion or transfer row: employee string code, name, New and Old string values, and
 * integer emp_code.
 */
namespace DraroTro.BO
{
    public class PromotionAndTransfer
    {
        public string EmployeeCode { get; set; }
        public string EmployeeName { get; set; }
        public string New { get; set; }
        public string Old { get; set; }
        public int emp_code { get; set; }
    }
}
