/*
 * Part of Form24QManager that builds a gross total income query joining employee, form16Q and
 * form24Q rows for one quarter and year, plus a module name shared across the class.
 */
using DaldeNix.DAL;
using DraroTro.BLL;
using DraroTro.DAL;
using SpinePayCommon.BLL;
using SpinePayCommon.DAL;
using DaldeNix.DAL.Tax;
using System.Text;
using SpineDBHelper;
using SpineEssData;
namespace DaldeNix.BLL.Tax
{
    public partial class Form24QManager
    {
        /// <summary>
        /// Public, static and not readonly, so any caller can change this name for the whole class.
        /// </summary>
        public static string MODULENAME = "Form 16";
        public double GrossTotalIncome(int quarter, int ForYear, ref int recordCount)
        {
            double bal4 = 0;
            StringBuilder QrString = new StringBuilder();
            QrString.Append(" SELECT bal4 as TotIncome ");
            QrString.Append(" FROM ");
            QrString.Append(" ((empinfo INNER JOIN form16Q ON empinfo.emp_code = form16Q.emp_code)");
            QrString.Append(" INNER JOIN form24Q ON form16Q.emp_code = form24Q.emp_code)");
            // The left join keeps employees whose DesigId has no DesigMaster row.
            QrString.Append(" LEFT JOIN DesigMaster ON empinfo.DesigId = DesigMaster.DesigId");
            // The three ? markers are positional and appear in the order quarter, quarter,
            // ForYear.
            QrString.Append(" WHERE form16Q.DataQuarter = ?");
            QrString.Append(" AND form24Q.DataQuarter = ?");
            QrString.Append(" AND ForYear = ?");
            // bal4 is returned as set at its declaration, and recordCount keeps the value the
            // caller passed.
            return bal4;

        }

    }
}
