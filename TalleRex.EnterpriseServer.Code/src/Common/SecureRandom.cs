using System;
using System.Security.Cryptography;

namespace TalleRex.EnterpriseServer.Code.Common;

/// <summary>
/// Centralized source of cryptographically secure randomness for the codebase.
/// <para>
/// Wraps <see cref="RandomNumberGenerator" /> and exposes an API similar to
/// <see cref="Random" /> (<see cref="Next(int)" /> / <see cref="Next(int, int)" />) so it can replace
/// a bare <c>new Random()</c> for non-trivial values. It also adds a few
/// token helpers (<see cref="GetString(int, string)" />, <see cref="GetDigits(int)" />,
/// <see cref="GetSixDigitCode()" />, <see cref="GetBytes(int)" />) for tokens, reset codes and OTPs.
/// </para>
/// </summary>
public static class SecureRandom
{
    /// <summary>
    /// Returns a cryptographically secure random integer that is at least
    /// <paramref name="minInclusive" /> and less than <paramref name="maxExclusive" />.
    /// Returns <paramref name="minInclusive" /> when the range is empty.
    /// </summary>
    public static int Next(int minInclusive, int maxExclusive)
    {
        // An empty or inverted range returns minInclusive instead of throwing; for example,
        // Next(5, 5) and Next(5, 3) both return 5.
        return maxExclusive <= minInclusive
            ? minInclusive
            : RandomNumberGenerator.GetInt32(minInclusive, maxExclusive);
    }

    /// <summary>
    /// Returns a non-negative cryptographically secure random integer that is less than
    /// <paramref name="maxExclusive" /> (and greater than or equal to 0).
    /// </summary>
    public static int Next(int maxExclusive)
    {
        // A zero or negative maxExclusive returns 0.
        return Next(0, maxExclusive);
    }

    /// <summary>
    /// Generates a cryptographically secure random string of the given length, built by picking
    /// characters uniformly from the given alphabet (see <see cref="RandomNumberGenerator.GetInt32(int)" />,
    /// which avoids modulo bias). Useful for tokens, reset codes and login identifiers.
    /// </summary>
    public static string GetString(int length, string alphabet)
    {
        // The alphabet is checked before the length, so an empty alphabet throws even when length
        // is 0.
        if (string.IsNullOrEmpty(alphabet))
        {
            throw new ArgumentException("The alphabet is empty.", nameof(alphabet));
        }

        // A negative length gives an empty string.
        var chars = new char[Math.Max(length, 0)];
        for (var i = 0; i < chars.Length; i++)
        {
            // Each position picks uniformly from the alphabet, so a character listed twice is
            // chosen twice as often.
            chars[i] = alphabet[RandomNumberGenerator.GetInt32(alphabet.Length)];
        }

        return new string(chars);
    }

    /// <summary>
    /// Generates a cryptographically secure string made of decimal digits ("0"-"9") of the given length.
    /// </summary>
    public static string GetDigits(int digits)
    {
        return GetString(digits, "0123456789");
    }

    /// <summary>
    /// Generates a cryptographically secure 6-digit code in the [100000, 999999] range (no leading zero),
    /// suitable for password reset codes and one-time codes.
    /// </summary>
    public static string GetSixDigitCode()
    {
        // Same 100000–999999 range as PasswordRestoreCode.GenerateCode, so always six digits.
        return RandomNumberGenerator.GetInt32(100000, 1000000).ToString();
    }

    /// <summary>
    /// Returns <paramref name="count" /> cryptographically secure random bytes.
    /// </summary>
    public static byte[] GetBytes(int count)
    {
        // A count of 0 gives an empty array. A negative count throws when the array is created.
        var bytes = new byte[count];
        RandomNumberGenerator.Fill(bytes);
        return bytes;
    }

    /// <summary>
    /// Fisher-Yates shuffle driven by the cryptographic RNG. Used to produce a uniformly random ordering
    /// of a set of values.
    /// </summary>
    public static void Shuffle<T>(T[] array)
    {
        for (var i = array.Length - 1; i > 0; i--)
        {
            // The range includes i itself, so an element may stay in place; this is required for
            // every ordering to be equally likely.
            var j = RandomNumberGenerator.GetInt32(i + 1);
            (array[i], array[j]) = (array[j], array[i]);
        }
    }
}
