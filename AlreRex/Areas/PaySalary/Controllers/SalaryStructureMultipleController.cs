/*
 * Serves the screen for salary structures of many employees at once. It loads a grid of employees
 * that match the posted filters, moves their structures through the maker, checker and reviewer
 * steps, and imports structures from an uploaded text or CSV file. The constructor reads the
 * session identity and the query string once per request and fills the fields that each action
 * passes to a fresh SalaryStructureManager. Filters travel between requests in TempData under
 * "SalaryStructureMultipleStandardFilters": the LoadForm POST stores them, and the save-style
 * actions redirect to the LoadForm GET, which reads them back and refills the grid. Outcomes reach
 * the user as toasts, or through a ShowWarning TempData entry that holds either false or the
 * budget message text.
 */
using RestSharp;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using System.Web.Mvc;
using FarPoint.Mvc.Spread;
using Newtonsoft.Json;
using AlreRex.Models;
using SylaTec;
using AlreRex.Areas.GeneralUtility.Controllers;
using System.Web.UI;
using System.Web.UI.WebControls;
using DraroTro.BO;
using SpinePayCommon.BLL;
using SpinePayCommon.BO;
using SpineDBHelper;
using DaldeNix.BLL;
using AlreRex.Areas.PaySalary.Models;
using System.Web.Security;
using DraroTro.BO.Salary;
using System.Xml.Serialization;
using System.Xml.XPath;
using FarPoint.Web.Spread;
using Microsoft.VisualBasic;
using FpSpread = FarPoint.Mvc.Spread.FpSpread;

namespace AlreRex.Areas.PaySalary.Controllers
{
    [SkipDecryptActionParam]
    public class SalaryStructureMultipleController : Controller
    {
        #region "Variables"
        /// <summary>
        /// Set in the constructor from the "type" query value: "p" gives Multiple_Propose and "s"
        /// gives Multiple_Regular. Any other value leaves the enum's default, which then reaches
        /// every SalaryStructureManager this controller builds.
        /// </summary>
        DraroTro.BO.Salary.SalaryStructure.SalaryPayType SalaryPayType;
        /// <summary>
        /// Stays null when the session holds no entry under "SpineUserIdentity" plus the session
        /// ID. Code that reads its properties, such as UserMapId in CheckUserAuth, would then
        /// throw.
        /// </summary>
        SpineUserIdentity objSpineUserIdentity = null;        
        SalaryStructureManager objSalaryStructureManager = null;

        /// <summary>
        /// The exact value of the makerCheckerType query parameter, or empty. It is compared with
        /// "C" and "R" to choose titles and dropdown labels, and it is handed to the manager on
        /// load and save.
        /// </summary>
        string makerCheckerType = "";
        /// <summary>
        /// Holds the raw query text; SaveSalaryStucture saves past a budget limit only when this is
        /// the exact string "True".
        /// </summary>
        string saveIfBudgetExceed = "";
        /// <summary>
        /// Found by a substring search of the whole query string rather than by parameter lookup,
        /// and read only by Import.
        /// </summary>
        string makerCheckerImport = "";
        string checkerAction = "";

        /// <summary>
        /// Virtual folder for uploaded import files. Import appends the uploaded file name to it,
        /// and GetImportColumns hands it to the uploader widget.
        /// </summary>
        String sImportFileUploadPath = CommonController.SalaryStructurePath;
        /// <summary>
        /// Virtual folder for the generated sample import file that GetImportColumns writes and
        /// DownloadSample serves.
        /// </summary>
        String sSampleFileUploadPath = CommonController.ImportSampleFilePath;

        #endregion

