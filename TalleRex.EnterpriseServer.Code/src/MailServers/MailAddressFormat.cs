/*
 * Validates email addresses against one pattern: no whitespace, quotes or listed separators before
 * the @, and two or more dot-separated letter-or-digit labels after it, with hyphens only inside a
 * label.
 */
using System.Linq;
using System.Text.RegularExpressions;

namespace TalleRex.EnterpriseServer.Code.MailServers;

public static partial class MailAddressFormat
{
    [GeneratedRegex("^[^@\\s\"<>(),;:\\\\[\\]]+@[\\p{L}\\p{N}](?:[\\p{L}\\p{N}-]*[\\p{L}\\p{N}])?(?:\\.[\\p{L}\\p{N}](?:[\\p{L}\\p{N}-]*[\\p{L}\\p{N}])?)+$")]
    private static partial Regex Pattern();

    public static bool IsValid(string? address) => !string.IsNullOrWhiteSpace(address) && Pattern().IsMatch(address.Trim());

    /// <summary>
    /// A null array passes, and blank entries are skipped instead of failing.
    /// </summary>
    public static bool AllValid(string[]? addresses) =>
        addresses is null || addresses.Where(a => !string.IsNullOrWhiteSpace(a)).All(IsValid);
}
