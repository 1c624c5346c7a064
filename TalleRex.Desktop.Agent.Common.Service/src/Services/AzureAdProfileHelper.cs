using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Text;

namespace TalleRex.Desktop.Agent.Common.Service.Services
{
    /// <summary>
    /// Thin P/Invoke wrapper around the Windows userenv.dll CreateProfile API,
    /// used to create a local user profile for a given SID.
    /// </summary>
    public static class AzureAdProfileHelper
    {
        [DllImport("userenv.dll", CharSet = CharSet.Unicode)]
        private static extern int CreateProfile(
            [MarshalAs(UnmanagedType.LPWStr)] string pszUserSid,
            [MarshalAs(UnmanagedType.LPWStr)] string pszUserName,
            [Out] StringBuilder pszProfilePath,
            int cchProfilePath);

        /// <summary>
        /// Creates a user profile for the given SID and username and returns the
        /// resolved profile path.
        /// Throws <see cref="System.ComponentModel.Win32Exception"/> for any non-zero
        /// result, including when the profile already exists.
        /// </summary>
        public static string CreateProfileBySid(string sidString, string username)
        {
            // MAX_PATH-sized buffer; the capacity passed in tells the API how many characters it
            // may write.
            var pathBuffer = new StringBuilder(260);
            int pathLen = pathBuffer.Capacity;

            int hr = CreateProfile(sidString, username, pathBuffer, pathLen);

            // CreateProfile returns an HRESULT, so any non-zero value, including the
            // already-exists case, raises a Win32Exception.
            if (hr != 0)
            {
                throw new Win32Exception(hr,
                    "CreateProfile failed for SID=" + sidString + ", user=" + username);
            }

            return pathBuffer.ToString();
        }
    }
}
