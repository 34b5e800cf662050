/*
 * Reads one employee's salary record for a month from the payroll table named by tabName, checks
 * whether such a record exists, and builds the numbered a/d/v column lists used in SQL text.
 * GetItem builds a SELECT that joins empinfo and empgrade to tabName. It binds positional OLE DB
 * parameters in the same order as their ? placeholders, maps the first row onto a SalaryStructure,
 * and fills a1..a60, d1..d60 and v1..v200 by reflection. CheckIfExists passes through to
 * CheckIfExistsTrans, which can run on a caller's transaction object. Both use the instance fields
 * mCmd1, sb and dr, and each call overwrites them. GetColForSql is static and only produces text.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.OleDb;
using System.Text;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using SylaTec;
using PelriZa;
using PelriZa.Interface;
using DraroTro.BO.Salary;

namespace DaldeNix.DAL
{
    public partial class SalaryStructureDB
    {
        /// <summary>
        /// Returns a SalaryStructure built from the first matching row. It returns null when the
        /// reader is null, when there are no rows, or after logging an exception. A filter whose
        /// argument is zero or negative is left out, so with both arguments at 0 the first row of
        /// the whole join is returned.
        /// </summary>
        public SalaryStructure GetItem(int emp_code, int mnth_year)
        {
            try
            {
                // The parameters are cleared because mCmd1 is a shared field. OLE DB binds by
                // position, so parameters left over from an earlier query would shift onto this
                // query's placeholders.
                DBCommon.GetCommand(ref mCmd1);
                mCmd1.Parameters.Clear();
                var rList = new List<SalaryStructure>();
                sb = new StringBuilder();
                // Columns from tabName are qualified by the table name. emp_code and gradeid also
                // exist in empinfo, as the join conditions show, so unqualified names there could
                // be ambiguous.
                sb.Append(" SELECT ");
                sb.Append(tabName);
                sb.Append(".emp_code, ");
                sb.Append(tabName);
                sb.Append(".gr_code, ");
                sb.Append(tabName);
                sb.Append(".GradeId, ");
                sb.Append(tabName);
                sb.Append(".BranchId, ");
                sb.Append(tabName);
                sb.Append(".br_code, ");
                sb.Append(tabName);
                sb.Append(".DeptId, ");
                sb.Append(tabName);
                sb.Append(".dept, ");
                sb.Append(tabName);
                sb.Append(".divisionId, ");
                sb.Append(tabName);
                sb.Append(".UnitID, ");
                sb.Append(tabName);
                sb.Append(".CategoryID, ");
                sb.Append(tabName);
                sb.Append(".GroupID, ");
                sb.Append(tabName);
                sb.Append(".desigid, ");
                sb.Append(tabName);
                sb.Append(".ticket_no, ");
                sb.Append(tabName);
                sb.Append(".Freeze, ");
                sb.Append(tabName);
                sb.Append(".PFRemarks, ");
                sb.Append(tabName);
                sb.Append(".WebFlag, ");
                // The numbered columns a1..a60, d1..d60 and v1..v200 follow. Each one ends with ",
                // " so the fixed column list after them continues the SELECT. The counts 60, 60
                // and 200 must match the reading loops below and mEndNo in GetColForSql.
                for (int ccount = 0, loopTo = 60; ccount < loopTo; ccount++)
                {
                    sb.Append("a" + (ccount + 1));
                    sb.Append(", ");
                }

                for (int ccount = 0, loopTo1 = 60; ccount < loopTo1; ccount++)
                {
                    sb.Append("d" + (ccount + 1));
                    sb.Append(", ");
                }

                for (int ccount = 0, loopTo2 = 200; ccount < loopTo2; ccount++)
                {
                    sb.Append("v" + (ccount + 1));
                    sb.Append(", ");
                }

                // These columns are left unqualified and resolve to whichever joined table holds
                // them. WklyOff and grade are qualified with empgrade, so dr["grade"] later reads
                // the grade table's value, not gr_code.
                sb.Append(" month_daily,hr_rate,");
                sb.Append(" basic,net_sal,year, ");
                sb.Append(" mnth,wkly_off,tot_day,day_present, ");
                sb.Append(" sk_leave,priv_leave,cas_leave, ");
                sb.Append(" compen_leave_enjoy,ot_hours,ot_amount,compen_leave_accrued, ");
                sb.Append(" new_basic,mnth_year, leave_wo_pay, ");
                sb.Append(" paid_holiday,prev_mnth_adj,amt_bf,amt_cf, ");
                sb.Append(" day_absent,shift_1,shift_2,shift_3, ");
                sb.Append(" sk_increm,cas_increm,priv_increm,compen_increm, ");
                sb.Append(" OthLeave,OthIncrement, NetPaid, ");
                sb.Append(" dd_no, ");
                sb.Append(" Mode_Pay,SlipType,PaidIn, ");
                sb.Append(" SlipSrNo,TDSIdNo,DDDate,hraexempt, ");
                sb.Append(" rpe,plench,clench,skench, ");
                sb.Append(" otench,coench,BkStatId,dd_com, ");
                sb.Append(" day_paid,not_hours,ProcessType, ");
                sb.Append(" Batchid,ConvRate,ESICChallanId, ");
                sb.Append(" PTChallanId,PFChallanId,L1,L1_increm, ");
                sb.Append(" L1_ench,L2,L2_increm,L2_ench, ");
                sb.Append(" L3,L3_increm,L3_ench,L4, ");
                sb.Append(" L4_increm,L4_ench,L5,L5_increm, ");
                sb.Append(" L5_ench,CurrencyId,P_Count,AdjustIn, ");
                sb.Append(" SupSubType,SupType,Narration, empgrade.WklyOff, ");
                sb.Append(" RedProc, emp_name, empgrade.grade, emp_t_code, ");
                sb.Append(" mda_point, cri_point, plb_point ");
                sb.Append(" from empinfo inner join ");
                sb.Append(tabName);
                sb.Append(" on empinfo.emp_code = ");
                sb.Append(tabName);
                sb.Append(".emp_code ");
                sb.Append(" inner join empgrade on empinfo.gradeid = empgrade.gradeid ");
                // "1=1" lets each optional filter below begin with AND, whether or not an earlier
                // filter was added.
                sb.Append(" WHERE 1=1 ");
                // The placeholder and its parameter are added in the same branch. This keeps their
                // order aligned, because the OLE DB provider ignores the "@emp_code" name and
                // binds by position.
                if (emp_code > 0)
                {
                    sb.Append(" AND ");
                    sb.Append(tabName);
                    sb.Append(".emp_code = ?");
                    mCmd1.Parameters.Add("@emp_code", OleDbType.Integer).Value = emp_code;
                }

                if (mnth_year > 0)
                {
                    // mnth_year is unqualified, so the database resolves it from whichever joined
                    // table has the column.
                    sb.Append(" AND mnth_year = ? ");
                    mCmd1.Parameters.Add("@mnth_year", OleDbType.Integer).Value = mnth_year;
                }

                // Only emppay_proposed gets an ordering, and this comparison is case-sensitive.
                // Sorting slipsrno descending makes the single row read below the highest slip:
                // with slips 1, 2 and 3 stored for the month, slip 3 is returned.
                if (tabName == "emppay_proposed")
                    sb.Append(" order by emppay_proposed.slipsrno desc ");
                mCmd1.CommandText = sb.ToString();
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                // obj is an instance field. Resetting it here stops a call that finds no row from
                // returning the object built by an earlier call.
                obj = null;
                if (dr is object)
                {
                    if (dr.HasRows)
                    {
                        // Only one Read is done, so any further matching rows are ignored.
                        dr.Read();
                        obj = new SalaryStructure();
                        obj.objEmployee.emp_code = Conversions.ToInteger(dr["emp_code"]);
                        obj.objEmployee.emp_name = Convert.ToString(dr["emp_name"]);
                        obj.objEmployee.emp_t_code = Convert.ToString(dr["emp_t_code"]);
                        obj.month_daily = Convert.ToString(dr["month_daily"]);
                        // The Val(x + "") pattern turns a DBNull into "" and then Val("") into 0,
                        // so NULL numeric columns read as 0 instead of throwing. Val parses the
                        // leading numeric part of the text, so "12.5" gives 12.5.
                        obj.hr_rate = Conversion.Val(dr["hr_rate"] + "");
                        obj.basic = Conversion.Val(dr["basic"] + "");
                        obj.net_sal = Conversion.Val(dr["net_sal"] + "");
                        obj.year = Conversions.ToInteger(Conversion.Val(dr["year"] + ""));
                        // ToByte limits mnth to 0..255. A larger stored value throws
                        // OverflowException, which the catch turns into a null result. The same
                        // limit applies to WebFlag, P_Count and RedProc.
                        obj.mnth = Conversions.ToByte(Conversion.Val(dr["mnth"] + ""));
                        obj.wkly_off = Conversion.Val(dr["wkly_off"] + "");
                        obj.tot_day = Conversion.Val(dr["tot_day"] + "");
                        obj.day_present = Conversion.Val(dr["day_present"] + "");
                        // This value is replaced further down by empgrade's grade column, so the
                        // caller sees the grade table's value rather than gr_code.
                        obj.objGrade.grade = Convert.ToString(dr["gr_code"]);
                        obj.sk_leave = Conversion.Val(dr["sk_leave"] + "");
                        obj.priv_leave = Conversion.Val(dr["priv_leave"] + "");
                        obj.cas_leave = Conversion.Val(dr["cas_leave"] + "");
                        obj.compen_leave_enjoy = Conversion.Val(dr["compen_leave_enjoy"] + "");
                        obj.ot_hours = Conversion.Val(dr["ot_hours"] + "");
                        obj.ot_amount = Conversion.Val(dr["ot_amount"] + "");
                        obj.compen_leave_accrued = Conversion.Val(dr["compen_leave_accrued"] + "");
                        obj.new_basic = Conversion.Val(dr["new_basic"] + "");
                        obj.mnth_year = Conversions.ToInteger(Conversion.Val(dr["mnth_year"] + ""));
                        obj.leave_wo_pay = Conversion.Val(dr["leave_wo_pay"] + "");
                        obj.paid_holiday = Conversion.Val(dr["paid_holiday"] + "");
                        obj.prev_mnth_adj = Conversion.Val(dr["prev_mnth_adj"] + "");
                        obj.amt_bf = Conversion.Val(dr["amt_bf"] + "");
                        obj.amt_cf = Conversion.Val(dr["amt_cf"] + "");
                        obj.day_absent = Conversion.Val(dr["day_absent"] + "");
                        obj.shift_1 = Conversion.Val(dr["shift_1"] + "");
                        obj.shift_2 = Conversion.Val(dr["shift_2"] + "");
                        obj.shift_3 = Conversion.Val(dr["shift_3"] + "");
                        obj.PLEnch = Conversion.Val(dr["plench"] + "");
                        obj.sk_increm = Conversion.Val(dr["sk_increm"] + "");
                        obj.cas_increm = Conversion.Val(dr["cas_increm"] + "");
                        obj.priv_increm = Conversion.Val(dr["priv_increm"] + "");
                        obj.compen_increm = Conversion.Val(dr["compen_increm"] + "");
                        obj.OthLeave = Conversion.Val(dr["OthLeave"] + "");
                        obj.OthIncrement = Conversion.Val(dr["OthIncrement"] + "");
                        obj.NetPaid = Conversion.Val(dr["NetPaid"] + "");
                        // Convert.ToString returns an empty string for DBNull, so NULL text
                        // columns read as "".
                        obj.dd_no = Convert.ToString(dr["dd_no"]);
                        obj.objBranch.branch = Convert.ToString(dr["br_code"]);
                        obj.objDepartment.dept = Convert.ToString(dr["dept"]);
                        obj.objDivision.DivisionId = Conversions.ToInteger(Conversion.Val(dr["divisionId"] + ""));
                        obj.Mode_Pay = Convert.ToString(dr["Mode_Pay"]);
                        obj.SlipType = Convert.ToString(dr["SlipType"]);
                        obj.Freeze = Convert.ToString(dr["Freeze"]);
                        obj.PaidIn = Conversions.ToInteger(Conversion.Val(dr["PaidIn"] + ""));
                        obj.SlipSrNo = Conversions.ToInteger(Conversion.Val(dr["SlipSrNo"] + ""));
                        obj.TDSIdNo = Convert.ToString(dr["TDSIdNo"]);
                        // A NULL DDDate is passed as null, and Conversions.ToDate then yields the
                        // default DateTime rather than throwing.
                        obj.DDDate = Conversions.ToDate(dr["DDDate"] == DBNull.Value ? null : dr["DDDate"]);
                        obj.hraexempt = Conversion.Val(dr["hraexempt"] + "");
                        obj.rpe = Conversion.Val(dr["rpe"] + "");
                        obj.PFRemarks = Convert.ToString(dr["PFRemarks"]);
                        obj.CLEnch = Conversion.Val(dr["clench"] + "");
                        obj.skench = Conversion.Val(dr["skench"] + "");
                        obj.OTEnch = Conversion.Val(dr["otench"] + "");
                        obj.COEnch = Conversion.Val(dr["coench"] + "");
                        obj.BkStatId = Conversions.ToInteger(Conversion.Val(dr["BkStatId"] + ""));
                        obj.dd_com = Conversion.Val(dr["dd_com"] + "");
                        obj.day_paid = Conversion.Val(dr["day_paid"] + "");
                        obj.not_hours = Conversion.Val(dr["not_hours"] + "");
                        obj.ProcessType = Convert.ToString(dr["ProcessType"]);
                        obj.objEmpUnit.UnitID = Conversions.ToInteger(Conversion.Val(dr["UnitID"] + ""));
                        obj.objCategory.CategoryID = Conversions.ToInteger(Conversion.Val(dr["CategoryID"] + ""));
                        obj.objGroup.GroupID = Conversions.ToInteger(Conversion.Val(dr["GroupID"] + ""));
                        obj.objDesignation.DesigId = Conversions.ToInteger(Conversion.Val(dr["desigid"] + ""));
                        obj.objBatch.Batchid = Conversions.ToInteger(Conversion.Val(dr["Batchid"] + ""));
                        obj.ConvRate = Conversion.Val(dr["ConvRate"] + "");
                        obj.WebFlag = Conversions.ToByte(Conversion.Val(dr["WebFlag"] + ""));
                        obj.ESICChallanId = Conversions.ToInteger(Conversion.Val(dr["ESICChallanId"] + ""));
                        obj.PTChallanId = Conversions.ToInteger(Conversion.Val(dr["PTChallanId"] + ""));
                        obj.PFChallanId = Conversions.ToInteger(Conversion.Val(dr["PFChallanId"] + ""));
                        obj.L1 = Conversion.Val(dr["L1"] + "");
                        obj.L1_increm = Conversion.Val(dr["L1_increm"] + "");
                        obj.L1_ench = Conversion.Val(dr["L1_ench"] + "");
                        obj.L2 = Conversion.Val(dr["L2"] + "");
                        obj.L2_increm = Conversion.Val(dr["L2_increm"] + "");
                        obj.L2_ench = Conversion.Val(dr["L2_ench"] + "");
                        obj.L3 = Conversion.Val(dr["L3"] + "");
                        obj.L3_increm = Conversion.Val(dr["L3_increm"] + "");
                        obj.L3_ench = Conversion.Val(dr["L3_ench"] + "");
                        obj.L4 = Conversion.Val(dr["L4"] + "");
                        obj.L4_increm = Conversion.Val(dr["L4_increm"] + "");
                        obj.L4_ench = Conversion.Val(dr["L4_ench"] + "");
                        obj.L5 = Conversion.Val(dr["L5"] + "");
                        obj.L5_increm = Conversion.Val(dr["L5_increm"] + "");
                        obj.L5_ench = Conversion.Val(dr["L5_ench"] + "");
                        obj.CurrencyId = Conversions.ToInteger(Conversion.Val(dr["CurrencyId"] + ""));
                        obj.P_Count = Conversions.ToByte(Conversion.Val(dr["P_Count"] + ""));
                        obj.AdjustIn = Conversions.ToInteger(Conversion.Val(dr["AdjustIn"] + ""));
                        obj.SupSubType = Convert.ToString(dr["SupSubType"]);
                        obj.SupType = Convert.ToString(dr["SupType"]);
                        obj.Narration = Convert.ToString(dr["Narration"]);
                        obj.ticket_no = Conversions.ToInteger(Conversion.Val(dr["ticket_no"] + ""));
                        obj.objGrade.GradeId = Conversions.ToInteger(Conversion.Val(dr["GradeId"] + ""));
                        obj.objGrade.grade = Convert.ToString(dr["grade"]);
                        obj.objGrade.WklyOff = Convert.ToString(dr["WklyOff"]);
                        obj.RedProc = Conversions.ToByte(Conversion.Val(dr["RedProc"] + ""));
                        obj.objBranch.BranchId = Conversions.ToInteger(Conversion.Val(dr["BranchId"] + ""));
                        obj.objDepartment.DeptId = Conversions.ToInteger(Conversion.Val(dr["DeptId"] + ""));
                        obj.mda_point = Conversions.ToDouble(Conversion.Val(dr["mda_point"] + ""));
                        obj.cri_point = Conversions.ToDouble(Conversion.Val(dr["cri_point"] + ""));
                        obj.plb_point = Conversions.ToDouble(Conversion.Val(dr["plb_point"] + ""));
                        // Each column is copied to the property of the same name, for example
                        // ccount 0 gives "a1". If SalaryStructure lacks such a property,
                        // GetProperty returns null and the call throws, making GetItem return
                        // null. Val returns a double, so the properties must accept a double or
                        // SetValue throws.
                        for (int ccount = 0, loopTo3 = 60; ccount < loopTo3; ccount++)
                        {
                            obj.GetType().GetProperty("a" + (ccount + 1)).SetValue(obj, Conversion.Val(dr["a" + (ccount + 1)] + ""));
                        }

                        for (int ccount = 0, loopTo4 = 60; ccount < loopTo4; ccount++)
                        {
                            obj.GetType().GetProperty("d" + (ccount + 1)).SetValue(obj, Conversion.Val(dr["d" + (ccount + 1)] + ""));
                        }

                        for (int ccount = 0, loopTo5 = 200; ccount < loopTo5; ccount++)
                        {
                            obj.GetType().GetProperty("v" + (ccount + 1)).SetValue(obj, Conversion.Val(dr["v" + (ccount + 1)] + ""));
                        }

                        // The reader is closed here on the success path. The finally block covers
                        // the no-row path and exceptions.
                        dr.Close();
                    }
                }

                return obj;
            }
            catch (Exception ex)
            {
                // After logging, null is returned, the same value as "no row found", so callers
                // cannot tell the two apart.
                var callingType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch item.", ex, callingType, ExceptionHandler.ExceptionType.HRPayMaster);
                return null;
            }
            finally
            {
                // dr is closed only if it is still open, since the success path has already closed
                // it.
                if (dr is object)
                {
                    if (!dr.IsClosed)
                        dr.Close();
                }
            }
        }

        /// <summary>
        /// Runs the existence check with no transaction object and no batch filter, by passing null
        /// and a Batchid of 0.
        /// </summary>
        public bool CheckIfExists(int emp_code, int mnth_year, int SlipSrNo = 0)
        {
            return CheckIfExistsTrans(emp_code, mnth_year, null, SlipSrNo);
        }

        /// <summary>
        /// Returns true when at least one row in tabName matches emp_code and the optional filters.
        /// Table names are compared after lowercasing, so any casing of tabName selects the same
        /// rules. Any exception is logged and reported as false.
        /// </summary>
        public bool CheckIfExistsTrans(int emp_code, int mnth_year, IDatabase objDbTrans, int SlipSrNo = 0, int Batchid = 0)
        {
            try
            {
                // For emppay_proposed, a SlipSrNo of 0 returns false without running a query.
                if (tabName.ToLower() == "emppay_proposed" && SlipSrNo == 0)
                {
                    return false;
                }

                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();
                bool returnValue = false;
                sb.Append(" SELECT 1 FROM ");
                sb.Append(tabName);
                sb.Append(" Where emp_code = ? ");
                // Parameters are cleared before emp_code is added, so emp_code is always the first
                // positional parameter, matching the first ? in the text.
                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@emp_code", OleDbType.Integer).Value = emp_code;
                // A mnth_year of 0 leaves out the month filter, so a row for any month counts.
                if (mnth_year != 0)
                {
                    sb.Append(" AND mnth_year = ?");
                    mCmd1.Parameters.Add("@mnth_year", OleDbType.Integer).Value = mnth_year;
                }

                // The batch filter applies only to suplimen, and only when Batchid > 0. For other
                // tables Batchid has no effect.
                if (tabName.ToLower() == "suplimen" && Batchid > 0)
                {
                    sb.Append(" AND batchId = ?");
                    mCmd1.Parameters.Add("@batchId", OleDbType.Integer).Value = Batchid;
                }

                // For arrears_basket, only rows whose BatchId is 0 or NULL count as existing.
                if (tabName.ToLower() == "arrears_basket")
                {
                    sb.Append(" AND (BatchId = 0 OR BatchId IS NULL) ");
                }

                mCmd1.CommandText = sb.ToString();
                // With a transaction object supplied, the query runs through its TransReader
                // instead of the shared objDB.
                if (objDbTrans is object)
                {
                    dr = objDbTrans.TransReader(mCmd1.CommandText, mCmd1.Parameters);
                }
                else
                {
                    dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                }

                // HasRows alone decides the result. The single column selected, SELECT 1, is never
                // read.
                if (dr is object)
                {
                    if (dr.HasRows)
                        returnValue = true;
                    dr.Close();
                }

                return returnValue;
            }
            catch (Exception ex)
            {
                var callingType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot delete .", ex, callingType, ExceptionHandler.ExceptionType.HRPayMaster);
                return false;
            }
            finally
            {
                // The reader is already closed on the success path. This check closes it only when
                // an exception interrupted the check.
                if (dr is object)
                {
                    if (!dr.IsClosed)
                        dr.Close();
                }
            }
        }

        /// <summary>
        /// Builds a separated list of numbered columns mType1..mTypeN from startcolNo, each
        /// optionally qualified by table, suffixed, negated, wrapped in sum() and aliased. With
        /// defaults, GetColForSql("a") gives "a1,a2,...,a60". GetColForSql("a", "", false, "t",
        /// "x") gives "t.a1 as a1x,t.a2 as a2x,...".
        /// </summary>
        public static string GetColForSql(string mType, string mSeparatorText = "", bool mSumText = false, string mTableName = "", string mAliasName = "", bool mLeftSideAlias = false, int startcolNo = 1, string fieldSuffix = "", bool MultiplyNegative = false, bool LeftSidefieldSuffix = false)
        {
            int mFiled;
            var returnValue = new StringBuilder();
            // The last column number is 60, or 200 when mType is "v" in any casing. These counts
            // must match the columns GetItem selects.
            int mEndNo = 60;
            if (mType.ToLower() == "v")
            {
                mEndNo = 200;
            }

            // An empty separator means a comma. "^" asks for no separator, so the items are joined
            // directly, as in "a1a2a3".
            if (mSeparatorText == "")
            {
                mSeparatorText = ",";
            }

            if (mSeparatorText == "^")
            {
                mSeparatorText = "";
            }

            // A startcolNo below 1 is raised to 1. A start above the end number produces no items
            // and returns an empty string.
            if (!(startcolNo > 1))
            {
                startcolNo = 1;
            }

            if (!mSumText)
            {
                mFiled = startcolNo;
                while (mFiled <= mEndNo)
                {
                    // When mType is "0", a literal 0 is written for each position, for example
                    // "0,0,...,0" with 60 zeros. Table, suffix, negation and alias are all ignored
                    // in this case.
                    if (mType == "0")
                    {
                        returnValue.Append(mType);
                        returnValue.Append(mSeparatorText);
                    }
                    else
                    {
                        returnValue.Append(mTableName != "" ? mTableName + "." : "");
                        // LeftSidefieldSuffix places fieldSuffix before the type letter instead of
                        // after the number. With suffix "_x", you get "_xa1" instead of "a1_x".
                        returnValue.Append(LeftSidefieldSuffix ? fieldSuffix : "");
                        returnValue.Append(mType);
                        returnValue.Append(mFiled);
                        returnValue.Append(LeftSidefieldSuffix ? "" : fieldSuffix);
                        // "*-1" follows the column directly, giving "a1*-1". In the sum branch it
                        // follows the closing parenthesis instead, giving "sum(a1)*-1".
                        returnValue.Append(MultiplyNegative ? "*-1" : "");
                        // mLeftSideAlias puts the alias text before the generated name: alias "p"
                        // gives "a1 as pa1" when true and "a1 as a1p" when false.
                        if (mAliasName != "")
                        {
                            returnValue.Append(" as ");
                            returnValue.Append(mLeftSideAlias ? mAliasName : "");
                            returnValue.Append(mType);
                            returnValue.Append(mFiled);
                            returnValue.Append(!mLeftSideAlias ? mAliasName : "");
                        }

                        returnValue.Append(mSeparatorText);
                    }

                    mFiled += 1;
                }
            }
            else
            {
                mFiled = startcolNo;
                while (mFiled <= mEndNo)
                {
                    // In sum mode every numbered column is wrapped in sum(). A literal "0" type is
                    // not special-cased here, so "0" produces "sum(01)" and so on.
                    returnValue.Append("sum(");
                    returnValue.Append(mTableName != "" ? mTableName + "." : "");
                    returnValue.Append(LeftSidefieldSuffix ? fieldSuffix : "");
                    returnValue.Append(mType);
                    returnValue.Append(mFiled);
                    returnValue.Append(LeftSidefieldSuffix ? "" : fieldSuffix);
                    returnValue.Append(")");
                    returnValue.Append(MultiplyNegative ? "*-1" : "");
                    if (mAliasName != "")
                    {
                        returnValue.Append(" as ");
                        returnValue.Append(mLeftSideAlias ? mAliasName : "");
                        returnValue.Append(mType);
                        returnValue.Append(mFiled);
                        returnValue.Append(!mLeftSideAlias ? mAliasName : "");
                    }

                    returnValue.Append(mSeparatorText);
                    mFiled += 1;
                }
            }

            // Every item ends with the separator, so its last occurrence is always the trailing
            // one, and only that one is removed. With an empty separator, zero characters are
            // removed and the text is left as is.
            if (returnValue.Length > 0)
            {
                returnValue = returnValue.Remove(returnValue.ToString().LastIndexOf(mSeparatorText), mSeparatorText.Length);
            }

            return returnValue.ToString();
        }
    }
}
