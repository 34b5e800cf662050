namespace DaldeNix.DAL
{
    public partial class SalarySlipDB
    {
        /// <summary>
        /// Date format of the @@todaydate macro; empty takes CommonFunctions's default date format.
        /// </summary>
        private string datefrmt = "";
    }
}
