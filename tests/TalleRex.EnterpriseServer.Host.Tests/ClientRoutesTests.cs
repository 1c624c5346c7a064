using System;
using System.IO;
using System.Linq;
using System.Reflection.Metadata;
using System.Reflection.Metadata.Ecma335;
using System.Reflection.PortableExecutable;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Routing;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using TalleRex.EnterpriseServer.Client;
using Xunit;

namespace TalleRex.EnterpriseServer.Host.Tests
{
    /// <summary>
    /// The portal and the enterprise server meet: each route the client (TalleRex.EnterpriseServer.Client) posts, every "esX/Method" string its
    /// compiled code holds, is one the server maps as Startup builds its endpoints, or one the README names as unserved.
    /// </summary>
    public class ClientRoutesTests
    {
        [Fact]
        public async Task EveryRouteTheClientPostsIsMappedByTheServerOrNamedUnservedInTheReadme()
        {
            var root = Path.Combine(Path.GetTempPath(), "es-routes-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(root);
            File.Copy(Path.Combine(AppContext.BaseDirectory, "appsettings.json"), Path.Combine(root, "appsettings.json"));
            using var host = await new HostBuilder().ConfigureWebHost(web => web.UseTestServer()
                .UseContentRoot(root).UseStartup<Startup>()).StartAsync();
            var served = host.Services.GetRequiredService<EndpointDataSource>().Endpoints.OfType<RouteEndpoint>()
                .Select(e => e.RoutePattern.RawText.Trim('/')).ToHashSet(StringComparer.OrdinalIgnoreCase);

            using var client = new PEReader(File.OpenRead(typeof(esAuth).Assembly.Location));
            var metadata = client.GetMetadataReader();
            var posted = new System.Collections.Generic.HashSet<string>();
            for (var handle = MetadataTokens.UserStringHandle(1); !handle.IsNil; handle = metadata.GetNextHandle(handle))
                if (Regex.IsMatch(metadata.GetUserString(handle), "^es[A-Za-z0-9]+/"))
                    posted.Add(metadata.GetUserString(handle));

            var repository = new DirectoryInfo(AppContext.BaseDirectory);
            while (!File.Exists(Path.Combine(repository.FullName, "TalleRex.slnx")))
                repository = repository.Parent;
            var readme = File.ReadAllText(Path.Combine(repository.FullName, "README.md"));
            var unserved = Regex.Match(readme, @"## Portal calls the enterprise server does not serve(.*?)\n## ", RegexOptions.Singleline).Groups[1].Value;
            var named = Regex.Matches(unserved, @"`(es\w+/[\w*]+)`").Select(m => m.Groups[1].Value).ToHashSet();

            Assert.Contains("esAuth/Login", posted);
            Assert.Empty(posted.Where(route => !served.Contains(route) && !named.Contains(route)
                && !named.Contains(route.Split('/')[0] + "/*")));
            // What the README names as unserved is unserved.
            Assert.Empty(named.Where(served.Contains));
        }
    }
}
