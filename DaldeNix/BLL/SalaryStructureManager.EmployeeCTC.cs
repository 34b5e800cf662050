/*
 * Builds a cost-to-company (CTC) statement for each employee picked by the standard filters, as
 * per-employee HTML macro blocks (report type 1) or as one HTML table (report type 2).
 * GetEmployeeCTCData first loads employee master fields through a report-writer manager and reads
 * the statutory column codes (PF, VPF, ESIC, P.Tax and their contribution variants) into the
 * class's shared code fields. It then fetches allowance, deduction and variable salary columns for
 * each grade. For each grade it queries structure values once, then walks that grade's employees,
 * summing monthly and yearly figures into gross, deductions, take-home, outside-payroll benefits
 * and CTC, and emits each section through BuildCTC_HTMLBlock or SetTabularBody. Shared fields are
 * reset at the start of every call, and any failure sets errMsg and returns null.
 */
#region Using

using System;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using System.Data;

using Microsoft.VisualBasic;

using SpineDBHelper;
using SylaTec;
using SpinePayCommon.BO;
using DraroTro.BO;
using DraroTro.BO.Salary;
using DraroTro.BO.Salary.ListView;
using DaldeNix.BO;
using SpinePayCommon.BLL;
using SpinePayCommon.DAL;
using DaldeNix.DAL;
using DraroTro.DAL.Reim;
using DraroTro.BLL.Reim;
using DaldeNix.BLL.ReportWriter;
using DraroTro.BLL;

#endregion