        #region "Constructor"
        /// <summary>
        /// Runs once per request because MVC builds a new controller for each request, so every
        /// field reflects only the current session and query string.
        /// </summary>
        public SalaryStructureMultipleController()
        {
            // The session key carries the session ID as a suffix. Without a stored identity the
            // whole block is skipped and every field keeps its initial value.
            if (System.Web.HttpContext.Current.Session["SpineUserIdentity" + System.Web.HttpContext.Current.Session.SessionID] != null)
            {
                // The stored session value is decrypted and deserialized back into the identity
                // object that each manager below receives.
                objSpineUserIdentity = (SpineUserIdentity)Validate.Decrypt_Deserialize_Object<SpineUserIdentity>(System.Web.HttpContext.Current.Session["SpineUserIdentity" + System.Web.HttpContext.Current.Session.SessionID]);

                // A matched route is needed so that GetRequiredString can read the action name,
                // which decides below whether " Entry" is added to the title.
                if (System.Web.HttpContext.Current.Request.RequestContext.RouteData.Route != null)
                {
                    string action = System.Web.HttpContext.Current.Request.RequestContext.RouteData.GetRequiredString("action");

                    makerCheckerType = Convert.ToString(System.Web.HttpContext.Current.Request.QueryString["makerCheckerType"] ?? "");
                    saveIfBudgetExceed = Convert.ToString(System.Web.HttpContext.Current.Request.QueryString["saveIfBudgetExceed"] ?? "");

                    // The checks run in the order M, C, R on the raw query text, and the first
                    // match wins. For "type=p&makerCheckerType=C" the result is "C"; a query with
                    // none of the three leaves makerCheckerImport empty.
                    if (System.Web.HttpContext.Current.Request.QueryString.ToString().Contains("makerCheckerType=M"))
                    {
                        makerCheckerImport = "M";
                    }
                    else if (System.Web.HttpContext.Current.Request.QueryString.ToString().Contains("makerCheckerType=C"))
                    {
                        makerCheckerImport = "C";
                    }
                    else if (System.Web.HttpContext.Current.Request.QueryString.ToString().Contains("makerCheckerType=R"))
                    {
                        makerCheckerImport = "R";
                    }

                    // For type "p" the page header depends on the step: the checker and the
                    // reviewer each get their own header, and maker or empty falls back to the
                    // proposal header.
                    if (Convert.ToString(System.Web.HttpContext.Current.Request.QueryString["type"] ?? "") == "p")
                    {
                        UserPageManager objUserPageManager = new UserPageManager(objSpineUserIdentity);

                        if (makerCheckerType == "C")
                        {
                            ViewBag.Title = objUserPageManager.GetPageHeader("sal_struct_approve");                            
                        }
                        else if (makerCheckerType == "R")
                        {
                            ViewBag.Title = objUserPageManager.GetPageHeader("sal_struct_review");                            
                        }
                        else
                        {
                            ViewBag.Title = objUserPageManager.GetPageHeader("prop_struct_multiple");                            
                        }
                        this.SalaryPayType = DraroTro.BO.Salary.SalaryStructure.SalaryPayType.Multiple_Propose;
                    }
                    else if (Convert.ToString(System.Web.HttpContext.Current.Request.QueryString["type"] ?? "") == "s")
                    {
                        UserPageManager objUserPageManager = new UserPageManager(objSpineUserIdentity);
                        // Type "s" has a single header whatever the step.
                        ViewBag.Title = objUserPageManager.GetPageHeader("sal_struct_multiple");                        
                        this.SalaryPayType = DraroTro.BO.Salary.SalaryStructure.SalaryPayType.Multiple_Regular;
                    }

                    // Only Index and Home, the action name of BackToIndex, keep the bare title;
                    // every grid or post action gets the " Entry" suffix.
                    if (action != "Index" && action != "Home")
                        ViewBag.Title += " Entry";                   
                }
            }
        }
        #endregion

        #region "Index"
        [OnActionFilter(ValidateRequestType = true, RequestPara1 = "type", RequestPara1Values = new string[] { "p|149|3", "p|133|3", "p|196|3", "s|64|3" },
            RequestPara2 = "makerCheckerType", RequestPara2Values = new string[] { "M", "C", "R", "" })]
        public ActionResult Index()
        {
            // Rebuilds the uploader settings, the column list and the sample file on every visit
            // so that the Index view can offer import.
            GetImportColumns();
            ViewBag.MakerCheckerType = makerCheckerType;

            // The view reads ShowWarning. False means no budget message is pending, while a
            // save-style action may have left the budget text here.
            if (TempData["ShowWarning"] == null) TempData["ShowWarning"] = false;

            PaySalaryBO objModel = new PaySalaryBO();
            // Defaults the filter panel to current employees.
            objModel.objStandardFilters.EmployeeStatus = "Current";
            return View(objModel);
        }

