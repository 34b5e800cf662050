/*
 * Computes the exemption, perquisite and slab-tax figures for a salary tax projection. The two HRA
 * methods walk salary rows month by month and gather rent from expense declarations. They pass the
 * totals to CalculateHRA either once per month or once for the whole period, as the HRA mode byte
 * decides. The accommodation and vehicle methods turn declared or made amounts into prorated
 * perquisite values, rounded through CommonFunctions.RoundOff. CalculateIncomeTax applies the slab
 * list to taxable income, then rebate, surcharge, cess, an optional configured round-off and
 * new-regime marginal relief, and writes a text note of the steps as it goes.
 */
using System.Linq;
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using DaldeNix.DAL.Tax;


using DraroTro.BO.Tax;
using DaldeNix.DAL;

using DaldeNix.DAL;
using DaldeNix.DAL.Tax;

using DraroTro.BO.InvestmentDeclaration;
using DraroTro.BO.EmployeeInfo;

using DraroTro.DAL.EmployeeInfo;
using DraroTro.BLL.EmployeeInfo;
using SpinePayCommon.BLL;
using SylaTec;
using System.Data.SqlClient;
using SpineEssData;
using Microsoft.VisualBasic;

using RestSharp;


namespace DaldeNix.BLL.Tax
{
    public partial class TaxProjectionManager
    {
        /// <summary>
        /// When the regime byte equals the new regime, sets each deduction and exemption limit on
        /// the passed TaxLimits to 0, so later limit checks cap those claims at nothing. Any other
        /// regime value leaves the object untouched. The same instance is changed in place and
        /// returned, so every holder of that object sees the zeroed limits.
        /// </summary>
        public TaxLimits GetTaxLimitAsPerNewRegime(TaxLimits objTaxLimits, byte Taxregime_2021)
        {
            if (Taxregime_2021 == Convert.ToInt32(CommonConstants.TaxRegime.New))
            {
                objTaxLimits.m80C = 0;
                objTaxLimits.m80CCC = 0;
                objTaxLimits.m80CCD1B = 0;
                objTaxLimits.m80CCG = 0;
                objTaxLimits.m80D = 0;
                objTaxLimits.m80DD = 0;
                objTaxLimits.m80DDB = 0;
                objTaxLimits.m80E = 0;
                objTaxLimits.m80EE = 0;
                objTaxLimits.m80G = 0;
                objTaxLimits.m80GG = 0;
                objTaxLimits.m80L = 0;
                objTaxLimits.m80U = 0;
                objTaxLimits.m80CCF = 0;
                objTaxLimits.mLOSSHP99 = 0;
                // StandardDed and mPFIntRate are zeroed along with the section limits, so under
                // the new regime these two values are 0 as well.
                objTaxLimits.mPFIntRate = 0;
                objTaxLimits.StandardDed = 0;
                objTaxLimits.m80TTA = 0;
                objTaxLimits.m80EEA = 0;
                objTaxLimits.m80EEB = 0;
                objTaxLimits.m80TTB = 0;

                objTaxLimits.m80GGC = 0;

                objTaxLimits.mLossIsLetOut = 0;
            }

            return objTaxLimits;
        }

