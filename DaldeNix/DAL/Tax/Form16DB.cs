/*
 * Reads and writes per-employee Form16 tax records in the form16 table and builds several tax
 * reports from form16, form16b, form16d and related employee and salary tables. A Form16DB is
 * bound to one company: its constructor resolves that company's connection string and database
 * type and gets an IDatabase from SpineDatabaseFactory, which runs the SQL built here. Each method
 * writes its SQL into the shared StringBuilder, fills the shared command's positional ?
 * parameters, and passes text and parameters to the IDatabase; readers go into the shared dr
 * field. Save first asks CheckIfExists whether the employee already has a row for the year, then
 * inserts or updates. Method errors are logged through ExceptionHandler and come back as -1, 0,
 * false or null rather than being thrown.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using System.Reflection;
using System.Data.OleDb;
using SylaTec;
using SpineDBHelper;
using System.Configuration;
using System.Data.Common;
using DaldeNix.DAL;
using Microsoft.VisualBasic;
using DraroTro.BO.Tax;
using PelriZa;
using PelriZa.Factory;
using PelriZa.Interface;
using SpinePayCommon.BO;
using DraroTro.BO;

namespace  DaldeNix.DAL.Tax
{
    /// <summary>
    /// Command, reader, builder and result objects live in fields rather than locals, so one
    /// instance serves one call at a time. Save also depends on CheckIfExists resetting some of
    /// those same fields partway through its own run, which ties the order of steps inside Save to
    /// that behaviour.
    /// </summary>
    public class Form16DB
    {
        /// <summary>
        /// Type name handed to Type.GetType in every catch block; the resulting Type goes to
        /// ExceptionHandler.ExceptionLog together with the message and the caught exception.
        /// </summary>
        private const string MYNAMESPACE = "DraroTro.DAL.Tax.Form16DB";

        public object DbCommon { get; private set; }

        // class level objects
        private SpineUserIdentity objSpineUserIdentity = null;             // Session Details

        // others
        private StringBuilder sb = null;

        /// <summary>
        /// Database gateway created once in the constructor. Every query, non-query and data set
        /// call in this class goes through it, including the transaction that Delete opens, commits
        /// or rolls back.
        /// </summary>
        private IDatabase objDB = null;
        /// <summary>
        /// Refreshed by DBCommon.GetCommand at the start of each method. Only its CommandText and
        /// Parameters are used, as a carrier for the SQL text and the positional values handed to
        /// objDB; the command itself is never executed here.
        /// </summary>
        private OleDbCommand mCmd1 = null;
        /// <summary>
        /// Reader left by the most recent ExecReader call. Because the field outlives the call,
        /// each method that opens a reader closes it after reading and, where a finally block
        /// exists, closes it again there if an exception left it open.
        /// </summary>
        private DbDataReader dr = null;
        /// <summary>
        /// Result holder reused by GetItem and GetList. Save and Delete take a parameter with the
        /// same name, which hides this field inside those two methods, and GetChallanList declares
        /// a local of its own.
        /// </summary>
        private Form16 obj = null;
        /// <summary>
        /// List built by GetList and returned to its caller. GetChallanList declares a local with
        /// the same name, so this field is touched only by GetList.
        /// </summary>
        private List<Form16> objList = null;
        private string mCompanyCode = "";
        /// <summary>
        /// Connection string for the company after GlobalFunctions.EncodeData has run on it. That
        /// encoded text is what both the database factory and DBCommon.GetMaxID receive.
        /// </summary>
        private string mProvider = "";
        /// <summary>
        /// Database kind code from GlobalFunctions.SetDatabaseType, derived from the configuration
        /// entry's provider name and passed to the factory together with mProvider.
        /// </summary>
        private int mGDatabaseType = 0;

        /// <summary>
        /// Binds the instance to one company: both the connection string and the provider name come
        /// from the configuration entry named by mCompanyCode. There is no try block here, so a
        /// name with no entry leaves the indexer returning null and the constructor throws instead
        /// of logging.
        /// </summary>
        public Form16DB(string mCompanyCode, SpineUserIdentity objSpineUserIdentity) // using this constructor
        {
            // The parameter shares the field's name, so the this. qualifier is what makes the
            // value reach the field; without it the parameter would be assigned to itself.
            this.mCompanyCode = mCompanyCode;
            this.objSpineUserIdentity = objSpineUserIdentity;
            mProvider = ConfigurationManager.ConnectionStrings[mCompanyCode].ConnectionString;
            // Provider name is read from the same configuration entry as the connection string;
            // the resulting number travels with mProvider into the factory.
            mGDatabaseType = GlobalFunctions.SetDatabaseType(ConfigurationManager.ConnectionStrings[mCompanyCode].ProviderName);
            // From here on mProvider holds only the encoded text. The plain connection string is
            // not kept anywhere on the instance.
            mProvider = GlobalFunctions.EncodeData(mProvider);
            // One IDatabase per instance; every later method reuses it, so the connection settings
            // stay fixed for the life of the instance.
            objDB = SpineDatabaseFactory.CreateFactory(mProvider, mGDatabaseType);
        }

        /// <summary>
        /// Saves records in the database
        /// </summary>
        public int Save(Form16 obj)
        {
            // Upsert keyed by emp_code and ForYear. The existence check picks INSERT or UPDATE,
            // and both statements put the emp_code and ForYear markers last, so one parameter list
            // serves either form. Returns what ExecNonQuery returns, or -1 after logging when
            // anything throws.
            try
            {
                // Fetches a command into the shared field. CheckIfExists will call GetCommand
                // again and clear its parameters; that is harmless only because the SQL text and
                // parameters are set after the check returns.
                DBCommon.GetCommand(ref mCmd1);
                // This builder is replaced inside CheckIfExists, which creates its own and clears
                // it in its finally block. The appends below land in that cleared builder, so the
                // existence check must run before any Append.
                sb = new StringBuilder();
                // No row for this employee and year means INSERT. If the check itself fails it
                // logs and returns false, so the INSERT path is taken in that case as well.
                if (!CheckIfExists(obj.emp_code,obj.ForYear))
                {
                    // Column order here is the binding order: each column lines up with the ?
                    // marker in the same position and with the Parameters.Add calls further down.
                    // A new column has to go in at the same position in this list, in the VALUES
                    // markers, in the UPDATE text and in the Add calls.
                    sb.Append(" Insert into form16( ");
                    sb.Append("  sr_no, gross_sal, sec10");
                    sb.Append(", bal1, std_ded, Ea, Pt");
                    sb.Append(", bal2, bal3, IncomeReported, bal4");
                    sb.Append(", DedVI_Aname1, DedVI_Aname2, DedVI_Aname3, DedVI_Aname4");
                    sb.Append(", DedVI_Aname5, DedVI_Aname6, DedVI_Aname7, DedVI_AGramt1");
                    sb.Append(", DedVI_AGramt2, DedVI_AGramt3, DedVI_AGramt4, DedVI_AGramt5");
                    sb.Append(", DedVI_AGramt6, DedVI_AGramt7, DedVI_AQuamt1, DedVI_AQuamt2");
                    sb.Append(", DedVI_AQuamt3, DedVI_AQuamt4, DedVI_AQuamt5, DedVI_AQuamt6");
                    sb.Append(", DedVI_AQuamt7, DedVI_Addamt1, DedVI_Addamt2, DedVI_Addamt3");
                    sb.Append(", DedVI_Addamt4, DedVI_Addamt5, DedVI_Addamt6, DedVI_Addamt7");
                    sb.Append(", bal5, TotalIncome, Tax, viiianame1");
                    sb.Append(", viiianame2, viiianame3, viiianame4, viiianame5");
                    sb.Append(", viiigramt1, viiigramt2, viiigramt3, viiigramt4");
                    sb.Append(", viiigramt5, viiigrtot, viiiquamt1, viiiquamt2");
                    sb.Append(", viiiquamt3, viiiquamt4, viiiquamt5, viiiqutot");
                    sb.Append(", viiiretot, sec88aname1, sec88aname2, sec88gramt1");
                    sb.Append(", sec88gramt2, sec88grtot, sec88quamt1, sec88quamt2");
                    sb.Append(", sec88qutot, sec88retot, sec89, agg_reb_ref");
                    sb.Append(", tax_payable, tds, tax_pay_refund, place");
                    sb.Append(", dt, B88, C88, GrossEarning");
                    sb.Append(", Perks, ProfitInLieu, Loss, prk_loan_int");
                    sb.Append(", prk_accomodation, prk_car, Authorised, Designation");
                    sb.Append(", FromDate, ToDate, TotalTDS, Dedvi_Aname8");
                    sb.Append(", Dedvi_Agramt8, Dedvi_Aquamt8, Dedvi_AddAmt8, TdsReported");
                    sb.Append(", TdsPaidByEmpr, SurCharge, form16aa, excemptamt");
                    sb.Append(", Cess, D88, Exe_Name1, Exe_Amt1");
                    sb.Append(", Exe_Name2, Exe_Amt2, Exe_Name3, Exe_Amt3");
                    sb.Append(", Exe_Name4, Exe_Amt4, Exe_Name5, Exe_Amt5");
                    sb.Append(", Empdesig, TaxableMed, TaxableLTA, AccomodationSalary");
                    sb.Append(", CertNo, dedvi_aname9, dedvi_agramt9, dedvi_aquamt9");
                    sb.Append(", dedvi_addamt9, TaxWithPrev, SurchargeWithPrev, CessWithPrev");
                    sb.Append(", PrevSal, PrevTds, dedvi_aname10, dedvi_agramt10");
                    sb.Append(", dedvi_aquamt10, dedvi_addamt10, dedvi_aname11, dedvi_agramt11");
                    sb.Append(", dedvi_aquamt11, dedvi_addamt11, dedvi_aname12, dedvi_agramt12");
                    sb.Append(", dedvi_aquamt12, dedvi_addamt12, amt_allowance");
                    sb.Append(", SignId, dedvi_aname13, dedvi_agramt13, dedvi_aquamt13");
                    sb.Append(", dedvi_addamt13, dedvi_aname14, dedvi_agramt14, dedvi_aquamt14");
                    sb.Append(", dedvi_addamt14, dedvi_aname15, dedvi_agramt15, dedvi_aquamt15");
                    sb.Append(", dedvi_addamt15, HRA_Exem, LTA_Exem, Gratuity_Exem");
                    sb.Append(", Pension_Exem, LeaveEnch_Exem, sec10_OtherExem, bal5_OtherGra");
                    sb.Append(", bal5_OtherQua, bal5_OtherDed, OthIncomeTotal, IsNew, prk_NPSPF ");
                    sb.Append(", dedvi_aname16,\tdedvi_agramt16,\tdedvi_aquamt16,\tdedvi_addamt16 ");
                    sb.Append(", dedvi_aname17,\tdedvi_agramt17,\tdedvi_aquamt17,\tdedvi_addamt17 , Tan ");
                    sb.Append(", TaxCollectedAtSourceTCS ");
                    // emp_code and ForYear close the column list so they take the last two
                    // parameters, which the UPDATE text uses for its WHERE clause.
                    sb.Append(", emp_code, ForYear ) ");

                    // One ? marker per column above. The rows of markers do not match the rows of
                    // column names one for one, so count markers rather than rows when adding or
                    // removing a column.
                    sb.Append(" values ( ");
                    sb.Append(" ? , ? , ? ");
                    sb.Append(", ? , ? , ? , ? ");
                    sb.Append(", ? , ? , ? , ? ");
                    sb.Append(", ? , ? , ? , ? ");
                    sb.Append(", ? , ? , ? , ? ");
                    sb.Append(", ? , ? , ? , ? ");
                    sb.Append(", ? , ? , ? , ? ");
                    sb.Append(", ? , ? , ? , ? ");
                    sb.Append(", ? , ? , ? , ? ");
                    sb.Append(", ? , ? , ? , ? ");
                    sb.Append(", ? , ? , ? , ? ");
                    sb.Append(", ? , ? , ? , ? ");
                    sb.Append(", ? , ? , ? , ? ");
                    sb.Append(", ? , ? , ? , ? ");
                    sb.Append(", ? , ? , ? , ? ");
                    sb.Append(", ? , ? , ? , ? ");
                    sb.Append(", ? , ? , ? , ? ");
                    sb.Append(", ? , ? , ? , ? ");
                    sb.Append(", ? , ? , ? , ? ");
                    sb.Append(", ? , ? , ? , ? ");
                    sb.Append(", ? , ? , ? , ? ");
                    sb.Append(", ? , ? , ? , ? ");
                    sb.Append(", ? , ? , ? , ? ");
                    sb.Append(", ? , ? , ? , ? ");
                    sb.Append(", ? , ? , ? , ? ");
                    sb.Append(", ? , ? , ? , ? ");
                    sb.Append(", ? , ? , ? , ? ");
                    sb.Append(", ? , ? , ? , ? ");
                    sb.Append(", ? , ? , ? , ? ");
                    sb.Append(", ? , ? , ? , ? ");
                    sb.Append(", ? , ? , ? , ? ");
                    sb.Append(", ? , ? , ? , ? ");
                    sb.Append(", ? , ? , ? , ? ");
                    sb.Append(", ? , ? , ? , ? ");
                    sb.Append(", ? , ? , ? ");
                    sb.Append(", ? , ? , ? , ? ");
                    sb.Append(", ? , ? , ? , ? ");
                    sb.Append(", ? , ? , ? , ? ");
                    sb.Append(", ? , ? , ? , ? ");
                    sb.Append(", ? , ? , ? , ? ");
                    sb.Append(", ? , ? , ? , ? ");
                    sb.Append(", ? , ? , ? , ? ");
                    sb.Append(", ? , ? , ? , ? , ?, ? ");
                    sb.Append(", ? ");
                    sb.Append(", ? , ? ) ");
                    // New rows take their sr_no from DBCommon.GetMaxID over form16.sr_no, using
                    // the encoded mProvider. The value is written back onto the caller's object
                    // before binding, so after Save the caller holds the key that went into the
                    // row.
                    obj.sr_no = DBCommon.GetMaxID("form16", "sr_no", mProvider);
                }
                else
                {
                    // UPDATE path: every column, sr_no included, is overwritten from obj. The
                    // object must therefore carry the row's own sr_no, as GetItem fills it; a zero
                    // or stale value would be written into the existing row.
                    sb.Append(" Update form16 Set  ");

                    // Assignments follow exactly the INSERT column order, which is what lets the
                    // single parameter list below fit both statements.
                    sb.Append("  sr_no = ?, gross_sal = ?, sec10 = ?");
                    sb.Append(", bal1 = ?, std_ded = ?, Ea = ?, Pt = ?");
                    sb.Append(", bal2 = ?, bal3 = ?, IncomeReported = ?, bal4 = ?");
                    sb.Append(", DedVI_Aname1 = ?, DedVI_Aname2 = ?, DedVI_Aname3 = ?, DedVI_Aname4 = ?");
                    sb.Append(", DedVI_Aname5 = ?, DedVI_Aname6 = ?, DedVI_Aname7 = ?, DedVI_AGramt1 = ?");
                    sb.Append(", DedVI_AGramt2 = ?, DedVI_AGramt3 = ?, DedVI_AGramt4 = ?, DedVI_AGramt5 = ?");
                    sb.Append(", DedVI_AGramt6 = ?, DedVI_AGramt7 = ?, DedVI_AQuamt1 = ?, DedVI_AQuamt2 = ?");
                    sb.Append(", DedVI_AQuamt3 = ?, DedVI_AQuamt4 = ?, DedVI_AQuamt5 = ?, DedVI_AQuamt6 = ?");
                    sb.Append(", DedVI_AQuamt7 = ?, DedVI_Addamt1 = ?, DedVI_Addamt2 = ?, DedVI_Addamt3 = ?");
                    sb.Append(", DedVI_Addamt4 = ?, DedVI_Addamt5 = ?, DedVI_Addamt6 = ?, DedVI_Addamt7 = ?");
                    sb.Append(", bal5 = ?, TotalIncome = ?, Tax = ?, viiianame1 = ?");
                    sb.Append(", viiianame2 = ?, viiianame3 = ?, viiianame4 = ?, viiianame5 = ?");
                    sb.Append(", viiigramt1 = ?, viiigramt2 = ?, viiigramt3 = ?, viiigramt4 = ?");
                    sb.Append(", viiigramt5 = ?, viiigrtot = ?, viiiquamt1 = ?, viiiquamt2 = ?");
                    sb.Append(", viiiquamt3 = ?, viiiquamt4 = ?, viiiquamt5 = ?, viiiqutot = ?");
                    sb.Append(", viiiretot = ?, sec88aname1 = ?, sec88aname2 = ?, sec88gramt1 = ?");
                    sb.Append(", sec88gramt2 = ?, sec88grtot = ?, sec88quamt1 = ?, sec88quamt2 = ?");
                    sb.Append(", sec88qutot = ?, sec88retot = ?, sec89 = ?, agg_reb_ref = ?");
                    sb.Append(", tax_payable = ?, tds = ?, tax_pay_refund = ?, place = ?");
                    sb.Append(", dt = ?, B88 = ?, C88 = ?, GrossEarning = ?");
                    sb.Append(", Perks = ?, ProfitInLieu = ?, Loss = ?, prk_loan_int = ?");
                    sb.Append(", prk_accomodation = ?, prk_car = ?, Authorised = ?, Designation = ?");
                    sb.Append(", FromDate = ?, ToDate = ?, TotalTDS = ?, Dedvi_Aname8 = ?");
                    sb.Append(", Dedvi_Agramt8 = ?, Dedvi_Aquamt8 = ?, Dedvi_AddAmt8 = ?, TdsReported = ?");
                    sb.Append(", TdsPaidByEmpr = ?, SurCharge = ?, form16aa = ?, excemptamt = ?");
                    sb.Append(", Cess = ?, D88 = ?, Exe_Name1 = ?, Exe_Amt1 = ?");
                    sb.Append(", Exe_Name2 = ?, Exe_Amt2 = ?, Exe_Name3 = ?, Exe_Amt3 = ?");
                    sb.Append(", Exe_Name4 = ?, Exe_Amt4 = ?, Exe_Name5 = ?, Exe_Amt5 = ?");
                    sb.Append(", Empdesig = ?, TaxableMed = ?, TaxableLTA = ?, AccomodationSalary = ?");
                    sb.Append(", CertNo = ?, dedvi_aname9 = ?, dedvi_agramt9 = ?, dedvi_aquamt9 = ?");
                    sb.Append(", dedvi_addamt9 = ?, TaxWithPrev = ?, SurchargeWithPrev = ?, CessWithPrev = ?");
                    sb.Append(", PrevSal = ?, PrevTds = ?, dedvi_aname10 = ?, dedvi_agramt10 = ?");
                    sb.Append(", dedvi_aquamt10 = ?, dedvi_addamt10 = ?, dedvi_aname11 = ?, dedvi_agramt11 = ?");
                    sb.Append(", dedvi_aquamt11 = ?, dedvi_addamt11 = ?, dedvi_aname12 = ?, dedvi_agramt12 = ?");
                    sb.Append(", dedvi_aquamt12 = ?, dedvi_addamt12 = ?,amt_allowance = ?, SignId = ? ");
                    sb.Append(", dedvi_aname13 = ?, dedvi_agramt13 = ?, dedvi_aquamt13 = ?");
                    sb.Append(", dedvi_addamt13 = ?, dedvi_aname14 = ?, dedvi_agramt14 = ?, dedvi_aquamt14 = ?");
                    sb.Append(", dedvi_addamt14 = ?, dedvi_aname15 = ?, dedvi_agramt15 = ?, dedvi_aquamt15 = ?");
                    sb.Append(", dedvi_addamt15 = ?, HRA_Exem = ?, LTA_Exem = ?, Gratuity_Exem = ?");
                    sb.Append(", Pension_Exem = ?, LeaveEnch_Exem = ?, sec10_OtherExem = ?, bal5_OtherGra = ?");
                    sb.Append(", bal5_OtherQua = ?, bal5_OtherDed = ?, OthIncomeTotal = ?, IsNew = ?, prk_NPSPF = ? ");
                    sb.Append(", dedvi_aname16 = ?,\tdedvi_agramt16 = ?,\tdedvi_aquamt16 = ?,\tdedvi_addamt16 = ?\t");
                    sb.Append(", dedvi_aname17 = ?,\tdedvi_agramt17 = ?,\tdedvi_aquamt17 = ?,\tdedvi_addamt17 = ? , Tan = ? ");
                    sb.Append(", TaxCollectedAtSourceTCS = ? ");
                    // The WHERE markers take the final two parameters, emp_code then ForYear.
                    // Every row with that pair is updated, so if the pair is not unique all copies
                    // receive the same values.
                    sb.Append(" Where  emp_code = ? AND ForYear = ? ");
                }
                // SQL text is fixed at this point; the parameter list is rebuilt from scratch
                // next.
                mCmd1.CommandText = sb.ToString(); 
                // Clears whatever the existence check or an earlier call left, so binding starts
                // at the first marker.
                mCmd1.Parameters.Clear();
                // Names such as @sr_no are labels only; values bind to the ? markers by position,
                // so this Add order is the real contract with both SQL texts.
                mCmd1.Parameters.Add("@sr_no", OleDbType.Integer).Value = obj.sr_no;
                mCmd1.Parameters.Add("@gross_sal", OleDbType.Double).Value = obj.gross_sal;
                mCmd1.Parameters.Add("@sec10", OleDbType.Double).Value = obj.sec10;
                mCmd1.Parameters.Add("@bal1", OleDbType.Double).Value = obj.bal1;
                mCmd1.Parameters.Add("@std_ded", OleDbType.Double).Value = obj.std_ded;
                mCmd1.Parameters.Add("@Ea", OleDbType.Double).Value = obj.Ea;
                mCmd1.Parameters.Add("@Pt", OleDbType.Double).Value = obj.Pt;
                mCmd1.Parameters.Add("@bal2", OleDbType.Double).Value = obj.bal2;
                mCmd1.Parameters.Add("@bal3", OleDbType.Double).Value = obj.bal3;
                mCmd1.Parameters.Add("@IncomeReported", OleDbType.Double).Value = obj.IncomeReported;
                mCmd1.Parameters.Add("@bal4", OleDbType.Double).Value = obj.bal4;
                // Name columns bind as VarChar and amounts as Double; the types here decide how
                // each value is sent, whatever the property names suggest.
                mCmd1.Parameters.Add("@DedVI_Aname1", OleDbType.VarChar).Value = obj.DedVI_Aname1;
                mCmd1.Parameters.Add("@DedVI_Aname2", OleDbType.VarChar).Value = obj.DedVI_Aname2;
                mCmd1.Parameters.Add("@DedVI_Aname3", OleDbType.VarChar).Value = obj.DedVI_Aname3;
                mCmd1.Parameters.Add("@DedVI_Aname4", OleDbType.VarChar).Value = obj.DedVI_Aname4;
                mCmd1.Parameters.Add("@DedVI_Aname5", OleDbType.VarChar).Value = obj.DedVI_Aname5;
                mCmd1.Parameters.Add("@DedVI_Aname6", OleDbType.VarChar).Value = obj.DedVI_Aname6;
                mCmd1.Parameters.Add("@DedVI_Aname7", OleDbType.VarChar).Value = obj.DedVI_Aname7;
                mCmd1.Parameters.Add("@DedVI_AGramt1", OleDbType.Double).Value = obj.DedVI_AGramt1;
                mCmd1.Parameters.Add("@DedVI_AGramt2", OleDbType.Double).Value = obj.DedVI_AGramt2;
                mCmd1.Parameters.Add("@DedVI_AGramt3", OleDbType.Double).Value = obj.DedVI_AGramt3;
                mCmd1.Parameters.Add("@DedVI_AGramt4", OleDbType.Double).Value = obj.DedVI_AGramt4;
                mCmd1.Parameters.Add("@DedVI_AGramt5", OleDbType.Double).Value = obj.DedVI_AGramt5;
                mCmd1.Parameters.Add("@DedVI_AGramt6", OleDbType.Double).Value = obj.DedVI_AGramt6;
                mCmd1.Parameters.Add("@DedVI_AGramt7", OleDbType.Double).Value = obj.DedVI_AGramt7;
                mCmd1.Parameters.Add("@DedVI_AQuamt1", OleDbType.Double).Value = obj.DedVI_AQuamt1;
                mCmd1.Parameters.Add("@DedVI_AQuamt2", OleDbType.Double).Value = obj.DedVI_AQuamt2;
                mCmd1.Parameters.Add("@DedVI_AQuamt3", OleDbType.Double).Value = obj.DedVI_AQuamt3;
                mCmd1.Parameters.Add("@DedVI_AQuamt4", OleDbType.Double).Value = obj.DedVI_AQuamt4;
                mCmd1.Parameters.Add("@DedVI_AQuamt5", OleDbType.Double).Value = obj.DedVI_AQuamt5;
                mCmd1.Parameters.Add("@DedVI_AQuamt6", OleDbType.Double).Value = obj.DedVI_AQuamt6;
                mCmd1.Parameters.Add("@DedVI_AQuamt7", OleDbType.Double).Value = obj.DedVI_AQuamt7;
                mCmd1.Parameters.Add("@DedVI_Addamt1", OleDbType.Double).Value = obj.DedVI_Addamt1;
                mCmd1.Parameters.Add("@DedVI_Addamt2", OleDbType.Double).Value = obj.DedVI_Addamt2;
                mCmd1.Parameters.Add("@DedVI_Addamt3", OleDbType.Double).Value = obj.DedVI_Addamt3;
                mCmd1.Parameters.Add("@DedVI_Addamt4", OleDbType.Double).Value = obj.DedVI_Addamt4;
                mCmd1.Parameters.Add("@DedVI_Addamt5", OleDbType.Double).Value = obj.DedVI_Addamt5;
                mCmd1.Parameters.Add("@DedVI_Addamt6", OleDbType.Double).Value = obj.DedVI_Addamt6;
                mCmd1.Parameters.Add("@DedVI_Addamt7", OleDbType.Double).Value = obj.DedVI_Addamt7;
                mCmd1.Parameters.Add("@bal5", OleDbType.Double).Value = obj.bal5;
                mCmd1.Parameters.Add("@TotalIncome", OleDbType.Double).Value = obj.TotalIncome;
                mCmd1.Parameters.Add("@Tax", OleDbType.Double).Value = obj.Tax;
                mCmd1.Parameters.Add("@viiianame1", OleDbType.VarChar).Value = obj.viiianame1;
                mCmd1.Parameters.Add("@viiianame2", OleDbType.VarChar).Value = obj.viiianame2;
                mCmd1.Parameters.Add("@viiianame3", OleDbType.VarChar).Value = obj.viiianame3;
                mCmd1.Parameters.Add("@viiianame4", OleDbType.VarChar).Value = obj.viiianame4;
                mCmd1.Parameters.Add("@viiianame5", OleDbType.VarChar).Value = obj.viiianame5;
                mCmd1.Parameters.Add("@viiigramt1", OleDbType.Double).Value = obj.viiigramt1;
                mCmd1.Parameters.Add("@viiigramt2", OleDbType.Double).Value = obj.viiigramt2;
                mCmd1.Parameters.Add("@viiigramt3", OleDbType.Double).Value = obj.viiigramt3;
                mCmd1.Parameters.Add("@viiigramt4", OleDbType.Double).Value = obj.viiigramt4;
                mCmd1.Parameters.Add("@viiigramt5", OleDbType.Double).Value = obj.viiigramt5;
                mCmd1.Parameters.Add("@viiigrtot", OleDbType.Double).Value = obj.viiigrtot;
                mCmd1.Parameters.Add("@viiiquamt1", OleDbType.Double).Value = obj.viiiquamt1;
                mCmd1.Parameters.Add("@viiiquamt2", OleDbType.Double).Value = obj.viiiquamt2;
                mCmd1.Parameters.Add("@viiiquamt3", OleDbType.Double).Value = obj.viiiquamt3;
                mCmd1.Parameters.Add("@viiiquamt4", OleDbType.Double).Value = obj.viiiquamt4;
                mCmd1.Parameters.Add("@viiiquamt5", OleDbType.Double).Value = obj.viiiquamt5;
                mCmd1.Parameters.Add("@viiiqutot", OleDbType.Double).Value = obj.viiiqutot;
                mCmd1.Parameters.Add("@viiiretot", OleDbType.Double).Value = obj.viiiretot;
                mCmd1.Parameters.Add("@sec88aname1", OleDbType.VarChar).Value = obj.sec88aname1;
                mCmd1.Parameters.Add("@sec88aname2", OleDbType.VarChar).Value = obj.sec88aname2;
                mCmd1.Parameters.Add("@sec88gramt1", OleDbType.Double).Value = obj.sec88gramt1;
                mCmd1.Parameters.Add("@sec88gramt2", OleDbType.Double).Value = obj.sec88gramt2;
                mCmd1.Parameters.Add("@sec88grtot", OleDbType.Double).Value = obj.sec88grtot;
                mCmd1.Parameters.Add("@sec88quamt1", OleDbType.Double).Value = obj.sec88quamt1;
                mCmd1.Parameters.Add("@sec88quamt2", OleDbType.Double).Value = obj.sec88quamt2;
                mCmd1.Parameters.Add("@sec88qutot", OleDbType.Double).Value = obj.sec88qutot;
                mCmd1.Parameters.Add("@sec88retot", OleDbType.Double).Value = obj.sec88retot;
                mCmd1.Parameters.Add("@sec89", OleDbType.Double).Value = obj.sec89;
                mCmd1.Parameters.Add("@agg_reb_ref", OleDbType.Double).Value = obj.agg_reb_ref;
                mCmd1.Parameters.Add("@tax_payable", OleDbType.Double).Value = obj.tax_payable;
                mCmd1.Parameters.Add("@tds", OleDbType.Double).Value = obj.tds;
                mCmd1.Parameters.Add("@tax_pay_refund", OleDbType.Double).Value = obj.tax_pay_refund;
                mCmd1.Parameters.Add("@place", OleDbType.VarChar).Value = obj.place;
                // dt alone gets a null mapping. DateTime.MinValue, which GetItem and GetList
                // produce for a NULL dt, is sent as DBNull, so a NULL dt survives a read-then-save
                // round trip; any other value is sent as a date.
                if ((Nullable<DateTime>) obj.dt == DateTime.MinValue)
                {
                    mCmd1.Parameters.Add("@dt", OleDbType.DBDate).Value = DBNull.Value;
                }
                else
                {
                    mCmd1.Parameters.Add("@dt", OleDbType.DBDate).Value = obj.dt;
                }
                mCmd1.Parameters.Add("@B88", OleDbType.Double).Value = obj.B88;
                mCmd1.Parameters.Add("@C88", OleDbType.Double).Value = obj.C88;
                mCmd1.Parameters.Add("@GrossEarning", OleDbType.Double).Value = obj.GrossEarning;
                mCmd1.Parameters.Add("@Perks", OleDbType.Double).Value = obj.Perks;
                mCmd1.Parameters.Add("@ProfitInLieu", OleDbType.Double).Value = obj.ProfitInLieu;
                mCmd1.Parameters.Add("@Loss", OleDbType.Double).Value = obj.Loss;
                mCmd1.Parameters.Add("@prk_loan_int", OleDbType.Double).Value = obj.prk_loan_int;
                mCmd1.Parameters.Add("@prk_accomodation", OleDbType.Double).Value = obj.prk_accomodation;
                mCmd1.Parameters.Add("@prk_car", OleDbType.Double).Value = obj.prk_car;
                mCmd1.Parameters.Add("@Authorised", OleDbType.VarChar).Value = obj.Authorised;
                mCmd1.Parameters.Add("@Designation", OleDbType.VarChar).Value = obj.Designation;
                mCmd1.Parameters.Add("@FromDate", OleDbType.DBDate).Value = obj.FromDate;
                mCmd1.Parameters.Add("@ToDate", OleDbType.DBDate).Value = obj.ToDate;
                // TotalTDS is bound as VarChar, matching the string property that GetItem fills
                // from the same column.
                mCmd1.Parameters.Add("@TotalTDS", OleDbType.VarChar).Value = obj.TotalTDS;
                mCmd1.Parameters.Add("@Dedvi_Aname8", OleDbType.VarChar).Value = obj.Dedvi_Aname8;
                mCmd1.Parameters.Add("@Dedvi_Agramt8", OleDbType.Double).Value = obj.Dedvi_Agramt8;
                mCmd1.Parameters.Add("@Dedvi_Aquamt8", OleDbType.Double).Value = obj.Dedvi_Aquamt8;
                mCmd1.Parameters.Add("@Dedvi_AddAmt8", OleDbType.Double).Value = obj.Dedvi_AddAmt8;
                mCmd1.Parameters.Add("@TdsReported", OleDbType.Double).Value = obj.TdsReported;
                mCmd1.Parameters.Add("@TdsPaidByEmpr", OleDbType.Double).Value = obj.TdsPaidByEmpr;
                mCmd1.Parameters.Add("@SurCharge", OleDbType.Double).Value = obj.SurCharge;
                // form16aa is a byte flag sent as TinyInt; the readers turn it back into a byte
                // with Convert.ToByte.
                mCmd1.Parameters.Add("@form16aa", OleDbType.TinyInt).Value = obj.form16aa;
                mCmd1.Parameters.Add("@excemptamt", OleDbType.Double).Value = obj.excemptamt;
                mCmd1.Parameters.Add("@Cess", OleDbType.Double).Value = obj.Cess;
                mCmd1.Parameters.Add("@D88", OleDbType.Double).Value = obj.D88;
                mCmd1.Parameters.Add("@Exe_Name1", OleDbType.VarChar).Value = obj.Exe_Name1;
                mCmd1.Parameters.Add("@Exe_Amt1", OleDbType.Double).Value = obj.Exe_Amt1;
                mCmd1.Parameters.Add("@Exe_Name2", OleDbType.VarChar).Value = obj.Exe_Name2;
                mCmd1.Parameters.Add("@Exe_Amt2", OleDbType.Double).Value = obj.Exe_Amt2;
                mCmd1.Parameters.Add("@Exe_Name3", OleDbType.VarChar).Value = obj.Exe_Name3;
                mCmd1.Parameters.Add("@Exe_Amt3", OleDbType.Double).Value = obj.Exe_Amt3;
                mCmd1.Parameters.Add("@Exe_Name4", OleDbType.VarChar).Value = obj.Exe_Name4;
                mCmd1.Parameters.Add("@Exe_Amt4", OleDbType.Double).Value = obj.Exe_Amt4;
                mCmd1.Parameters.Add("@Exe_Name5", OleDbType.VarChar).Value = obj.Exe_Name5;
                mCmd1.Parameters.Add("@Exe_Amt5", OleDbType.Double).Value = obj.Exe_Amt5;
                mCmd1.Parameters.Add("@Empdesig", OleDbType.VarChar).Value = obj.Empdesig;
                mCmd1.Parameters.Add("@TaxableMed", OleDbType.Double).Value = obj.TaxableMed;
                mCmd1.Parameters.Add("@TaxableLTA", OleDbType.Double).Value = obj.TaxableLTA;
                mCmd1.Parameters.Add("@AccomodationSalary", OleDbType.Double).Value = obj.AccomodationSalary;
                mCmd1.Parameters.Add("@CertNo", OleDbType.Integer).Value = obj.CertNo;
                mCmd1.Parameters.Add("@dedvi_aname9", OleDbType.VarChar).Value = obj.dedvi_aname9;
                mCmd1.Parameters.Add("@dedvi_agramt9", OleDbType.Double).Value = obj.dedvi_agramt9;
                mCmd1.Parameters.Add("@dedvi_aquamt9", OleDbType.Double).Value = obj.dedvi_aquamt9;
                mCmd1.Parameters.Add("@dedvi_addamt9", OleDbType.Double).Value = obj.dedvi_addamt9;
                mCmd1.Parameters.Add("@TaxWithPrev", OleDbType.Double).Value = obj.TaxWithPrev;
                mCmd1.Parameters.Add("@SurchargeWithPrev", OleDbType.Double).Value = obj.SurchargeWithPrev;
                mCmd1.Parameters.Add("@CessWithPrev", OleDbType.Double).Value = obj.CessWithPrev;
                mCmd1.Parameters.Add("@PrevSal", OleDbType.Double).Value = obj.PrevSal;
                mCmd1.Parameters.Add("@PrevTds", OleDbType.Double).Value = obj.PrevTds;
                mCmd1.Parameters.Add("@dedvi_aname10", OleDbType.VarChar).Value = obj.dedvi_aname10;
                mCmd1.Parameters.Add("@dedvi_agramt10", OleDbType.Double).Value = obj.dedvi_agramt10;
                mCmd1.Parameters.Add("@dedvi_aquamt10", OleDbType.Double).Value = obj.dedvi_aquamt10;
                mCmd1.Parameters.Add("@dedvi_addamt10", OleDbType.Double).Value = obj.dedvi_addamt10;
                mCmd1.Parameters.Add("@dedvi_aname11", OleDbType.VarChar).Value = obj.dedvi_aname11;
                mCmd1.Parameters.Add("@dedvi_agramt11", OleDbType.Double).Value = obj.dedvi_agramt11;
                mCmd1.Parameters.Add("@dedvi_aquamt11", OleDbType.Double).Value = obj.dedvi_aquamt11;
                mCmd1.Parameters.Add("@dedvi_addamt11", OleDbType.Double).Value = obj.dedvi_addamt11;
                mCmd1.Parameters.Add("@dedvi_aname12", OleDbType.VarChar).Value = obj.dedvi_aname12;
                mCmd1.Parameters.Add("@dedvi_agramt12", OleDbType.Double).Value = obj.dedvi_agramt12;
                mCmd1.Parameters.Add("@dedvi_aquamt12", OleDbType.Double).Value = obj.dedvi_aquamt12;
                mCmd1.Parameters.Add("@dedvi_addamt12", OleDbType.Double).Value = obj.dedvi_addamt12;
                mCmd1.Parameters.Add("@amt_allowance", OleDbType.Double).Value = obj.amt_allowance;
                // SignId sits between amt_allowance and the dedvi_*13 group in both SQL texts, and
                // this Add keeps that position.
                mCmd1.Parameters.Add("@SignId", OleDbType.Integer).Value = obj.SignId;
                mCmd1.Parameters.Add("@dedvi_aname13", OleDbType.VarChar).Value = obj.dedvi_aname13;
                mCmd1.Parameters.Add("@dedvi_agramt13", OleDbType.Double).Value = obj.dedvi_agramt13;
                mCmd1.Parameters.Add("@dedvi_aquamt13", OleDbType.Double).Value = obj.dedvi_aquamt13;
                mCmd1.Parameters.Add("@dedvi_addamt13", OleDbType.Double).Value = obj.dedvi_addamt13;
                mCmd1.Parameters.Add("@dedvi_aname14", OleDbType.VarChar).Value = obj.dedvi_aname14;
                mCmd1.Parameters.Add("@dedvi_agramt14", OleDbType.Double).Value = obj.dedvi_agramt14;
                mCmd1.Parameters.Add("@dedvi_aquamt14", OleDbType.Double).Value = obj.dedvi_aquamt14;
                mCmd1.Parameters.Add("@dedvi_addamt14", OleDbType.Double).Value = obj.dedvi_addamt14;
                mCmd1.Parameters.Add("@dedvi_aname15", OleDbType.VarChar).Value = obj.dedvi_aname15;
                mCmd1.Parameters.Add("@dedvi_agramt15", OleDbType.Double).Value = obj.dedvi_agramt15;
                mCmd1.Parameters.Add("@dedvi_aquamt15", OleDbType.Double).Value = obj.dedvi_aquamt15;
                mCmd1.Parameters.Add("@dedvi_addamt15", OleDbType.Double).Value = obj.dedvi_addamt15;
                mCmd1.Parameters.Add("@HRA_Exem", OleDbType.Double).Value = obj.HRA_Exem;
                mCmd1.Parameters.Add("@LTA_Exem", OleDbType.Double).Value = obj.LTA_Exem;
                mCmd1.Parameters.Add("@Gratuity_Exem", OleDbType.Double).Value = obj.Gratuity_Exem;
                mCmd1.Parameters.Add("@Pension_Exem", OleDbType.Double).Value = obj.Pension_Exem;
                mCmd1.Parameters.Add("@LeaveEnch_Exem", OleDbType.Double).Value = obj.LeaveEnch_Exem;
                mCmd1.Parameters.Add("@sec10_OtherExem", OleDbType.Double).Value = obj.sec10_OtherExem;
                mCmd1.Parameters.Add("@bal5_OtherGra", OleDbType.Double).Value = obj.bal5_OtherGra;
                mCmd1.Parameters.Add("@bal5_OtherQua", OleDbType.Double).Value = obj.bal5_OtherQua;
                mCmd1.Parameters.Add("@bal5_OtherDed", OleDbType.Double).Value = obj.bal5_OtherDed;
                mCmd1.Parameters.Add("@OthIncomeTotal", OleDbType.Double).Value = obj.OthIncomeTotal;
                // IsNew is a TinyInt flag; GetOldFormatEmpCount counts the rows where it is 0.
                mCmd1.Parameters.Add("@IsNew", OleDbType.TinyInt).Value = obj.IsNew;
                mCmd1.Parameters.Add("@prk_NPSPF", OleDbType.Double).Value = obj.prk_NPSPF;
                mCmd1.Parameters.Add("@dedvi_aname16", OleDbType.VarChar).Value = obj.dedvi_aname16;
                mCmd1.Parameters.Add("@dedvi_agramt16", OleDbType.Double).Value = obj.dedvi_agramt16;
                mCmd1.Parameters.Add("@dedvi_aquamt16", OleDbType.Double).Value = obj.dedvi_aquamt16;
                mCmd1.Parameters.Add("@dedvi_addamt16", OleDbType.Double).Value = obj.dedvi_addamt16;
                mCmd1.Parameters.Add("@dedvi_aname17", OleDbType.VarChar).Value = obj.dedvi_aname17;
                mCmd1.Parameters.Add("@dedvi_agramt17", OleDbType.Double).Value = obj.dedvi_agramt17;
                mCmd1.Parameters.Add("@dedvi_aquamt17", OleDbType.Double).Value = obj.dedvi_aquamt17;
                mCmd1.Parameters.Add("@dedvi_addamt17", OleDbType.Double).Value = obj.dedvi_addamt17;
                mCmd1.Parameters.Add("@Tan", OleDbType.VarChar).Value = obj.Tan;
                mCmd1.Parameters.Add("@TaxCollectedAtSourceTCS", OleDbType.Double).Value = obj.TaxCollectedAtSourceTCS;
                // These last two values serve as the INSERT's key columns and as the UPDATE's
                // WHERE values, which is why they must stay at the end.
                mCmd1.Parameters.Add("@emp_code", OleDbType.Integer).Value = obj.emp_code;
                mCmd1.Parameters.Add("@ForYear", OleDbType.Integer).Value = obj.ForYear;
                // Runs the statement through objDB with the command's text and parameters; its
                // return value goes straight back to the caller.
                return objDB.ExecNonQuery(mCmd1.CommandText, mCmd1.Parameters);
            }
            catch (Exception ex)
            {
                // Logged with a fixed message and the Type resolved from MYNAMESPACE; -1 tells the
                // caller the save did not complete.
                Type MethodBase = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot save Form16.", ex, MethodBase, ExceptionHandler.ExceptionType.SpineSystemException);
                return -1;
            }
        }

        /// <summary>
        /// Removes the employee's form16 rows whose period lies inside obj.FromDate to obj.ToDate,
        /// together with the form16a rows linked to them by sr_no, in one transaction. Returns what
        /// ExecTrans reports for the form16 delete, or -1 after rollback and logging.
        /// </summary>
        public int Delete(Form16 obj)
        {
            try
            {
                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();
                // Holds the result of the second statement only; the result of the form16a delete
                // is discarded.
                int lintError = 0;

                // The three parameters are bound once and reused by both DELETE statements, which
                // use the same three markers in the same order: emp_code, FromDate, ToDate.
                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@emp_code", OleDbType.Integer).Value = obj.emp_code;
                mCmd1.Parameters.Add("@FromDate", OleDbType.DBDate).Value = obj.FromDate;
                mCmd1.Parameters.Add("@ToDate", OleDbType.DBDate).Value = obj.ToDate;
                // Transaction opens before the first delete, so a failure in either statement lets
                // the catch undo both.
                objDB.BeginTrans();

                // Children first: form16a rows are found by joining to form16 on sr_no, which
                // works only while the parent rows still exist, so this has to run before the
                // form16 delete.
                sb.Append(" DELETE form16a FROM form16a ");
                sb.Append(" INNER JOIN ");
                sb.Append(" form16 ON form16a.Sr_no = form16.sr_no ");
                // A record matches when it starts on or after obj.FromDate and ends on or before
                // obj.ToDate; a record that only partly overlaps the range is kept.
                sb.Append(" Where emp_code = ? AND FromDate >= ? and ToDate <= ? ");
                mCmd1.CommandText = sb.ToString();
                objDB.ExecTrans(mCmd1.CommandText, mCmd1.Parameters);

                // Reuses the builder for the second statement; the parameter collection is left
                // untouched so both statements share it.
                sb.Clear();
                sb.Append(" Delete from  form16 Where emp_code = ? AND FromDate >= ? and ToDate <= ?");
                mCmd1.CommandText = sb.ToString();
                lintError = objDB.ExecTrans(mCmd1.CommandText, mCmd1.Parameters);

                // Both deletes commit together, and lintError is returned only after the commit
                // call has returned.
                objDB.CommitTrans(true);
                return lintError;
            }
            catch (Exception ex)
            {
                Type MethodBase = Type.GetType(MYNAMESPACE);
                // Undoes whichever delete ran before the failure, then logs; -1 tells the caller
                // nothing was removed.
                objDB.RollbackTrans(true);
                ExceptionHandler.ExceptionLog("Cannot delete record in form16.", ex, MethodBase, ExceptionHandler.ExceptionType.SpineSystemException);
                return -1;
            }
        }

        /// <summary>
        /// Gets a single item 
        /// </summary>
        public Form16 GetItem(int emp_code, int ForYear)
        {
            // Loads the form16 row for emp_code and ForYear into a new Form16. Returns null when
            // no row matches, when the reader is null, or when any conversion throws.
            try
            {
                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();
                // Column list mirrors Save's, so every persisted property is read back. emp_code
                // and ForYear are selected too, because the object is rebuilt only from the
                // reader.
                sb.Append(" SELECT  ");
                sb.Append(" emp_code, sr_no, gross_sal, ");
                sb.Append(" sec10,bal1,std_ded,Ea, ");
                sb.Append(" Pt,bal2,bal3,IncomeReported, ");
                sb.Append(" bal4,DedVI_Aname1,DedVI_Aname2,DedVI_Aname3, ");
                sb.Append(" DedVI_Aname4,DedVI_Aname5,DedVI_Aname6,DedVI_Aname7, ");
                sb.Append(" DedVI_AGramt1,DedVI_AGramt2,DedVI_AGramt3,DedVI_AGramt4, ");
                sb.Append(" DedVI_AGramt5,DedVI_AGramt6,DedVI_AGramt7,DedVI_AQuamt1, ");
                sb.Append(" DedVI_AQuamt2,DedVI_AQuamt3,DedVI_AQuamt4,DedVI_AQuamt5, ");
                sb.Append(" DedVI_AQuamt6,DedVI_AQuamt7,DedVI_Addamt1,DedVI_Addamt2, ");
                sb.Append(" DedVI_Addamt3,DedVI_Addamt4,DedVI_Addamt5,DedVI_Addamt6, ");
                sb.Append(" DedVI_Addamt7,bal5,TotalIncome,Tax, ");
                sb.Append(" viiianame1,viiianame2,viiianame3,viiianame4, ");
                sb.Append(" viiianame5,viiigramt1,viiigramt2,viiigramt3, ");
                sb.Append(" viiigramt4,viiigramt5,viiigrtot,viiiquamt1, ");
                sb.Append(" viiiquamt2,viiiquamt3,viiiquamt4,viiiquamt5, ");
                sb.Append(" viiiqutot,viiiretot,sec88aname1,sec88aname2, ");
                sb.Append(" sec88gramt1,sec88gramt2,sec88grtot,sec88quamt1, ");
                sb.Append(" sec88quamt2,sec88qutot,sec88retot,sec89, ");
                sb.Append(" agg_reb_ref,tax_payable,tds,tax_pay_refund, ");
                sb.Append(" place,dt,B88,C88, ");
                sb.Append(" GrossEarning,Perks,ProfitInLieu,Loss, ");
                sb.Append(" prk_loan_int,prk_accomodation,prk_car,Authorised, ");
                sb.Append(" Designation,FromDate,ToDate,TotalTDS, ");
                sb.Append(" Dedvi_Aname8,Dedvi_Agramt8,Dedvi_Aquamt8,Dedvi_AddAmt8, ");
                sb.Append(" TdsReported,TdsPaidByEmpr,SurCharge,form16aa, ");
                sb.Append(" excemptamt,Cess,D88,Exe_Name1, ");
                sb.Append(" Exe_Amt1,Exe_Name2,Exe_Amt2,Exe_Name3, ");
                sb.Append(" Exe_Amt3,Exe_Name4,Exe_Amt4,Exe_Name5, ");
                sb.Append(" Exe_Amt5,Empdesig,TaxableMed,TaxableLTA, ");
                sb.Append(" AccomodationSalary,CertNo,dedvi_aname9,dedvi_agramt9, ");
                sb.Append(" dedvi_aquamt9,dedvi_addamt9,TaxWithPrev,SurchargeWithPrev, ");
                sb.Append(" CessWithPrev,PrevSal,PrevTds,dedvi_aname10, ");
                sb.Append(" dedvi_agramt10,dedvi_aquamt10,dedvi_addamt10,dedvi_aname11, ");
                sb.Append(" dedvi_agramt11,dedvi_aquamt11,dedvi_addamt11,dedvi_aname12, ");
                sb.Append(" dedvi_agramt12,dedvi_aquamt12,dedvi_addamt12,ForYear, ");
                sb.Append(" amt_allowance,SignId,dedvi_aname13,dedvi_agramt13, ");
                sb.Append(" dedvi_aquamt13,dedvi_addamt13,dedvi_aname14,dedvi_agramt14, ");
                sb.Append(" dedvi_aquamt14,dedvi_addamt14,dedvi_aname15,dedvi_agramt15, ");
                sb.Append(" dedvi_aquamt15,dedvi_addamt15,HRA_Exem,LTA_Exem, ");
                sb.Append(" Gratuity_Exem,Pension_Exem,LeaveEnch_Exem,sec10_OtherExem, ");
                sb.Append(" bal5_OtherGra, bal5_OtherQua, bal5_OtherDed, OthIncomeTotal, IsNew, prk_NPSPF, ");
                sb.Append(" dedvi_aname16,\tdedvi_agramt16,\tdedvi_aquamt16,\tdedvi_addamt16,\t");
                sb.Append(" dedvi_aname17,\tdedvi_agramt17,\tdedvi_aquamt17,\tdedvi_addamt17,  ");
                sb.Append(" Tan, TaxCollectedAtSourceTCS ");
                sb.Append(" FROM form16 ");
                sb.Append(" WHERE emp_code = ? AND ForYear = ? ");

                // Query text first, then the two key parameters in marker order: emp_code, then
                // ForYear.
                mCmd1.CommandText = sb.ToString(); 
                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@emp_code", OleDbType.Integer).Value = emp_code;
                mCmd1.Parameters.Add("@ForYear", OleDbType.Integer).Value = ForYear;
                // Cleared first because obj is a shared field; without this, a miss would return
                // whatever the previous GetItem call left.
                obj = null;
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    // HasRows then a single Read: only the first row is used, even if several rows
                    // share this emp_code and ForYear.
                    if (dr.HasRows)
                    {
                        dr.Read();
                        obj = new Form16();
                        // Numeric columns share one pattern. Concatenating with "" turns DBNull
                        // into an empty string, and Conversion.Val parses the leading numeric text
                        // as a double, so NULL reads as 0. Integer fields then pass through
                        // Convert.ToInt32, which rounds half to even: 2.5 becomes 2.
                        obj.sr_no = Convert.ToInt32(Conversion.Val(dr["sr_no"] + ""));
                        obj.emp_code = Convert.ToInt32(Conversion.Val(dr["emp_code"] + ""));
                        obj.ForYear = Convert.ToInt32(Conversion.Val(dr["ForYear"] + ""));
                        obj.gross_sal = Conversion.Val(dr["gross_sal"] + "");
                        obj.sec10 = Conversion.Val(dr["sec10"] + "");
                        obj.bal1 = Conversion.Val(dr["bal1"] + "");
                        obj.std_ded = Conversion.Val(dr["std_ded"] + "");
                        obj.Ea = Conversion.Val(dr["Ea"] + "");
                        obj.Pt = Conversion.Val(dr["Pt"] + "");
                        obj.bal2 = Conversion.Val(dr["bal2"] + "");
                        obj.bal3 = Conversion.Val(dr["bal3"] + "");
                        obj.IncomeReported = Conversion.Val(dr["IncomeReported"] + "");
                        obj.bal4 = Conversion.Val(dr["bal4"] + "");
                        // Text columns use the same concatenation, so a NULL comes back as an
                        // empty string rather than null.
                        obj.DedVI_Aname1 = Convert.ToString(dr["DedVI_Aname1"] + "");
                        obj.DedVI_Aname2 = Convert.ToString(dr["DedVI_Aname2"] + "");
                        obj.DedVI_Aname3 = Convert.ToString(dr["DedVI_Aname3"] + "");
                        obj.DedVI_Aname4 = Convert.ToString(dr["DedVI_Aname4"] + "");
                        obj.DedVI_Aname5 = Convert.ToString(dr["DedVI_Aname5"] + "");
                        obj.DedVI_Aname6 = Convert.ToString(dr["DedVI_Aname6"] + "");
                        obj.DedVI_Aname7 = Convert.ToString(dr["DedVI_Aname7"] + "");
                        obj.DedVI_AGramt1 = Conversion.Val(dr["DedVI_AGramt1"] + "");
                        obj.DedVI_AGramt2 = Conversion.Val(dr["DedVI_AGramt2"] + "");
                        obj.DedVI_AGramt3 = Conversion.Val(dr["DedVI_AGramt3"] + "");
                        obj.DedVI_AGramt4 = Conversion.Val(dr["DedVI_AGramt4"] + "");
                        obj.DedVI_AGramt5 = Conversion.Val(dr["DedVI_AGramt5"] + "");
                        obj.DedVI_AGramt6 = Conversion.Val(dr["DedVI_AGramt6"] + "");
                        obj.DedVI_AGramt7 = Conversion.Val(dr["DedVI_AGramt7"] + "");
                        obj.DedVI_AQuamt1 = Conversion.Val(dr["DedVI_AQuamt1"] + "");
                        obj.DedVI_AQuamt2 = Conversion.Val(dr["DedVI_AQuamt2"] + "");
                        obj.DedVI_AQuamt3 = Conversion.Val(dr["DedVI_AQuamt3"] + "");
                        obj.DedVI_AQuamt4 = Conversion.Val(dr["DedVI_AQuamt4"] + "");
                        obj.DedVI_AQuamt5 = Conversion.Val(dr["DedVI_AQuamt5"] + "");
                        obj.DedVI_AQuamt6 = Conversion.Val(dr["DedVI_AQuamt6"] + "");
                        obj.DedVI_AQuamt7 = Conversion.Val(dr["DedVI_AQuamt7"] + "");
                        obj.DedVI_Addamt1 = Conversion.Val(dr["DedVI_Addamt1"] + "");
                        obj.DedVI_Addamt2 = Conversion.Val(dr["DedVI_Addamt2"] + "");
                        obj.DedVI_Addamt3 = Conversion.Val(dr["DedVI_Addamt3"] + "");
                        obj.DedVI_Addamt4 = Conversion.Val(dr["DedVI_Addamt4"] + "");
                        obj.DedVI_Addamt5 = Conversion.Val(dr["DedVI_Addamt5"] + "");
                        obj.DedVI_Addamt6 = Conversion.Val(dr["DedVI_Addamt6"] + "");
                        obj.DedVI_Addamt7 = Conversion.Val(dr["DedVI_Addamt7"] + "");
                        obj.bal5 = Conversion.Val(dr["bal5"] + "");
                        obj.TotalIncome = Conversion.Val(dr["TotalIncome"] + "");
                        obj.Tax = Conversion.Val(dr["Tax"] + "");
                        obj.viiianame1 = Convert.ToString(dr["viiianame1"] + "");
                        obj.viiianame2 = Convert.ToString(dr["viiianame2"] + "");
                        obj.viiianame3 = Convert.ToString(dr["viiianame3"] + "");
                        obj.viiianame4 = Convert.ToString(dr["viiianame4"] + "");
                        obj.viiianame5 = Convert.ToString(dr["viiianame5"] + "");
                        obj.viiigramt1 = Conversion.Val(dr["viiigramt1"] + "");
                        obj.viiigramt2 = Conversion.Val(dr["viiigramt2"] + "");
                        obj.viiigramt3 = Conversion.Val(dr["viiigramt3"] + "");
                        obj.viiigramt4 = Conversion.Val(dr["viiigramt4"] + "");
                        obj.viiigramt5 = Conversion.Val(dr["viiigramt5"] + "");
                        obj.viiigrtot = Conversion.Val(dr["viiigrtot"] + "");
                        obj.viiiquamt1 = Conversion.Val(dr["viiiquamt1"] + "");
                        obj.viiiquamt2 = Conversion.Val(dr["viiiquamt2"] + "");
                        obj.viiiquamt3 = Conversion.Val(dr["viiiquamt3"] + "");
                        obj.viiiquamt4 = Conversion.Val(dr["viiiquamt4"] + "");
                        obj.viiiquamt5 = Conversion.Val(dr["viiiquamt5"] + "");
                        obj.viiiqutot = Conversion.Val(dr["viiiqutot"] + "");
                        obj.viiiretot = Conversion.Val(dr["viiiretot"] + "");
                        obj.sec88aname1 = Convert.ToString(dr["sec88aname1"] + "");
                        obj.sec88aname2 = Convert.ToString(dr["sec88aname2"] + "");
                        obj.sec88gramt1 = Conversion.Val(dr["sec88gramt1"] + "");
                        obj.sec88gramt2 = Conversion.Val(dr["sec88gramt2"] + "");
                        obj.sec88grtot = Conversion.Val(dr["sec88grtot"] + "");
                        obj.sec88quamt1 = Conversion.Val(dr["sec88quamt1"] + "");
                        obj.sec88quamt2 = Conversion.Val(dr["sec88quamt2"] + "");
                        obj.sec88qutot = Conversion.Val(dr["sec88qutot"] + "");
                        obj.sec88retot = Conversion.Val(dr["sec88retot"] + "");
                        obj.sec89 = Conversion.Val(dr["sec89"] + "");
                        obj.agg_reb_ref = Conversion.Val(dr["agg_reb_ref"] + "");
                        obj.tax_payable = Conversion.Val(dr["tax_payable"] + "");
                        obj.tds = Conversion.Val(dr["tds"] + "");
                        obj.tax_pay_refund = Conversion.Val(dr["tax_pay_refund"] + "");
                        obj.place = Convert.ToString(dr["place"] + "");
                        // Convert.ToDateTime(null) yields DateTime.MinValue, so a NULL dt becomes
                        // MinValue here; Save turns MinValue back into NULL.
                        obj.dt = Convert.ToDateTime((dr["dt"] == DBNull.Value) ? null : dr["dt"]);
                        obj.B88 = Conversion.Val(dr["B88"] + "");
                        obj.C88 = Conversion.Val(dr["C88"] + "");
                        obj.GrossEarning = Conversion.Val(dr["GrossEarning"] + "");
                        obj.Perks = Conversion.Val(dr["Perks"] + "");
                        obj.ProfitInLieu = Conversion.Val(dr["ProfitInLieu"] + "");
                        obj.Loss = Conversion.Val(dr["Loss"] + "");
                        obj.prk_loan_int = Conversion.Val(dr["prk_loan_int"] + "");
                        obj.prk_accomodation = Conversion.Val(dr["prk_accomodation"] + "");
                        obj.prk_car = Conversion.Val(dr["prk_car"] + "");
                        obj.Authorised = Convert.ToString(dr["Authorised"] + "");
                        obj.Designation = Convert.ToString(dr["Designation"] + "");
                        // FromDate and ToDate get the same NULL-to-MinValue mapping as dt.
                        obj.FromDate = Convert.ToDateTime((dr["FromDate"] == DBNull.Value) ? null : dr["FromDate"]);
                        obj.ToDate = Convert.ToDateTime((dr["ToDate"] == DBNull.Value) ? null : dr["ToDate"]);
                        obj.TotalTDS = Convert.ToString(dr["TotalTDS"] + "");
                        obj.Dedvi_Aname8 = Convert.ToString(dr["Dedvi_Aname8"] + "");
                        obj.Dedvi_Agramt8 = Conversion.Val(dr["Dedvi_Agramt8"] + "");
                        obj.Dedvi_Aquamt8 = Conversion.Val(dr["Dedvi_Aquamt8"] + "");
                        obj.Dedvi_AddAmt8 = Conversion.Val(dr["Dedvi_AddAmt8"] + "");
                        obj.TdsReported = Conversion.Val(dr["TdsReported"] + "");
                        obj.TdsPaidByEmpr = Conversion.Val(dr["TdsPaidByEmpr"] + "");
                        obj.SurCharge = Conversion.Val(dr["SurCharge"] + "");
                        // Convert.ToByte throws OverflowException for a value outside 0 to 255.
                        // The catch then turns the whole call into a null result, not just this
                        // field.
                        obj.form16aa = Convert.ToByte(Conversion.Val(dr["form16aa"] + ""));
                        obj.excemptamt = Conversion.Val(dr["excemptamt"] + "");
                        obj.Cess = Conversion.Val(dr["Cess"] + "");
                        obj.D88 = Conversion.Val(dr["D88"] + "");
                        obj.Exe_Name1 = Convert.ToString(dr["Exe_Name1"] + "");
                        obj.Exe_Amt1 = Conversion.Val(dr["Exe_Amt1"] + "");
                        obj.Exe_Name2 = Convert.ToString(dr["Exe_Name2"] + "");
                        obj.Exe_Amt2 = Conversion.Val(dr["Exe_Amt2"] + "");
                        obj.Exe_Name3 = Convert.ToString(dr["Exe_Name3"] + "");
                        obj.Exe_Amt3 = Conversion.Val(dr["Exe_Amt3"] + "");
                        obj.Exe_Name4 = Convert.ToString(dr["Exe_Name4"] + "");
                        obj.Exe_Amt4 = Conversion.Val(dr["Exe_Amt4"] + "");
                        obj.Exe_Name5 = Convert.ToString(dr["Exe_Name5"] + "");
                        obj.Exe_Amt5 = Conversion.Val(dr["Exe_Amt5"] + "");
                        obj.Empdesig = Convert.ToString(dr["Empdesig"] + "");
                        obj.TaxableMed = Conversion.Val(dr["TaxableMed"] + "");
                        obj.TaxableLTA = Conversion.Val(dr["TaxableLTA"] + "");
                        obj.AccomodationSalary = Conversion.Val(dr["AccomodationSalary"] + "");
                        obj.CertNo = Convert.ToInt32(Conversion.Val(dr["CertNo"] + ""));
                        obj.dedvi_aname9 = Convert.ToString(dr["dedvi_aname9"] + "");
                        obj.dedvi_agramt9 = Conversion.Val(dr["dedvi_agramt9"] + "");
                        obj.dedvi_aquamt9 = Conversion.Val(dr["dedvi_aquamt9"] + "");
                        obj.dedvi_addamt9 = Conversion.Val(dr["dedvi_addamt9"] + "");
                        obj.TaxWithPrev = Conversion.Val(dr["TaxWithPrev"] + "");
                        obj.SurchargeWithPrev = Conversion.Val(dr["SurchargeWithPrev"] + "");
                        obj.CessWithPrev = Conversion.Val(dr["CessWithPrev"] + "");
                        obj.PrevSal = Conversion.Val(dr["PrevSal"] + "");
                        obj.PrevTds = Conversion.Val(dr["PrevTds"] + "");
                        obj.dedvi_aname10 = Convert.ToString(dr["dedvi_aname10"] + "");
                        obj.dedvi_agramt10 = Conversion.Val(dr["dedvi_agramt10"] + "");
                        obj.dedvi_aquamt10 = Conversion.Val(dr["dedvi_aquamt10"] + "");
                        obj.dedvi_addamt10 = Conversion.Val(dr["dedvi_addamt10"] + "");
                        obj.dedvi_aname11 = Convert.ToString(dr["dedvi_aname11"] + "");
                        obj.dedvi_agramt11 = Conversion.Val(dr["dedvi_agramt11"] + "");
                        obj.dedvi_aquamt11 = Conversion.Val(dr["dedvi_aquamt11"] + "");
                        obj.dedvi_addamt11 = Conversion.Val(dr["dedvi_addamt11"] + "");
                        obj.dedvi_aname12 = Convert.ToString(dr["dedvi_aname12"] + "");
                        obj.dedvi_agramt12 = Conversion.Val(dr["dedvi_agramt12"] + "");
                        obj.dedvi_aquamt12 = Conversion.Val(dr["dedvi_aquamt12"] + "");
                        obj.dedvi_addamt12 = Conversion.Val(dr["dedvi_addamt12"] + "");
                        obj.amt_allowance = Conversion.Val(dr["amt_allowance"] + "");
                        obj.SignId = Convert.ToInt32(Conversion.Val(dr["SignId"] + ""));
                        obj.dedvi_aname13 = Convert.ToString(dr["dedvi_aname13"] + "");
                        obj.dedvi_agramt13 = Conversion.Val(dr["dedvi_agramt13"] + "");
                        obj.dedvi_aquamt13 = Conversion.Val(dr["dedvi_aquamt13"] + "");
                        obj.dedvi_addamt13 = Conversion.Val(dr["dedvi_addamt13"] + "");
                        obj.dedvi_aname14 = Convert.ToString(dr["dedvi_aname14"] + "");
                        obj.dedvi_agramt14 = Conversion.Val(dr["dedvi_agramt14"] + "");
                        obj.dedvi_aquamt14 = Conversion.Val(dr["dedvi_aquamt14"] + "");
                        obj.dedvi_addamt14 = Conversion.Val(dr["dedvi_addamt14"] + "");
                        obj.dedvi_aname15 = Convert.ToString(dr["dedvi_aname15"] + "");
                        obj.dedvi_agramt15 = Conversion.Val(dr["dedvi_agramt15"] + "");
                        obj.dedvi_aquamt15 = Conversion.Val(dr["dedvi_aquamt15"] + "");
                        obj.dedvi_addamt15 = Conversion.Val(dr["dedvi_addamt15"] + "");
                        obj.HRA_Exem = Conversion.Val(dr["HRA_Exem"] + "");
                        obj.LTA_Exem = Conversion.Val(dr["LTA_Exem"] + "");
                        obj.Gratuity_Exem = Conversion.Val(dr["Gratuity_Exem"] + "");
                        obj.Pension_Exem = Conversion.Val(dr["Pension_Exem"] + "");
                        obj.LeaveEnch_Exem = Conversion.Val(dr["LeaveEnch_Exem"] + "");
                        obj.sec10_OtherExem = Conversion.Val(dr["sec10_OtherExem"] + "");
                        obj.bal5_OtherGra = Conversion.Val(dr["bal5_OtherGra"] + "");
                        obj.bal5_OtherQua = Conversion.Val(dr["bal5_OtherQua"] + "");
                        obj.bal5_OtherDed = Conversion.Val(dr["bal5_OtherDed"] + "");
                        obj.OthIncomeTotal = Conversion.Val(dr["OthIncomeTotal"] + "");
                        obj.IsNew = Convert.ToByte(Conversion.Val(dr["IsNew"] + ""));
                        obj.prk_NPSPF = Conversion.Val(dr["prk_NPSPF"] + "");
                        obj.dedvi_aname16 = Convert.ToString(dr["dedvi_aname16"] + "");
                        obj.dedvi_agramt16 = Conversion.Val(dr["dedvi_agramt16"] + "");
                        obj.dedvi_aquamt16 = Conversion.Val(dr["dedvi_aquamt16"] + "");
                        obj.dedvi_addamt16 = Conversion.Val(dr["dedvi_addamt16"] + "");
                        obj.dedvi_aname17 = Convert.ToString(dr["dedvi_aname17"] + "");
                        obj.dedvi_agramt17 = Conversion.Val(dr["dedvi_agramt17"] + "");
                        obj.dedvi_aquamt17 = Conversion.Val(dr["dedvi_aquamt17"] + "");
                        obj.dedvi_addamt17 = Conversion.Val(dr["dedvi_addamt17"] + "");
                        obj.Tan = Convert.ToString(dr["Tan"] + "");
                        // Last column read; this method fills no employee details or tax regime
                        // flags, unlike GetList.
                        obj.TaxCollectedAtSourceTCS = Conversion.Val(dr["TaxCollectedAtSourceTCS"] + "");
                    }
                    // Closed as soon as reading ends; the finally block closes it again only if an
                    // exception left it open.
                    dr.Close();
                }
                // Null when no row matched, otherwise the object just filled.
                return obj;
            }
            catch (Exception ex)
            {
                Type MethodBase = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch form16.", ex, MethodBase, ExceptionHandler.ExceptionType.SpineSystemException);
                return null;
            }
            finally { if (dr != null) { if (!dr.IsClosed) dr.Close(); } }
        }

        /// <summary>
        /// Checks whether given id exists in the data base or not
        /// </summary>
        public bool CheckIfExists(int emp_code,int ForYear)
        {
            // True when at least one form16 row has this emp_code and ForYear. SELECT 1 keeps the
            // probe from fetching real columns. A failure is logged and reported as false, which
            // Save treats as no existing row.
            try
            {
                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();
                bool lblnRecordFound = false;
                sb.Append(" SELECT 1 FROM form16");
                sb.Append(" Where emp_code = ? and ForYear = ?");

                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@emp_code", OleDbType.Integer).Value = emp_code;
                mCmd1.Parameters.Add("@ForYear", OleDbType.Integer).Value = ForYear;
                mCmd1.CommandText = sb.ToString();
                // The parameters were added before the text was set; binding happens at execution,
                // so this order does not matter here.
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    // Only HasRows matters; no row is read.
                    if (dr.HasRows) lblnRecordFound = true;
                    dr.Close();
                }
                return lblnRecordFound;
            }
            catch (Exception ex)
            {
                Type MethodBase = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot check employee exist in form16.", ex, MethodBase, ExceptionHandler.ExceptionType.SpineSystemException);
                return false;
            }
            finally
            {
                // The finally block runs on every exit and resets the shared builder and parameter
                // list. That is why Save builds its SQL only after this method returns.
                if (dr != null) { if (!dr.IsClosed) { dr.Close(); } }
                sb.Clear();
                mCmd1.Parameters.Clear();
            }
        }

        /// <summary>
        /// Gets the list of items
        /// </summary>
        
        public List<Form16> GetList(StandardFilters objStandardFilters, DateTime FromDate, DateTime ToDate, List<int> lstForYear)
        {
            // Returns Form16 rows joined with each employee's empinfo and empuserlogin data,
            // narrowed by the standard filters, non-professional employees, an optional year list
            // and an optional date range. Returns null when nothing matches or on error.
            try
            {
                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();
                sb.Append(" SELECT  ");
                // form16.emp_code is qualified because the joined tables also have emp_code; the
                // reader still finds the column under the plain name emp_code.
                sb.Append(" form16.emp_code, sr_no, gross_sal, ");
                sb.Append(" sec10,bal1,std_ded,Ea, ");
                sb.Append(" Pt,bal2,bal3,IncomeReported, ");
                sb.Append(" bal4,DedVI_Aname1,DedVI_Aname2,DedVI_Aname3, ");
                sb.Append(" DedVI_Aname4,DedVI_Aname5,DedVI_Aname6,DedVI_Aname7, ");
                sb.Append(" DedVI_AGramt1,DedVI_AGramt2,DedVI_AGramt3,DedVI_AGramt4, ");
                sb.Append(" DedVI_AGramt5,DedVI_AGramt6,DedVI_AGramt7,DedVI_AQuamt1, ");
                sb.Append(" DedVI_AQuamt2,DedVI_AQuamt3,DedVI_AQuamt4,DedVI_AQuamt5, ");
                sb.Append(" DedVI_AQuamt6,DedVI_AQuamt7,DedVI_Addamt1,DedVI_Addamt2, ");
                sb.Append(" DedVI_Addamt3,DedVI_Addamt4,DedVI_Addamt5,DedVI_Addamt6, ");
                sb.Append(" DedVI_Addamt7,bal5,TotalIncome,Tax, ");
                sb.Append(" viiianame1,viiianame2,viiianame3,viiianame4, ");
                sb.Append(" viiianame5,viiigramt1,viiigramt2,viiigramt3, ");
                sb.Append(" viiigramt4,viiigramt5,viiigrtot,viiiquamt1, ");
                sb.Append(" viiiquamt2,viiiquamt3,viiiquamt4,viiiquamt5, ");
                sb.Append(" viiiqutot,viiiretot,sec88aname1,sec88aname2, ");
                sb.Append(" sec88gramt1,sec88gramt2,sec88grtot,sec88quamt1, ");
                sb.Append(" sec88quamt2,sec88qutot,sec88retot,sec89, ");
                sb.Append(" agg_reb_ref,tax_payable,tds,tax_pay_refund, ");
                sb.Append(" place,dt,B88,C88, ");
                sb.Append(" GrossEarning,Perks,ProfitInLieu,Loss, ");
                sb.Append(" prk_loan_int,prk_accomodation,prk_car,Authorised, ");
                sb.Append(" Designation,FromDate,ToDate,TotalTDS, ");
                sb.Append(" Dedvi_Aname8,Dedvi_Agramt8,Dedvi_Aquamt8,Dedvi_AddAmt8, ");
                sb.Append(" TdsReported,TdsPaidByEmpr,SurCharge,form16aa, ");
                sb.Append(" excemptamt,Cess,D88,Exe_Name1, ");
                sb.Append(" Exe_Amt1,Exe_Name2,Exe_Amt2,Exe_Name3, ");
                sb.Append(" Exe_Amt3,Exe_Name4,Exe_Amt4,Exe_Name5, ");
                sb.Append(" Exe_Amt5,Empdesig,TaxableMed,TaxableLTA, ");
                sb.Append(" AccomodationSalary,CertNo,dedvi_aname9,dedvi_agramt9, ");
                sb.Append(" dedvi_aquamt9,dedvi_addamt9,TaxWithPrev,SurchargeWithPrev, ");
                sb.Append(" CessWithPrev,PrevSal,PrevTds,dedvi_aname10, ");
                sb.Append(" dedvi_agramt10,dedvi_aquamt10,dedvi_addamt10,dedvi_aname11, ");
                sb.Append(" dedvi_agramt11,dedvi_aquamt11,dedvi_addamt11,dedvi_aname12, ");
                sb.Append(" dedvi_agramt12,dedvi_aquamt12,dedvi_addamt12,ForYear, ");
                // Employee and login columns come from the joined tables; Pan_no_new is taken from
                // empuserlogin by name.
                sb.Append(" emp_name, emp_t_code, Email, AltEmailID, empuserlogin.Pan_no_new,desig, do_birth,do_join,do_resign,do_left,sex,");
                sb.Append(" amt_allowance,SignId,dedvi_aname13,dedvi_agramt13, ");
                sb.Append(" dedvi_aquamt13,dedvi_addamt13,dedvi_aname14,dedvi_agramt14, ");
                sb.Append(" dedvi_aquamt14,dedvi_addamt14,dedvi_aname15,dedvi_agramt15, ");
                sb.Append(" dedvi_aquamt15,dedvi_addamt15,HRA_Exem,LTA_Exem, ");
                sb.Append(" Gratuity_Exem,Pension_Exem,LeaveEnch_Exem,sec10_OtherExem, ");
                sb.Append(" bal5_OtherGra,bal5_OtherQua,bal5_OtherDed, OthIncomeTotal, IsNew, prk_NPSPF, ");
                sb.Append(" dedvi_aname16,\tdedvi_agramt16,\tdedvi_aquamt16,\tdedvi_addamt16,\t");
                sb.Append(" dedvi_aname17,\tdedvi_agramt17,\tdedvi_aquamt17,\tdedvi_addamt17, Tan , ");
                // One tax regime column per year pair; each is read into objEmployee as a byte.
                sb.Append(" taxregime_2021, Taxregime_2122, ");
                sb.Append(" Taxregime_2223, Taxregime_2324 ");
                sb.Append(",Taxregime_2425 ");
                sb.Append(",TaxCollectedAtSourceTCS ");
                sb.Append(",Taxregime_2526 ");
                sb.Append(",Taxregime_2627 ");
                sb.Append(" FROM form16 ");
                // Inner joins drop any form16 row whose employee has no empinfo or no empuserlogin
                // row. More than one empuserlogin row for an employee repeats that employee's
                // form16 rows.
                sb.Append(" inner join empinfo on form16.emp_code = empinfo.emp_code ");
                sb.Append(" inner join empuserlogin on form16.emp_code = empuserlogin.emp_code ");
                // WHERE 1=1 gives every appended condition, including whatever BuildStdCondition
                // returns, a clause to attach to with AND.
                sb.Append(" WHERE 1=1");
                // Cleared before any filter adds values, so the only bound parameters are the date
                // markers below.
                mCmd1.Parameters.Clear();
                // Standard filter text is built from the filters and the session identity, with
                // empinfo as the table prefix, and spliced into the SQL as text.
                sb.Append(SpinePayFilters.BuildStdCondition(objStandardFilters, objSpineUserIdentity, "empinfo"));
                sb.Append(" AND empinfo.IsProfessional <> 'Y' ");
                // A null list means no year restriction. Otherwise the years are written into the
                // SQL as literal values rather than parameters.
                if (lstForYear != null)
                {
                    sb.Append(" AND ForYear IN (");
                    sb.Append(CsharpHelper.ConvertToCommaSeperatedString(lstForYear));
                    sb.Append(")");
                }
                // The date filter applies only when both bounds are set; MinValue in either skips
                // it and adds no parameters. When it applies, a record must start on or after
                // FromDate and end on or before ToDate.
                if ((FromDate != DateTime.MinValue) && (ToDate != DateTime.MinValue))
                {
                    sb.Append(" AND FromDate >= ? AND ToDate <= ? ");
                    mCmd1.Parameters.Add("@FromDate", OleDbType.DBDate).Value = FromDate;
                    mCmd1.Parameters.Add("@ToDate", OleDbType.DBDate).Value = ToDate;
                }
                // Reset before the query so a call with no rows returns null instead of the
                // previous list.
                objList = null;

                mCmd1.CommandText = sb.ToString();
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        objList = new List<Form16>();
                        while (dr.Read())
                        {
                            // A new object per row. Assigning it to the shared obj field is
                            // harmless because each one is added to the list before the next is
                            // made.
                            obj = new Form16();
                            obj.sr_no = Convert.ToInt32(Conversion.Val(dr["sr_no"] + ""));
                            obj.emp_code = Convert.ToInt32(Conversion.Val(dr["emp_code"] + ""));
                            obj.ForYear = Convert.ToInt32(Conversion.Val(dr["ForYear"] + ""));
                            obj.gross_sal = Conversion.Val(dr["gross_sal"] + "");
                            obj.sec10 = Conversion.Val(dr["sec10"] + "");
                            obj.bal1 = Conversion.Val(dr["bal1"] + "");
                            obj.std_ded = Conversion.Val(dr["std_ded"] + "");
                            obj.Ea = Conversion.Val(dr["Ea"] + "");
                            obj.Pt = Conversion.Val(dr["Pt"] + "");
                            obj.bal2 = Conversion.Val(dr["bal2"] + "");
                            obj.bal3 = Conversion.Val(dr["bal3"] + "");
                            obj.IncomeReported = Conversion.Val(dr["IncomeReported"] + "");
                            obj.bal4 = Conversion.Val(dr["bal4"] + "");
                            obj.DedVI_Aname1 = Convert.ToString(dr["DedVI_Aname1"] + "");
                            obj.DedVI_Aname2 = Convert.ToString(dr["DedVI_Aname2"] + "");
                            obj.DedVI_Aname3 = Convert.ToString(dr["DedVI_Aname3"] + "");
                            obj.DedVI_Aname4 = Convert.ToString(dr["DedVI_Aname4"] + "");
                            obj.DedVI_Aname5 = Convert.ToString(dr["DedVI_Aname5"] + "");
                            obj.DedVI_Aname6 = Convert.ToString(dr["DedVI_Aname6"] + "");
                            obj.DedVI_Aname7 = Convert.ToString(dr["DedVI_Aname7"] + "");
                            obj.DedVI_AGramt1 = Conversion.Val(dr["DedVI_AGramt1"] + "");
                            obj.DedVI_AGramt2 = Conversion.Val(dr["DedVI_AGramt2"] + "");
                            obj.DedVI_AGramt3 = Conversion.Val(dr["DedVI_AGramt3"] + "");
                            obj.DedVI_AGramt4 = Conversion.Val(dr["DedVI_AGramt4"] + "");
                            obj.DedVI_AGramt5 = Conversion.Val(dr["DedVI_AGramt5"] + "");
                            obj.DedVI_AGramt6 = Conversion.Val(dr["DedVI_AGramt6"] + "");
                            obj.DedVI_AGramt7 = Conversion.Val(dr["DedVI_AGramt7"] + "");
                            obj.DedVI_AQuamt1 = Conversion.Val(dr["DedVI_AQuamt1"] + "");
                            obj.DedVI_AQuamt2 = Conversion.Val(dr["DedVI_AQuamt2"] + "");
                            obj.DedVI_AQuamt3 = Conversion.Val(dr["DedVI_AQuamt3"] + "");
                            obj.DedVI_AQuamt4 = Conversion.Val(dr["DedVI_AQuamt4"] + "");
                            obj.DedVI_AQuamt5 = Conversion.Val(dr["DedVI_AQuamt5"] + "");
                            obj.DedVI_AQuamt6 = Conversion.Val(dr["DedVI_AQuamt6"] + "");
                            obj.DedVI_AQuamt7 = Conversion.Val(dr["DedVI_AQuamt7"] + "");
                            obj.DedVI_Addamt1 = Conversion.Val(dr["DedVI_Addamt1"] + "");
                            obj.DedVI_Addamt2 = Conversion.Val(dr["DedVI_Addamt2"] + "");
                            obj.DedVI_Addamt3 = Conversion.Val(dr["DedVI_Addamt3"] + "");
                            obj.DedVI_Addamt4 = Conversion.Val(dr["DedVI_Addamt4"] + "");
                            obj.DedVI_Addamt5 = Conversion.Val(dr["DedVI_Addamt5"] + "");
                            obj.DedVI_Addamt6 = Conversion.Val(dr["DedVI_Addamt6"] + "");
                            obj.DedVI_Addamt7 = Conversion.Val(dr["DedVI_Addamt7"] + "");
                            obj.bal5 = Conversion.Val(dr["bal5"] + "");
                            obj.TotalIncome = Conversion.Val(dr["TotalIncome"] + "");
                            obj.Tax = Conversion.Val(dr["Tax"] + "");
                            obj.viiianame1 = Convert.ToString(dr["viiianame1"] + "");
                            obj.viiianame2 = Convert.ToString(dr["viiianame2"] + "");
                            obj.viiianame3 = Convert.ToString(dr["viiianame3"] + "");
                            obj.viiianame4 = Convert.ToString(dr["viiianame4"] + "");
                            obj.viiianame5 = Convert.ToString(dr["viiianame5"] + "");
                            obj.viiigramt1 = Conversion.Val(dr["viiigramt1"] + "");
                            obj.viiigramt2 = Conversion.Val(dr["viiigramt2"] + "");
                            obj.viiigramt3 = Conversion.Val(dr["viiigramt3"] + "");
                            obj.viiigramt4 = Conversion.Val(dr["viiigramt4"] + "");
                            obj.viiigramt5 = Conversion.Val(dr["viiigramt5"] + "");
                            obj.viiigrtot = Conversion.Val(dr["viiigrtot"] + "");
                            obj.viiiquamt1 = Conversion.Val(dr["viiiquamt1"] + "");
                            obj.viiiquamt2 = Conversion.Val(dr["viiiquamt2"] + "");
                            obj.viiiquamt3 = Conversion.Val(dr["viiiquamt3"] + "");
                            obj.viiiquamt4 = Conversion.Val(dr["viiiquamt4"] + "");
                            obj.viiiquamt5 = Conversion.Val(dr["viiiquamt5"] + "");
                            obj.viiiqutot = Conversion.Val(dr["viiiqutot"] + "");
                            obj.viiiretot = Conversion.Val(dr["viiiretot"] + "");
                            obj.sec88aname1 = Convert.ToString(dr["sec88aname1"] + "");
                            obj.sec88aname2 = Convert.ToString(dr["sec88aname2"] + "");
                            obj.sec88gramt1 = Conversion.Val(dr["sec88gramt1"] + "");
                            obj.sec88gramt2 = Conversion.Val(dr["sec88gramt2"] + "");
                            obj.sec88grtot = Conversion.Val(dr["sec88grtot"] + "");
                            obj.sec88quamt1 = Conversion.Val(dr["sec88quamt1"] + "");
                            obj.sec88quamt2 = Conversion.Val(dr["sec88quamt2"] + "");
                            obj.sec88qutot = Conversion.Val(dr["sec88qutot"] + "");
                            obj.sec88retot = Conversion.Val(dr["sec88retot"] + "");
                            obj.sec89 = Conversion.Val(dr["sec89"] + "");
                            obj.agg_reb_ref = Conversion.Val(dr["agg_reb_ref"] + "");
                            obj.tax_payable = Conversion.Val(dr["tax_payable"] + "");
                            obj.tds = Conversion.Val(dr["tds"] + "");
                            obj.tax_pay_refund = Conversion.Val(dr["tax_pay_refund"] + "");
                            obj.place = Convert.ToString(dr["place"] + "");
                            obj.dt = Convert.ToDateTime((dr["dt"] == DBNull.Value) ? null : dr["dt"]);
                            obj.B88 = Conversion.Val(dr["B88"] + "");
                            obj.C88 = Conversion.Val(dr["C88"] + "");
                            obj.GrossEarning = Conversion.Val(dr["GrossEarning"] + "");
                            obj.Perks = Conversion.Val(dr["Perks"] + "");
                            obj.ProfitInLieu = Conversion.Val(dr["ProfitInLieu"] + "");
                            obj.Loss = Conversion.Val(dr["Loss"] + "");
                            obj.prk_loan_int = Conversion.Val(dr["prk_loan_int"] + "");
                            obj.prk_accomodation = Conversion.Val(dr["prk_accomodation"] + "");
                            obj.prk_car = Conversion.Val(dr["prk_car"] + "");
                            obj.Authorised = Convert.ToString(dr["Authorised"] + "");
                            obj.Designation = Convert.ToString(dr["Designation"] + "");
                            obj.FromDate = Convert.ToDateTime((dr["FromDate"] == DBNull.Value) ? null : dr["FromDate"]);
                            obj.ToDate = Convert.ToDateTime((dr["ToDate"] == DBNull.Value) ? null : dr["ToDate"]);
                            obj.TotalTDS = Convert.ToString(dr["TotalTDS"] + "");
                            obj.Dedvi_Aname8 = Convert.ToString(dr["Dedvi_Aname8"] + "");
                            obj.Dedvi_Agramt8 = Conversion.Val(dr["Dedvi_Agramt8"] + "");
                            obj.Dedvi_Aquamt8 = Conversion.Val(dr["Dedvi_Aquamt8"] + "");
                            obj.Dedvi_AddAmt8 = Conversion.Val(dr["Dedvi_AddAmt8"] + "");
                            obj.TdsReported = Conversion.Val(dr["TdsReported"] + "");
                            obj.TdsPaidByEmpr = Conversion.Val(dr["TdsPaidByEmpr"] + "");
                            obj.SurCharge = Conversion.Val(dr["SurCharge"] + "");
                            obj.form16aa = Convert.ToByte(Conversion.Val(dr["form16aa"] + ""));
                            obj.excemptamt = Conversion.Val(dr["excemptamt"] + "");
                            obj.Cess = Conversion.Val(dr["Cess"] + "");
                            obj.D88 = Conversion.Val(dr["D88"] + "");
                            obj.Exe_Name1 = Convert.ToString(dr["Exe_Name1"] + "");
                            obj.Exe_Amt1 = Conversion.Val(dr["Exe_Amt1"] + "");
                            obj.Exe_Name2 = Convert.ToString(dr["Exe_Name2"] + "");
                            obj.Exe_Amt2 = Conversion.Val(dr["Exe_Amt2"] + "");
                            obj.Exe_Name3 = Convert.ToString(dr["Exe_Name3"] + "");
                            obj.Exe_Amt3 = Conversion.Val(dr["Exe_Amt3"] + "");
                            obj.Exe_Name4 = Convert.ToString(dr["Exe_Name4"] + "");
                            obj.Exe_Amt4 = Conversion.Val(dr["Exe_Amt4"] + "");
                            obj.Exe_Name5 = Convert.ToString(dr["Exe_Name5"] + "");
                            obj.Exe_Amt5 = Conversion.Val(dr["Exe_Amt5"] + "");
                            obj.Empdesig = Convert.ToString(dr["Empdesig"] + "");
                            obj.TaxableMed = Conversion.Val(dr["TaxableMed"] + "");
                            obj.TaxableLTA = Conversion.Val(dr["TaxableLTA"] + "");
                            obj.AccomodationSalary = Conversion.Val(dr["AccomodationSalary"] + "");
                            obj.CertNo = Convert.ToInt32(Conversion.Val(dr["CertNo"] + ""));
                            obj.dedvi_aname9 = Convert.ToString(dr["dedvi_aname9"] + "");
                            obj.dedvi_agramt9 = Conversion.Val(dr["dedvi_agramt9"] + "");
                            obj.dedvi_aquamt9 = Conversion.Val(dr["dedvi_aquamt9"] + "");
                            obj.dedvi_addamt9 = Conversion.Val(dr["dedvi_addamt9"] + "");
                            obj.TaxWithPrev = Conversion.Val(dr["TaxWithPrev"] + "");
                            obj.SurchargeWithPrev = Conversion.Val(dr["SurchargeWithPrev"] + "");
                            obj.CessWithPrev = Conversion.Val(dr["CessWithPrev"] + "");
                            obj.PrevSal = Conversion.Val(dr["PrevSal"] + "");
                            obj.PrevTds = Conversion.Val(dr["PrevTds"] + "");
                            obj.dedvi_aname10 = Convert.ToString(dr["dedvi_aname10"] + "");
                            obj.dedvi_agramt10 = Conversion.Val(dr["dedvi_agramt10"] + "");
                            obj.dedvi_aquamt10 = Conversion.Val(dr["dedvi_aquamt10"] + "");
                            obj.dedvi_addamt10 = Conversion.Val(dr["dedvi_addamt10"] + "");
                            obj.dedvi_aname11 = Convert.ToString(dr["dedvi_aname11"] + "");
                            obj.dedvi_agramt11 = Conversion.Val(dr["dedvi_agramt11"] + "");
                            obj.dedvi_aquamt11 = Conversion.Val(dr["dedvi_aquamt11"] + "");
                            obj.dedvi_addamt11 = Conversion.Val(dr["dedvi_addamt11"] + "");
                            obj.dedvi_aname12 = Convert.ToString(dr["dedvi_aname12"] + "");
                            obj.dedvi_agramt12 = Conversion.Val(dr["dedvi_agramt12"] + "");
                            obj.dedvi_aquamt12 = Conversion.Val(dr["dedvi_aquamt12"] + "");
                            obj.dedvi_addamt12 = Conversion.Val(dr["dedvi_addamt12"] + "");
                            obj.amt_allowance = Conversion.Val(dr["amt_allowance"] + "");
                            obj.SignId = Convert.ToInt32(Conversion.Val(dr["SignId"] + ""));
                            obj.dedvi_aname13 = Convert.ToString(dr["dedvi_aname13"] + "");
                            obj.dedvi_agramt13 = Conversion.Val(dr["dedvi_agramt13"] + "");
                            obj.dedvi_aquamt13 = Conversion.Val(dr["dedvi_aquamt13"] + "");
                            obj.dedvi_addamt13 = Conversion.Val(dr["dedvi_addamt13"] + "");
                            obj.dedvi_aname14 = Convert.ToString(dr["dedvi_aname14"] + "");
                            obj.dedvi_agramt14 = Conversion.Val(dr["dedvi_agramt14"] + "");
                            obj.dedvi_aquamt14 = Conversion.Val(dr["dedvi_aquamt14"] + "");
                            obj.dedvi_addamt14 = Conversion.Val(dr["dedvi_addamt14"] + "");
                            obj.dedvi_aname15 = Convert.ToString(dr["dedvi_aname15"] + "");
                            obj.dedvi_agramt15 = Conversion.Val(dr["dedvi_agramt15"] + "");
                            obj.dedvi_aquamt15 = Conversion.Val(dr["dedvi_aquamt15"] + "");
                            obj.dedvi_addamt15 = Conversion.Val(dr["dedvi_addamt15"] + "");
                            obj.HRA_Exem = Conversion.Val(dr["HRA_Exem"] + "");
                            obj.LTA_Exem = Conversion.Val(dr["LTA_Exem"] + "");
                            obj.Gratuity_Exem = Conversion.Val(dr["Gratuity_Exem"] + "");
                            obj.Pension_Exem = Conversion.Val(dr["Pension_Exem"] + "");
                            obj.LeaveEnch_Exem = Conversion.Val(dr["LeaveEnch_Exem"] + "");
                            obj.sec10_OtherExem = Conversion.Val(dr["sec10_OtherExem"] + "");
                            obj.bal5_OtherGra = Conversion.Val(dr["bal5_OtherGra"] + "");
                            obj.bal5_OtherQua = Conversion.Val(dr["bal5_OtherQua"] + "");
                            obj.bal5_OtherDed = Conversion.Val(dr["bal5_OtherDed"] + "");
                            obj.OthIncomeTotal = Conversion.Val(dr["OthIncomeTotal"] + "");
                            obj.IsNew = Convert.ToByte(Conversion.Val(dr["IsNew"] + ""));
                            obj.prk_NPSPF = Conversion.Val(dr["prk_NPSPF"] + "");
                            // objEmployee is filled in place on the new Form16, so this relies on
                            // the Form16 constructor having created it.
                            obj.objEmployee.emp_code = Convert.ToInt32(Microsoft.VisualBasic.Conversion.Val(dr["emp_code"] + ""));
                            obj.objEmployee.emp_t_code = Convert.ToString(dr["emp_t_code"] + "");
                            obj.objEmployee.emp_name = Convert.ToString(dr["emp_name"] + "");
                            obj.objEmployee.Email = Convert.ToString(dr["Email"] + "");
                            obj.objEmployee.AltEmailID = Convert.ToString(dr["AltEmailID"] + "");
                            // The PAN column is passed through GlobalFunctions.dCodePwd with the
                            // fixed argument 27 before it is stored on the employee.
                            obj.objEmployee.Pan_no_new = GlobalFunctions.dCodePwd(Convert.ToString(dr["Pan_no_new"] + ""), 27);
                            obj.objEmployee.DesigName = Convert.ToString(dr["desig"] + "");
                            obj.objEmployee.sex = Convert.ToString(dr["sex"] + "");
                            // Employee dates are set only when present, so a NULL leaves
                            // objEmployee's own default in place rather than MinValue.
                            if (!(dr["do_left"] == DBNull.Value))
                            {
                                obj.objEmployee.do_left = Convert.ToDateTime(dr["do_left"]);
                            }
                            if (!(dr["do_join"] == DBNull.Value))
                            {
                                obj.objEmployee.do_join = Convert.ToDateTime(dr["do_join"]);
                            }
                            if (!(dr["do_resign"] == DBNull.Value))
                            {
                                obj.objEmployee.do_resign = Convert.ToDateTime(dr["do_resign"]);
                            }
                            if (!(dr["do_birth"] == DBNull.Value))
                            {
                                obj.objEmployee.do_birth = Convert.ToDateTime(dr["do_birth"]);
                            }
                            // SignId is assigned again from the same column, giving the same value
                            // it already has.
                            obj.SignId = Convert.ToInt32(Conversion.Val(dr["SignId"] + ""));
                            obj.dedvi_aname16 = Convert.ToString(dr["dedvi_aname16"] + "");
                            obj.dedvi_agramt16 = Conversion.Val(dr["dedvi_agramt16"] + "");
                            obj.dedvi_aquamt16 = Conversion.Val(dr["dedvi_aquamt16"] + "");
                            obj.dedvi_addamt16 = Conversion.Val(dr["dedvi_addamt16"] + "");
                            obj.dedvi_aname17 = Convert.ToString(dr["dedvi_aname17"] + "");
                            obj.dedvi_agramt17 = Conversion.Val(dr["dedvi_agramt17"] + "");
                            obj.dedvi_aquamt17 = Conversion.Val(dr["dedvi_aquamt17"] + "");
                            obj.dedvi_addamt17 = Conversion.Val(dr["dedvi_addamt17"] + "");
                            obj.Tan = Convert.ToString(dr["Tan"] + "");
                            // Tax regime flags go through Convert.ToByte, so a value outside 0 to
                            // 255 throws and the whole list comes back null.
                            obj.objEmployee.Taxregime_2021 = Convert.ToByte(Conversion.Val(dr["taxregime_2021"] + ""));
                            obj.objEmployee.Taxregime_2122 = Convert.ToByte(Conversion.Val(dr["Taxregime_2122"] + ""));
                            obj.objEmployee.Taxregime_2223 = Convert.ToByte(Conversion.Val(dr["Taxregime_2223"] + ""));
                            obj.objEmployee.Taxregime_2324 = Convert.ToByte(Conversion.Val(dr["Taxregime_2324"] + ""));
                            obj.objEmployee.Taxregime_2425 = Convert.ToByte(Conversion.Val(dr["Taxregime_2425"] + ""));
                            obj.TaxCollectedAtSourceTCS = Conversion.Val(dr["TaxCollectedAtSourceTCS"] + "");
                            obj.objEmployee.Taxregime_2526 = Convert.ToByte(Conversion.Val(dr["Taxregime_2526"] + ""));
                            obj.objEmployee.Taxregime_2627 = Convert.ToByte(Conversion.Val(dr["Taxregime_2627"] + ""));
                            objList.Add(obj);
                        }
                    }
                    // Closed after the loop; the finally block covers an exception thrown partway
                    // through the rows.
                    dr.Close();
                }

                // Null for no rows or a null reader, otherwise the filled list.
                return objList;
            }
            catch (Exception ex)
            {
                Type MethodBase = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch form16 list.", ex, MethodBase, ExceptionHandler.ExceptionType.SpineSystemException);
                return null;
            }
            finally { if (dr != null) { if (!dr.IsClosed) dr.Close(); } }
        }

        /// <summary>
        /// Returns one row per Form16d deposit line for the filtered employees, with the challan
        /// number and date from Form16b, the PAN from empuserlogin, and tax, surcharge and cess
        /// totals, ordered by employee name. Returns null on error or when the data set holds no
        /// table.
        /// </summary>
        public DataTable GetTaxDepositReport(StandardFilters objStandardFilters, string ChallanNo, string FromYear, string ToYear)
        {
            try
            {
                DataTable dt = null;
                DataSet ds = null;
                DBCommon.GetCommand(ref mCmd1);
                // Parameters are cleared before the optional filters add theirs, so only the
                // markers added in this method are bound.
                mCmd1.Parameters.Clear();
                sb = new StringBuilder();
                sb.Append(" select empinfo.emp_code,empinfo.emp_t_code, empinfo.emp_name, Form16b.ChallanNo, Form16b.Dt,Form16d.amt, " );
                // Cess here is Cess plus HCess, and Total adds amt, SurCharge, Cess and HCess. In
                // SQL a NULL in any of these makes that sum NULL for the row.
                sb.Append(" Form16d.SurCharge, (Form16d.Cess+Form16d.HCess) as Cess,(Form16d.amt+Form16d.SurCharge+Form16d.Cess+Form16d.HCess) as Total,Form16d.TaxIncome, Form16d.Reason, ");
                sb.Append(" empuserlogin.pan_no_new ");
                sb.Append(" FROM empinfo inner join Form16d on empinfo.emp_code = Form16d.emp_code ");
                sb.Append(" Left join TanTrans on empinfo.emp_code=TanTrans.emp_code ");
                sb.Append(" Inner join Form16b on Form16d.form16b_sr_no = Form16b.sr_no ");
                sb.Append(" Inner join user_info on empinfo.CompId=user_info.CompId ");
                sb.Append(" Inner join empuserlogin on empinfo.emp_code=empuserlogin.emp_code ");
                sb.Append(" where 1=1 ");
                sb.Append(SpinePayFilters.BuildStdCondition(objStandardFilters, objSpineUserIdentity, "empinfo"));
                // The year filter needs both strings. The value is their text joined and then
                // parsed, so FromYear "2023" and ToYear "2024" give 20232024; joined text that is
                // not an integer throws, and the method returns null.
                if (!String.IsNullOrEmpty(FromYear) && !String.IsNullOrEmpty(ToYear))
                {
                    sb.Append(" And form16b.ForFY = ? ");
                    mCmd1.Parameters.Add("@ForFY", OleDbType.Integer).Value = Convert.ToInt32(FromYear + ToYear);
                }
                // ChallanNo is optional. Its marker follows the year's in the text, and its
                // parameter is added after the year's, which positional binding requires.
                if (!String.IsNullOrEmpty(ChallanNo))
                {
                    sb.Append(" And Form16b.ChallanNo =  ? ");
                    mCmd1.Parameters.Add("@ChallanNo", OleDbType.VarChar).Value = ChallanNo;
                }
                sb.Append(" order by empinfo.emp_name asc ");
                mCmd1.CommandText = sb.ToString();
                ds = objDB.ExecDataSet(mCmd1.CommandText, mCmd1.Parameters);
                // Only the first table of the data set is returned; a null data set or one with no
                // tables gives null.
                if (ds != null) { if (ds.Tables.Count > 0) { dt = ds.Tables[0]; } }
                return dt;
            }
            catch (Exception ex)
            {
                Type MethodBase = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch Count of Tax Deposit Report.", ex, MethodBase, ExceptionHandler.ExceptionType.SpineSystemException);
                return null;
            }
        }

        /// <summary>
        /// Lists employees whose projected balance tax differs from the form16 figure tax_payable
        /// minus tds for the chosen year, with both values rendered as text and negatives shown in
        /// parentheses.
        /// </summary>
        public DataTable GetTaxComparisonReport(StandardFilters objStandardFilters, string FromYear, string ToYear)
        {
            try
            {
                DataTable dt = null;
                DataSet ds = null;
                DBCommon.GetCommand(ref mCmd1);
                mCmd1.Parameters.Clear();
                sb = new StringBuilder();
                sb.Append(" select empinfo.emp_code, empinfo.emp_name, empinfo.emp_t_code, ");
                // Each value is cast to text and compared as text with '0'. When that comparison
                // is true, the output is the absolute value in parentheses, so -1500 becomes
                // (1500); otherwise the plain text is used, so 1500 stays 1500.
                sb.Append(" iif(cast((BalanceTaxAmt) as varchar(max)) < cast((0) as varchar(max)), ");
                sb.Append(" '(' + cast(abs((BalanceTaxAmt)) as varchar(max)) + ')', ");
                sb.Append(" cast((BalanceTaxAmt) as varchar(max))) as BalanceTaxAmt, ");
                sb.Append(" iif(cast((tax_payable - tds) as varchar(max)) < cast((0) as varchar(max)) , ");
                sb.Append(" '(' + cast(abs((tax_payable - tds)) as varchar(max)) + ')', ");
                sb.Append(" cast((tax_payable - tds) as varchar(max))) as tax_pay_refund ");
                // Inner joins to taxprojection and form16 on emp_code: an employee needs a row in
                // both tables to appear at all.
                sb.Append(" from empinfo inner join taxprojection on empinfo.emp_code = taxprojection.emp_code ");
                sb.Append(" Inner join form16 on empinfo.emp_code = form16.emp_code ");
                sb.Append(" where 1=1 ");
                sb.Append(SpinePayFilters.BuildStdCondition(objStandardFilters, objSpineUserIdentity, "empinfo"));
                // Markers bind in text order, taxprojection.year2 first and then form16.Foryear,
                // matching the Add order below.
                sb.Append(" And taxprojection.year2 = ? And form16.Foryear = ? ");
                // Only mismatches are listed; employees whose projected balance equals tax_payable
                // minus tds are left out.
                sb.Append(" And BalanceTaxAmt <> (tax_payable - tds) ");
                sb.Append(" order by emp_name ");
                mCmd1.CommandText = sb.ToString();
                // year2 is ToYear with "03" appended and parsed, so ToYear "2024" gives 202403. A
                // non-numeric result throws and the method returns null.
                mCmd1.Parameters.Add("@year2", OleDbType.Integer).Value = Convert.ToInt32(ToYear + "03");
                // Foryear takes FromYear alone, so FromYear "2023" is compared with form16.Foryear
                // 2023.
                mCmd1.Parameters.Add("@Foryear", OleDbType.Integer).Value = Convert.ToInt32(FromYear);
                ds = objDB.ExecDataSet(mCmd1.CommandText, mCmd1.Parameters);
                if (ds != null) { if (ds.Tables.Count > 0) { dt = ds.Tables[0]; } }
                return dt;
            }
            catch (Exception ex)
            {
                Type MethodBase = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch Tax Comparison Report.", ex, MethodBase, ExceptionHandler.ExceptionType.SpineSystemException);
                return null;
            }
        }

        /// <summary>
        /// Sums each employee's Form16d deposits for one financial year, optionally only those
        /// deposited within a date range, and sets them beside the gross salary from form16 for the
        /// matching year. Returns null on error or when no table comes back.
        /// </summary>
        public DataTable GetIncomeTaxReport(StandardFilters objStandardFilters, string FromYear, string ToYear, Boolean chkDateRange, DateTime  FromDate, DateTime  ToDate)
        {
            try
            {
                DataTable dt = null;
                DataSet ds = null;
                DBCommon.GetCommand(ref mCmd1);
                mCmd1.Parameters.Clear();
                sb = new StringBuilder();
                sb.Append(" select empinfo.emp_code,empinfo.emp_t_code,empinfo.emp_name, ");
                sb.Append(" sum(form16d.amt) as tds,sum(form16d.SurCharge)as surcharge, ");
                sb.Append(" sum(form16d.Cess) as cess,sum(form16d.HCess) as HCess, ");
                // gross_sal falls back to 0 when the employee has no form16 row for the year;
                // variance is an empty column that the query itself never fills.
                sb.Append(" sum(form16d.TaxIncome) As TaxIncome,isnull(form16.gross_sal,0) as gross_sal,'' as variance ");
                sb.Append(" FROM form16d ");
                sb.Append(" inner join form16b on form16d.form16b_sr_no=form16b.sr_no ");
                sb.Append(" inner join empinfo on form16d.emp_code=empinfo.emp_code ");
                // The year test sits in the LEFT JOIN's ON clause, so employees with deposits but
                // no form16 row for that year still appear, with NULL form16 columns; in the WHERE
                // clause it would drop them.
                sb.Append(" left join form16 on form16d.emp_code=form16.emp_code and form16.ForYear = ? ");
                sb.Append(" where 1=1 ");
                sb.Append(" AND form16b.ForFY = ? ");
                sb.Append(SpinePayFilters.BuildStdCondition(objStandardFilters, objSpineUserIdentity, "empinfo"));
                // The LEFT JOIN's marker comes first in the text, so ForYear must be the first
                // parameter and ForFY the second. FromYear "2023" and ToYear "2024" give 2023 and
                // 20232024.
                mCmd1.Parameters.Add("@ForYear", OleDbType.Integer).Value = Convert.ToInt32(FromYear);
                mCmd1.Parameters.Add("@ForFY", OleDbType.Integer).Value = Convert.ToInt32(FromYear + ToYear);
                // Date bounds are inclusive at both ends and are added after the year parameters,
                // keeping the positional order the markers need.
                if (chkDateRange == true)
                {
                    sb.Append(" AND form16b.DepDate >= ? AND form16b.DepDate <= ? ");
                    mCmd1.Parameters.Add("@fromDepDate", OleDbType.Date).Value = FromDate;
                    mCmd1.Parameters.Add("@toDepDate", OleDbType.Date).Value = ToDate;
                }
                // form16.gross_sal is grouped so it can appear unaggregated beside the sums;
                // several form16 rows with different gross_sal for one employee and year would
                // split that employee into several rows.
                sb.Append(" group by empinfo.emp_code,empinfo.emp_t_code,empinfo.emp_name,form16.gross_sal ");
                sb.Append(" order by empinfo.emp_name ");
                mCmd1.CommandText = sb.ToString();
                ds = objDB.ExecDataSet(mCmd1.CommandText, mCmd1.Parameters);
                if (ds != null) { if (ds.Tables.Count > 0) { dt = ds.Tables[0]; } }
                return dt;
            }
            catch (Exception ex)
            {
                Type MethodBase = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch Income Tax Report.", ex, MethodBase, ExceptionHandler.ExceptionType.SpineSystemException);
                return null;
            }
        }

        /// <summary>
        /// Returns every ChallanNo in Form16b in reader order, one Form16B per row with only
        /// ChallanNo set. There is no DISTINCT, so a repeated number appears as often as it is
        /// stored. Returns null when the table is empty or on error.
        /// </summary>
        public List<Form16B> GetChallanList()
        {
            try
            {
                // These locals shadow the fields of the same names, so this method leaves the
                // shared obj and objList untouched.
                List<Form16B> objList = null;
                Form16B obj = null;
                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();
                sb.Append(" select ChallanNo from Form16b ");
                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        objList = new List<Form16B>();
                        while (dr.Read())
                        {
                            obj = new Form16B();
                            // Convert.ToString turns a NULL challan number into an empty string
                            // rather than null.
                            obj.ChallanNo = Convert.ToString(dr["ChallanNo"]);
                            objList.Add(obj);
                        }
                    }
                    dr.Close();
                }
                return objList;
            }
            catch (Exception ex)
            {
                Type MethodBase = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch ChallanNo List.", ex, MethodBase, ExceptionHandler.ExceptionType.SpineSystemException);
                return null;
            }
            finally { if (dr != null) { if (!dr.IsClosed) { dr.Close(); } } }
        }

        /// <summary>
        /// Returns, per employee, the sum of new_basic plus the expression that
        /// SalaryStructureDB.GetColForSql supplies, over AllowSal rows whose paidin lies between
        /// the two bounds inclusive and whose grade's col_mast row has taxable = 1. Returns null on
        /// error or when no table comes back.
        /// </summary>
        public DataTable GetAllownces(StandardFilters objStandardFilters, int fromMnthYear, int toMnthYear)
        {
            try
            {
                DBCommon.GetCommand(ref mCmd1);
                DataTable dt = null;
                DataSet ds = null;
                // Sets BasedOnMasterActual on the caller's filter object before BuildStdCondition
                // reads it; the change stays on that object after the call.
                objStandardFilters.BasedOnMasterActual = true;

                sb = new StringBuilder();
                sb.Append(" SELECT Allowsal.emp_code emp_code, ");
                sb.Append(" SUM( new_basic + ");
                // Whatever text GetColForSql returns is pasted after new_basic + inside the SUM,
                // so it has to be an expression that continues the addition.
                sb.Append(SalaryStructureDB.GetColForSql("a", "+", false, "AllowSal", "", true, 1));
                sb.Append(" ) allownces");
                sb.Append(" FROM Allowsal ");
                sb.Append(" INNER JOIN empinfo ON empinfo.emp_code = allowsal.emp_code ");
                // dayssal joins on both emp_code and paidin, tying each allowance row to that
                // period's grade; col_mast then joins on that GradeId.
                sb.Append(" INNER JOIN dayssal ON dayssal.emp_code = allowsal.emp_code AND dayssal.paidin = allowsal.paidin");
                sb.Append(" INNER JOIN col_mast ON col_mast.GradeId = dayssal.GradeId");
                sb.Append(" WHERE 1=1 ");
                sb.Append(SpinePayFilters.BuildStdCondition(objStandardFilters, objSpineUserIdentity, "empinfo"));
                // Both bounds are inclusive; only taxable col_mast rows let an allowance row
                // through.
                sb.Append(" AND allowsal.paidin >= ? AND allowsal.paidin <= ? AND col_mast.taxable = 1");
                sb.Append(" GROUP BY allowsal.emp_code ");

                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();
                // Both bounds go in as integers, compared directly with paidin, and in the same
                // order as their markers.
                mCmd1.Parameters.Add("@fromMnthYear", OleDbType.Integer).Value = fromMnthYear;
                mCmd1.Parameters.Add("@toMnthYear", OleDbType.Integer).Value = toMnthYear;
                ds = objDB.ExecDataSet(mCmd1.CommandText, mCmd1.Parameters);
                if (ds != null) { if (ds.Tables.Count > 0) { dt = ds.Tables[0]; } }
                return dt;
            }
            catch (Exception ex)
            {
                Type MethodBase = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch Allowances Total.", ex, MethodBase, ExceptionHandler.ExceptionType.SpineSystemException);
                return null;
            }
        }

        /// <summary>
        /// Counts form16 rows for one year and one company with IsNew = 0. Returns 0 both when
        /// there are none and when anything fails, so the two cases cannot be told apart.
        /// </summary>
        public int GetOldFormatEmpCount(StandardFilters objStandardFilters, int ForYear)
        {
            try
            {
                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();
                mCmd1.Parameters.Clear();
                int lint_empCount = 0;
                // COUNT(1) counts joined rows; the inner join to empinfo drops form16 rows with no
                // empinfo match.
                sb.Append(" SELECT COUNT(1) as Total FROM form16 ");
                sb.Append(" INNER JOIN empinfo on form16.emp_code = empinfo.emp_code ");
                sb.Append(" Where 1=1 ");
                sb.Append(" AND ForYear = ?");
                mCmd1.Parameters.Add("@ForYear", OleDbType.Integer).Value = ForYear;
                sb.Append(" AND IsNew = ? ");
                // IsNew is fixed at 0, so only rows saved with that flag off are counted.
                mCmd1.Parameters.Add("@IsNew", OleDbType.TinyInt).Value = 0;
                sb.Append(" AND compid = ? ");
                // CompId arrives as text in the filters and is parsed to an integer; text that
                // does not parse throws, and the catch returns 0.
                mCmd1.Parameters.Add("@compid", OleDbType.Integer).Value = Convert.ToInt32(objStandardFilters.CompId ?? "");
                mCmd1.CommandText = sb.ToString();
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        dr.Read();
                        // Total is read from the single aggregate row; a NULL would also come out
                        // as 0 through Val.
                        lint_empCount = Convert.ToInt32(Conversion.Val(dr["Total"] + ""));
                    }
                    dr.Close();
                }
                return lint_empCount;
            }
            catch (Exception ex)
            {
                Type MethodBase = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot check GetOldFormatEmpCount in form16.", ex, MethodBase, ExceptionHandler.ExceptionType.SpineSystemException);
                return 0;
            }
            finally
            {
                // Closes the reader and resets the shared builder and parameters on every exit, as
                // CheckIfExists does.
                if (dr != null) { if (!dr.IsClosed) dr.Close(); }
                sb.Clear();
                mCmd1.Parameters.Clear();
            }
        }

    }
}
