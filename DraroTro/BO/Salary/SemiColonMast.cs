/*
 * Property bag of strings and byte flags plus a Grade; it holds no logic.
 */
namespace DraroTro.BO.Salary
{
    public class SemiColonMast
    {
        public string AppCurrMonths { get; set; }
        public string AppFunc { get; set; }
        public string AppPastMonths { get; set; }
        public byte ExecCurrentMnth { get; set; }
        public string ExecMonths { get; set; }
        public string GroupSum { get; set; }
        public byte PrevMonthFlag { get; set; }
        public string SumCode { get; set; }
        public string col_code { get; set; }
        public string gr_code { get; set; }
        /// <summary>
        /// Initialised to a new Grade, so it is never null on construction, unlike the string
        /// members.
        /// </summary>
        public Grade objGrade { get; set; } = new Grade();
    }
}
