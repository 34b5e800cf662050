/*
 * Reads, saves, deletes and retires company rows (user_info) of a company database. Both reads go
 * through GetCompanies, which selects every column the Company object holds and maps each row with
 * ReadCompany; GetItem keeps only the first result. Save builds an INSERT or an UPDATE over the
 * same columns and binds one parameter list for both, in the same order, with Compid last. Delete
 * first checks empinfo for employees of the company. The command, builder and reader are instance
 * fields shared by all methods, so calls on one object must run one at a time.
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
using System.Linq;

namespace DraroTro.DAL
{
    /// <summary>
    /// Data access for the company rows (user_info).
    /// </summary>
    public class CompanyDB
    {
        private const string MYNAMESPACE = "DraroTro.DAL.CompanyDB";

        System.Text.StringBuilder sb = null;
        PelriZa.Interface.IDatabase objDB = null;

        /// <summary>
        /// Command shared by every method. Each method gets it with GetCommand and clears its
        /// parameters before adding its own.
        /// </summary>
        OleDbCommand mCmd1 = null;
        /// <summary>
        /// Reader of the last query, from which ReadCompany reads the current row.
        /// </summary>
        System.Data.Common.DbDataReader dr = null;
        string mProvider = "";
        int mGDatabaseType = 0;
        String mCompanyCode = "";
        SpineUserIdentity objSpineUserIdentity = null;

        public CompanyDB(String mCompanyCode, SpineUserIdentity objSpineUserIdentity)
        {
            this.mCompanyCode = mCompanyCode;
            this.objSpineUserIdentity = objSpineUserIdentity;
            // This throws when the company code has no connection string. mProvider ends up as the
            // encoded string, and Save and Delete hand that same string to DBCommon.GetMaxID and
            // DBCommon.IsRecordExist, as does the factory.
            mProvider = ConfigurationManager.ConnectionStrings[mCompanyCode].ConnectionString;
            mGDatabaseType = GlobalFunctions.SetDatabaseType(ConfigurationManager.ConnectionStrings[mCompanyCode].ProviderName);
            mProvider = GlobalFunctions.EncodeData(mProvider);
            objDB = SpineDatabaseFactory.CreateFactory(mProvider, mGDatabaseType);
        }

        /// <summary>
        /// Every company row (user_info), by name. An empty list when there is none, null on error.
        /// </summary>
        public List<Company> GetCompanyAllDataList()
        {
            // 0 means no Compid filter in GetCompanies.
            return GetCompanies(0);
        }

        /// <summary>
        /// One company; null when no company has this id or on error.
        /// </summary>
        public Company GetItem(int CompId)
        {
            // GetCompanies treats any CompId of 0 or below as no filter, so such an id returns the
            // first company by name rather than null. An id that matches no row returns null
            // through FirstOrDefault on the empty list.
            List<Company> objList = GetCompanies(CompId);
            // A null list means the read failed, and it is passed on as null.
            return objList == null ? null : objList.FirstOrDefault();
        }

        /// <summary>
        /// The company of CompId, or every company when CompId is 0.
        /// </summary>
        private List<Company> GetCompanies(int CompId)
        {
            try
            {
                // Empty when no row matches, and null only on error, which GetItem passes on.
                List<Company> objList = new List<Company>();
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                sb = new System.Text.StringBuilder();
                mCmd1.Parameters.Clear();

                // This column list must cover every name that ReadCompany reads, because a column
                // missing from the SELECT makes dr[...] throw and the whole read returns null.
                sb.Append(" SELECT ");
                sb.Append(" BankId, Compid, IsDefault, IsRetire, Authorised, BBCI_Doc, BusinessCategory, CompAlias, ");
                sb.Append(" CompCode, DDOCode, EHSNo, EHS_Attachment, ESIC_Attachment, EstaClass, GST_Attachment, Gstn, ");
                sb.Append(" MSME_Attachment, OrgType, PAN_Attachment, PAOCode, PF_Attachment, PTREG_Attachment, PTRegNo, PayNxNo, ");
                sb.Append(" TAN_Attachment, T_Address, T_Area, T_Building, T_City, T_FlatNo, T_Pin, T_Road, ");
                sb.Append(" UpgradeVersion, add1, add2, add3, city, com_name, email, pan_no, ");
                sb.Append(" phone, pin_code, stdcode, tan_no, Logo1 ");
                sb.Append(" FROM user_info WHERE 1=1 ");
                // Only a positive id adds the filter, and with 0 or less every company is
                // returned.
                if (CompId > 0)
                {
                    sb.Append(" AND Compid = ? ");
                    mCmd1.Parameters.Add("@Compid", OleDbType.Integer).Value = CompId;
                }
                sb.Append(" ORDER BY com_name ");

                mCmd1.CommandText = sb.ToString();
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        while (dr.Read())
                        {
                            // ReadCompany reads the row that dr is positioned on, so it is called
                            // only after Read returns true.
                            objList.Add(ReadCompany());
                        }
                    }
                    dr.Close();
                }
                return objList;
            }
            catch (Exception ex)
            {
                Type type = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch company details.", ex, type, ExceptionHandler.ExceptionType.BOL);
                return null;
            }
            finally
            {
                // This closes a reader left open when ReadCompany or Read threw in the middle of
                // the loop.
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
        /// Maps the current row of dr into a new Company. Integer columns go through
        /// Conversion.Val, so null or empty text gives 0 and text like "3x" gives 3. Text columns
        /// are concatenated with "", so a null becomes an empty string. It reads the shared field
        /// dr and depends on GetCompanies selecting every column named here.
        /// </summary>
        private Company ReadCompany()
        {
            Company obj = new Company();
            // Val takes the leading number of the text, so null gives 0, and "12.7" gives 12.7,
            // which Convert.ToInt32 rounds to 13.
            obj.BankId = Convert.ToInt32(Conversion.Val(dr["BankId"] + ""));
            obj.CompId = Convert.ToInt32(Conversion.Val(dr["Compid"] + ""));
            obj.IsDefault = Convert.ToInt32(Conversion.Val(dr["IsDefault"] + ""));
            obj.IsRetire = Convert.ToInt32(Conversion.Val(dr["IsRetire"] + ""));
            // From here on each column is text, and dr[...] + "" turns DBNull into an empty string
            // before Convert.ToString.
            obj.Authorised = Convert.ToString(dr["Authorised"] + "");
            obj.BBCI_Doc = Convert.ToString(dr["BBCI_Doc"] + "");
            obj.BusinessCategory = Convert.ToString(dr["BusinessCategory"] + "");
            obj.CompAlias = Convert.ToString(dr["CompAlias"] + "");
            obj.CompCode = Convert.ToString(dr["CompCode"] + "");
            obj.DDOCode = Convert.ToString(dr["DDOCode"] + "");
            obj.EHSNo = Convert.ToString(dr["EHSNo"] + "");
            obj.EHS_Attachment = Convert.ToString(dr["EHS_Attachment"] + "");
            obj.ESIC_Attachment = Convert.ToString(dr["ESIC_Attachment"] + "");
            obj.EstaClass = Convert.ToString(dr["EstaClass"] + "");
            obj.GST_Attachment = Convert.ToString(dr["GST_Attachment"] + "");
            obj.Gstn = Convert.ToString(dr["Gstn"] + "");
            obj.MSME_Attachment = Convert.ToString(dr["MSME_Attachment"] + "");
            obj.OrgType = Convert.ToString(dr["OrgType"] + "");
            obj.PAN_Attachment = Convert.ToString(dr["PAN_Attachment"] + "");
            obj.PAOCode = Convert.ToString(dr["PAOCode"] + "");
            obj.PF_Attachment = Convert.ToString(dr["PF_Attachment"] + "");
            obj.PTREG_Attachment = Convert.ToString(dr["PTREG_Attachment"] + "");
            obj.PTRegNo = Convert.ToString(dr["PTRegNo"] + "");
            obj.PayNxNo = Convert.ToString(dr["PayNxNo"] + "");
            obj.TAN_Attachment = Convert.ToString(dr["TAN_Attachment"] + "");
            obj.T_Address = Convert.ToString(dr["T_Address"] + "");
            obj.T_Area = Convert.ToString(dr["T_Area"] + "");
            obj.T_Building = Convert.ToString(dr["T_Building"] + "");
            obj.T_City = Convert.ToString(dr["T_City"] + "");
            obj.T_FlatNo = Convert.ToString(dr["T_FlatNo"] + "");
            obj.T_Pin = Convert.ToString(dr["T_Pin"] + "");
            obj.T_Road = Convert.ToString(dr["T_Road"] + "");
            obj.UpgradeVersion = Convert.ToString(dr["UpgradeVersion"] + "");
            obj.add1 = Convert.ToString(dr["add1"] + "");
            obj.add2 = Convert.ToString(dr["add2"] + "");
            obj.add3 = Convert.ToString(dr["add3"] + "");
            obj.city = Convert.ToString(dr["city"] + "");
            obj.com_name = Convert.ToString(dr["com_name"] + "");
            obj.email = Convert.ToString(dr["email"] + "");
            obj.pan_no = Convert.ToString(dr["pan_no"] + "");
            obj.phone = Convert.ToString(dr["phone"] + "");
            obj.pin_code = Convert.ToString(dr["pin_code"] + "");
            obj.stdcode = Convert.ToString(dr["stdcode"] + "");
            obj.tan_no = Convert.ToString(dr["tan_no"] + "");
            obj.Logo1 = Convert.ToString(dr["Logo1"] + "");
            return obj;
        }

        /// <summary>
        /// Saves a company row (user_info): CompId 0 inserts it under a new id (written back into
        /// obj), any other id updates that row. The affected row count, or -1 on error.
        /// </summary>
        public int Save(Company obj)
        {
            try
            {
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                sb = new System.Text.StringBuilder();
                // CompId 0 selects the insert. Any other value, negative included, updates the row
                // with that Compid, and an id with no row updates nothing.
                if (obj.CompId == 0)
                {
                    // The insert supplies Compid itself instead of leaving it to the database,
                    // using the id taken below.
                    sb.Append(" INSERT INTO user_info ( ");
                    sb.Append(" BankId, IsDefault, IsRetire, Authorised, BBCI_Doc, BusinessCategory, CompAlias, CompCode, ");
                    sb.Append(" DDOCode, EHSNo, EHS_Attachment, ESIC_Attachment, EstaClass, GST_Attachment, Gstn, MSME_Attachment, ");
                    sb.Append(" OrgType, PAN_Attachment, PAOCode, PF_Attachment, PTREG_Attachment, PTRegNo, PayNxNo, TAN_Attachment, ");
                    sb.Append(" T_Address, T_Area, T_Building, T_City, T_FlatNo, T_Pin, T_Road, UpgradeVersion, ");
                    sb.Append(" add1, add2, add3, city, com_name, email, pan_no, phone, ");
                    sb.Append(" pin_code, stdcode, tan_no, Logo1, ");
                    // Compid is the last column listed, so its placeholder is the last one,
                    // matching the parameter bound last below.
                    sb.Append(" Compid ) VALUES ( ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ? ) ");
                    // The new id is written into obj before the insert runs, so the parameter list
                    // below binds it and the caller sees it afterwards. If the insert fails,
                    // obj.CompId keeps this id and -1 is returned.
                    obj.CompId = DBCommon.GetMaxID("user_info", "Compid", mProvider);
                }
                else
                {
                    // Every column except Compid is set from obj, so a null text property clears
                    // the stored value to an empty string, because each value is concatenated with
                    // "" below.
                    sb.Append(" UPDATE user_info SET ");
                    sb.Append(" BankId = ?, IsDefault = ?, IsRetire = ?, Authorised = ?, BBCI_Doc = ?, BusinessCategory = ?, ");
                    sb.Append(" CompAlias = ?, CompCode = ?, DDOCode = ?, EHSNo = ?, EHS_Attachment = ?, ESIC_Attachment = ?, ");
                    sb.Append(" EstaClass = ?, GST_Attachment = ?, Gstn = ?, MSME_Attachment = ?, OrgType = ?, PAN_Attachment = ?, ");
                    sb.Append(" PAOCode = ?, PF_Attachment = ?, PTREG_Attachment = ?, PTRegNo = ?, PayNxNo = ?, TAN_Attachment = ?, ");
                    sb.Append(" T_Address = ?, T_Area = ?, T_Building = ?, T_City = ?, T_FlatNo = ?, T_Pin = ?, ");
                    sb.Append(" T_Road = ?, UpgradeVersion = ?, add1 = ?, add2 = ?, add3 = ?, city = ?, ");
                    sb.Append(" com_name = ?, email = ?, pan_no = ?, phone = ?, pin_code = ?, stdcode = ?, ");
                    sb.Append(" tan_no = ?, Logo1 = ? ");
                    sb.Append(" WHERE Compid = ? ");
                }
                mCmd1.CommandText = sb.ToString();
                // Positional parameters: Compid last fits both the insert and the update's WHERE.
                mCmd1.Parameters.Clear();
                // OleDb binds parameters by position, not by name, so the order of these Add calls
                // must follow the column order of both statements, and the names serve only as
                // labels. Adding, removing or moving a column means changing the INSERT list, the
                // UPDATE list and this list together.
                mCmd1.Parameters.Add("@BankId", OleDbType.Integer).Value = obj.BankId;
                mCmd1.Parameters.Add("@IsDefault", OleDbType.Integer).Value = obj.IsDefault;
                mCmd1.Parameters.Add("@IsRetire", OleDbType.Integer).Value = obj.IsRetire;
                // Null text goes in as "" rather than DBNull, so Save never writes NULL into these
                // columns.
                mCmd1.Parameters.Add("@Authorised", OleDbType.VarChar).Value = obj.Authorised + "";
                mCmd1.Parameters.Add("@BBCI_Doc", OleDbType.VarChar).Value = obj.BBCI_Doc + "";
                mCmd1.Parameters.Add("@BusinessCategory", OleDbType.VarChar).Value = obj.BusinessCategory + "";
                mCmd1.Parameters.Add("@CompAlias", OleDbType.VarChar).Value = obj.CompAlias + "";
                mCmd1.Parameters.Add("@CompCode", OleDbType.VarChar).Value = obj.CompCode + "";
                mCmd1.Parameters.Add("@DDOCode", OleDbType.VarChar).Value = obj.DDOCode + "";
                mCmd1.Parameters.Add("@EHSNo", OleDbType.VarChar).Value = obj.EHSNo + "";
                mCmd1.Parameters.Add("@EHS_Attachment", OleDbType.VarChar).Value = obj.EHS_Attachment + "";
                mCmd1.Parameters.Add("@ESIC_Attachment", OleDbType.VarChar).Value = obj.ESIC_Attachment + "";
                mCmd1.Parameters.Add("@EstaClass", OleDbType.VarChar).Value = obj.EstaClass + "";
                mCmd1.Parameters.Add("@GST_Attachment", OleDbType.VarChar).Value = obj.GST_Attachment + "";
                mCmd1.Parameters.Add("@Gstn", OleDbType.VarChar).Value = obj.Gstn + "";
                mCmd1.Parameters.Add("@MSME_Attachment", OleDbType.VarChar).Value = obj.MSME_Attachment + "";
                mCmd1.Parameters.Add("@OrgType", OleDbType.VarChar).Value = obj.OrgType + "";
                mCmd1.Parameters.Add("@PAN_Attachment", OleDbType.VarChar).Value = obj.PAN_Attachment + "";
                mCmd1.Parameters.Add("@PAOCode", OleDbType.VarChar).Value = obj.PAOCode + "";
                mCmd1.Parameters.Add("@PF_Attachment", OleDbType.VarChar).Value = obj.PF_Attachment + "";
                mCmd1.Parameters.Add("@PTREG_Attachment", OleDbType.VarChar).Value = obj.PTREG_Attachment + "";
                mCmd1.Parameters.Add("@PTRegNo", OleDbType.VarChar).Value = obj.PTRegNo + "";
                mCmd1.Parameters.Add("@PayNxNo", OleDbType.VarChar).Value = obj.PayNxNo + "";
                mCmd1.Parameters.Add("@TAN_Attachment", OleDbType.VarChar).Value = obj.TAN_Attachment + "";
                mCmd1.Parameters.Add("@T_Address", OleDbType.VarChar).Value = obj.T_Address + "";
                mCmd1.Parameters.Add("@T_Area", OleDbType.VarChar).Value = obj.T_Area + "";
                mCmd1.Parameters.Add("@T_Building", OleDbType.VarChar).Value = obj.T_Building + "";
                mCmd1.Parameters.Add("@T_City", OleDbType.VarChar).Value = obj.T_City + "";
                mCmd1.Parameters.Add("@T_FlatNo", OleDbType.VarChar).Value = obj.T_FlatNo + "";
                mCmd1.Parameters.Add("@T_Pin", OleDbType.VarChar).Value = obj.T_Pin + "";
                mCmd1.Parameters.Add("@T_Road", OleDbType.VarChar).Value = obj.T_Road + "";
                mCmd1.Parameters.Add("@UpgradeVersion", OleDbType.VarChar).Value = obj.UpgradeVersion + "";
                mCmd1.Parameters.Add("@add1", OleDbType.VarChar).Value = obj.add1 + "";
                mCmd1.Parameters.Add("@add2", OleDbType.VarChar).Value = obj.add2 + "";
                mCmd1.Parameters.Add("@add3", OleDbType.VarChar).Value = obj.add3 + "";
                mCmd1.Parameters.Add("@city", OleDbType.VarChar).Value = obj.city + "";
                mCmd1.Parameters.Add("@com_name", OleDbType.VarChar).Value = obj.com_name + "";
                mCmd1.Parameters.Add("@email", OleDbType.VarChar).Value = obj.email + "";
                mCmd1.Parameters.Add("@pan_no", OleDbType.VarChar).Value = obj.pan_no + "";
                mCmd1.Parameters.Add("@phone", OleDbType.VarChar).Value = obj.phone + "";
                mCmd1.Parameters.Add("@pin_code", OleDbType.VarChar).Value = obj.pin_code + "";
                mCmd1.Parameters.Add("@stdcode", OleDbType.VarChar).Value = obj.stdcode + "";
                mCmd1.Parameters.Add("@tan_no", OleDbType.VarChar).Value = obj.tan_no + "";
                mCmd1.Parameters.Add("@Logo1", OleDbType.VarChar).Value = obj.Logo1 + "";
                // For an insert this is the id just set from GetMaxID, and for an update it is the
                // row being changed.
                mCmd1.Parameters.Add("@Compid", OleDbType.Integer).Value = obj.CompId;
                // The count from ExecNonQuery is returned as it is. No reader is opened, so no
                // finally block is needed.
                return objDB.ExecNonQuery(mCmd1.CommandText, mCmd1.Parameters);
            }
            catch (Exception ex)
            {
                Type type = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot save company.", ex, type, ExceptionHandler.ExceptionType.BOL);
                return -1;
            }
        }

        /// <summary>
        /// Deletes a company row. Returns -2 without deleting while employees belong to it, the
        /// affected row count on delete, or -1 on error.
        /// </summary>
        public int Delete(Company obj)
        {
            try
            {
                // This passes table empinfo, column Compid and the id to DBCommon.IsRecordExist
                // along with the encoded mProvider, and when it reports a match nothing is
                // deleted.
                if (DBCommon.IsRecordExist<int>("empinfo", "Compid", mProvider, obj.CompId, OleDbType.Integer))
                {
                    // -2 differs from the -1 of an error, so callers can tell a refused delete
                    // from a failed one.
                    return -2;
                }
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                sb = new System.Text.StringBuilder();
                // Only the user_info row is removed, and no other table is touched here.
                sb.Append(" DELETE FROM user_info WHERE Compid = ? ");
                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@Compid", OleDbType.Integer).Value = obj.CompId;
                return objDB.ExecNonQuery(mCmd1.CommandText, mCmd1.Parameters);
            }
            catch (Exception ex)
            {
                Type type = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot delete company.", ex, type, ExceptionHandler.ExceptionType.BOL);
                // An exception from the empinfo check lands here as well, giving -1.
                return -1;
            }
        }

        /// <summary>
        /// Retires a company (IsRetire 1). The affected row count, or -1 on error.
        /// </summary>
        public int CompanyDeactivate(int CompId)
        {
            try
            {
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                sb = new System.Text.StringBuilder();
                // Only IsRetire changes and the row stays, unlike in Delete. No empinfo check is
                // made, so a company that has employees can still be retired.
                sb.Append(" UPDATE user_info SET IsRetire = 1 WHERE Compid = ? ");
                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@Compid", OleDbType.Integer).Value = CompId;
                // An id with no row affects nothing and the count is 0, which is not an error.
                return objDB.ExecNonQuery(mCmd1.CommandText, mCmd1.Parameters);
            }
            catch (Exception ex)
            {
                Type type = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot deactivate company.", ex, type, ExceptionHandler.ExceptionType.BOL);
                // -1 on error, while 0 means that no row had this id.
                return -1;
            }
        }
    }
}
