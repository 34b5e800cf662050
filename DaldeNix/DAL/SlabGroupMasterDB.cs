/*
 * Reads and writes slab group header rows in SlabGroupMaster and keeps their slab_mast detail rows
 * in step with them. A slab group stores comma-joined state ids and grade ids, a packed month-year
 * value and a for_col value. Save expands those lists into one slab row for each state, grade and
 * slab entry, after first deleting the rows saved under the previous lists that GetItem records in
 * the Old fields, so an edit should start from GetItem. Delete calls GetItem itself to learn what
 * to remove. Save and Delete work inside a transaction on a fresh database object, while the other
 * queries use the one built in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.OleDb;
using System.Text;
using DraroTro.BO.Salary;
using SpinePayCommon.BO;
using SpineDBHelper;
using SylaTec;
using PelriZa;
using DraroTro.DAL;

namespace DaldeNix.DAL
{
    /// <summary>
    /// Each public method logs its exceptions through ExceptionHandler and returns a fallback
    /// instead of throwing: false, null or -1 depending on the return type.
    /// </summary>
    public class SlabGroupMasterDB
    {
        /// <summary>
        /// Resolved with Type.GetType when logging, so it must stay equal to this class's full
        /// name.
        /// </summary>
        private const string MYNAMESPACE = "DaldeNix.DAL.SlabGroupMasterDB";

        /// <summary>
        /// The builder, command, reader and loaded object are fields that each call overwrites, so
        /// one instance must not serve two calls at the same time.
        /// </summary>
        private System.Text.StringBuilder sb = null;
        /// <summary>
        /// Created once in the constructor and used by GetItem, GetList, CheckSlabGroupExist and
        /// SaveSlabGroupMaster; Save and Delete create a local instance of their own for their
        /// transaction.
        /// </summary>
        private PelriZa.Interface.IDatabase objDB = null;
        private System.Data.OleDb.OleDbCommand mCmd1 = null;
        private System.Data.Common.DbDataReader dr = null;
        /// <summary>
        /// GetItem sets this to null before querying and GetList reassigns it for each row, so
        /// after a call it holds the last object read.
        /// </summary>
        DraroTro.BO.Salary.SlabGroupMaster obj = null;
        SpineUserIdentity objSpineUserIdentity = null;

        string mCompanyCode = "";

        /// <summary>
        /// Ends up holding the encoded connection string, which goes both to the database factory
        /// and to the static DBCommon helpers.
        /// </summary>
        string mProvider = "";
        int mGDatabaseType = 0;
        /// <summary>
        /// The company code must name a connection string entry in the configuration; otherwise the
        /// indexer returns null and reading ConnectionString throws inside the constructor.
        /// </summary>
        public SlabGroupMasterDB(string mCompanyCode, SpineUserIdentity objSpineUserIdentity)
        {
            this.mCompanyCode = mCompanyCode;
            this.objSpineUserIdentity = objSpineUserIdentity;

            mProvider = ConfigurationManager.ConnectionStrings[mCompanyCode].ConnectionString;
            // The database type is taken from the entry's provider name, and the factory needs it
            // to choose the database implementation.
            mGDatabaseType = GlobalFunctions.SetDatabaseType(ConfigurationManager.ConnectionStrings[mCompanyCode].ProviderName);
            mProvider = SylaTec.GlobalFunctions.EncodeData(mProvider);
            // The factory receives the encoded string from the line above, not the raw connection
            // string.
            objDB = PelriZa.Factory.SpineDatabaseFactory.CreateFactory(mProvider, mGDatabaseType);
        }

        /// <summary>
        /// Matches on the SlabGroupName column only. A false result can mean either that no row
        /// matched or that the lookup threw and the error was logged.
        /// </summary>
        public bool IsSlabGroupExists(string SlabGroupName)
        {
            try
            {
                bool result = false;
                if (PelriZa.DBCommon.IsRecordExist("SlabGroupMaster", "SlabGroupName", mProvider, SlabGroupName, OleDbType.VarChar))
                {
                    result = true;
                }
                return result;
            }
            catch (Exception ex)
            {
                System.Type t = System.Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Cannot find record of Slab Group master.", ex, t, ExceptionHandler.ExceptionType.DataLayer);
                return false;
            }
        }

        /// <summary>
        /// Returns the row count of the header insert or update after a commit, or -1 when a slab
        /// save returned a negative value, the header statement failed or an exception occurred; in
        /// each of those cases the whole transaction is rolled back.
        /// </summary>
        public int Save(DraroTro.BO.Salary.SlabGroupMaster obj)
        {
            // This local database object shadows the field so the slab deletes, slab saves and
            // header write all share one transaction.
            PelriZa.Interface.IDatabase objDB = PelriZa.Factory.SpineDatabaseFactory.CreateFactory(mProvider, mGDatabaseType);
            objDB.BeginTrans();

            try
            {
                int res = 0;
                // The single command is shared with SlabMastDB.TransDelete and TransSave, so its
                // text and parameters change with every call made inside the loops.
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                sb = new System.Text.StringBuilder();
                // The month and year from the form are packed into mnth_year before use, since the
                // slab rows and the header both store the packed value.
                obj.mnth_year = SylaTec.CommonFunctions.MonthYear(obj.year, obj.mnth);

                //================delete slabmast data===================

                SlabMastDB slabmastdb = new SlabMastDB(mCompanyCode);
                // Old rows are removed only when OldStateIds is non-empty, so a new group that
                // never went through GetItem skips this step.
                if (!string.IsNullOrEmpty(obj.OldStateIds))
                {
                    foreach (int StateIds in SylaTec.CsharpHelper.ConvertToListInt(obj.OldStateIds))
                    {
                        foreach (int GradeId in SylaTec.CsharpHelper.ConvertToListInt(obj.OldGradeIds))
                        {

                            // The same SlabMast objects are mutated in place for each state and
                            // grade pair, so after the loops they carry the ids of the last pair
                            // visited.
                            foreach (DraroTro.BO.Salary.SlabMast obj1 in obj.lstSlabMast)
                            {
                                obj1.objGrade.GradeId = Convert.ToInt32(GradeId);
                                obj1.objState.State_ID = Convert.ToInt32(StateIds);
                                // The delete targets the previous period, which GetItem copied
                                // into Oldmnth_year, so rows are removed even when the month has
                                // changed.
                                obj1.mnth_yr = obj.Oldmnth_year;
                                slabmastdb.TransDelete(obj1, objDB, mCmd1);
                            }
                        }
                    }
                }
                // Stays 0 when StateIds is empty, so then only the header write decides whether to
                // commit.
                int ret1 = 0;
                if (!string.IsNullOrEmpty(obj.StateIds))
                {
                    List<int> ListOfOldStateIds = SylaTec.CsharpHelper.ConvertToListInt(obj.StateIds);
                    List<int> ListOfOldGradeIds = SylaTec.CsharpHelper.ConvertToListInt(obj.GradeIds);
                    // Grade names are matched to GradeIds by position, so Sngl_GradeName needs at
                    // least as many entries as GradeIds; otherwise the index throws and the catch
                    // rolls back.
                    List<string> GradeNames = SylaTec.CsharpHelper.ConvertToListString(obj.objSingleSelection.Sngl_GradeName);
                    for (int i = 0; i < ListOfOldStateIds.Count; i++)
                    {
                        for (int j = 0; j < ListOfOldGradeIds.Count; j++)
                        {
                            foreach (DraroTro.BO.Salary.SlabMast obj1 in obj.lstSlabMast)
                            {
                                obj1.objGrade.GradeId = Convert.ToInt32(ListOfOldGradeIds[j]);
                                obj1.objGrade.grade = GradeNames[j];
                                obj1.objState.State_ID = Convert.ToInt32(ListOfOldStateIds[i]);
                                obj1.mnth_yr = obj.mnth_year;
                                // Each call saves one slab entry for one state and grade. With 2
                                // states, 3 grades and 4 slabs, up to 24 rows are written.
                                ret1 = slabmastdb.TransSave(obj1, objDB, mCmd1);
                                // A negative result stops this loop, and the two checks below end
                                // the outer loops too, so ret1 keeps the failing value for the
                                // commit check.
                                if (ret1 < 0)
                                {
                                    break;
                                }
                            }
                            if (ret1 < 0)
                            {
                                break;
                            }
                        }
                        if (ret1 < 0)
                        {
                            break;
                        }
                    }
                }


                //================save or edit SlabGroupMaster===================    

                sb.Clear();

                // A zero SlabGroupId means a new group, so the header is inserted; any other value
                // updates that row.
                if (obj.SlabGroupId == 0)
                {
                    sb.Append(" Insert into SlabGroupMaster( ");
                    sb.Append(" SlabGroupName, SlabGroupDesc, StateIds, GradeIds");
                    sb.Append(", mnth_year, for_col, SlabGroupId ) ");
                    sb.Append(" values ( ");
                    sb.Append(" ? , ? , ? , ? ");
                    sb.Append(", ? , ? , ? ) ");
                    // The id is fetched with GetMaxID on the SlabGroupId column and also written
                    // back to obj, so the caller sees it after saving.
                    obj.SlabGroupId = PelriZa.DBCommon.GetMaxID("SlabGroupMaster", "SlabGroupId", mProvider);
                }
                else
                {
                    sb.Append(" Update SlabGroupMaster Set  ");
                    sb.Append(" SlabGroupName = ?, SlabGroupDesc = ?, StateIds = ?, GradeIds = ?");
                    sb.Append(", mnth_year = ? , for_col = ? ");
                    sb.Append(" Where SlabGroupId = ?  ");
                }
                // The placeholders are positional, and SlabGroupId is the last one in both forms
                // (the last insert column, or the WHERE value), so the single parameter list below
                // fits both statements.
                mCmd1.CommandText = sb.ToString();
                // The command still holds the parameters from the last slab call, so they must be
                // cleared before the header parameters are added.
                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@SlabGroupName", System.Data.OleDb.OleDbType.VarChar).Value = obj.SlabGroupName;
                if (obj.SlabGroupDesc != null)
                    mCmd1.Parameters.Add("@SlabGroupDesc", System.Data.OleDb.OleDbType.VarChar).Value = obj.SlabGroupDesc;
                else
                    mCmd1.Parameters.Add("@SlabGroupDesc", System.Data.OleDb.OleDbType.VarChar).Value = DBNull.Value;

                mCmd1.Parameters.Add("@StateIds", System.Data.OleDb.OleDbType.VarChar).Value = obj.StateIds;
                mCmd1.Parameters.Add("@GradeIds", System.Data.OleDb.OleDbType.VarChar).Value = obj.GradeIds;
                mCmd1.Parameters.Add("@mnth_year", System.Data.OleDb.OleDbType.Integer).Value = obj.mnth_year;
                mCmd1.Parameters.Add("@for_col", System.Data.OleDb.OleDbType.VarChar).Value = obj.for_col;
                mCmd1.Parameters.Add("@SlabGroupId", System.Data.OleDb.OleDbType.Integer).Value = obj.SlabGroupId;

                // The header write runs on the same transaction object as the slab rows.
                res = objDB.ExecTrans(mCmd1.CommandText, mCmd1.Parameters);
                // The commit needs both the slab result and the header result to be non-negative;
                // the transaction is never left open.
                if (ret1 >= 0 && res >= 0)
                {

                    objDB.CommitTrans(true);
                    return res;
                }
                else
                {
                    objDB.RollbackTrans(true);
                    return -1;
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one thrown inside SlabMastDB, discards every slab
                // change already made in this call.
                objDB.RollbackTrans(true);
                System.Type t = System.Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Cannot save Slab Group master.", ex, t, ExceptionHandler.ExceptionType.DataLayer);
                return -1;
            }
        }

        /// <summary>
        /// Loads one group by id along with its states, grades and distinct slab entries, and
        /// records the stored lists in the Old fields so that a later Save can delete the previous
        /// slab rows first.
        /// </summary>
        public DraroTro.BO.Salary.SlabGroupMaster GetItem(int id)
        {
            try
            {
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                sb = new System.Text.StringBuilder();
                // Reset here so a missing row, or a failure before the read, cannot return an
                // object from an earlier call.
                obj = null;

                DraroTro.DAL.GradeDB objGradeDB = new DraroTro.DAL.GradeDB(mCompanyCode, objSpineUserIdentity);
                DraroTro.DAL.StateDB objStateDB = new DraroTro.DAL.StateDB(mCompanyCode);
                SlabMastDB objdb = new SlabMastDB(mCompanyCode);


                sb.Append(" SELECT  ");
                sb.Append(" SlabGroupName,SlabGroupDesc,StateIds, ");
                sb.Append(" GradeIds,mnth_year,SlabGroupId,for_col ");
                sb.Append(" FROM SlabGroupMaster ");
                sb.Append(" WHERE SlabGroupId = ? ");

                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@SlabGroupId", System.Data.OleDb.OleDbType.Integer).Value = id;
                // Only the first row is read, and SlabGroupId is the filter, so a second row with
                // the same id would be ignored.
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);

                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        dr.Read();
                        obj = new DraroTro.BO.Salary.SlabGroupMaster();
                        // VisualBasic Val parses leading numeric text and returns 0 for empty or
                        // non-numeric text, so a null column reads as 0 instead of throwing.
                        obj.SlabGroupId = Convert.ToInt32(Microsoft.VisualBasic.Conversion.Val(dr["SlabGroupId"].ToString()));
                        obj.SlabGroupName = Convert.ToString(dr["SlabGroupName"].ToString());
                        obj.SlabGroupDesc = Convert.ToString(dr["SlabGroupDesc"].ToString());

                        obj.StateIds = Convert.ToString(dr["StateIds"].ToString());
                        obj.GradeIds = Convert.ToString(dr["GradeIds"].ToString());


                        obj.for_col = Convert.ToString(dr["for_col"].ToString());
                        obj.mnth_year = Convert.ToInt32(Microsoft.VisualBasic.Conversion.Val(dr["mnth_year"].ToString()));
                        // The packed month-year is split back into the separate month and year
                        // fields, the reverse of MonthYear in Save.
                        obj.mnth = SylaTec.CommonFunctions.GetMnthFromMnthYear(obj.mnth_year);
                        obj.year = SylaTec.CommonFunctions.GetYearFromMnthYear(obj.mnth_year);
                        
                        // These copies are what Save uses to delete the slab rows stored under
                        // this group's current lists and period.
                        obj.OldStateIds = obj.StateIds;
                        obj.OldGradeIds = obj.GradeIds;
                        obj.Oldmnth_year = obj.mnth_year;

                        if (!string.IsNullOrEmpty(obj.StateIds))
                        {
                            // Each list is looked up only when the stored id string is non-empty;
                            // otherwise lstState and lstGrade stay at their default values.
                            obj.lstState = objStateDB.GetList(CsharpHelper.ConvertToListInt(obj.StateIds));
                        }

                        if (!string.IsNullOrEmpty(obj.GradeIds))
                        {
                            obj.lstGrade = objGradeDB.GetList(CsharpHelper.ConvertToListInt(obj.GradeIds));
                        }
                        // The slab list is fetched even when a list is empty, passing both parsed
                        // lists, the month-year and for_col.
                        obj.lstSlabMast = objdb.GetDistinctSlabList(obj.mnth_year, CsharpHelper.ConvertToListInt(obj.StateIds), CsharpHelper.ConvertToListInt(obj.GradeIds), obj.for_col);
                    }
                    dr.Close();
                }
                // When no row matches, null is returned.
                return obj;
            }
            catch (Exception ex)
            {
                System.Type t = System.Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Cannot fetch grade list.", ex, t, ExceptionHandler.ExceptionType.DataLayer);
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
        /// Returns the row count of the header delete after a commit, 0 when no header row was
        /// deleted and the work was rolled back, or -1 on an exception.
        /// </summary>
        public int Delete(DraroTro.BO.Salary.SlabGroupMaster obj)
        {
            int ret = 0;
            // The object is reloaded by id so that the deletes use the stored lists, month and
            // for_col and not the caller's values. If no row exists, GetItem returns null and the
            // first property access in the try throws, which rolls back and returns -1.
            obj = GetItem(obj.SlabGroupId);

            // A fresh database object holds the transaction so that the slab delete and the header
            // delete commit or roll back together.
            PelriZa.Interface.IDatabase objDB = PelriZa.Factory.SpineDatabaseFactory.CreateFactory(mProvider, mGDatabaseType);
            objDB.BeginTrans();
            sb = new System.Text.StringBuilder();
            PelriZa.DBCommon.GetCommand(ref mCmd1);
            try
            {
                sb.Append(" delete from slab_mast where ");
                sb.Append(" State_Id IN (");
                // The ids are written straight into the SQL as an IN list. StateIds "3,7" becomes
                // "State_Id IN (3,7)".
                sb.Append(string.Join(",", CsharpHelper.ConvertToListInt(obj.StateIds)));
                sb.Append(") ");
                sb.Append(" AND GradeId IN (");
                sb.Append(string.Join(",", CsharpHelper.ConvertToListInt(obj.GradeIds)));
                sb.Append(")");
                sb.Append(" AND mnth_yr = ? ");
                sb.Append(" AND for_col = ? ");

                mCmd1.Parameters.Clear();

                // The order must follow the placeholders: mnth_yr first, then for_col.
                mCmd1.Parameters.Add("@mnth_yr", System.Data.OleDb.OleDbType.Integer).Value = obj.mnth_year;
                mCmd1.Parameters.Add("@for_col", System.Data.OleDb.OleDbType.VarChar).Value = obj.for_col;

                mCmd1.CommandText = sb.ToString();
                // The slab delete runs only when both lists have entries. Otherwise ret stays 0
                // and the flow goes on to the header delete.
                if (CsharpHelper.ConvertToListInt(obj.StateIds).Count > 0 && CsharpHelper.ConvertToListInt(obj.GradeIds).Count > 0)
                    ret = objDB.ExecTrans(mCmd1.CommandText, mCmd1.Parameters);

                // The header row is deleted only if the slab delete did not fail.
                if (ret >= 0)
                {
                    sb.Clear();
                    mCmd1.Parameters.Clear();
                    sb.Append(" delete from slabgroupmaster where SlabGroupId = ? ");
                    mCmd1.CommandText = sb.ToString();
                    mCmd1.Parameters.Add("@SlabGroupId", System.Data.OleDb.OleDbType.Integer).Value = obj.SlabGroupId;
                    ret = objDB.ExecTrans(mCmd1.CommandText, mCmd1.Parameters);
                    // The commit needs at least one header row removed; a count of 0 also rolls
                    // back the slab delete.
                    if (ret > 0)
                    {
                        objDB.CommitTrans(true);
                    }
                    else
                    {
                        objDB.RollbackTrans(true);
                    }
                }
                else
                {
                    objDB.RollbackTrans(true);
                }

                // A negative result from the slab delete is returned as it is, after the rollback.
                return ret;
            }
            catch (Exception ex)
            {
                objDB.RollbackTrans(true);
                System.Type t = System.Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Cannot delete slabgroup master.", ex, t, ExceptionHandler.ExceptionType.DataLayer);
                return -1;
            }
        }

        /// <summary>
        /// Reads every group, drops those that contain a grade outside the user's allowed grades,
        /// and loads states and grades for the rest. It returns null, not an empty list, when the
        /// table has no rows or an error occurs.
        /// </summary>
        public List<DraroTro.BO.Salary.SlabGroupMaster> GetList()
        {
            try
            {
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                sb = new System.Text.StringBuilder();

                // Created only when rows exist, which is why an empty table gives null.
                List<DraroTro.BO.Salary.SlabGroupMaster> list = null;
                GradeDB objGradeDB = new GradeDB(mCompanyCode, objSpineUserIdentity);
                DraroTro.DAL.StateDB objStateDB = new DraroTro.DAL.StateDB(mCompanyCode);
                // Reset to true for each row, because a restricted row sets it to false.
                bool canload = true;


                sb.Append(" SELECT  ");
                sb.Append(" SlabGroupName,SlabGroupDesc,StateIds, ");
                sb.Append(" GradeIds,mnth_year, for_col, SlabGroupId ");
                sb.Append(" FROM SlabGroupMaster ");

                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();

                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        list = new List<DraroTro.BO.Salary.SlabGroupMaster>();
                        while (dr.Read())
                        {
                            
                            obj = new DraroTro.BO.Salary.SlabGroupMaster();
                            // Without this reset, one restricted row would hide every row read
                            // after it.
                            canload = true;
                            obj.SlabGroupId = Convert.ToInt32(Microsoft.VisualBasic.Conversion.Val(dr["SlabGroupId"].ToString()));
                            obj.SlabGroupName = Convert.ToString(dr["SlabGroupName"].ToString());
                            obj.SlabGroupDesc = Convert.ToString(dr["SlabGroupDesc"].ToString());

                            obj.StateIds = Convert.ToString(dr["StateIds"].ToString());
                            obj.GradeIds = Convert.ToString(dr["GradeIds"].ToString());


                            obj.for_col = Convert.ToString(dr["for_col"].ToString());
                            obj.mnth_year = Convert.ToInt32(Microsoft.VisualBasic.Conversion.Val(dr["mnth_year"].ToString()));

                            //  If a grade is restricted then the user cannot view
                            if (!string.IsNullOrEmpty(obj.GradeIds) && objSpineUserIdentity.GradeAllowList != null)
                            {
                                // The ids are compared as raw strings. For GradeIds "2,5" and
                                // GradeAllowList "1,2,3", "5" is not found, so the row is skipped;
                                // " 5" with a leading space would not match "5" either.
                                string[] arr1 = obj.GradeIds.Split(',');
                                foreach (string i in arr1)
                                {
                                    // The allow list is split again for each grade id; the first
                                    // id not found ends the scan.
                                    if (Array.IndexOf(objSpineUserIdentity.GradeAllowList.Split(','), i) < 0)
                                    {
                                        canload = false;
                                        break;
                                    }
                                }
                            }

                            //  GETTING STATE AND GRADE
                            if (!string.IsNullOrEmpty(obj.StateIds) && canload)
                            {
                                // States and grades are loaded only for rows that will be kept,
                                // which avoids lookups for skipped rows.
                                obj.lstState = objStateDB.GetList(CsharpHelper.ConvertToListInt(obj.StateIds));
                            }
                            if (!string.IsNullOrEmpty(obj.GradeIds) && canload)
                            {
                                obj.lstGrade = objGradeDB.GetList(CsharpHelper.ConvertToListInt(obj.GradeIds));
                            }

                            // Rows from this list carry no slab entries, no split month and year,
                            // and no Old fields, so they are not suited to an edit Save.
                            if (canload)
                            {
                                list.Add(obj);
                            }
                        }
                    }
                    dr.Close();
                }
                // The reader is closed here on success and again in finally if an exception left
                // it open.
                return list;

            }
            catch (Exception ex)
            {
                System.Type t = System.Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Cannot fetch SlabGroupMaster.", ex, t, ExceptionHandler.ExceptionType.DataLayer);
                return null;
            }
            finally
            {
                if (dr != null)
                {
                    if (!dr.IsClosed)
                        dr.Close();
                }
            }
        }

        /// <summary>
        /// Writes only the header row, with no transaction and no slab rows, on the constructor's
        /// database object. It returns the ExecNonQuery result, or -1 after an exception is logged.
        /// </summary>
        public int SaveSlabGroupMaster(DraroTro.BO.Salary.SlabGroupMaster obj)
        {
            try
            {
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                sb = new System.Text.StringBuilder();
                int ret = 0;
                // Packed the same way as in Save, so both methods store the same mnth_year value.
                obj.mnth_year = SylaTec.CommonFunctions.MonthYear(obj.year, obj.mnth);

                if (obj.SlabGroupId == 0)
                {
                    sb.Append(" Insert into SlabGroupMaster( ");
                    sb.Append(" SlabGroupName, SlabGroupDesc, StateIds, GradeIds");
                    sb.Append(", mnth_year, for_col, SlabGroupId ) ");
                    sb.Append(" values ( ");
                    sb.Append(" ? , ? , ? , ? ");
                    sb.Append(", ? , ? , ? ) ");
                    // The id must be known before the name is built, because the name includes it.
                    obj.SlabGroupId = PelriZa.DBCommon.GetMaxID("SlabGroupMaster", "SlabGroupId", mProvider);
                    // Only a new group gets the id appended. "Basic" with id 12 is stored as "Basic_12".
                    obj.SlabGroupName = string.Format("{0}_{1}", obj.SlabGroupName, obj.SlabGroupId);


                }
                else
                {
                    sb.Append(" Update SlabGroupMaster Set  ");
                    sb.Append(" SlabGroupName = ?, SlabGroupDesc = ?, StateIds = ?, GradeIds = ?");
                    sb.Append(", mnth_year = ? , for_col = ? ");
                    sb.Append(" Where SlabGroupId = ?  ");
                }
                // The parameter order matches both forms, as in Save, with SlabGroupId bound last.
                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@SlabGroupName", System.Data.OleDb.OleDbType.VarChar).Value = obj.SlabGroupName;
                if (obj.SlabGroupDesc != null)
                    mCmd1.Parameters.Add("@SlabGroupDesc", System.Data.OleDb.OleDbType.VarChar).Value = obj.SlabGroupDesc;
                else
                    mCmd1.Parameters.Add("@SlabGroupDesc", System.Data.OleDb.OleDbType.VarChar).Value = DBNull.Value;

                mCmd1.Parameters.Add("@StateIds", System.Data.OleDb.OleDbType.VarChar).Value = obj.StateIds;
                mCmd1.Parameters.Add("@GradeIds", System.Data.OleDb.OleDbType.VarChar).Value = obj.GradeIds;
                mCmd1.Parameters.Add("@mnth_year", System.Data.OleDb.OleDbType.Integer).Value = obj.mnth_year;
                mCmd1.Parameters.Add("@for_col", System.Data.OleDb.OleDbType.VarChar).Value = obj.for_col;
                mCmd1.Parameters.Add("@SlabGroupId", System.Data.OleDb.OleDbType.Integer).Value = obj.SlabGroupId;

                // Unlike Save, this uses ExecNonQuery on the shared field object, so the write is
                // not part of any transaction here.
                ret = objDB.ExecNonQuery(mCmd1.CommandText, mCmd1.Parameters);

                return ret;
            }
            catch (Exception ex)
            {
                System.Type t = System.Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Cannot save Slab Group master.", ex, t, ExceptionHandler.ExceptionType.DataLayer);
                return -1;
            }
        }

        /// <summary>
        /// Checks for a header row by comparing StateIds and GradeIds with single integer ids and
        /// matching mnth_year; the caller must pass month_year already packed. It returns false
        /// both when no row is found and when the query fails.
        /// </summary>
        public bool CheckSlabGroupExist(int gradeid, int stateid, int month_year)
        {
            try
            {
                bool ret = false;

                PelriZa.DBCommon.GetCommand(ref mCmd1);
                sb = new System.Text.StringBuilder();


                sb.Append(" SELECT  ");
                sb.Append(" SlabGroupName,SlabGroupDesc,StateIds, ");
                sb.Append(" GradeIds,mnth_year,SlabGroupId,for_col ");
                sb.Append(" FROM SlabGroupMaster ");
                sb.Append(" WHERE StateIds = ?  ");
                sb.Append(" And GradeIds = ? ");
                sb.Append(" And mnth_year = ? ");

                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();
                // The placeholders are positional, so state, grade and month must be added in the
                // order of the WHERE clause, whatever the parameter names say.
                mCmd1.Parameters.Add("@stateid", System.Data.OleDb.OleDbType.Integer).Value = stateid;
                mCmd1.Parameters.Add("@gradeid", System.Data.OleDb.OleDbType.Integer).Value = gradeid;
                mCmd1.Parameters.Add("@month_year", System.Data.OleDb.OleDbType.Integer).Value = month_year;
                // Only HasRows is checked; no row is read, so the selected columns do not affect
                // the result.
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);

                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        ret = true;
                    }

                    dr.Close();
                }
                // True means at least one header row matched these three values.
                return ret;
            }
            catch (Exception ex)
            {
                System.Type t = System.Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("check slab group master exist or not.", ex, t, ExceptionHandler.ExceptionType.DataLayer);
                return false;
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


    }
}
