/*
 * Drives the bank payment jobs and the approval mail through their managers, against the services
 * process that ServicesFixture starts once for the whole class. Each test makes its own
 * registration or user under a random tag, so accounts, corporate ids and addresses do not collide
 * on the shared database. A payment needs an OTP: GenerateOTPNumber has the bank issue one, and
 * the test reads the issued code from the bank log through the fixture before saving the batch.
 * Results are checked in the stored batch and by asking the bank again for each transaction and
 * for the balance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DaldeNix.BLL.BankAPI;
using DaldeNix.DAL.BankAPI;
using DraroTro.BLL;
using DraroTro.BO.BankAPI;
using SpinePayCommon.BO;
using SpinePayCommon.DAL;
using SylaTec;
using Xunit;

namespace AlreRex.Tests
{
    /// <summary>The jobs that reach outside servers, run through their managers on the stand-ins.</summary>
    [Collection("db")]
    public class ServicesTests : IClassFixture<ServicesFixture>
    {
        /// <summary>
        /// The fixture xUnit creates once for the class and hands to each test instance.
        /// </summary>
        private readonly ServicesFixture services;

        public ServicesTests(ServicesFixture services)
        {
            this.services = services;
        }

        /// <summary>
        /// An identity with only a user id and the encrypted company code, the two things the
        /// managers here are given.
        /// </summary>
        private static SpineUserIdentity SignedIn(int userId)
        {
            return new SpineUserIdentity { UserId = userId, CompanyCode = GlobalFunctions.SpineEncrypt(GlobalFunctions.getHashKey(GlobalFunctions._DOTNETCOSNT), SqlServerFixture.CompanyCode) };
        }

        /// <summary>
        /// IFSC, TXNTYPE and MNTHYEAR are fixed, so payments in one batch differ only in accounts,
        /// payee and amount.
        /// </summary>
        private static BankAPI_Trans_IC Payment(string debitAcc, string creditAcc, string payee, decimal amount)
        {
            // STATUS: the batch's first save counts each payment by its status (STATUS.ToUpper()) before the bank is called.
            return new BankAPI_Trans_IC { emp_code = 1, STATUS = "PENDING", DEBITACC = debitAcc, CREDITACC = creditAcc, IFSC = "ICIC0000001", PAY_AMT = amount, TXNTYPE = "NFT", PAYEENAME = payee, MNTHYEAR = 202612 };
        }

        [Fact]
        public void APaymentBatchIsPaidFromTheDebitAccountAndEachTransactionIsFoundByInquiry()
        {
            // Eight upper-case hex characters from a new Guid make this run's account, CORPID and
            // URN unique.
            string tag = Guid.NewGuid().ToString("N").Substring(0, 8).ToUpper();
            string debitAcc = "0001" + tag;
            var registration = new Registration_IC { AGGRNAME = "PAYROLL", AGGRID = "AGGR0001", CORPID = "CORP" + tag, USERID = "user01", URN = "URN" + tag, STATUS = "Registered", AccountNo = debitAcc };
            Assert.Equal(1, new Registration_ICDB(SqlServerFixture.CompanyCode).Save(registration));
            var manager = new BankPayment_ICManager(SignedIn(1));
            // The bank reports 10000000.00 for the new account before any payment.
            Assert.Equal("10000000.00", manager.GetBalanceInquiry(new BalanceInquiry { ACCOUNTNO = debitAcc }).EFFECTIVEBAL);

            // The UNIQUEID returned here goes on the first payment. The code itself is taken from
            // the bank log, matched on AGGRID, CORPID, USERID and URN.
            var otp = manager.GenerateOTPNumber(registration.ID);
            var payments = new List<BankAPI_Trans_IC> { Payment(debitAcc, "100200300", "First Payee", 1500.50m), Payment(debitAcc, "400500600", "Second Payee", 2499.25m) };
            payments[0].UNIQUEID = otp.UNIQUEID;
            payments[0].OTP = services.IssuedOtp(registration.AGGRID, registration.CORPID, registration.USERID, registration.URN);
            // The second payment gets its own new UNIQUEID and carries no OTP.
            payments[1].UNIQUEID = Guid.NewGuid().ToString("N").ToUpper();
            // TOT_PAY_AMT is the sum of the two payments, 1500.50 + 2499.25 = 3999.75, and
            // EMPCOUNT matches the two payments.
            var batch = new BankAPI_Batch_IC { BATCHCODE = "PAY-" + tag, BATCHREMARK = "December salary", MNTHYEAR = 202612, REGISTEREDACCID = registration.ID, TXNTYPE = "NFT", EMPCOUNT = 2, TOT_PAY_AMT = 3999.75m };
            // An empty string from Save means the batch went through. The batch is passed by ref,
            // and its BATCHID is read after the call to list the payments.
            Assert.Equal("", manager.Save(payments, ref batch));

            var paid = manager.GetList(batch.BATCHID);
            // Both sides are sorted before comparing, so the order GetList returns does not
            // matter.
            Assert.Equal(payments.Select(p => p.UNIQUEID).OrderBy(u => u), paid.Select(p => p.UNIQUEID).OrderBy(u => u));
            Assert.Equal(new[] { "SUCCESS", "SUCCESS" }, paid.Select(p => p.STATUS));
            foreach (var payment in paid)
            {
                var found = manager.GetTransactionInquiry(new TransactionInquiry { AGGRID = registration.AGGRID, CORPID = registration.CORPID, USERID = registration.USERID, URN = registration.URN, UNIQUEID = payment.UNIQUEID });
                Assert.Equal("SUCCESS", found.STATUS);
                // Each inquiry must find the payment paid, with a UTR number starting with "UTR".
                Assert.StartsWith("UTR", found.UTRNUMBER);
            }
            // 10000000.00 - 3999.75 = 9996000.25, so both payments were debited from the account.
            Assert.Equal("9996000.25", manager.GetBalanceInquiry(new BalanceInquiry { ACCOUNTNO = debitAcc }).EFFECTIVEBAL);
        }

        [Fact]
        public void APaymentWithNoStatusYetIsStoredAndPaid()
        {
            string tag = Guid.NewGuid().ToString("N").Substring(0, 8).ToUpper();
            string debitAcc = "0002" + tag;
            var registration = new Registration_IC { AGGRNAME = "PAYROLL", AGGRID = "AGGR0001", CORPID = "CORP" + tag, USERID = "user01", URN = "URN" + tag, STATUS = "Registered", AccountNo = debitAcc };
            Assert.Equal(1, new Registration_ICDB(SqlServerFixture.CompanyCode).Save(registration));
            var manager = new BankPayment_ICManager(SignedIn(1));
            var otp = manager.GenerateOTPNumber(registration.ID);
            var payment = Payment(debitAcc, "700800900", "Only Payee", 1000m);
            // Clears the PENDING status that Payment sets, which is the case this test names.
            payment.STATUS = null;
            payment.UNIQUEID = otp.UNIQUEID;
            payment.OTP = services.IssuedOtp(registration.AGGRID, registration.CORPID, registration.USERID, registration.URN);
            var batch = new BankAPI_Batch_IC { BATCHCODE = "PAY-" + tag, BATCHREMARK = "December salary", MNTHYEAR = 202612, REGISTEREDACCID = registration.ID, TXNTYPE = "NFT", EMPCOUNT = 1, TOT_PAY_AMT = 1000m };

            Assert.Equal("", manager.Save(new List<BankAPI_Trans_IC> { payment }, ref batch));
            Assert.Equal("SUCCESS", Assert.Single(manager.GetList(batch.BATCHID)).STATUS);
            // On this run's own account, 10000000.00 - 1000 = 9999000.00.
            Assert.Equal("9999000.00", manager.GetBalanceInquiry(new BalanceInquiry { ACCOUNTNO = debitAcc }).EFFECTIVEBAL);
        }

        [Fact]
        public void AnApprovalEmailReachesTheCheckerThroughTheSmtpServer()
        {
            string tag = Guid.NewGuid().ToString("N").Substring(0, 8);
            // The maker's Checker_Email_Id is where the approval mail must go; the tag keeps both
            // addresses unique to this run.
            var maker = new UserSpine { UserName = "maker" + tag, UserPass = "x", Email = "maker" + tag + "@payroll.test", Checker_Email_Id = "checker" + tag + "@payroll.test" };
            // maker.UserId is read after this save to build the identity that sends the mail.
            Assert.Equal(1, new UserSpineDB(SqlServerFixture.CompanyCode).Save(maker));

            // One employee, E0001, is submitted for approval in the maker's name.
            Assert.True(new EmployeeManager(SignedIn(maker.UserId)).SendApprovalEmail(new Dictionary<string, string> { { "E0001", "First Employee" } }, "M"));

            // Single with a predicate picks the one stored message addressed to this run's checker
            // and ignores mail left by other tests.
            string mail = Assert.Single(services.Mails(), m => m.Contains("checker" + tag + "@payroll.test"));
            Assert.Contains("Subject: Submit For Employee Approval", mail);
            Assert.Contains("X-Envelope-From: payroll@127.0.0.1", mail);
            Assert.Contains("maker" + tag + "@payroll.test", mail);
        }
    }
}
