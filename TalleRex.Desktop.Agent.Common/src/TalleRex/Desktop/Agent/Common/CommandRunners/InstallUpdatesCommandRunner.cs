/*
 * Launches the separate Windows update executable from the agent's own folder, passing it the
 * command id, the stored credential's username and the API's command-executed URL. It first
 * requires the credential, then builds the URL from the API base held in the registry, and starts
 * the process hidden with runas only when no process of that name is running yet. Errors inside
 * the try are logged, and the method then always throws WindowsServiceException.
 */
using System;
using System.Diagnostics;
using TalleRex.Providers.WinAgent.Commands;
using TalleRex.Desktop.Agent.Common.Attributes;
using TalleRex.Desktop.Agent.Common.Exceptions.Services;
using TalleRex.Desktop.Agent.Common.Helpers;
using TalleRex.Desktop.Agent.Common.Services;

namespace TalleRex.Desktop.Agent.Common.CommandRunners
{
    [CommandRunner(typeof(InstallUpdatesCommand))]
    public class InstallUpdatesCommandRunner : ICommandRunner
    {
        public void Execute(object command, int commandId)
        {
            try
            {
                Log.For(typeof(InstallUpdatesCommandRunner)).Info($"Executing windows update command...");

                var credentialsService = new CredentialService();
                var credentials = credentialsService.Get("SyteraMapDriveClient");
                // A missing credential throws here, but the catch below logs it, so control still
                // reaches the final throw.
                if (credentials == null)
                {
                    Log.For(typeof(InstallUpdatesCommandRunner)).Info($"Credentials is empty.");
                    throw new WindowsServiceException($"Credentials is empty.");
                }

                Log.For(typeof(InstallUpdatesCommandRunner)).Info($"Get command executed url.");
                // The path is appended as is, so a base ending in a slash gives a double slash
                // before api.
                var url = ApiHelper.GetApiFromRegistry() + "/api/device/commandexecuted";
                Log.For(null).Info($"Command executed url: {url}.");

                Log.For(typeof(InstallUpdatesCommandRunner))
                    .Info(
                        $"Command data: {commandId} {credentials.Username} {url}");
                var processes = Process.GetProcessesByName("TalleRex.Desktop.Agent.WindowsUpdate");

                Log.For(typeof(InstallUpdatesCommandRunner))
                    .Info($"Windows update processes count: {processes.Length}");

                var processPath = AppDomain.CurrentDomain.BaseDirectory + "TalleRex.Desktop.Agent.WindowsUpdate.exe";

                Log.For(typeof(InstallUpdatesCommandRunner))
                    .Info($"Windows update processes path: {processPath}.");

                // An update process already running is left alone, so a repeated command does not
                // start a second one.
                if (processes.Length == 0)
                {
                    // Arguments are space-separated in the order commandId, username, url, so a
                    // value containing spaces would shift the later fields. The password stays off the
                    // command line: the update process reads it from the credential store itself.
                    AppHelper.GetServiceManager().StartProcess(processPath,
                        $"{commandId} {credentials.Username} {url}", ProcessWindowStyle.Hidden,
                        "runas", true);
                }
            }
            catch (Exception ex)
            {
                Log.For(typeof(InstallUpdatesCommandRunner)).Error(ex.Message, ex);
            }

            // Every path reaches this throw, a successful launch included, so callers always
            // receive this exception.
            throw new WindowsServiceException("Windows update process launched.");
        }
    }
}
