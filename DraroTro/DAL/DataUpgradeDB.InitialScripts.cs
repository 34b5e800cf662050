/*
 * Brings a SQL Server database's schema and reference data up to the shape the rest of the
 * application reads, as one long ordered run of statements sent through execQuery. Most steps
 * first ask IsRecordExist about a column in sys.columns, a view, a function or a setup row, and
 * alter or insert only on the branch the guard selects, so those steps do nothing on later calls.
 * Other steps carry no guard and run on every call. A single StringBuilder is cleared and refilled
 * for each statement. Besides schema and setup rows, the method rewrites menu permissions from the
 * caller's list, sets maker-checker setups from a dynamic settings object, and recomputes service
 * months and ages while userlog has no row dated today.
 */
using SylaTec;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;

namespace DraroTro.DAL
{
    public partial class DataUpgradeDB
    {
        /// <summary>
        /// AvoidMenuList is a comma-separated list of MenuId values to switch off, and it may be
        /// null or empty. objEssData is read late-bound and must expose a MakerChecker member that
        /// can be tested as a boolean. Steps run strictly top to bottom. Later steps lean on
        /// earlier ones: the TaxProjection backfills need the columns added just above them, and
        /// each description update needs the setup row inserted just before it.
        /// </summary>
        public void InitialScripts(string AvoidMenuList, object objEssData)
        {
            // One buffer serves every statement below. Each step calls Clear before it appends, so
            // the text from the previous statement is not sent again.
            StringBuilder sbQuery = new StringBuilder();

            // This one check guards three columns. If IsOTPAuth is already present, none of the
            // three ALTERs runs. If it is absent, the code adds IsOTPAuth, Email and Mobile one
            // after another.
            if (!IsRecordExist("SELECT * FROM sys.columns WHERE Name = 'IsOTPAuth' AND Object_ID = Object_ID('dbo.UA_UserMaster')"))
            {
                sbQuery.Append(" ALTER TABLE UA_UserMaster ADD IsOTPAuth TINYINT ");
                execQuery(sbQuery.ToString());
                sbQuery.Clear();
                sbQuery.Append(" ALTER TABLE UA_UserMaster ADD Email NVARCHAR(80) ");
                execQuery(sbQuery.ToString());
                sbQuery.Clear();
                sbQuery.Append(" ALTER TABLE UA_UserMaster ADD Mobile NVARCHAR(20) ");
                execQuery(sbQuery.ToString());
            }


            if (!IsRecordExist("SELECT * FROM sys.columns WHERE Name = 'BusinessCategory' AND Object_ID = Object_ID('dbo.User_Info')"))
            {
                sbQuery.Clear();
                // A single ALTER adds three columns, so all three are added or the one statement
                // fails as a whole.
                sbQuery.Append(" alter table dbo.user_info add BusinessCategory tinyint,Website nvarchar(100),OrgType tinyint ");
                execQuery(sbQuery.ToString());
            }


            if (!IsRecordExist("SELECT * FROM sys.columns WHERE Name = 'PayNxCCVersion' AND Object_ID = Object_ID('dbo.User_Info')"))
            {
                sbQuery.Clear();
                sbQuery.Append(" alter table dbo.user_info add PayNxCCVersion NVARCHAR(20) ");
                execQuery(sbQuery.ToString());
            }


            if (!IsRecordExist("SELECT 1 FROM sys.columns WHERE Name = 'BBCI_MemNo' AND Object_ID = Object_ID('dbo.User_Info')"))
            {
                sbQuery.Clear();
                // BBCI_MemNo is the only column the guard looks for. Its presence stands for all
                // four columns added in this statement.
                sbQuery.Append(" alter table dbo.user_info add BBCI_MemNo nvarchar(50),BBCI_IssDate datetime,BBCI_ExpDate datetime,BBCI_Doc nvarchar(100) ");
                execQuery(sbQuery.ToString());
            }

            if (!IsRecordExist("SELECT 1 FROM sys.columns WHERE Name = 'msme_no' AND Object_ID = Object_ID('dbo.user_info')"))
            {
                sbQuery.Clear();
                sbQuery.Append(" alter table dbo.user_info add msme_no nvarchar(30) ");
                execQuery(sbQuery.ToString());
                sbQuery.Clear();
                // The new FieldId is one more than the current maximum, computed inside the
                // INSERT. PageId is looked up by page name, so it is NULL when no 'Manage Company'
                // page row exists.
                sbQuery.Append(" insert into ua_pagefieldmaster(FieldId,FieldName,FieldCaption,FieldTypeId,PageId,TabName, DefaultCaption,IsActive,FieldSize) values ((select max(fieldid)+1 from ua_pagefieldmaster),'msme_no','MSME No.',14,(select PageId from [dbo].[UA_UserPageMaster] where Pagename='Manage Company'),'user_info','MSME No.',	1,30) ");
                execQuery(sbQuery.ToString());
            }

            // Menu permissions are rewritten only when a list is supplied. A null or empty list
            // leaves menu_allow exactly as the database already has it.
            if (!string.IsNullOrEmpty(AvoidMenuList))
            {
                // Each entry is trimmed and kept only if int.TryParse accepts it, so only digits
                // reach the IN list. For example, " 5, x,12 " becomes "5,12", and the non-numeric
                // entry is dropped without any error.
                string safeMenuList = string.Join(",", AvoidMenuList.Split(',').Select(s => s.Trim()).Where(s => { int id; return int.TryParse(s, out id); }));
                sbQuery.Clear();
                // Order matters in these three updates. The listed menus are set to 'N', every
                // other menu is set to 'Y', and the last update forces five fixed ids back to 'N'
                // whatever the list said. For the list "5,9", menus 5 and 9 end up 'N', the fixed
                // five are 'N', and all the rest are 'Y'.
                sbQuery.Append(" UPDATE UA_MenuInfo SET menu_allow = 'N' where MenuId IN (" + safeMenuList + ") ");
                execQuery(sbQuery.ToString());
                sbQuery.Clear();
                sbQuery.Append(" UPDATE UA_MenuInfo SET menu_allow = 'Y' where MenuId NOT IN (" + safeMenuList + ") ");
                execQuery(sbQuery.ToString());
                sbQuery.Clear();
                sbQuery.Append(" UPDATE UA_MenuInfo SET menu_allow = 'N' where MenuId IN (7, 11, 16, 19, 45) ");
                execQuery(sbQuery.ToString());
            }

            // Both the null test and the member read are resolved at run time through dynamic. If
            // the object has no MakerChecker member, the runtime binder throws here instead of the
            // step being skipped.
            if ((dynamic)objEssData != null)
            {
                sbQuery.Clear();
                // All three maker-checker setup types share one switch. For example, MakerChecker
                // true writes IsActive = 1 to each of them, and false writes 0.
                sbQuery.Append(string.Format(" UPDATE appsetup SET IsActive = {0} WHERE SetupType IN ('EmployeeMakerChecker','MakerCheckerSettings','SalaryMakerChecker') ", ((dynamic)objEssData).MakerChecker ? 1 : 0));
                execQuery(sbQuery.ToString());
            }

            // The recalculation block runs only while userlog has no row whose EntryTime falls on
            // today's date. Once such a row exists, later calls on the same day skip it.
            if (!IsRecordExist(" SELECT TOP 1 1 FROM userlog WHERE CONVERT(DATE,EntryTime) = CONVERT(DATE,GETDATE()) "))
            {
                sbQuery.Clear();
                // DATEDIFF(mm) counts month boundaries crossed between do_join and the end point.
                // The end point is tomorrow if the employee has not resigned or resigns in the
                // future, and otherwise the day after do_resign. Adding one day makes the last day
                // count. For example, joining on the 1st of one month and resigning on the last
                // day of the next month gives an end point on the 1st of the month after, which
                // counts as 2 months.
                sbQuery.Append(" UPDATE empinfo SET no_years = DATEDIFF(mm,do_join,iif(do_resign IS NULL OR do_resign >= GETDATE(),DATEADD(DAY,1,GETDATE()),DATEADD(DAY,1,do_resign))) ");
                execQuery(sbQuery.ToString());
                sbQuery.Clear();
                // Age is whole years, taken as completed months divided by 12 with integer
                // division. For example, 419 months gives 34.
                sbQuery.Append(" UPDATE empinfo SET age = DATEDIFF(mm, do_birth, DATEADD(DAY, 1, GETDATE())) / 12 ");
                execQuery(sbQuery.ToString());
                sbQuery.Append(" UPDATE FamilyMem SET age = DATEDIFF(mm, dob, DATEADD(DAY, 1, GETDATE())) / 12 ");
                execQuery(sbQuery.ToString());
                sbQuery.Clear();
                // Employees whose resign date is before today and whose WebFlag is 1 are moved to
                // WebFlag 2. Rows with a NULL do_resign never match the comparison.
                sbQuery.Append(" Update empinfo set webflag = 2 where do_resign < CONVERT(DATE,GETDATE()) and WebFlag = 1 ");
                execQuery(sbQuery.ToString());
            }


            // The setup row is inserted with SetupValue 0 only when it is missing. The update
            // below then always rewrites its description, whether the row is new or was already
            // there.
            if (!IsRecordExist(" SELECT 1 from dbo.appsetup where DisplayValue='TaxProjection' and setuptype='CalLoanPerkIntBasedOnMonthly' "))
            {
                sbQuery.Clear();
                sbQuery.Append(" insert into dbo.AppSetUp (SetupType,DisplayValue,SetupValue,DefaultValue,SetupRemark,SetupDesc,DisplayOrder,IsActive,ValueType) values('CalLoanPerkIntBasedOnMonthly','TaxProjection',0,0,'Calculate Loan Perk Interest On Monthly Basis','Calculate Loan Perk Interest On Monthly Basis',0,1,0) ");
                execQuery(sbQuery.ToString());
            }

            if (IsRecordExist(" SELECT 1 from dbo.appsetup where DisplayValue='TaxProjection' and setuptype='CalLoanPerkIntBasedOnMonthly' "))
            {
                sbQuery.Clear();
                // The stored text compares two interest bases. With the numbers in the text,
                // monthly gives 165606*8/100/12 = 1104.04, and the default gives
                // 165606*8/100/365*30, about 1088.92.
                sbQuery.Append(" update dbo.AppSetUp set SetupDesc='Calculate the I.T interest on Monthly basis For eg. Loan Balance = 165606, interest Rate=8, Days of Month=30 then Interest =(165606*8/100)/12 otherwise by default it will calculate Interest =(165606*8/100)/365*30' where  SetupType='CalLoanPerkIntBasedOnMonthly' and DisplayValue='TaxProjection' ");
                execQuery(sbQuery.ToString());
            }


            if (!IsRecordExist(" SELECT 1 from dbo.appsetup where DisplayValue='Form16' and SetupType='RemovePensionContr' "))
            {
                sbQuery.Clear();
                sbQuery.Append(" insert into dbo.AppSetUp (SetupType,DisplayValue,SetupValue,DefaultValue,SetupRemark,SetupDesc,DisplayOrder,IsActive,ValueType) values('RemovePensionContr','Form16',0,0,'Remove Pension Contribution From Calculations Of Additional Contribution','Remove Pension Contribution From Calculations Of Additional Contribution',0,1,1) ");
                execQuery(sbQuery.ToString());
            }

            if (!IsRecordExist(" SELECT 1 from dbo.appsetup where DisplayValue='TaxProjection' and SetupType='ExemptMoreAllow' "))
            {
                sbQuery.Clear();
                sbQuery.Append(" insert into dbo.AppSetUp (SetupType,DisplayValue,SetupValue,DefaultValue,SetupRemark,SetupDesc,DisplayOrder,IsActive,ValueType) values('ExemptMoreAllow','TaxProjection',0,0,'Allow Exemption > Allowance For Tax Projection','Allow Exemption > Allowance For Tax Projection',0,1,1) ");
                execQuery(sbQuery.ToString());
            }


            // Adding a nullable column leaves existing rows NULL, and a default constraint added
            // afterwards affects only later inserts. That is why the third statement backfills
            // NULLs to 0.
            if (!IsRecordExist("SELECT 1 FROM sys.columns WHERE Name = 'SpouseSrCitizen' AND Object_ID = Object_ID('dbo.EmpUserLogin') "))
            {
                sbQuery.Clear();
                sbQuery.Append(" alter table dbo.EmpUserLogin add SpouseSrCitizen tinyint ");
                execQuery(sbQuery.ToString());

                sbQuery.Clear();
                sbQuery.Append(" alter table dbo.EmpUserLogin  add constraint DF_EmpUserLogin_SpouseSrCitizen  default 0 for [SpouseSrCitizen] ");
                execQuery(sbQuery.ToString());

                sbQuery.Clear();
                sbQuery.Append(" update dbo.EmpUserLogin set SpouseSrCitizen=0 where SpouseSrCitizen is null ");
                execQuery(sbQuery.ToString());
            }

            if (!IsRecordExist(" SELECT 1 FROM sys.columns WHERE Name = 'Checker_Email_Id' AND Object_ID = Object_ID('dbo.ua_usermaster') "))
            {
                sbQuery.Clear();
                sbQuery.Append(" alter table dbo.ua_usermaster add Checker_Email_Id nvarchar(200) ");
                execQuery(sbQuery.ToString());
            }


            // The view is created only when no view of this name exists. Editing this text later
            // does not change a database that already has the view.
            if (!IsRecordExist(" select 1 FROM sys.views where name = 'LoanSummary' "))
            {
                sbQuery.Clear();
                sbQuery.Append(" CREATE VIEW dbo.LoanSummary AS ");
                sbQuery.Append(" (select sum(iif(entrytype='G',amt,0)) as LoanGiven,  ");
                // Entry type 'E' is split by sign. Negative amounts count as given, with the sign
                // removed by ABS, and positive amounts count as repaid. For example, E rows of
                // -500 and +200 on one loan give EmpRequestAdjustment_given 500 and
                // EmpRequestAdjustment_repay 200.
                sbQuery.Append(" sum(abs(iif(entrytype='E' and amt < 0,amt,0)))  as EmpRequestAdjustment_given, ");
                sbQuery.Append(" sum(iif(entrytype='R',amt,0)) as RepayAmt, ");
                sbQuery.Append(" sum(iif(entrytype='E' and amt > 0,amt,0)) as EmpRequestAdjustment_repay,  ");
                sbQuery.Append(" sum(iif(entrytype='S',amt,0)) as Salary_Deduction, ");
                sbQuery.Append(" sum(iif(entrytype='C',amt,0)) as Int_Charged, ");
                sbQuery.Append(" sum(iif(entrytype='P',amt,0)) as Int_Provision, ");
                sbQuery.Append(" sum(iif(entrytype='I',amt,0)) as Repaid_INT, ");
                sbQuery.Append(" sum(iif(entrytype='E'  and SalInt <> 0,SalInt,0)) as Adjustment_INT_process, ");
                sbQuery.Append(" Loan_No ");
                // Each output row holds the sums for one Loan_No. Any entry type other than the
                // listed letters adds to none of the columns.
                sbQuery.Append(" FROM  LoanTrans  GROUP BY Loan_No ) ");
                execQuery(sbQuery.ToString());
            }


            // This step only writes values into an existing column and never adds it. When
            // ExeptionLimit_2023 is absent, the three updates are skipped.
            if (IsRecordExist(" SELECT 1 FROM sys.columns WHERE Name = 'ExeptionLimit_2023' AND Object_ID = Object_ID('dbo.TaxSectionMaster') "))
            {
                sbQuery.Clear();
                sbQuery.Append(" update TaxSectionMaster set ExeptionLimit_2023=10  where SectionHead='ACCOM' ");
                execQuery(sbQuery.ToString());
                sbQuery.Clear();
                sbQuery.Append(" update TaxSectionMaster set ExeptionLimit_2023=7.5  where SectionHead='ACCOS' ");
                execQuery(sbQuery.ToString());
                sbQuery.Clear();
                sbQuery.Append(" update TaxSectionMaster set ExeptionLimit_2023=5  where SectionHead='ACCON' ");
                execQuery(sbQuery.ToString());
            }


            // The function is created when absent. Otherwise it is replaced by ALTER on every
            // call. Unlike the view above, edits to the ALTER text below therefore reach databases
            // that already have the function.
            if (!IsRecordExist(" SELECT 1 FROM   sys.objects WHERE  object_id = OBJECT_ID(N'[dbo].[GetLoanSummaryData]') "))
            {
                sbQuery.Clear();
                sbQuery.Append(" CREATE FUNCTION dbo.GetLoanSummaryData ");
                sbQuery.Append(" (  ");
                sbQuery.Append(" @FromDt DATE, ");
                sbQuery.Append(" @ToDate DATE  ");
                sbQuery.Append(" )    ");
                sbQuery.Append(" RETURNS TABLE   ");
                sbQuery.Append(" AS    ");
                sbQuery.Append(" return ( ");
                sbQuery.Append(" select DISTINCT empinfo.emp_code, empinfo.Emp_T_code, empinfo.emp_Name, col_mast.col_name LoanName, ");
                sbQuery.Append(" col_mast.col_code, ");
                sbQuery.Append(" LoanTrans.Loan_No, ");
                sbQuery.Append(" loantype.LoanDesc, ");
                sbQuery.Append(" emploan.ins_loan, ");
                sbQuery.Append(" emploan.TaxIntRate, ");
                sbQuery.Append(" emploan.Narration, ");
                sbQuery.Append(" LoanDist.Name as DistName, ");
                sbQuery.Append(" LoanDist.Code as DistCode, ");
                sbQuery.Append(" emploan.date_taken, ");
                sbQuery.Append(" sum(iif(entrytype='G',amt,0)) as LoanGiven, ");
                sbQuery.Append(" sum(abs(iif(entrytype='E' and amt < 0,amt,0)))  as EmpRequestAdjustment_given,  sum(iif(entrytype='R',amt,0)) as RepayAmt,  sum(iif(entrytype='E' and amt > 0,amt,0)) as EmpRequestAdjustment_repay,   sum(iif(entrytype='S',amt,0)) as Salary_Deduction,  sum(iif(entrytype='C',amt,0)) as Int_Charged,  sum(iif(entrytype='P',amt,0)) as Int_Provision,  sum(iif(entrytype='I',amt,0)) as Repaid_INT,  sum(iif(entrytype='E'  and SalInt <> 0,SalInt,0)) as Adjustment_INT_process ");
                sbQuery.Append(" FROM  ");
                sbQuery.Append(" LoanTrans  ");
                sbQuery.Append(" LEFT JOIN emploan ON emploan.Loan_No = loantrans.Loan_No  ");
                sbQuery.Append(" LEFT JOIN LoanType on LoanType.loanTypeId=emploan.LoanTypeId ");
                sbQuery.Append(" LEFT JOIN LoanDist on LoanDist.Code = emploan.Code ");
                sbQuery.Append(" LEFT JOIN empinfo ON emploan.Emp_code = empinfo.Emp_code ");
                sbQuery.Append(" LEFT JOIN col_mast ON col_mast.Col_code = emploan.loan_code AND empinfo.GradeId = col_mast.GradeId ");
                // A NULL @FromDt makes the lower bound compare Dt with itself. The function then
                // returns every transaction up to and including @ToDate.
                sbQuery.Append(" where Dt>= isnull(@FromDt,Dt) AND Dt < = @ToDate ");
                sbQuery.Append(" GROUP BY empinfo.emp_code, empinfo.Emp_T_code,  empinfo.emp_Name,col_mast.col_name,col_mast.col_code,LoanTrans.Loan_No,loantype.LoanDesc, ");
                sbQuery.Append(" emploan.ins_loan, ");
                sbQuery.Append(" emploan.TaxIntRate, ");
                sbQuery.Append(" emploan.Narration, ");
                sbQuery.Append(" LoanDist.Name , ");
                sbQuery.Append(" LoanDist.Code, ");
                sbQuery.Append(" emploan.date_taken ");
                sbQuery.Append(" ) ");
                execQuery(sbQuery.ToString());
            }
            else
            {
                // This definition also returns the employee's bank account columns and LoanTypeId,
                // and it adds them to GROUP BY so the aggregate stays valid. The set of columns
                // callers see depends on which branch last ran against the database.
                sbQuery.Clear();
                sbQuery.Append(" ALTER FUNCTION dbo.GetLoanSummaryData ");
                sbQuery.Append(" (  ");
                sbQuery.Append(" @FromDt DATE, ");
                sbQuery.Append(" @ToDate DATE  ");
                sbQuery.Append(" )    ");
                sbQuery.Append(" RETURNS TABLE   ");
                sbQuery.Append(" AS    ");
                sbQuery.Append(" return ( ");
                sbQuery.Append(" select DISTINCT empinfo.emp_code, empinfo.Emp_T_code, empinfo.emp_Name,empinfo.bank_acno,empinfo.AltBankAccNo,empinfo.AltBankAccNo1,empinfo.AltBankAccNo2, col_mast.col_name LoanName, ");
                sbQuery.Append(" col_mast.col_code, ");
                sbQuery.Append(" LoanTrans.Loan_No, ");
                sbQuery.Append(" loantype.LoanTypeId,loantype.LoanDesc, ");
                sbQuery.Append(" emploan.ins_loan, ");
                sbQuery.Append(" emploan.TaxIntRate, ");
                sbQuery.Append(" emploan.Narration, ");
                sbQuery.Append(" LoanDist.Name as DistName, ");
                sbQuery.Append(" LoanDist.Code as DistCode, ");
                sbQuery.Append(" emploan.date_taken, ");
                sbQuery.Append(" sum(iif(entrytype='G',amt,0)) as LoanGiven, ");
                sbQuery.Append(" sum(abs(iif(entrytype='E' and amt < 0,amt,0)))  as EmpRequestAdjustment_given,  sum(iif(entrytype='R',amt,0)) as RepayAmt,  sum(iif(entrytype='E' and amt > 0,amt,0)) as EmpRequestAdjustment_repay,   sum(iif(entrytype='S',amt,0)) as Salary_Deduction,  sum(iif(entrytype='C',amt,0)) as Int_Charged,  sum(iif(entrytype='P',amt,0)) as Int_Provision,  sum(iif(entrytype='I',amt,0)) as Repaid_INT,  sum(iif(entrytype='E'  and SalInt <> 0,SalInt,0)) as Adjustment_INT_process ");
                sbQuery.Append(" FROM  ");
                sbQuery.Append(" LoanTrans  ");
                sbQuery.Append(" LEFT JOIN emploan ON emploan.Loan_No = loantrans.Loan_No  ");
                sbQuery.Append(" LEFT JOIN LoanType on LoanType.loanTypeId=emploan.LoanTypeId ");
                sbQuery.Append(" LEFT JOIN LoanDist on LoanDist.Code = emploan.Code ");
                sbQuery.Append(" LEFT JOIN empinfo ON emploan.Emp_code = empinfo.Emp_code ");
                sbQuery.Append(" LEFT JOIN col_mast ON col_mast.Col_code = emploan.loan_code AND empinfo.GradeId = col_mast.GradeId ");
                sbQuery.Append(" where Dt>= isnull(@FromDt,Dt) AND Dt < = @ToDate ");
                sbQuery.Append(" GROUP BY empinfo.emp_code, empinfo.Emp_T_code,  empinfo.emp_Name,empinfo.bank_acno,empinfo.AltBankAccNo,empinfo.AltBankAccNo1,empinfo.AltBankAccNo2,col_mast.col_name,col_mast.col_code,LoanTrans.Loan_No,loantype.LoanTypeId,loantype.LoanDesc, ");
                sbQuery.Append(" emploan.ins_loan, ");
                sbQuery.Append(" emploan.TaxIntRate, ");
                sbQuery.Append(" emploan.Narration, ");
                sbQuery.Append(" LoanDist.Name , ");
                sbQuery.Append(" LoanDist.Code, ");
                sbQuery.Append(" emploan.date_taken ");
                sbQuery.Append(" ) ");
                execQuery(sbQuery.ToString());
            }


            if (!IsRecordExist(" select 1 from RRStruct where TabName = 'PersonalDetail' and FieldName = 'EmpName_Bank' "))
            {
                sbQuery.Clear();
                sbQuery.Append(" INSERT [dbo].[RRStruct] ([SrNo], [FieldCaption], [TabName], [FieldName], [FieldAlias], [ColType], [OrderNo], [RRTYpe], [FieldTypeId]) ");
                // SrNo is one more than the current maximum, computed inside the INSERT. On an
                // empty RRStruct, MAX returns NULL, so the new SrNo is NULL.
                sbQuery.Append(" VALUES ((select Max(Srno)+1 from rrstruct),'Name as per Bank Passbook','PersonalDetail','EmpName_Bank', '', N'MASTER', 1, N'Detailed', 14) ");
                execQuery(sbQuery.ToString());
            }


            if (!IsRecordExist(" select 1 from RRStruct where TabName = 'PersonalDetail' and FieldName = 'EmpName_Pan' "))
            {
                sbQuery.Clear();
                sbQuery.Append(" INSERT [dbo].[RRStruct] ([SrNo], [FieldCaption], [TabName], [FieldName], [FieldAlias], [ColType], [OrderNo], [RRTYpe], [FieldTypeId]) ");
                sbQuery.Append(" VALUES ((select Max(Srno)+1 from rrstruct),'Name as per PAN Card','PersonalDetail','EmpName_Pan', '', N'MASTER', 1, N'Detailed', 14) ");
                execQuery(sbQuery.ToString());
            }


            if (!IsRecordExist(" select 1 from RRStruct where TabName = 'PersonalDetail' and FieldName = 'EmpName_Aadhaar' "))
            {
                sbQuery.Clear();
                sbQuery.Append(" INSERT [dbo].[RRStruct] ([SrNo], [FieldCaption], [TabName], [FieldName], [FieldAlias], [ColType], [OrderNo], [RRTYpe], [FieldTypeId]) ");
                sbQuery.Append(" VALUES ((select Max(Srno)+1 from rrstruct),'Name as per Aadhar Card','PersonalDetail','EmpName_Aadhaar', '', N'MASTER', 1, N'Detailed', 14) ");
                execQuery(sbQuery.ToString());
            }


            // Only the texts of an existing setup row are refreshed. Nothing is inserted when the
            // setup type is missing.
            if (IsRecordExist(" Select 1 from dbo.AppSetUp Where SetupType = 'ShowAdharPanWithMasking' "))
            {
                sbQuery.Clear();
                sbQuery.Append(" UPDATE AppSetUp");
                sbQuery.Append(" SET ");
                sbQuery.Append(" SetupRemark =  'Show PAN and AADHAR with masking', ");
                // The description states the masking rule shown to users: only the last four
                // characters of PAN and Aadhaar stay visible.
                sbQuery.Append(" SetupDesc = 'For Payslips , Tax Projection And Final Settlement , If this is opted  then AADHAR and PAN only last 4 characters should be visible in system like XXXXXXAVBL and   XXXXXXXX1215' ");
                sbQuery.Append(" Where SetupType = 'ShowAdharPanWithMasking' ");
                execQuery(sbQuery.ToString());
            }


            // The guard looks for IsUpdate NULL or 0, and the update sets IsUpdate = 1 itself. So
            // this caption and order change applies once per row and not again on later calls.
            if (IsRecordExist(" SELECT 1 from UA_PageFieldMaster where TabName='empinfo' and FieldName='SysUserName' and isnull(IsUpdate,0) = 0 "))
            {
                sbQuery.Clear();
                sbQuery.Append(" update UA_PageFieldMaster ");
                sbQuery.Append(" set FieldCaption='System User Name',DefaultCaption='System User Name', FieldSize=60, ");
                // ImportOrder moves the field after every existing one. The maximum is read before
                // the update writes, so for a current maximum of 40 the field gets 41.
                sbQuery.Append(" ImportOrder = (select max(ImportOrder)+1 from UA_PageFieldMaster) , IsUpdate = 1 ");
                sbQuery.Append(" where TabName = 'empinfo' and FieldName = 'SysUserName' ");
                execQuery(sbQuery.ToString());
            }


            if (!IsRecordExist(" SELECT 1 from RRStruct where TabName = 'empinfo' and FieldName = 'sysusername' "))
            {
                sbQuery.Clear();
                sbQuery.Append(" insert into RRStruct ");
                sbQuery.Append(" (SrNo, FieldCaption, TabName, FieldName, ColType, OrderNo, RRTYpe, FieldTypeId) ");
                sbQuery.Append(" values((select max(SrNo) + 1 from RRStruct),'System User Name','empinfo','sysusername','MASTER', ");
                // SrNo and OrderNo are each one past their current maximum, so the new report
                // field sorts after all existing ones.
                sbQuery.Append(" (select max(OrderNo) + 1 from RRStruct),'Detailed',14) ");
                execQuery(sbQuery.ToString());
            }


            if (!IsRecordExist("SELECT 1 FROM sys.columns WHERE Name = 'IsAdharPanLink' AND Object_ID = Object_ID('dbo.EmpUserLogin') "))
            {
                sbQuery.Clear();
                sbQuery.Append(" alter table dbo.EmpUserLogin add IsAdharPanLink tinyint ");
                execQuery(sbQuery.ToString());
                sbQuery.Clear();
                // The same three-step pattern is used as for SpouseSrCitizen, but with default 1.
                // Existing rows become 1 through the backfill, and new rows get 1 from the
                // constraint.
                sbQuery.Append(" alter table dbo.EmpUserLogin add constraint DF_EmpUserLogin_IsAdharPanLink  default 1 for [IsAdharPanLink]  ");
                execQuery(sbQuery.ToString());
                sbQuery.Clear();
                sbQuery.Append(" update dbo.EmpUserLogin set IsAdharPanLink=1 where IsAdharPanLink is null ");
                execQuery(sbQuery.ToString());
            }


            // Adding the column and registering its page field go together under one guard. When
            // IPAddress already exists, no field row is inserted even if it is missing.
            if (!IsRecordExist(" SELECT 1 FROM sys.columns WHERE Name = 'IPAddress' AND Object_ID = Object_ID('dbo.UserLog') "))
            {
                sbQuery.Clear();
                sbQuery.Append(" alter table dbo.UserLog add IPAddress varchar(50) ");
                execQuery(sbQuery.ToString());
                sbQuery.Clear();
                sbQuery.Append(" insert into UA_PageFieldMaster (FieldId,FieldName,FieldCaption,FieldTypeId,PageId,TabName,DefaultCaption,IsActive) ");
                sbQuery.Append(" values((select max(FieldId) + 1 from UA_PageFieldMaster), 'IPAddress', 'IP Address', 14, 14, 'UserLog', 'IP Address', 1) ");
                execQuery(sbQuery.ToString());
            }


            if (!IsRecordExist(" select 1 from MacroMaster where ModuleName = 'Form_F' and MacroName = '@@DesigName' "))
            {
                sbQuery.Clear();
                sbQuery.Append(" insert into MacroMaster (Srno,ModuleName,MacroName,TabName,FieldName,FieldTypeId, FieldCaption, IsPrintable) ");
                sbQuery.Append(" values ((select max(srno)+1 from MacroMaster),'Form_F','@@DesigName', 'DesigMaster', 'DesigName', 14, 'Designation', 1) ");
                execQuery(sbQuery.ToString());
            }


            // The column and its page field on page 163 are added together. The field's FieldSize
            // of 100 matches the nvarchar(100) width.
            if (!IsRecordExist("SELECT 1 FROM sys.columns WHERE Name = 'fileNamePrefix' AND Object_ID = Object_ID('dbo.user_info')"))
            {
                sbQuery.Clear();
                sbQuery.Append(" Alter table user_info  Add fileNamePrefix nvarchar(100) ");
                execQuery(sbQuery.ToString());
                sbQuery.Clear();
                sbQuery.Append(" insert into ua_pagefieldmaster ");
                sbQuery.Append(" (FieldId,FieldName,FieldCaption,IsMendatory,FieldTypeId,ControlName,PageId,TabName,DefaultCaption,IsActive,FieldSize) ");
                sbQuery.Append(" Values((select  max(fieldid)+1 from ua_pagefieldMaster),'fileNamePrefix','File Name Prefix',0,14,'',163,'user_info','File Name Prefix',1,100) ");
                execQuery(sbQuery.ToString());
            }

            // This statement and the next several have no existence guard and run on every call.
            sbQuery.Clear();
            sbQuery.Append(" Insert into macromaster(Srno,ModuleName,MacroName,TabName,FieldName,FieldTypeId,FieldCaption,ColType,FieldAlias	,IsPrintable) ");
            sbQuery.Append(" Values((select max(Srno) + 1 from MacroMaster),'Payslip','@@Ticket','empinfo','ticket_no',14,'Ticket No',NULL,NULL,1) ");
            execQuery(sbQuery.ToString());


            sbQuery.Clear();
            // MenuId 193 is pointed at the 'Form12B' control on every call. Running it again
            // writes the same value.
            sbQuery.Append(" update UA_MenuInfo set menu_contrl='Form12B' where MenuId=193 ");
            execQuery(sbQuery.ToString());


            sbQuery.Clear();
            // This caption and import setting is reapplied on every call, and updates no rows if
            // the PFNominee field does not exist.
            sbQuery.Append(" update UA_PageFieldMaster Set IsInsert = 1 , ImportOrder = 4 , FieldCaption = 'Relation Name' Where FieldName = 'NomineeRelName'  and TabName = 'PFNominee' ");
            execQuery(sbQuery.ToString());


            sbQuery.Clear();
            sbQuery.Clear();
            sbQuery.Append(" Insert into macromaster (Srno, ModuleName, MacroName, TabName, FieldName, FieldTypeId, FieldCaption, ColType, FieldAlias, IsPrintable) ");
            sbQuery.Append(" Values((select max(Srno) + 1 from MacroMaster),'LetterWriting','@@TotalPrevExpYrs','empUserLogin','TotalPrevExp',14,'Total Previous Experience',NULL,NULL,1) ");
            execQuery(sbQuery.ToString());


            // The guard checks LatestMonthYear only. Its presence stands for
            // TdsAsPerSalaryStructure as well, since both columns are added by one statement.
            if (!IsRecordExist("SELECT 1 FROM sys.columns WHERE Name = 'LatestMonthYear' AND Object_ID = Object_ID('dbo.TaxProjection')"))
            {
                sbQuery.Clear();
                sbQuery.Append(" Alter table dbo.TaxProjection add LatestMonthYear int,TdsAsPerSalaryStructure money");
                execQuery(sbQuery.ToString());
            }

            // These backfills run on every call, outside the guard. Every row ends up with 0
            // instead of NULL, including rows written by code that leaves the columns unset.
            sbQuery.Clear();
            sbQuery.Append(" update dbo.TaxProjection set LatestMonthYear = 0 where LatestMonthYear is null ");
            execQuery(sbQuery.ToString());
            sbQuery.Clear();
            sbQuery.Append(" update dbo.TaxProjection set TdsAsPerSalaryStructure = 0 where TdsAsPerSalaryStructure is null ");
            execQuery(sbQuery.ToString());


            // GrossUp is added with no default and no backfill, so existing rows keep NULL.
            if (!IsRecordExist("SELECT 1 FROM sys.columns WHERE Name = 'GrossUp' AND Object_ID = Object_ID('dbo.TaxProjection') "))
            {
                sbQuery.Clear();
                sbQuery.Append(" ALTER TABLE TaxProjection ADD GrossUp money ");
                execQuery(sbQuery.ToString());
            }

            sbQuery.Clear();
            // Inserts the ShowGrossUp setup with SetupValue '0', without checking whether the row
            // already exists.
            sbQuery.Append(" insert into appsetup (setuptype, displayValue, setupValue, DefaultValue, SetupRemark, SetupDesc, DisplayOrder, IsActive, ValueType)  ");
            sbQuery.Append(" values ('ShowGrossUp', 'TaxProjection', '0', '0', 'Show Gross Up Fig.', 'Gross up : Is alternate TAX Column to view the amount of tax can be born by the employer to reimburse tax of employee.', 0, 1, 1) ");
            execQuery(sbQuery.ToString());


            sbQuery.Clear();
            sbQuery.Append(" insert into macromaster (Srno,ModuleName,MacroName,TabName,FieldName,FieldTypeId,FieldCaption,ColType,FieldAlias,IsPrintable) ");
            sbQuery.Append(" values ((select max(srno) + 1 from macromaster),'Form_F','@@Per_State','empinfo','P_STATE',14,'Permanent State',null,null,1) ");
            execQuery(sbQuery.ToString());


            sbQuery.Clear();
            // The arrear setup row is inserted with SetupValue 0 and IsActive 1, with no existence
            // check.
            sbQuery.Append(" insert into dbo.AppSetup (SetupType,DisplayValue,SetupValue,DefaultValue,SetupRemark,SetupDesc, DisplayOrder, IsActive, ValueType) ");
            sbQuery.Append(" values('ConsiderStructureForArrear','Process',0,0,'Consider Latest Salary Structure While Calculating Arrear(s)','If this is opted then it will consider latest salary structure while calculating arrear(s)',0,1,1) ");
            execQuery(sbQuery.ToString());

            sbQuery.Clear();
            sbQuery.Append(" insert into MacroMaster(Srno,ModuleName,MacroName,TabName,FieldName,FieldTypeId, FieldCaption, IsPrintable) ");
            sbQuery.Append(" values((select max(srno)+1 from MacroMaster),'XLBuilder','@@ReasonforLeaving', 'empinfo', 'ReasonOfLeave', 14, 'Reason Of Leave', 1) ");
            execQuery(sbQuery.ToString());

            sbQuery.Clear();
            sbQuery.Append(" insert into MacroMaster(Srno,ModuleName,MacroName,TabName,FieldName,FieldTypeId,FieldCaption,ColType,FieldAlias,IsPrintable) ");
            sbQuery.Append(" values((SELECT MAX(Srno)+1 FROM MacroMaster),'LetterWriting','@@EmpIFSCCode','BankDetail','IFSCCode',14,'Employee IFSC Code',NULL,NULL,1) ");
            execQuery(sbQuery.ToString());

            sbQuery.Clear();
            // The column is added with no sys.columns check, unlike the ALTERs above.
            sbQuery.Append("  ALTER TABLE [dbo].[taxprojection] ADD taxProjNotes NVARCHAR(MAX) ");
            execQuery(sbQuery.ToString());

            // The report field and the page field for Empbank_Primary are checked separately.
            // Either one is added when it alone is missing.
            if (!IsRecordExist(" SELECT 1 from RRStruct where TabName = 'BankDetail' and FieldName = 'Empbank_Primary' "))
            {
                sbQuery.Clear();
                sbQuery.Append(" insert into RRStruct ");
                sbQuery.Append(" (SrNo,FieldCaption,TabName,FieldName,FieldAlias,ColType,OrderNo,RRTYpe,FieldTypeId)  ");
                sbQuery.Append(" values ((select Max(Srno)+1 from rrstruct),'Employee Bank Name Primary','BankDetail','Empbank_Primary','','MASTER',(select Max(OrderNo)+1 from rrstruct),'Detailed',14) ");
                execQuery(sbQuery.ToString());
            }

            if (!IsRecordExist(" SELECT 1 from UA_PageFieldMaster where TabName = 'BankDetail' and FieldName = 'Empbank_Primary' "))
            {
                sbQuery.Clear();
                sbQuery.Append(" Insert into UA_PageFieldMaster ");
                sbQuery.Append(" (FieldId,FieldName,FieldCaption,IsMendatory,FieldTypeId,ControlName,PageId,TabName,DefaultCaption,IsActive,FieldSize,KeyInfo,RefFieldID,GridDisp,GridOrder,ImportOrder,IsInsert,IsUpdate,VTabName) ");
                // This field uses FieldTypeId 8 with KeyInfo 'C', unlike the type-14 text fields
                // above, and it is marked mandatory with IsMendatory 1.
                sbQuery.Append(" values((select Max(FieldId)+1 from UA_PageFieldMaster),'Empbank_Primary','Employee Bank Name Primary',1,8,NULL,30,'BankDetail','Employee Bank Name Primary',1,NULL,'C',NULL,NULL,NULL,NULL,NULL,NULL,NULL) ");
                execQuery(sbQuery.ToString());
            }

            if (!IsRecordExist(" SELECT 1 from UA_PageFieldMaster where TabName = 'UA_UserMaster' and FieldName = 'PassLock' "))
            {
                sbQuery.Clear();
                sbQuery.Append(" Insert into UA_PageFieldMaster ");
                sbQuery.Append(" (FieldId, FieldName, FieldCaption, FieldTypeId, PageId, TabName, DefaultCaption, IsActive, FieldSize, GridDisp, GridOrder) ");
                // The new Lock field is shown in the grid with GridDisp 1 at position 4.
                sbQuery.Append(" Values((select max(FieldId) + 1 from UA_PageFieldMaster), 'PassLock', 'Lock', 14, 5, 'UA_UserMaster', 'Lock', 1,3,1,4) ");
                execQuery(sbQuery.ToString());
            }

            sbQuery.Clear();
            sbQuery.Append(" INSERT INTO macromaster (SrNo, ModuleName, MacroName, TabName, FieldName, FieldTypeId, FieldCaption, ColType, FieldAlias, IsPrintable)  ");
            sbQuery.Append(" VALUES ((SELECT MAX(SrNo) + 1 FROM Macromaster), 'Payslip', '@@Gender', 'empinfo', 'sex', 14, 'Gender', null, null, 1) ");
            execQuery(sbQuery.ToString());

            sbQuery.Clear();
            sbQuery.Append(" INSERT INTO macromaster (SrNo, ModuleName, MacroName, TabName, FieldName, FieldTypeId, FieldCaption, ColType, FieldAlias, IsPrintable)  ");
            sbQuery.Append(" VALUES ((SELECT MAX(SrNo) + 1 FROM Macromaster), 'XLBuilder', '@@GratuityCode', 'empinfo', 'GratuityCode', 14, 'Gratuity Code', null, null, 1) ");
            execQuery(sbQuery.ToString());

            if (!IsRecordExist(" SELECT 1 from dbo.appsetup where DisplayValue='TaxProjection' and setuptype='Consider14PerForNPSContribution' "))
            {
                sbQuery.Clear();
                sbQuery.Append(" INSERT INTO dbo.AppSetup (SetupType,DisplayValue,SetupValue,DefaultValue,SetupRemark,SetupDesc,DisplayOrder,IsActive,ValueType) ");
                sbQuery.Append(" VALUES('Consider14PerForNPSContribution','TaxProjection',0,0,'Consider 14% On NPS Contribution For Government Employee(s)','Consider 14% On NPS Contribution For Government Employee(s)',0,1,1) ");
                execQuery(sbQuery.ToString());
            }

            // ExcludeTemplates is added as a nullable nvarchar(255) with no default, so existing
            // templates hold NULL.
            if (!IsRecordExist("SELECT 1 FROM sys.columns WHERE Name = 'ExcludeTemplates' AND Object_ID = Object_ID('dbo.TemplateMaster') "))
            {
                sbQuery.Clear();
                sbQuery.Append(" ALTER TABLE TemplateMaster ADD ExcludeTemplates nvarchar(255) ");
                execQuery(sbQuery.ToString());
            }

            // The column is added to the user table here. Its page-field row is checked and added
            // separately just below.
            if (!IsRecordExist(" SELECT 1 FROM sys.columns WHERE Name = 'Reviewer_Email_Id' AND Object_ID = Object_ID('dbo.ua_usermaster') "))
            {
                sbQuery.Clear();
                sbQuery.Append(" alter table dbo.ua_usermaster add Reviewer_Email_Id nvarchar(200) ");
                execQuery(sbQuery.ToString());
            }

            if (!IsRecordExist(" SELECT 1 from UA_PageFieldMaster where TabName = 'UA_UserMaster' and FieldName = 'Reviewer_Email_Id' "))
            {
                sbQuery.Clear();
                sbQuery.Append(" Insert into UA_PageFieldMaster ");
                sbQuery.Append(" (FieldId,FieldName,FieldCaption,IsMendatory,FieldTypeId,ControlName,PageId,	TabName,DefaultCaption,IsActive,FieldSize,KeyInfo,RefFieldID,GridDisp,GridOrder,ImportOrder	,IsInsert,IsUpdate,VTabName) ");
                sbQuery.Append(" Values((SELECT MAX(FieldId) + 1 FROM UA_PageFieldMaster),'Reviewer_Email_Id','Reviewer Emails',NULL,14,NULL,5,'UA_UserMaster',	'Reviewer Emails',1,200,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL) ");
                execQuery(sbQuery.ToString());
            }

            if (!IsRecordExist(" SELECT 1 from UA_PageFieldMaster where TabName = 'empinfo' and FieldName = 'Reviewer' "))
            {
                sbQuery.Clear();
                sbQuery.Append(" Insert into UA_PageFieldMaster ");
                sbQuery.Append(" (FieldId,FieldName,FieldCaption,IsMendatory,FieldTypeId,ControlName,PageId,	TabName,DefaultCaption,IsActive,FieldSize,KeyInfo,RefFieldID,GridDisp,GridOrder,ImportOrder	,IsInsert,IsUpdate,VTabName) ");
                // Reviewer and ReviewerCode are registered on the empinfo page with empty
                // captions. They differ only in FieldTypeId, 14 against 8.
                sbQuery.Append(" Values((SELECT MAX(FieldId) + 1 FROM UA_PageFieldMaster),'Reviewer','',NULL,14,NULL,30,'empinfo','',1,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL) ");
                execQuery(sbQuery.ToString());
            }

            if (!IsRecordExist(" SELECT 1 from UA_PageFieldMaster where TabName = 'empinfo' and FieldName = 'ReviewerCode' "))
            {
                sbQuery.Clear();
                sbQuery.Append(" Insert into UA_PageFieldMaster ");
                sbQuery.Append(" (FieldId,FieldName,FieldCaption,IsMendatory,FieldTypeId,ControlName,PageId,	TabName,DefaultCaption,IsActive,FieldSize,KeyInfo,RefFieldID,GridDisp,GridOrder,ImportOrder	,IsInsert,IsUpdate,VTabName) ");
                sbQuery.Append(" Values((SELECT MAX(FieldId) + 1 FROM UA_PageFieldMaster),'ReviewerCode','',NULL,8,NULL,30,'empinfo','',1,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL) ");
                execQuery(sbQuery.ToString());
            }


            // Runs between the reviewer field steps and the attendance setup steps, in the same
            // pass.
            RepairLoan();

            // The setup is inserted only when missing. The update further down then rewrites its
            // remark whether the row is new or old.
            if (!IsRecordExist(" SELECT 1 from dbo.appsetup where DisplayValue='Process' and setuptype='DefaultDaysZeroForAttendance' "))
            {
                sbQuery.Clear();
                sbQuery.Append(" INSERT INTO appsetup (SetupType,DisplayValue,SetupValue,DefaultValue,SetupRemark,SetupDesc,DisplayOrder,IsActive,ValueType) ");
                sbQuery.Append(" VALUES ('DefaultDaysZeroForAttendance','Process',0,0,'Consider Default (Day Present/Day Paid/Weekly Off/Paid Holiday) Days As 0 while populating salary days data','If opted than all total days will be considered as absent days.',0,1,1) ");
                execQuery(sbQuery.ToString());
            }


            if (!IsRecordExist(" select 1 from RRStruct where RRType='Summary' and FieldName='STATE_NAME' and tabname='statemast' "))
            {
                sbQuery.Clear();
                sbQuery.Append(" Insert INTO RRStruct(SrNo, FieldCaption, TabName, FieldName, FieldAlias, ColType, OrderNo, RRTYpe, FieldTypeId) ");
                // This is a 'Summary' report column with ColType 'DUAL'. SrNo and OrderNo are each
                // placed after the current maximum.
                sbQuery.Append(" Values((SELECT MAX(SrNo) + 1 FROM RRstruct),'State','statemast','STATE_NAME','','DUAL',(SELECT MAX(OrderNo) + 1 FROM RRstruct),'Summary',14) ");
                execQuery(sbQuery.ToString());
            }


            if (IsRecordExist(" SELECT 1 from dbo.appsetup where DisplayValue='Process' and setuptype='DefaultDaysZeroForAttendance' "))
            {
                sbQuery.Clear();
                sbQuery.Append(" UPDATE AppSetUp SET SetupRemark = 'Consider Default (Day Present/Day Paid/Weekly Off/Paid Holiday) Days As 0 while populating salary days data'  WHERE SetupType = 'DefaultDaysZeroForAttendance' and DisplayValue = 'Process'  ");
                execQuery(sbQuery.ToString());
            }


            // The row is created only when missing. The update just after it then always replaces
            // the remark and description with the wider wording that covers supplementary runs and
            // arrears.
            if (!IsRecordExist(" SELECT 1 from dbo.appsetup where DisplayValue='Process' and setuptype='DntAllowDupBatchCode' "))
            {
                sbQuery.Clear();
                sbQuery.Append(" insert into AppSetUp (SetupType,DisplayValue,SetupValue,DefaultValue,SetupRemark,SetupDesc,DisplayOrder,IsActive,ValueType) ");
                sbQuery.Append(" values ('DntAllowDupBatchCode','Process',0,0,'Do Not Allow Duplicate Batch Code', 'If opted then system will restrict to add duplicate batch code.',0,1,1) ");
                execQuery(sbQuery.ToString());
            }

            // Runs on every call and touches only the matching setup row. Because the insert above
            // just ran, that row exists at this point.
            sbQuery.Clear();
            sbQuery.Append(" UPDATE appsetup set SetupRemark = 'Do Not Allow Duplicate Batch Code For Salary Process, Supplementary And Arrears' , ");
            sbQuery.Append(" SetupDesc = 'If opted then system will restrict to add duplicate batch code for salary process, supplementary and arrears.' ");
            sbQuery.Append(" where setuptype='DntAllowDupBatchCode' and DisplayValue='Process' ");
            execQuery(sbQuery.ToString());


            // The page field is inserted with IsInsert, IsUpdate and KeyInfo set. The update a few
            // lines below then sets all three back to NULL on every call.
            if (!IsRecordExist(" SELECT 1 from UA_PageFieldMaster where TabName = 'user_info' and FieldName = 'IsRetire' "))
            {
                sbQuery.Clear();
                sbQuery.Append(" Insert into UA_PageFieldMaster ");
                sbQuery.Append(" (FieldId,FieldName, FieldCaption, FieldTypeId, PageId, TabName, DefaultCaption, IsActive, KeyInfo, GridDisp, GridOrder, IsInsert, IsUpdate) ");
                sbQuery.Append(" VALUES ((SELECT MAX(FieldId) + 1 FROM UA_PageFieldMaster), 'IsRetire', 'Is Retire',8,163,'user_info','Is Retire',1,'C', 1, 9, 1, 1); ");
                execQuery(sbQuery.ToString());
            }
            sbQuery.Clear();
            // Adding a NOT NULL column with a named default fills existing user_info rows with 0
            // as part of the same statement.
            sbQuery.Append(" ALTER TABLE user_info ADD isretire TINYINT NOT NULL CONSTRAINT DF_userinfo_isRetire DEFAULT 0; ");
            execQuery(sbQuery.ToString());
            sbQuery.Clear();
            // Runs on every call. It clears the insert, update and key flags on the IsRetire
            // field, including on a row that has just been inserted.
            sbQuery.Append(" update ua_pagefieldmaster set isinsert = null, isupdate = null, keyinfo = null ");
            sbQuery.Append(" where fieldname='isretire' and tabname='user_info' ");
            execQuery(sbQuery.ToString());


            sbQuery.Clear();
            sbQuery.Append("  insert into MacroMaster(Srno,ModuleName,MacroName,TabName,FieldName,FieldTypeId,FieldCaption,ColType,FieldAlias,IsPrintable)  ");
            // Unlike the other macros, this one uses FieldTypeId 12.
            sbQuery.Append(" Values((select MAX(Srno)+ 1 from MacroMaster),'XLBuilder','@@PF_joindt','empinfo','PF_joindt',12,'PF Joining Date',NULL,NULL,1) ");
            execQuery(sbQuery.ToString());
            sbQuery.Clear();
            sbQuery.Append("  insert into MacroMaster(Srno,ModuleName,MacroName,TabName,FieldName,FieldTypeId,FieldCaption,ColType,FieldAlias,IsPrintable)  ");
            // Like the two macro inserts around it, this one has no existence check and runs on
            // every call.
            sbQuery.Append(" Values((select MAX(Srno)+ 1 from MacroMaster),'XLBuilder','@@TaxRegime','EmpUserLogin','TaxRegime_',14,'Tax Regime',NULL,NULL,1) ");
            execQuery(sbQuery.ToString());
            sbQuery.Clear();
            sbQuery.Append("  insert into MacroMaster(Srno,ModuleName,MacroName,TabName,FieldName,FieldTypeId,FieldCaption,ColType,FieldAlias,IsPrintable)  ");
            sbQuery.Append("  Values((select MAX(Srno)+ 1 from MacroMaster),'XLBuilder','@@PRANNo','empinfo','pranno',14,'PRAN No',NULL,NULL,1) ");
            execQuery(sbQuery.ToString());

            // The setup is inserted with SetupValue 0 and only when missing. Its description ties
            // it to the Transfer TDS In Latest processed month utility.
            if (!IsRecordExist(" SELECT 1 from dbo.appsetup where DisplayValue='TaxProjection' and setuptype='projectionFactorMinusOneMonth' "))
            {
                sbQuery.Clear();
                sbQuery.Append(" Insert into AppSetUp (SetupType,DisplayValue,SetupValue,DefaultValue,SetupRemark,SetupDesc,DisplayOrder,IsActive,ValueType) ");
                sbQuery.Append(" Values ('projectionFactorMinusOneMonth','TaxProjection',0,0,'Consider projection factor to reduce by 1 month','If this setup is chosen , it will reduce the projection factor by one month in utility Transfer TDS In Latest processed month.',0,1,1) ");
                execQuery(sbQuery.ToString());
            }

            // Renames the Qualification Year field to Passing Year only when that field row
            // exists. Repeat calls write the same caption.
            if (IsRecordExist(" SELECT 1 from UA_PageFieldMaster where TabName='Qualification' and FieldName='Year' "))
            {
                sbQuery.Clear();
                sbQuery.Append(" update UA_PageFieldMaster SET FieldCaption = 'Passing Year' , DefaultCaption = 'Passing Year' Where FieldName = 'Year' and TabName = 'Qualification' ");
                execQuery(sbQuery.ToString());
            }


            sbQuery.Clear();
            sbQuery.Append("  insert into MacroMaster(Srno,ModuleName,MacroName,TabName,FieldName,FieldTypeId,FieldCaption,ColType,FieldAlias,IsPrintable)  ");
            // This macro reads hr_rate from DAYSSAL with FieldTypeId 11, ColType 'SALARY' and
            // alias 'Details', and has an empty caption.
            sbQuery.Append("  Values((select MAX(Srno)+ 1 from MacroMaster),'XLBuilder','@@NotWorkingDay','DAYSSAL','hr_rate',11,'','SALARY','Details',1) ");
            execQuery(sbQuery.ToString());

            sbQuery.Clear();
            // The pre_exp desig caption is set on every call. If the field row is absent, nothing
            // is updated.
            sbQuery.Append("  update ua_pagefieldmaster  ");
            sbQuery.Append("  set fieldcaption = 'Previous Designation' , defaultcaption = 'Previous Designation'  ");
            sbQuery.Append("  where tabname='pre_exp' and fieldname='desig' ");
            execQuery(sbQuery.ToString());

            // Inserted only when missing, with SetupValue 0 and IsActive 1.
            if (!IsRecordExist(" SELECT 1 from dbo.appsetup where DisplayValue='Process' and setuptype='DoNotAllowToModifySalaryDays' "))
            {
                sbQuery.Clear();
                sbQuery.Append(" INSERT INTO appsetup (SetupType,DisplayValue,SetupValue,DefaultValue,SetupRemark,SetupDesc,DisplayOrder,IsActive,ValueType) ");
                sbQuery.Append(" VALUES ('DoNotAllowToModifySalaryDays','Process',0,0,'Do not allow to modify salary days','If this setup is opted , while processing salary we do not allow to modify salary days manually.',0,1,1) ");
                execQuery(sbQuery.ToString());
            }

            sbQuery.Clear();
            sbQuery.Append("  insert into MacroMaster(Srno, ModuleName, MacroName, TabName, FieldName, FieldTypeId, FieldCaption,FieldAlias , IsPrintable) ");
            // FieldAlias 'Header' marks this macro differently from the detail macros above. Like
            // them, it is inserted on every call.
            sbQuery.Append("  values((select max(srno) + 1 from MacroMaster),'XLBuilder','@@PTRegNo', 'user_info', 'PTRegNo', 14, 'PT Reg. No.','Header',1) ");
            execQuery(sbQuery.ToString());

            if (!IsRecordExist(" SELECT 1 from dbo.appsetup where DisplayValue='Form16' and setuptype='ExcludePrevJobSalWhileCalcNPS' "))
            {
                sbQuery.Clear();
                sbQuery.Append(" insert into dbo.AppSetUp (SetupType,DisplayValue,SetupValue,DefaultValue,SetupRemark,SetupDesc,DisplayOrder,IsActive,ValueType) values('ExcludePrevJobSalWhileCalcNPS','Form16',0,0,'Exclude Prev. Job Salary While Calculating NPS','If opted then previous employer salary will not be considered while calculating NPS Employer contribution',0,1,1) ");
                execQuery(sbQuery.ToString());
            }

            // Inserted only when missing, under the TaxProjection group with SetupValue 0.
            if (!IsRecordExist(" SELECT 1 from dbo.appsetup where DisplayValue='TaxProjection' and setuptype='AllowExempNewRegime' "))
            {
                sbQuery.Clear();
                sbQuery.Append(" insert into dbo.AppSetUp (SetupType,DisplayValue,SetupValue,DefaultValue,SetupRemark,SetupDesc,DisplayOrder,IsActive,ValueType)  ");
                sbQuery.Append(" values('AllowExempNewRegime','TaxProjection',0,0, 'Allow Other Exemption For New Regime', 'Allow Other Exemption For New Regime.',0,1,1) ");
                execQuery(sbQuery.ToString());
            }

            // The existing FBTFlag field on col_mast is given a new caption. The field name and
            // its stored data stay the same, and the update applies only when the field row
            // exists.
            if (IsRecordExist(" SELECT 1 FROM UA_PageFieldMaster WHERE TabName = 'col_mast' AND FieldName = 'FBTFlag' "))
            {
                sbQuery.Clear();
                sbQuery.Append(" UPDATE UA_PageFieldMaster ");
                sbQuery.Append(" SET FieldCaption = 'Exempt This Pay Code for New Regime', ");
                sbQuery.Append(" DefaultCaption = 'Exempt This Pay Code for New Regime' ");
                sbQuery.Append(" WHERE TabName = 'col_mast' ");
                sbQuery.Append(" AND FieldName = 'FBTFlag' ");
                execQuery(sbQuery.ToString());
            }
        }
    }
}
