using SylaTec;
using DaldeNix.DAL;
using DraroTro.BO.Salary;
using System;
using System.Collections.Generic;

namespace DaldeNix.BLL
{
    public partial class SalaryStructureManager
    {
        #region "Public Method"

        /// <summary>
        /// Save
        /// </summary>
        /// <param name="objSalaryStructure"></param>
        public int Save(SalaryStructure objSalaryStructure)
        {
            try
            {
                return objSalaryStructureDB.Save(objSalaryStructure);
            }
            catch (Exception oExp)
            {
               
                // The failure is logged with the type named by MYNAMESPACE, and -1 is returned so
                // callers can tell a failed save from a result of the data layer.
                Type oType = Type.GetType(MYNAMESPACE);

                ExceptionHandler.ExceptionLog("Failed to save " + tabName + ".", oExp, oType, ExceptionHandler.ExceptionType.ApplicationException);
                return -1;
            }
        }

        /// <summary>
        ///Retains the data in all the unlocked (editable) fields of the spread,
        ///even though the sheet might get rebuilt (because of the spread studio bug we have to rebuild 
        ///the full sheet every time).        
        ///Note - This function needs to be called when the web page first loads up and
        ///not during the postback, because all the data in the spread is already present when the apge loads up,
        ///but during a post back, the spread fields would be empty. On Page_Load if IsPostback is false, this
        ///function should be called.
        /// </summary>
        /// <param name="dicUnlockedCellsData"></param>
        public void MaintianSalaryStructureAfterPostback(FarPoint.Mvc.Spread.FpSpread FpSpread1, ref Dictionary<string, object> dicUnlockedCellsData)
        {
            try
            {
                bool PopulateDictionary = false;

                // A null dictionary means capture mode: read the unlocked cells into a new
                // dictionary handed back through ref; a non-null one means restore mode, writing
                // its values back into the sheet.
                if (dicUnlockedCellsData == null)
                {
                    PopulateDictionary = true;
                    dicUnlockedCellsData = new Dictionary<string, object>();
                }

                for (int row = 0; row < cTotRows; row++)
                {
                    // Only columns 0 to 5 are visited, so any column from 6 on is neither captured
                    // nor restored.
                    for (int col = 0; col < 6; col++) // since last col is empty
                    {
                        if (FpSpread1.ActiveSheetView.Cells[row, col].Locked == false)
                        {
                            if (PopulateDictionary)
                            {
                                // Keys are "row|col", e.g. row 3, column 2 gives "3|2". Add throws
                                // on a duplicate key, which cannot arise from a single pass over
                                // distinct cells.
                                dicUnlockedCellsData.Add(String.Format("{0}|{1}", row, col), FpSpread1.ActiveSheetView.Cells[row, col].Value);
                            }
                            else
                            {
                                object oValue = null;
                                dicUnlockedCellsData.TryGetValue(String.Format("{0}|{1}", row, col), out oValue);
                                // A missing key or a stored null leaves the cell unchanged, so an
                                // empty captured cell never clears what is there now.
                                if (oValue != null)
                                    FpSpread1.ActiveSheetView.Cells[row, col].Value = oValue;                                
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }        
        }
        #endregion
    }
}
