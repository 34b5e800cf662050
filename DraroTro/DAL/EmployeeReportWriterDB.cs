using Microsoft.VisualBasic;
using SylaTec;
using PelriZa;
using PelriZa.Factory;
using SpinePayCommon.BO;
using DraroTro.BO;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.OleDb;
using System.Linq;

namespace DraroTro.DAL
{
    /// <summary>
    /// Employee data for reports.
    /// </summary>
    public class EmployeeReportWriterDB
    {
        private const string MYNAMESPACE = "DraroTro.DAL.EmployeeReportWriterDB";

        PelriZa.Interface.IDatabase objDB = null;

        OleDbCommand mCmd1 = null;
        string mProvider = "";
        int mGDatabaseType = 0;
        String mCompanyCode = "";
        SpineUserIdentity objSpineUserIdentity = null;

        public EmployeeReportWriterDB(String mCompanyCode, SpineUserIdentity objSpineUserIdentity)
        {
            this.mCompanyCode = mCompanyCode;
            this.objSpineUserIdentity = objSpineUserIdentity;
            mProvider = ConfigurationManager.ConnectionStrings[mCompanyCode].ConnectionString;
            mGDatabaseType = GlobalFunctions.SetDatabaseType(ConfigurationManager.ConnectionStrings[mCompanyCode].ProviderName);
            mProvider = GlobalFunctions.EncodeData(mProvider);
            objDB = SpineDatabaseFactory.CreateFactory(mProvider, mGDatabaseType);
        }


        /// <summary>
        /// Works on an already encoded provider string and database type instead of a company code
        /// (payslip and tax runs for HRMS).
        /// </summary>
        public EmployeeReportWriterDB(String mProvider, SpineUserIdentity objSpineUserIdentity, int dbType)
        {
            this.mProvider = mProvider;
            this.objSpineUserIdentity = objSpineUserIdentity;
            this.mGDatabaseType = dbType;
            objDB = SpineDatabaseFactory.CreateFactory(mProvider, dbType);
        }

