/*
 * Builds the data tables behind the tax reports: deposit, deduction, comparison, calculated income
 * and slab reports, plus the challan list used to filter the deposit report. The constructor
 * decrypts the caller's company code once and opens a Form16DB for it. The deposit, comparison,
 * income and challan methods read through that shared object, while the deduction and slab methods
 * create their column setup, report writer or slab data objects on each call. Several methods
 * reshape the returned rows by adding subtotal rows, dropping zero amounts, computing a variance
 * or rewriting slab bounds. Each public method logs any exception and returns null instead of
 * throwing.
 */
#region Override Default Directives

#pragma warning disable 0219, 0162, 1591

#endregion

#region Import Directives

using System;
using System.Data;
using System.Collections.Generic;
using SpinePayCommon.BO;
using SpinePayCommon.DAL;
using DaldeNix.DAL;
using DraroTro.BO;
using DraroTro.DAL;
using DraroTro.BO.Tax;
using DaldeNix.DAL.Tax;
using DaldeNix.DAL.ReportWriter;
using SpineEssData;
using SylaTec;
using SpineDBHelper;

using System.Linq;
#endregion

namespace DaldeNix.BLL.Tax
{   
    public class TaxReportManager
    {
        private const string MYNAMESPACE = "DaldeNix.BLL.Tax.TaxReport";        
        #region Variables Declarations
        /// <summary>
        /// Identity of the current user; it is the source of the encrypted company code and is
        /// passed to the report writer query.
        /// </summary>
        SpineUserIdentity objSpineUserIdentity = null;        
        Form16DB objForm16DB = null;
        TaxSlabDB objTaxSlabDB = null;
        ReportWriterDB objReportWriterDB = null;
        ColumnSetupDB objColumnSetupDB = null;
        /// <summary>
        /// Company code decrypted in the constructor and passed to every data access object this
        /// class creates.
        /// </summary>
        string mCompanyCode = string.Empty;
        #endregion
        #region Constructor
        public TaxReportManager(SpineUserIdentity objSpineUserIdentity) 
        {
            this.objSpineUserIdentity = objSpineUserIdentity;
            // Decrypts the identity's company code with the key from GlobalFunctions.getHashKey;
            // all later data access uses this decrypted value.
            mCompanyCode = GlobalFunctions.SpineDecrypt(GlobalFunctions.getHashKey(GlobalFunctions._DOTNETCOSNT), objSpineUserIdentity.CompanyCode);
            objForm16DB = new Form16DB(mCompanyCode, objSpineUserIdentity);            
        }
        #endregion

        #region Reports generation

