/*
 * Appends a run of table header cells to the caller's StringBuilder: the first cell shows the
 * title, centred, and records the column count in data-val, while the rest stay empty.
 */
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI;
using System.Net.Mail;
using FarPoint.Web.Spread;
using System.Web.UI.HtmlControls;

namespace DaldeNix.BLL
{
    public partial class SalaryStructureManager
    {
        private StringBuilder SetEmptyTh(StringBuilder sb, int columnCount,string title)
        {
            // A columnCount of zero or less appends nothing, and the same builder comes back
            // unchanged.
            for (int a = 0; a < columnCount; a++)
            {
                if(a==0)
                sb.Append("<th class='text-center' data-val='"+columnCount+"' >"+title+"</th>");
                else
               sb.Append("<th></th>");
            }
            return sb;
        }
        
    }
}
