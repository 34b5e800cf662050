/*
 * Reads daily attendance rows from the DailyAtten table for a date range and turns each row into a
 * DailyAtten object. The constructor looks up the company's connection string and provider name in
 * the configuration, derives a database type and builds the database object that both GetList
 * overloads query. One overload narrows the rows by a comma-separated list of employee codes taken
 * from the filters, the other by a single integer code. Both bind the dates and codes as
 * parameters in the same order as their ? placeholders, and map null columns to zero, an empty
 * string or DateTime.MinValue. A failure is logged and returned as null, while a query that finds
 * no rows returns an empty list.
 */
using Microsoft.VisualBasic;
using SylaTec;
using PelriZa;
using PelriZa.Factory;
using PelriZa.Interface;
using SpinePayCommon.BO;
using DraroTro.BO;
using DraroTro.BO.Attend;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.Common;
using System.Data.OleDb;
using System.Text;

namespace DaldeNix.DAL.Attend
{
    /// <summary>
    /// Each instance is bound to one company's database for its whole life. The command, reader and
    /// current row object are fields rather than locals, so two calls running at once on the same
    /// instance would share them.
    /// </summary>
    public class DailyAttenDB
    {
        /// <summary>
        /// Both catch blocks pass this name to Type.GetType, and the resulting type is recorded
        /// with the logged exception.
        /// </summary>
        private const string MYNAMESPACE = "DaldeNix.DAL.DailyAttenDB";
        private SpineUserIdentity objSpineUserIdentity;
        private StringBuilder sb = null;
        private IDatabase objDB = null;
        /// <summary>
        /// Reused by every GetList call; its parameter collection is cleared before each query so
        /// that values from an earlier call are not sent again.
        /// </summary>
        private OleDbCommand mCmd1 = null;
        /// <summary>
        /// Kept as a field so that the finally block of each GetList can close it even when mapping
        /// a row throws partway through.
        /// </summary>
        private DbDataReader dr = null;
        /// <summary>
        /// Holds the row currently being mapped; a new object is created for every row, so entries
        /// already added to a returned list are not overwritten.
        /// </summary>
        private DailyAtten obj = null;
        private string mCompanyCode = "";
        private string mProvider = "";
        private int mGDatabaseType = 0;
        /// <summary>
        /// Parameterized Constructor of this class
        /// </summary>
        /// <param name="mCompanyCode">Sets the company whose connection string is used</param>
        /// <param name="objSpineUserIdentity">Sets the current user identity</param>
        public DailyAttenDB(string mCompanyCode, SpineUserIdentity objSpineUserIdentity)
        {
            // The company code is also the key into the configuration's connection strings. If no
            // entry has this name, the indexer returns null and reading ConnectionString throws,
            // so the constructor fails before any query can run.
            this.mCompanyCode = mCompanyCode;
            // The raw connection string is passed through GlobalFunctions.EncodeData below, and
            // only that encoded value reaches the factory.
            mProvider = ConfigurationManager.ConnectionStrings[mCompanyCode].ConnectionString;
            // The provider name of the same configuration entry decides the database type handed
            // to SpineDatabaseFactory, so both values must describe the same backend.
            mGDatabaseType = GlobalFunctions.SetDatabaseType(ConfigurationManager.ConnectionStrings[mCompanyCode].ProviderName);
            // 'Encode Data
            mProvider = GlobalFunctions.EncodeData(mProvider);
            // 'Create database connection
            objDB = SpineDatabaseFactory.CreateFactory(mProvider, mGDatabaseType);
            // The caller's identity is stored as given.
            this.objSpineUserIdentity = objSpineUserIdentity;
        }

