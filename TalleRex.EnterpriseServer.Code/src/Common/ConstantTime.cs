/*
 * Compares secrets in constant time and fingerprints them for logs, working on their UTF-8 bytes
 * in both cases.
 */
using System.Security.Cryptography;
using System.Text;

namespace TalleRex.EnterpriseServer.Code.Common;

public static class ConstantTime
{
    /// <summary>
    /// Compares two secrets in constant time (null-aware, UTF-8). Use for any
    /// webhook / token / signature check.
    /// </summary>
    public static bool AreEqual(string? left, string? right)
    {
        // A null on either side is never equal, even when both are null. Strings whose UTF-8 byte
        // lengths differ return false.
        if (left is null || right is null)
        {
            return false;
        }

        return CryptographicOperations.FixedTimeEquals(
            Encoding.UTF8.GetBytes(left),
            Encoding.UTF8.GetBytes(right));
    }

    /// <summary>
    /// Non-reversible SHA-256 hex fingerprint for logging a secret -- never log a raw secret.
    /// </summary>
    public static string Fingerprint(string? secret) =>
        Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(secret ?? string.Empty)));
}
