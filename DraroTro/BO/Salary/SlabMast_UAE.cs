/*
 * Day range from FromDays to ToDays, with an integer Graduity.
 */
namespace DraroTro.BO.Salary
{
    public class SlabMast_UAE
    {
        public int FromDays { get; set; }
        public int Graduity { get; set; }
        public int ToDays { get; set; }
    }
}