        /// <summary>
        /// This function fetches records of DailyAtten on the basis of filter condition
        /// </summary>
        /// <param name="objStandardFilters">This is a object of StandardFilters. This object holds selected filter condition</param>
        /// <returns>
        /// Null,
        /// 0 or more records
        /// </returns>
        public List<DailyAtten> GetList(StandardFilters objStandardFilters, DateTime fromDate, DateTime toDate)
        {
            // Created before the try block so that a query with no rows still returns this empty
            // list, while null is kept to signal a failure.
            List<DailyAtten> lstDailyAtten = new List<DailyAtten>();
            try
            {
                // 'Create DB Command
                DBCommon.GetCommand(ref mCmd1);
                // 'Make Query
                sb = new StringBuilder();
                // The column list is identical in both overloads, and the mapping loops read every
                // column by name. A column renamed or removed here makes the row indexer throw,
                // and the caller then receives null instead of a partial list.
                sb.Append(" SELECT  ");
                sb.Append(" emp_code,Dt,ShiftId, ");
                sb.Append(" ShiftInTime,ShiftOutTime,InTime,OutTime, ");
                sb.Append(" TotHrs,LateHrs,EarlyHrs,ExtraHrs, ");
                sb.Append(" OtHrs,DAType1,Portion,DAType2, ");
                sb.Append(" Remarks,VehicleID,LateMark,gr_code, ");
                sb.Append(" br_code,dept,CardPunch,InTimeApprov, ");
                sb.Append(" OutTimeApprov,InOTApprov,OutOTApprov,nOtHrs, ");
                sb.Append(" UploadId,UDAType1,UDAType2,IsTransferred, ");
                sb.Append(" ActOTHrs,EffectiveHrs,mnth_year,BusRouteId, ");
                sb.Append(" EffectiveHrsOT,EffectiveHrsShift,CompMinHrs,LatemarkIn, ");
                sb.Append(" LatemarkOut,DayLock,Co_plus_credit,LM_ABS, ");
                sb.Append(" InLateMark,OutLateMark,emp_code_HR,ModDate, ");
                sb.Append(" IsWO,IsPH,IsLeave,ISSwipe, ");
                sb.Append(" IsFirstHalfDP,IsSecondHalfDP,CutOffRollOverTime,OldDaType1, ");
                sb.Append(" OldDaType2,AF1,AT1,AF2, ");
                sb.Append(" AT2,AF3,AT3,AF4, ");
                sb.Append(" AT4,AF5,AT5,AF6, ");
                sb.Append(" AT6,AF7,AT7,AF8, ");
                sb.Append(" AT8,AF9,AT9,AF10, ");
                sb.Append(" AT10,GradeId,BranchId,DeptId ");
                sb.Append(" FROM DailyAtten ");
                // Both date bounds are inclusive. For example, 1 to 31 January covers both end
                // days when Dt holds dates with no time part.
                sb.Append(" WHERE Dt >= ? AND Dt <= ? ");
                // The employee codes are gathered first, so that the number of ? placeholders
                // appended below matches the number of parameters added later.
                List<string> lstEmpCodes = new List<string>();
                // When the filters object is null or EmployeeID is blank, no employee clause is
                // added and every employee's rows in the date range are returned.
                if (objStandardFilters != null && !string.IsNullOrWhiteSpace(objStandardFilters.EmployeeID))
                {
                    foreach (string empCode in objStandardFilters.EmployeeID.Split(','))
                    {
                        // Blank pieces are dropped, and each remaining piece loses surrounding
                        // spaces and then surrounding single quotes. For example, "'101',
                        // '102',,103" gives 101, 102 and 103.
                        if (!string.IsNullOrWhiteSpace(empCode)) lstEmpCodes.Add(empCode.Trim().Trim('\''));
                    }
                    // One ? is written per kept code instead of the code text itself. With three
                    // codes the clause reads " And emp_code in (?,?,?)".
                    sb.Append(" And emp_code in (" + string.Join(",", lstEmpCodes.ConvertAll(x => "?")) + ")");
                }
                //'Create query required to fetch DailyAtten according to filter condition
                mCmd1.CommandText = sb.ToString();
                // Without this, the parameters added by an earlier call on the shared command
                // would still be in the collection ahead of the new ones.
                mCmd1.Parameters.Clear();
                // The placeholders are unnamed, so the order of Add calls is what matters: from
                // date, then to date, then the codes in the order they were kept.
                mCmd1.Parameters.Add("@DtFrom", OleDbType.Date).Value = fromDate;
                mCmd1.Parameters.Add("@DtTo", OleDbType.Date).Value = toDate;
                for (int i = 0; i < lstEmpCodes.Count; i++)
                {
                    // The codes are bound as text, exactly as they were kept after trimming. The
                    // names @empCode0, @empCode1 and so on only keep the parameter names distinct.
                    mCmd1.Parameters.Add("@empCode" + i, OleDbType.VarWChar).Value = lstEmpCodes[i];
                }

                //'Execute Query
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                // A null reader skips mapping, and the empty list is returned.
                if (dr != null)
                {
                    // When there are no rows, the loop is skipped, the reader is closed and the
                    // empty list is returned.
                    if (dr.HasRows == true)
                    {
                        while (dr.Read())
                        {
                            obj = new DailyAtten();
                            //'Fill DailyAtten properties with their respective values fetched from database
                            obj.emp_code = Convert.ToInt32(Conversion.Val(dr["emp_code"] + ""));
                            // For a DBNull column, null is passed to Convert.ToDateTime, which
                            // returns DateTime.MinValue. Callers therefore see MinValue for a
                            // missing date or time.
                            obj.Dt = Convert.ToDateTime((dr["Dt"] == DBNull.Value ? null : dr["Dt"]));
                            obj.ShiftId = Convert.ToInt32(Conversion.Val(dr["ShiftId"] + ""));
                            obj.ShiftInTime = Convert.ToDateTime((dr["ShiftInTime"] == DBNull.Value ? null : dr["ShiftInTime"]));
                            obj.ShiftOutTime = Convert.ToDateTime((dr["ShiftOutTime"] == DBNull.Value ? null : dr["ShiftOutTime"]));
                            obj.InTime = Convert.ToDateTime((dr["InTime"] == DBNull.Value ? null : dr["InTime"]));
                            obj.OutTime = Convert.ToDateTime((dr["OutTime"] == DBNull.Value ? null : dr["OutTime"]));
                            // Hour and amount columns keep the Double that Conversion.Val returns.
                            // For example, the text "7.5" gives 7.5 and a DBNull column gives 0.
                            obj.TotHrs = Conversion.Val(dr["TotHrs"] + "");
                            obj.LateHrs = Conversion.Val(dr["LateHrs"] + "");
                            obj.EarlyHrs = Conversion.Val(dr["EarlyHrs"] + "");
                            obj.ExtraHrs = Conversion.Val(dr["ExtraHrs"] + "");
                            obj.OtHrs = Conversion.Val(dr["OtHrs"] + "");
                            // Appending "" turns DBNull into an empty string, so text properties
                            // are never null after mapping.
                            obj.DAType1 = Convert.ToString(dr["DAType1"] + "");
                            obj.Portion = Conversion.Val(dr["Portion"] + "");
                            obj.DAType2 = Convert.ToString(dr["DAType2"] + "");
                            obj.Remarks = Convert.ToString(dr["Remarks"] + "");
                            obj.VehicleID = Convert.ToInt32(Conversion.Val(dr["VehicleID"] + ""));
                            obj.LateMark = Conversion.Val(dr["LateMark"] + "");
                            obj.gr_code = Convert.ToString(dr["gr_code"] + "");
                            obj.br_code = Convert.ToString(dr["br_code"] + "");
                            obj.dept = Convert.ToString(dr["dept"] + "");
                            obj.CardPunch = Conversion.Val(dr["CardPunch"] + "");
                            obj.InTimeApprov = Convert.ToString(dr["InTimeApprov"] + "");
                            obj.OutTimeApprov = Convert.ToString(dr["OutTimeApprov"] + "");
                            obj.InOTApprov = Convert.ToString(dr["InOTApprov"] + "");
                            obj.OutOTApprov = Convert.ToString(dr["OutOTApprov"] + "");
                            obj.nOtHrs = Conversion.Val(dr["nOtHrs"] + "");
                            obj.UploadId = Convert.ToInt32(Conversion.Val(dr["UploadId"] + ""));
                            obj.UDAType1 = Convert.ToString(dr["UDAType1"] + "");
                            obj.UDAType2 = Convert.ToString(dr["UDAType2"] + "");
                            // Flag columns are converted to Byte. A value that rounds below 0 or
                            // above 255 makes Convert.ToByte throw OverflowException, which ends
                            // the whole call through the catch block with a null result.
                            obj.IsTransferred = Convert.ToByte(Conversion.Val(dr["IsTransferred"] + ""));
                            obj.ActOTHrs = Conversion.Val(dr["ActOTHrs"] + "");
                            obj.EffectiveHrs = Conversion.Val(dr["EffectiveHrs"] + "");
                            obj.mnth_year = Convert.ToInt32(Conversion.Val(dr["mnth_year"] + ""));
                            obj.BusRouteId = Convert.ToInt32(Conversion.Val(dr["BusRouteId"] + ""));
                            obj.EffectiveHrsOT = Conversion.Val(dr["EffectiveHrsOT"] + "");
                            obj.EffectiveHrsShift = Conversion.Val(dr["EffectiveHrsShift"] + "");
                            obj.CompMinHrs = Conversion.Val(dr["CompMinHrs"] + "");
                            obj.LatemarkIn = Conversion.Val(dr["LatemarkIn"] + "");
                            obj.LatemarkOut = Conversion.Val(dr["LatemarkOut"] + "");
                            obj.DayLock = Convert.ToByte(Conversion.Val(dr["DayLock"] + ""));
                            obj.Co_plus_credit = Conversion.Val(dr["Co_plus_credit"] + "");
                            obj.LM_ABS = Conversion.Val(dr["LM_ABS"] + "");
                            obj.InLateMark = Conversion.Val(dr["InLateMark"] + "");
                            obj.OutLateMark = Conversion.Val(dr["OutLateMark"] + "");
                            obj.emp_code_HR = Convert.ToInt32(Conversion.Val(dr["emp_code_HR"] + ""));
                            obj.ModDate = Convert.ToDateTime((dr["ModDate"] == DBNull.Value ? null : dr["ModDate"]));
                            obj.IsWO = Convert.ToByte(Conversion.Val(dr["IsWO"] + ""));
                            obj.IsPH = Convert.ToByte(Conversion.Val(dr["IsPH"] + ""));
                            obj.IsLeave = Convert.ToByte(Conversion.Val(dr["IsLeave"] + ""));
                            obj.ISSwipe = Convert.ToByte(Conversion.Val(dr["ISSwipe"] + ""));
                            obj.IsFirstHalfDP = Convert.ToByte(Conversion.Val(dr["IsFirstHalfDP"] + ""));
                            obj.IsSecondHalfDP = Convert.ToByte(Conversion.Val(dr["IsSecondHalfDP"] + ""));
                            obj.CutOffRollOverTime = Conversion.Val(dr["CutOffRollOverTime"] + "");
                            obj.OldDaType1 = Convert.ToString(dr["OldDaType1"] + "");
                            obj.OldDaType2 = Convert.ToString(dr["OldDaType2"] + "");
                            // The AF and AT pairs from 1 to 10 are mapped the same way as the
                            // other numeric columns, with missing values becoming 0.
                            obj.AF1 = Conversion.Val(dr["AF1"] + "");
                            obj.AT1 = Conversion.Val(dr["AT1"] + "");
                            obj.AF2 = Conversion.Val(dr["AF2"] + "");
                            obj.AT2 = Conversion.Val(dr["AT2"] + "");
                            obj.AF3 = Conversion.Val(dr["AF3"] + "");
                            obj.AT3 = Conversion.Val(dr["AT3"] + "");
                            obj.AF4 = Conversion.Val(dr["AF4"] + "");
                            obj.AT4 = Conversion.Val(dr["AT4"] + "");
                            obj.AF5 = Conversion.Val(dr["AF5"] + "");
                            obj.AT5 = Conversion.Val(dr["AT5"] + "");
                            obj.AF6 = Conversion.Val(dr["AF6"] + "");
                            obj.AT6 = Conversion.Val(dr["AT6"] + "");
                            obj.AF7 = Conversion.Val(dr["AF7"] + "");
                            obj.AT7 = Conversion.Val(dr["AT7"] + "");
                            obj.AF8 = Conversion.Val(dr["AF8"] + "");
                            obj.AT8 = Conversion.Val(dr["AT8"] + "");
                            obj.AF9 = Conversion.Val(dr["AF9"] + "");
                            obj.AT9 = Conversion.Val(dr["AT9"] + "");
                            obj.AF10 = Conversion.Val(dr["AF10"] + "");
                            obj.AT10 = Conversion.Val(dr["AT10"] + "");
                            // An id that does not fit in Int32 throws OverflowException in
                            // Convert.ToInt32, and the method then returns null instead of a
                            // partial list.
                            obj.GradeId = Convert.ToInt32(Conversion.Val(dr["GradeId"] + ""));
                            obj.BranchId = Convert.ToInt32(Conversion.Val(dr["BranchId"] + ""));
                            obj.DeptId = Convert.ToInt32(Conversion.Val(dr["DeptId"] + ""));

                            //'Adds the DailyAtten object into generic list
                            lstDailyAtten.Add(obj);
                        }
                    }
                    // The reader is closed as soon as reading ends. The check in the finally block
                    // then finds it closed and does not close it a second time.
                    dr.Close();
                }
                //Returns the generic list containing DailyAtten object
                return lstDailyAtten;
            }
            catch (Exception ex)
            {
                //'Logs the exception
                Type aClassType = System.Type.GetType(MYNAMESPACE);
                // The exception is logged here rather than rethrown, so callers only see it as a
                // null return.
                ExceptionHandler.ExceptionLog("Cannot fetch DailyAtten.", ex, aClassType, ExceptionHandler.ExceptionType.BOException);
                // Null here, as opposed to an empty list, is how callers can tell a failed read
                // from a date range with no data.
                return null;
            }
            finally
            {
                // This also runs when mapping throws partway through, so the reader is released on
                // the failure path too.
                if (dr != null)
                {
                    if (!dr.IsClosed) dr.Close();
                }
            }
        }

