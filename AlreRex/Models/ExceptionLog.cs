/*
 * Logs exceptions that escape MVC actions and replaces the failed result with a redirect chosen
 * from the route and the session state. A request whose session is gone, or lacks the per-session
 * identity key, is sent to the session-expired page, except the Login controller's Index action.
 * Other failures go to an error page that receives the day's error file name. The Login and
 * Upgrade controllers use the login area's log viewer instead.
 */
using System;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;

namespace AlreRex.Models
{
    /// <summary>
    /// Exception log filter
    /// </summary>
    public class ExceptionLog : ActionFilterAttribute, IExceptionFilter
    {
        /// <summary>
        /// On exception
        /// </summary>
        /// <param name="filterContext">Exception context object</param>
        public void OnException(ExceptionContext filterContext)
        {
            // If another filter already handled the exception, its result stays and nothing is
            // logged here.
            if (!filterContext.ExceptionHandled)
            {
                RouteData routeData = filterContext.RouteData;
                Exception exception = filterContext.Exception;
                bool bRedirectToHome = false;

                // Logging comes first, so the exception is recorded whichever redirect follows.
                SylaTec.ExceptionHandler.ExceptionLog("", exception, exception.GetType(), SylaTec.ExceptionHandler.ExceptionType.WebException);

                // Marking it handled makes MVC use the Result set below instead of rethrowing the
                // exception.
                filterContext.ExceptionHandled = true;

                //we should not redirect on session check pages for session null
                if (Convert.ToString(filterContext.RouteData.Values["Controller"] + "") == "Login" && Convert.ToString(filterContext.RouteData.Values["action"] + "") == "Index")
                {
                    // Route keys match regardless of case, but the value comparison is exact, so a
                    // controller value of "login" would not take this branch.
                    bRedirectToHome = false;
                }
                else
                {
                    if (HttpContext.Current.Session == null)
                    {
                        bRedirectToHome = true;
                    }
                    else
                    {
                        // The key joins a fixed prefix and the session ID, e.g. ID "abc" gives
                        // "SpineUserIdentityabc"; without that entry the user is treated as logged
                        // out.
                        if (HttpContext.Current.Session[string.Format("SpineUserIdentity{0}", HttpContext.Current.Session.SessionID)] == null)
                            bRedirectToHome = true;
                    }
                }

                if (bRedirectToHome)
                {
                    filterContext.Result = new RedirectToRouteResult(new RouteValueDictionary { 
                                                                        {"Controller", "Login"}, 
                                                                        {"Action", "SessionExpire"}, 
                                                                        {"area", "Home"} 
                                                                    });
                }
                else
                {
                    //if error occured in process of upgrade then we should redirect on login page with view log generated exception,
                    //so that we can identify actual exception while execution
                    if (Convert.ToString(filterContext.RouteData.Values["Controller"] + "") == "Login" || Convert.ToString(filterContext.RouteData.Values["Controller"] + "") == "Upgrade")
                    {
                        // The file name is the current date as day, month and four-digit year plus
                        // ".err", so day 7 of month 3 gives a name starting "0703".
                        filterContext.Result = new RedirectToRouteResult(new RouteValueDictionary { 
                                                                        {"controller", "Login"}, 
                                                                        {"action", "ShowErrorLog"}, 
                                                                        {"area", "Home"},
                                                                        {"filename", string.Format("{0:ddMMyyyy}", DateTime.Now) + ".err"}
                                                                    });
                    }
                    else
                    {
                        // Uses the same file name as the Login/Upgrade branch, but routes to the
                        // general error page.
                        filterContext.Result = new RedirectToRouteResult(new RouteValueDictionary { 
                                                                        {"controller", "Exception"}, 
                                                                        {"action", "Error"}, 
                                                                        {"area", "Home"},
                                                                        {"filename", string.Format("{0:ddMMyyyy}", DateTime.Now) + ".err"}
                                                                    });
                    }
                }
            }
        }
    }
}
