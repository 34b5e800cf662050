/*
 * Static helpers for amounts and dates: spelling an amount in words with crore/lakh or million
 * grouping, bumping the trailing number of a voucher-style string, several rounding rules, and a
 * large set of date calculations. Most date methods share one encoding, an int month key yyyymm
 * such as 202403, built by MonthYear and taken apart by GetMnthFromMnthYear and
 * GetYearFromMnthYear. GetStartDateOfMonth and GetLastDateOfMonth turn that key back into dates
 * and fall back to today when it is not six digits. YearPatternType links ReturnPeriod,
 * GetYearAsPerYearPatternFromMnthYear and GetYearPattern, which must agree on each pattern's
 * starting month. The FormatDate overloads read the shared static Default_DataFormat, which the
 * constructor resets.
 */
using System;
using System.Collections.Generic; 
using Microsoft.VisualBasic;
using System.Text.RegularExpressions;
using System.Globalization;
using System.Web;
using System.IO;
using System.Data.SqlTypes;
using System.Web.Security;
using System.Security.Cryptography;
using System.Text;
using FarPoint.Web.Spread;
using System.Linq;
using System.Web.Configuration;
using System.Security;

namespace SylaTec
{
    /// <summary>
    /// Every member is static; creating an instance only has the side effect of resetting
    /// Default_DataFormat.
    /// </summary>
    public class CommonFunctions
    {
        /// <summary>
        /// Sentinel formatNo for FormatDate(string, int): when passed, the text is parsed and
        /// written as dd-MMM-yyyy instead of being used as an index into GetDateTimeFormats.
        /// </summary>
        public static int dateFormatNo = 133;
        public static int timeFormat24Hr = 108;
        public static int timeFormat12Hr = 106;

        public static string dd_MMM_yyyy_Dash = "dd-MMM-yyyy";
        public static string dd_MM_yyyy_Dash = "dd-MM-yyyy";
        public static string m_d_yyyy_Dash = "M-d-yyyy";
        /// <summary>
        /// Mutable, process-wide format read by the FormatDate overloads; changing it affects every
        /// caller, and any new CommonFunctions instance sets it back to dd-MMM-yyyy.
        /// </summary>
        public static string Default_DataFormat = dd_MMM_yyyy_Dash;

        public static bool IsUpgradeStarted = false;
        public static string ICICIIFSCIntercode = "ICIC0000011";


        public CommonFunctions()
        {
            Default_DataFormat = dd_MMM_yyyy_Dash;
        }

        /// <summary>
        /// Round-off modes read by RoundOffNetSalary; NoRoundOff and any undefined value fall to
        /// its default branch and return the amount unchanged.
        /// </summary>
        public enum RndOffNetSalary
        {
            NoRoundOff = 0,
            NearToRupee = 1,
            NextToRupee = 2,
            PriorToRupee = 3,
            NearTo10Rupee = 4,
            NextTo10Rupee = 5
        }
        /// <summary>
        /// Builds the words from the top group down: each block divides lRupee by the group size,
        /// spells the quotient with GetWord plus a unit word from getPrefix, and keeps the
        /// remainder. currId 1 or below uses crore/lakh grouping, anything higher uses
        /// million/hundred-thousand. With currId 1 and 1234567.5 it takes twelve lakh, then 34
        /// thousand, 5 hundred and 67, giving "Twelve Lacs Thirty Four Thousand Five Hundred Sixty
        /// Seven Rupees and Fifty Paisa".
        /// </summary>
        public static string ConvertNumberToWord(int currId,double nNumber, string NumberText = "Rupees", string PaisaText = "Paisa")
        {
            long lRupee;
            long lPaisa = 0;
            string sDecimal = "";
            int currencyId; 

            currencyId = currId;
            // The sign is kept as a word and the rest of the method works on the absolute value.
            string sMinus = (nNumber < 0) ? "Minus " : string.Empty;
            if (!string.IsNullOrEmpty(sMinus))
            {  //break the if the value is negative
                nNumber = Math.Abs(nNumber);  // convert to positive value
            }
            // Math.Round here uses banker's rounding, so a third decimal exactly at the midpoint
            // goes to the even cent.
            nNumber = Math.Round(nNumber, 2);
            if ((nNumber.ToString().IndexOf('.') == -1))
            {  // no decimal value found
                lRupee = Convert.ToInt64(nNumber);
            }
            else // decimal value found
            {
                // The text is split at the point so the whole and fractional parts become two
                // separate integers; 123.5 gives lRupee 123 and the fraction text "5".
                string[] nNumArray = nNumber.ToString().Split('.');
                lRupee = Convert.ToInt64(nNumArray[0]);
                // A one-digit fraction is tens of paisa, so "5" is padded to 50, while a two-digit
                // fraction such as "05" is read as 5.
                lPaisa = (nNumArray[1].Length == 1) ? Convert.ToInt64(nNumArray[1] + "0") : Convert.ToInt64(nNumArray[1]);
            }
            string sWords = sMinus;

            // Crore step, 10,000,000 or more. For other currencies the same threshold is past one
            // million, so millions are taken here: 12,500,000 spells "Twelve Million" and leaves
            // 500,000.
            if ((lRupee >= 10000000))
            {

                if (currencyId <= 1)
                { // for rupee
                    sWords = sWords + " " + GetWord((lRupee / 10000000), getPrefix(currencyId, 1), currencyId);  // Crore
                    lRupee %= 10000000;
                }
                else
                { // for doller
                    sWords = sWords + " " + GetWord((lRupee / 1000000), getPrefix(currencyId, 1), currencyId);  // Million
                    lRupee %= 1000000;
                }

            }

            // Below a crore only one path applies. For rupees the quotient by 100,000 is 10 to 99
            // lakh and the remainder skips the next lakh step; for other currencies this catches
            // 1,000,000 to 9,999,999 that the previous step did not reach.
            if ((lRupee >= 1000000))
            {

                if (currencyId <= 1)
                {  // for ruppe
                    sWords = sWords + " " + GetWord((lRupee / 100000), getPrefix(currencyId, 2), currencyId);  // Lacs
                    lRupee %= 100000;
                }
                else  // for doller
                {
                    sWords = sWords + " " + GetWord((lRupee / 1000000), getPrefix(currencyId, 1), currencyId);  // Million
                    lRupee %= 1000000;
                }
            }


            // One to nine lakh for rupees; for other currencies getPrefix(currencyId, 2) is
            // "Hundred Thousand", so 250,000 first becomes "Two Hundred Thousand" with 50,000
            // left.
            if ((lRupee >= 100000))
            {
                sWords = sWords + " " + GetWord((lRupee / 100000), getPrefix(currencyId, 2), currencyId);  // Lacs
                lRupee %= 100000;

            }

            if ((lRupee >= 1000))
            {
                // Merges a hundred-thousand group with the thousands that follow: for 250,000 "Two
                // Hundred Thousand" is cut to "Two Hundred" and "Fifty Thousand" is appended,
                // giving "Two Hundred Fifty Thousand". The rupee prefixes do not include that
                // phrase.
                sWords = sWords.Replace("Hundred Thousand", "Hundred");
                sWords = sWords + " " + GetWord((lRupee / 1000), getPrefix(currencyId, 3), currencyId); // Thousand
                lRupee %= 1000;
            }

            if ((lRupee >= 100))
            {
                sWords = sWords + " " + GetWord((lRupee / 100), getPrefix(currencyId, 4), currencyId); // Hundred
                lRupee %= 100;
            }

            // GetWord spells the whole 20 to 99 remainder here; the modulo afterwards leaves only
            // a units digit that nothing spells again.
            if ((lRupee >= 20))
            {
                sWords = sWords + " " + GetWord((lRupee), "", currencyId);
                lRupee %= 10;
            }
            else if (lRupee > 0)
            {
                sWords = sWords + " " + GetWord((lRupee), "",currencyId);
                lRupee = 0;
            }
            // Reached with blank text only when no whole part was spelled and there is no minus
            // sign, e.g. 0.25 gives "Zero Rupees and Twenty Five Paisa".
            if ((lRupee == 0 && string.IsNullOrWhiteSpace(sWords)))
            {
                sWords = "Zero";
                lRupee = 0;
            }
            sWords = sWords + " "+ NumberText;


            // Decimal part conversion
            sDecimal = GetWord(lPaisa, " ", currencyId);
            // GetWord of 0 yields only spaces, so whole amounts get no "and ... Paisa" tail.
            if (sDecimal.Trim() != "")
            {
                sWords += " and " + sDecimal + " "+PaisaText;
            }
            // GetWord pads every piece with leading and trailing spaces, and empty prefixes add
            // more; this collapses each run of whitespace to one space.
            sWords = Regex.Replace(sWords, @"\s+", " ");
            return sWords.Replace (" ", " ").Trim();
        }

