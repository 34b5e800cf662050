extern alias app;
using System;
using System.Collections.Generic;
using AlreRex.Areas.PayMaster.Controllers;
using DraroTro.BO;
using Xunit;
using OleDbCommand = app::System.Data.OleDb.OleDbCommand;
using OleDbType = System.Data.OleDb.OleDbType;

namespace AlreRex.Tests
{
    /// <summary>Rules of DraroTro.BLL that the employee master's confirmation date and budget check rest on, through the screen's actions.</summary>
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

    /// <summary>Loan requests and the loan process lock of DraroTro.BLL (EmpRequestManager); each test keeps to its own month and loan.</summary>
    [Collection("db")]
    public class EmpRequestManagerTests
    {
        /// <summary>An open salary month for year/mnth, as the salary month job saves it.</summary>
        private static void OpenMonth(int year, byte mnth)
        {
            var from = new DateTime(year, mnth, 1);
            new DaldeNix.DAL.SalaryMonthDB(SqlServerFixture.CompanyCode).Save(new DraroTro.BO.Salary.SalaryMonth
            {
                year = year, mnth = mnth, tot_day = DateTime.DaysInMonth(year, mnth), lock_st = "N", Checker = "", mnth_pass = "",
                ProcessDT = from, DTFrom = from, DTto = from.AddMonths(1).AddDays(-1), DtFrom1 = from, DtTo1 = from.AddMonths(1).AddDays(-1)
            });
        }

        [Fact]
        public void LockingALoanWithoutAnAdjustmentThisMonthIsSavedAndLogged()
        {
            // Loan 9701 of E0001, balance 5,000, instalment 1,000, no adjustment row in June 2035: the lock is written
            // and the process answers success (its log remark leaves the adjustment's fields blank).
            OpenMonth(2035, 6);
            Bll.Exec("INSERT INTO emploan (loan_no, emp_code, bal_loan, ins_loan, int_amount, date_taken) VALUES (9701, 1, 5000, 1000, 0, '2035-01-10')");

            string result = new DraroTro.BLL.Loan.EmpRequestManager(Bll.Admin()).Save(null, new List<int> { 9701 }, 203506);

            Assert.Equal("", result);
            Assert.Equal(1, Convert.ToInt32(DalData.Value("SELECT COUNT(*) FROM LoanBasket WHERE loan_no = 9701 AND loan_mnth_year = 203506 AND locked = 1")));
            Assert.Equal(1, Convert.ToInt32(DalData.Value("SELECT COUNT(*) FROM UserLog WHERE Remarks LIKE '%locked for%Loan No.- 9701,%'")));
        }

        [Fact]
        public void ARequestIsSavedForALoanWithNoRequestYetButNotForALoanTakenAfterTheMonth()
        {
            // July 2035: loan 9711 (taken in January) has no request yet, so it is listed for the month with request 0
            // and its request is saved; loan 9712 is taken in August, so it is not a loan of July and is refused.
            OpenMonth(2035, 7);
            Bll.Exec("INSERT INTO emploan (loan_no, emp_code, bal_loan, ins_loan, int_amount, date_taken) VALUES (9711, 1, 5000, 1000, 0, '2035-01-10'), (9712, 1, 5000, 1000, 0, '2035-08-10')");
            var manager = new DraroTro.BLL.Loan.EmpRequestManager(Bll.Admin());
            Func<int, DraroTro.BO.Loan.EmpRequest> request = loanNo => new DraroTro.BO.Loan.EmpRequest { loan_no = loanNo, RequestDt = new DateTime(2035, 7, 15), Amount = 500, Processed = "N", Narration = "" };

            Assert.Equal("", manager.Save(request(9711)));
            Assert.NotEqual("", new DraroTro.BLL.Loan.EmpRequestManager(Bll.Admin()).Save(request(9712)));

            Assert.Equal(1, Convert.ToInt32(DalData.Value("SELECT COUNT(*) FROM EmpRequest WHERE loan_no = 9711 AND mnth_year = 203507")));
            Assert.Equal(0, Convert.ToInt32(DalData.Value("SELECT COUNT(*) FROM EmpRequest WHERE loan_no = 9712")));
        }
    }
}
