/*
 * Builds proportionate salary reports and imports proportionate splits. Each PropSummary entry
 * gives part of an employee's month (a DayFactor, or optionally a ReportFactor) to a master value
 * such as a grade or branch. The report methods fetch these entries through GetList and split
 * every amount column of the caller's source table in proportion to each entry's share of the
 * employee-month total. GetDetailReportData lays out rows per group with month totals, differences
 * and employee totals, while GetSummeryReportData collapses the split amounts to one row per
 * MasterText. ImportData reads a delimited file, checks each line and then each employee-month
 * total against attendance or 100, saves the batch and writes a user log.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using SpinePayCommon.BO;
using DraroTro.BO.Salary;
using System.IO;
using DaldeNix.DAL.ReportWriter;
using SylaTec;
using SpinePayCommon.BLL;
using DraroTro.BLL;
using Microsoft.VisualBasic;
namespace DaldeNix.BLL
{
    /// <summary>
    /// Bound to one company and user: the constructor decrypts the company code once, and every
    /// data-access object or manager the methods create is given either that code or the same user
    /// identity.
    /// </summary>
    public class PropSummaryManager
    {
        /// <summary>
        /// Passed to Type.GetType in every catch block to name the logging type handed to
        /// ExceptionLog.
        /// </summary>
        private const string MYNAMESPACE = "DaldeNix.BLL.PropSummaryManager";
        /// <summary>
        /// Created in the constructor and replaced by a fresh instance in ImportData just before
        /// saving; GetList, Delete and GetMaxUploadId use whichever instance is current.
        /// </summary>
        private DaldeNix.DAL.PropSummaryDB objPropSummaryDB = null;
        private SpinePayCommon.BO.SpineUserIdentity objSpineUserIdentity = null;
        /// <summary>
        /// Holds the count returned by the last Delete call, which treats any value above zero as
        /// success.
        /// </summary>
        private int retVal = 0;
        // Company Code
        private string mCompanyCode = string.Empty;

        public static string MODULENAME = "Proportinate Master";
        /// <summary>
        /// Constructor
        /// </summary>
        public PropSummaryManager(SpineUserIdentity objSpineUserIdentity)
        {
            this.objSpineUserIdentity = objSpineUserIdentity;
            // The identity carries the company code encrypted; it is decrypted here once and the
            // plain value is what every data-access object in this class receives. The constructor
            // has no catch, so a failure here reaches whoever creates the manager.
            mCompanyCode = GlobalFunctions.SpineDecrypt(GlobalFunctions.getHashKey(GlobalFunctions._DOTNETCOSNT), objSpineUserIdentity.CompanyCode);
            objPropSummaryDB = new DaldeNix.DAL.PropSummaryDB(mCompanyCode, objSpineUserIdentity);
        }

        /// <summary>
        /// Fetches proportionate summary entries for the report.
        /// </summary>
        /// <returns>List of proportionate summary entities</returns>

        public List<PropSummary> GetList(int rptFor, FilterAndFields obj, string groupBy, string reportBasedOn, string empList = "")
        {
            try
            {
                // Forwards to the data layer with reportBasedOn placed ahead of groupBy in the
                // argument list. empList is the comma-separated employee list built by the report
                // methods from their source table.
                return objPropSummaryDB.GetList(rptFor, obj, reportBasedOn, groupBy, empList);
            }
            catch (Exception ex)
            {
                // Any exception is logged as a database error and turned into null; both report
                // methods test for null and return null themselves, so their callers get no
                // exception from here.
                Type myType = Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Cannot find record of Proportinate Master.", ex, myType, SylaTec.ExceptionHandler.ExceptionType.DataBaseSQL);
                return null;
            }
        }
        /// <summary>
        ///  used to Get Detail Report Data
        /// </summary>
        /// <returns>DataTable of detail report rows</returns>
        public DataTable GetDetailReportData(DataTable data, FilterAndFields obj, int rptFor, string groupBy,ref string reportBasedOn)
        {
            try
            {
                // The incoming value is ignored and overwritten from the ProportinateBasedOn
                // setting; because the parameter is ref, the caller learns whether the returned
                // table has a Days or a Percentage column.
                reportBasedOn = ReportBasedOn();
                // Only employees present in the source table are requested: each distinct
                // "Additional Emp Code" is concatenated with an empty string so it converts as
                // text, then the codes are joined into the list passed to GetList.
                List<int> empCodes = data != null ? data.AsEnumerable().Select(x => Convert.ToInt32(x["Additional Emp Code"] + "")).Distinct().ToList() : null;
                string empCodeList = CsharpHelper.ConvertToCommaSeperatedString(empCodes);
                // The order by emp_code then mnth_year is what the layout loop relies on: entries
                // of one employee-month must sit next to each other, so that a change in either
                // key marks the end of a block and triggers its closing rows.
                List<PropSummary> list = GetList(rptFor, obj, groupBy, reportBasedOn, empCodeList)?.OrderBy(x => x.emp_code).ThenBy(x=>x.mnth_year).ToList();
                // A null list means GetList already logged a failure; the report is abandoned with
                // null.
                if (list == null) return null;
                int[] Employee = list != null ? list.Select(x => x.emp_code).Distinct().ToArray() : null;
                // Distinct GroupBy values drive the outer loop; each group is laid out on its own,
                // keeping the employee and month order inside it, and ends with a Group Total row
                // when groupBy is not empty.
                List<string> filterList = list != null ? list.Select(x => x.GroupBy).Distinct().ToList() : null;
                int empCode = 0;
                int mnthYear = 0;
                double mnthFactor = 0;
                double reportMnthFactor = 0;            
                int lineCount = 0;
                int count = list == null ? 0 : list.Count;
                int seriesNo = 0;
                string tempGroup = "";
                bool isGroupTotal = false;
                MasterTypeName masterTypeName = (MasterTypeName)rptFor;
                DataTable dt = new DataTable();

            
                dt.Columns.Add("EmpCode");
                dt.Columns.Add("GroupBy");
                dt.Columns.Add("Month Year");
                dt.Columns.Add("Filter");
                // The share column takes its name from the setting; every row writer below repeats
                // this same test so that it addresses the column that exists.
                if (reportBasedOn == "D")
                {
                    dt.Columns.Add("Days");
                }
                else
                {
                    dt.Columns.Add("Percentage");
                }

                foreach (SpinePayCommon.BO.PageField pf in obj.PageFieldList)
                {
                    // Serial number and the three Additional helper columns are only keys for
                    // finding source rows, so they are left out; every other page field becomes a
                    // column named by its trimmed caption, and the same filter is repeated
                    // wherever a row is filled.
                    if (pf.FieldCaption.ToLower() != "sr no" && pf.FieldCaption != "Additional Days Present" && pf.FieldCaption != "Additional Month Year" && pf.FieldCaption != "Additional Emp Code")
                    {
                        dt.Columns.Add(pf.FieldCaption.Trim());
                    }
                }

               
                foreach (string group in filterList)
                {
                    // Taken from the already sorted list, so Where keeps the emp_code and
                    // mnth_year order inside the group.
                    List<PropSummary> lstEmployee = list.Where(x => x.GroupBy == group).ToList();
                    // count is the number of entries in this group; when lineCount reaches it the
                    // loop knows the last entry has been written and closes the final block.
                    count = lstEmployee == null ? 0 : lstEmployee.Count;
                    lineCount = 0;
                    tempGroup = group;
                    // Resetting both keys to zero makes the first entry of each group take the
                    // opening branch instead of closing the previous group's block, which was
                    // already closed when its lineCount reached count.
                    empCode = 0;
                    mnthYear = 0;
                    isGroupTotal = false;
                 
                    foreach (PropSummary property in lstEmployee)
                    {
                        // seriesNo is the index the next added row will get; every cell written
                        // for this entry goes through it, and the closing branch advances it in
                        // step with each row it adds or inserts.
                        seriesNo = dt.Rows.Count;
                        lineCount++;
                        // Opening branch for a group's first entry: it records the employee-month
                        // key, computes the divisors and adds the row this entry will fill.
                        if (empCode == 0 && mnthYear == 0)
                        {
                            empCode = property.emp_code;
                            mnthYear = property.mnth_year;
                            // mnthFactor is the group's total DayFactor for this employee-month
                            // and reportMnthFactor the total ReportFactor; each entry's share is
                            // its own factor divided by these. For example, entries of 20 and 10
                            // days give mnthFactor 30 and shares of two thirds and one third.
                            mnthFactor = lstEmployee.Where(x => x.emp_code == empCode && x.mnth_year == mnthYear).Sum(x => x.DayFactor);
                            reportMnthFactor = lstEmployee.Where(x => x.emp_code == empCode && x.mnth_year == mnthYear).Sum(x => x.ReportFactor);
                            dt.Rows.Add();
                        }
                        else if (empCode != property.emp_code || mnthYear != property.mnth_year)
                        {
                            // A new employee or month closes the previous block. The row added
                            // here is written as the month-total row of the previous key at index
                            // seriesNo, and the current entry's own row is added further down
                            // after the closing rows.
                            dt.Rows.Add();

                            // The closing rows are skipped only while the "Group Total" flag is
                            // set. The flag is cleared at the start of each group and again
                            // after this check.
                            if (!isGroupTotal)
                            {
                                // The month-total row repeats, for the previous employee-month,
                                // the source value of each amount column taken straight from the
                                // data table, so it shows what that block's split rows should add
                                // up to.
                                dt.Rows[seriesNo]["EmpCode"] = (empCode == 0 ? property.emp_code : empCode);
                                dt.Rows[seriesNo]["Month Year"] = SylaTec.CommonFunctions.GetMonthYearName(mnthYear, "MMM") + " - Total";
                                dt.Rows[seriesNo]["Filter"] = "";
                                dt.Rows[seriesNo]["GroupBy"] = tempGroup;
                                if (reportBasedOn == "D")
                                {
                                    dt.Rows[seriesNo]["Days"] = "";
                                }
                                else
                                {
                                    dt.Rows[seriesNo]["Percentage"] = "";
                                }

                                foreach (SpinePayCommon.BO.PageField pf in obj.PageFieldList)
                                {
                                    if (pf.FieldCaption.ToLower() != "sr no" && pf.FieldCaption != "Additional Days Present" && pf.FieldCaption != "Additional Month Year" && pf.FieldCaption != "Additional Emp Code")
                                    {

                                        if (pf.ColType == "SALARY" || pf.ColType == "FRMLA" || pf.ColType == "CALC")
                                        {
                                            // FirstOrDefault takes the first source row of the
                                            // employee-month; when none matches, the numeric
                                            // default 0 is written.
                                            dt.Rows[seriesNo][pf.FieldCaption.Trim()] = data.AsEnumerable().Where(x => Convert.ToInt32(x["Additional Emp Code"]) == empCode && Convert.ToInt32(x["Additional Month Year"]) == mnthYear).Select(x => Conversion.Val(x[pf.FieldCaption.Trim()])).FirstOrDefault();
                                        }
                                        else
                                        {
                                            dt.Rows[seriesNo][pf.FieldCaption.Trim()] = "";
                                        }
                                    }
                                }

                                // For difference
                                DataRow newRow = dt.NewRow();
                                // Advancing seriesNo and then inserting at seriesNo - 1 places the
                                // Difference row at the index where the month total was written,
                                // pushing the total one row down so that seriesNo points at it
                                // again.
                                seriesNo++;
                                newRow["EmpCode"] = empCode;
                                newRow["Month Year"] = "Difference";
                                newRow["Filter"] = "";
                                newRow["GroupBy"] = tempGroup;
                                if (reportBasedOn == "D")
                                {
                                    newRow["Days"] = "";
                                }
                                else
                                {
                                    newRow["Percentage"] = "";
                                }

                                foreach (SpinePayCommon.BO.PageField pf in obj.PageFieldList)
                                {
                                    if (pf.FieldCaption.ToLower() != "sr no" && pf.FieldCaption != "Additional Days Present" && pf.FieldCaption != "Additional Month Year" && pf.FieldCaption != "Additional Emp Code")
                                    {

                                        if (pf.ColType == "SALARY" || pf.ColType == "FRMLA" || pf.ColType == "CALC")
                                        {
                                            // Difference is the source amount minus the sum of the
                                            // split rows already written for this employee, group
                                            // and month. Split rows carry the bare month name
                                            // while the total carries " - Total", so only split
                                            // rows match. For example, a source amount of 1000
                                            // split into three equal shares of 333.33 gives a
                                            // difference of 0.01.
                                            newRow[pf.FieldCaption.Trim()] = Conversion.Val(data.AsEnumerable().Where(x => Convert.ToInt32(x["Additional Emp Code"]) == empCode && Convert.ToInt32(x["Additional Month Year"]) == mnthYear).Select(x => Conversion.Val(x[pf.FieldCaption.Trim()])).FirstOrDefault()) - Conversion.Val(dt.AsEnumerable().Where(x => Convert.ToString(x["Month Year"] + "") == SylaTec.CommonFunctions.GetMonthYearName(mnthYear, "MMM") && Convert.ToString(x["GroupBy"] + "") == tempGroup && Convert.ToString(x["EmpCode"] + "") == empCode + "").Sum(x => Conversion.Val(x[pf.FieldCaption.Trim()])));
                                        }
                                        else
                                        {
                                            newRow[pf.FieldCaption.Trim()] = "";
                                        }
                                    }
                                }

                                // InsertAt shifts every later row down one place, which is why the
                                // month-total row now sits at seriesNo.
                                dt.Rows.InsertAt(newRow, seriesNo - 1);

                                // Only a change of employee, not just of month, adds an Employee
                                // Total row after the month total.
                                if (empCode != property.emp_code)
                                {
                                    dt.Rows.Add();
                                    seriesNo++;
                                    dt.Rows[seriesNo]["EmpCode"] = empCode;
                                    dt.Rows[seriesNo]["Month Year"] = "Employee Total";
                                    dt.Rows[seriesNo]["Filter"] = "";
                                    dt.Rows[seriesNo]["GroupBy"] = tempGroup;
                                    if (reportBasedOn == "D")
                                    {
                                        dt.Rows[seriesNo]["Days"] = "";
                                    }
                                    else
                                    {
                                        dt.Rows[seriesNo]["Percentage"] = "";
                                    }
                                    
                                    foreach (SpinePayCommon.BO.PageField pf in obj.PageFieldList)
                                    {
                                        if (pf.FieldCaption.ToLower() != "sr no" && pf.FieldCaption != "Additional Days Present" && pf.FieldCaption != "Additional Month Year" && pf.FieldCaption != "Additional Emp Code")
                                        {

                                            if (pf.ColType == "SALARY" || pf.ColType == "FRMLA" || pf.ColType == "CALC")
                                            {
                                                // Employee Total sums every row of this employee
                                                // whose Month Year contains "- Total", which picks
                                                // the month-total rows; the "Employee Total" label
                                                // has no hyphen, so such rows are never counted. For
                                                // example, month totals of 9000 and 8000 give 17000.
                                                dt.Rows[seriesNo][pf.FieldCaption.Trim()] = dt.AsEnumerable().Where(x => Convert.ToString(x["EmpCode"] + "") == empCode + "" && Convert.ToString(x["Month Year"] + "").Contains("- Total")).Sum(x => Conversion.Val(x[pf.FieldCaption.Trim()]));
                                            }
                                            else
                                            {
                                                dt.Rows[seriesNo][pf.FieldCaption.Trim()] = "";
                                            }
                                        }
                                    }

                                }
                             
                                // A separator row carrying only the new employee code and the
                                // group comes before the new block.
                                dt.Rows.Add();
                                seriesNo++;
                                dt.Rows[seriesNo]["EmpCode"] = property.emp_code;
                                dt.Rows[seriesNo]["Month Year"] = "";
                                dt.Rows[seriesNo]["Filter"] = "";
                                dt.Rows[seriesNo]["GroupBy"] = tempGroup;
                                if (reportBasedOn == "D")
                                {
                                    dt.Rows[seriesNo]["Days"] = "";
                                }
                                else
                                {
                                    dt.Rows[seriesNo]["Percentage"] = "";
                                }
                            
                                // This is the row the current entry fills; the key and both
                                // divisors are switched to the new employee-month before the
                                // shared writer below uses them.
                                dt.Rows.Add();
                                seriesNo++;
                                empCode = property.emp_code;
                                mnthYear = property.mnth_year;
                                mnthFactor = lstEmployee.Where(x => x.emp_code == empCode && x.mnth_year == mnthYear).Sum(x => x.DayFactor);
                                reportMnthFactor = lstEmployee.Where(x => x.emp_code == empCode && x.mnth_year == mnthYear).Sum(x => x.ReportFactor);
                            }

                            isGroupTotal = false;
                        }
                        else
                        {
                           // Same employee-month as the previous entry: one more split row is
                           // added and filled below.
                           dt.Rows.Add();
                        }

                        // Shared writer for the current entry's row at seriesNo. Filter shows the
                        // entry's MasterText, and the share column holds its DayFactor whether
                        // that means days or percent.
                        dt.Rows[seriesNo]["EmpCode"] = property.emp_code;
                        dt.Rows[seriesNo]["Month Year"] = SylaTec.CommonFunctions.GetMonthYearName(mnthYear, "MMM");
                        dt.Rows[seriesNo]["Filter"] = property.MasterText;
                        dt.Rows[seriesNo]["GroupBy"] = tempGroup;
                        if (reportBasedOn == "D")
                        {
                            dt.Rows[seriesNo]["Days"] = property.DayFactor;
                        }
                        else
                        {
                            dt.Rows[seriesNo]["Percentage"] = property.DayFactor;
                        }

                        foreach (SpinePayCommon.BO.PageField pf in obj.PageFieldList)
                        {
                            if (pf.FieldCaption.ToLower() != "sr no" && pf.FieldCaption != "Additional Days Present" && pf.FieldCaption != "Additional Month Year" && pf.FieldCaption != "Additional Emp Code")
                            {
                           
                                if (pf.ColType == "SALARY" || pf.ColType == "FRMLA" || pf.ColType == "CALC")
                                {
                                    // Fields flagged isAdditionalIndex are split by ReportFactor
                                    // over reportMnthFactor, the other amount fields by DayFactor
                                    // over mnthFactor. Multiplying by 100 and dividing by 100
                                    // leaves the ratio unchanged, and the result is rounded to two
                                    // places. For example, DayFactor 20 of mnthFactor 30 against a
                                    // source 9000 gives 6000.
                                    if (pf.isAdditionalIndex)
                                    {
                                        dt.Rows[seriesNo][pf.FieldCaption.Trim()] = Math.Round(Conversion.Val((property.ReportFactor / reportMnthFactor * (double)100 / 100 * data.AsEnumerable().Where(x => Conversion.Val(x["Additional Emp Code"]) == empCode && Conversion.Val(x["Additional Month Year"]) == mnthYear).Select(x => Conversion.Val(x[pf.FieldCaption.Trim()])).FirstOrDefault()) + ""), 2);
                                    } else
                                    dt.Rows[seriesNo][pf.FieldCaption.Trim()] = Math.Round(Conversion.Val((property.DayFactor / mnthFactor * (double)100 / 100 * data.AsEnumerable().Where(x => Conversion.Val(x["Additional Emp Code"]) == empCode && Conversion.Val(x["Additional Month Year"]) == mnthYear).Select(x => Conversion.Val(x[pf.FieldCaption.Trim()])).FirstOrDefault()) + ""), 2);
                                }
                                else
                                {

                                    // For these date fields the source text is reformatted to
                                    // day-month-year through the common FormatDate helper; when no
                                    // source row matches, FirstOrDefault gives null, which is
                                    // written as an empty string. Other text fields are copied as
                                    // they are.
                                    if (pf.FieldName.ToLower()== "do_birth" || pf.FieldName.ToLower() == "do_join" || pf.FieldName.ToLower() == "do_left"   || pf.FieldName.ToLower() == "date_cm" || pf.FieldName.ToLower() == "dt_promot" || pf.FieldName.ToLower() == "do_resign" || pf.FieldName.ToLower() == "freezedate" || pf.FieldName.ToLower() == "probdate" || pf.FieldName.ToLower() == "lstpassdt" || pf.FieldName.ToLower() == "do_resignoffer" || pf.FieldName.ToLower() == "pf_jointdt" || pf.FieldName.ToLower() == "groupjoindt")
                                    {
                                      
                                        string val = data.AsEnumerable().Where(x => Conversion.Val(x["Additional Emp Code"]) == empCode && Conversion.Val(x["Additional Month Year"]) == mnthYear).Select(x => Convert.ToString(x[pf.FieldCaption.Trim()]) ?? "").FirstOrDefault();
                                        if (val != null )
                                        {
                                            val = SylaTec.CommonFunctions.FormatDate(val, SylaTec.SpineConstants.DateFormat.DD_MM_YYYY);
                                        } else
                                        {
                                            val = "";
                                        }
                                        dt.Rows[seriesNo][pf.FieldCaption.Trim()] = val;
                                    }
                                    else
                                    {
                                        dt.Rows[seriesNo][pf.FieldCaption.Trim()] = data.AsEnumerable().Where(x => Conversion.Val(x["Additional Emp Code"]) == empCode && Conversion.Val(x["Additional Month Year"]) == mnthYear).Select(x => Convert.ToString(x[pf.FieldCaption.Trim()]) ?? "").FirstOrDefault();
                                    }
                                }
                            }
                        }

                        // After the group's last entry its block is closed here with the same rows
                        // the change branch writes: Difference, month total and Employee Total, in
                        // that order.
                        if (lineCount == count)
                        {
                            dt.Rows.Add();
                            seriesNo++;
                            dt.Rows[seriesNo]["EmpCode"] = property.emp_code;
                            // Unlike the change branch, empCode and mnthYear already belong to the
                            // current entry here, so this total is for the entry's own
                            // employee-month.
                            dt.Rows[seriesNo]["Month Year"] = SylaTec.CommonFunctions.GetMonthYearName( mnthYear, "MMM") + " - Total";
                            dt.Rows[seriesNo]["Filter"] = "";
                            dt.Rows[seriesNo]["GroupBy"] = tempGroup;
                            if (reportBasedOn == "D")
                            {
                                dt.Rows[seriesNo]["Days"] = "";
                            }
                            else
                            {
                                dt.Rows[seriesNo]["Percentage"] = "";
                            }
                         
                            foreach (SpinePayCommon.BO.PageField pf in obj.PageFieldList)
                            {
                                if (pf.FieldCaption.ToLower() != "sr no" && pf.FieldCaption != "Additional Days Present" && pf.FieldCaption != "Additional Month Year" && pf.FieldCaption != "Additional Emp Code")
                                {
                                    if (pf.ColType == "SALARY" || pf.ColType == "FRMLA" || pf.ColType == "CALC")
                                    {
                                        dt.Rows[seriesNo][pf.FieldCaption.Trim()] = data.AsEnumerable().Where(x => Convert.ToInt32(x["Additional Emp Code"]) == empCode && Convert.ToInt32(x["Additional Month Year"]) == mnthYear).Select(x => Conversion.Val(x[pf.FieldCaption.Trim()])).FirstOrDefault();
                                    }
                                    else
                                    {
                                        dt.Rows[seriesNo][pf.FieldCaption.Trim()] = "";
                                    }
                                }
                            }
                            // Same index steps as in the change branch: the Difference row goes in
                            // at the total row's index and the total moves down to seriesNo.
                            DataRow newRow = dt.NewRow();
                            seriesNo++;
                            newRow["EmpCode"] = property.emp_code;
                            newRow["Month Year"] = "Difference";
                            newRow["Filter"] = "";
                            newRow["GroupBy"] = tempGroup;
                            if (reportBasedOn == "D")
                            {
                                newRow["Days"] = "";
                            }
                            else
                            {
                                newRow["Percentage"] = "";
                            }

                            foreach (SpinePayCommon.BO.PageField pf in obj.PageFieldList)
                            {
                                if (pf.FieldCaption.ToLower() != "sr no" && pf.FieldCaption != "Additional Days Present" && pf.FieldCaption != "Additional Month Year" && pf.FieldCaption != "Additional Emp Code")
                                {
                                    if (pf.ColType == "SALARY" || pf.ColType == "FRMLA" || pf.ColType == "CALC")
                                    {
                                        newRow[pf.FieldCaption.Trim()] = Conversion.Val(data.AsEnumerable().Where(x => Convert.ToInt32(x["Additional Emp Code"]) == empCode && Convert.ToInt32(x["Additional Month Year"]) == mnthYear).Select(x => Conversion.Val(x[pf.FieldCaption.Trim()])).FirstOrDefault()) - Conversion.Val( dt.AsEnumerable().Where(x => Convert.ToString(x["Month Year"] + "") == SylaTec.CommonFunctions.GetMonthYearName(mnthYear, "MMM") && Convert.ToString(x["GroupBy"] + "") == tempGroup && Convert.ToString(x["EmpCode"] + "") == empCode + "").Sum(x => Conversion.Val(x[pf.FieldCaption.Trim()])));
                                    }
                                    else
                                    {
                                        newRow[pf.FieldCaption.Trim()] = "";
                                    }
                                }
                            }

                            dt.Rows.InsertAt(newRow, seriesNo - 1);
                            // The group's last employee always gets an Employee Total here, since
                            // no later entry in the group can trigger one.
                            dt.Rows.Add();
                            seriesNo++;
                            dt.Rows[seriesNo]["EmpCode"] = empCode;
                            dt.Rows[seriesNo]["Month Year"] = "Employee Total";
                            dt.Rows[seriesNo]["Filter"] = "";
                            dt.Rows[seriesNo]["GroupBy"] = tempGroup;
                            if (reportBasedOn == "D")
                            {
                                dt.Rows[seriesNo]["Days"] = "";
                            }
                            else
                            {
                                dt.Rows[seriesNo]["Percentage"] = "";
                            }

                            foreach (SpinePayCommon.BO.PageField pf in obj.PageFieldList)
                            {
                                if (pf.FieldCaption.ToLower() != "sr no" && pf.FieldCaption != "Additional Days Present" && pf.FieldCaption != "Additional Month Year" && pf.FieldCaption != "Additional Emp Code")
                                {
                                    if (pf.ColType == "SALARY" || pf.ColType == "FRMLA" || pf.ColType == "CALC")
                                    {
                                        dt.Rows[seriesNo][pf.FieldCaption.Trim()] = dt.AsEnumerable().Where(x => Convert.ToString(x["EmpCode"] + "") == empCode + "" && Convert.ToString(x["Month Year"] + "").Contains("- Total")).Sum(x => Conversion.Val(x[pf.FieldCaption.Trim()]));
                                    }
                                    else
                                    {
                                        dt.Rows[seriesNo][pf.FieldCaption.Trim()] = "";
                                    }
                                }
                            }

                        }
                    }
                    // An empty groupBy means a single ungrouped layout, so no Group Total row is
                    // written.
                    if (groupBy != "")
                    {
                        dt.Rows.Add();
                        seriesNo++;
                        isGroupTotal = true;
                        dt.Rows[seriesNo]["EmpCode"] = "";
                        dt.Rows[seriesNo]["Month Year"] = "";
                        dt.Rows[seriesNo]["Filter"] = "";
                        // The Group Total row leaves EmpCode and Month Year blank and puts its
                        // label in the GroupBy column.
                        dt.Rows[seriesNo]["GroupBy"] = "Group Total";
                        if (reportBasedOn == "D")
                        {
                            dt.Rows[seriesNo]["Days"] = "";
                        }
                        else
                        {
                            dt.Rows[seriesNo]["Percentage"] = "";
                        }

                        foreach (SpinePayCommon.BO.PageField pf in obj.PageFieldList)
                        {
                            if (pf.FieldCaption.ToLower() != "sr no" && pf.FieldCaption != "Additional Days Present" && pf.FieldCaption != "Additional Month Year" && pf.FieldCaption != "Additional Emp Code")
                            {
                                if (pf.ColType == "SALARY" || pf.ColType == "FRMLA" || pf.ColType == "CALC")
                                {
                                    // Group Total sums the month-total rows of this group (Month
                                    // Year containing "- Total"), not the Employee Total rows, so
                                    // each amount is counted once. For instance, month totals of
                                    // 9000 and 8000 in one group give 17000.
                                    dt.Rows[seriesNo][pf.FieldCaption.Trim()] = dt.AsEnumerable().Where(x =>Convert.ToString(x["GroupBy"] + "") == tempGroup && Convert.ToString(x["Month Year"] + "").Contains("- Total")).Sum(x => Conversion.Val(x[pf.FieldCaption.Trim()]));
                                }
                                else
                                {
                                    dt.Rows[seriesNo][pf.FieldCaption.Trim()] = "";
                                }
                            }
                        }
                    }
                }

                // Each block reads: split rows, Difference, month total, Employee Total when the
                // employee ends, then a separator row before the next block, with a Group Total
                // after each group when grouping is on.
                return dt;
            }
            catch (Exception ex)
            {
                Type myType = Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Cannot generate details prop report", ex, myType, SylaTec.ExceptionHandler.ExceptionType.DataBaseSQL);
                // A failure at any point is logged and null is returned, discarding any rows
                // already built.
                return null;
            }

        }

        /// <summary>
        ///  used to Get Summery Report Data
        /// </summary>
        /// <returns>DataTable of summary report rows</returns>
        public DataTable GetSummeryReportData(DataTable data, FilterAndFields obj, int rptFor)
        {
            try
            {
                // As in the detail report, only employees in the source table are fetched; the
                // list is requested with an empty groupBy, so no grouping applies.
                List<int> empCodes = data != null ?  data.AsEnumerable().Select(x => Convert.ToInt32(x["Additional Emp Code"]+"")).Distinct().ToList() : null;
                string empCodeList = CsharpHelper.ConvertToCommaSeperatedString(empCodes);
                // Read from the same setting as the detail report and passed to GetList; the
                // summary itself has a fixed Days column either way.
                string reportBasedOn = ReportBasedOn();
                List<PropSummary> list = GetList(rptFor, obj, "", reportBasedOn, empCodeList)?.OrderBy(x => x.emp_code).ThenBy(x=>x.mnth_year).ToList();
                if (list == null) return null;
                // Each distinct MasterText in the sorted list gets at most one summary row.
                string[] filterNames = list.Select(x => x.MasterText).Distinct().ToArray();
                List<int> montYearList = list.Select(x => x.mnth_year).Distinct().ToList();
                int count = list == null ? 0 : list.Count;
                int[] Employee = list != null ? list.Select(x => x.emp_code).Distinct().ToArray() : null;
                int seriesNo = 0;
                int lineCount = 0;
                int empCode = 0;
                int mnthYear = 0;
                double filterCount = 0;
                double mnthFactor = 0;
                double reportMnthFactor = 0;
                double totalDays = 0;
                double totalPercentage = 0;
                DataTable dtTemp = new DataTable();
               
                // dt is a working table of split amounts per entry, like the detail rows but
                // without totals; only dtTemp, keyed by Filter, is returned.
                DataTable dt = new DataTable();
                string filterName = Convert.ToString((MasterTypeName)rptFor);
                dt.Columns.Add("Month Year");
                dt.Columns.Add("Filter");
                // dtTemp gets the Filter key plus the same page-field columns as dt, but no Month
                // Year or Days column, so the result adds up across all months and employees.
                dtTemp.Columns.Add("Filter");
                dt.Columns.Add("Days");


                foreach (SpinePayCommon.BO.PageField pf in obj.PageFieldList)
                {
                    if (pf.FieldCaption.ToLower() != "sr no" && pf.FieldCaption != "Additional Days Present" && pf.FieldCaption != "Additional Month Year" && pf.FieldCaption != "Additional Emp Code")
                    {
                        dt.Columns.Add(pf.FieldCaption.Trim());
                        dtTemp.Columns.Add(pf.FieldCaption.Trim());
                    }
                }
                // Populate detail report

                foreach (PropSummary property in list)
                {
                    // seriesNo is the index of the row about to be added; each of the three
                    // branches adds exactly one row, so the writer below always fills that new
                    // row.
                    seriesNo = dt.Rows.Count;
                    lineCount++;
                    // The first entry and every change of employee or month reset the key and
                    // recompute the employee-month totals of DayFactor and ReportFactor over the
                    // whole list; these are the divisors for each entry's share.
                    if (empCode == 0 && mnthYear == 0)
                    {
                        empCode = property.emp_code;
                        mnthYear = property.mnth_year;
                        mnthFactor = list.Where(x => x.emp_code == empCode && x.mnth_year == mnthYear).Sum(x => x.DayFactor);
                        reportMnthFactor = list.Where(x => x.emp_code == empCode && x.mnth_year == mnthYear).Sum(x => x.ReportFactor);
                        dt.Rows.Add();
                    }
                    else if (empCode != property.emp_code || mnthYear != property.mnth_year)
                    {
                        dt.Rows.Add();
                        empCode = property.emp_code;
                        mnthYear = property.mnth_year;
                        mnthFactor = list.Where(x => x.emp_code == empCode && x.mnth_year == mnthYear).Sum(x => x.DayFactor);
                        reportMnthFactor = list.Where(x => x.emp_code == empCode && x.mnth_year == mnthYear).Sum(x => x.ReportFactor);
                    }
                    else
                    {
                        dt.Rows.Add();
                    }

                    // Month Year
                    dt.Rows[seriesNo]["Month Year"] = SylaTec.CommonFunctions.GetMonthYearName(mnthYear, "MMM");
                    dt.Rows[seriesNo]["Filter"] = property.MasterText;
                    dt.Rows[seriesNo]["Days"] = property.DayFactor;
                    foreach (SpinePayCommon.BO.PageField pf in obj.PageFieldList)
                    {
                        if (pf.FieldCaption.ToLower() != "sr no" && pf.FieldCaption != "Additional Days Present" && pf.FieldCaption != "Additional Month Year" && pf.FieldCaption != "Additional Emp Code")
                        {
                            // Amount columns use the same proportional split as the detail report,
                            // ReportFactor for isAdditionalIndex fields and DayFactor otherwise,
                            // rounded to two places.
                            if (pf.ColType == "SALARY" || pf.ColType == "FRMLA" || pf.ColType == "CALC")
                            {
                                if (pf.isAdditionalIndex)
                                {
                                    dt.Rows[seriesNo][pf.FieldCaption.Trim()] = Math.Round(Conversion.Val((property.ReportFactor / reportMnthFactor * (double)100 / 100 * data.AsEnumerable().Where(x => Conversion.Val(x["Additional Emp Code"] + "") == empCode && Conversion.Val(x["Additional Month Year"] + "") == mnthYear).Select(x => Conversion.Val(x[pf.FieldCaption.Trim()])).FirstOrDefault()) + ""), 2);
                                }
                                else
                                    dt.Rows[seriesNo][pf.FieldCaption.Trim()] = Math.Round(Conversion.Val((property.DayFactor / mnthFactor * (double)100 / 100 * data.AsEnumerable().Where(x => Conversion.Val(x["Additional Emp Code"] + "") == empCode && Conversion.Val(x["Additional Month Year"] + "") == mnthYear).Select(x => Conversion.Val(x[pf.FieldCaption.Trim()])).FirstOrDefault()) + ""), 2);
                            }
                            else
                            {
                                // Text fields are copied from the first matching source row,
                                // without the date reformatting the detail report applies.
                                dt.Rows[seriesNo][pf.FieldCaption.Trim()] = data.AsEnumerable().Where(x => Conversion.Val(x["Additional Emp Code"]) == empCode && Conversion.Val(x["Additional Month Year"]) == mnthYear).Select(x => Convert.ToString(x[pf.FieldCaption.Trim()]) ?? "").FirstOrDefault();
                            }
                        }
                    }
                }
                // seriesNo is reused as the next row index of dtTemp, which starts empty and grows
                // only when a row is added.
                seriesNo = 0;
                foreach (string master in filterNames)
                {
                    // A master whose DayFactor entries sum to zero or less gets no summary row.
                    filterCount = list.Where(x => x.MasterText == master).Sum(x => x.DayFactor);
                    if (filterCount > 0)
                    {
                        dtTemp.Rows.Add();
                        dtTemp.Rows[seriesNo]["Filter"] = master;
                        foreach (SpinePayCommon.BO.PageField pf in obj.PageFieldList)
                        {
                            if (pf.FieldCaption.ToLower() != "sr no" && pf.FieldCaption != "Additional Days Present" && pf.FieldCaption != "Additional Month Year" && pf.FieldCaption != "Additional Emp Code")
                            {
                                // Each column is the sum of that column over every working row
                                // with this Filter; Conversion.Val reads text that does not start
                                // with a number as 0. For example, shares of 6000 and 4000 for the
                                // same master give 10000.
                                dtTemp.Rows[seriesNo][pf.FieldCaption.Trim()] = dt.AsEnumerable().Where(x => Convert.ToString(x["Filter"]+"") == master).Sum(x => Conversion.Val(x[pf.FieldCaption.Trim()]));
                            }
                        }
                        seriesNo++;
                    }
                }
                return dtTemp;
            }
            catch (Exception ex)
            {
                Type myType = Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Cannot generate summery prop report", ex, myType, SylaTec.ExceptionHandler.ExceptionType.DataBaseSQL);
                return null;
            }

        }

        /// <summary>
        /// Used to delete proportionate summary entries.
        /// </summary>
        /// <param name="obj">PropSummary entity. It conatins the values.</param>
        /// <returns>Empty string for success, error message for failure.</returns>
        public string Delete(PropSummary obj)
        {
            try
            {
                string strError = string.Empty;
                // Any count above zero from the data layer counts as success and returns the empty
                // string; zero or less returns a fixed error message.
                retVal = objPropSummaryDB.Delete(obj);
                if (retVal > 0)
                {
                    return "";
                }
                else
                {
                    return "Files Delete with errors";
                }

            }
            catch (Exception ex)
            {
                Type myType = Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Cannot save record of Proportinate Master.", ex, myType, SylaTec.ExceptionHandler.ExceptionType.DataBaseSQL);
                // An exception is logged and the general SaveError resource text is returned.
                return SylaTec.Properties.Resources.SaveError;
            }

        }
        /// <summary>
        /// Returns the empty string on success or the text of the first error found. fieldName
        /// names the master field being split and must be a key of GetFieldNames; uploadId tags
        /// every saved entry, and usrFileName and fieldCaptn appear only in the upload log remark.
        /// </summary>
        public string ImportData(string FileWithPath, string fieldName, int uploadId, string usrFileName, string fieldCaptn)
        {
            try
            {
                SpinePayCommon.BLL.PageFieldManager objPageFieldManager = new SpinePayCommon.BLL.PageFieldManager(objSpineUserIdentity);
                DraroTro.BLL.EmployeeManager empManager = new DraroTro.BLL.EmployeeManager(objSpineUserIdentity);
                ReportWriterDB objReportWriter = new ReportWriterDB(mCompanyCode);
                List<PropSummary> objValue = new List<PropSummary>();
                SalaryMonthManager objSalaryMonthMgr = new SalaryMonthManager(objSpineUserIdentity);
                SalaryProcessManager objSalaryProcessManager = new SalaryProcessManager(objSpineUserIdentity);
                PropSummary objPropSummary = null;
                SpinePayCommon.BLL.AppSetUpManager objAppSetUpManager = new SpinePayCommon.BLL.AppSetUpManager(objSpineUserIdentity);
                bool isValid = true;
                int i = 0;
                int j = 0;
                string err = string.Empty;
                double empDays = 0;
                double mnthDays = 0;
                PageField pageFieldobj = null;
                List<string> lstDestPageFields = new List<string>();
                List<PropSummary> objPropSummList = new List<PropSummary>();
                // Salary months already processed; every uploaded month must appear in this list.
                List<SalaryMonth> lstSalMonth = objSalaryMonthMgr.GetProcessedMnthList(false,false,0);
                SpinePayCommon.BO.AppSetUp appSetUp = objAppSetUpManager.GetItem("Reports", "ProportinateBasedOn");
                // isDayWise is the numeric value of ProportinateBasedOn, with a missing value read
                // as 0. A value of 1 checks each employee-month against days present, 0 against
                // 100, and any other value skips that total check.
                int isDayWise = Convert.ToInt32(Conversion.Val(appSetUp.SetupValue ?? ""));

                Dictionary<string, string> joinTables = new Dictionary<string, string> { { "emp_code", "empinfo" }, { "emp_t_code" , "empinfo" } };
                Dictionary<string, System.Collections.IList> dicFields = GetFieldNames();
                // The employee table is read once; the file's employee column is matched against
                // its emp_t_code and the numeric emp_code is taken from the matching row.
                DataTable dtEmp = empManager.GetList(null, joinTables,0);
                List<PageField> pgFields = objPageFieldManager.GetList("PropSummary", true, false);
                List<string> lstFields = new List<string> { "emp_code", "emp_t_code", "mnth_year", "DayFactor", "ReportFactor", fieldName };
                // Only the page fields for the key columns, both factors and the chosen master
                // field are kept; their captions are the only valid headers.
                pgFields = pgFields.Where(x => lstFields.Any(y => y.Equals(x.FieldName))).ToList();
                // Describes the attendance query run after parsing: emp_code, day_present and
                // mnth_year, with the month range filled in from the uploaded lines.
                FilterAndFields obj = new FilterAndFields();
                obj.PageFieldList = new List<PageField>();
                obj.PageFieldList.Add(new PageField { FieldName = "emp_code", TabName = "empinfo", FieldCaption = "emp_code" });
                obj.PageFieldList.Add(new PageField { FieldName = "day_present", TabName = "DaysSal", FieldCaption = "day_present" });
                obj.PageFieldList.Add(new PageField { FieldName = "mnth_year", TabName = "DaysSal", FieldCaption = "mnth_year" });

                // The dictionary entry holds the id property name at index 0 and a manager at
                // index 1; the manager's GetList is called through dynamic to load every master
                // record. A fieldName missing from the dictionary leaves col null, and the
                // exception that follows ends in the ImportFailed result.
                System.Collections.IList col = (from y in dicFields where y.Key == fieldName select y.Value).FirstOrDefault();
                dynamic dyanmicServiceObject = col[1];
                System.Collections.IList masterList = dyanmicServiceObject.GetList();



                if (pgFields != null)
                {
                    // The reader is disposed when the using block ends, on success and on any
                    // early exit alike.
                    using (StreamReader sr = new StreamReader(FileWithPath))
                    {
                        char splitChar = new char();
                        // Any path containing ".txt", not only one ending in it, switches to tab
                        // separation; every other path is split on commas.
                        if (FileWithPath.Contains(".txt"))
                            splitChar = '\t';
                        else
                            splitChar = ',';
                        // The first line is the header. If the file is empty or that line is
                        // blank, nothing is parsed and the empty err is returned.
                        var strLine = sr.ReadLine();
                        if (!string.IsNullOrEmpty(strLine))
                        {
                            // i counts physical lines including the header, so the line numbers in
                            // error messages match the file.
                            i++;

                            string[] strCols = strLine.Split(splitChar);
                            // Every saved entry is marked "D" when the setting is exactly "1" and
                            // "P" otherwise.
                            string uploadType = appSetUp.SetupValue == "1" ? "D" : "P";

                            foreach (PageField cName in pgFields)
                            {
                                // ReportFactor is the only optional column; each other kept page
                                // field needs a header whose trimmed, lower-cased text equals its
                                // lower-cased caption, and the first one missing stops the check
                                // with an error.
                                if (cName.FieldName.ToLower() != "reportfactor")
                                {
                                    if (!(strCols.Where((a) => a.ToLower().Trim() == cName.FieldCaption.ToLower()).Count() > 0))
                                    {
                                        err = "'" + cName.FieldCaption + "' column is not present. Please refer the name in given table.";
                                        isValid = false;
                                        break;
                                    }
                                }
                            }
                            if (isValid)
                            {
                                foreach (var data in strCols)
                                {
                                    // The reverse check: every header must match a kept page
                                    // field. The FieldName list built here gives the meaning of
                                    // each data column by its position.
                                    pageFieldobj = pgFields.Where((a) => a.FieldCaption.ToLower().Trim() == data.ToLower().Trim()).FirstOrDefault();
                                    if (pageFieldobj != null)
                                    {
                                        lstDestPageFields.Add(pageFieldobj.FieldName);
                                    }
                                    else
                                    {
                                        isValid = false;
                                        err = "Column '" + data + "' is an invalid column. Please refer the name in given table.";
                                        break;
                                    }
                                }
                            }

                            if (isValid)
                            {
                                // A header with no data lines skips parsing, leaving objValue
                                // empty.
                                if (!sr.EndOfStream)
                                {
                                    int monthYear = 0;
                                    // test is set once and never reset to true. A failing column
                                    // breaks the column loop and the else branch below then leaves
                                    // the while loop; a duplicate found after a line is accepted
                                    // leaves test false, so the next line stops after its first
                                    // column and the loop ends there.
                                    bool test = true;
                                    int mIds = 0;
                                    int? count = 0;


                                    while (!sr.EndOfStream)
                                    {
                                        i++;
                                        strLine = sr.ReadLine();
                                        strCols = strLine.Split(splitChar);
                                        objPropSummary = new PropSummary();
                                        objPropSummary.iLineNo = i;

                                        mIds = 0;

                                        // j indexes lstDestPageFields, tying each value to the
                                        // header in the same position.
                                        j = 0;
                                        foreach (var data in strCols)
                                        {
                                            // Master column: the trimmed value is compared with
                                            // the fieldName property of each master record through
                                            // reflection, and the id property named by
                                            // dicFields[fieldName][0] becomes MasterVal. When
                                            // several records match, the last one wins.
                                            if (lstDestPageFields[j].ToLower() == fieldName.ToLower())
                                            {
                                                foreach (var a in masterList)
                                                {
                                                    if (Convert.ToString(a.GetType().GetProperty(fieldName).GetValue(a)) == data.ToString().Trim())
                                                    {
                                                        mIds = Convert.ToInt32(a.GetType().GetProperty(Convert.ToString(dicFields[fieldName][0])).GetValue(a));
                                                        objPropSummary.MasterVal = mIds;
                                                    }
                                                }
                                                // MasterVal still below 1 after the scan means no
                                                // record matched, or the matched id was below 1, and
                                                // the line fails.
                                                if (objPropSummary.MasterVal < 1)
                                                {
                                                    test = false;
                                                    err = "" + FieldCaption(pgFields, fieldName) + " " + data + "" + " is not present at line no." + i;
                                                }

                                                // Enum.Parse is called without ignoreCase, so the
                                                // lower-cased fieldName must equal a MasterTypeName
                                                // member name exactly, otherwise it throws and the
                                                // outer catch returns ImportFailed. MasterText keeps
                                                // fieldName as given.
                                                objPropSummary.MasterType = Convert.ToInt32(Enum.Parse(typeof(MasterTypeName), fieldName.ToLower()));
                                                objPropSummary.MasterText = fieldName;

                                            }
                                            else if (lstDestPageFields[j].ToLower() == "mnth_year")
                                            {
                                                // ValidateMonthYear fills monthYear through ref; a
                                                // false result fails the line.
                                                if (!SylaTec.CommonFunctions.ValidateMonthYear(data, ref monthYear))
                                                {
                                                    test = false;
                                                    err = "" + FieldCaption(pgFields, "mnth_year") + " is not have valid data at line no." + i;
                                                }
                                                objPropSummary.mnth_year = monthYear;
                                                // A non-zero month that is missing from lstSalMonth
                                                // fails the line as not processed.
                                                if ((objPropSummary.mnth_year != 0) && (lstSalMonth.Where(x => x.mnth_year == objPropSummary.mnth_year).ToList().Count <= 0))
                                                {
                                                    test = false;
                                                    err = "" + FieldCaption(pgFields, "mnth_year") + " is not processed at line no." + i;
                                                }
                                            }
                                            else if (lstDestPageFields[j].ToLower() == "dayfactor")
                                            {
                                                // DayFactor is required and must pass IsNumber
                                                // before Conversion.Val reads it.
                                                if (data.Trim() != string.Empty)
                                                {
                                                    if (IsNumber(data))
                                                    {
                                                        objPropSummary.DayFactor = Conversion.Val(data);
                                                    }
                                                    else
                                                    {
                                                        test = false;
                                                        err = "" + FieldCaption(pgFields, "dayfactor") + " " + SylaTec.Properties.Resources.ShouldBeNumber + " at line no." + i;
                                                    }


                                                }
                                                else
                                                {
                                                    test = false;
                                                    err = "" + FieldCaption(pgFields, "dayfactor") + " " + SylaTec.Properties.Resources.CannotBeBlank + " at line no." + i;
                                                }

                                            }
                                            else if (lstDestPageFields[j].ToLower() == "reportfactor")
                                            {
                                                // ReportFactor may be blank, which leaves the
                                                // entry's default; when present it must be numeric.
                                                if (data.Trim() != string.Empty)
                                                {
                                                    if (IsNumber(data))
                                                    {
                                                        objPropSummary.ReportFactor = Conversion.Val(data);
                                                    }
                                                    else
                                                    {
                                                        test = false;
                                                        err = "" + FieldCaption(pgFields, "ReportFactor") + " " + SylaTec.Properties.Resources.ShouldBeNumber + " at line no." + i;
                                                    }
                                                }
                                            }
                                            else if (lstDestPageFields[j].ToLower() == "emp_code")
                                            {
                                                // The file's employee column holds the text code,
                                                // matched case-insensitively after trimming against
                                                // emp_t_code. The raw text is kept for messages, and
                                                // the numeric emp_code comes from the matching row.
                                                var dr = dtEmp != null ? dtEmp.AsEnumerable().Where(a => Convert.ToString(a["emp_t_code"]).ToLower() == data.Trim().ToLower()).FirstOrDefault() : null;
                                                objPropSummary.emp_t_code = data;
                                                if (dr == null)
                                                {
                                                    test = false;
                                                    err = "Invalid " + FieldCaption(pgFields, "emp_t_code") + " at line no." + i;
                                                }
                                                else
                                                {
                                                    objPropSummary.emp_code = Convert.ToInt32(dr["emp_code"]);
                                                }
                                            }
                                            // Stops at the first bad column, so err holds that
                                            // column's message.
                                            if (!test)
                                            {
                                                break;
                                            }
                                            j++;
                                        }
                                        // An accepted line is stamped with user, upload id and
                                        // type, then counted against all accepted lines with the
                                        // same emp_code, MasterVal and mnth_year. For example, two
                                        // lines for the same employee, branch and month give count
                                        // 2 and an "already exist" error on the second.
                                        if (test)
                                        {
                                            objPropSummary.UserId = objSpineUserIdentity.UserId;
                                            objPropSummary.UploadID = uploadId;
                                            objPropSummary.UploadType = uploadType;
                                            objValue.Add(objPropSummary);
                                            if (objValue != null)
                                            {
                                                count = objValue.Where(x => x.emp_code == objPropSummary.emp_code && x.MasterVal == objPropSummary.MasterVal && x.mnth_year == objPropSummary.mnth_year).ToList().Count();
                                            }
                                            if (count > 1)
                                            {
                                                test = false;
                                                err = "" + FieldCaption(pgFields, fieldName) + " is already exist at line no." + i;
                                            }
                                        }
                                        else
                                        {
                                            break;
                                        }



                                    }

                                } // checks for end-of-stream


                                // Employee-month totals are checked only when every line parsed
                                // without error.
                                if (err == string.Empty)
                                {

                                    // Check that days are fully uploaded or not
                                    // Month and Emp List
                                    var displayhead = objValue != null ? objValue.Select(y => new { MyKey = y.mnth_year, KeyType = y.emp_code }).Distinct().ToList() : null;
                                    // The attendance query covers the lowest to the highest
                                    // uploaded month. Min and Max throw on an empty list, which a
                                    // header-only file produces, and the outer catch then returns
                                    // ImportFailed.
                                    obj.ReportFilters.fromMnth_year = objValue.Min(x => x.mnth_year);
                                    obj.ReportFilters.toMnth_year = objValue.Max(x => x.mnth_year);
                                    // dtReport holds day_present per employee and month; err is
                                    // passed by ref, so the report writer may set it.
                                    DataTable dtReport = objReportWriter.GetReportWriterData(obj, objSpineUserIdentity, ref err, false, false);
                                    if (displayhead != null)
                                    {
                                        foreach (var objPropSumm in displayhead)
                                        {

                                            // mnthFactor is the DayFactor total of this
                                            // employee-month's lines.
                                            double mnthFactor = objValue.Where(x => x.mnth_year == objPropSumm.MyKey && x.emp_code == objPropSumm.KeyType).Sum(x => x.DayFactor);

                                            if (isDayWise == 1)
                                            {
                                                // In day mode the uploaded days must equal
                                                // day_present, and zero days present is reported as
                                                // a month not processed. For example, with 26 days
                                                // present, lines of 16 and 10 pass, while 16 and 8
                                                // fail with a message citing the pair's last line.
                                                empDays = Conversion.Val(dtReport != null ? dtReport.AsEnumerable().Where(x => Convert.ToInt32(x["emp_code"]) == objPropSumm.KeyType && Convert.ToInt32(x["mnth_year"]) == objPropSumm.MyKey).Select(y => Convert.ToDouble(y["day_present"])).FirstOrDefault()+"" : null);
                                                if (empDays == 0)
                                                {
                                                    err = "For " + FieldCaption(pgFields, "emp_t_code") + " " + (objValue != null ? objValue.Where(x => x.mnth_year == objPropSumm.MyKey && x.emp_code == objPropSumm.KeyType).FirstOrDefault().emp_t_code : null) + " " + FieldCaption(pgFields, "mnth_year") + " is not processed at line no. " + (objValue != null ? (int?)objValue.Where(x => x.mnth_year == objPropSumm.MyKey && x.emp_code == objPropSumm.KeyType).FirstOrDefault().iLineNo : null);
                                                    break;
                                                }
                                                if (empDays != mnthFactor)
                                                {
                                                    err = "" + FieldCaption(pgFields, "emp_t_code") + " - " + (objValue != null ? objValue.Where(x => x.mnth_year == objPropSumm.MyKey && x.emp_code == objPropSumm.KeyType).FirstOrDefault().emp_t_code : null) + " cannot be uploaded. As this employee present for " + empDays + " Days in " + SylaTec.CommonFunctions.GetMonthName(SylaTec.CommonFunctions.GetMnthFromMnthYear(objPropSumm.MyKey), "MMM") + " - " + SylaTec.CommonFunctions.GetYearFromMnthYear(objPropSumm.MyKey) + "  but only " + mnthFactor + " Days are uploaded at line no. " + (objValue != null ? (int?)objValue.Where(x => x.mnth_year == objPropSumm.MyKey && x.emp_code == objPropSumm.KeyType).LastOrDefault().iLineNo : null);
                                                    break;
                                                }
                                            }
                                            else if (isDayWise == 0)
                                            {
                                                // In percentage mode the DayFactor lines of each
                                                // employee-month must total exactly 100, compared as
                                                // doubles for equality, so 60 and 40 pass while 60
                                                // and 30 fail.
                                                mnthDays = 100;
                                                if (objValue.Where(x => x.mnth_year == objPropSumm.MyKey && x.emp_code == objPropSumm.KeyType).Sum(x=>x.DayFactor) != mnthDays)
                                                {
                                                    err = "" + FieldCaption(pgFields, "emp_t_code") + " - " + objValue.Where(x => x.mnth_year == objPropSumm.MyKey && x.emp_code == objPropSumm.KeyType).FirstOrDefault().emp_t_code + " cannot be uploaded since this employee is not completed " + FieldCaption(pgFields, "dayfactor") + " 100% for at line no. " + objValue.Where(x => x.mnth_year == objPropSumm.MyKey && x.emp_code == objPropSumm.KeyType).LastOrDefault().iLineNo;
                                                    break;
                                                }
                                            }
                                        }

                                        if (err == string.Empty)
                                        {
                                            // The batch is saved only when every employee-month
                                            // passes; the data layer is recreated from the company
                                            // code, and Save reports failure through err.
                                            objPropSummaryDB = new DaldeNix.DAL.PropSummaryDB(mCompanyCode, objSpineUserIdentity);
                                            objPropSummaryDB.Save(objValue, ref err);
                                            if (String.IsNullOrEmpty(err))
                                            {
                                                // Only a save with no error writes the Upload log
                                                // entry; the log result is not checked.
                                                AddLog(SpinePayCommon.BO.UserLog.UserLogMode.Upload, usrFileName + " imported for " + fieldCaptn);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        return SylaTec.Properties.Resources.NoEmployeeFound;
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // With no page fields the file is never opened.
                    return "Error in importing data";
                }
                // err is empty on success; otherwise it is the first validation, report-writer or
                // save message.
                return err;
            }
            catch (Exception ex)
            {
                Type myType = Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Cannot import data of Proportinate Master.", ex, myType, SylaTec.ExceptionHandler.ExceptionType.DataBaseSQL);
                return SylaTec.Properties.Resources.ImportFailed;
            }

        }

        /// <summary>
        /// Maps each supported master field name to its id property name and a manager that lists
        /// its records; ImportData reads index 0 for the id and calls GetList on index 1. Keys use
        /// the default case-sensitive comparison, so fieldName must match them exactly.
        /// </summary>
        public Dictionary<string, System.Collections.IList> GetFieldNames()
        {
            Dictionary<string, System.Collections.IList> dicFields = new Dictionary<string, System.Collections.IList>();
            dicFields.Add("grade", new List<object>() { "GradeId", new DraroTro.BLL.GradeManager(objSpineUserIdentity) });
            dicFields.Add("branch", new List<object>() { "BranchId", new DraroTro.BLL.BranchManager(objSpineUserIdentity) });
            dicFields.Add("dept", new List<object>() { "DeptId", new DraroTro.BLL.DepartmentManager(objSpineUserIdentity) });
            dicFields.Add("DivisionName", new List<object>() { "DivisionId", new DraroTro.BLL.DivisionManager(objSpineUserIdentity) });
            dicFields.Add("UnitName", new List<object>() { "UnitID", new DraroTro.BLL.UnitManager(objSpineUserIdentity) });
            dicFields.Add("CategoryName", new List<object>() { "CategoryID", new DraroTro.BLL.CategoryManager(objSpineUserIdentity) });
            dicFields.Add("GroupName", new List<object>() { "GroupID", new DraroTro.BLL.GroupManager(objSpineUserIdentity) });
            return dicFields;
        }

        /// <summary>
        /// Looks up the caption for fieldName among the given page fields for use in error
        /// messages; the page field manager does the lookup.
        /// </summary>
        private string FieldCaption(List<PageField> lstPageField, string fieldName)
        {
            return SpinePayCommon.BLL.PageFieldManager.FieldCaption(lstPageField, fieldName, "");
        }


        /// <summary>
        /// Text containing a dot must parse as double, text without one as int. So "12.5" and "12"
        /// pass, while "1,200" fails the int parse, as does a value beyond int range without a dot,
        /// such as "3000000000".
        /// </summary>
        private bool IsNumber(string strVal)
        {
            try
            {
                bool result = true;
                double douNum = 0;
                int intNum = 0;
                if (strVal.Contains("."))
                {
                    if (!double.TryParse(strVal, out douNum))
                    {
                        result = false;
                    }
                }
                else
                {
                    if (!int.TryParse(strVal, out intNum))
                    {
                        result = false;
                    }
                }

                return result;
            }
            catch (Exception ex)
            {
                Type myType = Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Cannot check string contain number or not.", ex, myType, SylaTec.ExceptionHandler.ExceptionType.DataBaseSQL);
                return false;
            }
        }
        /// <summary>
        /// Used to fetch the upload id 
        /// </summary>
        /// <returns>Max upload id, -1 on failure.</returns>
        public int GetMaxUploadId()
        {
            try
            {
                return objPropSummaryDB.GetMaxUploadId();
            }
            catch (Exception ex)
            {
                Type myType = Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Cannot find upload id of Proportinate Master.", ex, myType, SylaTec.ExceptionHandler.ExceptionType.DataBaseSQL);
                return -1;
            }

        }

        /// <summary>
        /// Writes one user-log row for the PropSummary page with the current user and time, and
        /// returns true only when the log manager's Save returns an empty string. Remarks are set
        /// only for Upload and Delete actions.
        /// </summary>
        public bool AddLog(SpinePayCommon.BO.UserLog.UserLogMode pAction, string pRemark)
        {
            SpinePayCommon.DAL.UserPageDB pageDB = new SpinePayCommon.DAL.UserPageDB(mCompanyCode);
            SpinePayCommon.BO.UserLog ulog = new SpinePayCommon.BO.UserLog();
            ulog.UserId = objSpineUserIdentity.UserId;
            ulog.EntryTime = DateTime.Now;
            // The module id is looked up from the PropSummary page header on every call.
            ulog.ModuleId = pageDB.GetPageHeader("PropSummary");
            ulog.ActionId = (byte)pAction;
            if (pAction == SpinePayCommon.BO.UserLog.UserLogMode.Upload)
            {
                ulog.Remarks = pRemark ?? "";
            }
            else if (pAction == SpinePayCommon.BO.UserLog.UserLogMode.Delete)
            {
                ulog.Remarks = pRemark ?? "";
            }

            SpinePayCommon.BLL.UserLogManager userLogManager = new SpinePayCommon.BLL.UserLogManager(objSpineUserIdentity);
            if (userLogManager.Save(ulog) == string.Empty)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Used to fetch whether the report is day based or percentage based
        /// </summary>
        /// <returns>"D" for days, "P" for percentage.</returns>
        private string ReportBasedOn()
        {
            try
            {
                // Days is the default; only a ProportinateBasedOn value of exactly "0" switches to
                // percentages. The setup type is compared case-insensitively, and a missing
                // setting keeps "D".
                string strReportBasedOn = "D";
                SpinePayCommon.DAL.AppSetUpDB appSetUpDB = new SpinePayCommon.DAL.AppSetUpDB(mCompanyCode);
                // fetch setting applicable in reports

                    List<SpinePayCommon.BO.AppSetUp> setUpList = appSetUpDB.GetList("Reports", false);
                    var setvalue = setUpList.Where(x => string.Concat(x.SetupType??"").ToLower() == "proportinatebasedon").Select(x => x.SetupValue).FirstOrDefault();
                    if (setvalue == "0")
                    {
                        strReportBasedOn = "P";
                    }
                
                return strReportBasedOn;

            }
            catch (Exception ex)
            {
                Type myType = Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Cannot fetch Report based on in Prop report", ex, myType, SylaTec.ExceptionHandler.ExceptionType.DataBaseSQL);
                // Errors also fall back to days, so the report methods always receive either "D"
                // or "P".
                return "D";
            }

        }
    }
}
