/*
 * Applies two database upgrade steps. Each is a method that runs a fixed sequence of SQL text
 * statements through execQuery, one at a time, reusing a single StringBuilder. Each method first
 * looks up its target version in SpinePayFilters.lstDataBaseVersion by matching Function to its
 * own name. It then reports progress for the named user through Functions.SendProgress as steps
 * out of 10, and ends by writing that version to user_info.PayNxNo and sending a closing message.
 * Every INSERT sits behind an IsRecordExist check, while the ALTER TABLE and UPDATE statements run
 * on each call. New key values are computed in SQL as MAX of the key column plus one.
 */
using DraroTro.BO;
using DraroTro.BO.Helper.DataUpgrade;
using PelriZa;
using System;
using System.Linq;
using System.Text;
using SpineDBHelper;
using System.Data;
using SylaTec;
using SylaTec.Util;

namespace DraroTro.DAL
{
    public partial class DataUpgradeDB
    {
        #region Version : 10.2.0.5

        /// <summary>
        /// Seeds payslip bank macros, employee default settings, the 80EEA and 80EEB tax sections,
        /// reimbursement import fields and the DntModReim switch, and relabels several captions and
        /// descriptions. Of objSpineEssData, only its reim member is read, and only when the
        /// DntModReim row is first inserted.
        /// </summary>
        public void Ver10_2_0_5(string userName, dynamic objSpineEssData)
        {
            // The list must hold an entry whose Function is "Ver10_2_0_5"; otherwise
            // FirstOrDefault returns null and reading Version throws before any statement runs.
            string UpgradedNo = SpinePayFilters.lstDataBaseVersion.Where(a => a.Function == "Ver10_2_0_5").FirstOrDefault().Version;
            // The builder is shared by every statement in the method, so each statement is
            // preceded by Clear; without it the next Append would run after the previous SQL text.
            StringBuilder sb = new StringBuilder();
            // Progress is reported as a step and a total of 10, and GetProgressText receives the
            // same step and total along with the version found above.
            Functions.SendProgress(userName, GetProgressText(UpgradedNo, 0, 10), 0, 10);

            // Only @@BankName is checked. If it already exists, @@BankAccountNo is not added here
            // even when it is absent.
            if (!IsRecordExist(" select 1 from MacroMaster where ModuleName ='Payslip' and MacroName = '@@BankName' ", null))
            {
                sb.Clear();
                // Max(srno)+1 is worked out inside each statement, so the second insert sees the
                // first row. If the highest srno is 40, @@BankName gets 41 and @@BankAccountNo
                // gets 42. On an empty table MAX gives NULL, and so does the sum.
                sb.Append(" INSERT INTO [dbo].[MacroMaster] ([Srno]  ,[ModuleName]  ,[MacroName]  ,[TabName]  ,[FieldName]  ,[FieldTypeId]  ,[FieldCaption]  ,[ColType],[FieldAlias],[IsPrintable]) VALUES ((Select Max(srno)+1 From macromaster),'Payslip','@@BankName','BankMaster','BankName',14,'Bank Name',null,null,1) ");
                // Every statement is a complete literal with no placeholders, and the second
                // argument to execQuery is passed as null throughout.
                execQuery(sb.ToString(), null);

                sb.Clear();
                // Unlike @@BankName, which points at BankMaster.BankName, this macro points at the
                // bank_acno column of empinfo; both use FieldTypeId 14 and IsPrintable 1.
                sb.Append(" INSERT INTO [dbo].[MacroMaster] ([Srno]  ,[ModuleName]  ,[MacroName]  ,[TabName]  ,[FieldName]  ,[FieldTypeId]  ,[FieldCaption]  ,[ColType],[FieldAlias],[IsPrintable]) VALUES ((Select Max(srno)+1 From macromaster),'Payslip','@@BankAccountNo','empinfo','bank_acno',14,'Bank A/C No.',null,null,1) ");
                execQuery(sb.ToString(), null);
            }

            Functions.SendProgress(userName, GetProgressText(UpgradedNo, 1, 10), 1, 10);

            // The presence of DefaultPasswordWeb alone decides whether all six EmpDefaultSetting
            // rows are inserted together.
            if (!IsRecordExist(" select 1 from AppSetup where SetupType = 'DefaultPasswordWeb' and DisplayValue = 'EmpDefaultSetting' ", null))
            {
                sb.Clear();
                // These inserts give no column list, so the values follow the table's column
                // order: SetupType, DisplayValue, SetupValue, DefaultValue, SetupRemark,
                // SetupDesc, DisplayOrder, IsActive, ValueType. That order is the one named at the
                // DntModReim insert below.
                sb.Append(" INSERT INTO AppSetUp VALUES('DefaultPasswordWeb','EmpDefaultSetting',0,0,'Update web password as date of birth','Update web password as date of birth',0,1,1) ");
                // On/off settings such as this one start with SetupValue and DefaultValue 0 and
                // ValueType 1.
                execQuery(sb.ToString(), null);

                sb.Clear();
                sb.Append(" INSERT INTO AppSetUp VALUES('DefaultWebRole','EmpDefaultSetting',0,0,'Update web user role as employee','Update web user role as employee',0,1,1) ");
                execQuery(sb.ToString(), null);

                sb.Clear();
                // The three shift-choice rows store NULL in SetupValue and DefaultValue and use
                // ValueType 0, unlike the on/off rows around them, which start at 0 with ValueType
                // 1.
                sb.Append(" INSERT INTO AppSetUp VALUES('DefaultShift','EmpDefaultSetting',null,null,'Assign default shift','Assign default shift',0,1,0) ");
                execQuery(sb.ToString(), null);

                sb.Clear();
                sb.Append(" INSERT INTO AppSetUp VALUES('DefaultAltShiftDay','EmpDefaultSetting',null,null,'Assign default alternate shift day','Assign default alternate shift day',0,1,0) ");
                execQuery(sb.ToString(), null);

                sb.Clear();
                sb.Append(" INSERT INTO AppSetUp VALUES('DefaultAltShift','EmpDefaultSetting',null,null,'Assign default alternate shift','Assign default alternate shift',0,1,0) ");
                execQuery(sb.ToString(), null);

                sb.Clear();
                // AssignDefaultShift is the switch whose description, set later in this method,
                // refers to the three shift-choice rows inserted just above.
                sb.Append(" INSERT INTO AppSetUp VALUES('AssignDefaultShift','EmpDefaultSetting',0,0,'Assign default shift to employee','Assign default shift to employee',0,1,1) ");
                execQuery(sb.ToString(), null);

            }

            Functions.SendProgress(userName, GetProgressText(UpgradedNo, 2, 10), 2, 10);


            // Only SEC80EEA is checked; SEC80EEB is inserted alongside it. Each SectionId is MAX+1
            // at the moment its own statement runs, so the two rows get consecutive ids.
            if (!IsRecordExist(" select 1 from TaxInvestmentMaster where TaxCode = 'SEC80EEA' ", null))
            {
                sb.Clear();
                // TypeCode joins Type_Of_Payment and Type: 'D' and 'A' give 'DA' here, and 'D' and
                // 'B' give 'DB' for 80EEB. InvDesc is stored as an empty string, not NULL.
                sb.Append(" INSERT INTO TaxInvestmentMaster (SectionId, TypeCode, Type_Of_Payment, Type, InvDetails, InvDesc, TaxCode) VALUES ((SELECT MAX(SectionId) + 1 FROM TaxInvestmentMaster), 'DA', 'D', 'A', 'Tax Incentive for Affordable Housing for Ded U/S 80EEA', '', 'SEC80EEA') ");
                execQuery(sb.ToString(), null);

                sb.Clear();
                sb.Append(" INSERT INTO TaxInvestmentMaster (SectionId, TypeCode, Type_Of_Payment, Type, InvDetails, InvDesc, TaxCode) VALUES ((SELECT MAX(SectionId) + 1 FROM TaxInvestmentMaster), 'DB', 'D', 'B', 'Tax incentives for electric vehicles for Ded U/S 80EEB', '', 'SEC80EEB') ");
                execQuery(sb.ToString(), null);
            }

            Functions.SendProgress(userName, GetProgressText(UpgradedNo, 3, 10), 3, 10);

            // This check is independent of the TaxInvestmentMaster check above, so a database that
            // already holds SEC80EEA but has no 80EEA section head still gets both
            // TaxSectionMaster rows here.
            if (!IsRecordExist(" select 1 from TaxSectionMaster where SectionHead = '80EEA' ", null))
            {
                sb.Clear();
                // The limit of 150000 is set only in the 2019 columns; the 2018 columns are NULL
                // and inactive.
                sb.Append(" INSERT INTO TaxSectionMaster (SectionId,SectionHead,SectionDetails,ExeptionLimit_2018,IsActive_2018,ExeptionLimit_2019,IsActive_2019)values((select max(SectionId) + 1 from TaxSectionMaster),'80EEA','Tax Incentive for Affordable Housing',NULL,0,150000,1) ");
                execQuery(sb.ToString(), null);

                sb.Clear();
                // Like 80EEA, 80EEB gets NULL with IsActive_2018 0 and a 2019 limit of 150000 with
                // IsActive_2019 1; its SectionId is one above the row just inserted.
                sb.Append(" INSERT INTO TaxSectionMaster (SectionId,SectionHead,SectionDetails,ExeptionLimit_2018,IsActive_2018,ExeptionLimit_2019,IsActive_2019)values((select max(SectionId) + 1 from TaxSectionMaster),'80EEB','Tax incentive for electric vehicles',NULL,0,150000,1) ");
                execQuery(sb.ToString(), null);
            }

            sb.Clear();
            // The new money columns are named after the tax codes just seeded, sec80EEA and
            // sec80EEB, and are not guarded by any existence check.
            sb.Append(" ALTER TABLE TaxProjection ADD sec80EEA money ");
            execQuery(sb.ToString(), null);

            sb.Clear();
            sb.Append(" ALTER TABLE TaxProjection ADD sec80EEB money ");
            execQuery(sb.ToString(), null);


            // Step 4 of 10 comes before a run of unguarded caption updates.
            Functions.SendProgress(userName, GetProgressText(UpgradedNo, 4, 10), 4, 10);

            sb.Clear();
            // Both FieldCaption and DefaultCaption get the same text. Running these updates again
            // leaves the same values, so they need no guard.
            sb.Append(" UPDATE UA_PageFieldMaster SET FieldCaption = 'Currency Unit Name', DefaultCaption = 'Currency Unit Name' where TabName = 'CurrencyMast' and FieldName = 'RupeeUnitName' ");
            execQuery(sb.ToString(), null);

            sb.Clear();
            sb.Append(" UPDATE UA_PageFieldMaster SET FieldCaption = 'Decimal Place Unit Name', DefaultCaption = 'Decimal Place Unit Name' where TabName = 'CurrencyMast' and FieldName = 'PaisaUnitName' ");
            execQuery(sb.ToString(), null);

            sb.Clear();
            // Only the empinfo CategoryID field is relabelled; the match is on both fieldname and
            // tabname.
            sb.Append(" update  ua_pagefieldmaster set fieldCaption='Category',DefaultCaption='Category' where fieldname ='CategoryID' and tabname='empinfo' ");
            execQuery(sb.ToString(), null);

            // Step 5 of 10 comes before the reimbursement field block, which sends step 6 only
            // from inside its guard.
            Functions.SendProgress(userName, GetProgressText(UpgradedNo, 5, 10), 5, 10);

            // ImportOrder 1 to 5 sets the column order of the reimbursement import: emp_code,
            // transdate, col_code, Amt_Approve, ExmptFlag.
            if (!IsRecordExist(" select 1 from UA_PageFieldMaster where Tabname = 'reim_trans' and FieldName = 'emp_code' ", null))
            {
                sb.Clear();
                // RefFieldID is taken from the empinfo field emp_t_code; if that row is missing,
                // the subquery gives NULL. FieldTypeId is resolved by type name, so
                // UA_FieldTypeMaster must already hold System.Int32, System.String and
                // System.Double.
                sb.Append(" INSERT INTO [dbo].[UA_PageFieldMaster]([FieldId],[FieldName],[FieldCaption],[IsMendatory],[FieldTypeId],[ControlName], [PageId],[TabName],[DefaultCaption],[IsActive],[FieldSize],[KeyInfo],[RefFieldID],[GridDisp],[GridOrder],[ImportOrder],[IsInsert],[IsUpdate],[VTabName]) VALUES((Select Max(FieldId)+1 From UA_PageFieldMaster),'emp_code','emp_code',0,(Select FieldTypeId from UA_FieldTypeMaster where FieldTypeName='System.Int32'),null,0,'reim_trans','emp_code',1,null,'F',(select FieldId from ua_pagefieldmaster where tabname='empinfo' and FieldName='emp_t_code'),0,0,1,null,1,null) ");
                execQuery(sb.ToString(), null);

                sb.Clear();
                // transdate is captioned Month-Year but is typed System.Int32. It has no KeyInfo
                // and no RefFieldID.
                sb.Append(" INSERT INTO [dbo].[UA_PageFieldMaster]([FieldId],[FieldName],[FieldCaption],[IsMendatory],[FieldTypeId],[ControlName], [PageId],[TabName],[DefaultCaption],[IsActive],[FieldSize],[KeyInfo],[RefFieldID],[GridDisp],[GridOrder],[ImportOrder],[IsInsert],[IsUpdate],[VTabName]) VALUES((Select Max(FieldId)+1 From UA_PageFieldMaster),'transdate','Month-Year',0,(Select FieldTypeId from UA_FieldTypeMaster where FieldTypeName='System.Int32'),null,0,'reim_trans','trans date',1,null,null,null,0,0,2,null,1,null) ");
                execQuery(sb.ToString(), null);

                sb.Clear();
                // Of the five reim_trans rows, only col_code has a FieldSize, which is 20.
                sb.Append(" INSERT INTO [dbo].[UA_PageFieldMaster]([FieldId],[FieldName],[FieldCaption],[IsMendatory],[FieldTypeId],[ControlName], [PageId],[TabName],[DefaultCaption],[IsActive],[FieldSize],[KeyInfo],[RefFieldID],[GridDisp],[GridOrder],[ImportOrder],[IsInsert],[IsUpdate],[VTabName]) VALUES((Select Max(FieldId)+1 From UA_PageFieldMaster),'col_code','Column Name',0,(Select FieldTypeId from UA_FieldTypeMaster where FieldTypeName='System.String'),null,0,'reim_trans','Column Name',1,20,null,null,0,0,3,null,1,null) ");
                execQuery(sb.ToString(), null);

                // This progress step is reported only when the reim_trans fields are inserted.
                // Otherwise the reported progress goes straight from 5 to 7.
                Functions.SendProgress(userName, GetProgressText(UpgradedNo, 6, 10), 6, 10);

                sb.Clear();
                // Amt_Approve shows 'Amount' as its FieldCaption but keeps 'Approved Amount' as
                // DefaultCaption, so the two differ only for this row.
                sb.Append(" INSERT INTO [dbo].[UA_PageFieldMaster]([FieldId],[FieldName],[FieldCaption],[IsMendatory],[FieldTypeId],[ControlName], [PageId],[TabName],[DefaultCaption],[IsActive],[FieldSize],[KeyInfo],[RefFieldID],[GridDisp],[GridOrder],[ImportOrder],[IsInsert],[IsUpdate],[VTabName]) VALUES((Select Max(FieldId)+1 From UA_PageFieldMaster),'Amt_Approve','Amount',0,(Select FieldTypeId from UA_FieldTypeMaster where FieldTypeName='System.Double'),null,0,'reim_trans','Approved Amount',1,null,null,null,0,0,4,null,1,null) ");
                execQuery(sb.ToString(), null);

                sb.Clear();
                // ExmptFlag carries KeyInfo 'C'; emp_code is the only other row of the five that
                // has KeyInfo. All five share IsInsert NULL, IsUpdate 1, GridDisp 0, GridOrder 0
                // and PageId 0.
                sb.Append(" INSERT INTO [dbo].[UA_PageFieldMaster]([FieldId],[FieldName],[FieldCaption],[IsMendatory],[FieldTypeId],[ControlName], [PageId],[TabName],[DefaultCaption],[IsActive],[FieldSize],[KeyInfo],[RefFieldID],[GridDisp],[GridOrder],[ImportOrder],[IsInsert],[IsUpdate],[VTabName]) VALUES((Select Max(FieldId)+1 From UA_PageFieldMaster),'ExmptFlag','Exempt Flag',0,(Select FieldTypeId from UA_FieldTypeMaster where FieldTypeName='System.String'),null,0,'reim_trans','Exempt Flag',1,null,'C',null,0,0,5,null,1,null) ");
                execQuery(sb.ToString(), null);
            }

            // Step 7 of 10 is sent whether or not the block above ran.
            Functions.SendProgress(userName, GetProgressText(UpgradedNo, 7, 10), 7, 10);

            if (!IsRecordExist(" select 1 from UA_PageFieldMaster where Tabname = 'reim_trans' and FieldName = 'emp_code' ", null))
            {
                sb.Clear();
                sb.Append(" INSERT INTO [dbo].[UA_PageFieldMaster]([FieldId],[FieldName],[FieldCaption],[IsMendatory],[FieldTypeId],[ControlName], [PageId],[TabName],[DefaultCaption],[IsActive],[FieldSize],[KeyInfo],[RefFieldID],[GridDisp],[GridOrder],[ImportOrder],[IsInsert],[IsUpdate],[VTabName]) VALUES((Select Max(FieldId)+1 From UA_PageFieldMaster),'emp_code','emp_code',0,(Select FieldTypeId from UA_FieldTypeMaster where FieldTypeName='System.Int32'),null,0,'reim_trans','emp_code',1,null,'F',(select FieldId from ua_pagefieldmaster where tabname='empinfo' and FieldName='emp_t_code'),0,0,1,null,1,null) ");
                execQuery(sb.ToString(), null);

                sb.Clear();
                sb.Append(" INSERT INTO [dbo].[UA_PageFieldMaster]([FieldId],[FieldName],[FieldCaption],[IsMendatory],[FieldTypeId],[ControlName], [PageId],[TabName],[DefaultCaption],[IsActive],[FieldSize],[KeyInfo],[RefFieldID],[GridDisp],[GridOrder],[ImportOrder],[IsInsert],[IsUpdate],[VTabName]) VALUES((Select Max(FieldId)+1 From UA_PageFieldMaster),'transdate','Month-Year',0,(Select FieldTypeId from UA_FieldTypeMaster where FieldTypeName='System.Int32'),null,0,'reim_trans','trans date',1,null,null,null,0,0,2,null,1,null) ");
                execQuery(sb.ToString(), null);

                sb.Clear();
                sb.Append(" INSERT INTO [dbo].[UA_PageFieldMaster]([FieldId],[FieldName],[FieldCaption],[IsMendatory],[FieldTypeId],[ControlName], [PageId],[TabName],[DefaultCaption],[IsActive],[FieldSize],[KeyInfo],[RefFieldID],[GridDisp],[GridOrder],[ImportOrder],[IsInsert],[IsUpdate],[VTabName]) VALUES((Select Max(FieldId)+1 From UA_PageFieldMaster),'col_code','Column Name',0,(Select FieldTypeId from UA_FieldTypeMaster where FieldTypeName='System.String'),null,0,'reim_trans','Column Name',1,20,null,null,0,0,3,null,1,null) ");
                execQuery(sb.ToString(), null);

                sb.Clear();
                sb.Append(" INSERT INTO [dbo].[UA_PageFieldMaster]([FieldId],[FieldName],[FieldCaption],[IsMendatory],[FieldTypeId],[ControlName], [PageId],[TabName],[DefaultCaption],[IsActive],[FieldSize],[KeyInfo],[RefFieldID],[GridDisp],[GridOrder],[ImportOrder],[IsInsert],[IsUpdate],[VTabName]) VALUES((Select Max(FieldId)+1 From UA_PageFieldMaster),'Amt_Approve','Amount',0,(Select FieldTypeId from UA_FieldTypeMaster where FieldTypeName='System.Double'),null,0,'reim_trans','Approved Amount',1,null,null,null,0,0,4,null,1,null) ");
                execQuery(sb.ToString(), null);

                sb.Clear();
                sb.Append(" INSERT INTO [dbo].[UA_PageFieldMaster]([FieldId],[FieldName],[FieldCaption],[IsMendatory],[FieldTypeId],[ControlName], [PageId],[TabName],[DefaultCaption],[IsActive],[FieldSize],[KeyInfo],[RefFieldID],[GridDisp],[GridOrder],[ImportOrder],[IsInsert],[IsUpdate],[VTabName]) VALUES((Select Max(FieldId)+1 From UA_PageFieldMaster),'ExmptFlag','Exempt Flag',0,(Select FieldTypeId from UA_FieldTypeMaster where FieldTypeName='System.String'),null,0,'reim_trans','Exempt Flag',1,null,'C',null,0,0,5,null,1,null) ");
                execQuery(sb.ToString(), null);
            }


            // Step 8 of 10 comes before unconditional description updates on the default-setting
            // rows.
            Functions.SendProgress(userName, GetProgressText(UpgradedNo, 8, 10), 8, 10);

            sb.Clear();
            // These UPDATEs have no existence guard. They overwrite the text on rows that existed
            // before this upgrade, and they change nothing when no row matches SetupType.
            sb.Append(" UPDATE AppSetup SET SetupDesc = 'If user opt this option web (HRMS) password will be set as Date of birth of employee i.e. dd/mm/yyyy, by default it will be blank.' WHERE SetupType = 'DefaultPasswordWeb' ");
            execQuery(sb.ToString(), null);

            sb.Clear();
            sb.Append(" UPDATE AppSetup SET SetupDesc = 'If user opt this option web (HRMS) role be set as employee, by default it will be blank.' WHERE SetupType = 'DefaultWebRole' ");
            execQuery(sb.ToString(), null);

            sb.Clear();
            // The AssignDefaultShift description names the three shift-choice rows seeded with it,
            // DefaultShift, DefaultAltShiftDay and DefaultAltShift.
            sb.Append(" UPDATE AppSetup SET SetupDesc = 'If user opt this option then default shift to employee will be assign as per selection done in Assign default shift, Assign default alternate shift day and Assign default alternate shift.' WHERE SetupType = 'AssignDefaultShift' ");
            execQuery(sb.ToString(), null);

            sb.Clear();
            sb.Append(" UPDATE AppSetup SET SetupRemark = 'Update web password as date of birth in dd/mm/yyyy format' WHERE SetupType = 'DefaultPasswordWeb' ");
            execQuery(sb.ToString(), null);

            // Step 9 of 10 is the last numbered step before the closing message.
            Functions.SendProgress(userName, GetProgressText(UpgradedNo, 9, 10), 9, 10);

            sb.Clear();
            sb.Append(" UPDATE AppSetup SET SetupRemark = 'Update web password as date of birth in dd/mm/yyyy format' WHERE SetupType = 'DefaultPasswordWeb' ");
            execQuery(sb.ToString(), null);

            sb.Clear();
            // The pt_no field on empinfo is switched on with IsActive 1 on every run, whatever its
            // previous value.
            sb.Append(" UPDATE UA_PageFieldMaster SET IsActive = 1 WHERE TabName = 'empinfo' AND FieldName = 'pt_no' ");
            execQuery(sb.ToString(), null);

            // The row is inserted switched on (SetupValue 1) and reset to 0 only when reim is
            // false. This happens only on the run that inserts the row, so later runs leave an
            // existing value alone.
            if (!IsRecordExist(" select 1 from AppSetup where SetupType = 'DntModReim' and DisplayValue = 'Process' ", null))
            {
                sb.Clear();
                // This insert names its columns, in the same order that the earlier unnamed
                // AppSetUp inserts rely on.
                sb.Append(" INSERT INTO AppSetUp (SetupType,DisplayValue,SetupValue,DefaultValue,SetupRemark,SetupDesc,DisplayOrder,IsActive,ValueType) values ('DntModReim','Process',1,1,'Do not allow to modify reimbursement amount while salary processing','This will lock Reimbursement column(s) in At PayTime basket and it can not be unchecked if already data is imported for Voucher entry.',0,1,1) ");
                execQuery(sb.ToString(), null);

                // objSpineEssData is dynamic, so reim is bound at run time. If the object has no
                // such member, a runtime binder exception is thrown.
                if (objSpineEssData.reim == false)
                {
                    sb.Clear();
                    // SetupValue and DefaultValue are both reset, so the stored default matches
                    // the chosen value when reim is false.
                    sb.Append(" UPDATE AppSetup SET SetupValue = '0', DefaultValue = '0' WHERE SetupType = 'DntModReim' and DisplayValue = 'Process' ");
                    execQuery(sb.ToString(), null);
                }
            }

            // The version is written after every other step, so PayNxNo moves on only once the
            // statements above have run. There is no WHERE clause, so every user_info row gets the
            // same value.
            sb.Clear();
            sb.Append(" UPDATE user_info SET PayNxNo = '");
            sb.Append(UpgradedNo);
            sb.Append("' ");
            execQuery(sb.ToString(), null);

            // Step 10 of 10 closes the progress with a message built from SpinePayFilters product
            // name, suffix and UpgradedNo fields.
            Functions.SendProgress(userName, "Congratulations, " + SpinePayFilters.ProductName + "-" + SpinePayFilters.ProductSuffixName + " upgraded to " + SpinePayFilters.UpgradedNo + " version.", 10, 10);
        }

