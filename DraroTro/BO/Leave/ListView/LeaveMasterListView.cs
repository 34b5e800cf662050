/*
 * Keys a leave master row by integer employee code and year1.
 */
namespace DraroTro.BO.Leave.ListView
{
    public class LeaveMasterListView
    {
        public int emp_code { get; set; }
        public int year1 { get; set; }
    }
}
