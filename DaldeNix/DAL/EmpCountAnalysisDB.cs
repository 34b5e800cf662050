/*
 * Builds and runs SQL over employee master (empinfo) and attendance (atten) tables to return
 * headcount figures for a month and the master lists behind them. The constructor reads a
 * connection string and provider name from configuration by company code and creates objDB, which
 * every query method then uses through ExecDataSet. Each query method writes its SQL into the
 * shared sb field and uses the OleDb command mCmd1 only to carry the text and positional
 * parameters to objDB. Most queries combine several SELECT branches with UNION, each tagged with a
 * literal mType value so callers can separate them, and the condition from
 * SpinePayFilters.BuildStdCondition is appended to every SELECT. Each query method logs any
 * exception and returns null instead of throwing.
 */
using PelriZa;
using PelriZa.Interface;
using DaldeNix.DAL;
using DraroTro.BO;
using SpineDBHelper;
using SpinePayCommon.BO;
using System;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.OleDb;
using System.Data.Common;
using PelriZa.Factory;

namespace DaldeNix.DAL
{
    /// <summary>
    /// Holds one database object for a company and reuses the same builder and command fields in
    /// all its query methods. Each method returns the first DataTable of its query, or null.
    /// </summary>
    public class EmpCountAnalysisDB
    {
        /// <summary>
        /// Resolved with Type.GetType in each catch block to supply the Type argument of the
        /// exception log.
        /// </summary>
        private const string MYNAMESPACE = "DraroTro.DAL.EmpCountAnalysisDB";

        /// <summary>
        /// Reassigned to a new builder at the start of every query method, so text from an earlier
        /// call never carries into the next. Because the field is shared, calls on one instance
        /// must not overlap.
        /// </summary>
        StringBuilder sb = null;
        IDatabase objDB = null;
        /// <summary>
        /// Filled by DBCommon.GetCommand at the start of each query. Only its CommandText and
        /// Parameters are used; both are passed to objDB.ExecDataSet, and the command is never
        /// executed itself.
        /// </summary>
        OleDbCommand mCmd1 = null;
        DbDataReader dr = null;
        /// <summary>
        /// Passed to BuildStdCondition in every query so the standard filter is built for this
        /// user.
        /// </summary>
        SpineUserIdentity objSpineUserIdentity = null;

        String mCompanyCode = "";
        /// <summary>
        /// Holds the raw connection string from configuration, then the value returned by
        /// EncodeData; the factory receives the encoded value.
        /// </summary>
        String mProvider = "";
        /// <summary>
        /// Database kind derived from the configured provider name and passed to the factory
        /// together with the connection string.
        /// </summary>
        int mGDatabaseType = 0;

        /// <summary>
        /// Takes no defensive steps. ConnectionStrings yields null for an unknown name, and with no
        /// try block here the resulting exception reaches the caller instead of being logged.
        /// </summary>
        public EmpCountAnalysisDB(String mCompanyCode, SpineUserIdentity objSpineUserIdentity)
        {
            this.mCompanyCode = mCompanyCode;
            this.objSpineUserIdentity = objSpineUserIdentity;
            mProvider = System.Configuration.ConfigurationManager.ConnectionStrings[mCompanyCode].ConnectionString;
            // Derived from the provider name alone, not from the connection string.
            mGDatabaseType = SylaTec.GlobalFunctions.SetDatabaseType(System.Configuration.ConfigurationManager.ConnectionStrings[mCompanyCode].ProviderName);
            // Encoding runs after the type is resolved and before the factory call.
            mProvider = SylaTec.GlobalFunctions.EncodeData(mProvider);
            // Every query method depends on this object, so it has to be set here before any of
            // them runs.
            objDB = SpineDatabaseFactory.CreateFactory(mProvider, mGDatabaseType);
        }

