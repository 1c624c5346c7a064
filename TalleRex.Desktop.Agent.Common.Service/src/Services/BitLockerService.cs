using System;
using System.Management;

namespace TalleRex.Desktop.Agent.Common.Service.Services
{
    /// <summary>
    /// Tells whether BitLocker protects a volume (Win32_EncryptableVolume.ProtectionStatus 1).
    /// A failed query counts as not enabled.
    /// </summary>
    public class BitLockerService : Singleton<BitLockerService>
    {
        private BitLockerService()
        {
        }

        /// <param name="driveLetter">The drive as WMI's logical disk names it, e.g. "C:".</param>
        public bool IsBitLockerEnabled(string driveLetter)
        {
            try
            {
                var scope = new ManagementScope(@"\\.\root\CIMV2\Security\MicrosoftVolumeEncryption");
                var query = new ObjectQuery($"SELECT ProtectionStatus FROM Win32_EncryptableVolume WHERE DriveLetter = '{driveLetter}'");
                using (var searcher = new ManagementObjectSearcher(scope, query))
                {
                    foreach (ManagementObject volume in searcher.Get())
                        return Convert.ToUInt32(volume["ProtectionStatus"]) == 1;
                }
            }
            catch (Exception e)
            {
                Log.Warn(e, $"IsBitLockerEnabled {driveLetter} failed");
            }
            return false;
        }
    }
}
