/*
 * Data access for the StatutoryTracking table, run against the database of the company whose code
 * the constructor receives. The constructor builds one database object from that company's
 * configured connection string, and Save, GetItem, Delete and GetList each fill the shared OleDb
 * command with SQL text and positional parameters before handing both to it. Save inserts or
 * updates depending on SrNo, GetItem and Delete work on one SrNo, and GetList joins user names,
 * adds optional filters and fills in display names from EntityConstantDB lists. Each public method
 * catches its own exceptions, logs them through ExceptionHandler, and returns -1 or null instead
 * of throwing.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Configuration;

using SylaTec;
using DraroTro.BO.Salary;

using PelriZa;
using PelriZa.Interface;
using System.Text;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Data;
using SpinePayCommon.DAL;
using SpinePayCommon.BO;
using System.Data.Common;

namespace DaldeNix.DAL
{
    /// <summary>
    /// which is use to communicate with StatutoryTracking
    /// </summary>
    public class StatutoryTrackingDB
    {
        /// <summary>
        /// Passed to Type.GetType in every catch block so ExceptionHandler.ExceptionLog gets a
        /// class type to tag the logged exception with.
        /// </summary>
        private const String MYNAMESPACE = "DraroTro.DAL.StatutoryTrackingDB";
        /// <summary>
        /// GetList pastes the amount operator straight into the SQL text, so IsValidAmtCond lets
        /// through only exact matches against these strings; "=&gt;" or "like", for example, are
        /// rejected.
        /// </summary>
        private static readonly string[] AllowedAmtConds = { "=", "<", ">", "<=", ">=", "<>", "!=" };
        /// <summary>
        /// The builder, command, reader and entity fields are reassigned at the start of the
        /// methods that use them, so they hold only the state of the latest call on this instance.
        /// </summary>
        StringBuilder sb = null;
        IDatabase objDB = null;
        OleDbCommand mCmd1 = null;
        
        DbDataReader dr = null;
        StatutoryTracking obj = null;
        List<StatutoryTracking> objList = null;
       
        /// <summary>
        /// Kept after construction because GetList passes it on to EntityConstantDB for the lookup
        /// lists.
        /// </summary>
        string mCompanyCode = "";
        int mGDatabaseType = 0;
        string mProvider = "";

         /// <summary>
         /// The company code must name an entry in the configuration's connection strings; for an
         /// unknown code the indexer returns null and reading ConnectionString throws here, before
         /// any method can run.
         /// </summary>
         public StatutoryTrackingDB(string mCompanyCode)
        {
            this.mCompanyCode = mCompanyCode;
            // The raw string is only an intermediate value: it is replaced by the
            // GlobalFunctions.EncodeData result two lines below, and that encoded form is what the
            // factory and DBCommon.GetMaxID receive.
            mProvider = ConfigurationManager.ConnectionStrings[mCompanyCode].ConnectionString;
            // The database type comes from the configured provider name, not from the connection
            // string, and selects which database object the factory builds.
            mGDatabaseType = GlobalFunctions.SetDatabaseType(ConfigurationManager.ConnectionStrings[mCompanyCode].ProviderName);
            mProvider = GlobalFunctions.EncodeData(mProvider);
            objDB = PelriZa.Factory.SpineDatabaseFactory.CreateFactory(mProvider, mGDatabaseType);
        }
        
        /// <summary>
        /// Save Statutory Tracking.
        /// </summary>
        /// <param name="obj">StatutoryTracking</param>
        /// <returns>int</returns>
        public int Save(StatutoryTracking obj)
        {
            // Any exception is logged and turned into a return of -1, so callers must test the
            // return value rather than catch.
            try
            {
               
                    DBCommon.GetCommand(ref mCmd1);
                    sb = new StringBuilder();
                    // A SrNo of 0 means a new record. Any other value updates the existing row
                    // with that key and does not check that the row exists.
                    if (obj.SrNo == 0)
                    {
                        // SrNo comes last in the insert column list so the parameter order below
                        // works for both statements: in the insert it fills the final value, in
                        // the update it fills the WHERE clause. Both statements have 19
                        // placeholders.
                        sb.Append(" Insert into StatutoryTracking( ");
                        sb.Append(" PayType, AppStatus, GovDept, AmtDue");
                        sb.Append(", AmtInterest, AmtPenalty, DueDt, ExecDt");
                        sb.Append(", DelayDays, RespPer, Doc1, Doc2");
                        sb.Append(", Doc3, Doc4, Doc5, UserId");
                        sb.Append(", CreatedDt, Remark " );
                        sb.Append(", SrNo ) ");
                        sb.Append(" values ( ");
                        sb.Append(" ? , ? , ? , ? ");
                        sb.Append(", ? , ? , ? , ? ");
                        sb.Append(", ? , ? , ? , ? ");
                        sb.Append(", ? , ? , ? , ? ");
                        sb.Append(", ? , ? , ? ) ");
                        // The key for the new row is taken from DBCommon.GetMaxID for the SrNo
                        // column and written into obj.SrNo, so the final parameter binds it.
                        obj.SrNo = DBCommon.GetMaxID("StatutoryTracking", "SrNo", mProvider);
                    }
                    else
                    {
                        sb.Append(" Update StatutoryTracking Set  ");
                        sb.Append(" PayType = ?, AppStatus = ?, GovDept = ?, AmtDue = ?");
                        sb.Append(", AmtInterest = ?, AmtPenalty = ?, DueDt = ?, ExecDt = ?");
                        sb.Append(", DelayDays = ?, RespPer = ?, Doc1 = ?, Doc2 = ?");
                        sb.Append(", Doc3 = ?, Doc4 = ?, Doc5 = ?, UserId = ?");
                        sb.Append(", CreatedDt = ? ");
                        sb.Append(", Remark = ? ");
                        sb.Append(" Where SrNo = ?  ");
                    }
                   
                    // OleDb binds "?" placeholders by position, not by the names given below, so
                    // the Add calls must stay in the same order as the columns in both SQL
                    // strings.
                    mCmd1.CommandText = sb.ToString();
                    mCmd1.Parameters.Clear();
                    mCmd1.Parameters.Add("@PayType", OleDbType.Integer).Value = obj.PayType;
                    mCmd1.Parameters.Add("@AppStatus", OleDbType.Integer).Value = obj.AppStatus;
                    mCmd1.Parameters.Add("@GovDept", OleDbType.Integer).Value = obj.GovDept;
                    mCmd1.Parameters.Add("@AmtDue", OleDbType.Double).Value = obj.AmtDue;
                    mCmd1.Parameters.Add("@AmtInterest", OleDbType.Double).Value = obj.AmtInterest;
                    mCmd1.Parameters.Add("@AmtPenalty", OleDbType.Double).Value = obj.AmtPenalty;
                    mCmd1.Parameters.Add("@DueDt", OleDbType.DBDate).Value = obj.DueDt;
                    mCmd1.Parameters.Add("@ExecDt", OleDbType.DBDate).Value = obj.ExecDt;
                    mCmd1.Parameters.Add("@DelayDays", OleDbType.Integer).Value = obj.DelayDays;
                    // Each text field is turned from null to "" and trimmed before binding, so a
                    // null RespPer, Doc or Remark is stored as an empty string. IsNullable is set
                    // but the bound value is never null.
                    mCmd1.Parameters.Add("@RespPer", OleDbType.VarChar); mCmd1.Parameters["@RespPer"].IsNullable = true; mCmd1.Parameters["@RespPer"].Value = Convert.ToString(obj.RespPer ?? "").Trim();
                    mCmd1.Parameters.Add("@Doc1", OleDbType.VarChar); mCmd1.Parameters["@Doc1"].IsNullable = true; mCmd1.Parameters["@Doc1"].Value = Convert.ToString(obj.Doc1 ?? "").Trim();
                    mCmd1.Parameters.Add("@Doc2", OleDbType.VarChar); mCmd1.Parameters["@Doc2"].IsNullable = true; mCmd1.Parameters["@Doc2"].Value = Convert.ToString(obj.Doc2 ?? "").Trim();
                    mCmd1.Parameters.Add("@Doc3", OleDbType.VarChar); mCmd1.Parameters["@Doc3"].IsNullable = true; mCmd1.Parameters["@Doc3"].Value = Convert.ToString(obj.Doc3 ?? "").Trim();
                    mCmd1.Parameters.Add("@Doc4", OleDbType.VarChar); mCmd1.Parameters["@Doc4"].IsNullable = true; mCmd1.Parameters["@Doc4"].Value = Convert.ToString(obj.Doc4 ?? "").Trim();
                    mCmd1.Parameters.Add("@Doc5", OleDbType.VarChar); mCmd1.Parameters["@Doc5"].IsNullable = true; mCmd1.Parameters["@Doc5"].Value = Convert.ToString(obj.Doc5 ?? "").Trim();
                    mCmd1.Parameters.Add("@UserId", OleDbType.Integer).Value = obj.UserId;
                    mCmd1.Parameters.Add("@CreatedDt", OleDbType.DBDate).Value = obj.CreatedDt;
                    mCmd1.Parameters.Add("@Remark", OleDbType.VarChar); mCmd1.Parameters["@Remark"].IsNullable = true; mCmd1.Parameters["@Remark"].Value = Convert.ToString(obj.Remark ?? "").Trim();
                    // For an insert this is the key just assigned above, and for an update it is
                    // the key in the WHERE clause.
                    mCmd1.Parameters.Add("@SrNo", OleDbType.Integer).Value = obj.SrNo;
                    // The method returns whatever objDB.ExecNonQuery returns for the built
                    // statement.
                    return objDB.ExecNonQuery(mCmd1.CommandText, mCmd1.Parameters);
                
               
            }
            catch (Exception e)
            {
                Type classname = Type.GetType(StatutoryTrackingDB.MYNAMESPACE);
                // Logged as critical with the original exception, then -1 is returned in place of
                // the ExecNonQuery result.
                ExceptionHandler.ExceptionLog("Cannot save Statutory Tracking master.", e, classname, ExceptionHandler.ExceptionType.Critical);
                return -1;
            }
        }

        /// <summary>
        /// Get Statutory Tracking details data As StatutoryTracking
        /// </summary>
        /// <param name="id">int</param>
        /// <returns>StatutoryTracking</returns>
        public StatutoryTracking GetItem(int id)
        {
            // Returns a new, default StatutoryTracking when no row matches, and null only when an
            // exception occurred, so callers cannot use null to detect a missing record.
            try
            {
                
               
                // Created before the query, so the method returns this default object when the
                // reader is null or has no rows.
                obj = new StatutoryTracking();
                DBCommon.GetCommand(ref mCmd1);

                sb = new StringBuilder();

                sb.Append(" SELECT  ");
                
                                sb.Append(" SrNo,PayType,AppStatus,GovDept,AmtDue, ");
                sb.Append(" AmtInterest,AmtPenalty,DueDt,ExecDt, ");
                sb.Append(" DelayDays,RespPer,Doc1,Doc2, ");
                sb.Append(" Doc3,Doc4,Doc5,UserId, ");
                sb.Append(" CreatedDt , Remark ");
            sb.Append(" FROM StatutoryTracking ");
                sb.Append(" WHERE SrNo = ? ");
                
                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@SrNo", OleDbType.Integer).Value = id;

                // The reader is stored in the field so the finally block can close it even when a
                // conversion below throws.
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        // Only the first row is read. SrNo is queried as the key, so more than one
                        // row is not expected.
                        dr.Read();
                        
                       // Numeric columns go through value + "" and Conversion.Val: DBNull becomes
                       // "", Val("") is 0, so a null AmtDue reads back as 0.0 and a null PayType
                       // as 0 instead of throwing.
                       obj.SrNo =    Convert.ToInt32(Microsoft.VisualBasic.Conversion.Val( dr["SrNo"] + ""));
                       obj.PayType = Convert.ToInt32(Microsoft.VisualBasic.Conversion.Val(dr["PayType"] + ""));
                       obj.AppStatus = Convert.ToInt32(Microsoft.VisualBasic.Conversion.Val(dr["AppStatus"] + ""));
                       obj.GovDept = Convert.ToInt32(Microsoft.VisualBasic.Conversion.Val(dr["GovDept"] + ""));
                       obj.AmtDue = Convert.ToDouble(Microsoft.VisualBasic.Conversion.Val(dr["AmtDue"] + ""));
                       obj.AmtInterest = Convert.ToDouble(Microsoft.VisualBasic.Conversion.Val(dr["AmtInterest"] + ""));
                       obj.AmtPenalty = Convert.ToDouble(Microsoft.VisualBasic.Conversion.Val(dr["AmtPenalty"] + ""));
                       // DBNull is swapped for a null object, and Convert.ToDateTime(null) gives
                       // DateTime.MinValue, so a missing date reads back as MinValue rather than
                       // failing.
                       obj.DueDt = Convert.ToDateTime(dr["DueDt"] == DBNull.Value ? null : dr["DueDt"]);
                       obj.ExecDt = Convert.ToDateTime(dr["ExecDt"] == DBNull.Value ? null : dr["ExecDt"]);
                       obj.DelayDays = Convert.ToInt32(Microsoft.VisualBasic.Conversion.Val(dr["DelayDays"] + ""));
                       // Concatenating with "" turns DBNull into an empty string, matching how
                       // Save stores nulls for the same columns.
                       obj.RespPer = Convert.ToString(dr["RespPer"] + "");
                       obj.Doc1 = Convert.ToString(dr["Doc1"] + "");
                       obj.Doc2 = Convert.ToString(dr["Doc2"] + "");
                       obj.Doc3 = Convert.ToString(dr["Doc3"] + "");
                       obj.Doc4 = Convert.ToString(dr["Doc4"] + "");
                       obj.Doc5 = Convert.ToString(dr["Doc5"] + "");
                       obj.UserId = Convert.ToInt32(Microsoft.VisualBasic.Conversion.Val(dr["UserId"] + ""));
                       obj.CreatedDt = Convert.ToDateTime(dr["CreatedDt"] == DBNull.Value ? null : dr["CreatedDt"]);
                       obj.Remark = Convert.ToString(dr["Remark"] + "");


                    }
                // Closed here on the normal path, and the finally block closes it only if it is
                // still open.
                dr.Close();
                }
                // Callers get either the filled object or the default one from the start of the
                // method.
                return obj;
            }
            catch (Exception e)
            {
                Type classname = Type.GetType(StatutoryTrackingDB.MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch Statutory Tracking details.", e, classname, ExceptionHandler.ExceptionType.Critical);
                // Logged as critical, and null is returned to mark a failed read.
                return null;
            }
            finally
            {
                // Runs on every path and closes the reader only when it is still open, so the
                // close on the normal path is not repeated.
                if (dr != null)
                {
                    if (!dr.IsClosed) dr.Close();
                }
            }
        }


        

        /// <summary>
        /// Delete Statutory Tracking.
        /// </summary>
        /// <param name="obj">StatutoryTracking</param>
        /// <returns>int</returns>
        public int Delete(StatutoryTracking obj)
        {
            // Only obj.SrNo is used. A null obj throws inside the try and is logged like any
            // database failure, so the method returns -1.
            try
            {

                
                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();
                // Removes at most the single row with that key, and no other table is touched
                // here.
                sb.Append(" Delete from  StatutoryTracking Where SrNo = ?  ");
                mCmd1.CommandText = sb.ToString();

                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@SrNo", OleDbType.Integer).Value = obj.SrNo;
                // The return value is the ExecNonQuery result on success, and -1 after a logged
                // exception.
                return objDB.ExecNonQuery(mCmd1.CommandText, mCmd1.Parameters);
            
                
            }
            catch (Exception e)
            {
                Type classname = Type.GetType(StatutoryTrackingDB.MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot delete Statutory Tracking master.", e, classname, ExceptionHandler.ExceptionType.Critical);
                // Logged as critical, and -1 is returned to mark a failed delete.
                return -1;
            }
        }

        /// <summary>
        /// Get Statutory Tracking details
        /// </summary>
        /// <param name="obj">StatutoryTracking</param>
        /// <returns>List of StatutoryTracking</returns>
        public List<StatutoryTracking> GetList(StatutoryTracking obj)
        {
            // A null filter object returns every row. Each filter field left at 0, empty or
            // without a value adds no condition. The method returns an empty list when nothing
            // matches and null when an exception is logged.
            try
            {

                DBCommon.GetCommand(ref mCmd1);
                // Created before the query so that a query with no matching rows returns an empty
                // list, not null.
                objList = new List<StatutoryTracking>();
                sb = new StringBuilder();
                sb.Append(" SELECT  ");
         
                sb.Append(" SrNo,PayType,AppStatus,GovDept,AmtDue, ");
                sb.Append(" AmtInterest,AmtPenalty,DueDt,ExecDt, ");
                sb.Append(" DelayDays,RespPer,Doc1,Doc2, ");
                // UserId is qualified because both joined tables have that column. UserName comes
                // from the left join and reads as "" when no user matches.
                sb.Append(" Doc3,Doc4,Doc5,StatutoryTracking.UserId,Ua_UserMaster.UserName, ");
                sb.Append(" CreatedDt , Remark ");

                sb.Append(" FROM StatutoryTracking ");
                sb.Append(" Left Join Ua_UserMaster ");
                sb.Append(" ON StatutoryTracking.UserId=Ua_UserMaster.UserId ");
                // The always-true clause lets every optional filter below begin with AND,
                // whichever ones are added.
                sb.Append(" Where 1=1 ");

                // Each condition is added together with its parameter in the same branch, so the
                // placeholder order always matches the parameter order that OleDb binds by
                // position.
                if (obj != null)
                {
                    // The starting value of the upper bound is always replaced before use, because
                    // it is set only inside branches where both ends of a range are present.
                    var dteToDt = DateTime.Now;
                    // Ten seconds added to every range's upper bound.
                    TimeSpan plusTime = new TimeSpan(0, 0, 0, 10);


                    // Zero means no filter for PayType, AppStatus and GovDept, so records stored
                    // with 0 in these columns cannot be selected on their own.
                    if (obj.PayType != 0)
                    {
                        sb.Append(" AND PayType=? ");
                        mCmd1.Parameters.Add("@PayType", OleDbType.Integer).Value = obj.PayType;
                    }
                    if (obj.AppStatus != 0)
                    {
                        sb.Append(" AND AppStatus=? ");
                        mCmd1.Parameters.Add("@AppStatus", OleDbType.Integer).Value = obj.AppStatus;
                    }
                    if (obj.GovDept != 0)
                    {
                        sb.Append(" AND GovDept=? ");
                        mCmd1.Parameters.Add("@GovDept", OleDbType.Integer).Value = obj.GovDept;
                    }
                    if (!String.IsNullOrEmpty(obj.RespPer))
                    {
                        sb.Append(" AND RespPer=? ");
                        mCmd1.Parameters.Add("@RespPer", OleDbType.VarChar).Value = obj.RespPer;
                    }
                    // Applied only when AmtDue is non-zero and AmtCond is an allowed operator. For
                    // example, AmtDue 500 with " >= " gives "AND AmtDue >= ?" bound to 500, while
                    // an unknown operator drops the amount filter without any error.
                    if (obj.AmtDue !=0 && IsValidAmtCond(obj.AmtCond))
                    {
                        sb.Append(" AND AmtDue ");
                        // Inserted as SQL text, not as a parameter, which is why the whitelist
                        // check above must pass first.
                        sb.Append(obj.AmtCond.Trim());
                        sb.Append(" ? ");
                       
                        mCmd1.Parameters.Add("@AmtDue", OleDbType.Double).Value = obj.AmtDue;
                    }

                    // Both ends must have values. A range with only one end set adds no condition
                    // at all.
                    if (obj.FrmDueDt.HasValue && obj.ToDueDt.HasValue)
                    {
                        dteToDt = Convert.ToDateTime(obj.ToDueDt);
                        // A closing bound at midnight becomes 00:00:10 of the same day, and both
                        // bounds are inclusive through >= and <=.
                        dteToDt = dteToDt + plusTime;

                        // The upper placeholder binds the shifted value, while the lower bound is
                        // used as given.
                        sb.Append(" AND DueDt >=?  AND DueDt<=? ");
                        mCmd1.Parameters.Add("@FrmDueDt", OleDbType.DBDate).Value = obj.FrmDueDt;
                        mCmd1.Parameters.Add("@ToDueDt", OleDbType.DBDate).Value = dteToDt;
                    }
                    if (obj.FrmExeDt.HasValue && obj.ToExeDt.HasValue)
                    {
                        dteToDt = Convert.ToDateTime(obj.ToExeDt);
                        dteToDt = dteToDt + plusTime;

                        sb.Append(" AND ExecDt >=?  AND ExecDt<=? ");
                        mCmd1.Parameters.Add("@FrmExeDt", OleDbType.DBDate).Value = obj.FrmExeDt;
                        mCmd1.Parameters.Add("@ToExeDt", OleDbType.DBDate).Value = dteToDt;
                    }

                    if (obj.FrmCreatedDt.HasValue && obj.ToCreatedDt.HasValue)
                    {
                        dteToDt = Convert.ToDateTime(obj.ToCreatedDt);
                        dteToDt = dteToDt + plusTime;

                        sb.Append(" AND CreatedDt >=?  AND CreatedDt<=? ");
                        mCmd1.Parameters.Add("@FrmCreatedDt", OleDbType.DBDate).Value = obj.FrmCreatedDt;
                        mCmd1.Parameters.Add("@ToCreatedDt", OleDbType.DBDate).Value = dteToDt;
                    }
                  

                    // Only positive IDs filter, so 0 or a negative UserId means every user.
                    if (obj.UserId > 0)
                    {
                       sb.Append(" AND StatutoryTracking.UserId=? ");
                       mCmd1.Parameters.Add("@UserId", OleDbType.Integer).Value = obj.UserId;
                    }
                 
                }


                mCmd1.CommandText = sb.ToString();
                // The command text is set only after all optional clauses, so it matches the
                // parameters added along the way.
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        // The three lookup lists are fetched once per call, and only when rows
                        // exist, not once per row.
                        EntityConstantDB objEntityConstantDB = new EntityConstantDB(mCompanyCode);
                        List<EntityConstant> objPayTypeList = objEntityConstantDB.GetList("StatutoryTracking", "PayType");
                        List<EntityConstant> objAppStatusList = objEntityConstantDB.GetList("StatutoryTracking", "AppStatus");
                        List<EntityConstant> objGovDeptList = objEntityConstantDB.GetList("StatutoryTracking", "GovDept");
                        // The loop reuses the obj parameter for each new row, so the filter values
                        // passed in are no longer reachable after this point.
                        while (dr.Read())
                        {
                            
                            // A fresh object for each row, so every list entry is a separate
                            // instance.
                            obj = new StatutoryTracking();
                            obj.SrNo = Convert.ToInt32(Microsoft.VisualBasic.Conversion.Val(dr["SrNo"] + ""));
                            obj.PayType = Convert.ToInt32(Microsoft.VisualBasic.Conversion.Val(dr["PayType"] + ""));
                            // The code is matched to the lookup's ItemVal by its string form, for
                            // example PayType 3 against "3". FirstOrDefault runs at once, so the
                            // lambda sees the current row, and an unmatched code leaves the name
                            // null.
                            obj.PayTypeName = objPayTypeList.Where(x => x.ItemVal == Convert.ToString(obj.PayType)).Select(z => z.ItemText).FirstOrDefault();
                            obj.AppStatus = Convert.ToInt32(Microsoft.VisualBasic.Conversion.Val(dr["AppStatus"] + ""));
                            obj.AppStatusName = objAppStatusList.Where(x => x.ItemVal == Convert.ToString(obj.AppStatus)).Select(z => z.ItemText).FirstOrDefault();
                            obj.GovDept = Convert.ToInt32(Microsoft.VisualBasic.Conversion.Val(dr["GovDept"] + ""));
                            obj.GovDeptName = objGovDeptList.Where(x => x.ItemVal == Convert.ToString(obj.GovDept)).Select(z => z.ItemText).FirstOrDefault();
                            obj.AmtDue = Convert.ToDouble(Microsoft.VisualBasic.Conversion.Val(dr["AmtDue"] + ""));
                            obj.AmtInterest = Convert.ToDouble(Microsoft.VisualBasic.Conversion.Val(dr["AmtInterest"] + ""));
                            obj.AmtPenalty = Convert.ToDouble(Microsoft.VisualBasic.Conversion.Val(dr["AmtPenalty"] + ""));
                            obj.DueDt = Convert.ToDateTime(dr["DueDt"] == DBNull.Value ? null : dr["DueDt"]);
                            obj.ExecDt = Convert.ToDateTime(dr["ExecDt"] == DBNull.Value ? null : dr["ExecDt"]);
                            obj.DelayDays = Convert.ToInt32(Microsoft.VisualBasic.Conversion.Val(dr["DelayDays"] + ""));
                            obj.RespPer = Convert.ToString(dr["RespPer"] + "");
                            obj.Doc1 = Convert.ToString(dr["Doc1"] + "");
                            obj.Doc2 = Convert.ToString(dr["Doc2"] + "");
                            obj.Doc3 = Convert.ToString(dr["Doc3"] + "");
                            obj.Doc4 = Convert.ToString(dr["Doc4"] + "");
                            obj.Doc5 = Convert.ToString(dr["Doc5"] + "");
                            obj.UserId = Convert.ToInt32(Microsoft.VisualBasic.Conversion.Val(dr["UserId"] + ""));
                            // Comes from the joined user table and is read only here, not in
                            // GetItem.
                            obj.UserName = Convert.ToString(dr["UserName"] + "");
                            obj.CreatedDt = Convert.ToDateTime(dr["CreatedDt"] == DBNull.Value ? null : dr["CreatedDt"]);
                            obj.Remark = Convert.ToString(dr["Remark"] + "");
                            objList.Add(obj);
                        }
                    }
                dr.Close();
                }
                // Empty when the reader had no rows, filled otherwise.
                return objList;
            }
            catch (Exception e)
            {
                Type classname = Type.GetType(StatutoryTrackingDB.MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch Statutory Tracking list.", e, classname, ExceptionHandler.ExceptionType.Critical);
                // Logged as critical, and null is returned, which callers must tell apart from an
                // empty result list.
                return null;
            }
            finally
            {
                // Runs on every path and closes the reader if an exception left it open.
                if (dr != null)
                {
                    if (!dr.IsClosed) dr.Close();
                }
            }
        }

        /// <summary>
        /// Checks that the amount condition is a plain comparison operator.
        /// </summary>
        /// <param name="amtCond">string</param>
        /// <returns>bool</returns>
        private static bool IsValidAmtCond(string amtCond)
        {
            // Null or empty conditions are rejected before Trim is called, so Trim never runs on
            // null.
            if (String.IsNullOrEmpty(amtCond)) return false;
            // The match is exact after trimming: " <= " passes as "<=", while "< =" and a string
            // of only spaces fail.
            return AllowedAmtConds.Contains(amtCond.Trim());
        }
       
    }
}
