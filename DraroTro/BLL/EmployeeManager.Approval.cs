/*
 * Covers four jobs for the employee manager: approval notification email, pending workflow
 * lookups, employee counts and lookup, and deactivating every employee of a company. Most methods
 * pass the call to objEmployeeDB and, on an exception, log it through ExceptionHandler with the
 * type resolved from MYNAMESPACE, then return null, 0 or false instead of throwing.
 * SendApprovalEmail reads the Masters/ReviewerReq setup to decide whether a reviewer stage
 * applies, builds recipient lists from the signed-in user's record, and sends at most one
 * synchronous email chosen by type. DeactivateEmployeeOfCompany reads the affected employees
 * before changing anything, runs two updates in order, and writes audit log entries for the
 * company and for each employee.
 */
using Microsoft.VisualBasic;
using SylaTec;
using SylaTec.Interface;
using SpinePayCommon.BO;
using SpinePayCommon.BLL;
using SpinePayCommon.DAL;
using DraroTro.BO;
using DraroTro.DAL;
using DraroTro.BLL.Enums;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Linq;

namespace DraroTro.BLL
{
    public partial class EmployeeManager : IManager<Employee, int>
    {
        /// <summary>
        /// Public static and not readonly, so an assignment anywhere changes the value seen by
        /// every instance.
        /// </summary>
        public static string MODULENAME = "Employee Master";
        public static string DeleteUtilityTitle = "Delete Emp Details Utility";

        #region Methods

        /// <summary>
        /// Get Workflow Module Wise Pending Application
        /// </summary>
        /// <param name="empcode">int</param>
        /// <returns></returns>
        public DataTable GetWorkflowModuleWisePendingApplication(int empcode)
        {
            try
            {
                // Returns null on failure, so callers must check for null before reading rows.
                return objEmployeeDB.GetWorkflowModuleWisePendingApplication(empcode);
            }
            catch (Exception e)
            {
                // Type.GetType returns null when the name cannot be resolved, and the log call
                // then receives a null type.
                Type mType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch workflow module wise pending applications", e, mType, ExceptionHandler.ExceptionType.EXCEPTION);
                return null;
            }
        }

