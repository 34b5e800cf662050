/*
 * Adds attendance-note reads and deletes on the atten1 table, report-writer data retrieval, and
 * builders for HTML table fragments shown as loan, reimbursement, asset and leave-balance tabs of
 * a salary slip. The SQL methods share the class's mCmd1 command, sb builder and dr reader fields,
 * and each resets the command text and parameters before use. Report methods create a
 * ReportWriterDB for mCompanyCode, delegate to it, and return null on any exception. The HTML
 * builders encode text cells through ToHtmlCellText, print amounts with two decimals after
 * Conversion.Val, and return an empty string when anything throws.
 */
using PelriZa;
using SpinePayCommon.BO;
using DraroTro.BO;
using DraroTro.BO.InvestmentDeclaration;
using DraroTro.BO.Loan;
using DraroTro.BO.Reim;
using SylaTec;
using Microsoft.VisualBasic;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;
using System.Linq;
using System.Net;
using System.Text;
using static SylaTec.ExceptionHandler;
using DraroTro.BO.Salary;
namespace DaldeNix.DAL
{
    public partial class SalarySlipDB
    {
        /// <summary>
        /// Reads the note for one employee and month from atten1 and maps it to an Atten1_Notes, or
        /// returns null when no row matches or the query fails.
        /// </summary>
        public Atten1_Notes GetAtten1_NotesItem(int emp_code, int mnth_year)
        {
            try
            {
                // mCmd1, sb and dr are class fields, not locals, so they hold whatever the
                // previous call left until they are reset here.
                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();
                Atten1_Notes objAtten1_Notes = null;

                sb.Append(" SELECT  ");
                sb.Append(" emp_code,mnth_year,Notes,NoteType ");
                sb.Append(" FROM atten1 ");
                sb.Append(" WHERE emp_code = ? and mnth_year=? ");


                mCmd1.CommandText = sb.ToString();
                // OleDb binds the ? placeholders by position, not by name, so the Add calls must
                // stay in the same order as emp_code and mnth_year appear in the WHERE clause.
                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@emp_code", OleDbType.Integer).Value = emp_code;
                mCmd1.Parameters.Add("@mnth_year", OleDbType.VarChar).Value = mnth_year;


                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);

                if (dr != null)
                {
                    // With no matching row the method falls through and returns the null set
                    // above.
                    if (dr.HasRows == true)
                    {
                        // Only the first row is read; any further notes for the same employee and
                        // month, such as other NoteType values, are ignored.
                        dr.Read();

                        objAtten1_Notes = new Atten1_Notes();

                        // Appending "" turns a DBNull into an empty string, which Conversion.Val
                        // reads as 0, so a null emp_code becomes 0 rather than throwing; Val also
                        // takes only the leading number, so "12abc" gives 12.
                        objAtten1_Notes.emp_code = Convert.ToInt32(Conversion.Val(dr["emp_code"] + ""));
                        objAtten1_Notes.mnth_year = Convert.ToInt32(Conversion.Val(dr["mnth_year"] + ""));
                        objAtten1_Notes.Notes = Convert.ToString(dr["Notes"] + "");
                        objAtten1_Notes.NoteType = Convert.ToString(dr["NoteType"] + "");
                    }
                    // Closing here frees the reader on the normal path; the finally block covers
                    // the path where an exception is raised after the reader was opened.
                    dr.Close();
                }

                return objAtten1_Notes;
            }
            catch (Exception ex)
            {
                // The failure is logged and null is returned, so callers cannot tell a missing
                // note from a failed query.
                Type objcaller = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch record of atten note master.", ex, objcaller, ExceptionType.FrameworkException);
                return null;
            }
            finally
            {
                // The IsClosed check avoids closing the reader twice after the normal path, and
                // also handles a dr left over from an earlier call when ExecReader itself throws.
                if (dr != null)
                {
                    if (dr.IsClosed == false)
                    {
                        dr.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Deletes the atten1 rows that match the note's employee, month and NoteType, so notes of
        /// other types for the same month are kept.
        /// </summary>
        public int DeleteNote(Atten1_Notes obj)
        {
            try
            {

                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();

                sb.Append(" DELETE FROM atten1 ");
                sb.Append(" WHERE emp_code = ? AND mnth_year = ? AND NoteType = ? ");

                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();
                // Parameter order must match the three placeholders in the WHERE clause, because
                // OleDb binds them by position.
                mCmd1.Parameters.Add("@emp_code", OleDbType.Integer).Value = obj.emp_code;
                mCmd1.Parameters.Add("@mnth_year", OleDbType.Integer).Value = obj.mnth_year;
                mCmd1.Parameters.Add("@NoteType", OleDbType.VarChar).Value = obj.NoteType;

                // Returns whatever ExecNonQuery reports for the delete.
                return objDB.ExecNonQuery(mCmd1.CommandText, mCmd1.Parameters);
            }
            catch (Exception ex)
            {
                Type objcaller = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot delete record of atten note master.", ex, objcaller, ExceptionType.FrameworkException);
                // -1 marks a failure that has already been logged.
                return -1;
            }
        }
        /// <summary>
        /// Builds the loan tab: a header row taken from loanHeader's LoanNo, LoanName, Amount and
        /// Int values, then one body row per loan with its balance amount and balance interest.
        /// </summary>
        private string LoanDetailsTabBuilder(LoanDetails loanHeader, List<LoanDetails> lstLoanDetails)
        {
            try
            {
                StringBuilder _LoanDetailTab = new StringBuilder();

                _LoanDetailTab.Append("<table class='table table-bordered'>");
                _LoanDetailTab.Append("<thead>");
                _LoanDetailTab.Append("<tr>");
                _LoanDetailTab.Append("<th>");
                _LoanDetailTab.Append(loanHeader.LoanNo);
                _LoanDetailTab.Append("</th>");
                _LoanDetailTab.Append("<th>");
                _LoanDetailTab.Append(loanHeader.LoanName);
                _LoanDetailTab.Append("</th>");
                _LoanDetailTab.Append("<th class='col-md-2 text-right'>");
                _LoanDetailTab.Append(loanHeader.Amount);
                _LoanDetailTab.Append("</th>");
                _LoanDetailTab.Append("<th class='col-md-2 text-right'>");
                _LoanDetailTab.Append(loanHeader.Int);
                _LoanDetailTab.Append("</th>");
                _LoanDetailTab.Append("</tr>");
                _LoanDetailTab.Append("</thead>");
                _LoanDetailTab.Append("<tbody>");
                // An empty list gives a table with only the header and footer rows; a null list
                // throws and the method returns an empty string.
                for (int loanIndex = 0; loanIndex < lstLoanDetails.Count; loanIndex++)
                {
                    _LoanDetailTab.Append("<tr>");
                    _LoanDetailTab.Append("<td class='col-md-3'>");
                    _LoanDetailTab.Append(ToHtmlCellText(lstLoanDetails[loanIndex].LoanNo));
                    _LoanDetailTab.Append("</td>");
                    _LoanDetailTab.Append("<td class='col-md-3'>");
                    _LoanDetailTab.Append(ToHtmlCellText(lstLoanDetails[loanIndex].LoanName));
                    _LoanDetailTab.Append("</td>");
                    _LoanDetailTab.Append("<td class='col-md-2 text-right'>");
                    // BalAmount is turned to text and parsed with Val, so 1234.5 prints as
                    // "1234.50" and a null balance prints as "0.00".
                    _LoanDetailTab.Append(string.Format("{0:0.00}", Conversion.Val(lstLoanDetails[loanIndex].BalAmount + "")));
                    _LoanDetailTab.Append("</td>");
                    _LoanDetailTab.Append("<td class='col-md-2 text-right'>");
                    _LoanDetailTab.Append(string.Format("{0:0.00}", Conversion.Val(lstLoanDetails[loanIndex].BalInt + "")));
                    _LoanDetailTab.Append("</td>");
                    _LoanDetailTab.Append("</tr>");
                }
                _LoanDetailTab.Append("<tr class='font-bold'>");
                _LoanDetailTab.Append("<td colspan='4'>");
                // The date comes from DateTime.Now on the server at the moment the tab is built,
                // not from the slip's pay period; FormatDate is called with format code 0.
                _LoanDetailTab.Append("Note: Loan balance amount as on " + SylaTec.CommonFunctions.FormatDate(DateTime.Now, 0));
                _LoanDetailTab.Append("</td>");
                _LoanDetailTab.Append("</tr>");

                return _LoanDetailTab.ToString();
            }
            catch (Exception ex)
            {
                // A failure yields an empty tab instead of stopping the rest of the slip from
                // being built.
                return "";
            }
        }

        /// <summary>
        /// Salaryslip, yearly data, based on query data 
        /// </summary>
        /// <param name="objFilterAndFields"></param>
        /// <param name="objSpineUserIdentity"></param>
        /// <param name="errMsg"></param>
        /// <returns></returns>
        public DataTable GetSalarySlipData_ReportWriterNew(FilterAndFields objFilterAndFields, SpineUserIdentity objSpineUserIdentity, Boolean BasedOnMasterActual, ref string errMsg)
        {

            // Two modes: for a yearly payslip it runs two report-writer queries and joins them by
            // emp_code; otherwise it runs a single query with the filters as given.
            try
            {
                DataTable dtSalary = null;

                var objRW = new DaldeNix.DAL.ReportWriter.ReportWriterDB(mCompanyCode);
                if (objFilterAndFields.ReportFilters.GetYearlyPayslip)
                {
                    var pageFieldList = objFilterAndFields.PageFieldList;
                    if (pageFieldList != null)
                    {
                        // A field whose ColType is null counts as non-salary, because null becomes
                        // "" before the case-insensitive compare with "SALARY".
                        var CTCFieldList = pageFieldList.Where(x => Convert.ToString(x.ColType ?? "").ToUpper() != "SALARY").ToList();
                        var salaryFieldList = pageFieldList.Where(x => Convert.ToString(x.ColType ?? "").ToUpper() == "SALARY").ToList();
                        // The emp_code field from empinfo is added to the salary query so that
                        // both result tables carry the key the merge below joins on.
                        salaryFieldList.Add(pageFieldList.Where(x => x.TabName.ToLower() == "empinfo" && x.FieldName.ToLower() == "emp_code").FirstOrDefault());

                        DataTable dtLater = null, dtActual = null;

                        //Get non-salary data based on latest master.
                        objFilterAndFields.ReportFilters.BaseOnMasterLatest = true;
                        // Non-salary columns always come from the latest master, whatever
                        // BasedOnMasterActual says.
                        objFilterAndFields.ReportFilters.BaseOnMasterActual = false;
                        objFilterAndFields.PageFieldList = CTCFieldList;
                        // errMsg is passed by ref to both queries, so it ends up holding whatever
                        // the second call leaves in it.
                        dtLater = objRW.GetReportWriterDataNew(objFilterAndFields, objSpineUserIdentity, ref errMsg, false);
                        //Get salary data.
                        objFilterAndFields.ReportFilters.BaseOnMasterLatest = !(BasedOnMasterActual);
                        // True for BasedOnMasterActual selects the actual master for salary
                        // columns; false selects the latest master, the same as the first query.
                        // These ReportFilters flags are not set back afterwards, so the caller's
                        // object keeps them.
                        objFilterAndFields.ReportFilters.BaseOnMasterActual = (BasedOnMasterActual);
                        objFilterAndFields.PageFieldList = salaryFieldList;
                        dtActual = objRW.GetReportWriterDataNew(objFilterAndFields, objSpineUserIdentity, ref errMsg, false);

                        //Restore the original field list
                        objFilterAndFields.PageFieldList = pageFieldList;

                        //Merge datatable
                        if (dtLater != null && dtActual != null)
                        {
                            // The merge pairs rows by emp_code. Duplicates are removed from
                            // dtLater, and only the first salary row read for each emp_code is
                            // used.
                            dtLater = objRW.RemoveDuplicateRows(dtLater, "emp_code");
                            // The dictionary is keyed on the text form of emp_code, so the lookup
                            // matches on text whatever the column's data type is.
                            var actualRows = dtActual.AsEnumerable()
                                .GroupBy(x => Convert.ToString(x["emp_code"]))
                                .ToDictionary(g => g.Key, g => g.First());

                            // The column is removed only after the dictionary is built. The stored
                            // rows still belong to dtActual, so their ItemArray no longer includes
                            // emp_code, and the merged table ends up with only dtLater's emp_code.
                            dtActual.Columns.Remove("emp_code");
                            // create new table and cols for dtLater
                            var table = dtLater.Clone();
                            // add cols for dtActual
                            foreach (DataColumn col in dtActual.Columns)
                                table.Columns.Add(col.ColumnName, col.DataType);
                            // populate table from the DataTables
                            var rows = dtLater.AsEnumerable()
                                .Where(r1 => actualRows.ContainsKey(Convert.ToString(r1["emp_code"])))
                                .Select(r1 => r1.ItemArray.Concat(actualRows[Convert.ToString(r1["emp_code"])].ItemArray).ToArray());

                            // Each concatenated array is added by position, so the column order of
                            // dtLater followed by dtActual must match the layout built above.
                            foreach (var r in rows)
                                table.Rows.Add(r);
                            
                            // If either query returned null, or the page had no field list,
                            // dtSalary stays null and null is returned.
                            dtSalary = table;
                        }
                    }
                }
                else
                {
                    // The final argument is true here, while both yearly queries pass false.
                    dtSalary = objRW.GetReportWriterDataNew(objFilterAndFields, objSpineUserIdentity, ref errMsg, true);
                }
                return dtSalary;
            }
            catch (Exception ex)
            {
                // The exception is not logged here, so the only sign of failure is the null result
                // and whatever errMsg holds.
                return null;
            }
        }

        /// <summary>
        /// Fetches the month-wise detail data and then keeps one row per emp_code through
        /// RemoveDuplicateRows.
        /// </summary>
        public DataTable GetDetailDataMonthwiseReportWriterNew(FilterAndFields objFilterAndFields, SpineUserIdentity objSpineUserIdentity, Boolean BasedOnMasterActual, ref string errMsg)
        {
            try
            {
                DataTable dtSalary = null;
                var objRW = new DaldeNix.DAL.ReportWriter.ReportWriterDB(mCompanyCode);
                dtSalary = objRW.GetDetailDataMonthwiseReportWriterNew(objFilterAndFields, objSpineUserIdentity, ref errMsg, true);
                // If the fetch returned null, whatever RemoveDuplicateRows does with null decides
                // the outcome, and any exception becomes a null result.
                dtSalary = objRW.RemoveDuplicateRows(dtSalary, "emp_code");
                return dtSalary;
            }
            catch (Exception ex)
            {
                return null;
            }
        }
        /// <summary>
        /// Passes the request straight to the report writer's arrear query; unlike the detail
        /// query, no duplicate rows are removed.
        /// </summary>
        public DataTable GetArrearDataMonthwiseReportWriterNew(FilterAndFields objFilterAndFields, SpineUserIdentity objSpineUserIdentity, Boolean BasedOnMasterActual, ref string errMsg)
        {
            try
            {
                DataTable dtSalary = null;
                var objRW = new DaldeNix.DAL.ReportWriter.ReportWriterDB(mCompanyCode);
                dtSalary = objRW.GetArrearDataMonthwiseReportWriterNew(objFilterAndFields, objSpineUserIdentity, ref errMsg, true);
                return dtSalary;
            }
            catch (Exception ex)
            {
                return null;
            }
        }
        /// <summary>
        /// Passes the request straight to the report writer's process query, again with no
        /// duplicate removal.
        /// </summary>
        public DataTable GetProcessDataMonthwiseReportWriterNew(FilterAndFields objFilterAndFields, SpineUserIdentity objSpineUserIdentity, Boolean BasedOnMasterActual, ref string errMsg)
        {
            try
            {
                DataTable dtSalary = null;
                var objRW = new DaldeNix.DAL.ReportWriter.ReportWriterDB(mCompanyCode);
                dtSalary = objRW.GetProcessDataMonthwiseReportWriterNew(objFilterAndFields, objSpineUserIdentity, ref errMsg, true);
                return dtSalary;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Builds the loan tab used for the final settlement projection: like
        /// LoanDetailsTabBuilder, but the third column is the loan date (format code 133) and there
        /// is no interest column.
        /// </summary>
        private string LoanDetailsFNFProjection(LoanDetails loanHeader, List<LoanDetails> lstLoanDetails)
        {
            try
            {
                StringBuilder _LoanDetailTab = new StringBuilder();

                _LoanDetailTab.Append("<table class='table table-bordered'>");
                _LoanDetailTab.Append("<thead>");
                _LoanDetailTab.Append("<tr>");
                _LoanDetailTab.Append("<th>");
                _LoanDetailTab.Append(loanHeader.LoanNo);
                _LoanDetailTab.Append("</th>");
                _LoanDetailTab.Append("<th>");
                _LoanDetailTab.Append(loanHeader.LoanName);
                _LoanDetailTab.Append("</th>");
                _LoanDetailTab.Append("<th>");
                // The header takes loanHeader's date_taken as the column title, in the same way
                // the other header cells take its label values.
                _LoanDetailTab.Append(loanHeader.date_taken);
                _LoanDetailTab.Append("</th>");
                _LoanDetailTab.Append("<th class='col-md-2 text-right'>");
                _LoanDetailTab.Append(loanHeader.Amount);
                _LoanDetailTab.Append("</th>");
                _LoanDetailTab.Append("</tr>");
                _LoanDetailTab.Append("</thead>");
                _LoanDetailTab.Append("<tbody>");
                for (int loanIndex = 0; loanIndex < lstLoanDetails.Count; loanIndex++)
                {
                    _LoanDetailTab.Append("<tr>");
                    _LoanDetailTab.Append("<td>");
                    _LoanDetailTab.Append(ToHtmlCellText(lstLoanDetails[loanIndex].LoanNo));
                    _LoanDetailTab.Append("</td>");
                    _LoanDetailTab.Append("<td >");
                    _LoanDetailTab.Append(ToHtmlCellText(lstLoanDetails[loanIndex].LoanName));
                    _LoanDetailTab.Append("</td>");
                    _LoanDetailTab.Append("<td >");
                    _LoanDetailTab.Append(CommonFunctions.FormatDate(lstLoanDetails[loanIndex].date_taken, 133));
                    _LoanDetailTab.Append("</td>");
                    _LoanDetailTab.Append("<td class='col-md-2 text-right'>");
                    // Only the balance amount is shown, parsed with Val, so a null balance prints
                    // as "0.00".
                    _LoanDetailTab.Append(string.Format("{0:0.00}", Conversion.Val(lstLoanDetails[loanIndex].BalAmount + "")));
                    _LoanDetailTab.Append("</td>");
                    _LoanDetailTab.Append("</tr>");
                }
                // The footer's colspan of 4 matches the four columns of this table.
                _LoanDetailTab.Append("<tr class='font-bold'>");
                _LoanDetailTab.Append("<td colspan='4'>");
                _LoanDetailTab.Append("Note: Loan balance amount as on " + SylaTec.CommonFunctions.FormatDate(DateTime.Now, 0));
                _LoanDetailTab.Append("</td>");
                _LoanDetailTab.Append("</tr>");
                _LoanDetailTab.Append("</tbody>");

                return _LoanDetailTab.ToString();
            }
            catch (Exception ex)
            {
                return "";
            }
        }
        /// <summary>
        /// Builds a two-column table with each reimbursement's column name and its balance amount;
        /// an empty list gives only the header row.
        /// </summary>
        private string ReimDetailsTabBuilder(List<ReimbursementMaster> lstReim)
        {
            try
            {
                StringBuilder _ReimDetailTab = new StringBuilder();

                _ReimDetailTab.Append("<table class='table table-bordered'>");
                _ReimDetailTab.Append("<thead>");
                _ReimDetailTab.Append("<tr>");
                _ReimDetailTab.Append("<th>");
                _ReimDetailTab.Append("Reimbursement");
                _ReimDetailTab.Append("</th>");
                _ReimDetailTab.Append("<th class='col-md-2 text-right'>");
                _ReimDetailTab.Append("Balance Amount");
                _ReimDetailTab.Append("</th>");
                _ReimDetailTab.Append("</tr>");
                _ReimDetailTab.Append("</thead>");
                _ReimDetailTab.Append("<tbody>");
                foreach (var reimbursementItem in lstReim)
                {
                    _ReimDetailTab.Append("<tr>");
                    _ReimDetailTab.Append("<td>");
                    // A null objSalaryColumn throws here, and the whole tab becomes an empty
                    // string.
                    _ReimDetailTab.Append(ToHtmlCellText(reimbursementItem.objSalaryColumn.col_name));
                    _ReimDetailTab.Append("</td>");
                    _ReimDetailTab.Append("<td class='col-md-2 text-right'>");
                    // Example: a bal_amount of 1500 prints as "1500.00".
                    _ReimDetailTab.Append(string.Format("{0:0.00}", Conversion.Val(reimbursementItem.bal_amount)));
                    _ReimDetailTab.Append("</td>");

                    _ReimDetailTab.Append("</tr>");
                }
                _ReimDetailTab.Append("</tbody>");

                return _ReimDetailTab.ToString();
            }
            catch (Exception ex)
            {
                return "";
            }
        }
        /// <summary>
        /// Builds the annual reimbursement table. For each reimbursement it shows YearAmt as
        /// payable, used_amount as paid, bal_amount as balance, and the amount paid this month
        /// taken from the salary slip data.
        /// </summary>
        private string ReimbursementDetailBuilder(List<ReimbursementMaster> lstReim, DataTable dtSalarySlip)
        {
            try
            {
                StringBuilder _ReimDetail = new StringBuilder();
                _ReimDetail.Append("<table class='table table-bordered'>");
                _ReimDetail.Append("<thead>");
                // The title row spans five columns to match the five header cells that follow.
                _ReimDetail.Append("<tr> <th class='col-md-2 text-center' colspan='5'>Reimbursements - Annual Balance as on Pay-Date</th></tr>");
                _ReimDetail.Append("<tr>");
                _ReimDetail.Append("<th>");
                _ReimDetail.Append("Reimbursement ");
                _ReimDetail.Append("</th>");
                _ReimDetail.Append("<th class='col-md-2 text-right'>");
                _ReimDetail.Append("Payable Amount ");
                _ReimDetail.Append("</th>");
                _ReimDetail.Append("<th class='col-md-2 text-right'>");
                _ReimDetail.Append("Paid Amount");
                _ReimDetail.Append("</th>");
                _ReimDetail.Append("<th class='col-md-2 text-right'>");
                _ReimDetail.Append("Balance Amount ");
                _ReimDetail.Append("</th>");
                _ReimDetail.Append("<th class='col-md-2 text-right'>");
                _ReimDetail.Append("Paid this month ");
                _ReimDetail.Append("</th>");
                _ReimDetail.Append("</tr>");
                _ReimDetail.Append("</thead>");
                _ReimDetail.Append("<tbody>");
                foreach (ReimbursementMaster objReim in lstReim)
                {
                    _ReimDetail.Append("<tr>");
                    _ReimDetail.Append("<td>");
                    _ReimDetail.Append(ToHtmlCellText(objReim.objSalaryColumn.col_name));
                    _ReimDetail.Append("</td>");

                    _ReimDetail.Append("<td class='col-md-2 text-right'>");
                    _ReimDetail.Append(string.Format("{0:0.00}", Conversion.Val(objReim.YearAmt)));
                    _ReimDetail.Append("</td>");

                    _ReimDetail.Append("<td class='col-md-2 text-right'>");
                    _ReimDetail.Append(string.Format("{0:0.00}", Conversion.Val(objReim.used_amount)));
                    _ReimDetail.Append("</td>");

                    _ReimDetail.Append("<td class='col-md-2 text-right'>");
                    _ReimDetail.Append(string.Format("{0:0.00}", Conversion.Val(objReim.bal_amount)));
                    _ReimDetail.Append("</td>");
                    // The payment is read from the first slip row, using the column named by
                    // col_code. A missing column throws, and the whole table is then lost as an
                    // empty string. An empty value, or a slip table with no rows, shows as 0. The
                    // value keeps its decimals before it is formatted with two decimals.
                    double salaryValue = dtSalarySlip.AsEnumerable().Select(x => Conversion.Val(x[objReim.objSalaryColumn.col_code] + "")).FirstOrDefault();
                    _ReimDetail.Append("<td class='col-md-2 text-right'>");
                    // salaryValue is already a double, so Val passes it through before the
                    // two-decimal format.
                    _ReimDetail.Append(string.Format("{0:0.00}", Conversion.Val(salaryValue)));
                    _ReimDetail.Append("</td>");

                    _ReimDetail.Append("</tr>");
                }
                _ReimDetail.Append("</tbody>");

                return _ReimDetail.ToString();
            }
            catch (Exception ex)
            {
                return "";
            }
        }

        /// <summary>
        /// Builds the asset tab with one row per DataRow in dtArticle. Code, name, description and
        /// both dates are HTML-encoded, and the market value is shown as an amount.
        /// </summary>
        private string ArticleDetailsTabBuilder(DataTable dtArticle)
        {
            try
            {
                StringBuilder _ArticleDetailTab = new StringBuilder();

                _ArticleDetailTab.Append("<table class='table table-bordered'>");
                _ArticleDetailTab.Append("<thead>");
                _ArticleDetailTab.Append("<tr>");
                _ArticleDetailTab.Append("<th>");
                _ArticleDetailTab.Append("Asset Code");
                _ArticleDetailTab.Append("</th>");
                _ArticleDetailTab.Append("<th>");
                _ArticleDetailTab.Append("Asset Name");
                _ArticleDetailTab.Append("</th>");
                _ArticleDetailTab.Append("<th>");
                _ArticleDetailTab.Append("Asset Description");
                _ArticleDetailTab.Append("</th>");
                _ArticleDetailTab.Append("<th>");
                _ArticleDetailTab.Append("Issue Date");
                _ArticleDetailTab.Append("</th>");
                _ArticleDetailTab.Append("<th>");
                _ArticleDetailTab.Append("Due Date");
                _ArticleDetailTab.Append("</th>");
                _ArticleDetailTab.Append("<th class='col-md-2 text-right'>");
                _ArticleDetailTab.Append("Amount");
                _ArticleDetailTab.Append("</th>");
                _ArticleDetailTab.Append("</tr>");
                _ArticleDetailTab.Append("</thead>");
                _ArticleDetailTab.Append("<tbody>");
                // Each row must have the AssetCode, ArticleName, AssetDesc, IssueDate, DueDate and
                // AssetMktVal columns; a missing column throws and the tab becomes an empty
                // string.
                foreach (DataRow item in dtArticle.Rows)
                {
                    _ArticleDetailTab.Append("<tr>");
                    // ToString on a DBNull value gives an empty string, so a null asset field
                    // shows as an empty cell.
                    _ArticleDetailTab.Append("<td>" + ToHtmlCellText(item["AssetCode"].ToString()) + "</td>");
                    _ArticleDetailTab.Append("<td>" + ToHtmlCellText(item["ArticleName"].ToString()) + "</td>");
                    _ArticleDetailTab.Append("<td>" + ToHtmlCellText(item["AssetDesc"].ToString()) + "</td>");
                    // The date text goes through FormatDate with code 133 before it is encoded.
                    _ArticleDetailTab.Append("<td>" + ToHtmlCellText(CommonFunctions.FormatDate(item["IssueDate"].ToString(), 133)) + "</td>");
                    _ArticleDetailTab.Append("<td>" + ToHtmlCellText(CommonFunctions.FormatDate(item["DueDate"].ToString(), 133)) + "</td>");


                    _ArticleDetailTab.Append("<td class='col-md-2 text-right'>");
                    // Example: an AssetMktVal of 2500 prints as "2500.00", and a null value prints
                    // as "0.00".
                    _ArticleDetailTab.Append(string.Format("{0:0.00}", Conversion.Val(item["AssetMktVal"] + "")));
                    _ArticleDetailTab.Append("</td>");

                    _ArticleDetailTab.Append("</tr>");
                }
                _ArticleDetailTab.Append("</tbody>");


                return _ArticleDetailTab.ToString();
            }
            catch (Exception ex)
            {
                return "";
            }
        }
        /// <summary>
        /// Builds the leave-balance table from one row, adding a line for each leave type whose
        /// balance is not zero; if all are zero the table body is empty.
        /// </summary>
        private string BalanceLeaveDetailsTabBuilder(DataRow drLeave)
        {
            try
            {
                StringBuilder _BalanceLeaveDetailTab = new StringBuilder();

                _BalanceLeaveDetailTab.Append("<table class='table table-bordered'>");
                _BalanceLeaveDetailTab.Append("<tbody>");
                // Each balance is tested and printed through the same Val parse, so null or empty
                // values count as 0 and are hidden, while negative balances still show. Example:
                // "2.5" shows as "2.50".
                if (Conversion.Val(drLeave["bal_sk_leave"] + "") != 0)
                {
                    _BalanceLeaveDetailTab.Append("<tr>");
                    _BalanceLeaveDetailTab.Append("<td class='col-md-10'>Balance Sick Leave</td>");
                    _BalanceLeaveDetailTab.Append("<td class='col-md-2 text-right'>" + string.Format("{0:0.00}", Conversion.Val(drLeave["bal_sk_leave"] + "")) + "</td>");
                    _BalanceLeaveDetailTab.Append("</tr>");
                }
                if (Conversion.Val(drLeave["bal_priv_leave"] + "") != 0)
                {
                    _BalanceLeaveDetailTab.Append("<tr>");
                    _BalanceLeaveDetailTab.Append("<td class='col-md-10'>Balance Priv. Leave</td>");
                    _BalanceLeaveDetailTab.Append("<td class='col-md-2 text-right'>" + string.Format("{0:0.00}", Conversion.Val(drLeave["bal_priv_leave"] + "")) + "</td>");
                    _BalanceLeaveDetailTab.Append("</tr>");
                }

                if (Conversion.Val(drLeave["bal_cas_leave"] + "") != 0)
                {
                    _BalanceLeaveDetailTab.Append("<tr>");
                    _BalanceLeaveDetailTab.Append("<td class='col-md-10'>Balance Casual Leave</td>");
                    _BalanceLeaveDetailTab.Append("<td class='col-md-2 text-right'>" + string.Format("{0:0.00}", Conversion.Val(drLeave["bal_cas_leave"] + "")) + "</td>");
                    _BalanceLeaveDetailTab.Append("</tr>");
                }
                if (Conversion.Val(drLeave["bal_compen_leave"] + "") != 0)
                {
                    _BalanceLeaveDetailTab.Append("<tr>");
                    _BalanceLeaveDetailTab.Append("<td class='col-md-10'>Balance Compensatory Leave</td>");
                    _BalanceLeaveDetailTab.Append("<td class='col-md-2 text-right'>" + string.Format("{0:0.00}", Conversion.Val(drLeave["bal_compen_leave"] + "")) + "</td>");
                    _BalanceLeaveDetailTab.Append("</tr>");
                }
                // The column name uses a capital O, as do the L1 to L5 columns below, and the
                // lookup must match the DataRow's column names exactly.
                if (Conversion.Val(drLeave["bal_Oth_leave"] + "") != 0)
                {
                    _BalanceLeaveDetailTab.Append("<tr>");
                    _BalanceLeaveDetailTab.Append("<td class='col-md-10'>Balance Other Leave</td>");
                    _BalanceLeaveDetailTab.Append("<td class='col-md-2 text-right'>" + string.Format("{0:0.00}", Conversion.Val(drLeave["bal_Oth_leave"] + "")) + "</td>");
                    _BalanceLeaveDetailTab.Append("</tr>");
                }
                // The L1 to L5 rows use fixed labels with the same numbers as their columns; all
                // ten checks need their columns, or the whole tab becomes an empty string.
                if (Conversion.Val(drLeave["bal_L1_leave"] + "") != 0)
                {
                    _BalanceLeaveDetailTab.Append("<tr>");
                    _BalanceLeaveDetailTab.Append("<td class='col-md-10'>Balance L1 Leave</td>");
                    _BalanceLeaveDetailTab.Append("<td class='col-md-2 text-right'>" + string.Format("{0:0.00}", Conversion.Val(drLeave["bal_L1_leave"] + "")) + "</td>");
                    _BalanceLeaveDetailTab.Append("</tr>");
                }
                if (Conversion.Val(drLeave["bal_L2_leave"] + "") != 0)
                {
                    _BalanceLeaveDetailTab.Append("<tr>");
                    _BalanceLeaveDetailTab.Append("<td class='col-md-10'>Balance L2 Leave</td>");
                    _BalanceLeaveDetailTab.Append("<td class='col-md-2 text-right'>" + string.Format("{0:0.00}", Conversion.Val(drLeave["bal_L2_leave"] + "")) + "</td>");
                    _BalanceLeaveDetailTab.Append("</tr>");
                }
                if (Conversion.Val(drLeave["bal_L3_leave"] + "") != 0)
                {
                    _BalanceLeaveDetailTab.Append("<tr>");
                    _BalanceLeaveDetailTab.Append("<td class='col-md-10'>Balance L3 Leave</td>");
                    _BalanceLeaveDetailTab.Append("<td class='col-md-2 text-right'>" + string.Format("{0:0.00}", Conversion.Val(drLeave["bal_L3_leave"] + "")) + "</td>");
                    _BalanceLeaveDetailTab.Append("</tr>");
                }
                if (Conversion.Val(drLeave["bal_L4_leave"] + "") != 0)
                {
                    _BalanceLeaveDetailTab.Append("<tr>");
                    _BalanceLeaveDetailTab.Append("<td class='col-md-10'>Balance L4 Leave</td>");
                    _BalanceLeaveDetailTab.Append("<td class='col-md-2 text-right'>" + string.Format("{0:0.00}", Conversion.Val(drLeave["bal_L4_leave"] + "")) + "</td>");
                    _BalanceLeaveDetailTab.Append("</tr>");
                }
                if (Conversion.Val(drLeave["bal_L5_leave"] + "") != 0)
                {
                    _BalanceLeaveDetailTab.Append("<tr>");
                    _BalanceLeaveDetailTab.Append("<td class='col-md-10'>Balance L5 Leave</td>");
                    _BalanceLeaveDetailTab.Append("<td class='col-md-2 text-right'>" + string.Format("{0:0.00}", Conversion.Val(drLeave["bal_L5_leave"] + "")) + "</td>");
                    _BalanceLeaveDetailTab.Append("</tr>");
                }
                // The rows always appear in this fixed order, whatever order the columns have in
                // drLeave.
                _BalanceLeaveDetailTab.Append("</tbody>");
                return _BalanceLeaveDetailTab.ToString();
            }
            catch (Exception ex)
            {
                return "";
            }
        }


        /// <summary>
        /// Turns any value into HTML-encoded text: null becomes an empty string, and "R&amp;D
        /// &lt;x&gt;" becomes "R&amp;amp;D &amp;lt;x&amp;gt;", so cell text cannot add markup to
        /// the table.
        /// </summary>
        private static string ToHtmlCellText(object value)
        {
            return WebUtility.HtmlEncode(Convert.ToString(value));
        }

        /// <summary>
        /// Returns the distinct grade ids currently stored in empinfo for the given employees, or
        /// null when none are found or the query fails.
        /// </summary>
        private List<int> GetDistinctListOfCurrrentGrade(List<int> employeeList)
        {
            try
            {
                DataTable dtEmps = null;
                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();
                sb.Append(" SELECT DISTINCT gradeid gradeIds FROM empinfo WHERE emp_code IN ( ");
                // The helper's comma-separated output is placed in the SQL text itself rather than
                // bound as parameters, so the IN clause is only as valid as that string.
                sb.Append(CsharpHelper.ConvertToCommaSeperatedString(employeeList));
                sb.Append(" )");
                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();
                // No parameters are bound, and the first table of the returned DataSet holds the
                // result.
                dtEmps = objDB.ExecDataSet(mCmd1.CommandText, mCmd1.Parameters).Tables[0];
                if (dtEmps != null && dtEmps.Rows.Count > 0)
                {
                    // A null gradeid makes Convert.ToInt32 throw, so one such employee turns the
                    // whole result into a logged null.
                    return dtEmps.AsEnumerable().Select(x => Convert.ToInt32(x["gradeIds"])).ToList();
                }
                else
                {
                    // An empty result gives null rather than an empty list, so callers must check
                    // for null before using the list.
                    return null;
                }
            }
            catch (Exception ex)
            {
                Type objcaller = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot get distinct current list of grade", ex, objcaller, ExceptionType.FrameworkException);
                return null;
            }
        }
    }
}
