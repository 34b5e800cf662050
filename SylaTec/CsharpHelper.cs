/*
 * Converts between comma-separated text and lists of ints or strings, and also builds a
 * single-quoted list. Null or empty inputs give null lists or empty strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SylaTec
{
    public static class CsharpHelper
    {
        public static List<int> ConvertToListInt(this string stringNum)
        {
            List<int> lstInt = null;
            if (!string.IsNullOrEmpty(stringNum))
            {
                // Empty entries are dropped, so "1,,2" gives [1, 2]. A non-numeric entry makes
                // int.Parse throw FormatException.
                lstInt = stringNum.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToList();
            }
            return lstInt;
        }

        public static List<string> ConvertToListString(string stringVal)
        {
            List<string> lstInt = null;
            if (!string.IsNullOrEmpty(stringVal))
            {
                // Unlike ConvertToListInt, empty entries are kept: "a,,b" gives three items, and
                // the middle one is empty.
                lstInt = stringVal.Split(',').ToList();
            }
            return lstInt;
        }

        public static string ConvertToCommaSeperatedString(List<int> lstInt)
        {
            var resStr = string.Empty;
            if (lstInt != null && lstInt.Count > 0)
            {
                resStr = string.Join(",", lstInt);
            }
            return resStr;
        }

        public static string ConvertToSingleQuoteString(List<string> lstString)
        {
            var resStr = string.Empty;
            if (lstString != null && lstString.Count > 0)
            {
                // A list of a and b becomes 'a','b', with each item inserted as it is.
                resStr = "'" + string.Join("','", lstString) + "'";
            }
            return resStr;
        }

        public static string ConvertToCommaSeperatedString(this List<string> lstString)
        {
            var resStr = string.Empty;
            if (lstString != null && lstString.Count > 0)
            {
                resStr = string.Join(",", lstString);
            }
            return resStr;
        }
    }
}
