/*
 * Configures NLog in code so that Info and above go to the console and Debug and above to a daily
 * file under a relative Logs folder, then runs one update pass and exits.
 */
using NLog;
using NLog.Config;
using NLog.Layouts;
using NLog.Targets;

namespace TalleRex.Desktop.Agent.ApplicationsUpdater
{
    class Program
    {
        static void Main(string[] args)
        {
            var config = new LoggingConfiguration();
            var layout = "${longdate}|${level:uppercase=true}|${message:withexception=true}";

            var logfile = new FileTarget("logfile") { 
                FileName = @"Logs\${date:format=yyyMMdd}-AppsUpdater.log", 
                Layout = layout
            };
            var logconsole = new ConsoleTarget("logconsole") { Layout = layout };

            config.AddRule(LogLevel.Info, LogLevel.Fatal, logconsole);
            config.AddRule(LogLevel.Debug, LogLevel.Fatal, logfile);

            // Assigned before ApplicationsUpdater is created, so its loggers write to these
            // targets.
            LogManager.Configuration = config;

            var appsUpdater = new ApplicationsUpdater();
            appsUpdater.Update();
        }
    }
}