        /// <summary>
        /// Returns the distinct pairs of field1 and field2 for employees that pass the standard
        /// filter. Master values come from the direct empinfo link and, for tables other than
        /// user_info, also from the attendance link. field1 must carry the lowercase prefix
        /// empinfo, because the attendance variant is made by text replacement. A null TabName or
        /// field1 throws inside the try, so the method logs the error and returns null.
        /// </summary>
        public DataTable GetMasterData(StandardFilters objStandardFilters, String field1, String field2, String field3, String TabName)
        {
            DataSet ds = null;
            DataTable dt = null;

            try
            {
                // The test lowercases TabName first, so "USER_INFO" also clears the flag. Any
                // other name enables the attendance-joined first branch.
                Boolean bExtra = false;
                if(TabName.ToLower()!= "user_info")
                    bExtra = true;
                else
                    bExtra = false;
                   
                sb = new StringBuilder();
                // This query adds no parameters, so ExecDataSet receives the emptied collection.
                DBCommon.GetCommand(ref mCmd1);
                mCmd1.Parameters.Clear();

                sb.Append(" select distinct ");
                if (bExtra == true)
                {
                    // Example: field1 "empinfo.gradeid" with TabName "empgrade" selects
                    // "empgrade.gradeid" here. Replace is case-sensitive and swaps every
                    // occurrence of empinfo, so a field written in another case passes through
                    // unchanged.
                    sb.Append(field1.Replace("empinfo", TabName));
                }else
                {
                    sb.Append(field1);
                }

                sb.Append(",");
                sb.Append(field2);
                sb.Append(" from ");
                sb.Append(" empinfo ");
                if (bExtra == true)
                {
                    // Joins each employee to its attendance rows and keeps only those where the
                    // empinfo column equals the same-named atten column. In the example this reads
                    // empinfo.gradeid = atten.gradeid.
                    sb.Append(" inner join atten on atten.emp_code = empinfo.emp_code ");
                    sb.Append(" And " + field1 + " = " + field1.Replace("empinfo", "atten") + " ");
                }
                sb.Append(" inner join ");
                sb.Append(TabName);
                sb.Append(" on ");
                // With the flag set, the master table is joined through the attendance column,
                // e.g. atten.gradeid = empgrade.<field3>. For user_info it is joined directly on
                // field1.
                if (bExtra == true)
                {
                    sb.Append(field1.Replace("empinfo", "atten"));
                }else
                {
                    sb.Append(field1);
                }

                sb.Append(" = ");
                sb.Append(TabName);
                sb.Append(".");
                sb.Append(field3);
                // The 1=1 gives the standard condition a WHERE to extend. Elsewhere in this class
                // the same condition is appended straight after other predicates.
                sb.Append(" where 1=1 ");
                sb.Append(SpinePayFilters.BuildStdCondition(objStandardFilters, objSpineUserIdentity, "empinfo"));

                // UNION removes duplicate rows, so a pair found through both branches appears
                // once. For user_info both branches have identical text, and the union returns
                // their distinct rows once.
                sb.Append(" union ");

                // This branch always uses field1 as given and joins empinfo straight to TabName.
                // Employees with no attendance rows therefore still contribute their master
                // values.
                sb.Append(" select distinct ");
                sb.Append(field1);
                sb.Append(",");
                sb.Append(field2);
                sb.Append(" from ");
                sb.Append(" empinfo inner join ");
                sb.Append(TabName);
                sb.Append(" on ");
                sb.Append(field1);
                sb.Append(" = ");
                sb.Append(TabName);
                sb.Append(".");
                sb.Append(field3);
                sb.Append(" where 1=1 ");
                sb.Append(SpinePayFilters.BuildStdCondition(objStandardFilters, objSpineUserIdentity, "empinfo"));

                mCmd1.CommandText = sb.ToString();
                // objDB receives the text and the command's parameter collection; mCmd1 itself is
                // not executed.
                ds = objDB.ExecDataSet(mCmd1.CommandText, mCmd1.Parameters);

                // If ExecDataSet yields null or a set with no tables, dt stays null. Callers then
                // see null just as after a logged exception, while an empty table means the query
                // ran but matched nothing.
                if (ds != null)
                {
                    if (ds.Tables.Count > 0)
                    {
                        dt = ds.Tables[0];
                    }
                }
                return dt;
            }
            catch (Exception ex)
            {
                // Logs the message, the exception and the Type resolved from MYNAMESPACE, then
                // returns null rather than rethrowing, so callers must check for null.
                Type myType = Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Cannot fetch Master Data.", ex, myType, SylaTec.ExceptionHandler.ExceptionType.ExceptionLog);
                return null;
            }
        }

