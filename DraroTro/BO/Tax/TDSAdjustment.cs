/*
 * One TDS row by month and batch for an employee and grade: TDS amount, adjustment, original and
 * running totals, supplementary type and paidin.
 */
namespace DraroTro.BO.Tax
{
    public class TDSAdjustment
    {
        public int BatchId { get; set; }
        public string emp_name { get; set; }
        public string Grade { get; set; }
        public int GradeId { get; set; }
        public int mnth_year { get; set; }
        public string Month { get; set; }
        public double OrgTotal { get; set; }
        public int paidin { get; set; }
        public double RunningTotal { get; set; }
        public string SupType { get; set; }
        public double TDSAdj { get; set; }
        public double TDSAmt { get; set; }
    }
}
