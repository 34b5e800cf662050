/*
 * Pairs a branch id with its name, which is held in the lower-case branch member.
 */
namespace DraroTro.BO
{
    public class Branch
    {
        public int BranchId { get; set; }
        public string branch { get; set; }
    }
}
