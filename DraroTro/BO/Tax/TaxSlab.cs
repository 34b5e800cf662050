/*
 * One income slab from IncomeFrom to IncomeTo with its rate, surcharge, cess and HCess, for years
 * f_year to t_year. SlabType's byte values are what TaxSlabDB.GetList receives.
 */
namespace DraroTro.BO.Tax
{
    public class TaxSlab
    {
        public double Cess { get; set; }
        public int f_year { get; set; }
        public double HCess { get; set; }
        public double IncomeFrom { get; set; }
        public double IncomeTo { get; set; }
        public double Rate { get; set; }
        public int SrNo { get; set; }
        public double Surcharge { get; set; }
        public int t_year { get; set; }

        /// <summary>Passed to TaxSlabDB.GetList as its regime switch (0 TaxSlab, 1 TaxSlabNew).</summary>
        public enum SlabType : byte
        {
            Tax = 0,
            Surcharge = 1
        }
    }
}