        /// <summary>
        /// Works out the HRA exemption from a salary table that holds one row per pay component per
        /// month. PaidIn is the month key and col_code names the component. AdjustInAfterCalcHRA
        /// computes and sums an exemption for each month. CalculateExcludedOtherEmployer and
        /// UserAssignHRA total the whole period and compute once. For any other mode the result
        /// stays 0.
        /// </summary>
        public double ActulaHRAExemption(byte ReturnUserHRAExempt, DataTable dvSalaryData, List<Expenses> expenseList, string hraCode, string daCode, PreviousJobSalary objPrevJobSalary = null)
        {

            string colname = "";
            // Paid, RollBacked and RentPaid run across months and are cleared only in the
            // per-month mode.
            double Paid = 0, RollBacked = 0, RentPaid = 0;
            string MaintCharge = "";
            double HraExmp = 0;


            bool monthlyRentpaid = false;


            // Gives the distinct month keys in ascending order. Rows with a null PaidIn fall into
            // no month, so their amounts never reach the totals.
            var s = dvSalaryData.AsEnumerable().Where(a => a["PaidIn"] != DBNull.Value).Select(a => new { Month_year = Convert.ToInt32(a["PaidIn"]) }).OrderBy(a => a.Month_year).Distinct().ToList();

            if (s != null)
            {
                foreach (var mnth in s)
                {
                    monthlyRentpaid = false;

                    // Equals compares the boxed cell value with a boxed int, so a month matches
                    // only when the PaidIn column holds Int32 values.
                    var Row = dvSalaryData.AsEnumerable().Where(a => a["PaidIn"].Equals(mnth.Month_year)).ToList();

                    double HRARowValue_Of_EachMonth = 0;
                    if (Row != null && Row.Count > 0)
                    {
                        // The month's HRA total comes from DataTable.Compute over the s-prefixed
                        // column. It stays 0 when that column is missing, when every HRA cell is
                        // null, or when TryParse can't read the result.
                        if (dvSalaryData.Columns.Contains("s" + hraCode) && Row.Any(a => a[hraCode] != DBNull.Value))
                        {                            
                            double.TryParse((Row != null ? Row.CopyToDataTable().Compute("SUM(s" + hraCode + ")", "").ToString() : null), out HRARowValue_Of_EachMonth);
                        }
                    }

                    // Rent is gathered only for months that paid some HRA, unless the mode byte is
                    // 0. Only expenses flagged "O" count, grouped by the stayingin code so each
                    // city type gets one summed amount.
                    if (expenseList != null && (HRARowValue_Of_EachMonth > 0 || ReturnUserHRAExempt == 0))
                    {
                        var stayingList = expenseList.Where(a => a.w_h_flag == "O").GroupBy(a => a.stayingin).Select(b => new { RentPaid = b.Sum(a => a.InvAmt), Stay = b.Key }).ToList();
                        if (stayingList != null)
                        {
                            foreach (var Stay in stayingList)
                            {

                                // A group with positive rent marks the month as having rent and
                                // adds to RentPaid. With several groups, MaintCharge keeps the key
                                // of the last one, which then picks the 50 or 40 percent cap in
                                // CalculateHRA. Outside the per-month mode RentPaid is not
                                // cleared, so it grows by the grouped total for each qualifying
                                // month.
                                if (Stay.RentPaid > 0)
                                {
                                    monthlyRentpaid = true;
                                    RentPaid = RentPaid + Stay.RentPaid;
                                    MaintCharge = Stay.Stay;
                                }
                            }
                        }
                    }

                    // In UserAssignHRA mode a month with no rent is dropped, so neither its salary
                    // nor its HRA enters the totals.
                    if (ReturnUserHRAExempt == Convert.ToInt32(CommonConstants.HraExempt.UserAssignHRA) && monthlyRentpaid == false)
                    {
                        Row = null;
                    }

                    if (Row != null)
                    {
                        foreach (var val in Row)
                        {
                            // Each row is one component, and its value sits in the column named
                            // "s" plus that row's col_code. The HRA component adds to RollBacked,
                            // the HRA received. Every other component adds to Paid, the salary
                            // base that the 10 percent and 40 or 50 percent limits are taken on.
                            // Conversion.Val turns empty text into 0.
                            colname = "s" + Convert.ToString(val["col_code"]);

                            if (colname == "s" + hraCode)
                            {
                                RollBacked = RollBacked + Conversion.Val(Convert.ToString(val[colname]));
                            }
                            else
                            {
                                Paid = Paid + Conversion.Val(Convert.ToString(val[colname]));
                            }
                        }
                    }

                    // In the per-month mode the month's figures go through CalculateHRA at once
                    // and are then reset. Each month is capped on its own rent and salary before
                    // the results are summed.
                    if (ReturnUserHRAExempt == Convert.ToInt32(CommonConstants.HraExempt.AdjustInAfterCalcHRA))
                    {
                        HraExmp = HraExmp + CalculateHRA(Paid, RollBacked, RentPaid, MaintCharge);
                        colname = "";
                        Paid = 0;
                        RentPaid = 0;
                        RollBacked = 0;
                        MaintCharge = "";
                    }
                }

                // The whole-period modes compute once on the accumulated totals. The previous
                // employer's HRA and Basic plus DA are folded in only for
                // CalculateExcludedOtherEmployer, and only when that record is passed. HraExmp is
                // assigned here rather than added to.
                if (ReturnUserHRAExempt == Convert.ToInt32(CommonConstants.HraExempt.CalculateExcludedOtherEmployer) || ReturnUserHRAExempt == Convert.ToInt32(CommonConstants.HraExempt.UserAssignHRA))
                {
                    if (ReturnUserHRAExempt == Convert.ToInt32(CommonConstants.HraExempt.CalculateExcludedOtherEmployer) && objPrevJobSalary != null)
                    {
                        RollBacked = RollBacked + objPrevJobSalary.TotalHra;
                        Paid = Paid + objPrevJobSalary.TotalBasic + objPrevJobSalary.TotalDA;
                    }

                    HraExmp = CalculateHRA(Paid, RollBacked, RentPaid, MaintCharge);
                }
            }

            return HraExmp;
        }

