/*
 * Checks user input values against rules and reports a pass/fail result along with a message from
 * the project resources. InputString, InputInteger, InputDecimal, InputDouble and InputDate each
 * take the value, a ref error message and optional flags; each enabled check that fails sets the
 * result to false and overwrites the message. UserDefinedMandatory picks one of those validators
 * by runtime type. Other helpers serialize an object to an encrypted string and back, return a
 * fixed SQL keyword list, and compare two objects property by property.
 */
using System;
using System.Text.RegularExpressions;
using System.Web.Script.Serialization;
using System.Linq;
using System.Reflection;
using SylaTec.Properties;

namespace SylaTec
{
    public class Validate
    {
        /// <summary>
        /// Selects the character whitelist used by SpecialChars and the message chosen in
        /// InputString; None is an alias with the same value as NONE.
        /// </summary>
        public enum SpecialChar
        {
            Default,
            Name,
            MasterName,
            AlphaNumeric,
            Number,
            Email,
            NONE,
            None = NONE,
            Email_Special,
            Only_a_Shlash_Hypen_Copyright_Undersocre,
            Only_Dot_Comma_Shlash_Hypen_Copyright_Colon_Undersocre,
            Only_Dot_Comma_Shlash_Hypen_Copyright_Colon_Undersocre_Space,
            Only_a_Comma_Shlash_SchoolHyphen_Hypen_Copyright_Colon_Undersocre_Dot_Space
        }

        /// <summary>
        /// Human-readable whitelist texts that InputString appends after the resource message when
        /// a SpecialChars check fails.
        /// </summary>
        private const string SPCHAR_DEFAULT = "[Only AlphaNumeric and -~`_&/.,'+% characters are allowed]";
        private const string SPCHAR_NAME = "[Only Alphabets and .'` characters are allowed]";
        private const string SPCHAR_MASTERNAME = "[Only AlphaNumeric and -~`_ characters are allowed]";
        private const string SPCHAR_ALPHANUMERIC = "[Only Alphabets and Numbers are allowed]";
        private const string SPCHAR_NUMERIC = "[Only Numbers are allowed]";
        private const string SPCHAR_EMAIL = "[Only valid Email Pattern are allowed]";
       

