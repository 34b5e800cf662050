/*
 * Tax challan deposit details: an amount with surcharge, cess, HCess, interest, late fee and
 * others, and the bank, BSR code, challan and cheque numbers. It also holds the deposit dates, pay
 * mode, quarter, TAN and company, with switches for current employees with PAN and for penalty
 * challans.
 */
using System;

namespace DraroTro.BO.Tax
{
    public class Form16B
    {
        public double amt { get; set; }
        public string bank { get; set; }
        public string BookEntry { get; set; }
        public string BSRCode { get; set; }
        public double Cess { get; set; }
        public string ChallanDoc { get; set; }
        public string ChallanNo { get; set; }
        public string chqno { get; set; }
        public int CompId { get; set; }
        public bool CurrentEmpWithPAN { get; set; }
        public DateTime DepDate { get; set; }
        public DateTime dt { get; set; }
        public byte Epayment { get; set; }
        /// <summary>
        /// ForFY is the only decimal here, while the money figures are doubles.
        /// </summary>
        public decimal ForFY { get; set; }
        public bool GenChallanForPenalty { get; set; }
        public double HCess { get; set; }
        public double Interest { get; set; }
        public double latefilefee { get; set; }
        public int mnth_year { get; set; }
        public double Others { get; set; }
        public string PayMode { get; set; }
        /// <summary>
        /// quarter is a byte, and nothing here checks its range.
        /// </summary>
        public byte quarter { get; set; }
        public int sr_no { get; set; }
        public double SurCharge { get; set; }
        public int TanId { get; set; }
        public int tmnth_year { get; set; }
    }
}
