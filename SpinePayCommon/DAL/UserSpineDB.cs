/*
 * Reads, checks and writes user rows of UA_UserMaster, joining empinfo where a user's UserMapId
 * links it to an employee. Three public lookups feed one private GetItem that takes a WHERE
 * fragment and a single parameter. Three checks build a COUNT(1) query and share the private
 * Count, while Save, Delete and GetUsersList work on their own. All of them use the mCmd1 and dr
 * fields, so each call runs GetCommand and adds its parameters before the query. Errors are logged
 * and turned into null, 0, false or -1 depending on the method.
 */
using Microsoft.VisualBasic;
using SylaTec;
using PelriZa;
using PelriZa.Factory;
using SpinePayCommon.BO;
using SpinePayCommon.BO.ListView;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.OleDb;

namespace SpinePayCommon.DAL
{
    /// <summary>
    /// Data access for the users of the application (UA_UserMaster). A user may be mapped to an
    /// employee (UserMapId = empinfo.emp_code). Passwords are stored as given (encrypted by the
    /// manager).
    /// </summary>
    public class UserSpineDB
    {
        private const string MYNAMESPACE = "SpinePayCommon.DAL.UserSpineDB";

        System.Text.StringBuilder sb = null;
        PelriZa.Interface.IDatabase objDB = null;

        OleDbCommand mCmd1 = null;
        System.Data.Common.DbDataReader dr = null;
        string mProvider = "";
        int mGDatabaseType = 0;
        String mCompanyCode = "";

        /// <summary>
        /// The named connection string entry must exist; otherwise the indexer gives null and the
        /// constructor throws.
        /// </summary>
        public UserSpineDB(String mCompanyCode)
        {
            this.mCompanyCode = mCompanyCode;
            mProvider = ConfigurationManager.ConnectionStrings[mCompanyCode].ConnectionString;
            mGDatabaseType = GlobalFunctions.SetDatabaseType(ConfigurationManager.ConnectionStrings[mCompanyCode].ProviderName);
            mProvider = GlobalFunctions.EncodeData(mProvider);
            objDB = SpineDatabaseFactory.CreateFactory(mProvider, mGDatabaseType);
        }

        /// <summary>The user with the id, or null when there is none or on error.</summary>
        public UserSpine GetItem(int userId)
        {
            return GetItem(" UA_UserMaster.UserId = ? ", "@UserId", OleDbType.Integer, userId);
        }

        /// <summary>The user with the login name, or null when there is none or on error.</summary>
        public UserSpine GetItem(string userName)
        {
            // The name is trimmed and a null name becomes "", as IsUserNameExist and Save also do,
            // so stored names and lookups agree on surrounding spaces.
            return GetItem(" UA_UserMaster.UserName = ? ", "@UserName", OleDbType.VarChar, (userName + "").Trim());
        }

        /// <summary>The user mapped to the employee, or null when there is none or on error.</summary>
        public UserSpine GetItemByUserMapID(int userMapId)
        {
            return GetItem(" UA_UserMaster.UserMapId = ? ", "@UserMapId", OleDbType.Integer, userMapId);
        }

