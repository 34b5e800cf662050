/*
 * Holds one grade's leave settings: a byte cal, the GradeId, decimal lm_ amounts for the cas, com,
 * L1 to L5, Oth, priv and sk kinds, and integer prop_ values for five kinds.
 */
namespace DraroTro.BO.Leave
{
    public class LeaveInfo
    {
        public byte cal { get; set; }
        public int GradeId { get; set; }
        /// <summary>
        /// The lm_ values are decimal, while LeaveMaster keeps its leave amounts as double, so
        /// copying between the two needs an explicit conversion.
        /// </summary>
        public decimal lm_cas_leave { get; set; }
        public decimal lm_com_leave { get; set; }
        public decimal lm_L1_leave { get; set; }
        public decimal lm_L2_leave { get; set; }
        public decimal lm_L3_leave { get; set; }
        public decimal lm_L4_leave { get; set; }
        public decimal lm_L5_leave { get; set; }
        public decimal lm_OthLeave { get; set; }
        public decimal lm_priv_leave { get; set; }
        public decimal lm_sk_leave { get; set; }
        /// <summary>
        /// There are prop_ values only for cl, co, Oth, pl and sl; L1 to L5 have none.
        /// </summary>
        public int prop_cl { get; set; }
        public int prop_co { get; set; }
        public int prop_Oth { get; set; }
        public int prop_pl { get; set; }
        public int prop_sl { get; set; }
    }
}
