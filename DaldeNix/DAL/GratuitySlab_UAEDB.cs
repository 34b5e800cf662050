/*
 * Stores and reads gratuity slab definitions and builds the gratuity calculation reports. A slab
 * is a set of day bands (FromDays, ToDays, GratuityDays) for one contract type, exit type and
 * country, saved as one GratuitySlab_UAE row per selected grade per band, all sharing a SlabID.
 * Save runs ValidateSlab, which calls GetSlabId once per grade to find clashes; then, inside a
 * transaction, it clears any old rows with DeleteSlabDetails and inserts the new rows. GetList and
 * GetItem read the rows back. The two report methods build one SQL statement each and return its
 * first result table. Every method reuses the same instance command, builder and reader fields.
 */
using DaldeNix.DAL;
using PelriZa;
using PelriZa.Interface;
using PelriZa.Factory;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;
using System.Linq;
using System.Text;
using DraroTro.BO.Salary;
using System.Configuration;
using SylaTec;
using DraroTro.DAL;
using DraroTro.BO;
using Microsoft.VisualBasic;
using SpinePayCommon.BO;
using SpineDBHelper;

namespace DaldeNix.DAL
{
    /// <summary>
    /// Each public method returns a fallback value (-1, false or null) after logging a caught
    /// exception, so callers check return values rather than catching exceptions.
    /// </summary>
    public class GratuitySlab_UAEDB
    {
        #region Constants

        /// <summary>
        /// Passed to Type.GetType in every catch block to supply the type argument for
        /// ExceptionHandler.ExceptionLog.
        /// </summary>
        private const string MYNAMESPACE = " DaldeNix.DAL.GratuitySlab_UAEDB";

        #endregion

        #region Private Variables

        /// <summary>
        /// The query builder, command and reader are shared by all methods, so each method resets
        /// them before use, and a nested call such as DeleteSlabDetails inside Save replaces the
        /// caller's text and parameters.
        /// </summary>
        private StringBuilder sb = null;
        private IDatabase objDB = null;
        private OleDbCommand mCmd1 = null;
        private DbDataReader dr = null;
        private GratuitySlab_UAE obj = null;
        private List<GratuitySlab_UAE> objList = null;
        /// <summary>
        /// mCompanyCode selects the connection string entry; it is also passed on to GradeDB when
        /// ValidateSlab builds its error message.
        /// </summary>
        private string mCompanyCode = "";
        /// <summary>
        /// Holds the connection string after SylaTec.GlobalFunctions.EncodeData has run; this
        /// encoded form goes to the database factory and to DBCommon.GetMaxID.
        /// </summary>
        private string mProvider = "";
        private int mGDatabaseType = 0;
        /// <summary>
        /// Passed into SpinePayFilters.BuildStdCondition in both report methods, so the report
        /// filters depend on this identity.
        /// </summary>
        private SpineUserIdentity objSpineUserIdentity = null;
        #endregion

        #region constructor

        /// <summary>
        /// mCompanyCode must name an entry in the connection strings section; ConfigurationManager
        /// returns null for an unknown name, and the constructor would then throw.
        /// </summary>
        public GratuitySlab_UAEDB(string mCompanyCode, SpineUserIdentity objSpineUserIdentity)
        {
            this.mCompanyCode = mCompanyCode;
            this.objSpineUserIdentity = objSpineUserIdentity;
            mProvider = ConfigurationManager.ConnectionStrings[mCompanyCode].ConnectionString; ;
            // The provider name in the config entry decides the database type code that
            // SpineDatabaseFactory uses to pick its implementation.
            mGDatabaseType = SylaTec.GlobalFunctions.SetDatabaseType(ConfigurationManager.ConnectionStrings[mCompanyCode].ProviderName);
            mProvider = SylaTec.GlobalFunctions.EncodeData(mProvider);
            objDB = SpineDatabaseFactory.CreateFactory(mProvider, mGDatabaseType);
        }

        #endregion

        /// <summary>
        /// Returns the SlabID of the first row that matches the grade, contract type, exit type and
        /// country. It returns 0 when no row matches and -1 when the query throws.
        /// </summary>
        public int GetSlabId(GratuitySlab_UAE obj, int GradeId = 0)
        {
            try
            {
                int mSlabId = 0;
                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();
                sb.Append(" SELECT SlabID FROM GratuitySlab_UAE ");
                sb.Append(" WHERE GradeId = ? AND ContractType = ? AND ExitType = ? AND CountryId = ?");
                mCmd1.Parameters.Clear();
                // A GradeId of 0 means no grade was passed, so the value comes from
                // obj.objSingleSelection.Sngl_GradeID through Convert.ToInt32; in that case the
                // selection must hold a single integer.
                mCmd1.Parameters.Add("@GradeId", OleDbType.Integer).Value = GradeId == 0 ? Convert.ToInt32(obj.objSingleSelection.Sngl_GradeID) : GradeId;
                // OleDb binds "?" placeholders by position, not by name, so these four Add calls
                // must stay in the same order as the WHERE clause.
                mCmd1.Parameters.Add("@ContractType", OleDbType.TinyInt).Value = obj.ContractType;
                mCmd1.Parameters.Add("@ExitType", OleDbType.TinyInt).Value = obj.ExitType;
                mCmd1.Parameters.Add("@CountryId", OleDbType.Integer).Value = obj.CountryId;
                mCmd1.CommandText = sb.ToString();
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    // Only the first row is read. All rows of one slab share the same SlabID, so
                    // the duplicate rows that Save writes for each band do not change the result.
                    if (dr.HasRows)
                    {
                        dr.Read();
                        mSlabId = Convert.ToInt32(dr["SlabID"]);
                    }
                    dr.Close();
                }
                return mSlabId;
            }
            catch (Exception ex)
            {
                Type m_rfType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Can not Get slab ID.", ex, m_rfType, ExceptionHandler.ExceptionType.SystemException);
                return -1;
            }
        }

