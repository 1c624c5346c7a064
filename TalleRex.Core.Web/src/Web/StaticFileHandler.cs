/*
 * Serves any request routed to this handler by removing the app-relative static.axd prefix, when
 * present, and passing the rest of the path to Files.Serve. The handler keeps no state, so ASP.NET
 * may reuse one instance across requests.
 */
using System.Web;

namespace TalleRex.Core.Web {
  public class StaticFileHandler : IHttpHandler {
    public bool IsReusable {
      get { return true; }
    }

    private const string Prefix = "~/static.axd/";

    public void ProcessRequest(HttpContext context) {
      var path = context.Request.AppRelativeCurrentExecutionFilePath;
      if (path.StartsWith(Prefix)) path = path.Substring(Prefix.Length);
      Files.Serve(path);
    }
  }
}
