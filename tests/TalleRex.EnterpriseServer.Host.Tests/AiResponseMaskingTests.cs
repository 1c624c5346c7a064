using System.Net.Http;
using System.Security.Claims;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Newtonsoft.Json.Linq;
using TalleRex.EnterpriseServer.BaseApiService;
using Xunit;

namespace TalleRex.EnterpriseServer.Host.Tests
{
    public class ServiceCredential
    {
        public string UserName { get; set; }

        public string Password { get; set; }
    }

    [Route("[controller]/[action]")]
    public class probeController : ControllerBase
    {
        private static ServiceCredential Credential() => new ServiceCredential { UserName = "svc-backup", Password = "Tr0ub4dor&3" };

        [HttpPost]
        public ServiceCredential GetCredential() => Credential();

        [HttpPost]
        [ReturnsSecrets]
        public ServiceCredential RevealCredential() => Credential();

        [HttpPost]
        public string GetConnectionText() => "Server=sql01;User Id=app;Password=Tr0ub4dor&3;";
    }

    /// <summary>
    /// The AI channel's two masking layers as Startup joins them: the secret-masking serializer
    /// (AddSecretMasking after AddNewtonsoftJson) and AiResponseTextFilter among the MVC filters. The caller's
    /// channel is the authentication type MultiSchemeAuthenticationHandler gives AI API keys; here a header sets it.
    /// </summary>
    public class AiResponseMaskingTests
    {
        private static async Task<HttpResponseMessage> Post(string action, bool aiCaller)
        {
            var builder = new HostBuilder().ConfigureWebHost(web => web.UseTestServer()
                .ConfigureServices(services =>
                {
                    services.AddHttpContextAccessor();
                    services.AddControllers(option => option.Filters.Add<AiResponseTextFilter>())
                        .AddApplicationPart(typeof(probeController).Assembly)
                        .AddNewtonsoftJson();
                    services.AddSecretMasking();
                })
                .Configure(app =>
                {
                    app.Use(async (ctx, next) =>
                    {
                        if (ctx.Request.Headers.ContainsKey("X-Test-Ai"))
                            ctx.User = new ClaimsPrincipal(new ClaimsIdentity(new[] { new Claim(ClaimTypes.Name, "bot") }, "AiApiKeyAuthentication"));
                        await next();
                    });
                    app.UseRouting();
                    app.UseEndpoints(e => e.MapControllers());
                }));
            var host = await builder.StartAsync();
            var request = new HttpRequestMessage(HttpMethod.Post, "/probe/" + action);
            if (aiCaller)
                request.Headers.Add("X-Test-Ai", "1");
            return await host.GetTestClient().SendAsync(request);
        }

        [Fact]
        public async Task AiCallerGetsSecretMemberMaskedAndOtherMembersAsTheyAre()
        {
            var body = JObject.Parse(await (await Post("GetCredential", aiCaller: true)).Content.ReadAsStringAsync());

            Assert.Equal("********", (string)body["password"]);
            Assert.Equal("svc-backup", (string)body["userName"]);
        }

        [Fact]
        public async Task OtherCallersGetTheSameResponseUnmasked()
        {
            var body = JObject.Parse(await (await Post("GetCredential", aiCaller: false)).Content.ReadAsStringAsync());

            Assert.Equal("Tr0ub4dor&3", (string)body["password"]);
        }

        [Fact]
        public async Task ReturnsSecretsLiftsTheAiMask()
        {
            var body = JObject.Parse(await (await Post("RevealCredential", aiCaller: true)).Content.ReadAsStringAsync());

            Assert.Equal("Tr0ub4dor&3", (string)body["password"]);
        }

        [Fact]
        public async Task AiCallerGetsCredentialsInsidePlainTextMasked()
        {
            var text = await (await Post("GetConnectionText", aiCaller: true)).Content.ReadAsStringAsync();

            Assert.Contains("Server=sql01", text);
            Assert.DoesNotContain("Tr0ub4dor", text);
        }
    }
}
