// Stand-in for the FarPoint Spread grid control's MVC part (FarPoint.Mvc.Spread), which cannot be
// had here. It keeps only the members this application calls: the MVC spread and the attributes
// on action parameters and methods. [MvcSpread] binds a spread parameter: a GET gets a new spread;
// a POST gets the spread this session last handed to the same controller under that name, with
// the cells edited in its rendered table (inputs "<name>$<row>$<column>") taken back. The spread
// is also put in ViewData[name] for the view.
using System;
using System.Web.Mvc;

namespace FarPoint.Mvc.Spread
{
    public class FpSpread : FarPoint.Web.Spread.FpSpread
    {
    }

    [AttributeUsage(AttributeTargets.Parameter)]
    public class MvcSpreadAttribute : CustomModelBinderAttribute, IModelBinder
    {
        public MvcSpreadAttribute()
        {
        }

        public MvcSpreadAttribute(bool keepState)
        {
        }

        public override IModelBinder GetBinder()
        {
            return this;
        }

        public object BindModel(ControllerContext controllerContext, ModelBindingContext bindingContext)
        {
            string name = bindingContext.ModelName;
            System.Web.HttpContextBase http = controllerContext.HttpContext;
            string key = "FarPoint.Mvc.Spread:" + controllerContext.RouteData.Values["controller"] + ":" + name;
            bool post = string.Equals(http.Request.HttpMethod, "POST", StringComparison.OrdinalIgnoreCase);

            FpSpread spread = post && http.Session != null ? http.Session[key] as FpSpread : null;
            if (spread == null) spread = new FpSpread();
            spread.ID = name;
            if (post) spread.ActiveSheetView.ApplyPosted(name, http.Request.Form);

            if (http.Session != null) http.Session[key] = spread;
            controllerContext.Controller.ViewData[name] = spread;
            return spread;
        }
    }

    /// <summary>Names the spread event a controller method handles; the method itself is called by the application.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class MvcSpreadEventAttribute : Attribute
    {
        public MvcSpreadEventAttribute(string eventName, string spreadId)
        {
        }
    }
}
