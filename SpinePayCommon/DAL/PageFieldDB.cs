/*
 * Reads and updates the field definitions of pages in UA_PageFieldMaster, joined to itself for the
 * table of a referenced field and to UA_FieldTypeMaster for the field type. Both GetList overloads
 * and GetListByPage start from the shared SELECTFIELDS head, add their own WHERE and ORDER BY and
 * put their parameters into the mCmd1 field. They then hand the text to ReadList, which runs it
 * with those same parameters. Markers adds parameters while it builds IN lists, so the order of
 * calls to it fixes the parameter order. SetIsMandatory writes IsMendatory for a batch inside one
 * transaction.
 */
using Microsoft.VisualBasic;
using SylaTec;
using PelriZa;
using PelriZa.Factory;
using SpinePayCommon.BO;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.OleDb;

namespace SpinePayCommon.DAL
{
    /// <summary>
    /// Data access for the fields of the pages (UA_PageFieldMaster, with the field types of
    /// UA_FieldTypeMaster): the caption each table field shows under.
    /// </summary>
    public class PageFieldDB
    {
        private const string MYNAMESPACE = "SpinePayCommon.DAL.PageFieldDB";

        System.Text.StringBuilder sb = null;
        PelriZa.Interface.IDatabase objDB = null;

        OleDbCommand mCmd1 = null;
        System.Data.Common.DbDataReader dr = null;
        string mProvider = "";
        int mGDatabaseType = 0;
        String mCompanyCode = "";

        /// <summary>
        /// The left outer joins keep fields that have no RefFieldID or no field type; their
        /// RefTabName, FieldTypeName and UserDisplayName then come back as null and ReadList turns
        /// them into empty strings.
        /// </summary>
        private const string SELECTFIELDS = " SELECT f.FieldId, f.FieldName, f.FieldCaption, f.DefaultCaption, f.TabName, f.IsActive, f.IsMendatory, "
            + " f.FieldSize, f.KeyInfo, f.GridDisp, f.GridOrder, r.TabName AS RefTabName, t.FieldTypeName, t.UserDisplayName "
            + " FROM UA_PageFieldMaster f "
            + " LEFT OUTER JOIN UA_PageFieldMaster r ON r.FieldId = f.RefFieldID "
            + " LEFT OUTER JOIN UA_FieldTypeMaster t ON t.FieldTypeId = f.FieldTypeId ";

        public PageFieldDB(String mCompanyCode)
        {
            this.mCompanyCode = mCompanyCode;
            mProvider = ConfigurationManager.ConnectionStrings[mCompanyCode].ConnectionString;
            mGDatabaseType = GlobalFunctions.SetDatabaseType(ConfigurationManager.ConnectionStrings[mCompanyCode].ProviderName);
            mProvider = GlobalFunctions.EncodeData(mProvider);
            objDB = SpineDatabaseFactory.CreateFactory(mProvider, mGDatabaseType);
        }

        /// <summary>The fields of one table; see the list overload.</summary>
        public List<PageField> GetList(string tabName, bool isLocal, bool isForListingComponent)
        {
            return GetList(new List<string>() { tabName }, null, isLocal, isForListingComponent);
        }

