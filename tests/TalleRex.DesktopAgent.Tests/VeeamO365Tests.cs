using System;
using System.Linq;
using System.Threading;
using TalleRex.Desktop.Agent.Common.Service.Services;
using TalleRex.Desktop.Agent.VeeamO365.Model;
using Xunit;

namespace TalleRex.DesktopAgent.Tests
{
    /// <summary>
    /// The agent's Veeam Backup for Microsoft 365 client (VeeamO365HttpClient over TalleRex.Desktop.Agent.VeeamO365's API
    /// classes) against a stand-in REST server on 127.0.0.1.
    /// </summary>
    public class VeeamO365Tests
    {
        private static string Page(int limit, string next, params string[] ids) =>
            "{\"offset\":0,\"limit\":" + limit + ",\"results\":["
            + string.Join(",", ids.Select(id => "{\"id\":\"" + id + "\",\"status\":\"Success\"}")) + "],\"_links\":{"
            + (next == null ? "" : "\"next\":{\"href\":\"" + next + "\"}") + "}}";

        private static Tuple<int, string> Token(int n) =>
            Tuple.Create(200, "{\"access_token\":\"tok-" + n + "\",\"token_type\":\"bearer\",\"expires_in\":3600}");

        private static readonly string[] Ids =
        {
            "11111111-1111-1111-1111-111111111111", "22222222-2222-2222-2222-222222222222", "33333333-3333-3333-3333-333333333333"
        };

        [Fact]
        public void SignsInListsEveryPageWithTheBearerTokenAndLogsOut()
        {
            int tokens = 0;
            using (var server = new HttpStandIn(r =>
                r.Path == "/v6/Token" ? Token(Interlocked.Increment(ref tokens))
                : r.Path == "/v6/Token/Logout" ? Tuple.Create(200, "")
                : r.Path == "/v6/JobSessions" && r.Query.Contains("offset=0") ? Tuple.Create(200, Page(2, "/v6/JobSessions?offset=2&limit=2", Ids[0], Ids[1]))
                : r.Path == "/v6/JobSessions" && r.Query.Contains("offset=2") ? Tuple.Create(200, Page(2, null, Ids[2]))
                : Tuple.Create(404, "")))
            {
                RESTJobSession[] sessions;
                using (var client = new VeeamO365HttpClient(server.BaseUrl, "backup-admin", "s3cret"))
                {
                    sessions = client.GetAll(offset => client.JobSession.JobSessionGet(limit: 2, offset: offset)).ToArray();
                }

                Assert.Equal(Ids, sessions.Select(s => s.Id.ToString()));
                var sent = server.Requests.ToArray();
                Assert.Equal(new[] { "/v6/Token", "/v6/JobSessions", "/v6/JobSessions", "/v6/Token/Logout" }, sent.Select(r => r.Path));
                Assert.Equal("grant_type=password&username=backup-admin&password=s3cret", sent[0].Body);
                Assert.All(sent.Where(r => r.Path == "/v6/JobSessions"), r => Assert.Equal("Bearer tok-1", r.Authorization));
            }
        }

        [Fact]
        public void AnExpiredTokenSignsInOnceAndRepeatsOnlyThatPage()
        {
            // Page two answers 401 to the first token: the client signs in again and asks for page
            // two again, not for the listing from offset zero.
            int tokens = 0;
            using (var server = new HttpStandIn(r =>
                r.Path == "/v6/Token" ? Token(Interlocked.Increment(ref tokens))
                : r.Path == "/v6/Token/Logout" ? Tuple.Create(200, "")
                : r.Path == "/v6/JobSessions" && r.Query.Contains("offset=0") ? Tuple.Create(200, Page(2, "/v6/JobSessions?offset=2&limit=2", Ids[0], Ids[1]))
                : r.Path == "/v6/JobSessions" && r.Authorization == "Bearer tok-1" ? Tuple.Create(401, "{\"message\":\"token expired\"}")
                : r.Path == "/v6/JobSessions" ? Tuple.Create(200, Page(2, null, Ids[2]))
                : r.Path == "/v6/Jobs" ? Tuple.Create(401, "{\"message\":\"token expired\"}")
                : Tuple.Create(404, "")))
            {
                using (var client = new VeeamO365HttpClient(server.BaseUrl, "backup-admin", "s3cret"))
                {
                    var sessions = client.GetAll(offset => client.JobSession.JobSessionGet(limit: 2, offset: offset)).ToArray();

                    Assert.Equal(Ids, sessions.Select(s => s.Id.ToString()));
                    Assert.Equal(new[] { "Bearer tok-1", "Bearer tok-1", "Bearer tok-2" },
                        server.Requests.Where(r => r.Path == "/v6/JobSessions").Select(r => r.Authorization));

                    // A call that still answers 401 after the one new sign-in gives up: TryGet logs
                    // it and hands back nothing instead of throwing.
                    var jobs = client.TryGet(() => client.Job.JobGet(), "jobs");

                    Assert.Empty(jobs);
                    Assert.Equal(3, tokens);
                    Assert.Equal(2, server.Requests.Count(r => r.Path == "/v6/Jobs"));
                }
            }
        }
    }
}
