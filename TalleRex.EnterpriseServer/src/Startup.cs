/*
 * Builds the server's configuration from JSON files and environment variables, then registers
 * services and the HTTP request pipeline. ConfigureServices sets up authentication, MVC with its
 * filters and Newtonsoft serialization, two Swagger documents, optional rate limiting and an MCP
 * server with its tool-call filters. Configure then wires middleware in a fixed order:
 * authentication, a contract-version header, Swagger, routing, rate limiting, authorization and
 * endpoints. Both methods read the same "RateLimiting" section separately, so a limiter is
 * registered and used only when Enabled is true.
 */
namespace TalleRex.EnterpriseServer;

using DataBase;

using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc.ModelBinding;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Hosting;
using Microsoft.OpenApi;

using ModelContextProtocol.Protocol;
using ModelContextProtocol.Server;

using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.Base.Defer;
using TalleRex.Base.MvcWebApi;
using TalleRex.Base.MvcWebApi.Swagger;
using TalleRex.Base.Serialization;
using TalleRex.EnterpriseServer.BaseApiService;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.ConnectWise.Api;
using TalleRex.EnterpriseServer.Code.Scheduling;
using TalleRex.EnterpriseServer.Controllers;
using TalleRex.EnterpriseServer.Helpers;
using TalleRex.EnterpriseServer.Infrastructure.Security;
using TalleRex.EnterpriseServer.Models;
using TalleRex.EnterpriseServer.Telemetry;

using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

using Swashbuckle.AspNetCore.SwaggerUI;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.RateLimiting;
using System.Threading.Tasks;

public class Startup
{
	/// <summary>
	/// Response header carrying the server's contract version on AI API responses.
	/// </summary>
	public const string ContractVersionHeader = "X-Cynedex-Contract-Version";

	/// <summary>
	/// Contract version reported on <see cref="ContractVersionHeader"/>: the
	/// executing assembly version.
	/// </summary>
	public static readonly string ContractVersion = Assembly.GetExecutingAssembly().GetName().Version?.ToString() ?? "0.0.0.0";

	public Startup(IWebHostEnvironment env)
	{
		// Later sources override earlier ones: appsettings.json (required) is overridden by
		// appsettings.local.json, then by the environment-specific file, and environment variables
		// win over all.
		var builder = new ConfigurationBuilder()
				.SetBasePath(env.ContentRootPath)
				.AddJsonFile("appsettings.json", optional: false, reloadOnChange: true)
			.AddJsonFile("appsettings.local.json", optional: true, reloadOnChange: true)
			.AddJsonFile($"appsettings.{env.EnvironmentName}.json", optional: true)
			.AddEnvironmentVariables();
		Configuration = builder.Build();
	}

	public IConfiguration Configuration { get; }

