/*
 * Fetches employee data for reports. The constructor decrypts the signed-in user's company code
 * and builds the report data-access object for that company. GetDataForReport passes the chosen
 * fields and filters straight to that object. Any exception is logged as minor and turned into a
 * null result instead of being rethrown.
 */
using System;
using System.Collections.Generic;
using SylaTec;
using SpinePayCommon.BO;
using DraroTro.BO;
using DraroTro.DAL;

namespace DraroTro.BLL
{
    /// <summary>
    /// Contains the business logic relating to employee data for reports.
    /// </summary>
    public class EmployeeReportWriterManager
    {
        private const string MYNAMESPACE = "DraroTro.BLL.EmployeeReportWriterManager";

        private EmployeeReportWriterDB objEmployeeReportWriterDB = null;

        SpineUserIdentity objSpineUserIdentity = null;

        private string mCompanyCode = string.Empty;

        public EmployeeReportWriterManager(SpineUserIdentity objSpineUserIdentity)
        {
            this.objSpineUserIdentity = objSpineUserIdentity;
            // The identity carries the company code encrypted, so it is decrypted with the shared
            // hash key before the data layer is built for that company.
            mCompanyCode = GlobalFunctions.SpineDecrypt(GlobalFunctions.getHashKey(GlobalFunctions._DOTNETCOSNT), objSpineUserIdentity.CompanyCode);
            objEmployeeReportWriterDB = new EmployeeReportWriterDB(mCompanyCode, objSpineUserIdentity);
        }

        /// <summary>
        /// The employee fields and filters chosen in objFilterAndFields as a table. Null on error.
        /// </summary>
        public System.Data.DataTable GetDataForReport(FilterAndFields objFilterAndFields)
        {
            try
            {
                return objEmployeeReportWriterDB.GetDataForReport(objFilterAndFields);
            }
            catch (Exception ex)
            {
                System.Type objType = System.Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch employee data for report.", ex, objType, ExceptionHandler.ExceptionType.Minor);
                // Callers must check for null, because an error is not rethrown.
                return null;
            }
        }
    }
}
