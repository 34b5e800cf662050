using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using SylaTec;
using SpinePayCommon.BO;
using DraroTro.BO;
using DraroTro.BO.EmployeeInfo;
using DraroTro.DAL;
using DraroTro.DAL.EmployeeInfo;

namespace DraroTro.BLL.EmployeeInfo
{
    /// <summary>
    /// Contains the business logic relating to the nominees of the employees.
    /// </summary>
    public class NomineeInfoManager
    {
        private const string MYNAMESPACE = "DraroTro.BLL.EmployeeInfo.NomineeInfoManager";

        private NomineeInfoDB objNomineeInfoDB = null;

        SpineUserIdentity objSpineUserIdentity = null;

        private string mCompanyCode = string.Empty;

        public NomineeInfoManager(SpineUserIdentity objSpineUserIdentity)
        {
            this.objSpineUserIdentity = objSpineUserIdentity;
            mCompanyCode = GlobalFunctions.SpineDecrypt(GlobalFunctions.getHashKey(GlobalFunctions._DOTNETCOSNT), objSpineUserIdentity.CompanyCode);
            objNomineeInfoDB = new NomineeInfoDB(mCompanyCode);
        }

        /// <summary>
        /// The nominees of the filtered employees the user may see (emp_code above 0: of that
        /// employee only). Null on error.
        /// </summary>
        public List<NomineeInfo> GetList(int emp_code, StandardFilters objStandardFilters, SpineUserIdentity objSpineUserIdentity)
        {
            try
            {
                List<NomineeInfo> lstNominee = objNomineeInfoDB.GetList(emp_code);
                if (lstNominee == null)
                {
                    return null;
                }
                // The employees the filters and the user's grade rights select; nominees of other
                // employees are left out.
                EmployeeDB objEmployeeDB = new EmployeeDB(mCompanyCode, objSpineUserIdentity);
                DataTable dtEmployee = objEmployeeDB.GetList(objStandardFilters, new Dictionary<string, string>() { { "emp_code", "empinfo" } }, 0);
                if (dtEmployee == null)
                {
                    return null;
                }
                HashSet<int> lstEmpCode = new HashSet<int>(dtEmployee.AsEnumerable().Select(x => Convert.ToInt32(x["emp_code"])));
                return lstNominee.Where(x => x.objEmployee != null && lstEmpCode.Contains(x.objEmployee.emp_code)).ToList();
            }
            catch (Exception ex)
            {
                System.Type objType = System.Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch nominee list.", ex, objType, ExceptionHandler.ExceptionType.Minor);
                return null;
            }
        }
    }
}
