using System;
using Newtonsoft.Json.Linq;
using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Exceptions;
using TalleRex.EnterpriseServer.Base.Auth;
using TalleRex.EnterpriseServer.Base.Documentation.TaggedItems;
using TalleRex.EnterpriseServer.Base.ObjectAuditLog;
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Client;
using Xunit;

namespace TalleRex.Clients.Tests
{
    /// <summary>
    /// TalleRex.EnterpriseServer.Client: the portal's proxies of the enterprise server (JSON POST to esX/Method).
    /// </summary>
    public class EnterpriseServerClientTests
    {
        [Fact]
        public void Notes_page_is_posted_with_the_parameter_names_and_read_back()
        {
            using var es = new HttpStandIn(r => r.Path == "/esNotes/GetNotesPaged"
                ? (200, "{\"Items\":[],\"Count\":42}")
                : (404, null));
            var notes = ServiceProxy.New<esNotes>(new ServerConfiguration(es.Url, "es-secret"));

            var page = notes.GetNotesPaged(7, "Title", "invoice", "Created DESC", 20, 10, new TaggedItem[0]);

            var request = Assert.Single(es.Requests);
            Assert.Equal("POST", request.Method);
            var body = JObject.Parse(request.Body);
            Assert.Equal(7, (int)body["userId"]);
            Assert.Equal("Title", (string)body["filterColumn"]);
            Assert.Equal("invoice", (string)body["filterValue"]);
            Assert.Equal("Created DESC", (string)body["sortColumn"]);
            Assert.Equal(20, (int)body["startRow"]);
            Assert.Equal(10, (int)body["maximumRows"]);
            Assert.False((bool)body["fillUserAccess"]);
            Assert.Equal(42, page.Count);
            Assert.Empty(page.Items);
        }

        [Fact]
        public void Server_failure_is_thrown_as_the_service_exception()
        {
            using var es = new HttpStandIn(r => (403, "{\"Message\":\"Access denied\",\"ExceptionType\":\"System.UnauthorizedAccessException\"}"));
            var notes = ServiceProxy.New<esNotes>(new ServerConfiguration(es.Url, "es-secret"));

            var failure = Assert.Throws<GeneralServiceException>(() => notes.GetActiveNotesCountByUserId(3));

            Assert.Equal("Access denied", failure.Message);
            Assert.Equal("System.UnauthorizedAccessException", failure.ExceptionType);
            Assert.Equal(403, failure.StatusCode);
            Assert.Equal("/esNotes/GetActiveNotesCountByUserId", Assert.Single(es.Requests).Path);
        }

        [Fact]
        public void Two_factor_code_completes_the_sign_in_it_is_posted_with()
        {
            using var es = new HttpStandIn(r => r.Path == "/esAuth/Login" ? (200, "{\"Result\":0}") : (404, null));
            var auth = ServiceProxy.New<esAuthentication>(new ServerConfiguration(es.Url, "es-secret"));

            Assert.True(auth.ValidTwoFactorToken("ann", "pw", "10.0.0.5", "123456"));

            var body = JObject.Parse(Assert.Single(es.Requests).Body);
            Assert.Equal("ann", (string)body["Login"]);
            Assert.Equal("10.0.0.5", (string)body["Ip"]);
            Assert.Equal("123456", (string)body["TwoFactorCode"]);
        }

        [Fact]
        public void Password_reminder_is_the_servers_restore_code_step_and_a_refusal_is_a_failure_code()
        {
            var sent = "true";
            using var es = new HttpStandIn(r => r.Path == "/esAuth/SendPasswordRestoreCode" ? (200, "{\"Result\":" + sent + "}") : (404, null));
            var auth = ServiceProxy.New<esAuthentication>(new ServerConfiguration(es.Url, "es-secret"));

            Assert.Equal(0, auth.SendPasswordReminder("ann b", "10.0.0.5", TalleRex.EnterpriseServer.Base.Users.UserRestoreTypes.Sms));
            sent = "false";
            Assert.True(auth.SendPasswordReminder("ann b", "10.0.0.5", TalleRex.EnterpriseServer.Base.Users.UserRestoreTypes.Sms) < 0);

            var body = JObject.Parse(es.Requests[0].Body);
            Assert.Equal("ann b", (string)body["username"]);
            Assert.Equal(1, (int)body["type"]);
            Assert.Equal("10.0.0.5", (string)body["ip"]);
        }
        [Fact]
        public void WebDav_sign_in_posts_the_login_as_the_body_and_reads_the_two_factor_answer()
        {
            using var es = new HttpStandIn(r => r.Path == "/esWebDavAuth/Login"
                ? (200, "{\"Result\":1,\"TwoFactorProviders\":[1,3],\"CurrentTwoFactorProvider\":3}")
                : (404, null));
            var webDav = ServiceProxy.New<esWebDavAuth>(new ServerConfiguration(es.Url, "es-secret"));

            var result = webDav.Login(new WebDavAuthLogin { Login = "ann@contoso.com", Password = "pw", Ip = "10.0.0.5" });

            var body = JObject.Parse(Assert.Single(es.Requests).Body);
            Assert.Equal("ann@contoso.com", (string)body["Login"]);
            Assert.Equal("10.0.0.5", (string)body["Ip"]);
            Assert.Equal(WebDavAuthResultCode.TwoFactorRequired, result.Result);
            Assert.Equal(new[] { TwoFactorProvider.EmailCode, TwoFactorProvider.SmsCode }, result.TwoFactorProviders);
            Assert.Equal(TwoFactorProvider.SmsCode, result.CurrentTwoFactorProvider);
        }

        [Fact]
        public void Background_domain_provisioning_nests_its_options_under_addDomain()
        {
            using var es = new HttpStandIn(r => r.Path == "/esServers/AddDomainWithBackgroundProvisioning" ? (200, "77") : (404, null));
            var servers = ServiceProxy.New<esServers>(new ServerConfiguration(es.Url, "es-secret"));

            var id = servers.AddDomainWithBackgroundProvisioning(12, new AddDomainWithProvisioningModel { DomainName = "contoso.com", CreateDnsZone = true });

            var body = JObject.Parse(Assert.Single(es.Requests).Body);
            Assert.Equal(12, (int)body["packageId"]);
            Assert.Equal("contoso.com", (string)body["addDomain"]["DomainName"]);
            Assert.True((bool)body["addDomain"]["CreateDnsZone"]);
            Assert.Null(body["DomainName"]);
            Assert.Equal(77, id);
        }
        [Fact]
        public void User_note_logging_posts_its_values_and_throws_when_the_server_refuses()
        {
            using var es = new HttpStandIn(r => r.Path == "/esOrganizations/SetUserNoteLogging"
                ? (JObject.Parse(r.Body)["noteId"].Value<int>() == 9 ? (204, null) : (500, "{\"Message\":\"Note not found\"}"))
                : (404, null));
            var organizations = ServiceProxy.New<esOrganizations>(new ServerConfiguration(es.Url, "es-secret"));

            organizations.SetUserNoteLogging(5, 31, 9, ObjectAuditLogActionType.Update, "first text");
            var failure = Assert.Throws<GeneralServiceException>(() => organizations.SetUserNoteLogging(5, 31, 10, ObjectAuditLogActionType.Delete, null));

            var body = JObject.Parse(es.Requests[0].Body);
            Assert.Equal(5, (int)body["orgItemId"]);
            Assert.Equal(31, (int)body["accountId"]);
            Assert.Equal("first text", (string)body["initialContent"]);
            Assert.Equal("Note not found", failure.Message);
        }
    }
}