        /// <summary>
        /// condition is pasted into the text and must hold exactly one ? marker, which value fills.
        /// The three callers in this class pass fixed fragments.
        /// </summary>
        private UserSpine GetItem(string condition, string paramName, OleDbType paramType, object value)
        {
            try
            {
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                sb = new System.Text.StringBuilder();
                sb.Append(" SELECT UA_UserMaster.UserId, UA_UserMaster.UserName, UA_UserMaster.UserPass, UA_UserMaster.UserMapId, ");
                sb.Append(" UA_UserMaster.Email, UA_UserMaster.IsOTPAuth, UA_UserMaster.Checker_Email_Id, UA_UserMaster.Reviewer_Email_Id, ");
                sb.Append(" UA_UserMaster.PassLock, UA_UserMaster.FirstLogFlag, UA_UserMaster.ExpDate, UA_UserMaster.Mobile, empinfo.emp_t_code ");
                // The left outer join keeps users mapped to no employee or to a missing one;
                // emp_t_code then reads as an empty UserMapCode.
                sb.Append(" FROM UA_UserMaster LEFT OUTER JOIN empinfo ON empinfo.emp_code = UA_UserMaster.UserMapId ");
                sb.Append(" WHERE " + condition);
                mCmd1.Parameters.Add(paramName, paramType).Value = value;

                UserSpine obj = null;
                dr = objDB.ExecReader(sb.ToString(), mCmd1.Parameters);
                if (dr != null)
                {
                    // Only the first row is used; the query has no ORDER BY to decide which row
                    // that is when a name or UserMapId matches several users.
                    if (dr.Read())
                    {
                        obj = new UserSpine();
                        obj.UserId = Convert.ToInt32(Conversion.Val(dr["UserId"] + ""));
                        obj.UserName = Convert.ToString(dr["UserName"] + "");
                        obj.UserPass = Convert.ToString(dr["UserPass"] + "");
                        // A null UserMapId becomes 0 through Conversion.Val. That 0 is copied to
                        // Sngl_EmployeeID and, as the text "0", to objSingleSelection.
                        obj.UserMapId = Convert.ToInt32(Conversion.Val(dr["UserMapId"] + ""));
                        obj.Sngl_EmployeeID = obj.UserMapId;
                        obj.UserMapCode = Convert.ToString(dr["emp_t_code"] + "");
                        // Email and the two approver addresses keep null apart from empty by
                        // testing DBNull, while Mobile and the other text columns turn null into
                        // "".
                        obj.Email = dr["Email"] == DBNull.Value ? null : Convert.ToString(dr["Email"]);
                        obj.IsOTPAuth = Convert.ToInt32(Conversion.Val(dr["IsOTPAuth"] + ""));
                        obj.Mobile = Convert.ToString(dr["Mobile"] + "");
                        obj.Checker_Email_Id = dr["Checker_Email_Id"] == DBNull.Value ? null : Convert.ToString(dr["Checker_Email_Id"]);
                        obj.Reviewer_Email_Id = dr["Reviewer_Email_Id"] == DBNull.Value ? null : Convert.ToString(dr["Reviewer_Email_Id"]);
                        obj.objSingleSelection = new DraroTro.BO.SingleSelection();
                        obj.objSingleSelection.Sngl_EmployeeID = obj.UserMapId.ToString();
                        // The password state is filled from the same row, with the same mapping
                        // UserPassPolicyDB.GetList uses, including MinValue for a null ExpDate.
                        obj.objUserPassPolicy = new UserPassPolicy();
                        obj.objUserPassPolicy.UserId = obj.UserId;
                        obj.objUserPassPolicy.PassLock = Convert.ToString(dr["PassLock"] + "");
                        obj.objUserPassPolicy.FirstLogFlag = Convert.ToString(dr["FirstLogFlag"] + "");
                        obj.objUserPassPolicy.ExpDate = dr["ExpDate"] == DBNull.Value ? DateTime.MinValue : Convert.ToDateTime(dr["ExpDate"]);
                    }
                    dr.Close();
                }
                return obj;
            }
            catch (Exception ex)
            {
                Type type = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch user.", ex, type, ExceptionHandler.ExceptionType.BOL);
                return null;
            }
            finally
            {
                if (dr != null && !dr.IsClosed)
                {
                    dr.Close();
                }
            }
        }

