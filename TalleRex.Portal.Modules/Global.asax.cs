using System;
using System.Web;
using System.Linq;
using System.Web.Http;
using System.Web.Http.WebHost;
using System.Web.Routing;
using System.Web.SessionState;

namespace TalleRex.Portal
{
    /// <summary>
    /// The portal's web application: the pages are Default.aspx (DefaultPage), the portal's Web API 2 controllers
    /// (TalleRex.WebPortal) answer by their attribute routes, else by api/{controller}/{id} or api/{controller}/{action}, with the session.
    /// </summary>
    public class Global : HttpApplication
    {
        protected void Application_Start(object sender, EventArgs e)
        {
            GlobalConfiguration.Configure(config =>
            {
                config.MapHttpAttributeRoutes();
                // Controllers answering by verb (Get, Post): api/X?query and api/X/5; the others by api/X/Action.
                config.Routes.MapHttpRoute("VerbApi", "api/{controller}/{id}", new { id = RouteParameter.Optional }, new { id = @"\d*" });
                config.Routes.MapHttpRoute("DefaultApi", "api/{controller}/{action}/{id}", new { id = RouteParameter.Optional });
            });
            // The controllers read the session of the pages (the grids' sort and paging, the mail templates): their
            // requests are handled by a handler that asks for it.
            foreach (var route in RouteTable.Routes.OfType<Route>().Where(r => r.RouteHandler is HttpControllerRouteHandler))
                route.RouteHandler = new SessionControllerRouteHandler();
        }

        private class SessionControllerRouteHandler : IRouteHandler
        {
            public IHttpHandler GetHttpHandler(RequestContext requestContext) => new SessionControllerHandler(requestContext.RouteData);
        }

        private class SessionControllerHandler : HttpControllerHandler, IRequiresSessionState
        {
            public SessionControllerHandler(RouteData routeData) : base(routeData)
            {
            }
        }
    }
}
