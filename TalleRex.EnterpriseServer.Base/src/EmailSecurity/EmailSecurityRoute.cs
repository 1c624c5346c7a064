/*
 * Holds one email security route's settings, including smart-host authentication and gateway
 * fields, and parses its comma-separated Route string into destination lists. Destinations and
 * DestinationsWithoutPort are recomputed from Route on every read, so they always reflect its
 * current value and nothing is cached. CompareDestinations builds on DestinationsWithoutPort to
 * test whether another host list names the same hosts, ignoring ports, case, order and duplicates.
 */
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.Providers.Base.HostedSolution.Journaling;

namespace TalleRex.EnterpriseServer.Base.EmailSecurity;

[Serializable]
public class EmailSecurityRoute
{
    public int ID { get; set; }
    public string? Name { get; set; }
    public string? Type { get; set; }
    public string? Route { get; set; }
    public int UserId { get; set; }
    public string? Username { get; set; }
    public EmailSecurityType RouteType { get; set; }

    //Custom Smart Host
    public AuthMechanisms SmartHostAuthMechanism { get; set; }
    public bool RequireTls { get; set; }
    public string? AuthUsername { get; set; }

    [SecretField]
    public string? AuthPassword { get; set; }
    public bool UseExistingAuthPassword { get; set; }
    public int Port { get; set; }
    public int MaxMessageSize { get; set; }

    //MGW
    public string? MxHosts { get; set; }
    public bool EnableSpamExperts { get; set; }

    /// <summary>
    /// Recomputed on each read: splits Route on commas, drops empty entries, lowercases and removes
    /// duplicates, keeping any port suffix, so "MX1.a.com:25,mx1.a.com" gives two entries. Returns
    /// null when Route is null or empty.
    /// </summary>
    public string[]? Destinations
    {
        get
        {
            if (string.IsNullOrEmpty(Route)) return null;

            return Route.Split([','], StringSplitOptions.RemoveEmptyEntries).Select(r => r.ToLower()).Distinct().ToArray();
        }
    }

    /// <summary>
    /// Same as Destinations but cuts each entry at its first colon, so "MX1.a.com:25,mx1.a.com"
    /// collapses to the single host "mx1.a.com".
    /// </summary>
    public string[]? DestinationsWithoutPort
    {
        get
        {
            if (string.IsNullOrEmpty(Route)) return null;

            return Route.Split([','], StringSplitOptions.RemoveEmptyEntries).Select(r => r.ToLower().Split(':')[0]).Distinct().ToArray();
        }
    }

    /// <summary>
    /// Compares host sets: both sides are lowercased, stripped of ports and deduplicated, then
    /// equal length plus every route host appearing in the argument means a match. For example
    /// Route "a.com:25,b.com" matches ["B.COM","a.com:587"].
    /// </summary>
    public bool CompareDestinations(string[]? destinations)
    {
        var destinationHosts = DestinationsWithoutPort;
        // A null or empty Route matches only a null argument, so an empty array returns false
        // here.
        if (destinationHosts == null)
        {
            return destinations == null;
        }

        if (destinations == null)
        {
            return false;
        }

        var normalizedDestinations = destinations
            .Select(r => r.ToLower().Split(':')[0])
            .Distinct()
            .ToArray();

        // Both arrays hold distinct values, so equal length together with the one-way containment
        // check below proves the two sets are equal.
        if (destinationHosts.Length != normalizedDestinations.Length)
        {
            return false;
        }

        return destinationHosts.All(s1 => normalizedDestinations.Any(s2 => s1 == s2));
    }

    // The name the portal's routes grid shows (the stored DisplayName column).
    public string? DisplayName { get; set; }
}
