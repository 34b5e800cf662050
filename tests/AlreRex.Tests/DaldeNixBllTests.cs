extern alias app;
using System;
using System.Collections.Generic;
using DaldeNix.BLL;
using DaldeNix.BLL.Tax;
using DraroTro.BO;
using DraroTro.BO.Salary;
using DraroTro.BO.Salary.ListView;
using DraroTro.BO.Tax;
using PelriZa.Factory;
using PelriZa.Interface;
using SpinePayCommon.BO;
using SylaTec;
using Xunit;
using OleDbCommand = app::System.Data.OleDb.OleDbCommand;
using OleDbType = System.Data.OleDb.OleDbType;

namespace AlreRex.Tests
{
    /// <summary>The signed-in admin of the stand-in's company, as the managers take it, and the stand-in's database.</summary>
    internal static class Bll
    {
        public static SpineUserIdentity Admin()
        {
            return new SpineUserIdentity
            {
                UserId = 1,
                UserName = "admin",
                CompanyCode = GlobalFunctions.SpineEncrypt(GlobalFunctions.getHashKey(GlobalFunctions._DOTNETCOSNT), SqlServerFixture.CompanyCode)
            };
        }

        public static IDatabase Db()
        {
            return SpineDatabaseFactory.CreateFactory(GlobalFunctions.EncodeData(SqlServerFixture.ConnectionString));
        }

        public static void Exec(string sql)
        {
            Db().ExecNonQuery(sql, null);
        }

        public static TaxSlab Slab(double from, double to, double rate, double surcharge = 0, double cess = 0)
        {
            return new TaxSlab { IncomeFrom = from, IncomeTo = to, Rate = rate, Surcharge = surcharge, Cess = cess };
        }

        /// <summary>Old regime slabs of 2024-25: nil to 2.5 lakh, 5 % to 5 lakh, 20 % to 10 lakh, 30 % above.</summary>
        public static List<TaxSlab> OldSlabs(double cess = 0)
        {
            return new List<TaxSlab> { Slab(0, 250000, 0, 0, cess), Slab(250001, 500000, 5, 0, cess), Slab(500001, 1000000, 20, 0, cess), Slab(1000001, 999999999, 30, 0, cess) };
        }

        /// <summary>New regime slabs of 2023-24 and 2024-25: nil to 3 lakh, 5 % to 7, 10 % to 10, 15 % to 12, 20 % to 15, 30 % above.</summary>
        public static List<TaxSlab> NewSlabs(double cess = 0)
        {
            return new List<TaxSlab> { Slab(0, 300000, 0, 0, cess), Slab(300001, 700000, 5, 0, cess), Slab(700001, 1000000, 10, 0, cess), Slab(1000001, 1200000, 15, 0, cess), Slab(1200001, 1500000, 20, 0, cess), Slab(1500001, 999999999, 30, 0, cess) };
        }
    }

    /// <summary>Rules of DaldeNix.BLL that the tax and salary jobs rest on, worked out without the database.</summary>
    [Collection("db")]
    public class DaldeNixBllTests
    {
        private const byte Old = 0, New = 1;

        private static IncomeTaxComp Tax(double income, List<TaxSlab> slabs, int fromPeriod, byte regime, bool senior = false, bool superSenior = false, double rebateLimit = 2500)
        {
            return new TaxProjectionManager(Bll.Admin()).CalculateIncomeTax(income, slabs, false, senior, superSenior, false, fromPeriod, 0, 0, rebateLimit, regime);
        }

        [Fact]
        public void SlabTaxChargesAFullSlabOnItsWidthPlusOneAndThePartSlabOnIncomeAboveItsStartPlusOne()
        {
            // Income 10,00,000, old regime 2024-25:
            //   0..2,50,000 at 0 %                                  = 0
            //   2,50,001..5,00,000 full: width 2,49,999 + 1 = 2,50,000 at 5 %  = 12,500
            //   5,00,001..10,00,000 reached: 10,00,000 - 5,00,001 + 1 = 5,00,000 at 20 % = 1,00,000
            //   10,00,001.. starts above the income: not charged
            // Tax 1,12,500; no rebate above 5,00,000; no surcharge or cess in these slabs.
            // The last slab reached gives LastTaxRate 20, LastIncomeSlab 5,00,001 - 1 and the tax below it 12,500.
            IncomeTaxComp tax = Tax(1000000, Bll.OldSlabs(), 202404, Old, rebateLimit: 12500);
            Assert.Equal(112500, tax.TaxAmt);
            Assert.Equal(112500, tax.TotalTaxPayableAmt);
            Assert.Equal(20, tax.LastTaxRate);
            Assert.Equal(500000, tax.LastIncomeSlab);
            Assert.Equal(12500, tax.LastTaxCharged);
        }

        [Fact]
        public void OldRegimeWidensTheNilSlabTo300000ForSeniorsAnd500000ForSuperSeniors()
        {
            // Income 6,00,000, old regime:
            //   below 60: 2,50,000 at 5 % = 12,500 + (6,00,000 - 5,00,001 + 1) = 1,00,000 at 20 % = 20,000 -> 32,500
            //   senior: nil slab to 3,00,000, 5 % slab from 3,00,001: 2,00,000 at 5 % = 10,000 + 20,000 -> 30,000
            //   super senior: nil slab to 5,00,000, the 2,50,001 slab skipped -> only 20,000
            //   senior under the new regime: no shift -> 32,500
            Assert.Equal(32500, Tax(600000, Bll.OldSlabs(), 202404, Old).TaxAmt);
            Assert.Equal(30000, Tax(600000, Bll.OldSlabs(), 202404, Old, senior: true).TaxAmt);
            Assert.Equal(20000, Tax(600000, Bll.OldSlabs(), 202404, Old, senior: true, superSenior: true).TaxAmt);
            Assert.Equal(32500, Tax(600000, Bll.OldSlabs(), 202404, New, senior: true).TaxAmt);
        }

        [Fact]
        public void Rebate87AAppliesUpToTheIncomeCeilingOfThePeriodAndRegime()
        {
            // Old regime 2024-25, ceiling 5,00,000, rebate up to the 87A limit (12,500):
            //   5,00,000: 2,50,000 at 5 % = 12,500, rebate 12,500 -> 0
            //   5,00,003: 12,500 + (5,00,003 - 5,00,001 + 1) = 3 at 20 % = 0.6 -> 12,500.6 rounds to 12,501; above the ceiling, no rebate
            IncomeTaxComp atCeiling = Tax(500000, Bll.OldSlabs(), 202404, Old, rebateLimit: 12500);
            Assert.Equal(12500, atCeiling.RebateAmt);
            Assert.Equal(0, atCeiling.TotalTaxPayableAmt);
            IncomeTaxComp above = Tax(500003, Bll.OldSlabs(), 202404, Old, rebateLimit: 12500);
            Assert.Equal(0, above.RebateAmt);
            Assert.Equal(12501, above.TotalTaxPayableAmt);
            // Before 201904 the ceiling is 3,50,000: 4,00,000 -> 1,50,000 at 5 % = 7,500, no rebate;
            // from 201904 the same income is under 5,00,000: rebate min(7,500, 2,500) -> 5,000.
            Assert.Equal(7500, Tax(400000, Bll.OldSlabs(), 201804, Old).TotalTaxPayableAmt);
            Assert.Equal(5000, Tax(400000, Bll.OldSlabs(), 201904, Old).TotalTaxPayableAmt);
            // New regime from 202304: ceiling 7,00,000, rebate up to 25,000. 7,00,000 -> 4,00,000 at 5 % = 20,000 -> 0.
            // The same income in the new regime of 2022-23 has the 5,00,000 ceiling -> 20,000 stays.
            Assert.Equal(0, Tax(700000, Bll.NewSlabs(), 202404, New).TotalTaxPayableAmt);
            Assert.Equal(20000, Tax(700000, Bll.NewSlabs(), 202204, New).TotalTaxPayableAmt);
        }

