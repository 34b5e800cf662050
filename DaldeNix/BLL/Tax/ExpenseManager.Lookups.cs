/*
 * Builds the tax-code lookup for expense screens and reads one employee's joining and resignation
 * details. GetImportTaxSectionTypes loads tax investment rows for a financial year through
 * objExpensesDB, narrows them to fixed tax codes chosen by module name, and wraps each remaining
 * code as an EntityConstant. GetEmployeeJoining_ResignMonth queries EmployeeDB with the class's
 * mCompanyCode and hands its results back through ref parameters. The two methods share no state
 * beyond these class fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SpinePayCommon.BO;
using DraroTro.BO;
using DraroTro.BO.Tax;
using DaldeNix.DAL.Tax;
using DraroTro.DAL;
using System.Data;
using SylaTec;
namespace DaldeNix.BLL.Tax
{
    public partial class ExpenseManager
    {

        /// <summary>
        /// Returns null when the data layer returns null; otherwise returns a list, which is empty
        /// when nothing matches. A module name that matches no branch keeps every row unfiltered.
        /// </summary>
        public List<EntityConstant> GetImportTaxSectionTypes(string ForModule, int finYear = 0)
        {

            // A finYear of 0 means the financial year that starts in April and contains today. A
            // call in February of year N gives N-1, and a call in April of year N gives N.
            if (finYear == 0)
            {
                if (DateTime.Now.Date.Month < 4)
                {
                    finYear = DateTime.Now.Date.Year - 1;
                }
                else
                {
                    finYear = DateTime.Now.Date.Year;
                }
            }
            var pData = objExpensesDB.GetTaxInvestmentList(-1, false, finYear);

            if (pData != null)
            {
                // Lowering here and on each literal makes the module match case-insensitive. A
                // null module becomes an empty string, matches no branch, and so returns all
                // codes.
                ForModule = Convert.ToString(ForModule ?? "").ToLower();
                List<String> expenserentpaid_taxcodes = new List<string>();
                List<String> expenseaccommodation_taxcodes = new List<string>();
                List<String> expensevehicle_taxcodes = new List<string>();
                List<String> expenseded80g_taxcodes = new List<string>();
                List<String> expenselossfrmhouse_taxcodes = new List<string>();
                List<String> expenseTDSOnOtherIncome = new List<string>();

                //rent paid
                expenserentpaid_taxcodes.Add("RENT_PAID");
                //Accommodation
                expenseaccommodation_taxcodes.Add("ACCOMMODATION");
                //Vehicle
                expensevehicle_taxcodes.Add("VEHICLE1");
                expensevehicle_taxcodes.Add("VEHICLE2");
                expensevehicle_taxcodes.Add("VEHICLE3");
                //80G Ded
                expenseded80g_taxcodes.Add("SEC80G");
                //loss from house
                expenselossfrmhouse_taxcodes.Add("LOSS_FROM_HOUSE");
                //TDS on other income
                expenseTDSOnOtherIncome.Add("TDS_OTHER_INCOME");
                List<EntityConstant> pRet = new List<EntityConstant>();
                // The exclusion uses exact, case-sensitive equality on TaxCode. A row coded
                // "rent_paid" in lower case would therefore stay in this list, while the joins
                // below match it regardless of case.
                if (ForModule == "ExpenseOthers".ToLower())
                {

                    //no rent paid, accommodation, vehicle, 80G, loss from house or TDS on other income code
                    pData = pData.Where(x => !expenserentpaid_taxcodes.Any(y => y == x.TaxCode)
                        && !expenseaccommodation_taxcodes.Any(y => y == x.TaxCode)
                        && !expensevehicle_taxcodes.Any(y => y == x.TaxCode)
                        && !expenseded80g_taxcodes.Any(y => y == x.TaxCode)
                        && !expenselossfrmhouse_taxcodes.Any(y => y == x.TaxCode)
                        && !expenseTDSOnOtherIncome.Any(y => y == x.TaxCode)
                        ).ToList();
                }
                else if (ForModule == "ExpenseRentPaid".ToLower())
                {
                    // The join keeps each pData row whose TaxCode equals a listed code ignoring
                    // case, and it keeps them in pData order. A null TaxCode is turned into an
                    // empty string, so it never matches.
                    pData = (from t1 in pData
                             join t2 in expenserentpaid_taxcodes on Convert.ToString(t1.TaxCode ?? "").ToLower() equals t2.ToLower()
                             select t1).ToList<TaxInvestment>();

                }
                else if (ForModule == "ExpenseAccommodation".ToLower())
                {
                    pData = (from t1 in pData
                             join t2 in expenseaccommodation_taxcodes on Convert.ToString(t1.TaxCode ?? "").ToLower() equals t2.ToLower()
                             select t1).ToList<TaxInvestment>();
                }
                else if (ForModule == "ExpenseVehicle".ToLower())
                {
                    // The vehicle list holds three codes, so rows carrying any of VEHICLE1,
                    // VEHICLE2 or VEHICLE3 survive.
                    pData = (from t1 in pData
                             join t2 in expensevehicle_taxcodes on Convert.ToString(t1.TaxCode ?? "").ToLower() equals t2.ToLower()
                             select t1).ToList<TaxInvestment>();
                }
                else if (ForModule == "ExpenseDed80G".ToLower())
                {
                    pData = (from t1 in pData
                             join t2 in expenseded80g_taxcodes on Convert.ToString(t1.TaxCode ?? "").ToLower() equals t2.ToLower()
                             select t1).ToList<TaxInvestment>();
                }
                else if (ForModule == "ExpenseLossFrmHouse".ToLower())
                {
                    pData = (from t1 in pData
                             join t2 in expenselossfrmhouse_taxcodes on Convert.ToString(t1.TaxCode ?? "").ToLower() equals t2.ToLower()
                             select t1).ToList<TaxInvestment>();
                }
                else if (ForModule == "ExpenseTDSOnOtherIncome".ToLower())
                {
                    pData = (from t1 in pData
                             join t2 in expenseTDSOnOtherIncome on Convert.ToString(t1.TaxCode ?? "").ToLower() equals t2.ToLower()
                             select t1).ToList<TaxInvestment>();
                }

                if (pData != null)
                {
                    foreach (TaxInvestment pDr in pData)
                    {
                        // The code serves as both display text and value, under the fixed table
                        // and field names EXPENSES and TAXCODE.
                        pRet.Add(new EntityConstant() { TabName = "EXPENSES", FieldName = "TAXCODE", ItemText = pDr.TaxCode, ItemVal = pDr.TaxCode });

                    }

                }
                return pRet;
            }
            else
            {
                return null;
            }
        }


        /// <summary>
        /// All four outputs are reset before the query. A missing employee therefore yields 0 for
        /// both month values and empty strings for the code and staying-in value, whatever the
        /// caller passed in.
        /// </summary>
        public void GetEmployeeJoining_ResignMonth(int pEmp_code, ref int do_joinMnthYr, ref int do_resignMnthYr, ref string emp_t_code, ref string stayingin)
        {
            // The keys name the columns to fetch, each tagged with the empinfo group. The row
            // reads below use emp_t_code, stayingin, do_join and do_resign, so those keys must
            // stay.
            Dictionary<string, string> pGinfo = null;
            pGinfo = new Dictionary<string, string>();
            pGinfo.Add("emp_code", "empinfo");
            pGinfo.Add("emp_t_code", "empinfo");
            pGinfo.Add("emp_name", "empinfo");
            pGinfo.Add("do_join", "empinfo");
            pGinfo.Add("do_resign", "empinfo");
            pGinfo.Add("stayingin", "empinfo");


            StandardFilters pGSF = new StandardFilters();
            pGSF.EmployeeID = Convert.ToString(pEmp_code);
            EmployeeDB pEmp = new EmployeeDB(mCompanyCode);
            // Only the first returned row is read, even if the filter yields several.
            DataTable pdt = pEmp.GetList(pGSF, pGinfo, 0);
            do_joinMnthYr = 0;
            do_resignMnthYr = 0;
            emp_t_code = string.Empty;
            stayingin = string.Empty;
            if (pdt != null && pdt.Rows.Count > 0)
            {
                emp_t_code = Convert.ToString(pdt.Rows[0]["emp_t_code"]);
                stayingin = Convert.ToString(pdt.Rows[0]["stayingin"]);
                // A null joining date leaves do_joinMnthYr at 0, so 0 means no date as well as no
                // employee.
                if (pdt.Rows[0]["do_join"] != DBNull.Value)
                {
                    DateTime pdo_join = Convert.ToDateTime(pdt.Rows[0]["do_join"]);
                    do_joinMnthYr = CommonFunctions.MonthYear(pdo_join);
                }
                // The resignation date is handled the same way; an employee who has not resigned
                // has a null do_resign and gets 0.
                if (pdt.Rows[0]["do_resign"] != DBNull.Value)
                {
                    DateTime pdo_resign = Convert.ToDateTime(pdt.Rows[0]["do_resign"]);
                    do_resignMnthYr = CommonFunctions.MonthYear(pdo_resign);
                }
            }
            else
            {
                do_joinMnthYr = 0;
                do_resignMnthYr = 0;
            }
        }
    }
}
