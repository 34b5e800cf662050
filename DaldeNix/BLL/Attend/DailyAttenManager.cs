using SylaTec;
using SpinePayCommon.BO;
using DraroTro.BO;
using DraroTro.BO.Attend;
using DaldeNix.DAL.Attend;
using System;
using System.Collections.Generic;

namespace DaldeNix.BLL.Attend
{
    /// <summary>
    /// Reads the daily attendance rows (one per employee and day) for the report writer.
    /// </summary>
    public class DailyAttenManager
    {
        private SpineUserIdentity objSpineUserIdentity;
        private const string MYNAMESPACE = "DaldeNix.BLL.Attend.DailyAttenManager";
        DailyAttenDB objDailyAttenDB = null;
        String mCompanyCode = string.Empty;

        public DailyAttenManager(SpineUserIdentity objSpineUserIdentity)
        {
            this.objSpineUserIdentity = objSpineUserIdentity;
            mCompanyCode = GlobalFunctions.SpineDecrypt(GlobalFunctions.getHashKey(GlobalFunctions._DOTNETCOSNT), objSpineUserIdentity.CompanyCode);
            objDailyAttenDB = new DailyAttenDB(mCompanyCode, objSpineUserIdentity);
        }

        /// <summary>
        /// Daily attendance of the filtered employees between the two dates; null after a logged
        /// failure.
        /// </summary>
        public List<DailyAtten> GetList(StandardFilters objStandardFilters, DateTime fromDate, DateTime toDate)
        {
            try
            {
                return objDailyAttenDB.GetList(objStandardFilters, fromDate, toDate);
            }
            catch (Exception ex)
            {
                Type t = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch DailyAtten list.", ex, t, ExceptionHandler.ExceptionType.SpineError);
                return null;
            }
        }

        /// <summary>
        /// Daily attendance of one employee between the two dates; null after a logged failure.
        /// </summary>
        public List<DailyAtten> GetList(int emp_code, DateTime fromDate, DateTime toDate)
        {
            try
            {
                return objDailyAttenDB.GetList(emp_code, fromDate, toDate);
            }
            catch (Exception ex)
            {
                Type t = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch DailyAtten list.", ex, t, ExceptionHandler.ExceptionType.SpineError);
                return null;
            }
        }
    }
}
