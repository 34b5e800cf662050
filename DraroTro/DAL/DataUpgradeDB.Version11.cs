/*
 * Upgrades the database schema and reference data to one version step, then records that version
 * in user_info. Ver11_0_0_0 looks up its version string, then works through numbered sections that
 * add columns, backfill them, insert tax slab rows and add field and option rows, sending each SQL
 * statement through execQuery. Columns are added only when sys.columns lacks them, and slab rows
 * only when none exist for the year pair, so those parts can be re-run. Progress goes to
 * Functions.SendProgress at fixed steps out of 10. TestScripts sends only the start and finish
 * progress messages.
 */
using DraroTro.BO.Helper.DataUpgrade;
using SylaTec.Util;
using System;
using System.Data;
using System.Linq;
using System.Text;


namespace DraroTro.DAL
{
    public partial class DataUpgradeDB
    {
        //Upgrade to version 11 started.
        public void Ver11_0_0_0(string userName)
        {
            // Finds the version entry whose Function equals this method's name; the same string
            // feeds every progress message and is written to user_info at the end.
            string dbVersion = SpineDBHelper.SpinePayFilters.lstDataBaseVersion
                .Where(a => a.Function == "Ver11_0_0_0")
                .FirstOrDefault()
                .Version;

            // One builder is reused for every statement; each block clears it before appending, so
            // text from an earlier statement is never sent again.
            StringBuilder str = new StringBuilder();
            // First of the progress calls, at 0 of 10; later calls report 2, 4, 6 and 8, and the
            // final message reports 10 of 10.
            Functions.SendProgress(userName, GetProgressText(dbVersion, 0, 10), 0, 10);

            //Point 0.4  : Starts
            if (IsRecordExist(@"SELECT 1 FROM sys.columns WHERE Name = 'ExeptionLimit_2026' AND Object_ID = Object_ID('dbo.TaxSectionMaster') "))
            {
            }
            else
            {
                // Runs only when the sys.columns lookup found no such column on TaxSectionMaster,
                // so a second run does not try to add a duplicate column.
                str.Clear();
                str.Append(@" ALTER TABLE dbo.TaxSectionMaster ADD ExeptionLimit_2026 money ");
                execQuery(str.ToString());
            }

            // The backfill must come after the ALTER, because the column has to exist first; it
            // copies the previous limit only into NULL cells, so values already set in the new
            // column survive a re-run.
            str.Clear();
            str.Append(@" UPDATE dbo.TaxSectionMaster SET  ExeptionLimit_2026 = ExeptionLimit_2025 WHERE ExeptionLimit_2026 IS NULL ");
            execQuery(str.ToString());

            Functions.SendProgress(userName, GetProgressText(dbVersion, 2, 10), 2, 10);
            // Same check-then-add pattern as the limit column, this time for the active flag.
            if (IsRecordExist(@"SELECT 1 FROM sys.columns WHERE Name = 'IsActive_2026' AND Object_ID = Object_ID('dbo.TaxSectionMaster') "))
            {
                //already exists and no need to add.
            }
            else
            {
                str.Clear();
                str.Append(@" ALTER TABLE dbo.TaxSectionMaster ADD IsActive_2026 tinyint ");
                execQuery(str.ToString());
            }

            // Copies each row's earlier active flag where the new flag is still NULL, leaving rows
            // that already have a value unchanged.
            str.Clear();
            str.Append(@" UPDATE dbo.TaxSectionMaster SET IsActive_2026 = IsActive_2025 WHERE  IsActive_2026 IS NULL ");
            execQuery(str.ToString());

            //Point 0.4  Ends





            //Point 0.1 starts
            if (IsRecordExist(@" select 1 from dbo.TaxSlab where f_year = 2026 and t_year = 2027 "))
            {

            }
            else
            {
                // Runs only when TaxSlab has no row for this year pair, so the eight rows below
                // are added once. Each srno is MAX plus one, taken when its own statement runs.
                // Because the statements go out one at a time, each MAX sees the row just
                // inserted, e.g. a current maximum of 40 gives srno 41 through 48.
                str.Clear();
                str.Append(@" INSERT [dbo].[TaxSlab] ([srno], [IncomeFrom], [IncomeTo], [Rate], [Surcharge], [f_year], [t_year], [Cess], [HCess]) VALUES ((SELECT MAX(srno) + 1 from TaxSlab), 0.0000, 250000.0000, 0.0000, 0.0000, 2026, 2027, 0.0000, 0.0000)  ");
                execQuery(str.ToString());

                str.Clear();
                // Each band starts one above the previous band's IncomeTo, here 250000 then
                // 250001, so the bands do not overlap; Rate, Surcharge and Cess hold the
                // percentages for that band.
                str.Append(@" INSERT [dbo].[TaxSlab] ([srno], [IncomeFrom], [IncomeTo], [Rate], [Surcharge], [f_year], [t_year], [Cess], [HCess]) VALUES ((SELECT MAX(srno) + 1 from TaxSlab), 250001.0000, 500000.0000, 5.0000, 0.0000, 2026, 2027, 4.0000, 0.0000) ");
                execQuery(str.ToString());

                str.Clear();
                str.Append(@" INSERT [dbo].[TaxSlab] ([srno], [IncomeFrom], [IncomeTo], [Rate], [Surcharge], [f_year], [t_year], [Cess], [HCess]) VALUES ((SELECT MAX(srno) + 1 from TaxSlab), 500001.0000, 1000000.0000, 20.0000, 0.0000, 2026, 2027, 4.0000, 0.0000) ");
                execQuery(str.ToString());

                str.Clear();
                str.Append(@" INSERT [dbo].[TaxSlab] ([srno], [IncomeFrom], [IncomeTo], [Rate], [Surcharge], [f_year], [t_year], [Cess], [HCess]) VALUES ((SELECT MAX(srno) + 1 from TaxSlab), 1000001.0000, 5000000.0000, 30.0000, 0.0000, 2026, 2027, 4.0000, 0.0000) ");
                execQuery(str.ToString());

                str.Clear();
                // From this band upward, Surcharge is non-zero and rises band by band (10, 15, 25,
                // 37) while Rate stays at 30.
                str.Append(@" INSERT [dbo].[TaxSlab] ([srno], [IncomeFrom], [IncomeTo], [Rate], [Surcharge], [f_year], [t_year], [Cess], [HCess]) VALUES ((SELECT MAX(srno) + 1 from TaxSlab), 5000001.0000, 10000000.0000, 30.0000, 10.0000, 2026, 2027, 4.0000, 0.0000) ");
                execQuery(str.ToString());

                str.Clear();
                str.Append(@" INSERT [dbo].[TaxSlab] ([srno], [IncomeFrom], [IncomeTo], [Rate], [Surcharge], [f_year], [t_year], [Cess], [HCess]) VALUES ((SELECT MAX(srno) + 1 from TaxSlab), 10000001.0000, 20000000.0000, 30.0000, 15.0000, 2026, 2027, 4.0000, 0.0000) ");
                execQuery(str.ToString());

                str.Clear();
                str.Append(@" INSERT [dbo].[TaxSlab] ([srno], [IncomeFrom], [IncomeTo], [Rate], [Surcharge], [f_year], [t_year], [Cess], [HCess]) VALUES ((SELECT MAX(srno) + 1 from TaxSlab), 20000001.0000, 50000000.0000, 30.0000, 25.0000, 2026, 2027, 4.0000, 0.0000)  ");
                execQuery(str.ToString());

                str.Clear();
                // The last band runs to 999999999, the highest IncomeTo in this set.
                str.Append(@" INSERT [dbo].[TaxSlab] ([srno], [IncomeFrom], [IncomeTo], [Rate], [Surcharge], [f_year], [t_year], [Cess], [HCess]) VALUES ((SELECT MAX(srno) + 1 from TaxSlab), 50000001.0000, 999999999.0000, 30.0000, 37.0000, 2026, 2027, 4.0000, 0.0000)  ");
                execQuery(str.ToString());
            }
            // Reports 4 of 10 after the old-style slabs, whether or not any rows were inserted.
            Functions.SendProgress(userName, GetProgressText(dbVersion, 4, 10), 4, 10);
            //Point 0.1 end





            //New Tax regime enablement
            //Point 1.0 Starts

            if (IsRecordExist(@" SELECT 1 FROM sys.columns WHERE Name = 'Taxregime_2627' AND Object_ID = Object_ID('dbo.EmpUserLogin') "))
            {
                //already exists and no need to add.
            }
            else
            {
                // Adds the regime flag to EmpUserLogin only when sys.columns shows it missing.
                str.Clear();
                str.Append(@" alter table dbo.EmpUserLogin add Taxregime_2627 tinyint ");
                execQuery(str.ToString());
            }

            str.Clear();
            // Existing users with no value get 1; rows that already hold a value are left alone.
            str.Append(@" update dbo.EmpUserLogin set Taxregime_2627 = 1 WHERE Taxregime_2627 IS NULL ");
            execQuery(str.ToString());

            str.Clear();
            // The default of 1 makes rows inserted later without this column get the same value
            // the backfill gave existing rows.
            str.Append(@" alter table dbo.EmpUserLogin  add constraint DF_EmpUserLogin_Taxregime_2627  default 1 for [Taxregime_2627] ");
            execQuery(str.ToString());

            // The same column is added to EmpFlagSett_req. Its rows are backfilled to 1 below, but
            // no default constraint is added for this table.
            if (IsRecordExist(@" SELECT 1 FROM sys.columns WHERE Name = 'Taxregime_2627' AND Object_ID = Object_ID('dbo.EmpFlagSett_req') "))
            {
                //already exists and no need to add.
            }
            else
            {
                str.Clear();
                str.Append(@" alter table dbo.EmpFlagSett_req add Taxregime_2627 tinyint ");
                execQuery(str.ToString());
            }

            str.Clear();
            str.Append(@" update dbo.EmpFlagSett_req set Taxregime_2627 = 1 WHERE Taxregime_2627 IS NULL ");
            execQuery(str.ToString());
            // Reports 6 of 10 once both tables carry the regime column.
            Functions.SendProgress(userName, GetProgressText(dbVersion, 6, 10), 6, 10);
            //Point 1.0 Ends





            //Point 2.1 Starts
            if (IsRecordExist(@" select 1 from dbo.TaxSlabNew where f_year=2026 and t_year=2027 "))
            {

            }
            else
            {
                // Runs only when TaxSlabNew has no row for this year pair; ten rows follow, each
                // with srno set to MAX plus one at the time it runs and every amount written with
                // an explicit CAST to Money.
                str.Clear();
                str.Append(@" INSERT INTO [dbo].[TaxSlabNew] ([srno], [IncomeFrom], [IncomeTo], [Rate], [Surcharge], [f_year], [t_year], [Cess], [HCess]) VALUES ((select max(Srno)+1 from [dbo].[TaxSlabNew]), CAST(0.0000 AS Money), CAST(400000.0000 AS Money), CAST(0.0000 AS Money), CAST(0.0000 AS Money), 2026, 2027, CAST(0.0000 AS Money), CAST(0.0000 AS Money)) ");
                execQuery(str.ToString());

                str.Clear();
                // As in TaxSlab, each lower bound is one above the previous upper bound, e.g.
                // 400000 then 400001.
                str.Append(@" INSERT INTO [dbo].[TaxSlabNew] ([srno], [IncomeFrom], [IncomeTo], [Rate], [Surcharge], [f_year], [t_year], [Cess], [HCess]) VALUES ((select max(Srno)+1 from [dbo].[TaxSlabNew]), CAST(400001.0000 AS Money), CAST(800000.0000 AS Money), CAST(5.0000 AS Money), CAST(0.0000 AS Money), 2026, 2027, CAST(4.0000 AS Money), CAST(0.0000 AS Money)) ");
                execQuery(str.ToString());

                str.Clear();
                str.Append(@" INSERT INTO [dbo].[TaxSlabNew] ([srno], [IncomeFrom], [IncomeTo], [Rate], [Surcharge], [f_year], [t_year], [Cess], [HCess]) VALUES ((select max(Srno)+1 from [dbo].[TaxSlabNew]), CAST(800001.0000 AS Money), CAST(1200000.0000 AS Money), CAST(10.0000 AS Money), CAST(0.0000 AS Money), 2026, 2027, CAST(4.0000 AS Money), CAST(0.0000 AS Money)) ");
                execQuery(str.ToString());

                str.Clear();
                str.Append(@" INSERT INTO [dbo].[TaxSlabNew] ([srno], [IncomeFrom], [IncomeTo], [Rate], [Surcharge], [f_year], [t_year], [Cess], [HCess]) VALUES ((select max(Srno)+1 from [dbo].[TaxSlabNew]), CAST(1200001.0000 AS Money), CAST(1600000.0000 AS Money), CAST(15.0000 AS Money), CAST(0.0000 AS Money), 2026, 2027, CAST(4.0000 AS Money), CAST(0.0000 AS Money)) ");
                execQuery(str.ToString());

                str.Clear();
                str.Append(@" INSERT INTO [dbo].[TaxSlabNew] ([srno], [IncomeFrom], [IncomeTo], [Rate], [Surcharge], [f_year], [t_year], [Cess], [HCess]) VALUES ((select max(Srno)+1 from [dbo].[TaxSlabNew]), CAST(1600001.0000 AS Money), CAST(2000000.0000 AS Money), CAST(20.0000 AS Money), CAST(0.0000 AS Money), 2026, 2027, CAST(4.0000 AS Money), CAST(0.0000 AS Money)) ");
                execQuery(str.ToString());

                str.Clear();
                str.Append(@" INSERT INTO [dbo].[TaxSlabNew] ([srno], [IncomeFrom], [IncomeTo], [Rate], [Surcharge], [f_year], [t_year], [Cess], [HCess]) VALUES ((select max(Srno)+1 from [dbo].[TaxSlabNew]), CAST(2000001.0000 AS Money), CAST(2400000.0000 AS Money), CAST(25.0000 AS Money), CAST(0.0000 AS Money), 2026, 2027, CAST(4.0000 AS Money), CAST(0.0000 AS Money)) ");
                execQuery(str.ToString());

                str.Clear();
                str.Append(@" INSERT INTO [dbo].[TaxSlabNew] ([srno], [IncomeFrom], [IncomeTo], [Rate], [Surcharge], [f_year], [t_year], [Cess], [HCess]) VALUES ((select max(Srno)+1 from [dbo].[TaxSlabNew]), CAST(2400001.0000 AS Money), CAST(5000000.0000 AS Money), CAST(30.0000 AS Money), CAST(0.0000 AS Money), 2026, 2027, CAST(4.0000 AS Money), CAST(0.0000 AS Money)) ");
                execQuery(str.ToString());

                str.Clear();
                // Surcharge first becomes non-zero at this band, at 10, and rises to 15 and then
                // 25 in the two bands after it.
                str.Append(@" INSERT INTO [dbo].[TaxSlabNew] ([srno], [IncomeFrom], [IncomeTo], [Rate], [Surcharge], [f_year], [t_year], [Cess], [HCess]) VALUES ((select max(Srno)+1 from [dbo].[TaxSlabNew]), CAST(5000001.0000 AS Money), CAST(10000000.0000 AS Money), CAST(30.0000 AS Money), CAST(10.0000 AS Money), 2026, 2027, CAST(4.0000 AS Money), CAST(0.0000 AS Money)) ");
                execQuery(str.ToString());

                str.Clear();
                str.Append(@" INSERT INTO [dbo].[TaxSlabNew] ([srno], [IncomeFrom], [IncomeTo], [Rate], [Surcharge], [f_year], [t_year], [Cess], [HCess]) VALUES ((select max(Srno)+1 from [dbo].[TaxSlabNew]), CAST(10000001.0000 AS Money), CAST(20000000.0000 AS Money), CAST(30.0000 AS Money), CAST(15.0000 AS Money), 2026, 2027, CAST(4.0000 AS Money), CAST(0.0000 AS Money)) ");
                execQuery(str.ToString());

                str.Clear();
                // The top band ends at 99999999999, the largest IncomeTo among these rows.
                str.Append(@" INSERT INTO [dbo].[TaxSlabNew] ([srno], [IncomeFrom], [IncomeTo], [Rate], [Surcharge], [f_year], [t_year], [Cess], [HCess]) VALUES ((select max(Srno)+1 from [dbo].[TaxSlabNew]), CAST(20000001.0000 AS Money), CAST(99999999999.0000 AS Money), CAST(30.0000 AS Money), CAST(25.0000 AS Money), 2026, 2027, CAST(4.0000 AS Money), CAST(0.0000 AS Money)) ");
                execQuery(str.ToString());
            }
            //Point 2.1 Ends

            //Point 3 Starts
            if (IsRecordExist(@" Select 1 from ConstMast where TabName='EMPUSERLOGIN' and FieldName='Taxregime_2627' "))
            {
            }
            else
            {
                // Adds the two choices for the EmpUserLogin regime flag, Yes as 1 and No as 0,
                // only if none exist yet; the backfill and default of 1 set earlier therefore
                // match the Yes entry.
                str.Clear();
                str.Append(@" insert into ConstMast (TabName,FieldName,ItemText,ItemVal) ");
                str.Append(@" values('EMPUSERLOGIN','Taxregime_2627','Yes',1) ");
                execQuery(str.ToString());

                str.Clear();
                str.Append(@" insert into ConstMast (TabName,FieldName,ItemText,ItemVal) ");
                str.Append(@" values('EMPUSERLOGIN','Taxregime_2627','No',0) ");
                execQuery(str.ToString());
            }
            // Reports 8 of 10 before the field master row is added.
            Functions.SendProgress(userName, GetProgressText(dbVersion, 8, 10), 8, 10);
            if (IsRecordExist(@" select 1 from UA_PageFieldMaster where TabName='EMPUSERLOGIN' and FieldName='Taxregime_2627' "))
            {
            }
            else
            {
                // FieldId and ImportOrder each take one more than the current maximum. ISNULL
                // counts a NULL ImportOrder as 0, so if every existing ImportOrder is NULL the new
                // row gets 1.
                str.Clear();
                str.Append(@" insert into UA_PageFieldMaster (FieldId,FieldName,FieldCaption,FieldTypeId,PageId,TabName,DefaultCaption,IsActive,KeyInfo,ImportOrder,IsUpdate) ");
                str.Append(@" values ((select max(fieldid)+1 from UA_PageFieldMaster),'Taxregime_2627' ,'Is New Tax Regime 26-27',2,30,'EMPUSERLOGIN','Is New Tax Regime 26-27',1,'C',(select max(isnull(ImportOrder,0))+1 from UA_PageFieldMaster),1) ");
                execQuery(str.ToString());
            }
            //Point 3 Ends





            //Point 4 Starts
            if (IsRecordExist(@" SELECT 1 FROM sys.columns WHERE Name = 'RelWithOwner' AND Object_ID = Object_ID('dbo.Expenses')"))
            {
                //already exists and no need to add.
            }
            else
            {
                // Adds the relation column to Expenses only when sys.columns shows it missing.
                str.Clear();
                str.Append(@" ALTER TABLE Expenses ADD RelWithOwner TINYINT; ");
                execQuery(str.ToString());
            }
            str.Clear();
            // Only rows with type 'p', type_of_payment 'R' and no relation yet are set to 10. Ten
            // is the ItemVal that the ConstMast rows below pair with 'No relation'. All other rows
            // stay NULL.
            str.Append(@" UPDATE Expenses SET RelWithOwner = 10 WHERE type = 'p' and type_of_payment = 'R' AND RelWithOwner IS Null ");
            execQuery(str.ToString());
            if (IsRecordExist(" select 1 from UA_PageFieldMaster where TabName='expenses' and FieldName='RelWithOwner' "))
            {
                //Already Exists
            }
            else
            {
                // Adds the field master entry for the new Expenses column only when none exists.
                // FieldId comes from a MAX plus one subquery over ua_pagefieldmaster.
                str.Clear();
                str.Append(" INSERT INTO UA_PageFieldMaster "); 
                str.Append(" (FieldId, FieldName, FieldCaption, IsMendatory, FieldTypeId, ControlName, PageId, TabName, DefaultCaption, IsActive, FieldSize, KeyInfo, RefFieldID, GridDisp, GridOrder, ImportOrder, IsInsert, IsUpdate, VTabName) ");
                str.Append(" VALUES ((select max(FieldId)+1 from ua_pagefieldmaster as FieldId), 'RelWithOwner', 'Relation With Owner', NULL, 2, NULL, 114, 'expenses', 'Relation With Owner', 1, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL); ");
                execQuery(str.ToString());
            }

            // Ten option rows follow for the Expenses relation field, pairing ItemVal 1 through 10
            // with their display labels in that order.
            str.Clear();
            str.Append(@" insert into ConstMast (TabName,FieldName,ItemText,ItemVal)values('EXPENSES','RELWITHOWNER','Father',1) ");
            execQuery(str.ToString());

            str.Clear();
            str.Append(@" insert into ConstMast (TabName,FieldName,ItemText,ItemVal)values('EXPENSES','RELWITHOWNER','Mother',2)  ");
            execQuery(str.ToString());

            str.Clear();
            str.Append(@" insert into ConstMast (TabName,FieldName,ItemText,ItemVal)values('EXPENSES','RELWITHOWNER','Brother',3)  ");
            execQuery(str.ToString());

            str.Clear();
            str.Append(@" insert into ConstMast (TabName,FieldName,ItemText,ItemVal)values('EXPENSES','RELWITHOWNER','Sister',4)  ");
            execQuery(str.ToString());

            str.Clear();
            str.Append(@" insert into ConstMast (TabName,FieldName,ItemText,ItemVal)values('EXPENSES','RELWITHOWNER','Son',5)  ");
            execQuery(str.ToString());

            str.Clear();
            str.Append(@" insert into ConstMast (TabName,FieldName,ItemText,ItemVal)values('EXPENSES','RELWITHOWNER','Daughter',6)  ");
            execQuery(str.ToString());

            str.Clear();
            str.Append(@" insert into ConstMast (TabName,FieldName,ItemText,ItemVal)values('EXPENSES','RELWITHOWNER','Mother-in-law',7)  ");
            execQuery(str.ToString());

            str.Clear();
            str.Append(@" insert into ConstMast (TabName,FieldName,ItemText,ItemVal)values('EXPENSES','RELWITHOWNER','Father-in-law',8)   ");
            execQuery(str.ToString());

            str.Clear();
            str.Append(@" insert into ConstMast (TabName,FieldName,ItemText,ItemVal)values('EXPENSES','RELWITHOWNER','Other',9)  ");
            execQuery(str.ToString());

            str.Clear();
            // ItemVal 10 here is the value the backfill above wrote into matching Expenses rows.
            str.Append(@" insert into ConstMast (TabName,FieldName,ItemText,ItemVal)values('EXPENSES','RELWITHOWNER','No relation',10) ");
            execQuery(str.ToString());
            //Point 4 Ends

            //Upgrade version to 11

            str.Clear();

            // The version string is written into PayNxNo only after every statement above has been
            // sent; it is placed between single quotes inside the SQL text.
            str.Append(" UPDATE user_info SET PayNxNo = '");
            str.Append(dbVersion);
            str.Append("' ");
            execQuery(str.ToString());

            // Final progress at 10 of 10, with a message built from the product name, suffix and
            // UpgradedNo.
            Functions.SendProgress(userName, "Congratulations, " + SpineDBHelper.SpinePayFilters.ProductName + "-" + 
                SpineDBHelper.SpinePayFilters.ProductSuffixName + " upgraded to " + SpineDBHelper.SpinePayFilters.UpgradedNo + " version.", 10, 10);
        }
        //Upgrade to version 11 ended.

        public void TestScripts(string userName)
        {
            StringBuilder str = new StringBuilder();

            // Sends start progress with an empty version string and then goes straight to the
            // finish message; no SQL runs between the two calls.
            Functions.SendProgress(userName, GetProgressText("", 0, 10), 0, 10);



            // Uses the same finish message and 10 of 10 step as the version upgrade.
            Functions.SendProgress(userName, "Congratulations, " + SpineDBHelper.SpinePayFilters.ProductName + "-" +
                SpineDBHelper.SpinePayFilters.ProductSuffixName + " upgraded to " + SpineDBHelper.SpinePayFilters.UpgradedNo + " version.", 10, 10);
        }
    }
}
