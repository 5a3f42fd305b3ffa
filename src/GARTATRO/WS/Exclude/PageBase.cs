using System;
using System.Reflection;
using System.Web.UI;
using GARTATRO.Exceptions;

namespace GARTATRO.WS.Exclude
{
    /// <summary>
    /// An actions page: Request["action"] names one of the page's methods. Asked without a post of the
    /// page's own form, the page's "Load" + action method (where it has one) fills the form the markup
    /// renders; otherwise the action's method runs and its JsReturnObject is written as JSON, with a
    /// failure's message in Emsg.
    /// </summary>
    public class PageBase : Page
    {
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            GARTATRO.User.Current();
            General.CheckWebsiteAccess();

            string action = Request["action"];
            if (string.IsNullOrEmpty(action))
                return;

            MethodInfo loader = IsPostBack ? null : FindMethod("Load" + action);
            if (loader != null)
            {
                loader.Invoke(this, null);
                return;
            }

            MethodInfo method = FindMethod(action);
            if (method == null || method.ReturnType != typeof(JsReturnObject))
                return;

            JsReturnObject result;
            try
            {
                result = (JsReturnObject)method.Invoke(this, null);
            }
            catch (TargetInvocationException tie)
            {
                Exception ex = tie.InnerException ?? tie;
                if (ex.GetType() != typeof(CustomException))
                {
                    ErrorLogging.LogToFile(ex);
                }
                result = new JsReturnObject { Error = true, Emsg = ex.Message };
            }
            Response.ContentType = "application/json";
            Response.Write(result.GetJson());
        }

        private MethodInfo FindMethod(string name)
        {
            for (Type type = GetType(); type != null && type != typeof(PageBase); type = type.BaseType)
            {
                MethodInfo method = type.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly | BindingFlags.IgnoreCase, null, Type.EmptyTypes, null);
                if (method != null)
                    return method;
            }
            return null;
        }
    }
}