        /// <summary>
        /// Builds one UNION query whose branches classify employees for a month against the
        /// attendance table. ReportType 1 returns a count per master value; any other value returns
        /// one row per employee; every row is tagged in mType. master_field goes into branches that
        /// join atten and MasterField into branches that read empinfo alone, so each can be
        /// qualified for its own FROM. start_date and last_date bound the join and leave dates, and
        /// month_year is matched against atten.mnth_year.
        /// </summary>
        public DataTable ReportData(StandardFilters objStandardFilters, String master_field, String MasterField,
            DateTime start_date, DateTime last_date, int month_year,int ReportType)
        {
            DataSet ds = null;
            DataTable dt = null;

            try
            {
                sb = new StringBuilder();
                DBCommon.GetCommand(ref mCmd1);

                // Built once and appended to every branch, so all branches filter the same
                // employees. It sits after each branch's own predicates and before any GROUP BY.
                String mStdCondition = SpinePayFilters.BuildStdCondition(objStandardFilters, objSpineUserIdentity, "empinfo");

                sb.Append(" select ");
                sb.Append(master_field);
                // ReportType 1 counts attendance rows per master value; other values select the
                // employee code instead. Both shapes give every branch three columns, which the
                // UNION needs.
                if (ReportType == 1)
                {
                    sb.Append(" ,count(atten.emp_code) as mcount ");
                }else
                {
                    sb.Append(" ,atten.emp_code as emp_code ");
                }
                // The tag lets callers split the combined result by branch. Since it differs in
                // each branch, UNION never merges rows from different branches.
                sb.Append(" ,'NJ1' as mType ");
                sb.Append(" from empinfo inner join atten on empinfo.emp_code=atten.emp_code ");
                // The ? markers are bound by position, not by name, so the Add calls below must
                // follow the exact order in which markers appear across all branches.
                sb.Append(" where atten.mnth_year = ? ");
                sb.Append(" and empinfo.do_join >= ? ");
                sb.Append(" and empinfo.do_join <= ? ");
                sb.Append(mStdCondition);
                // Groups on the same expression as the first column, so in count mode each branch
                // yields one row per distinct master value.
                if (ReportType == 1)
                {
                    sb.Append(" group by ");
                    sb.Append(master_field);
                }

                sb.Append(" union ");

                // Employees who joined in the range but have no attendance row for month_year.
                // With no atten join, this branch counts empinfo.emp_code and groups by
                // MasterField.
                sb.Append(" select ");
                sb.Append(MasterField);
                if (ReportType == 1)
                {
                    sb.Append(" ,count(empinfo.emp_code) as mcount ");
                }else
                {
                    sb.Append(" ,empinfo.emp_code as emp_code ");
                }
                sb.Append(" ,'NJ2' as mType ");
                sb.Append(" from empinfo ");
                sb.Append(" where empinfo.do_join >= ? ");
                sb.Append(" and empinfo.do_join <= ? "); 
                // Keeps only employees absent from atten for the month bound to this branch's
                // third marker.
                sb.Append(" and empinfo.emp_code not in (select emp_code from atten  where mnth_year = ? )");
                sb.Append(mStdCondition);
                if (ReportType == 1)
                {
                    sb.Append(" group by ");
                    sb.Append(MasterField);
                }

                sb.Append(" union ");

                // Same shape as the first branch but tests do_left instead of do_join. The month
                // marker comes last here, so this branch's values are the two dates first, then
                // the month.
                sb.Append(" select ");
                sb.Append(master_field);
                if (ReportType == 1)
                {
                    sb.Append(" ,count(atten.emp_code) as mcount ");
                }else
                {
                    sb.Append(" ,atten.emp_code as emp_code ");
                }
                sb.Append(" ,'L1' as mType ");
                sb.Append(" from empinfo inner join atten on empinfo.emp_code=atten.emp_code ");
                sb.Append(" where empinfo.do_left >= ? ");
                sb.Append(" and empinfo.do_left <= ? ");
                sb.Append(" and atten.mnth_year = ? ");
                sb.Append(mStdCondition);
                if (ReportType == 1)
                {
                    sb.Append(" group by ");
                    sb.Append(master_field);
                }

                sb.Append(" union ");

                // Leavers in the range with no attendance row for the month, read from empinfo
                // alone.
                sb.Append(" select ");
                sb.Append(MasterField);
                if (ReportType == 1)
                {
                    sb.Append(" ,count(empinfo.emp_code) as mcount ");
                }else
                {
                    sb.Append(" ,empinfo.emp_code as emp_code ");
                }
                sb.Append(" ,'L2' as mType ");
                sb.Append(" from empinfo ");
                sb.Append(" where empinfo.do_left >= ? ");
                sb.Append(" and empinfo.do_left <= ? ");
                sb.Append(" and empinfo.emp_code not in (select emp_code from atten  where mnth_year = ? )");
                sb.Append(mStdCondition);
                if (ReportType == 1)
                {
                    sb.Append(" group by ");
                    sb.Append(MasterField);
                }

                // These two branches exist only for ReportType 1. Their values are added under the
                // same test below, which keeps the number of markers and values equal in both
                // modes.
                if (ReportType == 1)
                {
                    sb.Append(" union ");

                    sb.Append(" select ");
                    sb.Append(master_field);
                    if (ReportType == 1)
                    {
                        sb.Append(" ,count(atten.emp_code) as mcount ");
                    }else
                    {
                        sb.Append(" ,atten.emp_code as emp_code ");
                    }
                    sb.Append(" ,'OP1' as mType ");
                    // Starts from atten and left joins empinfo, but the do_join and do_left tests
                    // in the WHERE discard attendance rows with no matching employee.
                    sb.Append(" from atten left join empinfo on empinfo.emp_code=atten.emp_code ");
                    // This month marker receives CheckForDecember(month_year, "S") rather than
                    // month_year itself. Both date markers receive start_date, selecting employees
                    // who joined before it and whose do_left is on or after it.
                    sb.Append(" where mnth_year = ? ");
                    sb.Append(" and empinfo.do_join < ? ");
                    sb.Append(" and empinfo.do_left >= ? ");
                    sb.Append(mStdCondition);
                    if (ReportType == 1)
                    {
                        sb.Append(" group by ");
                        sb.Append(master_field);
                    }

                    sb.Append(" union ");

                    sb.Append(" select ");
                    sb.Append(MasterField);
                    if (ReportType == 1)
                    {
                        sb.Append(" ,count(empinfo.emp_code) as mcount ");
                    }else
                    {
                        sb.Append(" ,empinfo.emp_code as emp_code ");
                    }
                    // Counterpart of the branch above for employees with no atten row for the
                    // CheckForDecember-derived month.
                    sb.Append(" ,'OP2' as mType ");
                    sb.Append(" from empinfo ");
                    sb.Append(" where empinfo.do_join < ? ");
                    sb.Append(" and empinfo.do_left >= ? ");
                    sb.Append(" and empinfo.emp_code not in (select emp_code from atten  where mnth_year = ? )");
                    sb.Append(mStdCondition);
                    if (ReportType == 1)
                    {
                        sb.Append(" group by ");
                        sb.Append(MasterField);
                    }
                }

                sb.Append(" union ");

                sb.Append(" select ");
                sb.Append(master_field);
                if (ReportType == 1)
                {
                    sb.Append(" ,count(atten.emp_code) as mcount ");
                }else
                {
                    sb.Append(" ,atten.emp_code as emp_code ");
                }
                sb.Append(" ,'PR1' as mType ");
                // Attendance rows for month_year with no date test; only the month and the
                // standard condition restrict this branch.
                sb.Append(" from atten left join empinfo on empinfo.emp_code=atten.emp_code ");
                sb.Append(" where mnth_year = ? ");
                sb.Append(mStdCondition);
                if (ReportType == 1)
                {
                    sb.Append(" group by ");
                    sb.Append(master_field);
                }
                sb.Append(" union ");

                sb.Append(" select ");
                sb.Append(MasterField);
                if (ReportType == 1)
                {
                    sb.Append(" ,count(empinfo.emp_code) as mcount ");
                }else
                {
                    sb.Append(" ,empinfo.emp_code as emp_code ");
                }
                // Employees who joined by last_date, whose do_left is on or after start_date, and
                // who have no attendance row for the month.
                sb.Append(" ,'NP1' as mType ");
                sb.Append(" from empinfo ");
                sb.Append(" where empinfo.do_join <= ? ");
                sb.Append(" and empinfo.do_left >= ? ");
                sb.Append(" and empinfo.emp_code not in (select emp_code from atten  where mnth_year = ? )");
                sb.Append(mStdCondition);
                if (ReportType == 1)
                {
                    sb.Append(" group by ");
                    sb.Append(MasterField);
                }
                sb.Append(" union ");

                sb.Append(" select ");
                sb.Append(MasterField);
                if (ReportType == 1)
                {
                    sb.Append(" ,count(empinfo.emp_code) as mcount ");
                }else
                {
                    sb.Append(" ,empinfo.emp_code as emp_code ");
                }
                // Unlike the other empinfo-only branches this uses IN. It keeps employees whose
                // do_resign is on or before last_date, whose do_left is on or after start_date,
                // and who do have attendance for the month.
                sb.Append(" ,'FNF' as mType ");
                sb.Append(" from empinfo ");
                sb.Append(" where empinfo.do_resign <= ? ");
                sb.Append(" and empinfo.do_left >= ? ");
                sb.Append(" and empinfo.emp_code in (select emp_code from atten  where mnth_year = ? )");
                sb.Append(mStdCondition);
                if (ReportType == 1)
                {
                    sb.Append(" group by ");
                    sb.Append(MasterField);
                }


                // Parameters are cleared after the text is set and before values are added, so
                // values left on mCmd1 by an earlier call are not reused.
                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();

                // ReportType 1 needs three values each for NJ1, NJ2, L1, L2, OP1, OP2, NP1 and FNF
                // plus one for PR1, 25 in all. Otherwise OP1 and OP2 are left out, giving 19. The
                // names only record which branch a value belongs to.
                mCmd1.Parameters.Add("@month_year_NJ1", OleDbType.Integer).Value = month_year;
                mCmd1.Parameters.Add("@from_date_NJ1", OleDbType.Date).Value = start_date;
                mCmd1.Parameters.Add("@to_date_NJ1", OleDbType.Date).Value = last_date;

                mCmd1.Parameters.Add("@from_date_NJ2", OleDbType.Date).Value = start_date;
                mCmd1.Parameters.Add("@to_date_NJ2", OleDbType.Date).Value = last_date;
                mCmd1.Parameters.Add("@month_year_NJ2", OleDbType.Integer).Value = month_year;

                mCmd1.Parameters.Add("@from_date_L1", OleDbType.Date).Value = start_date;
                mCmd1.Parameters.Add("@to_date_L1", OleDbType.Date).Value = last_date;
                mCmd1.Parameters.Add("@month_year_L1", OleDbType.Integer).Value = month_year;

                mCmd1.Parameters.Add("@from_date_L2", OleDbType.Date).Value = start_date;
                mCmd1.Parameters.Add("@to_date_L2", OleDbType.Date).Value = last_date;
                mCmd1.Parameters.Add("@month_year_L2", OleDbType.Integer).Value = month_year;

                if (ReportType == 1)
                {
                    // Both OP month values come from CheckForDecember with "S", and all four OP
                    // date values are start_date, matching do_join < ? and do_left >= ?.
                    mCmd1.Parameters.Add("@month_year_OP1", OleDbType.Integer).Value = SylaTec.CommonFunctions.CheckForDecember(month_year, "S");
                    mCmd1.Parameters.Add("@from_date_OP1", OleDbType.Date).Value = start_date;
                    mCmd1.Parameters.Add("@from_date2_OP1", OleDbType.Date).Value = start_date;
                    mCmd1.Parameters.Add("@from_date_OP2", OleDbType.Date).Value = start_date;
                    mCmd1.Parameters.Add("@from_date2_OP2", OleDbType.Date).Value = start_date;
                    mCmd1.Parameters.Add("@month_year_OP2", OleDbType.Integer).Value = SylaTec.CommonFunctions.CheckForDecember(month_year, "S");
                }

                // PR1's single month value comes after the OP values because the PR1 branch
                // follows the OP branches in the text.
                mCmd1.Parameters.Add("@month_year_PR1", OleDbType.Integer).Value = month_year;

                // NP1's markers read do_join <= ?, do_left >= ?, then the month, so last_date
                // comes first and start_date second whatever the names say.
                mCmd1.Parameters.Add("@to_date_NP1", OleDbType.Date).Value = last_date;
                mCmd1.Parameters.Add("@to_date2_NP1", OleDbType.Date).Value = start_date;
                mCmd1.Parameters.Add("@month_year_NP1", OleDbType.Integer).Value = month_year;

                // FNF follows NP1's order: last_date for do_resign, start_date for do_left, then
                // month_year.
                mCmd1.Parameters.Add("@to_date2_FNF", OleDbType.Date).Value = last_date;
                mCmd1.Parameters.Add("@from_date2_FNF", OleDbType.Date).Value = start_date;
                mCmd1.Parameters.Add("@month_year_FNF", OleDbType.Integer).Value = month_year;

                ds = objDB.ExecDataSet(mCmd1.CommandText, mCmd1.Parameters);
                if (ds != null)
                {
                    if (ds.Tables.Count > 0)
                    {
                        dt = ds.Tables[0];
                    }
                }
                return dt;
            }
            catch (Exception ex)
            {
                Type myType = Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Cannot Execute Emp Count Analysis Report Data.", ex, myType, SylaTec.ExceptionHandler.ExceptionType.ExceptionLog);
                return null;
            }
        }