        [HttpGet, ActionName("LoadForm")]
        [OnActionFilter(ValidateRequestType = true, RequestPara1 = "type", RequestPara1Values = new string[] { "p|149|0", "p|133|0", "p|196|0", "s|64|0" },
            RequestPara2 = "makerCheckerType", RequestPara2Values = new string[] { "M", "C", "R", "" })]
        public ActionResult LoadFormGetMethod([MvcSpread(true)] FpSpread FpSpreadAllEmployees)
        {
            PaySalaryBO objModel = new PaySalaryBO();
            // "N" preselects Pending in the checker action dropdown.
            SetCheckerAction("N");

            // Mostly reached by redirect from the save-style actions, so the filters come from
            // TempData rather than the form. Reading TempData marks the entry for removal once
            // this request ends.
            StandardFilters objStandardFilters = (StandardFilters)TempData["SalaryStructureMultipleStandardFilters"];
            // RangeLeft is forced to true here and in the POST, so every grid fill runs with it
            // set.
            if (objStandardFilters != null) objStandardFilters.RangeLeft = true;

            AppSetUpManager objbudgetedapp = new AppSetUpManager(objSpineUserIdentity);
            // Conversion.Val turns the setup text into a number, and Convert.ToBoolean treats any
            // non-zero number as true. "1" gives true; a missing item or "" gives 0 and so false.
            ViewBag.ReviewerReq = Convert.ToBoolean(Conversion.Val(objbudgetedapp.GetItem("Masters", "ReviewerReq")?.SetupValue ?? ""));

            objModel.objStandardFilters = objStandardFilters;
            ViewBag.MakerCheckerType = makerCheckerType;

            if (objStandardFilters != null)
            {
                // ExtraFilterCond carries the current step into the filter object that the manager
                // receives.
                objStandardFilters.ExtraFilterCond = makerCheckerType;
                objSalaryStructureManager = new SalaryStructureManager(SalaryPayType, objSpineUserIdentity);

                bool blnLockedSalStruct = false;

                // The return value is the number of employees loaded. The out flag, when true,
                // produces the locked-employees notice below.
                objModel.NoOfEmployees = objSalaryStructureManager.FillSpreadMultipleSalary(FpSpreadAllEmployees, objStandardFilters, out blnLockedSalStruct, makerCheckerType, true);
                
                if (objModel.NoOfEmployees > 0)
                {
                    // The notice about pending records appears only for the checker step, and only
                    // when the fill reported no error.
                    if (objSalaryStructureManager.ErrorMsg == string.Empty && makerCheckerType == "C")
                    {
                        this.AddToastMessage("Information", "It is Fetching Remaining Records Which Are Pending.", ToastType.Info);
                    }

                    if (objSalaryStructureManager.ErrorMsg != string.Empty)
                    {
                        this.AddToastMessage("Error", objSalaryStructureManager.ErrorMsg, ToastType.Error);
                    }

                    if (blnLockedSalStruct)
                    {
                        this.AddToastMessage("", "Some of selected employees are locked because salary structure is not approved.", ToastType.Info);
                    }
                }
                else
                {
                    // With no rows, the manager's error takes priority over the generic
                    // no-employee message, and the user goes back to the Index view.
                    if (objSalaryStructureManager.ErrorMsg != string.Empty)
                    {
                        this.AddToastMessage("Error", objSalaryStructureManager.ErrorMsg, ToastType.Error);
                    }
                    else
                    {
                        this.AddToastMessage("", SylaTec.Properties.Resources.NoEmployeeFound, ToastType.Info);
                    }
                    GetImportColumns();
                    return View("Index", objModel);
                }

                // Writes the filters back so the next redirect here can reload the same grid. The
                // empty branch above does not restore them, so a later redirect there lands on the
                // blank Index.
                TempData["SalaryStructureMultipleStandardFilters"] = objStandardFilters;

                GetImportColumns();
                return View(objModel);
            }
            else
            {
                // Direct navigation with no stored filters shows an empty Index.
                GetImportColumns();
                return View("Index", new PaySalaryBO());
            }
        }

        [HttpPost, ActionName("LoadForm")]
        [ValidateAntiForgeryToken]
        [OnActionFilter(ValidateRequestType = true, RequestPara1 = "type", RequestPara1Values = new string[] { "p|149|0", "p|133|0", "p|196|0", "s|64|0" },
            RequestPara2 = "makerCheckerType", RequestPara2Values = new string[] { "M", "C", "R", "" })]
        public ActionResult LoadFormPostMethod([MvcSpread(true)] FpSpread FpSpreadAllEmployees, StandardFilters objStandardFilters)
        {
            PaySalaryBO objModel = new PaySalaryBO();

            // Stored before the fill so that later redirects from Save, Approve and the other
            // actions reload this same selection.
            TempData["SalaryStructureMultipleStandardFilters"] = objStandardFilters;
            objStandardFilters.ExtraFilterCond = makerCheckerType;
            objStandardFilters.RangeLeft = true;

            objSalaryStructureManager = new SalaryStructureManager(SalaryPayType, objSpineUserIdentity);

            bool blnLockedSalStruct = false;

            objModel.NoOfEmployees = objSalaryStructureManager.FillSpreadMultipleSalary(FpSpreadAllEmployees, objStandardFilters, out blnLockedSalStruct, makerCheckerType, true);

            // MakerCheckerTemp holds the step value used for this fill; ViewBag.MakerCheckerType
            // below is set from the same value.
            TempData["MakerCheckerTemp"] = objStandardFilters.ExtraFilterCond;

            AppSetUpManager objbudgetedapp = new AppSetUpManager(objSpineUserIdentity);
            ViewBag.ReviewerReq = Convert.ToBoolean(Conversion.Val(objbudgetedapp.GetItem("Masters", "ReviewerReq")?.SetupValue ?? ""));
            ViewBag.MakerCheckerType = objStandardFilters.ExtraFilterCond;
            SetCheckerAction("N");

            // Unlike the GET path, a successful fill here shows no pending-records notice for the
            // checker step.
            if (objModel.NoOfEmployees > 0)
            {
                if (objSalaryStructureManager.ErrorMsg != string.Empty)
                {
                    this.AddToastMessage("Error", objSalaryStructureManager.ErrorMsg, ToastType.Error);
                }

                if (blnLockedSalStruct)
                {
                    this.AddToastMessage("", "Some of selected employees are locked because salary structure is not approved.", ToastType.Info);
                }

                objModel.objStandardFilters = objStandardFilters;                
                return View(objModel);
            }
            else
            {
                if (objSalaryStructureManager.ErrorMsg != string.Empty)
                {
                    this.AddToastMessage("Error", objSalaryStructureManager.ErrorMsg, ToastType.Error);
                }
                else
                {
                    this.AddToastMessage("", SylaTec.Properties.Resources.NoEmployeeFound, ToastType.Info);
                }
                GetImportColumns();
                // The filters stay in the model so the Index form shows what was searched.
                objModel.objStandardFilters = objStandardFilters;
                return View("Index", objModel);
            }
        }

