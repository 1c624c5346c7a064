/*
 * Hides secret values in free text, JSON, URLs and key/value entries, and sorts member or key
 * names into secret or personal ones. Name checks match a lowercased name against suffix lists,
 * with an exclusion set that vetoes them. MaskText first offers JSON-looking text to
 * SecretMask.MaskJson, then runs the URL patterns, the name=value pattern and, only when a colon
 * and a hint word are present, the name: value pattern. Every regex carries a one-second timeout,
 * and SafeReplace turns a timeout into the bare mask, so the whole value is hidden.
 */
using System.Collections.Concurrent;
using System.Text.RegularExpressions;

namespace TalleRex.EnterpriseServer.Base.Common;

public static class AiSecretNames
{
    private const string Masked = "********";

    /// <summary>
    /// Matched with EndsWith on the lowercased name, so "DbPassword" hits "password"; "pass" would
    /// also catch "Bypass", which is why NotSecret lists it.
    /// </summary>
    private static readonly string[] SecretSuffixes = ["password", "passwd", "pwd", "pass", "passphrase", "passwordhash", "passwordstate", "salt", "secret", "credential", "credentials", "connectionstring", "connstring", "connstr", "pfx", "token", "apikey", "secretkey", "primarykey", "secondarykey", "accountkey", "accesskey", "privatekey", "licensekey", "deploykey", "userlesskey", "organizationkey", "sharedaccesskey", "signingkey", "encryptionkey", "masterkey", "antiforgerykey", "subscriptionkey", "transactionkey", "storagekey", "clientkey", "authkey", "sharedkey", "authcode", "cardcode", "pincode", "twofactorcode", "twofactorauthcode", "restorecode", "invitecode", "verificationcode", "recoverycode", "otp", "cvv", "cvc", "tokenauth", "invitationurl", "invitationlink", "bookinglink", "bookingurl", "sasuri", "sasurl", "joinurl", "joinweburl", "bankaccountnumber"];

    /// <summary>
    /// Checked on the whole name, ignoring case; "MaxTokens" would otherwise match through its
    /// singular "maxtoken", which ends in "token".
    /// </summary>
    private static readonly HashSet<string> NotSecret = new(StringComparer.OrdinalIgnoreCase) { "nextpagetoken", "pagetoken", "continuationtoken", "skiptoken", "inputtokens", "outputtokens", "totaltokens", "prompttokens", "completiontokens", "maxtokens", "bypass", "networkaclbypass", "oldpassword", "autorenewpassword" };

    private static readonly TimeSpan MatchTimeout = TimeSpan.FromSeconds(1);

    /// <summary>
    /// The lookbehinds skip names right after "$skip" or "$delta", so "$skiptoken=abc" stays as it
    /// is; the replacement keeps "name=" and drops the value with any quotes.
    /// </summary>
    private static readonly Regex InlineCredential = new("(?<!\\$skip)(?<!\\$delta)(?<name>(password|pwd|accountkey|sharedaccesskey|sharedaccesssignature|clientsecret|apikey|secret|sig|access_token|refresh_token|token)\\s*=\\s*)(?<value>\"[^\"]*\"|'[^']*'|[^;\"'\\s&]+)", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.CultureInvariant, MatchTimeout);

    /// <summary>
    /// Example: "\"apiToken\": \"abc\"" gives name "apiToken\": " and value "\"abc\"", which
    /// MaskColonCredential turns into "apiToken\": \"********\"".
    /// </summary>
    private static readonly Regex ColonCredential = new("(?<name>(?<![\\w.\\-])[\\w.\\-]{0,40}(password|passwd|pwd|passphrase|secret|token|api[_\\-]?key|access[_\\-]?key|private[_\\-]?key|connection[_\\-]?string|authorization)[\"']?[ \\t]*:[ \\t]*)(?<value>(bearer|basic)[ \\t]+[^\\s,;\"'<>]+|\"[^\"\\r\\n]*\"|'[^'\\r\\n]*'|[^\\s,;\"'<>{}\\[\\]]+)", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.CultureInvariant, MatchTimeout);

