/*
 * Applies leave-adjustment transactions to the salary structure of the employees in one payroll
 * batch for one month. The month record gives a date window, the batch's salary-structure rows
 * give each employee's current leave increment columns, and the adjustment rows in that window are
 * summed per leave type for each employee. Each nonzero sum is subtracted from the matching
 * increment column. The result is saved per employee either as column values or, when the
 * UseLeaveAdjVariable setup is "1", under configured variable codes. The first failed save, or any
 * exception, stops processing, sets ErrorMsg and returns false.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using DraroTro.BO;
using DraroTro.BO.Salary;
using DaldeNix.DAL;
using SylaTec;
using SpinePayCommon.DAL;
using System.Data.SqlClient;
using SpinePayCommon.BLL;
using DaldeNix.BO;
using System.Web.UI.WebControls;
using Microsoft.VisualBasic;

namespace DaldeNix.BLL
{
    public partial class SalaryProcessManager
    {
        /// <summary>
        /// mnth_year is a packed month-year value split by CommonFunctions, and
        /// objBatchMast.Batchid limits the structure rows to one batch. Returns true when there are
        /// no adjustment rows or every save affected at least one row.
        /// </summary>
        private bool UploadLeaveAdjustment(int mnth_year, BatchMast objBatchMast)
        {
            try
            {
                // Result is never reassigned, so the success path always returns true, and every
                // failure returns false directly.
                bool Result = true;
                DataTable dt_emp_var;

                SalaryMonthDB objSalaryMonthDB = new SalaryMonthDB(mCompanyCode);
                SalaryStructureDB objSalaryStrDB = new SalaryStructureDB(SalaryStructure.SalaryPayType.SalaryStr, objSpineUserIdentity);
                // Assigns the class-level objSalaryProcessDB field rather than a local, so other
                // members of this partial class see this instance after the call.
                objSalaryProcessDB = new SalaryProcessDB(mCompanyCode);

                Dictionary<string, object> dic_var = null, dic_var1 = null;
                AppSetUpDB objAppSetUpDB = new AppSetUpDB(mCompanyCode);

                // The "Process" setup list is read once up front. Its leave-adjustment flags and
                // codes are only looked up later, when adjustment rows exist.
                List<SpinePayCommon.BO.AppSetUp> lstAppSetUp = objAppSetUpDB.GetList("Process");
                // These nullable sums first hold the adjusted days per leave type and are then
                // overwritten with the new increment value for that type.
                double? PriviledgeVar = 0, SickVar = 0, CasualVar = 0, OfficialVar = 0, CompOffVar = 0;
                double? L1Var = 0, L2Var = 0, L3Var = 0, L4Var = 0, L5Var = 0;
                double var_val = 0;

                // objSalMon supplies DTFrom and ProcessDT for the adjustment window. A null month
                // record would raise an exception when those are read and end in the catch block.
                SalaryMonth objSalMon = objSalaryMonthDB.GetItem(Convert.ToByte(CommonFunctions.GetMnthFromMnthYear(mnth_year)), CommonFunctions.GetYearFromMnthYear(mnth_year));
                // Asks for the employee identifiers plus the ten increment columns that the
                // per-type blocks below read by their bare names (priv_increm, sk_increm and so
                // on).
                List<string> LstNonSearchProperties = new List<string>() { "empinfo.emp_t_code", "atten_basket.emp_code","atten_basket.sk_increm",
                    "atten_basket.priv_increm","atten_basket.othincrement","atten_basket.cas_increm","atten_basket.compen_increm",
                    "atten_basket.L1_increm","atten_basket.L2_increm","atten_basket.L3_increm","atten_basket.L4_increm","atten_basket.L5_increm"};

                // Each employee is expected to have one row here, since later reads take only the
                // first matching row.
                dt_emp_var = objSalaryStrDB.GetList((StandardFilters)null, LstNonSearchProperties, mnth_year, objBatchMast.Batchid);

                // Distinct employee codes from the batch narrow the adjustment query to these
                // employees.
                List<int> EmpCodelist = dt_emp_var.AsEnumerable().Select(x => Convert.ToInt32(x["emp_code"])).Distinct().ToList();

                // The window runs from DTFrom to one day past ProcessDT. The "2" and mnth_year
                // arguments are passed through unchanged to the data layer.
                DataTable dt_Leave_adj = objSalaryProcessDB.GetLeaveAdjTrans(EmpCodelist, objSalMon.DTFrom, objSalMon.ProcessDT.AddDays(1), "2", mnth_year);

                // With no adjustment rows nothing is written and the method returns true.
                if (dt_Leave_adj != null && dt_Leave_adj.Rows.Count > 0)
                {
                    // Only employees with at least one adjustment row are visited in the loop
                    // below.
                    List<int> EmpCodeList_leave_adj = dt_Leave_adj.AsEnumerable().Select(x => Convert.ToInt32(string.Concat(x["emp_code"]))).Distinct().ToList();

                    DataTable adjLeaves = null, dt_leave = null;
                    double leave_days = 0;



                    // True only when the setup value is exactly "1". A missing entry yields null,
                    // which compares unequal and gives false.
                    bool UseLeaveAdjVariable = lstAppSetUp.FirstOrDefault(x => x.SetupType == "UseLeaveAdjVariable")?.SetupValue == "1" ? true : false;

                    // All codes are string.Empty when the flag is off. A missing setup entry gives
                    // null, and both cases are treated as "not configured" by the
                    // IsNullOrWhiteSpace checks below.
                    string VariableCode = UseLeaveAdjVariable ? lstAppSetUp.FirstOrDefault(x => x.SetupType == "LeaveAdjVariableCode")?.SetupValue : string.Empty;
                    string PriviledgeVarableCode = UseLeaveAdjVariable ? lstAppSetUp.FirstOrDefault(x => x.SetupType == "LeaveAdjPLVarCode")?.SetupValue : string.Empty;
                    string SickVarableCode = UseLeaveAdjVariable ? lstAppSetUp.FirstOrDefault(x => x.SetupType == "LeaveAdjSLVarCode")?.SetupValue : string.Empty;
                    string CasualVarableCode = UseLeaveAdjVariable ? lstAppSetUp.FirstOrDefault(x => x.SetupType == "LeaveAdjCLVarCode")?.SetupValue : string.Empty;
                    string OfficialVarableCode = UseLeaveAdjVariable ? lstAppSetUp.FirstOrDefault(x => x.SetupType == "LeaveAdjOLVarCode")?.SetupValue : string.Empty;
                    string CompOffVarableCode = UseLeaveAdjVariable ? lstAppSetUp.FirstOrDefault(x => x.SetupType == "LeaveAdjCOVarCode")?.SetupValue : string.Empty;
                    string L1VarableCode = UseLeaveAdjVariable ? lstAppSetUp.FirstOrDefault(x => x.SetupType == "LeaveAdjL1VarCode")?.SetupValue : string.Empty;
                    string L2VarableCode = UseLeaveAdjVariable ? lstAppSetUp.FirstOrDefault(x => x.SetupType == "LeaveAdjL2VarCode")?.SetupValue : string.Empty;
                    string L3VarableCode = UseLeaveAdjVariable ? lstAppSetUp.FirstOrDefault(x => x.SetupType == "LeaveAdjL3VarCode")?.SetupValue : string.Empty;
                    string L4VarableCode = UseLeaveAdjVariable ? lstAppSetUp.FirstOrDefault(x => x.SetupType == "LeaveAdjL4VarCode")?.SetupValue : string.Empty;
                    string L5VarableCode = UseLeaveAdjVariable ? lstAppSetUp.FirstOrDefault(x => x.SetupType == "LeaveAdjL5VarCode")?.SetupValue : string.Empty;


                    foreach (int emp_code in EmpCodeList_leave_adj)
                    {
                        // Fresh dictionaries per employee keep one employee's keys from reaching
                        // the next save. dic_var maps column names to new values, and dic_var1
                        // maps variable codes to new values.
                        dic_var = new Dictionary<string, object>();
                        dic_var1 = new Dictionary<string, object>();
                        adjLeaves = new DataTable();
                        dt_leave = new DataTable();


                        // Safe to copy because the employee code came from these same rows, so at
                        // least one matches. On the next line, CopyToDataTable throws
                        // InvalidOperationException if no structure row matches, and the method
                        // then ends in the catch block.
                        adjLeaves = dt_Leave_adj.AsEnumerable().Where(x => Convert.ToInt32(string.Concat(x["emp_code"])) == (emp_code)).CopyToDataTable();
                        dt_leave = dt_emp_var.AsEnumerable().Where(x => Convert.ToInt32(string.Concat(x["emp_code"])) == (emp_code)).CopyToDataTable();

                        // After the per-type blocks, leave_days holds the new value of the last
                        // type, in the order PL, SL, CL, OL, CO, L1 to L5, whose sum was nonzero.
                        // The single VariableCode fallback below uses that value. AppType is
                        // compared upper-cased, and Conversion.Val turns blank or non-numeric
                        // EnchDays into 0.
                        leave_days = 0;


                        //Priviledge increment
                        PriviledgeVar = adjLeaves.AsEnumerable().Where(a => Convert.ToString(a["AppType"]).ToUpper() == "PL").Sum(a => Conversion.Val(a["EnchDays"]));




                        //Sick increment
                        SickVar = adjLeaves.AsEnumerable().Where(a => Convert.ToString(a["AppType"]).ToUpper() == "SL").Sum(a => Conversion.Val(a["EnchDays"]));

                        //Casual increment
                        CasualVar = adjLeaves.AsEnumerable().Where(a => Convert.ToString(a["AppType"]).ToUpper() == "CL").Sum(a => Conversion.Val(a["EnchDays"]));

                        //Official increment
                        OfficialVar = adjLeaves.AsEnumerable().Where(a => Convert.ToString(a["AppType"]).ToUpper() == "OL").Sum(a => Conversion.Val(a["EnchDays"]));

                        //Compensatory increment
                        CompOffVar = adjLeaves.AsEnumerable().Where(a => Convert.ToString(a["AppType"]).ToUpper() == "CO" || Convert.ToString(a["AppType"]).ToUpper() == "CO+").Sum(a => Conversion.Val(a["EnchDays"]));


                        //Leave Type1 increment
                        L1Var = adjLeaves.AsEnumerable().Where(a => Convert.ToString(a["AppType"]).ToUpper() == "L1").Sum(a => Conversion.Val(a["EnchDays"]));

                        //Leave Type2 increment
                        L2Var = adjLeaves.AsEnumerable().Where(a => Convert.ToString(a["AppType"]).ToUpper() == "L2").Sum(a => Conversion.Val(a["EnchDays"]));

                        //Leave Type3 increment
                        L3Var = adjLeaves.AsEnumerable().Where(a => Convert.ToString(a["AppType"]).ToUpper() == "L3").Sum(a => Conversion.Val(a["EnchDays"]));

                        //Leave Type4 increment
                        L4Var = adjLeaves.AsEnumerable().Where(a => Convert.ToString(a["AppType"]).ToUpper() == "L4").Sum(a => Conversion.Val(a["EnchDays"]));

                        //Leave Type5 increment
                        L5Var = adjLeaves.AsEnumerable().Where(a => Convert.ToString(a["AppType"]).ToUpper() == "L5").Sum(a => Conversion.Val(a["EnchDays"]));




                        // Example: priv_increm is 5 and the PL rows have EnchDays 2 and 1.5, so
                        // PriviledgeVar becomes 3.5 and the new value 5 - 3.5 = 1.5 is stored
                        // under "priv_increm". A type whose summed days are zero is skipped, so
                        // its column is not sent to Save.
                        if (PriviledgeVar != 0)
                        {
                            var_val = dt_leave.AsEnumerable().Select(x => Conversion.Val(string.Concat(x["priv_increm"]))).FirstOrDefault();
                            PriviledgeVar = var_val - PriviledgeVar;
                            dic_var.Add("priv_increm", Conversion.Val(PriviledgeVar));

                            // A per-type variable entry is added only when the new value is
                            // nonzero and a code is configured. Two types sharing one code would
                            // make Dictionary.Add throw on the repeated key, ending in the catch
                            // block.
                            leave_days = Conversion.Val(PriviledgeVar);
                            if (leave_days != 0 && UseLeaveAdjVariable && !string.IsNullOrWhiteSpace(PriviledgeVarableCode))
                            {
                                dic_var1.Add(PriviledgeVarableCode, leave_days);
                            }
                        }
                        // Same pattern for SL rows against sk_increm.
                        if (SickVar != 0)
                        {
                            var_val = dt_leave.AsEnumerable().Select(x => Conversion.Val(string.Concat(x["sk_increm"]))).FirstOrDefault();
                            SickVar = var_val - SickVar;
                            dic_var.Add("sk_increm", Conversion.Val(SickVar));

                            leave_days = Conversion.Val(SickVar);
                            if (leave_days != 0 && UseLeaveAdjVariable && !string.IsNullOrWhiteSpace(SickVarableCode))
                            {
                                dic_var1.Add(SickVarableCode, leave_days);
                            }
                        }
                        // Same pattern for CL rows against cas_increm.
                        if (CasualVar != 0)
                        {
                            var_val = dt_leave.AsEnumerable().Select(x => Conversion.Val(string.Concat(x["cas_increm"]))).FirstOrDefault();
                            CasualVar = var_val - CasualVar;
                            dic_var.Add("cas_increm", Conversion.Val(CasualVar));

                            leave_days = Conversion.Val(CasualVar);
                            if (leave_days != 0 && UseLeaveAdjVariable && !string.IsNullOrWhiteSpace(CasualVarableCode))
                            {
                                dic_var1.Add(CasualVarableCode, leave_days);
                            }
                        }
                        // Same pattern for OL rows against othincrement.
                        if (OfficialVar != 0)
                        {
                            var_val = dt_leave.AsEnumerable().Select(x => Conversion.Val(string.Concat(x["othincrement"]))).FirstOrDefault();
                            OfficialVar = var_val - OfficialVar;
                            dic_var.Add("othincrement", Conversion.Val(OfficialVar));

                            leave_days = Conversion.Val(OfficialVar);
                            if (leave_days != 0 && UseLeaveAdjVariable && !string.IsNullOrWhiteSpace(OfficialVarableCode))
                            {
                                dic_var1.Add(OfficialVarableCode, leave_days);
                            }
                        }
                        // Both CO and CO+ rows were summed into CompOffVar, so both reduce
                        // compen_increm.
                        if (CompOffVar != 0)
                        {
                            var_val = dt_leave.AsEnumerable().Select(x => Conversion.Val(string.Concat(x["compen_increm"]))).FirstOrDefault();
                            CompOffVar = var_val - CompOffVar;
                            dic_var.Add("compen_increm", Conversion.Val(CompOffVar));

                            leave_days = Conversion.Val(CompOffVar);
                            if (leave_days != 0 && UseLeaveAdjVariable && !string.IsNullOrWhiteSpace(CompOffVarableCode))
                            {
                                dic_var1.Add(CompOffVarableCode, leave_days);
                            }
                        }
                        // Same pattern for the L1 to L5 types against their L1_increm to L5_increm
                        // columns.
                        if (L1Var != 0)
                        {
                            var_val = dt_leave.AsEnumerable().Select(x => Conversion.Val(string.Concat(x["L1_increm"]))).FirstOrDefault();
                            L1Var = var_val - L1Var;
                            dic_var.Add("L1_increm", Conversion.Val(L1Var));

                            leave_days = Conversion.Val(L1Var);
                            if (leave_days != 0 && UseLeaveAdjVariable && !string.IsNullOrWhiteSpace(L1VarableCode))
                            {
                                dic_var1.Add(L1VarableCode, leave_days);
                            }
                        }
                        if (L2Var != 0)
                        {
                            var_val = dt_leave.AsEnumerable().Select(x => Conversion.Val(string.Concat(x["L2_increm"]))).FirstOrDefault();
                            L2Var = var_val - L2Var;
                            // Boxing a double? that has a value yields a boxed double, so Save
                            // receives the same value type here as for the columns stored through
                            // Conversion.Val.
                            dic_var.Add("L2_increm", L2Var);

                            leave_days = Conversion.Val(L2Var);
                            if (leave_days != 0 && UseLeaveAdjVariable && !string.IsNullOrWhiteSpace(L2VarableCode))
                            {
                                dic_var1.Add(L2VarableCode, leave_days);
                            }
                        }
                        if (L3Var != 0)
                        {
                            var_val = dt_leave.AsEnumerable().Select(x => Conversion.Val(string.Concat(x["L3_increm"]))).FirstOrDefault();
                            L3Var = var_val - L3Var;
                            dic_var.Add("L3_increm", L3Var);

                            leave_days = Conversion.Val(L3Var);
                            if (leave_days != 0 && UseLeaveAdjVariable && !string.IsNullOrWhiteSpace(L3VarableCode))
                            {
                                dic_var1.Add(L3VarableCode, leave_days);
                            }
                        }
                        if (L4Var != 0)
                        {
                            var_val = dt_leave.AsEnumerable().Select(x => Conversion.Val(string.Concat(x["L4_increm"]))).FirstOrDefault();
                            L4Var = var_val - L4Var;
                            dic_var.Add("L4_increm", L4Var);

                            leave_days = Conversion.Val(L4Var);
                            if (leave_days != 0 && UseLeaveAdjVariable && !string.IsNullOrWhiteSpace(L4VarableCode))
                            {
                                dic_var1.Add(L4VarableCode, leave_days);
                            }
                        }
                        if (L5Var != 0)
                        {
                            var_val = dt_leave.AsEnumerable().Select(x => Conversion.Val(string.Concat(x["L5_increm"]))).FirstOrDefault();
                            L5Var = var_val - L5Var;
                            dic_var.Add("L5_increm", L5Var);

                            leave_days = Conversion.Val(L5Var);
                            if (leave_days != 0 && UseLeaveAdjVariable && !string.IsNullOrWhiteSpace(L5VarableCode))
                            {
                                dic_var1.Add(L5VarableCode, leave_days);
                            }
                        }

                        // With the flag on, the column updates built above are discarded. Per-type
                        // variable codes win if any were added. Otherwise, the one VariableCode
                        // gets leave_days. Example: PL and SL are both nonzero with no per-type
                        // codes configured, so the SL new value is saved under VariableCode.
                        if (UseLeaveAdjVariable)
                        {
                            dic_var = new Dictionary<string, object>();
                            if (dic_var1 != null && dic_var1.Count > 0)
                            {
                                dic_var = dic_var1;
                            }
                            else
                            {
                                if (leave_days != 0 && !string.IsNullOrWhiteSpace(VariableCode))
                                {
                                    dic_var.Add(VariableCode, leave_days);
                                }
                            }
                        }

                        // An employee with no nonzero type, or with no variable entry when the
                        // flag is on, gets no save call.
                        if (dic_var != null && dic_var.Count > 0)
                        {
                            // A result of zero or fewer affected rows counts as failure and stops
                            // the loop, so the remaining employees are not processed.
                            int row_effected = objSalaryStrDB.Save(dic_var, mnth_year, emp_code);
                            if (row_effected <= 0)
                            {
                                // The message names the employee by emp_t_code taken from the
                                // adjustment rows.
                                ErrorMsg = "Something went wrong while updating leave adjustment for employee - " + dt_Leave_adj.AsEnumerable().Where(x => Convert.ToInt32(string.Concat(x["emp_code"])) == (emp_code))
                                        .Select(x => Convert.ToString(string.Concat(x["emp_t_code"]))).FirstOrDefault();
                                return false;
                            }
                        }

                        // Resets the sums so no per-type value is left over when the next employee
                        // begins.
                        PriviledgeVar = 0;
                        SickVar = 0;
                        CasualVar = 0;
                        OfficialVar = 0;
                        CompOffVar = 0;
                        L1Var = 0;
                        L2Var = 0;
                        L3Var = 0;
                        L4Var = 0;
                        L5Var = 0;


                    }
                }

                return Result;
            }
            catch (Exception ex)
            {
                // The logged type is resolved from the name held in MYNAMESPACE, and the full
                // exception goes to the log.
                Type objType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Failed to UploadLeaveAdjustment.", ex, objType, ExceptionHandler.ExceptionType.Error);
                // Callers see only this generic ErrorMsg. The detail lives in the exception log.
                ErrorMsg = "failed to execute.";
                return false;
            }
        }

    }
}
