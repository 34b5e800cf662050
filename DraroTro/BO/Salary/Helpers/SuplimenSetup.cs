/*
 * Holds four switches: DaysBased, TDSAmountBased and TDSRateBased as bools, and RestrictPF as a
 * byte.
 */
namespace DraroTro.BO.Salary.Helpers
{
    public class SuplimenSetup
    {
        public bool DaysBased { get; set; }
        public byte RestrictPF { get; set; }
        public bool TDSAmountBased { get; set; }
        public bool TDSRateBased { get; set; }
    }
}
