/*
 * Loads the employees to be paid in a salary run by joining the employee master (empinfo) with a
 * per-employee table named by the caller and with grade, branch, department and other lookup
 * tables, then maps each row into a SalaryProcessEmployeeListView. The main
 * SalaryProcessEmployeeList builds the SQL text in the class-level builder sb, binds positional
 * parameters on the class-level command mCmd1, runs it through objDB and reads the results with
 * the class-level reader dr. The other three public query methods only fill in arguments and call
 * it. Because mCmd1, sb and dr are shared by every method of the class, each call resets them
 * before use and closes dr in finally. Failures are logged through ExceptionHandler and come back
 * to the caller as null.
 */
using Microsoft.VisualBasic;
using PelriZa;
using PelriZa.Interface;
using SpineDBHelper;
using SpinePayCommon.BO;
using DraroTro.BO;
using SylaTec;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.OleDb;
using System.Linq;

namespace DaldeNix.DAL
{
    public partial class SalaryProcessDB
    {
        #region Salary Process query
        /// <summary>
        /// Builds and runs the employee query and returns one view object per result row. It
        /// returns an empty list when nothing matches or the reader is null, and null on any
        /// exception. tabName names the joined per-employee table. BasedOnActual takes the grade,
        /// branch, department, designation, division, unit, group and category ids from that table
        /// instead of from empinfo.
        /// </summary>
        public List<DraroTro.BO.Salary.ListView.SalaryProcessEmployeeListView> SalaryProcessEmployeeList(DraroTro.BO.StandardFilters objStandardFilters, int mnth_year, int emp_code, string tabName = "atten_basket", bool BasedOnActual = false)
        {
            try
            {
                // tabName is written into the SQL text, so it must contain only letters, digits,
                // underscores, dots and square brackets. For example "atten_basket" or
                // "[dbo].[atten_basket]" passes, while "atten basket" fails on the space. This
                // throw is inside the try, so the caller gets a logged error and a null result,
                // not an ArgumentException.
                if (tabName == null || !System.Text.RegularExpressions.Regex.IsMatch(tabName, @"^[A-Za-z0-9_\.\[\]]+$"))
                    throw new ArgumentException("Invalid table name.", "tabName");
                DBCommon.GetCommand(ref mCmd1);
                List<DraroTro.BO.Salary.ListView.SalaryProcessEmployeeListView> SalaryProcessEmployeeList = new List<DraroTro.BO.Salary.ListView.SalaryProcessEmployeeListView>();
                sb = new System.Text.StringBuilder();
                // empTabNameNew is the table that supplies the organisational ids, both in the
                // SELECT list and in the lookup joins below.
                string empTabNameNew = "empinfo";
                if (BasedOnActual)
                {
                    empTabNameNew = tabName;
                }
                sb.Append(" SELECT");
                // These id columns are qualified with empTabNameNew because empinfo and tabName
                // may both have them. esic_flag is qualified with empinfo because empbranch also
                // has one, which is read separately under the alias BrEsic.
                sb.Append(" empinfo.emp_code,empinfo.emp_name," + empTabNameNew + ".gradeId,BrFlagVal,");
                sb.Append(" ColCodeFlagVal, SalStructFlagVal,");
                sb.Append(" GrFlagVal,DeptFlagVal,DesigFlagVal,");
                sb.Append(" DivFlagVal,GroupFlagVal,CateFlagVal,");
                sb.Append(" UnitFlagVal,STAFlagVal,pf_flag,");
                sb.Append(" empinfo.esic_flag,lab_flag,mnth_year,");
                sb.Append(" month_daily,basic,new_basic,");
                sb.Append(" tot_day,day_present,wkly_off,");
                sb.Append(" sk_leave,OthLeave,priv_increm,");
                sb.Append(" cas_increm,paid_holiday,mnth,");
                sb.Append(" year,compen_leave_enjoy,hr_rate,");
                sb.Append(" do_birth,do_join,do_left,");
                sb.Append(" do_resign,date_cm,do_resignOffer,");
                sb.Append(" PF_joindt,ProbDate,groupjoindt,");
                sb.Append(" sex,P_Count," + empTabNameNew + ".deptid,empinfo.divisionid,");
                sb.Append(" " + empTabNameNew + ".categoryid," + empTabNameNew + ".unitid," + empTabNameNew + ".groupid,");
                sb.Append(" empbranch.esic_flag BrEsic, " + empTabNameNew + ".branchId,");
                sb.Append(" empbranch.State_ID, empgrade.gr_basic, empinfo.NRIFlag,");
                sb.Append(" empinfo.rem_paid, empinfo.TotalTaxPayable, empinfo.TDSAmt, ");
                sb.Append(" empinfo.CessAmt, empinfo.HCessAmt, empinfo.SurchageAmt, ");
                // Each Taxregime_ column is copied into the property of the same name further
                // down. A new column must be added both here and in the row mapping.
                sb.Append(" empinfo.CompId, CurrencyMast.ConvRate, Taxregime_2021, Taxregime_2122, ");
                sb.Append(" Taxregime_2223, Taxregime_2324, Taxregime_2425, ");
                sb.Append(" Taxregime_2526, ");
                sb.Append(" Taxregime_2627 ");
                sb.Append(" from empinfo ");
                sb.Append(" inner join empuserlogin ON empinfo.emp_code = empuserlogin.emp_code ");
                // For a single employee a left outer join keeps the empinfo row even when tabName
                // has no row for that employee. For a whole list an inner join keeps only
                // employees who have a row in tabName.
                if (emp_code != 0)
                {
                    sb.Append(" left outer join ");
                    sb.Append(tabName);
                    sb.Append(" on empinfo.emp_code = ");
                    sb.Append(tabName);
                    sb.Append(".emp_code");
                }
                else
                {
                    sb.Append(" inner join ");
                    sb.Append(tabName);
                    sb.Append(" on empinfo.emp_code = ");
                    sb.Append(tabName);
                    sb.Append(".emp_code");
                }
                // Grade, branch and department are inner joins, so an employee whose id has no
                // match in those tables is dropped. The remaining lookups are left joins, which
                // keep the row and leave their columns NULL.
                sb.Append(" inner join empgrade on " + empTabNameNew + ".gradeid = empgrade.gradeid");
                sb.Append(" inner join empbranch on " + empTabNameNew + ".branchid = empbranch.branchid");
                sb.Append(" inner join empdept on " + empTabNameNew + ".deptid = empdept.deptid");
                sb.Append(" left outer join DesigMaster on " + empTabNameNew + ".desigId = DesigMaster.desigId");
                sb.Append(" left outer join DivisionMaster on " + empTabNameNew + ".divisionid = DivisionMaster.divisionid");
                sb.Append(" left outer join empunit on " + empTabNameNew + ".unitid = empunit.unitid");
                sb.Append(" left outer join empgroup on " + empTabNameNew + ".groupid = empgroup.groupid");
                sb.Append(" left outer join empcategory on " + empTabNameNew + ".categoryid = empcategory.categoryid");
                // The currency is joined through tabName, not empTabNameNew, whatever
                // BasedOnActual is. When there is no match, ConvRate is NULL and is mapped to 0
                // below.
                sb.Append(" left outer join CurrencyMast on " + tabName + ".CurrencyId = CurrencyMast.CurrencyId ");
                sb.Append(" left outer join StateMast on empbranch.State_ID = StateMast.State_ID");
                // "1=1" lets the standard filter and each later condition simply start with AND.
                sb.Append(" Where 1=1 ");
                // OleDb binds ? markers by position, so parameters left on the shared command from
                // an earlier query must be cleared before any are added.
                mCmd1.Parameters.Clear();
                // The standard filter conditions are built against the same table that supplies
                // the organisational ids.
                sb.Append(SpinePayFilters.BuildStdCondition(objStandardFilters, objSpineUserIdentity, empTabNameNew));
                if (emp_code != 0)
                {
                    // This marker comes before the mnth_year marker in the SQL, so its parameter
                    // must also be added first. The parameter names only label the values.
                    sb.Append(" AND empinfo.emp_code = ? ");
                    mCmd1.Parameters.Add("@emp_code", OleDbType.Integer).Value = emp_code;
                }
                // A mnth_year of 0 adds no month condition, so an employee can appear once for
                // each month row present in tabName.
                if (mnth_year != 0)
                {
                    sb.Append(" AND mnth_year = ? ");
                    mCmd1.Parameters.Add("@mnth_year", OleDbType.Integer).Value = mnth_year;
                }
                mCmd1.CommandText = sb.ToString();
                // The command is only a holder for the SQL text and parameters; objDB runs the
                // query from those two values.
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                // A null reader skips the mapping and leaves the list empty.
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        while (dr.Read())
                        {
                            //corresponding list is filling here
                            DraroTro.BO.Salary.ListView.SalaryProcessEmployeeListView objSalaryProcessEmployeeListView = new DraroTro.BO.Salary.ListView.SalaryProcessEmployeeListView();
                            // Most fields go through Conversion.Val(Convert.ToString(...)). A NULL
                            // column becomes "" and then 0, and text is read up to its first
                            // non-numeric character. For example "12.5" gives 12.5 and "" gives 0.
                            objSalaryProcessEmployeeListView.emp_code = Convert.ToInt32((dr["emp_code"]));
                            objSalaryProcessEmployeeListView.emp_name = Convert.ToString((dr["emp_name"]));
                            // gradeId is converted directly, without Val, so a NULL value throws,
                            // and the catch turns the whole call into null.
                            objSalaryProcessEmployeeListView.gradeId = Convert.ToInt32(dr["gradeId"]);
                            objSalaryProcessEmployeeListView.gr_basic = Conversion.Val(Convert.ToString(dr["gr_basic"]));
                            objSalaryProcessEmployeeListView.BrFlagVal = Convert.ToInt32(Conversion.Val(Convert.ToString(dr["BrFlagVal"])));
                            objSalaryProcessEmployeeListView.BrColCodeFlagVal = Convert.ToString((dr["ColCodeFlagVal"]));
                            // Convert.ToByte needs the rounded value to lie between 0 and 255. A
                            // stored 300 or -1 throws OverflowException and fails the whole list.
                            objSalaryProcessEmployeeListView.SalStructFlagVal = Convert.ToByte(Conversion.Val(Convert.ToString(dr["SalStructFlagVal"])));
                            objSalaryProcessEmployeeListView.GrFlagVal = Convert.ToInt32(Conversion.Val(Convert.ToString(dr["GrFlagVal"])));
                            objSalaryProcessEmployeeListView.DeptFlagVal = Convert.ToInt32(Conversion.Val(Convert.ToString(dr["DeptFlagVal"])));
                            objSalaryProcessEmployeeListView.DesigFlagVal = Convert.ToInt32(Conversion.Val(Convert.ToString(dr["DesigFlagVal"])));
                            objSalaryProcessEmployeeListView.DivFlagVal = Convert.ToInt32(Conversion.Val(Convert.ToString(dr["DivFlagVal"])));
                            objSalaryProcessEmployeeListView.GroupFlagVal = Convert.ToInt32(Conversion.Val(Convert.ToString(dr["GroupFlagVal"])));
                            objSalaryProcessEmployeeListView.CateFlagVal = Convert.ToInt32(Conversion.Val(Convert.ToString(dr["CateFlagVal"])));
                            objSalaryProcessEmployeeListView.UnitFlagVal = Convert.ToInt32(Conversion.Val(Convert.ToString(dr["UnitFlagVal"])));
                            objSalaryProcessEmployeeListView.STAFlagVal = Convert.ToInt32(Conversion.Val(Convert.ToString(dr["STAFlagVal"])));
                            objSalaryProcessEmployeeListView.pf_flag = Convert.ToByte(Conversion.Val(Convert.ToString(dr["pf_flag"])));
                            objSalaryProcessEmployeeListView.esic_flag = Convert.ToByte(Conversion.Val(Convert.ToString(dr["esic_flag"])));
                            objSalaryProcessEmployeeListView.lab_flag = Convert.ToByte(Conversion.Val(Convert.ToString(dr["lab_flag"])));
                            // Convert.ToInt32 on the double from Val rounds to the nearest even
                            // integer when the value is halfway, so 2.5 becomes 2 and 3.5 becomes
                            // 4.
                            objSalaryProcessEmployeeListView.mnth_year = Convert.ToInt32(Conversion.Val(Convert.ToString(dr["mnth_year"])));
                            objSalaryProcessEmployeeListView.month_daily = Convert.ToString((dr["month_daily"]));
                            objSalaryProcessEmployeeListView.basic = Conversion.Val(Convert.ToString(dr["basic"]));
                            objSalaryProcessEmployeeListView.new_basic = Conversion.Val(Convert.ToString(dr["new_basic"]));
                            objSalaryProcessEmployeeListView.tot_day = Convert.ToDouble(Conversion.Val(Convert.ToString(dr["tot_day"])));
                            objSalaryProcessEmployeeListView.day_present = Convert.ToDouble(Conversion.Val(Convert.ToString(dr["day_present"])));
                            objSalaryProcessEmployeeListView.wkly_off = Convert.ToString((dr["wkly_off"]));
                            objSalaryProcessEmployeeListView.sk_leave = Convert.ToDouble(Conversion.Val(Convert.ToString(dr["sk_leave"])));
                            objSalaryProcessEmployeeListView.OthLeave = Convert.ToDouble(Conversion.Val(Convert.ToString(dr["OthLeave"])));
                            objSalaryProcessEmployeeListView.priv_increm = Convert.ToDouble(Conversion.Val(Convert.ToString(dr["priv_increm"])));
                            objSalaryProcessEmployeeListView.cas_increm = Convert.ToDouble(Conversion.Val(Convert.ToString(dr["cas_increm"])));
                            objSalaryProcessEmployeeListView.paid_holiday = Convert.ToDouble(Conversion.Val(Convert.ToString(dr["paid_holiday"])));
                            objSalaryProcessEmployeeListView.mnth = Convert.ToInt32(Conversion.Val(Convert.ToString(dr["mnth"])));
                            objSalaryProcessEmployeeListView.year = Convert.ToInt32(Conversion.Val(Convert.ToString(dr["year"])));
                            objSalaryProcessEmployeeListView.compen_leave_enjoy = Convert.ToDouble(Conversion.Val(Convert.ToString(dr["compen_leave_enjoy"])));
                            objSalaryProcessEmployeeListView.hr_rate = Conversion.Val(Convert.ToString(dr["hr_rate"]));
                            // A NULL date is passed as a null object, which Convert.ToDateTime
                            // turns into DateTime.MinValue. Callers should test for that value,
                            // not for null.
                            objSalaryProcessEmployeeListView.do_birth = Convert.ToDateTime(dr["do_birth"] == DBNull.Value ? null : dr["do_birth"]);
                            objSalaryProcessEmployeeListView.do_join = Convert.ToDateTime(dr["do_join"] == DBNull.Value ? null : dr["do_join"]);
                            objSalaryProcessEmployeeListView.do_left = Convert.ToDateTime(dr["do_left"] == DBNull.Value ? null : dr["do_left"]);
                            objSalaryProcessEmployeeListView.do_resign = Convert.ToDateTime(dr["do_resign"] == DBNull.Value ? null : dr["do_resign"]);
                            objSalaryProcessEmployeeListView.date_cm = Convert.ToDateTime(dr["date_cm"] == DBNull.Value ? null : dr["date_cm"]);
                            objSalaryProcessEmployeeListView.do_resignOffer = Convert.ToDateTime(dr["do_resignOffer"] == DBNull.Value ? null : dr["do_resignOffer"]);
                            objSalaryProcessEmployeeListView.PF_joindt = Convert.ToDateTime(dr["PF_joindt"] == DBNull.Value ? null : dr["PF_joindt"]);
                            objSalaryProcessEmployeeListView.ProbDate = Convert.ToDateTime(dr["ProbDate"] == DBNull.Value ? null : dr["ProbDate"]);
                            objSalaryProcessEmployeeListView.groupjoindt = Convert.ToDateTime(dr["groupjoindt"] == DBNull.Value ? null : dr["groupjoindt"]);
                            objSalaryProcessEmployeeListView.sex = Convert.ToString(dr["sex"]);
                            objSalaryProcessEmployeeListView.P_Count = Convert.ToByte(Conversion.Val(Convert.ToString(dr["P_Count"])));
                            objSalaryProcessEmployeeListView.deptId = Convert.ToInt32(Conversion.Val(Convert.ToString(dr["deptid"])));
                            objSalaryProcessEmployeeListView.divisionid = Convert.ToInt32(Conversion.Val(Convert.ToString(dr["divisionid"])));
                            objSalaryProcessEmployeeListView.categoryid = Convert.ToInt32(Conversion.Val(Convert.ToString(dr["categoryid"])));
                            objSalaryProcessEmployeeListView.unitid = Convert.ToInt32(Conversion.Val(Convert.ToString(dr["unitid"])));
                            objSalaryProcessEmployeeListView.groupid = Convert.ToInt32(Conversion.Val(Convert.ToString(dr["groupid"])));
                            objSalaryProcessEmployeeListView.branchId = Convert.ToInt32(Conversion.Val(Convert.ToString(dr["branchId"])));
                            objSalaryProcessEmployeeListView.BrEsic = Convert.ToByte(Conversion.Val(Convert.ToString(dr["BrEsic"])));
                            objSalaryProcessEmployeeListView.stateId = Convert.ToInt32(Conversion.Val(Convert.ToString(dr["State_ID"])));
                            // TaxableIncome is filled from the rem_paid column; the property and
                            // column names differ.
                            objSalaryProcessEmployeeListView.TaxableIncome = Conversion.Val(Convert.ToString(dr["rem_paid"]));
                            objSalaryProcessEmployeeListView.TotalTaxPayable = Conversion.Val(Convert.ToString(dr["TotalTaxPayable"]));
                            objSalaryProcessEmployeeListView.TDSAmt = Conversion.Val(Convert.ToString(dr["TDSAmt"]));
                            objSalaryProcessEmployeeListView.CessAmt = Conversion.Val(Convert.ToString(dr["CessAmt"]));
                            objSalaryProcessEmployeeListView.HCessAmt = Conversion.Val(Convert.ToString(dr["HCessAmt"]));
                            objSalaryProcessEmployeeListView.SurchageAmt = Conversion.Val(Convert.ToString(dr["SurchageAmt"]));
                            // Only "Y" in either case sets IsNRI. A NULL or any other value gives
                            // false.
                            objSalaryProcessEmployeeListView.IsNRI = (Convert.ToString(dr["NRIFlag"]).ToUpper() == "Y") ? true : false;
                            objSalaryProcessEmployeeListView.CompId = Convert.ToInt32(Conversion.Val(Convert.ToString(dr["CompId"])));
                            objSalaryProcessEmployeeListView.ConvRate = Conversion.Val(Convert.ToString(dr["ConvRate"]));
                            objSalaryProcessEmployeeListView.Taxregime_2021 = Convert.ToByte(Conversion.Val(Convert.ToString(dr["Taxregime_2021"])));
                            objSalaryProcessEmployeeListView.Taxregime_2122 = Convert.ToByte(Conversion.Val(Convert.ToString(dr["Taxregime_2122"])));
                            objSalaryProcessEmployeeListView.Taxregime_2223 = Convert.ToByte(Conversion.Val(Convert.ToString(dr["Taxregime_2223"])));
                            objSalaryProcessEmployeeListView.Taxregime_2324 = Convert.ToByte(Conversion.Val(Convert.ToString(dr["Taxregime_2324"])));
                            objSalaryProcessEmployeeListView.Taxregime_2425 = Convert.ToByte(Conversion.Val(Convert.ToString(dr["Taxregime_2425"])));
                            objSalaryProcessEmployeeListView.Taxregime_2526 = Convert.ToByte(Conversion.Val(Convert.ToString(dr["Taxregime_2526"])));
                            objSalaryProcessEmployeeListView.Taxregime_2627 = Convert.ToByte(Conversion.Val(Convert.ToString(dr["Taxregime_2627"])));
                            SalaryProcessEmployeeList.Add(objSalaryProcessEmployeeListView);
                        }
                    }
                    // The reader is closed here on success. The finally block below closes it only
                    // if an exception left it open.
                    dr.Close();
                }
                return SalaryProcessEmployeeList;
            }
            catch (Exception ex)
            {
                // This catches database, conversion and argument errors alike, logs them, and
                // returns null rather than a partial list.
                System.Type objSystemType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch SalaryProcessEmployeeList.", ex, objSystemType, ExceptionHandler.ExceptionType.ApplicationError);
                return null;
            }
            finally
            {
                // dr is a class-level field, so it is closed here even after an exception, before
                // another method reuses it.
                if (dr != null)
                {
                    if (!dr.IsClosed) dr.Close();
                }
            }
        }

        /// <summary>
        /// Returns the row for one employee and one month, using no standard filters, the
        /// atten_basket table and empinfo ids. It returns null when no row matches. With several
        /// matching rows it returns the first one the reader yields; the query has no ORDER BY.
        /// </summary>
        public DraroTro.BO.Salary.ListView.SalaryProcessEmployeeListView SalaryProcessEmployee(int mnth_year, int emp_code)
        {
            try
            {
                // When the list call fails it returns null, and FirstOrDefault then throws on the
                // null source. The catch below logs that and returns null.
                return (SalaryProcessEmployeeList(null, mnth_year, emp_code)).FirstOrDefault();
            }
            catch (Exception ex)
            {
                System.Type objSystemType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch SalaryProcessEmployee.", ex, objSystemType, ExceptionHandler.ExceptionType.ApplicationError);
                return null;
            }
            finally
            {
                if (dr != null)
                {
                    if (!dr.IsClosed) dr.Close();
                }
            }
        }
        /// <summary>
        /// Same as the month overload but with mnth_year 0, so no month condition is applied. The
        /// first row found for the employee, from any month, is returned.
        /// </summary>
        public DraroTro.BO.Salary.ListView.SalaryProcessEmployeeListView SalaryProcessEmployee(int emp_code)
        {
            try
            {
                return (SalaryProcessEmployeeList(null, 0, emp_code)).FirstOrDefault();
            }
            catch (Exception ex)
            {
                System.Type objSystemType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch SalaryProcessEmployee.", ex, objSystemType, ExceptionHandler.ExceptionType.ApplicationError);
                return null;
            }
            finally
            {
                if (dr != null)
                {
                    if (!dr.IsClosed) dr.Close();
                }
            }
        }
        /// <summary>
        /// Lists every employee with a row in tabName for the month, subject to the standard
        /// filters. It passes emp_code 0, which selects the inner join and adds no employee
        /// condition. BasedOnActual keeps its default of false.
        /// </summary>
        public List<DraroTro.BO.Salary.ListView.SalaryProcessEmployeeListView> SalaryProcessEmployeeList(DraroTro.BO.StandardFilters objStandardFilters, int mnth_year, string tabName)
        {
            try
            {
                // Errors inside the list method already yield null there; this catch only handles
                // failures raised outside it.
                return SalaryProcessEmployeeList(objStandardFilters, mnth_year, 0, tabName);
            }
            catch (Exception ex)
            {
                System.Type objSystemType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch SalaryProcessEmployee.", ex, objSystemType, ExceptionHandler.ExceptionType.ApplicationError);
                return null;
            }
            finally
            {
                if (dr != null)
                {
                    if (!dr.IsClosed) dr.Close();
                }
            }
        }

        public bool FillSalaryStructureHistory()
        {
            bool flag = false;
            return flag;
        }
        #endregion
    }
}
