/*
 * Runs a single agent command for each process start. It takes the command name from the first
 * command-line argument and optional content from the second, then logs the start. It calls the
 * matching method on a shared service instance obtained through Singleton<T>.Inst and logs
 * completion. A missing or unknown command matches no case, so only the two log lines are written.
 * Any exception is caught and logged rather than rethrown.
 */
using TalleRex.Desktop.Agent.Common;
using TalleRex.Desktop.Agent.Common.Model;
using TalleRex.Desktop.Agent.Common.Services;
using TalleRex.Desktop.Agent.Common.User.Services;
using TalleRex.Desktop.Agent.Common.User.Setting;
using NLog;
using System;
using System.Linq;

namespace TalleRex.Desktop.Agent.Communication
{
    internal static class Program
    {
        /// <summary>
        /// ForType is called on every access instead of the logger being stored in a field.
        /// </summary>
        private static ILogger Log { get { return Common.Log.ForType(typeof(Program)); } }

        [STAThread]
        private static void Main()
        {
            try
            {
                // Runs before the switch, so it has already happened whichever command is
                // dispatched.
                ApiService.SetupSecurityProtocol();

                // Index 0 of GetCommandLineArgs is the program path, so the command is at index 1
                // and content at index 2. For example, "app.exe Heartbeat" yields arg "Heartbeat"
                // and null content.
                var args = Environment.GetCommandLineArgs();
                var arg = args.Length > 1 ? args[1] : null;
                // The caller escapes double quotes as &quot; in the content argument, and this
                // turns them back into quotes.
                var content = args.Length > 2 ? args[2]?.Replace("&quot;", "\"") : null;

                Log.Info("-----------------------------------------------------------------------------------------");
                // Content is cut by Ellipsis to 10 so the log does not hold the full value, and it is
                // left out for SetMigrationCredentials, whose content includes the password.
                var loggedContent = content == null || arg == "SetMigrationCredentials" ? null : Common.Log.Ellipsis(content, 10);
                Log.Info("Communication app started with arg0: " + args[0] + ", command: " + arg + ", content: " + loggedContent);

                // Labels built with nameof must equal the method name exactly, so renaming one of
                // those methods changes the accepted command string. A null arg falls through
                // every case.
                switch (arg)
                {
                    case nameof(CommunicationService.Heartbeat):
                        Singleton<CommunicationService>.Inst.Heartbeat();
                        break;
                    case nameof(CommunicationService.FullHeartbeat):
                        Singleton<CommunicationService>.Inst.FullHeartbeat();
                        break;
                    case nameof(RepairService.InitializeOnLogon):
                        Singleton<RepairService>.Inst.InitializeOnLogon();
                        break;
                    case nameof(MapDriveService.Unmap):
                        Singleton<MapDriveService>.Inst.Unmap();
                        break;
                    case nameof(MapDriveService.Remap):
                        Singleton<MapDriveService>.Inst.Remap();
                        break;
                    // Both repair commands call Run and differ only in the forced flag.
                    case "RepairSettings":
                        Singleton<RepairService>.Inst.Run(forced: false);
                        break;
                    case "RepairSettingsForced":
                        Singleton<RepairService>.Inst.Run(forced: true);
                        break;
                    case nameof(UserApiService.SetUpApiKey):
                        Singleton<UserApiService>.Inst.SetUpApiKey();
                        break;
                    // Literal labels such as this one keep their command string when the called
                    // method is renamed.
                    case "CloseOutlook":
                        Singleton<OutlookService>.Inst.CloseOrKillOutlook();
                        break;
                    case nameof(OutlookService.StartOutlook):
                        Singleton<OutlookService>.Inst.StartOutlook();
                        break;
                    case nameof(UserApplicationsUpdateService.SetWingetScheduler):
                        Singleton<UserApplicationsUpdateService>.Inst.SetWingetScheduler();
                        break;
                    case nameof(UserWindowsCleanupService.SetCleanupScheduler):
                        Singleton<UserWindowsCleanupService>.Inst.SetCleanupScheduler();
                        break;
                    case "SetCleanupSchedulerRunForced":
                        Singleton<UserWindowsCleanupService>.Inst.SetCleaunupSchedulerRunForced();
                        break;
                    // Splits only at the first colon, so "alice:pa:ss" gives Username "alice" and
                    // Password "pa:ss". Content with no colon becomes the username with an empty
                    // password. Null content passes null to SetCredentials.
                    case "SetMigrationCredentials":
                        // Receives credentials in format of "username:password" delimited separatedly by ":"
                        UserSettingsHelper.SetCredentials(Singleton<UserSettings>.Inst, UserSettingKeys.MigrationCredentials, 
                            content == null ? null : 
                            new CredentialModel
                            {
                                Username = content.Split(':').First(),
                                Password = string.Join(":", content.Split(':').Skip(1))
                            });
                        break;
                    case "RefreshRemoteApps":
                        Singleton<RemoteAppService>.Inst.SetUpConnection(false);
                        break;
                }

                // Reached only when the handler returns without throwing; otherwise the catch
                // writes the error instead of this line.
                Log.Info("Communication app executed. (command: " + arg + ", content: " + loggedContent + ")");
            }
            catch (Exception ex)
            {
                // The exception is swallowed, so a failed command leaves a record only in the log
                // and the process still ends normally.
                Log.Error(ex, "Unhandled communication app exception.");
            }
        }
    }
}