        /// <summary>
        /// Maps a group index (1 crore or million, 2 lakh or hundred thousand, 3 thousand, 4
        /// hundred) to its word, choosing the table by the same currencyId rule as
        /// ConvertNumberToWord. The dictionary is rebuilt on every call, and a preNum outside 1 to
        /// 4 throws KeyNotFoundException.
        /// </summary>
        public static string getPrefix(int currencyId, int preNum)
        {

            Dictionary<int, string> keyValues = new Dictionary<int, string>();

            if (currencyId <= 1)
            {
                keyValues.Add(1, "Crore");
                keyValues.Add(2, "Lacs");
                keyValues.Add(3, "Thousand");
                keyValues.Add(4, "Hundred");
            }
            else
            {

                keyValues.Add(1, "Million");
                keyValues.Add(2, "Hundred Thousand");
                keyValues.Add(3, "Thousand");
                keyValues.Add(4, "Hundred");
            }

            return keyValues[preNum];
        }
        /// <summary>
        /// Spells a count by recursion: the hundreds are spelled by a nested call with the
        /// "Hundred" prefix, then the tens and units, so 1234 becomes "Twelve Hundred Thirty Four"
        /// followed by sPrefix. Zero or a negative number skips the loop and returns only spaces
        /// and sPrefix, which ConvertNumberToWord checks for the paisa part.
        /// </summary>
        public static string GetWord(long nNumber, string sPrefix, int currencyId)
        {
            long lNumber = nNumber;
            string sWords = "";
            while (lNumber > 0)
            {
                if (lNumber >= 100)
                {
                    // if number is hundered
                    sWords = sWords + " " + GetWord(lNumber / 100, getPrefix(currencyId, 4), currencyId); // call the function again to get the value
                    lNumber %= 100; // get the remainder (for hundered) it will 94
                                    //If lNumber = 94 then remaining 4 will find by using recursive process
                }
                else if (lNumber >= 20)
                {
                    // if number is twenty
                    sWords = sWords + " " + GetTwentyWord(lNumber / 10); // call the function agein to resolve twenty
                    lNumber %= 10;  // find remainder 
                }
                else // if number is lessthen twenty
                {
                    // function to return lessthan twenty number
                    sWords = sWords + " " + GetLessThanTwentyWord(lNumber);
                    lNumber = 0;
                }
            }
            // The prefix is appended even when nothing was spelled; ConvertNumberToWord later
            // collapses the extra spaces.
            sWords = (sWords + " " + sPrefix);
            return sWords;
        }
        // Function to return number greater than 20      
        public static string GetTwentyWord(long nNumber)
        {
            // Takes the tens digit, since GetWord passes lNumber / 10: 2 gives Twenty and 9 gives
            // Ninety, while 0, 1 or anything above 9 gives an empty string.
            string sWord = "";
            switch (nNumber)
            {
                case 2:
                    // for 20 to 29 will add 2
                    sWord = "Twenty";
                    break;
                case 3:
                    sWord = "Thirty"; // for 30 to 39 will add 3
                    break;
                case 4:
                    sWord = "Forty"; // for 40 to 49 will add 4
                    break;
                case 5:
                    sWord = "Fifty"; // for 50 to 59 will add 5
                    break;
                case 6:
                    sWord = "Sixty";  // for 60 to 69 will add 6
                    break;
                case 7:
                    sWord = "Seventy";  // for 70 to 79 will add 7
                    break;
                case 8:
                    sWord = "Eighty"; // for 80 to 89 will add 8
                    break;
                case 9:
                    sWord = "Ninety"; // for 90 to 99 will add 9
                    break;
            }
            return sWord;
        }

        // function to return value lessthan 20
        public static string GetLessThanTwentyWord(long nNumber)
        {
            // Covers 1 to 19 only; 0 and larger values give an empty string, which is why GetWord
            // sends 20 and up to GetTwentyWord first.
            string sWord = "";
            switch (nNumber)
            {
                case 1:
                    sWord = "One";
                    break;
                case 2:
                    sWord = "Two";
                    break;
                case 3:
                    sWord = "Three";
                    break;
                case 4:
                    sWord = "Four";
                    break;
                case 5:
                    sWord = "Five";
                    break;
                case 6:
                    sWord = "Six";
                    break;
                case 7:
                    sWord = "Seven";
                    break;
                case 8:
                    sWord = "Eight";
                    break;
                case 9:
                    sWord = "Nine";
                    break;
                case 10:
                    sWord = "Ten";
                    break;
                case 11:
                    sWord = "Eleven";
                    break;
                case 12:
                    sWord = "Twelve";
                    break;
                case 13:
                    sWord = "Thirteen";
                    break;
                case 14:
                    sWord = "Fourteen";
                    break;
                case 15:
                    sWord = "Fifteen";
                    break;
                case 16:
                    sWord = "Sixteen";
                    break;
                case 17:
                    sWord = "Seventeen";
                    break;
                case 18:
                    sWord = "Eighteen";
                    break;
                case 19:
                    sWord = "Nineteen";
                    break;
            }
            return sWord;
        }

