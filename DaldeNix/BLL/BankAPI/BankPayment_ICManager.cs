/*
 * Manages bank-API salary payment batches. It gathers a month's payable employees with their bank
 * accounts, validates and stores a batch with its transactions, sends each transaction to the bank
 * service and saves the replies, and later asks the service again to refresh transactions that are
 * not yet successful. It also builds a payment report that can be grouped with total rows. Every
 * public method catches its own exceptions, logs them through SylaTec.ExceptionHandler and returns
 * null, an error string or false instead of throwing. The ErrorMsg and retVal fields are scratch
 * state shared by the validators and Save.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using DaldeNix.DAL.ReportWriter;

using System.IO;
using System.IO.Compression;
using System.Text;

using System.Security.Cryptography;
using System.Net.Mail;
using SpinePayCommon.BO;
using SpinePayCommon.DAL;

using DraroTro.BO.Salary;
using DraroTro.BO;
using DraroTro.BO.BankAPI;
using DraroTro.BLL;
using DraroTro.DAL;
using Newtonsoft.Json;

namespace DaldeNix.BLL.BankAPI
{
    public class BankPayment_ICManager
    {
        /// <summary>
        /// Name handed to Type.GetType in each catch block to tag the logged exception.
        /// </summary>
        private const string MYNAMESPACE = "DaldeNix.BLL";
        /// <summary>
        /// Data-access object for batches and transactions. It is built in the constructor from the
        /// decrypted company code, and LoadAddEmployees, Save and GetPaymentReport replace it with
        /// a fresh instance.
        /// </summary>
        private DAL.BankAPI.BankPayment_ICDB objBankPayment_ICDB = null;
        private SpinePayCommon.BO.SpineUserIdentity objSpineUserIdentity = null;
        /// <summary>
        /// Scratch error text. SylaTec.Validate writes to it by ref, the validators prefix it with
        /// a caption, and Save returns it. It is instance state and is not cleared at the start of
        /// a call, so text from an earlier call can still be present.
        /// </summary>
        private string ErrorMsg = "";
        /// <summary>
        /// Result of the last DAL Delete or Save. Values below 1 mean failure, and Save reads -3 as
        /// a duplicate batch code.
        /// </summary>
        private int retVal = 0;
        public static string MODULENAME = "Salary Payment Master";
        /// <summary>
        /// Decrypted company code that every DAL and manager object created here receives.
        /// </summary>
        private string mCompanyCode = string.Empty;

        public BankPayment_ICManager(SpinePayCommon.BO.SpineUserIdentity objSpineUserIdentity)
        {
            this.objSpineUserIdentity = objSpineUserIdentity;
            // The identity carries the company code encrypted. It is decrypted once here with the
            // application hash key, and that plain value is used from then on.
            mCompanyCode = SylaTec.GlobalFunctions.SpineDecrypt(SylaTec.GlobalFunctions.getHashKey(SylaTec.GlobalFunctions._DOTNETCOSNT), objSpineUserIdentity.CompanyCode);
            objBankPayment_ICDB = new DAL.BankAPI.BankPayment_ICDB(mCompanyCode, objSpineUserIdentity);
        }

        /// <summary>
        /// Checks the batch header one field at a time and stops at the first failure, prefixing
        /// that field's caption to the message SylaTec.Validate left in ErrorMsg. The captions come
        /// from the BankAPI_Batch_IC page-field setup. When the fixed checks pass, it goes on to
        /// any field the page setup marks as mandatory. Returns false on any failure or exception.
        /// </summary>
        private bool ValidateData_Batch(BankAPI_Batch_IC objBankAPI_Batch_IC)
        {
            try
            {
                bool isSuccess = true;

                //Validate Required Field...
                List<SpinePayCommon.BO.PageField> lstPageField = new List<SpinePayCommon.BO.PageField>();
                SpinePayCommon.BLL.PageFieldManager objPageFieldManager = new SpinePayCommon.BLL.PageFieldManager(objSpineUserIdentity);
                // The page-field metadata supplies user-facing captions for the error text and the
                // user-configured mandatory flags checked further down.
                lstPageField = objPageFieldManager.GetList("BankAPI_Batch_IC", false, false);

                if (!SylaTec.Validate.InputString(objBankAPI_Batch_IC.BATCHCODE, ref ErrorMsg, true, true, true, 50, false, false, false, SylaTec.Validate.SpecialChar.Only_a_Shlash_Hypen_Copyright_Undersocre))
                {
                    isSuccess = false;
                    ErrorMsg = FieldCaption(lstPageField, "BATCHCODE") + ErrorMsg;
                }
                else if (!SylaTec.Validate.InputString(objBankAPI_Batch_IC.BATCHREMARK, ref ErrorMsg, true, true, true, 256, false, false, false, SylaTec.Validate.SpecialChar.Only_a_Comma_Shlash_SchoolHyphen_Hypen_Copyright_Colon_Undersocre_Dot_Space))
                {
                    isSuccess = false;
                    ErrorMsg = FieldCaption(lstPageField, "BATCHREMARK") + ErrorMsg;
                }
                else if (!SylaTec.Validate.InputInteger(objBankAPI_Batch_IC.MNTHYEAR, ref ErrorMsg, true, false, 0, 0))
                {
                    isSuccess = false;
                    ErrorMsg = FieldCaption(lstPageField, "MNTHYEAR") + ErrorMsg;
                }
                else if (!SylaTec.Validate.InputDate(objBankAPI_Batch_IC.TRANSDATE, ref ErrorMsg, true, false, new DateTime(), new DateTime()))
                {
                    isSuccess = false;
                    ErrorMsg = FieldCaption(lstPageField, "TRANSDATE") + ErrorMsg;
                }
                else if (!SylaTec.Validate.InputInteger(objBankAPI_Batch_IC.REGISTEREDACCID, ref ErrorMsg, true, false, 0, 0))
                {
                    isSuccess = false;
                    ErrorMsg = FieldCaption(lstPageField, "REGISTEREDACCID") + ErrorMsg;
                }
                else if (!SylaTec.Validate.InputDecimal(objBankAPI_Batch_IC.TOT_PAY_AMT, ref ErrorMsg, false, true, 1, 999999999999))
                {
                    isSuccess = false;
                    ErrorMsg = FieldCaption(lstPageField, "TOT_PAY_AMT") + ErrorMsg;
                }

                if (isSuccess)
                {
                    // Fields already checked above, plus BATCHID and TXNTYPE, are excluded so the
                    // user-defined mandatory pass does not check them a second time.
                    List<string> lstAlreadyValidated = new List<string> { "BATCHID", "BATCHCODE", "BATCHREMARK", "MNTHYEAR", "TRANSDATE", "REGISTEREDACCID", "TXNTYPE", "TOT_PAY_AMT" };
                    var lstPF = lstPageField.Where(a => a.IsMendatory == 1 && !lstAlreadyValidated.Exists(b => b.Equals(a.FieldName))).ToList();
                    if (lstPF != null)
                    {
                        foreach (var item in lstPF)
                        {
                            // Reflection looks up a property with the page field's name. A
                            // mandatory field with no matching property on BankAPI_Batch_IC is
                            // skipped without error.
                            Type t = objBankAPI_Batch_IC.GetType().GetProperty(item.FieldName)?.PropertyType;
                            if (t != null)
                            {
                                var vl = objBankAPI_Batch_IC.GetType().GetProperty(item.FieldName).GetValue(objBankAPI_Batch_IC);
                                // The first mandatory field that fails ends the loop and leaves
                                // its message in ErrorMsg, which Save then returns.
                                isSuccess = SylaTec.Validate.UserDefinedMandatory(item.FieldCaption, t, vl, ref ErrorMsg);
                                if (!isSuccess)
                                    break;
                            }
                        }
                    }
                }

                return isSuccess;
            }
            catch (Exception err)
            {
                Type t = Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Validation failed for Bank Payment master.", err, t, SylaTec.ExceptionHandler.ExceptionType.SpineWarning);
                // This replaces any partial message, so after an exception callers see only this
                // generic text.
                ErrorMsg = " failed to validate!";
                return false;
            }
        }

        /// <summary>
        /// Validates one transaction before it is sent to the bank. It uses the same
        /// stop-at-first-failure style as the batch check, but with fixed English captions instead
        /// of page-field captions. Save calls it only after filling defaults such as CURRENCY,
        /// TRANS_DATE and CUSTOMERINDUCED for new batches, so those values must already be set by
        /// then.
        /// </summary>
        private bool ValidateData_Trans(BankAPI_Trans_IC objBankAPI_Trans_IC)
        {
            try
            {
                bool isSuccess = true;

                if (!SylaTec.Validate.InputString(objBankAPI_Trans_IC.UNIQUEID, ref ErrorMsg, true, true, true, 40, false, false, false, SylaTec.Validate.SpecialChar.Only_Dot_Comma_Shlash_Hypen_Copyright_Colon_Undersocre))
                {
                    isSuccess = false;
                    ErrorMsg = "Unique ID" + ErrorMsg;
                }
                else if (!SylaTec.Validate.InputString(objBankAPI_Trans_IC.DEBITACC, ref ErrorMsg, true, false, true, 34, false, false, false, SylaTec.Validate.SpecialChar.Only_Dot_Comma_Shlash_Hypen_Copyright_Colon_Undersocre))
                {
                    isSuccess = false;
                    ErrorMsg = "Debit Account Number" + ErrorMsg;
                }
                else if (!SylaTec.Validate.InputString(objBankAPI_Trans_IC.CREDITACC, ref ErrorMsg, true, false, true, 34, false, false, false, SylaTec.Validate.SpecialChar.Only_Dot_Comma_Shlash_Hypen_Copyright_Colon_Undersocre))
                {
                    isSuccess = false;
                    ErrorMsg = "Credit Account Number" + ErrorMsg;
                }
                else if (!SylaTec.Validate.InputString(objBankAPI_Trans_IC.IFSC, ref ErrorMsg, true, false, true, 32, false, false, false, SylaTec.Validate.SpecialChar.Only_Dot_Comma_Shlash_Hypen_Copyright_Colon_Undersocre))
                {
                    isSuccess = false;
                    ErrorMsg = "IFSC Code" + ErrorMsg;
                }
                else if (!SylaTec.Validate.InputDecimal(objBankAPI_Trans_IC.PAY_AMT, ref ErrorMsg, true, true, 1, 999999999999))
                {
                    isSuccess = false;
                    ErrorMsg = "Pay Amount" + ErrorMsg;
                }
                else if (!SylaTec.Validate.InputString(objBankAPI_Trans_IC.CURRENCY, ref ErrorMsg, true, false, true, 3, false, false, false, SylaTec.Validate.SpecialChar.Only_Dot_Comma_Shlash_Hypen_Copyright_Colon_Undersocre))
                {
                    isSuccess = false;
                    ErrorMsg = "Currency" + ErrorMsg;
                }
                else if (!SylaTec.Validate.InputString(objBankAPI_Trans_IC.TXNTYPE, ref ErrorMsg, true, false, true, 11, false, false, false, SylaTec.Validate.SpecialChar.Only_Dot_Comma_Shlash_Hypen_Copyright_Colon_Undersocre_Space))
                {
                    isSuccess = false;
                    ErrorMsg = "Transaction Type" + ErrorMsg;
                }
                else if (!SylaTec.Validate.InputString(objBankAPI_Trans_IC.PAYEENAME, ref ErrorMsg, true, false, true, 80, false, false, false, SylaTec.Validate.SpecialChar.Only_Dot_Comma_Shlash_Hypen_Copyright_Colon_Undersocre_Space))
                {
                    isSuccess = false;
                    ErrorMsg = "Payee Name" + ErrorMsg;
                }
                else if (!SylaTec.Validate.InputString(objBankAPI_Trans_IC.REMARKS, ref ErrorMsg, false, true, true, 255, false, false, false, SylaTec.Validate.SpecialChar.Only_a_Comma_Shlash_SchoolHyphen_Hypen_Copyright_Colon_Undersocre_Dot_Space))
                {
                    isSuccess = false;
                    ErrorMsg = "Remark" + ErrorMsg;
                }
                else if (!SylaTec.Validate.InputString(objBankAPI_Trans_IC.CUSTOMERINDUCED, ref ErrorMsg, false, false, true, 1, false, false, false, SylaTec.Validate.SpecialChar.Only_Dot_Comma_Shlash_Hypen_Copyright_Colon_Undersocre))
                {
                    isSuccess = false;
                    ErrorMsg = "Customer induced" + ErrorMsg;
                }
                else if (!SylaTec.Validate.InputString(objBankAPI_Trans_IC.UTRNUMBER, ref ErrorMsg, false, false, true, 32, false, false, false, SylaTec.Validate.SpecialChar.Only_Dot_Comma_Shlash_Hypen_Copyright_Colon_Undersocre))
                {
                    isSuccess = false;
                    ErrorMsg = "UTR Number" + ErrorMsg;
                }
                else if (!SylaTec.Validate.InputDate(objBankAPI_Trans_IC.TRANS_DATE, ref ErrorMsg, true, false, new DateTime(), new DateTime()))
                {
                    isSuccess = false;
                    ErrorMsg = "Transaction date" + ErrorMsg;
                }
                else if (!SylaTec.Validate.InputInteger(objBankAPI_Trans_IC.emp_code, ref ErrorMsg, true, false, 0, 0))
                {
                    isSuccess = false;
                    ErrorMsg = "Emp Code" + ErrorMsg;
                }

                return isSuccess;
            }
            catch (Exception err)
            {
                Type t = Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Validation failed for Bank Payment master.", err, t, SylaTec.ExceptionHandler.ExceptionType.SpineWarning);
                ErrorMsg = " failed to validate!";
                return false;
            }
        }

        /// <summary>
        /// Returns every batch header from the DAL unchanged. On error it logs and returns null, so
        /// callers must treat null differently from an empty list.
        /// </summary>
        public List<BankAPI_Batch_IC> GetList()
        {
            try
            {
                List<BankAPI_Batch_IC> lstBankAPI_Batch_IC = null;
                lstBankAPI_Batch_IC = objBankPayment_ICDB.GetList();
                return lstBankAPI_Batch_IC;
            }
            catch (Exception err)
            {
                Type t = Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Cannot fetch Payment Master list.", err, t, SylaTec.ExceptionHandler.ExceptionType.SpineError);
                return null;
            }
        }

        /// <summary>
        /// Deletes a batch through the DAL. It returns an empty string on success, or the
        /// DeleteError resource text when the DAL reports fewer than one affected row or throws.
        /// The user-log entry is written only after a successful delete, and a failed log write
        /// does not change the result.
        /// </summary>
        public string Delete(BankAPI_Batch_IC objBankAPI_Batch_IC)
        {
            try
            {
                retVal = objBankPayment_ICDB.Delete(objBankAPI_Batch_IC);
                if (retVal < 1)
                {
                    return SylaTec.Properties.Resources.DeleteError;
                }
                else
                {
                    AddLog(UserLog.UserLogMode.DELETE, objBankAPI_Batch_IC);
                    return "";
                }
            }
            catch (Exception err)
            {
                Type t = Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Cannot delete Payment master.", err, t, SylaTec.ExceptionHandler.ExceptionType.SpineError);
                return SylaTec.Properties.Resources.DeleteError;
            }
        }

        /// <summary>
        /// Builds the candidate transactions for one salary month with two queries. The report
        /// writer first selects the company's eligible employees with their payable amount, then
        /// the employee report writer fetches their bank details for the requested account base
        /// type. Employees with no matching bank row are reported instead of returned, and
        /// employees whose rounded amount is not above zero are dropped. Returns null when the
        /// first query gives no rows or when anything throws. errMsg receives the report writer's
        /// error text.
        /// </summary>
        public List<BankAPI_Trans_IC> LoadAddEmployees(SpinePayCommon.BO.GenerateStatement objGenerateStatement, DraroTro.BO.SingleSelection objSingleSelection, bool isPayable, string filePath, string ErrorLogfileName, ref string errMsg, ref string WarnMsg)
        {
            try
            {
                DataTable dtValidatedEmployee = null;
                DataTable dt = null;
                string amountCol = "";
                errMsg = string.Empty;
                List<BankAPI_Trans_IC> lstFinal = null;
                List<BankAPI_Trans_IC> lstExistingEmployees = null;
                BankAPI_Trans_IC objBankAPI_Trans_IC = null;
                SpinePayCommon.BO.FilterAndFields objFilterAndFields = null;
                DraroTro.BO.Salary.SalaryMonth objMonthObj = null;
                StringBuilder errBuilder = new StringBuilder();

                var objReportWriterDB = new DaldeNix.DAL.ReportWriter.ReportWriterDB(mCompanyCode);
                var objMnthDB = new DaldeNix.DAL.SalaryMonthDB(mCompanyCode);
                List<SpinePayCommon.BO.PageField> lstPageField = null;

                var objAppSetUpManager = new SpinePayCommon.BLL.AppSetUpManager(objSpineUserIdentity);
                var objBankDetailManager = new DraroTro.BLL.EmployeeInfo.BankDetailManager(objSpineUserIdentity);
                // The account base type list is used only to turn the AccBaseType value into
                // display text for the missing-bank-detail message.
                var lstEnAcc = objBankDetailManager.GetAccBaseList();

                // Payable runs take the amount column from the request's SalaryType. Other runs
                // read the PaymentCol value from the Process app setup.
                if (isPayable)
                {
                    amountCol = objGenerateStatement.SalaryType;
                }
                else
                {
                    var lstappSetUpDetail = objAppSetUpManager.GetList("Process", false);
                    amountCol = Convert.ToString(SpinePayCommon.BLL.AppSetUpManager.GetSetupValue(lstappSetUpDetail, "PaymentCol"));
                }

                // 1st stage filters
                lstPageField = new List<SpinePayCommon.BO.PageField>();
                lstPageField.Add(new SpinePayCommon.BO.PageField { TabName = "empinfo", FieldName = "emp_code", DefaultCaption = "emp_code", FieldCaption = "emp_code" });
                lstPageField.Add(new SpinePayCommon.BO.PageField { TabName = "empinfo", FieldName = "emp_name", DefaultCaption = "emp_name", FieldCaption = "emp_name", Sorting = objGenerateStatement.OrderBy == "EmpName" });
                lstPageField.Add(new SpinePayCommon.BO.PageField { TabName = "empinfo", FieldName = "emp_t_code", DefaultCaption = "emp_t_code", FieldCaption = "emp_t_code", Sorting = objGenerateStatement.OrderBy == "EmpCode" });
                // The payment-mode filter is cleared on the caller's own object, so no pay-mode
                // restriction applies.
                objGenerateStatement.objReportFilters.payMode = "";
                // Each amount choice becomes a column captioned Amount. "Net Paid" reads
                // allowsal.NETPAID, "Net Salary" reads net_sal, and "Non Salary" passes the
                // expression net_sal - allowsal.netpaid as the field name. Any other value is
                // treated as a varsal column of that name, or an empty name when it is null.
                if (amountCol == "Net Paid")
                {
                    lstPageField.Add(new SpinePayCommon.BO.PageField { TabName = "allowsal", FieldName = "NETPAID", DefaultCaption = "Amount", FieldCaption = "Amount", ColType = "SALARY" });
                }
                else if (amountCol == "Net Salary")
                {
                    lstPageField.Add(new SpinePayCommon.BO.PageField { TabName = "allowsal", FieldName = "net_sal", DefaultCaption = "Amount", FieldCaption = "Amount", ColType = "SALARY" });
                }
                else if (amountCol == "Non Salary")
                {
                    lstPageField.Add(new SpinePayCommon.BO.PageField { TabName = "allowsal", FieldName = "net_sal - allowsal.netpaid", DefaultCaption = "Amount", FieldCaption = "Amount", ColType = "SALARY" });
                }
                else
                {
                    lstPageField.Add(new SpinePayCommon.BO.PageField { TabName = "varsal", FieldName = amountCol ?? "", DefaultCaption = "Amount", FieldCaption = "Amount", ColType = "SALARY" });
                }

                objMonthObj = objMnthDB.GetItem(objGenerateStatement.objReportFilters.fromMnth_year);
                objFilterAndFields = new SpinePayCommon.BO.FilterAndFields();
                objFilterAndFields.PageFieldList = lstPageField;
                // A single-month range is forced by copying fromMnth_year into toMnth_year. This
                // changes the caller's objGenerateStatement.
                objGenerateStatement.objReportFilters.toMnth_year = objGenerateStatement.objReportFilters.fromMnth_year;
                objFilterAndFields.ReportFilters = objGenerateStatement.objReportFilters;
                // The two master flags are always set as opposites, so exactly one of actual or
                // latest master data applies.
                objFilterAndFields.ReportFilters.BaseOnMasterActual = objGenerateStatement.objStandardFilters.BasedOnMasterActual;
                objFilterAndFields.ReportFilters.BaseOnMasterLatest = !objGenerateStatement.objStandardFilters.BasedOnMasterActual;
                objFilterAndFields.Filters = objGenerateStatement.objStandardFilters;
                objFilterAndFields.ReportFilters.BatchId = Convert.ToInt32(objSingleSelection.Sngl_BatchID);
                objFilterAndFields.CurrentEmpFilter = new SpinePayCommon.BO.CurrentEmpFilter();
                // DoNotIncludeFNFEmp selects the ExcludeUnSettled employee status. Otherwise
                // unsettled employees are included.
                if (objGenerateStatement.DoNotIncludeFNFEmp)
                {
                    objFilterAndFields.Filters.EmployeeStatus = "ExcludeUnSettled";
                }
                else
                {
                    objFilterAndFields.Filters.EmployeeStatus = "IncludeUnSettled";
                }
                // The employee date window comes from the salary-month record when one exists.
                // Otherwise it spans the calendar month, from its first day to the day before the
                // next month's first day. For example, a February start ends on the 28th or 29th.
                if (objMonthObj != null)
                {
                    objFilterAndFields.Filters.EmpFromDate = objMonthObj.DtFrom1;
                    objFilterAndFields.Filters.EmpToDate = objMonthObj.DtTo1;
                }
                else
                {
                    objFilterAndFields.Filters.EmpFromDate = SylaTec.CommonFunctions.GetStartDateOfMonth(objGenerateStatement.objReportFilters.fromMnth_year);
                    objFilterAndFields.Filters.EmpToDate = SylaTec.CommonFunctions.GetStartDateOfMonth(objGenerateStatement.objReportFilters.fromMnth_year).AddMonths(1).AddDays(-1);
                }

                SpinePayCommon.BO.ExtraFilterCondition objExtraFilterCondition = new SpinePayCommon.BO.ExtraFilterCondition();
                // Restricts the first query to the company given by Compid.
                objExtraFilterCondition.FilterCondition += " AND empinfo.compid = " + objGenerateStatement.Compid + " ";
                objExtraFilterCondition.lstFilterCondTables = null;
                objFilterAndFields.ExtraFilterCondition = objExtraFilterCondition;

                // errMsg is overwritten by this call, whatever the caller passed in.
                dtValidatedEmployee = objReportWriterDB.GetReportWriterData(objFilterAndFields, objSpineUserIdentity, ref errMsg, false, false);
                if (dtValidatedEmployee != null && dtValidatedEmployee.Rows.Count > 0)
                {
                    // Employee keys keep the order in which the first query returned them, and the
                    // final list follows this order.
                    List<int> lstEmp = dtValidatedEmployee.AsEnumerable().Select<DataRow, int>(x => Convert.ToInt32(x["emp_code"])).ToList();
                    lstFinal = new List<BankAPI_Trans_IC>();

                    // The second query uses a new field list of identity and bank columns. CardNo
                    // is captioned "Account Number", which is the column name read back below.
                    lstPageField = new List<SpinePayCommon.BO.PageField>();
                    lstPageField.Add(new SpinePayCommon.BO.PageField { TabName = "empinfo", FieldName = "emp_code" });
                    lstPageField.Add(new SpinePayCommon.BO.PageField { TabName = "empinfo", FieldName = "emp_t_code" });
                    lstPageField.Add(new SpinePayCommon.BO.PageField { TabName = "empinfo", FieldName = "emp_name" });
                    lstPageField.Add(new SpinePayCommon.BO.PageField { TabName = "BankDetail", FieldName = "CardNo", DefaultCaption = "Account Number", FieldCaption = "Account Number" });
                    lstPageField.Add(new SpinePayCommon.BO.PageField { TabName = "BankDetail", FieldName = "IFSCCode", DefaultCaption = "IFSCCode", FieldCaption = "IFSCCode" });
                    lstPageField.Add(new SpinePayCommon.BO.PageField { TabName = "BankDetail", FieldName = "BranchName", DefaultCaption = "BranchName", FieldCaption = "BranchName" });
                    lstPageField.Add(new SpinePayCommon.BO.PageField { TabName = "BankDetail", FieldName = "AccBaseType", DefaultCaption = "AccBaseType", FieldCaption = "AccBaseType", KeyInfo = "C" });
                    lstPageField.Add(new SpinePayCommon.BO.PageField { TabName = "BankDetail", FieldName = "BenefiName", DefaultCaption = "BenefiName", FieldCaption = "BenefiName" });
                    objFilterAndFields.PageFieldList = lstPageField;
                    objFilterAndFields.ExtraFilterCondition = new SpinePayCommon.BO.ExtraFilterCondition();
                    // The second filter limits bank rows to the company, the requested AccBaseType
                    // and the employees from the first query, passed as a comma-separated IN list.
                    objExtraFilterCondition.FilterCondition = " AND empinfo.compid = " + objGenerateStatement.Compid + "  AND BankDetail.AccBaseType = " + objGenerateStatement.AccBaseType + "  AND BankDetail.emp_code IN (" + SylaTec.CsharpHelper.ConvertToCommaSeperatedString(lstEmp) + ")";
                    objFilterAndFields.ExtraFilterCondition.FilterCondition = objExtraFilterCondition.FilterCondition;
                    // The standard filters are replaced with an empty set, so the first query's
                    // employee status and date window are not applied to the bank-detail lookup.
                    objFilterAndFields.Filters = new DraroTro.BO.StandardFilters();

                    var objEmployeeRep = new DraroTro.DAL.EmployeeReportWriterDB(mCompanyCode, objSpineUserIdentity);
                    dt = objEmployeeRep.GetDataForReport(objFilterAndFields, 0);

                    objBankPayment_ICDB = new DAL.BankAPI.BankPayment_ICDB(mCompanyCode, objSpineUserIdentity);
                    lstExistingEmployees = objBankPayment_ICDB.GetList(0).Where(x => x.MNTHYEAR >= objGenerateStatement.objReportFilters.fromMnth_year && x.MNTHYEAR <= objGenerateStatement.objReportFilters.toMnth_year).ToList();

                    foreach (int emp_code in lstEmp)
                    {
                        // SingleOrDefault expects at most one bank row per employee. Two rows for
                        // the same emp_code throw, and the catch then returns null for the whole
                        // call.
                        DataRow dr = dt.AsEnumerable().SingleOrDefault(r => r.Field<int>("emp_code") == emp_code);
                        if (dr != null)
                        {
                            objBankAPI_Trans_IC = new BankAPI_Trans_IC();

                            objBankAPI_Trans_IC.emp_code = Convert.ToInt32(dr["emp_code"]);
                            objBankAPI_Trans_IC.emp_t_code = Convert.ToString(dr["emp_t_code"]);
                            objBankAPI_Trans_IC.emp_name = Convert.ToString(dr["emp_name"]);
                            objBankAPI_Trans_IC.MNTHYEAR = objGenerateStatement.objReportFilters.fromMnth_year;
                            objBankAPI_Trans_IC.CREDITACC = Convert.ToString(dr["Account Number"]);
                            objBankAPI_Trans_IC.IFSC = Convert.ToString(dr["IFSCCode"]);
                            // The amount is read as text from the first query's Amount column for
                            // the same employee, then converted. An empty value, as from a DB
                            // null, makes Convert.ToDecimal throw.
                            objBankAPI_Trans_IC.TOT_PAY_AMT = Convert.ToDecimal(dtValidatedEmployee.AsEnumerable().Where(x => Convert.ToInt32(x["emp_code"]) == Convert.ToInt32(dr["emp_code"])).Select(x => Convert.ToString(x["Amount"])).FirstOrDefault());
                            objBankAPI_Trans_IC.PAYEENAME = Convert.ToString(dr["BenefiName"]);
                            // PAY_AMT is the total rounded to two decimals by the SylaTec helper.
                            // It is the amount sent to the bank and checked later by
                            // ValidateData_Trans.
                            objBankAPI_Trans_IC.PAY_AMT = SylaTec.CommonFunctions.RoundOff(Convert.ToDecimal(objBankAPI_Trans_IC.TOT_PAY_AMT), 2);

                            // Masking keeps the last four characters. For example, "123456789012"
                            // becomes "XXXXXXXX9012". Accounts of four characters or fewer get no
                            // mask.
                            int accLen = objBankAPI_Trans_IC.CREDITACC.Length;
                            if (!string.IsNullOrWhiteSpace(objBankAPI_Trans_IC.CREDITACC) && accLen > 4)
                            {
                                objBankAPI_Trans_IC.CREDITACCMask = Convert.ToString(objBankAPI_Trans_IC.CREDITACC).Replace(Convert.ToString(objBankAPI_Trans_IC.CREDITACC).Substring(0, accLen - 4), new string('X', accLen - 4));
                            }

                            // Zero or negative payments are left out of the result without any
                            // message.
                            if (objBankAPI_Trans_IC.PAY_AMT > 0)
                            {
                                lstFinal.Add(objBankAPI_Trans_IC);
                            }
                        }
                        else
                        {
                            // Without a bank row, the employee's name and code are taken from the
                            // first query so the message can identify them.
                            string empName = dtValidatedEmployee.AsEnumerable().Where(x => Convert.ToInt32(x["emp_code"]) == emp_code).Select(x => Convert.ToString(x["emp_name"])).FirstOrDefault();
                            string empCode = dtValidatedEmployee.AsEnumerable().Where(x => Convert.ToInt32(x["emp_code"]) == emp_code).Select(x => Convert.ToString(x["emp_t_code"])).FirstOrDefault();
                            string baseType = lstEnAcc?.Where(x => x.ItemVal == objGenerateStatement.AccBaseType).FirstOrDefault()?.ItemText;
                            // Messages are joined with newlines, with no leading blank line.
                            if (errBuilder.Length > 0)
                            {
                                errBuilder.Append(Environment.NewLine);
                            }
                            errBuilder.Append(empName + "-" + empCode + " : Bank Detail is not available for Account Base Type '" + baseType + "'.");
                        }
                    }
                }

                // Only non-payable runs write the error log. Any old file is deleted first, so a
                // run with no errors leaves no file, and a new file is written when messages
                // exist. filePath and ErrorLogfileName are joined directly, so filePath must end
                // with a directory separator. Payable runs discard the collected messages.
                if (!isPayable)
                {
                    if (!Directory.Exists(filePath))
                        Directory.CreateDirectory(filePath);

                    if (File.Exists(filePath + ErrorLogfileName))
                        File.Delete(filePath + ErrorLogfileName);

                    if (errBuilder.Length > 0)
                    {
                        using (StreamWriter writer = new StreamWriter(filePath + ErrorLogfileName))
                        {
                            writer.WriteLine(errBuilder.ToString());
                        }
                        // WarnMsg is assigned only here. Otherwise it keeps whatever value the
                        // caller passed in.
                        WarnMsg = "Employee details missing, please view the error log file.";
                    }
                }
                return lstFinal;
            }
            catch (Exception err)
            {
                Type t = Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Cannot fetch employee for Payment Master list.", err, t, SylaTec.ExceptionHandler.ExceptionType.SpineError);
                return null;
            }
        }

        /// <summary>
        /// Loads a batch's transactions and refreshes each one whose STATUS is not exactly
        /// "SUCCESS" by asking the bank service, using the credentials of the account the batch was
        /// registered with. The filtered list holds the same objects as the full list, so refreshed
        /// values show up in the returned list too. The refreshed rows and a recalculated batch
        /// status are then saved.
        /// </summary>
        public List<BankAPI_Trans_IC> GetList(int batchId)
        {
            try
            {
                var lstBankAPI_Trans_IC = objBankPayment_ICDB.GetList(batchId);

                // The comparison is case-sensitive, so a status in any other casing is queried
                // again.
                var lstInproccess = lstBankAPI_Trans_IC?.Where(x => x.STATUS != "SUCCESS")?.ToList();
                int cntSuccess = 0, cntFailed = 0;
                string status = "Completed";

                if (lstInproccess != null && lstInproccess.Count > 0)
                {
                    var objBatchDetails = objBankPayment_ICDB.GetItem(batchId);
                    var icManager = new Registration_ICManager(objSpineUserIdentity);
                    // Calling .Value on REGISTEREDACCID throws when the batch has none, and the
                    // catch then returns null.
                    var objRegistratedDetails = icManager.GetItem(objBatchDetails.REGISTEREDACCID.Value);

                    if (objRegistratedDetails != null)
                    {
                        // Each in-process row is queried by its UNIQUEID. A null reply leaves the
                        // row's fields as they were, but the row is still counted below.
                        lstInproccess.ForEach(x =>
                        {
                            var objTransactionInquiry = new TransactionInquiry();
                            objTransactionInquiry.AGGRID = objRegistratedDetails.AGGRID;
                            objTransactionInquiry.CORPID = objRegistratedDetails.CORPID;
                            objTransactionInquiry.USERID = objRegistratedDetails.USERID;
                            objTransactionInquiry.URN = objRegistratedDetails.URN;
                            objTransactionInquiry.UNIQUEID = x.UNIQUEID;

                            var objTransRes = GetTransactionInquiry(objTransactionInquiry);
                            if (objTransRes != null)
                            {
                                x.RESPONSE = objTransRes.RESPONSE;
                                x.STATUS = objTransRes.STATUS;
                                x.URN = objTransRes.URN;
                                x.UNIQUEID = objTransRes.UNIQUEID;
                                x.UTRNUMBER = objTransRes.UTRNUMBER;
                            }

                            // SUCCESS, DUPLICATE and the pending and processing statuses count as
                            // good, matched without regard to case. Any other status, including
                            // null, counts as failed.
                            if (x.STATUS != null && (x.STATUS.ToUpper() == "SUCCESS" || x.STATUS.ToUpper() == "PENDING FOR PROCESSING" || x.STATUS.ToUpper() == "PENDING FOR APPROVAL" || x.STATUS.ToUpper() == "PENDING" || x.STATUS.ToUpper() == "DUPLICATE" || x.STATUS.ToUpper() == "PROCESSING"))
                                cntSuccess++;
                            else
                                cntFailed++;
                        });

                        // The batch status is computed over the re-queried rows only. All good
                        // gives Completed, a mix gives Partially Processed, and no good row gives
                        // Failed. For example, 3 good and 1 failed gives Partially Processed.
                        if (cntSuccess > 0 && cntFailed == 0)
                        {
                            objBatchDetails.BATCHSTATUS = "Completed";
                        }
                        else if (cntSuccess > 0 && cntFailed > 0)
                        {
                            objBatchDetails.BATCHSTATUS = "Partially Processed";
                        }
                        else
                        {
                            objBatchDetails.BATCHSTATUS = "Failed";
                        }

                        // Only the re-queried rows are passed to the DAL, together with the
                        // updated batch header.
                        objBankPayment_ICDB.Save(lstInproccess, objBatchDetails);
                    }
                }
                return lstBankAPI_Trans_IC;
            }
            catch (Exception err)
            {
                Type t = Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Cannot fetch Payment Master list.", err, t, SylaTec.ExceptionHandler.ExceptionType.SpineError);
                return null;
            }
        }

        /// <summary>
        /// Returns one batch header from the DAL, or null on error.
        /// </summary>
        public BankAPI_Batch_IC GetItem(int batchId)
        {
            try
            {
                BankAPI_Batch_IC objBankAPI_Batch_IC = null;
                objBankAPI_Batch_IC = objBankPayment_ICDB.GetItem(batchId);
                return objBankAPI_Batch_IC;
            }
            catch (Exception err)
            {
                Type t = Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Cannot fetch Payment Master list.", err, t, SylaTec.ExceptionHandler.ExceptionType.SpineError);
                return null;
            }
        }

        /// <summary>
        /// Saves a batch with its transactions, sends each transaction to the bank, then saves
        /// again with the replies. New batches (BATCHID 0) first have the registered account's
        /// identifiers and fixed defaults written onto every transaction. Validation runs the batch
        /// check first and then each transaction until one fails. Returns an empty string on
        /// success, a duplicate-batch message when the DAL returns -3, or other error text
        /// otherwise.
        /// </summary>
        public string Save(List<BankAPI_Trans_IC> lstBankAPI_Trans_IC, ref BankAPI_Batch_IC objBankAPI_Batch_IC)
        {
            try
            {
                // This starts as false, so an empty transaction list never reaches the DAL, and
                // the method returns ErrorMsg.
                var isSuccess = false;
                objBankPayment_ICDB = new DAL.BankAPI.BankPayment_ICDB(mCompanyCode, objSpineUserIdentity);
                var batchId = objBankAPI_Batch_IC.BATCHID;
                if (batchId == 0)
                {
                    var icManager = new Registration_ICManager(objSpineUserIdentity);
                    // If no registration is found for REGISTEREDACCID, the transactions are left
                    // without these identifiers and defaults before validation.
                    var objRegistratedDetails = icManager.GetItem(objBankAPI_Batch_IC.REGISTEREDACCID.Value);
                    if (objRegistratedDetails != null)
                    {
                        lstBankAPI_Trans_IC.ForEach(x =>
                        {
                            x.AGGRID = objRegistratedDetails.AGGRID;
                            x.AGGRNAME = objRegistratedDetails.AGGRNAME;
                            x.CORPID = objRegistratedDetails.CORPID;
                            x.USERID = objRegistratedDetails.USERID;
                            x.URN = objRegistratedDetails.URN;
                            x.TRANS_DATE = DateTime.Now;
                            x.CURRENCY = "INR";
                            x.CUSTOMERINDUCED = "Y";
                            x.UTRNUMBER = "1001";
                            // AMOUNT is the text form of the rounded PAY_AMT.
                            x.AMOUNT = Convert.ToString(x.PAY_AMT);
                            x.REMARKS = x.REMARKS == null ? "" : x.REMARKS.Trim();
                            // PAYEENAME is trimmed without a null check, so a null payee name
                            // throws and Save returns SaveError.
                            x.PAYEENAME = x.PAYEENAME.Trim();
                        });
                    }

                    // Only new batches get the current time as TRANSDATE. Existing batches keep
                    // their stored date.
                    objBankAPI_Batch_IC.TRANSDATE = DateTime.Now;
                }

                if (ValidateData_Batch(objBankAPI_Batch_IC))
                {
                    foreach (BankAPI_Trans_IC objItem in lstBankAPI_Trans_IC)
                    {
                        isSuccess = ValidateData_Trans(objItem);
                        if (!isSuccess)
                            break;
                    }
                }

                if (isSuccess)
                {
                    // The first save stores the batch and transactions before any transaction is
                    // sent. A duplicate batch code (-3) or a failed save therefore ends the run
                    // with nothing sent.
                    retVal = objBankPayment_ICDB.Save(lstBankAPI_Trans_IC, objBankAPI_Batch_IC);
                    if (retVal < 1)
                        return retVal == -3 ? "Payment Batch '" + objBankAPI_Batch_IC.BATCHCODE + "'  already exists" : (ErrorMsg == string.Empty ? SylaTec.Properties.Resources.SaveError : ErrorMsg);

                    bool isfirstemployee = false;
                    bool otpfailed = false;
                    // The first transaction is sent with its OTP and CUSTOMERINDUCED set to "Y".
                    // Each later one gets an empty OTP, CUSTOMERINDUCED set to "N", and a fresh
                    // UNIQUEID made from a GUID with hyphens removed and upper-cased, which is 32
                    // characters.
                    foreach (BankAPI_Trans_IC item in lstBankAPI_Trans_IC)
                    {
                        if (lstBankAPI_Trans_IC.IndexOf(item) == 0)
                        {
                            item.CUSTOMERINDUCED = "Y";
                            isfirstemployee = true;
                        }
                        else
                        {
                            item.OTP = "";
                            item.CUSTOMERINDUCED = "N";
                            item.UNIQUEID = Guid.NewGuid().ToString().Replace("-", "").ToUpper();
                            isfirstemployee = false;
                        }

                        // A null reply leaves the item's response fields untouched, and nothing is
                        // logged for it.
                        var objBankAPI_TransResponse_IC = MakeTransactionOTP(item, isfirstemployee);
                        if (objBankAPI_TransResponse_IC != null)
                        {
                            item.RESPONSE = objBankAPI_TransResponse_IC.RESPONSE;
                            item.STATUS = objBankAPI_TransResponse_IC.STATUS;
                            item.URN = objBankAPI_TransResponse_IC.URN;
                            item.REQID = objBankAPI_TransResponse_IC.REQID;

                            if (!string.IsNullOrEmpty(objBankAPI_TransResponse_IC.ERRORCODE))
                            {
                                item.ErrMsg = "Error Code: " + objBankAPI_TransResponse_IC.ERRORCODE + ", " + objBankAPI_TransResponse_IC.Message;

                                // Error code 107889 on the first transaction stops the loop, so no
                                // later transaction is sent. Every item is then stamped with that
                                // code's message before the second save.
                                if (isfirstemployee == true && objBankAPI_TransResponse_IC.ERRORCODE == "107889")
                                {
                                    otpfailed = true;
                                    break;
                                }
                            }

                            // Each bank reply is written through the exception logger at
                            // SpineError level with a null exception. The entry records emp_code,
                            // the response and the status.
                            SylaTec.ExceptionHandler.ExceptionLog(String.Format("Response with Value {0} : Repsonse {1} Status : {2}", item.emp_code, objBankAPI_TransResponse_IC.RESPONSE, objBankAPI_TransResponse_IC.STATUS), null, Type.GetType(MYNAMESPACE), SylaTec.ExceptionHandler.ExceptionType.SpineError);
                        }
                    }

                    if (otpfailed)
                    {
                        lstBankAPI_Trans_IC.ForEach(x => x.ErrMsg ="Error Code: 107889, Invalid OPT.");
                    }

                    // The second save stores the bank responses, statuses and error messages for
                    // the same batch.
                    retVal = objBankPayment_ICDB.Save(lstBankAPI_Trans_IC, objBankAPI_Batch_IC);

                    if (retVal < 1)
                    {
                        if (retVal == -3)
                        {
                            return "Payment Batch '" + objBankAPI_Batch_IC.BATCHCODE + "'  already exists";
                        }
                        else
                        {
                            if (ErrorMsg == string.Empty)
                                return SylaTec.Properties.Resources.SaveError;
                            else
                                return ErrorMsg;

                        }
                    }
                    else
                    {
                        // The log mode depends on the BATCHID read before saving: 0 means the
                        // batch was added, and any other value means it was edited.
                        AddLog(batchId == 0 ? UserLog.UserLogMode.ADD : UserLog.UserLogMode.EDIT, objBankAPI_Batch_IC);
                        return "";
                    }
                }
                else
                {
                    return ErrorMsg;
                }
            }
            catch (Exception err)
            {
                Type t = Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Cannot save Payment Detail.", err, t, SylaTec.ExceptionHandler.ExceptionType.SpineError);
                return SylaTec.Properties.Resources.SaveError;
            }
        }

        /// <summary>
        /// Requests an OTP from the bank service's Create endpoint for the registered account
        /// regId. The request carries a new 32-character upper-case GUID as UNIQUEID, which is
        /// copied onto the response so the caller gets the id the OTP was requested under. Returns
        /// null when the registration is missing, when the reply is empty or equals the
        /// contact-error resource text, or on any exception.
        /// </summary>
        public CreateOTPResponse GenerateOTPNumber(int regId)
        {
            try
            {
                Registration_ICManager icManager = new Registration_ICManager(objSpineUserIdentity);
                var objRegistratedDetails = icManager.GetItem(regId);

                CreateOTPResponse objCreateOTPResponse = null;
                if (objRegistratedDetails != null)
                {
                    var objCreateOTP = new CreateOTP();
                    objCreateOTP.AGGRID = objRegistratedDetails.AGGRID;
                    objCreateOTP.AGGRNAME = objRegistratedDetails.AGGRNAME;
                    objCreateOTP.CORPID = objRegistratedDetails.CORPID;
                    objCreateOTP.USERID = objRegistratedDetails.USERID;
                    objCreateOTP.URN = objRegistratedDetails.URN;
                    objCreateOTP.UNIQUEID = Guid.NewGuid().ToString().Replace("-", "").ToUpper();

                    string JSONformat = Newtonsoft.Json.JsonConvert.SerializeObject(objCreateOTP);
                    string serviceResponse = Registration_ICManager.BankAPIPost("Create", JSONformat, false);
                    if (!string.IsNullOrEmpty(serviceResponse) && serviceResponse != SylaTec.Properties.Resources.ContactErrICICI)
                    {
                        objCreateOTPResponse = Newtonsoft.Json.JsonConvert.DeserializeObject<CreateOTPResponse>(serviceResponse);
                        if (objCreateOTPResponse != null)
                        {
                            objCreateOTPResponse.UNIQUEID = objCreateOTP.UNIQUEID;
                        }
                    }
                }

                return objCreateOTPResponse;
            }
            catch (Exception err)
            {
                Type t = Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Cannot GenerateOTPNumber for Payment Master.", err, t, SylaTec.ExceptionHandler.ExceptionType.SpineError);
                return null;
            }
        }

        /// <summary>
        /// Posts the caller's BalanceInquiry as JSON to the BalanceInquiry endpoint and
        /// deserializes the reply. Unlike GenerateOTPNumber, the caller must fill in the
        /// credentials. An empty reply or the contact-error resource text gives null, and so does
        /// any exception.
        /// </summary>
        public BalInquiryResponse GetBalanceInquiry(BalanceInquiry objBalanceInquiry)
        {
            try
            {
                string JSONformat = Newtonsoft.Json.JsonConvert.SerializeObject(objBalanceInquiry);
                string serviceResponse = Registration_ICManager.BankAPIPost("BalanceInquiry", JSONformat, false);

                BalInquiryResponse objBalInquiryRes = null;
                if (!string.IsNullOrEmpty(serviceResponse) && serviceResponse != SylaTec.Properties.Resources.ContactErrICICI)
                {
                    objBalInquiryRes = Newtonsoft.Json.JsonConvert.DeserializeObject<BalInquiryResponse>(serviceResponse);
                }

                return objBalInquiryRes;
            }
            catch (Exception err)
            {
                Type t = Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Cannot fetch account balance for Payment Master.", err, t, SylaTec.ExceptionHandler.ExceptionType.SpineError);
                return null;
            }
        }


        /// <summary>
        /// Sends one transaction as JSON to the TransactionOTP endpoint and returns the
        /// deserialized reply. Save calls it once per transaction, and only the first transaction
        /// is sent with its OTP. Returns null for an empty or contact-error reply and on any
        /// exception.
        /// </summary>
        public BankAPI_TransResponse_IC MakeTransactionOTP(BankAPI_Trans_IC objBankAPI_Trans_IC, bool isFirstEmployee)
        {
            try
            {
                BankAPI_TransResponse_IC objBankAPI_TransResponse_IC = null;
                string JSONformat = Newtonsoft.Json.JsonConvert.SerializeObject(objBankAPI_Trans_IC);

                if (!isFirstEmployee)
                {
                    // For later transactions the OTP property is cut out of the JSON text by
                    // removing the 9 characters that start at the quote before the first
                    // occurrence of OTP. When Save has set OTP to an empty string and another
                    // property follows, that span is "OTP":"", including the comma, so the request
                    // carries no OTP key.
                    string otp = JSONformat.Substring(JSONformat.IndexOf("OTP") - 1, 9);
                    JSONformat = JSONformat.Replace(otp, "");
                }

                string serviceResponse = Registration_ICManager.BankAPIPost("TransactionOTP", JSONformat, false);

                if (!string.IsNullOrEmpty(serviceResponse) && serviceResponse != SylaTec.Properties.Resources.ContactErrICICI)
                {
                    objBankAPI_TransResponse_IC = Newtonsoft.Json.JsonConvert.DeserializeObject<BankAPI_TransResponse_IC>(serviceResponse);

                    // A readable message is attached only when both ERRORCODE and RESPONSE are
                    // present. Save puts it into the item's ErrMsg.
                    if (!string.IsNullOrEmpty(objBankAPI_TransResponse_IC.ERRORCODE) && !string.IsNullOrEmpty(objBankAPI_TransResponse_IC.RESPONSE))
                    {
                        objBankAPI_TransResponse_IC.Message = Registration_ICManager.GetErrorMessage(objBankAPI_TransResponse_IC.ERRORCODE, objBankAPI_TransResponse_IC.RESPONSE);
                    }
                }

                return objBankAPI_TransResponse_IC;
            }
            catch (Exception err)
            {
                Type t = Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Error occurred in MakeTransactionOTP method.", err, t, SylaTec.ExceptionHandler.ExceptionType.SpineError);
                return null;
            }
        }

        /// <summary>
        /// Asks the TransactionInquiry endpoint for one transaction's current state and
        /// deserializes the reply directly into a BankAPI_Trans_IC. GetList copies only RESPONSE,
        /// STATUS, URN, UNIQUEID and UTRNUMBER from it. Returns null for an empty or contact-error
        /// reply and on any exception.
        /// </summary>
        public BankAPI_Trans_IC GetTransactionInquiry(TransactionInquiry objTransactionInquiry)
        {
            try
            {
                BankAPI_Trans_IC objBankAPI_Trans_IC = null;
                string JSONformat = Newtonsoft.Json.JsonConvert.SerializeObject(objTransactionInquiry);
                string serviceResponse = Registration_ICManager.BankAPIPost("TransactionInquiry", JSONformat, false);
                if (!string.IsNullOrEmpty(serviceResponse) && serviceResponse != SylaTec.Properties.Resources.ContactErrICICI)
                {
                    objBankAPI_Trans_IC = Newtonsoft.Json.JsonConvert.DeserializeObject<BankAPI_Trans_IC>(serviceResponse);
                }

                return objBankAPI_Trans_IC;
            }
            catch (Exception err)
            {
                Type t = Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Error occurred in GetTransactionInquiry method.", err, t, SylaTec.ExceptionHandler.ExceptionType.SpineError);
                return null;
            }
        }

        /// <summary>
        /// Passes the batch-code request straight to the DAL, and returns null on error.
        /// </summary>
        public string GetBatchCode(string BatchCode, int Mnth_year, int startIndex, int digitlen)
        {
            try
            {
                return objBankPayment_ICDB.GetBatchCode(BatchCode, Mnth_year, startIndex, digitlen);
            }
            catch (Exception err)
            {
                Type t = Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Cannot fetch BatchCode for Payment Master", err, t, SylaTec.ExceptionHandler.ExceptionType.SpineError);
                return null;
            }
        }

        /// <summary>
        /// Loads payment rows for a month range and status from the DAL and can regroup them with
        /// subtotal rows. When groupby is "0", or the table is null or empty, the DAL result is
        /// returned unchanged. Returns null on any exception.
        /// </summary>
        public DataTable GetPaymentReport(StandardFilters objStandardFilters, DraroTro.BO.SingleSelection objSingleSelection, int fromMnthYear, int toMnthYear, string status, string groupby)
        {
            try
            {
                DataTable dt = new DataTable();
                DataTable dtSorted = new DataTable();
                objBankPayment_ICDB = new DAL.BankAPI.BankPayment_ICDB(mCompanyCode, objSpineUserIdentity);
                dt = objBankPayment_ICDB.GetPaymentReport(objStandardFilters, objSingleSelection, fromMnthYear, toMnthYear, status);

                if (dt != null && dt.Rows.Count > 0 && groupby != "0")
                {
                    dtSorted = dt.Clone();

                    string fieldName = string.Empty;
                    DataRow dw = null;
                    List<int> lstGroupBy = new List<int>();

                    // "1" groups by emp_code and "2" groups by MNTHYEAR. Any other value leaves
                    // fieldName empty, so the column lookup throws and the catch returns null.
                    if (groupby == "1")
                    {
                        fieldName = "emp_code";
                    }
                    else if (groupby == "2")
                    {
                        fieldName = "MNTHYEAR";
                    }

                    // Group keys follow the order in which each value first appears in the DAL
                    // rows, so the groups keep the DAL's row order.
                    lstGroupBy = dt.AsEnumerable().Select(x => Convert.ToInt32(x[fieldName])).Distinct().ToList();

                    for (int i = 0; i < lstGroupBy.Count; i++)
                    {
                        List<DataRow> lstDR = dt.AsEnumerable().Where((DataRow a) => Convert.ToInt32(a[fieldName]) == Convert.ToInt32(lstGroupBy[i])).ToList();

                        // Each group's rows are copied into a table and merged into dtSorted after
                        // the previous group's total row.
                        DataTable table = lstDR.CopyToDataTable();
                        dtSorted.Merge(table);

                        // The total row sets only emp_t_code to "Total" and PAY_AMT to the group
                        // sum. Each PAY_AMT is read with VB Val, which takes the leading number of
                        // the text and gives 0 for non-numeric text. For example, 1000.50 and 250
                        // give a total of 1250.5.
                        dw = dtSorted.NewRow();
                        dw["emp_t_code"] = "Total";
                        dw["PAY_AMT"] = lstDR.AsEnumerable().Sum(x => Microsoft.VisualBasic.Conversion.Val(Convert.ToString(x["PAY_AMT"])));
                        dtSorted.Rows.Add(dw);
                    }

                    dt = dtSorted;
                }

                return dt;
            }
            catch (Exception err)
            {
                Type t = Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Cannot fetch record of Payment Report.", err, t, SylaTec.ExceptionHandler.ExceptionType.SpineError);
                return null;
            }
        }

        /// <summary>
        /// Writes a user-log entry for a batch action. The module name comes from the
        /// BankAPI_Batch_IC page header, and the remark names the batch code. Returns true only
        /// when UserLogManager.Save returns an empty string. Exceptions are logged and returned as
        /// false, and the callers in this class ignore the result.
        /// </summary>
        private bool AddLog(UserLog.UserLogMode pAction, BankAPI_Batch_IC objBankAPI_Batch_IC, bool isLocked = false)
        {
            try
            {
                UserPageDB pageDB = new UserPageDB(mCompanyCode);
                string moduleName = pageDB.GetPageHeader("BankAPI_Batch_IC");

                UserLog objUserlog = new UserLog();
                objUserlog.UserId = objSpineUserIdentity.UserId;
                objUserlog.EntryTime = DateTime.Now;
                objUserlog.ModuleId = moduleName;
                // ActionId stores the enum value cast to a byte.
                objUserlog.ActionId = (byte)pAction;

                if (pAction == UserLog.UserLogMode.ADD)
                {
                    objUserlog.Remarks = objUserlog.ModuleId + " new record added : Bank Payment Batch : " + objBankAPI_Batch_IC.BATCHCODE;
                }
                else if (pAction == UserLog.UserLogMode.EDIT)
                {
                    objUserlog.Remarks = objUserlog.ModuleId + " record edited : Bank Payment Batch : " + objBankAPI_Batch_IC.BATCHCODE;
                }
                else if (pAction == UserLog.UserLogMode.EDIT && isLocked)
                {
                    objUserlog.Remarks = objUserlog.ModuleId + " record locked : Bank Payment Batch : " + objBankAPI_Batch_IC.BATCHCODE;
                }
                else if (pAction == UserLog.UserLogMode.DELETE)
                {
                    objUserlog.Remarks = objUserlog.ModuleId + " record deleted : Bank Payment Batch : " + objBankAPI_Batch_IC.BATCHCODE;
                }

                SpinePayCommon.BLL.UserLogManager objManager = new SpinePayCommon.BLL.UserLogManager(objSpineUserIdentity);
                if (objManager.Save(objUserlog) == string.Empty)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception err)
            {
                Type t = Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Cannot save log of Payment Master.", err, t, SylaTec.ExceptionHandler.ExceptionType.SpineError);
                return false;
            }
        }

        /// <summary>
        /// Finds a page field's caption by field name. It returns null when the field is absent,
        /// and concatenating null with ErrorMsg leaves only the validator's message.
        /// </summary>
        private string FieldCaption(List<SpinePayCommon.BO.PageField> lstPageField, string FieldName)
        {
            return lstPageField.Where(a => a.FieldName == FieldName).FirstOrDefault()?.FieldCaption;
        }
    }
}
