/*
 * Runs the database checks used before and around salary processing. SalaryProcessedEmployeeList
 * returns the distinct employee codes whose atten_basket rows were paid in a month that belongs to
 * a given batch. ValidateSalaryProcess loads the chosen salary month. It then runs four queries
 * over the employees picked by the standard and current-employee filters. It returns a message for
 * the last check that found rows, or an empty string. Both methods build SQL in a StringBuilder,
 * bind positional OleDb parameters on the shared mCmd1 command and execute through objDB.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.OleDb;
using System.Data.Common;
using SylaTec;
using SpineDBHelper;
using PelriZa;
using SpinePayCommon.BO;
using DraroTro.DAL;
using DraroTro.BO.Salary;

namespace DaldeNix.DAL
{
    public partial class SalaryProcessDB
    {
        #region Methods
        public List<string> SalaryProcessedEmployeeList(Int32 batchId)
        {
            try
            {
                List<string> objStrList = new List<string>();
                System.Data.DataSet ds = null;

                DBCommon.GetCommand(ref mCmd1);
                mCmd1.Parameters.Clear();

                sb = new StringBuilder();
                sb.Append(" SELECT DISTINCT atten_basket.emp_code FROM atten_basket ");
                // The join matches both employee and month, so a basket row counts only when its
                // PaidIn month equals a batchtrans month for that employee.
                sb.Append(" INNER JOIN batchtrans  ON batchtrans.emp_code = atten_basket.emp_code AND BatchTrans.mnth_year = Atten_Basket.PaidIn");
                sb.Append(" WHERE batchtrans.BatchId = ? ");
                // OleDb binds parameters by position, not by name, so this single value fills the
                // one placeholder in the WHERE clause.
                mCmd1.Parameters.Add("@BatchId", OleDbType.Integer).Value = batchId;
                mCmd1.CommandText = sb.ToString();

                ds = objDB.ExecDataSet(mCmd1.CommandText, mCmd1.Parameters);
                // A missing or empty result set leaves the list empty rather than null.
                if ((ds != null) && (ds.Tables.Count > 0))
                {
                    foreach (DataRow dRow in ds.Tables[0].Rows)
                    {
                        objStrList.Add(Convert.ToString(dRow["emp_code"]));
                    }
                }
                return objStrList;
            }
            catch (Exception ex)
            {
                Type thisType = Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Cannot fetch Already Processed Employee List.", ex, thisType, ExceptionHandler.ExceptionType.SystemException);
                // Failures are logged, and callers get the same empty list as when no employee
                // matched.
                return new List<string>();
            }
        }
        public string ValidateSalaryProcess(byte mnth, int yr, SpinePayFilters.EmpSettleType SettledEmp)
        {
            StringBuilder sb = new StringBuilder();
            string Msg = "";
            System.Data.Common.DbDataReader objDr = null;
            // BuildCurrentEmpCond below takes mCmd1 by reference and may add its own parameters.
            // The parameter collection is not cleared until the attendance check, so placeholders
            // in each query must line up with everything added so far.
            DBCommon.GetCommand(ref mCmd1);

            SalaryMonthDB objSalaryMonthDB = new SalaryMonthDB(mCompanyCode);
            // This month record supplies the DtFrom1/DtTo1 range for the employee filter and the
            // mnth_year value bound in the master-table checks.
            objSalaryMonth =objSalaryMonthDB.GetItem(mnth, yr);
            try
            {
                // EMPLOYEE PAY DETAILS
                sb.Clear();
                sb.Append(" select empinfo.emp_name,  empinfo.emp_t_code, emppay.emp_code from empinfo left join emppay ");
                sb.Append(" on empinfo.emp_code = emppay.emp_code ");
                sb.Append(" where 1=1 ");
                sb.Append(SpinePayFilters.BuildStdCondition(objStandardFilters, objSpineUserIdentity, "empinfo"));

                sb.Append(SpinePayFilters.BuildCurrentEmpCond(ref mCmd1, Convert.ToDateTime(objSalaryMonth.DtFrom1), Convert.ToDateTime(objSalaryMonth.DtTo1), SettledEmp, "", false, false));
                // With the left join, a null emppay.emp_code keeps only filtered employees who
                // have no salary-structure row.
                sb.Append(" and emppay.emp_code is null ");
                

                objDr = objDB.ExecReader(sb.ToString(), mCmd1.Parameters);

                // Only the presence of rows matters here; the name and code columns selected are
                // never read.
                if (objDr.HasRows)
                {
                    Msg = "Cannot Process as some employees does not have information in Salary structure.";
                }
                objDr.Close();

                // LEAVE MASTER
                sb.Clear();
                sb.Append(" select empinfo.emp_name,  empinfo.emp_t_code, leave_mast.emp_code from empinfo left join leave_mast ");
                sb.Append(" on empinfo.emp_code = leave_mast.emp_code ");
                sb.Append(" where 1=1 ");
                sb.Append(SpinePayFilters.BuildStdCondition(objStandardFilters, objSpineUserIdentity, "empinfo"));

                sb.Append(SpinePayFilters.BuildCurrentEmpCond(ref mCmd1, Convert.ToDateTime(objSalaryMonth.DtFrom1), Convert.ToDateTime(objSalaryMonth.DtTo1), SettledEmp, "", false, false));
                // Both placeholders receive the same mnth_year, so the test means year1 <= month
                // <= year2. For example, a row with year1=100 and year2=112 covers month 105.
                sb.Append(" and leave_mast.year1 <= ? and leave_mast.year2 >= ?  ");
                // This null test runs after the WHERE clause. That clause already references
                // leave_mast columns, so the check depends on how the left join and these
                // conditions combine.
                sb.Append(" and leave_mast.emp_code is null ");
                mCmd1.Parameters.Add("@mnth_year1", OleDbType.Integer).Value = objSalaryMonth.mnth_year;
                mCmd1.Parameters.Add("@mnth_year2", OleDbType.Integer).Value = objSalaryMonth.mnth_year;

                objDr = objDB.ExecReader(sb.ToString(), mCmd1.Parameters);

                if (objDr.HasRows)
                {
                    Msg = "Cannot Process as some employees does not have information in Leave Master.";
                }
                objDr.Close();

                // reimbursement master
                sb.Clear();
                sb.Append(" select empinfo.emp_name,  empinfo.emp_t_code, reim_mas.emp_code from empinfo left join reim_mas ");
                sb.Append(" on empinfo.emp_code = reim_mas.emp_code ");
                sb.Append(" where 1=1 ");
                sb.Append(SpinePayFilters.BuildStdCondition(objStandardFilters, objSpineUserIdentity, "empinfo"));

                sb.Append(SpinePayFilters.BuildCurrentEmpCond(ref mCmd1, Convert.ToDateTime(objSalaryMonth.DtFrom1), Convert.ToDateTime(objSalaryMonth.DtTo1), SettledEmp, "", false, false));
                sb.Append(" and reim_mas.year1 <= ? and reim_mas.year2 >= ?  ");
                sb.Append(" and reim_mas.emp_code is null ");
                mCmd1.Parameters.Add("@mnth_year1", OleDbType.Integer).Value = objSalaryMonth.mnth_year;
                mCmd1.Parameters.Add("@mnth_year2", OleDbType.Integer).Value = objSalaryMonth.mnth_year;

                objDr = objDB.ExecReader(sb.ToString(), mCmd1.Parameters);

                if (objDr.HasRows)
                {
                    Msg = "Cannot Process as some employees does not have information in reimbursement Master.";
                }
                objDr.Close();

               
                // Parameters are cleared here, so this query sees only those added by
                // BuildCurrentEmpCond and the single mnth_year below.
                mCmd1.Parameters.Clear();
                sb.Clear();
                sb.Append(" select Atten.Emp_code from Atten inner join empinfo ");
                sb.Append(" on Atten.emp_code = empinfo.emp_code  where  1=1 ");
                sb.Append(SpinePayFilters.BuildStdCondition(objStandardFilters, objSpineUserIdentity, "empinfo"));                
                sb.Append(SpinePayFilters.BuildCurrentEmpCond(ref mCmd1, Convert.ToDateTime(objSalaryMonth.DtFrom1), Convert.ToDateTime(objSalaryMonth.DtTo1), SettledEmp, "", false, false));
                // Any attendance row for the month that already carries an ESIC challan id blocks
                // processing.
                sb.Append(" and Atten.mnth_year = ?  and Atten.ESICChallanID is Not null  ");
                
                mCmd1.Parameters.Add("@mnth_year1", OleDbType.Integer).Value = objSalaryMonth.mnth_year;

                objDr = objDB.ExecReader(sb.ToString(), mCmd1.Parameters);

                if (objDr.HasRows)
                {
                    Msg = "You have generated ESIC Challan for selected month.";
                }
                objDr.Close();

                // Each check overwrites Msg, so only the last failing check is reported. If both
                // the leave master and ESIC checks find rows, only the ESIC message comes back.
                return Msg;
            }
            catch (Exception)
            {
                return "";
            }
            finally
            {
                // The reader may still be open if an exception was thrown between an ExecReader
                // call and its Close. This closes it on that path.
                if (objDr != null)
                {
                    if (!objDr.IsClosed)
                    {
                        objDr.Close();
                    }
                }
            }
        }
        #endregion
    }

}
