/*
 * Applies country-specific database upgrades for Saudi Arabia, Bahrain and Oman by running fixed
 * SQL statements one after another through execQuery, and reports progress with
 * Functions.SendProgress using messages built by GetProgressText. Each upgrade method finds its
 * version by matching its own name in SpinePayFilters.lstCountryWiseDataBaseVersion and finishes
 * by writing that version into user_info. ValidateUpgradeNo decides whether the database already
 * counts as upgraded: it compares the default company's PayNxNo with UpgradedNo, then runs schema
 * and row presence checks through IsRecordExist, including each country entry's LookUpQuery.
 * RepairLoan uses the same helpers to find and delete repeated salary loan rows, then recalculates
 * loan balances. execQuery and IsRecordExist catch every exception and return false, so a failing
 * statement never stops the statements after it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using SpineDBHelper;
using System.Data.SqlClient;
using System.Data.OleDb;
using PelriZa;
using PelriZa.Interface;
using System.Data.Common;
using SylaTec.Util;
using SpinePayCommon.BO;
using DraroTro.BO;
using DraroTro.DAL.Loan;
using DraroTro.BO.Loan;
using SylaTec;
using DraroTro.BO.Helper.DataUpgrade;
using Microsoft.VisualBasic;

namespace DraroTro.DAL
{
    public partial class DataUpgradeDB
    {

        #region Saudi Arabia - Phase 2

        /// <summary>
        /// Upgrade db with all the supported version of Saudi Arabia Phase 2
        /// </summary>
        public void Saudi_Arabia_Phase_2(string userName)
        {
            String countryName = SylaTec.SpineCountryCode.GetCountryName(SpineDBHelper.SpinePayFilters.CountryCode);
            // Requires an entry whose Function equals this method's name; with none,
            // FirstOrDefault yields null and reading Version throws before any SQL runs or any
            // progress is sent.
            string version = SpineDBHelper.SpinePayFilters.lstCountryWiseDataBaseVersion.Where(a => a.Function == "Saudi_Arabia_Phase_2").FirstOrDefault().Version;
            StringBuilder sbQuery = new StringBuilder();

            // At step 0 of 10, GetProgressText computes 0 * 100 / 10 = 0, which falls in the 0–5
            // band, so the message ends with "Intializing upgrade...".
            Functions.SendProgress(userName, GetProgressText(countryName + " " + version, 0, 10), 0, 10);
            // Iqama No. empinfo
            sbQuery.Clear();
            // Turns on fifteen employee-info fields, five for each of three documents: number,
            // issue date, expiry date, issue place and status. Later statements insert matching
            // rrstruct rows and macro print flags for the same field names.
            sbQuery.Append(" UPDATE UA_PageFieldMaster SET IsActive = 1 WHERE tabName = 'empinfo_int' AND FieldName IN ('Iqama_No','Iqama_IssueDate','Iqama_ExpDate','Iqama_IssuePlace','Iqama_Status','AramcoId_No','AramcoId_IssueDate','AramcoId_ExpDate','AramcoId_IssuePlace','AramcoId_Status','AramcoCar_No','AramcoCar_IssueDate','AramcoCar_ExpDate','AramcoCar_IssuePlace','AramcoCar_Status') ");
            execQuery(sbQuery.ToString(), null);

            // family
            sbQuery.Clear();
            sbQuery.Append(" UPDATE UA_PageFieldMaster SET IsActive = 1 WHERE TabName = 'FamilyMem' AND FieldName IN ('Iqama_No','Iqama_IssueDate','Iqama_ExpDate','Iqama_IssuePlace','Iqama_Status') ");
            execQuery(sbQuery.ToString(), null);

            // EmpInfo_Int
            sbQuery.Clear();
            // The INSERT has no column list, so the values must follow rrstruct's column order
            // exactly. SrNo and ORDERNO are each MAX + 1, read at the moment the statement runs.
            // If the highest SrNo is 500, this row gets 501 and the next insert gets 502. Each
            // insert therefore has to finish before the next one runs. Nothing checks for an
            // existing row, so running the method again adds the same rows again.
            sbQuery.Append(" INSERT INTO rrstruct VALUES ((SELECT MAX(SrNo) + 1 FROM rrstruct), 'Iqama No.','EmpInfo_Int','Iqama_No','','MASTER',(SELECT MAX(ORDERNO)+ 1 FROM rrstruct), 'Detailed',14,229)  ");
            execQuery(sbQuery.ToString(), null);

            // EmpInfo_Int
            sbQuery.Clear();
            // Date fields pass 12 in the second-to-last value, while the text fields pass 14.
            // Every row passes 229 in the last value.
            sbQuery.Append(" INSERT INTO rrstruct VALUES ((SELECT MAX(SrNo) + 1 FROM rrstruct), 'Iqama Issue Date','EmpInfo_Int','Iqama_IssueDate','','MASTER',(SELECT MAX(ORDERNO)+ 1 FROM rrstruct), 'Detailed',12,229) ");
            execQuery(sbQuery.ToString(), null);

            // EmpInfo_Int
            sbQuery.Clear();
            sbQuery.Append(" INSERT INTO rrstruct VALUES ((SELECT MAX(SrNo) + 1 FROM rrstruct), 'Iqama Exp. Date','EmpInfo_Int','Iqama_ExpDate','','MASTER',(SELECT MAX(ORDERNO)+ 1 FROM rrstruct), 'Detailed',12,229) ");
            execQuery(sbQuery.ToString(), null);

            // EmpInfo_Int
            sbQuery.Clear();
            sbQuery.Append(" INSERT INTO rrstruct VALUES ((SELECT MAX(SrNo) + 1 FROM rrstruct), 'Iqama Issue Place','EmpInfo_Int','Iqama_IssuePlace','','MASTER',(SELECT MAX(ORDERNO)+ 1 FROM rrstruct), 'Detailed',14,229) ");
            execQuery(sbQuery.ToString(), null);

            // EmpInfo_Int
            sbQuery.Clear();
            sbQuery.Append(" INSERT INTO rrstruct VALUES ((SELECT MAX(SrNo) + 1 FROM rrstruct), 'Iqama Status','EmpInfo_Int','Iqama_Status','','MASTER',(SELECT MAX(ORDERNO)+ 1 FROM rrstruct), 'Detailed',14,229) ");
            execQuery(sbQuery.ToString(), null);

            // 3 * 100 / 10 = 30 lands in the 11–80 band, so the message reads "Relax on your
            // seat...".
            Functions.SendProgress(userName, GetProgressText(countryName + " " + version, 3, 10), 3, 10);


            // Aramco No. empinfo
            sbQuery.Clear();
            // Same five-field pattern as the Iqama rows above, this time for the AramcoId_*
            // fields. SrNo and ORDERNO continue from the values the previous inserts produced.
            sbQuery.Append(" INSERT INTO rrstruct VALUES ((SELECT MAX(SrNo) + 1 FROM rrstruct), 'Aramco Id No.','EmpInfo_Int','AramcoId_No','','MASTER',(SELECT MAX(ORDERNO)+ 1 FROM rrstruct), 'Detailed',14,229)  ");
            execQuery(sbQuery.ToString(), null);

            // EmpInfo_Int
            sbQuery.Clear();
            sbQuery.Append(" INSERT INTO rrstruct VALUES ((SELECT MAX(SrNo) + 1 FROM rrstruct), 'Aramco Id Issue Date','EmpInfo_Int','AramcoId_IssueDate','','MASTER',(SELECT MAX(ORDERNO)+ 1 FROM rrstruct), 'Detailed',12,229) ");
            execQuery(sbQuery.ToString(), null);

            // EmpInfo_Int
            sbQuery.Clear();
            sbQuery.Append(" INSERT INTO rrstruct VALUES ((SELECT MAX(SrNo) + 1 FROM rrstruct), 'Aramco Id Exp. Date','EmpInfo_Int','AramcoId_ExpDate','','MASTER',(SELECT MAX(ORDERNO)+ 1 FROM rrstruct), 'Detailed',12,229) ");
            execQuery(sbQuery.ToString(), null);

            // EmpInfo_Int
            sbQuery.Clear();
            sbQuery.Append(" INSERT INTO rrstruct VALUES ((SELECT MAX(SrNo) + 1 FROM rrstruct), 'Aramco Id Issue Place','EmpInfo_Int','AramcoId_IssuePlace','','MASTER',(SELECT MAX(ORDERNO)+ 1 FROM rrstruct), 'Detailed',14,229) ");
            execQuery(sbQuery.ToString(), null);

            // EmpInfo_Int
            sbQuery.Clear();
            sbQuery.Append(" INSERT INTO rrstruct VALUES ((SELECT MAX(SrNo) + 1 FROM rrstruct), 'Aramco Id Status','EmpInfo_Int','AramcoId_Status','','MASTER',(SELECT MAX(ORDERNO)+ 1 FROM rrstruct), 'Detailed',14,229) ");
            execQuery(sbQuery.ToString(), null);


            // 6 * 100 / 10 = 60 is also in the 11–80 band, so users see the same text as at step
            // 3.
            Functions.SendProgress(userName, GetProgressText(countryName + " " + version, 6, 10), 6, 10);


            // AramcoCar No. empinfo
            sbQuery.Clear();
            // Third group of five rows, for the AramcoCar_* fields. The captions follow the same
            // number, issue date, expiry date, issue place and status order.
            sbQuery.Append(" INSERT INTO rrstruct VALUES ((SELECT MAX(SrNo) + 1 FROM rrstruct), 'Aramco Car No.','EmpInfo_Int','AramcoCar_No','','MASTER',(SELECT MAX(ORDERNO)+ 1 FROM rrstruct), 'Detailed',14,229)  ");
            execQuery(sbQuery.ToString(), null);

            // EmpInfo_Int
            sbQuery.Clear();
            sbQuery.Append(" INSERT INTO rrstruct VALUES ((SELECT MAX(SrNo) + 1 FROM rrstruct), 'Aramco Car Issue Date','EmpInfo_Int','AramcoCar_IssueDate','','MASTER',(SELECT MAX(ORDERNO)+ 1 FROM rrstruct), 'Detailed',12,229) ");
            execQuery(sbQuery.ToString(), null);

            // EmpInfo_Int
            sbQuery.Clear();
            sbQuery.Append(" INSERT INTO rrstruct VALUES ((SELECT MAX(SrNo) + 1 FROM rrstruct), 'Aramco Car Exp. Date','EmpInfo_Int','AramcoCar_ExpDate','','MASTER',(SELECT MAX(ORDERNO)+ 1 FROM rrstruct), 'Detailed',12,229) ");
            execQuery(sbQuery.ToString(), null);

            // EmpInfo_Int
            sbQuery.Clear();
            sbQuery.Append(" INSERT INTO rrstruct VALUES ((SELECT MAX(SrNo) + 1 FROM rrstruct), 'Aramco Car Issue Place','EmpInfo_Int','AramcoCar_IssuePlace','','MASTER',(SELECT MAX(ORDERNO)+ 1 FROM rrstruct), 'Detailed',14,229) ");
            execQuery(sbQuery.ToString(), null);

            // EmpInfo_Int
            sbQuery.Clear();
            sbQuery.Append(" INSERT INTO rrstruct VALUES ((SELECT MAX(SrNo) + 1 FROM rrstruct), 'Aramco Car Status','EmpInfo_Int','AramcoCar_Status','','MASTER',(SELECT MAX(ORDERNO)+ 1 FROM rrstruct), 'Detailed',14,229) ");
            execQuery(sbQuery.ToString(), null);


            // Update Printing field
            sbQuery.Clear();
            // Makes the same fifteen fields printable in the Payslip, LetterWriting and XLBuilder
            // macro modules. This matches the fields activated on the page and added to rrstruct.
            sbQuery.Append(" update macromaster set IsPrintable=1 where modulename in ('Payslip','LetterWriting','XLBuilder') and fieldname in ('Iqama_No','Iqama_IssueDate','Iqama_ExpDate','Iqama_IssuePlace','Iqama_Status','AramcoId_No','AramcoId_IssueDate','AramcoId_ExpDate','AramcoId_IssuePlace','AramcoId_Status','AramcoCar_No','AramcoCar_IssueDate','AramcoCar_ExpDate','AramcoCar_IssuePlace','AramcoCar_Status') ");
            execQuery(sbQuery.ToString(), null);
            
            sbQuery.Clear();
            // Turns off printing of the @@taxproj macro, and only in the payslip module.
            sbQuery.Append(" update  macromaster  set IsPrintable=0 where modulename='payslip' and macroname='@@taxproj' ");
            execQuery(sbQuery.ToString(), null);

            sbQuery.Clear();
            // The UPDATE has no WHERE clause, so every row of user_info gets the new
            // PayNxCCVersion. The version text is placed directly inside the quoted SQL literal.
            sbQuery.Append(" UPDATE user_info SET PayNxCCVersion = '");
            sbQuery.Append(version);
            sbQuery.Append("' ");
            // Update Version
            execQuery(sbQuery.ToString(), null);

            // The final message is built here instead of through GetProgressText. That helper
            // would add no phrase at 100, because none of its bands goes above 99.
            Functions.SendProgress(userName, "Congratulations, " + SpineDBHelper.SpinePayFilters.ProductName + "-" + SpineDBHelper.SpinePayFilters.ProductSuffixName + " upgraded to " + countryName + " " + version + " version.", 10, 10);
        }

        #endregion

        #region Bahrain - Phase 1

        /// <summary>
        /// Upgrade db with all the supported version of Bahrain Phase 1
        /// </summary>
        public void Bahrain_Phase_1(string userName)
        {
            String countryName = SylaTec.SpineCountryCode.GetCountryName(SpineDBHelper.SpinePayFilters.CountryCode);
            string version = SpineDBHelper.SpinePayFilters.lstCountryWiseDataBaseVersion.Where(a => a.Function == "Bahrain_Phase_1").FirstOrDefault().Version;
            StringBuilder sbQuery = new StringBuilder();

            // Progress starts at 0 of 10. No intermediate progress is sent before the final
            // message.
            Functions.SendProgress(userName, GetProgressText(countryName + " " + version, 0, 10), 0, 10);

            // Change Mother name to Visa Designation and Emirates Id to CPR Emirates ID.
            sbQuery.Clear();
            sbQuery.Append(" update ua_pagefieldmaster set fieldcaption='Visa Designation',defaultcaption='Visa Designation' where tabname='EmpInfo_Int' and fieldname='MotherName_UAE' ");
            execQuery(sbQuery.ToString(), null);
            sbQuery.Clear();
            sbQuery.Append(" update ua_pagefieldmaster set fieldcaption='CPR/Emirates ID',defaultcaption='CPR/Emirates ID' where tabname='EmpInfo_Int' and fieldname='EmiratesId_UAE' ");
            execQuery(sbQuery.ToString(), null);
            sbQuery.Clear();
            // rrstruct keeps its own copy of the caption, so it is renamed to match the captions
            // just set in ua_pagefieldmaster for the same two fields.
            sbQuery.Append(" update rrstruct set fieldcaption='Visa Designation' where tabname='EmpInfo_Int' and fieldname='MotherName_UAE' ");
            execQuery(sbQuery.ToString(), null);
            sbQuery.Clear();
            sbQuery.Append(" update rrstruct set fieldcaption='CPR/Emirates ID' where tabname='EmpInfo_Int' and fieldname='EmiratesId_UAE' ");
            execQuery(sbQuery.ToString(), null);
            sbQuery.Clear();
            // Along with the caption, the macro name itself changes and the field becomes
            // printable. Templates therefore refer to the field by @@VisaDesignation after the
            // upgrade.
            sbQuery.Append(" update macromaster set IsPrintable=1, macroname='@@VisaDesignation', fieldcaption='Visa Designation' where tabname='EmpInfo_Int' and fieldname='MotherName_UAE' ");
            execQuery(sbQuery.ToString(), null);
            sbQuery.Clear();
            sbQuery.Append(" update macromaster set IsPrintable=1, macroname='@@CPR/EmiratesID', fieldcaption='CPR/Emirates ID' where tabname='EmpInfo_Int' and fieldname='EmiratesId_UAE' ");
            execQuery(sbQuery.ToString(), null);
                       
            // Change SponsorMaster
            sbQuery.Clear();
            // UnifiedNo is hidden on the sponsor page here. Its printing is switched off further
            // down.
            sbQuery.Append(" update ua_pagefieldmaster set IsActive=0 where tabname='SponsorMaster' and fieldname='UnifiedNo' ");
            execQuery(sbQuery.ToString(), null);
            sbQuery.Clear();
            // Repurposes existing sponsor columns under new captions: PayerBankAddress becomes
            // Address, PayerBankName becomes CRN Remark and SponsorIDExpiry becomes CRN Issue
            // Date. They take import orders 4, 5 and 6, in that sequence.
            sbQuery.Append(" update ua_pagefieldmaster set IsActive=1,FieldSize=150,IsInsert=1,ImportOrder=4, fieldcaption='Address',defaultcaption='Address' where tabname='SponsorMaster' and fieldname='PayerBankAddress' ");
            execQuery(sbQuery.ToString(), null);
            sbQuery.Clear();
            sbQuery.Append(" update ua_pagefieldmaster set IsActive=1,FieldSize=20,IsInsert=1,ImportOrder=5, fieldcaption='CRN Remark',defaultcaption='CRN Remark' where tabname='SponsorMaster' and fieldname='PayerBankName' ");
            execQuery(sbQuery.ToString(), null);
            sbQuery.Clear();
            sbQuery.Append(" update ua_pagefieldmaster set IsActive=1,IsInsert=1,ImportOrder=6, fieldcaption='CRN Issue Date',defaultcaption='CRN Issue Date' where tabname='SponsorMaster' and fieldname='SponsorIDExpiry' ");
            execQuery(sbQuery.ToString(), null); 
            
            // Update Printing field of SponsorMaster
            sbQuery.Clear();
            // Each repurposed sponsor field gets a macro name and caption matching its new page
            // caption, and is made printable.
            sbQuery.Append(" update macromaster set macroname='@@Address', IsPrintable=1,fieldcaption='Address' where tabname='sponsormaster' and fieldname='PayerBankAddress' ");
            execQuery(sbQuery.ToString(), null);
            sbQuery.Clear();
            sbQuery.Append(" update macromaster set macroname='@@CRNRemark', IsPrintable=1,fieldcaption='CRN Remark' where tabname='sponsormaster' and fieldname='PayerBankName' ");
            execQuery(sbQuery.ToString(), null);
            sbQuery.Clear();
            sbQuery.Append(" update macromaster set macroname='@@CRNIssueDate', IsPrintable=1,fieldcaption='CRN Issue Date' where tabname='sponsormaster' and fieldname='SponsorIDExpiry' ");
            execQuery(sbQuery.ToString(), null);
            
            sbQuery.Clear();
            // Widens the PayerBankAddress column to nvarchar(150). This agrees with the FieldSize
            // of 150 set on the page field above.
            sbQuery.Append(" alter table dbo.sponsormaster alter column PayerBankAddress nvarchar(150) ");
            execQuery(sbQuery.ToString(), null);

            // Update Addref field in sponsor  
            sbQuery.Clear();
            // Turns on the document attachment field on the sponsor page.
            sbQuery.Append(" update ua_pagefieldmaster set IsActive=1 where tabname='SponsorMaster' and fieldname='Sponsor_Doc' ");
            execQuery(sbQuery.ToString(), null);
            
            sbQuery.Clear();
            // Makes the card number mandatory on the bank detail tab.
            sbQuery.Append(" update dbo.ua_pagefieldmaster set IsMendatory=1 where tabname='BankDetail' and FieldName='CardNo' ");
            execQuery(sbQuery.ToString(), null);
            
            sbQuery.Clear();
            // Turns on the four BBCI fields: member number, issue date, expiry date and document.
            sbQuery.Append(" update dbo.ua_pagefieldmaster set isActive=1 where tabname='user_info' and fieldname in ('BBCI_MemNo','BBCI_IssDate','BBCI_ExpDate','BBCI_Doc') ");
            execQuery(sbQuery.ToString(), null);

            // Unchecked printing for UnifiedNo
            sbQuery.Clear();
            sbQuery.Append(" update macromaster set IsPrintable=0 where tabname='sponsormaster' and fieldname='UnifiedNo' ");
            execQuery(sbQuery.ToString(), null);

            sbQuery.Clear();
            // Makes the issue and expiry date fields printable.
            sbQuery.Append(" update macromaster set IsPrintable=1 where tabname='empinfo_int' and fieldname in ('IssueDate_UAE','ExpiryDate_UAE') ");
            execQuery(sbQuery.ToString(), null);
           
            sbQuery.Clear();
            // Hides these two login-page fields. The next statement switches off their printing
            // too, so the page and the templates stay in step.
            sbQuery.Append(" update ua_pagefieldmaster set IsActive=0 where TabName='EmpUserLogin' and fieldname in ('AadharNo_new','Pan_no_new') ");
            execQuery(sbQuery.ToString(), null);
        
            sbQuery.Clear();
            sbQuery.Append(" update macromaster set IsPrintable=0  where TabName='EmpUserLogin' and fieldname in ('Pan_no_new','AadharNo_new') ");
            execQuery(sbQuery.ToString(), null);

            sbQuery.Clear();
            // Same version write as the other upgrade methods: every user_info row gets this
            // version.
            sbQuery.Append(" UPDATE user_info SET PayNxCCVersion = '");
            sbQuery.Append(version);
            sbQuery.Append("' ");
            // Update Version
            execQuery(sbQuery.ToString(), null);

            Functions.SendProgress(userName, "Congratulations, " + SpineDBHelper.SpinePayFilters.ProductName + "-" + SpineDBHelper.SpinePayFilters.ProductSuffixName + " upgraded to " + countryName + " " + version + " version.", 10, 10);
        }

        #endregion

        #region Oman - Phase 1

        /// <summary>
        /// Upgrade db with all the supported version of Oman Phase 1
        /// </summary>
        public void Oman_Phase_1(string userName)
        {
            String countryName = SylaTec.SpineCountryCode.GetCountryName(SpineDBHelper.SpinePayFilters.CountryCode);
            string version = SpineDBHelper.SpinePayFilters.lstCountryWiseDataBaseVersion.Where(a => a.Function == "Oman_Phase_1").FirstOrDefault().Version;
            StringBuilder sbQuery = new StringBuilder();

            // Oman's upgrade makes one field change and the version write, with no intermediate
            // progress.
            Functions.SendProgress(userName, GetProgressText(countryName + " " + version, 0, 10), 0, 10);
            
            sbQuery.Clear();
            // Activates this field on the family member tab, using the field name exactly as it is
            // stored.
            sbQuery.Append(" update dbo.ua_pagefieldmaster set isactive=1 where TabName='FamilyMem' and  FieldName='Aadarno' ");
            execQuery(sbQuery.ToString(), null);

            sbQuery.Clear();
            // Writes the Oman version to every user_info row.
            sbQuery.Append(" UPDATE user_info SET PayNxCCVersion = '");
            sbQuery.Append(version);
            sbQuery.Append("' ");
            // Update Version
            execQuery(sbQuery.ToString(), null);

            // Reports completion at 10 of 10 with the product name, suffix, country and version.
            Functions.SendProgress(userName, "Congratulations, " + SpineDBHelper.SpinePayFilters.ProductName + "-" + SpineDBHelper.SpinePayFilters.ProductSuffixName + " upgraded to " + countryName + " " + version + " version.", 10, 10);
        }

        /// <summary>
        /// Runs a non-query statement. It returns true whenever ExecNonQuery returns without
        /// throwing, whatever the affected row count. Any exception is caught and reported only as
        /// false. The upgrade methods ignore the return value, so a failed statement does not stop
        /// the steps after it.
        /// </summary>
        public bool execQuery(string query, System.Data.Common.DbParameterCollection paraList = null)
        {
            bool isSuccess = false;
            int Result = 0;
            try
            {
                Result = objDB.ExecNonQuery(query, paraList);
                isSuccess = true;
                return isSuccess;
            }
            catch (Exception ex)
            {
                return isSuccess;
            }
        }


        /// <summary>
        /// Builds the "Upgrading for ..." progress line from a step count and a total.
        /// </summary>
        string GetProgressText(string versionNo, int progressCount, int totalItems)
        {
            String msg = "Upgrading for " + versionNo + ", ";
            // The division is integer arithmetic done before conversion to double, so the result
            // is truncated. For example, 1 of 12 gives 100 / 12 = 8, which is the "Gathering
            // data..." band. A totalItems of 0 throws DivideByZeroException.
            double value = (progressCount * 100) / totalItems;

            // The bands 0–5, 6–10, 11–80, 81–90 and 91–99 cover every whole value from 0 to 99
            // with no gaps. A value of 100 or more, or below 0, gets only the prefix.
            if (value >= 0 && value <= 5)
            {
                msg += "Intializing upgrade...";
            }
            else if (value >= 6 && value <= 10)
            {
                msg += "Gathering data...";
            }
            else if (value >= 11 && value <= 80)
            {
                msg += "Relax on your seat...";
            }
            else if (value >= 81 && value <= 90)
            {
                msg += "We are almost ready...";
            }
            else if (value >= 91 && value <= 99)
            {
                msg += "We are about to complete...";
            }

            return msg;
        }

        /// <summary>
        /// Returns true only when the query's first result table has at least one row. A null
        /// DataSet, a DataSet with no tables, an empty table or any exception all return false.
        /// Because of this, a query that fails reads the same as "no record", and callers cannot
        /// tell the two apart.
        /// </summary>
        public bool IsRecordExist(String query, System.Data.Common.DbParameterCollection paraList = null)
        {
            try
            {
                bool IsrecExist = false;
                DataSet dstRRS = null;

                DBCommon.GetCommand(ref mCmd1);

                // Only the first table is inspected, so later result sets from a multi-statement
                // query do not affect the answer.
                dstRRS = objDB.ExecDataSet(query, paraList);

                if (dstRRS != null)
                {
                    if (dstRRS.Tables.Count > 0)
                    {
                        DataTable dtRRS = dstRRS.Tables[0];

                        if (dtRRS.Rows.Count > 0)
                        {
                            IsrecExist = true;
                        }
                        else
                        {
                            return IsrecExist;
                        }
                    }
                }

                return IsrecExist;
            }
            catch (Exception ex_Error)
            {
                return false;
            }

        }

        /// <summary>
        /// Looks for salary entries that were recorded more than once. It groups LoanTrans rows
        /// with EntryType 'S' inside the fixed loan_mnth_year range by loan and month, and keeps
        /// groups with at least two rows. It then removes the subtype 'Y' rows in those groups and
        /// recalculates the affected loans' balances.
        /// </summary>
        public void RepairLoan()
        {
            try
            {
                DbParameterCollection LoanMidList = null;
                LoanMasterDB oLoanMasterDB = new LoanMasterDB(mCompanyCode);
                DataSet dstRRS = null;
                DataTable dtRRS = null;
                bool IsPopulateResult = true;

                DBCommon.GetCommand(ref mCmd1);

                StringBuilder sbQuery = new StringBuilder();
                // The outer select returns one Loan_No for each subtype 'Y' row in a qualifying
                // group. A loan with two such rows therefore appears twice in the result.
                sbQuery.Append(" ;with EntryType_S(Loan_No,loan_mnth_year,EntryType) As ");
                sbQuery.Append(" ( ");
                sbQuery.Append(" Select Loan_No,loan_mnth_year,EntryType ");
                sbQuery.Append(" from LoanTrans  ");
                sbQuery.Append(" Where loan_mnth_year >= 202404  and loan_mnth_year <= 202408 and EntryType ='S'  ");
                sbQuery.Append(" group by Loan_No,loan_mnth_year,EntryType ");
                sbQuery.Append(" having (Count(Loan_No) >= 2) ");
                sbQuery.Append(" ) ");
                sbQuery.Append(" select LoanTrans.Loan_No ");
                sbQuery.Append(" from LoanTrans ");
                sbQuery.Append(" inner join EntryType_S on EntryType_S.Loan_No=LoanTrans.Loan_No ");
                sbQuery.Append(" and EntryType_S.loan_mnth_year= LoanTrans.loan_mnth_year and LoanTrans.subtype='Y' ");
                sbQuery.Append(" where LoanTrans.EntryType in ('S') ");


                // The affected loan numbers have to be read before the delete. Once the rows are
                // gone, the same query would no longer find them and no balances would be
                // recalculated.
                dstRRS = objDB.ExecDataSet(sbQuery.ToString(), LoanMidList);

                if (dstRRS != null)
                {
                    if (dstRRS.Tables.Count > 0)
                    {
                        dtRRS = dstRRS.Tables[0];
                        if (dtRRS != null && dtRRS.Rows.Count > 0)
                        {
                            List<LoanMaster> LoanMasterList = new List<LoanMaster>();
                            int intNoOfEmp = 0;
                            int intNoOfKeyFieldsChanged = 0;
                            // Conversion.Val reads the leading number of the text, so an empty or
                            // non-numeric Loan_No becomes 0. Repeated loan numbers are kept as
                            // separate list entries.
                            dtRRS.AsEnumerable().Select(x => Convert.ToInt32(Conversion.Val(x["Loan_No"] + ""))).ToList().ForEach(x => { LoanMasterList.Add(new LoanMaster() { loan_no = x }); });


                            // Repeats the same CTE so the delete targets exactly the rows the
                            // select just listed. Every subtype 'Y' row in a qualifying group is
                            // removed. Rows of other subtypes stay, and they still count toward
                            // the two-row threshold.
                            sbQuery.Clear();
                            sbQuery.Append(" ;with EntryType_S(Loan_No,loan_mnth_year,EntryType) As ");
                            sbQuery.Append(" ( ");
                            sbQuery.Append(" Select Loan_No,loan_mnth_year,EntryType ");
                            sbQuery.Append(" from LoanTrans  ");
                            sbQuery.Append(" Where loan_mnth_year >= 202404  and loan_mnth_year <= 202408 and EntryType ='S'  ");
                            sbQuery.Append(" group by Loan_No,loan_mnth_year,EntryType ");
                            sbQuery.Append(" having (Count(Loan_No) >= 2) ");
                            sbQuery.Append(" ) ");
                            sbQuery.Append(" Delete L");
                            sbQuery.Append(" from LoanTrans L ");
                            sbQuery.Append(" inner join EntryType_S on EntryType_S.Loan_No=L.Loan_No ");
                            sbQuery.Append(" and EntryType_S.loan_mnth_year= L.loan_mnth_year and L.subtype='Y' ");
                            sbQuery.Append(" where L.EntryType in ('S') ");


                            execQuery(sbQuery.ToString(), null);


                            if (LoanMasterList != null && LoanMasterList.Count() > 0)
                            {

                                // Recalculates balances for the collected loans. The counters
                                // returned by reference are not read afterwards.
                                oLoanMasterDB.UpdateLoanBalance(LoanMasterList, ref intNoOfEmp, ref intNoOfKeyFieldsChanged, IsPopulateResult);

                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Decides whether the database counts as upgraded. Each check either sets isValid to true
        /// or returns false at once, so reaching the end with a company found means every
        /// applicable check passed.
        /// </summary>
        public bool ValidateUpgradeNo(SpineUserIdentity objSpineUserIdentity)
        {
            bool isValid = false;
            CompanyDB db = new CompanyDB(mCompanyCode, objSpineUserIdentity);
            // Uses the first company with IsDefault equal to 1. If the list is null or no company
            // is marked default, objCompany is null and the method returns false.
            Company objCompany = db.GetCompanyAllDataList()?.Where(x => x.IsDefault == 1)?.FirstOrDefault();


            if (objCompany != null)
            {
                // The company's PayNxNo must equal UpgradedNo before any schema check is run.
                if (objCompany.PayNxNo == UpgradedNo)
                {
                    isValid = true;
                }
                else
                {
                    return false;
                }

                // In the UAE version, each of the following sponsor, page-field, macro and column
                // checks must succeed in turn. The first one that fails ends validation with
                // false.
                if (SpineDBHelper.SpinePayFilters.UAE_Version)
                {
                    if (IsRecordExist(" Select 1 from sys.tables where name =  'SponsorMaster' "))
                    {
                        isValid = true;
                    }
                    else
                    {
                        return false;
                    }

                    // This check is inverted: it passes only when no PayMode_UAE row still carries
                    // the caption 'PayMode'.
                    if (!IsRecordExist(" select 1 from UA_PageFieldMaster where TabName='EmpInfo_Int' and FieldName='PayMode_UAE' and FieldCaption = 'PayMode' "))
                    {
                        isValid = true;
                    }
                    else
                    {
                        return false;
                    }

                    if (IsRecordExist(" SELECT 1 FROM sys.columns WHERE Name = 'PayerEID' AND Object_ID = Object_ID('dbo.SponsorMaster') "))
                    {
                        isValid = true;
                    }
                    else
                    {
                        return false;
                    }

                    if (IsRecordExist(" SELECT 1 FROM [dbo].[ConstMasterColumnToCommaSeparated] where FieldName='CountryId' "))
                    {
                        isValid = true;
                    }
                    else
                    {
                        return false;
                    }

                    if (IsRecordExist(" SELECT 1 FROM sys.columns WHERE Name = 'SponsorIDExpiry' AND Object_ID = Object_ID('dbo.SponsorMaster') "))
                    {
                        isValid = true;
                    }
                    else
                    {
                        return false;
                    }

                    if (IsRecordExist(" SELECT 1 FROM MacroMaster Where ModuleName = 'Payslip' AND MacroName = '@@TodayDate' "))
                    {
                        isValid = true;
                    }
                    else
                    {
                        return false;
                    }

                    if (IsRecordExist(" SELECT 1 FROM MacroMaster Where ModuleName = 'Payslip' AND MacroName = '@@EmpBank_Primary' "))
                    {
                        isValid = true;
                    }
                    else
                    {
                        return false;
                    }

                    if (IsRecordExist(" SELECT 1 FROM sys.columns WHERE Name = 'Iqama_No' AND Object_ID = Object_ID('dbo.empinfo_int') "))
                    {
                        isValid = true;
                    }
                    else
                    {
                        return false;
                    }

                    if (IsRecordExist(" SELECT 1 FROM MacroMaster Where ModuleName = 'Payslip' AND MacroName = '@@Iqama_No' "))
                    {
                        isValid = true;
                    }
                    else
                    {
                        return false;
                    }

                    if (IsRecordExist(" SELECT 1 FROM sys.columns WHERE Name = 'Sponsor_Doc' AND Object_ID = Object_ID('dbo.sponsormaster')"))
                    {
                        isValid = true;
                    }
                    else
                    {
                        return false;
                    }
                }

                if (SpineDBHelper.SpinePayFilters.International_version)
                {
                    // In the international version, validation fails while either the Caste or the
                    // SubCaste field is still active on the personal detail tab.
                    if (!IsRecordExist(" SELECT * from UA_PageFieldMaster where TabName = 'PersonalDetail' AND FieldName IN  ('Caste', 'SubCaste') AND IsActive = 1 "))
                    {
                        isValid = true;
                    }
                    else
                    {
                        return false;
                    }
                }

                // Handle country wise upgrade list.
                List<DataBaseVersion> lstCountryWiseVersion = SpineDBHelper.SpinePayFilters.lstCountryWiseDataBaseVersion.Where(a => a.CountryCode == SpineDBHelper.SpinePayFilters.CountryCode).ToList();
                // ToList never returns null, so this branch always runs. An empty list makes Any
                // false, which leaves isValid true.
                if (lstCountryWiseVersion != null)
                {
                    // Fails if any country entry's LookUpQuery returns no rows. Because
                    // IsRecordExist returns false on an exception, a lookup query that errors also
                    // fails validation.
                    if (lstCountryWiseVersion.Any(x => !IsRecordExist(x.LookUpQuery)))
                    {
                        return false;
                    }

                    isValid = true;
                }
            }

            return isValid;
        }

        #endregion
    }
}
