/*
 * Describes one payment batch: its code, status, remark, employee count, total amount and
 * transaction date.
 */
using System;

namespace DraroTro.BO.BankAPI
{
    public class BankAPI_Batch_IC
    {
        public string BATCHCODE { get; set; }
        public int BATCHID { get; set; }
        public string BATCHREMARK { get; set; }
        public string BATCHSTATUS { get; set; }
        /// <summary>
        /// The employee count, the registered account and the total are nullable, so a batch can
        /// lack them.
        /// </summary>
        public int? EMPCOUNT { get; set; }
        public int MNTHYEAR { get; set; }
        public int? REGISTEREDACCID { get; set; }
        /// <summary>
        /// Null here means no total, which is not the same as zero.
        /// </summary>
        public decimal? TOT_PAY_AMT { get; set; }
        public DateTime TRANSDATE { get; set; }
        public string TXNTYPE { get; set; }
        public string VarName { get; set; }
    }
}
