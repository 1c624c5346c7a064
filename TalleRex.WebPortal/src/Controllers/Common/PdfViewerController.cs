/*
 * Returns the embedded viewer.html resource as a text/html page.
 */
using System.IO;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Web.Http;

namespace TalleRex.WebPortal.Controllers.Common
{
    public class PdfViewerController : ApiController {
        public HttpResponseMessage Get() {
            var retVal = new HttpResponseMessage(HttpStatusCode.OK);
            string html = string.Empty;
            // The resource name must match the assembly's embedded name exactly. If it does not,
            // stream is null and the response is a 200 with an empty body.
            using (var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("TalleRex.WebPortal.Code.PdfViewer.viewer.html")) {
                if (stream != null)
                    using (var reader = new StreamReader(stream)) {
                        html = reader.ReadToEnd();
                    }
            }
            retVal.Content = new StringContent(html);
            retVal.Content.Headers.ContentType =  new System.Net.Http.Headers.MediaTypeHeaderValue("text/html");
            return retVal;
        }
    }
}
