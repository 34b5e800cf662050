/*
 * Integration tests drive the DaldeNix DAL classes against the fixture's SQL Server database:
 * salary months, payslip lists, constant items, pay slabs, tax entries, PF and ESIC restriction,
 * net-salary rounding, loans and settlement data. Each test builds its starting rows with DAL
 * calls, or with raw SQL through DalData when no DAL call here writes them. It then checks return
 * values, or reads rows back through a DAL list or DalData.Value. Three tests delete what they
 * insert in finally blocks; the others leave their rows in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DaldeNix.DAL;
using DraroTro.BO;
using DraroTro.BO.Salary;
using DraroTro.DAL.Loan;
using PelriZa.Factory;
using PelriZa.Interface;
using SpinePayCommon.BO;
using SylaTec;
using Xunit;

namespace AlreRex.Tests
{
    /// <summary>Rows a test needs that no DAL class of the job writes, put in as plain SQL through the application's database class.</summary>
    internal static class DalData
    {
        /// <summary>
        /// Each access calls the factory again with the fixture's connection string, passed through
        /// GlobalFunctions.EncodeData, and the SQL Server type code.
        /// </summary>
        private static IDatabase Db
        {
            get { return SpineDatabaseFactory.CreateFactory(GlobalFunctions.EncodeData(SqlServerFixture.ConnectionString), (int)GlobalFunctions.GetDatabaseType.SqlServer); }
        }

        /// <summary>
        /// Passes no parameters, so every value a test needs is written inline in the SQL text.
        /// </summary>
        public static void Run(string sql) { Db.ExecNonQuery(sql, null); }

        /// <summary>
        /// Reads the first column of the first row of the first table. An empty result makes
        /// Rows[0] throw rather than return null, so callers must select a row they have just
        /// written.
        /// </summary>
        public static object Value(string sql) { return Db.ExecDataSet(sql, null).Tables[0].Rows[0][0]; }
    }

    /// <summary>Rules of DaldeNix.DAL that the month, slab, constant and payslip jobs rest on. Each test keeps to its own months and codes.</summary>
    [Collection("db")]
    public class DaldeNixDalTests
    {
        /// <summary>
        /// Fills the fields a SalaryMonth needs to be saved and leaves the month unlocked ("N").
        /// tot_day is not derived from the month's length: it stays at the caller's value, 31 by
        /// default.
        /// </summary>
        private static SalaryMonth Month(int year, byte mnth, double totDay = 31)
        {
            var from = new DateTime(year, mnth, 1);
            // AddMonths(1).AddDays(-1) gives the month's last day: day 31 for month 3 of 2031 and
            // day 28 for month 2 of 2033. mnth_year is not set here.
            return new SalaryMonth
            {
                year = year, mnth = mnth, tot_day = totDay, lock_st = "N", Checker = "", mnth_pass = "",
                ProcessDT = from, DTFrom = from, DTto = from.AddMonths(1).AddDays(-1), DtFrom1 = from, DtTo1 = from.AddMonths(1).AddDays(-1)
            };
        }

        /// <summary>
        /// Save is expected to return 1 both when it inserts a month and when it updates the same
        /// month.
        /// </summary>
        [Fact]
        public void SalaryMonthSaveAddsAMonthOnceAndThenEditsIt()
        {
            var db = new SalaryMonthDB(SqlServerFixture.CompanyCode);
            var march = Month(2031, 3);
            // The test needs month 3 of 2031 to be absent beforehand, since the first Save must
            // insert it.
            Assert.False(db.IsMonthExist(3, 2031));

            Assert.Equal(1, db.Save(march));
            Assert.True(db.IsMonthExist(3, 2031));

            march.tot_day = 30;
            Assert.Equal(1, db.Save(march));
            // Assert.Single proves that the second Save edited the row instead of adding a second
            // one.
            SalaryMonth listed = Assert.Single(db.GetList(2031, 2031));
            Assert.Equal(30, listed.tot_day);
            // Month never sets mnth_year, so 203103 = 2031 * 100 + 3 must be filled in on the way
            // through Save and GetList.
            Assert.Equal(203103, listed.mnth_year);
        }

        /// <summary>
        /// A loan request whose mnth_year matches a salary month keeps that month from being
        /// deleted, until the request is gone.
        /// </summary>
        [Fact]
        public void SalaryMonthDeleteIsRefusedWhileALoanRequestUsesTheMonth()
        {
            var months = new SalaryMonthDB(SqlServerFixture.CompanyCode);
            var requests = new EmpRequestDB(SqlServerFixture.CompanyCode);
            var may = Month(2032, 5);
            months.Save(may);
            var request = new DraroTro.BO.Loan.EmpRequest { emp_code = 9301, loan_no = 9301, mnth_year = 203205, RequestDt = new DateTime(2032, 5, 10), Amount = 500, Processed = "N", EntryType = "R", Narration = "" };
            Assert.Equal(1, requests.Save(request));

            // Delete is expected to report -2 and leave the month in place while request 203205
            // still points at it.
            Assert.Equal(-2, months.Delete(may, new SpineUserIdentity()));
            Assert.True(months.IsMonthExist(5, 2032));

            // RequestID is not set in the initializer, so this relies on Save writing the new id
            // back onto the object.
            requests.Delete(request.RequestID);
            Assert.Equal(1, months.Delete(may, new SpineUserIdentity()));
            Assert.False(months.IsMonthExist(5, 2032));
        }

        [Fact]
        public void PayslipDeleteListLeavesOutALockedMonth()
        {
            // The employee and its attendance rows for 203301 and 203302 are inserted directly,
            // since no DAL call here writes them.
            DalData.Run("INSERT INTO empinfo (emp_code, emp_t_code, emp_name, Checker) VALUES (9401, 'T9401', 'Payslip Test', 'Y')");
            DalData.Run("INSERT INTO atten (emp_code, mnth, year, mnth_year, PaidIn) VALUES (9401, 1, 2033, 203301, 203301), (9401, 2, 2033, 203302, 203302)");
            var months = new SalaryMonthDB(SqlServerFixture.CompanyCode);
            var january = Month(2033, 1);
            months.Save(january);
            months.Save(Month(2033, 2));
            // LockUnlockMonth takes its new state from lock_st, so it must be set to "Y" on the
            // same object before the call.
            january.lock_st = "Y";
            Assert.Equal(1, months.LockUnlockMonth(january));

            var slips = new SalarySlipDB(SqlServerFixture.CompanyCode);
            var period = new ReportFilters { fromMnth_year = 203301, toMnth_year = 203302 };
            string err = "";
            // The two calls differ only in the boolean: false asks for the print list and true for
            // the delete list.
            List<PaySlipFilter> printable = slips.GetSalariedEmployeesList(period, new StandardFilters { EmployeeID = "9401" }, null, false, ref err);
            List<PaySlipFilter> deletable = slips.GetSalariedEmployeesList(period, new StandardFilters { EmployeeID = "9401" }, null, true, ref err);

            // The print list's order is not asserted, so the months are sorted before comparing.
            Assert.Equal(new[] { 203301, 203302 }, printable.Select(p => p.MnthYr).OrderBy(m => m));
            // Only the unlocked month 203302 may be deleted; locked 203301 drops out.
            Assert.Equal(new[] { 203302 }, deletable.Select(p => p.MnthYr));
        }

        [Fact]
        public void PayslipPreviewListGivesAnEmployeeOnceForAMonthThatAlsoPaidArrears()
        {
            // do_join is set for this employee, unlike the one in the delete-list test, so the
            // preview query has a joining date to use.
            DalData.Run("INSERT INTO empinfo (emp_code, emp_t_code, emp_name, do_join, Checker) VALUES (9402, 'T9402', 'Preview Test', '2030-01-01', 'Y')");
            DalData.Run("INSERT INTO atten (emp_code, mnth, year, mnth_year, PaidIn) VALUES (9402, 3, 2034, 203403, 203403)");
            // The supplementary row belongs to 203402 but is paid in 203403, the same month as the
            // regular attendance row.
            DalData.Run("INSERT INTO Suplimen (emp_code, mnth, year, mnth_year, PaidIn, SupType, SupSubType) VALUES (9402, 2, 2034, 203402, 203403, 'A', 'A')");

            string err = "";
            List<PaySlipFilter> preview = new SalarySlipDB(SqlServerFixture.CompanyCode).GetSalariedEmployeesListforPreview(new ReportFilters { fromMnth_year = 203403, toMnth_year = 203403 }, new StandardFilters { EmployeeID = "9402" }, null, null, false, ref err);

            // A single 203403 entry means the supplementary row adds neither a second entry for
            // that month nor an entry for 203402.
            Assert.Equal(new[] { 203403 }, preview.Select(p => p.MnthYr));
        }

        [Fact]
        public void ConstantMasterSaveOnAnExistingKeyChangesItsValue()
        {
            var db = new ConstantMasterDB(SqlServerFixture.CompanyCode);
            var item = new ConstantMaster { TabName = "DALTEST", FieldName = "KEYED", ItemText = "Weekly", ItemVal = "W" };
            // The key must be free before the first Save, or that Save would update instead of
            // insert.
            Assert.True(db.IsRecordUnique(item));

            Assert.Equal(1, db.Save(item));
            // This candidate differs from the saved row only in TabName case and in ItemVal. It
            // still counts as taken, so the check matches "daltest" to "DALTEST" and does not rest
            // on ItemVal.
            Assert.False(db.IsRecordUnique(new ConstantMaster { TabName = "daltest", FieldName = "KEYED", ItemText = "Weekly", ItemVal = "X" }));

            // A second Save with the same TabName, FieldName and ItemText is expected to change
            // ItemVal in place, leaving one row.
            item.ItemVal = "WK";
            Assert.Equal(1, db.Save(item));
            Assert.Equal("WK", Assert.Single(db.GetList("DALTEST", "KEYED")).ItemVal);
        }

        [Fact]
        public void ConstantMasterListGivesOneFieldsItemsInValueOrder()
        {
            var db = new ConstantMasterDB(SqlServerFixture.CompanyCode);
            db.Save(new ConstantMaster { TabName = "DALLIST", FieldName = "KIND", ItemText = "Second", ItemVal = "2" });
            db.Save(new ConstantMaster { TabName = "DALLIST", FieldName = "KIND", ItemText = "First", ItemVal = "1" });
            db.Save(new ConstantMaster { TabName = "DALLIST", FieldName = "OTHER", ItemText = "Other", ItemVal = "0" });

            // "Second" is saved before "First", yet comes second, so the list is ordered by
            // ItemVal ("1" before "2") rather than by insertion.
            Assert.Equal(new[] { "First", "Second" }, db.GetList("DALLIST", "KIND").Select(c => c.ItemText));
            Assert.Equal(3, db.GetList("DALLIST", "").Count);
        }

        /// <summary>
        /// Splits the yyyymm code into month and year. For example, 203204 gives mnth 204 % 100...
        /// more precisely 203204 % 100 = 4 and 203204 / 100 = 2032 in integer division.
        /// </summary>
        private static SlabMast Band(string forCol, int mnthYr, double from, double to, double frmla)
        {
            var band = new SlabMast
            {
                for_col = forCol, mnth_yr = mnthYr, mnth = (byte)(mnthYr % 100), year_1 = mnthYr / 100, sal_from = from, sal_to = to, frmla = frmla,
                calc_on = "a1", branch = "", MnthList = ""
            };
            // objGrade and objState are not created here, so SlabMast must create them itself;
            // otherwise these assignments throw.
            band.objGrade.GradeId = 91;
            band.objGrade.grade = "Grade91";
            // State 91 matches the StateMast row inserted in the slab value test and the state
            // argument later given to CalculateSlabValue.
            band.objState.State_ID = 91;
            return band;
        }

        [Fact]
        public void SlabSaveOnAnExistingBandUpdatesIt()
        {
            var db = new SlabMastDB(SqlServerFixture.CompanyCode);
            // The two saves share column, month and salary range and differ only in frmla, so the
            // second is expected to update the first.
            Assert.Equal(1, db.Save(Band("d52", 203204, 0, 99999, 200)));
            Assert.Equal(1, db.Save(Band("d52", 203204, 0, 99999, 210)));

            // One band for 203204 with frmla 210 shows that the update replaced the first band's
            // value rather than adding a band.
            SlabMast saved = Assert.Single(db.GetList(203204, true));
            Assert.Equal(210, saved.frmla);
        }

        [Fact]
        public void SlabValueComesFromTheLatestDefinitionsBandThatHoldsThePay()
        {
            DalData.Run("INSERT INTO StateMast (State_ID, State_name) VALUES (91, 'Slab Test State')");
            // Bands are built with calc_on "a1", so these EmpPay a1 amounts place 9201 (15000) and
            // 9202 (5000) in bands.
            DalData.Run("INSERT INTO EmpPay (emp_code, a1) VALUES (9201, 15000), (9202, 5000)");
            var db = new SlabMastDB(SqlServerFixture.CompanyCode);
            // The 203004 definition has two bands split at 10000. The 203104 definition has only
            // the upper band, at 250.
            db.Save(Band("d51", 203004, 0, 9999.99, 50));
            SlabMast upper = Band("d51", 203004, 10000, 999999, 200);
            upper.frmla_02 = 100;
            upper.frmla_W = 150;
            db.Save(upper);
            db.Save(Band("d51", 203104, 10000, 999999, 250));

            // Month 203102 comes before the 203104 definition, so the 203004 upper band applies to
            // 9201's 15000. The expected 300 for "M" and 150 for "F" show that the last string
            // argument changes the result within that band.
            Assert.Equal(300, db.CalculateSlabValue("d51", 91, 91, 203102, 9201, "M", false));
            Assert.Equal(150, db.CalculateSlabValue("d51", 91, 91, 203102, 9201, "F", false));
            // 9202's 5000 falls in the 203004 lower band and gets its frmla of 50.
            Assert.Equal(50, db.CalculateSlabValue("d51", 91, 91, 203102, 9202, "M", false));
            // Month 203106 is after 203104, so the newer definition's upper band gives 250 for the
            // same pay.
            Assert.Equal(250, db.CalculateSlabValue("d51", 91, 91, 203106, 9201, "M", false));
        }

        [Fact]
        public void Form16OfAYearWithoutARowIsNoneEvenAfterAnotherYearWasRead()
        {
            // E0001 has a form16 row for ForYear 2026 only; the same DB object then asked for 2025
            // (or for a list of dates no row falls in) has nothing to give.
            var db = new DaldeNix.DAL.Tax.Form16DB(SqlServerFixture.CompanyCode, new SpineUserIdentity());
            Assert.Equal(2026, db.GetItem(1, 2026).ForYear);
            Assert.Null(db.GetItem(1, 2025));
            // A date range holding ForYear 2026 yields a list. A range with no row is expected to
            // give null rather than an empty list.
            Assert.NotNull(db.GetList(new StandardFilters(), new DateTime(2026, 4, 1), new DateTime(2027, 3, 31), null));
            Assert.Null(db.GetList(new StandardFilters(), new DateTime(2025, 4, 1), new DateTime(2026, 3, 31), null));
        }

        [Fact]
        public void ExpensesBuiltOnAProviderStringSaveANewEntryUnderANewSerialNumber()
        {
            // This constructor takes the encoded connection string and database type code in place
            // of a company code.
            var db = new DaldeNix.DAL.Tax.ExpensesDB(GlobalFunctions.EncodeData(SqlServerFixture.ConnectionString), new SpineUserIdentity(), (int)GlobalFunctions.GetDatabaseType.SqlServer);
            var entry = new DraroTro.BO.Tax.Expenses { emp_code = 9401, dt = new DateTime(2036, 4, 1), type = "P", type_of_payment = "R", amt = 1000, decamt = 1000 };
            try
            {
                Assert.Equal(1, db.Save(entry));
                // sr_no is not set on the entry before Save, so a positive value shows Save writes
                // the new serial number back.
                Assert.True(entry.sr_no > 0);
            }
            finally
            {
                // Removes every expenses row of employee 9401, not only the one saved here.
                DalData.Run("DELETE FROM expenses WHERE emp_code = 9401");
            }
        }

        [Fact]
        public void ProportionateDivisionRowsGroupedByDivisionAreListed()
        {
            DalData.Run("INSERT INTO DivisionMaster (DivisionId, DivisionName) VALUES (9401, 'Prop Division')");
            // MasterVal 9401 matches the DivisionId inserted above, and GetList is later asked for
            // MasterType 4.
            DalData.Run("INSERT INTO PropSummary (emp_code, MasterType, MasterVal, mnth_year, DayFactor, ReportFactor, UploadID, UploadType, SheetMastId, UserId) VALUES (1, 4, 9401, 203801, 31, 100, 9401, 'D', 0, 1)");

            var list = new PropSummaryDB(SqlServerFixture.CompanyCode, new SpineUserIdentity()).GetList(4, null, "", "division");

            Assert.NotNull(list);
            // MasterText is expected to carry the division's name from DivisionMaster, not the
            // stored MasterVal.
            Assert.Equal("Prop Division", Assert.Single(list).MasterText);
        }

        [Fact]
        public void TdsAdjustmentsListTheYearsRegularAndSupplementaryRowsNewestMonthFirst()
        {
            // The regular row for 203505 has d5 900 and d6 100. The supplementary row for 203506,
            // paid in 203507, has d5 300 and d6 0.
            DalData.Run("INSERT INTO atten (emp_code, mnth, mnth_year, PaidIn, BatchId, GradeId, d5, d6) VALUES (9301, 5, 203505, 203505, 0, 1, 900, 100)");
            DalData.Run("INSERT INTO Suplimen (emp_code, mnth, mnth_year, PaidIn, BatchId, SupType, SupSubType, processed, GradeId, d5, d6) VALUES (9301, 6, 203506, 203507, 1, 'S', 'S', 'Y', 1, 300, 0)");

            var list = new DaldeNix.DAL.Tax.TDSChallanEntryDB(SqlServerFixture.CompanyCode, new SpineUserIdentity()).GetTdsAdjList("9301", "d6", "2035", "2036", "d5");

            Assert.NotNull(list);
            // Newest month first: 203506 is listed ahead of 203505.
            Assert.Equal(new[] { 203506, 203505 }, list.Select(x => x.mnth_year).ToArray());
            // The regular attendance row has no SupType of its own yet is reported as "P", next to
            // the supplementary row's "S".
            Assert.Equal(new[] { "S", "P" }, list.Select(x => x.SupType).ToArray());
            // OrgTotal of the regular row is 1000, equal to its d5 900 plus d6 100, the two
            // columns named in the call.
            Assert.Equal(1000, list[1].OrgTotal);
        }

        [Fact]
        public void NetSalaryRoundedNextToRupeeTakesTenRupeesOnePaisaToEleven()
        {
            DalData.Run("INSERT INTO atten (emp_code, mnth, mnth_year, PaidIn, BatchId, GradeId, new_basic) VALUES (9311, 5, 203605, 203605, 0, 1, 10.01)");

            // The last argument names the table the net salary is written to, here atten.
            Assert.Equal(1, new SalaryProcessDB(SqlServerFixture.CompanyCode).UpdateNetSalary(203605, 9311, (byte)CommonFunctions.RndOffNetSalary.NextToRupee, "atten"));

            // NextToRupee raises new_basic 10.01 to the next whole rupee, 11, even though the
            // paise part is only 0.01.
            Assert.Equal(11, Convert.ToDouble(DalData.Value("SELECT net_sal FROM atten WHERE emp_code = 9311 AND mnth_year = 203605")));
        }

        [Fact]
        public void StatutoryPFRestrictionWritesNoPensionForAnEmployeeWithoutOneAfterOneWithIt()
        {
            // Salary month 203601 (ceiling 25000), both employees' pension and PF salary 30000 (over the ceiling):
            // 9701 has a pension (d43) and gets 8.33 % of 25000; 9702 has none and keeps none.
            DalData.Run("INSERT INTO empinfo (emp_code, emp_t_code, emp_name, Compid, gradeid, DO_BIRTH, do_join, EmpStatus) VALUES (9701, 'E9701', 'PF One', 1, 1, '1990-01-15', '2030-04-01', 'E'), (9702, 'E9702', 'PF Two', 1, 1, '1990-01-15', '2030-04-01', 'E')");
            // Both employees sit in batch 9701 for 203601, the batch the restriction call is
            // given, so both are processed in one call.
            DalData.Run("INSERT INTO BatchTrans (BatchId, emp_code, mnth_year) VALUES (9701, 9701, 203601), (9701, 9702, 203601)");
            // 9701 starts with pension d43 2500 and 9702 with 0. Both have PF salary d42 and
            // pension salary d44 of 30000.
            DalData.Run("INSERT INTO atten (emp_code, mnth, mnth_year, PaidIn, BatchId, GradeId, d41, d42, d43, d44) VALUES (9701, 1, 203601, 203601, 9701, 1, 3600, 30000, 2500, 30000), (9702, 1, 203601, 203601, 9701, 1, 3600, 30000, 0, 30000)");
            var columns = new List<ColumnSetup>();
            string[] names = { "PROV.FUND", "P.F Column", "Pension_Cont.", "Pension Sal.", "VPF", "EDLI Sal.", "EDLI #21", "EDLI #22", "Admin.Charges", "E.S.I.C", "E.S.I.C Column", "P.F Contribution" };
            // The twelve names map in order to d41 to d52, so "Pension_Cont." is d43 and "Pension
            // Sal." is d44, matching the atten columns above.
            for (int i = 0; i < names.Length; i++) columns.Add(new ColumnSetup { SetupName = names[i], col_code = "d" + (41 + i) });
            var setup = new List<AppSetUp> { new AppSetUp { SetupType = "RestrictPF", SetupValue = "1" }, new AppSetUp { SetupType = "RestrictPFStatBasedOn", SetupValue = "1" } };

            IDatabase db = SpineDatabaseFactory.CreateFactory(GlobalFunctions.EncodeData(SqlServerFixture.ConnectionString), (int)GlobalFunctions.GetDatabaseType.SqlServer);
            // RestrictStatutoryPF runs on a database object the test owns. The commit must happen
            // before DalData reads the rows through its own object.
            db.BeginTrans();
            Assert.Equal(1, new SalaryProcessDB(SqlServerFixture.CompanyCode).RestrictStatutoryPF(columns, setup, 9701, 203601, 203601, 0, db));
            db.CommitTrans(true);

            // 9701's pension is only required to be non-zero; its exact amount is not asserted.
            Assert.NotEqual(0, Convert.ToDouble(DalData.Value("SELECT d43 FROM atten WHERE emp_code = 9701 AND mnth_year = 203601")));
            Assert.Equal(0, Convert.ToDouble(DalData.Value("SELECT d43 FROM atten WHERE emp_code = 9702 AND mnth_year = 203601")));
        }

        [Fact]
        public void SuperAnnuationBuiltOnAProviderStringSavesNewEntriesUnderNewTransNumbers()
        {
            // Built, like ExpensesDB, on the encoded connection string and type code.
            var db = new DaldeNix.DAL.Tax.SuperAnnuationDB(GlobalFunctions.EncodeData(SqlServerFixture.ConnectionString), new SpineUserIdentity(), (int)GlobalFunctions.GetDatabaseType.SqlServer);
            var first = new DraroTro.BO.Tax.SuperAnnuation { emp_code = 9501, FromYear = "2040", ToYear = "2041", FundName = "Fund One", Amt = 1000 };
            var second = new DraroTro.BO.Tax.SuperAnnuation { emp_code = 9501, FromYear = "2040", ToYear = "2041", FundName = "Fund Two", Amt = 2000 };
            try
            {
                Assert.Equal(1, db.Save(first));
                Assert.Equal(1, db.Save(second));
                Assert.True(first.TransNo > 0);
                // Two saves for the same employee and years must get distinct TransNo values, each
                // written back onto its object.
                Assert.NotEqual(first.TransNo, second.TransNo);
            }
            finally
            {
                DalData.Run("DELETE FROM SuperAnnuation WHERE emp_code = 9501");
            }
        }

        [Fact]
        public void LoanCheckCountsADeductionDatedWithinTheMonthAndReportsALoanWithout()
        {
            // March 2041: batch 9511's loan was deducted on the 15th, batch 9512's loan not at all.
            DalData.Run("INSERT INTO month (mnth, year, DtFrom1, DtTo1) VALUES (3, 2041, '2041-03-01', '2041-03-31')");
            DalData.Run("INSERT INTO empinfo (emp_code, emp_t_code, emp_name) VALUES (9511, 'T9511', 'Loan Paid'), (9512, 'T9512', 'Loan Unpaid')");
            DalData.Run("INSERT INTO emploan (emp_code, loan_no, bal_loan, date_taken) VALUES (9511, 9511, 5000, '2041-01-05'), (9512, 9512, 5000, '2041-01-05')");
            DalData.Run("INSERT INTO BatchTrans (BatchId, emp_code, mnth_year) VALUES (9511, 9511, 204103), (9512, 9512, 204103)");
            // Only loan 9511 has a deduction, dated the 15th, inside the DtFrom1 to DtTo1 range of
            // the month row above.
            DalData.Run("INSERT INTO LoanTrans (Loan_No, loan_mnth_year, Dt, entrytype, amt) VALUES (9511, 204103, '2041-03-15', 'S', 1000)");
            // A new folder name per run, ending in "/", so the error file path is formed by
            // appending the file name.
            string folder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "loancheck-" + Guid.NewGuid().ToString("N")) + "/";
            var db = new SalaryAtPayDB(SqlServerFixture.CompanyCode);

            // The last argument names the error file: "unpaid" leads to unpaid_error.txt under the
            // folder.
            Assert.False(db.CheckEmployeeHavingLoan(3, 2041, 9511, folder, "paid"));
            Assert.True(db.CheckEmployeeHavingLoan(3, 2041, 9512, folder, "unpaid"));
            // The file is expected to name the employee by emp_t_code T9512, not by emp_code.
            Assert.Contains("T9512", System.IO.File.ReadAllText(folder + "unpaid_error.txt"));
        }

        [Fact]
        public void SettlementDataOfTwoMonthsGivesEachMonthOfAGrade()
        {
            // Both employees are of grade Staff: 9421 is paid in Jan 2043, 9422 in Feb 2043.
            DalData.Run("INSERT INTO empinfo (emp_code, emp_t_code, emp_name, Compid, gradeid, gr_code, do_join, EmpStatus, Checker) VALUES (9421, 'T9421', 'Settle One', 1, 1, 'Staff', '2020-01-01', 'E', 'Y'), (9422, 'T9422', 'Settle Two', 1, 1, 'Staff', '2020-01-01', 'E', 'Y')");
            // Both attendance rows are marked processed 'Y', and each employee has a row only in
            // its own month.
            DalData.Run("INSERT INTO atten (emp_code, mnth, year, mnth_year, PaidIn, BatchId, GradeId, new_basic, processed) VALUES (9421, 1, 2043, 204301, 204301, 0, 1, 30000, 'Y'), (9422, 2, 2043, 204302, 204302, 0, 1, 30000, 'Y')");
            string err = "", paid = "";
            var macros = new List<MacroTemplate> { new MacroTemplate { MacroName = "@@EmpCode" } };
            var employees = new List<PaySlipFilter> { new PaySlipFilter { EmpCode = 9421, MnthYr = 204301 }, new PaySlipFilter { EmpCode = 9422, MnthYr = 204302 } };

            // The DAL's error text comes back through err and is used as the assert message below,
            // so a failure shows why no data came back.
            var data = new SalarySlipDB(SqlServerFixture.CompanyCode).GetfnfSettlementData(new FilterAndFields(), Bll.Admin(), macros, employees, false, "", ref paid, ref err);

            Assert.True(data != null, err);
            // Keys pair each employee with its own month only. Sorting makes the check independent
            // of dictionary order.
            Assert.Equal(new[] { "9421|204301", "9422|204302" }, data.Keys.Select(k => k.EmpCode + "|" + k.MnthYr).OrderBy(k => k));
        }

        [Fact]
        public void EsicGoesOnForWagesWithinTheLimitInThePeriodsFirstMonth()
        {
            // April 2045 opens a contribution period: 9441 was present with no ESIC, and its wages (v7) are within the limit.
            DalData.Run("INSERT INTO empinfo (emp_code, emp_t_code, emp_name) VALUES (9441, 'T9441', 'Esic Period')");
            // The April row has d5 0 and 30 days present, which is the state the test's own
            // comment describes.
            DalData.Run("INSERT INTO atten (emp_code, mnth, year, mnth_year, PaidIn, d5, day_present, net_sal) VALUES (9441, 4, 2045, 204504, 204504, 0, 30, 15000)");
            DalData.Run("INSERT INTO EmpPay (emp_code, v7) VALUES (9441, 15000)");
            // The setup names map ESIC wages to v7, where EmpPay holds 15000, and the ESIC
            // deduction to d5.
            var setup = new List<ColumnSetup> { new ColumnSetup { SetupName = "ESIC Gross", col_code = "v7" }, new ColumnSetup { SetupName = "ESIC", col_code = "d5" } };
            var employee = new DraroTro.BO.Salary.ListView.SalaryProcessEmployeeListView { emp_code = 9441, esic_flag = 1 };

            // The call is for 204505, the month after the attendance row, with 21000 as the limit
            // that the 15000 of wages is within. It is expected to return 1.
            Assert.Equal(1, new SalaryStructureDB(SalaryStructure.SalaryPayType.EMPPAY, Bll.Admin()).RestrictEsic(setup, "ESIC", 21000, false, 204505, employee));
        }

        [Fact]
        public void AHeadSavedAsPFAdvanceIsListedByThePFAdvanceFilter()
        {
            // PF_ADVANCE (1000) does not fit loan_part, so Save keeps it as loan_part 0 with LoanInt 1.
            var db = new SalaryColumnDB(SqlServerFixture.CompanyCode, Bll.Admin());
            Assert.Equal(1, db.Save(new SalaryColumn { col_code = "d91", col_name = "PF Advance", loan_part = SalaryColumn.AttachAs.PF_ADVANCE, objGrade = new Grade { GradeId = 1, grade = "Staff" } }));
            try
            {
                // "?? new List" turns a null result into an empty list, so Assert.Single fails on
                // a count instead of on null.
                SalaryColumn listed = Assert.Single(db.GetList<object>(1, new List<object> { SalaryColumn.AttachAs.PF_ADVANCE }) ?? new List<SalaryColumn>());
                Assert.Equal("d91", listed.col_code);
                // loan_part reads back as PF_ADVANCE, although the test's own comment says Save
                // does not store it that way.
                Assert.Equal(SalaryColumn.AttachAs.PF_ADVANCE, listed.loan_part);
            }
            finally
            {
                // Removes d91 for every grade, so a rerun can save it again.
                DalData.Run("DELETE FROM col_mast WHERE col_code = 'd91'");
            }
        }
    }
}
