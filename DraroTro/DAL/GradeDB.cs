/*
 * Reads grade master rows, updates them, and lists employees' grade changes and other field
 * changes, all through an IDatabase that the factory builds from an encoded connection string.
 * Each method builds its SQL in the shared StringBuilder sb and the shared command mCmd1.
 * Positional ? placeholders are bound in the order they appear, the query runs through objDB, and
 * rows come back through the shared reader dr. ReadGrade maps the current row of dr, so it works
 * only after dr.Read() has returned true. Because sb, mCmd1 and dr are instance fields,
 * overlapping calls on one instance would overwrite each other's command and reader. Errors are
 * logged through ExceptionHandler and come back as null or -1 instead of being thrown.
 */
using Microsoft.VisualBasic;
using SylaTec;
using PelriZa;
using PelriZa.Factory;
using SpinePayCommon.BO;
using DraroTro.BO;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.OleDb;

namespace DraroTro.DAL
{
    /// <summary>
    /// Data access for the grade master (empgrade).
    /// </summary>
    public class GradeDB
    {
        /// <summary>
        /// The type name handed to Type.GetType in every catch, so each logged exception is tagged
        /// with this class.
        /// </summary>
        private const string MYNAMESPACE = "DraroTro.DAL.GradeDB";

        /// <summary>
        /// Rebuilt with a new StringBuilder at the start of each query method, so no SQL text
        /// carries over between calls.
        /// </summary>
        System.Text.StringBuilder sb = null;
        PelriZa.Interface.IDatabase objDB = null;

        /// <summary>
        /// Shared by every method and refilled through GetCommand(ref mCmd1); each method clears
        /// its parameters before binding its own.
        /// </summary>
        OleDbCommand mCmd1 = null;
        /// <summary>
        /// The shared reader; each method closes it on success and again in its finally block if an
        /// exception left it open.
        /// </summary>
        System.Data.Common.DbDataReader dr = null;
        string mProvider = "";
        int mGDatabaseType = 0;
        String mCompanyCode = "";
        /// <summary>
        /// Supplies the grade filter in GetList and the standard conditions in the transfer
        /// queries, so results depend on who the identity belongs to.
        /// </summary>
        SpineUserIdentity objSpineUserIdentity = null;

        public GradeDB(String mCompanyCode, SpineUserIdentity objSpineUserIdentity)
        {
            this.mCompanyCode = mCompanyCode;
            this.objSpineUserIdentity = objSpineUserIdentity;
            // The ConnectionStrings indexer returns null for an unknown name, so an unknown
            // company code makes this line throw and no instance is created.
            mProvider = ConfigurationManager.ConnectionStrings[mCompanyCode].ConnectionString;
            mGDatabaseType = GlobalFunctions.SetDatabaseType(ConfigurationManager.ConnectionStrings[mCompanyCode].ProviderName);
            // The factory receives the encoded string; the second constructor expects a string
            // that is already in this form.
            mProvider = GlobalFunctions.EncodeData(mProvider);
            objDB = SpineDatabaseFactory.CreateFactory(mProvider, mGDatabaseType);
        }

        /// <summary>
        /// Works on an already encoded provider string and database type instead of a company code.
        /// </summary>
        public GradeDB(String mProvider, SpineUserIdentity objSpineUserIdentity, int dbType)
        {
            // mCompanyCode stays "" here; nothing else in this class reads it.
            this.mProvider = mProvider;
            this.objSpineUserIdentity = objSpineUserIdentity;
            this.mGDatabaseType = dbType;
            objDB = SpineDatabaseFactory.CreateFactory(mProvider, dbType);
        }

