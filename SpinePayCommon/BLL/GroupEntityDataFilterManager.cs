using SpinePayCommon.BO;
using System;
using System.Linq;

namespace SpinePayCommon.BLL
{
    /// <summary>
    /// Checks a record against the data filter of the signed-in user: the grades the user may see
    /// (SpineUserIdentity.GradeAllowList, the same list SpinePayFilters.GetGradeFilter applies to
    /// queries). A user without such a list sees everything.
    /// </summary>
    public static class GroupEntityDataFilterManager
    {
        /// <summary>
        /// True when the employee lies within the user's data filter (or the user has none);
        /// otherwise false with the message in errMsg.
        /// </summary>
        public static bool ValidateGRBR_All(SpineUserIdentity objSpineUserIdentity, DraroTro.BO.Employee objEmployee, ref string errMsg)
        {
            if (objEmployee == null)
            {
                errMsg = "Employee not found.";
                return false;
            }
            if (objSpineUserIdentity == null || string.IsNullOrWhiteSpace(objSpineUserIdentity.GradeAllowList))
            {
                return true;
            }
            if (objSpineUserIdentity.GradeAllowList.Split(',').Select(x => x.Trim()).Contains(Convert.ToString(objEmployee.GradeId)))
            {
                return true;
            }
            errMsg = "Unauthorized access: the employee's grade is outside your data filter.";
            return false;
        }
    }
}
