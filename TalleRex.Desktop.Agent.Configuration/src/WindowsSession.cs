/*
 * Logs off the interactive user through ExitWindowsEx and returns false when the call reports
 * failure or throws.
 */
using System.Runtime.InteropServices;

namespace TalleRex.Desktop.Agent.Configuration
{
    public class WindowsSession
    {
        private const uint EWX_LOGOFF = 0x00000000;
        private const uint EWX_FORCE = 0x00000004;
        private const uint EWX_SHUTDOWN = 0x00000008;

        [DllImport("user32.dll", SetLastError = true)]
        static extern bool ExitWindowsEx(uint uFlags, uint dwReason);

        public static bool LogOffCurrentUser()
        {
            try
            {
                return ExitWindowsEx(EWX_LOGOFF, 0);
            }
            catch
            {
                return false;
            }
        }

        public static bool ForceLogOffCurrentUser()
        {
            try
            {
                // Since EWX_LOGOFF is 0, passing EWX_FORCE alone means a forced log off that ends
                // applications without letting them delay it.
                return ExitWindowsEx(EWX_FORCE, 0);
            }
            catch
            {
                return false;
            }
        }
    }
}