        #region Tax deposit Report
        /// <summary>
        /// Get Tax Deposit Data and display tax deposit report
        /// </summary>
        /// <param name="objStandardFilters"></param>
        /// <param name="ChallanNo"></param>
        /// <param name="FromYear"></param>
        /// <param name="ToYear"></param>
        /// <returns></returns>
        public DataTable GetTaxDepositReport(StandardFilters objStandardFilters, string ChallanNo, string FromYear, string ToYear)
        {
            try
            {
                DataTable dtResult = new DataTable();
                DataRow newDR;
                string empcode = "";
                string empname = "";

                // Sets the flag on the caller's own filter object, so the caller sees it false
                // after the call.
                objStandardFilters.BasedOnMasterActual = false;
                DataTable dt = new DataTable();
                dt = objForm16DB.GetTaxDepositReport(objStandardFilters, ChallanNo, FromYear, ToYear);
                DataTable tempDt = null;
                newDR = null;
                dtResult.Columns.Add(new DataColumn("emp_t_code", Type.GetType("System.String")));
                dtResult.Columns.Add(new DataColumn("emp_name", Type.GetType("System.String")));


                // With no data, dt is returned as fetched, null or empty, without the subtotal
                // reshaping below.
                if (dt != null && dt.Rows.Count > 0)
                {
                    // Replaces each pan_no_new value in place with the output of
                    // GlobalFunctions.dCodePwd before the rows are copied into the result.
                    dt.AsEnumerable().ToList().ForEach(a => a["pan_no_new"] = GlobalFunctions.dCodePwd(Convert.ToString(a["pan_no_new"] + ""), 27));
                    // Distinct emp_code values in first-seen order; each one produces a block of
                    // its rows followed by a subtotal row.
                    List<int> empcol = dt.AsEnumerable().Select(x => Convert.ToInt32(x["emp_code"])).Distinct().ToList<int>();

                    for (int i = 0; i < empcol.Count; i++)
                    {
                        tempDt = new DataTable();
                        empcode = dt.AsEnumerable().Where(x => Convert.ToInt32(x["emp_code"]) == empcol[i]).Select(a => Convert.ToString(a["emp_t_code"])).FirstOrDefault();
                        empname = dt.AsEnumerable().Where(x => Convert.ToInt32(x["emp_code"]) == empcol[i]).Select(a => Convert.ToString(a["emp_name"])).FirstOrDefault();
                        // Filters the view on the employee's emp_t_code, doubling single quotes so
                        // a code such as A'B stays a valid filter literal; the block then holds
                        // every row sharing that emp_t_code.
                        dt.DefaultView.RowFilter = "emp_t_code ='" + Convert.ToString(empcode ?? "").Replace("'", "''") + "'";
                        tempDt = dt.DefaultView.ToTable();
                        newDR = tempDt.NewRow();
                        newDR["emp_t_code"] = tempDt.Rows[0]["emp_t_code"];
                        newDR["emp_name"] = tempDt.Rows[0]["emp_name"];
                        // Columns 5 to 8 hold the amounts summed into the subtotal; a DBNull in
                        // any of them makes Field<decimal> throw, which ends in the catch and a
                        // null result.
                        for (int n = 5; n < 9; n++)
                        {
                            //GetTotal
                            newDR[n] = tempDt.AsEnumerable().Sum(x => x.Field<decimal>(tempDt.Columns[n].ColumnName));
                        }
                        tempDt.Rows.Add(newDR);
                        newDR = dtResult.NewRow();
                        newDR["emp_t_code"] = Convert.ToString(empcode ?? "");
                        newDR["emp_name"] = Convert.ToString(empname ?? "");
                        // Merge brings in tempDt's columns as well as its rows, because dtResult
                        // starts with only the two employee columns. The subtotal row lands last,
                        // so the next line labels its column 3 as Total.
                        dtResult.Merge(tempDt);
                        dtResult.Rows[dtResult.Rows.Count - 1][3] = "Total";
                    }
                    // Grand total row: each of columns 5 to 8 sums only the rows whose ChallanNo
                    // is Total, i.e. the per-employee subtotals. For example, subtotals of 1500
                    // and 2000 in column 5 give 3500. The grand row is also marked Total, but its
                    // column n is still null while column n is summed, so it adds nothing.
                    newDR = dtResult.NewRow();
                    newDR[3] = "Total";
                    dtResult.Rows.Add(newDR);
                    //Get Change Column
                    for (int n = 5; n < 9; n++)
                    {
                        dtResult.Rows[dtResult.Rows.Count - 1][n] = dtResult.AsEnumerable().Where(t => t.Field<String>("ChallanNo") == "Total").Sum(x => x.Field<decimal?>(dtResult.Columns[n].ColumnName));
                        // Returns the merged table with subtotals in place of the raw query
                        // result.
                        dt = dtResult;
                    }
                }
                return dt;
            }
            catch (Exception exc)
            {
                Type objErr = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch Count of Tax Deposit Report .", exc, objErr, ExceptionHandler.ExceptionType.GenericException);
                return null;
            }
        }
        #endregion

