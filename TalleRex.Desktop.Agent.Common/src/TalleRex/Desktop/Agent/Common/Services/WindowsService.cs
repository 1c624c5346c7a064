/*
 * Static helpers that reboot the machine through a shell command and install pending updates
 * through WindowsUpdateService.
 */
using System;
using TalleRex.Desktop.Agent.Common.Helpers;

namespace TalleRex.Desktop.Agent.Common.Services
{
    public class WindowsService
    {
        //Reboot operating system after 5 seconds
        public static void RebootSystem()
        {
            Log.For(typeof (WindowsService)).Info("Rebooting system...");
            // /C makes cmd exit after running shutdown; -f closes applications without prompting,
            // and -r restarts instead of powering off.
            ProcessHelper.StartProcess("cmd", @"/C shutdown -f -r -t 5", System.Diagnostics.ProcessWindowStyle.Hidden, true, false, true);
        }

        /// <summary>
        /// Updates are enabled, downloaded and installed only when some are available. Any
        /// exception is logged at Info level and swallowed, so callers never see a failure.
        /// </summary>
        public static void InstallUpdates()
        {
            try
            {
                if (Service.Services.WindowsUpdateService.Inst.IsUpdatesAvailable())
                {
                    Service.Services.WindowsUpdateService.Inst.EnableUpdateServices();
                    // The result of the download step is passed straight to installation.
                    Service.Services.WindowsUpdateService.Inst.InstallUpdates(Service.Services.WindowsUpdateService.Inst.DownloadUpdates());
                }
            }
            catch (Exception ex)
            {
                Log.For(typeof(WindowsService)).Info(ex.Message, ex);
            }
        }
    }
}
