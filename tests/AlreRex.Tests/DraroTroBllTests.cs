using System;
using DraroTro.BLL;
using DraroTro.BLL.Loan;
using DraroTro.BO;
using Xunit;

namespace AlreRex.Tests
{
    /// <summary>Rules of 007_DraroTroBLL that the loan, employee and budget jobs rest on.</summary>
    [Collection("db")]
    public class DraroTroBllTests
    {
        [Fact]
        public void SlabLoanInterestTakesTheYearlyRateTheSlabFormulaGivesForTheBalance()
        {
            // Formula "IF(bal_loan<=100000,5,7)": 5 % a year up to 1,00,000, else 7 %. Interest for 30 days of a 365-day year:
            //   balance 1,00,000: 1,00,000 * 5 / 100 / 365 * 30 = 1,50,000 / 365 = 410.9589..
            //   balance 2,00,000: 2,00,000 * 7 / 100 / 365 * 30 = 4,20,000 / 365 = 1,150.6849..
            var manager = new LoanProcessManager(Bll.Admin());
            Assert.Equal(150000.0 / 365, manager.CalcIntSlab(new FarPoint.Mvc.Spread.FpSpread(), "IF(bal_loan<=100000,5,7)", 100000, 365, 30), 6);
            Assert.Equal(420000.0 / 365, manager.CalcIntSlab(new FarPoint.Mvc.Spread.FpSpread(), "IF(bal_loan<=100000,5,7)", 200000, 365, 30), 6);
        }
    }

    /// <summary>Rules of 007_DraroTroBLL that need the database, through the real managers and the stand-in.</summary>
    [Collection("db")]
    public class DraroTroBllDbTests
    {
        private static void Setup(string module, string name, string value)
        {
            Bll.Exec($"UPDATE AppSetUp SET SetupValue = '{value}' WHERE DisplayValue = '{module}' AND SetupType = '{name}'");
        }

        [Fact]
        public void ConfirmationFallsConfirmMonthsAfterJoiningElseConfirmDaysElseOnJoining()
        {
            // Joining 1 April 2024:
            //   ConfirmMonths 6 (ConfirmDays 90 too): months win -> 1 October 2024
            //   ConfirmMonths 0, ConfirmDays 90: 29 days to 30 April + 31 May + 30 June -> 30 June 2024
            //   neither: the joining date
            var manager = new EmployeeManager(Bll.Admin());
            var join = new DateTime(2024, 4, 1);
            try
            {
                Setup("Masters", "ConfirmMonths", "6");
                Setup("Masters", "ConfirmDays", "90");
                Assert.Equal(new DateTime(2024, 10, 1), manager.CalculateConfirmationDate(join));
                Setup("Masters", "ConfirmMonths", "0");
                Assert.Equal(new DateTime(2024, 6, 30), manager.CalculateConfirmationDate(join));
                Setup("Masters", "ConfirmDays", "0");
                Assert.Equal(join, manager.CalculateConfirmationDate(join));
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
            var manager = new EmployeeManager(Bll.Admin());
            var employee = new Employee { emp_code = 1, DeptId = 1, GradeId = 1, BranchId = 1 };
            try
            {
                Setup("Budget", "BudgWorkForceCount", "1");
                Bll.Exec("INSERT INTO BudgetBase (FieldId, FieldName, FieldOrder, IsActive) VALUES (4, 'Department', 1, 1)");
                string msg = "";
                Bll.Exec("UPDATE empdept SET MaxBud = 5, BudConsumed = 4 WHERE DeptId = 1");
                Assert.True(manager.ValidateBudget(employee, ref msg), msg);
                Bll.Exec("UPDATE empdept SET MaxBud = 5, BudConsumed = 5 WHERE DeptId = 1");
                Assert.False(manager.ValidateBudget(employee, ref msg));
                Assert.Equal("Budget limit exceeded for Department.", msg);
                msg = "";
                Bll.Exec("UPDATE empdept SET MaxBud = 0, BudConsumed = 5 WHERE DeptId = 1");
                Assert.True(manager.ValidateBudget(employee, ref msg), msg);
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