namespace DaldeNix.BLL
{
	/// <summary>
	/// This class is used to Get the CTC of Employees
	/// </summary>
	public partial class SalaryStructureManager
	{
		/// <summary>
		/// Returns a Dictionary&lt;string, List&lt;MacroTemplate&gt;&gt; keyed by emp_code when
		/// CTCReportType is 1, and otherwise a CTCTabular, which stays null unless the type is 2
		/// and MacroTemplates is set. For type 1, PrintMasterlst names employee fields to leave out
		/// of the master query. errMsg is cleared on entry and is set, with a null return, when the
		/// column setup lookup fails or an exception is caught.
		/// </summary>
		public Object GetEmployeeCTCData(StandardFilters objStandardFilters, EmployeeCTC objEmployeeCTC, List<string> PrintMasterlst,ref string errMsg)
		{
		try
		{
			errMsg = string.Empty;
			// CTCHTML collects the type 1 result, one macro list per employee; CTCHTMLTable is the
			// type 2 result, built only after every grade has been written.
			Dictionary<string, List<MacroTemplate>> CTCHTML = null;
			DraroTro.BO.Salary.CTCTabular CTCHTMLTable = null;
			DataTable dtEmp = null;
			DataTable dtReim = null;
			DataSet ds = null;
			// stbrow gathers every tabular body row across all grades and employees. It is handed
			// to SetTabularFormatHeader and SetTabularBody and becomes TableContent at the end.
			StringBuilder stbrow = new StringBuilder();
			// Plain names hold monthly figures and the y-prefixed names hold yearly ones. All of
			// them except StateId are reset for each employee inside the loop, so one employee's
			// sums never carry into the next.
			int lab_flag = 0, StateId = 0;
			double new_basic = 0, day_allow = 0, total = 0, total_deduction = 0, reimbursement = 0, total_reim = 0, ctc = 0, p_tax = 0;
			double yBasic = 0, yTotal = 0, yTotal_Deduction = 0, yTotal_Reim = 0, yVpf = 0, yP_Tax = 0;

			// These are class-level fields shared with the rest of the partial class. They are
			// cleared on every call so codes and flags from an earlier report cannot leak in. The
			// codes stay empty for international and UAE versions, because the column setup lookup
			// is skipped there.
			tempForMnthYr = 0;
			pf_flag = 0;
			esic_flag = 0;
			mPension_Contribution_Code = string.Empty;
			mPF_Contribution_Code = string.Empty;
			mESIC_Cont_Code = string.Empty;
			mT_PF_Contribution_Code = string.Empty;
			mT_Pension_Contribution_Code = string.Empty;
			mPF_Code = string.Empty;
			mEDLI_21_Code = string.Empty;
			mEDLI_22_Code = string.Empty;
			mAdmin_Charges_Code = string.Empty;
			mESIC_Code = string.Empty;
			mPT_Code = string.Empty;
			mVPF_Code = string.Empty;
			mT_PF_Code = string.Empty;
			mT_VPF_Code = string.Empty;
			mGender = string.Empty;

			// "{0:0.00}" always prints two decimals with no grouping, so 12345.5 becomes
			// "12345.50". The "{0:n}" choice below adds the current culture's group separator,
			// giving "12,345.50" under en-US.
			string strPayFormat = "{0:0.00}"; //To Add 2 decimal point options in CTC Report

			if (objEmployeeCTC.IsCTCCommaSeparated) //To Add 2 decimal point options in CTC Report
				strPayFormat = "{0:n}";       //To Add 2 decimal point options in CTC Report

            DaldeNix.DAL.SalaryColumnDB objSalaryColumnDB = null;
            DaldeNix.DAL.SalarySlipDB objSalarySlipDB = null;
            ColumnSetupDB objColumnSetupDB = null;
            SlabMastDB objSlabMastDB = null;
            SalaryProcessDB objSalaryProcessDB = null;
            DraroTro.BLL.Reim.ReimMasterManager objReimMasterManager = null;
            EmployeeReportWriterManager objEmployeeReportWriterManager = null;
            SalaryProcessEmployeeListView objSalaryProcessEmployeeListView = null;
            SalaryStructure objSalaryStructure = null;

            
			FilterAndFields objFilterAndFields = null;
			List<int> lstGradeId =null;
			List<SalaryColumn> lstAllowance = null, lstDeduction = null, lstVariable = null;
			List<ColumnSetup> lstFlag = null;
			List<PageField> lstEmpFields = null, lstLoanOut = null;
			string tabName = "empinfo";
            PageFieldManager objPageFieldManager = null;
	        

			// International and UAE versions switch off PF, P.Tax and ESIC, so the statutory
			// deduction and contribution branches below never match for them.
			if ((SpineDBHelper.SpinePayFilters.International_version || SpineDBHelper.SpinePayFilters.UAE_Version) && objEmployeeCTC != null)
			{
				objEmployeeCTC.IncludePF = objEmployeeCTC.IncludePT = objEmployeeCTC.IncludeESIC = false;
			}
			// A month of 0 means the latest structure. The working month becomes the current year
			// times 100 plus the month, in the same yyyyMM form as forMnthYr, and is used for
			// reimbursements and P.Tax slabs.
			if (objEmployeeCTC.forMnthYr == 0)//Latest Version
			{
				tempForMnthYr = Convert.ToInt32(DateTime.Now.Date.ToString("yyyyMM"));
			}
			else
			{
				tempForMnthYr = objEmployeeCTC.forMnthYr;
				// When a specific month is asked for on the actual basis, gradeid is read from
				// DAYSSAL instead of empinfo. tabName affects only the gradeid field below.
				if (objStandardFilters.BasedOnMasterActual)
				{
					tabName = "DAYSSAL";
				}
				
			}

			// These are the master fields asked of the report writer. For the company address and
			// logo the caption differs from the field name, and the employee loop reads those
			// columns by caption (CompAdd1 to CompAdd3, ComPin_code, CompCity, CompStateName,
			// CompLogo1).
			lstEmpFields = new List<PageField>();
			lstEmpFields.Add(new PageField() { TabName = "empinfo", FieldName = "emp_code", DefaultCaption = "emp_code", FieldCaption = "emp_code" });
			lstEmpFields.Add(new PageField() { TabName = "empinfo", FieldName = "emp_name", DefaultCaption = "emp_name", FieldCaption = "emp_name" });
			lstEmpFields.Add(new PageField() { TabName = "empinfo", FieldName = "emp_t_code", DefaultCaption = "emp_t_code", FieldCaption = "emp_t_code" });
			lstEmpFields.Add(new PageField() { TabName = "empinfo", FieldName = "do_birth", DefaultCaption = "do_birth", FieldCaption = "do_birth" });
			lstEmpFields.Add(new PageField() { TabName = "empinfo", FieldName = "do_join", DefaultCaption = "do_join", FieldCaption = "do_join" });
			lstEmpFields.Add(new PageField() { TabName = "empinfo", FieldName = "groupjoindt", DefaultCaption = "groupjoindt", FieldCaption = "groupjoindt" });
			lstEmpFields.Add(new PageField() { TabName = "empinfo", FieldName = "Empstatus", DefaultCaption = "Empstatus", FieldCaption = "Empstatus", KeyInfo="C" });
			lstEmpFields.Add(new PageField() { TabName = "empinfo", FieldName = "do_left", DefaultCaption = "do_left", FieldCaption = "do_left" });
			lstEmpFields.Add(new PageField() { TabName = "empinfo", FieldName = "do_resign", DefaultCaption = "do_resign", FieldCaption = "do_resign" });
			lstEmpFields.Add(new PageField() { TabName = tabName, FieldName = "gradeid", DefaultCaption = "gradeid", FieldCaption = "gradeid" });
			lstEmpFields.Add(new PageField() { TabName = "empgrade", FieldName = "grade", DefaultCaption = "grade", FieldCaption = "grade" });
			lstEmpFields.Add(new PageField() { TabName = "empgrade", FieldName = "wklyoff", DefaultCaption = "wklyoff", FieldCaption = "wklyoff" });
			lstEmpFields.Add(new PageField() { TabName = "empbranch", FieldName = "branch", DefaultCaption = "branch", FieldCaption = "branch" });
			lstEmpFields.Add(new PageField() { TabName = "empbranch", FieldName = "state_id", DefaultCaption = "state_id", FieldCaption = "state_id" });
			lstEmpFields.Add(new PageField() { TabName = "empdept", FieldName = "dept", DefaultCaption = "dept", FieldCaption = "dept" });
			lstEmpFields.Add(new PageField() { TabName = "DesigMaster", FieldName = "DesigName", DefaultCaption = "DesigName", FieldCaption = "DesigName" });
			lstEmpFields.Add(new PageField() { TabName = "empinfo", FieldName = "pf_flag", DefaultCaption = "pf_flag", FieldCaption = "pf_flag" });
			lstEmpFields.Add(new PageField() { TabName = "empinfo", FieldName = "esic_flag", DefaultCaption = "esic_flag", FieldCaption = "esic_flag" });
			lstEmpFields.Add(new PageField() { TabName = "empinfo", FieldName = "sex", DefaultCaption = "sex", FieldCaption = "sex" });
			lstEmpFields.Add(new PageField() { TabName = "empinfo", FieldName = "lab_flag", DefaultCaption = "lab_flag", FieldCaption = "lab_flag" });
			lstEmpFields.Add(new PageField() { TabName = "user_info", FieldName = "com_name", DefaultCaption = "com_name", FieldCaption = "com_name" });
			lstEmpFields.Add(new PageField() { TabName = "user_info", FieldName = "add1", DefaultCaption = "CompAdd1", FieldCaption = "CompAdd1" });
			lstEmpFields.Add(new PageField() { TabName = "user_info", FieldName = "add2", DefaultCaption = "CompAdd2", FieldCaption = "CompAdd2" });
			lstEmpFields.Add(new PageField() { TabName = "user_info", FieldName = "add3", DefaultCaption = "CompAdd3", FieldCaption = "CompAdd3" });
			lstEmpFields.Add(new PageField() { TabName = "user_info", FieldName = "pin_code", DefaultCaption = "ComPin_code", FieldCaption = "ComPin_code" });
			lstEmpFields.Add(new PageField() { TabName = "user_info", FieldName = "city", DefaultCaption = "CompCity", FieldCaption = "CompCity" });
			lstEmpFields.Add(new PageField() { TabName = "user_info", FieldName = "StateName", DefaultCaption = "CompStateName", FieldCaption = "CompStateName" });
            lstEmpFields.Add(new PageField() { TabName = "user_info", FieldName = "Logo1", DefaultCaption = "CompLogo1", FieldCaption = "CompLogo1" });
            
           

			// PageFieldManager supplies the display captions. lstEmpPageFields decides which dtEmp
			// columns are printed and under what heading.
			objPageFieldManager = new PageFieldManager(objSpineUserIdentity);

            // Only fields in these two lists can get a caption. A dtEmp column whose name has no
            // match in lstEmpPageFields is skipped when employee details are printed.
            List<string> tabNameForEmpInfo = new List<string> { "empinfo", "empgrade", "empbranch", "empdept", "DesigMaster", "user_info" };
            List<string> fieldNameForEmpInfo = new List<string> { "emp_code", "emp_name", "emp_t_code", "do_birth", "do_join", "groupjoindt", "Empstatus", "do_left", "do_resign", "gradeid", "grade", "branch", "state_id", "dept", "DesigName", "pf_flag", "esic_flag", "sex", "lab_flag", "com_name", "add1", "add2", "add3" ,"Logo1"};

            // Both report types add division, unit, group, category and remarks, so these columns
            // are fetched and can also be captioned.
            if (objEmployeeCTC.CTCReportType == 2 || objEmployeeCTC.CTCReportType == 1)
            {

                lstEmpFields.Add(new PageField() { TabName = "DivisionMaster", FieldName = "DivisionName", DefaultCaption = "DivisionName", FieldCaption = "DivisionName" });
                lstEmpFields.Add(new PageField() { TabName = "EmpUnit", FieldName = "UnitName", DefaultCaption = "UnitName", FieldCaption = "UnitName" });
                lstEmpFields.Add(new PageField() { TabName = "EmpGroup", FieldName = "GroupName", DefaultCaption = "GroupName", FieldCaption = "GroupName" });
                lstEmpFields.Add(new PageField() { TabName = "EmpCategory", FieldName = "CategoryName", DefaultCaption = "CategoryName", FieldCaption = "CategoryName" });
                lstEmpFields.Add(new PageField() { TabName = "empinfo", FieldName = "Remarks", DefaultCaption = "Remarks", FieldCaption = "Remarks" });

                tabNameForEmpInfo.AddRange(new List<string> { "DivisionMaster", "EmpUnit", "EmpGroup", "EmpCategory" });
                fieldNameForEmpInfo.AddRange(new List<string> { "DivisionName", "UnitName", "GroupName", "CategoryName" , "Remarks"});
            }

            List<PageField> lstEmpPageFields = objPageFieldManager.GetList(tabNameForEmpInfo,fieldNameForEmpInfo);

			// This second field set fetches basic, new_basic and month_daily from EmpPay for each
			// employee. It drives the new-basic calculation at the start of the allowance section.
			lstLoanOut = new List<PageField>();
			lstLoanOut.Add(new PageField() { TabName = "empinfo", FieldName = "emp_code", DefaultCaption = "emp_code", FieldCaption = "emp_code" });
			lstLoanOut.Add(new PageField() { TabName = "EmpPay", FieldName = "basic", DefaultCaption = "basic", FieldCaption = "basic" });
			lstLoanOut.Add(new PageField() { TabName = "EmpPay", FieldName = "new_basic", DefaultCaption = "new_basic", FieldCaption = "new_basic" });
			lstLoanOut.Add(new PageField() { TabName = "EmpPay", FieldName = "month_daily", DefaultCaption = "month_daily", FieldCaption = "month_daily" });

            //For report writer rollout
			if (objEmployeeCTC.CTCReportType == 1)
			{
				// For report type 1, any field named in PrintMasterlst is removed from the query
				// list, so that column is absent from dtEmp and is never printed.
				if (PrintMasterlst !=null && PrintMasterlst.Count > 0)
				{
                    lstEmpFields.RemoveAll(item => PrintMasterlst.Contains(item.FieldName));
				}
			}
			objFilterAndFields = new FilterAndFields();

			objFilterAndFields.PageFieldList = lstEmpFields;
			objFilterAndFields.Filters = objStandardFilters;
            
            // On the actual basis the report writer reads a single month, with tempForMnthYr as
            // both the start and end month. BaseOnMasterLatest is always false inside this branch.
            // Otherwise the employee report writer reads the latest master data.
            if (objStandardFilters.BasedOnMasterActual)
			{
                objFilterAndFields.ReportFilters = new ReportFilters() { BaseOnMasterLatest = objStandardFilters.BasedOnMasterActual == false , BaseOnMasterActual = objStandardFilters.BasedOnMasterActual, Supplementary = false, ArrearsPaidIn = false, fromMnth_year = tempForMnthYr, toMnth_year = tempForMnthYr };

				ReportWriter.ReportWriterManager objReportWriterManager = new ReportWriter.ReportWriterManager(objSpineUserIdentity);

				dtEmp = objReportWriterManager.GetReportWriterData(objFilterAndFields, ref ErrorMsg);
			}
			else
			{
			    objEmployeeReportWriterManager = new EmployeeReportWriterManager(objSpineUserIdentity);

				dtEmp = objEmployeeReportWriterManager.GetDataForReport(objFilterAndFields);
			}

			// Group join dates that are DBNull, DateTime.MinValue or in a year up to 1900 are made
			// DBNull. The date printing below then shows them blank instead of as a placeholder
			// date. The DBNull test comes first, so Convert.ToDateTime is never run on a null.
			if (dtEmp.Columns.Contains("groupjoindt"))
			{
				dtEmp.Columns["groupjoindt"].AllowDBNull = true;
				dtEmp.AsEnumerable().Where(x => x["groupjoindt"].GetType().Name == "DBNull" || Convert.ToDateTime(x["groupjoindt"]) == DateTime.MinValue || Convert.ToDateTime(x["groupjoindt"]).Year <= 1900).ToList().ForEach(x => x["groupjoindt"] = DBNull.Value);
			}

            // The caller's filters object has its flag forced back to false here. The structure
            // and column queries below reuse this same object, so they see false, and so does any
            // later call that passes it again.
            objStandardFilters.BasedOnMasterActual = false; //Sets Reset default value to false

			if (dtEmp != null)
			{
                // Moving emp_t_code to ordinal 0 makes it the first column visited in the employee
                // details loop, so it comes first in the printed details.
                dtEmp.Columns["emp_t_code"].SetOrdinal(0); //To Set Order of Emp_t_code at first position

                objColumnSetupDB = new ColumnSetupDB(mCompanyCode);

                if (!SpineDBHelper.SpinePayFilters.International_version && !SpineDBHelper.SpinePayFilters.UAE_Version)
                {
                    // Each setup name found is mapped to its salary column code, and any name not
                    // returned leaves its code empty. A null list is treated as a failure: the DB
                    // object's message goes to errMsg and the method returns null before anything
                    // is built.
                    lstFlag = objColumnSetupDB.GetList(new List<string>() { "P.F Contribution", "Pension_Cont.", "E.S.I.C E_Cont.", "PROV.FUND", "EDLI #21", "EDLI #22", "Admin.Charges", "E.S.I.C", "P.Tax", "VPF", "T_PROV.FUND", "T_VPF", "T_P.F Contribution", "T_Pension_Cont." });

                    if (lstFlag != null)
                    {
                        foreach (ColumnSetup objColumnSetup in lstFlag)
                        {
                            if (objColumnSetup.SetupName == "P.F Contribution")
                                mPF_Contribution_Code = objColumnSetup.col_code;
                            else if (objColumnSetup.SetupName == "Pension_Cont.")
                                mPension_Contribution_Code = objColumnSetup.col_code;
                            else if (objColumnSetup.SetupName == "E.S.I.C E_Cont.")
                                mESIC_Cont_Code = objColumnSetup.col_code;
                            else if (objColumnSetup.SetupName == "PROV.FUND")
                                mPF_Code = objColumnSetup.col_code;
                            else if (objColumnSetup.SetupName == "EDLI #21")
                                mEDLI_21_Code = objColumnSetup.col_code;
                            else if (objColumnSetup.SetupName == "EDLI #22")
                                mEDLI_22_Code = objColumnSetup.col_code;
                            else if (objColumnSetup.SetupName == "Admin.Charges")
                                mAdmin_Charges_Code = objColumnSetup.col_code;
                            else if (objColumnSetup.SetupName == "E.S.I.C")
                                mESIC_Code = objColumnSetup.col_code;
                            else if (objColumnSetup.SetupName == "P.Tax")
                                mPT_Code = objColumnSetup.col_code;
                            else if (objColumnSetup.SetupName == "VPF")
                                mVPF_Code = objColumnSetup.col_code;
                            else if (objColumnSetup.SetupName == "T_PROV.FUND")
                                mT_PF_Code = objColumnSetup.col_code;
                            else if (objColumnSetup.SetupName == "T_VPF")
                                mT_VPF_Code = objColumnSetup.col_code;
                            else if (objColumnSetup.SetupName == "T_P.F Contribution")
                                mT_PF_Contribution_Code = objColumnSetup.col_code;
                            else if (objColumnSetup.SetupName == "T_Pension_Cont.")
                                mT_Pension_Contribution_Code = objColumnSetup.col_code;
                        }
                    }
                    else
                    {
                        errMsg = objColumnSetupDB.errMsg;
                        return null;
                    }
                }

				objReimMasterManager = new DraroTro.BLL.Reim.ReimMasterManager(objSpineUserIdentity);
				objSlabMastDB = new SlabMastDB(mCompanyCode);
				// Distinct grade ids from the employee rows. Column lists, structure queries and
				// reimbursement lookups run once per grade, not once per employee.
				lstGradeId = dtEmp.AsEnumerable().Select(x => Convert.ToInt32(x["GradeId"])).Distinct().ToList() ;

				// These conditions select the allowance columns by type. Payroll allowances are
				// left out only when a specific month is chosen together with AvoidPayTimeData.
				List<object> lstconditions = new List<object>() { SalaryColumn.SalaryColumnType.FIXED, SalaryColumn.SalaryColumnType.CLCULATED, SalaryColumn.SalaryColumnType.COMPONENT_DAILY, SalaryColumn.SalaryColumnType.TABULAR_LOOKUP_MASTER, SalaryColumn.SalaryColumnType.TABULAR_ATTENDANCE_MASTER, SalaryColumn.SalaryColumnType.TABULAR_VARIABLE, SalaryColumn.SalaryColumnType.FORMULATION_LOOKUP_MASTER };

				if (objEmployeeCTC.forMnthYr != 0 && objEmployeeCTC.AvoidPayTimeData)
				{
                    //Do not add the Payroll Allowance
				}
				else lstconditions.Add(SalaryColumn.SalaryColumnType.PAYROLL_ALLOWANCE);

				// PrintInPayslipFlag "1" or "0" adds a payslip filter. Any other value, including
				// empty, adds no payslip condition.
				if (objEmployeeCTC.PrintInPayslipFlag == "1")
					lstconditions.Add(SalaryColumn.PrintInPayslip.Yes);
				else if (objEmployeeCTC.PrintInPayslipFlag == "0")
					lstconditions.Add(SalaryColumn.PrintInPayslip.No);

				// These are the deduction column types. Payroll deductions follow the same
				// AvoidPayTimeData rule as payroll allowances, and LOAN and EMPVAR attach types
				// are added after it.
				List<object> lstconditions1 = new List<object>() { SalaryColumn.SalaryColumnType.FIXED, SalaryColumn.SalaryColumnType.CLCULATED, SalaryColumn.SalaryColumnType.COMPONENT_DAILY, SalaryColumn.SalaryColumnType.TABULAR_LOOKUP_MASTER, SalaryColumn.SalaryColumnType.TABULAR_VARIABLE};

                if (objEmployeeCTC.forMnthYr != 0 && objEmployeeCTC.AvoidPayTimeData)
					{
					    //Do not add the Payroll Deduction
					}
					else lstconditions1.Add(SalaryColumn.SalaryColumnType.PAYROLL_DEDUCTION);

                lstconditions1.Add(SalaryColumn.AttachAs.LOAN); lstconditions1.Add(SalaryColumn.AttachAs.EMPVAR);

                if (objEmployeeCTC.PrintInPayslipFlag == "1")
					lstconditions1.Add(SalaryColumn.PrintInPayslip.Yes);
				else if (objEmployeeCTC.PrintInPayslipFlag == "0")
					lstconditions1.Add(SalaryColumn.PrintInPayslip.No);

				// This list stays empty, so variable columns are requested by grade with no type
				// or payslip condition added here.
				List<object> lstconditions2 = new List<object>();

				objSalaryColumnDB = new DaldeNix.DAL.SalaryColumnDB(mCompanyCode, objSpineUserIdentity);
				List<GradeWiseSalaryColumn> lstGradeWiseSalaryColumn = new List<GradeWiseSalaryColumn>();
				// Adding the same emp_code to CTCHTML twice throws ArgumentException. The outer
				// catch turns that into errMsg and a null result.
				CTCHTML = new Dictionary<string, List<MacroTemplate>>();
				objSalarySlipDB = new DaldeNix.DAL.SalarySlipDB(mCompanyCode);
				objSalaryProcessDB = new SalaryProcessDB(mCompanyCode);

				if ((lstGradeId != null))
				{


					// ReportFilters uses forMnthYr as given, so it is 0 for the latest version,
					// unlike tempForMnthYr.
					objFilterAndFields = new FilterAndFields();
					objFilterAndFields.ReportFilters = new ReportFilters() { fromMnth_year = objEmployeeCTC.forMnthYr, toMnth_year = objEmployeeCTC.forMnthYr };
					objFilterAndFields.Filters = objStandardFilters;

					DataTable dtSelAllw = null;
					DataTable dtSelDed = null;
					DataTable dtSelVar = null;

                    // SetTabularFormatHeader must run before the employee loop. Its returned
                    // dictionary is read below under the keys "allowance", "deduction", "variable"
                    // and "reimbursement" to lay out the tabular rows.
                    Dictionary<string, List<PageField>> dictionaryEmpColsData = SetTabularFormatHeader(objFilterAndFields, objEmployeeCTC, dtEmp, stbrow, objSalaryColumnDB, objSalarySlipDB, lstGradeId, lstEmpPageFields, lstconditions, lstconditions1, lstconditions2);
					
				    //Filters for addition of new columns
					foreach (var GradeId in lstGradeId)
					{

						// The "a", "d" and "v" lists come back per grade. Any list can be null,
						// and a null list is stored as null in the grade-wise entries.
						lstAllowance = objSalaryColumnDB.GetList<object>(null, null, null, GradeId, lstconditions, "a");
						lstDeduction = objSalaryColumnDB.GetList<object>(null, null, null, GradeId, lstconditions1, "d");
						lstVariable = objSalaryColumnDB.GetList<object>(null, null, null, GradeId, lstconditions2, "v");
						if (lstAllowance != null)
						{
							// Columns flagged IsExclCTC are dropped, and the rest are ordered by
							// PrintOrder, which sets their print order.
							lstAllowance = lstAllowance.Where(x => x.IsExclCTC == 0).OrderBy(x => x.PrintOrder).ToList();
						}
						if (lstDeduction != null)
						{
							// Deductions must also have LoanInt 0, so columns with a nonzero
							// LoanInt never appear as CTC deductions.
							lstDeduction = lstDeduction.Where(x => x.LoanInt == 0  && x.IsExclCTC == 0).OrderBy(x => x.PrintOrder).ToList();
						}
						if (lstVariable != null)
						{
							lstVariable = lstVariable.Where(x => x.IsExclCTC == 0).OrderBy(x => x.PrintOrder).ToList();
						}
						// Three entries per grade, tagged by ColType. The next loop finds them
						// again by GradeId and ColType.
						lstGradeWiseSalaryColumn.Add(new GradeWiseSalaryColumn() { GradeId = GradeId, ColType = "Allowances", lstSalColumns = lstAllowance });
						lstGradeWiseSalaryColumn.Add(new GradeWiseSalaryColumn() { GradeId = GradeId, ColType = "Deductions", lstSalColumns = lstDeduction });
						lstGradeWiseSalaryColumn.Add(new GradeWiseSalaryColumn() { GradeId = GradeId, ColType = "Variables", lstSalColumns = lstVariable });
					}

					string daily = string.Empty;
					string wklyoff = string.Empty;

					// This is the same payslip rule in nullable form for the reimbursement query.
					// It stays null when the flag is neither "1" nor "0".
					SalaryColumn.PrintInPayslip? PrintInPayslip = null;

					if(objEmployeeCTC.PrintInPayslipFlag=="1")
						PrintInPayslip = SalaryColumn.PrintInPayslip.Yes;
					else if (objEmployeeCTC.PrintInPayslipFlag == "0")
					PrintInPayslip = SalaryColumn.PrintInPayslip.No;

					// TotalColValues is shared across employees and is cleared before each use.
					// Without the clear, Add would throw on the repeated company caption.
					Dictionary<string, string> TotalColValues = new Dictionary<string, string>();
					//For each gradewise to reduce query on variables
                    foreach (var GradeId in lstGradeId)
					{
						// These are the employee codes of this grade, in dtEmp order, and each is
						// processed once per occurrence.
						List<int> lstEmpCode = dtEmp.AsEnumerable().Where(x => Convert.ToInt32(x["GradeId"]) == GradeId).Select(x => Convert.ToInt32(x["emp_code"])).ToList();
						List<SalaryColumn> lstAllowances = lstGradeWiseSalaryColumn.Where(x => x.GradeId == GradeId && x.ColType == "Allowances").Select(x => x.lstSalColumns).FirstOrDefault();
						List<SalaryColumn> lstDeductions = lstGradeWiseSalaryColumn.Where(x => x.GradeId == GradeId && x.ColType == "Deductions").Select(x => x.lstSalColumns).FirstOrDefault();
						List<SalaryColumn> lstVariables = lstGradeWiseSalaryColumn.Where(x => x.GradeId == GradeId && x.ColType == "Variables").Select(x => x.lstSalColumns).FirstOrDefault();

						// The grade's column lists become EmpPay page fields. They drive both the
						// structure queries and the tabular column layout.
						List<PageField> lstAllowCompTemplateFields = objSalarySlipDB.GetColumnMastFields(lstAllowances, true, "EmpPay"); 
						List<PageField> lstDedCompTemplateFields = objSalarySlipDB.GetColumnMastFields(lstDeductions, true, "EmpPay");
						List<PageField> lstVarCompTemplateFields = objSalarySlipDB.GetColumnMastFields(lstVariables, true, "EmpPay");

						// Reimbursement amounts for the grade are read for tempForMnthYr, which is
						// the current month when the latest version is chosen.
						dtReim = objReimMasterManager.GetEmpCTCReimAmt(GradeId, tempForMnthYr, PrintInPayslip);

						if (lstEmpCode!=null)
						{
							//Assign to local variables
							objFilterAndFields = new FilterAndFields();
							// One FilterAndFields object is reused for four structure queries by
							// swapping PageFieldList. The queries run once per grade, and rows are
							// matched to each employee by emp_code further down.
							objFilterAndFields.ReportFilters = new ReportFilters() { fromMnth_year = objEmployeeCTC.forMnthYr, toMnth_year = objEmployeeCTC.forMnthYr };
							objFilterAndFields.Filters = objStandardFilters;
							//Added for Month Daily
							DataTable dtLoanOut = null;
							objFilterAndFields.PageFieldList = lstLoanOut;
							dtLoanOut = objSalaryStructureDB.GetList(objFilterAndFields);
							//Added for Month Daily
							objFilterAndFields.PageFieldList = lstAllowCompTemplateFields;
							dtSelAllw = objSalaryStructureDB.GetList(objFilterAndFields);

							objFilterAndFields.PageFieldList = lstDedCompTemplateFields;
							dtSelDed = objSalaryStructureDB.GetList(objFilterAndFields);

							objFilterAndFields.PageFieldList = lstVarCompTemplateFields;
							dtSelVar = objSalaryStructureDB.GetList(objFilterAndFields);

							List<PageField> lstEmpAllPageFields = new List<PageField>();
							List<PageField> lstEmpDedPageFields = new List<PageField>();
							List<PageField> lstEmpVarPageFields = new List<PageField>();
							List<PageField> lstEmpReimPageFields = new List<PageField>();

							// FirstOrDefault on a missing key yields a default pair whose Value is
							// null. That null list later skips the matching tabular section.
							if (dictionaryEmpColsData.Count > 0)
							{
								lstEmpAllPageFields = dictionaryEmpColsData.FirstOrDefault(x => x.Key == "allowance").Value;
								lstEmpDedPageFields = dictionaryEmpColsData.FirstOrDefault(x => x.Key == "deduction").Value;
								lstEmpVarPageFields = dictionaryEmpColsData.FirstOrDefault(x => x.Key == "variable").Value;
								lstEmpReimPageFields = dictionaryEmpColsData.FirstOrDefault(x => x.Key == "reimbursement").Value;
							}

							foreach (int empcode in lstEmpCode)
							{
								// These figures are reset for each employee. reimbursement and
								// yVpf are filled only in the reimbursement section further down,
								// so they are still zero when total gross and ctc are computed.
								// They count only in the outside-payroll and CTC figures at the
								// end.
								new_basic = 0;
								yBasic = 0;
								total = 0;
								day_allow = 0;
								yTotal = 0;
								total_deduction = 0;
								yTotal_Deduction = 0;
								yVpf = 0;
								pf_flag = 0;
								esic_flag = 0;
								lab_flag = 0;
								daily = string.Empty;
								wklyoff = string.Empty;
								p_tax = 0;
								yP_Tax = 0;
								total_reim = 0;
								yTotal_Reim = 0;
								reimbursement = 0;

								ctc = 0;

								List<MacroTemplate> lstMacroTemplate = new List<MacroTemplate>();
								Dictionary<string, string> temp = new Dictionary<string, string>();

								string emp_t_code = string.Empty, emp_code_str = string.Empty, CompName = string.Empty, CompAddress = string.Empty, CompLogo1 = string.Empty;
								
								if (dtEmp != null)
								{
									// The row always exists, because lstEmpCode was built from
									// dtEmp.
									DataRow drw = dtEmp.AsEnumerable().Where(x => Convert.ToInt32(x["emp_code"]) == empcode).FirstOrDefault();

									Dictionary<string, string> tempEmpinfo = new Dictionary<string, string>();

									// The flags chosen here steer the statutory branches below.
									// StateId goes through Conversion.Val, so a blank or
									// non-numeric state gives 0 when the P.Tax slab is looked up.
									lab_flag = Convert.ToInt32(drw["lab_flag"]);
									pf_flag = Convert.ToInt32(drw["pf_flag"]);
									esic_flag = Convert.ToInt32(drw["esic_flag"]);
									mGender = Convert.ToString(drw["sex"]);
									StateId = Convert.ToInt32(Conversion.Val(Convert.ToString(drw["state_id"])));
									wklyoff = Convert.ToString(drw["wklyoff"]);
									CompName = Convert.ToString(drw["com_name"]);
									// Each address part is followed by a space, so a blank part
									// leaves an extra space. A DBNull part contributes only its
									// space.
									CompAddress = Convert.ToString(drw["CompAdd1"] + " ") + Convert.ToString(drw["CompAdd2"] + " ") + Convert.ToString(drw["CompAdd3"] + " ") + Convert.ToString(drw["ComPCity"] + " ") + Convert.ToString(drw["CompStateName"] + " ") + Convert.ToString(drw["ComPin_code"] + " ");
									CompLogo1 = Convert.ToString(drw["CompLogo1"]);

									foreach (DataColumn col in dtEmp.Columns)
									{
										// Key and flag columns are used for logic only and never
										// printed. The left and resignation dates are printed only
										// when their print options are on.
										if (col.ColumnName.ToLower() == "emp_code" || col.ColumnName.ToLower() == "gradeid" || col.ColumnName.ToLower() == "pf_flag" || col.ColumnName.ToLower() == "esic_flag" || col.ColumnName.ToLower() == "sex" || col.ColumnName.ToLower() == "lab_flag" || col.ColumnName.ToLower() == "state_id" || col.ColumnName.ToLower() == "wklyoff" || col.ColumnName.ToLower() == "com_name" || (!objEmployeeCTC.PrintLeftDate && col.ColumnName.ToLower() == "do_left") || (!objEmployeeCTC.PrintResigDate && col.ColumnName.ToLower() == "do_resign"))
											continue;

										// Headings come from the caption list. A column with no
										// caption entry is not added, and two columns sharing a
										// caption would make Add throw and end the call through
										// the catch.
										PageField objPageField = lstEmpPageFields.Where(a => a.FieldName.ToLower() == col.ColumnName.ToLower()).FirstOrDefault();

										{
											// Date fields print as dd-MMM-yyyy. A blank date prints
											// as an empty value.
											if (col.ColumnName.ToLower() == "do_birth" || col.ColumnName.ToLower() == "do_join" || col.ColumnName.ToLower() == "groupjoindt" || col.ColumnName.ToLower() == "Empstatus" || col.ColumnName.ToLower() == "do_resign" || col.ColumnName.ToLower()== "do_left")
											{
												if (objPageField != null)
													if(string.IsNullOrEmpty(Convert.ToString (drw[col] )) )
													{
														tempEmpinfo.Add(objPageField?.FieldCaption, "");
													}
													else
													{
														tempEmpinfo.Add(objPageField?.FieldCaption, Convert.ToDateTime(drw[col]).ToString("dd-MMM-yyyy"));
													}
											}
											else
											{
												if (objPageField != null) tempEmpinfo.Add(objPageField?.FieldCaption, Convert.ToString(drw[col]));
											}
										}
									}
									// temp now refers to the same dictionary as tempEmpinfo.
									// Clearing temp below also empties the details, which is only
									// done after both report types have used them.
									temp = tempEmpinfo;

									if (objEmployeeCTC.CTCReportType == 1)
									{
										// For type 1, the details block and the company name,
										// address and logo macros are added. Each company macro is
										// added only if its field has a caption entry.
										lstMacroTemplate.Add(new MacroTemplate() { MacroName = "emp_details", MacroValue = BuildCTC_HTMLBlock(string.Empty, tempEmpinfo, "", false, null) });
										lstMacroTemplate.Add(new MacroTemplate() { MacroName = "emp_t_code", MacroValue = Convert.ToString(drw["emp_t_code"]) });
										lstMacroTemplate.Add(new MacroTemplate() { MacroName = "emp_code", MacroValue = Convert.ToString(drw["emp_code"]) });

										PageField objPageField = lstEmpPageFields.Where(a => a.FieldName.ToLower() == "com_name").FirstOrDefault();
										if (objPageField != null)
										{
											lstMacroTemplate.Add(new MacroTemplate() { MacroName = "compname", MacroValue = "<h2 class='text-center'>" + CompName + "</h2>" });
										}

										objPageField = lstEmpPageFields.Where(a => a.FieldName.ToLower() == "add1").FirstOrDefault();
										if (objPageField != null)
										{
											lstMacroTemplate.Add(new MacroTemplate() { MacroName = "compaddress", MacroValue = "<h4 class='text-center'>" + CompAddress + "</h4>" });
										}

										objPageField = lstEmpPageFields.Where(a => a.FieldName.ToLower() == "logo1").FirstOrDefault();
										if (objPageField != null)
										{
											lstMacroTemplate.Add(new MacroTemplate() { MacroName = "logo1", MacroValue = CompLogo1 ?? "" });
										}
									}
								}
								// For type 2 a row is opened in stbrow and the company name and
								// details rows are written. The same call with true after the
								// employee's last row closes the bracket.
								if (objEmployeeCTC.MacroTemplates != null)
								{
									if (objEmployeeCTC.CTCReportType == 2)
									{
										BuildCTC_HTMLTabularBlock("tr", false, stbrow, null, null, false, null);

										PageField objPageField = lstEmpPageFields.Where(a => a.FieldName.ToLower() == "com_name").FirstOrDefault();
										if (objPageField != null)
										{
                                            TotalColValues.Clear();
											TotalColValues.Add(objPageField?.FieldCaption, CompName);
											SetTabularBody(objEmployeeCTC.MacroTemplates, "@@compname", "tr", false, stbrow, null, null, TotalColValues,false);
										}

										SetTabularBody(objEmployeeCTC.MacroTemplates, "@@emp_details", "tr", false, stbrow, null, null, temp, false);
									}
								}
								temp.Clear();
								#region For Allowance
								// This section runs when either structure table exists. new basic
								// comes from the EmpPay row and the other allowances from the
								// allowance structure table.
								if (dtSelAllw != null || dtLoanOut != null )
								{

									Dictionary<string, string> tempFor_allw = new Dictionary<string, string>();
									Dictionary<string, string> tempYear_allw = new Dictionary<string, string>();

									if (dtLoanOut != null) //Added for Month Daily
									{
										DataRow drLoanOut = dtLoanOut.AsEnumerable().Where(x => Convert.ToInt32(x["emp_code"]) == empcode).FirstOrDefault();
										if (drLoanOut != null)
										{
											// month_daily "D" sets 26 total and present days, and
											// "M" sets 1 and 1. Any other value leaves the
											// SalaryStructure defaults before calculateNewBasic is
											// called.
											daily = Convert.ToString(drLoanOut["month_daily"]);
										
											// The employee's processing record for emppay is
											// passed to calculateNewBasic with the weekly off
											// taken from the grade.
											objSalaryProcessEmployeeListView = objSalaryProcessDB.SalaryProcessEmployeeList(null, 0, empcode, "emppay", false).FirstOrDefault();

											objSalaryStructure = new SalaryStructure();

											if (daily == "D")
											{
												objSalaryStructure.tot_day = 26;
												objSalaryStructure.day_present = 26;
											}
											else if (daily == "M")
											{
												objSalaryStructure.tot_day = 1;
												objSalaryStructure.day_present = 1;
											}
											objSalaryStructure.basic = Conversion.Val(drLoanOut["basic"]);
											objSalaryStructure.month_daily = daily;

											new_basic = calculateNewBasic(objSalaryProcessEmployeeListView, objSalaryStructure, wklyoff, true);

                                            // The yearly basic is monthly times 12, so a new basic
                                            // of 15000 gives 180000.
                                            yBasic = new_basic * 12; //for Annual >> Monthly * 12

											// A zero or negative new basic is left out of the
											// lists. It still adds to total and ctc, with no
											// effect when it is zero.
											if (new_basic > 0)
											{
												tempFor_allw.Add("New Basic", string.Format(strPayFormat, new_basic));      //To Add 2 decimal point options in CTC Report
												tempYear_allw.Add("New Basic", string.Format(strPayFormat, yBasic));      //To Add 2 decimal point options in CTC Report

												temp.Add("new_basic", string.Format(strPayFormat, new_basic));      //To Add 2 decimal point options in CTC Report
											}
										}
									}
                                    if (dtSelAllw != null)
									{
										// Each column except emp_code with a positive value is
										// listed once, under its column name. Conversion.Val reads
										// a leading number and gives 0 for blank text, so blank
										// cells are skipped.
										DataRow drSelAlow = dtSelAllw.AsEnumerable().Where(x => Convert.ToInt32(x["emp_code"]) == empcode).FirstOrDefault();

										if (drSelAlow != null)
										{
											foreach (DataColumn col in dtSelAllw.Columns)
											{
												if (col.ColumnName == "emp_code") continue;

												SalaryColumn objSalaryColumn = lstAllowances.Where(x => x.col_code == col.ColumnName).FirstOrDefault();

												if (Conversion.Val(Convert.ToString(drSelAlow[col])) > 0)
												{
													// A second column sharing the same display name is
													// skipped completely, including its amount in the
													// totals.
													if (!tempFor_allw.ContainsKey(objSalaryColumn.col_name))
													{
														// Rounding is applied to the yearly amount
														// separately, not to the rounded monthly amount
														// times 12. For example, 100.4 with rounding gives
														// 100 a month but 1205 a year (1204.8 rounded), not
														// 1200.
														tempFor_allw.Add(objSalaryColumn.col_name, string.Format(strPayFormat, (objSalaryColumn.round_to == SalaryColumn.RoundOff.No ? Conversion.Val(Convert.ToString(drSelAlow[col])) : Math.Round(Conversion.Val(Convert.ToString(drSelAlow[col])), MidpointRounding.AwayFromZero))));      //To Add 2 decimal point options in CTC Report
														tempYear_allw.Add(objSalaryColumn.col_name, string.Format(strPayFormat, (objSalaryColumn.round_to == SalaryColumn.RoundOff.No ? Conversion.Val(Convert.ToString(drSelAlow[col])) * 12 : Math.Round(Conversion.Val(Convert.ToString(drSelAlow[col])) * 12, MidpointRounding.AwayFromZero))));      //To Add 2 decimal point options in CTC Report

														// day_allow sums the monthly allowances and yTotal
														// the yearly ones. temp below is keyed by column
														// code for the tabular row.
														day_allow += (objSalaryColumn.round_to == SalaryColumn.RoundOff.No ? Conversion.Val(Convert.ToString(drSelAlow[col])) : Math.Round(Conversion.Val(Convert.ToString(drSelAlow[col])), MidpointRounding.AwayFromZero));
														yTotal += (objSalaryColumn.round_to == SalaryColumn.RoundOff.No ? Conversion.Val(Convert.ToString(drSelAlow[col])) * 12 : Math.Round(Conversion.Val(Convert.ToString(drSelAlow[col])) * 12, MidpointRounding.AwayFromZero));
														temp.Add(objSalaryColumn.col_code, string.Format(strPayFormat, (objSalaryColumn.round_to == SalaryColumn.RoundOff.No ? Conversion.Val(Convert.ToString(drSelAlow[col])) : Math.Round(Conversion.Val(Convert.ToString(drSelAlow[col])), MidpointRounding.AwayFromZero))));      //To Add 2 decimal point options in CTC Report
													}
												}
											}
										}
									}
									if (objEmployeeCTC.CTCReportType == 1)
									{
									    lstMacroTemplate.Add(new MacroTemplate() { MacroName = "allowance", MacroValue = BuildCTC_HTMLBlock("Allowances", tempFor_allw, "", objEmployeeCTC.IncludeAnnually, tempYear_allw) });
									}
								}
								if (objEmployeeCTC.MacroTemplates != null)
								{
									if (objEmployeeCTC.CTCReportType == 2)
									{
										if (lstEmpAllPageFields != null)
										{
											SetTabularBody(objEmployeeCTC.MacroTemplates, "@@allowance", "tr", false, stbrow, lstEmpAllPageFields, lstAllowCompTemplateFields, temp, true);
										}
									}
								}

                                // With new basic 10000 and allowances 5000, total is 15000 and ctc
                                // is 120000 + 60000 = 180000. reimbursement and yVpf add nothing
                                // here, because they are still zero at this point.
                                total = new_basic + day_allow + reimbursement;
                                ctc = yBasic + yTotal + yVpf;

								Dictionary<string, string> tempTotalGross = new Dictionary<string, string>();
								Dictionary<string, string> tempYTotalGross = new Dictionary<string, string>();
								tempTotalGross.Add("TOTAL GROSS", string.Format(strPayFormat, (total)));      //To Add 2 decimal point options in CTC Report
								tempYTotalGross.Add("TOTAL GROSS", string.Format(strPayFormat, (ctc)));      //To Add 2 decimal point options in CTC Report

								if (objEmployeeCTC.CTCReportType == 1)
								{
									lstMacroTemplate.Add(new MacroTemplate() { MacroName = "total_gross", MacroValue = BuildCTC_HTMLBlock("", tempTotalGross, "total", objEmployeeCTC.IncludeAnnually, tempYTotalGross) });
								}
								else
								{
									// Any report type other than 1 writes the gross as a tabular
									// row.
									SetTabularBody(objEmployeeCTC.MacroTemplates, "@@total_gross", "tr", false, stbrow, null, null, tempTotalGross, true);
								}
								temp.Clear();
								#endregion

								#region For Deductions
								// This section runs only when the deduction table has rows and
								// deductions are not excluded. If this employee has no row, only
								// the P.Tax branch can add anything, since it does not read the
								// row.
								if (dtSelDed != null && dtSelDed.Rows.Count > 0 && objEmployeeCTC.ExcludeDeductions == false)
								{
									DataRow drSelDed = dtSelDed.AsEnumerable().Where(x => Convert.ToInt32(x["emp_code"]) == empcode).FirstOrDefault();

									Dictionary<string, string> tempFor_deduc = new Dictionary<string, string>();
									Dictionary<string, string> tempYear_deduc = new Dictionary<string, string>();

									foreach (DataColumn col in dtSelDed.Columns)
									{
									    if (col.ColumnName == "emp_code") continue;

										SalaryColumn objSalaryColumn = lstDeductions.Where(x => x.col_code == col.ColumnName).FirstOrDefault();

									    // P.Tax comes from the slab table rather than the
									    // structure row, and only for an employee with lab_flag 1
									    // when IncludePT is set. The last argument is true only
									    // when a specific month was chosen.
									    if (col.ColumnName == mPT_Code && lab_flag == 1 && objEmployeeCTC.IncludePT)
										{
											p_tax = 0;
											yP_Tax = 0;
											p_tax = objSlabMastDB.CalculateSlabValue(mPT_Code, GradeId, StateId, tempForMnthYr, empcode, mGender, objEmployeeCTC.forMnthYr == 0 ? false : true);

											// The yearly P.Tax is eleven ordinary months plus one
											// February. In February it is 11 times the January
											// slab plus the February amount. In other months it is
											// 11 times this month's amount plus the following
											// February: next year for April to December, the same
											// year for January and March. So 200 a month with a
											// February slab of 300 gives 2500.
											if (objEmployeeCTC.IncludeAnnually)
											{
												int mnth = CommonFunctions.GetMnthFromMnthYear(tempForMnthYr);
												int yr = CommonFunctions.GetYearFromMnthYear(tempForMnthYr);
												double tempPT = 0;
												if (mnth == 2)
												{
													tempPT = objSlabMastDB.CalculateSlabValue(mPT_Code, GradeId, StateId, CommonFunctions.MonthYear(yr, mnth - 1), empcode, mGender, false);
													yP_Tax = (tempPT * 11) + p_tax;
												}
												else
												{
													if (mnth >= 4 && mnth <= 12) { yr = yr + 1; }
													tempPT = objSlabMastDB.CalculateSlabValue(mPT_Code, GradeId, StateId, CommonFunctions.MonthYear(yr, 2), empcode, mGender, false);
													yP_Tax = (p_tax * 11) + tempPT;
												}
											}

											// A zero slab value lists nothing and adds nothing to
											// the deduction totals.
											if (p_tax > 0)
											{
												if (!tempFor_deduc.ContainsKey(objSalaryColumn.col_name))
												{
													tempFor_deduc.Add(objSalaryColumn.col_name, string.Format(strPayFormat, (objSalaryColumn.round_to == SalaryColumn.RoundOff.No ? p_tax : Math.Round(p_tax, MidpointRounding.AwayFromZero))));      //To Add 2 decimal point options in CTC Report
													tempYear_deduc.Add(objSalaryColumn.col_name, string.Format(strPayFormat, (objSalaryColumn.round_to == SalaryColumn.RoundOff.No ? yP_Tax : Math.Round(yP_Tax, MidpointRounding.AwayFromZero))));      //To Add 2 decimal point options in CTC Report

													total_deduction += (objSalaryColumn.round_to == SalaryColumn.RoundOff.No ? p_tax : Math.Round(p_tax, MidpointRounding.AwayFromZero));
													yTotal_Deduction += (objSalaryColumn.round_to == SalaryColumn.RoundOff.No ? yP_Tax : Math.Round(yP_Tax, MidpointRounding.AwayFromZero));
													temp.Add(objSalaryColumn.col_code, string.Format(strPayFormat, (objSalaryColumn.round_to == SalaryColumn.RoundOff.No ? p_tax : Math.Round(p_tax, MidpointRounding.AwayFromZero))));      //To Add 2 decimal point options in CTC Report
												}
											}
										}
										else if (drSelDed != null && Conversion.Val(Convert.ToString(drSelDed[col])) > 0)
										{
											// PF, T_PF, VPF and T_VPF need pf_flag 1 and
											// IncludePF, and ESIC needs esic_flag 1 and
											// IncludeESIC. A statutory column failing its test is
											// also barred from the general branch below, so it is
											// dropped.
											if ((col.ColumnName == mPF_Code && pf_flag == 1 && objEmployeeCTC.IncludePF) || (col.ColumnName == mT_PF_Code && pf_flag == 1 && objEmployeeCTC.IncludePF) || (col.ColumnName == mT_VPF_Code && pf_flag == 1 && objEmployeeCTC.IncludePF) || (col.ColumnName == mVPF_Code && pf_flag == 1 && objEmployeeCTC.IncludePF) || (col.ColumnName == mESIC_Code && esic_flag == 1 && objEmployeeCTC.IncludeESIC))
											{
												if (!tempFor_deduc.ContainsKey(objSalaryColumn.col_name))
												{
													tempFor_deduc.Add(objSalaryColumn.col_name, string.Format(strPayFormat, (objSalaryColumn.round_to == SalaryColumn.RoundOff.No ? (Conversion.Val(Convert.ToString(drSelDed[col]))) : Math.Round(Conversion.Val(Convert.ToString(drSelDed[col])), MidpointRounding.AwayFromZero))));      //To Add 2 decimal point options in CTC Report
													tempYear_deduc.Add(objSalaryColumn.col_name, string.Format(strPayFormat, (objSalaryColumn.round_to == SalaryColumn.RoundOff.No ? (Conversion.Val(Convert.ToString(drSelDed[col])) * 12) : Math.Round(Conversion.Val(Convert.ToString(drSelDed[col])) * 12, MidpointRounding.AwayFromZero))));      //To Add 2 decimal point options in CTC Report

													total_deduction += (objSalaryColumn.round_to == SalaryColumn.RoundOff.No ? Conversion.Val(Convert.ToString(drSelDed[col])) : Math.Round(Conversion.Val(Convert.ToString(drSelDed[col])), MidpointRounding.AwayFromZero));
													yTotal_Deduction += (objSalaryColumn.round_to == SalaryColumn.RoundOff.No ? Conversion.Val(Convert.ToString(drSelDed[col])) * 12 : Math.Round(Conversion.Val(Convert.ToString(drSelDed[col])) * 12, MidpointRounding.AwayFromZero));
													temp.Add(objSalaryColumn.col_code, string.Format(strPayFormat, (objSalaryColumn.round_to == SalaryColumn.RoundOff.No ? Conversion.Val(Convert.ToString(drSelDed[col])) : Math.Round(Conversion.Val(Convert.ToString(drSelDed[col])), MidpointRounding.AwayFromZero))));      //To Add 2 decimal point options in CTC Report
												}
											}
											else if (col.ColumnName != mESIC_Code && col.ColumnName != mPT_Code && col.ColumnName != mPF_Code && col.ColumnName != mVPF_Code && col.ColumnName != mT_VPF_Code && col.ColumnName != mT_PF_Code)
											{
												if (!tempFor_deduc.ContainsKey(objSalaryColumn.col_name))
												{
													tempFor_deduc.Add(objSalaryColumn.col_name, string.Format(strPayFormat, (objSalaryColumn.round_to == SalaryColumn.RoundOff.No ? Conversion.Val(Convert.ToString(drSelDed[col])) : Math.Round(Conversion.Val(Convert.ToString(drSelDed[col])), MidpointRounding.AwayFromZero))));      //To Add 2 decimal point options in CTC Report
													tempYear_deduc.Add(objSalaryColumn.col_name, string.Format(strPayFormat, (objSalaryColumn.round_to == SalaryColumn.RoundOff.No ? Conversion.Val(Convert.ToString(drSelDed[col])) * 12 : Math.Round(Conversion.Val(Convert.ToString(drSelDed[col])) * 12, MidpointRounding.AwayFromZero))));      //To Add 2 decimal point options in CTC Report

													total_deduction += (objSalaryColumn.round_to == SalaryColumn.RoundOff.No ? Conversion.Val(Convert.ToString(drSelDed[col])) : Math.Round(Conversion.Val(Convert.ToString(drSelDed[col])), MidpointRounding.AwayFromZero));
													yTotal_Deduction += (objSalaryColumn.round_to == SalaryColumn.RoundOff.No ? Conversion.Val(Convert.ToString(drSelDed[col])) * 12 : Math.Round(Conversion.Val(Convert.ToString(drSelDed[col])) * 12, MidpointRounding.AwayFromZero));
													temp.Add(objSalaryColumn.col_code, string.Format(strPayFormat, (objSalaryColumn.round_to == SalaryColumn.RoundOff.No ? Conversion.Val(Convert.ToString(drSelDed[col])) : Math.Round(Conversion.Val(Convert.ToString(drSelDed[col])), MidpointRounding.AwayFromZero))));      //To Add 2 decimal point options in CTC Report
												}
											}
										}
									}
									if (objEmployeeCTC.CTCReportType == 1)
									{
										lstMacroTemplate.Add(new MacroTemplate() { MacroName = "deduction", MacroValue = BuildCTC_HTMLBlock("Deductions", tempFor_deduc, "", objEmployeeCTC.IncludeAnnually, tempYear_deduc) });
									}
								}
								
								if (objEmployeeCTC.MacroTemplates != null)
								{
									if (objEmployeeCTC.CTCReportType == 2)
									{
										// With deductions excluded, no deduction row is written,
										// even though the header may have been built with
										// deduction columns.
										if (objEmployeeCTC.ExcludeDeductions == false)
											if (lstEmpDedPageFields != null)
											{
												SetTabularBody(objEmployeeCTC.MacroTemplates, "@@deduction", "tr", false, stbrow, lstEmpDedPageFields, lstDedCompTemplateFields, temp, true);
											}
									}
								}
								temp.Clear();
								// temp is pointed at the total dictionary, so the next temp.Clear
								// empties that one after it has been written.
								if (!objEmployeeCTC.ExcludeDeductions)
								{
									Dictionary<string, string> tempFor_total_deduc = new Dictionary<string, string>();
									Dictionary<string, string> tempYear_total_deduc = new Dictionary<string, string>();
									tempFor_total_deduc.Add("TOTAL DEDUCTION", string.Format(strPayFormat, (total_deduction)));      //To Add 2 decimal point options in CTC Report
									tempYear_total_deduc.Add("TOTAL DEDUCTION", string.Format(strPayFormat, yTotal_Deduction));      //To Add 2 decimal point options in CTC Report
									temp = tempFor_total_deduc;
									if (objEmployeeCTC.CTCReportType == 1)
									{
										lstMacroTemplate.Add(new MacroTemplate() { MacroName = "total_deduction", MacroValue = BuildCTC_HTMLBlock("", tempFor_total_deduc, "total", objEmployeeCTC.IncludeAnnually, tempYear_total_deduc) });
									}
									if (objEmployeeCTC.MacroTemplates != null)
									{
										if (objEmployeeCTC.CTCReportType == 2)
										{
											SetTabularBody(objEmployeeCTC.MacroTemplates, "@@total_deduction", "tr", false, stbrow, null, null, temp, true);
										}
									}
								}
								#endregion
								
								Dictionary<string, string> tempmonthly_take_home = new Dictionary<string, string>();
								Dictionary<string, string> tempyearly_gross = new Dictionary<string, string>();
								// Take-home is total minus total_deduction, so 15000 minus 1800
								// gives 13200, and yearly gross is 15000 times 12, or 180000. With
								// deductions excluded, total_deduction stays 0 and take-home
								// equals gross.
								tempmonthly_take_home.Add("Monthly Take Home", string.Format(strPayFormat, (total - total_deduction)));      //To Add 2 decimal point options in CTC Report
								tempyearly_gross.Add("Yearly Gross", string.Format(strPayFormat, (total * 12)));      //To Add 2 decimal point options in CTC Report

								if (objEmployeeCTC.CTCReportType == 1)
								{
									lstMacroTemplate.Add(new MacroTemplate() { MacroName = "monthly_take_home", MacroValue = BuildCTC_HTMLBlock("", tempmonthly_take_home, "total", false, null) });
									lstMacroTemplate.Add(new MacroTemplate() { MacroName = "yearly_gross", MacroValue = BuildCTC_HTMLBlock("", tempyearly_gross, "total", false, null) });
								}
								else
								{
									SetTabularBody(objEmployeeCTC.MacroTemplates, "@@monthly_take_home", "tr", false, stbrow, null, null, tempmonthly_take_home, true);
									SetTabularBody(objEmployeeCTC.MacroTemplates, "@@yearly_gross", "tr", false, stbrow, null, null, tempyearly_gross, true);
								}


								temp.Clear();

								#region For Variables

								// Variables are listed only when positive and when they are either
								// a statutory contribution that passes the same PF or ESIC flag
								// test, or a NON_CASH column. Any other variable is left out of
								// the CTC.
								if (dtSelVar != null && dtSelVar.Rows.Count > 0)
								{
									DataRow drSelVar = dtSelVar.AsEnumerable().Where(x => Convert.ToInt32(x["emp_code"]) == empcode).FirstOrDefault();

									Dictionary<string, string> tempFor_reim = new Dictionary<string, string>();
									Dictionary<string, string> tempYear_reim = new Dictionary<string, string>();

									foreach (DataColumn col in dtSelVar.Columns)
									{
									    if (col.ColumnName == "emp_code") continue;

										SalaryColumn objSalaryColumn = lstVariables.Where(x => x.col_code == col.ColumnName).FirstOrDefault();
										if (drSelVar != null)
										{
											//remove all pf related things for non pf employee, remove all esic related things for non esic employee or if client opted not to print in ctc
											if (Conversion.Val(Convert.ToString(drSelVar[col])) > 0 && (((col.ColumnName == mPension_Contribution_Code && pf_flag == 1 && objEmployeeCTC.IncludePF) || (col.ColumnName == mPF_Contribution_Code && pf_flag == 1 && objEmployeeCTC.IncludePF) || (col.ColumnName == mESIC_Cont_Code && esic_flag == 1 && objEmployeeCTC.IncludeESIC) || (col.ColumnName == mT_PF_Contribution_Code && pf_flag == 1 && objEmployeeCTC.IncludePF) || (col.ColumnName == mT_Pension_Contribution_Code && pf_flag == 1 && objEmployeeCTC.IncludePF)) || objSalaryColumn.loan_part == SalaryColumn.AttachAs.NON_CASH))
											{
												// NON_CASH values are taken as yearly amounts and
												// the rest as monthly. With IncludeAnnually, a
												// NON_CASH 12000 shows 1000 a month and 12000 a
												// year, and a PF contribution of 1800 shows 1800 and
												// 21600.
												if (objSalaryColumn.round_to == SalaryColumn.RoundOff.No)
												{
													if (objEmployeeCTC.IncludeAnnually)
													{
														// In the rounding branch, the shown values are
														// rounded but total_reim and yTotal_Reim add the
														// unrounded amounts. A NON_CASH 1000 shows 83 a
														// month but adds 83.33, so the totals can differ
														// from the sum of the shown lines.
														if (!tempFor_reim.ContainsKey(objSalaryColumn.col_name))
														{
															tempFor_reim.Add(objSalaryColumn.col_name, string.Format(strPayFormat, ((objSalaryColumn.loan_part == SalaryColumn.AttachAs.NON_CASH ? (Conversion.Val(Convert.ToString(drSelVar[col])) / 12) : Conversion.Val(Convert.ToString(drSelVar[col]))))));      //To Add 2 decimal point options in CTC Report
															total_reim += (objSalaryColumn.loan_part == SalaryColumn.AttachAs.NON_CASH ? (Conversion.Val(Convert.ToString(drSelVar[col])) / 12) : Conversion.Val(Convert.ToString(drSelVar[col])));
															tempYear_reim.Add(objSalaryColumn.col_name, string.Format(strPayFormat, (objSalaryColumn.loan_part == SalaryColumn.AttachAs.NON_CASH ? (Conversion.Val(Convert.ToString(drSelVar[col]))) : (Conversion.Val(Convert.ToString(drSelVar[col])) * 12))));      //To Add 2 decimal point options in CTC Report
															yTotal_Reim += (objSalaryColumn.loan_part == SalaryColumn.AttachAs.NON_CASH ? (Conversion.Val(Convert.ToString(drSelVar[col]))) : (Conversion.Val(Convert.ToString(drSelVar[col])) * 12));
															temp.Add(objSalaryColumn.col_code, string.Format(strPayFormat, (objSalaryColumn.loan_part == SalaryColumn.AttachAs.NON_CASH ? (Conversion.Val(Convert.ToString(drSelVar[col]))) : (Conversion.Val(Convert.ToString(drSelVar[col])) * 12))));      //To Add 2 decimal point options in CTC Report
														}
													}
													else
													{
														// Without IncludeAnnually, the single column holds
														// yearly amounts: NON_CASH as stored and others
														// times 12. So a PF contribution of 1800 shows
														// 21600, and total_reim becomes a yearly sum.
														if (!tempFor_reim.ContainsKey(objSalaryColumn.col_name))
														{
															tempFor_reim.Add(objSalaryColumn.col_name, string.Format(strPayFormat, ((objSalaryColumn.loan_part == SalaryColumn.AttachAs.NON_CASH ? (Conversion.Val(Convert.ToString(drSelVar[col]))) : (Conversion.Val(Convert.ToString(drSelVar[col])) * 12)))));      //To Add 2 decimal point options in CTC Report
															total_reim += (objSalaryColumn.loan_part == SalaryColumn.AttachAs.NON_CASH ? (Conversion.Val(Convert.ToString(drSelVar[col]))) : (Conversion.Val(Convert.ToString(drSelVar[col])) * 12));
															temp.Add(objSalaryColumn.col_code, string.Format(strPayFormat, (objSalaryColumn.loan_part == SalaryColumn.AttachAs.NON_CASH ? (Conversion.Val(Convert.ToString(drSelVar[col]))) : (Conversion.Val(Convert.ToString(drSelVar[col])) * 12))));      //To Add 2 decimal point options in CTC Report
														}
													}
												}
												else
												{
													if (objEmployeeCTC.IncludeAnnually)
													{
														if (!tempFor_reim.ContainsKey(objSalaryColumn.col_name))
														{
															tempFor_reim.Add(objSalaryColumn.col_name, string.Format(strPayFormat, ((objSalaryColumn.loan_part == SalaryColumn.AttachAs.NON_CASH ? Math.Round((Conversion.Val(Convert.ToString(drSelVar[col])) / 12), MidpointRounding.AwayFromZero) : Math.Round(Conversion.Val(Convert.ToString(drSelVar[col])), MidpointRounding.AwayFromZero)))));      //To Add 2 decimal point options in CTC Report
															total_reim += (objSalaryColumn.loan_part == SalaryColumn.AttachAs.NON_CASH ? (Conversion.Val(Convert.ToString(drSelVar[col])) / 12) : Conversion.Val(Convert.ToString(drSelVar[col])));
															tempYear_reim.Add(objSalaryColumn.col_name, string.Format(strPayFormat, ((objSalaryColumn.loan_part == SalaryColumn.AttachAs.NON_CASH ? Math.Round((Conversion.Val(Convert.ToString(drSelVar[col]))), MidpointRounding.AwayFromZero) : Math.Round((Conversion.Val(Convert.ToString(drSelVar[col])) * 12), MidpointRounding.AwayFromZero)))));      //To Add 2 decimal point options in CTC Report
															yTotal_Reim += (objSalaryColumn.loan_part == SalaryColumn.AttachAs.NON_CASH ? Conversion.Val(Convert.ToString(drSelVar[col])) : Conversion.Val(Convert.ToString(drSelVar[col])) * 12);
															temp.Add(objSalaryColumn.col_code, string.Format(strPayFormat, ((objSalaryColumn.loan_part == SalaryColumn.AttachAs.NON_CASH ? Math.Round((Conversion.Val(Convert.ToString(drSelVar[col]))), MidpointRounding.AwayFromZero) : Math.Round((Conversion.Val(Convert.ToString(drSelVar[col])) * 12), MidpointRounding.AwayFromZero)))));      //To Add 2 decimal point options in CTC Report
														}
													}
													else
													{
														if (!tempFor_reim.ContainsKey(objSalaryColumn.col_name))
														{
															tempFor_reim.Add(objSalaryColumn.col_name, string.Format(strPayFormat, ((objSalaryColumn.loan_part == SalaryColumn.AttachAs.NON_CASH ? Math.Round((Conversion.Val(Convert.ToString(drSelVar[col]))), MidpointRounding.AwayFromZero) : Math.Round((Conversion.Val(Convert.ToString(drSelVar[col])) * 12), MidpointRounding.AwayFromZero)))));      //To Add 2 decimal point options in CTC Report
															total_reim += (objSalaryColumn.loan_part == SalaryColumn.AttachAs.NON_CASH ? (Conversion.Val(Convert.ToString(drSelVar[col]))) : Conversion.Val(Convert.ToString(drSelVar[col])) * 12);
															temp.Add(objSalaryColumn.col_code, string.Format(strPayFormat, ((objSalaryColumn.loan_part == SalaryColumn.AttachAs.NON_CASH ? Math.Round((Conversion.Val(Convert.ToString(drSelVar[col]))), MidpointRounding.AwayFromZero) : Math.Round((Conversion.Val(Convert.ToString(drSelVar[col])) * 12), MidpointRounding.AwayFromZero)))));      //To Add 2 decimal point options in CTC Report
														}
													}
												}
											}
										}
									}
									if (objEmployeeCTC.CTCReportType == 1)
									{
										lstMacroTemplate.Add(new MacroTemplate() { MacroName = "variable", MacroValue = BuildCTC_HTMLBlock("Variables", tempFor_reim, "", objEmployeeCTC.IncludeAnnually, tempYear_reim) });
									}
								}
								if (objEmployeeCTC.MacroTemplates != null)
								{
									if (objEmployeeCTC.CTCReportType == 2)
									{
										if (lstEmpVarPageFields != null)
										{
											SetTabularBody(objEmployeeCTC.MacroTemplates, "@@variable", "tr", false, stbrow, lstEmpVarPageFields, lstVarCompTemplateFields, temp, true);
										}
									}
								}
								temp.Clear();
								// Reimbursement rows are matched to the employee by emp_code.
								// round_to 0 means no rounding, and amt is divided by 12 for the
								// monthly column and used as it is for the yearly one.
								if (dtReim != null)
								{
									DataRow[] drRecords = dtReim.AsEnumerable().Where(x => Convert.ToInt32(x["emp_code"]) == empcode).ToArray();

									Dictionary<string, string> tempFor_reimbursement = new Dictionary<string, string>();
									Dictionary<string, string> tempYear_reimbursement = new Dictionary<string, string>();

									if (drRecords != null)
									{
										if (Enumerable.Count(drRecords) > 0)
										{
											foreach (DataRow dr in drRecords)
											{
												// With IncludeAnnually, an amt of 24000 adds 2000 to
												// reimbursement and 24000 to yVpf, which here holds
												// the yearly reimbursement total. temp is keyed by
												// column name and holds the yearly amount.
												if (objEmployeeCTC.IncludeAnnually)
												{
													if (!tempFor_reimbursement.ContainsKey(Convert.ToString(dr["col_name"])))
													{
														tempFor_reimbursement.Add(Convert.ToString(dr["col_name"]), string.Format(strPayFormat, (Convert.ToInt32(dr["round_to"]) == 0 ? Conversion.Val(Convert.ToString(dr["amt"])) / 12 : Math.Round(Conversion.Val(Convert.ToString(dr["amt"])) / 12, MidpointRounding.AwayFromZero))));      //To Add 2 decimal point options in CTC Report
														tempYear_reimbursement.Add(Convert.ToString(dr["col_name"]), string.Format(strPayFormat, (Convert.ToInt32(dr["round_to"]) == 0 ? Conversion.Val(Convert.ToString(dr["amt"])) : Math.Round(Conversion.Val(Convert.ToString(dr["amt"])), MidpointRounding.AwayFromZero))));      //To Add 2 decimal point options in CTC Report
														reimbursement += Convert.ToInt32(dr["round_to"]) == 0 ? Conversion.Val(Convert.ToString(dr["amt"])) / 12 : Math.Round(Conversion.Val(Convert.ToString(dr["amt"])) / 12, MidpointRounding.AwayFromZero);
														yVpf += Convert.ToInt32(dr["round_to"]) == 0 ? Conversion.Val(Convert.ToString(dr["amt"])) : Math.Round(Conversion.Val(Convert.ToString(dr["amt"])), MidpointRounding.AwayFromZero);
														temp.Add(Convert.ToString(dr["col_name"]), string.Format(strPayFormat, (Convert.ToInt32(dr["round_to"]) == 0 ? Conversion.Val(Convert.ToString(dr["amt"])) : Math.Round(Conversion.Val(Convert.ToString(dr["amt"])), MidpointRounding.AwayFromZero))));      //To Add 2 decimal point options in CTC Report
													}
												}
												else
												{
													// Without IncludeAnnually, amt is used unchanged
													// both for display and in reimbursement. The final
													// CTC p.a. then adds it as a yearly figure.
													if (!tempFor_reimbursement.ContainsKey(Convert.ToString(dr["col_name"])))
													{
														tempFor_reimbursement.Add(Convert.ToString(dr["col_name"]), string.Format(strPayFormat, (Convert.ToInt32(dr["round_to"]) == 0 ? Conversion.Val(Convert.ToString(dr["amt"])) : Math.Round(Conversion.Val(Convert.ToString(dr["amt"])), MidpointRounding.AwayFromZero))));      //To Add 2 decimal point options in CTC Report
														reimbursement += Convert.ToInt32(dr["round_to"]) == 0 ? Conversion.Val(Convert.ToString(dr["amt"])) : Math.Round(Conversion.Val(Convert.ToString(dr["amt"])), MidpointRounding.AwayFromZero);
														temp.Add(Convert.ToString(dr["col_name"]), string.Format(strPayFormat, (Convert.ToInt32(dr["round_to"]) == 0 ? Conversion.Val(Convert.ToString(dr["amt"])) : Math.Round(Conversion.Val(Convert.ToString(dr["amt"])), MidpointRounding.AwayFromZero))));      //To Add 2 decimal point options in CTC Report
													}
												}
											}
										}
									}
									if (objEmployeeCTC.CTCReportType == 1)
									{
										lstMacroTemplate.Add(new MacroTemplate() { MacroName = "reimbursement", MacroValue = BuildCTC_HTMLBlock("reimbursement", tempFor_reimbursement, "", objEmployeeCTC.IncludeAnnually, tempYear_reimbursement) });
									}
								}

								if (objEmployeeCTC.MacroTemplates != null)
								{
									if (objEmployeeCTC.CTCReportType == 2)
									{
										if (lstEmpReimPageFields != null)
										{
											// The tabular reimbursement row gets no template field
											// list, only the header captions.
											SetTabularBody(objEmployeeCTC.MacroTemplates, "@@reimbursement", "tr", false, stbrow, lstEmpReimPageFields, null, temp, true);
										}
									}
								}
								#endregion

								Dictionary<string, string> tempOut_pay = new Dictionary<string, string>();
								Dictionary<string, string> tempYears_pay = new Dictionary<string, string>();

								// Outside-payroll benefits combine the variables and
								// reimbursements. The first column is monthly when IncludeAnnually
								// is set, and yearly otherwise, because both sums are then yearly.
								tempOut_pay.Add("Outside Payroll Benefits", string.Format(strPayFormat, (total_reim + reimbursement)));      //To Add 2 decimal point options in CTC Report
								tempYears_pay.Add("Outside Payroll Benefits", string.Format(strPayFormat, (yTotal_Reim + yVpf)));      //To Add 2 decimal point options in CTC Report
								
								Dictionary<string, string> tempCtc_a = new Dictionary<string, string>();
								// CTC p.a. is ctc + yTotal_Reim + yVpf with IncludeAnnually, and
								// total times 12 + total_reim + reimbursement otherwise.
								// Deductions are never subtracted. With ctc 180000, yearly
								// variables 21600 and reimbursements 24000, it is 225600.
								tempCtc_a.Add("Cost To Company p.a.", string.Format(strPayFormat, (objEmployeeCTC.IncludeAnnually ? (ctc + yTotal_Reim + yVpf) : (total * 12) + total_reim + reimbursement)));      //To Add 2 decimal point options in CTC Report
								Dictionary<string, string> tempCtc_m = new Dictionary<string, string>();
								// CTC p.m. is the yearly figure divided by 12 and rounded away
								// from zero, so 225610 gives 18800.83, which rounds to 18801.
								tempCtc_m.Add("Cost To Company p.m.", string.Format(strPayFormat, (objEmployeeCTC.IncludeAnnually ? (Math.Round((ctc + yTotal_Reim + yVpf) / 12, MidpointRounding.AwayFromZero)) : (Math.Round((total * 12 + total_reim + reimbursement) / 12, MidpointRounding.AwayFromZero)))));      //To Add 2 decimal point options in CTC Report


								if (objEmployeeCTC.CTCReportType == 1)
								{
									lstMacroTemplate.Add(new MacroTemplate() { MacroName = "outside_payroll_benefits", MacroValue = BuildCTC_HTMLBlock("", tempOut_pay, "total", objEmployeeCTC.IncludeAnnually, tempYears_pay) });
									lstMacroTemplate.Add(new MacroTemplate() { MacroName = "cost_to_company_pa", MacroValue = BuildCTC_HTMLBlock("", tempCtc_a, "total", false, null) });
									lstMacroTemplate.Add(new MacroTemplate() { MacroName = "cost_to_company_pm", MacroValue = BuildCTC_HTMLBlock("", tempCtc_m, "total", false, null) });
									// Notes go into the macro unchanged, and the employee's macro
									// list is stored under emp_code.
									lstMacroTemplate.Add(new MacroTemplate() { MacroName = "notes", MacroValue = objEmployeeCTC.Notes });
									CTCHTML.Add(Convert.ToString(empcode), lstMacroTemplate);
								}
								else
								{
									SetTabularBody(objEmployeeCTC.MacroTemplates, "@@outside_payroll_benefits", "tr", false, stbrow, null, null, tempOut_pay, true);
									SetTabularBody(objEmployeeCTC.MacroTemplates, "@@cost_to_company_pa", "tr", false, stbrow, null, null, tempCtc_a, true);
									SetTabularBody(objEmployeeCTC.MacroTemplates, "@@cost_to_company_pm", "tr", false, stbrow, null,null, tempCtc_m, true);
                                    // temp is cleared and reused only to carry the notes row. The
                                    // closing call then ends this employee's rows in stbrow.
                                    temp.Clear();
									temp.Add("notes",objEmployeeCTC.Notes);
									SetTabularBody(objEmployeeCTC.MacroTemplates, "@@notes", "tr", false, stbrow, null, null, temp, false);

									BuildCTC_HTMLTabularBlock("tr", true, stbrow, null, null, false, null);

								}
							}
						}
					}
					
					// After every grade, the table is closed, and the header from sbMainHeader and
					// the gathered rows become the type 2 result.
					if (objEmployeeCTC.MacroTemplates != null)
					{
						if (objEmployeeCTC.CTCReportType == 2)
						{
							BuildCTC_HTMLTabularBlock("table", true, stbrow, null, null, false, null);
							CTCHTMLTable = new DraroTro.BO.Salary.CTCTabular();
							CTCHTMLTable.TableHeader = sbMainHeader.ToString();
							CTCHTMLTable.TableContent = stbrow.ToString();
						}
					}
				}
			}
			
			// Type 1 returns the macro dictionary, which is empty if no employee was processed.
			// Every other type returns the tabular object, which may be null.
			if (objEmployeeCTC.CTCReportType == 1)
				return CTCHTML;
			else
				return CTCHTMLTable;
		}
		catch (Exception ex)
		{
			// Whatever was partly built is discarded. The message goes back through errMsg and the
			// exception is logged as an error.
			errMsg = ex.Message;
			ExceptionHandler.ExceptionLog("Error occured while processing Employee CTC.", ex, System.Type.GetType(MYNAMESPACE), ExceptionHandler.ExceptionType.Error);
			return null;
		}
		}
	}
}
