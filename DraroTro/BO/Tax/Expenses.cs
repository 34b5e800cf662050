/*
 * One employee declaration row for tax, with declared, made and web amounts and section and tax
 * codes. It holds house owner name, PAN and address for rent, lease rent and furniture figures,
 * vehicle value and perk value. Approver remark, submit flag and an upload id are also carried.
 */
using System;

namespace DraroTro.BO.Tax
{
    public class Expenses
    {
        public double AccomodationAdjustment { get; set; }
        public string AddHsgExempt { get; set; }
        public double amt { get; set; }
        public string ApproverRemark { get; set; }
        public double cost_of_fur { get; set; }
        public double decamt { get; set; }
        public string DocName { get; set; }
        public string driver { get; set; }
        public DateTime dt { get; set; }
        public int emp_code { get; set; }
        /// <summary>
        /// HOwnerAdd1 to HOwnerAdd4 are four separate address lines, and nothing here joins them.
        /// </summary>
        public string HOwnerAdd1 { get; set; }
        public string HOwnerAdd2 { get; set; }
        public string HOwnerAdd3 { get; set; }
        public string HOwnerAdd4 { get; set; }
        public string HOwnerName { get; set; }
        public string HOwnerPan { get; set; }
        public string hp { get; set; }
        public int Inv_id { get; set; }
        public double InvAmt { get; set; }
        public string InvDetails { get; set; }
        public string IsHouseLetOut { get; set; }
        /// <summary>
        /// LeasedByEmployer, NRITaxFlag and WebFlag are byte flags, while IsHouseLetOut and
        /// SubmitFlag are strings, so their on and off values differ in type.
        /// </summary>
        public byte LeasedByEmployer { get; set; }
        public double LeaseRentAmt { get; set; }
        public string LenderType { get; set; }
        public string nar { get; set; }
        public byte NRITaxFlag { get; set; }
        public double PerkValue { get; set; }
        public string providedfor { get; set; }
        public double RecrAmtFromEmp { get; set; }
        public int RefSr_no { get; set; }
        /// <summary>
        /// RelWithOwner is the only nullable member, so an unset relation reads null rather than 0.
        /// </summary>
        public byte? RelWithOwner { get; set; }
        public string Remark { get; set; }
        /// <summary>
        /// Furniture cost, furniture rent and the furniture rent recovered from the employee are
        /// kept as separate figures; no total is derived here.
        /// </summary>
        public double rent_of_fur { get; set; }
        public double rent_of_fur_RecrEmp { get; set; }
        public double rent_per_a { get; set; }
        public double rent_value { get; set; }
        public int SectionId { get; set; }
        public int sr_no { get; set; }
        public string stayingin { get; set; }
        public string SubmitFlag { get; set; }
        public string TaxCode { get; set; }
        public string type { get; set; }
        public string type_of_payment { get; set; }
        public int UploadId { get; set; }
        public double VehicleValue { get; set; }
        public string Vehiexpby { get; set; }
        public string w_h_flag { get; set; }
        public double WebDecAmt { get; set; }
        public byte WebFlag { get; set; }
        public double WebMadeAmt { get; set; }
    }
}