        [Fact]
        public void NewRegimeMarginalReliefCapsTheTaxAtTheIncomeAbove700000()
        {
            // New regime 2024-25, income 7,10,000: 4,00,000 at 5 % = 20,000 + (7,10,000 - 7,00,001 + 1) = 10,000 at 10 % = 1,000
            // -> 21,000. Relief band 7,00,000 < income <= 7,27,778: tax = min(21,000, 7,10,000 - 7,00,000) = 10,000,
            // cess a fixed 4 % of it = 400, payable 10,400.
            IncomeTaxComp relieved = Tax(710000, Bll.NewSlabs(), 202404, New);
            Assert.Equal(10000, relieved.TaxAmt);
            Assert.Equal(400, relieved.CessAmt);
            Assert.Equal(10400, relieved.TotalTaxPayableAmt);
            // 7,27,779 is above the band: 20,000 + 27,779 at 10 % = 2,777.9 -> 22,778, no relief (no cess in these slabs).
            Assert.Equal(22778, Tax(727779, Bll.NewSlabs(), 202404, New).TotalTaxPayableAmt);
        }

        [Fact]
        public void SurchargeIsCappedAtTheIncomeAboveTheThresholdLessTheTaxOnIt()
        {
            // Old regime with a 10 % surcharge from 50,00,001. Income 50,00,100:
            //   12,500 + 1,00,000 + (10,00,001..50,00,000 full: 40,00,000 at 30 %) 12,00,000 = 13,12,500 below the top slab
            //   top slab: (50,00,100 - 50,00,001 + 1) = 100 at 30 % = 30 -> tax 13,12,530
            // Surcharge = min(10 % of 13,12,530 = 1,31,253, 50,00,100 - 50,00,000 - (13,12,530 - 13,12,500) = 70) = 70.
            var slabs = new List<TaxSlab> { Bll.Slab(0, 250000, 0), Bll.Slab(250001, 500000, 5), Bll.Slab(500001, 1000000, 20), Bll.Slab(1000001, 5000000, 30), Bll.Slab(5000001, 10000000, 30, 10) };
            IncomeTaxComp tax = Tax(5000100, slabs, 202404, Old);
            Assert.Equal(1312530, tax.TaxAmt);
            Assert.Equal(70, tax.SurchargeAmt);
            Assert.Equal(1312600, tax.TotalTaxPayableAmt);
        }

        [Fact]
        public void From2025TheNewRegimeRebateReaches1200000AndMarginalReliefFollowsTo1270588()
        {
            // 2025-26 new regime (regime 1): nil to 4 lakh, 5 % to 8, 10 % to 12, 15 % to 16, 20 % to 20, 25 % to 24, 30 % above.
            var slabs = new List<TaxSlab> { Bll.Slab(0, 400000, 0), Bll.Slab(400001, 800000, 5), Bll.Slab(800001, 1200000, 10), Bll.Slab(1200001, 1600000, 15), Bll.Slab(1600001, 2000000, 20), Bll.Slab(2000001, 2400000, 25), Bll.Slab(2400001, 999999999, 30) };
            var manager = new TaxProjectionManager(Bll.Admin());
            Func<double, IncomeTaxComp> tax = income => manager.CalculateIncomeTax_2025_26(income, slabs, new TaxInfo(), 202504, 0, 0, 2500, 1);
            // 12,00,000: 4,00,000 at 5 % = 20,000 + 4,00,000 at 10 % = 40,000 -> 60,000; rebate min(60,000, 62,400) -> 0.
            IncomeTaxComp atCeiling = tax(1200000);
            Assert.Equal(60000, atCeiling.RebateAmt);
            Assert.Equal(0, atCeiling.TotalTaxPayableAmt);
            // 12,50,000: 60,000 + (12,50,000 - 12,00,001 + 1) = 50,000 at 15 % = 7,500 -> 67,500; relief caps it at
            // 12,50,000 - 12,00,000 = 50,000, cess 4 % = 2,000 -> 52,000.
            IncomeTaxComp relieved = tax(1250000);
            Assert.Equal(50000, relieved.TaxAmt);
            Assert.Equal(52000, relieved.TotalTaxPayableAmt);
            // 13,00,000 is above 12,70,588.2: 60,000 + 1,00,000 at 15 % = 15,000 -> 75,000, no relief.
            Assert.Equal(75000, tax(1300000).TotalTaxPayableAmt);
        }

        [Fact]
        public void TheTDSRateOfA2025ResultCarriesItsSurchargeAndCessOnce()
        {
            // 2025-26 new regime, 4 % cess, 10 % surcharge above 50 lakh. Income 60,00,000 ends in the top slab
            // at 30 %: the rate with surcharge and cess is 30 x 1.10 x 1.04 = 34.32, and the withholding rate is that.
            var slabs = new List<TaxSlab> { Bll.Slab(0, 400000, 0, 0, 4), Bll.Slab(400001, 800000, 5, 0, 4), Bll.Slab(800001, 1200000, 10, 0, 4), Bll.Slab(1200001, 1600000, 15, 0, 4), Bll.Slab(1600001, 2000000, 20, 0, 4), Bll.Slab(2000001, 2400000, 25, 0, 4), Bll.Slab(2400001, 5000000, 30, 0, 4), Bll.Slab(5000001, 999999999, 30, 10, 4) };
            var manager = new TaxProjectionManager(Bll.Admin());
            IncomeTaxComp tax = manager.CalculateIncomeTax_2025_26(6000000, slabs, new TaxInfo(), 202504, 0, 0, 2500, 1);
            Assert.Equal(34.32, tax.LastTaxRate, 6);
            Assert.Equal(34.32, manager.CalculateTDSRate(tax), 6);
        }
    }

