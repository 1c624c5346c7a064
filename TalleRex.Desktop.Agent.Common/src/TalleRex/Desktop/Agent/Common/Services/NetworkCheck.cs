/*
 * Reports whether Windows considers the machine connected, by calling the WinINet
 * InternetGetConnectedState function and discarding the flags it returns.
 */
using System.Runtime.InteropServices;

namespace TalleRex.Desktop.Agent.Common.Services
{
    public static class NetworkCheck
    {
        [DllImport("wininet.dll")]
        private static extern bool InternetGetConnectedState(out int flags, int reserved);

        public static bool IsInternetAvailable() => InternetGetConnectedState(out _, 0);
    }
}
