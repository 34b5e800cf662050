/*
 * Serves the department list: the constructor works out the company code from the signed-in
 * identity's CompanyCode and builds a DepartmentDB from that code and the identity itself, and
 * GetList passes that DB's result straight through.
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
    /// Contains the business logic relating to the department master.
    /// </summary>
    public class DepartmentManager
    {
        /// <summary>
        /// Kept equal to the class's full name, it gives Type.GetType the type recorded with each
        /// logged error.
        /// </summary>
        private const string MYNAMESPACE = "DraroTro.BLL.DepartmentManager";

        private DepartmentDB objDepartmentDB = null;

        SpineUserIdentity objSpineUserIdentity = null;

        private string mCompanyCode = string.Empty;

        public DepartmentManager(SpineUserIdentity objSpineUserIdentity)
        {
            this.objSpineUserIdentity = objSpineUserIdentity;
            mCompanyCode = GlobalFunctions.SpineDecrypt(GlobalFunctions.getHashKey(GlobalFunctions._DOTNETCOSNT), objSpineUserIdentity.CompanyCode);
            objDepartmentDB = new DepartmentDB(mCompanyCode, objSpineUserIdentity);
        }

        /// <summary>
        /// Every department. Null on error.
        /// </summary>
        public List<Department> GetList()
        {
            try
            {
                return objDepartmentDB.GetList();
            }
            catch (Exception ex)
            {
                System.Type objType = System.Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch department list.", ex, objType, ExceptionHandler.ExceptionType.Minor);
                // Failures are logged as Minor and swallowed, so callers must tell a null result
                // apart from an empty list.
                return null;
            }
        }
    }
}
