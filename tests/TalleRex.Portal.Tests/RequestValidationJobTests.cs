using System;
using System.IO;
using System.Text;
using System.Web;
using System.Web.Hosting;
using Xunit;

namespace TalleRex.Portal.Tests
{
    /// <summary>
    /// A form whose editor holds HTML (automatic replies, mail templates, signatures) posts back under the portal's own
    /// web.config, through ASP.NET's request pipeline as the served portal runs it.
    /// </summary>
    public class RequestValidationJobTests
    {
        /// <summary>Runs in the hosted application's domain: asks for a page (a form posts it) and hands back the status and the page.</summary>
        public class PostHost : MarshalByRefObject
        {
            public string[] Request(string page, string form = null)
            {
                var output = new StringWriter();
                var request = new FormPost(page, form, output);
                HttpRuntime.ProcessRequest(request);
                return new[] { request.Status.ToString(), output.ToString() };
            }

            private class FormPost : SimpleWorkerRequest
            {
                private readonly byte[] _body;
                public int Status { get; private set; }

                public FormPost(string page, string form, TextWriter output) : base(page, "", output)
                {
                    _body = form == null ? null : Encoding.UTF8.GetBytes(form);
                }

                public override string GetHttpVerbName() => _body == null ? "GET" : "POST";
                public override void SendStatus(int statusCode, string statusDescription) => Status = statusCode;
                public override byte[] GetPreloadedEntityBody() => _body;
                public override bool IsEntireEntityBodyIsPreloaded() => true;

                public override string GetKnownRequestHeader(int index)
                {
                    if (index == HeaderContentType && _body != null) return "application/x-www-form-urlencoded";
                    if (index == HeaderContentLength && _body != null) return _body.Length.ToString();
                    return base.GetKnownRequestHeader(index);
                }
            }
        }

        [Fact]
        public void AFormWhoseEditorHoldsHtmlPostsBack()
        {
            var portal = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../041_TalleRexPortal"));
            var app = Path.Combine(Path.GetTempPath(), "portal-post-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(app, "bin"));
            File.Copy(Path.Combine(portal, "web.config"), Path.Combine(app, "web.config"));
            foreach (var assembly in new[] { typeof(PostHost).Assembly, typeof(Microsoft.Owin.Security.CookieAuthenticationModule).Assembly })
                File.Copy(assembly.Location, Path.Combine(app, "bin", Path.GetFileName(assembly.Location)));
            File.WriteAllText(Path.Combine(app, "Editor.aspx"),
                "<%@ Page Language=\"C#\" %><form runat=\"server\"><asp:TextBox ID=\"txtReply\" runat=\"server\" TextMode=\"MultiLine\" /></form>");

            var host = (PostHost)ApplicationHost.CreateApplicationHost(typeof(PostHost), "/", app);
            // The form as the page gave it (its view state and event validation), with the editor's HTML typed in.
            var form = new StringBuilder();
            foreach (System.Text.RegularExpressions.Match hidden in System.Text.RegularExpressions.Regex.Matches(host.Request("Editor.aspx")[1], "<input type=\"hidden\" name=\"(\\w+)\" id=\"\\w+\" value=\"([^\"]*)\""))
                form.Append(hidden.Groups[1].Value).Append('=').Append(HttpUtility.UrlEncode(HttpUtility.HtmlDecode(hidden.Groups[2].Value))).Append('&');
            var answer = host.Request("Editor.aspx", form + "txtReply=" + HttpUtility.UrlEncode("<p>Back on <b>Monday</b></p>"));

            Assert.True(answer[0] == "200", answer[1]);
            Assert.Contains(HttpUtility.HtmlEncode("<p>Back on <b>Monday</b></p>"), answer[1]);
        }
    }
}
