namespace TalleRex.EnterpriseServer.Code.Common;

public static partial class EsCodeCommonUtils
{
    private const string Base32Alphabet = "ABCDEFGHIJKLMNOPQRSTUVWXYZ234567";

    /// <summary>
    /// A cryptographically secure random string of the given length made of Base32 characters
    /// (A-Z, 2-7), so that it can serve as an OTP secret; lowerCase gives the same letters in lower case.
    /// </summary>
    public static string GetRandomString(int length, bool lowerCase)
    {
        var text = SecureRandom.GetString(length, Base32Alphabet);
        return lowerCase ? text.ToLowerInvariant() : text;
    }
}
