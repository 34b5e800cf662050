/*
 * Holds one year's leave amounts as doubles: one figure for each of cas, compen, L1 to L5, Oth,
 * priv and sk, plus y_ figures for five kinds, all keyed by year1.
 */
namespace DraroTro.BO.Leave
{
    public class LeaveMaster
    {
        public double cas_leave { get; set; }
        public double compen_leave { get; set; }
        public double L1_leave { get; set; }
        public double L2_leave { get; set; }
        public double L3_leave { get; set; }
        public double L4_leave { get; set; }
        public double L5_leave { get; set; }
        public double OthLeave { get; set; }
        public double priv_leave { get; set; }
        public double sk_leave { get; set; }
        /// <summary>
        /// The y_ figures exist only for cas, compen, Oth, priv and sk; L1 to L5 have none.
        /// </summary>
        public double y_cas_leave { get; set; }
        public double y_compen_leave { get; set; }
        public double y_Oth_leave { get; set; }
        public double y_priv_leave { get; set; }
        public double y_sk_leave { get; set; }
        public int year1 { get; set; }
    }
}
