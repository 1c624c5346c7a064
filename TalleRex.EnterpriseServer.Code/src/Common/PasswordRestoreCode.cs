using System.Globalization;
using System.Security.Cryptography;

namespace TalleRex.EnterpriseServer.Code.Common;

/// <summary>
/// Represents a password restore code generator
/// </summary>
public static class PasswordRestoreCode
{
    /// <summary>
    /// Generates a 6-digit code for restoring password.
    /// </summary>
    /// <returns>6-digit code.</returns>
    public static string GenerateCode()
    {
        // The upper bound is exclusive, so codes run from 100000 to 999999: always six digits,
        // never a leading zero. Invariant culture keeps the text culture-independent.
        return RandomNumberGenerator.GetInt32(100000, 1000000).ToString(CultureInfo.InvariantCulture);
    }
}
