using System.Collections.Generic;
using System.Web.Mvc;
using System.Web.Routing;

namespace AlreRex.Models
{
    /// <summary>
    /// Checks a post against the values StoreFieldsSess kept when the record was opened: a posted
    /// field that differs sends the user to the given action (controller and area default to the
    /// current ones) instead of saving.
    /// </summary>
    public class ValidateFieldsSessAttribute : ActionFilterAttribute
    {
        private string _Action;
        private string _Controller;
        private string _Area;

        public ValidateFieldsSessAttribute(string pAction, string pController = "", string pArea = "")
        {
            _Action = pAction;
            _Controller = pController;
            _Area = pArea;
        }

        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            var values = filterContext.HttpContext.Session[StoreFieldsSessAttribute.SessionKey + filterContext.ActionDescriptor.ControllerDescriptor.ControllerName] as Dictionary<string, string>;
            if (values == null)
                return;

            foreach (ValidateFields item in ValidateFields.SessFields(filterContext.Controller))
            {
                string posted = filterContext.HttpContext.Request.Form[item.FormName];
                if (item.IsSessCheckReq && posted != null && values.ContainsKey(item.FormName) && item.ToSessValue(posted) != values[item.FormName])
                {
                    RouteValueDictionary route = new RouteValueDictionary { { "action", _Action } };
                    if (!string.IsNullOrEmpty(_Controller))
                        route["controller"] = _Controller;
                    if (!string.IsNullOrEmpty(_Area))
                        route["area"] = _Area;
                    filterContext.Result = new RedirectToRouteResult(route);
                    return;
                }
            }
        }
    }
}