        /// <summary>
        /// How each table a report field may come from joins the employee (empinfo). StateMast goes
        /// through the branch, SponsorMaster through EmpInfo_Int; both are joined first then.
        /// </summary>
        private static readonly Dictionary<string, string> EmployeeJoins = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "empgrade", " LEFT JOIN empgrade ON empgrade.GradeId = empinfo.GradeId " },
            { "empbranch", " LEFT JOIN empbranch ON empbranch.BranchId = empinfo.BranchId " },
            { "empdept", " LEFT JOIN empdept ON empdept.DeptId = empinfo.DeptId " },
            { "desigmaster", " LEFT JOIN DesigMaster ON DesigMaster.DesigId = empinfo.DesigId " },
            { "divisionmaster", " LEFT JOIN DivisionMaster ON DivisionMaster.DivisionId = empinfo.DivisionId " },
            { "empunit", " LEFT JOIN empunit ON empunit.UnitId = empinfo.UnitId " },
            { "empcategory", " LEFT JOIN empcategory ON empcategory.CategoryId = empinfo.CategoryId " },
            { "empgroup", " LEFT JOIN EmpGroup ON EmpGroup.GroupId = empinfo.GroupId " },
            { "user_info", " LEFT JOIN user_info ON user_info.Compid = empinfo.Compid " },
            { "bankmaster", " LEFT JOIN BankMaster ON BankMaster.BankId = empinfo.BankId " },
            { "empinfo_int", " LEFT JOIN EmpInfo_Int ON EmpInfo_Int.emp_code = empinfo.emp_code " },
            { "personaldetail", " LEFT JOIN PersonalDetail ON PersonalDetail.emp_code = empinfo.emp_code " },
            { "empuserlogin", " LEFT JOIN EmpUserLogin ON EmpUserLogin.emp_code = empinfo.emp_code " },
            { "bankdetail", " LEFT JOIN BankDetail ON BankDetail.emp_code = empinfo.emp_code " },
            { "statemast", " LEFT JOIN StateMast ON StateMast.State_ID = empbranch.State_ID " },
            { "sponsormaster", " LEFT JOIN SponsorMaster ON SponsorMaster.SponsorId_UAE = EmpInfo_Int.SponsorId_UAE " }
        };

        private static bool IsName(string name)
        {
            return !string.IsNullOrEmpty(name) && System.Text.RegularExpressions.Regex.IsMatch(name, @"^\w+$");
        }

        /// <summary>
        /// The employee query of a report: the fields (TabName.FieldName, each column named by its
        /// caption, else by its field, as the report writer names them; fields of other tables are
        /// left out, an empty list selects the employee's code, staff code and name), the joins
        /// they need and the conditions: standard filters, the current-employee filter
        /// (objCurrentEmpFilter when given, else the filters' own dates and status when their
        /// CurrentEmpFilter is set), the caller's extra condition with its parameters and emp_code
        /// above 0. Parameters are added to mCmd1 in text order.
        /// </summary>
        internal static string BuildEmployeeQuery(ref OleDbCommand mCmd1, List<PageField> lstPageField, StandardFilters objStandardFilters,
            CurrentEmpFilter objCurrentEmpFilter, ExtraFilterCondition objExtraFilter, SpineUserIdentity objSpineUserIdentity, int emp_code)
        {
            System.Text.StringBuilder sbSelect = new System.Text.StringBuilder();
            List<string> lstTables = new List<string>();
            foreach (PageField field in lstPageField ?? new List<PageField>())
            {
                string tabName = string.IsNullOrEmpty(field.TabName) ? "empinfo" : field.TabName;
                if (!IsName(tabName) || !IsName(field.FieldName)
                    || (tabName.ToLower() != "empinfo" && !EmployeeJoins.ContainsKey(tabName)))
                {
                    continue;
                }
                sbSelect.Append(sbSelect.Length == 0 ? " " : ", ");
                sbSelect.Append(tabName + "." + field.FieldName);
                if (!string.IsNullOrWhiteSpace(field.FieldCaption))
                {
                    sbSelect.Append(" AS [" + field.FieldCaption.Trim() + "]");
                }
                if (tabName.ToLower() != "empinfo" && !lstTables.Contains(tabName.ToLower()))
                {
                    lstTables.Add(tabName.ToLower());
                }
            }
            if (sbSelect.Length == 0)
            {
                sbSelect.Append(" empinfo.emp_code, empinfo.emp_t_code, empinfo.emp_name ");
            }
            if (objExtraFilter != null && objExtraFilter.lstFilterCondTables != null)
            {
                foreach (string tabName in objExtraFilter.lstFilterCondTables)
                {
                    if (tabName != null && EmployeeJoins.ContainsKey(tabName) && !lstTables.Contains(tabName.ToLower()))
                    {
                        lstTables.Add(tabName.ToLower());
                    }
                }
            }
            if (lstTables.Contains("statemast") && !lstTables.Contains("empbranch"))
            {
                lstTables.Insert(0, "empbranch");
            }
            if (lstTables.Contains("sponsormaster") && !lstTables.Contains("empinfo_int"))
            {
                lstTables.Insert(0, "empinfo_int");
            }
            // Tables that others join through come first.
            lstTables = lstTables.OrderBy(t => t == "statemast" || t == "sponsormaster" ? 1 : 0).ToList();

            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append(" SELECT " + sbSelect.ToString() + " FROM empinfo ");
            foreach (string tabName in lstTables)
            {
                sb.Append(EmployeeJoins[tabName]);
            }
            sb.Append(" WHERE 1=1 ");
            sb.Append(SpineDBHelper.SpinePayFilters.BuildStdCondition(objStandardFilters, objSpineUserIdentity, "empinfo"));
            if (objCurrentEmpFilter != null)
            {
                sb.Append(SpineDBHelper.SpinePayFilters.BuildCurrentEmpCond(ref mCmd1, objCurrentEmpFilter.StartDate ?? DateTime.Now,
                    objCurrentEmpFilter.EndDate ?? DateTime.Now, SpineDBHelper.SpinePayFilters.GetEmpSettleType(objCurrentEmpFilter.EmployeeStatus)));
            }
            else if (objStandardFilters != null && objStandardFilters.CurrentEmpFilter)
            {
                sb.Append(SpineDBHelper.SpinePayFilters.BuildCurrentEmpCond(ref mCmd1, objStandardFilters));
            }
            if (objExtraFilter != null && !string.IsNullOrEmpty(objExtraFilter.FilterCondition))
            {
                sb.Append(" " + objExtraFilter.FilterCondition + " ");
                if (objExtraFilter.fieldParameters != null)
                {
                    foreach (KeyValuePair<string, object> para in objExtraFilter.fieldParameters)
                    {
                        OleDbType paraType = para.Value is int ? OleDbType.Integer : para.Value is double ? OleDbType.Double
                                           : para.Value is DateTime ? OleDbType.Date : OleDbType.VarChar;
                        mCmd1.Parameters.Add("@" + para.Key, paraType).Value = para.Value ?? DBNull.Value;
                    }
                }
            }
            if (emp_code > 0)
            {
                sb.Append(" AND empinfo.emp_code = ? ");
                mCmd1.Parameters.Add("@emp_code", OleDbType.Integer).Value = emp_code;
            }
            string orderBy = objStandardFilters == null ? null : objStandardFilters.orderByColumn;
            sb.Append(IsName((orderBy ?? "").Replace(".", "")) ? " ORDER BY " + orderBy + (objStandardFilters.orderByDirection == "desc" ? " DESC " : " ") : " ORDER BY empinfo.emp_t_code ");
            return sb.ToString();
        }

        /// <summary>
        /// The employee fields of objFilterAndFields (PageFieldList) for its filters, one row per
        /// employee (see BuildEmployeeQuery); emp_code above 0 keeps one employee. Null on error.
        /// </summary>
        public DataTable GetDataForReport(FilterAndFields objFilterAndFields, int emp_code = 0)
        {
            try
            {
                DataTable dtEmp = null;
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                mCmd1.Parameters.Clear();
                mCmd1.CommandText = BuildEmployeeQuery(ref mCmd1, objFilterAndFields.PageFieldList, objFilterAndFields.Filters,
                    objFilterAndFields.CurrentEmpFilter, objFilterAndFields.ExtraFilterCondition, objSpineUserIdentity, emp_code);

                DataSet dsEmp = objDB.ExecDataSet(mCmd1.CommandText, mCmd1.Parameters);
                if (dsEmp != null && dsEmp.Tables.Count > 0)
                {
                    dtEmp = dsEmp.Tables[0];
                }
                return dtEmp;
            }
            catch (Exception ex)
            {
                Type type = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch employee data for report.", ex, type, ExceptionHandler.ExceptionType.BOL);
                return null;
            }
        }

        /// <summary>
        /// The fields whose stored value is encoded (Aadhaar and PAN numbers).
        /// </summary>
        private static readonly List<string> EncodedFields = new List<string> { "aadharno_new", "pan_no_new" };

        /// <summary>
        /// Decodes, in the report table, the columns of the encoded fields (Aadhaar, PAN) of the
        /// report's field list; a column is found by its field name or caption. Returns the same
        /// table (null stays null).
        /// </summary>
        public DataTable DecodeAadhar_Pan(FilterAndFields objFilterAndFields, DataTable dtDetails)
        {
            if (dtDetails == null || objFilterAndFields == null || objFilterAndFields.PageFieldList == null)
            {
                return dtDetails;
            }
            foreach (PageField field in objFilterAndFields.PageFieldList.Where(x => EncodedFields.Contains((x.FieldName ?? "").ToLower())))
            {
                string column = dtDetails.Columns.Contains(field.FieldName) ? field.FieldName
                              : (!string.IsNullOrEmpty(field.FieldCaption) && dtDetails.Columns.Contains(field.FieldCaption) ? field.FieldCaption : null);
                if (column == null || dtDetails.Columns[column].ReadOnly)
                {
                    continue;
                }
                foreach (DataRow row in dtDetails.Rows)
                {
                    string value = Convert.ToString(row[column]);
                    if (!string.IsNullOrEmpty(value))
                    {
                        row[column] = GlobalFunctions.dCodePwd(value, 27);
                    }
                }
            }
            return dtDetails;
        }
    }
}
