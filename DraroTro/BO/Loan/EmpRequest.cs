/*
 * Carries one employee loan request or entry: amounts, balances and interest as doubles, the loan
 * number and description, request date and id, month, lock and processed markers, and upload and
 * web transaction numbers.
 */
using System;

namespace DraroTro.BO.Loan
{
    public class EmpRequest
    {
        public double Amount { get; set; }
        public double bal_loan { get; set; }
        public int emp_code { get; set; }
        public string emp_name { get; set; }
        public string emp_t_code { get; set; }
        /// <summary>
        /// EntryType is a plain string holding a code like those in the EntryType enum; Interest,
        /// Intrest and Int all use "I", so the string cannot tell those three apart.
        /// </summary>
        public string EntryType { get; set; }
        public double ins_loan { get; set; }
        public double int_amount { get; set; }
        public double IntAmt { get; set; }
        public int loan_no { get; set; }
        public string loandesc { get; set; }
        public byte Locked { get; set; }
        public int mnth_year { get; set; }
        public string Narration { get; set; }
        public string Processed { get; set; }
        /// <summary>
        /// RequestDt is a non-nullable DateTime, so an unset value reads as DateTime.MinValue
        /// rather than null.
        /// </summary>
        public DateTime RequestDt { get; set; }
        public int RequestID { get; set; }
        public int UploadId { get; set; }
        public int WebTransNo { get; set; }
    }
}