        /// <summary>
        /// This function fetches records of Daily Attendence
        /// </summary>
        /// <param name="emp_code">This is employee code</param>
        /// <param name="fromDate">This is from date</param>
        /// <param name="toDate">This is to date</param>
        /// <returns>
        /// Null,
        /// 0 or more records 
        /// </returns>
        public List<DailyAtten> GetList(int emp_code, DateTime fromDate, DateTime toDate)
        {
            // Same flow as the filter overload, but for exactly one employee code, with no
            // splitting or trimming.
            List<DailyAtten> lstDailyAtten = new List<DailyAtten>();
            try
            {
                // 'Create DB Command
                DBCommon.GetCommand(ref mCmd1);
                // 'Make Query
                sb = new StringBuilder();
                sb.Append(" SELECT  ");
                sb.Append(" emp_code,Dt,ShiftId, ");
                sb.Append(" ShiftInTime,ShiftOutTime,InTime,OutTime, ");
                sb.Append(" TotHrs,LateHrs,EarlyHrs,ExtraHrs, ");
                sb.Append(" OtHrs,DAType1,Portion,DAType2, ");
                sb.Append(" Remarks,VehicleID,LateMark,gr_code, ");
                sb.Append(" br_code,dept,CardPunch,InTimeApprov, ");
                sb.Append(" OutTimeApprov,InOTApprov,OutOTApprov,nOtHrs, ");
                sb.Append(" UploadId,UDAType1,UDAType2,IsTransferred, ");
                sb.Append(" ActOTHrs,EffectiveHrs,mnth_year,BusRouteId, ");
                sb.Append(" EffectiveHrsOT,EffectiveHrsShift,CompMinHrs,LatemarkIn, ");
                sb.Append(" LatemarkOut,DayLock,Co_plus_credit,LM_ABS, ");
                sb.Append(" InLateMark,OutLateMark,emp_code_HR,ModDate, ");
                sb.Append(" IsWO,IsPH,IsLeave,ISSwipe, ");
                sb.Append(" IsFirstHalfDP,IsSecondHalfDP,CutOffRollOverTime,OldDaType1, ");
                sb.Append(" OldDaType2,AF1,AT1,AF2, ");
                sb.Append(" AT2,AF3,AT3,AF4, ");
                sb.Append(" AT4,AF5,AT5,AF6, ");
                sb.Append(" AT6,AF7,AT7,AF8, ");
                sb.Append(" AT8,AF9,AT9,AF10, ");
                sb.Append(" AT10,GradeId,BranchId,DeptId ");
                sb.Append(" FROM DailyAtten ");
                sb.Append(" WHERE Dt >= ? AND Dt <= ? ");
                // The single employee placeholder comes after the two date placeholders, so its
                // parameter must be added third.
                sb.Append(" and emp_code = ? ");
                //'Create query required to fetch DailyAtten according to filter condition
                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@DtFrom", OleDbType.Date).Value = fromDate;
                mCmd1.Parameters.Add("@DtTo", OleDbType.Date).Value = toDate;
                // Unlike the filter overload, which binds codes as text, this one binds the code
                // as an integer.
                mCmd1.Parameters.Add("@empCode", OleDbType.Integer).Value = emp_code;

                // Each row is mapped with the same conversions as in the filter overload, so a
                // change to a column's conversion must be made in both loops.
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows == true)
                    {
                        while (dr.Read())
                        {
                            obj = new DailyAtten();
                            //'Fill DailyAtten properties with their respective values fetched from database
                            obj.emp_code = Convert.ToInt32(Conversion.Val(dr["emp_code"] + ""));
                            obj.Dt = Convert.ToDateTime((dr["Dt"] == DBNull.Value ? null : dr["Dt"]));
                            obj.ShiftId = Convert.ToInt32(Conversion.Val(dr["ShiftId"] + ""));
                            obj.ShiftInTime = Convert.ToDateTime((dr["ShiftInTime"] == DBNull.Value ? null : dr["ShiftInTime"]));
                            obj.ShiftOutTime = Convert.ToDateTime((dr["ShiftOutTime"] == DBNull.Value ? null : dr["ShiftOutTime"]));
                            obj.InTime = Convert.ToDateTime((dr["InTime"] == DBNull.Value ? null : dr["InTime"]));
                            obj.OutTime = Convert.ToDateTime((dr["OutTime"] == DBNull.Value ? null : dr["OutTime"]));
                            obj.TotHrs = Conversion.Val(dr["TotHrs"] + "");
                            obj.LateHrs = Conversion.Val(dr["LateHrs"] + "");
                            obj.EarlyHrs = Conversion.Val(dr["EarlyHrs"] + "");
                            obj.ExtraHrs = Conversion.Val(dr["ExtraHrs"] + "");
                            obj.OtHrs = Conversion.Val(dr["OtHrs"] + "");
                            obj.DAType1 = Convert.ToString(dr["DAType1"] + "");
                            obj.Portion = Conversion.Val(dr["Portion"] + "");
                            obj.DAType2 = Convert.ToString(dr["DAType2"] + "");
                            obj.Remarks = Convert.ToString(dr["Remarks"] + "");
                            obj.VehicleID = Convert.ToInt32(Conversion.Val(dr["VehicleID"] + ""));
                            obj.LateMark = Conversion.Val(dr["LateMark"] + "");
                            obj.gr_code = Convert.ToString(dr["gr_code"] + "");
                            obj.br_code = Convert.ToString(dr["br_code"] + "");
                            obj.dept = Convert.ToString(dr["dept"] + "");
                            obj.CardPunch = Conversion.Val(dr["CardPunch"] + "");
                            obj.InTimeApprov = Convert.ToString(dr["InTimeApprov"] + "");
                            obj.OutTimeApprov = Convert.ToString(dr["OutTimeApprov"] + "");
                            obj.InOTApprov = Convert.ToString(dr["InOTApprov"] + "");
                            obj.OutOTApprov = Convert.ToString(dr["OutOTApprov"] + "");
                            obj.nOtHrs = Conversion.Val(dr["nOtHrs"] + "");
                            obj.UploadId = Convert.ToInt32(Conversion.Val(dr["UploadId"] + ""));
                            obj.UDAType1 = Convert.ToString(dr["UDAType1"] + "");
                            obj.UDAType2 = Convert.ToString(dr["UDAType2"] + "");
                            obj.IsTransferred = Convert.ToByte(Conversion.Val(dr["IsTransferred"] + ""));
                            obj.ActOTHrs = Conversion.Val(dr["ActOTHrs"] + "");
                            obj.EffectiveHrs = Conversion.Val(dr["EffectiveHrs"] + "");
                            obj.mnth_year = Convert.ToInt32(Conversion.Val(dr["mnth_year"] + ""));
                            obj.BusRouteId = Convert.ToInt32(Conversion.Val(dr["BusRouteId"] + ""));
                            obj.EffectiveHrsOT = Conversion.Val(dr["EffectiveHrsOT"] + "");
                            obj.EffectiveHrsShift = Conversion.Val(dr["EffectiveHrsShift"] + "");
                            obj.CompMinHrs = Conversion.Val(dr["CompMinHrs"] + "");
                            obj.LatemarkIn = Conversion.Val(dr["LatemarkIn"] + "");
                            obj.LatemarkOut = Conversion.Val(dr["LatemarkOut"] + "");
                            obj.DayLock = Convert.ToByte(Conversion.Val(dr["DayLock"] + ""));
                            obj.Co_plus_credit = Conversion.Val(dr["Co_plus_credit"] + "");
                            obj.LM_ABS = Conversion.Val(dr["LM_ABS"] + "");
                            obj.InLateMark = Conversion.Val(dr["InLateMark"] + "");
                            obj.OutLateMark = Conversion.Val(dr["OutLateMark"] + "");
                            obj.emp_code_HR = Convert.ToInt32(Conversion.Val(dr["emp_code_HR"] + ""));
                            obj.ModDate = Convert.ToDateTime((dr["ModDate"] == DBNull.Value ? null : dr["ModDate"]));
                            obj.IsWO = Convert.ToByte(Conversion.Val(dr["IsWO"] + ""));
                            obj.IsPH = Convert.ToByte(Conversion.Val(dr["IsPH"] + ""));
                            obj.IsLeave = Convert.ToByte(Conversion.Val(dr["IsLeave"] + ""));
                            obj.ISSwipe = Convert.ToByte(Conversion.Val(dr["ISSwipe"] + ""));
                            obj.IsFirstHalfDP = Convert.ToByte(Conversion.Val(dr["IsFirstHalfDP"] + ""));
                            obj.IsSecondHalfDP = Convert.ToByte(Conversion.Val(dr["IsSecondHalfDP"] + ""));
                            obj.CutOffRollOverTime = Conversion.Val(dr["CutOffRollOverTime"] + "");
                            obj.OldDaType1 = Convert.ToString(dr["OldDaType1"] + "");
                            obj.OldDaType2 = Convert.ToString(dr["OldDaType2"] + "");
                            obj.AF1 = Conversion.Val(dr["AF1"] + "");
                            obj.AT1 = Conversion.Val(dr["AT1"] + "");
                            obj.AF2 = Conversion.Val(dr["AF2"] + "");
                            obj.AT2 = Conversion.Val(dr["AT2"] + "");
                            obj.AF3 = Conversion.Val(dr["AF3"] + "");
                            obj.AT3 = Conversion.Val(dr["AT3"] + "");
                            obj.AF4 = Conversion.Val(dr["AF4"] + "");
                            obj.AT4 = Conversion.Val(dr["AT4"] + "");
                            obj.AF5 = Conversion.Val(dr["AF5"] + "");
                            obj.AT5 = Conversion.Val(dr["AT5"] + "");
                            obj.AF6 = Conversion.Val(dr["AF6"] + "");
                            obj.AT6 = Conversion.Val(dr["AT6"] + "");
                            obj.AF7 = Conversion.Val(dr["AF7"] + "");
                            obj.AT7 = Conversion.Val(dr["AT7"] + "");
                            obj.AF8 = Conversion.Val(dr["AF8"] + "");
                            obj.AT8 = Conversion.Val(dr["AT8"] + "");
                            obj.AF9 = Conversion.Val(dr["AF9"] + "");
                            obj.AT9 = Conversion.Val(dr["AT9"] + "");
                            obj.AF10 = Conversion.Val(dr["AF10"] + "");
                            obj.AT10 = Conversion.Val(dr["AT10"] + "");
                            obj.GradeId = Convert.ToInt32(Conversion.Val(dr["GradeId"] + ""));
                            obj.BranchId = Convert.ToInt32(Conversion.Val(dr["BranchId"] + ""));
                            obj.DeptId = Convert.ToInt32(Conversion.Val(dr["DeptId"] + ""));

                            //'Adds the DailyAtten object into generic list
                            lstDailyAtten.Add(obj);
                        }
                    }
                    // Closed here on success; the finally block only closes a reader that is still
                    // open.
                    dr.Close();
                }
                //Returns the generic list containing DailyAtten object
                return lstDailyAtten;
            }
            catch (Exception ex)
            {
                //'Logs the exception
                Type aClassType = System.Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch DailyAtten.", ex, aClassType, ExceptionHandler.ExceptionType.BOException);
                // A failure is returned as null, as in the filter overload, so callers must check
                // for null before using the list.
                return null;
            }
            finally
            {
                // Runs on both the success and failure paths, so the shared reader field is never
                // left open after this call.
                if (dr != null)
                {
                    if (!dr.IsClosed) dr.Close();
                }
            }
        }
    }
}
