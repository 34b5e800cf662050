using System;
using PelriZa;
using PelriZa.Factory;
using SylaTec;
using Xunit;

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
    }
}
