/*
 * Builds the employee list and the data for a final settlement screen. The constructor decrypts
 * the company code once, and each method then creates its own database helpers from it.
 * GetEmployeeList reads six employee fields through EmployeeDB and keeps each employee who has a
 * processed salary month for the month of leaving; it reports the rest in errMsgList.
 * GetFinalSettlementData checks that the first selected employee has left and has a processed
 * payslip for that month, stores that month in the filter, and hands the work to SalarySlipDB.
 * Both methods log any exception and return null.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using SylaTec;
using SpinePayCommon.BO;
using SpinePayCommon.BLL;
using SpinePayCommon.DAL;
using DraroTro.BO;
using DraroTro.BO.Salary;
using DraroTro.DAL;
using DraroTro.BLL;
using DaldeNix.DAL;
using Newtonsoft.Json;
using RestSharp;
using Newtonsoft.Json.Linq;
using FarPoint.Mvc.Spread;
using FarPoint.Mvc;
using FarPoint.Web.Spread;
using System.Web.Hosting;

namespace DaldeNix.BLL
{
    public class FinalSettlementManager
    {
        #region Global Declaration
        /// <summary>
        /// Passed to Type.GetType so that ExceptionHandler.ExceptionLog receives this class's type.
        /// </summary>
        private const string MYNAMESPACE = "DaldeNix.BLL.FinalSettlementManager";
        /// <summary>
        /// Shared state for both methods: the two DB helpers below start as null and are replaced
        /// by each call.
        /// </summary>
        private SpineUserIdentity objSpineUserIdentity = null;
        private string mCompanyCode = string.Empty;
        private SalarySlipDB objSalarySlipDB = null;
        private SalaryMonthDB objSalaryMonthDB = null;
        private EmployeeDB objEmployeeDB = null;
        public static String MODULENAME = "Final Settlement";
        #endregion

        #region Public Methods
        public FinalSettlementManager(SpineUserIdentity objSpineUserIdentity)
        {
            this.objSpineUserIdentity = objSpineUserIdentity;
            // The identity holds the company code in encrypted form; every DB helper here is built
            // from the decrypted value.
            mCompanyCode = GlobalFunctions.SpineDecrypt(GlobalFunctions.getHashKey(GlobalFunctions._DOTNETCOSNT), objSpineUserIdentity.CompanyCode);
            objSalarySlipDB = new SalarySlipDB(mCompanyCode);
        }

        public List<PaySlipFilter> GetEmployeeList(StandardFilters objStandardFilters, ref StringBuilder errMsgList)
        {
            StringBuilder strTmp = new StringBuilder();
            StringBuilder strTmp1 = new StringBuilder();
            List<PaySlipFilter> lstpaySlipFilter = null;
            FilterAndFields objFilterAndFields = new FilterAndFields();
            DataTable EmpTable;
            DataRow[] result;
            PaySlipFilter objpaySlipFilter;
            DateTime? DoResign;
            bool isPaid = false;

            try
            {
                objFilterAndFields = new FilterAndFields();
                objSalaryMonthDB = new SalaryMonthDB(mCompanyCode);

                objFilterAndFields.Filters = objStandardFilters;
                // The loop below reads each row by position (0 code, 1 t code, 2 name, 3 do_left,
                // 4 email, 5 altemailid), so adding or reordering fields here shifts those
                // indexes.
                objFilterAndFields.PageFieldList.Add(new PageField { FieldName = "emp_code", TabName = "empinfo" });
                objFilterAndFields.PageFieldList.Add(new PageField { FieldName = "emp_t_code", TabName = "empinfo" });
                objFilterAndFields.PageFieldList.Add(new PageField { FieldName = "emp_name", TabName = "empinfo" });
                objFilterAndFields.PageFieldList.Add(new PageField { FieldName = "do_left", TabName = "empinfo" });
                objFilterAndFields.PageFieldList.Add(new PageField { FieldName = "email", TabName = "empinfo" });
                objFilterAndFields.PageFieldList.Add(new PageField { FieldName = "altemailid", TabName = "empinfo" });
                EmpTable = new DataTable();
                objEmployeeDB = new EmployeeDB(mCompanyCode, objSpineUserIdentity, null);
                EmpTable = objEmployeeDB.GetList(objFilterAndFields, 0);

                result = EmpTable.AsEnumerable().ToArray();

                if (EmpTable != null && EmpTable.Rows.Count > 0)
                {
                    lstpaySlipFilter = new List<PaySlipFilter>();
                    objpaySlipFilter = null;
                    foreach (DataRow dr in result)
                    {
                        objpaySlipFilter = new PaySlipFilter();
                        objpaySlipFilter.EmpCode = Convert.ToInt32(dr.ItemArray[0]);
                        objpaySlipFilter.EmpTCode = Convert.ToString(dr.ItemArray[1]);
                        objpaySlipFilter.EmpName = Convert.ToString(dr.ItemArray[2]);
                        objpaySlipFilter.Email = Convert.ToString(dr.ItemArray[4]);
                        objpaySlipFilter.AltEmailID = Convert.ToString(dr.ItemArray[5]);
                        // A DBNull leaving date becomes a null DoResign instead of throwing.
                        DoResign = dr.IsNull(3) ? (DateTime?)null : Convert.ToDateTime(dr.ItemArray[3]);
                        isPaid = false;
                        // For a null DoResign, Convert.ToDateTime returns DateTime.MinValue, so
                        // the month key is then computed from that date.
                        int mnthYr = CommonFunctions.MonthYear(Convert.ToDateTime(DoResign));
                        // The same month is passed as both bounds, which limits the lookup to the
                        // leaving month; a zero return is treated as no payslip generated for it.
                        int latestMnthYr = objSalaryMonthDB.GetLatestProcessedMnthYr(objpaySlipFilter.EmpCode, mnthYr, mnthYr);
                        if (latestMnthYr == 0)
                        {
                            // The header is written only once, before the first employee who is
                            // missing a payslip.
                            if (strTmp1.Length == 0)
                            {
                                strTmp1.AppendLine("Following is the list of employee's whose payslip is not generated for the specified month -");
                            }
                            // Each entry is the name, a hyphen, the t code, two spaces, then the
                            // month formatted with "MMMM" and a full stop.
                            strTmp1.AppendLine(objpaySlipFilter.EmpName + "-" + objpaySlipFilter.EmpTCode + "  " + CommonFunctions.GetMonthYearName(mnthYr, "MMMM") + ".");
                        }
                        else
                        {
                            lstpaySlipFilter.Add(objpaySlipFilter);
                        }
                    }
                }
                if (strTmp.Length > 0)
                {
                    errMsgList.AppendLine(strTmp.ToString());
                    errMsgList.AppendLine(System.Environment.NewLine);
                }
                if (strTmp1.Length > 0)
                {
                    errMsgList.AppendLine(strTmp1.ToString());
                }
                // Stays null when the employee query returns no rows, so callers get null both for
                // an empty result and for an error.
                return lstpaySlipFilter;
            }
            catch (Exception err)
            {
                System.Type t = System.Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Can not get Employee list of Final Settlement.", err, t);
                return null;
            }
        }

        /// <summary>
        /// Returns the settlement data from SalarySlipDB, or null with errMsg set when the employee
        /// has not left or has no payslip for the leaving month.
        /// </summary>
        public Dictionary<PaySlipFilter, List<MacroTemplate>> GetFinalSettlementData(SpineUserIdentity objSpineUserIdentity, List<MacroTemplate> lstMacro, List<PaySlipFilter> lstPaySlipFilter, bool UnpaidAmount, string PaymentSalaryHead, ref string TotalMnthAndDayPaid, ref string errMsg)
        {
            try
            {
                objSalarySlipDB = new SalarySlipDB(mCompanyCode);
                objSalaryMonthDB = new SalaryMonthDB(mCompanyCode);
                FilterAndFields objpaySlipFilter = new FilterAndFields();
                // Sets the report flag on the filter object that is passed to
                // GetfnfSettlementData.
                objpaySlipFilter.ReportFilters.GetFinalSettlementData = true;

                // Only the first entry drives the checks; an empty list makes First throw, and the
                // catch below then returns null without setting errMsg.
                int empCode = lstPaySlipFilter.First().EmpCode;
                objEmployeeDB = new EmployeeDB(mCompanyCode);
                Employee objEmployee = objEmployeeDB.GetItem(empCode);
                if (!objEmployee.do_left.HasValue)
                {
                    errMsg = "Selected employee not resigned.";
                    return null;
                }
                // Uses the salary month that contains the leaving date when one exists, and
                // otherwise falls back to the calendar month of the leaving date.
                SalaryMonth monthObj = objSalaryMonthDB.GetMonthByDate(objEmployee.do_left.Value.Date);
                int mnth = monthObj != null ? CommonFunctions.MonthYear(monthObj.year, (int)monthObj.mnth) : CommonFunctions.MonthYear(Convert.ToDateTime(objEmployee.do_left));
                // The processed month is written back into the first filter entry, so
                // GetfnfSettlementData reads the same month that was checked here.
                lstPaySlipFilter.First().MnthYr = objSalaryMonthDB.GetLatestProcessedMnthYr(empCode, mnth, mnth);
                if (lstPaySlipFilter.First().MnthYr == 0)
                {
                    errMsg = "You have not generated payslip of this employee for " + CommonFunctions.GetMonthYearName(mnth, "MMMM") + ". Please generate it first.";
                    return null;
                }
                // TotalMnthAndDayPaid and errMsg are passed by reference and filled in by
                // SalarySlipDB.
                return objSalarySlipDB.GetfnfSettlementData(objpaySlipFilter, objSpineUserIdentity, lstMacro, lstPaySlipFilter, UnpaidAmount, PaymentSalaryHead, ref TotalMnthAndDayPaid, ref errMsg);
            }
            catch (Exception err)
            {

                // Any failure, including a null employee from GetItem, is logged here and the
                // method returns null.
                Type t = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("can not fetch Final Settlement Detail.", err, t);
                return null;
            }
        }
        #endregion
    }
}
