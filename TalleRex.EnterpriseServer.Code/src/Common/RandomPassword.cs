using System;
using System.Security.Cryptography;

namespace TalleRex.EnterpriseServer.Code.Common;

/// <summary>
/// Generates passwords that meet an organization's password policy: the given length with at least the given number of
/// upper-case letters, digits and symbols, the rest lower-case letters, in random order from a cryptographic source.
/// </summary>
/// <remarks>Registered as a singleton (ServiceCollectionHelper); it holds no state.</remarks>
public class RandomPassword
{
    private const string Uppercase = "ABCDEFGHJKLMNPQRSTUVWXYZ";
    private const string Lowercase = "abcdefghijkmnopqrstuvwxyz";
    private const string Digits = "23456789";
    private const string Symbols = "!@#$%^&*?_-+=";

    /// <summary>
    /// Returns an empty string when no password can meet the request (a length of zero or below, or more required
    /// characters than the length holds).
    /// </summary>
    public string GeneratePassword(int length, int uppercaseCount, int numbersCount, int symbolsCount)
    {
        uppercaseCount = Math.Max(uppercaseCount, 0);
        numbersCount = Math.Max(numbersCount, 0);
        symbolsCount = Math.Max(symbolsCount, 0);

        if (length <= 0 || uppercaseCount + numbersCount + symbolsCount > length)
        {
            return string.Empty;
        }

        var chars = new char[length];
        var position = 0;

        position = Fill(chars, position, uppercaseCount, Uppercase);
        position = Fill(chars, position, numbersCount, Digits);
        position = Fill(chars, position, symbolsCount, Symbols);
        Fill(chars, position, length - position, Lowercase);

        // Fisher-Yates, so the required characters do not stand at fixed places.
        for (var i = chars.Length - 1; i > 0; i--)
        {
            var j = RandomNumberGenerator.GetInt32(i + 1);
            (chars[i], chars[j]) = (chars[j], chars[i]);
        }

        return new string(chars);
    }

    private static int Fill(char[] chars, int position, int count, string alphabet)
    {
        for (var i = 0; i < count; i++)
        {
            chars[position++] = alphabet[RandomNumberGenerator.GetInt32(alphabet.Length)];
        }

        return position;
    }
}
