using System;
using System.Security.Cryptography;

namespace TalleRex.Providers.MicrosoftOnline
{
    /// <summary>
    /// Secrets for the provider's application credentials.
    /// </summary>
    public static class MosProviderHelper
    {
        /// <summary>
        /// A fresh random 256-bit key from the system's cryptographic generator, Base64 encoded
        /// (44 characters), as an application password or client secret takes it.
        /// </summary>
        public static string GenerateAes256BitKey()
        {
            var key = new byte[32];
            using (var generator = RandomNumberGenerator.Create())
            {
                generator.GetBytes(key);
            }
            return Convert.ToBase64String(key);
        }
    }
}