        #endregion

        #region "Ver 10.2.0.6"


        /// <summary>
        /// Seeds the 80TTB tax section and its projection column, and replaces the
        /// RestrictPFMnthYear setting with RestrictPFStatBasedOn and RestrictPFBasedOn. It takes no
        /// extra data besides the user name used for progress.
        /// </summary>
        public void Ver10_2_0_6(string userName)
        {
            // As in the previous method, the list must contain an entry whose Function is
            // "Ver10_2_0_6", or reading Version throws before any SQL runs.
            string UpgradedNo = SpinePayFilters.lstDataBaseVersion.Where(a => a.Function == "Ver10_2_0_6").FirstOrDefault().Version;
            StringBuilder sb = new StringBuilder();

            // Only steps 0, 3, 6 and 10 are reported here, and step 6 is sent only when the PF
            // block runs.
            Functions.SendProgress(userName, GetProgressText(UpgradedNo, 0, 10), 0, 10);

            if (!IsRecordExist(" select 1 from TaxInvestmentMaster where TaxCode = 'SEC80TTB' ", null))
            {
                sb.Clear();
                // TypeCode 'DW' joins Type_Of_Payment 'D' and Type 'W', following the same pattern
                // as the 80EEA and 80EEB rows.
                sb.Append(" INSERT INTO TaxInvestmentMaster (SectionId, TypeCode, Type_Of_Payment, Type, InvDetails, InvDesc, TaxCode) VALUES ((SELECT MAX(SectionId) + 1 FROM TaxInvestmentMaster), 'DW', 'D', 'W', 'Interest on deposits in saving account for Ded U/S 80TTB', '', 'SEC80TTB') ");
                execQuery(sb.ToString(), null);
            }

            // Checked separately from TaxInvestmentMaster, so either table can receive its 80TTB
            // row without the other.
            if (!IsRecordExist(" select 1 from TaxSectionMaster where SectionHead = '80TTB' ", null))
            {
                sb.Clear();
                // 80TTB is active in both years, with a limit of 50000 in each.
                sb.Append(" INSERT INTO TaxSectionMaster (SectionId,SectionHead,SectionDetails,ExeptionLimit_2018,IsActive_2018,ExeptionLimit_2019,IsActive_2019)values((select max(SectionId) + 1 from TaxSectionMaster),'80TTB','Interest on deposits in saving account for Ded U/S 80TTB',50000,1,50000,1) ");
                execQuery(sb.ToString(), null);
            }
           
            // Step 3 of 10 follows both tax seeds, whether or not either insert ran.
            Functions.SendProgress(userName, GetProgressText(UpgradedNo, 3, 10), 3, 10);

            sb.Clear();
            // The column name sec80TTB mirrors the SEC80TTB tax code, like the sec80EEA and
            // sec80EEB columns in the previous method.
            sb.Append(" ALTER TABLE TaxProjection ADD sec80TTB money ");
            execQuery(sb.ToString(), null);

            // The whole PF block runs only while RestrictPFStatBasedOn is absent, so the old
            // setting is carried over and removed exactly once.
            if (!IsRecordExist(" select 1 from AppSetup where DisplayValue = 'Process' AND SetupType = 'RestrictPFStatBasedOn' ", null))
            {
                sb.Clear();
                // RestrictPFStatBasedOn starts at 0 with a NULL SetupDesc, and is raised to 1 just
                // below only when the old setting was on.
                sb.Append(" INSERT INTO AppSetUp(SetupType, DisplayValue, SetupValue, DefaultValue, SetupRemark, SetupDesc, DisplayOrder, IsActive, ValueType) values('RestrictPFStatBasedOn', 'Process', 0, 0, 'Restriction for PF & Pension Components based on', NULL, 0, 1, 1) ");
                execQuery(sb.ToString(), null);

                // The old RestrictPFMnthYear value must be read before the DELETE below removes
                // it. When it was 1, both RestrictPFStatBasedOn and RestrictPF are set to 1.
                // RestrictPF changes only if its row already exists.
                if (IsRecordExist(" select * from AppSetup where DisplayValue = 'Process' AND SetupType = 'RestrictPFMnthYear' AND SetupValue = 1 ", null))
                {
                    sb.Clear();
                    sb.Append(" UPDATE AppSetup SET SetupValue = 1  where DisplayValue = 'Process' AND SetupType IN ('RestrictPFStatBasedOn', 'RestrictPF') ");
                    execQuery(sb.ToString(), null);
                }

                // Sent only inside the PF block, so a run that skips it reports 3 and then goes
                // straight to the closing 10.
                Functions.SendProgress(userName, GetProgressText(UpgradedNo, 6, 10), 6, 10);

                sb.Clear();
                // Removing RestrictPFMnthYear after its value has been carried over means the old
                // and new settings never both remain.
                sb.Append(" DELETE FROM AppSetup where DisplayValue = 'Process' AND SetupType = 'RestrictPFMnthYear' ");
                execQuery(sb.ToString(), null);

                sb.Clear();
                // Only the remark of RestrictPF is changed; its SetupValue keeps whatever the
                // carry-over step left.
                sb.Append(" UPDATE AppSetup SET SetupRemark = 'Restrict PF'  where DisplayValue = 'Process' AND SetupType = 'RestrictPF' ");
                execQuery(sb.ToString(), null);

                sb.Clear();
                // RestrictPFBasedOn starts at 0 whatever the old setting was.
                sb.Append(" INSERT INTO AppSetUp (SetupType,DisplayValue,SetupValue,DefaultValue,SetupRemark,SetupDesc,DisplayOrder,IsActive,ValueType) values ('RestrictPFBasedOn','Process', 0 , 0,'Restrict PF based on',NULL, 0, 1, 1) ");
                execQuery(sb.ToString(), null);
            }

            sb.Clear();
            // PayNxNo is written only after the PF block, as the last SQL statement in the method,
            // and again without a WHERE clause.
            sb.Append(" UPDATE user_info SET PayNxNo = '");
            sb.Append(UpgradedNo);
            sb.Append("' ");
            execQuery(sb.ToString(), null);

            // The closing message reports step 10 of 10, the same as in the previous method.
            Functions.SendProgress(userName, "Congratulations, " + SpinePayFilters.ProductName + "-" + SpinePayFilters.ProductSuffixName + " upgraded to " + SpinePayFilters.UpgradedNo + " version.", 10, 10);
        }


        #endregion
    }
}