        /// <summary>
        /// One grade; a new Grade with default values when none has this id, null on error.
        /// </summary>
        public Grade GetItem(int GradeId)
        {
            try
            {
                // Starts as a default Grade so that an id with no row returns defaults rather than
                // null; null is kept for errors.
                Grade obj = new Grade();
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                sb = new System.Text.StringBuilder();

                sb.Append(" SELECT GradeId, grade, WklyOff, JVAccCode, JVOppAccCode, TlyBasicName, TlyNetSalName ");
                sb.Append(" FROM empgrade ");
                sb.Append(" WHERE GradeId = ? ");
                mCmd1.CommandText = sb.ToString();
                // Clears any parameters left on the shared command by an earlier call, so the
                // single ? binds to GradeId alone.
                mCmd1.Parameters.Clear();
                // OleDb binds by position, so the name is only a label; the value fills the one ?
                // in the WHERE clause.
                mCmd1.Parameters.Add("@GradeId", OleDbType.Integer).Value = GradeId;

                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    // Only the first row is read; any further rows with the same GradeId are
                    // ignored.
                    if (dr.HasRows)
                    {
                        dr.Read();
                        obj = ReadGrade();
                    }
                    // Closed here on the normal path; the finally block covers paths where an
                    // exception skipped this line.
                    dr.Close();
                }
                return obj;
            }
            catch (Exception ex)
            {
                Type type = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch grade details.", ex, type, ExceptionHandler.ExceptionType.BOL);
                // Null means an error occurred, unlike the default Grade returned when the id is
                // missing.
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
        /// Every grade the user may see (the identity's grade list), by name.
        /// </summary>
        public List<Grade> GetList()
        {
            // Null means no id restriction; it is different from an empty list, which matches no
            // grade.
            return GetList(null);
        }

        /// <summary>
        /// The grades of the given ids (all when the list is null), limited to the grades the user
        /// may see. An empty list when nothing matches, null on error.
        /// </summary>
        public List<Grade> GetList(List<int> lstGradeId)
        {
            try
            {
                List<Grade> objList = new List<Grade>();
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                sb = new System.Text.StringBuilder();
                mCmd1.Parameters.Clear();

                sb.Append(" SELECT GradeId, grade, WklyOff, JVAccCode, JVOppAccCode, TlyBasicName, TlyNetSalName ");
                sb.Append(" FROM empgrade WHERE 1=1 ");
                if (lstGradeId != null)
                {
                    // One placeholder per id; an empty list matches no grade.
                    sb.Append(" AND GradeId IN (0");
                    // With ids {3, 7} the clause becomes IN (0, ?, ?), bound to 3 and 7; the
                    // leading 0 keeps the list valid when there are no ids.
                    foreach (int id in lstGradeId)
                    {
                        sb.Append(", ?");
                        // The name takes its number from the current parameter count, so each id
                        // gets a distinct label: @GradeId0, @GradeId1 and so on.
                        mCmd1.Parameters.Add("@GradeId" + mCmd1.Parameters.Count, OleDbType.Integer).Value = id;
                    }
                    sb.Append(") ");
                }
                // The user's grade filter text is added after the IN clause, so ids that were
                // asked for explicitly are still dropped when they lie outside the identity's
                // grades.
                sb.Append(SpineDBHelper.SpinePayFilters.GetGradeFilter(objSpineUserIdentity, "empgrade"));
                // Sorted by grade name text, not by id.
                sb.Append(" ORDER BY grade ");

                mCmd1.CommandText = sb.ToString();
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        while (dr.Read())
                        {
                            // Each loop pass reads the row that dr.Read() just moved to.
                            objList.Add(ReadGrade());
                        }
                    }
                    dr.Close();
                }
                return objList;
            }
            catch (Exception ex)
            {
                Type type = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch grade list.", ex, type, ExceptionHandler.ExceptionType.BOL);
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
        /// Maps whatever row dr is on; the caller must have moved dr to a row first.
        /// </summary>
        private Grade ReadGrade()
        {
            Grade obj = new Grade();
            // DBNull + "" gives "", and Val("") is 0, so a null id becomes 0; Val also keeps only
            // the leading number, so "12abc" becomes 12.
            obj.GradeId = Convert.ToInt32(Conversion.Val(dr["GradeId"] + ""));
            // Appending "" turns DBNull into "", so every text property is "" instead of null for
            // a null column.
            obj.grade = Convert.ToString(dr["grade"] + "");
            obj.WklyOff = Convert.ToString(dr["WklyOff"] + "");
            obj.JVAccCode = Convert.ToString(dr["JVAccCode"] + "");
            obj.JVOppAccCode = Convert.ToString(dr["JVOppAccCode"] + "");
            obj.TlyBasicName = Convert.ToString(dr["TlyBasicName"] + "");
            obj.TlyNetSalName = Convert.ToString(dr["TlyNetSalName"] + "");
            return obj;
        }

        /// <summary>
        /// The grade changes (promotions) of the filtered employees, newest first: the promot rows
        /// with the old and the new grade name.
        /// </summary>
        public List<GradeTransfer> GetGradeTransList(StandardFilters objStandardFilters)
        {
            try
            {
                // Stays empty rather than null when no promotion row passes the filters.
                List<GradeTransfer> objList = new List<GradeTransfer>();
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                sb = new System.Text.StringBuilder();
                mCmd1.Parameters.Clear();

                sb.Append(" SELECT promot.emp_code, empinfo.emp_t_code, empinfo.emp_name, promot.TransferDate, ");
                sb.Append(" OldGrade.grade OldName, NewGrade.grade NewName ");
                // The inner join drops promot rows whose employee is missing from empinfo.
                sb.Append(" FROM promot INNER JOIN empinfo ON empinfo.emp_code = promot.emp_code ");
                // Left joins keep a promot row even when its old or new GradeId has no empgrade
                // row; the name then reads as "".
                sb.Append(" LEFT JOIN empgrade OldGrade ON OldGrade.GradeId = promot.OldGradeId ");
                sb.Append(" LEFT JOIN empgrade NewGrade ON NewGrade.GradeId = promot.GradeId ");
                sb.Append(" WHERE 1=1 ");
                // BuildStdCondition is not given the command, so it binds no parameters; this
                // query has no ? placeholders at all.
                sb.Append(SpineDBHelper.SpinePayFilters.BuildStdCondition(objStandardFilters, objSpineUserIdentity, "empinfo"));
                // Newest first; changes on the same date are ordered by emp_t_code text.
                sb.Append(" ORDER BY promot.TransferDate DESC, empinfo.emp_t_code ");

                mCmd1.CommandText = sb.ToString();
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        while (dr.Read())
                        {
                            GradeTransfer obj = new GradeTransfer();
                            obj.emp_code = Convert.ToInt32(Conversion.Val(dr["emp_code"] + ""));
                            obj.emp_t_code = Convert.ToString(dr["emp_t_code"] + "");
                            obj.emp_name = Convert.ToString(dr["emp_name"] + "");
                            // A null date becomes a null object, and Convert.ToDateTime(null)
                            // gives DateTime.MinValue, so a missing date reads as MinValue.
                            obj.TransferDate = Convert.ToDateTime(dr["TransferDate"] == DBNull.Value ? null : dr["TransferDate"]);
                            obj.Old = Convert.ToString(dr["OldName"] + "");
                            obj.New = Convert.ToString(dr["NewName"] + "");
                            objList.Add(obj);
                        }
                    }
                    dr.Close();
                }
                return objList;
            }
            catch (Exception ex)
            {
                Type type = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch grade transfer list.", ex, type, ExceptionHandler.ExceptionType.BOL);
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
        /// For each name field of lstField: its transfer table, the master it names, the key column
        /// and the name column. promot holds grade changes, EmpTransfer branch changes, the *Trf
        /// tables the others; each row keeps the old key (Old + key) and the new key.
        /// </summary>
        private static readonly Dictionary<string, string[]> TransferTables = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase)
        {
            { "grade", new[] { "promot", "empgrade", "GradeId", "grade" } },
            { "branch", new[] { "EmpTransfer", "empbranch", "BranchId", "branch" } },
            { "dept", new[] { "DeptTrf", "empdept", "DeptId", "dept" } },
            { "DesigName", new[] { "DesigTrf", "desigmaster", "DesigId", "DesigName" } },
            { "DivisionName", new[] { "DivisionTrf", "DivisionMaster", "DivisionId", "DivisionName" } },
            { "UnitName", new[] { "UnitTrf", "empunit", "UnitId", "UnitName" } },
            { "CategoryName", new[] { "CategoryTrf", "empcategory", "CategoryId", "CategoryName" } },
            { "GroupName", new[] { "GroupTrf", "EmpGroup", "GroupId", "GroupName" } }
        };

