using System;
using System.Web.Mvc;
using SylaTec;

namespace AlreRex.Models
{
    /// <summary>
    /// Global filter: links and redirects carry ids encrypted with GlobalFunctions.SpineEncryptURL
    /// (e.g. RedirectToAction("Edit", new { Emp_code = SpineEncryptURL(...) })); before the action
    /// runs, each simple parameter read from the query string is replaced by its decrypted value.
    /// A value that does not decrypt is left as bound. Actions or controllers marked
    /// [SkipDecryptActionParam] are left alone.
    /// </summary>
    public class DecryptActionParam : ActionFilterAttribute
    {
        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            if (filterContext.ActionDescriptor.IsDefined(typeof(SkipDecryptActionParamAttribute), true)
                || filterContext.ActionDescriptor.ControllerDescriptor.IsDefined(typeof(SkipDecryptActionParamAttribute), true))
                return;

            foreach (ParameterDescriptor param in filterContext.ActionDescriptor.GetParameters())
            {
                string value = filterContext.HttpContext.Request.QueryString[param.ParameterName];
                Type type = Nullable.GetUnderlyingType(param.ParameterType) ?? param.ParameterType;
                if (value == null || (type != typeof(string) && !type.IsPrimitive))
                    continue;

                // a link that carries the cipher text unencoded (e.g. SuplimenDB's row links) gets each of
                // its '+' back from the query string as a space, which the cipher text never holds
                string plain = GlobalFunctions.SpineDecryptURL(value.Replace(' ', '+'));
                if (plain != string.Empty)
                    filterContext.ActionParameters[param.ParameterName] = Convert.ChangeType(plain, type);
            }
        }
    }
}
