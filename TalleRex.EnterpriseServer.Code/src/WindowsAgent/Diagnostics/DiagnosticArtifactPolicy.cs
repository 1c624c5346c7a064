/*
 * Decides whether a requested path inside a diagnostic bundle may be served, and labels a path's
 * content kind. The request path is normalised and refused outright when it ends in .dmp.
 * Otherwise it is compared against fixed file names, then against coordinates the caller passes,
 * then against collector and artifact pairs recorded in the digest JSON. Every match ignores case,
 * and DescribeKind uses the same normalisation.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent.Diagnostics;

/// <summary>
/// What the bundle file endpoint may serve. The manifest and digest are fixed
/// names. Anything else is readable only when it is a collector's recorded
/// artifact coordinate, never guessed from the request. .dmp is the one kind
/// never served: full memory.
/// </summary>
public static class DiagnosticArtifactPolicy
{
    /// <summary>
    /// Compared case-insensitively, so "Manifest.JSON" is allowed too.
    /// </summary>
    private static readonly HashSet<string> AlwaysReadable = new HashSet<string>(
        new[] { "manifest.json", "digest.json", "digest.md", "findings.json" },
        StringComparer.OrdinalIgnoreCase);

    /// <summary>
    /// Backslashes become slashes, then spaces and leading slashes go, so " \sys\a.json" becomes
    /// "sys/a.json". Null or blank gives an empty string.
    /// </summary>
    public static string Normalise(string path)
    {
        return string.IsNullOrWhiteSpace(path)
            ? string.Empty
            : path.Replace('\\', '/').Trim().TrimStart('/');
    }

    public static bool IsAllowed(string digestJson, string path)
    {
        return IsAllowed(digestJson, path, null);
    }

    /// <summary>
    /// The same rule, also admitting the collector and artifact coordinates
    /// the caller passes in.
    /// </summary>
    public static bool IsAllowed(
        string digestJson,
        string path,
        IEnumerable<(string Collector, string Artifact)> additionalAllowed)
    {
        string normalised = Normalise(path);
        if (normalised.Length == 0)
        {
            return false;
        }
        // Checked before every allow list, so a .dmp is refused even when the digest or the caller
        // names it.
        if (normalised.EndsWith(".dmp", StringComparison.OrdinalIgnoreCase))
        {
            return false;
        }
        if (AlwaysReadable.Contains(normalised))
        {
            return true;
        }
        // Coordinates supplied by the caller, matched the same way as the
        // digest's entries.
        foreach ((string collector, string artifact) in additionalAllowed ?? Array.Empty<(string, string)>())
        {
            // Entries without an artifact name cannot match and are skipped.
            if (string.IsNullOrWhiteSpace(artifact))
            {
                continue;
            }
            // A pair becomes "collector/artifact", or the artifact alone when the collector is
            // blank, and is normalised like the request. For example, ("events", "system.json")
            // matches "events/system.json".
            string candidate = Normalise(
                string.IsNullOrWhiteSpace(collector) ? artifact : collector + "/" + artifact);
            if (string.Equals(candidate, normalised, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
        }

        // Without a digest, only the fixed names and caller coordinates can match.
        if (string.IsNullOrWhiteSpace(digestJson))
        {
            return false;
        }

        // Any exception while reading the digest, from parsing or from converting a token, refuses
        // the path.
        try
        {
            JObject root = JObject.Parse(digestJson);
            List<JToken> entries = new List<JToken>();
            // Keys that are missing or not arrays contribute nothing.
            foreach (string key in new[] { "findings", "timeline", "eventInventory" })
            {
                entries.AddRange((root[key] as JArray) ?? new JArray());
            }
            foreach (string key in new[] { "reliability", "snapshot" })
            {
                if (root[key] is JObject single)
                {
                    entries.Add(single);
                }
            }
            // The data behind the reliability section: its collector with
            // the stability index artifact.
            if (root["reliability"] is JObject reliability)
            {
                // Reliability also admits stability-index.jsonl under its own collector. With no
                // collector, the bare file name is admitted.
                entries.Add(new JObject
                {
                    ["collector"] = reliability["collector"],
                    ["artifact"] = "stability-index.jsonl"
                });
            }

            foreach (JToken entry in entries)
            {
                string artifact = (string)entry["artifact"];
                if (string.IsNullOrWhiteSpace(artifact))
                {
                    continue;
                }
                string collector = (string)entry["collector"];
                string candidate = Normalise(
                    string.IsNullOrWhiteSpace(collector) ? artifact : collector + "/" + artifact);
                if (string.Equals(candidate, normalised, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
        }
        catch (Exception)
        {
            return false;
        }

        return false;
    }

    public static string DescribeKind(string path)
    {
        // Lower-cased once, so the ordinal suffix checks ignore case.
        string name = Normalise(path).ToLowerInvariant();
        if (name.EndsWith(".jsonl", StringComparison.Ordinal))
        {
            return "jsonl";
        }
        if (name.EndsWith(".json", StringComparison.Ordinal))
        {
            return "json";
        }
        if (name.EndsWith(".md", StringComparison.Ordinal)
            || name.EndsWith(".txt", StringComparison.Ordinal)
            || name.EndsWith(".log", StringComparison.Ordinal)
            || name.EndsWith(".wer", StringComparison.Ordinal)
            || name.EndsWith(".xml", StringComparison.Ordinal))
        {
            return "text";
        }
        // Any other extension, or none, is reported as binary.
        return "binary";
    }
}