    /// <summary>
    /// A substring prefilter: each keyword in ColonCredential contains one of these, so the
    /// costlier regex runs only when it could match.
    /// </summary>
    private static readonly string[] ColonCredentialHints = ["pass", "pwd", "secret", "token", "key", "authorization", "connection"];

    private static readonly Regex UrlQueryCredential = new("(?<name>[?&;](sig|signature|sas|sastoken|sv_sig|token_auth|token|access_token|refresh_token|id_token|auth_token|auth|key|api_key|api-key|apikey|code|secret|client_secret|password|passwd|pwd|x-amz-signature|x-goog-signature|x-api-key)=)(?<value>[^&#\\s\"'<>]+)", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.CultureInvariant, MatchTimeout);

    private static readonly Regex UrlUserInfo = new("(?<head>[a-z][a-z0-9+.\\-]*://[^/\\s:@?#\"'<>]*:)(?<value>[^/\\s?#\"'<>]+)(?=@)", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.CultureInvariant, MatchTimeout);

    /// <summary>
    /// Masks a run of at least 16 URL-safe characters that directly follows an /x/ or
    /// /appointments/ segment, with up to 32 segments before it.
    /// </summary>
    private static readonly Regex UrlPathToken = new("(?<head>://[^/\\s\"'<>]+(/[^/\\s?#\"'<>]*){0,32}?/(x|appointments)/)(?<value>[A-Za-z0-9_\\-]{16,})", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.CultureInvariant, MatchTimeout);

    private static readonly HashSet<string> PersonalNames = new(StringComparer.OrdinalIgnoreCase) { "birthdate", "dateofbirth", "birthday" };

    /// <summary>
    /// On timeout the whole input is replaced by the mask, so the surrounding text is lost too.
    /// </summary>
    private static string SafeReplace(Regex regex, string value, MatchEvaluator evaluator) {
        try {
            return regex.Replace(value, evaluator);
        } catch (RegexMatchTimeoutException) {
            return Masked;
        }
    }

    /// <summary>
    /// Values that already hold the mask, or are the literals true, false or null, are returned
    /// unchanged, so masking twice is harmless.
    /// </summary>
    private static string MaskColonCredential(Match match) {
        string payload = match.Groups["value"].Value;
        if (payload.IndexOf(Masked, StringComparison.Ordinal) >= 0
            || payload.Equals("true", StringComparison.OrdinalIgnoreCase)
            || payload.Equals("false", StringComparison.OrdinalIgnoreCase)
            || payload.Equals("null", StringComparison.OrdinalIgnoreCase)) {
            return match.Value;
        }
        // Only the first character is checked, because the quoted alternatives in the regex always
        // end with the quote they open with; "password: 'x1'" becomes "password: '********'".
        string quote = payload.Length >= 2 && (payload[0] == '"' || payload[0] == '\'') ? payload[0].ToString() : string.Empty;
        return match.Groups["name"].Value + quote + Masked + quote;
    }

    public static bool IsPersonalMember(string name) => !string.IsNullOrEmpty(name) && PersonalNames.Contains(name);

    /// <summary>
    /// Example: "ApiKeys" fails as "apikeys" but its singular "apikey" matches. For "PageTokens"
    /// the singular "pagetoken" is in NotSecret, so the result is false.
    /// </summary>
    public static bool IsSecretMember(string name) {
        if (string.IsNullOrEmpty(name) || NotSecret.Contains(name)) {
            return false;
        }
        string normalized = name.ToLowerInvariant();
        string singular = normalized.Length > 1 && normalized.EndsWith("s", StringComparison.Ordinal) ? normalized.Substring(0, normalized.Length - 1) : null;
        return SecretSuffixes.Any(s => normalized.EndsWith(s, StringComparison.Ordinal) || (singular != null && singular.EndsWith(s, StringComparison.Ordinal) && !NotSecret.Contains(singular)));
    }

