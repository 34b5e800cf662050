/*
 * Writes pieces of an HTML table into a StringBuilder that the caller passes in and gets back.
 * Each call adds at most one kind of fragment, chosen by the tag and by which optional arguments
 * are set, so a table is built by a sequence of calls on the same builder.
 */
using SpineEssData;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DaldeNix.DAL;
using SpinePayCommon.DAL;
using SpinePayCommon.BO;
using SpinePayCommon.BLL;
using DraroTro.DAL;
using DraroTro.BO;
using DraroTro.BO.Salary;
using DraroTro.BLL;

namespace DaldeNix.BLL
{
    public partial class SalaryStructureManager
    {

        #region Doc
        /// <summary>
        /// Returns the same builder it was given, so calls can be chained. For "table" it only ever
        /// appends the closing tag, never an opening one.
        /// </summary>
        private StringBuilder BuildCTC_HTMLTabularBlockNew(String tag, Boolean tagToClose, StringBuilder sb
            , IEnumerable<PageField> obj = null, dynamic data = null, Boolean isHeader = false
            , IEnumerable<SalaryColumn> salaryColumns = null)
        {
            // Tags are compared in lower case, so "TR" and "tr" behave the same. Any tag other
            // than table or tr appends nothing.
            if (tag.ToLower() == "table")
            {
                if (tagToClose)
                    sb.Append("</table>");
            }
            else if (tag.ToLower() == "tr")
            {
                // Inputs are checked in a fixed order: page fields, then salary columns, then a
                // single data value. Only the first one that is non-null is rendered.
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
                        // The type must match exactly, so a value that is neither a double, a
                        // string nor a Dictionary<string, string> appends nothing.
                        if (data.GetType() == typeof(double))
                        {
                            sb.Append("<td class='text-right'>");
                            sb.Append(objSalarySlipDB.formatData(data, 11, ""));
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
                            // Only the values are written, one cell each, in the dictionary's own
                            // enumeration order.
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
                        // Row tags are written only when no fields, columns or data are passed.
                        if (tagToClose)
                            sb.Append("</tr>");
                        else
                            sb.Append("<tr>");
                    }
                }
            }
            return sb;

        }
        #endregion Doc
    }
}
