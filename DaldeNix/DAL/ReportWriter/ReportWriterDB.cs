using Microsoft.VisualBasic;
using SylaTec;
using SpinePayCommon.BO;
using DraroTro.BO;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;
using System.Linq;
using System.Text;

namespace DaldeNix.DAL.ReportWriter
{
    /// <summary>
    /// One instance holds one database object and one command field. Two calls that overlap on the
    /// same instance would share mCmd1, the dr reader field and the objDB.queryTimeOut setting. A
    /// query build replaces mCmd1 and clears its parameters, and ExecuteReportWriterQuery changes
    /// the timeout while it runs.
    /// </summary>
    public class ReportWriterDB
    {
        /// <summary>
        /// Passed to Type.GetType when logging exceptions. Type.GetType returns null for a name it
        /// cannot resolve, so this text has to stay equal to the class's full name for the log to
        /// carry the type.
        /// </summary>
        private const string MYNAMESPACE = "DaldeNix.DAL.ReportWriter.ReportWriterDB";
        private StringBuilder sb = null;
        /// <summary>
        /// Created in both constructors and used for every execution in this class.
        /// ExecuteReportWriterQuery sets its queryTimeOut to 0 for one run and puts 300 back
        /// afterwards, in its finally block as well.
        /// </summary>
        private PelriZa.Interface.IDatabase objDB = null;
        /// <summary>
        /// Shared command that carries the query text and its OleDb parameters. OleDb binds ?
        /// markers by position, not by name. Every helper that writes a ? into the SQL therefore
        /// adds its parameter to this command right away, so the parameter list follows the text
        /// from left to right.
        /// </summary>
        private OleDbCommand mCmd1 = null;
        DbDataReader dr = null;
        /// <summary>
        /// Set only by the first constructor and left as "" by the second. ExecuteReportWriterQuery
        /// and the UnpaidAmount path of GetReportWriterData pass it on when genrateTaxforHRMS is
        /// false.
        /// </summary>
        private string mCompanyCode = "";
        private string mProvider = "";
        private int mGDatabaseType = 0;
        /// <summary>
        /// True only when the second constructor is used. ExecuteReportWriterQuery reads it to
        /// decide whether EmployeeReportWriterDB gets the provider string and dbType, or the
        /// company code.
        /// </summary>
        bool genrateTaxforHRMS { get; set; } = false;
        /// <summary>
        /// Set only by the second constructor. It is passed to the database factory and to
        /// EmployeeReportWriterDB in the genrateTaxforHRMS mode.
        /// </summary>
        private int dbType = 0;

        /// <summary>
        /// Looks up the connection by company code in the application configuration.
        /// ConnectionStrings returns null for a missing name, so the .ConnectionString access on
        /// the next line throws when no entry has that name.
        /// </summary>
        public ReportWriterDB(string mCompanyCode)
        {
            this.mCompanyCode = mCompanyCode;
            mProvider = ConfigurationManager.ConnectionStrings[mCompanyCode].ConnectionString;
            // The provider name is read from the configuration entry before mProvider is replaced
            // by its encoded form. The database type is derived from the provider name, not from
            // the connection string.
            mGDatabaseType = GlobalFunctions.SetDatabaseType(ConfigurationManager.ConnectionStrings[mCompanyCode].ProviderName);
            // The value stored in mProvider and handed to the factory is the EncodeData result,
            // not the raw connection string.
            mProvider = GlobalFunctions.EncodeData(mProvider);
            //Creating Instance for Database
            objDB = PelriZa.Factory.SpineDatabaseFactory.CreateFactory(mProvider, mGDatabaseType);
        }

        /// <summary>
        /// Alternative constructor for callers that already hold a provider string and a database
        /// type. It skips the configuration lookup and turns on genrateTaxforHRMS, so later
        /// EmployeeReportWriterDB objects are built from mProvider and dbType.
        /// </summary>
        public ReportWriterDB(string mProvider, int dbType)
        {
            this.mProvider = mProvider;
            this.dbType = dbType;
            this.genrateTaxforHRMS = true;
            //Creating Instance for Database
            objDB = PelriZa.Factory.SpineDatabaseFactory.CreateFactory(mProvider, dbType);
        }