    /// <summary>
    /// NotSecret is checked first, so it vetoes the two outside checks as well.
    /// </summary>
    public static bool IsSecretKey(string key) => !string.IsNullOrEmpty(key) && !NotSecret.Contains(key) && (IsSecretMember(key) || SecretMask.IsSecretName(key) || global::TalleRex.EnterpriseServer.Base.Users.UserSettings.IsSecretKey(key));

    public static string MaskText(string value) {
        if (string.IsNullOrEmpty(value)) {
            return value;
        }
        char firstChar = FirstNonWhiteSpace(value);
        if (firstChar == '{' || firstChar == '[') {
            string masked = SecretMask.MaskJson(value, IsSecretKey, false);
            // When MaskJson hands back the same instance, the text takes the plain-text path below
            // instead.
            if (!ReferenceEquals(masked, value)) {
                return MaskUrls(masked);
            }
        }
        value = MaskUrls(value);
        if (value.IndexOf('=') >= 0) {
            value = SafeReplace(InlineCredential, value, m => m.Groups["name"].Value + Masked);
        }
        if (!HasColonCredentialHint(value)) {
            return value;
        }
        return SafeReplace(ColonCredential, value, MaskColonCredential);
    }

    private static bool HasColonCredentialHint(string value) {
        if (value.IndexOf(':') < 0) {
            return false;
        }
        foreach (string hint in ColonCredentialHints) {
            if (value.IndexOf(hint, StringComparison.OrdinalIgnoreCase) >= 0) {
                return true;
            }
        }
        return false;
    }

    public static string MaskUrls(string value) {
        // Text without "://" skips all three URL patterns. The order is query parameters, then
        // user info, then path tokens.
        if (string.IsNullOrEmpty(value) || value.IndexOf("://", StringComparison.Ordinal) < 0) {
            return value;
        }
        value = SafeReplace(UrlQueryCredential, value, m => m.Groups["name"].Value + Masked);
        value = SafeReplace(UrlUserInfo, value, m => m.Groups["head"].Value + Masked);
        return SafeReplace(UrlPathToken, value, m => m.Groups["head"].Value + Masked);
    }

    public static Uri MaskUri(Uri uri) {
        string original = uri == null ? null : uri.OriginalString;
        string masked = MaskUrls(original);
        // A null uri flows through MaskUrls as null and is returned as is. An unchanged string
        // keeps the original Uri instance.
        return ReferenceEquals(masked, original) || masked == original ? uri : new Uri(masked, UriKind.RelativeOrAbsolute);
    }

    /// <summary>
    /// Checks the same triggers MaskText uses, so when this returns false, MaskText would return
    /// the input unchanged.
    /// </summary>
    public static bool MayHoldSecret(string value) {
        if (string.IsNullOrEmpty(value)) {
            return false;
        }
        char firstChar = FirstNonWhiteSpace(value);
        return firstChar == '{' || firstChar == '[' || value.IndexOf('=') >= 0 || value.IndexOf("://", StringComparison.Ordinal) >= 0 || HasColonCredentialHint(value);
    }

    public static IEnumerable<string> MaskStrings(string memberName, IEnumerable<string> values) {
        bool secret = IsSecretMember(memberName);
        // Select is lazy, so masking happens when the result is enumerated. A secret member name
        // masks each whole value rather than pattern-matching it.
        return values.Select(v => secret ? SecretMask.Mask(v) : MaskText(v));
    }

    public static object MaskEntry(string key, object value) {
        // Values that are not strings pass through untouched.
        if (value is not string text) {
            return value;
        }
        return IsSecretKey(key) ? SecretMask.Mask(text) : MaskText(text);
    }

    private static char FirstNonWhiteSpace(string value) {
        foreach (char c in value) {
            if (!char.IsWhiteSpace(c)) {
                return c;
            }
        }
        // Returns '\0' for all-whitespace text, which matches neither '{' nor '['.
        return '\0';
    }
}