        /// <summary>
        /// Returns false with ErrMsg set when validation fails or any step throws. On success,
        /// obj.SlabID holds the id that was used, which is new when it started at 0.
        /// </summary>
        public bool Save(GratuitySlab_UAE obj, ref string ErrMsg)
        {
            try
            {
                // Validation runs before GetCommand and BeginTrans because GetSlabId also uses
                // mCmd1 and sb; the command is fetched again afterwards for the insert.
                if (!ValidateSlab(obj, ref ErrMsg))
                {
                    return false;
                }
                DBCommon.GetCommand(ref mCmd1);
                objDB.BeginTrans();
                if (obj.SlabID == 0)
                {
                    // New slabs take their id from DBCommon.GetMaxID on the SlabId column, read
                    // with the encoded connection string.
                    obj.SlabID = DBCommon.GetMaxID("GratuitySlab_UAE", "SlabId", mProvider);
                }
                else
                {
                    // An edit is saved as delete-then-reinsert under the same SlabID.
                    // DeleteSlabDetails returns -1 instead of throwing, so the -1 is turned into
                    // an exception here so that the catch block rolls back.
                    if (DeleteSlabDetails(obj.SlabID) < 0) throw new Exception("Can not delete slab details.");

                }

                // The insert text and parameters are built only after DeleteSlabDetails returns,
                // because that call replaces sb and clears the parameters.
                sb = new StringBuilder();
                sb.Append(" INSERT INTO GratuitySlab_UAE ");
                sb.Append(" (col_code, GradeId, ContractType, ExitType, CountryId, FromDays, ToDays, GratuityDays, slabID) ");
                sb.Append(" VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?) ");

                mCmd1.Parameters.Clear();
                // A null col_code is bound as DBNull.Value so the column is stored as SQL NULL.
                if (obj.col_code == null)
                {
                    mCmd1.Parameters.Add("@col_code", OleDbType.VarChar).Value = DBNull.Value;
                }
                else
                {
                    mCmd1.Parameters.Add("@col_code", OleDbType.VarChar).Value = obj.col_code;
                }

                // GradeId, FromDays, ToDays and GratuityDays are added without values and filled
                // inside the loops below. Their positions must still match the column list:
                // col_code, GradeId, ContractType, ExitType, CountryId, FromDays, ToDays,
                // GratuityDays, slabID.
                mCmd1.Parameters.Add("@GradeId", OleDbType.Integer);
                mCmd1.Parameters.Add("@ContractType", OleDbType.TinyInt).Value = obj.ContractType;
                mCmd1.Parameters.Add("@ExitType", OleDbType.TinyInt).Value = obj.ExitType;
                mCmd1.Parameters.Add("@countryId", OleDbType.Integer).Value = obj.CountryId;
                mCmd1.Parameters.Add("@FromDays", OleDbType.Integer);
                mCmd1.Parameters.Add("@ToDays", OleDbType.Integer);
                mCmd1.Parameters.Add("@GratuityDays", OleDbType.Double);
                mCmd1.Parameters.Add("@SlabId", OleDbType.Integer).Value = obj.SlabID;

                // Turns the grade selection string into a list of integers; GetItem rebuilds the
                // string from the stored rows with ConvertToCommaSeperatedString.
                List<int> lstGrade = CsharpHelper.ConvertToListInt(obj.objSingleSelection.Sngl_GradeID);

                // One row is written for each grade-and-band pair. For example, grades 3 and 5
                // with two bands give four rows, all with the same SlabID and contract, exit and
                // country values.
                foreach (int GradeId in lstGrade)
                {
                    mCmd1.Parameters["@GradeId"].Value = GradeId;
                    foreach (SlabMast_UAE slab in obj.lstSlabMast)
                    {
                        mCmd1.Parameters["@FromDays"].Value = slab.FromDays;
                        mCmd1.Parameters["@ToDays"].Value = slab.ToDays;
                        mCmd1.Parameters["@GratuityDays"].Value = slab.Graduity;
                        objDB.ExecNonQuery(sb.ToString(), mCmd1.Parameters);
                    }
                }

                // The commit comes only after every insert has succeeded; any exception along the
                // way reaches the RollbackTrans call in the catch block.
                objDB.CommitTrans(true);
                return true;
            }
            catch (Exception ex)
            {
                objDB.RollbackTrans(true);
                Type m_rfType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot save Slab UAE.", ex, m_rfType, ExceptionHandler.ExceptionType.SystemException);
                // The caller gets a generic message; the real exception goes only to the log.
                ErrMsg = "Something went wrong";
                return false;
            }
        }

