/*
 * Holds only a candidate name, CanName, which starts null.
 */
namespace DraroTro.BO.Recruitment
{
    public class CandidateMaster
    {
        public string CanName { get; set; }
    }
}
