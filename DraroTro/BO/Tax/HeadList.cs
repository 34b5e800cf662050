/*
 * One salary head by column code and name, with actual, previous, projected and total amounts.
 */
namespace DraroTro.BO.Tax
{
    public class HeadList
    {
        public double ActualAmount { get; set; }
        public string col_code { get; set; }
        public string col_name { get; set; }
        public double PrevAmount { get; set; }
        public double ProjAmount { get; set; }
        public double TotalAmount { get; set; }
    }
}
