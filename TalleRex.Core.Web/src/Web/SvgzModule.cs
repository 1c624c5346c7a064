/*
 * An HTTP module that rewrites headers on svgz responses just before they are sent, so clients
 * inflate the body as gzip-encoded SVG. The static Init registers the module dynamically, and
 * ASP.NET then calls the instance Init, which subscribes AddSvgzHeaders to PreSendRequestHeaders.
 */
using Microsoft.Web.Infrastructure.DynamicModuleHelper;
using System.Web;

namespace TalleRex.Core.Web {
  /// <summary>
  /// Add svg+xml headers to svgz files.
  /// </summary>
  public class SvgzModule : IHttpModule {
    
    public void Dispose() {
    }
    
    public void Init(HttpApplication context) {
      context.PreSendRequestHeaders += new System.EventHandler(this.AddSvgzHeaders);
    }

    public void AddSvgzHeaders(object sender, System.EventArgs args) {
      var context = ((HttpApplication)sender).Context;

      // On Mono an application/octet-stream type also qualifies. The svgz extension test leaves
      // ordinary svg responses untouched, so only compressed files get the gzip Content-Encoding
      // header.
      if ((context.Response.ContentType.StartsWith("image/svg+xml") 
        || (Runtime.IsMono && context.Response.ContentType.StartsWith("application/octet-stream"))) && Paths.Extension(context.Request.AppRelativeCurrentExecutionFilePath) == "svgz") {
        context.Response.ContentType = "image/svg+xml";
        context.Response.Headers["Content-Encoding"] = "gzip";
      }
    }

    public static void Init() {
      DynamicModuleUtility.RegisterModule(typeof(SvgzModule));
    }
  }
}
