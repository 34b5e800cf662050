/*
 * Stores employee investment and expense entries in the expenses table and reads the master tables
 * that give those entries sections, limits and display text: TaxInvestmentMaster,
 * TaxSectionMaster, TaxSlab, empinfo and ConstMast. Every method builds SQL text in the shared
 * StringBuilder and puts that text and positional OleDb parameters into the shared command. It
 * then passes both to the IDatabase object made in the constructor, which runs them as a
 * non-query, a reader or a dataset. Most methods catch exceptions, log them, and return -1, null
 * or false instead. GetExpensesList with its default filter returns rows shaped for Save to
 * insert, and SaveInvestmentEntriesFromPastFY saves such a list one entry at a time. Because the
 * builder, command and reader live in fields, each call overwrites what the previous call left
 * there.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
using System.Data.OleDb;
using System.Configuration;
using SpineDBHelper;
using PelriZa;
using PelriZa.Interface;
using SylaTec;
using SpinePayCommon.BO;
using SpinePayCommon.DAL;
using DraroTro.DAL;
using DraroTro.BO;
using DraroTro.BO.Tax;
using Microsoft.VisualBasic;

namespace DaldeNix.DAL.Tax
{
    /// <summary>
    /// Data access for the expenses table and its lookups (TaxInvestmentMaster, TaxSectionMaster,
    /// TaxSlab). The command, builder, reader and result fields are shared by every method, so one
    /// instance must not run two calls at once.
    /// </summary>
    public class ExpensesDB
    {
        #region Variables

        /// <summary>
        /// Passed to Type.GetType in every catch block below, and the resulting Type goes to
        /// ExceptionHandler.ExceptionLog together with a fixed message and the DataAccessException
        /// category.
        /// </summary>
        private const string MYNAMESPACE = "DraroTro.DAL.Tax.ExpensesDB";
        public object DbCommon { get; private set; }
        /// <summary>
        /// Identity of the calling user, set by both constructors. GetInvestmentReport and
        /// GetVarianceReport pass it to SpinePayFilters.BuildStdCondition. AddLog takes an identity
        /// of its own as a parameter, which hides this field inside that method.
        /// </summary>
        private SpineUserIdentity objSpineUserIdentity = null;

        /// <summary>
        /// Reused SQL buffer. Most methods assign a fresh StringBuilder at the start.
        /// GetExpensesSummaryList and DeleteInvestmentEntries instead call Clear between
        /// statements, so a method must not assume sb is empty on entry.
        /// </summary>
        private StringBuilder sb = null;
        /// <summary>
        /// Made once per instance by SpineDatabaseFactory from the provider text and database type.
        /// All execution goes through it: ExecNonQuery, ExecReader, ExecDataSet and ExecTrans, as
        /// do BeginTrans, CommitTrans and RollbackTrans.
        /// </summary>
        private IDatabase objDB = null;
        /// <summary>
        /// Serves as a holder for CommandText and Parameters. Each method fills it and then hands
        /// those two values to objDB, and nothing in this class executes the command object itself.
        /// DBCommon.GetCommand receives it by ref before a query is built.
        /// </summary>
        private OleDbCommand mCmd1 = null;
        /// <summary>
        /// The single reader field shared by all reader methods. Each such method closes it on the
        /// normal path where it does so, and again in its finally block if it is still open, so an
        /// exception during reading still releases it.
        /// </summary>
        private DbDataReader dr = null;
        /// <summary>
        /// Scratch entity that the reader methods fill. GetItem returns it directly, and the list
        /// readers add one new instance per row to objList.
        /// </summary>
        private Expenses obj = null;
        /// <summary>
        /// List built by both GetList overloads and by GetExpensesList. Each of them sets it to
        /// null first and creates a list only once the reader reports rows, so no match returns
        /// null, not an empty list.
        /// </summary>
        private List<Expenses> objList = null;

        /// <summary>
        /// Key into ConfigurationManager.ConnectionStrings under the first constructor. AddLog also
        /// passes it to UserPageDB and UserLogDB.
        /// </summary>
        string mCompanyCode = "";
        /// <summary>
        /// The connection text handed to the database factory. The first constructor replaces the
        /// raw configured string with its encoded form before the factory sees it.
        /// </summary>
        string mProvider = "";
        /// <summary>
        /// Numeric database type from GlobalFunctions.SetDatabaseType. Only the first constructor
        /// fills it.
        /// </summary>
        int mGDatabaseType = 0;
        #endregion

        #region Constructor

        /// <summary>
        /// Looks up the connection string and provider by company code. The string is encoded
        /// before it goes to the database factory, and the encoded form is kept in mProvider for
        /// GetMaxID in Save.
        /// </summary>
        public ExpensesDB(string mCompanyCode, SpineUserIdentity objSpineUserIdentity)
        {
            // A company code with no connectionStrings entry makes the indexer below return null,
            // and reading ConnectionString from it then throws. Nothing in the constructor catches
            // that, so the exception reaches the caller and no instance is created.
            this.mCompanyCode = mCompanyCode;
            //Mandatory to encode connection string.

            mProvider = ConfigurationManager.ConnectionStrings[mCompanyCode].ConnectionString;
            // The provider name from the same configuration entry is turned into the numeric
            // database type that the factory needs alongside the connection text.
            mGDatabaseType = GlobalFunctions.SetDatabaseType(ConfigurationManager.ConnectionStrings[mCompanyCode].ProviderName);
            // The order matters here. The raw string is read first, the type comes from the raw
            // provider name, and only then is mProvider overwritten with its encoded form, which
            // is what CreateFactory receives on the next line.
            mProvider = GlobalFunctions.EncodeData(mProvider);

            // One database object per ExpensesDB instance. Every later call reuses it, including
            // the transaction that DeleteInvestmentEntries opens and commits.
            objDB = PelriZa.Factory.SpineDatabaseFactory.CreateFactory(mProvider, mGDatabaseType);
            this.objSpineUserIdentity = objSpineUserIdentity;
        }

        /// <summary>
        /// Takes a ready provider string and database type. mCompanyCode stays empty under this
        /// constructor, and AddLog reads it.
        /// </summary>
        public ExpensesDB(string mProvider, SpineUserIdentity objSpineUserIdentity, int dbType)
        {
            // The provider text is stored and passed on as given. There is no encoding step in
            // this constructor.
            this.mProvider = mProvider;
            // dbType goes straight to the factory, so the mGDatabaseType field keeps its initial 0
            // under this constructor.
            objDB = PelriZa.Factory.SpineDatabaseFactory.CreateFactory(mProvider, dbType);
            this.objSpineUserIdentity = objSpineUserIdentity;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Inserts when sr_no is 0 and updates otherwise. Returns the ExecNonQuery result, or -1
        /// after logging an exception. On insert, the new sr_no is written back into the passed
        /// object.
        /// </summary>
        public int Save(Expenses obj)
        {
            // On the insert path, GetMaxID writes the new key into obj before the statement runs.
            // If the insert then throws, obj.sr_no is already non-zero when -1 comes back, so a
            // second Save of the same object takes the update branch.
            try
            {


                // GetCommand prepares the shared command by ref. Its CommandText and Parameters
                // are then replaced below, so nothing from an earlier call is carried into this
                // statement.
                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();

                // sr_no doubles as the new-row marker. A value of 0 means no row exists yet. Any
                // other value, negative ones included, is treated as an existing key and sent as
                // the WHERE value of an UPDATE.
                if (obj.sr_no == 0)
                {
                    #region Insert

                    // IsProjOnly is not among the inserted columns. Save never writes it, so on
                    // new rows its value comes from the database rather than from obj. GetItem,
                    // BuildQuery and the reports then use that value to decide visibility.
                    sb.Append(" Insert into expenses( ");
                    sb.Append(" emp_code, dt, type, type_of_payment");
                    sb.Append(", nar, amt, decamt, stayingin");
                    sb.Append(", cost_of_fur, rent_per_a, rent_value, Vehiexpby");
                    sb.Append(", providedfor, driver, hp, VehicleValue");
                    sb.Append(", NRITaxFlag, UploadId, Inv_id, WebDecAmt");
                    sb.Append(", WebFlag, IsHouseLetOut, DocName, SubmitFlag");
                    sb.Append(", HOwnerName, HOwnerAdd1, HOwnerAdd2, HOwnerAdd3");
                    sb.Append(", HOwnerAdd4, LenderType, ApproverRemark, HOwnerPan");
                    sb.Append(", PerkValue, RecrAmtFromEmp, AddHsgExempt, WebMadeAmt");
                    sb.Append(", AccomodationAdjustment, RefSr_no,LeasedByEmployer,LeaseRentAmt ");
                    sb.Append(", rent_of_fur, rent_of_fur_RecrEmp, Remark,RelWithOwner,sr_no) ");
                    sb.Append(" values ( ");
                    // Forty-five placeholders, one per column above, in the same order. OleDb
                    // binds by position, not by name.
                    sb.Append(" ? , ? , ? , ? ");
                    sb.Append(", ? , ? , ? , ? ");
                    sb.Append(", ? , ? , ? , ? ");
                    sb.Append(", ? , ? , ? , ? ");
                    sb.Append(", ? , ? , ? , ? ");
                    sb.Append(", ? , ? , ? , ? ");
                    sb.Append(", ? , ? , ? , ? ");
                    sb.Append(", ? , ? , ? , ? ");
                    sb.Append(", ? , ? , ? , ? ");
                    sb.Append(", ? , ? , ? , ? ");
                    sb.Append(", ? , ? , ? , ? , ? ) ");
                    // The id is taken as the current maximum plus the next value before the
                    // parameters are built, so the final @sr_no parameter carries the new key. Two
                    // inserts that run at the same moment can read the same maximum.
                    obj.sr_no = DBCommon.GetMaxID("expenses", "sr_no", mProvider);
                    #endregion
                }
                else
                {
                    #region Edit

                    // The SET list holds 44 columns in exactly the order of the insert list
                    // without sr_no. That is what lets one parameter block, ending in @sr_no,
                    // serve both statements.
                    sb.Append(" Update expenses Set  ");
                    sb.Append(" emp_code = ?, dt = ?, type = ?, type_of_payment = ?");
                    sb.Append(", nar = ?, amt = ?, decamt = ?, stayingin = ?");
                    sb.Append(", cost_of_fur = ?, rent_per_a = ?, rent_value = ?, Vehiexpby = ?");
                    sb.Append(", providedfor = ?, driver = ?, hp = ?, VehicleValue = ?");
                    sb.Append(", NRITaxFlag = ?, UploadId = ?, Inv_id = ?, WebDecAmt = ?");
                    sb.Append(", WebFlag = ?, IsHouseLetOut = ?, DocName = ?, SubmitFlag = ?");
                    sb.Append(", HOwnerName = ?, HOwnerAdd1 = ?, HOwnerAdd2 = ?, HOwnerAdd3 = ?");
                    sb.Append(", HOwnerAdd4 = ?, LenderType = ?, ApproverRemark = ?, HOwnerPan = ?");
                    sb.Append(", PerkValue = ?, RecrAmtFromEmp = ?, AddHsgExempt = ?, WebMadeAmt = ?");
                    sb.Append(", AccomodationAdjustment = ?, RefSr_no = ?, LeasedByEmployer = ?, LeaseRentAmt = ? ");
                    sb.Append(", rent_of_fur = ?, rent_of_fur_RecrEmp = ?, Remark = ? , RelWithOwner = ?  ");
                    // sr_no is last in both statements: it is the last inserted column and the
                    // WHERE key. That is why the shared parameter list below can serve both.
                    sb.Append(" Where sr_no = ?  ");

                    #endregion
                }

                mCmd1.CommandText = sb.ToString();
                // Parameters are added in exactly the column order of the SQL above. Moving,
                // adding or removing one shifts every later value into the wrong column.
                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@emp_code", OleDbType.Integer).Value = obj.emp_code;
                mCmd1.Parameters.Add("@dt", OleDbType.Date).Value = obj.dt;
                mCmd1.Parameters.Add("@type", OleDbType.VarChar).Value = obj.type;
                mCmd1.Parameters.Add("@type_of_payment", OleDbType.VarChar).Value = obj.type_of_payment;
                // Text columns follow one pattern. The parameter is added untyped by value, marked
                // nullable, then given either DBNull or the original string. Only the blank test
                // trims. A non-blank value is stored with its spaces, so " A " is stored as " A ",
                // not "A".
                mCmd1.Parameters.Add("@nar", OleDbType.VarChar);
                mCmd1.Parameters["@nar"].IsNullable = true;
                // Blank or whitespace-only text is stored as NULL rather than as an empty string.
                // GetItem reads NULL back as "", so a saved blank reads back as blank.
                if ((obj.nar ?? "").Trim() == string.Empty)
                {
                    mCmd1.Parameters["@nar"].Value = DBNull.Value;
                }
                else
                {
                    mCmd1.Parameters["@nar"].Value = obj.nar;
                }
                // Amounts are bound straight from obj. A 0 amount is stored as 0, not NULL, unlike
                // the id columns UploadId, Inv_id and RefSr_no below.
                mCmd1.Parameters.Add("@amt", OleDbType.Double).Value = obj.amt;
                mCmd1.Parameters.Add("@decamt", OleDbType.Double).Value = obj.decamt;
                mCmd1.Parameters.Add("@stayingin", OleDbType.VarChar);
                mCmd1.Parameters["@stayingin"].IsNullable = true;
                if ((obj.stayingin ?? "").Trim() == string.Empty)
                {
                    mCmd1.Parameters["@stayingin"].Value = DBNull.Value;
                }
                else
                {
                    mCmd1.Parameters["@stayingin"].Value = obj.stayingin;
                }
                mCmd1.Parameters.Add("@cost_of_fur", OleDbType.Double).Value = obj.cost_of_fur;
                mCmd1.Parameters.Add("@rent_per_a", OleDbType.Double).Value = obj.rent_per_a;
                mCmd1.Parameters.Add("@rent_value", OleDbType.Double).Value = obj.rent_value;
                // Vehiexpby, providedfor, driver and hp follow the same blank-to-NULL rule as nar,
                // each through its own nullable parameter in column order.
                mCmd1.Parameters.Add("@Vehiexpby", OleDbType.VarChar);
                mCmd1.Parameters["@Vehiexpby"].IsNullable = true;
                if ((obj.Vehiexpby ?? "").Trim() == string.Empty)
                {
                    mCmd1.Parameters["@Vehiexpby"].Value = DBNull.Value;
                }
                else
                {
                    mCmd1.Parameters["@Vehiexpby"].Value = obj.Vehiexpby;
                }
                mCmd1.Parameters.Add("@providedfor", OleDbType.VarChar);
                mCmd1.Parameters["@providedfor"].IsNullable = true;
                if ((obj.providedfor ?? "").Trim() == string.Empty)
                {
                    mCmd1.Parameters["@providedfor"].Value = DBNull.Value;
                }
                else
                {
                    mCmd1.Parameters["@providedfor"].Value = obj.providedfor;
                }
                mCmd1.Parameters.Add("@driver", OleDbType.VarChar);
                mCmd1.Parameters["@driver"].IsNullable = true;
                if ((obj.driver ?? "").Trim() == string.Empty)
                {
                    mCmd1.Parameters["@driver"].Value = DBNull.Value;
                }
                else
                {
                    mCmd1.Parameters["@driver"].Value = obj.driver;
                }
                mCmd1.Parameters.Add("@hp", OleDbType.VarChar);
                mCmd1.Parameters["@hp"].IsNullable = true;
                if ((obj.hp ?? "").Trim() == string.Empty)
                {
                    mCmd1.Parameters["@hp"].Value = DBNull.Value;
                }
                else
                {
                    mCmd1.Parameters["@hp"].Value = obj.hp;
                }
                mCmd1.Parameters.Add("@VehicleValue", OleDbType.Double).Value = obj.VehicleValue;
                // NRITaxFlag here, and WebFlag and LeasedByEmployer further down, are bound as
                // TinyInt straight from obj, so 0 is stored as 0 and never NULL.
                mCmd1.Parameters.Add("@NRITaxFlag", OleDbType.TinyInt).Value = obj.NRITaxFlag;
                mCmd1.Parameters.Add("@UploadId", OleDbType.VarChar);
                mCmd1.Parameters["@UploadId"].IsNullable = true;
                // A zero id means "none" and is stored as NULL. The reader turns NULL back into 0.
                if (obj.UploadId == 0)
                {
                    mCmd1.Parameters["@UploadId"].Value = DBNull.Value;
                }
                else
                {
                    mCmd1.Parameters["@UploadId"].Value = obj.UploadId;
                }
                mCmd1.Parameters.Add("@Inv_id", OleDbType.VarChar);
                mCmd1.Parameters["@Inv_id"].IsNullable = true;
                if (obj.Inv_id == 0)
                {
                    mCmd1.Parameters["@Inv_id"].Value = DBNull.Value;
                }
                else
                {
                    mCmd1.Parameters["@Inv_id"].Value = obj.Inv_id;
                }
                mCmd1.Parameters.Add("@WebDecAmt", OleDbType.Double).Value = obj.WebDecAmt;
                mCmd1.Parameters.Add("@WebFlag", OleDbType.TinyInt).Value = obj.WebFlag;
                // A blank flag is stored as "N", so this column never gets NULL from here.
                if ((obj.IsHouseLetOut ?? "").Trim() == string.Empty)
                {
                    // Unlike nar, this parameter is created inside each branch rather than before
                    // the if. Either branch adds it at this same position in the list, so
                    // positional binding still lines up. Because a blank becomes "N",
                    // GetInvestmentReport's three Yes/No columns read 'No' for such rows.
                    mCmd1.Parameters.Add("@IsHouseLetOut", OleDbType.VarChar).Value = "N";
                }
                else
                {
                    mCmd1.Parameters.Add("@IsHouseLetOut", OleDbType.VarChar).Value = obj.IsHouseLetOut;
                }
                mCmd1.Parameters.Add("@DocName", OleDbType.VarChar);
                mCmd1.Parameters["@DocName"].IsNullable = true;
                if ((obj.DocName ?? "").Trim() == string.Empty)
                {
                    mCmd1.Parameters["@DocName"].Value = DBNull.Value;
                }
                else
                {
                    mCmd1.Parameters["@DocName"].Value = obj.DocName;
                }
                // Blank SubmitFlag defaults to "N". UpdateExpenseEntries later sets it to 'Y'.
                if ((obj.SubmitFlag ?? "").Trim() == string.Empty)
                {
                    mCmd1.Parameters.Add("@SubmitFlag", OleDbType.VarChar).Value = "N";
                }
                else
                {
                    mCmd1.Parameters.Add("@SubmitFlag", OleDbType.VarChar).Value = obj.SubmitFlag;
                }
                // HOwnerName and the four owner address lines below all use the blank-to-NULL
                // rule, one nullable VarChar parameter each, in the same order as the columns.
                mCmd1.Parameters.Add("@HOwnerName", OleDbType.VarChar);
                mCmd1.Parameters["@HOwnerName"].IsNullable = true;
                if ((obj.HOwnerName ?? "").Trim() == string.Empty)
                {
                    mCmd1.Parameters["@HOwnerName"].Value = DBNull.Value;
                }
                else
                {
                    mCmd1.Parameters["@HOwnerName"].Value = obj.HOwnerName;
                }
                mCmd1.Parameters.Add("@HOwnerAdd1", OleDbType.VarChar);
                mCmd1.Parameters["@HOwnerAdd1"].IsNullable = true;
                if ((obj.HOwnerAdd1 ?? "").Trim() == string.Empty)
                {
                    mCmd1.Parameters["@HOwnerAdd1"].Value = DBNull.Value;
                }
                else
                {
                    mCmd1.Parameters["@HOwnerAdd1"].Value = obj.HOwnerAdd1;
                }
                mCmd1.Parameters.Add("@HOwnerAdd2", OleDbType.VarChar);
                mCmd1.Parameters["@HOwnerAdd2"].IsNullable = true;
                if ((obj.HOwnerAdd2 ?? "").Trim() == string.Empty)
                {
                    mCmd1.Parameters["@HOwnerAdd2"].Value = DBNull.Value;
                }
                else
                {
                    mCmd1.Parameters["@HOwnerAdd2"].Value = obj.HOwnerAdd2;
                }
                mCmd1.Parameters.Add("@HOwnerAdd3", OleDbType.VarChar);
                mCmd1.Parameters["@HOwnerAdd3"].IsNullable = true;
                if ((obj.HOwnerAdd3 ?? "").Trim() == string.Empty)
                {
                    mCmd1.Parameters["@HOwnerAdd3"].Value = DBNull.Value;
                }
                else
                {
                    mCmd1.Parameters["@HOwnerAdd3"].Value = obj.HOwnerAdd3;
                }
                mCmd1.Parameters.Add("@HOwnerAdd4", OleDbType.VarChar);
                mCmd1.Parameters["@HOwnerAdd4"].IsNullable = true;
                if ((obj.HOwnerAdd4 ?? "").Trim() == string.Empty)
                {
                    mCmd1.Parameters["@HOwnerAdd4"].Value = DBNull.Value;
                }
                else
                {
                    mCmd1.Parameters["@HOwnerAdd4"].Value = obj.HOwnerAdd4;
                }
                mCmd1.Parameters.Add("@LenderType", OleDbType.VarChar);
                mCmd1.Parameters["@LenderType"].IsNullable = true;
                // Blank LenderType defaults to "F" instead of NULL, unlike the other text columns.
                if ((obj.LenderType ?? "").Trim() == string.Empty)
                {
                    mCmd1.Parameters["@LenderType"].Value = "F";
                }
                else
                {
                    mCmd1.Parameters["@LenderType"].Value = obj.LenderType;
                }
                mCmd1.Parameters.Add("@ApproverRemark", OleDbType.VarChar);
                mCmd1.Parameters["@ApproverRemark"].IsNullable = true;
                if ((obj.ApproverRemark ?? "").Trim() == string.Empty)
                {
                    mCmd1.Parameters["@ApproverRemark"].Value = DBNull.Value;
                }
                else
                {
                    mCmd1.Parameters["@ApproverRemark"].Value = obj.ApproverRemark;
                }
                // A blank or whitespace-only PAN is stored as NULL. That is the state the
                // RentPaidByEmployees filter in GetInvestmentReport looks for with "HOwnerPan is
                // null".
                mCmd1.Parameters.Add("@HOwnerPan", OleDbType.VarChar);
                mCmd1.Parameters["@HOwnerPan"].IsNullable = true;
                if ((obj.HOwnerPan ?? "").Trim() == string.Empty)
                {
                    mCmd1.Parameters["@HOwnerPan"].Value = DBNull.Value;
                }
                else
                {
                    mCmd1.Parameters["@HOwnerPan"].Value = obj.HOwnerPan;
                }
                mCmd1.Parameters.Add("@PerkValue", OleDbType.Double).Value = obj.PerkValue;
                mCmd1.Parameters.Add("@RecrAmtFromEmp", OleDbType.Double).Value = obj.RecrAmtFromEmp;
                // Blank defaults to "N", as with IsHouseLetOut and SubmitFlag.
                if ((obj.AddHsgExempt ?? "").Trim() == string.Empty)
                {
                    mCmd1.Parameters.Add("@AddHsgExempt", OleDbType.VarChar).Value = "N";
                }
                else
                {
                    mCmd1.Parameters.Add("@AddHsgExempt", OleDbType.VarChar).Value = obj.AddHsgExempt;
                }
                mCmd1.Parameters.Add("@WebMadeAmt", OleDbType.Double).Value = obj.WebMadeAmt;
                mCmd1.Parameters.Add("@AccomodationAdjustment", OleDbType.Double).Value = obj.AccomodationAdjustment;
                // RefSr_no is bound as Integer, while UploadId and Inv_id above are bound as
                // VarChar. The test is against 0 only, so a negative reference is stored as it is.
                mCmd1.Parameters.Add("@RefSr_no", OleDbType.Integer);
                mCmd1.Parameters["@RefSr_no"].IsNullable = true;
                // Zero means no referenced entry and is stored as NULL.
                if (obj.RefSr_no == 0)
                {
                    mCmd1.Parameters["@RefSr_no"].Value = DBNull.Value;
                }
                else
                {
                    mCmd1.Parameters["@RefSr_no"].Value = obj.RefSr_no;
                }

                // GetInvestmentReport shows LeasedByEmployer 1 as 'Yes' and every other stored
                // value, 0 included, as 'No'.
                mCmd1.Parameters.Add("@LeasedByEmployer", OleDbType.TinyInt).Value = obj.LeasedByEmployer;
                // Save always writes a number to LeaseRentAmt, rent_of_fur and
                // rent_of_fur_RecrEmp, never DBNull. The IS NULL cases in GetInvestmentReport
                // therefore only change rows where those columns are already NULL.
                mCmd1.Parameters.Add("@LeaseRentAmt", OleDbType.Double).Value = obj.LeaseRentAmt;

                mCmd1.Parameters.Add("@rent_of_fur", OleDbType.Double).Value = obj.rent_of_fur;
                mCmd1.Parameters.Add("@rent_of_fur_RecrEmp", OleDbType.Double).Value = obj.rent_of_fur_RecrEmp;
                mCmd1.Parameters.Add("@Remark", OleDbType.VarChar);
                mCmd1.Parameters["@Remark"].IsNullable = true;
                if ((obj.Remark ?? "").Trim() == string.Empty)
                {
                    mCmd1.Parameters["@Remark"].Value = DBNull.Value;
                }
                else
                {
                    mCmd1.Parameters["@Remark"].Value = obj.Remark;
                }
                // RelWithOwner is nullable. No value becomes NULL, while 0 is stored as 0.
                if (obj.RelWithOwner.HasValue)
                {
                    mCmd1.Parameters.Add("@RelWithOwner", OleDbType.TinyInt).Value = obj.RelWithOwner.Value;
                }
                else
                {
                    mCmd1.Parameters.Add("@RelWithOwner", OleDbType.TinyInt).Value = DBNull.Value;
                }
                // Added last so it fills both the final insert placeholder and the WHERE
                // placeholder of the update. On insert it carries the key GetMaxID just produced,
                // and on update it carries the caller's key.
                mCmd1.Parameters.Add("@sr_no", OleDbType.Integer).Value = obj.sr_no;
                // Returns the count objDB reports, unchanged. SaveInvestmentEntriesFromPastFY adds
                // these results up and expects one per entry, so a statement that touches no row
                // lowers that total.
                return objDB.ExecNonQuery(mCmd1.CommandText, mCmd1.Parameters);

            }

            catch (Exception ex)
            {
                // Callers only see -1. The exception text goes to the log under the fixed "Cannot
                // save Expenses." message.
                Type rfType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot save Expenses.", ex, rfType, ExceptionHandler.ExceptionType.DataAccessException);
                return -1;
            }
        }

        /// <summary>
        /// Deletes a single row by sr_no only. Returns rows affected, which is 0 when none matched,
        /// or -1 on exception.
        /// </summary>
        public int Delete(Expenses obj)
        {
            // Only obj.sr_no is read. emp_code and every other field of obj play no part in
            // choosing the row to delete.
            try
            {
                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();
                sb.Append(" Delete from  expenses Where sr_no = ?  ");
                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@sr_no", OleDbType.Integer).Value = obj.sr_no;
                return objDB.ExecNonQuery(mCmd1.CommandText, mCmd1.Parameters);
            }
            catch (Exception ex)
            {
                Type rfType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot delete Expense Entries.", ex, rfType, ExceptionHandler.ExceptionType.DataAccessException);
                return -1;
            }
        }

        /// <summary>
        /// Returns null when the row is missing, belongs to another employee, or is IsProjOnly. It
        /// also returns null when its type/type_of_payment pair has no match in
        /// TaxInvestmentMaster, because of the inner join.
        /// </summary>
        public Expenses GetItem(int sr_no, int emp_code)
        {
            try
            {
                // Reset here, so a null reader, an empty result or an exception returns null
                // instead of the object from the previous call on this instance.
                obj = null;
                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();
                sb.Append(" SELECT ");
                // type and type_of_payment exist in both joined tables and are qualified as
                // expenses columns, and SectionId is taken from TaxInvestmentMaster. Every other
                // column is unqualified, so it must exist in only one of the two tables or the
                // query becomes ambiguous.
                sb.Append(" sr_no, emp_code, dt,expenses.type, ");
                sb.Append(" expenses.type_of_payment,nar,amt,decamt, ");
                sb.Append(" stayingin,cost_of_fur,rent_per_a,rent_value, ");
                sb.Append(" Vehiexpby,providedfor,driver,hp, ");
                sb.Append(" VehicleValue,NRITaxFlag,UploadId,Inv_id, ");
                sb.Append(" WebDecAmt,WebFlag,IsHouseLetOut,DocName, ");
                sb.Append(" SubmitFlag,HOwnerName,HOwnerAdd1,HOwnerAdd2, ");
                sb.Append(" HOwnerAdd3,HOwnerAdd4,LenderType,ApproverRemark,");
                sb.Append(" HOwnerPan,PerkValue,RecrAmtFromEmp,AddHsgExempt, ");
                sb.Append(" WebMadeAmt,AccomodationAdjustment,RefSr_no, TaxInvestmentMaster.SectionId, ");
                sb.Append(" LeasedByEmployer,LeaseRentAmt,rent_of_fur,rent_of_fur_RecrEmp, Remark , RelWithOwner ");
                // The join is what supplies SectionId. Both type and type_of_payment must match.
                sb.Append(" FROM expenses INNER JOIN TaxInvestmentMaster ");
                sb.Append(" ON expenses.type_of_payment = TaxInvestmentMaster.Type_Of_Payment ");
                sb.Append(" AND expenses.type = TaxInvestmentMaster.Type ");
                sb.Append(" WHERE sr_no = ? AND emp_code = ? ");
                sb.Append(" AND (IsProjOnly = 0 OR IsProjOnly IS NULL) ");
                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@sr_no", OleDbType.Integer).Value = sr_no;
                mCmd1.Parameters.Add("@emp_code", OleDbType.Integer).Value = emp_code;
                // ExecReader's result is checked for null. In that case reading is skipped and
                // obj, still null from the reset above, is returned.
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    // Only the first row is read. If the type pair were to match more than one
                    // TaxInvestmentMaster row, the extra joined rows are dropped when the reader
                    // closes.
                    if (dr.HasRows)
                    {
                        dr.Read();
                        obj = new Expenses();
                        // Each value is appended to "" and passed through Conversion.Val, so NULL
                        // or non-numeric content becomes 0 instead of throwing.
                        obj.sr_no = Convert.ToInt32(Conversion.Val(dr["sr_no"] + string.Empty));
                        obj.emp_code = Convert.ToInt32(Conversion.Val(dr["emp_code"] + string.Empty));
                        // A NULL date becomes DateTime.MinValue, because Convert.ToDateTime(null)
                        // returns it.
                        obj.dt = Convert.ToDateTime(dr["dt"] == DBNull.Value ? null : dr["dt"]);
                        // Text columns go through the same "+ string.Empty" step, so NULL reads
                        // back as "" and never as null. This matches Save, which turns "" back
                        // into NULL.
                        obj.type = Convert.ToString(dr["type"] + string.Empty);
                        obj.type_of_payment = Convert.ToString(dr["type_of_payment"] + string.Empty);
                        obj.nar = Convert.ToString(dr["nar"] + string.Empty);
                        // Amounts come back as double from Conversion.Val applied to the value's
                        // text. For example, a value whose text is "1500.5" gives 1500.5, and
                        // NULL, whose text is "", gives 0.
                        obj.amt = Conversion.Val(dr["amt"] + string.Empty);
                        obj.decamt = Conversion.Val(dr["decamt"] + string.Empty);
                        obj.stayingin = Convert.ToString(dr["stayingin"] + string.Empty);
                        obj.cost_of_fur = Conversion.Val(dr["cost_of_fur"] + string.Empty);
                        obj.rent_per_a = Conversion.Val(dr["rent_per_a"] + string.Empty);
                        obj.rent_value = Conversion.Val(dr["rent_value"] + string.Empty);
                        obj.Vehiexpby = Convert.ToString(dr["Vehiexpby"] + string.Empty);
                        obj.providedfor = Convert.ToString(dr["providedfor"] + string.Empty);
                        obj.driver = Convert.ToString(dr["driver"] + string.Empty);
                        obj.hp = Convert.ToString(dr["hp"] + string.Empty);
                        obj.VehicleValue = Conversion.Val(dr["VehicleValue"] + string.Empty);
                        // Byte fields pass through Val and then Convert.ToByte. That call rounds a
                        // fraction and throws for anything outside 0 to 255. Such a throw lands in
                        // the catch, and the method returns null for the whole row.
                        obj.NRITaxFlag = Convert.ToByte(Conversion.Val(dr["NRITaxFlag"] + string.Empty));
                        // Convert.ToInt32 of the double from Val rounds halves to even, so 2.5
                        // gives 2 and 3.5 gives 4. Whole stored ids are unaffected, and a NULL id
                        // gives 0.
                        obj.UploadId = Convert.ToInt32(Conversion.Val(dr["UploadId"] + string.Empty));
                        obj.Inv_id = Convert.ToInt32(Conversion.Val(dr["Inv_id"] + string.Empty));
                        obj.WebDecAmt = Conversion.Val(dr["WebDecAmt"] + string.Empty);
                        obj.WebFlag = Convert.ToByte(Conversion.Val(dr["WebFlag"] + string.Empty));
                        obj.IsHouseLetOut = Convert.ToString(dr["IsHouseLetOut"] + string.Empty);
                        obj.DocName = Convert.ToString(dr["DocName"] + string.Empty);
                        obj.SubmitFlag = Convert.ToString(dr["SubmitFlag"] + string.Empty);
                        obj.HOwnerName = Convert.ToString(dr["HOwnerName"] + string.Empty);
                        obj.HOwnerAdd1 = Convert.ToString(dr["HOwnerAdd1"] + string.Empty);
                        obj.HOwnerAdd2 = Convert.ToString(dr["HOwnerAdd2"] + string.Empty);
                        obj.HOwnerAdd3 = Convert.ToString(dr["HOwnerAdd3"] + string.Empty);
                        obj.HOwnerAdd4 = Convert.ToString(dr["HOwnerAdd4"] + string.Empty);
                        obj.LenderType = Convert.ToString(dr["LenderType"] + string.Empty);
                        obj.ApproverRemark = Convert.ToString(dr["ApproverRemark"] + string.Empty);
                        obj.HOwnerPan = Convert.ToString(dr["HOwnerPan"] + string.Empty);
                        obj.PerkValue = Conversion.Val(dr["PerkValue"] + string.Empty);
                        obj.RecrAmtFromEmp = Conversion.Val(dr["RecrAmtFromEmp"] + string.Empty);
                        obj.AddHsgExempt = Convert.ToString(dr["AddHsgExempt"] + string.Empty);
                        obj.WebMadeAmt = Conversion.Val(dr["WebMadeAmt"] + string.Empty);
                        obj.AccomodationAdjustment = Conversion.Val(dr["AccomodationAdjustment"] + string.Empty);
                        // A NULL RefSr_no reads back as 0, the value Save turns back into NULL. A
                        // load followed by a save therefore keeps it NULL.
                        obj.RefSr_no = Convert.ToInt32(Conversion.Val(dr["RefSr_no"] + string.Empty));

                        obj.LeasedByEmployer = Convert.ToByte(Conversion.Val(dr["LeasedByEmployer"] + string.Empty));
                        obj.LeaseRentAmt = Conversion.Val(dr["LeaseRentAmt"] + string.Empty);
                        obj.rent_of_fur = Conversion.Val(dr["rent_of_fur"] + string.Empty);
                        obj.rent_of_fur_RecrEmp = Conversion.Val(dr["rent_of_fur_RecrEmp"] + string.Empty);
                        // SectionId comes from the joined TaxInvestmentMaster row. An investment
                        // with no section has NULL there and reads as 0 here.
                        obj.SectionId = Convert.ToInt32(Conversion.Val(dr["SectionId"] + string.Empty));
                        obj.Remark = Convert.ToString(dr["Remark"] + string.Empty);
                        // A NULL column reads back as 0 here, so the "no value" state written by
                        // Save is lost on reload.
                        obj.RelWithOwner = Convert.ToByte(Conversion.Val(dr["RelWithOwner"] + string.Empty));

                    }
                    // Closed here on the normal path. The finally block only has work to do when
                    // an exception skipped this line.
                    dr.Close();
                }
                return obj;
            }
            catch (Exception ex)
            {
                Type rfType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch expenses.", ex, rfType, ExceptionHandler.ExceptionType.DataAccessException);
                return null;
            }
            finally
            {
                if (dr != null)
                {
                    if (!dr.IsClosed) dr.Close();
                }
            }
        }

        /// <summary>
        /// Returns null, not an empty list, when nothing matches or on error. IntMadeOrDec chooses
        /// which amount goes into InvAmt.
        /// </summary>
        public List<Expenses> GetList(int emp_code, DateTime FromDate, DateTime ToDate, string IntMadeOrDec)
        {
            try
            {
                objList = null;
                DBCommon.GetCommand(ref mCmd1);
                // BuildQuery fills mCmd1 in place and also returns it. The assignment puts that
                // same command object back into the field.
                mCmd1 = BuildQuery(emp_code, FromDate, ToDate, IntMadeOrDec, ref mCmd1);
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        objList = new List<Expenses>();
                        // One new Expenses per row, in whatever order the database returns them,
                        // because BuildQuery adds no ORDER BY.
                        while (dr.Read())
                        {
                            obj = new Expenses();
                            // The field mapping repeats GetItem's with two differences. SectionId
                            // is not read, since this query has no join to TaxInvestmentMaster,
                            // and InvAmt is set from IntMadeOrDec further down.
                            obj.sr_no = Convert.ToInt32(Conversion.Val(dr["sr_no"] + string.Empty));
                            obj.emp_code = Convert.ToInt32(Conversion.Val(dr["emp_code"] + string.Empty));
                            obj.dt = Convert.ToDateTime(dr["dt"] == DBNull.Value ? null : dr["dt"]);
                            obj.type = Convert.ToString(dr["type"] + string.Empty);
                            obj.type_of_payment = Convert.ToString(dr["type_of_payment"] + string.Empty);
                            obj.nar = Convert.ToString(dr["nar"] + string.Empty);
                            obj.amt = Conversion.Val(dr["amt"] + string.Empty);
                            obj.decamt = Conversion.Val(dr["decamt"] + string.Empty);
                            obj.stayingin = Convert.ToString(dr["stayingin"] + string.Empty);
                            obj.cost_of_fur = Conversion.Val(dr["cost_of_fur"] + string.Empty);
                            obj.rent_per_a = Conversion.Val(dr["rent_per_a"] + string.Empty);
                            obj.rent_value = Conversion.Val(dr["rent_value"] + string.Empty);
                            obj.Vehiexpby = Convert.ToString(dr["Vehiexpby"] + string.Empty);
                            obj.providedfor = Convert.ToString(dr["providedfor"] + string.Empty);
                            obj.driver = Convert.ToString(dr["driver"] + string.Empty);
                            obj.hp = Convert.ToString(dr["hp"] + string.Empty);
                            obj.VehicleValue = Conversion.Val(dr["VehicleValue"] + string.Empty);
                            obj.NRITaxFlag = Convert.ToByte(Conversion.Val(dr["NRITaxFlag"] + string.Empty));
                            obj.UploadId = Convert.ToInt32(Conversion.Val(dr["UploadId"] + string.Empty));
                            obj.Inv_id = Convert.ToInt32(Conversion.Val(dr["Inv_id"] + string.Empty));
                            obj.WebDecAmt = Conversion.Val(dr["WebDecAmt"] + string.Empty);
                            obj.WebFlag = Convert.ToByte(Conversion.Val(dr["WebFlag"] + string.Empty));
                            obj.IsHouseLetOut = Convert.ToString(dr["IsHouseLetOut"] + string.Empty);
                            obj.DocName = Convert.ToString(dr["DocName"] + string.Empty);
                            obj.SubmitFlag = Convert.ToString(dr["SubmitFlag"] + string.Empty);
                            obj.HOwnerName = Convert.ToString(dr["HOwnerName"] + string.Empty);
                            obj.HOwnerAdd1 = Convert.ToString(dr["HOwnerAdd1"] + string.Empty);
                            obj.HOwnerAdd2 = Convert.ToString(dr["HOwnerAdd2"] + string.Empty);
                            obj.HOwnerAdd3 = Convert.ToString(dr["HOwnerAdd3"] + string.Empty);
                            obj.HOwnerAdd4 = Convert.ToString(dr["HOwnerAdd4"] + string.Empty);
                            obj.LenderType = Convert.ToString(dr["LenderType"] + string.Empty);
                            obj.ApproverRemark = Convert.ToString(dr["ApproverRemark"] + string.Empty);
                            obj.HOwnerPan = Convert.ToString(dr["HOwnerPan"] + string.Empty);
                            obj.PerkValue = Conversion.Val(dr["PerkValue"] + string.Empty);
                            obj.RecrAmtFromEmp = Conversion.Val(dr["RecrAmtFromEmp"] + string.Empty);
                            obj.AddHsgExempt = Convert.ToString(dr["AddHsgExempt"] + string.Empty);
                            obj.WebMadeAmt = Conversion.Val(dr["WebMadeAmt"] + string.Empty);
                            obj.AccomodationAdjustment = Conversion.Val(dr["AccomodationAdjustment"] + string.Empty);
                            obj.RefSr_no = Convert.ToInt32(Conversion.Val(dr["RefSr_no"] + string.Empty));

                            obj.LeasedByEmployer = Convert.ToByte(Conversion.Val(dr["LeasedByEmployer"] + string.Empty));
                            obj.LeaseRentAmt = Conversion.Val(dr["LeaseRentAmt"] + string.Empty);
                            obj.rent_of_fur = Conversion.Val(dr["rent_of_fur"] + string.Empty);
                            obj.rent_of_fur_RecrEmp = Conversion.Val(dr["rent_of_fur_RecrEmp"] + string.Empty);
                            // "d" selects declared, "m" selects made and "w" selects web-declared,
                            // case-insensitive. Any other value leaves InvAmt at its default.
                            if (IntMadeOrDec.ToLower() == "d")
                            {
                                obj.InvAmt = obj.decamt;
                            }
                            else if (IntMadeOrDec.ToLower() == "m")
                            {
                                obj.InvAmt = obj.amt;
                            }
                            else if (IntMadeOrDec.ToLower() == "w")
                            {
                                obj.InvAmt = obj.WebDecAmt;
                            }

                            obj.Remark = Convert.ToString(dr["Remark"] + string.Empty);

                            obj.RelWithOwner = Convert.ToByte(Conversion.Val(dr["RelWithOwner"] + string.Empty));
                            objList.Add(obj);
                        }
                    }
                    dr.Close();
                }
                return objList;
            }
            catch (Exception ex)
            {
                Type rfType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch expenses list.", ex, rfType, ExceptionHandler.ExceptionType.DataAccessException);
                return null;
            }
            finally
            {
                if (dr != null)
                {
                    if (!dr.IsClosed) dr.Close();
                }
            }
        }

        /// <summary>
        /// Shared by GetList and GetDataTable. Both date bounds are inclusive.
        /// </summary>
        private OleDbCommand BuildQuery(int emp_code, DateTime FromDate, DateTime ToDate, string IntMadeOrDec, ref OleDbCommand mCmd1)
        {
            // Writes to the shared sb and to the command passed by ref. The caller must have run
            // GetCommand on that command first, and sb's earlier content is discarded.
            sb = new StringBuilder();
            sb.Append(" SELECT  ");
            sb.Append(" sr_no,emp_code,dt,type, ");
            sb.Append(" type_of_payment,nar,amt,decamt, ");
            sb.Append(" stayingin,cost_of_fur,rent_per_a,rent_value, ");
            sb.Append(" Vehiexpby,providedfor,driver,hp, ");
            sb.Append(" VehicleValue,NRITaxFlag,UploadId,Inv_id, ");
            sb.Append(" WebDecAmt,WebFlag,IsHouseLetOut,DocName, ");
            sb.Append(" SubmitFlag,HOwnerName,HOwnerAdd1,HOwnerAdd2, ");
            sb.Append(" HOwnerAdd3,HOwnerAdd4,LenderType,ApproverRemark, ");
            sb.Append(" HOwnerPan,PerkValue,RecrAmtFromEmp,AddHsgExempt, ");
            sb.Append(" WebMadeAmt,AccomodationAdjustment,RefSr_no, ");
            sb.Append(" LeasedByEmployer,LeaseRentAmt,rent_of_fur,rent_of_fur_RecrEmp, Remark , RelWithOwner ");
            // Unlike GetItem, there is no join to TaxInvestmentMaster. Entries whose type pair has
            // no master row are still returned here.
            sb.Append(" FROM expenses ");
            sb.Append(" WHERE emp_code = ? ");
            sb.Append(" AND dt >= ? AND dt <= ?");
            // The comparison is case-sensitive: only an uppercase "W" keeps projection-only rows.
            // A lowercase "w" still filters them out, although GetList treats it as web mode.
            if (IntMadeOrDec != "W")
            {
                sb.Append(" AND (IsProjOnly = 0 OR IsProjOnly IS NULL) ");
            }
            // Parameters are cleared only after the text is built. The optional IsProjOnly filter
            // has no placeholder, so the same three parameters fit the statement with or without
            // it.
            mCmd1.CommandText = sb.ToString();
            mCmd1.Parameters.Clear();
            mCmd1.Parameters.Add("@emp_code", OleDbType.Integer).Value = emp_code;
            // The parameters follow the placeholder order: employee, then from date, then to date.
            mCmd1.Parameters.Add("@FromDate", OleDbType.DBDate).Value = FromDate;
            mCmd1.Parameters.Add("@ToDate", OleDbType.DBDate).Value = ToDate;
            return mCmd1;
        }

        /// <summary>
        /// Returns the first table of the result set, or null when the dataset is null or on error.
        /// </summary>
        public DataTable GetDataTable(int emp_code, DateTime FromDate, DateTime ToDate, string IntMadeOrDec)
        {
            try
            {
                DataTable dt = null;
                DataSet ds = null;
                DBCommon.GetCommand(ref mCmd1);
                // Runs the same SQL and parameters as GetList, so the columns and filters match.
                // Here IntMadeOrDec only decides the IsProjOnly filter, because no InvAmt is
                // computed for a DataTable.
                mCmd1 = BuildQuery(emp_code, FromDate, ToDate, IntMadeOrDec, ref mCmd1);
                ds = objDB.ExecDataSet(mCmd1.CommandText, mCmd1.Parameters);
                if (ds != null)
                {
                    // Tables[0] is read directly. A dataset with no tables throws at this index,
                    // and the catch returns null.
                    dt = ds.Tables[0];
                }
                return dt;
            }
            catch (Exception ex)
            {
                Type rfType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch expenses DataTable.", ex, rfType, ExceptionHandler.ExceptionType.DataAccessException);
                return null;
            }
        }

        /// <summary>
        /// Always returns null.
        /// </summary>
        public List<Expenses> GetListSummary(int emp_code, DateTime FromDate, DateTime ToDate, string IntMadeOrDec)
        {
            return null;
        }

        /// <summary>
        /// Reads the exemption limit of every section marked active for sYear. Columns are chosen
        /// by year suffix, e.g. sYear 2024 reads ExeptionLimit_2024 and IsActive_2024.
        /// </summary>
        public TaxLimits GetTaxLimit(int sYear)
        {
            try
            {
                // sYear is an int, so only digits are spliced into the column name. The table must
                // have a column for that year, or the query fails and null is returned.
                string columnName = "ExeptionLimit_" + sYear;
                // Remains null unless the reader has at least one row.
                TaxLimits objTaxLimits = null;
                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();
                sb.Append(" SELECT  ");
                sb.Append(" SectionHead,SectionDetails,SectionDesc, ");
                sb.Append(columnName);
                sb.Append(" ,IsActive_");
                sb.Append(sYear);
                sb.Append(" FROM TaxSectionMaster ");
                // "WHERE 1=1" lets the year-suffixed active condition be appended with a leading
                // AND, like the conditional filters in the other builders.
                sb.Append(" WHERE 1=1 ");
                sb.Append(" AND IsActive_");
                sb.Append(sYear);
                sb.Append(" = 1 ");
                // The query has no placeholders. Its only variable part is the int year spliced
                // into the column names, so Parameters is cleared and sent empty.
                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        // Created only when at least one active section exists. With none, the
                        // method returns null, not zero limits.
                        objTaxLimits = new TaxLimits();
                        // Each row sets at most one field of TaxLimits, chosen by its SectionHead.
                        // Fields with no active row for the year keep whatever value a new
                        // TaxLimits starts with.
                        while (dr.Read())
                        {

                            // Heads are matched after upper-casing. A head not listed here is
                            // ignored, and a repeated head keeps the last value read.
                            if ((dr["SectionHead"] + string.Empty).ToUpper() == "80C")
                            {
                                // Val reads the limit column's text. A NULL limit gives 0, the
                                // same as a limit stored as 0, so the two cannot be told apart
                                // afterwards.
                                objTaxLimits.m80C = Conversion.Val(dr[columnName] + string.Empty);
                            }
                            else if ((dr["SectionHead"] + string.Empty).ToUpper() == "80CCC")
                            {
                                objTaxLimits.m80CCC = Conversion.Val(dr[columnName] + string.Empty);
                            }
                            else if ((dr["SectionHead"] + string.Empty).ToUpper() == "80CCD(1B)")
                            {
                                objTaxLimits.m80CCD1B = Conversion.Val(dr[columnName] + string.Empty);
                            }
                            else if ((dr["SectionHead"] + string.Empty).ToUpper() == "80CCG")
                            {
                                objTaxLimits.m80CCG = Conversion.Val(dr[columnName] + string.Empty);
                            }
                            else if ((dr["SectionHead"] + string.Empty).ToUpper() == "80D")
                            {
                                objTaxLimits.m80D = Conversion.Val(dr[columnName] + string.Empty);
                            }
                            else if ((dr["SectionHead"] + string.Empty).ToUpper() == "80DD")
                            {
                                objTaxLimits.m80DD = Conversion.Val(dr[columnName] + string.Empty);
                            }
                            else if ((dr["SectionHead"] + string.Empty).ToUpper() == "80DDB")
                            {
                                objTaxLimits.m80DDB = Conversion.Val(dr[columnName] + string.Empty);
                            }
                            else if ((dr["SectionHead"] + string.Empty).ToUpper() == "80E")
                            {
                                objTaxLimits.m80E = Conversion.Val(dr[columnName] + string.Empty);
                            }
                            else if ((dr["SectionHead"] + string.Empty).ToUpper() == "80EE")
                            {
                                objTaxLimits.m80EE = Conversion.Val(dr[columnName] + string.Empty);
                            }
                            else if ((dr["SectionHead"] + string.Empty).ToUpper() == "80G")
                            {
                                objTaxLimits.m80G = Conversion.Val(dr[columnName] + string.Empty);
                            }
                            else if ((dr["SectionHead"] + string.Empty).ToUpper() == "80GG")
                            {
                                objTaxLimits.m80GG = Conversion.Val(dr[columnName] + string.Empty);
                            }
                            else if ((dr["SectionHead"] + string.Empty).ToUpper() == "80L")
                            {
                                objTaxLimits.m80L = Conversion.Val(dr[columnName] + string.Empty);
                            }
                            else if ((dr["SectionHead"] + string.Empty).ToUpper() == "80U")
                            {
                                objTaxLimits.m80U = Conversion.Val(dr[columnName] + string.Empty);
                            }
                            else if ((dr["SectionHead"] + string.Empty).ToUpper() == "87A")
                            {
                                objTaxLimits.m87A = Conversion.Val(dr[columnName] + string.Empty);
                            }
                            else if ((dr["SectionHead"] + string.Empty).ToUpper() == "HSGLOAN")
                            {
                                objTaxLimits.mHSGLOAN = Conversion.Val(dr[columnName] + string.Empty);
                            }
                            else if ((dr["SectionHead"] + string.Empty).ToUpper() == "80CCF")
                            {
                                objTaxLimits.m80CCF = Conversion.Val(dr[columnName] + string.Empty);
                            }
                            else if ((dr["SectionHead"] + string.Empty).ToUpper() == "LOSSHP100")
                            {
                                objTaxLimits.mLOSSHP100 = Conversion.Val(dr[columnName] + string.Empty);
                            }
                            else if ((dr["SectionHead"] + string.Empty).ToUpper() == "LOSSHP99")
                            {
                                objTaxLimits.mLOSSHP99 = Conversion.Val(dr[columnName] + string.Empty);
                            }
                            else if ((dr["SectionHead"] + string.Empty).ToUpper() == "MEDICALSSR")
                            {
                                objTaxLimits.mMedicalSSR = Conversion.Val(dr[columnName] + string.Empty);
                            }
                            else if ((dr["SectionHead"] + string.Empty).ToUpper() == "PFINTRATE")
                            {
                                objTaxLimits.mPFIntRate = Conversion.Val(dr[columnName] + string.Empty);
                            }
                            else if ((dr["SectionHead"] + string.Empty).ToUpper() == "ACCOM")
                            {
                                objTaxLimits.mAccoMetro = Conversion.Val(dr[columnName] + string.Empty);
                            }
                            else if ((dr["SectionHead"] + string.Empty).ToUpper() == "ACCON")
                            {
                                objTaxLimits.mAccoNonMetro = Conversion.Val(dr[columnName] + string.Empty);
                            }
                            else if ((dr["SectionHead"] + string.Empty).ToUpper() == "ACCOS")
                            {
                                objTaxLimits.mAccoSemiMetro = Conversion.Val(dr[columnName] + string.Empty);
                            }
                            else if ((dr["SectionHead"] + string.Empty).ToUpper() == "STANDARDDED")
                            {
                                objTaxLimits.StandardDed = Conversion.Val(dr[columnName] + string.Empty);
                            }
                            else if ((dr["SectionHead"] + string.Empty).ToUpper() == "80TTA")
                            {
                                objTaxLimits.m80TTA = Conversion.Val(dr[columnName] + string.Empty);
                            }
                            else if ((dr["SectionHead"] + string.Empty).ToUpper() == "80EEA")
                            {
                                objTaxLimits.m80EEA = Conversion.Val(dr[columnName] + string.Empty);
                            }
                            else if ((dr["SectionHead"] + string.Empty).ToUpper() == "80EEB")
                            {
                                objTaxLimits.m80EEB = Conversion.Val(dr[columnName] + string.Empty);
                            }
                            else if ((dr["SectionHead"] + string.Empty).ToUpper() == "80TTB")
                            {
                                objTaxLimits.m80TTB = Conversion.Val(dr[columnName] + string.Empty);
                            }
                            else if ((dr["SectionHead"] + string.Empty).ToUpper() == "LOSSISLETOUT")
                            {
                                objTaxLimits.mLossIsLetOut = Conversion.Val(dr[columnName] + string.Empty);
                            }
                        }
                    }
                    dr.Close();
                }
                // Null covers three cases: no active section for the year, a null reader, or a
                // logged error. Callers cannot tell which one occurred.
                return objTaxLimits;
            }
            catch (Exception ex)
            {
                Type rfType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch Taxlimit.", ex, rfType, ExceptionHandler.ExceptionType.DataAccessException);
                return null;
            }
            finally
            {
                if (dr != null)
                {
                    if (!dr.IsClosed)
                    {
                        dr.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Filters are optional: SectionId applies only when above 0, and TaxCode only when not
        /// blank. Only the first matching row is returned, with no defined order.
        /// </summary>
        public TaxInvestment GetTaxInvestments(int SectionId, string TaxCode)
        {
            try
            {
                TaxInvestment objTaxInvesment = null;
                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();
                // The parameters are cleared before the conditional filters add theirs, so
                // placeholders and values stay paired.
                sb = new StringBuilder();
                sb.Append(" SELECT  ");
                sb.Append(" TypeCode,Type_Of_Payment,Type, ");
                sb.Append(" InvDetails,InvDesc,TaxCode ");
                sb.Append(" FROM TaxInvestmentMaster ");
                sb.Append(" WHERE 1=1 ");
                mCmd1.Parameters.Clear();
                // A SectionId of 0 or below adds no section filter at all. That differs from
                // GetTaxInvestmentList, where 0 selects investments with no section.
                if (SectionId > 0)
                {
                    sb.Append(" AND SectionId = ? ");
                    mCmd1.Parameters.Add("@SectionId", OleDbType.Integer).Value = SectionId;
                }
                // The trimmed TaxCode is bound, so " AB " matches a stored "AB". With neither
                // filter, the first row of the whole table is returned.
                if ((TaxCode ?? "").Trim() != string.Empty)
                {
                    sb.Append(" AND TaxCode = ? ");
                    mCmd1.Parameters.Add("@TaxCode", OleDbType.VarChar).Value = TaxCode.Trim();
                }
                mCmd1.CommandText = sb.ToString();
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        // A single Read. Any further matches stay unread and are dropped when the
                        // reader closes.
                        dr.Read();
                        objTaxInvesment = new TaxInvestment();
                        objTaxInvesment.TypeCode = Convert.ToString(dr["TypeCode"] + string.Empty);
                        objTaxInvesment.Type_Of_Payment = Convert.ToString(dr["Type_Of_Payment"] + string.Empty);
                        objTaxInvesment.Type = Convert.ToString(dr["Type"] + string.Empty);
                        objTaxInvesment.InvDetails = Convert.ToString(dr["InvDetails"] + string.Empty);
                        objTaxInvesment.InvDesc = Convert.ToString(dr["InvDesc"] + string.Empty);
                        objTaxInvesment.TaxCode = Convert.ToString(dr["TaxCode"] + string.Empty);
                    }
                    dr.Close();
                }
                return objTaxInvesment;
            }
            catch (Exception ex)
            {
                Type rfType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch TaxInvestment.", ex, rfType, ExceptionHandler.ExceptionType.DataAccessException);
                return null;
            }
            finally
            {
                if (dr != null)
                {
                    if (!dr.IsClosed) dr.Close();
                }
            }
        }

        /// <summary>
        /// SectionId selects the scope. Above 0 means that section, and only if it is active for
        /// the year. Exactly 0 means entries with no section. Below 0 means entries with no section
        /// plus all active sections.
        /// </summary>
        public List<TaxInvestment> GetTaxInvestmentList(int SectionId, bool forDropDown, int pFrmYr)
        {
            try
            {
                List<TaxInvestment> objTaxInvesmentList = null;
                TaxInvestment objTaxInvesment = null;

                // Year suffix for the IsActive_ column, derived from the month-year value pFrmYr.
                int year = CommonFunctions.GetYearFromMnthYear(pFrmYr);

                DBCommon.GetCommand(ref mCmd1);
                // Cleared before the branches, since only the SectionId > 0 branch adds a
                // parameter. The other two branches run with an empty list.
                mCmd1.Parameters.Clear();
                sb = new StringBuilder();
                sb.Append(" SELECT  ");
                sb.Append(" TypeCode, Type_Of_Payment, Type, ");
                sb.Append(" InvDetails, InvDesc, TaxCode, SectionId ");
                sb.Append(" FROM TaxInvestmentMaster ");
                sb.Append(" WHERE 1=1 ");
                if (SectionId > 0)
                {
                    // Both conditions apply together: the row must carry this SectionId, and the
                    // IN subquery must find that section active for the year. For an inactive
                    // section no row passes, the reader has no rows, and the method returns null
                    // rather than an empty list.
                    sb.Append(" AND SectionId = ? ");

                    sb.Append(" AND SectionId IN (");
                    // year is an int, so formatting it into SQL adds only digits.
                    sb.Append(string.Format(" SELECT SectionId FROM TaxSectionMaster WHERE IsActive_{0} = 1 ",
                            year));
                    sb.Append(") ");

                    mCmd1.Parameters.Add("@SectionId", OleDbType.Integer).Value = SectionId;
                }
                else if (SectionId == 0)
                {
                    // IS NULL is needed because "SectionId = 0" would not match rows whose
                    // SectionId is missing.
                    sb.Append(" AND SectionId IS NULL ");
                }
                else
                {
                    // Both alternatives sit inside one parenthesised condition. Rows with no
                    // section and rows of any section active for the year therefore both pass the
                    // single AND.
                    sb.Append(" AND (SectionId IS NULL ");
                    sb.Append(" OR ");
                    sb.Append(" SectionId IN (");
                    sb.Append(string.Format(" SELECT SectionId FROM TaxSectionMaster WHERE IsActive_{0} = 1 ", year));
                    sb.Append(")) ");
                }
                mCmd1.CommandText = sb.ToString();
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        // Created on the first row only, so a query with no matches returns null.
                        objTaxInvesmentList = new List<TaxInvestment>();
                        while (dr.Read())
                        {
                            objTaxInvesment = new TaxInvestment();
                            // forDropDown only changes TypeCode. Every other field is filled the
                            // same way in both modes.
                            if (forDropDown)
                            {
                                // Drop-down key "payment|type|section", e.g. L, H and section 3
                                // give "L|H|3". A NULL SectionId gives 0. GetInvestmentReport
                                // splits the first two characters of this form.
                                objTaxInvesment.TypeCode = Convert.ToString(dr["Type_Of_Payment"] + string.Empty).Trim() + "|" + Convert.ToString(dr["Type"] + string.Empty).Trim() + "|" + Conversion.Val(string.Empty + dr["SectionId"]);
                            }
                            else
                            {
                                objTaxInvesment.TypeCode = Convert.ToString(dr["TypeCode"] + string.Empty);
                            }
                            objTaxInvesment.Type_Of_Payment = Convert.ToString(dr["Type_Of_Payment"] + string.Empty);
                            objTaxInvesment.Type = Convert.ToString(dr["Type"] + string.Empty);
                            objTaxInvesment.InvDetails = Convert.ToString(dr["InvDetails"] + string.Empty);
                            objTaxInvesment.InvDesc = Convert.ToString(dr["InvDesc"] + string.Empty);
                            objTaxInvesment.TaxCode = Convert.ToString(dr["TaxCode"] + string.Empty);
                            // A NULL SectionId reads back as 0, the same value the drop-down key
                            // uses for it.
                            objTaxInvesment.SectionId = Convert.ToInt32(Conversion.Val(string.Empty + dr["SectionId"]));
                            objTaxInvesmentList.Add(objTaxInvesment);
                        }
                    }
                    dr.Close();
                }
                return objTaxInvesmentList;
            }
            catch (Exception ex)
            {
                Type rfType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch Tax Investment List.", ex, rfType, ExceptionHandler.ExceptionType.DataAccessException);
                return null;
            }
            finally
            {
                if (dr != null)
                {
                    if (!dr.IsClosed) dr.Close();
                }
            }
        }

        /// <summary>
        /// Per-section made and declared totals for one employee over the month range, plus one
        /// "Other" row for entries whose investment has no section.
        /// </summary>
        public DataTable GetExpensesSummaryList(int pEmp_Code, int pFrmYr, int pToYr)
        {
            try
            {
                DataSet ds = null;

                DataTable dt = null;
                DateTime frmDt, toDt;

                // The same year must appear in the select list and in the GROUP BY below, because
                // the grouped limit column has to match the selected one.
                int year = CommonFunctions.GetYearFromMnthYear(pFrmYr);

                // The range runs from the first day of pFrmYr's month to the last day of pToYr's
                // month.
                frmDt = CommonFunctions.GetStartDateOfMonth(pFrmYr);
                toDt = CommonFunctions.GetLastDateOfMonth(pToYr);

                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();
                // The inner joins drop entries whose type pair has no master row, and also
                // investments without a section. The second query picks up those without a
                // section.
                sb.Append(" SELECT expenses.emp_code, TaxSectionMaster.SectionId, TaxSectionMaster.SectionHead, TaxSectionMaster.SectionDetails, ");
                // The limit column comes from the year of pFrmYr. The alias ExeptionLimit keeps
                // the caller's column name fixed across years.
                sb.Append(string.Format(" TaxSectionMaster.ExeptionLimit_{0} AS ExeptionLimit, SUM(expenses.amt) AS Used_MadeAmt, SUM(expenses.decamt) AS Used_DecAmt, ",
                        year));
                sb.Append(" TaxSectionMaster.SectionDesc ");
                sb.Append(" FROM expenses INNER JOIN TaxInvestmentMaster ");
                sb.Append(" ON expenses.type = TaxInvestmentMaster.Type AND expenses.type_of_payment = TaxInvestmentMaster.Type_Of_Payment INNER JOIN TaxSectionMaster ");
                sb.Append(" ON TaxInvestmentMaster.SectionId = TaxSectionMaster.SectionId ");
                // Three placeholders, bound below in employee, start date, end date order. The
                // second query relies on this order because it reuses these parameters.
                sb.Append(" WHERE 1 = 1 AND expenses.emp_code = ? AND expenses.dt >= ? AND expenses.dt <= ? ");
                sb.Append(" AND (expenses.IsProjOnly = 0 OR expenses.IsProjOnly IS NULL) ");
                // Every non-aggregated column of the select list is repeated in the GROUP BY, as
                // the SQL requires. Each section therefore gives one row for the employee.
                sb.Append(" GROUP BY TaxSectionMaster.SectionId, TaxSectionMaster.SectionHead, TaxSectionMaster.SectionDetails, TaxSectionMaster.SectionDesc, ");
                sb.Append(string.Format(" TaxSectionMaster.ExeptionLimit_{0}, expenses.emp_code, TaxSectionMaster.SectionDesc ",
                         year));
                sb.Append(" ORDER BY TaxSectionMaster.SectionId, TaxSectionMaster.SectionDetails, TaxSectionMaster.SectionHead ");
                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@emp_code", OleDbType.Integer).Value = pEmp_Code;
                mCmd1.Parameters.Add("@dtfrm", OleDbType.Date).Value = frmDt;
                mCmd1.Parameters.Add("@dtto", OleDbType.Date).Value = toDt;
                // The first query's table becomes the result, and the Other row is appended to it
                // afterwards.
                ds = objDB.ExecDataSet(mCmd1.CommandText, mCmd1.Parameters);
                if (ds != null)
                {
                    if (ds.Tables.Count > 0)
                    {
                        dt = ds.Tables[0];
                    }
                }
                // The second query reuses the same three parameters, which are not cleared. Its
                // placeholders must stay in the same employee, from, to order.
                sb.Clear();
                sb.Append(" SELECT expenses.emp_code, ");
                // The listed type+payment combinations add 0 to the "Other" totals, e.g. a row
                // with type 1 and payment V is counted nowhere. All other unsectioned rows add
                // their amounts.
                sb.Append(" SUM(CASE WHEN ((expenses.type + expenses.type_of_payment) = '1V' ");
                sb.Append(" OR (expenses.type + expenses.type_of_payment) = '2V'  ");
                sb.Append(" OR (expenses.type + expenses.type_of_payment) = '3V' ");
                sb.Append(" OR (expenses.type + expenses.type_of_payment) = 'PA' ");
                sb.Append(" OR (expenses.type + expenses.type_of_payment) = '1D') THEN 0 ELSE expenses.amt END) AS Used_MadeAmt, ");
                sb.Append(" SUM( CASE WHEN ((expenses.type + expenses.type_of_payment) = '1V' ");
                sb.Append(" OR (expenses.type + expenses.type_of_payment) = '2V'  ");
                sb.Append(" OR (expenses.type + expenses.type_of_payment) = '3V' ");
                sb.Append(" OR (expenses.type + expenses.type_of_payment) = 'PA' ");
                sb.Append(" OR (expenses.type + expenses.type_of_payment) = '1D') THEN 0 ELSE expenses.decamt END) AS Used_DecAmt ");
                // Same join as the first query but without TaxSectionMaster, since these rows have
                // no section to join to.
                sb.Append(" FROM expenses INNER JOIN TaxInvestmentMaster  ON expenses.type = TaxInvestmentMaster.Type AND ");
                sb.Append(" expenses.type_of_payment = TaxInvestmentMaster.Type_Of_Payment ");
                sb.Append(" WHERE 1 = 1 AND expenses.emp_code = ? AND expenses.dt >= ? AND expenses.dt <= ? ");
                // Only investments without a section feed the "Other" row, so nothing is counted
                // twice with the first query.
                sb.Append(" AND TaxInvestmentMaster.SectionId IS NULL ");
                sb.Append(" AND (expenses.IsProjOnly = 0 OR expenses.IsProjOnly IS NULL) ");
                // Grouping by employee alone gives at most one row, because the WHERE already
                // fixes emp_code.
                sb.Append(" GROUP BY expenses.emp_code ");
                mCmd1.CommandText = sb.ToString();
                // Stored in the shared dr field, so the finally block at the end of the method can
                // close it.
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        // The single grouped row is read once. Its values are copied into the new
                        // table row below.
                        dr.Read();
                        // The "Other" row is added only when the first query produced a table. If
                        // there were no unsectioned rows, no "Other" row appears.
                        if (dt != null)
                        {
                            // This local DataRow hides the reader field, so this.dr is the reader
                            // and dr is the new row.
                            DataRow dr = dt.NewRow();
                            dr["emp_code"] = this.dr["emp_code"];
                            // SectionId 0 marks the Other row. GetExpensesDetailList takes the
                            // same 0 to list the unsectioned entries behind it.
                            dr["SectionId"] = 0;
                            dr["SectionHead"] = "Other";
                            dr["SectionDetails"] = "Other";
                            // A 0 limit for Other, matching the "0 AS ExeptionLimit" that
                            // GetExpensesDetailList returns for unsectioned rows.
                            dr["ExeptionLimit"] = 0;
                            // Val turns a NULL sum into 0. SUM gives NULL when every amount it
                            // adds is NULL.
                            dr["Used_MadeAmt"] = Conversion.Val(this.dr["Used_MadeAmt"] + string.Empty);
                            dr["Used_DecAmt"] = Conversion.Val(this.dr["Used_DecAmt"] + string.Empty);
                            dr["SectionDesc"] = "";
                            // Appended after the section rows, which the first query sorted by
                            // SectionId, so Other comes last.
                            dt.Rows.Add(dr);
                        }
                    }
                }
                return dt;
            }
            catch (Exception ex)
            {
                Type rfType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch Expenses Summary List.", ex, rfType, ExceptionHandler.ExceptionType.DataAccessException);
                return null;
            }
            finally
            {
                if (dr != null)
                {
                    if (!dr.IsClosed) dr.Close();
                }
            }
        }

        /// <summary>
        /// Detail rows for one employee and range. pSectionId above 0 gives that section. 0 gives
        /// unsectioned investments, with blank section columns and a 0 limit.
        /// </summary>
        public DataTable GetExpensesDetailList(int pEmp_Code, int pFrmYr, int pToYr, int pSectionId)
        {
            try
            {
                DataSet ds = null;
                DataTable dt = null;
                DateTime frmDt, toDt;

                // As in the summary, the exemption-limit column is chosen by the year of pFrmYr.
                int year = CommonFunctions.GetYearFromMnthYear(pFrmYr);

                // For a section above 0, the joins and filters here match the summary's. Summing
                // amt and decamt over the returned rows therefore gives that section's
                // Used_MadeAmt and Used_DecAmt.
                frmDt = CommonFunctions.GetStartDateOfMonth(pFrmYr);
                toDt = CommonFunctions.GetLastDateOfMonth(pToYr);

                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();
                if (pSectionId > 0)
                {
                    // Same three-table join as the summary, but each entry is listed instead of
                    // summed.
                    sb.Append(" SELECT expenses.sr_no, expenses.emp_code, TaxSectionMaster.SectionId, TaxSectionMaster.SectionHead, TaxSectionMaster.SectionDetails, ");
                    sb.Append(string.Format(" TaxSectionMaster.ExeptionLimit_{0} AS ExeptionLimit, expenses.dt, TaxInvestmentMaster.InvDetails, ",
                             year));
                    sb.Append(" expenses.type, expenses.type_of_payment, expenses.nar, expenses.amt, expenses.decamt, ");
                    sb.Append(" expenses.DocName, expenses.SubmitFlag, expenses.stayingin ");
                    sb.Append(" FROM expenses INNER JOIN TaxInvestmentMaster ");
                    sb.Append(" ON expenses.type = TaxInvestmentMaster.Type AND expenses.type_of_payment = TaxInvestmentMaster.Type_Of_Payment INNER JOIN TaxSectionMaster ");
                    sb.Append(" ON TaxInvestmentMaster.SectionId = TaxSectionMaster.SectionId ");
                    sb.Append(" WHERE 1 = 1 AND expenses.emp_code = ? AND expenses.dt >= ? AND expenses.dt <= ? ");
                    // The fourth placeholder. The @SectionId parameter added after the dates fills
                    // it.
                    sb.Append(" AND TaxSectionMaster.SectionId = ? ");
                }
                else if (pSectionId == 0)
                {
                    // The constant section columns keep the same names and order as the other
                    // branch, so callers can read either result the same way.
                    sb.Append(" SELECT expenses.sr_no, expenses.emp_code, 0 AS SectionId, '' AS SectionHead, '' AS SectionDetails, ");
                    sb.Append(" 0 AS ExeptionLimit, expenses.dt, TaxInvestmentMaster.InvDetails,  expenses.type, expenses.type_of_payment, ");
                    sb.Append(" expenses.nar, expenses.amt, expenses.decamt,  expenses.DocName, expenses.SubmitFlag, expenses.stayingin ");
                    sb.Append(" FROM expenses INNER JOIN TaxInvestmentMaster ");
                    sb.Append(" ON expenses.type = TaxInvestmentMaster.Type AND expenses.type_of_payment = TaxInvestmentMaster.Type_Of_Payment ");
                    // Investments with no section are the rows the summary counts under Other.
                    // This branch lists every such row, including the type and payment pairs that
                    // the summary's CASE counts as 0.
                    sb.Append(" WHERE 1 = 1 AND expenses.emp_code = ? AND expenses.dt >= ? AND expenses.dt <= ? AND TaxInvestmentMaster.SectionId IS NULL ");
                }

                // The filter and sort are added after either branch. Both branches end inside a
                // WHERE clause.
                sb.Append(" AND (expenses.IsProjOnly = 0 OR expenses.IsProjOnly IS NULL) ");
                // TaxInvestmentMaster.InvDetails can be used in the ORDER BY because both branches
                // join that table.
                sb.Append(" ORDER BY expenses.dt, TaxInvestmentMaster.InvDetails, expenses.type, expenses.type_of_payment ");
                mCmd1.CommandText = sb.ToString();

                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@emp_code", OleDbType.Integer).Value = pEmp_Code;
                mCmd1.Parameters.Add("@dtfrm", OleDbType.Date).Value = frmDt;
                mCmd1.Parameters.Add("@dtto", OleDbType.Date).Value = toDt;
                mCmd1.Parameters.Add("@SectionId", OleDbType.Integer).Value = pSectionId;
                ds = objDB.ExecDataSet(mCmd1.CommandText, mCmd1.Parameters);
                if (ds != null)
                {
                    if (ds.Tables.Count > 0)
                    {
                        dt = ds.Tables[0]; 
                    }
                }
                return dt;
            }
            catch (Exception ex)
            {
                Type rfType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch Expenses Detail List.", ex, rfType, ExceptionHandler.ExceptionType.DataAccessException);
                return null;
            }
        }

        /// <summary>
        /// Looks up one investment by TypeCode with its section details. The left join keeps
        /// investments without a section, whose section columns are then NULL.
        /// </summary>
        public DataTable GetTaxInvestmentDesc(int pFrmYr, string pTypeCode)
        {
            try
            {
                DataSet ds = null;
                DataTable dt = null;

                // Only the year of pFrmYr matters here. It picks which ExeptionLimit_ column is
                // aliased to ExeptionLimit, so a year of 2024 reads ExeptionLimit_2024.
                int year = CommonFunctions.GetYearFromMnthYear(pFrmYr);

                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();
                sb.Append(" SELECT TaxInvestmentMaster.SectionId, TaxInvestmentMaster.TypeCode, TaxInvestmentMaster.Type_Of_Payment, TaxInvestmentMaster.Type, ");
                sb.Append(" TaxInvestmentMaster.InvDetails, TaxInvestmentMaster.InvDesc, TaxInvestmentMaster.TaxCode, ");
                sb.Append(string.Format(" TaxSectionMaster.SectionHead, TaxSectionMaster.SectionDetails, TaxSectionMaster.SectionDesc, TaxSectionMaster.ExeptionLimit_{0} AS ExeptionLimit ",
                       year));
                sb.Append(" FROM TaxInvestmentMaster LEFT JOIN TaxSectionMaster ");
                sb.Append(" ON TaxInvestmentMaster.SectionId = TaxSectionMaster.SectionId ");
                // Every row with this TypeCode is returned. Unlike GetTaxInvestments, nothing here
                // limits the result to one row.
                sb.Append(" WHERE TaxInvestmentMaster.TypeCode = ? ");
                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@TypeCode", OleDbType.VarChar).Value = pTypeCode;
                ds = objDB.ExecDataSet(mCmd1.CommandText, mCmd1.Parameters);
                if (ds != null)
                {
                    if (ds.Tables.Count > 0)
                    {
                        dt = ds.Tables[0];
                    }
                }
                return dt;
            }
            catch (Exception ex)
            {
                Type rfType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch Tax Investment Description.", ex, rfType, ExceptionHandler.ExceptionType.DataAccessException);
                return null;
            }
        }

        /// <summary>
        /// Bulk update for one employee and inclusive date range. forField picks the action, and
        /// the parameters are bound in dt, dt, emp_code order for both actions.
        /// </summary>
        public int UpdateExpenseEntries(DateTime FromDate, DateTime ToDate, int emp_code, string forField, bool isCopy = false, List<Expenses> ExpensesList = null)
        {
            try
            {
                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();
                // forField is matched case-sensitively against the two lowercase names
                // "copydecamt" and "submitflag".
                if (forField == "copydecamt")
                {
                    // Copies the declared amount into the made amount.
                    sb.Append(" UPDATE expenses SET amt = decamt WHERE dt >= ? AND dt <= ? AND emp_code = ?  ");
                    // Without isCopy, only entries with no made amount yet are filled, so amounts
                    // already entered are kept.
                    if (!isCopy)
                    {
                        sb.Append(" AND amt = 0 ");
                    }
                    // A null or empty list leaves the update covering every entry of the employee
                    // in the range. A non-empty list narrows it to those sr_no values.
                    if (ExpensesList != null && ExpensesList.Count > 0)
                    {
                        // The sr_no values are ints formatted to text, so only digits and commas
                        // go into the IN list.
                        string srNosString = CsharpHelper.ConvertToCommaSeperatedString(ExpensesList.
                            Select(x => x.sr_no.ToString()).ToList());
                        // The IN list is plain text, not a placeholder. It adds no parameter, so
                        // the three parameters below still line up with dt, dt, emp_code.
                        sb.Append(" AND expenses.sr_no in (" + srNosString + ") ");
                    }
                }
                else if (forField == "submitflag")
                {
                    // Marks as submitted only the entries that have a made amount above 0.
                    sb.Append(" UPDATE expenses SET SubmitFlag = 'Y' WHERE (DocName IS NOT NULL OR DocName <> '') AND amt > 0 AND dt >= ? AND dt <= ? AND emp_code = ? ");
                }

                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@dt1", OleDbType.Date).Value = FromDate;
                mCmd1.Parameters.Add("@dt2", OleDbType.Date).Value = ToDate;
                mCmd1.Parameters.Add("@emp_code", OleDbType.Integer).Value = emp_code;
                // Returns the changed-row count that objDB reports. For example, copydecamt
                // without isCopy returns 0 when every entry in the range already has a made
                // amount.
                return objDB.ExecNonQuery(mCmd1.CommandText, mCmd1.Parameters);

            }

            catch (Exception ex)
            {
                Type rfType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot update " + forField + " for Expense entries.", ex, rfType, ExceptionHandler.ExceptionType.DataAccessException);
                return -1;
            }


        }

        /// <summary>
        /// Sets or clears the document name of one entry. An empty fileName stores NULL. sr_no of 0
        /// or less returns -1 without touching the database.
        /// </summary>
        public int UpdateExpenseEntriesDoc(int sr_no, string fileName)
        {
            try
            {
                if (sr_no > 0)
                {
                    DBCommon.GetCommand(ref mCmd1);
                    sb = new StringBuilder();
                    sb.Append(" UPDATE expenses SET DocName = ? WHERE sr_no = ? ");

                    mCmd1.CommandText = sb.ToString();
                    mCmd1.Parameters.Clear();
                    mCmd1.Parameters.Add("@DocName",OleDbType.VarChar);
                    mCmd1.Parameters["@DocName"].IsNullable = true;
                    // Only an exactly empty string becomes NULL. Whitespace is stored as given,
                    // unlike Save, which trims DocName before its blank test.
                    if (fileName == string.Empty)
                    {
                        mCmd1.Parameters["@DocName"].Value = DBNull.Value;
                    }
                    else
                    {
                        mCmd1.Parameters["@DocName"].Value = fileName;
                    }
                    mCmd1.Parameters.Add("@sr_no", OleDbType.Integer).Value = sr_no;
                    return objDB.ExecNonQuery(mCmd1.CommandText, mCmd1.Parameters);
                }
                return -1;

            }

            catch (Exception ex)
            {
                Type rfType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot update document for Expense entries.", ex, rfType, ExceptionHandler.ExceptionType.DataAccessException);
                return -1;
            }


        }

        /// <summary>
        /// Removes every entry of the employee dated inside the inclusive range.
        /// </summary>
        public int Delete(DateTime FromDate, DateTime ToDate, int emp_code)
        {
            try
            {
                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();
                // Placeholders run dt, dt, emp_code, the same order as UpdateExpenseEntries. A
                // FromDate later than ToDate matches no rows.
                sb.Append(" Delete from expenses Where dt >= ? AND dt <= ? AND emp_code = ? ");
                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@dt1", OleDbType.Date).Value = FromDate;
                mCmd1.Parameters.Add("@dt2", OleDbType.Date).Value = ToDate;
                mCmd1.Parameters.Add("@emp_code", OleDbType.Integer).Value = emp_code;
                return objDB.ExecNonQuery(mCmd1.CommandText, mCmd1.Parameters);

            }

            catch (Exception ex)
            {
                Type rfType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot delete Expense Entries.", ex, rfType, ExceptionHandler.ExceptionType.DataAccessException);
                return -1;
            }


        }

        /// <summary>
        /// Investment report over the financial year that starts 1 April of FromYear and ends 31
        /// March of ToYear. For example, 2023 and 2024 give 1 Apr 2023 to 31 Mar 2024.
        /// </summary>
        public DataTable GetInvestmentReport(StandardFilters objStandardFilters, string FromYear, string ToYear, string InvestmentType, string PrintInvrpt, string DispEmpCodeName, string MadeAmtNotEqualsToDecAmt, string MadeAmtNotEqualsToZero, string RentPaidByEmployees)
        {
            try
            {
                DataTable dt = null;
                DataSet ds = null;
                String TypeOfPayment = "";
                String type_of_payment = "";
                String type = "";
                // An empty InvestmentType leaves both codes blank, and that turns off the type
                // filter further down.
                if (!string.IsNullOrEmpty(InvestmentType))
                {
                    // InvestmentType comes in the drop-down form "payment|type|…". After the pipes
                    // are removed, character 0 is type_of_payment and character 1 is type. For
                    // example, "L|H|3" becomes "LH3", giving L and H.
                    TypeOfPayment = InvestmentType.Replace("|", "");
                    // Substring(1, 1) needs at least two characters once the pipes are removed. A
                    // shorter value throws, and the catch returns null.
                    type_of_payment = TypeOfPayment.Substring(0, 1);
                    type = TypeOfPayment.Substring(1, 1);
                }
                // Both years are parsed before the empty check below, so an empty or non-numeric
                // year throws and the method returns null.
                DateTime dtFromYear = new DateTime(Convert.ToInt32(FromYear), 4, 1);
                DateTime dtToYear = new DateTime(Convert.ToInt32(ToYear), 3, 31);

                DBCommon.GetCommand(ref mCmd1);
                // Cleared up front because parameters are added conditionally while the text
                // grows, not in one block at the end.
                mCmd1.Parameters.Clear();
                sb = new StringBuilder();
                // empinfo supplies the name and code. Its inner join drops entries whose emp_code
                // has no empinfo row.
                sb.Append(" select empinfo.emp_name,empinfo.emp_t_code,expenses.dt,TaxInvestmentMaster.InvDetails as TypeOfPayment, ");
                // For the UH combination, nar, HOwnerPan and HOwnerName are reported as other
                // details, TAN and deductor name, and their usual columns are left blank.
                sb.Append(" CASE when (expenses.type_of_payment + expenses.[type]) <> 'UH' then expenses.nar else '' end as nar, ");
                sb.Append(" CASE when (expenses.type_of_payment + expenses.[type]) = 'UH' then expenses.nar else '' end as AnyOtherDetails, ");
                sb.Append(" expenses.amt,expenses.decamt,Dispstayingin.ItemText as stayingin, ");
                sb.Append(" expenses.cost_of_fur,expenses.rent_per_a,expenses.rent_value,expenses.PerkValue,");
                sb.Append(" CASE when (expenses.type_of_payment + expenses.[type]) <> 'UH' then expenses.HOwnerPan else '' end as HOwnerPan, ");
                sb.Append(" CASE when (expenses.type_of_payment + expenses.[type]) = 'UH' then expenses.HOwnerPan else '' end as TANNO, ");
                sb.Append(" CASE when (expenses.type_of_payment + expenses.[type]) <> 'UH' then expenses.HOwnerName else '' end as HOwnerName, ");
                sb.Append(" CASE when (expenses.type_of_payment + expenses.[type]) = 'UH' then expenses.HOwnerName else '' end as DeductorName, ");
                sb.Append(" expenses.HOwnerAdd1,expenses.HOwnerAdd2,expenses.HOwnerAdd3,expenses.HOwnerAdd4,DispRelWithOwner.ItemText as RelWithOwner, ");
                // LenderType display text appears only for the L+H pair. Every other row gets ''.
                sb.Append(" CASE when expenses.type= 'H' and expenses.type_of_payment = 'L'  then  DispLenderType.ItemText else '' end as LenderType, ");
                sb.Append(" DispIsHouseLetOut.ItemText as IsHouseLetOut,DispSubmitFlag.ItemText as SubmitFlag,expenses.ApproverRemark, ");
                // The three Yes/No columns all read IsHouseLetOut, each only for its own type and
                // payment pair. Any other row shows 'No' in all three, whatever the flag holds.
                sb.Append(" CASE when expenses.type= 'H' and expenses.type_of_payment = 'L' and expenses.IsHouseLetOut = 'Y' then 'Yes' else 'No' end as Houseletout, ");
                sb.Append(" CASE when expenses.type= 'D' and expenses.type_of_payment = 'D' and expenses.IsHouseLetOut = 'Y' then 'Yes' else 'No' end as PaidforParent, ");
                sb.Append(" CASE when expenses.type= 'H' and expenses.type_of_payment = 'U' and expenses.IsHouseLetOut = 'Y' then 'Yes' else 'No' end as ConsiderAsTCS, ");
                sb.Append(" expenses.driver,expenses.providedfor,expenses.Vehiexpby,expenses.hp, ");
                sb.Append(" CASE when expenses.LeasedByEmployer = 1 then 'Yes' else 'No' end as LeasedByEmployer, ");
                sb.Append(" CASE when expenses.LeaseRentAmt IS NULL then 0 else expenses.LeaseRentAmt end as LeaseRentAmt, ");
                sb.Append(" CASE when expenses.rent_of_fur IS NULL then 0 else expenses.rent_of_fur end as rent_of_fur, ");
                sb.Append(" CASE when expenses.rent_of_fur_RecrEmp IS NULL then 0 else expenses.rent_of_fur_RecrEmp end as rent_of_fur_RecrEmp,expenses.DocName, ");
                sb.Append(" CASE when (expenses.type_of_payment + expenses.[type]) = 'UH' then expenses.RecrAmtFromEmp else '' end as RecrAmtFromEmp, ");
                sb.Append(" expenses.Remark ");
                sb.Append(" from expenses inner join empinfo on expenses.emp_code=empinfo.emp_code ");
                // Joined on the concatenated code, payment letter first, e.g. L + H matches
                // TypeCode "LH".
                sb.Append(" inner join TaxInvestmentMaster on (expenses.type_of_payment + expenses.[type])=TaxInvestmentMaster.TypeCode ");
                // The ConstMast left joins turn stored codes into display text. A code with no
                // entry shows NULL but keeps the row.
                sb.Append(" left join ConstMast Dispstayingin on expenses.stayingin=Dispstayingin.ItemVal ");
                sb.Append(" And  Dispstayingin.TabName='EXPENSES' and Dispstayingin.FieldName='STAYINGIN' ");
                sb.Append(" left join ConstMast DispLenderType on expenses.LenderType=DispLenderType.ItemVal ");
                sb.Append(" And  DispLenderType.TabName='EXPENSES' and DispLenderType.FieldName='LenderType' ");
                sb.Append(" left join ConstMast DispSubmitFlag on expenses.SubmitFlag=DispSubmitFlag.ItemVal ");
                sb.Append(" And  DispSubmitFlag.TabName='EXPENSES' and DispSubmitFlag.FieldName='SubmitFlag' ");
                sb.Append(" left join ConstMast DispIsHouseLetOut on expenses.IsHouseLetOut=DispIsHouseLetOut.ItemVal ");
                sb.Append(" And DispIsHouseLetOut.TabName='EXPENSES' and DispIsHouseLetOut.FieldName='IsHouseLetOut' ");
                sb.Append(" left join ConstMast DispRelWithOwner on expenses.RelWithOwner=DispRelWithOwner.ItemVal  ");
                sb.Append(" And  DispRelWithOwner.TabName='EXPENSES' and DispRelWithOwner.FieldName='RELWITHOWNER' ");
                sb.Append(" where 1=1 ");
                // The standard employee filters are appended before the date and type
                // placeholders. Positional parameters then follow in the order these blocks append
                // them.
                sb.Append(SpinePayFilters.BuildStdCondition(objStandardFilters, objSpineUserIdentity, "empinfo"));
                if (!string.IsNullOrEmpty(FromYear) && !string.IsNullOrEmpty(ToYear))
                {
                    sb.Append(" And expenses.dt >= ? And  expenses.dt <= ? ");
                    mCmd1.Parameters.Add("@FromYear", OleDbType.Date).Value = dtFromYear;
                    mCmd1.Parameters.Add("@ToYear", OleDbType.Date).Value = dtToYear;
                }
                // Skipped when InvestmentType was empty. Its two placeholders are bound payment
                // first, then type, matching their order in the SQL.
                if (!string.IsNullOrEmpty(type_of_payment) && !string.IsNullOrEmpty(type))
                {
                    sb.Append(" And expenses.type_of_payment = ? And expenses.type = ? ");
                    mCmd1.Parameters.Add("@InvType", OleDbType.VarChar).Value = type_of_payment;
                    mCmd1.Parameters.Add("@type", OleDbType.VarChar).Value = type;
                }
                // The three flags are compared with "Y" exactly. Any other value, "y" included,
                // leaves the filter out.
                if (MadeAmtNotEqualsToDecAmt == "Y")
                {
                    sb.Append(" And expenses.amt <> expenses.decamt ");
                }
                if (MadeAmtNotEqualsToZero == "Y")
                {
                    sb.Append(" And expenses.amt > 0 ");
                }
                if (RentPaidByEmployees == "Y")
                {
                    // Selects entries declared above 100000 that have no owner PAN.
                    sb.Append(" And expenses.decamt > 100000 And expenses.HOwnerPan is null ");
                }
                sb.Append(" AND (expenses.IsProjOnly = 0 OR expenses.IsProjOnly IS NULL) ");
                // Rows are ordered by employee name only. Entries of one employee come in no
                // defined order.
                sb.Append(" order by empinfo.emp_name asc ");
                mCmd1.CommandText = sb.ToString();
                ds = objDB.ExecDataSet(mCmd1.CommandText, mCmd1.Parameters);
                if (ds != null)
                {
                    if (ds.Tables.Count > 0)
                    {
                        dt = ds.Tables[0];
                    }
                }
                return dt;
            }
            catch (Exception ex)
            {
                Type rfType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch Investment Report.", ex, rfType, ExceptionHandler.ExceptionType.DataAccessException);
                return null;
            }

        }

        /// <summary>
        /// Totals made amounts above 0 per house owner PAN and name, for one type/payment pair,
        /// employee and inclusive range.
        /// </summary>
        public List<Expenses> GetList(int emp_code, DateTime FromDate, DateTime ToDate, string type, string type_of_payment)
        {
            try
            {
                objList = null;
                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();
                // Grouping by PAN and name gives one row per owner pair. The same PAN under two
                // spellings of the name gives two rows.
                sb.Append(" select distinct HownerPan,HownerName,SUM(amt) as amt ");
                sb.Append(" from expenses where emp_code = ? ");
                // Placeholders run emp_code, type, type_of_payment, then the two dates, and the
                // parameters below are added in that order.
                sb.Append(" and type = ? and type_of_payment = ? ");
                sb.Append(" and dt >= ? and dt <= ? ");
                sb.Append(" and amt > 0 ");
                sb.Append(" and (IsProjOnly = 0 OR IsProjOnly IS NULL) ");
                sb.Append(" group by HownerPan,HownerName ");
                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@emp_code", OleDbType.Integer).Value = emp_code;
                mCmd1.Parameters.Add("@type", OleDbType.VarChar).Value = type;
                mCmd1.Parameters.Add("@type_of_payment", OleDbType.VarChar).Value = type_of_payment;
                mCmd1.Parameters.Add("@FromDate", OleDbType.DBDate).Value = FromDate;
                mCmd1.Parameters.Add("@ToDate", OleDbType.DBDate).Value = ToDate;
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        objList = new List<Expenses>();
                        while (dr.Read())
                        {
                            // Only amt, HOwnerName and HOwnerPan are filled. Every other field of
                            // each Expenses keeps its default.
                            obj = new Expenses();
                            obj.amt = Conversion.Val(dr["amt"] + string.Empty);
                            obj.HOwnerName = Convert.ToString(dr["HOwnerName"] + string.Empty);
                            // A NULL PAN, which Save writes for a blank one, forms its own group
                            // per name and reads back here as "".
                            obj.HOwnerPan = Convert.ToString(dr["HOwnerPan"] + string.Empty);
                            objList.Add(obj);
                        }
                    }
                    dr.Close();
                }
                return objList;
            }
            catch (Exception ex)
            {
                Type rfType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch expenses list.", ex, rfType, ExceptionHandler.ExceptionType.DataAccessException);
                return null;
            }
            finally
            {
                if (dr != null)
                {
                    if (!dr.IsClosed)
                    {
                        dr.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Distinct employees that have qualifying entries in the range. Both code lists pass
        /// through the sanitising helpers before they are put into the SQL.
        /// </summary>
        public DataTable GetEmpCodeList(string empCodes, DateTime FromDate, DateTime ToDate, string typeCode = "", bool includeConstantCondition = true)
        {
            try
            {
                DataSet ds = null;
                DataTable dt = null;
                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();
                sb.Append(" select distinct emp_code  ");
                sb.Append(" from expenses  ");
                sb.Append(" INNER JOIN TaxInvestmentMaster ");
                sb.Append(" ON expenses.type_of_payment = TaxInvestmentMaster.Type_Of_Payment ");
                sb.Append(" AND expenses.type = TaxInvestmentMaster.Type ");
                // Only the two dates are placeholders. The @FromDt and @ToDt parameters below are
                // therefore the whole parameter list, whatever filters are added.
                sb.Append(" WHERE expenses.dt >= ? AND expenses.dt <= ? ");
                if (!string.IsNullOrEmpty(empCodes))
                {
                    // For example, "5, 9" is spliced in as "5,9".
                    sb.Append(" AND expenses.emp_code in (" + ToSafeNumberList(empCodes) + ") ");
                }
                // The default filter keeps rows that can be carried forward: no projection-only
                // rows, no HP or LI codes, and a declared amount above 0. A web-made amount must
                // be 0 unless a made amount exists.
                if (includeConstantCondition)
                {
                    sb.Append(" AND (expenses.IsProjOnly = 0 OR expenses.IsProjOnly IS NULL) ");
                    sb.Append(" And TaxInvestmentMaster.typecode not in ('HP','LI') ");
                    sb.Append(" And (expenses.WebMadeAmt = 0 or expenses.amt > 0) ");
                    sb.Append(" And expenses.decamt > 0 ");
                }
                if (!string.IsNullOrEmpty(typeCode))
                {
                    // For example, "A1, B2" is spliced in as 'A1','B2'.
                    sb.Append(" AND TaxInvestmentMaster.typecode in (" + ToSafeTextList(typeCode) + ") ");
                }
                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@FromDt", OleDbType.Date).Value = FromDate;
                mCmd1.Parameters.Add("@ToDt", OleDbType.Date).Value = ToDate;

                ds = objDB.ExecDataSet(mCmd1.CommandText, mCmd1.Parameters);
                if (ds != null)
                {
                    if (ds.Tables.Count > 0)
                    {
                        dt = ds.Tables[0];
                    }
                }
                return dt;
            }
            catch (Exception ex)
            {
                Type rfType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch employee for Expenses.", ex, rfType, ExceptionHandler.ExceptionType.DataAccessException);
                return null;
            }
        }

        /// <summary>
        /// Saves each entry in turn. When sr_no is 0 this inserts, and it stops at the first
        /// failure. No transaction is opened, so entries saved before a failure stay saved.
        /// </summary>
        public bool SaveInvestmentEntriesFromPastFY(List<Expenses> lstExpenses, List<PaySlipFilter> lstPaySlipFilter,
           DateTime FromDate, DateTime ToDate, ref string errMsg)
        {
            try
            {

                bool value = false;

                int objExpensesCount = lstExpenses.Count();

                int count = 0;
                foreach (Expenses objExpenses in lstExpenses)
                {
                    // Save writes the new key into each inserted entry, so the caller's list holds
                    // the new sr_no values afterwards.
                    int retValue = Save(objExpenses);
                    if (retValue < 0)
                    {
                        // The employee is looked up by emp_code in lstPaySlipFilter only to name
                        // the employee in errMsg.
                        PaySlipFilter objPaySlipFilter = lstPaySlipFilter.Where(x => x.EmpCode == objExpenses.emp_code).
                            FirstOrDefault();

                        // The message names the source FY from FromDate and the target as the
                        // following year.
                        errMsg = " Record Failed to copied from past FY " +
                                     CommonFunctions.GetFinancialYear(FromDate) + " to selected FY " +
                                     CommonFunctions.GetFinancialYear(FromDate.AddYears(1)) +
                                     ", for Employee (" + objPaySlipFilter.EmpTCode + ") " + objPaySlipFilter.EmpName
                                     + ". ";
                        // break leaves count short of the entry total, so the comparison below
                        // gives false.
                        break;
                    }
                    // Each successful Save adds its affected-row count. The result is true only
                    // when the total equals the number of entries, i.e. one row each.
                    count += retValue;
                }

                // An empty list gives 0 == 0 and returns true without saving anything.
                if (objExpensesCount == count)
                {
                    value = true;
                }
                else
                {
                    value = false;
                }
                return value;
            }
            catch (Exception ex)
            {
                objDB.RollbackTrans(true);
                Type rfType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot save Expenses.", ex, rfType, ExceptionHandler.ExceptionType.DataAccessException);
                return false;
            }
        }

        /// <summary>
        /// True when TaxSlab has any row for toYear. Errors also return false.
        /// </summary>
        public bool checkTaxSlabExist(int toYear)
        {
            try
            {
                bool isSlabExist = false;
                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();
                // DISTINCT 1 returns at most one row. Only whether a row exists is used, not its
                // value.
                sb.Append(" SELECT distinct 1 ");
                sb.Append(" from TaxSlab ");
                sb.Append(" where t_year = ? ");
                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@toYear", OleDbType.Integer).Value = toYear;
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        isSlabExist = true;
                    }
                    dr.Close();
                }
                return isSlabExist;
            }
            catch (Exception ex)
            {
                Type rfType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch tax slab data.", ex, rfType, ExceptionHandler.ExceptionType.DataAccessException);
                return false;
            }
            finally
            {
                if (dr != null)
                {
                    if (!dr.IsClosed)
                    {
                        dr.Close();
                    }
                }
            }
        }

        /// <summary>
        /// With includeConstantCondition, rows come back ready to copy into the next year. sr_no is
        /// 0 so Save inserts, dt is moved forward one year, and amt is 0 so made amounts start
        /// empty.
        /// </summary>
        public List<Expenses> GetExpensesList(DateTime FromDate, DateTime ToDate, string excludeEmpCodes, string includeEmpCode, string typeCode = "", bool includeConstantCondition = true)
        {
            try
            {
                objList = null;
                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();
                // The first columns depend on the mode, and the rest of the select list is shared
                // by both.
                sb.Append(" SELECT emp_code	,");
                if (includeConstantCondition)
                {
                    // DateAdd(yy, …) is SQL Server syntax.
                    sb.Append(" 0 as  sr_no, DateAdd(yy, 1, Cast(dt As datetime)) as dt, ");
                }
                else
                {
                    // Without the constant condition, the original keys and dates are returned.
                    // Saving these objects therefore updates the existing rows instead of
                    // inserting new ones.
                    sb.Append(" sr_no,  dt , ");
                }
                // amt is always selected as 0, in both modes.
                sb.Append(" expenses.type	, expenses.type_of_payment	,nar	,0 amt	,decamt	, ");
            sb.Append(" stayingin	,cost_of_fur	,rent_per_a	,rent_value	, ");
            sb.Append(" Vehiexpby	,providedfor	,driver	,hp	,VehicleValue	, ");
            sb.Append(" NRITaxFlag	,UploadId	,Inv_id	,WebDecAmt	,WebFlag	, ");
            sb.Append(" IsHouseLetOut	,DocName	,SubmitFlag	,HOwnerName	, ");
            sb.Append(" HOwnerAdd1	,HOwnerAdd2	,HOwnerAdd3	,HOwnerAdd4	, ");
            sb.Append(" LenderType	,ApproverRemark	,HOwnerPan	,PerkValue	, ");
            sb.Append(" RecrAmtFromEmp	,AddHsgExempt	,WebMadeAmt	, ");
            sb.Append(" AccomodationAdjustment	,RefSr_no	,IsProjOnly	, ");
            sb.Append(" LeasedByEmployer	,LeaseRentAmt	,rent_of_fur	, ");
            // TaxInvestmentMaster.TypeCode is read into obj.TaxCode further down.
            sb.Append(" rent_of_fur_RecrEmp, TaxInvestmentMaster.TypeCode , ");
            sb.Append(" InvDetails, Remark , RelWithOwner ");
                sb.Append(" FROM EXPENSES ");
                sb.Append(" INNER JOIN TaxInvestmentMaster ");
                sb.Append(" ON expenses.type_of_payment = TaxInvestmentMaster.Type_Of_Payment ");
                sb.Append(" AND expenses.type = TaxInvestmentMaster.Type ");
                // These two are the only placeholders. The employee and type lists below are
                // spliced in as text.
                sb.Append(" where dt >=  ?  and dt <= ? ");
                if (!string.IsNullOrEmpty(includeEmpCode))
                {
                    // includeEmpCode narrows to the listed employees, and excludeEmpCodes then
                    // removes those listed there. A code that appears in both lists is excluded.
                    sb.Append(" and emp_code in (" + ToSafeNumberList(includeEmpCode) + ") ");
                }
                if (!string.IsNullOrEmpty(excludeEmpCodes))
                {
                    sb.Append(" and emp_code not in (" + ToSafeNumberList(excludeEmpCodes) + ") ");
                }
                if (includeConstantCondition)
                {
                    sb.Append(" AND (expenses.IsProjOnly = 0 OR expenses.IsProjOnly IS NULL) ");
                    sb.Append(" And TaxInvestmentMaster.typecode not in ('HP','LI') ");
                    sb.Append(" And (expenses.WebMadeAmt = 0 or expenses.amt > 0) ");
                    sb.Append(" And expenses.decamt > 0 ");
                }
                if (!string.IsNullOrEmpty(typeCode))
                {
                    sb.Append(" AND TaxInvestmentMaster.typecode in (" + ToSafeTextList(typeCode) + ") ");
                }
                // With copy mode every sr_no is 0, so this order is not defined between rows.
                sb.Append(" order by sr_no ");
                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@fromDate", OleDbType.Date).Value = FromDate;
                mCmd1.Parameters.Add("@toDate", OleDbType.Date).Value = ToDate;
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        objList = new List<Expenses>();
                        while (dr.Read())
                        {
                            obj = new Expenses();
                            obj.sr_no = Convert.ToInt32(Conversion.Val(dr["sr_no"] + string.Empty));
                            obj.emp_code = Convert.ToInt32(Conversion.Val(dr["emp_code"] + string.Empty));
                            // In copy mode dt is the shifted date computed by the query, not the
                            // stored one.
                            obj.dt = Convert.ToDateTime(dr["dt"] == DBNull.Value ? null : dr["dt"]);
                            obj.type = Convert.ToString(dr["type"] + string.Empty);
                            obj.type_of_payment = Convert.ToString(dr["type_of_payment"] + string.Empty);
                            obj.nar = Convert.ToString(dr["nar"] + string.Empty);
                            obj.amt = Conversion.Val(dr["amt"] + string.Empty);
                            obj.decamt = Conversion.Val(dr["decamt"] + string.Empty);
                            obj.stayingin = Convert.ToString(dr["stayingin"] + string.Empty);
                            obj.cost_of_fur = Conversion.Val(dr["cost_of_fur"] + string.Empty);
                            obj.rent_per_a = Conversion.Val(dr["rent_per_a"] + string.Empty);
                            obj.rent_value = Conversion.Val(dr["rent_value"] + string.Empty);
                            obj.Vehiexpby = Convert.ToString(dr["Vehiexpby"] + string.Empty);
                            obj.providedfor = Convert.ToString(dr["providedfor"] + string.Empty);
                            obj.driver = Convert.ToString(dr["driver"] + string.Empty);
                            obj.hp = Convert.ToString(dr["hp"] + string.Empty);
                            obj.VehicleValue = Conversion.Val(dr["VehicleValue"] + string.Empty);
                            obj.NRITaxFlag = Convert.ToByte(Conversion.Val(dr["NRITaxFlag"] + string.Empty));
                            obj.UploadId = Convert.ToInt32(Conversion.Val(dr["UploadId"] + string.Empty));
                            obj.Inv_id = Convert.ToInt32(Conversion.Val(dr["Inv_id"] + string.Empty));
                            obj.WebDecAmt = Conversion.Val(dr["WebDecAmt"] + string.Empty);
                            obj.WebFlag = Convert.ToByte(Conversion.Val(dr["WebFlag"] + string.Empty));
                            obj.IsHouseLetOut = Convert.ToString(dr["IsHouseLetOut"] + string.Empty);
                            obj.DocName = Convert.ToString(dr["DocName"] + string.Empty);
                            obj.SubmitFlag = Convert.ToString(dr["SubmitFlag"] + string.Empty);
                            obj.HOwnerName = Convert.ToString(dr["HOwnerName"] + string.Empty);
                            obj.HOwnerAdd1 = Convert.ToString(dr["HOwnerAdd1"] + string.Empty);
                            obj.HOwnerAdd2 = Convert.ToString(dr["HOwnerAdd2"] + string.Empty);
                            obj.HOwnerAdd3 = Convert.ToString(dr["HOwnerAdd3"] + string.Empty);
                            obj.HOwnerAdd4 = Convert.ToString(dr["HOwnerAdd4"] + string.Empty);
                            obj.LenderType = Convert.ToString(dr["LenderType"] + string.Empty);
                            obj.ApproverRemark = Convert.ToString(dr["ApproverRemark"] + string.Empty);
                            obj.HOwnerPan = Convert.ToString(dr["HOwnerPan"] + string.Empty);
                            obj.PerkValue = Conversion.Val(dr["PerkValue"] + string.Empty);
                            obj.RecrAmtFromEmp = Conversion.Val(dr["RecrAmtFromEmp"] + string.Empty);
                            obj.AddHsgExempt = Convert.ToString(dr["AddHsgExempt"] + string.Empty);
                            obj.WebMadeAmt = Conversion.Val(dr["WebMadeAmt"] + string.Empty);
                            obj.AccomodationAdjustment = Conversion.Val(dr["AccomodationAdjustment"] + string.Empty);
                            obj.RefSr_no = Convert.ToInt32(Conversion.Val(dr["RefSr_no"] + string.Empty));

                            obj.LeasedByEmployer = Convert.ToByte(Conversion.Val(dr["LeasedByEmployer"] + string.Empty));
                            obj.LeaseRentAmt = Conversion.Val(dr["LeaseRentAmt"] + string.Empty);
                            obj.rent_of_fur = Conversion.Val(dr["rent_of_fur"] + string.Empty);
                            obj.rent_of_fur_RecrEmp = Conversion.Val(dr["rent_of_fur_RecrEmp"] + string.Empty);
                            obj.TaxCode = Convert.ToString(dr["TypeCode"] + string.Empty);
                            // InvDetails comes from the joined master row.
                            obj.InvDetails = Convert.ToString(dr["InvDetails"] + string.Empty);
                            obj.Remark = Convert.ToString(dr["Remark"] + string.Empty);

                            obj.RelWithOwner = Convert.ToByte(Conversion.Val(dr["RelWithOwner"] + string.Empty));
                            objList.Add(obj);
                        }
                    }
                    dr.Close();
                }
                return objList;
            }
            catch (Exception ex)
            {
                Type rfType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch expenses list.", ex, rfType, ExceptionHandler.ExceptionType.DataAccessException);
                return null;
            }
            finally
            {
                if (dr != null)
                {
                    if (!dr.IsClosed) dr.Close();
                }
            }
        }

        /// <summary>
        /// Keeps only numbers for IN lists. Each item is trimmed, blanks are dropped, and the rest
        /// goes through Val. For example, "12, 7,,abc" becomes "12,7,0".
        /// </summary>
        private static string ToSafeNumberList(string csv)
        {
            // Val reads the leading number of each item, so "12abc" gives 12, and Convert.ToInt64
            // rounds "3.6" to 4. A number too large for a long throws in the caller, whose catch
            // returns null.
            return string.Join(",", csv.Split(',')
                .Select(x => x.Trim())
                .Where(x => x != string.Empty)
                .Select(x => Convert.ToInt64(Conversion.Val(x)).ToString()));
        }

        /// <summary>
        /// Quotes each item for an IN list. Outer quotes are stripped, inner quotes doubled, and
        /// blanks dropped. For example, "HP, 'LI'" becomes "'HP','LI'".
        /// </summary>
        private static string ToSafeTextList(string csv)
        {
            // Trim('\'') removes every quote at either end, so "''HP''" becomes HP. Inner quotes
            // are doubled, so O'Neil becomes 'O''Neil'.
            return string.Join(",", csv.Split(',')
                .Select(x => x.Trim().Trim('\''))
                .Where(x => x != string.Empty)
                .Select(x => "'" + x.Replace("'", "''") + "'"));
        }

        /// <summary>
        /// Writes a user log entry under the "expenses" page with action 6.
        /// </summary>
        private bool AddLog(SpineUserIdentity objSpineUserIdentity, string pMsg)
        {
            // The record gets the current local time and the user id from the identity passed in,
            // not from the field of the same name.
            UserLog objUserLog = new UserLog();
            UserPageDB objUserPageDB = new UserPageDB(mCompanyCode);
            objUserLog.UserId = objSpineUserIdentity.UserId;
            objUserLog.EntryTime = System.DateTime.Now;
            objUserLog.ModuleId = objUserPageDB.GetPageHeader("expenses");
            // Leading zeros do not make a C# literal octal, so 006 is the value 6.
            objUserLog.ActionId = 006;
            objUserLog.Remarks = pMsg;

            UserLogDB objUserLogDB = new UserLogDB(mCompanyCode);

            // Any save result of 0 or less counts as failure. AddLog catches nothing, so
            // exceptions from the save reach the caller.
            if (objUserLogDB.Save(objUserLog) > 0)
            {


                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Deletes the listed entries in one transaction: either all statements succeed and commit,
        /// or everything rolls back. The optional full dates further limit which rows may be
        /// removed.
        /// </summary>
        public bool DeleteInvestmentEntries(List<Expenses> lstExpenses,  List<PaySlipFilter> lstPaySlipFilter,
         DateTime FromDate, DateTime ToDate, DateTime? fromFullDate, DateTime? toFullDate, ref string errMsg)
        {
            try
            {
                bool value = false;

                int objExpensesCount = lstExpenses.Count();

                int count = 0;

                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();
                // The transaction is opened before the loop, and each delete runs through
                // ExecTrans inside it. CommitTrans or RollbackTrans after the loop then settles
                // all of them at once.
                objDB.BeginTrans();

                foreach (Expenses objExpenses in lstExpenses)
                {

                    // Both date bounds are fixed for the whole call, so every statement has the
                    // same shape and only the sr_no value changes.
                    sb.Clear();
                    sb.Append(" Delete from  expenses Where sr_no = ? ");
                    if (fromFullDate.HasValue) {
                        sb.Append(" and dt >= ? ");
                    }
                    
                     if (toFullDate.HasValue) {
                        sb.Append(" and dt <= ? ");
                    }

                    mCmd1.CommandText = sb.ToString();
                    // Placeholders are added only for the bounds that have values, so the
                    // parameters must be added under the same conditions and in the same order.
                    mCmd1.Parameters.Clear();
                    mCmd1.Parameters.Add("@sr_no", OleDbType.Integer).Value = objExpenses.sr_no;
                     if (fromFullDate.HasValue) {
                        // Boxing a nullable that has a value gives the plain DateTime, so the
                        // parameter receives a date. HasValue was checked first, so it is never
                        // null here.
                        mCmd1.Parameters.Add("@fromFullDate", OleDbType.Date).Value = fromFullDate;
                    }

                    if (toFullDate.HasValue)
                    {
                        mCmd1.Parameters.Add("@toFullDate", OleDbType.Date).Value = toFullDate;
                    }
                    int retValue = objDB.ExecTrans(mCmd1.CommandText, mCmd1.Parameters);

                    if (retValue < 0)
                    {
                        PaySlipFilter objPaySlipFilter = lstPaySlipFilter.Where(x => x.EmpCode == objExpenses.emp_code).
                            FirstOrDefault();

                        errMsg = " Record Failed to delete expenses FY " +
                                     CommonFunctions.GetFinancialYear(FromDate) + 
                                     ", for Employee (" + objPaySlipFilter.EmpTCode + ") " + objPaySlipFilter.EmpName
                                     + ". ";
                        break;
                    }
                    // This counts statements, not rows. A delete that matches nothing because of
                    // the date bounds still counts as success.
                    count++;
                }

                // An empty list commits an empty transaction and returns true.
                if (objExpensesCount == count)
                {
                    objDB.CommitTrans(true);
                    value = true;
                }
                else
                {
                    objDB.RollbackTrans(true);
                    value = false;
                }
                return value;
            }
            catch (Exception ex)
            {
                objDB.RollbackTrans(true);
                Type rfType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot delete Expenses.", ex, rfType, ExceptionHandler.ExceptionType.DataAccessException);
                return false;
            }


        }
        /// <summary>
        /// Per employee and investment: total declared, total made, and VarianceAmt as declared
        /// minus made. For example, 50000 declared and 30000 made give 20000. Uses the same 1 April
        /// to 31 March span as the investment report.
        /// </summary>
        public DataTable GetVarianceReport(StandardFilters objStandardFilters, string FromYear, string ToYear, string ShwVarNotZero)
        {
            try
            {
                DataTable dt = null;
                DataSet ds = null;

                // Both years are parsed before anything else. An empty or non-numeric year throws
                // here, and the catch returns null.
                DateTime dtFromYear = new DateTime(Convert.ToInt32(FromYear), 4, 1);
                DateTime dtToYear = new DateTime(Convert.ToInt32(ToYear), 3, 31);

                DBCommon.GetCommand(ref mCmd1);
                mCmd1.Parameters.Clear();
                sb = new StringBuilder();
                sb.Append(" select empinfo.emp_name,empinfo.emp_t_code,TaxInvestmentMaster.InvDetails as TypeOfPayment ");
                // In SQL, sum(decamt)-sum(amt) is NULL when either sum is NULL, for example when
                // every amt in a group is NULL.
                sb.Append(" ,sum(decamt) as DecAmt,sum(amt) as MadeAmt, sum(decamt)-sum(amt) as VarianceAmt ");
                sb.Append(" from expenses ");
                sb.Append(" inner join empinfo on expenses.emp_code=empinfo.emp_code ");
                // Same TypeCode join as GetInvestmentReport, so each group's TypeOfPayment matches
                // that report's column.
                sb.Append(" inner join TaxInvestmentMaster on (expenses.type_of_payment + expenses.[type])=TaxInvestmentMaster.TypeCode  ");
                sb.Append(" where 1=1 ");
                // The standard filter text comes before the date placeholders, the same order as
                // in GetInvestmentReport.
                sb.Append(SpinePayFilters.BuildStdCondition(objStandardFilters, objSpineUserIdentity, "empinfo"));
                if (!string.IsNullOrEmpty(FromYear) && !string.IsNullOrEmpty(ToYear))
                {
                    sb.Append(" And expenses.dt >= ? And  expenses.dt <= ? ");
                    mCmd1.Parameters.Add("@FromYear", OleDbType.Date).Value = dtFromYear;
                    mCmd1.Parameters.Add("@ToYear", OleDbType.Date).Value = dtToYear;
                }
                sb.Append(" AND (expenses.IsProjOnly = 0 OR expenses.IsProjOnly IS NULL) ");
                // Grouping is by employee name and code plus InvDetails. Two investments that
                // share one InvDetails text merge into a single row.
                sb.Append(" group by empinfo.emp_name,empinfo.emp_t_code,TaxInvestmentMaster.InvDetails ");
                // Only "Y" keeps just the groups whose variance is not zero.
                if (!String.IsNullOrWhiteSpace(ShwVarNotZero) && ShwVarNotZero == "Y")
                {
                    // HAVING repeats the full expression instead of the VarianceAmt alias, because
                    // the select-list alias cannot be referenced there.
                    sb.Append(" having(sum(decamt)-sum(amt)!=0) ");
                }
                sb.Append(" order by empinfo.emp_name asc ");
                mCmd1.CommandText = sb.ToString();
                ds = objDB.ExecDataSet(mCmd1.CommandText, mCmd1.Parameters);
                if (ds != null)
                {
                    if (ds.Tables.Count > 0)
                    {
                        dt = ds.Tables[0];
                    }
                }
                return dt;
            }
            catch (Exception ex)
            {
                Type rfType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch Variance Report.", ex, rfType, ExceptionHandler.ExceptionType.DataAccessException);
                return null;
            }

        }
        #endregion



    }
}
