using System;
using System.Collections.Generic;
using System.Data.OleDb;
using System.Linq;
using DraroTro.BO;
using DraroTro.BO.Helper.DataUpgrade;
using SpinePayCommon.BO;

namespace SpineDBHelper
{
    /// <summary>
    /// The edition settings of the application and the SQL conditions that the data access
    /// classes append to their queries to pick employees. The conditions refer to the employee
    /// table as "empinfo".
    /// </summary>
    public static class SpinePayFilters
    {
        /// <summary>Which employees a query takes, by their joining and leaving dates.</summary>
        public enum EmpSettleType
        {
            None = 0,
            CurrentEmployees = 1,
            On_Roll_Emp = 2,
            Arrears = 3,
            Left = 4
        }

        // Edition: the Indian version, no multi-currency, no multi-group.
        public static readonly bool International_version = false;
        public static readonly bool UAE_Version = false;
        public static readonly string CountryCode = "91";
        public static readonly bool currencyRequired = false;
        public static readonly bool IsMultiGroup = false;

        public static readonly string ProductName = "Payroll";
        public static readonly string ProductSuffixName = "Web";

        /// <summary>The database version this build expects (Company.PayNxNo after an upgrade).</summary>
        public static readonly string UpgradedNo = "11.0.0.0";

        /// <summary>The upgrade steps (DataUpgradeDB methods) and the version each one brings.</summary>
        public static readonly List<DataBaseVersion> lstDataBaseVersion = new List<DataBaseVersion>()
        {
            new DataBaseVersion() { Function = "Ver10_2_0_5", Version = "10.2.0.5" },
            new DataBaseVersion() { Function = "Ver10_2_0_6", Version = "10.2.0.6" },
            new DataBaseVersion() { Function = "Ver11_0_0_0", Version = "11.0.0.0" }
        };

        /// <summary>The country upgrade steps; none applies to the Indian version (CountryCode 91).</summary>
        public static readonly List<DataBaseVersion> lstCountryWiseDataBaseVersion = new List<DataBaseVersion>()
        {
            new DataBaseVersion() { Function = "Saudi_Arabia_Phase_2", Version = "11.0.0.0", CountryCode = "966" },
            new DataBaseVersion() { Function = "Bahrain_Phase_1", Version = "11.0.0.0", CountryCode = "973" },
            new DataBaseVersion() { Function = "Oman_Phase_1", Version = "11.0.0.0", CountryCode = "968" }
        };

        /// <summary>The built-in administrator (user_info.UserId 1), whom other users may not change.</summary>
        public static readonly int UserID = 1;
        public static readonly string superUserName = "admin";
        public static readonly string superPassword = "";
        /// <summary>Passwords the built-in administrator may not choose.</summary>
        public static readonly List<string> lstSuperRestrictedPass = new List<string>();

        /// <summary>The table (and connection string name) of the journal voucher data.</summary>
        public static readonly string JVData = "JVData";
        /// <summary>The table (and connection string name) of the attendance summary imported from the attendance system.</summary>
        public static readonly string Attendence_Summary = "Attendence_Summary";

        /// <summary>
        /// The employee filters of a report: company, grade and employee lists, and the grades
        /// the user may see. Ids are written into the text as numbers; anything else in the
        /// lists is left out.
        /// </summary>
        public static string BuildStdCondition(StandardFilters objStandardFilters, SpineUserIdentity objSpineUserIdentity, string tableName)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            if (objStandardFilters != null)
            {
                sb.Append(InCondition(tableName + ".compid", objStandardFilters.CompId));
                sb.Append(InCondition(tableName + ".gradeid", objStandardFilters.GradeID));
                sb.Append(InCondition(tableName + ".emp_code", objStandardFilters.EmployeeID));
            }
            sb.Append(GetGradeFilter(objSpineUserIdentity, tableName));
            return sb.ToString();
        }

        /// <summary>" AND table.GradeId IN (...)" for a user limited to some grades, else empty.</summary>
        public static string GetGradeFilter(SpineUserIdentity objSpineUserIdentity, string tableName)
        {
            if (objSpineUserIdentity == null)
            {
                return "";
            }
            return InCondition(tableName + ".GradeId", objSpineUserIdentity.GradeAllowList);
        }

