/*
 * Runs SQL Server commands for callers that write their SQL with ? placeholders and pass OLE DB
 * parameters. Each query method casts the parameter collection to OleDbParameterCollection,
 * replaces the placeholders in order with the parameter names, and copies each parameter into a
 * SqlParameter whose type comes from GetMsSqlDbType. Each query method also applies the shared
 * commandType and queryTimeOut. ExecDataSet, ExecReader, ExecNonQuery and FillSchema each open
 * their own connection from the connection string set in the constructor. ExecTrans, TransReader
 * and TransDataSet reuse the transCmd command and connection that BeginTrans sets up, so
 * BeginTrans must come first and CommitTrans or RollbackTrans ends the unit. The query methods log
 * failures through SylaTec.ExceptionHandler and rethrow them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Data.OleDb;
using SylaTec;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace PelriZa
{
    /// <summary>
    /// Implements Interface.IDatabase for SQL Server. One instance holds one connection string, the
    /// per-call settings commandType and queryTimeOut, and at most one transaction at a time
    /// through transCmd.
    /// </summary>
    public class SpineMsSQL : Interface.IDatabase
    {
        /// <summary>
        /// Holds the namespace-qualified name of this class, which the catch blocks pass to
        /// Type.GetType so the logger receives this type. If the name stops matching the class,
        /// Type.GetType returns null and the logger is given null.
        /// </summary>
        private const string MYNAMESPACE = "PelriZa.SpineMsSQL";

        /// <summary>
        /// Set by the string constructor from the Database of the connection string. It remains
        /// null after the parameterless constructor or an empty argument.
        /// </summary>
        public string db_Name { get; set; }

        /// <summary>
        /// One command shared by BeginTrans, ExecTrans, TransReader, TransDataSet and the commit,
        /// rollback and close methods. Its Connection and Transaction are null until BeginTrans
        /// runs, so those methods throw if called first. Each transactional call overwrites its
        /// text and parameters, so one instance must not run two transactional calls at once.
        /// </summary>
        private SqlCommand transCmd = new SqlCommand();
        /// <summary>
        /// The connection used by the transaction path. BeginTrans disposes and replaces it; it is
        /// not in a using block, so it stays alive until the next BeginTrans.
        /// </summary>
        private SqlConnection transConn = null;

        /// <summary>
        /// Returned by ProviderName and copied onto SqlDataSource controls by GetSqlDataSource.
        /// </summary>
        private string mProviderName = "System.Data.SqlClient";
        /// <summary>
        /// The decoded connection string used for every connection opened here except the one in
        /// TestDbConnection. It stays empty unless the string constructor gets a non-empty
        /// argument.
        /// </summary>
        private string mConnectionString = "";

        /// <summary>
        /// Seconds applied as CommandTimeout to every command built here, so 300 is five minutes.
        /// For SqlCommand, 0 would mean no limit.
        /// </summary>
        public int queryTimeOut { get; set; } = 300;
        /// <summary>
        /// Applied to every command. With StoredProcedure, the cmdText passed in is taken as a
        /// procedure name, and the ? rewriting still runs on it.
        /// </summary>
        public CommandType commandType { get; set; } = CommandType.Text;

        /// <summary>
        /// Leaves mConnectionString empty and db_Name null. Opening a connection from the empty
        /// string throws InvalidOperationException, so the query methods fail on such an instance.
        /// </summary>
        public SpineMsSQL()
        {

        }

        public SpineMsSQL(string Provider)
        {
            // An empty argument skips decoding and leaves the same state as the parameterless
            // constructor.
            if (Provider != "")
            {
                // The argument goes through GlobalFunctions.DecodeData, and the result is kept as
                // the connection string for all later calls.
                mConnectionString = GlobalFunctions.DecodeData(Provider);
                // The connection is created only to read Database, the initial catalog named in
                // the string. It is never opened, so no server is contacted, and the using
                // disposes it at once. A malformed string throws ArgumentException here.
                using (SqlConnection Conn = new SqlConnection(mConnectionString)) {
                    db_Name = Conn.Database;
                }
            }
        }

        /// <summary>
        /// Fills a new DataSet on a connection of its own. SqlDataAdapter.Fill opens the closed
        /// connection and closes it again, and the using disposes it afterwards.
        /// </summary>
        public DataSet ExecDataSet(string cmdText, DbParameterCollection paraList)
        {
            int num = 0;
            DataSet dataSet = new DataSet();
            try
            {
                using (SqlConnection sqlConnection = new SqlConnection(mConnectionString))
                {
                    SqlCommand sqlCommand = new SqlCommand(cmdText, sqlConnection);
                    sqlCommand.Parameters.Clear();
                    sqlCommand.CommandType = commandType;
                    sqlCommand.CommandTimeout = queryTimeOut;
                    // A null paraList runs cmdText as given. Otherwise the collection must be an
                    // OleDbParameterCollection, or the cast throws InvalidCastException, which is
                    // logged and rethrown.
                    if (paraList != null)
                    {
                        OleDbParameterCollection newParam = (OleDbParameterCollection)paraList;

                        // Only Precision and Scale are read from this new SqlParameter, so every
                        // copied parameter gets its default precision and scale.
                        SqlParameter inParam = new SqlParameter();
                        for (var i = 0; i < paraList.Count; i++)
                        {
                            num = 0;
                            // Each pass replaces the first ? left in the text with the name of
                            // parameter i, so placeholders pair with parameters by position. For
                            // "a=? AND b=?" with names @a and @b, pass 0 gives "a=@a AND b=?" and
                            // pass 1 gives "a=@a AND b=@b". Parameters with no ? left are still
                            // added, and extra ? marks stay in the text.
                            num = cmdText.IndexOf("?");

                            if (num != -1)
                            {
                                cmdText = cmdText.Remove(num, 1);
                                cmdText = cmdText.Insert(num, paraList[i].ParameterName);
                            }

                            // The copy keeps name, size, direction, nullability, source column,
                            // source version and value, with the OLE DB type mapped by
                            // GetMsSqlDbType.
                            sqlCommand.Parameters.Add(new SqlParameter(
                                paraList[i].ParameterName,
                                GetMsSqlDbType(newParam[i].OleDbType),
                                paraList[i].Size,
                                paraList[i].Direction,
                                paraList[i].IsNullable,
                                inParam.Precision,
                                inParam.Scale,
                                paraList[i].SourceColumn,
                                paraList[i].SourceVersion,
                                paraList[i].Value)
                                );
                        }

                    }
                    // The command was built with the text before rewriting, so the rewritten text
                    // must be set here before the command runs.
                    sqlCommand.CommandText = cmdText;
                    SqlDataAdapter sqlAda = new SqlDataAdapter(sqlCommand);
                    // Fill adds one DataTable per result set, named Table, Table1 and so on.
                    sqlAda.Fill(dataSet);
                }
                return dataSet;
            }
            catch (Exception exception)
            {
                // Type.GetType resolves this class from MYNAMESPACE for the log entry, and the
                // caught exception is then rethrown to the caller.
                Type classType = Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Query fail to execute [Sql DataAdapter].", exception, classType, ExceptionHandler.ExceptionType.Database);
                throw exception;
            }
        }
        /// <summary>
        /// Returns an open reader over a connection that this method does not dispose.
        /// CommandBehavior.CloseConnection makes closing or disposing the reader close that
        /// connection, so the caller owns the reader and must close it.
        /// </summary>
        public DbDataReader ExecReader(string cmdText, DbParameterCollection paraList)
        {
            SqlDataReader dataReader = null;
            SqlCommand sqlCmd = null;
            int num = 0;
            try
            {
                // Not in a using block, because the connection has to outlive this method for the
                // returned reader to work.
                SqlConnection sqlConnection = new SqlConnection(mConnectionString);
                sqlCmd = new SqlCommand(cmdText, sqlConnection);
                sqlCmd.Parameters.Clear();
                if (paraList != null)
                {
                    OleDbParameterCollection newParam = (OleDbParameterCollection)paraList;
                    SqlParameter inParam = new SqlParameter();
                    for (var i = 0; i < paraList.Count; i++)
                    {
                        num = 0;
                        num = cmdText.IndexOf("?");

                        if (num != -1)
                        {
                            cmdText = cmdText.Remove(num, 1);
                            cmdText = cmdText.Insert(num, paraList[i].ParameterName);
                        }
                        sqlCmd.Parameters.Add(new SqlParameter(
                            paraList[i].ParameterName,
                                GetMsSqlDbType(newParam[i].OleDbType),
                                paraList[i].Size,
                                paraList[i].Direction,
                                paraList[i].IsNullable,
                                inParam.Precision,
                                inParam.Scale,
                                paraList[i].SourceColumn,
                                paraList[i].SourceVersion,
                                paraList[i].Value)
                            );
                    }

                }
                // Command type, timeout and the rewritten text are set after the parameter loop
                // and just before the connection opens.
                sqlCmd.CommandType = commandType;
                sqlCmd.CommandTimeout = queryTimeOut;
                sqlCmd.CommandText = cmdText;
                sqlCmd.Connection.Open();
                dataReader = sqlCmd.ExecuteReader(CommandBehavior.CloseConnection);

                return dataReader;
            }
            catch (Exception exception)
            {

                Type classType = Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Query fail to execute [Sql Execute-Reader].", exception, classType, ExceptionHandler.ExceptionType.Database);
                // sqlCmd is null only when the failure came before the command was built.
                // Otherwise its connection is disposed so that a failed call leaves no connection
                // open.
                if (sqlCmd != null)
                {
                    sqlCmd.Connection.Dispose();
                }

                throw exception;
            }
        }
        /// <summary>
        /// Runs a statement on its own connection and returns ExecuteNonQuery's count of affected
        /// rows. SqlClient returns -1 for statements other than INSERT, UPDATE and DELETE.
        /// </summary>
        public int ExecNonQuery(string cmdText, DbParameterCollection paraList)
        {
            int num2 = 0;
            SqlCommand sqlCmd = null;

            int num = 0;
            try
            {
                using (SqlConnection sqlConnection = new SqlConnection(mConnectionString))
                {
                    sqlCmd = new SqlCommand(cmdText, sqlConnection);
                    sqlCmd.Parameters.Clear();
                    if (paraList != null)
                    {
                        OleDbParameterCollection newParam = (OleDbParameterCollection)paraList;
                        SqlParameter inParam = new SqlParameter();
                        for (var i = 0; i < paraList.Count; i++)
                        {
                            num = 0;
                            num = cmdText.IndexOf("?");

                            if (num != -1)
                            {
                                cmdText = cmdText.Remove(num, 1);
                                cmdText = cmdText.Insert(num, paraList[i].ParameterName);
                            }
                            sqlCmd.Parameters.Add(new SqlParameter(
                                paraList[i].ParameterName,
                                GetMsSqlDbType(newParam[i].OleDbType),
                                paraList[i].Size,
                                paraList[i].Direction,
                                paraList[i].IsNullable,
                                inParam.Precision,
                                inParam.Scale,
                                paraList[i].SourceColumn,
                                paraList[i].SourceVersion,
                                paraList[i].Value)
                                );
                        }

                    }
                    sqlCmd.CommandType = commandType;
                    sqlCmd.CommandTimeout = queryTimeOut;
                    sqlCmd.CommandText = cmdText;
                    // Unlike Fill, ExecuteNonQuery needs the connection to be opened explicitly.
                    sqlCmd.Connection.Open();
                    num2 = sqlCmd.ExecuteNonQuery();
                }
                return num2;
            }
            catch (Exception exception)
            {
                Type classType = Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Query fail to execute [Sql Execute Non Query].", exception, classType, ExceptionHandler.ExceptionType.Database);

                throw exception;
            }
            finally
            {
                if (sqlCmd != null && sqlCmd.Connection.State == ConnectionState.Open)
                {
                    sqlCmd.Connection.Close();
                }
            }
        }

        /// <summary>
        /// Opens a fresh connection from the decoded string and starts a transaction on it, stored
        /// on transCmd. ExecTrans, TransReader and TransDataSet then run inside that transaction
        /// until CommitTrans or RollbackTrans.
        /// </summary>
        public void BeginTrans()
        {
            // Each call opens a new connection and replaces the previous one, disposing the
            // connection that was there before.
            if (transConn != null)
            {
                transConn.Dispose();
            }
            transConn = new SqlConnection(mConnectionString);
            if (transConn.State != ConnectionState.Open)
            {
                transConn.Open();
            }
            
            transCmd.Connection = transConn;
            // BeginTransaction uses the default ReadCommitted isolation. SqlClient requires every
            // command on this connection to carry this transaction, which holds because only
            // transCmd uses it.
            transCmd.Transaction = transCmd.Connection.BeginTransaction();
        }

        /// <summary>
        /// Commits only while the connection is open; on a closed connection the commit is skipped
        /// without error. After a commit, transCmd still holds the finished transaction, so further
        /// transactional calls need a new BeginTrans. If BeginTrans never ran, transCmd.Connection
        /// is null and this throws NullReferenceException.
        /// </summary>
        public void CommitTrans(bool closeConnection)
        {
            // 如果SqlConnection已經是Open狀態
            if (transCmd.Connection.State == ConnectionState.Open)
            {
                transCmd.Transaction.Commit();
            }

            // 如果關閉DB參數===true
            if (closeConnection)
            {
                // 如果SqlConnection已經是Open狀態
                if (transCmd.Connection.State == System.Data.ConnectionState.Open)
                {
                    transCmd.Connection.Close();
                }
            }
        }

        /// <summary>
        /// Follows the same steps as CommitTrans but rolls back. With closeConnection false, the
        /// connection stays open until the next BeginTrans disposes it.
        /// </summary>
        public void RollbackTrans(bool closeConnection)
        {
            // 如果SqlConnection已經是Open狀態
            if (transCmd.Connection.State == ConnectionState.Open)
            {
                transCmd.Transaction.Rollback();
            }

            // 如果關閉DB參數===true
            if (closeConnection)
            {
                // 如果SqlConnection已經是Open狀態
                if (transCmd.Connection.State == System.Data.ConnectionState.Open)
                {
                    transCmd.Connection.Close();
                }
            }
            
        }

        /// <summary>
        /// Closes only the transaction connection; connections opened per call and those owned by
        /// readers are not touched. Closing it while a transaction is pending makes the server roll
        /// that transaction back.
        /// </summary>
        public void CloseConnection()
        {
            // 如果SqlConnection已經是Open狀態
            if (transCmd.Connection.State == ConnectionState.Open)
            {
                transCmd.Connection.Close();
            }
        }

        /// <summary>
        /// Runs a statement inside the transaction begun by BeginTrans, reusing transCmd.
        /// Parameters.Clear drops the previous call's parameters, and the count of affected rows is
        /// returned. The connection and transaction stay open afterwards.
        /// </summary>
        public int ExecTrans(string cmdText, DbParameterCollection paraList)
        {
            int num = 0;
            int num2 = 0;
            try
            {
                // Set here only to replace the previous call's text; the rewritten text is
                // assigned again below.
                transCmd.CommandText = cmdText;
                transCmd.Parameters.Clear();

                if (paraList != null)
                {
                    OleDbParameterCollection newParam = (OleDbParameterCollection)paraList;
                    SqlParameter inParam = new SqlParameter();
                    for (var i = 0; i < paraList.Count; i++)
                    {
                        num2 = 0;
                        num2 = cmdText.IndexOf("?");

                        if (num2 != -1)
                        {
                            cmdText = cmdText.Remove(num2, 1);
                            cmdText = cmdText.Insert(num2, paraList[i].ParameterName);
                        }
                        transCmd.Parameters.Add(new SqlParameter(
                            paraList[i].ParameterName,
                                GetMsSqlDbType(newParam[i].OleDbType),
                                paraList[i].Size,
                                paraList[i].Direction,
                                paraList[i].IsNullable,
                                inParam.Precision,
                                inParam.Scale,
                                paraList[i].SourceColumn,
                                paraList[i].SourceVersion,
                                paraList[i].Value)
                                );
                    }

                }
                transCmd.CommandType = commandType;
                transCmd.CommandTimeout = queryTimeOut;
                transCmd.CommandText = cmdText;
                // Throws InvalidOperationException if a reader from TransReader is still open on
                // this connection, unless the connection string enables multiple active result
                // sets.
                num = transCmd.ExecuteNonQuery();
                return num;

            }
            catch (Exception exception)
            {
                Type classType = Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Query fail to execute [Sql Execute Non Query - Transaction].", exception, classType, ExceptionHandler.ExceptionType.Database);
                throw exception;
            }
        }

        /// <summary>
        /// Returns a reader inside the transaction without CloseConnection, so closing the reader
        /// leaves the transaction connection open. The reader must be closed before CommitTrans,
        /// RollbackTrans or another command on that connection.
        /// </summary>
        public DbDataReader TransReader(string cmdText, DbParameterCollection paraList)
        {
            SqlDataReader dataReader = null;
            int num = 0;
            try
            {
                transCmd.CommandText = cmdText;
                transCmd.Parameters.Clear();

                if (paraList != null)
                {
                    OleDbParameterCollection newParam = (OleDbParameterCollection)paraList;
                    SqlParameter inParam = new SqlParameter();
                    for (var i = 0; i < paraList.Count; i++)
                    {
                        num = 0;
                        num = cmdText.IndexOf("?");

                        if (num != -1)
                        {
                            cmdText = cmdText.Remove(num, 1);
                            cmdText = cmdText.Insert(num, paraList[i].ParameterName);
                        }
                        transCmd.Parameters.Add(new SqlParameter(
                            paraList[i].ParameterName,
                                GetMsSqlDbType(newParam[i].OleDbType),
                                paraList[i].Size,
                                paraList[i].Direction,
                                paraList[i].IsNullable,
                                inParam.Precision,
                                inParam.Scale,
                                paraList[i].SourceColumn,
                                paraList[i].SourceVersion,
                                paraList[i].Value)
                                );
                    }

                }
                transCmd.CommandType = commandType;
                transCmd.CommandTimeout = queryTimeOut;
                transCmd.CommandText = cmdText;
                dataReader = transCmd.ExecuteReader();

                return dataReader;
            }
            catch (Exception exception)
            {

                Type classType = Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Query fail to execute [Sql Execute-Reader - Transaction].", exception, classType, ExceptionHandler.ExceptionType.Database);
                throw exception;
            }
        }

        /// <summary>
        /// Maps OLE DB types to SQL Server types for the converted parameters. Any type not listed
        /// falls through to TinyInt, for example Boolean. Several mappings are not
        /// one-to-one: Numeric becomes Money, and VarChar becomes NVarChar.
        /// </summary>
        private SqlDbType GetMsSqlDbType(OleDbType myType)
        {
            SqlDbType myNewType = SqlDbType.TinyInt;
            switch (myType)
            {
                case OleDbType.BigInt:
                    myNewType = SqlDbType.BigInt;
                    break;
                case OleDbType.Binary:
                    myNewType = SqlDbType.Binary;
                    break;
                case OleDbType.Char:
                    myNewType = SqlDbType.Char;
                    break;
                case OleDbType.Currency:
                    myNewType = SqlDbType.Money;
                    break;
                // Date maps to SmallDateTime, which stores whole minutes over a narrower range
                // than DateTime, so seconds are lost and values outside that range are rejected.
                case OleDbType.Date:
                    myNewType = SqlDbType.SmallDateTime;
                    break;
                case OleDbType.DBDate:
                    myNewType = SqlDbType.DateTime;
                    break;
                case OleDbType.DBTime:
                    myNewType = SqlDbType.Time;
                    break;
                case OleDbType.DBTimeStamp:
                    myNewType = SqlDbType.DateTime2;
                    break;
                case OleDbType.Decimal:
                    myNewType = SqlDbType.Decimal;
                    break;
                case OleDbType.Double:
                    myNewType = SqlDbType.Float;
                    break;
                // Timestamp is SQL Server's rowversion, an 8-byte binary type, not a date and
                // time.
                case OleDbType.Filetime:
                    myNewType = SqlDbType.Timestamp;
                    break;
                case OleDbType.Guid:
                    myNewType = SqlDbType.UniqueIdentifier;
                    break;
                case OleDbType.Integer:
                    myNewType = SqlDbType.Int;
                    break;
                case OleDbType.LongVarBinary:
                    myNewType = SqlDbType.VarBinary;
                    break;
                case OleDbType.LongVarChar:
                    myNewType = SqlDbType.Text;
                    break;
                case OleDbType.LongVarWChar:
                    myNewType = SqlDbType.NText;
                    break;
                case OleDbType.Numeric:
                    myNewType = SqlDbType.Money;
                    break;
                case OleDbType.Single:
                    myNewType = SqlDbType.Real;
                    break;
                case OleDbType.SmallInt:
                    myNewType = SqlDbType.SmallInt;
                    break;
                case OleDbType.TinyInt:
                    myNewType = SqlDbType.TinyInt;
                    break;
                case OleDbType.VarBinary:
                    myNewType = SqlDbType.VarBinary;
                    break;
                case OleDbType.VarChar:
                    myNewType = SqlDbType.NVarChar;
                    break;
                // VarNumeric maps to Real, a single-precision float, so values keep about seven
                // significant digits.
                case OleDbType.VarNumeric:
                    myNewType = SqlDbType.Real;
                    break;
                case OleDbType.VarWChar:
                    myNewType = SqlDbType.NVarChar;
                    break;
                case OleDbType.WChar:
                    myNewType = SqlDbType.NChar;
                    break;
            }

            return myNewType;
        }

        /// <summary>
        /// Fills a DataSet inside the transaction. The adapter reads through transCmd, so it
        /// carries the transaction, and because the connection is already open, Fill leaves it
        /// open.
        /// </summary>
        public DataSet TransDataSet(string cmdText, DbParameterCollection paraList)
        {
            DataSet dtSet = new DataSet();

            int num = 0;
            try
            {
                transCmd.CommandText = cmdText;
                transCmd.Parameters.Clear();

                if (paraList != null)
                {
                    OleDbParameterCollection newParam = (OleDbParameterCollection)paraList;
                    SqlParameter inParam = new SqlParameter();
                    for (var i = 0; i < paraList.Count; i++)
                    {
                        num = 0;
                        num = cmdText.IndexOf("?");

                        if (num != -1)
                        {
                            cmdText = cmdText.Remove(num, 1);
                            cmdText = cmdText.Insert(num, paraList[i].ParameterName);
                        }
                        transCmd.Parameters.Add(new SqlParameter(
                            paraList[i].ParameterName,
                                GetMsSqlDbType(newParam[i].OleDbType),
                                paraList[i].Size,
                                paraList[i].Direction,
                                paraList[i].IsNullable,
                                inParam.Precision,
                                inParam.Scale,
                                paraList[i].SourceColumn,
                                paraList[i].SourceVersion,
                                paraList[i].Value)
                                );
                    }

                }
                transCmd.CommandType = commandType;
                transCmd.CommandTimeout = queryTimeOut;
                transCmd.CommandText = cmdText;
                SqlDataAdapter sqlAda = new SqlDataAdapter(transCmd);
                sqlAda.Fill(dtSet);
                return dtSet;
            }
            catch (Exception exception)
            {
                Type classType = Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Query fail to execute [MySql DataAdapter].", exception, classType, ExceptionHandler.ExceptionType.Database);
                throw exception;
            }
        }

        /// <summary>
        /// No setter exists and mProviderName is never reassigned, so this always returns the
        /// SqlClient provider name.
        /// </summary>
        public string ProviderName
        {
            get { return mProviderName; }
        }

        /// <summary>
        /// Returns an empty DataTable whose columns, types and keys describe the query's result. It
        /// uses a connection of its own, which the adapter opens and closes, and the ? rewriting
        /// matches ExecDataSet.
        /// </summary>
        public DataTable FillSchema(string cmdText, DbParameterCollection paraList)
        {
            int num = 0;
            DataSet dataSet = new DataSet();
            DataTable mTable = new DataTable();

            try
            {
                using (SqlConnection sqlConnection = new SqlConnection(mConnectionString))
                {
                    SqlCommand sqlCommand = new SqlCommand(cmdText, sqlConnection);
                    sqlCommand.Parameters.Clear();
                    if (paraList != null)
                    {
                        OleDbParameterCollection newParam = (OleDbParameterCollection)paraList;
                        SqlParameter inParam = new SqlParameter();
                        for (var i = 0; i < paraList.Count; i++)
                        {
                            num = 0;
                            num = cmdText.IndexOf("?");

                            if (num != -1)
                            {
                                cmdText = cmdText.Remove(num, 1);
                                cmdText = cmdText.Insert(num, paraList[i].ParameterName);
                            }

                            sqlCommand.Parameters.Add(new SqlParameter(
                                    paraList[i].ParameterName,
                                    GetMsSqlDbType(newParam[i].OleDbType),
                                    paraList[i].Size,
                                    paraList[i].Direction,
                                    paraList[i].IsNullable,
                                    inParam.Precision,
                                    inParam.Scale,
                                    paraList[i].SourceColumn,
                                    paraList[i].SourceVersion,
                                    paraList[i].Value)
                                    );
                        }

                    }
                    sqlCommand.CommandType = commandType;
                    sqlCommand.CommandText = cmdText;
                    sqlCommand.CommandTimeout = queryTimeOut;
                    SqlDataAdapter sqlAda = new SqlDataAdapter(sqlCommand);
                    // With SchemaType.Source, only column metadata is read and no rows are
                    // returned.
                    mTable = sqlAda.FillSchema(mTable, SchemaType.Source);
                }
                // The connection has already been disposed, but the returned table does not depend
                // on it.
                return mTable;
            }
            catch (Exception exception)
            {
                Type classType = Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Query fail to execute [Sql DataAdapter].", exception, classType, ExceptionHandler.ExceptionType.Database);
                throw exception;
            }
        }

        /// <summary>
        /// Wraps the caller's command in a SqlDataAdapter without touching its connection or
        /// parameters. cmd must be a SqlCommand, or the cast throws InvalidCastException.
        /// </summary>
        public DbDataAdapter GetDataAdapter(DbCommand cmd)
        {
            SqlCommand c = (SqlCommand)cmd;
            SqlDataAdapter dbAdapter = new SqlDataAdapter(c);
            return dbAdapter;
        }

        /// <summary>
        /// Uses ConnStr as given, without DecodeData, and ignores this instance's connection
        /// string. It returns true on success; on failure it sets ErrMsg to "Message : " plus the
        /// error text and rethrows. dtTables keeps its prior value when getDataTables is false or
        /// the open fails.
        /// </summary>
        public bool TestDbConnection(string ConnStr, ref string ErrMsg, ref DataTable dtTables, bool getDataTables = true)
        {
            using (SqlConnection conn = new SqlConnection(ConnStr))
            {
                try
                {
                    conn.Open();

                    // 取的Schema Table資料
                    if (getDataTables)
                    {
                        // The restriction array filters Tables by catalog, owner, name and table
                        // type, in that order. The nulls leave the first three open, and the
                        // fourth is matched against "Table".
                        dtTables = conn.GetSchema("Tables", new string[] { null, null, null, "Table" });
                    }

                    // The connection is closed before returning, and the using disposes it on
                    // every path, including the throwing one.
                    conn.Close();
                    return true;
                }
                catch (Exception e)
                {
                    ErrMsg = "Message : " + e.Message;
                    throw e;
                }
            }
        }

        /// <summary>
        /// Rewrites a SqlDataSource in place for SqlClient. Each ? in SelectCommand becomes the
        /// matching parameter name with a leading @, the @ is then removed from the control's
        /// parameter names, and the provider name and decoded connection string are copied onto it.
        /// </summary>
        public void GetSqlDataSource(ref SqlDataSource mSqlDataSource)
        {
            string cmdText = mSqlDataSource.SelectCommand;
            int num = 0;
            for (int i = 0; i < mSqlDataSource.SelectParameters.Count; i++)
            {
                num = 0;
                num = cmdText.IndexOf("?");

                if (num != -1)
                {
                    cmdText = cmdText.Remove(num, 1);

                    // Names that already contain @ are inserted as they are, and others get @
                    // prefixed. For "id=?" with a parameter named "id" or "@id", the text becomes
                    // "id=@id".
                    int pNum = mSqlDataSource.SelectParameters[i].Name.IndexOf("@");
                    if (pNum != -1)
                    {
                        cmdText = cmdText.Insert(num, mSqlDataSource.SelectParameters[i].Name);
                    }
                    else
                    {
                        cmdText = cmdText.Insert(num, "@" + mSqlDataSource.SelectParameters[i].Name);
                    }

                }

                num = 0;
                // The first @ found anywhere in the name is removed, so "@id" becomes "id" while
                // the command text keeps "@id". A name without @ is left unchanged.
                num = mSqlDataSource.SelectParameters[i].Name.IndexOf("@");

                if (num != -1)
                {
                    mSqlDataSource.SelectParameters[i].Name = mSqlDataSource.SelectParameters[i].Name.Remove(num, 1);
                }

            }
            mSqlDataSource.SelectCommand = cmdText;

            mSqlDataSource.ProviderName = this.ProviderName;
            // Hands the decoded connection string to the control, which opens its own connections
            // with it.
            mSqlDataSource.ConnectionString = this.mConnectionString;

        }

        /// <summary>
        /// As with the other ExecReader, CloseConnection is always added to the behavior, so the
        /// connection closes with the reader.
        /// </summary>
        public DbDataReader ExecReader(string cmdText, DbParameterCollection paraList, CommandBehavior behavior)
        {
            // Follows the same steps as the two-argument ExecReader; only the caller's behavior
            // flags are added when the reader opens.
            SqlDataReader dataReader = null;
            SqlCommand sqlCmd = null;
            int num = 0;
            try
            {
                SqlConnection sqlConnection = new SqlConnection(mConnectionString);
                sqlCmd = new SqlCommand(cmdText, sqlConnection);
                sqlCmd.Parameters.Clear();
                if (paraList != null)
                {
                    OleDbParameterCollection newParam = (OleDbParameterCollection)paraList;
                    SqlParameter inParam = new SqlParameter();
                    for (var i = 0; i < paraList.Count; i++)
                    {
                        num = 0;
                        num = cmdText.IndexOf("?");

                        if (num != -1)
                        {
                            cmdText = cmdText.Remove(num, 1);
                            cmdText = cmdText.Insert(num, paraList[i].ParameterName);
                        }
                        sqlCmd.Parameters.Add(new SqlParameter(
                            paraList[i].ParameterName,
                                GetMsSqlDbType(newParam[i].OleDbType),
                                paraList[i].Size,
                                paraList[i].Direction,
                                paraList[i].IsNullable,
                                inParam.Precision,
                                inParam.Scale,
                                paraList[i].SourceColumn,
                                paraList[i].SourceVersion,
                                paraList[i].Value)
                            );
                    }

                }
                sqlCmd.CommandType = commandType;
                sqlCmd.CommandText = cmdText;
                sqlCmd.CommandTimeout = queryTimeOut;
                sqlCmd.Connection.Open();
                // The flags combine by bitwise OR, so SingleRow or SequentialAccess passed in are
                // kept, and passing CloseConnection again changes nothing.
                dataReader = sqlCmd.ExecuteReader(behavior | CommandBehavior.CloseConnection);
                return dataReader;
            }
            catch (Exception exception)
            {

                Type classType = Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Query fail to execute [Sql Execute-Reader].", exception, classType, ExceptionHandler.ExceptionType.Database);
                // As in the other ExecReader, a built command's connection is disposed before
                // rethrowing, so a failed call leaves no connection open.
                if (sqlCmd != null)
                {
                    sqlCmd.Connection.Dispose();
                }
                throw exception;
            }
        }
    }
}