        /// <summary>
        /// Covers the same HRA modes as ActulaHRAExemption, but for a salary table with one row per
        /// month and one column per component, so only the first row of each month is read. When
        /// sbHraNote is passed, the per-month mode writes one line per month with salary, HRA,
        /// rent, city code and exemption. MadeOrDec "M" labels the line Made and any other value
        /// labels it Declare. The summed exemption is returned.
        /// </summary>
        public double ActulaHRAExemption_AdjustIn(byte ReturnUserHRAExempt, DataTable dvSalaryData, List<Expenses> expenseList, string hraCode, string daCode, PreviousJobSalary objPrevJobSalary = null, StringBuilder sbHraNote = null, string MadeOrDec = "")
        {

            var colname = "";
            var Paid = 0.0;
            var HraPaid = 0.0;
            var RentPaid = 0.0;
            var MaintCharge = "";
            var HraExmp = 0.0;
            var TotalHraExmp = 0.0;

            bool monthlyRentpaid = false;

            var s = dvSalaryData.AsEnumerable().Where(a => a["PaidIn"] != DBNull.Value).Select(a => new { Month_year = Convert.ToInt32(a["PaidIn"]) }).OrderBy(a => a.Month_year).Distinct().ToList();

            if (s != null)
            {
                foreach (var mnth in s)
                {
                    monthlyRentpaid = false;

                    var Row = dvSalaryData.AsEnumerable().Where(a => a["PaidIn"].Equals(mnth.Month_year)).ToList();
                    double HRARowValue_Of_EachMonth = 0;

                    if (Row != null && Row.Count > 0)
                    {
                        // Reads the month's HRA straight from the hraCode column of its first row.
                        // Conversion.Val gives 0 for a null cell, because Convert.ToString turns
                        // DBNull into empty text.
                        HRARowValue_Of_EachMonth = Conversion.Val(Convert.ToString(Row[0][hraCode]));
                    }

                    if (expenseList != null && (HRARowValue_Of_EachMonth > 0 || ReturnUserHRAExempt == 0))
                    {
                        var stayingList = expenseList.Where(a => a.w_h_flag == "O").GroupBy(a => a.stayingin).Select(b => new { RentPaid = b.Sum(a => a.InvAmt), Stay = b.Key }).ToList();
                        if (stayingList != null)
                        {
                            foreach (var Stay in stayingList)
                            {

                                if (Stay.RentPaid > 0)
                                {
                                    monthlyRentpaid = true;
                                    RentPaid = RentPaid + Stay.RentPaid;
                                    MaintCharge = Stay.Stay;
                                }
                            }
                        }
                    }



                    if (ReturnUserHRAExempt == Convert.ToInt32(CommonConstants.HraExempt.UserAssignHRA) && monthlyRentpaid == false)
                    {
                        Row = null;
                    }

                    if (Row != null)
                    {
                        // Walks every column of the month's row. The column whose string form
                        // equals hraCode adds to HraPaid. Every other column except one named
                        // "paidin" adds to Paid, so any extra numeric column in the row enters the
                        // salary base.
                        foreach (DataColumn dt in Row[0].Table.Columns)
                        {
                            if (Convert.ToString(Row[0].Table.Columns[dt.ColumnName]) == hraCode)
                            {
                                HraPaid = HraPaid + Conversion.Val(Row[0][dt]);
                            }

                            if ((Convert.ToString(Row[0].Table.Columns[dt.ColumnName]) != hraCode)
                                && (Convert.ToString(Row[0].Table.Columns[dt.ColumnName]) != "paidin"))
                            {
                                Paid = Paid + Conversion.Val(Row[0][dt]);
                            }

                        }
                    }

                    // Each month is capped on its own and added to TotalHraExmp before the
                    // counters are cleared for the next month.
                    if (ReturnUserHRAExempt == Convert.ToInt32(CommonConstants.HraExempt.AdjustInAfterCalcHRA))
                    {
                        HraExmp = CalculateHRA(Paid, HraPaid, RentPaid, MaintCharge);
                        TotalHraExmp += HraExmp;

                        if (sbHraNote != null)
                        {
                            sbHraNote.Append("\n Dec/Made : " + (MadeOrDec == "M" ? "Made" : "Declare") + " For Month : " + mnth.Month_year + " HRA Salary : " + CommonFunctions.RoundOff(Paid, 2) + " HRA Paid : " + CommonFunctions.RoundOff(HraPaid, 2) + " Rent Paid : " + CommonFunctions.RoundOff(Convert.ToDouble(RentPaid), 2) + " Stay In : " + MaintCharge + " ");
                            sbHraNote.Append(" HRA Exemption Actual : " + CommonFunctions.RoundOff(HraExmp, 2) + " ");
                        }

                        colname = "";
                        Paid = 0;
                        HraPaid = 0;
                        RentPaid = 0;
                        MaintCharge = "";
                    }
                }

                // The whole-period modes compute once on the accumulated totals, plus the previous
                // employer's figures for CalculateExcludedOtherEmployer, and add the result to
                // TotalHraExmp.
                if (ReturnUserHRAExempt == Convert.ToInt32(CommonConstants.HraExempt.CalculateExcludedOtherEmployer) || ReturnUserHRAExempt == Convert.ToInt32(CommonConstants.HraExempt.UserAssignHRA))
                {
                    if (ReturnUserHRAExempt == Convert.ToInt32(CommonConstants.HraExempt.CalculateExcludedOtherEmployer) && objPrevJobSalary != null)
                    {
                        HraPaid = HraPaid + objPrevJobSalary.TotalHra;
                        Paid = Paid + objPrevJobSalary.TotalBasic + objPrevJobSalary.TotalDA;
                    }


                    HraExmp = CalculateHRA(Paid, HraPaid, RentPaid, MaintCharge);
                    TotalHraExmp += HraExmp;
                }
            }

            return TotalHraExmp;
        }


        /// <summary>
        /// The exemption is the least of three amounts: the HRA received, rent paid less 10 percent
        /// of salary, and a city share of salary. That share is 50 percent for StayingIn "M" and 40
        /// percent for any other code. Negative rent terms are floored at 0. Example: salary 30000,
        /// HRA 12000, rent 10000, "M" gives a rent term of 10000 - 3000 = 7000 and a city term of
        /// 15000, so the result is 7000.
        /// </summary>
        public double CalculateHRA(double BasicSalaryAmt, double HRAAllowancePaid, double RentPaid, string StayingIn)
        {
            double n10per = 0.1;
            double n40or50per = 0.4;
            double HRARebate = 0;
            double HRAStay = 0;
            if (StayingIn == "M")
                n40or50per = 0.5;
            else
                n40or50per = 0.4;

            HRARebate = (RentPaid - (n10per * BasicSalaryAmt));                        
            if (HRARebate <= 0)
                HRARebate = 0;

            HRAStay = (BasicSalaryAmt * n40or50per);
            if (HRAStay <= 0)
                HRAStay = 0;

            // HRA exemption actual claim
            return Math.Min(Math.Min(HRAAllowancePaid, HRARebate), HRAStay);
        }

