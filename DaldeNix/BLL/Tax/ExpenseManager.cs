/*
 * Sits between callers and ExpensesDB for employee tax investment and expense entries: it reads
 * lists and reports, validates and saves single entries, deletes entries, copies declared amounts
 * into made amounts, and sets the document-submitted flag. Save (through ValidateData), both
 * Delete overloads and CopyDecAmtToMadeAmt read the "RestrictInvest" setup of the Form16 group
 * and, when it is on, refuse the work once IsForm16Generated reports true for the employee. The
 * write methods share the fields retVal, ErrorMsg, remark and objEmployee: ValidateData writes
 * ErrorMsg, Save reads it, and each successful write builds remark and hands it to AddLog. Most
 * public methods catch every exception, log it with ExceptionHandler and return null, 0 or a
 * message string, where an empty string means success.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Data.Common;
using Microsoft.VisualBasic;
using System.Text.RegularExpressions;
using DaldeNix.BLL;
using DaldeNix.DAL;
using DaldeNix.DAL.Tax;
using DaldeNix.BLL.Tax;
using DraroTro.BO;
using DraroTro.BO.Tax;
using DraroTro.DAL;
using DraroTro.BLL;
using SpinePayCommon.BO;
using SpinePayCommon.DAL;
using SpinePayCommon.BLL;
using SylaTec;
using SpineEssData;

namespace DaldeNix.BLL.Tax
{
    public partial class ExpenseManager
    {
        #region variable Declaration
        /// <summary>
        /// Each catch block resolves this name with Type.GetType, so the exception log entry is
        /// tagged with this class.
        /// </summary>
        private const string MYNAMESPACE = "DaldeNix.BLL.Tax.ExpenseManager";
        /// <summary>
        /// Set by the caller before Save. When true, ValidateData takes type and type_of_payment
        /// from TaxCode, Save may run CalcDonationAmt, and the user log uses Import mode.
        /// </summary>
        public bool IsImport { get; set; }
        /// <summary>
        /// Created in the constructor with the company code; ValidateData replaces it with a fresh
        /// instance when IsImport is set.
        /// </summary>
        ExpensesDB objExpensesDB = null;
        TaxProjectionManager objTaxProjectionManager = null;
        SpineUserIdentity objSpineUserIdentity = null;
        /// <summary>
        /// Holds the last validation or Form 16 message. ValidateData passes it by ref into the
        /// Validate helpers and then overwrites it with a labelled message; Save returns it when
        /// nothing was saved.
        /// </summary>
        String ErrorMsg = string.Empty;
        string mCompanyCode = string.Empty;
        /// <summary>
        /// Result of the last ExpensesDB write. Save resets it to 0 so that a failed validation,
        /// which skips the DB call, falls into the error branch.
        /// </summary>
        int retVal = 0;
        /// <summary>
        /// User log text, rebuilt after each successful write and passed to AddLog.
        /// </summary>
        string remark = string.Empty;
        Employee objEmployee = null;
        #endregion

        #region Constructor
        /// <summary>
        /// Keeps the identity for the EmployeeManager and ExpenseManager instances created later,
        /// and builds the ExpensesDB used by every pass-through method.
        /// </summary>
        public ExpenseManager(SpineUserIdentity objSpineUserIdentity)
        {
            this.objSpineUserIdentity = objSpineUserIdentity;
            // The company code comes from the identity through GlobalFunctions.SpineDecrypt with a
            // key from getHashKey. The result is given to every DB object this class creates.
            mCompanyCode = GlobalFunctions.SpineDecrypt(GlobalFunctions.getHashKey(GlobalFunctions._DOTNETCOSNT), objSpineUserIdentity.CompanyCode);

            objExpensesDB = new ExpensesDB(mCompanyCode, objSpineUserIdentity);
        }
        #endregion

        #region Methods

        /// <summary>
        /// Loads report rows from ExpensesDB and, only when DispEmpCodeName is "N", rewrites them
        /// in place: PerkValue is recalculated with CalPerkValue, and a repeated employee code and
        /// name are blanked on consecutive rows. Returns null on any exception, including a short
        /// InvestmentType.
        /// </summary>
        public DataTable GetInvestmentReport(StandardFilters objStandardFilters, string FromYear, string ToYear, string InvestmentType, string PrintInvrpt, string DispEmpCodeName, string MadeAmtNotEqualsToDecAmt, string MadeAmtNotEqualsToZero,string RentPaidByEmployees)
        {
            try
            {
                DataTable dt = new DataTable();
                DataTable dt1 = new DataTable();
                dt = objExpensesDB.GetInvestmentReport(objStandardFilters, FromYear, ToYear, InvestmentType, PrintInvrpt, DispEmpCodeName, MadeAmtNotEqualsToDecAmt, MadeAmtNotEqualsToZero,RentPaidByEmployees);

                // With any other DispEmpCodeName, or a null table, the rows are returned exactly
                // as ExpensesDB gave them.
                if (DispEmpCodeName == "N" && dt != null)
                {
                    // A second manager computes the perk values; it builds its own ExpensesDB from
                    // the same identity.
                    ExpenseManager objExpenseManager1 = new ExpenseManager(objSpineUserIdentity);
                    Expenses objExpense1 = null;
                    string strEmpCode = string.Empty;
                    string strTemp = string.Empty;
                    if (InvestmentType != string.Empty)
                    {
                        // The first four characters act as a prefix for the test below. A
                        // non-empty value shorter than four characters makes Substring throw, and
                        // the catch returns null.
                        strTemp = InvestmentType.Substring(0, 4);
                    }
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        // Rows get a fresh PerkValue when the prefix is "V|1|" or InvestmentType
                        // is empty. In the empty case every row is recalculated, and CalPerkValue
                        // gives 0 unless providedfor is "B" or driver is "1".
                        if (strTemp == "V|1|" || InvestmentType == "")
                        {
                            objExpense1 = new Expenses();
                            objExpense1.amt = Conversion.Val(Convert.ToString(dt.Rows[i]["amt"]));
                            objExpense1.driver = Convert.ToString(Convert.ToString(dt.Rows[i]["driver"]));
                            objExpense1.providedfor = Convert.ToString(Convert.ToString(dt.Rows[i]["providedfor"]));
                            objExpense1.Vehiexpby = Convert.ToString(Convert.ToString(dt.Rows[i]["Vehiexpby"]));
                            objExpense1.hp = Convert.ToString(Convert.ToString(dt.Rows[i]["hp"]));
                            dt.Rows[i]["PerkValue"] = objExpenseManager1.CalPerkValue(objExpense1, FromYear, ToYear);
                        }

                        // Each row is compared only with the last distinct code seen, so blanking
                        // depends on the rows arriving grouped by employee. For example, codes A,
                        // A, B, A come out as A, "", B, A.
                        if (strEmpCode != Convert.ToString(Convert.ToString(dt.Rows[i]["emp_t_code"])))
                            strEmpCode = Convert.ToString(Convert.ToString(dt.Rows[i]["emp_t_code"]));
                        else
                        {
                            // Only the returned table's cells are cleared. strEmpCode keeps the
                            // real code, so a third row for the same employee is blanked as well.
                            dt.Rows[i]["emp_t_code"] = string.Empty;
                            dt.Rows[i]["emp_name"] = string.Empty;
                        }

                    }
                }

                return dt;

            }
            catch (Exception Ex)
            {
                System.Type objType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch Investment Report .", Ex, objType, ExceptionHandler.ExceptionType.General);
                return null;
            }
        }

        /// <summary>
        /// Pass-through to ExpensesDB; null on any exception. Save calls the DB version directly
        /// with SectionId -1 and forDropDown false.
        /// </summary>
        public List<TaxInvestment> GetTaxInvestmentList(int SectionId, bool forDropDown,int pFrmYr)
        {
            try
            {
                return objExpensesDB.GetTaxInvestmentList(SectionId, forDropDown, pFrmYr);
            }
            catch (Exception Ex)
            {
                System.Type objType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch Tax Investment List.", Ex, objType, ExceptionHandler.ExceptionType.General);
                return null;
            }
        }

        /// <summary>
        /// Loads one entry by sr_no and emp_code; null on any exception.
        /// </summary>
        public Expenses GetItem(int sr_no, int emp_code)
        {
            try
            {
                return objExpensesDB.GetItem(sr_no, emp_code);
            }
            catch (Exception Ex)
            {
                System.Type objType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch Expenses Details.", Ex, objType, ExceptionHandler.ExceptionType.General);
                return null;
            }
        }

        /// <summary>
        /// Validates the entry, adjusts donation amounts for imports, saves through ExpensesDB and
        /// logs the change. Returns an empty string on success, ErrorMsg when validation failed, or
        /// the SaveError resource when ErrorMsg is empty or an exception occurs. forFinYear bounds
        /// the entry date in ValidateData.
        /// </summary>
        public string Save(Expenses obj,int forFinYear,int toFinYear)
        {
            try
            {
                int iSave = 0;
                // The local retVal inside ValidateData is a separate variable, so this field stays
                // 0 until the DB save runs.
                retVal = 0;
                if (ValidateData(obj, forFinYear, toFinYear))
                {
                    // Runs after ValidateData, because in import mode ValidateData has just filled
                    // obj.type and obj.type_of_payment from TaxCode. Only the D/G payment and type
                    // pair is adjusted.
                    if (IsImport)
                        if (obj.type_of_payment == "D" && obj.type == "G")
                            CalcDonationAmt(obj);
                    // Captured before the save. 0 marks a new entry and selects Add log mode
                    // below; any other value selects Update.
                    iSave = obj.sr_no;
                    retVal = objExpensesDB.Save(obj);
                }

                string msg = string.Empty;

                // Only a result of 1 or more counts as saved. 0, negative, or a skipped save falls
                // to the message branch.
                if (retVal >= 1)
                {
                    TaxInvestment objTaxInvestment = null;
                    var objEmployeeManager = new EmployeeManager(objSpineUserIdentity);
                    // The employee master supplies the name and code for the remark; a null result
                    // here throws and returns SaveError even though the row was saved.
                    var objEmployee = objEmployeeManager.GetEmpMasterItem(obj.emp_code);

                    //getting investment type as only type and type of payment required
                    if (!string.IsNullOrEmpty(obj.TaxCode))
                    {
                        // With a TaxCode the investment is fetched directly by code, with 0 as the
                        // first argument, as in ValidateData.
                        objTaxInvestment = objExpensesDB.GetTaxInvestments(0, obj.TaxCode);
                    }
                    else
                    {
                        // The financial year string of obj.dt is split on '-', and the first part,
                        // read with Conversion.Val, selects the year's investment list.
                        string[] finYear = CommonFunctions.GetFinancialYear(obj.dt).Split('-');

                        var objTaxInvestments = objExpensesDB.GetTaxInvestmentList(-1, false, Convert.ToInt32(Conversion.Val(finYear[0])));
                        // With no TaxCode, the investment is found by matching type and
                        // type_of_payment in the year's list. objTaxInvestment can stay null here,
                        // and then the remark leaves the investment type blank.
                        objTaxInvestment = objTaxInvestments == null ? null : objTaxInvestments.Where(x => x.Type == obj.type && x.Type_Of_Payment == obj.type_of_payment).FirstOrDefault();
                    }

                    // A missing investment leaves the Investment Type part empty rather than
                    // failing.
                    remark = "For Year - " + CommonFunctions.GetFinancialYear(obj.dt) + ", Employee Name - " + objEmployee.emp_name + " (" + objEmployee.emp_t_code + "), Investment Type - " + (objTaxInvestment == null ? string.Empty : objTaxInvestment.InvDetails);

                    // Import mode takes precedence over the Add/Update choice made from iSave.
                    AddLog(IsImport ? UserLog.UserLogMode.Import : (iSave == 0) ? UserLog.UserLogMode.Add : UserLog.UserLogMode.Update, remark, false);

                    msg = string.Empty;
                }
                else
                {

                    // An empty ErrorMsg means the DB save itself returned less than 1, so the
                    // generic resource message is used.
                    if (ErrorMsg == string.Empty)
                        msg = SylaTec.Properties.Resources.SaveError;
                    else
                        msg = ErrorMsg;
                }


                return msg;
            }
            catch (Exception Ex)
            {
                System.Type objType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot save Expenses.", Ex, objType, ExceptionHandler.ExceptionType.General);
                return SylaTec.Properties.Resources.SaveError;
            }
        }

        /// <summary>
        /// Derives both years from obj.dt, then calls the main Save. With a financial year string
        /// such as "2023-2024", Substring(0, 4) gives 2023 and Substring(5) gives 2024; any string
        /// that does not fit this shape throws and returns SaveError.
        /// </summary>
        public string Save(Expenses obj)
        {
            try
            {
                string fin_Year = CommonFunctions.GetFinancialYear(obj.dt);
                return Save(obj, Convert.ToInt32(fin_Year.Substring(0, 4)), Convert.ToInt32(fin_Year.Substring(5)));
            }
            catch (Exception Ex)
            {
                System.Type objType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot save Expenses import.", Ex, objType, ExceptionHandler.ExceptionType.General);
                return SylaTec.Properties.Resources.SaveError;
            }
        }

        /// <summary>
        /// Builds a vehicle perk value from an annual base rate chosen by Vehiexpby and hp, scaled
        /// by amt/12, plus a driver amount when driver is "1". The rate set depends on the year
        /// code built from the two year strings. Returns 0 on any exception.
        /// </summary>
        public double CalPerkValue(Expenses objExpenses, string pFrmYr, string pToYr)
        {
            try
            {
                double perkvalue = 0;
                int findinyear;

                // Joins the last two digits of each year. For example, "2026" and "2027" give "26"
                // + "27" = 2627, which meets the 2627 threshold and selects the higher rates;
                // "2025" and "2026" give 2526 and the lower ones. Year strings shorter than four
                // characters throw, which returns 0.
                findinyear = Convert.ToInt32(pFrmYr.Substring(2, 2) + pToYr.Substring(2, 2));
                // With "O" the vehicle part stays 0 and only the driver amount can add to it. A
                // providedfor other than "O" or "B" yields 0 overall.
                if (objExpenses.providedfor == "O")
                    perkvalue = 0;
                else if (objExpenses.providedfor == "B")
                {
                    // Any Vehiexpby and hp combination other than these four pairs leaves the base
                    // at 0.
                    if (objExpenses.Vehiexpby == "R" && objExpenses.hp == "L")
                        perkvalue = findinyear >= 2627 ? 60000 : 21600;
                    else if (objExpenses.Vehiexpby == "R" && objExpenses.hp == "G")
                        perkvalue = findinyear >= 2627 ? 84000 : 28800;
                    else if (objExpenses.Vehiexpby == "E" && objExpenses.hp == "L")
                        perkvalue = findinyear >= 2627 ? 24000 : 7200;
                    else if (objExpenses.Vehiexpby == "E" && objExpenses.hp == "G")
                        perkvalue = findinyear >= 2627 ? 36000 : 10800;

                    // Worked example: Vehiexpby "R", hp "L", year code 2627, amt 6 gives 60000 * 6
                    // / 12 = 30000. With amt 0 or less the vehicle part becomes 0.
                    if (objExpenses.amt > 0)
                        perkvalue = perkvalue * objExpenses.amt / 12;
                    else
                        perkvalue = 0;
                }

                // Continuing the example with driver "1": 30000 + 36000 * 6 / 12 = 48000. With
                // year code 2526 the same inputs give 21600 * 6 / 12 + 10800 * 6 / 12 = 10800 +
                // 5400 = 16200.
                if (objExpenses.driver == "1")
                    if (objExpenses.providedfor == "O" || objExpenses.providedfor == "B")
                        if (objExpenses.amt > 0)
                            perkvalue = perkvalue + (findinyear >= 2627 ? 36000 : 10800) * objExpenses.amt / 12;

                return perkvalue;
            }
            catch (Exception Ex)
            {
                // Any failure, such as a short year string, yields a perk value of 0 with nothing
                // logged.
                return 0;
            }
        }

        /// <summary>
        /// Copies declared amounts into made amounts for one employee between two dates, through
        /// UpdateExpenseEntries in "copydecamt" mode; isCopy and ExpensesList are passed through
        /// unchanged. It is blocked when the restriction setup is on and Form 16 exists. Returns an
        /// empty string on success, otherwise a message.
        /// </summary>
        public string CopyDecAmtToMadeAmt(DateTime FromDate, DateTime ToDate, int emp_code, bool isCopy, List<Expenses> ExpensesList)
        {
            try
            {
                var objAppSetUpDB = new AppSetUpDB(mCompanyCode);
                var objAppSetups = objAppSetUpDB.GetList(new List<string> { "Form16" }, false);
                // The setup value is parsed as a byte and then turned into a bool, so "1" or any
                // other nonzero byte turns the restriction on and "0" turns it off.
                var isRestInvTillF16Gen = Convert.ToBoolean(Convert.ToByte(AppSetUpManager.GetSetupValue(objAppSetups, "RestrictInvest")));
                if (isRestInvTillF16Gen == true)
                {
                    // Here the check uses FromDate and 0 as the year argument; Delete(Expenses,
                    // ...) passes ForYear instead.
                    if (IsForm16Generated(emp_code, FromDate, 0))
                    {
                        var objEmployeeManager = new EmployeeManager(objSpineUserIdentity);
                        var objEmployee = objEmployeeManager.GetItem(emp_code);

                        return "Form 16 generated for employee " + objEmployee.emp_name + " - " + objEmployee.emp_t_code + " " + ErrorMsg;
                    }

                }

                retVal = objExpensesDB.UpdateExpenseEntries(FromDate, ToDate, emp_code, "copydecamt", isCopy, ExpensesList);

                // Zero affected rows still counts as success here and in the other
                // UpdateExpenseEntries callers, unlike Save and Delete, which need at least one
                // row.
                if (retVal >= 0)
                {
                    // The remark uses the employee returned by GetEmployeeDetail, stored in the
                    // shared objEmployee field.
                    objEmployee = GetEmployeeDetail(emp_code);
                    remark = string.Format("Declared amount copied into made amount for Year - {0}-{1} Employee Name - {2} ({3})"
                                                        , FromDate.Year, ToDate.Year, objEmployee.emp_name, objEmployee.emp_t_code);

                    AddLog(UserLog.UserLogMode.Copy, remark, false);

                    return string.Empty;
                }
                else
                    return "Declared Amount not copied to Made Amount.";

            }
            catch (Exception Ex)
            {
                System.Type objType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot copy Declared amount to Made amount for Expense entries.", Ex, objType, ExceptionHandler.ExceptionType.General);
                return "Declared Amount not copied to Made Amount.";
            }
        }

        /// <summary>
        /// Sets the document-submitted flag on the employee's entries between the two dates,
        /// through UpdateExpenseEntries in "submitflag" mode. No Form 16 check is made. Returns an
        /// empty string on success.
        /// </summary>
        public string UpdateSubmitFlag(DateTime FromDate, DateTime ToDate, int emp_code)
        {
            try
            {
                retVal = objExpensesDB.UpdateExpenseEntries(FromDate, ToDate, emp_code, "submitflag", false, null);

                if (retVal >= 0)
                {
                    objEmployee = GetEmployeeDetail(emp_code);
                    remark = string.Format("Document Submitted has been updated to Yes for Year - {0}-{1} Employee Name - {2} ({3})"
                                                        , FromDate.Year, ToDate.Year, objEmployee.emp_name, objEmployee.emp_t_code);

                    // Unlike the other writers, this passes true as the third AddLog argument.
                    AddLog(UserLog.UserLogMode.Update, remark, true);

                    return string.Empty;
                }

                else
                    return "Submit Flag not updated.";

            }
            catch (Exception Ex)
            {
                System.Type objType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot update Submit Flag for Expense entries.", Ex, objType, ExceptionHandler.ExceptionType.General);
                return "Submit Flag not updated.";
            }
        }

        /// <summary>
        /// Stores a document file name against entry sr_no. No user log entry is written; any
        /// result of 0 or more returns an empty string.
        /// </summary>
        public string UpdateExpenseEntriesDoc(int sr_no, string fileName)
        {
            try
            {
                retVal = objExpensesDB.UpdateExpenseEntriesDoc(sr_no, fileName);

                if (retVal >= 0)
                {

                    return string.Empty;
                }

                else
                    return "Document not updated.";

            }
            catch (Exception Ex)
            {
                System.Type objType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot update Document for Expense entries.", Ex, objType, ExceptionHandler.ExceptionType.General);
                return "Document not updated.";
            }
        }

        /// <summary>
        /// Deletes one entry after the Form 16 restriction check, which uses obj.dt and ForYear. A
        /// delete that removes no row returns the DeleteRefError resource, while an exception
        /// returns DeleteError.
        /// </summary>
        public string Delete(Expenses obj, int ForYear, int ToYear)
        {
            try
            {
                var objAppSetUpDB = new AppSetUpDB(mCompanyCode);
                var objAppSetups = objAppSetUpDB.GetList(new List<string> { "Form16" }, false);
                var isRestInvTillF16Gen = Convert.ToBoolean(Convert.ToByte(AppSetUpManager.GetSetupValue(objAppSetups, "RestrictInvest")));
                if (isRestInvTillF16Gen == true)
                {
                    if (IsForm16Generated(obj.emp_code, obj.dt, ForYear))
                        return "Form 16 generated for employee.";
                }

                retVal = objExpensesDB.Delete(obj);

                if (retVal >= 1)
                {
                    objEmployee = GetEmployeeDetail(obj.emp_code);
                    // The remark shows obj.type_of_payment in the Investment Type position, and
                    // the years come from the arguments, not from obj.dt.
                    remark = string.Format("For Year - {0}-{1}, Employee Name - {2} ({3}), Investment Type - {4}"
                                                        , ForYear, ToYear, objEmployee.emp_name, objEmployee.emp_t_code, obj.type_of_payment);

                    AddLog(UserLog.UserLogMode.Delete, remark, false);

                    return "";
                }
                else
                    return SylaTec.Properties.Resources.DeleteRefError;

            }
            catch (Exception Ex)
            {
                System.Type objType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Can not delete Expense record.", Ex, objType, ExceptionHandler.ExceptionType.General);
                return SylaTec.Properties.Resources.DeleteError;
            }
        }

        /// <summary>
        /// Deletes all of the employee's entries between the two dates. Zero removed rows returns
        /// DeleteError, the same message as an exception.
        /// </summary>
        public string Delete(DateTime FromDate, DateTime ToDate,int emp_code)
        {
            try
            {
                var objAppSetUpDB = new AppSetUpDB(mCompanyCode);
                var objAppSetups = objAppSetUpDB.GetList(new List<string> { "Form16" }, false);
                var isRestInvTillF16Gen = Convert.ToBoolean(Convert.ToByte(AppSetUpManager.GetSetupValue(objAppSetups, "RestrictInvest")));
                if (isRestInvTillF16Gen == true)
                {
                    if (IsForm16Generated(emp_code, FromDate, 0))
                        return "Form 16 generated for employee.";
                }

                retVal = objExpensesDB.Delete( FromDate, ToDate, emp_code);

                if (retVal >= 1)
                {
                    objEmployee = GetEmployeeDetail(emp_code);
                    remark = string.Format("For Year - {0}-{1}, Employee Name - {2} ({3})"
                                                        , FromDate.Year, ToDate.Year, objEmployee.emp_name, objEmployee.emp_t_code);

                    AddLog(UserLog.UserLogMode.Delete, remark, false);

                    return "";
                }
                else
                    return SylaTec.Properties.Resources.DeleteError;

            }
            catch (Exception Ex)
            {
                System.Type objType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Can not delete Expense record.", Ex, objType, ExceptionHandler.ExceptionType.General);
                return SylaTec.Properties.Resources.DeleteError;
            }
        }

        /// <summary>
        /// Pass-through; null on any exception. The log text is shared with GetExpensesDetailList.
        /// </summary>
        public DataTable GetExpensesSummaryList(int pEmp_Code, int pFrmYr, int pToYr)
        {
            try
            {
                return objExpensesDB.GetExpensesSummaryList(pEmp_Code, pFrmYr, pToYr);
            }
            catch (Exception Ex)
            {
                System.Type objType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch Tax Investment List.", Ex, objType, ExceptionHandler.ExceptionType.General);
                return null;
            }
        }

        public DataTable GetExpensesDetailList(int pEmp_Code, int pFrmYr, int pToYr, int pSectionId)
        {
            try
            {
                return objExpensesDB.GetExpensesDetailList(pEmp_Code, pFrmYr, pToYr, pSectionId);
            }
            catch (Exception Ex)
            {
                System.Type objType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch Tax Investment List.", Ex, objType, ExceptionHandler.ExceptionType.General);
                return null;
            }
        }

        /// <summary>
        /// Pass-through for the description rows of one type code in a given year; null on any
        /// exception.
        /// </summary>
        public DataTable GetTaxInvestmentDesc(int pFrmYr, string pTypeCode)
        {
            try
            {
                return objExpensesDB.GetTaxInvestmentDesc(pFrmYr, pTypeCode);
            }
            catch (Exception Ex)
            {
                System.Type objType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch Tax Investment Description.", Ex, objType, ExceptionHandler.ExceptionType.General);
                return null;
            }
        }

        /// <summary>
        /// Changes the entry in place, and only when decamt is positive. The driver field is read
        /// with Conversion.Val, so null or non-numeric text counts as 0. For example, decamt 10000
        /// with driver "50" becomes decamt 5000, amt 5000 and driver "1"; any other driver becomes
        /// "0" with the amounts unchanged.
        /// </summary>
        public void CalcDonationAmt(Expenses obj)
        {
            if (obj.decamt > 0)
            {
                if (Conversion.Val(obj.driver ?? "") == 50)
                {
                    obj.decamt = obj.decamt / 2;
                    obj.amt = obj.decamt;
                    obj.driver = "1";
                }
                else
                    obj.driver = "0";
            }
        }

        /// <summary>
        /// Checks an entry against the employee's join and resign dates, the financial year and
        /// per-type field rules, and normalises some fields in place. The first failure sets
        /// ErrorMsg and clears the local retVal, and every later block is skipped. It has side
        /// effects even when it fails: in import mode, type and type_of_payment are always
        /// overwritten from TaxCode.
        /// </summary>
        public bool ValidateData(Expenses obj, int forFinYear, int toFinYear)
        {
            bool retVal = true;

            DateTime fromDate, toDate, joinDate, resignDate;
            DateTime dtDummy;
            Dictionary<string, string> outputspropstable = null;
            string emp_name = string.Empty, emp_t_code = string.Empty;

            var objAppSetUpDB = new AppSetUpDB(mCompanyCode);
            var objAppSetups = objAppSetUpDB.GetList(new List<string> { "Form16" }, false);
            // Read once at the start; used by the final Form 16 check.
            var isRestInvTillF16Gen = Convert.ToBoolean(Convert.ToByte(AppSetUpManager.GetSetupValue(objAppSetups, "RestrictInvest")));
            if (IsImport)
            {
                objExpensesDB = new ExpensesDB(mCompanyCode, objSpineUserIdentity);
                // The investment found by TaxCode supplies type and type_of_payment before any
                // rule that depends on them.
                var objTax = objExpensesDB.GetTaxInvestments(0, obj.TaxCode);
                obj.type = objTax.Type;
                obj.type_of_payment = objTax.Type_Of_Payment;
            }

            // Asks EmployeeDB for these five columns from "empinfo" for the single employee
            // filtered below; only the first row is read.
            outputspropstable = new Dictionary<string, string>();
            outputspropstable.Add("emp_code", "empinfo");
            outputspropstable.Add("emp_t_code", "empinfo");
            outputspropstable.Add("emp_name", "empinfo");
            outputspropstable.Add("do_join", "empinfo");
            outputspropstable.Add("do_resign", "empinfo");

            StandardFilters objStandardFilters = new StandardFilters();

            objStandardFilters.EmployeeID = Convert.ToString(obj.emp_code);

            EmployeeDB objEmployeeDB = new EmployeeDB(mCompanyCode);
            DataTable dtData = objEmployeeDB.GetList(objStandardFilters, outputspropstable, 0);

            if (dtData != null && dtData.Rows.Count > 0)
            {
                emp_name = Convert.ToString(Convert.ToString(dtData.Rows[0]["emp_name"]));
                emp_t_code = Convert.ToString(Convert.ToString(dtData.Rows[0]["emp_t_code"]));

                // Both dates are required: an employee with no recorded resignation date fails
                // here, as does one with no joining date.
                if (dtData.Rows[0]["do_join"] != System.DBNull.Value)
                    joinDate = Convert.ToDateTime(dtData.Rows[0]["do_join"]);
                else
                {
                    retVal = false;
                    ErrorMsg = "Employee(" + emp_t_code + ") Joining date not available.";
                    return retVal;
                }

                if (dtData.Rows[0]["do_resign"] != System.DBNull.Value)
                    resignDate = Convert.ToDateTime(dtData.Rows[0]["do_resign"]);
                else
                {
                    retVal = false;
                    ErrorMsg = "Employee(" + emp_t_code + ") Retirement/Resignation date not available.";

                    return retVal;
                }
            }
            else
            {
                retVal = false;
                // emp_t_code is still empty on this path, so the message reads "Employee()".
                ErrorMsg = "Employee(" + emp_t_code + ") details not available.";
                return retVal;
            }

            dtDummy = new DateTime();
            // fromDate is the start of financial year forFinYear, and dtDummy is filled by ref
            // with the other bound. InputDate then requires obj.dt to fall between them.
            fromDate = CommonFunctions.ReturnPeriod(CommonFunctions.YearPatternType.Financial, forFinYear, ref dtDummy);
            if (!SylaTec.Validate.InputDate(obj.dt, ref ErrorMsg, true, true, fromDate, dtDummy))
            {
                // Whatever InputDate wrote into ErrorMsg is replaced by this fixed message.
                retVal = false;
                ErrorMsg = "Date should be within current financial year.";
            }
            else if (obj.dt < joinDate)
            {
                retVal = false;
                ErrorMsg = "Date should be greater than joining Date.";
            }
            else if (obj.dt > resignDate)
            {
                retVal = false;
                ErrorMsg = "Date should be less than Resign Date.";
            }
            else if (Convert.ToString(obj.type ?? "").Trim() == string.Empty ||
                        Convert.ToString(obj.type_of_payment ?? "").Trim() == string.Empty)
            {
                retVal = false;
                ErrorMsg = "Investment Type can not be blank.";
            }
            else if (!SylaTec.Validate.InputDouble(obj.decamt, ref ErrorMsg, false, true, 0, 9999999999))
            {
                // Amounts are accepted from 0 to 9999999999; the helper's message gets a field
                // label as a prefix, and the same pattern is used for every InputDouble check
                // below.
                retVal = false;
                ErrorMsg = "Declared Amt. " + ErrorMsg;
            }
            else if (!SylaTec.Validate.InputDouble(obj.amt, ref ErrorMsg, false, true, 0, 9999999999))
            {
                retVal = false;
                ErrorMsg = "Made Amt. " + ErrorMsg;
            }
            else if (!SylaTec.Validate.InputString(obj.nar, ref ErrorMsg, false, true, true, 50, false, false, false))
            {
                retVal = false;
                ErrorMsg = "Narration " + ErrorMsg;
            }
            else if (!SylaTec.Validate.InputString(obj.Remark, ref ErrorMsg, false, true, true, 100, false, false, false))
            {
                retVal = false;
                ErrorMsg = "Section under which tax deducted at source " + ErrorMsg;
            }

            if (retVal)
            {
                // For the P/R pair, the HRAExemption setup chooses the threshold above which owner
                // PAN and name are required. The DoNotCheckOwnerPAN setup switches the rule off
                // only when its value reads as 1.
                if (obj.type == "P" && obj.type_of_payment == "R")
                {
                    var objSetups = objAppSetUpDB.GetItem("Form16", "HRAExemption");
                    var objSetupCheckOwnerPan = objAppSetUpDB.GetItem("Form16", "DoNotCheckOwnerPAN");
                    if (objSetups != null)
                    {
                        // When the DoNotCheckOwnerPAN setup row is missing, the owner PAN rules
                        // still apply.
                        if (objSetupCheckOwnerPan == null || Conversion.Val(objSetupCheckOwnerPan.SetupValue ?? "") != 1)
                        {
                            // A nonzero HRAExemption uses 8334 or more: decamt 9000 with a blank
                            // HOwnerName fails, while 8333 passes.
                            if (Conversion.Val(objSetups.SetupValue ?? "") != 0)
                            {
                                if ((obj.decamt >= 8334 || obj.amt >= 8334)
                                    && (Convert.ToString(obj.HOwnerPan ?? "").Trim() == string.Empty
                                    || Convert.ToString(obj.HOwnerName ?? "").Trim() == string.Empty))
                                {
                                    ErrorMsg = "(Rent paid by Employee) : Owner Pan No./ Name is required";
                                    retVal = false;
                                }
                            }
                            else if (objSetups.SetupValue == "0")
                            {
                                // Only the exact string "0" reaches this branch, where the limit
                                // is over 100000: 100000 passes and 100001 fails. An empty value
                                // reads as 0 with Val but is not "0", so neither rule applies.
                                if ((obj.decamt > 100000 || obj.amt > 100000)
                                    && (Convert.ToString(obj.HOwnerPan ?? "").Trim() == string.Empty
                                    || Convert.ToString(obj.HOwnerName ?? "").Trim() == string.Empty))
                                {
                                    ErrorMsg = "(Rent paid by Employee) : Owner Pan No./ Name is required";
                                    retVal = false;
                                }
                            }
                        }
                    }
                    else
                    {
                        // A missing HRAExemption row fails every P/R entry.
                        ErrorMsg = "HRA Exemption setup not found.";
                        retVal = false;
                    }

                    // This check runs even after a PAN failure, and if it fails too, its message
                    // replaces the PAN message.
                    if (!SylaTec.Validate.InputInteger(Convert.ToInt32(obj.RelWithOwner), ref ErrorMsg, true, false, 0, 0))
                    {
                        retVal = false;
                        ErrorMsg = "Relation With Owner" + ErrorMsg;
                    }
                }
            }

            if (retVal)
            {
                // For the P/A pair, PerkValue cannot be combined with positive amounts, each cost
                // and rent field must lie in 0..9999999999, and any lease or furniture amount
                // above 0 needs LeasedByEmployer to be nonzero.
                if (obj.type == "P" && obj.type_of_payment == "A")
                {
                    if (obj.PerkValue > 0 && (obj.decamt > 0 || obj.amt > 0))
                    {
                        retVal = false;
                        ErrorMsg = "Both values cannot be entered simultaneoulsy. Proposed/Declared Month, Actual/Made Month and Acco. Perk Value";
                    }

                    else if (!SylaTec.Validate.InputDouble(obj.cost_of_fur, ref ErrorMsg, false, true, 0, 9999999999))
                    {
                        retVal = false;
                        ErrorMsg = "Cost of Furniture " + ErrorMsg;
                    }
                    else if (!SylaTec.Validate.InputDouble(obj.rent_per_a, ref ErrorMsg, false, true, 0, 9999999999))
                    {
                        retVal = false;
                        ErrorMsg = "Rent P.A. " + ErrorMsg;
                    }

                    else if (!SylaTec.Validate.InputDouble(obj.rent_value, ref ErrorMsg, false, true, 0, 9999999999))
                    {
                        retVal = false;
                        ErrorMsg = "Fair Rent P.A. " + ErrorMsg;
                    }
                    else if (!SylaTec.Validate.InputDouble(obj.LeaseRentAmt, ref ErrorMsg, false, true, 0, 9999999999))
                    {
                        retVal = false;
                        ErrorMsg = "Lease Rent Amount (Monthly) " + ErrorMsg;
                    }
                    else if (!SylaTec.Validate.InputDouble(obj.rent_of_fur, ref ErrorMsg, false, true, 0, 9999999999))
                    {
                        retVal = false;
                        ErrorMsg = "Furniture Rent Paid by Employer " + ErrorMsg;
                    }
                    else if (!SylaTec.Validate.InputDouble(obj.rent_of_fur_RecrEmp, ref ErrorMsg, false, true, 0, 9999999999))
                    {
                        retVal = false;
                        ErrorMsg = "Recovery from Employee " + ErrorMsg;
                    }
                    else if (obj.LeasedByEmployer == 0 && (obj.LeaseRentAmt > 0 || obj.rent_of_fur > 0 || obj.rent_of_fur_RecrEmp > 0))
                    {
                        retVal = false;
                        ErrorMsg = "Leased By Employer should be 'Yes'.";
                    }
                }
            }

            if (retVal)
            {
                // Only type "2" checks the vehicle value range; the normalising steps below run
                // only when this passes.
                if (obj.type == "2" && obj.type_of_payment == "V")
                {
                    if (!SylaTec.Validate.InputDouble(obj.VehicleValue, ref ErrorMsg, false, true, 0, 9999999999))
                    {
                        retVal = false;
                        ErrorMsg = "Value of vehicle " + ErrorMsg;
                    }
                }

                if (retVal)
                {
                    // Type "1" drops any vehicle value. Types "2" and "3" clear the fields
                    // CalPerkValue reads, so a perk value computed later from the stored row is 0.
                    if (obj.type == "1" && obj.type_of_payment == "V")
                        obj.VehicleValue = 0;

                    if (obj.type == "2" && obj.type_of_payment == "V")
                    {
                        obj.Vehiexpby = string.Empty;
                        obj.providedfor = string.Empty;
                        obj.driver = "0";
                        obj.hp = string.Empty;
                    }

                    if (obj.type == "3" && obj.type_of_payment == "V")
                    {
                        obj.Vehiexpby = string.Empty;
                        obj.providedfor = string.Empty;
                        obj.driver = "0";
                        obj.hp = string.Empty;
                    }
                }
            }

            if (retVal)
            {
                // For the H/L pair, any positive amount requires both the lender PAN and the
                // lender name.
                if (obj.type == "H" && obj.type_of_payment == "L")
                {
                    if ((obj.decamt > 0 || obj.amt > 0) && (Convert.ToString(obj.HOwnerPan ?? "").Trim() == string.Empty || Convert.ToString(obj.HOwnerName ?? "").Trim() == string.Empty))
                    {
                        ErrorMsg = "(Loss from House Property) : Lender Pan No./Name is required";
                        retVal = false;
                    }
                }
            }

            if (retVal)
            {
                // The 1/D pair is always stored with both amounts set to 0.
                if (obj.type == "1" && obj.type_of_payment == "D")
                {
                    obj.decamt = 0;
                    obj.amt = 0;
                }
            }

            if (retVal)
            {
                // && binds tighter than ||, so each type and payment pair is tested as a whole
                // before IsHouseLetOut is cleared.
                if (obj.type == "D" && obj.type_of_payment == "D" || obj.type == "H" && obj.type_of_payment == "L" || obj.type == "H" && obj.type_of_payment == "U")
                    obj.IsHouseLetOut = string.Empty;

                // A non-blank HOwnerPan on an H/U entry must be four uppercase letters, five
                // digits and one uppercase letter, with no trimming or case folding. For example,
                // "ABCD12345E" passes and "abcd12345e" fails.
                if (obj.type == "H" && obj.type_of_payment == "U" && !string.IsNullOrWhiteSpace(obj.HOwnerPan) && Convert.ToString(obj.HOwnerPan ?? "").Trim() != string.Empty)
                {
                    Regex regex = new Regex(@"^[A-Z]{4}[0-9]{5}[A-Z]{1}$");
                    if (!regex.IsMatch(obj.HOwnerPan))
                    {
                        retVal = false;
                        ErrorMsg = "TAN NO. not valid";
                    }
                }

            }

            // Checked last, so the Form 16 lookup runs only when every other rule has passed; 0 is
            // passed as the year argument.
            if (retVal && isRestInvTillF16Gen == true && IsForm16Generated(obj.emp_code, obj.dt, 0))
            {
                retVal = false;
                ErrorMsg = "Form 16 generated for employee " + emp_name + " - " + emp_t_code + " " + ErrorMsg;
            }

            return retVal;
        }



        #endregion
    }
}
