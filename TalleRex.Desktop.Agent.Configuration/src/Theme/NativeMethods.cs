/*
 * Declares the native calls for title bar theming: setting a DWM window attribute, applying a
 * visual theme to a control, and reading the Windows build number through RtlGetVersion.
 */
using System;
using System.Runtime.InteropServices;

namespace TalleRex.Desktop.Agent.Configuration.Theme
{
    /// <summary>
    /// Windows API P/Invoke declarations for title bar theming.
    /// </summary>
    internal static class NativeMethods
    {
        // DWM attribute for title bar dark mode
        internal const int DWMWA_USE_IMMERSIVE_DARK_MODE = 20;
        /// <summary>
        /// Older builds use attribute id 19 for the same dark title bar setting that later builds
        /// read as 20.
        /// </summary>
        internal const int DWMWA_USE_IMMERSIVE_DARK_MODE_BEFORE_20H1 = 19;

        /// <summary>
        /// attrValue is passed by reference, and attrSize must give its size in bytes, which is 4
        /// for an int.
        /// </summary>
        [DllImport("dwmapi.dll", EntryPoint = "DwmSetWindowAttribute")]
        internal static extern int DwmSetWindowAttribute(
            IntPtr hwnd,
            int attr,
            ref int attrValue,
            int attrSize);

        [DllImport("uxtheme.dll", EntryPoint = "SetWindowTheme", CharSet = CharSet.Unicode)]
        internal static extern int SetWindowTheme(
            IntPtr hWnd,
            string pszSubAppName,
            string pszSubIdList);

        /// <summary>
        /// The field order and the 128-character inline string follow the native OSVERSIONINFOW
        /// layout, which RtlGetVersion fills in place.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct OSVERSIONINFOW
        {
            public uint dwOSVersionInfoSize;
            public uint dwMajorVersion;
            public uint dwMinorVersion;
            public uint dwBuildNumber;
            public uint dwPlatformId;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string szCSDVersion;
        }

        [DllImport("ntdll.dll", SetLastError = true)]
        private static extern int RtlGetVersion(ref OSVERSIONINFOW versionInfo);

        /// <summary>
        /// Gets the current Windows build number without triggering
        /// the compatibility shim that Environment.OSVersion applies.
        /// </summary>
        internal static uint GetWindowsBuildNumber()
        {
            // RtlGetVersion reads dwOSVersionInfoSize to know which structure it was given, so the
            // size is set before the call.
            var osInfo = new OSVERSIONINFOW
            {
                dwOSVersionInfoSize = (uint)Marshal.SizeOf<OSVERSIONINFOW>()
            };

            // The returned status is not checked, so if the call fails dwBuildNumber keeps its
            // initial value of 0.
            RtlGetVersion(ref osInfo);
            return osInfo.dwBuildNumber;
        }
    }
}