    /// <summary>Rules of DaldeNix.BLL that need the database, through the real managers and the stand-in.</summary>
    [Collection("db")]
    public class DaldeNixBllDbTests
    {
        private static void AddSlabs(string table, List<TaxSlab> slabs)
        {
            foreach (TaxSlab s in slabs)
            {
                var cmd = new OleDbCommand();
                cmd.Parameters.Add("@IncomeFrom", OleDbType.Double).Value = s.IncomeFrom;
                cmd.Parameters.Add("@IncomeTo", OleDbType.Double).Value = s.IncomeTo;
                cmd.Parameters.Add("@Rate", OleDbType.Double).Value = s.Rate;
                Bll.Db().ExecNonQuery("INSERT INTO " + table + " (f_year, IncomeFrom, IncomeTo, Rate, Surcharge, Cess, HCess) VALUES (2024, ?, ?, ?, 0, 4, 0)", cmd.Parameters);
            }
        }

        /// <summary>Old and new regime slabs of tax year 2024 (cess 4 %) and the 87A limit 12,500 of that year.</summary>
        private static void AddTaxYear2024()
        {
            AddSlabs("TaxSlab", Bll.OldSlabs(4));
            AddSlabs("TaxSlabNew", Bll.NewSlabs(4));
            Bll.Exec("INSERT INTO TaxSectionMaster (SectionHead, SectionDetails, SectionDesc, ExeptionLimit_2024, IsActive_2024) VALUES ('87A', '87A', 'Rebate', 12500, 1)");
        }

        private static void RemoveTaxYear2024()
        {
            Bll.Exec("DELETE FROM TaxSlab WHERE f_year = 2024");
            Bll.Exec("DELETE FROM TaxSlabNew WHERE f_year = 2024");
            Bll.Exec("DELETE FROM TaxSectionMaster WHERE SectionHead = '87A'");
        }

        [Fact]
        public void TdsRndOffRoundsThePayableToTenRupeesAndPutsTheDifferenceInCess()
        {
            // Old regime, income 10,00,100, cess 4 %:
            //   12,500 + 1,00,000 + (10,00,100 - 10,00,001 + 1) = 100 at 30 % = 30 -> tax 1,12,530
            //   cess 4 % = 4,501.2 -> 4,501; payable 1,17,031
            // Setting Form16/TdsRndOff "0" leaves it; "1" rounds through roundRupee to the nearest ten (unit 1 < 5: down) -> 1,17,030
            // and the difference -1 goes into cess -> 4,500.
            var manager = new TaxProjectionManager(Bll.Admin());
            IncomeTaxComp unrounded = manager.CalculateIncomeTax(1000100, Bll.OldSlabs(4), false, false, false, false, 202404, 0, 0, 12500, 0);
            Assert.Equal(4501, unrounded.CessAmt);
            Assert.Equal(117031, unrounded.TotalTaxPayableAmt);
            try
            {
                Bll.Exec("UPDATE AppSetUp SET SetupValue = '1' WHERE DisplayValue = 'Form16' AND SetupType = 'TdsRndOff'");
                IncomeTaxComp rounded = manager.CalculateIncomeTax(1000100, Bll.OldSlabs(4), false, false, false, false, 202404, 0, 0, 12500, 0);
                Assert.Equal(117030, rounded.TotalTaxPayableAmt);
                Assert.Equal(4500, rounded.CessAmt);
                Assert.Equal(4500, rounded.TotalCessAmt);
            }
            finally
            {
                Bll.Exec("UPDATE AppSetUp SET SetupValue = '0' WHERE DisplayValue = 'Form16' AND SetupType = 'TdsRndOff'");
            }
        }

        [Fact]
        public void SupplementaryTdsIsTheYearsTaxOnTheTotalLessTheTaxAlreadyPayableAndNeverNegative()
        {
            // fromPeriod 202502 (February) belongs to the tax year that began April 2024, so the 2024 slabs apply,
            // in the regime the employee chose for 2024-25 (Taxregime_2425).
            // Total income 10,00,000:
            //   new regime: 4,00,000 at 5 % = 20,000 + (10,00,000 - 7,00,001 + 1) = 3,00,000 at 10 % = 30,000 -> 50,000 + cess 2,000 = 52,000
            //   old regime: 12,500 + 1,00,000 = 1,12,500 + cess 4,500 = 1,17,000
            // TDS = year's tax - TotalTaxPayable already worked out, less any TDS deducted beyond that, at least 0.
            AddTaxYear2024();
            try
            {
                var manager = new SuplimenManager(Bll.Admin());
                Func<byte, double, double, SalaryProcessEmployeeListView> emp = (regime, payable, deducted) => new SalaryProcessEmployeeListView
                {
                    emp_code = 1, sex = "M", do_birth = new DateTime(1990, 1, 15), Taxregime_2425 = regime, TotalTaxPayable = payable, TDSAmt = deducted
                };
                Assert.Equal(32000, manager.GetTDSAmount(1000000, emp(1, 20000, 0), 202502));          // 52,000 - 20,000
                Assert.Equal(97000, manager.GetTDSAmount(1000000, emp(0, 20000, 0), 202502));          // 1,17,000 - 20,000
                Assert.Equal(27000, manager.GetTDSAmount(1000000, emp(1, 20000, 25000), 202502));      // 32,000 - (25,000 - 20,000)
                Assert.Equal(0, manager.GetTDSAmount(1000000, emp(1, 60000, 0), 202502));              // 52,000 - 60,000 < 0
                var nri = emp(1, 0, 0);
                nri.IsNRI = true;
                Assert.Equal(0, manager.GetTDSAmount(1000000, nri, 202502));                           // a non-resident gets no slab tax
            }
            finally
            {
                RemoveTaxYear2024();
            }
        }

        [Fact]
        public void SupplementarySaveNeedsTheSlabsOfTheTaxYearThatBeganTheAprilBefore()
        {
            // Slabs and limits exist for the tax year 2024 only (April 2024 .. March 2025).
            // 202403 -> April 2023: refused; 202404 and 202503 -> April 2024: pass the check and stop at the next one
            // (a remark over 150 characters); 202504 -> April 2025: refused.
            AddTaxYear2024();
            try
            {
                var manager = new SuplimenManager(Bll.Admin());
                Func<int, string> save = mnthYear =>
                {
                    string msg = "";
                    Assert.False(manager.Save(null, null, new StandardFilters(), new BatchMast { Remark = new string('x', 151) }, mnthYear, 0, false, 0, ref msg));
                    return msg;
                };
                Assert.Equal("Tax Slab / Tax Limit does not exist for FY 2023-2024", save(202403));
                Assert.Equal("Batch Remark should be less than 150 characters.", save(202404));
                Assert.Equal("Batch Remark should be less than 150 characters.", save(202503));
                Assert.Equal("Tax Slab / Tax Limit does not exist for FY 2025-2026", save(202504));
            }
            finally
            {
                RemoveTaxYear2024();
            }
        }

