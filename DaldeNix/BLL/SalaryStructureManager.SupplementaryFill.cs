/*
 * Fills salary spreadsheet data in three ways. It writes group flag values into a DataTable from
 * each employee's multi-group membership. It stamps one checker action value into column 8 of
 * every spread row. It builds the supplementary tab spread for one employee and batch by gathering
 * the salary structure, grade columns, process employee, column setup and process app setup, then
 * handing them to the load and fill methods of a fresh SalaryStructureManager. The group flag and
 * supplementary methods log exceptions instead of rethrowing; the supplementary method then
 * returns false.
 */
using FarPoint.Mvc.Spread;
using FarPoint.Web.Spread;
using FarPoint.Web.Spread.Model;
using Newtonsoft.Json;
using RestSharp;
using SpinePayCommon.BLL;
using SpinePayCommon.BO;
using DraroTro.BLL;
using DraroTro.BO;
using DraroTro.BO.Salary;
using DraroTro.BO.Salary.ListView;
using DraroTro.DAL;
using SpineDBHelper;
using SpineEssData;
using SylaTec;
using DaldeNix.DAL;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using SpinePayCommon.DAL;
using System.Web;
using DraroTro.BO.Salary.Helpers;

namespace DaldeNix.BLL
{
    public partial class SalaryStructureManager
    {
        /// <summary>
        /// For each row, loads the employee by emp_code and reads, through reflection, the Employee
        /// property named by each group type's GroupName. When that group id is positive and a
        /// salary column's col_code matches the type's AttachVariable case-insensitively, the
        /// group's FlagVal goes into the DataTable column named by that column's col_name. Example:
        /// AttachVariable "GRPA", col_code "grpa", col_name "Col12" and group id 5 put group 5's
        /// FlagVal into Col12.
        /// </summary>
        private void SetGroupFlagValue(DataTable dt, List<SalaryColumn> lstColCodes)
        {
            try
            {
                // When multi-group mode is off, dt is left unchanged.
                if (SpinePayFilters.IsMultiGroup == true)
                {
                    List<MultiGroupTypeMaster> lstMultiGroupTypeMaster = objGroupMultiMastManager.GetGroupMultiTypeMast()?.Where(x => string.IsNullOrWhiteSpace(x.AttachVariable) == false)?.ToList();

                    // Skips the per-row lookups unless at least one requested column is attached
                    // to a group type.
                    bool bHasMultiGrp = lstColCodes.Any(x => lstMultiGroupTypeMaster.Select(y => y.AttachVariable.ToLower()).Contains(x.col_code.ToLower()));

                    if (dt != null && dt.Rows.Count > 0 && bHasMultiGrp == true)
                    {
                        for (int iCnt = 0; iCnt < dt.Rows.Count; iCnt++)
                        {
                            Employee obj_emp_mast = null;

                            // The emp_code column must hold int values, because Field<int> reads
                            // it that way.
                            obj_emp_mast = objEmployeeManager.GetItem(Convert.ToInt32(dt.Rows[iCnt].Field<int>("emp_code")));

                            foreach (MultiGroupTypeMaster item in lstMultiGroupTypeMaster)
                            {
                                // GroupName must name an Employee property whose value
                                // Convert.ToInt32 accepts.
                                int iGrpId = Convert.ToInt32(obj_emp_mast.GetType().GetProperty(item.GroupName).GetValue(obj_emp_mast));
                                if (iGrpId > 0)
                                {
                                    string strGroupColCode = item.AttachVariable;
                                    // The matched column's col_name, not its col_code, is the
                                    // DataTable column that gets written.
                                    string strGroupcoltype = lstColCodes.Where(x => x.col_code.ToLower() == strGroupColCode.ToLower())?.FirstOrDefault()?.col_name;
                                    if (string.IsNullOrWhiteSpace(strGroupcoltype) == false)
                                    {
                                        GroupMultiMast objGrpMultMast = objGroupMultiMastManager.GetItem(iGrpId);
                                        dt.Rows[iCnt].SetField<int>(strGroupcoltype, objGrpMultMast.FlagVal);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The error is only logged, so rows handled before the failure keep their new flag
                // values.
                Type typ = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot Set Group Flag Value.", ex, typ);
            }
        }
        /// <summary>
        /// Writes the same action string into column index 8 of each row of the active sheet and
        /// returns true. Exceptions reach the caller.
        /// </summary>
        public bool fillActionDropdownSpread(FarPoint.Mvc.Spread.FpSpread FpSpreadAllEmployees, string CheckerActionDropdown)
        {
            try
            {
                if (FpSpreadAllEmployees.Rows.Count > 0)
                {
                    for (int i = 0; i < FpSpreadAllEmployees.Rows.Count; i++)
                    {
                        FpSpreadAllEmployees.ActiveSheetView.Cells[i, 8].Value = CheckerActionDropdown;
                    }
                }
                return true;
            }
            catch (Exception err)
            {
                throw err;
            }
        }
        ///<summary>SupplimentarySpreadFill
        /// used to fill the supplimentary tab spreadsheet.
        /// </summary>
        /// <param name="FpSpread1"></param>
        /// <param name="emp_code"></param>
        /// <param name="batchId"></param>
        /// <returns> returns boolean to indicate the result</returns>
        public bool SupplimentarySpreadFill(dynamic FpSpread1,  string emp_code, string batchId)
        {
            try
            {
                bool supplimentaryTable = false;

                // The loading and filling run on this new CurrentMonth manager, not on the current
                // instance.
                SalaryStructureManager salaryStructureManager = new SalaryStructureManager(DraroTro.BO.Salary.SalaryStructure.SalaryPayType.CurrentMonth, objSpineUserIdentity);
                SalaryColumnManager salaryColumnManager = new SalaryColumnManager(objSpineUserIdentity);
                SalaryProcessManager SalaryProcessmanager = new SalaryProcessManager(objSpineUserIdentity);
                ColumnSetupManager columnSetupManager = new ColumnSetupManager(objSpineUserIdentity);
                AppSetUpManager appsetupmanager = new AppSetUpManager(objSpineUserIdentity);
                EmployeeManager employeeManager = new EmployeeManager(objSpineUserIdentity);
                BatchMastManager objBatchMastManager = new BatchMastManager(objSpineUserIdentity);

                List<SpinePayCommon.BO.ColumnSetup> columnSetupsList = null;
                SingleSelection proto_selection = new SingleSelection();
                SuplimenSetup suplimenSetup = new SuplimenSetup();
                Dictionary<string, object> maintainAfterPostBackResult = null;


                // Uses the first salary structure for this employee and batch. A non-numeric
                // emp_code or batchId throws in Convert.ToInt32, which the catch logs before
                // returning false.
                DraroTro.BO.Salary.SalaryStructure salaryStructure = salaryStructureManager.
                      GetList(null, Convert.ToInt32(emp_code), 0, 0, Convert.ToInt32(batchId), true).FirstOrDefault();


                // The spread's columns come from the grade of that salary structure.
                List<SalaryColumn> supplimentaryColums = salaryColumnManager.GetList(salaryStructure.objGrade.GradeId);
                DraroTro.BO.Salary.ListView.SalaryProcessEmployeeListView salaryProcessEmployee =
                SalaryProcessmanager.SalaryProcessEmployee(Convert.ToInt32(emp_code));
                columnSetupsList = columnSetupManager.GetList(false);
                List<AppSetUp> appSetUp = appsetupmanager.GetList("Process", false);
                // TDSRateBased is true only when the CalTDSArrears setup value is exactly "1".
                suplimenSetup.TDSRateBased = AppSetUpManager.GetSetupValue(appSetUp, "CalTDSArrears") == "1" ? true : false;

                // The spread layout is loaded first, then postback state is restored, then data is
                // filled.
                salaryStructureManager.suplimenSpreadLoad(FpSpread1);

                if (supplimentaryColums == null)
                {
                    supplimentaryTable = false;
                }

                // maintainAfterPostBackResult is passed by ref, and this method does not read it
                // afterwards.
                salaryStructureManager.MaintianSalaryStructureAfterPostback(FpSpread1, ref maintainAfterPostBackResult);

                // The method's return value is whatever SuplimenSpreadFill returns, called with
                // bIsSalaryStructure set to false.
                supplimentaryTable = salaryStructureManager.SuplimenSpreadFill(FpSpread1, supplimentaryColums, salaryProcessEmployee,
                    salaryStructure, columnSetupsList, appSetUp, suplimenSetup, bIsSalaryStructure: false);


                return supplimentaryTable;
            }
            catch (Exception err)
            {
                Type typ = Type.GetType(MYNAMESPACE);
                // A failure anywhere in the chain is logged with the MYNAMESPACE type, and the
                // caller gets false.
                ExceptionHandler.ExceptionLog("Failed to fill Supplimentary Edit Spreadsheet : ", err, typ);
                return false;
            }

        }
    }
}
