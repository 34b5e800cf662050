/*
 * Recalculates capped provident fund, pension, EDLI and admin-charge amounts for the employees of
 * one salary batch and writes them back to ATTEN or SUPLIMEN. Settings in lstAppSetUp choose the
 * contribution rate, whether the period is matched by MNTH_YEAR or PAIDIN, and whether ceilings
 * are fixed amounts or come from each employee's pay records in EmpPayHis or EmpPay. One grouped
 * query sums each employee's columns over every batch of the period and, separately, over this
 * batch alone, so the method can see how much of a ceiling earlier batches already used. For each
 * employee it then runs two updates through objDBTrans, reusing mCmd1's parameter collection and
 * the class's ceiling and column-code fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using SylaTec;
using PelriZa;
using System.Data.OleDb;
using DraroTro.BO;
using System.Data.Common;
using System.Web;
using Microsoft.VisualBasic;
using Newtonsoft.Json;
using SpineDBHelper;
using PelriZa.Interface;
using SpinePayCommon.BO;
using DraroTro.DAL;
using SpinePayCommon.DAL;

namespace DaldeNix.DAL
{
    public partial class SalaryProcessDB
    {
        /// <summary>
        /// Returns 1 once every employee row has been processed and -1 if any step throws. The
        /// exception is swallowed, so updates already run through objDBTrans stay with that
        /// caller-supplied object, and the caller must check the return value. ForBatch 0 reads
        /// employees from BATCHTRANS and updates ATTEN; any other value uses SUPLIMEN for both.
        /// </summary>
        public int RestrictStatutoryPF_BEFORE_092024(List<ColumnSetup> columnSetupList, List<AppSetUp> lstAppSetUp, 
            int batchId, int mnth_year, int PaidIn, byte ForBatch, IDatabase objDBTrans)
        {
            StringBuilder strBuilder;
            byte IncludeIndiaArrear;
            List<string> lstArrearBatches;
            // Inside the loop, amtPF first holds the period's total pension salary and later this
            // batch's capped PF salary. _amt and _pfSal are the total and current-batch PF salary,
            // and curPensionSal is the current-batch pension salary.
            double acPfCont = 0, acAdminChg = 0, acEdli21 = 0, amtPF = 0, amtPfCont = 0, AmtPension = 0, curPensionSal = 0, _amt = 0, _pfSal = 0;
            double _eligibleAmt = 0, _p = 0, cEdli22 = 0, Rate = 0;
            DataTable dtMaxSal = null;
            DataTable odtMaxPf = null;

            try
            {
                strBuilder = new StringBuilder();

                // mCmd1 only carries the parameter collection that is handed to TransDataSet and
                // ExecTrans. Its parameters are cleared and rebuilt before each statement.
                PelriZa.DBCommon.GetCommand(ref mCmd1);

                // Conversion.Val turns a missing setting (empty text) into 0, so every flag
                // defaults to 0 when its setup row is absent.
                RestrictPFStatutoryBasedOn = Convert.ToByte(Conversion.Val(lstAppSetUp.Where(a => a.SetupType == "RestrictPFStatBasedOn")?.FirstOrDefault()?.SetupValue ?? ""));
                RestrictPF = Convert.ToByte(Conversion.Val(lstAppSetUp.Where(a => a.SetupType == "RestrictPF")?.FirstOrDefault()?.SetupValue ?? ""));
                RestrictPFBasedOn = Convert.ToByte(Conversion.Val(lstAppSetUp.Where(a => a.SetupType == "RestrictPFBasedOn")?.FirstOrDefault()?.SetupValue ?? ""));
                IncludeIndiaArrear = Convert.ToByte(Conversion.Val(lstAppSetUp.Where(a => a.SetupType == "ConsiderStructureForArrear")?.FirstOrDefault()?.SetupValue ?? ""));

                lstArrearBatches = new List<string>();
                acPfCont = 0; acAdminChg = 0; acEdli21 = 0; amtPF = 0; amtPfCont = 0; AmtPension = 0; curPensionSal = 0; _amt = 0; _pfSal = 0;
                // Rate is the PF contribution percentage. It drops to 10 only for periods 202005
                // to 202007. The period is tested against mnth_year when
                // RestrictPFStatutoryBasedOn is 1 and against PaidIn when it is 0; for any other
                // flag value the rate stays at 12.
                _eligibleAmt = 0; _p = 0; cEdli22 = 0; Rate = 12;
                if ((mnth_year >= 202005 && mnth_year <= 202007 && RestrictPFStatutoryBasedOn == 1)
                    || (PaidIn >= 202005 && PaidIn <= 202007 && RestrictPFStatutoryBasedOn == 0))
                {
                    Rate = 10;
                }

                // These fixed ceilings are written to shared fields for this run. Of them, only
                // maxPfSalAmt and maxPensionSalAmt feed the calculations below, and both can be
                // replaced per employee when RestrictPFBasedOn is 1.
                maxPensionCont = 1250;
                maxEmployerCont = 0;
                maxPfSalAmt = 15000;
                maxEdli21Amt = 57;
                maxEdli22Amt = 15;
                maxAdminChgAmt = 75;
                maxPensionSalAmt = 15000;

                // Each setup name must be present, because the resulting codes are spliced into
                // the SQL below as column names and as the "s" and "Cur" result aliases.
                PfContCode = columnSetupList.Where(a => a.SetupName == "P.F Contribution").Select(a => a.col_code).FirstOrDefault();
                PFCode = columnSetupList.Where(a => a.SetupName == "PROV.FUND").Select(a => a.col_code).FirstOrDefault();
                PFSalCode = columnSetupList.Where(a => a.SetupName == "P.F Column").Select(a => a.col_code).FirstOrDefault();

                PensionCode = columnSetupList.Where(a => a.SetupName == "Pension_Cont.").Select(a => a.col_code).FirstOrDefault();
                PensionSalCode = columnSetupList.Where(a => a.SetupName == "Pension Sal.").Select(a => a.col_code).FirstOrDefault();
                VPFcode = columnSetupList.Where(a => a.SetupName == "VPF").Select(a => a.col_code).FirstOrDefault();

                EdliSalCode = columnSetupList.Where(a => a.SetupName == "EDLI Sal.").Select(a => a.col_code).FirstOrDefault();
                Edli21Code = columnSetupList.Where(a => a.SetupName == "EDLI #21").Select(a => a.col_code).FirstOrDefault();
                Edli22Code = columnSetupList.Where(a => a.SetupName == "EDLI #22").Select(a => a.col_code).FirstOrDefault();

                AdminCrgCode = columnSetupList.Where(a => a.SetupName == "Admin.Charges").Select(a => a.col_code).FirstOrDefault();
                EsicCode = columnSetupList.Where(a => a.SetupName == "E.S.I.C").Select(a => a.col_code).FirstOrDefault();
                EsicColCode = columnSetupList.Where(a => a.SetupName == "E.S.I.C Column").Select(a => a.col_code).FirstOrDefault();

                // These per-employee ceiling tables are loaded only when restriction is on and
                // based on pay records. dtMaxSal holds the month's history values for employees in
                // DAYSSAL for the batch, and odtMaxPf holds their current EmpPay values.
                if (RestrictPF == 1 && RestrictPFBasedOn == 1)
                {
                    strBuilder.Clear();
                    strBuilder.Append(" SELECT EMP_CODE, " + PFSalCode + ", " + PensionSalCode + " FROM EmpPayHis ");
                    strBuilder.Append(" WHERE mnth_year = ? ");
                    strBuilder.Append(" AND  emp_code IN ( SELECT emp_code from DAYSSAL where batchid = ? ) ");
                    mCmd1.Parameters.Clear();
                    mCmd1.Parameters.Add("@mnth_year", OleDbType.Integer).Value = mnth_year;
                    mCmd1.Parameters.Add("@batchId", OleDbType.Integer).Value = batchId;
                    dtMaxSal = objDBTrans.TransDataSet(strBuilder.ToString(), mCmd1.Parameters).Tables[0];


                    strBuilder.Clear();
                    strBuilder.Append(" SELECT EMP_CODE, " + PFSalCode + ", " + PensionSalCode + " FROM EmpPay ");
                    strBuilder.Append(" WHERE 1 = 1 ");
                    strBuilder.Append(" AND  emp_code IN ( SELECT emp_code from DAYSSAL where batchid = ? ) ");
                    mCmd1.Parameters.Clear();
                    mCmd1.Parameters.Add("@batchId", OleDbType.Integer).Value = batchId;
                    odtMaxPf = objDBTrans.TransDataSet(strBuilder.ToString(), mCmd1.Parameters).Tables[0];
                }

                // For each employee and birth date, this sums every PF-related column over all
                // batches of the period (alias "s" plus code) and over the current batch only
                // (alias "Cur" plus code). The difference between the two is what earlier batches
                // already paid.
                strBuilder.Clear();
                strBuilder.Append(" SELECT DEDSAL.EMP_CODE, EMPINFO.DO_BIRTH, ");
                strBuilder.Append("SUM(" + PfContCode + ")  AS s" + PfContCode + ",");
                strBuilder.Append("SUM(" + PFCode + ")  AS s" + PFCode + ",");
                strBuilder.Append("SUM(" + PFSalCode + ")  AS s" + PFSalCode + ",");
                strBuilder.Append("SUM(" + PensionCode + ")  AS s" + PensionCode + ",");
                strBuilder.Append("SUM(" + PensionSalCode + ")  AS s" + PensionSalCode + ",");
                strBuilder.Append("SUM(" + VPFcode + ")  AS s" + VPFcode + ",");
                strBuilder.Append("SUM(" + EdliSalCode + ")  AS s" + EdliSalCode + ",");
                strBuilder.Append("SUM(" + Edli21Code + ")  AS s" + Edli21Code + ",");
                strBuilder.Append("SUM(" + Edli22Code + ")  AS s" + Edli22Code + ",");
                strBuilder.Append("SUM(" + AdminCrgCode + ")  AS s" + AdminCrgCode + ",");

                strBuilder.Append("SUM(" + EsicCode + ")  AS s" + EsicCode + ",");
                strBuilder.Append("SUM(" + EsicColCode + ")  AS s" + EsicColCode + ",");

                // Each IIF keeps a row's value only when it belongs to batchId. The eleven
                // placeholders here are bound first, in order, by the parameters added below.
                strBuilder.Append(" SUM(IIF(DEDSAL.BATCHID = ?, " + PfContCode + ", 0)) AS Cur" + PfContCode);
                strBuilder.Append(", SUM(IIF(DEDSAL.BATCHID = ?, " + PFCode + ", 0)) AS Cur" + PFCode);
                strBuilder.Append(", SUM(IIF(DEDSAL.BATCHID = ?, " + PFSalCode + ", 0)) AS Cur" + PFSalCode);
                strBuilder.Append(", SUM(IIF(DEDSAL.BATCHID = ?, " + PensionCode + ", 0)) AS Cur" + PensionCode);
                strBuilder.Append(", SUM(IIF(DEDSAL.BATCHID = ?, " + PensionSalCode + ", 0)) AS Cur" + PensionSalCode);

                strBuilder.Append(", SUM(IIF(DEDSAL.BATCHID = ?, " + EdliSalCode + ", 0)) AS Cur" + EdliSalCode);
                strBuilder.Append(", SUM(IIF(DEDSAL.BATCHID = ?, " + Edli21Code + ", 0)) AS Cur" + Edli21Code);
                strBuilder.Append(", SUM(IIF(DEDSAL.BATCHID = ?, " + Edli22Code + ", 0)) AS Cur" + Edli22Code);
                strBuilder.Append(", SUM(IIF(DEDSAL.BATCHID = ?, " + AdminCrgCode + ", 0)) AS Cur" + AdminCrgCode);
                strBuilder.Append(", SUM(IIF(DEDSAL.BATCHID = ?, " + EsicCode + ", 0)) AS Cur" + EsicCode);
                strBuilder.Append(", SUM(IIF(DEDSAL.BATCHID = ?, " + EsicColCode + ", 0)) AS Cur" + EsicColCode);

                // These implicit joins line DEDSAL, VARSAL and ALLOWSAL up on employee, month,
                // batch and SUPTYPE, and take the birth date from EMPINFO.
                strBuilder.Append(" FROM DEDSAL, VARSAL, ALLOWSAL, EMPINFO ");
                strBuilder.Append(" WHERE 1=1 ");
                strBuilder.Append(" AND EMPINFO.EMP_CODE = DEDSAL.EMP_CODE ");
                strBuilder.Append(" AND DEDSAL.EMP_CODE = VARSAL.EMP_CODE ");
                strBuilder.Append(" AND DEDSAL.MNTH_YEAR = VARSAL.MNTH_YEAR ");
                // PAIDIN is part of the join only when the period is matched by PAIDIN. When it is
                // matched by month, rows with different paid-in values for the same month are
                // summed together.
                if (RestrictPFStatutoryBasedOn != 1)
                {
                    strBuilder.Append(" AND DEDSAL.PAIDIN = VARSAL.PAIDIN ");
                }
                strBuilder.Append(" AND DEDSAL.BATCHID = VARSAL.BATCHID ");
                strBuilder.Append(" AND DEDSAL.SUPTYPE = VARSAL.SUPTYPE ");
                strBuilder.Append(" AND ALLOWSAL.EMP_CODE = VARSAL.EMP_CODE ");
                strBuilder.Append(" AND ALLOWSAL.MNTH_YEAR = VARSAL.MNTH_YEAR ");
                if (RestrictPFStatutoryBasedOn != 1)
                {
                    strBuilder.Append(" AND ALLOWSAL.PAIDIN = VARSAL.PAIDIN ");
                }
                strBuilder.Append(" AND ALLOWSAL.BATCHID = VARSAL.BATCHID ");
                strBuilder.Append(" AND ALLOWSAL.SUPTYPE = VARSAL.SUPTYPE ");

                strBuilder.Append(" AND VARSAL.EMP_CODE IN (");
                // This placeholder is the twelfth and last one in the query.
                if (ForBatch == 0)
                {
                    strBuilder.Append(" SELECT EMP_CODE FROM BATCHTRANS WHERE BATCHID = ? ) ");
                }
                else
                {
                    strBuilder.Append(" SELECT EMP_CODE FROM SUPLIMEN WHERE BATCHID = ? ) ");
                }

                // The period value is written into the text rather than bound, so it adds no
                // placeholder to the twelve counted below.
                if (RestrictPFStatutoryBasedOn == 1)
                {
                    strBuilder.Append(" AND DEDSAL.mnth_year = " + mnth_year);
                }
                else
                {
                    strBuilder.Append(" AND DEDSAL.PAIDIN = " + PaidIn);
                }
                strBuilder.Append(" GROUP BY  DEDSAL.EMP_CODE, EMPINFO.DO_BIRTH ");

                // OleDb binds by position, so the count and order must match the eleven IIF
                // placeholders followed by the employee subquery placeholder. All twelve carry
                // batchId.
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
                DataTable dt = objDBTrans.TransDataSet(strBuilder.ToString(), mCmd1.Parameters).Tables[0];

                foreach (DataRow dr in dt.Rows)
                {
                    strBuilder.Clear();
                    // The amounts are reset per employee, so an employee that takes neither cap
                    // gets 0 pension, admin charge, EDLI and contribution values in the
                    // calculations below.
                    AmtPension = 0; acAdminChg = 0; acEdli21 = 0; cEdli22 = 0; amtPfCont = 0; acPfCont = 0;
                    if (ForBatch == 0)
                    {
                        strBuilder.Append("UPDATE ATTEN SET ");
                    }
                    else
                    {
                        strBuilder.Append("UPDATE SUPLIMEN SET ");
                    }

                    // A null DO_BIRTH makes Convert.ToDateTime throw, which ends the whole run
                    // with -1 after the earlier employees' updates have already been executed.
                    int Years1 = CommonFunctions.CalculateAge(Convert.ToDateTime(dr["DO_BIRTH"]));

                    // All salary figures are rounded to whole amounts before they are compared
                    // with the ceilings.
                    amtPF = CommonFunctions.RoundOff(Conversion.Val(dr["s" + PensionSalCode] + ""), 0);
                    curPensionSal = CommonFunctions.RoundOff(Conversion.Val(dr["Cur" + PensionSalCode] + ""), 0);

                    _amt = CommonFunctions.RoundOff(Conversion.Val(dr["s" + PFSalCode] + ""), 0);
                    _pfSal = CommonFunctions.RoundOff(Conversion.Val(dr["Cur" + PFSalCode] + ""), 0);

                    // When ceilings come from pay records, the employee's pension salary ceiling
                    // is taken from a table row matched on emp_code.
                    if (RestrictPFBasedOn == 1)
                    {
                        // The month's EmpPayHis value is used unless ForBatch is 2 and either the
                        // batch is for its own paid-in month or IncludeIndiaArrear is 1. In that
                        // case the current EmpPay value is used instead.
                        if (dtMaxSal != null
                            && dtMaxSal.AsEnumerable().Where(a => Convert.ToInt32(a["emp_code"]) == Convert.ToInt32(dr["emp_code"] + "")).Count() > 0
                            && (ForBatch != 2 || (mnth_year != PaidIn && IncludeIndiaArrear != 1)))
                        {
                            maxPensionSalAmt = Conversion.Val(dtMaxSal.AsEnumerable().Where(a => Convert.ToInt32(a["emp_code"]) == Convert.ToInt32(dr["emp_code"] + "")).FirstOrDefault()[PensionSalCode] + "");
                        }
                        else if (odtMaxPf != null && odtMaxPf.AsEnumerable().Where(a => Convert.ToInt32(a["emp_code"]) == Convert.ToInt32(dr["emp_code"] + "")).Count() > 0)
                        {
                            maxPensionSalAmt = Conversion.Val(odtMaxPf.AsEnumerable().Where(a => Convert.ToInt32(a["emp_code"]) == Convert.ToInt32(dr["emp_code"] + "")).FirstOrDefault()[PensionSalCode] + "");
                        }
                        maxPensionSalAmt = CommonFunctions.RoundOff(maxPensionSalAmt, 0);
                    }

                    // When the period's total pension salary exceeds the ceiling, this batch gets
                    // only the room left after earlier batches. For example, a 15000 ceiling, an
                    // 18000 total and 6000 in this batch means earlier batches used 12000, so _p
                    // is 3000.
                    bool pf = false;
                    if (amtPF > maxPensionSalAmt)
                    {
                        _p = maxPensionSalAmt - (amtPF - curPensionSal);
                        pf = true;
                    }
                    else
                    {
                        // If the total is within the ceiling but this batch's pension salary
                        // exceeds its PF salary, the pension salary is clamped to the smaller of
                        // the PF salary and the ceiling. For example, 9000 pension salary with
                        // 8000 PF salary gives _p = 8000.
                        if (curPensionSal > _pfSal)
                        {
                            curPensionSal = Math.Min(curPensionSal, _pfSal);
                            curPensionSal = Math.Min(curPensionSal, maxPensionSalAmt);
                            _p = curPensionSal;
                            pf = true;
                        }
                    }

                    if (pf)
                    {
                        // Each amount is recomputed only if the employee already has a non-zero
                        // total in that column. With _p = 3000, pension is 8.33% (249.9, rounded
                        // to 250), admin charge 0.5% gives 15, EDLI #21 0.5% gives 15 and EDLI #22
                        // 0.1% gives 3.
                        if (Conversion.Val(dr["s" + PensionCode] + "") > 0)
                        {
                            AmtPension = CommonFunctions.RoundOff(((_p * 8.33) / 100), 0);    //ignore_warning
                        }

                        if (Conversion.Val(dr["s" + AdminCrgCode] + "") > 0)
                        {
                            acAdminChg = CommonFunctions.RoundOff(((_p * 0.5) / 100), 0);    //ignore_warning
                        }

                        // The EDLI salary is fixed here, before the age check, so employees over
                        // 58 still get EDLI and admin charges computed on the full capped salary.
                        _eligibleAmt = _p;

                        if (Conversion.Val(dr["s" + Edli21Code] + "") > 0)
                        {
                            acEdli21 = CommonFunctions.RoundOff(((_eligibleAmt * 0.5) / 100), 0);    //ignore_warning
                        }
                        if (Conversion.Val(dr["s" + Edli22Code] + "") > 0)
                        {
                            cEdli22 = CommonFunctions.RoundOff(((_eligibleAmt * 0.1) / 100), 0);
                        }

                        // Above age 58 the pension and its salary are written as zero.
                        if (Years1 > 58)
                        {
                            AmtPension = 0;
                            _p = 0;
                        }

                        // Every assignment ends with a comma. The closing "hr_rate = hr_rate"
                        // completes the SET list, so the statement stays valid when some or none
                        // of these blocks add columns.
                        strBuilder.Append(string.Format(" {0} = {1}, ", PensionCode, AmtPension));
                        strBuilder.Append(string.Format(" {0} = {1}, ", PensionSalCode, _p));
                        strBuilder.Append(string.Format(" {0} = {1}, ", AdminCrgCode, acAdminChg));
                        strBuilder.Append(string.Format(" {0} = {1}, ", EdliSalCode, _eligibleAmt));
                        strBuilder.Append(string.Format(" {0} = {1}, ", Edli21Code, acEdli21));
                        strBuilder.Append(string.Format(" {0} = {1}, ", Edli22Code, cEdli22));
                    }

                    // This keeps AmtPension at zero for employees over 58, so the contribution
                    // computed below subtracts no pension for them.
                    if (Years1 > 58)
                    {
                        _p = 0;
                        AmtPension = 0;
                    }

                    if (RestrictPF == 1)
                    {
                        // The PF salary ceiling is chosen from the same tables and under the same
                        // condition as the pension ceiling above, but reads the PF salary column.
                        if (RestrictPFBasedOn == 1)
                        {
                            if (dtMaxSal != null && dtMaxSal.AsEnumerable().Where(a => Convert.ToInt32(a["emp_code"]) == Convert.ToInt32(dr["emp_code"] + "")).Count() > 0
                                && (ForBatch != 2 || (mnth_year != PaidIn && IncludeIndiaArrear != 1)))
                            {
                                maxPfSalAmt = Conversion.Val(dtMaxSal.AsEnumerable().Where(a => Convert.ToInt32(a["emp_code"]) == Convert.ToInt32(dr["emp_code"] + "")).FirstOrDefault()[PFSalCode] + "");
                            }
                            else if (odtMaxPf != null && odtMaxPf.AsEnumerable().Where(a => Convert.ToInt32(a["emp_code"]) == Convert.ToInt32(dr["emp_code"] + "")).Count() > 0)
                            {
                                maxPfSalAmt = Conversion.Val(odtMaxPf.AsEnumerable().Where(a => Convert.ToInt32(a["emp_code"]) == Convert.ToInt32(dr["emp_code"] + "")).FirstOrDefault()[PFSalCode] + "");
                            }

                            maxPfSalAmt = CommonFunctions.RoundOff(maxPfSalAmt, 0);
                        }

                        // PF is capped only when the period's PF salary exceeds the ceiling. For
                        // example, a 15000 ceiling, a 20000 total and 8000 in this batch leave
                        // 12000 for earlier batches, so amtPF is 3000 and the contribution at 12%
                        // is 360.
                        if (_amt > maxPfSalAmt)
                        {
                            var dif2 = _amt - _pfSal;
                            amtPF = maxPfSalAmt - dif2;
                            if (Conversion.Val(dr["s" + PFCode] + "") > 0)
                            {
                                amtPfCont = CommonFunctions.RoundOff(((amtPF * Rate) / 100), 0);    //ignore_warning
                                // amtPFC is the most PF the whole period may carry: 1800 for a
                                // 15000 ceiling at 12%.
                                double amtPFC = CommonFunctions.RoundOff(((maxPfSalAmt * Rate) / 100), 0);    //ignore_warning

                                // The "cur" alias still resolves to the Cur column because DataRow
                                // name lookup falls back to a case-insensitive match. Earlier
                                // batches' PF is the total minus this batch's PF. If that plus the
                                // new contribution passes amtPFC, the excess is removed: 1450 +
                                // 360 = 1810 > 1800, so 10 is taken off, leaving 350.
                                if ((amtPfCont + (Conversion.Val(dr["s" + PFCode] + "") - Conversion.Val(dr["cur" + PFCode] + ""))) > amtPFC)
                                {
                                    double amtExc = amtPfCont + (Conversion.Val(dr["s" + PFCode] + "") - Conversion.Val(dr["cur" + PFCode] + ""));
                                    double d1 = CommonFunctions.RoundOff(amtExc - amtPFC, 0);
                                    amtPfCont = amtPfCont - d1;
                                }
                            }

                            if (Conversion.Val(dr["s" + PfContCode] + "") > 0)
                            {
                                // The contribution column is set to PF minus pension only when the
                                // employee already has a non-zero total in it; otherwise it is
                                // written as 0.
                                acPfCont = amtPfCont - AmtPension;
                            }

                            strBuilder.Append(string.Format(" {0} = {1}, ", PFCode, amtPfCont));
                            strBuilder.Append(string.Format(" {0} = {1}, ", PFSalCode, amtPF));
                            strBuilder.Append(string.Format(" {0} = {1}, ", PfContCode, acPfCont));

                        }
                    }

                    // The statement touches only the employee's row for mnth_year and batchId in
                    // the target table.
                    strBuilder.Append(" hr_rate = hr_rate " +
                            " WHERE 1=1 AND EMP_CODE = ? AND MNTH_YEAR = ? " +
                            " AND BATCHID = ? "
                            );

                    mCmd1.Parameters.Clear();
                    // Parameter names have no effect under OleDb positional binding. The one named
                    // @PAIDIN fills the MNTH_YEAR placeholder with mnth_year.
                    mCmd1.Parameters.Add("@EMP_CODE", OleDbType.Integer).Value = Convert.ToInt32(dr["emp_code"] + "");
                    mCmd1.Parameters.Add("@PAIDIN", OleDbType.Integer).Value = mnth_year;
                    mCmd1.Parameters.Add("@BATCHID", OleDbType.Integer).Value = batchId;



                    // The first update writes the capped values computed above.
                    objDBTrans.ExecTrans(strBuilder.ToString(), mCmd1.Parameters);

                    strBuilder.Clear();
                    if (ForBatch == 0)
                    {
                        strBuilder.Append("UPDATE ATTEN SET ");
                    }
                    else
                    {
                        strBuilder.Append("UPDATE SUPLIMEN SET ");
                    }
                    // The second update recomputes the contribution column in the database as
                    // stored PF minus stored pension. It runs for every employee and takes the
                    // place of any contribution value the first update wrote. It reuses the three
                    // parameters still in mCmd1.
                    strBuilder.Append(PfContCode);
                    strBuilder.Append(" = ");
                    strBuilder.Append(PFCode);
                    strBuilder.Append(" - ");
                    strBuilder.Append(PensionCode);
                    strBuilder.Append(" WHERE 1=1 AND EMP_CODE = ? AND MNTH_YEAR = ? " +
                        " AND BATCHID = ? ");

                    objDBTrans.ExecTrans(strBuilder.ToString(), mCmd1.Parameters);

                }

                return 1;
            }
            catch (Exception exp)
            {
                return -1;
            }
        }
    }
}
