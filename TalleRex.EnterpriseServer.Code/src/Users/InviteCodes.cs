using System.Security.Cryptography;
using System.Text;

namespace TalleRex.EnterpriseServer.Code.Users
{
    /// <summary>
    /// Invite codes bind the code to the pending account's identity. Format (v2):
    /// "v2|&lt;username&gt;|&lt;fingerprint&gt;" - the fingerprint is a non-reversible SHA-256 of the
    /// pending account's password hash and salt, so the code does not expose the stored hashes.
    /// </summary>
    internal static class InviteCodes
    {
        private const string Prefix = "v2|";
        private const string DeadFingerprint = "-";

        public static string Create(string username, string passwordHash, string passwordSalt) =>
            Prefix + username + "|" + Fingerprint(passwordHash, passwordSalt);

        /// <summary>Invalidated code - never matches a fingerprint.</summary>
        public static string CreateDead(string username) => Prefix + username + "|" + DeadFingerprint;

        public static bool IsCurrentFormat(string code) =>
            code != null && code.StartsWith(Prefix, global::System.StringComparison.Ordinal);

        public static bool TryParse(string code, out string username, out string fingerprint)
        {
            username = null;
            fingerprint = null;

            if (!IsCurrentFormat(code))
                return false;

            // The last '|' is taken as the separator, because Base64 fingerprints never contain
            // '|' while a username might.
            int separator = code.LastIndexOf('|');

            // Need a non-empty username between the prefix and the separator and a non-empty suffix.
            if (separator <= Prefix.Length - 1 || separator == code.Length - 1)
                return false;

            username = code.Substring(Prefix.Length, separator - Prefix.Length);
            fingerprint = code.Substring(separator + 1);

            // Rejects "v2||fp", where the separator directly follows the prefix and the username
            // is empty.
            return username.Length > 0;
        }

        public static bool Matches(string fingerprint, string passwordHash, string passwordSalt)
        {
            if (string.IsNullOrEmpty(fingerprint))
                return false;

            // A fixed-time comparison keeps response timing from revealing how many leading
            // characters matched.
            return CryptographicOperations.FixedTimeEquals(
                Encoding.UTF8.GetBytes(fingerprint),
                Encoding.UTF8.GetBytes(Fingerprint(passwordHash, passwordSalt)));
        }

        /// <summary>
        /// The "|" between hash and salt keeps ("ab","c") and ("a","bc") from hashing to the same
        /// input.
        /// </summary>
        private static string Fingerprint(string passwordHash, string passwordSalt) =>
            Convert.ToBase64String(SHA256.HashData(Encoding.UTF8.GetBytes(passwordHash + "|" + passwordSalt)));
    }
}
