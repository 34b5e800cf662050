/*
 * Sends HTML notification emails as employee salary structures move through a maker, reviewer and
 * checker workflow. The method reads the ReviewerReq setup flag and loads the current user's
 * checker, reviewer and own email lists, dropping blank and invalid entries. It then picks
 * recipients and wording from makerCheckerType ("M", "R" or "C") and from whether employees were
 * approved or rejected. For "R" and "C" it looks up user records for the affected employee codes
 * and sends one mail per distinct email found. It returns the status of the last send attempted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Configuration;
using DaldeNix.DAL;
using SpineEssData;
using SpinePayCommon.BO;
using SylaTec;
using System.Collections.Concurrent;

namespace DaldeNix.BLL
{
	public partial class SalaryStructureManager
	{
		/// <summary>
		/// Both dictionaries map an employee code to a display value, and each listed employee is
		/// rendered as "Key-Value" on its own line. Either dictionary may be null or empty. A null
		/// makerCheckerType passes the first "M" comparison but throws at ToUpper, and the catch
		/// then returns false.
		/// </summary>
		private bool MakerReviewerCheckerMail(Dictionary<string, string> approvedEmp, Dictionary<string, string> rejectedEmp, string makerCheckerType)
		{
			try
			{
				bool isEmailSend = false;
                string emailBody = "";
                string emailsubject = "";
                SpinePayCommon.BLL.UserSpineManager userSpineManager = new SpinePayCommon.BLL.UserSpineManager(objSpineUserIdentity);

                SpineEmail spineEmail = new SpineEmail();

				string fromaddress = string.Empty;
                // objAppSetUpDB is a class field and is replaced on every call. The ReviewerReq
                // value goes through Val and then ToBoolean, so "1" gives 1 and then true. A
                // missing item becomes "" and then 0, which gives false.
                objAppSetUpDB = new SpinePayCommon.DAL.AppSetUpDB(mCompanyCode);
                // Reviewer Validation 
                bool ReviwerReq = Convert.ToBoolean(Microsoft.VisualBasic.Conversion.Val(objAppSetUpDB.GetItem("Masters", "ReviewerReq")?.SetupValue ?? ""));
				// When FromAddress is blank or missing, the guard further down skips every send
				// and the method returns false.
				fromaddress = ConfigurationManager.AppSettings["FromAddress"];

				var objUserSpine = userSpineManager.GetItem(objSpineUserIdentity.UserId);

				// EmailProcess starts true, so the recipient filtering below always runs and only
				// the maker's own address can later switch sending off.
				bool EmailProcess = true;
				string skipEmailValidation = ConfigurationManager.AppSettings["skipEmailValidation"];

				List<string> tostrChecker = objUserSpine.Checker_Email_Id?.Split(new char[] { ',' }).ToList();
				tostrChecker = (tostrChecker ?? new List<string>()).Where(x => !string.IsNullOrWhiteSpace(x)).ToList();

				List<string> tostrReviewer = objUserSpine.Reviewer_Email_Id?.Split(new char[] { ',' }).ToList();
				tostrReviewer = (tostrReviewer ?? new List<string>()).Where(x => !string.IsNullOrWhiteSpace(x)).ToList();

				if (EmailProcess)
				{
					// After RemoveAt the next entry shifts into index i, so i-- makes the loop
					// check it instead of skipping it. When the skipEmailValidation setting is
					// "Y", the seventh argument becomes false. Each call may overwrite the shared
					// ErrorMsg field.
					for (int i = 0; i < tostrChecker.Count; i++)
					{
						if (!Validate.InputString(tostrChecker[i], ref ErrorMsg, true, false, true, 80, skipEmailValidation == "Y" ? false : true, false, false, Validate.SpecialChar.Email_Special))
						{
							tostrChecker.RemoveAt(i); i--;
						}
					}

					for (int i = 0; i < tostrReviewer.Count; i++)
					{
						if (!Validate.InputString(tostrReviewer[i], ref ErrorMsg, true, false, true, 80, skipEmailValidation == "Y" ? false : true, false, false, Validate.SpecialChar.Email_Special))
						{
							tostrReviewer.RemoveAt(i); i--;
						}
					}
				}

				// The maker's own addresses are always passed as CC on every send below.
				var MakerEmail_cc = objUserSpine.Email?.Split(new char[] { ',' }).ToList();
				MakerEmail_cc = (MakerEmail_cc ?? new List<string>()).Where(x => !string.IsNullOrWhiteSpace(x)).ToList();

                // An empty maker address list stops all mail. The validation that follows checks
                // the whole Email string as one value, not each comma-separated part.
                if (MakerEmail_cc.Count == 0)
                {
                    EmailProcess = false;
                }
                else
                {
                    if (!Validate.InputString(objUserSpine.Email, ref ErrorMsg, true, false, true, 80, skipEmailValidation == "Y" ? false : true, false, false, Validate.SpecialChar.Email_Special))
                    {
                        EmailProcess = false;
                    }
                }
                



                List<string> emailToMakerCC = new List<string>();

				#region Mail For Maker
				// All sending needs both a sender address and a valid maker address.
				if (!string.IsNullOrWhiteSpace(fromaddress) && EmailProcess)
				{

					// For maker submissions, only the wording depends on ReviwerReq: "Review" when
					// a reviewer step exists, "Approval" otherwise. rejectedEmp is not used for
					// "M".
					if (makerCheckerType == "M")
					{
						if (approvedEmp != null && approvedEmp.Count > 0)
                        {
                            if(ReviwerReq)
                            { 
								emailBody = "<b> Please find below Employees which has been requested for Salary Structure Review :  </b></br> " +
								string.Join("</br>", approvedEmp.Select(a => a.Key + "-" + a.Value).ToList());
								emailsubject = "Submit For Salary Review";
								
							}
							else
							{ 
								emailBody = "<b> Please find below Employees which has been requested for Salary Structure Approval :  </b></br> " +
								string.Join("</br>", approvedEmp.Select(a => a.Key + "-" + a.Value).ToList());
								emailsubject = "Submit For Salary Approval";
							}
						}
					}

					#region Mail for Maker
					// Submissions skip the reviewer list when no reviewer is required and go
					// straight to the checkers. Otherwise they go only to the reviewers. In both
					// cases the maker is copied.
					if (!ReviwerReq && makerCheckerType.ToUpper() == "M" && (approvedEmp != null && approvedEmp.Count > 0))//Direct  HR Admin or Maker
					{
						isEmailSend = spineEmail.SendEmailSync(fromaddress, tostrChecker, emailsubject, emailBody, true, null, MakerEmail_cc);
					}
					else if (ReviwerReq && makerCheckerType.ToUpper() == "M" && (approvedEmp != null && approvedEmp.Count > 0))
					{
						isEmailSend = spineEmail.SendEmailSync(fromaddress, tostrReviewer, emailsubject, emailBody, true, null, MakerEmail_cc);
					}
					#endregion

					#region Mail For Reviewer And Checker
					else if (ReviwerReq && makerCheckerType.ToUpper() == "R" && ((approvedEmp != null && approvedEmp.Count > 0) || (rejectedEmp != null && rejectedEmp.Count > 0)))
					{
						#region Mail For Reviewer
						// This is the reviewer action, reached only when ReviwerReq is set.
						// Approved employees are forwarded to the checkers together with the email
						// of each looked-up user, using lookup flag false.
						if (approvedEmp != null && approvedEmp.Count > 0)
						{
							// The lookup returns UserSpine records with Email and UserMapCode.
							// Employees are grouped by Email. For example, records (E1, a@x) and
							// (E2, a@x) with approvedEmp {E1, E2} produce a single mail to a@x
							// listing both.
							var lstUserSpine = userSpineManager.GetUserEmailByEmpTCode(approvedEmp.Select(x => x.Key).ToList(), false);

							if (lstUserSpine != null && lstUserSpine.Count > 0)
							{
								foreach (var MakerEmail in lstUserSpine.Select(x => x.Email).Distinct().ToList())
								{
									// Matching is case-insensitive, and an employee is included
									// when its key equals the UserMapCode of any record sharing
									// this email.
									List<UserSpine> lstUserSpine_Approved = lstUserSpine.Where(x => x.Email.ToLower() == MakerEmail.ToLower()).ToList(); 

									var UserProcCCEmailNotification = approvedEmp.Where(x => lstUserSpine_Approved.Select(a => a.UserMapCode).Contains(x.Key));

									emailBody = "<b> Please find below Employees which has been requested for Salary Structure Approval :  </b></br> " +
										string.Join("</br>", UserProcCCEmailNotification.Select(a => a.Key + "-" + a.Value).ToList());
									emailsubject = "Submit For Salary Approval";

									// tostrChecker is shared across iterations. The address is
									// added only for this send and removed right after, so it does
									// not carry into the next mail. Distinct avoids sending twice
									// when it is already a checker.
									tostrChecker.Add(MakerEmail);

									// isEmailSend is overwritten on each iteration, so only the
									// last mail's result survives.
									isEmailSend = spineEmail.SendEmailSync(fromaddress, tostrChecker.ToList().Distinct().ToList(), emailsubject, emailBody, true, null, MakerEmail_cc.ToList().Distinct().ToList());
									tostrChecker.Remove(MakerEmail);
								}
							}
                        }
						#endregion


						#region Mail For Maker
						// Reviewer rejections follow the same grouping, but the wording says the
						// rejection came from the reviewer. They still go to the checkers plus
						// each looked-up email.
						if (rejectedEmp != null && rejectedEmp.Count > 0)
						{
							var lstUserSpine = userSpineManager.GetUserEmailByEmpTCode(rejectedEmp.Select(x => x.Key).ToList(), false);

							if (lstUserSpine != null && lstUserSpine.Count > 0)
							{
								foreach (var MakerEmail in lstUserSpine.Select(x => x.Email).Distinct().ToList())
								{
									var lstUserSpine_Reject = lstUserSpine.Where(x => x.Email.ToLower() == MakerEmail.ToLower()).ToList();

									var UserRejCCEmailNotification = rejectedEmp.Where(x => lstUserSpine_Reject.Select(a => a.UserMapCode).Contains(x.Key));

									emailBody = "<b>Please find below Employees which has been rejected for Salary Structure by reviewer :  </b></br> " +
										string.Join("</br>", UserRejCCEmailNotification.Select(a => a.Key + "-" + a.Value).ToList());
									emailsubject = "Rejected For Salary Structure";

									tostrChecker.Add(MakerEmail);

									isEmailSend = spineEmail.SendEmailSync(fromaddress, tostrChecker.ToList().Distinct().ToList(), emailsubject, emailBody, true, null, MakerEmail_cc.ToList().Distinct().ToList());
									tostrChecker.Remove(MakerEmail);
								}
							}
						}
						#endregion
					}
					#endregion

					#region Mail For Checker and Reviewer depend on Checker
					else if (makerCheckerType.ToUpper() == "C" && ((approvedEmp != null && approvedEmp.Count > 0) || (rejectedEmp != null && rejectedEmp.Count > 0)))
					{
						#region Reviewer
						// For the checker action with a reviewer step, the lookup passes true
						// instead of false. The records it returns choose the extra recipient,
						// while checkers and the maker CC stay the same.
						if (ReviwerReq)
						{
							if (approvedEmp != null && approvedEmp.Count > 0)
							{
								var lstUserSpine = userSpineManager.GetUserEmailByEmpTCode(approvedEmp.Select(x => x.Key).ToList(), true);

								if (lstUserSpine != null && lstUserSpine.Count > 0)
								{
									foreach (var MKRVEmail in lstUserSpine.Select(x => x.Email).Distinct().ToList())
									{
										List<UserSpine> lstUserSpine_Approved = lstUserSpine.Where(x => x.Email.ToLower() == MKRVEmail.ToLower()).ToList();

										var UserProcCCEmailNotification = approvedEmp.Where(x => lstUserSpine_Approved.Select(a => a.UserMapCode).Contains(x.Key));

										emailBody = "<b>Please find below Employees which has been approved for Salary Structure :  </b></br> " +
											string.Join("</br>", UserProcCCEmailNotification.Select(a => a.Key + "-" + a.Value).ToList());					

										tostrChecker.Add(MKRVEmail);

										emailsubject = "Approved For Salary Structure";
										isEmailSend = spineEmail.SendEmailSync(fromaddress, tostrChecker.ToList().Distinct().ToList(), emailsubject, emailBody, true, null, MakerEmail_cc.ToList().Distinct().ToList());
										tostrChecker.Remove(MKRVEmail);
									}
								}
							}

							// Rejections in this branch use the same per-email grouping and
							// add-then-remove handling of tostrChecker as the approvals above.
							if (rejectedEmp != null && rejectedEmp.Count > 0)
							{
								var lstUserSpine = userSpineManager.GetUserEmailByEmpTCode(rejectedEmp.Select(x => x.Key).ToList(), true);

								if (lstUserSpine != null && lstUserSpine.Count > 0)
								{
									foreach (var MKRVEmail in lstUserSpine.Select(x => x.Email).Distinct().ToList())
									{
										List<UserSpine> lstUserSpine_Reject = lstUserSpine.Where(x => x.Email.ToLower() == MKRVEmail.ToLower()).ToList();

										var UserRejCCEmailNotification = rejectedEmp.Where(x => lstUserSpine_Reject.Select(a =>a.UserMapCode).Contains(x.Key));


										emailBody = "<b>Please find below Employees which has been rejected for Salary Structure :  </b></br> " +
											string.Join("</br>", UserRejCCEmailNotification.Select(a => a.Key + "-" + a.Value).ToList());					

										tostrChecker.Add(MKRVEmail);

										emailsubject = "Rejected For Salary Structure";
										isEmailSend = spineEmail.SendEmailSync(fromaddress, tostrChecker.ToList().Distinct().ToList(), emailsubject, emailBody, true, null, MakerEmail_cc.ToList().Distinct().ToList());
										tostrChecker.Remove(MKRVEmail);

									}
								}
							}
						}
						#endregion

						#region Maker
						else
						{
							// With no reviewer step, the checker's approvals are looked up with
							// flag false. Each group goes to the checkers plus that email.
							if (approvedEmp != null && approvedEmp.Count > 0)
							{
								var lstUserSpine = userSpineManager.GetUserEmailByEmpTCode(approvedEmp.Select(x => x.Key).ToList(), false);

								if (lstUserSpine != null && lstUserSpine.Count > 0)
								{
									foreach (var MakerEmail in lstUserSpine.Select(x => x.Email).Distinct().ToList())
									{
										List<UserSpine> lstUserSpine_Approved = lstUserSpine.Where(x => x.Email.ToLower() == MakerEmail.ToLower()).ToList();
										var UserProcCCEmailNotification = approvedEmp.Where(x => lstUserSpine_Approved.Select(a => a.UserMapCode).Contains(x.Key));

										emailBody = "<b>Please find below Employees which has been approved for Salary Structure :  </b></br> " +
											string.Join("</br>", UserProcCCEmailNotification.Select(a => a.Key + "-" + a.Value).ToList());					

										tostrChecker.Add(MakerEmail);

										emailsubject = "Approved For Salary Structure";
										isEmailSend = spineEmail.SendEmailSync(fromaddress, tostrChecker.ToList().Distinct().ToList(), emailsubject, emailBody, true, null, MakerEmail_cc.ToList().Distinct().ToList());
										tostrChecker.Remove(MakerEmail);
									}
								}
							}

							// Without a reviewer step, the checker's rejections use the same
							// false-flag lookup and per-email sending.
							if (rejectedEmp != null && rejectedEmp.Count > 0)
							{
								var lstUserSpine = userSpineManager.GetUserEmailByEmpTCode(rejectedEmp.Select(x => x.Key).ToList(), false);

								if (lstUserSpine != null && lstUserSpine.Count > 0)
								{
									foreach (var MakerEmail in lstUserSpine.Select(x => x.Email).Distinct().ToList())
									{
										List<UserSpine> lstUserSpine_Approved = lstUserSpine.Where(x => x.Email.ToLower() == MakerEmail.ToLower()).ToList();
										var UserRejCCEmailNotification = rejectedEmp.Where(x => lstUserSpine_Approved.Select(a => a.UserMapCode).Contains(x.Key));

										emailBody = "<b>Please find below Employees which has been rejected for Salary Structure :  </b></br> " +
											string.Join("</br>", UserRejCCEmailNotification.Select(a => a.Key + "-" + a.Value).ToList());					

										tostrChecker.Add(MakerEmail);

										emailsubject = "Rejected For Salary Structure";
										isEmailSend = spineEmail.SendEmailSync(fromaddress, tostrChecker.ToList().Distinct().ToList(), emailsubject, emailBody, true, null, MakerEmail_cc.ToList().Distinct().ToList());
										tostrChecker.Remove(MakerEmail);
									}
								}
							}
						}
						#endregion
					}
					#endregion

				}
				#endregion



				// This is false when no branch matched, a lookup returned nothing, or every send
				// failed on the last attempt.
				return isEmailSend;
			}
			catch (Exception)
			{
				// Every exception, whether from setup, lookup, validation or sending, is reported
				// as false, the same as when no mail was due.
				return false;
			}
		}
	}

}
