using SylaTec;
using SpinePayCommon.BO;
using SpinePayCommon.BO.Helpers;
using SpinePayCommon.DAL;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SpinePayCommon.BLL
{
    /// <summary>
    /// Contains the business logic of the application settings (AppSetUp), the document
    /// templates and the shifts.
    /// </summary>
    public class AppSetUpManager
    {
        private const string MYNAMESPACE = "SpinePayCommon.BLL.AppSetUpManager";

        private AppSetUpDB objAppSetUpDB = null;
        SpineUserIdentity objSpineUserIdentity = null;
        private string mCompanyCode = string.Empty;

        public AppSetUpManager(SpineUserIdentity objSpineUserIdentity)
        {
            this.objSpineUserIdentity = objSpineUserIdentity;
            mCompanyCode = GlobalFunctions.SpineDecrypt(GlobalFunctions.getHashKey(GlobalFunctions._DOTNETCOSNT), objSpineUserIdentity.CompanyCode);
            objAppSetUpDB = new AppSetUpDB(mCompanyCode);
        }

        /// <summary>
        /// The data layer is built from the caller's (encoded) connection string and database
        /// type; the company code stays empty.
        /// </summary>
        public AppSetUpManager(string provider, SpineUserIdentity objSpineUserIdentity, int dbType)
        {
            this.objSpineUserIdentity = objSpineUserIdentity;
            objAppSetUpDB = new AppSetUpDB(provider, dbType);
        }

        /// <summary>The value of the setting setupType in the list, or null when it is not there.</summary>
        public static string GetSetupValue(List<AppSetUp> lstAppSetUp, string setupType)
        {
            return AppSetUpDB.GetSetupValue(lstAppSetUp, setupType);
        }

        /// <summary>The setting setupType of the module, or null when there is none.</summary>
        public AppSetUp GetItem(string module, string setupType)
        {
            return objAppSetUpDB.GetItem(module, setupType);
        }

        /// <summary>The settings of the module; with onlyActive only those the settings pages show.</summary>
        public List<AppSetUp> GetList(string module, bool onlyActive = false)
        {
            return objAppSetUpDB.GetList(module, onlyActive);
        }

        /// <summary>The settings of the modules; with onlyActive only those the settings pages show.</summary>
        public List<AppSetUp> GetList(List<string> modules, bool onlyActive = false)
        {
            return objAppSetUpDB.GetList(modules, onlyActive);
        }

        /// <summary>
        /// Saves the values of the settings of one module (forModule is taken for settings that
        /// do not name their module). Returns an empty string on success, else the error.
        /// </summary>
        public string Save(List<AppSetUp> lstAppSetUp, string forModule)
        {
            foreach (AppSetUp obj in lstAppSetUp)
            {
                if (string.IsNullOrEmpty(obj.DisplayValue))
                {
                    obj.DisplayValue = forModule;
                }
            }
            return SaveSetup(lstAppSetUp, forModule);
        }

        /// <summary>
        /// Saves the values of settings of the modules lstForModule; each setting names its
        /// module. Returns an empty string on success, else the error.
        /// </summary>
        public string Save(List<AppSetUp> lstAppSetUp, List<string> lstForModule)
        {
            return SaveSetup(lstAppSetUp, string.Join(", ", lstForModule));
        }

        private string SaveSetup(List<AppSetUp> lstAppSetUp, string moduleText)
        {
            try
            {
                if (objAppSetUpDB.Save(lstAppSetUp) < 0)
                {
                    return string.Format(SylaTec.Properties.Resources.SaveError, moduleText);
                }
                return string.Empty;
            }
            catch (Exception ex)
            {
                Type type = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot save application setup.", ex, type, ExceptionHandler.ExceptionType.BLL);
                return string.Format(SylaTec.Properties.Resources.SaveError, moduleText);
            }
        }

        /// <summary>Trims the values of a master's name column and turns runs of spaces into one.</summary>
        public void RemoveExtraSpace(string tableName, string columnName)
        {
            objAppSetUpDB.RemoveExtraSpace(tableName, columnName);
        }

        /// <summary>
        /// Sets which fields must be filled. The project group field (GroupId) is only set when
        /// the licence has multiple groups. Returns an empty string on success, else the error.
        /// </summary>
        public string SetIsMandatory(List<PageField> lstPageField, bool multiGroup)
        {
            List<PageField> lstToSave = lstPageField.Where(x => multiGroup || !string.Equals(x.FieldName, "GroupId", StringComparison.OrdinalIgnoreCase)).ToList();
            if (new PageFieldDB(mCompanyCode).SetIsMandatory(lstToSave) < 0)
            {
                return string.Format(SylaTec.Properties.Resources.SaveError, "mandatory fields");
            }
            return string.Empty;
        }

        /// <summary>The template of the module (with templateName, that template); null when there is none.</summary>
        public TemplateMaster GetItemTemplateMaster(TemplateModules module, string templateName = "")
        {
            return objAppSetUpDB.GetItemTemplateMaster(module.ToString(), templateName);
        }

        /// <summary>The shifts.</summary>
        public List<Shifts> GetShiftList()
        {
            return objAppSetUpDB.GetShiftList();
        }
    }
}
