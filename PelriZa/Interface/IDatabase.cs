/*
 * Declares the database object that the data classes use. Each call takes SQL text and a parameter
 * collection and returns a data set, a reader or a count. A second set of calls works inside a
 * transaction, which commit or rollback ends.
 */
using System.Data;
using System.Data.Common;

namespace PelriZa.Interface
{
    /// <summary>
    /// The database object every data access class works through; SpineDatabaseFactory creates it.
    /// </summary>
    public interface IDatabase
    {
        int queryTimeOut { get; set; }

        DataSet ExecDataSet(string cmdText, DbParameterCollection paraList);
        DbDataReader ExecReader(string cmdText, DbParameterCollection paraList);
        int ExecNonQuery(string cmdText, DbParameterCollection paraList);

        void BeginTrans();
        void CommitTrans(bool closeConnection);
        void RollbackTrans(bool closeConnection);
        int ExecTrans(string cmdText, DbParameterCollection paraList);
        DbDataReader TransReader(string cmdText, DbParameterCollection paraList);
        DataSet TransDataSet(string cmdText, DbParameterCollection paraList);
    }
}
