/*
 * Reads and writes salary heads in col_mast, one row per head code and grade, mapping each row to
 * a SalaryColumn object and each object back to positional OleDb parameters. Every method loads
 * the shared mCmd1 command through DBCommon.GetCommand, builds its SQL in the shared sb builder,
 * and passes the text and parameter collection to objDB, which one of the two constructors creates
 * through SpineDatabaseFactory. Save calls IsSalaryColumnExist to choose INSERT or UPDATE. Delete
 * runs usage counts against other tables before removing a head. The list overloads and the Get*
 * shortcuts end in the generic filtered GetList<T>, and inside their try blocks the methods log
 * errors through ExceptionHandler and return -1, false or null instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.OleDb;
using PelriZa;
using PelriZa.Factory;
using PelriZa.Interface;
using SylaTec;
using SpineDBHelper;
using System.Data.Common;

using System.Configuration;
using DraroTro.BO;
using SpinePayCommon.BO;
using static DraroTro.BO.StrEnum;

using Microsoft.VisualBasic;


namespace DaldeNix.DAL
{
    /// <summary>
    /// Data access for salary heads in col_mast, keyed by col_code and GradeId. All methods share
    /// the command, reader and builder fields below, so one instance should not run two calls at
    /// the same time.
    /// </summary>
    public class SalaryColumnDB
    {
        /// <summary>
        /// Passed to Type.GetType in every catch block so the log entry can name this class. If the
        /// string does not name a loadable type, GetType returns null and that null goes to the
        /// logger.
        /// </summary>
        private const string MYNAMESPACE = "DaldeNix.DAL.SalaryColumnDB";

        // Object Declartion
        SpineUserIdentity objSpineUserIdentity;

        // Variable Declaration
        StringBuilder sb = null;
        /// <summary>
        /// Set once by a constructor. It runs every reader and non-query in this class and the one
        /// transaction in SetDedPriority.
        /// </summary>
        IDatabase objDB = null;
        /// <summary>
        /// Filled by DBCommon.GetCommand at the start of each method. Only its CommandText and
        /// Parameters are used, and both are passed to objDB instead of running the command itself.
        /// </summary>
        OleDbCommand mCmd1 = null;
        /// <summary>
        /// Kept in a field so the finally blocks can close a reader that an early return left open.
        /// </summary>
        DbDataReader dr = null;
        /// <summary>
        /// Key into the connection strings section of the config file. Only the first constructor
        /// sets it.
        /// </summary>
        string mCompanyCode = "";
        /// <summary>
        /// Holds the connection string read from config, and afterwards its encoded form, which is
        /// the value passed to the factory.
        /// </summary>
        string mProvider = "";
        /// <summary>
        /// Numeric database type worked out from the provider name and passed to the factory
        /// together with mProvider.
        /// </summary>
        int mGDatabaseType = 0;

        /// <summary>
        /// Looks up the connection string and provider name under the company code in the config
        /// file. Both must exist or the constructor throws.
        /// </summary>
        public SalaryColumnDB(string mCompanyCode, SpineUserIdentity objSpineUserIdentity)
        {
            // The lookups below use the parameter of the same name, which hides this field inside
            // the constructor.
            this.mCompanyCode = mCompanyCode;

            // The ConnectionStrings indexer gives null for a key that is not configured, so
            // reading ConnectionString on it throws before any field but mCompanyCode is set.
            mProvider = ConfigurationManager.ConnectionStrings[mCompanyCode].ConnectionString;
        
            // Reads the provider name from the same config entry and converts it to the type code
            // that the factory takes.
            mGDatabaseType = GlobalFunctions.SetDatabaseType(ConfigurationManager.ConnectionStrings[mCompanyCode].ProviderName);
            // The connection string is encoded before it reaches the factory, which receives it in
            // that form.
            mProvider = GlobalFunctions.EncodeData(mProvider);
            // The factory picks the database implementation from the type code. All later
            // statements of this instance go through the object it returns.
            objDB = SpineDatabaseFactory.CreateFactory(mProvider, mGDatabaseType);
            this.objSpineUserIdentity = objSpineUserIdentity;
           
        }

        /// <summary>
        /// Takes a ready provider string and database type and skips the config lookup.
        /// mCompanyCode stays empty on this path.
        /// </summary>
        public SalaryColumnDB(string mProvider,SpineUserIdentity objSpineUserIdentity,int dbType)
        {
            // Unlike the config constructor, this path does not call GlobalFunctions.EncodeData,
            // so mProvider reaches the factory exactly as the caller passed it.
            objDB = SpineDatabaseFactory.CreateFactory(mProvider, dbType);
            this.objSpineUserIdentity = objSpineUserIdentity;
        }

        /// <summary>
        /// Inserts the head if no row with this col_code and GradeId exists, otherwise updates it.
        /// Returns the affected row count, or -1 after logging an error.
        /// </summary>
        public int  Save(DraroTro.BO.Salary.SalaryColumn obj)
        {
            // IsSalaryColumnExist, called next, fetches the same mCmd1 again and leaves its own
            // text and parameters in it. The Parameters.Clear further down removes them before
            // this statement's values are added.
            DBCommon.GetCommand(ref mCmd1);

            // The existence check runs before the try, so an error inside it is logged there and
            // treated as "not found", which leads to an INSERT.
            bool b = IsSalaryColumnExist(obj.objGrade.GradeId, obj.col_code, null);
            try
            {
                // b is true only when a row with this col_code and GradeId was found. A failed
                // check also gives false, so the INSERT branch below covers both not found and a
                // failed lookup.
                if (!b)
                {
                    // col_code and GradeId come last in both the INSERT column list and the UPDATE
                    // WHERE clause. That lets one parameter list serve both statements.
                    sb = new StringBuilder();
                    // The column list has 44 names and the VALUES list has 44 marks. Each line of
                    // marks below matches the column line in the same position, in the groups 5,
                    // 7, 6, 6, 4, 5, 6 and 5.
                    sb.Append(" INSERT INTO col_mast ");
                    sb.Append(" (col_name, col_amt, f_slab, slip, loan_part,");
                    sb.Append(" taxable, tax_percent, round_to, p_day, w_day, perk, ex_limit,");
                    sb.Append(" sal_reg, AccountCode, LoanInt, ActualBasis, frmla, ItIntRate,");
                    sb.Append(" HugLoan, TlyColName, OppAccountCode, Alias, FBTFlag, LIBFlag,");
                    sb.Append(" Remark, PrintOrder, AllowDecimal, IsExclCTC, ");
                    sb.Append(" IsMatrix, Matrix_Combination, IsAtpaytime, SaveEmppayHis, ColNarr,");
                    sb.Append(" f_slab_Arrears, MonthlyMax, MonthlyMin, MonthlySelAmt, IsFlexi, gr_code,");
                    sb.Append(" DontOverride, ForMacro,dedPriOrder, col_code, GradeId) ");
                    // Adding a column means adding one name here, one mark on the matching VALUES
                    // line, one SET entry in the UPDATE, and one Parameters.Add call at the same
                    // position in the list further down.
                    sb.Append(" VALUES (");
                    sb.Append(" ?, ?, ?, ?, ?,");
                    sb.Append(" ?, ?, ?, ?, ?, ?, ?,");
                    sb.Append(" ?, ?, ?, ?, ?, ?,");
                    sb.Append(" ?, ?, ?, ?, ?, ?,");
                    sb.Append(" ?, ?, ?, ?,");
                    sb.Append(" ?, ?, ?, ?, ?,");
                    sb.Append(" ?, ?, ?, ?, ?, ?, ");
                    sb.Append(" ?, ?, ?, ?,?) ");
                }
                else
                {
                    sb = new StringBuilder();
                    // The SET list takes the first 42 parameters in the same order as the INSERT.
                    // The last two fill the WHERE clause, so an update never changes a head's code
                    // or grade.
                    sb.Append(" UPDATE col_mast SET ");
                    sb.Append(" col_name=?, col_amt=?, f_slab=?, slip=?, loan_part=?,");
                    sb.Append(" taxable=?, tax_percent=?, round_to=?, p_day=?, w_day=?, perk=?, ex_limit=?,");
                    sb.Append(" sal_reg=?, AccountCode=?, LoanInt=?, ActualBasis=?, frmla=?, ItIntRate=?,");
                    sb.Append(" HugLoan=?, TlyColName=?, OppAccountCode=?, Alias=?, FBTFlag=?, LIBFlag=?,");
                    sb.Append(" Remark=?, PrintOrder=?, AllowDecimal=?, IsExclCTC=?,");
                    sb.Append(" IsMatrix=?, Matrix_Combination=?, IsAtpaytime=?, SaveEmppayHis=?, ColNarr=?,");
                    sb.Append(" f_slab_Arrears=?, MonthlyMax=?, MonthlyMin=?, MonthlySelAmt=?, IsFlexi=? , gr_code = ?,");
                    sb.Append(" DontOverride = ?, ForMacro = ?,dedPriOrder = ? ");
                    sb.Append(" WHERE col_code=? AND GradeId=? ");
                }

                // The text is kept on the command only so that it can be passed to ExecNonQuery
                // together with the parameters.
                mCmd1.CommandText = sb.ToString();

                // OleDb placeholders are positional: parameters must be added in exactly the order
                // of the ? marks. The names are only labels.
                mCmd1.Parameters.Clear();
                // Null strings are stored as empty text, so the columns never get NULL from this
                // method.
                mCmd1.Parameters.Add("@col_name", OleDbType.VarChar).Value = Convert.ToString(obj.col_name == null ? "" : obj.col_name);
                // Conversion.Val reads the leading number and gives 0 for text that does not start
                // with one.
                mCmd1.Parameters.Add("@col_amt", OleDbType.Double).Value = Convert.ToDouble(Conversion.Val(obj.col_amt));
                // f_slab is stored as the text from the enum's string attribute, not as its
                // number. GetItem and both lists read it back with GetEnumFromAttribute, so the
                // two mappings must stay in step.
                mCmd1.Parameters.Add("@f_slab", OleDbType.VarChar).Value = Convert.ToString(DraroTro.BO.StrEnum.StringValueAttribute.GetStringValue(obj.f_slab));
                // Enum fields such as slip are stored as their numeric value in a TinyInt.
                // Convert.ToByte throws OverflowException for a value below 0 or above 255, and
                // the catch then returns -1.
                mCmd1.Parameters.Add("@slip", OleDbType.TinyInt).Value = Convert.ToByte(obj.slip);
                // PF_ADVANCE is not stored in loan_part. It is saved as loan_part 0 together with
                // LoanInt 1, and the filtered GetList maps that pair back when LoanInt is 1 and
                // loan_part is None.
                mCmd1.Parameters.Add("@loan_part", OleDbType.TinyInt).Value = (obj.loan_part == DraroTro.BO.Salary.SalaryColumn.AttachAs.PF_ADVANCE  ? Convert.ToByte(0) : Convert.ToByte(obj.loan_part));
                mCmd1.Parameters.Add("@taxable", OleDbType.TinyInt).Value = Convert.ToByte(obj.taxable);
                mCmd1.Parameters.Add("@tax_percent", OleDbType.Double).Value = Convert.ToDouble(obj.tax_percent);
                // round_to, p_day and w_day are read back by casting the stored byte to the same
                // enum types, so the numbers written here decide the enum values on load.
                mCmd1.Parameters.Add("@round_to", OleDbType.TinyInt).Value = Convert.ToByte(obj.round_to);
                mCmd1.Parameters.Add("@p_day", OleDbType.TinyInt).Value = Convert.ToByte(obj.p_day);
                mCmd1.Parameters.Add("@w_day", OleDbType.TinyInt).Value = Convert.ToByte(obj.w_day);
                // perk is bound exactly as the object holds it, with no Convert call, unlike the
                // fields around it.
                mCmd1.Parameters.Add("@perk", OleDbType.TinyInt).Value = obj.perk;
                mCmd1.Parameters.Add("@ex_limit", OleDbType.Double).Value = Convert.ToDouble(Conversion.Val(obj.ex_limit));
                // sal_reg and the other text fields below follow the col_name rule, so a null
                // property is stored as an empty string.
                mCmd1.Parameters.Add("@sal_reg", OleDbType.VarChar).Value = Convert.ToString(obj.sal_reg == null ? "" : obj.sal_reg);
                mCmd1.Parameters.Add("@AccountCode", OleDbType.VarChar).Value = Convert.ToString(obj.AccountCode == null ? "" : obj.AccountCode);
                // LoanInt is set to 1 for PF_ADVANCE whatever obj.LoanInt holds. This is the
                // second half of the pair written for loan_part above.
                mCmd1.Parameters.Add("@LoanInt", OleDbType.TinyInt).Value = (obj.loan_part == DraroTro.BO.Salary.SalaryColumn.AttachAs.PF_ADVANCE ? Convert.ToByte(1) : Convert.ToByte(obj.LoanInt));
                mCmd1.Parameters.Add("@ActualBasis", OleDbType.VarChar).Value = Convert.ToString(obj.ActualBasis == null ? "" : obj.ActualBasis);
                mCmd1.Parameters.Add("@frmla", OleDbType.VarChar).Value = Convert.ToString(obj.frmla == null ? "" : obj.frmla);
                mCmd1.Parameters.Add("@ItIntRate", OleDbType.Double).Value = Convert.ToDouble(Conversion.Val(obj.ItIntRate));
                mCmd1.Parameters.Add("@HugLoan", OleDbType.VarChar).Value = Convert.ToString(obj.HugLoan == null ? "" : obj.HugLoan);
                mCmd1.Parameters.Add("@TlyColName", OleDbType.VarChar).Value = Convert.ToString(obj.TlyColName == null ? "" : obj.TlyColName);
                mCmd1.Parameters.Add("@OppAccountCode", OleDbType.VarChar).Value = Convert.ToString(obj.OppAccountCode == null ? "" : obj.OppAccountCode);
                mCmd1.Parameters.Add("@Alias", OleDbType.VarChar).Value = Convert.ToString(obj.Alias == null ? "" : obj.Alias);
                // FBTFlag and LIBFlag are enums stored as numbers and read back by a cast, like
                // slip.
                mCmd1.Parameters.Add("@FBTFlag", OleDbType.TinyInt).Value = Convert.ToByte(obj.FBTFlag);
                mCmd1.Parameters.Add("@LIBFlag", OleDbType.TinyInt).Value = Convert.ToByte(obj.LIBFlag);
                mCmd1.Parameters.Add("@Remark", OleDbType.VarChar).Value = Convert.ToString(obj.Remark == null ? "" : obj.Remark);
                // PrintOrder is bound as a 32-bit Integer, unlike the TinyInt flags around it.
                mCmd1.Parameters.Add("@PrintOrder", OleDbType.Integer).Value = Convert.ToInt32(obj.PrintOrder);
                mCmd1.Parameters.Add("@AllowDecimal", OleDbType.TinyInt).Value = Convert.ToByte(obj.AllowDecimal);
                mCmd1.Parameters.Add("@IsExclCTC", OleDbType.TinyInt).Value = Convert.ToByte(obj.IsExclCTC);
                mCmd1.Parameters.Add("@IsMatrix", OleDbType.TinyInt).Value = Convert.ToByte(obj.IsMatrix);
                mCmd1.Parameters.Add("@Matrix_Combination", OleDbType.VarChar).Value = Convert.ToString(obj.Matrix_Combination == null ? "" : obj.Matrix_Combination);
                mCmd1.Parameters.Add("@IsAtpaytime", OleDbType.TinyInt).Value = Convert.ToByte(obj.IsAtpaytime);
                mCmd1.Parameters.Add("@SaveEmppayHis", OleDbType.TinyInt).Value = Convert.ToByte(obj.SaveEmppayHis);
                mCmd1.Parameters.Add("@ColNarr", OleDbType.VarChar).Value = Convert.ToString(obj.ColNarr == null ? "" : obj.ColNarr);

                // Uses the same string attribute mapping as f_slab, and is read back the same way.
                mCmd1.Parameters.Add("@f_slab_Arrears", OleDbType.VarChar).Value = Convert.ToString(DraroTro.BO.StrEnum.StringValueAttribute.GetStringValue(obj.f_slab_Arrears));
                mCmd1.Parameters.Add("@MonthlyMax", OleDbType.Double).Value = Convert.ToDouble(Conversion.Val(obj.MonthlyMax));
                mCmd1.Parameters.Add("@MonthlyMin", OleDbType.Double).Value = Convert.ToDouble(Conversion.Val(obj.MonthlyMin));
                mCmd1.Parameters.Add("@MonthlySelAmt", OleDbType.VarChar).Value = Convert.ToString(obj.MonthlySelAmt == null ? "" : obj.MonthlySelAmt);
                mCmd1.Parameters.Add("@IsFlexi", OleDbType.TinyInt).Value = Convert.ToByte(obj.IsFlexi);
                // gr_code takes the grade name from objGrade. The grade-joined reads take the name
                // from empgrade instead, while GetInvalidSalaryHead reports this stored copy.
                mCmd1.Parameters.Add("@gr_code", OleDbType.VarChar).Value = Convert.ToString(obj.objGrade.grade == null ? "" : obj.objGrade.grade);
                mCmd1.Parameters.Add("@DontOverride", OleDbType.TinyInt).Value = Convert.ToByte(obj.DontOverride);
                mCmd1.Parameters.Add("@ForMacro", OleDbType.TinyInt).Value = Convert.ToByte(obj.ForMacro);
                // A missing or non-positive priority becomes 1000, the same value SetDedPriority
                // gives unranked heads, so they sort after the ranked ones. This also changes the
                // caller's object.
                if (obj.dedPriOrder <= 0)
                {
                    // For example, a dedPriOrder of 0 or -5 is saved as 1000, while 3 is saved as
                    // 3.
                    obj.dedPriOrder = 1000;
                }
                mCmd1.Parameters.Add("@dedPriOrder", OleDbType.Integer).Value = Convert.ToInt32(obj.dedPriOrder);

                mCmd1.Parameters.Add("@col_code", OleDbType.VarChar).Value = Convert.ToString(obj.col_code);
                // This is the same objGrade.GradeId that the existence check used, so the branch
                // chosen and the row written refer to the same key.
                mCmd1.Parameters.Add("@GradeId", OleDbType.Integer).Value = Convert.ToInt32(obj.objGrade.GradeId);

                // ExecNonQuery gives the row count: 1 for an inserted or updated row, or 0 when
                // the UPDATE matches no row.
                return objDB.ExecNonQuery(mCmd1.CommandText, mCmd1.Parameters);
            }
            catch (Exception excp)
            {
                // Type.GetType gives null when MYNAMESPACE does not name a loadable type, and the
                // logger receives whatever it returns.
                Type objtype = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Can not save column master.", excp, objtype, ExceptionHandler.ExceptionType.DependencyException);
                // -1 can never be a row count, so callers can tell a failure apart from 0 affected
                // rows.
                return -1;
            }
        }

        /// <summary>
        /// Updates only the columns named in the dictionary keys, for every row matching col_code
        /// and/or gradeId. Returns the row count, or -1 when both filters are empty or an error
        /// occurs.
        /// </summary>
        public int  Save(Dictionary<string, object> colDictionary,string col_code,int gradeId)
        {
            // Example: {"col_name": "Basic", "PrintOrder": 2} with col_code "a1" and gradeId 3
            // builds UPDATE col_mast SET [col_name] = ? , [PrintOrder] = ? WHERE 1=1 AND col_code
            // = ? AND gradeId = ?. The four parameters follow in that order.
            sb = new StringBuilder();
            DBCommon.GetCommand(ref mCmd1);
            int result = 0;
            try
            {
                sb.Append(" UPDATE col_mast SET ");
                // Removes anything an earlier call left on the shared command before the SET
                // values are added.
                mCmd1.Parameters.Clear();

                // The SET list and the parameters come from the same enumeration, so their
                // positional order matches.
                foreach(KeyValuePair<string,object > p in colDictionary)
                {
                    // Keys become column names in brackets, with "]" doubled so a key cannot close
                    // the bracket early.
                    sb.Append("[" + p.Key.Replace("]", "]]") + "]");
                    sb.Append(" = ? ");
                    // result counts the keys written so far. This adds a comma after every entry
                    // but the last, and later it is replaced by the row count.
                    if(result < colDictionary.Count - 1)
                    {
                        sb.Append(", ");
                    }
                    // A null value throws here, and the method returns -1.
                    if(p.Value.GetType() == typeof(String ))
                    {
                        // Only string, double, int and byte values get a parameter. A value of any
                        // other type, such as bool, long or decimal, still adds its ? to the SQL
                        // but no parameter, so the marks and parameters fall out of step.
                        mCmd1.Parameters.Add("@" + p.Key, OleDbType.VarChar).Value = p.Value;
                    }
                    else if (p.Value.GetType() == typeof(Double ))
                    {
                        mCmd1.Parameters.Add("@" + p.Key, OleDbType.Double ).Value = p.Value;
                    }
                    else if (p.Value.GetType() == typeof(int ))
                    {
                        mCmd1.Parameters.Add("@" + p.Key, OleDbType.Integer).Value = p.Value;
                    }
                    else if (p.Value.GetType() == typeof(byte ))
                    {
                        // A byte value is sent as a Boolean parameter.
                        mCmd1.Parameters.Add("@" + p.Key, OleDbType.Boolean).Value = p.Value;
                    }
                    result++;
                }                
                
                // WHERE 1=1 lets each filter below begin with AND, whether or not the other filter
                // is present.
                sb.Append(" WHERE 1=1 ");
                // With no filter the UPDATE would change every row, so it is refused. The SQL
                // built above is discarded.
                if(string.IsNullOrEmpty(col_code) && gradeId <= 0)
                {
                    return -1;
                }
                // Either filter alone is allowed. col_code alone updates that head in every grade,
                // and gradeId alone updates every head of that grade.
                if(!string.IsNullOrEmpty(col_code))
                {
                    sb.Append(" AND col_code  = ? ");
                    mCmd1.Parameters.Add("@col_code", OleDbType.VarChar).Value = col_code;
                }
                // A gradeId of 0 or below means there is no grade condition.
                if(gradeId > 0)
                {
                    sb.Append(" AND gradeId = ?");
                    mCmd1.Parameters.Add("@gradeId", OleDbType.Integer).Value = gradeId;
                }
                mCmd1.CommandText = sb.ToString();
                // Any row count, including 0, is returned unchanged.
                result = objDB.ExecNonQuery(mCmd1.CommandText, mCmd1.Parameters);                
            }
           
            catch (Exception excp)
            {
                Type objtype = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot Save record in col_mast.", excp, objtype, ExceptionHandler.ExceptionType.DependencyException);
                 result = -1;
            }
             // Returns the row count or -1 from the catch. The -1 for missing filters returns
             // earlier, from inside the try.
             return result;
        }
        /// <summary>
        /// Deletes a head only if nothing refers to it. It returns -2 when it is in use, -1 on
        /// error, and otherwise the delete's row count. After deleting, it zeroes the head's column
        /// in emppay for that grade.
        /// </summary>
        public int Delete(DraroTro.BO.Salary.SalaryColumn obj)
        {
            DBCommon.GetCommand(ref mCmd1);
            sb = new StringBuilder();
            // Stays 0 until the DELETE runs. The -2 results come from the usage checks before that
            // point.
            int result = 0;

            try
            {                
                // Alias for every aggregate below. It is appended right after count(1) or
                // sum(...), so each reader can fetch its single value by this name.
                string RecordCount = "RecordCount";
                mCmd1.Parameters.Clear();
                // These three parameters serve both of the next two queries, each with three ?
                // marks in the order code, code, grade.
                mCmd1.Parameters.Add("@col_code", OleDbType.VarChar).Value = Convert.ToString(obj.col_code);
                mCmd1.Parameters.Add("@calc_on", OleDbType.VarChar).Value = Convert.ToString(obj.col_code);
                mCmd1.Parameters.Add("@GradeId", OleDbType.Integer).Value = Convert.ToInt32(obj.objGrade.GradeId);
                sb.Clear();

                sb.Append(" select count(1) ");
                sb.Append(RecordCount);
                // A head counts as used when a slab is defined for it or calculated on it.
                sb.Append(" from slab_mast where (for_col = ? OR calc_on = ?) and gradeId = ? ");
                mCmd1.CommandText = sb.ToString();

                // slab master
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                // A null reader, or one with no rows, counts as unused, and the checks go on to
                // the next table.
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        // count(1) always gives one row, so a single Read reaches the value. On
                        // return -2 the reader is still open, and the finally block closes it.
                        dr.Read();
                        // check Usage of Columns in slab master
                        if (Convert.ToInt32(Conversion.Val(Convert.ToString(dr[RecordCount]))) > 0)
                            return -2;
                        else
                            dr.Close();
                    }
                }


                // Each query is built into the same sb, so it is cleared before every new
                // statement.
                sb.Clear();
                sb.Append(" select count(1) ");
                sb.Append(RecordCount);
                // The same three parameters are reused unchanged for the two code columns and the
                // grade.
                sb.Append(" from stdreim where (col_code = ? OR Increment_col_code = ? ) and gradeId = ? ");
                mCmd1.CommandText = sb.ToString();

                // standard reimbusement
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        dr.Read();
                        // check Usage of Columns in standard reimbusement
                        if (Convert.ToInt32(Conversion.Val(Convert.ToString(dr[RecordCount]))) > 0)
                            return -2;
                        else
                            dr.Close();
                    }
                }

                // perk master
                mCmd1.Parameters.Clear();
                // The perk query has only two placeholders, so the list is rebuilt with code then
                // grade.
                mCmd1.Parameters.Add("@calc_on", OleDbType.VarChar).Value = Convert.ToString(obj.col_code);
                mCmd1.Parameters.Add("@GradeId", OleDbType.Integer).Value = Convert.ToInt32(obj.objGrade.GradeId);
                sb.Clear();
                sb.Append(" select count(1) ");
                sb.Append(RecordCount);
                // The first ? is perk_code, filled by the parameter labelled @calc_on. Only the
                // order of the Add calls decides which value fills which mark.
                sb.Append(" from perk_mast where perk_code = ? and gradeId = ? ");

                mCmd1.CommandText = sb.ToString();

                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        dr.Read();
                        // check Usage of Columns in perk master
                        if (Convert.ToInt32(Conversion.Val(Convert.ToString(dr[RecordCount]))) > 0)
                            return -2;
                        else
                            dr.Close();
                    }
                }
                
                // employee loan master
                sb.Clear();
                sb.Append(" select count(1) ");
                sb.Append(RecordCount);
                // Both the loan code and the interest code refer to a head, so either one blocks
                // the delete.
                sb.Append(" from emploan where (loan_code = ? or IntCode = ? ) and gradeId = ? ");

                // Text and parameters are both set before ExecReader, so the order of these two
                // steps does not matter.
                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@loan_code", OleDbType.VarChar).Value = Convert.ToString(obj.col_code);
                mCmd1.Parameters.Add("@IntCode", OleDbType.VarChar).Value = Convert.ToString(obj.col_code);
                mCmd1.Parameters.Add("@GradeId", OleDbType.Integer).Value = Convert.ToInt32(obj.objGrade.GradeId);

                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        dr.Read();
                        // check Usage of Columns in employee loan master
                        if (Convert.ToInt32(Conversion.Val(Convert.ToString(dr[RecordCount]))) > 0)
                            return -2;
                        else
                            dr.Close();
                    }
                }

                // Check Column is Use In Amount
                sb.Clear();
                // Unlike the count queries above, this check looks at amounts, not references. A
                // head whose column in atten holds only zeros for the grade does not block the
                // delete, and a negative total does not block it either, since only a value above
                // 0 returns -2.
                sb.Append(" select sum(");
                // Each head has its own column in atten, named by its code. A positive sum for the
                // grade means amounts were recorded against it. A NULL sum reads as 0 through
                // Conversion.Val.
                sb.Append("[" + (obj.col_code ?? "").Replace("]", "]]") + "]");
                sb.Append(")");
                sb.Append(RecordCount);
                // gradeid = ? limits the total to rows of the same grade, so amounts recorded
                // under another grade are not counted.
                sb.Append(" from atten where gradeid = ?");
                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@GradeId", OleDbType.Integer).Value = Convert.ToInt32(obj.objGrade.GradeId);
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null )
                {
                    if (dr.HasRows)
                    {
                        dr.Read();

                        // Val reads the sum's text and Convert.ToInt32 rounds it to the nearest
                        // even integer on a tie. So a total of 0.4 or 0.5 becomes 0 and does not
                        // block, while 0.6 becomes 1 and returns -2.
                        if (Convert.ToInt32(Conversion.Val(Convert.ToString(dr[RecordCount]))) > 0)
                            return -2;
                        else
                            dr.Close();
                    }
                }

                // Reached only when no check returned -2. The delete is limited to the single head
                // in the single grade.
                sb.Clear();
                sb.Append(" DELETE ");
                sb.Append(" FROM Col_mast WHERE 1=1 ");
                sb.Append(" AND col_code = ? ");
                sb.Append(" AND GradeId = ? ");

                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@col_code", OleDbType.VarChar).Value = Convert.ToString(obj.col_code);
                mCmd1.Parameters.Add("@GradeId", OleDbType.Integer).Value = Convert.ToInt32(obj.objGrade.GradeId);

                // A result of 0, meaning no such head, still counts as success below, so emppay is
                // reset even when nothing was deleted.
                result = objDB.ExecNonQuery(mCmd1.CommandText, mCmd1.Parameters);

                // emppay is cleared only after the col_mast delete has succeeded. The result of
                // this update does not change the return value.
                if (result >= 0)
                {
                    sb.Clear();
                    sb.Append(" Update emppay set ");
                    sb.Append("[" + (obj.col_code ?? "").Replace("]", "]]") + "]");
                    // Resets the head's column to 0 for every employee row in the grade.
                    sb.Append(" = 0 where gradeid = ?");
                    mCmd1.CommandText = sb.ToString();
                    mCmd1.Parameters.Clear();
                    mCmd1.Parameters.Add("@GradeId", OleDbType.Integer).Value = Convert.ToInt32(obj.objGrade.GradeId);
                    // The row count of this update is discarded. If it throws, the catch returns
                    // -1 even though the col_mast row has already been deleted.
                    objDB.ExecNonQuery(mCmd1.CommandText, mCmd1.Parameters);
                }
                return result;
            }
            catch (Exception excp)
            {
                Type objtype = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Can not delete column master.", excp, objtype, ExceptionHandler.ExceptionType.DependencyException);
                return -1;
            }
            finally
            {
                // Check for Data Reader has Close or not
                if (dr != null)
                {
                    // Covers the early -2 returns, which leave the last reader open.
                    if (!dr.IsClosed)
                    {
                        dr.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Removes every head of the grade with no usage checks, and touches neither atten nor
        /// emppay.
        /// </summary>
        public int Delete(int gradeId)
        {
            DBCommon.GetCommand(ref mCmd1);
            sb = new StringBuilder();

            try
            {                
                // Any gradeId is accepted, including 0 or a negative value. The statement then
                // removes only rows whose GradeId equals it.
                sb.Append(" DELETE ");
                sb.Append(" FROM Col_mast WHERE 1=1 ");
                sb.Append(" AND GradeId = ? ");

                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@GradeId", OleDbType.Integer).Value = Convert.ToInt32(gradeId);

                // A grade with no heads deletes nothing and returns 0. Other tables that refer to
                // the removed heads are left as they are.
                return objDB.ExecNonQuery(mCmd1.CommandText, mCmd1.Parameters);
            }
            catch (Exception excp)
            {
                Type objtype = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Can not delete column master.", excp, objtype, ExceptionHandler.ExceptionType.DependencyException);
                return -1;
            }
        }

        /// <summary>
        /// Without colName, this checks whether colCode exists for the grade. With colName, it
        /// checks whether another code in the grade already uses that name. With no colCode, it
        /// checks whether the grade has any head at all. Returns false on error.
        /// </summary>
        public bool IsSalaryColumnExist(int? GradeId, string colCode, string colName)
        {
            DBCommon.GetCommand(ref mCmd1);
            sb = new StringBuilder();
            // Stays false unless a reader with at least one row comes back.
            bool result = false;
            try
            {
                sb = new StringBuilder();
                sb.Append(" Select col_code FROM Col_mast");
                sb.Append(" WHERE 1=1 AND GradeId = ? ");

                mCmd1.Parameters.Clear();
                // A null GradeId binds as a null value, so GradeId = ? matches no row.
                mCmd1.Parameters.Add("@GradeId", OleDbType.Integer).Value = GradeId;

                if (!string.IsNullOrEmpty(colCode))
                {
                    if (!string.IsNullOrEmpty(colName))
                    {
                        // Example: colCode a1 and colName Basic find a row only if another code in
                        // the grade, say a2, is already named Basic. a1's own row is excluded, so
                        // saving a head under its current name is not reported as a clash.
                        sb.Append(" AND col_code <> ?");
                        mCmd1.Parameters.Add("@col_code", OleDbType.VarChar).Value = colCode;
                        sb.Append(" AND col_name = ?");
                        mCmd1.Parameters.Add("@col_name", OleDbType.VarChar).Value = colName;
                    }
                    else
                    {
                        sb.Append(" AND col_code = ?");
                        mCmd1.Parameters.Add("@col_code", OleDbType.VarChar).Value = colCode;
                    }
                }
                mCmd1.CommandText = sb.ToString();

                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        // Only the presence of a row is tested. The col_code values are never
                        // read.
                        result = true;
                    }
                    dr.Close();
                }
            }
            catch (Exception excp)
            {
                Type objtype = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Can not fatch salary column list.", excp, objtype, ExceptionHandler.ExceptionType.DependencyException);
                // Callers cannot tell a failed query from "no match", because both give false.
                return false;
            }
            finally
            {
                // Check for Data Reader has Close or not
                if (dr != null)
                {
                    if (!dr.IsClosed)
                    {
                        dr.Close();
                    }
                }
            }

            return result;
        }
        /// <summary>
        /// Returns null when no row matches. The join to empgrade means a head whose grade is
        /// missing there is not found either.
        /// </summary>
        public DraroTro.BO.Salary.SalaryColumn GetItem(int GradeId, string colCode)
        {
            DBCommon.GetCommand(ref mCmd1);
            sb = new StringBuilder();
            // Stays null unless a row is read, which is how "not found" reaches the caller.
            DraroTro.BO.Salary.SalaryColumn obj = null;
            try
            {
                sb = new StringBuilder();
                // The Col_mast prefix on GradeId, f_slab, frmla and Remark takes those values from
                // col_mast rather than the joined table. grade is the only field read from
                // empgrade.
                sb.Append(" Select ");
                sb.Append(" col_code, col_name, col_amt, Col_mast.GradeId, Col_mast.f_slab, slip, loan_part,");
                sb.Append(" taxable, tax_percent, round_to, p_day, w_day, perk, ex_limit,");
                sb.Append(" sal_reg, AccountCode, LoanInt, ActualBasis, Col_mast.frmla, ItIntRate,");
                sb.Append(" HugLoan, TlyColName, OppAccountCode, Alias, FBTFlag, LIBFlag,");
                sb.Append(" Col_mast.Remark, PrintOrder, AllowDecimal, IsExclCTC, empgrade.grade, ");
                sb.Append(" IsMatrix, Matrix_Combination, IsAtpaytime, SaveEmppayHis, ColNarr,");
                sb.Append(" f_slab_Arrears, MonthlyMax, MonthlyMin, MonthlySelAmt, IsFlexi,");
                sb.Append(" DontOverride, ForMacro,dedPriOrder ");
                sb.Append(" FROM Col_mast inner join");
                sb.Append(" empgrade on Col_mast.GradeId = empgrade.GradeId ");
                sb.Append(" WHERE 1=1 ");
                sb.Append(" AND Col_mast.GradeId = ? ");
                sb.Append(" AND col_code = ? ");

                mCmd1.CommandText = sb.ToString();

                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@GradeId", OleDbType.Integer).Value = GradeId;
                mCmd1.Parameters.Add("@col_code", OleDbType.VarChar).Value = colCode;

                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    // The key matches at most one row. If several came back, the last one would
                    // win.
                    while (dr.Read())
                    {
                        obj = new DraroTro.BO.Salary.SalaryColumn();
                        obj.col_code = Convert.ToString(dr["col_code"]);
                        obj.col_name = Convert.ToString(dr["col_name"]);
                        obj.col_amt = Conversion.Val(Convert.ToString(dr["col_amt"]));
                        // GradeId is set here and again near the end of the row. The second
                        // assignment, through Val, is the value that remains.
                        obj.objGrade.GradeId = Convert.ToInt32(dr["GradeId"]);
                        // Turns the stored attribute text back into the enum, the reverse of the
                        // mapping in Save.
                        obj.f_slab = DraroTro.BO.StrEnum.StringValueAttribute.GetEnumFromAttribute<DraroTro.BO.Salary.SalaryColumn.SalaryColumnType>(dr["f_slab"].ToString());
                        // These casts take the stored number as it is. A number with no matching
                        // enum member still gives an enum value holding that number.
                        obj.slip = (DraroTro.BO.Salary.SalaryColumn.PrintInPayslip)Convert.ToInt32(dr["slip"]);
                        // GetItem does not turn loan_part 0 with LoanInt 1 back into PF_ADVANCE,
                        // so a head saved as PF_ADVANCE is returned here with the loan_part value
                        // stored in the row.
                        obj.loan_part = (DraroTro.BO.Salary.SalaryColumn.AttachAs)Convert.ToInt32(dr["loan_part"]);
                        obj.taxable = (DraroTro.BO.Salary.SalaryColumn.Taxable)Convert.ToInt32(dr["taxable"]);
                        obj.tax_percent = Conversion.Val(Convert.ToString(dr["tax_percent"]));
                        obj.round_to = (DraroTro.BO.Salary.SalaryColumn.RoundOff)Convert.ToInt32(dr["round_to"]);
                        obj.p_day = (DraroTro.BO.Salary.SalaryColumn.CalcOnPresentDay)Convert.ToInt32(dr["p_day"]);
                        obj.w_day = (DraroTro.BO.Salary.SalaryColumn.ConsiderWeeklyOff)Convert.ToInt32(dr["w_day"]);
                        obj.perk = Convert.ToByte(Conversion.Val(Convert.ToString(dr["perk"])));
                        obj.ex_limit = Conversion.Val(Convert.ToString(dr["ex_limit"]));
                        obj.sal_reg = Convert.ToString(dr["sal_reg"]);
                        obj.AccountCode = Convert.ToString(dr["AccountCode"]);
                        obj.LoanInt = Convert.ToByte(Conversion.Val(Convert.ToString(dr["LoanInt"])));
                        obj.ActualBasis = Convert.ToString(dr["ActualBasis"]);
                        obj.frmla = Convert.ToString(dr["frmla"]);
                        obj.ItIntRate = Conversion.Val(Convert.ToString(dr["ItIntRate"]));
                        obj.HugLoan = Convert.ToString(dr["HugLoan"]);
                        obj.TlyColName = Convert.ToString(dr["TlyColName"]);
                        obj.OppAccountCode = Convert.ToString(dr["OppAccountCode"]);
                        obj.Alias = Convert.ToString(dr["Alias"]);
                        obj.FBTFlag = (DraroTro.BO.Salary.SalaryColumn.FBTFlagType)Convert.ToInt32(dr["FBTFlag"]);
                        obj.LIBFlag = (DraroTro.BO.Salary.SalaryColumn.LiabilityFlagType)Convert.ToInt32(dr["LIBFlag"]);
                        obj.Remark = Convert.ToString(dr["Remark"]);
                        obj.PrintOrder = Convert.ToInt32(dr["PrintOrder"]);
                        obj.AllowDecimal = Convert.ToByte(Conversion.Val(Convert.ToString(dr["AllowDecimal"])));
                        obj.IsExclCTC = Convert.ToByte(Conversion.Val(Convert.ToString(dr["IsExclCTC"])));
                        // IsMatrix is converted from its raw text without Val, so an empty or
                        // non-numeric value throws, and the catch then runs.
                        obj.IsMatrix = Convert.ToByte(Convert.ToString(dr["IsMatrix"]));
                        obj.Matrix_Combination = Convert.ToString(dr["Matrix_Combination"]);
                        obj.IsAtpaytime = Convert.ToByte(Conversion.Val(Convert.ToString(dr["IsAtpaytime"])));
                        obj.SaveEmppayHis = Convert.ToByte(Conversion.Val(Convert.ToString(dr["SaveEmppayHis"])));
                        obj.ColNarr = Convert.ToString(dr["ColNarr"]);

                        obj.f_slab_Arrears = DraroTro.BO.StrEnum.StringValueAttribute.GetEnumFromAttribute<DraroTro.BO.Salary.SalaryColumn.SalaryColumnType>(dr["f_slab_Arrears"].ToString());
                        obj.MonthlyMax = Conversion.Val(Convert.ToString(dr["MonthlyMax"]));
                        obj.MonthlyMin = Conversion.Val(Convert.ToString(dr["MonthlyMin"]));
                        obj.MonthlySelAmt = Convert.ToString(dr["MonthlySelAmt"]);
                        // IsFlexi may be NULL in the table, and NULL is read as 0.
                        obj.IsFlexi = (dr["IsFlexi"] == DBNull.Value) ? Convert.ToByte(0) : Convert.ToByte(Conversion.Val(Convert.ToString(dr["IsFlexi"])));

                        obj.DontOverride = Convert.ToByte(Conversion.Val(Convert.ToString(dr["DontOverride"])));
                        obj.ForMacro = Convert.ToByte(Conversion.Val(Convert.ToString(dr["ForMacro"])));

                        obj.dedPriOrder = Convert.ToInt32(Conversion.Val(Convert.ToString(dr["dedPriOrder"])));

                        obj.objGrade.GradeId = Convert.ToInt32(Conversion.Val(Convert.ToString(dr["GradeId"])));
                        // grade comes from the joined empgrade row, so it holds the name that
                        // belongs to GradeId.
                        obj.objGrade.grade = Convert.ToString(dr["grade"]);
                    }
                    dr.Close();
                }

                return obj;
            }
            catch (Exception excp)
            {
                Type objtype = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Can not fatch salary column.", excp, objtype, ExceptionHandler.ExceptionType.DependencyException);
                // Returns obj, not null. After a failure partway through a row, the caller
                // receives an object that has only the fields set before the failing line.
                return obj;
            }
            finally
            {
                // Check for Data Reader has Close or not
                if (dr != null)
                {
                    if (!dr.IsClosed)  dr.Close();
                }
            }
        }            

        /// <summary>
        /// Lists all heads allowed by the user's grade filter, ordered by col_code as text. Returns
        /// an empty list when none match and null on error.
        /// </summary>
        public List<DraroTro.BO.Salary.SalaryColumn> GetList()
        {
            DBCommon.GetCommand(ref mCmd1);
            sb = new StringBuilder();
            List<DraroTro.BO.Salary.SalaryColumn> objList = new List<DraroTro.BO.Salary.SalaryColumn>();
            DraroTro.BO.Salary.SalaryColumn model = null;
            try
            {
                sb.Append(" Select ");
                // There is no join here, so the columns need no prefix and objGrade.grade stays
                // unset on every result.
                sb.Append(" col_code, col_name, col_amt, GradeId, f_slab, slip, loan_part,");
                sb.Append(" taxable, tax_percent, round_to, p_day, w_day, perk, ex_limit,");
                sb.Append(" sal_reg, AccountCode, LoanInt, ActualBasis, frmla, ItIntRate,");
                sb.Append(" HugLoan, TlyColName, OppAccountCode, Alias, FBTFlag, LIBFlag,");
                sb.Append(" Remark, PrintOrder, AllowDecimal, IsExclCTC, ");
                sb.Append(" IsMatrix, Matrix_Combination, IsAtpaytime, SaveEmppayHis, ColNarr,");
                sb.Append(" f_slab_Arrears, MonthlyMax, MonthlyMin, MonthlySelAmt, IsFlexi,");
                sb.Append(" DontOverride, ForMacro,dedPriOrder ");
                sb.Append(" FROM Col_mast WHERE 1=1 ");
                // The grade filter is built from the user identity and is appended as SQL text.
                sb.Append(SpinePayFilters.GetGradeFilter(objSpineUserIdentity, "Col_mast"));
                // Ordering col_code as text puts a10 before a2. The filtered GetList sorts by the
                // number after the letter instead.
                sb.Append(" Order by col_code ");
                mCmd1.CommandText = sb.ToString();

                // This query has no ? marks, so the parameter list stays empty.
                mCmd1.Parameters.Clear();

                

                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    while (dr.Read())
                    {
                        model = new DraroTro.BO.Salary.SalaryColumn();
                        model.col_code = Convert.ToString(dr["col_code"]);
                        model.col_name = Convert.ToString(dr["col_name"]);
                        // Most numeric fields pass through Convert.ToString and Val first. A NULL
                        // becomes an empty string and then 0, instead of throwing.
                        model.col_amt = Convert.ToDouble(Conversion.Val(Convert.ToString(dr["col_amt"])));
                        model.objGrade.GradeId = Convert.ToInt32(Conversion.Val(Convert.ToString(dr["GradeId"])));
                        model.f_slab = DraroTro.BO.StrEnum.StringValueAttribute.GetEnumFromAttribute<DraroTro.BO.Salary.SalaryColumn.SalaryColumnType>(dr["f_slab"].ToString());
                        model.slip = (DraroTro.BO.Salary.SalaryColumn.PrintInPayslip)Convert.ToInt32(Conversion.Val(Convert.ToString(dr["slip"])));
                        // loan_part is read as stored. This overload does not restore PF_ADVANCE.
                        model.loan_part = (DraroTro.BO.Salary.SalaryColumn.AttachAs)Convert.ToInt32 (Conversion.Val(Convert.ToString(dr["loan_part"])));
                        model.taxable = (DraroTro.BO.Salary.SalaryColumn.Taxable)Convert.ToInt32(Conversion.Val(Convert.ToString(dr["taxable"])));
                        model.tax_percent = Convert.ToDouble(Conversion.Val(Convert.ToString(dr["tax_percent"])));
                        model.round_to = (DraroTro.BO.Salary.SalaryColumn.RoundOff)Convert.ToInt32(Conversion.Val(Convert.ToString(dr["round_to"])));
                        model.p_day = (DraroTro.BO.Salary.SalaryColumn.CalcOnPresentDay)Convert.ToInt32(Conversion.Val(Convert.ToString(dr["p_day"])));
                        model.w_day = (DraroTro.BO.Salary.SalaryColumn.ConsiderWeeklyOff)Convert.ToInt32(Conversion.Val(Convert.ToString(dr["w_day"])));
                        model.perk = Convert.ToByte(Conversion.Val(Convert.ToString(dr["perk"])));
                        model.ex_limit = Convert.ToDouble(Conversion.Val(Convert.ToString(dr["ex_limit"])));
                        model.sal_reg = Convert.ToString(dr["sal_reg"]);
                        model.AccountCode = Convert.ToString(dr["AccountCode"]);
                        model.LoanInt = Convert.ToByte(Conversion.Val(Convert.ToString(dr["LoanInt"])));
                        model.ActualBasis = Convert.ToString(dr["ActualBasis"]);
                        model.frmla = Convert.ToString(dr["frmla"]);
                        model.ItIntRate = Convert.ToDouble(Conversion.Val(Convert.ToString(dr["ItIntRate"])));
                        model.HugLoan = Convert.ToString(dr["HugLoan"]);
                        model.TlyColName = Convert.ToString(dr["TlyColName"]);
                        model.OppAccountCode = Convert.ToString(dr["OppAccountCode"]);
                        model.Alias = Convert.ToString(dr["Alias"]);
                        model.FBTFlag = (DraroTro.BO.Salary.SalaryColumn.FBTFlagType)Convert.ToInt32(Conversion.Val(Convert.ToString(dr["FBTFlag"])));
                        model.LIBFlag = (DraroTro.BO.Salary.SalaryColumn.LiabilityFlagType)Convert.ToInt32(Conversion.Val(Convert.ToString(dr["LIBFlag"])));
                        model.Remark = Convert.ToString(dr["Remark"]);
                        model.PrintOrder = Convert.ToInt32(Conversion.Val(Convert.ToString(dr["PrintOrder"])));
                        model.AllowDecimal = Convert.ToByte(Conversion.Val(Convert.ToString(dr["AllowDecimal"])));
                        model.IsExclCTC = Convert.ToByte(Conversion.Val(Convert.ToString(dr["IsExclCTC"])));
                        // IsMatrix and IsAtpaytime go through Convert.ToByte on the raw text
                        // without Val, so a value that is not a plain byte number throws.
                        model.IsMatrix = Convert.ToByte(Convert.ToString(dr["IsMatrix"]));
                        model.Matrix_Combination = Convert.ToString(dr["Matrix_Combination"]);
                        model.IsAtpaytime = Convert.ToByte(Convert.ToString(dr["IsAtpaytime"]));
                        model.SaveEmppayHis = Convert.ToByte(Conversion.Val(Convert.ToString(dr["SaveEmppayHis"])));
                        model.ColNarr = Convert.ToString(dr["ColNarr"]);
                        model.f_slab_Arrears = DraroTro.BO.StrEnum.StringValueAttribute.GetEnumFromAttribute<DraroTro.BO.Salary.SalaryColumn.SalaryColumnType>(dr["f_slab_Arrears"].ToString());
                        model.MonthlyMax = Conversion.Val(Convert.ToString(dr["MonthlyMax"]));
                        model.MonthlyMin = Conversion.Val(Convert.ToString(dr["MonthlyMin"]));
                        model.MonthlySelAmt = Convert.ToString(dr["MonthlySelAmt"]);
                        model.IsFlexi = (dr["IsFlexi"] == DBNull.Value) ? Convert.ToByte(0) : Convert.ToByte(Conversion.Val(Convert.ToString(dr["IsFlexi"])));
                        model.DontOverride = Convert.ToByte(Conversion.Val(Convert.ToString(dr["DontOverride"])));
                        model.ForMacro = Convert.ToByte(Conversion.Val(Convert.ToString(dr["ForMacro"])));
                        model.dedPriOrder = Convert.ToInt32(Conversion.Val(Convert.ToString(dr["dedPriOrder"])));
                        objList.Add(model);
                    }
                    dr.Close();
                }

                return objList;
            }
            catch (Exception excp)
            {
                Type objtype = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Can not fatch salary column list.", excp, objtype, ExceptionHandler.ExceptionType.DependencyException);
                return null;
            }
            finally
            {
                // Check for Data Reader has Close or not
                if (dr != null)
                {
                    if(!dr.IsClosed) dr.Close();
                }
            }
        }

        /// <summary>
        /// The general filtered query. Each non-null argument adds an AND condition. It returns
        /// null when no row matches, unlike GetList(), which returns an empty list.
        /// </summary>
        public List<DraroTro.BO.Salary.SalaryColumn> GetList<T>(List<string> pColumns,string pColumn,List<int> pGradeIds,int pGradeId,List<T> pfilters,string coltype = "")
        {
            DBCommon.GetCommand(ref mCmd1);
            // Stays null until a reader with rows comes back.
            List<DraroTro.BO.Salary.SalaryColumn> objList = null;
            DraroTro.BO.Salary.SalaryColumn model = null;

            try
            {
                sb = new StringBuilder();
                sb.Append(" Select ");
                // Same column list and prefixes as GetItem, including the grade name from
                // empgrade.
                sb.Append(" col_code, col_name, col_amt, Col_mast.GradeId, Col_mast.f_slab, slip, loan_part,");
                sb.Append(" taxable, tax_percent, round_to, p_day, w_day, perk, ex_limit,");
                sb.Append(" sal_reg, AccountCode, LoanInt, ActualBasis, Col_mast.frmla, ItIntRate,");
                sb.Append(" HugLoan, TlyColName, OppAccountCode, Alias, FBTFlag, LIBFlag,");
                sb.Append(" Col_mast.Remark, PrintOrder, AllowDecimal, IsExclCTC, empgrade.grade,");
                sb.Append(" IsMatrix, Matrix_Combination, IsAtpaytime, SaveEmppayHis, ColNarr,");
                sb.Append(" f_slab_Arrears, MonthlyMax, MonthlyMin, MonthlySelAmt, IsFlexi, ");
                sb.Append(" DontOverride, ForMacro,dedPriOrder ");
                sb.Append(" FROM Col_mast inner join");
                sb.Append(" empgrade on Col_mast.GradeId = empgrade.GradeId");
                sb.Append(" WHERE 1=1 ");
                // The grade filter here is given empgrade as its table, where GetList() gives
                // Col_mast.
                sb.Append(SpinePayFilters.GetGradeFilter(objSpineUserIdentity,"empgrade"));

                // Parameters must be added in the same order as the ? marks. This holds because
                // each filter block below appends its SQL and its parameters together.
                mCmd1.Parameters.Clear();
                // filtering columns
                if (pColumns != null)
                {
                    // Example: ["a1", "d2"] writes col_code IN(?,?) with the parameters @col_code0
                    // = "a1" and @col_code1 = "d2".
                    sb.Append(" AND col_code IN(");
                    // One ? per code. An empty list gives "IN()".
                    for (int i = 0; i < pColumns.Count; i++)
                    {
                        sb.Append("?");
                        if (i != pColumns.Count - 1)
                        {
                            sb.Append(",");
                        }
                        // A null entry is bound as an empty string, so it can only match a stored
                        // empty code.
                        mCmd1.Parameters.Add("@col_code" + i.ToString(), OleDbType.VarChar).Value = pColumns[i] ?? "";
                    }
                    sb.Append(")");
                }
                // filtering columns
                if (!string.IsNullOrEmpty(pColumn))
                {
                    // pColumn and pColumns can both be given. The conditions are then joined with
                    // AND, so the code must also appear in the list.
                    sb.Append(" AND col_code = ? ");
                    mCmd1.Parameters.Add("@col_code", OleDbType.VarChar).Value = pColumn;
                }
                // filtering gradeids
                if (pGradeIds != null)
                {
                    // As with pColumns, an empty list writes IN() with nothing inside.
                    sb.Append(" AND Col_mast.GradeId IN(");
                    // Example: [3, 7] writes Col_mast.GradeId IN(3,7) and adds no parameter, so
                    // the later ? marks keep their positions.
                    for (int i = 0; i < pGradeIds.Count; i++)
                    {
                        // Grade ids are ints and are written into the SQL as literal text, not as
                        // parameters.
                        sb.Append(pGradeIds[i]);
                        if (i != pGradeIds.Count - 1)
                        {
                            sb.Append(",");
                        }
                    }
                    sb.Append(")");
                }
                if (pGradeId > 0)
                {
                    // A pGradeId of 0 or below adds no grade condition.
                    sb.Append(" AND Col_mast.GradeId = ? ");
                    mCmd1.Parameters.Add("@GradeId", OleDbType.Integer).Value = pGradeId;
                }
                // filtering coltype single char final char
                if (!String.IsNullOrEmpty(coltype))
                {
                    // Example: coltype "d" binds "d%", which matches every code beginning with d.
                    // A % or _ inside coltype still acts as a wildcard, because the whole value is
                    // the pattern.
                    sb.Append(" AND col_code like ? ");
                    mCmd1.Parameters.Add("@coltype", OleDbType.VarChar).Value = coltype + "%";
                }
                // filtering objective filters
                if (pfilters != null)
                {
                    // Filters are told apart by each element's runtime enum type. Several values
                    // of one type are joined with OR, for example two SalaryColumnType values give
                    // "AND ( Col_mast.f_slab = ? OR Col_mast.f_slab = ? )".
                    List<T> slCol = (from a in pfilters where a.GetType() == typeof(DraroTro.BO.Salary.SalaryColumn.SalaryColumnType) select a).ToList();
                    if (slCol != null && slCol.Count > 0)
                    {
                        sb.Append(" AND (");
                        // Numbers the values only to give each parameter its own label: @f_slab1,
                        // @f_slab2 and so on.
                        int slabcalCount = 1;
                        foreach (T f_slab in slCol)
                        {
                            // A single value gives AND ( Col_mast.f_slab = ? ).
                            if (slCol.Count == 1)
                            {
                                sb.Append(" Col_mast.f_slab = ? ");
                                // The cast goes through object because T has no constraint. It
                                // unboxes the enum value held in the list.
                                mCmd1.Parameters.Add("@f_slab" + slabcalCount.ToString(), OleDbType.VarChar).Value = DraroTro.BO.StrEnum.StringValueAttribute.GetStringValue((DraroTro.BO.Salary.SalaryColumn.SalaryColumnType)(object)f_slab);
                            }
                            else
                            {
                                // This check finds text the first value has already written, so OR
                                // goes before every value after the first.
                                if (sb.ToString().Contains("AND ( Col_mast.f_slab"))
                                    sb.Append(" OR ");
                                sb.Append(" Col_mast.f_slab = ? ");
                                mCmd1.Parameters.Add("@f_slab" + slabcalCount.ToString(), OleDbType.VarChar).Value = DraroTro.BO.StrEnum.StringValueAttribute.GetStringValue((DraroTro.BO.Salary.SalaryColumn.SalaryColumnType)(object)f_slab);
                            }
                            slabcalCount++;
                        }
                        sb.Append(" )");
                    }
                    // Each enum type is picked out separately, so the order of values in pfilters
                    // does not matter. The blocks always append in the order f_slab, loan_part,
                    // slip, taxable, LoanInt, DontOverride.
                    List<T> loancalCol = (from a in pfilters where a.GetType() == typeof(DraroTro.BO.Salary.SalaryColumn.AttachAs) select a).ToList();
                    if (loancalCol != null && loancalCol.Count > 0)
                    {
                        sb.Append(" AND (");
                        int LoanparatCount = 1;
                        foreach (T loanpart in loancalCol)
                        {
                            // PF_ADVANCE is matched as Save stores it: loan_part 0 with LoanInt 1.
                            bool pfAdvance = (DraroTro.BO.Salary.SalaryColumn.AttachAs)(object)loanpart == DraroTro.BO.Salary.SalaryColumn.AttachAs.PF_ADVANCE;
                            if (loancalCol.Count == 1)
                            {
                                // Example: [None, PF_ADVANCE] gives AND ( loan_part = ? OR
                                // loan_part = ? AND LoanInt = 1 ), bound to None's number and 0.
                                // AND binds tighter than OR, so LoanInt = 1 applies only to the
                                // PF_ADVANCE term.
                                sb.Append(pfAdvance ? " loan_part = ? AND LoanInt = 1 " : " loan_part = ? ");
                                // The byte cast uses the enum's numeric value, which matches the
                                // TinyInt that Save stores.
                                mCmd1.Parameters.Add("@loan_part" + LoanparatCount.ToString(), OleDbType.TinyInt).Value = pfAdvance ? Convert.ToByte(0) : (byte)(DraroTro.BO.Salary.SalaryColumn.AttachAs)(object)loanpart;
                            }
                            else
                            {
                                if (sb.ToString().Contains("AND ( loan_part"))
                                    sb.Append(" OR ");
                                sb.Append(pfAdvance ? " loan_part = ? AND LoanInt = 1 " : " loan_part = ? ");
                                mCmd1.Parameters.Add("@loan_part" + LoanparatCount.ToString(), OleDbType.TinyInt).Value = pfAdvance ? Convert.ToByte(0) : (byte)(DraroTro.BO.Salary.SalaryColumn.AttachAs)(object)loanpart;
                            }
                            LoanparatCount++;
                        }
                        sb.Append(" )");
                    }
                    // For PrintInPayslip only the first value is used.
                    List<T> sliCol = (from a in pfilters where a.GetType() == typeof(DraroTro.BO.Salary.SalaryColumn.PrintInPayslip) select a).ToList();
                    if (sliCol != null && sliCol.Count > 0)
                    {
                        sb.Append(" AND (slip = ?)");
                        mCmd1.Parameters.Add("@slip", OleDbType.TinyInt).Value = (byte)(DraroTro.BO.Salary.SalaryColumn.PrintInPayslip)(object)sliCol.FirstOrDefault();
                    }
                    List<T> taxableCol = (from a in pfilters where a.GetType() == typeof(DraroTro.BO.Salary.SalaryColumn.Taxable) select a).ToList();
                    if (taxableCol != null && taxableCol.Count > 0)
                    {
                        // Built like the f_slab block, with labels @taxable1, @taxable2 and so on.
                        // Two Taxable values give AND ( taxable = ? OR taxable = ? ).
                        sb.Append(" AND (");
                        int TaxableCount = 1;
                        foreach (T taxable in taxableCol)
                        {
                            if (taxableCol.Count == 1)
                            {
                                sb.Append(" taxable = ? ");
                                mCmd1.Parameters.Add("@taxable" + TaxableCount.ToString(), OleDbType.TinyInt).Value = (byte)(DraroTro.BO.Salary.SalaryColumn.Taxable)(object)taxable;
                            }
                            else
                            {
                                if (sb.ToString().Contains("AND ( taxable"))
                                    sb.Append(" OR ");
                                sb.Append(" taxable = ? ");
                                mCmd1.Parameters.Add("@taxable" + TaxableCount.ToString(), OleDbType.TinyInt).Value = (byte)(DraroTro.BO.Salary.SalaryColumn.Taxable)(object)taxable;
                            }
                            TaxableCount++;
                        }
                        sb.Append(" )");
                    }

                    List<T> enloanCol = (from a in pfilters where a.GetType() == typeof(DraroTro.BO.Salary.SalaryColumn.enLoanInt) select a).ToList();
                    if (enloanCol != null && enloanCol.Count > 0)
                    {
                        // As with slip, only the first enLoanInt value is bound, even if more were
                        // passed.
                        sb.Append(" AND (LoanInt = ?)");
                        mCmd1.Parameters.Add("@LoanInt", OleDbType.TinyInt).Value = (byte)(DraroTro.BO.Salary.SalaryColumn.enLoanInt)(object)enloanCol.FirstOrDefault();
                    }

                    List<T> enDoverride = (from a in pfilters where a.GetType() == typeof(DraroTro.BO.Salary.SalaryColumn.enDontOverride) select a).ToList();
                    if (enDoverride != null && enDoverride.Count > 0)
                    {
                        sb.Append(" AND (DontOverride = ?)");
                        // The value is cast through PrintInPayslip to a byte. Only the numeric
                        // value is bound.
                        mCmd1.Parameters.Add("@DontOverride", OleDbType.TinyInt).Value = (byte)(DraroTro.BO.Salary.SalaryColumn.PrintInPayslip)(object)enDoverride.FirstOrDefault();
                    }
                }
                // Sorts by the letter and then by the number after it, so "a2" comes before "a10".
                // Every matching col_code must be a letter followed by digits, or the CONVERT
                // fails and the call returns null.
                sb.Append(" order by SUBSTRING(col_code,1,1) , CONVERT(int,SUBSTRING(col_code,2,len(col_code)-1)) ");

                // Letters sort first, so a codes come before d and v codes. For example a10, v1,
                // a2 and d5 come back as a2, a10, d5, v1.
                mCmd1.CommandText = sb.ToString();

                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    // objList is created only when there are rows, so no match returns null.
                    if(dr.HasRows)
                    {
                        objList = new List<DraroTro.BO.Salary.SalaryColumn>();
                        while (dr.Read())
                        {
                            model = new DraroTro.BO.Salary.SalaryColumn();
                            model.col_code = Convert.ToString(dr["col_code"]);
                            model.col_name = Convert.ToString(dr["col_name"]);
                            model.col_amt = Conversion.Val(Convert.ToString(dr["col_amt"]));
                            model.f_slab = DraroTro.BO.StrEnum.StringValueAttribute.GetEnumFromAttribute<DraroTro.BO.Salary.SalaryColumn.SalaryColumnType>(dr["f_slab"].ToString());
                            // slip is converted straight from the field, with no Val, so a NULL
                            // slip throws and the catch returns the rows gathered so far.
                            model.slip = (DraroTro.BO.Salary.SalaryColumn.PrintInPayslip)Convert.ToInt32(dr["slip"]);
                            model.loan_part = (DraroTro.BO.Salary.SalaryColumn.AttachAs)Convert.ToInt32(dr["loan_part"]);
                            // LoanInt is read earlier than its usual place, so the PF_ADVANCE
                            // check below can use it.
                            model.LoanInt = Convert.ToByte(Conversion.Val(Convert.ToString(dr["LoanInt"])));
                            // Restores PF_ADVANCE, which Save stores as loan_part 0 with LoanInt
                            // 1.
                            if(model.LoanInt == 1 && model.loan_part == DraroTro.BO.Salary.SalaryColumn.AttachAs.None)
                            {
                                model.loan_part = DraroTro.BO.Salary.SalaryColumn.AttachAs.PF_ADVANCE;
                            }
                            model.taxable = (DraroTro.BO.Salary.SalaryColumn.Taxable)Convert.ToInt32(dr["taxable"]);
                            model.tax_percent = Conversion.Val(Convert.ToString(dr["tax_percent"]));
                            model.round_to = (DraroTro.BO.Salary.SalaryColumn.RoundOff)Convert.ToInt32(dr["round_to"]);
                            model.p_day = (DraroTro.BO.Salary.SalaryColumn.CalcOnPresentDay)Convert.ToInt32(dr["p_day"]);
                            model.w_day = (DraroTro.BO.Salary.SalaryColumn.ConsiderWeeklyOff)Convert.ToInt32(dr["w_day"]);
                            model.perk = Convert.ToByte(Conversion.Val(Convert.ToString(dr["perk"])));
                            model.ex_limit = Conversion.Val(Convert.ToString(dr["ex_limit"]));
                            model.sal_reg = Convert.ToString(dr["sal_reg"]);
                            model.AccountCode = Convert.ToString(dr["AccountCode"]);
                            model.ActualBasis = Convert.ToString(dr["ActualBasis"]);
                            model.frmla = Convert.ToString(dr["frmla"]);
                            model.ItIntRate = Conversion.Val(Convert.ToString(dr["ItIntRate"]));
                            model.HugLoan = Convert.ToString(dr["HugLoan"]);
                            model.TlyColName = Convert.ToString(dr["TlyColName"]);
                            model.OppAccountCode = Convert.ToString(dr["OppAccountCode"]);
                            model.Alias = Convert.ToString(dr["Alias"]);
                            model.FBTFlag = (DraroTro.BO.Salary.SalaryColumn.FBTFlagType)Convert.ToInt32(dr["FBTFlag"]);
                            model.LIBFlag = (DraroTro.BO.Salary.SalaryColumn.LiabilityFlagType)Convert.ToInt32(dr["LIBFlag"]);
                            model.Remark = Convert.ToString(dr["Remark"]);
                            model.PrintOrder = Convert.ToInt32(Conversion.Val(Convert.ToString(dr["PrintOrder"])));
                            model.AllowDecimal = Convert.ToByte(Conversion.Val(Convert.ToString(dr["AllowDecimal"])));
                            model.IsExclCTC = Convert.ToByte(Conversion.Val(Convert.ToString(dr["IsExclCTC"])));
                            model.IsMatrix = Convert.ToByte(Convert.ToString(dr["IsMatrix"]));
                            model.Matrix_Combination = Convert.ToString(dr["Matrix_Combination"]);
                            model.IsAtpaytime = Convert.ToByte(Conversion.Val(Convert.ToString(dr["IsAtpaytime"])));
                            model.SaveEmppayHis = Convert.ToByte(Conversion.Val(Convert.ToString(dr["SaveEmppayHis"])));
                            model.ColNarr = Convert.ToString(dr["ColNarr"]);
                            model.f_slab_Arrears = DraroTro.BO.StrEnum.StringValueAttribute.GetEnumFromAttribute<DraroTro.BO.Salary.SalaryColumn.SalaryColumnType>(dr["f_slab_Arrears"].ToString());
                            model.MonthlyMax = Conversion.Val(Convert.ToString(dr["MonthlyMax"]));
                            model.MonthlyMin = Conversion.Val(Convert.ToString(dr["MonthlyMin"]));
                            model.MonthlySelAmt = Convert.ToString(dr["MonthlySelAmt"]);
                            model.IsFlexi = (dr["IsFlexi"] == DBNull.Value) ? Convert.ToByte(0) : Convert.ToByte(Conversion.Val(Convert.ToString(dr["IsFlexi"])));
                            model.DontOverride = Convert.ToByte(Conversion.Val(Convert.ToString(dr["DontOverride"])));
                            model.ForMacro = Convert.ToByte(Conversion.Val(Convert.ToString(dr["ForMacro"])));
                            model.dedPriOrder = Convert.ToInt32(Conversion.Val(Convert.ToString(dr["dedPriOrder"])));
                            model.objGrade.GradeId = Convert.ToInt32(Conversion.Val(Convert.ToString(dr["GradeId"])));
                            // grade comes from the empgrade join, so these results carry the grade
                            // name, unlike the results of GetList().
                            model.objGrade.grade = Convert.ToString(dr["grade"]);
                            objList.Add(model);
                        }
                    }
                    dr.Close();
                }

                return objList;
            }
            catch (Exception excp)
            {
                Type objtype = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Can not fatch salary column list.", excp, objtype, ExceptionHandler.ExceptionType.DependencyException);
                // objList here may be null, or may hold the rows read before the failing one.
                return objList;
            }
            finally
            {
                // Check for Data Reader has Close or not
                if (dr != null)
                {
                    if (!dr.IsClosed) dr.Close();
                }
            }
        } 

        /// <summary>
        /// These wrappers fill one filter of GetList&lt;T&gt;. T is string only to satisfy the
        /// generic signature when no enum filters are passed.
        /// </summary>
        public List<DraroTro.BO.Salary.SalaryColumn> GetList(List<string> pColumns)
        {
            try
            {
                // This catch handles what escapes GetList<T>, such as a failure in
                // DBCommon.GetCommand, which runs before that method's try block.
                return GetList<string>(pColumns ,null, null, 0, null);
            }
            catch (Exception excp)
            {
                Type objtype = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Can not fatch salary column list.", excp, objtype, ExceptionHandler.ExceptionType.DependencyException);
                return null;
            }
        }
        /// <summary>
        /// Looks up one code across every grade the user's filter allows, so the result can hold
        /// one entry per grade.
        /// </summary>
        public List<DraroTro.BO.Salary.SalaryColumn> GetList(string pColumn)
        {
            try
            {
                return GetList<string>(null,pColumn, null, 0, null);
            }
            catch (Exception excp)
            {
                Type objtype = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Can not fatch salary column list.", excp, objtype, ExceptionHandler.ExceptionType.DependencyException);
                return null;
            }
        }
        /// <summary>
        /// Returns the heads of the listed grades in letter-then-number order. An empty list writes
        /// IN() with nothing inside.
        /// </summary>
        public List<DraroTro.BO.Salary.SalaryColumn> GetList(List<int> pGradeIds)
        {
            try
            {
                return GetList<string>(null,null, pGradeIds, 0, null);
            }
            catch (Exception excp)
            {
                Type objtype = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Can not fatch salary column list.", excp, objtype, ExceptionHandler.ExceptionType.DependencyException);
                return null;
            }
        }
        /// <summary>
        /// A pGradeId of 0 or below drops the grade condition, so every grade the user filter
        /// allows is listed.
        /// </summary>
        public List<DraroTro.BO.Salary.SalaryColumn> GetList(int pGradeId)
        {
            try
            {
                return GetList<string>(null,null, null, pGradeId, null);
            }
            catch (Exception excp)
            {
                Type objtype = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Can not fatch salary column list.", excp, objtype, ExceptionHandler.ExceptionType.DependencyException);
                return null;
            }
        }
        /// <summary>
        /// T comes from the list's element type, and a List&lt;object&gt; can mix several enum
        /// types. Values whose type matches none of the filter types add no condition.
        /// </summary>
        public List<DraroTro.BO.Salary.SalaryColumn> GetList<T>(int pGradeId,List<T> objFilters)
        {
            try
            {
                return GetList<T>(null,null, null, pGradeId, objFilters);
            }
            catch (Exception excp)
            {
                Type objtype = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Can not fatch salary column list.", excp, objtype, ExceptionHandler.ExceptionType.DependencyException);
                return null;
            }
        }
        /// <summary>
        /// Same as the overload above, but across several grades, which are written into the SQL as
        /// an IN list.
        /// </summary>
        public List<DraroTro.BO.Salary.SalaryColumn> GetList<T>(List<int> pGradeIds, List<T> objFilters)
        {
            try
            {
                return GetList<T>(null,null, pGradeIds, 0, objFilters);
            }
            catch (Exception excp)
            {
                Type objtype = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Can not fatch salary column list.", excp, objtype, ExceptionHandler.ExceptionType.DependencyException);
                return null;
            }
        }

        /// <summary>
        /// Heads whose code starts with v, through the coltype prefix. A GradeId of 0 or below
        /// lists them for every allowed grade.
        /// </summary>
        public List<DraroTro.BO.Salary.SalaryColumn> GetVariables(int GradeId)
        {
            try
            {
                return GetList<string>(null, null, null, GradeId, null, "v");
            }
            catch (Exception excp)
            {
                Type objtype = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Can not GetVariables.", excp, objtype, ExceptionHandler.ExceptionType.DependencyException);
                return null;
            }
        }

        /// <summary>
        /// Heads whose code starts with a. Returns null when none match, as GetList&lt;T&gt; does.
        /// </summary>
        public List<DraroTro.BO.Salary.SalaryColumn> GetAllowances(int GradeId)
        {
            try
            {
                return GetList<string>(null, null, null, GradeId, null, "a");
            }
            catch (Exception excp)
            {
                Type objtype = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Can not GetAllowances.", excp, objtype, ExceptionHandler.ExceptionType.DependencyException);
                return null;
            }
        }

        /// <summary>
        /// Heads whose code starts with d. Returns null when none match, like the two methods
        /// above.
        /// </summary>
        public List<DraroTro.BO.Salary.SalaryColumn> GetDeductions(int GradeId)
        {
            try  {
                return GetList<string>(null, null, null, GradeId, null, "d");
            }
            catch (Exception excp){
                Type objtype = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Can not GetDeduction.", excp, objtype, ExceptionHandler.ExceptionType.DependencyException);
                return null;
            }
        }

        /// <summary>
        /// Offers codes that have a column in atten but no head yet for the grade: names starting
        /// with a, d or v, at most 4 characters long. "dept" is excluded because it fits that
        /// pattern.
        /// </summary>
        public List<DraroTro.BO.Salary.SalaryColumn> GetNewColumnCode(int pGradeId)
        {
            DBCommon.GetCommand(ref mCmd1);
            // Created up front, so no candidates gives an empty list, while the catch returns
            // null.
            List<DraroTro.BO.Salary.SalaryColumn> objList = new List<DraroTro.BO.Salary.SalaryColumn>();
            try
            {
                sb = new StringBuilder();
                // Reads the column names of atten from INFORMATION_SCHEMA.COLUMNS, so the
                // candidates follow the table's actual schema.
                sb.Append(" select COLUMN_NAME As col_code from INFORMATION_SCHEMA.COLUMNS");
                sb.Append(" where TABLE_NAME = 'atten' ");
                sb.Append(" AND (COLUMN_NAME like 'a%' OR COLUMN_NAME like 'd%' OR COLUMN_NAME like 'v%') ");
                // Example: atten columns a5, d12 and dept, with a5 already a head of the grade,
                // give only d12. A column named allow is skipped because it is longer than 4
                // characters.
                sb.Append(" AND len(COLUMN_NAME) <= 4 and COLUMN_NAME != 'dept'");
                // The subquery holds the only ? in the statement, filled by the grade parameter.
                sb.Append(" AND COLUMN_NAME NOT IN (select col_code from col_mast where gradeid = ? )");

                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@GradeID", OleDbType.Integer).Value = pGradeId;

                mCmd1.CommandText = sb.ToString();

                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        while (dr.Read())
                        {
                            DraroTro.BO.Salary.SalaryColumn model = new DraroTro.BO.Salary.SalaryColumn();
                            // Only col_code is set. Every other field keeps the SalaryColumn
                            // default.
                            model.col_code = Convert.ToString(dr["col_code"]);
                            objList.Add(model);
                        }
                    }
                    dr.Close();
                }

                return objList;
            }
            catch (Exception excp)
            {
                Type objtype = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Can not fatch salary column list.", excp, objtype, ExceptionHandler.ExceptionType.DependencyException);
                return null;
            }
            finally
            {
                // Check for Data Reader has Close or not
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
        /// Ranks deductions within one transaction. Every head of the grade is reset to 1000, and
        /// then the codes get 1, 2, 3 and so on in array order. For example ["d3","d1"] gives d3 =
        /// 1, d1 = 2, and all others 1000. Returns false and rolls back on error.
        /// </summary>
        public bool SetDedPriority(int GradeId, string[] DedOrder)
        {
            try
            {
                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();

                // Counts the codes handled. The pre-increment below gives the first code the rank
                // 1.
                int result = 0;
                // The reset must run first, so that heads dropped from the order do not keep an
                // old rank.
                sb.Append(" UPDATE col_mast SET dedPriOrder = 1000 WHERE GradeId = ?");
                mCmd1.Parameters.Clear();

                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Add("@GradeId", OleDbType.Integer).Value = GradeId;

                // The transaction begins once the reset command is ready. Every statement from
                // here to the commit goes through ExecTrans.
                objDB.BeginTrans();

                // The reset covers every head of the grade, not only deductions.
                objDB.ExecTrans(mCmd1.CommandText, mCmd1.Parameters);

                // A null DedOrder leaves every head of the grade at 1000, and the change is still
                // committed.
                if (DedOrder != null)
                {
                    sb = new StringBuilder();
                    sb.Append("UPDATE col_mast SET dedPriOrder = ? ");
                    sb.Append(" WHERE GradeId = ? AND col_code = ?");

                    mCmd1.Parameters.Clear();

                    mCmd1.CommandText = sb.ToString();
                    // The parameters are added once and only their values change on each pass.
                    // Their order matches the ? marks: priority, grade, code.
                    mCmd1.Parameters.Add("@dedPriOrder", OleDbType.Integer);
                    mCmd1.Parameters.Add("@GradeId", OleDbType.Integer).Value = GradeId;
                    mCmd1.Parameters.Add("@colCode", OleDbType.VarChar);

                    // A code that is not in the grade updates nothing but still uses up a rank.
                    // ["d3", "x", "d1"] gives d3 = 1 and d1 = 3. A code listed twice keeps the
                    // later rank.
                    foreach (string colCode in DedOrder)
                    {
                        mCmd1.Parameters["@dedPriOrder"].Value = ++result;
                        mCmd1.Parameters["@colCode"].Value = colCode;

                        objDB.ExecTrans(mCmd1.CommandText, mCmd1.Parameters);
                    }
                }

                // The commit is reached only after every update ran without throwing.
                objDB.CommitTrans(true);

                return true;
            }
            catch (Exception ex)
            {

                Type objtype = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot update Deduction Priority", ex, objtype, ExceptionHandler.ExceptionType.DependencyException);
                // Undoes the statements that ran in the transaction, including the reset, so the
                // grade keeps its earlier ranks.
                objDB.RollbackTrans(true);
                return false;
            }
        }

        /// <summary>
        /// Reports heads whose name has a special character, and formula heads (f_slab F or F1)
        /// with no formula, across all grades. A head with both faults appears twice. The reason is
        /// returned in Remark.
        /// </summary>
        public List<DraroTro.BO.Salary.SalaryColumn> GetInvalidSalaryHead()
        {
            try
            {
                DBCommon.GetCommand(ref mCmd1);
                List<DraroTro.BO.Salary.SalaryColumn> invalidColumns = new List<DraroTro.BO.Salary.SalaryColumn>();
                sb = new StringBuilder();
                // The literal Reason column becomes Remark on each result, so callers read the
                // reason text from Remark.
                sb.Append(" SELECT col_code,col_name,gr_code,'Contains special characters in column name' as Reason ");
                sb.Append(" FROM col_mast  ");
                // In the LIKE pattern the brackets form a character set, so any single listed
                // character anywhere in the name is a match.
                sb.Append(" WHERE col_name LIKE '%[-$~\\+!@%^/[*/=]%' ");
                sb.Append(" UNION ALL ");
                sb.Append(" SELECT col_code,col_name,gr_code,'Formula is not specified' as Reason FROM col_mast  ");
                // Both NULL and an empty string count as having no formula.
                sb.Append(" WHERE f_slab IN ('F','F1') AND (frmla IS NULL OR frmla = '')  ");
                // gr_code is read from col_mast itself, so results are ordered by the stored grade
                // text and then by name.
                sb.Append(" ORDER BY gr_code,col_name ");
                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        while (dr.Read())
                        {
                            DraroTro.BO.Salary.SalaryColumn salaryColumn = new DraroTro.BO.Salary.SalaryColumn();
                            salaryColumn.col_code = Convert.ToString(dr["col_code"]);
                            salaryColumn.col_name = Convert.ToString(dr["col_name"]);
                            // Only the grade name is set on objGrade. GradeId keeps its default.
                            salaryColumn.objGrade.grade = Convert.ToString(dr["gr_code"]);
                            salaryColumn.Remark = Convert.ToString(dr["Reason"]);                            
                            invalidColumns.Add(salaryColumn);
                        }
                    }
                    dr.Close();
                }                
                // No matching heads gives an empty list, while null means the query failed.
                return invalidColumns;
            }
            catch (Exception ex)
            {
                Type objtype = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch invalid salary head list", ex, objtype, ExceptionHandler.ExceptionType.DependencyException);
                objDB.RollbackTrans(true);
                return null;
            }
        }
    }
}
