using System;
using System.Security.Cryptography;
using System.Text;

namespace TalleRex.Desktop.Agent.Common.Services
{
    /// <summary>
    /// Encrypts stored setting values with the machine's data-protection key (DPAPI, machine
    /// scope), as base64 text. Null and empty values pass unchanged. What the agent and the
    /// enterprise server exchange uses the server's agent scheme (EncryptForAgent/DecryptForAgent).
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

        /// <summary>
        /// The enterprise server's agent scheme (its CryptoUtils.EncryptForAgent): AES with the key and IV derived
        /// from the agent key (PBKDF2, SHA-256), as base64 text. The server reads it with DecryptForAgent.
        /// </summary>
        public string EncryptForAgent(string value)
        {
            if (value == null)
                return null;
            using (var aes = Aes.Create())
            using (var encryptor = CreateAgentTransform(aes, true))
            {
                var bytes = Encoding.UTF8.GetBytes(value);
                return Convert.ToBase64String(encryptor.TransformFinalBlock(bytes, 0, bytes.Length));
            }
        }

        /// <summary>Reads what the server's CryptoUtils.EncryptForAgent wrote (e.g. a ChangeCredentials password).</summary>
        public string DecryptForAgent(string value)
        {
            if (string.IsNullOrEmpty(value))
                return value;
            using (var aes = Aes.Create())
            using (var decryptor = CreateAgentTransform(aes, false))
            {
                var bytes = Convert.FromBase64String(value);
                return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(bytes, 0, bytes.Length));
            }
        }

        private static ICryptoTransform CreateAgentTransform(Aes aes, bool encrypt)
        {
            using (var derive = new Rfc2898DeriveBytes("AGENT_KEY_PASSWORD_PLACEHOLDER", Encoding.UTF8.GetBytes("AGENT_KEY_SALT_PLACEHOLDER"), 100000, HashAlgorithmName.SHA256))
            {
                var keyAndIv = derive.GetBytes(48);
                var key = new byte[32];
                var iv = new byte[16];
                Array.Copy(keyAndIv, key, 32);
                Array.Copy(keyAndIv, 32, iv, 0, 16);
                return encrypt ? aes.CreateEncryptor(key, iv) : aes.CreateDecryptor(key, iv);
            }
        }
    }
}
