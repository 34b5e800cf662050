/*
 * Reads salary rows to find each employee's grade per period, turns salary column codes into page
 * field descriptors, and turns cell values into display text. GetDistinctEmp_Grade_Mnth builds an
 * OLE DB query with positional ? placeholders on the shared mCmd1 command and sb builder. It runs
 * the query through objDB.ExecReader, then reduces the rows to one per employee and grade,
 * preferring "P" rows. GetColumnMastFields and GetColumnMastFields2 pick a table from a column
 * code's first letter unless a table name is passed; the second also skips duplicates, prefixes
 * captions and sets a column type. formatData converts a value by a numeric format type, and for
 * mnth_year or paidin fields replaces the result with a month name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.OleDb;
using System.Data.Common;

namespace DaldeNix.DAL
{
    public partial class SalarySlipDB
    {
        #region "Variable Declaration"


        #endregion
        #region "Dataview"
        /// <summary>
        /// Returns employee, grade, SupType and period rows for the inclusive range fromMnth_year
        /// to toMnth_year. The result is null when the query returns no rows or anything throws;
        /// otherwise it holds one entry per employee and grade.
        /// </summary>
        public List<DraroTro.BO.Salary.SalaryEmployee> GetDistinctEmp_Grade_Mnth(int fromMnth_year,int toMnth_year, SpinePayCommon.BO.ReportFilters objReportFilters, List<int> lstEmp, DraroTro.BO.StandardFilters objStandardFilters, SpinePayCommon.BO.SpineUserIdentity objSpineUserIdentity = null)
        {
            List<DraroTro.BO.Salary.SalaryEmployee> lst = null;
            try
            {
                // mCmd1 and sb are class-level fields, so parameters are cleared before reuse. OLE
                // DB binds ? placeholders by position, not by name, so leftover parameters would
                // shift every value.
                PelriZa.DBCommon.GetCommand(ref  mCmd1);
                mCmd1.Parameters.Clear();
                string suptype = "";
                sb = new StringBuilder();
                sb.Append(" SELECT DISTINCT DaysSal.emp_code, DaysSal.GradeId, DaysSal.SupType, ");
                // Supplementary or arrears payslips of type 2 or 3 select mnth_year; every other
                // case selects paidin. The reading loop below reads the column chosen here.
                if (objReportFilters.GetSupplementaryPayslipData && (objReportFilters.PayslipType == 2 || objReportFilters.PayslipType == 3))
                {
                    sb.Append(" DaysSal.mnth_year ");
                }
                else if (objReportFilters.GetArrearsPayslipData && (objReportFilters.PayslipType == 2 || objReportFilters.PayslipType == 3))
                {
                    sb.Append(" DaysSal.mnth_year ");
                }
                else
                {
                    sb.Append(" DaysSal.paidin ");
                }
                sb.Append(" FROM DaysSal INNER JOIN empinfo ");
                sb.Append(" ON DaysSal.emp_code = empinfo.emp_code ");
                sb.Append(" WHERE 1=1 ");

                // A null lstEmp means no employee restriction. The integer codes are joined
                // straight into the text, so [12, 40] gives "IN(12,40)".
                if (lstEmp != null)
                {
                    sb.Append(" AND DaysSal.emp_code IN(");
                    sb.Append(string.Join(",", lstEmp));
                    sb.Append(") ");
                }
                // Standard filters apply only when both the filter and the identity are supplied,
                // and they are built against the empinfo table name.
                if (objStandardFilters != null && objSpineUserIdentity != null)
                {
                    sb.Append(SpineDBHelper.SpinePayFilters.BuildStdCondition(objStandardFilters, objSpineUserIdentity, "empinfo"));
                }

                // Supplementary wins when both flags are set; suptype stays empty when neither is.
                if (objReportFilters.GetSupplementaryPayslipData)
                {
                    suptype = "S";
                }
                else if (objReportFilters.GetArrearsPayslipData)
                {
                    suptype = "A";
                }

                // PayslipType chooses the range column: 1 filters on paidin, 2 and 3 on mnth_year.
                // The two range parameters are added in the same order as the two ? marks in the
                // text.
                if (objReportFilters.GetSupplementaryPayslipData || objReportFilters.GetArrearsPayslipData)
                {
                    sb.Append(" AND suptype = '" + suptype + "' ");
                    if (objReportFilters.PayslipType == 1)
                    {
                        sb.Append(" AND (DAYSSAL.paidin >= ? AND DAYSSAL.paidin <= ? AND DAYSSAL.SupType = '" + suptype + "') ");
                    }
                    else if (objReportFilters.PayslipType == 2)
                    {
                        sb.Append(" AND (DAYSSAL.mnth_year >= ? AND DAYSSAL.mnth_year <= ? AND DAYSSAL.SupType = '" + suptype + "') ");
                    }
                    else if (objReportFilters.PayslipType == 3)
                    {
                        sb.Append(" AND (DAYSSAL.mnth_year >= ? AND DAYSSAL.mnth_year <= ? AND DAYSSAL.SupType = '" + suptype + "'  ) ");
                    }

                    mCmd1.Parameters.Add("@paidin1", OleDbType.Integer).Value = fromMnth_year;
                    mCmd1.Parameters.Add("@paidin2", OleDbType.Integer).Value = toMnth_year;

                    // The batch filter applies only to type 3 with a positive BatchId. Its
                    // parameter is added after the two range values to match the third ? mark.
                    if (objReportFilters.PayslipType == 3 && objReportFilters.BatchId>0)
                    {
                        sb.Append(" AND DAYSSAL.BatchId = ? ");
                        mCmd1.Parameters.Add("@BatchId", OleDbType.Integer).Value = objReportFilters.BatchId;
                    }
                }else if (objReportFilters.GetYearlyPayslip)
                {
                    // The subquery takes the largest paidin among all DaysSal rows in the range,
                    // so every returned row comes from that single latest month.
                    sb.Append(" AND DaysSal.paidIn = (select max( DaysSal.paidin) ");
                    sb.Append(" from dayssal where DaysSal.paidIn >= ? AND DaysSal.paidIn <= ? ) ");
                    mCmd1.Parameters.Add("@paidIn1", OleDbType.Integer).Value = fromMnth_year;
                    mCmd1.Parameters.Add("@paidIn2", OleDbType.Integer).Value = toMnth_year;
                }
                else
                {
                    // Default case: every row whose paidin lies in the inclusive range.
                    sb.Append(" AND DaysSal.paidIn >= ? AND DaysSal.paidIn <= ? ");
                    mCmd1.Parameters.Add("@frmMnth_year", OleDbType.Integer).Value = fromMnth_year;
                    mCmd1.Parameters.Add("@toMnth_year", OleDbType.Integer).Value = toMnth_year;
                }

                // Ordering by grade and then employee sets the order of lst, which the grouping
                // below keeps: employees appear in the order of their first row.
                sb.Append(" ORDER BY DaysSal.GradeId, DaysSal.emp_code ");
                mCmd1.CommandText = sb.ToString();


                // The using statement disposes the reader after reading. lst stays null when the
                // reader is null or has no rows, and the method then returns null.
                using (var dt = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters))
                if (dt != null)
                {
                    if (dt.HasRows)
                    {
                        lst = new List<DraroTro.BO.Salary.SalaryEmployee>();
                        while (dt.Read())
                        {
                            var lstdata = new DraroTro.BO.Salary.SalaryEmployee();
                            lstdata.emp_code = Convert.ToInt32(dt["emp_code"]);
                            lstdata.GradeId = Convert.ToInt32(dt["GradeId"]);
                            // Appending "" turns a database null into an empty string, so the
                            // ToUpper calls below never receive null.
                            lstdata.SupType = Convert.ToString(dt["SupType"] + "");
                            // mnth_year is read from the same column the SELECT chose: paidin for
                            // type 1 and non-supplementary queries, mnth_year for types 2 and 3.
                            // Any other type leaves it at its default.
                            if (objReportFilters.GetSupplementaryPayslipData || objReportFilters.GetArrearsPayslipData)
                            {
                                if (objReportFilters.PayslipType == 1)
                                {
                                    lstdata.mnth_year = Convert.ToInt32(dt["paidin"]);
                                }
                                else if (objReportFilters.PayslipType == 2)
                                {
                                    lstdata.mnth_year = Convert.ToInt32(dt["mnth_year"]);
                                }
                                else if (objReportFilters.PayslipType == 3)
                                {
                                    lstdata.mnth_year = Convert.ToInt32(dt["mnth_year"]);
                                }
                            }
                            else
                            {
                                lstdata.mnth_year = Convert.ToInt32(dt["paidin"]);
                            }
                            lst.Add(lstdata);
                        }
                    }
                }

                List<DraroTro.BO.Salary.SalaryEmployee> distinctData = null;


                // Collapses the rows to one per employee and grade. Example: employee 7 has rows
                // (grade 2, "S"), (grade 2, "P") and (grade 3, "A"). This gives two entries: the
                // "P" row for grade 2 and the "A" row for grade 3.
                if (lst != null && lst.Count > 0)
                {
                    distinctData = new List<DraroTro.BO.Salary.SalaryEmployee>();
                    List<int> lstEmpcode = lst.Select(x => x.emp_code).Distinct().ToList();
                    if(lstEmpcode.Count > 0)
                    {
                        for (int i=0; i < lstEmpcode.Count; i++)
                        {
                            var empRows = lst.Where(x => x.emp_code == lstEmpcode[i]).ToList();
                            
                            // An employee with a single row keeps it whatever its SupType. With
                            // several rows, rows whose SupType is not P, S or A are dropped,
                            // because their grades never enter the union.
                            if(empRows.Count==1)
                            {
                                distinctData.Add(empRows[0]);
                            }
                            else if(empRows.Count>1)
                            {
                                var lstgradeId = empRows?.Where(x => x.SupType.ToUpper()== "P")?.Select(x => x.GradeId)?.Distinct()?.ToList();
                                var lstgradeId1 = empRows?.Where(x => x.SupType.ToUpper() == "S")?.Select(x => x.GradeId)?.Distinct()?.ToList();
                                var lstgradeId2 = empRows?.Where(x => x.SupType.ToUpper() == "A")?.Select(x => x.GradeId)?.Distinct()?.ToList();

                                // Union keeps first-seen order: grades from P rows come first,
                                // then new grades from S rows, then from A rows. This sets the
                                // order of entries within one employee.
                                lstgradeId = lstgradeId.Union(lstgradeId1).ToList();
                                lstgradeId = lstgradeId.Union(lstgradeId2).ToList();

                                if (lstgradeId?.Count>0)
                                {
                                    foreach (var pGrade in lstgradeId)
                                    {
                                        // A "P" row wins for its grade. Otherwise the first row
                                        // with that grade in query order is taken, which is never
                                        // null because the grade came from empRows.
                                        var drfinal= empRows.Where(x => x.SupType.ToUpper() == "P" && x.GradeId== pGrade)?.FirstOrDefault();
                                        if (drfinal == null)
                                        {
                                            drfinal = empRows.Where(x => x.GradeId == pGrade)?.FirstOrDefault();
                                            distinctData.Add(drfinal);
                                        }
                                        else
                                        {
                                            distinctData.Add(drfinal);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // Null when no rows were read; otherwise a non-empty list.
                return distinctData;
            }
            catch(Exception)
            {
                // Any failure, including a null objReportFilters or a database error, is returned
                // as null, just like an empty result.
                return null;
            }
        }
        /// <summary>
        /// Builds field descriptors for salary columns and returns null for a null or empty input
        /// list. FieldName, caption and default caption all equal the column code.
        /// </summary>
        public List<SpinePayCommon.BO.PageField> GetColumnMastFields(List<DraroTro.BO.Salary.SalaryColumn> lstSalaryColumn, bool addEmp_Code = false, string ptabName = "")
        {
            try
            {
                List<SpinePayCommon.BO.PageField> lst = null;
                if (lstSalaryColumn != null)
                {
                    if (lstSalaryColumn.Count > 0)
                    {
                        lst = new List<SpinePayCommon.BO.PageField>();
                        string tabName = string.Empty;
                        foreach (var item in lstSalaryColumn)
                        {
                            tabName = string.Empty;
                            // With a blank ptabName, the lower-cased code picks the table: a
                            // leading "a" or exactly "new_basic" gives AllowSal, "d" gives DedSal,
                            // "v" gives VarSal. Other codes are skipped. A non-blank ptabName puts
                            // every column in that table.
                            if (Convert.ToString(ptabName ?? "").Trim() == string.Empty)
                            {
                                if (item.col_code.ToLower().StartsWith("a") || item.col_code.ToLower()=="new_basic")
                                {
                                    tabName = "AllowSal";
                                }
                                if (item.col_code.ToLower().StartsWith("d")) { tabName = "DedSal"; }
                                if (item.col_code.ToLower().StartsWith("v")) { tabName = "VarSal"; }
                            }
                            else { tabName = ptabName; }
                            if (tabName != string.Empty)
                            {
                                lst.Add(new SpinePayCommon.BO.PageField() { FieldName = item.col_code, FieldCaption = item.col_code, TabName = tabName, DefaultCaption = item.col_code });
                            }
                        }
                        // The emp_code field from empinfo is appended last, and only when the
                        // input list was non-empty.
                        if (addEmp_Code == true)
                        {
                            lst.Add(new SpinePayCommon.BO.PageField() { TabName = "empinfo", FieldName = "emp_code", DefaultCaption = "emp_code", FieldCaption = "emp_code" });
                        }
                    }
                }
                // Duplicate codes are kept here, unlike in GetColumnMastFields2.
                return lst;
            }
            catch (Exception)
            {
                return null;
            }

        }
        /// <summary>
        /// Uses the same table mapping as GetColumnMastFields, but prefixes appfieldCaption to each
        /// caption. For example, "Arr " with "a1" gives caption "Arr a1" and default caption "a1".
        /// </summary>
        public List<SpinePayCommon.BO.PageField> GetColumnMastFields2(List<DraroTro.BO.Salary.SalaryColumn> lstSalaryColumn, bool addEmp_Code = false, string ptabName = "",string appfieldCaption="")
        {
            try
            {
                List<SpinePayCommon.BO.PageField> lst = null;
                if (lstSalaryColumn != null)
                {
                    if (lstSalaryColumn.Count > 0)
                    {
                        lst = new List<SpinePayCommon.BO.PageField>();
                        string tabName = string.Empty;
                        foreach (var item in lstSalaryColumn)
                        {
                            tabName = string.Empty;
                            if (Convert.ToString(ptabName ?? "").Trim() == string.Empty)
                            {
                                if (item.col_code.ToLower().StartsWith("a") || item.col_code.ToLower() == "new_basic")
                                {
                                    tabName = "AllowSal";
                                }
                                if (item.col_code.ToLower().StartsWith("d")) { tabName = "DedSal"; }
                                if (item.col_code.ToLower().StartsWith("v")) { tabName = "VarSal"; }
                            }
                            else { tabName = ptabName; }
                            if (tabName != string.Empty)
                            {
                                // Skips a code already listed for the same table; the comparison
                                // is case-sensitive. ColType is "SALARY" only for the three salary
                                // tables, so a custom ptabName gets "". The emp_code entry below
                                // is added without this check.
                                if (!lst.Exists(a => a.FieldName == item.col_code && a.TabName == tabName))
                                {
                                    lst.Add(new SpinePayCommon.BO.PageField() { FieldName = item.col_code, FieldCaption = appfieldCaption + item.col_code, TabName = tabName, DefaultCaption = item.col_code, ColType= (tabName == "DedSal" || tabName == "AllowSal" || tabName == "VarSal") ?"SALARY":"" });
                                }
                                    
                            }
                        }
                        if (addEmp_Code == true)
                        {
                            lst.Add(new SpinePayCommon.BO.PageField() { TabName = "empinfo", FieldName = "emp_code", DefaultCaption = "emp_code", FieldCaption = "emp_code" });
                        }
                    }
                }
                return lst;
            }
            catch (Exception)
            {
                return null;
            }

        }
        #endregion
        #region formatData
        /// <summary>
        /// Returns display text for value according to formatType. Unmatched types fall through to
        /// the plain string form, and null gives "". Unlike the methods above, it has no catch, so
        /// conversion errors reach the caller.
        /// </summary>
        public string formatData(Object value, int formatType, string fieldName, bool thousandSeperator = true,int dateFormatNo=133)
        {

            string returnValue = Convert.ToString(value + "");
            if (formatType == 1)
            {
                // Type 1 unboxes value directly, so it must be a boxed bool; null or any other
                // type throws.
                bool bval = (bool)value;
                if (bval == true)
                {
                    returnValue = "Yes";
                }
                else
                {
                    returnValue = "No";
                }
            }
            else if (formatType == 2)
            {
                // Types 2 and 3 keep the plain string form.
                returnValue = Convert.ToString(value + "");
            }
            else if (formatType == 3)
            {
                returnValue = Convert.ToString(value + "");
            }
            else if (formatType == (int)SylaTec.SpineGlobalConstants.TextBoxDataType.Integer
                | formatType == (int)SylaTec.SpineGlobalConstants.TextBoxDataType.Integer2
                | formatType == (int)SylaTec.SpineGlobalConstants.TextBoxDataType.Integer3
                | formatType == (int)SylaTec.SpineGlobalConstants.TextBoxDataType.Integer4
                | formatType == (int)SylaTec.SpineGlobalConstants.TextBoxDataType.Integer5
                | formatType == (int)SylaTec.SpineGlobalConstants.TextBoxDataType.PositiveInteger)
            {
                // Val reads the leading numeric part of the text and gives 0 when there is none.
                // For example, "12abc" gives "12", "" gives "0", and "3.7" stays "3.7" with no
                // rounding.
                returnValue = Convert.ToString(Microsoft.VisualBasic.Conversion.Val(value + ""));

            }
            else if (formatType == (int)SylaTec.SpineGlobalConstants.TextBoxDataType.NumericValue | formatType == (int)SylaTec.SpineGlobalConstants.TextBoxDataType.NumericRange)
            {
                // "{0:n}" uses the current culture's group separator and two decimals: 1234.5
                // gives "1,234.50" in en-US, while "{0:0.00}" gives "1234.50".
                if(thousandSeperator==true)
                {
                    returnValue = string.Format("{0:n}", Microsoft.VisualBasic.Conversion.Val(value + ""));
                }
                else
                {
                    returnValue = string.Format("{0:0.00}", Microsoft.VisualBasic.Conversion.Val(value + ""));

                }
               
            }
            else if (formatType == (int)SylaTec.SpineGlobalConstants.TextBoxDataType.Date)
            {
                // Text that does not parse leaves returnValue as the raw string. DateTime.MinValue
                // and 1 Jan 1900 are treated as no date and give "".
                DateTime fDt;
                if (DateTime.TryParse(Convert.ToString(value + ""), out fDt))
                {
                    DateTime defaultDateTime1 = new DateTime(1900, 1, 1);
                    if (fDt == DateTime.MinValue || fDt == defaultDateTime1)
                    {
                        returnValue = string.Empty;
                    }
                    else
                    {
                        // The output format is chosen by dateFormatNo, which defaults to 133.
                        returnValue = SylaTec.CommonFunctions.FormatDate(fDt, dateFormatNo);
                        if (dateFormatNo > 0)
                        {
                            returnValue = SylaTec.CommonFunctions.FormatDate(fDt, dateFormatNo);
                        }
                    }

                }
            }
            else if (formatType == (int)SylaTec.SpineGlobalConstants.TextBoxDataType.ShortTime)
            {
                DateTime Fdt;
                if (DateTime.TryParse(Convert.ToString(value + ""), out Fdt))
                {
                    // "hh" is a 12-hour clock with no AM/PM marker, so 14:30 gives "02:30".
                    returnValue = Fdt.ToString("hh:mm");
                }
            }
            // This check runs after the type branches and overrides them. For a field named
            // mnth_year or paidin (ignoring case and surrounding spaces), the numeric value
            // becomes a month name in "MMM" form, whatever formatType was.
            if (Convert.ToString(fieldName ?? "").ToLower().Trim() == "mnth_year" || Convert.ToString(fieldName ?? "").ToLower().Trim() == "paidin")
            {

                returnValue = SylaTec.CommonFunctions.GetMonthYearName(Convert.ToInt32(Microsoft.VisualBasic.Conversion.Val(value + "")), "MMM");

            }
            return returnValue;

        }
        #endregion
    }
}
