/*
 * Each test makes its own table and runs it through the factory's SpineMsSQL and through DBCommon
 * against the database server of the "db" collection. The tests check three things: GetMaxID gives
 * consecutive and unique numbers, even from parallel calls; decimal and double values bound to "?"
 * markers come back unchanged; and a stored procedure reaches the server the same way through
 * ExecReader, ExecReader with a behavior, and FillSchema. OleDbCommand comes from the assembly
 * referenced under the alias app.
 */
extern alias app;
using System;
using PelriZa;
using PelriZa.Factory;
using SylaTec;
using Xunit;
using OleDbCommand = app::System.Data.OleDb.OleDbCommand;
using OleDbType = System.Data.OleDb.OleDbType;

namespace AlreRex.Tests
{
    /// <summary>The database path every job takes: "?" parameters through SpineMsSQL to the server.</summary>
    [Collection("db")]
    public class SpineMsSQLTests
    {
        /// <summary>
        /// The App.config connection string passed through GlobalFunctions.EncodeData, the form
        /// that both CreateFactory and GetMaxID take here.
        /// </summary>
        private static string Provider { get { return GlobalFunctions.EncodeData(SqlServerFixture.ConnectionString); } }

        [Fact]
        public void GetMaxIDIssuesOneTwoThree()
        {
            // Eight hex digits from a new Guid keep this table apart from the tables of other
            // tests and of earlier runs in the same database.
            string table = "TestMax" + Guid.NewGuid().ToString("N").Substring(0, 8);
            SpineDatabaseFactory.CreateFactory(Provider).ExecNonQuery("CREATE TABLE " + table + " (code int)", null);
            // The test inserts no rows, so the expected 1, 2, 3 means each call records the number
            // it issues.
            Assert.Equal(1, DBCommon.GetMaxID(table, "code", Provider));
            Assert.Equal(2, DBCommon.GetMaxID(table, "code", Provider));
            Assert.Equal(3, DBCommon.GetMaxID(table, "code", Provider));
        }

        [Fact]
        public void ADecimalAboveTheSmallMoneyRangeAndADoubleWithSixDecimalsKeepTheirValues()
        {
            string table = "TestNum" + Guid.NewGuid().ToString("N").Substring(0, 8);
            var db = SpineDatabaseFactory.CreateFactory(Provider);
            db.ExecNonQuery("CREATE TABLE " + table + " (amt decimal(18,2), rate float)", null);
            var pc = new OleDbCommand().Parameters;
            // 250000.50 is above the smallmoney maximum of 214,748.3647, so it arrives intact only
            // if it is not sent as that type.
            pc.Add("@amt", OleDbType.Decimal).Value = 250000.50m;
            pc.Add("@rate", OleDbType.Double).Value = 0.123456;
            // The "?" markers are filled by position, @amt then @rate. The result of 1 is the
            // count of rows inserted.
            Assert.Equal(1, db.ExecNonQuery("INSERT INTO " + table + " (amt, rate) VALUES (?, ?)", pc));

            var row = db.ExecDataSet("SELECT amt, rate FROM " + table, null).Tables[0].Rows[0];
            Assert.Equal(250000.50m, Convert.ToDecimal(row["amt"]));
            Assert.Equal(0.123456, Convert.ToDouble(row["rate"]));
        }

        [Fact]
        public void GetMaxIDCalledFromManyThreadsAtOnceIssuesEveryNumberOnce()
        {
            string table = "TestMax" + Guid.NewGuid().ToString("N").Substring(0, 8);
            SpineDatabaseFactory.CreateFactory(Provider).ExecNonQuery("CREATE TABLE " + table + " (code int)", null);
            var numbers = new System.Collections.Concurrent.ConcurrentBag<int>();
            // There are 24 calls, at most 8 running at once. ConcurrentBag takes adds from many
            // threads, and 24 distinct values show that no number was issued twice.
            System.Threading.Tasks.Parallel.For(0, 24, new System.Threading.Tasks.ParallelOptions { MaxDegreeOfParallelism = 8 },
                i => numbers.Add(DBCommon.GetMaxID(table, "code", Provider)));
            Assert.Equal(24, System.Linq.Enumerable.Count(System.Linq.Enumerable.Distinct(numbers)));
        }

        [Fact]
        public void AStoredProcedureReadWithABehaviorOrForItsSchemaGoesToTheServerAsTheSameProcedureCall()
        {
            // The stand-in holds no procedures, so it answers a call of one that it cannot find it; the name run as
            // SQL text would fail otherwise.
            var db = (SpineMsSQL)SpineDatabaseFactory.CreateFactory(Provider);
            // Set on the instance, so every later call sends "TestProc" as a procedure name.
            db.commandType = System.Data.CommandType.StoredProcedure;
            var pc = new OleDbCommand().Parameters;
            pc.Add("@code", OleDbType.Integer).Value = 1;
            var plain = Assert.Throws<System.Data.SqlClient.SqlException>(() => db.ExecReader("TestProc", pc));
            var withBehavior = Assert.Throws<System.Data.SqlClient.SqlException>(() => db.ExecReader("TestProc", pc, System.Data.CommandBehavior.SingleResult));
            // Equal server messages show that both reader paths sent the same call.
            Assert.Equal(plain.Message, withBehavior.Message);
            Assert.Equal(plain.Message, Assert.Throws<System.Data.SqlClient.SqlException>(() => db.FillSchema("TestProc", pc)).Message);
        }
    }
}
