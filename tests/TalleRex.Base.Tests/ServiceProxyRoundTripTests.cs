using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.OpenApi;
using Newtonsoft.Json;
using Swashbuckle.AspNetCore.Swagger;
using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Base.Models;
using TalleRex.Base.BaseProxy.Configuration;
using TalleRex.Base.BaseProxy.Exceptions;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.Base.MvcWebApi;
using TalleRex.Base.MvcWebApi.Attributes;
using TalleRex.Base.MvcWebApi.Swagger;
using TalleRex.Base.Serialization;
using TalleRex.Providers;
using Xunit;

namespace TalleRex.Base.Tests
{
    [Route("[controller]/[action]")]
    public class esSampleController : ControllerBase
    {
        [HttpPost]
        public string Join(int count, string text) => string.Concat(Enumerable.Repeat(text, count));

        [HttpPost]
        [AiExposed("Doubles a number")]
        public int Twice(int value) => value * 2;

        [HttpPost]
        public DataTable Table(int rows)
        {
            var table = new DataTable("Items");
            table.Columns.Add("Id", typeof(int));
            table.Columns.Add("When", typeof(DateTime));
            for (var i = 0; i < rows; i++)
                table.Rows.Add(i, new DateTime(2024, 1, 1).AddDays(i));
            return table;
        }

        [HttpPost]
        public void Refuse(string reason) => throw CallerFacingError.Mark(new ArgumentException(reason), 400);

        [HttpPost]
        public void Crash() => throw new InvalidOperationException("internal detail");

        /// <summary>What the managed-server side sees of the caller: its user and its provider settings.</summary>
        [HttpPost]
        public string WhoAmI()
        {
            var credentials = Encoding.UTF8.GetString(Convert.FromBase64String(Request.Headers.Authorization.ToString().Substring("Basic ".Length)));
            var lines = JsonConvert.DeserializeObject<string[]>(Encoding.UTF8.GetString(Convert.FromBase64String(Request.Headers[ServiceProxy.SettingsHeader])));
            var provider = new ServiceProviderSettings(lines);
            var server = new RemoteServerSettings(lines);
            return $"{credentials.Split(':')[0]}|{provider.ProviderName}|{provider["RootFolder"]}|{server.ServerId}";
        }
    }

    public class SampleProxy : ServiceProxy
    {
        public ApiResponse<string> Join(int count, string text) =>
            AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(EnviromentHelper.GetUri("esSample/Join"), new { count, text }));

        public ApiResponse<int> Twice(int value) =>
            AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esSample/Twice"), value, true));

        public ApiResponse<DataTable> Table(int rows) =>
            AsyncHelpers.RunSync(() => SendPostRequestAsync<DataTable, object>(EnviromentHelper.GetUri("esSample/Table"), new { rows }));

        public ApiResponse Refuse(string reason) =>
            AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esSample/Refuse"), new { reason }));

        public ApiResponse Crash() =>
            AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esSample/Crash"), new { }));