	// This method gets called by the runtime. Use this method to add services to the container
	public void ConfigureServices(IServiceCollection services)
	{
		services.TryAddSingleton<IHttpContextAccessor, HttpContextAccessor>();

		services.AddHttpContextAccessor();
		services.AddHttpClient();
		services.AddConnectWiseHttpClient();
		services.AddEsRemoteServerHttpClient();
		// The same ApiEnviromentHelper instance is shared by every resolution.
		services.AddSingleton(new ApiEnviromentHelper());

		// AppSettings is exposed twice: through the options system, and as a plain singleton bound
		// once here, so that instance keeps its startup values even if the file later reloads.
		services.Configure<AppSettings>(Configuration.GetSection("AppSettings"));
		services.AddSingleton(Configuration.GetSection("AppSettings").Get<AppSettings>());

		services.AddDeferResolution();
		services.AddScoped<SecurityContext>();
		services.AddScoped<Scheduler>();
		// Resolving IConfiguration returns this Startup-built configuration, since the last
		// registration wins for single-service resolution.
		services.AddSingleton<IConfiguration>(Configuration);
		ServiceCollectionHelper.RegisterEsServices(services);
		// Hosted services start in registration order, so these startup services run before the
		// telemetry relay and the migration service.
		services.AddHostedService<AuditLogDbPermissionsStartupService>();
		services.AddHostedService<SecretsAtRestStartupService>();
		services.AddHostedService<SystemPeerRolesStartupService>();

		services.AddHostedService<TelemetryRelayService>();

		services.AddScoped<IMigrationManager, MigrationManager>();
		services.AddHostedService<DatabaseMigrationStartupService>();

		services.AddMemoryCache();

		// A missing section yields default RateLimitingOptions rather than null.
		var rateLimitingOptions = Configuration.GetSection("RateLimiting").Get<RateLimitingOptions>() ?? new RateLimitingOptions();
		if (rateLimitingOptions.Enabled)
		{
			services.AddRateLimiter(options =>
			{
				options.RejectionStatusCode = StatusCodes.Status429TooManyRequests;
				options.OnRejected = async (context, cancellationToken) =>
				{
					// The lease's Retry-After metadata is truncated to whole seconds, so 2.7
					// seconds becomes "2"; without metadata, the configured RetryAfterSeconds is
					// sent instead.
					if (context.Lease.TryGetMetadata(MetadataName.RetryAfter, out var retryAfter))
					{
						context.HttpContext.Response.Headers.RetryAfter = ((int)retryAfter.TotalSeconds).ToString();
					}
					else
					{
						context.HttpContext.Response.Headers.RetryAfter = rateLimitingOptions.RetryAfterSeconds.ToString();
					}
					context.HttpContext.Response.ContentType = "application/json";
					// Rejected requests get status 429 with a fixed JSON body in the same
					// Message/ExceptionType shape as other error responses.
					await context.HttpContext.Response.WriteAsync("{\"Message\":\"Rate limit exceeded. Please retry after the Retry-After period.\",\"ExceptionType\":\"RateLimitExceeded\"}", cancellationToken);
				};

				options.AddPolicy("per-user", httpContext =>
				{
					// Authenticated callers are limited by user name with a token bucket, so one
					// user shares a single bucket across all their connections.
					var userName = httpContext.User?.Identity?.IsAuthenticated == true ? httpContext.User.Identity.Name : null;
					if (!string.IsNullOrEmpty(userName))
					{
						return RateLimitPartition.GetTokenBucketLimiter(userName, _ => new TokenBucketRateLimiterOptions
						{
							TokenLimit = rateLimitingOptions.PerUser.TokenLimit,
							TokensPerPeriod = rateLimitingOptions.PerUser.TokensPerPeriod,
							ReplenishmentPeriod = TimeSpan.FromSeconds(rateLimitingOptions.PerUser.ReplenishmentPeriodSeconds),
							QueueLimit = rateLimitingOptions.PerUser.QueueLimit,
							QueueProcessingOrder = QueueProcessingOrder.OldestFirst,
							AutoReplenishment = true
						});
					}
					// Anonymous callers fall back to a fixed window per remote IP; requests with
					// no known address all share the "unknown" partition.
					var ipAddress = httpContext.Connection.RemoteIpAddress?.ToString() ?? "unknown";
					return RateLimitPartition.GetFixedWindowLimiter(ipAddress, _ => new FixedWindowRateLimiterOptions
					{
						PermitLimit = rateLimitingOptions.PerIp.PermitLimit,
						Window = TimeSpan.FromSeconds(rateLimitingOptions.PerIp.WindowSeconds),
						QueueLimit = rateLimitingOptions.PerIp.QueueLimit,
						QueueProcessingOrder = QueueProcessingOrder.OldestFirst,
						AutoReplenishment = true
					});
				});

				if (rateLimitingOptions.Mcp.Enabled)
				{
					options.AddPolicy("mcp", httpContext =>
					{
						var partitionKey = "mcp-" + ((httpContext.User?.Identity?.IsAuthenticated == true ? httpContext.User.Identity.Name : null) ?? httpContext.Connection.RemoteIpAddress?.ToString() ?? "unknown");
						return RateLimitPartition.GetTokenBucketLimiter(partitionKey, _ => new TokenBucketRateLimiterOptions
						{
							TokenLimit = rateLimitingOptions.Mcp.TokenLimit,
							TokensPerPeriod = rateLimitingOptions.Mcp.TokensPerPeriod,
							ReplenishmentPeriod = TimeSpan.FromSeconds(rateLimitingOptions.Mcp.ReplenishmentPeriodSeconds),
							QueueLimit = rateLimitingOptions.Mcp.QueueLimit,
							QueueProcessingOrder = QueueProcessingOrder.OldestFirst,
							AutoReplenishment = true
						});
					});
				}

				// Every request maps to the single "global" partition, so this caps concurrent
				// requests server-wide in addition to the endpoint's own policy.
				options.GlobalLimiter = PartitionedRateLimiter.Create<HttpContext, string>(_ =>
					RateLimitPartition.GetConcurrencyLimiter("global", _ => new ConcurrencyLimiterOptions
					{
						PermitLimit = rateLimitingOptions.GlobalConcurrency.PermitLimit,
						QueueLimit = rateLimitingOptions.GlobalConcurrency.QueueLimit,
						QueueProcessingOrder = QueueProcessingOrder.OldestFirst
					}));
			});
		}

		services.AddMvcCore();
		services.AddMvc(option =>
		{
			// Conventional MVC routing is switched off here, leaving requests to reach controllers
			// through UseRouting and UseEndpoints in Configure.
			option.EnableEndpointRouting = false;
		});

		// "MultiScheme" is the only and default scheme, so MultiSchemeAuthenticationHandler
		// decides every request's identity.
		services.AddAuthentication("MultiScheme").AddScheme<Microsoft.AspNetCore.Authentication.AuthenticationSchemeOptions, MultiSchemeAuthenticationHandler>("MultiScheme", null);

		services.AddTransient<IModelMetadataProvider, CustomModelMetadataProvider>();

		services.AddSwaggerGen(c =>
		{
			c.MapOpaqueTypes();
			c.OperationFilter<CustomOperationFilter>();

			c.OperationFilter<AiOperationFilter>();

			c.DocumentFilter<AiTagDocumentFilter>();

			// XML documentation is included only if the file was deployed next to the binaries;
			// without it the spec simply lacks descriptions.
			var xmlFile = System.IO.Path.Combine(AppContext.BaseDirectory, "TalleRex.EnterpriseServer.xml");
			if (System.IO.File.Exists(xmlFile))
			{
				c.IncludeXmlComments(xmlFile, includeControllerXmlComments: true);
			}

			c.SwaggerDoc("v2", new OpenApiInfo
			{
				Version = Startup.ContractVersion,
				Title = "TalleRex Enterprise Server",
				Description = "This is the description of the REST API of TalleRex Enterprise Server. The REST API is disabled when the server runs without SSL."
			});

			// Two generations of the provider models (TalleRex.Providers.HostedSolution and .Base.HostedSolution) share class names.
			c.CustomSchemaIds(type => type.FullName);

			c.SwaggerDoc("automation", new OpenApiInfo
			{
				Version = Startup.ContractVersion,
				Title = "Sytera Automation Connector",
				Description = "REST-based integration for Power Automate and Zapier"
			});

			c.AddSecurityDefinition("basic", new OpenApiSecurityScheme
			{ Name = "Authorization", Type = SecuritySchemeType.Http, Scheme = "basic", In = ParameterLocation.Header, Description = "Basic Authorization header using username:password or username:authToken." });
			c.AddSecurityDefinition("bearer", new OpenApiSecurityScheme
			{
				Name = "Authorization",
				Type = SecuritySchemeType.Http,
				Scheme = "bearer",
				BearerFormat = "JWT",
				In = ParameterLocation.Header,
				Description = "JWT Authorization header using the Bearer scheme. Example: 'Bearer {token}'"
			});
			c.AddSecurityDefinition("oauth2", new OpenApiSecurityScheme
			{
				Type = SecuritySchemeType.OAuth2,
				Description = "OAuth 2.0 Password Grant. Use POST /oauth/token with grant_type=password to obtain a token.",
				Flows = new OpenApiOAuthFlows
				{
					Password = new OpenApiOAuthFlow
					{
						TokenUrl = new Uri("/oauth/token", UriKind.Relative),
						Scopes = new Dictionary<string, string>
						{
							{ "api", "API access" }
						}
					}
				}
			});
			// Lists all three schemes as alternatives on the document; only oauth2 carries a
			// scope, "api".
			c.AddSecurityRequirement(doc => new OpenApiSecurityRequirement
			{
				[new OpenApiSecuritySchemeReference("basic", doc)] = [],
				[new OpenApiSecuritySchemeReference("bearer", doc)] = [],
				[new OpenApiSecuritySchemeReference("oauth2", doc)] = ["api"]
			});
			// Each endpoint belongs to exactly one spec. The "v2" doc must not
			// contain the automation surface (nor vice versa).
			c.DocInclusionPredicate((docName, apiDesc)
				=> docName == "automation" ? apiDesc.GroupName == "automation" : apiDesc.GroupName != "automation");
		});

		services.AddControllers(option =>
		{
			// Filters are added in this order: exception handling, AI exposure authorization,
			// method and parameter access, guarded actions, then AI response text.
			PostJsonModelBinderProvider.Register(option);
			option.Filters.Add(new HttpResponseExceptionFilter());
			option.Filters.Add<AiExposedAuthorizationFilter>();
			option.Filters.Add<MethodAccessFilter>();
			option.Filters.Add<ParameterAccessFilter>();
			option.Filters.Add<GuardedActionFilter>();
			option.Filters.Add<AiResponseTextFilter>();
		}).AddControllersAsServices().AddNewtonsoftJson(option =>
		{
			option.SerializerSettings.Converters.Add(new DataTableJsonConverter());
			option.SerializerSettings.Converters.Add(new Newtonsoft.Json.Converters.StringEnumConverter());
			option.SerializerSettings.ReferenceLoopHandling = ReferenceLoopHandling.Ignore;
			// With Auto, type names are written only where the runtime type differs from the
			// declared type, and KnownTypesSerializationBinder maps those names to types on
			// reading.
			option.SerializerSettings.TypeNameHandling = TypeNameHandling.Auto;
			option.SerializerSettings.SerializationBinder = new KnownTypesSerializationBinder();
		});

		services.AddSecretMasking();

		services.AddSingleton<IFailureResponsePolicy, ErrorDisclosurePolicy>();

		services.AddApplicationInsightsTelemetry();
		// Registered as an additional ITelemetryInitializer, it runs on each Application Insights
		// telemetry item.
		services.AddSingleton<Microsoft.ApplicationInsights.Extensibility.ITelemetryInitializer, SensitiveUrlTelemetryInitializer>();

		services.AddMcpServer(options =>
		{
			options.ServerInfo = new Implementation
			{
				Name = "TalleRex Enterprise Server",
				Version = "1.0.0"
			};
		})
		.WithHttpTransport()
		.AddAuthorizationFilters()
		.WithToolsFromAssembly(typeof(esBotServiceController).Assembly, McpSecretMasking.SerializerOptions)
		.WithRequestFilters(filters => filters
		.AddCallToolFilter(McpSecretMasking.CallToolFilter)
		.AddCallToolFilter(McpAccessEnforcement.CallToolFilter)
		.AddCallToolFilter(GuardedActionMcpFilter.CallToolFilter));

	}