        [Fact]
        public void TheNewLeftEmployeesOfAprilInAProjectionFromMayAreThoseWhoLeftInTheLastAprilOfTheYear()
        {
            // May 2026 to April 2027 is the May year pattern: its April (month "4", as the page asks for it, with no
            // salary month defined) is 1 to 30 April 2027, so E9851 (left 15 April 2027) is listed, and neither E9852
            // (left 15 April 2026, before the year) nor E9853 (left 10 January 2027).
            Bll.Exec("INSERT INTO empinfo (emp_code, emp_t_code, emp_name, Compid, gradeid, gr_code, branchId, deptId, DesigId, do_join, do_left, sex, EmpStatus, Checker, IsProfessional) VALUES "
                + "(9851, 'E9851', 'Left April 2027', 1, 1, 'Staff', 1, 1, 1, '2024-04-01', '2027-04-15', 'F', 'E', 'Y', 'N'), (9852, 'E9852', 'Left April 2026', 1, 1, 'Staff', 1, 1, 1, '2024-04-01', '2026-04-15', 'M', 'E', 'Y', 'N'), "
                + "(9853, 'E9853', 'Left January 2027', 1, 1, 'Staff', 1, 1, 1, '2024-04-01', '2027-01-10', 'F', 'E', 'Y', 'N')");
            Bll.Exec("INSERT INTO EmpUserLogin (emp_code) VALUES (9851), (9852), (9853)");
            try
            {
                string errMsg = "";
                System.Data.DataTable listed = new TaxProjectionManager(Bll.Admin()).GetEmployeeList(new StandardFilters(), false, new DateTime(2027, 4, 30), new DateTime(2026, 5, 1),
                    false, 202605, 202704, false, false, false, false, false, false, true, "4", ref errMsg);
                Assert.True(listed != null, errMsg);
                Assert.Equal(new[] { "E9851" }, System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(System.Linq.Enumerable.Cast<System.Data.DataRow>(listed.Rows), r => (string)r["emp_t_code"])));
            }
            finally
            {
                Bll.Exec("DELETE FROM EmpUserLogin WHERE emp_code IN (9851, 9852, 9853)");
                Bll.Exec("DELETE FROM empinfo WHERE emp_code IN (9851, 9852, 9853)");
            }
        }

