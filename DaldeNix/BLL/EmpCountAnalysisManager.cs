/*
 * Builds employee-count analysis reports as DataTables: one month grouped by an organisational
 * dimension, or a range of months. Each report method maps the BasedOn choice to an id column and
 * a name column, then fetches master rows and per-type counts through EmpCountAnalysisDB. It also
 * fetches promotion and transfer records through GradeDB and folds everything into either the
 * CreateTable layout or a flat detail table. Summary rows carry Opening, NewJoined, TransferIn,
 * Left, TransferOut, Closing, Processed, ProcessedForFNF and NotProcessed, followed by a Total
 * row. Every DB object is built with the company code the constructor decrypts, and each report
 * method logs any exception and returns null rather than throwing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using Microsoft.VisualBasic;
using DraroTro.BO;
using DraroTro.DAL;
using SpinePayCommon.BO;
using DaldeNix.DAL;
using DaldeNix.DAL.ReportWriter;
using SylaTec;
using SpinePayCommon.DAL;
using DaldeNix.BLL;

namespace DaldeNix.BLL
{
    /// <summary>
    /// Keeps the user identity and decrypted company code for the life of the instance; the DB
    /// fields below are reassigned on every report call, so two reports running at the same time on
    /// one instance would share them.
    /// </summary>
    public class EmpCountAnalysisManager
    {
        #region Declaration

        /// <summary>
        /// Type name passed to Type.GetType in each catch block to obtain the Type handed to the
        /// exception logger.
        /// </summary>
        private const string MYNAMESPACE = "DaldeNix.BLL.EmpCountAnalysis";
        public static string MODULENAME = "Employee Count Analysis";

        /// <summary>
        /// Identity of the calling user; its encrypted CompanyCode is decrypted in the constructor,
        /// and the identity itself is passed on to EmpCountAnalysisDB and GradeDB.
        /// </summary>
        private SpineUserIdentity objSpineUserIdentity = null;
        /// <summary>
        /// Created anew at the start of each report method from mCompanyCode and the identity.
        /// </summary>
        private EmpCountAnalysisDB objEmpCountAnalysisDB = null;
        private ReportWriterDB objReportWriterDB = null;
        private EmployeeDB objEmployeeDB = null;
        private GradeDB objGradeDB = null;
        /// <summary>
        /// Plain company code; every DB object in this class is constructed with it, so it must be
        /// set by the constructor before any report runs.
        /// </summary>
        private string mCompanyCode = string.Empty;

        #endregion

        #region Constructor
        public EmpCountAnalysisManager(SpineUserIdentity objSpineUserIdentity)
        {
            this.objSpineUserIdentity = objSpineUserIdentity;
            // Decrypts the identity's CompanyCode with the key getHashKey derives from the shared
            // constant; the constructor has no catch, so a failure here propagates to the caller.
            mCompanyCode = GlobalFunctions.SpineDecrypt(GlobalFunctions.getHashKey(GlobalFunctions._DOTNETCOSNT), objSpineUserIdentity.CompanyCode);
            objReportWriterDB = new ReportWriterDB(mCompanyCode);
        }
        #endregion


        #region Employee CountAnalaysis Report Methods

        /// <summary>
        /// Builds the single-month report for the dimension named by BasedOn. ReportType 1 gives
        /// one summary row per dimension value plus a Total row. Any other value gives a detail
        /// list with one row per employee event, plus Transfer In and Transfer Out rows. mnth_yr is
        /// the month key that CommonFunctions turns into the month's first and last dates. Returns
        /// null when the master or count data is null, or when anything throws.
        /// </summary>
        public DataTable EmpCountAnalysisReport(StandardFilters objStandardFilters, int mnth_yr, string BasedOn, int ReportType, ref string errMsg)
        {
            try
            {
               

                DataTable dtFinalData = null;
                DataTable dtData = null;
                DataTable dtMasterData = null;

                string column = string.Empty;
                string column1 = string.Empty;
                string firstColumn = string.Empty;
                string field1 = string.Empty;
                string field2 = string.Empty;

                #region Initialization

                // Maps BasedOn to the qualified id column (column) and the qualified name column
                // (column1) used by the queries. Matching is exact and case-sensitive, so "branch"
                // matches nothing. An unmatched value leaves column empty; IndexOf then returns
                // -1, Remove throws, and the catch returns null.
                switch (BasedOn)
                {
                    case "Company":
                        column = "empinfo.compid";
                        column1 = "user_info.com_name";
                        break;
                    case "Branch":
                        column = "empinfo.branchid";
                        column1 = "empbranch.branch";
                        break;
                    case "Department":
                        column = "empinfo.deptid";
                        column1 = "empdept.dept";
                        break;
                    case "Division":
                        column = "empinfo.DivisionId";
                        column1 = "DivisionMaster.DivisionName";
                        break;
                    case "Grade":
                        column = "empinfo.gradeid";
                        column1 = "empgrade.grade";
                        break;
                    case "Project":
                        column = "empinfo.GroupId";
                        column1 = "empgroup.GroupName";
                        break;
                    case "Unit":
                        column = "empinfo.unitid";
                        column1 = "empunit.UnitName";
                        break;
                    case "Category":
                        column = "empinfo.CategoryId";
                        column1 = "empcategory.CategoryName";
                        break;
                    case "Designation":
                        column = "empinfo.DesigId";
                        column1 = "DesigMaster.DesigName";
                        break;
                }

                #endregion

                // Strips the table alias to get the bare id field used to read result rows. For
                // "empinfo.branchid", IndexOf gives 7, Remove(0, 7) leaves ".branchid", and
                // Replace yields "branchid".
                field1 = column.Remove(0, column.IndexOf(".")).Replace(".", "");
              
                // Takes the alias part of the name column, e.g. "empbranch" from
                // "empbranch.branch", which GetMasterData receives along with the qualified
                // columns.
                firstColumn = column1.Substring(0, column1.IndexOf("."));

                // A fresh DB object per call, bound to this company and user.
                objEmpCountAnalysisDB = new EmpCountAnalysisDB(mCompanyCode, objSpineUserIdentity);

                // ReportType 1 reads master rows keyed by the dimension id. Any other value reads
                // the per-employee master rows that the detail branch later looks up by emp_code.
                if (ReportType == 1)
                {
                    dtMasterData = objEmpCountAnalysisDB.GetMasterData(objStandardFilters, column, column1, field1, firstColumn);
                }
                else
                {
                    dtMasterData = objEmpCountAnalysisDB.GetDetailedMasterData(objStandardFilters);
                }

                // Month bounds derived from mnth_yr; both the count query and the
                // promotion/transfer query use them, so the two cover the same period.
                DateTime mCurmonthStDt = CommonFunctions.GetStartDateOfMonth(mnth_yr);
                DateTime mCurmonthEndDt = CommonFunctions.GetLastDateOfMonth(mnth_yr);

                // Company grouping keeps empinfo.compid. Every other dimension is re-aliased to
                // the attendance table, so "empinfo.deptid" becomes "atten.deptid"; both forms are
                // passed to ReportData.
                string attenColumn = Convert.ToString((column == "empinfo.compid" ? column : column.Replace("empinfo","atten")));
                field1 = column.Remove(0, column.IndexOf(".")).Replace(".", "");
                // Bare name field, e.g. "dept" from "empdept.dept"; it names the master-data
                // column holding the dimension's display name.
                field2 = column1.Remove(0, column1.IndexOf(".")).Replace(".", "");
                

                // Count rows carry the dimension id under field1 and a type code in mType. In
                // summary mode they also carry a count in mcount, and in detail mode an emp_code.
                // Codes that differ only by a trailing 1 or 2 are folded into one bucket below.
                dtData = objEmpCountAnalysisDB.ReportData(objStandardFilters, attenColumn, column, mCurmonthStDt, mCurmonthEndDt, mnth_yr,ReportType);

                #region Promotion Transfer Data
                // Promotions and transfers for the same month, restricted to the dimension's name
                // field; each entry's Old and New values are matched against the display name
                // further down.
                objGradeDB = new GradeDB(mCompanyCode, objSpineUserIdentity);
                List<string> lstField = new List<string>();
                lstField.Add(field2);
                // The returned list may be null, and every use below checks for that before
                // reading it.
                List<PromotionAndTransfer> lstPromotionTransfer = objGradeDB.GetPromotionTransferReportData(objStandardFilters, mCurmonthStDt, mCurmonthEndDt,lstField, 0, 0, false);
                #endregion


                // Both tables are required; if either query returns null, the method returns null
                // without building a table.
                if (dtMasterData != null && dtData != null)
                {
                    List<int> lstBasedOn = new List<int>();
                    dtFinalData = new DataTable();

                    if (ReportType == 1)
                    {

                        // Summary table whose first column is named after BasedOn, e.g. "Branch",
                        // followed by the Int32 count columns.
                        dtFinalData = CreateTable(BasedOn);

                        #region Select Distinct Count

                        // One entry per distinct dimension id, in master order. Output row i
                        // corresponds to lstBasedOn[i], which holds because exactly one row is
                        // added per iteration and the Total row comes only after the loop.
                        lstBasedOn = dtMasterData.AsEnumerable().Select(x => Convert.ToInt32(x[field1])).Distinct().ToList();
                        #endregion


                        #region Based On wise processing

                        for (int i = 0; i < lstBasedOn.Count; i++)
                        {

                            // Adds a row with an empty string in its first column; every count
                            // cell starts as DBNull and stays blank unless a matching count row
                            // sets it.
                            dtFinalData.Rows.Add("");

                            // Display name from the first master row with this id. It can be empty
                            // when the name column is null, because Convert.ToString of DBNull
                            // returns an empty string.
                            string baseName = dtMasterData.AsEnumerable().Where(x => Convert.ToInt32(x[field1]) == lstBasedOn[i])
                                                                          .Select(a => Convert.ToString(a[field2])).FirstOrDefault();
                            dtFinalData.Rows[i][BasedOn] = baseName;

                            // Running totals for this dimension value, reset for each id.
                            double mOpning = 0;
                            double mLeft = 0;
                            double mProcessed = 0;
                            double mClosing = 0;
                            double mNewJoined = 0;
                            double mProcessedForFNF = 0;
                            double mNotProcessed = 0;
                            int transferInCount = 0;
                            int transferOutCount = 0;

                            foreach (DataRow dr in dtData.Rows)
                            {
                                string code = Convert.ToString(dr[field1]);

                                // Conversion.Val parses the leading number of the text, so a null
                                // id reads as 0 and " 12" reads as 12. The whole count table is
                                // scanned once per dimension value, and only rows for the current
                                // id are folded in.
                                if (Convert.ToInt32(lstBasedOn[i]) == Conversion.Val(code))
                                {
                                    // Each cell is rewritten with the running total, so with OP1 =
                                    // 40 and OP2 = 10 the Opening cell ends as 50. A row with any
                                    // other mType changes no count but still reaches the transfer
                                    // and closing steps.
                                    if (Convert.ToString(dr["mType"]) == "OP1" || Convert.ToString(dr["mType"]) == "OP2")
                                    {
                                        mOpning = mOpning + Convert.ToDouble(dr["mcount"]);
                                        dtFinalData.Rows[i]["Opening"] = mOpning;
                                    }
                                    else if (Convert.ToString(dr["mType"]) == "NJ1" || Convert.ToString(dr["mType"]) == "NJ2")
                                    {
                                        mNewJoined = mNewJoined + Convert.ToDouble(dr["mcount"]);
                                        dtFinalData.Rows[i]["NewJoined"] = mNewJoined;
                                    }
                                    else if (Convert.ToString(dr["mType"]) == "L1" || Convert.ToString(dr["mType"]) == "L2")
                                    {
                                        mLeft = mLeft + Convert.ToDouble(dr["mcount"]);
                                        dtFinalData.Rows[i]["Left"] = mLeft;
                                    }
                                    else if (Convert.ToString(dr["mType"]) == "PR1" || Convert.ToString(dr["mType"]) == "PR2")
                                    {
                                        mProcessed = mProcessed + Convert.ToDouble(dr["mcount"]);
                                        dtFinalData.Rows[i]["Processed"] = mProcessed;
                                    }
                                    else if (Convert.ToString(dr["mType"])=="FNF")
                                    {
                                        mProcessedForFNF = mProcessedForFNF + Convert.ToDouble(dr["mcount"]);
                                        dtFinalData.Rows[i]["ProcessedForFNF"] = mProcessedForFNF;
                                    }
                                    else if (Convert.ToString(dr["mType"]) == "NP1")
                                    {
                                        mNotProcessed = mNotProcessed + Convert.ToDouble(dr["mcount"]);
                                        dtFinalData.Rows[i]["NotProcessed"] = mNotProcessed;
                                    }

                                    // Transfers are counted across the whole month list, not per
                                    // count row, so the same numbers are recomputed for each
                                    // matching row. Matching uses Contains, so "Sales" also counts
                                    // entries for "Pre-Sales", and an empty name matches every
                                    // entry.
                                    if (lstPromotionTransfer != null)
                                    {
                                        transferInCount = Convert.ToInt32(lstPromotionTransfer.Where(x => x.New.Contains(baseName)).Count());
                                        transferOutCount = Convert.ToInt32(lstPromotionTransfer.Where(t => t.Old.Contains(baseName)).Count());

                                        // A zero count leaves the cell DBNull, so the Total step
                                        // treats it as absent rather than as 0.
                                        if (transferInCount > 0)
                                        {
                                            dtFinalData.Rows[i]["TransferIn"] = transferInCount;
                                        }

                                        if (transferOutCount > 0)
                                        {
                                            dtFinalData.Rows[i]["TransferOut"] = transferOutCount;
                                        }
                                    }

                                    // Recomputed after every matching row from the running values,
                                    // so the last write holds the final figure: Opening 50 +
                                    // NewJoined 5 + TransferIn 2 − TransferOut 1 − Left 3 = 53.
                                    // Processed, FNF and NotProcessed counts appear in the row but
                                    // do not enter this balance.
                                    mClosing = mOpning + mNewJoined + transferInCount - transferOutCount - mLeft;
                                    dtFinalData.Rows[i]["Closing"] = mClosing;
                                }


                            }
                        }

                        #endregion

                        #region Row Total Calculate

                        // Appends a Total row labelled in the first column and fills each count
                        // column with its column sum.
                        if (dtFinalData != null && dtFinalData.Rows.Count > 0)
                        {
                            DataRow dr = null;

                            dr = dtFinalData.NewRow();
                            dr[0] = "Total";
                            dtFinalData.Rows.Add(dr);

                            // Starts at 1 to skip the label column.
                            for (int j = 1; j < dtFinalData.Columns.Count; j++)
                            {

                                // Field<int?> reads DBNull as null and Sum skips nulls, so blank
                                // cells and the new Total row's own empty cells add nothing. A
                                // column summing to 0 stays blank because only positive totals are
                                // written.
                                int mTempColNo = Convert.ToInt32(dtFinalData.AsEnumerable().Sum(x => x.Field<int?>(dtFinalData.Columns[j].ColumnName)));

                                if (mTempColNo > 0)
                                {
                                    dtFinalData.Rows[dtFinalData.Rows.Count - 1][j] = mTempColNo;
                                }


                            }

                        }

                        #endregion
                    }
                    else
                    {
                        // Detail table with untyped columns; do_join and do_resign are filled only
                        // on New Joined and Left rows respectively.
                        dtFinalData = new DataTable();
                        dtFinalData.Columns.Add("BasedOn");
                        dtFinalData.Columns.Add("Type");
                        dtFinalData.Columns.Add("EmployeeCode");
                        dtFinalData.Columns.Add("EmployeeName");
                        dtFinalData.Columns.Add("Grade");
                        dtFinalData.Columns.Add("Branch");
                        dtFinalData.Columns.Add("Department");
                        dtFinalData.Columns.Add("do_join");
                        dtFinalData.Columns.Add("do_resign");

                        #region Detailed Data Query Result Sorting Based On Type And Based On Column

                        // The second OrderBy replaces the first as the primary key. LINQ ordering
                        // is stable, so rows end up sorted by the field1 text with mType order
                        // kept inside each group, and id "10" sorts before "9". CopyToDataTable
                        // throws on an empty sequence, hence the row-count check.
                        dtData = dtData.Rows.Count > 0 ? dtData.AsEnumerable().OrderBy(x => x["mType"]).OrderBy(a => Convert.ToString(a[field1])).CopyToDataTable() : dtData;

                        #endregion

                        // Colcounter is the index of the next output row. It differs from j
                        // because skipped rows add nothing and transfer rows add extra lines.
                        int transferInCount = 0;
                        int transferOutCount = 0;
                        int Colcounter = 0;

                        for (int j = 0; j < dtData.Rows.Count; j++)
                        {
                            #region Read Base On And Employee Data

                            // Employee details are looked up by emp_code in the master data with
                            // one scan per field, eight scans per count row. An employee missing
                            // from the master data leaves every value null.
                            string based_name = dtMasterData.AsEnumerable().Where(x => Convert.ToInt32(x["emp_code"]) == Convert.ToInt32(dtData.Rows[j]["emp_code"]))
                                                                     .Select(a => Convert.ToString(a[field2])).FirstOrDefault();

                            string emp_t_code = dtMasterData.AsEnumerable().Where(x => Convert.ToInt32(x["emp_code"]) == Convert.ToInt32(dtData.Rows[j]["emp_code"]))
                                                                     .Select(a => Convert.ToString(a["emp_t_code"])).FirstOrDefault();

                            string emp_name = dtMasterData.AsEnumerable().Where(x => Convert.ToInt32(x["emp_code"]) == Convert.ToInt32(dtData.Rows[j]["emp_code"]))
                                                                     .Select(a => Convert.ToString(a["emp_name"])).FirstOrDefault();

                            string grade = dtMasterData.AsEnumerable().Where(x => Convert.ToInt32(x["emp_code"]) == Convert.ToInt32(dtData.Rows[j]["emp_code"]))
                                                                     .Select(a => Convert.ToString(a["grade"])).FirstOrDefault();

                            string branch = dtMasterData.AsEnumerable().Where(x => Convert.ToInt32(x["emp_code"]) == Convert.ToInt32(dtData.Rows[j]["emp_code"]))
                                                                     .Select(a => Convert.ToString(a["branch"])).FirstOrDefault();

                            string dept = dtMasterData.AsEnumerable().Where(x => Convert.ToInt32(x["emp_code"]) == Convert.ToInt32(dtData.Rows[j]["emp_code"]))
                                                                     .Select(a => Convert.ToString(a["dept"])).FirstOrDefault();

                            string do_join = dtMasterData.AsEnumerable().Where(x => Convert.ToInt32(x["emp_code"]) == Convert.ToInt32(dtData.Rows[j]["emp_code"]))
                                                                     .Select(a => Convert.ToString(a["do_join"]).ToString()).FirstOrDefault();

                            string do_resign = dtMasterData.AsEnumerable().Where(x => Convert.ToInt32(x["emp_code"]) == Convert.ToInt32(dtData.Rows[j]["emp_code"]))
                                                                     .Select(a => Convert.ToString(a["do_resign"]).ToString()).FirstOrDefault();

                            #endregion 

                            // Rows whose employee has no master record, or has an empty dimension
                            // name, are dropped and do not advance Colcounter.
                            if (!string.IsNullOrEmpty(based_name))
                            {
                                dtFinalData.Rows.Add("");

                                dtFinalData.Rows[Colcounter]["BasedOn"] = based_name;
                                // Maps the paired type codes to labels; an unrecognised code
                                // leaves Type blank, but the employee row is still written.
                                if (Convert.ToString(dtData.Rows[j]["mType"]) == "NJ1" || Convert.ToString(dtData.Rows[j]["mType"]) == "NJ2")
                                {
                                    dtFinalData.Rows[Colcounter]["Type"] = "New Joined";
                                    // The date is passed as text to CommonFunctions.FormatDate
                                    // with 133 as its second argument; only New Joined rows get a
                                    // join date.
                                    dtFinalData.Rows[Colcounter]["do_join"] = CommonFunctions.FormatDate(do_join, 133);
                                }
                                else if (Convert.ToString(dtData.Rows[j]["mType"]) == "L1" || Convert.ToString(dtData.Rows[j]["mType"]) == "L2")
                                {
                                    dtFinalData.Rows[Colcounter]["Type"] = "Left";
                                    dtFinalData.Rows[Colcounter]["do_resign"] = CommonFunctions.FormatDate(do_resign, 133);

                                }
                                else if (Convert.ToString(dtData.Rows[j]["mType"]) == "PR1" || Convert.ToString(dtData.Rows[j]["mType"]) == "PR2")
                                {
                                    dtFinalData.Rows[Colcounter]["Type"] = "Processed";
                                }
                                else if (Convert.ToString(dtData.Rows[j]["mType"]) == "NP1")
                                {
                                    dtFinalData.Rows[Colcounter]["Type"] = "Not Processed";
                                }

                                else if (Convert.ToString(dtData.Rows[j]["mType"]) == "FNF")
                                {
                                    dtFinalData.Rows[Colcounter]["Type"] = "Processed For FNF";
                                }
                                dtFinalData.Rows[Colcounter]["EmployeeCode"] = emp_t_code;
                                dtFinalData.Rows[Colcounter]["EmployeeName"] = emp_name;
                                dtFinalData.Rows[Colcounter]["Grade"] = grade;
                                dtFinalData.Rows[Colcounter]["Branch"] = branch;
                                dtFinalData.Rows[Colcounter]["Department"] = dept;
                                #region Promotion/ Transfer Count
                                // based_name is already known to be non-empty here, so this test
                                // effectively guards only against a null transfer list.
                                if (lstPromotionTransfer != null && based_name!=string.Empty)
                                {
                                    // Transfer In needs both a New value containing based_name and
                                    // this row's emp_code, so it applies to this employee alone.
                                    // Transfer Out counts any entry whose Old value contains
                                    // based_name, whichever employee it belongs to.
                                    transferInCount = Convert.ToInt32(lstPromotionTransfer.Where(x => x.New.Contains(based_name) && x.emp_code == Convert.ToInt32(dtData.Rows[j]["emp_code"])).Count());
                                    transferOutCount = Convert.ToInt32(lstPromotionTransfer.Where(t => t.Old.Contains(based_name)).Count());

                                    // At most one Transfer In row is added per count row, whatever
                                    // the count, reusing this employee's details. It goes at
                                    // Colcounter + 1 because the employee's own row sits at
                                    // Colcounter.
                                    if (transferInCount > 0)
                                    {
                                        dtFinalData.Rows.Add("");

                                        dtFinalData.Rows[Colcounter + 1]["BasedOn"] = based_name;
                                        dtFinalData.Rows[Colcounter + 1]["Type"] = "Transfer In";
                                        dtFinalData.Rows[Colcounter + 1]["EmployeeCode"] = emp_t_code;
                                        dtFinalData.Rows[Colcounter + 1]["EmployeeName"] = emp_name;
                                        dtFinalData.Rows[Colcounter + 1]["Grade"] = grade;
                                        dtFinalData.Rows[Colcounter + 1]["Branch"] = branch;
                                        dtFinalData.Rows[Colcounter + 1]["Department"] = dept;

                                        Colcounter = Colcounter + 1;
                                    }

                                    // Rows are emitted only for entries whose Old equals
                                    // based_name exactly, which can be fewer than the Contains
                                    // count; a positive count with no exact match adds nothing.
                                    if (transferOutCount > 0)
                                    {
                                        // ToList copies the matches, so removing entries from
                                        // lstPromotionTransfer inside the loop does not disturb
                                        // this enumeration.
                                        List<PromotionAndTransfer> lstTransOut = lstPromotionTransfer.Where(x => x.Old == based_name).ToList();
                                        objEmployeeDB = new EmployeeDB(mCompanyCode);
                                        foreach (var item in lstTransOut)
                                        {
                                           // Branch and department for the outgoing employee come
                                           // from the employee record; code and name come from the
                                           // transfer entry.
                                           Employee emp = objEmployeeDB.GetItem(item.emp_code);

                                            // Each outgoing transfer gets its own row after the
                                            // rows already written.
                                            dtFinalData.Rows.Add("");

                                            dtFinalData.Rows[Colcounter + 1]["BasedOn"] = based_name;
                                            dtFinalData.Rows[Colcounter + 1]["Type"] = "Transfer Out";
                                            dtFinalData.Rows[Colcounter + 1]["EmployeeCode"] =Convert. ToString(item.EmployeeCode);
                                            dtFinalData.Rows[Colcounter + 1]["EmployeeName"] = Convert.ToString(item.EmployeeName);
                                            // The Grade column of a Transfer Out row holds the
                                            // dimension name, not the employee's grade.
                                            dtFinalData.Rows[Colcounter + 1]["Grade"] = based_name;
                                            dtFinalData.Rows[Colcounter + 1]["Branch"] = emp.br_code;
                                            dtFinalData.Rows[Colcounter + 1]["Department"] = emp.dept;

                                            // Removing the entry stops later count rows with the
                                            // same based_name from emitting it again, so each
                                            // outgoing transfer appears once.
                                            lstPromotionTransfer.Remove(item);
                                            Colcounter = Colcounter + 1;
                                        }
                                    }
                                }
                                #endregion
                                // Steps past the employee's own row; any transfer rows have
                                // already advanced the counter themselves.
                                Colcounter = Colcounter + 1;
                            }
                        }
                    }
                }



                return dtFinalData;

            }
            catch (Exception e)
            {
                // Logs under the module type and returns null, so callers see a failure only as a
                // null table.
                Type t = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch Employee Count Analysis Report Data .", e, t, ExceptionHandler.ExceptionType.ExecutingModule);
                return null;
            }
        }

        /// <summary>
        /// Single-month report that reads counts through ReportData_New. In summary mode
        /// NotProcessed is derived from the other counts rather than read from NP1 rows. In detail
        /// mode the employee fields come straight from the count rows, so no master lookup is done.
        /// It shares the BasedOn mapping, Total row and null-on-failure behaviour of
        /// EmpCountAnalysisReport.
        /// </summary>
        public DataTable EmpCountAnalysisReport_New(StandardFilters objStandardFilters, int mnth_yr, string BasedOn, int ReportType, ref string errMsg)
        {
            try
            {


                DataTable dtFinalData = null;
                DataTable dtData = null;
                DataTable dtMasterData = null;

                string column = string.Empty;
                string column1 = string.Empty;
                string firstColumn = string.Empty;
                string field1 = string.Empty;
                string field2 = string.Empty;

                #region Initialization

                // Same BasedOn mapping as the first report; an unmatched value again leaves column
                // empty and ends in the catch with null.
                switch (BasedOn)
                {
                    case "Company":
                        column = "empinfo.compid";
                        column1 = "user_info.com_name";
                        break;
                    case "Branch":
                        column = "empinfo.branchid";
                        column1 = "empbranch.branch";
                        break;
                    case "Department":
                        column = "empinfo.deptid";
                        column1 = "empdept.dept";
                        break;
                    case "Division":
                        column = "empinfo.DivisionId";
                        column1 = "DivisionMaster.DivisionName";
                        break;
                    case "Grade":
                        column = "empinfo.gradeid";
                        column1 = "empgrade.grade";
                        break;
                    case "Project":
                        column = "empinfo.GroupId";
                        column1 = "empgroup.GroupName";
                        break;
                    case "Unit":
                        column = "empinfo.unitid";
                        column1 = "empunit.UnitName";
                        break;
                    case "Category":
                        column = "empinfo.CategoryId";
                        column1 = "empcategory.CategoryName";
                        break;
                    case "Designation":
                        column = "empinfo.DesigId";
                        column1 = "DesigMaster.DesigName";
                        break;
                }

                #endregion

                field1 = column.Remove(0, column.IndexOf(".")).Replace(".", "");

                firstColumn = column1.Substring(0, column1.IndexOf("."));

                objEmpCountAnalysisDB = new EmpCountAnalysisDB(mCompanyCode, objSpineUserIdentity);

                // Master data is loaded only for the summary; in detail mode dtMasterData stays
                // null and is never read.
                if (ReportType == 1)
                {
                    dtMasterData = objEmpCountAnalysisDB.GetMasterData(objStandardFilters, column, column1, field1, firstColumn);
                }

                DateTime mCurmonthStDt = CommonFunctions.GetStartDateOfMonth(mnth_yr);
                DateTime mCurmonthEndDt = CommonFunctions.GetLastDateOfMonth(mnth_yr);

                string attenColumn = Convert.ToString((column == "empinfo.compid" ? column : column.Replace("empinfo", "atten")));
                field1 = column.Remove(0, column.IndexOf(".")).Replace(".", "");
                field2 = column1.Remove(0, column1.IndexOf(".")).Replace(".", "");


                // In detail mode the rows must carry the name field (field2) along with
                // emp_t_code, emp_name, grade, branch, dept, do_join and emp_code, because all of
                // them are read directly below.
                dtData = objEmpCountAnalysisDB.ReportData_New(objStandardFilters, attenColumn, column, mCurmonthStDt, mCurmonthEndDt, mnth_yr, ReportType);

                #region Promotion Transfer Data
                objGradeDB = new GradeDB(mCompanyCode, objSpineUserIdentity);
                List<string> lstField = new List<string>();
                lstField.Add(field2);
                // This list is changed below: the detail branch removes entries as it emits their
                // rows.
                List<PromotionAndTransfer> lstPromotionTransfer = objGradeDB.GetPromotionTransferReportData(objStandardFilters, mCurmonthStDt, mCurmonthEndDt, lstField, 0, 0, false);
                #endregion


                // Only the count table is checked. If GetMasterData returned null in summary mode,
                // the AsEnumerable call below throws and the catch returns null.
                if (dtData != null)
                {

                    List<int> lstBasedOn = new List<int>();
                    dtFinalData = new DataTable();

                    if (ReportType == 1)
                    {

                        dtFinalData = CreateTable(BasedOn);

                        #region Select Distinct Count

                        // Output row i again pairs with lstBasedOn[i].
                        lstBasedOn = dtMasterData.AsEnumerable().Select(x => Convert.ToInt32(x[field1])).Distinct().ToList();
                        #endregion


                        #region Based On wise processing

                        for (int i = 0; i < lstBasedOn.Count; i++)
                        {

                            dtFinalData.Rows.Add("");

                            string baseName = dtMasterData.AsEnumerable().Where(x => Convert.ToInt32(x[field1]) == lstBasedOn[i])
                                                                          .Select(a => Convert.ToString(a[field2])).FirstOrDefault();
                            dtFinalData.Rows[i][BasedOn] = baseName;

                            double mOpning = 0;
                            double mLeft = 0;
                            double mProcessed = 0;
                            double mClosing = 0;
                            double mNewJoined = 0;
                            double mProcessedForFNF = 0;
                            double mNotProcessed = 0;
                            int transferInCount = 0;
                            int transferOutCount = 0;

                            foreach (DataRow dr in dtData.Rows)
                            {
                                string code = Convert.ToString(dr[field1]);

                                if (Convert.ToInt32(lstBasedOn[i]) == Conversion.Val(code))
                                {
                                    // An NP1 row matches none of these branches, because
                                    // NotProcessed is computed from the other totals below.
                                    if (Convert.ToString(dr["mType"]) == "OP1" || Convert.ToString(dr["mType"]) == "OP2")
                                    {
                                        mOpning = mOpning + Convert.ToDouble(dr["mcount"]);
                                        dtFinalData.Rows[i]["Opening"] = mOpning;
                                    }
                                    else if (Convert.ToString(dr["mType"]) == "NJ1" || Convert.ToString(dr["mType"]) == "NJ2")
                                    {
                                        mNewJoined = mNewJoined + Convert.ToDouble(dr["mcount"]);
                                        dtFinalData.Rows[i]["NewJoined"] = mNewJoined;
                                    }
                                    else if (Convert.ToString(dr["mType"]) == "L1" || Convert.ToString(dr["mType"]) == "L2")
                                    {
                                        mLeft = mLeft + Convert.ToDouble(dr["mcount"]);
                                        dtFinalData.Rows[i]["Left"] = mLeft;
                                    }
                                    else if (Convert.ToString(dr["mType"]) == "PR1" || Convert.ToString(dr["mType"]) == "PR2")
                                    {
                                        mProcessed = mProcessed + Convert.ToDouble(dr["mcount"]);
                                        dtFinalData.Rows[i]["Processed"] = mProcessed;
                                    }
                                    else if (Convert.ToString(dr["mType"]) == "FNF")
                                    {
                                        mProcessedForFNF = mProcessedForFNF + Convert.ToDouble(dr["mcount"]);
                                        dtFinalData.Rows[i]["ProcessedForFNF"] = mProcessedForFNF;
                                    }

                                    if (lstPromotionTransfer != null)
                                    {
                                        // Same substring matching on the display name as the first
                                        // report, recomputed for every matching count row.
                                        transferInCount = Convert.ToInt32(lstPromotionTransfer.Where(x => x.New.Contains(baseName)).Count());
                                        transferOutCount = Convert.ToInt32(lstPromotionTransfer.Where(t => t.Old.Contains(baseName)).Count());

                                        if (transferInCount > 0)
                                        {
                                            dtFinalData.Rows[i]["TransferIn"] = transferInCount;
                                        }

                                        if (transferOutCount > 0)
                                        {
                                            dtFinalData.Rows[i]["TransferOut"] = transferOutCount;
                                        }
                                    }

                                    // Both derived values use the running totals, and the final
                                    // write wins. With Opening 50, NewJoined 5, TransferIn 2,
                                    // TransferOut 1, Left 3 and Processed 48, Closing is 53 and
                                    // NotProcessed is 50 + 5 + 2 − (48 + 1) = 8.
                                    mClosing = mOpning + mNewJoined + transferInCount - transferOutCount - mLeft;
                                    mNotProcessed = mOpning + mNewJoined + transferInCount - (mProcessed + transferOutCount);

                                    dtFinalData.Rows[i]["Closing"] = mClosing;
                                    dtFinalData.Rows[i]["NotProcessed"] = mNotProcessed;
                                }


                            }
                        }

                        #endregion

                        #region Row Total Calculate

                        if (dtFinalData != null && dtFinalData.Rows.Count > 0)
                        {
                            DataRow dr = null;

                            dr = dtFinalData.NewRow();
                            dr[0] = "Total";
                            dtFinalData.Rows.Add(dr);

                            for (int j = 1; j < dtFinalData.Columns.Count; j++)
                            {

                                // Same total rule: nulls are skipped and only positive sums are
                                // written.
                                int mTempColNo = Convert.ToInt32(dtFinalData.AsEnumerable().Sum(x => x.Field<int?>(dtFinalData.Columns[j].ColumnName)));

                                if (mTempColNo > 0)
                                {
                                    dtFinalData.Rows[dtFinalData.Rows.Count - 1][j] = mTempColNo;
                                }


                            }

                        }

                        #endregion
                    }
                    else
                    {
                        // Detail columns as in the first report but without do_resign, so Left
                        // rows show no resign date.
                        dtFinalData = new DataTable();
                        dtFinalData.Columns.Add("BasedOn");
                        dtFinalData.Columns.Add("Type");
                        dtFinalData.Columns.Add("EmployeeCode");
                        dtFinalData.Columns.Add("EmployeeName");
                        dtFinalData.Columns.Add("Grade");
                        dtFinalData.Columns.Add("Branch");
                        dtFinalData.Columns.Add("Department");
                        dtFinalData.Columns.Add("do_join");
                        List<PromotionAndTransfer> lstTransOut = null;

                        int transferInCount = 0;
                        int transferOutCount = 0;
                        int Colcounter = 0;
                        string mType = string.Empty;

                        // Rows are processed in the order the query returns them; no sorting is
                        // applied here.
                        for (int j = 0; j < dtData.Rows.Count; j++)
                        {
                            #region Read Base On And Employee Data

                            // Dimension display name read from the row's field2 column, e.g.
                            // "dept" for Department.
                            string based_name = Convert.ToString(dtData.Rows[j][field2]);
                            string emp_t_code = Convert.ToString(dtData.Rows[j]["emp_t_code"]);

                            string emp_name = Convert.ToString(dtData.Rows[j]["emp_name"]);

                            string grade = Convert.ToString(dtData.Rows[j]["grade"]);

                            string branch = Convert.ToString(dtData.Rows[j]["branch"]);

                            string dept = Convert.ToString(dtData.Rows[j]["dept"]);

                            string do_join = Convert.ToString(dtData.Rows[j]["do_join"]);

                            #endregion

                            // mType always ends up equal to this row's code; the comparison only
                            // skips reassigning an equal value.
                            if (mType != Convert.ToString(dtData.Rows[j]["mType"]))
                            {
                                mType = Convert.ToString(dtData.Rows[j]["mType"]);
                            }

                            // Rows with an empty dimension name are skipped without advancing
                            // Colcounter.
                            if (!string.IsNullOrEmpty(based_name))
                            {
                                // Puts an empty string in BasedOn, which is overwritten right
                                // after.
                                dtFinalData.Rows.Add("");

                                dtFinalData.Rows[Colcounter]["BasedOn"] = based_name;
                                if (mType == "NJ1" || mType == "NJ2")
                                {
                                    dtFinalData.Rows[Colcounter]["Type"] = "New Joined";
                                    dtFinalData.Rows[Colcounter]["do_join"] = CommonFunctions.FormatDate(do_join, 133);
                                }
                                else if (mType == "L1" || mType == "L2")
                                {
                                    dtFinalData.Rows[Colcounter]["Type"] = "Left";

                                }
                                else if (mType == "PR1" || mType == "PR2")
                                {
                                    dtFinalData.Rows[Colcounter]["Type"] = "Processed";
                                }
                                else if (mType == "NP1")
                                {
                                    dtFinalData.Rows[Colcounter]["Type"] = "Not Processed";
                                }

                                else if (mType == "FNF")
                                {
                                    dtFinalData.Rows[Colcounter]["Type"] = "Processed For FNF";
                                }
                                dtFinalData.Rows[Colcounter]["EmployeeCode"] = emp_t_code;
                                dtFinalData.Rows[Colcounter]["EmployeeName"] = emp_name;
                                dtFinalData.Rows[Colcounter]["Grade"] = grade;
                                dtFinalData.Rows[Colcounter]["Branch"] = branch;
                                dtFinalData.Rows[Colcounter]["Department"] = dept;
                                #region Promotion/ Transfer Count
                                if (lstPromotionTransfer != null && based_name != string.Empty)
                                {
                                    // Same In/Out rules as the first report: In needs a New value
                                    // containing based_name plus a matching emp_code, while Out
                                    // counts any Old value containing based_name.
                                    transferInCount = Convert.ToInt32(lstPromotionTransfer.Where(x => x.New.Contains(based_name) && x.emp_code == Convert.ToInt32(dtData.Rows[j]["emp_code"])).Count());
                                    transferOutCount = Convert.ToInt32(lstPromotionTransfer.Where(t => t.Old.Contains(based_name)).Count());

                                    if (transferInCount > 0)
                                    {
                                        dtFinalData.Rows.Add("");

                                        dtFinalData.Rows[Colcounter + 1]["BasedOn"] = based_name;
                                        dtFinalData.Rows[Colcounter + 1]["Type"] = "Transfer In";
                                        dtFinalData.Rows[Colcounter + 1]["EmployeeCode"] = emp_t_code;
                                        dtFinalData.Rows[Colcounter + 1]["EmployeeName"] = emp_name;
                                        dtFinalData.Rows[Colcounter + 1]["Grade"] = grade;
                                        dtFinalData.Rows[Colcounter + 1]["Branch"] = branch;
                                        dtFinalData.Rows[Colcounter + 1]["Department"] = dept;
                                        // Removes the first entry whose New equals based_name
                                        // exactly for this employee, so it is not used again. If
                                        // only a substring match exists, FirstOrDefault gives null
                                        // and List.Remove(null) removes nothing.
                                        lstPromotionTransfer.Remove(lstPromotionTransfer.Where(x => x.New == based_name && x.emp_code == Convert.ToInt32(dtData.Rows[j]["emp_code"])).FirstOrDefault());
                                        Colcounter = Colcounter + 1;
                                    }

                                    if (transferOutCount > 0)
                                    {
                                        // Exact-equality copy of the outgoing entries; the loop
                                        // removes each one from the shared list, so later rows
                                        // with the same name emit nothing further.
                                        lstTransOut = lstPromotionTransfer.Where(x => x.Old == based_name).ToList();
                                        objEmployeeDB = new EmployeeDB(mCompanyCode);

                                       
                                        foreach (var item in lstTransOut)
                                        {
                                            Employee emp = objEmployeeDB.GetItem(item.emp_code);

                                            dtFinalData.Rows.Add("");

                                            dtFinalData.Rows[Colcounter + 1]["BasedOn"] = based_name;
                                            dtFinalData.Rows[Colcounter + 1]["Type"] = "Transfer Out";
                                            dtFinalData.Rows[Colcounter + 1]["EmployeeCode"] = Convert.ToString(item.EmployeeCode);
                                            dtFinalData.Rows[Colcounter + 1]["EmployeeName"] = Convert.ToString(item.EmployeeName);
                                            dtFinalData.Rows[Colcounter + 1]["Grade"] = based_name;
                                            dtFinalData.Rows[Colcounter + 1]["Branch"] = emp.br_code;
                                            dtFinalData.Rows[Colcounter + 1]["Department"] = emp.dept;

                                            // Removes the first entry with this Old name and
                                            // emp_code. With two such entries for one employee,
                                            // each loop pass removes one of them in turn.
                                            lstPromotionTransfer.Remove(lstPromotionTransfer.Where(x => x.Old == based_name && x.emp_code == item.emp_code).FirstOrDefault());
                                            Colcounter = Colcounter + 1;
                                        }

                                    }
                                }
                                #endregion
                                // Steps past the employee's own row.
                                Colcounter = Colcounter + 1;
                            }
                        }
                    }
                }



                return dtFinalData;

            }
            catch (Exception e)
            {
                // Logs under the module type and returns null.
                Type t = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch Employee Count Analysis Report Data .", e, t, ExceptionHandler.ExceptionType.ExecutingModule);
                return null;
            }
        }


        /// <summary>
        /// Builds one row per month from fromMnthYear to toMnthYear with the summary count columns,
        /// plus a Total row summing the flow columns. Returns null when the month list is null or
        /// empty, or when anything throws.
        /// </summary>
        public DataTable EmpCountAnalysisMonthReport(StandardFilters objStandardFilters, int fromMnthYear, int toMnthYear, string BasedOn, ref string errMsg)
        {
            try
            {
                DataTable dtData = null;
                DataTable dtFinalData = null;

                List<Int32> mRangeMnthList = new List<int>();
                // Month keys for the range in the form the CommonFunctions date helpers accept; a
                // null or empty list leaves dtFinalData null.
                mRangeMnthList = CommonFunctions.MonthYearList(fromMnthYear, toMnthYear);

                objEmpCountAnalysisDB = new EmpCountAnalysisDB(mCompanyCode, objSpineUserIdentity);

                if (mRangeMnthList != null && mRangeMnthList.Count > 0)
                {

                    dtFinalData = new DataTable();
                    // Summary layout whose label column is named "Month".
                    dtFinalData = CreateTable("Month");

                    for (int i = 0; i < mRangeMnthList.Count; i++)
                    {
                        dtFinalData.Rows.Add("");
                        // Row i holds month i; its label comes from GetMonthYearName with the
                        // "MMM" pattern.
                        dtFinalData.Rows[i]["Month"] = CommonFunctions.GetMonthYearName(mRangeMnthList[i], "MMM");

                        int mnthyear = mRangeMnthList[i];

                        DateTime mCurmonthStDt = CommonFunctions.GetStartDateOfMonth(mRangeMnthList[i]);
                        DateTime mCurmonthEndDt = CommonFunctions.GetLastDateOfMonth(mRangeMnthList[i]);

                        // One query per month, so a twelve-month range makes twelve calls. These
                        // rows use the unnumbered codes OP, NJ, LT, PR, FNF and NP.
                        dtData = objEmpCountAnalysisDB.MonthReportData(objStandardFilters, mCurmonthStDt, mCurmonthEndDt, mnthyear);

                        // A null result leaves the month row with only its label.
                        if (dtData != null)
                        {

                            double mOpning = 0;
                            double mLeft = 0;
                            double mProcessed = 0;
                            double mClosing = 0;
                            double mNewJoined = 0;
                            double mProcessedForFNF = 0;
                            double mNotProcessed = 0;
                            int transferInCount = 0;
                            int transferOutCount = 0;


                            // Every row of the month's result is applied to the same output row i.
                            foreach (DataRow dr in dtData.Rows)
                            {
                                // Each code assigns rather than adds, so if the query returned two
                                // rows with the same code, the later count wins.
                                if (Convert.ToString(dr["mType"]) == "OP")
                                {
                                    mOpning = Convert.ToDouble(dr["mcount"]);
                                    dtFinalData.Rows[i]["Opening"] = mOpning;
                                }
                                else if (Convert.ToString(dr["mType"]) == "NJ")
                                {
                                    mNewJoined = Convert.ToDouble(dr["mcount"]);
                                    dtFinalData.Rows[i]["NewJoined"] = mNewJoined;
                                }
                                else if (Convert.ToString(dr["mType"]) == "LT")
                                {
                                    mLeft = Convert.ToDouble(dr["mcount"]);
                                    dtFinalData.Rows[i]["Left"] = mLeft;
                                }
                                else if (Convert.ToString(dr["mType"]) == "PR")
                                {
                                    mProcessed = Convert.ToDouble(dr["mcount"]);
                                    dtFinalData.Rows[i]["Processed"] = mProcessed;
                                }
                                else if (Convert.ToString(dr["mType"]) == "FNF")
                                {
                                    mProcessedForFNF = Convert.ToDouble(dr["mcount"]);
                                    dtFinalData.Rows[i]["ProcessedForFNF"] = mProcessedForFNF;
                                }
                                else if (Convert.ToString(dr["mType"]) == "NP")
                                {
                                    mNotProcessed = Convert.ToDouble(dr["mcount"]);
                                    dtFinalData.Rows[i]["NotProcessed"] = mNotProcessed;
                                }
                                
                                // transferInCount and transferOutCount stay 0 in this method, so
                                // Closing is Opening + NewJoined − Left, e.g. 100 + 4 − 2 = 102.
                                // It is rewritten after each row, so the final value reflects
                                // every code seen, and the TransferIn and TransferOut columns stay
                                // blank.
                                mClosing = mOpning + mNewJoined + transferInCount - transferOutCount - mLeft; ;
                                dtFinalData.Rows[i]["Closing"] = mClosing;
                            }
                        }
                    }

                    #region Row Total Calculate

                    if (dtFinalData != null && dtFinalData.Rows.Count > 0)
                    {
                        DataRow dr = null;

                        dr = dtFinalData.NewRow();
                        // Label goes to column 0; the sums start at column 1.
                        dr[0] = "Total";
                        dtFinalData.Rows.Add(dr);

                        for (int j = 1; j < dtFinalData.Columns.Count; j++)
                        {

                            string columnName = Convert.ToString(dtFinalData.Columns[j].ColumnName);

                            int mTempColNo = Convert.ToInt32(dtFinalData.AsEnumerable().Sum(x => x.Field<int?>(dtFinalData.Columns[j].ColumnName)));

                            // Opening and Closing are balances at a point in time, and adding them
                            // across months would count the same staff repeatedly. The Total row
                            // therefore leaves them blank and sums only the flow columns, writing
                            // a sum only when it is positive.
                            if (mTempColNo > 0 && (columnName != "Opening" && columnName != "Closing"))
                            {
                                dtFinalData.Rows[dtFinalData.Rows.Count - 1][j] = mTempColNo;
                            }
                        }

                    }

                    #endregion

                }

                return dtFinalData;

            }
            catch (Exception e)
            {
                Type t = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch Employee Count Analysis Month Report Data .", e, t, ExceptionHandler.ExceptionType.ExecutingModule);
                return null;
            }
        }


        /// <summary>
        /// Builds the summary layout used by all three reports: a string label column named by the
        /// argument, then nine Int32 count columns. The label must stay at index 0, because the
        /// totals write "Total" to column 0 and sum from column 1 onward.
        /// </summary>
        public DataTable CreateTable(string column)
        {
            DataTable dt = new DataTable();
            dt.Columns.Add(column, System.Type.GetType("System.String"));
            // Count columns are Int32, which lets the totals read them with Field<int?>.
            dt.Columns.Add("Opening", System.Type.GetType("System.Int32"));
            dt.Columns.Add("NewJoined", System.Type.GetType("System.Int32"));
            dt.Columns.Add("TransferIn", System.Type.GetType("System.Int32"));
            dt.Columns.Add("Left", System.Type.GetType("System.Int32"));
            dt.Columns.Add("TransferOut", System.Type.GetType("System.Int32"));
            dt.Columns.Add("Closing", System.Type.GetType("System.Int32"));
            dt.Columns.Add("Processed", System.Type.GetType("System.Int32"));
            dt.Columns.Add("ProcessedForFNF", System.Type.GetType("System.Int32"));
            dt.Columns.Add("NotProcessed", System.Type.GetType("System.Int32"));

            return dt;
        }
        #endregion


    }
}
