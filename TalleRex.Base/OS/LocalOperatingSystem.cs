using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Win32;
using TalleRex.Base.OS.Contracts;

namespace TalleRex.Base.OS
{
    /// <summary>
    /// A system other than Windows.
    /// </summary>
    public class LocalOperatingSystem : IOperatingSystem
    {
    }

    /// <summary>
    /// Local Windows: the machine SID is the SID of the machine's own account domain, the machine GUID
    /// the one Windows keeps under HKLM\SOFTWARE\Microsoft\Cryptography.
    /// </summary>
    public class LocalWindowsOperatingSystem : LocalOperatingSystem, ILocalWindowsOperatingSystem
    {
        public string GetMachineSid()
        {
            int sidSize = 0, domainSize = 0;
            LookupAccountName(null, Environment.MachineName, null, ref sidSize, null, ref domainSize, out _);
            var sid = new byte[sidSize];
            var domain = new StringBuilder(domainSize);
            if (!LookupAccountName(null, Environment.MachineName, sid, ref sidSize, domain, ref domainSize, out _))
                throw new Win32Exception(Marshal.GetLastWin32Error());
            if (!ConvertSidToStringSid(sid, out var text))
                throw new Win32Exception(Marshal.GetLastWin32Error());
            return text;
        }

        public Guid? GetMachineGuid()
        {
            using (var key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64).OpenSubKey(@"SOFTWARE\Microsoft\Cryptography"))
            {
                var value = key?.GetValue("MachineGuid") as string;
                return Guid.TryParse(value, out var guid) ? guid : (Guid?)null;
            }
        }

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool LookupAccountName(string systemName, string accountName, byte[] sid, ref int sidSize,
            StringBuilder domainName, ref int domainSize, out int use);

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool ConvertSidToStringSid(byte[] sid, out string stringSid);
    }
}