        /// <summary>
        /// Returns to Index with the last filters prefilled. Reading TempData removes the entry
        /// after this request unless it is stored again.
        /// </summary>
        [ActionName("Home")]
        [OnActionFilter(ValidateRequestType = true, RequestPara1 = "type", RequestPara1Values = new string[] { "p|149|3", "p|133|3", "p|196|3", "s|64|3" },
            RequestPara2 = "makerCheckerType", RequestPara2Values = new string[] { "M", "C", "R", "" })]
        public ActionResult BackToIndex()
        {
            PaySalaryBO objModel = new PaySalaryBO();
            if (TempData["SalaryStructureMultipleStandardFilters"] != null)
            {
                // The filter object from the last grid load, if any, prefills the Index form.
                objModel.objStandardFilters = (StandardFilters)TempData["SalaryStructureMultipleStandardFilters"];
            }
            GetImportColumns();
            ViewBag.MakerCheckerType = makerCheckerType;
            if (TempData["ShowWarning"] == null) TempData["ShowWarning"] = false;
            return View("Index", objModel);
        }
        #endregion

        #region "Spread and Posting Methods"
        /// <summary>
        /// Bound to the UpdateCommand event of the FpSpreadAllEmployees grid. It only makes sure
        /// ShowWarning has a value and then renders the LoadForm view again.
        /// </summary>
        [MvcSpreadEvent("UpdateCommand", "FpSpreadAllEmployees")]
        ActionResult UpdateCommand(Object sender, SpreadCommandEventArgs e)
        {
            FpSpread sp = (FpSpread)sender;
            int x = (int)e.CommandArgument;
            
            ArrayList lstCols = new ArrayList();
            lstCols = e.EditValues;

            if (TempData["ShowWarning"] == null) TempData["ShowWarning"] = false;

            return View("LoadForm");
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [OnActionFilter(ValidateRequestType = true, RequestPara1 = "type", RequestPara1Values = new string[] { "p|133|0", "p|149|0", "p|196|0", "s|64|0" },
        RequestPara2 = "makerCheckerType", RequestPara2Values = new string[] { "M", "C", "R", "" },
        RequestPara3 = "saveIfBudgetExceed", RequestPara3Values = new string[] { "True", "False" })]
        public ActionResult Save([MvcSpread(true)] FpSpread FpSpreadAllEmployees, [MvcSpread(true)] FpSpread FpSpreadSingleEmployee)
        {
            int Success = 0;
            string strErrLog = "";
            // An empty saveType marks a plain save. Submit and Review pass "S", Approve passes "A"
            // and Reject passes "R".
            Success = SaveSalaryStucture(FpSpreadAllEmployees, FpSpreadSingleEmployee, "", ref strErrLog);
            // The manager can succeed and still report a budget overrun in the same error text. A
            // return of 3 with a log containing "Budget limit" shows only the warning, with no
            // success toast.
            if (Success > 0 && strErrLog.Contains("Budget limit"))
            {
                TempData["ShowWarning"] = strErrLog;
            }
            else if (Success > 0)
            {
                this.AddToastMessage("Success", SylaTec.Properties.Resources.SaveSuccess, ToastType.Success);
            }
            else
            {
                this.AddToastMessage("Error", strErrLog, ToastType.Error);
            }

            if (TempData["ShowWarning"] == null) TempData["ShowWarning"] = false;

            TempData["ButtonType"] = "Save";

            // Redirects to the LoadForm GET with the same type and makerCheckerType, so the grid
            // reloads from the filters kept in TempData; saveIfBudgetExceed is not carried over.
            return RedirectToAction("LoadForm", new { type = Convert.ToString(System.Web.HttpContext.Current.Request.QueryString["type"] ?? ""), makerCheckerType = Convert.ToString(System.Web.HttpContext.Current.Request.QueryString["makerCheckerType"] ?? "") });
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [OnActionFilter(ValidateRequestType = true, RequestPara1 = "type", RequestPara1Values = new string[] { "p|133|0", "p|196|0", "s|64|0" },
        RequestPara2 = "makerCheckerType", RequestPara2Values = new string[] { "M", "R", "C", "" },
        RequestPara3 = "saveIfBudgetExceed", RequestPara3Values = new string[] { "True", "False" })]
        public ActionResult Submit([MvcSpread(true)] FpSpread FpSpreadAllEmployees, [MvcSpread(true)] FpSpread FpSpreadSingleEmployee)
        {
            int Success = 0;
            string strErrLog = "";
            // Records in TempData which button caused this save, for the next request.
            TempData["ButtonType"] = "Submit";

            Success = SaveSalaryStucture(FpSpreadAllEmployees, FpSpreadSingleEmployee, "S", ref strErrLog);
            // A budget warning sends the user back to the grid to see it; any other outcome ends
            // on Index.
            if (Success > 0 && strErrLog.Contains("Budget limit"))
            {
                TempData["ShowWarning"] = strErrLog;
                return RedirectToAction("LoadForm", new { type = Convert.ToString(System.Web.HttpContext.Current.Request.QueryString["type"] ?? ""), makerCheckerType = Convert.ToString(System.Web.HttpContext.Current.Request.QueryString["makerCheckerType"] ?? "") });
            }
            else
            {
                if (Success > 0)
                {
                    this.AddToastMessage("Success", SylaTec.Properties.Resources.SaveSuccess, ToastType.Success);
                }
                else
                {
                    this.AddToastMessage("Error", strErrLog, ToastType.Error);
                }

                if (TempData["ShowWarning"] == null) TempData["ShowWarning"] = false;

                // Redirecting to Index leaves the filters in TempData unread, so they remain
                // available to a following LoadForm or Home request.
                return RedirectToAction("Index", new { type = Convert.ToString(System.Web.HttpContext.Current.Request.QueryString["type"] ?? ""), makerCheckerType = Convert.ToString(System.Web.HttpContext.Current.Request.QueryString["makerCheckerType"] ?? "") });
            }
        }

        //Approve
        [HttpPost]
        [ValidateAntiForgeryToken]
        [OnActionFilter(ValidateRequestType = true, RequestPara1 = "type", RequestPara1Values = new string[] { "p|149|0", "s|64|0" },
        RequestPara2 = "makerCheckerType", RequestPara2Values = new string[] { "M", "C", "" },
        RequestPara3 = "saveIfBudgetExceed", RequestPara3Values = new string[] { "True", "False" })]
        public ActionResult Approve([MvcSpread(true)] FpSpread FpSpreadAllEmployees, [MvcSpread(true)] FpSpread FpSpreadSingleEmployee)
        {
            int Success = 0;
            string strErrLog = "";
            TempData["ButtonType"] = "Approve";
            // "A" marks approval. Unlike Submit, both outcomes return to the grid.
            Success = SaveSalaryStucture(FpSpreadAllEmployees, FpSpreadSingleEmployee, "A", ref strErrLog);
            if (Success > 0 && strErrLog.Contains("Budget limit"))
            {
                TempData["ShowWarning"] = strErrLog;
                return RedirectToAction("LoadForm", new { type = Convert.ToString(System.Web.HttpContext.Current.Request.QueryString["type"] ?? ""), makerCheckerType = Convert.ToString(System.Web.HttpContext.Current.Request.QueryString["makerCheckerType"] ?? "") });
            }
            else
            {
                if (Success > 0)
                {
                    this.AddToastMessage("Success", SylaTec.Properties.Resources.SaveSuccess, ToastType.Success);
                }
                else
                {
                    this.AddToastMessage("Error", strErrLog, ToastType.Error);
                }

                if (TempData["ShowWarning"] == null) TempData["ShowWarning"] = false;

                return RedirectToAction("LoadForm", new { type = Convert.ToString(System.Web.HttpContext.Current.Request.QueryString["type"] ?? ""), makerCheckerType = Convert.ToString(System.Web.HttpContext.Current.Request.QueryString["makerCheckerType"] ?? "") });
            }
        }

        //Import
        [OnActionFilter(ValidateRequestType = true, RequestPara1 = "type", RequestPara1Values = new string[] { "p|149|0", "p|133|0", "p|196|0", "s|64|0" },
       RequestPara2 = "makerCheckerType", RequestPara2Values = new string[] { "M", "C", "R", "" })]
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Import([MvcSpread(true)] FpSpread FpSpread1, FileUploder objFileUploder)
        {
            string result = "";
            string downloadFileName = "ImportStructureErrorLog";
            // An empty saved name means no upload reached the server. It gets the Result/Message
            // JSON shape instead of the type/content shape the other outcomes use.
            if (!string.IsNullOrEmpty(objFileUploder.savedFileName))
            {
                SalaryStructureManager objCommonManager = new SalaryStructureManager(SalaryPayType, objSpineUserIdentity);

                string sFullFileName = CommonController.GetServerMapPath(sImportFileUploadPath + objFileUploder.savedFileName);
                // The folder is normalised to a full path that ends in a separator, so the prefix
                // test compares whole folder names. With "C:\Data\Salary\", a name that resolves
                // to "C:\Data\SalaryOld\x.txt" fails, and so does one that uses ".." to leave the
                // folder.
                string sImportDir = Path.GetFullPath(CommonController.GetServerMapPath(sImportFileUploadPath));
                if (!sImportDir.EndsWith(Path.DirectorySeparatorChar.ToString())) sImportDir += Path.DirectorySeparatorChar;
                if (!Path.GetFullPath(sFullFileName).StartsWith(sImportDir, StringComparison.OrdinalIgnoreCase))
                {
                    return Json(new { Result = false, Message = "Please upload the file" }, JsonRequestBehavior.AllowGet);
                }
                List<string> lstInvalidRecords = new List<string>();
                string sErrLogPath = CommonController.GetServerMapPath(CommonController.SalaryStructureErrorLogPath);
                // The name gets a digit stamp down to milliseconds. "hh" is the 12-hour clock, so
                // morning and evening hours print alike.
                string sSavedFileName = downloadFileName + DateTime.Now.ToString("yyyyMMddhhmmssfff") + ".txt";
                StringBuilder sbError = new StringBuilder();

                // Passes makerCheckerImport, which comes from the raw query text, not
                // makerCheckerType. An empty result means the import ran; lstInvalidRecords
                // collects the employee codes that could not be imported.
                result = objCommonManager.ImportSalaryStructure(FpSpread1, sFullFileName, makerCheckerImport, ref lstInvalidRecords);

                // Partial success: the failed codes are written one per line under a heading to a
                // log file. The JSON gives the client the file name, its folder and the count,
                // e.g. "Failed to import salary structure for 2 employees."
                if (result == "" && lstInvalidRecords != null && lstInvalidRecords.Count > 0)
                {
                    if (!Directory.Exists(sErrLogPath)) Directory.CreateDirectory(sErrLogPath);

                    // A file left with the same stamped name is removed so the new log starts
                    // empty.
                    if (System.IO.File.Exists(sErrLogPath + sSavedFileName))
                    {
                        System.IO.File.Delete(sErrLogPath + sSavedFileName);
                    }


                    sbError.AppendLine("Failed to import salary structure for below mentioned employees.");

                    foreach (string empCode in lstInvalidRecords)
                    {
                        sbError.AppendLine(empCode);
                    }

                    using (StreamWriter streamWriter = new StreamWriter(sErrLogPath + sSavedFileName))
                    {
                        streamWriter.WriteLine(sbError.ToString());
                    }

                    return Json(new
                    {
                        type = "Success",
                        content = string.Format("Salary structure {0}", SylaTec.Properties.Resources.ImportSuccess),
                        contentType = "warning",
                        text = string.Format("Failed to import salary structure for {0} employees.", Convert.ToString(lstInvalidRecords.Count)),
                        fileName = sSavedFileName,
                        url = CommonController.SalaryStructureErrorLogPath
                    }, JsonRequestBehavior.AllowGet);
                }
                else if(result == "" && (lstInvalidRecords == null || lstInvalidRecords.Count == 0))
                {
                    // Full success with no failed employees returns no log details.
                    return Json(new { type = "Success", content = string.Format("Salary structure {0}", SylaTec.Properties.Resources.ImportSuccess) }, JsonRequestBehavior.AllowGet);
                }
                else if (result.Contains("Budget limit"))
                {
                    return Json(new { type = "Alert", content = result }, JsonRequestBehavior.AllowGet);
                }
                else if (result == SylaTec.Properties.Resources.NoEmployeeFound)
                {
                    return Json(new { type = "Info", content = "No employee(s) found to import data." }, JsonRequestBehavior.AllowGet);
                }
                else
                {
                    return Json(new { type = "Error", content = result }, JsonRequestBehavior.AllowGet);
                }
            }
            else
            {
                return Json(new { Result = false, Message = "Please upload the file" }, JsonRequestBehavior.AllowGet);
            }
        }

        /// <summary>
        /// Serves the generated sample file by name from the sample folder.
        /// </summary>
        [SkipDecryptActionParam]
        public ActionResult DownloadSample(string FileName)
        {
            try
            {
                // Uses the same folder-prefix test as Import. The requested name is resolved to a
                // full path and must stay under the sample folder, including its trailing
                // separator.
                string sampleDir = Path.GetFullPath(CommonController.GetServerMapPath(sSampleFileUploadPath));
                if (!sampleDir.EndsWith(Path.DirectorySeparatorChar.ToString()))
                {
                    sampleDir += Path.DirectorySeparatorChar;
                }
                string requestedPath = Path.GetFullPath(sampleDir + FileName);
                if (!requestedPath.StartsWith(sampleDir, StringComparison.OrdinalIgnoreCase))
                {
                    // Thrown so that the catch below answers a rejected name the same way as any
                    // other failure.
                    throw new UnauthorizedAccessException("File is outside the sample folder.");
                }

                // Sent as text/plain under the requested name.
                return File(requestedPath, "text/plain", FileName);
            }
            catch (Exception ex)
            {
                // A rejected name, or any exception while building the result, returns a JSON
                // string that names the requested file instead of a file.
                string result = string.Format("Error: In downloading file : {0}", FileName);
                return Json(result, JsonRequestBehavior.AllowGet);
            }
        }

        /// <summary>
        /// Checks in order that maker-checker is switched on, that the user is mapped, and, for the
        /// reviewer step, that reviewing is switched on. The first check that fails sets the
        /// message.
        /// </summary>
        public ActionResult CheckUserAuth(string makerCheckerType)
        {
            try
            {
                string errMsg = "";
                AppSetUpManager objbudgetedapp = new AppSetUpManager(objSpineUserIdentity);
                // Both flags use the Val-to-boolean rule: any non-zero setup value is true, and a
                // missing item is false.
                bool chkSalaryMakerChecker = Convert.ToBoolean(Conversion.Val(objbudgetedapp.GetItem("Masters", "SalaryMakerChecker")?.SetupValue ?? ""));
                bool chkReviewerReq = Convert.ToBoolean(Conversion.Val(objbudgetedapp.GetItem("Masters", "ReviewerReq")?.SetupValue ?? ""));
                if (chkSalaryMakerChecker == false)
                {
                    errMsg = " Please select option for salary structure to implement authorization rule for payroll users";
                }
                else if (!(objSpineUserIdentity.UserMapId > 0) && errMsg == "")
                {
                    errMsg = "Please map the employee with payroll users to implement authorization rule";
                }
                else if (chkReviewerReq == false && makerCheckerType == "R")
                {
                    errMsg = "Reviewer Setup is not activated. Contact to your administrator.";
                }
                // Result stays true whenever the checks ran, so callers must read errMsg; an empty
                // errMsg means every check passed.
                return Json(new { Result = true, errMsg = errMsg }, JsonRequestBehavior.AllowGet);
            }
            catch (Exception ex)
            {
                // Result is false only when an exception occurs, for example when UserMapId is
                // read with no session identity.
                return Json(new { Result = false }, JsonRequestBehavior.AllowGet);
            }
        }

        //Reject
        [HttpPost]
        [ValidateAntiForgeryToken]
        [OnActionFilter(ValidateRequestType = true, RequestPara1 = "type", RequestPara1Values = new string[] { "p|196|0", "s|64|0" },
        RequestPara2 = "makerCheckerType", RequestPara2Values = new string[] { "M", "C", "R", "" },
        RequestPara3 = "saveIfBudgetExceed", RequestPara3Values = new string[] { "True", "False" })]
        public ActionResult Reject([MvcSpread(true)] FpSpread FpSpreadAllEmployees, [MvcSpread(true)] FpSpread FpSpreadSingleEmployee)
        {
            int Success = 0;
            string strErrLog = "";
            TempData["ButtonType"] = "Reject";

            // "R" marks rejection. Both outcomes return to the grid.
            Success = SaveSalaryStucture(FpSpreadAllEmployees, FpSpreadSingleEmployee, "R", ref strErrLog);
            if (Success > 0 && strErrLog.Contains("Budget limit"))
            {
                TempData["ShowWarning"] = strErrLog;
                return RedirectToAction("LoadForm", new { type = Convert.ToString(System.Web.HttpContext.Current.Request.QueryString["type"] ?? ""), makerCheckerType = Convert.ToString(System.Web.HttpContext.Current.Request.QueryString["makerCheckerType"] ?? "") });
            }
            else
            {
                if (Success > 0)
                {
                    this.AddToastMessage("Success", SylaTec.Properties.Resources.SaveSuccess, ToastType.Success);
                }
                else
                {
                    this.AddToastMessage("Error", strErrLog, ToastType.Error);
                }

                if (TempData["ShowWarning"] == null) TempData["ShowWarning"] = false;

                return RedirectToAction("LoadForm", new { type = Convert.ToString(System.Web.HttpContext.Current.Request.QueryString["type"] ?? ""), makerCheckerType = Convert.ToString(System.Web.HttpContext.Current.Request.QueryString["makerCheckerType"] ?? "") });
            }
        }
        #endregion

        #region "Private Methods"
        /// <summary>
        /// Builds a fresh manager for each save and returns its result. Callers treat any value
        /// above zero as success and read ErrMsg for either an error or a budget warning.
        /// </summary>
        private int SaveSalaryStucture(FpSpread FpSpreadAllEmployees, FpSpread FpSpreadSingleEmployee, string saveType, ref string ErrMsg)
        {
            if (!String.IsNullOrEmpty(makerCheckerType))
            {
                List<AppSetUp> lstRuleset = new List<AppSetUp>();
                AppSetUpManager objbudgetedapp = new AppSetUpManager(objSpineUserIdentity);
                lstRuleset = objbudgetedapp.GetList("Masters", false);
            }

            // Only the exact text "True" turns this on; "true" or an empty value leave it false.
            bool saveBudgetExceed = false;
            if (saveIfBudgetExceed == "True") { saveBudgetExceed = true; }

            objSalaryStructureManager = new SalaryStructureManager(SalaryPayType, objSpineUserIdentity);

            // The current step in makerCheckerType and the action's saveType are passed
            // separately, so the same grid data can be saved, submitted, approved or rejected.
            return objSalaryStructureManager.SaveMultipleSalaryStructure(FpSpreadAllEmployees, FpSpreadSingleEmployee, makerCheckerType, saveType, ref ErrMsg, saveBudgetExceed);
        }

        /// <summary>
        /// Prepares the import panel for the Index and LoadForm views and regenerates the sample
        /// file on every call.
        /// </summary>
        private void GetImportColumns()
        {
            FileUploder objFileUploder = new FileUploder();
            objFileUploder.uploadPath = sImportFileUploadPath;
            // The uploader accepts only .txt and .csv files.
            objFileUploder.AcceptedExtensions = ".txt,.csv";

            ViewBag.fileUploader = objFileUploder;

            objSalaryStructureManager = new SalaryStructureManager(SalaryPayType, objSpineUserIdentity);
            // The column list is fetched twice: once for the view and once below to build the
            // captions for the sample file.
            ViewBag.lstColumnCodes = objSalaryStructureManager.GetMultipleStructImportCol();

            List<PageField> lstImportedFieldCaption = new List<PageField>();
            List<SalaryColumn> import = objSalaryStructureManager.GetMultipleStructImportCol();
            // A null or empty column list still produces a sample file, just with no captions.
            if (import != null && import.Count > 0)
            {
                foreach (SalaryColumn columns in import)
                {
                    // Captions keep the order of the returned columns, which sets the column order
                    // of the sample.
                    lstImportedFieldCaption.Add(new PageField { FieldCaption = columns.col_name });
                }
            }

            ImportManager objImportManager = new ImportManager(objSpineUserIdentity);
            string sSamplefilepath = CommonController.GetServerMapPath(sSampleFileUploadPath);
            string sFileName = "Sample_SalaryStructure.txt";
            ViewBag.sampleFileName = sFileName;
            // Any existing sample is deleted first, so the file written by CreateSample reflects
            // the current column set.
            if (System.IO.File.Exists(sSamplefilepath + sFileName))
            {
                System.IO.File.Delete(sSamplefilepath + sFileName);
            }

             objImportManager.CreateSample(sSamplefilepath, sFileName, lstImportedFieldCaption, null);
        }

        /// <summary>
        /// Renders the grid again after the checker action dropdown changes. The row count comes
        /// from the posted grid, and the model carries no filters.
        /// </summary>
        [HttpPost, ActionName("fpSpreadDropdownChange")]
        public ActionResult fpSpreadDropdownChange([MvcSpread(true)] FpSpread FpSpreadAllEmployees, string CheckerActionDropdown)
        {
            PaySalaryBO objModel = new PaySalaryBO();
            objModel.NoOfEmployees = FpSpreadAllEmployees.Rows.Count;

            objSalaryStructureManager = new SalaryStructureManager(SalaryPayType, objSpineUserIdentity);

            bool lockStatusChange = objSalaryStructureManager.fillActionDropdownSpread(FpSpreadAllEmployees, CheckerActionDropdown);

            // Passing the chosen value back keeps it selected in the rebuilt dropdown.
            SetCheckerAction(CheckerActionDropdown);

            return View("LoadForm", objModel);
        }

        /// <summary>
        /// Builds the checker action dropdown for the view and refreshes ViewBag.ReviewerReq.
        /// </summary>
        private void SetCheckerAction(string CheckerActionDropdown)
        {
            AppSetUpManager objbudgetedapp = new AppSetUpManager(objSpineUserIdentity);

            Dictionary<string, string> lstCheckerAction = null;
            // The reviewer step labels "Y" as Review, and every other step labels it Approve. "N"
            // is Pending and the empty key is Reject in both. For example, in checker mode with
            // "Y" passed in, Approve is shown as selected.
            if (makerCheckerType == "R")
            {
                lstCheckerAction = new Dictionary<string, string>()
                {
                    {"N","Pending"},
                    {"Y","Review"},
                    {"","Reject"}
                };
            }
            else
            {
                lstCheckerAction = new Dictionary<string, string>()
                {
                    {"N","Pending"},
                    {"Y","Approve"},
                    {"","Reject"}
                };
            }

            ViewBag.ReviewerReq = Convert.ToBoolean(Conversion.Val(objbudgetedapp.GetItem("Masters", "ReviewerReq")?.SetupValue ?? ""));
            // The dictionary's keys become option values and its values become the labels; the
            // passed value decides which option starts selected.
            ViewBag.CheckerActionDropdown = new SelectList(lstCheckerAction, "Key", "Value", CheckerActionDropdown);

        }

        //Review
        [HttpPost]
        [ValidateAntiForgeryToken]
        [OnActionFilter(ValidateRequestType = true, RequestPara1 = "type", RequestPara1Values = new string[] { "p|133|0", "p|196|0", "s|64|0" },
            RequestPara2 = "makerCheckerType", RequestPara2Values = new string[] { "M", "R", "" },
        RequestPara3 = "saveIfBudgetExceed", RequestPara3Values = new string[] { "True", "False" })]
        public ActionResult Review([MvcSpread(true)] FpSpread FpSpreadAllEmployees, [MvcSpread(true)] FpSpread FpSpreadSingleEmployee)
        {
            int Success = 0;
            string strErrLog = "";
            TempData["ButtonType"] = "Review";
            // Review posts with "S", the same saveType as Submit. Like Submit it ends on Index,
            // unless a budget warning sends the user back to the grid.
            Success = SaveSalaryStucture(FpSpreadAllEmployees, FpSpreadSingleEmployee, "S", ref strErrLog);
            if (Success > 0 && strErrLog.Contains("Budget limit"))
            {
                TempData["ShowWarning"] = strErrLog;
                return RedirectToAction("LoadForm", new { type = Convert.ToString(System.Web.HttpContext.Current.Request.QueryString["type"] ?? ""), makerCheckerType = Convert.ToString(System.Web.HttpContext.Current.Request.QueryString["makerCheckerType"] ?? "") });
            }
            else
            {
                if (Success > 0)
                {
                    this.AddToastMessage("Success", SylaTec.Properties.Resources.SaveSuccess, ToastType.Success);
                }
                else
                {
                    this.AddToastMessage("Error", strErrLog, ToastType.Error);
                }

                if (TempData["ShowWarning"] == null) TempData["ShowWarning"] = false;

                return RedirectToAction("Index", new { type = Convert.ToString(System.Web.HttpContext.Current.Request.QueryString["type"] ?? ""), makerCheckerType = Convert.ToString(System.Web.HttpContext.Current.Request.QueryString["makerCheckerType"] ?? "") });
            }
        }
        #endregion
    }
}
