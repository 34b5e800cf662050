/*
 * Reads and writes salary batch records through the database object built in the constructor:
 * BatchMast headers, their employee rows in BatchTrans, and their per-stage rows in
 * SalaryProgressMast. Each query is built as text in a StringBuilder with OLE DB '?' markers, and
 * the values are added to the shared command mCmd1 in the same order as the markers, then run
 * through objDB. The list and item readers map rows into BatchMast, BatchTrans and SalaryProgress
 * objects, and GetList also loads each batch's employees and stage rows by calling the other list
 * readers. Save and Delete either open and commit their own transaction or work inside one passed
 * in by the caller. Repair utilities near the end remove BatchTrans and Atten_Basket rows for
 * employees who have no atten row in the month. Nearly every method catches its exception, logs it
 * through ExceptionHandler, and returns null, false, 0 or -1 instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using PelriZa;
using PelriZa.Interface;
using System.Data.OleDb;
using SylaTec;
using DraroTro.BO.Salary;
using DraroTro.BO;
using SpineDBHelper;
using SpinePayCommon.BO;
using System.Configuration;
using Newtonsoft.Json;
using System.Dynamic;

namespace DaldeNix.DAL
{
    /// <summary>
    /// One instance is bound to one company connection. Its methods share the mutable fields below
    /// (sb, mCmd1, dr and objDB), so calls on the same instance should run one after another, not
    /// at the same time.
    /// </summary>
    public class BatchMastDB
    {

        /// <summary>
        /// Supplies the UserId written into SalaryProgressMast by the save and update methods, and
        /// the UserName and UserId that CheckBatchAccessRight tests.
        /// </summary>
        SpineUserIdentity objSpineUserIdentity;
        /// <summary>
        /// Passed to Type.GetType in every catch block so each log entry is tagged with this class.
        /// </summary>
        private const string MYNAMESPACE = "DaldeNix.DAL.BatchMastDB";
        /// <summary>
        /// Shared query builder. Most methods assign a new one. GetBatchSrNo and SaveSalaryProgress
        /// build their SQL in local builders instead, so the INSERT text that Save holds here is
        /// still intact after Save calls them.
        /// </summary>
        private StringBuilder sb = null;
        private IDatabase objDB = null;
        /// <summary>
        /// Shared command. It carries the CommandText and the parameter collection that go to
        /// objDB, and each method resets it through DBCommon.GetCommand. OLE DB binds '?' markers
        /// by position and ignores the parameter names, so the order in which parameters are added
        /// must match the order of the markers in the text.
        /// </summary>
        OleDbCommand mCmd1 = null;
        /// <summary>
        /// Shared reader field used by most read methods. GetBatchTransList and
        /// GetSalaryProgressList declare their own local readers, so GetList can call them for each
        /// row while this field's reader is still open.
        /// </summary>
        DbDataReader dr = null;

        /// <summary>
        /// Key of the connection string entry. It is also passed on to SalaryMonthDB in
        /// GetEmployeesForNewBatch.
        /// </summary>
        string mCompanyCode = "";
        /// <summary>
        /// Holds the connection string after GlobalFunctions.EncodeData. The same value goes to the
        /// database factory and later to DBCommon.GetMaxID and DBCommon.IsRecordExist.
        /// </summary>
        string mProvider = "";
        int mGDatabaseType = 0;

        /// <summary>
        /// mCompanyCode must name an entry in the application's connectionStrings section. If it
        /// does not, the indexer returns null and the constructor throws. The entry's provider name
        /// sets mGDatabaseType, and the two values together create the IDatabase that later methods
        /// use until a caller's transaction object replaces it.
        /// </summary>
        public BatchMastDB(string  mCompanyCode, SpineUserIdentity objSpineUserIdentity)
        {
            this.mCompanyCode = mCompanyCode;
            this.objSpineUserIdentity = objSpineUserIdentity;
            mProvider = System.Configuration.ConfigurationManager.ConnectionStrings[mCompanyCode].ConnectionString;
            mGDatabaseType = GlobalFunctions.SetDatabaseType(System.Configuration.ConfigurationManager.ConnectionStrings[mCompanyCode].ProviderName);
            mProvider = GlobalFunctions.EncodeData(mProvider);
            objDB = PelriZa.Factory.SpineDatabaseFactory.CreateFactory(mProvider, mGDatabaseType);
        }
        /// <summary>
        /// Passing 0 as the month drops the month filter, so this returns batches of the given
        /// BatchFor type across all months.
        /// </summary>
        public List<BatchMast> GetList(Byte BatchFor = 0)
        {
            return GetList(0, BatchFor);
        }

        /// <summary>
        /// Returns full BatchMast objects for one BatchFor type, limited to one month when
        /// mnth_year is positive. Each object comes with its employee list and stage rows. Returns
        /// null both when no row matches and when the query fails.
        /// </summary>
        public List<BatchMast> GetList(int mnth_year, Byte BatchFor = 0)
        {
            DBCommon.GetCommand(ref mCmd1);
            sb = new StringBuilder();
            List<BatchMast> objList = null;
            BatchMast item = null;
            try
            {
                //get query
                sb.Append(" SELECT  ");
                sb.Append(" Batchsrno,mnth_year,Date_of_process, ");
                sb.Append(" Batchid,Userid,Remark,GU_BatchId,GradeIds, ");
                sb.Append(" BranchIds,DeptIds,DesigIds,DivisionIds, ");
                sb.Append(" UnitIds,CategoryIds,GroupIds,Emp_codes, ");
                sb.Append(" TotalEmps,SettledEmp, BatchFor, BatchCode, FromDate, ToDate ");
                sb.Append(" FROM BatchMast ");
                sb.Append(" WHERE 1=1 ");
                //end
                mCmd1.Parameters.Clear();
                // The BatchFor condition is always present, and its marker is the first one, which
                // is why its parameter is added first after the collection is cleared.
                sb.Append(" AND BatchFor = ? ");
                mCmd1.Parameters.Add("@BatchFor", OleDbType.TinyInt).Value = BatchFor;

                // A month of 0 or less adds neither the marker nor the parameter, so the two stay
                // in step.
                if (mnth_year > 0)
                {
                    sb.Append(" AND mnth_year = ? ");
                    mCmd1.Parameters.Add("@mnth_year", OleDbType.Integer).Value = mnth_year;
                }
                mCmd1.CommandText = sb.ToString();
                // The whole command text is sent as a string along with the parameter collection,
                // so objDB runs the query, not mCmd1 itself.
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        // The list is created only when rows exist, so an empty result comes back
                        // as null rather than as an empty list.
                        objList = new List<BatchMast>();
                        while (dr.Read())
                        {
                            item = new BatchMast();
                            // Conversion.Val reads the leading number from the column's value, and
                            // Convert.ToInt32 then turns that double into an int.
                            item.Batchid = Convert.ToInt32(Microsoft.VisualBasic.Conversion.Val(dr["Batchid"]));
                            item.Batchsrno = Convert.ToInt32(Microsoft.VisualBasic.Conversion.Val(dr["Batchsrno"]));

                            item.mnth_year = Convert.ToInt32(Microsoft.VisualBasic.Conversion.Val(dr["mnth_year"]));
                            // A DBNull date becomes null, and Convert.ToDateTime(null) gives
                            // DateTime.MinValue, so a missing date reads as MinValue rather than
                            // throwing.
                            item.Date_of_process = Convert.ToDateTime(dr["Date_of_process"] == DBNull.Value ? null : dr["Date_of_process"]);
                            item.Userid = Convert.ToInt32(Microsoft.VisualBasic.Conversion.Val(dr["Userid"]));
                            item.Remark = Convert.ToString(dr["Remark"]);
                            item.GU_BatchId = Convert.ToString(dr["GU_BatchId"]);
                            item.GradeIds = Convert.ToString(dr["GradeIds"]);
                            item.BranchIds = Convert.ToString(dr["BranchIds"]);
                            item.DeptIds = Convert.ToString(dr["DeptIds"]);
                            item.DesigIds = Convert.ToString(dr["DesigIds"]);
                            item.DivisionIds = Convert.ToString(dr["DivisionIds"]);
                            item.UnitIds = Convert.ToString(dr["UnitIds"]);
                            item.CategoryIds = Convert.ToString(dr["CategoryIds"]);
                            item.GroupIds = Convert.ToString(dr["GroupIds"]);
                            item.Emp_codes = Convert.ToString(dr["Emp_codes"]);
                            item.SettledEmp = Convert.ToByte(Microsoft.VisualBasic.Conversion.Val(dr["SettledEmp"]));
                            item.BatchFor = Convert.ToByte(Microsoft.VisualBasic.Conversion.Val(dr["BatchFor"]));
                            item.BatchCode = Convert.ToString(dr["BatchCode"]);
                            // Two more queries run for each row while the outer reader is still
                            // open. They replace the fields mCmd1 and sb, which is harmless here
                            // because this method's own command has already been sent.
                            item.lstBatchTrans = GetBatchTransList(item.Batchid);
                            // TotalEmps is taken from the number of loaded BatchTrans rows, not
                            // from the TotalEmps column. It is 0 when GetBatchTransList returns
                            // null, either because the batch has no employees or because the query
                            // failed.
                            item.TotalEmps = item.lstBatchTrans == null ? 0 : item.lstBatchTrans.Count;
                            item.lstSalaryProgress = GetSalaryProgressList(item.Batchid);
                            item.FromDate = Convert.ToDateTime(dr["FromDate"] == DBNull.Value ? null : dr["FromDate"]);
                            item.ToDate = Convert.ToDateTime(dr["ToDate"] == DBNull.Value ? null : dr["ToDate"]);
                            objList.Add(item);
                        }
                    }
                    // Closed here on the normal path. The finally block below covers the case
                    // where an exception leaves the reader open.
                    dr.Close();
                }
                return objList;
            }
            catch (Exception ex)
            {
                Type myType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Can not fetch BatchMast list.", ex, myType, ExceptionHandler.ExceptionType.ErrorLog);
                // Returning null on failure means callers cannot tell a failed query from a month
                // with no batches.
                return null;
            }
            finally
            {
                // Only closes a reader that is still open, so the earlier Close on the normal path
                // does not cause a second close.
                if (dr != null)
                {
                    if (!dr.IsClosed) dr.Close();
                }
            }
        }

        /// <summary>
        /// Returns one page of batch summaries across the BatchFor types chosen in
        /// objStandardFilters. It UNIONs one SELECT per type, wraps the union as derived table T,
        /// then applies exclusion, search, caller filter, ordering and paging. totalRecords
        /// receives the count of all matching rows before paging, or keeps its old value when the
        /// page is empty.
        /// </summary>
        public List<object> GetList(StandardFilters objStandardFilters, string filterQuery, ref int totalRecords)
        {
            try
            {
                DBCommon.GetCommand(ref mCmd1);
                List<object> objList = new List<object>();

                sb = new StringBuilder();
                StringBuilder sb2 = new StringBuilder();

                string szCycleTypeColName = String.Empty;
                // Batch_Is_MnthYear chooses which cycle column of atten and suplimen the month
                // range is compared with: mnth_year or paidin.
                if(objStandardFilters.Batch_Is_MnthYear)
                {
                    szCycleTypeColName = "mnth_year";
                }
                else
                {
                    szCycleTypeColName = "paidin";
                }

                // The common column list and FROM clause, reused at the head of each UNION branch.
                // It has no markers, so repeating it does not disturb the parameter order.
                sb2.Append(" SELECT DISTINCT BatchMast.Batchid, GU_BatchId, BatchMast.BatchCode, ");
                sb2.Append(" BatchMast.Remark, BatchMast.mnth_year, Date_of_process, ");
                sb2.Append(" BatchMast.FromDate, BatchMast.ToDate from batchmast ");

                // string.Contains is a substring test, so a BatchFor value such as "0,2" enables
                // both the regular branch and the arrears branch.
                if(objStandardFilters.BatchFor.Contains("0"))
                {
                    sb.Append(sb2.ToString());
                    sb.Append(" INNER JOIN atten ON batchmast.BatchId = atten.BatchId ");
                    sb.Append(" WHERE batchfor = 0 ");

                    // When both bounds are non-zero, the filter is an inclusive range. For
                    // example, From=A and To=B keep atten rows whose cycle value is between A and
                    // B.
                    if(objStandardFilters.BatchFromMnthYear != 0 && objStandardFilters.BatchToMnthYear !=0)
                    {
                        sb.Append(" AND atten." + szCycleTypeColName + " >= ? AND atten." + szCycleTypeColName + " <= ? ");
                        mCmd1.Parameters.Add("@BatchFromMnthYearForProc", OleDbType.Integer).Value = objStandardFilters.BatchFromMnthYear;
                        mCmd1.Parameters.Add("@BatchToMnthYearForProc", OleDbType.Integer).Value = objStandardFilters.BatchToMnthYear;
                    }
                    else
                    {
                        // In this branch, a missing To bound falls back to equality on From, even
                        // when From is 0.
                        sb.Append(" AND atten." + szCycleTypeColName + " = ? ");
                        mCmd1.Parameters.Add("@BatchMnthYearForProc", OleDbType.Integer).Value = objStandardFilters.BatchFromMnthYear;
                    }
                }

                if(objStandardFilters.BatchFor.Contains("1"))
                {
                    if (sb.ToString().Length > 0)
                    {
                        // UNION joins the branches and also removes rows duplicated across them,
                        // on top of the DISTINCT inside each branch.
                        sb.Append(" UNION ");
                    }
                    sb.Append(sb2.ToString());
                    sb.Append(" INNER JOIN suplimen ON BatchMast.BatchId = suplimen.BatchId ");

                    // Supplementary batches are BatchFor 1, joined to suplimen rows of SUPTYPE 'S'
                    // only.
                    sb.Append(" WHERE batchfor = 1 AND SUPTYPE = 'S' ");

                    if (objStandardFilters.BatchFromMnthYear != 0 && objStandardFilters.BatchToMnthYear != 0)
                    {
                        sb.Append(" AND suplimen." + szCycleTypeColName + " >= ? AND suplimen." + szCycleTypeColName + " <= ? ");
                        mCmd1.Parameters.Add("@BatchFromMnthYearForSup", OleDbType.Integer).Value = objStandardFilters.BatchFromMnthYear;
                        mCmd1.Parameters.Add("@BatchToMnthYearForSup", OleDbType.Integer).Value = objStandardFilters.BatchToMnthYear;
                    }
                    else if(objStandardFilters.BatchFromMnthYear != 0)
                    {
                        // Unlike the BatchFor 0 branch, a From of 0 here adds no month condition,
                        // so every supplementary batch qualifies.
                        sb.Append(" AND suplimen." + szCycleTypeColName + " = ? ");
                        mCmd1.Parameters.Add("@BatchMnthYearForSup", OleDbType.Integer).Value = objStandardFilters.BatchFromMnthYear;
                    }
                }

                //if arrears
                if (objStandardFilters.BatchFor.Contains("2"))
                {
                    if (sb.ToString().Length > 0)
                    {
                        sb.Append(" UNION ");
                    }
                    sb.Append(sb2.ToString());
                    // Arrears batches (BatchFor 2) are not joined directly. A batch qualifies when
                    // its own mnth_year appears as a paidin of some suplimen arrear row that
                    // passes the month filter in the subquery.
                    sb.Append(" WHERE batchfor = 2 AND mnth_year IN ( ");
                    sb.Append(" SELECT DISTINCT paidin FROM suplimen WHERE SUPTYPE = 'A' ");

                    if (objStandardFilters.BatchFromMnthYear != 0 && objStandardFilters.BatchToMnthYear != 0)
                    {
                        sb.Append(" AND " + szCycleTypeColName + " >= ? AND " + szCycleTypeColName + " <= ?  ");
                        mCmd1.Parameters.Add("@BatchFromMnthYearForArre", OleDbType.Integer).Value = objStandardFilters.BatchFromMnthYear;
                        mCmd1.Parameters.Add("@BatchToMnthYearForArre", OleDbType.Integer).Value = objStandardFilters.BatchToMnthYear;
                    }
                    else if (objStandardFilters.BatchFromMnthYear != 0)
                    {
                        sb.Append(" AND " + szCycleTypeColName + " = ?  ");
                        mCmd1.Parameters.Add("@BatchMnthYearForArre", OleDbType.Integer).Value = objStandardFilters.BatchFromMnthYear;
                    }
                    // Closes the IN subquery opened for the arrears branch, after its optional
                    // month markers.
                    sb.Append(" ) ");
                }

                // Closes the derived table whose opening 'SELECT ... FROM (' is inserted at
                // position 0 further down, after the rest of the text is complete.
                sb.Append(" ) as T ");
                sb.Append(" WHERE 1 = 1 ");

                sb.Append(" AND T.Batchid NOT IN (");
                // Batches listed in objStandardFilters.BatchID are excluded. ToIdList re-parses
                // each entry as an integer, and an empty BatchID gives NOT IN (0).
                sb.Append(String.IsNullOrEmpty(objStandardFilters.BatchID) ? "0" : ToIdList(objStandardFilters.BatchID));
                // The search covers GU_BatchId, Remark, month and BatchCode concatenated into one
                // string. With an empty SearchText, the pattern becomes '%%' and matches every
                // row, including the '' that ISNULL returns.
                sb.Append(") AND ISNULL(GU_BatchId + Remark + CONVERT(VARCHAR(10), mnth_year) + BatchCode ,'') like ? ");
                mCmd1.Parameters.Add("@SearchText", OleDbType.VarChar).Value = "%" + objStandardFilters.SearchText + "%";

                // filterQuery is appended verbatim after the search condition. It must begin with
                // its own AND or OR, and it must not contain '?' markers, because no parameters
                // are added for it.
                if (!string.IsNullOrEmpty(filterQuery))
                {
                    sb.Append(filterQuery);
                }

                sb.Append(" ORDER BY ");
                // The sort column comes only from this list. For example, ("remark", "desc")
                // yields "Remark DESC", and an unknown column yields "Batchid ASC".
                sb.Append(ToOrderBy(objStandardFilters.orderByColumn, objStandardFilters.orderByDirection,
                    "Batchid", "GU_BatchId", "BatchCode", "Remark", "mnth_year", "Date_of_process", "FromDate", "ToDate", "TotalRows"));
                // Skips PageIndex times PageSize rows, then returns PageSize rows, so PageIndex
                // counts from zero. With PageIndex 2 and PageSize 10, rows 21 to 30 are returned.
                sb.Append(" OFFSET ? * ? ROWS FETCH NEXT ? ROWS ONLY ");

                mCmd1.Parameters.Add("@PageIndex1", OleDbType.Integer).Value = objStandardFilters.PageIndex;
                mCmd1.Parameters.Add("@PageSize1", OleDbType.Integer).Value = objStandardFilters.PageSize;
                mCmd1.Parameters.Add("@PageSize2", OleDbType.Integer).Value = objStandardFilters.PageSize;

                // Inserting at the front adds the outer SELECT and the window count without adding
                // markers, so the parameter order built above is unchanged. COUNT(1) OVER () is
                // computed before OFFSET, so it gives the total across all pages.
                sb.Insert(0, " SELECT *, TotalRows = COUNT(1) OVER () FROM ( ");

                mCmd1.CommandText = sb.ToString();
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        while (dr.Read())
                        {
                            // Rows are returned as anonymous objects with SalaryResult always set
                            // to an empty string. Callers read them by property name, for example
                            // through dynamic.
                            objList.Add(new
                            {
                                SalaryResult = "",
                                Batchid = Convert.ToInt32(Microsoft.VisualBasic.Conversion.Val(dr["Batchid"])),
                                BatchCode = Convert.ToString(dr["BatchCode"]),
                                Remark = Convert.ToString(dr["Remark"]),
                                Mnth_year = Convert.ToInt32(Microsoft.VisualBasic.Conversion.Val(dr["mnth_year"])),
                                Date_of_process = Convert.ToDateTime(dr["Date_of_process"]),
                                TotalRows = dr["TotalRows"],
                                FromDate = Convert.ToDateTime(dr["FromDate"] == DBNull.Value ? null : dr["FromDate"]),
                                ToDate = Convert.ToDateTime(dr["ToDate"] == DBNull.Value ? null : dr["ToDate"]),
                            });
                        }
                    }
                    dr.Close();
                }

                if (objList.Count > 0)
                {
                    // Every row carries the same TotalRows, so the first row is enough. It is read
                    // through dynamic because the list holds anonymous objects.
                    totalRecords = ((dynamic)objList[0]).TotalRows;
                }

                return objList;
            }
            catch (Exception ex)
            {
                Type myType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch Branch master list.", ex, myType, ExceptionHandler.ExceptionType.ErrorLog);
                return null;
            }
            finally
            {
                if (dr != null)
                {
                    if (!dr.IsClosed) dr.Close();
                }
            }
        }

        //Older Method.
        public List<object> GetList_OLD(StandardFilters objStandardFilters, string filterQuery, ref int totalRecords)
        {
            // Builds a single non-UNION query. BatchFor is used as an equality test against "0"
            // and as an id list. The other rules are the same as in the paged GetList above:
            // exclusion list, search, ordering, paging and TotalRows read from the first row.
            try
            {
                DBCommon.GetCommand(ref mCmd1);
                List<object> objList = new List<object>();

                //get query
                sb = new StringBuilder();

                string szCycleName = string.Empty;

                // Chooses which cycle table's paidIn column the month filter uses when
                // Batch_Is_MnthYear is false.
                if(objStandardFilters.BatchFor == "0")
                {
                    szCycleName = "atten";
                }
                else
                {
                    szCycleName = "suplimen";
                }

                sb.Append(" SELECT distinct ");
                sb.Append(" BatchMast.Batchid, GU_BatchId, BatchMast.BatchCode, BatchMast.Remark, BatchMast.mnth_year, Date_of_process, ");
                sb.Append(" TotalRows = COUNT(1) OVER () ");
                sb.Append(" FROM BatchMast ");

                // For BatchFor "0" the join to SalaryProgressMast lets the stage test further down
                // keep only batches with a row at ProcessStage 4 and ProcessStatus 3.
                if(objStandardFilters.BatchFor == "0")
                {
                    sb.Append(" inner join SalaryProgressMast on BatchMast.Batchid = SalaryProgressMast.Batchid ");
                }
               
                if (!objStandardFilters.Batch_Is_MnthYear)
                {
                    sb.Append(" INNER JOIN suplimen ON BatchMast.Batchid = " + szCycleName + ".Batchid ");
                }
                
                sb.Append(" where 1=1 ");

                // When Batch_Is_MnthYear is set, the filter is on BatchMast's mnth_year. Otherwise
                // it is on the cycle table's paidIn. In both cases the range is used when both
                // bounds are non-zero, and equality on From is used otherwise.
                if (objStandardFilters.Batch_Is_MnthYear)
                    {
                        if (objStandardFilters.BatchFromMnthYear != 0 && objStandardFilters.BatchToMnthYear != 0)
                        {
                            sb.Append(" AND mnth_year >= ? and mnth_year <= ? ");
                            mCmd1.Parameters.Add("@BatchFromMnthYear", OleDbType.Integer).Value = objStandardFilters.BatchFromMnthYear;
                            mCmd1.Parameters.Add("@BatchToMnthYear", OleDbType.Integer).Value = objStandardFilters.BatchToMnthYear;
                        }
                        else
                        {
                            sb.Append(" AND mnth_year = ? ");
                            mCmd1.Parameters.Add("@BatchMnthYear", OleDbType.Integer).Value = objStandardFilters.BatchFromMnthYear;
                        }
                    }
                    else
                    {
                        if (objStandardFilters.BatchFromMnthYear != 0 && objStandardFilters.BatchToMnthYear != 0)
                        {
                            sb.Append(" AND " + szCycleName + ".paidIn >= ? and " + szCycleName + ".paidIn <= ? ");
                            mCmd1.Parameters.Add("@BatchFromMnthYear", OleDbType.Integer).Value = objStandardFilters.BatchFromMnthYear;
                            mCmd1.Parameters.Add("@BatchToMnthYear", OleDbType.Integer).Value = objStandardFilters.BatchToMnthYear;
                        }
                        else
                        {
                            sb.Append(" AND " + szCycleName + ".paidIn = ? ");
                            mCmd1.Parameters.Add("@BatchMnthYear", OleDbType.Integer).Value = objStandardFilters.BatchFromMnthYear;
                        }
                    }

                // The stage requirement applies only to regular batches, where the
                // SalaryProgressMast join exists.
                if(objStandardFilters.BatchFor == "0")
                {
                    sb.Append(" AND ProcessStage = 4  AND ProcessStatus = 3 ");
                }

                // BatchFor is parsed by ToIdList, so a value such as "0,1" becomes IN (0,1). Any
                // non-numeric entry throws, and the catch block then returns null.
                sb.Append(" AND BatchFor IN ("+ ToIdList(objStandardFilters.BatchFor) + ") ");

                sb.Append(" AND BatchMast.Batchid NOT IN (");
                sb.Append(String.IsNullOrEmpty(objStandardFilters.BatchID) ? "0" : ToIdList(objStandardFilters.BatchID));
                // This search matches on GU_BatchId and Remark only, not on the month or the code.
                sb.Append(") AND GU_BatchId + Remark like ? ");
                mCmd1.Parameters.Add("@SearchText", OleDbType.VarChar).Value = "%" + objStandardFilters.SearchText + "%";

                // For regular batches, only those with at least one Atten_Basket row are kept.
                if(objStandardFilters.BatchFor == "0")
                {
                    sb.Append(" AND BatchMast.Batchid IN (SELECT BatchId FROM atten_basket) ");
                }

                if (!string.IsNullOrEmpty(filterQuery))
                {
                    sb.Append(filterQuery);
                }

                //add pagination in query.
                sb.Append(" ORDER BY ");
                // The allowed columns include the qualified BatchMast names as well as the bare
                // ones. Anything else falls back to Batchid.
                sb.Append(ToOrderBy(objStandardFilters.orderByColumn, objStandardFilters.orderByDirection,
                    "Batchid", "GU_BatchId", "BatchCode", "Remark", "mnth_year", "Date_of_process", "TotalRows",
                    "BatchMast.Batchid", "BatchMast.BatchCode", "BatchMast.Remark", "BatchMast.mnth_year"));
                sb.Append(" OFFSET ? * ? ROWS FETCH NEXT ? ROWS ONLY ");
                mCmd1.Parameters.Add("@PageIndex1", OleDbType.Integer).Value = objStandardFilters.PageIndex;
                mCmd1.Parameters.Add("@PageSize1", OleDbType.Integer).Value = objStandardFilters.PageSize;
                mCmd1.Parameters.Add("@PageSize2", OleDbType.Integer).Value = objStandardFilters.PageSize;
                //end
                mCmd1.CommandText = sb.ToString();
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        while (dr.Read())
                        {
                            objList.Add(new
                            {
                                SalaryResult = "",
                                Batchid = Convert.ToInt32(Microsoft.VisualBasic.Conversion.Val(dr["Batchid"])),
                                BatchCode = Convert.ToString(dr["BatchCode"]),
                                Remark = Convert.ToString(dr["Remark"]),
                                Mnth_year = Convert.ToInt32(Microsoft.VisualBasic.Conversion.Val(dr["mnth_year"])),
                                Date_of_process = Convert.ToDateTime(dr["Date_of_process"]),
                                TotalRows = dr["TotalRows"]
                            });
                        }
                    }
                    dr.Close();
                }

                // totalRecords comes from the window count on the first row and is left unchanged
                // when the page is empty.
                if (objList.Count > 0)
                {
                    totalRecords = ((dynamic)objList[0]).TotalRows;
                }

                return objList;
            }
            catch (Exception ex)
            {
                Type myType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch Branch master list.", ex, myType, ExceptionHandler.ExceptionType.ErrorLog);
                return null;
            }
            finally
            {
                if (dr != null)
                {
                    if (!dr.IsClosed) dr.Close();
                }
            }
        }

        /// <summary>
        /// Looks up a batch by its GU_BatchId string alone. The id 0 passed on disables the numeric
        /// filter.
        /// </summary>
        public BatchMast GetItem(string GU_BatchId, Byte BatchFor = 0)
        {
            return GetItem(0, GU_BatchId, BatchFor);
        }

        /// <summary>
        /// Turns a comma-separated id string into a normalised SQL list. For example, " 3, 12 ,7"
        /// becomes "3,12,7". Each piece must parse as an invariant-culture integer, and an empty
        /// piece or a non-digit throws FormatException, so only integers reach the SQL text.
        /// </summary>
        private static string ToIdList(string ids)
        {
            return string.Join(",", ids.Split(',').Select(id => int.Parse(id.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture)));
        }

        /// <summary>
        /// Matches column against the allowed names without regard to case and trimmed, falling
        /// back to the first allowed name. The direction becomes DESC only for "DESC" in any case;
        /// null or any other text gives ASC.
        /// </summary>
        private static string ToOrderBy(string column, string direction, params string[] columns)
        {
            string col = columns.FirstOrDefault(c => string.Equals(c, (column ?? "").Trim(), StringComparison.OrdinalIgnoreCase)) ?? columns[0];
            string dir = string.Equals((direction ?? "").Trim(), "DESC", StringComparison.OrdinalIgnoreCase) ? "DESC" : "ASC";
            return col + " " + dir;
        }

        /// <summary>
        /// Looks up a batch by numeric id alone. The empty GU_BatchId disables the string filter.
        /// </summary>
        public BatchMast GetItem(int batchId, Byte BatchFor = 0)
        {
            return GetItem(batchId, string.Empty, BatchFor);
        }

        /// <summary>
        /// Shared lookup behind both GetItem overloads. Each key adds its own condition and
        /// parameter only when it is set. Unlike GetList, it loads the batch's stage rows but
        /// leaves lstBatchTrans unset.
        /// </summary>
        private BatchMast GetItem(int batchId,string GU_BatchId, Byte BatchFor = 0)
        {
            DBCommon.GetCommand(ref mCmd1);
            sb = new StringBuilder();
            BatchMast obj = null;
            try
            {
                //get query
                sb.Append(" SELECT  ");
                sb.Append(" Batchsrno,mnth_year,Date_of_process, ");
                sb.Append(" Batchid,Userid,Remark,GU_BatchId,GradeIds, ");
                sb.Append(" BranchIds,DeptIds,DesigIds,DivisionIds, ");
                sb.Append(" UnitIds,CategoryIds,GroupIds,Emp_codes, ");
                sb.Append(" SettledEmp, BatchFor, BatchCode, FromDate, ToDate ");
                sb.Append(" FROM BatchMast ");
                sb.Append(" WHERE 1=1 ");
                // Only two types are told apart here. BatchFor 0 filters on 0, and any other
                // value, 2 included, filters on 1.
                if (BatchFor == 0)
                {
                    sb.Append(" AND BatchFor = 0 ");
                }
                else
                {
                    sb.Append(" AND BatchFor = 1 ");
                }
                //end

                mCmd1.Parameters.Clear();

                // When both a positive id and a GU_BatchId are given, both must match. The markers
                // come in the same order as the parameters: id first, then GU_BatchId.
                if (batchId > 0)
                {
                    sb.Append(" AND batchId = ? ");
                    mCmd1.Parameters.Add("@batchId", OleDbType.Integer).Value = batchId;
                }


                if (!String.IsNullOrEmpty(GU_BatchId))
                {
                    sb.Append(" AND GU_BatchId = ? ");
                    mCmd1.Parameters.Add("@GU_BatchId", OleDbType.VarChar).Value = GU_BatchId;
                }

                mCmd1.CommandText = sb.ToString();
                dr = objDB.ExecReader(mCmd1.CommandText, (mCmd1.Parameters));
                if (dr != null)
                {
                    dr.Read();
                    obj = new BatchMast();
                    obj.Batchid = Convert.ToInt32(Microsoft.VisualBasic.Conversion.Val(dr["Batchid"]));
                    obj.Batchsrno = Convert.ToInt32(Microsoft.VisualBasic.Conversion.Val(dr["Batchsrno"]));

                    obj.mnth_year = Convert.ToInt32(Microsoft.VisualBasic.Conversion.Val(dr["mnth_year"]));
                    obj.Date_of_process = Convert.ToDateTime(dr["Date_of_process"] == DBNull.Value ? null : dr["Date_of_process"]);
                    obj.Userid = Convert.ToInt32(Microsoft.VisualBasic.Conversion.Val(dr["Userid"]));
                    obj.Remark = Convert.ToString(dr["Remark"]);
                    obj.GU_BatchId = Convert.ToString(dr["GU_BatchId"]);
                    obj.GradeIds = Convert.ToString(dr["GradeIds"]);
                    obj.BranchIds = Convert.ToString(dr["BranchIds"]);
                    obj.DeptIds = Convert.ToString(dr["DeptIds"]);
                    obj.DesigIds = Convert.ToString(dr["DesigIds"]);
                    obj.DivisionIds = Convert.ToString(dr["DivisionIds"]);
                    obj.UnitIds = Convert.ToString(dr["UnitIds"]);
                    obj.CategoryIds = Convert.ToString(dr["CategoryIds"]);
                    obj.GroupIds = Convert.ToString(dr["GroupIds"]);
                    obj.Emp_codes = Convert.ToString(dr["Emp_codes"]);
                    obj.SettledEmp = Convert.ToByte(Microsoft.VisualBasic.Conversion.Val(dr["SettledEmp"]));
                    obj.BatchFor = Convert.ToByte(Microsoft.VisualBasic.Conversion.Val(dr["BatchFor"]));
                    obj.BatchCode = Convert.ToString(dr["BatchCode"]);
                    obj.FromDate = Convert.ToDateTime(dr["FromDate"] == DBNull.Value ? null : dr["FromDate"]);
                    obj.ToDate = Convert.ToDateTime(dr["ToDate"] == DBNull.Value ? null : dr["ToDate"]);
                    // Runs another query while this reader is open. GetSalaryProgressList uses its
                    // own local reader, so the field dr read here is not replaced.
                    obj.lstSalaryProgress = GetSalaryProgressList(obj.Batchid);
                    dr.Close();
                }
                return obj;
            }
            catch (Exception ex)
            {
                Type myType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Can not fetch BatchMast.", ex, myType, ExceptionHandler.ExceptionType.ErrorLog);
                return null;
            }
            finally
            {
                if (dr != null)
                {
                    if (!dr.IsClosed) dr.Close();
                }
            }
        }

        /// <summary>
        /// Suggests the next BatchCode for a prefix within one month and BatchFor. It strips the
        /// prefix from existing matching codes, takes the largest numeric remainder, and joins it
        /// back onto the prefix. When there is nothing to build on, the result is the prefix
        /// followed by "1".
        /// </summary>
        public BatchMast GetBatchCode(string BatchCode, int Mnth_year, byte BatchFor)
        {
            string suffixString = string.Empty;
            DBCommon.GetCommand(ref mCmd1);
            sb = new StringBuilder();
            BatchMast obj = null;
            try
            {
                mCmd1.Parameters.Clear();
                sb.Append(" SELECT TOP 1 ");
                // ISNUMERIC guards the INT conversion, so a code whose remainder is not numeric
                // returns 0 instead of raising a conversion error.
                sb.Append(" CASE WHEN ISNUMERIC(REPLACE(BatchCode, ?,'')) = 1  ");
                mCmd1.Parameters.Add("@BatchCodeReplace1", OleDbType.VarChar).Value = BatchCode ?? "";
                // The window MAX covers every row of the same mnth_year, so TOP 1 needs no GROUP
                // BY. For example, with prefix "SAL" and codes "SAL1" and "SAL3" in the month, the
                // remainders are 1 and 3, and a row with a numeric remainder returns 3.
                sb.Append(" THEN  MAX(CONVERT(INT,REPLACE(BatchCode, ?,''))) OVER( PARTITION BY mnth_year)  ");
                mCmd1.Parameters.Add("@BatchCodeReplace2", OleDbType.VarChar).Value = BatchCode ?? "";
                sb.Append(" ELSE 0 END AS BatchCode  ");
                sb.Append(" FROM BatchMast ");
                sb.Append(" WHERE 1=1 ");

                //From month year
                if (Mnth_year > 0)
                {
                    sb.Append(" AND mnth_year = ? ");
                    mCmd1.Parameters.Add("@mnth_year", OleDbType.Integer).Value = Mnth_year;
                }
                //end

                //Batch For
                sb.Append(" AND BatchFor = ? ");
                // The marker order is: two REPLACE markers, then the optional month marker, then
                // BatchFor, then LIKE. The parameters are added in exactly this sequence so that
                // an omitted month does not shift the others.
                mCmd1.Parameters.Add("@BatchFor", OleDbType.Integer).Value = BatchFor;
                //end

                //Batch code
                sb.Append(" AND BatchCode like ? ");
                // A null prefix still works: the REPLACE parameters get an empty string through
                // ??, and the concatenation here gives '%%', which matches every code.
                mCmd1.Parameters.Add("@BatchCodeLike", OleDbType.VarChar).Value = "%" + BatchCode + "%";
                //end

                mCmd1.CommandText = sb.ToString();
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        dr.Read();
                        obj = new BatchMast();
                            // Continuing the example, "SAL" plus "3" gives "SAL3". That combined
                            // string is what goes to CommonFunctions.MaxVouchNo.
                            obj.BatchCode = BatchCode + Convert.ToString(dr["BatchCode"]);

                        // Reached only when both the prefix and the returned value are blank, in
                        // which case the code falls back to the prefix plus "1".
                        if (String.IsNullOrWhiteSpace(obj.BatchCode))
                        {
                            obj.BatchCode = BatchCode + "1";
                        }
                        else
                        {
                            obj.BatchCode = CommonFunctions.MaxVouchNo(obj.BatchCode,ref suffixString);
                        }

                    }
                    else
                    {
                        // No matching code in the month and type starts numbering at the prefix
                        // plus "1", for example "SAL1".
                        obj = new BatchMast();
                        obj.BatchCode = BatchCode + "1";
                    }
                    dr.Close();
                }
                else
                {
                    // When objDB returns no reader at all, the method gives the same starting code
                    // instead of null.
                    obj = new BatchMast();
                    obj.BatchCode = BatchCode + "1";
                }

                
                return obj;
            }
            catch (Exception ex)
            {
                Type myType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Can not fetch BatchCode.", ex, myType, ExceptionHandler.ExceptionType.ErrorLog);
                return null;
            }
            finally
            {
                if (dr != null)
                {
                    if (!dr.IsClosed)
                    {
                        dr.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Saves in a transaction that Save opens and commits itself.
        /// </summary>
        public int Save(BatchMast obj)
        {
            return Save(obj, null);
        }

        /// <summary>
        /// Inserts when obj.Batchid is 0 and updates otherwise, then replaces the batch's
        /// BatchTrans rows with obj.lstBatchTrans. With a null objDbTrans it begins, commits or
        /// rolls back its own transaction on objDB. With a caller's object it writes through that
        /// object and leaves commit and rollback to the caller. Returns the header statement's
        /// ExecTrans result, or -1 on failure.
        /// </summary>
        public int Save(BatchMast obj, IDatabase objDbTrans)
        {
            int retValue = 0;

            try
            {
                // The transaction is opened before any id is taken or row written, so everything
                // written below by SaveSalaryProgress and the BatchTrans helpers is committed or
                // rolled back together.
                if (objDbTrans == null)
                {
                    objDB.BeginTrans();
                }

                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();
                mCmd1.Parameters.Clear();

                // The column list ends with Batchid, and the parameters added below follow it
                // exactly: Batchsrno first, then mnth_year through ToDate, then Batchid last. That
                // is 21 markers for 21 parameters.
                if (obj.Batchid == 0)
                {
                    sb.Append(" Insert into BatchMast( ");
                    sb.Append(" Batchsrno, mnth_year, Date_of_process, Userid");
                    sb.Append(", Remark, GU_BatchId, GradeIds, BranchIds");
                    sb.Append(", DeptIds, DesigIds, DivisionIds, UnitIds");
                    sb.Append(", CategoryIds, GroupIds, Emp_codes ");
                    sb.Append(", SettledEmp, BatchFor, BatchCode, FromDate, ToDate, Batchid )");
                    sb.Append(" values ( ");
                    sb.Append(" ? , ? , ? , ? ");
                    sb.Append(", ? , ? , ? , ? ");
                    sb.Append(", ? , ? , ? , ? ");
                    sb.Append(", ? , ? , ? , ? , ? , ? , ?, ?,? ) ");

                    // From here on, the instance's objDB field refers to the caller's database
                    // object, and later calls on this instance keep using it.
                    if(objDbTrans != null)
                    {
                        objDB = objDbTrans;
                    }

                    // The new id must be known before the stage rows and BatchTrans rows are
                    // written, because both carry it. Inside a caller's transaction, the id lookup
                    // runs through that transaction's object.
                    if (objDbTrans != null)
                    {
                        obj.Batchid = DBCommon.GetMaxID("BatchMast", "Batchid", mProvider, objDbTrans);
                    }
                    else
                    {
                        obj.Batchid = DBCommon.GetMaxID("BatchMast", "Batchid", mProvider);
                    }

                    // Numbers the batch within its month. GetBatchSrNo builds its SQL in a local
                    // builder, so the INSERT text in sb survives, but it does reset mCmd1.
                    obj.Batchsrno = GetBatchSrNo(obj.mnth_year, obj.BatchFor);

                    // Stage rows are inserted only when Save owns the transaction. Any negative
                    // result rolls the whole save back before the header is written.
                    if (objDbTrans == null)
                    {
                        foreach (var item in obj.lstSalaryProgress)
                        {
                            if (SaveSalaryProgress(item, obj, objDB) < 0)
                            {
                                objDB.RollbackTrans(true);
                                return -1;
                            }
                        }
                    }
                   
                    // Clears whatever GetBatchSrNo and SaveSalaryProgress left in the shared
                    // command, so Batchsrno becomes the first parameter, matching the first INSERT
                    // column.
                    mCmd1.Parameters.Clear();
                    mCmd1.Parameters.Add("@Batchsrno", OleDbType.Integer).Value = obj.Batchsrno;
                }
                else
                {
                    // The update has no Batchsrno, so its parameters start at mnth_year. The
                    // Batchid added last binds to the WHERE marker, giving 20 markers for 20
                    // parameters.
                    sb.Append(" Update BatchMast Set  ");
                    sb.Append("  mnth_year = ?, Date_of_process = ?, Userid = ?");
                    sb.Append(", Remark = ?, GU_BatchId = ?, GradeIds = ?, BranchIds = ?");
                    sb.Append(", DeptIds = ?, DesigIds = ?, DivisionIds = ?, UnitIds = ?");
                    sb.Append(", CategoryIds = ?, GroupIds = ?, Emp_codes = ? ");
                    sb.Append(", SettledEmp = ?, BatchFor = ?, BatchCode = ? ");
                    sb.Append(", FromDate = ?, ToDate = ? ");
                    sb.Append(" Where Batchid = ?  ");
                    mCmd1.Parameters.Clear();

                    // As with the insert, the header update and the BatchTrans rewrite go through
                    // the caller's object when one is passed.
                    if (objDbTrans != null)
                    {
                        objDB = objDbTrans;
                    }
                }

                // The command text is assigned only now, after the helper calls above that reset
                // mCmd1, so the INSERT or UPDATE from sb is what actually runs.
                mCmd1.CommandText = sb.ToString();

                // These parameters are shared by both statements. Their order matches the SET list
                // of the update and the column list of the insert after Batchsrno.
                mCmd1.Parameters.Add("@mnth_year", OleDbType.Integer).Value = obj.mnth_year;
                mCmd1.Parameters.Add("@Date_of_process", OleDbType.DBDate).Value = obj.Date_of_process;
                mCmd1.Parameters.Add("@Userid", OleDbType.Integer).Value = obj.Userid;

                // Empty optional strings are stored as NULL rather than as ''. The id-list columns
                // below follow the same rule.
                if (String.IsNullOrEmpty(obj.Remark))
                {
                    mCmd1.Parameters.Add("@Remark", OleDbType.VarChar).Value = DBNull.Value;
                }
                else
                {
                    mCmd1.Parameters.Add("@Remark", OleDbType.VarChar).Value = obj.Remark;
                }

                mCmd1.Parameters.Add("@GU_BatchId", OleDbType.VarChar).Value = obj.GU_BatchId;

                if (String.IsNullOrEmpty(obj.GradeIds))
                {
                    mCmd1.Parameters.Add("@GradeIds", OleDbType.VarChar).Value = DBNull.Value;
                }
                else
                {
                    mCmd1.Parameters.Add("@GradeIds", OleDbType.VarChar).Value = obj.GradeIds;
                }

                if (String.IsNullOrEmpty(obj.BranchIds))
                {
                    mCmd1.Parameters.Add("@BranchIds", OleDbType.VarChar).Value = DBNull.Value;
                }
                else
                {
                    mCmd1.Parameters.Add("@BranchIds", OleDbType.VarChar).Value = obj.BranchIds;
                }

                if (String.IsNullOrEmpty(obj.DeptIds))
                {
                    mCmd1.Parameters.Add("@DeptIds", OleDbType.VarChar).Value = DBNull.Value;
                }
                else
                {
                    mCmd1.Parameters.Add("@DeptIds", OleDbType.VarChar).Value = obj.DeptIds;
                }

                if (String.IsNullOrEmpty(obj.DesigIds))
                {
                    mCmd1.Parameters.Add("@DesigIds", OleDbType.VarChar).Value = DBNull.Value;
                }
                else
                {
                    mCmd1.Parameters.Add("@DesigIds", OleDbType.VarChar).Value = obj.DesigIds;
                }

                if (String.IsNullOrEmpty(obj.DivisionIds))
                {
                    mCmd1.Parameters.Add("@DivisionIds", OleDbType.VarChar).Value = DBNull.Value;
                }
                else
                {
                    mCmd1.Parameters.Add("@DivisionIds", OleDbType.VarChar).Value = obj.DivisionIds;
                }

                if (String.IsNullOrEmpty(obj.UnitIds))
                {
                    mCmd1.Parameters.Add("@UnitIds", OleDbType.VarChar).Value = DBNull.Value;
                }
                else
                {
                    mCmd1.Parameters.Add("@UnitIds", OleDbType.VarChar).Value = obj.UnitIds;
                }

                if (String.IsNullOrEmpty(obj.CategoryIds))
                {
                    mCmd1.Parameters.Add("@CategoryIds", OleDbType.VarChar).Value = DBNull.Value;
                }
                else
                {
                    mCmd1.Parameters.Add("@CategoryIds", OleDbType.VarChar).Value = obj.CategoryIds;
                }

                if (String.IsNullOrEmpty(obj.GroupIds))
                {
                    mCmd1.Parameters.Add("@GroupIds", OleDbType.VarChar).Value = DBNull.Value;
                }
                else
                {
                    mCmd1.Parameters.Add("@GroupIds", OleDbType.VarChar).Value = obj.GroupIds;
                }

                if (String.IsNullOrEmpty(obj.Emp_codes))
                {
                    mCmd1.Parameters.Add("@Emp_codes", OleDbType.VarChar).Value = DBNull.Value;
                }
                else
                {
                    mCmd1.Parameters.Add("@Emp_codes", OleDbType.VarChar).Value = obj.Emp_codes;
                }

                mCmd1.Parameters.Add("@SettledEmp", OleDbType.TinyInt).Value = obj.SettledEmp;
                mCmd1.Parameters.Add("@BatchFor", OleDbType.TinyInt).Value = obj.BatchFor;
                // BatchCode is stored as '' rather than NULL when it is unset, unlike Remark and
                // the id lists.
                mCmd1.Parameters.Add("@BatchCode", OleDbType.VarChar).Value = Convert.ToString(obj.BatchCode ?? "");

                if (obj.FromDate == null)
                {
                    mCmd1.Parameters.Add("@FromDate", OleDbType.DBDate).Value = DBNull.Value;
                }
                else
                {
                    mCmd1.Parameters.Add("@FromDate", OleDbType.DBDate).Value = obj.FromDate;
                }

                if (obj.ToDate == null)
                {
                    mCmd1.Parameters.Add("@ToDate", OleDbType.DBDate).Value = DBNull.Value;
                }
                else
                {
                    mCmd1.Parameters.Add("@ToDate", OleDbType.DBDate).Value = obj.ToDate;
                }

                // Batchid is bound last for both statements: as the final inserted column, or as
                // the WHERE key of the update.
                mCmd1.Parameters.Add("@Batchid", OleDbType.Integer).Value = obj.Batchid;

                // The header result is kept as the method's return value. Any later failure
                // replaces it with -1.
                retValue = objDB.ExecTrans(mCmd1.CommandText, mCmd1.Parameters);
                // Existing BatchTrans rows for this batch are deleted first, then lstBatchTrans is
                // inserted, so the stored employee set always equals the list. An empty list
                // leaves the batch with no employees.
                if (DeleteBatchTrans(obj.Batchid, objDB) >= 0)
                {
                    // Every row is stamped with the header's id before the insert. If the id is
                    // not positive, the rewrite is refused and the transaction rolled back.
                    if (obj.Batchid > 0)
                    {
                        foreach (var item in obj.lstBatchTrans)
                        {
                            item.BatchId = obj.Batchid;
                            if (SaveBatchTrans(item, objDB) < 0)
                            {
                                objDB.RollbackTrans(true);
                                return -1;
                            }
                        }
                    }
                    else
                    {
                        objDB.RollbackTrans(true);
                        return -1;
                    }
                }

                // Only a transaction opened by this method is committed here. A caller's
                // transaction stays open for the caller.
                if (objDbTrans == null)
                {
                    objDB.CommitTrans(true);
                }

                return retValue;
            }
            catch (Exception ex)
            {
                // Any exception rolls back the transaction on objDB, which is the caller's object
                // if one was passed.
                objDB.RollbackTrans(true);
                Type myType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot save BatchMast.", ex, myType, ExceptionHandler.ExceptionType.ErrorLog);
                return -1;
            }
        }

        /// <summary>
        /// Deletes in a transaction that Delete opens and commits itself.
        /// </summary>
        public int Delete(DraroTro.BO.Salary.BatchMast obj)
        {
            return Delete(obj, null);
        }

        /// <summary>
        /// With its own transaction, Delete first reloads the batch by GU_BatchId, then removes its
        /// stage rows and BatchTrans rows before the header. With a caller's object, only the
        /// BatchMast row is deleted, and removing the dependent rows is left to the caller.
        /// </summary>
        public int Delete(BatchMast obj, IDatabase objDbTrans)
        {
            int retValue = 0;

            try
            {
                if (objDbTrans == null)
                {
                    // The reload uses GetItem with the default BatchFor 0, so only regular batches
                    // are found here. The id used for the dependent deletes comes from the
                    // database, not from the object passed in.
                    obj = GetItem(obj.GU_BatchId);
                    objDB.BeginTrans();
                    if (DeleteSalaryProgress(obj.Batchid, objDB) < 0)
                    {
                        objDB.RollbackTrans(true);
                        return -1;
                    }
                    if (DeleteBatchTrans(obj.Batchid, objDB) < 0)
                    {
                        objDB.RollbackTrans(true);
                        return -1;
                    }
                }
                else
                {
                    objDB = objDbTrans;
                }

                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();
                // 1=2 makes the delete affect nothing unless at least one key is supplied. With no
                // GU_BatchId and no positive Batchid, no row is removed.
                sb.Append(" Delete from BatchMast Where 1=2 ");
                mCmd1.Parameters.Clear();

                if (!String.IsNullOrEmpty(obj.GU_BatchId))
                {
                    // Only the "2" in "1=2" is present at this point, so Replace turns the guard
                    // into 1=1. After the first replace there is no "2" left, so the second one
                    // changes nothing.
                    sb = sb.Replace("2", "1");
                    sb.Append(" AND  GU_BatchId = ?");
                    mCmd1.Parameters.Add("@GU_BatchId", OleDbType.VarChar).Value = obj.GU_BatchId;
                }

                // When both keys are given, both must match. GU_BatchId's parameter is added
                // first, matching its earlier marker.
                if (obj.Batchid > 0)
                {
                    sb = sb.Replace("2", "1");
                    sb.Append(" AND  batchid = ?");
                    mCmd1.Parameters.Add("@batchid", OleDbType.Integer).Value = obj.Batchid;
                }


                mCmd1.CommandText = sb.ToString();
                retValue = objDB.ExecTrans(mCmd1.CommandText, mCmd1.Parameters);

                // Commits only the transaction this method began.
                if (objDbTrans == null)
                {
                    objDB.CommitTrans(true);
                }

                return retValue;
            }
            catch (Exception ex)
            {
                Type myType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot delete BatchMast.", ex, myType, ExceptionHandler.ExceptionType.ErrorLog);
                objDB.RollbackTrans(true);
                return -1;
            }
        }

        /// <summary>
        /// Returns the next serial number within a month: one more than the highest Batchsrno, or 1
        /// when there is none. For example, existing serials 1, 2 and 3 in the month give 4, and an
        /// empty month gives 1. It returns 0 on failure.
        /// </summary>
        private int GetBatchSrNo(int mnth_year, Byte BatchFor)
        {
            int retValue = 0;
            DBCommon.GetCommand(ref mCmd1);
            // This local builder shadows the field sb, so the SQL Save has already built there
            // survives this call.
            StringBuilder sb = new StringBuilder();
            try
            {
                // With mnth_year 0 or less, the month filter is dropped and the maximum is taken
                // across all months.
                sb.Append(" SELECT  ISNULL(MAX(Batchsrno) + 1, 1) BatchSrNo ");
                sb.Append(" FROM BatchMast ");
                sb.Append(" WHERE 1=1 ");
                mCmd1.Parameters.Clear();
                //From month year
                if (mnth_year > 0)
                {
                    sb.Append(" AND mnth_year = ? ");
                    mCmd1.Parameters.Add("@mnth_year", OleDbType.Integer).Value = mnth_year;
                }
                //end
                mCmd1.CommandText = sb.ToString();
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    dr.Read();
                    retValue = Convert.ToInt32(Microsoft.VisualBasic.Conversion.Val(dr["Batchsrno"]));
                    dr.Close();
                }
                return retValue;
            }
            catch (Exception ex)
            {
                Type myType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Can not fetch BatchMast batchsrNo.", ex, myType, ExceptionHandler.ExceptionType.ErrorLog);
                return 0;
            }
            finally
            {
                if (dr != null)
                {
                    if (!dr.IsClosed)
                    {
                        dr.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Lists employees who may join the batch described by objBatchMast. Employees already in
        /// another batch for the month are excluded, and ShowEmployee can narrow the list by which
        /// master records are present. Each result carries flags for salary structure, leave master
        /// and reimbursement master. Returns null when nothing matches or on error.
        /// </summary>
        public List<BatchTrans> GetEmployeesForNewBatch(DraroTro.BO.StandardFilters objStandardFilters, 
            BatchMast objBatchMast, int ShowEmployee, 
            SpinePayFilters.EmpSettleType empSettleType, bool isSaasClient = false)
        {
            DBCommon.GetCommand(ref mCmd1);
            sb = new StringBuilder();
            List<BatchTrans> objList = null;
            try
            {
                //get query
                sb.Append(" Select Distinct BatchTrans.batchid, ");
                // mnth_year is an int, so it is appended as a plain integer literal. Every row
                // carries the batch month, even for employees with no BatchTrans row, whose
                // batchid column is then NULL.
                sb.Append(objBatchMast.mnth_year);
                sb.Append(" as mnth_year, empinfo.emp_code, emp_t_code, emp_name, empinfo.gradeId, ");
                // Each IIF gives the string '1' or '0', which the reader turns into a bool through
                // Val, Convert.ToInt32 and Convert.ToBoolean. When the left join found no row, the
                // compared column is NULL, the test is not true, and the result is '0'.
                sb.Append(" IIF(emppay.emp_code > 0, '1', '0') SalaryStructureExist, ");
                sb.Append(" IIF(leave_mast.emp_code > 0, '1', '0') LeaveMastExist, ");
                // A reimbursement master counts only when the employee's grade has a stdreim
                // column code. With no code, ReimRequired is '0' and ReimMastExist is '0' as well,
                // whatever reim_mas holds.
                sb.Append(" IIF(IsNULL(stdreim.col_code, '') != '', (IIF(reim_mas.emp_code > 0, '1', '0')), '0') ReimMastExist, ");
                sb.Append(" IIF(IsNULL(stdreim.col_code, '') != '', '1', '0') ReimRequired ");
                sb.Append(" from empinfo ");
                sb.Append(" left outer join BatchTrans on empinfo.emp_code = BatchTrans.emp_code ");
                // This is the first of five markers in the join conditions. The five month
                // parameters added below bind to them in order: the BatchTrans month, the two
                // leave_mast year bounds, and the two reim_mas year bounds.
                sb.Append(" and mnth_year = ? ");

                sb.Append(" left outer join emppay on  empinfo.emp_code = emppay.emp_code ");
                sb.Append(" left outer join stdreim on empinfo.gradeid = stdreim.gradeid ");
                sb.Append(" left outer join leave_mast on  empinfo.emp_code = leave_mast.emp_code ");
                // Picks the leave master whose year1 to year2 span covers the batch month,
                // comparing both columns with the month value itself.
                sb.Append(" and leave_mast.year1 <= ? and  leave_mast.year2 >=  ? ");

                sb.Append(" left outer join reim_mas on  empinfo.emp_code = reim_mas.emp_code ");
                sb.Append(" and empinfo.gradeid = reim_mas.gradeid ");
                sb.Append(" and reim_mas.year1 <= ?  and reim_mas.year2 >= ? ");


                //UAE
                if (SpinePayFilters.UAE_Version)
                {
                    sb.Append(" left outer join empinfo_int on empinfo.emp_code = empinfo_int.emp_code ");
                }
                //End

                sb.Append(" where 1=1 ");

                // All five join markers carry the same month. They must be added before any
                // parameter added later by BuildCurrentEmpCond, because their markers come earlier
                // in the text.
                mCmd1.Parameters.Add("@mnth_year1", OleDbType.Integer).Value = objBatchMast.mnth_year;
                mCmd1.Parameters.Add("@mnth_year2", OleDbType.Integer).Value = objBatchMast.mnth_year;
                mCmd1.Parameters.Add("@mnth_year3", OleDbType.Integer).Value = objBatchMast.mnth_year;
                mCmd1.Parameters.Add("@mnth_year4", OleDbType.Integer).Value = objBatchMast.mnth_year;
                mCmd1.Parameters.Add("@mnth_year5", OleDbType.Integer).Value = objBatchMast.mnth_year;

                //UAE
                if (SpinePayFilters.UAE_Version && !String.IsNullOrEmpty(objBatchMast.objStandardFilters.SponsorID))
                {
                    // Sponsor ids go through ToIdList, so only integers reach the IN list. This
                    // join and filter exist only in the UAE build.
                    sb.Append(" AND  empinfo_int.SponsorId_UAE IN (" + ToIdList(objBatchMast.objStandardFilters.SponsorID) + ")  ");
                }
                //End

                sb.Append(SpinePayFilters.BuildStdCondition(objStandardFilters, objSpineUserIdentity, "empinfo"));
                // Month and year are split out of mnth_year to fetch the SalaryMonth row, whose
                // DtFrom1 and DtTo1 bound the current-employee condition.
                Byte mnth = Convert.ToByte(CommonFunctions.GetMnthFromMnthYear(objBatchMast.mnth_year));
                int yr = CommonFunctions.GetYearFromMnthYear(objBatchMast.mnth_year);
                SalaryMonthDB objSalaryMonthDB = new SalaryMonthDB(this.mCompanyCode);
                SalaryMonth objSalaryMonth;
                objSalaryMonth = objSalaryMonthDB.GetItem(mnth, yr);
                // This is the only call that receives mCmd1, so any parameters it adds land
                // between the five join parameters and the ones added below. That matches where
                // its text sits.
                sb.Append(SpinePayFilters.BuildCurrentEmpCond(ref mCmd1, Convert.ToDateTime(objSalaryMonth.DtFrom1),
                Convert.ToDateTime(objSalaryMonth.DtTo1), empSettleType, "", false, isSaasClient));

                // Limits each employee to one batch per month. Anyone in BatchTrans for the month
                // under a different batch id is dropped, while members of objBatchMast.Batchid
                // stay, so editing a batch still shows its own people. For a new batch, Batchid is
                // 0.
                sb.Append(" AND empinfo.emp_code NOT IN ( SELECT emp_code from batchtrans where mnth_year = ? AND BatchId != ?)");
                mCmd1.Parameters.Add("@mnth_year6", OleDbType.Integer).Value = objBatchMast.mnth_year;
                mCmd1.Parameters.Add("@BatchId", OleDbType.Integer).Value = objBatchMast.Batchid;
               
                // Also drops employees whose atten row for the month has Batchid 0.
                sb.Append(" AND empinfo.emp_code NOT IN(SELECT emp_code from atten where mnth_year = ? AND Batchid = 0) ");
                mCmd1.Parameters.Add("@mnth_year7", OleDbType.Integer).Value = objBatchMast.mnth_year;

                // 1 keeps employees with no leave master, 2 those whose grade needs a
                // reimbursement master but have none, 3 those with no salary structure, and 4
                // those with everything in place. Any other value adds no filter.
                if (ShowEmployee == 1)
                {
                    sb.Append(" AND leave_mast.emp_code IS NULL ");
                }
                else if (ShowEmployee == 2)
                {
                    sb.Append(" AND reim_mas.emp_code IS NULL AND stdreim.col_code != '' ");
                }
                else if (ShowEmployee == 3)
                {
                    sb.Append(" AND emppay.emp_code IS NULL ");
                }
                else if (ShowEmployee == 4)
                {
                    sb.Append(" AND leave_mast.emp_code IS NOT NULL  ");
                    // The reimbursement test passes either when the master exists for a grade with
                    // a code, or when the grade has no stdreim row at all.
                    sb.Append(" AND ((reim_mas.emp_code IS NOT NULL AND stdreim.col_code != '') OR (reim_mas.emp_code IS NULL AND stdreim.col_code IS NULL)) ");
                    sb.Append(" AND emppay.emp_code IS NOT NULL ");
                }

                // Employees with status 'N' are always excluded. The list is ordered by the
                // display code emp_t_code.
                sb.Append(" AND  empinfo.EmpStatus != 'N' ");
                sb.Append(" order by emp_t_code ");

                //end
                mCmd1.CommandText = sb.ToString();
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        objList = new List<BatchTrans>();
                        while (dr.Read())
                        {
                            BatchTrans obj = new BatchTrans();
                            obj.BatchId = Convert.ToInt32(Microsoft.VisualBasic.Conversion.Val(dr["batchid"]));
                            obj.mnth_year = Convert.ToInt32(Microsoft.VisualBasic.Conversion.Val(dr["mnth_year"]));
                            obj.objEmployee.emp_code = Convert.ToInt32(Microsoft.VisualBasic.Conversion.Val(dr["emp_code"]));
                            obj.objEmployee.emp_t_code = Convert.ToString(dr["emp_t_code"]);
                            obj.objEmployee.emp_name = Convert.ToString(dr["emp_name"]);
                            obj.objEmployee.GradeId = Convert.ToInt32(Microsoft.VisualBasic.Conversion.Val(dr["gradeId"]));
                            // The '1' and '0' strings from the IIF columns become 1 or 0 and then
                            // true or false.
                            obj.SalaryStructureExist = Convert.ToBoolean(Convert.ToInt32(Microsoft.VisualBasic.Conversion.Val(dr["SalaryStructureExist"])));
                            obj.LeaveMastExist = Convert.ToBoolean(Convert.ToInt32(Microsoft.VisualBasic.Conversion.Val(dr["LeaveMastExist"])));
                            obj.ReimMastExist = Convert.ToBoolean(Convert.ToInt32(Microsoft.VisualBasic.Conversion.Val(dr["ReimMastExist"])));
                            obj.ReimRequired = Convert.ToBoolean(Convert.ToInt32(Microsoft.VisualBasic.Conversion.Val(dr["ReimRequired"])));
                            objList.Add(obj);
                        }
                    }
                    dr.Close();
                }
                return objList;
            }
            catch (Exception ex)
            {
                Type myType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Can not fetch Employees for new BatchMast.", ex, myType, ExceptionHandler.ExceptionType.ErrorLog);
                return null;
            }
            finally
            {
                if (dr != null)
                {
                    if (!dr.IsClosed) dr.Close();
                }
            }
        }

        /// <summary>
        /// Loads the employees of a batch, joined to empinfo for display code and grade. A batchId
        /// of 0 or less drops the filter and returns every BatchTrans row. The inner join leaves
        /// out rows whose emp_code has no empinfo entry. Returns null when nothing matches or on
        /// error.
        /// </summary>
        public List<BatchTrans> GetBatchTransList(int batchId)
        {
            // A local reader, so GetList's loop over the field dr is not disturbed when this runs
            // for each batch.
            DbDataReader dr =null;
            DBCommon.GetCommand(ref mCmd1);
            sb = new StringBuilder();
            mCmd1.Parameters.Clear();
            List<BatchTrans> objList = null;
            try
            {
                //get query
                sb.Append(" SELECT  ");
                sb.Append(" batchId, BatchTrans.emp_code,mnth_year, GradeId, empinfo.emp_t_code ");
                sb.Append(" FROM BatchTrans ");
                sb.Append(" inner join empinfo on BatchTrans.emp_code = empinfo.emp_code ");
                sb.Append(" WHERE 1=1 ");
                //end
                if (batchId > 0)
                {
                    // The parameter is added only together with its marker, so the unfiltered form
                    // runs with an empty collection.
                    sb.Append(" AND batchId = ? ");
                    mCmd1.Parameters.Add("@batchId", OleDbType.Integer).Value = batchId;
                }
                mCmd1.CommandText = sb.ToString();
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        objList = new List<BatchTrans>();
                        while (dr.Read())
                        {
                            BatchTrans obj = new BatchTrans();
                            obj.BatchId = Convert.ToInt32(Microsoft.VisualBasic.Conversion.Val(dr["batchId"]));
                            obj.objEmployee.emp_t_code = Convert.ToString(dr["emp_t_code"]);
                            obj.objEmployee.emp_code = Convert.ToInt32(Microsoft.VisualBasic.Conversion.Val(dr["emp_code"]));
                            obj.objEmployee.GradeId = Convert.ToInt32(Microsoft.VisualBasic.Conversion.Val(dr["GradeId"]));
                            obj.mnth_year = Convert.ToInt32(Microsoft.VisualBasic.Conversion.Val(dr["mnth_year"]));
                            objList.Add(obj);
                        }
                    }
                    dr.Close();
                }
                return objList;
            }
            catch (Exception ex)
            {
                Type myType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Can not fetch BatchTrans list.", ex, myType, ExceptionHandler.ExceptionType.ErrorLog);
                return null;
            }
            finally
            {
                if (dr != null)
                {
                    if (!dr.IsClosed)
                    {
                        dr.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Returns BatchTrans rows of every batch. Errors are already logged and turned into null
        /// inside the called overload.
        /// </summary>
        public List<BatchTrans> GetBatchTransList()
        {
            try
            {
                return GetBatchTransList(0); 
                    }
            catch (Exception ex)
            {
                Type myType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Can not fetch BatchTrans list.", ex, myType, ExceptionHandler.ExceptionType.ErrorLog);
                return null;
            }
        }

        /// <summary>
        /// Inserts one BatchTrans row through the database object passed in, which in Save is the
        /// object holding the transaction. Returns ExecTrans's result. On an exception it rolls
        /// back that object's transaction and returns -1.
        /// </summary>
        int SaveBatchTrans(BatchTrans objBatchTrans, IDatabase objDB)
        {

            try
            {
                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();
                sb.Append(" Insert into BatchTrans( ");
                sb.Append(" emp_code, mnth_year, BatchId ) ");
                sb.Append(" values ( ");
                sb.Append(" ? , ? , ?  ) ");

                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@emp_code", OleDbType.Integer).Value = objBatchTrans.objEmployee.emp_code;
                mCmd1.Parameters.Add("@mnth_year", OleDbType.Integer).Value = objBatchTrans.mnth_year;
                mCmd1.Parameters.Add("@BatchId", OleDbType.Integer).Value = objBatchTrans.BatchId;
                return objDB.ExecTrans(mCmd1.CommandText, mCmd1.Parameters);
            }
            catch (Exception ex)
            {
                objDB.RollbackTrans(true);
                Type myType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot save BatchTrans.", ex, myType, ExceptionHandler.ExceptionType.ErrorLog);
                return -1;
            }
        }

        /// <summary>
        /// Removes a batch's employee rows through the caller's transaction object. Save uses it
        /// before rewriting the list, and Delete uses it before removing the header. Returns the
        /// final delete's ExecTrans result, or -1 on an exception; callers treat any negative value
        /// as failure.
        /// </summary>
        int DeleteBatchTrans(int batchId, IDatabase objDBTrans)
        {
            try
            {
                DBCommon.GetCommand(ref mCmd1);
                // Rows with batchid 0 belong to no batch. If any exist, they are removed first and
                // the removal is written to the log, on every call whatever batchId is.
                if (IsBatchTransExists(0, objDBTrans))
                {
                    sb = new StringBuilder();
                    sb.Append(" Delete from BatchTrans ");
                    sb.Append(" where batchid = 0 ");

                    mCmd1.CommandText = sb.ToString();
                    
                    objDBTrans.ExecTrans(mCmd1.CommandText, mCmd1.Parameters);

                    ExceptionHandler.ExceptionLog("Found records whose batchid are zero so those record deleted from BatchTrans.", null, null, ExceptionHandler.ExceptionType.ErrorLog);
                }

                sb = new StringBuilder();
                mCmd1.Parameters.Clear();
                // 1=2 leaves nothing deleted unless a positive batchId turns it into 1=1. For
                // example, batchId 0 deletes nothing here, while batchId 7 gives "Where 1=1 AND
                // batchid = ?" with 7 bound.
                sb.Append(" Delete from BatchTrans Where 1=2 ");

                if (batchId > 0)
                {
                    sb = sb.Replace("2", "1");
                    sb.Append(" AND  batchid = ?");
                    mCmd1.Parameters.Add("@batchid", OleDbType.Integer).Value = batchId;
                }

                mCmd1.CommandText = sb.ToString();
                return objDBTrans.ExecTrans(mCmd1.CommandText, mCmd1.Parameters);
            }
            catch (Exception ex)
            {
                Type myType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot delete BatchTrans.", ex, myType, ExceptionHandler.ExceptionType.ErrorLog);
                return -1;
            }
        }

        /// <summary>
        /// Tells whether any BatchTrans row has this batch id. It returns false both for none and
        /// on failure.
        /// </summary>
        public bool IsBatchTransExists(int batchId, IDatabase objDBTrans)
        {
            Boolean result = false;
            try
            {
                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();
                sb.Append(" Select batchid from BatchTrans ");
                sb.Append(" Where batchId = ? ");

                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@batchId", OleDbType.Integer).Value = batchId;
                // Inside a transaction the check runs through the caller's object, so it works
                // with the same connection as the deletes that follow it.
                if (objDBTrans != null)
                {
                    dr = objDBTrans.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                }
                else
                {
                    dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                }
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        while (dr.Read())
                        {
                            result = true;
                        }
                    }
                    dr.Close();
                }
                return result;
            }
            catch (Exception ex)
            {
                Type myType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot find record of batchtrans.", ex, myType, ExceptionHandler.ExceptionType.ErrorLog);
                return false;
            }
        }

        /// <summary>
        /// Returns stage rows of every batch, because a batch id of 0 drops the filter.
        /// </summary>
        public List<SalaryProgress> GetSalaryProgressList()
        {
            return GetSalaryProgressList(0);
        }

        /// <summary>
        /// Returns all stage rows of one batch, or of every batch when batchId is 0 or less, and
        /// null when none are found. A NULL LastModified becomes DateTime.MinValue, which the save
        /// and update methods turn back into NULL when they write.
        /// </summary>
        public List<SalaryProgress> GetSalaryProgressList(int batchId)
        {
            
            DbDataReader dr = null;
            DBCommon.GetCommand(ref mCmd1);
            sb = new StringBuilder();
            List<SalaryProgress> objList = null;
            try
            {
                //get query
                sb.Append(" SELECT  ");
                sb.Append(" BatchId,ProcessStage,ProcessName, ");
                sb.Append(" ProcessStatus,UserId,LastModified ");
                sb.Append(" FROM SalaryProgressMast ");
                sb.Append(" WHERE 1=1 ");
                //end
                mCmd1.Parameters.Clear();
                if (batchId > 0)
                {
                    sb.Append(" AND BatchId = ? ");
                    mCmd1.Parameters.Add("@BatchId", OleDbType.Integer).Value = batchId;
                }
                mCmd1.CommandText = sb.ToString();
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        objList = new List<SalaryProgress>();
                        while (dr.Read())
                        {
                            SalaryProgress obj = new SalaryProgress();
                            obj.BatchId = Convert.ToInt32(Microsoft.VisualBasic.Conversion.Val(dr["BatchId"]));
                            obj.ProcessStage = Convert.ToInt32(Microsoft.VisualBasic.Conversion.Val(dr["ProcessStage"]));
                            obj.ProcessName = Convert.ToString(dr["ProcessName"]);
                            obj.ProcessStatus = Convert.ToByte(Microsoft.VisualBasic.Conversion.Val(dr["ProcessStatus"]));
                            obj.UserId = Convert.ToInt32(Microsoft.VisualBasic.Conversion.Val(dr["UserId"]));
                            obj.LastModified = Convert.ToDateTime(dr["LastModified"] == DBNull.Value ? null : dr["LastModified"]);
                            objList.Add(obj);
                        }
                    }
                    dr.Close();
                }
                return objList;
            }
            catch (Exception ex)
            {
                Type myType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Can not fetch SalaryProgressMast list.", ex, myType, ExceptionHandler.ExceptionType.ErrorLog);
                return null;
            }
            finally
            {
                if (dr != null)
                {
                    if (!dr.IsClosed) dr.Close();
                }
            }
        }

        /// <summary>
        /// Writes one stage row through the database object passed in. A BatchId of 0 on the row
        /// means a new row: it is inserted and takes its id from objBatchMast, so Save must fill
        /// Batchid before calling. A non-zero BatchId updates instead.
        /// </summary>
        public int SaveSalaryProgress(SalaryProgress obj, BatchMast objBatchMast, IDatabase objDB)
        {

            try
            {
                DBCommon.GetCommand(ref mCmd1);
                StringBuilder strSQL = new StringBuilder();
                // The BatchId copied here is bound last, for both the insert column and the
                // update's WHERE marker.
                if (obj.BatchId == 0)
                {
                    strSQL.Append(" Insert into SalaryProgressMast( ");
                    strSQL.Append(" ProcessStage, ProcessName, ProcessStatus, UserId");
                    strSQL.Append(", LastModified, BatchId ) ");
                    strSQL.Append(" values ( ");
                    strSQL.Append(" ? , ? , ? , ? ");
                    strSQL.Append(", ? , ?  ) ");
                    obj.BatchId = objBatchMast.Batchid;
                }
                else
                {
                    // The WHERE clause matches on BatchId alone, so the given stage, name and
                    // status are written into every SalaryProgressMast row of that batch.
                    strSQL.Append(" Update SalaryProgressMast Set  ");
                    strSQL.Append(" ProcessStage = ?, ProcessName = ?, ProcessStatus = ?, UserId = ?");
                    strSQL.Append(", LastModified = ? ");
                    strSQL.Append(" Where BatchId = ?  ");
                }

                mCmd1.CommandText = strSQL.ToString();
                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@ProcessStage", OleDbType.Integer).Value = obj.ProcessStage;
                mCmd1.Parameters.Add("@ProcessName", OleDbType.VarChar).Value = obj.ProcessName;
                mCmd1.Parameters.Add("@ProcessStatus", OleDbType.TinyInt).Value = obj.ProcessStatus;
                // The user comes from the identity given to the constructor, not from obj.UserId.
                mCmd1.Parameters.Add("@UserId", OleDbType.Integer).Value = objSpineUserIdentity.UserId;
                if (obj.LastModified == DateTime.MinValue)
                {
                    mCmd1.Parameters.Add("@LastModified", OleDbType.DBDate).Value = DBNull.Value;
                }
                else
                {
                    mCmd1.Parameters.Add("@LastModified", OleDbType.DBDate).Value = obj.LastModified;
                }
                mCmd1.Parameters.Add("@BatchId", OleDbType.Integer).Value = obj.BatchId;

                return objDB.ExecTrans(mCmd1.CommandText, mCmd1.Parameters);
            }
            catch (Exception ex)
            {
                objDB.RollbackTrans(true);
                Type myType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot save SalaryProgressMast.", ex, myType, ExceptionHandler.ExceptionType.ErrorLog);
                return -1;
            }
        }

        /// <summary>
        /// Removes every stage row of one batch through the caller's transaction object. The same
        /// 1=2 guard means a batchId of 0 or less deletes nothing. Returns ExecTrans's result, or
        /// -1 on an exception.
        /// </summary>
        int DeleteSalaryProgress(int batchId, IDatabase objDBTrans)
        {
            try
            {

                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();
                sb.Append(" Delete from SalaryProgressMast Where 1=2 ");
                mCmd1.Parameters.Clear();
                if (batchId > 0)
                {
                    sb = sb.Replace("2", "1");
                    sb.Append(" AND  batchid = ?");
                    mCmd1.Parameters.Add("@batchid", OleDbType.Integer).Value = batchId;
                }

                mCmd1.CommandText = sb.ToString();
                return objDBTrans.ExecTrans(mCmd1.CommandText, mCmd1.Parameters);
            }
            catch (Exception ex)
            {
                Type myType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot delete SalaryProgressMast.", ex, myType, ExceptionHandler.ExceptionType.ErrorLog);
                return -1;
            }
        }

        /// <summary>
        /// Sets status, user and time on the stage row matched by BatchId and ProcessStage. With a
        /// caller's object it runs through ExecTrans in that transaction. With null it uses objDB's
        /// ExecNonQuery, outside any transaction begun here. Returns that call's result, or -1 on
        /// an exception.
        /// </summary>
        public int UpdateSalaryProgressTrans(SalaryProgress obj, IDatabase objDBTrans)
        {
            try
            {
                int returnValue = 0;
                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();
                sb.Append(" Update SalaryProgressMast SET ProcessStatus = ?, UserId = ?, LastModified = ? ");
                sb.Append(" Where BatchId = ? AND ProcessStage = ? ");

                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@ProcessStatus", OleDbType.TinyInt).Value = obj.ProcessStatus;
                mCmd1.Parameters.Add("@UserId", OleDbType.Integer).Value = objSpineUserIdentity.UserId;
                // Both a null and a MinValue timestamp are stored as NULL.
                if(obj.LastModified == null || obj.LastModified == DateTime.MinValue)
                {
                    mCmd1.Parameters.Add("@LastModified", OleDbType.DBDate).Value = DBNull.Value;
                }
                else
                {
                    mCmd1.Parameters.Add("@LastModified", OleDbType.DBDate).Value = obj.LastModified;
                }
                

                if (obj.BatchId > 0)
                {
                    mCmd1.Parameters.Add("@batchid", OleDbType.Integer).Value = obj.BatchId;
                }

                if (obj.ProcessStage > 0)
                {
                    mCmd1.Parameters.Add("@ProcessStage", OleDbType.Integer).Value = obj.ProcessStage;
                }

                // Choosing the executor by objDBTrans is what lets UpdateSalaryProgress(List)
                // group many rows under one transaction.
                if (objDBTrans != null)
                {
                    returnValue = objDBTrans.ExecTrans(mCmd1.CommandText, mCmd1.Parameters);
                }
                else
                {
                    returnValue = objDB.ExecNonQuery(mCmd1.CommandText, mCmd1.Parameters);
                }

                return returnValue;
            }
            catch (Exception ex)
            {
                Type myType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot delete SalaryProgressMast.", ex, myType, ExceptionHandler.ExceptionType.ErrorLog);
                return -1;
            }
        }

        /// <summary>
        /// Runs a single update outside any transaction begun here.
        /// </summary>
        public int UpdateSalaryProgress(SalaryProgress obj)
        {
            try
            {
                return UpdateSalaryProgressTrans(obj, null);
            }
            catch (Exception ex)
            {
                Type myType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot delete SalaryProgressMast.", ex, myType, ExceptionHandler.ExceptionType.ErrorLog);
                return -1;
            }
        }

        /// <summary>
        /// Applies every item in one transaction. For example, with three items where the second
        /// returns -1, the loop stops, the third never runs, and all changes are rolled back,
        /// returning -1. An empty list commits nothing and returns 0. Otherwise the last item's
        /// result is returned.
        /// </summary>
        public int UpdateSalaryProgress(List<SalaryProgress> lstSalaryProgress)
        {
            int iRetval = 0;
            try
            {
                objDB.BeginTrans();
                // Passing objDB as the transaction object sends each update through ExecTrans
                // within the transaction begun just above.
                foreach (var item in lstSalaryProgress)
                {
                    iRetval = UpdateSalaryProgressTrans(item, objDB);
                    if (iRetval < 0)
                    {
                        break;
                    }
                }

                // A negative value can only be left by the failing item, because the loop breaks
                // on it.
                if (iRetval < 0)
                {
                    objDB.RollbackTrans(true);
                }
                else
                {
                    objDB.CommitTrans(true);
                }

                return iRetval;
            }
            catch (Exception ex)
            {
                objDB.RollbackTrans(true);
                Type myType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot delete SalaryProgressMast.", ex, myType, ExceptionHandler.ExceptionType.ErrorLog);
                return -1;
            }
        }

        /// <summary>
        /// Like UpdateSalaryProgressTrans, but ProcessName is also part of the match, and all three
        /// keys are always bound. Only the row with this batch, stage and name changes.
        /// </summary>
        public int UpdateSalaryProgressTransByName(SalaryProgress obj, IDatabase objDBTrans)
        {
            try
            {
                int returnValue = 0;
                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();
                sb.Append(" Update SalaryProgressMast SET ProcessStatus = ?, UserId = ?, LastModified = ? ");
                sb.Append(" Where BatchId = ? AND ProcessStage = ? AND ProcessName = ? ");

                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@ProcessStatus", OleDbType.TinyInt).Value = obj.ProcessStatus;
                mCmd1.Parameters.Add("@UserId", OleDbType.Integer).Value = objSpineUserIdentity.UserId;
                if (obj.LastModified == null || obj.LastModified == DateTime.MinValue)
                {
                    mCmd1.Parameters.Add("@LastModified", OleDbType.DBDate).Value = DBNull.Value;
                }
                else
                {
                    mCmd1.Parameters.Add("@LastModified", OleDbType.DBDate).Value = obj.LastModified;
                }
                mCmd1.Parameters.Add("@batchid", OleDbType.Integer).Value = obj.BatchId;
                mCmd1.Parameters.Add("@ProcessStage", OleDbType.Integer).Value = obj.ProcessStage;
                mCmd1.Parameters.Add("@ProcessName", OleDbType.VarChar).Value = obj.ProcessName;

                if (objDBTrans != null)
                {
                    returnValue = objDBTrans.ExecTrans(mCmd1.CommandText, mCmd1.Parameters);
                }
                else
                {
                    returnValue = objDB.ExecNonQuery(mCmd1.CommandText, mCmd1.Parameters);
                }

                return returnValue;
            }
            catch (Exception ex)
            {
                Type myType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot delete SalaryProgressMast.", ex, myType, ExceptionHandler.ExceptionType.ErrorLog);
                return -1;
            }
        }

        /// <summary>
        /// Runs the name-matched update outside any transaction begun here.
        /// </summary>
        public int UpdateSalaryProgressTransByName(SalaryProgress obj)
        {
            try
            {
                return UpdateSalaryProgressTransByName(obj, null);
            }
            catch (Exception ex)
            {
                Type myType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot delete SalaryProgressMast.", ex, myType, ExceptionHandler.ExceptionType.ErrorLog);
                return -1;
            }
        }

        /// <summary>
        /// Tells whether the month already has a batch of the given type. It returns false both for
        /// none and on error.
        /// </summary>
        public Boolean IsBatchExists(int mnth_year, Byte BatchFor = 0)
        {
            Boolean result = false;
            try
            {
                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();
                sb.Append(" Select batchid from batchmast ");
                sb.Append(" Where mnth_year = ? ");
                // As in GetItem, only two types are told apart. For example, BatchFor 2 is checked
                // as BatchFor 1.
                if (BatchFor == 0)
                {
                    sb.Append(" AND BatchFor = 0 ");
                }
                else
                {
                    sb.Append(" AND BatchFor = 1 ");
                }

                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@mnth_year", OleDbType.Integer).Value = mnth_year;
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        while (dr.Read())
                        {
                            result = true;
                        }
                    }
                    dr.Close();
                }
                return result;
            }
            catch (Exception ex)
            {
                Type myType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot find record of batchmast.", ex, myType, ExceptionHandler.ExceptionType.ErrorLog);
                return false;
            }
        }

        /// <summary>
        /// Overwrites Emp_codes of one batch outside any transaction and returns ExecNonQuery's
        /// result, or -1 on failure. An empty string is stored as given, not turned into NULL as
        /// Save does.
        /// </summary>
        public int SaveBatchEmpCode(int batchId, string Emp_codes)
        {
            try
            {
                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();
                mCmd1.Parameters.Clear();
                sb.Append(" Update BatchMast Set  ");
                sb.Append(" Emp_codes = ? ");
                sb.Append(" Where Batchid = ?  ");
                mCmd1.Parameters.Clear();
                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Add("@Emp_codes", OleDbType.VarChar).Value = Emp_codes;
                mCmd1.Parameters.Add("@Batchid", OleDbType.Integer).Value = batchId;
                return objDB.ExecNonQuery(mCmd1.CommandText, mCmd1.Parameters);
            }
            catch (Exception ex)
            {
                Type myType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot update Emp_code in batchmast.", ex, myType, ExceptionHandler.ExceptionType.ErrorLog);
                return -1;
            }
        }

        #region BatchCode
        /// <summary>
        /// Null or empty codes pass, because Convert.ToString(null) gives String.Empty. Any other
        /// code passes only if every character is in the pattern's class.
        /// </summary>
        public Boolean ValidateBatchCode(string BatchCode)
        {
            Boolean isValid = true;
            // Anchored at both ends with *, so the whole string must consist of allowed
            // characters, with any length.
            Regex STR = new Regex(@"^[A-Za-z0-9-~`!#$^*})({\]=:;?|.,\['+s_@]*$");
            if (Convert.ToString(BatchCode) != String.Empty)
            {
                if (!STR.IsMatch(BatchCode))
                {
                    isValid = false;
                }
            }
            return isValid;
        }
        #endregion

        #region Batch For Arrear
        /// <summary>
        /// Returns the earliest arrear (SupType 'A') month of a batch and puts the latest into
        /// to_mnth_year. A batchId of 0 or less takes the range across all arrear rows. It returns
        /// 0 on failure, and to_mnth_year is then left unchanged.
        /// </summary>
        public int GetBatchMnthYearForArrear(int batchId, ref int to_mnth_year)
        {
            try
            {
                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();
                mCmd1.Parameters.Clear();
                int retValue = 0;

                //get query
                sb.Append(" SELECT  MIN(mnth_year) from_mnth_year, MAX(mnth_year) to_mnth_year ");
                sb.Append(" FROM suplimen ");
                sb.Append(" WHERE SupType = 'A' ");

                // Aggregates with no GROUP BY always produce one row, so the HasRows branch below
                // is taken even when nothing matches.
                if (batchId > 0)
                {
                    sb.Append(" AND Batchid = ?");
                    mCmd1.Parameters.Add("@batchid", OleDbType.Integer).Value = batchId;
                }
                mCmd1.CommandText = sb.ToString();
                dr = objDB.ExecReader(mCmd1.CommandText, (mCmd1.Parameters));
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        dr.Read();
                        // The minimum is the return value and the maximum goes out through the ref
                        // argument.
                        retValue = Convert.ToInt32(Microsoft.VisualBasic.Conversion.Val(dr["from_mnth_year"]));
                        to_mnth_year = Convert.ToInt32(Microsoft.VisualBasic.Conversion.Val(dr["to_mnth_year"]));
                    }

                    dr.Close();
                }
                return retValue;
            }
            catch (Exception ex)
            {
                Type myType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Can not fetch GetBatchMnthYearForArrear.", ex, myType, ExceptionHandler.ExceptionType.ErrorLog);
                return 0;
            }
            finally
            {
                if (dr != null)
                {
                    if (!dr.IsClosed)
                    {
                        dr.Close();
                    }
                }

            }
        }

        /// <summary>
        /// Same as GetBatchMnthYearForArrear, but covers both supplementary and arrear rows and
        /// accepts several batch ids at once.
        /// </summary>
        public int GetMultiBatchMnthYear(string batchIds, ref int to_mnth_year)
        {
            try
            {
                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();
                mCmd1.Parameters.Clear();
                int retValue = 0;

                //get query
                sb.Append(" SELECT  MIN(mnth_year) from_mnth_year, MAX(mnth_year) to_mnth_year ");
                sb.Append(" FROM suplimen ");
                sb.Append(" WHERE SupType in ('S','A') ");

                // The comma list passes through ToIdList, so a non-numeric entry throws and the
                // method returns 0. An empty string drops the filter and uses every row.
                if (!String.IsNullOrEmpty(batchIds))
                {
                    sb.Append(" AND Batchid in ("+ToIdList(batchIds)+")");
                }
                mCmd1.CommandText = sb.ToString();
                dr = objDB.ExecReader(mCmd1.CommandText, (mCmd1.Parameters));
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        dr.Read();
                        retValue = Convert.ToInt32(Microsoft.VisualBasic.Conversion.Val(dr["from_mnth_year"]));
                        to_mnth_year = Convert.ToInt32(Microsoft.VisualBasic.Conversion.Val(dr["to_mnth_year"]));
                    }

                    dr.Close();
                }
                return retValue;
            }
            catch (Exception ex)
            {
                Type myType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Can not fetch GetMultiBatchMnthYear.", ex, myType, ExceptionHandler.ExceptionType.ErrorLog);
                return 0;
            }
            finally
            {
                if (dr != null)
                {
                    if (!dr.IsClosed)
                    {
                        dr.Close();
                    }
                }

            }
        }
        #endregion

        /// <summary>
        /// Moves the joining, promotion and confirmation dates of not-joined employees. Failures
        /// are logged and swallowed, and no result is returned, so callers cannot see whether it
        /// worked.
        /// </summary>
        public void UpdateJoinDateOfNotJoinedEmployee(DateTime do_Join, DateTime do_cm, DateTime dtTo)
        {
            try
            {
                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();
                mCmd1.Parameters.Clear();

                sb.Append(" UPDATE empinfo SET do_join = ?, dt_promot = ?, date_cm = ? ");
                // Only status 'N' employees whose current join date is no later than dtTo and
                // whose resign date is after the new join date are touched.
                sb.Append(" WHERE EmpStatus = 'N' AND do_join <=  ? AND do_resign > ? ");
                

                // The parameter order follows the markers: new join date, promotion date (the same
                // value), confirmation date, then dtTo and the new join date again for the WHERE
                // tests.
                mCmd1.Parameters.Add("@do_join", OleDbType.Date).Value = do_Join;
                mCmd1.Parameters.Add("@dt_promot", OleDbType.Date).Value = do_Join;
                mCmd1.Parameters.Add("@date_cm", OleDbType.Date).Value = do_cm;
                mCmd1.Parameters.Add("@monthLastDate", OleDbType.Date).Value = dtTo;
                mCmd1.Parameters.Add("@do_join1", OleDbType.Date).Value = do_Join;


                mCmd1.CommandText = sb.ToString();
                objDB.ExecNonQuery(mCmd1.CommandText, mCmd1.Parameters);
                
            }
            catch (Exception ex)
            {
                Type myType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Can not update JoinDateOfNotJoinedEmployee.", ex, myType, ExceptionHandler.ExceptionType.ErrorLog);
               
            }
            
        }


        #region BatchAccessRight

        /// <summary>
        /// Tells whether the current user may work on the batch with this GU_BatchId. It is false
        /// when the batch does not exist.
        /// </summary>
        public Boolean CheckBatchAccessRight(string GU_BatchId)
        {
            Boolean ret = false;
            DBCommon.GetCommand(ref mCmd1);
            sb = new StringBuilder();
            try
            {
                mCmd1.Parameters.Clear();
                sb.Append(" select 1 from batchmast ");
                sb.Append(" Where GU_BatchId = ?  ");
                mCmd1.Parameters.Add("@GU_BatchId", OleDbType.VarChar).Value = GU_BatchId;

                // A user named "super" in any letter case passes for every existing batch.
                // Everyone else passes only for batches whose userid equals their own UserId.
                if (objSpineUserIdentity.UserName.ToLower() != "super")
                {
                    sb.Append(" and userid = ? ");
                    mCmd1.Parameters.Add("@UserId", OleDbType.VarChar).Value = objSpineUserIdentity.UserId;
                }

                dr = objDB.ExecReader(sb.ToString(), mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        dr.Read();
                        ret = true;
                        dr.Close();
                    }
                }
            }
            catch (Exception)
            {
                // Any exception, for example a null identity or UserName, gives false without
                // being logged.
                ret = false;
            }
            finally
            {
                if (dr != null)
                {
                    if (!dr.IsClosed)
                    {
                        dr.Close();
                    }
                }
            }
            return ret;
        }

        #endregion

        /// <summary>
        /// Tells whether BatchCode is already used. A BatchId of 0 checks all batches, as for a new
        /// batch. Otherwise the batch itself is excluded, so a batch may keep its own code when
        /// re-saved. It returns false on failure.
        /// </summary>
        public bool IsBatchCodeExist(string BatchCode, int BatchId)
        {
            Boolean result = false;
            try
            {


                // The new-batch check is done entirely by DBCommon.IsRecordExist with the stored
                // connection value.
                if (BatchId == 0)
                {
                    result = DBCommon.IsRecordExist<string>("BatchMast", "BatchCode", this.mProvider, BatchCode, OleDbType.VarChar);
                }
                else
                {
                    DBCommon.GetCommand(ref mCmd1);
                    sb = new StringBuilder();
                    sb.Append(" Select batchid from batchmast ");
                    sb.Append(" Where BatchCode = ? ");
                    // Excluding the batch's own id is what lets an unchanged code pass validation
                    // when the batch is updated.
                    sb.Append(" AND BatchID <> ? ");

                    mCmd1.CommandText = sb.ToString();
                    mCmd1.Parameters.Clear();
                    mCmd1.Parameters.Add("@BatchCode", OleDbType.VarChar).Value = BatchCode;
                    mCmd1.Parameters.Add("@BatchID", OleDbType.Integer).Value = BatchId;
                    dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                    if (dr != null)
                    {
                        if (dr.HasRows)
                        {
                            while (dr.Read())
                            {
                                result = true;
                            }
                        }
                        dr.Close();
                    }
                }
                
                return result;
            }
            catch (Exception ex)
            {
                Type myType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot find record while executing IsBatchCodeExist Method.", ex, myType, ExceptionHandler.ExceptionType.ErrorLog);
                return false;
            }
        }

        /// <summary>
        /// Delegates the GU_BatchId existence check to DBCommon.IsRecordExist. It returns false on
        /// failure.
        /// </summary>
        public bool IsGuidExist(string GU_BatchId)
        {
            try
            {
                return DBCommon.IsRecordExist<string>("BatchMast", "GU_BatchId", this.mProvider, GU_BatchId, OleDbType.VarChar);
            }
            catch (Exception ex)
            {
                Type myType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot find record while executing IsGU_BatchIdExist Method.", ex, myType, ExceptionHandler.ExceptionType.ErrorLog);
                return false;
            }
        }

        /// <summary>
        /// Lists regular batches of a month that have at least one stage row not in status 3.
        /// DISTINCT lists a batch once even when several of its stages qualify. Returns null when
        /// none are found or on error.
        /// </summary>
        public List<BatchMast> GetStuckBatchList(int mnth_year)
        {
            DBCommon.GetCommand(ref mCmd1);
            sb = new StringBuilder();
            List<BatchMast> objList = null;
            BatchMast item = null;
            try
            {
                //get query
                sb.Append(" SELECT DISTINCT BatchMast.Batchid, BatchCode ");
                sb.Append(" FROM BatchMast ");
                sb.Append(" LEFT JOIN SalaryProgressMast ");
                sb.Append(" ON BatchMast.Batchid = SalaryProgressMast.BatchId ");
                // Putting this test in WHERE means batches with no SalaryProgressMast row drop
                // out: the left join leaves NULL there, and NULL <> 3 is not true.
                sb.Append(" WHERE SalaryProgressMast.ProcessStatus <> 3 ");
                sb.Append(" AND mnth_year = ? ");
                sb.Append(" AND BatchFor = 0 ");
                //end

                mCmd1.Parameters.Clear();

                mCmd1.Parameters.Add("@mnth_year", OleDbType.Integer).Value = mnth_year;

                mCmd1.CommandText = sb.ToString();
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        objList = new List<BatchMast>();
                        while (dr.Read())
                        {
                            item = new BatchMast();
                            item.Batchid = Convert.ToInt32(Microsoft.VisualBasic.Conversion.Val(dr["Batchid"]));
                            item.BatchCode = Convert.ToString(dr["BatchCode"]);
                            objList.Add(item);
                        }
                    }
                    dr.Close();
                }
                return objList;
            }
            catch (Exception ex)
            {
                Type myType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Can not fetch BatchMast list.", ex, myType, ExceptionHandler.ExceptionType.ErrorLog);
                return null;
            }
            finally
            {
                if (dr != null)
                {
                    if (!dr.IsClosed)
                    {
                        dr.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Clears leftovers for one batch so its employees can be processed again. It deletes
        /// Atten_Basket and BatchTrans rows of the month for employees who have no atten row paid
        /// in that month. It returns true when both deletes ran, and false with ErrMsg set on an
        /// exception.
        /// </summary>
        public bool RunSalaryBatchStuckUtility(int monthYear, string batchCode, ref string ErrMsg)
        {
            try
            {
                // batchCode is parsed as the numeric batch id. Text that is not a whole number
                // throws and ends in the catch block.
                int batchId = Convert.ToInt32(batchCode);

                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();

                //delete from Atten_Basket  
                sb.Append(" Delete FROM Atten_Basket ");
                // Atten_Basket rows are matched by PaidIn. Rows with batch id 0 are removed along
                // with the named batch's rows.
                sb.Append(" WHERE PaidIn = ? ");
                sb.Append(" AND  ");
                sb.Append(" batchid IN (0,?) ");
                sb.Append(" AND  ");
                sb.Append(" emp_code not in (Select emp_code from atten WHERE PaidIn = ?)  ");


                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@PaidIn1", OleDbType.Integer).Value = monthYear;
                mCmd1.Parameters.Add("@BatchId", OleDbType.Integer).Value = batchId;
                mCmd1.Parameters.Add("@PaidIn2", OleDbType.Integer).Value = monthYear;

                objDB.ExecNonQuery(mCmd1.CommandText, mCmd1.Parameters);

                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();

                // BatchTrans rows are matched by mnth_year and only for the given batch. The atten
                // test is the same as in the delete above, so both tables lose the same employees.
                sb.Append(" Delete FROM BatchTrans ");
                sb.Append(" WHERE mnth_year = ? ");
                sb.Append(" AND BatchId IN (?) ");
                sb.Append(" AND  ");
                sb.Append(" emp_code not in (Select emp_code from atten WHERE PaidIn = ?)  ");
                
                mCmd1.CommandText = sb.ToString();

                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@MonthYear", OleDbType.Integer).Value = monthYear;
                mCmd1.Parameters.Add("@BatchId", OleDbType.Integer).Value = batchId;
                mCmd1.Parameters.Add("@MonthYear1", OleDbType.Integer).Value = monthYear;

                objDB.ExecNonQuery(mCmd1.CommandText, mCmd1.Parameters);

                return true;
            }
            catch (Exception ex)
            {
                Type myType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot execute RunUtility method", ex, myType, ExceptionHandler.ExceptionType.ErrorLog);
                ErrMsg = "Error in execution of this utility : salary batch gets stuck at the Salary Slip Save stage.";
                return false;
            }
        }

        /// <summary>
        /// Tells whether RunSalaryBatchStuckUtility has anything to remove: true when the batch has
        /// at least one employee in the month with no atten row paid in that month. It has no catch
        /// block, so a non-numeric batchCode or a database error reaches the caller.
        /// </summary>
        public bool IsBatchStuckTransRecordExists(int monthYear, string batchCode)
        {
            int batchId = Convert.ToInt32(batchCode);

            DBCommon.GetCommand(ref mCmd1);
            sb = new StringBuilder();
            sb.Append(" SELECT TOP 1 emp_code ");
            sb.Append(" FROM BatchTrans ");
            sb.Append(" WHERE mnth_year = ? ");
            sb.Append(" AND BatchId = ? ");
            sb.Append(" AND emp_code NOT IN ");
            sb.Append(" (SELECT emp_code FROM atten WHERE PaidIn = ?) ");

            mCmd1.CommandText = sb.ToString();
            mCmd1.Parameters.Clear();
            mCmd1.Parameters.Add("@MonthYear", OleDbType.Integer).Value = monthYear;
            mCmd1.Parameters.Add("@BatchId", OleDbType.Integer).Value = batchId;
            mCmd1.Parameters.Add("@MonthYear1", OleDbType.Integer).Value = monthYear;


            dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
            // Only presence matters, so the reader is closed as soon as HasRows has been read. TOP
            // 1 keeps the result to a single row.
            bool retValue = dr.HasRows;
            dr.Close();

            return retValue;
        }

        /// <summary>
        /// Repairs a whole month. It refuses while any batch of the month still has an unfinished
        /// stage. Then it finds every batch whose BatchTrans rows include employees without an
        /// atten row paid in the month, and deletes those employees' Atten_Basket and BatchTrans
        /// rows. It returns false with ErrMsg when it is blocked, has nothing to do, or fails.
        /// </summary>
        public bool RunEmployeeSalarySlipNotReflectedUtility(int monthYear, ref string ErrMsg)
        {
            try
            {
                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();

                // The pre-check counts any stage row whose status is not 3 in any batch of the
                // month.
                sb.Append(" SELECT 1 ");
                sb.Append(" FROM SalaryProgressMast ");
                sb.Append(" WHERE batchid IN ");
                sb.Append(" (SELECT batchid FROM BatchMast WHERE mnth_year = ?) ");
                sb.Append(" AND ProcessStatus <> 3 ");


                mCmd1.CommandText = sb.ToString();

                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@mnth_year", OleDbType.Integer).Value = monthYear;

                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null && dr.HasRows)
                {
                    ErrMsg = "Some salary batches are still pending or in process. Please complete all batch processes before running this utility.";
                    return false;
                }

                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();

                // These are the batches that the two deletes below are limited to.
                sb.Append(" SELECT DISTINCT batchid ");
                sb.Append(" FROM BatchTrans ");
                sb.Append(" WHERE mnth_year = ? ");
                sb.Append(" AND emp_code NOT IN ");
                sb.Append(" (SELECT emp_code FROM atten WHERE PaidIn = ?) ");

                mCmd1.CommandText = sb.ToString();

                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@mnth_year", OleDbType.Integer).Value = monthYear;
                mCmd1.Parameters.Add("@PaidIn", OleDbType.Integer).Value = monthYear;

                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                List<int> batchIds = new List<int>();
                if (dr != null)
                {
                    while (dr.Read())
                    {
                        batchIds.Add(Convert.ToInt32(dr["batchid"]));
                    }
                }
                // When no batch qualifies, nothing is deleted and the caller receives an
                // explanatory message instead of success.
                if (batchIds.Count == 0)
                {
                    ErrMsg = "No employees were found whose salary process details are missing from the Salary Register or Salary Slip.";
                    return false;
                }

                // The ids come from Convert.ToInt32 on database values, so the joined text holds
                // only integers. For example, ids 5 and 8 give "5,8".
                string commaSepBatchIds = string.Join(",", batchIds);

                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();

                // Continuing the example, the Atten_Basket filter becomes "batchid IN (0,5,8)".
                // Unassigned rows with batch id 0 are cleared together with those of the affected
                // batches.
                sb.Append(" DELETE FROM Atten_Basket ");
                sb.Append(" WHERE PaidIn = ? ");
                sb.Append(" AND emp_code NOT IN ");
                sb.Append(" (SELECT emp_code FROM atten WHERE PaidIn = ?) ");
                sb.Append(" AND batchid IN (0," + commaSepBatchIds + ") ");


                mCmd1.CommandText = sb.ToString();

                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@PaidIn1", OleDbType.Integer).Value = monthYear;
                mCmd1.Parameters.Add("@PaidIn2", OleDbType.Integer).Value = monthYear;

                objDB.ExecNonQuery(mCmd1.CommandText, mCmd1.Parameters);


                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();

                // BatchTrans rows are removed only within the affected batches and without id 0.
                // The month is matched through mnth_year, while atten is matched through PaidIn.
                sb.Append(" DELETE FROM BatchTrans ");
                sb.Append(" WHERE mnth_year = ? ");
                sb.Append(" AND emp_code NOT IN ");
                sb.Append(" (SELECT emp_code FROM atten WHERE PaidIn = ?) ");
                sb.Append(" AND batchid IN (" + commaSepBatchIds + ") ");


                mCmd1.CommandText = sb.ToString();

                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@mnth_year", OleDbType.Integer).Value = monthYear;
                mCmd1.Parameters.Add("@PaidIn", OleDbType.Integer).Value = monthYear;

                objDB.ExecNonQuery(mCmd1.CommandText, mCmd1.Parameters);

                return true;
            }
            catch (Exception ex)
            {
                Type myType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot execute RunEmployeeSalarySlipNotReflectedUtility method.", ex, myType, ExceptionHandler.ExceptionType.ErrorLog);
                ErrMsg = "Error in execution of this utility : employee is not reflected in the Salary Register or Salary Slip.";
                return false;
            }
        }
    }
}