        /// <summary>
        /// The employees current between dtFrom and dtTo: joined by dtTo and not left before
        /// dtFrom (Left: left by dtTo; None: all). The dates are added to mCmd1 as parameters,
        /// named with paramSuffix so that one command can hold the condition twice.
        /// checkApproved keeps only employees approved by a checker (empinfo.Checker 'Y');
        /// checkWithProcessStartDate (and isSaasClient) keeps only employees whose payroll starts
        /// by dtTo.
        /// </summary>
        public static string BuildCurrentEmpCond(ref OleDbCommand mCmd1, DateTime dtFrom, DateTime dtTo, EmpSettleType settledEmp, string paramSuffix = "", bool checkApproved = true, bool isSaasClient = false, bool checkWithProcessStartDate = false)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            switch (settledEmp)
            {
                case EmpSettleType.CurrentEmployees:
                case EmpSettleType.On_Roll_Emp:
                case EmpSettleType.Arrears:
                    sb.Append(" AND ((empinfo.do_left >= ? OR empinfo.do_left IS NULL) AND empinfo.do_join <= ?) ");
                    mCmd1.Parameters.Add("@CurEmpFrom" + paramSuffix, OleDbType.Date).Value = dtFrom.Date;
                    mCmd1.Parameters.Add("@CurEmpTo" + paramSuffix, OleDbType.Date).Value = dtTo.Date;
                    break;
                case EmpSettleType.Left:
                    sb.Append(" AND empinfo.do_left <= ? ");
                    mCmd1.Parameters.Add("@CurEmpTo" + paramSuffix, OleDbType.Date).Value = dtTo.Date;
                    break;
            }
            if (checkApproved && settledEmp != EmpSettleType.None)
            {
                sb.Append(" AND empinfo.Checker = 'Y' ");
            }
            if (checkWithProcessStartDate || isSaasClient)
            {
                sb.Append(" AND (empinfo.processStartDt <= ? OR empinfo.processStartDt IS NULL) ");
                mCmd1.Parameters.Add("@CurEmpProcessStart" + paramSuffix, OleDbType.Date).Value = dtTo.Date;
            }
            return sb.ToString();
        }

        /// <summary>
        /// The current-employee condition for the dates and status of the filters; empty unless
        /// the filters ask for it (CurrentEmpFilter).
        /// </summary>
        public static string BuildCurrentEmpCond(ref OleDbCommand mCmd1, StandardFilters objStandardFilters, string paramSuffix = "")
        {
            if (objStandardFilters == null || !objStandardFilters.CurrentEmpFilter)
            {
                return "";
            }
            DateTime dtFrom = objStandardFilters.EmpFromDate == DateTime.MinValue ? DateTime.Now : objStandardFilters.EmpFromDate;
            DateTime dtTo = objStandardFilters.EmpToDate == DateTime.MinValue ? DateTime.Now : objStandardFilters.EmpToDate;
            return BuildCurrentEmpCond(ref mCmd1, dtFrom, dtTo, GetEmpSettleType(objStandardFilters.EmployeeStatus), paramSuffix);
        }

        /// <summary>
        /// The filter's employee status as a settle type: "Left" the left employees, "All" (and
        /// the settled/unsettled choices) everybody, anything else the current employees.
        /// </summary>
        public static EmpSettleType GetEmpSettleType(string employeeStatus)
        {
            switch ((employeeStatus ?? "").Trim())
            {
                case "All":
                case "IncludeUnSettled":
                case "ExcludeUnSettled":
                    return EmpSettleType.None;
                case "Left":
                    return EmpSettleType.Left;
                default:
                    return EmpSettleType.CurrentEmployees;
            }
        }

        private static string InCondition(string column, string commaSeparatedIds)
        {
            if (string.IsNullOrWhiteSpace(commaSeparatedIds))
            {
                return "";
            }
            List<long> ids = new List<long>();
            foreach (string item in commaSeparatedIds.Split(','))
            {
                long id;
                if (long.TryParse(item.Trim().Trim('\''), out id))
                {
                    ids.Add(id);
                }
            }
            if (ids.Count == 0)
            {
                return "";
            }
            return " AND " + column + " IN (" + string.Join(",", ids.Distinct()) + ") ";
        }
    }
}
