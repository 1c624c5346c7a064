using System.Globalization;
using System.Text.RegularExpressions;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent.Diagnostics.Analysis;

/// <summary>
/// Swaps a bundle's personal data for pseudonyms before it leaves the EnterpriseServer, and
/// puts the real names back afterwards.
///
/// A bundle names people - home-folder path segments such as <c>C:\Users\&lt;name&gt;\...</c>, local
/// accounts, session owners and user SIDs - so a genuine bundle cannot be sent out as collected.
///
/// Everything here RESTORES: the model sees <c>USER-1</c>, the technician sees a name.
/// </summary>
public sealed class DiagnosisPseudonymiser
{
    /// <summary>What the users and devices were turned into, for restoring the answer.</summary>
    public IReadOnlyDictionary<string, string> Map => _pseudonymToReal;
    /// <summary>
    /// Both maps compare case-insensitively. "Alice" and "ALICE" therefore get one pseudonym, and
    /// an answer that writes "user-1" still restores correctly.
    /// </summary>
    private readonly Dictionary<string, string> _realToPseudonym = new(StringComparer.OrdinalIgnoreCase);
    private readonly Dictionary<string, string> _pseudonymToReal = new(StringComparer.OrdinalIgnoreCase);
    /// <summary>
    /// Each counter numbers one kind of name separately, so the first user, device and SID are
    /// USER-1, DEVICE-1 and SID-1. Each counter moves only when a new name is actually assigned.
    /// </summary>
    private int _users, _devices, _sids;

    // Well-known names that appear as Path segments but are not a person's private name.
    // Pseudonymising these would strip structure the model needs: "Default" and "Public"
    // are profile folders, "Administrator" and "System" are accounts.
    private static readonly HashSet<string> NotIdentities = new(StringComparer.OrdinalIgnoreCase)
    {
        "public", "default", "defaultuser0", "default user", "all users", "administrator",
        "systemprofile", "localservice", "networkservice", "system", "local service",
        "network service", "trustedinstaller", "defaultapppool", "wdagutilityaccount"
    };

    // C:\Users\<name>  |  /Users/<name> in a path across the shapes that occur.
    private static readonly Regex ProfilePath = new(
        @"(?<=[\\/]Users[\\/])(?<name>[^\\/""'\s,;:\)\]]+)",
        RegexOptions.IgnoreCase | RegexOptions.Compiled);

    /// <summary>
    /// Matches only domain or local account SIDs (S-1-5-21-...) and Azure AD SIDs (S-1-12-1-...).
    /// Well-known SIDs such as S-1-5-18 have fewer parts, so they stay readable. The pattern stops
    /// after four number groups, which means a longer SID keeps its tail outside the replaced text.
    /// </summary>
    private static readonly Regex UserSid = new(
        @"S-1-(?:5-21|12-1)-\d+-\d+-\d+-\d+",
        RegexOptions.IgnoreCase | RegexOptions.Compiled);

    /// <summary>
    /// Register a device's own name so it is pseudonymised in every timeline and finding that
    /// refers to the machine.
    /// </summary>
    public void RegisterDevice(string? deviceName)
    {
        // Names shorter than three characters are skipped. Plain, non-word-bounded replacement
        // would otherwise rewrite that short string everywhere it appears in the text.
        if (string.IsNullOrWhiteSpace(deviceName) || deviceName.Trim().Length < 3) return;
        // The device counter is bumped before Assign checks for duplicates. Registering the same
        // device twice therefore uses up a number, and the next device is DEVICE-3 instead of
        // DEVICE-2.
        Assign(deviceName.Trim(), "DEVICE-" + (++_devices).ToString(CultureInfo.InvariantCulture));
    }

    /// <summary>Register an account name the bundle itself records (owner, session, service).</summary>
    public void RegisterUser(string? userName)
    {
        var name = userName?.Trim();
        if (name is null || !IsIdentity(name)) return;
        // Here the counter moves only through the callback, so a duplicate user does not leave a
        // gap in the numbering.
        Assign(name, "USER-" + (_users + 1).ToString(CultureInfo.InvariantCulture), () => _users++);
    }

    /// <summary>Pseudonymise <paramref name="text"/> before it is sent to the model.</summary>
    public string Apply(string? text)
    {
        // Null comes back as an empty string and never as null, so callers can concatenate the
        // result without a check.
        if (string.IsNullOrEmpty(text)) return text ?? string.Empty;

        // Pick up names a profile path names but the bundle did not list anywhere else, so a
        // finding that only shows a path still has its account replaced.
        foreach (Match m in ProfilePath.Matches(text))
        {
            var name = m.Groups["name"].Value;
            if (IsIdentity(name)) Assign(name, "USER-" + (_users + 1).ToString(CultureInfo.InvariantCulture), () => _users++);
        }
        // SIDs are not passed through IsIdentity, because every matching SID identifies an
        // account.
        foreach (Match m in UserSid.Matches(text))
        {
            Assign(m.Value, "SID-" + (_sids + 1).ToString(CultureInfo.InvariantCulture), () => _sids++);
        }

        var output = text;

        // Longest names first, so a user whose name is a prefix of another's is not split in two.
        foreach (var pair in _realToPseudonym.OrderByDescending(p => p.Key.Length))
        {
            output = Replace(output, pair.Key, pair.Value);
        }

        return output;
    }

    /// <summary>Put the real names back into the model's answer, for the technician.</summary>
    public static string Restore(string? text, IReadOnlyDictionary<string, string> map)
    {
        // If the map is empty, the text comes back unchanged, so an answer produced without
        // pseudonymising passes straight through.
        if (string.IsNullOrEmpty(text) || map is null || map.Count == 0) return text ?? string.Empty;

        var output = text;
        // Longest pseudonym first, so "USER-12" is restored before "USER-1" can claim its first
        // six characters. For example, with USER-1 = ann and USER-12 = bob, taking USER-1 first
        // would turn "USER-12" into "ann2".
        foreach (var pair in map.OrderByDescending(p => p.Key.Length))
        {
            output = Replace(output, pair.Key, pair.Value);
        }

        return output;
    }

    /// <summary>
    /// A path segment that is a person's name: at least three characters and not one of the
    /// well-known account or folder names above.
    /// </summary>
    private bool IsIdentity(string name) =>
        !string.IsNullOrWhiteSpace(name) && name.Length >= 3
        && !NotIdentities.Contains(name)
        && !name.StartsWith("USER-", StringComparison.OrdinalIgnoreCase)
        && !name.StartsWith("DEVICE-", StringComparison.OrdinalIgnoreCase);

    /// <summary>
    /// The first pseudonym given to a real name is kept. Later calls for the same name, in any
    /// letter case, change nothing and do not run countAs.
    /// </summary>
    private void Assign(string real, string pseudonym, Action? countAs = null)
    {
        // Ignoring a repeat, instead of overwriting it, keeps a name's pseudonym stable across
        // every Apply call on this instance. That stability is what lets the findings and the
        // timeline refer to one user consistently.
        if (_realToPseudonym.ContainsKey(real)) return;
        _realToPseudonym[real] = pseudonym;
        _pseudonymToReal[pseudonym] = real;
        countAs?.Invoke();
    }

    // Plain replacement, not word-bounded: a user name is routinely embedded in a longer
    // token such as C:\Users\<name>\AppData. Case-insensitive, since Windows is.
    private static string Replace(string text, string find, string replaceWith) =>
        Regex.Replace(text, Regex.Escape(find), replaceWith.Replace("$", "$$"), RegexOptions.IgnoreCase);
}
