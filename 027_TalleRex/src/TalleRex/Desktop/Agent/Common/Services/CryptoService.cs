using System;
using System.Security.Cryptography;
using System.Text;

namespace TalleRex.Desktop.Agent.Common.Services
{
    /// <summary>
    /// Encrypts stored setting values with the machine's data-protection key (DPAPI, machine
    /// scope), as base64 text. Null and empty values pass unchanged.
    /// </summary>
    public class CryptoService : Singleton<CryptoService>
    {
        private CryptoService()
        {
        }

        public string Encrypt(string value)
        {
            if (string.IsNullOrEmpty(value))
                return value;
            byte[] data = ProtectedData.Protect(Encoding.UTF8.GetBytes(value), null, DataProtectionScope.LocalMachine);
            return Convert.ToBase64String(data);
        }

        public string Decrypt(string value)
        {
            if (string.IsNullOrEmpty(value))
                return value;
            byte[] data = ProtectedData.Unprotect(Convert.FromBase64String(value), null, DataProtectionScope.LocalMachine);
            return Encoding.UTF8.GetString(data);
        }
    }
}
