using System;
using System.Collections.Generic;
using System.Web.Mvc;

namespace AlreRex.Models
{
    /// <summary>
    /// After a record is opened, keeps in the session the values of its fields that the
    /// controller's lstSessFields marks IsSessCheckReq, so that ValidateFieldsSess can check that
    /// the form posted back leaves them as they were.
    /// </summary>
    public class StoreFieldsSessAttribute : ActionFilterAttribute
    {
        public const string SessionKey = "StoreFieldsSess";

        public override void OnActionExecuted(ActionExecutedContext filterContext)
        {
            object model = filterContext.Controller.ViewData.Model;
            if (model == null)
                return;

            Dictionary<string, string> values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (ValidateFields item in ValidateFields.SessFields(filterContext.Controller))
            {
                if (!item.IsSessCheckReq)
                    continue;
                object owner = string.IsNullOrEmpty(item.FieldParent) ? model : model.GetType().GetProperty(item.FieldParent)?.GetValue(model);
                var property = owner?.GetType().GetProperty(item.FieldName);
                if (property != null)
                    values[item.FormName] = item.ToSessValue(property.GetValue(owner));
            }
            filterContext.HttpContext.Session[SessionKey + filterContext.ActionDescriptor.ControllerDescriptor.ControllerName] = values;
        }
    }
}