        /// <summary>
        /// Returns str with its trailing run of digits incremented, keeping the width with leading
        /// zeros where possible: "INV0012" gives "INV0013", "INV0099" gives "INV0100", "INV99"
        /// grows to "INV100", and text without trailing digits gets "1" appended, so "ABC" gives
        /// "ABC1". On any exception, including a null str, the message goes to ErrStr and the
        /// result is an empty string.
        /// </summary>
        public static string MaxVouchNo(string str, ref string ErrStr)
        {
            try
            {
                string mainStr = "";
                string tmpChar = "";
                string tmpStr = "";
                string rtnStr = "";
                string finalStr = "";
                int i = 0, charLen = 0;
                int TotSpace = 0;
                mainStr = str;
                // find the trailing number and increment it by 1

                charLen = mainStr.Length;
                // Walks from the last character backwards and stops at the first non-numeric one,
                // collecting the trailing digits in their original order.
                for (i = charLen; i >= 1; i--)
                {
                    tmpChar = mainStr.Substring(i - 1, 1);
                    if (!Information.IsNumeric(tmpChar))
                        break;
                    tmpStr = tmpChar + tmpStr.Trim();
                }

                // True when adding one adds a digit, as from 99 to 100; then one fewer pad zero is
                // needed, and if the digit run has no spare zero, as in "99", no padding is added
                // and the number widens.
                if (Convert.ToString(Conversion.Val(tmpStr)).Length < Convert.ToString(Conversion.Val(tmpStr) + 1).Length)
                {
                    if (tmpStr.Length < Convert.ToString(Conversion.Val(tmpStr) + 1).Length)
                    {
                    }
                    else
                    {
                        // For "0099": 4 characters minus the 2 digits of 99 minus 1 gives one
                        // zero, so the result ends in "0" + "100".
                        TotSpace = tmpStr.Length - Convert.ToString(Conversion.Val(tmpStr)).Trim().Length - 1;
                        rtnStr = new string('0', TotSpace);
                    }
                }
                else
                {
                    if (tmpStr.Trim() != "")
                    {
                        // Same width rule without the carry: "0012" keeps its 2 zeros in front of
                        // 13. An empty run, with no trailing digits, leaves rtnStr empty.
                        TotSpace = tmpStr.Length - Convert.ToString(Conversion.Val(tmpStr)).Trim().Length;
                        rtnStr = new string('0', TotSpace);
                    }
                }
                // The prefix is everything before the digit run; Val of an empty run is 0, so the
                // appended number is then 1.
                finalStr = mainStr.Substring(0, mainStr.Length - tmpStr.Trim().Length);
                return finalStr + rtnStr + Convert.ToString(Conversion.Val(tmpStr) + 1);

            }
            catch (NullReferenceException excep)
            {
                ErrStr = excep.Message;
                return "";
            }
            catch (Exception excep)
            {
                ErrStr = excep.Message;
                return "";
            }
        }

        /// <summary>
        /// floor(day / 7 + 0.9) equals the ceiling of day / 7 for days 1 to 31, because the
        /// fraction of any non-multiple of 7 is at least 1/7: days 1 to 7 give 1, 8 to 14 give 2,
        /// 29 to 31 give 5.
        /// </summary>
        public static int WeekNumber(int mDay)
        {
            double weekNo = 0.0;
            weekNo = Math.Floor(Convert.ToSingle(mDay) / 7 + 0.9);
            return Convert.ToInt32(weekNo);
        }

        /// <summary>
        /// Rounds to the nearest ten (RndOff 1) or the next ten (RndOff 2), judged by the units
        /// digit of the amount rounded half away from zero; the adjustment is added to amt itself.
        /// Any RndOff other than 1 or 2 returns 0.
        /// </summary>
        public static double roundRupee(double amt, int RndOff=1)
        {
            double rtnVal = 0;
            long mE = 0;
            long unit = 0;
            // DivRem splits the rounded amount into tens and a units digit; 124 gives unit 4 and
            // 125 gives unit 5.
            mE = System.Convert.ToInt64(Math.Round(amt, MidpointRounding.AwayFromZero));
            mE = Math.DivRem(mE, 10, out  unit);
            if (RndOff == 1)
            {
                // Nearest ten with halves going up: 124 becomes 120 and 125 becomes 130.
                if (unit < 5)
                {
                    rtnVal = amt - unit;
                }
                else
                {
                    rtnVal = amt + (10 - unit);
                }
            }
            else if (RndOff == 2)
            {
                // Next ten: 120 stays 120, while 121 becomes 130.
                if (unit == 0)
                {
                    rtnVal = amt;
                }
                else
                {
                    rtnVal = amt + (10 - unit);
                }
            }
            return rtnVal;
        }

        /// <summary>
        /// Two-digit month text for 1 to 12; any other number gives an empty string.
        /// </summary>
        public static string GetMonthID(int monthNo)
        {
            String mID = "";
            switch (monthNo)
            {
                case 1:
                    mID = "01";
                    break;
                case 2:
                    mID = "02";
                    break;
                case 3:
                    mID = "03";
                    break;
                case 4:
                    mID = "04";
                    break;
                case 5:
                    mID = "05";
                    break;
                case 6:
                    mID = "06";
                    break;
                case 7:
                    mID = "07";
                    break;
                case 8:
                    mID = "08";
                    break;
                case 9:
                    mID = "09";
                    break;
                case 10:
                    mID = "10";
                    break;
                case 11:
                    mID = "11";
                    break;
                case 12:
                    mID = "12";
                    break;
            }

            return mID;
        }

        /// <summary>
        /// Takes month then year, unlike MonthYear(year, month). Goes to the first of the month,
        /// one month on and a day back, so February 2024 gives 29 February 2024; an invalid month
        /// or year throws ArgumentOutOfRangeException from the DateTime constructor.
        /// </summary>
        public static DateTime GetLastDateOfMonth(int mMonth, int mYear)
        {
            DateTime returnDate;
            DateTime mDt = new DateTime(mYear, mMonth, 1);
            mDt = mDt.AddMonths(1);
            returnDate = mDt.AddDays(-1);
            return returnDate;
        }

