using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent.Diagnostics.Analysis
{
    /// <summary>
    /// Rebuilds the unabridged event timeline from the raw collector artifacts of a stored
    /// diagnostic bundle. The bundle's digest trims its "timeline" so large evidence packages stay
    /// small; the collectors still hold the full chronology. This class reads each event-shaped
    /// source (change-history documents and the platform-state boot and degradation sections) and
    /// merges every entry that carries both a recognisable moment and a readable title. Artifacts
    /// it cannot interpret are named in the result rather than guessed at, and reconstruction is
    /// source by source: a source whose shape the reader does not recognise, or whose records
    /// cannot be interpreted, contributes nothing rather than spoiling the entries read from the
    /// sources that were understood. Only when no source yields anything does the caller fall back
    /// to the bundle's trimmed timeline. The reconstructed timeline can then be fitted with
    /// <see cref="Bound"/>: every entry from a detail window before collection is kept, earlier
    /// days in the window are summarised by count per kind, and change entries older than the
    /// window are kept only when the findings name what they changed.
    /// </summary>
    internal static class DiagnosisTimelineReconstructor
    {
        /// Raw artifact leaf names (lower-cased) that are event series the collectors recorded
        /// independently of the bundle's digest. Callers read exactly these leaves from the bundle's
        /// raw artifacts and pass them in keyed by their normalised artifact path.
        public static readonly HashSet<string> RawTimelineSourceLeafNames = new HashSet<string>(
            new[] { "change-history.json", "platform-state.json" }, StringComparer.OrdinalIgnoreCase);

        /// Property names, in preference order, that may hold the record's moment. "t" comes first
        /// because the digest this class reconstructs from and the rebuilt platform-state records
        /// use it, so preferring "t" keeps them in agreement where several are present.
        private static readonly string[] MomentFields =
        {
            "t", "timestamp", "time", "occurredAt", "occurredAtUtc", "eventTime", "date", "at"
        };

        /// <summary>
        /// Preference order, as with MomentFields: the first non-blank one becomes the entry's
        /// title.
        /// </summary>
        private static readonly string[] TitleFields =
        {
            "title", "message", "description", "summary", "action", "event", "name"
        };

        private static readonly string[] KindFields = { "kind", "type", "category" };
        private static readonly string[] SeverityFields = { "severity", "level" };

        /// Minimum share of a source's records that must yield an entry before that source's series
        /// is trusted in; below it the source is treated as unrecognised and contributes nothing.
        private const double MinRecognitionRate = 0.5;
        /// <summary>
        /// The floor keeps a tiny source from passing on the rate alone. For example, 1 readable of
        /// 1 record is a rate of 1.0 but is still rejected.
        /// </summary>
        private const int MinRecognizedFloor = 3;
        /// Knowledge-base number that Defender's security intelligence updates carry in their titles. These arrive every few
        /// hours and matter only as a trend, so they are collapsed into one representative entry.
        private const string DefenderIntelligenceKb = "KB2267602";
        public static readonly TimeSpan DetailWindow = TimeSpan.FromHours(48);
        private static readonly Regex Whitespace = new(@"\s+", RegexOptions.CultureInvariant);
        private static readonly Regex VersionPattern = new(@"\(Version ([^)]+)\)", RegexOptions.CultureInvariant);

        /// Reconstructs newest-first timeline entries from the raw artifacts, or reports why it
        /// could not (in which case the caller keeps the bundle's digest timeline as the fallback).
        /// Reconstruction is source by source: a source whose shape the reader does not recognise, or whose records cannot be interpreted, contributes nothing rather than
        /// spoiling entries read from the sources that were understood.
        /// <paramref name="rawArtifactTextByPath"/> maps each source artifact's normalised path to its text; the dictionary comparer
        /// decides case-folding before callers hand it over, not here.
        public static TimelineReconstructionResult Reconstruct(IReadOnlyDictionary<string, string> rawArtifactTextByPath)
        {
            var entries = new List<JObject>();
            var unusable = new List<string>();

            foreach (var (path, text) in rawArtifactTextByPath)
            {
                var source = ReconstructOneSource(path, text);
                if (source.Usable)
                {
                    entries.AddRange(source.Entries);
                }
                else
                {
                    unusable.Add(source.Note);
                }
            }

            if (entries.Count == 0)
            {
                // Each note ends with its own full stop, so joining them with spaces reads as
                // consecutive sentences.
                var why = unusable.Count > 0
                    ? string.Join(" ", unusable)
                    : "no raw collector artifacts were available to reconstruct it from";
                return new TimelineReconstructionResult(
                    Array.Empty<JObject>(),
                    usedFallback: true,
                    omissionText: "The full timeline could not be reconstructed from raw collector data (" + why + "); showing the trimmed timeline from the bundle's digest instead.");
            }

            // Entries from TryReadEntry always carry "t", so the MinValue fallback only orders an
            // entry that somehow lacks it after every dated one.
            var newestFirst = entries
                .OrderByDescending(e => (DateTime?)e["t"] ?? DateTime.MinValue)
                .ToList();
            // A successful reconstruction can still carry notes: sources that failed are listed
            // even when others were used.
            var omission = unusable.Count > 0 ? string.Join(" ", unusable) : null;
            return new TimelineReconstructionResult(newestFirst, usedFallback: false, omissionText: omission);
        }

        /// One raw source's contribution: carried entries, or why it could not be used. Byte-level
        /// failures stay inside this source, so one unreadable shape never discards the others.
        private static SourceOutcome ReconstructOneSource(string path, string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return SourceOutcome.Unusable(path + " was empty or unreadable.");
            }

            List<JObject> records;
            try
            {
                records = LocateRecordArray(text);
            }
            catch (Exception ex)
            {
                return SourceOutcome.Unusable(path + " was not readable JSON (" + ex.Message + ").");
            }

            if (records.Count == 0)
            {
                return SourceOutcome.Unusable(path + " carried no recognisable record array.");
            }

            var carried = new List<JObject>();
            foreach (var record in records)
            {
                var entry = TryReadEntry(record, path);
                if (entry is not null)
                {
                    carried.Add(entry);
                }
            }

            // records.Count is non-zero here because the empty case returned above.
            var rate = (double)carried.Count / records.Count;
            // Both tests must pass. For example, 2 readable of 3 records is a rate of 0.67 but
            // falls below the floor of 3, so the source is rejected. A source with fewer than
            // three records is therefore never used.
            if (rate < MinRecognitionRate || carried.Count < MinRecognizedFloor)
            {
                return SourceOutcome.Unusable(
                    path + "'s shape was not recognised (" + carried.Count + " of " + records.Count +
                    " records readable).");
            }

            return SourceOutcome.Ok(carried);
        }

        /// A source document carries its records either as a top-level array or wrapped in one.
        /// Throws JsonReaderException when the text is not JSON — a caller's problem to report.
        private static List<JObject> LocateRecordArray(string text)
        {
            var root = JToken.Parse(text);
            if (root is JArray rootArray)
            {
                // Non-object elements are dropped before counting, so they do not lower the
                // recognition rate.
                return rootArray.OfType<JObject>().ToList();
            }

            if (root is JObject wrapper)
            {
                // The first of these names holding an array wins; later arrays in the same wrapper
                // are ignored.
                foreach (var name in new[] { "timeline", "entries", "events", "history", "records", "items" })
                {
                    if (wrapper[name] is JArray nested)
                    {
                        return nested.OfType<JObject>().ToList();
                    }
                }

                // platform-state carries no record array: its boot performance and boot degradation
                // sections are rebuilt as timeline records.
                if (wrapper["bootPerformance"] is JObject || wrapper["bootDegradation"] is JObject)
                {
                    return PlatformStateRecords(wrapper).ToList();
                }
            }

            return new List<JObject>();
        }

        private static IEnumerable<JObject> PlatformStateRecords(JObject root)
        {
            foreach (var boot in SectionItems(root, "bootPerformance"))
            {
                var kind = (string?)boot["kind"];
                var total = (double?)boot["totalMilliseconds"];
                if (string.IsNullOrWhiteSpace(kind) || total is null)
                {
                    // A boot item lacking kind or duration is passed through raw so the generic
                    // field reader can still try it. If it has no moment or title, it counts as an
                    // unreadable record against the source's rate.
                    yield return boot;
                    continue;
                }

                yield return new JObject
                {
                    ["t"] = boot["t"],
                    ["kind"] = kind,
                    ["title"] = (string.Equals(kind, "shutdown", StringComparison.OrdinalIgnoreCase) ? "Shutdown" : "Boot") +
                                " took " + Seconds(total.Value)
                };
            }

            foreach (var degradation in SectionItems(root, "bootDegradation"))
            {
                var meaning = (string?)degradation["meaning"];
                if (string.IsNullOrWhiteSpace(meaning))
                {
                    // The same applies to degradation items without a meaning: they are passed
                    // through as they stand.
                    yield return degradation;
                    continue;
                }

                var culprit = (string?)degradation["culprit"];
                // The loss suffix is added only for a positive value. For example, 2500 ms gives "
                // (+2.5 s)", while zero or a missing value adds nothing.
                var loss = (double?)degradation["degradationMilliseconds"];
                yield return new JObject
                {
                    ["t"] = degradation["t"],
                    ["kind"] = "fault",
                    ["title"] = char.ToUpperInvariant(meaning[0]) + meaning[1..] +
                                (string.IsNullOrWhiteSpace(culprit) ? string.Empty : ": " + culprit) +
                                (loss is > 0 ? " (+" + Seconds(loss.Value) + ")" : string.Empty)
                };
            }
        }

        /// Fits a reconstructed timeline to a window: the last <paramref name="windowDays"/> days.
        /// Every entry within <see cref="DetailWindow"/> before collection is kept in full. Older
        /// entries inside the window are summarised as one line per day with a count per kind.
        /// Change entries (install, update, driver, upgrade) older than the window are kept in full,
        /// marked as context, when a finding names what they changed. Everything else older than the
        /// window, and every entry without a timestamp, is left out and counted.
        public static BoundedTimeline Bound(IReadOnlyList<JObject> newestFirst, DateTime collectedAtUtc, int windowDays,
            IEnumerable<string> findingTexts)
        {
            // With a window of two days or less, windowStart is at or after detailStart, so
            // nothing is summarised. Entries are then either detailed or treated as older than the
            // window.
            var windowStart = collectedAtUtc.AddDays(-windowDays);
            var detailStart = collectedAtUtc - DetailWindow;
            var findingText = NamedThings(findingTexts);

            var detailed = new List<JObject>();
            // Days are keyed by calendar date of the time used for comparison, sorted oldest
            // first.
            var days = new SortedDictionary<DateTime, Dictionary<string, int>>();
            var anchors = new List<JObject>();
            var anchoredRoots = new HashSet<string>(StringComparer.Ordinal);
            int older = 0, undated = 0;

            foreach (var entry in newestFirst)
            {
                var when = (DateTime?)entry["t"];
                if (when is null)
                {
                    undated++;
                    continue;
                }

                // Only Local times are converted. Unspecified times are taken as already UTC,
                // which is also how day buckets are chosen.
                var at = when.Value.Kind == DateTimeKind.Local ? when.Value.ToUniversalTime() : when.Value;
                if (at >= detailStart)
                {
                    detailed.Add(entry);
                    continue;
                }

                // An entry without a kind is counted under "event", matching the default
                // TryReadEntry gives.
                var categoryKind = (string?)entry["kind"] ?? "event";
                if (at >= windowStart)
                {
                    // In the window but outside detail: one count per (day, kind).
                    if (!days.TryGetValue(at.Date, out var kinds))
                    {
                        kinds = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
                        days[at.Date] = kinds;
                    }
                    // On a miss, TryGetValue leaves c at 0, so the first entry of a kind counts as
                    // 1.
                    kinds.TryGetValue(categoryKind, out var c);
                    kinds[categoryKind] = c + 1;
                    continue;
                }

                // Older than the window: anchored in full only when a finding names the change.
                var title = IsChange(categoryKind) ? MatchedSubject((string?)entry["title"], findingText) : null;
                // Add returns false for a key already anchored, so only the first matching entry
                // (the newest, given newest-first input) is kept. Later entries naming the same
                // thing are counted as older.
                if (title is not null && anchoredRoots.Add(title))
                {
                    // The copy keeps the caller's entry unchanged while its kind is relabelled
                    // "context-…".
                    var copy = (JObject)entry.DeepClone();
                    copy["kind"] = "context-" + categoryKind;
                    anchors.Add(copy);
                }
                else
                {
                    older++;
                }
            }

            // Reverse gives newest day first. The final sort below decides the order in any case.
            var summaries = days.Reverse().Select(day =>
            {
                var entry = new JObject
                {
                    ["t"] = day.Key.AddHours(12), // sorts within its day, below the exact detail
                    ["kind"] = "day"
                };
                var counts = string.Join(", ", day.Value.OrderByDescending(k => k.Value)
                    .ThenBy(k => k.Key, StringComparer.Ordinal)
                    .Select(k => k.Value.ToString(CultureInfo.InvariantCulture) + " " + k.Key));
                // For example, {update: 3, event: 1} reads "4 entries on <day>: 3 update, 1
                // event". Counts run highest first, with ties broken by kind name.
                entry["title"] = day.Value.Values.Sum() + " entries on " + day.Key.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + ": " + counts;
                return entry;
            });

            // Summaries sit at noon of their day, so they fall among that day's other entries.
            var bounded = detailed.Concat(summaries).Concat(anchors)
                .OrderByDescending(e => (DateTime?)e["t"] ?? DateTime.MinValue)
                .ToList();
            return new BoundedTimeline(bounded, windowDays, detailed.Count, days.Count, anchors.Count, older, undated);
        }

        private static bool IsChange(string kind)
        {
            // Matching is on substrings, so a kind such as "driver-install" or "windowsupdate"
            // counts as a change.
            var k = kind.ToLowerInvariant();
            return k.Contains("install") || k.Contains("update") || k.Contains("driver") || k.Contains("upgrade");
        }

        private static HashSet<string> NamedThings(IEnumerable<string> findingTexts)
        {
            var named = new HashSet<string>(StringComparer.Ordinal);
            foreach (var text in findingTexts)
            {
                foreach (var key in Keys(text))
                {
                    named.Add(key);
                }
            }
            return named;
        }

        private static string? MatchedSubject(string? title, HashSet<string> named)
            => title is null ? null : Keys(title).FirstOrDefault(named.Contains);

        /// File names carry a change's identity; otherwise use exact local three-word (case-insensitive) windows; unnamed digit-bearing
        /// windows are too unstable an identity key to anchor.
        private static IEnumerable<string> Keys(string text)
        {
            // Words are lower-cased before both checks, so file names and triples match regardless
            // of case.
            var words = Whitespace.Split(text.ToLowerInvariant().Trim()).Where(w => w.Length > 0).ToArray();
            foreach (var w in words)
            {
                // Surrounding quotes and punctuation are stripped, so "(foo.sys)," yields
                // "foo.sys".
                var file = w.Trim('"', '\'', ',', '.', ';', ':', '(', ')');
                if (file.EndsWith(".exe", StringComparison.Ordinal) || file.EndsWith(".sys", StringComparison.Ordinal) ||
                    file.EndsWith(".dll", StringComparison.Ordinal))
                {
                    yield return file;
                }
            }
            for (var i = 0; i + 2 < words.Length; i++)
            {
                var triple = words[i] + " " + words[i + 1] + " " + words[i + 2];
                // A triple needs no digits and at least ten letters. For example, "defender
                // antivirus service" qualifies, while "kb 5 update" does not.
                if (!triple.Any(char.IsDigit) && triple.Count(char.IsLetter) >= 10)
                {
                    yield return triple;
                }
            }
        }

        /// Replaces the routine Defender security intelligence updates with ONE representative.
        /// The representative is the NEWEST update — so its "when" is still the most recent thing that
        /// happened with the signatures — and carries the count, the period covered, and the latest version.
        /// It applies only when at least <paramref name="minGroupSize"/> (and at least two) succeeded updates are present;
        /// otherwise the timeline is returned unchanged. Updates that did not succeed are not routine and stay.
        public static List<JObject> CollapseRoutineDefenderUpdates(IReadOnlyList<JObject> newestFirst, int minGroupSize)
        {
            var routine = newestFirst.Where(IsRoutineDefenderUpdate).ToList();
            // The bar is never below two, since collapsing a single update would only rewrite it.
            if (routine.Count < Math.Max(2, minGroupSize))
            {
                return newestFirst.ToList();
            }

            // This relies on the input being newest first: [0] is the newest update and [^1] the
            // oldest.
            var first = routine[0];
            var oldest = (DateTime?)routine[^1]["t"];
            var newest = (DateTime?)first["t"];
            // The version shown is taken from the newest update's title. When that title has no
            // "(Version …)", no version is shown, even if older titles carry one.
            var version = VersionPattern.Match((string?)first["title"] ?? string.Empty);

            var representative = new JObject
            {
                ["t"] = first["t"],
                ["kind"] = first["kind"],
                ["title"] = "Microsoft Defender security intelligence updates (" + DefenderIntelligenceKb + "): " +
                            routine.Count + " installed between " + (oldest?.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) ?? "undated") +
                            " and " + (newest?.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) ?? "undated") +
                            (version.Success ? ", latest Version " + version.Groups[1].Value : string.Empty),
                ["severity"] = null,
                ["result"] = "succeeded",
                ["collector"] = first["collector"],
                ["artifact"] = first["artifact"]
            };

            // The capacity is exact: the other entries plus the one representative.
            var collapsed = new List<JObject>(newestFirst.Count - routine.Count + 1);
            var used = false;
            foreach (var entry in newestFirst)
            {
                if (!IsRoutineDefenderUpdate(entry))
                {
                    collapsed.Add(entry);
                }
                else if (!used)
                {
                    collapsed.Add(representative);
                    used = true;
                }
            }
            return collapsed;
        }

        /// Security intelligence only, and only when it succeeded. Other updates stay on the timeline at full detail.
        private static bool IsRoutineDefenderUpdate(JObject entry)
        {
            var title = (string?)entry["title"];
            // An update whose result is missing or not "succeeded" is never collapsed.
            return title is not null &&
                   title.IndexOf(DefenderIntelligenceKb, StringComparison.OrdinalIgnoreCase) >= 0 &&
                   string.Equals((string?)entry["result"], "succeeded", StringComparison.OrdinalIgnoreCase);
        }

        private static IEnumerable<JObject> SectionItems(JObject root, string section)
        {
            if (root[section] is not JObject body)
            {
                return Array.Empty<JObject>();
            }

            var availability = (string?)body["availability"];
            // A missing or blank availability is treated as available. Any other value hides the
            // whole section.
            if (!string.IsNullOrWhiteSpace(availability) &&
                !string.Equals(availability, "available", StringComparison.OrdinalIgnoreCase))
            {
                return Array.Empty<JObject>();
            }

            // A section without an "items" array yields nothing rather than failing.
            return (body["items"] as JArray ?? new JArray()).OfType<JObject>();
        }

        private static string Seconds(double milliseconds)
            => (milliseconds / 1000d).ToString("0.0", CultureInfo.InvariantCulture) + " s";

        private static JObject? TryReadEntry(JObject record, string sourcePath)
        {
            // The casts in the field readers throw when a field holds a value of the wrong type.
            // Catching the exception here turns that record into an unreadable one instead of
            // rejecting the whole source.
            try
            {
                var when = FirstDateTime(record, MomentFields);
                var title = FirstString(record, TitleFields);
                if (when is null || string.IsNullOrWhiteSpace(title))
                {
                    return null;
                }

                var entry = new JObject
                {
                    ["t"] = when.Value,
                    ["title"] = title,
                    ["kind"] = FirstString(record, KindFields) ?? "event",
                    ["severity"] = FirstString(record, SeverityFields),
                    ["result"] = (string?)record["result"],
                    ["collector"] = SplitPath(sourcePath).Item1,
                    ["artifact"] = SplitPath(sourcePath).Item2
                };
                return entry;
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static (string folder, string file) SplitPath(string path)
        {
            // For example, "\\collectorA\\change-history.json" gives ("collectorA",
            // "change-history.json"). A path with no folder gives an empty collector and the whole
            // path as the artifact.
            var normalized = path.Replace('\\', '/').TrimStart('/');
            var separator = normalized.IndexOf('/');
            return separator > 0 ? (normalized[..separator], normalized[(separator + 1)..]) : (string.Empty, normalized);
        }

        private static DateTime? FirstDateTime(JObject record, IEnumerable<string> fields)
        {
            foreach (var field in fields)
            {
                // The first field present wins. If that field is present but not a date, the cast
                // throws and the record is dropped; later fields are not tried.
                var value = (DateTime?)record[field];
                if (value is not null)
                {
                    return value;
                }
            }
            return null;
        }

        private static string? FirstString(JObject record, IEnumerable<string> fields)
        {
            foreach (var field in fields)
            {
                // A blank value falls through to the next field in preference order.
                var value = (string?)record[field];
                if (!string.IsNullOrWhiteSpace(value))
                {
                    return value;
                }
            }
            return null;
        }

        private sealed class SourceOutcome
        {
            public bool Usable { get; }
            public List<JObject> Entries { get; }
            public string? Note { get; }

            private SourceOutcome(bool usable, List<JObject> entries, string? note)
            {
                Usable = usable;
                Entries = entries;
                Note = note;
            }

            public static SourceOutcome Ok(List<JObject> entries) => new(true, entries, null);

            public static SourceOutcome Unusable(string note) => new(false, new List<JObject>(), note);
        }
    }

    /// <summary>
    /// The timeline fitted to its window: every entry from the detail window before collection,
    /// one summary line per earlier day in the window, older change entries where a finding names
    /// them, and counts of what was left out.
    /// </summary>
    public sealed class BoundedTimeline
    {
        public BoundedTimeline(IReadOnlyList<JObject> entries, int windowDays, int detailed, int summarisedDays,
            int contextAnchors, int leftOutOlder, int leftOutUndated)
        {
            Entries = entries;
            WindowDays = windowDays;
            Detailed = detailed;
            SummarisedDays = summarisedDays;
            ContextAnchors = contextAnchors;
            LeftOutOlder = leftOutOlder;
            LeftOutUndated = leftOutUndated;
        }

        public IReadOnlyList<JObject> Entries { get; }
        public int WindowDays { get; }
        public int Detailed { get; }
        public int SummarisedDays { get; }
        public int ContextAnchors { get; }
        public int LeftOutOlder { get; }
        public int LeftOutUndated { get; }

        /// Whether anything was summarised, anchored as context or left out.
        public bool ChangedAnything => SummarisedDays > 0 || ContextAnchors > 0 || LeftOutOlder > 0 || LeftOutUndated > 0;

        /// One plain-language line describing how the timeline was bounded.
        public string Describe()
            => string.Format(
                CultureInfo.InvariantCulture,
                "The timeline covers this collection's {0}-day window: every entry from the 48 hours before collection ({1}), one summary line per earlier day ({2} days); {3} older change-history entries are kept as context because a finding names what they changed; {4} older and {5} undated entries were left out.",
                WindowDays, Detailed, SummarisedDays, ContextAnchors, LeftOutOlder, LeftOutUndated);
    }

    /// <summary>
    /// The reconstructed timeline plus an honest account of what it is. Entries carry the merged
    /// moment+title records descending in time, or none with <see cref="UsedFallback"/> set when
    /// the raw artifacts could not be put back together.
    /// </summary>
    public sealed class TimelineReconstructionResult
    {
        public TimelineReconstructionResult(IReadOnlyList<JObject> entries, bool usedFallback, string? omissionText)
        {
            // Entries are empty whenever usedFallback is true.
            Entries = entries;
            UsedFallback = usedFallback;
            OmissionText = omissionText;
        }

        public IReadOnlyList<JObject> Entries { get; }
        public bool UsedFallback { get; }
        public string? OmissionText { get; }
    }
}
