/*
 * Computes gratuity for the filtered employees and pushes the chosen amounts into the temporary
 * salary structure. GetGratuity works out each employee's service end month. It reads a base
 * amount either by running the formula over that month's salary tables through the report writer
 * or from the salary structure, and gathers one row per employee in a table. GetTableRows keeps
 * only employees with enough service and adds years, salary, gratuity and cap columns.
 * SaveGratuity writes one column value per employee for a month and logs each push through AddLog.
 * ValidateFields checks the formula, minimum service months and cap.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using DraroTro.BO;
using DaldeNix.DAL;
using DraroTro.BO.Salary;
using SalaryPayType = DraroTro.BO.Salary.SalaryStructure.SalaryPayType;
using SpinePayCommon.BO;
using SpinePayCommon.BLL;
using DraroTro.DAL;
using DraroTro.DAL.Reim;
using SpinePayCommon.DAL;
using SylaTec;
using FarPoint.Mvc.Spread;
using FarPoint.Mvc;
using FarPoint.Web.Spread;
using DaldeNix.DAL.ReportWriter;

namespace DaldeNix.BLL
{
    public class GratuityManager
    {
        #region GlobalDeclaration
        private const string MYNAMESPACE = "DaldeNix.BLL.GratuityManager";
        private SpineUserIdentity objSpineUserIdentity = null;
        private string mCompanyCode = string.Empty;
        /// <summary>
        /// objSalaryStructureDB is set in GetGratuity's structure branch and objSalaryPay in its
        /// rate branch, so these fields hold only the objects of the latest call.
        /// </summary>
        private SalaryStructureDB objSalaryStructureDB = null;
        private SalaryStructureDB objSalaryPay = null;
        private ReimbursementMasterDB objReimbursementMasterDB = null;
        private EmployeeDB objEmployeeDB = null;
        private ReportWriterDB objReportWriterDB = null;
        #endregion

        #region Public Methods
        public GratuityManager(SpineUserIdentity objSpineUserIdentity)
        {
            this.objSpineUserIdentity = objSpineUserIdentity;
            // The company code is decrypted once here, and every DB helper this class creates is
            // built from it.
            mCompanyCode = GlobalFunctions.SpineDecrypt(GlobalFunctions.getHashKey(GlobalFunctions._DOTNETCOSNT), objSpineUserIdentity.CompanyCode);
        }
        /// <summary>
        /// Returns one dictionary per qualifying employee (built by GetTableRows), or null when the
        /// employee map is null or any step throws. calculateOn is J, C or G, chkOnSalStruct
        /// chooses the salary structure over the month's pay, and type R or C limits the employee
        /// type.
        /// </summary>
        public List<Dictionary<string, object>> GetGratuity(StandardFilters objStandardFilters, int fromMnthYear, string calculateOn, int employedMonth, double maxGratuity, string formula, bool chkOnSalStruct, string type, ref string errMsg)
        {
            int mnthYr;
            StandardFilters otFilters = new StandardFilters();
            FilterAndFields objFilters = new FilterAndFields();
            DataTable dtGratuity = new DataTable();
            DataTable dtAmt = new DataTable();
            DataTable dtResult = new DataTable();
            List<Dictionary<string, object>> lstTableValue = null;
            // The report writer and salary month helpers are created anew on every call.
            objReportWriterDB = new ReportWriterDB(mCompanyCode);
            SalaryMonthDB objSalaryMonthDB = new SalaryMonthDB(mCompanyCode);
            try
            {
                // These are the columns read for each employee. The formula text is placed in the
                // select list as the Formula_Cal column, so it must be a valid expression over
                // those tables.
                List<string> columnList = new List<string>();
                columnList.Add("empinfo.emp_code");
                columnList.Add("emp_T_code");
                columnList.Add("emp_name");
                columnList.Add("do_birth");
                columnList.Add("do_join");
                columnList.Add("date_cm");
                columnList.Add("empinfo.gradeid");
                columnList.Add("groupjoindt");
                columnList.Add("no_years");
                columnList.Add("(" + formula + ") Formula_Cal");
                columnList.Add("Emp_Type");
                if (type == "R" || type == "C")
                {
                    // The filter is assigned, not appended, so any SearchText the caller set is
                    // replaced. Any other type value leaves the filter as it was.
                    objStandardFilters.SearchText = " AND empinfo.Emp_Type = '" + type + "'";
                }

                objReimbursementMasterDB = new ReimbursementMasterDB(mCompanyCode, objSpineUserIdentity);
                objEmployeeDB = new DraroTro.DAL.EmployeeDB(mCompanyCode);

                // Maps employee codes to month-year values. Only employees in this map are
                // processed, and a null map ends the call with null.
                Dictionary<int, int> dicEmpWithLastDate = objReimbursementMasterDB.GetEmployeeWiseMaxMonthYearDict(0, fromMnthYear, objStandardFilters, objSpineUserIdentity, true);
                Dictionary<int, int> mnthYrDic = new Dictionary<int, int>();
                if (dicEmpWithLastDate == null)
                {
                    return lstTableValue;
                }
                // Column order matters: GetTableRows reads do_join, date_cm and groupjoindt by
                // positions 4, 6 and 7, and builds each result dictionary in this order.
                dtGratuity.Columns.Add("emp_code");
                dtGratuity.Columns.Add("emp_T_code");
                dtGratuity.Columns.Add("emp_name");
                dtGratuity.Columns.Add("do_birth");
                dtGratuity.Columns.Add("do_join");
                dtGratuity.Columns.Add("gradeid");
                dtGratuity.Columns.Add("date_cm");
                dtGratuity.Columns.Add("groupjoindt");
                dtGratuity.Columns.Add("no_years");
                dtGratuity.Columns.Add("Formula_Cal");
                dtGratuity.Columns.Add("Emp_Type");
                List<PageField> pageFields = new List<PageField>();
                // A calculated report-writer field. In the rate branch it sums the formula over
                // the allowance, deduction and variable salary tables for one month.
                PageField pagefield = new PageField();
                pagefield.TabName = "calcfld";
                pagefield.FieldCaption = "CalculatedAmt";
                pagefield.lstCalcFieldTables = new List<string>();

                Dictionary<string, string> dictinfo = new Dictionary<string, string>{
                    {"emp_code", "empinfo"},
                    {"do_resign", "empinfo"}
                 };

                // Each employee's resign date, looked up below by emp_code.
                DataTable mEmpTable = objEmployeeDB.GetList(objStandardFilters, dictinfo, 0);

                if (chkOnSalStruct == false)
                {
                    objSalaryPay = new SalaryStructureDB(SalaryPayType.Rate, objSpineUserIdentity);

                    pagefield.lstCalcFieldTables.Add("ALLOWSAL");
                    pagefield.lstCalcFieldTables.Add("DEDSAL");
                    pagefield.lstCalcFieldTables.Add("VARSAL");
                    pagefield.FieldValue = "SUM(" + formula + ")";
                    pageFields.Add(pagefield);

                    foreach (KeyValuePair<int, int> cc in dicEmpWithLastDate)
                    {
                        /*-----Code start for service Details-----------*/
                        DateTime dOResign;
                        int empCode = cc.Key;
                        int mnthyar = cc.Value;
                        // The resign date of this employee. When no row matches, FirstOrDefault
                        // gives DateTime's default value.
                        dOResign = Convert.ToDateTime(mEmpTable.AsEnumerable().Where(x => Convert.ToInt32(x["emp_code"]) == empCode).Select(x => Convert.ToDateTime(x["do_resign"])).FirstOrDefault());
                        SalaryMonth objmnthYr = objSalaryMonthDB.GetMonthByDate(dOResign);
                        // The salary month that contains the resign date, or the calendar month of
                        // that date when no salary month covers it.
                        mnthYr = objmnthYr != null ? CommonFunctions.MonthYear(objmnthYr.year, (int)objmnthYr.mnth) : CommonFunctions.MonthYear(dOResign);
                        int newMnthYr;
                        // The salary is read for the earlier of the mapped month and the resign
                        // month. For example, a mapped month after the resignation gives the
                        // resign month.
                        if (mnthyar > mnthYr)
                        {
                            newMnthYr = mnthYr;
                        }
                        else
                        {
                            newMnthYr = mnthyar;
                        }
                        // Service is counted up to the earlier of the requested month and the
                        // resign month. GetTableRows reads this map for each employee.
                        mnthYrDic.Add(cc.Key, fromMnthYear > mnthYr ? mnthYr : fromMnthYear);
                        dtAmt = null;
                        otFilters = new StandardFilters();
                        objFilters = new FilterAndFields();
                        dtResult = null;
                        // otFilters now refers to the caller's own filters object, so setting
                        // EmployeeID changes that object, and it keeps the last employee's code
                        // afterwards.
                        otFilters = objStandardFilters;
                        otFilters.EmployeeID = empCode.ToString();
                        dtAmt = objSalaryPay.GetList(otFilters, columnList, newMnthYr, 0);
                        objFilters.Filters = otFilters;
                        objFilters.ReportFilters.toMnth_year = newMnthYr;
                        objFilters.ReportFilters.fromMnth_year = newMnthYr;
                        objFilters.PageFieldList = pageFields;
                        // The report writer evaluates the summed formula for newMnthYr only. Its
                        // first cell replaces the Formula_Cal value taken from the pay row.
                        dtResult = objReportWriterDB.GetReportWriterData(objFilters, objSpineUserIdentity, ref errMsg);
                        // An employee with no pay row for that month is left out of the result.
                        if (dtAmt != null && dtAmt.Rows.Count > 0)
                        {
                            if (dtResult != null && dtResult.Rows.Count > 0)
                            {
                                dtAmt.Rows[0]["Formula_Cal"] = dtResult.Rows[0][0];
                            }
                            dtGratuity.ImportRow(dtAmt.Rows[0]);
                        }
                        /*-----Code End for service Details-----------*/
                    }
                }
                else
                {
                    // In the structure branch, the salary structure supplies the row and
                    // GetSalStructValue supplies the formula amount. The service end month is
                    // worked out as in the rate branch.
                    objSalaryStructureDB = new SalaryStructureDB(SalaryPayType.Structure, objSpineUserIdentity);
                    double calAmount = 0;
                    foreach (var mnthyar in dicEmpWithLastDate)
                    {
                        /*-----Code start for service Details-----------*/
                        dtAmt = null;
                        otFilters = new StandardFilters();
                        int empCode = mnthyar.Key;
                        DateTime dOResign;
                        dOResign = Convert.ToDateTime(mEmpTable.AsEnumerable().Where(x => Convert.ToInt32(x["emp_code"]) == empCode).Select(x => Convert.ToDateTime(x["do_resign"])).FirstOrDefault());
                        SalaryMonth Objmnthyr = objSalaryMonthDB.GetMonthByDate(dOResign);
                        mnthYr = Objmnthyr != null ? CommonFunctions.MonthYear(Objmnthyr.year, (int)Objmnthyr.mnth) : CommonFunctions.MonthYear(dOResign);
                        mnthYrDic.Add(mnthyar.Key, fromMnthYear > mnthYr ? mnthYr : fromMnthYear);
                        otFilters.EmployeeID = mnthyar.Key.ToString();
                        // Month 0 is passed here instead of a salary month.
                        dtAmt = objSalaryStructureDB.GetList(otFilters, columnList, 0, 0);
                        calAmount = objSalaryStructureDB.GetSalStructValue(mnthyar.Key, formula);
                        if (dtAmt != null && dtAmt.Rows.Count > 0)
                        {
                            dtAmt.Rows[0]["Formula_Cal"] = calAmount;
                            dtGratuity.ImportRow(dtAmt.Rows[0]);
                        }

                        /*-----Code End for service Details-----------*/
                    }
                }
                // Filtering and the derived columns are left to GetTableRows, which uses the
                // per-employee month map.
                lstTableValue = GetTableRows(dtGratuity, calculateOn, maxGratuity, employedMonth, fromMnthYear, mnthYrDic);
            }
            catch (Exception err)
            {
                Type t = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Error occured while genrating Leave Balance Detail Report.", err, t);
                lstTableValue = null;
            }
            return lstTableValue;
        }
        /// <summary>
        /// Writes each row's gratuityAmt under column col_code into the temporary salary structure
        /// for mnth_year, logging each row. Returns an empty string on success, otherwise
        /// SaveError.
        /// </summary>
        public string SaveGratuity(List<Dictionary<string, object>> lstGratuity, int mnth_year, string col_code)
        {
            try
            {
                // Starts negative, so a null or empty list returns SaveError.
                int ret_Code = -1;
                string errMsg = "";
                SalaryProcessDB objSP = new SalaryProcessDB(mCompanyCode);
                Dictionary<string, object> GratuityDict = null;
                SalaryStructureDB objSalaryStruturedb = new SalaryStructureDB(SalaryPayType.Temporary, objSpineUserIdentity);
                if (lstGratuity != null && lstGratuity.Count > 0)
                {
                    foreach (Dictionary<string, object> item in lstGratuity)
                    {
                        GratuityDict = new Dictionary<string, object>();
                        
                        // Each row must carry the keys gratuityAmt, emp_code, emp_t_code and
                        // col_name. A missing key throws, and the catch returns SaveError.
                        GratuityDict.Add(col_code, item["gratuityAmt"]);
                        ret_Code = objSalaryStruturedb.Save(GratuityDict, mnth_year, Convert.ToInt32(item["emp_code"]), "");
                        // The first failing save stops the loop. Rows saved before it are not
                        // undone here, and the failing row gets no log entry.
                        if(ret_Code < 0)
                            break;
                        string remarks = String.Format("Push Gratuity In PayTime Basket for Employee Code:{0} , Month Year: {1}, Column Name: {2} and Gratuity Amount:{3}", item["emp_t_code"], CommonFunctions.GetMonthYearName(mnth_year, "MMM"), item["col_name"], item["gratuityAmt"]);
                        AddLog(UserLog.UserLogMode.PushGratuity, remarks);                  
                    }
                }
                if (ret_Code < 0)
                {
                    // errMsg stays empty in this method, so a failed save returns the SaveError
                    // text.
                    if (errMsg == string.Empty)
                    {
                        return SylaTec.Properties.Resources.SaveError;
                    }
                    else
                    {
                        return errMsg;
                    }
                }
                return "";
            }
            catch (Exception err)
            {
                Type t = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Can not Save Bonus Amount", err, t);
                return SylaTec.Properties.Resources.SaveError;

            }
        }
        /// <summary>
        /// Returns an empty string when every input passes, otherwise the first error text. The
        /// checks stop at the first failure, and any exception gives a generic message.
        /// </summary>
        public string ValidateFields(FarPoint.Mvc.Spread.FpSpread sp, string formula, int month, double maxGratuity)
        {
            try
            {
                string errMsg = "";
                SalaryStructureManager obj = new SalaryStructureManager(SalaryPayType.Structure, objSpineUserIdentity);
                // The formula is checked through cell a1 of the given spread, and errMsg carries
                // the reason into the returned text.
                if (!obj.IsValidFormula(sp, "a1", ref formula, ref errMsg))
                {
                    return "Formula is not valid. " + errMsg;
                }
                if (errMsg == "")
                {
                    // Employed months are checked against the bounds 12 and 99.
                    bool chk = Validate.InputInteger(month, ref errMsg, true, true, 12, 99);
                    if (!chk)
                        return "Employed month must be greater than or equal to 12.";
                }
                if (errMsg == "")
                {
                    // The maximum gratuity is checked against the bounds 1 and 9999999999.
                    bool chk = Validate.InputDouble(maxGratuity, ref errMsg, true, true, 1, 9999999999);
                    if (!chk)
                        return "Invali maximum gratuity value";
                }
                return errMsg;
            }
            catch (Exception)
            {
                return "Something went wrong.";
            }
        }
        #endregion
        #region Private Methods
        /// <summary>
        /// Keeps the rows whose service reaches employedMonth, counted from the date chosen by
        /// calculateOn to the start of the employee's month in dicEmpWithLastDate. Each kept row
        /// becomes a dictionary with four computed columns. A null table gives null.
        /// </summary>
        private List<Dictionary<string, object>> GetTableRows(DataTable dt, string calculateOn, double maxGratuity, int employedMonth, int forMonthYear, Dictionary<int, int> dicEmpWithLastDate = null)
        {
            if (dt == null)
                return null;
            DataTable dtFiltered = new DataTable();
            int doJoin, doConfirm, noOfYears;
            List<Dictionary<string, object>> lstTableValue = new List<Dictionary<string, object>>();
            Dictionary<string, object> dicRow0 = new Dictionary<string, object>();
            List<string> lstColHead = new List<string>();
            //Assigning columns of old table to new table
            doJoin = 4;
            doConfirm = 6;
            noOfYears = 7;

            foreach (DataColumn dr in dt.Columns)
                lstColHead.Add(dr.ColumnName);
            //Adding extra columns info. to variable
            lstColHead.Add("CalculatedSalary");
            lstColHead.Add("CalculatedGratuity");
            lstColHead.Add("MaximumGratuity");
            lstColHead.Add("ApplicableGratuity");
            int rowCount = dt.Rows.Count;
            // Clone copies only the schema; qualifying rows are imported into it below.
            dtFiltered = dt.Clone();
            //Filtering the rows depending upon user input
            int mnthYr = 0;
            for (int i = 0; i < rowCount; i++)
            {
                // An employee missing from the map gets month 0 from the default pair.
                mnthYr = dicEmpWithLastDate.Where(x => x.Key == Convert.ToInt32(Microsoft.VisualBasic.Conversion.Val(dt.Rows[i]["emp_code"] + ""))).FirstOrDefault().Value;
                // A row whose date for the chosen basis is empty is dropped, as is every row when
                // calculateOn is not J, C or G.
                if (calculateOn == "J" && dt.Rows[i].ItemArray[doJoin] != DBNull.Value)
                {
                    if (CommonFunctions.CalculateServiceMonth(CommonFunctions.GetStartDateOfMonth(mnthYr), Convert.ToDateTime(dt.Rows[i].ItemArray[doJoin])) >= employedMonth)
                        dtFiltered.ImportRow(dt.Rows[i]);
                }
                else if (calculateOn == "C" && dt.Rows[i].ItemArray[doConfirm] != DBNull.Value)
                {
                    if (CommonFunctions.CalculateServiceMonth(CommonFunctions.GetStartDateOfMonth(mnthYr), Convert.ToDateTime(dt.Rows[i].ItemArray[doConfirm])) >= employedMonth)
                        dtFiltered.ImportRow(dt.Rows[i]);
                }
                else if (calculateOn == "G" && (dt.Rows[i].ItemArray[5] != DBNull.Value && dt.Rows[i].ItemArray[noOfYears] != DBNull.Value))
                {
                    if (CommonFunctions.CalculateServiceMonth(CommonFunctions.GetStartDateOfMonth(mnthYr), Convert.ToDateTime(dt.Rows[i].ItemArray[noOfYears])) >= employedMonth)
                        dtFiltered.ImportRow(dt.Rows[i]);
                }
            }
            //Polulating table values to data dictionary
            foreach (DataRow dr in dtFiltered.Rows)
            {
                dicRow0 = new Dictionary<string, object>();
                foreach (string columnHead in lstColHead)
                {
                    double calSalary = 0;
                    int noYear = 0;
                    double calGratuity = 0;
                    double appGratuity = 0;

                    //Populating columns value from source table
                    if (columnHead == "no_years")
                    {
                        // Service years are the months from the basis date to the start of the
                        // employee's month, divided by 12. The value is 0 when below
                        // employedMonth/12, and otherwise rounded half away from zero, so 66
                        // months gives 5.5, stored as 6.
                        double d = 0;
                        mnthYr = dicEmpWithLastDate.Where(x => x.Key == Convert.ToInt32(Microsoft.VisualBasic.Conversion.Val(dr["emp_code"] + ""))).FirstOrDefault().Value;
                        DateTime? sDate = null;
                        switch (calculateOn)
                        {
                            case "J":
                                sDate = Convert.ToDateTime(dicRow0["do_join"]);
                                break;
                            case "C":
                                sDate = Convert.ToDateTime(dicRow0["date_cm"]);
                                break;
                            case "G":
                                // A DBNull group join date leaves sDate null, which gives 0 years.
                                if (dicRow0["groupjoindt"] != DBNull.Value)
                                    sDate = Convert.ToDateTime(dicRow0["groupjoindt"]);
                                break;
                        }
                        if (sDate != null)
                        {
                            d = Convert.ToDouble(CommonFunctions.CalculateServiceMonth(CommonFunctions.GetStartDateOfMonth(mnthYr), sDate.Value)) / (double)12;
                            if (d < (employedMonth / (double)12))
                                d = 0;
                        }
                        else
                        {
                            d = 0;
                        }
                        dicRow0.Add(columnHead, Math.Round(d, 0, MidpointRounding.AwayFromZero));
                    }
                    else if (columnHead == "groupjoindt")
                    {
                        if (dr[columnHead] == null)
                        {
                            dicRow0.Add(columnHead, "");
                        }
                        else
                            dicRow0.Add(columnHead, dr[columnHead]);
                    }
                    //Populating extra columns value
                    else if (columnHead == "CalculatedSalary")
                    {
                        // Half a month's pay on a 26-day month, Formula_Cal / 26 × 15; for
                        // example, 52000 gives 30000.
                        calSalary = (Convert.ToDouble(dicRow0["Formula_Cal"].ToString()) / 26) * 15;
                        dicRow0.Add(columnHead, CommonFunctions.RoundOff(calSalary, 2));
                    }
                    else if (columnHead == "CalculatedGratuity")
                    {
                        noYear = Convert.ToInt32(dicRow0["no_years"]);
                        calSalary = Convert.ToDouble(dicRow0["CalculatedSalary"]);
                        // Years times that salary, for example 6 × 30000 = 180000.
                        dicRow0.Add(columnHead, CommonFunctions.RoundOff(noYear * calSalary, 2));
                    }
                    else if (columnHead == "MaximumGratuity")
                    {
                        dicRow0.Add(columnHead, maxGratuity);
                    }
                    else if (columnHead == "ApplicableGratuity")
                    {
                        // Capped at maxGratuity and rounded to whole units; for example, 180000
                        // under a cap of 2000000 stays 180000.
                        if (Convert.ToDouble(dicRow0["CalculatedGratuity"]) > maxGratuity)
                        {
                            appGratuity = maxGratuity;
                        }
                        else
                        {
                            appGratuity = Convert.ToDouble(dicRow0["CalculatedGratuity"]);
                        }

                        dicRow0.Add(columnHead, CommonFunctions.RoundOff(appGratuity, 0));
                    }
                    else if (columnHead == "Formula_Cal")
                    {
                        // An empty formula result is stored as 0, and CalculatedSalary reads that
                        // value.
                        if (dr[columnHead] == DBNull.Value)
                        {
                            dicRow0.Add(columnHead, 0);
                        }
                        else
                        {
                            dicRow0.Add(columnHead, dr[columnHead]);
                        }
                    }
                    else if (columnHead == "do_birth" || columnHead == "do_join")
                    {
                        // Birth and join dates are stored as DateTime, and no_years reads do_join
                        // from here.
                        dicRow0.Add(columnHead, Convert.ToDateTime(dr[columnHead]));
                    }
                    //Copied others column value
                    else
                        dicRow0.Add(columnHead, dr[columnHead]);
                }
                lstTableValue.Add(dicRow0);
            }
            return lstTableValue;
        }

        /// <summary>
        /// Writes one user-log entry for the Gratuity page with the given action and remarks.
        /// Returns true when the log save returns an empty string.
        /// </summary>
        private bool AddLog(UserLog.UserLogMode pAction, string remarks)
        {
            UserPageDB mUserPageDB = new UserPageDB(mCompanyCode);
            String mModuleId = mUserPageDB.GetPageHeader("Gratuity");
            UserLogManager objUserLog = new UserLogManager(objSpineUserIdentity);
            UserLog objUserLogEnt = new UserLog();
            objUserLogEnt.UserId = objSpineUserIdentity.UserId;
            objUserLogEnt.EntryTime = DateTime.Now;
            objUserLogEnt.ModuleId = mModuleId;
            objUserLogEnt.ActionId = (byte)pAction;
            objUserLogEnt.Remarks = remarks;
            string res = objUserLog.Save(objUserLogEnt);

            if (res == string.Empty)
                return true;
            else
                return false;
        }
        #endregion
    }
}
