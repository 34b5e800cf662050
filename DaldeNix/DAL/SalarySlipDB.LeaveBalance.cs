/*
 * Builds per-employee leave tables from a grade, a list of employee codes and a year-month period.
 * GetLeaveBalance adds each leave type's opening value from LeaveMasterDB to the added days, then
 * subtracts the used and encashed days that ReportWriterDB totals from the master's year1 up to
 * the period. GetLeaveEncashment reads only the encashed days for that single period. In both
 * methods the genratePaySlipforHRMS flag picks the constructor for every data-access object:
 * provider plus dbType, or company code. Each method returns null when the grade is zero, the list
 * is null, the grade has no leave info, or any exception is logged.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Microsoft.VisualBasic;
using DraroTro.DAL.Leave;
using DraroTro.DAL;
using SpinePayCommon.DAL;
using SylaTec;
using SpinePayCommon.BO;
using DraroTro.BO.Leave;
using DraroTro.BO;
using System.Data.SqlClient;
using DaldeNix.DAL.ReportWriter;
using Newtonsoft.Json;

namespace DaldeNix.DAL
{
	public partial class SalarySlipDB
	{
        /// <summary>
        /// Returns one row per report row for each employee that has a leave master record. Each
        /// row has ten string balances, rounded with the LeaveRoundOff setup value.
        /// objFilterAndFields is only read: a JSON copy of it carries the per-employee filter
        /// changes, so the caller's object keeps its settings.
        /// </summary>
        public DataTable GetLeaveBalance(int pGradeId, List<int> plstEmps, int pforYrMnth, FilterAndFields objFilterAndFields, SpineUserIdentity objSpineUserIdentity)
		{
			try {
				DataTable objTable = null;
				string strExceptionString = string.Empty;
				// A zero grade or a null employee list skips all work, so objTable stays null and
				// the method returns null rather than an empty table.
				if ((pGradeId != 0) && plstEmps != null) {
					int yr = 0;
					int prd = 0;
					int cyr = 0;
					LeaveInfoDB objLeaveInfoDB = null;
					LeaveMasterDB objLeaveMasterDB = null;
					LeaveInfo objLeaveInfo = null;
					LeaveMaster objLeaveMaster = null;
					EmployeeDB objEmployeeDB = null;
                    DaldeNix.DAL.ReportWriter.ReportWriterDB objReportWriterDB = null;
					StandardFilters objOSFilter = null;
                    FilterAndFields objFilterAndFields1 = new FilterAndFields();
                    Dictionary<string, string> objYearlyDictionary = null;
                    DataTable objReportWriterTable = null;
                    DataRow dr;
                    // The JSON round trip builds a separate FilterAndFields graph, so changes to
                    // objFilterAndFields1.Filters and ReportFilters inside the loop do not reach
                    // the caller's objFilterAndFields.
                    string serlizedata = JsonConvert.SerializeObject(objFilterAndFields);
                    objFilterAndFields1 = JsonConvert.DeserializeObject<FilterAndFields>(serlizedata);
                    // The caller's Supplementary value is kept here so each employee's query can
                    // restore it after PrintSupplementarySeparate forces it to true.
                    bool isSupplementary = objFilterAndFields.ReportFilters.Supplementary;
					// Four values are tracked per leave type: the opening value from the leave
					// master (no suffix), days used (_used), days added (_add) and days encashed
					// (_ench); they combine into the balance below.
					double int_leave = 0;
					double pv_leave = 0;
					double cl_leave = 0;
					double cp_leave = 0;
					double cp_acc = 0;
					double o_leave = 0;
					double l1_leave = 0;
					double l2_leave = 0;
					double l3_leave = 0;
					double l4_leave = 0;
					double l5_leave = 0;
					double int_leave_used = 0;
					double pv_leave_used = 0;
					double cl_leave_used = 0;
					double cp_leave_used = 0;
					double cp_acc_used = 0;
					double o_leave_used = 0;
					double l1_leave_used = 0;
					double l2_leave_used = 0;
					double l3_leave_used = 0;
					double l4_leave_used = 0;
					double l5_leave_used = 0;
					double int_leave_add = 0;
					double pv_leave_add = 0;
					double cl_leave_add = 0;
					double cp_leave_add = 0;
					double o_leave_add = 0;
					double l1_leave_add = 0;
					double l2_leave_add = 0;
					double l3_leave_add = 0;
					double l4_leave_add = 0;
					double l5_leave_add = 0;
					double int_leave_ench = 0;
					double cl_leave_ench = 0;
					double pv_leave_ench = 0;
					double cp_leave_ench = 0;
					double o_leave_ench = 0;
					double l1_leave_ench = 0;
					double l2_leave_ench = 0;
					double l3_leave_ench = 0;
					double l4_leave_ench = 0;
					double l5_leave_ench = 0;
                    int leaveRoundOff = 2;
                    SpinePayCommon.DAL.AppSetUpDB appSetUpDB = null;
                    if (genratePaySlipforHRMS)
                    {
                        appSetUpDB = new SpinePayCommon.DAL.AppSetUpDB(this.mProvider, this.dbType);
                    }
                    else
                    {
                        appSetUpDB = new SpinePayCommon.DAL.AppSetUpDB(mCompanyCode);
                    }
                    // The Leave/LeaveRoundOff setup item supplies the precision that
                    // RoundOffFormat receives for every balance; the null-conditional keeps a
                    // missing setup item from throwing here.
                    Int32.TryParse(appSetUpDB.GetItem("Leave", "LeaveRoundOff")?.SetupValue, out leaveRoundOff);
                    // The year is the first four digits of the period, so 202403 gives 2024. A
                    // period with fewer than four digits makes Substring throw, and the catch
                    // block returns null.
                    yr = System.Convert.ToInt32(System.Convert.ToString(pforYrMnth).Substring(0, 4));
                    if (genratePaySlipforHRMS)
                    {
                        objLeaveInfoDB = new LeaveInfoDB(this.mProvider, objSpineUserIdentity, this.dbType);
                    }
                    else
                    {
                        objLeaveInfoDB = new LeaveInfoDB(this.mCompanyCode, objSpineUserIdentity);
                    }
					// The grade's leave info supplies the calendar pattern (cal) that decides
					// where the leave year starts; with no leave info for the grade, an empty
					// table is never created and null is returned.
					objLeaveInfo = objLeaveInfoDB.GetItem(pGradeId);
                    int currentPeriod = pforYrMnth;
					if ((objLeaveInfo != null)) {
						// ReturnPeriod gives the starting period of leave year yr under the
						// grade's pattern and sets cyr through the ref argument; both values are
						// later passed to LeaveMasterDB.GetItem.
						prd = CommonFunctions.ReturnPeriod((CommonFunctions.YearPatternType)(objLeaveInfo.cal), yr, ref cyr);
						// When the requested period comes before the computed start, it belongs to
						// the previous leave year. For example, if the start for 2024 were 202404
						// and pforYrMnth were 202402, yr would drop to 2023 and prd and cyr would
						// be recomputed for that year.
						if (pforYrMnth != 0 && pforYrMnth < prd) {
							yr -= 1;
							prd = CommonFunctions.ReturnPeriod((CommonFunctions.YearPatternType)(objLeaveInfo.cal), yr, ref cyr);
                        }
                        if(genratePaySlipforHRMS)
                        {
                            objLeaveMasterDB = new LeaveMasterDB(this.mProvider, dbType);
                        }
                        else
                        {
                            objLeaveMasterDB = new LeaveMasterDB(this.mCompanyCode);
                        }
                        if(genratePaySlipforHRMS)
                        {
                            objEmployeeDB = new EmployeeDB(this.mProvider,dbType,null);
                        }
                        else
                        {
                            objEmployeeDB = new EmployeeDB(this.mCompanyCode);
                        }
                        if(genratePaySlipforHRMS)
                        {
                            objReportWriterDB = new DaldeNix.DAL.ReportWriter.ReportWriterDB(this.mProvider,dbType);       
                        }
                        else
                        {
                            objReportWriterDB = new DaldeNix.DAL.ReportWriter.ReportWriterDB(this.mCompanyCode);
                        }
						objOSFilter = new StandardFilters();
						// Output columns are fixed: emp_code plus one formatted balance string per
						// leave type, in the order sick, casual, privilege, compensatory, other
						// and L1 to L5.
						objTable = new DataTable();
						objTable.Columns.Add(new DataColumn("emp_code", typeof(int)));
						objTable.Columns.Add(new DataColumn("bal_sk_leave", typeof(string)));
						objTable.Columns.Add(new DataColumn("bal_cas_leave", typeof(string)));
						objTable.Columns.Add(new DataColumn("bal_priv_leave", typeof(string)));
						objTable.Columns.Add(new DataColumn("bal_compen_leave", typeof(string)));
						objTable.Columns.Add(new DataColumn("bal_Oth_leave", typeof(string)));
						objTable.Columns.Add(new DataColumn("bal_L1_leave", typeof(string)));
						objTable.Columns.Add(new DataColumn("bal_L2_leave", typeof(string)));
						objTable.Columns.Add(new DataColumn("bal_L3_leave", typeof(string)));
						objTable.Columns.Add(new DataColumn("bal_L4_leave", typeof(string)));
                        objTable.Columns.Add(new DataColumn("bal_L5_leave", typeof(string)));

                        // Keys name the report fields that GetReportWriterData must return; every
                        // key here maps to the same value string. Dictionary.Add throws on a
                        // repeated key, which the catch turns into a null result, so each key must
                        // appear once.
                        objYearlyDictionary = new Dictionary<string, string>();
                        objYearlyDictionary.Add("SK_LEAVE", "DAYSSAL.S");
                        objYearlyDictionary.Add("PRIV_LEAVE", "DAYSSAL.S");
                        objYearlyDictionary.Add("CAS_LEAVE", "DAYSSAL.S");
                        objYearlyDictionary.Add("COMPEN_LEAVE_ENJOY", "DAYSSAL.S");
                        objYearlyDictionary.Add("COMPEN_LEAVE_ACCRUED", "DAYSSAL.S");
                        objYearlyDictionary.Add("OTHLEAVE", "DAYSSAL.S");
                        objYearlyDictionary.Add("L1", "DAYSSAL.S");
                        objYearlyDictionary.Add("L2", "DAYSSAL.S");
                        objYearlyDictionary.Add("L3", "DAYSSAL.S");
                        objYearlyDictionary.Add("L4", "DAYSSAL.S");
                        objYearlyDictionary.Add("L5", "DAYSSAL.S");

                        objYearlyDictionary.Add("SK_INCREM", "DAYSSAL.S");
                        objYearlyDictionary.Add("PRIV_INCREM", "DAYSSAL.S");
                        objYearlyDictionary.Add("CAS_INCREM", "DAYSSAL.S");
                        objYearlyDictionary.Add("COMPEN_INCREM", "DAYSSAL.S");
                        objYearlyDictionary.Add("OTHINCREMENT", "DAYSSAL.S");
                        objYearlyDictionary.Add("L1_INCREM", "DAYSSAL.S");
                        objYearlyDictionary.Add("L2_INCREM", "DAYSSAL.S");
                        objYearlyDictionary.Add("L3_INCREM", "DAYSSAL.S");
                        objYearlyDictionary.Add("L4_INCREM", "DAYSSAL.S");
                        objYearlyDictionary.Add("L5_INCREM", "DAYSSAL.S");

                        objYearlyDictionary.Add("SKENCH", "DAYSSAL.S");
                        objYearlyDictionary.Add("PLENCH", "DAYSSAL.S");
                        objYearlyDictionary.Add("CLENCH", "DAYSSAL.S");
                        objYearlyDictionary.Add("COENCH", "DAYSSAL.S");
                        objYearlyDictionary.Add("OTENCH", "DAYSSAL.S");
                        objYearlyDictionary.Add("L1_ENCH", "DAYSSAL.S");
                        objYearlyDictionary.Add("L2_ENCH", "DAYSSAL.S");
                        objYearlyDictionary.Add("L3_ENCH", "DAYSSAL.S");
                        objYearlyDictionary.Add("L4_ENCH", "DAYSSAL.S");
                        objYearlyDictionary.Add("L5_ENCH", "DAYSSAL.S");

                        objYearlyDictionary.Add("A1", "Allowsal.S");

                        // The dictionary becomes the copy's PageFieldList, so every per-employee
                        // query below asks for the same fields.
                        List<PageField> objOrderBy = objReportWriterDB.GetPageFieldLstFrmDictionary(objYearlyDictionary);

                        objFilterAndFields1.PageFieldList = objOrderBy;

						// Employees are handled one at a time; each output row carries the
						// employee code, so the table can be filtered per employee afterwards.
						foreach (int empCode in plstEmps) {
							objLeaveMaster = null;
                            objReportWriterTable = null;
							// The leave master record for this employee, leave-year start, cyr and
							// period holds the opening values; when none exists the employee gets
							// no row at all.
							objLeaveMaster = objLeaveMasterDB.GetItem(empCode, null, null, prd, cyr, 0, null,null,pforYrMnth);
							
							if (objLeaveMaster == null) {
								continue;
							}
							objOSFilter.EmployeeID = System.Convert.ToString(empCode);
                            objFilterAndFields1.Filters.EmployeeID = System.Convert.ToString(empCode);
                            // The report covers the period from the leave master's year1 through
                            // the requested period, so used, added and encashed totals are summed
                            // over that span.
                            objFilterAndFields1.ReportFilters.fromMnth_year = objLeaveMaster.year1;
                            objFilterAndFields1.ReportFilters.toMnth_year = pforYrMnth;
                            // With PrintSupplementarySeparate set, this query runs with
                            // Supplementary true; the value is reset from isSupplementary after
                            // the call, so the next employee starts from the caller's setting.
                            if (objFilterAndFields.ReportFilters.PrintSupplementarySeparate)
                           {
                                objFilterAndFields1.ReportFilters.Supplementary = true;
                           }
                            // For the duration of one query, the batch filter is cleared and the
                            // master basis is forced to latest rather than actual. The saved batch
                            // id and both flags are written back right after the call, so the
                            // shared copy ends each pass with its previous values.
                            int batchId = objFilterAndFields.ReportFilters.BatchId;
                            objFilterAndFields1.ReportFilters.BatchId = 0;
                            objFilterAndFields1.Filters.BatchID = string.Empty;
                            bool temp = objFilterAndFields1.ReportFilters.BaseOnMasterLatest;
                            bool temp1 = objFilterAndFields1.ReportFilters.BaseOnMasterActual;
                            objFilterAndFields1.ReportFilters.BaseOnMasterLatest = true;
                            objFilterAndFields1.ReportFilters.BaseOnMasterActual = false;
                            // strExceptionString is passed by reference and receives any message
                            // from the report layer; a null table means this employee adds no
                            // rows.
                            objReportWriterTable = objReportWriterDB.GetReportWriterData(objFilterAndFields1, objSpineUserIdentity, ref strExceptionString,false,false);
                            objFilterAndFields1.ReportFilters.BatchId = batchId;
                            objFilterAndFields1.ReportFilters.BaseOnMasterLatest = temp;
                            objFilterAndFields1.ReportFilters.BaseOnMasterActual = temp1;
                            objFilterAndFields1.ReportFilters.Supplementary = isSupplementary;
                            if (objReportWriterTable != null)
                            {
                                // Every report row becomes one output row, so an employee whose
                                // report returns several rows gets several balance rows with the
                                // same opening values.
                                foreach (DataRow r in objReportWriterTable.Rows)
                                {
                                    int_leave = 0;
                                    pv_leave = 0;
                                    cl_leave = 0;
                                    cp_leave = 0;
                                    cp_acc = 0;
                                    o_leave = 0;
                                    l1_leave = 0;
                                    l2_leave = 0;
                                    l3_leave = 0;
                                    l4_leave = 0;
                                    l5_leave = 0;
                                    int_leave_used = 0;
                                    pv_leave_used = 0;
                                    cl_leave_used = 0;
                                    cp_leave_used = 0;
                                    cp_acc_used = 0;
                                    o_leave_used = 0;
                                    l1_leave_used = 0;
                                    l2_leave_used = 0;
                                    l3_leave_used = 0;
                                    l4_leave_used = 0;
                                    l5_leave_used = 0;
                                    int_leave_add = 0;
                                    pv_leave_add = 0;
                                    cl_leave_add = 0;
                                    cp_leave_add = 0;
                                    o_leave_add = 0;
                                    l1_leave_add = 0;
                                    l2_leave_add = 0;
                                    l3_leave_add = 0;
                                    l4_leave_add = 0;
                                    l5_leave_add = 0;
                                    // Opening values come from the leave master and are the same
                                    // for every report row of this employee; only the used, added
                                    // and encashed figures change per row.
                                    int_leave = objLeaveMaster.sk_leave;
                                    pv_leave = objLeaveMaster.priv_leave;
                                    cl_leave = objLeaveMaster.cas_leave;
                                    cp_leave = objLeaveMaster.compen_leave;
                                    cp_acc = 0;
                                    o_leave = objLeaveMaster.OthLeave;
                                    l1_leave = objLeaveMaster.L1_leave;
                                    l2_leave = objLeaveMaster.L2_leave;
                                    l3_leave = objLeaveMaster.L3_leave;
                                    l4_leave = objLeaveMaster.L4_leave;
                                    l5_leave = objLeaveMaster.L5_leave;
                                    // Convert.ToString turns DBNull into an empty string and
                                    // Conversion.Val returns 0 for that, so a missing value counts
                                    // as zero. A column missing from the report table makes the
                                    // indexer throw, and the method then returns null. Column
                                    // lookups here are case-insensitive, so "sk_leave" matches the
                                    // SK_LEAVE field.
                                    int_leave_used = Conversion.Val(System.Convert.ToString(r["sk_leave"]));
                                    pv_leave_used = Conversion.Val(System.Convert.ToString(r["priv_leave"]));
                                    cl_leave_used = Conversion.Val(System.Convert.ToString(r["cas_leave"]));
                                    cp_leave_used = Conversion.Val(System.Convert.ToString(r["compen_leave_enjoy"]));
                                    cp_acc_used = Conversion.Val(System.Convert.ToString(r["compen_leave_accrued"]));
                                    o_leave_used = Conversion.Val(System.Convert.ToString(r["OthLeave"]));
                                    l1_leave_used = Conversion.Val(System.Convert.ToString(r["L1"]));
                                    l2_leave_used = Conversion.Val(System.Convert.ToString(r["L2"]));
                                    l3_leave_used = Conversion.Val(System.Convert.ToString(r["L3"]));
                                    l4_leave_used = Conversion.Val(System.Convert.ToString(r["L4"]));
                                    l5_leave_used = Conversion.Val(System.Convert.ToString(r["L5"]));
                                    int_leave_add = Conversion.Val(System.Convert.ToString(r["sk_increm"]));
                                    pv_leave_add = Conversion.Val(System.Convert.ToString(r["priv_increm"]));
                                    cl_leave_add = Conversion.Val(System.Convert.ToString(r["cas_increm"]));
                                    cp_leave_add = Conversion.Val(System.Convert.ToString(r["compen_increm"]));
                                    o_leave_add = Conversion.Val(System.Convert.ToString(r["OthIncrement"]));
                                    l1_leave_add = Conversion.Val(System.Convert.ToString(r["L1_increm"]));
                                    l2_leave_add = Conversion.Val(System.Convert.ToString(r["L2_increm"]));
                                    l3_leave_add = Conversion.Val(System.Convert.ToString(r["L3_increm"]));
                                    l4_leave_add = Conversion.Val(System.Convert.ToString(r["L4_increm"]));
                                    l5_leave_add = Conversion.Val(System.Convert.ToString(r["L5_increm"]));
                                    int_leave_ench = Conversion.Val(System.Convert.ToString(r["skench"]));
                                    pv_leave_ench = Conversion.Val(System.Convert.ToString(r["plench"]));
                                    cl_leave_ench = Conversion.Val(System.Convert.ToString(r["clench"]));
                                    cp_leave_ench = Conversion.Val(System.Convert.ToString(r["coench"]));
                                    o_leave_ench = Conversion.Val(System.Convert.ToString(r["otench"]));
                                    l1_leave_ench = Conversion.Val(System.Convert.ToString(r["L1_ench"]));
                                    l2_leave_ench = Conversion.Val(System.Convert.ToString(r["L2_ench"]));
                                    l3_leave_ench = Conversion.Val(System.Convert.ToString(r["L3_ench"]));
                                    l4_leave_ench = Conversion.Val(System.Convert.ToString(r["L4_ench"]));
                                    l5_leave_ench = Conversion.Val(System.Convert.ToString(r["L5_ench"]));
                                    dr = objTable.NewRow();
                                    dr["emp_code"] = empCode;
                                    // Balance is opening plus added minus used minus encashed,
                                    // then rounded. For example, 10 sick days opening, 2 added, 3
                                    // used and 1 encashed gives 8. Results may be negative, since
                                    // nothing clamps them.
                                    dr["bal_sk_leave"] = SylaTec.CommonFunctions.RoundOffFormat((int_leave + int_leave_add - int_leave_used - int_leave_ench),leaveRoundOff); 
									dr["bal_cas_leave"] = SylaTec.CommonFunctions.RoundOffFormat((cl_leave + cl_leave_add - cl_leave_used - cl_leave_ench), leaveRoundOff); ;
									dr["bal_priv_leave"] = SylaTec.CommonFunctions.RoundOffFormat((pv_leave + pv_leave_add - pv_leave_used - pv_leave_ench), leaveRoundOff); ;
									// The compensatory balance also adds the compen_leave_accrued
									// total from the report. For example, 5 opening + 1 accrued +
									// 2 added − 3 enjoyed − 0 encashed gives 5.
									dr["bal_compen_leave"] = SylaTec.CommonFunctions.RoundOffFormat((cp_leave + cp_acc_used + cp_leave_add - cp_leave_used - cp_leave_ench), leaveRoundOff); ;
                                    dr["bal_Oth_leave"] = SylaTec.CommonFunctions.RoundOffFormat((o_leave + o_leave_add - o_leave_used - o_leave_ench), leaveRoundOff); ;
                                    dr["bal_L1_leave"] = SylaTec.CommonFunctions.RoundOffFormat((l1_leave + l1_leave_add - l1_leave_used - l1_leave_ench), leaveRoundOff); ;
                                    dr["bal_L2_leave"] = SylaTec.CommonFunctions.RoundOffFormat((l2_leave + l2_leave_add - l2_leave_used - l2_leave_ench), leaveRoundOff); ;
                                    dr["bal_L3_leave"] = SylaTec.CommonFunctions.RoundOffFormat((l3_leave + l3_leave_add - l3_leave_used - l3_leave_ench), leaveRoundOff); ;
                                    dr["bal_L4_leave"] = SylaTec.CommonFunctions.RoundOffFormat((l4_leave + l4_leave_add - l4_leave_used - l4_leave_ench), leaveRoundOff); ;
                                    dr["bal_L5_leave"] = SylaTec.CommonFunctions.RoundOffFormat((l5_leave + l5_leave_add - l5_leave_used - l5_leave_ench), leaveRoundOff); ;
                                    objTable.Rows.Add(dr);
                                }
                            }
						}
					}
				}
				// Null means a zero grade, a null list or no leave info; a table with columns but
				// no rows means no employee had both a leave master record and report data.
				return objTable;

            } catch (Exception ex) {
                // Any exception is logged as a technical exception under the type named by
                // MYNAMESPACE, and the caller gets null, the same result as the early-exit cases.
                Type objErrorType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Some Error occured while processing Leave Balance.", ex, objErrorType, SylaTec.ExceptionHandler.ExceptionType.TechnicalException);
                return null;
            }
		}

        /// <summary>
        /// Returns one row per report row for each employee, holding the encashed days per leave
        /// type for the single period pforYrMnth. The values are copied as they are, without the
        /// rounding that GetLeaveBalance applies. The grade must have leave info for a table to be
        /// produced.
        /// </summary>
        public DataTable GetLeaveEncashment(int pGradeId, List<int> plstEmps, int pforYrMnth, SpineUserIdentity objSpineUserIdentity)
		{
			try {
				DataTable objTable = null;
				if ((pGradeId != 0) && plstEmps != null) {
					int prd = 0;
					int yr = 0;
					int cyr = 0;
					LeaveInfoDB objLeaveInfoDB = null;
					LeaveMasterDB objLeaveMasterDB = null;
					LeaveInfo objLeaveInfo = null;
					EmployeeDB objEmployeeDB = null;
                    DaldeNix.DAL.ReportWriter.ReportWriterDB objReportWriterDB = null;
					StandardFilters objOSFilter = null;
                    Dictionary<string, string> objYearlyDictionary = null;
                    DataTable objReportWriterTable = null;
                    DataRow dr;
					double ench_int_leave = 0;
					double ench_pv_leave = 0;
					double ench_cl_leave = 0;
					double ench_cp_leave = 0;
					double ench_o_leave = 0;
					double ench_l1_leave = 0;
					double ench_l2_leave = 0;
					double ench_l3_leave = 0;
					double ench_l4_leave = 0;
					double ench_l5_leave = 0;

					// The year comes from the first four digits of the period, as in
					// GetLeaveBalance; a shorter period throws and the method returns null.
					yr = System.Convert.ToInt32(System.Convert.ToString(pforYrMnth).Substring(0, 4));
                    if (genratePaySlipforHRMS)
                    {
                        objLeaveInfoDB = new LeaveInfoDB(this.mProvider, objSpineUserIdentity, this.dbType);
                    }
                    else
                    {
                        objLeaveInfoDB = new LeaveInfoDB(this.mCompanyCode, objSpineUserIdentity);
                    }
					// Without leave info for the grade, objTable stays null and the method returns
					// null.
					objLeaveInfo = objLeaveInfoDB.GetItem(pGradeId);
					
					if ((objLeaveInfo != null)) {
						prd = CommonFunctions.ReturnPeriod((CommonFunctions.YearPatternType)(objLeaveInfo.cal), yr, ref cyr);

                        if (genratePaySlipforHRMS)
                        {
                            objLeaveMasterDB = new LeaveMasterDB(this.mProvider, dbType);
                        }
                        else
                        {
                            objLeaveMasterDB = new LeaveMasterDB(this.mCompanyCode);
                        }
                        if (genratePaySlipforHRMS)
                        {
                            objEmployeeDB = new EmployeeDB(this.mProvider, dbType, null);
                        }
                        else
                        {
                            objEmployeeDB = new EmployeeDB(this.mCompanyCode);
                        }
                        if (genratePaySlipforHRMS)
                        {
                            objReportWriterDB = new DaldeNix.DAL.ReportWriter.ReportWriterDB(this.mProvider, dbType);
                        }
                        else
                        {
                            objReportWriterDB = new DaldeNix.DAL.ReportWriter.ReportWriterDB(this.mCompanyCode);
                        }
						// This filter is shared by all employees and asks the report for figures
						// based on actual master values; only EmployeeID changes per iteration.
						objOSFilter = new StandardFilters() { BasedOnMasterActual = true };
						objTable = new DataTable();
						// Column order matches GetLeaveBalance's balance table with ench_ in place
						// of bal_, so the two tables line up by leave type.
						objTable.Columns.Add(new DataColumn("emp_code", typeof(int)));
						objTable.Columns.Add(new DataColumn("ench_sk_leave", typeof(string)));
						objTable.Columns.Add(new DataColumn("ench_cas_leave", typeof(string)));
						objTable.Columns.Add(new DataColumn("ench_priv_leave", typeof(string)));
						objTable.Columns.Add(new DataColumn("ench_compen_leave", typeof(string)));
						objTable.Columns.Add(new DataColumn("ench_Oth_leave", typeof(string)));
						objTable.Columns.Add(new DataColumn("ench_L1_leave", typeof(string)));
						objTable.Columns.Add(new DataColumn("ench_L2_leave", typeof(string)));
						objTable.Columns.Add(new DataColumn("ench_L3_leave", typeof(string)));
						objTable.Columns.Add(new DataColumn("ench_L4_leave", typeof(string)));
						objTable.Columns.Add(new DataColumn("ench_L5_leave", typeof(string)));

                        // Only the ten encashment fields are requested; the keys must stay unique
                        // or Add throws and the method returns null.
                        objYearlyDictionary = new Dictionary<string, string>();
                        objYearlyDictionary.Add("SKENCH", "DAYSSAL.S");
                        objYearlyDictionary.Add("PLENCH", "DAYSSAL.S");
                        objYearlyDictionary.Add("CLENCH", "DAYSSAL.S");
                        objYearlyDictionary.Add("COENCH", "DAYSSAL.S");
                        objYearlyDictionary.Add("OTENCH", "DAYSSAL.S");
                        objYearlyDictionary.Add("L1_ENCH", "DAYSSAL.S");
                        objYearlyDictionary.Add("L2_ENCH", "DAYSSAL.S");
                        objYearlyDictionary.Add("L3_ENCH", "DAYSSAL.S");
                        objYearlyDictionary.Add("L4_ENCH", "DAYSSAL.S");
                        objYearlyDictionary.Add("L5_ENCH", "DAYSSAL.S");

						foreach (int empCode in plstEmps) {
                            objReportWriterTable = null;
							objOSFilter.EmployeeID = System.Convert.ToString(empCode);
							// The from and to periods are both pforYrMnth, so each value covers
							// exactly the requested period, not a span of the leave year.
							objReportWriterTable = objReportWriterDB.GetReportWriter(objYearlyDictionary, objOSFilter, objSpineUserIdentity, null, null, pforYrMnth, pforYrMnth);
							
							// A null report table skips this employee, leaving no row for them in
							// the output.
							if (objReportWriterTable == null) {
								continue;
							}

							if ((objReportWriterTable != null)) {
							    foreach (DataRow r in objReportWriterTable.Rows) {
										ench_int_leave = 0;
										ench_pv_leave = 0;
										ench_cl_leave = 0;
										ench_cp_leave = 0;
										ench_o_leave = 0;
										ench_l1_leave = 0;
										ench_l2_leave = 0;
										ench_l3_leave = 0;
										ench_l4_leave = 0;
										ench_l5_leave = 0;
										// Conversion.Val of an empty or DBNull-derived string
										// yields 0, so a missing encashment counts as zero days.
										ench_int_leave = Conversion.Val(System.Convert.ToString(r["skench"]));
										ench_pv_leave = Conversion.Val(System.Convert.ToString(r["plench"]));
										ench_cl_leave = Conversion.Val(System.Convert.ToString(r["clench"]));
										ench_cp_leave = Conversion.Val(System.Convert.ToString(r["coench"]));
										ench_o_leave = Conversion.Val(System.Convert.ToString(r["otench"]));
										ench_l1_leave = Conversion.Val(System.Convert.ToString(r["L1_ench"]));
										ench_l2_leave = Conversion.Val(System.Convert.ToString(r["L2_ench"]));
										ench_l3_leave = Conversion.Val(System.Convert.ToString(r["L3_ench"]));
										ench_l4_leave = Conversion.Val(System.Convert.ToString(r["L4_ench"]));
										ench_l5_leave = Conversion.Val(System.Convert.ToString(r["L5_ench"]));
										dr = objTable.NewRow();
										dr["emp_code"] = empCode;
										// The parsed doubles go into the string columns without
										// RoundOffFormat, so their text form is not rounded to the
										// LeaveRoundOff setting.
										dr["ench_sk_leave"] = ench_int_leave; 
										dr["ench_cas_leave"] = ench_cl_leave; ;
										dr["ench_priv_leave"] = ench_pv_leave; ;
										dr["ench_compen_leave"] = ench_cp_leave; 
                                        dr["ench_Oth_leave"] = ench_o_leave; 
                                        dr["ench_L1_leave"] = ench_l1_leave; 
                                        dr["ench_L2_leave"] = ench_l2_leave; 
                                        dr["ench_L3_leave"] = ench_l3_leave; 
                                        dr["ench_L4_leave"] = ench_l4_leave; 
                                        dr["ench_L5_leave"] = ench_l5_leave; 
										objTable.Rows.Add(dr);
									}
							}
						}
					}
				}
				// An empty table means no employee returned report rows; null comes only from the
				// early exits or the catch block.
				return objTable;

            } catch (Exception ex) {
                // Failures are logged under the MYNAMESPACE type, like GetLeaveBalance's, and the
                // caller receives null instead of a partial table.
                Type objErrorType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Some Error occured while fecthing Leave Encashment.", ex, objErrorType, SylaTec.ExceptionHandler.ExceptionType.TechnicalException);
                return null;
            }
		}

	}
}
