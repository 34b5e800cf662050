/*
 * One month of HRA exemption figures by mnth_year: basic DA, HRA received, rent paid, staying
 * rate, derived amounts and the exemption.
 */
namespace DraroTro.BO.Tax
{
    public class MonthlyHRAExemptionList
    {
        public double BasicDA { get; set; }
        public double basicDA_By_StayingRate { get; set; }
        public double HRAExemption { get; set; }
        public double HraReceived { get; set; }
        public int mnth_year { get; set; }
        public double RentPaid { get; set; }
        public double rentPaidOfBasic { get; set; }
        public double StayingRate { get; set; }
    }
}
