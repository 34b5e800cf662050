/*
 * Wraps SlabMastDB so that slab master records can be saved, deleted, fetched by month and used to
 * compute a slab value, turning DB results into message strings or fallback values. Each public
 * method forwards to the single SlabMastDB built in the constructor, and any exception is logged
 * to file instead of being thrown. Save and Delete return an empty string on success and a message
 * otherwise. GetItem returns null and CalculateSlabValue returns 0 when the DB call throws.
 */
using System;
using SylaTec;
using DaldeNix.DAL;
using DraroTro.BO.Salary;

namespace DaldeNix.BLL
{
    public class SlabMastManager
    {
        private SpinePayCommon.BO.SpineUserIdentity objSpineUserIdentity;
        private const string MYNAMESPACE = "DraroTro.BLL.SlabMastManager";
        SlabMastDB objSlabMastDB = null;
        string ErrorMsg = "";
        int retVal = 0;
        /// <summary>
        /// Set only by the identity-based constructor, which decrypts the identity's CompanyCode
        /// with a key from GlobalFunctions; the provider-based constructor leaves it empty.
        /// </summary>
        string mCompanyCode = string.Empty;
        string mProvider = string.Empty;
        int dbType = 0;

        public SlabMastManager(SpinePayCommon.BO.SpineUserIdentity objSpineUserIdentity)
        {
            this.objSpineUserIdentity = objSpineUserIdentity;
            mCompanyCode = GlobalFunctions.SpineDecrypt(GlobalFunctions.getHashKey(GlobalFunctions._DOTNETCOSNT), objSpineUserIdentity.CompanyCode);
            objSlabMastDB = new SlabMastDB(mCompanyCode);
        }

        /// <summary>
        ///  constructor for direct db saving
        /// </summary>
        public SlabMastManager(string mProvider, SpinePayCommon.BO.SpineUserIdentity objSpineUserIdentity, int dbType)
        {
            this.objSpineUserIdentity = objSpineUserIdentity;
            this.mProvider = mProvider;
            this.dbType = dbType;
            // Here the DB layer is built from the provider string and dbType instead of from the
            // company code.
            objSlabMastDB = new SlabMastDB(mProvider, dbType);
        }

        public string Save(SlabMast obj)
        {
            try
            {
                retVal = objSlabMastDB.Save(obj);
                // A DB result of 1 or more counts as success and yields the empty string that
                // callers test for. ErrorMsg is never assigned in this class, so a result of 0 or
                // less returns the SaveError resource.
                if (retVal >= 1)
                {
                    return "";
                }
                else
                {
                    if (ErrorMsg == string.Empty) { return SylaTec.Properties.Resources.SaveError; }
                    else { return ErrorMsg; }
                }
            }
            catch (Exception ex)
            {
                Type MethodBase = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot save Slab master.", ex, MethodBase, ExceptionHandler.ExceptionType.ExceptionToFile);
                return "Record not saved.";
            }
        }

        public string Delete(SlabMast obj)
        {
            try
            {
                retVal = objSlabMastDB.Delete(obj);
                if (retVal >= 1)
                {
                    return "";
                }
                else
                {
                    return "Record not deleted.";
                }
            }
            catch (Exception ex)
            {
                Type MethodBase = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot delete SlabMast.", ex, MethodBase, ExceptionHandler.ExceptionType.ExceptionToFile);
                return "Record not deleted.";
            }
        }


        public SlabMast GetItem(int mnth)
        {
            SlabMast _SlabMast = null;
            try
            {
                _SlabMast = objSlabMastDB.GetItem(mnth);
                return _SlabMast;
            }
            catch (Exception ex)
            {
                Type MethodBase = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch SlabMast record.", ex, MethodBase, ExceptionHandler.ExceptionType.ExceptionToFile);
                return null;
            }
        }
        /// <summary>
        /// Calculate Slab value for given sp (EarnTotal/GrossWage), grade and state
        /// </summary>
        public double CalculateSlabValue(object sp, string colCode, int gradeId, int stateId, int mnthYear, int emp_code, string gender, byte fillWithSalStrct = 0, byte PTaxArrers = 1)
        {
            double _slabValue = 0;
            try
            {
                // Casting sp to dynamic makes the SlabMastDB overload be picked at run time from
                // the actual type of sp. If the call throws, _slabValue is still 0, so the catch
                // returns 0 after logging the employee code and column code.
                _slabValue = objSlabMastDB.CalculateSlabValue((dynamic)sp, colCode, gradeId, stateId, mnthYear, emp_code, gender, fillWithSalStrct, PTaxArrers);
                return _slabValue;
            }
            catch (Exception ex)
            {
                Type MethodBase = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog(string.Format("Cannot calculate Slab Value. of emp_code {0} for col_code {1}.", emp_code, colCode), ex, MethodBase, ExceptionHandler.ExceptionType.ExceptionToFile);
                return _slabValue;
            }
        }
    }
}
