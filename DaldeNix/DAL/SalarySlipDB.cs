/*
 * Builds and runs SQL that lists the employees who have salary rows in DaysSal for a period, one
 * entry per employee and period, for payslip generation and preview. Each query method reuses the
 * shared mCmd1 and sb fields: it clears the parameters, builds the SQL text and binds positional
 * OleDb values in the same order as their '?' placeholders. It then runs the text through
 * objDB.ExecReader and maps each row to a PaySlipFilter. The main list also loads attendance notes
 * once, using the same filter text and parameters, and attaches the note for each employee and
 * month. Failures set errMsg, are logged as Critical and return null.
 */
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using System.Linq;
using System.Text;
using System.Configuration;
using System.Data;
using System.Data.Common;
using SylaTec;
using PelriZa;
using SpineDBHelper;
using SpinePayCommon.BO;
using DraroTro.BO;
using DraroTro.BO.Salary;
using DraroTro.DAL.Reim;

namespace DaldeNix.DAL
{
    public partial class SalarySlipDB
    {
        #region Variables

        /// <summary>
        /// Defaults to false and is set to true only by the constructor that takes a provider
        /// string and database type.
        /// </summary>
        private bool genratePaySlipforHRMS { get; set; }=false;

        /// <summary>
        /// Resolved with Type.GetType in the catch blocks, and the resulting type is passed to the
        /// exception logger.
        /// </summary>
        private const string MYNAMESPACE = "DaldeNix.DAL.SalarySlipDB";
        /// <summary>
        /// Shared by the query methods, each of which replaces it with a new builder before
        /// appending SQL.
        /// </summary>
        private StringBuilder sb = null;
        /// <summary>
        /// Created by both constructors from the provider string and database type; every query
        /// here runs through its ExecReader.
        /// </summary>
        private PelriZa.Interface.IDatabase objDB = null;
        /// <summary>
        /// Instance field reused across calls, so each method clears Parameters before binding.
        /// Only its CommandText and Parameters are handed to ExecReader.
        /// </summary>
        private OleDbCommand mCmd1 = null;
        /// <summary>
        /// The query methods declare their own local reader in a using statement, which hides this
        /// field inside them.
        /// </summary>
        private DbDataReader dr;
        /// <summary>
        /// Set only by the company-code constructor; the provider constructor leaves it as "".
        /// </summary>
        private string mCompanyCode = "";
        private string mProvider = "";
        /// <summary>
        /// mGDatabaseType is filled by the company-code constructor and dbType by the provider
        /// constructor; each constructor sets only one of the two.
        /// </summary>
        private int mGDatabaseType = 0;
        private int dbType = 0;
        SalaryMonthDB objSalaryMonthDB = null;
        private DraroTro.DAL.Reim.ReimbursementMasterDB objReimbursementMasterDB = null;
        private DraroTro.DAL.Reim.StandardReimbursementDB objStandardReimbursementDB = null;
        private DraroTro.DAL.AssetsDB objAssetsDB = null;
        #endregion Variables

        #region Constructor

        /// <summary>
        /// Looks up the connection string entry named by the company code. A missing entry makes
        /// the indexer return null, so the property access throws. The database type comes from
        /// that entry's provider name.
        /// </summary>
        public SalarySlipDB(string mCompanyCode)
        {
            #region

            this.mCompanyCode = mCompanyCode;

            mProvider = ConfigurationManager.ConnectionStrings[mCompanyCode].ConnectionString;
            mGDatabaseType = GlobalFunctions.SetDatabaseType(ConfigurationManager.ConnectionStrings[mCompanyCode].ProviderName);
            // The provider name has already been read from configuration, so replacing mProvider
            // with its encoded form here affects only the string given to the factory.
            mProvider = GlobalFunctions.EncodeData(mProvider);
            objDB = PelriZa.Factory.SpineDatabaseFactory.CreateFactory(mProvider, mGDatabaseType);
            objSalaryMonthDB = new SalaryMonthDB(mCompanyCode);
            #endregion
        }