        public ApiResponse<string> WhoAmI() =>
            AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(EnviromentHelper.GetUri("esSample/WhoAmI"), new { }));

        public ApiResponse Missing() =>
            AsyncHelpers.RunSync(() => SendGetRequestAsync(EnviromentHelper.GetUri("esSample/NoSuchAction")));
    }

    public class RemoteConfiguration : IRemoteServerProxyConfiguration
    {
        public string Username { get; set; }
        public string Password { get; set; }
        public TimeSpan Timeout { get; set; } = TimeSpan.FromSeconds(30);
        public string ServerUrl { get; set; }
        public RemoteServerSettings ServerSettings { get; } = new RemoteServerSettings();
        public ServiceProviderSettings ProviderSettings { get; } = new ServiceProviderSettings();
        public ServiceProviderSettingsSoapHeader Settings => ServerProxyConfigurator.Settings(this);
        public void Configure(ServiceProxy proxy) => ServerProxyConfigurator.Configure(proxy);
    }

    /// <summary>Hides everything from the caller, as the server's policy does for AI channels.</summary>
    public class HideAllPolicy : IFailureResponsePolicy
    {
        public FailureDisclosure Evaluate(HttpContext httpContext, Exception exception, string action) =>
            new FailureDisclosure { ShowDetails = false, ShowMessage = CallerFacingError.StatusOf(exception) != null, AuditReference = "REF-1" };
    }

    public class ServiceProxyRoundTripTests : IAsyncLifetime
    {
        private WebApplication app;
        private string baseUrl;

        public async Task InitializeAsync()
        {
            var builder = WebApplication.CreateBuilder();
            builder.WebHost.UseUrls("http://127.0.0.1:0");
            builder.Services.AddSingleton<IFailureResponsePolicy, HideAllPolicy>();
            builder.Services.AddSwaggerGen(c =>
            {
                c.SwaggerDoc("v1", new OpenApiInfo { Title = "Sample", Version = "1" });
                c.MapOpaqueTypes();
                c.OperationFilter<CustomOperationFilter>();
                c.OperationFilter<AiOperationFilter>();
                c.DocumentFilter<AiTagDocumentFilter>();
            });
            builder.Services.AddControllers(options =>
                {
                    PostJsonModelBinderProvider.Register(options);
                    options.Filters.Add(new HttpResponseExceptionFilter());
                })
                .AddApplicationPart(typeof(esSampleController).Assembly)
                .AddNewtonsoftJson(options =>
                {
                    options.SerializerSettings.Converters.Add(new DataTableJsonConverter());
                    options.SerializerSettings.TypeNameHandling = TypeNameHandling.Auto;
                    options.SerializerSettings.SerializationBinder = new KnownTypesSerializationBinder();
                });
            app = builder.Build();
            app.MapControllers();
            await app.StartAsync();
            baseUrl = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
        }

        public async Task DisposeAsync() => await app.DisposeAsync();

        private SampleProxy NewProxy()
        {
            var configuration = new RemoteConfiguration { ServerUrl = baseUrl, Username = "admin", Password = "secret" };
            configuration.ServerSettings.ServerId = 7;
            configuration.ProviderSettings.ProviderName = "Windows Server";
            configuration.ProviderSettings["RootFolder"] = @"C:\Hosting";
            return ServiceProxy.New<SampleProxy>(configuration);
        }

        [Fact]
        public void PostedParametersBindByNameAndTheResultComesBack()
        {
            var response = NewProxy().Join(3, "ab");

            Assert.True(response.IsSuccess);
            Assert.Equal("ababab", response.Data);
        }

        [Fact]
        public void ASingleParameterTakesTheBareBody()
        {
            Assert.Equal(42, NewProxy().Twice(21).Data);
        }

        [Fact]
        public async Task AParameterTheBodyDoesNotHoldBindsFromTheQuery()
        {
            using var client = new HttpClient();
            var response = await client.PostAsync(baseUrl + "/esSample/Join?text=ab", new StringContent("{\"count\":2}", Encoding.UTF8, "application/json"));

            Assert.Equal("abab", await response.Content.ReadAsStringAsync());
            response = await client.PostAsync(baseUrl + "/esSample/Twice?value=21", new StringContent("{}", Encoding.UTF8, "application/json"));
            Assert.Equal("42", await response.Content.ReadAsStringAsync());
        }

        [Fact]
        public void CredentialsAndProviderSettingsTravelWithTheCall()
        {
            Assert.Equal(@"admin|Windows Server|C:\Hosting|7", NewProxy().WhoAmI().Data);
        }

        [Fact]
        public void ATableKeepsItsColumnTypes()
        {
            var table = NewProxy().Table(2).Data;

            Assert.Equal(2, table.Rows.Count);
            Assert.Equal(typeof(DateTime), table.Columns["When"].DataType);
            Assert.Equal(new DateTime(2024, 1, 2), table.Rows[1]["When"]);
        }

        [Fact]
        public void ACallerFacingErrorKeepsItsStatusAndMessage()
        {
            var response = NewProxy().Refuse("name is empty");

            Assert.False(response.IsSuccess);
            Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
            Assert.Equal("name is empty", response.Error);
            var exception = Assert.IsType<GeneralServiceException>(response.GetException());
            Assert.Null(exception.ExceptionType);
        }

        [Fact]
        public void AnUnexpectedFailureIsWithheldBehindItsReference()
        {
            var response = NewProxy().Crash();

            Assert.Equal(HttpStatusCode.InternalServerError, response.StatusCode);
            Assert.Equal(HttpResponseExceptionFilter.WithheldMessage, response.Error);
            Assert.Equal("REF-1", response.Failure.AuditReference);
            Assert.DoesNotContain("internal detail", JsonConvert.SerializeObject(response.Failure));
        }

        [Fact]
        public void TheSwaggerDocumentDescribesThePostedBodyAndTheAiEndpoints()
        {
            var document = app.Services.GetRequiredService<ISwaggerProvider>().GetSwagger("v1");

            var join = document.Paths["/esSample/Join"].Operations[HttpMethod.Post];
            Assert.Equal(new[] { "count", "text" }, join.RequestBody.Content["application/json"].Schema.Properties.Keys.OrderBy(k => k));
            Assert.DoesNotContain(join.Parameters ?? new List<IOpenApiParameter>(), p => p.In == ParameterLocation.Query);

            var twice = document.Paths["/esSample/Twice"].Operations[HttpMethod.Post];
            Assert.Contains(twice.Tags, t => t.Name == AiOperationFilter.AiTag);
            Assert.Equal("Doubles a number", twice.Description);
            Assert.Contains(document.Tags, t => t.Name == AiOperationFilter.AiTag);
            Assert.DoesNotContain(join.Tags ?? new HashSet<OpenApiTagReference>(), t => t.Name == AiOperationFilter.AiTag);
        }

        [Fact]
        public void AStatusWithoutAFailureBodyGivesAnHttpRequestException()
        {
            var response = NewProxy().Missing();

            Assert.Equal(HttpStatusCode.NotFound, response.StatusCode);
            Assert.IsType<HttpRequestException>(response.GetException());
        }

        [Fact]
        public void AnUnreachableServerIsAFailedResponseNotAThrow()
        {
            var listener = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var proxy = ServiceProxy.New<SampleProxy>(new RemoteConfiguration { ServerUrl = $"http://127.0.0.1:{port}/" });

            var response = proxy.Join(1, "x");

            Assert.False(response.IsSuccess);
            Assert.IsType<HttpRequestException>(response.GetException());
        }
    }
}
