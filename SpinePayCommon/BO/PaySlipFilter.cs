namespace SpinePayCommon.BO
{
    /// <summary>One employee and month (or month range) of a payslip run, and what was made for it.</summary>
    public class PaySlipFilter
    {
        public string AltEmailID { get; set; }
        public string Email { get; set; }
        public int EmpCode { get; set; }
        public string EmpName { get; set; }
        public string EmpTCode { get; set; }
        public int FrmMnthYr { get; set; }
        public string htmlData { get; set; }
        public string isProcessed { get; set; }
        public int MnthYr { get; set; }
        public DraroTro.BO.Salary.Atten1_Notes objAtten1_Notes { get; set; }
        public DraroTro.BO.FileUploder objFileUploader { get; set; }
        public string templateName { get; set; }
        public int ToMnthYr { get; set; }
    }
}
