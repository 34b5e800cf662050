/*
 * Builds a date from a day and a packed month-year value and checks it against a date range.
 */
using SylaTec;
using System;
using System.Web;

namespace DaldeNix.BLL.ReportWriter
{
    public partial class XLBuilderManager
    {
        private DateTime? GetDate(int day, int mnthYear, DateTime fromDt, DateTime toDt)
        {
            try
            {
                // If nothing matches, the result stays DateTime.MinValue rather than null.
                DateTime dtTmp = default(DateTime);
                DateTime currentDate = new DateTime(CommonFunctions.GetYearFromMnthYear(mnthYear), CommonFunctions.GetMnthFromMnthYear(mnthYear), day);

                // Both bounds are inclusive, and the date also matches if moved one month either
                // way, but the unmoved date is returned.
                if (currentDate >= fromDt && currentDate <= toDt || currentDate.AddMonths(1) >= fromDt && currentDate.AddMonths(1) <= toDt || currentDate.AddMonths(-1) >= fromDt && currentDate.AddMonths(-1) <= toDt)
                {
                    dtTmp = currentDate;
                }

                return dtTmp;
            }
            catch (Exception ex)
            {
                // Reached when the day doesn't exist in that month, such as 31 in April, because
                // the DateTime constructor throws.
                return null;
            }
        }
    }
}
