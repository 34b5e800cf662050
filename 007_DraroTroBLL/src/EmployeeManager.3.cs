using System.Web.UI;
using System.Web.UI.WebControls;
using DraroTro.BLL.Enums;
using DaldeNix.DAL;
using DraroTro.DAL.OldConstant;
using SpinePayCommon.BLL.ManagerClass;
using FarPoint.Web.Spread;
using FarPoint.Web.Spread.Model;
using SpinePayCommon.BO;
using SpinePayCommon.BLL;
using SpinePayCommon.Enums;
using SpinePayCommon.DAL.ManagerClass;
using System.Data.Common;
using DraroTro.DAL.ManagerClass;


namespace DraroTro.BLL
{
    /// <summary>
    /// Implements the shared manager interface for Employee records, with int as the key type given
    /// to that interface.
    /// </summary>
    public class EmployeeManager:SylaTec.Interface.IManager<DraroTro.BO.Employee,int>
    {
        /// <summary>
        /// Sets no state, so an instance is usable straight after construction.
        /// </summary>
        public EmployeeManager()
        {
        }
    }
}
