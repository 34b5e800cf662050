using System;
using System.Collections.Generic;
using SylaTec;
using SpinePayCommon.BO;
using DraroTro.BO;
using DraroTro.BO.Leave;
using DraroTro.DAL.Leave;

namespace DraroTro.BLL.Leave
{
    /// <summary>
    /// Contains the business logic relating to the leave used (leave applications taken) of the
    /// employees.
    /// </summary>
    public class LeaveUsedManager
    {
        private const string MYNAMESPACE = "DraroTro.BLL.Leave.LeaveUsedManager";

        private LeaveUsedDB objLeaveUsedDB = null;

        SpineUserIdentity objSpineUserIdentity = null;

        private string mCompanyCode = string.Empty;

        public LeaveUsedManager(SpineUserIdentity objSpineUserIdentity)
        {
            this.objSpineUserIdentity = objSpineUserIdentity;
            mCompanyCode = GlobalFunctions.SpineDecrypt(GlobalFunctions.getHashKey(GlobalFunctions._DOTNETCOSNT), objSpineUserIdentity.CompanyCode);
            objLeaveUsedDB = new LeaveUsedDB(mCompanyCode, objSpineUserIdentity);
        }

        /// <summary>
        /// Every leave used entry. Null on error.
        /// </summary>
        public List<LeaveUsed> GetList()
        {
            try
            {
                return objLeaveUsedDB.GetList(null, 0, 0);
            }
            catch (Exception ex)
            {
                System.Type objType = System.Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch leave used list.", ex, objType, ExceptionHandler.ExceptionType.Minor);
                return null;
            }
        }

        /// <summary>
        /// The leave used entries of the month mnth_year. Null on error.
        /// </summary>
        public List<LeaveUsed> GetList(int mnth_year)
        {
            try
            {
                return objLeaveUsedDB.GetList(null, mnth_year, 0);
            }
            catch (Exception ex)
            {
                System.Type objType = System.Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch leave used list.", ex, objType, ExceptionHandler.ExceptionType.Minor);
                return null;
            }
        }

        /// <summary>
        /// The leave used entries of the filtered employees of the salary batch batchId. Null on
        /// error.
        /// </summary>
        public List<LeaveUsed> GetList(StandardFilters objStandardFilters, int batchId)
        {
            try
            {
                return objLeaveUsedDB.GetList(objStandardFilters, 0, batchId);
            }
            catch (Exception ex)
            {
                System.Type objType = System.Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch leave used list.", ex, objType, ExceptionHandler.ExceptionType.Minor);
                return null;
            }
        }
    }
}