        /// <summary>
        /// To Build Report Writer Query.
        /// </summary>
        /// <param name="obj">To fetch selected report fields</param>
        /// <param name="objSpineUserIdentity"></param>
        /// <param name="errMsg">Release error message by passing this variable</param>
        /// <returns>Return OleDbCommand Object</returns>
        private OleDbCommand ReportWriterQueryBuilder(FilterAndFields obj, SpinePayCommon.BO.SpineUserIdentity objSpineUserIdentity, ref string errMsg)
        {
            // Returns the filled mCmd1 on success. On any exception it returns null and puts the
            // exception message into errMsg, and callers take null as "no query".
            try
            {
                errMsg = string.Empty;

                // GetCommand replaces the shared mCmd1. Clearing the parameters keeps values from
                // an earlier build from sitting ahead of this query's ? markers, which would shift
                // every positional binding.
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                mCmd1.Parameters.Clear();

                // Defined these dict. to select join table, if field is selected from that table.
                Dictionary<string, string> dictInnerTables = new Dictionary<string, string>();

                // Keys are upper-case table names, matching the upper-cased lstTables built
                // further down. A fragment is emitted only when its key appears in lstTables.
                // Every fragment in this dictionary is written before any fragment from
                // dictOuterTables.
                dictInnerTables.Add("EMPUSERLOGIN", " INNER JOIN EMPUSERLOGIN ON EMPINFO.EMP_CODE = EMPUSERLOGIN.EMP_CODE ");

                dictInnerTables.Add("USER_INFO", " INNER JOIN USER_INFO ON EMPINFO.COMPID = USER_INFO.COMPID ");

                // In the normal mode BuildInclusive_ExclusiveAmtJoin makes this an INNER JOIN on
                // emp_code, Batchid, mnth_year, SupType and a NULL-tolerant SupSubType. Selecting
                // an ALLOWSAL, DEDSAL or VARSAL column therefore drops salary rows that have no
                // matching component row.
                dictInnerTables.Add("ALLOWSAL", BuildInclusive_ExclusiveAmtJoin(obj.ReportFilters, "DAYSSAL", "ALLOWSAL"));

                dictInnerTables.Add("DEDSAL", BuildInclusive_ExclusiveAmtJoin(obj.ReportFilters, "DAYSSAL", "DEDSAL"));

                dictInnerTables.Add("VARSAL", BuildInclusive_ExclusiveAmtJoin(obj.ReportFilters, "DAYSSAL", "VARSAL"));

                dictInnerTables.Add("BATCHMAST", " INNER JOIN BATCHMAST ON DAYSSAL.BATCHID = BATCHMAST.BATCHID ");

                // The grade and branch masters are joined either on the employee's current ids in
                // EMPINFO or on the ids stored on the DAYSSAL row. When neither flag is set, no
                // EMPGRADE or EMPBRANCH entry exists, and fields from those tables get no join.
                if (obj.ReportFilters.BaseOnMasterLatest)
                {
                    dictInnerTables.Add("EMPGRADE", " INNER JOIN EMPGRADE ON EMPINFO.GRADEID = EMPGRADE.GRADEID ");
                    // The EMPBRANCH fragment also joins STATEMAST, which has no key of its own.
                    // That is why the code further down adds EMPBRANCH whenever STATEMAST is
                    // referenced.
                    dictInnerTables.Add("EMPBRANCH", " INNER JOIN EMPBRANCH ON EMPINFO.BRANCHID = EMPBRANCH.BRANCHID INNER JOIN STATEMAST ON EMPBRANCH.STATE_ID = STATEMAST.STATE_ID ");
                }
                else if (obj.ReportFilters.BaseOnMasterActual)
                {
                    dictInnerTables.Add("EMPGRADE", " INNER JOIN EMPGRADE ON DAYSSAL.GRADEID = EMPGRADE.GRADEID ");
                    dictInnerTables.Add("EMPBRANCH", " INNER JOIN EMPBRANCH ON DAYSSAL.BRANCHID = EMPBRANCH.BRANCHID INNER JOIN STATEMAST ON EMPBRANCH.STATE_ID = STATEMAST.STATE_ID ");
                }

                // LEFT JOIN fragments, so employees without a row in these tables still appear
                // with NULL values. They are written after all inner joins, in lstTables order.
                Dictionary<string, string> dictOuterTables = new Dictionary<string, string>();

                dictOuterTables.Add("BANKMASTER", " LEFT JOIN BANKMASTER ON EMPINFO.BANKID = BANKMASTER.BANKID ");

                dictOuterTables.Add("MULTIGROUP", " LEFT JOIN MULTIGROUP ON EMPINFO.EMP_CODE = MULTIGROUP.EMP_CODE ");

                int accBaseTypeValue;
                // AccBaseType is parsed as an integer and written back out with int.ToString, so
                // only a number reaches the SQL text. For example, " 2 " becomes "2", while null,
                // "" or "abc" fall back to "1".
                var accBaseType = int.TryParse(Convert.ToString(obj.AccBaseType ?? "").Trim(), out accBaseTypeValue) ? accBaseTypeValue.ToString() : "1";
                if (SpineDBHelper.SpinePayFilters.UAE_Version)
                {
                    // The UAE variant also joins BankMaster under the alias BM. The final step of
                    // the query build rewrites BankDetail.BankName into BM.BankName when that
                    // field is selected.
                    dictOuterTables.Add("BANKDETAIL", " LEFT JOIN BANKDETAIL ON EMPINFO.EMP_CODE = BANKDETAIL.EMP_CODE AND BANKDETAIL.ACCBASETYPE = " + accBaseType + " Left Join BankMaster BM on BANKDETAIL.BANKID=BM.BANKID ");
                }
                else
                {
                    //HDFC Intergration if checked Inner Join Bankdetail else Left join Bankdetail
                    if (obj.RpTitle.isHDFCFormate)
                    {
                        // With the HDFC format the bank detail join is INNER, so employees lacking
                        // a BANKDETAIL row of this account type drop out of the report. BANKDETAIL
                        // is registered in exactly one of the two dictionaries.
                        dictInnerTables.Add("BANKDETAIL", " INNER JOIN BANKDETAIL ON EMPINFO.EMP_CODE = BANKDETAIL.EMP_CODE AND BANKDETAIL.ACCBASETYPE = " + accBaseType + " ");
                    }
                    else
                    {
                        dictOuterTables.Add("BANKDETAIL", " LEFT JOIN BANKDETAIL ON EMPINFO.EMP_CODE = BANKDETAIL.EMP_CODE AND BANKDETAIL.ACCBASETYPE = " + accBaseType + " ");
                    }
                }
                

                dictOuterTables.Add("PERSONALDETAIL", " LEFT JOIN PERSONALDETAIL ON EMPINFO.EMP_CODE = PERSONALDETAIL.EMP_CODE ");

                dictOuterTables.Add("EMPPAYHIS", BuildInclusive_ExclusiveAmtJoin(obj.ReportFilters, "DAYSSAL", "EMPPAYHIS"));

                // Fields whose ColType is "rwconst" in any letter case each need their own
                // ConstMast lookup join.
                var consttables = obj.PageFieldList.Where(a => !string.IsNullOrWhiteSpace(a.ColType) && a.ColType.ToLower() == "rwconst").ToList();

                foreach (var item in consttables)
                {
                    string constJoins;
                    dictOuterTables.TryGetValue("CONSTMAST", out constJoins);
                    // Builds one growing CONSTMAST entry. TryGetValue leaves constJoins null the
                    // first time, and null + string concatenates as "". Each field gets an alias
                    // ConstMast_<FieldName>. For example, FieldName Status on TabName EMPINFO
                    // gives LEFT JOIN ConstMast ConstMast_Status ON ConstMast_Status.ItemVal =
                    // EMPINFO.Status AND ConstMast_Status.TabName = 'EMPINFO' AND
                    // ConstMast_Status.FieldName = 'Status'.
                    dictOuterTables["CONSTMAST"] = constJoins + " LEFT JOIN ConstMast ConstMast_" + item.FieldName + " ON ConstMast_" + item.FieldName + ".ItemVal = " + item.TabName + "." + item.FieldName + " AND ConstMast_" + item.FieldName + ".TabName = '" + item.TabName + "' AND ConstMast_" + item.FieldName + ".FieldName = '" + item.FieldName + "'";
                }
                // Master joins on the employee's latest values
                if (obj.ReportFilters.BaseOnMasterLatest)
                {
                    // These six masters follow the same latest-versus-actual choice as EMPGRADE
                    // and EMPBRANCH, but as LEFT JOINs. A missing department or designation
                    // therefore leaves the row in with NULL names.
                    dictOuterTables.Add("EMPDEPT", " LEFT JOIN EMPDEPT ON EMPINFO.DEPTID = EMPDEPT.DEPTID ");
                    dictOuterTables.Add("DIVISIONMASTER", " LEFT JOIN DIVISIONMASTER ON EMPINFO.DIVISIONID = DIVISIONMASTER.DIVISIONID ");
                    dictOuterTables.Add("EMPUNIT", " LEFT JOIN EMPUNIT ON EMPINFO.UNITID = EMPUNIT.UNITID ");
                    dictOuterTables.Add("EMPCATEGORY", " LEFT JOIN EMPCATEGORY ON EMPINFO.CATEGORYID = EMPCATEGORY.CATEGORYID ");
                    dictOuterTables.Add("EMPGROUP", " LEFT JOIN EMPGROUP ON EMPINFO.GROUPID = EMPGROUP.GROUPID ");
                    dictOuterTables.Add("DESIGMASTER", " LEFT JOIN DESIGMASTER ON EMPINFO.DESIGID = DESIGMASTER.DESIGID ");

                }

                // Master joins on the values stored with the salary
                else if (obj.ReportFilters.BaseOnMasterActual)
                {

                    dictOuterTables.Add("EMPDEPT", " LEFT JOIN EMPDEPT ON DAYSSAL.DEPTID = EMPDEPT.DEPTID ");

                    dictOuterTables.Add("DIVISIONMASTER", " LEFT JOIN DIVISIONMASTER ON DAYSSAL.DIVISIONID = DIVISIONMASTER.DIVISIONID ");

                    dictOuterTables.Add("EMPUNIT", " LEFT JOIN EMPUNIT ON DAYSSAL.UNITID = EMPUNIT.UNITID ");

                    dictOuterTables.Add("EMPCATEGORY", " LEFT JOIN EMPCATEGORY ON DAYSSAL.CATEGORYID = EMPCATEGORY.CATEGORYID ");

                    dictOuterTables.Add("EMPGROUP", " LEFT JOIN EMPGROUP ON DAYSSAL.GROUPID = EMPGROUP.GROUPID ");

                    dictOuterTables.Add("DESIGMASTER", " LEFT JOIN DESIGMASTER ON DAYSSAL.DESIGID = DESIGMASTER.DESIGID ");

                }


                // In the normal mode the _PROC, _SUP and _ARR component tables come back as LEFT
                // JOINs, so missing supplementary or arrear rows keep the salary row. In the
                // supplementary or arrears payslip mode the same helper returns INNER JOINs.
                dictOuterTables.Add("DAYSSAL_PROC", BuildInclusive_ExclusiveAmtJoin(obj.ReportFilters, "DAYSSAL", "DAYSSAL_PROC"));
                dictOuterTables.Add("DAYSSAL_SUP", BuildInclusive_ExclusiveAmtJoin(obj.ReportFilters, "DAYSSAL", "DAYSSAL_SUP"));
                dictOuterTables.Add("DAYSSAL_ARR", BuildInclusive_ExclusiveAmtJoin(obj.ReportFilters, "DAYSSAL", "DAYSSAL_ARR"));

                dictOuterTables.Add("ALLOWSAL_PROC", BuildInclusive_ExclusiveAmtJoin(obj.ReportFilters, "DAYSSAL", "ALLOWSAL_PROC"));

                dictOuterTables.Add("DEDSAL_PROC", BuildInclusive_ExclusiveAmtJoin(obj.ReportFilters, "DAYSSAL", "DEDSAL_PROC"));

                dictOuterTables.Add("VARSAL_PROC", BuildInclusive_ExclusiveAmtJoin(obj.ReportFilters, "DAYSSAL", "VARSAL_PROC"));



                dictOuterTables.Add("ALLOWSAL_SUP", BuildInclusive_ExclusiveAmtJoin(obj.ReportFilters, "DAYSSAL", "ALLOWSAL_SUP"));

                dictOuterTables.Add("DEDSAL_SUP", BuildInclusive_ExclusiveAmtJoin(obj.ReportFilters, "DAYSSAL", "DEDSAL_SUP"));

                dictOuterTables.Add("VARSAL_SUP", BuildInclusive_ExclusiveAmtJoin(obj.ReportFilters, "DAYSSAL", "VARSAL_SUP"));


                dictOuterTables.Add("ALLOWSAL_ARR", BuildInclusive_ExclusiveAmtJoin(obj.ReportFilters, "DAYSSAL", "ALLOWSAL_ARR"));

                dictOuterTables.Add("DEDSAL_ARR", BuildInclusive_ExclusiveAmtJoin(obj.ReportFilters, "DAYSSAL", "DEDSAL_ARR"));

                dictOuterTables.Add("VARSAL_ARR", BuildInclusive_ExclusiveAmtJoin(obj.ReportFilters, "DAYSSAL", "VARSAL_ARR"));



                // Attendance is matched by employee and by DAYSSAL.paidin. Its NoteType 'M' is
                // treated as SupType 'P', and any other NoteType has to equal the salary row's
                // SupType.
                dictOuterTables.Add("ATTEN1", " LEFT JOIN ATTEN1 ON EMPINFO.emp_code = atten1.emp_code and atten1.mnth_year = DAYSSAL.paidin and DaysSal.SupType=case when atten1.NoteType='M' then 'P' else atten1.NoteType end ");

                if (SpineDBHelper.SpinePayFilters.UAE_Version)
                {
                    // Splits paidin as text into month and year. For a six-digit paidin such as
                    // 202403, SUBSTRING from position 5 for 2 characters gives '03'. SUBSTRING
                    // from position 0 for 5 characters yields only the first 4 characters in SQL
                    // Server, giving '2024'.
                    dictOuterTables.Add("MONTH", " LEFT OUTER JOIN month on month.mnth = substring(cast(DAYSSAL.paidin as varchar),5,2) and month.year=substring(cast(DAYSSAL.paidin as varchar),0,5) ");
                }

                // strCol starts as the select list and grows into the whole statement. strGroupby
                // becomes GROUP BY, strOrderBy holds the sort columns, strExAmtGroupby holds
                // columns flagged Groupby (used as the leading part of ORDER BY), and strRowTotal
                // holds the expressions summed into the row-total column.
                StringBuilder strCol = new StringBuilder();
                StringBuilder strOrderBy = new StringBuilder();
                StringBuilder strGroupby = new StringBuilder();

                StringBuilder strExAmtGroupby = new StringBuilder();
                StringBuilder strRowTotal = new StringBuilder();

                // Decides whether amount columns are wrapped in SUM and plain columns are grouped.
                // Each check below runs only while the flag is still false, so the first match
                // skips the remaining scans. For example, fromMnth_year 202401 with toMnth_year
                // 202403 turns it on at once.
                bool useAggregate = false;

                string strvalue = string.Empty;
                if (useAggregate == false && (obj.ReportFilters.fromMnth_year != obj.ReportFilters.toMnth_year))
                {
                    useAggregate = true;
                }

                if (useAggregate == false && obj.PageFieldList.Exists(x => Convert.ToString(x.TabName ?? "").ToUpper().Equals("ALLOWSAL")))
                {
                    useAggregate = true;
                }
                if (useAggregate == false && obj.PageFieldList.Exists(x => Convert.ToString(x.TabName ?? "").ToUpper().Equals("DEDSAL")))
                {
                    useAggregate = true;
                }
                if (useAggregate == false && obj.PageFieldList.Exists(x => Convert.ToString(x.TabName ?? "").ToUpper().Equals("VARSAL")))
                {
                    useAggregate = true;
                }
                if (useAggregate == false && obj.PageFieldList.Exists(x => Convert.ToString(x.TabName ?? "").ToUpper().Equals("ALLOWSAL_PROC")))
                {
                    useAggregate = true;
                }
                if (useAggregate == false && obj.PageFieldList.Exists(x => Convert.ToString(x.TabName ?? "").ToUpper().Equals("DEDSAL_PROC")))
                {
                    useAggregate = true;
                }
                if (useAggregate == false && obj.PageFieldList.Exists(x => Convert.ToString(x.TabName ?? "").ToUpper().Equals("VARSAL_PROC")))
                {
                    useAggregate = true;
                }
                if (useAggregate == false && obj.PageFieldList.Exists(x => (Convert.ToString(x.ColType ?? "").ToUpper().Equals("COUNT"))))
                {
                    useAggregate = true;
                }

                string strExAmt = string.Empty;
                string strInAmt = string.Empty;
                string strIncomeAmt = string.Empty;
                string strDeductionAmt = string.Empty;
                string strNetPayAmt = string.Empty;
                string strOtherFields = string.Empty;

                // NEW_BASIC is the one amount kept apart from the numbered allowances. It becomes
                // strExAmt, for example "(SUM(ALLOWSAL.NEW_BASIC))" when aggregating. When arrear
                // or supplementary columns are shown, it is read from ALLOWSAL_PROC instead.
                if (obj.PageFieldList.Exists(x => Convert.ToString(x.FieldName).ToUpper().Equals("NEW_BASIC")))
                {
                    strExAmt = "(" + (useAggregate ? "SUM(ALLOWSAL.NEW_BASIC)" : "ALLOWSAL.NEW_BASIC") + ")";

                    if (obj.ReportFilters.ShowArrearColumn || obj.ReportFilters.ShowSupplementaryColumn)
                    {
                        strExAmt = "(" + (useAggregate ? "SUM(ALLOWSAL_PROC.NEW_BASIC)" : "ALLOWSAL_PROC.NEW_BASIC") + ")";
                    }
                }

                // Selecting any PaymentMast or PaymentDetail column forces aggregation whatever
                // was decided above. The payment tables are joined later by the
                // condGetPaymentDetail block.
                if (obj.PageFieldList.Any(x => x.TabName.Trim().ToLower() == "paymentmast") || obj.PageFieldList.Any(x => x.TabName.Trim().ToLower() == "paymentdetail"))
                {
                    useAggregate = true;
                }

                if (useAggregate == false && obj.PageFieldList.Exists(x => Convert.ToString(x.ColType ?? "").ToUpper().Equals("MASTER")))
                {
                    useAggregate = true;
                }


                // Collects the allowance columns: ALLOWSAL fields named 'A' followed by a value
                // that Conversion.Val reads as positive. A12 passes (Val gives 12), while
                // NEW_BASIC (first letter N) and ANAME (Val gives 0) do not. Each is written as
                // Tab.Field, or as SUM(Tab.Field) when aggregating.
                List<string> lstAmt = obj.PageFieldList.Where(x => Convert.ToString(x.TabName).ToUpper() == "ALLOWSAL" &&
                                                                   x.FieldName.Substring(0, 1).ToUpper() == "A" &&
                                                                   Conversion.Val(x.FieldName.Substring(1)) > 0).Select(x => useAggregate ? "SUM(" + x.TabName + "." + x.FieldName + ")" : x.TabName + "." + x.FieldName).ToList();

                if (obj.ReportFilters.ShowArrearColumn || obj.ReportFilters.ShowSupplementaryColumn)
                {
                    // Replaces the list rather than adding to it. With arrear or supplementary
                    // columns on, only the ALLOWSAL_PROC allowance fields count, and plain
                    // ALLOWSAL fields are left out of the totals.
                    lstAmt = obj.PageFieldList.Where(x => Convert.ToString(x.TabName).ToUpper() == "ALLOWSAL_PROC" && x.FieldName.Substring(0, 1).ToUpper() == "A" && Conversion.Val(x.FieldName.Substring(1)) > 0).Select(x => useAggregate ? "SUM(" + x.TabName + "." + x.FieldName + ")" : x.TabName + "." + x.FieldName).ToList();
                }

                // Joins the allowance terms with +, then wraps them in parentheses. For example,
                // A1 and A2 aggregated give "(SUM(ALLOWSAL.A1) + SUM(ALLOWSAL.A2))". No allowances
                // leave strInAmt empty.
                strInAmt = lstAmt.Count > 0 ? string.Join(" + ", lstAmt) : string.Empty;
                if (strInAmt != string.Empty)
                {
                    strInAmt = "(" + strInAmt + ")";
                }

                // TE is gross earnings: NEW_BASIC plus the allowances, built only when a field
                // named exactly TE is selected. For example, "(ALLOWSAL.NEW_BASIC)" and
                // "(ALLOWSAL.A1)" become "((ALLOWSAL.NEW_BASIC) + (ALLOWSAL.A1))".
                if (obj.PageFieldList.Exists(x => Convert.ToString(x.FieldName).ToUpper().Equals("TE")))
                {
                    // 1- TE
                    strIncomeAmt = strInAmt;
                    if (strExAmt != string.Empty)
                    {
                        strIncomeAmt = !string.IsNullOrEmpty(strIncomeAmt) ? strExAmt + " + " + strIncomeAmt : strExAmt + " ";
                    }

                    if (strIncomeAmt != string.Empty)
                    {
                        strIncomeAmt = "(" + strIncomeAmt + ")";
                    }
                }

                // 2- TD = DEBIT
                List<string> lstDedAmt = obj.PageFieldList.Where(x => Convert.ToString(x.TabName).ToUpper() == "DEDSAL" && x.FieldName.Substring(0, 1).ToUpper() == "D" && Conversion.Val(x.FieldName.Substring(1)) > 0).Select(x => useAggregate ? "SUM(" + x.TabName + "." + x.FieldName + ")" : x.TabName + "." + x.FieldName).ToList();

                // Deductions follow the allowance rule with the letter D on DEDSAL, for example D3
                // passes. With arrear or supplementary columns on, the list is replaced by the
                // DEDSAL_PROC fields.
                if (obj.ReportFilters.ShowArrearColumn || obj.ReportFilters.ShowSupplementaryColumn)
                {
                    lstDedAmt = obj.PageFieldList.Where(x => Convert.ToString(x.TabName).ToUpper() == "DEDSAL_PROC" && x.FieldName.Substring(0, 1).ToUpper() == "D" && Conversion.Val(x.FieldName.Substring(1)) > 0).Select(x => useAggregate ? "SUM(" + x.TabName + "." + x.FieldName + ")" : x.TabName + "." + x.FieldName).ToList();
                }

                strDeductionAmt = lstDedAmt.Count > 0 ? string.Join(" + ", lstDedAmt) : string.Empty;
                if (strDeductionAmt != string.Empty)
                {
                    strDeductionAmt = "(" + strDeductionAmt + ")";
                }

                // 3- TF = NET PAY =CREDIT - DEBIT
                if (strInAmt != string.Empty && strDeductionAmt != string.Empty)
                {
                    // TF is net pay: allowances minus deductions, with NEW_BASIC left out. For
                    // example, "(A)" and "(D)" give "(A) - (D)", which is wrapped again below into
                    // "((A) - (D))".
                    strNetPayAmt = strInAmt + " - " + strDeductionAmt;
                }
                else if (strInAmt != string.Empty)
                {
                    strNetPayAmt = strInAmt + string.Empty;
                }
                else if (strDeductionAmt != string.Empty)
                {
                    // With deductions alone, net pay is their negation. For example, "(DEDSAL.D1)"
                    // becomes " - ((DEDSAL.D1))" here and "( - ((DEDSAL.D1)))" after the wrap
                    // below.
                    strNetPayAmt = " - " + "(" + strDeductionAmt + ")";
                }

                if (strNetPayAmt != string.Empty)
                {
                    strNetPayAmt = "(" + strNetPayAmt + ")";
                }

                // 4- NE = NEW PAY = IN AMT + NEW BASIC - DEDUCTION
                if (strExAmt != string.Empty && strInAmt != string.Empty && strDeductionAmt != string.Empty)
                {
                    // NE combines NEW_BASIC, allowances and deductions. The else-if chain below
                    // covers each subset of the three parts that are present, in the same + and -
                    // pattern. An all-empty case leaves NE empty, and that later becomes the
                    // constant 0.
                    strOtherFields = strExAmt + " + " + strInAmt + " - " + strDeductionAmt;
                }
                else if (strExAmt != string.Empty && strInAmt != string.Empty)
                {
                    strOtherFields = strExAmt + " + " + strInAmt;
                }
                else if (strExAmt != string.Empty && strDeductionAmt != string.Empty)
                {
                    strOtherFields = strExAmt + " - " + strDeductionAmt;
                }
                else if (strInAmt != string.Empty && strDeductionAmt != string.Empty)
                {
                    strOtherFields = strInAmt + " - " + strDeductionAmt;
                }
                else if (strExAmt != string.Empty)
                {
                    strOtherFields = strExAmt + string.Empty;
                }
                else if (strInAmt != string.Empty)
                {
                    strOtherFields = strInAmt + string.Empty;
                }
                else if (strDeductionAmt != string.Empty)
                {
                    strOtherFields = " - " + "(" + strDeductionAmt + ")";
                }

                if (strOtherFields != string.Empty)
                {
                    strOtherFields = "(" + strOtherFields + ")";
                }

                // Upper-case names of the tables the query has to join. It is filled from the
                // tables declared by calculated fields, then from the extra filter's tables, then
                // from the tab names of the selected fields. Only names with an entry in the two
                // join dictionaries produce SQL.
                List<string> lstTables = new List<string>();
                // Each field yields one select expression in strvalue. The same pass may add to
                // GROUP BY, ORDER BY, the ORDER BY prefix and the row total, and then appends
                // "expression AS [Caption]" to the select list.
                foreach (PageField field in obj.PageFieldList)
                {
                    strvalue = string.Empty;
                    // A TabName of NA drops the field completely: it gets no column and no sort,
                    // group or row-total entry.
                    if (Convert.ToString(field.TabName ?? "").Trim() == "NA")
                    {
                        continue;
                    }
                    // A blank TabName produces the constant column 0.
                    if (Convert.ToString(field.TabName ?? "").Trim() == string.Empty)
                    {
                        // Constant or Constant Computed Value e.g. (empinfo.emp_code)
                        strvalue = "0";
                    }
                    else if (Convert.ToString(field.TabName ?? "").Trim() == "calctxtfld")
                    {
                        // calctxtfld fields become SQL string literals. An empty value gives ''.
                        // The @@salarymonth token is replaced by the start date of fromMnth_year
                        // formatted as text.
                        if (Convert.ToString(field.FieldValue ?? "").Trim() == string.Empty)
                        {
                            strvalue = "''";
                        }
                        else if (Convert.ToString(field.FieldValue ?? "").ToLower().Contains("@@salarymonth"))
                        {
                            // A format in braces is lower-cased and every m is turned into M
                            // before formatting. For example, "{mmm yyyy}" is applied as "MMM
                            // yyyy", and the brace text is then removed. The whole value is
                            // lower-cased first, so the surrounding literal text also comes out in
                            // lower case.
                            if (field.FieldValue.IndexOf("{") != -1 && field.FieldValue.IndexOf("}") != -1)
                            {
                                int i = field.FieldValue.IndexOf("{");
                                i++;
                                int end = field.FieldValue.IndexOf("}", i);
                                string strdateFormat = field.FieldValue.Substring(i, end - i).ToLower();

                                strvalue = "'" + field.FieldValue.ToLower().Replace("@@salarymonth", CommonFunctions.FormatDate(CommonFunctions.GetStartDateOfMonth(obj.ReportFilters.fromMnth_year), strdateFormat.ToLower().Replace("m", "M"))) + "'";
                                strvalue = strvalue.Replace("{" + strdateFormat + "}", "");
                            }
                            else
                            {
                                strvalue = "'" + field.FieldValue.ToLower().Replace("@@salarymonth", CommonFunctions.FormatDate(CommonFunctions.GetStartDateOfMonth(obj.ReportFilters.fromMnth_year), "MMM yy")) + "'";
                            }
                        }
                        else
                        {
                            // Plain text is quoted with single quotes doubled, so O'Neil becomes
                            // 'O''Neil' and stays one SQL string.
                            strvalue = "'" + field.FieldValue.Replace("'", "''") + "'";
                        }
                    }
                    else if (Convert.ToString(field.TabName ?? "").Trim() == "combinationFld")
                    {
                        if (Convert.ToString(field.FieldValue ?? "").Trim() == string.Empty)
                        {
                            strvalue = "''";
                        }
                        else
                        {
                            strvalue = field.FieldValue;
                            string[] fieldValue = field.FieldValue.Split(new[] { "+" }, StringSplitOptions.RemoveEmptyEntries);
                            foreach (var si in fieldValue)
                            {
                                // A piece containing a call is handled in one of two ways. A SUM
                                // is converted to text and left out of grouping. Otherwise the
                                // first argument is grouped: "LTRIM(EMPINFO.NAME)" splits on '('
                                // ')' ',' into LTRIM, EMPINFO.NAME and "", and element [1] is
                                // taken.
                                if (si.Contains("(") && si.Contains(")"))
                                {
                                    if (si.Contains("SUM"))
                                    {
                                        strvalue = strvalue.Replace(si, "convert(varchar(max)," + si + ")");
                                    }
                                    else
                                    {
                                        var des = si.Split(new char[] { '(', ')', ',' })[1];

                                        if (strGroupby.Length > 0)
                                        {
                                            strGroupby.Append(", ");
                                        }

                                        strGroupby.Append(des);
                                    }
                                }
                                else if (si.Contains("."))
                                {
                                    // string.Replace changes every occurrence of the piece in the
                                    // combined value. A quoted literal such as ' - ' has no dot
                                    // and no parentheses, so it passes through unchanged.
                                    strvalue = strvalue.Replace(si, "convert(varchar(max)," + si + ")");

                                    if (strGroupby.Length > 0)
                                    {
                                        strGroupby.Append(", ");
                                    }

                                    strGroupby.Append(si);
                                }
                            }

                            // Tables named inside the combination are merged into lstTables,
                            // upper-cased and without duplicates, so their joins get emitted.
                            if (field.lstCalcFieldTables != null)
                            {
                                lstTables = lstTables.Union(field.lstCalcFieldTables.ConvertAll(l => l.ToUpper())).ToList();
                            }
                        }
                    }
                    else if (Convert.ToString(field.TabName ?? "").Trim() == "calcfld")
                    {
                        // calcfld is a numeric formula. An empty formula shows the text 'N.A.'. A
                        // custom query is inserted as written, with no wrapping. Otherwise the
                        // formula is wrapped according to the rounding options, and in SUM when
                        // aggregating, so each row is rounded before the sum.
                        if (Convert.ToString(field.FieldValue ?? "").Trim() == string.Empty)
                        {
                            strvalue = "'N.A.'";
                        }
                        else
                        {
                            if (useAggregate)
                            {
                                if (field.AllowToWriteCustomQuery)
                                {
                                    strvalue = " " + field.FieldValue + " ";
                                }
                                else
                                {
                                    // The round-up form adds 0.49 before rounding to whole
                                    // numbers. For example, 10.2 becomes 10.69 and then 11, 10.6
                                    // becomes 11.09 and then 11, and 10.0 becomes 10.49 and then
                                    // stays 10.
                                    if (obj.RpTitle.CalcFieldRoundOff)
                                        strvalue = "SUM(ROUND(" + field.FieldValue + ",0))";
                                    else if (obj.RpTitle.CalcFieldRoundUp)
                                        strvalue = "SUM(ROUND(" + field.FieldValue + " + 0.49,0))";
                                    else
                                        strvalue = "SUM(" + field.FieldValue + ")";
                                }
                            }
                            else
                            {
                                if (field.AllowToWriteCustomQuery)
                                {
                                    strvalue = " " + field.FieldValue + " ";
                                }
                                else
                                {
                                    if (obj.RpTitle.CalcFieldRoundOff)
                                        strvalue = "ROUND(" + field.FieldValue + ",0)";
                                    else if (obj.RpTitle.CalcFieldRoundUp)
                                        strvalue = "ROUND(" + field.FieldValue + " + 0.49,0)";
                                    else
                                        strvalue = field.FieldValue;
                                }
                            }

                            // Expands references to other calculated columns (calcfld.colfrmla1 to
                            // 15) inside the wrapped expression. The result comes back
                            // lower-cased.
                            strvalue = CheckCalcfldFormulaExist(strvalue, obj.PageFieldList, field.FieldName);

                            if (field.lstCalcFieldTables != null)
                            {
                                lstTables = lstTables.Union(field.lstCalcFieldTables.ConvertAll(l => l.ToUpper())).ToList();
                            }
                        }
                    }
                    else if (Convert.ToString(field.TabName ?? "").Trim() == "calctotal")
                    {
                        // calctotal fields pick one of the five totals built above. A _SUP or _ARR
                        // suffix is removed from FieldName on the caller's PageField object, so
                        // the list keeps the shortened name after this build.
                        bool IsreplaceSUP = false;
                        bool IsreplaceARR = false;
                        if (Convert.ToString(field.FieldName ?? "").ToUpper().Contains("_SUP"))
                        {
                            IsreplaceSUP = true;
                            field.FieldName = field.FieldName.ToUpper().Replace("_SUP", "");
                        }
                        else if (Convert.ToString(field.FieldName ?? "").ToUpper().Contains("_ARR"))
                        {
                            IsreplaceARR = true;
                            field.FieldName = field.FieldName.ToUpper().Replace("_ARR", "");
                        }

                        // TE, TA, TD, TF and NE map to the income, allowance, deduction, net and
                        // combined expressions. An empty expression becomes the constant 0, and
                        // any other name leaves strvalue empty.
                        if (Convert.ToString(field.FieldName ?? "").ToUpper() == "TE")
                        {
                            strvalue = strIncomeAmt == string.Empty ? "0" : strIncomeAmt;
                        }
                        else if (Convert.ToString(field.FieldName ?? "").ToUpper() == "TA")
                        {
                            strvalue = strInAmt == string.Empty ? "0" : strInAmt;
                        }
                        else if (Convert.ToString(field.FieldName ?? "").ToUpper() == "TD")
                        {
                            strvalue = strDeductionAmt == string.Empty ? "0" : strDeductionAmt;
                        }
                        else if (Convert.ToString(field.FieldName ?? "").ToUpper() == "TF")
                        {
                            strvalue = strNetPayAmt == string.Empty ? "0" : strNetPayAmt;
                        }
                        else if (Convert.ToString(field.FieldName ?? "").ToUpper() == "NE")
                        {
                            strvalue = strOtherFields == string.Empty ? "0" : strOtherFields;
                        }

                         
                        // For suffixed totals the expression is upper-cased and its _PROC tables
                        // are swapped for _SUP or _ARR. For example, "(SUM(ALLOWSAL_PROC.A1))"
                        // becomes "(SUM(ALLOWSAL_SUP.A1))". This only matters when the arrear or
                        // supplementary columns made the lists use _PROC.
                        if (obj.ReportFilters.ShowSupplementaryColumn && IsreplaceSUP == true)
                            strvalue = strvalue.ToUpper().Replace("_PROC", "_SUP");
                        else if (obj.ReportFilters.ShowArrearColumn && IsreplaceARR == true)
                            strvalue = strvalue.ToUpper().Replace("_PROC", "_ARR");

                    }
                    else if ((Convert.ToString(field.ColType ?? "").Trim() == "SALARY" || Convert.ToString(field.ColType ?? "").Trim() == "SALARYHIS") && useAggregate)
                    {
                        // SALARY and SALARYHIS columns are summed with NULL treated as 0 only
                        // while aggregating. Without aggregation they fall through to the plain
                        // Tab.Field branch at the end. With ForGrossConsiderOnlyProcessAmt,
                        // SALARYHIS counts only rows whose DAYSSAL.suptype is 'P'.
                        if (Convert.ToString(field.ColType ?? "").Trim() == "SALARYHIS" && obj.RpTitle.ForGrossConsiderOnlyProcessAmt)
                        {
                            strvalue = "SUM(case when DAYSSAL.suptype = 'P' then ISNULL(" + field.TabName + "." + field.FieldName + ",0) else 0 end) ";
                        }
                        else
                        {
                            strvalue = "SUM(ISNULL(" + field.TabName + "." + field.FieldName + ",0))";
                        }

                    }
                    else if (Convert.ToString(field.ColType ?? "").Trim() == "COUNT" && Convert.ToString(field.FieldName ?? "").Trim().Length > 4)
                    {
                        // COUNT fields carry a four-character prefix before the real column name.
                        // It is cut off on the caller's PageField object, so "cnt_emp_code"
                        // becomes "emp_code". Employees are counted with DISTINCT so that several
                        // salary rows per employee count once.
                        field.FieldName = field.FieldName.Substring(4);
                        if (field.FieldName.ToLower() == "Emp_Code".ToLower())
                        {
                            strvalue = "COUNT(DISTINCT " + field.TabName + "." + field.FieldName + " )";
                        }
                        else
                        {
                            // With ShowColCntValgtZero only rows holding a positive value are
                            // counted. Otherwise COUNT counts every non-NULL value, zeros
                            // included.
                            if (obj.RpTitle.ShowColCntValgtZero)
                            {
                                strvalue = "SUM(CASE WHEN " + field.TabName + "." + field.FieldName + " > 0 THEN 1 ELSE 0 END )";
                            }
                            else
                            {
                                strvalue = "COUNT(" + field.TabName + "." + field.FieldName + " )";
                            }
                        }
                    }
                    else if (Convert.ToString(field.ColType ?? "").Trim().ToUpper() == "CONST")
                    {
                        // CONST fields show the ItemText of the lookup row named by TabName. When
                        // aggregating, that text is grouped as well.
                        strvalue = field.TabName + ".ItemText";

                        if (useAggregate)
                        {
                            if (strGroupby.Length > 0)
                            {
                                strGroupby.Append(", ");
                            }

                            strGroupby.Append(field.TabName + ".ItemText");
                        }

                    }
                    else if (Convert.ToString(field.ColType ?? "").Trim().ToUpper() == "RWCONST")
                    {
                        // Uses the per-field ConstMast alias joined in the CONSTMAST entry at the
                        // top of the method. When aggregating, the same alias expression is
                        // grouped.
                        strvalue = "ConstMast_" + field.FieldName + ".ItemText";

                        if (useAggregate)
                        {
                            if (strGroupby.Length > 0)
                            {
                                strGroupby.Append(", ");
                            }
                            strGroupby.Append(strvalue ?? "");
                        }
                    }
                    else
                    {
                        if (Convert.ToString(field.FieldName ?? "").Trim().ToUpper() == "NOTES" && Convert.ToString(field.TabName ?? "").Trim().ToUpper() == "ATTEN1")
                        {
                            // The notes column is cast to NVARCHAR(MAX) in both the select list
                            // and GROUP BY. This keeps the grouped expression identical to the
                            // selected one.
                            strvalue = "CAST(" + field.TabName + "." + field.FieldName + " AS NVARCHAR(MAX))";

                            if (useAggregate)
                            {
                                if (strGroupby.Length > 0)
                                {
                                    strGroupby.Append(", ");
                                }

                                strGroupby.Append("CAST(" + field.TabName + "." + field.FieldName + " AS NVARCHAR(MAX))");
                            }
                        }
                        else if (Convert.ToString(field.FieldName ?? "").Trim().ToUpper() == "BANKID" && Convert.ToString(field.TabName ?? "").Trim().ToUpper() == "USER_INFO")
                        {
                            // The company's bank name comes from the BankMaster alias Company,
                            // joined further down when user_info.BankId is selected.
                            strvalue = "Company.BankName";

                            if (useAggregate)
                            {
                                if (strGroupby.Length > 0)
                                {
                                    strGroupby.Append(", ");
                                }

                                strGroupby.Append("Company.BankName");
                            }
                        }

                        else if (Convert.ToString(field.FieldName ?? "").Trim().ToUpper() == "EMPBANK_PRIMARY" && Convert.ToString(field.TabName ?? "").Trim().ToUpper() == "BANKDETAIL")
                        {
                            // The employee's primary bank name comes from the BankMaster alias
                            // BankMasterPrimary, joined further down when
                            // bankdetail.empbank_primary is selected.
                            strvalue = "BankMasterPrimary.Bankname";

                            if (useAggregate)
                            {
                                if (strGroupby.Length > 0)
                                {
                                    strGroupby.Append(", ");
                                }

                                strGroupby.Append("BankMasterPrimary.Bankname");
                            }
                        }
                        //change for case when (EmpUserLogin.IsAdharPanLink = 1) the show Yes instead of 1
                        else if(Convert.ToString(field.FieldName ?? "").Trim().ToLower() == "isadharpanlink" && Convert.ToString(field.TabName ?? "").Trim().ToLower() == "empuserlogin")
                        {
                            // The flag is shown as YES or NO. GROUP BY takes the raw column, and a
                            // CASE over a grouped column is valid in the select list.
                            strvalue = " CASE WHEN EmpUserLogin.IsAdharPanLink = 1 THEN 'YES' ELSE 'NO' END ";

                            if (useAggregate)
                            {
                                if (strGroupby.Length > 0)
                                {
                                    strGroupby.Append(", ");
                                }

                                strGroupby.Append(field.TabName + "." + field.FieldName);
                            }
                        }
                        else
                        {
                            strvalue = field.TabName + "." + field.FieldName;

                            if (useAggregate)
                            {
                                if (strGroupby.Length > 0)
                                {
                                    strGroupby.Append(", ");
                                }

                                strGroupby.Append(field.TabName + "." + field.FieldName);
                            }
                        }
                    }

                    // A field with a caption is sorted by its [Caption] alias, except CONST
                    // fields, which sort on ItemText. Without a caption the raw Tab.Field is used.
                    if (field.Sorting)
                    {
                        if (strOrderBy.Length > 0)
                        {
                            strOrderBy.Append(", ");
                        }

                        if (string.IsNullOrEmpty(field.FieldCaption))
                        {
                            strOrderBy.Append(field.TabName + "." + field.FieldName);
                        }
                        else
                        {
                            if (Convert.ToString(field.ColType ?? "").Trim().ToUpper() == "CONST")
                            {
                                strOrderBy.Append(field.TabName + ".ItemText");
                            }
                            else
                            {
                                strOrderBy.Append("[" + field.FieldCaption.Trim() + "]");
                            }
                        }

                    }

                    // Columns flagged Groupby are gathered into the leading part of ORDER BY, not
                    // into GROUP BY. This lines up rows of the same group next to each other.
                    if (field.Groupby)
                    {
                        if (strExAmtGroupby.Length > 0)
                        {
                            strExAmtGroupby.Append(", ");
                        }

                        strExAmtGroupby.Append(field.TabName + "." + field.FieldName);
                    }

                    // Row-total terms are the fields' full select expressions joined with +. Two
                    // fields A1 and A2 aggregated give "SUM(ALLOWSAL.A1) + SUM(ALLOWSAL.A2)".
                    if (field.RowTotal)
                    {
                        if (strRowTotal.Length > 0)
                        {
                            strRowTotal.Append(" + ");
                        }

                        strRowTotal.Append(strvalue);
                    }

                    if (strCol.Length > 0)
                    {
                        strCol.Append(", ");
                    }

                    // When a grouped or sorted field's expression differs from its raw column, the
                    // raw column is also grouped for non-CONST Groupby fields. Both branches write
                    // the same select text.
                    if ((field.Groupby || field.Sorting) && strvalue != (field.TabName + "." + field.FieldName))
                    {
                        strCol.Append(strvalue + " AS [" + field.FieldCaption.Trim() + "]");

                        if (Convert.ToString(field.ColType ?? "").Trim().ToUpper() != "CONST" && field.Groupby)
                        {
                            if (strGroupby.Length > 0)
                            {
                                strGroupby.Append(", ");
                            }

                            strGroupby.Append(field.TabName + "." + field.FieldName);
                        }
                    }
                    else
                    {
                        strCol.Append(strvalue + " AS [" + field.FieldCaption.Trim() + "]");
                    }
                }

                // The row-total column uses the caption of a field named rowtot when one exists,
                // otherwise "Row Total". For example, it appends ", SUM(ALLOWSAL.A1) +
                // SUM(ALLOWSAL.A2) AS [Row Total]".
                if (strRowTotal.Length > 0)
                {
                    string caption = "Row Total";
                    if(obj.PageFieldList.Exists(a => a.FieldName == "rowtot"))
                    {
                        caption = obj.PageFieldList.Where(a => a.FieldName == "rowtot").FirstOrDefault().FieldCaption;
                    }
                    strCol.Append(", " + strRowTotal.ToString() + " AS [" + caption.Trim() + "]");
                }
                // A filter on empinfo.addedon is mapped to the date part of empinfo.createdon. The
                // whole filter text is lower-cased during this replacement, string literals
                // included.
                if (!string.IsNullOrWhiteSpace(obj.ExtraFilterCondition.FilterCondition) &&
                    obj.ExtraFilterCondition.FilterCondition.ToLower().Contains("empinfo.addedon"))
                {
                    obj.ExtraFilterCondition.FilterCondition = obj.ExtraFilterCondition.FilterCondition.ToLower().Replace("empinfo.addedon", "cast (empinfo.createdon as date)");
                }
                // Tables used by the free-text filter are merged into lstTables so the conditions
                // can refer to them.
                if (obj.ExtraFilterCondition != null)
                {
                    if (obj.ExtraFilterCondition.lstFilterCondTables != null)
                    {
                        if (obj.ExtraFilterCondition.lstFilterCondTables.Count > 0)
                        {
                            lstTables = lstTables.Union(obj.ExtraFilterCondition.lstFilterCondTables.ConvertAll(l => l.ToUpper())).ToList();
                        }
                    }
                }

                // Every row is a DAYSSAL salary row joined to its employee, so employees without
                // salary rows never appear.
                strCol.Insert(0, " SELECT  ");
                strCol.Append(" FROM EMPINFO ");
                strCol.Append(" INNER JOIN DAYSSAL ON EMPINFO.EMP_CODE = DAYSSAL.EMP_CODE ");

                // In the UAE version these joins are added whatever fields are chosen. The three
                // constMast aliases CT, ET and PM each look up one coded EmpInfo_Int column.
                if (SpineDBHelper.SpinePayFilters.UAE_Version)
                {
                    strCol.Append(" LEFT OUTER JOIN EmpInfo_Int ON empinfo.emp_code = EmpInfo_Int.emp_code ");
                    strCol.Append(" LEFT OUTER JOIN SponsorMaster ON SponsorMaster.SponsorId_UAE = EmpInfo_Int.SponsorId_UAE ");
                    strCol.Append(" LEFT OUTER JOIN constMast CT ON Cast(EmpInfo_Int.ContractType_UAE as nVarchar) = CT.ItemVal AND CT.FieldName='ContractType_UAE' ");
                    strCol.Append(" LEFT OUTER JOIN constMast ET ON Cast(EmpInfo_Int.ExitType_UAE as nVarchar) = ET.ItemVal AND ET.FieldName='ExitType_UAE' ");
                    strCol.Append(" LEFT OUTER JOIN constMast PM ON Cast(EmpInfo_Int.PayMode_UAE as nVarchar) = PM.ItemVal AND PM.FieldName='PayMode_UAE' ");
                    strCol.Append(" LEFT OUTER JOIN CountryMaster ON CountryMaster.CountryId = empinfo_int.CountryId ");
                }

                // Payment tables are joined when a payment field is selected or a batch name is
                // set. The month range is written as numbers, for example "PaymentDetail.mnth_year
                // >= 202401 AND PaymentDetail.mnth_year <= 202403". The paidin match is part of
                // the PaymentMast join condition.
                bool condGetPaymentDetail = obj.PageFieldList.Any(x => x.TabName.Trim().ToLower() == "paymentmast") || obj.PageFieldList.Any(x => x.TabName.Trim().ToLower() == "paymentdetail") || !string.IsNullOrEmpty(obj.RpTitle.BatchName);

                if (condGetPaymentDetail)
                {
                    strCol.Append(" LEFT OUTER JOIN PaymentDetail ON empinfo.emp_code = PaymentDetail.emp_code ");
                    strCol.Append(string.Format(" AND PaymentDetail.mnth_year >= {0} AND PaymentDetail.mnth_year <= {1} ", obj.ReportFilters.fromMnth_year, obj.ReportFilters.toMnth_year));
                    strCol.Append(" LEFT OUTER JOIN PaymentMast ON PaymentMast.BatchId = PaymentDetail.BatchId ");
                    strCol.Append(" AND DAYSSAL.paidin = PaymentDetail.mnth_year ");
                }


                // Distinct upper-case tab names of the selected fields. Pseudo tables such as
                // CALCFLD have no dictionary entry and so emit no join.
                List<string> lstPFieldTable = obj.PageFieldList.Where(table => Convert.ToString(table.TabName ?? "").Trim() != string.Empty).Select(table => table.TabName.ToUpper()).Distinct().ToList();

                lstTables = lstTables.Union(lstPFieldTable).ToList();


                // STATEMAST is joined only inside the EMPBRANCH fragment, so referencing the state
                // alone has to bring in EMPBRANCH.
                if (lstTables.Contains("STATEMAST") && !lstTables.Contains("EMPBRANCH"))
                {
                    lstTables.Add("EMPBRANCH");
                }
                // When a batch filter is set, BATCHMAST is joined even if no batch field is
                // selected.
                if (!string.IsNullOrEmpty(obj.Filters.BatchID))
                {
                    if (!lstTables.Contains("BATCHMAST"))
                        lstTables.Add("BATCHMAST");
                }

                // Makes the accumulated ConstMast_<field> joins appear, since rwconst fields carry
                // their own tab names rather than CONSTMAST.
                if (consttables.Count != 0)
                {
                    lstTables.Add("CONSTMAST");
                }

                // Inner joins are written first and outer joins after them, each in lstTables
                // order. The order of table names in lstTables never puts a LEFT JOIN before an
                // INNER JOIN.
                foreach (string table in lstTables)
                {
                    if (dictInnerTables.Keys.Contains(table))
                    {
                        strCol.Append(" " + dictInnerTables[table] + " ");
                    }
                }

                foreach (string table in lstTables)
                {
                    if (dictOuterTables.Keys.Contains(table))
                    {
                        strCol.Append(" " + dictOuterTables[table] + " ");
                    }
                }

                // These alias joins come after the dictionary joins, because they refer to
                // user_info and BankDetail, which are joined through their dictionary entries.
                if (obj.PageFieldList.Any(x => x.TabName.Trim().ToLower() == "user_info" && x.FieldName.Trim().ToLower() == "bankid"))
                {
                    strCol.Append(" LEFT JOIN BankMaster as Company On user_info.BankId = Company.Bankid ");
                }

                if (obj.PageFieldList.Any(x => x.TabName.Trim().ToLower() == "bankdetail" && x.FieldName.Trim().ToLower() == "empbank_primary"))
                {
                    strCol.Append(" LEFT JOIN BankMaster as BankMasterPrimary  ON BankDetail.BankId = BankMasterPrimary.Bankid ");
                }

                // The always-true start lets every following condition begin with AND.
                strCol.Append(" WHERE 1=1 ");

                // The helper receives mCmd1 by reference and may add parameters. Its text has to
                // be appended here, before any later ? markers, so the positional values stay in
                // step.
                strCol.Append(SpineDBHelper.SpinePayFilters.BuildCurrentEmpCond(ref mCmd1, obj.Filters, ""));
                // Copied into the standard filters before BuildStdCondition receives them, so that
                // call sees the report's latest-versus-actual choice.
                obj.Filters.BasedOnMasterActual = obj.ReportFilters.BaseOnMasterActual;
                strCol.Append(SpineDBHelper.SpinePayFilters.BuildStdCondition(obj.Filters, objSpineUserIdentity, "empinfo"));

                // Exactly one period condition is added. Supplementary payslip data takes
                // precedence, then arrears payslip data, then the inclusive or exclusive amount
                // rules.
                if (obj.ReportFilters.GetSupplementaryPayslipData)
                {
                    strCol.Append(BuildSupplementary_ArrearsPayslipCondition(obj.ReportFilters, "S", ref mCmd1));
                }
                else if (obj.ReportFilters.GetArrearsPayslipData)
                {
                    strCol.Append(BuildSupplementary_ArrearsPayslipCondition(obj.ReportFilters, "A", ref mCmd1));
                }
                else
                {
                    strCol.Append(BuildInclusive_ExclusiveAmtQuery(obj.ReportFilters, lstTables, ref mCmd1));
                }
                // A pay mode of "All" or blank adds no filter. Any other value is bound as a
                // parameter directly after its ? marker.
                if (!(Convert.ToString(obj.ReportFilters.payMode ?? "").Trim() == "All" || Convert.ToString(obj.ReportFilters.payMode ?? "").Trim() == string.Empty))
                {
                    strCol.Append(" and empinfo.mode = ? ");
                    mCmd1.Parameters.Add("@mode", OleDbType.VarChar).Value = obj.ReportFilters.payMode;
                }

                // Only Y or N reach the SQL literal. The freeze flag is read from the employee
                // master, or from the salary row when BaseOnFreezeActual is set.
                if (!string.IsNullOrEmpty(obj.ReportFilters.EmpFreeze_UnFreeze) && (obj.ReportFilters.EmpFreeze_UnFreeze == "Y" || obj.ReportFilters.EmpFreeze_UnFreeze == "N"))
                {
                    if (!obj.ReportFilters.BaseOnFreezeActual)
                    {
                        strCol.Append(" and empinfo.Freeze ='" + obj.ReportFilters.EmpFreeze_UnFreeze + "' ");
                    }
                    else
                    {
                        strCol.Append(" and DAYSSAL.Freeze ='" + obj.ReportFilters.EmpFreeze_UnFreeze + "' ");
                    }
                }

                if (SpineDBHelper.SpinePayFilters.UAE_Version && obj != null && !string.IsNullOrEmpty(obj.Filters.SponsorID))
                {
                    // Sponsor ids are split on commas, trimmed and stripped of blanks, with one ?
                    // per id. For example, "3, 5,,7" gives IN ( ?, ?, ? ) bound to 3, 5 and 7 in
                    // that order.
                    List<string> lstSponsorIds = obj.Filters.SponsorID.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim()).Where(s => s.Length > 0).ToList();
                    strCol.Append($" AND SponsorMaster.SponsorId_UAE IN ( { string.Join(", ", lstSponsorIds.Select(s => "?")) } )");
                    for (int sp = 0; sp < lstSponsorIds.Count; sp++)
                    {
                        mCmd1.Parameters.Add("@SponsorId" + sp, OleDbType.VarChar).Value = lstSponsorIds[sp];
                    }
                }

                if (obj.PageFieldList.Any(x => x.TabName.Trim().ToLower() == "paymentmast") || obj.PageFieldList.Any(x => x.TabName.Trim().ToLower() == "paymentdetail"))
                {
                    // With payment fields selected, only payment rows whose PaymentMast is
                    // authorised are kept.
                    strCol.Append(" AND PaymentMast.IsAuthorized = 1 ");
                }

                // These hold the HAVING clause built from amount conditions in the free-text
                // filter. useOrClause turns it on, oc indexes the connector list, strAgg holds the
                // aggregate conditions and StrCr the conditions that stay in WHERE.
                bool useOrClause = false;

                int oc = 0;

                StringBuilder strAgg = new StringBuilder();
                StringBuilder StrCr = new StringBuilder();
                List<string> orClause = new List<string>();

                if (obj.ExtraFilterCondition?.FilterCondition != null)
                {
                    // Collapsing whitespace to single spaces lets the conditions be split on ' '
                    // into column, operator and value further down.
                    obj.ExtraFilterCondition.FilterCondition = System.Text.RegularExpressions.Regex.Replace(obj.ExtraFilterCondition.FilterCondition, @"\s+", " ");
                    // With CustFltCndFrClubAmt, conditions on amount tables are moved into HAVING
                    // as SUM or COUNT tests over the grouped rows. Other conditions stay in WHERE.
                    if (obj.RpTitle.CustFltCndFrClubAmt && (obj.ExtraFilterCondition.FilterCondition.ToLower().Contains("allowsal.") ||
                        obj.ExtraFilterCondition.FilterCondition.ToLower().Contains("dedsal.") ||
                        obj.ExtraFilterCondition.FilterCondition.ToLower().Contains("varsal.") ||
                        obj.ExtraFilterCondition.FilterCondition.ToLower().Contains("dayssal.")))
                    {
                        // Condition pieces are the text between the words and/or, and orClause
                        // holds those words in order. Piece k is paired with orClause[k]. For
                        // example, "and allowsal.a1 > 100 and empinfo.grade = 'x'" splits into "
                        // allowsal.a1 > 100 " and " empinfo.grade = 'x'", each paired with one
                        // "and".
                        var splitcondition = System.Text.RegularExpressions.Regex.Split(obj.ExtraFilterCondition.FilterCondition.ToLower(), @"\band\b|\bor\b").Where(s => s.Length > 0).ToList();
                        var strsplitcondition = obj.ExtraFilterCondition.FilterCondition.ToLower().Split(new[] { " " }, StringSplitOptions.RemoveEmptyEntries).ToList();

                        foreach (var item in strsplitcondition)
                        {
                            if (item.ToLower() == "and" || item.ToLower() == "or")
                            {
                                orClause.Add(item);
                            }
                        }
                        foreach (string str in splitcondition)
                        {
                            // Conditions on suptype and supsubtype stay row-level in WHERE, even
                            // though they name DAYSSAL.
                            if (str.ToLower().Contains("dayssal.suptype") || str.ToLower().Contains("dayssal.supsubtype"))
                            {
                                StrCr.Append(orClause[oc]);
                                StrCr.Append(str);
                            }
                            else if ((str.ToLower().Contains("allowsal.") ||
                            str.ToLower().Contains("dedsal.") ||
                            str.ToLower().Contains("varsal.") ||
                             str.ToLower().Contains("dayssal.")) && !str.ToLower().Contains("cnt^"))
                            {
                                // An amount piece must read " column operator value". "
                                // allowsal.a1 > 100 " splits to "", allowsal.a1, >, 100, giving "
                                // SUM(allowsal.a1)>100". The first HAVING term (oc 0) is written
                                // without a connector.
                                useOrClause = true;

                                if (oc == 0)
                                {
                                    strAgg.Append(" SUM(" + str.Split(' ')[1] + ")" + str.Split(' ')[2] + str.Split(' ')[3]);
                                }
                                else
                                {
                                    strAgg.Append(" " + orClause[oc] + " ");
                                    strAgg.Append(" SUM(" + str.Split(' ')[1] + ")" + str.Split(' ')[2] + str.Split(' ')[3]);
                                }
                            }
                            else if ((str.ToLower().Contains("allowsal.") ||
                            str.ToLower().Contains("dedsal.") ||
                            str.ToLower().Contains("varsal.") ||
                            str.ToLower().Contains("dayssal."))
                            && str.ToLower().Contains("cnt^"))
                            {
                                // A cnt^ marker asks for a count instead of a sum. "
                                // cnt^allowsal.a1 > 0" becomes " COUNT(allowsal.a1)>0", or with
                                // ShowColCntValgtZero " COUNT(CASE WHEN allowsal.a1 > 0 THEN 1
                                // END)>0".
                                useOrClause = true;
                                var testcnt = str.Replace("cnt^", "");
                                if (obj.RpTitle.ShowColCntValgtZero)
                                {
                                    if (oc == 0)
                                    {
                                        strAgg.Append(" COUNT(CASE WHEN " + testcnt.Split(' ')[1] + " > 0 THEN 1 END)" + testcnt.Split(' ')[2] + testcnt.Split(' ')[3]);
                                    }
                                    else
                                    {
                                        strAgg.Append(" " + orClause[oc] + " ");
                                        strAgg.Append(" COUNT(CASE WHEN " + testcnt.Split(' ')[1] + " > 0 THEN 1 END)" + testcnt.Split(' ')[2] + testcnt.Split(' ')[3]);
                                    }
                                }
                                else
                                {
                                    if (oc == 0)
                                    {
                                        strAgg.Append(" COUNT(" + testcnt.Split(' ')[1] + ")" + testcnt.Split(' ')[2] + testcnt.Split(' ')[3]);
                                    }
                                    else
                                    {
                                        strAgg.Append(" " + orClause[oc] + " ");
                                        strAgg.Append(" COUNT(" + testcnt.Split(' ')[1] + ")" + testcnt.Split(' ')[2] + testcnt.Split(' ')[3]);
                                    }
                                }
                            }
                            else
                            {
                                StrCr.Append(orClause[oc]);
                                StrCr.Append(str);
                            }

                            // oc advances once per piece, whichever branch handled it, keeping the
                            // connector index aligned with the piece index.
                            oc++;
                        }
                    }
                    else
                    {
                        // Without amount clubbing, the whole filter goes into WHERE with cnt^
                        // markers removed.
                        if (obj.ExtraFilterCondition.FilterCondition.ToLower().Contains("cnt^"))
                        {
                            obj.ExtraFilterCondition.FilterCondition = obj.ExtraFilterCondition.FilterCondition.Replace("cnt^", "");
                        }
                        strCol.Append(Convert.ToString(obj.ExtraFilterCondition.FilterCondition));
                    }

                    // The row-level pieces collected during clubbing are appended to WHERE, each
                    // preceded by its connector word.
                    if (!string.IsNullOrWhiteSpace(Convert.ToString(StrCr)))
                    {
                        strCol.Append(StrCr);
                    }

                    // The filter's own values are added after every other WHERE parameter, since
                    // the filter text is the last WHERE part that carries ? markers.
                    if (obj.ExtraFilterCondition.fieldParameters != null)
                    {
                        AttachExtraFilterConditionParameter(obj.ExtraFilterCondition.fieldParameters, ref mCmd1);
                    }
                }

                // GROUP BY is written whenever any expression was recorded, including those from
                // combination fields added without aggregation.
                if (strGroupby.Length > 0)
                {
                    strCol.Append(" GROUP BY ");
                    strCol.Append(strGroupby.ToString());
                }

                if (useOrClause)
                {
                    strCol.Append(" Having ");
                    strCol.Append(strAgg);

                }

                // ORDER BY lists Groupby-flagged columns first, then sort columns. For example,
                // EMPDEPT.DEPTNAME and [Name] give " ORDER BY EMPDEPT.DEPTNAME,[Name]".
                if (strExAmtGroupby.Length > 0 || strOrderBy.Length > 0)
                {
                    strCol.Append(" ORDER BY ");
                    strCol.Append(strExAmtGroupby.ToString());

                    if (strExAmtGroupby.Length > 0 && strOrderBy.Length > 0)
                    {
                        strCol.Append(",");
                    }

                    strCol.Append(strOrderBy.ToString());
                }

                if (SpineDBHelper.SpinePayFilters.UAE_Version && obj.PageFieldList != null)
                {
                    // string.Replace is case-sensitive, so only the exact text
                    // "BankDetail.BankName" is redirected to the BM alias.
                    if (obj.PageFieldList.Any(x => x.TabName.ToLower() == "BankDetail".ToLower() && x.FieldName.ToLower() == "BankName".ToLower()))
                    {
                        mCmd1.CommandText = strCol.ToString().Replace("BankDetail.BankName", "BM.BankName");
                    }
                    else
                    {
                        mCmd1.CommandText = strCol.ToString();
                    }
                }
                else
                {
                    mCmd1.CommandText = strCol.ToString();
                }

                

                // The returned object is the mCmd1 field itself. ExecuteReportWriterQuery assigns
                // it back to that same field.
                return mCmd1;
            }
            catch (Exception ex)
            {
                errMsg = ex.Message;
                Type objtype = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Failed to build query for Report Writer.", ex, objtype, ExceptionHandler.ExceptionType.Ignore);
                return null;
            }
        }

