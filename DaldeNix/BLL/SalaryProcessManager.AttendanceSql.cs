/*
 * Part of SalaryProcessManager that feeds attendance into salary processing. It reads attendance
 * API settings from app config, takes a JSON string value from the first line of a response,
 * restarts processing for a batch, fetches one employee's salary process row, and imports monthly
 * attendance for a batch's employees from a separate summary database. UploadAttendanceFromSQL
 * reports failure by returning false and writing the class's shared ErrorMsg, so callers read
 * ErrorMsg after a false result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SpinePayCommon.BO;
using DaldeNix.BO;
using DaldeNix.DAL;
using SylaTec;
using System.Data;
using SpineDBHelper;
using System.Data.SqlClient;
using DraroTro.BO;
using System.Configuration;
using SpinePayCommon.BLL;
using SpinePayCommon.BO.Helpers;
using FarPoint.Mvc.Spread;
using DraroTro.BO.Salary;
using DraroTro.BO.Loan;
using DraroTro.BO.Salary.ListView;
using RestSharp;

using DaldeNix.DAL.Attend;
using DraroTro.BO.Leave;
using System.Net.Http;
using DaldeNix.BO.Loan;
using DaldeNix.BLL.Attend;
using DraroTro.BO.Reim;
using DraroTro.BO.Attend;
using DraroTro.BLL;
using SpinePayCommon.DAL;

namespace DaldeNix.BLL
{
    public partial class SalaryProcessManager
    {
        /// <summary>
        /// Each API1:ParamN setting is read as "name=value" and split at the first "=", so
        /// "key=abc" gives name "key" and value "abc". A missing setting leaves both parts null
        /// through ?., while a setting with no "=" makes IndexOf return -1 and Substring throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        private APIConfig GetAPIDetailsForAttendance()
        {
            APIConfig objAPIConfig = new APIConfig();
            objAPIConfig.URL = System.Configuration.ConfigurationManager.AppSettings["API1:URL"];
            string Param1 = System.Configuration.ConfigurationManager.AppSettings["API1:Param1"];
            objAPIConfig.ParameterName1 = Param1?.Substring(0, Param1.IndexOf("="));
            objAPIConfig.ParameterValue1 = Param1?.Substring(Param1.IndexOf("=") + 1);
            string Param2 = System.Configuration.ConfigurationManager.AppSettings["API1:Param2"];
            objAPIConfig.ParameterName2 = Param2?.Substring(0, Param2.IndexOf("="));
            objAPIConfig.ParameterValue2 = Param2?.Substring(Param2.IndexOf("=") + 1);
            string Param3 = System.Configuration.ConfigurationManager.AppSettings["API1:Param3"];
            objAPIConfig.ParameterName3 = Param3?.Substring(0, Param3.IndexOf("="));
            objAPIConfig.ParameterValue3 = Param3?.Substring(Param3.IndexOf("=") + 1);
            string Param4 = System.Configuration.ConfigurationManager.AppSettings["API1:Param4"];
            objAPIConfig.ParameterName4 = Param4?.Substring(0, Param4.IndexOf("="));
            objAPIConfig.ParameterValue4 = Param4?.Substring(Param4.IndexOf("=") + 1);
            string Param5 = System.Configuration.ConfigurationManager.AppSettings["API1:Param5"];
            objAPIConfig.ParameterName5 = Param5?.Substring(0, Param5.IndexOf("="));
            objAPIConfig.ParameterValue5 = Param5?.Substring(Param5.IndexOf("=") + 1);

            // Month comes from API1:Param6 and Year from API1:Param7, and each keeps only the text
            // before "="; anything after it is not read.
            string Param7 = System.Configuration.ConfigurationManager.AppSettings["API1:Param6"];
            objAPIConfig.Month = Param7?.Substring(0, Param7.IndexOf("="));
            string Param8 = System.Configuration.ConfigurationManager.AppSettings["API1:Param7"];
            objAPIConfig.Year = Param8?.Substring(0, Param8.IndexOf("="));
            return objAPIConfig;
        }
        /// <summary>
        /// Only the text before the first '\n' is deserialized, as a JSON string literal, so a
        /// first line of "\"abc\"" returns abc. A null jsonString throws.
        /// </summary>
        private string FormatJsonString(string jsonString)
        {
            string data = RestSharp.SimpleJson.DeserializeObject<string>(jsonString.Split('\n')[0]);
            return data;
        }



        /// <summary>
        /// Returns a status string: the result of SalaryStructureDB.StartReprocess, "Batch Not
        /// Exist" when the batch id is unknown, or "Employee Not Found" when the batch has no
        /// salary structures. It also replaces the objBatchMastManager field.
        /// </summary>
        public string StartReprocess(string GU_BatchId)
        {
            try
            {
                this.objBatchMastManager = new BatchMastManager(this.objSpineUserIdentity);
                SalaryStructureDB objSalaryStructureDB = new SalaryStructureDB(SalaryStructure.SalaryPayType.Process, this.objSpineUserIdentity);
                string ret = "";
                BatchMast curr_batch = objBatchMastManager.GetItem(GU_BatchId);
                if (curr_batch != null)
                {
                    // The batch's mnth_year is passed as both range bounds, so only structures for
                    // that single month and batch are fetched.
                    List<SalaryStructure> lstSalaryElementRule = objSalaryStructureDB.GetList(null, 0, curr_batch.mnth_year, curr_batch.mnth_year, curr_batch.Batchid);
                    if (lstSalaryElementRule != null && lstSalaryElementRule.Count > 0)
                    {
                        ret = objSalaryStructureDB.StartReprocess(curr_batch);
                    }
                    else
                    {
                        ret = "Employee Not Found";
                    }
                }
                else
                {
                    ret = "Batch Not Exist";
                }
                return ret;
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Returns the first "atten_basket" row for emp_code, or null when there is none. On any
        /// exception it logs and also returns null, so callers cannot tell a failure from an empty
        /// result.
        /// </summary>
        public SalaryProcessEmployeeListView SalaryProcessEmployee(int emp_code)
        {
            try
            {
                SalaryProcessDB objSalaryProcessDB = new SalaryProcessDB(this.mCompanyCode);
                return objSalaryProcessDB.SalaryProcessEmployeeList(null, 0, emp_code, "atten_basket").FirstOrDefault();
            }
            catch (Exception ex)
            {
                Type t = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch SalaryProcessEmployee.", ex, t, ExceptionHandler.ExceptionType.Logical_Exception);
                return null;
            }
        }
        /// <summary>
        /// Reads attendance rows for the batch's employees from the summary database, saves each as
        /// MonthlyAtten, and writes either a transfer flag or an error message back to the source
        /// row.
        /// </summary>
        bool UploadAttendanceFromSQL(int mnth_year, BatchMast objBatchMast)
        {
            try
            {
                int iResult = 0;
                string InitEmpT_Code = "";
                // The connection string name comes from the SpinePayFilters.Attendence_Summary
                // setting, and the same connection is used both to read summary rows and to write
                // flags back.
                string AttenDBName = ConfigurationManager.ConnectionStrings[SpinePayFilters.Attendence_Summary ?? ""].ConnectionString;

                var objMonthlyAttenManager = new MonthlyAttenManager(this.objSpineUserIdentity);
                var objBatchMastManager = new BatchMastManager(this.objSpineUserIdentity);
                var objAppSetUpManager = new AppSetUpManager(this.objSpineUserIdentity);
                List<MonthlyAtten> lstMonthlyAttendanceSummary = new List<MonthlyAtten>();
                List<BatchTrans> lstBatchTrans = objBatchMastManager.GetBatchTransList(objBatchMast.Batchid);
                if (lstBatchTrans != null && lstBatchTrans.Count > 0)
                {
                    // Builds a single-quoted list of the batch employees' emp_t_code values that
                    // limits the summary query. If the batch has no transactions, the filter stays
                    // an empty string.
                    InitEmpT_Code = CsharpHelper.ConvertToSingleQuoteString(lstBatchTrans.Select(a => a.objEmployee.emp_t_code).ToList());
                }
                lstMonthlyAttendanceSummary = objMonthlyAttenManager.GetMonthlyAttendanceFromSummary(mnth_year, InitEmpT_Code, AttenDBName);

                if (lstMonthlyAttendanceSummary != null && lstMonthlyAttendanceSummary.Count > 0)
                {

                    foreach (MonthlyAtten item in lstMonthlyAttendanceSummary)
                    {
                        // Maps the summary row's emp_t_code to the internal emp_code of the
                        // matching batch employee, or to 0 when no batch employee matches.
                        item.emp_code = lstBatchTrans.Any(x => x.objEmployee.emp_t_code == item.emp_t_code) ? lstBatchTrans.Where(x => x.objEmployee.emp_t_code == item.emp_t_code).FirstOrDefault().objEmployee.emp_code : 0;
                        if (item.emp_code > 0)
                        {
                            // The transfer flag is set only after a successful save. If a save
                            // returns 0 or less, an error is recorded and the whole import stops
                            // with false, while rows saved earlier stay saved.
                            iResult = objMonthlyAttenManager.SaveMonthlyAtten(item);
                            if (iResult > 0)
                            {
                                iResult = objMonthlyAttenManager.UpdateTRFlagMonthlyAttenSummary(mnth_year, item.emp_t_code, AttenDBName);
                            }
                            else
                            {
                                ErrorMsg = "Failed to save monthly attendance data for Employee Code " + item.emp_t_code + " and Month Year " + CommonFunctions.GetMonthYearName(item.mnth_year, "MMM");
                                iResult = objMonthlyAttenManager.UpdateErrMsgMonthlyAttenSummary(mnth_year, item.emp_t_code, ErrorMsg, AttenDBName);
                                return false;
                            }

                        }
                        else
                        {
                            // An employee outside the batch only gets an error note on its summary
                            // row, and the loop goes on, so the method can still return true.
                            ErrorMsg = "No Record Found for Employee Code " + item.emp_t_code + " and Month Year " + CommonFunctions.GetMonthYearName(item.mnth_year, "MMM");
                            iResult = objMonthlyAttenManager.UpdateErrMsgMonthlyAttenSummary(mnth_year, item.emp_t_code, ErrorMsg, AttenDBName);
                        }
                    }
                }
                else
                {
                    // A null or empty summary result counts as a failure.
                    ErrorMsg = "Error while getting monthly attendance summary data from SQL subprocess.";
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                // Any exception is logged as technical, and ErrorMsg gets a generic message
                // instead of the exception text.
                Type t = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("failed to execute UploadAttendanceFromSQL.", ex, t, ExceptionHandler.ExceptionType.Technical_Exception);
                ErrorMsg = "failed to execute Attendance from SQL subprocess.";
                return false;
            }
        }
    }
}
