using System;
using System.Data;
using System.Linq;
using SylaTec;
using SpinePayCommon.BO;
using DraroTro.BO;
using DaldeNix.DAL.ReportWriter;

namespace DaldeNix.BLL
{
    public partial class JVManager
    {
        /// <summary>
        /// Report-writer rows of the filtered employees for the JV, one per employee, with the
        /// fields of objFilterAndFields and a RefDoc column (the employee's unit, the business
        /// area of the JV line). Employees whose net (netColumn) is 0 are left out unless
        /// considerZeroSal. The heads in deductionColumns are posted per employee elsewhere, so
        /// they are not in the rows returned. Null after a logged failure.
        /// </summary>
        public DataTable GetData(StandardFilters objStandardFilters, FilterAndFields objFilterAndFields, string netColumn, bool considerZeroSal, string[] deductionColumns)
        {
            try
            {
                string errMsg = string.Empty;
                objFilterAndFields.Filters = objStandardFilters;
                DataTable dt = new ReportWriterDB(mCompanyCode).GetReportWriterData(objFilterAndFields, objSpineUserIdentity, ref errMsg, false, false);
                if (dt == null)
                {
                    return null;
                }

                if (!considerZeroSal && dt.Columns.Contains(netColumn))
                {
                    foreach (DataRow dr in dt.AsEnumerable().Where(x => Microsoft.VisualBasic.Conversion.Val(Convert.ToString(x[netColumn])) == 0).ToList())
                    {
                        dt.Rows.Remove(dr);
                    }
                }
                if (deductionColumns != null)
                {
                    foreach (string col in deductionColumns.Where(x => dt.Columns.Contains(x)))
                    {
                        dt.Columns.Remove(col);
                    }
                }
                if (!dt.Columns.Contains("RefDoc"))
                {
                    dt.Columns.Add(new DataColumn("RefDoc", typeof(string)));
                }
                foreach (DataRow dr in dt.Rows)
                {
                    dr["RefDoc"] = dt.Columns.Contains("UnitName") ? Convert.ToString(dr["UnitName"]) : "";
                }
                return dt;
            }
            catch (Exception ex)
            {
                ExceptionHandler.ExceptionLog("Can not fetch JV employee data.", ex, Type.GetType(MYNAMESPACE), ExceptionHandler.ExceptionType.User);
                return null;
            }
        }
    }
}
