using System;
using System.Collections.Generic;
using System.Globalization;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent.Diagnostics.Analysis;

/// <summary>
/// One piece of evidence of a diagnosis digest, under the id the model cites it by (F1, T4, G2, ...).
/// Render writes it as one bullet line of the digest: the id first, then what it says.
/// </summary>
public sealed class DiagnosisDigestItem
{
    public DiagnosisDigestItem(string id, string kind, string label, string detail = null, string collector = null,
        string artifact = null, string severity = null, DateTime? occurredAtUtc = null)
    {
        Id = id;
        Kind = kind;
        Label = label;
        Detail = detail;
        Collector = collector;
        Artifact = artifact;
        Severity = severity;
        OccurredAtUtc = occurredAtUtc;
    }

    public string Id { get; }
    public string Kind { get; }
    public string Label { get; }
    public string Detail { get; }
    public string Collector { get; }
    public string Artifact { get; }
    public string Severity { get; }
    public DateTime? OccurredAtUtc { get; }

    /// <summary>The housekeeping category (DiagnosisHousekeeping) when the item is a tidy-up rather than a symptom.</summary>
    public string Housekeeping { get; set; }

    /// <summary>The finding's fleet-wide signature (DiagnosisFindingSignature), for findings only.</summary>
    public string Signature { get; set; }

    /// <summary>For gaps: the evidence is missing because it does not apply to this machine (DiagnosisGapClassifier).</summary>
    public bool NotApplicable { get; set; }

    // "- [F1] [High] [housekeeping] label (2024-03-01 10:00 UTC) - detail. Source: collector, artifact"
    public string Render()
    {
        var line = "- [" + Id + "]";
        if (!string.IsNullOrWhiteSpace(Severity)) line += " [" + Severity + "]";
        if (!string.IsNullOrEmpty(Housekeeping)) line += " [housekeeping]";
        line += " " + Label;
        if (OccurredAtUtc.HasValue)
            line += " (" + OccurredAtUtc.Value.ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture) + " UTC)";
        if (!string.IsNullOrWhiteSpace(Detail)) line += " - " + Detail;
        var source = new List<string>();
        if (!string.IsNullOrWhiteSpace(Collector)) source.Add(Collector);
        if (!string.IsNullOrWhiteSpace(Artifact)) source.Add(Artifact);
        if (source.Count > 0) line += ". Source: " + string.Join(", ", source);
        return line;
    }
}

/// <summary>
/// What a finding is compared by across collections: its identity (category and subject) and its severity,
/// so a re-rating of the same failure shows.
/// </summary>
public sealed class FindingIdentity
{
    public FindingIdentity(string key, string severity)
    {
        Key = key;
        Severity = severity;
    }

    public string Key { get; }
    public string Severity { get; }
}

/// <summary>One event kind of the event inventory: its counts over the window and the last 48 hours, and its digest item.</summary>
public sealed class EventStat
{
    public EventStat(string key, int count, int last48Hours, DiagnosisDigestItem item)
    {
        Key = key;
        Count = count;
        Last48Hours = last48Hours;
        Item = item;
    }

    public string Key { get; }
    public int Count { get; }
    public int Last48Hours { get; }
    public DiagnosisDigestItem Item { get; }
}

/// <summary>What became of a bundle's findings document when it was attached to the digest.</summary>
public enum FindingsAttachOutcome
{
    Applied,
    NoDocument,
    OverSizeLimit,
    Unreadable,
    UnsupportedVersion
}

/// <summary>A stored digest that cannot be read: unreadable JSON or a schema version this server does not know.</summary>
public sealed class DiagnosisDigestException : Exception
{
    public DiagnosisDigestException(string message) : base(message)
    {
    }
}
