/*
 * Reads the log of letters mailed to one employee. The constructor builds a LetterMailLogDB for
 * the decrypted company code, and GetList passes the employee code to it, turning any exception
 * into a logged Minor error and a null result.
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
    /// Contains the business logic relating to the log of letters mailed to employees.
    /// </summary>
    public class LetterMailLogManager
    {
        private const string MYNAMESPACE = "DraroTro.BLL.LetterMailLogManager";

        private LetterMailLogDB objLetterMailLogDB = null;

        SpineUserIdentity objSpineUserIdentity = null;

        private string mCompanyCode = string.Empty;

        public LetterMailLogManager(SpineUserIdentity objSpineUserIdentity)
        {
            this.objSpineUserIdentity = objSpineUserIdentity;
            // The identity holds the company code encrypted. It is run through SpineDecrypt with
            // the key from getHashKey, and only the result is handed to the DB class. A null
            // identity throws here.
            mCompanyCode = GlobalFunctions.SpineDecrypt(GlobalFunctions.getHashKey(GlobalFunctions._DOTNETCOSNT), objSpineUserIdentity.CompanyCode);
            objLetterMailLogDB = new LetterMailLogDB(mCompanyCode);
        }

        /// <summary>
        /// The letters mailed to one employee. Null on error.
        /// </summary>
        public List<LetterMailLog> GetList(int emp_code)
        {
            try
            {
                return objLetterMailLogDB.GetList(emp_code);
            }
            catch (Exception ex)
            {
                // Looks up the type by its full name so the log records this class. MYNAMESPACE
                // must stay equal to the class's namespace and name.
                System.Type objType = System.Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch letter mail log.", ex, objType, ExceptionHandler.ExceptionType.Minor);
                // A null result signals failure, so callers must check for null before iterating.
                return null;
            }
        }
    }
}
