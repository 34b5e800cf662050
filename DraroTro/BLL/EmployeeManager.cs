/*
 * Runs the business logic for an employee approval workflow with maker, reviewer and checker
 * steps, plus two small helpers for authorization and audit logging. ApproveEmployee first records
 * the approval step through EmployeeDB. Only when that succeeds does it reload employees, write
 * one user-log entry per selected employee and send approval emails grouped by the maker or
 * reviewer stored on each record. The methods share partial-class state such as
 * objSpineUserIdentity, mCompanyCode and objEmployeeDB. ApproveEmployee reassigns objEmployeeDB
 * itself, while SaveMakerChecker uses whatever instance the field already holds. Each public
 * method catches exceptions, logs them through ExceptionHandler and returns false.
 */
using SylaTec;
using System;
using System.Collections.Generic;
using System.Linq;
using DraroTro.BO;
using DraroTro.DAL;
using SpinePayCommon.BO;
using System.Web;
using Microsoft.VisualBasic;
using SpinePayCommon.BLL;

namespace DraroTro.BLL
{
    public partial class EmployeeManager : SylaTec.Interface.IManager<Employee, int>
    {
        #region Approve

        /// <summary>
        /// The type argument selects the step: "M" is maker submission, "R" is reviewer and "C" is
        /// checker, compared case-insensitively through ToUpper. Any other value still runs the
        /// database call but produces no remark text and no email.
        /// </summary>
        public bool ApproveEmployee(List<int> selected, string type)
        {
            try
            {
                var Remarks = string.Empty;
                var ActuRemarks = string.Empty;
                Dictionary<string, string> Emails = new Dictionary<string, string>();
                
                SpinePayCommon.DAL.UserSetupDB objUserSetupDB = new SpinePayCommon.DAL.UserSetupDB(mCompanyCode);
            objEmployeeDB = new EmployeeDB(mCompanyCode);
                SpinePayCommon.BLL.AppSetUpManager objIni = new SpinePayCommon.BLL.AppSetUpManager(objSpineUserIdentity);
                // A missing setup item becomes "", which Val turns into 0, so the value is false.
                // A stored "1" gives 1.0, and Convert.ToBoolean turns any nonzero double into
                // true.
                bool IsReview = Convert.ToBoolean(Conversion.Val(objIni.GetItem("Masters", "ReviewerReq")?.SetupValue??""));

                // This result gates all later work. When it is false, no logs or emails are
                // produced and false is returned.
                var result = objEmployeeDB.ApproveEmployee(selected, type, objSpineUserIdentity);
                if (result)
                {

                    var empList = objEmployeeDB.GetEmployeeList();
                    // Only selected codes that appear in the reloaded list take part in logging
                    // and emails. Codes that are not found are skipped.
                    List<Employee> list = empList.Where(x => selected.Contains(x.emp_code)).ToList();
                    // This is the acting user's own employee record, matched by UserMapId. When
                    // none matches, the ?. operators leave the actor's name and code blank in the
                    // log text.
                    Employee emp = empList.Where(x => x.emp_code == objSpineUserIdentity.UserMapId).FirstOrDefault();
                    SpinePayCommon.BLL.UserPageManager objUserPageManager = new SpinePayCommon.BLL.UserPageManager(objSpineUserIdentity);

                    foreach (Employee item in list)
                    {
                        if (type.ToUpper() == "M")
                        {
                            Remarks = objUserPageManager.GetPageHeader("emp_maker");
                            Emails.Add(item.emp_t_code, item.emp_name);

                            ActuRemarks = "Records submitted for approval successfully by Maker: " + emp?.emp_name + " " + emp?.emp_t_code + " for employee " + item.emp_name + " " + item.emp_t_code + ".";

                        }
                        else if (type.ToUpper() == "R")
                        {
                            Remarks = objUserPageManager.GetPageHeader("emp_reviewer");

                            Emails.Add(item.emp_t_code, item.emp_name);
                            ActuRemarks = "Records reviewed sucessfully by Reviewer: " + emp?.emp_name + " " + emp?.emp_t_code+ " for employee " + item.emp_name + " " + item.emp_t_code + ".";
                        }
                        else if (type.ToUpper() == "C")
                        {
                            Remarks = objUserPageManager.GetPageHeader("emp_checker");

                            Emails.Add(item.emp_t_code, item.emp_name);
                            ActuRemarks = "Records approved successfully by Checker: " + emp?.emp_name + " " + emp?.emp_t_code + " for employee " + item.emp_name + " " + item.emp_t_code + ".";
                        }
                        // The action id is 7 when the manager is importing and 2 otherwise.
                        // Remarks carries the page header for the step, and ActuRemarks carries
                        // the per-employee sentence.
                        this.AddLog(this.IsImport ? (byte)7 : (byte)2, ActuRemarks.ToString(), Remarks);
                    }

                    if (type.ToUpper() == "M")
                    {
                        // A maker submission sends a single email covering every submitted
                        // employee, with an empty recipient argument. The returned value is not
                        // used.
                        var approve = SendApprovalEmail(Emails, type, "");
                    }
                    if (type.ToUpper() == "C" || type.ToUpper() == "R")

                    {

                        // For reviewer or checker steps, the selected employees are grouped by
                        // MakerCode and each distinct maker gets one email listing only their
                        // employees. For example, if two employees have maker 5 and one has maker
                        // 9, two emails are sent.
                        objUserSpineManager = new SpinePayCommon.BLL.UserSpineManager(objSpineUserIdentity);

                        //send email to maker- approved
                        List<int?> makers = list != null ? list.Where(a => a.MakerCode != null).Select(a => a.MakerCode).Distinct().ToList() : null;
                        if (makers != null && makers.Count > 0)
                        {
                            foreach (int? maker in makers)
                            {
                                // Null maker codes were filtered out above, so this conversion
                                // always receives a real id.
                                int mkr = Convert.ToInt32(maker);
                                List<Employee> lstEmp = list != null ? list.Where(a => a.MakerCode == maker).ToList() : null;
                                Emails = new Dictionary<string, string>();

                                foreach (var empl in lstEmp)
                                {
                                    // The ContainsKey check keeps a repeated emp_t_code within one
                                    // maker's group from throwing on Add.
                                    if (!Emails.ContainsKey(empl.emp_t_code))
                                    {
                                        Emails.Add(empl.emp_t_code, empl.emp_name);
                                    }
                                }

                                // The maker's user account is found by user map id, and its Email
                                // becomes the recipient.
                                var user = objUserSpineManager.GetItemByUserMapID(mkr);
                                var approve = SendApprovalEmail(Emails, type, user.Email);
                            }
                        }

                        //send email to reviewer - approved
                        if (IsReview)
                        {
                            // Reviewers are emailed only when the checker approves and the
                            // ReviewerReq setup is on. They are grouped by ReviewerCode in the
                            // same way makers are grouped above.
                            if (type.ToUpper() == "C")
                            {

                                List<int?> reviewers = list != null ? list.Where(a => a.ReviewerCode != null).Select(a => a.ReviewerCode).Distinct().ToList() : null;
                                if (reviewers != null && reviewers.Count > 0)
                                {
                                    foreach (int? reviewer in reviewers)
                                    {
                                        int rev = Convert.ToInt32(reviewer);
                                        List<Employee> lstEmp = list != null ? list.Where(a => a.ReviewerCode == reviewer).ToList() : null;
                                        Emails = new Dictionary<string, string>();

                                        foreach (var empl in lstEmp)
                                        {
                                            if (!Emails.ContainsKey(empl.emp_t_code))
                                            {
                                                Emails.Add(empl.emp_t_code, empl.emp_name);
                                            }
                                        }

                                        var user = objUserSpineManager.GetItemByUserMapID(rev);

                                        var approve = SendApprovalEmail(Emails, type, user.Email);
                                    }
                                }
                            }


                        }
                        
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                // Any exception, including one from logging or emailing after a successful
                // database update, ends in false with ErrorMsg set to the shared save-error text.
                System.Type MYTYPE = System.Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot Approve Employee.", ex, MYTYPE, ExceptionHandler.ExceptionType.General);
                ErrorMsg = SylaTec.Properties.Resources.SaveError;
                return false;
            }
        }

        #endregion

        #region Maker Checker

        public bool SaveMakerChecker(string type, int emp_code, int? makerCode, int? checkerCode)
        {
            try
            {
                // The type and the optional maker and checker codes are passed through unchanged;
                // persistence is left entirely to EmployeeDB.
                var result = objEmployeeDB.SaveMakerChecker(type, emp_code, makerCode, checkerCode);

                return result;
            }
            catch (Exception ex)
            {
                System.Type MYTYPE = System.Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot Save Maker Checker.", ex, MYTYPE, ExceptionHandler.ExceptionType.General);
                return false;
            }
        }

      

        #endregion

        #region Check User Auth

        /// <summary>
        /// A user counts as authorized only when their identity is mapped to a positive UserMapId.
        /// Zero or negative ids return false.
        /// </summary>
        public bool CheckUserAuth()
        {
            try
            {
                bool temp = false;
                //check user auth

                if (objSpineUserIdentity.UserMapId > 0)
                {
                    temp = true;
                }

                return temp;
            }
            catch (Exception ex)
            {
                System.Type MYTYPE = System.Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot Check User Auth", ex, MYTYPE, ExceptionHandler.ExceptionType.General);
                return false;
            }
        }

        #endregion
        #region Add Log
        /// <summary>
        /// Builds an "edited" audit entry for a change to an employee's group column and saves it
        /// through UserLogManager. For example, empname "A", column "Dept" and value 3 give the
        /// remark "Employee name A having Dept with 3 :edited".
        /// </summary>
        private bool AddLogEmployeeGroup(string GroupColumnName, int GroupColValue, string empname)
        {
            SpinePayCommon.BO.UserLog ObjUserLog = new SpinePayCommon.BO.UserLog();
            ObjUserLog.UserId = objSpineUserIdentity.UserId;
            ObjUserLog.EntryTime = DateTime.Now;
            ObjUserLog.ModuleId = "Employee Master";
            // Action id 2 is the same value AddLog receives for non-import approvals above.
            ObjUserLog.ActionId = 2;
            ObjUserLog.Remarks = string.Format("Employee name {0} having {1} with {2} :edited", empname, GroupColumnName, GroupColValue);
            SpinePayCommon.BLL.UserLogManager objUserLogManager = new SpinePayCommon.BLL.UserLogManager(objSpineUserIdentity);
            // Save reports success with an empty string. Any other returned text is treated as
            // failure and gives false.
            if ((objUserLogManager.Save(ObjUserLog) == string.Empty))
            {
                return true;
            }
            else {
                return false;
                    }
           
        }
        #endregion
    }
}
