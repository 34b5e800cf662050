using System;
using System.Collections.Generic;
using SylaTec;
using SpinePayCommon.BO;
using DraroTro.DAL;

namespace DraroTro.BLL
{
    /// <summary>
    /// Contains the business logic relating to the masters of the HRMS (holiday calendars, attendance, expense and other groups) offered in the settings.
    /// </summary>
    public class HRMSInfoManager
    {
        private const string MYNAMESPACE = "DraroTro.BLL.HRMSInfoManager";

        private HRMSInfoDB objHRMSInfoDB = null;

        SpineUserIdentity objSpineUserIdentity = null;

        private string mCompanyCode = string.Empty;

        public HRMSInfoManager(SpineUserIdentity objSpineUserIdentity)
        {
            this.objSpineUserIdentity = objSpineUserIdentity;
            mCompanyCode = GlobalFunctions.SpineDecrypt(GlobalFunctions.getHashKey(GlobalFunctions._DOTNETCOSNT), objSpineUserIdentity.CompanyCode);
            objHRMSInfoDB = new HRMSInfoDB(mCompanyCode);
        }

        /// <summary>
        /// The HRMS holiday calendars as value (ItemVal) and name (ItemText). Null on error.
        /// </summary>
        public List<SpinePayCommon.BO.EntityConstant> GetHolidayCalendar()
        {
            try
            {
                return objHRMSInfoDB.GetHolidayCalendar();
            }
            catch (Exception ex)
            {
                System.Type objType = System.Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch HRMS holiday calendars.", ex, objType, ExceptionHandler.ExceptionType.Minor);
                return null;
            }
        }

        /// <summary>
        /// The HRMS attendance groups as value (ItemVal) and name (ItemText). Null on error.
        /// </summary>
        public List<SpinePayCommon.BO.EntityConstant> GetAttendanceGroup()
        {
            try
            {
                return objHRMSInfoDB.GetAttendanceGroup();
            }
            catch (Exception ex)
            {
                System.Type objType = System.Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch HRMS attendance groups.", ex, objType, ExceptionHandler.ExceptionType.Minor);
                return null;
            }
        }

        /// <summary>
        /// The HRMS expense groups as value (ItemVal) and name (ItemText). Null on error.
        /// </summary>
        public List<SpinePayCommon.BO.EntityConstant> GetExpenseGroup()
        {
            try
            {
                return objHRMSInfoDB.GetExpenseGroup();
            }
            catch (Exception ex)
            {
                System.Type objType = System.Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch HRMS expense groups.", ex, objType, ExceptionHandler.ExceptionType.Minor);
                return null;
            }
        }

        /// <summary>
        /// The HRMS performance (PMS) categories as value (ItemVal) and name (ItemText). Null on error.
        /// </summary>
        public List<SpinePayCommon.BO.EntityConstant> GetPMSCategory()
        {
            try
            {
                return objHRMSInfoDB.GetPMSCategory();
            }
            catch (Exception ex)
            {
                System.Type objType = System.Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch HRMS performance (PMS) categories.", ex, objType, ExceptionHandler.ExceptionType.Minor);
                return null;
            }
        }

        /// <summary>
        /// The HRMS travel request groups as value (ItemVal) and name (ItemText). Null on error.
        /// </summary>
        public List<SpinePayCommon.BO.EntityConstant> GetTravelRequestGroup()
        {
            try
            {
                return objHRMSInfoDB.GetTravelRequestGroup();
            }
            catch (Exception ex)
            {
                System.Type objType = System.Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch HRMS travel request groups.", ex, objType, ExceptionHandler.ExceptionType.Minor);
                return null;
            }
        }

        /// <summary>
        /// The HRMS request desk groups as value (ItemVal) and name (ItemText). Null on error.
        /// </summary>
        public List<SpinePayCommon.BO.EntityConstant> GetRequestDeskGroup()
        {
            try
            {
                return objHRMSInfoDB.GetRequestDeskGroup();
            }
            catch (Exception ex)
            {
                System.Type objType = System.Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch HRMS request desk groups.", ex, objType, ExceptionHandler.ExceptionType.Minor);
                return null;
            }
        }

        /// <summary>
        /// The HRMS teams as value (ItemVal) and name (ItemText). Null on error.
        /// </summary>
        public List<SpinePayCommon.BO.EntityConstant> GetTeamMast()
        {
            try
            {
                return objHRMSInfoDB.GetTeamMast();
            }
            catch (Exception ex)
            {
                System.Type objType = System.Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch HRMS teams.", ex, objType, ExceptionHandler.ExceptionType.Minor);
                return null;
            }
        }

        /// <summary>
        /// The HRMS discussion groups as value (ItemVal) and name (ItemText). Null on error.
        /// </summary>
        public List<SpinePayCommon.BO.EntityConstant> GetDiscussionGroup()
        {
            try
            {
                return objHRMSInfoDB.GetDiscussionGroup();
            }
            catch (Exception ex)
            {
                System.Type objType = System.Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch HRMS discussion groups.", ex, objType, ExceptionHandler.ExceptionType.Minor);
                return null;
            }
        }

        /// <summary>
        /// The HRMS training groups as value (ItemVal) and name (ItemText). Null on error.
        /// </summary>
        public List<SpinePayCommon.BO.EntityConstant> GetTrainingGroup()
        {
            try
            {
                return objHRMSInfoDB.GetTrainingGroup();
            }
            catch (Exception ex)
            {
                System.Type objType = System.Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch HRMS training groups.", ex, objType, ExceptionHandler.ExceptionType.Minor);
                return null;
            }
        }
    }
}