        /// <summary>
        /// Builds the same branches, markers and values as ReportData, and in count mode
        /// (ReportType 1) the same query. In detail mode each row also carries descriptive columns
        /// from the joined master tables, and the whole result is ordered by mType and then
        /// master_field.
        /// </summary>
        public DataTable ReportData_New(StandardFilters objStandardFilters, String master_field, String MasterField,
           DateTime start_date, DateTime last_date, int month_year, int ReportType)
        {
            DataSet ds = null;
            DataTable dt = null;

            try
            {
                sb = new StringBuilder();
                // Built once and appended into every detail-mode branch, so the extra columns and
                // joins are identical across branches, as the UNION needs.
                StringBuilder sbFields = new StringBuilder();
                StringBuilder sbFrom = new StringBuilder();
                DBCommon.GetCommand(ref mCmd1);

                String mStdCondition = SpinePayFilters.BuildStdCondition(objStandardFilters, objSpineUserIdentity, "empinfo");

                // The list has no trailing comma because each branch follows it with ,'<tag>' as
                // mType.
                sbFields.Append(" empinfo.emp_code,empinfo.emp_t_code,empinfo.emp_name,empgrade.gradeid,empgrade.grade,empbranch.branchid, ");
                sbFields.Append(" empbranch.branch,empdept.deptid,empdept.dept,user_info.compid,user_info.com_name,desigmaster.DesigId, ");
                sbFields.Append(" desigmaster.DesigName,empunit.unitid,empunit.unitname,empcategory.categoryid,empcategory.categoryname, ");
                sbFields.Append(" EmpGroup.GroupID,EmpGroup.GroupName,DivisionMaster.DivisionId,DivisionMaster.DivisionName,empinfo.do_join ");

                // Inner joins to company, grade, branch and department drop employees with no
                // matching row in any of them, so detail mode can return fewer employees than
                // count mode for a branch. The left joins keep employees and fill missing values
                // with null.
                sbFrom.Append(" inner join user_info on user_info.compid=empinfo.compid ");
                sbFrom.Append(" inner join empgrade on empgrade.gradeid=empinfo.gradeid  ");
                sbFrom.Append(" inner join empbranch on empbranch.branchid=empinfo.branchid ");
                sbFrom.Append(" inner join empdept on empdept.DeptId=empinfo.DeptId ");
                sbFrom.Append(" left join desigmaster on  desigmaster.DesigId=empinfo.DesigId ");
                sbFrom.Append(" left join DivisionMaster on DivisionMaster.DivisionId=empinfo.DivisionId ");
                sbFrom.Append(" left join empunit on empunit.unitid = empinfo.unitid ");
                sbFrom.Append(" left join empcategory on empcategory.categoryid=empinfo.categoryid ");
                sbFrom.Append(" left join EmpGroup on EmpGroup.GroupID=empinfo.GroupId ");

                sb.Append(" select ");
                sb.Append(master_field);
                if (ReportType == 1)
                {
                    sb.Append(" ,count(atten.emp_code) as mcount ");
                }
                else
                {
                    // The trailing comma links the code column to the shared field list that
                    // follows.
                    sb.Append(" ,atten.emp_code as emp_code, ");
                    sb.Append(sbFields.ToString());
                }
                sb.Append(" ,'NJ1' as mType ");
                sb.Append(" from empinfo inner join atten on empinfo.emp_code=atten.emp_code ");
                // The extra joins are added only in detail mode, after the branch's own FROM and
                // before its WHERE.
                if (ReportType != 1)
                    sb.Append(sbFrom.ToString());
                sb.Append(" where atten.mnth_year = ? ");
                sb.Append(" and empinfo.do_join >= ? ");
                sb.Append(" and empinfo.do_join <= ? ");
                sb.Append(mStdCondition);
                if (ReportType == 1)
                {
                    sb.Append(" group by ");
                    sb.Append(master_field);
                }

                sb.Append(" union ");

                sb.Append(" select ");
                sb.Append(MasterField);
                if (ReportType == 1)
                {
                    sb.Append(" ,count(empinfo.emp_code) as mcount ");
                }
                else
                {
                    sb.Append(" ,empinfo.emp_code as emp_code, ");
                    sb.Append(sbFields.ToString());
                }
                sb.Append(" ,'NJ2' as mType ");
                sb.Append(" from empinfo ");
                if (ReportType != 1)
                    sb.Append(sbFrom.ToString());
                sb.Append(" where empinfo.do_join >= ? ");
                sb.Append(" and empinfo.do_join <= ? ");
                sb.Append(" and empinfo.emp_code not in (select emp_code from atten  where mnth_year = ? )");
                sb.Append(mStdCondition);
                if (ReportType == 1)
                {
                    sb.Append(" group by ");
                    sb.Append(MasterField);
                }

                sb.Append(" union ");

                sb.Append(" select ");
                sb.Append(master_field);
                if (ReportType == 1)
                {
                    sb.Append(" ,count(atten.emp_code) as mcount ");
                }
                else
                {
                    sb.Append(" ,atten.emp_code as emp_code, ");
                    sb.Append(sbFields.ToString());
                }
                sb.Append(" ,'L1' as mType ");
                sb.Append(" from empinfo inner join atten on empinfo.emp_code=atten.emp_code ");
                if (ReportType != 1)
                    sb.Append(sbFrom.ToString());
                sb.Append(" where empinfo.do_left >= ? ");
                sb.Append(" and empinfo.do_left <= ? ");
                sb.Append(" and atten.mnth_year = ? ");
                sb.Append(mStdCondition);
                if (ReportType == 1)
                {
                    sb.Append(" group by ");
                    sb.Append(master_field);
                }

                sb.Append(" union ");

                sb.Append(" select ");
                sb.Append(MasterField);
                if (ReportType == 1)
                {
                    sb.Append(" ,count(empinfo.emp_code) as mcount ");
                }
                else
                {
                    sb.Append(" ,empinfo.emp_code as emp_code, ");
                    sb.Append(sbFields.ToString());
                }
                sb.Append(" ,'L2' as mType ");
                sb.Append(" from empinfo ");
                if (ReportType != 1)
                    sb.Append(sbFrom.ToString());
                sb.Append(" where empinfo.do_left >= ? ");
                sb.Append(" and empinfo.do_left <= ? ");
                sb.Append(" and empinfo.emp_code not in (select emp_code from atten  where mnth_year = ? )");
                sb.Append(mStdCondition);
                if (ReportType == 1)
                {
                    sb.Append(" group by ");
                    sb.Append(MasterField);
                }

                // Count mode only, as in ReportData, so these branches are always written in the
                // count shape.
                if (ReportType == 1)
                {
                    sb.Append(" union ");

                    sb.Append(" select ");
                    sb.Append(master_field);
                    sb.Append(" ,count(atten.emp_code) as mcount ");
                    sb.Append(" ,'OP1' as mType ");
                    sb.Append(" from atten left join empinfo on empinfo.emp_code=atten.emp_code ");
                    sb.Append(" where mnth_year = ? ");
                    sb.Append(" and empinfo.do_join < ? ");
                    sb.Append(" and empinfo.do_left >= ? ");
                    sb.Append(mStdCondition);

                    sb.Append(" group by ");
                    sb.Append(master_field);

                    sb.Append(" union ");

                    sb.Append(" select ");
                    sb.Append(MasterField);
                    sb.Append(" ,count(empinfo.emp_code) as mcount ");
                    sb.Append(" ,'OP2' as mType ");
                    sb.Append(" from empinfo ");
                    sb.Append(" where empinfo.do_join < ? ");
                    sb.Append(" and empinfo.do_left >= ? ");
                    sb.Append(" and empinfo.emp_code not in (select emp_code from atten  where mnth_year = ? )");
                    sb.Append(mStdCondition);

                    sb.Append(" group by ");
                    sb.Append(MasterField);
                }

                sb.Append(" union ");

                sb.Append(" select ");
                sb.Append(master_field);
                if (ReportType == 1)
                {
                    sb.Append(" ,count(atten.emp_code) as mcount ");
                }
                else
                {
                    sb.Append(" ,atten.emp_code as emp_code, ");
                    sb.Append(sbFields.ToString());
                }
                sb.Append(" ,'PR1' as mType ");
                sb.Append(" from atten left join empinfo on empinfo.emp_code=atten.emp_code ");
                // Here the inner joins on empinfo's keys follow the left join, so attendance rows
                // with no matching employee drop out of the detail-mode PR1 rows.
                if (ReportType != 1)
                    sb.Append(sbFrom.ToString());
                sb.Append(" where mnth_year = ? ");
                sb.Append(mStdCondition);
                if (ReportType == 1)
                {
                    sb.Append(" group by ");
                    sb.Append(master_field);
                }
                sb.Append(" union ");

                sb.Append(" select ");
                sb.Append(MasterField);
                if (ReportType == 1)
                {
                    sb.Append(" ,count(empinfo.emp_code) as mcount ");
                }
                else
                {
                    sb.Append(" ,empinfo.emp_code as emp_code, ");
                    sb.Append(sbFields.ToString());
                }
                sb.Append(" ,'NP1' as mType ");
                sb.Append(" from empinfo ");
                if (ReportType != 1)
                    sb.Append(sbFrom.ToString());
                sb.Append(" where empinfo.do_join <= ? ");
                sb.Append(" and empinfo.do_left >= ? ");
                sb.Append(" and empinfo.emp_code not in (select emp_code from atten  where mnth_year = ? )");
                sb.Append(mStdCondition);
                if (ReportType == 1)
                {
                    sb.Append(" group by ");
                    sb.Append(MasterField);
                }
                sb.Append(" union ");

                sb.Append(" select ");
                sb.Append(MasterField);
                if (ReportType == 1)
                {
                    sb.Append(" ,count(empinfo.emp_code) as mcount ");
                }
                else
                {
                    sb.Append(" ,empinfo.emp_code as emp_code, ");
                    sb.Append(sbFields.ToString());
                }
                sb.Append(" ,'FNF' as mType ");
                sb.Append(" from empinfo ");
                if (ReportType != 1)
                    sb.Append(sbFrom.ToString());
                sb.Append(" where empinfo.do_resign <= ? ");
                sb.Append(" and empinfo.do_left >= ? ");
                sb.Append(" and empinfo.emp_code in (select emp_code from atten  where mnth_year = ? )");
                sb.Append(mStdCondition);
                if (ReportType == 1)
                {
                    sb.Append(" group by ");
                    sb.Append(MasterField);
                }
                else
                {
                    // Appended once after the last branch, so it sorts the whole union. Count mode
                    // gets no ORDER BY, and row order is left to the database.
                    sb.Append(" Order by mType , " + master_field);
                }

                mCmd1.CommandText = sb.ToString();
                // Binding order matches ReportData because the marker sequence is unchanged.
                mCmd1.Parameters.Clear();

                mCmd1.Parameters.Add("@month_year_NJ1", OleDbType.Integer).Value = month_year;
                mCmd1.Parameters.Add("@from_date_NJ1", OleDbType.Date).Value = start_date;
                mCmd1.Parameters.Add("@to_date_NJ1", OleDbType.Date).Value = last_date;

                mCmd1.Parameters.Add("@from_date_NJ2", OleDbType.Date).Value = start_date;
                mCmd1.Parameters.Add("@to_date_NJ2", OleDbType.Date).Value = last_date;
                mCmd1.Parameters.Add("@month_year_NJ2", OleDbType.Integer).Value = month_year;

                mCmd1.Parameters.Add("@from_date_L1", OleDbType.Date).Value = start_date;
                mCmd1.Parameters.Add("@to_date_L1", OleDbType.Date).Value = last_date;
                mCmd1.Parameters.Add("@month_year_L1", OleDbType.Integer).Value = month_year;

                mCmd1.Parameters.Add("@from_date_L2", OleDbType.Date).Value = start_date;
                mCmd1.Parameters.Add("@to_date_L2", OleDbType.Date).Value = last_date;
                mCmd1.Parameters.Add("@month_year_L2", OleDbType.Integer).Value = month_year;

                if (ReportType == 1)
                {
                    mCmd1.Parameters.Add("@month_year_OP1", OleDbType.Integer).Value = SylaTec.CommonFunctions.CheckForDecember(month_year, "S");
                    mCmd1.Parameters.Add("@from_date_OP1", OleDbType.Date).Value = start_date;
                    mCmd1.Parameters.Add("@from_date2_OP1", OleDbType.Date).Value = start_date;
                    mCmd1.Parameters.Add("@from_date_OP2", OleDbType.Date).Value = start_date;
                    mCmd1.Parameters.Add("@from_date2_OP2", OleDbType.Date).Value = start_date;
                    mCmd1.Parameters.Add("@month_year_OP2", OleDbType.Integer).Value = SylaTec.CommonFunctions.CheckForDecember(month_year, "S");
                }

                mCmd1.Parameters.Add("@month_year_PR1", OleDbType.Integer).Value = month_year;

                mCmd1.Parameters.Add("@to_date_NP1", OleDbType.Date).Value = last_date;
                mCmd1.Parameters.Add("@to_date2_NP1", OleDbType.Date).Value = start_date;
                mCmd1.Parameters.Add("@month_year_NP1", OleDbType.Integer).Value = month_year;

                mCmd1.Parameters.Add("@to_date2_FNF", OleDbType.Date).Value = last_date;
                mCmd1.Parameters.Add("@from_date2_FNF", OleDbType.Date).Value = start_date;
                mCmd1.Parameters.Add("@month_year_FNF", OleDbType.Integer).Value = month_year;

                ds = objDB.ExecDataSet(mCmd1.CommandText, mCmd1.Parameters);
                if (ds != null)
                {
                    if (ds.Tables.Count > 0)
                    {
                        dt = ds.Tables[0];
                    }
                }
                return dt;
            }
            catch (Exception ex)
            {
                Type myType = Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Cannot Execute Emp Count Analysis Report Data.", ex, myType, SylaTec.ExceptionHandler.ExceptionType.ExceptionLog);
                return null;
            }
        }

