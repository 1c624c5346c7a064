/*
 * Starts the scheduler as a Windows service. Configuration is built from appsettings.json, an
 * optional appsettings.local.json and environment variables, and is stored in the static
 * Configuration field before ConfigureServices registers that same instance. The code then adds
 * Application Insights telemetry, builds the container and resolves SchedulerService. It grants
 * audit-log database permissions and finally hands control to ServiceBase.Run. Startup failures
 * are written to the event log (or the console) and to startup-error.log, then rethrown.
 * Exceptions that go unhandled later are routed through SchedulerService.LogException.
 */
using Microsoft.ApplicationInsights.DependencyCollector;
using Microsoft.ApplicationInsights.WorkerService;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Log;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.EnterpriseServer.Code.Scheduling;
using System;
using System.Diagnostics;
using System.IO;
using System.ServiceProcess;


namespace TalleRex.SchedulerService
{
    class Program
    {
        public static IConfiguration Configuration;
        public static void Main(string[] args)
        {
            // Subscribing before anything else means exceptions on any thread, during startup or
            // while the service runs, still get logged.
            AppDomain.CurrentDomain.UnhandledException += AllUnhandledExceptions;

            try
            {
                ServiceCollection services = new ServiceCollection();

                // Later sources override earlier ones: environment variables beat
                // appsettings.local.json, which beats appsettings.json. A missing appsettings.json
                // throws, which lands in the startup catch.
                Configuration = new ConfigurationBuilder()
                    .SetBasePath(AppDomain.CurrentDomain.BaseDirectory)
                    .AddJsonFile("appsettings.json", optional: false, reloadOnChange: true)
                    .AddJsonFile("appsettings.local.json", optional: true, reloadOnChange: true)
                    .AddEnvironmentVariables()
                    .Build();
                // The server's own settings (TalleRex.Base.Configuration.Settings) read the same configuration.
                TalleRex.Base.Configuration.Settings.Initialize(Configuration);
                // This must follow the Build call above, because ConfigureServices registers the
                // Configuration field as the IConfiguration singleton.
                ConfigureServices(services);

                #region Telemetry

                // Telemetry is registered before BuildServiceProvider, since registrations added
                // after the provider is built would not be visible to it.
                services.AddApplicationInsightsTelemetryWorkerService(options =>
                {
                    options.EnableDependencyTrackingTelemetryModule = true;
                });

                services.ConfigureTelemetryModule<DependencyTrackingTelemetryModule>((module, o) =>
                {
                    module.EnableSqlCommandTextInstrumentation = true;
                });

                #endregion

                ServiceProvider serviceProvider = services.BuildServiceProvider();

                SchedulerService service = serviceProvider.GetService<SchedulerService>();
                // This runs before ServiceBase.Run. Its own catch swallows errors, so a
                // permissions failure never stops the service from starting.
                ApplyAuditLogDbPermissions(serviceProvider);

                // Blocks for the lifetime of the service.
                ServiceBase.Run(service);
            }
            catch (Exception startupEx)
            {
                LogStartupException(startupEx);
                // Rethrowing after logging lets the process end with the original failure.
                throw;
            }
        }

        /// <summary>
        /// Grants the main DB users permissions on the audit log DB, if one is detected.
        /// </summary>
        private static void ApplyAuditLogDbPermissions(IServiceProvider provider)
        {
            try
            {
                // The scope lets scoped registrations resolve and disposes them when the grant is
                // done.
                using (IServiceScope scope = provider.CreateScope())
                {
                    TalleRex.EnterpriseServer.Code.Data.IDataProvider dp = scope.ServiceProvider.GetRequiredService<TalleRex.EnterpriseServer.Code.Data.IDataProvider>();
                    string auditDb = AuditLogPermissionsHelper.DetectAuditLogDbName(dp.ConnectionString);
                    // A null or empty name means no audit log database was detected, so nothing is
                    // granted.
                    if (String.IsNullOrEmpty(auditDb))
                        return;

                    // Each progress message from the helper is written to the event log as an
                    // Information entry.
                    AuditLogPermissionsHelper.GrantMainDbUsers(dp.ConnectionString, auditDb, msg => WriteToEventLog(msg));
                }
            }
            catch (Exception ex)
            {
                // The error is logged but not rethrown, so startup carries on.
                LogStartupException(ex);
            }
        }

        private static void WriteToEventLog(string message)
        {
            try
            {
                using (EventLog evtLog = new EventLog("TalleRex"))
                {
                    evtLog.Source = "TalleRex";
                    evtLog.WriteEntry(message, EventLogEntryType.Information);
                }
            }
            // Where the event log cannot be written (off Windows there is none), the entry goes to the console.
            catch { Console.WriteLine($"{EventLogEntryType.Information}: {message}"); }
        }

        /// <summary>
        /// Each sink is wrapped in its own try, so failing to write the event log does not prevent
        /// the file append, and the reverse.
        /// </summary>
        private static void LogStartupException(Exception ex)
        {
            // When there is no inner exception, the null-conditional operators leave those two
            // parts empty.
            string message = $"Scheduler failed to start: {ex.Message}. {ex.StackTrace}. " +
                $"Inner: {ex.InnerException?.Message}. {ex.InnerException?.StackTrace}";

            try
            {
                using (EventLog evtLog = new EventLog("TalleRex"))
                {
                    evtLog.Source = "TalleRex";
                    evtLog.WriteEntry(message, EventLogEntryType.Error);
                }
            }
            catch { Console.WriteLine($"{EventLogEntryType.Error}: {message}"); }

            try
            {
                // Each failure is appended as one line with a UTC round-trip ("O") timestamp in
                // the executable's folder.
                System.IO.File.AppendAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "startup-error.log"), $"[{DateTime.UtcNow:O}] {message}{Environment.NewLine}");
            }
            catch { }
        }

        /// <summary>
        /// ExceptionObject need not be an Exception. In that case the as-cast passes null, which
        /// LogException tolerates.
        /// </summary>
        private static void AllUnhandledExceptions(object sender, UnhandledExceptionEventArgs e)
        {
            SchedulerService.LogException(e.ExceptionObject as Exception);
        }

        private static void ConfigureServices(IServiceCollection services)
        {
            // Relative paths used later resolve against the executable's folder rather than the
            // directory the process was started in.
            Directory.SetCurrentDirectory(System.AppDomain.CurrentDomain.BaseDirectory);

            services.AddSingleton<IConfiguration>(Configuration);
            // Any consumer resolving IWebHostEnvironment receives null.
            services.AddSingleton<IWebHostEnvironment>(provider => null);
            
            services.AddDeferResolution();
            services.AddScoped<SecurityContext>();
            services.AddScoped<Scheduler>();
            services.RegisterEsServices();

            services.BuildServiceProvider(true);
            services.AddMemoryCache();
            // Registered as a singleton, so the GetService call in Main yields the single instance
            // that is passed to ServiceBase.Run.
            services.AddSingleton<SchedulerService>();
            services.AddHttpContextAccessor();

            services.AddSingleton(new ApiEnviromentHelper()
            {
            });
        }
    }
}
