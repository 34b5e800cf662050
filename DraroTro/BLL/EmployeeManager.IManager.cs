/*
 * Declares EmployeeManager as an IManager over Employee objects with int keys, and gives it a
 * public parameterless constructor.
 */
using System.Web.UI;
using System.Web.UI.WebControls;
using DraroTro.BLL.Enums;
using DaldeNix.DAL;
using FarPoint.Web.Spread;
using FarPoint.Web.Spread.Model;
using SpinePayCommon.BO;
using SpinePayCommon.BLL;
using System.Data.Common;


namespace DraroTro.BLL
{
    public partial class EmployeeManager:SylaTec.Interface.IManager<DraroTro.BO.Employee,int>
    {
        /// <summary>
        /// The constructor body is empty, so creating a manager sets up no state here.
        /// </summary>
        public EmployeeManager()
        {
        }
    }
}
