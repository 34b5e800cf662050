using System;

namespace DraroTro.BO.BankAPI
{
    /// <summary>
    /// Sent to and read from the bank API as JSON (BankPayment_ICManager). OTP comes right after the
    /// identifiers: for every employee after the first it is sent empty and its text "OTP":"", is cut out
    /// of the JSON, so it must come before any free-text value and must not be the last member.
    /// </summary>
    public class BankAPI_Trans_IC
    {
        public string AGGRID { get; set; }
        public string AGGRNAME { get; set; }
        public string CORPID { get; set; }
        public string USERID { get; set; }
        public string URN { get; set; }
        public string UNIQUEID { get; set; }
        public string OTP { get; set; }
        public string AMOUNT { get; set; }
        public int BATCHID { get; set; }
        public string CREDITACC { get; set; }
        public string CREDITACCMask { get; set; }
        public string CURRENCY { get; set; }
        public string CUSTOMERINDUCED { get; set; }
        public string DEBITACC { get; set; }
        public int emp_code { get; set; }
        public string emp_name { get; set; }
        public string emp_t_code { get; set; }
        public string ErrMsg { get; set; }
        public string IFSC { get; set; }
        public int MNTHYEAR { get; set; }
        public decimal PAY_AMT { get; set; }
        public string PAYEENAME { get; set; }
        public string REMARKS { get; set; }
        public string REQID { get; set; }
        public string RESPONSE { get; set; }
        public string STATUS { get; set; }
        public decimal TOT_PAY_AMT { get; set; }
        public DateTime TRANS_DATE { get; set; }
        public int TRANSID { get; set; }
        public string TXNTYPE { get; set; }
        public string UTRNUMBER { get; set; }
    }
}
