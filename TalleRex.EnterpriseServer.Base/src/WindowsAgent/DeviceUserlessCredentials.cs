using System;
using System.Security.Cryptography;

namespace TalleRex.EnterpriseServer.Base.WindowsAgent
{
    /// <summary>
    /// The userless provisioning key of an organization's devices: the mail domain it is for, the key and when it expires.
    /// </summary>
    public class DeviceUserlessCredentials
    {
        public string DomainName { get; set; }

        public string Key { get; set; }

        public DateTime ExpirationUtcTime { get; set; }

        public UserlessKeyLifetime UserlessKeyLifetime { get; set; }

        /// <summary>
        /// Sets a new random key (32 bytes, as hex) that expires at the given UTC time.
        /// </summary>
        public void GenerateNewKey(DateTime expirationUtcTime)
        {
            var bytes = new byte[32];
            using (var random = RandomNumberGenerator.Create())
                random.GetBytes(bytes);
            Key = BitConverter.ToString(bytes).Replace("-", string.Empty).ToLowerInvariant();
            ExpirationUtcTime = expirationUtcTime;
        }
    }
}
