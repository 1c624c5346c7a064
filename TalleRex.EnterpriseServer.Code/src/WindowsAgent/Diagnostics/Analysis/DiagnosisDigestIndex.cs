/*
 * Turns one collection's diagnostic digest JSON into numbered items the model may cite, then
 * renders them as headed text sections. Parse reads the digest and refuses anything it cannot read
 * with confidence. The Attach methods then fold in other sources: the previous collection, the
 * prior diagnosis, fleet matches, monitoring history, the agent release, crash-dump triage, the
 * full findings document and a rebuilt timeline. Every item passes through Add, which registers
 * its id so Resolve can map a citation back to it. Finding and timeline ids are hashed from
 * content, and every other family is numbered by position. AttachPrevious must run before
 * AttachPriorDiagnosis, because both number the X family.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Diagnostics;
using Newtonsoft.Json.Linq;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent.Diagnostics.Analysis;

/// <summary>
/// The model's window onto one collection bundle, and nothing else.
///
/// The model never sees the raw files. Everything it may cite is here, and every piece
/// carries an id, so the service can resolve a citation back to a place instead of
/// trusting the number.
///
/// The digest is capped (100 findings, 200 timeline entries), so a bundle that produced
/// more loses the least severe items, and what was left out is listed under "What was
/// left out of the model's view". A digest schema this service does not know is refused
/// outright rather than read by guesswork.
/// </summary>
public sealed class DiagnosisDigestIndex
{
    /// <summary>
    /// Each reader accepts exactly one schema version. A missing schemaVersion reads as 0 in Parse
    /// and as null in AttachFindingsDocument, so both refuse it.
    /// </summary>
    public const int SupportedDigestSchemaVersion = 1;
    public const int SupportedFindingsSchemaVersion = 1;
    /// <summary>
    /// These caps bound what one digest contributes. Findings are cut after severity ordering.
    /// Gaps, event kinds, reliability groups and timeline entries are cut in the order they arrive,
    /// which for a reconstructed timeline is newest first.
    /// </summary>
    private const int MaxFindings = 100;
    private const int MaxTimeline = 200;
    private const int MaxGaps = 60;
    private const int MaxEventShapes = 100;
    /// <summary>
    /// Only the first 40 event kinds kept get example messages and decoded fields. Later kinds show
    /// their counts and rollups alone.
    /// </summary>
    private const int EventShapesWithExamples = 40;
    private const int MaxExamplesPerShape = 2;
    private const int MaxExampleChars = 200;
    private const int MaxReliabilityGroups = 30;
    /// <summary>
    /// This caps each kind of note that AttachPrevious writes at 15: re-rated, new and gone
    /// findings, new and gone event kinds, and moved rates.
    /// </summary>
    private const int MaxChangesPerKind = 15;
    private const int MaxActors = 5;
    private const int MaxRollupValues = 3;
    private const int MaxFieldsChars = 320;

    /// <summary>
    /// These collection-wide facts are kept only for comparison. ReadSnapshot sets the boot time
    /// and session count, ReadReliability sets the stability index, and AttachPrevious reads them
    /// on both this index and the previous one. A null means the digest did not carry the value,
    /// and any comparison that needs it is skipped.
    /// </summary>
    private DateTime? _lastBootUtc;
    private int? _sessionCount;
    private double? _stabilityNow;
    /// <summary>
    /// Event kinds keyed by channel|provider|eventId|level, compared ignoring case. Each entry
    /// holds the counts and the rendered item that AttachPrevious uses to find kinds that appeared,
    /// vanished or moved.
    /// </summary>
    private readonly Dictionary<string, EventStat> _eventStats = new(StringComparer.OrdinalIgnoreCase);
    /// <summary>
    /// Every item added through Add, keyed by id and matched ignoring case, so Resolve finds an id
    /// cited in another case. Replacing the findings or the timeline removes their old ids first,
    /// so a citation of a dropped item stops resolving.
    /// </summary>
    private readonly Dictionary<string, DiagnosisDigestItem> _byId = new(StringComparer.OrdinalIgnoreCase);
    /// <summary>
    /// Records which canonical text each content-derived id was issued for. ComputeContentId uses
    /// it to return the same id for the same content, and to lengthen an id when different content
    /// already holds the short form.
    /// </summary>
    private readonly Dictionary<string, string> _canonicalById = new(StringComparer.Ordinal);
    /// <summary>
    /// Maps a fleet item's P id to the match data that AttachFleet derived. FleetMatch reads it
    /// back.
    /// </summary>
    private readonly Dictionary<string, DiagnosisFleetMatch> _fleetMatches = new(StringComparer.Ordinal);
    /// <summary>
    /// Maps a prior-cause item's X id to the bare cause title, without the rank, impact and
    /// component that its label adds.
    /// </summary>
    private readonly Dictionary<string, string> _priorCauseTitles = new(StringComparer.Ordinal);

    // Volatile details that would make two instances of the same failure look distinct
    // across collections, so excluding them is what ties a diagnosis to the same failure
    // appearing later, or appearing on another machine.
    private static readonly Regex Digits = new Regex(@"\d+", RegexOptions.Compiled);

    // The first quoted subject of a summary, which is where a name like a path to the file
    // that is locked or missing lives - and a file is the one identity that is portable across
    // machines, where a byte count or a temp path is not.
    private static readonly Regex QuotedSubject = new Regex(@"""[^""]*""", RegexOptions.Compiled);

    // "Current" is a statement about the machine at the moment of collection: anything dated
    // within this window before the collection counts as current, anything older does not.
    private static readonly TimeSpan CurrentWindow = TimeSpan.FromHours(48);

    /// <summary>
    /// Private, so instances come only from Parse, which fills these lists from the digest.
    /// PriorDiagnosis and Fleet are initialised at their declarations. The policy set here is
    /// overwritten in Parse.
    /// </summary>
    private DiagnosisDigestIndex()
    {
        Findings = new List<DiagnosisDigestItem>();
        Timeline = new List<DiagnosisDigestItem>();
        Gaps = new List<DiagnosisDigestItem>();
        Collectors = new List<DiagnosisDigestItem>();
        Dex = new List<DiagnosisDigestItem>();
        Events = new List<DiagnosisDigestItem>();
        Reliability = new List<DiagnosisDigestItem>();
        State = new List<DiagnosisDigestItem>();
        EventCoverage = new List<string>();
        SessionUsers = new List<string>();
        Changes = new List<DiagnosisDigestItem>();
        CheckedAndHealthy = new List<string>();
        Omissions = new List<string>();
        AggregationPolicy = DiagnosisAggregationPolicy.Default;
    }

    /// <summary>
    /// Empty input, unparseable JSON and any unsupported schema all throw DiagnosisDigestException,
    /// so a caller never receives a partly read index. A null policy means the default policy.
    /// </summary>
    public static DiagnosisDigestIndex Parse(string digestJson, DiagnosisAggregationPolicy aggregationPolicy = null)
    {
        if (string.IsNullOrWhiteSpace(digestJson))
            throw new DiagnosisDigestException(
                "This bundle carries no digest, so there is nothing to analyse. Bundles collected " +
                "by an agent that predates the digest have to be re-collected.");

        JObject digest;
        try
        {
            digest = JObject.Parse(digestJson);
        }
        catch (Exception ex)
        {
            throw new DiagnosisDigestException($"The stored digest is not readable JSON: {ex.Message}");
        }

        // A missing or null schemaVersion reads as 0. That is never the supported version, so an
        // unversioned digest is refused.
        var schemaVersion = (int?)digest["schemaVersion"] ?? 0;
        if (schemaVersion != SupportedDigestSchemaVersion)
            throw new DiagnosisDigestException(
                $"This digest is schema version {schemaVersion}; the analysis service understands " +
                $"version {SupportedDigestSchemaVersion}. Refusing to guess at a shape it does not know.");

        // The header fields are set in this initializer, before any Read call runs. The readers
        // depend on GeneratedAtUtc for every age they write through When and Age, and on
        // AggregationPolicy to group findings. Abridged means the digest's budget.dropped array is
        // non-empty; an absent array reads as not abridged.
        var index = new DiagnosisDigestIndex
        {
            Profile = (string)digest["profile"],
            GeneratedAtUtc = (DateTime?)digest["generatedAtUtc"],
            DeviceName = (string)digest["device"]?["name"],
            AgentVersion = (string)digest["device"]?["agentVersion"],
            OperatingSystem = (string)digest["device"]?["operatingSystem"],
            Edition = (string)digest["device"]?["edition"],
            Role = (string)digest["device"]?["role"],
            WorstSeverity = (string)digest["summary"]?["worstSeverity"],
            FindingCount = (int?)digest["summary"]?["findingCount"] ?? 0,
            DigestWasAbridged = ((digest["budget"]?["dropped"] as JArray)?.Count ?? 0) > 0,
            AggregationPolicy = aggregationPolicy ?? DiagnosisAggregationPolicy.Default,
        };

        // Each reader numbers its own family from 1, and findings and timeline entries take
        // content-derived ids instead, so the order of these calls does not change any id.
        index.ReadFindings(digest["findings"] as JArray);
        index.ReadTimeline(digest["timeline"] as JArray);
        index.ReadGaps(digest["gaps"] as JArray);
        index.ReadCollectors(digest["collectors"] as JArray);
        index.ReadSnapshot(digest["snapshot"] as JObject);
        index.ReadEventInventory(digest["eventInventory"] as JArray, digest["eventCoverage"] as JArray);
        index.ReadReliability(digest["reliability"] as JObject);

        // Blank strings are dropped. A missing array contributes nothing.
        foreach (var check in digest["checkedAndHealthy"] as JArray ?? new JArray())
        {
            var text = (string)check;
            if (!string.IsNullOrWhiteSpace(text)) index.CheckedAndHealthy.Add(text);
        }

        // Emptiness looks only at findings, timeline, gaps and event kinds. A digest that carries
        // only state, collectors or reliability records still counts as empty.
        if (index.Findings.Count == 0 && index.Timeline.Count == 0 && index.Gaps.Count == 0
            && index.Events.Count == 0)
            index.IsEmpty = true;

        return index;
    }

    /// <summary>
    /// Holds the X-family items from AttachPriorDiagnosis: one per prior cause, plus an optional
    /// item for technician feedback.
    /// </summary>
    public List<DiagnosisDigestItem> PriorDiagnosis { get; } = new List<DiagnosisDigestItem>();
    /// <summary>
    /// Holds the P-family items from AttachFleet, one per High or Critical finding whose signature
    /// was seen on other devices.
    /// </summary>
    public List<DiagnosisDigestItem> Fleet { get; } = new List<DiagnosisDigestItem>();
    /// <summary>
    /// Holds at most 100 F items, most severe first. After AttachFindingsDocument succeeds, they
    /// come from the full findings document rather than the digest.
    /// </summary>
    public List<DiagnosisDigestItem> Findings { get; }
    public List<DiagnosisDigestItem> Timeline { get; }
    public List<DiagnosisDigestItem> Gaps { get; }
    public List<DiagnosisDigestItem> Collectors { get; }
    public List<DiagnosisDigestItem> Dex { get; }
    /// <summary>
    /// Set only by AttachDexContext when it receives a non-empty context. Render writes the
    /// monitoring-history section only when this is set.
    /// </summary>
    public DiagnosisDexContext DexContext { get; private set; }
    public List<DiagnosisDigestItem> Events { get; }
    public List<DiagnosisDigestItem> Reliability { get; }
    public List<DiagnosisDigestItem> State { get; }
    /// <summary>
    /// Set by AttachPrevious from the previous digest's generation time. Render opens the changes
    /// section only when this has a value.
    /// </summary>
    public DateTime? PreviousCollectedAtUtc { get; private set; }
    /// <summary>
    /// Taken as given from the caller of AttachPriorDiagnosis and used to date every prior item and
    /// the section heading.
    /// </summary>
    public DateTime? PriorDiagnosisAtUtc { get; private set; }
    /// <summary>
    /// Holds one line per channel that was not read back to the start of the window. Render shows
    /// these lines only under the event-kind section, so they are hidden when there are no event
    /// kinds.
    /// </summary>
    public List<string> EventCoverage { get; }

    /// <summary>
    /// Who was signed in to the machine when the bundle was collected, one entry per user, with
    /// any domain qualifier stripped.
    /// </summary>
    public List<string> SessionUsers { get; }

    /// <summary>
    /// The differences between this collection and the one before it, computed here rather than
    /// left to the model. GONE is as informative as NEW: after a fix it is the evidence that the
    /// fix held, and without it a technician cannot tell a suppressed finding from a cured one.
    /// </summary>
    public List<DiagnosisDigestItem> Changes { get; }
    /// <summary>
    /// Copied straight from the digest's checkedAndHealthy array. These entries carry no id, so
    /// they cannot be cited.
    /// </summary>
    public List<string> CheckedAndHealthy { get; }
    /// <summary>
    /// Free-text notes of what was held back from view, added through AddOmission by the attach
    /// methods. Render gives them their own closing section.
    /// </summary>
    public List<string> Omissions { get; }

    internal DiagnosisAggregationPolicy AggregationPolicy { get; private set; }
    public string DeviceName { get; private set; }
    public string AgentVersion { get; private set; }
    public string OperatingSystem { get; private set; }
    public string Edition { get; private set; }
    public string Role { get; private set; }
    public string Profile { get; private set; }
    public DateTime? GeneratedAtUtc { get; private set; }
    public string WorstSeverity { get; private set; }
    /// <summary>
    /// Starts as the digest's summary.findingCount. AttachFindingsDocument raises it when the full
    /// document lists more findings.
    /// </summary>
    public int FindingCount { get; private set; }
    /// <summary>
    /// Counts the collector findings that the shown items stand for. A single item counts its
    /// grouped count, and an aggregated item counts the sum over its members. Set apart from
    /// FindingCount, it tells how many findings were left out.
    /// </summary>
    public int FindingsRepresented { get; private set; }
    public bool DigestWasAbridged { get; private set; }
    public bool IsEmpty { get; private set; }

    /// <summary>
    /// The machine's monitoring history: what the agent recorded on the machine over the week
    /// before this one was collected. This is not bundle data, so it carries something the bundle
    /// cannot: an age for every symptom, and whether this one is new or recurring.
    /// </summary>
    public void AttachDexContext(DiagnosisDexContext context)
    {
        // A null or empty context changes nothing, so DexContext stays null and Render leaves out
        // the section.
        if (context == null || context.IsEmpty) return;

        DexContext = context;

        // Categories and notable events share one counter, so D ids run through the categories
        // first and then continue through the notables.
        var ordinal = 0;
        foreach (var category in context.Categories)
        {
            // For example, a category with Count 3 and both dates known gets the detail "3
            // occurrences, between <first> and <last> UTC". A count of 1 reads "1 occurrence".
            var facts = new List<string> { category.Count.ToString(CultureInfo.InvariantCulture) + (category.Count == 1 ? " occurrence" : " occurrences") };
            if (category.FirstSeenUtc.HasValue && category.LastSeenUtc.HasValue)
                facts.Add("between " + category.FirstSeenUtc.Value.ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture) +
                          " and " + category.LastSeenUtc.Value.ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture) + " UTC");
            // A category is dated by its last occurrence, so IsCurrent judges a recurring category
            // by how recently it last happened.
            Add(new DiagnosisDigestItem($"D{++ordinal}", "dex", category.Category + " (recurring)", string.Join(", ", facts), "DEX monitoring", null, category.WorstSeverity, category.LastSeenUtc), Dex);
        }

        foreach (var notable in context.Notable)
        {
            var facts = new List<string> { notable.OccurredAtUtc.ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture) + " UTC" };
            if (!string.IsNullOrWhiteSpace(notable.Channel)) facts.Add("channel " + notable.Channel);
            if (notable.EventId.HasValue) facts.Add("event " + notable.EventId.Value.ToString(CultureInfo.InvariantCulture));
            if (!string.IsNullOrWhiteSpace(notable.ApplicationName)) facts.Add("application " + notable.ApplicationName);
            // The label is the category, with the summary appended after " - " when there is one.
            var label = notable.Category;
            if (!string.IsNullOrWhiteSpace(notable.Summary)) label += " - " + notable.Summary;
            Add(new DiagnosisDigestItem($"D{++ordinal}", "dex", label, string.Join(", ", facts), "DEX monitoring", null, notable.Severity, notable.OccurredAtUtc), Dex);
        }
    }

    /// <summary>
    /// The collection the device is being compared with: the one before this.
    ///
    /// Findings match by what they say rather than by the id the digest gave them, because the id
    /// is assigned per collection and is not meant to identify the same failure twice.
    ///
    /// GONE findings are computed here rather than left to the model: a fix shows up mostly as
    /// something disappearing, and without that the technician cannot distinguish a suppressed
    /// finding from a cured one.
    /// </summary>
    public void AttachPrevious(DiagnosisDigestIndex previous)
    {
        // Without a previous collection nothing is compared, and no X items or session users are
        // added.
        if (previous == null) return;

        // Every change is numbered from this count, so it has to run before anything else that
        // adds to the X family - otherwise a NEW finding and the prior diagnosis both claim X1.
        if (PriorDiagnosis.Count > 0)
            throw new InvalidOperationException("AttachPrevious must run before AttachPriorDiagnosis: both number the X family.");

        // Once this is set, Render opens the changes section even when no change was noted.
        PreviousCollectedAtUtc = previous.GeneratedAtUtc;
        // Counter for the X ids issued by Note, so the first change noted is X1.
        var ordinal = 0;

        // Counts as an update only when both versions are recorded and differ ignoring case. A
        // version missing on either side never counts as an update.
        AgentUpdated = !string.IsNullOrWhiteSpace(AgentVersion)
                    && !string.IsNullOrWhiteSpace(previous.AgentVersion)
                    && !string.Equals(AgentVersion, previous.AgentVersion, StringComparison.OrdinalIgnoreCase);
        // The agent-update note is raised before any comparison, so when it applies it is X1 and
        // comes ahead of every finding change.
        if (AgentUpdated)
            Note($"The monitoring agent was updated between the collections ({previous.AgentVersion} then, {AgentVersion} now). " +
                 "Checks and their wording change with it, so a GONE finding with a similar NEW one, or a finding that " +
                 "disappeared without anything being done, is usually the agent describing the same machine differently " +
                 "- not a fix.", null);

        // Each side is keyed with its own index's identities through FindingKey. Where two
        // findings share a key, the first one in Findings is kept, and Findings is ordered most
        // severe first.
        var before = previous.Findings.GroupBy(previous.FindingKey).ToDictionary(g => g.Key, g => g.First());
        var now = Findings.GroupBy(FindingKey).ToDictionary(g => g.Key, g => g.First());

        // Every change item goes through Note. It takes the next X id and, when given a source,
        // copies that source's detail, collector, artifact, severity and date. GONE items and
        // machine-level notes pass no source, so they carry only their label.
        void Note(string label, DiagnosisDigestItem source)
        {
            var item = new DiagnosisDigestItem(
                $"X{++ordinal}", "change", label, source?.Detail, source?.Collector, source?.Artifact,
                source?.Severity, source?.OccurredAtUtc);
            Add(item, Changes);
            // Only labels that start with "NEW " mark items as new. NEW findings and NEW event
            // kinds qualify; re-ratings and rate moves do not.
            if (label.StartsWith("NEW ", StringComparison.Ordinal))
            {
                // Everything a NEW change stands for counts as new - the change itself and the
                // item it was raised for.
                _newSincePrevious.Add(item.Id);
                if (source != null) _newSincePrevious.Add(source.Id);
            }
        }

        // Only a finding whose identity is known in both collections can be said to have been
        // re-rated: the same failure at another severity.
        var reRated = 0;
        // The && chain evaluates reRated++ only when both identities exist and their severities
        // differ. It therefore counts real re-ratings only, and it stops noting them after 15. A
        // finding without a stored identity on either side is never re-rated, even when FindingKey
        // matches it by its masked label.
        foreach (var pair in now.Where(p => before.ContainsKey(p.Key)))
        {
            var was = previous.Identity(before[pair.Key]);
            var is_ = Identity(pair.Value);
            if (was != null && is_ != null && !string.Equals(was.Severity, is_.Severity, StringComparison.OrdinalIgnoreCase)
                && reRated++ < MaxChangesPerKind)
                Note($"RE-RATED from {was.Severity ?? "unrated"} to {is_.Severity ?? "unrated"}" +
                     (AgentUpdated ? " by the updated agent" : string.Empty) +
                     $": {pair.Value.Label}", pair.Value);
        }

        // These findings are present now and absent before. At most 15 are noted.
        foreach (var pair in now.Where(p => !before.ContainsKey(p.Key)).Take(MaxChangesPerKind))
            Note($"NEW finding: {pair.Value.Label}", pair.Value);

        // A GONE note uses the previous index's label, because the item no longer exists in this
        // one.
        foreach (var pair in before.Where(p => !now.ContainsKey(p.Key)).Take(MaxChangesPerKind))
            Note($"GONE finding (was in the previous collection): {pair.Value.Label}", null);

        // Where either digest omitted its event inventory the comparison of kinds is skipped
        // rather than read as "every kind changed": an absent inventory is not an empty one.
        var bothHaveInventories = _eventStats.Count > 0 && previous._eventStats.Count > 0;
        var changedKinds = _eventStats.Values.Where(s => bothHaveInventories && !previous._eventStats.ContainsKey(s.Key)).ToList();
        var goneKinds = previous._eventStats.Values.Where(s => bothHaveInventories && !_eventStats.ContainsKey(s.Key)).ToList();
        // New kinds are taken in inventory order. The list is empty unless both collections
        // carried an inventory.
        foreach (var stat in changedKinds.Take(MaxChangesPerKind))
            Note($"NEW event kind: {stat.Item.Label}", stat.Item);
        // Gone kinds are ordered by their count in the previous window, so the busiest vanished
        // kinds are the ones kept under the cap.
        foreach (var stat in goneKinds.OrderByDescending(k => k.Count).Take(MaxChangesPerKind))
            Note($"GONE event kind (was {stat.Count} in the previous collection's window): {stat.Item.Label}", null);

        // These are kinds present in both collections whose last-48-hour counts moved beyond noise
        // (see Moved), largest absolute change first. These notes do not start with "NEW ", so
        // they mark nothing as new.
        foreach (var pair in _eventStats.Values.Where(s => previous._eventStats.ContainsKey(s.Key))
                                          .Select(s => new { Now = s, Then = previous._eventStats[s.Key] })
                                          .Where(p => Moved(p.Then.Last48Hours, p.Now.Last48Hours))
                                          .OrderByDescending(p => Math.Abs(p.Now.Last48Hours - p.Then.Last48Hours))
                                          .Take(MaxChangesPerKind))
        {
            Note($"{pair.Now.Last48Hours} in the last 48 h, against {pair.Then.Last48Hours} in the 48 h before the " +
                 $"previous collection: {pair.Now.Item.Label}", pair.Now.Item);
        }

        // A boot more than five minutes after the previous one counts as a restart. Anything
        // within that margin is read as the same boot, so a previous boot at 08:00 and a current
        // one at 08:03 gives NOT restarted.
        if (_lastBootUtc.HasValue && previous._lastBootUtc.HasValue)
            Note(_lastBootUtc.Value > previous._lastBootUtc.Value.AddMinutes(5)
                    ? "Restarted since the previous collection (last boot now " +
                      _lastBootUtc.Value.ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture) + " UTC)"
                    : "NOT restarted since the previous collection - the same boot as then", null);

        // Stability changes under half a point are not noted. For example, 6.2 then and 5.9 now
        // differ by 0.3 and are skipped, while 6.2 and 5.6 are noted.
        if (_stabilityNow.HasValue && previous._stabilityNow.HasValue &&
            Math.Abs(_stabilityNow.Value - previous._stabilityNow.Value) >= 0.5)
            Note(string.Format(CultureInfo.InvariantCulture, "Stability index {0:0.##} now, {1:0.##} at the previous collection",
                _stabilityNow.Value, previous._stabilityNow.Value), null);

        // Only a different number of sessions is noted. The same count with different users
        // produces no note.
        if (_sessionCount.HasValue && previous._sessionCount.HasValue && _sessionCount.Value != previous._sessionCount.Value)
            Note(string.Format(CultureInfo.InvariantCulture, "{0} signed-in session(s) now, {1} at the previous collection",
                _sessionCount.Value, previous._sessionCount.Value), null);

        // Names from the previous collection that are not already present, ignoring case, are
        // appended. Afterwards SessionUsers lists the users of both collections.
        foreach (var user in previous.SessionUsers.Where(u => !SessionUsers.Contains(u, StringComparer.OrdinalIgnoreCase)))
            SessionUsers.Add(user);
    }

    /// <summary>
    /// Whether the agent that collected the later bundle differs in version from the one that
    /// collected the earlier. A NEW finding and the GONE finding it corresponds to may then say
    /// the same thing in different words - the agent's wording changed, not the machine.
    /// </summary>
    public bool AgentUpdated { get; private set; }

    /// <summary>
    /// Returns the stored identity key when this index has one for the finding. Otherwise it
    /// returns the label with every digit run replaced by #, so "Disk 7 errors 12" becomes "Disk #
    /// errors #".
    /// </summary>
    private string FindingKey(DiagnosisDigestItem finding)
    {
        var identity = Identity(finding);
        return identity != null ? identity.Key : Digits.Replace(finding.Label, "#");
    }

    /// <summary>
    /// The lookup is by id in this index only, so an item from another index must be asked of that
    /// index, as AttachPrevious does with previous.Identity.
    /// </summary>
    private FindingIdentity Identity(DiagnosisDigestItem finding)
        => _findingIdentity.TryGetValue(finding.Id, out var identity) ? identity : null;

    // A move beyond noise: at least six apart, and the larger at least twice the smaller.
    private static bool Moved(int then, int now)
    {
        // For example, then 2 and now 9 differ by 7 and 9 is at least 4, so the count moved. Then
        // 10 and now 16 differ by 6, but 16 is under 20, so it did not. Then 0 and now 6 counts as
        // moved, because Math.Max(1, 0) makes the doubling test 6 >= 2.
        var larger = Math.Max(then, now);
        var smaller = Math.Min(then, now);
        return larger - smaller >= 6 && larger >= Math.Max(1, smaller) * 2;
    }

    /// <summary>
    /// What the previous diagnosis of this device named as causes, and whether a technician said
    /// it was wrong. For each cause, whether its cited evidence is still present in this
    /// collection is stated, so the model can account for it.
    /// </summary>
    public void AttachPriorDiagnosis(DiagnosticAnalysisResult prior, DateTime? diagnosedAtUtc, string disagreedActualCause)
    {
        // With no prior result, or no causes in it, no prior-diagnosis section is written, and a
        // feedback string alone is not recorded either.
        if (prior == null || prior.Causes.Count == 0) return;

        PriorDiagnosisAtUtc = diagnosedAtUtc;

        // Ids continue after the changes. With X1 to X4 from AttachPrevious and two causes already
        // added, the next id is X7; this is why AttachPrevious must run first.
        string NextId() => "X" + (Changes.Count + PriorDiagnosis.Count + 1).ToString(CultureInfo.InvariantCulture);

        // Causes are listed by rank, and causes with equal ranks keep their given order because
        // OrderBy is stable.
        foreach (var cause in prior.Causes.OrderBy(c => c.Rank))
        {
            var label = $"Previous cause #{cause.Rank} [{cause.Impact}]: {cause.Title}" +
                        (string.IsNullOrWhiteSpace(cause.Component) ? string.Empty : " - " + cause.Component);

            string outcome = null;

            // Only evidence with a reference is checked. A cause whose evidence has no references
            // gets no outcome at all, which differs from the "not recognised" outcome.
            var evidence = cause.Evidence.Where(e => !string.IsNullOrEmpty(e.Reference)).ToList();
            if (evidence.Count > 0)
            {
                // Each reference is mapped to the id it has in this collection. Duplicates
                // collapse, so two pieces of evidence that land on one finding name it once.
                var present = evidence.Select(e => StillPresent(e.Reference, e.Label)).Where(id => id != null).Distinct().ToList();
                outcome = present.Count == 0
                    ? "its evidence was not recognised in this collection - check the current findings before calling it resolved"
                    : "its evidence is still in this collection as: " + string.Join(", ", present);
            }

            var item = new DiagnosisDigestItem(NextId(), "prior-cause", label, outcome, null, null, null, diagnosedAtUtc);
            Add(item, PriorDiagnosis);
            // The bare title is kept apart from the rendered label, so PriorCauseTitle can return
            // it by the X id.
            _priorCauseTitles[item.Id] = cause.Title;
        }

        if (!string.IsNullOrWhiteSpace(disagreedActualCause))
            Add(new DiagnosisDigestItem(NextId(), "prior-feedback",
                "A technician said the previous diagnosis was wrong; the actual cause was: " + disagreedActualCause.Trim(),
                null, null, null, null, diagnosedAtUtc),
                PriorDiagnosis);
    }

    // The finding or timeline entry a cited piece of evidence is represented by in THIS
    // collection, if any. Matching by reference alone misses a finding the new digest has
    // given a different number; matching by label as well is what finds it.
    private string StillPresent(string reference, string label)
    {
        // Only F and T ids are derived from content, so only they can name the same item in two
        // collections. A cited id from any other family always goes on to label matching.
        if ((reference.StartsWith("F", StringComparison.Ordinal) || reference.StartsWith("T", StringComparison.Ordinal)) &&
            Resolve(reference) != null)
            return reference;

        // Without a label there is nothing left to match, so a reference that did not resolve is
        // reported as absent.
        if (string.IsNullOrWhiteSpace(label)) return null;
        var wanted = MaskedLabel(label);
        // The pools are searched in this order and the first masked-label match wins, so a finding
        // is preferred over an event kind with the same wording.
        foreach (var pool in new[] { Findings, Events, Timeline, Reliability, State, Dex })
        {
            var match = pool.FirstOrDefault(i => MaskedLabel(i.Label) == wanted);
            if (match != null) return match.Id;
        }

        return null;
    }

    private static string MaskedLabel(string label)
    {
        // For example, "[Error] System / Disk 153 - RISING" becomes "[Error] System / Disk #". A
        // suffix written "- Rising" is kept, because it is not all upper case.
        var masked = Digits.Replace(label, "#");

        // A short trailing upper-case word such as " - RISING" is the trend of one collection
        // window, not part of what was found, so it is left out of the comparison.
        var dash = masked.LastIndexOf(" - ", StringComparison.Ordinal);
        // The suffix is dropped only when " - " is not at the very start, the suffix with its dash
        // is at most 12 characters, and every character after the dash is upper case. A masked
        // digit (#) in the suffix keeps it.
        if (dash <= 0 || masked.Length - dash > 12 || !masked.Substring(dash + 3).All(char.IsUpper))
            return masked;
        return masked.Substring(0, dash);
    }

    /// <summary>
    /// Yields only the cause items, leaving out the technician-feedback item.
    /// </summary>
    public IEnumerable<DiagnosisDigestItem> PriorCauses => PriorDiagnosis.Where(i => i.Kind == "prior-cause");

    public string PriorCauseTitle(string id) =>
        _priorCauseTitles.TryGetValue(id, out var title) ? title : null;

    /// <summary>
    /// The findings a fleet lookup can be asked about: High and Critical only, with a signature.
    /// </summary>
    public IReadOnlyList<string> FleetCandidateSignatures =>
        Findings.Where(f => f.Signature != null && IsHighOrCritical(f.Severity))
                .Select(f => f.Signature)
                .Distinct(StringComparer.Ordinal)
                .ToList();

    /// <summary>
    /// The same findings on other devices, both of the caller's and across the fleet.
    ///
    /// Attached as its own facet rather than folded into the finding itself, because the point of
    /// it is that the finding is not new: a driver named on three devices is a different situation
    /// from one named on one.
    ///
    /// Contributes nothing when the lookup found nothing.
    /// </summary>
    public void AttachFleet(IReadOnlyList<DiagnosisFleetSignatureStats> stats, int windowDays)
    {
        // Stats for signatures seen on no other device are dropped. A signature listed twice keeps
        // its first entry.
        if (stats == null || stats.Count == 0) return;

        var bySignature = stats.Where(s => s.OtherDevices > 0)
                               .GroupBy(s => s.Signature, StringComparer.Ordinal)
                               .ToDictionary(g => g.Key, g => g.First(), StringComparer.Ordinal);

        // The loop walks the findings rather than the stats, so P items follow the order of
        // Findings, and each label names the F id it is about.
        foreach (var finding in Findings.Where(f => f.Signature != null && IsHighOrCritical(f.Severity)))
        {
            if (!bySignature.TryGetValue(finding.Signature, out var s)) continue;

            // For example, OtherDevices 1, SameOrganization 1, Elsewhere 0 and a 30-day window
            // give "...the same signature on 1 other device in the last 30 days - 1 in this
            // organization, 0 elsewhere; first seen ...".
            var label = string.Format(CultureInfo.InvariantCulture,
                "{0}: the same signature on {1} other device{2} in the last {3} days - {4} in this organization, {5} elsewhere; first seen {6:yyyy-MM-dd}",
                finding.Id, s.OtherDevices, s.OtherDevices == 1 ? string.Empty : "s", windowDays,
                s.SameOrganization, s.Elsewhere, s.FirstSeenUtc);

            // The rising note and the no-baseline note never appear together. When Rising is set,
            // HasBaseline is not consulted.
            if (s.Rising)
                label += $"; rising ({s.DevicesLastWeek} device{(s.DevicesLastWeek == 1 ? string.Empty : "s")} in the last 7 days, " +
                         $"{s.DevicesWeekBefore} the week before)";
            else if (!s.HasBaseline)
                label += "; no trend can be stated - the fleet has been recorded for less than this window";

            // P ids follow Fleet's current count, so a second call continues the numbering instead
            // of restarting it.
            var item = new DiagnosisDigestItem(
                "P" + (Fleet.Count + 1).ToString(CultureInfo.InvariantCulture),
                "fleet", label, null, "Fleet", null, finding.Severity, s.FirstSeenUtc);
            Add(item, Fleet);

            _fleetMatches[item.Id] = new DiagnosisFleetMatch
            {
                Reference = item.Id,
                Signature = s.Signature,
                DeviceCount = s.OtherDevices,
                OrgCount = s.SameOrganization,
                FirstSeenUtc = s.FirstSeenUtc,
            };
        }
    }

    public DiagnosisFleetMatch FleetMatch(string id) =>
        _fleetMatches.TryGetValue(id, out var match) ? match : null;

    private static bool IsHighOrCritical(string severity) =>
        string.Equals(severity, "High", StringComparison.OrdinalIgnoreCase) ||
        string.Equals(severity, "Critical", StringComparison.OrdinalIgnoreCase);

    /// <summary>
    /// Whether the agent that collected this bundle is behind the current release.
    ///
    /// An out-of-date agent misses what a current one sees, and a diagnosis that cannot say so
    /// presents its own blind spot as a clean machine. This is stated rather than assumed, and
    /// only when the version is actually recorded - an absent version is unknown, not old.
    /// </summary>
    public void AttachAgentRelease(string currentRelease, string unavailableReason, string agentProductName = null)
    {
        // The caller's product name is used only when it is given; otherwise the text says
        // "monitoring agent".
        var installed = string.IsNullOrWhiteSpace(agentProductName) ? "monitoring agent" : agentProductName.Trim();

        // Without a recorded agent version, the question is stated as a gap rather than as state,
        // and nothing is compared.
        if (string.IsNullOrWhiteSpace(AgentVersion))
        {
            AddGap("The version of the " + installed + " that collected this bundle is not recorded in it, so whether an agent update applies is UNKNOWN.");
            return;
        }

        if (string.IsNullOrWhiteSpace(currentRelease))
        {
            AddGap("The current " + installed + " release could not be read" +
                   (string.IsNullOrWhiteSpace(unavailableReason) ? string.Empty : " (" + unavailableReason + ")") +
                   ", so whether the installed agent " + AgentVersion + " is out of date is UNKNOWN.");
            return;
        }

        var version = AgentVersion.Trim();
        var current = currentRelease.Trim();
        // The S id continues after the snapshot's state items, which ReadSnapshot numbered from
        // S1.
        Add(new DiagnosisDigestItem(
            "S" + (State.Count + 1).ToString(CultureInfo.InvariantCulture),
            "agent",
            (string.IsNullOrWhiteSpace(agentProductName) ? "Monitoring agent" : installed) + " " + version + " installed; current release " + current,
            AgentReleaseVerdict(version, current),
            null, null, null),
            State);
    }

    private static string AgentReleaseVerdict(string installed, string current)
    {
        // Both versions must parse as System.Version, such as "4.2.1". A suffix such as
        // "4.2.1-beta" fails to parse and gives the could-not-be-compared verdict.
        if (!Version.TryParse(installed, out var installedVersion) || !Version.TryParse(current, out var currentVersion))
            return "the two versions could not be compared";

        // Version compares component by component, so 4.2.1 is older than 4.10.0 because 2 is less
        // than 10, whereas plain text ordering would put 4.2.1 after.
        var cmp = installedVersion.CompareTo(currentVersion);
        return cmp < 0
            ? "OUT OF DATE - an update to " + current + " is available"
            : cmp == 0 ? "up to date" : "newer than the current release (a pre-release build)";
    }

    /// <summary>
    /// A coverage gap that was not produced by any collector and so is not in the digest.
    /// Recorded under the same prefix as digest gaps - leaving it out would tell the technician
    /// that something which never ran had nothing to report.
    /// </summary>
    public void AddGap(string label)
    {
        // The G id continues from the current count, after the digest's gaps. This works because
        // ReadGaps numbered only the gaps it kept.
        if (string.IsNullOrWhiteSpace(label)) return;
        Add(new DiagnosisDigestItem("G" + (Gaps.Count + 1).ToString(CultureInfo.InvariantCulture), "gap", label), Gaps);
    }

    /// <summary>
    /// Something real that the bundle recorded and this service deliberately does not show the
    /// model. Stated so that omission is distinguishable from absence of evidence, which a
    /// technician otherwise cannot tell apart.
    /// </summary>
    public void AddOmission(string label)
    {
        // Blank labels are ignored.
        if (string.IsNullOrWhiteSpace(label)) return;
        Omissions.Add(label);
    }

    /// <summary>The findings document itself, for whatever the digest's own caps left out.</summary>
    public FindingsAttachOutcome AttachFindingsDocument(string findingsJson, bool wasOverSizeLimit)
    {
        // The refusals are checked in this order: over-size, missing, unreadable, wrong schema.
        // Only the Applied path changes the index.
        if (wasOverSizeLimit)
            return FindingsAttachOutcome.OverSizeLimit;

        if (string.IsNullOrWhiteSpace(findingsJson))
            return FindingsAttachOutcome.NoDocument;

        JObject document;
        try
        {
            document = JObject.Parse(findingsJson);
        }
        catch (Exception)
        {
            return FindingsAttachOutcome.Unreadable;
        }

        if ((int?)document["schemaVersion"] != SupportedFindingsSchemaVersion)
            return FindingsAttachOutcome.UnsupportedVersion;

        // Reading the document replaces every digest finding and drops their ids and identities
        // first. An unchanged finding comes back with the same F id, because ids derive from
        // content and _canonicalById still holds the earlier mapping.
        ReadFindings(document["findings"] as JArray);

        // The document's own finding count is the full set, so it replaces the digest's count
        // when it is the larger.
        FindingCount = Findings.Count == 0 ? FindingCount : Math.Max(FindingCount, (document["findings"] as JArray)?.Count ?? Findings.Count);

        // For example, 340 findings in the document with 100 shown items standing for 180 produces
        // an omission naming 340, 100 and 180.
        if (FindingCount > FindingsRepresented)
            AddOmission(string.Format(CultureInfo.InvariantCulture,
                "The full finding set has {0} findings; after grouping, only the {1} most severe items " +
                "(standing for {2} findings) were shown. The rest are in findings.json.",
                FindingCount, Findings.Count, FindingsRepresented));

        return FindingsAttachOutcome.Applied;
    }

    /// <summary>
    /// Replaces the digest's timeline with a reconstructed one, merged with the dated findings,
    /// newest first. What the reconstruction or the cap left out is recorded as an omission.
    /// </summary>
    public void AttachTimelineReconstruction(TimelineReconstructionResult result)
    {
        // With a fallback, the digest's own timeline stays as it was, and only the
        // reconstruction's note is recorded.
        if (result.UsedFallback)
        {
            AddOmission(result.OmissionText);
            return;
        }

        // Dated findings join the reconstructed entries, and everything is sorted newest first.
        // Undated entries sort as the earliest possible time, so they fall to the end.
        var merged = result.Entries.Concat(FindingTimelineEntries())
            .OrderByDescending(e => (DateTime?)e["t"] ?? DateTime.MinValue)
            .ToList();
        // Routine Defender updates are collapsed only when aggregation is enabled, using the same
        // minimum group size that findings use.
        var entries = AggregationPolicy.AggregationEnabled
            ? DiagnosisTimelineReconstructor.CollapseRoutineDefenderUpdates(merged, AggregationPolicy.MinGroupSize)
            : merged;

        if (GeneratedAtUtc.HasValue)
        {
            // The bound is 30 days for the Full profile and 7 otherwise, with the collection time
            // as the reference, and the finding labels are passed along. Without a collection
            // time, no bound is applied.
            var bounded = DiagnosisTimelineReconstructor.Bound(entries, GeneratedAtUtc.Value,
                string.Equals(Profile, "Full", StringComparison.OrdinalIgnoreCase) ? 30 : 7,
                Findings.Select(f => f.Label));
            entries = bounded.Entries.ToList();
            if (bounded.ChangedAnything) AddOmission(bounded.Describe());
        }

        // BuildTimelineItems takes the first 200 entries, which after the sort are the newest, and
        // then drops those without a title.
        ReplaceTimeline(BuildTimelineItems(entries));

        // The last kept item is the oldest one shown, so its date marks how far back the view
        // reaches.
        if (Timeline.Count > 0 && entries.Count > Timeline.Count)
        {
            var earliest = Timeline[Timeline.Count - 1].OccurredAtUtc;
            AddOmission(string.Format(CultureInfo.InvariantCulture,
                "The reconstructed timeline has {0} entries; only the {1} most recent were shown, back to {2}.",
                entries.Count, Timeline.Count,
                earliest?.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) ?? "the earliest dated entry"));
        }

        // The reconstruction's own note is added last, after the bounding note and the cap note.
        if (!string.IsNullOrWhiteSpace(result.OmissionText))
            AddOmission(result.OmissionText);
    }

    // Every dated finding as a timeline entry, its "[Severity] " prefix dropped.
    private IEnumerable<JObject> FindingTimelineEntries()
    {
        // An aggregated finding is dated by its most recent member, so it appears at that moment
        // in the merged timeline.
        foreach (var finding in Findings)
        {
            if (!finding.OccurredAtUtc.HasValue) continue;

            // For example, "[High] Disk - bad block" becomes "Disk - bad block". A label without a
            // "] " after its opening bracket is kept whole.
            var title = finding.Label;
            if (title.StartsWith("[", StringComparison.Ordinal))
            {
                var end = title.IndexOf("] ", StringComparison.Ordinal);
                if (end > 0) title = title.Substring(end + 2);
            }

            yield return new JObject
            {
                ["t"] = finding.OccurredAtUtc.Value,
                ["title"] = title,
                ["kind"] = "fault",
                ["severity"] = finding.Severity,
                ["collector"] = finding.Collector,
                ["artifact"] = finding.Artifact,
            };
        }
    }

    public DiagnosisDigestItem Resolve(string id)
    {
        // Blank ids return null. The id is trimmed and matched ignoring case, so a cited " e1 "
        // finds E1.
        if (string.IsNullOrWhiteSpace(id)) return null;
        return _byId.TryGetValue(id.Trim(), out var item) ? item : null;
    }

    /// <summary>
    /// Sections are written in a fixed order. The machine, findings, timeline,
    /// could-not-be-collected and collectors sections always appear; every other section appears
    /// only when it has content. Header values that are blank are skipped by AppendLine.
    /// </summary>
    public string Render()
    {
        var text = new StringBuilder();
        text.AppendLine("## The machine");
        text.AppendLine();
        AppendLine(text, "Name", DeviceName);
        AppendLine(text, "Operating system", OperatingSystem);
        AppendLine(text, "Edition", Edition);
        AppendLine(text, "Role", Role);
        AppendLine(text, "Collection profile", Profile);
        if (GeneratedAtUtc.HasValue)
            AppendLine(text, "Collected at (UTC)", GeneratedAtUtc.Value.ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture));

        if (PreviousCollectedAtUtc.HasValue)
        {
            text.AppendLine();
            // For example, collections six hours apart give ", 6 h earlier", and collections three
            // days apart give ", 3 days earlier" (see Duration).
            text.AppendFormat(CultureInfo.InvariantCulture, "## Changes since the previous collection ({0:yyyy-MM-dd HH:mm} UTC{1})",
                PreviousCollectedAtUtc.Value,
                GeneratedAtUtc.HasValue
                    ? ", " + Duration(GeneratedAtUtc.Value - PreviousCollectedAtUtc.Value) + " earlier"
                    : string.Empty);
            text.AppendLine();
            text.AppendLine();
            if (Changes.Count == 0)
            {
                text.AppendLine("No differences in findings, event kinds, restarts or sessions.");
            }
            else
            {
                text.AppendLine("This machine's previous bundle compared with this one. NEW means present now and absent then; GONE means the reverse - after a fix, GONE is the evidence it worked, though it can also mean the previous window reached something this one no longer does.");
                foreach (var change in Changes)
                    text.AppendLine(change.Render());
            }
        }

        if (PriorDiagnosis.Count > 0)
        {
            text.AppendLine();
            text.AppendLine(PriorDiagnosisAtUtc.HasValue
                ? string.Format(CultureInfo.InvariantCulture, "## The previous diagnosis of this machine ({0:yyyy-MM-dd HH:mm} UTC)", PriorDiagnosisAtUtc.Value)
                : "## The previous diagnosis of this machine");
            text.AppendLine();
            text.AppendLine("What a technician was told last time. Account for every Previous cause in \"priorCauses\" (rule 23). These are claims to check, not evidence that anything is still wrong.");
            foreach (var prior in PriorDiagnosis)
                text.AppendLine(prior.Render());
        }

        if (State.Count > 0)
        {
            text.AppendLine();
            text.AppendLine("## The machine at the moment of collection");
            text.AppendLine();
            text.AppendLine("Its state when the collection ran - not history.");
            foreach (var state in State)
                text.AppendLine(state.Render());
        }

        text.AppendLine();
        text.AppendLine("## Findings");
        text.AppendLine();
        if (Findings.Count == 0)
        {
            text.AppendLine("None. Read this with the gaps below before treating it as good news.");
        }
        else
        {
            foreach (var finding in Findings)
                text.AppendLine(finding.Render());
            // The total line compares with FindingsRepresented, the number of findings the shown
            // items stand for, not the number of items.
            if (FindingCount > FindingsRepresented)
            {
                text.AppendFormat(CultureInfo.InvariantCulture, "({0} findings in total; the {1} most severe are listed.)",
                    FindingCount, FindingsRepresented);
                text.AppendLine();
            }
        }

        if (Fleet.Count > 0)
        {
            text.AppendLine();
            text.AppendLine("## The same findings on other devices");
            text.AppendLine();
            foreach (var fleet in Fleet)
                text.AppendLine(fleet.Render());
        }

        text.AppendLine();
        text.AppendLine("## Timeline, newest first");
        text.AppendLine();
        if (Timeline.Count == 0)
        {
            text.AppendLine("Empty.");
        }
        else
        {
            foreach (var entry in Timeline)
                text.AppendLine(entry.Render());
        }

        if (Events.Count > 0)
        {
            text.AppendLine();
            text.AppendLine("## Problem events by kind");
            text.AppendLine();
            text.AppendLine("Every Critical, Error and Warning event in the collected channels, one line per channel, source and event id, ranked by severity and then by how much its rate changed. The trend compares the last 48 hours with the daily rate before them: NEW (none before), RISING (at least three times the earlier rate), STEADY, FALLING, STOPPED (none in the last 48 hours); no trend means too little of the window was read to compare. \"At least\" means that channel was not read back to the start of the window, so the count is a floor. The per-day series runs oldest to newest and its last day is partial.");
            text.AppendLine();
            foreach (var item in Events)
                text.AppendLine(item.Render());
            if (EventCoverage.Count > 0)
            {
                text.AppendLine();
                text.AppendLine("Channels not read back to the start of the window:");
                foreach (var coverage in EventCoverage)
                    text.AppendLine("- " + coverage);
            }
        }

        if (Reliability.Count > 0)
        {
            text.AppendLine();
            text.AppendLine("## Reliability Monitor");
            text.AppendLine();
            text.AppendLine("Windows' own reliability record. The stability index runs from 1 to 10; each failure pulls it down and it recovers over the following days, so its low point dates the worst of it. The records are grouped by product and kind, most frequent first.");
            text.AppendLine();
            foreach (var record in Reliability)
                text.AppendLine(record.Render());
        }

        if (DexContext != null)
        {
            text.AppendLine();
            text.AppendFormat(CultureInfo.InvariantCulture, "## The device's monitoring history, {0} to {1} UTC",
                DexContext.FromUtc.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
                DexContext.ToUtc.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
            text.AppendLine();
            text.AppendLine();
            text.AppendLine("This is NOT from the bundle. It is what the monitoring agent recorded on this machine over the week leading up to the collection, so it is the only evidence here that can tell you whether a symptom is new or long-standing. Its clock is the same UTC clock as the timeline above.");
            text.AppendLine();
            // The score line is skipped when there is no score. The status is appended in brackets
            // when present.
            AppendLine(text, "Experience score", DexContext.Score.HasValue
                ? DexContext.Score.Value.ToString(CultureInfo.InvariantCulture) +
                  (string.IsNullOrWhiteSpace(DexContext.Status) ? string.Empty : " (" + DexContext.Status + ")")
                : null);
            AppendLine(text, "Events in the window", string.Format(CultureInfo.InvariantCulture,
                "{0} total - {1} critical, {2} high, {3} medium, {4} low",
                DexContext.EventCount, DexContext.CriticalCount, DexContext.HighCount, DexContext.MediumCount, DexContext.LowCount));
            // Telemetry appears only when there are samples. A metric that is absent prints as 0
            // through GetValueOrDefault.
            if (DexContext.SampleCount > 0)
                AppendLine(text, "Telemetry", string.Format(CultureInfo.InvariantCulture,
                    "{0} samples - CPU p95 {1:0.#}%, memory p95 {2:0.#}%, paging avg {3:0.#}%, disk queue avg {4:0.##}, wifi quality avg {5:0.#}%",
                    DexContext.SampleCount,
                    DexContext.P95CpuPercent.GetValueOrDefault(),
                    DexContext.P95MemoryPercent.GetValueOrDefault(),
                    DexContext.AvgPagingPercent.GetValueOrDefault(),
                    DexContext.AvgDiskQueueLength.GetValueOrDefault(),
                    DexContext.AvgWifiSignalQuality.GetValueOrDefault()));
            text.AppendLine();
            foreach (var item in Dex)
                text.AppendLine(item.Render());
        }

        text.AppendLine();
        text.AppendLine("## What could NOT be collected");
        text.AppendLine();
        if (Gaps.Count == 0)
        {
            text.AppendLine("Nothing: every collector completed and every signal was either present or genuinely not applicable to this machine.");
        }
        else
        {
            text.AppendLine("Any area named here is UNKNOWN, not healthy:");
            foreach (var gap in Gaps)
                text.AppendLine(gap.Render());
        }

        if (CheckedAndHealthy.Count > 0)
        {
            text.AppendLine();
            text.AppendLine("## Checked and produced no finding");
            text.AppendLine();
            foreach (var check in CheckedAndHealthy)
                text.AppendLine("- " + check);
        }

        text.AppendLine();
        text.AppendLine("## Collectors");
        text.AppendLine();
        foreach (var collector in Collectors)
            text.AppendLine(collector.Render());

        // This note rests only on the digest's budget.dropped array; trimming done by this class
        // is reported under omissions instead.
        if (DigestWasAbridged)
        {
            text.AppendLine();
            text.AppendLine("Note: this digest was trimmed to fit its own size budget, so the timeline and the low-severity findings are incomplete.");
        }

        if (Omissions.Count > 0)
        {
            text.AppendLine();
            text.AppendLine("## What was left out of the model's view");
            text.AppendLine();
            text.AppendLine("This existed in the bundle but was not shown above - treat it like a gap, not like absence of evidence:");
            foreach (var omission in Omissions)
                text.AppendLine("- " + omission);
        }

        return text.ToString();
    }

    /// <summary>
    /// Shared by the header lines: a null or blank value writes nothing at all, label included.
    /// </summary>
    private static void AppendLine(StringBuilder text, string label, string value)
    {
        if (!string.IsNullOrWhiteSpace(value))
            text.AppendLine("- " + label + ": " + value);
    }

    // How many collector findings one entry stands for.
    private static int Represents(JObject finding) =>
        (int?)finding["grouped"] is { } grouped && grouped > 1 ? grouped : 1;

    /// <summary>
    /// The identity is the category plus the first quoted part of the summary, quotes included;
    /// with no quoted part, it uses the summary with digit runs masked. For example, category Disk
    /// with summary Cannot read "data.db" after 3 tries gives Disk|"data.db", and Retried 3 times
    /// gives Disk|Retried # times.
    /// </summary>
    private static FindingIdentity IdentityOf(string category, string summary, string severity)
    {
        var subject = QuotedSubject.Match(summary ?? string.Empty);
        var identity = category + "|" + (subject.Success ? subject.Value : Digits.Replace(summary ?? string.Empty, "#"));

        // The severity rides along so the comparison can notice a re-rating of the same failure.
        return new FindingIdentity(identity, severity);
    }

    /// <summary>
    /// Pairs a built item with the identity and represented count that ReplaceFindings stores
    /// alongside it. It exists only between building and replacing.
    /// </summary>
    private sealed class BuiltFinding
    {
        public BuiltFinding(DiagnosisDigestItem item, FindingIdentity identity, int represents)
        {
            Item = item;
            Identity = identity;
            Represents = represents;
        }

        public DiagnosisDigestItem Item { get; }
        public FindingIdentity Identity { get; }
        public int Represents { get; }
    }

    // Most severe first, so the cap falls on the least important items rather than on whatever
    // happens to sit at the end of the array.
    private void ReadFindings(JArray findings)
    {
        ReplaceFindings(BuildFindingItems(findings));
    }

    /// <summary>
    /// Old ids are unregistered before the new ones are added, so an id from a replaced set stops
    /// resolving unless the new set issues it again.
    /// </summary>
    private void ReplaceFindings(List<BuiltFinding> built)
    {
        foreach (var old in Findings)
        {
            _byId.Remove(old.Id);
            _findingIdentity.Remove(old.Id);
        }

        Findings.Clear();
        FindingsRepresented = 0;

        foreach (var item in built)
        {
            Add(item.Item, Findings);
            _findingIdentity[item.Item.Id] = item.Identity;
            FindingsRepresented += item.Represents;
        }
    }

    private List<BuiltFinding> BuildFindingItems(JArray findings)
    {
        // Findings without a category are dropped. The rest are ordered by severity rank, from
        // Critical at 4 down to unrated at 0, and OrderByDescending keeps the input order within a
        // rank.
        var ordered = (findings ?? new JArray()).OfType<JObject>()
            .Where(f => !string.IsNullOrWhiteSpace((string)f["category"]))
            .OrderByDescending(f => SeverityRank((string)f["severity"]))
            .ToList();

        var groupOrder = new List<string>();
        var groups = new Dictionary<string, List<JObject>>(StringComparer.Ordinal);
        var normalized = new Dictionary<string, bool>(StringComparer.Ordinal);
        foreach (var finding in ordered)
        {
            var category = (string)finding["category"];
            // With aggregation on, a category that has a registered normalizer groups by its
            // normalized key (the N: keys). Every other finding groups only with exact duplicates
            // on category, collector, artifact, severity, summary and time (the D: keys).
            var normalizer = AggregationPolicy.AggregationEnabled
                ? DiagnosisFindingGrouping.Resolve(category)
                : null;
            string key;
            bool isNormalized;
            if (normalizer != null)
            {
                key = "N:" + category + "|" + normalizer.NormalizeKey(finding);
                isNormalized = true;
            }
            else
            {
                key = "D:" + FindingFullIdentity(finding);
                isNormalized = false;
            }

            // groupOrder records each group at its first, most severe member, so the groups stay
            // in severity order.
            if (!groups.TryGetValue(key, out var members))
            {
                members = new List<JObject>();
                groups[key] = members;
                groupOrder.Add(key);
                normalized[key] = isNormalized;
            }
            members.Add(finding);
        }

        var built = new List<BuiltFinding>();
        foreach (var key in groupOrder)
        {
            var members = groups[key];
            // A normalized group becomes one aggregated item only once it reaches MinGroupSize.
            // Smaller groups, and every D: group, yield one item per member. With MinGroupSize 3,
            // two matching members stay as two items, while three become one.
            if (normalized[key] && members.Count >= AggregationPolicy.MinGroupSize)
            {
                var group = BuildAggregatedFindingItem(members);
                // The group's signature comes from its first member, which is its most severe.
                group.Item.Signature = DiagnosisFindingSignature.Of(members[0]);
                built.Add(group);
            }
            else
            {
                foreach (var finding in members)
                {
                    var single = BuildSingleFindingItem(finding);
                    single.Item.Signature = DiagnosisFindingSignature.Of(finding);
                    built.Add(single);
                }
            }
            // The cap is checked after each whole group, so a group of singles can overshoot it.
            // For example, 98 items plus a group of 5 gives 103, which Take trims back to 100.
            if (built.Count >= MaxFindings) break;
        }

        return built.Take(MaxFindings).ToList();
    }

    private BuiltFinding BuildSingleFindingItem(JObject finding)
    {
        var category = (string)finding["category"] ?? "Unknown";
        var severity = (string)finding["severity"];
        var source = (string)finding["source"];
        var count = (int?)finding["count"];
        var moment = (DateTime?)finding["t"];
        var collector = (string)finding["collector"];
        var artifact = (string)finding["artifact"];
        var summary = (string)finding["summary"];

        var facts = new List<string>();
        // The label reads "[Severity] Category - summary", with "Unknown" standing in for a
        // missing severity.
        var lead = new List<string> { "[" + (severity ?? "Unknown") + "] " + category };
        if (!string.IsNullOrWhiteSpace(summary)) lead.Add(summary);

        if (!string.IsNullOrWhiteSpace(source)) facts.Add("source " + source);
        if (count.HasValue) facts.Add(count.Value.ToString(CultureInfo.InvariantCulture) + " occurrences");
        if (moment.HasValue) facts.Add("at " + When(moment));

        var firstSeen = (DateTime?)finding["firstSeen"];
        // First seen is added only when there are several occurrences and it differs from t. A
        // null count never passes count > 1.
        if (firstSeen.HasValue && count > 1 && firstSeen != moment)
            facts.Add("first seen " + When(firstSeen));

        var channel = (string)finding["channel"];
        var eventId = (int?)finding["eventId"];
        if (!string.IsNullOrWhiteSpace(channel)) facts.Add("channel " + channel);
        if (eventId.HasValue) facts.Add("event " + eventId.Value.ToString(CultureInfo.InvariantCulture));

        // A finding that stands for several is the difference between "3 similar things" and one
        // row where anyone could be: hiding that is what made the grouped digest hard to read.
        var represents = Represents(finding);
        if (represents > 1)
            facts.Add(represents.ToString(CultureInfo.InvariantCulture) + " similar findings grouped");

        // The F id hashes category, collector, artifact, severity, summary and time. The same
        // finding in a later collection therefore gets the same id, unless a clash within that
        // index lengthened it.
        var item = new DiagnosisDigestItem(
            ComputeContentId("F", category, collector, artifact, severity, summary, moment?.ToString("O", CultureInfo.InvariantCulture)),
            "finding", string.Join(" - ", lead),
            facts.Count > 0 ? string.Join(", ", facts) : null,
            collector, artifact, severity, moment);
        item.Housekeeping = DiagnosisHousekeeping.ForFinding(category, new[] { summary });
        // AttachPrevious compares findings across collections by this identity, not by the id.
        return new BuiltFinding(item, IdentityOf(category, summary, severity), represents);
    }

    private BuiltFinding BuildAggregatedFindingItem(List<JObject> members)
    {
        // The representative is the member seen earliest (firstSeen, else t, with undated members
        // last), and ties are broken by summary in ordinal order. The same group therefore always
        // picks the same representative.
        var representative = members
            .OrderBy(m => (DateTime?)m["firstSeen"] ?? (DateTime?)m["t"] ?? DateTime.MaxValue)
            .ThenBy(m => (string)m["summary"] ?? string.Empty, StringComparer.Ordinal)
            .First();

        var category = (string)representative["category"] ?? "Unknown";
        var collector = (string)representative["collector"];
        var artifact = (string)representative["artifact"];
        var source = (string)representative["source"];
        // The group takes its most severe member's severity. Unknown severities rank 0.
        var highestSeverity = members.Select(m => (string)m["severity"]).OrderByDescending(SeverityRank).First();
        // A member without a count counts as one occurrence. For example, counts 4, none and 2
        // give 7 total occurrences across 3 findings.
        var totalOccurrences = members.Sum(m => (int?)m["count"] ?? 1);
        // When no member is dated, Min over DefaultIfEmpty gives default(DateTime), which the
        // checks below treat as no date.
        var oldest = members
            .Select(m => (DateTime?)m["firstSeen"] ?? (DateTime?)m["t"])
            .Where(d => d.HasValue).Select(d => d.Value).DefaultIfEmpty().Min();
        var latest = members
            .Select(m => (DateTime?)m["lastSeen"] ?? (DateTime?)m["t"])
            .Where(d => d.HasValue).Select(d => d.Value).DefaultIfEmpty().Max();

        // The lead counts the findings in the group, while the detail gives the summed
        // occurrences.
        var lead = "[" + (highestSeverity ?? "Unknown") + "] " + category + " - " +
                   members.Count.ToString(CultureInfo.InvariantCulture) + " occurrences";
        var additionalFacts = new List<string>();
        if (!string.IsNullOrWhiteSpace(source)) additionalFacts.Add("source " + source);
        additionalFacts.Add(totalOccurrences.ToString(CultureInfo.InvariantCulture) + " total occurrences across " + members.Count.ToString(CultureInfo.InvariantCulture) + " findings");
        if (oldest != default) additionalFacts.Add("oldest " + When(oldest));
        if (latest != default && latest != oldest) additionalFacts.Add("most recent " + When(latest));
        var representativeSummary = (string)representative["summary"];
        if (!string.IsNullOrWhiteSpace(representativeSummary)) additionalFacts.Add("e.g. \"" + Truncate(representativeSummary, 200) + "\"");

        var descriptor = DiagnosisFindingGrouping.Resolve(category);
        // The aggregate id hashes only the category and the normalized key, so it stays the same
        // as members come and go between collections.
        var item = new DiagnosisDigestItem(
            ComputeContentId("F", "aggregate", category, descriptor?.NormalizeKey(representative) ?? category),
            "finding", lead, string.Join(", ", additionalFacts),
            collector, artifact, highestSeverity, latest == default ? null : latest);
        item.Housekeeping = DiagnosisHousekeeping.ForFinding(category, members.Select(m => (string)m["summary"]));
        var identity = new FindingIdentity(category + "|aggregate|" + (descriptor?.NormalizeKey(representative) ?? category), highestSeverity);
        // The represented count sums each member's grouped count, so a member that already stood
        // for three findings adds three.
        return new BuiltFinding(item, identity, members.Sum(Represents));
    }

    /// <summary>
    /// The severity is trimmed and compared ignoring case, and anything outside the four known
    /// names ranks 0.
    /// </summary>
    private static int SeverityRank(string severity) =>
        (severity ?? string.Empty).Trim().ToLowerInvariant() switch
        {
            "critical" => 4,
            "high" => 3,
            "medium" => 2,
            "low" => 1,
            _ => 0,
        };

    /// <summary>
    /// This is the exact key that D: groups are built on. Unlike ComputeContentId, it neither trims
    /// nor lower-cases its parts.
    /// </summary>
    private static string FindingFullIdentity(JObject finding)
    {
        var moment = (DateTime?)finding["t"];
        return string.Join("|", new[]
        {
            (string)finding["category"] ?? string.Empty,
            (string)finding["collector"] ?? string.Empty,
            (string)finding["artifact"] ?? string.Empty,
            (string)finding["severity"] ?? string.Empty,
            (string)finding["summary"] ?? string.Empty,
            moment?.ToString("O", CultureInfo.InvariantCulture) ?? string.Empty,
        });
    }

    /// <summary>
    /// The digest's timeline is taken in its own order. AttachTimelineReconstruction may replace it
    /// later.
    /// </summary>
    private void ReadTimeline(JArray timeline)
    {
        ReplaceTimeline(BuildTimelineItems(
            (timeline ?? new JArray()).OfType<JObject>()));
    }

    /// <summary>
    /// Removing the old ids first means a timeline id that is not reissued stops resolving.
    /// </summary>
    private void ReplaceTimeline(List<DiagnosisDigestItem> items)
    {
        foreach (var old in Timeline)
            _byId.Remove(old.Id);

        Timeline.Clear();
        foreach (var item in items)
            Add(item, Timeline);
    }

    private List<DiagnosisDigestItem> BuildTimelineItems(IEnumerable<JObject> timeline)
    {
        var built = new List<DiagnosisDigestItem>();
        // Take is applied before blank titles are skipped, so fewer than 200 items can result.
        foreach (var entry in timeline.Take(MaxTimeline))
        {
            var title = (string)entry["title"];
            if (string.IsNullOrWhiteSpace(title)) continue;

            var moment = (DateTime?)entry["t"];
            var kind = (string)entry["kind"];
            var collector = (string)entry["collector"];
            var artifact = (string)entry["artifact"];
            var severity = (string)entry["severity"];
            // An undated entry is labelled "undated", and a missing kind reads as "event". The
            // detail is the entry's age relative to the collection.
            var label = (moment.HasValue ? moment.Value.ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture) + " UTC" : "undated") +
                        "  " + (kind ?? "event") + ": " + title;
            // The T id hashes kind, title, time, collector and artifact.
            var id = ComputeContentId("T", kind, title, moment?.ToString("O", CultureInfo.InvariantCulture), collector, artifact);
            built.Add(new DiagnosisDigestItem(id, "timeline", label, Age(moment), collector, artifact, severity, moment));
        }

        return built;
    }

    /// <summary>
    /// The parts are trimmed, lower-cased, joined with one separator character and hashed with
    /// SHA-256, so ids ignore case and surrounding spaces. An id is the prefix plus 7 Base32
    /// characters (35 bits). If that id already belongs to different content in this index, lengths
    /// 9, 11, 13 and 15 are tried in turn.
    /// </summary>
    private string ComputeContentId(string prefix, params string[] identityParts)
    {
        var canonical = string.Join("\x1F", identityParts.Select(p => (p ?? string.Empty).Trim().ToLowerInvariant()));
        var hash = SHA256.HashData(Encoding.UTF8.GetBytes(canonical));

        for (int chars = 7; chars <= 15; chars += 2)
        {
            var candidate = prefix + Base32(hash, chars);
            // Reissuing the same canonical text returns the same id, which keeps ids stable when
            // the findings or the timeline are replaced.
            if (!_canonicalById.TryGetValue(candidate, out var previousCanonical) || previousCanonical == canonical)
            {
                _canonicalById[candidate] = canonical;
                return candidate;
            }
        }

        // Extremely unlikely collision; fall back to the full hash.
        var full = prefix + Base32(hash, hash.Length * 8 / 5 + 1);
        _canonicalById[full] = canonical;
        return full;
    }

    // Base32 encoding of the hash, using the RFC 4648 alphabet without padding.
    private static string Base32(byte[] hash, int chars)
    {
        // Base32 writes the hash out as a string of bits and reads it five bits at a time, most
        // significant bit first. For example, a first byte of 8 (00001000) starts with the chunk
        // 00001, which makes the first character B.
        const string Alphabet = "ABCDEFGHIJKLMNOPQRSTUVWXYZ234567";
        var bits = new StringBuilder(hash.Length * 8);
        foreach (var b in hash)
            bits.Append(Convert.ToString(b, 2).PadLeft(8, '0'));

        var encoded = new StringBuilder(chars);
        for (int i = 0; i < chars; i++)
        {
            var start = i * 5;
            // This stops before reading past the last full five-bit chunk.
            if (start + 5 > bits.Length) break;
            var chunk = bits.ToString(start, 5);
            encoded.Append(Alphabet[Convert.ToInt32(chunk, 2)]);
        }

        return encoded.ToString();
    }

    /// <summary>
    /// Only the first 60 entries are considered, and blank subjects are skipped after that cut.
    /// Numbering counts only the gaps kept, so AddGap's count-based ids continue without a clash.
    /// Whether a gap is flagged as not applicable is decided by DiagnosisGapClassifier from the
    /// subject and reason.
    /// </summary>
    private void ReadGaps(JArray gaps)
    {
        var ordinal = 0;
        foreach (var gap in (gaps ?? new JArray()).Take(MaxGaps))
        {
            var subject = (string)gap["subject"];
            if (string.IsNullOrWhiteSpace(subject)) continue;

            var reason = (string)gap["reason"];
            Add(new DiagnosisDigestItem("G" + (++ordinal).ToString(CultureInfo.InvariantCulture), "gap",
                subject + (string.IsNullOrWhiteSpace(reason) ? string.Empty : " - " + reason),
                null, (string)gap["collector"], null) { NotApplicable = DiagnosisGapClassifier.IsNotApplicable(subject, reason) }, Gaps);
        }
    }

    /// <summary>
    /// Every named collector becomes a C item, with no cap, and a missing status reads as
    /// "unknown".
    /// </summary>
    private void ReadCollectors(JArray collectors)
    {
        var ordinal = 0;
        foreach (var c in collectors ?? new JArray())
        {
            var name = (string)c["name"];
            if (string.IsNullOrWhiteSpace(name)) continue;

            var status = (string)c["status"];
            var reason = (string)c["reason"];
            Add(new DiagnosisDigestItem("C" + (++ordinal).ToString(CultureInfo.InvariantCulture), "collector",
                name + ": " + (status ?? "unknown") + (string.IsNullOrWhiteSpace(reason) ? string.Empty : " - " + reason),
                null, name, null), Collectors);
        }
    }

    private void ReadSnapshot(JObject snapshot)
    {
        // Without a snapshot, the boot time and session count stay null, so AttachPrevious skips
        // the restart and session comparisons.
        if (snapshot == null) return;

        var collector = (string)snapshot["collector"];
        var artifact = (string)snapshot["artifact"];
        var ordinal = 0;

        void AddState(string label, string detail = null) => Add(
            new DiagnosisDigestItem("S" + (++ordinal).ToString(CultureInfo.InvariantCulture), "state", label, detail, collector, artifact), State);

        // Who was signed in when the bundle was collected, one entry per user.
        var sessions = (snapshot["sessions"] as JArray ?? new JArray()).OfType<JObject>().ToList();
        // A snapshot without a sessions array gives a count of 0, and that 0 does take part in the
        // comparison.
        _sessionCount = sessions.Count;

        var lastBoot = (DateTime?)snapshot["lastBoot"];
        _lastBootUtc = lastBoot;
        var uptime = (double?)snapshot["uptimeHours"];
        // Uptime is appended only alongside a boot time. For example, 30 hours reads "up 30 h" and
        // 72 hours reads "up 3 days".
        if (lastBoot.HasValue)
            AddState("Last boot " + lastBoot.Value.ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture) + " UTC" +
                  (uptime.HasValue ? ", up " + Duration(TimeSpan.FromHours(uptime.Value)) : string.Empty),
                  "as Windows records it; with Fast Startup on, a shutdown and power-on is a resume and does not count as a boot");

        var processes = (int?)snapshot["processCount"];
        // The load line needs a process count. Threads, handles and CPU are added only when
        // present, and the session count is always included.
        if (processes.HasValue)
        {
            var facts = new List<string> { processes.Value.ToString(CultureInfo.InvariantCulture) + " processes" };
            var threads = (long?)snapshot["threadCount"];
            var handles = (long?)snapshot["handleCount"];
            var cpu = (double?)snapshot["cpuPercent"];
            var logical = (int?)snapshot["logicalProcessors"];
            if (threads.HasValue) facts.Add(threads.Value.ToString("N0", CultureInfo.InvariantCulture) + " threads");
            if (handles.HasValue) facts.Add(handles.Value.ToString("N0", CultureInfo.InvariantCulture) + " handles");
            if (cpu.HasValue)
                facts.Add(cpu.Value.ToString("0.#", CultureInfo.InvariantCulture) + "% CPU" +
                          (logical.HasValue ? " across " + logical.Value.ToString(CultureInfo.InvariantCulture) + " logical processors" : string.Empty));
            facts.Add(sessions.Count.ToString(CultureInfo.InvariantCulture) + (sessions.Count == 1 ? " signed-in session" : " signed-in sessions"));
            var service = (int?)snapshot["serviceSessionProcesses"];
            AddState("Load: " + string.Join(", ", facts),
                  service.HasValue ? service.Value.ToString(CultureInfo.InvariantCulture) + " of the processes are services, in session 0" : null);
        }

        var memory = (long?)snapshot["totalMemoryBytes"];
        var free = (long?)snapshot["freeMemoryBytes"];
        // A total of 0 is skipped so the percentage cannot divide by zero. For example, 4 GiB free
        // of 16 GiB gives "4.0 GB free of 16.0 GB (75% in use)".
        if (memory.HasValue && free.HasValue && memory.Value > 0)
            AddState(string.Format(CultureInfo.InvariantCulture, "Memory: {0:0.0} GB free of {1:0.0} GB ({2:0}% in use)",
                free.Value / (1024.0 * 1024 * 1024), memory.Value / (1024.0 * 1024 * 1024),
                100.0 * (memory.Value - free.Value) / memory.Value));

        foreach (var session in sessions)
        {
            var user = (string)session["user"];

            // DOMAIN\user is recorded as the bare user name, so that comparing SessionUsers across
            // bundles answers "which users differ from last time".
            var normalizedUser = user;
            if (!string.IsNullOrWhiteSpace(user) && user.Contains('\\'))
                normalizedUser = user.Substring(user.LastIndexOf('\\') + 1);

            if (!string.IsNullOrWhiteSpace(normalizedUser))
                SessionUsers.Add(normalizedUser);

            // A session line is written even when it has no user name, and missing numbers read as
            // 0.
            AddState(string.Format(CultureInfo.InvariantCulture, "Session {0}: {1}, {2}, {3} processes, {4} explorer.exe",
                (int?)session["id"] ?? 0, user ?? "unknown user", (string)session["state"] ?? "unknown",
                (int?)session["processes"] ?? 0, (int?)session["explorer"] ?? 0));
        }
    }

    /// <summary>
    /// Considers the first 100 shapes. A shape without a channel or event id is skipped and does
    /// not use up an E number, so E ids run without holes.
    /// </summary>
    private void ReadEventInventory(JArray shapes, JArray coverage)
    {
        var described = 0;
        foreach (var shape in (shapes ?? new JArray()).OfType<JObject>().Take(MaxEventShapes))
        {
            var channel = (string)shape["channel"];
            var provider = (string)shape["provider"];
            var eventId = (int?)shape["eventId"];
            if (string.IsNullOrWhiteSpace(channel) || !eventId.HasValue) continue;

            var level = (string)shape["level"];
            var trend = (string)shape["trend"];
            var count = (int?)shape["count"] ?? 0;
            // Only an explicit true marks the count as a floor, which then renders as "at least N
            // in the window".
            var lowerBound = (bool?)shape["countIsLowerBound"] == true;
            var recent = (int?)shape["last48h"];
            var baselinePerDay = (double?)shape["baselinePerDay"];
            var first = (DateTime?)shape["firstSeen"];
            var last = (DateTime?)shape["lastSeen"];
            var perDayFrom = (DateTime?)shape["seriesStart"];
            var perDay = (string)shape["perDay"];

            // For example, "[Warning] Application / SomeSource 1000 - NEW". The trend is
            // upper-cased here, which is what IsCurrent's suffix test and MaskedLabel's suffix
            // stripping depend on.
            var label = "[" + (level ?? "Unknown") + "] " + channel + " / " +
                        (string.IsNullOrWhiteSpace(provider) ? "unknown source" : provider) + " " +
                        eventId.Value.ToString(CultureInfo.InvariantCulture) +
                        (string.IsNullOrWhiteSpace(trend) ? string.Empty : " - " + trend.ToUpperInvariant());

            var facts = new List<string>
            {
                (lowerBound ? "at least " : string.Empty) + count.ToString(CultureInfo.InvariantCulture) + " in the window",
            };
            if (recent.HasValue)
                facts.Add(recent.Value.ToString(CultureInfo.InvariantCulture) + " in the last 48 h" +
                          (baselinePerDay.HasValue ? " against " + baselinePerDay.Value.ToString("0.#", CultureInfo.InvariantCulture) + " a day before that" : string.Empty));
            if (first.HasValue) facts.Add("first " + When(first));
            if (last.HasValue && last != first) facts.Add("last " + When(last));
            if (!string.IsNullOrWhiteSpace(perDay) && perDayFrom.HasValue)
                facts.Add("per day from " + perDayFrom.Value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + ": " + perDay);

            // Who produced it.
            var actors = (shape["actors"] as JArray ?? new JArray()).OfType<JObject>().Take(MaxActors).Select(Actor).Where(a => a != null).ToList();
            if (actors.Count > 0)
                facts.Add("by process" + ((int?)shape["actorsExamined"] is int examined ? " (of the " + examined.ToString(CultureInfo.InvariantCulture) + " newest examined)" : string.Empty) +
                          ": " + string.Join(", ", actors));

            // What the event was about, where the agent summarised it.
            foreach (var rollup in (shape["rollups"] as JArray ?? new JArray()).OfType<JObject>())
            {
                var text = Rollup(rollup);
                if (text != null) facts.Add(text);
            }

            foreach (var saw in (shape["lockHolders"] as JArray ?? new JArray()).OfType<JObject>())
            {
                var holder = LockedFile(saw);
                if (holder != null) facts.Add(holder);
            }

            // How many of them were caused by this diagnostic collection's own checks rather than
            // the device's subsystems, and therefore have been taken out of the counts above.
            var excluded = (int?)shape["fromThisCollection"];
            if (excluded.HasValue && excluded.Value > 0)
                facts.Add(excluded.Value.ToString(CultureInfo.InvariantCulture) + " more were caused by this diagnostic collection's own checks and are not counted");

            // The counter counts only the shapes kept, so it both numbers the E ids and decides
            // which kinds fall within the first 40 that get examples.
            described++;
            if (described <= EventShapesWithExamples)
            {
                // What one of them said, so the kind is not just a number. Two examples at most:
                // a hundred repetitions of one message teach the model nothing a single example
                // would not.
                foreach (var example in (shape["exemplars"] as JArray ?? new JArray())
                             .Select(e => (string)e).Where(e => !string.IsNullOrWhiteSpace(e)).Take(MaxExamplesPerShape))
                    facts.Add("e.g. \"" + Truncate(example, MaxExampleChars) + "\"");

                // The named fields of an example record, for events whose message says little.
                foreach (var decoded in (shape["exampleFields"] as JArray ?? new JArray()).OfType<JObject>().Take(MaxExamplesPerShape))
                {
                    var text = Fields(decoded);
                    if (text != null) facts.Add("fields: " + Truncate(text, MaxFieldsChars));
                }
            }

            // The item is dated by the kind's last occurrence, so IsCurrent judges it by how
            // recently it last happened, when its trend does not already decide.
            var item = new DiagnosisDigestItem(
                "E" + described.ToString(CultureInfo.InvariantCulture), "event",
                label, string.Join("; ", facts), (string)shape["collector"], (string)shape["artifact"], level, last);
            item.Housekeeping = DiagnosisHousekeeping.ForEvent(provider, eventId.Value);
            Add(item, Events);

            // A later shape with the same channel, provider, id and level replaces the earlier
            // statistic. The Events list keeps both items.
            _eventStats[channel + "|" + provider + "|" + eventId.Value.ToString(CultureInfo.InvariantCulture) + "|" + level] =
                new EventStat(
                    channel + "|" + provider + "|" + eventId.Value.ToString(CultureInfo.InvariantCulture) + "|" + level,
                    count, recent ?? 0, item);
        }

        // Channels that could not be read back over the whole window: every kind shown for them
        // is a floor, and a technician should know to read it that way.
        foreach (var channel in (coverage ?? new JArray()).OfType<JObject>())
        {
            // Coverage lines are collected even when no event kinds were kept, although Render
            // shows them only under the event section.
            var name = (string)channel["channel"];
            if (string.IsNullOrWhiteSpace(name)) continue;
            var oldest = (DateTime?)channel["oldest"];
            EventCoverage.Add(name + ": " + ((int?)channel["eventsCounted"] ?? 0).ToString("N0", CultureInfo.InvariantCulture) +
                " events counted" + (oldest.HasValue ? ", back to " + When(oldest) : string.Empty) +
                " - " + ((string)channel["reason"] ?? "not read to the start of the window"));
        }
    }

    /// <summary>
    /// Without a reliability object, the stability index stays null and the stability comparison in
    /// AttachPrevious is skipped.
    /// </summary>
    private void ReadReliability(JObject reliability)
    {
        if (reliability == null) return;

        var collector = (string)reliability["collector"];
        var artifact = (string)reliability["artifact"];
        var ordinal = 0;

        // The headline number first, because "4.3 of 10, lowest 1.8 on 06-03" is the finding:
        // which products failed on which days is description of one of those days.
        var current = (double?)reliability["current"];
        // This is set even when the value is null, so a digest without a current index never takes
        // part in the comparison.
        _stabilityNow = current;
        if (current.HasValue)
        {
            var facts = new List<string>();
            var low = (double?)reliability["lowest"];
            var lowAt = (DateTime?)reliability["lowestAt"];
            if (low.HasValue) facts.Add("lowest " + low.Value.ToString("0.##", CultureInfo.InvariantCulture) + (lowAt.HasValue ? " at " + When(lowAt) : string.Empty));
            // A day is shown only when it has both a date and a value, as "MM-dd v" with one
            // decimal place, so a value of 1.83 shows as 1.8.
            var daily = (reliability["dailyLowest"] as JArray ?? new JArray()).OfType<JObject>()
                .Where(d => d["d"] != null && d["v"] != null)
                .Select(d => ((DateTime)d["d"]).ToString("MM-dd", CultureInfo.InvariantCulture) + " " + ((double)d["v"]).ToString("0.#", CultureInfo.InvariantCulture))
                .ToList();
            if (daily.Count > 0) facts.Add("lowest each day: " + string.Join(", ", daily));

            Add(new DiagnosisDigestItem("R" + (++ordinal).ToString(CultureInfo.InvariantCulture), "reliability",
                "Stability index " + current.Value.ToString("0.##", CultureInfo.InvariantCulture) + " of 10 now",
                facts.Count > 0 ? string.Join("; ", facts) : null, collector, "stability-index.jsonl",
                null, (DateTime?)reliability["currentAt"]), Reliability);
        }

        // At most 30 groups are read, in the digest's order. They continue the R numbering after
        // the stability item.
        foreach (var group in (reliability["records"] as JArray ?? new JArray()).OfType<JObject>().Take(MaxReliabilityGroups))
        {
            var source = (string)group["source"];
            var product = (string)group["product"];
            var kind = (string)group["kind"];
            var count = (int?)group["count"] ?? 0;
            var eventId = (int?)group["eventId"];
            var first = (DateTime?)group["firstSeen"];
            var last = (DateTime?)group["lastSeen"];
            // The label uses the product, else the source, else "record", and the kind falls back
            // the same way. For example: "App - Crash x4".
            var label = (string.IsNullOrWhiteSpace(product) ? (source ?? "record") : product) + " - " +
                        (string.IsNullOrWhiteSpace(kind) ? (source ?? "record") : kind) + " x" + count.ToString(CultureInfo.InvariantCulture);
            var facts = new List<string>();
            if (!string.IsNullOrWhiteSpace(source)) facts.Add("source " + source + (eventId.HasValue ? " event " + eventId.Value.ToString(CultureInfo.InvariantCulture) : string.Empty));
            if (first.HasValue) facts.Add("first " + When(first));
            if (last.HasValue && last != first) facts.Add("last " + When(last));
            var exemplar = (string)group["exemplar"];
            if (!string.IsNullOrWhiteSpace(exemplar)) facts.Add("e.g. \"" + Truncate(exemplar, 200) + "\"");

            Add(new DiagnosisDigestItem("R" + (++ordinal).ToString(CultureInfo.InvariantCulture), "reliability",
                label, facts.Count > 0 ? string.Join("; ", facts) : null, collector, artifact, null, last), Reliability);
        }
    }

    /// <summary>
    /// Findings found by reading the device's own crash dumps - faulting driver, stop code, call
    /// stack - which are far more specific than anything in the event log alone.
    ///
    /// Each analysis is one reliability item, so every one has an id a conclusion can cite.
    /// </summary>
    public void AttachMinidumpTriage(MinidumpTriageOutcome outcome, IReadOnlyList<string> nonWindowsFilters = null)
    {
        // A null outcome adds nothing: no items and no gaps.
        if (outcome == null) return;

        foreach (var analysis in outcome.Analyses)
        {
            var summary = "Minidump " + analysis.FileName +
                          (analysis.FromStack ? " (read from the crash stack by the server's debugger; !analyze unavailable)" : " (read by the server's debugger)") +
                          (analysis.BugCheckCode == null ? string.Empty : ": bugcheck " + analysis.BugCheckCode + (analysis.BugCheckName == null ? string.Empty : " (" + analysis.BugCheckName + ")")) +
                          (analysis.ImageName == null ? string.Empty : ", image " + analysis.ImageName);

            var facts = new List<string>();
            if (analysis.FailureBucketId != null) facts.Add("bucket " + analysis.FailureBucketId);
            // The module is left out when the image name already says it, so module "foo" with
            // image "foo.sys" is not repeated.
            if (analysis.ModuleName != null && !string.Equals(analysis.ModuleName + ".sys", analysis.ImageName, StringComparison.OrdinalIgnoreCase))
                facts.Add("module " + analysis.ModuleName);
            if (analysis.ProcessName != null) facts.Add("process " + analysis.ProcessName);
            if (analysis.Stack.Count > 0) facts.Add("stack: " + string.Join(" <- ", analysis.Stack));

            // Naming which non-Windows minifilters were loaded turns a driver crash into a lead
            // the log alone cannot provide.
            var filters = MinifilterInventory.Describe(nonWindowsFilters);
            if (filters != null) facts.Add(filters);

            // The R id continues from the current count, after the reliability items.
            Add(new DiagnosisDigestItem("R" + (Reliability.Count + 1).ToString(CultureInfo.InvariantCulture),
                "minidump", summary, facts.Count > 0 ? string.Join("; ", facts) : null, "Reliability", null), Reliability);
        }

        // Gaps reported by the triage go through AddGap, so they continue the G numbering.
        foreach (var gap in outcome.Gaps)
            AddGap(gap);
    }

    /// <summary>
    /// Returns null when neither a name nor a PID is known, and an entry with a PID but no name
    /// reads "an exited process". For example, a process with services S, PID 1234 and count 7
    /// gives "proc [S] (PID 1234) x7".
    /// </summary>
    private static string Actor(JObject actor)
    {
        var process = (string)actor["process"];
        var pid = (int?)actor["pid"];
        var count = (int?)actor["count"] ?? 0;
        if (string.IsNullOrWhiteSpace(process) && !pid.HasValue) return null;

        var services = (string)actor["services"];
        return (string.IsNullOrWhiteSpace(process) ? "an exited process" : process) +
               (string.IsNullOrWhiteSpace(services) ? string.Empty : " [" + services + "]") +
               (pid.HasValue ? " (PID " + pid.Value.ToString(CultureInfo.InvariantCulture) + ")" : string.Empty) +
               " x" + count.ToString(CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Reads at most three values and drops blank ones. For example, value v with totalMs 4500 over
    /// 3 gives "v 4.5 s over 3", and without totalMs it gives "v x3". If distinct is 8 while only 3
    /// are shown, "(8 distinct)" is appended.
    /// </summary>
    private static string Rollup(JObject rollup)
    {
        var name = (string)rollup["name"];
        var values = (rollup["values"] as JArray ?? new JArray()).OfType<JObject>().Take(MaxRollupValues).Select(v =>
        {
            var value = (string)v["value"];
            if (string.IsNullOrWhiteSpace(value)) return null;
            var count = (int?)v["count"] ?? 0;
            var totalMs = (long?)v["totalMs"];
            return totalMs.HasValue
                ? value + " " + (totalMs.Value / 1000.0).ToString("0.0", CultureInfo.InvariantCulture) + " s over " + count.ToString(CultureInfo.InvariantCulture)
                : value + " x" + count.ToString(CultureInfo.InvariantCulture);
        }).Where(v => v != null).ToList();

        if (string.IsNullOrWhiteSpace(name) || values.Count == 0) return null;
        var distinct = (int?)rollup["distinct"] ?? values.Count;
        return RollupLabel(name) + ": " + string.Join(", ", values) +
               (distinct > values.Count ? " (" + distinct.ToString(CultureInfo.InvariantCulture) + " distinct)" : string.Empty);
    }

    /// <summary>
    /// Known rollup names are given readable labels, and any other name is shown as it stands.
    /// </summary>
    private static string RollupLabel(string name)
    {
        return name switch
        {
            "topMemoryProcesses" => "top memory users",
            "delayBy" => "delay by",
            "servers" => "COM servers",
            _ => name,
        };
    }

    /// <summary>
    /// Returns name=value pairs joined by commas, or null when every field is blank, so no
    /// "fields:" entry is added for such a record.
    /// </summary>
    private static string Fields(JObject fields)
    {
        // Empty fields are left out: "name=" for every absent field is noise.
        var parts = fields.Properties()
            .Select(p => new { p.Name, Value = (string)p.Value })
            .Where(p => !string.IsNullOrWhiteSpace(p.Value))
            .Select(p => p.Name + "=" + p.Value)
            .ToList();
        return parts.Count == 0 ? null : string.Join(", ", parts);
    }

    /// <summary>
    /// One file that could not be touched while the machine was working: the path and the
    /// processes that held it at collection time, or the agent's note when none was found.
    /// </summary>
    private static string LockedFile(JObject locked)
    {
        // The application name stands in when no process name is given. The path is cut to 200
        // characters.
        var path = (string)locked["path"];
        if (string.IsNullOrWhiteSpace(path)) return null;

        var holders = (locked["holders"] as JArray ?? new JArray()).OfType<JObject>().Select(h =>
        {
            var process = (string)h["process"] ?? (string)h["application"];
            var pid = (int?)h["pid"];
            var service = (string)h["service"];
            return (string.IsNullOrWhiteSpace(process) ? "an unnamed process" : process) +
                   (string.IsNullOrWhiteSpace(service) ? string.Empty : " [" + service + "]") +
                   (pid.HasValue ? " (PID " + pid.Value.ToString(CultureInfo.InvariantCulture) + ")" : string.Empty);
        }).ToList();

        if (holders.Count > 0)
            return Truncate(path, 200) + " held at collection by " + string.Join(", ", holders);

        var note = (string)locked["note"];
        return Truncate(path, 200) + ": " + (string.IsNullOrWhiteSpace(note) ? "no holder at collection time" : note);
    }

    /// <summary>
    /// Combines the absolute UTC time with its age. For example, "&lt;date&gt; 09:00 UTC, 5 h
    /// before collection"; with no collection time, only the absolute time is returned.
    /// </summary>
    private string When(DateTime? moment)
    {
        if (!moment.HasValue) return "undated";
        var absolute = moment.Value.ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture) + " UTC";
        var age = Age(moment);
        return age == null ? absolute : absolute + ", " + age;
    }

    /// <summary>
    /// An item up to two hours after the collection reads "during the collection", and anything
    /// later reads "after the collection". Under an hour before reads "within the hour before
    /// collection", and older items use Duration.
    /// </summary>
    private string Age(DateTime? moment)
    {
        if (!moment.HasValue || !GeneratedAtUtc.HasValue) return null;
        var ago = GeneratedAtUtc.Value.ToUniversalTime() - moment.Value.ToUniversalTime();
        return ago < TimeSpan.Zero
            ? (ago > TimeSpan.FromHours(-2) ? "during the collection" : "after the collection")
            : ago < TimeSpan.FromHours(1) ? "within the hour before collection" : Duration(ago) + " before collection";
    }

    /// <summary>
    /// Under 48 hours the span is given in whole hours, so 30.4 hours reads "30 h". From 48 hours
    /// on it is given in days, so 60 hours reads "2.5 days".
    /// </summary>
    private static string Duration(TimeSpan span) =>
        span.TotalHours < 48
            ? span.TotalHours.ToString("0", CultureInfo.InvariantCulture) + " h"
            : span.TotalDays.ToString("0.#", CultureInfo.InvariantCulture) + " days";

    /// <summary>
    /// The text is trimmed before it is measured. For example, 250 characters cut to 200 keeps the
    /// first 200 and adds "...".
    /// </summary>
    private static string Truncate(string text, int max)
    {
        var trimmed = text.Trim();
        return trimmed.Length <= max ? trimmed : trimmed.Substring(0, max) + "...";
    }

    /// <summary>
    /// Registers the id and appends the item. A later item with the same id replaces the earlier
    /// one in the registry, but both stay in their lists.
    /// </summary>
    private void Add(DiagnosisDigestItem item, List<DiagnosisDigestItem> into)
    {
        _byId[item.Id] = item;
        into.Add(item);
    }

    // The identity each finding is compared by across collections, keyed by its id in this one.
    private readonly Dictionary<string, FindingIdentity> _findingIdentity = new(StringComparer.OrdinalIgnoreCase);

    // The ids of NEW changes and of the items they were raised for.
    private readonly HashSet<string> _newSincePrevious = new(StringComparer.Ordinal);

    /// <summary>
    /// True for NEW change items and for the finding or event item each NEW change was raised for.
    /// </summary>
    public bool IsNewSincePrevious(DiagnosisDigestItem item) => _newSincePrevious.Contains(item.Id);

    // Whether an item is about the machine NOW: new since the previous collection, an event kind
    // that is new or rising, or dated within CurrentWindow before the collection.
    public bool IsCurrent(DiagnosisDigestItem item)
    {
        // A prior diagnosis's causes and feedback are FROM another collection.
        if (item.Kind == "prior-cause" || item.Kind == "prior-feedback") return false;

        // Anything marked NEW by AttachPrevious is current, whatever its date.
        if (IsNewSincePrevious(item)) return true;
        // An event kind counts as current by its NEW or RISING trend suffix, even when its last
        // occurrence falls outside the window.
        if (item.Kind == "event" && (item.Label.EndsWith(" - NEW", StringComparison.Ordinal) ||
                                     item.Label.EndsWith(" - RISING", StringComparison.Ordinal))) return true;
        // Otherwise the item must be dated no later than the collection and at most 48 hours
        // before it. With a collection at 12:00, an item at 13:00 is not current, while one 47
        // hours earlier is. Undated items are never current by this test.
        return item.OccurredAtUtc.HasValue && GeneratedAtUtc.HasValue &&
               item.OccurredAtUtc.Value <= GeneratedAtUtc.Value &&
               GeneratedAtUtc.Value - item.OccurredAtUtc.Value <= CurrentWindow;
    }
}
