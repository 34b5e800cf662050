/*
 * Checks loan-request and loan-recovery rules at the data layer against the shared database:
 * adding and editing EmpRequest rows through EmpRequestDB, looking requests up by month and
 * Processed flag, and the loan balance left after a payslip is deleted. Each test writes rows
 * under its own employee and loan numbers, so the tests in the "db" collection do not read each
 * other's rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DraroTro.BO.Loan;
using DraroTro.DAL.Loan;
using SpinePayCommon.BO;
using Xunit;

namespace AlreRex.Tests
{
    /// <summary>Rules of DraroTro.DAL that the loan request and payslip delete jobs rest on. Each test keeps to its own employees, loans and months.</summary>
    [Collection("db")]
    public class DraroTroDalTests
    {
        /// <summary>
        /// Builds a request for employee 9501 with an amount of 700; only the loan number and the
        /// Processed flag change, so a caller can pass loan 0 to reach the refusal.
        /// </summary>
        private static EmpRequest Request(int loanNo, string processed)
        {
            return new EmpRequest { emp_code = 9501, loan_no = loanNo, mnth_year = 203401, RequestDt = new DateTime(2034, 1, 5), Amount = 700, Processed = processed, EntryType = "R", Narration = "" };
        }

        [Fact]
        public void EmpRequestSaveAddsWithANewNumberEditsByThatNumberAndRefusesARequestWithoutALoan()
        {
            var db = new EmpRequestDB(SqlServerFixture.CompanyCode);
            EmpRequest request = Request(9501, "N");
            // An add returns 1 and fills RequestID on the same object, so the next Save on that
            // object edits the row instead of adding a second one.
            Assert.Equal(1, db.Save(request));
            Assert.True(request.RequestID > 0);

            request.Amount = 900;
            Assert.Equal(1, db.Save(request));
            Assert.Equal(900, Assert.Single(db.GetList(9501, 9501)).Amount);

            // Loan 0 makes Save return -1, and the Single check after it still finds exactly one
            // row, so the refused request was not stored.
            Assert.Equal(-1, db.Save(Request(0, "N")));
            Assert.Single(db.GetList(9501, 0));
        }

        [Fact]
        public void UnprocessedRequestsOfAMonthTakeBlankAndNullAsNotProcessed()
        {
            DalData.Run("INSERT INTO EmpRequest (RequestID, emp_code, loan_no, mnth_year, Amount, Processed) VALUES "
                + "(950001, 9502, 9502, 203402, 100, 'N'), (950002, 9502, 9502, 203402, 200, ''), (950003, 9502, 9502, 203402, 300, NULL), (950004, 9502, 9502, 203402, 400, 'Y')");
            var db = new EmpRequestDB(SqlServerFixture.CompanyCode);

            // The amounts are sorted before comparing, so the order GetList returns is not relied
            // on; 100, 200 and 300 come from the 'N', blank and NULL rows.
            Assert.Equal(new[] { 100.0, 200, 300 }, db.GetList(203402, "N").Select(r => r.Amount).OrderBy(a => a));
            Assert.Equal(400, Assert.Single(db.GetList(203402, "Y")).Amount);
        }

        [Fact]
        public void DeletingAPayslipPutsTheMonthsLoanRecoveryBackOnTheBalanceButNotItsInterest()
        {
            // Balance 9,000 after the month's instalment of 1,000 and interest of 100; DontDeductInterest is 0 (seeded),
            // so deleting the payslip (SalarySlipManager.DeletePayslip, PrintPayslip1's delete) restores 10,000 only.
            DalData.Run("INSERT INTO emploan (loan_no, emp_code, bal_loan) VALUES (9601, 9601, 9000)");
            DalData.Run("INSERT INTO LoanTrans (Loan_No, loan_mnth_year, entrytype, amt) VALUES (9601, 203403, 'S', 1000), (9601, 203403, 'I', 100)");
            string msg = "";

            Assert.True(new DaldeNix.BLL.SalarySlipManager(Bll.Admin()).DeletePayslip(new List<PaySlipFilter> { new PaySlipFilter { EmpCode = 9601, MnthYr = 203403 } }, true, true, ref msg), msg);

            Assert.Equal(10000, Convert.ToDouble(DalData.Value("SELECT bal_loan FROM emploan WHERE loan_no = 9601")));
            Assert.Equal(0, Convert.ToInt32(DalData.Value("SELECT COUNT(*) FROM LoanTrans WHERE Loan_No = 9601")));
        }
    }
}