        /// <summary>
        /// Encodes a date as the yyyymm key, e.g. 15 March 2024 gives 202403; DateTime.MinValue
        /// counts as no date and gives 0, which the month-key helpers treat as not six digits.
        /// </summary>
        public static int MonthYear(DateTime dt)
        {
            if (dt != DateTime.MinValue)
            {
                string _year;
                string _month;
                _year = string.Format("{0:0000}", Convert.ToDouble(dt.Year));
                _month = string.Format("{0:00}", Convert.ToDouble(dt.Month));

                return Convert.ToInt32(_year + _month);
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Same yyyymm key from separate numbers, with no range check: MonthYear(2024, 13) gives
        /// 202413, so callers must pass a month from 1 to 12.
        /// </summary>
        public static int MonthYear(int mYear, int mMonth)
        {
            string _year;
            string _month;
            _year = string.Format("{0:0000}", Convert.ToDouble(mYear));
            _month = string.Format("{0:00}", Convert.ToDouble(mMonth));
            return Convert.ToInt32(_year + _month);
        }

        /// <summary>
        /// Thin wrapper over string.Split; a null mStr throws NullReferenceException.
        /// </summary>
        public static string[] SplitData(string mStr, char mSeperator)
        {
            string[] strArr;
            strArr = mStr.Split(mSeperator);
            return strArr;
        }

        /// <summary>
        /// Expects a six-digit yyyymm key, so 202402 gives 29 February 2024; any other length,
        /// including 0, returns today's date rather than a month end.
        /// </summary>
        public static DateTime GetLastDateOfMonth(int month_year)
        {
            DateTime returnDate;
            int mYear = 0;
            int mMonth = 0;

            if (month_year.ToString().Length == 6)
            {
                mYear = Convert.ToInt32(month_year.ToString().Substring(0, 4));
                mMonth = Convert.ToInt32(month_year.ToString().Substring(4, 2));
                DateTime mDt = new DateTime(mYear, mMonth, 1);
                mDt = mDt.AddMonths(1);
                returnDate = mDt.AddDays(-1);
                return returnDate;
            }
            else
            {
                DateTime mDt = DateTime.Today;
                return mDt.Date;
            }
        }

        /// <summary>
        /// Routes the date through MonthYear, so the time of day is dropped. A date whose key is
        /// not six digits, such as DateTime.MinValue with key 0, is returned unchanged.
        /// </summary>
        public static DateTime GetLastDateOfMonth(DateTime date)
        {
            DateTime returnDate;
            int mYear = 0;
            int mMonth = 0;

            int month_year = CommonFunctions.MonthYear(date);
            if (month_year.ToString().Length == 6)
            {
                mYear = Convert.ToInt32(month_year.ToString().Substring(0, 4));
                mMonth = Convert.ToInt32(month_year.ToString().Substring(4, 2));
                DateTime mDt = new DateTime(mYear, mMonth, 1);
                mDt = mDt.AddMonths(1);
                returnDate = mDt.AddDays(-1);
                return returnDate;
            }
            else
                return date;
        }

        /// <summary>
        /// First day of the yyyymm month; a key that is not six digits gives today, not a
        /// first-of-month date.
        /// </summary>
        public static DateTime GetStartDateOfMonth(int month_year)
        {
            DateTime returnDate;
            int mYear = 0;
            int mMonth = 0;

            if (month_year.ToString().Length == 6)
            {
                mYear = Convert.ToInt32(month_year.ToString().Substring(0, 4));
                mMonth = Convert.ToInt32(month_year.ToString().Substring(4, 2));
                returnDate = new DateTime(mYear, mMonth, 1);
                return returnDate;
            }
            else
            {
                return DateTime.Today.Date;
            }
        }

        /// <summary>
        /// Whole calendar months between the month fields: 10 January to 15 March gives 2. With
        /// DayBase one more month counts when the end day is later in its month than the start day,
        /// or both values are equal, so 10 January to 15 March gives 3, to 5 March stays 2, and the
        /// same date gives 1.
        /// </summary>
        public static int GetMonthDiff(DateTime todate, DateTime fromdate, Boolean DayBase = true)
        {
            int mMon = 12 * (todate.Year - fromdate.Year) + todate.Month - fromdate.Month;
            if (DayBase)
            {
                if (todate.Day - fromdate.Day > 0 | todate == fromdate)
                {
                    mMon += 1;
                }
            }
            return mMon;
        }

        /// <summary>
        /// Month-key version: the end is the last day of toMnthYear and the start the first day of
        /// fromMnthYear, so with DayBase the day test always passes and the count is inclusive,
        /// 202401 to 202403 giving 3, or 2 without DayBase. Keys that are not six digits fall back
        /// to today through the helpers.
        /// </summary>
        public static int GetMonthDiff(int toMnthYear, int fromMnthYear, Boolean DayBase = true)
        {
            DateTime todate, fromdate;
            todate = CommonFunctions.GetLastDateOfMonth(toMnthYear);
            fromdate = CommonFunctions.GetStartDateOfMonth(fromMnthYear);
            int mMon = 12 * (todate.Year - fromdate.Year) + todate.Month - fromdate.Month;
            if (DayBase)
            {
                if (todate.Day - fromdate.Day > 0 | todate == fromdate)
                {
                    mMon += 1;
                }
            }
            return mMon;
        }

        /// <summary>
        /// TimeSpan.Days drops any partial day. DayBase counts both ends, so the same date gives 1
        /// and 1 to 10 January gives 10.
        /// </summary>
        public static int GetDaysDiff(DateTime todate, DateTime fromdate, Boolean DayBase = true)
        {
            int days = (todate - fromdate).Days;
            if (DayBase)
            {
                days++;
            }
            return days;
        }

        /// <summary>
        /// onLowerSide truncates toward zero (2.7 to 2, -2.7 to -2); otherwise the value moves away
        /// from zero (2.1 to 3, -2.1 to -3). Values outside the int range throw OverflowException
        /// from Convert.ToInt32.
        /// </summary>
        public static int IntValue(double val, Boolean onLowerSide = true)
        {
            int returnValue = 0;
            if (onLowerSide)
            {
                if (val < 0)
                {
                    returnValue = Convert.ToInt32(System.Math.Ceiling(val));
                }
                else
                {
                    returnValue = Convert.ToInt32(System.Math.Floor(val));
                }
            }
            else
            {
                if (val < 0)
                {
                    returnValue = Convert.ToInt32(System.Math.Floor(val));
                }
                else
                {
                    returnValue = Convert.ToInt32(System.Math.Ceiling(val));
                }
            }

            return returnValue;
        }

        /// <summary>
        /// First of the date's month, or the date unchanged when its key is not six digits, as for
        /// DateTime.MinValue.
        /// </summary>
        public static DateTime GetStartDateOfMonth(DateTime date)
        {
            DateTime returnDate;
            int mYear = 0;
            int mMonth = 0;
            int month_year = CommonFunctions.MonthYear(date);
            if (month_year.ToString().Length == 6)
            {
                mYear = Convert.ToInt32(month_year.ToString().Substring(0, 4));
                mMonth = Convert.ToInt32(month_year.ToString().Substring(4, 2));
                returnDate = new DateTime(mYear, mMonth, 1);
                return returnDate;
            }
            else
                return date;
        }

        /// <summary>
        /// Days in a yyyymm month; a key of 0 splits into year 0 and month 0, which
        /// DateTime.DaysInMonth rejects with ArgumentOutOfRangeException.
        /// </summary>
        public static int ReturnMonthDay(int mnth_year)
        {
            return System.DateTime.DaysInMonth(GetYearFromMnthYear(mnth_year), GetMnthFromMnthYear(mnth_year));
          
        }

        public static int ReturnMonthDay(int year,int month)
        {
            return System.DateTime.DaysInMonth(year, month);

        }

        /// <summary>
        /// Same formula as WeekNumber: which occurrence of its weekday the date is within its
        /// month, 1 to 5, for any weekday; 8 March 2024, a Friday, gives 2.
        /// </summary>
        public static int ReturnSaturdayNo(DateTime dt)
        {
            int saturdayNo = 0;
            saturdayNo = Convert.ToInt32(Math.Floor(Convert.ToDouble(dt.Day) / 7 + 0.9));
            return saturdayNo;
        }

        /// <summary>
        /// Counts days from the given day through the month's end whose code appears in WeekId. A
        /// day's code is (DayOfWeek + 1) followed by its occurrence number, so Sunday is 1 and
        /// Saturday 7, and the second Saturday is "72"; a WeekId containing "72" and "74" starting
        /// from day 1 counts the second and fourth Saturdays. The test is a substring match on
        /// WeekId as a whole.
        /// </summary>
        public static int ReturnWklyOff(string WeekId, int day, int monthId, int yearId)
        {
            DateTime fromDt = new DateTime(yearId, monthId, day);
            // One day past the month end, so the loop runs once for every day from fromDt through
            // the last day inclusive.
            DateTime toDt = CommonFunctions.GetLastDateOfMonth(monthId, yearId).AddDays(1);

            int nCount = 0;
            DateTime tDt = fromDt;
            for (int ii = 0; ii < (toDt - fromDt).TotalDays; ii++)
            {
                if (WeekId.Contains(Convert.ToString((int)tDt.DayOfWeek + 1) + ReturnSaturdayNo(tDt)))
                    nCount += 1;
                tDt = tDt.AddDays(1);
            }
            return nCount;

        }

        /// <summary>
        /// Counts Sundays in the month: the span from the first of the month to the first of the
        /// next is its day count, and each day is rebuilt from its index.
        /// </summary>
        public static int ReturnWklyOff( int monthId, int yearId)
        {
            DateTime fromDt = new DateTime(yearId, monthId, 1);
            DateTime toDt = fromDt.AddMonths(1);

            int nCount = 0;
            int ii = 0;
            DateTime tDt;
            for(ii=0;ii<(toDt-fromDt).TotalDays;ii++)
            {
                tDt = new DateTime(yearId,monthId,(ii+1));
                if (tDt.DayOfWeek == System.DayOfWeek.Sunday)
                    nCount +=1;
            }
            return nCount;

        }

        /// <summary>
        /// Half away from zero, unlike Math.Round's default: 2.5 gives 3 and -2.5 gives -3.
        /// </summary>
        public static double RoundOff(double val, int decimals = 0)
        {
            double rtnVal = 0;
            rtnVal = Math.Round(val, decimals, MidpointRounding.AwayFromZero);
            return rtnVal;
        }

        public static decimal RoundOff(decimal val, int decimals)
        {
            decimal rtnVal;
            rtnVal = new Decimal();
            rtnVal = Math.Round(val, decimals, MidpointRounding.AwayFromZero);
            return rtnVal;
        }
        /// <summary>
        /// Rounds half away from zero, then writes exactly decimals digits after the point: 3.14159
        /// with 2 gives "3.14" and 2.5 with 2 gives "2.50". The decimal separator follows the
        /// current culture.
        /// </summary>
        public static string RoundOffFormat(double val, int decimals)
        {
            double rtnVal = 0;
            string _Format = new string('0', decimals);
            rtnVal = Math.Round(val, decimals, MidpointRounding.AwayFromZero);
            string ret = rtnVal.ToString("0." + _Format);
            return ret;
        }
        /// <summary>
        /// The float is widened to double before rounding, then formatted the same way as the
        /// double overload.
        /// </summary>
        public static string RoundOffFormat(float val, int decimals)
        {
            double rtnVal = 0;
            string _Format = new string('0', decimals);
            rtnVal = Math.Round(val, decimals, MidpointRounding.AwayFromZero);
            string ret = rtnVal.ToString("0." + _Format);
            return ret;
        }

        /// <summary>
        /// Rounds value up to the next multiple of significance and returns it unchanged when
        /// already on a multiple: 1231 with 10 gives 1240, 1240 stays. RoundOffNetSalary uses it
        /// for NextTo10Rupee.
        /// </summary>
        public static double Ceiling(double value, double significance)
        {
            // A remainder that rounds to significance itself at two decimals is treated as lying
            // on a multiple: 0.3 % 0.1 is 0.09999999999999998, which rounds to 0.1, so 0.3 is
            // returned as it is.
            if (Math.Round(value % significance, 2) != significance)
            {
                if (value % significance != 0)
                {
                    // Truncates the quotient to whole steps and adds one step: 1231 / 10 truncates
                    // to 123, so 1230 + 10 gives 1240.
                    return (((int)(value / significance) * significance) + significance);
                }

            }
            return Convert.ToDouble(value);
        }

        /// <summary>
        /// mnth is 1-based; 0 gives an empty string and values outside 0 to 12 throw
        /// IndexOutOfRangeException. Only "MMMM" selects full names; any other format gives the
        /// three-letter name.
        /// </summary>
        public static string GetMonthName(int mnth, string format = "MMM")
        {
            string[] monthFullName = new string[]{"January", "February", "March", "April", "May", "June",
            "July", "August", "September", "October", "November", "December"};

            string[] monthShortName = new string[]{"Jan", "Feb", "Mar", "Apr", "May", "Jun",
            "Jul", "Aug", "Sep", "Oct", "Nov",  "Dec"};
            if (mnth != 0)
            {
                switch (format)
                {
                    case "MMMM":
                        return monthFullName[mnth - 1];
                    default:
                        return monthShortName[mnth - 1];
                }
            }
            return "";
        }

        /// <summary>
        /// Joins month name and year as in "Mar - 2024".
        /// </summary>
        public static string GetMonthYearName(int mnth,int year,string format="MMM")
        {
            string fullName = "";
            string mnthName = GetMonthName(mnth, format);
            fullName = mnthName + " - " + year;
            return fullName;
        }

        /// <summary>
        /// A key of 0 gives an empty month name and year 0, so the result is " - 0".
        /// </summary>
        public static string GetMonthYearName(int mnth_year, string format = "MMM")
        {
            return GetMonthName(GetMnthFromMnthYear(mnth_year), format)  + " - " + GetYearFromMnthYear(mnth_year);
        }

        /// <summary>
        /// The month is everything after the first four digits, so 202403 gives 3. Zero or negative
        /// keys give 0; a positive key shorter than five digits throws, from Substring or from
        /// parsing an empty string.
        /// </summary>
        public static int GetMnthFromMnthYear(int mnth_year)
        {
            return mnth_year > 0 ? Convert.ToInt32(mnth_year.ToString().Substring(4)) : 0;
        }

        /// <summary>
        /// The year is the first four digits; zero or negative keys give 0, and a positive key
        /// under four digits throws ArgumentOutOfRangeException.
        /// </summary>
        public static int GetYearFromMnthYear(int mnth_year)
        {
            return mnth_year > 0 ? Convert.ToInt32(mnth_year.ToString().Substring(0, 4)) : 0;
        }

        /// <summary>
        /// Starting months as ReturnPeriod builds them: Financial April, Calendar January, and each
        /// month-named pattern that month, except February, which runs March to the following
        /// February. GetYearAsPerYearPatternFromMnthYear and GetYearPattern use the numeric values
        /// directly.
        /// </summary>
        public enum YearPatternType
        {
            Financial = 0,
            Calendar = 1,
            June = 2,
            November = 3,
            July = 4,
            August = 5,
            September = 6,
            October = 7,
            February = 8,
            May = 9
        }

        /// <summary>
        /// Returns the first month key of the pattern year starting in yr and writes the last one
        /// to toYear: Financial 2024 gives 202404 and 202503, Calendar 2024 gives 202401 and
        /// 202412. Keys join the year and a two-digit month as text, so yr needs four digits. An
        /// undefined pattern returns 0 and leaves toYear unchanged.
        /// </summary>
        public static int ReturnPeriod(YearPatternType cal, int yr, ref int toYear)
        {
            int _fyear = 0;
            switch (cal) {
                case YearPatternType.Financial:
                    _fyear = Convert.ToInt32(yr + "04");
                    toYear = Convert.ToInt32((yr + 1) + "03");
                    break;
                case YearPatternType.Calendar:
                    _fyear = Convert.ToInt32(yr + "01");
                    toYear = Convert.ToInt32(yr + "12");
                    break;
                case YearPatternType.June:
                    _fyear = Convert.ToInt32(yr + "06");
                    toYear = Convert.ToInt32((yr + 1) + "05");
                    break;
                case YearPatternType.November:
                    _fyear = Convert.ToInt32(yr + "11");
                    toYear = Convert.ToInt32((yr + 1) + "10");
                    break;
                case YearPatternType.July:
                    _fyear = Convert.ToInt32(yr + "07");
                    toYear = Convert.ToInt32((yr + 1) + "06");
                    break;
                case YearPatternType.August:
                    _fyear = Convert.ToInt32(yr + "08");
                    toYear = Convert.ToInt32((yr + 1) + "07");
                    break;
                case YearPatternType.September:
                    _fyear = Convert.ToInt32(yr + "09");
                    toYear = Convert.ToInt32((yr + 1) + "08");
                    break;
                case YearPatternType.October:
                    _fyear = Convert.ToInt32(yr + "10");
                    toYear = Convert.ToInt32((yr + 1) + "09");
                    break;
                case YearPatternType.February:
                    _fyear = Convert.ToInt32(yr + "03");
                    toYear = Convert.ToInt32((yr + 1) + "02");
                    break;
                case YearPatternType.May:
                    _fyear = Convert.ToInt32(yr + "05");
                    toYear = Convert.ToInt32((yr + 1) + "04");
                    break;
            }
            return _fyear;
        }

        /// <summary>
        /// DateDiff with DateInterval.Month counts calendar-month boundaries from birthDate to
        /// today; integer division by 12 turns that count into whole years.
        /// </summary>
        public static int CalculateAge(DateTime birthDate)
        {
            int _finalAge = 0;
            long _age = DateAndTime.DateDiff(DateInterval.Month, birthDate, System.DateTime.Now.Date, FirstDayOfWeek.Sunday);
            _finalAge = IntValue(_age/12);
            return _finalAge;
        }

        /// <summary>
        /// The birth date moved yrs years on with the time of day dropped; a 29 February birth date
        /// lands on 28 February in a non-leap year, as DateTime.AddYears does.
        /// </summary>
        public static DateTime CalculateRetireDate(DateTime birthDate, int yrs)
        {
            DateTime _finalAge = new DateTime(birthDate.AddYears(yrs).Year, birthDate.AddYears(yrs).Month, birthDate.AddYears(yrs).Day);
            return _finalAge;
        }

        /// <summary>
        /// Months from joiningDt to a past resignation, or to today when resignDt is null,
        /// DateTime.MinValue, today or later. The end moves one day on and GetMonthDiff runs
        /// without DayBase, so a month-end end date counts its month: joining 1 January 2024 and
        /// resigning 31 March 2024 gives 3. Two plain DateTime arguments bind to the overload
        /// below, so this body runs for one argument or a DateTime? argument.
        /// </summary>
        public static int CalculateServiceMonth(DateTime joiningDt, DateTime? resignDt = null)
        {
            int _serviceMonth = 0;
            if (resignDt != null && resignDt != DateTime.MinValue && resignDt < System.DateTime.Now.Date)
            {
                DateTime _resignDt = Convert.ToDateTime(resignDt);
                _resignDt = _resignDt.Date;
                return GetMonthDiff(_resignDt.AddDays(1), joiningDt,false);
            }
            else
            {
                DateTime _currDate = DateTime.Now;
                _currDate = _currDate.Date;
                _serviceMonth = GetMonthDiff(_currDate.AddDays(1), joiningDt,false);
                return _serviceMonth;
            }

        }

        /// <summary>
        /// Same rule for an explicit range: todate moves one day on before the month difference, so
        /// 1 January to 31 March gives 3.
        /// </summary>
        public static int CalculateServiceMonth(DateTime todate,DateTime fromdate)
        {
            int _serviceMonth = 0;
            _serviceMonth = GetMonthDiff(todate.AddDays(1), fromdate, false);
            return _serviceMonth;
        }

        /// <summary>
        /// Date version of ReturnPeriod: first and last dates of the pattern year that starts in
        /// yr. An undefined pattern returns default(DateTime) and leaves toYear unchanged.
        /// </summary>
        public static DateTime ReturnPeriod(YearPatternType cal, int yr, ref DateTime toYear)
        {
            DateTime retDate;
            retDate = new DateTime();
            switch (cal)
            {

                case YearPatternType.Financial:
                    retDate = new DateTime(yr, 4, 1);
                    toYear = new DateTime(yr + 1, 3, 31);
                    break;
                case YearPatternType.Calendar:
                    retDate = new DateTime(yr, 1, 1);
                    toYear = new DateTime(yr, 12, 31);
                    break;
                case YearPatternType.June:
                    retDate = new DateTime(yr, 6, 1);
                    toYear = new DateTime(yr + 1, 5, 31);
                    break;
                case YearPatternType.November:
                    retDate = new DateTime(yr, 11, 1);
                    toYear = new DateTime(yr + 1, 10, 31);
                    break;
                case YearPatternType.July:
                    retDate = new DateTime(yr, 7, 1);
                    toYear = new DateTime(yr + 1, 6, 30);
                    break;
                case YearPatternType.August:
                    retDate = new DateTime(yr, 8, 1);
                    toYear = new DateTime(yr + 1, 7, 31);
                    break;
                case YearPatternType.September:
                    retDate = new DateTime(yr, 9, 1);
                    toYear = new DateTime(yr + 1, 8, 31);
                    break;
                case YearPatternType.October:
                    retDate = new DateTime(yr, 10, 1);
                    toYear = new DateTime(yr + 1, 9, 30);
                    break;
                case YearPatternType.February:
                    // March to February: the end goes through GetLastDateOfMonth so it falls on 28
                    // or 29 February as the year requires.
                    retDate = GetStartDateOfMonth(CommonFunctions.MonthYear(yr, 3));
                    toYear = GetLastDateOfMonth(CommonFunctions.MonthYear(yr + 1, 2));
                    break;
                case YearPatternType.May:
                    retDate = new DateTime(yr, 5, 1);
                    toYear = new DateTime(yr + 1, 4, 30);
                    break;
            }
            return retDate;
        }

        /// <summary>
        /// Maps a field-type id to a display label. Null KeyInfo or FieldSize count as empty, and
        /// KeyInfo "C" turns ids 1, 8 and 14 into "Custom". Number and text labels add the size in
        /// brackets when one is given; ids 2, 10 and any id not listed give an empty string, and 12
        /// gives a label containing '|'.
        /// </summary>
        public static string GetFieldTypeNameAndSizeForUser(int FieldTypeId, string KeyInfo = "", string FieldSize = "")
        {
            string retVal = "";
            if (FieldSize == null)
                FieldSize = "";
            if (KeyInfo == null)
                KeyInfo = "";

            switch (FieldTypeId)
            {
                //CUSTOME
                case 1:
                    retVal = (KeyInfo == "C") ? "Custom" : "";
                    break;
                //MULTI CHECK BOX
                case 2:
                    retVal = "";
                    break;
                //VARCHAR
                case 3:
                    retVal = "Character " + ((FieldSize != "") ? " (" + FieldSize + ")" : "");
                    break;
                //NUMERIC
                case 4:
                    retVal = "Number " + ((FieldSize != "") ? " (" + FieldSize + ")" : "");
                    break;
                //NUMERIC
                case 5:
                    retVal = "Number " + ((FieldSize != "") ? " (" + FieldSize + ")" : "");
                    break;
                //NUMERIC
                case 6:
                    retVal = "Number " + ((FieldSize != "") ? " (" + FieldSize + ")" : "");
                    break;
                //NUMERIC
                case 7:
                    retVal = "Number " + ((FieldSize != "") ? " (" + FieldSize + ")" : "");
                    break;
                //NUMERIC
                case 8:
                    retVal = (KeyInfo == "C") ? "Custom" : "Number " + ((FieldSize != "") ? " (" + FieldSize + ")" : "");
                    break;
                //NUMERIC
                case 9:
                    retVal = "Number " + ((FieldSize != "") ? " (" + FieldSize + ")" : "");
                    break;
                //STATIC
                case 10:
                    retVal = "";
                    break;
                //NUMERIC
                case 11:
                    retVal = "Number " + ((FieldSize != "") ? " (" + FieldSize + ")" : "");
                    break;
                //DATE
                case 12:
                    retVal = "Date and Time|(DD-MMM-YYYY)";
                    break;
                case 13:
                    retVal = "Time";
                    break;
                case 14:
                    retVal = (KeyInfo == "C") ? "Custom" : "Text" + ((FieldSize != "") ? " (" + FieldSize + ")" : "");
                    break;
            }
            return retVal;
        }

        /// <summary>
        /// formatNo is not read; the output always follows Default_DataFormat, with month
        /// abbreviations from the current culture.
        /// </summary>
        public static string FormatDate(DateTime mDate, int formatNo = 0)
        {
            return mDate.ToString(Default_DataFormat);
        }
        
        /// <summary>
        /// An empty format falls back to Default_DataFormat.
        /// </summary>
        public static string FormatDate(DateTime mDate, string format)
        {
            if (format == string.Empty)
            {
                format = Default_DataFormat;
            }
            return mDate.ToString(format);
        }

        /// <summary>
        /// "&amp;nbsp;" and "" count as no date and give an empty string. With dateFormatNo the
        /// text is parsed in the current culture and written as dd-MMM-yyyy, or empty if it does
        /// not parse. Any other formatNo indexes the en-US list from GetDateTimeFormats; text
        /// Convert.ToDateTime cannot read throws FormatException, and an index past the list's end
        /// throws IndexOutOfRangeException.
        /// </summary>
        public static string FormatDate(string mDate, int formatNo)
        {
            if (mDate == "&nbsp;" | mDate == "")
            {
                return "";
            }
            else
            {
                System.IFormatProvider mProvider = new System.Globalization.CultureInfo("en-US", false);
                if (formatNo == CommonFunctions.dateFormatNo)
                {
                    DateTime _rtnDate;
                    if (DateTime.TryParse(mDate, out _rtnDate))
                    {
                        return string.Format("{0:dd-MMM-yyyy}", _rtnDate);
                    }
                    else
                    {
                        return string.Empty;
                    }
                }
                else
                {
                    return Convert.ToDateTime(mDate).GetDateTimeFormats(mProvider).GetValue(formatNo).ToString();
                }
            }
        }

        /// <summary>
        /// Same as the general path of FormatDate: formatNo picks an entry from the en-US
        /// GetDateTimeFormats list for the parsed time, with the same exceptions.
        /// </summary>
        public static string FormatTime(string mTime, int formatNo)
        {
            if (mTime == "&nbsp;" | mTime == "")
            {
                return "";
            }
            else
            {
                System.IFormatProvider mProvider = new System.Globalization.CultureInfo("en-US", false);
                return Convert.ToDateTime(mTime).GetDateTimeFormats(mProvider).GetValue(formatNo).ToString();
            }
        }

        /// <summary>
        /// Maps a month key to the first month of its half-year, April to September or October to
        /// March: 202406 gives 202404, 202411 gives 202410, and 202502 gives 202410 because January
        /// to March belong to the half that began the previous October.
        /// </summary>
        public static int ReturnMonthforEsic(int mnth_year)
        {
            if (GetMnthFromMnthYear(mnth_year) < 10 & GetMnthFromMnthYear(mnth_year) >= 4)
            {
                return MonthYear(GetYearFromMnthYear(mnth_year), 4);
            }
            else if (GetMnthFromMnthYear(mnth_year) < 4)
            {
                return MonthYear((GetYearFromMnthYear(mnth_year) - 1), 10);
            }
            else
            {
                return MonthYear(GetYearFromMnthYear(mnth_year), 10);
            }
        }

        /// <summary>
        /// Moves a month key one month on when addOrSub is "A" in any case, otherwise one month
        /// back, rolling the year: 202412 with "A" gives 202501 and 202401 with "S" gives 202312. A
        /// null addOrSub throws NullReferenceException.
        /// </summary>
        public static int CheckForDecember(int mnth_year, string addOrSub)
        {
            int _mnthYear = 0;
            int _mnth = 0;
            if (addOrSub.ToUpper() == "A")
            {
                _mnthYear = GetMnthFromMnthYear(mnth_year) == 12 ? GetYearFromMnthYear(mnth_year) + 1 : GetYearFromMnthYear(mnth_year);
                _mnth = GetMnthFromMnthYear(mnth_year) == 12 ? 1 : GetMnthFromMnthYear(mnth_year) + 1;
            }
            else
            {
                _mnthYear = GetMnthFromMnthYear(mnth_year) == 1 ? GetYearFromMnthYear(mnth_year) - 1 : GetYearFromMnthYear(mnth_year);
                _mnth = GetMnthFromMnthYear(mnth_year) == 1 ? 12 : GetMnthFromMnthYear(mnth_year) - 1;
            }

            return MonthYear(_mnthYear, _mnth);
        }

        /// <summary>
        /// Lists every month key from fromMnthYear to toMnthYear inclusive: 202411 to 202502 gives
        /// 202411, 202412, 202501 and 202502. A start after the end gives an empty list.
        /// </summary>
        public static List<int> MonthYearList(int fromMnthYear, int toMnthYear)
        {
            // Only both bounds being zero returns null; a single zero bound goes through
            // GetStartDateOfMonth, which turns it into today's date.
            if (fromMnthYear == 0 && toMnthYear == 0)
            {
                return null;
            }
            List<int> m_mnthyear = new List<int>();
            DateTime fromDt, toDt;
            fromDt = GetStartDateOfMonth(fromMnthYear);
            toDt = GetStartDateOfMonth(toMnthYear);
            while (fromDt <= toDt)
            {
                m_mnthyear.Add(MonthYear(fromDt.Year, fromDt.Month));
                fromDt = fromDt.AddMonths(1);
            }
            return m_mnthyear;
        }

        public static double Round5Paise(double value)
        {
            double returnValue = 0.00;
            return returnValue = 0;
        }

        /// <summary>
        /// Takes four bytes from the platform cryptographic generator and reduces them into
        /// 111111111 to 999999998, which has nine digits and never starts with 0, then keeps the
        /// first noOfDigit characters. noOfDigit above 9 or below 0 throws
        /// ArgumentOutOfRangeException, and 0 gives an empty string.
        /// </summary>
        public static string GetRandomNumber(int noOfDigit = 6)
        {
            byte[] randomBytes = new byte[4];
            using (RandomNumberGenerator random = RandomNumberGenerator.Create())
            {
                random.GetBytes(randomBytes);
            }
            uint offset = BitConverter.ToUInt32(randomBytes, 0) % (999999999u - 111111111u);
            string randomString = (111111111u + offset).ToString();
            randomString = randomString.Substring(0, noOfDigit);
            return randomString;
        }

        /// <summary>
        /// April to March year label: 15 February 2025 gives "2024-2025" and 15 April 2025 gives
        /// "2025-2026"; DateTime.MinValue gives an empty string.
        /// </summary>
        public static string GetFinancialYear(DateTime dt)
        {
            if (dt == DateTime.MinValue)
                return "";

            int _minFYear = 0, _maxFYear = 0;
            if (dt.Month <= 3)
            {
                _minFYear = dt.Year - 1;
                _maxFYear = dt.Year;
            }
            else
            {
                _minFYear = dt.Year;
                _maxFYear = dt.Year + 1;
            }

            return Convert.ToString(_minFYear) + "-" + Convert.ToString(_maxFYear);
        }
        /// <summary>
        /// Only the Financial and Calendar patterns are handled; Calendar gives the single year,
        /// e.g. "2025", and every other pattern returns an empty string.
        /// </summary>
        public static string GetFinancialYearByYearPattern(DateTime dt, YearPatternType cal = YearPatternType.Financial)
        {
            if (dt == DateTime.MinValue)
                return "";

            int _minFYear = 0, _maxFYear = 0;
            string _rtn = string.Empty;

            if (cal == YearPatternType.Financial)
            {
                if (dt.Month <= 3)
                {
                    _minFYear = dt.Year - 1;
                    _maxFYear = dt.Year;
                }
                else
                {
                    _minFYear = dt.Year;
                    _maxFYear = dt.Year + 1;
                }
                _rtn = Convert.ToString(_minFYear) + "-" + Convert.ToString(_maxFYear);
            }
            else if (cal == YearPatternType.Calendar)
            {
                _minFYear = dt.Year;
                _maxFYear = dt.Year;
                _rtn = Convert.ToString(_minFYear);
            }
            return _rtn;
        }

        /// <summary>
        /// Value examples: NearToRupee turns 10.49 into 11, because 10.50 rounds to even;
        /// NextToRupee turns 10.01 into 10.50, and that rounds away from zero, so the result is 11.
        /// </summary>
        public static double RoundOffNetSalary(double value, RndOffNetSalary rndOffNet)
        {
            double returnValue = 0;
            switch (rndOffNet)
            {
                // Nudges up by 0.01 before Math.Round's default rounding: 10.30 gives 10 and 10.70
                // gives 11.
                case RndOffNetSalary.NearToRupee:
                    returnValue = Math.Round(value + 0.01, 0);
                    break;
                case RndOffNetSalary.NextToRupee:
                    returnValue = Math.Round(value + 0.49, 0, MidpointRounding.AwayFromZero);
                    break;
                // Nudges down by 0.49 so most fractions fall to the lower rupee: 10.20 becomes
                // 9.71 and 10.80 becomes 10.31, both rounding to 10.
                case RndOffNetSalary.PriorToRupee:
                    returnValue = Math.Round(value - 0.49, 0);
                    break;
                // Rounds to a rupee after subtracting 0.50, then to tens: 1234.70 becomes 1234,
                // then 123, so 1230; 1237 becomes 1236.5, which rounds to even 1236, then 123.6
                // rounds to 124, so 1240.
                case RndOffNetSalary.NearTo10Rupee:
                    returnValue = Math.Round(Math.Round(value - 0.50, 0) / 10, 0) * 10;
                    break;
                // Next multiple of ten through Ceiling: 1231 gives 1240.
                case RndOffNetSalary.NextTo10Rupee:
                    returnValue = CommonFunctions.Ceiling(value, 10);
                    break;
                default:
                    returnValue = value;
                    break;
            }
            return returnValue;
        }

        /// <summary>
        /// Accepts text shaped like "Mar-2024": it must contain '-', the part before it must be
        /// three characters and the part after four characters that parse as an int. The whole text
        /// is then parsed as a date in the current culture and its yyyymm key written to mnth_year.
        /// Any exception, including one from a null data, returns false and leaves mnth_year
        /// unchanged.
        /// </summary>
        public static bool ValidateMonthYear(string data, ref int mnth_year)
        {
            try
            {
                if (data.Contains("-"))
                {
                    var tmp=data.Split('-');
                    if ((tmp[0].Trim().Length != 3))
                    { return false; }

                    if ((tmp[1].Trim().Length != 4))
                    { return false; }

                    Convert.ToInt32(tmp[1]);
                    mnth_year = CommonFunctions.MonthYear(Convert.ToDateTime(data));
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the year in which the pattern year containing the month key began; cal is a
        /// YearPatternType value. Each branch moves the year back for months before that pattern's
        /// starting month in ReturnPeriod: Financial (0) with 202502 gives 2024 and with 202505
        /// gives 2025. Calendar (1) and unknown values return the key's own year.
        /// </summary>
        public static int GetYearAsPerYearPatternFromMnthYear(int mnth_year, int cal)
        {
            int mnth = GetMnthFromMnthYear(mnth_year);
            int year = GetYearFromMnthYear(mnth_year);
            if (cal == 0)
            {
                if (mnth >= 1 && mnth <= 3)
                {
                    year--;
                }
            }
            else if (cal == 2)
            {
                if (mnth >= 1 && mnth <= 5)
                {
                    year--;
                }
            }
            else if (cal == 4)
            {
                if (mnth >= 1 && mnth <= 6)
                {
                    year--;
                }
            }
            else if (cal == 5)
            {
                if (mnth >= 1 && mnth <= 7)
                {
                    year--;
                }
            }
            else if (cal == 6)
            {
                if (mnth >= 1 && mnth <= 8)
                {
                    year--;
                }
            }
            else if (cal == 7)
            {
                if (mnth >= 1 && mnth <= 9)
                {
                    year--;
                }
            }
            else if (cal == 3)
            {
                if (mnth >= 1 && mnth <= 10)
                {
                    year--;
                }
            }
            else if (cal == 8)
            {
                if (mnth >= 1 && mnth <= 2)
                {
                    year--;
                }
            }
            else if (cal == 9)
            {
                if (mnth >= 1 && mnth <= 4)
                {
                    year--;
                }
            }
            return year;
        }

        /// <summary>
        /// Maps a starting month to its YearPatternType number. April and other unlisted months
        /// give 0, which is the Financial pattern.
        /// </summary>
        public static int GetYearPattern(int mnthYear)
        {
            // Reads the month after the first four digits; if it does not parse, _mnth stays 0 and
            // the pattern is 0, while a key shorter than four digits throws from Substring. Each
            // listed month returns the pattern whose ReturnPeriod starts there, so March gives 8.
            int _mnth = 0;
            int.TryParse(mnthYear.ToString().Substring(4), out _mnth);
            int _yrPattern = 0;
            if (_mnth == 1)
            {
                _yrPattern = 1;
            }
            else if (_mnth == 3)
            {
                _yrPattern = 8;
            }
            else if (_mnth == 5)
            {
                _yrPattern = 9;
            }
            else if (_mnth == 6)
            {
                _yrPattern = 2;
            }
            else if (_mnth == 7)
            {
                _yrPattern = 4;
            }
            else if (_mnth == 8)
            {
                _yrPattern = 5;
            }
            else if (_mnth == 9)
            {
                _yrPattern = 6;
            }
            else if (_mnth == 10)
            {
                _yrPattern = 7;
            }
            else if (_mnth == 11)
            {
                _yrPattern = 3;
            }

            return _yrPattern;
        }
    }
}
