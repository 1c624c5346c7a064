using System;
using System.Security.Cryptography;

namespace TalleRex.Base.Utilities
{
    public static class SecurityUtils
    {
        /// <summary>
        /// A random (version 4) GUID whose bits come from the cryptographic generator, fit for
        /// tokens that must not be guessed.
        /// </summary>
        public static Guid CreateSecureGuid()
        {
            var bytes = new byte[16];
            using (var generator = RandomNumberGenerator.Create())
                generator.GetBytes(bytes);
            bytes[7] = (byte)((bytes[7] & 0x0F) | 0x40);
            bytes[8] = (byte)((bytes[8] & 0x3F) | 0x80);
            return new Guid(bytes);
        }
    }
}
