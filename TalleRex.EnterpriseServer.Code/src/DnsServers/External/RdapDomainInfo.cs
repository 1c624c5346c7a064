/*
 * Reads an RDAP domain response into registration, expiration and last-changed dates, the
 * registrar's name and the status strings. Events are matched on their lower-cased eventAction,
 * the first entity with a registrar role supplies the name, and any exception during parsing
 * returns null instead of a partial result.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace TalleRex.EnterpriseServer.Code.DnsServers.External;

/// <summary>A domain registration report read off an RDAP domain response.</summary>
public sealed class RdapDomainInfo
{
    public DateTime? Registered { get; set; }
    public DateTime? Expiration { get; set; }
    public DateTime? LastChanged { get; set; }

    /// <summary>The registrar's name, when the report carries one.</summary>
    public string Registrar { get; set; }

    public List<string> Statuses { get; } = new();

    public static RdapDomainInfo Parse(string json)
    {
        try
        {
            var info = JObject.Parse(json);
            var result = new RdapDomainInfo();

            foreach (var eventInfo in (info["events"] as JArray ?? new JArray()).OfType<JObject>())
            {
                var action = eventInfo.Value<string>("eventAction")?.ToLowerInvariant();
                // The date token is written out unformatted and its quotes trimmed, so a JSON
                // string yields its bare text. A date without an offset is taken as UTC, and any
                // date is converted to UTC. An event with no action or an unparseable date is
                // skipped.
                var dateText = eventInfo["eventDate"]?.ToString(Newtonsoft.Json.Formatting.None).Trim('"');
                if (action == null || !DateTime.TryParse(dateText,
                        CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out var date)) continue;

                // A later event with the same action overwrites an earlier one. Unlisted actions
                // are ignored.
                switch (action)
                {
                    case "registration":
                        result.Registered = date;
                        break;
                    case "expiration":
                    case "registration expiration":
                        result.Expiration = date;
                        break;
                    case "last changed":
                        result.LastChanged = date;
                        break;
                }
            }

            foreach (var entity in (info["entities"] as JArray ?? new JArray()).OfType<JObject>())
            {
                var roles = entity["roles"] as JArray;
                // Roles are compared case-insensitively. An entity without a roles array does not
                // count as a registrar.
                var asRegistrar = roles?.Select(r => r.ToString())
                    .Contains("registrar", StringComparer.OrdinalIgnoreCase) == true;
                if (!asRegistrar) continue;

                // Falls back from the vCard fn to a top-level fn, then to the handle. The break
                // keeps the first registrar entity only.
                result.Registrar = VcardName(entity) ?? entity.Value<string>("fn") ?? entity.Value<string>("handle");
                break;
            }

            foreach (var status in (info["status"] as JArray ?? new JArray())) result.Statuses.Add(status.ToString());

            return result;
        }
        catch
        {
            return null;
        }
    }

    // jCard: ["vcard", [ ["version", {}, "text", "4.0"], ["fn", {}, "text", "name"], ... ]]. The display name is the
    // structured vCard of the registrar entity rather than its sparse top-level fullName.
    private static string VcardName(JObject entity)
    {
        if (entity["vcardArray"] is not JArray card || card.Count < 2 || card[1] is not JArray properties) return null;

        // Takes the first fn property with at least four elements and returns its text value at
        // index 3.
        return properties.OfType<JArray>()
            .Where(p => p.Count >= 4 && string.Equals(p[0]?.ToString(), "fn", StringComparison.OrdinalIgnoreCase))
            .Select(p => p[3]?.ToString())
            .FirstOrDefault();
    }
}
