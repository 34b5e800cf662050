/*
 * Records a bank account registration: account and alias, aggregator and corporate ids,
 * registration and approval dates, status and reply.
 */
using System;

namespace DraroTro.BO.BankAPI
{
    public class Registration_IC
    {
        public string AccountNo { get; set; }
        public string AGGRID { get; set; }
        public string AGGRNAME { get; set; }
        public string ALIASID { get; set; }
        public DateTime APPROVEDDATE { get; set; }
        public string CORPID { get; set; }
        public int ID { get; set; }
        public string Message { get; set; }
        /// <summary>
        /// A byte, not a bool, so values other than 0 and 1 also fit.
        /// </summary>
        public byte REGISTERED { get; set; }
        public DateTime REGISTEREDDATE { get; set; }
        public string RESPONSE { get; set; }
        /// <summary>
        /// A numeric code beside the RESPONSE text; it reads 0 when not set.
        /// </summary>
        public int RESPONSECODE { get; set; }
        public string STATUS { get; set; }
        public string TransToken { get; set; }
        public string URN { get; set; }
        public string USERID { get; set; }
    }
}