        //regex
        public static bool SpecialChars(string value, SpecialChar specialcharType)
        {
            // Any exception, including a null value reaching value.Length, is turned into a false
            // result.
            try
            {
                Regex regex = null;

                switch (specialcharType)
                {
                    case SpecialChar.Default:
                        // Letters, digits, whitespace and the symbols - ~ ` _ & / . , ' + %; for
                        // example "A/1, B-2" passes and "A#1" fails on the '#'.
                        regex = new Regex("^[A-Za-z0-9\\-~`_&/.,'+%\\s]*$");
                        break;
                    case SpecialChar.Name:
                        regex = new Regex("^[A-Za-z.'`\\s]*$");
                        break;
                    case SpecialChar.MasterName:
                        regex = new Regex("^[A-Za-z0-9\\-~`_\\s]*$");
                        break;
                    case SpecialChar.AlphaNumeric:
                        // The escaped space and the underscore are also allowed here, so "ab_1 2"
                        // matches.
                        regex = new Regex("^[A-Za-z0-9\\ _]*$");
                        break;
                    case SpecialChar.Number:
                        regex = new Regex(@"^[0-9]*$");
                        break;
                    case SpecialChar.Email:
                        regex = new Regex(@"^([\w-\.]+)@([\w-]+)\.([a-zA-Z0-9]{3}|[a-zA-Z0-9]{2}|[a-zA-Z0-9]+\.[a-zA-Z0-9]+|[a-zA-Z0-9]{6})$");
                        break;
                    case SpecialChar.NONE:
                        // [\s\S] matches any character, so this case accepts every string.
                        regex = new Regex(@"^[\s\S]*$");
                        break;
                    case SpecialChar.Only_a_Shlash_Hypen_Copyright_Undersocre:
                        regex = new Regex(@"^[A-Za-z0-9/\-©_]*$");
                        break;
                    case SpecialChar.Only_Dot_Comma_Shlash_Hypen_Copyright_Colon_Undersocre:
                        regex = new Regex(@"^[A-Za-z0-9.,/\-©:_]*$");
                        break;
                    case SpecialChar.Only_Dot_Comma_Shlash_Hypen_Copyright_Colon_Undersocre_Space:
                    // These two enum values share one pattern: letters, digits, . , / - © : _ and
                    // whitespace.
                    case SpecialChar.Only_a_Comma_Shlash_SchoolHyphen_Hypen_Copyright_Colon_Undersocre_Dot_Space:
                        regex = new Regex(@"^[A-Za-z0-9.,/\-©:_\s]*$");
                        break;
                }

                // The Length > 0 guard makes an empty string pass before the regex is consulted;
                // the * quantifiers in the patterns would accept it anyway.
                if (value.Length > 0 && !regex.IsMatch(value))
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static bool isEmail(string value)
        {
            try
            {
                bool isValid = true;

                if (value.Length == 0)
                {
                    isValid = false;
                }
                else
                {
                    Regex cregex = new Regex(@"^(?!.*@.*\.web$)[a-zA-Z0-9._%+-]+@[a-zA-Z0-9.-]+\.[a-zA-Z]{2,}$");
                    if (!cregex.IsMatch(value))
                    {
                        isValid = false;
                    }

                    if (isValid)
                    {
                        // Character should not start with number
                        isValid = System.Text.RegularExpressions.Regex.IsMatch(value, @"^[a-zA-Z]");
                    }
                }
                // Null input throws on value.Length and the catch returns false.
                return isValid;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Overloaded method - generic string validation
        /// </summary>
        /// <param name="value"></param>
        /// <param name="ErrorMsg"></param>
        /// <param name="isRequired"></param>
        /// <param name="SpecialChr"></param>
        /// <param name="chklength"></param>
        /// <param name="length_Val"></param>
        /// <param name="chkEmail"></param>
        /// <param name="isBlank"></param>
        /// <param name="chkNumeric"></param>
        /// <returns></returns>
        public static bool InputString(string value, ref string ErrorMsg, bool isRequired = false, bool SpecialChr = false, bool chklength = false, int length_Val = 0, bool chkEmail = false, bool isBlank = false, bool chkNumeric = false, SpecialChar specialcharType = SpecialChar.Default)
        {
            try
            {
                bool isValid = true;

                // With no check enabled the method cannot judge the value, so it fails with
                // CannotValidate rather than passing.
                if (!isRequired && !SpecialChr && !chklength && !chkEmail && !isBlank && !chkNumeric)
                {
                    isValid = false;
                    ErrorMsg = Resources.CannotValidate;
                    return isValid;
                }
               
                if (value == null && isRequired == true)
                {
                    isValid = false;
                    ErrorMsg = Resources.CannotBeBlank;
                }

                // A null value stops here, so it passes when isRequired is false and fails with
                // CannotBeBlank when it is true.
                if (value == null)
                {
                    return isValid;
                }

                //trim 
                value = value.Trim();

                if (SpecialChr == true)
                {
                    if (!SpecialChars(value, specialcharType))
                    {
                        isValid = false;

                        // Only six whitelist types pick a message here; for the other types
                        // isValid still turns false but this block assigns no message.
                        if (specialcharType == SpecialChar.Default)
                        {
                            ErrorMsg = Resources.ShouldNotContainSpecialChar_Default + " " + SPCHAR_DEFAULT;
                        }
                        else if (specialcharType == SpecialChar.Name)
                        {
                            ErrorMsg = Resources.ShouldNotContainSpecialChar_Name + " " + SPCHAR_NAME;
                        }
                        else if (specialcharType == SpecialChar.MasterName)
                        {
                            ErrorMsg = Resources.ShouldNotContainSpecialChar_MasterName + " " + SPCHAR_MASTERNAME;
                        }
                        else if (specialcharType == SpecialChar.AlphaNumeric)
                        {
                            ErrorMsg = Resources.ShouldNotContainSpecialChar_Default + " " + SPCHAR_ALPHANUMERIC;
                        }
                        else if (specialcharType == SpecialChar.Number)
                        {
                            ErrorMsg = Resources.ShouldBeNumber;
                        }
                        else if (specialcharType == SpecialChar.Email)
                        {
                            ErrorMsg = Resources.AddressIsNotValid;
                        }                       
                    }
                }

                if (chklength == true)
                {
                    // The limit must be positive. Text longer than it fails; for example "abcdef"
                    // with length_Val 5 fails, and CharacterRangeLimit is formatted with 5.
                    if (length_Val > 0)
                    {
                        if (value?.Length > length_Val)
                        {
                            isValid = false;
                            ErrorMsg = string.Format(Resources.CharacterRangeLimit, length_Val);
                        }
                    }
                    else
                    {
                        // A zero or negative limit while chklength is true is treated as a caller
                        // error and always fails.
                        isValid = false;
                        ErrorMsg = Resources.InvalidLengthProvided;
                    }
                }

                if (chkEmail == true)
                {
                    if (!isEmail(value))
                    {
                        isValid = false;
                        ErrorMsg = Resources.AddressIsNotValid;
                    }
                }

                if (isRequired == true)
                {
                    // After trimming, a whitespace-only value counts as empty here.
                    if (string.IsNullOrEmpty(value))
                    {
                        isValid = false;
                        ErrorMsg = Resources.CannotBeBlank;
                    }
                }

                if (isBlank == true)
                {
                    // Passes only when the trimmed value is exactly empty, so whitespace-only text
                    // passes.
                    if (!value.Equals(""))
                    {
                        isValid = false;
                        ErrorMsg = Resources.ShouldBeBlank;
                    }
                }

                if (chkNumeric == true)
                {
                    // double.TryParse with no culture argument uses the current culture; "" and
                    // "12a" fail here.
                    if (!double.TryParse(value, out double dValue))
                    {
                        isValid = false;
                        ErrorMsg = Resources.ShouldBeNumber;
                    }
                    else
                    {
                        // Zero counts as missing only when the field is also required; for example
                        // "0.00" with isRequired fails with CannotBeZero.
                        if (isRequired && dValue == 0)
                        {
                            isValid = false;
                            ErrorMsg = Resources.CannotBeZero;
                        }
                    }
                }
                return isValid;
            }
            catch (Exception)
            {
                // Any unexpected exception turns into a false result with a fixed message.
                ErrorMsg = " failed to validate input value!";
                return false;
            }
        }

        //signed integer

        public static bool InputInteger(int? value, ref string ErrorMsg, bool isRequired = false, bool chkRange = false, int from_Val = 0, int to_Val = 0)
        {
            try
            {
                bool isValid = true;

                if (value == null && isRequired == true)
                {
                    isValid = false;
                    ErrorMsg = Resources.CannotBeBlank;
                }

                if (value != null)
                {
                    if (isRequired == true)
                    {
                        if (value == 0)
                        {
                            isValid = false;
                            ErrorMsg = Resources.CannotBeZero;
                        }
                    }

                    if (value != null)
                    {
                        if (chkRange == true)
                        {
                            // A required 0 outside the range first gets CannotBeZero, and this
                            // check then replaces that message with RangeBetween.
                            if (!(value >= from_Val && value <= to_Val))
                            {
                                isValid = false;
                                ErrorMsg = string.Format(Resources.RangeBetween, from_Val, to_Val);
                            }
                        }
                    }

                }
                return isValid;
            }
            catch (Exception)
            {
                ErrorMsg = " failed to validate input integer value!";
                return false;
            }
        }

        /// <summary>
        /// Same rules as the int? overload. The bounds are int and are widened for the comparison,
        /// so the range can only cover values within int limits.
        /// </summary>
        public static bool InputInteger(long? value, ref string ErrorMsg, bool isRequired = false, bool chkRange = false, int from_Val = 0, int to_Val = 0)
        {
            try
            {
                bool isValid = true;

                if (value == null && isRequired == true)
                {
                    isValid = false;
                    ErrorMsg = Resources.CannotBeBlank;
                }


                if (value != null)
                {
                    if (isRequired == true)
                    {
                        if (value == 0)
                        {
                            isValid = false;
                            ErrorMsg = Resources.CannotBeZero;
                        }
                    }

                    if (value != null)
                    {
                        if (chkRange == true)
                        {
                            if (!(value >= from_Val && value <= to_Val))
                            {
                                isValid = false;
                                ErrorMsg = string.Format(Resources.RangeBetween, from_Val, to_Val);
                            }
                        }
                    }
                }
                return isValid;
            }
            catch (Exception)
            {
                ErrorMsg = " failed to validate input integer value!";
                return false;
            }
        }

        /// <summary>
        /// validate decimal numbers
        /// </summary>
        /// <param name="value"></param>
        /// <param name="ErrorMsg"></param>
        /// <param name="isRequired"></param>
        /// <param name="chkRange"></param>
        /// <param name="from_Val"></param>
        /// <param name="to_Val"></param>
        /// <returns></returns>
        public static bool InputDecimal(decimal? value, ref string ErrorMsg, bool isRequired = false, bool chkRange = false, decimal from_Val = 0, decimal to_Val = 0)
        {
            try
            {
                bool isValid = true;

                if ((value == null && isRequired == true) || (value == null && chkRange == true))
                {
                    isValid = false;
                    ErrorMsg = Resources.CannotBeBlank;
                }

                if (value != null)
                {
                    if (isRequired == true)
                    {
                        if (value == 0)
                        {
                            isValid = false;
                            ErrorMsg = Resources.CannotBeZero;
                        }
                    }

                    if (chkRange == true)
                    {
                        // With the default bounds of 0 and 0, enabling chkRange accepts only 0.
                        if (!(value >= from_Val && value <= to_Val))
                        {
                            isValid = false;
                            ErrorMsg = string.Format(Resources.RangeBetween, from_Val, to_Val);
                        }
                    }
                }
                return isValid;
            }
            catch (Exception)
            {
                ErrorMsg = " failed to validate input decimal value!";
                return false;
            }
        }

        /// <summary>
        /// validate double numbers
        /// </summary>
        /// <param name="value"></param>
        /// <param name="ErrorMsg"></param>
        /// <param name="isRequired"></param>
        /// <param name="chkRange"></param>
        /// <param name="from_Val"></param>
        /// <param name="to_Val"></param>
        /// <returns></returns>
        public static bool InputDouble(double? value, ref string ErrorMsg, bool isRequired = false, bool chkRange = false, double from_Val = 0, double to_Val = 0)
        {
            try
            {
                bool isValid = true;

                if ((value == null && isRequired == true) || (value == null && chkRange == true))
                {
                    isValid = false;
                    ErrorMsg = Resources.CannotBeBlank;
                }

                if (value != null)
                {
                    if (isRequired == true)
                    {
                        if (value == 0)
                        {
                            isValid = false;
                            ErrorMsg = Resources.CannotBeZero;
                        }
                    }

                    if (chkRange == true)
                    {
                        if (!(value >= from_Val && value <= to_Val))
                        {
                            isValid = false;
                            ErrorMsg = string.Format(Resources.RangeBetween, from_Val, to_Val);
                        }
                    }
                }
                return isValid;
            }
            catch (Exception)
            {
                ErrorMsg = " failed to validate input double value!";
                return false;
            }
        }

        /// <summary>
        /// validate date
        /// </summary>
        /// <param name="value"></param>
        /// <param name="ErrorMsg"></param>
        /// <param name="isRequired"></param>
        /// <param name="chkRange"></param>
        /// <param name="from_Val"></param>
        /// <param name="to_Val"></param>
        /// <returns></returns>
        public static bool InputDate(DateTime? value, ref string ErrorMsg, bool isRequired = false, bool chkRange = false, DateTime from_Val = new DateTime(), DateTime to_Val = new DateTime())
        {
            try
            {
                bool isValid = true;

                if ((value == null && isRequired == true) || (value == null && chkRange == true))
                {
                    isValid = false;
                    ErrorMsg = Resources.CannotBeBlank;
                }

                if (value != null)
                {
                    // Years up to and including 1900 are rejected; for example 1900-12-31 fails
                    // and 1901-01-01 passes. A default DateTime (year 1) always fails here.
                    if (1900 >= ((DateTime)value).Year)
                    {
                        isValid = false;
                        ErrorMsg = Resources.DateIsTooOld;
                    }

                    if (chkRange == true)
                    {
                        // The message formats both bounds with the default DateTime format of the
                        // current culture.
                        if (!(value >= from_Val && value <= to_Val))
                        {
                            isValid = false;
                            ErrorMsg = string.Format(Resources.RangeBetween, from_Val, to_Val);
                        }
                    }
                }
                return isValid;
            }
            catch (Exception)
            {
                ErrorMsg = " failed to validate input date value!";
                return false;
            }
        }

        /// <summary>
        /// Validate mandatory user-defined fields
        /// </summary>
        /// <param name="myType"></param>
        /// <param name="value"></param>
        /// <param name="ErrorMsg"></param>
        /// <returns></returns>
        public static bool UserDefinedMandatory(string FieldCaption, Type myType, Object value, ref string ErrorMsg)
        {
            bool isValid = true;

            if (myType == typeof(int))
            {
                // Convert.ToInt32 on a null object gives 0, so a missing int field fails with
                // CannotBeZero rather than CannotBeBlank.
                if (!InputInteger(Convert.ToInt32(value), ref ErrorMsg, true))
                {
                    isValid = false;
                    ErrorMsg = FieldCaption + ErrorMsg;
                }
            }
            else if (myType == typeof(decimal))
            {
                if (!InputDecimal(Convert.ToDecimal(value), ref ErrorMsg, true))
                {
                    isValid = false;
                    ErrorMsg = FieldCaption + ErrorMsg;
                }
            }
            else if (myType == typeof(double))
            {
                if (!InputDouble(Convert.ToDouble(value), ref ErrorMsg, true))
                {
                    isValid = false;
                    ErrorMsg = FieldCaption + ErrorMsg;
                }
            }
            else if (myType == typeof(string))
            {
                // Convert.ToString on a null object gives an empty string, so a missing text field
                // fails with CannotBeBlank.
                if (!InputString(Convert.ToString(value), ref ErrorMsg, true))
                {
                    isValid = false;
                    ErrorMsg = FieldCaption + ErrorMsg;
                }
            }
            else if (myType == typeof(DateTime))
            {
                // Convert.ToDateTime on a null object gives DateTime.MinValue, whose year 1 makes
                // the field fail with DateIsTooOld.
                if (!InputDate(Convert.ToDateTime(value), ref ErrorMsg, true))
                {
                    isValid = false;
                    ErrorMsg = FieldCaption + ErrorMsg;
                }
            }

            return isValid;
        }

        /// <summary>
        /// Serialize and encrypt an object to string for maintaining in session
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static string Serialize_Encrypt_Object<T>(T obj)
        {
            var jsonSerialiser = new JavaScriptSerializer();
            string strObj = jsonSerialiser.Serialize(obj);
            string strObj_Encrypt = GlobalFunctions.SpineEncrypt(GlobalFunctions.getHashKey(GlobalFunctions._DOTNETCOSNT), strObj);
            return strObj_Encrypt;
        }

        /// <summary>
        /// Decrypt string and deserialize to an object for retrieving from session
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="obj_Encrypt"></param>
        /// <returns></returns>
        public static T Decrypt_Deserialize_Object<T>(Object obj_Encrypt)
        {
            if (obj_Encrypt != null)
            {
                // The exact runtime type must equal T; a subclass instance takes the decrypt path
                // and is turned into a string first.
                if (obj_Encrypt.GetType() == typeof(T))
                {
                    return (T)obj_Encrypt;
                }
                else
                {
                    string strObj = GlobalFunctions.SpineDecrypt(GlobalFunctions.getHashKey(GlobalFunctions._DOTNETCOSNT), Convert.ToString(obj_Encrypt));
                    // The cast on Deserialize only succeeds when the JSON describes a T.
                    var deserialized = (T)new JavaScriptSerializer().Deserialize(strObj, typeof(T));
                    return (T)deserialized;
                }
            }
            else
            {
                return (T)obj_Encrypt;
            }
        }

        /// <summary>
        /// Validate SQL keywords
        /// </summary>
        /// <returns>Returns list of restricted SQL keywords</returns>
        public static string[] SqlReservedKeywords()
        {
            var keywords = new string[]
            {
                "select",
                "update",
                "insert",
                "delete",
                "drop",
                "truncate",
                "alter",
                "create",
                "grant",
                "revoke",
                "commit",
                "rollback"
            };
            return keywords;
        }

        /// <summary>
        /// check whether object is modified or not 
        /// </summary>
        /// <param name="CurrentObj"></param>
        /// <param name="OldObj"></param>
        /// <param name="lstExcludedHiddenFields"></param>
        /// <returns></returns>      
        public static bool IsObjChanged(object CurrentObj, object OldObj, string[] lstExcludedHiddenFields = null)
        {
            try
            {
                bool isChanged = false;

                if (OldObj == null || CurrentObj == null)
                {
                    return false;
                }

                if (lstExcludedHiddenFields != null)
                {
                    // Exclusion names are lowercased here, and property names are lowercased
                    // below, so the match ignores case; for example "ModifiedOn" excludes
                    // modifiedon.
                    lstExcludedHiddenFields = lstExcludedHiddenFields.Select(a => a.ToLower()).ToArray();
                }

                // The loop length comes from OldObj's type, and both objects are indexed with the
                // same i. Properties are therefore paired by position, which lines them up only
                // when both objects share one type.
                int iObjLength = OldObj.GetType().GetProperties().Length;

                string oldValue = "";
                string newValue = "";


                for (int i = 0; i < iObjLength; i++)
                {
                    string strPropName = OldObj.GetType().GetProperties()[i].Name.ToLower();

                    if (lstExcludedHiddenFields == null || (lstExcludedHiddenFields != null && !lstExcludedHiddenFields.Contains(strPropName)))
                    {
                        //easy way to convert Propertyinfo to string
                        oldValue = Convert.ToString(OldObj.GetType().GetProperties()[i].GetValue(OldObj, null) ?? "");
                        // Values are compared as strings, and null becomes "", so a null property
                        // and an empty string count as equal. The numbers 5 and 5.0 as double both
                        // become "5" and also count as equal.
                        newValue = Convert.ToString(CurrentObj.GetType().GetProperties()[i].GetValue(CurrentObj, null) ?? "");

                        if (oldValue != newValue)
                        {
                            isChanged = true;
                            // The first difference is enough to decide the result, so the rest of
                            // the properties are not read.
                            break;
                        }
                    }
                }
                return isChanged;
            }
            catch (Exception)
            {
                // An exception while reading a property, including an index past the end of
                // CurrentObj's property list, is reported as unchanged.
                return false;
            }
        }
    }
}