        #region Tax Deduct Report (Form27D)
        /// <summary>
        /// Get Tax Deduction Details and display tax deduct report
        /// </summary>
        /// <param name="objStandardFilters"></param>
        /// <param name="fromMnthYear"></param>
        /// <param name="toMnthYear"></param>
        /// <returns></returns>
        public DataTable GetTaxDeductReport(StandardFilters objStandardFilters, int fromMnthYear, int toMnthYear)
        {
            try
            {
                Dictionary<string, string> ColumnsInUse = null;
                DataTable dt = new DataTable();
                DataTable dtResult = new DataTable();

                // Reads the TDS column setups and uses only the first one's column code; an empty
                // list makes First throw, which is logged and returns null.
                List<string> type = new List<string>();
                type.Add("TDS");
                objColumnSetupDB = new ColumnSetupDB(mCompanyCode);
                List<ColumnSetup> lstColumn = objColumnSetupDB.GetList(type, false);
                string ColumnSetupSubType = "";
                string Col_Code = lstColumn.First().col_code;
                ColumnsInUse = new Dictionary<string, string>();
                ColumnsInUse.Add("emp_t_code", "empinfo.M");
                ColumnsInUse.Add("emp_name", "empinfo.M");
                // The letter in the column code chooses the salary source: a for ALLOWSAL, d for
                // DEDSAL, v for VARSAL. A code containing more than one of these letters adds the
                // same key twice, which throws and returns null.
                if (Col_Code.Contains("a"))
                {
                    ColumnSetupSubType = "ALLOWSAL";
                    ColumnsInUse.Add(Col_Code, "ALLOWSAL.S");
                }
                if (Col_Code.Contains("d"))
                {
                    ColumnSetupSubType = "DEDSAL";
                    ColumnsInUse.Add(Col_Code, "DEDSAL.S");
                }
                if (Col_Code.Contains("v"))
                {
                    ColumnSetupSubType = "VARSAL";
                    ColumnsInUse.Add(Col_Code, "VARSAL.S");
                }
                ColumnsInUse.Add("Remarks", "empinfo.M");
                objReportWriterDB = new ReportWriterDB(mCompanyCode);
                // Asks the report writer for the chosen columns over the month range, using the
                // caller's filters and identity.
                dt = objReportWriterDB.GetReportWriter(ColumnsInUse, objStandardFilters, objSpineUserIdentity, null, null, fromMnthYear, toMnthYear);
                if (dt != null && dt.Rows.Count > 0)
                {
                    // Keeps only rows with a nonzero amount in the TDS column; when every amount
                    // is zero, Clone keeps the columns but no rows.
                    if (dt.AsEnumerable().Where(r => r.Field<decimal>(Col_Code) != 0).Count() > 0)
                        dt = dt.AsEnumerable().Where(r => r.Field<decimal>(Col_Code) != 0).CopyToDataTable();
                    else
                        dt = dt.Clone();
                }
                // An empty result, from no data or from all-zero amounts, returns the fresh
                // dtResult, which has no columns.
                if (dt != null && dt.Rows.Count > 0)
                {
                    DataRow newDR = dt.NewRow();

                    // Total row: column 0 gets the label, and only column 2, the single index the
                    // loop visits, gets a sum; the nullable sum skips nulls.
                    newDR[0] = "Total";
                    for (int n = 2; n < 3; n++)
                    {
                        newDR[n] = dt.AsEnumerable().Sum(x => x.Field<decimal?>(dt.Columns[n].ColumnName));
                    }
                    dt.Rows.Add(newDR);
                    dtResult = dt;
                }
                return dtResult;
            }
            catch (Exception exc)
            {
                Type objErr = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch Count of Tax Deduct Report .", exc, objErr, ExceptionHandler.ExceptionType.GenericException);
                return null;
            }
        }
        #endregion        

        #region Tax Comparison Report
        /// <summary>
        /// Get Payload printed and preapre tax comparison report for provided year.
        /// </summary>
        /// <param name="objStandardFilters"></param>
        /// <param name="FromYear"></param>
        /// <param name="ToYear"></param>
        /// <returns></returns>
        public DataTable GetTaxComparisonReport(StandardFilters objStandardFilters, string FromYear, string ToYear)
        {
            try
            {
                System.Data.DataTable dt = null;
                // Same flag change as the deposit report; the Form16DB result is then returned
                // unchanged.
                objStandardFilters.BasedOnMasterActual = false;
                dt = objForm16DB.GetTaxComparisonReport(objStandardFilters, FromYear, ToYear);
                return dt;
            }
            catch (Exception exc)
            {
                Type objErr = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch Tax Comparison Report .", exc, objErr, ExceptionHandler.ExceptionType.GenericException);
                return null;
            }
        }
        #endregion          

