/*
 * Appends one HTML table fragment per call to a caller-supplied StringBuilder. For "table" it can
 * only close the table. For "tr" it writes header or data cells from page fields, salary columns
 * or a single value, or, when none is given, an opening or closing row tag. Cells therefore sit
 * between separate open-row and close-row calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using DaldeNix.DAL;
using SpinePayCommon.BO;
using DraroTro.BO;
using DraroTro.BO.Salary;
using DraroTro.DAL;
using System.Data.SqlClient;

namespace DaldeNix.BLL
{
   public partial class SalaryStructureManager
    {       
        private StringBuilder BuildCTC_HTMLTabularBlock(string tag, bool tagToClose, StringBuilder sb, IEnumerable<PageField> obj = null, dynamic data = null, bool isHeader = false, IEnumerable<SalaryColumn> salaryColumns = null)
        {
            // Tags match regardless of case; any other tag leaves the builder unchanged.
            if (tag.ToLower() == "table")
            {
                if (tagToClose)
                    sb.Append("</table>");
            }
            else if (tag.ToLower() == "tr")
            {
                // Page fields win over salary columns, which win over data; only the first
                // non-null source is rendered.
                if (obj != null)
                {
                    foreach (PageField f in obj)
                    {
                        if (isHeader)
                            sb.Append("<th>" + f.FieldCaption + "</th>");
                        else
                            sb.Append("<td>" + f.FieldCaption + "</td>");
                    }
                }
                else if (salaryColumns != null)
                {
                    foreach (SalaryColumn k in salaryColumns)
                    {
                        if (isHeader)
                            sb.Append("<th>" + k.col_name + "</th>");
                        else
                            sb.Append("<td>" + k.col_name + "</td>");
                    }
                }
                else
                {
                    if (data != null)
                    {
                        // The exact runtime type picks the format, so a value of another type,
                        // such as a boxed int, appends nothing.
                        if (data.GetType() == typeof(double))
                        {
                            sb.Append("<td class='text-right'>");
                            // Doubles are formatted through formatData and right-aligned via the
                            // text-right class.
                            sb.Append(objSalarySlipDB.formatData(data, 11, "", false));
                            sb.Append("</td>");
                        }
                        else if (data.GetType() == typeof(string))
                        {
                            sb.Append("<td>");
                            sb.Append(data);
                            sb.Append("</td>");
                        }
                        else if (data.GetType() == typeof(Dictionary<string, string>))
                        {
                            // Each dictionary entry becomes one cell in enumeration order, showing
                            // only its value.
                            foreach (var x in data)
                            {
                                if (isHeader)
                                    sb.Append("<th>" + x.Value + "</th>");
                                else
                                    sb.Append("<td>" + x.Value + "</td>");
                            }
                        }
                    }
                    else
                    {
                        // With no cell source, the call writes only a row boundary, and isHeader
                        // has no effect.
                        if (tagToClose)
                            sb.Append("</tr>");
                        else
                            sb.Append("<tr>");
                    }
                }
            }
            // Returns the same builder so calls can be chained.
            return sb;
        }
    }
}
