using PelriZa;
using PelriZa.Factory;
using PelriZa.Interface;
using SylaTec;
using Xunit;

namespace AlreRex.Tests
{
    [Collection("db")]
    public class DBCommonTests
    {
        [Fact]
        public void GetMaxIDRefusesANameThatIsNoIdentifier()
        {
            // Names go into the SQL text, so a name with a space or quote gives 0 before any query runs.
            Assert.Equal(0, DBCommon.GetMaxID("Employee; drop table x", "emp_code", ""));
            Assert.Equal(0, DBCommon.GetMaxID("Employee", "emp_code'", ""));
        }

        [Fact]
        public async System.Threading.Tasks.Task TwoTransactionsAskingForTheSameCounterGetDifferentNumbers()
        {
            // The second transaction asks while the first, which has already taken its number, is still open.
            string provider = GlobalFunctions.EncodeData(SqlServerFixture.ConnectionString);
            IDatabase first = SpineDatabaseFactory.CreateFactory(provider, (int)GlobalFunctions.GetDatabaseType.SqlServer);
            IDatabase second = SpineDatabaseFactory.CreateFactory(provider, (int)GlobalFunctions.GetDatabaseType.SqlServer);
            first.BeginTrans();
            second.BeginTrans();
            int taken = DBCommon.GetMaxID("DeptTrf", "DeptId", provider, first);
            var asked = System.Threading.Tasks.Task.Run(() => DBCommon.GetMaxID("DeptTrf", "DeptId", provider, second));
            await System.Threading.Tasks.Task.Delay(1000);
            first.CommitTrans(true);
            int next = await asked;
            second.CommitTrans(true);

            Assert.True(taken > 0);
            Assert.Equal(taken + 1, next);
        }
    }
}
