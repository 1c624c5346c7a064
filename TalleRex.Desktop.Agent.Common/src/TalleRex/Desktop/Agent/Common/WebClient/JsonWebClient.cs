using System;
using System.Net;
using System.Text;

namespace TalleRex.Desktop.Agent.Common.WebClient
{
    /// <summary>
    /// A WebClient that sends and receives JSON as UTF-8; Timeout (milliseconds) applies to each
    /// request.
    /// </summary>
    public class JsonWebClient : System.Net.WebClient
    {
        public JsonWebClient()
        {
            Encoding = Encoding.UTF8;
            Headers[HttpRequestHeader.ContentType] = "application/json";
            Headers[HttpRequestHeader.Accept] = "application/json";
        }

        public int Timeout { get; set; } = 100000;

        protected override WebRequest GetWebRequest(Uri address)
        {
            var request = base.GetWebRequest(address);
            if (request != null)
                request.Timeout = Timeout;
            // WebClient drops the content type after each upload, so it is set again for every request.
            Headers[HttpRequestHeader.ContentType] = "application/json";
            return request;
        }
    }

    /// <summary>
    /// A WebClient for file downloads (installers, packages).
    /// </summary>
    public class DownloadWebClient : System.Net.WebClient
    {
    }
}
