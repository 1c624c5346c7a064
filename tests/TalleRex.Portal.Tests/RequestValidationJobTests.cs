using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Hosting;
using Xunit;

namespace TalleRex.Portal.Tests
{
    /// <summary>
    /// An editor that holds HTML (the automatic replies' messages) posts back through the portal's own site (041's
    /// web.config, Default.aspx, App_Data, modules and bin) in ASP.NET's request pipeline, as the served portal runs it,
    /// with the enterprise server's address pointed at a stand-in.
    /// </summary>
    public class RequestValidationJobTests
    {
        /// <summary>
        /// Runs in the hosted application's domain: asks for Default.aspx with the query (a form posts it), keeps the
        /// cookies the site sets, as a browser does, and hands back the status and the page.
        /// </summary>
        public class PostHost : MarshalByRefObject
        {
            private readonly Dictionary<string, string> _cookies = new Dictionary<string, string>();

            public string[] Request(string query, string form = null)
            {
                var output = new StringWriter();
                var request = new FormPost(query, form, string.Join("; ", _cookies.Select(c => c.Key + "=" + c.Value)), output);
                HttpRuntime.ProcessRequest(request);
                foreach (var pair in request.Cookies.Select(c => c.Split(';')[0].Split(new[] { '=' }, 2)))
                    _cookies[pair[0]] = pair[1];
                return new[] { request.Status.ToString(), output.ToString() };
            }

            private class FormPost : SimpleWorkerRequest
            {
                private readonly byte[] _body;
                private readonly string _cookie;
                public int Status { get; private set; }
                public List<string> Cookies { get; } = new List<string>();

                public FormPost(string query, string form, string cookie, TextWriter output) : base("Default.aspx", query, output)
                {
                    _body = form == null ? null : Encoding.UTF8.GetBytes(form);
                    _cookie = cookie;
                }

                public override string GetHttpVerbName() => _body == null ? "GET" : "POST";
                public override void SendStatus(int statusCode, string statusDescription) => Status = statusCode;
                public override byte[] GetPreloadedEntityBody() => _body;
                public override bool IsEntireEntityBodyIsPreloaded() => true;

                public override void SendKnownResponseHeader(int index, string value)
                {
                    if (index == HeaderSetCookie) Cookies.Add(value);
                }

                public override void SendUnknownResponseHeader(string name, string value)
                {
                    if (string.Equals(name, "Set-Cookie", StringComparison.OrdinalIgnoreCase)) Cookies.Add(value);
                }

                public override string GetKnownRequestHeader(int index)
                {
                    if (index == HeaderContentType && _body != null) return "application/x-www-form-urlencoded";
                    if (index == HeaderContentLength && _body != null) return _body.Length.ToString();
                    if (index == HeaderCookie && _cookie.Length > 0) return _cookie;
                    return base.GetKnownRequestHeader(index);
                }
            }
        }

        /// <summary>The page's form as a browser posts it: its hidden and text fields, then the given ones (by name ending).</summary>
        private static string Form(string page, params (string Name, string Value)[] typed)
        {
            var input = "<input type=\"(?:hidden|text)\" (?:value=\"([^\"]*)\" )?name=\"([^\"]+)\"(?: id=\"\\w+\" value=\"([^\"]*)\")?";
            var fields = Regex.Matches(page, input).Cast<Match>()
                .ToDictionary(m => m.Groups[2].Value, m => HttpUtility.HtmlDecode(m.Groups[1].Value + m.Groups[3].Value));
            foreach (var (name, value) in typed)
                fields[Regex.Match(page, "name=\"([^\"]+" + Regex.Escape(name) + ")\"").Groups[1].Value] = value;
            return string.Join("&", fields.Select(f => HttpUtility.UrlEncode(f.Key) + "=" + HttpUtility.UrlEncode(f.Value)));
        }

        [Fact]
        public void AnAutomaticReplyWrittenAsHtmlIsSavedThroughItsScreen()
        {
            var portal = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../041_TalleRexPortal"));
            var app = Path.Combine(Path.GetTempPath(), "portal-post-" + Guid.NewGuid().ToString("N"));
            using (var server = new EnterpriseServerStandIn())
            {
                var folders = new[] { "App_Data", "App_GlobalResources", "DesktopModules", "Skins", "bin" };
                var files = folders.SelectMany(d => Directory.GetFiles(Path.Combine(portal, d), "*", SearchOption.AllDirectories))
                    .Select(f => f.Substring(portal.Length + 1));
                foreach (var file in new[] { "Default.aspx", "Global.asax" }.Concat(files))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(app, file)));
                    File.Copy(Path.Combine(portal, file), Path.Combine(app, file));
                }
                var tests = typeof(PostHost).Assembly.Location;
                File.Copy(tests, Path.Combine(app, "bin", Path.GetFileName(tests)));
                File.WriteAllText(Path.Combine(app, "web.config"),
                    File.ReadAllText(Path.Combine(portal, "web.config")).Replace("http://127.0.0.1:9002", server.Url));
                server.Answers["/esAuth/Login"] = "{\"Result\":0}";
                server.Answers["/esUsers/GetUserByUsername"] = "{\"UserId\":7,\"Username\":\"ann\",\"RoleId\":1,\"Role\":1,\"StatusId\":1}";
                server.Answers["/esExchangeServer/GetMailboxOutOfOffice"] =
                    "{\"StartTime\":\"2026-12-20T00:00:00\",\"EndTime\":\"2026-12-27T00:00:00\"}";
                server.Answers["/esExchangeServer/GetAccount"] = "{\"AccountId\":12,\"AccountName\":\"ann\"}";
                server.Answers["/esExchangeServer/SetMailboxOutOfOffice"] = "0";
                var host = (PostHost)ApplicationHost.CreateApplicationHost(typeof(PostHost), "/", app);

                // Signed in through the Login screen, the user opens the mailbox's automatic replies and saves them.
                var signIn = host.Request("pid=Login");
                var signedIn = host.Request("pid=Login", Form(signIn[1], ("$txtUsername", "ann"), ("$txtPassword", "secret"), ("$btnLogin", "Sign in")));
                Assert.Equal("302", signedIn[0]);
                const string screen = "pid=SpaceExchangeServer&ctl=mailbox_settings&ItemID=4&AccountID=12&SpaceID=3";
                var replies = host.Request(screen);
                var answer = host.Request(screen, Form(replies[1], ("$chkOooEnabled", "on"), ("$txtExternalMessage$txtNotes", "<p>Back on <b>Monday</b></p>"),
                    ("$buttonPanel$btnSave", "Save")));

                Assert.True(answer[0] == "200", answer[1]);
                var saved = server.Paths.IndexOf("/esExchangeServer/SetMailboxOutOfOffice");
                Assert.Contains("\"ExternalMessage\":\"<p>Back on <b>Monday</b></p>\"", server.Bodies[saved]);
            }
            Directory.Delete(app, true);
        }
    }
}
