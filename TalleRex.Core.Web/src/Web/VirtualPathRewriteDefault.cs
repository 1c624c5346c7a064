/*
 * HTTP module that lets virtual files behave like physical ones. During AuthenticateRequest it
 * rewrites a request to the folder's Default.aspx, or a request for the application root to the
 * ServerInfo page, unless the folder holds an index.html. During PostResolveRequestCache it sends
 * a request whose path exists in the virtual path provider to the static handler when no handler
 * was assigned.
 */
using System;
using System.Web;
using System.Web.Hosting;
using System.Web.UI;
using TalleRex.Extensions;
using Microsoft.Web.Infrastructure.DynamicModuleHelper;
using TalleRex;
using TalleRex.Core;

namespace TalleRex.Core.Web
{
    public class VirtualPathRewriteDefault : IHttpModule
    {

      public void RewriteDefault(object sender, EventArgs e)
      {
        if ( Server.IsWebDav )
          return;
        var context = ((HttpApplication)sender).Context;
        // This runs for every request; for a page such as "/x/a.aspx" it probes
        // "/x/a.aspx/Default.aspx", which normally does not exist, so nothing is rewritten.
        var dir = Paths.RemoveSlash(context.Request.CurrentExecutionFilePath) ?? "";
        if ( IsStatic(dir) )
          return;
        string defaultPath = dir+"/Default.aspx";
        if ( HostingEnvironment.VirtualPathProvider.FileExists(defaultPath) ) {
          context.RewritePath(dir+"/Default.aspx", false);
        }
        // if invoked on the root file only then try to redirect to ServerInfo.aspx
        // if you try to invoke anything lower then do not auto redirect
        // file extension is ignored in CurrentExecutionFilePath
        else if ( context.Request.AppRelativeCurrentExecutionFilePath == "~/" ) {
          // If the UI assembly is not yet loaded, loading it raises AppDomain.AssemblyLoad, which
          // VirtualFiles.Init routes to LoadAssembly, so its embedded pages can be registered
          // before the existence check below.
          AssemblyLoader.Load("TalleRex.Core.Web.UI", true);
          string infoPath = Paths.RemoveSlash(context.Request.ApplicationPath);
          if ( Runtime.IsMono )
            infoPath += "/ServerInfoMono.aspx";
          else 
            infoPath += "/UI/ServerInfo.aspx";
          if ( HostingEnvironment.VirtualPathProvider.FileExists(infoPath) )
            context.RewritePath(infoPath, false);
        }
      }

      private bool IsStatic(string dir)
      {
        string htmlPath = dir + "/index.html";
        return HostingEnvironment.VirtualPathProvider.FileExists(htmlPath);
      }

      public void MapStatic(object sender, EventArgs e)
      {
        HttpContext context = ((HttpApplication)sender).Context;
        string resourcePath;
        // Example: with application path "/tr" and app-relative path "~/js/a.js", resourcePath is
        // "/tr/js/a.js"; at the root it is "/js/a.js".
        if ( HostingEnvironment.ApplicationVirtualPath != "/" )
          resourcePath = HostingEnvironment.ApplicationVirtualPath + context.Request.AppRelativeCurrentExecutionFilePath.Substring(1); 
        else
          resourcePath = context.Request.AppRelativeCurrentExecutionFilePath.Substring(1); // remove '~'
        
        if ( !String.IsNullOrEmpty(resourcePath) ) {
          if ( HostingEnvironment.VirtualPathProvider.FileExists(resourcePath) ) {
            // Only requests without a handler are remapped, so a handler already assigned stays in
            // place.
            if ( !HandlerUtils.HasHandler(context) ) {
              context.RemapHandler(HandlerUtils.GetStaticHandler());
            }
          }
        }
      }

      #region IHttpModule
      public void Init(HttpApplication context)
      {
        context.AuthenticateRequest += new EventHandler(RewriteDefault);
        context.PostResolveRequestCache += new EventHandler(MapStatic);
      }

      public void Dispose()
      {
      }
      #endregion 
    }
}