        /// <summary>
        /// Takes the provider string and type as given, without configuration lookup or EncodeData,
        /// and marks the instance for HRMS payslip generation.
        /// </summary>
        public SalarySlipDB(string mProvider, int dbType)
        {
            #region
            this.mProvider = mProvider;
            this.dbType = dbType;
            this.genratePaySlipforHRMS = true;
            objDB = PelriZa.Factory.SpineDatabaseFactory.CreateFactory(mProvider, dbType);
            objSalaryMonthDB = new SalaryMonthDB(mProvider, dbType);
            #endregion
        }


        #endregion Constructor
        #region Tables Macro
        /// <summary>
        /// Returns a new dictionary on each call that maps 14 three-letter keys to table names.
        /// Dictionary.Add throws on a repeated key, so any new key must be unique.
        /// </summary>
        public Dictionary<string, string> GetMacroTables()
        {
            Dictionary<string, string> tablesMacro = new Dictionary<string, string>();
            tablesMacro.Add("eii", "empinfo");
            tablesMacro.Add("usi", "user_info");
            tablesMacro.Add("egr", "empgrade");
            tablesMacro.Add("ebr", "empbranch");
            tablesMacro.Add("ede", "empdept");
            tablesMacro.Add("edi", "DivisionMaster");
            tablesMacro.Add("eui", "EmpUnit");
            tablesMacro.Add("eca", "EmpCategory");
            tablesMacro.Add("egp", "EmpGroup");
            tablesMacro.Add("eds", "DesigMaster");
            tablesMacro.Add("dys", "DaysSal");
            tablesMacro.Add("als", "AllowSal");
            tablesMacro.Add("des", "DedSal");
            tablesMacro.Add("vas", "VarSal");
            return tablesMacro;
        }

        #endregion Tables Macro
        #region SalaryData

