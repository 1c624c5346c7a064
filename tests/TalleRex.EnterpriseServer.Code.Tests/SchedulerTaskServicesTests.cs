using System;
using System.Linq;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Scheduling;
using Xunit;

namespace TalleRex.EnterpriseServer.Code.Tests
{
    public class SchedulerTaskServicesTests
    {
        /// <summary>
        /// The Scheduler builds a task from the TaskType its ScheduleTasks row stores (CreateInstance: ActivatorUtilities over
        /// the task's constructor): every task of TalleRex.EnterpriseServer.Code must find each service its constructor asks for among those TalleRex.SchedulerService's
        /// Program.ConfigureServices registers. The constructors are not run: some services read SQL Server when built.
        /// </summary>
        [Fact]
        public void EveryTaskFindsItsConstructorsServicesInTheSchedulersServiceCollection()
        {
            var services = new ServiceCollection();
            services.AddSingleton<IConfiguration>(new ConfigurationBuilder().Build());
            services.AddSingleton<IWebHostEnvironment>(provider => null);
            services.AddDeferResolution();
            services.AddScoped<SecurityContext>();
            services.AddScoped<Scheduler>();
            services.RegisterEsServices();
            services.AddMemoryCache();
            services.AddHttpContextAccessor();
            services.AddSingleton(new ApiEnviromentHelper());
            var isService = services.BuildServiceProvider().GetRequiredService<IServiceProviderIsService>();

            var tasks = typeof(Scheduler).Assembly.GetTypes().Where(t => typeof(SchedulerTask).IsAssignableFrom(t) && !t.IsAbstract).ToList();
            var missing = tasks.SelectMany(t => t.GetConstructors().OrderByDescending(c => c.GetParameters().Length).First().GetParameters()
                .Where(p => !isService.IsService(p.ParameterType)).Select(p => $"{t.Name} takes {p.ParameterType.Name}")).ToList();

            Assert.Contains(tasks, t => t.FullName == "TalleRex.EnterpriseServer.Code.SchedulerTasks.GuardedActionRetentionTask");
            Assert.Empty(missing);
        }
    }
}
