/*
 * Settings for a Form24Q file: company, year range and quarter, deductor and ministry types, and
 * the previous acknowledgement number. It also covers signer id, state and file extension, with
 * switches for employees without PAN and for showing employee codes.
 */
namespace DraroTro.BO.Tax
{
    public class Form24Q
    {
        public bool chkGenfileWithoutPan { get; set; }
        public bool chkShowEmpCode { get; set; }
        public int CompId { get; set; }
        public string DeductorType { get; set; }
        public string Extension { get; set; }
        public int FromYear { get; set; }
        public string MinistryOtherType { get; set; }
        public string MinistryType { get; set; }
        public string PreviousAckNo { get; set; }
        public int quarter { get; set; }
        public string RD_EmpAddChange { get; set; }
        public string RD_PayingIsEmployer { get; set; }
        public string RD_PreviousAck { get; set; }
        public int SignId { get; set; }
        public string State { get; set; }
        public int ToYear { get; set; }
    }
}