        /// <summary>
        /// Send Approval Email
        /// </summary>
        /// <param name="approval">Dictionary<string, string></param>
        /// <param name="type">string</param>
        /// <param name="ToEmailForChecker">string</param>
        /// <returns></returns>
        public bool SendApprovalEmail(Dictionary<string, string> approval, string type, string ToEmailForChecker = "")
        {
            try
            {
                // Stays false unless one of the send branches below runs. For example, with the
                // reviewer stage off and type "R", no branch matches and the method returns false.
                bool flag = false;
                UserSpineManager objuserMgr = new UserSpineManager(objSpineUserIdentity);
                SpineEmail mEmail = new SpineEmail();
                string fromEmail = string.Empty;
                string emailBodySubject = string.Empty;
                string subjectEmail = string.Empty;
                // Still true when the check below runs, so checker and reviewer addresses are
                // always validated.
                bool IsSend = true;
                List<string> CCList = new List<string>();
                // A value of "Y" passes false as the last argument to every Validate.InputString
                // call in this method.
                string skipEmailValidation = ConfigurationManager.AppSettings["skipEmailValidation"];

                // Replaces the shared objAppSetUpDB field with a new instance for mCompanyCode on
                // every call.
                objAppSetUpDB = new AppSetUpDB(mCompanyCode);

                var setup = objAppSetUpDB.GetItem("Masters", "ReviewerReq");
                // Conversion.Val reads the leading number of the text. A missing setup gives ""
                // and then 0, which is false. "1" gives 1, which is true.
                var reviewer = Convert.ToBoolean(Conversion.Val(setup?.SetupValue ?? ""));

                // The subject is chosen by exact, case-sensitive type. With the reviewer stage on,
                // "M" asks for review. "C" reports approval whether or not the reviewer stage is
                // on. Every other case, such as "R" or "M" without a reviewer, asks for approval.
                if (reviewer && type == "M")
                {
                    // Each pair becomes "Key-Value" and the pairs are joined with HTML line
                    // breaks. For example, {101: "Asha"} gives "101-Asha".
                    emailBodySubject = "<b> Please find below Employees which has been requested for Review :  </b></br> " + String.Join("</br>", approval.Select(a => a.Key + '-' + a.Value).ToList());
                    subjectEmail = "Submit For Employee Review";
                }
                else if (type == "C")
                {
                    emailBodySubject = "<b> Please find below Employees which has been approved :  </b></br> " + String.Join("</br>", approval.Select(a => a.Key + '-' + a.Value).ToList());
                    subjectEmail = "Approved Employee By Approver";
                }
                else
                {
                    emailBodySubject = "<b> Please find below Employees which has been requested for Approval :  </b></br> " + String.Join("</br>", approval.Select(a => a.Key + '-' + a.Value).ToList());
                    subjectEmail = "Submit For Employee Approval";
                }

                fromEmail = ConfigurationManager.AppSettings["FromAddress"];

                // Looks up the current user's record. A null result makes the next lines throw,
                // and the method then returns false.
                UserSpine userSpine = objuserMgr.GetItem(objSpineUserIdentity.UserId);
                var CheckerMail = userSpine.Checker_Email_Id?.Split(',').ToList() ?? new List<string>();
                CheckerMail = CheckerMail.Where(x => !string.IsNullOrWhiteSpace(x)).ToList();
                var ReviewerMail = userSpine.Reviewer_Email_Id?.Split(',').ToList() ?? new List<string>();
                ReviewerMail = ReviewerMail.Where(x => !string.IsNullOrWhiteSpace(x)).ToList();


                if (IsSend)
                {
                    for (int i = 0; i < CheckerMail.Count; i++)
                    {
                        // Removes any address that Validate.InputString rejects. Decrementing i
                        // makes the next pass check the element that shifted into the removed
                        // slot.
                        if (!Validate.InputString(CheckerMail[i] == null ? null : CheckerMail[i] == string.Empty ? null : CheckerMail[i], ref ErrorMsg, true, false, true, 80, skipEmailValidation == "Y" ? false : true))
                        {
                            CheckerMail.RemoveAt(i);
                            i--;
                        }
                    }
                    for (int i = 0; i < ReviewerMail.Count; i++)
                    {
                        if (!Validate.InputString(ReviewerMail[i] == null ? null : ReviewerMail[i] == string.Empty ? null : ReviewerMail[i], ref ErrorMsg, true, false, true, 80, skipEmailValidation == "Y" ? false : true))
                        {
                            ReviewerMail.RemoveAt(i);
                            i--;
                        }
                    }
                }

                // The user's own addresses are passed as the final argument of every send below.
                var UserMail = userSpine.Email?.Split(',').ToList() ?? new List<string>();
                UserMail = UserMail.Where(x => !string.IsNullOrWhiteSpace(x)).ToList();
                if (UserMail.Count == 0)
                {
                    IsSend = false;
                }
                else
                {
                    // Validates the whole Email string, not each split entry, so one
                    // comma-separated value is checked as a single input.
                    if (!Validate.InputString(userSpine.Email == null ? null : userSpine.Email == string.Empty ? null : userSpine.Email, ref ErrorMsg, true, false, true, 80, skipEmailValidation == "Y" ? false : true))
                    {
                        IsSend = false;
                    }
                }
                // Used when there is no reviewer stage. Type "M" goes to the checkers. Type "C"
                // goes to the checkers plus ToEmailForChecker, and Distinct drops repeated
                // addresses. The type comparison here is upper-cased, unlike the subject selection
                // above.
                if (!string.IsNullOrWhiteSpace(userSpine.Email) && !reviewer)
                {
                    if (type.ToUpper() == "M")
                    {
                        flag = mEmail.SendEmailSync(fromEmail, CheckerMail, subjectEmail, emailBodySubject, true, null, UserMail);
                    }
                    if (type.ToUpper() == "C")
                    {
                        CCList = new List<string>();
                        CCList.Add(ToEmailForChecker);
                        if (CCList != null && CCList.Count > 0)
                        {
                            CheckerMail.AddRange(CCList);

                        }
                        flag = mEmail.SendEmailSync(fromEmail, CheckerMail.Distinct().ToList(), subjectEmail, emailBodySubject, true, null, UserMail);
                    }
                }
                // Exclusive with the branch above on reviewer, so at most one email is sent per
                // call. The non-short-circuit & gives the same result here because both operands
                // are plain booleans.
                if (!string.IsNullOrWhiteSpace(userSpine.Email) & reviewer)
                {
                    if (type.ToUpper() == "M")
                    {
                        // With a reviewer stage, the submission goes to the reviewer addresses
                        // rather than the checkers.
                        flag = mEmail.SendEmailSync(fromEmail, ReviewerMail, subjectEmail, emailBodySubject, true, null, UserMail);
                    }
                    // Both "R" and "C" go to the checkers plus ToEmailForChecker, with duplicates
                    // removed.
                    if (type.ToUpper() == "R")
                    {
                        CCList = new List<string>();
                        CCList.Add(ToEmailForChecker);
                        if (CCList != null && CCList.Count > 0)
                        {
                            CheckerMail.AddRange(CCList);
                        }
                        flag = mEmail.SendEmailSync(fromEmail, CheckerMail.Distinct().ToList(), subjectEmail, emailBodySubject, true, null, UserMail);
                    }
                    if (type.ToUpper() == "C")
                    {
                        CCList = new List<string>();
                        CCList.Add(ToEmailForChecker);
                        if (CCList != null && CCList.Count > 0)
                        {
                            CheckerMail.AddRange(CCList);
                        }
                        flag = mEmail.SendEmailSync(fromEmail, CheckerMail.Distinct().ToList(), subjectEmail, emailBodySubject, true, null, UserMail);
                    }
                }
                return flag;
            }
            catch (Exception ex)
            {
                // Any exception, including a failed send, yields false without being logged.
                return false;
            }
        }