        /// <summary>
        /// Returns one count per classification for the period, each tagged NJ, LT, PR, NP, FNF or
        /// OP. No GROUP BY is written, so each aggregate branch yields a single row even when its
        /// count is 0. from_date and to_date bound the period, and month_year selects the
        /// attendance month.
        /// </summary>
        public DataTable MonthReportData(StandardFilters objStandardFilters, DateTime from_date, DateTime to_date, int month_year)
        {
            DataSet ds = null;
            DataTable dt = null;
            try
            {
                sb = new StringBuilder();
                DBCommon.GetCommand(ref mCmd1);

                String mStdCondition = SpinePayFilters.BuildStdCondition(objStandardFilters, objSpineUserIdentity, "empinfo");

                // Joiners are counted from empinfo alone, with no attendance test.
                sb.Append(" Select count(empinfo.emp_code) as mcount,'NJ' as mType ");
                sb.Append(" from empinfo ");
                sb.Append(" Where empinfo.do_join >= ? ");
                sb.Append(" and empinfo.do_join <= ?");
                sb.Append(mStdCondition);

                sb.Append(" union ");

                sb.Append(" Select count(empinfo.emp_code) as mcount,'LT' as mType ");
                sb.Append(" from empinfo ");
                sb.Append(" Where empinfo.do_left >= ? ");
                sb.Append(" and empinfo.do_left <= ?");
                sb.Append(mStdCondition);

                sb.Append(" union ");

                // Counts attendance rows for the month, joined to empinfo so the standard filter
                // on empinfo applies.
                sb.Append(" Select count(atten.emp_code) as mcount,'PR' as mType ");
                sb.Append(" from atten inner join empinfo on atten.emp_code=empinfo.emp_code ");
                sb.Append(" Where atten.mnth_year = ? ");
                sb.Append(mStdCondition);

                sb.Append(" union ");

                // Employees who joined by to_date, whose do_left is on or after from_date, and who
                // have no attendance row for the month.
                sb.Append(" Select count(empinfo.emp_code) as mcount,'NP' as mType ");
                sb.Append(" from empinfo ");
                sb.Append(" Where empinfo.do_join <= ? ");
                sb.Append(" and empinfo.do_left >= ?");
                sb.Append(" and empinfo.emp_code not in ( ");
                sb.Append(" select emp_code from atten  where mnth_year = ? )");
                sb.Append(mStdCondition);

                sb.Append(" union ");

                // Employees whose do_resign is on or before to_date and whose do_left is on or
                // after from_date, and who do have attendance for the month.
                sb.Append(" Select count(empinfo.emp_code) as mcount,'FNF' as mType ");
                sb.Append(" from empinfo ");
                sb.Append(" Where empinfo.do_resign <= ? ");
                sb.Append(" and empinfo.do_left >= ?");
                sb.Append(" and empinfo.emp_code in ( ");
                sb.Append(" select emp_code from atten  where mnth_year = ? )");
                sb.Append(mStdCondition);

                sb.Append(" union ");

                // Both markers receive from_date: employees who joined before it and whose do_left
                // is on or after it.
                sb.Append(" Select count(empinfo.emp_code) as mcount,'OP' as mType ");
                sb.Append(" from empinfo ");
                sb.Append(" Where empinfo.do_join < ? ");
                sb.Append(" and empinfo.do_left >= ?");
                sb.Append(mStdCondition);

                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();
                // Values follow the marker order: NJ and LT take from_date then to_date; PR takes
                // the month; NP and FNF take to_date, from_date, then the month; OP takes
                // from_date twice. That is 13 values in all.
                mCmd1.Parameters.Add("@from_date_NJ", OleDbType.Date).Value = from_date;
                mCmd1.Parameters.Add("@to_date_NJ", OleDbType.Date).Value = to_date;

                mCmd1.Parameters.Add("@from_date_LT", OleDbType.Date).Value = from_date;
                mCmd1.Parameters.Add("@to_date_LT", OleDbType.Date).Value = to_date;

                mCmd1.Parameters.Add("@month_year_PR", OleDbType.Integer).Value = month_year;

                // Only position counts, so the names do not describe the values. to_date goes to
                // do_join <= ? and from_date to do_left >= ?, as in the query text.
                mCmd1.Parameters.Add("@from_date_NP", OleDbType.Date).Value = to_date;
                mCmd1.Parameters.Add("@to_date_NP", OleDbType.Date).Value = from_date;
                mCmd1.Parameters.Add("@month_year_NP", OleDbType.Integer).Value = month_year;

                // Same order as NP: to_date for do_resign <= ?, from_date for do_left >= ?, then
                // month_year.
                mCmd1.Parameters.Add("@from_date_FNF", OleDbType.Date).Value = to_date;
                mCmd1.Parameters.Add("@to_date_FNF", OleDbType.Date).Value = from_date;
                mCmd1.Parameters.Add("@month_year_FNF", OleDbType.Integer).Value = month_year;

                // OP's markers are do_join < ? and do_left >= ?, so both receive from_date.
                mCmd1.Parameters.Add("@from_date_OP", OleDbType.Date).Value = from_date;
                mCmd1.Parameters.Add("@to_date_OP", OleDbType.Date).Value = from_date;



                ds = objDB.ExecDataSet(mCmd1.CommandText, mCmd1.Parameters);
                if (ds != null)
                {
                    if (ds.Tables.Count > 0)
                    {
                        dt = ds.Tables[0];
                    }
                }
                return dt;
            }
            catch (Exception ex)
            {
                Type myType = Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Cannot Execute Emp Count Analysis Month Report Data.", ex, myType, SylaTec.ExceptionHandler.ExceptionType.ExceptionLog);
                return null;
            }
        }

