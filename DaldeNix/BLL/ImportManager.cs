using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SylaTec;
using SpinePayCommon.BO;
using SpinePayCommon.BLL;

namespace DaldeNix.BLL
{
    /// <summary>
    /// Helpers of the file imports (salary data, salary structure): the sample file a user fills
    /// in and the user-log entry of an import.
    /// </summary>
    public class ImportManager
    {
        private const string MYNAMESPACE = "DaldeNix.BLL.ImportManager";
        private SpineUserIdentity objSpineUserIdentity = null;

        public ImportManager(SpineUserIdentity objSpineUserIdentity)
        {
            this.objSpineUserIdentity = objSpineUserIdentity;
        }

        /// <summary>
        /// Writes the sample import file: the field captions as the heading line, then the sample
        /// lines given, if any. The fields are tab-separated in a ".txt" file and comma-separated
        /// otherwise, as the imports read them. Returns false after a logged failure.
        /// </summary>
        public bool CreateSample(string filePath, string fileName, List<PageField> lstFields, List<string> lstSampleLines)
        {
            try
            {
                char separator = fileName.Contains(".txt") ? '\t' : ',';
                if (!Directory.Exists(filePath))
                {
                    Directory.CreateDirectory(filePath);
                }
                using (StreamWriter writer = new StreamWriter(Path.Combine(filePath, fileName)))
                {
                    writer.WriteLine(string.Join(separator.ToString(), (lstFields ?? new List<PageField>()).Select(a => a.FieldCaption)));
                    if (lstSampleLines != null)
                    {
                        foreach (string line in lstSampleLines)
                        {
                            writer.WriteLine(line);
                        }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                Type t = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot create the sample import file.", ex, t, ExceptionHandler.ExceptionType.SpineError);
                return false;
            }
        }

        /// <summary>Records an import action with its remarks under the module's name.</summary>
        public bool AddLog(UserLog.UserLogMode pAction, string remarks, string moduleText)
        {
            UserLog objUserLog = new UserLog();
            objUserLog.UserId = objSpineUserIdentity.UserId;
            objUserLog.EntryTime = DateTime.Now;
            objUserLog.ModuleId = moduleText;
            objUserLog.ActionId = (byte)pAction;
            objUserLog.Remarks = remarks;
            return new UserLogManager(objSpineUserIdentity).Save(objUserLog) == string.Empty;
        }
    }
}