        /// <summary>
        /// The fields of the tables grp (only those named in fld when it is given). With isLocal
        /// the fields that the tables' key fields refer to (RefFieldID, e.g. the employee code
        /// for emp_code) come too; with isForListingComponent only the fields a list shows
        /// (GridDisp = 1), in GridOrder. Otherwise in FieldId order. Null on error.
        /// </summary>
        public List<PageField> GetList(List<string> grp, List<string> fld, bool isLocal, bool isForListingComponent)
        {
            try
            {
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                sb = new System.Text.StringBuilder();
                sb.Append(SELECTFIELDS);
                // The bracket opened here is closed after the optional OR, so the later AND
                // conditions apply to both ways a field can qualify. A null grp makes Markers
                // throw; the catch logs it and returns null.
                sb.Append(" WHERE ( f.TabName IN (" + Markers("@TabName", grp) + ") ");
                if (isLocal)
                {
                    // Markers runs over grp a second time under another prefix. With two tables
                    // the parameters are @TabName0, @TabName1, @RefTabName0 and @RefTabName1,
                    // matching the four markers in text order. The subquery adds the fields that
                    // the key fields of these tables point to, and these may belong to other
                    // tables.
                    sb.Append(" OR f.FieldId IN (SELECT k.RefFieldID FROM UA_PageFieldMaster k WHERE k.RefFieldID IS NOT NULL AND k.TabName IN (" + Markers("@RefTabName", grp) + ")) ");
                }
                sb.Append(" ) ");
                // fld's markers are added only after both sets for grp, which keeps parameter
                // order equal to marker order; a null or empty fld adds no filter.
                if (fld != null && fld.Count > 0)
                {
                    sb.Append(" AND f.FieldName IN (" + Markers("@FieldName", fld) + ") ");
                }
                if (isForListingComponent)
                {
                    // Rows with equal GridOrder are ordered by FieldId, so the listing order is
                    // fixed for ties.
                    sb.Append(" AND f.GridDisp = 1 ORDER BY f.GridOrder, f.FieldId ");
                }
                else
                {
                    sb.Append(" ORDER BY f.FieldId ");
                }

                return ReadList(sb.ToString());
            }
            catch (Exception ex)
            {
                Type type = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch page field list.", ex, type, ExceptionHandler.ExceptionType.BOL);
                return null;
            }
        }

        /// <summary>
        /// The fields of the page with the code pageCode (UA_UserPageMaster.PageCode), only those
        /// of the table tabName when it is given and, unless includeInactive, only the active
        /// ones; in FieldId order. Null on error.
        /// </summary>
        public List<PageField> GetListByPage(string pageCode, string tabName, bool includeInactive)
        {
            try
            {
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                sb = new System.Text.StringBuilder();
                sb.Append(SELECTFIELDS);
                sb.Append(" INNER JOIN UA_UserPageMaster p ON p.PageId = f.PageId ");
                sb.Append(" WHERE p.PageCode = ? ");
                // Each parameter is added right after its marker is appended: PageCode first, and
                // TabName only when its condition is added.
                mCmd1.Parameters.Add("@PageCode", OleDbType.VarChar).Value = pageCode;
                if (!includeInactive)
                {
                    sb.Append(" AND f.IsActive = 1 ");
                }
                // A null or empty tabName leaves out the table filter, so the fields of every
                // table of the page are returned.
                if (!string.IsNullOrEmpty(tabName))
                {
                    sb.Append(" AND f.TabName = ? ");
                    mCmd1.Parameters.Add("@TabName", OleDbType.VarChar).Value = tabName;
                }
                sb.Append(" ORDER BY f.FieldId ");
                return ReadList(sb.ToString());
            }
            catch (Exception ex)
            {
                Type type = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch page field list.", ex, type, ExceptionHandler.ExceptionType.BOL);
                return null;
            }
        }

