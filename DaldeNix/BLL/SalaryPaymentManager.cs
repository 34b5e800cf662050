/*
 * Manages salary payment batches for one company: it lists, locks, approves, deletes and saves
 * batches, builds the employee rows a new batch would pay, reloads a saved batch with its
 * already-paid totals, writes bank upload files and produces a grouped payment report. The
 * constructor decrypts the user's company code once, and every database helper built later uses
 * that code, while several methods replace the shared SalaryPaymentDB field with a fresh instance.
 * LoadAddEmployees and GetEmployeesDetail both read each employee's amount through the report
 * writer, then match it with bank rows and earlier payment rows by emp_code. Save runs
 * ValidateData first, which leaves its message in the ErrorMsg field for Save to return, and
 * successful changes are recorded through AddLog.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;

using DraroTro.BO.Salary;
using SpinePayCommon.BO;
using DraroTro.DAL.EmployeeInfo;
using DraroTro.DAL;
using DraroTro.BO;
using SpinePayCommon.DAL;

using SpinePayCommon.BLL;

using DraroTro.BLL;
using DraroTro.BLL.EmployeeInfo;

using DaldeNix.DAL;
using DaldeNix.DAL.ReportWriter;

using SylaTec;
using static SpinePayCommon.BO.UserLog;
using Microsoft.VisualBasic;
using static Microsoft.VisualBasic.Conversion;

namespace DaldeNix.BLL
{
    /// <summary>
    /// Methods returning a string use an empty string for success and a message text for failure;
    /// list methods return null when an exception was caught.
    /// </summary>
    public class SalaryPaymentManager
    {
        private const string MYNAMESPACE = "DaldeNix.BLL";
        /// <summary>
        /// Public and static, so its value is shared by every instance in the process.
        /// </summary>
        public static string MODULENAME = "Salary Payment Master";
        /// <summary>
        /// Created in the constructor, then reassigned in LoadAddEmployees, GetEmployeesDetail and
        /// Save, so later calls on the same manager use the newest instance.
        /// </summary>
        private SalaryPaymentDB objSalaryPaymentDB = null;
        private SpineUserIdentity objSpineUserIdentity = null;
        /// <summary>
        /// Written by ValidateData and read by Save after a failed validation; it is not cleared
        /// between calls, so it keeps the last message this instance produced.
        /// </summary>
        private string ErrorMsg = "";
        /// <summary>
        /// Shared result code for Delete, IsLock, IsLockExist and Save; ApproveRejectBatch,
        /// GenerateFiles and ValidateData declare their own local bool named retVal that hides it.
        /// </summary>
        private int retVal = 0;
        private string mCompanyCode = string.Empty;


        /// <summary>
        /// Decrypts the identity's company code once and passes the decrypted value to every
        /// data-access object this manager creates; the identity is also kept for user id lookups
        /// and for passing to other managers.
        /// </summary>
        public SalaryPaymentManager(SpineUserIdentity objSpineUserIdentity)
        {
            this.objSpineUserIdentity = objSpineUserIdentity;
            mCompanyCode = GlobalFunctions.SpineDecrypt(GlobalFunctions.getHashKey(GlobalFunctions._DOTNETCOSNT), objSpineUserIdentity.CompanyCode);
            objSalaryPaymentDB = new SalaryPaymentDB(mCompanyCode);
        }

        /// <summary>
        /// Passes the type and authorization filters through to the data layer together with the
        /// current identity; on an exception it logs the error and returns null rather than an
        /// empty list.
        /// </summary>
        public List<PaymentMast> GetList(string type = "", string authType = "All")
        {
            try
            {
                List<PaymentMast> objList = null;
                objList = objSalaryPaymentDB.GetList(objSpineUserIdentity, type, authType);
                return objList;
            }
            catch (Exception ex)
            {
                Type t = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch Payment Mast list.", ex, t, ExceptionHandler.ExceptionType.DAL);
                return null;
            }
        }

        /// <summary>
        /// Returns an empty string when at least one row was deleted and writes a Delete audit
        /// entry only in that case; zero affected rows or an exception both return the resource
        /// delete-error text.
        /// </summary>
        public string Delete(PaymentMast objPaymentMast)
        {
            try
            {
                retVal = objSalaryPaymentDB.Delete(objPaymentMast);
                if (retVal >= 1)
                {
                    AddLog(UserLogMode.Delete, objPaymentMast);
                    return "";
                }
                return SylaTec.Properties.Resources.DeleteError;
            }
            catch (Exception ex)
            {
                Type t = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot delete Payment Mast master.", ex, t, ExceptionHandler.ExceptionType.DAL);
                return SylaTec.Properties.Resources.DeleteError;
            }
        }

        /// <summary>
        /// Stamps the current user as the locker before the data call, so the stored lock records
        /// who locked the batch.
        /// </summary>
        public string IsLock(PaymentMast objPaymentMast)
        {
            try
            {
                objPaymentMast.Lock_UserId = objSpineUserIdentity.UserId;
                retVal = objSalaryPaymentDB.IsLock(objPaymentMast);
                if (retVal >= 1)
                {
                    // Logged as Modify with the lock flag, so AddLog writes the "record locked"
                    // remark instead of "record edited".
                    AddLog(UserLogMode.Modify, objPaymentMast, true);
                    return "";
                }
                return "Batch is not locked";
            }
            catch (Exception ex)
            {
                Type t = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot lock Payment Mast master.", ex, t, ExceptionHandler.ExceptionType.DAL);
                return SylaTec.Properties.Resources.DeleteError;
            }
        }

        /// <summary>
        /// True only when the data layer returns a count above zero for the batch; a failing query
        /// is logged and reported as false, the same as "not locked".
        /// </summary>
        public bool IsLockExist(int BatchId)
        {
            try
            {
                retVal = objSalaryPaymentDB.IsLockExist(BatchId);
                if (retVal > 0)
                {
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                Type t = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("fetch lock Payment Mast master.", ex, t, ExceptionHandler.ExceptionType.DAL);
                return false;
            }
        }

        /// <summary>
        /// Builds the rows a new payment batch would pay for one month in three passes: a
        /// report-writer query for each employee's amount under the chosen salary head, a second
        /// query for bank details filtered by account base type, and a read of earlier payments for
        /// the same employees. Rows whose bank detail is missing, or whose pay amount is zero or
        /// less, become warning lines. Returns null when the first query finds nobody or when any
        /// exception occurs.
        /// </summary>
        public List<PaymentDetail> LoadAddEmployees(GenerateStatement objGenerateStatement, SingleSelection objSingleSelection, bool isPayable, string filePath, string ErrorLogfileName, ref string errMsg, ref string WarnMsg)
        {
            try
            {
                DataTable dt = null, dtBank = null;
                errMsg = string.Empty;
                List<PaymentDetail> objPaymentDetailList = null, objPaymentDetailBAL = null;
                PaymentDetail objPaymentDetail = null;
                SalaryMonth objSalaryMonth = null;
                StringBuilder stringBuilder = new StringBuilder();
                ReportWriterDB objReportWriterDB = new ReportWriterDB(mCompanyCode);
                SalaryMonthDB objSalaryMonthDB = new SalaryMonthDB(mCompanyCode);
                List<PageField> constPageFieldList = null;
                AppSetUpManager objAppSetUpManager = new AppSetUpManager(objSpineUserIdentity);
                BankDetailManager objBankDetailManager = new BankDetailManager(objSpineUserIdentity);
                var accBaseList = objBankDetailManager.GetAccBaseList();
                PaymentMast objPaymentMast = null;
                // The setup value is read with Val and converted to bool, so "1" gives true, "0"
                // gives false, and a missing setting (null, replaced by "") gives Val("") = 0 and
                // therefore false.
                bool BalanceAmountConsider = Convert.ToBoolean(Val(objAppSetUpManager.GetItem("Process", "ShwBalAmtPayment")?.SetupValue ?? ""));
                // The three built-in heads that map to fixed salary columns; any other head is
                // treated as a variable-salary column code.
                List<string> lstSalary = new List<string>() { "Net Paid", "Net Salary", "Non Salary" };
                string SalaryType = string.Empty;

                // For a payable run the caller's SalaryType becomes the head and is also written
                // back to the caller's PaymentSalaryHead; otherwise the head already set in
                // PaymentSalaryHead is used.
                if (isPayable)
                {
                    SalaryType = objGenerateStatement.SalaryType;
                    objGenerateStatement.PaymentSalaryHead = SalaryType;
                }
                else
                {
                    var objAppSetUp = objAppSetUpManager.GetList("Process", false);
                    SalaryType = objGenerateStatement.PaymentSalaryHead;
                }

                // The first field list holds the internal code, name and display code, plus one
                // column captioned "Amount" whose source depends on the salary head. Sorting is
                // set on name or display code according to OrderBy.
                constPageFieldList = new List<PageField>();
                constPageFieldList.Add(new PageField { TabName = "empinfo", FieldName = "emp_code", DefaultCaption = "emp_code", FieldCaption = "emp_code" });
                constPageFieldList.Add(new PageField { TabName = "empinfo", FieldName = "emp_name", DefaultCaption = "emp_name", FieldCaption = "emp_name", Sorting = objGenerateStatement.OrderBy == "EmpName" });
                constPageFieldList.Add(new PageField { TabName = "empinfo", FieldName = "emp_t_code", DefaultCaption = "emp_t_code", FieldCaption = "emp_t_code", Sorting = objGenerateStatement.OrderBy == "EmpCode" });
                if (SalaryType == "Net Paid")
                {
                    constPageFieldList.Add(new PageField { TabName = "allowsal", FieldName = "NETPAID", DefaultCaption = "Amount", FieldCaption = "Amount", ColType = "SALARY" });
                }
                else if (SalaryType == "Net Salary")
                {
                    constPageFieldList.Add(new PageField { TabName = "allowsal", FieldName = "net_sal", DefaultCaption = "Amount", FieldCaption = "Amount", ColType = "SALARY" });
                }
                else if (SalaryType == "Non Salary")
                {
                    // The field expression subtracts net paid from net salary, so Non Salary is
                    // the part of net salary not paid as net paid, e.g. 50000 - 45000 = 5000.
                    constPageFieldList.Add(new PageField { TabName = "allowsal", FieldName = "net_sal - allowsal.netpaid", DefaultCaption = "Amount", FieldCaption = "Amount", ColType = "SALARY" });
                }
                else
                {
                    // For any other head the head text itself is used as the variable-salary field
                    // name, and null becomes an empty name.
                    constPageFieldList.Add(new PageField { TabName = "varsal", FieldName = SalaryType ?? "", DefaultCaption = "Amount", FieldCaption = "Amount", ColType = "SALARY" });
                }

                // A salary-month record supplies the employee date range below when it exists for
                // the chosen month.
                objSalaryMonth = objSalaryMonthDB.GetItem(objGenerateStatement.objReportFilters.fromMnth_year);

                var objFilterAndFields = new FilterAndFields();
                objFilterAndFields.PageFieldList = constPageFieldList;

                // Narrows the report to a single month. This writes into the caller's
                // ReportFilters object, so the caller sees the changed to-month afterwards.
                objGenerateStatement.objReportFilters.toMnth_year = objGenerateStatement.objReportFilters.fromMnth_year;

                objFilterAndFields.ReportFilters = objGenerateStatement.objReportFilters;
                // The two flags are set as opposites, so exactly one of "actual" and "latest"
                // master data is requested.
                objFilterAndFields.ReportFilters.BaseOnMasterActual = objGenerateStatement.objStandardFilters.BasedOnMasterActual;
                objFilterAndFields.ReportFilters.BaseOnMasterLatest = !objGenerateStatement.objStandardFilters.BasedOnMasterActual;
                objFilterAndFields.Filters = objGenerateStatement.objStandardFilters;
                // The selected batch id arrives as a value that Convert.ToInt32 must be able to
                // parse; a non-numeric value throws and the method returns null.
                objFilterAndFields.ReportFilters.BatchId = Convert.ToInt32(objSingleSelection.Sngl_BatchID);
                objFilterAndFields.CurrentEmpFilter = new CurrentEmpFilter();

                // Full-and-final settlement employees are excluded or included through the
                // EmployeeStatus text the report writer filters on.
                if (objGenerateStatement.DoNotIncludeFNFEmp)
                {
                    objFilterAndFields.Filters.EmployeeStatus = "ExcludeUnSettled";
                }
                else
                {
                    objFilterAndFields.Filters.EmployeeStatus = "IncludeUnSettled";
                }

                // With no salary-month record the range falls back to the calendar month: the
                // month's first day to the day before the next month's first day, e.g. 1 Feb to 28
                // Feb in a non-leap year.
                if (objSalaryMonth != null)
                {
                    objFilterAndFields.Filters.EmpFromDate = objSalaryMonth.DtFrom1;
                    objFilterAndFields.Filters.EmpToDate = objSalaryMonth.DtTo1;
                }
                else
                {
                    objFilterAndFields.Filters.EmpFromDate = CommonFunctions.GetStartDateOfMonth(objGenerateStatement.objReportFilters.fromMnth_year);
                    objFilterAndFields.Filters.EmpToDate = CommonFunctions.GetStartDateOfMonth(objGenerateStatement.objReportFilters.fromMnth_year).AddMonths(1).AddDays(-1);
                }

                ExtraFilterCondition objExtraFilterCondition = new ExtraFilterCondition();
                dt = objReportWriterDB.GetReportWriterData(objFilterAndFields, objSpineUserIdentity, ref errMsg);
                if (dt != null && dt.Rows.Count > 0)
                {
                    // Every employee returned by the amount query drives the loop below, in the
                    // same order as the rows.
                    var emp_codes = dt.AsEnumerable().Select(x => Convert.ToInt32(x["emp_code"])).ToList<int>();

                    objPaymentDetailList = new List<PaymentDetail>();

                    // The second field list reuses the same filter object but asks for bank
                    // columns. CardNo is captioned "Account Number", and the row is later read
                    // under that caption.
                    constPageFieldList = new List<PageField>();
                    constPageFieldList.Add(new PageField { TabName = "empinfo", FieldName = "emp_code" });
                    constPageFieldList.Add(new PageField { TabName = "empinfo", FieldName = "emp_t_code" });
                    constPageFieldList.Add(new PageField { TabName = "empinfo", FieldName = "emp_name" });

                    constPageFieldList.Add(new PageField { TabName = "BankDetail", FieldName = "CardNo", DefaultCaption = "Account Number", FieldCaption = "Account Number" });
                    constPageFieldList.Add(new PageField { TabName = "BankDetail", FieldName = "IFSCCode", DefaultCaption = "IFSCCode", FieldCaption = "IFSCCode" });
                    constPageFieldList.Add(new PageField { TabName = "BankDetail", FieldName = "BranchName", DefaultCaption = "BranchName", FieldCaption = "BranchName" });
                    constPageFieldList.Add(new PageField { TabName = "BankDetail", FieldName = "AccBaseType", DefaultCaption = "AccBaseType", FieldCaption = "AccBaseType", KeyInfo = "C" });

                    objFilterAndFields.PageFieldList = constPageFieldList;
                    objFilterAndFields.ExtraFilterCondition = new ExtraFilterCondition();
                    int accBaseType = 0;
                    // A non-numeric AccBaseType leaves accBaseType at 0, which is then placed into
                    // the filter text.
                    int.TryParse(objGenerateStatement.AccBaseType, out accBaseType);
                    // The condition limits bank rows to the chosen account base type and to the
                    // employees found by the amount query, e.g. " AND BankDetail.AccBaseType = 2
                    // AND BankDetail.emp_code IN (15,27)".
                    objExtraFilterCondition.FilterCondition = " AND BankDetail.AccBaseType = " + accBaseType + "  AND BankDetail.emp_code IN (" + CsharpHelper.ConvertToCommaSeperatedString(emp_codes) + ")";
                    objFilterAndFields.ExtraFilterCondition.FilterCondition = objExtraFilterCondition.FilterCondition;
                    // The standard filters are reset so that the salary filters set above do not
                    // also narrow the bank query.
                    objFilterAndFields.Filters = new StandardFilters();

                    EmployeeReportWriterDB objEmployeeReportWriterDB = new EmployeeReportWriterDB(mCompanyCode, objSpineUserIdentity);

                    objFilterAndFields.AccBaseType = objGenerateStatement.AccBaseType;

                    dtBank = objEmployeeReportWriterDB.GetDataForReport(objFilterAndFields, 0);

                    objSalaryPaymentDB = new SalaryPaymentDB(mCompanyCode);
                    // Earlier payment rows for the same month and employees are used below to work
                    // out how much was already paid.
                    objPaymentDetailBAL = objSalaryPaymentDB.GetPaymentDetailsList(0, objGenerateStatement.objReportFilters.fromMnth_year, objGenerateStatement.objReportFilters.toMnth_year, false, CsharpHelper.ConvertToCommaSeperatedString(emp_codes)).ToList();

                    // Grade 0 variable columns are loaded only to turn a variable head's column
                    // code into a readable name in warning lines.
                    List<SalaryColumn> lstSalaryColumn = GetVariableColumns(0);


                    List<PaymentDetail> lstDetail = new List<PaymentDetail>();
                    foreach (int emp_code in emp_codes)
                    {
                        // SingleOrDefault allows at most one bank row per employee; two matching
                        // rows throw, and the outer catch turns that into a null result.
                        DataRow dr = dtBank.AsEnumerable().SingleOrDefault(r => r.Field<int>("emp_code") == emp_code);

                        if (dr != null)
                        {
                            objPaymentDetail = new PaymentDetail();
                            objPaymentDetail.emp_code = Convert.ToInt32(dr["emp_code"]);
                            objPaymentDetail.emp_t_code = Convert.ToString(dr["emp_t_code"]);
                            objPaymentDetail.emp_name = Convert.ToString(dr["emp_name"]);
                            objPaymentDetail.mnth_year = objGenerateStatement.objReportFilters.fromMnth_year;
                            objPaymentDetail.BankBranch = Convert.ToString(dtBank.AsEnumerable().Where(x => Convert.ToInt32(x["emp_code"]) == Convert.ToInt32(dr["emp_code"])).Select(x => Convert.ToString(x["BranchName"])).FirstOrDefault());
                            // Read by the caption "Account Number" given to CardNo in the bank
                            // field list.
                            objPaymentDetail.BankAccNo = Convert.ToString(dr["Account Number"]);
                            objPaymentDetail.BankIFSC = Convert.ToString(dr["IFSCCode"]);
                            objPaymentDetail.PayableAmount = Convert.ToDouble(dt.AsEnumerable().Where(x => Convert.ToInt32(x["emp_code"]) == Convert.ToInt32(dr["emp_code"])).Select(x => Convert.ToString(x["Amount"])).FirstOrDefault());

                            lstDetail = objPaymentDetailBAL.Where(x => x.emp_code == Convert.ToInt32(dr["emp_code"])).ToList();

                            // In balance mode only earlier payments made under the same head count
                            // as already paid, and the proposed pay is the remainder, e.g. payable
                            // 5000 minus 2000 already paid under that head gives 3000.
                            if (BalanceAmountConsider)
                            {
                                foreach (var detail in lstDetail)
                                {
                                    // Each earlier payment row's batch master is loaded to compare
                                    // its salary head with the current one, so this makes one
                                    // database call per earlier row.
                                    objPaymentMast = objSalaryPaymentDB.GetItem(Convert.ToInt32(detail.BatchId));
                                    if (objPaymentMast != null && objPaymentMast.VarName == SalaryType)
                                    {
                                        objPaymentDetail.AlreadyPaidAmount = (objPaymentDetail.AlreadyPaidAmount) + (CommonFunctions.RoundOff(detail.PayAmt, 2));
                                    }
                                }

                                objPaymentDetail.PayAmt = CommonFunctions.RoundOff(objPaymentDetail.PayableAmount - objPaymentDetail.AlreadyPaidAmount, 2);
                            }
                            else
                            {
                                // Without balance mode every earlier payment for the employee
                                // counts as already paid, whatever its head, but it is shown only
                                // for information: the proposed pay stays the full payable amount.
                                objPaymentDetail.AlreadyPaidAmount = CommonFunctions.RoundOff(Convert.ToDouble(objPaymentDetailBAL?.Where(x => x.emp_code == Convert.ToInt32(dr["emp_code"])).Sum(a => a.PayAmt)), 2);
                                objPaymentDetail.PayAmt = CommonFunctions.RoundOff(objPaymentDetail.PayableAmount, 2);
                            }

                            // Only a positive pay amount is added by default. Zero or negative
                            // amounts are added only when IncludeNegativeRecords is set, and they
                            // are always reported in the warning text.
                            if (objPaymentDetail.PayAmt > 0)
                            {
                                objPaymentDetailList.Add(objPaymentDetail);
                            }
                            else
                            {
                                if (objGenerateStatement.IncludeNegativeRecords)
                                {
                                    objPaymentDetailList.Add(objPaymentDetail);
                                }
                                var empName = dt.AsEnumerable().Where(x => Convert.ToInt32(x["emp_code"]) == emp_code).Select(x => Convert.ToString(x["emp_name"])).FirstOrDefault();
                                var empCode = dt.AsEnumerable().Where(x => Convert.ToInt32(x["emp_code"]) == emp_code).Select(x => Convert.ToString(x["emp_t_code"])).FirstOrDefault();

                                // A newline is added before each warning after the first, so the
                                // log has one line per employee.
                                if (stringBuilder.Length > 0)
                                {
                                    stringBuilder.Append(Environment.NewLine);
                                }

                                // Built-in heads are named as typed, and variable heads are
                                // translated from column code to column name; the comparison
                                // ignores case.
                                if (lstSalary.Any(x => x.ToLower() == SalaryType.ToLower()))
                                {
                                    stringBuilder.Append(string.Format("{0}-{1} : Pay amount is {2} For {3}", empName, empCode, objPaymentDetail.PayAmt, SalaryType));
                                }
                                else
                                {
                                    stringBuilder.Append(string.Format("{0}-{1} : Pay amount is {2} For {3}", empName, empCode, objPaymentDetail.PayAmt, GetPaymentColVariableName(SalaryType, lstSalaryColumn)));
                                }
                            }
                        }
                        else
                        {
                            var empName = dt.AsEnumerable().Where(x => Convert.ToInt32(x["emp_code"]) == emp_code).Select(x => Convert.ToString(x["emp_name"])).FirstOrDefault();
                            var empCode = dt.AsEnumerable().Where(x => Convert.ToInt32(x["emp_code"]) == emp_code).Select(x => Convert.ToString(x["emp_t_code"])).FirstOrDefault();
                            // Looks up the display text of the requested account base type for the
                            // warning.
                            var acc_type = accBaseList?.Where(x => x.ItemVal == objGenerateStatement.AccBaseType)?.FirstOrDefault().ItemText;

                            if (stringBuilder.Length > 0)
                            {
                                stringBuilder.Append(Environment.NewLine);
                            }

                            stringBuilder.Append(empName + "-" + empCode + " : Bank Detail is not available for Account Base Type '" + acc_type + "'.");
                        }
                    }
                }

                // The warning log is written only for a non-payable run; a payable run drops the
                // collected warnings. Any old log is deleted first, so an empty run leaves no
                // file.
                if (!isPayable)
                {
                    if (!Directory.Exists(filePath)) Directory.CreateDirectory(filePath);
                    // The path is built by plain concatenation, so filePath must end with a
                    // directory separator.
                    if (File.Exists(filePath + ErrorLogfileName)) File.Delete(filePath + ErrorLogfileName);

                    if (stringBuilder.Length > 0)
                    {
                        using (StreamWriter outputFile = new StreamWriter(filePath + ErrorLogfileName))
                        {
                            outputFile.WriteLine(stringBuilder.ToString());
                        }
                        // WarnMsg is set only when there is at least one warning line; otherwise
                        // it keeps whatever the caller passed in.
                        WarnMsg = "Employee details missing, please view the error log file.";
                    }
                }
                return objPaymentDetailList;
            }
            catch (Exception)
            {
                // Every exception, including the SingleOrDefault and conversion failures above,
                // yields null with no message in errMsg.
                return null;
            }
        }

        /// <summary>
        /// Splits a comma-separated list of column codes, maps each to its column name ignoring
        /// case, and joins the names with commas. Unmatched codes add nothing but a comma. Leading
        /// and trailing commas and spaces are then trimmed, e.g. "V1,V2" with only V1 → "Bonus"
        /// gives ",Bonus," and then "Bonus".
        /// </summary>
        private string GetPaymentColVariableName(string PayColVar, List<SalaryColumn> lstSalaryColumn)
        {
            string returnValue = "";
            string[] Emps = PayColVar.Split(',');
            foreach (var emp in Emps)
            {
                // With a null column list nothing is appended and the result is an empty string.
                if (lstSalaryColumn != null)
                {
                    returnValue = returnValue + "," + lstSalaryColumn.Where(a => a.col_code.ToLower() == emp.ToLower()).Select(a => a.col_name).FirstOrDefault();
                }
            }
            return returnValue.Trim(new Char[] { ',', ' ' });
        }

        /// <summary>
        /// Returns distinct code and name pairs for the given grade, or null when the source list
        /// is null or empty. Callers must handle null rather than an empty list.
        /// </summary>
        private List<SalaryColumn> GetVariableColumns(int GradeId)
        {
            SalaryColumnManager objManager = new SalaryColumnManager(objSpineUserIdentity);
            List<SalaryColumn> objlist = objManager.GetVariables(GradeId);
            List<SalaryColumn> lstReturn = null;

            if (objlist != null)
            {
                // The anonymous type compares by value, so Distinct removes rows with the same
                // code and name even when other SalaryColumn fields differ.
                var q = (from e in objlist select new { e.col_code, e.col_name }).Distinct().ToList();
                if (q.Count > 0)
                {
                    lstReturn = new List<SalaryColumn>();
                    foreach (var item in q)
                    {
                        lstReturn.Add(new SalaryColumn { col_code = item.col_code, col_name = item.col_name });
                    }
                }
            }
            return lstReturn;
        }

        /// <summary>
        /// Reloads a saved batch for editing. It copies each stored payment row, adds names from
        /// the report writer, and recomputes the already-paid total from other batches of the same
        /// month and head. MonthYear receives the batch month formatted with "MMM". Returns null
        /// when the batch has no detail rows or when an exception occurs.
        /// </summary>
        public List<PaymentDetail> GetEmployeesDetail(int BatchId, ref string errMsg, ref string MonthYear)
        {
            try
            {
                DataTable dt = null;
                errMsg = string.Empty;
                List<PaymentDetail> objPaymentDetailList = null, objPaymentDetailBAL = null;
                List<PaymentMast> lstPaymentMast = null;
                PaymentDetail objPayment = null;
                FilterAndFields objFilterAndFields = null;
                SalaryMonth objSalaryMonth = null;
                ReportWriterDB objReportWriterDB = new ReportWriterDB(mCompanyCode);
                SalaryMonthDB objSalaryMonthDB = new SalaryMonthDB(mCompanyCode);
                List<PageField> constPageFieldList = null;
                int Salarymonthyear = 0;
                AppSetUpManager objAppSetUpManager = new AppSetUpManager(objSpineUserIdentity);
                var lstAppSetUp = objAppSetUpManager.GetList("Process", false);
                string SalaryType = string.Empty;
                // Same setting as in LoadAddEmployees, read here from the list loaded once; a
                // missing value gives false.
                bool BalanceAmountConsider = Convert.ToBoolean(Val(AppSetUpManager.GetSetupValue(lstAppSetUp, "ShwBalAmtPayment") ?? ""));

                objSalaryPaymentDB = new SalaryPaymentDB(mCompanyCode);
                objPaymentDetailBAL = objSalaryPaymentDB.GetList(BatchId);
                lstPaymentMast = objSalaryPaymentDB.GetList(objSpineUserIdentity);

                // The list stays null when the batch has no stored details, so callers get null
                // both for an empty batch and for an error.
                if (objPaymentDetailBAL != null && objPaymentDetailBAL.Count > 0)
                {
                    // The batch month and salary head come from this batch's master row in the
                    // list of all masters visible to the user.
                    Salarymonthyear = lstPaymentMast.Where(x => x.BatchId == BatchId).FirstOrDefault().mnth_year;
                    MonthYear = CommonFunctions.GetMonthYearName(Salarymonthyear, "MMM");
                    SalaryType = Convert.ToString(lstPaymentMast.Where(x => x.BatchId == BatchId).FirstOrDefault().VarName);
                    List<int> lstBatch = new List<int>();
                    List<int> lstAuthorizedBatch = new List<int>();

                    // All payment rows for the batch month, across batches, used below to add up
                    // what other batches paid.
                    List<PaymentDetail> EmployeeList = objSalaryPaymentDB.GetPaymentDetailsList(0, Salarymonthyear, 0, true, "").ToList();

                    constPageFieldList = new List<PageField>();
                    constPageFieldList.Add(new PageField { TabName = "empinfo", FieldName = "emp_code", DefaultCaption = "emp_code", FieldCaption = "emp_code" });
                    constPageFieldList.Add(new PageField { TabName = "empinfo", FieldName = "emp_name", DefaultCaption = "emp_name", FieldCaption = "emp_name" });
                    constPageFieldList.Add(new PageField { TabName = "empinfo", FieldName = "emp_t_code", DefaultCaption = "emp_t_code", FieldCaption = "emp_t_code" });

                    // Picks the same amount column for each salary head as LoadAddEmployees does.
                    if (SalaryType == "Net Paid")
                    {
                        constPageFieldList.Add(new PageField { TabName = "allowsal", FieldName = "NETPAID", DefaultCaption = "Amount", FieldCaption = "Amount", ColType = "SALARY" });
                    }
                    else if (SalaryType == "Net Salary")
                    {
                        constPageFieldList.Add(new PageField { TabName = "allowsal", FieldName = "net_sal", DefaultCaption = "Amount", FieldCaption = "Amount", ColType = "SALARY" });
                    }
                    else if (SalaryType == "Non Salary")
                    {
                        constPageFieldList.Add(new PageField { TabName = "allowsal", FieldName = "net_sal - allowsal.netpaid", DefaultCaption = "Amount", FieldCaption = "Amount", ColType = "SALARY" });
                    }
                    else
                    {
                        constPageFieldList.Add(new PageField { TabName = "varsal", FieldName = SalaryType ?? "", DefaultCaption = "Amount", FieldCaption = "Amount", ColType = "SALARY" });
                    }
                    objSalaryMonth = objSalaryMonthDB.GetItem(Salarymonthyear);
                    objFilterAndFields = new FilterAndFields();
                    objFilterAndFields.PageFieldList = constPageFieldList;
                    objFilterAndFields.ReportFilters.fromMnth_year = Salarymonthyear;
                    objFilterAndFields.ReportFilters.toMnth_year = Salarymonthyear;
                    objFilterAndFields.CurrentEmpFilter = new CurrentEmpFilter();

                    // Here the date range goes into CurrentEmpFilter, unlike LoadAddEmployees,
                    // which sets it on the standard filters.
                    if (objSalaryMonth != null)
                    {
                        objFilterAndFields.CurrentEmpFilter.StartDate = objSalaryMonth.DtFrom1;
                        objFilterAndFields.CurrentEmpFilter.EndDate = objSalaryMonth.DtTo1;
                    }
                    else
                    {
                        objFilterAndFields.CurrentEmpFilter.StartDate = CommonFunctions.GetStartDateOfMonth(Salarymonthyear);
                        objFilterAndFields.CurrentEmpFilter.EndDate = CommonFunctions.GetStartDateOfMonth(Salarymonthyear).AddMonths(1).AddDays(-1);
                    }

                    dt = objReportWriterDB.GetReportWriterData(objFilterAndFields, objSpineUserIdentity, ref errMsg);

                    objPaymentDetailList = new List<PaymentDetail>();

                    foreach (var item in objPaymentDetailBAL)
                    {
                        objPayment = new PaymentDetail();
                        // Display code and name come from the report-writer rows; an employee
                        // missing there gets null for both.
                        var emp_t_code = dt.AsEnumerable().Where(x => Convert.ToInt32(x["emp_code"]) == item.emp_code).Select(a => Convert.ToString(a["emp_t_code"])).FirstOrDefault();
                        var emp_name = dt.AsEnumerable().Where(x => Convert.ToInt32(x["emp_code"]) == item.emp_code).Select(a => Convert.ToString(a["emp_name"])).FirstOrDefault();
                        objPayment.emp_code = item.emp_code;
                        objPayment.BatchId = item.BatchId;
                        objPayment.emp_t_code = emp_t_code;
                        objPayment.emp_name = emp_name;
                        objPayment.mnth_year = item.mnth_year;
                        objPayment.BankBranch = item.BankBranch;
                        objPayment.BankAccNo = item.BankAccNo;
                        objPayment.BankIFSC = item.BankIFSC;
                        objPayment.PayableAmount = item.PayableAmount;
                        objPayment.PayMode = item.PayMode;

                        // Already paid counts same-head payments in batches with a lower id than
                        // this one. Head names are compared ignoring case.
                        objPayment.AlreadyPaidAmount = CommonFunctions.RoundOff(EmployeeList.Where(x => x.emp_code == objPayment.emp_code && x.BatchId < BatchId && x.VarName.ToLower() == SalaryType.ToLower()).Sum(a => a.PayAmt), 2);
                        // Later batches count as already paid only when locked or authorized, e.g.
                        // viewing batch 12 with batch 10 paying 1000 and locked batch 15 paying
                        // 500 gives 1500.
                        lstBatch = EmployeeList.Where(x => x.emp_code == objPayment.emp_code && x.BatchId > BatchId && x.VarName.ToLower() == SalaryType.ToLower()).Select(x => x.BatchId).ToList();
                        if (lstBatch != null && lstBatch.Count > 0)
                        {
                            lstAuthorizedBatch = lstPaymentMast.Where(x => lstBatch.Contains(x.BatchId) && (x.IsLocked == 1 || x.IsAuthorized == 1)).Select(x => x.BatchId).ToList();
                            if (lstAuthorizedBatch != null && lstAuthorizedBatch.Count > 0)
                            {
                                // to remove payment amount of that month who's batch has been result authorized. we find new pay amount
                                objPayment.AlreadyPaidAmount += CommonFunctions.RoundOff(EmployeeList.Where(x => x.emp_code == objPayment.emp_code && lstAuthorizedBatch.Contains(x.BatchId) && x.VarName.ToLower() == SalaryType.ToLower()).Sum(a => a.PayAmt), 2);
                            }
                        }

                        // The pay amount stays the stored value, rounded to two places; it is not
                        // recomputed from the balance.
                        objPayment.PayAmt = CommonFunctions.RoundOff(item.PayAmt, 2);
                        objPayment.ChequeNo = item.ChequeNo ?? "";
                        objPayment.ChequeDate = item.ChequeDate;
                        objPayment.Remarks = item.Remarks ?? "";
                        // The max-record flag is passed through only in balance mode and is 0
                        // otherwise.
                        objPayment.IsMaxRecExist = (byte)(BalanceAmountConsider ? (item.IsMaxRecExist) : 0);

                            objPaymentDetailList.Add(objPayment);
                    }
                }
                return objPaymentDetailList;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the stored detail rows of one batch with an empty second argument. Save and
        /// GenerateFiles rely on it; on an exception it logs and returns null.
        /// </summary>
        public List<PaymentDetail> GetList(int batchId)
        {
            try
            {
                return objSalaryPaymentDB.GetListDetails(batchId, "");
            }
            catch (Exception ex)
            {
                Type t = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch Payment Details list.", ex, t, ExceptionHandler.ExceptionType.DAL);
                return null;
            }
        }


        /// <summary>
        /// Refuses the whole request with a message when the data layer reports the batches as
        /// already approved; otherwise it returns the data layer's result for the approve or reject
        /// type. Exceptions are logged and reported as false with errormsg unchanged.
        /// </summary>
        public bool ApproveRejectBatch(List<int> batchIds, string type, ref string errormsg)
        {
            try
            {
                bool retVal = false;

                if(objSalaryPaymentDB.CheckBatchIsApproved(batchIds))
                {
                    errormsg = "Batch alredy authorized.";
                    return false;
                }

                retVal = objSalaryPaymentDB.ApproveRejectBatch(batchIds, type, objSpineUserIdentity);
                return retVal;
            }
            catch (Exception ex)
            {
                Type t = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot update batch status", ex, t, ExceptionHandler.ExceptionType.DAL);
                return false;
            }
        }

        /// <summary>
        /// Validates first, then saves the master and detail rows. An incoming BatchId of 0 means a
        /// new batch, so isAdd is read before the save and decides whether the action is logged as
        /// Add or Modify.
        /// </summary>
        public string Save(List<PaymentDetail> lstPaymentDetail, PaymentMast objPaymentMast)
        {
            try
            {
                objSalaryPaymentDB = new SalaryPaymentDB(mCompanyCode);
                int isAdd = objPaymentMast.BatchId;
                // When validation fails, the save is skipped and retVal stays 0; ErrorMsg holds
                // the validation message.
                retVal = 0;
                if (ValidateData(lstPaymentDetail, objPaymentMast, null))
                {
                    retVal = objSalaryPaymentDB.Save(lstPaymentDetail, objPaymentMast);
                }
                if (retVal >= 1)
                {
                    // For an existing batch the total is recomputed from the rows stored after the
                    // save and written back. New batches skip this step.
                    if (isAdd > 0)
                    {
                        objPaymentMast.TotalPayAmt = GetList(objPaymentMast.BatchId).Sum(x => x.PayAmt);
                        objSalaryPaymentDB.UpdateTotalPayAmt(objPaymentMast);
                    }

                    AddLog(isAdd == 0 ? UserLogMode.Add : UserLogMode.Modify, objPaymentMast);
                    return "";
                }
                else if (retVal == -3)
                {
                    return "Payment Batch '" + objPaymentMast.BatchName + "'  already exists";
                }

                // An empty ErrorMsg means validation passed but the save did not succeed, so the
                // generic save error is returned.
                if (ErrorMsg == string.Empty)
                    return SylaTec.Properties.Resources.SaveError;

                return ErrorMsg;
            }
            catch (Exception ex)
            {
                Type t = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot save Payment Detail.", ex, t, ExceptionHandler.ExceptionType.DAL);
                return SylaTec.Properties.Resources.SaveError;
            }
        }
        /// <summary>
        /// Writes one bank upload file per batch, with a header row and one line per payment in a
        /// fixed 28-column layout. CSV uses commas and a .csv extension; any other docType uses
        /// tabs and .txt. Returns true unless an exception occurs, in which case files already
        /// written for earlier batches stay on disk.
        /// </summary>
        public bool GenerateFiles(List<int> batchIds, int formatType, string docType, string filePath)
        {
            try
            {
                bool retVal = true;
                string[] headerNames = new string[] { "Transaction Type"
                    , "Beneficiary Code"
                    , "Beneficiary Account Number"
                    , "Instrument Amount"
                    , "Beneficiary Name"
                    , "Drawee Location"
                    , "Print Location"
                    , "Bene Address 1"
                    , "Bene Address 2"
                    , "Bene Address 3"
                    , "Bene Address 4"
                    , "Bene Address 5"
                    , "Instruction Reference Number"
                    , "Customer Reference Number"
                    , "Payment details 1"
                    , "Payment details 2"
                    , "Payment details 3"
                    , "Payment details 4"
                    , "Payment details 5"
                    , "Payment details 6"
                    , "Payment details 7"
                    , "Cheque Number"
                    , "Chq/Trn Date"
                    , "MICR Number"
                    , "IFSC Code"
                    , "Bene Bank Name"
                    , "Bene Bank Branch Name"
                    , "Beneficiary email id"
                };
                StringBuilder stringBuilder = null;
                string seperator = "";
                string fileExtention = "";
                // The other format's extension, used to delete that batch's file in the other
                // format so only the chosen one remains.
                string exceptExtention = "";
                if (docType.ToLower() == "csv")
                {
                    seperator = ",";
                    fileExtention = ".csv";
                    exceptExtention = ".txt";
                }
                else
                {
                    seperator = "\t";
                    fileExtention = ".txt";
                    exceptExtention = ".csv";
                }


                int count = 0;
                string fileName = "";
                string exceptFileName = "";
                foreach (var batchId in batchIds)
                {
                    List<PaymentDetail> lstPaymentDetail = GetList(batchId);
                    stringBuilder = new StringBuilder();
                    count = 0;

                    // File names come from the first detail row, e.g. batch "JanPay" with id 42
                    // gives "JanPay_42.csv".
                    fileName = string.Format("{0}_{1}{2}", lstPaymentDetail[0].BatchName, lstPaymentDetail[0].BatchId, fileExtention);
                    exceptFileName = string.Format("{0}_{1}{2}", lstPaymentDetail[0].BatchName, lstPaymentDetail[0].BatchId, exceptExtention);

                    foreach (var name in headerNames)
                    {
                        stringBuilder.Append(name);
                        stringBuilder.Append(seperator);
                    }

                    // Drops the separator appended after the last header, so the header has 28
                    // names joined by 27 separators, matching the data rows.
                    stringBuilder.Remove(stringBuilder.Length - 1, 1);

                    stringBuilder.AppendLine("");
                    // Each row appends its first value and then a separator before each of the
                    // other 27 values, in header order; columns with no source get an empty value.
                    foreach (var payment in lstPaymentDetail)
                    {
                        // Transaction Type
                        stringBuilder.Append(payment.TransType);
                        //Beneficiary Code
                        stringBuilder.Append(seperator);
                        // Increments the per-file counter and appends the new value, so the
                        // beneficiary code runs 1, 2, 3 within each batch file.
                        stringBuilder.Append(count = count + 1);
                        // Beneficiary Account Number
                        stringBuilder.Append(seperator);
                        stringBuilder.Append(payment.BankAccNo);
                        // Instrument Amount
                        stringBuilder.Append(seperator);
                        stringBuilder.Append(payment.PayAmt);
                        // Beneficiary Name
                        stringBuilder.Append(seperator);
                        stringBuilder.Append(payment.BenefiName);
                        // Drawee Location
                        stringBuilder.Append(seperator);
                        stringBuilder.Append("");
                        // Print Location
                        stringBuilder.Append(seperator);
                        stringBuilder.Append("");
                        // Bene Address 1
                        stringBuilder.Append(seperator);
                        stringBuilder.Append("");
                        // Bene Address 2
                        stringBuilder.Append(seperator);
                        stringBuilder.Append("");
                        // Bene Address 3
                        stringBuilder.Append(seperator);
                        stringBuilder.Append("");
                        // Bene Address 4
                        stringBuilder.Append(seperator);
                        stringBuilder.Append("");
                        // Bene Address 5
                        stringBuilder.Append(seperator);
                        stringBuilder.Append("");
                        // Instruction Reference Number
                        stringBuilder.Append(seperator);
                        // The instruction reference is "SAL FOR " plus the payment month formatted
                        // with "MMM".
                        stringBuilder.Append("SAL FOR " + CommonFunctions.GetMonthYearName(payment.mnth_year, "MMM"));
                        // Customer Reference Number
                        stringBuilder.Append(seperator);
                        stringBuilder.Append("");
                        // Payment details 1
                        stringBuilder.Append(seperator);
                        stringBuilder.Append("");
                        // Payment details 2
                        stringBuilder.Append(seperator);
                        stringBuilder.Append("");
                        // Payment details 3
                        stringBuilder.Append(seperator);
                        stringBuilder.Append("");
                        // Payment details 4
                        stringBuilder.Append(seperator);
                        stringBuilder.Append("");
                        // Payment details 5
                        stringBuilder.Append(seperator);
                        stringBuilder.Append("");
                        // Payment details 6
                        stringBuilder.Append(seperator);
                        stringBuilder.Append("");
                        // Payment details 7
                        stringBuilder.Append(seperator);
                        stringBuilder.Append("");
                        // Cheque Number
                        stringBuilder.Append(seperator);
                        stringBuilder.Append(payment.ChequeNo);
                        // Chq/Trn Date
                        stringBuilder.Append(seperator);
                        // A cheque date is written only when a cheque number is present, in
                        // dd/MM/yyyy form.
                        if (string.IsNullOrEmpty(payment.ChequeNo))
                        {
                            stringBuilder.Append("");
                        }
                        else
                        {
                            stringBuilder.Append(string.Format("{0:dd/MM/yyyy}", payment.ChequeDate) ?? "");
                        }
                        // MICR Number
                        stringBuilder.Append(seperator);
                        stringBuilder.Append("");
                        // IFSC Code
                        stringBuilder.Append(seperator);
                        stringBuilder.Append(payment.BankIFSC);
                        // Bene Bank Name
                        stringBuilder.Append(seperator);
                        stringBuilder.Append("");
                        // Bene Bank Branch Name
                        stringBuilder.Append(seperator);
                        stringBuilder.Append("");
                        // Beneficiary email id
                        stringBuilder.Append(seperator);
                        stringBuilder.Append(payment.CompEmail);
                        stringBuilder.AppendLine("");
                    }

                    if (!Directory.Exists(filePath)) Directory.CreateDirectory(filePath);
                    // Deletes any earlier file of either format for the batch before writing, so
                    // regenerating replaces the old output.
                    if (File.Exists(filePath + fileName)) File.Delete(filePath + fileName);
                    if (File.Exists(filePath + exceptFileName)) File.Delete(filePath + exceptFileName);
                    using (StreamWriter outputFile = new StreamWriter(filePath + fileName))
                    {
                        outputFile.WriteLine(stringBuilder.ToString());
                    }
                }

                return retVal;
            }
            catch (Exception ex)
            {
                Type t = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot get data to generate file", ex, t, ExceptionHandler.ExceptionType.DAL);
                return false;
            }
        }

        /// <summary>
        /// Writes one audit entry under the page header of "PaymentMast". The remark depends on the
        /// action, and isLocked tells a lock apart from an edit, since both are Modify. Other
        /// actions leave the remark unset. Returns true when the log save returns an empty string;
        /// callers here ignore the result.
        /// </summary>
        private bool AddLog(UserLogMode pAction, PaymentMast objPaymentMast, bool isLocked = false)
        {
            UserPageDB objUserPageDB = new UserPageDB(mCompanyCode);
            string module = objUserPageDB.GetPageHeader("PaymentMast");
            UserLog objUserLog = new UserLog();

            objUserLog.UserId = objSpineUserIdentity.UserId;
            objUserLog.EntryTime = DateTime.Now;
            objUserLog.ModuleId = module;
            objUserLog.ActionId = (byte)pAction;
            if (pAction == UserLogMode.Add)
            {
                objUserLog.Remarks = objUserLog.ModuleId + " new record added" + " : Payment Batch" + " : " + objPaymentMast.BatchName;
            }
            else if (pAction == UserLogMode.Modify && !isLocked)
            {
                objUserLog.Remarks = objUserLog.ModuleId + " record edited" + " : Payment Batch" + " : " + objPaymentMast.BatchName;
            }
            else if (pAction == UserLogMode.Modify && isLocked)
            {
                objUserLog.Remarks = objUserLog.ModuleId + " record locked" + " : Payment Batch" + " : " + objPaymentMast.BatchName;
            }
            else if (pAction == UserLogMode.Delete)
            {
                objUserLog.Remarks = objUserLog.ModuleId + " record deleted" + " : Payment Batch" + " : " + objPaymentMast.BatchName;
            }


            SpinePayCommon.BLL.UserLogManager objUserLogBAL = new SpinePayCommon.BLL.UserLogManager(objSpineUserIdentity);
            if (objUserLogBAL.Save(objUserLog) == string.Empty)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the report table from the data layer. When GroupBy names a column, it rebuilds
        /// the table so that each group's rows are followed by a total row. Errors are logged and
        /// give null.
        /// </summary>
        public DataTable GetPaymentReport(GenerateStatement objGenerateStatement, SingleSelection objSingleSelection, String GroupBy)
        {
            DataTable dt;
            try
            {
                dt = new DataTable();
                dt = objSalaryPaymentDB.GetPaymentReport(objGenerateStatement, objSingleSelection, GroupBy, objSpineUserIdentity);
                if (dt != null && dt.Rows.Count > 0 && !string.IsNullOrEmpty(GroupBy))
                {
                    DataTable dtTemp = new DataTable();
                    // Clone copies only the schema, so the grouped table starts empty with the
                    // same columns.
                    dtTemp = dt.Clone();
                    string fieldName = GroupBy;
                    DataRow dr = null;
                    DataTable dtNew;
                    List<int> lstGroupBy = new List<int>();
                    // Group keys are the distinct integer values of the GroupBy column in order of
                    // first appearance; the column must convert to int for every row, or the
                    // exception path returns null.
                    lstGroupBy = dt.AsEnumerable().Select(x => Convert.ToInt32(x[fieldName])).Distinct().ToList();
                    for (int i = 0; i < lstGroupBy.Count; i++)
                    {
                        // Rows whose key matches the current group, kept in their original order.
                        List<DataRow> sortedData = dt.AsEnumerable().Where((a => (Convert.ToInt32(a[fieldName]) == Convert.ToInt32(lstGroupBy[i].ToString())))).ToList();
                        dtNew = sortedData.CopyToDataTable();
                        dtTemp.Merge(dtNew);

                        dr = dtTemp.NewRow();
                        // The total row is marked by HTML bold text in the code column; the other
                        // columns stay empty.
                        dr["emp_T_code"] = Convert.ToString("<strong>" + "Total" + "</strong>");
                        // Amounts are summed through Val, so non-numeric text counts as 0, e.g.
                        // rows of 100 and 250 give a total of 350.
                        dr["PayAmt"] = sortedData.AsEnumerable().Sum(x => Val(Convert.ToString(x["PayAmt"])));
                        dr["PayableAmt"] = sortedData.AsEnumerable().Sum(x => Val(Convert.ToString(x["PayableAmt"])));
                        dtTemp.Rows.Add(dr);

                    }
                        dt = dtTemp;
                }
                return dt;
            }
            catch (Exception ex)
            {
                Type t = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Error occured while genrating Leave Balance Detail Report.", ex, t, ExceptionHandler.ExceptionType.DAL);
                return null;
            }
        }

        /// <summary>
        /// Checks the batch name, the salary head and each detail row in that order. Name and head
        /// failures set ErrorMsg but do not stop, so a later row failure overwrites their message.
        /// The first invalid row returns at once. An exception logs and returns false with a
        /// generic message.
        /// </summary>
        private bool ValidateData(List<PaymentDetail> lstPaymentDetail, PaymentMast obj, List<PageField> lstPageField)
        {
            try
            {
                bool retVal = true;

                AppSetUpManager objAppSetUpManager = new AppSetUpManager(objSpineUserIdentity);
                // Selects which payable limit applies to each row below, using the same setting as
                // the load methods.
                bool BalanceAmountConsider = Convert.ToBoolean(Val(objAppSetUpManager.GetItem("Process", "ShwBalAmtPayment")?.SetupValue ?? ""));

                // Save passes null, so the captions are loaded from the PaymentMast page fields
                // here.
                if (lstPageField == null)
                {
                    PageFieldManager objPageFieldManager = new PageFieldManager(objSpineUserIdentity);
                    lstPageField = objPageFieldManager.GetList("PaymentMast", false, false);
                }

                if (!Validate.InputString(obj.BatchName, ref ErrorMsg, true, true, true, 100, false))
                {
                    retVal = false;
                    // The field caption is put in front of the message from the input check; a
                    // missing caption adds nothing.
                    ErrorMsg = FieldCaption(lstPageField, "BatchName") + ErrorMsg;
                }

                // An empty head is accepted. Otherwise the head must appear as a substring of the
                // PaymentCol setup text, e.g. head "V1" passes against "V1,V2".
                if (!string.IsNullOrWhiteSpace(obj.VarName) && !Convert.ToString(objAppSetUpManager.GetItem("Process", "PaymentCol")?.SetupValue).Contains(obj.VarName))
                {
                    retVal = false;
                    ErrorMsg = "Salary Head is missing or it is not present in Payment Consider setup.";
                }

                foreach (var item in lstPaymentDetail)
                {
                    // A row with a negative payable amount and a zero pay amount is skipped, so it
                    // can stay in the batch without failing the checks below.
                    if (item.PayableAmount < 0 && item.PayAmt == 0)
                    {
                        continue;
                    }

                    if (item.PayAmt < 0)
                    {
                        retVal = false;
                        ErrorMsg = "Pay Amount should not be negative value for Employee Code " + item.emp_t_code;
                        return retVal;
                    }

                    // In balance mode the limit is what remains after earlier payments, e.g.
                    // payable 1000 with 400 already paid allows at most 600, so 700 fails.
                    if (BalanceAmountConsider && item.PayAmt > (item.PayableAmount - item.AlreadyPaidAmount))
                    {
                        retVal = false;
                        ErrorMsg = "Entered Pay amount is more than Payable Amount for Employee Code " + item.emp_t_code;
                        return retVal;
                    }

                    // Without balance mode only the full payable amount limits the pay, so 1000 is
                    // the maximum in the same example.
                    if (!BalanceAmountConsider && item.PayAmt > item.PayableAmount)
                    {
                        retVal = false;
                        ErrorMsg = "Entered Pay amount is more than Payable Amount for Employee Code " + item.emp_t_code;
                        return retVal;
                    }

                }
                return retVal;
            }
            catch (Exception ex)
            {
                Type t = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Validation failed for PaymentMast.", ex, t, ExceptionHandler.ExceptionType.DAL);
                ErrorMsg = " failed to validate!";
                return false;
            }

        }

        /// <summary>
        /// Returns the caption of the first field with that exact name, or null when there is no
        /// match or it has no caption.
        /// </summary>
        private string FieldCaption(List<PageField> lstPageField, string FieldName)
        {
            return lstPageField.Where(a => a.FieldName == FieldName).FirstOrDefault()?.FieldCaption;
        }
    }
}