        /// <summary>
        /// Runs the same three-way minimum as CalculateHRA for one month. Instead of returning it,
        /// the method appends a MonthlyHRAExemptionList row with every intermediate figure to the
        /// caller's list. StayingRate is stored as a percentage, 50 or 40. The list must already
        /// exist, since a null list throws at the Add.
        /// </summary>
        public void CalculateHRAMonthly(int mnth_year, string StayingIn, double RentPaid, double HRAAllowancePaid, double BasicSalaryAmt, ref List<MonthlyHRAExemptionList> monthlyHRAExemptionLists)
        {
            try
            {
                MonthlyHRAExemptionList monthlyHRAExemptionList = new MonthlyHRAExemptionList();
                double n10per = 0.1;
                double n40or50per = 0.4;
                double HRARebate = 0;
                double HRAStay = 0;

                if (StayingIn == "M")
                    n40or50per = 0.5;
                else
                    n40or50per = 0.4;

                HRARebate = (RentPaid - (n10per * BasicSalaryAmt));
                if (HRARebate <= 0)
                    HRARebate = 0;

                HRAStay = (BasicSalaryAmt * n40or50per);
                if (HRAStay <= 0)
                    HRAStay = 0;


                monthlyHRAExemptionList.mnth_year = mnth_year;
                monthlyHRAExemptionList.StayingRate = (Convert.ToDouble(n40or50per) * 100);
                monthlyHRAExemptionList.RentPaid = RentPaid;
                monthlyHRAExemptionList.HraReceived = HRAAllowancePaid;
                monthlyHRAExemptionList.BasicDA = BasicSalaryAmt;
                monthlyHRAExemptionList.basicDA_By_StayingRate = HRAStay;
                monthlyHRAExemptionList.rentPaidOfBasic = HRARebate;
                monthlyHRAExemptionList.HRAExemption = Math.Min(Math.Min(HRAAllowancePaid, HRARebate), HRAStay);

                monthlyHRAExemptionLists.Add(monthlyHRAExemptionList);
            }
            catch (Exception Exec)
            {
                throw Exec;
            }
        }

        /// <summary>
        /// Values accommodation provided by the employer. The city code picks the percentage from
        /// objTaxLimits: "M" metro, "S" semi-metro, "N" non-metro, and any other code leaves 0
        /// percent. The salary share is rounded to whole units. Example: salary 600000 at 15
        /// percent gives 90000. With RentPaid 80000 the smaller 80000 is used; with no rent, the
        /// full 90000.
        /// </summary>
        public double CalculateAccommodationPerk(double DecOrMadeAmt, double AccommodationSalary, double RentPaid, double FurnitureCost, double AnnualRentPaid, int NoOfMnoth, string StayingIn, TaxLimits objTaxLimits, bool excludeFurnitureAmt = false)
        {
            double AccoSalaryPercentage = 0;
            double FurniturePer = 0.1;
            double Accomodation = 0;
            if (StayingIn == "M")
                AccoSalaryPercentage = objTaxLimits.mAccoMetro;

            if (StayingIn == "S")
                AccoSalaryPercentage = objTaxLimits.mAccoSemiMetro;

            if (StayingIn == "N")
                AccoSalaryPercentage = objTaxLimits.mAccoNonMetro;



            if (RentPaid > 0)
            {
                Accomodation = Math.Min(RentPaid, SylaTec.CommonFunctions.RoundOff(AccommodationSalary * AccoSalaryPercentage / 100, 0));
            }
            else
            {
                Accomodation = SylaTec.CommonFunctions.RoundOff(AccommodationSalary * AccoSalaryPercentage / 100, 0);
            }



            // With excludeFurnitureAmt set, the annual figure is prorated to NoOfMnoth months.
            // Otherwise the figure is kept whole, and 10 percent of FurnitureCost less
            // AnnualRentPaid is prorated and added. Example: furniture 120000 and annual rent 6000
            // over six months add (12000 - 6000) / 12 × 6 = 3000. A negative result is then
            // floored at 0.
            if (excludeFurnitureAmt)
            {
                Accomodation = (Accomodation / 12) * NoOfMnoth;
            }
            else
            {
                Accomodation = Accomodation + (((FurnitureCost * FurniturePer) - AnnualRentPaid) / 12) * (NoOfMnoth);
            }


            if (Accomodation < 0)
                Accomodation = 0;

            // A positive DecOrMadeAmt rescales the value: it is multiplied by that amount and
            // divided by the months, capped at 12. Example: 90000 with DecOrMadeAmt 3 over 12
            // months becomes 22500. When DecOrMadeAmt is not positive, the value is returned as
            // computed above.
            if (DecOrMadeAmt > 0)
            {
                Accomodation = Accomodation * DecOrMadeAmt;
                Accomodation = Accomodation / (NoOfMnoth < 12 ? NoOfMnoth : 12);
            }
            return SylaTec.CommonFunctions.RoundOff(Accomodation, 0);
        }


