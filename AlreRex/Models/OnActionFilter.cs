using System;
using System.Web.Mvc;
using SylaTec;
using SpinePayCommon.BO;
using System.Web;
using System.Web.Routing;

namespace AlreRex.Models
{
    public class OnActionFilter : ActionFilterAttribute
    {
        public bool VisitLog { get; set; }

        public bool ValidateRequestType { get; set; }

        public string RequestPara1 { get; set; }
        
        public string[] RequestPara1Values { get; set; }

        public string RequestPara2 { get; set; }

        public string[] RequestPara2Values { get; set; }

        public string RequestPara3 { get; set; }

        public string[] RequestPara3Values { get; set; }

        protected DateTime start_time;

        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            // Start time is kept in a field of the attribute, so it is shared by every request
            // that uses this filter instance.
            start_time = DateTime.Now;

            // With ValidateRequestType off, no query-string checks run and the action always
            // proceeds.
            if (ValidateRequestType)
            {
                bool bValidRequest = false;

                //if request paramenter 1 is not empty and provided in request as well 
                if (RequestPara1 != string.Empty)
                {
                    // A parameter missing from the query string is skipped, so it can neither pass
                    // nor fail the request.
                    if (HttpContext.Current.Request.QueryString[RequestPara1] != null && RequestPara1Values != null)
                    {
                        IsRequestValid(RequestPara1, RequestPara1Values, ref bValidRequest);

                        // Once one parameter fails after being checked, the later ones are not
                        // checked.
                        if (!bValidRequest)
                            goto Finish;
                    }
                }

                //if request paramenter 2 is not empty and provided in request as well 
                if (RequestPara2 != string.Empty)
                {
                    if (HttpContext.Current.Request.QueryString[RequestPara2] != null && RequestPara2Values != null)
                    {
                        bValidRequest = false;
                        IsRequestValid(RequestPara2, RequestPara2Values, ref bValidRequest);

                        if (!bValidRequest)
                            goto Finish;
                    }
                }

                //if request paramenter 3 is not empty and provided in request as well 
                if (RequestPara3 != string.Empty)
                {
                    if (HttpContext.Current.Request.QueryString[RequestPara3] != null && RequestPara3Values != null)
                    {
                        bValidRequest = false;
                        IsRequestValid(RequestPara3, RequestPara3Values, ref bValidRequest);

                        if (!bValidRequest)
                            goto Finish;
                    }
                }

            // If no configured parameter was present, bValidRequest stays false and the request is
            // redirected.
            Finish:

                //if not valid then redirect on 'Invalid Request Page'
                if (!bValidRequest)
                {
                    filterContext.Result = new RedirectToRouteResult(new RouteValueDictionary { {"controller", "Login"}, 
                                                                        { "action", "InvalidRequest"}, 
                                                                        { "area", "Home"}});
                }
            }
        }

        private void IsRequestValid(string RequestPara, string[] RequestParaValues, ref bool isRequestValid)
        {
            foreach (var item in RequestParaValues)
            {
                // Each entry is "value" or "value|menuId|action"; e.g. "register|45|0" passes only
                // if the query value is "register" and the user may do action 0 on menu 45.
                string[] arrValues = item.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                string requestValue  = string.Empty;
                int menuID = 0;
                int userAction = 0;

                //if request value is 'register' then check user action rights on sender profil insert(menu id = 45 using this function),
                //if request value is 'empRegister' then check user action rights on emp profil insert(menu id = 44 using this function),
                //if request value is not any of them then check user action rights on employee profil insert(menu id = 34 using this function)
                if (arrValues != null)
                {
                    if (arrValues.Length == 3)
                    {
                        requestValue = arrValues[0];
                        // Val takes the leading number and gives 0 for non-numeric text, so a bad
                        // id checks menu 0.
                        menuID = Convert.ToInt32(Microsoft.VisualBasic.Conversion.Val(arrValues[1] + ""));
                        userAction = Convert.ToInt32(Microsoft.VisualBasic.Conversion.Val(arrValues[2] + ""));

                        if (Convert.ToString(HttpContext.Current.Request.QueryString[RequestPara] + "").Trim() == requestValue)
                        {
                            // The flag is overwritten, so a later matching entry can turn an
                            // earlier true into false, but the loop stops at the first true.
                            isRequestValid = MenuAccessFilter.CheckUserHasAccess(menuID, (UserAction)userAction);
                        }
                        else
                        {
                            // Entries whose value does not match are skipped without changing the
                            // result.
                            continue;
                        }
                    }
                    else if (arrValues.Length == 1)
                    {
                        requestValue = arrValues[0];
                        // A single-value entry passes on an exact match after trimming, with no
                        // rights check.
                        if (Convert.ToString(HttpContext.Current.Request.QueryString[RequestPara] + "").Trim() == requestValue)
                        {
                            isRequestValid = true;
                        }
                    }

                    if (isRequestValid)
                        break;
                }
            }
        }

        public override void OnResultExecuted(ResultExecutedContext filterContext)
        {
            RouteData d = filterContext.RouteData;
            // Duration is computed from the shared start time but not stored or logged.
            TimeSpan duration = DateTime.Now - start_time;
            string controllerName = Convert.ToString(d.Values["controller"]);
            string actionName = Convert.ToString(d.Values["action"]);
            DateTime started_at = DateTime.Now;
        }
    }
}
