extern alias app;
using System;
using System.Data;
using PelriZa;
using PelriZa.Interface;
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
        private static string Provider { get { return GlobalFunctions.EncodeData(StandIn.ConnectionString); } }

        [Fact]
        public void GetMaxIDIssuesOneTwoThree()
        {
            string table = "TestMax" + Guid.NewGuid().ToString("N").Substring(0, 8);
            SpineDatabaseFactory.CreateFactory(Provider).ExecNonQuery("CREATE TABLE " + table + " (code int)", null);
            Assert.Equal(1, DBCommon.GetMaxID(table, "code", Provider));
            Assert.Equal(2, DBCommon.GetMaxID(table, "code", Provider));
            Assert.Equal(3, DBCommon.GetMaxID(table, "code", Provider));
        }

        [Fact]
        public void ParametersOfEachTypeRoundTripAndARollbackLeavesNoRow()
        {
            IDatabase db = SpineDatabaseFactory.CreateFactory(Provider, (int)GlobalFunctions.GetDatabaseType.SqlServer);
            db.ExecNonQuery("CREATE TABLE TypeProbe (i int, b bigint, s smallint, t tinyint, f float, d decimal(18,2), m money, dt datetime, v nvarchar(50), bin varbinary(50))", null);

            var cmd = new OleDbCommand();
            cmd.Parameters.Add("@i", OleDbType.Integer).Value = 42;
            cmd.Parameters.Add("@b", OleDbType.BigInt).Value = 5000000000L;
            cmd.Parameters.Add("@s", OleDbType.SmallInt).Value = (short)7;
            cmd.Parameters.Add("@t", OleDbType.TinyInt).Value = (byte)3;
            cmd.Parameters.Add("@f", OleDbType.Double).Value = 1234.5;
            cmd.Parameters.Add("@d", OleDbType.Decimal).Value = 99.25m;
            cmd.Parameters.Add("@m", OleDbType.Currency).Value = 1500.75m;
            cmd.Parameters.Add("@dt", OleDbType.DBDate).Value = new DateTime(2024, 4, 1);
            cmd.Parameters.Add("@v", OleDbType.VarChar).Value = "Basic";
            cmd.Parameters.Add("@bin", OleDbType.VarBinary).Value = new byte[] { 1, 2, 3 };
            Assert.Equal(1, db.ExecNonQuery("INSERT INTO TypeProbe VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?)", cmd.Parameters));

            cmd.Parameters.Clear();
            cmd.Parameters.Add("@v", OleDbType.VarChar).Value = "Basic";
            using (var dr = db.ExecReader("SELECT i, b, s, t, f, d, m, dt, v, bin FROM TypeProbe WHERE v = ?", cmd.Parameters))
            {
                Assert.True(dr.Read());
                Assert.Equal(42, Convert.ToInt32(dr["i"]));
                Assert.Equal(5000000000L, Convert.ToInt64(dr["b"]));
                Assert.Equal(7, Convert.ToInt32(dr["s"]));
                Assert.Equal(3, Convert.ToInt32(dr["t"]));
                Assert.Equal(1234.5, Convert.ToDouble(dr["f"]));
                Assert.Equal(99.25m, Convert.ToDecimal(dr["d"]));
                Assert.Equal(1500.75m, Convert.ToDecimal(dr["m"]));
                Assert.Equal(new DateTime(2024, 4, 1), Convert.ToDateTime(dr["dt"]));
                Assert.Equal(new byte[] { 1, 2, 3 }, (byte[])dr["bin"]);
            }

            db.BeginTrans();
            cmd.Parameters.Clear();
            cmd.Parameters.Add("@v", OleDbType.VarChar).Value = "Rolled back";
            Assert.Equal(1, db.ExecTrans("INSERT INTO TypeProbe (v) VALUES (?)", cmd.Parameters));
            Assert.Equal(2, db.TransDataSet("SELECT v FROM TypeProbe", null).Tables[0].Rows.Count);
            db.RollbackTrans(true);

            db.BeginTrans();
            cmd.Parameters.Clear();
            cmd.Parameters.Add("@v", OleDbType.VarChar).Value = "Committed";
            db.ExecTrans("INSERT INTO TypeProbe (v) VALUES (?)", cmd.Parameters);
            db.CommitTrans(true);

            DataTable rows = db.ExecDataSet("SELECT v FROM TypeProbe ORDER BY v", null).Tables[0];
            Assert.Equal(new[] { "Basic", "Committed" }, new[] { rows.Rows[0]["v"].ToString(), rows.Rows[1]["v"].ToString() });
        }
    }
}
