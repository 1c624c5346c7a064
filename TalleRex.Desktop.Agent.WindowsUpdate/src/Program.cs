/*
 * Runs as a standalone process that installs Windows updates and then reports completion by
 * posting a JSON CommandExecutedCommand to a callback URL given on the command line. Arguments and
 * a stored credential are read first, then updates are installed, then the report is sent. An
 * exception thrown inside the try block is logged and ends the run without a report. The stop
 * message is logged whether or not the run succeeds.
 */
using System;
using TalleRex.Desktop.Agent.Common.Helpers;
using TalleRex.Desktop.Agent.Common.Model;
using TalleRex.Desktop.Agent.Common.Services;
using TalleRex.Desktop.Agent.Common.WebClient;
using TalleRex.Providers.WinAgent.Commands;

namespace TalleRex.Desktop.Agent.WindowsUpdate
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            Log.For(null).Info("TalleRex.Desktop.Agent.WindowsUpdate.exe process starting...");
            try
            {
                // Expects exactly three positional arguments: command id, login, callback URL; the
                // password is read from the credential store. A missing argument or credential or a
                // non-numeric id throws here, is logged by the catch below, and no report is sent.
                int commandId = int.Parse(args[0]);
                string login = args[1];
                string password = CredentialService.Inst.Get("SyteraMapDriveClient", CredentialTypeModel.Generic).Password;
                string callbackUrl = args[2];

                // The password is masked so that it never reaches the log.
                Log.For(null).Info($"Process arguments: {commandId} {login} {"***"} {callbackUrl}");

                // The report below is sent only if this returns without throwing.
                WindowsService.InstallUpdates();

                // The using block disposes the client even when the upload throws.
                using (var client = new JsonWebClient())
                {
                    var serializer = new System.Web.Script.Serialization.JavaScriptSerializer();
                    // If no API key is available, the null-conditional leaves ApiKey null instead
                    // of throwing.
                    var cmd = new CommandExecutedCommand()
                    {
                        CommandId = commandId,
                        Login = login,
                        Password = password,
                        DeviceGuid = Common.Service.Services.GuidService.Inst.GetDeviceGuid(),
                        ApiKey = Common.Service.Services.SystemApiService.Inst.GetApiKey()?.Key
                    };

                    Log.For(null).Info("Send request.");
                    client.UploadString(callbackUrl, serializer.Serialize(cmd));
                }
            }
            catch (Exception exception)
            {
                Log.For(null).Error(exception.Message, exception);
            }
            Log.For(null).Info("TalleRex.Desktop.Agent.WindowsUpdate.exe process stopped.");
        }
    }
}