        /// <summary>
        /// Returns one PaySlipFilter per employee and period, or one per employee with a from/to
        /// range for yearly payslips. The result is null both when no rows match and when an error
        /// occurs; only the error case sets errMsg.
        /// </summary>
        public List<PaySlipFilter> GetSalariedEmployeesList(ReportFilters objReportFilters,
           StandardFilters objStandardFilters, SpineUserIdentity objSpineUserIdentity, bool isDeleteListFill, ref string errMsg)
        {
            #region
            try
            {
                List<PaySlipFilter> PaySlipLst = null;
                PaySlipFilter objPaySlipFilter = null;

                #region Getting the Connection Object and Creating Command Object
                // Because mCmd1 is an instance field, the Clear below drops any values left over
                // from an earlier call before new placeholders are bound.
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                #endregion Getting the Connection Object and Creating Command Object
                mCmd1.Parameters.Clear();
                // Will hold the SQL up to and including the batch filter. The notes lookup
                // receives it together with the same parameters, so the freeze, group-by and
                // order-by text added later is not part of it.
                String filterBy = "";
                sb = new StringBuilder();
                sb.Append(" SELECT distinct empinfo.emp_code, empinfo.emp_t_code, empinfo.emp_name, empinfo.email, empinfo.AltEmailID, ");

                // The column chosen here must match the column the row loop reads. Yearly uses Min
                // and Max of paidin, supplementary or arrears with type 2 or 3 uses mnth_year, and
                // every other case uses paidin.
                if (objReportFilters.GetYearlyPayslip)
                {
                    sb.Append(" Min(DaysSal.paidin) AS frmMnth_year, Max(DaysSal.paidin) AS toMnth_year ");
                }
                else if ((objReportFilters.GetSupplementaryPayslipData || objReportFilters.GetArrearsPayslipData) && (objReportFilters.PayslipType == 2 || objReportFilters.PayslipType == 3))
                {
                    sb.Append(" DaysSal.mnth_year ");
                }
                else if(objReportFilters.PayslipType == 0)
                {
                    sb.Append(" DaysSal.paidin ");
                }
                else
                {
                    sb.Append(" DaysSal.paidin ");
                }

                sb.Append(" FROM empinfo inner join DaysSal ");
                sb.Append(" on empinfo.emp_code = dayssal.emp_code ");
                // Listing for deletion limits rows to months whose lock_st is 'N' and skips the
                // pay-mode filter.
                if (isDeleteListFill)
                {
                    sb.Append(" INNER JOIN month ");
                    sb.Append(" ON DaysSal.mnth = month.mnth AND DaysSal.year = month.year ");
                    sb.Append(" WHERE month.lock_st = 'N' ");
                }
                else
                {
                    sb.Append(" WHERE 1=1 ");
                    if (!string.IsNullOrEmpty(objReportFilters.payMode))
                    {
                        // When present, this is the first bound value, so it must be added before
                        // the period parameters to line up with its placeholder.
                        sb.Append(" AND DAYSSAL.Mode_Pay = ? ");
                        mCmd1.Parameters.Add("@mode", OleDbType.VarChar).Value = objReportFilters.payMode;
                    }
                }

                // The standard condition is appended as text and gets no reference to mCmd1.
                sb.Append(SpinePayFilters.BuildStdCondition(objStandardFilters, objSpineUserIdentity, "empinfo"));

                #region Payslip Type Condition
                // Arrears takes precedence when both flags are set, giving SupType 'A' rather than
                // 'S'. Type 1 filters on paidin, while types 2 and 3 filter on mnth_year.
                if (objReportFilters.GetSupplementaryPayslipData || objReportFilters.GetArrearsPayslipData)
                {
                    string supType = "S";
                    if (objReportFilters.GetArrearsPayslipData)
                    {
                        supType = "A";
                    }
                    if (objReportFilters.PayslipType == 1)//Month Wise
                    {
                        sb.Append(" AND (DAYSSAL.paidin >= ? AND DAYSSAL.paidin <= ? AND DAYSSAL.SupType = '");
                        sb.Append(supType);
                        sb.Append("' ) ");
                    }
                    else if (objReportFilters.PayslipType == 2) //Paid in Wise
                    {
                        sb.Append(" AND (DAYSSAL.mnth_year >= ? AND DAYSSAL.mnth_year <= ? AND DAYSSAL.SupType = '");
                        sb.Append(supType);
                        sb.Append("' ) ");
                    }
                    else if (objReportFilters.PayslipType == 3) //Program Wise
                    {
                        sb.Append(" AND (DAYSSAL.mnth_year >= ? AND DAYSSAL.mnth_year <= ? AND DAYSSAL.SupType = '");
                        sb.Append(supType);
                        sb.Append("' ) ");
                    }
                    // Fills the two '?' placeholders of the period range chosen above, from first
                    // to last.
                    mCmd1.Parameters.Add("@paidin1", OleDbType.Integer).Value = objReportFilters.fromMnth_year;
                    mCmd1.Parameters.Add("@paidin2", OleDbType.Integer).Value = objReportFilters.toMnth_year;
                }
                else if (objReportFilters.PayslipType == 0) //Salary 
                {
                    // Regular salary keeps only rows whose SupType and SupSuBType are both 'P'.
                    // The final else branch checks only SupType = 'P'.
                    string cond = " (DAYSSAL.SupType = 'P' AND DAYSSAL.SupSuBType = 'P') ";
                    sb.Append(" AND (DaysSal.paidin >= ? AND DaysSal.paidin <= ? AND ("+ cond +") ) ");
                    mCmd1.Parameters.Add("@frmMnth_year", OleDbType.Integer).Value = objReportFilters.fromMnth_year;
                    mCmd1.Parameters.Add("@toMnth_year", OleDbType.Integer).Value = objReportFilters.toMnth_year;
                }
                else
                {
                    sb.Append(" AND (DaysSal.paidIn >= ? AND DaysSal.paidIn <= ? AND DAYSSAL.SupType = 'P') ");
                    mCmd1.Parameters.Add("@frmMnth_year", OleDbType.Integer).Value = objReportFilters.fromMnth_year;
                    mCmd1.Parameters.Add("@toMnth_year", OleDbType.Integer).Value = objReportFilters.toMnth_year;
                }
                #endregion

                #region Batch
                // Added after the period values because its placeholder comes after the period
                // clause.
                if (objReportFilters.BatchId > 0)
                {
                    sb.Append(" AND DAYSSAL.BatchId = ? ");
                    mCmd1.Parameters.Add("@BatchId", OleDbType.Integer).Value = objReportFilters.BatchId;
                }
                #endregion

                // Captured here so the notes query shares exactly the same placeholders as the
                // parameters bound so far.
                filterBy = sb.ToString();

                #region Freeze/ UnFreeze 
                // Skipped for empty input or "All". Single quotes are doubled before the value
                // goes into the SQL. The condition is also stored on the caller's StandardFilters
                // object.
                if (!string.IsNullOrEmpty(objReportFilters.EmpFreeze_UnFreeze) && objReportFilters.EmpFreeze_UnFreeze!="All")
                {
                    objStandardFilters.ExtraFilterCond = " AND empinfo.Freeze='" + objReportFilters.EmpFreeze_UnFreeze.Replace("'", "''") + "'";
                    sb.Append(objStandardFilters.ExtraFilterCond);
                }
                #endregion


                // Needed because the yearly select uses Min and Max. The grouped columns are
                // exactly the non-aggregated ones in the select list.
                if (objReportFilters.GetYearlyPayslip)
                {
                    sb.Append(" Group by empinfo.emp_code, empinfo.emp_t_code, empinfo.emp_name, empinfo.email, empinfo.AltEmailID ");
                }

                sb.Append(" order by empinfo.emp_name ");
                mCmd1.CommandText = sb.ToString();
 
                // The reader is disposed when the following if block ends.
                using (DbDataReader dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters))
                if (dr != null)
                {
                    // With no rows the list stays null, so callers cannot tell an empty result
                    // from an error by the return value alone.
                    if (dr.HasRows)
                    {
                        PaySlipLst = new List<PaySlipFilter>();

                        // Loaded once before the loop and searched in memory for each row.
                        List<Atten1_Notes> lstNotes = GetAtten1_NotesListForPaySlip(objReportFilters, filterBy, mCmd1.Parameters);
                        while (dr.Read())
                        {
                            objPaySlipFilter = new PaySlipFilter();
                            // Convert.ToInt32 throws on a DBNull code, which sends control to the
                            // catch. Convert.ToString turns DBNull text columns into "".
                            objPaySlipFilter.EmpCode = Convert.ToInt32(dr["emp_code"]);
                            objPaySlipFilter.EmpTCode = Convert.ToString(dr["emp_t_code"]);
                            objPaySlipFilter.EmpName = Convert.ToString(dr["emp_name"]);
                            objPaySlipFilter.Email = Convert.ToString(dr["Email"]);
                            objPaySlipFilter.AltEmailID = Convert.ToString(dr["AltEmailID"]);
                            if (objReportFilters.GetYearlyPayslip)
                            {
                                // Yearly rows carry a range instead of a single month. If an
                                // employee's paidin values are 3, 7 and 5, the range is 3 to 7.
                                objPaySlipFilter.MnthYr = 0;
                                objPaySlipFilter.FrmMnthYr = Convert.ToInt32(dr["frmMnth_year"]);
                                objPaySlipFilter.ToMnthYr = Convert.ToInt32(dr["toMnth_year"]);
                            }
                            else
                            {
                                // Reads the same column that the select chose for each type. A
                                // supplementary or arrears type outside 1 to 3 leaves MnthYr
                                // unset.
                                if (objReportFilters.GetSupplementaryPayslipData || objReportFilters.GetArrearsPayslipData)
                                {
                                    if (objReportFilters.PayslipType == 1)
                                    {
                                        objPaySlipFilter.MnthYr = Convert.ToInt32(dr["paidin"]);
                                    }
                                    else if (objReportFilters.PayslipType == 2)
                                    {
                                        objPaySlipFilter.MnthYr = Convert.ToInt32(dr["mnth_year"]);
                                    }
                                    else if (objReportFilters.PayslipType == 3)
                                    {
                                        objPaySlipFilter.MnthYr = Convert.ToInt32(dr["mnth_year"]);
                                    }
                                }
                                else if (objReportFilters.PayslipType == 0)
                                {
                                   objPaySlipFilter.MnthYr = Convert.ToInt32(dr["paidin"]);
                                }
                                else
                                {
                                    objPaySlipFilter.MnthYr = Convert.ToInt32(dr["paidin"]);
                                }
                            }
                            #region Note
                            if (lstNotes != null)
                            {
                                // Matches on month and employee. The freshly created note object
                                // is replaced at once by this lookup result, which is null when
                                // nothing matches. Yearly rows look up month 0.
                                Atten1_Notes objNotes = lstNotes.Where(x => x.mnth_year == objPaySlipFilter.MnthYr && x.emp_code == objPaySlipFilter.EmpCode).FirstOrDefault();
                                objPaySlipFilter.objAtten1_Notes = new Atten1_Notes();
                                objPaySlipFilter.objAtten1_Notes = objNotes;
                            }
                            #endregion
                            PaySlipLst.Add(objPaySlipFilter);
                        }
                    }
                }
                return PaySlipLst;
            }
            catch (Exception ex)
            {
                // The exception message goes back through errMsg and the full exception is logged.
                errMsg = ex.Message;
                System.Type t = System.Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Error while fetching Employee list for Payslip", ex, t, SylaTec.ExceptionHandler.ExceptionType.Critical);
                return null;
            }
            #endregion 
        }

