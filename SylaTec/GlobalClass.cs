/*
 * Gathers separate web-application helpers. Filter describes one condition of a WHERE clause,
 * rewrites LIKE-style operator tokens into SQL wildcard patterns, and sets entity properties by
 * reflection. GlobalFunctions holds several codecs (a URL cipher with a PBKDF2-derived AES key and
 * Base64 output, a rotated-Base64 encoding, and a character-shift password encoding), plus a
 * database-type mapping, a letter-and-number comparison and a server IPv4 lookup. SpineEmail wraps
 * one SmtpClient created in its constructor and reused by every send, and ExceptionHandler appends
 * entries to a daily XML log under the site root or to plain text files.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Web;
using System.Web.UI.WebControls;
using System.Xml;

namespace SylaTec
{
    #region class Filter
    /// <summary>
    /// define class for implementing the filter tag
    /// </summary>
    public class Filter
    {
        #region Public Method

        /// <summary>
        /// Returns the data type of the field specified by Field Name.
        /// </summary>
        /// <typeparam name="T">Entity name as type parameter to which the specified field belongs.</typeparam>
        /// <param name="mFieldName">Name of the field</param>
        /// <returns>The data type of the specified field.</returns>
        public static Type GetFieldType<T>(string mFieldName)
        {
            // GetProperty finds only public properties by exact, case-sensitive name. An unknown
            // name gives null, and the next line then throws NullReferenceException.
            PropertyInfo property = typeof(T).GetProperty(mFieldName);

            return property.PropertyType;
        }

        /// <summary>
        /// Returns the corresponding comparision operators supported for an entity property of the specified type.
        /// </summary>
        /// <param name="objType">Type of data item or property.</param>
        /// <returns>An array of ListItems storing the supported comparision operator for the specified property type.</returns>
        public static ListItem[] ComparisionTypes(Type objType)
        {
            // The string list holds tokens rather than SQL: " %LIKE% ", " NOTLIKE ", " %LIKE " and
            // " LIKE% " are turned into real LIKE operators and wildcard patterns by the
            // FieldValue setter. Every non-string type, DateTime included, gets the plain SQL
            // comparison list instead.
            System.Collections.Generic.List<ListItem> operators = new System.Collections.Generic.List<ListItem>();
            if (objType == typeof(string) || objType == typeof(string))
            {
                operators.Add(new ListItem("Equals To", " = "));
                operators.Add(new ListItem("Contains", " %LIKE% "));
                operators.Add(new ListItem("Not Contains", " NOTLIKE "));
                operators.Add(new ListItem("Begin with", " %LIKE "));
                operators.Add(new ListItem("Ends with", " LIKE% "));
            }
            else
            {
                operators.Add(new ListItem("Equals", " = "));
                operators.Add(new ListItem("Not Equals", " <> "));
                operators.Add(new ListItem("Greater than", " > "));
                operators.Add(new ListItem("Less than", " < "));
                operators.Add(new ListItem("Greater or Equals", " >= "));
                operators.Add(new ListItem("Less or Equals", " <= "));
            }
            return operators.ToArray();
        }

        /// <summary>
        /// Returns the corresponding OleDbType of the specified property type.
        /// </summary>
        /// <param name="objType">Entity property type.</param>
        /// <returns>An OleDbType value representing the corresponding OleDbType of the specified type.</returns>
        public static OleDbType GetOledbType(Type objType)
        {
            // Types not listed below fall back to VarChar. This includes bool, long, Guid, and
            // nullable types such as int?, which are not equal to typeof(int).
            OleDbType oleDbType = OleDbType.VarChar;
            if (objType == typeof(string) || objType == typeof(string))
            {
                oleDbType = OleDbType.VarChar;
            }
            else if (objType == typeof(int) || objType == typeof(int))
            {
                oleDbType = OleDbType.Integer;
            }
            else if (objType == typeof(float) || objType == typeof(double) || objType == typeof(double))
            {
                oleDbType = OleDbType.Double;
            }
            else if (objType == typeof(decimal) || objType == typeof(decimal))
            {
                oleDbType = OleDbType.Decimal;
            }
            else if (objType == typeof(byte) || objType == typeof(byte))
            {
                oleDbType = OleDbType.TinyInt;
            }
            else if (objType == typeof(DateTime))
            {
                oleDbType = OleDbType.Date;
            }
            return oleDbType;
        }

        #endregion

        #region	private fields
        /// <summary>
        /// Backing store for FieldValue; it holds the value after any wildcard wrapping.
        /// </summary>
        private string _FieldValue;
        #endregion


        #region public methods

        /// <summary>
        /// set value for defined property having propertyName in given inputObject
        /// </summary>
        /// <param name="inputObject">the object whose property to be set</param>
        /// <param name="propertyName">name of the property</param>
        /// <param name="propertyVal">value for the property</param>
        public static void SetValue(object inputObject, string propertyName, object propertyVal)
        {
            // The property must be public and named exactly. Otherwise propertyInfo is null and
            // the next line throws.
            Type type = inputObject.GetType();
            PropertyInfo propertyInfo = type.GetProperty(propertyName);
            // For a Nullable<T> property the conversion target is T, since Convert.ChangeType
            // cannot convert to a nullable type. For example, an int? property converts the value
            // to int.
            Type propertyType = IsNullableType(propertyInfo.PropertyType) ? Nullable.GetUnderlyingType(propertyInfo.PropertyType) : propertyInfo.PropertyType;
            // null and DBNull.Value both become null. Anything else goes through
            // Convert.ChangeType, so the string "42" set on an int property becomes 42, while a
            // value that cannot convert throws FormatException or InvalidCastException.
            propertyVal = (propertyVal == null || DBNull.Value.Equals(propertyVal)) ? null : Convert.ChangeType(propertyVal, propertyType);
            propertyInfo.SetValue(inputObject, propertyVal, null);
        }

        #endregion

        #region private methods
        private static bool IsNullableType(Type type)
        {
            // True only for a closed Nullable<T> such as int?. A reference type like string gives
            // false.
            return type.IsGenericType && type.GetGenericTypeDefinition().Equals(typeof(Nullable<>));
        }

        #endregion

        #region static fields

        /// <summary>
        /// Defines a constant - And used during WHERE clause generation.
        /// </summary>
        public static string AND
        {
            // The joiners carry their own spaces so conditions can be concatenated directly, as in
            // "A = 1" + AND + "B = 2".
            get { return " AND "; }
        }

        /// <summary>
        /// Defines a constant - Or used during WHERE clause generation.
        /// </summary>
        public static string OR
        {
            get { return " OR "; }
        }
        #endregion

        #region public properties

        public string FieldName { get; set; }

        public string FieldValue
        {
            get { return _FieldValue; }
            set
            {
                // DoOperation must be assigned before FieldValue, because this setter reads it to
                // decide how to wrap the value. With " %LIKE% " and the value abc, the field
                // becomes %abc% and DoOperation becomes " LIKE ". " %LIKE " gives abc%, " LIKE% "
                // gives %abc, and " NOTLIKE " gives %abc% with " NOT LIKE ". The token is compared
                // after trimming, so surrounding spaces do not matter.
                if (Convert.ToString(this.DoOperation ?? "").Trim() == "%LIKE%")
                {
                    this._FieldValue = "%" + value + "%";
                    this.DoOperation = " LIKE ";
                }
                else if (Convert.ToString(this.DoOperation ?? "").Trim() == "NOTLIKE")
                {
                    this._FieldValue = "%" + value + "%";
                    this.DoOperation = " NOT LIKE ";
                }
                else if (Convert.ToString(this.DoOperation ?? "").Trim() == "%LIKE")
                {
                    this._FieldValue = value + "%";
                    this.DoOperation = " LIKE ";
                }
                else if (Convert.ToString(this.DoOperation ?? "").Trim() == "LIKE%")
                {
                    this._FieldValue = "%" + value;
                    this.DoOperation = " LIKE ";
                }
                else
                {
                    // Any other operator, including null, stores the value unchanged. Because a
                    // token is replaced above, assigning FieldValue a second time stores the new
                    // value without wildcards.
                    this._FieldValue = value;
                }
            }
        }

        public Type FieldDataType
        { get; set; }

        /// <summary>
        /// Holds either a plain SQL operator or one of the LIKE tokens from ComparisionTypes until
        /// FieldValue is set.
        /// </summary>
        public string DoOperation { get; set; }

        public string QryContinueOperator { get; set; }

        public string SortByField { get; set; }

        #endregion
    }
    #endregion

    /// <summary>
    /// GlobalFunctions class contains all the global functions for the web application
    /// </summary>
    public class GlobalFunctions
    {

        /// <summary>
        /// To take the database Value
        /// </summary>
        public enum GetDatabaseType
        {
            /// <summary>
            /// These numbers match the digit strings accepted by SetDatabaseType. No member has the
            /// value 0, which SetDatabaseType returns for unknown input.
            /// </summary>
            MsAccess = 1,
            SqlServer = 2,
            Oracle = 3,
            MySQL = 4,
            PostgreeDB = 5
        }

        /// <summary>
        /// Encoded as UTF-8 and used as the PBKDF2 salt in getHashKey. Changing it changes every
        /// derived key, so values encrypted before the change no longer decrypt.
        /// </summary>
        public static readonly string SINDHU = "spine positive world";
        /// <summary>
        /// The password passed to getHashKey by both URL methods. It must stay the same for
        /// SpineDecryptURL to read values made by SpineEncryptURL.
        /// </summary>
        public static readonly string _DOTNETCOSNT = "10122000";
        /// <summary>
        /// When false, SpineEncryptURL and SpineDecryptURL return their input unchanged.
        /// </summary>
        public static readonly bool enableUrlEncryption = true;
        public static readonly bool enableSessionValidation = false;


        #region URL Encryption/Decryption

        #region "decryptTwo"
        /// <summary>
        /// Derives 16 bytes with PBKDF2 from hashKey and the fixed salt; Rfc2898DeriveBytes with
        /// this constructor uses HMAC-SHA1 and 1000 iterations. The same hashKey always gives the
        /// same bytes. Sixteen bytes suit both an AES-128 key and the 16-byte IV that SpineEncrypt
        /// and SpineDecrypt need.
        /// </summary>
        public static byte[] getHashKey(string hashKey)
        {
            UTF8Encoding encoder = new UTF8Encoding();
            byte[] salt = encoder.GetBytes(SINDHU);

            Rfc2898DeriveBytes rfc2898 = new Rfc2898DeriveBytes(hashKey, salt);

            return rfc2898.GetBytes(16);
        }
        /// <summary>
        /// Encrypt the enecoded string again and returns the encrypted string.
        /// </summary>
        /// <returns>The encrypted string</returns>
        public static string SpineEncrypt(byte[] myKey, string keyString)
        {
            // AesManaged defaults to CBC mode, PKCS7 padding and a 16-byte block. Because the same
            // bytes serve as key and IV, myKey must be exactly 16 bytes. With a fixed key, a given
            // keyString always encrypts to the same Base64 text.
            AesManaged aes = new AesManaged();
            aes.Key = myKey;
            aes.IV = myKey;

            using (MemoryStream memoryStream = new MemoryStream())
            {
                using (CryptoStream cryptoStream = new CryptoStream(memoryStream, aes.CreateEncryptor(),
                    CryptoStreamMode.Write))
                {
                    Byte[] EncryptStringByte = System.Text.Encoding.UTF8.GetBytes(keyString);
                    cryptoStream.Write(EncryptStringByte, 0, EncryptStringByte.Length);
                    // FlushFinalBlock writes the padded last block before the buffer is read
                    // below; without it, ToArray would miss that block. For example, 10 bytes of
                    // UTF-8 input give 16 bytes of ciphertext, which is 24 Base64 characters.
                    cryptoStream.FlushFinalBlock();
                    cryptoStream.Close();
                    return Convert.ToBase64String(memoryStream.ToArray());// Convert Encrypt byte array to string 
                }
            }
        }

        /// <summary>
        /// Descrypt and unencode the given string and return the orginal string.
        /// </summary>
        /// <param name="keyString">encrypted string</param>
        /// <returns>orginal string</returns>
        public static string SpineDecrypt(byte[] myKey, string keyString)
        {
            // Every failure is caught and turned into an empty string, from invalid Base64 to a
            // wrong key or bad padding. An empty result therefore means either an empty plaintext
            // or a failed decryption.
            AesManaged aes = new AesManaged();
            try
            {
                Byte[] inputByteArray = Convert.FromBase64String(keyString);
                aes.Key = myKey;
                aes.IV = myKey;
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    using (CryptoStream cryptoStream = new CryptoStream(memoryStream, aes.CreateDecryptor(),
                        CryptoStreamMode.Write))
                    {
                        cryptoStream.Write(inputByteArray, 0, inputByteArray.Length);
                        cryptoStream.Flush();
                        // Close, not Flush, finishes the transform: it processes the last block
                        // and strips the PKCS7 padding, which is where bad padding throws. The
                        // buffer is read after Close, which MemoryStream allows.
                        cryptoStream.Close();
                        byte[] ret = memoryStream.ToArray();
                        // Decoded as UTF-8, matching the encoding used in SpineEncrypt.
                        return System.Text.Encoding.UTF8.GetString(ret, 0, (int)ret.Length);//Integer representing the number of bytes to decode
                    }
                }
            }
            catch (Exception)
            {
                return "";
            }
        }
        #endregion

        /// <summary>
        /// Encode the given string with the encoding type UTF8 and onewhay enryption to make secure.
        /// </summary>
        /// <param name="str">String to encode</param>
        /// <returns>Encodes the string</returns>
        public static string EncodeData(string str)
        {
            StringBuilder mstring = new StringBuilder();
            UTF8Encoding encode = new UTF8Encoding();
            // A null str throws ArgumentNullException here, and this method has no catch.
            Byte[] encodedBytes = encode.GetBytes(str);
            // Takes the Base64 of the UTF-8 bytes and rotates it left by two characters. "hi"
            // encodes to aGk= and is returned as k=aG. DecodeData reverses this, and no key is
            // involved.
            string encodeString = Convert.ToBase64String(encodedBytes);
            string shiftedString = encodeString;
            // Empty input gives an empty Base64 string, which is returned as it is. Non-empty
            // Base64 text has at least four characters, so the rotation always applies to it.
            if (encodeString.Length > 1)
            {
                shiftedString = encodeString.Substring(2) + encodeString.Substring(0, 2);
            }
            return shiftedString;
        }

        /// <summary>
        /// Decode the given string to UTF8 string and returns the decoded string.
        /// </summary>
        /// <param name="str">string to decode</param>
        /// <returns>returns decoded string</returns>
        public static string DecodeData(string str)
        {
            Byte[] encodedBytes = null;
            string decrypted = "";
            // An empty string returns "" without decoding.
            if (str != "")
            {
                string shiftedString = str;
                if (str.Length > 1)
                {
                    // Undoes EncodeData's rotation by moving the last two characters to the front:
                    // k=aG becomes aGk=, which decodes to "hi".
                    shiftedString = str.Substring(str.Length - 2) + str.Substring(0, str.Length - 2);
                }
                UTF8Encoding encode;

                try
                {
                    encodedBytes = Convert.FromBase64String(shiftedString);
                }
                catch (FormatException)
                {
                }
                encode = new UTF8Encoding();
                decrypted = encode.GetString(encodedBytes);
            }
            return decrypted;
        }
        #endregion

        public static int SetDatabaseType(string providerName)
        {
            int databaseType = 0;
            // Only the digit strings "1" to "5" are recognised, after trimming. A null provider or
            // a name such as "sqlserver" returns 0.
            switch (Convert.ToString(providerName ?? "").Trim().ToLower())
            {
                case "2": //sqlserver
                    databaseType = (int)GetDatabaseType.SqlServer;
                    break;
                case "3": //oracle
                    databaseType = (int)GetDatabaseType.Oracle;
                    break;
                case "4": //mySQL
                    databaseType = (int)GetDatabaseType.MySQL;
                    break;
                case "1": //access
                    databaseType = (int)GetDatabaseType.MsAccess;
                    break;
                case "5": //postgre
                    databaseType = (int)GetDatabaseType.PostgreeDB;
                    break;
                default:
                    break;
            }
            return databaseType;
        }

        /// <summary>
        /// sorting function every other existing function looks wrong to me.
        /// </summary>
        /// <param name="s1"></param>
        /// <param name="s2"></param>
        /// <returns></returns>
        public static int SortByAlphaNumeric(string s1, string s2)
        {
            // The pattern captures the first single letter that is directly followed by digits:
            // "Item12" gives "m" and "12", and "AB7" gives "B" and "7". The method matches
            // Comparison<string>, so it can be passed to List<string>.Sort.
            string alphaNumericText = @"([A-Za-z])([0-9]+)";

            string s1Alpha = Regex.Match(s1, alphaNumericText).Groups[1].Value;
            string s2Alpha = Regex.Match(s2, alphaNumericText).Groups[1].Value;
            // Letters are compared first, using culture-aware string comparison. Only when they
            // match are the digit runs compared as numbers, so "A9" sorts before "A10", although
            // plain string order puts "A10" first.
            if (s1Alpha != s2Alpha) return s1Alpha.CompareTo(s2Alpha);

            string s1Number = Regex.Match(s1, alphaNumericText).Groups[2].Value;
            string s2Number = Regex.Match(s2, alphaNumericText).Groups[2].Value;
           
                // Reached only when both letter captures are equal. If neither string matched,
                // both digit captures are empty and int.Parse throws FormatException; digit runs
                // beyond the int range throw OverflowException.
                return int.Parse(s1Number).CompareTo(int.Parse(s2Number));
        }

        #region URL Encryption/Decryption
        /// <summary>
        /// Encrypt the enecoded string again and returns the encrypted string.
        /// </summary>
        /// <returns>The encrypted string</returns>
        public static string SpineEncryptURL(string keyString)
        {
            if (enableUrlEncryption)
            {
                // The key is derived again on every call, which runs all PBKDF2 iterations each
                // time. SpineDecryptURL derives the same key from the same password.
                return SpineEncrypt(getHashKey(_DOTNETCOSNT), keyString);
            }
            else
            {
                return keyString;
            }
        }

        /// <summary>
        /// Descrypt and unencode the given string and return the orginal string.
        /// </summary>
        /// <param name="keyString">encrypted string</param>
        /// <returns>orginal string</returns>
        public static string SpineDecryptURL(string keyString)
        {
            if (enableUrlEncryption)
            {
                // A value that fails to decrypt comes back from SpineDecrypt as an empty string.
                return SpineDecrypt(getHashKey(_DOTNETCOSNT), keyString);
            }
            else
            {
                return keyString;
            }

        }
        #endregion

        #region Password Encryption/ Decryption
        /// <summary>
        /// Encode the password by shifting each character; only code 27 encodes.
        /// </summary>
        /// <param name="mPwd">String</param>
        /// <param name="uCode">Code Digit</param>
        /// <returns>Encoded String</returns>
        public static string EnCodePwd(string mPwd, byte uCode)
        {
            try
            {
                string txtRet = "";
                byte i1 = 0;
                int i = 1;
                // Any code other than 27 returns mPwd unchanged, as does a null or empty password
                // (null stays null).
                if (uCode == 27 && !string.IsNullOrEmpty(mPwd))
                {
                    if (mPwd.Length > 0)
                    {
                        while (i <= mPwd.Length)
                        {
                            // Each character code is shifted by 21. When the length is even, odd
                            // positions (1-based) go up and even positions go down; when the
                            // length is odd, the directions are swapped. For "ab", a (97) becomes
                            // 118 'v' and b (98) becomes 77 'M', giving "vM". A result outside
                            // 0-255 makes Convert.ToByte throw, and the catch then returns "".
                            i1 = Convert.ToByte(Microsoft.VisualBasic.Strings.Asc(Microsoft.VisualBasic.Strings.Mid(mPwd, i, 1)) + Math.Round(Convert.ToDouble(21)) * (((i / 2d) == (int)(i / 2d)) ? -1 : 1) * ((((Microsoft.VisualBasic.Strings.Len(mPwd)) / 2d) == (int)((Microsoft.VisualBasic.Strings.Len(mPwd)) / 2d)) ? 1 : -1));
                            txtRet += Microsoft.VisualBasic.Strings.Chr(i1);
                            i++;
                        }
                    }
                }
                else
                {
                    txtRet = mPwd;
                }
                return txtRet;
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Decode the password encoded by EnCodePwd; only code 27 decodes.
        /// </summary>
        /// <param name="mPwd">String</param>
        /// <param name="uCode">Code Digit</param>
        /// <returns>Decoded String</returns>
        public static string dCodePwd(string mPwd, byte uCode)
        {
            try
            {
                string txtRet = "";
                Byte i1 = 0;
                int i = 1;
                if (uCode == 27 && !string.IsNullOrEmpty(mPwd))
                {
                    if (mPwd.Length > 0)
                    {
                        while (i <= mPwd.Length)
                        {
                            // Math.Round(527 * 4 / 100) is Math.Round(21.08), which is 21. Both
                            // sign factors here are the negatives of EnCodePwd's, so their product
                            // equals the encoder's sign, and subtracting it undoes the shift. "vM"
                            // gives 118 - 21 = 97 'a' and 77 + 21 = 98 'b'. Out-of-range codes
                            // throw in Convert.ToByte and return "".
                            i1 = Convert.ToByte(Microsoft.VisualBasic.Strings.Asc(Microsoft.VisualBasic.Strings.Mid(mPwd, i, 1))
                                - Math.Round(Convert.ToDouble(527) * 4d / 100d) * (((i / 2d) == (int)(i / 2d)) ? 1 : -1)
                                * ((((Microsoft.VisualBasic.Strings.Len(mPwd)) / 2d) == (int)((Microsoft.VisualBasic.Strings.Len(mPwd)) / 2d)) ? -1 : 1));
                            txtRet += Microsoft.VisualBasic.Strings.Chr(i1);
                            i++;
                        }
                    }
                }
                else
                {
                    txtRet = mPwd;
                }
                return txtRet;
            }
            catch (Exception)
            {
                return "";
            }
        }
        #endregion

        /// <summary>
        /// This method used for get the Ethernet address of server 
        /// and returns the value
        /// </summary>
        /// <returns></returns>
        public static string GetServersIPv4Address()
        {
            try
            {
                // Returns the first IPv4 address in the order DNS lists them for this host, so on
                // a machine with several adapters the choice depends on that order. If there is no
                // IPv4 address or the lookup fails, the result is "".
                System.Net.IPHostEntry HostEntry = Dns.GetHostEntry((Dns.GetHostName()));
                foreach (IPAddress IPAddress in HostEntry.AddressList)
                {


                    // InterNetwork means IPv4, so IPv6 entries are skipped.
                    if (IPAddress.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                    {
                        return IPAddress.ToString();
                    }
                }
                return "";
            }
            catch (Exception)
            {
                return "";
            }
        }

    }

    public class SpineCountryCode
    {
        /// <summary>
        /// The codes are plain digit strings, and GetCountryName matches them exactly.
        /// </summary>
        public const string Philippines = "63";
        public const string UAE = "971";
        public const string Qatar = "974";
        public const string Saudi_Arabia = "966";
        public const string Bahrain = "973";
        public const string Oman = "968";

        public static string GetCountryName(string countryCode)
        {
            // An exact ordinal string match with no trimming or prefix handling, so " 63" or "+63"
            // return "" like any unknown code.
            if (Philippines == countryCode)
            {
                return "Philippines";
            }
            else if (UAE == countryCode)
            {
                return "UAE";
            }
            else if (Qatar == countryCode)
            {
                return "Qatar";
            }
            else if (Saudi_Arabia == countryCode)
            {
                return "Saudi Arabia";
            }
            else if (Bahrain == countryCode)
            {
                return "Bahrain";
            }
            else if (Oman == countryCode)
            {
                return "Oman";
            }
            else
                return "";
        }
    }

    public class SpineEmail
    {
        public string host { get; set; } = "";
        public int port { get; set; } = 25;
        public bool enableSsl { get; set; } = false;
        public string userName { get; set; } = "";
        public string password { get; set; } = "";

        /// <summary>
        /// Created by a constructor and reused by every send method.
        /// </summary>
        private SmtpClient objSmtpClient = null;

        /// <summary>
        /// the constructor for email API 
        /// </summary>
        public SpineEmail()
        {
            // A parameterless SmtpClient takes its host, port and credentials from the
            // application's mail settings configuration when present.
            objSmtpClient = new SmtpClient();
        }

        /// <summary>
        /// the constructor for email API 
        /// </summary>
        /// <param name="host">SMTP host name ex: smtp.yourhost.com</param>
        /// <param name="port">SMTP port number, ex: 25</param>
        /// <param name="userName">Username for SMTP authentication</param>
        /// <param name="password">Password for SMTP authentication</param>
        /// <param name="enableSsl">Is server requires SSL? </param>
        public SpineEmail(string host, int port, string userName, string password, bool enableSsl)
        {
            objSmtpClient = new SmtpClient(host, port);

            objSmtpClient.EnableSsl = enableSsl;
            // Credentials are always set here, even when the strings are empty. The async
            // SendEmail reads the user name back from them for the sender's display name.
            objSmtpClient.Credentials = new NetworkCredential(userName, password);

        }

        /// <summary>
        /// To send the E-Mail
        /// </summary>
        /// <param name="fromEmail"></param>
        /// <param name="toEmail"></param>
        /// <param name="body"></param>
        /// <param name="bodyIsHtml"></param>
        /// <returns></returns>
        public async Task<bool> SendEmail(string fromEmail, string toEmail, string subject, string body, bool bodyIsHtml)
        {
            // Delegates to the full overload with no BCC, CC or attachments.
            var ret = await SendEmail(fromEmail, toEmail, subject, body, bodyIsHtml, null, null, null);
            return ret;
        }

        /// <summary>
        /// To send the E-Mail With Selected File Attachment
        /// </summary>
        /// <param name="fromEmail"></param>
        /// <param name="toEmail"></param>
        /// <param name="subject"></param>
        /// <param name="body"></param>
        /// <param name="bodyIsHtml"></param>
        /// <param name="files"></param>
        /// <returns></returns>
        public async Task<bool> SendEmail(string fromEmail, string toEmail, string subject, string body, bool bodyIsHtml, AttachmentCollection files)
        {
            // Delegates to the full overload with attachments but no BCC or CC.
            var ret = await SendEmail(fromEmail, toEmail, subject, body, bodyIsHtml, null, null, files);
            return ret;
        }

        /// <summary>
        /// To send the E-Mail With Selected File Attachment
        /// </summary>
        /// <param name="fromEmail"></param>
        /// <param name="toEmail"></param>
        /// <param name="subject"></param>
        /// <param name="body"></param>
        /// <param name="bodyIsHtml"></param>
        /// <param name="bccEmailList"></param>
        /// <param name="ccEmailList"></param>
        /// <param name="files"></param>
        /// <returns></returns>
        public async Task<bool> SendEmail(string fromEmail, string toEmail, string subject, string body, bool bodyIsHtml, System.Collections.Generic.List<string> bccEmailList, System.Collections.Generic.List<string> ccEmailList, AttachmentCollection files)
        {
            try
            {
                System.Net.Mail.MailAddressCollection tolist = new System.Net.Mail.MailAddressCollection();

                tolist.Add(new System.Net.Mail.MailAddress(toEmail));

                //MailAddress(from, to) MailMessage(from, to)

                System.Net.Mail.MailMessage msg = new System.Net.Mail.MailMessage(new System.Net.Mail.MailAddress(fromEmail, (objSmtpClient.Credentials as System.Net.NetworkCredential)?.UserName), new System.Net.Mail.MailAddress(toEmail));

                //'assign properties for mail such as body, subject etc
                msg.IsBodyHtml = bodyIsHtml;
                // The sender's display name set above is the NetworkCredential user name. There is
                // none when the client has no NetworkCredential, as with the parameterless
                // constructor. OnFailure asks the server for a delivery notice only when delivery
                // fails.
                msg.DeliveryNotificationOptions = System.Net.Mail.DeliveryNotificationOptions.OnFailure;
                msg.Subject = subject;
                msg.Body = body;

                if (files != null)
                {
                    //'add files if any
                    foreach (System.Net.Mail.Attachment file in files)
                    {
                        // The Attachment objects themselves are added, so the caller's collection
                        // and this message share them.
                        msg.Attachments.Add(file);
                    }
                }

                if (bccEmailList != null)
                {
                    //'add bcc to mail
                    foreach (string item in bccEmailList)
                    {
                        // Each string is parsed as an address. An invalid one throws
                        // FormatException, which reaches the caller because the catch below
                        // rethrows.
                        msg.Bcc.Add(item);
                    }
                }

                if (ccEmailList != null)
                {
                    //'add cc mail id to mail 
                    foreach (string item in ccEmailList)
                    {
                        msg.CC.Add(item);
                    }
                }

                //'send the email 
                await objSmtpClient.SendMailAsync(msg);
                // Returns true only after SendMailAsync completes. Every failure surfaces as an
                // exception, so the method never returns false.
                return true;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// To Send the E-Mail
        /// </summary>
        /// <param name="fromEmail"></param>
        /// <param name="toEmail"></param>
        /// <param name="subject"></param>
        /// <param name="body"></param>
        /// <param name="bodyIsHtml"></param>
        /// <param name="bccEmailList"></param>
        /// <param name="ccEmailList"></param>
        /// <param name="files"></param>
        /// <returns>E-Mail sent succcessfully</returns>
        public bool SendEmailSync(string fromEmail, string toEmail, string subject, string body, bool bodyIsHtml, System.Collections.Generic.List<string> bccEmailList = null, System.Collections.Generic.List<string> ccEmailList = null, AttachmentCollection files = null)
        {
            try
            {
                System.Net.Mail.MailAddressCollection tolist = new System.Net.Mail.MailAddressCollection();

                tolist.Add(new System.Net.Mail.MailAddress(toEmail));

                //MailAddress(from, to) MailMessage(from, to)
                System.Net.Mail.MailMessage msg = new System.Net.Mail.MailMessage(new System.Net.Mail.MailAddress(fromEmail), new System.Net.Mail.MailAddress(toEmail));
                //'assign properties for mail such as body, subject etc
                msg.IsBodyHtml = bodyIsHtml;
                // Unlike the async overload, the From address here has no display name.
                msg.DeliveryNotificationOptions = System.Net.Mail.DeliveryNotificationOptions.OnFailure;
                msg.Subject = subject;
                msg.Body = body;

                if (files != null)
                {
                    //'add files if any
                    foreach (System.Net.Mail.Attachment file in files)
                    {
                        msg.Attachments.Add(file);
                    }
                }

                if (bccEmailList != null)
                {
                    //'add bcc to mail
                    foreach (string item in bccEmailList)
                    {
                        msg.Bcc.Add(item);
                    }
                }

                if (ccEmailList != null)
                {
                    //'add cc mail id to mail 
                    foreach (string item in ccEmailList)
                    {
                        msg.CC.Add(item);
                    }
                }

                //'send the email 
                objSmtpClient.Send(msg);
                // Send blocks until the SMTP exchange ends. Like the async version, this method
                // either returns true or throws.
                return true;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// To Send the E-Mail
        /// </summary>
        /// <param name="fromEmail"></param>
        /// <param name="toEmailList"></param>
        /// <param name="subject"></param>
        /// <param name="body"></param>
        /// <param name="bodyIsHtml"></param>
        /// <param name="bccEmailList"></param>
        /// <param name="ccEmailList"></param>
        /// <param name="files"></param>
        /// <returns>E-Mail sent succcessfully</returns>
        public bool SendEmailSync(string fromEmail, List<string> toEmailList, string subject, string body, bool bodyIsHtml, System.Collections.Generic.List<string> bccEmailList = null, System.Collections.Generic.List<string> ccEmailList = null, AttachmentCollection files = null)
        {
            try
            {
                System.Net.Mail.MailAddressCollection tolist = new System.Net.Mail.MailAddressCollection();

                // Recipients come only from toEmailList, CC and BCC. If all of them are null or
                // empty, SmtpClient.Send throws InvalidOperationException because there are no
                // recipients.
                System.Net.Mail.MailMessage msg = new System.Net.Mail.MailMessage { From = new MailAddress(fromEmail), Subject = subject, Body = body, IsBodyHtml = bodyIsHtml, DeliveryNotificationOptions = System.Net.Mail.DeliveryNotificationOptions.OnFailure };

                if (!(toEmailList == null))
                {
                    foreach (string i in toEmailList)
                    {
                        // MailAddressCollection.Add(string) accepts a comma-separated list, so one
                        // entry may add several recipients.
                        msg.To.Add(i);
                    }
                }
                if (!(files == null))
                {
                    foreach (System.Net.Mail.Attachment file in files)
                    {
                        msg.Attachments.Add(file);
                    }
                }
                if (!(bccEmailList == null))
                {
                    foreach (string item in bccEmailList)
                    {
                        msg.Bcc.Add(item);
                    }
                }
                if (!(ccEmailList == null))
                {
                    foreach (string item in ccEmailList)
                    {
                        msg.CC.Add(item);
                    }
                }
                objSmtpClient.Send(msg);

                return true;
            }
            catch (Exception)
            {
                throw;
            }
        }

    }
    /// <summary>
    /// for handling exceptions log in exception file
    /// </summary>
    public class ExceptionHandler
    {
        /// <summary>
        /// all exception classification
        /// </summary>
        public enum ExceptionType
        {
            /// <summary>
            /// Only the member name is used: ExceptionLog writes expType as text, so
            /// ExceptionType.DAL is stored as "DAL". Values start at 1 and each following member
            /// adds one.
            /// </summary>
            DataAccess = 1,
            DataAccessLayer,
            BusinessLogic,
            UserInterface,
            ApplicationError,
            ApplicationException,
            BLL,
            BLLError,
            BLLException,
            BLLException_,
            BOException,
            BOL,
            BUSINESS_ERROR,
            ExceptionHandler,
            ExceptionTypeApplication,
            Business,
            BusinessError,
            BussinessLogicException,
            CUSTOM,
            CUSTOM_ERROR,
            CommunicationError,
            Critical,
            CriticalStop,
            Custom,
            CustomException,
            DAL,
            DATABASE,
            DB,
            DBException,
            DB_EXCEPTION,
            Data,
            DataAccessException,
            DataBaseException,
            DataBaseSQL,
            DataErrorException,
            DataException,
            DataLayer,
            DataLayerException,
            Database,
            DatabaseErrors,
            DatabaseException,
            DependencyException,
            E0002,
            Error_Level_3,
            Type3,
            ERROR,
            EXCEPTION,
            Error,
            ErrorLog,
            ExErrorlog,
            Exception,
            ExceptionLog,
            ExceptionToFile,
            ExceptionWithExit,
            ExecutingModule,
            FATAL,
            FatalError,
            FileLog,
            FrameworkException,
            General,
            GeneralException,
            GenericException,
            HRPayMaster,
            Ignore,
            InnerException,
            Job,
            LOG_FILE,
            Local,
            Log,
            LogException,
            LogToFileAndStop,
            LogType__Error,
            Logical_Exception,
            MINOR,
            Major,
            MethodException,
            Minor,
            NONQUERY,
            NonFatalException,
            OPEN_SAVE_PAGE_EXCEPTION,
            OpError,
            SQLException,
            Serious,
            Serious_sql,
            SpineError,
            SpineSystemException,
            SpineUserException,
            SpineWarning,
            SpinpayLog,
            Sql,
            StandardErrorMsg,
            Static,
            System,
            SystemException,
            System_Error,
            Technical,
            TechnicalException,
            Technical_Exception,
            UI,
            Unhandled,
            User,
            Warning,
            WebException,
            eExceptionHandler_general
        }

        /// <summary>
        /// log exception in file with full details
        /// </summary>
        /// <param name="userMsg">message to user</param>
        /// <param name="ex">root exception</param>
        /// <param name="myType">class driving the exception</param>
        /// <param name="expType">type of the exception</param>
        public static void ExceptionLog(string userMsg, Exception ex, Type myType, ExceptionType expType = ExceptionType.Error)
        {
            try
            {
                // Uses one file per day, named from the current date as ddMMyyyy with an .err
                // extension under ~/ErrorInfo/ in the site root. HttpContext.Current must exist;
                // otherwise the NullReferenceException is swallowed by the empty catch and nothing
                // is logged.
                string pathLogFile = HttpContext.Current.Server.MapPath("~/ErrorInfo/" + string.Format("{0:ddMMyyyy}", DateTime.Now) + ".err");
                if (!Directory.Exists(HttpContext.Current.Server.MapPath("~/ErrorInfo/")))
                {
                    // CreateDirectory runs only when the folder is missing, and it also creates
                    // any missing parent folders.
                    Directory.CreateDirectory(HttpContext.Current.Server.MapPath("~/ErrorInfo/"));
                }

                // The first entry of the day creates the XML document with a log root. Later
                // entries load the whole file, append a logEntry under the root and save it back,
                // so both branches must write the same child elements in the same order.
                if (!File.Exists(pathLogFile))
                {
                    XmlTextWriter xtw = new XmlTextWriter(pathLogFile, null);
                    xtw.Formatting = Formatting.Indented;

                    // A null encoding makes XmlTextWriter write UTF-8, and false writes
                    // standalone="no" in the declaration.
                    xtw.WriteStartDocument(false);
                    //root
                    xtw.WriteStartElement("log");

                    xtw.WriteStartElement("logEntry");
                    xtw.WriteElementString("UserMsg", Convert.ToString(userMsg ?? ""));
                    xtw.WriteElementString("UserCode", "");
                    // UserHostAddress is the client address as the server sees it. UserCode is
                    // always written empty.
                    xtw.WriteElementString("IP", Convert.ToString(HttpContext.Current.Request.UserHostAddress ?? ""));
                    xtw.WriteElementString("Type", Convert.ToString(Convert.ToString(myType?.FullName ?? "")));
                    xtw.WriteElementString("ExceptionType", Convert.ToString(expType + ""));
                    // exMsg, exSource and exStackTrace appear only when an exception is passed.
                    if (ex != null)
                    {
                        xtw.WriteElementString("exMsg", Convert.ToString(ex.Message ?? ""));
                        xtw.WriteElementString("exSource", Convert.ToString(ex.Source ?? ""));
                        xtw.WriteElementString("exStackTrace", Convert.ToString(ex.StackTrace ?? ""));
                    }
                    xtw.WriteElementString("Date", string.Format("{0:dd-MMM-yyyy}", DateTime.Now));
                    // hh is a 12-hour clock, so tt (AM/PM) is needed to tell morning entries from
                    // evening ones.
                    xtw.WriteElementString("Time", string.Format("{0:hh:mm tt}", DateTime.Now));
                    //closing logEntry
                    xtw.WriteEndElement();

                    // Closes the log root. The loading branch later appends new entries inside it.
                    xtw.WriteEndElement();

                    xtw.WriteEndDocument();

                    xtw.Flush();
                    xtw.Close();
                }
                else
                {
                    XmlDocument doc = new XmlDocument();
                    // If the existing file is not well-formed XML, Load throws and the empty catch
                    // swallows the error. No further entries are then added to that day's file.
                    doc.Load(pathLogFile);

                    // Created with an empty namespace so that it matches the unqualified elements
                    // written by the first branch.
                    XmlNode newEntry = doc.CreateNode(XmlNodeType.Element, "logEntry", "");
                    XmlElement userMsgEle = doc.CreateElement("UserMsg");
                    userMsgEle.InnerText = Convert.ToString(userMsg ?? "");
                    XmlElement userCodeEle = doc.CreateElement("UserCode");
                    userCodeEle.InnerText = "";
                    XmlElement ipEle = doc.CreateElement("IP");
                    ipEle.InnerText = Convert.ToString(HttpContext.Current.Request.UserHostAddress ?? "");
                    XmlElement typeEle = doc.CreateElement("Type");
                    typeEle.InnerText = Convert.ToString(Convert.ToString(myType?.FullName ?? ""));
                    XmlElement exTypeEle = doc.CreateElement("ExceptionType");
                    exTypeEle.InnerText = Convert.ToString(expType + "");

                    newEntry.AppendChild(userMsgEle);
                    newEntry.AppendChild(userCodeEle);
                    newEntry.AppendChild(ipEle);
                    newEntry.AppendChild(typeEle);
                    newEntry.AppendChild(exTypeEle);

                    if (ex != null)
                    {
                        XmlElement exMsgEle = doc.CreateElement("exMsg");
                        exMsgEle.InnerText = Convert.ToString(ex.Message ?? "");
                        XmlElement exSourceEle = doc.CreateElement("exSource");
                        exSourceEle.InnerText = Convert.ToString(ex.Source ?? "");
                        XmlElement exStackTrace = doc.CreateElement("exStackTrace");
                        exStackTrace.InnerText = Convert.ToString(ex.StackTrace ?? "");

                        newEntry.AppendChild(exMsgEle);
                        newEntry.AppendChild(exSourceEle);
                        newEntry.AppendChild(exStackTrace);
                    }
                    XmlElement dateEle = doc.CreateElement("Date");
                    dateEle.InnerText = string.Format("{0:dd-MMM-yyyy}", DateTime.Now);
                    XmlElement timeEle = doc.CreateElement("Time");
                    timeEle.InnerText = string.Format("{0:hh:mm tt}", DateTime.Now);

                    newEntry.AppendChild(dateEle);
                    newEntry.AppendChild(timeEle);

                    // DocumentElement is the log root, so new entries go after the existing ones.
                    doc.DocumentElement.AppendChild(newEntry);

                    // Save rewrites the whole file each time, so the cost grows with the number of
                    // entries that day.
                    doc.Save(pathLogFile);
                }
            }
            catch { }
        }

        /// <summary>
        /// Appends sMessage as one line to sFilePath + sFileName + "_error.txt", creating the
        /// directory if needed. The parts are concatenated, so sFilePath needs a trailing
        /// separator: "logs/" with "job" writes logs/job_error.txt, while "logs" would write
        /// logsjob_error.txt beside the new folder. Exceptions are not caught.
        /// </summary>
        public static void LogErrorInFile(string sFilePath, string sFileName, string sMessage)
        {
            sFileName += "_error.txt";
            if (!Directory.Exists(sFilePath)) Directory.CreateDirectory(sFilePath);
            using (System.IO.StreamWriter w = new System.IO.StreamWriter(sFilePath + sFileName, true))
            {
                w.WriteLine(sMessage);
            }
        }
        /// <summary>
        /// Follows the same file rules as LogErrorInFile with a _log.txt suffix. Each line starts
        /// with a 12-hour timestamp in the form dd-MM-yyyy hh:mm:ss AM/PM, then " : " and the
        /// message.
        /// </summary>
        public static void ProcessLogInFile(string sFilePath, string sFileName, string sMessage)
        {
            sFileName += "_log.txt";
            if (!Directory.Exists(sFilePath)) Directory.CreateDirectory(sFilePath);
            using (System.IO.StreamWriter w = new System.IO.StreamWriter(sFilePath + sFileName, true))
            {
                w.WriteLine(DateTime.Now.ToString("dd-MM-yyyy hh:mm:ss tt") + " : " + sMessage);
            }
        }
    }


}
