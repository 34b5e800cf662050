/*
 * Holds one proportionate summary row for an employee and month: the master kind, value and text,
 * day and report factors, sheet and upload ids, upload type, user and line number.
 */
namespace DraroTro.BO.Salary
{
    public class PropSummary
    {
        public double DayFactor { get; set; }
        public string GroupBy { get; set; }
        public string MasterText { get; set; }
        /// <summary>
        /// MasterType is an int; the MasterTypeName enum runs from 1 for grade to 7 for
        /// categoryname, so 3 means dept after a cast.
        /// </summary>
        public int MasterType { get; set; }
        public int MasterVal { get; set; }
        public double ReportFactor { get; set; }
        public int SheetMastId { get; set; }
        public int UploadID { get; set; }
        public string UploadType { get; set; }
        public int UserId { get; set; }
        public string UserName { get; set; }
        public int emp_code { get; set; }
        public string emp_t_code { get; set; }
        public int iLineNo { get; set; }
        public int mnth_year { get; set; }
        public string mnth_year_name { get; set; }
    }
}
