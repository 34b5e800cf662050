extern alias app;
using System;
using AlreRex.Areas.PayMaster.Controllers;
using DraroTro.BO;
using Xunit;
using OleDbCommand = app::System.Data.OleDb.OleDbCommand;
using OleDbType = System.Data.OleDb.OleDbType;

namespace AlreRex.Tests
{
    /// <summary>Rules of 007_DraroTroBLL that the employee master's confirmation date and budget check rest on, through the screen's actions.</summary>
    [Collection("db")]
    public class DraroTroBllDbTests
    {
        private static void Setup(string module, string name, string value)
        {
            var cmd = new OleDbCommand();
            cmd.Parameters.Add("@SetupValue", OleDbType.VarChar).Value = value;
            cmd.Parameters.Add("@DisplayValue", OleDbType.VarChar).Value = module;
            cmd.Parameters.Add("@SetupType", OleDbType.VarChar).Value = name;
            Bll.Db().ExecNonQuery("UPDATE AppSetUp SET SetupValue = ? WHERE DisplayValue = ? AND SetupType = ?", cmd.Parameters);
        }

        private static object ConfirmDate(DateTime join)
        {
            return ScreenRequest.Json(ScreenRequest.Open<EmployeeMasterController>("PayMaster", "EmployeeMaster", "CalculateConfirmationDate").CalculateConfirmationDate(join), "ConfirmDate");
        }

        [Fact]
        public void ConfirmationFallsConfirmMonthsAfterJoiningElseConfirmDaysElseOnJoining()
        {
            // Joining 1 April 2024:
            //   ConfirmMonths 6 (ConfirmDays 90 too): months win -> 1 October 2024
            //   ConfirmMonths 0, ConfirmDays 90: 29 days to 30 April + 31 May + 30 June -> 30 June 2024
            //   neither: the joining date
            var join = new DateTime(2024, 4, 1);
            try
            {
                Setup("Masters", "ConfirmMonths", "6");
                Setup("Masters", "ConfirmDays", "90");
                Assert.Equal(new DateTime(2024, 10, 1), ConfirmDate(join));
                Setup("Masters", "ConfirmMonths", "0");
                Assert.Equal(new DateTime(2024, 6, 30), ConfirmDate(join));
                Setup("Masters", "ConfirmDays", "0");
                Assert.Equal(join, ConfirmDate(join));
            }
            finally
            {
                Setup("Masters", "ConfirmMonths", "0");
                Setup("Masters", "ConfirmDays", "0");
            }
        }

        [Fact]
        public void WorkforceBudgetRefusesAnEmployeeWhoWouldTakeTheAreaBeyondItsLimit()
        {
            // With BudgWorkForceCount on and the department a budget area, the department's MaxBud
            // must leave room for one more: consumed + 1 > MaxBud refuses.
            //   MaxBud 5, consumed 4: 5 > 5 is false -> allowed
            //   MaxBud 5, consumed 5: 6 > 5 -> refused, "Budget limit exceeded for Department."
            //   MaxBud 0 (no limit), consumed 5 -> allowed
            var employee = new Employee { emp_code = 1, DeptId = 1, GradeId = 1, BranchId = 1 };
            Func<string, object> check = name => ScreenRequest.Json(ScreenRequest.Open<EmployeeMasterController>("PayMaster", "EmployeeMaster", "ValidateBudgetLimit").ValidateBudgetLimit(employee), name);
            try
            {
                Setup("Budget", "BudgWorkForceCount", "1");
                Bll.Exec("INSERT INTO BudgetBase (FieldId, FieldName, FieldOrder, IsActive) VALUES (4, 'Department', 1, 1)");
                Bll.Exec("UPDATE empdept SET MaxBud = 5, BudConsumed = 4 WHERE DeptId = 1");
                Assert.True((bool)check("isEnableEdit"), (string)check("strMessage"));
                Bll.Exec("UPDATE empdept SET MaxBud = 5, BudConsumed = 5 WHERE DeptId = 1");
                Assert.False((bool)check("isEnableEdit"));
                Assert.Equal("Budget limit exceeded for Department.", check("strMessage"));
                Bll.Exec("UPDATE empdept SET MaxBud = 0, BudConsumed = 5 WHERE DeptId = 1");
                Assert.True((bool)check("isEnableEdit"), (string)check("strMessage"));
            }
            finally
            {
                Setup("Budget", "BudgWorkForceCount", "0");
                Bll.Exec("DELETE FROM BudgetBase WHERE FieldId = 4");
                Bll.Exec("UPDATE empdept SET MaxBud = NULL, BudConsumed = NULL WHERE DeptId = 1");
            }
        }
    }
}