        /// <summary>
        /// Get employee count for login page
        /// </summary>
        /// <param name="mCompanyCode">string</param>
        /// <returns></returns>
        public int GetEmployeeCountForLoginPage(string mCompanyCode)
        {
            // Builds its own EmployeeDB for the given company code instead of using objEmployeeDB.
            // There is no try block, so exceptions reach the caller.
            EmployeeDB employeeDB = new EmployeeDB(mCompanyCode);
            return employeeDB.GetLiveEmployeeCountForLicense_Login();
        }

        /// <summary>
        /// Get Item as a given emp_name, do_birth
        /// </summary>
        /// <param name="emp_name">string</param>
        /// <param name="do_birth">DateTime</param>
        /// <returns></returns>
        public Employee GetItem(string emp_name, DateTime do_birth)
        {
            try
            {
                // Matches on name and date of birth together. Returns null when the lookup throws.
                return objEmployeeDB.GetItem(emp_name, do_birth);
            }
            catch (Exception e)
            {
                Type mType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch Employee detail for validate.", e, mType, ExceptionHandler.ExceptionType.EXCEPTION);
                return null;
            }
        }


        /// <summary>
        /// Get Checker Employee Count
        /// </summary>
        /// <returns></returns>
        public int GetCheckerEmployeeCount()
        {
            try
            {
                int count = 0;

                // Falls back to the structure-based count only when the first count is zero. For
                // example, 0 then 3 returns 3, while 2 returns 2 without the second query.
                count = objEmployeeDB.GetCheckerEmployeeCount();
                if (count == 0)
                {
                    count = objEmployeeDB.GetCheckerEmployeeCountInStructure();
                }
                return count;
            }
            catch (Exception e)
            {
                Type mType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot Get Active Employees Count", e, mType, ExceptionHandler.ExceptionType.EXCEPTION);
                return 0;
            }
        }



        /// <summary>
        /// Deactivate employee of company  
        /// </summary>
        /// <param name="objCompany">Company</param>
        /// <returns></returns>
        public bool DeactivateEmployeeOfCompany(Company objCompany)
        {
            try
            {
                bool result = false;
                bool isOnpremiseSaaS = false;
                var sctsData = new SpineEssData.SpineEssData();
                // isOnpremiseSaaS becomes true only when ValidateWebPay succeeds and either SaaS
                // flag is set. The value is passed to all three database calls below.
                if (sctsData.ValidateWebPay(objSpineUserIdentity.UserKey))
                {
                    if (sctsData.isSaasClient || sctsData.isSaasClientOnPremise)
                    {
                        isOnpremiseSaaS = true;
                    }
                }
                // Read before the updates, so the rows describe employees as they were before
                // deactivation. The rows are used only for the per-employee log entries.
                DataTable dataTable = objEmployeeDB.GetDeactivateEmployeeOfCompany(objCompany, isOnpremiseSaaS);
                // Replaces the shared objEmployeeDB field with an instance carrying the user
                // identity. The updates below, and later calls on this manager, use that instance.
                objEmployeeDB = new EmployeeDB(mCompanyCode, objSpineUserIdentity);

                ModuleText = "Manage Company";
                string logText = string.Empty;
                logText = "Company Deactivated : Company Code  - " + objCompany.CompCode +
                                " , Company Name - " + objCompany.com_name + " ";
                // Written before either update, so the company entry is logged even if the updates
                // fail.
                AddLog((int)SpineLogActionType.UPDATE, logText, ModuleText);

                // The service flag update must succeed before employees are deactivated. A false
                // from either step is returned as false.
                result = objEmployeeDB.UpdateServiceFlagForEmployee(objCompany, isOnpremiseSaaS);
                if (result)
                {
                    result = objEmployeeDB.DeactivateEmployeeOfCompany(objCompany, isOnpremiseSaaS);
                    if (result)
                    {
                        foreach (DataRow item in dataTable.Rows)
                        {
                            string empName = Convert.ToString(item["emp_name"]);
                            // Both the logged code and empTcode are read from the emp_t_code
                            // column.
                            string empCode = Convert.ToString(item["emp_t_code"]);
                            string empTcode = Convert.ToString(item["emp_t_code"]);
                            // Null when resignDate is DBNull. The single formatted date fills the
                            // offer, resign and left fields of the log text.
                            string resignDate = item["resignDate"] != DBNull.Value ? CommonFunctions.FormatDate(Convert.ToDateTime(item["resignDate"]), CommonFunctions.dateFormatNo) : null;

                            logText = "Company Deactivated : Employee Name  - " + empName +
                                                " , Code - " + empCode +
                                                " , Employee Status - Resigned " +
                                                " , Resign Offer Date - " + resignDate +
                                                " , Resign Date - " + resignDate +
                                                " , Left Date - " + resignDate + " ";
                            
                            AddLog((int)SpineLogActionType.UPDATE, logText, ModuleText);
                        }
                    }

                }

                // True only when both updates succeeded. If the employee table was empty, no
                // per-employee entries are logged.
                return result;
            }
            catch (Exception ex)
            {
                Type mType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Issue while deactivating company.", ex, mType, ExceptionHandler.ExceptionType.EXCEPTION);
                return false;
            }
        }
        #endregion
    }
}
