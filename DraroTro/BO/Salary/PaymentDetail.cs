/*
 * Holds one employee's payment for a month and batch: bank account, branch and IFSC, beneficiary
 * name, amounts already paid, payable and to pay, pay mode and type, cheque details, remarks and
 * company email.
 */
using System;

namespace DraroTro.BO.Salary
{
    public class PaymentDetail
    {
        /// <summary>
        /// AlreadyPaidAmount, PayableAmount and PayAmt are independent doubles; nothing here
        /// relates PayAmt to the other two.
        /// </summary>
        public double AlreadyPaidAmount { get; set; }
        public string BankAccNo { get; set; }
        public string BankBranch { get; set; }
        public string BankIFSC { get; set; }
        public int BatchId { get; set; }
        public string BatchName { get; set; }
        public string BenefiName { get; set; }
        /// <summary>
        /// ChequeDate is nullable and stays null when no cheque date is set, unlike the
        /// non-nullable dates in most other rows.
        /// </summary>
        public DateTime? ChequeDate { get; set; }
        public string ChequeNo { get; set; }
        public string CompEmail { get; set; }
        /// <summary>
        /// IsMaxRecExist and PayType are bytes, not bools or enums.
        /// </summary>
        public byte IsMaxRecExist { get; set; }
        public double PayAmt { get; set; }
        public string PayMode { get; set; }
        public byte PayType { get; set; }
        public double PayableAmount { get; set; }
        public string Remarks { get; set; }
        public string TransType { get; set; }
        public string VarName { get; set; }
        public int emp_code { get; set; }
        public string emp_name { get; set; }
        public string emp_t_code { get; set; }
        public int mnth_year { get; set; }
    }
}
