/*
 * Caps the provident fund, pension and EDLI figures already stored for one salary batch, so that
 * each employee's amounts, summed over every batch of the same period, stay within salary
 * ceilings. RestrictStatutoryPF reads switches from the application setup list and column codes
 * from the column setup list. It may then load per-employee ceilings from EmpPayHis and EmpPay.
 * One grouped query returns, per employee, the period totals and this batch's share of each
 * column. The loop derives this batch's allowed amounts from the gap between the two and writes
 * them to ATTEN or SUPLIMEN through the caller's transaction object. Ceilings and column codes
 * live in class fields rather than locals, and one parameter collection on mCmd1 is reused for
 * every statement.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using PelriZa;
using SpinePayCommon.BO;
using DraroTro.BO;
using System.Data.OleDb;
using System.Text;
using SylaTec;
using PelriZa.Interface;
using System.Data.Common;
using System.Dynamic;
using Microsoft.VisualBasic;
using static Microsoft.VisualBasic.Conversion;

namespace DaldeNix.DAL
{
    public partial class SalaryProcessDB
    {
        /// <summary>
        /// Returns 1 once every employee row has been updated, or -1 if any step throws. Updates
        /// already sent through objDBTrans before the failure are not undone here. ForBatch picks
        /// the target table: 0 means ATTEN with employees from BATCHTRANS; any other value means
        /// SUPLIMEN. ForBatch 2 also takes part in the arrear test further down.
        /// </summary>
        public Int32 RestrictStatutoryPF(List<ColumnSetup> columnSetupList, List<AppSetUp> lstAppSetUp, Int32 batchId, Int32 mnth_year, Int32 PaidIn, byte ForBatch, IDatabase objDBTrans) {
            StringBuilder sbSQL = new StringBuilder();
            try {
                double dblPFAppAmt = 0, dblEdli21AppAmt = 0, dblEdli22AppAmt = 0, dblCurTotalPFContri = 0, dblPFAppAmt_My = 0;
                int strIntlValue = 0;
                double maxAdminPer = 12;

                // mCmd1 is only used for its Parameters collection, which is handed to objDBTrans.
                // It is cleared and refilled before each query, and the parameters are matched by
                // position, not by name.
                PelriZa.DBCommon.GetCommand(ref mCmd1);


                // A missing setup row gives an empty string, and Val turns that into 0, so each
                // switch defaults to off. A value that does not fit in a byte makes Convert.ToByte
                // throw, and the method returns -1.
                RestrictPFStatutoryBasedOn = Convert.ToByte(Val(lstAppSetUp.Where(a => a.SetupType == "RestrictPFStatBasedOn")?.FirstOrDefault()?.SetupValue ?? ""));
                RestrictPF = Convert.ToByte(Val(lstAppSetUp.Where(a => a.SetupType == "RestrictPF")?.FirstOrDefault()?.SetupValue ?? ""));
                RestrictPFBasedOn = Convert.ToByte(Val(lstAppSetUp.Where(a => a.SetupType == "RestrictPFBasedOn")?.FirstOrDefault()?.SetupValue ?? ""));
                var considerStructureForArrear = Convert.ToByte(Val(lstAppSetUp.Where(a => a.SetupType == "ConsiderStructureForArrear")?.FirstOrDefault()?.SetupValue ?? ""));
                var restrictPFContribution = Convert.ToByte(Val(lstAppSetUp.Where(a => a.SetupType == "RestrictPFContribution")?.FirstOrDefault()?.SetupValue ?? ""));
                List<String> lstFormulas = new List<string>();

                dblPFAppAmt = 0;
                dblEdli21AppAmt = 0;
                dblEdli22AppAmt = 0;
                dblCurTotalPFContri = 0;
                dblPFAppAmt_My = 0;
                maxAdminPer = 12;

                // For a fixed range of periods the PF rate drops from 12 to 10 percent.
                // RestrictPFStatutoryBasedOn decides which value is tested against that range: 1
                // tests mnth_year, and 0 tests PaidIn.
                if ((mnth_year >= 202005 && mnth_year <= 202007 && RestrictPFStatutoryBasedOn == 1) || (PaidIn >= 202005 && PaidIn <= 202007 && RestrictPFStatutoryBasedOn == 0)) {
                    maxAdminPer = 10;
                }

                // Periods below a fixed mnth_year threshold use the lower set of ceilings, and the
                // rest use the higher set. The pension and PF salary ceilings set here can be
                // replaced per employee inside the loop.
                if (mnth_year < 202609) {
                    maxPensionCont = 1250;
                    maxEmployerCont = 0;
                    maxPfSalAmt = 15000;
                    maxEdli21Amt = 57;
                    maxEdli22Amt = 15;
                    maxAdminChgAmt = 75;
                    maxPensionSalAmt = 15000;
                }
                else {
                    maxPensionCont = 2083;
                    maxEmployerCont = 0;
                    maxPfSalAmt = 25000;
                    maxEdli21Amt = 125;
                    maxEdli22Amt = 25;
                    maxAdminChgAmt = 125;
                    maxPensionSalAmt = 25000;
                }

                // Each code is spliced into the SQL text as a column name, so it must name a
                // column that exists in every table queried and updated below.
                PfContCode = columnSetupList.Where(a => a.SetupName == "P.F Contribution").FirstOrDefault()?.col_code ?? "";
                PFCode = columnSetupList.Where(a => a.SetupName == "PROV.FUND").FirstOrDefault()?.col_code ?? "";
                PFSalCode = columnSetupList.Where(a => a.SetupName == "P.F Column").FirstOrDefault()?.col_code ?? "";
                PensionCode = columnSetupList.Where(a => a.SetupName == "Pension_Cont.").FirstOrDefault()?.col_code ?? "";
                PensionSalCode = columnSetupList.Where(a => a.SetupName == "Pension Sal.").FirstOrDefault()?.col_code ?? "";
                VPFcode = columnSetupList.Where(a => a.SetupName == "VPF").FirstOrDefault()?.col_code ?? "";
                EdliSalCode = columnSetupList.Where(a => a.SetupName == "EDLI Sal.").FirstOrDefault()?.col_code ?? "";
                Edli21Code = columnSetupList.Where(a => a.SetupName == "EDLI #21").FirstOrDefault()?.col_code ?? "";
                Edli22Code = columnSetupList.Where(a => a.SetupName == "EDLI #22").FirstOrDefault()?.col_code ?? "";
                AdminCrgCode = columnSetupList.Where(a => a.SetupName == "Admin.Charges").FirstOrDefault()?.col_code ?? "";
                EsicCode = columnSetupList.Where(a => a.SetupName == "E.S.I.C").FirstOrDefault()?.col_code ?? "";
                EsicColCode = columnSetupList.Where(a => a.SetupName == "E.S.I.C Column").FirstOrDefault()?.col_code ?? "";

                DataTable dtEmpPayHis = null, dtEmpPay = null;

                // Per-employee ceilings are loaded only when both switches are 1: EmpPayHis for
                // the period's structure and EmpPay for the current one. In all other cases the
                // two tables stay null, and the fixed ceilings above apply.
                if (RestrictPF == 1 && RestrictPFBasedOn == 1) {
                    sbSQL.Clear();
                    sbSQL.Append(" SELECT EMP_CODE, " + PFSalCode + ", " + PensionSalCode + " FROM EmpPayHis ");
                    sbSQL.Append(" WHERE mnth_year = ? ");
                    sbSQL.Append(" AND  emp_code IN ( SELECT emp_code from DAYSSAL where batchid = ? ) ");
                    mCmd1.Parameters.Clear();
                    mCmd1.Parameters.Add("@mnth_year", OleDbType.Integer).Value = mnth_year;
                    mCmd1.Parameters.Add("@batchId", OleDbType.Integer).Value = batchId;
                    dtEmpPayHis = objDBTrans.TransDataSet(sbSQL.ToString(), mCmd1.Parameters).Tables[0];

                    sbSQL.Clear();
                    sbSQL.Append(" SELECT EMP_CODE, " + PFSalCode + ", " + PensionSalCode + " FROM EmpPay ");
                    sbSQL.Append(" WHERE 1 = 1 ");
                    sbSQL.Append(" AND  emp_code IN ( SELECT emp_code from DAYSSAL where batchid = ? ) ");
                    mCmd1.Parameters.Clear();
                    mCmd1.Parameters.Add("@batchId", OleDbType.Integer).Value = batchId;
                    dtEmpPay = objDBTrans.TransDataSet(sbSQL.ToString(), mCmd1.Parameters).Tables[0];
                }

                // Each "s" column sums a value over all batches in the period for one employee.
                // Each "Cur" column uses IIF to sum only the rows of this batch. The earlier
                // batches' share is therefore s minus Cur, and that figure drives every cap below.
                sbSQL.Clear();
                sbSQL.Append(" SELECT DEDSAL.EMP_CODE, EMPINFO.DO_BIRTH, ");
                sbSQL.Append("SUM(" + PfContCode + ")  AS s" + PfContCode + "," +
                    "SUM(" + PFCode + ")  AS s" + PFCode + ",SUM(" + PFSalCode + ")  AS s" + PFSalCode + ",SUM(" + PensionCode + ")  AS s" + PensionCode + ",SUM(" + PensionSalCode + ")  AS s" + PensionSalCode + ",SUM(" + VPFcode + ")  AS s" + VPFcode + ",SUM(" + EdliSalCode + ")  AS s" + EdliSalCode + ",SUM(" + Edli21Code + ")  AS s" + Edli21Code + ",SUM(" + Edli22Code + ")  AS s" + Edli22Code + ",SUM(" + AdminCrgCode + ")  AS s" + AdminCrgCode + ",SUM(" + EsicCode + ")  AS s" + EsicCode + ",SUM(" + EsicColCode + ")  AS s" + EsicColCode + "");
                sbSQL.Append(", SUM(IIF(DEDSAL.BATCHID = ?, " + PfContCode + ", 0)) AS Cur" + PfContCode + "");
                sbSQL.Append(", SUM(IIF(DEDSAL.BATCHID = ?, " + PFCode + ", 0)) AS Cur" + PFCode + "");
                sbSQL.Append(", SUM(IIF(DEDSAL.BATCHID = ?, " + PFSalCode + ", 0)) AS Cur" + PFSalCode + "");
                sbSQL.Append(", SUM(IIF(DEDSAL.BATCHID = ?, " + PensionCode + ", 0)) AS Cur" + PensionCode + "");
                sbSQL.Append(", SUM(IIF(DEDSAL.BATCHID = ?, " + PensionSalCode + ", 0)) AS Cur" + PensionSalCode + "");
                sbSQL.Append(", SUM(IIF(DEDSAL.BATCHID = ?, " + EdliSalCode + ", 0)) AS Cur" + EdliSalCode + "");
                sbSQL.Append(", SUM(IIF(DEDSAL.BATCHID = ?, " + Edli21Code + ", 0)) AS Cur" + Edli21Code + "");
                sbSQL.Append(", SUM(IIF(DEDSAL.BATCHID = ?, " + Edli22Code + ", 0)) AS Cur" + Edli22Code + "");
                sbSQL.Append(", SUM(IIF(DEDSAL.BATCHID = ?, " + AdminCrgCode + ", 0)) AS Cur" + AdminCrgCode + "");
                sbSQL.Append(", SUM(IIF(DEDSAL.BATCHID = ?, " + EsicCode + ", 0)) AS Cur" + EsicCode + "");
                sbSQL.Append(", SUM(IIF(DEDSAL.BATCHID = ?, " + EsicColCode + ", 0)) AS Cur" + EsicColCode + "");
                sbSQL.Append(" FROM DEDSAL, VARSAL, ALLOWSAL, EMPINFO ");
                sbSQL.Append(" WHERE 1=1 ");
                sbSQL.Append(" AND EMPINFO.EMP_CODE = DEDSAL.EMP_CODE ");
                sbSQL.Append(" AND DEDSAL.EMP_CODE = VARSAL.EMP_CODE ");
                sbSQL.Append(" AND DEDSAL.MNTH_YEAR = VARSAL.MNTH_YEAR ");
                // When the period is matched on mnth_year, PAIDIN is left out of the join, so rows
                // paid in different periods for the same month are combined.
                if (RestrictPFStatutoryBasedOn != 1) {
                    sbSQL.Append(" AND DEDSAL.PAIDIN = VARSAL.PAIDIN ");
                }
                sbSQL.Append(" AND DEDSAL.BATCHID = VARSAL.BATCHID ");
                sbSQL.Append(" AND DEDSAL.SUPTYPE = VARSAL.SUPTYPE ");
                sbSQL.Append(" AND ALLOWSAL.EMP_CODE = VARSAL.EMP_CODE ");
                sbSQL.Append(" AND ALLOWSAL.MNTH_YEAR = VARSAL.MNTH_YEAR ");
                if (RestrictPFStatutoryBasedOn != 1) {
                    sbSQL.Append(" AND ALLOWSAL.PAIDIN = VARSAL.PAIDIN ");
                }
                sbSQL.Append(" AND ALLOWSAL.BATCHID = VARSAL.BATCHID ");
                sbSQL.Append(" AND ALLOWSAL.SUPTYPE = VARSAL.SUPTYPE ");
                sbSQL.Append(" AND VARSAL.EMP_CODE IN (");
                // This placeholder is the twelfth in the statement, after the eleven IIF
                // placeholders, which is why twelve batch parameters are added below.
                if (ForBatch == 0) {
                    sbSQL.Append(" SELECT EMP_CODE FROM BATCHTRANS WHERE BATCHID = ? ) ");
                }
                else if (ForBatch != 0) {
                    sbSQL.Append(" SELECT EMP_CODE FROM SUPLIMEN WHERE BATCHID = ? ) ");
                }

                // The period value is written into the SQL as a literal rather than as a
                // placeholder, so it adds nothing to the parameter count.
                if (RestrictPFStatutoryBasedOn == 1) {
                    sbSQL.Append(" AND DEDSAL.mnth_year = " + mnth_year + " ");
                }
                else {
                    sbSQL.Append(" AND DEDSAL.PAIDIN = " + PaidIn + " ");
                }
                sbSQL.Append(" GROUP BY  DEDSAL.EMP_CODE, EMPINFO.DO_BIRTH ");

                // OleDb binds these by position: the first eleven fill the IIF tests in order, and
                // the twelfth fills the employee subquery. All twelve carry the same batch id.
                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@BATCHID1", OleDbType.Integer).Value = batchId;
                mCmd1.Parameters.Add("@BATCHID2", OleDbType.Integer).Value = batchId;
                mCmd1.Parameters.Add("@BATCHID3", OleDbType.Integer).Value = batchId;
                mCmd1.Parameters.Add("@BATCHID4", OleDbType.Integer).Value = batchId;
                mCmd1.Parameters.Add("@BATCHID5", OleDbType.Integer).Value = batchId;
                mCmd1.Parameters.Add("@BATCHID6", OleDbType.Integer).Value = batchId;
                mCmd1.Parameters.Add("@BATCHID7", OleDbType.Integer).Value = batchId;
                mCmd1.Parameters.Add("@BATCHID8", OleDbType.Integer).Value = batchId;
                mCmd1.Parameters.Add("@BATCHID9", OleDbType.Integer).Value = batchId;
                mCmd1.Parameters.Add("@BATCHID10", OleDbType.Integer).Value = batchId;
                mCmd1.Parameters.Add("@BATCHID11", OleDbType.Integer).Value = batchId;
                mCmd1.Parameters.Add("@BATCHID12", OleDbType.Integer).Value = batchId;
                DataTable dt = objDBTrans.TransDataSet(sbSQL.ToString(), mCmd1.Parameters).Tables[0];

                double dblRestrictedPFSalary = 0, dblPensionSalary = 0, dblPensionCont = 0, dblPensionSalAmt = 0;
                double dblPFSalAmt = 0, dblPFContriAmt = 0, dbladCurAdminChg = 0, dblAdminChg = 0;
                // Each row is one employee. The SET clause is built from pieces that are appended
                // only when a cap applies, and each piece ends with a comma that the closing
                // clause absorbs.
                foreach (DataRow dr in dt.Rows) {
                    sbSQL.Clear();
                    dblPensionCont = 0; dblEdli21AppAmt = 0; dblEdli22AppAmt = 0;
                    if (ForBatch == 0) {
                        sbSQL.Append("UPDATE ATTEN SET ");
                    }
                    else {
                        sbSQL.Append("UPDATE SUPLIMEN SET ");
                    }

                    // The value GetMonthDiff returns, from the first day of the period back to the
                    // birth date, is divided by 12. It is then compared with 58 to zero the
                    // pension for older employees.
                    double dblDaysbetween = (Convert.ToDouble(CommonFunctions.GetMonthDiff(CommonFunctions.GetStartDateOfMonth(mnth_year), Convert.ToDateTime(dr["DO_BIRTH"]), true)) / Convert.ToDouble(12.0));

                    // strIntlValue stays 0 and is passed as the rounding argument for every
                    // RoundOff call in the loop.
                    double dblPensionSalary1 = CommonFunctions.RoundOff(Val(dr["s" + PensionSalCode] + ""), strIntlValue);
                    double dblCurPensionSalary1 = CommonFunctions.RoundOff(Val(dr["Cur" + PensionSalCode] + ""), strIntlValue);
                    double dblRestrictedPFSalary1 = CommonFunctions.RoundOff(Val(dr["s" + PFSalCode] + ""), strIntlValue);
                    double dblCurRestrictedPFSalary1 = CommonFunctions.RoundOff(Val(dr["Cur" + PFSalCode] + ""), strIntlValue);
                    bool IsPensionChange = false;

                    // The period's stored structure in EmpPayHis takes priority. It is skipped in
                    // one case: a ForBatch 2 run where mnth_year equals PaidIn and
                    // ConsiderStructureForArrear is 1. There the current EmpPay structure gives
                    // the ceiling.
                    if (dtEmpPayHis != null && dtEmpPayHis.AsEnumerable().Where(a => Convert.ToInt32(a["emp_code"]) == Convert.ToInt32(dr["emp_code"] + "")).Count() > 0 && (ForBatch != 2 || mnth_year != PaidIn || considerStructureForArrear != 1)) {
                        maxPensionSalAmt = Val(dtEmpPayHis.AsEnumerable().Where(a => Convert.ToInt32(a["emp_code"]) == Convert.ToInt32(dr["emp_code"] + "")).FirstOrDefault()[PensionSalCode] + "");
                    }
                    else if (dtEmpPay != null && dtEmpPay.AsEnumerable().Where(a => Convert.ToInt32(a["emp_code"]) == Convert.ToInt32(dr["emp_code"] + "")).Count() > 0) {
                        maxPensionSalAmt = Val(dtEmpPay.AsEnumerable().Where(a => Convert.ToInt32(a["emp_code"]) == Convert.ToInt32(dr["emp_code"] + "")).FirstOrDefault()[PensionSalCode] + "");
                    }

                    maxPensionSalAmt = CommonFunctions.RoundOff(maxPensionSalAmt, strIntlValue);

                    // Example: ceiling 15000, period total 20000, this batch 8000. Earlier batches
                    // used 12000, so this batch may keep 3000.
                    if (dblPensionSalary1 > maxPensionSalAmt) {
                        dblPensionSalary = maxPensionSalAmt - (dblPensionSalary1 - dblCurPensionSalary1);
                        IsPensionChange = true;
                    }
                    else if (dblCurPensionSalary1 > dblCurRestrictedPFSalary1) {
                        dblCurPensionSalary1 = Math.Min(dblCurPensionSalary1, dblCurRestrictedPFSalary1);
                        dblCurPensionSalary1 = Math.Min(dblCurPensionSalary1, maxPensionSalAmt);
                        dblPensionSalary = dblCurPensionSalary1;
                        IsPensionChange = true;
                    }

                    //Calculation of Pension
                    if (IsPensionChange) {
                        //Calculation of Pension Contribution
                        if (Val(dr["s" + PensionCode] + "") > 0) {
                            // 8.33 percent of the capped pension salary, so 3000 gives 249.9
                            // before rounding. It stays 0 for employees with no pension
                            // contribution in the period.
                            dblPensionCont = CommonFunctions.RoundOff(dblPensionSalary * 8.33 / 100, strIntlValue);
                        }
                        else {
                            dblPensionCont = 0;
                        }

                        //Calculation of Pension Salary
                        dblPensionSalary = CommonFunctions.RoundOff(dblPensionSalary, strIntlValue);

                        // The salary is copied before the age check below, so the EDLI salary
                        // column keeps it even when the pension salary is zeroed.
                        dblPensionSalAmt = dblPensionSalary;

                        //Calculation of EDLI Contribution
                        if (Val(dr["s" + Edli21Code] + "") > 0) {
                            // EDLI scales in proportion to the fixed cap. For example, 7500 of a
                            // 15000 ceiling gives 57 × 0.5 = 28.5. A ceiling of zero from the
                            // employee's structure gives zero here.
                            dblEdli21AppAmt = maxPensionSalAmt != 0 ? dblPensionSalary * maxEdli21Amt / maxPensionSalAmt : 0;
                            dblEdli21AppAmt = CommonFunctions.RoundOff(dblEdli21AppAmt, strIntlValue);
                        }

                        //Calculation of EDLI Admin Charges
                        if (Val(dr["s" + Edli22Code] + "") > 0) {
                            dblEdli22AppAmt = maxPensionSalAmt != 0 ? dblPensionSalary * maxEdli22Amt / maxPensionSalAmt : 0;
                            dblEdli22AppAmt = CommonFunctions.RoundOff(dblEdli22AppAmt, strIntlValue);
                        }

                        dblEdli21AppAmt = CommonFunctions.RoundOff(dblEdli21AppAmt, strIntlValue);
                        dblEdli22AppAmt = CommonFunctions.RoundOff(dblEdli22AppAmt, strIntlValue);

                        // Only the pension contribution and pension salary are zeroed. The EDLI
                        // amounts computed above are still written.
                        if (dblDaysbetween > 58) {
                            dblPensionCont = 0;
                            dblPensionSalary = 0;
                        }

                        // These five columns are written only when a pension cap was applied to
                        // this employee.
                        sbSQL.Append(" " + PensionCode + " = " + dblPensionCont + ", ");
                        sbSQL.Append(" " + PensionSalCode + " = " + dblPensionSalary + ", ");
                        sbSQL.Append(" " + EdliSalCode + " = " + dblPensionSalAmt + ", ");
                        sbSQL.Append(" " + Edli21Code + " = " + dblEdli21AppAmt + ", ");
                        sbSQL.Append(" " + Edli22Code + " = " + dblEdli22AppAmt + ", ");
                    }

                    // This repeats the age cutoff so that the PF contribution calculated below
                    // also sees zero pension when IsPensionChange was false.
                    if (dblDaysbetween > 58) {
                        dblPensionSalary = 0;
                        dblPensionCont = 0;
                    }

                    // The PF salary ceiling comes from the employee's structure only when
                    // RestrictPFBasedOn is 1. Otherwise the fixed ceiling set before the loop
                    // applies.
                    if (RestrictPF == 1) {
                        if (RestrictPFBasedOn == 1) {
                            // This uses the same structure choice as the pension ceiling, but
                            // reads the PF salary column instead.
                            if (dtEmpPayHis != null && dtEmpPayHis.AsEnumerable().Where(a => Convert.ToInt32(a["emp_code"]) == Convert.ToInt32(dr["emp_code"] + "")).Count() > 0 && (ForBatch != 2 || mnth_year != PaidIn || considerStructureForArrear != 1)) {
                                maxPfSalAmt = Val(dtEmpPayHis.AsEnumerable().Where(a => Convert.ToInt32(a["emp_code"]) == Convert.ToInt32(dr["emp_code"] + "")).FirstOrDefault()[PFSalCode] + "");
                            }
                            else if (dtEmpPay != null && dtEmpPay.AsEnumerable().Where(a => Convert.ToInt32(a["emp_code"]) == Convert.ToInt32(dr["emp_code"] + "")).Count() > 0) {
                                maxPfSalAmt = Val(dtEmpPay.AsEnumerable().Where(a => Convert.ToInt32(a["emp_code"]) == Convert.ToInt32(dr["emp_code"] + "")).FirstOrDefault()[PFSalCode] + "");
                            }

                            maxPfSalAmt = CommonFunctions.RoundOff(maxPfSalAmt, strIntlValue);
                        }

                        //Calculation of Restricted Salary
                        if (dblRestrictedPFSalary1 > maxPfSalAmt) {
                            dblRestrictedPFSalary = maxPfSalAmt - (dblRestrictedPFSalary1 - dblCurRestrictedPFSalary1);

                            if (Val(dr["s" + PFCode] + "") > 0) {
                                // Example at 12 percent with a 15000 ceiling: the period cap is
                                // 1800. If earlier batches took 1500 and this batch's salary is
                                // 3000, that gives 360. Together that is 1860, so 60 is taken off
                                // and 300 remains.
                                dblPFAppAmt = dblRestrictedPFSalary * maxAdminPer / 100;
                                dblPFAppAmt_My = CommonFunctions.RoundOff(maxPfSalAmt * maxAdminPer / 100, strIntlValue);

                                if ((dblPFAppAmt + (Val(dr["s" + PFCode] + "") - Val(dr["cur" + PFCode] + "")) > dblPFAppAmt_My)) {
                                    dblPFAppAmt = dblPFAppAmt - CommonFunctions.RoundOff((dblPFAppAmt + (Val(dr["s" + PFCode] + "") - Val(dr["cur" + PFCode] + ""))) - dblPFAppAmt_My, strIntlValue);
                                }
                            }
                            else {
                                dblPFAppAmt = 0;
                            }

                            //Calculation of PF Contribution
                            if (Val(dr["s" + PfContCode] + "") > 0) {
                                // The employer PF share is the remainder after the pension
                                // contribution. This and the admin charge are zero for
                                // employees where the related sum is zero.
                                dblPFContriAmt = dblPFAppAmt - dblPensionCont;
                            }
                            else {
                                dblPFContriAmt = 0;
                            }

                            //Calculation of Admin Charges
                            if (Val(dr["s" + AdminCrgCode] + "") > 0) {
                                // The admin charge is 0.5 percent of this batch's restricted
                                // salary, so 3000 gives 15.
                                dblAdminChg = CommonFunctions.RoundOff(dblRestrictedPFSalary * 0.5 / 100, strIntlValue);
                            }
                            else {
                                dblAdminChg = 0;
                            }

                            // All amounts are rounded before they go into the SQL text. The admin
                            // charge was already rounded when it was computed.
                            dblPFSalAmt = dblRestrictedPFSalary;
                            dblPFSalAmt = CommonFunctions.RoundOff(dblPFSalAmt, strIntlValue);
                            dblPFAppAmt = CommonFunctions.RoundOff(dblPFAppAmt, strIntlValue);
                            dblPFContriAmt = CommonFunctions.RoundOff(dblPFContriAmt, strIntlValue);

                            // Doubles are concatenated into the statement as text, so their string
                            // form becomes the SQL literal.
                            sbSQL.Append(" " + PFCode + " = " + dblPFAppAmt + ", ");
                            sbSQL.Append(" " + PFSalCode + " = " + dblPFSalAmt + ", ");
                            sbSQL.Append(" " + PfContCode + " = " + dblPFContriAmt + ", ");
                            sbSQL.Append(" " + AdminCrgCode + " = " + dblAdminChg + ", ");
                        }
                    }

                    // The employer contribution cap is the PF rate minus the pension rate, applied
                    // to the pension salary ceiling. Example: 10000 gives 1200 - 833 = 367. For
                    // employees past the age cutoff, the full rate amount is the cap.
                    if (restrictPFContribution == 1) {
                        dblCurTotalPFContri = Val(dr["s" + PfContCode] + "");
                        dbladCurAdminChg = (CommonFunctions.RoundOff(maxPensionSalAmt * maxAdminPer / 100, strIntlValue) - CommonFunctions.RoundOff(maxPensionSalAmt * 8.33 / 100, strIntlValue));
                        dbladCurAdminChg = dblDaysbetween > 58 ? CommonFunctions.RoundOff(maxPensionSalAmt * maxAdminPer / 100, strIntlValue) : dbladCurAdminChg;
                        // If the period total passes the cap, this batch gets the cap minus the
                        // earlier batches' share. With a total of 500, of which 300 came earlier,
                        // that is 367 - 300 = 67. Otherwise this batch keeps its own amount.
                        if (dblCurTotalPFContri > dbladCurAdminChg) {
                            dblCurTotalPFContri = CommonFunctions.RoundOff(dbladCurAdminChg - (Val(dr["s" + PfContCode] + "") - Val(dr["cur" + PfContCode] + "")), strIntlValue);
                        }
                        else {
                            dblCurTotalPFContri = Val(dr["cur" + PfContCode] + "");
                        }

                        sbSQL.Append(" " + PfContCode + " = " + dblCurTotalPFContri + ", ");
                    }

                    // The no-op assignment closes the SET list after the trailing comma, so the
                    // statement is valid even when no column was capped.
                    sbSQL.Append(" hr_rate = hr_rate  WHERE 1=1 AND EMP_CODE = ? AND MNTH_YEAR = ?  AND BATCHID = ? ");
                    mCmd1.Parameters.Clear();
                    // The second value is mnth_year and fills the MNTH_YEAR placeholder. OleDb
                    // ignores the parameter name and goes by order.
                    mCmd1.Parameters.Add("@EMP_CODE", OleDbType.Integer).Value = Convert.ToInt32(dr["emp_code"]);
                    mCmd1.Parameters.Add("@PAIDIN", OleDbType.Integer).Value = mnth_year;
                    mCmd1.Parameters.Add("@BATCHID", OleDbType.Integer).Value = batchId;
                    objDBTrans.ExecTrans(sbSQL.ToString(), mCmd1.Parameters);

                    // This runs after the first update so that it reads the PF and pension values
                    // just written. It reuses the three parameters still held in mCmd1.
                    if (restrictPFContribution == 0) {
                        sbSQL.Clear();
                        if (ForBatch == 0) {
                            sbSQL.Append("UPDATE ATTEN SET ");
                        }
                        else {
                            sbSQL.Append("UPDATE SUPLIMEN SET ");
                        }
                        // The contribution is computed in SQL from the row's stored PF and pension
                        // columns, not from the values computed in this loop.
                        sbSQL.Append(PfContCode + " = " + PFCode + " - " + PensionCode + " WHERE 1=1 AND EMP_CODE = ? AND MNTH_YEAR = ?  AND BATCHID = ? ");
                        objDBTrans.ExecTrans(sbSQL.ToString(), mCmd1.Parameters);
                    }
                }

                // Success is reported only after every employee row has gone through both
                // statements.
                return 1;
            }
            catch (Exception) {
                // Any exception, whether from parsing, a missing column or a failed statement,
                // ends the loop and returns -1 without rethrowing.
                return -1;
            }
        }

    }
}
