using System;
using System.Collections.Generic;
using SylaTec;
using SpinePayCommon.BO;
using DraroTro.BO;
using DraroTro.DAL;

namespace DraroTro.BLL
{
    /// <summary>
    /// Contains the business logic relating to the grade master.
    /// </summary>
    public class GradeManager
    {
        private const string MYNAMESPACE = "DraroTro.BLL.GradeManager";

        private GradeDB objGradeDB = null;

        SpineUserIdentity objSpineUserIdentity = null;
        int retVal = 0;

        private string mCompanyCode = string.Empty;

        public GradeManager(SpineUserIdentity objSpineUserIdentity)
        {
            this.objSpineUserIdentity = objSpineUserIdentity;
            mCompanyCode = GlobalFunctions.SpineDecrypt(GlobalFunctions.getHashKey(GlobalFunctions._DOTNETCOSNT), objSpineUserIdentity.CompanyCode);
            objGradeDB = new GradeDB(mCompanyCode, objSpineUserIdentity);
        }

        /// <summary>
        /// For callers that work on a given connection string and database type instead of the
        /// signed-in company.
        /// </summary>
        public GradeManager(string provider, SpineUserIdentity objSpineUserIdentity, int dbType)
        {
            this.objSpineUserIdentity = objSpineUserIdentity;
            objGradeDB = new GradeDB(provider, objSpineUserIdentity, dbType);
        }

        /// <summary>
        /// Every grade. Null on error.
        /// </summary>
        public List<Grade> GetList()
        {
            try
            {
                return objGradeDB.GetList();
            }
            catch (Exception ex)
            {
                System.Type objType = System.Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch grade list.", ex, objType, ExceptionHandler.ExceptionType.Minor);
                return null;
            }
        }

        /// <summary>
        /// The grades whose ids are in lstGradeId. Null on error.
        /// </summary>
        public List<Grade> GetList(List<int> lstGradeId)
        {
            try
            {
                return objGradeDB.GetList(lstGradeId);
            }
            catch (Exception ex)
            {
                System.Type objType = System.Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch grade list.", ex, objType, ExceptionHandler.ExceptionType.Minor);
                return null;
            }
        }

        /// <summary>
        /// One grade by its id. Null on error.
        /// </summary>
        public Grade GetItem(int GradeId)
        {
            try
            {
                return objGradeDB.GetItem(GradeId);
            }
            catch (Exception ex)
            {
                System.Type objType = System.Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch grade details.", ex, objType, ExceptionHandler.ExceptionType.Minor);
                return null;
            }
        }

        /// <summary>
        /// Saves the tally transfer names of a grade (basic and net salary ledger names). Returns
        /// an empty string on success, otherwise the save error; null on an exception.
        /// </summary>
        public string SaveGradeJVTallyTrans(Grade objGrade)
        {
            try
            {
                Dictionary<string, object> newVals = new Dictionary<string, object>();
                newVals.Add("TlyBasicName", objGrade.TlyBasicName ?? "");
                newVals.Add("TlyNetSalName", objGrade.TlyNetSalName ?? "");
                retVal = objGradeDB.Save(newVals, objGrade.GradeId);
                if (retVal >= 1)
                    return string.Empty;
                else
                    return SylaTec.Properties.Resources.SaveError;
            }
            catch (Exception ex)
            {
                System.Type objType = System.Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot save grade tally transfer names.", ex, objType, ExceptionHandler.ExceptionType.Major);
                return null;
            }
        }
    }
}
