using System;
using System.Runtime.InteropServices;
using System.Text;

namespace TalleRex.Desktop.Agent.Common.Helpers.WindowsHelpers
{
    /// <summary>
    /// The Windows credential store (advapi32 CredRead/CredWrite/CredDelete) and its credential
    /// type numbers.
    /// </summary>
    public static class Credential
    {
        public const uint CRED_TYPE_GENERIC = 1;
        public const uint CRED_TYPE_DOMAIN_PASSWORD = 2;
        public const uint CRED_TYPE_DOMAIN_CERTIFICATE = 3;
        private const uint CRED_PERSIST_LOCAL_MACHINE = 2;

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct NativeCredential
        {
            public uint Flags;
            public uint Type;
            public string TargetName;
            public string Comment;
            public System.Runtime.InteropServices.ComTypes.FILETIME LastWritten;
            public uint CredentialBlobSize;
            public IntPtr CredentialBlob;
            public uint Persist;
            public uint AttributeCount;
            public IntPtr Attributes;
            public string TargetAlias;
            public string UserName;
        }

        [DllImport("advapi32.dll", EntryPoint = "CredReadW", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool CredRead(string target, uint type, uint reservedFlag, out IntPtr credential);

        [DllImport("advapi32.dll", EntryPoint = "CredWriteW", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool CredWrite(ref NativeCredential credential, uint flags);

        [DllImport("advapi32.dll", EntryPoint = "CredDeleteW", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool CredDelete(string target, uint type, uint flags);

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern void CredFree(IntPtr buffer);

        /// <summary>
        /// Returns false when the store holds no entry for the target.
        /// </summary>
        public static bool Read(string target, uint type, out string userName, out string password)
        {
            userName = null;
            password = null;
            if (!CredRead(target, type, 0, out IntPtr pointer))
                return false;
            try
            {
                var native = (NativeCredential)Marshal.PtrToStructure(pointer, typeof(NativeCredential));
                userName = native.UserName;
                password = native.CredentialBlobSize > 0
                    ? Marshal.PtrToStringUni(native.CredentialBlob, (int)native.CredentialBlobSize / 2)
                    : null;
                return true;
            }
            finally
            {
                CredFree(pointer);
            }
        }

        public static void Write(string target, uint type, string userName, string password)
        {
            byte[] blob = Encoding.Unicode.GetBytes(password ?? string.Empty);
            var native = new NativeCredential
            {
                Type = type,
                TargetName = target,
                UserName = userName,
                CredentialBlobSize = (uint)blob.Length,
                CredentialBlob = Marshal.StringToCoTaskMemUni(password ?? string.Empty),
                Persist = CRED_PERSIST_LOCAL_MACHINE
            };
            try
            {
                if (!CredWrite(ref native, 0))
                    throw new System.ComponentModel.Win32Exception(Marshal.GetLastWin32Error());
            }
            finally
            {
                Marshal.FreeCoTaskMem(native.CredentialBlob);
            }
        }

        public static void Delete(string target, uint type)
        {
            CredDelete(target, type, 0);
        }
    }
}