        /// <summary>
        /// Returns one row per employee passing the standard filter, with descriptive columns from
        /// the related master tables and the join and resign dates. The columns and joins match
        /// those ReportData_New adds in detail mode, plus do_resign.
        /// </summary>
        public DataTable GetDetailedMasterData(StandardFilters objStandardFilters)
        {
            DataSet ds = null;
            DataTable dt = null;

            try
            {
                sb = new StringBuilder();
                DBCommon.GetCommand(ref mCmd1);
                mCmd1.Parameters.Clear();

                sb.Append(" select empinfo.emp_code,empinfo.emp_t_code,empinfo.emp_name,empgrade.gradeid,empgrade.grade,empbranch.branchid, ");
                sb.Append(" empbranch.branch,empdept.deptid,empdept.dept,user_info.compid,user_info.com_name,desigmaster.DesigId, ");
                sb.Append(" desigmaster.DesigName,empunit.unitid,empunit.unitname,empcategory.categoryid,empcategory.categoryname, ");
                sb.Append(" EmpGroup.GroupID,EmpGroup.GroupName,DivisionMaster.DivisionId,DivisionMaster.DivisionName,empinfo.do_join,empinfo.do_resign ");

                sb.Append(" from empinfo ");
                // Employees with no matching company, grade, branch or department are dropped by
                // these inner joins. The remaining joins are left joins and give nulls.
                sb.Append(" inner join user_info on user_info.compid=empinfo.compid ");
                sb.Append(" inner join empgrade on empgrade.gradeid=empinfo.gradeid  ");
                sb.Append(" inner join empbranch on empbranch.branchid=empinfo.branchid ");
                sb.Append(" inner join empdept on empdept.DeptId=empinfo.DeptId ");
                sb.Append(" left join desigmaster on  desigmaster.DesigId=empinfo.DesigId ");
                sb.Append(" left join DivisionMaster on DivisionMaster.DivisionId=empinfo.DivisionId ");
                sb.Append(" left join empunit on empunit.unitid = empinfo.unitid ");
                sb.Append(" left join empcategory on empcategory.categoryid=empinfo.categoryid ");
                sb.Append(" left join EmpGroup on EmpGroup.GroupID=empinfo.GroupId ");
                sb.Append(" where 1=1 ");
                sb.Append(SpinePayFilters.BuildStdCondition(objStandardFilters, objSpineUserIdentity, "empinfo"));


                mCmd1.CommandText = sb.ToString();
                // No values are bound here; Parameters was cleared when the command was fetched.
                ds = objDB.ExecDataSet(mCmd1.CommandText, mCmd1.Parameters);

                if (ds != null)
                {
                    if (ds.Tables.Count > 0)
                    {
                        dt = ds.Tables[0];
                    }
                }
                return dt;
            }
            catch (Exception ex)
            {
                Type myType = Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Cannot fetch Detailed Master Data.", ex, myType, SylaTec.ExceptionHandler.ExceptionType.ExceptionLog);
                return null;
            }
        }
    }
}