        /// <summary>
        /// Preview variant that adds an optional employee-code list and a current-employee
        /// condition. It checks only the supplementary flag, not arrears. It marks every row as
        /// unprocessed and attaches no notes.
        /// </summary>
        public List<PaySlipFilter> GetSalariedEmployeesListforPreview(ReportFilters objReportFilters,
             StandardFilters objStandardFilters, SpineUserIdentity objSpineUserIdentity,List<int> emplst, bool isDeleteListFill, ref string errMsg)
        {
            #region
            try
            {
                List<PaySlipFilter> PaySlipLst = null;
                PaySlipFilter objPaySlipFilter = null;

                #region Getting the Connection Object and Creating Command Object
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                #endregion Getting the Connection Object and Creating Command Object
                mCmd1.Parameters.Clear();

                sb = new StringBuilder();
                sb.Append(" select distinct empinfo.emp_code, empinfo.emp_t_code, empinfo.emp_name, ");

                // Non-yearly rows select only the period column that the loop reads for the
                // payslip type.
                if (!objReportFilters.GetYearlyPayslip)
                {
                    sb.Append(objReportFilters.GetSupplementaryPayslipData && (objReportFilters.PayslipType == 2 || objReportFilters.PayslipType == 3) ? " DaysSal.mnth_year " : " DaysSal.paidin ");
                }
                else
                {
                    // Yearly preview aggregates mnth_year, whereas the main list aggregates
                    // paidin.
                    sb.Append(" Min(DaysSal.mnth_year) AS frmMnth_year, Max(DaysSal.mnth_year) AS toMnth_year ");
                }

                sb.Append(" from empinfo inner join DaysSal ");
                sb.Append(" on empinfo.emp_code = dayssal.emp_code ");
                if (isDeleteListFill)
                {
                    sb.Append(" INNER JOIN month ");
                    sb.Append(" ON DaysSal.mnth = month.mnth AND DaysSal.year = month.year ");
                    sb.Append(" WHERE month.lock_st = 'N' ");
                }
                else
                {
                    sb.Append(" WHERE 1=1 ");
                }
                // A null list applies no restriction; otherwise the integer codes are joined into
                // an IN list inside the SQL text.
                if (emplst != null)
                {
                    sb.Append(" AND empinfo.emp_code IN(");
                    sb.Append(CsharpHelper.ConvertToCommaSeperatedString(emplst));
                    sb.Append(") ");
                }

                sb.Append(SpinePayFilters.BuildStdCondition(objStandardFilters, objSpineUserIdentity, "empinfo"));


                // Converts the period to the first day of fromMnth_year and the last day of
                // toMnth_year. It receives mCmd1 by reference and is appended before the period
                // clause, so any values it binds must come before the period parameters.
                sb.Append(SpinePayFilters.BuildCurrentEmpCond(ref mCmd1, CommonFunctions.GetStartDateOfMonth(objReportFilters.fromMnth_year), CommonFunctions.GetLastDateOfMonth(objReportFilters.toMnth_year), SpinePayFilters.GetEmpSettleType(objStandardFilters.EmployeeStatus), "", false, false));

                #region Payslip Type Condition
                // Supplementary preview always filters SupType 'S'. The batch filter applies only
                // to type 3 with a positive BatchId.
                if (objReportFilters.GetSupplementaryPayslipData)
                {
                    if (objReportFilters.PayslipType == 1)//Month Wise
                    {
                        sb.Append(" AND (DAYSSAL.paidin >= ? AND DAYSSAL.paidin <= ? AND DAYSSAL.SupType = 'S') ");
                    }
                    else if (objReportFilters.PayslipType == 2) //Paid in Wise
                    {
                        sb.Append(" AND (DAYSSAL.mnth_year >= ? AND DAYSSAL.mnth_year <= ? AND DAYSSAL.SupType = 'S') ");
                    }
                    else if (objReportFilters.PayslipType == 3) //Program Wise
                    {
                        sb.Append(" AND (DAYSSAL.mnth_year >= ? AND DAYSSAL.mnth_year <= ? AND DAYSSAL.SupType = 'S'  ) ");
                        
                    }
                    mCmd1.Parameters.Add("@paidin1", OleDbType.Integer).Value = objReportFilters.fromMnth_year;
                    mCmd1.Parameters.Add("@paidin2", OleDbType.Integer).Value = objReportFilters.toMnth_year;
                    #region Batch
                    if (objReportFilters.PayslipType == 3 && objReportFilters.BatchId > 0)
                    {
                        sb.Append(" AND DAYSSAL.BatchId = ? ");
                        mCmd1.Parameters.Add("@BatchId", OleDbType.Integer).Value = objReportFilters.BatchId;
                    }
                    #endregion
                }
                else
                {
                    // Without the supplementary flag there is no SupType filter, so rows of every
                    // SupType within the paidin range match.
                    sb.Append(" AND DaysSal.paidIn >= ? AND DaysSal.paidIn <= ? ");
                    mCmd1.Parameters.Add("@frmMnth_year", OleDbType.Integer).Value = objReportFilters.fromMnth_year;
                    mCmd1.Parameters.Add("@toMnth_year", OleDbType.Integer).Value = objReportFilters.toMnth_year;
                }
                #endregion

                // Required by the Min and Max in the yearly select list.
                if (objReportFilters.GetYearlyPayslip)
                {
                    sb.Append(" Group by empinfo.emp_code, empinfo.emp_t_code, empinfo.emp_name ");
                }

                sb.Append(" order by empinfo.emp_name ");
                mCmd1.CommandText = sb.ToString();

                using (DbDataReader dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters))
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        PaySlipLst = new List<PaySlipFilter>();
                        while (dr.Read())
                        {
                            objPaySlipFilter = new PaySlipFilter();
                            objPaySlipFilter.EmpCode = Convert.ToInt32(dr["emp_code"]);
                            objPaySlipFilter.EmpName = Convert.ToString(dr["emp_name"]);
                            objPaySlipFilter.EmpTCode = Convert.ToString(dr["emp_t_code"]);
                            if (objReportFilters.GetYearlyPayslip)
                            {
                                objPaySlipFilter.MnthYr = 0;
                                objPaySlipFilter.FrmMnthYr = Convert.ToInt32(dr["frmMnth_year"]);
                                objPaySlipFilter.ToMnthYr = Convert.ToInt32(dr["toMnth_year"]);
                            }
                            else
                            {
                                if (objReportFilters.GetSupplementaryPayslipData)
                                {
                                    if (objReportFilters.PayslipType == 1)
                                    {
                                        objPaySlipFilter.MnthYr = Convert.ToInt32(dr["paidin"]);
                                    }
                                    else if (objReportFilters.PayslipType == 2)
                                    {
                                        objPaySlipFilter.MnthYr = Convert.ToInt32(dr["mnth_year"]);
                                    }
                                    else if (objReportFilters.PayslipType == 3)
                                    {
                                        objPaySlipFilter.MnthYr = Convert.ToInt32(dr["mnth_year"]);
                                    }
                                }
                                else
                                {
                                    objPaySlipFilter.MnthYr = Convert.ToInt32(dr["paidin"]);
                                }
                            }
                            // Each preview row starts as "N".
                            objPaySlipFilter.isProcessed = "N";
                            PaySlipLst.Add(objPaySlipFilter);
                        }
                    }
                }
                // Null when the query returned no rows.
                return PaySlipLst;
            }
            catch (Exception ex)
            {
                // Same handling as the main list: the message goes to errMsg, the error is logged
                // as Critical and the method returns null.
                errMsg = ex.Message;
                System.Type t = System.Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Error while fetching Employee list for Preview Payslip", ex, t, SylaTec.ExceptionHandler.ExceptionType.Critical);
                return null;
            }
            #endregion
        }

        #endregion SalaryData


    }
}
