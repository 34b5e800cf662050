using PelriZa;
using Xunit;

namespace AlreRex.Tests
{
    public class DBCommonTests
    {
        [Fact]
        public void GetMaxIDRefusesANameThatIsNoIdentifier()
        {
            // Names go into the SQL text, so a name with a space or quote gives 0 before any query runs.
            Assert.Equal(0, DBCommon.GetMaxID("Employee; drop table x", "emp_code", ""));
            Assert.Equal(0, DBCommon.GetMaxID("Employee", "emp_code'", ""));
        }
    }
}
