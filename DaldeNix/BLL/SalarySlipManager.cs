/*
 * Business-layer wrapper around the payslip data store and several report-writer queries. Most
 * public methods pass their filters to SalarySlipDB; on an exception they log it under this
 * class's type and return null or an error string. The bank-file and PF-challan builders assemble
 * PageField lists and SQL filter fragments, run them through ReportWriterDB, and reshape the rows
 * in memory. Payslip notes are validated, saved or deleted, imported from delimited files, and
 * each successful change is written to the user log. The instance fields ErrorMsg and retVal are
 * shared across calls, so one instance carries the last message and status from one method into
 * the next.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.VisualBasic;
using SylaTec;
using SpineDBHelper;
using SpinePayCommon.BO;
using SpinePayCommon.BLL;
using SpinePayCommon.DAL;
using DraroTro.BO;
using DraroTro.BO.Salary;
using DraroTro.BO.Tax;
using DraroTro.BLL.Reim;
using DraroTro.DAL;
using DaldeNix.DAL;
using DaldeNix.DAL.ReportWriter;

namespace DaldeNix.BLL
{
	/// <summary>
	/// Each instance is bound to one user identity and one SalarySlipDB. Members that build further
	/// DB objects pass them mCompanyCode.
	/// </summary>
	public class SalarySlipManager
	{
		/// <summary>
		/// Shared message buffer. ValidatePFChallan, ValidateData, SavePayslipNotes and
		/// ImportNoteData all write to it, and some callers read it afterwards, so its value
		/// depends on which call ran last.
		/// </summary>
		private string ErrorMsg = "";
		/// <summary>
		/// Status from the most recent DB save or delete. SavePayslipNotes resets it to 0 so that a
		/// failed validation reads as "not saved".
		/// </summary>
		private int retVal = 0;
		/// <summary>
		/// Passed to Type.GetType in every catch block, so logged exceptions are tagged with this
		/// class's type when it resolves from the executing assembly.
		/// </summary>
		private const string MYNAMESPACE = "DaldeNix.BLL.SalarySlipManager";

		/// <summary>
		/// Created once in the constructor; every plain pass-through method delegates to it.
		/// </summary>
		private DaldeNix.DAL.SalarySlipDB objSalarySlipDB;

		private SpineUserIdentity objSpineUserIdentity = null;

		/// <summary>
		/// Filled only by the identity-based constructor, with the decrypted company code.
		/// </summary>
		private string mCompanyCode = string.Empty;

		private SpinePayCommon.BLL.PageFieldManager objPageFieldManager = null;

		public static string MODULENAME = "Salary Slip";


		/// <summary>
		/// Builds the data layer from the company code carried (encrypted) in the user identity.
		/// </summary>
		public SalarySlipManager(SpineUserIdentity objSpineUserIdentity)
		{
			this.objSpineUserIdentity = objSpineUserIdentity;
			// The identity's CompanyCode is stored encrypted; it is decrypted with a key from the
			// SylaTec helpers before anything uses it.
			mCompanyCode = SylaTec.GlobalFunctions.SpineDecrypt(SylaTec.GlobalFunctions.getHashKey(SylaTec.GlobalFunctions._DOTNETCOSNT), objSpineUserIdentity.CompanyCode);
			objSalarySlipDB = new DaldeNix.DAL.SalarySlipDB(mCompanyCode);
		}

		/// <summary>
		/// Alternative construction from an explicit provider string and database type.
		/// mCompanyCode is not set here, so helpers created later from mCompanyCode get whatever
		/// the field already holds.
		/// </summary>
		public SalarySlipManager(string mProvider, SpineUserIdentity objSpineUserIdentity, int dbType)
		{
			this.objSpineUserIdentity = objSpineUserIdentity;
			objSalarySlipDB = new DaldeNix.DAL.SalarySlipDB(mProvider, dbType);
		}

		/// <summary>
		/// Thin pass-through that adds the stored user identity. A null return means an exception
		/// was logged; data-layer messages come back through errMsg.
		/// </summary>
		public List<PaySlipFilter> GetSalariedEmployeesList(ReportFilters objReportFilters, StandardFilters objStandardFilters, bool isDeleteListFill, ref string errMsg)
		{
			try
			{
				return objSalarySlipDB.GetSalariedEmployeesList(objReportFilters, objStandardFilters, objSpineUserIdentity,  isDeleteListFill, ref errMsg);
			}
			catch (Exception ex)
			{
				Type t = Type.GetType(MYNAMESPACE);
				SylaTec.ExceptionHandler.ExceptionLog("Cannot fetch Salaried Employees List.", ex, t, SylaTec.ExceptionHandler.ExceptionType.Unhandled);
				return null;
			}
		}

		/// <summary>
		/// Same as GetSalariedEmployeesList but restricted to the given employee codes for the
		/// preview screen; it returns null after logging on failure.
		/// </summary>
		public List<PaySlipFilter> GetSalariedEmployeesListforPreview(ReportFilters objReportFilters, StandardFilters objStandardFilters, List<int> emplst, bool isDeleteListFill, ref string errMsg)
		{
			try
			{
				return objSalarySlipDB.GetSalariedEmployeesListforPreview(objReportFilters, objStandardFilters, objSpineUserIdentity, emplst, isDeleteListFill, ref errMsg);
			}
			catch (Exception ex)
			{
				Type t = Type.GetType(MYNAMESPACE);
				SylaTec.ExceptionHandler.ExceptionLog("Cannot fetch Salaried Employees List for Payslip Preview.", ex, t, SylaTec.ExceptionHandler.ExceptionType.Unhandled);
				return null;
			}
		}

		/// <summary>
		/// Passes the caller-supplied identity, not the stored one, to the data layer. Any
		/// exception is logged and null is returned.
		/// </summary>
		public Dictionary<PaySlipFilter, List<MacroTemplate>> GetSalarySlipData(FilterAndFields objFilterAndFields, SpineUserIdentity objSpineUserIdentity, List<MacroTemplate> lstMacro, List<PaySlipFilter> lstPaySlipFilter, ref string errMsg, bool isNewReport)
		{
			try
			{
				return objSalarySlipDB.GetSalarySlipData(objFilterAndFields, objSpineUserIdentity, lstMacro, lstPaySlipFilter,  ref errMsg, isNewReport);
			}
			catch (Exception ex)
			{
				Type t = Type.GetType(MYNAMESPACE);
				SylaTec.ExceptionHandler.ExceptionLog("can not save employee master.", ex, t, SylaTec.ExceptionHandler.ExceptionType.Unhandled);
				return null;
			}
		}

		/// <summary>
		/// Deletes payslips, then recalculates reimbursement values for every affected employee and
		/// month. It returns true only when the delete reports a non-negative result and the
		/// follow-up updates finish without throwing.
		/// </summary>
		public bool DeletePayslip(List<PaySlipFilter> lstPaySlipFilter, bool delSalHis, bool delSalPay_Atten, ref string errMsg)
		{
			try
			{
				// A negative retVal means the data layer refused or failed the delete;
				// reimbursement values are then left untouched and false is returned.
				retVal = objSalarySlipDB.DeletePayslip(lstPaySlipFilter, delSalHis,delSalPay_Atten , objSpineUserIdentity, ref errMsg);
				if (retVal >= 0)
				{
					// Groups the deleted slips by month so the reimbursement refresh runs once per
					// month, not once per employee.
					List<int> distinct_mnth_years = lstPaySlipFilter.Select(a => a.MnthYr).Distinct().ToList();
					ReimMasterManager objReimMasterManager = new ReimMasterManager(objSpineUserIdentity);

					foreach (int mnth_year in distinct_mnth_years)
					{
						// Example: filters (101, m1), (102, m1), (103, m2) give two calls, one
						// with codes 101 and 102 for m1 and one with 103 for m2. The year argument
						// is derived from each month value.
						List<int> emp_codes = lstPaySlipFilter.Where(a => a.MnthYr == mnth_year).Select(a => a.EmpCode).ToList();
						objReimMasterManager.UpdateReimValues(new StandardFilters {
							EmployeeID = SylaTec.CsharpHelper.ConvertToCommaSeperatedString( emp_codes)
						}, SylaTec.CommonFunctions.GetYearFromMnthYear(mnth_year), null, mnth_year, true, true);
					}
					return true;
				}
				return false;
			}
			catch (Exception ex)
			{
				// Unlike the read-only wrappers, the exception text is also handed back to the
				// caller.
				errMsg = ex.Message;
				Type t = Type.GetType(MYNAMESPACE);
				SylaTec.ExceptionHandler.ExceptionLog("Failed to delete pay slip data", ex, t, SylaTec.ExceptionHandler.ExceptionType.Unhandled);
				return false;
			}
		}

		/// <summary>
		/// Builds the data for a bank transfer statement: it selects bank-account, employee,
		/// bank-master and net-salary columns through the report writer for one month, or for a
		/// range when ExclusiveAmt is set. It returns null on validation failure or any exception.
		/// </summary>
		public DataTable GenrateFile_Bank(GenerateStatement objGenerateStatement, ref string errMsg, bool ExcludeBankAccNo)
		{

			try
			{
				DataTable outputDataTable = null;
				errMsg = string.Empty;
				// BankAccNo is used as a column name and is concatenated into SQL, so it must be a
				// plain identifier. For example, "bank_acno" passes, while "1acc", "acc no" or
				// null (checked as empty) fail.
				if (!Regex.IsMatch(objGenerateStatement.BankAccNo ?? string.Empty, "^[A-Za-z_][A-Za-z0-9_]*$"))
				{
					errMsg = "Invalid bank account number field.";
					return null;
				}
				FilterAndFields objFilterAndFields = null;
				DraroTro.BO.Salary.SalaryMonth objSalaryMonth = null;
				ReportWriterDB objReportWriterDB = new ReportWriterDB(mCompanyCode);
				DaldeNix.DAL.SalaryMonthDB objSalaryMonthDB = new DaldeNix.DAL.SalaryMonthDB(mCompanyCode);

				List<PageField> lstPageFields = null;
				lstPageFields = new List<PageField>();
				// Each Sorting flag is true only for the column matching OrderBy ("BankACNo",
				// "EmpName" or "EmpCode"); any other value leaves every column unsorted.
				lstPageFields.Add(new PageField() { TabName = "empinfo", FieldName = objGenerateStatement.BankAccNo, DefaultCaption = "b_AccNo", FieldCaption = "b_AccNo", Sorting = objGenerateStatement.OrderBy == "BankACNo" });
				lstPageFields.Add(new PageField() { TabName = "empinfo", FieldName = "emp_code", DefaultCaption = "emp_code", FieldCaption = "emp_code" });
				lstPageFields.Add(new PageField() { TabName = "empinfo", FieldName = "emp_name", DefaultCaption = "emp_name", FieldCaption = "emp_name" , Sorting = objGenerateStatement.OrderBy == "EmpName" });
				lstPageFields.Add(new PageField() { TabName = "empinfo", FieldName = "emp_t_code", DefaultCaption = "emp_t_code", FieldCaption = "emp_t_code" , Sorting = objGenerateStatement.OrderBy == "EmpCode" });
				lstPageFields.Add(new PageField() { TabName = "empinfo", FieldName = "bank_acno", DefaultCaption = "bank_acno", FieldCaption = "bank_acno" });
				lstPageFields.Add(new PageField() { TabName = "empinfo", FieldName = "AltBankAccNo", DefaultCaption = "AltBankAccNo", FieldCaption = "AltBankAccNo" });
				lstPageFields.Add(new PageField() { TabName = "empinfo", FieldName = "AltBankAccNo1", DefaultCaption = "AltBankAccNo1", FieldCaption = "AltBankAccNo1" });
				lstPageFields.Add(new PageField() { TabName = "empinfo", FieldName = "AltBankAccNo2", DefaultCaption = "AltBankAccNo2", FieldCaption = "AltBankAccNo2" });
				lstPageFields.Add(new PageField() { TabName = "empinfo", FieldName = "Email", DefaultCaption = "Email", FieldCaption = "Email" });
				lstPageFields.Add(new PageField() { TabName = "empinfo", FieldName = "br_code", DefaultCaption = "br_code", FieldCaption = "br_code" });
				lstPageFields.Add(new PageField() { TabName = "BankMaster", FieldName = "BankName", DefaultCaption = "BankName", FieldCaption = "BankName" });
				lstPageFields.Add(new PageField() { TabName = "BankMaster", FieldName = "BranchCode", DefaultCaption = "BranchCode", FieldCaption = "BranchCode" });
				lstPageFields.Add(new PageField() { TabName = "BankMaster", FieldName = "IFSCCode", DefaultCaption = "IFSCCode", FieldCaption = "IFSCCode" });
				lstPageFields.Add(new PageField() { TabName = "BankMaster", FieldName = "Branch", DefaultCaption = "Branch", FieldCaption = "Branch" });
				lstPageFields.Add(new PageField() { TabName = "EmpBranch", FieldName = "BankACCNo", DefaultCaption = "BankACCNo", FieldCaption = "BankACCNo" });
				lstPageFields.Add(new PageField() { TabName = "EmpBranch", FieldName = "Branch", DefaultCaption = "branchName", FieldCaption = "branchName" });
				lstPageFields.Add(new PageField() { TabName = "allowsal", FieldName = "net_sal", DefaultCaption = "net_sal", FieldCaption = "net_sal", ColType = "SALARY" });
				lstPageFields.Add(new PageField() { TabName = "allowsal", FieldName = "netpaid", DefaultCaption = "netpaid", FieldCaption = "netpaid", ColType = "SALARY" });

				// The mode column comes from the employee master when the incoming filters ask for
				// latest-master data, otherwise from the monthly attendance table. This test reads
				// the caller's value before the assignments below overwrite it.
				if (objGenerateStatement.objReportFilters.BaseOnMasterLatest == true)
				{
					lstPageFields.Add(new PageField() { TabName = "empinfo", FieldName = "mode", DefaultCaption = "mode", FieldCaption = "mode" });
				}
				else
				{
					lstPageFields.Add(new PageField() { TabName = "dayssal", FieldName = "mode_pay", DefaultCaption = "mode", FieldCaption = "mode" });
				}
				// The salary-month record, when one exists, supplies the period dates used for the
				// current-employee filter.
				objSalaryMonth = objSalaryMonthDB.GetItem(objGenerateStatement.objReportFilters.fromMnth_year);
				objFilterAndFields = new FilterAndFields();
				objFilterAndFields.PageFieldList = lstPageFields;

				// In month-wise mode the range collapses to the single from-month. This mutates
				// the caller's ReportFilters object, which is the same object placed into
				// objFilterAndFields below.
				if (objGenerateStatement.objReportFilters.ExclusiveAmt == false) // If processing Month wise
				{
					objGenerateStatement.objReportFilters.toMnth_year = objGenerateStatement.objReportFilters.fromMnth_year;
				}

				objFilterAndFields.ReportFilters = objGenerateStatement.objReportFilters;
				// Actual and latest master are made mutually exclusive, both driven by the
				// standard filters' BasedOnMasterActual.
				objFilterAndFields.ReportFilters.BaseOnMasterActual = objGenerateStatement.objStandardFilters.BasedOnMasterActual;
				objFilterAndFields.ReportFilters.BaseOnMasterLatest = !objGenerateStatement.objStandardFilters.BasedOnMasterActual;
				objFilterAndFields.Filters = objGenerateStatement.objStandardFilters;

				objFilterAndFields.CurrentEmpFilter = new CurrentEmpFilter();
				// Excluding full-and-final settled employees switches the settle type; otherwise
				// normal, settled and failed cases are all included.
				if (objGenerateStatement.DoNotIncludeFNFEmp)
				{
					objFilterAndFields.CurrentEmpFilter.SettledEmp = SpinePayCommon.BO.EmpSettleType.OnlyInCurrMonthSalary;
				}
				else
				{
					objFilterAndFields.CurrentEmpFilter.SettledEmp = SpinePayCommon.BO.EmpSettleType.NormalInAndFail;
				}

				if (objSalaryMonth != null)
				{
					objFilterAndFields.CurrentEmpFilter.StartDate = objSalaryMonth.DtFrom1;
					objFilterAndFields.CurrentEmpFilter.EndDate = objSalaryMonth.DtTo1;
				}
				else
				{
					// Without a salary-month record the calendar month is used: start is day 1,
					// and end is start plus one month minus one day, which is the month's last day
					// (28, 29, 30 or 31).
					objFilterAndFields.CurrentEmpFilter.StartDate = SylaTec.CommonFunctions.GetStartDateOfMonth(objGenerateStatement.objReportFilters.fromMnth_year);
					objFilterAndFields.CurrentEmpFilter.EndDate = SylaTec.CommonFunctions.GetStartDateOfMonth(objGenerateStatement.objReportFilters.fromMnth_year).AddMonths(1).AddDays(-1);

				}
				ExtraFilterCondition objExtraFilterCondition = new ExtraFilterCondition();
				if (ExcludeBankAccNo ==  true)
				{
					// Drops employees whose chosen account column is NULL or empty. This is the
					// reason BankAccNo must pass the identifier check above.
					objExtraFilterCondition.FilterCondition = " AND (empinfo." + objGenerateStatement.BankAccNo + " IS NOT NULL AND empinfo." + objGenerateStatement.BankAccNo + " <> '') ";
				}
				if (objGenerateStatement.BankId > 0)
				{
					// string.Format renders a null FilterCondition as empty, so this clause can be
					// appended whether or not the account condition was set. BankId is an integer,
					// so only a number enters the SQL.
					objExtraFilterCondition.FilterCondition  = string.Format("{0} AND empinfo.bankid = {1} ", objExtraFilterCondition.FilterCondition, objGenerateStatement.BankId);
				}
				// The sponsor column and its filter are added only in the UAE build and only for a
				// positive sponsor id.
				if (SpinePayFilters.UAE_Version && objGenerateStatement.objStandardFilters.SponsorId_UAE > 0)
				{
					objFilterAndFields.PageFieldList.Add(new PageField() { TabName = "empinfo_int", FieldName = "SponsorId_UAE", FieldCaption = "Sponsor Id" });
					objExtraFilterCondition.FilterCondition = string.Format("{0} AND empinfo_int.SponsorId_UAE = {1} ", objExtraFilterCondition.FilterCondition, objGenerateStatement.objStandardFilters.SponsorId_UAE);
				}
				objExtraFilterCondition.lstFilterCondTables = null;
				objFilterAndFields.ExtraFilterCondition = objExtraFilterCondition;
				// The two false flags are passed unchanged to the report writer. Any message it
				// produces reaches the caller through errMsg.
				outputDataTable = objReportWriterDB.GetReportWriterData(objFilterAndFields, objSpineUserIdentity, ref errMsg, false, false);

				return outputDataTable;
			}
			catch (Exception ex)
			{
				return null;
			}
		}

		/// <summary>
		/// Produces rows for a bank-upload spreadsheet in two passes. The first report-writer query
		/// finds each employee's payable amount; the second fetches bank details for employees
		/// whose amount is positive. The result is one dictionary per employee, keyed by the
		/// requested column names, and null is returned on invalid input or any exception.
		/// </summary>
		public List<Dictionary<string, object>> GenerateExcelFile(GenerateStatement objGenerateStatement, string[] columnName, SingleSelection objSingleSelection, ref string errMsg)
		{

			try
			{
				DataTable outputDataTable = null;
				DataTable datatable = null;
				errMsg = string.Empty;
				List<Dictionary<string, object>> lstOutput = new List<Dictionary<string, object>>();
				FilterAndFields objFilterAndFields = null;
				DraroTro.BO.Salary.SalaryMonth objSalaryMonth = null;
				ReportWriterDB objReportWriterDB = new ReportWriterDB(mCompanyCode);
				DaldeNix.DAL.SalaryMonthDB objSalaryMonthDB = new DaldeNix.DAL.SalaryMonthDB(mCompanyCode);
				
				List<PageField> lstPageFields = null;
				lstPageFields = new List<PageField>();
				lstPageFields.Add(new PageField() { TabName = "empinfo", FieldName = "emp_code", DefaultCaption = "emp_code", FieldCaption = "emp_code" });
				lstPageFields.Add(new PageField() { TabName = "empinfo", FieldName = "emp_name", DefaultCaption = "emp_name", FieldCaption = "emp_name", Sorting = objGenerateStatement.OrderBy == "EmpName" });
				lstPageFields.Add(new PageField() { TabName = "empinfo", FieldName = "emp_t_code", DefaultCaption = "emp_t_code", FieldCaption = "emp_t_code", Sorting = objGenerateStatement.OrderBy == "EmpCode" });
				lstPageFields.Add(new PageField() { TabName = "empinfo", FieldName = "bank_acno", DefaultCaption = "Beneficiary Account Number", FieldCaption = "Beneficiary Account Number" });
				// SalaryType selects the amount column: "1" net paid, "2" net salary, "3" the
				// difference net_sal minus netpaid (written as a SQL expression in FieldName), and
				// anything else a variable salary code. Whichever is chosen is captioned
				// "Instrument Amount" so later steps read it by that name.
				if (objGenerateStatement.SalaryType == "1")
				{
					lstPageFields.Add(new PageField() { TabName = "allowsal", FieldName = "NETPAID", DefaultCaption = "Instrument Amount", FieldCaption = "Instrument Amount", ColType = "SALARY" });
				}
				else if (objGenerateStatement.SalaryType == "2")
				{
					lstPageFields.Add(new PageField() { TabName = "allowsal", FieldName = "net_sal", DefaultCaption = "Instrument Amount", FieldCaption = "Instrument Amount", ColType = "SALARY" });
				}
				else if (objGenerateStatement.SalaryType == "3")
				{
					lstPageFields.Add(new PageField() { TabName = "allowsal", FieldName = "net_sal - allowsal.netpaid", DefaultCaption = "Instrument Amount", FieldCaption = "Instrument Amount", ColType = "SALARY" });
				}
				else {
					// The variable code becomes a column name in SQL, so it must be a plain
					// identifier such as "v12"; null is tested as an empty string and fails.
					if (!Regex.IsMatch(objGenerateStatement.VariableCode ?? string.Empty, "^[A-Za-z_][A-Za-z0-9_]*$"))
					{
						errMsg = "Invalid variable code field.";
						return null;
					}
					lstPageFields.Add(new PageField() { TabName = "varsal", FieldName = objGenerateStatement.VariableCode ?? "", DefaultCaption = "Instrument Amount", FieldCaption = "Instrument Amount", ColType = "SALARY" });
				}

				objSalaryMonth = objSalaryMonthDB.GetItem(objGenerateStatement.objReportFilters.fromMnth_year);
				objFilterAndFields = new FilterAndFields();
				objFilterAndFields.PageFieldList = lstPageFields;

				if (objGenerateStatement.objReportFilters.ExclusiveAmt == false) // If processing Month wise
				{
					objGenerateStatement.objReportFilters.toMnth_year = objGenerateStatement.objReportFilters.fromMnth_year;
				}

				objFilterAndFields.ReportFilters = objGenerateStatement.objReportFilters;
				objFilterAndFields.ReportFilters.BaseOnMasterActual = objGenerateStatement.objStandardFilters.BasedOnMasterActual;
				objFilterAndFields.ReportFilters.BaseOnMasterLatest = !objGenerateStatement.objStandardFilters.BasedOnMasterActual;
				objFilterAndFields.Filters = objGenerateStatement.objStandardFilters;
				// Convert.ToInt32 gives 0 for a null batch id and throws for non-numeric text,
				// which the catch turns into a null result.
				objFilterAndFields.ReportFilters.BatchId = Convert.ToInt32(objSingleSelection.Sngl_BatchID);
				objFilterAndFields.CurrentEmpFilter = new CurrentEmpFilter();
				if (objGenerateStatement.DoNotIncludeFNFEmp)
				{
					objFilterAndFields.CurrentEmpFilter.SettledEmp = SpinePayCommon.BO.EmpSettleType.OnlyInCurrMonthSalary;
				}
				else
				{
					objFilterAndFields.CurrentEmpFilter.SettledEmp = SpinePayCommon.BO.EmpSettleType.NormalInAndFail;
				}
				if (objSalaryMonth != null)
				{
					objFilterAndFields.CurrentEmpFilter.StartDate = objSalaryMonth.DtFrom1;
					objFilterAndFields.CurrentEmpFilter.EndDate = objSalaryMonth.DtTo1;
				}
				else
				{
					objFilterAndFields.CurrentEmpFilter.StartDate = SylaTec.CommonFunctions.GetStartDateOfMonth(objGenerateStatement.objReportFilters.fromMnth_year);
					objFilterAndFields.CurrentEmpFilter.EndDate = SylaTec.CommonFunctions.GetStartDateOfMonth(objGenerateStatement.objReportFilters.fromMnth_year).AddMonths(1).AddDays(-1);

				}
				ExtraFilterCondition objExtraFilterCondition = new ExtraFilterCondition();
				// Starts the extra condition from whatever it already holds plus padding. A
				// company id, when present, replaces that text with the compid clause;
				// Conversion.Val turns text like "12abc" into 12 before it is placed in SQL.
				objExtraFilterCondition.FilterCondition = objExtraFilterCondition.FilterCondition + "  ";
				
				//compId//
				if (!string.IsNullOrEmpty(objGenerateStatement.objStandardFilters.CompId))
				{
					objExtraFilterCondition.FilterCondition =" AND empinfo.compid = " + Convert.ToInt32(Conversion.Val(objGenerateStatement.objStandardFilters.CompId)) + "  ";
				}
				objExtraFilterCondition.lstFilterCondTables = null;
				objFilterAndFields.ExtraFilterCondition = objExtraFilterCondition;
				outputDataTable = objReportWriterDB.GetReportWriterData(objFilterAndFields, objSpineUserIdentity, ref errMsg, false, false);

            
            // The second pass runs only when the amount query returned rows; otherwise datatable
            // stays null and an empty list is returned.
            if (outputDataTable != null && outputDataTable.Rows.Count > 0)
            {
                objFilterAndFields.PageFieldList = new List<PageField>();
						// Keeps only employees with a positive amount; for example "1500.50" gives
						// 1500.5 and is kept, while "0" or "" give 0 and are dropped.
						List<int> emp_code = outputDataTable.AsEnumerable().Where(x => Conversion.Val(Convert.ToString(x["Instrument Amount"])) > 0 ).Select(x => Convert.ToInt32(x["emp_code"])).ToList();
						string emps = CsharpHelper.ConvertToCommaSeperatedString(emp_code);
						objFilterAndFields.PageFieldList.Add(new PageField() { TabName = "empinfo", FieldName = "emp_code" });
						objFilterAndFields.PageFieldList.Add(new PageField() { TabName = "empinfo", FieldName = "emp_t_code" });
						objFilterAndFields.PageFieldList.Add(new PageField() { TabName = "empinfo", FieldName = "emp_name" });
						objFilterAndFields.PageFieldList.Add(new PageField() { TabName = "BankDetail", FieldName = "transType", FieldCaption = "Transaction Type" });
						objFilterAndFields.PageFieldList.Add(new PageField() { TabName = "BankDetail", FieldName = "cardNo", FieldCaption = "Beneficiary Account Number" });
						objFilterAndFields.PageFieldList.Add(new PageField() { TabName = "BankDetail", FieldName = "BenefiName", FieldCaption = "Beneficiary Name" });
						objFilterAndFields.PageFieldList.Add(new PageField() { TabName = "BankDetail", FieldName = "IFSCCode", FieldCaption = "IFSC Code" });
						objFilterAndFields.PageFieldList.Add(new PageField() { TabName = "BankDetail", FieldName = "MICRNo", FieldCaption = "MICR Number" });
						objFilterAndFields.PageFieldList.Add(new PageField() { TabName = "BankMaster", FieldName = "BankName", FieldCaption = "Bene Bank Name" ,ColType = "otherType" });
						objFilterAndFields.PageFieldList.Add(new PageField() { TabName = "BankDetail", FieldName = "BranchName", FieldCaption = "Bene Bank Branch Name" });
						objFilterAndFields.PageFieldList.Add(new PageField() { TabName = "empinfo", FieldName = "email", FieldCaption = "Beneficiary email id" });

						// A fresh ExtraFilterCondition is attached, but its text is built from the
						// first query's condition (including any compid clause) plus the account
						// base type and the employee list from the amount pass.
						objFilterAndFields.ExtraFilterCondition = new ExtraFilterCondition();
						objExtraFilterCondition.FilterCondition = objExtraFilterCondition.FilterCondition + " AND BankDetail.AccBaseType = "+ Convert.ToInt32(Conversion.Val(objGenerateStatement.AccBaseType)) + " ";
						objExtraFilterCondition.FilterCondition = objExtraFilterCondition.FilterCondition + " AND  BankDetail.emp_code IN (" + emps + ") ";
						objFilterAndFields.ExtraFilterCondition.FilterCondition = objExtraFilterCondition.FilterCondition;
                // Standard filters are reset for the bank-detail query so that only the employee
                // list and the conditions above restrict it.
                objFilterAndFields.Filters = new StandardFilters();
						EmployeeReportWriterDB mEmployeeReportWriterDB = new EmployeeReportWriterDB(mCompanyCode, objSpineUserIdentity);
						datatable = mEmployeeReportWriterDB.GetDataForReport(objFilterAndFields, 0);                                  
            }       
            // datatable is set only by the bank-detail pass, so an empty or failed first query
            // also ends here with an empty list.
            if (datatable != null && datatable.Rows.Count > 0)
            {
                string orderBy = "emp_t_code";
                if (objGenerateStatement.OrderBy == "EmpCode")
                {
                    orderBy = "emp_t_code";
                }
                else if (objGenerateStatement.OrderBy == "EmpName")
                {
                    orderBy = "emp_name";
                }
                // Sorting is by text, so employee codes "10" and "9" order as "10", "9". Any
                // OrderBy other than "EmpName" sorts by employee code.
                datatable = datatable.AsEnumerable().OrderBy(x => Convert.ToString(x[orderBy])).CopyToDataTable();
                    Dictionary<string, object> temp = new Dictionary<string, object>();
                    List<string> lstStr = new List<string>();
                    int serialNo = 0;
                    
                    foreach (string col1 in columnName)
                    {
                        lstStr.Add(col1);
                    }
                    // Requested columns whose name matches one of these, ignoring case, are copied
                    // directly from the bank-detail row.
                    List<string> lstBank = new List<string> { "Transaction Type", "Beneficiary Name", "IFSC Code", "Beneficiary Account Number", 
                        "Bene Bank Name", "Bene Bank Branch Name", "Beneficiary email id" };
                    foreach (DataRow dr in datatable.Rows)
                    {
                        temp = new Dictionary<string, object>();

                        foreach (string col in lstStr)
                        {
                            // Each requested column name must be distinct; a repeated name makes
                            // Add throw, and the whole call returns null.
                            if (lstBank.Any(x => x.ToLower() == col.ToLower()))
                            {
                                temp.Add(col, dr[col]);    
                            }
                            else if (col == "Instrument Amount")
                            {
                                // The amount is looked up from the first pass by employee code and
                                // taken as a string. The first matching row wins, and an employee
                                // with no match gets null.
                                temp.Add(col, outputDataTable.AsEnumerable().Where(x => Convert.ToInt32(x["emp_code"]) == Convert.ToInt32(dr["emp_code"])).Select(x => Convert.ToString(x[col])).FirstOrDefault());
                            }
                            else if (col == "Beneficiary Code")
                            {
                                // Serial numbers count up from 1 in the sorted order, one per
                                // output row, regardless of employee code.
                                temp.Add(col, serialNo = serialNo + 1);
                            }
                            else if (col == "Customer Reference Number")
                            {
                                // The reference is "SAL FOR " followed by the from-month rendered
                                // by GetMonthYearName with the "MMM" format.
                                temp.Add(col, "SAL FOR " + CommonFunctions.GetMonthYearName(objGenerateStatement.objReportFilters.fromMnth_year, "MMM"));
                            }
                            else if (col == "Chq/Trn Date")
                            {

                                // Uses the server's current local date, formatted day/month/year.
                                temp.Add(col, string.Format("{0:dd/MM/yyyy}", DateTime.Now) ?? "");
                            }
                            else
                            {
                                // Any unrecognised requested column is emitted as an empty string
                                // so every row has the same keys.
                                temp.Add(col, "");
                            }
                        }
                        


                        lstOutput.Add(temp);
                    }
                }
                // An empty list, not null, means the queries ran but nothing qualified.
                return lstOutput;
			}
			catch (Exception ex)
			{
				return null;
			}
		}

		/// <summary>
		/// Pass-through to the data layer's duplicate bank-account check with the stored identity;
		/// null is returned after logging on failure.
		/// </summary>
		public DataTable CheckDuplicateBankAccount(GenerateStatement objGenerateStatement)
		{
			try
			{
				DataTable outputDataTable = objSalarySlipDB.CheckDuplicateBankAccount(objGenerateStatement, objSpineUserIdentity);

				return outputDataTable;
			}
			catch (Exception ex)
			{
				Type t = Type.GetType(MYNAMESPACE);
				SylaTec.ExceptionHandler.ExceptionLog("Failed to genrate report writer data for Bank file Genrate", ex, t, SylaTec.ExceptionHandler.ExceptionType.Unhandled);
				return null;

			}
		}

		/// <summary>
		/// Checks the inputs the PF challan needs and writes the reason into the shared ErrorMsg
		/// field; the first failing rule stops the checks.
		/// </summary>
		private bool ValidatePFChallan(DraroTro.BO.Tax.PFChallan objPFChallan , bool chkArrOrSuppOnly)
		{
			try
			{
				bool functionReturnValue = true;

				// The month is always required.
				if (!SylaTec.Validate.InputInteger(objPFChallan.forMnthYear, ref ErrorMsg, true, false, 0, 0))
				{
					functionReturnValue = false;
					ErrorMsg = "From Month " + ErrorMsg;
				}
				else if(!chkArrOrSuppOnly && !SylaTec.Validate.InputString(objPFChallan.GrossSalCode, ref ErrorMsg, true, false))
				{
					functionReturnValue = false;
					ErrorMsg = "Gross Salary Wages Code " + ErrorMsg;
				}
				else if (!chkArrOrSuppOnly && !Regex.IsMatch(objPFChallan.GrossSalCode, "^[vV]{1}\\d+$"))
				{
					// When the gross-wage column is needed, its code must be a variable code: "v"
					// or "V" followed by digits, for example "v1" or "V23"; "a1" or "v" alone
					// fail.
					functionReturnValue = false;
					ErrorMsg = "Gross Salary Wages Code - Enter only Variable code eg v1.";
				}
				return functionReturnValue;
			}
			catch (Exception ex)
			{
				Type t = Type.GetType(MYNAMESPACE);
				SylaTec.ExceptionHandler.ExceptionLog("Validation failed for PF Challan.", ex, t, SylaTec.ExceptionHandler.ExceptionType.Unhandled);
				ErrorMsg = " failed to validate!";
				return false;
			}
		}

		/// <summary>
		/// Builds the PF challan table in two report-writer passes. The first selects employee and
		/// company identity fields for the month; the second fetches PF, pension, EDLI, admin and
		/// attendance amounts from the configured salary columns. The results are joined by
		/// employee code into one output row per employee.
		/// </summary>
		public DataTable GenratePFChallan(StandardFilters objStandardFilters, DraroTro.BO.Tax.PFChallan objPFChallan , bool chkArrOrSuppOnly , bool chkArrOnly , bool chkSuppOnly, ref string errMsg)
		{
			try
			{

				// The validation message comes from the shared ErrorMsg field, set by
				// ValidatePFChallan.
				if (!ValidatePFChallan(objPFChallan, chkArrOrSuppOnly))
				{
					errMsg = ErrorMsg;
					return null;
				}
				errMsg = string.Empty;
				StringBuilder sb = new StringBuilder();
				ReportWriterDB objReportWriterDB = new ReportWriterDB(mCompanyCode);
				ColumnSetupDB objColumnSetupDB = new ColumnSetupDB(mCompanyCode);
				Dictionary<string, string> dictGlobalLable = new Dictionary<string, string>();
				Dictionary<string, string> dictGrossWages = new Dictionary<string, string>();
				List<string> lstAccessTable = new List<string>();
				SpinePayCommon.BO.FilterAndFields objFilterAndFields = new SpinePayCommon.BO.FilterAndFields();
				SpinePayCommon.BO.ExtraFilterCondition objExtraFilterCondition = new SpinePayCommon.BO.ExtraFilterCondition();
				List<PageField> lstPageFields = null;
				List<PageField> lstPageFields2 = null;
				string conditions = string.Empty;
				DataTable dtable = null;
				string pfName = string.Empty;
				string pfEmployeePerAllowDed = string.Empty;
				string pfMinistrystMapName = string.Empty;
				string pfMinistryndMapName = string.Empty;
				string pfEDLISalName = string.Empty;
				string admChrgName = string.Empty;
				string pensionSalName = string.Empty;
				string pfEmployeerAllowDed = string.Empty;
				string pfEmpShareAllowDed = string.Empty;
				string pensionContAllowDed = string.Empty;
				DataTable outputDataTable = null;
				DataRow drOutput = null;
				List<ColumnSetup> lstcolumnSetup = null;
				// Column setup maps logical PF items to the actual salary column codes;
				// FirstOrDefault yields null for an item with no setup row.
				lstcolumnSetup = objColumnSetupDB.GetList(false);
				pfName = lstcolumnSetup.Where(a => a.SetupName == "P.F Column").Select(a => a.col_code).FirstOrDefault();
				pfEmployeerAllowDed = lstcolumnSetup.Where(a => a.SetupName == "PROV.FUND").Select(a => a.col_code).FirstOrDefault();
				pfEmpShareAllowDed = lstcolumnSetup.Where(a => a.SetupName == "VPF").Select(a => a.col_code).FirstOrDefault();
				pfEmployeePerAllowDed = lstcolumnSetup.Where(a => a.SetupName == "P.F Contribution").Select(a => a.col_code).FirstOrDefault();
				pensionContAllowDed = lstcolumnSetup.Where(a => a.SetupName == "Pension_Cont.").Select(a => a.col_code).FirstOrDefault();
				pfMinistrystMapName = lstcolumnSetup.Where(a => a.SetupName == "EDLI #21").Select(a => a.col_code).FirstOrDefault();
				pfMinistryndMapName = lstcolumnSetup.Where(a => a.SetupName == "EDLI #22").Select(a => a.col_code).FirstOrDefault();
				pfEDLISalName = lstcolumnSetup.Where(a => a.SetupName == "EDLI Sal.").Select(a => a.col_code).FirstOrDefault();
				pensionSalName = lstcolumnSetup.Where(a => a.SetupName == "Pension Sal.").Select(a => a.col_code).FirstOrDefault();
				admChrgName = lstcolumnSetup.Where(a => a.SetupName == "Admin.Charges").Select(a => a.col_code).FirstOrDefault();

				// The ".M" and ".S" suffixes are passed to GetPageFieldLstFrmDictionary with each
				// table name.
				dictGlobalLable.Add("emp_code", "empinfo.M");
				dictGlobalLable.Add("emp_name", "empinfo.M");
				dictGlobalLable.Add("husband_name", "empinfo.M");
				dictGlobalLable.Add("father_name", "empinfo.M");
				dictGlobalLable.Add("sex", "empinfo.M");
				dictGlobalLable.Add("marital_status", "empinfo.M");
				dictGlobalLable.Add("do_left", "empinfo.M");
				dictGlobalLable.Add("pf_empcode", "empinfo.M");
				dictGlobalLable.Add("do_join" , "empinfo.M");
				dictGlobalLable.Add("do_birth", "empinfo.M");
				dictGlobalLable.Add("empstatus", "empinfo.M");
				dictGlobalLable.Add("probdate", "empinfo.M");
				dictGlobalLable.Add("date_cm", "empinfo.M");
				dictGlobalLable.Add("pf_joindt", "empinfo.M");
				dictGlobalLable.Add("UANNO", "empuserlogin.M");
				dictGlobalLable.Add("com_name", "user_info.M");
				dictGlobalLable.Add("add1", "user_info.M");
				dictGlobalLable.Add("add2", "user_info.M");
				dictGlobalLable.Add("add3", "user_info.M");
				dictGlobalLable.Add("pin_code", "user_info.M");
				dictGlobalLable.Add("city", "user_info.M");
				dictGlobalLable.Add("PFGroupNo", "user_info.M");
				dictGlobalLable.Add("pf_no", "user_info.M");
				lstPageFields = objReportWriterDB.GetPageFieldLstFrmDictionary(dictGlobalLable);

				// With PfCheck set, employees are kept when the sum of employer PF, VPF, pension
				// contribution and the first EDLI column is non-zero; otherwise the employee
				// master's PF flag decides. The tables those columns live in are listed so the
				// report writer can include them in the query.
				if (objPFChallan.PfCheck)
				{
					lstAccessTable.Add(GetAllow_Ded_Var_TableName(pfEmployeerAllowDed));
					lstAccessTable.Add(GetAllow_Ded_Var_TableName(pfEmpShareAllowDed));
					lstAccessTable.Add(GetAllow_Ded_Var_TableName(pensionContAllowDed));
					lstAccessTable.Add(GetAllow_Ded_Var_TableName(pfMinistrystMapName));
					sb.Append(" AND (");
					sb.Append(GetAllow_Ded_Var_TableName(pfEmployeerAllowDed) + "." +pfEmployeerAllowDed);
					sb.Append(" + ");
					sb.Append(GetAllow_Ded_Var_TableName(pfEmpShareAllowDed ) + "." +pfEmpShareAllowDed);
					sb.Append(" + ");
					sb.Append(GetAllow_Ded_Var_TableName(pensionContAllowDed) + "." + pensionContAllowDed);
					sb.Append(" + ");
					sb.Append(GetAllow_Ded_Var_TableName(pfMinistrystMapName) + "." + pfMinistrystMapName);
					sb.Append(") <> 0 ");
				}
				else
				{
					sb.Append(" AND empinfo.pf_flag = 1 ");
				}

				// This compid clause is part of conditions, which the second pass reuses and
				// extends.
				if (objPFChallan.CompId > 0)
				{
					sb.Append(string.Format(" AND empinfo.compId = {0} ", objPFChallan.CompId));
				}

				conditions = sb.ToString();
				objExtraFilterCondition.FilterCondition = conditions;
				objExtraFilterCondition.lstFilterCondTables = lstAccessTable;

				objFilterAndFields.PageFieldList = lstPageFields;
				objFilterAndFields.Filters = objStandardFilters;
				objFilterAndFields.ExtraFilterCondition = objExtraFilterCondition;
				// The first pass reads actual (historical) master data for the single challan
				// month, with arrears and supplementary inclusion taken from the challan.
				objFilterAndFields.ReportFilters = new SpinePayCommon.BO.ReportFilters() { fromMnth_year = objPFChallan.forMnthYear, toMnth_year = objPFChallan.forMnthYear, BaseOnMasterActual = true, BaseOnMasterLatest = false ,
				ArrearsPaidIn = objPFChallan.checkArrears, Supplementary = objPFChallan.checkSupplementry};
				
				dtable = objReportWriterDB.GetReportWriterData(objFilterAndFields, objSpineUserIdentity, ref errMsg, false , false );
				// The output table exists only when the first pass found employees; otherwise null
				// is returned with "Employee record not found." unless the report writer already
				// set a message.
				if (dtable != null && dtable.Rows.Count > 0)
				{
					outputDataTable = new DataTable();
					outputDataTable.Columns.Add("UanNo", typeof(string));
					outputDataTable.Columns.Add("EmpName", typeof(string));
					// The gross-wage column appears only for a regular challan, or when the
					// arrears/supplementary flag is on but neither specific kind is chosen; the
					// same test guards every gross-wage step below.
					if (!chkArrOrSuppOnly || (!chkSuppOnly && !chkArrOnly))
					{
						outputDataTable.Columns.Add("GrossSalamt", typeof(Double));
					}
					outputDataTable.Columns.Add("PFSalamt", typeof(Double));
					outputDataTable.Columns.Add("PenSalamt", typeof(Double));
					outputDataTable.Columns.Add("EDLISalamt", typeof(Double));
					outputDataTable.Columns.Add("PFCodeamt", typeof(Double));
					outputDataTable.Columns.Add("PFPCCodeamt", typeof(Double));
					outputDataTable.Columns.Add("PFPFCodeamt", typeof(Double));
					outputDataTable.Columns.Add("LWP_day_absent", typeof(Double));
					// Setup column codes become dictionary keys. Two items mapped to the same
					// code, or an unmapped (null) item, make Add throw, and the catch returns that
					// exception's message.
					dictGlobalLable = new Dictionary<string, string>();
					dictGlobalLable.Add("emp_code", "empinfo.M");
					dictGlobalLable.Add("leave_wo_pay", "dayssal.S");
					dictGlobalLable.Add("day_absent", "dayssal.S");
					dictGlobalLable.Add(pfName, string.Concat(GetAllow_Ded_Var_TableName(pfName), ".S"));
					dictGlobalLable.Add(pfEmployeerAllowDed, string.Concat(GetAllow_Ded_Var_TableName(pfEmployeerAllowDed), ".S"));
					dictGlobalLable.Add(pfEmpShareAllowDed, string.Concat(GetAllow_Ded_Var_TableName(pfEmpShareAllowDed), ".S"));
					dictGlobalLable.Add(pfEmployeePerAllowDed, string.Concat(GetAllow_Ded_Var_TableName(pfEmployeePerAllowDed), ".S"));
					dictGlobalLable.Add(pensionContAllowDed, string.Concat(GetAllow_Ded_Var_TableName(pensionContAllowDed), ".S"));
					dictGlobalLable.Add(pfMinistrystMapName, string.Concat(GetAllow_Ded_Var_TableName(pfMinistrystMapName), ".S"));
					dictGlobalLable.Add(pfMinistryndMapName, string.Concat(GetAllow_Ded_Var_TableName(pfMinistryndMapName), ".S"));
					dictGlobalLable.Add(pfEDLISalName, string.Concat(GetAllow_Ded_Var_TableName(pfEDLISalName), ".S"));
					dictGlobalLable.Add(pensionSalName, string.Concat(GetAllow_Ded_Var_TableName(pensionSalName), ".S"));
					dictGlobalLable.Add(admChrgName, string.Concat(GetAllow_Ded_Var_TableName(admChrgName), ".S"));

					lstPageFields = objReportWriterDB.GetPageFieldLstFrmDictionary(dictGlobalLable);

					// The gross-wage field is relabelled "GrossSalCode" so its value can be read
					// by a fixed name in the join loop.
					if (!chkArrOrSuppOnly || (!chkSuppOnly && !chkArrOnly))
					{
						dictGrossWages.Add(objPFChallan.GrossSalCode, string.Concat(GetAllow_Ded_Var_TableName(objPFChallan.GrossSalCode), ".S"));
						lstPageFields2 = objReportWriterDB.GetPageFieldLstFrmDictionary(dictGrossWages);
						lstPageFields2 = lstPageFields2.Where(x => x.FieldName == objPFChallan.GrossSalCode)
										  .Select(x =>
										  {
											  x.FieldCaption = "GrossSalCode";
											  return x;
										  }).ToList();
						lstPageFields.AddRange(lstPageFields2);
					}
					
					objFilterAndFields.PageFieldList = lstPageFields;
					// The second pass switches to inclusive amounts and turns off
					// arrears-adjustment and supplementary full-and-final data.
					objFilterAndFields.ReportFilters.InclusiveAmt = true;
					objFilterAndFields.ReportFilters.ExclusiveAmt = false;
					objFilterAndFields.ReportFilters.ArrearsPaidIn = objPFChallan.checkArrears;
					objFilterAndFields.ReportFilters.ArrearsAdjustIn = false;
					objFilterAndFields.ReportFilters.Supplementary = objPFChallan.checkSupplementry ;
					objFilterAndFields.ReportFilters.SupplementaryFnF = false;
					// When not working from processed data, the flags ask the report writer for
					// arrears and supplementary payslip data as payslip type 1.
					if (!objPFChallan.checkProcess)
					{
						objFilterAndFields.ReportFilters.GetSupplementaryPayslipData = objPFChallan.checkSupplementry ;
						objFilterAndFields.ReportFilters.GetArrearsPayslipData = objPFChallan.checkArrears ;
						objFilterAndFields.ReportFilters.PayslipType = 1;
					}
					
					// The extra condition here is the same object built for the first pass, so
					// these appends extend the earlier text, including a second copy of the compid
					// clause.
					if (objFilterAndFields.ReportFilters.ArrearsPaidIn == true)
					{

						int mnth_year = objFilterAndFields.ReportFilters.fromMnth_year;
						objFilterAndFields.ExtraFilterCondition.FilterCondition = objFilterAndFields.ExtraFilterCondition.FilterCondition + "  ";
							
						if (objPFChallan.CompId > 0)
						{
							objFilterAndFields.ExtraFilterCondition.FilterCondition += string.Format(" AND empinfo.compid = {0} ", objPFChallan.CompId);
						}

						// Adds, through an OR clause, attendance rows of type 'A' whose paid-in
						// month equals the challan month; the same month is used for both bounds.
						objFilterAndFields.ExtraFilterCondition.FilterCondition += string.Format(" or (DAYSSAL.SupType = 'A' AND DAYSSAL.paidin >={0} AND DAYSSAL.paidin <= {1}) ", mnth_year, mnth_year);
					}
					else
					{
						objFilterAndFields.ExtraFilterCondition.FilterCondition = objFilterAndFields.ExtraFilterCondition.FilterCondition + " ";

						if (objPFChallan.CompId > 0)
						{
							objFilterAndFields.ExtraFilterCondition.FilterCondition += string.Format(" AND empinfo.compid = {0} ", objPFChallan.CompId);
						}
					}
					// The report writer may leave a message in errMsg; it is replaced below only
					// when it is empty.
					DataTable outputDataTable2 = objReportWriterDB.GetReportWriterData(objFilterAndFields, objSpineUserIdentity, ref errMsg, false, false);
					if (outputDataTable2 != null && outputDataTable2.Rows.Count > 0)
					{
						foreach (DataRow dr in dtable.Rows)
						{
							// Employees present in the first pass but missing from the second are
							// skipped, so the output holds only employees found by both queries.
							DataRow drTemp = outputDataTable2.AsEnumerable().Where(x => Convert.ToInt32(x["emp_code"]) == Convert.ToInt32(dr["emp_code"])).FirstOrDefault();
							if (drTemp != null)
							{
								drOutput = outputDataTable.NewRow();
								drOutput["UanNo"] = Convert.ToString( dr["UanNo"]);
								drOutput["EmpName"] = Convert.ToString(dr["emp_name"]).ToUpper();
								if (!chkArrOrSuppOnly || (!chkSuppOnly && !chkArrOnly))
								{
									drOutput["GrossSalamt"] = Conversion.Val(Convert.ToString(drTemp["GrossSalCode"]));
								}
								drOutput["PFSalamt"] = Conversion.Val(Convert.ToString(drTemp[pfName]));
								drOutput["PenSalamt"] = Conversion.Val(Convert.ToString(drTemp[pensionSalName]));
								drOutput["EDLISalamt"] = Conversion.Val(Convert.ToString(drTemp[pfEDLISalName]));
								// The employer PF amount is the sum of the two configured columns.
								// For example, 1800 and 200 give 2000.
								drOutput["PFCodeamt"] = Conversion.Val(Convert.ToString(drTemp[pfEmployeerAllowDed])) + Conversion.Val(Convert.ToString(drTemp[pfEmpShareAllowDed]));
								drOutput["PFPCCodeamt"] = Conversion.Val(Convert.ToString(drTemp[pensionContAllowDed]));
								drOutput["PFPFCodeamt"] = Conversion.Val(Convert.ToString(drTemp[pfEmployeePerAllowDed]));
								// LWP_day_absent adds leave-without-pay and absent days, then
								// rounds to zero decimals with RoundOff; 1.5 and 2 give 3.5 before
								// rounding.
								drOutput["LWP_day_absent"] = SylaTec.CommonFunctions.RoundOff(Conversion.Val(Convert.ToString(drTemp["leave_wo_pay"])) + Conversion.Val(Convert.ToString(drTemp["day_absent"])), 0);
								outputDataTable.Rows.Add(drOutput);
							}
						}
					}
					else
					{
						if (errMsg == string.Empty)
							errMsg = "Employee record not found.";
					}

				}
				else
				{   if (errMsg == string.Empty)
						errMsg = "Employee record not found.";
				}
				return outputDataTable;
			}
			catch (Exception ex)
			{
				errMsg = ex.Message;
				Type t = Type.GetType(MYNAMESPACE);
				SylaTec.ExceptionHandler.ExceptionLog("Failed to Genrate PF Challan ", ex, t, SylaTec.ExceptionHandler.ExceptionType.Unhandled);
				return null;

			}
		}

		/// <summary>
		/// Maps a salary column code to its table by first letter, ignoring case: "a…" or
		/// "new_basic" give AllowSal, "d…" DedSal, "v…" VarSal. For example, "v12" gives "VarSal".
		/// Any other code gives an empty string, and a null code throws.
		/// </summary>
		private string GetAllow_Ded_Var_TableName(string value)
		{
			string valueReturn = string.Empty;
			if (value.ToLower().StartsWith("a") || value.ToLower() == "new_basic")
			{
				valueReturn = "AllowSal";
			}
			if (value.ToLower().StartsWith("d"))
			{
				valueReturn = "DedSal";
			}
			if (value.ToLower().StartsWith("v"))
			{
				valueReturn = "VarSal";
			}
			return valueReturn;
		}


		/// <summary>
		/// Validates and saves one payslip note, then writes a user-log entry. It returns "" on
		/// success, otherwise an error text: ErrorMsg when set, or the generic save error.
		/// </summary>
		public string SavePayslipNotes(DraroTro.BO.Salary.Atten1_Notes obj,List<PageField> lstPageField, bool isImport = false)
		{
			try
			{
				retVal = 0;
				bool isSaveLog = false;
				string PaySlipNotes = string.Empty;
				// A null field list means a direct call; the note page definition is loaded so
				// captions and mandatory flags are available. ImportNoteData passes its own list
				// to avoid reloading it per row.
				if (lstPageField == null)
				{
					objPageFieldManager = new SpinePayCommon.BLL.PageFieldManager(objSpineUserIdentity);
					lstPageField = objPageFieldManager.GetList("atten1", false, false);
				}
				if (ValidateData(obj, lstPageField))
				{
					
					retVal = objSalarySlipDB.SavePayslipNotes(obj, ref isSaveLog);
				}
				if (retVal >= 1)
				{
					UserLog objUserLog = new UserLog();

					// Log action: 7 for an import, otherwise 1 when the data layer reports a new
					// note and 2 when it reports an edit, as signalled through isSaveLog.
					objUserLog.ActionId = isImport == true ? (Byte)7 : isSaveLog == false ? (Byte)1 : (Byte)2;
					if (obj.NoteType == "M")
					{
						SpinePayCommon.DAL.UserPageDB objUserPageDB = new SpinePayCommon.DAL.UserPageDB(mCompanyCode);
						objUserLog.ModuleId = objUserPageDB.GetPageHeader("month_payslip");
					}
					else if (obj.NoteType == "S")
					{
						objUserLog.ModuleId = "Supplementary Payslip";
					}
					else if (obj.NoteType == "A")
					{
						objUserLog.ModuleId = "Arrear Payslip";
					}
					// The log remark pairs captions with values, for example "<code caption> -
					// E01, <month caption> - 5".
					PaySlipNotes = string.Format("{0} - {1}, {2} - {3}",FieldCaption(lstPageField, "emp_t_code"), obj.emp_t_code, FieldCaption(lstPageField, "mnth_year"), obj.mnth_year);
					AddLog(objUserLog, PaySlipNotes);
					return "";
				}
				else
				{
					// ErrorMsg is not cleared at the start of this method, so a message left by an
					// earlier call on the same instance is returned here when the save fails.
					if (ErrorMsg == string.Empty)
						return SylaTec.Properties.Resources.SaveError;
					else
						return ErrorMsg;
				}
			}
			catch (Exception ex)
			{
				Type t = Type.GetType(MYNAMESPACE);
				SylaTec.ExceptionHandler.ExceptionLog("Can not save atten note master ", ex, t, SylaTec.ExceptionHandler.ExceptionType.Unhandled);
				return SylaTec.Properties.Resources.SaveError;
			}
		}

		/// <summary>
		/// Checks a note against fixed rules, then against the page's user-defined mandatory
		/// fields, writing any failure into ErrorMsg. A null field list fails immediately with the
		/// generic validation message.
		/// </summary>
		private bool ValidateData(DraroTro.BO.Salary.Atten1_Notes obj,List<PageField> lstPageField)
		{
			bool functionReturnValue = true;

			try{

				functionReturnValue = true;
				if (lstPageField != null )
				{
					// The note text is checked with a maximum length of 255.
					if (!SylaTec.Validate.InputString(obj.Notes, ref ErrorMsg, false, true, true, 255))
					{
						functionReturnValue = false;
						ErrorMsg = FieldCaption(lstPageField, "Notes") + ErrorMsg;
					}
					else if (!SylaTec.Validate.InputInteger(obj.emp_code, ref ErrorMsg, true, true, 0, 999999999))
					{
						// A zero or negative employee code or month reports "cannot be blank"; any
						// other rejection keeps the validator's own message.
						functionReturnValue = false;
						ErrorMsg = FieldCaption(lstPageField, "emp_code") + (obj.emp_code <= 0 ? SylaTec.Properties.Resources.CannotBeBlank : ErrorMsg);
					}
					else if (!SylaTec.Validate.InputInteger(obj.mnth_year, ref ErrorMsg, true, true, 0, 999999999))
					{
						functionReturnValue = false;
						ErrorMsg = FieldCaption(lstPageField, "mnth_year") + (obj.mnth_year <= 0 ? SylaTec.Properties.Resources.CannotBeBlank : ErrorMsg);
					}    

					// The mandatory pass only runs when the fixed checks passed. It keeps fields
					// flagged mandatory whose FieldName equals one of the three listed names.
					if (functionReturnValue)
					{
						List<String> lstAlreadyValidated = new List<string> { "Note", "Code", "Month Year" };
						List<SpinePayCommon.BO.PageField > lstMendatoryFields = lstPageField.Where(a => a.IsMendatory == 1 && lstAlreadyValidated.Exists(b => b.Equals(a.FieldName))).ToList();
						if (lstMendatoryFields != null)
						{
							foreach ( SpinePayCommon.BO.PageField pf in lstMendatoryFields )
							{
								// Each field is read from the note object by reflection. A field
								// name with no matching property is skipped, and the first failure
								// stops the loop.
								Type typeProperty = obj.GetType().GetProperty(pf.FieldName)?.PropertyType;
								if (typeProperty != null)
								{
									object propertyValue = obj.GetType().GetProperty(pf.FieldName).GetValue(obj);

									functionReturnValue = SylaTec.Validate.UserDefinedMandatory(pf.FieldCaption, typeProperty, propertyValue, ref ErrorMsg);
									if(!functionReturnValue)
									{
										break;
									}

								}
							}
						}
					}

				}
				else
				{
					functionReturnValue = false;
					ErrorMsg = SylaTec.Properties.Resources.ValidateError;
				}
				return functionReturnValue;

			}
			catch (Exception ex)
				{
				Type t = Type.GetType(MYNAMESPACE);
				SylaTec.ExceptionHandler.ExceptionLog("Can not Validate atten note master ", ex, t, SylaTec.ExceptionHandler.ExceptionType.Unhandled);
				ErrorMsg = SylaTec.Properties.Resources.ValidateError;
				return false;
			}
		}



		/// <summary>
		/// Returns the page's caption for a field, with "" passed as the last argument to the
		/// shared lookup.
		/// </summary>
		private string FieldCaption(List<PageField> lstPageField, string FieldName)
		{
			return SpinePayCommon.BLL.PageFieldManager.FieldCaption(lstPageField, FieldName, "");
		}

		
		/// <summary>
		/// Imports payslip notes from a tab-delimited file (path containing ".txt") or a
		/// comma-delimited file. It checks the header against the note page's captions, resolves
		/// each row's employee code and month, and saves rows one by one through SavePayslipNotes.
		/// It returns "" on success or the first error; rows saved before an error stay saved.
		/// </summary>
		public string ImportNoteData(string FileWithPath, string NoteType)
		{
			int intHdrRec = 0;
			int intRow = 0;
			try
			{
				bool isValidData = true;
				List<PageField> lstPageField = null;
				PageField pf = null;
				DraroTro.BLL.EmployeeManager objEmployeeManager = new DraroTro.BLL.EmployeeManager(objSpineUserIdentity);
				SpinePayCommon.BLL.PageFieldManager objPageFieldManager = new SpinePayCommon.BLL.PageFieldManager(objSpineUserIdentity);
				List<string> lstTables = new List<string>();
				string codeFieldName = string.Empty;
				string monthYearFieldName = string.Empty;
				string notesFieldName = string.Empty;
				int mnth_year = 0;

				Dictionary<String, String> dicCashCaption = new Dictionary<string, string>
				{
					{ "emp_code", "empinfo" },
					{ "emp_t_code", "empinfo" },
				};
				// Loads every employee's internal and display codes once so each row's code can be
				// resolved in memory.
				DataTable dtblEmp = objEmployeeManager.GetList(null, dicCashCaption, 0);
				lstPageField = objPageFieldManager.GetList("atten1", true, true);
				// The internal employee code is filled from the lookup, not the file, so it is
				// removed from the required columns.
				lstPageField = lstPageField.Where(x => x.FieldName != "emp_code").ToList<PageField>();

				// Missing code, month or notes fields in the page definition make FieldCaption
				// throw here, and the catch returns the generic save error.
				codeFieldName = lstPageField.Where(a => a.FieldName.ToLower() == "emp_t_code".ToLower()).FirstOrDefault().FieldCaption;
				monthYearFieldName = lstPageField.Where(a => a.FieldName.ToLower() == "mnth_year".ToLower()).FirstOrDefault().FieldCaption;
				notesFieldName = lstPageField.Where(a => a.FieldName.ToLower() == "notes".ToLower()).FirstOrDefault().FieldCaption;


				if (lstPageField == null)
				{
					ErrorMsg = "Error in importing data.";
				}
				else
				{
					using (System.IO.StreamReader CurrFile = new System.IO.StreamReader(FileWithPath))
					{
						char reportDelimeterType = default(char);
						// Any path containing ".txt" anywhere is read as tab-separated; everything
						// else is read as comma-separated.
						if (FileWithPath.Contains(".txt"))
							reportDelimeterType = '\t';
						else
							reportDelimeterType = ',';
						string Line = CurrFile.ReadLine();
						if (!string.IsNullOrEmpty(Line))
						{
							intHdrRec = intHdrRec + 1;
							string[] fileHeaderColumns = Line.Split(reportDelimeterType);
							// Every page field caption must appear in the header (trimmed,
							// ignoring case); the first missing one stops the import.
							foreach (SpinePayCommon.BO.PageField cName in lstPageField)
							{
								if (fileHeaderColumns.Where(a => a.ToLower().Trim() == cName.FieldCaption.ToLower()).Count() <= 0)
								{
									ErrorMsg = "'" + cName.FieldCaption + "' column is not present. Please refer the name in given table.";
									isValidData = false;
									break;
								}
							}
							if (isValidData)
							{
								// Every header column must also map to a page field; lstTables
								// records the field names in file column order, which the row loop
								// relies on.
								foreach (string data in fileHeaderColumns)
								{
									pf = null;
									pf = lstPageField.Where(a => a.FieldCaption.ToLower().Trim() == data.ToLower().Trim()).FirstOrDefault();
									if (pf != null)
									{
										lstTables.Add(pf.FieldName);
									}
									else
									{

										isValidData = false;
										ErrorMsg = "Column '" + data + "' is an invalid column. Please refer the name in given table.";
										break;
									}
								}

							}
							if (isValidData)
							{
								if (!(CurrFile.EndOfStream))
								{
									
									DraroTro.BO.Salary.Atten1_Notes objAtten = new DraroTro.BO.Salary.Atten1_Notes();
									while (!(CurrFile.EndOfStream))
									{
										isValidData = true;
										objAtten = new DraroTro.BO.Salary.Atten1_Notes();
										intHdrRec = intHdrRec + 1;
										Line = CurrFile.ReadLine();
										// The row is split into at most as many parts as there are
										// header columns, so extra delimiters stay in the last
										// column. With a Code, Month Year, Notes header,
										// "E01,5,late, see memo" keeps the notes as "late, see
										// memo".
										fileHeaderColumns = Line.Split(new char[] { reportDelimeterType }, lstTables.Count);
										intRow = 0;
										// A message left in ErrorMsg by the previous row stops the
										// loop before this row is processed.
										if (ErrorMsg != string.Empty)
											break;
										// Rows with a single part, or with every part blank, are
										// skipped silently.
										if (fileHeaderColumns.Length > 1 && fileHeaderColumns.Any(a => !a.Trim().Equals("")))
										{
											// A row needs at least one fewer part than the page
											// has fields; for three fields, two parts pass and one
											// fails.
											if (fileHeaderColumns.Length < lstPageField.Count - 1)
											{
												ErrorMsg = string.Format("Record missing at line no. {0}.", intHdrRec);
												isValidData = false;
												break;
											}
											foreach (string data in fileHeaderColumns)
											{
												if (lstTables[intRow].ToLower() == "emp_t_code")
												{
													if (data.Trim() != "")
													{
														// Display codes match ignoring case; the stored code
														// and display text come from the employee list, not
														// from the file.
														DataRow drEmp = dtblEmp?.AsEnumerable().Where(a => Convert.ToString(a["emp_t_code"]).ToLower() == data.ToLower()).FirstOrDefault();
														if (drEmp != null)
														{
															objAtten.emp_code = Convert.ToInt32(Conversion.Val(Convert.ToString(drEmp["emp_code"])));
															objAtten.emp_t_code = Convert.ToString(drEmp["emp_t_code"]);
														}
														else
														{
															ErrorMsg = string.Format("{0} is incorrect at line no. {1}.", codeFieldName, intHdrRec);
															isValidData = false;
															break;
														}
													}

												}
												else if (lstTables[intRow].ToLower() == "mnth_year")
												{
													if (data.Trim() != "")
													{
														// The month must parse as an integer from 0 to
														// 999999; a blank month leaves the note's month
														// unset.
														if (int.TryParse(data, out mnth_year))
														{
															if (mnth_year < 0 || mnth_year > 999999)
															{
																isValidData = false;
																ErrorMsg = string.Format("{0} should be between {1} to {2} at line number {3}.", monthYearFieldName, 0, 999999, intHdrRec);
																break;
															}
															objAtten.mnth_year = mnth_year;
														}
														else
														{
															isValidData = false;
															ErrorMsg = string.Format("{0} should be number at line number {1}.", monthYearFieldName, intHdrRec);
															break;
														}
													}

												}
												else if (lstTables[intRow].ToLower() == "notes")
												{
													// Notes text is stored as read, with no trimming.
													objAtten.Notes = Convert.ToString(data ?? "");
												}

												intRow = intRow + 1;
											}

											if (isValidData)
											{
												objAtten.NoteType = NoteType;
												// Each valid row is saved immediately with the
												// import flag, so it is logged as imported.
												ErrorMsg = SavePayslipNotes(objAtten, lstPageField, true);
												if (ErrorMsg != string.Empty)
												{
													ErrorMsg = string.Format("Error in importing data at lie no {0},{1}.", intHdrRec, ErrorMsg);
													break;
												}
											}

										}

										if (!isValidData)
											break;
									}
								}
							}
						}
					}
				}
				// An empty string means every row was saved, or the file held no data rows.
				return ErrorMsg;
			}

			catch (Exception ex)
			{
				Type t = Type.GetType(MYNAMESPACE);
				SylaTec.ExceptionHandler.ExceptionLog("Can not import atten note master", ex, t, SylaTec.ExceptionHandler.ExceptionType.Unhandled);
				return ErrorMsg = SylaTec.Properties.Resources.SaveError;
			}

		}

		/// <summary>
		/// Stamps the user and current time on the log entry and builds the remark from the module
		/// and action. Actions 1, 2, 7 and 3 read added, edited, imported and deleted; any other
		/// action keeps the existing Remarks. It returns true only when the log manager's Save
		/// returns an empty string.
		/// </summary>
		private bool AddLog(UserLog objUserLog, string pRemark)
		{

			objUserLog.UserId = objSpineUserIdentity.UserId;
			objUserLog.EntryTime = DateTime.Now;
			objUserLog.ActionId = objUserLog.ActionId;
			if (objUserLog.ActionId == 1)
			{
				objUserLog.Remarks = objUserLog.ModuleId + " note added : " + pRemark;
			}
			else if (objUserLog.ActionId == 2)
			{
				objUserLog.Remarks = objUserLog.ModuleId + " note edited : " + pRemark;
			}
			else if (objUserLog.ActionId == 7)
			{
				objUserLog.Remarks = objUserLog.ModuleId + " note imported : " + pRemark;
			}
			else if (objUserLog.ActionId == 3)
			{
				objUserLog.Remarks = objUserLog.ModuleId + " note deleted : " + pRemark;
			}
			UserLogManager objUserLogManager = new UserLogManager(objSpineUserIdentity);
			if (objUserLogManager.Save(objUserLog) == string.Empty)
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Deletes a payslip note only if it exists, then logs the deletion under the module that
		/// matches the note type. It returns "" on success or a user-facing message; the outcome of
		/// the log write does not change the result.
		/// </summary>
		public string DeleteNote(DraroTro.BO.Salary.Atten1_Notes obj)
		{
			try
			{
				// The existence check gives "Note not available." instead of a delete that affects
				// nothing.
				if (objSalarySlipDB.IsNotesExists(obj))
				{
					if (objSalarySlipDB.DeleteNote(obj) > 0)
					{
						UserLog objUserLog = new UserLog();
						objUserLog.ActionId = 3;
						if (obj.NoteType == "M")
						{
							SpinePayCommon.DAL.UserPageDB objUserPageDB = new SpinePayCommon.DAL.UserPageDB(mCompanyCode);
							objUserLog.ModuleId = objUserPageDB.GetPageHeader("month_payslip");
						}
						else if (obj.NoteType == "S")
						{
							objUserLog.ModuleId = "Supplementary Payslip";
						}
						else if (obj.NoteType == "A")
						{
							objUserLog.ModuleId = "Arrear Payslip";
						}
						// Page captions are loaded only to build the log remark.
						objPageFieldManager = new SpinePayCommon.BLL.PageFieldManager(objSpineUserIdentity);
						List<PageField> lstPageField = objPageFieldManager.GetList("atten1", false, false);
						string PaySlipNotes = string.Format("{0} - {1}, {2} - {3}", FieldCaption(lstPageField,"emp_t_code"),obj.emp_t_code, FieldCaption(lstPageField,"mnth_year"), obj.mnth_year);
						AddLog(objUserLog, PaySlipNotes);
					}
					else
					{
						return "Some error occured while deleting payslip note.";
					}

					return "";
				}
				else
				{
					return "Note not available.";
				}
			}
			catch (Exception ex)
			{
				Type t = Type.GetType(MYNAMESPACE);
				SylaTec.ExceptionHandler.ExceptionLog("Can not delete atten note master", ex, t, SylaTec.ExceptionHandler.ExceptionType.Unhandled);
				return "Something Went wrong.";
			}

		}

		public Dictionary<PaySlipFilter, List<MacroTemplate>> GetSalarySlipDataNew(FilterAndFields objFilterAndFields, SpineUserIdentity objSpineUserIdentity, List<MacroTemplate> lstMacro, List<PaySlipFilter> lstPaySlipFilter, ref string errMsg, bool isNewReport)
		{
			try
			{
				// A null macro list or a macro with a null name throws here, which the catch turns
				// into a null result.
				if (objFilterAndFields.ReportFilters.shwMonthWisePaySlip && lstMacro.Where(a => a.MacroName.ToLower() == "@@monthlyallearnings") != null && lstMacro.Where(a => a.MacroName.ToLower() == "@@monthlyallearnings").Count() > 0)
				{
					objFilterAndFields.ReportFilters.shwMonthWisePaySlip = true;
					return objSalarySlipDB.GetSalarySlipDataMonthWiseNew(objFilterAndFields, objSpineUserIdentity, lstMacro, lstPaySlipFilter, ref errMsg, isNewReport);
				}
				objFilterAndFields.ReportFilters.shwMonthWisePaySlip = false;
				return objSalarySlipDB.GetSalarySlipDataNew(objFilterAndFields, objSpineUserIdentity, lstMacro, lstPaySlipFilter,ref errMsg, isNewReport);

			}
			catch (Exception ex)
			{
				Type t = Type.GetType(MYNAMESPACE);
				SylaTec.ExceptionHandler.ExceptionLog("can not save employee master.", ex, t, SylaTec.ExceptionHandler.ExceptionType.Unhandled);
				return null;
			}
		}

		/// <summary>
		/// Pass-through to the data layer's process-status query for a month range; it returns null
		/// after logging on failure.
		/// </summary>
		public List<PaySlipFilter> GetEmployeesListByProcessStatus(int fromMnth_year, int toMnth_year, int processStatus, bool isPaySlipDeleted, ref string errMsg)
		{
			try
			{
				return objSalarySlipDB.GetEmployeesListByProcessStatus(fromMnth_year, toMnth_year, processStatus, isPaySlipDeleted, ref errMsg);
			}
			catch (Exception ex)
			{
				Type t = Type.GetType(MYNAMESPACE);
				SylaTec.ExceptionHandler.ExceptionLog("Cannot fetch Salaried Employees List By Process Status.", ex, t, SylaTec.ExceptionHandler.ExceptionType.Unhandled);
				return null;
			}
		}
	}
}