        /// <summary>
        /// Runs the text with the parameters the caller put into mCmd1 and maps each row to a
        /// PageField. It has no catch of its own, so an exception reaches the caller's catch after
        /// finally has closed the reader.
        /// </summary>
        private List<PageField> ReadList(string commandText)
        {
            try
            {
                List<PageField> objList = new List<PageField>();
                dr = objDB.ExecReader(commandText, mCmd1.Parameters);
                if (dr != null)
                {
                    while (dr.Read())
                    {
                        PageField obj = new PageField();
                        // Conversion.Val reads the leading number of the text and gives 0 for an
                        // empty one, so a null FieldId becomes 0. A value such as "3.7" becomes
                        // 3.7, which Convert.ToInt32 rounds to 4.
                        obj.FieldId = Convert.ToInt32(Conversion.Val(dr["FieldId"] + ""));
                        obj.FieldName = Convert.ToString(dr["FieldName"] + "");
                        obj.FieldCaption = Convert.ToString(dr["FieldCaption"] + "");
                        obj.DefaultCaption = Convert.ToString(dr["DefaultCaption"] + "");
                        obj.TabName = Convert.ToString(dr["TabName"] + "");
                        // IsActive is the only flag that keeps null apart from 0, by testing
                        // DBNull before converting; a null IsMendatory, GridDisp or GridOrder
                        // becomes 0.
                        obj.IsActive = dr["IsActive"] == DBNull.Value ? (int?)null : Convert.ToInt32(Conversion.Val(dr["IsActive"] + ""));
                        obj.IsMendatory = Convert.ToInt32(Conversion.Val(dr["IsMendatory"] + ""));
                        obj.FieldSize = Convert.ToString(dr["FieldSize"] + "");
                        obj.KeyInfo = Convert.ToString(dr["KeyInfo"] + "");
                        obj.GridDisp = Convert.ToInt32(Conversion.Val(dr["GridDisp"] + ""));
                        obj.GridOrder = Convert.ToInt32(Conversion.Val(dr["GridOrder"] + ""));
                        obj.RefTabName = Convert.ToString(dr["RefTabName"] + "");
                        // A FieldType is made for every row, even when the join found none, so
                        // objFieldType is set on each returned field.
                        obj.objFieldType = new FieldType();
                        obj.objFieldType.FieldTypeName = Convert.ToString(dr["FieldTypeName"] + "");
                        obj.objFieldType.UserDisplayName = Convert.ToString(dr["UserDisplayName"] + "");
                        objList.Add(obj);
                    }
                    dr.Close();
                }
                return objList;
            }
            finally
            {
                if (dr != null && !dr.IsClosed)
                {
                    dr.Close();
                }
            }
        }

        /// <summary>
        /// Sets whether each field must be filled (IsMendatory, by FieldId) in one transaction.
        /// Returns the number of rows updated, or -1 on error (nothing is kept).
        /// </summary>
        public int SetIsMandatory(List<PageField> lstPageField)
        {
            // count sums the rows each UPDATE reports, so a FieldId missing from the table adds 0
            // and the result can be less than the list size. An empty list commits an empty
            // transaction and returns 0.
            int count = 0;
            // inTrans tells the catch whether BeginTrans succeeded, so a failing BeginTrans is not
            // followed by a rollback.
            bool inTrans = false;
            try
            {
                objDB.BeginTrans();
                inTrans = true;
                foreach (PageField obj in lstPageField)
                {
                    // Each pass calls GetCommand again before adding IsMendatory and FieldId in
                    // marker order.
                    PelriZa.DBCommon.GetCommand(ref mCmd1);
                    sb = new System.Text.StringBuilder();
                    sb.Append(" UPDATE UA_PageFieldMaster SET IsMendatory = ? WHERE FieldId = ? ");
                    mCmd1.Parameters.Add("@IsMendatory", OleDbType.Integer).Value = obj.IsMendatory;
                    mCmd1.Parameters.Add("@FieldId", OleDbType.Integer).Value = obj.FieldId;
                    count += objDB.ExecTrans(sb.ToString(), mCmd1.Parameters);
                }
                objDB.CommitTrans(true);
                return count;
            }
            catch (Exception ex)
            {
                if (inTrans)
                {
                    // A null list also ends here: the foreach throws after BeginTrans, and this
                    // rollback ends the open transaction.
                    objDB.RollbackTrans(true);
                }
                Type type = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot save mandatory fields.", ex, type, ExceptionHandler.ExceptionType.BOL);
                return -1;
            }
        }

        /// <summary>Adds one parameter per value and returns their markers ("?, ?, ...").</summary>
        private string Markers(string name, List<string> values)
        {
            // Each value gets a parameter named by prefix plus index and one marker. For example,
            // two values with @FieldName give @FieldName0 and @FieldName1 and the text "?, ?". The
            // parameters go to the end of mCmd1, so callers must call this in marker order.
            System.Text.StringBuilder markers = new System.Text.StringBuilder();
            for (int i = 0; i < values.Count; i++)
            {
                markers.Append(i == 0 ? "?" : ", ?");
                mCmd1.Parameters.Add(name + i, OleDbType.VarChar).Value = values[i];
            }
            return markers.ToString();
        }
    }
}
