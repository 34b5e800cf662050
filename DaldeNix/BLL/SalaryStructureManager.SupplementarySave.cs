/*
 * Saves a supplementary salary structure edited in a spreadsheet grid, and fetches list data
 * through a database layer picked by a flag. suplimenStructureSpreadFill loads the saved structure
 * for one employee and batch, copies grid values onto it, stores it through a supplementary-pay
 * SalaryStructureDB and writes a user log on success or failure. The class also checks whether an
 * employee matches the signed-in user's mapping and holds a private type grouping salary columns
 * by grade.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using DraroTro.BO.Salary;

using SpinePayCommon.BO;
using SpinePayCommon.DAL;

using DaldeNix.DAL;
using DraroTro.BO;
using SylaTec;
using FarPoint.Mvc.Spread;
using FarPoint.Mvc.Export;
using Microsoft.VisualBasic;
using FarPoint.Web.Spread;
using SpinePayCommon.BLL;
using DraroTro.BLL;

using DraroTro.DAL;
using RestSharp;
using Newtonsoft.Json;

namespace DaldeNix.BLL
{
    public partial class SalaryStructureManager
    {

        /// <summary>
        /// Returns the save result on success, or -1 if any step inside the try throws.
        /// </summary>
        public int suplimenStructureSpreadFill(FarPoint.Mvc.Spread.FpSpread FpSpread1, int emp_code, int batchId, double? basic, ref string errorMsg)
        {
            EmployeeManager objEMPMngr = new EmployeeManager(objSpineUserIdentity);
            BatchMastManager objBatchMngr = new BatchMastManager(objSpineUserIdentity);
            objAppSetUpDB = new AppSetUpDB(mCompanyCode);
            UserLog objLog = new UserLog();
            // The employee and batch are looked up before the try, so their codes can go into
            // either log message.
            Employee objemp = objEMPMngr.GetItem(emp_code);
            BatchMast objBatch = objBatchMngr.GetItem(System.Convert.ToInt32(Conversion.Val(batchId.ToString())), (byte)1);
            int functionReturnValue = 0;
            try
            {
                // Takes the first stored structure for this employee and batch; if none exists,
                // the next line throws, and the catch logs a failure and returns -1.
                SalaryStructure objSalStruct = GetList(null, Convert.ToInt32(emp_code), 0, 0, batchId, true, "", 0).FirstOrDefault();
                // A null basic becomes an empty string, which Conversion.Val reads as 0.
                objSalStruct.new_basic = Convert.ToDouble(Conversion.Val(basic.ToString()));

                // Each row holds three tag/value pairs in columns 0-5. A cell tag names a
                // property, and the value beside it is written there. For example, a column 0 tag
                // naming a property with 1500 in column 1 sets that property to 1500. Tags that
                // match no property are skipped by the null check.
                for (int rCnt = 0; rCnt <= FpSpread1.Rows.Count - 1; rCnt++)
                {
                    objSalStruct.GetType().GetProperty(SpreadFunctions.GetCellTag(FpSpread1, rCnt, 0))?.SetValue(objSalStruct, SpreadFunctions.GetCellValue<double>(FpSpread1, rCnt, 1));
                    objSalStruct.GetType().GetProperty(SpreadFunctions.GetCellTag(FpSpread1, rCnt, 2))?.SetValue(objSalStruct, SpreadFunctions.GetCellValue<double>(FpSpread1, rCnt, 3));
                    objSalStruct.GetType().GetProperty(SpreadFunctions.GetCellTag(FpSpread1, rCnt, 4))?.SetValue(objSalStruct, SpreadFunctions.GetCellValue<double>(FpSpread1, rCnt, 5));
                }
                objSalaryStructureDB = new SalaryStructureDB(SalaryStructure.SalaryPayType.PAY_SUPPLIMEN, objSpineUserIdentity);
                objSalStruct.DDDate = DateTime.Now;
                functionReturnValue = objSalaryStructureDB.SaveSuplimen(objSalStruct);
                // Only a positive save result writes the success log; zero or a negative result is
                // returned without logging.
                if (functionReturnValue > 0)
                {
                    objLog.ModuleId = "Supplementary Edit";
                    objLog.ActionId = 2;
                    // Both month names come from the saved structure: mnth_year for the period and
                    // PaidIn for the month of adjustment.
                    objLog.Remarks = objLog.ModuleId + " : successfully edited record for Employee Code : " + objemp.emp_t_code + " , Batch Code : " + objBatch.BatchCode + " , For Month Year : " + CommonFunctions.GetMonthYearName(objSalStruct.mnth_year, "MMM") + " & Adjust In Month Year : " + CommonFunctions.GetMonthYearName(Convert.ToInt32((objSalStruct.PaidIn)), "MMM");
                    this.AddLog(objLog);
                }
                return functionReturnValue;
            }
            catch (Exception ex)
            {
                objLog.ModuleId = "Supplementary Edit";
                objLog.ActionId = 2;
                objLog.Remarks = objLog.ModuleId + " : failed to edit record for Employee Code : " + objemp.emp_t_code + " & Batch Code : " + objBatch.BatchCode;
                this.AddLog(objLog);
                return -1;
            }
        }
        /// <summary>
        /// Returns DataTable for List/Grid
        /// </summary>
        /// <param name="objFilterAndFields">FilterAndFields Object</param>
        /// <returns></returns>
        public DataTable GetList(FilterAndFields objFilterAndFields)
        {
            try
            {
                // The flag picks the constructor that also takes the provider and database type.
                if (genrateSalaryStructforHRMS)
                {
                    this.objSalaryStructureDB = new SalaryStructureDB(provider, this.objSalaryPayType, this.objSpineUserIdentity, dbType);
                }
                else
                {
                    this.objSalaryStructureDB = new SalaryStructureDB(this.objSalaryPayType, this.objSpineUserIdentity);
                }

                return this.objSalaryStructureDB.GetList(objFilterAndFields);
            }
            catch (Exception ex)
            {
                System.Type objType = System.Type.GetType(MYNAMESPACE);
                // Reports the error as ExceptionWithExit; the null return only matters if the
                // handler returns control.
                ExceptionHandler.ExceptionLog("Cannot fetch list.", ex, objType, ExceptionHandler.ExceptionType.ExceptionWithExit);
                return null;
            }

        }

        #region user-auth functions

        private bool IsAuthorizedEmployeeAllowed(Employee x)
        {

            // True only when the employee's code equals the map id of the current user identity.
            return (x.emp_code == objSpineUserIdentity.UserMapId);
        }


        #endregion


        #region Private Structures

        /// <summary>
        /// Groups a grade's salary columns under a column type.
        /// </summary>
        private class GradeWiseSalaryColumn
        {
            public int GradeId { get; set; }
            public string ColType { get; set; }
            public List<DraroTro.BO.Salary.SalaryColumn> lstSalColumns { get; set; }
        }

        #endregion

    }
}
