/*
 * Stores and loads monthly attendance records for employees in two places: the MonthlyAtten and
 * MonthlyAttenOT tables, reached through an IDatabase object built from the company's configured
 * connection string, and an attendance summary table on SQL Server, reached through a connection
 * string the caller passes in. Commands for the first use positional OleDb placeholders, so text
 * and parameter order must match exactly; the summary methods use named SqlClient parameters.
 * Save, Delete, GetItem and the GetList overloads each run alone. SaveMonthlyAtten opens a
 * transaction, runs DeleteMonthlyAtten and SaveMonthlyAttendance through ExecTrans on one shared
 * command, then commits or rolls back. The command, builder, reader and record fields are instance
 * state that each method overwrites, so their contents only last until the next call.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Text;
using Microsoft.VisualBasic;
using PelriZa;
using PelriZa.Factory;
using PelriZa.Interface;
using SpinePayCommon.BO;
using DraroTro.BO;
using DraroTro.BO.Attend;
using SylaTec;
using SpineDBHelper;

namespace DaldeNix.DAL.Attend
{
    /// <summary>
    /// Data-access object tied to one company: the constructor fixes the database connection and
    /// the user identity, and every OleDb-side method works through them, while the summary methods
    /// ignore both and open their own SqlConnection.
    /// </summary>
    public class MonthlyAttenDB
    {
        /// <summary>
        /// Passed to Type.GetType in every catch block; the resulting Type goes to
        /// ExceptionHandler.ExceptionLog with the message and the caught exception.
        /// </summary>
        private const string MYNAMESPACE = "DaldeNix.DAL.MonthlyAttenDB";
        /// <summary>
        /// Handed to SpinePayFilters.BuildStdCondition in the core GetList so that list can be
        /// narrowed for this user; no other method reads it.
        /// </summary>
        private SpineUserIdentity objSpineUserIdentity;
        /// <summary>
        /// Shared SQL text builder; each OleDb method assigns a new StringBuilder before appending,
        /// so no text carries over between calls, and the summary methods declare a local builder
        /// of the same name instead.
        /// </summary>
        StringBuilder sb = null;
        /// <summary>
        /// Created once in the constructor by SpineDatabaseFactory; ExecNonQuery, ExecReader,
        /// ExecTrans and the BeginTrans, CommitTrans and RollbackTrans calls all go through this
        /// object.
        /// </summary>
        IDatabase objDB = null;     //default DB on which project is running
        /// <summary>
        /// Command used as a holder for CommandText and Parameters, which are then passed to objDB
        /// as text plus parameter collection. OleDb binds ? placeholders by position, not by name,
        /// so every Add must follow the order in which the ? marks appear in the text.
        /// </summary>
        OleDbCommand mCmd1 = null;
        /// <summary>
        /// Reader shared by GetItem, the GetList overloads and GetMonthlyAttenOT; their finally
        /// blocks close it if an exception left it open.
        /// </summary>
        DbDataReader dr = null;
        /// <summary>
        /// Record that GetItem and the core GetList fill; GetItem resets it to null first so a
        /// query with no rows cannot return a record from an earlier call.
        /// </summary>
        MonthlyAtten obj = null;

        /// <summary>
        /// Name of the entry in the configuration file's connectionStrings section, one entry per
        /// company.
        /// </summary>
        string mCompanyCode = "";
        /// <summary>
        /// First holds the configured connection string, then the value GlobalFunctions.EncodeData
        /// returns for it; that second value goes to the factory and to DBCommon.GetMaxID.
        /// </summary>
        string mProvider = "";

        /// <summary>
        /// Database kind that GlobalFunctions.SetDatabaseType derives from the entry's
        /// providerName; it is passed to the factory together with mProvider.
        /// </summary>
        int mGDatabaseType = 0;

        /// <summary>
        /// Looks up the company entry twice, once for its connection string and once for its
        /// provider name. ConnectionStrings returns null for an unknown name, so a wrong company
        /// code throws NullReferenceException here, after mCompanyCode is set but before any other
        /// field is.
        /// </summary>
        public MonthlyAttenDB(string mCompanyCode, SpineUserIdentity objSpineUserIdentity)
        {
            this.mCompanyCode = mCompanyCode;
            mProvider = System.Configuration.ConfigurationManager.ConnectionStrings[mCompanyCode].ConnectionString;
            mGDatabaseType = GlobalFunctions.SetDatabaseType(System.Configuration.ConfigurationManager.ConnectionStrings[mCompanyCode].ProviderName);
            // The encoded value replaces the raw string in mProvider; the raw connection string is
            // not kept anywhere.
            mProvider = GlobalFunctions.EncodeData(mProvider);
            // The factory needs both the encoded string and the database type, so this has to come
            // after both are set.
            objDB = SpineDatabaseFactory.CreateFactory(mProvider, mGDatabaseType);
            this.objSpineUserIdentity = objSpineUserIdentity;
        }

        /// <summary>
        /// Inserts or updates one MonthlyAtten row outside any transaction, choosing by obj.srno: 0
        /// means insert under a newly fetched key, any other value updates the row with that srno.
        /// Returns ExecNonQuery's result, or -1 after logging when anything throws.
        /// </summary>
        public int Save(MonthlyAtten obj)
        {
            try
            {
                // DBCommon.GetCommand receives the field by ref so it can prepare or replace the
                // shared command before this call fills it.
                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();
                // This branch also decides what the last parameter means: in the insert it fills
                // the srno column, in the update it is the WHERE key.
                if (obj.srno == 0)
                {
                    // The column list has 117 names, 28 groups of four plus a final five ending in
                    // srno. The values clause has the same 117 question marks, and the parameter
                    // block adds 117 parameters in this order. Adding or removing a column means
                    // changing all three together.
                    sb.Append(" Insert into MonthlyAtten( ");
                    sb.Append(" emp_code, mnth_year, day_present, sk_leave");
                    sb.Append(", priv_leave, cas_leave, compen_leave_enjoy, compen_leave_accrued");
                    sb.Append(", OthLeave, wkly_off, paid_holiday, leave_wo_pay");
                    sb.Append(", day_absent, ot_hours, TotHrs, LateHrs");
                    sb.Append(", EarlyHrs, ExtraHrs, LateMark, Paid_Holiday_Paid");
                    sb.Append(", Wkly_Off_paid, gr_code, br_code, dept");
                    sb.Append(", not_hours, Extra_Off, WklyOffHrs, L1");
                    sb.Append(", L1_increm, L1_ench, L2, L2_increm");
                    sb.Append(", L2_ench, L3, L3_increm, L3_ench");
                    sb.Append(", L4, L4_increm, L4_ench, L5");
                    sb.Append(", L5_increm, L5_ench, ActOTHrs, EffectiveHrs");
                    sb.Append(", EffectiveHrsOT, EffectiveHrsShift, CompMinHrs, LatemarkIn");
                    sb.Append(", LatemarkOut, AF1, AT1, AF2");
                    sb.Append(", AT2, AF3, AT3, AF4");
                    sb.Append(", AT4, AF5, AT5, AF6");
                    sb.Append(", AT6, AF7, AT7, AF8");
                    sb.Append(", AT8, AF9, AT9, AF10");
                    sb.Append(", AT10, LM_PL, LM_CL, LM_SL");
                    sb.Append(", LM_OL, LM_COM, LM_L1, LM_L2");
                    sb.Append(", LM_L3, LM_L4, LM_L5, LM_LWP");
                    sb.Append(", Muster_PL, Muster_CL, Muster_SL, Muster_OL");
                    sb.Append(", Muster_COM, Muster_L1, Muster_L2, Muster_L3");
                    sb.Append(", Muster_L4, Muster_L5, Muster_LWP, Adj_PL");
                    sb.Append(", Adj_CL, Adj_SL, Adj_OL, Adj_COM");
                    sb.Append(", Adj_L1, Adj_L2, Adj_L3, Adj_L4");
                    sb.Append(", Adj_L5, Adj_LWP, Ench_PL, Ench_CL");
                    sb.Append(", Ench_SL, Ench_OL, Ench_COM, Ench_L1");
                    sb.Append(", Ench_L2, Ench_L3, Ench_L4, Ench_L5");
                    sb.Append(", Ench_LWP, BranchId, DeptId, GradeId, srno ) ");
                    // Each ? is matched to a parameter by position alone, so the grouping into
                    // fours here only mirrors the column list for reading.
                    sb.Append(" values ( ");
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
                    sb.Append(", ? , ? , ? , ? , ?  ) ");
                    // The key comes from DBCommon.GetMaxID over MonthlyAtten.srno through
                    // mProvider and is written into obj.srno before the insert runs. The caller's
                    // object keeps that key even if the insert fails, and a second Save with the
                    // same object takes the update branch.
                    obj.srno = DBCommon.GetMaxID("MonthlyAtten", "srno", mProvider);
                }
                else
                {
                    // The SET list holds 116 assignments in the insert's column order without
                    // srno, and srno moves to the WHERE clause; that is what lets one parameter
                    // list serve both statements.
                    sb.Append(" Update MonthlyAtten Set  ");
                    sb.Append(" emp_code = ?, mnth_year = ?, day_present = ?, sk_leave = ?");
                    sb.Append(", priv_leave = ?, cas_leave = ?, compen_leave_enjoy = ?, compen_leave_accrued = ?");
                    sb.Append(", OthLeave = ?, wkly_off = ?, paid_holiday = ?, leave_wo_pay = ?");
                    sb.Append(", day_absent = ?, ot_hours = ?, TotHrs = ?, LateHrs = ?");
                    sb.Append(", EarlyHrs = ?, ExtraHrs = ?, LateMark = ?, Paid_Holiday_Paid = ?");
                    sb.Append(", Wkly_Off_paid = ?, gr_code = ?, br_code = ?, dept = ?");
                    sb.Append(", not_hours = ?, Extra_Off = ?, WklyOffHrs = ?, L1 = ?");
                    sb.Append(", L1_increm = ?, L1_ench = ?, L2 = ?, L2_increm = ?");
                    sb.Append(", L2_ench = ?, L3 = ?, L3_increm = ?, L3_ench = ?");
                    sb.Append(", L4 = ?, L4_increm = ?, L4_ench = ?, L5 = ?");
                    sb.Append(", L5_increm = ?, L5_ench = ?, ActOTHrs = ?, EffectiveHrs = ?");
                    sb.Append(", EffectiveHrsOT = ?, EffectiveHrsShift = ?, CompMinHrs = ?, LatemarkIn = ?");
                    sb.Append(", LatemarkOut = ?, AF1 = ?, AT1 = ?, AF2 = ?");
                    sb.Append(", AT2 = ?, AF3 = ?, AT3 = ?, AF4 = ?");
                    sb.Append(", AT4 = ?, AF5 = ?, AT5 = ?, AF6 = ?");
                    sb.Append(", AT6 = ?, AF7 = ?, AT7 = ?, AF8 = ?");
                    sb.Append(", AT8 = ?, AF9 = ?, AT9 = ?, AF10 = ?");
                    sb.Append(", AT10 = ?, LM_PL = ?, LM_CL = ?, LM_SL = ?");
                    sb.Append(", LM_OL = ?, LM_COM = ?, LM_L1 = ?, LM_L2 = ?");
                    sb.Append(", LM_L3 = ?, LM_L4 = ?, LM_L5 = ?, LM_LWP = ?");
                    sb.Append(", Muster_PL = ?, Muster_CL = ?, Muster_SL = ?, Muster_OL = ?");
                    sb.Append(", Muster_COM = ?, Muster_L1 = ?, Muster_L2 = ?, Muster_L3 = ?");
                    sb.Append(", Muster_L4 = ?, Muster_L5 = ?, Muster_LWP = ?, Adj_PL = ?");
                    sb.Append(", Adj_CL = ?, Adj_SL = ?, Adj_OL = ?, Adj_COM = ?");
                    sb.Append(", Adj_L1 = ?, Adj_L2 = ?, Adj_L3 = ?, Adj_L4 = ?");
                    sb.Append(", Adj_L5 = ?, Adj_LWP = ?, Ench_PL = ?, Ench_CL = ?");
                    sb.Append(", Ench_SL = ?, Ench_OL = ?, Ench_COM = ?, Ench_L1 = ?");
                    sb.Append(", Ench_L2 = ?, Ench_L3 = ?, Ench_L4 = ?, Ench_L5 = ?");
                    sb.Append(", Ench_LWP = ?, BranchId = ?, DeptId = ?, GradeId = ? ");
                    sb.Append(" Where srno = ?  ");
                }
                // Parameters are cleared first so only this call's values reach ExecNonQuery,
                // whatever the command held before.
                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();
                // Types follow the column kinds: emp_code, mnth_year, BranchId, DeptId, GradeId
                // and srno go as Integer, gr_code, br_code and dept as VarChar, and every other
                // value as Decimal.
                mCmd1.Parameters.Add("@emp_code", OleDbType.Integer).Value = obj.emp_code;
                mCmd1.Parameters.Add("@mnth_year", OleDbType.Integer).Value = obj.mnth_year;
                mCmd1.Parameters.Add("@day_present", OleDbType.Decimal).Value = obj.day_present;
                mCmd1.Parameters.Add("@sk_leave", OleDbType.Decimal).Value = obj.sk_leave;
                mCmd1.Parameters.Add("@priv_leave", OleDbType.Decimal).Value = obj.priv_leave;
                mCmd1.Parameters.Add("@cas_leave", OleDbType.Decimal).Value = obj.cas_leave;
                mCmd1.Parameters.Add("@compen_leave_enjoy", OleDbType.Decimal).Value = obj.compen_leave_enjoy;
                mCmd1.Parameters.Add("@compen_leave_accrued", OleDbType.Decimal).Value = obj.compen_leave_accrued;
                mCmd1.Parameters.Add("@OthLeave", OleDbType.Decimal).Value = obj.OthLeave;
                mCmd1.Parameters.Add("@wkly_off", OleDbType.Decimal).Value = obj.wkly_off;
                mCmd1.Parameters.Add("@paid_holiday", OleDbType.Decimal).Value = obj.paid_holiday;
                mCmd1.Parameters.Add("@leave_wo_pay", OleDbType.Decimal).Value = obj.leave_wo_pay;
                mCmd1.Parameters.Add("@day_absent", OleDbType.Decimal).Value = obj.day_absent;
                mCmd1.Parameters.Add("@ot_hours", OleDbType.Decimal).Value = obj.ot_hours;
                mCmd1.Parameters.Add("@TotHrs", OleDbType.Decimal).Value = obj.TotHrs;
                mCmd1.Parameters.Add("@LateHrs", OleDbType.Decimal).Value = obj.LateHrs;
                mCmd1.Parameters.Add("@EarlyHrs", OleDbType.Decimal).Value = obj.EarlyHrs;
                mCmd1.Parameters.Add("@ExtraHrs", OleDbType.Decimal).Value = obj.ExtraHrs;
                mCmd1.Parameters.Add("@LateMark", OleDbType.Decimal).Value = obj.LateMark;
                mCmd1.Parameters.Add("@Paid_Holiday_Paid", OleDbType.Decimal).Value = obj.Paid_Holiday_Paid;
                mCmd1.Parameters.Add("@Wkly_Off_paid", OleDbType.Decimal).Value = obj.Wkly_Off_paid;
                // These three are the only text columns in the statement; they sit between
                // Wkly_Off_paid and not_hours in both the column list and this block.
                mCmd1.Parameters.Add("@gr_code", OleDbType.VarChar).Value = obj.gr_code;
                mCmd1.Parameters.Add("@br_code", OleDbType.VarChar).Value = obj.br_code;
                mCmd1.Parameters.Add("@dept", OleDbType.VarChar).Value = obj.dept;
                mCmd1.Parameters.Add("@not_hours", OleDbType.Decimal).Value = obj.not_hours;
                mCmd1.Parameters.Add("@Extra_Off", OleDbType.Decimal).Value = obj.Extra_Off;
                mCmd1.Parameters.Add("@WklyOffHrs", OleDbType.Decimal).Value = obj.WklyOffHrs;
                mCmd1.Parameters.Add("@L1", OleDbType.Decimal).Value = obj.L1;
                mCmd1.Parameters.Add("@L1_increm", OleDbType.Decimal).Value = obj.L1_increm;
                mCmd1.Parameters.Add("@L1_ench", OleDbType.Decimal).Value = obj.L1_ench;
                mCmd1.Parameters.Add("@L2", OleDbType.Decimal).Value = obj.L2;
                mCmd1.Parameters.Add("@L2_increm", OleDbType.Decimal).Value = obj.L2_increm;
                mCmd1.Parameters.Add("@L2_ench", OleDbType.Decimal).Value = obj.L2_ench;
                mCmd1.Parameters.Add("@L3", OleDbType.Decimal).Value = obj.L3;
                mCmd1.Parameters.Add("@L3_increm", OleDbType.Decimal).Value = obj.L3_increm;
                mCmd1.Parameters.Add("@L3_ench", OleDbType.Decimal).Value = obj.L3_ench;
                mCmd1.Parameters.Add("@L4", OleDbType.Decimal).Value = obj.L4;
                mCmd1.Parameters.Add("@L4_increm", OleDbType.Decimal).Value = obj.L4_increm;
                mCmd1.Parameters.Add("@L4_ench", OleDbType.Decimal).Value = obj.L4_ench;
                mCmd1.Parameters.Add("@L5", OleDbType.Decimal).Value = obj.L5;
                mCmd1.Parameters.Add("@L5_increm", OleDbType.Decimal).Value = obj.L5_increm;
                mCmd1.Parameters.Add("@L5_ench", OleDbType.Decimal).Value = obj.L5_ench;
                mCmd1.Parameters.Add("@ActOTHrs", OleDbType.Decimal).Value = obj.ActOTHrs;
                mCmd1.Parameters.Add("@EffectiveHrs", OleDbType.Decimal).Value = obj.EffectiveHrs;
                mCmd1.Parameters.Add("@EffectiveHrsOT", OleDbType.Decimal).Value = obj.EffectiveHrsOT;
                mCmd1.Parameters.Add("@EffectiveHrsShift", OleDbType.Decimal).Value = obj.EffectiveHrsShift;
                mCmd1.Parameters.Add("@CompMinHrs", OleDbType.Decimal).Value = obj.CompMinHrs;
                mCmd1.Parameters.Add("@LatemarkIn", OleDbType.Decimal).Value = obj.LatemarkIn;
                mCmd1.Parameters.Add("@LatemarkOut", OleDbType.Decimal).Value = obj.LatemarkOut;
                // AF1 to AF10 and AT1 to AT10 are added in alternating pairs, AF1, AT1, AF2, AT2
                // and so on, which is the order they have in the column list.
                mCmd1.Parameters.Add("@AF1", OleDbType.Decimal).Value = obj.AF1;
                mCmd1.Parameters.Add("@AT1", OleDbType.Decimal).Value = obj.AT1;
                mCmd1.Parameters.Add("@AF2", OleDbType.Decimal).Value = obj.AF2;
                mCmd1.Parameters.Add("@AT2", OleDbType.Decimal).Value = obj.AT2;
                mCmd1.Parameters.Add("@AF3", OleDbType.Decimal).Value = obj.AF3;
                mCmd1.Parameters.Add("@AT3", OleDbType.Decimal).Value = obj.AT3;
                mCmd1.Parameters.Add("@AF4", OleDbType.Decimal).Value = obj.AF4;
                mCmd1.Parameters.Add("@AT4", OleDbType.Decimal).Value = obj.AT4;
                mCmd1.Parameters.Add("@AF5", OleDbType.Decimal).Value = obj.AF5;
                mCmd1.Parameters.Add("@AT5", OleDbType.Decimal).Value = obj.AT5;
                mCmd1.Parameters.Add("@AF6", OleDbType.Decimal).Value = obj.AF6;
                mCmd1.Parameters.Add("@AT6", OleDbType.Decimal).Value = obj.AT6;
                mCmd1.Parameters.Add("@AF7", OleDbType.Decimal).Value = obj.AF7;
                mCmd1.Parameters.Add("@AT7", OleDbType.Decimal).Value = obj.AT7;
                mCmd1.Parameters.Add("@AF8", OleDbType.Decimal).Value = obj.AF8;
                mCmd1.Parameters.Add("@AT8", OleDbType.Decimal).Value = obj.AT8;
                mCmd1.Parameters.Add("@AF9", OleDbType.Decimal).Value = obj.AF9;
                mCmd1.Parameters.Add("@AT9", OleDbType.Decimal).Value = obj.AT9;
                mCmd1.Parameters.Add("@AF10", OleDbType.Decimal).Value = obj.AF10;
                mCmd1.Parameters.Add("@AT10", OleDbType.Decimal).Value = obj.AT10;
                // The LM_, Muster_, Adj_ and Ench_ groups each run PL, CL, SL, OL, COM, L1 to L5,
                // LWP, eleven values per group, in the same sequence as in the text.
                mCmd1.Parameters.Add("@LM_PL", OleDbType.Decimal).Value = obj.LM_PL;
                mCmd1.Parameters.Add("@LM_CL", OleDbType.Decimal).Value = obj.LM_CL;
                mCmd1.Parameters.Add("@LM_SL", OleDbType.Decimal).Value = obj.LM_SL;
                mCmd1.Parameters.Add("@LM_OL", OleDbType.Decimal).Value = obj.LM_OL;
                mCmd1.Parameters.Add("@LM_COM", OleDbType.Decimal).Value = obj.LM_COM;
                mCmd1.Parameters.Add("@LM_L1", OleDbType.Decimal).Value = obj.LM_L1;
                mCmd1.Parameters.Add("@LM_L2", OleDbType.Decimal).Value = obj.LM_L2;
                mCmd1.Parameters.Add("@LM_L3", OleDbType.Decimal).Value = obj.LM_L3;
                mCmd1.Parameters.Add("@LM_L4", OleDbType.Decimal).Value = obj.LM_L4;
                mCmd1.Parameters.Add("@LM_L5", OleDbType.Decimal).Value = obj.LM_L5;
                mCmd1.Parameters.Add("@LM_LWP", OleDbType.Decimal).Value = obj.LM_LWP;
                mCmd1.Parameters.Add("@Muster_PL", OleDbType.Decimal).Value = obj.Muster_PL;
                mCmd1.Parameters.Add("@Muster_CL", OleDbType.Decimal).Value = obj.Muster_CL;
                mCmd1.Parameters.Add("@Muster_SL", OleDbType.Decimal).Value = obj.Muster_SL;
                mCmd1.Parameters.Add("@Muster_OL", OleDbType.Decimal).Value = obj.Muster_OL;
                mCmd1.Parameters.Add("@Muster_COM", OleDbType.Decimal).Value = obj.Muster_COM;
                mCmd1.Parameters.Add("@Muster_L1", OleDbType.Decimal).Value = obj.Muster_L1;
                mCmd1.Parameters.Add("@Muster_L2", OleDbType.Decimal).Value = obj.Muster_L2;
                mCmd1.Parameters.Add("@Muster_L3", OleDbType.Decimal).Value = obj.Muster_L3;
                mCmd1.Parameters.Add("@Muster_L4", OleDbType.Decimal).Value = obj.Muster_L4;
                mCmd1.Parameters.Add("@Muster_L5", OleDbType.Decimal).Value = obj.Muster_L5;
                mCmd1.Parameters.Add("@Muster_LWP", OleDbType.Decimal).Value = obj.Muster_LWP;
                mCmd1.Parameters.Add("@Adj_PL", OleDbType.Decimal).Value = obj.Adj_PL;
                mCmd1.Parameters.Add("@Adj_CL", OleDbType.Decimal).Value = obj.Adj_CL;
                mCmd1.Parameters.Add("@Adj_SL", OleDbType.Decimal).Value = obj.Adj_SL;
                mCmd1.Parameters.Add("@Adj_OL", OleDbType.Decimal).Value = obj.Adj_OL;
                mCmd1.Parameters.Add("@Adj_COM", OleDbType.Decimal).Value = obj.Adj_COM;
                mCmd1.Parameters.Add("@Adj_L1", OleDbType.Decimal).Value = obj.Adj_L1;
                mCmd1.Parameters.Add("@Adj_L2", OleDbType.Decimal).Value = obj.Adj_L2;
                mCmd1.Parameters.Add("@Adj_L3", OleDbType.Decimal).Value = obj.Adj_L3;
                mCmd1.Parameters.Add("@Adj_L4", OleDbType.Decimal).Value = obj.Adj_L4;
                mCmd1.Parameters.Add("@Adj_L5", OleDbType.Decimal).Value = obj.Adj_L5;
                mCmd1.Parameters.Add("@Adj_LWP", OleDbType.Decimal).Value = obj.Adj_LWP;
                mCmd1.Parameters.Add("@Ench_PL", OleDbType.Decimal).Value = obj.Ench_PL;
                mCmd1.Parameters.Add("@Ench_CL", OleDbType.Decimal).Value = obj.Ench_CL;
                mCmd1.Parameters.Add("@Ench_SL", OleDbType.Decimal).Value = obj.Ench_SL;
                mCmd1.Parameters.Add("@Ench_OL", OleDbType.Decimal).Value = obj.Ench_OL;
                mCmd1.Parameters.Add("@Ench_COM", OleDbType.Decimal).Value = obj.Ench_COM;
                mCmd1.Parameters.Add("@Ench_L1", OleDbType.Decimal).Value = obj.Ench_L1;
                mCmd1.Parameters.Add("@Ench_L2", OleDbType.Decimal).Value = obj.Ench_L2;
                mCmd1.Parameters.Add("@Ench_L3", OleDbType.Decimal).Value = obj.Ench_L3;
                mCmd1.Parameters.Add("@Ench_L4", OleDbType.Decimal).Value = obj.Ench_L4;
                mCmd1.Parameters.Add("@Ench_L5", OleDbType.Decimal).Value = obj.Ench_L5;
                mCmd1.Parameters.Add("@Ench_LWP", OleDbType.Decimal).Value = obj.Ench_LWP;
                // The three Id values are integers, unlike the VarChar gr_code, br_code and dept
                // added earlier.
                mCmd1.Parameters.Add("@BranchId", OleDbType.Integer).Value = obj.BranchId;
                mCmd1.Parameters.Add("@DeptId", OleDbType.Integer).Value = obj.DeptId;
                mCmd1.Parameters.Add("@GradeId", OleDbType.Integer).Value = obj.GradeId;
                // Added last so it lines up with the final ? in either statement: the srno column
                // of the insert or the WHERE srno of the update.
                mCmd1.Parameters.Add("@srno", OleDbType.Integer).Value = obj.srno;
                // The return value of ExecNonQuery goes straight back to the caller without being
                // checked here.
                return objDB.ExecNonQuery(mCmd1.CommandText, mCmd1.Parameters);
            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown; callers only see -1, which a row count
                // cannot produce.
                Type thisType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot save MonthlyAtten.", ex, thisType);
                return -1;
            }
        }

        /// <summary>
        /// Removes the row whose srno equals obj.srno; no other field of the object is read.
        /// Returns ExecNonQuery's result, or -1 after logging when an exception is thrown.
        /// </summary>
        public int Delete(MonthlyAtten obj)
        {
            try
            {
                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();
                sb.Append(" Delete from  MonthlyAtten Where srno = ?  ");
                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();
                // The single ? in the text takes this one parameter.
                mCmd1.Parameters.Add("@srno", OleDbType.Integer).Value = obj.srno;
                return objDB.ExecNonQuery(mCmd1.CommandText, mCmd1.Parameters);
            }
            catch (Exception ex)
            {
                Type thisType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot delete MonthlyAtten.", ex, thisType);
                return -1;
            }
        }
        /// <summary>
        /// Fetches one employee's attendance for one month, matched on mnth_year and emp_code
        /// rather than srno. srno is not in the select list, so the returned object's srno is not
        /// taken from the row. Returns null when no row matches, when the reader is null, or when
        /// an exception is logged.
        /// </summary>
        public MonthlyAtten GetItem(Int32 mnth_year, Int32 emp_code)
        {
            try
            {
                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();

                sb.Append(" SELECT  ");
                sb.Append(" emp_code,mnth_year,day_present, ");
                sb.Append(" sk_leave,priv_leave,cas_leave,compen_leave_enjoy, ");
                sb.Append(" compen_leave_accrued,OthLeave,wkly_off,paid_holiday, ");
                sb.Append(" leave_wo_pay,day_absent,ot_hours,TotHrs, ");
                sb.Append(" LateHrs,EarlyHrs,ExtraHrs,LateMark, ");
                sb.Append(" Paid_Holiday_Paid,Wkly_Off_paid,gr_code,br_code, ");
                sb.Append(" dept,not_hours,Extra_Off,WklyOffHrs, ");
                sb.Append(" L1,L1_increm,L1_ench,L2, ");
                sb.Append(" L2_increm,L2_ench,L3,L3_increm, ");
                sb.Append(" L3_ench,L4,L4_increm,L4_ench, ");
                sb.Append(" L5,L5_increm,L5_ench,ActOTHrs, ");
                sb.Append(" EffectiveHrs,EffectiveHrsOT,EffectiveHrsShift,CompMinHrs, ");
                sb.Append(" LatemarkIn,LatemarkOut,AF1,AT1, ");
                sb.Append(" AF2,AT2,AF3,AT3, ");
                sb.Append(" AF4,AT4,AF5,AT5, ");
                sb.Append(" AF6,AT6,AF7,AT7, ");
                sb.Append(" AF8,AT8,AF9,AT9, ");
                sb.Append(" AF10,AT10,LM_PL,LM_CL, ");
                sb.Append(" LM_SL,LM_OL,LM_COM,LM_L1, ");
                sb.Append(" LM_L2,LM_L3,LM_L4,LM_L5, ");
                sb.Append(" LM_LWP,Muster_PL,Muster_CL,Muster_SL, ");
                sb.Append(" Muster_OL,Muster_COM,Muster_L1,Muster_L2, ");
                sb.Append(" Muster_L3,Muster_L4,Muster_L5,Muster_LWP, ");
                sb.Append(" Adj_PL,Adj_CL,Adj_SL,Adj_OL, ");
                sb.Append(" Adj_COM,Adj_L1,Adj_L2,Adj_L3, ");
                sb.Append(" Adj_L4,Adj_L5,Adj_LWP,Ench_PL, ");
                sb.Append(" Ench_CL,Ench_SL,Ench_OL,Ench_COM, ");
                sb.Append(" Ench_L1,Ench_L2,Ench_L3,Ench_L4, ");
                sb.Append(" Ench_L5,Ench_LWP,BranchId,DeptId, ");
                sb.Append(" GradeId ");

                sb.Append(" FROM MonthlyAtten ");
                // Placeholders bind in order, so mnth_year must be added before emp_code to match
                // this WHERE clause.
                sb.Append(" WHERE mnth_year = ? AND emp_code = ?  ");

                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@mnth_year", OleDbType.Integer).Value = mnth_year;
                mCmd1.Parameters.Add("@emp_code", OleDbType.Integer).Value = emp_code;
                // Reset so a record left in the field by an earlier call is never returned for a
                // query that finds nothing.
                obj = null;
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                // When ExecReader gives null, no record is built and the null obj is returned.
                if (dr != null)
                {
                    if (dr.HasRows)
                    {

                        // Only the first row is read; if several rows share the month and
                        // employee, the rest are ignored.
                        dr.Read();
                        obj = new MonthlyAtten();
                        // Conversion.Val parses the leading number of the text and returns a
                        // Double, giving 0 for an empty string, so a NULL column, whose ToString
                        // is empty, becomes 0 instead of throwing. Convert.ToInt32 then rounds
                        // that Double to the nearest integer, with halves going to the even
                        // neighbour: 2.5 gives 2 and 3.5 gives 4.
                        obj.emp_code = System.Convert.ToInt32(Conversion.Val( dr["emp_code"].ToString()));
                        obj.mnth_year = System.Convert.ToInt32(Conversion.Val( dr["mnth_year"].ToString()));
                        // Numeric columns keep the Double from Val: a stored 12.5 arrives as 12.5,
                        // and NULL arrives as 0.
                        obj.day_present = Conversion.Val(dr["day_present"].ToString());
                        obj.sk_leave = Conversion.Val(dr["sk_leave"].ToString());
                        obj.priv_leave = Conversion.Val(dr["priv_leave"].ToString());

                        obj.cas_leave = Conversion.Val(dr["cas_leave"].ToString());
                        obj.compen_leave_enjoy = Conversion.Val(dr["compen_leave_enjoy"].ToString());
                        obj.compen_leave_accrued = Conversion.Val(dr["compen_leave_accrued"].ToString());
                        obj.OthLeave = Conversion.Val(dr["OthLeave"].ToString());
                        obj.wkly_off = Conversion.Val(dr["wkly_off"].ToString());

                        obj.paid_holiday = Conversion.Val(dr["paid_holiday"].ToString());
                        obj.leave_wo_pay = Conversion.Val(dr["leave_wo_pay"].ToString());
                        obj.day_absent = Conversion.Val(dr["day_absent"].ToString());
                        obj.ot_hours = Conversion.Val(dr["ot_hours"].ToString());
                        obj.TotHrs = Conversion.Val(dr["TotHrs"].ToString());

                        obj.LateHrs = Conversion.Val(dr["LateHrs"].ToString());
                        obj.EarlyHrs = Conversion.Val(dr["EarlyHrs"].ToString());
                        obj.ExtraHrs = Conversion.Val(dr["ExtraHrs"].ToString());
                        obj.LateMark = Conversion.Val(dr["LateMark"].ToString());
                        obj.Paid_Holiday_Paid = Conversion.Val(dr["Paid_Holiday_Paid"].ToString());

                        obj.Wkly_Off_paid = Conversion.Val(dr["Wkly_Off_paid"].ToString());
                        // Text columns go through ToString, so NULL arrives as an empty string
                        // rather than null; the outer Convert.ToString returns that string
                        // unchanged.
                        obj.gr_code =System.Convert.ToString( dr["gr_code"].ToString());
                        obj.br_code = System.Convert.ToString(dr["br_code"].ToString());
                        obj.dept = System.Convert.ToString(dr["dept"].ToString());
                        obj.not_hours = Conversion.Val(dr["not_hours"].ToString());

                        obj.Extra_Off = Conversion.Val(dr["Extra_Off"].ToString());
                        obj.WklyOffHrs = Conversion.Val(dr["WklyOffHrs"].ToString());
                        obj.L1 = Conversion.Val(dr["L1"].ToString());
                        obj.L1_increm = Conversion.Val(dr["L1_increm"].ToString());
                        obj.L1_ench = Conversion.Val(dr["L1_ench"].ToString());

                        obj.L2 = Conversion.Val(dr["L2"].ToString());
                        obj.L2_increm = Conversion.Val(dr["L2_increm"].ToString());
                        obj.L2_ench = Conversion.Val(dr["L2_ench"].ToString());
                        obj.L3 = Conversion.Val(dr["L3"].ToString());
                        obj.L3_increm = Conversion.Val(dr["L3_increm"].ToString());

                        obj.L3_ench = Conversion.Val(dr["L3_ench"].ToString());
                        obj.L4 = Conversion.Val(dr["L4"].ToString());
                        obj.L4_increm = Conversion.Val(dr["L4_increm"].ToString());
                        obj.L4_ench = Conversion.Val(dr["L4_ench"].ToString());
                        obj.L5 = Conversion.Val(dr["L5"].ToString());

                        obj.L5_increm = Conversion.Val(dr["L5_increm"].ToString());
                        obj.L5_ench = Conversion.Val(dr["L5_ench"].ToString());
                        obj.ActOTHrs = Conversion.Val(dr["ActOTHrs"].ToString());
                        obj.EffectiveHrs = Conversion.Val(dr["EffectiveHrs"].ToString());
                        obj.EffectiveHrsOT = Conversion.Val(dr["EffectiveHrsOT"].ToString());

                        obj.EffectiveHrsShift = Conversion.Val(dr["EffectiveHrsShift"].ToString());
                        obj.CompMinHrs = Conversion.Val(dr["CompMinHrs"].ToString());
                        obj.LatemarkIn = Conversion.Val(dr["LatemarkIn"].ToString());
                        obj.LatemarkOut = Conversion.Val(dr["LatemarkOut"].ToString());
                        obj.AF1 = Conversion.Val(dr["AF1"].ToString());

                        obj.AT1 = Conversion.Val(dr["AT1"].ToString());
                        obj.AF2 = Conversion.Val(dr["AF2"].ToString());
                        obj.AT2 = Conversion.Val(dr["AT2"].ToString());
                        obj.AF3 = Conversion.Val(dr["AF3"].ToString());
                        obj.AT3 = Conversion.Val(dr["AT3"].ToString());

                        obj.AF4 = Conversion.Val(dr["AF4"].ToString());
                        obj.AT4 = Conversion.Val(dr["AT4"].ToString());
                        obj.AF5 = Conversion.Val(dr["AF5"].ToString());
                        obj.AT5 = Conversion.Val(dr["AT5"].ToString());
                        obj.AF6 = Conversion.Val(dr["AF6"].ToString());

                        obj.AT6 = Conversion.Val(dr["AT6"].ToString());
                        obj.AF7 = Conversion.Val(dr["AF7"].ToString());
                        obj.AT7 = Conversion.Val(dr["AT7"].ToString());
                        obj.AF8 = Conversion.Val(dr["AF8"].ToString());
                        obj.AT8 = Conversion.Val(dr["AT8"].ToString());

                        obj.AF9 = Conversion.Val(dr["AF9"].ToString());
                        obj.AT9 = Conversion.Val(dr["AT9"].ToString());
                        obj.AF10 = Conversion.Val(dr["AF10"].ToString());
                        obj.AT10 = Conversion.Val(dr["AT10"].ToString());
                        obj.LM_PL = Conversion.Val(dr["LM_PL"].ToString());

                        obj.LM_CL = Conversion.Val(dr["LM_CL"].ToString());
                        obj.LM_SL = Conversion.Val(dr["LM_SL"].ToString());
                        obj.LM_OL = Conversion.Val(dr["LM_OL"].ToString());
                        obj.LM_COM = Conversion.Val(dr["LM_COM"].ToString());
                        obj.LM_L1 = Conversion.Val(dr["LM_L1"].ToString());

                        obj.LM_L2 = Conversion.Val(dr["LM_L2"].ToString());
                        obj.LM_L3 = Conversion.Val(dr["LM_L3"].ToString());
                        obj.LM_L4 = Conversion.Val(dr["LM_L4"].ToString());
                        obj.LM_L5 = Conversion.Val(dr["LM_L5"].ToString());
                        obj.LM_LWP = Conversion.Val(dr["LM_LWP"].ToString());

                        obj.Muster_PL = Conversion.Val(dr["Muster_PL"].ToString());
                        obj.Muster_CL = Conversion.Val(dr["Muster_CL"].ToString());
                        obj.Muster_SL = Conversion.Val(dr["Muster_SL"].ToString());
                        obj.Muster_OL = Conversion.Val(dr["Muster_OL"].ToString());
                        obj.Muster_COM = Conversion.Val(dr["Muster_COM"].ToString());

                        obj.Muster_L1 = Conversion.Val(dr["Muster_L1"].ToString());
                        obj.Muster_L2 = Conversion.Val(dr["Muster_L2"].ToString());
                        obj.Muster_L3 = Conversion.Val(dr["Muster_L3"].ToString());
                        obj.Muster_L4 = Conversion.Val(dr["Muster_L4"].ToString());
                        obj.Muster_L5 = Conversion.Val(dr["Muster_L5"].ToString());

                        obj.Muster_LWP = Conversion.Val(dr["Muster_LWP"].ToString());
                        obj.Adj_PL = Conversion.Val(dr["Adj_PL"].ToString());
                        obj.Adj_CL = Conversion.Val(dr["Adj_CL"].ToString());
                        obj.Adj_SL = Conversion.Val(dr["Adj_SL"].ToString());
                        obj.Adj_OL = Conversion.Val(dr["Adj_OL"].ToString());

                        obj.Adj_COM = Conversion.Val(dr["Adj_COM"].ToString());
                        obj.Adj_L1 = Conversion.Val(dr["Adj_L1"].ToString());
                        obj.Adj_L2 = Conversion.Val(dr["Adj_L2"].ToString());
                        obj.Adj_L3 = Conversion.Val(dr["Adj_L3"].ToString());
                        obj.Adj_L4 = Conversion.Val(dr["Adj_L4"].ToString());

                        obj.Adj_L5 = Conversion.Val(dr["Adj_L5"].ToString());
                        obj.Adj_LWP = Conversion.Val(dr["Adj_LWP"].ToString());
                        obj.Ench_PL = Conversion.Val(dr["Ench_PL"].ToString());
                        obj.Ench_CL = Conversion.Val(dr["Ench_CL"].ToString());
                        obj.Ench_SL = Conversion.Val(dr["Ench_SL"].ToString());

                        obj.Ench_OL = Conversion.Val(dr["Ench_OL"].ToString());
                        obj.Ench_COM = Conversion.Val(dr["Ench_COM"].ToString());
                        obj.Ench_L1 = Conversion.Val(dr["Ench_L1"].ToString());
                        obj.Ench_L2 = Conversion.Val(dr["Ench_L2"].ToString());
                        obj.Ench_L3 = Conversion.Val(dr["Ench_L3"].ToString());

                        obj.Ench_L4 = Conversion.Val(dr["Ench_L4"].ToString());
                        obj.Ench_L5 = Conversion.Val(dr["Ench_L5"].ToString());
                        obj.Ench_LWP = Conversion.Val(dr["Ench_LWP"].ToString());
                        // The Id columns are converted like emp_code, so a NULL Id reads back as
                        // 0.
                        obj.BranchId = System.Convert.ToInt32(Conversion.Val(dr["BranchId"].ToString()));
                        obj.DeptId = System.Convert.ToInt32(Conversion.Val(dr["DeptId"].ToString()));
                        obj.GradeId = System.Convert.ToInt32(Conversion.Val(dr["GradeId"].ToString()));
                    }
                    // Closed here when the read succeeds; the finally block closes it only if an
                    // exception left it open.
                    dr.Close();
                }

                return obj;
            }
            catch (Exception ex)
            {
                // Same logging path as in Save; the caller gets null.
                Type thisType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch MonthlyAtten.", ex, thisType);
                // Null is also the no-row result, so the return value alone does not separate a
                // missing row from a failure.
                return null;
            }
            finally
            {
                // dr is the shared field, so this check also keeps a reader that is already closed
                // from being closed a second time.
                if (dr != null)
                    if (!dr.IsClosed) dr.Close();
            }
        }

        //Comman Function Used by GetList Function
        public List<MonthlyAtten> GetList(StandardFilters objStandardFilters ,int mnth_year, int batchId)
        {
            // Core list query used by the two shorter overloads: it returns each MonthlyAtten row
            // for mnth_year whose emp_code has an empinfo row, optionally narrowed to one batch,
            // with BuildStdCondition's text appended. Unlike GetItem it returns an empty list, not
            // null, when nothing matches, and null only after logging an exception.
            var lst = new List<MonthlyAtten>();
            try
            {
                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();

                sb.Append(" SELECT  ");
                // Columns that also exist on the joined tables are qualified with MonthlyAtten.,
                // and the reader still finds them by bare names such as emp_code and BranchId.
                sb.Append(" MonthlyAtten.emp_code, MonthlyAtten.mnth_year,day_present, ");
                sb.Append(" sk_leave,priv_leave,cas_leave,compen_leave_enjoy, ");
                sb.Append(" compen_leave_accrued,OthLeave,wkly_off,paid_holiday, ");
                sb.Append(" leave_wo_pay,day_absent,ot_hours,TotHrs, ");
                sb.Append(" LateHrs,EarlyHrs,ExtraHrs,LateMark, ");
                sb.Append(" Paid_Holiday_Paid,Wkly_Off_paid,MonthlyAtten.gr_code,MonthlyAtten.br_code, ");
                sb.Append(" MonthlyAtten.dept,not_hours,Extra_Off,WklyOffHrs, ");
                sb.Append(" L1,L1_increm,L1_ench,L2, ");
                sb.Append(" L2_increm,L2_ench,L3,L3_increm, ");
                sb.Append(" L3_ench,L4,L4_increm,L4_ench, ");
                sb.Append(" L5,L5_increm,L5_ench,ActOTHrs, ");
                sb.Append(" EffectiveHrs,EffectiveHrsOT,EffectiveHrsShift,CompMinHrs, ");
                sb.Append(" LatemarkIn,LatemarkOut,AF1,AT1, ");
                sb.Append(" AF2,AT2,AF3,AT3, ");
                sb.Append(" AF4,AT4,AF5,AT5, ");
                sb.Append(" AF6,AT6,AF7,AT7, ");
                sb.Append(" AF8,AT8,AF9,AT9, ");
                sb.Append(" AF10,AT10,LM_PL,LM_CL, ");
                sb.Append(" LM_SL,LM_OL,LM_COM,LM_L1, ");
                sb.Append(" LM_L2,LM_L3,LM_L4,LM_L5, ");
                sb.Append(" LM_LWP,Muster_PL,Muster_CL,Muster_SL, ");
                sb.Append(" Muster_OL,Muster_COM,Muster_L1,Muster_L2, ");
                sb.Append(" Muster_L3,Muster_L4,Muster_L5,Muster_LWP, ");
                sb.Append(" Adj_PL,Adj_CL,Adj_SL,Adj_OL, ");
                sb.Append(" Adj_COM,Adj_L1,Adj_L2,Adj_L3, ");
                sb.Append(" Adj_L4,Adj_L5,Adj_LWP,Ench_PL, ");
                sb.Append(" Ench_CL,Ench_SL,Ench_OL,Ench_COM, ");
                sb.Append(" Ench_L1,Ench_L2,Ench_L3,Ench_L4, ");
                sb.Append(" Ench_L5,Ench_LWP,MonthlyAtten.BranchId,MonthlyAtten.DeptId, ");
                sb.Append(" MonthlyAtten.GradeId ");

                sb.Append(" FROM MonthlyAtten ");
                // The inner join drops attendance rows whose emp_code is missing from empinfo and
                // lets BuildStdCondition filter on the empinfo table.
                sb.Append(" inner join empinfo on MonthlyAtten.emp_code = empinfo.emp_code  ");
                // batchId 0 means no batch filter, so neither the batch joins nor the batch
                // condition is added; any other value keeps only employees linked through
                // BatchTrans to that BatchMast row.
                if (batchId != 0)
                {
                    sb.Append(" inner join BatchTrans on MonthlyAtten.emp_code = BatchTrans.emp_code ");
                    sb.Append(" inner join BatchMast on BatchTrans.BatchId = BatchMast.BatchId ");
                }
                // Parameters are cleared before the first ? is appended, and each parameter is
                // added next to its placeholder, so they stay in text order: @mnth_year first,
                // then @batchId when present.
                mCmd1.Parameters.Clear();
                sb.Append(" WHERE MonthlyAtten.mnth_year = ? ");
                mCmd1.Parameters.Add("@mnth_year", OleDbType.Integer).Value = mnth_year;
                if (batchId != 0)
                {
                    sb.Append(" AND BatchMast.batchId = ? ");
                    mCmd1.Parameters.Add("@batchId", OleDbType.Integer).Value = batchId;
                }
                // BuildStdCondition receives the filters, the user identity and the table name
                // empinfo; its text is appended as is, after the fixed conditions and before the
                // ORDER BY. The two-argument GetList passes null filters here.
                sb.Append(SpinePayFilters.BuildStdCondition(objStandardFilters, objSpineUserIdentity, "empinfo"));
                // Rows come back grouped by GradeId and, within each grade, by emp_code.
                sb.Append(" Order by GradeId, emp_code ");

                mCmd1.CommandText = sb.ToString();
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        // A new MonthlyAtten is created for each row, because the list stores
                        // references and reusing one object would leave every entry holding the
                        // last row's values.
                        while (dr.Read())
                        {
                            obj = new MonthlyAtten();
                            // Read the same way as in GetItem: Val turns a NULL or non-numeric
                            // text into 0 before the integer rounding.
                            obj.emp_code = System.Convert.ToInt32(Conversion.Val( dr["emp_code"].ToString()));
                            obj.mnth_year = System.Convert.ToInt32(Conversion.Val(dr["mnth_year"].ToString()));
                            obj.day_present = Conversion.Val(dr["day_present"].ToString());
                            obj.sk_leave = Conversion.Val(dr["sk_leave"].ToString());
                            obj.priv_leave = Conversion.Val(dr["priv_leave"].ToString());

                            obj.cas_leave = Conversion.Val(dr["cas_leave"].ToString());
                            obj.compen_leave_enjoy = Conversion.Val(dr["compen_leave_enjoy"].ToString());
                            obj.compen_leave_accrued = Conversion.Val(dr["compen_leave_accrued"].ToString());
                            obj.OthLeave = Conversion.Val(dr["OthLeave"].ToString());
                            obj.wkly_off = Conversion.Val(dr["wkly_off"].ToString());

                            obj.paid_holiday = Conversion.Val(dr["paid_holiday"].ToString());
                            obj.leave_wo_pay = Conversion.Val(dr["leave_wo_pay"].ToString());
                            obj.day_absent = Conversion.Val(dr["day_absent"].ToString());
                            obj.ot_hours = Conversion.Val(dr["ot_hours"].ToString());
                            obj.TotHrs = Conversion.Val(dr["TotHrs"].ToString());

                            obj.LateHrs = Conversion.Val(dr["LateHrs"].ToString());
                            obj.EarlyHrs = Conversion.Val(dr["EarlyHrs"].ToString());
                            obj.ExtraHrs = Conversion.Val(dr["ExtraHrs"].ToString());
                            obj.LateMark = Conversion.Val(dr["LateMark"].ToString());
                            obj.Paid_Holiday_Paid = Conversion.Val(dr["Paid_Holiday_Paid"].ToString());

                            obj.Wkly_Off_paid = Conversion.Val(dr["Wkly_Off_paid"].ToString());
                            // NULL text columns become empty strings, as in GetItem.
                            obj.gr_code = System.Convert.ToString(dr["gr_code"].ToString());
                            obj.br_code =System.Convert.ToString( dr["br_code"].ToString());
                            obj.dept = System.Convert.ToString(dr["dept"].ToString());
                            obj.not_hours = Conversion.Val(dr["not_hours"].ToString());

                            obj.Extra_Off = Conversion.Val(dr["Extra_Off"].ToString());
                            obj.WklyOffHrs = Conversion.Val(dr["WklyOffHrs"].ToString());
                            obj.L1 = Conversion.Val(dr["L1"].ToString());
                            obj.L1_increm = Conversion.Val(dr["L1_increm"].ToString());
                            obj.L1_ench = Conversion.Val(dr["L1_ench"].ToString());

                            obj.L2 = Conversion.Val(dr["L2"].ToString());
                            obj.L2_increm = Conversion.Val(dr["L2_increm"].ToString());
                            obj.L2_ench = Conversion.Val(dr["L2_ench"].ToString());
                            obj.L3 = Conversion.Val(dr["L3"].ToString());
                            obj.L3_increm = Conversion.Val(dr["L3_increm"].ToString());

                            obj.L3_ench = Conversion.Val(dr["L3_ench"].ToString());
                            obj.L4 = Conversion.Val(dr["L4"].ToString());
                            obj.L4_increm = Conversion.Val(dr["L4_increm"].ToString());
                            obj.L4_ench = Conversion.Val(dr["L4_ench"].ToString());
                            obj.L5 = Conversion.Val(dr["L5"].ToString());

                            obj.L5_increm = Conversion.Val(dr["L5_increm"].ToString());
                            obj.L5_ench = Conversion.Val(dr["L5_ench"].ToString());
                            obj.ActOTHrs = Conversion.Val(dr["ActOTHrs"].ToString());
                            obj.EffectiveHrs = Conversion.Val(dr["EffectiveHrs"].ToString());
                            obj.EffectiveHrsOT = Conversion.Val(dr["EffectiveHrsOT"].ToString());

                            obj.EffectiveHrsShift = Conversion.Val(dr["EffectiveHrsShift"].ToString());
                            obj.CompMinHrs = Conversion.Val(dr["CompMinHrs"].ToString());
                            obj.LatemarkIn = Conversion.Val(dr["LatemarkIn"].ToString());
                            obj.LatemarkOut = Conversion.Val(dr["LatemarkOut"].ToString());
                            obj.AF1 = Conversion.Val(dr["AF1"].ToString());

                            obj.AT1 = Conversion.Val(dr["AT1"].ToString());
                            obj.AF2 = Conversion.Val(dr["AF2"].ToString());
                            obj.AT2 = Conversion.Val(dr["AT2"].ToString());
                            obj.AF3 = Conversion.Val(dr["AF3"].ToString());
                            obj.AT3 = Conversion.Val(dr["AT3"].ToString());

                            obj.AF4 = Conversion.Val(dr["AF4"].ToString());
                            obj.AT4 = Conversion.Val(dr["AT4"].ToString());
                            obj.AF5 = Conversion.Val(dr["AF5"].ToString());
                            obj.AT5 = Conversion.Val(dr["AT5"].ToString());
                            obj.AF6 = Conversion.Val(dr["AF6"].ToString());

                            obj.AT6 = Conversion.Val(dr["AT6"].ToString());
                            obj.AF7 = Conversion.Val(dr["AF7"].ToString());
                            obj.AT7 = Conversion.Val(dr["AT7"].ToString());
                            obj.AF8 = Conversion.Val(dr["AF8"].ToString());
                            obj.AT8 = Conversion.Val(dr["AT8"].ToString());

                            obj.AF9 = Conversion.Val(dr["AF9"].ToString());
                            obj.AT9 = Conversion.Val(dr["AT9"].ToString());
                            obj.AF10 = Conversion.Val(dr["AF10"].ToString());
                            obj.AT10 = Conversion.Val(dr["AT10"].ToString());
                            obj.LM_PL = Conversion.Val(dr["LM_PL"].ToString());

                            obj.LM_CL = Conversion.Val(dr["LM_CL"].ToString());
                            obj.LM_SL = Conversion.Val(dr["LM_SL"].ToString());
                            obj.LM_OL = Conversion.Val(dr["LM_OL"].ToString());
                            obj.LM_COM = Conversion.Val(dr["LM_COM"].ToString());
                            obj.LM_L1 = Conversion.Val(dr["LM_L1"].ToString());

                            obj.LM_L2 = Conversion.Val(dr["LM_L2"].ToString());
                            obj.LM_L3 = Conversion.Val(dr["LM_L3"].ToString());
                            obj.LM_L4 = Conversion.Val(dr["LM_L4"].ToString());
                            obj.LM_L5 = Conversion.Val(dr["LM_L5"].ToString());
                            obj.LM_LWP = Conversion.Val(dr["LM_LWP"].ToString());

                            obj.Muster_PL = Conversion.Val(dr["Muster_PL"].ToString());
                            obj.Muster_CL = Conversion.Val(dr["Muster_CL"].ToString());
                            obj.Muster_SL = Conversion.Val(dr["Muster_SL"].ToString());
                            obj.Muster_OL = Conversion.Val(dr["Muster_OL"].ToString());
                            obj.Muster_COM = Conversion.Val(dr["Muster_COM"].ToString());

                            obj.Muster_L1 = Conversion.Val(dr["Muster_L1"].ToString());
                            obj.Muster_L2 = Conversion.Val(dr["Muster_L2"].ToString());
                            obj.Muster_L3 = Conversion.Val(dr["Muster_L3"].ToString());
                            obj.Muster_L4 = Conversion.Val(dr["Muster_L4"].ToString());
                            obj.Muster_L5 = Conversion.Val(dr["Muster_L5"].ToString());

                            obj.Muster_LWP = Conversion.Val(dr["Muster_LWP"].ToString());
                            obj.Adj_PL = Conversion.Val(dr["Adj_PL"].ToString());
                            obj.Adj_CL = Conversion.Val(dr["Adj_CL"].ToString());
                            obj.Adj_SL = Conversion.Val(dr["Adj_SL"].ToString());
                            obj.Adj_OL = Conversion.Val(dr["Adj_OL"].ToString());

                            obj.Adj_COM = Conversion.Val(dr["Adj_COM"].ToString());
                            obj.Adj_L1 = Conversion.Val(dr["Adj_L1"].ToString());
                            obj.Adj_L2 = Conversion.Val(dr["Adj_L2"].ToString());
                            obj.Adj_L3 = Conversion.Val(dr["Adj_L3"].ToString());
                            obj.Adj_L4 = Conversion.Val(dr["Adj_L4"].ToString());

                            obj.Adj_L5 = Conversion.Val(dr["Adj_L5"].ToString());
                            obj.Adj_LWP = Conversion.Val(dr["Adj_LWP"].ToString());
                            obj.Ench_PL = Conversion.Val(dr["Ench_PL"].ToString());
                            obj.Ench_CL = Conversion.Val(dr["Ench_CL"].ToString());
                            obj.Ench_SL = Conversion.Val(dr["Ench_SL"].ToString());

                            obj.Ench_OL = Conversion.Val(dr["Ench_OL"].ToString());
                            obj.Ench_COM = Conversion.Val(dr["Ench_COM"].ToString());
                            obj.Ench_L1 = Conversion.Val(dr["Ench_L1"].ToString());
                            obj.Ench_L2 = Conversion.Val(dr["Ench_L2"].ToString());
                            obj.Ench_L3 = Conversion.Val(dr["Ench_L3"].ToString());

                            obj.Ench_L4 = Conversion.Val(dr["Ench_L4"].ToString());
                            obj.Ench_L5 = Conversion.Val(dr["Ench_L5"].ToString());
                            obj.Ench_LWP = Conversion.Val(dr["Ench_LWP"].ToString());
                            // As in GetItem, a NULL Id becomes 0 in the returned object.
                            obj.BranchId = System.Convert.ToInt32( Conversion.Val(dr["BranchId"].ToString()));
                            obj.DeptId = System.Convert.ToInt32(Conversion.Val(dr["DeptId"].ToString()));
                            obj.GradeId = System.Convert.ToInt32(Conversion.Val(dr["GradeId"].ToString()));
                            // obj is the shared field, so after the loop it still points at the
                            // last row added.
                            lst.Add(obj);
                        }
                    }
                    dr.Close();
                }

                // An empty list when ExecReader gave null or no row matched.
                return lst;
            }
            catch (Exception ex)
            {
                // The caller gets null here, which differs from the empty list returned for no
                // rows.
                Type thisType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch MonthlyAtten.", ex, thisType);
                return null;
            }
            finally
            {
                if (dr != null)
                    if (!dr.IsClosed) dr.Close();
            }
        }

        //Public functions used to Fetch List 
        //New Fn added to get All Employees List which this user can access 
        public List<MonthlyAtten> GetList(StandardFilters objStandardFilters, int mnth_year)
        {
            // Overload without a batch filter: passes batchId 0 to the core GetList. The inner
            // call catches its own exceptions and returns null, so this catch only logs anything
            // that escapes it.
            try
            {
                return GetList(objStandardFilters, mnth_year, 0);
            }
            catch (Exception ex)
            {
                Type thisType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch MonthlyAtten.", ex, thisType);
                return null;
            }
            finally
            {
                // The inner call already closed the shared reader in normal runs; the IsClosed
                // check keeps this from closing it twice.
                if (dr != null)
                    if (!dr.IsClosed) dr.Close();
            }
        }
        /// <summary>
        /// Overload for a batch without standard filters: passes null as the filters, so what
        /// BuildStdCondition appends for null decides which rows remain; batchId 0 here returns
        /// every employee's rows for the month.
        /// </summary>
        public List<MonthlyAtten> GetList(int mnth_year, int batchId)
        {
            try
            {
                return GetList(null, mnth_year, batchId);
            }
            catch (Exception ex)
            {
                Type thisType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch MonthlyAtten.", ex, thisType);
                return null;
            }
            finally
            {
                if (dr != null)
                    if (!dr.IsClosed) dr.Close();
            }
        }

        /// <summary>
        /// Reads rows of MonthlyAttenOT for a month, optionally limited to one batch, carrying
        /// srno, emp_code, mnth_year and six numeric columns. Returns null, not an empty list, when
        /// no row matches, and also after logging an exception.
        /// </summary>
        public List<MonthlyAtten> GetMonthlyAttenOT(int mnth_year, int batchId)
        {
            List<MonthlyAtten> lst = null;
            MonthlyAtten mobj = null;
            try
            {
                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();

                // Unlike the other list queries this one selects srno, so each returned object
                // carries its row key.
                sb.Append(" select MonthlyAttenOT.srno, MonthlyAttenOT.emp_code, MonthlyAttenOT.mnth_year, ");
                sb.Append(" MonthlyAttenOT.ot_hours, MonthlyAttenOT.ActOTHrs, MonthlyAttenOT.EffectiveHrsOT,  ");
                sb.Append(" MonthlyAttenOT.AT9, MonthlyAttenOT.AT10, MonthlyAttenOT.nOTHrs ");

                sb.Append(" from MonthlyAttenOT ");
                sb.Append(" inner join empinfo on MonthlyAttenOT.emp_code = empinfo.emp_code  ");
                // Batch handling matches the core GetList: 0 adds no join and no condition.
                if (batchId != 0)
                {
                    sb.Append(" inner join BatchTrans on MonthlyAttenOT.emp_code = BatchTrans.emp_code ");
                    sb.Append(" inner join BatchMast on BatchTrans.BatchId = BatchMast.BatchId ");
                }
                mCmd1.Parameters.Clear();
                sb.Append(" WHERE MonthlyAttenOT.mnth_year = ? ");
                // As in GetList, parameters are added in the same order as their placeholders.
                mCmd1.Parameters.Add("@mnth_year", OleDbType.Integer).Value = mnth_year;
                if (batchId != 0)
                {
                    sb.Append(" AND BatchMast.batchId = ? ");
                    mCmd1.Parameters.Add("@batchId", OleDbType.Integer).Value = batchId;
                }

                // No BuildStdCondition text is appended, so this list has no per-user filter; the
                // ordering matches GetList.
                sb.Append(" Order by GradeId, emp_code ");

                mCmd1.CommandText = sb.ToString();
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        // The list is created only when rows exist, so no rows and a failure both
                        // produce null.
                        lst = new List<MonthlyAtten>();
                        while (dr.Read())
                        {
                            mobj = new MonthlyAtten();
                            // Val gives 0 for a NULL key, then Convert.ToInt32 rounds as described
                            // for GetItem.
                            mobj.srno = System.Convert.ToInt32(Conversion.Val( dr["srno"].ToString()));
                            mobj.emp_code = System.Convert.ToInt32(Conversion.Val( dr["emp_code"].ToString()));
                            mobj.mnth_year = System.Convert.ToInt32(Conversion.Val(dr["mnth_year"].ToString()));

                            mobj.ot_hours = Conversion.Val(dr["ot_hours"].ToString());
                            mobj.ActOTHrs = Conversion.Val(dr["ActOTHrs"].ToString());
                            mobj.EffectiveHrsOT = Conversion.Val(dr["EffectiveHrsOT"].ToString());
                            mobj.AT9 = Conversion.Val(dr["AT9"].ToString());
                            mobj.AT10 = Conversion.Val(dr["AT10"].ToString());

                            // The nOTHrs column fills not_hours; fields that are not selected keep
                            // whatever a new MonthlyAtten holds.
                            mobj.not_hours = Conversion.Val(dr["nOTHrs"].ToString());
                            
                            lst.Add(mobj);
                        }
                    }
                    dr.Close();
                }

                return lst;
            }
            catch (Exception ex)
            {
                Type thisType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch Monthly Atten OT.", ex, thisType);
                return null;
            }
            finally
            {
                if (dr != null)
                    if (!dr.IsClosed) dr.Close();
            }
        }


        //below are Transactioned Functions

        //Transaction fn for to Delete data
        public int DeleteMonthlyAtten(Int32 mnth_year, Int32 emp_code, ref OleDbCommand mCmd1)
        {
            // Transactional delete for one employee and month: the mCmd1 parameter hides the field
            // of the same name, and SaveMonthlyAtten passes that field by ref, so both refer to
            // the command the transaction uses. ExecTrans runs the delete inside the caller's
            // transaction. Returns ExecTrans's result, or -1 after logging.
            try
            {
                sb = new StringBuilder();
                // Matching on month and employee removes every row for that pair, whatever their
                // srno.
                sb.Append(" Delete from  MonthlyAtten Where mnth_year = ?  and emp_code = ?  ");
                mCmd1.CommandText = sb.ToString();
                // Earlier parameters on the shared command are dropped so only these two bind to
                // the two ? marks.
                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@mnth_year", OleDbType.Integer).Value = mnth_year;
                mCmd1.Parameters.Add("@emp_code", OleDbType.Integer).Value = emp_code;
                return objDB.ExecTrans(mCmd1.CommandText, mCmd1.Parameters);
            }
            catch (Exception ex)
            {
                Type thisType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot delete MonthlyAtten.", ex, thisType);
                return -1;
            }
        }


        //Replaces the employee's row for the month in a single Transaction, Called by UI function
        public int SaveMonthlyAtten(MonthlyAtten ObjMonthlyAtten)
        {
            // Order matters: GetCommand prepares the field, BeginTrans opens the transaction, and
            // only then do the delete and insert run on that same command. Returns the insert's
            // result when positive, 0 after a rollback, and -1 when an exception is logged.
            try
            {
                int i = 0;
                DBCommon.GetCommand(ref mCmd1);
                objDB.BeginTrans();
                
                // The delete comes first so the month and employee pair has no row left when the
                // replacement is inserted.
                i = DeleteMonthlyAtten(ObjMonthlyAtten.mnth_year, ObjMonthlyAtten.emp_code, ref mCmd1);
                // Only a negative delete result, such as the -1 from its catch block, aborts.
                // Deleting zero rows happens on the first save for a month and leads on to the
                // insert.
                if (i < 0)
                {
                    objDB.RollbackTrans(true);
                    return 0;
                }
                // srno is set to 0 so the save inserts the replacement row after the delete above.
                // When the insert affects 0 rows, the whole replacement is rolled back and 0 is
                // returned.
                ObjMonthlyAtten.srno = 0;
                // SaveMonthlyAttendance fetches a new srno and writes it into ObjMonthlyAtten, so
                // the caller's object holds the inserted row's key.
                i = SaveMonthlyAttendance(ObjMonthlyAtten, ref mCmd1);
                
                // Commits only on a positive count; the caller then receives that count, so 1
                // means one row was inserted.
                if (i > 0)
                {
                    objDB.CommitTrans(true);
                }
                else
                {
                    objDB.RollbackTrans(true);
                    return 0;
                }
                return i;
            }
            catch (Exception ex)
            {
                Type thisType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot Save MonthlyAtten.", ex, thisType);
                // This path returns -1 to the caller, while the rollback paths above return 0.
                return -1;
            }
        }


        /// <summary>
        /// Reads summary rows from the SQL Server database named by con, not from the company
        /// database behind objDB. Each row becomes a MonthlyAtten with emp_t_code, mnth_year and
        /// the numeric columns in the select list; emp_code and the other fields are not set from
        /// the row. There is no try/catch, so connection, query and conversion errors reach the
        /// caller, while the using block still disposes the connection.
        /// </summary>
        public List<MonthlyAtten> GetMonthlyAttendanceFromSummary(Int32 mnth_year, string lstEmp_codes, string con)
        {
            SqlCommand Cmd = new SqlCommand();
            List<MonthlyAtten> lstMonthlyAtten = new List<MonthlyAtten>();
            MonthlyAtten obj = new MonthlyAtten();
            using (SqlConnection sqlCon = new SqlConnection(con))
            {
                Cmd.Connection = sqlCon;
                sqlCon.Open();
                Cmd.Parameters.Clear();
                StringBuilder sb = new StringBuilder();

                // The table name comes from SpinePayFilters.Attendence_Summary and is joined into
                // the text, because SQL parameters cannot stand in for a table name. The WHERE
                // keyword is followed by 1 = 1, so each condition below starts with AND.
                sb.Append(" select emp_t_code as emp_t_code,mnth_year as mnth_year,day_present as day_present,day_absent as day_absent, leave_wo_pay as leave_wo_pay, cas_leave as cas_leave, sk_leave as sk_leave, priv_leave as priv_leave,   compen_leave_enjoy as compen_leave_enjoy, compen_leave_accrued as compen_leave_accrued, OthLeave as OthLeave, wkly_off, paid_holiday, Wkly_Off_paid as Wkly_Off_paid,  Paid_Holiday_Paid as Paid_Holiday_Paid, Extra_Off as Extra_Off, TotHrs as TotHrs, LateHrs as LateHrs,  EarlyHrs as EarlyHrs, ExtraHrs as ExtraHrs, ot_hours, LateMark as LateMark,   WklyOffHrs, EffectiveHrsShift as EffectiveHrsShift, EffectiveHrsOT as EffectiveHrsOT,  CompMinHrs as CompMinHrs, LatemarkIn as LatemarkIn, LatemarkOut as LatemarkOut, L1 as L1, L2 as L2,  L3 as L3, L4 as L4, L5 as L5 from dbo." + SpinePayFilters.Attendence_Summary + " WHERE  ");
      
                // With 1 = 1 in place, the text stays valid whether both filters below are added,
                // only one is added, or neither is.
                sb.Append(" 1 = 1 ");
                // A mnth_year of 0 or less drops the month filter, so rows for every month come
                // back.
                if (mnth_year > 0)
                {
                    sb.Append(" AND mnth_year = @mnth_year ");
                    Cmd.Parameters.Add("@mnth_year", SqlDbType.Int).Value = mnth_year;
                }
                // A null, empty or blank lstEmp_codes adds no employee filter. Otherwise the
                // string is split on commas and each code gets its own parameter: "E1, 'E2'" gives
                // @emp_t_code0 = E1, @emp_t_code1 = E2 and the clause AND emp_t_code In
                // (@emp_t_code0,@emp_t_code1).
                if (!string.IsNullOrWhiteSpace(lstEmp_codes))
                {
                    string[] empCodes = lstEmp_codes.Split(',');
                    List<string> paramNames = new List<string>();
                    for (int k = 0; k < empCodes.Length; k++)
                    {
                        string paramName = "@emp_t_code" + k;
                        paramNames.Add(paramName);
                        // Spaces are trimmed before quotes, so a quoted code with surrounding
                        // spaces still loses its quotes; an empty piece from a doubled comma
                        // becomes an empty-string parameter that only matches empty codes.
                        Cmd.Parameters.Add(paramName, SqlDbType.VarChar).Value = empCodes[k].Trim().Trim('\'');
                    }
                    sb.Append(" AND emp_t_code In (" + string.Join(",", paramNames) + ") ");
                }
                Cmd.CommandText = sb.ToString();
                // This local dr hides the dr field, so the shared reader used by the OleDb methods
                // is left untouched.
                SqlDataReader dr = Cmd.ExecuteReader();
                if (dr != null)
                {

                    if (dr.HasRows)
                    {
                        while (dr.Read())
                        {
                            obj = new MonthlyAtten();
                            // Convert.ToString returns an empty string for DBNull, so a NULL
                            // emp_t_code does not throw.
                            obj.emp_t_code = System.Convert.ToString(dr["emp_t_code"]);
                            obj.mnth_year = System.Convert.ToInt32(dr["mnth_year"]);
                            obj.day_present = System.Convert.ToDouble(dr["day_present"]);
                            obj.day_absent = System.Convert.ToDouble(dr["day_absent"]);
                            obj.leave_wo_pay = System.Convert.ToDouble(dr["leave_wo_pay"]);
                            obj.cas_leave = System.Convert.ToDouble(dr["cas_leave"]);
                            obj.sk_leave = System.Convert.ToDouble(dr["sk_leave"]);

                            obj.sk_leave = System.Convert.ToDouble(dr["sk_leave"]);
                            obj.priv_leave = System.Convert.ToDouble(dr["priv_leave"]);
                            obj.compen_leave_enjoy = System.Convert.ToDouble(dr["compen_leave_enjoy"]);
                            obj.compen_leave_accrued = System.Convert.ToDouble(dr["compen_leave_accrued"]);
                            obj.OthLeave = System.Convert.ToDouble(dr["OthLeave"]);
                            obj.wkly_off = System.Convert.ToDouble(dr["wkly_off"]);
                            obj.paid_holiday = System.Convert.ToDouble(dr["paid_holiday"]);

                            obj.Wkly_Off_paid = System.Convert.ToDouble(dr["Wkly_Off_paid"]);
                            obj.Paid_Holiday_Paid = System.Convert.ToDouble(dr["Paid_Holiday_Paid"]);
                            obj.Extra_Off = System.Convert.ToDouble(dr["Extra_Off"]);
                            obj.TotHrs = System.Convert.ToDouble(dr["TotHrs"]);
                            obj.LateHrs = System.Convert.ToDouble(dr["LateHrs"]);
                            obj.EarlyHrs = System.Convert.ToDouble(dr["EarlyHrs"]);
                            obj.ExtraHrs = System.Convert.ToDouble(dr["ExtraHrs"]);
                            obj.ot_hours = System.Convert.ToDouble(dr["ot_hours"]);
                            obj.LateMark = System.Convert.ToDouble(dr["LateMark"]);
                            obj.WklyOffHrs = System.Convert.ToDouble(dr["WklyOffHrs"]);
                            obj.EffectiveHrsShift = System.Convert.ToDouble(dr["EffectiveHrsShift"]);

                            obj.EffectiveHrsOT = System.Convert.ToDouble(dr["EffectiveHrsOT"]);
                            obj.CompMinHrs = System.Convert.ToDouble(dr["CompMinHrs"]);
                            obj.LatemarkIn = System.Convert.ToDouble(dr["LatemarkIn"]);
                            obj.LatemarkOut = System.Convert.ToDouble(dr["LatemarkOut"]);
                            obj.L1 = System.Convert.ToDouble(dr["L1"]);
                            obj.L2 = System.Convert.ToDouble(dr["L2"]);
                            obj.L3 = System.Convert.ToDouble(dr["L3"]);
                            obj.L4 = System.Convert.ToDouble(dr["L4"]);
                            obj.L5 = System.Convert.ToDouble(dr["L5"]);
                            lstMonthlyAtten.Add(obj);
                        }
                    }
                    dr.Close();
                }
            }
            // An empty list when no row matched the filters.
            return lstMonthlyAtten;
        }

        /// <summary>
        /// Marks one employee's summary row for a month with TrfFlag = 1 and an empty ErrMsg, on
        /// the SQL Server database named by con. Returns the row count from ExecuteNonQuery, so 0
        /// means no row matched that month and code. Exceptions are not caught.
        /// </summary>
        public int UpdateTRFlagMonthlyAttenSummary(Int32 mnth_year, string emp_t_code, string con)
        {
            int i = 0;
            SqlCommand Cmd = new SqlCommand();
            List<MonthlyAtten> lstMonthlyAtten = new List<MonthlyAtten>();
            MonthlyAtten obj = new MonthlyAtten();
            using (SqlConnection sqlCon = new SqlConnection(con))
            {
                Cmd.Connection = sqlCon;
                sqlCon.Open();
                StringBuilder sb = new StringBuilder();
                // The table name is joined into the text for the same reason as in
                // GetMonthlyAttendanceFromSummary; the month and code go as parameters, with
                // @emp_code carrying the emp_t_code value.
                sb.Append(" Update dbo." + SpinePayFilters.Attendence_Summary + " SET TrfFlag = 1, ErrMsg = '' Where mnth_year = @mnth_year AND emp_t_code =  @emp_code");
                Cmd.CommandText = sb.ToString();
                Cmd.Parameters.Clear();
                Cmd.Parameters.Add("@mnth_year", SqlDbType.Int).Value = mnth_year;
                Cmd.Parameters.Add("@emp_code", SqlDbType.VarChar).Value = emp_t_code;
                // The connection opened above is disposed when the using block ends, after this
                // count is stored in i.
                i = Cmd.ExecuteNonQuery();
            }
            return i;
        }

        /// <summary>
        /// Counterpart of UpdateTRFlagMonthlyAttenSummary: sets TrfFlag back to 0 and stores ErrMsg
        /// for the row matching the month and emp_t_code. Returns the affected row count, and
        /// exceptions reach the caller.
        /// </summary>
        public int UpdateErrMsgMonthlyAttenSummary(Int32 mnth_year, string emp_t_code, string ErrMsg, string con)
        {
            int i = 0;
            SqlCommand Cmd = new SqlCommand();
            List<MonthlyAtten> lstMonthlyAtten = new List<MonthlyAtten>();
            MonthlyAtten obj = new MonthlyAtten();
            using (SqlConnection sqlCon = new SqlConnection(con))
            {
                Cmd.Connection = sqlCon;
                sqlCon.Open();
                StringBuilder sb = new StringBuilder();
                // The message goes in as the parameter @ErrMsg, while the table name is joined
                // into the text as in the other summary methods.
                sb.Append(" Update dbo." + SpinePayFilters.Attendence_Summary + " SET TrfFlag = 0, ErrMsg = @ErrMsg Where mnth_year = @mnth_year AND emp_t_code =  @emp_code");
                Cmd.CommandText = sb.ToString();
                Cmd.Parameters.Clear();
                // SqlClient binds parameters by name, so unlike the OleDb commands these Add calls
                // do not have to follow the order of the text.
                Cmd.Parameters.Add("@ErrMsg", SqlDbType.VarChar).Value = ErrMsg;
                Cmd.Parameters.Add("@mnth_year", SqlDbType.Int).Value = mnth_year;
                Cmd.Parameters.Add("@emp_code", SqlDbType.VarChar).Value = emp_t_code;
                i = Cmd.ExecuteNonQuery();
            }
            return i;
        }

        //Transaction fn to Save single Record 
        public int SaveMonthlyAttendance(MonthlyAtten obj, ref OleDbCommand mCmd1)
        {
            // Transactional twin of Save: the same statements and the same 117 parameters in the
            // same order, but it fills the command the caller passes in, whose parameter name
            // hides the field, and runs it through ExecTrans so it joins the open transaction.
            // Returns ExecTrans's result, or -1 after logging.
            try
            {
                sb = new StringBuilder();
                // SaveMonthlyAtten sets srno to 0 before calling, so that path always takes this
                // insert branch.
                if (obj.srno == 0)
                {
                    // Column list, values clause and parameter block must stay aligned exactly as
                    // in Save, with 117 entries each and srno last.
                    sb.Append(" Insert into MonthlyAtten( ");
                    sb.Append(" emp_code, mnth_year, day_present, sk_leave");
                    sb.Append(", priv_leave, cas_leave, compen_leave_enjoy, compen_leave_accrued");
                    sb.Append(", OthLeave, wkly_off, paid_holiday, leave_wo_pay");
                    sb.Append(", day_absent, ot_hours, TotHrs, LateHrs");
                    sb.Append(", EarlyHrs, ExtraHrs, LateMark, Paid_Holiday_Paid");
                    sb.Append(", Wkly_Off_paid, gr_code, br_code, dept");
                    sb.Append(", not_hours, Extra_Off, WklyOffHrs, L1");
                    sb.Append(", L1_increm, L1_ench, L2, L2_increm");
                    sb.Append(", L2_ench, L3, L3_increm, L3_ench");
                    sb.Append(", L4, L4_increm, L4_ench, L5");
                    sb.Append(", L5_increm, L5_ench, ActOTHrs, EffectiveHrs");
                    sb.Append(", EffectiveHrsOT, EffectiveHrsShift, CompMinHrs, LatemarkIn");
                    sb.Append(", LatemarkOut, AF1, AT1, AF2");
                    sb.Append(", AT2, AF3, AT3, AF4");
                    sb.Append(", AT4, AF5, AT5, AF6");
                    sb.Append(", AT6, AF7, AT7, AF8");
                    sb.Append(", AT8, AF9, AT9, AF10");
                    sb.Append(", AT10, LM_PL, LM_CL, LM_SL");
                    sb.Append(", LM_OL, LM_COM, LM_L1, LM_L2");
                    sb.Append(", LM_L3, LM_L4, LM_L5, LM_LWP");
                    sb.Append(", Muster_PL, Muster_CL, Muster_SL, Muster_OL");
                    sb.Append(", Muster_COM, Muster_L1, Muster_L2, Muster_L3");
                    sb.Append(", Muster_L4, Muster_L5, Muster_LWP, Adj_PL");
                    sb.Append(", Adj_CL, Adj_SL, Adj_OL, Adj_COM");
                    sb.Append(", Adj_L1, Adj_L2, Adj_L3, Adj_L4");
                    sb.Append(", Adj_L5, Adj_LWP, Ench_PL, Ench_CL");
                    sb.Append(", Ench_SL, Ench_OL, Ench_COM, Ench_L1");
                    sb.Append(", Ench_L2, Ench_L3, Ench_L4, Ench_L5");
                    sb.Append(", Ench_LWP, BranchId, DeptId, GradeId, srno ) ");
                    sb.Append(" values ( ");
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
                    sb.Append(", ? , ? , ? , ? , ?  ) ");
                    // GetMaxID takes mProvider rather than the transaction's command. The key is
                    // copied into obj.srno before ExecTrans runs, so after a rollback the caller's
                    // object still holds it.
                    obj.srno = DBCommon.GetMaxID("MonthlyAtten", "srno", mProvider);
                }
                else
                {
                    // Reached only when a caller passes a non-zero srno; the WHERE srno
                    // placeholder takes the last parameter.
                    sb.Append(" Update MonthlyAtten Set  ");
                    sb.Append(" emp_code = ?, mnth_year = ?, day_present = ?, sk_leave = ?");
                    sb.Append(", priv_leave = ?, cas_leave = ?, compen_leave_enjoy = ?, compen_leave_accrued = ?");
                    sb.Append(", OthLeave = ?, wkly_off = ?, paid_holiday = ?, leave_wo_pay = ?");
                    sb.Append(", day_absent = ?, ot_hours = ?, TotHrs = ?, LateHrs = ?");
                    sb.Append(", EarlyHrs = ?, ExtraHrs = ?, LateMark = ?, Paid_Holiday_Paid = ?");
                    sb.Append(", Wkly_Off_paid = ?, gr_code = ?, br_code = ?, dept = ?");
                    sb.Append(", not_hours = ?, Extra_Off = ?, WklyOffHrs = ?, L1 = ?");
                    sb.Append(", L1_increm = ?, L1_ench = ?, L2 = ?, L2_increm = ?");
                    sb.Append(", L2_ench = ?, L3 = ?, L3_increm = ?, L3_ench = ?");
                    sb.Append(", L4 = ?, L4_increm = ?, L4_ench = ?, L5 = ?");
                    sb.Append(", L5_increm = ?, L5_ench = ?, ActOTHrs = ?, EffectiveHrs = ?");
                    sb.Append(", EffectiveHrsOT = ?, EffectiveHrsShift = ?, CompMinHrs = ?, LatemarkIn = ?");
                    sb.Append(", LatemarkOut = ?, AF1 = ?, AT1 = ?, AF2 = ?");
                    sb.Append(", AT2 = ?, AF3 = ?, AT3 = ?, AF4 = ?");
                    sb.Append(", AT4 = ?, AF5 = ?, AT5 = ?, AF6 = ?");
                    sb.Append(", AT6 = ?, AF7 = ?, AT7 = ?, AF8 = ?");
                    sb.Append(", AT8 = ?, AF9 = ?, AT9 = ?, AF10 = ?");
                    sb.Append(", AT10 = ?, LM_PL = ?, LM_CL = ?, LM_SL = ?");
                    sb.Append(", LM_OL = ?, LM_COM = ?, LM_L1 = ?, LM_L2 = ?");
                    sb.Append(", LM_L3 = ?, LM_L4 = ?, LM_L5 = ?, LM_LWP = ?");
                    sb.Append(", Muster_PL = ?, Muster_CL = ?, Muster_SL = ?, Muster_OL = ?");
                    sb.Append(", Muster_COM = ?, Muster_L1 = ?, Muster_L2 = ?, Muster_L3 = ?");
                    sb.Append(", Muster_L4 = ?, Muster_L5 = ?, Muster_LWP = ?, Adj_PL = ?");
                    sb.Append(", Adj_CL = ?, Adj_SL = ?, Adj_OL = ?, Adj_COM = ?");
                    sb.Append(", Adj_L1 = ?, Adj_L2 = ?, Adj_L3 = ?, Adj_L4 = ?");
                    sb.Append(", Adj_L5 = ?, Adj_LWP = ?, Ench_PL = ?, Ench_CL = ?");
                    sb.Append(", Ench_SL = ?, Ench_OL = ?, Ench_COM = ?, Ench_L1 = ?");
                    sb.Append(", Ench_L2 = ?, Ench_L3 = ?, Ench_L4 = ?, Ench_L5 = ?");
                    sb.Append(", Ench_LWP = ?, BranchId = ?, DeptId = ?, GradeId = ? ");
                    sb.Append(" Where srno = ?  ");
                }
                // The command still holds the delete's two parameters from DeleteMonthlyAtten, so
                // clearing them here keeps those values from shifting every ? in this statement.
                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();
                // Same typing as in Save: Integer for emp_code, mnth_year, the three Ids and srno;
                // VarChar for gr_code, br_code and dept; Decimal for the rest.
                mCmd1.Parameters.Add("@emp_code", OleDbType.Integer).Value = obj.emp_code;
                mCmd1.Parameters.Add("@mnth_year", OleDbType.Integer).Value = obj.mnth_year;
                mCmd1.Parameters.Add("@day_present", OleDbType.Decimal).Value = obj.day_present;
                mCmd1.Parameters.Add("@sk_leave", OleDbType.Decimal).Value = obj.sk_leave;
                mCmd1.Parameters.Add("@priv_leave", OleDbType.Decimal).Value = obj.priv_leave;
                mCmd1.Parameters.Add("@cas_leave", OleDbType.Decimal).Value = obj.cas_leave;
                mCmd1.Parameters.Add("@compen_leave_enjoy", OleDbType.Decimal).Value = obj.compen_leave_enjoy;
                mCmd1.Parameters.Add("@compen_leave_accrued", OleDbType.Decimal).Value = obj.compen_leave_accrued;
                mCmd1.Parameters.Add("@OthLeave", OleDbType.Decimal).Value = obj.OthLeave;
                mCmd1.Parameters.Add("@wkly_off", OleDbType.Decimal).Value = obj.wkly_off;
                mCmd1.Parameters.Add("@paid_holiday", OleDbType.Decimal).Value = obj.paid_holiday;
                mCmd1.Parameters.Add("@leave_wo_pay", OleDbType.Decimal).Value = obj.leave_wo_pay;
                mCmd1.Parameters.Add("@day_absent", OleDbType.Decimal).Value = obj.day_absent;
                mCmd1.Parameters.Add("@ot_hours", OleDbType.Decimal).Value = obj.ot_hours;
                mCmd1.Parameters.Add("@TotHrs", OleDbType.Decimal).Value = obj.TotHrs;
                mCmd1.Parameters.Add("@LateHrs", OleDbType.Decimal).Value = obj.LateHrs;
                mCmd1.Parameters.Add("@EarlyHrs", OleDbType.Decimal).Value = obj.EarlyHrs;
                mCmd1.Parameters.Add("@ExtraHrs", OleDbType.Decimal).Value = obj.ExtraHrs;
                mCmd1.Parameters.Add("@LateMark", OleDbType.Decimal).Value = obj.LateMark;
                mCmd1.Parameters.Add("@Paid_Holiday_Paid", OleDbType.Decimal).Value = obj.Paid_Holiday_Paid;
                mCmd1.Parameters.Add("@Wkly_Off_paid", OleDbType.Decimal).Value = obj.Wkly_Off_paid;
                mCmd1.Parameters.Add("@gr_code", OleDbType.VarChar).Value = obj.gr_code;
                mCmd1.Parameters.Add("@br_code", OleDbType.VarChar).Value = obj.br_code;
                mCmd1.Parameters.Add("@dept", OleDbType.VarChar).Value = obj.dept;
                mCmd1.Parameters.Add("@not_hours", OleDbType.Decimal).Value = obj.not_hours;
                mCmd1.Parameters.Add("@Extra_Off", OleDbType.Decimal).Value = obj.Extra_Off;
                mCmd1.Parameters.Add("@WklyOffHrs", OleDbType.Decimal).Value = obj.WklyOffHrs;
                mCmd1.Parameters.Add("@L1", OleDbType.Decimal).Value = obj.L1;
                mCmd1.Parameters.Add("@L1_increm", OleDbType.Decimal).Value = obj.L1_increm;
                mCmd1.Parameters.Add("@L1_ench", OleDbType.Decimal).Value = obj.L1_ench;
                mCmd1.Parameters.Add("@L2", OleDbType.Decimal).Value = obj.L2;
                mCmd1.Parameters.Add("@L2_increm", OleDbType.Decimal).Value = obj.L2_increm;
                mCmd1.Parameters.Add("@L2_ench", OleDbType.Decimal).Value = obj.L2_ench;
                mCmd1.Parameters.Add("@L3", OleDbType.Decimal).Value = obj.L3;
                mCmd1.Parameters.Add("@L3_increm", OleDbType.Decimal).Value = obj.L3_increm;
                mCmd1.Parameters.Add("@L3_ench", OleDbType.Decimal).Value = obj.L3_ench;
                mCmd1.Parameters.Add("@L4", OleDbType.Decimal).Value = obj.L4;
                mCmd1.Parameters.Add("@L4_increm", OleDbType.Decimal).Value = obj.L4_increm;
                mCmd1.Parameters.Add("@L4_ench", OleDbType.Decimal).Value = obj.L4_ench;
                mCmd1.Parameters.Add("@L5", OleDbType.Decimal).Value = obj.L5;
                mCmd1.Parameters.Add("@L5_increm", OleDbType.Decimal).Value = obj.L5_increm;
                mCmd1.Parameters.Add("@L5_ench", OleDbType.Decimal).Value = obj.L5_ench;
                mCmd1.Parameters.Add("@ActOTHrs", OleDbType.Decimal).Value = obj.ActOTHrs;
                mCmd1.Parameters.Add("@EffectiveHrs", OleDbType.Decimal).Value = obj.EffectiveHrs;
                mCmd1.Parameters.Add("@EffectiveHrsOT", OleDbType.Decimal).Value = obj.EffectiveHrsOT;
                mCmd1.Parameters.Add("@EffectiveHrsShift", OleDbType.Decimal).Value = obj.EffectiveHrsShift;
                mCmd1.Parameters.Add("@CompMinHrs", OleDbType.Decimal).Value = obj.CompMinHrs;
                mCmd1.Parameters.Add("@LatemarkIn", OleDbType.Decimal).Value = obj.LatemarkIn;
                mCmd1.Parameters.Add("@LatemarkOut", OleDbType.Decimal).Value = obj.LatemarkOut;
                // AF and AT values alternate in pairs here too, matching the column list.
                mCmd1.Parameters.Add("@AF1", OleDbType.Decimal).Value = obj.AF1;
                mCmd1.Parameters.Add("@AT1", OleDbType.Decimal).Value = obj.AT1;
                mCmd1.Parameters.Add("@AF2", OleDbType.Decimal).Value = obj.AF2;
                mCmd1.Parameters.Add("@AT2", OleDbType.Decimal).Value = obj.AT2;
                mCmd1.Parameters.Add("@AF3", OleDbType.Decimal).Value = obj.AF3;
                mCmd1.Parameters.Add("@AT3", OleDbType.Decimal).Value = obj.AT3;
                mCmd1.Parameters.Add("@AF4", OleDbType.Decimal).Value = obj.AF4;
                mCmd1.Parameters.Add("@AT4", OleDbType.Decimal).Value = obj.AT4;
                mCmd1.Parameters.Add("@AF5", OleDbType.Decimal).Value = obj.AF5;
                mCmd1.Parameters.Add("@AT5", OleDbType.Decimal).Value = obj.AT5;
                mCmd1.Parameters.Add("@AF6", OleDbType.Decimal).Value = obj.AF6;
                mCmd1.Parameters.Add("@AT6", OleDbType.Decimal).Value = obj.AT6;
                mCmd1.Parameters.Add("@AF7", OleDbType.Decimal).Value = obj.AF7;
                mCmd1.Parameters.Add("@AT7", OleDbType.Decimal).Value = obj.AT7;
                mCmd1.Parameters.Add("@AF8", OleDbType.Decimal).Value = obj.AF8;
                mCmd1.Parameters.Add("@AT8", OleDbType.Decimal).Value = obj.AT8;
                mCmd1.Parameters.Add("@AF9", OleDbType.Decimal).Value = obj.AF9;
                mCmd1.Parameters.Add("@AT9", OleDbType.Decimal).Value = obj.AT9;
                mCmd1.Parameters.Add("@AF10", OleDbType.Decimal).Value = obj.AF10;
                mCmd1.Parameters.Add("@AT10", OleDbType.Decimal).Value = obj.AT10;
                // The eleven-value LM_, Muster_, Adj_ and Ench_ groups follow the same PL, CL, SL,
                // OL, COM, L1 to L5, LWP order as the text.
                mCmd1.Parameters.Add("@LM_PL", OleDbType.Decimal).Value = obj.LM_PL;
                mCmd1.Parameters.Add("@LM_CL", OleDbType.Decimal).Value = obj.LM_CL;
                mCmd1.Parameters.Add("@LM_SL", OleDbType.Decimal).Value = obj.LM_SL;
                mCmd1.Parameters.Add("@LM_OL", OleDbType.Decimal).Value = obj.LM_OL;
                mCmd1.Parameters.Add("@LM_COM", OleDbType.Decimal).Value = obj.LM_COM;
                mCmd1.Parameters.Add("@LM_L1", OleDbType.Decimal).Value = obj.LM_L1;
                mCmd1.Parameters.Add("@LM_L2", OleDbType.Decimal).Value = obj.LM_L2;
                mCmd1.Parameters.Add("@LM_L3", OleDbType.Decimal).Value = obj.LM_L3;
                mCmd1.Parameters.Add("@LM_L4", OleDbType.Decimal).Value = obj.LM_L4;
                mCmd1.Parameters.Add("@LM_L5", OleDbType.Decimal).Value = obj.LM_L5;
                mCmd1.Parameters.Add("@LM_LWP", OleDbType.Decimal).Value = obj.LM_LWP;
                mCmd1.Parameters.Add("@Muster_PL", OleDbType.Decimal).Value = obj.Muster_PL;
                mCmd1.Parameters.Add("@Muster_CL", OleDbType.Decimal).Value = obj.Muster_CL;
                mCmd1.Parameters.Add("@Muster_SL", OleDbType.Decimal).Value = obj.Muster_SL;
                mCmd1.Parameters.Add("@Muster_OL", OleDbType.Decimal).Value = obj.Muster_OL;
                mCmd1.Parameters.Add("@Muster_COM", OleDbType.Decimal).Value = obj.Muster_COM;
                mCmd1.Parameters.Add("@Muster_L1", OleDbType.Decimal).Value = obj.Muster_L1;
                mCmd1.Parameters.Add("@Muster_L2", OleDbType.Decimal).Value = obj.Muster_L2;
                mCmd1.Parameters.Add("@Muster_L3", OleDbType.Decimal).Value = obj.Muster_L3;
                mCmd1.Parameters.Add("@Muster_L4", OleDbType.Decimal).Value = obj.Muster_L4;
                mCmd1.Parameters.Add("@Muster_L5", OleDbType.Decimal).Value = obj.Muster_L5;
                mCmd1.Parameters.Add("@Muster_LWP", OleDbType.Decimal).Value = obj.Muster_LWP;
                mCmd1.Parameters.Add("@Adj_PL", OleDbType.Decimal).Value = obj.Adj_PL;
                mCmd1.Parameters.Add("@Adj_CL", OleDbType.Decimal).Value = obj.Adj_CL;
                mCmd1.Parameters.Add("@Adj_SL", OleDbType.Decimal).Value = obj.Adj_SL;
                mCmd1.Parameters.Add("@Adj_OL", OleDbType.Decimal).Value = obj.Adj_OL;
                mCmd1.Parameters.Add("@Adj_COM", OleDbType.Decimal).Value = obj.Adj_COM;
                mCmd1.Parameters.Add("@Adj_L1", OleDbType.Decimal).Value = obj.Adj_L1;
                mCmd1.Parameters.Add("@Adj_L2", OleDbType.Decimal).Value = obj.Adj_L2;
                mCmd1.Parameters.Add("@Adj_L3", OleDbType.Decimal).Value = obj.Adj_L3;
                mCmd1.Parameters.Add("@Adj_L4", OleDbType.Decimal).Value = obj.Adj_L4;
                mCmd1.Parameters.Add("@Adj_L5", OleDbType.Decimal).Value = obj.Adj_L5;
                mCmd1.Parameters.Add("@Adj_LWP", OleDbType.Decimal).Value = obj.Adj_LWP;
                mCmd1.Parameters.Add("@Ench_PL", OleDbType.Decimal).Value = obj.Ench_PL;
                mCmd1.Parameters.Add("@Ench_CL", OleDbType.Decimal).Value = obj.Ench_CL;
                mCmd1.Parameters.Add("@Ench_SL", OleDbType.Decimal).Value = obj.Ench_SL;
                mCmd1.Parameters.Add("@Ench_OL", OleDbType.Decimal).Value = obj.Ench_OL;
                mCmd1.Parameters.Add("@Ench_COM", OleDbType.Decimal).Value = obj.Ench_COM;
                mCmd1.Parameters.Add("@Ench_L1", OleDbType.Decimal).Value = obj.Ench_L1;
                mCmd1.Parameters.Add("@Ench_L2", OleDbType.Decimal).Value = obj.Ench_L2;
                mCmd1.Parameters.Add("@Ench_L3", OleDbType.Decimal).Value = obj.Ench_L3;
                mCmd1.Parameters.Add("@Ench_L4", OleDbType.Decimal).Value = obj.Ench_L4;
                mCmd1.Parameters.Add("@Ench_L5", OleDbType.Decimal).Value = obj.Ench_L5;
                mCmd1.Parameters.Add("@Ench_LWP", OleDbType.Decimal).Value = obj.Ench_LWP;
                mCmd1.Parameters.Add("@BranchId", OleDbType.Integer).Value = obj.BranchId;
                mCmd1.Parameters.Add("@DeptId", OleDbType.Integer).Value = obj.DeptId;
                mCmd1.Parameters.Add("@GradeId", OleDbType.Integer).Value = obj.GradeId;
                // Added last, matching the final ? of either branch.
                mCmd1.Parameters.Add("@srno", OleDbType.Integer).Value = obj.srno;
                // ExecTrans runs the statement inside the transaction objDB holds; committing or
                // rolling back is left to the caller.
                return objDB.ExecTrans(mCmd1.CommandText, mCmd1.Parameters);
            }
            catch (Exception ex)
            {
                Type thisType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot save MonthlyAtten.", ex, thisType);
                // As in DeleteMonthlyAtten, -1 makes SaveMonthlyAtten see a non-positive result,
                // roll back and return 0.
                return -1;
            }
        }
    }
}
