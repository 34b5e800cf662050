using System;
using System.Collections;
using System.Linq;
using System.Web.Mvc;
using System.Web.Routing;

namespace AlreRex.Models
{
    /// <summary>
    /// Checks that the records a delete names were among those listed to the user: each item of
    /// the action parameter must be found in the list kept in the session under the parameter's
    /// name (items of that list may be hash tables, compared on the given field). With no list
    /// kept, there is nothing to check against.
    /// </summary>
    public class ValidateDeleteSess : ActionFilterAttribute
    {
        public enum ListBoType
        {
            _Int,
            _HashTable
        }

        private string _ParamName;
        private string _FieldName;
        private ListBoType _ParamType;
        private ListBoType _SessionType;

        public ValidateDeleteSess(string pParamName, string pFieldName, ListBoType pParamType, ListBoType pSessionType)
        {
            _ParamName = pParamName;
            _FieldName = pFieldName;
            _ParamType = pParamType;
            _SessionType = pSessionType;
        }

        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            IEnumerable lstSession = filterContext.HttpContext.Session[_ParamName] as IEnumerable;
            IEnumerable lstPosted = filterContext.ActionParameters.ContainsKey(_ParamName) ? filterContext.ActionParameters[_ParamName] as IEnumerable : null;
            if (lstSession == null || lstPosted == null)
                return;

            var lstAllowed = lstSession.Cast<object>().Select(x => Value(_SessionType == ListBoType._HashTable ? ((Hashtable)x)[_FieldName] : x, _ParamType)).ToList();
            foreach (var item in lstPosted)
            {
                if (!lstAllowed.Contains(Value(item, _ParamType)))
                {
                    filterContext.Result = new RedirectToRouteResult(new RouteValueDictionary { { "controller", "Login" }, { "action", "InvalidRequest" }, { "area", "Home" } });
                    return;
                }
            }
        }

        private static string Value(object value, ListBoType type)
        {
            return type == ListBoType._Int ? Convert.ToInt32(value).ToString() : Convert.ToString(value);
        }
    }
}
