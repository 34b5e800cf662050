/*
 * Reads salary-structure rows from the table named by the shared tabName field, joined to employee
 * data. It returns them either as filled SalaryStructure objects or as a DataTable of
 * caller-chosen columns. Both GetList overloads build their SQL text in the shared StringBuilder
 * sb and collect positional OleDb parameters on the shared command mCmd1, then pass both to objDB
 * to run. The standard employee filter from SpinePayFilters is appended after WHERE 1=1, so every
 * extra condition can begin with AND. Because sb, mCmd1, dr and obj are class fields rather than
 * locals, each call overwrites them, and calls on one instance should not overlap.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Data.OleDb;
using DraroTro.BO; 
using DraroTro.BO.Salary;
using Microsoft.VisualBasic;
using SylaTec;
using PelriZa.Interface;
using SpineDBHelper;
using SpinePayCommon.BO;
using PelriZa;


namespace DaldeNix.DAL
{
    public partial class SalaryStructureDB
    {
        /// <summary>
        /// Builds one query over the salary table, empinfo and empgrade, adding joins, columns and
        /// conditions only for the arguments that are set, and maps each row to a SalaryStructure.
        /// A zero mEmpCode, mYear1, PaidIn or batchId, or an empty SupType, adds no condition on
        /// that column. Returns null when the reader is null, when no row matches, or when anything
        /// throws, so a non-null list always holds at least one item.
        /// </summary>
        public List<SalaryStructure> GetList(StandardFilters objStandardFilters,
                                            int mEmpCode,
                                            int mYear1 = 0,
                                            int mYear2 = 0,
                                            int batchId = 0,
                                            bool isSuplimenDelete = false,
                                            string SupType = "",
                                            int PaidIn = 0,
                                            string processed = "N")
        {
            try
            {
                obj = new SalaryStructure();
                // Loads the command into the shared mCmd1 and clears parameters left from an
                // earlier call; OleDb matches ? placeholders to parameters by position only, so
                // stale entries would shift every value.
                DBCommon.GetCommand(ref mCmd1);
                mCmd1.Parameters.Clear();
                // Stays null unless the reader has rows, so callers get null rather than an empty
                // list when nothing matches.
                List<SalaryStructure> mlist = null;
                sb = new StringBuilder();
                sb.Append(" SELECT ");
                sb.Append(tabName);
                // The trailing numbers mark select-list positions, but rows are read back by
                // column name, so reordering the list does not change the mapping.
                sb.Append(".emp_code, "); //0
                sb.Append(tabName);
                sb.Append(".gr_code, ");//1
                sb.Append(tabName);
                sb.Append(".GradeId, ");//2
                sb.Append(tabName);
                sb.Append(".BranchId, ");//3
                sb.Append(tabName);
                sb.Append(".br_code, "); //4
                sb.Append(tabName);
                sb.Append(".DeptId, ");//5
                sb.Append(tabName);
                sb.Append(".dept, ");//6
                sb.Append(tabName);
                sb.Append(".divisionId, ");//7
                sb.Append(tabName);
                sb.Append(".UnitID, ");//8
                sb.Append(tabName);
                sb.Append(".CategoryID, ");//9
                sb.Append(tabName);
                sb.Append(".GroupID, ");//10
                sb.Append(tabName);
                sb.Append(".desigid, "); //11
                sb.Append(tabName);
                sb.Append(".ticket_no, ");//12
                sb.Append(tabName);
                sb.Append(".Freeze, ");//13
                sb.Append(tabName);
                sb.Append(".PFRemarks, ");//14
                sb.Append(tabName);
                sb.Append(".WebFlag, ");//15

                // Appends a1..a60, then d1..d60 and v1..v200, unqualified; the reflection loops in
                // the row mapping read them back under these same generated names.
                for (int i = 0; i < 60; i++)
                {
                    sb.Append("a" + (i + 1).ToString());
                    sb.Append(", ");
                }
                for (int i = 0; i < 60; i++)
                {
                    sb.Append("d" + (i + 1).ToString());
                    sb.Append(", ");
                }
                for (int i = 0; i < 200; i++)
                {
                    sb.Append("v" + (i + 1).ToString());
                    sb.Append(", ");
                }

                // Unqualified names here resolve only if exactly one joined table has that column;
                // otherwise the database rejects the query as ambiguous.
                sb.Append(" month_daily,hr_rate,");
                sb.Append(" basic,net_sal,");
                sb.Append(tabName);
                sb.Append(".year, ");
                sb.Append(tabName);
                sb.Append(".mnth, ");
                sb.Append(tabName);
                sb.Append(".wkly_off, ");
                sb.Append(tabName);
                sb.Append(".tot_day, ");
                sb.Append(" day_present, ");
                sb.Append(" sk_leave,priv_leave,cas_leave, ");
                sb.Append(" compen_leave_enjoy,ot_hours,ot_amount,");
                sb.Append(" compen_leave_accrued, new_basic,");
                sb.Append(tabName);
                sb.Append(" .mnth_year, leave_wo_pay, ");
                sb.Append(" paid_holiday,prev_mnth_adj,amt_bf,amt_cf, ");
                sb.Append(" day_absent,shift_1,shift_2,shift_3, ");
                sb.Append(" sk_increm,cas_increm,priv_increm,compen_increm, ");
                sb.Append(" OthLeave,OthIncrement, NetPaid, ");
                sb.Append(" dd_no, ");
                sb.Append(" Mode_Pay,SlipType,PaidIn, ");
                sb.Append(" SlipSrNo,TDSIdNo,DDDate,hraexempt, ");
                sb.Append(" rpe,plench,clench,skench, ");
                sb.Append(" otench,coench,BkStatId,");
                sb.Append("dd_com, ");
                sb.Append(" day_paid,not_hours,ProcessType, ");
                sb.Append(tabName);
                sb.Append(" .Batchid,ConvRate,ESICChallanId, ");
                sb.Append(" PTChallanId,PFChallanId,L1,L1_increm, ");
                sb.Append(" L1_ench,L2,L2_increm,L2_ench, ");
                sb.Append(" L3,L3_increm,L3_ench,L4, ");
                sb.Append(" L4_increm,L4_ench,L5,L5_increm, ");
                sb.Append(" L5_ench,CurrencyId,P_Count,AdjustIn, ");
                // WklyOff and grade come from the empgrade row joined through empinfo.gradeid, not
                // from the salary table's GradeId.
                sb.Append(" SupSubType,SupType,Narration, empgrade.WklyOff, ");
                sb.Append(" RedProc, emp_name, empgrade.grade, emp_t_code, ");
                sb.Append(" mda_point, cri_point, plb_point, processed, ");
                // empinfo.branchId and deptId are selected alongside the salary table's BranchId
                // and DeptId; the P_Count test in the row mapping picks between the two spellings.
                sb.Append(" email, empinfo.branchId, empinfo.deptId, ");
                sb.Append(" empinfo.dt_promot ");
                // These columns exist in the result only under the same flags that add their
                // joins, and the row mapping reads lock_st, Remark and BatchCode under those flags
                // too.
                if (isSuplimenDelete)
                {
                    sb.Append(", lock_st, BatchMast.Remark ");
                }

                if (batchId > 0)
                {
                    sb.Append(", BatchMast.BatchCode ");
                }

                sb.Append(" from empinfo inner join ");
                sb.Append(tabName);
                sb.Append(" on empinfo.emp_code = ");
                sb.Append(tabName);
                sb.Append(".emp_code ");
                sb.Append(" inner join empgrade on empinfo.gradeid = empgrade.gradeid ");
                // Supplementary-delete mode joins BatchMast directly on the salary row's BatchId.
                // The MONTH join splits PaidIn as text: characters 1-4 match year and 5-6 match
                // mnth, so a PaidIn of 123456 matches year 1234, mnth 56.
                if (isSuplimenDelete)
                {
                    sb.Append(" INNER JOIN BatchMast ON " + tabName + ".BatchId = BatchMast.BatchId ");
                    sb.Append(" LEFT OUTER JOIN MONTH ON MONTH.mnth = SUBSTRING(CAST(" + tabName + ".PaidIn as NVARCHAR),5,2)  ");
                    sb.Append(" AND MONTH.year = SUBSTRING(CAST(" + tabName + ".PaidIn as NVARCHAR),1,4) ");
                }
                else if (batchId > 0 && !isSuplimenDelete)
                {
                    sb.Append(" INNER JOIN BatchTrans ON empinfo.emp_code = BatchTrans.emp_code ");
                    sb.Append(" INNER JOIN BatchMast ON BatchTrans.BatchId = BatchMast.BatchId ");
                }
                // WHERE 1=1 lets each following condition start with AND whichever of them are
                // present.
                sb.Append(" WHERE 1=1 ");


                // Each condition adds its parameter at the moment it appends its ?, which keeps
                // positional order aligned; any new condition has to follow the same pattern.
                if (batchId > 0)
                {
                    sb.Append(" AND BatchMast.batchId = ? ");
                    mCmd1.Parameters.Add("@batchId", OleDbType.Integer).Value = batchId;
                }
                // Only for the atten_basket table (any letter case) with the default processed
                // value N does this keep unprocessed rows, counting a NULL processed column as
                // unprocessed; any other processed value applies no filter on that column.
                if ((tabName.ToLower() == "atten_basket") && (processed == "N"))
                {
                    sb.Append(" AND (" + tabName + ".processed = 'N' OR " + tabName + ".processed IS NULL)  ");
                }

                // Appends the standard employee filter built from objStandardFilters and the
                // current user identity, applied to empinfo columns.
                sb.Append(SpinePayFilters.BuildStdCondition(objStandardFilters, objSpineUserIdentity, "empinfo"));

                // For supplementary deletes whose SupType is s in either case, the
                // current-employee condition is added; it receives mCmd1 by reference at this
                // point in the parameter order.
                if (isSuplimenDelete)
                {
                    if (!string.IsNullOrEmpty(SupType))
                    {
                        if (SupType.ToLower() == "s")
                            sb.Append(SpinePayFilters.BuildCurrentEmpCond(ref mCmd1, objStandardFilters, ""));
                    }
                }

                
                if (mEmpCode != 0)
                {
                    sb.Append(" AND ");
                    sb.Append(tabName);
                    sb.Append(".emp_code = ?");
                    mCmd1.Parameters.Add("@emp_code", OleDbType.Integer).Value = mEmpCode;
                }

                // Both years set gives an inclusive mnth_year range, only mYear1 set gives an
                // exact match, and mYear2 alone is ignored. For example, 100 and 112 keep rows
                // with mnth_year from 100 through 112.
                if ((mYear1 != 0) && (mYear2 != 0))
                {
                    sb.Append(" AND " + tabName + ".mnth_year >= ? AND " + tabName + ".mnth_year <= ? ");
                    mCmd1.Parameters.Add("@mnth_year1", OleDbType.Integer).Value = mYear1;
                    mCmd1.Parameters.Add("@mnth_year2", OleDbType.Integer).Value = mYear2;
                }

                if ((mYear1 != 0) && (mYear2 == 0))
                {
                    sb.Append(" AND " + tabName + ".mnth_year = ? ");
                    mCmd1.Parameters.Add("@mnth_year3", OleDbType.Integer).Value = mYear1;
                }

                
                if (PaidIn != 0)
                {
                    sb.Append(" AND " + tabName + ".paidIn = ? ");
                    mCmd1.Parameters.Add("@PaidIn", OleDbType.Integer).Value = PaidIn;
                }

                // SupType is matched against the unqualified SupType column in supplementary and
                // normal modes alike.
                if (!string.IsNullOrEmpty(SupType))
                {
                    sb.Append(" AND SupType = ? ");
                    mCmd1.Parameters.Add("@SupType", OleDbType.VarChar).Value = SupType;
                }
                
                // Sorting by emp_code keeps each employee's rows adjacent in the returned list.
                sb.Append(" Order by " + tabName + ".emp_code ");

                mCmd1.CommandText = sb.ToString();

                // The reader goes into the shared dr field, so the finally block can close it if
                // mapping throws.
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);

                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        mlist = new List<SalaryStructure>();
                        while (dr.Read())
                        {
                            #region Fill Columns
                            obj = new SalaryStructure();
                            // Text columns use Convert.ToString, which turns DBNull into an empty
                            // string. Numeric columns pass that string through Conversion.Val,
                            // which reads the leading number and gives 0 for empty text, so a NULL
                            // becomes 0 and '12.5x' becomes 12.5.
                            obj.objEmployee.emp_code = Convert.ToInt32(dr["emp_code"]);
                            obj.objEmployee.emp_name = Convert.ToString(dr["emp_name"]);
                            obj.objEmployee.emp_t_code = Convert.ToString(dr["emp_t_code"]);
                            obj.month_daily = Convert.ToString(dr["month_daily"]);
                            obj.hr_rate = Convert.ToDouble(Conversion.Val(Convert.ToString(dr["hr_rate"])));
                            obj.basic = Convert.ToDouble(Conversion.Val(Convert.ToString(dr["basic"])));
                            obj.net_sal = Convert.ToDouble(Conversion.Val(Convert.ToString(dr["net_sal"])));
                            obj.year = Convert.ToInt32(Conversion.Val(Convert.ToString(dr["year"])));
                            // Byte targets such as mnth, P_Count, WebFlag and RedProc throw
                            // OverflowException for values outside 0-255, which makes the whole
                            // call return null.
                            obj.mnth = Convert.ToByte(Conversion.Val(Convert.ToString(dr["mnth"])));

                            obj.wkly_off = Convert.ToDouble(Conversion.Val(Convert.ToString(dr["wkly_off"])));
                            obj.tot_day = Convert.ToDouble(Conversion.Val(Convert.ToString(dr["tot_day"])));
                            obj.day_present = Convert.ToDouble(Conversion.Val(Convert.ToString(dr["day_present"])));
                            // This gr_code value is replaced further down by empgrade.grade, and
                            // that later value is the one copied to objEmployee.gr_code.
                            obj.objGrade.grade = Convert.ToString(dr["gr_code"]);// grade
                            obj.sk_leave = Convert.ToDouble(Conversion.Val(Convert.ToString(dr["sk_leave"])));
                            obj.priv_leave = Convert.ToDouble(Conversion.Val(Convert.ToString(dr["priv_leave"])));
                            obj.cas_leave = Convert.ToDouble(Conversion.Val(Convert.ToString(dr["cas_leave"])));
                            obj.compen_leave_enjoy = Convert.ToDouble(Conversion.Val(Convert.ToString(dr["compen_leave_enjoy"])));
                            obj.ot_hours = Convert.ToDouble(Conversion.Val(Convert.ToString(dr["ot_hours"])));
                            obj.ot_amount = Convert.ToDouble(Conversion.Val(Convert.ToString(dr["ot_amount"])));
                            obj.compen_leave_accrued = Convert.ToDouble(Conversion.Val(Convert.ToString(dr["compen_leave_accrued"])));
                            obj.new_basic = Convert.ToDouble(Conversion.Val(Convert.ToString(dr["new_basic"])));
                            obj.mnth_year = Convert.ToInt32(Conversion.Val(Convert.ToString(dr["mnth_year"])));
                            obj.leave_wo_pay = Convert.ToDouble(Conversion.Val(Convert.ToString(dr["leave_wo_pay"])));
                            obj.paid_holiday = Convert.ToDouble(Conversion.Val(Convert.ToString(dr["paid_holiday"])));
                            obj.prev_mnth_adj = Convert.ToDouble(Conversion.Val(Convert.ToString(dr["prev_mnth_adj"])));
                            obj.amt_bf = Convert.ToDouble(Conversion.Val(Convert.ToString(dr["amt_bf"])));
                            obj.amt_cf = Convert.ToDouble(Conversion.Val(Convert.ToString(dr["amt_cf"])));
                            obj.day_absent = Convert.ToDouble(Conversion.Val(Convert.ToString(dr["day_absent"])));
                            obj.shift_1 = Convert.ToDouble(Conversion.Val(Convert.ToString(dr["shift_1"])));
                            obj.shift_2 = Convert.ToDouble(Conversion.Val(Convert.ToString(dr["shift_2"])));
                            obj.shift_3 = Convert.ToDouble(Conversion.Val(Convert.ToString(dr["shift_3"])));
                            obj.PLEnch = Convert.ToDouble(Conversion.Val(Convert.ToString(dr["plench"])));
                            obj.sk_increm = Convert.ToDouble(Conversion.Val(Convert.ToString(dr["sk_increm"])));
                            obj.cas_increm = Convert.ToDouble(Conversion.Val(Convert.ToString(dr["cas_increm"])));
                            obj.priv_increm = Convert.ToDouble(Conversion.Val(Convert.ToString(dr["priv_increm"])));
                            obj.compen_increm = Convert.ToDouble(Conversion.Val(Convert.ToString(dr["compen_increm"])));
                            obj.OthLeave = Convert.ToDouble(Conversion.Val(Convert.ToString(dr["OthLeave"])));
                            obj.OthIncrement = Convert.ToDouble(Conversion.Val(Convert.ToString(dr["OthIncrement"])));
                            obj.NetPaid = Convert.ToDouble(Conversion.Val(Convert.ToString(dr["NetPaid"])));
                            obj.dd_no = Convert.ToString(dr["dd_no"]);
                            obj.P_Count = Convert.ToByte(Conversion.Val(Convert.ToString(dr["P_Count"])));
                            obj.objBranch.branch = Convert.ToString(dr["br_code"]);
                            // When P_Count is above zero the id is requested under the salary
                            // table's BranchId spelling, otherwise under the branchId spelling of
                            // the empinfo column; the department id follows the same rule.
                            obj.objBranch.BranchId = obj.P_Count > 0 ? Convert.ToInt32(Conversion.Val(Convert.ToString(dr["BranchId"]))) : Convert.ToInt32(Conversion.Val(Convert.ToString(dr["branchId"])));
                            obj.objDepartment.dept = Convert.ToString(dr["dept"]);
                            obj.objDepartment.DeptId = obj.P_Count > 0 ? Convert.ToInt32(Conversion.Val(Convert.ToString(dr["DeptId"]))) : Convert.ToInt32(Conversion.Val(Convert.ToString(dr["deptId"])));

                            obj.objDivision.DivisionId = Convert.ToInt32(Conversion.Val(Convert.ToString(dr["divisionId"])));


                            obj.Mode_Pay = Convert.ToString(dr["Mode_Pay"]);
                            // Mode_Pay, Freeze and ticket_no are stored both on the salary object
                            // and on its objEmployee.
                            obj.objEmployee.mode = Convert.ToString(dr["Mode_Pay"]);
                            obj.SlipType = Convert.ToString(dr["SlipType"]);
                            obj.Freeze = Convert.ToString(dr["Freeze"]);
                            obj.objEmployee.Freeze = Convert.ToString(dr["Freeze"]);
                            obj.PaidIn = Convert.ToInt32(Conversion.Val(Convert.ToString(dr["PaidIn"])));
                            obj.SlipSrNo = Convert.ToInt32(Conversion.Val(Convert.ToString(dr["SlipSrNo"])));
                            obj.TDSIdNo = Convert.ToString(dr["TDSIdNo"]);
                            // A NULL DDDate goes through Convert.ToDateTime(null), which yields
                            // DateTime.MinValue.
                            obj.DDDate = Convert.ToDateTime(dr["DDDate"] == DBNull.Value ? null : dr["DDDate"]);
                            obj.hraexempt = Convert.ToDouble(Conversion.Val(Convert.ToString(dr["hraexempt"])));
                            obj.rpe = Convert.ToDouble(Conversion.Val(Convert.ToString(dr["rpe"])));
                            obj.PFRemarks = Convert.ToString(dr["PFRemarks"]);

                            obj.CLEnch = Convert.ToDouble(Conversion.Val(Convert.ToString(dr["clench"])));
                            obj.skench = Convert.ToDouble(Conversion.Val(Convert.ToString(dr["skench"])));
                            obj.OTEnch = Convert.ToDouble(Conversion.Val(Convert.ToString(dr["otench"])));
                            obj.COEnch = Convert.ToDouble(Conversion.Val(Convert.ToString(dr["coench"])));


                            obj.BkStatId = Convert.ToInt32(Conversion.Val(Convert.ToString(dr["BkStatId"])));


                            obj.dd_com = Convert.ToDouble(Conversion.Val(Convert.ToString(dr["dd_com"])));
                            obj.day_paid = Convert.ToDouble(Conversion.Val(Convert.ToString(dr["day_paid"])));
                            obj.not_hours = Convert.ToDouble(Conversion.Val(Convert.ToString(dr["not_hours"])));
                            obj.ProcessType = Convert.ToString(dr["ProcessType"]);



                            obj.objEmpUnit.UnitID = Convert.ToInt32(Conversion.Val(Convert.ToString(dr["UnitID"])));
                            obj.objCategory.CategoryID = Convert.ToInt32(Conversion.Val(Convert.ToString(dr["CategoryID"])));
                            obj.objGroup.GroupID = Convert.ToInt32(Conversion.Val(Convert.ToString(dr["GroupID"])));
                            obj.objDesignation.DesigId = Convert.ToInt32(Conversion.Val(Convert.ToString(dr["desigid"])));
                            // Batchid is read from the salary table's own column, selected as
                            // tabName.Batchid, even when a batch join is present.
                            obj.objBatch.Batchid = Convert.ToInt32(Conversion.Val(Convert.ToString(dr["Batchid"])));
                            obj.ConvRate = Convert.ToDouble(Conversion.Val(Convert.ToString(dr["ConvRate"])));
                            obj.WebFlag = Convert.ToByte(Conversion.Val(Convert.ToString(dr["WebFlag"])));

                            obj.ESICChallanId = Convert.ToInt32(Conversion.Val(Convert.ToString(dr["ESICChallanId"])));
                            obj.PTChallanId = Convert.ToInt32(Conversion.Val(Convert.ToString(dr["PTChallanId"])));
                            obj.PFChallanId = Convert.ToInt32(Conversion.Val(Convert.ToString(dr["PFChallanId"])));
                            obj.L1 = Convert.ToDouble(Conversion.Val(Convert.ToString(dr["L1"])));
                            obj.L1_increm = Convert.ToDouble(Conversion.Val(Convert.ToString(dr["L1_increm"])));
                            obj.L1_ench = Convert.ToDouble(Conversion.Val(Convert.ToString(dr["L1_ench"])));
                            obj.L2 = Convert.ToDouble(Conversion.Val(Convert.ToString(dr["L2"])));
                            obj.L2_increm = Convert.ToDouble(Conversion.Val(Convert.ToString(dr["L2_increm"])));
                            obj.L2_ench = Convert.ToDouble(Conversion.Val(Convert.ToString(dr["L2_ench"])));
                            obj.L3 = Convert.ToDouble(Conversion.Val(Convert.ToString(dr["L3"])));
                            obj.L3_increm = Convert.ToDouble(Conversion.Val(Convert.ToString(dr["L3_increm"])));
                            obj.L3_ench = Convert.ToDouble(Conversion.Val(Convert.ToString(dr["L3_ench"])));
                            obj.L4 = Convert.ToDouble(Conversion.Val(Convert.ToString(dr["L4"])));
                            obj.L4_increm = Convert.ToDouble(Conversion.Val(Convert.ToString(dr["L4_increm"])));
                            obj.L4_ench = Convert.ToDouble(Conversion.Val(Convert.ToString(dr["L4_ench"])));
                            obj.L5 = Convert.ToDouble(Conversion.Val(Convert.ToString(dr["L5"])));
                            obj.L5_increm = Convert.ToDouble(Conversion.Val(Convert.ToString(dr["L5_increm"])));
                            obj.L5_ench = Convert.ToDouble(Conversion.Val(Convert.ToString(dr["L5_ench"])));
                            obj.CurrencyId = Convert.ToInt32(Conversion.Val(Convert.ToString(dr["CurrencyId"])));
                            obj.AdjustIn = Convert.ToInt32(Conversion.Val(Convert.ToString(dr["AdjustIn"])));
                            obj.SupSubType = Convert.ToString(dr["SupSubType"]);
                            obj.SupType = Convert.ToString(dr["SupType"]);
                            obj.Narration = Convert.ToString(dr["Narration"]);

                            obj.ticket_no = Convert.ToInt32(Conversion.Val(Convert.ToString(dr["ticket_no"])));
                            obj.objEmployee.ticket_no = Convert.ToInt32(Conversion.Val(Convert.ToString(dr["ticket_no"])));

                            obj.objGrade.GradeId = Convert.ToInt32(Conversion.Val(Convert.ToString(dr["GradeId"])));
                            // Overwrites the grade set from gr_code with the empgrade name;
                            // objEmployee.gr_code is copied from it afterwards, so this order
                            // decides which value the employee carries.
                            obj.objGrade.grade = Convert.ToString(dr["grade"]);
                            obj.objGrade.WklyOff = Convert.ToString(dr["WklyOff"]);
                            obj.RedProc = Convert.ToByte(Conversion.Val(Convert.ToString(dr["RedProc"])));
                            obj.mda_point = Convert.ToDouble(Conversion.Val(Convert.ToString(dr["mda_point"])));
                            obj.cri_point = Convert.ToDouble(Conversion.Val(Convert.ToString(dr["cri_point"])));
                            obj.plb_point = Convert.ToDouble(Conversion.Val(Convert.ToString(dr["plb_point"])));

                            obj.processed = Convert.ToString(dr["processed"]);
                            obj.objEmployee.Email = Convert.ToString(dr["Email"]);

                            // Fills a1..a60, d1..d60 and v1..v200 by reflection using the names
                            // built for the select list. If SalaryStructure lacks one of them,
                            // GetProperty returns null, the call throws, and the whole list comes
                            // back null.
                            for (int i = 0; i < 60; i++)
                            {
                                obj.GetType().GetProperty("a" + (i + 1).ToString()).SetValue(obj, Convert.ToDouble(Conversion.Val(Convert.ToString(dr["a" + (i + 1).ToString()]))), null);
                            }

                            for (int i = 0; i < 60; i++)
                            {
                                obj.GetType().GetProperty("d" + (i + 1).ToString()).SetValue(obj, Convert.ToDouble(Conversion.Val(Convert.ToString(dr["d" + (i + 1).ToString()]))), null);
                            }

                            for (int i = 0; i < 200; i++)
                            {
                                obj.GetType().GetProperty("v" + (i + 1).ToString()).SetValue(obj, Convert.ToDouble(Conversion.Val(Convert.ToString(dr["v" + (i + 1).ToString()]))), null);
                            }

                            // Copies grade, branch and department, already resolved above, into
                            // objEmployee, so these copies must stay after those assignments.
                            obj.objEmployee.GradeId = obj.objGrade.GradeId;
                            obj.objEmployee.gr_code = obj.objGrade.grade;
                            obj.objEmployee.BranchId = obj.objBranch.BranchId;
                            obj.objEmployee.br_code = obj.objBranch.branch;
                            obj.objEmployee.DeptId = obj.objDepartment.DeptId;
                            obj.objEmployee.dept = obj.objDepartment.dept;
                            // A NULL promotion date becomes DateTime.MinValue, as with DDDate.
                            obj.objEmployee.dt_promot = Convert.ToDateTime(dr["dt_promot"] == DBNull.Value ? null : dr["dt_promot"]);

                            // Read only under the flags that selected these columns; asking the
                            // reader for an absent column name throws.
                            if (isSuplimenDelete)
                            {
                                obj.lock_st = Convert.ToString(dr["lock_st"]);
                                obj.objBatch.Remark = Convert.ToString(dr["Remark"]);
                            }

                            if (batchId > 0)
                            {
                                obj.objBatch.BatchCode = Convert.ToString(dr["BatchCode"]);
                            }
                            #endregion Fill Columns

                            mlist.Add(obj);
                        }
                    }

                    // Closes the reader after the loop; the finally block closes it only if it is
                    // still open, which covers exceptions thrown during mapping.
                    dr.Close();
                }

                return mlist;

            }
            catch (Exception ex)
            {
                // Resolves the type named by MYNAMESPACE for the log entry, logs the exception as
                // non-fatal and returns null, the same value returned for no rows.
                Type ttt = System.Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch list.", ex, ttt, ExceptionHandler.ExceptionType.NonFatalException);
                return null;
            }
            finally
            {
                if (dr != null)
                    if (!dr.IsClosed)
                        dr.Close();
            }
        }

        /// <summary>
        /// Returns caller-selected salary-table columns for employees passing the standard filter
        /// and, when fromMnth_year is nonzero, for that single mnth_year. Returns null when the
        /// data set is null, holds no table, or anything throws; this overload uses a DataSet
        /// instead of a reader, so there is nothing to close.
        /// </summary>
        public DataTable GetList(FilterAndFields objFilterAndFields)
        {
            try
            {
                DataTable opDt = null;
                DataSet opDs = null;

                DBCommon.GetCommand(ref mCmd1);
                mCmd1.Parameters.Clear();
                sb = new StringBuilder();
                sb.Append(" SELECT ");
                // Each field name is bracketed with any ] doubled, so a]b becomes [a]]b], and
                // every field is qualified with tabName, so only salary-table columns can be
                // requested.
                foreach (PageField objPageFieldDAL in objFilterAndFields.PageFieldList)
                {
                    sb.Append(tabName);
                    sb.Append(".[");
                    sb.Append(objPageFieldDAL.FieldName.Replace("]", "]]"));
                    sb.Append("],");
                }
                // Drops the comma after the last field. With an empty PageFieldList there is no
                // comma, so this removes the space after SELECT, the query fails, and the catch
                // returns null.
                sb.Remove(sb.Length - 1, 1);
                sb.Append(" FROM empinfo INNER JOIN ");
                sb.Append(tabName);
                sb.Append(" ON empinfo.emp_code = ");
                sb.Append(tabName);
                sb.Append(".emp_code ");
                sb.Append(" WHERE 1=1 ");

                sb.Append(SpinePayFilters.BuildStdCondition(objFilterAndFields.Filters, objSpineUserIdentity, "empinfo"));

                // mnth_year is unqualified here, so it resolves only if just one of empinfo and
                // the salary table has that column.
                if (objFilterAndFields.ReportFilters.fromMnth_year != 0)
                {
                    sb.Append(" AND mnth_year = ? ");
                    mCmd1.Parameters.Add("@mnth_year", OleDbType.Integer).Value = objFilterAndFields.ReportFilters.fromMnth_year;
                }
                mCmd1.CommandText = sb.ToString();

                // ExecDataSet fills a DataSet, and only its first table is returned.
                opDs = objDB.ExecDataSet(mCmd1.CommandText, mCmd1.Parameters);

                if (opDs != null)
                {
                    if (opDs.Tables.Count > 0)
                    {
                        opDt = opDs.Tables[0];
                    }
                }

                return opDt;

            }
            catch (Exception ex)
            {
                // Logs under its own message as non-fatal and returns null.
                Type ttt = System.Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch Employee CTC list.", ex, ttt, ExceptionHandler.ExceptionType.NonFatalException);
                return null;
            }
        }
    }
}