        /// <summary>
        /// The promotions and transfers dated fromDate..toDate of the filtered employees, one entry
        /// per change of each field of lstField (a field without a transfer table is skipped), with
        /// the old and new name. emp_code above 0 keeps one employee; with currentEmpOnly only the
        /// employees current in the period count. The list is empty when nothing moved, null on
        /// error.
        /// </summary>
        public List<PromotionAndTransfer> GetPromotionTransferReportData(StandardFilters objStandardFilters, DateTime fromDate, DateTime toDate, List<string> lstField, int emp_code, int GradeId, bool currentEmpOnly)
        {
            try
            {
                List<PromotionAndTransfer> objList = new List<PromotionAndTransfer>();
                // A null field list gives an empty list, not null.
                if (lstField == null)
                {
                    return objList;
                }
                foreach (string field in lstField)
                {
                    string[] tbl = null;
                    // Lookups ignore case, so "GRADE" finds the promot entry; null entries are
                    // skipped before TryGetValue, which would throw on a null key.
                    if (field == null || !TransferTables.TryGetValue(field, out tbl))
                    {
                        continue;
                    }
                    // Each known field runs its own query on the shared command and reader; dr is
                    // closed at the end of each pass before the next pass reuses it.
                    PelriZa.DBCommon.GetCommand(ref mCmd1);
                    sb = new System.Text.StringBuilder();
                    mCmd1.Parameters.Clear();

                    // Table and column names come from TransferTables, never from the caller. For
                    // "dept" this builds SELECT T.emp_code, O.dept OldName, N.dept NewName FROM
                    // DeptTrf T ... LEFT JOIN empdept O ON O.DeptId = T.OldDeptId.
                    sb.Append(" SELECT T.emp_code, O." + tbl[3] + " OldName, N." + tbl[3] + " NewName ");
                    sb.Append(" FROM " + tbl[0] + " T INNER JOIN empinfo ON empinfo.emp_code = T.emp_code ");
                    sb.Append(" LEFT JOIN " + tbl[1] + " O ON O." + tbl[2] + " = T.Old" + tbl[2]);
                    sb.Append(" LEFT JOIN " + tbl[1] + " N ON N." + tbl[2] + " = T." + tbl[2]);
                    // Both ends are inclusive. Placeholders are bound in text order: fromDate,
                    // toDate, then emp_code and GradeId when present, then any parameters that
                    // BuildCurrentEmpCond adds.
                    sb.Append(" WHERE T.TransferDate >= ? AND T.TransferDate <= ? ");
                    mCmd1.Parameters.Add("@FromDate", OleDbType.Date).Value = fromDate;
                    mCmd1.Parameters.Add("@ToDate", OleDbType.Date).Value = toDate;
                    if (emp_code > 0)
                    {
                        sb.Append(" AND T.emp_code = ? ");
                        mCmd1.Parameters.Add("@emp_code", OleDbType.Integer).Value = emp_code;
                    }
                    if (GradeId > 0)
                    {
                        // Filters on the employee's present grade in empinfo, not on either grade
                        // recorded in the transfer row.
                        sb.Append(" AND empinfo.GradeId = ? ");
                        mCmd1.Parameters.Add("@GradeId", OleDbType.Integer).Value = GradeId;
                    }
                    sb.Append(SpineDBHelper.SpinePayFilters.BuildStdCondition(objStandardFilters, objSpineUserIdentity, "empinfo"));
                    if (currentEmpOnly)
                    {
                        // This call receives mCmd1 by ref, so it can append its own parameters
                        // after the ones above; its text comes last, so the placeholder order
                        // still matches.
                        sb.Append(SpineDBHelper.SpinePayFilters.BuildCurrentEmpCond(ref mCmd1, fromDate, toDate, SpineDBHelper.SpinePayFilters.EmpSettleType.CurrentEmployees));
                    }

                    mCmd1.CommandText = sb.ToString();
                    dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                    if (dr != null)
                    {
                        if (dr.HasRows)
                        {
                            while (dr.Read())
                            {
                                // Only emp_code, Old and New are filled in; the field and the
                                // transfer date are not set on the entry.
                                PromotionAndTransfer obj = new PromotionAndTransfer();
                                obj.emp_code = Convert.ToInt32(Conversion.Val(dr["emp_code"] + ""));
                                obj.Old = Convert.ToString(dr["OldName"] + "");
                                obj.New = Convert.ToString(dr["NewName"] + "");
                                // Entries from all fields go into one list, in lstField order and
                                // then in the order the database returns rows.
                                objList.Add(obj);
                            }
                        }
                        dr.Close();
                    }
                }
                return objList;
            }
            catch (Exception ex)
            {
                Type type = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch promotion and transfer data.", ex, type, ExceptionHandler.ExceptionType.BOL);
                // An error in any field's query discards the rows already gathered for earlier
                // fields and returns null.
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
        /// Writes the given column values (column name, value) into the grade's row of empgrade.
        /// The affected row count, 0 for no values, -1 on error.
        /// </summary>
        public int Save(Dictionary<string, object> dicValues, int GradeId)
        {
            try
            {
                // Returns without touching the database, so 0 here means nothing was written.
                if (dicValues == null || dicValues.Count == 0)
                {
                    return 0;
                }
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                sb = new System.Text.StringBuilder();
                mCmd1.Parameters.Clear();
                sb.Append(" UPDATE empgrade SET ");
                foreach (KeyValuePair<string, object> item in dicValues)
                {
                    // Parameters start empty, so only the first column skips the comma; each pair
                    // adds one parameter, which keeps the text and the count in step.
                    if (mCmd1.Parameters.Count > 0)
                    {
                        sb.Append(", ");
                    }
                    // Keys are placed in the SQL text as column names exactly as given; only the
                    // values are bound as parameters.
                    sb.Append(item.Key + " = ? ");
                    // int maps to Integer, double or decimal to Double, DateTime to Date, and
                    // anything else, including null, long or bool, to VarChar. For example,
                    // {"WklyOff": "Sunday"} with GradeId 4 gives SET WklyOff = ? WHERE GradeId =
                    // ?, bound to "Sunday" and 4.
                    OleDbType paraType = item.Value is int ? OleDbType.Integer : (item.Value is double || item.Value is decimal) ? OleDbType.Double
                                       : item.Value is DateTime ? OleDbType.Date : OleDbType.VarChar;
                    // A null value is sent as DBNull, which sets the column to NULL.
                    mCmd1.Parameters.Add("@" + item.Key, paraType).Value = item.Value ?? DBNull.Value;
                }
                sb.Append(" WHERE GradeId = ? ");
                // Added last because the WHERE placeholder comes after every SET placeholder.
                mCmd1.Parameters.Add("@GradeId", OleDbType.Integer).Value = GradeId;
                mCmd1.CommandText = sb.ToString();
                return objDB.ExecNonQuery(mCmd1.CommandText, mCmd1.Parameters);
            }
            catch (Exception ex)
            {
                Type type = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot save grade values.", ex, type, ExceptionHandler.ExceptionType.BOL);
                // -1 tells an error apart from 0, which means no values were given.
                return -1;
            }
        }
    }
}