        [Fact]
        public void TallyJvPostsTheNetPayOfEachGradeOrOfEachEmployeeAsOneDebitAndOneBankCredit()
        {
            // May 2024 processed pay (atten): E0001 grade 1 net 40,000, E0008 grade 1 net 20,000, E0009 grade 2 net 10,000.
            // Net pay debit (Dr 1) to the grade's net salary ledger (Aggregate), credit (Cr 1) to the bank.
            //   JvType 1, one block per grade in grade order: grade 1 40,000 + 20,000 = 60,000, grade 2 10,000
            //   any other JvType, one block per employee in code order: 40,000, 20,000, 10,000, the ledger upper-cased
            //   last, the total row: 70,000 on both sides
            Bll.Exec("UPDATE empgrade SET TlyNetSalName = 'Staff Salary Payable' WHERE GradeId = 1");
            Bll.Exec("INSERT INTO empgrade (GradeId, grade, TlyNetSalName) VALUES (2, 'Workers', 'Workers Salary Payable')");
            Bll.Exec("INSERT INTO empinfo (emp_code, emp_t_code, emp_name, Compid, gradeid, gr_code, branchId, deptId, DesigId, do_join, sex, EmpStatus, Checker) VALUES (8, 'E0008', 'Eighth Employee', 1, 1, 'Staff', 1, 1, 1, '2024-04-01', 'F', 'E', 'Y')");
            Bll.Exec("INSERT INTO empinfo (emp_code, emp_t_code, emp_name, Compid, gradeid, gr_code, branchId, deptId, DesigId, do_join, sex, EmpStatus, Checker) VALUES (9, 'E0009', 'Ninth Employee', 1, 2, 'Workers', 1, 1, 1, '2024-04-01', 'M', 'E', 'Y')");
            Bll.Exec("INSERT INTO atten (emp_code, GradeId, net_sal, mnth_year, BatchId, BranchId, DeptId) VALUES (1, 1, 40000, 202405, 0, 1, 1), (8, 1, 20000, 202405, 0, 1, 1), (9, 2, 10000, 202405, 0, 1, 1)");
            try
            {
                var filters = new DraroTro.BO.Salary.Helpers.JvFilters { JvType = 1, JvFor = 1, Dr = 1, DrAccountName = DraroTro.BO.Salary.Helpers.JvAccNameType.Aggregate, Cr = 1, mnth_year = 202405, objStandardFilters = new StandardFilters { BankName = "HDFC" } };
                Func<System.Data.DataTable, string[]> lines = dt => System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(System.Linq.Enumerable.Cast<System.Data.DataRow>(dt.Rows),
                    r => string.Join("|", r["DR/CR"], r["DebitAmt"], r["CreditAmt"], r["Tally A/c Name"])));

                Assert.Equal(new[]
                {
                    "DR|60000||Staff Salary Payable", "CR||60000|HDFC",
                    "DR|10000||Workers Salary Payable", "CR||10000|HDFC",
                    "<b>Total<b>|70000|70000|",
                }, lines(new JVManager(Bll.Admin()).GetJVTallyData(filters)));

                filters.JvType = 2;
                Assert.Equal(new[]
                {
                    "DR|40000||STAFF SALARY PAYABLE", "CR||40000|HDFC",
                    "DR|20000||STAFF SALARY PAYABLE", "CR||20000|HDFC",
                    "DR|10000||WORKERS SALARY PAYABLE", "CR||10000|HDFC",
                    "<b>Total<b>|70000|70000|",
                }, lines(new JVManager(Bll.Admin()).GetJVTallyData(filters)));
            }
            finally
            {
                Bll.Exec("DELETE FROM atten WHERE mnth_year = 202405");
                Bll.Exec("DELETE FROM empinfo WHERE emp_code IN (8, 9)");
                Bll.Exec("DELETE FROM empgrade WHERE GradeId = 2");
                Bll.Exec("UPDATE empgrade SET TlyNetSalName = NULL WHERE GradeId = 1");
            }
        }

        [Fact]
        public void Form12BAOfAYearWithAnAccommodationIsFilledAndItsTotalHoldsTheEEPerk()
        {
            // E0001, tax year 2026-27: the form16 row of ForYear 2026 and the projection 202604..202703
            // (no previous job), a rented accommodation (P/A, 6 months) and an E/E perquisite of 5,000.
            // The accommodation row reads the form16 row of the year 2026, not of 202604; the total
            // row adds the E/E 5,000 to the other values, all 0 here.
            Bll.Exec("INSERT INTO expenses (sr_no, emp_code, dt, type, type_of_payment, nar, amt, decamt, stayingin, rent_value, cost_of_fur, rent_per_a) VALUES (9401, 1, '2026-09-30', 'P', 'A', 'Flat', 6, 6, 'M', 0, 0, 0)");
            Bll.Exec("INSERT INTO expenses (sr_no, emp_code, dt, type, type_of_payment, nar, amt, decamt) VALUES (9402, 1, '2026-09-30', 'E', 'E', 'Perk', 5000, 5000)");
            Bll.Exec("UPDATE TaxProjection SET objPreviousJobSalary = '{\"Noofmths\":0}' WHERE emp_code = 1 AND year1 = 202604");
            try
            {
                Assert.Equal(1, new Form16Manager(Bll.Admin()).FillForm12BA(1, 2026, 2027));
                List<Form12BA> rows = new DaldeNix.DAL.Tax.Form12BADB(SqlServerFixture.CompanyCode, Bll.Admin()).GetList(1);
                Assert.Equal(22, rows.Count);
                Assert.Equal(5000, rows.Find(x => x.PerkName == "Total value of perquisites").PerkValue);
            }
            finally
            {
                Bll.Exec("DELETE FROM expenses WHERE sr_no IN (9401, 9402)");
                Bll.Exec("DELETE FROM Form12BA WHERE emp_code = 1");
                Bll.Exec("UPDATE TaxProjection SET objPreviousJobSalary = NULL WHERE emp_code = 1 AND year1 = 202604");
            }
        }

        [Fact]
        public void Form24QOfQuarter4BeforeFY2020WritesEveryChapterVIARecordItsSalaryDetailCounts()
        {
            // E0001's form16 row of FY 2018-19 (no regime column before 2020), a challan of Q4 with no
            // deductee rows and a signatory: the SD record counts 11 chapter VI-A amounts (all 0 or
            // more), so 11 C6A records follow, and no blank line follows the challan's CD record.
            Bll.Exec("INSERT INTO SignatureMaster (SignId, SignName, SignDesig, AuthoName, AuthoDesig, City, Pincode) VALUES (9501, 'Signer', 'HR', 'Signer', 'HR', 'Pune', '411001')");
            Bll.Exec("INSERT INTO form16 (sr_no, emp_code, ForYear, FromDate, ToDate, gross_sal, bal1, std_ded, bal4, DedVI_Aname1, DedVI_AGramt1, DedVI_AQuamt1, DedVI_Addamt1, bal5, TotalIncome, IsNew) VALUES (9501, 1, 2018, '2018-04-01', '2019-03-31', 600000, 600000, 40000, 557600, '80C', 21600, 21600, 21600, 536000, 536000, 1)");
            Bll.Exec("INSERT INTO Form16b (sr_no, amt, dt, ChallanNo, ForFY, SurCharge, Cess, Interest, Others, BookEntry, quarter, DepDate, mnth_year, HCess, Epayment, CompId, latefilefee) VALUES (9501, 1000, '2019-03-07', '00001', 20182019, 0, 40, 0, 0, 'N', 4, '2019-03-07', 201903, 0, 1, 1, 0)");
            string folder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "form24q-" + Guid.NewGuid().ToString("N")) + "/";
            System.IO.Directory.CreateDirectory(folder);
            try
            {
                string err = "", warn = "";
                var form24Q = new Form24Q { CompId = 1, SignId = 9501, FromYear = 2018, ToYear = 2019, quarter = 4, Extension = "txt", DeductorType = "S", RD_PreviousAck = "N" };
                Assert.True(new Form24QManager(Bll.Admin()).Generate24Q_2019_Old(form24Q, folder, "24Q.txt", "24Q.err", ref err, ref warn));
                string[] lines = System.IO.File.ReadAllLines(folder + "24Q.txt");
                Assert.DoesNotContain("", lines);
                string[] sd = System.Array.Find(lines, x => x.Split('^')[1] == "SD").Split('^');
                Assert.Equal("11", sd[20]);
                Assert.Equal(11, System.Array.FindAll(lines, x => x.Split('^')[1] == "C6A").Length);
            }
            finally
            {
                System.IO.Directory.Delete(folder, true);
                Bll.Exec("DELETE FROM form16 WHERE sr_no = 9501");
                Bll.Exec("DELETE FROM Form16b WHERE sr_no = 9501");
                Bll.Exec("DELETE FROM SignatureMaster WHERE SignId = 9501");
            }
        }

        [Fact]
        public void FormA1CountsTheExemptManagersAndSupervisorsOfTheChosenStateInTheMonth()
        {
            // E0001 (Head Office, state 1, paid in December 2026) is an LWF manager and a supervisor:
            // Form A1 of December 2026 counts 1 of each for state 1 and none for state 2.
            Bll.Exec("INSERT INTO MacroMaster (ModuleName, MacroName, TabName, FieldName, FieldCaption, ColType, Srno, IsPrintable) VALUES ('FormA1', '@@com_name', 'user_info', 'com_name', 'Company', 'MASTER', 1, 1)");
            Bll.Exec("UPDATE empinfo SET IsSupervisor = 'Y', IsLwfManager = 'Y' WHERE emp_code = 1");
            try
            {
                Func<int, string[]> counts = state =>
                {
                    var macros = new FormA1Manager(Bll.Admin()).GetFormA1Data(1, state, 202612, 0, "d1", "v1", "a1", 1, new List<MacroTemplate> { new MacroTemplate { MacroName = "@@com_name" } });
                    string table = System.Linq.Enumerable.Single(macros, x => x.MacroName == "@@A1TableCal").MacroValue.ToString();
                    return System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(System.Linq.Enumerable.Cast<System.Text.RegularExpressions.Match>(
                        System.Text.RegularExpressions.Regex.Matches(table, "pull-right'>([^<]*)</span></td><td>NIL")), m => m.Groups[1].Value));
                };
                Assert.Equal(new[] { "1.00", "1.00" }, counts(1));
                Assert.Equal(new[] { "0.00", "0.00" }, counts(2));
            }
            finally
            {
                Bll.Exec("UPDATE empinfo SET IsSupervisor = NULL, IsLwfManager = NULL WHERE emp_code = 1");
                Bll.Exec("DELETE FROM MacroMaster WHERE ModuleName = 'FormA1'");
            }
        }

        [Fact]
        public void TdsChallanOfZeroAmountIsRefusedAlsoWhenTheDepositDateIsCheckedAgainstTheQuarter()
        {
            // The seeded setup TDSChallan / DoNotValidateQuarter is 0, so the deposit date is checked against the
            // quarter: 10 May 2024 lies in quarter 1 of 2024-25 and passes; the amount check follows and refuses 0.
            var challan = new Form16B { ChallanNo = "91001", DepDate = new DateTime(2024, 5, 10), BSRCode = "0510001", dt = new DateTime(2024, 5, 7), chqno = "504321", ChallanDoc = "", quarter = 1, ForFY = 20242025, amt = 0 };
            try
            {
                Assert.Equal("TDS Rs." + SylaTec.Properties.Resources.CannotBeZero, new TDSChallanEntryManager(Bll.Admin()).SaveForm16B(challan));
            }
            finally
            {
                Bll.Exec("DELETE FROM Form16b WHERE ChallanNo = '91001'");
            }
        }

        [Fact]
        public void StatutoryTrackerSaveThatFailsValidationAfterASavedEntryReportsTheFault()
        {
            // One manager saves a complete entry, then an entry without a responsible person: the second is refused.
            var manager = new StatutoryTrackingManager(Bll.Admin());
            Func<string, StatutoryTracking> entry = respPer => new StatutoryTracking
            {
                RespPer = respPer, PayType = 1, AppStatus = 1, GovDept = 1, AmtDue = 5000, UserId = 1, Remark = "",
                DueDt = new DateTime(2024, 5, 15), ExecDt = new DateTime(2024, 5, 14)
            };
            try
            {
                Assert.Equal("", manager.Save(entry("Tracker Test"), new List<PageField>()));
                Assert.NotEqual("", manager.Save(entry(""), new List<PageField>()));
            }
            finally
            {
                Bll.Exec("DELETE FROM StatutoryTracking WHERE RespPer IN ('Tracker Test', '')");
            }
        }

        [Fact]
        public void LtaBlockWithAllFourYearsExemptIsRefused()
        {
            // Without a year carried forward from the block before, at most two of the four block years may be exempt.
            var row = new EmpLTA
            {
                objEmployee = new Employee { emp_code = 1, emp_t_code = "E0001" }, objSingleSelection = new SingleSelection { Sngl_GradeID = "1" }, Col_code = "a1",
                ExmpYear1 = 2018, ExmpYear2 = 2019, ExmpYear3 = 2020, ExmpYear4 = 2021,
                ExemptedYear1 = "Y", ExemptedYear2 = "Y", ExemptedYear3 = "Y", ExemptedYear4 = "Y"
            };
            try
            {
                Assert.Equal("Maximum two years can be selected at a time.", new EmpLTAManager(Bll.Admin()).Save(new List<EmpLTA> { row }));
            }
            finally
            {
                Bll.Exec("DELETE FROM EmpLTA WHERE Emp_Code = 1");
            }
        }

        [Fact]
        public void EsicDeclarationHoldsOneEntryForEachEmployee()
        {
            // Seeded employees E0021 and E0022; the template asks for no macro of its own.
            var data = new ESICManager(Bll.Admin()).GetESICDeclarationData(new StandardFilters { EmployeeID = "21,22" }, new List<MacroTemplate>());
            Assert.NotNull(data);
            Assert.Equal(2, data.Count);
        }

        [Fact]
        public void TallyJvDebitsTotalEarningsWhenEarningCategoriesAreOnWithoutACostCentreBreakup()
        {
            // May 2024 processed pay (atten): E0001 grade 1, basic 30,000, net 25,000. Dr 2 debits the total
            // earnings to the grade's basic ledger; with earning categories on and no cost-centre breakup,
            // the voucher still comes out, with no cost-centre lines.
            Bll.Exec("UPDATE empgrade SET TlyBasicName = 'Staff Salary', TlyNetSalName = 'Staff Salary Payable' WHERE GradeId = 1");
            Bll.Exec("INSERT INTO atten (emp_code, GradeId, new_basic, a1, a2, d1, d2, d3, net_sal, mnth_year, BatchId, BranchId, DeptId) VALUES (1, 1, 30000, 0, 0, 3000, 200, 1800, 25000, 202405, 0, 1, 1)");
            try
            {
                var filters = new DraroTro.BO.Salary.Helpers.JvFilters { JvType = 1, JvFor = 1, Dr = 2, catAllowance = true, DrAccountName = DraroTro.BO.Salary.Helpers.JvAccNameType.Aggregate, Cr = 1, mnth_year = 202405, objStandardFilters = new StandardFilters { BankName = "HDFC" } };
                var dt = new JVManager(Bll.Admin()).GetJVTallyData(filters);

                Assert.NotNull(dt);
                Assert.Equal(new[] { "DR|Total Earning|30000||Staff Salary" },
                    System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(System.Linq.Enumerable.Where(System.Linq.Enumerable.Cast<System.Data.DataRow>(dt.Rows), r => (string)r["DR/CR"] == "DR"),
                        r => string.Join("|", r["DR/CR"], r["Particular"], r["DebitAmt"], r["CreditAmt"], r["Tally A/c Name"]))));
            }
            finally
            {
                Bll.Exec("DELETE FROM atten WHERE mnth_year = 202405");
                Bll.Exec("UPDATE empgrade SET TlyBasicName = NULL, TlyNetSalName = NULL WHERE GradeId = 1");
            }
        }

        [Fact]
        public void ACrossTabByBranchWithAMonthSubRowFillsTheBranchMonthLine()
        {
            // December 2026: E0001 of Head Office, Administration, basic 30,000. Rows by branch, a month sub-row,
            // columns by department, one value column: the branch's December line carries the basic.
            var report = new DaldeNix.BO.ReportWriter.CrossTabReport { row = "Branch", subRow = "mnth_year", column = "Department" };
            report.PageFieldList = new List<PageField>
            {
                new PageField { TabName = "ALLOWSAL", FieldName = "new_basic", FieldCaption = "Basic", ColType = "SALARY" },
                new PageField { TabName = "empbranch", FieldName = "branch", FieldCaption = "Branch" },
                new PageField { TabName = "empinfo", FieldName = "branchid", FieldCaption = "branchid" },
                new PageField { TabName = "empdept", FieldName = "dept", FieldCaption = "Department" },
                new PageField { TabName = "empinfo", FieldName = "deptid", FieldCaption = "deptid" },
                new PageField { TabName = "DAYSSAL", FieldName = "mnth_year", FieldCaption = "mnth_year" },
            };
            report.Filters = new StandardFilters { EmployeeStatus = "Current" };
            report.ReportFilters = new ReportFilters { fromMnth_year = 202612, toMnth_year = 202612, BaseOnMasterActual = false, BaseOnMasterLatest = true };
            string msg = "";

            var dt = new DaldeNix.BLL.ReportWriter.ReportWriterManager(Bll.Admin()).GetCrossTabReportWriterData(report, 1, ref msg);

            Assert.NotNull(dt);
            Assert.Equal(new[] { "<strong>Branch</strong>|<strong>Salary Month Year</strong>|<strong style='float:left'>Basic</strong>", "Head Office|Dec - 2026|30000" },
                System.Linq.Enumerable.Select(System.Linq.Enumerable.Cast<System.Data.DataRow>(dt.Rows), r => string.Join("|", r.ItemArray)));
        }

        [Fact]
        public void TheDetailedEmployeeCountOfAMonthWithNoEventsIsAnEmptyReport()
        {
            // January 2000 is before every employee's joining, so the month has no rows at all.
            string errMsg = "";
            var report = new EmpCountAnalysisManager(Bll.Admin()).EmpCountAnalysisReport(new StandardFilters(), 200001, "Branch", 2, ref errMsg);
            Assert.NotNull(report);
            Assert.Empty(report.Rows);
        }

        [Fact]
        public void AnIncrementAboveTheThresholdFromTheLastKeptMonthIsKept()
        {
            // 100, 150, 200 with a threshold of 60: February (+50) goes, March is +100 from January and stays.
            Bll.Exec("INSERT INTO EmpPayHis (emp_code, mnth_year, new_basic) VALUES (1, 203001, 100), (1, 203002, 150), (1, 203003, 200)");
            try
            {
                var columns = new List<SalaryColumn> { new SalaryColumn { col_code = "new_basic", col_name = "Basic" } };
                var report = new IncrementHistoryReportManager(Bll.Admin()).GetList(new StandardFilters { EmployeeID = "1" }, columns, "203001", "203003", 60, false, false);
                Assert.NotNull(report);
                Assert.Equal(4, report.Columns.Count);
                Assert.Equal(CommonFunctions.GetMonthYearName(203001, "MMM"), report.Columns[2].ColumnName);
                Assert.Equal(CommonFunctions.GetMonthYearName(203003, "MMM"), report.Columns[3].ColumnName);
            }
            finally
            {
                Bll.Exec("DELETE FROM EmpPayHis WHERE emp_code = 1 AND mnth_year BETWEEN 203001 AND 203003");
            }
        }

        [Fact]
        public void OpeningASalaryMonthIsRefusedWithoutAValidLicence()
        {
            // SalaryMonthManager.Save checks the licence before anything else of the month; the
            // licence check refuses, so the save ends in the code's own message and writes nothing.
            var manager = new SalaryMonthManager(Bll.Admin());
            var month = new SalaryMonth { mnth = 4, year = 2025, mnth_year = 202504, tot_day = 30, status = 1, lock_st = "N", DTFrom = new DateTime(2025, 4, 1), DTto = new DateTime(2025, 4, 30), DtFrom1 = new DateTime(2025, 4, 1), DtTo1 = new DateTime(2025, 4, 30) };
            Assert.Equal("Invalid license key !!", manager.Save(month, false, new List<PageField>()));
            Assert.Null(manager.GetItem((byte)4, 2025));
        }

        [Fact]
        public void Form12BATotalIncludesTheTaxableLtaClaimedAboveItsAllowedValue()
        {
            // E0001 claimed 12,000 of LTA (L/T) in 2026-27 against an allowed 10,000: the LTA row shows 12,000,
            // 2,000 of it taxable, and the total row adds that 2,000 to its own 10,000.
            Bll.Exec("INSERT INTO expenses (sr_no, emp_code, dt, type, type_of_payment, nar, amt, decamt) VALUES (9403, 1, '2026-09-30', 'L', 'T', 'LTA', 12000, 12000)");
            try
            {
                var rows = new List<Form12BA> { new Form12BA { PerkName = "Taxable LTA", PerkValue = 10000 }, new Form12BA { PerkName = "Total value of perquisites", PerkValue = 10000 } };
                string html = (string)typeof(Form16Manager).GetMethod("TableBuilder", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                    .Invoke(new Form16Manager(Bll.Admin()), new object[] { new StandardFilters { EmployeeID = "1" }, rows, 2026, 2027 });
                Func<string, string> value = perk => System.Text.RegularExpressions.Regex.Match(html, perk + "</p></td><td class='col-lg-2'><p class='text-black text-center'>([^<]*)<").Groups[1].Value;
                Assert.Equal(new DaldeNix.DAL.SalarySlipDB(SqlServerFixture.CompanyCode).formatData(12000.0, 11, ""), value("Taxable LTA"));
                Assert.Equal(value("Taxable LTA"), value("Total value of perquisites"));
            }
            finally
            {
                Bll.Exec("DELETE FROM expenses WHERE sr_no = 9403");
            }
        }

        [Fact]
        public void AnAttendanceImportForAnEmployeeWithoutAStoredRecordSavesANewOneWithItsDays()
        {
            // E0001 has no attendance row for May 2031; the file gives 30 total days and 2 days of sick leave:
            // a new row is saved with 30 - 2 = 28 days present.
            string file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "atpay-" + Guid.NewGuid().ToString("N") + ".txt");
            System.IO.File.WriteAllText(file, "Code\tTotal Days\tSick Leave\nE0001\t30\t2\n");
            var employees = new System.Data.DataTable();
            employees.Columns.Add("emp_t_code");
            employees.Columns.Add("emp_code");
            employees.Rows.Add("E0001", 1);
            var columns = new List<SalaryColumn> { new SalaryColumn { col_code = "tot_day", col_name = "Total Days" }, new SalaryColumn { col_code = "sk_leave", col_name = "Sick Leave" } };
            try
            {
                Assert.Equal("", new SalaryProcessManager(Bll.Admin()).ImportAtPayDaysOrSalary(file, DraroTro.BO.Salary.Enum.ImportType.AttendanceStructure, 203105, false, columns, employees));
                Func<string, double> saved = column => Convert.ToDouble(DalData.Value("SELECT " + column + " FROM Atten_Basket WHERE emp_code = 1 AND mnth_year = 203105"));
                Assert.Equal(new[] { 30.0, 2, 28 }, new[] { saved("tot_day"), saved("sk_leave"), saved("day_present") });
            }
            finally
            {
                System.IO.File.Delete(file);
                Bll.Exec("DELETE FROM Atten_Basket WHERE mnth_year = 203105");
            }
        }

        [Fact]
        public void AnXLTemplateRowWithAnEmptyStyledCellIsFilledAndAnUnfilledHeaderMacroIsLeftAsItIs()
        {
            // December 2026 pay, one row for E0001: its serial, an empty styled cell, its month and its payslip note. The header
            // names a listed macro that is no company field (a sponsor's outside Qatar and Bahrain): it stays as it is.
            string folder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "xlbuilder-" + Guid.NewGuid().ToString("N")) + System.IO.Path.DirectorySeparatorChar;
            System.IO.Directory.CreateDirectory(folder);
            System.IO.File.WriteAllText(folder + "template.xml", "<?xml version=\"1.0\"?><Workbook xmlns=\"urn:schemas-microsoft-com:office:spreadsheet\" xmlns:ss=\"urn:schemas-microsoft-com:office:spreadsheet\"><Worksheet ss:Name=\"Pay\"><Table ss:ExpandedRowCount=\"3\">"
                + "<Row><Cell><Data ss:Type=\"String\">Sponsor @@sponsorname</Data></Cell></Row>"
                + "<Row><Cell><Data ss:Type=\"String\">No.</Data></Cell><Cell ss:StyleID=\"s1\"/><Cell><Data ss:Type=\"String\">Month</Data></Cell></Row>"
                + "<Row><Cell><Data ss:Type=\"String\">@@SRNO</Data></Cell><Cell ss:StyleID=\"s1\"/><Cell><Data ss:Type=\"String\">@@SalaryMonth</Data></Cell><Cell><Data ss:Type=\"String\">@@Notes</Data></Cell></Row>"
                + "</Table></Worksheet></Workbook>");
            Bll.Exec("INSERT INTO atten1 (emp_code, mnth_year, Notes, NoteType) VALUES (1, 202612, 'Sent to the bank on the 2nd', 'M')");
            Bll.Exec("INSERT INTO MacroMaster (ModuleName, MacroName, TabName, FieldName, FieldAlias, IsPrintable, Srno) VALUES ('XLBuilder', '@@sponsorname', 'SponsorMaster', 'SponsorName', 'Header', 1, 1), ('XLBuilder', '@@emp_t_code', 'empinfo', 'emp_t_code', 'Details', 1, 2)");
            try
            {
                var request = new SpinePayCommon.BO.Helpers.XLBuilder { objReportFilters = new ReportFilters { fromMnth_year = 202612, toMnth_year = 202612 }, objStandardFilters = new StandardFilters { EmployeeStatus = "Current" } };
                string msg = "", fileName = "pay.xml", words = "";
                double total = 0;
                int count = 0;
                var sponsor = new Sponsor();

                Assert.True(new DaldeNix.BLL.ReportWriter.XLBuilderManager(Bll.Admin()).GenerateFile(request, folder + "template.xml", folder, ref msg, ref fileName, ref total, ref words, ref sponsor, ref count), msg);
                string written = System.IO.File.ReadAllText(folder + fileName);
                Assert.Contains("Sponsor @@sponsorname", written);
                Assert.Contains(">1</Data></Cell><Cell ss:StyleID=\"s1\" /><Cell><Data ss:Type=\"String\">" + CommonFunctions.GetMonthYearName(202612, "MMM") + "<", written);
                Assert.Contains(">Sent to the bank on the 2nd<", written);
            }
            finally
            {
                Bll.Exec("DELETE FROM MacroMaster WHERE ModuleName = 'XLBuilder'");
                Bll.Exec("DELETE FROM atten1 WHERE emp_code = 1 AND Notes = 'Sent to the bank on the 2nd'");
                System.IO.Directory.Delete(folder, true);
            }
        }

        /// <summary>Writes the one-row template of cells into a fresh folder and fills it for E0001's December 2026 pay, by the old or the present builder; null when no file is written.</summary>
        private static string FillXLTemplate(string cells, bool old)
        {
            string folder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "xlbuilder-" + Guid.NewGuid().ToString("N")) + System.IO.Path.DirectorySeparatorChar;
            System.IO.Directory.CreateDirectory(folder);
            System.IO.File.WriteAllText(folder + "template.xml", "<?xml version=\"1.0\"?><Workbook xmlns=\"urn:schemas-microsoft-com:office:spreadsheet\" xmlns:ss=\"urn:schemas-microsoft-com:office:spreadsheet\"><Worksheet ss:Name=\"Pay\"><Table ss:ExpandedRowCount=\"2\">"
                + "<Row><Cell><Data ss:Type=\"String\">No.</Data></Cell></Row><Row>" + cells + "</Row></Table></Worksheet></Workbook>");
            try
            {
                var request = new SpinePayCommon.BO.Helpers.XLBuilder { objReportFilters = new ReportFilters { fromMnth_year = 202612, toMnth_year = 202612 }, objStandardFilters = new StandardFilters { EmployeeStatus = "Current" } };
                string msg = "", fileName = "pay.xml", words = "";
                double total = 0;
                int count = 0;
                var sponsor = new Sponsor();
                var manager = new DaldeNix.BLL.ReportWriter.XLBuilderManager(Bll.Admin());
                bool written = old ? manager.GenerateFileOld(request, folder + "template.xml", folder, ref msg, ref fileName, ref total, ref words, ref sponsor, ref count)
                    : manager.GenerateFile(request, folder + "template.xml", folder, ref msg, ref fileName, ref total, ref words, ref sponsor, ref count);
                return written ? System.IO.File.ReadAllText(folder + fileName) : null;
            }
            finally
            {
                System.IO.Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void AnXLTemplateEmployeeDateThatIsEmptyIsWrittenBlank()
        {
            // E0001's PF joining date, first as the empty-date sentinel 1900-01-01, then missing: the cell is blank both times.
            Bll.Exec("INSERT INTO MacroMaster (ModuleName, MacroName, TabName, FieldName, FieldAlias, IsPrintable, Srno, FieldTypeId) VALUES ('XLBuilder', '@@emp_t_code', 'empinfo', 'emp_t_code', 'Details', 1, 1, 0), ('XLBuilder', '@@PFJoinDate', 'empinfo', 'PF_joindt', 'Details', 1, 2, 12)");
            try
            {
                string cells = "<Cell><Data ss:Type=\"String\">@@SRNO</Data></Cell><Cell><Data ss:Type=\"String\">@@PFJoinDate</Data></Cell>";
                Bll.Exec("UPDATE empinfo SET PF_joindt = '1900-01-01' WHERE emp_code = 1");
                Assert.Contains(">1</Data></Cell><Cell><Data ss:Type=\"String\"></Data></Cell></Row>", FillXLTemplate(cells, false));
                Bll.Exec("UPDATE empinfo SET PF_joindt = NULL WHERE emp_code = 1");
                Assert.Contains(">1</Data></Cell><Cell><Data ss:Type=\"String\"></Data></Cell></Row>", FillXLTemplate(cells, false));
            }
            finally
            {
                Bll.Exec("UPDATE empinfo SET PF_joindt = NULL WHERE emp_code = 1");
                Bll.Exec("DELETE FROM MacroMaster WHERE ModuleName = 'XLBuilder'");
            }
        }

        [Fact]
        public void TheOldXLTemplateWritesTheEmployeesOwnSexAndItsDateAndNumberColumns()
        {
            // E0001 (ticket 1) recorded as female, PF joining date 1 April 2025: Female (not the first constant, Male), the date and the number.
            Bll.Exec("INSERT INTO MacroMaster (ModuleName, MacroName, TabName, FieldName, FieldAlias, IsPrintable, Srno, FieldTypeId) VALUES ('XLBuilder', '@@emp_t_code', 'empinfo', 'emp_t_code', 'Details', 1, 1, 0), ('XLBuilder', '@@Sex', 'empinfo', 'sex', 'Details', 1, 2, 0), ('XLBuilder', '@@PFJoinDate', 'empinfo', 'PF_joindt', 'Details', 1, 3, 12), ('XLBuilder', '@@Ticket', 'empinfo', 'ticket_no', 'Details', 1, 4, 0)");
            Bll.Exec("UPDATE empinfo SET sex = 'F', PF_joindt = '2025-04-01' WHERE emp_code = 1");
            try
            {
                string written = FillXLTemplate("<Cell><Data ss:Type=\"String\">@@Sex</Data></Cell><Cell><Data ss:Type=\"String\">@@PFJoinDate</Data></Cell><Cell><Data ss:Type=\"String\">@@Ticket</Data></Cell>", true);
                Assert.Contains(">Female</Data></Cell><Cell><Data ss:Type=\"String\">01-Apr-2025</Data></Cell><Cell><Data ss:Type=\"String\">1</Data></Cell></Row>", written);
            }
            finally
            {
                Bll.Exec("UPDATE empinfo SET sex = 'M', PF_joindt = NULL WHERE emp_code = 1");
                Bll.Exec("DELETE FROM MacroMaster WHERE ModuleName = 'XLBuilder'");
            }
        }
    }
}
