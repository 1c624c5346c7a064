/*
 * Decides whether this Windows machine may take part in the migration by checking two things in
 * turn: that the product type is a workstation and that the EditionID registry value is on a fixed
 * list. A missing key, a missing value or any exception counts as unsupported, and each outcome is
 * logged.
 */
using TalleRex.Desktop.Agent.Common.Service.Model;
using Microsoft.Win32;
using System;
using System.Linq;
using NLog;

namespace TalleRex.Desktop.Agent.Common.Service.Services
{
    public static class WindowsEditionHelper
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Matched against EditionID as whole values, so editions like "Core" or "ProfessionalN"
        /// fail.
        /// </summary>
        private static readonly string[] SupportedEditionIds =
        {
            "Professional",     // Windows 10/11 Pro
            "Enterprise",       // Windows 10/11 Enterprise
            "Education",        // Windows 10/11 Education
            "ProWorkstation",   // Windows 11 Pro for Workstations
            "ProEducation"      // Windows 11 Pro Education
        };

        private const string CURRENT_VERSION_KEY = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion";

        /// <summary>
        /// Returns true if the current Windows edition supports Entra ID migration.
        /// Currently accepts Professional, Enterprise, and Education editions on workstation SKUs.
        /// </summary>
        public static bool IsSupported()
        {
            try
            {
                var info = Singleton<WindowsService>.Inst.WindowsVersionInfo;
                // When version info is null this check is skipped and the registry value alone
                // decides.
                if (info != null && info.ProductType != WindowsVersionInfoProductTypeEnum.WorkStation)
                {
                    Log.Info($"WindowsEditionHelper: ProductType is {info.ProductType} — not a workstation.");
                    return false;
                }

                using (var key = Registry.LocalMachine.OpenSubKey(CURRENT_VERSION_KEY, writable: false))
                {
                    if (key == null)
                    {
                        Log.Warn("WindowsEditionHelper: could not open CurrentVersion registry key.");
                        return false;
                    }

                    var editionId = key.GetValue("EditionID") as string;
                    if (string.IsNullOrEmpty(editionId))
                    {
                        Log.Warn("WindowsEditionHelper: EditionID registry value is empty or missing.");
                        return false;
                    }

                    Log.Info($"WindowsEditionHelper: EditionID = '{editionId}'");

                    // Case-insensitive exact match: "enterprise" passes, "EnterpriseS" does not.
                    var supported = SupportedEditionIds.Any(e =>
                        e.Equals(editionId, StringComparison.OrdinalIgnoreCase));

                    if (!supported)
                        Log.Info($"WindowsEditionHelper: edition '{editionId}' is not supported for Entra ID migration.");

                    return supported;
                }
            }
            catch (Exception ex)
            {
                // Any failure, such as denied registry access, is logged and reported as
                // unsupported rather than thrown.
                Log.Error(ex, "WindowsEditionHelper.IsSupported");
                return false;
            }
        }
    }
}