        /// <summary>
        /// Sums the perquisite for every lease in lstLeaseByEmployer; a null or empty list gives 0.
        /// InvAmt multiplies each lease's monthly amounts, and GrossSalary is spread over NoOfMnoth
        /// months, capped at 12.
        /// </summary>
        public double CalculateAccommodationLeasedByEmployer(double GrossSalary, int NoOfMnoth, List<Expenses> lstLeaseByEmployer)
        {
            double LeaseRentAmt = 0;
            double RentValue = 0;
            double FurnitureValue = 0;
            double FurnitureValueRecovEmp = 0;
            double LeasePer = 0;

            if (lstLeaseByEmployer != null && lstLeaseByEmployer.Count > 0)
            {
                foreach (Expenses objExp in lstLeaseByEmployer)
                {
                    
                    // The salary share is 15 percent, or 10 percent when the lease date dt falls
                    // on or after the start of the month that GetStartDateOfMonth builds from
                    // 202309.
                    LeasePer = 0.15;
                    if(objExp.dt >= SylaTec.CommonFunctions.GetStartDateOfMonth(202309))
                    {
                        LeasePer = 0.1;
                    }


                    // Rent value is the lower of lease rent × InvAmt and the salary share for
                    // those months, minus what the employee repays. Example: lease rent 20000,
                    // InvAmt 3, GrossSalary 1200000, 12 months at 10 percent gives min(60000,
                    // 30000) = 30000. The subtraction is not floored, so a recovery above the
                    // value lowers the total.
                    RentValue = Math.Min(objExp.LeaseRentAmt * objExp.InvAmt, GrossSalary * LeasePer * objExp.InvAmt / (NoOfMnoth < 12 ? NoOfMnoth : 12));
                    RentValue = RentValue - objExp.RecrAmtFromEmp;

                    // Furniture is valued at 10 percent a year of its cost, spread monthly, when a
                    // cost is given; otherwise at its monthly hire rent. The employee's furniture
                    // rent recovery is taken off in both cases.
                    if (objExp.cost_of_fur > 0)
                    {
                        FurnitureValue = objExp.cost_of_fur * 10 / 100 / 12 * (objExp.InvAmt);
                    }
                    else
                    {
                        FurnitureValue = objExp.rent_of_fur * (objExp.InvAmt);
                    }
                    FurnitureValueRecovEmp = FurnitureValue - objExp.rent_of_fur_RecrEmp * (objExp.InvAmt);


                    LeaseRentAmt = LeaseRentAmt + RentValue + FurnitureValueRecovEmp;
                }
            }

            return SylaTec.CommonFunctions.RoundOff(LeaseRentAmt, 0);
        }

        /// <summary>
        /// Returns the lower of RentPaid and salary × AccommodationRate rounded to whole units.
        /// Unlike CalculateAccommodationPerk, the rate is used as a fraction and not divided by
        /// 100. A RentPaid of 0 gives 0 whenever the salary term is not negative.
        /// </summary>
        public double CalulateHotelAccommodationPerk(double AccommodationRate, double AccommodationSalary, double RentPaid)
        {
            return Math.Min(RentPaid, SylaTec.CommonFunctions.RoundOff(AccommodationSalary * AccommodationRate, 0));
        }

        #region Vehicle GPF

        public double CalculateVehiclePerk(double DecOrMadeAmt, string VehicleProvidedFor, string VehicleExpenseBy, string CarType, double VehicleValue, bool WithDriver, double RecoverAmount, double CarRate, double DriverRate)
        {
            double VehiclePerk = 0;

            return VehiclePerk;
        }
        /// <summary>
        /// VehicleProvidedFor "O" yields 0. "B" charges CarRate scaled by DecOrMadeAmt / 12 when
        /// DecOrMadeAmt is positive, so CarRate 1800 with 12 gives 1800. Any other code leaves the
        /// car part at 0.
        /// </summary>
        private double CalculateVehicle1Perk(double DecOrMadeAmt, string VehicleProvidedFor, bool WithDriver, double CarRate, double DriverRate)
        {
            double CarType = CarRate;
            double VehiclePerk = 0;

            if (VehicleProvidedFor == "O")
            {
                VehiclePerk = 0;
            }
            else if (VehicleProvidedFor == "B")
            {
                if (DecOrMadeAmt > 0)
                {
                    VehiclePerk = (CarType * DecOrMadeAmt / 12);
                }
                else
                {
                    VehiclePerk = 0;
                }
            }

            // The driver charge applies whenever WithDriver is set, except for "O".
            if (WithDriver && (VehicleProvidedFor != "O"))
            {
                // The driver part uses the same DecOrMadeAmt / 12 scaling. Example: DriverRate 900
                // with DecOrMadeAmt 6 adds 450.
                VehiclePerk = VehiclePerk + (DriverRate * DecOrMadeAmt / 12);
            }
            return VehiclePerk;
        }
        /// <summary>
        /// Computes VehicleValue × VehicleRate plus RecoverAmount, scaled by DecOrMadeAmt / 12. A
        /// zero or negative VehicleValue gives 0 even when RecoverAmount is set. Example: value
        /// 800000 at rate 0.1, no recovery, DecOrMadeAmt 6 gives 40000.
        /// </summary>
        private double CalculateVehicle2Perk(double DecOrMadeAmt, double VehicleValue, double VehicleRate, double RecoverAmount)
        {
            double VehiclePerk = 0;

            if (VehicleValue > 0)
            {
                VehiclePerk = (VehicleValue * VehicleRate) + RecoverAmount;
            }

            VehiclePerk = (VehiclePerk * DecOrMadeAmt / 12);

            return VehiclePerk;
        }
        /// <summary>
        /// Uses exactly the CalculateVehicle2Perk formula.
        /// </summary>
        private double CalculateVehicle3Perk(double DecOrMadeAmt, double VehicleValue, double VehicleRate, double RecoverAmount)
        {
            return CalculateVehicle2Perk(DecOrMadeAmt, VehicleValue, VehicleRate, RecoverAmount);
        }
        #endregion

