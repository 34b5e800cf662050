/*
 * Reads and writes salary slab rows in the slab_mast table through an IDatabase built from a
 * connection string, and computes slab amounts for an employee from those rows. Save chooses
 * between insert and update by first calling CheckDataExist on five key columns, while the Trans
 * variants run on a database object and command supplied by the caller. The CalculateSlabValue
 * overloads first find the latest mnth_yr not after the requested month, then read that slab's
 * calc_on column name, then fetch the employee's amount for that column, and finally pick the row
 * whose sal_from to sal_to band contains the amount. Most methods build SQL in the shared sb
 * field, run it through the shared mCmd1 command and read it with the shared dr reader, so calls
 * on one instance must not overlap. The data methods log exceptions and return -1, null, false, an
 * empty string or the amount reached so far.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using PelriZa.Factory;
using System.Text;
using System.Data.OleDb;
using Microsoft.VisualBasic;

namespace DaldeNix.DAL
{
    /// <summary>
    /// Each instance holds one IDatabase and reuses the fields below across calls. Whatever one
    /// method leaves in sb, mCmd1, dr and obj is overwritten by the next call.
    /// </summary>
    public class SlabMastDB
    {
        /// <summary>
        /// Every catch block hands this type name to Type.GetType, so the logger receives a Type
        /// for this class along with the message.
        /// </summary>
        private const string MYNAMESPACE = "DaldeNix.DAL.SlabMastDB";
        /// <summary>
        /// Shared SQL builder. Each method replaces or clears it before appending its own
        /// statement.
        /// </summary>
        StringBuilder sb = null;
        /// <summary>
        /// Database wrapper created once by a constructor. All non-transactional reads and writes
        /// go through its ExecNonQuery and ExecReader.
        /// </summary>
        PelriZa.Interface.IDatabase objDB = null;
        /// <summary>
        /// Shared command that carries CommandText and positional parameters. Because the same
        /// object is reused, each method clears Parameters before adding its own.
        /// </summary>
        OleDbCommand mCmd1 = null;
        /// <summary>
        /// Shared reader. Each reading method closes it on its normal path and again in finally if
        /// it is still open, so an exception does not leave it open for the next call.
        /// </summary>
        System.Data.Common.DbDataReader dr = null;
        /// <summary>
        /// Scratch business object used by the read methods. Each row gets a freshly constructed
        /// instance before it is assigned here and added to a list, so list entries are distinct
        /// objects.
        /// </summary>
        DraroTro.BO.Salary.SlabMast obj = null;
        /// <summary>
        /// Only the company-code constructor sets these three fields. The other constructor leaves
        /// mCompanyCode and mProvider empty and mGDatabaseType at zero.
        /// </summary>
        private string mCompanyCode = "";
        private string mProvider = "";
        private int mGDatabaseType = 0;
        /// <summary>
        /// Builds the database wrapper from the connection string entry named by the company code.
        /// The entry's provider name picks the database type, and the connection string passes
        /// through EncodeData before reaching the factory. The entry must exist: for an unknown
        /// name the ConnectionStrings indexer yields null and the property access here throws.
        /// </summary>
        public SlabMastDB(string mCompanyCode)
        {
            this.mCompanyCode = mCompanyCode;
            mProvider = System.Configuration.ConfigurationManager.ConnectionStrings[mCompanyCode].ConnectionString;
            // GlobalFunctions.SetDatabaseType maps the configured provider name to an integer
            // type, and the same integer is later handed to the factory.
            mGDatabaseType = SylaTec.GlobalFunctions.SetDatabaseType(ConfigurationManager.ConnectionStrings[mCompanyCode].ProviderName);
            // The factory receives the encoded form of the connection string, not the raw value
            // read from configuration.
            mProvider = SylaTec.GlobalFunctions.EncodeData(mProvider);
            // objDB is created once here and reused by every non-transactional method on this
            // instance.
            objDB = SpineDatabaseFactory.CreateFactory(mProvider, mGDatabaseType);
        }

        /// <summary>
        /// Builds the wrapper directly from a provider string and database type already chosen by
        /// the caller. This skips the configuration lookup, and no encoding step is applied.
        /// </summary>
        public SlabMastDB(string mProvider, int dbType)
        {
            objDB = SpineDatabaseFactory.CreateFactory(mProvider, dbType);
        }

        /// <summary>
        /// Writes one slab row. It inserts when CheckDataExist finds no row with the same for_col,
        /// sal_from, GradeId, mnth_yr and State_ID, and updates that row otherwise. It returns what
        /// objDB.ExecNonQuery returns, or -1 after logging an exception. obj.objGrade and
        /// obj.objState must be set, because grade, GradeId and State_ID are read from them.
        /// </summary>
        public int Save(DraroTro.BO.Salary.SlabMast obj)
        {
            try
            {

                // Passed by ref so DBCommon can supply or replace the shared command before it is
                // filled. CheckDataExist makes the same call and overwrites CommandText and
                // Parameters, which is why this method sets both only after the check returns.
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();
                // If the check itself throws, it logs and returns false, so this path then
                // attempts an insert.
                if (!CheckDataExist(obj))
                {
                    // Column order must stay in step with the parameter list below. OleDb binds
                    // '?' markers by position, not by the @ names, so these 39 columns map to the
                    // 39 parameters added from year_1 through State_ID.
                    sb.Append(" Insert into slab_mast( ");
                    sb.Append(" year_1, frmla ");
                    sb.Append(", sal_to, calc_on ");
                    sb.Append(", branch, febfrmla, MnthList");
                    sb.Append(", frmla_W, frmla_01, frmla_02, frmla_03");
                    sb.Append(", frmla_04, frmla_05, frmla_06, frmla_07");
                    sb.Append(", frmla_08, frmla_09, frmla_10, frmla_11");
                    sb.Append(", frmla_12, gr_code, mnth ");
                    sb.Append(", frmla_W_01, frmla_W_02, frmla_W_03 ");
                    sb.Append(", frmla_W_04, frmla_W_05, frmla_W_06, frmla_W_07 ");
                    sb.Append(", frmla_W_08, frmla_W_09, frmla_W_10, frmla_W_11 ");
                    sb.Append(", frmla_W_12 ");
                    sb.Append(", for_col, sal_from, GradeId, mnth_yr ");
                    sb.Append(", State_ID )");
                    // The lines below carry 2, 2, 3, 4, 4, 4, 3, 4, 4, 4, 4 and 1 markers, which
                    // sum to 39 and match the 39 columns listed above.
                    sb.Append(" values ( ");
                    sb.Append(" ? , ? ");
                    sb.Append(", ? , ? ");
                    sb.Append(", ? , ? , ? ");
                    sb.Append(", ? , ? , ? , ? ");
                    sb.Append(", ? , ? , ? , ? ");
                    sb.Append(", ? , ? , ? , ? ");
                    sb.Append(", ? , ? , ? ");
                    sb.Append(", ? , ? , ? , ? ");
                    sb.Append(", ? , ? , ? , ? ");
                    sb.Append(", ? , ? , ? , ? ");
                    sb.Append(", ? , ? , ? , ? ");
                    sb.Append(", ? )");
                }
                else
                {
                    //Update 
                    sb.Append(" Update slab_mast Set  ");
                    // The update sets the same 34 non-key columns in the same order as the
                    // insert's first 34, so one parameter sequence serves both statements.
                    sb.Append(" year_1 = ?,  frmla = ? ");
                    sb.Append(", sal_to = ?,  calc_on = ?");
                    sb.Append(", branch = ?, febfrmla = ?, MnthList = ?");
                    sb.Append(", frmla_W = ?, frmla_01 = ?, frmla_02 = ?, frmla_03 = ?");
                    sb.Append(", frmla_04 = ?, frmla_05 = ?, frmla_06 = ?, frmla_07 = ?");
                    sb.Append(", frmla_08 = ?, frmla_09 = ?, frmla_10 = ?, frmla_11 = ?");
                    sb.Append(", frmla_12 = ?, gr_code = ? , mnth = ? ");
                    sb.Append(", frmla_W_01 = ?, frmla_W_02 = ?, frmla_W_03 = ? ");
                    sb.Append(", frmla_W_04 = ?, frmla_W_05 = ?, frmla_W_06 = ?, frmla_W_07 = ? ");
                    sb.Append(", frmla_W_08 = ?, frmla_W_09 = ?, frmla_W_10 = ?, frmla_W_11 = ?");
                    sb.Append(", frmla_W_12 = ?");
                    // The five key columns come last in both statements, so for_col, sal_from,
                    // GradeId, mnth_yr and State_ID are the final five parameters. In the update
                    // they fill this WHERE clause; in the insert they fill the last five values.
                    sb.Append(" Where  for_col = ? AND sal_from = ? AND ");
                    sb.Append(" GradeId = ? AND mnth_yr = ? AND State_ID = ?");

                }
                mCmd1.CommandText = sb.ToString();
                // Clearing is required because the command still holds the five key parameters
                // added by CheckDataExist. Leaving them in place would shift every positional
                // binding.
                mCmd1.Parameters.Clear();
                // Each Add appends in statement order. Moving a line, or adding a column to the
                // SQL without a matching Add at the same position, binds values to the wrong
                // columns.
                mCmd1.Parameters.Add("@year_1", OleDbType.Integer).Value = obj.year_1;
                mCmd1.Parameters.Add("@frmla", OleDbType.Double).Value = obj.frmla;
                mCmd1.Parameters.Add("@sal_to", OleDbType.Double).Value = obj.sal_to;
                mCmd1.Parameters.Add("@calc_on", OleDbType.VarChar).Value = obj.calc_on;
                mCmd1.Parameters.Add("@branch", OleDbType.VarChar).Value = obj.branch;
                mCmd1.Parameters.Add("@febfrmla", OleDbType.Double).Value = obj.febfrmla;
                mCmd1.Parameters.Add("@MnthList", OleDbType.VarChar).Value = obj.MnthList;
                mCmd1.Parameters.Add("@frmla_W", OleDbType.Double).Value = obj.frmla_W;
                mCmd1.Parameters.Add("@frmla_01", OleDbType.Double).Value = obj.frmla_01;
                mCmd1.Parameters.Add("@frmla_02", OleDbType.Double).Value = obj.frmla_02;
                mCmd1.Parameters.Add("@frmla_03", OleDbType.Double).Value = obj.frmla_03;
                mCmd1.Parameters.Add("@frmla_04", OleDbType.Double).Value = obj.frmla_04;
                mCmd1.Parameters.Add("@frmla_05", OleDbType.Double).Value = obj.frmla_05;
                mCmd1.Parameters.Add("@frmla_06", OleDbType.Double).Value = obj.frmla_06;
                mCmd1.Parameters.Add("@frmla_07", OleDbType.Double).Value = obj.frmla_07;
                mCmd1.Parameters.Add("@frmla_08", OleDbType.Double).Value = obj.frmla_08;
                mCmd1.Parameters.Add("@frmla_09", OleDbType.Double).Value = obj.frmla_09;
                mCmd1.Parameters.Add("@frmla_10", OleDbType.Double).Value = obj.frmla_10;
                mCmd1.Parameters.Add("@frmla_11", OleDbType.Double).Value = obj.frmla_11;
                mCmd1.Parameters.Add("@frmla_12", OleDbType.Double).Value = obj.frmla_12;
                // gr_code stores the grade text and GradeId stores the numeric id, both taken from
                // obj.objGrade.
                mCmd1.Parameters.Add("@gr_code", OleDbType.VarChar).Value = obj.objGrade.grade;
                // mnth is bound as TinyInt, matching the byte that GetList and GetItem read back
                // into obj.mnth.
                mCmd1.Parameters.Add("@mnth", OleDbType.TinyInt).Value = obj.mnth;
                //---Frmla_w
                mCmd1.Parameters.Add("@frmla_W_01", OleDbType.Double).Value = obj.frmla_W_01;
                mCmd1.Parameters.Add("@frmla_W_02", OleDbType.Double).Value = obj.frmla_W_02;
                mCmd1.Parameters.Add("@frmla_W_03", OleDbType.Double).Value = obj.frmla_W_03;
                mCmd1.Parameters.Add("@frmla_W_04", OleDbType.Double).Value = obj.frmla_W_04;
                mCmd1.Parameters.Add("@frmla_W_05", OleDbType.Double).Value = obj.frmla_W_05;
                mCmd1.Parameters.Add("@frmla_W_06", OleDbType.Double).Value = obj.frmla_W_06;
                mCmd1.Parameters.Add("@frmla_W_07", OleDbType.Double).Value = obj.frmla_W_07;
                mCmd1.Parameters.Add("@frmla_W_08", OleDbType.Double).Value = obj.frmla_W_08;
                mCmd1.Parameters.Add("@frmla_W_09", OleDbType.Double).Value = obj.frmla_W_09;
                mCmd1.Parameters.Add("@frmla_W_10", OleDbType.Double).Value = obj.frmla_W_10;
                mCmd1.Parameters.Add("@frmla_W_11", OleDbType.Double).Value = obj.frmla_W_11;
                mCmd1.Parameters.Add("@frmla_W_12", OleDbType.Double).Value = obj.frmla_W_12;
                // Key parameters. In the update they drive the WHERE clause, so changing any of
                // them in obj before Save makes CheckDataExist look for, and Save write to, a
                // different row.
                mCmd1.Parameters.Add("@for_col", OleDbType.VarChar).Value = obj.for_col;
                mCmd1.Parameters.Add("@sal_from", OleDbType.Double).Value = obj.sal_from;
                mCmd1.Parameters.Add("@gradeId", OleDbType.Integer).Value = obj.objGrade.GradeId;
                mCmd1.Parameters.Add("@mnth_yr", OleDbType.Integer).Value = obj.mnth_yr;
                mCmd1.Parameters.Add("@State_ID", OleDbType.Integer).Value = obj.objState.State_ID;
                return objDB.ExecNonQuery(mCmd1.CommandText, mCmd1.Parameters);
            }
            catch (Exception ex)
            {
                // Any exception lands here, including a null objGrade or objState while parameters
                // are built. It is logged with this class's Type and reported to the caller as -1.
                Type t = Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Cannot save SlabMast.", ex, t, SylaTec.ExceptionHandler.ExceptionType.Exception);
                return -1;
            }
        }

        /// <summary>
        /// Transactional insert. It always inserts, with no existence check, and runs through the
        /// caller's objDBTrans.ExecTrans on the caller's command, so the caller owns the
        /// transaction, its commit and its rollback. The mCmd1 parameter hides the field of the
        /// same name, so the shared command is left untouched.
        /// </summary>
        public int TransSave(DraroTro.BO.Salary.SlabMast obj, PelriZa.Interface.IDatabase objDBTrans, OleDbCommand mCmd1)
        {
            try
            {
                // The statement is still built in the shared sb field, even though the command
                // belongs to the caller.
                sb = new StringBuilder();
                sb.Append(" Insert into slab_mast( ");
                sb.Append(" year_1, frmla ");
                sb.Append(", sal_to, calc_on ");
                sb.Append(", branch, febfrmla, MnthList");
                sb.Append(", frmla_W, frmla_01, frmla_02, frmla_03");
                sb.Append(", frmla_04, frmla_05, frmla_06, frmla_07");
                sb.Append(", frmla_08, frmla_09, frmla_10, frmla_11");
                sb.Append(", frmla_12, gr_code, mnth ");
                sb.Append(", frmla_W_01, frmla_W_02, frmla_W_03 ");
                sb.Append(", frmla_W_04, frmla_W_05, frmla_W_06, frmla_W_07 ");
                sb.Append(", frmla_W_08, frmla_W_09, frmla_W_10, frmla_W_11 ");
                sb.Append(", frmla_W_12 ");
                sb.Append(", for_col, sal_from, GradeId, mnth_yr ");
                sb.Append(", State_ID )");
                sb.Append(" values ( ");
                sb.Append(" ? , ? ");
                sb.Append(", ? , ? ");
                sb.Append(", ? , ? , ? ");
                sb.Append(", ? , ? , ? , ? ");
                sb.Append(", ? , ? , ? , ? ");
                sb.Append(", ? , ? , ? , ? ");
                sb.Append(", ? , ? , ? ");
                sb.Append(", ? , ? , ? , ? ");
                sb.Append(", ? , ? , ? , ? ");
                sb.Append(", ? , ? , ? , ? ");
                sb.Append(", ? , ? , ? , ? ");
                sb.Append(", ? )");
                // Statement text and the 39 positional parameters are identical to Save's insert
                // branch, so a column change there must be mirrored here.
                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@year_1", OleDbType.Integer).Value = obj.year_1;
                mCmd1.Parameters.Add("@frmla", OleDbType.Double).Value = obj.frmla;
                mCmd1.Parameters.Add("@sal_to", OleDbType.Double).Value = obj.sal_to;
                mCmd1.Parameters.Add("@calc_on", OleDbType.VarChar).Value = obj.calc_on;
                mCmd1.Parameters.Add("@branch", OleDbType.VarChar).Value = obj.branch;
                mCmd1.Parameters.Add("@febfrmla", OleDbType.Double).Value = obj.febfrmla;
                mCmd1.Parameters.Add("@MnthList", OleDbType.VarChar).Value = obj.MnthList;
                mCmd1.Parameters.Add("@frmla_W", OleDbType.Double).Value = obj.frmla_W;
                mCmd1.Parameters.Add("@frmla_01", OleDbType.Double).Value = obj.frmla_01;
                mCmd1.Parameters.Add("@frmla_02", OleDbType.Double).Value = obj.frmla_02;
                mCmd1.Parameters.Add("@frmla_03", OleDbType.Double).Value = obj.frmla_03;
                mCmd1.Parameters.Add("@frmla_04", OleDbType.Double).Value = obj.frmla_04;
                mCmd1.Parameters.Add("@frmla_05", OleDbType.Double).Value = obj.frmla_05;
                mCmd1.Parameters.Add("@frmla_06", OleDbType.Double).Value = obj.frmla_06;
                mCmd1.Parameters.Add("@frmla_07", OleDbType.Double).Value = obj.frmla_07;
                mCmd1.Parameters.Add("@frmla_08", OleDbType.Double).Value = obj.frmla_08;
                mCmd1.Parameters.Add("@frmla_09", OleDbType.Double).Value = obj.frmla_09;
                mCmd1.Parameters.Add("@frmla_10", OleDbType.Double).Value = obj.frmla_10;
                mCmd1.Parameters.Add("@frmla_11", OleDbType.Double).Value = obj.frmla_11;
                mCmd1.Parameters.Add("@frmla_12", OleDbType.Double).Value = obj.frmla_12;
                mCmd1.Parameters.Add("@gr_code", OleDbType.VarChar).Value = obj.objGrade.grade;
                mCmd1.Parameters.Add("@mnth", OleDbType.TinyInt).Value = obj.mnth;
                //---Frmla_w
                mCmd1.Parameters.Add("@frmla_W_01", OleDbType.Double).Value = obj.frmla_W_01;
                mCmd1.Parameters.Add("@frmla_W_02", OleDbType.Double).Value = obj.frmla_W_02;
                mCmd1.Parameters.Add("@frmla_W_03", OleDbType.Double).Value = obj.frmla_W_03;
                mCmd1.Parameters.Add("@frmla_W_04", OleDbType.Double).Value = obj.frmla_W_04;
                mCmd1.Parameters.Add("@frmla_W_05", OleDbType.Double).Value = obj.frmla_W_05;
                mCmd1.Parameters.Add("@frmla_W_06", OleDbType.Double).Value = obj.frmla_W_06;
                mCmd1.Parameters.Add("@frmla_W_07", OleDbType.Double).Value = obj.frmla_W_07;
                mCmd1.Parameters.Add("@frmla_W_08", OleDbType.Double).Value = obj.frmla_W_08;
                mCmd1.Parameters.Add("@frmla_W_09", OleDbType.Double).Value = obj.frmla_W_09;
                mCmd1.Parameters.Add("@frmla_W_10", OleDbType.Double).Value = obj.frmla_W_10;
                mCmd1.Parameters.Add("@frmla_W_11", OleDbType.Double).Value = obj.frmla_W_11;
                mCmd1.Parameters.Add("@frmla_W_12", OleDbType.Double).Value = obj.frmla_W_12;
                mCmd1.Parameters.Add("@for_col", OleDbType.VarChar).Value = obj.for_col;
                mCmd1.Parameters.Add("@sal_from", OleDbType.Double).Value = obj.sal_from;
                mCmd1.Parameters.Add("@gradeId", OleDbType.Integer).Value = obj.objGrade.GradeId;
                mCmd1.Parameters.Add("@mnth_yr", OleDbType.Integer).Value = obj.mnth_yr;
                mCmd1.Parameters.Add("@State_ID", OleDbType.Integer).Value = obj.objState.State_ID;
                // Returns ExecTrans's result, or -1 after logging an exception.
                return objDBTrans.ExecTrans(mCmd1.CommandText, mCmd1.Parameters);
            }
            catch (Exception ex)
            {
                Type t = Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Cannot save SlabMast.", ex, t, SylaTec.ExceptionHandler.ExceptionType.Exception);
                return -1;
            }
        }

        /// <summary>
        /// Deletes by for_col, GradeId, mnth_yr and State_ID only. Because sal_from is not in the
        /// condition, every salary band of that column, grade, month and state is removed at once.
        /// Returns ExecNonQuery's result, or -1 after logging an exception.
        /// </summary>
        public int Delete(DraroTro.BO.Salary.SlabMast obj)
        {
            try
            {
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();
                sb.Append(" Delete from  slab_mast Where for_col = ? and GradeId = ? AND mnth_yr = ?   AND State_ID = ? ");
                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();
                // Parameters follow the order of the four markers in the statement above.
                mCmd1.Parameters.Add("@for_col", OleDbType.VarChar).Value = obj.for_col;
                mCmd1.Parameters.Add("@gradeId", OleDbType.Integer).Value = obj.objGrade.GradeId;
                mCmd1.Parameters.Add("@mnth_yr", OleDbType.Integer).Value = obj.mnth_yr;
                mCmd1.Parameters.Add("@State_ID", OleDbType.Integer).Value = obj.objState.State_ID;
                return objDB.ExecNonQuery(mCmd1.CommandText, mCmd1.Parameters);
            }
            catch (Exception ex)
            {
                Type t = Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Cannot delete SemiColonMast.", ex, t, SylaTec.ExceptionHandler.ExceptionType.Exception);
                return -1;
            }
        }

        /// <summary>
        /// Transactional form of Delete, with the same statement and parameters. It runs on the
        /// caller's command through objDBTrans.ExecTrans, so the caller controls the transaction,
        /// and it returns -1 after logging an exception.
        /// </summary>
        public int TransDelete(DraroTro.BO.Salary.SlabMast obj, PelriZa.Interface.IDatabase objDBTrans, OleDbCommand mCmd1)
        {
            try
            {
                sb = new StringBuilder();
                // Same condition as Delete, so all salary bands for the key are removed together.
                sb.Append(" Delete from  slab_mast Where for_col = ? and GradeId = ? AND mnth_yr = ?   AND State_ID = ? ");
                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@for_col", OleDbType.VarChar).Value = obj.for_col;
                mCmd1.Parameters.Add("@gradeId", OleDbType.Integer).Value = obj.objGrade.GradeId;
                mCmd1.Parameters.Add("@mnth_yr", OleDbType.Integer).Value = obj.mnth_yr;
                mCmd1.Parameters.Add("@State_ID", OleDbType.Integer).Value = obj.objState.State_ID;
                return objDBTrans.ExecTrans(mCmd1.CommandText, mCmd1.Parameters);
            }
            catch (Exception ex)
            {
                Type t = Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Cannot delete SemiColonMast.", ex, t, SylaTec.ExceptionHandler.ExceptionType.Exception);
                return -1;
            }
        }

        /// <summary>
        /// Returns distinct slab formula rows filtered by month, a set of states, a set of grades
        /// and a column code, ordered by sal_from. It returns null when nothing matches or an
        /// exception is logged. A mnth_year of zero or less, an empty for_col and a null list each
        /// drop that filter.
        /// </summary>
        public List<DraroTro.BO.Salary.SlabMast> GetDistinctSlabList(int mnth_year, List<int> lstStateId, List<int> lstGradeId, string for_col)
        {
            try
            {
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();
                List<DraroTro.BO.Salary.SlabMast> lst = null;
                // DISTINCT runs over the formula and band columns only. GradeId, State_ID and
                // mnth_yr are not selected, so identical slab definitions for several grades or
                // states collapse into one row.
                sb.Append(" SELECT Distinct ");
                sb.Append(" frmla, for_col, ");
                sb.Append(" sal_from,sal_to,calc_on, ");
                sb.Append(" branch,febfrmla, ");
                sb.Append(" MnthList,frmla_W,frmla_01,frmla_02, ");
                sb.Append(" frmla_03,frmla_04,frmla_05,frmla_06, ");
                sb.Append(" frmla_07,frmla_08,frmla_09,frmla_10, ");
                sb.Append(" frmla_11,frmla_12, ");
                sb.Append(" frmla_W_01,frmla_W_02, ");
                sb.Append(" frmla_W_03,frmla_W_04,frmla_W_05,frmla_W_06, ");
                sb.Append(" frmla_W_07,frmla_W_08,frmla_W_09,frmla_W_10, ");
                sb.Append(" frmla_W_11,frmla_W_12 ");
                sb.Append(" FROM slab_mast ");
                // 1=1 lets every optional filter below start with AND, whichever ones are present.
                sb.Append(" WHERE 1=1 ");
                // Parameters are added only together with their markers, so the list always holds
                // as many entries as the SQL has '?' markers, in the same order.
                mCmd1.Parameters.Clear();
                // Exact month match: with mnth_year 202404, only rows stored under 202404 are
                // returned.
                if (mnth_year > 0)
                {
                    sb.Append(" AND mnth_yr = ?");
                    mCmd1.Parameters.Add("@mnth_yr", OleDbType.Integer).Value = mnth_year;
                }
                if (!string.IsNullOrEmpty(for_col))
                {
                    sb.Append(" AND for_col = ?");
                    mCmd1.Parameters.Add("@for_col", OleDbType.VarChar).Value = for_col;
                }
                // State ids are written into the text as integers rather than bound. With
                // lstStateId {3, 7} the clause becomes AND State_Id IN(3,7), because a comma
                // follows every element except the last.
                if (lstStateId != null)
                {
                    sb.Append(" AND State_Id IN(");
                    for (int iStateIndex = 0; iStateIndex < lstStateId.Count; iStateIndex++)
                    {
                        sb.Append(lstStateId[iStateIndex]);
                        if (iStateIndex != lstStateId.Count - 1)
                            sb.Append(",");
                    }
                    sb.Append(")");
                }
                // Same construction for grades: lstGradeId {12} gives AND GradeId IN(12).
                if (lstGradeId != null)
                {
                    sb.Append(" AND GradeId IN(");
                    for (int iGradeIndex = 0; iGradeIndex < lstGradeId.Count; iGradeIndex++)
                    {
                        sb.Append(lstGradeId[iGradeIndex]);
                        if (iGradeIndex != lstGradeId.Count - 1)
                            sb.Append(",");
                    }
                    sb.Append(")");
                }
                sb.Append(" ORDER BY sal_from");
                mCmd1.CommandText = sb.ToString();
                // ExecReader may return null, in which case the method returns the list still set
                // to null.
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    // lst is created only when rows exist, so callers receive null rather than an
                    // empty list when nothing matches.
                    if (dr.HasRows)
                    {
                        lst = new List<DraroTro.BO.Salary.SlabMast>();
                        while (dr.Read())
                        {
                            obj = new DraroTro.BO.Salary.SlabMast();
                            obj.for_col = Convert.ToString(dr["for_col"]);
                            // Conversion.Val parses the leading number of the text and gives 0 for
                            // empty text. A DBNull column, whose ToString is empty, therefore
                            // becomes 0.
                            obj.frmla = Conversion.Val(dr["frmla"].ToString());
                            obj.sal_from = Conversion.Val(dr["sal_from"].ToString());
                            obj.sal_to = Conversion.Val(dr["sal_to"].ToString());
                            obj.calc_on = Convert.ToString(dr["calc_on"]);
                            obj.branch = Convert.ToString(dr["branch"]);
                            obj.febfrmla = Conversion.Val(dr["febfrmla"].ToString());
                            obj.MnthList = Convert.ToString(dr["MnthList"]);
                            obj.frmla_W = Conversion.Val(dr["frmla_W"].ToString());
                            obj.frmla_01 = Conversion.Val(dr["frmla_01"].ToString());
                            obj.frmla_02 = Conversion.Val(dr["frmla_02"].ToString());
                            obj.frmla_03 = Conversion.Val(dr["frmla_03"].ToString());
                            obj.frmla_04 = Conversion.Val(dr["frmla_04"].ToString());
                            obj.frmla_05 = Conversion.Val(dr["frmla_05"].ToString());
                            obj.frmla_06 = Conversion.Val(dr["frmla_06"].ToString());
                            obj.frmla_07 = Conversion.Val(dr["frmla_07"].ToString());
                            obj.frmla_08 = Conversion.Val(dr["frmla_08"].ToString());
                            obj.frmla_09 = Conversion.Val(dr["frmla_09"].ToString());
                            obj.frmla_10 = Conversion.Val(dr["frmla_10"].ToString());
                            obj.frmla_11 = Conversion.Val(dr["frmla_11"].ToString());
                            obj.frmla_12 = Conversion.Val(dr["frmla_12"].ToString());
                            obj.frmla_W_01 = Conversion.Val(dr["frmla_W_01"].ToString());
                            obj.frmla_W_02 = Conversion.Val(dr["frmla_W_02"].ToString());
                            obj.frmla_W_03 = Conversion.Val(dr["frmla_W_03"].ToString());
                            obj.frmla_W_04 = Conversion.Val(dr["frmla_W_04"].ToString());
                            obj.frmla_W_05 = Conversion.Val(dr["frmla_W_05"].ToString());
                            obj.frmla_W_06 = Conversion.Val(dr["frmla_W_06"].ToString());
                            obj.frmla_W_07 = Conversion.Val(dr["frmla_W_07"].ToString());
                            obj.frmla_W_08 = Conversion.Val(dr["frmla_W_08"].ToString());
                            obj.frmla_W_09 = Conversion.Val(dr["frmla_W_09"].ToString());
                            obj.frmla_W_10 = Conversion.Val(dr["frmla_W_10"].ToString());
                            obj.frmla_W_11 = Conversion.Val(dr["frmla_W_11"].ToString());
                            obj.frmla_W_12 = Conversion.Val(dr["frmla_W_12"].ToString());
                            lst.Add(obj);
                        }
                    }
                    dr.Close();
                }
                return lst;
            }
            catch (Exception ex)
            {
                Type t = Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Cannot fetch SlabMast List.", ex, t, SylaTec.ExceptionHandler.ExceptionType.Exception);
                // An exception is logged and reported as null, the same result as no matching
                // rows.
                return null;
            }
            finally
            {
                // Closes the reader if an exception left it open. On the normal path it is already
                // closed, and the IsClosed check skips a second Close.
                if (dr != null)
                {
                    if (!dr.IsClosed) dr.Close();
                }
            }
        }

        /// <summary>
        /// Returns full slab rows, including month, year, state and grade, ordered by State_Id then
        /// GradeId. It returns null when there are no rows or an exception is logged. isSaveMode
        /// selects an exact month match; otherwise every definition up to the month is returned.
        /// Null or empty lists and an empty SlabColumn add no filter.
        /// </summary>
        public List<DraroTro.BO.Salary.SlabMast> GetList(int mnth_year, List<int> lstStateId, List<int> lstGradeId, string SlabColumn = "", bool isSaveMode = false)
        {
            try
            {
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();
                List<DraroTro.BO.Salary.SlabMast> lst = null;
                sb.Append(" SELECT mnth, year_1, mnth_yr, ");
                sb.Append(" frmla, for_col, ");
                sb.Append(" sal_from,sal_to,calc_on, ");
                sb.Append(" branch,febfrmla, ");
                sb.Append(" MnthList,frmla_W,frmla_01,frmla_02, ");
                sb.Append(" frmla_03,frmla_04,frmla_05,frmla_06, ");
                sb.Append(" frmla_07,frmla_08,frmla_09,frmla_10, ");
                sb.Append(" frmla_11,frmla_12, State_ID, GradeId, ");
                sb.Append(" frmla_W_01,frmla_W_02, ");
                sb.Append(" frmla_W_03,frmla_W_04,frmla_W_05,frmla_W_06, ");
                sb.Append(" frmla_W_07,frmla_W_08,frmla_W_09,frmla_W_10, ");
                sb.Append(" frmla_W_11,frmla_W_12 ");
                sb.Append(" FROM slab_mast ");
                sb.Append(" WHERE 1=1 ");
                mCmd1.Parameters.Clear();
                if (mnth_year > 0)
                {
                    // Example: mnth_year 202406 gives mnth_yr = 202406 in save mode, and mnth_yr
                    // <= 202406 otherwise, which also returns older definitions.
                    if (isSaveMode)
                    {
                        sb.Append(" AND mnth_yr = ?");
                    }
                    else
                    {
                        sb.Append(" AND mnth_yr <= ?");
                    }

                    // Bound first because its marker is the first one in the statement.
                    mCmd1.Parameters.Add("@mnth_yr", OleDbType.Integer).Value = mnth_year;
                }
                // Unlike GetDistinctSlabList, an empty list is treated like null here: the Count
                // check skips the IN clause entirely.
                if (lstStateId != null && lstStateId.Count > 0)
                {
                    sb.Append(" AND State_Id IN(");
                    // ConvertToCommaSeperatedString supplies the text placed between the
                    // parentheses, so the ids become part of the statement rather than bound
                    // values.
                    sb.Append(SylaTec.CsharpHelper.ConvertToCommaSeperatedString(lstStateId));
                    sb.Append(")");
                }
                if (lstGradeId != null && lstGradeId.Count > 0)
                {
                    sb.Append(" AND GradeId IN(");
                    sb.Append(SylaTec.CsharpHelper.ConvertToCommaSeperatedString(lstGradeId));
                    sb.Append(")");

                    // When grades are given, rows are narrowed further to the single latest
                    // mnth_yr on or before the requested one. For example, with definitions at
                    // 202304 and 202404 and a request for 202406, only the 202404 rows come back.
                    // That subquery also filters by states when lstStateId is non-empty.
                    sb.Append(" and mnth_yr in (  ");
                    // MAX yields a single value, so the IN test keeps only rows stored under that
                    // one month. It is taken over all rows of the listed grades, regardless of
                    // for_col.
                    sb.Append(" select MAX(mnth_yr) from slab_mast where 1=1 ");
                    if (lstStateId != null && lstStateId.Count > 0)
                        sb.Append(" and State_Id IN ( " + SylaTec.CsharpHelper.ConvertToCommaSeperatedString(lstStateId) + " ) ");
                    sb.Append(" and GradeId in ( " + SylaTec.CsharpHelper.ConvertToCommaSeperatedString(lstGradeId) + " ) ");
                    // This marker is bound to @mnth_yr2 with the same mnth_year. It is present
                    // whenever grades are given, even when mnth_year is zero or less and the outer
                    // month filter was left out.
                    sb.Append(" and mnth_yr <= ? ");
                    sb.Append(" ) ");
                    // Added after @mnth_yr and before @for_col, matching the marker order in the
                    // text: outer month, then subquery month, then column code.
                    mCmd1.Parameters.Add("@mnth_yr2", OleDbType.Integer).Value = mnth_year;
                }
                // Optional column filter. Its marker is always the last one in the statement.
                if (!string.IsNullOrEmpty(SlabColumn))
                {
                    sb.Append(" AND for_col = ? ");
                    mCmd1.Parameters.Add("@for_col", OleDbType.VarChar).Value = SlabColumn;
                }

                sb.Append(" order by State_Id,GradeId");
                mCmd1.CommandText = sb.ToString();
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        lst = new List<DraroTro.BO.Salary.SlabMast>();
                        while (dr.Read())
                        {
                            obj = new DraroTro.BO.Salary.SlabMast();
                            // mnth is read as a number and narrowed to a byte. Convert.ToByte
                            // throws for values above 255, which ends in the catch and a null
                            // result.
                            obj.mnth = Convert.ToByte(Conversion.Val(dr["mnth"].ToString()));
                            obj.year_1 = Convert.ToInt32(Conversion.Val(dr["year_1"].ToString()));
                            obj.mnth_yr = Convert.ToInt32(Conversion.Val(dr["mnth_yr"].ToString()));
                            obj.for_col = Convert.ToString(dr["for_col"]);
                            obj.frmla = Conversion.Val(dr["frmla"].ToString());
                            obj.sal_from = Conversion.Val(dr["sal_from"].ToString());
                            obj.sal_to = Conversion.Val(dr["sal_to"].ToString());
                            obj.calc_on = Convert.ToString(dr["calc_on"]);
                            obj.branch = Convert.ToString(dr["branch"]);
                            obj.febfrmla = Conversion.Val(dr["febfrmla"].ToString());
                            obj.MnthList = Convert.ToString(dr["MnthList"]);
                            obj.frmla_W = Conversion.Val(dr["frmla_W"].ToString());
                            obj.frmla_01 = Conversion.Val(dr["frmla_01"].ToString());
                            obj.frmla_02 = Conversion.Val(dr["frmla_02"].ToString());
                            obj.frmla_03 = Conversion.Val(dr["frmla_03"].ToString());
                            obj.frmla_04 = Conversion.Val(dr["frmla_04"].ToString());
                            obj.frmla_05 = Conversion.Val(dr["frmla_05"].ToString());
                            obj.frmla_06 = Conversion.Val(dr["frmla_06"].ToString());
                            obj.frmla_07 = Conversion.Val(dr["frmla_07"].ToString());
                            obj.frmla_08 = Conversion.Val(dr["frmla_08"].ToString());
                            obj.frmla_09 = Conversion.Val(dr["frmla_09"].ToString());
                            obj.frmla_10 = Conversion.Val(dr["frmla_10"].ToString());
                            obj.frmla_11 = Conversion.Val(dr["frmla_11"].ToString());
                            obj.frmla_12 = Conversion.Val(dr["frmla_12"].ToString());
                            // State and grade ids go into the nested objState and objGrade objects
                            // of the new SlabMast.
                            obj.objState.State_ID = Convert.ToInt32(Conversion.Val(dr["State_ID"].ToString()));
                            obj.objGrade.GradeId = Convert.ToInt32(Conversion.Val(dr["GradeId"].ToString()));
                            obj.frmla_W_01 = Conversion.Val(dr["frmla_W_01"].ToString());
                            obj.frmla_W_02 = Conversion.Val(dr["frmla_W_02"].ToString());
                            obj.frmla_W_03 = Conversion.Val(dr["frmla_W_03"].ToString());
                            obj.frmla_W_04 = Conversion.Val(dr["frmla_W_04"].ToString());
                            obj.frmla_W_05 = Conversion.Val(dr["frmla_W_05"].ToString());
                            obj.frmla_W_06 = Conversion.Val(dr["frmla_W_06"].ToString());
                            obj.frmla_W_07 = Conversion.Val(dr["frmla_W_07"].ToString());
                            obj.frmla_W_08 = Conversion.Val(dr["frmla_W_08"].ToString());
                            obj.frmla_W_09 = Conversion.Val(dr["frmla_W_09"].ToString());
                            obj.frmla_W_10 = Conversion.Val(dr["frmla_W_10"].ToString());
                            obj.frmla_W_11 = Conversion.Val(dr["frmla_W_11"].ToString());
                            obj.frmla_W_12 = Conversion.Val(dr["frmla_W_12"].ToString());
                            lst.Add(obj);
                        }
                    }
                    dr.Close();
                }
                return lst;
            }
            catch (Exception ex)
            {
                Type t = Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Cannot fetch SlabMast List.", ex, t, SylaTec.ExceptionHandler.ExceptionType.Exception);
                return null;
            }
            finally
            {
                if (dr != null)
                {
                    if (!dr.IsClosed) dr.Close();
                }
            }
        }

        /// <summary>
        /// Convenience overload with no state, grade or column filter. The grade subquery is never
        /// added, and only the month rule chosen by isSaveMode applies.
        /// </summary>
        public List<DraroTro.BO.Salary.SlabMast> GetList(int mnth_year, bool isSaveMode = false)
        {
            return GetList(mnth_year, null, null, null, isSaveMode);
        }

        /// <summary>
        /// Fetches one slab by the mnth column alone. When several rows share that value, only the
        /// first row the database returns is read. When none match, or an exception is logged, the
        /// result is null.
        /// </summary>
        public DraroTro.BO.Salary.SlabMast GetItem(int mnth)
        {
            try
            {
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();
                // Reset so the method returns null, rather than the previous call's object, when
                // no row is found.
                obj = null;
                sb.Append(" SELECT  ");
                sb.Append(" year_1,for_col,frmla, ");
                sb.Append(" sal_from,sal_to,gr_code,calc_on, ");
                sb.Append(" mnth_yr,branch,febfrmla,State_ID, ");
                sb.Append(" MnthList,frmla_W,frmla_01,frmla_02, ");
                sb.Append(" frmla_03,frmla_04,frmla_05,frmla_06, ");
                sb.Append(" frmla_07,frmla_08,frmla_09,frmla_10, ");
                sb.Append(" frmla_11,frmla_12,GradeId, ");
                sb.Append(" frmla_W_01,frmla_W_02, ");
                sb.Append(" frmla_W_03,frmla_W_04,frmla_W_05,frmla_W_06, ");
                sb.Append(" frmla_W_07,frmla_W_08,frmla_W_09,frmla_W_10, ");
                sb.Append(" frmla_W_11,frmla_W_12 ");
                sb.Append(" FROM slab_mast ");
                sb.Append(" WHERE mnth = ? ");
                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@mnth", OleDbType.TinyInt).Value = mnth;
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        // Read moves to the first row; any later rows stay unread and are
                        // discarded by Close.
                        dr.Read();
                        obj = new DraroTro.BO.Salary.SlabMast();
                        obj.year_1 = Convert.ToInt32(Conversion.Val(dr["year_1"].ToString()));
                        obj.for_col = Convert.ToString(dr["for_col"]);
                        obj.frmla = Conversion.Val(dr["frmla"].ToString());
                        obj.sal_from = Conversion.Val(dr["sal_from"].ToString());
                        obj.sal_to = Conversion.Val(dr["sal_to"].ToString());
                        // gr_code fills objGrade.grade and GradeId fills objGrade.GradeId, the
                        // same pair that Save writes.
                        obj.objGrade.grade = Convert.ToString(dr["gr_code"]);
                        obj.calc_on = Convert.ToString(dr["calc_on"]);
                        obj.mnth_yr = Convert.ToInt32(Conversion.Val(dr["mnth_yr"].ToString()));
                        obj.branch = Convert.ToString(dr["branch"]);
                        obj.febfrmla = Conversion.Val(dr["febfrmla"].ToString());
                        obj.objState.State_ID = Convert.ToInt32(Conversion.Val(dr["State_ID"].ToString()));
                        obj.MnthList = Convert.ToString(dr["MnthList"]);
                        obj.frmla_W = Conversion.Val(dr["frmla_W"].ToString());
                        obj.frmla_01 = Conversion.Val(dr["frmla_01"].ToString());
                        obj.frmla_02 = Conversion.Val(dr["frmla_02"].ToString());
                        obj.frmla_03 = Conversion.Val(dr["frmla_03"].ToString());
                        obj.frmla_04 = Conversion.Val(dr["frmla_04"].ToString());
                        obj.frmla_05 = Conversion.Val(dr["frmla_05"].ToString());
                        obj.frmla_06 = Conversion.Val(dr["frmla_06"].ToString());
                        obj.frmla_07 = Conversion.Val(dr["frmla_07"].ToString());
                        obj.frmla_08 = Conversion.Val(dr["frmla_08"].ToString());
                        obj.frmla_09 = Conversion.Val(dr["frmla_09"].ToString());
                        obj.frmla_10 = Conversion.Val(dr["frmla_10"].ToString());
                        obj.frmla_11 = Conversion.Val(dr["frmla_11"].ToString());
                        obj.frmla_12 = Conversion.Val(dr["frmla_12"].ToString());
                        obj.objGrade.GradeId = Convert.ToInt32(Conversion.Val(dr["GradeId"].ToString()));
                        obj.mnth = Convert.ToByte(Conversion.Val(dr["mnth"].ToString()));
                        //---Frmla_w
                        obj.frmla_W_01 = Conversion.Val(dr["frmla_W_01"].ToString());
                        obj.frmla_W_02 = Conversion.Val(dr["frmla_W_02"].ToString());
                        obj.frmla_W_03 = Conversion.Val(dr["frmla_W_03"].ToString());
                        obj.frmla_W_04 = Conversion.Val(dr["frmla_W_04"].ToString());
                        obj.frmla_W_05 = Conversion.Val(dr["frmla_W_05"].ToString());
                        obj.frmla_W_06 = Conversion.Val(dr["frmla_W_06"].ToString());
                        obj.frmla_W_07 = Conversion.Val(dr["frmla_W_07"].ToString());
                        obj.frmla_W_08 = Conversion.Val(dr["frmla_W_08"].ToString());
                        obj.frmla_W_09 = Conversion.Val(dr["frmla_W_09"].ToString());
                        obj.frmla_W_10 = Conversion.Val(dr["frmla_W_10"].ToString());
                        obj.frmla_W_11 = Conversion.Val(dr["frmla_W_11"].ToString());
                        obj.frmla_W_12 = Conversion.Val(dr["frmla_W_12"].ToString());
                    }
                    dr.Close();
                }
                return obj;
            }
            catch (Exception ex)
            {
                Type t = Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Cannot fetch SlabMast.", ex, t, SylaTec.ExceptionHandler.ExceptionType.Exception);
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

        //Checks whether data exist or not
        public bool CheckDataExist(DraroTro.BO.Salary.SlabMast obj)
        {
            // Reports whether a row exists with the same five key columns that Save's update uses.
            // It returns false when the reader is null, when no rows come back, or after logging
            // an exception.
            try
            {
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();
                // Only for_col is selected because only the presence of a row matters.
                sb.Append(" SELECT for_col ");
                sb.Append(" FROM slab_mast ");
                sb.Append(" WHERE for_col = ? AND sal_from=? AND ");
                sb.Append(" gradeId=? AND mnth_yr = ? AND State_ID=?");
                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@for_col", OleDbType.VarChar).Value = obj.for_col;
                // sal_from is bound as Double, so the stored value must equal obj.sal_from exactly
                // to match: 10000 and 10000.01 are different keys.
                mCmd1.Parameters.Add("@sal_from", OleDbType.Double).Value = obj.sal_from;
                mCmd1.Parameters.Add("@gradeId", OleDbType.Integer).Value = obj.objGrade.GradeId;
                mCmd1.Parameters.Add("@mnth_yr", OleDbType.Integer).Value = obj.mnth_yr;
                mCmd1.Parameters.Add("@State_ID", OleDbType.Integer).Value = obj.objState.State_ID;
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        dr.Close();
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }

            }
            catch (Exception ex)
            {
                Type t = Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Cannot CheckDataExist in SlabMast.", ex, t, SylaTec.ExceptionHandler.ExceptionType.Exception);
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
                // Leaves the shared builder empty. Save depends on this: this method replaced sb
                // with its own builder, and Save appends its statement to that same field after
                // the check returns.
                sb.Clear();
            }

        }

        /// <summary>
        /// Computes an employee's slab amount for one column, grade, state and month. It finds the
        /// latest slab month not after mnthYear whose SlabGroupMaster entry lists this grade, then
        /// reads that slab's calc_on name. It sums that column in suplimen for the employee and
        /// month, adds a cell value from sp, and returns the base formula plus that month's formula
        /// of the matching salary band. The result is 0 when a step finds nothing or an exception
        /// is logged.
        /// </summary>
        public double CalculateSlabValue(dynamic sp, string colCode, int gradeId, int stateId, int mnthYear, int emp_code, string gender, byte fillWithSalStrct = 0, byte PTaxArrers = 1)
        {
            double amt = 0;
            string CalcOn = "";
            double calcOnAmt = 0;
            try
            {
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();
                sb.Append(" SELECT max(mnth_yr) as MaxVal ");
                sb.Append(" FROM slab_mast ");
                // STRING_SPLIT and OUTER APPLY are SQL Server constructs. Each group row is
                // expanded into one row per comma-separated grade id and state id, and the WHERE
                // clause keeps only expansions whose grade value equals gradeId.
                sb.Append(" INNER JOIN SlabGroupMaster ON SlabGroupMaster.for_col = slab_mast.for_col AND SlabGroupMaster.mnth_year = slab_mast.mnth_yr ");
                sb.Append(" OUTER APPLY STRING_SPLIT(ISNULL(SlabGroupMaster.GradeIds,''), ',') GradeIds ");
                sb.Append(" OUTER APPLY STRING_SPLIT(ISNULL(SlabGroupMaster.StateIds,''), ',') StateIds ");
                // Five markers, bound in this order: column code, grade, state, month limit, and
                // gradeId again for the split grade value.
                sb.Append(" WHERE slab_mast.for_col = ? AND gradeId=? AND State_ID = ? AND mnth_yr <= ? AND  GradeIds.value = ? ");
                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@for_col", OleDbType.VarChar).Value = colCode;
                mCmd1.Parameters.Add("@gradeId", OleDbType.Integer).Value = gradeId;
                mCmd1.Parameters.Add("@stateId", OleDbType.Integer).Value = stateId;
                mCmd1.Parameters.Add("@mnthYear", OleDbType.Integer).Value = mnthYear;
                mCmd1.Parameters.Add("@gradeValue", OleDbType.Integer).Value = gradeId;
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        dr.Read();
                        // MAX over no matching rows still returns one row holding NULL, whose text
                        // is empty. Conversion.Val turns it into 0, so the following queries look
                        // for mnth_yr = 0.
                        int maxMthYr = Convert.ToInt32(Conversion.Val(dr["MaxVal"].ToString()));
                        dr.Close();
                        sb.Clear();
                        // Reads calc_on from the slab at that latest month. When several band rows
                        // exist there, the first one's value is used.
                        sb.Append(" SELECT calc_on ");
                        sb.Append(" FROM slab_mast ");
                        sb.Append(" WHERE for_col = ? AND gradeId = ? AND State_ID = ? AND mnth_yr = ? ");
                        mCmd1.CommandText = sb.ToString();
                        mCmd1.Parameters.Clear();
                        mCmd1.Parameters.Add("@for_col", OleDbType.VarChar).Value = colCode;
                        mCmd1.Parameters.Add("@gradeId", OleDbType.Integer).Value = gradeId;
                        mCmd1.Parameters.Add("@stateId", OleDbType.Integer).Value = stateId;
                        mCmd1.Parameters.Add("@mnthYear", OleDbType.Integer).Value = maxMthYr;
                        dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                        if (dr != null)
                        {
                            if (dr.HasRows)
                            {
                                dr.Read();
                                CalcOn = Convert.ToString(dr["calc_on"]);
                            }
                            dr.Close();
                        }
                        // calc_on is placed into later SQL as a column name, so it is used only
                        // when IsColumnName accepts it. Otherwise the remaining queries are
                        // skipped and the method returns 0.
                        if (CalcOn != "" && IsColumnName(CalcOn))
                        {
                            sb.Clear();
                            // Sums the calc_on column over the employee's suplimen rows paid in
                            // mnthYear. SUM over no rows gives NULL, which Conversion.Val reads as
                            // 0.
                            sb.Append(" SELECT SUM(");
                            sb.Append(CalcOn);
                            sb.Append(") AS mTotal FROM suplimen ");
                            sb.Append(" WHERE emp_code = ? and PaidIn = ? ");
                            sb.Append(" and (SupType = 'S' ");
                            // With the default PTaxArrers of 1, only SupType 'S' rows count; any
                            // other value also includes 'A' rows.
                            if (PTaxArrers != 1)
                            {
                                sb.Append(" or SupType = 'A' ");
                            }
                            sb.Append(") ");
                            mCmd1.CommandText = sb.ToString();
                            mCmd1.Parameters.Clear();
                            mCmd1.Parameters.Add("@emp_code", OleDbType.Integer).Value = emp_code;
                            // PaidIn is matched against the requested mnthYear, not against the
                            // slab month found above.
                            mCmd1.Parameters.Add("@mnthYear", OleDbType.Integer).Value = mnthYear;
                            dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                            if (dr != null)
                            {
                                if (dr.HasRows)
                                {
                                    dr.Read();
                                    calcOnAmt = Convert.ToDouble(Conversion.Val(dr["mTotal"].ToString()));
                                }
                                dr.Close();
                            }
                            // calc_on is split into a leading letter and a number. For a5, the
                            // letter a selects table index 1, and the number gives index 4 because
                            // one is subtracted. The letters d and v give 3 and 5; any other
                            // letter leaves 0. A remainder that is not an integer, as in ab, makes
                            // Convert.ToInt32 throw, and the catch returns 0.
                            string varFirstChar = CalcOn.Substring(0, 1);
                            int CalcOnLastNumber = Convert.ToInt32(CalcOn.Substring(1)) - 1;
                            int VarCalTablename = 0;
                            if (varFirstChar == "a")
                                VarCalTablename = 1;
                            else if (varFirstChar == "d")
                                VarCalTablename = 3;
                            else if (varFirstChar == "v")
                                VarCalTablename = 5;
                            // Adds the value that SpreadFunctions.GetCellValue returns for sp at
                            // those two indexes to the suplimen total, giving the amount that is
                            // matched against the bands.
                            calcOnAmt = calcOnAmt + SylaTec.SpreadFunctions.GetCellValue<double>(sp, CalcOnLastNumber, VarCalTablename);
                            sb.Clear();
                            sb.Append(" SELECT calc_on, Frmla, StateMast.State_name, ");
                            sb.Append(" MnthList,frmla_W,frmla_01,frmla_02, ");
                            sb.Append(" frmla_03,frmla_04,frmla_05,frmla_06, ");
                            sb.Append(" frmla_07,frmla_08,frmla_09,frmla_10, ");
                            sb.Append(" frmla_11,frmla_12,GradeId, ");
                            sb.Append(" frmla_W_01,frmla_W_02, ");
                            sb.Append(" frmla_W_03,frmla_W_04,frmla_W_05,frmla_W_06, ");
                            sb.Append(" frmla_W_07,frmla_W_08,frmla_W_09,frmla_W_10, ");
                            sb.Append(" frmla_W_11,frmla_W_12 ");
                            sb.Append(" FROM slab_mast, statemast ");
                            sb.Append(" WHERE (slab_mast.State_ID = StateMast.State_ID) and for_col = ? AND gradeId = ? AND slab_mast.State_ID = ? AND mnth_yr = ? ");
                            // The band match is inclusive at both ends: with an amount of 15000, a
                            // band with sal_from 10000 and sal_to 15000 qualifies. The amount is
                            // bound twice as Currency, once per marker, and if bands overlap the
                            // first returned row is used.
                            sb.Append(" AND sal_from <= ? AND sal_to >= ? ");
                            mCmd1.CommandText = sb.ToString();
                            mCmd1.Parameters.Clear();
                            mCmd1.Parameters.Add("@for_col", OleDbType.VarChar).Value = colCode;
                            mCmd1.Parameters.Add("@gradeId", OleDbType.Integer).Value = gradeId;
                            mCmd1.Parameters.Add("@stateId", OleDbType.Integer).Value = stateId;
                            mCmd1.Parameters.Add("@mnthYear", OleDbType.Integer).Value = maxMthYr;
                            mCmd1.Parameters.Add("@sal_from", OleDbType.Currency).Value = calcOnAmt;
                            mCmd1.Parameters.Add("@sal_to", OleDbType.Currency).Value = calcOnAmt;
                            dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                            if (dr != null)
                            {
                                if (dr.HasRows)
                                {
                                    dr.Read();
                                    // Gender F selects the women's columns. The month column comes
                                    // from digits five and six of mnthYear: 202406 reads
                                    // frmla_W_06 or frmla_06 and adds it to the base frmla_W or
                                    // Frmla. A mnthYear with fewer than six digits makes Substring
                                    // throw, and the catch returns 0.
                                    if (gender == "F")
                                    {
                                        amt = Conversion.Val(dr["Frmla_W"].ToString()) + Conversion.Val(dr["frmla_W_" + mnthYear.ToString().Substring(4, 2)].ToString());
                                    }
                                    else
                                    {
                                        amt = Conversion.Val(dr["Frmla"].ToString()) + Conversion.Val(dr["frmla_" + mnthYear.ToString().Substring(4, 2)].ToString());
                                    }
                                }
                                dr.Close();
                            }
                        }
                    }
                    else
                        return amt;
                }
                else
                    return amt;
                // Reached with amt still 0 when calc_on was empty or rejected, or when no band
                // matched.
                return amt;
            }
            catch (Exception ex)
            {
                Type t = Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Cannot CheckDataExist in SlabMast.", ex, t, SylaTec.ExceptionHandler.ExceptionType.Exception);
                return amt;
            }
            finally
            {
                if (dr != null)
                {
                    if (!dr.IsClosed) dr.Close();
                }
            }

        }

        /// <summary>
        /// Computes a slab amount for one column, grade, state and month from the employee's pay
        /// record. It takes the latest slab month not after mnthYear for these keys and reads its
        /// calc_on column name. It fetches that column from EmpPayHis for mnthYear or from EmpPay,
        /// then returns the base formula plus the mnthYear month's formula of the band containing
        /// the amount. Unlike the overload above, the band lookup runs even when calc_on cannot be
        /// used.
        /// </summary>
        public double CalculateSlabValue(string colCode, int gradeId, int stateId, int mnthYear, int emp_code, string gender, bool asPerSalaryStructHistrory)
        {
            double amt = 0;
            string CalcOn = "";
            double calcOnAmt = 0;

            try
            {
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();
                sb.Append(" SELECT max(mnth_yr) as MaxVal ");
                sb.Append(" FROM slab_mast ");
                // Four markers, bound as column code, grade, state, then the month limit.
                sb.Append(" WHERE for_col = ? AND gradeId=? AND State_ID = ? AND mnth_yr <= ? ");
                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@for_col", OleDbType.VarChar).Value = colCode;
                mCmd1.Parameters.Add("@gradeId", OleDbType.Integer).Value = gradeId;
                mCmd1.Parameters.Add("@stateId", OleDbType.Integer).Value = stateId;
                mCmd1.Parameters.Add("@mnthYear", OleDbType.Integer).Value = mnthYear;
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        dr.Read();
                        // As in the overload above, a missing slab gives a NULL MAX, which is read
                        // as 0.
                        int maxMthYr = Convert.ToInt32(Conversion.Val(dr["MaxVal"].ToString()));
                        dr.Close();
                        sb.Clear();
                        sb.Append(" SELECT calc_on ");
                        sb.Append(" FROM slab_mast ");
                        sb.Append(" WHERE for_col = ? AND gradeId = ? AND State_ID = ? AND mnth_yr = ? ");
                        mCmd1.CommandText = sb.ToString();
                        mCmd1.Parameters.Clear();
                        mCmd1.Parameters.Add("@for_col", OleDbType.VarChar).Value = colCode;
                        mCmd1.Parameters.Add("@gradeId", OleDbType.Integer).Value = gradeId;
                        mCmd1.Parameters.Add("@stateId", OleDbType.Integer).Value = stateId;
                        mCmd1.Parameters.Add("@mnthYear", OleDbType.Integer).Value = maxMthYr;
                        dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                        if (dr != null)
                        {
                            if (dr.HasRows)
                            {
                                dr.Read();
                                CalcOn = Convert.ToString(dr["calc_on"]);
                            }
                            dr.Close();
                        }
                        // When calc_on is empty or fails IsColumnName, calcOnAmt stays 0, and the
                        // band query below matches a band whose sal_from is at most 0 and sal_to
                        // at least 0.
                        if (CalcOn != "" && IsColumnName(CalcOn))
                        {
                            sb.Clear();
                            mCmd1.Parameters.Clear();
                            mCmd1.Parameters.Add("@emp_code", OleDbType.Integer).Value = emp_code;
                            // With asPerSalaryStructHistrory set, the amount comes from the
                            // history row for exactly mnthYear and needs a second bound parameter.
                            // Otherwise it comes from EmpPay, keyed only by emp_code. @emp_code is
                            // added first because its marker comes first in both forms.
                            if (asPerSalaryStructHistrory)
                            {
                                sb.Append(" SELECT ");
                                sb.Append(CalcOn);
                                sb.Append(" as amt FROM EmpPayHis ");
                                sb.Append(" WHERE emp_code = ? AND mnth_year = ? ");
                                mCmd1.Parameters.Add("@mnthYear", OleDbType.Integer).Value = mnthYear;
                            }
                            else
                            {
                                sb.Append(" SELECT ");
                                sb.Append(CalcOn);
                                sb.Append(" as amt FROM EmpPay ");
                                sb.Append(" WHERE emp_code = ?");
                            }
                            mCmd1.CommandText = sb.ToString();
                            dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                            if (dr != null)
                            {
                                if (dr.HasRows)
                                {
                                    dr.Read();
                                    // Only the first row's value is used; no row leaves calcOnAmt
                                    // at 0.
                                    calcOnAmt = Convert.ToDouble(Conversion.Val(dr["amt"]));
                                }
                                dr.Close();
                            }
                        }
                        sb.Clear();
                        sb.Append(" SELECT calc_on, Frmla, StateMast.State_name, ");
                        sb.Append(" MnthList,frmla_W,frmla_01,frmla_02, ");
                        sb.Append(" frmla_03,frmla_04,frmla_05,frmla_06, ");
                        sb.Append(" frmla_07,frmla_08,frmla_09,frmla_10, ");
                        sb.Append(" frmla_11,frmla_12,GradeId, ");
                        sb.Append(" frmla_W_01,frmla_W_02, ");
                        sb.Append(" frmla_W_03,frmla_W_04,frmla_W_05,frmla_W_06, ");
                        sb.Append(" frmla_W_07,frmla_W_08,frmla_W_09,frmla_W_10, ");
                        sb.Append(" frmla_W_11,frmla_W_12 ");
                        sb.Append(" FROM slab_mast, statemast ");
                        sb.Append(" WHERE (slab_mast.State_ID = StateMast.State_ID) and for_col = ? AND gradeId = ? AND slab_mast.State_ID = ? AND mnth_yr = ? ");
                        // Same inclusive band match as above, against the slab month found first
                        // rather than mnthYear.
                        sb.Append(" AND sal_from <= ? AND sal_to >= ? ");
                        mCmd1.CommandText = sb.ToString();
                        mCmd1.Parameters.Clear();
                        mCmd1.Parameters.Add("@for_col", OleDbType.VarChar).Value = colCode;
                        mCmd1.Parameters.Add("@gradeId", OleDbType.Integer).Value = gradeId;
                        mCmd1.Parameters.Add("@stateId", OleDbType.Integer).Value = stateId;
                        mCmd1.Parameters.Add("@mnthYear", OleDbType.Integer).Value = maxMthYr;
                        mCmd1.Parameters.Add("@sal_from", OleDbType.Currency).Value = calcOnAmt;
                        mCmd1.Parameters.Add("@sal_to", OleDbType.Currency).Value = calcOnAmt;
                        dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                        if (dr != null)
                        {
                            if (dr.HasRows)
                            {
                                dr.Read();
                                if (gender == "F")
                                {
                                    // The result is the base formula plus the month-specific
                                    // formula. For example, Frmla 200 and frmla_03 100 with
                                    // mnthYear 202403 give 300.
                                    amt = Conversion.Val(dr["Frmla_W"].ToString()) + Conversion.Val(dr["frmla_W_" + mnthYear.ToString().Substring(4, 2)].ToString());
                                }
                                else
                                {
                                    amt = Conversion.Val(dr["Frmla"].ToString()) + Conversion.Val(dr["frmla_" + mnthYear.ToString().Substring(4, 2)].ToString());
                                }
                            }
                            dr.Close();
                        }
                    }
                }
                // Returns 0 when no band matched; a null reader at any step also falls through to
                // this line.
                return amt;
            }
            catch (Exception ex)
            {
                Type t = Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Cannot CheckDataExist in SlabMast.", ex, t, SylaTec.ExceptionHandler.ExceptionType.Exception);
                return amt;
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
        /// Computes an employee's slab amount for one column code and reports extra values through
        /// ref parameters: the slab month used, the sum of the twelve month formulas, the formula
        /// for the last processed month, and a projected total over the remaining months. Grade and
        /// state come from the employee's empinfo and branch rows rather than from arguments. The
        /// ref values are written only on paths that find data, so otherwise callers keep their own
        /// prior values.
        /// </summary>
        public double CalculateSlabValue(DraroTro.BO.Employee objEmp, int mnthYear, bool asPerSalaryStructHistrory, int lastProcessMnth, ref double lastProcessMnthSlabValue, ref double febAmt, ref int latestSlabYr, ref double ProjectedMnthTotal, string colFor)
        {
            double amt = 0;
            string CalcOn = "";
            double calcOnAmt = 0;
            try
            {
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();
                // Joins slab_mast to the employee through the branch's state and the employee's
                // grade. Grouping by calc_on and sorting by MaxVal descending puts first the
                // calc_on whose latest month is newest. With GROUP BY, no match means no row at
                // all, so the method returns 0 and leaves every ref value untouched.
                sb.Append(" SELECT max(slab_mast.mnth_yr) as MaxVal, calc_on ");
                sb.Append(" FROM slab_mast,empinfo,empbranch where ");
                sb.Append(" (slab_mast.State_ID=empbranch.State_ID)");
                sb.Append(" and (empbranch.branchid = empinfo.branchid)");
                sb.Append(" and (slab_mast.gradeid = empinfo.gradeid)");
                sb.Append(" and empinfo.emp_code=? and mnth_yr<=? ");

                sb.Append(" and for_col = ? ");


                sb.Append(" group by calc_on ");
                sb.Append(" ORDER BY MaxVal DESC ");
                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();
                // emp_code is bound as VarChar here and in the band query, but as Integer in the
                // pay lookup. Marker order is emp_code, month limit, column code.
                mCmd1.Parameters.Add("@emp_code", OleDbType.VarChar).Value = objEmp.emp_code;
                mCmd1.Parameters.Add("@mnth_yr", OleDbType.Integer).Value = mnthYear;
                mCmd1.Parameters.Add("@col_for", OleDbType.VarChar).Value = colFor;
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        dr.Read();
                        // latestSlabYr is set here, before any band is found, so the caller
                        // receives it even when the later band query matches nothing.
                        latestSlabYr = Convert.ToInt32(Microsoft.VisualBasic.Conversion.Val(dr["MaxVal"].ToString()));
                        CalcOn = Convert.ToString(dr["calc_on"]);
                        dr.Close();
                        if (CalcOn != "" && IsColumnName(CalcOn))
                        {
                            sb.Clear();
                            mCmd1.Parameters.Clear();
                            mCmd1.Parameters.Add("@emp_code", OleDbType.Integer).Value = objEmp.emp_code;
                            // The pay lookup mirrors the overload above: the history row for
                            // mnthYear, or the current EmpPay row.
                            if (asPerSalaryStructHistrory)
                            {
                                sb.Append(" SELECT ");
                                sb.Append(CalcOn);
                                sb.Append(" as amt FROM EmpPayHis ");
                                sb.Append(" WHERE emp_code = ? AND mnth_year = ? ");
                                mCmd1.Parameters.Add("@mnthYear", OleDbType.Integer).Value = mnthYear;
                            }
                            else
                            {
                                sb.Append(" SELECT ");
                                sb.Append(CalcOn);
                                sb.Append(" as amt FROM EmpPay ");
                                sb.Append(" WHERE emp_code = ?");
                            }
                            mCmd1.CommandText = sb.ToString();
                            dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                            if (dr != null)
                            {
                                if (dr.HasRows)
                                {
                                    dr.Read();
                                    calcOnAmt = Convert.ToDouble(Conversion.Val(dr["amt"]));
                                }
                                dr.Close();
                            }
                        }
                        // The band query reuses the shared builder and command after the pay
                        // lookup. calcOnAmt is still 0 if calc_on was empty or rejected.
                        sb.Clear();
                        sb.Append(" SELECT calc_on, Frmla, StateMast.State_name,");
                        sb.Append(" MnthList,frmla_W,frmla_01,frmla_02, ");
                        sb.Append(" frmla_03,frmla_04,frmla_05,frmla_06, ");
                        sb.Append(" frmla_07,frmla_08,frmla_09,frmla_10, ");
                        sb.Append(" frmla_11,frmla_12,slab_mast.gradeid, ");
                        // febAmt and febAmt_W are computed in SQL as the sum of all twelve monthly
                        // formula columns of the matching band.
                        sb.Append("(frmla_01 + frmla_02 + frmla_03 + frmla_04 + frmla_05 + frmla_06  + frmla_07 + frmla_08 + frmla_09 + frmla_10 + frmla_11 + frmla_12) as febAmt, ");
                        sb.Append("(frmla_W_01 + frmla_W_02 + frmla_W_03 + frmla_W_04 + frmla_W_05 + frmla_W_06  + frmla_W_07 + frmla_W_08 + frmla_W_09 + frmla_W_10 + frmla_W_11 + frmla_W_12) as febAmt_W ");
                        // A lastProcessMnth of 0 yields constant zero columns. Otherwise the
                        // digits after the fourth pick the month columns: 202405 selects frmla_05
                        // and frmla_W_05.
                        if (lastProcessMnth == 0)
                        {
                            sb.Append(", 0 lastProcessMonthSlab ");
                            sb.Append(", 0 lastProcessMonthSlab_W ");
                        }
                        else
                        {
                            sb.Append(", frmla_" + lastProcessMnth.ToString().Substring(4) + " lastProcessMonthSlab ");
                            sb.Append(", frmla_W_" + lastProcessMnth.ToString().Substring(4) + " lastProcessMonthSlab_W ");
                        }

                        // The expression starts as the literal 0 and gathers + frmla_MM terms for
                        // the remaining months of the April to March cycle. It stays 0 when
                        // mnthYear is 0 or equals lastProcessMnth.
                        string FrmlaAmt_GrandTotal = " 0 ";
                        if (mnthYear != 0)
                        {
                            //mnthYear =  March 2016 = 201603
                            // January, February, March = 01, 02, 03
                            int ComputingMonth;
                            // Takes the month number from the digits after the fourth: 202406
                            // gives 6.
                            ComputingMonth = Convert.ToInt32(mnthYear.ToString().Substring(4));
                            int mnthYearMonth = ComputingMonth;
                            if (mnthYear != lastProcessMnth)
                            {
                                // For months 4 to 12 the loop adds the requested month through
                                // December: 202406 adds frmla_06 to frmla_12, seven terms, and
                                // ComputingMonth then wraps to 1. The January to March checks
                                // below then fail because mnthYearMonth is above 3, so those
                                // months are not added.
                                if (ComputingMonth > 3 && ComputingMonth <= 12)
                                    for (int i = ComputingMonth; i <= 12; i++)
                                    {
                                        FrmlaAmt_GrandTotal += ComputingMonth > 9 ? string.Format(" + frmla_{0} ", ComputingMonth) : string.Format(" + frmla_0{0} ", ComputingMonth);
                                        ComputingMonth++;
                                        if (ComputingMonth > 12) ComputingMonth = 1;
                                    }
                                // For months 1 to 3 the loop above is skipped, and the terms run
                                // from the requested month to March. 202401 gives frmla_01 +
                                // frmla_02 + frmla_03, 202402 gives frmla_02 + frmla_03, and
                                // 202403 gives frmla_03 only.
                                if (ComputingMonth == 1 && mnthYearMonth <= 1)
                                {
                                    FrmlaAmt_GrandTotal += string.Format(" + frmla_0{0} ", ComputingMonth);
                                    ComputingMonth++;
                                }
                                if (ComputingMonth == 2 && mnthYearMonth <= 2)
                                {
                                    FrmlaAmt_GrandTotal += string.Format(" + frmla_0{0} ", ComputingMonth);
                                    ComputingMonth++;
                                }
                                if (ComputingMonth == 3 && mnthYearMonth <= 3)
                                    FrmlaAmt_GrandTotal += string.Format(" + frmla_0{0} ", ComputingMonth);
                            }
                        }
                        // The same expression is evaluated twice, the second time with every
                        // frmla_ turned into frmla_W_, giving the men's and women's projected
                        // totals as separate columns.
                        sb.Append(" ,(" + FrmlaAmt_GrandTotal + ") ProjectedMnthTotal ");
                        sb.Append(" ,(" + FrmlaAmt_GrandTotal.Replace("frmla_", "frmla_W_") + ") ProjectedMnthTotal_W ");
                        sb.Append(" FROM slab_mast,empinfo,empbranch, statemast where ");
                        sb.Append(" (slab_mast.State_ID=empbranch.State_ID)");
                        sb.Append(" and (empbranch.branchid = empinfo.branchid)");
                        sb.Append(" and (slab_mast.gradeid = empinfo.gradeid)");
                        sb.Append(" and (empbranch.State_ID = StateMast.State_ID)");
                        // Markers are bound in this order: employee, the amount twice for the
                        // inclusive band, the slab month found first, then the column code.
                        sb.Append(" and empinfo.emp_code =? and sal_from <= ? and sal_to>= ? and mnth_yr=? ");
                        sb.Append(" and for_col = ? ");
                        mCmd1.CommandText = sb.ToString();
                        mCmd1.Parameters.Clear();
                        mCmd1.Parameters.Add("@emp_code", OleDbType.VarChar).Value = objEmp.emp_code;
                        mCmd1.Parameters.Add("@sal_from", OleDbType.Currency).Value = calcOnAmt;
                        mCmd1.Parameters.Add("@sal_to", OleDbType.Currency).Value = calcOnAmt;
                        mCmd1.Parameters.Add("@mnth_yr", OleDbType.Integer).Value = latestSlabYr;
                        mCmd1.Parameters.Add("@col_for", OleDbType.VarChar).Value = colFor;
                        dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                        if (dr != null)
                        {
                            if (dr.HasRows)
                            {
                                dr.Read();
                                // Employee sex F selects the _W columns for all four results. amt
                                // here is the base formula only, without a month column.
                                if (objEmp.sex == "F")
                                {
                                    amt = Conversion.Val(dr["Frmla_W"].ToString());
                                    febAmt = Conversion.Val(dr["febAmt_W"].ToString());
                                    lastProcessMnthSlabValue = Conversion.Val(dr["lastProcessMonthSlab_W"]);

                                    ProjectedMnthTotal = Conversion.Val(dr["ProjectedMnthTotal_W"].ToString());
                                }
                                else
                                {
                                    amt = Conversion.Val(dr["Frmla"].ToString());
                                    febAmt = Conversion.Val(dr["febAmt"].ToString());
                                    lastProcessMnthSlabValue = Conversion.Val(dr["lastProcessMonthSlab"]);

                                    ProjectedMnthTotal = Conversion.Val(dr["ProjectedMnthTotal"].ToString());
                                }
                            }
                            dr.Close();
                        }
                    }
                }
                // Returns 0 when the first query found no slab or no band matched the amount.
                return amt;
            }
            catch (Exception ex)
            {
                Type t = Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Cannot CheckDataExist in SlabMast.", ex, t, SylaTec.ExceptionHandler.ExceptionType.Exception);
                return amt;
            }
            finally
            {
                if (dr != null)
                {
                    if (!dr.IsClosed) dr.Close();
                }
            }

        }

        /// <summary>
        /// Finds the employee's slab rows, for the given slab month and column code, whose base
        /// plus last-processed-month formula equals orgPTProj. It returns the largest sum of the
        /// remaining month formulas listed by GetFrmlaMonth, taken from the first calc_on group
        /// read. IsWoman switches both the match and the sum to the _W columns. The result is 0
        /// when nothing matches or an exception is logged.
        /// </summary>
        public double CalculateFebAmount(int emp_code, bool IsWoman, int LastProcessedIn, int SalaryMonth, double orgPTProj, int PTSlab_MnthYear, string PTaxCode)
        {
            double FebAmt = 0;
            try
            {
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();
                sb.Clear();
                sb.Append(" SELECT max(");
                // GetFrmlaMonth turns the last processed month and SalaryMonth into a + separated
                // list of month columns. LastProcessedIn 202406 with SalaryMonth 3 gives
                // frmla_07+frmla_08+frmla_09, so myear is the largest such sum.
                sb.Append(GetFrmlaMonth(LastProcessedIn, SalaryMonth, "+"));
                sb.Append(") as myear");
                sb.Append(" , max( ");
                // Same list with frmla_ replaced by frmla_W_, giving the women's sum.
                sb.Append(GetFrmlaMonth(LastProcessedIn, SalaryMonth, "+").Replace("frmla_", "frmla_W_"));
                sb.Append(") as myear_W");
                sb.Append(" ,calc_on ");
                sb.Append(" FROM slab_mast,empinfo,empbranch where ");
                sb.Append(" (slab_mast.State_ID=empbranch.State_ID)");
                sb.Append(" and (empbranch.branchid = empinfo.branchid)");
                sb.Append(" and (slab_mast.gradeid = empinfo.gradeid)");
                sb.Append(" and empinfo.emp_code = ? ");
                if (IsWoman)
                {
                    sb.Append(" and (frmla_W + ");
                    sb.Append("frmla_W_");
                    // The last two digits of LastProcessedIn name the month column: 202406
                    // compares frmla_W + frmla_W_06 here, or frmla + frmla_06 below, with the
                    // bound amount.
                    sb.Append(Strings.Right(LastProcessedIn.ToString(), 2));
                    sb.Append(") = ?");
                }
                else
                {
                    sb.Append(" and (frmla + ");
                    sb.Append("frmla_");
                    sb.Append(Strings.Right(LastProcessedIn.ToString(), 2));
                    sb.Append(") = ?");
                }
                sb.Append(" and mnth_yr=? ");
                sb.Append(" and for_col=? ");
                sb.Append(" group by calc_on");
                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@emp_code", OleDbType.Integer).Value = emp_code;
                // Marker order: employee code, the projected amount compared in the condition
                // above, slab month, column code.
                mCmd1.Parameters.Add("@frmlaAmt", OleDbType.Currency).Value = orgPTProj;
                mCmd1.Parameters.Add("@mnthYr", OleDbType.Integer).Value = PTSlab_MnthYear;
                mCmd1.Parameters.Add("@for_col", OleDbType.VarChar).Value = PTaxCode;
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        dr.Read();
                        // The query returns both sums, and the caller's flag picks which one is
                        // used.
                        if (!IsWoman)
                        {
                            FebAmt = Conversion.Val(dr["myear"].ToString());
                        }
                        else
                        {
                            FebAmt = Conversion.Val(dr["myear_W"].ToString());
                        }
                    }
                    dr.Close();
                }
                return FebAmt;
            }
            catch (Exception ex)
            {
                Type t = Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("CalculateFebAmount method failed.", ex, t, SylaTec.ExceptionHandler.ExceptionType.Exception);
                return FebAmt;
            }
            finally
            {
                if (dr != null)
                {
                    if (!dr.IsClosed) dr.Close();
                }
                // Leaves the shared builder empty for the next call.
                sb.Clear();
            }

        }
        /// <summary>
        /// Accepts names made of ASCII letters and underscores, with digits allowed after the first
        /// character; null or empty names fail. For example, a5 and basic_1 pass, while 5a fails on
        /// its first character and a-5 fails at the hyphen. The calculation methods call it before
        /// placing calc_on into SQL text.
        /// </summary>
        private static bool IsColumnName(string name)
        {
            if (string.IsNullOrEmpty(name)) return false;
            for (int i = 0; i < name.Length; i++)
            {
                char c = name[i];
                bool isLetter = (c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || c == '_';
                bool isDigit = c >= '0' && c <= '9';
                if (!(isLetter || (i > 0 && isDigit))) return false;
            }
            return true;
        }
        /// <summary>
        /// Builds a list of frmla_MM names for the months after startmonth, up to March in April to
        /// March order, capped at ProjectedMonth names. The separator defaults to a comma, ^ means
        /// none, and any other text is used as given; the trailing separator is removed. When
        /// mSumText is true the result is empty, and exceptions are rethrown to the caller.
        /// </summary>
        private string GetFrmlaMonth(int startmonth, int ProjectedMonth, string mSeparatorText = "", bool mSumText = false)
        {
            string strRatio = "";

            try
            {
                // Only the last two digits of startmonth are kept, so 202406 and 6 both mean June.
                startmonth = Convert.ToInt32(Strings.Right(startmonth.ToString(), 2));
                // An empty separator becomes a comma, and ^ becomes no separator at all.
                if (mSeparatorText == "") mSeparatorText = ",";
                if (mSeparatorText == "^") mSeparatorText = "";

                int ix;
                int ProcessedMonth = 1;

                ix = 1;

                if (!mSumText)
                {
                    // For April to November, the months after startmonth through December come
                    // first, then January to March. December skips this block and, with ix left at
                    // 1, goes straight to January to March. For example, startmonth 11 adds
                    // frmla_12 and then frmla_01 to frmla_03 while the cap allows.
                    if (startmonth >= 4 && startmonth < 12)
                    {
                        for (int i = startmonth + 1; i <= 12; i++)
                        {
                            // ProcessedMonth counts the names already added. Once it exceeds
                            // ProjectedMonth, further months are skipped, so ProjectedMonth 2
                            // keeps just the first two names.
                            if (ProcessedMonth <= ProjectedMonth)
                            {
                                if (strRatio == "")
                                    strRatio = "frmla_" + Strings.Right(("0" + i.ToString()), 2) + mSeparatorText;
                                else
                                    strRatio = strRatio + "frmla_" + Strings.Right(("0" + i.ToString()), 2) + mSeparatorText;
                                ProcessedMonth++;
                            }
                        }
                        ix = 1;
                    }
                    else if (startmonth < 4)
                        ix = startmonth + 1;

                    // For startmonth below 4 the list starts at the month after it: startmonth 1
                    // gives frmla_02 and frmla_03, and startmonth 3 gives an empty list.
                    for (int i = ix; i <= 3; i++)
                    {
                        if (ProcessedMonth <= ProjectedMonth)
                        {
                            if (strRatio == "")
                                strRatio = "frmla_" + Strings.Right(("0" + i.ToString()), 2) + mSeparatorText;
                            else
                                strRatio = strRatio + "frmla_" + Strings.Right(("0" + i.ToString()), 2) + mSeparatorText;
                            ProcessedMonth++;
                        }
                    }
                }
                // Strips one separator length from the end, so frmla_07+frmla_08+ becomes
                // frmla_07+frmla_08. With an empty separator nothing is removed.
                if (Strings.Len(strRatio) > 0)
                    strRatio = Strings.Left(strRatio, (Strings.Len(strRatio) - Strings.Len(mSeparatorText)));
            }
            catch (Exception)
            { throw; }
            return strRatio;
        }
        /// <summary>
        /// Returns the calc_on column name of the latest slab not after mnthYear for the column
        /// code and grade. The slab is restricted to a state given directly, to a branch's state,
        /// or to no state when both ids are 0. The result is an empty string when nothing is found
        /// or an exception is logged.
        /// </summary>
        public string GetSlabCalOnVariableName(int mnthYear, int gradeId, int stateId, string for_col, int branchId = 0)
        {
            try
            {
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();
                string CalOnVarName = "";
                // Parameters are added before the text is built. The order still matches because
                // the state or branch marker comes last in both the text and the list.
                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@for_col", OleDbType.VarChar).Value = for_col;
                mCmd1.Parameters.Add("@gradeId", OleDbType.Integer).Value = gradeId;
                mCmd1.Parameters.Add("@mnthYear", OleDbType.Integer).Value = mnthYear;
                sb.Append(" SELECT max(mnth_yr) as MaxVal ");
                sb.Append(" FROM slab_mast ");
                sb.Append(" WHERE for_col = ? AND gradeId=? AND mnth_yr <= ? ");
                // stateId takes precedence when it is non-zero. branchId is used only when stateId
                // is 0, through the State_ID of that empbranch row.
                if (stateId != 0)
                {
                    sb.Append(" AND State_ID = ? ");
                    mCmd1.Parameters.Add("@stateId", OleDbType.Integer).Value = stateId;
                }
                else if (stateId == 0 && branchId != 0)
                {
                    sb.Append(" AND State_ID = ( SELECT State_ID FROM empbranch WHERE BranchId = ? ) ");
                    mCmd1.Parameters.Add("@branchId", OleDbType.Integer).Value = branchId;
                }
                mCmd1.CommandText = sb.ToString();
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        dr.Read();
                        // A missing slab gives a NULL MAX, which is read as 0, so the second query
                        // then searches for mnth_yr = 0.
                        int maxMthYr = Convert.ToInt32(Conversion.Val(dr["MaxVal"].ToString()));
                        dr.Close();
                        mCmd1.Parameters.Clear();
                        mCmd1.Parameters.Add("@for_col", OleDbType.VarChar).Value = for_col;
                        mCmd1.Parameters.Add("@gradeId", OleDbType.Integer).Value = gradeId;
                        mCmd1.Parameters.Add("@mnthYear", OleDbType.Integer).Value = maxMthYr;
                        sb.Clear();
                        sb.Append(" SELECT calc_on ");
                        sb.Append(" FROM slab_mast ");
                        sb.Append(" WHERE for_col = ? AND gradeId = ?  AND mnth_yr = ? ");

                        // The same state or branch filter is repeated so that calc_on comes from
                        // the slab month chosen above, and the first matching row supplies the
                        // name.
                        if (stateId != 0)
                        {
                            sb.Append(" AND State_ID = ? ");
                            mCmd1.Parameters.Add("@stateId", OleDbType.Integer).Value = stateId;
                        }
                        else if (stateId == 0 && branchId != 0)
                        {
                            sb.Append(" AND State_ID = ( SELECT State_ID FROM empbranch WHERE BranchId = ? ) ");
                            mCmd1.Parameters.Add("@branchId", OleDbType.Integer).Value = branchId;
                        }
                        mCmd1.CommandText = sb.ToString();
                        dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                        if (dr != null)
                        {
                            if (dr.HasRows)
                            {
                                dr.Read();
                                CalOnVarName = Convert.ToString(dr["calc_on"]);
                            }
                            dr.Close();
                        }
                    }
                }
                return CalOnVarName;
            }
            catch (Exception ex)
            {
                Type t = Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Cannot GetSlabCalOnVariableName in SlabMast.", ex, t, SylaTec.ExceptionHandler.ExceptionType.Exception);
                return "";
            }
            finally
            {
                if (dr != null)
                {
                    if (!dr.IsClosed) dr.Close();
                }
            }
        }
    }
}
