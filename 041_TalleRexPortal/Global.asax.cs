using System;
using System.Web;
using System.Web.Http;

namespace TalleRex.Portal
{
    /// <summary>
    /// The portal's web application: the pages are Default.aspx (DefaultPage), the portal's Web API 2 controllers
    /// (TalleRex.WebPortal) answer by their attribute routes, else by api/{controller}/{action}.
    /// </summary>
    public class Global : HttpApplication
    {
        protected void Application_Start(object sender, EventArgs e)
        {
            GlobalConfiguration.Configure(config =>
            {
                config.MapHttpAttributeRoutes();
                config.Routes.MapHttpRoute("DefaultApi", "api/{controller}/{action}/{id}", new { id = RouteParameter.Optional });
            });
        }
    }
}