	// This method gets called by the runtime. Use this method to configure the HTTP request pipeline
	public void Configure(IApplicationBuilder app, IWebHostEnvironment env, IHostApplicationLifetime lifetime)
	{
		if (env.IsDevelopment())
		{
			app.UseDeveloperExceptionPage();
		}

		// Authentication must come before the next middleware, whose header decision reads
		// ctx.User.
		app.UseAuthentication();

		// Publishes the server's contract version on AI API responses, once
		// authentication has resolved the caller.
		app.Use(async (ctx, next) =>
		{
			// The header is added in OnStarting because headers become read-only once the response
			// starts; the check runs just before that point, after downstream handlers have run.
			ctx.Response.OnStarting(() =>
			{
				// Only callers authenticated as "AiApiKeyAuthentication" get the header, and a
				// value already set by a handler is left unchanged.
				if (ctx.User?.Identity?.AuthenticationType == "AiApiKeyAuthentication" && !ctx.Response.Headers.ContainsKey(ContractVersionHeader))
				{
					ctx.Response.Headers[ContractVersionHeader] = ContractVersion;
				}
				return Task.CompletedTask;
			});
			await next();
		});

		app.UseSwagger(options =>
		{
			// This registration serves the spec as OpenAPI 2.0 and rewrites its server URL for
			// each request.
			options.OpenApiVersion = OpenApiSpecVersion.OpenApi2_0;
			options.PreSerializeFilters.Add((swaggerDoc, httpReq) =>
			{
				var host = httpReq.Headers["X-Forwarded-Host"].FirstOrDefault() ?? httpReq.Host.Value;
				var scheme = httpReq.Headers["X-Forwarded-Proto"].FirstOrDefault() ?? httpReq.Scheme;
				swaggerDoc.Servers = [new OpenApiServer { Url = $"{scheme}://{host}" }];
			});
		});

		app.UseSwagger();
		app.UseSwaggerUI(c =>
		{
			c.SwaggerEndpoint("/swagger/v2/swagger.json", "TalleRex Enterprise Server");
			c.SwaggerEndpoint("/swagger/automation/swagger.json", "Sytera Automation Connector");
			// The UI is served under api/values, with model schemas hidden (-1) and every
			// operation collapsed.
			c.RoutePrefix = "api/values";
			c.DefaultModelsExpandDepth(-1);
			c.DocExpansion(DocExpansion.None);
			c.OAuthUseBasicAuthenticationWithAccessCodeGrant();
		});
		app.UseStaticFiles();

		app.UseHttpsRedirection();

		// Routing must precede the rate limiter, authorization and endpoints so they can read the
		// selected endpoint.
		app.UseRouting();
		// After routing: the endpoints' policies (per-user, mcp) are read from the endpoint routing selected.
		var rateLimitingOptions = Configuration.GetSection("RateLimiting").Get<RateLimitingOptions>() ?? new RateLimitingOptions();
		if (rateLimitingOptions.Enabled)
		{
			// Without this middleware, the RequireRateLimiting calls below remain metadata with no
			// effect.
			app.UseRateLimiter();
		}

		app.UseAuthorization();
		app.UseEndpoints(endpoints =>
		{
			endpoints.MapControllerRoute(
				name: "default",
				pattern: "{controller=ServerInfo}/{action=Index}/{id?}").RequireRateLimiting("per-user");
			// The MCP endpoint requires an authenticated caller and uses the "mcp" rate-limit
			// policy.
			endpoints.MapMcp("/mcp").RequireAuthorization().RequireRateLimiting("mcp");
		});

		// Runs once, after the pipeline is built, against the root service provider.
		AccessAttributeMonitor.CheckAccessAttributeAssignment(app.ApplicationServices);
	}
}
