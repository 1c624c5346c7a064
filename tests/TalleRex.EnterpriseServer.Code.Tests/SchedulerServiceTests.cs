using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace TalleRex.EnterpriseServer.Code.Tests
{
    public class SchedulerServiceTests
    {
        [Fact]
        public void The_service_shows_its_database_wait_and_stops_on_SIGTERM_while_it_starts()
        {
            if (OperatingSystem.IsWindows())
                return;
            // Its own executable (beside this test's output, in TalleRex.SchedulerService's folder), as the README starts it; nothing listens
            // on port 1, so the database wait begins at once.
            var folder = AppContext.BaseDirectory.Replace(Path.Combine("tests", "TalleRex.EnterpriseServer.Code.Tests"), "TalleRex.SchedulerService");
            var start = new ProcessStartInfo(Path.Combine(folder, "TalleRex.SchedulerService")) { RedirectStandardOutput = true };
            start.Environment["ConnectionStrings__EnterpriseServer"] = "Server=tcp:127.0.0.1,1;Database=TalleRex;User ID=sa;Password=x;Connect Timeout=1;Encrypt=false";
            start.Environment["DOTNET_USE_POLLING_FILE_WATCHER"] = "1";
            using var service = Process.Start(start);
            var output = new StringBuilder();
            try
            {
                var waiting = Task.Run(() =>
                {
                    for (string line; (line = service.StandardOutput.ReadLine()) != null;)
                        if (output.AppendLine(line).ToString().Contains("Scheduler waiting for database"))
                            return;
                });
                Assert.True(waiting.Wait(TimeSpan.FromSeconds(90)), output.ToString());

                Process.Start("kill", "-TERM " + service.Id).WaitForExit();

                Assert.True(service.WaitForExit(10000));
                output.Append(service.StandardOutput.ReadToEnd());
                Assert.StartsWith("SchedulerService: starting", output.ToString());
                Assert.Contains("SchedulerService: stopped while starting", output.ToString());
            }
            finally
            {
                if (!service.HasExited)
                    service.Kill();
            }
        }
    }
}
