/*
 * Carries one integer candidate ID, which stays 0 until a caller sets it.
 */
namespace DraroTro.BO.Recruitment
{
    public class CanEmpPay
    {
        public int CandidateID { get; set; }
    }
}
