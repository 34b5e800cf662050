/*
 * One voucher line: a DRCR marker, cost center, particular, account name and employee code, with
 * debit and credit amounts.
 */
namespace DraroTro.BO.Salary.Helpers
{
    public class JvTallyData
    {
        public string DRCR { get; set; }
        public string CostCenter { get; set; }
        /// <summary>
        /// CreditAmt and DebitAmt are strings, so they must be parsed before they can be summed.
        /// </summary>
        public string CreditAmt { get; set; }
        public string DebitAmt { get; set; }
        public string Particular { get; set; }
        public string TallyAcName { get; set; }
        public string emp_t_code { get; set; }
    }
}
