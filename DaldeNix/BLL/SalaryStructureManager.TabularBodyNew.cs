/*
 * Writes the HTML table cells for one macro row of a salary structure into a shared StringBuilder,
 * and does nothing unless the named macro appears among the templates. When both the full and the
 * employee field lists are given, it emits one cell per field in the full list and fills only the
 * fields the employee has. With only the full list, it emits amount cells per field. Otherwise it
 * emits one cell per dictionary entry, or blank placeholder cells counted by the class fields
 * allowanceCnt, deductionCnt, variableCnt, reimCnt and empDetailCnt. BuildCTC_HTMLTabularBlockNew
 * produces the actual cell markup.
 */
using RestSharp;
using SylaTec;
using SpineEssData;
using SpinePayCommon.BLL;
using SpinePayCommon.BO;
using SpinePayCommon.DAL;
using DraroTro.BLL;
using DraroTro.BO;
using DraroTro.BO.Salary;
using DraroTro.DAL;
using DaldeNix.DAL;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Hosting;
using System.Web.UI;
using Microsoft.VisualBasic;

namespace DaldeNix.BLL
{
    public partial class SalaryStructureManager
    {
        private void SetTabularBodyNew(List<MacroTemplates> macroTemplates, string macroName, string tag, bool tagToClose, StringBuilder sb, List<PageField> allPageFields, List<PageField> empPageFields, Dictionary<string, Double> dicValues, bool isAmount = false)
        {
            if (macroTemplates != null)
            {
                if (macroTemplates.Any(x => x.MacroName.ToLower() == macroName))
                {
                    if (allPageFields != null && empPageFields != null)
                    {
                        foreach (PageField fld in allPageFields)
                        {
                            // FirstOrDefault returns null when the employee lacks this field,
                            // which sends the field to the blank-cell branch below.
                            PageField empPf = empPageFields.Where(x => x.FieldName == fld.FieldName).FirstOrDefault();

                            Double pgData = 0.00;
                            // TryGetValue leaves pgData at 0 when the field has no entry, so a
                            // field the employee has but with no stored value still renders as 0.
                            dicValues.TryGetValue(fld.FieldName, out pgData);

                            dynamic tdData = null;
                            if (isAmount)
                                tdData = Conversion.Val(pgData);
                            else
                                tdData = pgData;

                            if (empPf != null)
                            {
                                BuildCTC_HTMLTabularBlockNew(tag, tagToClose, sb, null, tdData);
                            }
                            else
                            {
                                // new_basic is the one exception: it renders whenever the
                                // dictionary holds it, even if the employee's fields lack it.
                                // Every other missing field still appends an empty cell, so the
                                // row keeps exactly one cell per entry of allPageFields.
                                if (dicValues.ContainsKey("new_basic") && fld.FieldName == "new_basic")
                                    BuildCTC_HTMLTabularBlockNew(tag, tagToClose, sb, null, tdData);
                                else
                                    sb.Append("<td></td>");
                            }
                        }
                    }
                    else if (allPageFields != null && dicValues != null)
                    {
                        // Without employee fields only amount rows produce output; when isAmount
                        // is false this branch appends nothing at all.
                        if (isAmount)
                        {
                            foreach (PageField fld in allPageFields)
                            {
                                if (dicValues.ContainsKey(fld.FieldName))
                                {
                                    dynamic tdData = null;
                                    tdData = Conversion.Val(dicValues[fld.FieldName]);

                                    BuildCTC_HTMLTabularBlockNew(tag, tagToClose, sb, null, tdData);
                                }
                                else
                                    sb.Append("<td></td>");
                            }
                        }
                    }
                    else
                    {
                        // This branch is reached when allPageFields is null, or when both
                        // empPageFields and dicValues are null.
                        if (isAmount)
                        {
                            if (dicValues != null && dicValues.Count > 0)
                            {
                                // Writes one cell per dictionary entry, in the dictionary's
                                // enumeration order, independent of any field list.
                                foreach (var dic in dicValues)
                                {
                                    dynamic tdData = null;

                                    tdData = Conversion.Val(dic.Value);

                                    BuildCTC_HTMLTabularBlockNew(tag, tagToClose, sb, null, tdData);
                                }
                            }
                            else
                            {
                                // With no values, the macro name selects how many placeholder
                                // cells to write; each is right-aligned and holds formatData's
                                // rendering of zero. An unrecognised macro yields a single empty
                                // cell.
                                if (macroName == "@@allowance")
                                {
                                    for (int i = 0; i < allowanceCnt; i++)
                                    {
                                        sb.Append("<td class='text-right'>");
                                        sb.Append(objSalarySlipDB.formatData(0, 11, string.Empty, false, 133));
                                        sb.Append("</td>");
                                    }
                                }
                                else if (macroName == "@@deduction")
                                {
                                    for (int i = 0; i < deductionCnt; i++)
                                    {
                                        sb.Append("<td class='text-right'>");
                                        sb.Append(objSalarySlipDB.formatData(0, 11, string.Empty, false, 133));
                                        sb.Append("</td>");
                                    }
                                }
                                else if (macroName == "@@variable")
                                {
                                    for (int i = 0; i < variableCnt; i++)
                                    {
                                        sb.Append("<td class='text-right'>");
                                        sb.Append(objSalarySlipDB.formatData(0, 11, string.Empty, false, 133));
                                        sb.Append("</td>");
                                    }
                                }
                                else if (macroName == "@@reimbursement")
                                {
                                    for (int i = 0; i < reimCnt; i++)
                                    {
                                        sb.Append("<td class='text-right'>");
                                        sb.Append(objSalarySlipDB.formatData(0, 11, string.Empty, false, 133));
                                        sb.Append("</td>");
                                    }
                                }
                                else
                                {
                                    sb.Append("<td></td>");
                                }
                            }
                        }
                        else
                        {
                            // Employee details with no data become empDetailCnt empty cells; any
                            // other non-amount case hands the whole dictionary, possibly null, to
                            // the dictionary overload.
                            if (macroName == "@@emp_details" && dicValues == null)
                            {
                                for (int i = 0; i < empDetailCnt; i++)
                                {
                                    sb.Append("<td></td>");
                                }
                            }
                            else
                            {
                                BuildCTC_HTMLTabularBlockNew(tag, tagToClose, sb, null, dicValues, false, null);
                            }
                        }
                    }
                }
            }
        }
    }
}
