/*
 * Authorised person and signer details for tax forms. It holds the authorised person's name,
 * designation, place, signature and TDS lines, along with address parts, phone, mobile, email and
 * PAN. The signer's name, designation, relation, father's name and image are kept too.
 */
namespace DraroTro.BO.Tax
{
    public class Signature
    {
        public string Area { get; set; }
        public string AuthoDesig { get; set; }
        public string AuthoName { get; set; }
        public string AuthoPlace { get; set; }
        public string AuthoSign { get; set; }
        public string AuthoTDS1 { get; set; }
        public string AuthoTDS2 { get; set; }
        public string Branch { get; set; }
        public string Building { get; set; }
        public string City { get; set; }
        public string Email { get; set; }
        public string FlatNo { get; set; }
        public string Mobile { get; set; }
        public string PanNo { get; set; }
        public string Phone { get; set; }
        public string Pincode { get; set; }
        public string Road { get; set; }
        public string SignDesig { get; set; }
        public string SignFatherName { get; set; }
        /// <summary>
        /// SignId is the only integer here; Form24Q has an int member of the same name.
        /// </summary>
        public int SignId { get; set; }
        public string SignImage { get; set; }
        public string SignName { get; set; }
        public string SignRelation { get; set; }
        public string State { get; set; }
        public string STDCode { get; set; }
    }
}
