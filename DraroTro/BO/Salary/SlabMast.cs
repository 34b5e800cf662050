/*
 * Holds one record of settable values with no behaviour of its own; every member is an
 * auto-property, so any checking or calculation over these values happens in code that fills or
 * reads it.
 */
namespace DraroTro.BO.Salary
{
    public class SlabMast
    {
        public string MnthList { get; set; }
        public string branch { get; set; }
        public string calc_on { get; set; }
        public double febfrmla { get; set; }
        public string for_col { get; set; }
        /// <summary>
        /// frmla comes first in a set of thirteen doubles, followed by frmla_01 through frmla_12;
        /// nothing here keeps them consistent.
        /// </summary>
        public double frmla { get; set; }
        public double frmla_01 { get; set; }
        public double frmla_02 { get; set; }
        public double frmla_03 { get; set; }
        public double frmla_04 { get; set; }
        public double frmla_05 { get; set; }
        public double frmla_06 { get; set; }
        public double frmla_07 { get; set; }
        public double frmla_08 { get; set; }
        public double frmla_09 { get; set; }
        public double frmla_10 { get; set; }
        public double frmla_11 { get; set; }
        public double frmla_12 { get; set; }
        /// <summary>
        /// frmla_W and frmla_W_01 through frmla_W_12 form a second, parallel set of thirteen
        /// doubles.
        /// </summary>
        public double frmla_W { get; set; }
        public double frmla_W_01 { get; set; }
        public double frmla_W_02 { get; set; }
        public double frmla_W_03 { get; set; }
        public double frmla_W_04 { get; set; }
        public double frmla_W_05 { get; set; }
        public double frmla_W_06 { get; set; }
        public double frmla_W_07 { get; set; }
        public double frmla_W_08 { get; set; }
        public double frmla_W_09 { get; set; }
        public double frmla_W_10 { get; set; }
        public double frmla_W_11 { get; set; }
        public double frmla_W_12 { get; set; }
        /// <summary>
        /// As a byte, mnth accepts 0 to 255; no narrower range is enforced here.
        /// </summary>
        public byte mnth { get; set; }
        public int mnth_yr { get; set; }
        /// <summary>
        /// Both nested objects are created with the instance, so their members can be read at once
        /// unless a caller assigns null.
        /// </summary>
        public Grade objGrade { get; set; } = new Grade();
        public State objState { get; set; } = new State();
        /// <summary>
        /// Nothing here requires sal_from to be at most sal_to.
        /// </summary>
        public double sal_from { get; set; }
        public double sal_to { get; set; }
        public int year_1 { get; set; }
    }
}
