/*
 * Fetches one month's attendance for a batch from an external HTTP API and saves it into each
 * employee's salary record for that month. UploadAttendanceFromAPI builds a GET request from the
 * stored API configuration, taking Basic credentials from the URL when present. Each record
 * returned is matched by employee code against the batch's salary-structure rows. Its figures are
 * read by position, and a correction value is derived from the month's total days before the
 * record is saved. Any failure sets ErrorMsg and returns false.
 */
using Newtonsoft.Json;
using RestSharp;
using SylaTec;
using SpineDBHelper;
using SpinePayCommon.BLL;
using SpinePayCommon.BO;
using SpinePayCommon.BO.Helpers;
using SpinePayCommon.DAL;
using DraroTro.BLL;
using DraroTro.BO;
using DraroTro.BO.Salary;
using DaldeNix.DAL;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net;

namespace DaldeNix.BLL
{
    public partial class SalaryProcessManager
    {


        /// <summary>
        /// mnth_year is a combined month-year value that the SylaTec helpers split into month and
        /// year. objBatchMast supplies the batch whose employees are loaded. Returns true when the
        /// response is OK and every matched employee saves, including when the response holds no
        /// records.
        /// </summary>
        private bool UploadAttendanceFromAPI(int mnth_year, BatchMast objBatchMast)
        {
            try
            {

                #region RetriveAPIDetails
                APIConfig oAPIConfig = GetAPIDetailsForAttendance();
                AppSetUpManager oAppSetUpManager = new AppSetUpManager(objSpineUserIdentity);
                #endregion

                string username_password = string.Empty;
                // The URL is trimmed before the '@' test and the Uri parse, so surrounding spaces
                // cannot end up in the credentials or the host.
                oAPIConfig.URL = oAPIConfig.URL.Trim();
                if (oAPIConfig.URL.Contains("@"))
                {
                    username_password = oAPIConfig.URL.Substring(0, oAPIConfig.URL.IndexOf("@")).Replace("https://", "").Replace("http://", "");
                    oAPIConfig.URL = oAPIConfig.URL.Replace(username_password + "@", "");
                }
                Uri uri = new Uri(oAPIConfig.URL);
                // The client gets only the scheme, host and port. The path goes on the request along
                // with the query string built below.
                var client = new RestClient(uri.Scheme + "://" + uri.Authority);

                //Add parameters into Url using "&" sign and remove last "&" from url.
                string sqry = "";
                // Each configured name adds "name=value&". Month and Year hold parameter names,
                // whose values come from mnth_year instead of from the configuration.
                if (!string.IsNullOrEmpty(oAPIConfig.ParameterName1)) sqry += oAPIConfig.ParameterName1 + "=" + oAPIConfig.ParameterValue1 + "&";
                if (!string.IsNullOrEmpty(oAPIConfig.ParameterName2)) sqry += oAPIConfig.ParameterName2 + "=" + oAPIConfig.ParameterValue2 + "&";
                if (!string.IsNullOrEmpty(oAPIConfig.ParameterName3)) sqry += oAPIConfig.ParameterName3 + "=" + oAPIConfig.ParameterValue3 + "&";
                if (!string.IsNullOrEmpty(oAPIConfig.ParameterName4)) sqry += oAPIConfig.ParameterName4 + "=" + oAPIConfig.ParameterValue4 + "&";
                if (!string.IsNullOrEmpty(oAPIConfig.ParameterName5)) sqry += oAPIConfig.ParameterName5 + "=" + oAPIConfig.ParameterValue5 + "&";
                if (!string.IsNullOrEmpty(oAPIConfig.Month)) sqry += oAPIConfig.Month + "=" + SylaTec.CommonFunctions.GetMnthFromMnthYear(mnth_year) + "&";
                if (!string.IsNullOrEmpty(oAPIConfig.Year)) sqry += oAPIConfig.Year + "=" + SylaTec.CommonFunctions.GetYearFromMnthYear(mnth_year) + "&";
                // Removes the trailing '&'. At least one name must be configured; with none, sqry
                // is empty, Substring gets length -1 and throws, and the catch block returns
                // false.
                sqry = sqry.Substring(0, sqry.Length - 1);

                // LocalPath keeps the URL's path but drops any query of its own, so only the
                // parameters built above are sent.
                IRestRequest request = new RestRequest(uri.LocalPath + "?" + sqry, DataFormat.Json);

                if (!string.IsNullOrWhiteSpace(username_password))
                {
                    // Standard Basic scheme: the extracted text is ASCII-encoded, Base64-encoded
                    // and prefixed with "Basic ".
                    var authenticationBytes = System.Text.Encoding.ASCII.GetBytes(username_password);
                    var authHeaderValue = Convert.ToBase64String(authenticationBytes);
                    request.AddHeader("Authorization", "Basic " + authHeaderValue);
                }


                // execute the request
                IRestResponse response = client.Get(request);

                //Step 3. Check response and insert in table Accural attendance.
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    dynamic deserializedProduct = null;
                    // The boolean result is ignored; the null and Count checks below decide
                    // whether anything is processed.
                    SimpleJson.TryDeserializeObject(response.Content, out deserializedProduct);

                    // A one-element result is replaced by its only element, so a list wrapped in
                    // an outer array is iterated as the inner list.
                    if (deserializedProduct != null && deserializedProduct.Count == 1)
                        deserializedProduct = deserializedProduct[0];

                    // A null or empty result skips all saving, and the method still returns true.
                    if (deserializedProduct != null && deserializedProduct.Count > 0)
                    {
                        Dictionary<string, object> dr = null;
                        // These are declared once and overwritten for each record; values never
                        // carry over because every field is reassigned before use.
                        double day_present = 0, sk_leave = 0, priv_leave = 0, cas_leave = 0, compen_leave_accrued = 0, compen_leave_enjoy = 0, othleave = 0, wkly_off = 0, paid_holiday = 0, shift_3 = 0, shift_2 = 0, shift_1 = 0, leave_wo_pay = 0, day_absent = 0, ot_hours = 0;

                        SalaryMonthDB oSalaryMonthDB = new SalaryMonthDB(mCompanyCode);
                        SalaryStructureDB oSalaryStructureDB = new SalaryStructureDB(DraroTro.BO.Salary.SalaryStructure.SalaryPayType.A, objSpineUserIdentity);
                        // The batch rows supply emp_t_code for matching and emp_code for saving.
                        List<string> liststrings = new List<string>() { "empinfo.emp_code", "empinfo.emp_t_code", "RedProc", "hr_rate" };
                        // The month's tot_day becomes rscaldays, the ceiling for the day checks
                        // below.
                        DraroTro.BO.Salary.SalaryMonth sm = oSalaryMonthDB.GetItem(Convert.ToByte(SylaTec.CommonFunctions.GetMnthFromMnthYear(mnth_year)), SylaTec.CommonFunctions.GetYearFromMnthYear(mnth_year));
                        DataTable dt = oSalaryStructureDB.GetList(null, liststrings, mnth_year, objBatchMast.Batchid);
                        List<string> lstEmpCode = dt.AsEnumerable().Select(x => Convert.ToString(x["emp_t_code"])).ToList();

                        //Validation: validate total number of day to absent, leave, px, wo, present and calculate RedDayProc field if day count is greater than total day in a month for an employe.
                        double rscaldays = sm.tot_day;

                        #region FetchAttendanceData and process in SalaryMonth
                        foreach (var item in deserializedProduct)
                        {
                            // Splits the record's text form at commas, so fields are taken by
                            // position. Split(':')[1] takes the text between the first and second
                            // colon, so each record must list its fields in the order assumed
                            // here.
                            var itemValues = item.ToString().Split(',');

                            //Validation: Check emp_t_code exists in system
                            string emp_t_code = FormatJsonString(itemValues[0].Split(':')[1].ToString());
                            // Records whose code is not among the batch rows are skipped without
                            // error.
                            if ((from x in dt.AsEnumerable() where Convert.ToString(x["emp_t_code"]) == emp_t_code select x).Count() > 0)
                            {
                                // A fresh dictionary per employee keeps Add from throwing on keys
                                // already added for the previous employee.
                                dr = new Dictionary<string, object>();

                                day_present = Convert.ToDouble(FormatJsonString(itemValues[1].Split(':')[1]));
                                dr.Add("day_present", day_present);

                                sk_leave = Convert.ToDouble(FormatJsonString(itemValues[2].Split(':')[1]));
                                dr.Add("sk_leave", sk_leave);

                                priv_leave = Convert.ToDouble(FormatJsonString(itemValues[3].Split(':')[1]));
                                dr.Add("priv_leave", priv_leave);

                                cas_leave = Convert.ToDouble(FormatJsonString(itemValues[4].Split(':')[1]));
                                dr.Add("cas_leave", cas_leave);

                                compen_leave_accrued = Convert.ToDouble(FormatJsonString(itemValues[5].Split(':')[1]));
                                dr.Add("compen_leave_accrued", compen_leave_accrued);

                                compen_leave_enjoy = Convert.ToDouble(FormatJsonString(itemValues[6].Split(':')[1]));
                                dr.Add("compen_leave_enjoy", compen_leave_enjoy);

                                othleave = Convert.ToDouble(FormatJsonString(itemValues[7].Split(':')[1]));
                                dr.Add("OthLeave", othleave);

                                // wkly_off is read from position 9 and paid_holiday from position
                                // 8.
                                wkly_off = Convert.ToDouble(FormatJsonString(itemValues[9].Split(':')[1]));
                                dr.Add("wkly_off", wkly_off);

                                paid_holiday = Convert.ToDouble(FormatJsonString(itemValues[8].Split(':')[1]));
                                dr.Add("paid_holiday", paid_holiday);

                                // The remaining positions come from the class constants named in
                                // the brackets.
                                leave_wo_pay = Convert.ToDouble(FormatJsonString(itemValues[D_SK_LEAVE].Split(':')[1]));
                                dr.Add("leave_wo_pay", leave_wo_pay);

                                day_absent = Convert.ToDouble(FormatJsonString(itemValues[D_PRIV_LEAVE].Split(':')[1]));
                                dr.Add("day_absent", day_absent);

                                ot_hours = Convert.ToDouble(FormatJsonString(itemValues[D_CAS_LEAVE].Split(':')[1]));
                                dr.Add("ot_hours", ot_hours);

                                shift_1 = Convert.ToDouble(FormatJsonString(itemValues[D_COMP_LEAVE_ENJOY].Split(':')[1]));
                                dr.Add("shift_1", shift_1);

                                shift_2 = Convert.ToDouble(FormatJsonString(itemValues[D_COMP_LEAVE_ACCRUED].Split(':')[1]));
                                dr.Add("shift_2", shift_2);

                                shift_3 = Convert.ToDouble(FormatJsonString(itemValues[D_OTHLEAVE].Split(':')[1]));
                                dr.Add("shift_3", shift_3);

                                //Update RedDayProc if available as per calendar days only if Attendance data get loaded. 
                                double hr_rate = 0;
                                // The over-count is stored as a negative hr_rate. Example: 31 days
                                // with present 28, weekly off 4 and holiday 1 gives 33 > 31, so
                                // hr_rate = 31 − 33 = −2.
                                if (day_present + wkly_off + paid_holiday > rscaldays)
                                {
                                    hr_rate = rscaldays - (day_present + wkly_off + paid_holiday);
                                    dr.Add("hr_rate", hr_rate);
                                }
                                else
                                {
                                    // If neither condition holds, dr has no hr_rate key and that
                                    // field is not part of the save.
                                    if (day_present - rscaldays - wkly_off - paid_holiday - day_absent - leave_wo_pay > 0)
                                    {
                                        hr_rate = (day_present - rscaldays - wkly_off - paid_holiday - day_absent - leave_wo_pay) * -1;
                                        dr.Add("hr_rate", hr_rate);
                                    }
                                }

                                // A match is known to exist from the check above; with duplicate
                                // codes, the first row's emp_code is used.
                                int empcode = (from x in dt.AsEnumerable() where Convert.ToString(x["emp_t_code"]) == emp_t_code select Convert.ToInt32(x["emp_code"])).FirstOrDefault();

                                //Save all attendance fields from dictionary.
                                int retval = oSalaryStructureDB.Save(dr, mnth_year, empcode, "", 0, 0);
                                // The loop stops at the first negative result; employees saved
                                // earlier are not revisited here.
                                if (retval < 0)
                                {
                                    // The month-year is formatted with "MMM" for the message.
                                    ErrorMsg = "failed to execute for employee code: " + emp_t_code + " for Month-Year: " + SylaTec.CommonFunctions.GetMonthYearName(mnth_year, "MMM" ) + ".";
                                    return false;
                                }
                            }
                        }
                        #endregion
                    }
                }
                else
                {
                    // Any status other than 200 OK ends the run before any record is read.
                    ErrorMsg = "failed to execute attendance API.";
                    return false;
                }
            }
            catch (Exception ex)
            {
                // The exception is logged as a Job exception under the type whose name MYNAMESPACE
                // holds, and the caller gets a generic ErrorMsg.
                Type currenttype = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("failed to execute UploadAttendanceFromAPI.", ex, currenttype, ExceptionHandler.ExceptionType.Job);                
                ErrorMsg = "failed to execute Attendance from API subprocess.";
                return false;
            }
            // Reached when the response was OK and no save returned a negative value.
            return true;
        }
    }
}