        /// <summary>
        /// Deletes every row with the given SlabID, covering all grades and bands. It returns 1
        /// after the call completes and -1 if it throws. It is called both on its own and inside
        /// the transactions opened by Save and Delete.
        /// </summary>
        public int DeleteSlabDetails(int slabId)
        {
            try
            {
                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();
                sb.Append(" DELETE FROM GratuitySlab_UAE WHERE SlabID = ? ");
                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@slabId", OleDbType.Integer).Value = slabId;
                mCmd1.CommandText = sb.ToString();
                objDB.ExecTrans(mCmd1.CommandText, mCmd1.Parameters);
                return 1;
            }
            catch (Exception ex)
            {
                Type m_rfType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Can not delete slab details.", ex, m_rfType, ExceptionHandler.ExceptionType.SystemException);
                return -1;
            }
        }

        /// <summary>
        /// Returns one entry per distinct slab-and-grade pair, showing display names in place of
        /// codes. It returns an empty list when there are no rows and null on error.
        /// </summary>
        public List<GratuitySlab_UAE> GetList()
        {
            try
            {
                List<GratuitySlab_UAE> lstSlab = new List<GratuitySlab_UAE>();
                GratuitySlab_UAE objSlab = null;
                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();
                // DISTINCT over these display columns merges the separate band rows of a slab into
                // one line per grade. A slab saved for grades 3 and 5 therefore appears twice,
                // once under each grade name.
                sb.Append(" SELECT DISTINCT SlabId, empgrade.grade, col_code, contractType.itemText ContractTypeName, ");
                sb.Append(" exitType.ItemText ExitTypeName,CountryMaster.CountryName CountryIdName ");
                sb.Append(" FROM GratuitySlab_UAE ");
                sb.Append(" INNER JOIN empgrade ON empgrade.GradeId = GratuitySlab_UAE.GradeId ");
                // Contract and exit codes are turned into text through constMast rows filtered by
                // TabName and FieldName. Because these are inner joins, a slab whose code has no
                // matching constMast or CountryMaster row does not appear.
                sb.Append(" INNER JOIN constMast contractType ON contractType.ItemVal = GratuitySlab_UAE.ContractType ");
                sb.Append(" AND contractType.TabName = 'EmpInfo_Int' AND contractType.FieldName = 'ContractType_UAE' ");
                sb.Append(" INNER JOIN constMast exitType ON exitType.ItemVal = GratuitySlab_UAE.ExitType ");
                sb.Append(" AND exitType.TabName = 'EmpInfo_Int' AND exitType.FieldName = 'ExitType_UAE' ");
                sb.Append(" INNER JOIN CountryMaster ON CountryMaster.CountryId = GratuitySlab_UAE.CountryId ");
                mCmd1.Parameters.Clear();
                mCmd1.CommandText = sb.ToString();
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        while (dr.Read())
                        {
                            objSlab = new GratuitySlab_UAE();
                            // Conversion.Val reads the leading number of the text, so this parse
                            // yields 0 instead of throwing on a non-numeric value.
                            objSlab.SlabID = Convert.ToInt32(Conversion.Val(Convert.ToString(dr["SlabId"])));
                            objSlab.Grade = Convert.ToString(Convert.ToString(dr["grade"]));
                            objSlab.col_code = Convert.ToString(Convert.ToString(dr["col_code"]));
                            objSlab.ContractTypeName = Convert.ToString(Convert.ToString(dr["ContractTypeName"]));
                            objSlab.ExitTypeName = Convert.ToString(Convert.ToString(dr["ExitTypeName"]));
                            objSlab.CountryIdName = Convert.ToString(Convert.ToString(dr["CountryIdName"]));
                            lstSlab.Add(objSlab);
                        }
                    }
                    dr.Close();
                }
                return lstSlab;
            }
            catch (Exception ex)
            {
                Type m_rfType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Can not get slab list.", ex, m_rfType, ExceptionHandler.ExceptionType.SystemException);
                return null;
            }
            finally
            {
                // The finally block closes the shared reader if the loop threw before the normal
                // dr.Close call.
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
        /// Rebuilds one slab for editing: its header values, its grade list and its ordered bands.
        /// It returns null when the id has no rows or when the query fails.
        /// </summary>
        public GratuitySlab_UAE GetItem(int slabId)
        {
            try
            {
                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();
                SlabMast_UAE objSlabMast_UAE = null;
                List<SlabMast_UAE> lstSlabMast_UAE = null;
                GratuitySlab_UAE objSlab = null;
                List<int> lstGrade = new List<int>();
                sb.Append(" SELECT  ");
                sb.Append(" col_code,GradeId,ContractType, ");
                sb.Append(" ExitType,CountryId,FromDays,ToDays, ");
                sb.Append(" GratuityDays ");
                sb.Append(" FROM GratuitySlab_UAE ");
                sb.Append(" WHERE SlabID = ? ");
                // Sorting by FromDays makes the returned bands come out in ascending order.
                sb.Append(" ORDER BY FromDays ");
                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@SlabID", OleDbType.Integer).Value = slabId;

                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        lstSlabMast_UAE = new List<SlabMast_UAE>();
                        while (dr.Read())
                        {
                            objSlabMast_UAE = new SlabMast_UAE();
                            // A new objSlab is created for each row, so the header values returned
                            // (col_code, GradeId, ContractType, ExitType, CountryId) are the ones
                            // from the last row read.
                            objSlab = new GratuitySlab_UAE();
                            objSlab.SlabID = slabId;
                            objSlab.col_code = Convert.ToString(Convert.ToString(dr["col_code"]));
                            objSlab.GradeId = Convert.ToInt32(Conversion.Val(Convert.ToString(dr["GradeId"])));
                            objSlab.ContractType = Convert.ToByte(Conversion.Val(Convert.ToString(dr["ContractType"])));
                            objSlab.ExitType = Convert.ToByte(Conversion.Val(Convert.ToString(dr["ExitType"])));
                            objSlab.CountryId = Convert.ToInt32(Conversion.Val(Convert.ToString(dr["CountryId"])));
                            // Collects each distinct GradeId once; at the end the list becomes the
                            // comma-separated selection string.
                            if (lstGrade.Count == 0 || !lstGrade.Any(x => x == Convert.ToInt32(Conversion.Val(Convert.ToString(dr["GradeId"])))))
                            {
                                lstGrade.Add(Convert.ToInt32(Conversion.Val(Convert.ToString(dr["GradeId"]))));
                            }
                            // Each band is stored once per grade, so bands are de-duplicated by
                            // FromDays. For example, grades 3 and 5 with bands starting at 0 and
                            // 365 return four rows but give two bands.
                            if (lstSlabMast_UAE.Count == 0 || !lstSlabMast_UAE.Any(x => x.FromDays == Convert.ToInt32(Conversion.Val(Convert.ToString(dr["FromDays"])))))
                            {
                                objSlabMast_UAE.FromDays = Convert.ToInt32(Conversion.Val(Convert.ToString(dr["FromDays"])));
                                objSlabMast_UAE.ToDays = Convert.ToInt32(Conversion.Val(Convert.ToString(dr["ToDays"])));
                                // GratuityDays is read back through Convert.ToInt32, so a
                                // fractional stored value comes back as a whole number.
                                objSlabMast_UAE.Graduity = Convert.ToInt32(Conversion.Val(Convert.ToString(dr["GratuityDays"])));
                                lstSlabMast_UAE.Add(objSlabMast_UAE);
                            }

                        }
                        objSlab.lstSlabMast = lstSlabMast_UAE;
                        objSlab.objSingleSelection.Sngl_GradeID = CsharpHelper.ConvertToCommaSeperatedString(lstGrade);
                    }
                    dr.Close();
                }

                return objSlab;
            }
            catch (Exception ex)
            {
                Type m_rfType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Can not get slab data.", ex, m_rfType, ExceptionHandler.ExceptionType.SystemException);
                return null;
            }
        }

        /// <summary>
        /// Deletes all listed slabs in one transaction. The first failure rolls back every delete
        /// and returns false; an empty list commits without deleting anything.
        /// </summary>
        public bool Delete(List<int> slabIds)
        {
            try
            {
                DBCommon.GetCommand(ref mCmd1);
                objDB.BeginTrans();
                foreach (int SlabId in slabIds)
                {
                    if (DeleteSlabDetails(SlabId) < 0) throw new Exception("Can not delete slab details.");
                }

                objDB.CommitTrans(true);
                return true;
            }
            catch (Exception ex)
            {
                objDB.RollbackTrans(true);
                Type m_rfType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Can not delete.", ex, m_rfType, ExceptionHandler.ExceptionType.SystemException);
                return false;
            }
        }

        /// <summary>
        /// Builds the gratuity report for one pay period. For each employee it counts service days
        /// up to the month end, picks the GratuitySlab_UAE band that those days fall in, and
        /// derives an amount from the caller's SQL formula. Returns null on error.
        /// </summary>
        public DataTable GetGratuityData_UAE(StandardFilters objStandardFilters, int fromMonthYear, string calculateOn, string formula, bool chkOnSalStruct, string contractType, string exitType, string countryId, string sponsor, ref string errMsg)
        {
            try
            {
                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();
                mCmd1.Parameters.Clear();

                // calculateOn decides which empinfo date column the service days are counted from;
                // any value other than "J" or "C" uses groupjoindt.
                string groupJoindtOnCategory = "";

                if (calculateOn.ToUpper() == "J") //Joining Date
                {
                    groupJoindtOnCategory = "do_join";
                }
                else if (calculateOn.ToUpper() == "C") //Regular Date
                {
                    groupJoindtOnCategory = "date_cm";
                }
                else //Group Join Date
                {
                    groupJoindtOnCategory = "groupjoindt";
                }
                // fromDate is the last date of the fromMonthYear period. fromMonthYear itself is
                // also compared with DAYSSAL.paidin further down.
                DateTime fromDate = CommonFunctions.GetLastDateOfMonth(fromMonthYear);
                sb.Append(" WITH CTEDays AS (SELECT DISTINCT emp_T_code, ");
                // The day count runs to fromDate when there is no resign date or it falls on or
                // after fromDate, and to do_resign otherwise. The two "?" here take @AsOnDate and
                // @AsOnDate2.
                sb.Append(" CASE WHEN do_resign IS NULL OR do_resign >= ? THEN DATEDIFF(d, " + groupJoindtOnCategory + ", ?) ");
                sb.Append(" ELSE DATEDIFF(d, " + groupJoindtOnCategory + ", do_resign)  END AS [totalDays] ");
                sb.Append(" from empinfo) ");
                sb.Append(" SELECT DISTINCT empinfo.emp_T_code,emp_name, ");
                sb.Append(" ct.itemText contractTypeName,et.itemText exitTypeName, empinfo.gradeid, GratuitySlab_UAE.GratuityDays gratuityDays, ");
                sb.Append(" CountryMaster.CountryName countryIdName, [totalDays], ");
                // formula is written into the SQL text. With pay tables it is summed across the
                // joined rows; with the salary structure it is used per row. Either way the amount
                // is formula / 30 * GratuityDays; for example 6000 / 30 * 21 = 4200.
                if (!chkOnSalStruct)
                {
                    sb.Append(" SUM(CAST(" + formula + " AS DECIMAL(16))) formulaAmt, CAST((SUM(CAST(" + formula + " AS DECIMAL(16,2)) )) / 30 * GratuitySlab_UAE.GratuityDays AS DECIMAL(16)) amount ");
                }
                else
                {
                    sb.Append(" CAST(" + formula + " AS DECIMAL(16)) formulaAmt, CAST(CAST(" + formula + " as decimal(16,2)) / 30 * GratuitySlab_UAE.GratuityDays AS DECIMAL(16)) amount ");
                }
                sb.Append(" from empinfo ");

                // These two date parameters are added first because their placeholders are the
                // first ones in the text; everything added later must follow in text order.
                mCmd1.Parameters.Add("@AsOnDate", OleDbType.Date).Value = fromDate;
                mCmd1.Parameters.Add("@AsOnDate2", OleDbType.Date).Value = fromDate;

                if (chkOnSalStruct)
                {
                    sb.Append(" left outer join EmpPay on empinfo.emp_code = EmpPay.emp_code ");
                }
                sb.Append(" INNER JOIN EmpInfo_Int ON EmpInfo_Int.emp_code = empinfo.emp_code ");
                sb.Append(" INNER JOIN constMast ct ON ct.ItemVal=EmpInfo_Int.ContractTYpe_UAE AND ct.FieldName='ContractType_UAE'");
                sb.Append(" INNER JOIN constMast et ON et.ItemVal=EmpInfo_Int.ExitType_UAE AND et.FieldName='ExitType_UAE' ");
                // The slab must match the employee's grade, contract type, exit type and country,
                // so an employee with no matching slab drops out of the report.
                sb.Append(" INNER JOIN GratuitySlab_UAE ON GratuitySlab_UAE.GradeId = empinfo.gradeid ");
                sb.Append(" AND GratuitySlab_UAE.ContractType = EmpInfo_Int.ContractType_UAE AND ");
                sb.Append(" GratuitySlab_UAE.ExitType = EmpInfo_Int.ExitType_UAE AND GratuitySlab_UAE.CountryId = EmpInfo_Int.CountryId ");
                sb.Append(" INNER JOIN CTEDays ON empinfo.emp_T_code = CTEDays.emp_t_code ");
                // Bands are half-open: FromDays <= totalDays < ToDays. With bands 0–365 and
                // 365–1095, a count of 365 matches only the second band.
                sb.Append(" AND GratuitySlab_UAE.FromDays <= CTEDays.totalDays AND GratuitySlab_UAE.ToDays > CTEDays.totalDays");
                sb.Append(" INNER JOIN  CountryMaster ON CountryMaster.CountryId = EmpInfo_Int.CountryId ");
                if (!chkOnSalStruct)
                {
                    // Without the salary structure, the report joins the period pay tables
                    // DAYSSAL, ALLOWSAL, DEDSAL and VARSAL on employee, batch, month and
                    // supplement type. A NULL SupSubType on either side still matches.
                    sb.Append(" LEFT OUTER JOIN DAYSSAL ON EMPINFO.EMP_CODE = DAYSSAL.EMP_CODE ");
                    sb.Append(" LEFT OUTER JOIN ALLOWSAL ON DAYSSAL.emp_code = ALLOWSAL.emp_code  AND DAYSSAL.Batchid = ALLOWSAL.Batchid ");
                    sb.Append(" AND (( DAYSSAL.mnth_year = ALLOWSAL.mnth_year  AND DAYSSAL.SupType = ALLOWSAL.SupType AND (DAYSSAL.SupSubType = ALLOWSAL.SupSubType  ");
                    sb.Append(" OR DAYSSAL.SupSubType IS NULL OR ALLOWSAL.SupSubType IS NULL))) ");
                    sb.Append(" LEFT OUTER JOIN DEDSAL ON DAYSSAL.emp_code = DEDSAL.emp_code  AND DAYSSAL.Batchid = DEDSAL.Batchid AND (( DAYSSAL.mnth_year = DEDSAL.mnth_year ");
                    sb.Append(" AND DAYSSAL.SupType = DEDSAL.SupType AND (DAYSSAL.SupSubType = DEDSAL.SupSubType OR DAYSSAL.SupSubType IS NULL OR DEDSAL.SupSubType IS NULL))) ");
                    sb.Append(" LEFT OUTER JOIN VARSAL ON DAYSSAL.emp_code = VARSAL.emp_code  AND DAYSSAL.Batchid = VARSAL.Batchid AND (( DAYSSAL.mnth_year = VARSAL.mnth_year ");
                    sb.Append(" AND DAYSSAL.SupType = VARSAL.SupType AND (DAYSSAL.SupSubType = VARSAL.SupSubType OR DAYSSAL.SupSubType IS NULL OR VARSAL.SupSubType IS NULL))) ");
                }
                sb.Append(" WHERE 1=1 ");

                // Adds the standard employee filters for the current user's identity against the
                // empinfo alias.
                sb.Append(SpinePayFilters.BuildStdCondition(objStandardFilters, objSpineUserIdentity, "empinfo"));
                // mCmd1 is passed in here and this text is appended at this point; any parameters
                // added for it must land after the two dates and before the optional filters
                // below.
                sb.Append(SpinePayFilters.BuildCurrentEmpCond(ref mCmd1, objStandardFilters.EmpFromDate, objStandardFilters.EmpToDate, SpinePayFilters.GetEmpSettleType(objStandardFilters.EmployeeStatus), "1", false, false));
                // Each optional filter is applied only when its argument is not null or empty. The
                // text and its parameter are added together so their positions stay in step.
                if (!string.IsNullOrEmpty(contractType))
                {
                    sb.Append(" AND EmpInfo_Int.ContractType_UAE = ? ");
                    mCmd1.Parameters.Add("@ContractType", OleDbType.VarChar).Value = contractType;
                }

                if (!string.IsNullOrEmpty(exitType))
                {
                    sb.Append(" AND EmpInfo_Int.ExitType_UAE = ? ");
                    mCmd1.Parameters.Add("@ExitType", OleDbType.VarChar).Value = exitType;
                }

                if (!string.IsNullOrEmpty(countryId))
                {
                    sb.Append(" AND EmpInfo_Int.CountryId = ? ");
                    mCmd1.Parameters.Add("@CountryId", OleDbType.VarChar).Value = countryId;
                }

                if (!string.IsNullOrEmpty(sponsor))
                {
                    sb.Append(" AND EmpInfo_Int.SponsorId_UAE = ? ");
                    mCmd1.Parameters.Add("@Sponsor", OleDbType.VarChar).Value = sponsor;
                }

                if (!chkOnSalStruct)
                {
                    // Both paidin bounds are fromMonthYear, so exactly one pay period is included,
                    // limited to the SupType and SupSubType pairs listed here.
                    sb.Append(" AND ((DAYSSAL.paidin >= ? AND DAYSSAL.paidin <= ?) AND ( (DAYSSAL.SupType = 'P' AND DAYSSAL.SupSuBType = 'P') ");
                    sb.Append(" OR (DAYSSAL.SupType = 'S' AND DAYSSAL.SupSuBType = 'N'  ) OR (DAYSSAL.SupType = 'A'))) ");
                    mCmd1.Parameters.Add("@paidin1", OleDbType.Integer).Value = fromMonthYear;
                    mCmd1.Parameters.Add("@paidin2", OleDbType.Integer).Value = fromMonthYear;
                    // The GROUP BY applies only in the summed branch. It must list every
                    // non-aggregated column in the SELECT, so it has to change whenever those
                    // columns change.
                    sb.Append(" GROUP BY empinfo.emp_T_code,emp_name,ct.itemText,et.itemText , ");
                    sb.Append(" empinfo.gradeid, GratuitySlab_UAE.GratuityDays ,  ");
                    sb.Append(" CountryMaster.CountryName,[totalDays] ");

                }
                mCmd1.CommandText = sb.ToString();
                // Only the first table of the returned data set is used.
                return objDB.ExecDataSet(mCmd1.CommandText, mCmd1.Parameters).Tables[0];
            }
            catch (Exception ex)
            {
                Type m_rfType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch GetGratuityData_UAE", ex, m_rfType, ExceptionHandler.ExceptionType.SystemException);
                return null;
            }
        }

        /// <summary>
        /// Returns false with a message naming the grade when another slab already holds any
        /// selected grade with the same contract type, exit type and country. A null or empty grade
        /// list passes.
        /// </summary>
        public bool ValidateSlab(GratuitySlab_UAE obj, ref string ErrMsg)
        {
            try
            {
                int mSlabId = 0;
                List<int> lstGrade = CsharpHelper.ConvertToListInt(obj.objSingleSelection.Sngl_GradeID);
                if (lstGrade != null && lstGrade.Count != 0)
                {
                    foreach (int GradeId in lstGrade)
                    {
                        mSlabId = GetSlabId(obj, GradeId);
                        // A result of 0 means no existing slab. A result equal to obj.SlabID is
                        // the slab being edited, so re-saving it with the same options passes.
                        if (mSlabId != 0 && mSlabId != obj.SlabID)
                        {
                            // A separate GradeDB looks up the grade's display name for the
                            // message; this local variable hides the objDB field only inside this
                            // block.
                            GradeDB objDB = new GradeDB(mCompanyCode, objSpineUserIdentity);
                            Grade objGrade = objDB.GetItem(GradeId);
                            ErrMsg = "Slab is already generated for grade " + objGrade.grade + " with selected options";
                            return false;
                        }

                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                Type m_rfType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot ValidateSlab", ex, m_rfType, ExceptionHandler.ExceptionType.SystemException);
                ErrMsg = "Someting Went Wrong.";
                return false;
            }
        }

        /// <summary>
        /// Builds the same kind of report, but gratuity days are computed from service length
        /// instead of read from GratuitySlab_UAE. It shares the pay table joins, the standard
        /// filters and the sponsor filter with the UAE version.
        /// </summary>
        public DataTable GetGratuityData_QATAR(StandardFilters objStandardFilters, int fromMonthYear, string calculateOn, string formula, bool chkOnSalStruct, string contractType, string exitType, string countryId, string sponsor, ref string errMsg)
        {
            try
            {
                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();
                mCmd1.Parameters.Clear();

                // checkgroupJoindt is a SQL literal by default. For "J" and "C" it becomes the
                // same column as groupJoindtOnCategory, which makes the CASE in the gratuity-days
                // expression pick that column.
                string checkgroupJoindt = "'2005-01-01'";
                string groupJoindtOnCategory = "";

                if (calculateOn.ToUpper() == "J")
                {
                    groupJoindtOnCategory = checkgroupJoindt = "do_join";
                }
                else if (calculateOn.ToUpper() == "C")
                {
                    groupJoindtOnCategory = checkgroupJoindt = "date_cm";
                }
                else
                {
                    // For any other value, the days are counted from the later of groupjoindt and
                    // the checkgroupJoindt literal.
                    groupJoindtOnCategory = "groupjoindt";
                }
                DateTime fromDate = CommonFunctions.GetLastDateOfMonth(fromMonthYear);
                sb.Append(" WITH CTEDays AS (SELECT DISTINCT emp_T_code, ");
                sb.Append(" " + groupJoindtOnCategory + " as [joinDays], ");
                sb.Append(" do_resign as [resignDays], ");
                // The day counts here include both end points (+1), unlike the UAE report. As
                // there, the end is fromDate unless do_resign falls before it.
                sb.Append(" CASE WHEN do_resign IS NULL OR do_resign >= ? THEN DATEDIFF(d, " + groupJoindtOnCategory + ", ? )+1 ");
                sb.Append(" ELSE DATEDIFF(d, " + groupJoindtOnCategory + ", do_resign)+1  END AS [totalDays], ");
                // Gratuity days are the inclusive day count times 21, divided by 365, cast to
                // DECIMAL(16); for example 730 * 21 / 365 = 42. These placeholders take @AsOnDate3
                // and @AsOnDate4, in that order.
                sb.Append(" CASE WHEN do_resign IS NULL OR do_resign >= ? THEN CAST((CAST((DATEDIFF(d, (CASE WHEN " + groupJoindtOnCategory + " > " + checkgroupJoindt + " THEN " + groupJoindtOnCategory + " ELSE " + checkgroupJoindt + " END), ? ) +1 ) AS DECIMAL(16,2)) * 21 ) / 365  AS DECIMAL(16)) ");
                sb.Append(" ELSE CAST((CAST((DATEDIFF(d, (CASE WHEN " + groupJoindtOnCategory + " > " + checkgroupJoindt + " THEN " + groupJoindtOnCategory + " ELSE " + checkgroupJoindt + " END), do_resign) +1 ) AS DECIMAL(16,2)) * 21 ) / 365 AS DECIMAL(16)) END AS [gratuityDays] ");
                sb.Append(" from empinfo) ");
                sb.Append(" SELECT DISTINCT empinfo.emp_T_code,emp_name, ");
                sb.Append(" empinfo.gradeid, [gratuityDays], ");
                sb.Append(" [joinDays], [resignDays], [totalDays], ");
                if (!chkOnSalStruct)
                {
                    // As in the UAE report, the amount is formula / 30 * gratuityDays, summed over
                    // the pay rows or taken per row from the salary structure.
                    sb.Append(" SUM(CAST(" + formula + " AS DECIMAL(16))) formulaAmt, CAST((SUM(CAST(" + formula + " AS DECIMAL(16,2)) )) / 30 * [gratuityDays] AS DECIMAL(16)) amount ");
                }
                else
                {
                    sb.Append(" CAST(" + formula + " AS DECIMAL(16)) formulaAmt, CAST((CAST(" + formula + " AS DECIMAL(16,2))) / 30 * [gratuityDays] AS DECIMAL(16)) amount ");
                }
                sb.Append(" from empinfo ");

                // Four date parameters fill the four "?" in the CTE, in order; all of them hold
                // the same fromDate.
                mCmd1.Parameters.Add("@AsOnDate", OleDbType.Date).Value = fromDate;
                mCmd1.Parameters.Add("@AsOnDate2", OleDbType.Date).Value = fromDate;
                mCmd1.Parameters.Add("@AsOnDate3", OleDbType.Date).Value = fromDate;
                mCmd1.Parameters.Add("@AsOnDate4", OleDbType.Date).Value = fromDate;

                if (chkOnSalStruct)
                {
                    sb.Append(" left outer join EmpPay on empinfo.emp_code = EmpPay.emp_code ");
                }
                // EmpInfo_Int is left-joined here, so employees without an EmpInfo_Int row stay in
                // the report unless the sponsor filter is applied.
                sb.Append(" LEFT JOIN EmpInfo_Int ON EmpInfo_Int.emp_code = empinfo.emp_code ");
                sb.Append(" INNER JOIN CTEDays ON empinfo.emp_T_code = CTEDays.emp_t_code ");
                
                if (!chkOnSalStruct)
                {
                    sb.Append(" LEFT OUTER JOIN DAYSSAL ON EMPINFO.EMP_CODE = DAYSSAL.EMP_CODE ");
                    sb.Append(" LEFT OUTER JOIN ALLOWSAL ON DAYSSAL.emp_code = ALLOWSAL.emp_code  AND DAYSSAL.Batchid = ALLOWSAL.Batchid ");
                    sb.Append(" AND (( DAYSSAL.mnth_year = ALLOWSAL.mnth_year  AND DAYSSAL.SupType = ALLOWSAL.SupType AND (DAYSSAL.SupSubType = ALLOWSAL.SupSubType  ");
                    sb.Append(" OR DAYSSAL.SupSubType IS NULL OR ALLOWSAL.SupSubType IS NULL))) ");
                    sb.Append(" LEFT OUTER JOIN DEDSAL ON DAYSSAL.emp_code = DEDSAL.emp_code  AND DAYSSAL.Batchid = DEDSAL.Batchid AND (( DAYSSAL.mnth_year = DEDSAL.mnth_year ");
                    sb.Append(" AND DAYSSAL.SupType = DEDSAL.SupType AND (DAYSSAL.SupSubType = DEDSAL.SupSubType OR DAYSSAL.SupSubType IS NULL OR DEDSAL.SupSubType IS NULL))) ");
                    sb.Append(" LEFT OUTER JOIN VARSAL ON DAYSSAL.emp_code = VARSAL.emp_code  AND DAYSSAL.Batchid = VARSAL.Batchid AND (( DAYSSAL.mnth_year = VARSAL.mnth_year ");
                    sb.Append(" AND DAYSSAL.SupType = VARSAL.SupType AND (DAYSSAL.SupSubType = VARSAL.SupSubType OR DAYSSAL.SupSubType IS NULL OR VARSAL.SupSubType IS NULL))) ");
                }
                sb.Append(" WHERE 1=1 ");

                sb.Append(SpinePayFilters.BuildStdCondition(objStandardFilters, objSpineUserIdentity, "empinfo"));
                sb.Append(SpinePayFilters.BuildCurrentEmpCond(ref mCmd1, objStandardFilters.EmpFromDate, objStandardFilters.EmpToDate, SpinePayFilters.GetEmpSettleType(objStandardFilters.EmployeeStatus), "1", false, false));
                if (!string.IsNullOrEmpty(sponsor))
                {
                    sb.Append(" AND EmpInfo_Int.SponsorId_UAE = ? ");
                    mCmd1.Parameters.Add("@Sponsor", OleDbType.VarChar).Value = sponsor;
                }
                // Excludes employees whose counting start date falls after fromDate. This
                // parameter is added after the standard and sponsor conditions because its
                // placeholder comes after them.
                sb.Append(" AND CTEDays.[joinDays] <= ? ");
                mCmd1.Parameters.Add("@AsOnDate5", OleDbType.Date).Value = fromDate;
                // The literal comparison is added only for "G". Other values that are not "J" or
                // "C" still count from groupjoindt but skip this check.
                if (calculateOn.ToUpper() == "G")
                {
                    sb.Append(" AND " + checkgroupJoindt + " <= ? ");
                    mCmd1.Parameters.Add("@AsOnDate6", OleDbType.Date).Value = fromDate;
                }
                if (!chkOnSalStruct)
                {
                    sb.Append(" AND ((DAYSSAL.paidin >= ? AND DAYSSAL.paidin <= ?) AND ( (DAYSSAL.SupType = 'P' AND DAYSSAL.SupSuBType = 'P') ");
                    sb.Append(" OR (DAYSSAL.SupType = 'S' AND DAYSSAL.SupSuBType = 'N'  ) OR (DAYSSAL.SupType = 'A'))) ");
                    mCmd1.Parameters.Add("@paidin1", OleDbType.Integer).Value = fromMonthYear;
                    mCmd1.Parameters.Add("@paidin2", OleDbType.Integer).Value = fromMonthYear;
                    // The grouping lists the CTE columns [joinDays], [resignDays] and [totalDays]
                    // because the SELECT shows them alongside the summed formula.
                    sb.Append(" GROUP BY empinfo.emp_T_code,emp_name, ");
                    sb.Append(" empinfo.gradeid, [gratuityDays] ,  ");
                    sb.Append(" [joinDays], [resignDays],[totalDays] ");

                }
                mCmd1.CommandText = sb.ToString();
                return objDB.ExecDataSet(mCmd1.CommandText, mCmd1.Parameters).Tables[0];
            }
            catch (Exception ex)
            {
                Type m_rfType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch GetGratuityData_UAE", ex, m_rfType, ExceptionHandler.ExceptionType.SystemException);
                return null;
            }
        }                        
    }
}
