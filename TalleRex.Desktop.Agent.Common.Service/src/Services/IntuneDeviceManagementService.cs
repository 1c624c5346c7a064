/*
 * When the organization setting enables it and Windows reports the device as Azure AD joined, this
 * removes stale MDM enrollment keys from HKLM, sets the AutoEnrollMDM and UseAADCredentialType
 * policy values to 1, and then runs deviceenroller.exe with /c /AutoEnrollMDM. The cleanup scans
 * the 64-bit and 32-bit registry views separately on 64-bit Windows. In each view it reads the
 * GUID-named subkeys of SOFTWARE\Microsoft\Enrollments and picks those with a DeviceEnroller
 * subkey or a DiscoveryServiceFullURL value. It keeps only keys whose native last-write time is
 * over 48 hours old, and deletes them in a later pass through a writable handle. Each stage
 * catches and logs its own exceptions, so a cleanup failure never stops enrollment.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Win32;
using TalleRex.Desktop.Agent.Common.Services;

namespace TalleRex.Desktop.Agent.Common.Service.Services
{
    public class IntuneDeviceManagementService : Singleton<IntuneDeviceManagementService>
    {

        //https://learn.microsoft.com/en-us/troubleshoot/intune/intune-management/troubleshoot-devices-not-automatically-enroll-mdm
        //AutoEnrollMDM Problems
        //When you set the device to automatically enroll with Intune, you might experience errors that are based on a variety of reasons. For example,
        //network connection issues, Windows version compatibility problems, or configuration settings.

        private IntuneDeviceManagementService()
        {
        }

        /// <summary>
        /// All work runs inside one try, so any exception is logged and the method returns with
        /// enrollment skipped. Nothing is reported back to the caller.
        /// </summary>
        public void IntuneAutoEnrollDevice()
        {
            try
            {
                string policyKey = @"SOFTWARE\Policies\Microsoft\Windows\CurrentVersion\MDM";
                string policyValueAutoEnrollMDM = "AutoEnrollMDM";
                string policyValueUseAADCredentialType = "UseAADCredentialType";

                // This flag gates everything. When it is false, only the start log line is
                // written.
                bool intuneAutoEnrollDevice = Singleton<SystemSettingsService>.Inst.OrgSettings.IntuneAutoEnrollDevice;

                Log.Info($"IntuneAutoEnrollDevice started: intuneAutoEnrollDevice={intuneAutoEnrollDevice}");

                if (intuneAutoEnrollDevice)
                {
                    var azureAdInfo = Singleton<WindowsService>.Inst.GetAzureAdInfo();

                    // A null Azure AD info result counts as not joined.
                    if (azureAdInfo?.AzureAdJoined ?? false)
                    {
                        Log.Info($"IntuneAutoEnrollDevice - turning on");

                        // Cleanup comes before the policy values are set and before enrollment
                        // starts. It swallows its own errors, so the later steps run whether or
                        // not it succeeded.
                        DeleteOldIntuneEnrollmentsFromRegistry();

                        // A DWORD 1 reads back as "1". A missing value (null) or any other value
                        // is rewritten to 1, so the write happens only when the value differs.
                        if (Singleton<RegistryService>.Inst.GetHklmKey(policyKey, policyValueAutoEnrollMDM)?.ToString() != "1")
                        {
                            Singleton<RegistryService>.Inst.SetHklmKey(policyKey, policyValueAutoEnrollMDM, 1, RegistryValueKind.DWord);
                        }

                        if (Singleton<RegistryService>.Inst.GetHklmKey(policyKey, policyValueUseAADCredentialType)?.ToString() != "1")
                        {
                            Singleton<RegistryService>.Inst.SetHklmKey(policyKey, policyValueUseAADCredentialType, 1, RegistryValueKind.DWord);
                        }

                        //enroll

                        var sys32 = Environment.Is64BitOperatingSystem && IntPtr.Size == 4 ?
                            System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), "Sysnative") : Environment.SystemDirectory;

                        // sys32 points to Sysnative when a 32-bit process runs on 64-bit Windows.
                        // Without it, file system redirection would send the System32 path to
                        // SysWOW64 instead of the native deviceenroller.exe.
                        Singleton<ProcessService>.Inst.StartProcess(
                            System.IO.Path.Combine(sys32, "deviceenroller.exe"),
                            "/c /AutoEnrollMDM",
                            ProcessWindowStyle.Hidden,
                            true,
                            false,
                            true
                        );
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, $"IntuneAutoEnrollDevice error");
            }
        }

        /// <summary>
        /// On 64-bit Windows, both views are scanned because the SOFTWARE branch has separate
        /// 64-bit and 32-bit trees. Each per-view pass catches its own errors, so a failure in the
        /// 64-bit view still lets the 32-bit view be cleaned.
        /// </summary>
        private void DeleteOldIntuneEnrollmentsFromRegistry()
        {
            try
            {
                //with deep scan
                if (Environment.Is64BitOperatingSystem)
                {
                    using (RegistryKey hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
                    {
                        DeleteOldIntuneEnrollmentsFromRegistry(hklm);
                    }
                    using (RegistryKey hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
                    {
                        DeleteOldIntuneEnrollmentsFromRegistry(hklm);
                    }
                }
                else
                {
                    DeleteOldIntuneEnrollmentsFromRegistry(Registry.LocalMachine);
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, $"DeleteOldIntuneEnrollmentsFromRegistry error");
            }
        }

        /// <summary>
        /// Returns either an empty list or a list holding enrollmentKey alone. For example, a key
        /// with a DeviceEnroller subkey written 50 hours ago is returned, but the same key written
        /// 10 hours ago is not.
        /// </summary>
        private IEnumerable<string> GetDeleteSubKeys(RegistryKey enrollments, string enrollmentKey, RegistryKey hklm)
        {
            var result = new List<string>();
            using (var subkey = enrollments.OpenSubKey(enrollmentKey, false))
            {
                if (subkey != null)
                {
                    // Either marker is enough to make the key a candidate.
                    if (subkey.GetSubKeyNames().Contains("DeviceEnroller") || subkey.GetValueNames().Contains("DiscoveryServiceFullURL"))
                    {
                        // clean older Intune enrollment with values that can block the new Intune auto-enrollment
                        //check if it is old enough - min 2 days
                        DateTime? modifiedDate = GetHklmClassModifiedDate($"{subkey.Name.Substring("HKEY_LOCAL_MACHINE\\".Length)}", hklm.View == RegistryView.Registry64);
                        // The native lookup gets Name with its "HKEY_LOCAL_MACHINE\" prefix cut
                        // off, because it opens the path relative to the HKLM root. The view flag
                        // follows the handle being scanned.
                        Log.Info($"DeleteOldIntuneEnrollmentsFromRegistry: [{enrollmentKey}].modifiedDate={modifiedDate}");
                        // If the last-write time could not be read, the key is kept.
                        if (modifiedDate != null)
                        {
                            // Example: at 12:00 on a Wednesday the cutoff is 12:00 on Monday, so a
                            // key last written Sunday is deleted. Both sides are local time.
                            if (modifiedDate < DateTime.Now.AddHours(-48))
                            {
                                result.Add(enrollmentKey);
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// A per-key try means a failed delete, such as one denied access, logs a warning and moves
        /// on to the remaining keys. DeleteSubKeyTree removes the whole subtree under each name.
        /// </summary>
        private void DeleteSubKeys(IEnumerable<string> deletedSubKeys, RegistryKey hklm)
        {
            // open as writeable
            using (var mEnrollments = hklm.OpenSubKey(@"SOFTWARE\Microsoft\Enrollments", true))
            {
                foreach (string enrollmentKey in deletedSubKeys)
                {
                    try
                    {
                        Log.Info($"DeleteOldIntuneEnrollmentsFromRegistry: [{enrollmentKey}] deleting...");
                        mEnrollments.DeleteSubKeyTree($"{enrollmentKey}");
                    }
                    catch (Exception ex)
                    {
                        Log.Warn($"DeleteOldIntuneEnrollmentsFromRegistry - failed to delete {enrollmentKey}: {ex}");
                    }
                }
            }
        }

        /// <summary>
        /// Names are gathered first under a read-only handle, and deletion happens only after that
        /// handle is disposed. The count check avoids opening Enrollments for writing when nothing
        /// qualifies.
        /// </summary>
        private void DeleteOldIntuneEnrollmentsFromRegistry(RegistryKey hklm)
        {
            try
            {
                var deletedSubKeys = new List<string>();
                using (var mEnrollments = hklm.OpenSubKey(@"SOFTWARE\Microsoft\Enrollments", false))
                {
                    var enrollmentKeys = mEnrollments.GetSubKeyNames();
                    foreach (string enrollmentKey in enrollmentKeys)
                    {
                        //enrollment key is guid?
                        if (Guid.TryParse(enrollmentKey, out Guid guid))
                        {
                            deletedSubKeys.AddRange(GetDeleteSubKeys(mEnrollments, enrollmentKey, hklm));
                        }
                    }
                }

                if (deletedSubKeys.Count > 0)
                {
                    DeleteSubKeys(deletedSubKeys, hklm);
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, $"DeleteOldIntuneEnrollmentsFromRegistry error");
            }
        }

        /// <summary>
        /// Only lpftLastWriteTime is used from this call. It is a FILETIME read as one Int64 of
        /// 100-nanosecond ticks since 1601 UTC.
        /// </summary>
        [DllImport("advapi32.dll", SetLastError = true)]
        static extern Int32 RegQueryInfoKey(
            UIntPtr hkey,
            StringBuilder lpClass,
            ref uint lpcbClass,
            IntPtr lpReserved,
            out uint lpcSubKeys,
            out uint lpcbMaxSubKeyLen,
            out uint lpcbMaxClassLen,
            out uint lpcValues,
            out uint lpcbMaxValueNameLen,
            out uint lpcbMaxValueLen,
            out uint lpcbSecurityDescriptor,
            out Int64 lpftLastWriteTime
            );

        /// <summary>
        /// The key handle is taken as UIntPtr, so the predefined HKLM root can be passed as a plain
        /// numeric constant.
        /// </summary>
        [DllImport("advapi32.dll", CharSet = CharSet.Auto)]
        public static extern int RegOpenKeyEx(
            UIntPtr hKey,
            string subKey,
            int ulOptions,
            int samDesired,
            out UIntPtr hkResult);


        /// <summary>
        /// Returns the key's last-write time converted to local time. Any failure in opening,
        /// querying or marshalling is logged and yields null.
        /// </summary>
        private DateTime? GetHklmClassModifiedDate(string branch, bool x64)
        {
            try
            {
                int retValue;

                // This is the Win32 predefined handle value for the HKLM root.
                const uint HKEY_LOCAL_MACHINE = 0x80000002u;

                // 0x20019 = KEY_READ
                retValue = RegOpenKeyEx((UIntPtr)HKEY_LOCAL_MACHINE, branch, 0, 0x20019 | (x64 ? 0x0100 : 0x0200), out var hkey);
                // samDesired adds KEY_WOW64_64KEY (0x0100) or KEY_WOW64_32KEY (0x0200), so the key
                // is read from the same view that was scanned. A return of 0 is ERROR_SUCCESS.
                if (retValue == 0)
                {
                    // A null class buffer with length 0 asks for no class string, so only the
                    // counts and the time are filled in.
                    StringBuilder className = null;
                    uint cchClassName = 0;
                    IntPtr reservedClassName = IntPtr.Zero;
                    uint subKeys;
                    uint maxSubKeyLen;
                    uint maxClassLen;
                    uint values;
                    uint maxValueNameLen;
                    uint maxValueLen;
                    uint securityDescriptorSize;
                    Int64 lastWriteTime;

                    retValue = RegQueryInfoKey(hkey, className, ref cchClassName, reservedClassName, out subKeys,
                        out maxSubKeyLen, out maxClassLen, out values, out maxValueNameLen, out maxValueLen,
                        out securityDescriptorSize, out lastWriteTime);
                    if (retValue == 0)
                    {
                        // FromFileTime returns local time, which matches the DateTime.Now
                        // comparison done by the caller.
                        return DateTime.FromFileTime(lastWriteTime);
                    }
                    else
                    {
                        Log.Error($"GetHklmClassModifiedDate: RegQueryInfoKey={retValue}");
                    }
                }
                else
                {
                    Log.Error($"GetHklmClassModifiedDate: RegOpenKeyEx={retValue}");
                }

                return null;
            }
            catch (Exception ex)
            {
                Log.Error(ex, $"GetHklmClassModifiedDate");
                return null;
            }
        }
    }
}