        /// <summary>
        /// Calculates income tax on the taxable income as per the tax slabs.
        /// </summary>
        public IncomeTaxComp CalculateIncomeTax(double taxableIncome, List<TaxSlab> objTaxSlabList, bool IsWoman, bool IsSrCitizen, bool IsSuperSrCitizen, bool IsNRI, int FromPeriod, double TdsOnOtherIncome = 0, double TDSPaidByEmployer = 0, double rebateLimit = 2500, byte Taxregime_2021 = 0)
        {

            IncomeTaxComp objIncomeTaxComp = new IncomeTaxComp();

            StringBuilder sb = new StringBuilder();

            double SlabIncome = 0;
            double SlabFrom = 0;
            double Tax = 0;
            double Cess = 0;
            double HCess = 0;
            double SurChargeRate = 0;
            double SlabTax = 0;

            if (taxableIncome > 0)
            {
                // The note starts with the taxable income only when it is positive, and slab lines
                // follow only for the slabs the income reaches.
                sb.AppendLine("Taxable Income   :   " + formatNumber(taxableIncome, true, true));
            }



            if (objTaxSlabList != null)
            {
                foreach (TaxSlab objSlab in objTaxSlabList)
                {
                    // Each slab is copied before its bounds are shifted, so the caller's slab list
                    // keeps its values.
                    TaxSlab ObjSlab = new TaxSlab();
                    ObjSlab.SrNo = objSlab.SrNo;
                    ObjSlab.IncomeFrom = objSlab.IncomeFrom;
                    ObjSlab.IncomeTo = objSlab.IncomeTo;
                    ObjSlab.Rate = objSlab.Rate;
                    ObjSlab.Surcharge = objSlab.Surcharge;
                    ObjSlab.f_year = objSlab.f_year;
                    ObjSlab.t_year = objSlab.t_year;
                    ObjSlab.Cess = objSlab.Cess;
                    ObjSlab.HCess = objSlab.HCess;

                    // Applies under the old regime only. For a senior citizen, the slab ending at
                    // 250000 is stretched to 300000 and the slab starting at 250001 moves to
                    // 300001. For a super senior, the first slab is stretched to 500000 and the
                    // 250001 slab is skipped through the empty branch below.
                    if (IsSrCitizen && IsSuperSrCitizen == false && ObjSlab.IncomeTo == 250000 && Taxregime_2021 == Convert.ToInt32(CommonConstants.TaxRegime.Old))
                    {
                        ObjSlab.IncomeTo = ObjSlab.IncomeTo + 50000;

                    }

                    if (IsSuperSrCitizen && ObjSlab.IncomeTo == 250000 && Taxregime_2021 == Convert.ToInt32(CommonConstants.TaxRegime.Old))
                    {
                        ObjSlab.IncomeTo = ObjSlab.IncomeTo + 250000;
                    }

                    if (IsSrCitizen && IsSuperSrCitizen == false && ObjSlab.IncomeFrom == 250001 && Taxregime_2021 == Convert.ToInt32(CommonConstants.TaxRegime.Old))
                    {
                        ObjSlab.IncomeFrom = ObjSlab.IncomeFrom + 50000;
                    }

                    if (IsSuperSrCitizen && ObjSlab.IncomeFrom == 250001 && Taxregime_2021 == Convert.ToInt32(CommonConstants.TaxRegime.Old))
                    {

                    }
                    else
                    {


                        SlabFrom = ObjSlab.IncomeFrom;
                        SlabTax = 0;
                        // Only slabs whose lower bound the income has reached add tax. Each such
                        // slab overwrites the surcharge, cess and last-slab figures, so the list
                        // must run in ascending order for those to come from the top slab reached.
                        if (SlabFrom <= taxableIncome)
                        {

                            // SlabIncome is the income above the slab's lower bound, capped at the
                            // slab width. The +1 counts the inclusive lower bound. Example: income
                            // 600000 against 250001 to 500000 gives 349999, capped to 249999, so
                            // 250000 is taxed at the slab rate. Income 300000 gives 49999, so
                            // 50000 × 5 percent = 2500. SlabTax feeds only the note.
                            SlabIncome = taxableIncome - SlabFrom;
                            sb.AppendLine();
                            if (SlabIncome > (ObjSlab.IncomeTo - ObjSlab.IncomeFrom))
                            {
                                if (ObjSlab.IncomeFrom == 0)
                                {
                                    SlabTax = (ObjSlab.IncomeTo - ObjSlab.IncomeFrom);
                                }
                                else
                                {
                                    SlabTax = (ObjSlab.IncomeTo - ObjSlab.IncomeFrom + 1);
                                }
                            }
                            else
                            {
                                SlabTax = SlabIncome + 1;
                            }
                            sb.Append("    Slab From    :    " + formatNumber(ObjSlab.IncomeFrom, true, false) + "    To    " + formatNumber(ObjSlab.IncomeTo, true, false));
                            sb.Append("    Tax on amount    :    " + formatNumber(SlabTax, true, false) + "    Rate    :    " + formatNumber(ObjSlab.Rate, true, false) + " %    ");

                            if (SlabIncome > (ObjSlab.IncomeTo - ObjSlab.IncomeFrom))
                                SlabIncome = (ObjSlab.IncomeTo - ObjSlab.IncomeFrom);

                            if (IsWoman && IsSrCitizen == false && ObjSlab.IncomeTo == 150000 && (IsSrCitizen && ObjSlab.IncomeTo == 150000 && Taxregime_2021 == Convert.ToInt32(CommonConstants.TaxRegime.Old)))
                            {
                                SlabIncome = ((SlabIncome + 1) * 0 / 100);
                            }
                            else
                            {
                                SlabIncome = ((SlabIncome + 1) * ObjSlab.Rate / 100);
                            }
                            sb.Append("    Tax    :    " + formatNumber(SlabIncome, true, true));
                            // Before this slab's tax is added, its start minus one and the tax so
                            // far are kept as LastIncomeSlab and LastTaxCharged. The surcharge cap
                            // below uses both.
                            objIncomeTaxComp.LastIncomeSlab = ObjSlab.IncomeFrom - 1;
                            objIncomeTaxComp.LastTaxCharged = Tax;
                            objIncomeTaxComp.LastTaxRate = ObjSlab.Rate;
                            Tax = Tax + SlabIncome;
                            SurChargeRate = ObjSlab.Surcharge;
                            Cess = ObjSlab.Cess;
                            HCess = ObjSlab.HCess;
                        }
                    }

                }

                sb.AppendLine();

                // For an NRI the slab tax and marginal rate are zeroed, so no rebate, surcharge or
                // cess follows, and the note is left empty at the end.
                if (IsNRI)
                {
                    Tax = 0;
                    objIncomeTaxComp.LastTaxRate = 0;
                    objIncomeTaxComp.SlabwiseCalCNote = string.Empty;
                }

                // LastTaxRate becomes the effective top rate with surcharge and then cess stacked
                // on it. A 30 percent slab with 10 percent surcharge gives 33, and 4 percent cess
                // then gives 34.32.
                objIncomeTaxComp.LastTaxRate = objIncomeTaxComp.LastTaxRate + (objIncomeTaxComp.LastTaxRate * SurChargeRate) / 100;
                objIncomeTaxComp.LastTaxRate = objIncomeTaxComp.LastTaxRate + (objIncomeTaxComp.LastTaxRate * (Cess + HCess)) / 100;


                // TaxAmt keeps the rounded slab tax before rebate, while Tax carries on as the
                // working amount that the rebate reduces.
                objIncomeTaxComp.TaxAmt = CommonFunctions.RoundOff(Tax, 0);

                Tax = objIncomeTaxComp.TaxAmt;

                {
                    // The rebate applies up to an income ceiling: 350000 before period 201904,
                    // 700000 under the new regime from 202304, and 500000 otherwise. The rebate is
                    // the tax itself, capped at 25000 in the new-regime case and at rebateLimit
                    // otherwise. Example: new-regime income 650000 with tax 25000 leaves Tax at 0.
                    if (taxableIncome <= ((FromPeriod < 201904) ? 350000 : (FromPeriod >= 202304 && Taxregime_2021 == Convert.ToInt32(CommonConstants.TaxRegime.New)) ? 700000 : 500000))
                    {
                        double maxval = 25000;
                        if (FromPeriod >= 202304 && Taxregime_2021 == Convert.ToInt32(CommonConstants.TaxRegime.New))
                        {
                            objIncomeTaxComp.RebateAmt = Math.Min(Tax, maxval);
                        }
                        else
                        {
                            objIncomeTaxComp.RebateAmt = Math.Min(Tax, rebateLimit);
                        }

                        if (objIncomeTaxComp.RebateAmt > 0)
                        {
                            Tax = Tax - objIncomeTaxComp.RebateAmt;
                        }

                        objIncomeTaxComp.RebateAmt = CommonFunctions.RoundOff(objIncomeTaxComp.RebateAmt, 0);
                    }
                    else
                    {
                        objIncomeTaxComp.RebateAmt = 0;
                    }
                }


                // Surcharge applies only to tax left after the rebate. It starts as the lower of
                // the full surcharge and the income above the last slab's start less the tax that
                // slab added. This keeps tax plus surcharge from rising faster than the income
                // past that point.
                if (Tax > 0)
                {
                    if ((SurChargeRate > 0))
                    {
                        if (SurChargeRate > 0)
                        {
                            objIncomeTaxComp.SurchargeAmt = CommonFunctions.RoundOff(Math.Min((Tax * SurChargeRate / 100), (taxableIncome - objIncomeTaxComp.LastIncomeSlab - (Tax - objIncomeTaxComp.LastTaxCharged))), 0);
                            // For rates 15, 25 and 37, the capped value is raised by 10, 15 or 25
                            // percent of the tax before the last slab, but never above the full
                            // surcharge. Any other rate keeps the capped value.
                            if ((SurChargeRate == 15))
                            {
                                if ((Tax * SurChargeRate / 100) > objIncomeTaxComp.SurchargeAmt)
                                {
                                    if ((objIncomeTaxComp.SurchargeAmt + (objIncomeTaxComp.LastTaxCharged * 10 / 100)) < (Tax * SurChargeRate / 100))
                                    {
                                        objIncomeTaxComp.SurchargeAmt = objIncomeTaxComp.SurchargeAmt + (objIncomeTaxComp.LastTaxCharged * 10 / 100);
                                    }
                                    else
                                    {
                                        objIncomeTaxComp.SurchargeAmt = Tax * SurChargeRate / 100;
                                    }
                                }
                            }
                            else if ((SurChargeRate == 25))
                            {
                                if ((Tax * SurChargeRate / 100) > objIncomeTaxComp.SurchargeAmt)
                                {
                                    if ((objIncomeTaxComp.SurchargeAmt + (objIncomeTaxComp.LastTaxCharged * 15 / 100)) < (Tax * SurChargeRate / 100))
                                    {
                                        objIncomeTaxComp.SurchargeAmt = objIncomeTaxComp.SurchargeAmt + (objIncomeTaxComp.LastTaxCharged * 15 / 100);
                                    }
                                    else
                                    {
                                        objIncomeTaxComp.SurchargeAmt = Tax * SurChargeRate / 100;
                                    }
                                }
                            }
                            else if ((SurChargeRate == 37))
                            {
                                if ((Tax * SurChargeRate / 100) > objIncomeTaxComp.SurchargeAmt)
                                {
                                    if ((objIncomeTaxComp.SurchargeAmt + (objIncomeTaxComp.LastTaxCharged * 25 / 100)) < (Tax * SurChargeRate / 100))
                                    {
                                        objIncomeTaxComp.SurchargeAmt = objIncomeTaxComp.SurchargeAmt + (objIncomeTaxComp.LastTaxCharged * 25 / 100);
                                    }
                                    else
                                    {
                                        objIncomeTaxComp.SurchargeAmt = Tax * SurChargeRate / 100;
                                    }
                                }
                            }

                            objIncomeTaxComp.SurchargeAmt = CommonFunctions.RoundOff(objIncomeTaxComp.SurchargeAmt, 0);
                        }
                    }
                }

                if (Tax > 0)
                {
                    if ((Cess + HCess > 0))
                    {
                        if (Cess + HCess > 0)
                        {
                            // Cess and health cess are each charged on tax plus surcharge and
                            // rounded separately, so the total cess can differ by a unit from
                            // rounding the combined rate.
                            objIncomeTaxComp.CessAmt = CommonFunctions.RoundOff((Tax + objIncomeTaxComp.SurchargeAmt) * Cess / 100, 0);

                            objIncomeTaxComp.HCessAmt = CommonFunctions.RoundOff((Tax + objIncomeTaxComp.SurchargeAmt) * HCess / 100, 0);

                            objIncomeTaxComp.TotalCessAmt = objIncomeTaxComp.CessAmt + objIncomeTaxComp.HCessAmt;
                        }
                    }
                }

                objIncomeTaxComp.TotalTaxPayableAmt = Tax + objIncomeTaxComp.SurchargeAmt + objIncomeTaxComp.TotalCessAmt;


                if (Tax > 0)
                {

                    // The effective surcharge and cess rates are worked back from the rounded
                    // amounts to four decimals. Computing them only when Tax is positive keeps
                    // every divisor above 0.
                    objIncomeTaxComp.SurchargeRate = CommonFunctions.RoundOff(((objIncomeTaxComp.SurchargeAmt / Tax) * 100), 4);
                    objIncomeTaxComp.CessRate = CommonFunctions.RoundOff(((objIncomeTaxComp.CessAmt / (Tax + objIncomeTaxComp.SurchargeAmt)) * 100), 4);
                    objIncomeTaxComp.HCessRate = CommonFunctions.RoundOff(((objIncomeTaxComp.HCessAmt / (Tax + objIncomeTaxComp.SurchargeAmt)) * 100), 4);
                }

                // The configured round-off applies only when some cess is charged.
                // genrateTaxforHRMS picks which AppSetUpManager constructor is used. A Form16 /
                // TdsRndOff value that exists and is not "0" goes to roundRupee, where non-numeric
                // text would throw in Convert.ToInt32. The change in the payable total is booked
                // into CessAmt, so the parts still add up to the total.
                if (objIncomeTaxComp.TotalTaxPayableAmt > 0)
                {
                    if ((Cess + HCess > 0))
                    {
                        //Round Off the Payable Amount
                        AppSetUpManager objappmanager = null;
                        if (genrateTaxforHRMS)
                        {
                            objappmanager = new AppSetUpManager(provider, objSpineUserIdentity, dbType);
                        }
                        else
                        {
                            objappmanager = new AppSetUpManager(objSpineUserIdentity);
                        }



                        SpinePayCommon.BO.AppSetUp objappsetup = objappmanager.GetItem("Form16", "TdsRndOff");
                        if (objappsetup != null)
                        {
                            if (objappsetup.SetupValue != "0")
                            {
                                double regTaxx = objIncomeTaxComp.TotalTaxPayableAmt;
                                objIncomeTaxComp.TotalTaxPayableAmt = CommonFunctions.roundRupee(objIncomeTaxComp.TotalTaxPayableAmt, Convert.ToInt32(objappsetup.SetupValue));
                                objIncomeTaxComp.CessAmt = objIncomeTaxComp.CessAmt + (objIncomeTaxComp.TotalTaxPayableAmt - regTaxx);
                                objIncomeTaxComp.TotalCessAmt = objIncomeTaxComp.CessAmt + objIncomeTaxComp.HCessAmt;
                            }
                        }
                    }
                }


                if (FromPeriod >= 202304 && Taxregime_2021 == Convert.ToInt32(CommonConstants.TaxRegime.New))
                {
                    //Assessment year 2024-25 onwards
                    //Marginal relief for the new tax regime on taxable income between 700000 and 727778
                    if (taxableIncome > 700000 && taxableIncome <= 727778)
                    {
                        // Caps the tax before cess at the income above 700000, so income 710000
                        // caps it at 10000. Cess is then a flat 4 percent, here 400; health cess
                        // is cleared and surcharge is left out of the new total. No rebate applies
                        // above 700000, so Tax still holds the uncapped amount and RebateAmtMR
                        // shows the relief given.
                        objIncomeTaxComp.TaxAmt = Math.Min(objIncomeTaxComp.TaxAmt, taxableIncome - 700000);

                        objIncomeTaxComp.CessAmt = Math.Round(objIncomeTaxComp.TaxAmt * 4 / 100, 0);
                        objIncomeTaxComp.HCessAmt = 0;
                        objIncomeTaxComp.TotalCessAmt = objIncomeTaxComp.CessAmt + objIncomeTaxComp.HCessAmt;
                        objIncomeTaxComp.TotalTaxPayableAmt = objIncomeTaxComp.TaxAmt + objIncomeTaxComp.TotalCessAmt;

                        double RebateAmtMR = Tax - objIncomeTaxComp.TaxAmt;
                        sb.AppendLine(" Marginal Relief Amount  : (" + formatNumber(RebateAmtMR, true, true) + ")");
                        sb.AppendLine();
                    }
                }



                sb.AppendLine("  <b>  Total Tax Before Cess    :    " + formatNumber(objIncomeTaxComp.TaxAmt, true, true) + " </b> ");
                // The note goes back only for non-NRI cases.
                objIncomeTaxComp.SlabwiseCalCNote = IsNRI ? string.Empty : sb.ToString();
            }

            // With a null slab list nothing is computed, and a fresh IncomeTaxComp is returned.
            return objIncomeTaxComp;
        }


    }
}
