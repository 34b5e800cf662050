/*
 * Serves the template macros of one company: the constructor turns the signed-in user's encoded
 * company code into a company key and builds the data layer for it, and GetMacroMaster passes the
 * module and printable filter straight to that layer.
 */
using SylaTec;
using SpinePayCommon.BO;
using SpinePayCommon.DAL;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SpinePayCommon.BLL
{
    /// <summary>Contains the business logic of the template macros (MacroMaster).</summary>
    public class MacroMasterManager
    {
        private MacroMasterDB objMacroMasterDB = null;
        SpineUserIdentity objSpineUserIdentity = null;
        private string mCompanyCode = string.Empty;

        public MacroMasterManager(SpineUserIdentity objSpineUserIdentity)
        {
            this.objSpineUserIdentity = objSpineUserIdentity;
            // The identity holds the company code encoded; it must be decoded here, before the
            // next line hands it to the data layer.
            mCompanyCode = GlobalFunctions.SpineDecrypt(GlobalFunctions.getHashKey(GlobalFunctions._DOTNETCOSNT), objSpineUserIdentity.CompanyCode);
            objMacroMasterDB = new MacroMasterDB(mCompanyCode);
        }

        /// <summary>The macros of the module; with onlyPrintable only the printable ones.</summary>
        public List<MacroMaster> GetMacroMaster(string moduleName, bool onlyPrintable = false)
        {
            return objMacroMasterDB.GetMacroMaster(moduleName, onlyPrintable);
        }
    }
}