        #region Tax Calculation Report
        /// <summary>
        /// Get Taxable income details based on TAX_PAYMENT_DETAIL table and display tax calculated.
        /// </summary>
        /// <param name="objStandardFilters"></param>
        /// <param name="FromYear"></param>
        /// <param name="ToYear"></param>
        /// <param name="chkDateRange"></param>
        /// <param name="FromDate"></param>
        /// <param name="ToDate"></param>
        /// <returns></returns>
        public DataTable GetIncomeTaxReport(StandardFilters objStandardFilters, string FromYear, string ToYear, bool chkDateRange, DateTime FromDate, DateTime ToDate)
        {
            try
            {
                System.Data.DataTable dt = null;
                objStandardFilters.BasedOnMasterActual = false;
                dt = objForm16DB.GetIncomeTaxReport(objStandardFilters, FromYear, ToYear, chkDateRange, FromDate, ToDate);

                if (dt != null && dt.Rows.Count > 0)
                {
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        // Missing values count as 0, and Convert.ToInt32 rounds to the nearest
                        // whole number, with halves going to even. For gross_sal 500000.6 and
                        // TaxIncome 480000, variance is 500001 - 480000 = 20001.
                        int grossSalP27 = Convert.ToInt32(dt.Rows[i]["gross_sal"] is DBNull == false ? dt.Rows[i]["gross_sal"] : 0);
                        int grossSalCalc = Convert.ToInt32(dt.Rows[i]["TaxIncome"] is DBNull == false ? dt.Rows[i]["TaxIncome"] : 0);
                        // Writes into the existing variance column of each row, so the query
                        // result must include one.
                        dt.Rows[i]["variance"] = (grossSalP27 - grossSalCalc);
                    }
                }
                return dt;
            }
            catch (Exception exc)
            {
                Type objErr = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch Income Tax Report .", exc, objErr, ExceptionHandler.ExceptionType.GenericException);
                return null;
            }
        }
        #endregion      

        #region Tax Slab Report
        /// <summary>
        /// Get Tax Slab to preapre tax slab report
        /// </summary>
        /// <param name="FromYear"></param>
        /// <param name="ToYear"></param>
        /// <param name="Category"></param>
        /// <returns></returns>
        public System.Data.DataTable GetIncomeTaxSlabReport(string FromYear, string ToYear, string Category, byte Taxregime_2021 = 0)
        {
            try
            {
                System.Data.DataTable dt = null;
                objTaxSlabDB = new TaxSlabDB(mCompanyCode);
                dt = objTaxSlabDB.GetIncomeTaxSlabReport(FromYear, ToYear, Taxregime_2021);
                // Slab bounds are rewritten only from FromYear 2014 on; a FromYear that is not
                // numeric throws and the method returns null. Each branch below expects at least
                // two slab rows.
                if (dt != null && Convert.ToInt32(FromYear) >= 2014)
                {
                    // Categories 1 and 2 before 2023 get a first slab of 0 to 250000, with the
                    // next slab starting at 250001. Categories 1 and 2 from 2023 on match no
                    // branch and keep the stored bounds.
                    if ((Category == "1" || Category == "2") && Convert.ToInt32(FromYear) < 2023)
                    {
                        dt.Rows[0][0] = Convert.ToInt32(0);
                        dt.Rows[0][1] = Convert.ToInt32(250000);
                        dt.Rows[1][0] = Convert.ToInt32(250001);
                    }
                    else if (Category == "3" && Taxregime_2021 == 0)
                    {
                        // Category 3 under Taxregime_2021 0 gets a first slab of 0 to 300000, with
                        // the next slab from 300001. For example, Category 3 with FromYear 2020
                        // and regime 0 gets a first row of 0 to 300000.
                        dt.Rows[0][0] = Convert.ToInt32(0);
                        dt.Rows[0][1] = Convert.ToInt32(300000);
                        dt.Rows[1][0] = Convert.ToInt32(300001);
                    }
                    else if (Category == "4" && Taxregime_2021 == 0)
                    {
                        // Category 4 under regime 0 widens the first slab to 0 to 500000 and drops
                        // the second row, so the table has one row fewer.
                        dt.Rows[0][0] = Convert.ToInt32(0);
                        dt.Rows[0][1] = Convert.ToInt32(500000);
                        dt.Rows.Remove(dt.Rows[1]);
                    }
                }
                return dt;
            }
            catch (Exception exc)
            {
                Type objErr = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch Income Tax Slab Report .", exc, objErr, ExceptionHandler.ExceptionType.GenericException);
                return null;
            }
        }
        #endregion 

        #region Challan List for Tax Deposit report filter
        /// <summary>
        /// Get Challan List available in Form16B table to populate challan no dropdown.
        /// </summary>
        /// <returns></returns>
        public List<Form16B> GetChallanList()
        {
            try
            {
                // Passes the Form16DB challan list through unchanged.
                return objForm16DB.GetChallanList();
            }
            catch (Exception exc)
            {
                Type objErr = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch ChallanNo list.", exc, objErr, ExceptionHandler.ExceptionType.GenericException);
                return null;
            }
        }
        #endregion

        #endregion

        /// <summary>
        /// Module label exposed to callers.
        /// </summary>
        public static string MODULENAME = "Tax Report";
    }
}
