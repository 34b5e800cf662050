/*
 * Keeps the per-employee rows that mark which of four block years are exempted for a column code,
 * and passes them to and from the data layer EmpLTADB. Save runs ValidateData over the whole list
 * first. ValidateData uses GetBlockYear to find the neighbouring blocks and asks
 * checkIsCarryForwardUsed about them. Save then writes each row and calls AddLog, which compares
 * the row with the stored copy that GetList fetched. GetList adds Form16 flags and reimbursement
 * amounts to the rows from the data layer. import applies Yes/No cells from an uploaded file to a
 * list held in memory, using GetList for stored values and Form16 locks. The fields ErrorMsg and
 * retVal are instance state shared by Save and ValidateData across calls on the same object.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Linq;

namespace DaldeNix.BLL.Tax
{
    public class EmpLTAManager
    {
        /// <summary>
        /// Every catch block passes this name to Type.GetType, so the exception log records this
        /// class's type. If the name cannot be resolved, Type.GetType returns null.
        /// </summary>
        public const string MYNAMESPACE = "DaldeNix.BLL.Tax.EmpLTAManager";
        /// <summary>
        /// Created by either constructor. Every read and write of stored rows in this class goes
        /// through this object.
        /// </summary>
        DaldeNix.DAL.Tax.EmpLTADB objEmpLTADB = null;
        /// <summary>
        /// Supplies the encrypted company code, the user id written into log entries, and the
        /// identity passed to the Form16, reimbursement and employee lookups.
        /// </summary>
        SpinePayCommon.BO.SpineUserIdentity objSpineUserIdentity = null;
        /// <summary>
        /// Written by ValidateData, including through the ref parameter of each SylaTec.Validate
        /// call. Save returns it when no row was saved.
        /// </summary>
        string ErrorMsg = "";
        /// <summary>
        /// Holds the return value of the most recent objEmpLTADB.Save call. Save sets it to 0
        /// before validating.
        /// </summary>
        int retVal = 0;
        /// <summary>
        /// Decrypted once per instance. GetList builds its Form16DB and ReimbursementMasterDB from
        /// this value, whichever constructor was used.
        /// </summary>
        string mCompanyCode = string.Empty;

        public static string MODULENAME = "Employee LTA Master";

        /// <summary>
        /// The company code in the identity is stored encrypted. It is decrypted here before the
        /// data layer is built, and the Form16 and reimbursement lookups in GetList reuse the same
        /// code.
        /// </summary>
        public EmpLTAManager(SpinePayCommon.BO.SpineUserIdentity objSpineUserIdentity)
        {
            this.objSpineUserIdentity = objSpineUserIdentity;
            mCompanyCode = SylaTec.GlobalFunctions.SpineDecrypt(SylaTec.GlobalFunctions.getHashKey(SylaTec.GlobalFunctions._DOTNETCOSNT), objSpineUserIdentity.CompanyCode);
            // This constructor builds the data layer from the decrypted company code alone. The
            // other constructor takes an explicit provider and database type instead.
            objEmpLTADB = new DaldeNix.DAL.Tax.EmpLTADB(mCompanyCode);
        }
        /// <summary>
        /// EmpLTA constructor with connection string
        /// </summary>
        /// <param name="provider">Connection string</param>
        /// <param name="objSpineUserIdentity">login user identity</param>
        /// <param name="dbType">database type</param>
        public EmpLTAManager(string provider, SpinePayCommon.BO.SpineUserIdentity objSpineUserIdentity, int dbType)
        {
            this.objSpineUserIdentity = objSpineUserIdentity;
            // The company code is decrypted here even though the data layer below is built from
            // provider, because GetList still needs mCompanyCode to build its Form16 and
            // reimbursement data objects.
            mCompanyCode = SylaTec.GlobalFunctions.SpineDecrypt(SylaTec.GlobalFunctions.getHashKey(SylaTec.GlobalFunctions._DOTNETCOSNT), objSpineUserIdentity.CompanyCode);
            // Here the data layer is built from the given provider and dbType, not from the
            // company code.
            objEmpLTADB = new DaldeNix.DAL.Tax.EmpLTADB(provider, dbType);
        }
        /// <summary>
        /// Validates the whole list, then saves and logs each row in turn. Returns "" on success,
        /// otherwise an error message.
        /// </summary>
        public string Save(List<DraroTro.BO.Tax.EmpLTA> objList)
        {
            try
            {
                // Resetting to 0 means a failed validation, which never calls the data layer, ends
                // in the error branch below.
                retVal = 0;
                // ValidateData returns false at the first invalid row or on any exception. In
                // either case nothing in the list is written.
                if (ValidateData(objList))
                {
                    if (retVal >= 0)
                    {
                        DraroTro.BO.Tax.EmpLTA existingObj;
                        // Rows are written in list order. Each row triggers a full GetList call,
                        // which loads the block's stored rows together with their Form16 and
                        // reimbursement data. If GetList returns null after its own exception, the
                        // Where call throws and the outer catch returns SaveError.
                        foreach (DraroTro.BO.Tax.EmpLTA obj in objList)
                        {
                            #region Add Log
                            // The stored row is read before saving, so AddLog can compare old and
                            // new flags. If no stored row matches employee, column and ExmpYear1,
                            // existingObj is null and AddLog compares against an empty row.
                            existingObj = GetList(obj)
                                .Where(x => x.objEmployee.emp_code == obj.objEmployee.emp_code && x.Col_code == obj.Col_code
                                    && x.ExmpYear1 == obj.ExmpYear1).FirstOrDefault();
                            #endregion Add Log
                            // The row is saved before its log entry is written. A return below 1
                            // stops the loop, and rows already saved stay saved.
                            retVal = objEmpLTADB.Save(obj);

                            if (retVal < 1)
                            {
                                break;
                            }
                            // The boolean from AddLog is ignored. A log entry that fails to save
                            // neither undoes the row nor changes the result of Save.
                            AddLog(SpinePayCommon.BO.UserLog.UserLogMode.Added, obj, existingObj);
                        }
                    }
                }
                // retVal holds the result of the last Save call. If validation fails, retVal is
                // still 0, and ErrorMsg carries the reason.
                if (retVal >= 1)
                {
                    return "";
                }
                else
                {
                    if (ErrorMsg == string.Empty)
                    {
                        // Used when the last data-layer save returned below 1 and no validation
                        // message was recorded.
                        return SylaTec.Properties.Resources.SaveError;
                    }
                    else
                    {
                        return ErrorMsg;
                    }
                }
            }
            catch (Exception ex)
            {
                Type MyType = Type.GetType(MYNAMESPACE);
                // Any exception, including one thrown while rows are being saved, is logged here.
                // Rows written before the exception are not rolled back by this method.
                SylaTec.ExceptionHandler.ExceptionLog("Cannot save Employee LTA master", ex, MyType, SylaTec.ExceptionHandler.ExceptionType.BLL);
                return SylaTec.Properties.Resources.SaveError;
            }
        }

        /// <summary>
        /// Stops at the first invalid row and leaves its message in ErrorMsg. Returns false on any
        /// exception.
        /// </summary>
        private bool ValidateData(List<DraroTro.BO.Tax.EmpLTA> objList)
        {
            try
            {
                // Stays true unless some row fails one of the checks below.
                bool Retval = true;
                // The four block keys from GetBlockYear are split on '-' and the first part is
                // read as the start year. The first block starting after ExmpYear4 is the
                // following block: with a block of 2018..2021 this gives "2022-2025". Every row is
                // checked against the block years of objList[0] only, so the whole list must
                // belong to one block. An empty list throws here, and the catch turns that into a
                // failed validation. If no block follows, FirstOrDefault yields a default pair
                // whose Key is null, and the carry-forward checks below are then skipped.
                string startYrToRemove = GetBlockYear().Where(x => Convert.ToInt32(x.Key.Split('-')[0]) > objList[0].ExmpYear4).FirstOrDefault().Key;
                // Gives the last block starting before ExmpYear1, which is the preceding block.
                // With ExmpYear1 = 2018 this gives "2014-2017". For the first block, 2014, nothing
                // qualifies and the key is null.
                string endYrtoRemove = GetBlockYear().Where(x => Convert.ToInt32(x.Key.Split('-')[0]) < objList[0].ExmpYear1).LastOrDefault().Key;
                // The checks run in a fixed order, and the first failure sets ErrorMsg and breaks.
                // So only one message is reported, even when several rows or several fields are
                // invalid.
                foreach (var i in objList)
                {
                    // Counts the years marked "Y", case-insensitively, out of the four in the
                    // block. Each ExemptedYearN must be non-null, or ToUpper throws and validation
                    // fails through the catch.
                    int count = 0;
                    if (i.ExemptedYear1.ToUpper() == "Y") { count += 1; }
                    if (i.ExemptedYear2.ToUpper() == "Y") { count += 1; }
                    if (i.ExemptedYear3.ToUpper() == "Y") { count += 1; }
                    if (i.ExemptedYear4.ToUpper() == "Y") { count += 1; }

                    // emp_code is checked through SylaTec.Validate.InputInteger, which writes its
                    // own message into ErrorMsg. When the code is 0, that message is replaced with
                    // the "can not blank" text.
                    if (!SylaTec.Validate.InputInteger(Convert.ToInt32(i.objEmployee.emp_code), ref ErrorMsg, true, false))
                    {
                        Retval = false;
                        ErrorMsg = "Employee " + (i.objEmployee.emp_code == 0 ? "can not blank" : ErrorMsg);
                        break;
                    }
                    else if (!SylaTec.Validate.InputInteger(Convert.ToInt32(i.ExmpYear1), ref ErrorMsg, true, false))
                    {
                        Retval = false;
                        ErrorMsg = "Block " + (i.ExmpYear1 == 0 ? "can not blank" : ErrorMsg) + " (Bolck Year 1)";
                        break;
                    }
                    else if (!SylaTec.Validate.InputInteger(Convert.ToInt32(i.ExmpYear2), ref ErrorMsg, true, false))
                    {
                        Retval = false;
                        ErrorMsg = "Block " + (i.ExmpYear2 == 0 ? "can not blank" : ErrorMsg) + " (Bolck Year 2)";
                        break;
                    }
                    else if (!SylaTec.Validate.InputInteger(Convert.ToInt32(i.ExmpYear3), ref ErrorMsg, true, false))
                    {
                        Retval = false;
                        ErrorMsg = "Block " + (i.ExmpYear3 == 0 ? "can not blank" : ErrorMsg) + " (Bolck Year 3)";
                        break;
                    }
                    else if (!SylaTec.Validate.InputInteger(Convert.ToInt32(i.ExmpYear4), ref ErrorMsg, true, false))
                    {
                        Retval = false;
                        ErrorMsg = "Block " + (i.ExmpYear4 == 0 ? "can not blank" : ErrorMsg) + " (Bolck Year 4)";
                        break;
                    }
                    else if (!SylaTec.Validate.InputString(i.objSingleSelection.Sngl_GradeID, ref ErrorMsg, true, false))
                    {
                        Retval = false;
                        ErrorMsg = "Grade " + ErrorMsg;
                        break;
                    }
                    else if (!SylaTec.Validate.InputString(i.Col_code, ref ErrorMsg, true, false))
                    {
                        Retval = false;
                        ErrorMsg = "Column Code " + ErrorMsg;
                        break;
                    }
                    else if (i.AllowCarryForward == false && count >= 3)
                    {
                        Retval = false;
                        ErrorMsg = "Maximum two years can be selected at a time.";
                        break;
                    }
                    else if (i.AllowCarryForward == true && (count > 3 || (count == 3 && i.ExemptedYear1.ToUpper() == "N")))
                    {
                        Retval = false;
                        ErrorMsg = string.Format("Maximum three years can be selected with exemption year {0} which is carry forwarded from previous year block.", i.ExmpYear1);
                        break;
                    }
                    else if ((count == 0 || count >= 2) && !string.IsNullOrWhiteSpace(startYrToRemove) && checkIsCarryForwardUsed(i.objEmployee.emp_code, startYrToRemove, i.Col_code, 3, true))
                    {
                        Retval = false;
                        ErrorMsg = "Carry Forward Year already utilized in next year block " + startYrToRemove + " for employee: " + i.objEmployee.emp_name + " - " + i.objEmployee.emp_t_code + ".";
                        break;
                    }
                    else if (count == 3 && !string.IsNullOrWhiteSpace(endYrtoRemove) && checkIsCarryForwardUsed(i.objEmployee.emp_code, endYrtoRemove, i.Col_code, 2, true))
                    {
                        Retval = false;
                        ErrorMsg = "Maximum two years can be selected at a time.";
                        break;
                    }
                    else if (count == 3 && !string.IsNullOrWhiteSpace(endYrtoRemove) && checkIsCarryForwardUsed(i.objEmployee.emp_code, endYrtoRemove, i.Col_code, 0, false))
                    {
                        Retval = false;
                        ErrorMsg = "Maximum two years can be selected at a time.";
                        break;
                    }
                }

                return Retval;
            }
            catch (Exception ex)
            {
                Type MyType = Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Validation failed for Employee LTA master.", ex, MyType, SylaTec.ExceptionHandler.ExceptionType.BLL);
                // This fixed text begins with a space, and Save returns it unchanged as the error
                // message.
                ErrorMsg = " failed to validate!";
                return false;
            }
        }

        /// <summary>
        /// Loads the block's rows and marks the years that already have a Form16 for the employee.
        /// It also fills Amount1..4 with the first reimbursed SupportingAmt for each year. Returns
        /// null on any exception.
        /// </summary>
        public List<DraroTro.BO.Tax.EmpLTA> GetList(DraroTro.BO.Tax.EmpLTA objEmpLTA)
        {
            try
            {
                // The preceding block key is passed to the data layer, as in ValidateData. It is
                // null when the block is the first one.
                string endYrtoRemove = GetBlockYear().Where(x => Convert.ToInt32(x.Key.Split('-')[0]) < objEmpLTA.ExmpYear1).LastOrDefault().Key;
                // The data layer receives the requesting row, the user identity and the preceding
                // block key, which may be null.
                var data = objEmpLTADB.GetList(objEmpLTA, objSpineUserIdentity, endYrtoRemove);

                #region Warn if Emp Form 16 is already created for selected Exemp. Year Blocks

                // A null result from the data layer is returned as is, without Form16 or
                // reimbursement lookups.
                if (data != null)
                {
                    List<DraroTro.BO.Tax.EmpLTA> newData = new List<DraroTro.BO.Tax.EmpLTA>();
                    DaldeNix.DAL.Tax.Form16DB objForm16DB = new DaldeNix.DAL.Tax.Form16DB(mCompanyCode, objSpineUserIdentity);
                    DraroTro.DAL.Reim.ReimbursementMasterDB objReimDB = new DraroTro.DAL.Reim.ReimbursementMasterDB(mCompanyCode, objSpineUserIdentity);
                    // These are the four years of the requested row, not of each returned row. The
                    // Form16 fetch below is limited to these years.
                    List<int> yrRange = new List<int>();
                    yrRange.Add(objEmpLTA.ExmpYear1);
                    yrRange.Add(objEmpLTA.ExmpYear2);
                    yrRange.Add(objEmpLTA.ExmpYear3);
                    yrRange.Add(objEmpLTA.ExmpYear4);

                    // Reimbursement rows are fetched once for the span ExmpYear1 to ExmpYear4 and
                    // the requested column code, and are then matched per employee and per year in
                    // memory.
                    List<DraroTro.BO.Reim.ReimbursementMaster> reimData = objReimDB.GetList(objEmpLTA.ExmpYear1, objEmpLTA.ExmpYear4, objEmpLTA.Col_code, true);
                    // Form16 rows are fetched once for all four block years. The per-employee
                    // matching then happens in memory.
                    List<DraroTro.BO.Tax.Form16> form16Data = objForm16DB.GetList(null, DateTime.MinValue, DateTime.MinValue, yrRange);

                    // Reused for each of the four Form16 checks on every row, and overwritten
                    // before each test.
                    string hasValue = string.Empty;
                    // Each row object is changed in place, so the flags and amounts set here are
                    // also visible through data.
                    foreach (var objEmpLta in data)
                    {
                        // Form16 Data
                        if (form16Data != null)
                        {
                            // ForYear is selected and a missing match gives 0, so only a nonzero
                            // year sets the flag. The same test is used for all four years.
                            hasValue = form16Data.Where(x => x.emp_code == objEmpLta.objEmployee.emp_code).Where(y => y.ForYear == objEmpLta.ExmpYear1).Select(z => z.ForYear).FirstOrDefault().ToString();
                            // For example, if employee 101 has a Form16 for 2019 and the row's
                            // ExmpYear1 is 2019, hasValue is "2019" and IsForm16ExistFY1 becomes
                            // true. The flags are only ever set to true here, never cleared.
                            if (Convert.ToString(hasValue ?? "").Trim() != string.Empty && Convert.ToString(hasValue ?? "").Trim() != "0") { objEmpLta.IsForm16ExistFY1 = true; }

                            hasValue = form16Data.Where(x => x.emp_code == objEmpLta.objEmployee.emp_code).Where(y => y.ForYear == objEmpLta.ExmpYear2).Select(z => z.ForYear).FirstOrDefault().ToString();
                            if (Convert.ToString(hasValue ?? "").Trim() != string.Empty && Convert.ToString(hasValue ?? "").Trim() != "0") { objEmpLta.IsForm16ExistFY2 = true; }

                            hasValue = form16Data.Where(x => x.emp_code == objEmpLta.objEmployee.emp_code).Where(y => y.ForYear == objEmpLta.ExmpYear3).Select(z => z.ForYear).FirstOrDefault().ToString();
                            if (Convert.ToString(hasValue ?? "").Trim() != string.Empty && Convert.ToString(hasValue ?? "").Trim() != "0") { objEmpLta.IsForm16ExistFY3 = true; }

                            hasValue = form16Data.Where(x => x.emp_code == objEmpLta.objEmployee.emp_code).Where(y => y.ForYear == objEmpLta.ExmpYear4).Select(z => z.ForYear).FirstOrDefault().ToString();
                            if (Convert.ToString(hasValue ?? "").Trim() != string.Empty && Convert.ToString(hasValue ?? "").Trim() != "0") { objEmpLta.IsForm16ExistFY4 = true; }
                        }

                        // Reimbersement Data
                        if (reimData != null)
                        {
                            // Reimbursement year1 holds a month-year value. The year is taken out
                            // of it before comparing to the block year. If nothing matches, the
                            // amount is the type's default.
                            objEmpLta.Amount1 = reimData.Where(x => x.objEmployee.emp_code == objEmpLta.objEmployee.emp_code)
                                        .Where(y => SylaTec.CommonFunctions.GetYearFromMnthYear(y.year1) == objEmpLta.ExmpYear1)
                                        .Select(s => s.SupportingAmt).FirstOrDefault();

                            objEmpLta.Amount2 = reimData.Where(x => x.objEmployee.emp_code == objEmpLta.objEmployee.emp_code)
                                        .Where(y => SylaTec.CommonFunctions.GetYearFromMnthYear(y.year1) == objEmpLta.ExmpYear2)
                                        .Select(s => s.SupportingAmt).FirstOrDefault();

                            objEmpLta.Amount3 = reimData.Where(x => x.objEmployee.emp_code == objEmpLta.objEmployee.emp_code)
                                        .Where(y => SylaTec.CommonFunctions.GetYearFromMnthYear(y.year1) == objEmpLta.ExmpYear3)
                                        .Select(s => s.SupportingAmt).FirstOrDefault();

                            objEmpLta.Amount4 = reimData.Where(x => x.objEmployee.emp_code == objEmpLta.objEmployee.emp_code)
                                        .Where(y => SylaTec.CommonFunctions.GetYearFromMnthYear(y.year1) == objEmpLta.ExmpYear4)
                                        .Select(s => s.SupportingAmt).FirstOrDefault();

                            // A row is added to newData only when reimData is non-null. When
                            // reimData is null, newData stays empty and the original rows are
                            // returned, with their Form16 flags already set on the same objects.
                            newData.Add(objEmpLta);
                        }
                    }

                    // newData is never null at this point, so the choice depends only on whether
                    // any row was added.
                    data = (newData != null && newData.Count > 0) ? newData : data;
                }

                #endregion Warn if Emp Form 16 is already created for selected Exemp. Year Blocks

                // On success this is either the enriched copy list or the original list, whose
                // rows carry the same in-place changes.
                return data;
            }
            catch (Exception ex)
            {
                Type MyType = Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Cannot fetch Employee LTA list", ex, MyType, SylaTec.ExceptionHandler.ExceptionType.BLL);
                return null;
            }
        }
        /// <summary>
        /// The fixed list of four-year blocks, keyed and valued by "start-end". The key order
        /// matters, because ValidateData and GetList pick neighbouring blocks with First and Last.
        /// </summary>
        public Dictionary<string, string> GetBlockYear()
        {
            try
            {
                // Key and value are the same "start-end" text. The part before '-' must parse as
                // an integer, because callers pass it to Convert.ToInt32. Years outside 2014..2029
                // still work: with ExmpYear4 = 2029 there is no later block, and with ExmpYear1 =
                // 2030 the preceding block is "2026-2029".
                var objMyDic = new Dictionary<string, string>();
                objMyDic.Add("2014-2017", "2014-2017");
                objMyDic.Add("2018-2021", "2018-2021");
                objMyDic.Add("2022-2025", "2022-2025");
                objMyDic.Add("2026-2029", "2026-2029");
                return objMyDic;
            }
            catch (Exception ex)
            {
                Type MyType = Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Cannot fetch dictionary for Employee LTA master", ex, MyType, SylaTec.ExceptionHandler.ExceptionType.BLL);
                return null;
            }
        }

        # region AddLog

        /// <summary>
        /// Writes a log entry only when at least one of the four flags differs from oldValues. It
        /// names each changed block year as checked or unchecked. Returns true when nothing changed
        /// or when the log is saved.
        /// </summary>
        bool AddLog(SpinePayCommon.BO.UserLog.UserLogMode pAction, DraroTro.BO.Tax.EmpLTA obj, DraroTro.BO.Tax.EmpLTA oldValues)
        {
            // A new log entry is built for every call, but it is saved only when a flag changed.
            SpinePayCommon.BO.UserLog objLog = new SpinePayCommon.BO.UserLog();
            string remarksHolder = "";
            objLog.UserId = objSpineUserIdentity.UserId;
            // The entry time is the server's local time.
            objLog.EntryTime = DateTime.Now;
            objLog.ModuleId = "L.T.A Control System";
            objLog.ActionId = (byte)pAction;
            // Only the Added mode starts Remarks with the module name and the employee's display
            // code. For other modes, Remarks starts unset and the appended parts form the whole
            // text.
            if (pAction == SpinePayCommon.BO.UserLog.UserLogMode.Added)
            {
                objLog.Remarks = objLog.ModuleId + " new record added : " + "Employee code - " + obj.objEmployee.emp_t_code;
            }
            // With no stored row, the comparison is made against a newly constructed EmpLTA. Any
            // flag that differs from that object's defaults is then logged.
            if (oldValues == null) { oldValues = new DraroTro.BO.Tax.EmpLTA(); }
            if (obj.ExemptedYear1 != oldValues.ExemptedYear1 || obj.ExemptedYear2 != oldValues.ExemptedYear2 || obj.ExemptedYear3 != oldValues.ExemptedYear3 || obj.ExemptedYear4 != oldValues.ExemptedYear4)
            {
                if (obj.ExemptedYear1 != oldValues.ExemptedYear1)
                {
                    // The comparison with "Y" is case-sensitive, so a flag stored as "y" is logged
                    // as unchecked.
                    remarksHolder = obj.ExemptedYear1 == "Y" ? "checked" : "unchecked";
                    // For example, if ExmpYear2 is 2019 and its flag changed to "Y", the text ",
                    // 2019 is checked" is appended.
                    objLog.Remarks += string.Format(", {0} is {1}", obj.ExmpYear1, remarksHolder);
                }
                if (obj.ExemptedYear2 != oldValues.ExemptedYear2)
                {
                    remarksHolder = obj.ExemptedYear2 == "Y" ? "checked" : "unchecked";
                    objLog.Remarks += string.Format(", {0} is {1}", obj.ExmpYear2, remarksHolder);
                }
                if (obj.ExemptedYear3 != oldValues.ExemptedYear3)
                {
                    remarksHolder = obj.ExemptedYear3 == "Y" ? "checked" : "unchecked";
                    objLog.Remarks += string.Format(", {0} is {1}", obj.ExmpYear3, remarksHolder);
                }
                if (obj.ExemptedYear4 != oldValues.ExemptedYear4)
                {
                    remarksHolder = obj.ExemptedYear4 == "Y" ? "checked" : "unchecked";
                    objLog.Remarks += string.Format(", {0} is {1}", obj.ExmpYear4, remarksHolder);
                }
                SpinePayCommon.BLL.UserLogManager userLogManager = new SpinePayCommon.BLL.UserLogManager(objSpineUserIdentity);
                // UserLogManager.Save returns an empty string on success. Any other text makes
                // AddLog return false.
                string Msg = userLogManager.Save(objLog);
                if (Msg == string.Empty)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            return true;
        }

        #endregion AddLog

        /// <summary>
        /// Fetches the rows for one employee code and exemption year through the data layer.
        /// Returns null on any exception, after logging it.
        /// </summary>
        public List<DraroTro.BO.Tax.EmpLTA> GetItem(int emp_code, int exmpYear)
        {
            List<DraroTro.BO.Tax.EmpLTA> objRecord = null;
            try
            {
                objRecord = objEmpLTADB.GetItem(emp_code, exmpYear);
                return objRecord;
            }
            catch (Exception ex)
            {
                Type MyType = Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Cannot fetch EMPLTA record.", ex, MyType, SylaTec.ExceptionHandler.ExceptionType.BLL);
                objRecord = null;
                return null;
            }
        }

        /// <summary>
        /// On any exception the error is logged and false is returned, so callers treat the
        /// carry-forward as unused.
        /// </summary>
        public bool checkIsCarryForwardUsed(int emp_code, string exmpYearBlock, string col_code, int checkCount, bool operatorGtEq = true)
        {
            try
            {
                // All five arguments are passed through unchanged. The meaning of checkCount and
                // operatorGtEq is decided by EmpLTADB.
                return objEmpLTADB.checkIsCarryForwardUsed(emp_code, exmpYearBlock, col_code, checkCount, operatorGtEq);
            }
            catch (Exception ex)
            {
                Type MyType = Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Cannot to validate EmpLTA Data.", ex, MyType, SylaTec.ExceptionHandler.ExceptionType.BLL);
                return false;
            }
        }

        /// <summary>
        /// Reads a comma-separated file, or tab-separated when the name contains ".txt". The header
        /// must be "Code" followed by the four block years of lstEmpLTA[0], in order. Row updates
        /// are applied to the matching objects in lstEmpLTA. Employees whose rows were refused go
        /// to carryForwardList, years locked by a Form16 go to disableList, and unknown codes go to
        /// EmpNotFoundList. Returns null with ErrMsg set on any failure.
        /// </summary>
        public List<DraroTro.BO.Tax.EmpLTA> import(List<DraroTro.BO.Tax.EmpLTA> lstEmpLTA, DraroTro.BO.FileUploder objFileUploder, ref string ErrMsg, ref List<string> importedList, ref Dictionary<string, string> disableList, ref Dictionary<string, string> carryForwardList, ref Dictionary<string, string> EmpNotFoundList, DraroTro.BO.Tax.EmpLTA objEmpLTAOld)
        {
            // The file path is the root path joined directly to the saved name, so RootUploadPath
            // must already end with a path separator.
            string uploadPath = objFileUploder.RootUploadPath;
            string uploadedFileName = objFileUploder.savedFileName;
            // Numbers data lines from 1, not counting the header. It appears in the missing-data
            // message and also counts blank lines.
            int lineNumber = 0;
            // Counts columns: it is 1 after the header is read, then reset to 0 for each data line
            // and advanced once per cell.
            int lineread = 0;

            try
            {
                bool IsImport = true;
                string header = "Code";
                List<string> templateHeader = new List<string>();
                // Used only for codes that are not found in lstEmpLTA, to report a name in
                // EmpNotFoundList.
                DraroTro.BLL.EmployeeManager objEmployeeManager = new DraroTro.BLL.EmployeeManager(objSpineUserIdentity);
                DraroTro.BO.Employee objEmp = new DraroTro.BO.Employee();

                using (System.IO.StreamReader filereader = new System.IO.StreamReader(uploadPath + uploadedFileName))
                {
                    char splitor = '\0';
                    // The test looks for ".txt" anywhere in the name, so a file named "a.txt.csv"
                    // is also read as tab-separated.
                    if (uploadedFileName.Contains(".txt")) splitor = '\t';
                    else splitor = ',';
                    string Header;
                    Header = filereader.ReadLine();
                    string[] HeaderArr = SylaTec.CommonFunctions.SplitData(Header, splitor);

                    // Only a header with exactly five columns is checked further.
                    if (!string.IsNullOrEmpty(Header) && HeaderArr.Count() == 5)
                    {
                        int headerMatchCount = 0;
                        // The first header cell is compared case-insensitively, so "CODE" and
                        // "code" both match.
                        if (HeaderArr[0].ToLower() == header.ToLower())
                        {
                            templateHeader.Add(HeaderArr[0]);
                            headerMatchCount++;

                        }
                        // The year headers must equal the year text exactly. For example, "2018"
                        // matches ExmpYear1 = 2018. lstEmpLTA must contain at least one row, or
                        // indexing it throws and the catch returns null.
                        if (Convert.ToString(lstEmpLTA[0].ExmpYear1) == HeaderArr[1])
                        {
                            templateHeader.Add(HeaderArr[1]);
                            headerMatchCount++;
                        }

                        if (Convert.ToString(lstEmpLTA[0].ExmpYear2) == HeaderArr[2])
                        {
                            templateHeader.Add(HeaderArr[2]);
                            headerMatchCount++;
                        }
                        if (Convert.ToString(lstEmpLTA[0].ExmpYear3) == HeaderArr[3])
                        {
                            templateHeader.Add(HeaderArr[3]);
                            headerMatchCount++;
                        }
                        if (Convert.ToString(lstEmpLTA[0].ExmpYear4) == HeaderArr[4])
                        {
                            templateHeader.Add(HeaderArr[0]);
                            headerMatchCount++;
                        }

                        // All five header cells must match, or the import is refused.
                        if (headerMatchCount != 5) { IsImport = false; }
                        lineread += 1;
                        if (IsImport)
                        {
                            // A file with only a header line is refused with "No data found to
                            // upload."
                            if (!filereader.EndOfStream)
                            {
                                lineNumber = 1;
                                while (!filereader.EndOfStream)
                                {
                                    lineread = 0;
                                    // A placeholder only. It is replaced once the line's code
                                    // matches a row in lstEmpLTA.
                                    DraroTro.BO.Tax.EmpLTA objRecord = new DraroTro.BO.Tax.EmpLTA();
                                    // Stored values are reloaded for every data line, so a refused
                                    // row can be reset to what is in the database.
                                    List<DraroTro.BO.Tax.EmpLTA> exemData = GetList(objEmpLTAOld);
                                    // Read after GetList, so the stored values fetched above
                                    // belong to this line.
                                    string itemReaderData = filereader.ReadLine();

                                    string[] itemarr = SylaTec.CommonFunctions.SplitData(itemReaderData, splitor);
                                    // A line is processed only when it has five columns. A shorter
                                    // or longer line with any non-empty cell aborts the import. A
                                    // fully blank line is skipped.
                                    if (itemarr.Length == templateHeader.Count)
                                    {
                                        // Set from the first cell and kept for the remaining cells
                                        // of the same line.
                                        string emp_t_code = "";
                                        bool isDataChanged = false;
                                        // onValueCount is fixed at 2 as the base limit.
                                        // offValueCount is recomputed for each cell.
                                        int onValueCount = 2, offValueCount = 0;
                                        foreach (string itemarrs in itemarr)
                                        {
                                            // lineread counts columns within the line. Column 0 is
                                            // the employee code, and columns 1 to 4 are the block
                                            // years.
                                            if (lineread == 0) { emp_t_code = itemarrs; }
                                            // Codes are compared case-insensitively. When the code
                                            // is blank or not in lstEmpLTA, every cell of the line
                                            // goes to the not-found branch below.
                                            if (!string.IsNullOrWhiteSpace(emp_t_code) && lstEmpLTA.Any(a => a.objEmployee.emp_t_code.ToLower() == emp_t_code.ToLower()))
                                            {
                                                // objRecord is the caller's own object, so any
                                                // change below edits lstEmpLTA in place.
                                                objRecord = lstEmpLTA.Where(a => a.objEmployee.emp_t_code.ToLower() == emp_t_code.ToLower()).FirstOrDefault();
                                                // The parameter objEmpLTAOld is overwritten here, so
                                                // the next line's GetList call uses this stored row
                                                // as its argument. If exemData has no row for the
                                                // code, objEmpLTAOld is null and the next comparison
                                                // with it throws, which ends the import through the
                                                // catch.
                                                objEmpLTAOld = exemData.Where(a => a.objEmployee.emp_t_code.ToLower() == emp_t_code.ToLower()).FirstOrDefault();
                                                // More than two "yes" cells with carry-forward on
                                                // and year 1 not "yes" break the three-year rule.
                                                // The whole row is reset to stored values and the
                                                // loop moves to the next line.
                                                if (itemarr.Where(a => a.ToLower() == "yes").Count() > onValueCount)
                                                {
                                                    if (objRecord.AllowCarryForward && itemarr[1].ToLower() != "yes")
                                                    {
                                                        objRecord.ExemptedYear1 = objEmpLTAOld.ExemptedYear1;
                                                        objRecord.ExemptedYear2 = objEmpLTAOld.ExemptedYear2;
                                                        objRecord.ExemptedYear3 = objEmpLTAOld.ExemptedYear3;
                                                        objRecord.ExemptedYear4 = objEmpLTAOld.ExemptedYear4;
                                                        if (!carryForwardList.ContainsKey(objRecord.objEmployee.emp_t_code))
                                                        {
                                                            carryForwardList.Add(objRecord.objEmployee.emp_t_code, objRecord.objEmployee.emp_name);
                                                        }
                                                        // The break leaves only the cell loop. The rest of
                                                        // the line is ignored, and the next line is read.
                                                        break;
                                                    }
                                                }

                                                // The row's current "Y" count is recomputed for each
                                                // cell. Each new "Y" below adds one when it differs
                                                // from the stored value.
                                                offValueCount = (objRecord.ExemptedYear1 + objRecord.ExemptedYear2 + objRecord.ExemptedYear3 + objRecord.ExemptedYear4).ToCharArray().Where(x => x == 'Y').Count();

                                                // Cells 1 to 4 map to ExemptedYear1..4 and are
                                                // guarded by IsForm16ExistFY1..4. The same four
                                                // branches repeat for each year.
                                                if (lineread == 1)
                                                {
                                                    // exceptional value
                                                    if (objRecord.IsForm16ExistFY1 == false && itemarrs.ToLower() == "yes")
                                                    {
                                                        objRecord.ExemptedYear1 = "Y";
                                                        if (objRecord.ExemptedYear1 != objEmpLTAOld.ExemptedYear1)
                                                        {
                                                            isDataChanged = true;
                                                            offValueCount++;
                                                        }
                                                    }
                                                    else if (objRecord.IsForm16ExistFY1 == false && itemarrs.ToLower() == "no")
                                                    {
                                                        objRecord.ExemptedYear1 = "N";
                                                        isDataChanged = true;
                                                    }
                                                    else if (objRecord.IsForm16ExistFY1 == true && !(string.IsNullOrWhiteSpace(itemarrs)))
                                                    {
                                                        if (disableList.ContainsKey(objRecord.objEmployee.emp_t_code))
                                                        {
                                                            var disbaledItem = disableList[objRecord.objEmployee.emp_t_code];
                                                            disableList[objRecord.objEmployee.emp_t_code] = disbaledItem + "," + Convert.ToString(objRecord.ExmpYear1);
                                                            disbaledItem = string.Empty;
                                                        }
                                                        else
                                                        {
                                                            disableList.Add(objRecord.objEmployee.emp_t_code, Convert.ToString(objRecord.ExmpYear1));
                                                        }
                                                    }
                                                    // inappropriate value
                                                    else if (!string.IsNullOrWhiteSpace((itemarrs)) && (itemarrs.ToLower().Contains("yes") == false || itemarrs.ToLower().Contains("yes") == false))
                                                    {
                                                        ErrMsg = "Inappropriate data system will accepts either 'Yes' Or 'No'  in data.";
                                                        return null;
                                                    }

                                                }
                                                else if (lineread == 2)
                                                {
                                                    // exceptional value
                                                    if (objRecord.IsForm16ExistFY2 == false && itemarrs.ToLower() == "yes")
                                                    {
                                                        objRecord.ExemptedYear2 = "Y";
                                                        if (objRecord.ExemptedYear2 != objEmpLTAOld.ExemptedYear2)
                                                        {
                                                            isDataChanged = true;
                                                            offValueCount++;
                                                        }
                                                    }
                                                    else if (objRecord.IsForm16ExistFY2 == false && itemarrs.ToLower() == "no")
                                                    {
                                                        objRecord.ExemptedYear2 = "N";
                                                        isDataChanged = true;
                                                    }
                                                    else if (objRecord.IsForm16ExistFY2 == true && !(string.IsNullOrWhiteSpace(itemarrs)))
                                                    {
                                                        if (disableList.ContainsKey(objRecord.objEmployee.emp_t_code))
                                                        {
                                                            var disbaledItem = disableList[objRecord.objEmployee.emp_t_code];
                                                            disableList[objRecord.objEmployee.emp_t_code] = disbaledItem + "," + Convert.ToString(objRecord.ExmpYear2);
                                                            disbaledItem = string.Empty;
                                                        }
                                                        else
                                                        {
                                                            disableList.Add(objRecord.objEmployee.emp_t_code, Convert.ToString(objRecord.ExmpYear2));
                                                        }
                                                    }
                                                    // inappropriate value
                                                    else if (!string.IsNullOrWhiteSpace((itemarrs)) && (itemarrs.ToLower().Contains("yes") == false || itemarrs.ToLower().Contains("yes") == false))
                                                    {
                                                        ErrMsg = "Inappropriate data system will accepts either 'Yes' Or 'No'  in data.";
                                                        return null;
                                                    }
                                                }
                                                else if (lineread == 3)
                                                {
                                                    // exceptional value
                                                    if (objRecord.IsForm16ExistFY3 == false && itemarrs.ToLower() == "yes")
                                                    {
                                                        objRecord.ExemptedYear3 = "Y";
                                                        if (objRecord.ExemptedYear3 != objEmpLTAOld.ExemptedYear3)
                                                        {
                                                            isDataChanged = true;
                                                            offValueCount++;
                                                        }
                                                    }
                                                    else if (objRecord.IsForm16ExistFY3 == false && itemarrs.ToLower() == "no")
                                                    {
                                                        objRecord.ExemptedYear3 = "N";
                                                        isDataChanged = true;
                                                    }
                                                    else if (objRecord.IsForm16ExistFY3 == true && !(string.IsNullOrWhiteSpace(itemarrs)))
                                                    {
                                                        if (disableList.ContainsKey(objRecord.objEmployee.emp_t_code))
                                                        {
                                                            var disbaledItem = disableList[objRecord.objEmployee.emp_t_code];
                                                            disableList[objRecord.objEmployee.emp_t_code] = disbaledItem + "," + Convert.ToString(objRecord.ExmpYear3);
                                                            disbaledItem = string.Empty;
                                                        }
                                                        else
                                                        {
                                                            disableList.Add(objRecord.objEmployee.emp_t_code, Convert.ToString(objRecord.ExmpYear3));
                                                        }
                                                    }
                                                    // inappropriate value
                                                    else if (!string.IsNullOrWhiteSpace((itemarrs)) && (itemarrs.ToLower().Contains("yes") == false || itemarrs.ToLower().Contains("yes") == false))
                                                    {
                                                        ErrMsg = "Inappropriate data system will accepts either 'Yes' Or 'No'  in data.";
                                                        return null;
                                                    }
                                                }
                                                else if (lineread == 4)
                                                {
                                                    // exceptional value
                                                    if (objRecord.IsForm16ExistFY4 == false && itemarrs.ToLower() == "yes")
                                                    {
                                                        objRecord.ExemptedYear4 = "Y";
                                                        if (objRecord.ExemptedYear4 != objEmpLTAOld.ExemptedYear4)
                                                        {
                                                            isDataChanged = true;
                                                            offValueCount++;
                                                        }
                                                    }
                                                    else if (objRecord.IsForm16ExistFY4 == false && itemarrs.ToLower() == "no")
                                                    {
                                                        objRecord.ExemptedYear4 = "N";
                                                        isDataChanged = true;
                                                    }
                                                    else if (objRecord.IsForm16ExistFY4 == true && !(string.IsNullOrWhiteSpace(itemarrs)))
                                                    {
                                                        if (disableList.ContainsKey(objRecord.objEmployee.emp_t_code))
                                                        {
                                                            var disbaledItem = disableList[objRecord.objEmployee.emp_t_code];
                                                            disableList[objRecord.objEmployee.emp_t_code] = disbaledItem + "," + Convert.ToString(objRecord.ExmpYear4);
                                                            disbaledItem = string.Empty;
                                                        }
                                                        else
                                                        {
                                                            disableList.Add(objRecord.objEmployee.emp_t_code, Convert.ToString(objRecord.ExmpYear4));
                                                        }
                                                    }
                                                    // inappropriate value
                                                    else if (!string.IsNullOrWhiteSpace((itemarrs)) && (itemarrs.ToLower().Contains("yes") == false || itemarrs.ToLower().Contains("yes") == false))
                                                    {
                                                        ErrMsg = "Inappropriate data system will accepts either 'Yes' Or 'No'  in data.";
                                                        return null;
                                                    }
                                                }

                                                // The limit is checked after every cell, so a row
                                                // can be restored partway through a line.
                                                if (isDataChanged)
                                                {
                                                    // onValueCount is 2. With carry-forward, up to 3
                                                    // years are allowed, but 3 only when year 1 is "Y".
                                                    // Without carry-forward, at most 2 are allowed. When
                                                    // the limit is exceeded, the row is restored from
                                                    // stored data and recorded in carryForwardList.
                                                    if (objRecord.AllowCarryForward == true && (offValueCount > onValueCount + 1 || (offValueCount >= onValueCount + 1 && objRecord.ExemptedYear1 != "Y")))
                                                    {
                                                        objRecord.ExemptedYear1 = objEmpLTAOld.ExemptedYear1;
                                                        objRecord.ExemptedYear2 = objEmpLTAOld.ExemptedYear2;
                                                        objRecord.ExemptedYear3 = objEmpLTAOld.ExemptedYear3;
                                                        objRecord.ExemptedYear4 = objEmpLTAOld.ExemptedYear4;
                                                        if (!carryForwardList.ContainsKey(objRecord.objEmployee.emp_t_code))
                                                        {
                                                            carryForwardList.Add(objRecord.objEmployee.emp_t_code, objRecord.objEmployee.emp_name);
                                                        }
                                                        break;
                                                    }
                                                    else if (objRecord.AllowCarryForward == false && (offValueCount > onValueCount))
                                                    {
                                                        objRecord.ExemptedYear1 = objEmpLTAOld.ExemptedYear1;
                                                        objRecord.ExemptedYear2 = objEmpLTAOld.ExemptedYear2;
                                                        objRecord.ExemptedYear3 = objEmpLTAOld.ExemptedYear3;
                                                        objRecord.ExemptedYear4 = objEmpLTAOld.ExemptedYear4;
                                                        if (!carryForwardList.ContainsKey(objRecord.objEmployee.emp_t_code))
                                                        {
                                                            carryForwardList.Add(objRecord.objEmployee.emp_t_code, objRecord.objEmployee.emp_name);
                                                        }
                                                        break;
                                                    }
                                                    else if (importedList != null)
                                                    {
                                                        if (importedList.Exists(a => a.ToLower() == emp_t_code.ToLower()) == false)
                                                        {
                                                            importedList.Add(emp_t_code);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        importedList = new List<string>();
                                                        importedList.Add(emp_t_code);
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // An unknown code is looked up in the employee
                                                // master. If that lookup finds a name, the name is
                                                // recorded with the code. This runs once for each
                                                // cell of the line.
                                                objEmp = objEmployeeManager.GetItem(emp_t_code);
                                                if (!string.IsNullOrWhiteSpace(objEmp.emp_t_code) && !string.IsNullOrWhiteSpace(objEmp.emp_name))
                                                {
                                                    if (!EmpNotFoundList.ContainsKey(objEmp.emp_t_code))
                                                        EmpNotFoundList.Add(objEmp.emp_t_code, objEmp.emp_name);
                                                }
                                                else
                                                {
                                                    if (!EmpNotFoundList.ContainsKey(emp_t_code))
                                                        EmpNotFoundList.Add(emp_t_code, "");
                                                }
                                            }
                                            // Advanced for every cell, including cells of lines
                                            // whose code was not found.
                                            lineread += 1;
                                        }
                                    }
                                    // query to demostrate nullable check 
                                    else if (itemarr.Where(a => !string.IsNullOrEmpty(a)).FirstOrDefault() != null)
                                    {
                                        ErrMsg = string.Format("Some data is missing at line no. {0}", lineNumber);
                                        return null;
                                    }
                                    lineNumber += 1;
                                }
                            }
                            else
                            {
                                ErrMsg = "No data found to upload.";
                                return null;
                            }

                        }
                        else
                        {
                            // Reached when any of the five header cells did not match.
                            ErrMsg = "Header is not valid.Either column are missing or not in sequence.";
                            return null;
                        }
                    }
                    else
                    {
                        // Reached for an empty header line, or a header that does not have exactly
                        // five columns.
                        ErrMsg = "Column Names(Headings) are not present.";
                        return null;
                    }
                }
                // Returns the same list instance that was passed in, with flags changed in place.
                // Nothing is written to the database here; saving is left to Save.
                return lstEmpLTA;
            }
            catch (Exception ex)
            {
                Type MyType = Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Failed to Import LTA Control.", ex, MyType, SylaTec.ExceptionHandler.ExceptionType.BLL);
                // Any exception, such as a missing file or a null lookup result, is reported with
                // this fixed message, and the method returns null.
                ErrMsg = "Failed to Import LTA Control.";
                return null;
            }
        }
    }
}
