using System;
using System.Security;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.ApplicationParts;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using TalleRex.EnterpriseServer.Controllers;
using TalleRex.EnterpriseServer.Infrastructure.Security;
using Xunit;

namespace TalleRex.EnterpriseServer.Controllers
{
    // An action without any Access attribute, in the namespace the start's check inspects.
    [Route("[controller]/[action]")]
    public class esUnsecuredProbeController : ControllerBase
    {
        [HttpPost]
        public int Count() => 1;
    }
}

namespace TalleRex.EnterpriseServer.Host.Tests
{
    /// <summary>
    /// The start's check that every controller action carries an Access attribute (Startup.Configure ends with
    /// it), over the server's routes as UseEndpoints maps them.
    /// </summary>
    public class AccessAttributeMonitorTests
    {
        private static IServiceProvider Routes(bool withUnsecuredProbe)
        {
            var host = new HostBuilder().ConfigureWebHost(web => web.UseTestServer()
                .ConfigureServices(services => services.AddControllers()
                    .ConfigureApplicationPartManager(parts =>
                    {
                        parts.ApplicationParts.Clear();
                        parts.ApplicationParts.Add(new AssemblyPart(typeof(esSystemController).Assembly));
                        if (withUnsecuredProbe)
                            parts.ApplicationParts.Add(new AssemblyPart(typeof(esUnsecuredProbeController).Assembly));
                    }))
                .Configure(app => app.UseRouting().UseEndpoints(endpoints =>
                    endpoints.MapControllerRoute("default", "{controller=ServerInfo}/{action=Index}/{id?}"))))
                .Start();
            return host.Services;
        }

        [Fact]
        public void TheServersControllersPassAndAnUnsecuredActionStopsTheStart()
        {
            AccessAttributeMonitor.CheckAccessAttributeAssignment(Routes(false));

            var refusal = Assert.Throws<SecurityException>(() => AccessAttributeMonitor.CheckAccessAttributeAssignment(Routes(true)));
            Assert.Contains("esUnsecuredProbeController", refusal.Message);
        }
    }
}
