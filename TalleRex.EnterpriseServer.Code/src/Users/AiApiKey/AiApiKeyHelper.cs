/*
 * Generates random API keys made of the marker, a hex identifier, an underscore and a secret, and
 * recovers the prefix from a raw key. Both random parts come from RandomNumberGenerator.
 */
using System;
using System.Security.Cryptography;

namespace TalleRex.EnterpriseServer.Code.Users.AiApiKey
{
    public static class AiApiKeyHelper
    {
        public const string KeyPrefixMarker = "brilalin_";

        private const int PrefixIdLen = 8;
        private const int SecretBytes = 18;

        public static void CreateRawKey(out string prefix, out string rawKey)
        {
            // The prefix is "brilalin_" plus 8 lowercase hex characters, 12 characters in all, and
            // never contains a second '_'.
            prefix = KeyPrefixMarker + RandomHex(PrefixIdLen);
            var secret = RandomUrlSafeBase64(SecretBytes);
            rawKey = prefix + "_" + secret;
        }

        /// <summary>
        /// Returns null for empty input, input without the marker, or input with fewer than two
        /// underscores from the marker on.
        /// </summary>
        public static string TryParsePrefix(string rawKey)
        {
            if (string.IsNullOrWhiteSpace(rawKey))
                return null;
            if (!rawKey.StartsWith(KeyPrefixMarker, StringComparison.Ordinal))
                return null;

            // The search starts at the marker's own trailing underscore, so the second match is
            // the separator after the hex identifier. Underscores inside the secret come later and
            // are never reached.
            var first = rawKey.IndexOf('_', KeyPrefixMarker.Length - 1);
            if (first < 0)
                return null;
            var second = rawKey.IndexOf('_', first + 1);
            if (second < 0)
                return null;

            return rawKey.Substring(0, second);
        }

        private static string RandomHex(int chars)
        {
            // The byte count rounds up so an odd character count still gets enough hex; 8
            // characters need 4 bytes.
            var bytes = new byte[(chars + 1) / 2];
            RandomNumberGenerator.Fill(bytes);
            return Convert.ToHexString(bytes).ToLowerInvariant().Substring(0, chars);
        }

        private static string RandomUrlSafeBase64(int byteCount)
        {
            var bytes = new byte[byteCount];
            RandomNumberGenerator.Fill(bytes);
            // 18 bytes encode to 24 base64 characters with no padding. The swaps make the secret
            // URL safe, but '/' becomes '_', so secrets may contain underscores.
            return Convert.ToBase64String(bytes)
                .Replace('+', '-')
                .Replace('/', '_')
                .TrimEnd('=');
        }
    }
}
