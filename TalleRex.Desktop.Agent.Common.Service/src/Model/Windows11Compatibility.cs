using System;
using System.Collections.Generic;
using System.IO;
using System.Management;
using TalleRex.Desktop.Agent.Common.Service.Services;

namespace TalleRex.Desktop.Agent.Common.Service.Model
{
    /// <summary>
    /// Checks the Windows 11 minimum hardware: 64-bit OS, 2 or more cores at 1 GHz or more, 4 GB
    /// memory, 64 GB system drive, and a ready TPM 2.0. Message lists every failed check.
    /// </summary>
    public class Windows11Compatibility
    {
        public class ValidationResult
        {
            public bool IsValid { get; set; }
            public string Message { get; set; }
        }

        private const long GB = 1024L * 1024 * 1024;

        public ValidationResult Validate()
        {
            var failures = new List<string>();
            if (!Environment.Is64BitOperatingSystem)
                failures.Add("64-bit OS required");

            using (var searcher = new ManagementObjectSearcher("SELECT NumberOfCores, MaxClockSpeed FROM Win32_Processor"))
                foreach (ManagementObject cpu in searcher.Get())
                {
                    if (Convert.ToInt32(cpu["NumberOfCores"]) < 2 || Convert.ToInt32(cpu["MaxClockSpeed"]) < 1000)
                        failures.Add("CPU with 2 cores at 1 GHz required");
                    break;
                }

            using (var searcher = new ManagementObjectSearcher("SELECT TotalPhysicalMemory FROM Win32_ComputerSystem"))
                foreach (ManagementObject system in searcher.Get())
                {
                    // Installed 4 GB shows a little less as usable memory.
                    if (Convert.ToInt64(system["TotalPhysicalMemory"]) < 4 * GB - 512L * 1024 * 1024)
                        failures.Add("4 GB RAM required");
                    break;
                }

            var systemDrive = new DriveInfo(Path.GetPathRoot(Environment.SystemDirectory));
            if (systemDrive.TotalSize < 64 * GB)
                failures.Add("64 GB system drive required");

            var tpm = TpmService.Inst.GetTpmInfo();
            if (tpm?.TpmPresent != true || tpm.TpmReady != true || string.IsNullOrEmpty(tpm.ManufacturerVersionFull20))
                failures.Add("TPM 2.0 required");

            return new ValidationResult { IsValid = failures.Count == 0, Message = string.Join("; ", failures) };
        }
    }
}
