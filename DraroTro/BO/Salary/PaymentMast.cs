/*
 * Describes one payment batch for a month: its id and name, pay date, mode, total amount, lock and
 * authorization state with dates and user ids, and uploaded files.
 */
using System;
using System.Collections.Generic;

namespace DraroTro.BO.Salary
{
    public class PaymentMast
    {
        public string AccBaseType { get; set; }
        /// <summary>
        /// AuthoDate and LockDate are nullable and stay null until set, while PayDate is
        /// non-nullable and defaults to DateTime.MinValue.
        /// </summary>
        public DateTime? AuthoDate { get; set; }
        public int Autho_UserId { get; set; }
        public int BatchId { get; set; }
        public string BatchName { get; set; }
        public byte IsAuthorized { get; set; }
        public byte IsLocked { get; set; }
        public DateTime? LockDate { get; set; }
        public int Lock_UserId { get; set; }
        public DateTime PayDate { get; set; }
        public string PayMode { get; set; }
        public double TotalPayAmt { get; set; }
        public string VarName { get; set; }
        /// <summary>
        /// lstFileUploader starts as an empty list, so files can be added without a null check.
        /// </summary>
        public List<FileUploder> lstFileUploader { get; set; } = new List<FileUploder>();
        public int mnth_year { get; set; }
    }
}