        /// <summary>
        /// To get data from executed query of Report Writer.
        /// </summary>
        /// <param name="obj">To fetch selected report fields</param>
        /// <param name="errMsg">Release error message by passing this variable</param>
        /// <returns>Return data table</returns>
        public DataTable GetReportWriterData(FilterAndFields objFilterAndFields, SpinePayCommon.BO.SpineUserIdentity objSpineUserIdentity, ref string errMsg, bool detailedGroupBy = false, bool UnpaidAmount = false)
        {
            // Returns null on any exception, leaving errMsg as the inner calls set it.
            try
            {
                DataTable dtDetails = null;

                // With detailedGroupBy, master columns are queried row by row and amount columns
                // in a second query. The two tables are then joined side by side.
                if (detailedGroupBy)
                {
                    List<PageField> lstPageFields = objFilterAndFields.PageFieldList;

                    if (lstPageFields != null)
                    {
                        // A field with ColType MASTER or no ColType is a detail column. Every
                        // other field, such as SALARY, COUNT or the calculated types, is a summary
                        // column.
                        List<PageField> lstDetailRptWriterFields = lstPageFields.Where(x => Convert.ToString(x.ColType ?? "").ToUpper() == "MASTER" || Convert.ToString(x.ColType ?? "").ToUpper() == "").ToList();
                        List<PageField> lstSummaryRptWriterFields = lstPageFields.Where(x => Convert.ToString(x.ColType ?? "").ToUpper() != "MASTER" && Convert.ToString(x.ColType ?? "").ToUpper() != "").ToList();

                        DataTable dtIn = null;
                        DataTable tableOut = null;

                        // The shared FilterAndFields has its field list swapped for each run and
                        // restored further down, so ReportWriterQueryBuilder sees only one group
                        // at a time.
                        objFilterAndFields.PageFieldList = lstDetailRptWriterFields;
                        dtIn = ExecuteReportWriterQuery(objFilterAndFields, objSpineUserIdentity, ref errMsg);

                        if (UnpaidAmount)
                        {
                            // The unpaid-amount path works from the first detail row's emp_code.
                            // With no detail rows ObjData is null, the indexer throws, and the
                            // outer catch returns null.
                            DataRow ObjData = dtIn?.AsEnumerable()?.FirstOrDefault();
                            var SalaryPaymentDB = new SalaryPaymentDB(mCompanyCode);
                            var VarName = "Net Paid";
                            var strCriteria = string.Empty;
                            strCriteria = string.Format(" And empinfo.emp_code = {0} ", Convert.ToInt32(ObjData["emp_code"]));
                            // Excludes months already fully paid under "Net Paid". For example,
                            // payable 5000 against payments of 3000 and 2000 sums to 5000, which
                            // is at least 5000, so the month is dropped; a month with only 3000
                            // paid stays. The subquery refers to PaymentDetail and PaymentMast
                            // outside itself.
                            strCriteria += $@"
                            AND NOT EXISTS
                            (
                                SELECT 1
                                FROM PaymentDetail PD2
                                WHERE PD2.emp_code = PaymentDetail.emp_code
                                AND PD2.mnth_year = PaymentDetail.mnth_year
                                AND PaymentMast.IsAuthorized = 1
                                AND PaymentMast.VarName = '{VarName}'
                                GROUP BY PD2.mnth_year
                                HAVING SUM(PD2.PayAmt) >= MAX(PD2.PayableAmt)
                            )";
                            var monthlist = SalaryPaymentDB.GetListDetails(0, strCriteria);
                            // Sorting comes before Distinct, and LINQ's Distinct keeps the first
                            // occurrence, so the months stay in ascending order.
                            var lstMonthYear = monthlist?.OrderBy(z => z.mnth_year)
                                        .Select(y => y.mnth_year)
                                        .Distinct()
                                        .ToList();

                            int? fromMonthYear = objFilterAndFields?.ReportFilters?.fromMnth_year;
                            // The report's from month is added to the end of the list when it is
                            // missing, so it is included even if fully paid.
                            if (fromMonthYear.HasValue && fromMonthYear.Value > 0 && !lstMonthYear.Contains(fromMonthYear.Value))
                            {
                                lstMonthYear.Add(fromMonthYear.Value);
                            }

                            if (lstMonthYear != null && lstMonthYear.Count > 0)
                            {
                                // The report range becomes the first and last listed months. The
                                // paidin IN list keeps only those months, and a DAYSSAL.paidin
                                // column is added so summary rows can be told apart by month.
                                objFilterAndFields.ReportFilters.fromMnth_year = lstMonthYear.First();
                                objFilterAndFields.ReportFilters.toMnth_year = lstMonthYear.Last();
                                objFilterAndFields.ExtraFilterCondition.FilterCondition += " AND DAYSSAL.paidin IN(" + string.Join(",", lstMonthYear) + ")";
                                lstSummaryRptWriterFields.Add(new PageField { FieldName = "paidin", FieldCaption = "paidin", TabName = "DAYSSAL" });
                                objFilterAndFields.PageFieldList = lstSummaryRptWriterFields;
                                tableOut = ExecuteReportWriterQuery(objFilterAndFields, objSpineUserIdentity, ref errMsg);

                                if (tableOut != null && tableOut.Rows.Count > 0)
                                {
                                    List<string> lstSalMonthAndDayPaid = new List<string>();
                                    // Builds text such as " Mar : 30" per month. When a month has
                                    // more than one summary row, their day_paid values are added,
                                    // for example 20 + 10 = 30. The summary must contain a
                                    // day_paid column.
                                    for (int i = 0; i < lstMonthYear.Count; i++)
                                    {
                                        string strMonth = CommonFunctions.GetMonthYearName(lstMonthYear[i], "MMM");
                                        int strDay = tableOut.AsEnumerable().Where(x => Convert.ToInt32(x["paidin"]) == lstMonthYear[i])
                                                                            .Select(a => Convert.ToInt32(a["day_paid"]))
                                                                           .FirstOrDefault();
                                        if (tableOut.AsEnumerable().Where(x => Convert.ToInt32(x["paidin"]) == lstMonthYear[i]).Count() > 1)
                                        {
                                            strDay = tableOut.AsEnumerable().Where(x => Convert.ToInt32(x["paidin"]) == lstMonthYear[i]).Sum(a => Convert.ToInt32(a["day_paid"]));
                                        }
                                        lstSalMonthAndDayPaid.Add($" {strMonth} : {strDay}");
                                    }
                                    // The month-and-days text is written only into the first
                                    // detail row.
                                    dtIn.Columns.Add("TotalMnthAndDayPaid", typeof(string));
                                    dtIn.Rows[0]["TotalMnthAndDayPaid"] = "(" + CsharpHelper.ConvertToCommaSeperatedString(lstSalMonthAndDayPaid) + ")";
                                    // Collapses the summary into one row of column totals. Each
                                    // value goes through Conversion.Val of its text, so
                                    // non-numeric text counts as 0. For example, 100 and 250 give
                                    // 350.
                                    var dtResulttable = tableOut?.Clone();
                                    dtResulttable.Rows.Add();
                                    for (int i = 0; i < dtResulttable.Columns.Count; i++)
                                    {
                                        dtResulttable.Rows[0][i] = tableOut?.AsEnumerable()
                                                                            .Sum(x => Conversion.Val(Convert.ToString(x[i])));
                                    }
                                    tableOut = dtResulttable;
                                }
                            }
                            else
                            {
                                objFilterAndFields.PageFieldList = lstSummaryRptWriterFields;
                                tableOut = ExecuteReportWriterQuery(objFilterAndFields, objSpineUserIdentity, ref errMsg);
                                // With no unpaid months, the summary runs with the original range.
                                // The note about the from month is appended to errMsg for the
                                // caller to show.
                                errMsg += "The above details are shown as per the last salary paid for the month " + CommonFunctions.GetMonthYearName(objFilterAndFields.ReportFilters.fromMnth_year, "MMM") + ".";

                            }
                        }
                        else
                        {
                            objFilterAndFields.PageFieldList = lstSummaryRptWriterFields;
                            tableOut = ExecuteReportWriterQuery(objFilterAndFields, objSpineUserIdentity, ref errMsg);
                        }
                        objFilterAndFields.PageFieldList = lstPageFields;

                        if (dtIn != null && tableOut != null)
                        {
                            // The merged schema is the detail columns followed by the summary
                            // columns. DataColumnCollection.Add throws DuplicateNameException if
                            // both results share a column name.
                            DataTable dtOut = dtIn.Clone();
                            foreach (DataColumn column in tableOut.Columns)
                            {
                                dtOut.Columns.Add(column.ColumnName, column.DataType);
                            }
                            // Keeps one detail row per employee before pairing, so extra master
                            // rows do not shift the pairing.
                            dtIn = RemoveDuplicateRows(dtIn, "emp_code");
                            var rowsIn = dtIn.AsEnumerable();
                            var rowsOut = tableOut.AsEnumerable();

                            // Zip pairs rows by position and stops at the shorter table. The
                            // result is right only when both queries return one row per employee
                            // in the same order.
                            var mergedRows = rowsIn.Zip(rowsOut, (r1, r2) => r1.ItemArray.Concat(r2.ItemArray).ToArray());
                            foreach (var mergedRow in mergedRows)
                            {
                                dtOut.Rows.Add(mergedRow);
                            }

                            dtDetails = dtOut;
                        }
                    }
                }
                else
                {
                    dtDetails = ExecuteReportWriterQuery(objFilterAndFields, objSpineUserIdentity, ref errMsg);
                }

                return dtDetails;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        private DataTable ExecuteReportWriterQuery(FilterAndFields obj, SpinePayCommon.BO.SpineUserIdentity objSpineUserIdentity, ref string errMsg)
        {
            try
            {
                DataTable dtDetails = null;


                // Captions of the SalaryMonth and Todays_Date fields, or "" when absent. Their
                // columns are later overwritten with dates computed here rather than taken from
                // SQL.
                string applyOrderEmp = Convert.ToString(obj.PageFieldList.Where(a => a.FieldName == "SalaryMonth")?.Select(a => a.FieldCaption)?.FirstOrDefault()?.Trim());

                string returnOrderEmp = Convert.ToString(obj.PageFieldList.Where(a => a.FieldName == "Todays_Date")?.Select(a => a.FieldCaption)?.FirstOrDefault()?.Trim());

                mCmd1 = ReportWriterQueryBuilder(obj, objSpineUserIdentity, ref errMsg);

                if (mCmd1 != null)
                {
                    // Timeout is 0 for this execution and 300 afterwards. The finally block also
                    // puts 300 back if execution throws.
                    objDB.queryTimeOut = 0;
                    DataSet ds = objDB.ExecDataSet(mCmd1.CommandText, mCmd1.Parameters);
                    objDB.queryTimeOut = 300;

                    if (ds != null)
                    {
                        dtDetails = ds.Tables[0];
                        // Detaching the first table from its DataSet lets it be returned on its
                        // own, since a DataTable can belong to only one DataSet.
                        ds.Tables.Remove(dtDetails);
                    }

                    if (dtDetails != null)
                    {
                        // An aggregate query without GROUP BY returns one row even when nothing
                        // matches. A single row whose columns other than "sr no" are all DBNull is
                        // treated as no data and removed.
                        if (dtDetails.Rows.Count == 1)
                        {
                            bool isrowempty = true;
                            for (int i = 0; i < dtDetails.Columns.Count; i++)
                            {

                                if (dtDetails.Columns[i].Caption.ToLower() != "sr no")
                                {
                                    if (dtDetails.Rows[0][i].GetType().Name.ToLower() != "dbnull")
                                    {
                                        isrowempty = false;
                                        break;
                                    }
                                }
                            }
                            if (isrowempty == true)
                            {
                                dtDetails.Rows.Clear();
                            }
                        }
                    }

                    // The helper that post-processes the table is built in the same mode as this
                    // instance: provider and dbType, or company code.
                    DraroTro.DAL.EmployeeReportWriterDB objEmpReport = null;
                    if (genrateTaxforHRMS)
                        objEmpReport = new DraroTro.DAL.EmployeeReportWriterDB(mProvider, objSpineUserIdentity, dbType);
                    else
                        objEmpReport = new DraroTro.DAL.EmployeeReportWriterDB(mCompanyCode, objSpineUserIdentity);

                    if (dtDetails != null && dtDetails.Rows.Count > 0)
                    {
                        // The two date columns are refilled for every row. A format such as
                        // "dd-mm-yyyy" is lower-cased and its m turned into M, giving
                        // "dd-MM-yyyy". Todays_Date uses the current date, "yyyy-MM-dd" when
                        // blank, and SalaryMonth uses the first day of fromMnth_year, "MMM yy"
                        // when blank.
                        if (dtDetails.Columns.IndexOf(returnOrderEmp) != -1 || dtDetails.Columns.IndexOf(applyOrderEmp) != -1)
                        {
                            var dtRows = dtDetails.Columns.IndexOf(returnOrderEmp);
                            var dtCols = dtDetails.Columns.IndexOf(applyOrderEmp);

                            for (int i = 0; i < dtDetails.Rows.Count; i++)
                            {
                                if (obj.PageFieldList.Where(a => a.FieldName.ToLower() == "todays_date" && a.TabName == "calctxtfld").FirstOrDefault() != null)
                                {
                                    var fieldvalue = obj.PageFieldList.Where(a => a.FieldName.ToLower() == "todays_date" && a.TabName == "calctxtfld").FirstOrDefault().FieldValue;
                                    if (string.IsNullOrWhiteSpace(fieldvalue))
                                    {
                                        dtDetails.Rows[i][dtRows] = CommonFunctions.FormatDate(DateTime.Now.Date, "yyyy-MM-dd");
                                    }
                                    else
                                    {
                                        dtDetails.Rows[i][dtRows] = CommonFunctions.FormatDate(DateTime.Now.Date, fieldvalue.ToLower().Replace("m", "M"));
                                    }

                                }
                                if (obj.PageFieldList.Where(a => a.FieldName.ToLower() == "salarymonth" && a.TabName == "calctxtfld").FirstOrDefault() != null)
                                {
                                    var fieldvalue = obj.PageFieldList.Where(a => a.FieldName.ToLower() == "salarymonth" && a.TabName == "calctxtfld").FirstOrDefault().FieldValue;
                                    if (string.IsNullOrWhiteSpace(fieldvalue))
                                    {
                                        dtDetails.Rows[i][dtCols] = CommonFunctions.FormatDate(CommonFunctions.GetStartDateOfMonth(obj.ReportFilters.fromMnth_year), "MMM yy");
                                    }
                                    else
                                    {
                                        dtDetails.Rows[i][dtCols] = CommonFunctions.FormatDate(CommonFunctions.GetStartDateOfMonth(obj.ReportFilters.fromMnth_year), fieldvalue.ToLower().Replace("m", "M"));
                                    }

                                }

                            }
                        }

                    }

                    // The field list goes with the table so that DecodeAadhar_Pan can work on the
                    // selected columns. It also runs on an empty table.
                    return objEmpReport.DecodeAadhar_Pan(obj, dtDetails);

                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                // Any failure replaces errMsg with a fixed message and returns null. The
                // underlying exception goes only to the log.
                errMsg = "There is some error in executing database query.";
                Type objtype = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Failed to genrate report writer data", ex, objtype, ExceptionHandler.ExceptionType.Ignore);
                return null;
            }
            finally
            {
                if (objDB != null)
                    objDB.queryTimeOut = 300;

            }
        }





        /// <summary>
        /// To build commans for Inclusive and Exclusive Amount join
        /// </summary>
        /// <param name="obj"></param>
        private string BuildInclusive_ExclusiveAmtJoin(ReportFilters obj, string baseTabName, string joinTabName)
        {
            // Returns a join fragment for joinTabName against baseTabName. In the normal mode (no
            // supplementary or arrears payslip data) EMPPAYHIS and the _PROC, _SUP and _ARR tables
            // are LEFT JOINed and other tables INNER JOINed, each matched on emp_code and, except
            // EMPPAYHIS, Batchid.
            StringBuilder cmd = new StringBuilder();

            if (obj.GetSupplementaryPayslipData == false && obj.GetArrearsPayslipData == false)
            {

                if (joinTabName == "EMPPAYHIS")
                {
                    cmd.Append(" LEFT JOIN " + joinTabName + " ON " + baseTabName + ".emp_code = " + joinTabName + ".emp_code ");
                    cmd.Append(" AND (");
                }
                else if (joinTabName.Contains("_PROC") || joinTabName.Contains("_SUP") || joinTabName.Contains("_ARR"))
                {
                    cmd.Append(" LEFT JOIN " + joinTabName + " ON " + baseTabName + ".emp_code = " + joinTabName + ".emp_code ");
                    cmd.Append(" AND " + baseTabName + ".Batchid = " + joinTabName + ".Batchid AND (");
                }
                else
                {
                    cmd.Append(" INNER JOIN " + joinTabName + " ON " + baseTabName + ".emp_code = " + joinTabName + ".emp_code ");
                    cmd.Append(" AND " + baseTabName + ".Batchid = " + joinTabName + ".Batchid AND (");
                }

                // EMPPAYHIS is matched on paidin and the rest on mnth_year. For ALLOWSAL the
                // result is " INNER JOIN ALLOWSAL ON DAYSSAL.emp_code = ALLOWSAL.emp_code AND
                // DAYSSAL.Batchid = ALLOWSAL.Batchid AND (( DAYSSAL.mnth_year = ALLOWSAL.mnth_year
                // AND ...SupType... )) ".
                if ((baseTabName.ToUpper() == "DAYSSAL" || baseTabName.ToUpper().Contains("DAYSSAL")) && joinTabName.ToUpper() == "EMPPAYHIS")
                {
                    cmd.Append("( " + baseTabName + ".paidin = " + joinTabName + ".paidin ");
                }
                else
                {
                    cmd.Append("( " + baseTabName + ".mnth_year = " + joinTabName + ".mnth_year ");
                }

                if (joinTabName != "EMPPAYHIS")
                {
                    // SupSubType matches when equal or when either side is NULL, so rows without a
                    // subtype still pair.
                    cmd.Append(" AND " + baseTabName + ".SupType = " + joinTabName + ".SupType AND (" + baseTabName + ".SupSubType = " + joinTabName + ".SupSubType OR " + baseTabName + ".SupSubType IS NULL OR " + joinTabName + ".SupSubType IS NULL)");
                }
                cmd.Append(")");
                cmd.Append(") ");
            }
            else
            {

                // In the payslip mode every table except EMPPAYHIS is an INNER JOIN, _PROC, _SUP
                // and _ARR included. Batchid, suptype and supsubtype must be equal, and a NULL
                // supsubtype does not match.
                if (joinTabName == "EMPPAYHIS")
                {
                    cmd.Append(" LEFT JOIN " + joinTabName + " ON " + baseTabName + ".emp_code = " + joinTabName + ".emp_code ");
                    cmd.Append(" AND (");
                }
                else
                {
                    cmd.Append(" INNER JOIN " + joinTabName + " ON " + baseTabName + ".emp_code = " + joinTabName + ".emp_code ");
                    cmd.Append(" AND " + baseTabName + ".Batchid = " + joinTabName + ".Batchid ");
                    cmd.Append(" AND " + baseTabName + ".suptype = " + joinTabName + ".suptype ");
                    cmd.Append(" AND " + baseTabName + ".supsubtype = " + joinTabName + ".supsubtype AND (");
                }

                // The month condition inside the parentheses is written only for PayslipType 1, 2
                // or 3. Only an exact DAYSSAL base with EMPPAYHIS uses paidin.
                if (obj.PayslipType == 2 || obj.PayslipType == 3 || obj.PayslipType == 1)
                {
                    if (baseTabName.ToUpper() == "DAYSSAL" && joinTabName.ToUpper() == "EMPPAYHIS")
                    {
                        cmd.Append(" " + baseTabName + ".paidin = " + joinTabName + ".paidin ");
                    }
                    else
                    {
                        cmd.Append(" " + baseTabName + ".mnth_year = " + joinTabName + ".mnth_year ");
                    }
                }

                cmd.Append(") ");

            }
            return cmd.ToString();
        }

        /// <summary>
        /// To build commons for Inclusive, exclusive and Batch Filter condition
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="tables"></param>
        /// <param name="mCmd1"></param>
        private string BuildInclusive_ExclusiveAmtQuery(ReportFilters obj, List<string> lstTables, ref OleDbCommand mCmd1)
        {
            // Builds " AND ( period AND ( type alternatives ) [AND batch] ) " and adds its
            // parameters in text order. Inclusive, paid-in, supplementary and arrears with 202401
            // to 202403 give "(DAYSSAL.paidin >= ? AND DAYSSAL.paidin <= ?) AND ( (P,P) OR (S,N)
            // OR (A) )" bound to 202401 and 202403.
            StringBuilder cmd = new StringBuilder();
            cmd.Append(" AND (");

            // Inclusive amounts select by paidin when IsPaidIn is set, otherwise by mnth_year.
            // Exclusive amounts always select by mnth_year.
            if (obj.InclusiveAmt)
            {
                if (obj.IsPaidIn)
                {
                    cmd.Append(" (DAYSSAL.paidin >= ? AND DAYSSAL.paidin <= ?) ");
                }
                else
                {
                    cmd.Append(" (DAYSSAL.mnth_year >= ? AND DAYSSAL.mnth_year <= ?) ");
                }

                mCmd1.Parameters.Add("@paidin1", OleDbType.Integer).Value = obj.fromMnth_year;
                mCmd1.Parameters.Add("@paidin2", OleDbType.Integer).Value = obj.toMnth_year;
            }
            else if (obj.ExclusiveAmt)
            {
                cmd.Append(" (DAYSSAL.mnth_year >= ? AND DAYSSAL.mnth_year <= ?) ");
                mCmd1.Parameters.Add("@mnth_year1", OleDbType.Integer).Value = obj.fromMnth_year;
                mCmd1.Parameters.Add("@mnth_year2", OleDbType.Integer).Value = obj.toMnth_year;
            }

            cmd.Append(" AND (");

            // Tracks whether an alternative was already written, so each later one is joined with
            // OR.
            bool isAppendOR = false;
            if (obj.InclusiveAmt)
            {
                cmd.Append(" (DAYSSAL.SupType = 'P' AND DAYSSAL.SupSuBType = 'P') ");
                isAppendOR = true;
            }
            else if (obj.ExclusiveAmt)
            {
                // The exclusive base keeps rows whose SupType and SupSubType are both not P and
                // whose SupType is neither A nor S.
                cmd.Append(" (DAYSSAL.SupType <> 'P' AND DAYSSAL.SupSuBType <> 'P' ");
                cmd.Append(" AND DAYSSAL.SupType <> 'A' AND DAYSSAL.SupType <> 'S' ");
                cmd.Append(" ) ");
                isAppendOR = true;
            }

            if (obj.Supplementary)
            {
                if (isAppendOR)
                {
                    cmd.Append(" OR ");
                }

                cmd.Append(" (DAYSSAL.SupType = 'S' AND DAYSSAL.SupSuBType = 'N' ");
                cmd.Append(" ) ");
                isAppendOR = true;
            }

            if (obj.ArrearsPaidIn)
            {
                if (isAppendOR)
                {
                    cmd.Append(" OR ");
                }

                cmd.Append(" (DAYSSAL.SupType = 'A') ");
                isAppendOR = true;
            }

            if (obj.SupplementaryFnF)
            {
                if (isAppendOR)
                {
                    cmd.Append(" OR ");
                }

                cmd.Append(" (DAYSSAL.SupType = 'S' AND DAYSSAL.SupSuBType = 'F' ");
                cmd.Append(" ) ");
                isAppendOR = true;
            }

            cmd.Append(") ");
            // The batch parameter is added after the two month parameters, in the same order as
            // the ? markers in the text.
            if (obj.BatchId > 0)
            {
                cmd.Append(" AND DAYSSAL.Batchid = ? ");
                mCmd1.Parameters.Add("@BatchId", OleDbType.Integer).Value = obj.BatchId;
            }

            cmd.Append(") ");

            return cmd.ToString();
        }

        /// <summary>
        /// To build commons for Supplementary
        /// And Arrears Paidin Filter condition
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="tables"></param>
        /// <param name="mCmd1"></param>
        private string BuildSupplementary_ArrearsPayslipCondition(ReportFilters obj, string SupType, ref OleDbCommand mCmd1)
        {
            // Filters salary rows of one supplementary type, 'S' or 'A' from the caller, within
            // the month range. PayslipType 1 reads paidin and types 2 and 3 read mnth_year. The
            // from, to and optional batch values are added in that order, and any exception
            // returns an empty string.
            try
            {
                StringBuilder cmd = new StringBuilder();

                if (obj.PayslipType == 1)
                {
                    cmd.Append(" AND (DAYSSAL.paidin >= ? AND DAYSSAL.paidin <= ? AND DAYSSAL.SupType = '");
                    cmd.Append(SupType);
                    cmd.Append("' ");
                }
                else if (obj.PayslipType == 2)
                {
                    cmd.Append(" AND (DAYSSAL.mnth_year >= ? AND DAYSSAL.mnth_year <= ? AND DAYSSAL.SupType = '");
                    cmd.Append(SupType);
                    cmd.Append("' ");
                }
                else if (obj.PayslipType == 3)
                {
                    // To implement salmonth filter conditon.
                    cmd.Append(" AND (DAYSSAL.mnth_year >= ? AND DAYSSAL.mnth_year <= ? AND DAYSSAL.SupType = '");
                    cmd.Append(SupType);
                    cmd.Append("' ");
                }

                mCmd1.Parameters.Add("@paidin1", OleDbType.Integer).Value = obj.fromMnth_year;
                mCmd1.Parameters.Add("@paidin2", OleDbType.Integer).Value = obj.toMnth_year;

                if (obj.BatchId > 0)
                {
                    cmd.Append(" AND DAYSSAL.BatchId = ? ");
                    mCmd1.Parameters.Add("@BatchId", OleDbType.Integer).Value = obj.BatchId;
                }

                cmd.Append(" ) ");

                return cmd.ToString();
            }
            catch (Exception ex)
            {
                return string.Empty;
            }
        }



        /// <summary>
        /// Each filter value becomes a parameter named "@" + key, typed by its runtime type. Null
        /// binds DBNull, and types other than string, double, int and DateTime add nothing. Binding
        /// is positional, so the values pair with the filter's ? markers in the dictionary's
        /// enumeration order.
        /// </summary>
        private void AttachExtraFilterConditionParameter(Dictionary<string, object> fieldParameters, ref OleDbCommand mCmd1)
        {
            Dictionary<string, object>.Enumerator varEnumerator = fieldParameters.GetEnumerator();
            while (varEnumerator.MoveNext())
            {
                if (varEnumerator.Current.Value == null)
                {
                    mCmd1.Parameters.Add("@" + varEnumerator.Current.Key, OleDbType.Empty).Value = DBNull.Value;
                }
                else if (varEnumerator.Current.Value.GetType() == typeof(string))
                {
                    mCmd1.Parameters.Add("@" + varEnumerator.Current.Key, OleDbType.VarChar).Value = varEnumerator.Current.Value;
                }
                else if (varEnumerator.Current.Value.GetType() == typeof(double))
                {
                    mCmd1.Parameters.Add("@" + varEnumerator.Current.Key, OleDbType.Double).Value = varEnumerator.Current.Value;
                }
                else if (varEnumerator.Current.Value.GetType() == typeof(int))
                {
                    mCmd1.Parameters.Add("@" + varEnumerator.Current.Key, OleDbType.Integer).Value = varEnumerator.Current.Value;
                }
                else if (varEnumerator.Current.Value.GetType() == typeof(DateTime))
                {
                    mCmd1.Parameters.Add("@" + varEnumerator.Current.Key, OleDbType.DBDate).Value = varEnumerator.Current.Value;
                }
            }
        }

        /// <summary>
        /// To get datatable from report writer based on given fields and filters.
        /// </summary>
        /// <param name="fields">select columns name with tabname i.e.(empinfo.emp_code)</param>
        /// <param name="objStandardFilters"></param>
        /// <param name="objSpineUserIdentity"></param>
        /// <param name="pFirstDateofYear"></param>
        /// <param name="pLastDateofYear"></param>
        /// <param name="pFromYrMnth"></param>
        /// <param name="pToYrMnth"></param>
        /// <param name="EmpSettleType"> emp settletype in selfservice page</param>
        /// <param name="extraFilterCondition"></param>
        /// <param name="ArrearsPaidIn"></param>
        /// <param name="objReportFilters"> this property overload default properties defined in function(optional)</param>
        /// <returns>Return a data table</returns>
        public DataTable GetReportWriter(Dictionary<string, string> fields, StandardFilters objStandardFilters, SpinePayCommon.BO.SpineUserIdentity objSpineUserIdentity, DateTime? pFirstDateofYear, DateTime? pLastDateofYear, int pFromYrMnth, int pToYrMnth, SpinePayCommon.BO.EmpSettleType EmpSettleType = SpinePayCommon.BO.EmpSettleType.AcrossAll, ExtraFilterCondition extraFilterCondition = null, bool ArrearsPaidIn = true, ReportFilters objReportFilters = null)
        {
            // Builds report columns from caption to "table.code" pairs, where code is M, S, SH or
            // CNT, not a column name. For example, {"emp_code": "EMPINFO.M"} gives FieldName and
            // caption emp_code, TabName EMPINFO and ColType MASTER. An unknown code throws
            // KeyNotFoundException.
            PageField fld = null;
            List<PageField> lstPageFields = null;
            string[] fieldArr = null;
            string strTable = string.Empty;
            string strField = string.Empty;

            Dictionary<string, string> dictColType = new Dictionary<string, string>();
            dictColType.Add("M", "MASTER");
            dictColType.Add("S", "SALARY");
            dictColType.Add("SH", "SALARYHIS");
            dictColType.Add("CNT", "COUNT");

            if (fields != null)
            {
                lstPageFields = new List<PageField>();
                foreach (KeyValuePair<string, string> kvp in fields)
                {
                    fieldArr = null;
                    strTable = string.Empty;
                    strField = string.Empty;
                    // A value that does not split into exactly two parts on '.' is skipped, so
                    // "a.b.c" or "empinfo" adds no column.
                    fieldArr = kvp.Value.Split('.');

                    if (fieldArr.Length == 2)
                    {
                        strTable = fieldArr[0];
                        strField = fieldArr[1];
                    }
                    else
                    {
                        continue; // Skip one iteration.
                    }

                    fld = new PageField();
                    fld.ColType = dictColType[strField];
                    fld.FieldCaption = kvp.Key;
                    fld.FieldName = kvp.Key;
                    fld.FieldValue = null;
                    fld.Groupby = false;
                    fld.RowTotal = false;
                    fld.Sorting = false;
                    fld.TabName = strTable;
                    lstPageFields.Add(fld);
                }
            }
            // Without explicit filters the report covers processed, supplementary and, by default,
            // arrear rows in the month range. It uses the latest master values unless the standard
            // filters ask for values stored with the salary.
            if (objReportFilters == null)
            {
                objReportFilters = new ReportFilters();
                objReportFilters.fromMnth_year = pFromYrMnth;
                objReportFilters.toMnth_year = pToYrMnth;
                objReportFilters.payMode = "All";
                objReportFilters.InclusiveAmt = true;
                objReportFilters.ExclusiveAmt = false;
                objReportFilters.ArrearsPaidIn = ArrearsPaidIn;
                objReportFilters.ArrearsAdjustIn = false;
                objReportFilters.Supplementary = true;
                objReportFilters.SupplementaryFnF = false;
                objReportFilters.DailySupplementary = false;
                objReportFilters.BaseOnMasterLatest = true;
                objReportFilters.BaseOnMasterActual = false;
                if (objStandardFilters != null)
                {
                    if (objStandardFilters.BasedOnMasterActual)
                    {
                        objReportFilters.BaseOnMasterLatest = false;
                        objReportFilters.BaseOnMasterActual = true;
                    }
                }
                objReportFilters.EmpFreeze_UnFreeze = string.Empty;
            }

            FilterAndFields obj = new SpinePayCommon.BO.FilterAndFields();
            obj.Filters = objStandardFilters;
            obj.PageFieldList = lstPageFields;
            obj.ReportFilters = objReportFilters;

            if (extraFilterCondition != null)
            {
                obj.ExtraFilterCondition = extraFilterCondition;
            }

            // The current-employee filter is built only when a start date is given, using both
            // dates and the settle type.
            if (pFirstDateofYear != null && pFirstDateofYear != null)
            {
                SpinePayCommon.BO.CurrentEmpFilter objCurrEmpFil = new SpinePayCommon.BO.CurrentEmpFilter();

                objCurrEmpFil.StartDate = pFirstDateofYear;
                objCurrEmpFil.EndDate = pLastDateofYear;
                objCurrEmpFil.SettledEmp = EmpSettleType;
                obj.CurrentEmpFilter = objCurrEmpFil;
            }

            string errMsg = string.Empty;

            // Errors are reported only through a null result, since errMsg is not returned to the
            // caller.
            DataTable dt = GetReportWriterData(obj, objSpineUserIdentity, ref errMsg);

            return dt;
        }

        /// <summary>
        /// To get datatable from report writer based on given fields and filters.
        /// </summary>
        /// <param name="lstPageField">Select columns name with tabname i.e.(empinfo.emp_code)</param>
        /// <param name="objStandardFilters"></param>
        /// <param name="objSpineUserIdentity"></param>
        /// <param name="pFirstDateofYear"></param>
        /// <param name="pLastDateofYear"></param>
        /// <param name="pFromYrMnth"></param>
        /// <param name="pToYrMnth"></param>
        /// <param name="EmpSettleType"> emp settletype in selfservice page.</param>
        /// <param name="extraFilterCondition"></param>
        /// <returns>Return a pagefield datatable</returns>
        public DataTable GetReportWriter(List<PageField> lstPageField, StandardFilters objStandardFilters, SpinePayCommon.BO.SpineUserIdentity objSpineUserIdentity, DateTime? pFirstDateofYear, DateTime? pLastDateofYear, int pFromYrMnth, int pToYrMnth, SpinePayCommon.BO.EmpSettleType EmpSettleType = SpinePayCommon.BO.EmpSettleType.AcrossAll, ExtraFilterCondition extraFilterCondition = null)
        {
            // Converts the caller's PageField objects in place. A TabName such as "EMPINFO.M"
            // becomes TabName EMPINFO with ColType MASTER, and an empty caption takes the
            // FieldName. A field already converted has no dot, so a second call skips it and keeps
            // its settings.
            string[] fieldArr = null;
            string strTable = string.Empty;
            string strField = string.Empty;

            Dictionary<string, string> dictColType = new Dictionary<string, string>();
            dictColType.Add("M", "MASTER");
            dictColType.Add("S", "SALARY");
            dictColType.Add("SH", "SALARYHIS");
            dictColType.Add("CNT", "COUNT");

            if (lstPageField != null)
            {
                foreach (PageField pagefld in lstPageField)
                {
                    fieldArr = null;
                    strTable = string.Empty;
                    strField = string.Empty;
                    fieldArr = pagefld.TabName.Split('.');

                    if (fieldArr.Length == 2)
                    {
                        strTable = fieldArr[0];
                        strField = fieldArr[1];
                    }
                    else
                    {
                        continue; // Skip one iteration.
                    }
                    pagefld.ColType = dictColType[strField];

                    if (string.IsNullOrEmpty(pagefld.FieldCaption))
                    {
                        pagefld.FieldCaption = pagefld.FieldName;
                    }

                    pagefld.TabName = strTable;
                }
            }

            // objStandardFilters is read here without a null check. Arrears follow
            // IncludeArrearInPTReport (false gives false, true gives true), and master values are
            // always the latest ones.
            ReportFilters objReportFilters = new ReportFilters();
            {
                objReportFilters.fromMnth_year = pFromYrMnth;
                objReportFilters.toMnth_year = pToYrMnth;
                objReportFilters.payMode = "All";
                objReportFilters.InclusiveAmt = true;
                objReportFilters.ExclusiveAmt = false;

                if (objStandardFilters.IncludeArrearInPTReport == false)
                {
                    objReportFilters.ArrearsPaidIn = objStandardFilters.IncludeArrearInPTReport;
                }
                else
                {
                    objReportFilters.ArrearsPaidIn = true;
                }

                objReportFilters.ArrearsAdjustIn = false;
                objReportFilters.Supplementary = true;
                objReportFilters.SupplementaryFnF = false;
                objReportFilters.DailySupplementary = false;
                objReportFilters.BaseOnMasterLatest = true;
                objReportFilters.BaseOnMasterActual = false;
                objReportFilters.EmpFreeze_UnFreeze = string.Empty;
            }

            FilterAndFields obj = new SpinePayCommon.BO.FilterAndFields();
            obj.Filters = objStandardFilters;
            obj.PageFieldList = lstPageField;
            obj.ReportFilters = objReportFilters;

            if (extraFilterCondition != null)
            {
                obj.ExtraFilterCondition = extraFilterCondition;
            }

            if (pFirstDateofYear != null && pFirstDateofYear != null)
            {
                SpinePayCommon.BO.CurrentEmpFilter objCurrEmpFil = new SpinePayCommon.BO.CurrentEmpFilter();

                objCurrEmpFil.StartDate = pFirstDateofYear;
                objCurrEmpFil.EndDate = pLastDateofYear;
                objCurrEmpFil.SettledEmp = EmpSettleType;
                obj.CurrentEmpFilter = objCurrEmpFil;
            }

            string errMsg = string.Empty;
            DataTable dt = GetReportWriterData(obj, objSpineUserIdentity, ref errMsg);

            return dt;
        }

        /// <summary>
        /// To Get PageFieldLst by passing the fields dictionary.
        /// </summary>
        /// <param name="fields"> keystring as concate tablename..fieldname i.e.(empinfo.emp_code)</param>
        /// <returns>Return a PageField List</returns>
        public List<PageField> GetPageFieldLstFrmDictionary(Dictionary<string, string> fields)
        {
            // Performs the same caption to "table.code" conversion as the dictionary overload of
            // GetReportWriter, without running a query. Returns null for a null dictionary and
            // skips values without exactly one dot.
            PageField fld = null;
            List<PageField> lstPageFields = null;
            string[] fieldArr = null;
            string strTable = string.Empty;
            string strField = string.Empty;

            Dictionary<string, string> dictColType = new Dictionary<string, string>();
            dictColType.Add("M", "MASTER");
            dictColType.Add("S", "SALARY");
            dictColType.Add("SH", "SALARYHIS");
            dictColType.Add("CNT", "COUNT");

            if (fields != null)
            {
                lstPageFields = new List<PageField>();
                foreach (KeyValuePair<string, string> kvp in fields)
                {
                    fieldArr = null;
                    strTable = string.Empty;
                    strField = string.Empty;
                    fieldArr = kvp.Value.Split('.');

                    if (fieldArr.Length == 2)
                    {
                        strTable = fieldArr[0];
                        strField = fieldArr[1];
                    }
                    else
                    {
                        continue; // Skip one iteration.
                    }

                    fld = new PageField();
                    fld.ColType = dictColType[strField];
                    fld.FieldCaption = kvp.Key;
                    fld.FieldName = kvp.Key;
                    fld.FieldValue = null;
                    fld.Groupby = false;
                    fld.RowTotal = false;
                    fld.Sorting = false;
                    fld.TabName = strTable;
                    lstPageFields.Add(fld);
                }
            }

            return lstPageFields;
        }

        /// <summary>
        /// To Check if an calcfld field formula again having calcfld field
        /// if yes then recursion is called till no calcfld formula left
        /// i.e for Ptax calculation two colfromula defined one is colformla1 and another one is colformula2
        /// it's merge into each other after replaceing the value by ( )  i.e. (  ( abc ) + ( xyz ) )
        /// </summary>
        /// <param name="ActualFieldValue">Fieldvalue from property of calcfld</param>
        /// <param name="lstPageFields">List of fields</param>
        /// <param name="FormulaUsesin"> return the field name on which fieldvalue using i.e calcfld.colfrmla1 so this insert field name in colfrmla1</param>
        /// <returns>Return fieldvalue with replaced expression i.e ( abc )</returns>
        private string CheckCalcfldFormulaExist(string ActualFieldValue, List<PageField> lstPageFields, string fieldName)
        {
            // Expands calcfld.colfrmla1 to colfrmla15 references, lower-casing the expression. The
            // check is case-sensitive, so upper-case CALCFLD is left as is. With aggregation,
            // "SUM(calcfld.COLFRMLA1 + calcfld.COLFRMLA2)" with formulas allowsal.a1 and
            // allowsal.a2 becomes "sum(allowsal.a1 + allowsal.a2)".
            string returnFieldValue = ActualFieldValue;
            if (returnFieldValue.Contains("calcfld"))
            {
                returnFieldValue = ActualFieldValue.ToLower();

                for (int i = 1; i <= 15; i++)
                {
                    if (returnFieldValue.Contains($"calcfld.COLFRMLA{i}".ToLower()))
                    {
                        // A reference to a missing field, an empty formula, or the field being
                        // built (excluded by fieldName) is replaced by 0. This turns a formula
                        // that leads back to itself into a 0 term.
                        var fld = lstPageFields.Where(a => a.TabName.ToLower() == "calcfld" && a.FieldName.ToLower() == $"COLFRMLA{i}".ToLower() && (a.FieldName.ToLower() != fieldName.ToLower())).FirstOrDefault();
                        if (fld != null)
                        {
                            if (string.IsNullOrEmpty(fld.FieldValue))
                            {
                                returnFieldValue = returnFieldValue.Replace($"calcfld.COLFRMLA{i}".ToLower(), "0");
                            }
                            else
                            {
                                if (fld.FieldValue.Contains($"calcfld.COLFRMLA{i}".ToLower()))
                                {
                                    // A formula that refers to itself is cleared on the referenced
                                    // PageField itself, so the change stays in the caller's list.
                                    fld.FieldValue = fld.FieldValue.Replace($"calcfld.COLFRMLA{i}".ToLower(), "0");
                                }

                                returnFieldValue = returnFieldValue.Replace($"calcfld.COLFRMLA{i}".ToLower(), fld.FieldValue);

                            }
                        }
                        else
                        {
                            returnFieldValue = returnFieldValue.Replace($"calcfld.COLFRMLA{i}".ToLower(), "0");
                        }
                    }
                }
                // A substituted formula can hold further references, so expansion repeats until no
                // "calcfld" text remains.
                if (returnFieldValue.Contains("calcfld"))
                {
                    returnFieldValue = CheckCalcfldFormulaExist(returnFieldValue, lstPageFields, fieldName);
                }
            }
            return returnFieldValue;
        }
        /// <summary>
        /// This is HRMS Report Writer new function to GENERATE Report Writer Data using new implementation.
        /// This funciton handle the Detail level group by on god level.
        /// </summary>
        /// <param name="objFilterAndFields"></param>
        /// <param name="objSpineUserIdentity"></param>
        /// <param name="errMsg"></param>
        /// <param name="detailedGroupBy"></param>
        /// <returns></returns>
        public DataTable GetReportWriterDataNew(FilterAndFields objFilterAndFields, SpinePayCommon.BO.SpineUserIdentity objSpineUserIdentity, ref string errMsg, bool detailedGroupBy = false)
        {
            // The detailed mode runs a detail query and a summary query that also carries the
            // emp_code field. It keeps employees present in both, sorts both by emp_code and
            // places them side by side. The field named emp_code must have the caption emp_code so
            // both tables have that column.
            try
            {
                DataTable dtDetails = null;

                if (detailedGroupBy)
                {
                    List<PageField> lstPageFields = objFilterAndFields.PageFieldList;

                    if (lstPageFields != null)
                    {
                        List<PageField> lstDetailRptWriterFields = lstPageFields.Where(x => Convert.ToString(x.ColType ?? "").ToUpper() == "MASTER" || Convert.ToString(x.ColType ?? "").ToUpper() == "").ToList();
                        List<PageField> lstSummaryRptWriterFields = lstPageFields.Where(x => Convert.ToString(x.ColType ?? "").ToUpper() != "MASTER" && Convert.ToString(x.ColType ?? "").ToUpper() != "").ToList();
                        // The emp_code field is looked up with an exact, case-sensitive FieldName,
                        // and null is added when it is absent. The query build then throws, and
                        // the method returns null.
                        lstSummaryRptWriterFields.Add(lstPageFields.Where(x => x.TabName.ToLower() == "empinfo" && x.FieldName == "emp_code").FirstOrDefault());

                        DataTable dtDetail = null;
                        DataTable dtSum = null;

                        objFilterAndFields.PageFieldList = lstDetailRptWriterFields;
                        dtDetail = ExecuteReportWriterQuery(objFilterAndFields, objSpineUserIdentity, ref errMsg);

                        objFilterAndFields.PageFieldList = lstSummaryRptWriterFields;
                        dtSum = ExecuteReportWriterQuery(objFilterAndFields, objSpineUserIdentity, ref errMsg);

                        objFilterAndFields.PageFieldList = lstPageFields;

                        if (dtDetail != null && dtSum != null)
                        {
                            dtDetail = RemoveDuplicateRows(dtDetail, "emp_code");

                            // Keep only employees present in both the detail and the summary result
                            dtDetail = dtDetail.AsEnumerable().Where(x => dtSum.AsEnumerable().Any(y => Convert.ToString(y["emp_code"]) == Convert.ToString(x["emp_code"]))).CopyToDataTable();
                            dtSum = dtSum.AsEnumerable().Where(x => dtDetail.AsEnumerable().Any(y => Convert.ToString(y["emp_code"]) == Convert.ToString(x["emp_code"]))).CopyToDataTable();

                            var dv = dtDetail.DefaultView;
                            dv.Sort = "emp_code";
                            dtDetail = dv.ToTable();

                            dv = dtSum.DefaultView;
                            dv.Sort = "emp_code";
                            dtSum = dv.ToTable();

                            // The key column is removed from the summary so it appears once in the
                            // merged table, taken from the detail side.
                            dtSum.Columns.Remove("emp_code");


                            DataTable finaldt = dtDetail.Clone();


                            foreach (DataColumn column in dtSum.Columns)
                            {
                                finaldt.Columns.Add(column.ColumnName, column.DataType);
                            }

                            var dtrow = dtDetail.AsEnumerable();
                            var dtsumrow = dtSum.AsEnumerable();

                            // After the filtering and sorting above, both tables hold the same
                            // employees in the same order, so positional Zip pairs matching rows.
                            var mergedRows = dtrow.Zip(dtsumrow, (r1, r2) => r1.ItemArray.Concat(r2.ItemArray).ToArray());
                            foreach (var mergedRow in mergedRows)
                            {
                                finaldt.Rows.Add(mergedRow);
                            }

                            dtDetails = finaldt;
                        }
                    }
                }
                else
                {
                    dtDetails = ExecuteReportWriterQuery(objFilterAndFields, objSpineUserIdentity, ref errMsg);
                }

                return dtDetails;
            }
            catch (Exception ex)
            {
                return null;
            }
        }



        /// <summary>
        /// This is HRMS Report Writer new function to GENERATE Report Writer Data using new implementation.
        /// This funciton only handle the details data
        /// </summary>
        /// <param name="objFilterAndFields"></param>
        /// <param name="objSpineUserIdentity"></param>
        /// <param name="errMsg"></param>
        /// <param name="detailedGroupBy"></param>
        /// <returns></returns>
        public DataTable GetDetailDataMonthwiseReportWriterNew(FilterAndFields objFilterAndFields, SpinePayCommon.BO.SpineUserIdentity objSpineUserIdentity, ref string errMsg, bool detailedGroupBy = false)
        {
            // Runs only the detail columns (MASTER or no ColType). The caller's FilterAndFields
            // keeps the reduced field list afterwards.
            try
            {
                DataTable dtDetails = null;


                List<PageField> lstPageFields = objFilterAndFields.PageFieldList;

                if (lstPageFields != null)
                {
                    List<PageField> lstDetailRptWriterFields = lstPageFields.Where(x => Convert.ToString(x.ColType ?? "").ToUpper() == "MASTER" || Convert.ToString(x.ColType ?? "").ToUpper() == "").ToList();

                    objFilterAndFields.PageFieldList = lstDetailRptWriterFields;
                    dtDetails = ExecuteReportWriterQuery(objFilterAndFields, objSpineUserIdentity, ref errMsg);
                }

                return dtDetails;
            }
            catch (Exception ex)
            {
                return null;
            }



        }

        /// <summary>
        /// This is HRMS Report Writer new function to GENERATE Report Writer Data using new implementation.
        /// This funciton only handle the details data for Arrear filter
        /// </summary>
        /// <param name="objFilterAndFields"></param>
        /// <param name="objSpineUserIdentity"></param>
        /// <param name="errMsg"></param>
        /// <param name="detailedGroupBy"></param>
        /// <returns></returns>

        public DataTable GetArrearDataMonthwiseReportWriterNew(FilterAndFields objFilterAndFields, SpinePayCommon.BO.SpineUserIdentity objSpineUserIdentity, ref string errMsg, bool detailedGroupBy = false)
        {
            try
            {
                DataTable dtDetails = null;


                List<PageField> lstPageFields = objFilterAndFields.PageFieldList;

                if (lstPageFields != null)
                {
                    // Keeps the amount columns and adds emp_code and DAYSSAL.mnth_year. The added
                    // mnth_year has ColType MASTER, which turns on aggregation and groups it, so
                    // amounts come back per employee and salary month.
                    List<PageField> lstDetailRptWriterFields = lstPageFields.Where(x => Convert.ToString(x.ColType ?? "").ToUpper() != "MASTER" && Convert.ToString(x.ColType ?? "").ToUpper() != "").ToList();
                    lstDetailRptWriterFields.Add(lstPageFields.Where(x => x.TabName.ToLower() == "empinfo" && x.FieldName == "emp_code").FirstOrDefault());
                    lstDetailRptWriterFields.Add(new PageField
                    {
                        TabName = "DAYSSAL",
                        FieldName = "mnth_year",
                        FieldCaption = "mnth_year",
                        DefaultCaption = "mnth_year",
                        ColType = "MASTER"
                    });

                    objFilterAndFields.PageFieldList = lstDetailRptWriterFields;
                    dtDetails = ExecuteReportWriterQuery(objFilterAndFields, objSpineUserIdentity, ref errMsg);
                }

                return dtDetails;
            }
            catch (Exception ex)
            {
                return null;
            }



        }

        /// <summary>
        /// This is HRMS Report Writer new function to GENERATE Report Writer Data using new implementation.
        /// This funciton only handle the details data, for previous month filter data
        /// </summary>
        /// <param name="objFilterAndFields"></param>
        /// <param name="objSpineUserIdentity"></param>
        /// <param name="errMsg"></param>
        /// <param name="detailedGroupBy"></param>
        /// <returns></returns>
        public DataTable GetProcessDataMonthwiseReportWriterNew(FilterAndFields objFilterAndFields, SpinePayCommon.BO.SpineUserIdentity objSpineUserIdentity, ref string errMsg, bool detailedGroupBy = false)
        {
            try
            {

                DataTable dtDetails = null;


                List<PageField> lstPageFields = objFilterAndFields.PageFieldList;

                // Snapshots the filters as JSON before forcing processed-only settings: inclusive
                // amounts with no supplementary, arrear or FnF rows, so the type condition is
                // SupType P and SupSubType P.
                var dtReportFilter = Newtonsoft.Json.JsonConvert.SerializeObject(objFilterAndFields.ReportFilters);

                if (lstPageFields != null)
                {
                    objFilterAndFields.ReportFilters.GetArrearsPayslipData = false;
                    objFilterAndFields.ReportFilters.GetSupplementaryPayslipData = false;
                    objFilterAndFields.ReportFilters.InclusiveAmt = true;
                    objFilterAndFields.ReportFilters.ExclusiveAmt = false;
                    objFilterAndFields.ReportFilters.Supplementary = false;
                    objFilterAndFields.ReportFilters.ArrearsPaidIn = false;
                    objFilterAndFields.ReportFilters.SupplementaryFnF = false;

                    dtDetails = ExecuteReportWriterQuery(objFilterAndFields, objSpineUserIdentity, ref errMsg);

                    // Restores by deserialising a new ReportFilters object. Other references to
                    // the old object keep the forced values, and only members Json.NET serialises
                    // are restored.
                    objFilterAndFields.ReportFilters = Newtonsoft.Json.JsonConvert.DeserializeObject<ReportFilters>(dtReportFilter);
                }

                return dtDetails;
            }
            catch (Exception ex)
            {
                return null;
            }
        }


        /// <summary>
        /// This funciton is used to remvoe the duplicate rows of query data where cols having dupicate data.
        /// </summary>
        /// <param name="dTable"></param>
        /// <param name="colName"></param>
        /// <returns></returns>
        public DataTable RemoveDuplicateRows(DataTable dTable, string colName)
        {
            // Keeps one row per emp_code value, the last in table order. OrderBy on the same key
            // is stable, so it keeps the original order. Rows (101,A), (102,B), (101,C) become
            // (101,C), (102,B), and an empty table makes CopyToDataTable throw.
            Hashtable hTable = new Hashtable();
            ArrayList duplicateList = new ArrayList();

            dTable = dTable.AsEnumerable()
             .GroupBy(r => new { EmpCode = r["emp_code"] })
             .Select(g => g
                 .OrderBy(r => r["emp_code"]).LastOrDefault()
             ).CopyToDataTable();
            return dTable;
        }

        /// <summary>
        /// Returns the grade text for an employee's current grade, or "" when no row matches, or
        /// null after logging an error. With several rows the last one read wins. It replaces the
        /// shared mCmd1 and uses the dr field, which the finally block closes if still open.
        /// </summary>
        private string GetCurrrentGrade(int empcode)
        {
            try
            {
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                string grade = string.Empty;

                sb = new StringBuilder();
                sb.Append(" select empgrade.grade from empgrade inner join empinfo on empinfo.gradeid=empgrade.gradeid ");
                sb.Append(" where emp_code = ? ");
                mCmd1.CommandText = sb.ToString();

                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@empcode", OleDbType.Integer).Value = empcode;

                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);

                if (dr != null)
                {
                    if (dr.HasRows == true)
                    {
                        while (dr.Read())
                        {
                            grade = Convert.ToString(dr["grade"] + string.Empty);
                        }
                    }

                    dr.Close();
                }

                return grade;
            }
            catch (Exception ex)
            {
                Type objtype = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot get distinct current list of grade", ex, objtype, ExceptionHandler.ExceptionType.Ignore);
                return null;
            }
            finally
            {
                if (dr != null)
                {
                    if (dr.IsClosed == false)
                    {
                        dr.Close();
                    }
                }
            }
        }
    }
}