        /// <summary>The users in name order; null on error.</summary>
        public List<UserSpineListView> GetUsersList()
        {
            try
            {
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                sb = new System.Text.StringBuilder();
                sb.Append(" SELECT UserId, UserName, UserMapId FROM UA_UserMaster ORDER BY UserName ");

                List<UserSpineListView> objList = new List<UserSpineListView>();
                dr = objDB.ExecReader(sb.ToString(), mCmd1.Parameters);
                if (dr != null)
                {
                    while (dr.Read())
                    {
                        UserSpineListView obj = new UserSpineListView();
                        obj.UserId = Convert.ToInt32(Conversion.Val(dr["UserId"] + ""));
                        obj.UserName = Convert.ToString(dr["UserName"] + "");
                        obj.UserMapId = Convert.ToInt32(Conversion.Val(dr["UserMapId"] + ""));
                        objList.Add(obj);
                    }
                    dr.Close();
                }
                return objList;
            }
            catch (Exception ex)
            {
                Type type = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch user list.", ex, type, ExceptionHandler.ExceptionType.BOL);
                return null;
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
        /// For the given employee codes, the users who made (or, with isReviewer, reviewed) their
        /// proposed salary structures (Emppay_Proposed_Mkr_Ckr): each user's mail address with
        /// the employee code in UserMapCode. Users without a mail address are left out. Null on
        /// error.
        /// </summary>
        public List<UserSpine> GetUserEmailByEmpTCode(List<string> lstEmpTCode, bool isReviewer)
        {
            try
            {
                List<UserSpine> objList = new List<UserSpine>();
                // A null or empty list returns an empty list before any query, so no IN clause
                // without markers is built.
                if (lstEmpTCode == null || lstEmpTCode.Count == 0)
                {
                    return objList;
                }
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                sb = new System.Text.StringBuilder();
                // DISTINCT removes repeated address and code pairs, for example when one maker has
                // several proposed rows for the same employee; an employee with two different
                // makers still gives two rows.
                sb.Append(" SELECT DISTINCT UA_UserMaster.Email, empinfo.emp_t_code FROM Emppay_Proposed_Mkr_Ckr ");
                sb.Append(" INNER JOIN empinfo ON empinfo.emp_code = Emppay_Proposed_Mkr_Ckr.Emp_code ");
                // isReviewer picks which user column of the proposal joins to UserMapId:
                // ReviewerCode or MakerCode.
                sb.Append(isReviewer
                    ? " INNER JOIN UA_UserMaster ON UA_UserMaster.UserMapId = Emppay_Proposed_Mkr_Ckr.ReviewerCode "
                    : " INNER JOIN UA_UserMaster ON UA_UserMaster.UserMapId = Emppay_Proposed_Mkr_Ckr.MakerCode ");
                // Both IS NOT NULL and <> '' are tested because an empty address is not NULL. Each
                // marker and its @emp_t_code0, @emp_t_code1, ... parameter are added together in
                // the loop, so their order matches.
                sb.Append(" WHERE UA_UserMaster.Email IS NOT NULL AND UA_UserMaster.Email <> '' AND empinfo.emp_t_code IN (");
                for (int i = 0; i < lstEmpTCode.Count; i++)
                {
                    sb.Append(i == 0 ? "?" : ", ?");
                    mCmd1.Parameters.Add("@emp_t_code" + i, OleDbType.VarChar).Value = lstEmpTCode[i];
                }
                sb.Append(") ");

                dr = objDB.ExecReader(sb.ToString(), mCmd1.Parameters);
                if (dr != null)
                {
                    while (dr.Read())
                    {
                        UserSpine obj = new UserSpine();
                        // Only Email and UserMapCode are set; every other member of each UserSpine
                        // keeps its default.
                        obj.Email = Convert.ToString(dr["Email"] + "");
                        obj.UserMapCode = Convert.ToString(dr["emp_t_code"] + "");
                        objList.Add(obj);
                    }
                    dr.Close();
                }
                return objList;
            }
            catch (Exception ex)
            {
                Type type = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch user e-mails.", ex, type, ExceptionHandler.ExceptionType.BOL);
                return null;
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
        /// True when another user than userId is already mapped to the employee userMapId.
        /// </summary>
        public bool CheckUserMapId(int userMapId, int userId)
        {
            // Errors while running the query are logged in Count and give 0, so a failed check
            // reads as false: no other user mapped.
            PelriZa.DBCommon.GetCommand(ref mCmd1);
            sb = new System.Text.StringBuilder();
            // Excluding userId lets an existing user keep its own mapping when saved; a new user
            // passes 0, which excludes only a row whose UserId is 0.
            sb.Append(" SELECT COUNT(1) FROM UA_UserMaster WHERE UserMapId = ? AND UserId <> ? ");
            mCmd1.Parameters.Add("@UserMapId", OleDbType.Integer).Value = userMapId;
            mCmd1.Parameters.Add("@UserId", OleDbType.Integer).Value = userId;
            return Count(sb.ToString()) > 0;
        }

        /// <summary>
        /// The number of employees that the employee mapped to the user made (empinfo.MakerCode)
        /// and that still wait for the checker (empinfo.Checker 'N').
        /// </summary>
        public int CheckEmpPresenInMaker(int userId)
        {
            PelriZa.DBCommon.GetCommand(ref mCmd1);
            sb = new System.Text.StringBuilder();
            // The join goes from the user's UserMapId to empinfo.MakerCode; a user with no mapping
            // matches no employee and counts 0.
            sb.Append(" SELECT COUNT(1) FROM empinfo INNER JOIN UA_UserMaster ON UA_UserMaster.UserMapId = empinfo.MakerCode ");
            // Only rows whose Checker is exactly 'N' count; any other value, including NULL, is
            // left out.
            sb.Append(" WHERE UA_UserMaster.UserId = ? AND empinfo.Checker = 'N' ");
            mCmd1.Parameters.Add("@UserId", OleDbType.Integer).Value = userId;
            return Count(sb.ToString());
        }

        /// <summary>True when a user other than userId has the login name.</summary>
        public bool IsUserNameExist(string userName, int userId)
        {
            PelriZa.DBCommon.GetCommand(ref mCmd1);
            sb = new System.Text.StringBuilder();
            // The equality follows the database collation, so whether names that differ only in
            // letter case count as the same depends on it.
            sb.Append(" SELECT COUNT(1) FROM UA_UserMaster WHERE UserName = ? AND UserId <> ? ");
            mCmd1.Parameters.Add("@UserName", OleDbType.VarChar).Value = (userName + "").Trim();
            mCmd1.Parameters.Add("@UserId", OleDbType.Integer).Value = userId;
            return Count(sb.ToString()) > 0;
        }

        /// <summary>
        /// Runs a query whose first column of the first row is a count, using the parameters the
        /// caller added to mCmd1. No row, a null value or an error each give 0.
        /// </summary>
        private int Count(string commandText)
        {
            int count = 0;
            try
            {
                dr = objDB.ExecReader(commandText, mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.Read())
                    {
                        // dr[0] reads by position because COUNT(1) has no column name.
                        count = Convert.ToInt32(Conversion.Val(dr[0] + ""));
                    }
                    dr.Close();
                }
                return count;
            }
            catch (Exception ex)
            {
                Type type = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot count users.", ex, type, ExceptionHandler.ExceptionType.BOL);
                return 0;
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
        /// Adds the user (UserId 0 takes the next number) or updates it. The password is stored
        /// as given. Returns the number of rows written, or -1 on error.
        /// </summary>
        public int Save(UserSpine obj)
        {
            try
            {
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                sb = new System.Text.StringBuilder();
                // A UserId of 0 chooses INSERT and is first replaced on the passed object by
                // GetMaxID's value, so after the insert the caller holds the new id.
                if (obj.UserId == 0)
                {
                    obj.UserId = DBCommon.GetMaxID("UA_UserMaster", "UserId", mProvider);
                    sb.Append(" INSERT INTO UA_UserMaster (UserName, UserPass, UserMapId, Email, IsOTPAuth, Checker_Email_Id, Reviewer_Email_Id, PassLock, UserId) ");
                    sb.Append(" VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?) ");
                }
                else
                {
                    // The UPDATE sets neither FirstLogFlag, ExpDate nor Mobile;
                    // UserPassPolicyDB.Save writes the first two.
                    sb.Append(" UPDATE UA_UserMaster SET UserName = ?, UserPass = ?, UserMapId = ?, Email = ?, IsOTPAuth = ?, ");
                    sb.Append(" Checker_Email_Id = ?, Reviewer_Email_Id = ?, PassLock = ? WHERE UserId = ? ");
                }
                // The parameters are in the same order for both statements, UserId last.
                mCmd1.Parameters.Add("@UserName", OleDbType.VarChar).Value = (obj.UserName + "").Trim();
                mCmd1.Parameters.Add("@UserPass", OleDbType.VarChar).Value = obj.UserPass + "";
                // A UserMapId of 0 or below is stored as NULL, which GetItem reads back as 0.
                mCmd1.Parameters.Add("@UserMapId", OleDbType.Integer).Value = obj.UserMapId > 0 ? (object)obj.UserMapId : DBNull.Value;
                // Blank or whitespace-only addresses are stored as NULL and the others are
                // trimmed, so the NULL and empty filter in GetUserEmailByEmpTCode leaves out users
                // without an address.
                mCmd1.Parameters.Add("@Email", OleDbType.VarChar).Value = string.IsNullOrWhiteSpace(obj.Email) ? (object)DBNull.Value : obj.Email.Trim();
                mCmd1.Parameters.Add("@IsOTPAuth", OleDbType.Integer).Value = obj.IsOTPAuth;
                mCmd1.Parameters.Add("@Checker_Email_Id", OleDbType.VarChar).Value = string.IsNullOrWhiteSpace(obj.Checker_Email_Id) ? (object)DBNull.Value : obj.Checker_Email_Id.Trim();
                mCmd1.Parameters.Add("@Reviewer_Email_Id", OleDbType.VarChar).Value = string.IsNullOrWhiteSpace(obj.Reviewer_Email_Id) ? (object)DBNull.Value : obj.Reviewer_Email_Id.Trim();
                // The null-conditional reads PassLock only when objUserPassPolicy is set. A
                // missing policy or PassLock writes NULL, also on update, replacing any lock
                // stored before.
                mCmd1.Parameters.Add("@PassLock", OleDbType.VarChar).Value = obj.objUserPassPolicy?.PassLock == null ? (object)DBNull.Value : obj.objUserPassPolicy.PassLock;
                mCmd1.Parameters.Add("@UserId", OleDbType.Integer).Value = obj.UserId;
                return objDB.ExecNonQuery(sb.ToString(), mCmd1.Parameters);
            }
            catch (Exception ex)
            {
                Type type = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot save user.", ex, type, ExceptionHandler.ExceptionType.BOL);
                return -1;
            }
        }

        /// <summary>Deletes the user. Returns the number of rows deleted, or -1 on error.</summary>
        public int Delete(int userId)
        {
            try
            {
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                sb = new System.Text.StringBuilder();
                sb.Append(" DELETE FROM UA_UserMaster WHERE UserId = ? ");
                // An id that matches no row deletes nothing and returns 0, which differs from the
                // -1 of an error.
                mCmd1.Parameters.Add("@UserId", OleDbType.Integer).Value = userId;
                return objDB.ExecNonQuery(sb.ToString(), mCmd1.Parameters);
            }
            catch (Exception ex)
            {
                Type type = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot delete user.", ex, type, ExceptionHandler.ExceptionType.BOL);
                return -1;
            }
        }
    }
}
