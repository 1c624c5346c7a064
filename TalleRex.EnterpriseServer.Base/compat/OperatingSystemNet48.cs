using System;

namespace TalleRex.EnterpriseServer.Base.Licensing
{
    /// <summary>
    /// Built for net48 only: OperatingSystem.IsWindows() came with .NET 5, and LicenseManager.CheckLicense
    /// calls it; the portal (net48) builds LicenseFile.cs too. Same answer from the platform id.
    /// </summary>
    internal static class OperatingSystemNet48
    {
        extension(OperatingSystem)
        {
            public static bool IsWindows()
            {
                return Environment.OSVersion.Platform == PlatformID.Win32NT;
            }
        }
    }
}
