using TalleRex.EnterpriseServer.Base.WindowsAgent.Diagnostics;
using Newtonsoft.Json.Linq;
using System.Globalization;
using System.Text.RegularExpressions;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent.Diagnostics.Analysis;

/// <summary>
/// Checks what the model said against what it was shown, and throws away anything it cannot
/// account for. The prompt promised every causal claim would be checked; this is the check.
/// </summary>
/// <remarks>
/// A diagnosis that cites nothing the technician cannot find is not a diagnosis, it is an
/// opinion wearing a citation's colours. That is strictly worse than showing nothing at all:
/// a person who learns the proposal machine invents sources stops reading any of them.
/// </remarks>
public static class DiagnosisValidator
{
    private const int MaxCauses = 5;
    private const int MaxQuestions = 3;
    private const int MaxSteps = 3;
    private const int MaxStepChars = 400;
    private const int MaxEvidencePerCause = 8;
    private const int MaxHousekeeping = 6;

    /// <summary>How many causes the technician is shown on first open.</summary>
    private const int MaxCausesShown = 3;

    /// <summary>The words the explanation of one cause may use.</summary>
    private const int MaxCauseExplanationWords = 120;

    /// <summary>The shortest diagnosis-wide explanation that is accepted.</summary>
    private const int MinExplanationChars = 60;

    private const int MaxRankNoteChars = 300;
    private const int MaxPriorCauses = 5;

    /// <summary>The most the diagnosis-wide explanation was ever asked to be.</summary>
    private const int MaxExplanationChars = 900;

    public static DiagnosisValidation Validate(string modelAnswer, DiagnosisDigestIndex digest)
    {
        if (string.IsNullOrWhiteSpace(modelAnswer))
        {
            return DiagnosisValidation.Reject("The model returned an empty answer.");
        }

        JObject root;
        try
        {
            // A parse failure, including one caused by leftover prose around the JSON, becomes a
            // rejection whose message includes the parser's own text.
            root = JObject.Parse(Unfence(modelAnswer));
        }
        catch (Exception error)
        {
            return DiagnosisValidation.Reject("The model did not answer with JSON, so nothing could be checked: " + error.Message);
        }

        var result = new DiagnosticAnalysisResult
        {
            SchemaVersion = 4,
            Summary = Clean((string)root["summary"]),
            InsufficientEvidence = (bool?)root["insufficientEvidence"] ?? false,
            InsufficientEvidenceReason = Clean((string)root["insufficientEvidenceReason"]),
            Healthy = (bool?)root["healthy"] ?? false,
            Explanation = Clean((string?)root["explanation"]) is { } explanation
                ? Truncate(explanation, MaxExplanationChars)
                : null,
        };

        // The collector's own admissions come in whether or not the model repeated them, so a
        // cause list read in isolation cannot pass off a degraded bundle as a good one.
        CopyGaps(digest, result);

        // What the collector withheld on purpose arrives unconditionally for the same reason.
        result.Omissions.AddRange(digest.Omissions);

        // What ceased since the previous collection is stated by the collector, and so
        // comes in however the cause list reads - "your one cause is no longer there" is
        // not the sort of thing a model paraphrases reliably.
        result.ChangesSincePrevious.AddRange(digest.Changes.Select(c => c.Label));
        result.PreviousCollectedAtUtc = digest.PreviousCollectedAtUtc;

        var qs = root["questionsForUser"] as JArray ?? new JArray();
        // Blank questions are filtered out before the cap, so they do not use up any of the three
        // slots.
        foreach (var question in qs.Select(q => Clean((string)q)).Where(q => q != null).Take(MaxQuestions))
        {
            result.QuestionsForUser.Add(Truncate(question!, MaxStepChars));
        }

        // causes is read first; an answer reporting insufficient evidence drops them below.
        var causes = root["causes"] as JArray ?? new JArray();

        // This is checked before causes are read, so an insufficient-evidence answer is accepted
        // even if its causes would have cited invented ids.
        if (result.InsufficientEvidence)
        {
            // Being allowed to say "I can't tell" without inventing a cause is what makes the
            // answer usable at all - without it the model guesses rather than admit a gap.
            if (string.IsNullOrWhiteSpace(result.InsufficientEvidenceReason))
            {
                return DiagnosisValidation.Reject("The model reported insufficient evidence without saying what was missing, "
                    + "which is not an answer a technician can act on.");
            }

            result.Causes.Clear();
            // Questions, gaps and omissions stay; only the cause list and the explanation go.
            result.Explanation = null;

            return DiagnosisValidation.Accept(
                result,
                DiagnosticAnalysisStatus.InsufficientEvidence);
        }

        var unanchored = new List<string>();
        var ungrounded = new List<string>();

        // The model wrote its causes in the order it found them, which is not an order a technician
        // supervising the work can use. They are re-sorted below, once each cause knows what, beyond
        // its own urgency, supports it - at that point sorting here would only be redone.
        foreach (var c in causes.Take(MaxCauses))
        {
            if (c is not JObject)
            {
                return DiagnosisValidation.Reject("A cause was returned that is not an object.");
            }

            if (!TryReadInt(c["rank"], out var rank) || !TryReadInt(c["confidence"], out var confidence))
            {
                return DiagnosisValidation.Reject("A cause gave its rank or confidence as something other than a number.");
            }

            var title = Clean((string?)c["title"]);
            if (string.IsNullOrWhiteSpace(title))
            {
                return DiagnosisValidation.Reject("A cause was returned with no title.");
            }

            var cause = new DiagnosisCause
            {
                Rank = rank ?? 0,
                Confidence = Clamp(confidence ?? 0),
                Title = title!,
                Explanation = TruncateWords(Clean((string?)c["explanation"]), MaxCauseExplanationWords),
                Component = Clean((string?)c["component"]),
                ComponentKind = ParseKind((string?)c["componentKind"]),
                Remediation = Clean((string?)c["remediation"]),
                Impact = ParseEnum((string?)c["impact"], DiagnosisImpact.AffectsUser),
                Urgency = ParseEnum((string?)c["urgency"], DiagnosisUrgency.Unknown),
                // Capped to a sentence, because the first prompt asked for one and the model kept
                // writing three. A cause list is scanned, and three sentences per cause is what it
                // read as rather than the answer it was asked for.
                EscalateWhen = FirstSentence(Clean((string?)c["escalateWhen"])),
                RankNote = Clean((string?)c["rankNote"]) is { } note
                    ? Truncate(note, MaxRankNoteChars)
                    : null,
            };

            cause.ConfirmSteps.AddRange(Steps(c["confirmSteps"]));
            cause.FixSteps.AddRange(Steps(c["fixSteps"]));

            // The previous field still describes the first fix for anything that has not moved to
            // the list yet; leaving it empty would print a cause with no fix at all.
            if (cause.Remediation == null && cause.FixSteps.Count > 0)
            {
                cause.Remediation = cause.FixSteps[0];
            }

            ResolveEvidence(c["evidence"] as JArray, digest, cause.Evidence, ungrounded);

            // A cause whose every citation was invented also lands here, with its ids already in
            // the ungrounded list.
            if (cause.Evidence.Count == 0)
            {
                unanchored.Add(cause.Title);
            }

            result.Causes.Add(cause);
        }

        // Housekeeping items that cite nothing are dropped; items sharing a category other than
        // "other" are merged into one, with their evidence combined.
        foreach (var h in (root["housekeeping"] as JArray ?? new JArray()).Take(MaxHousekeeping))
        {
            var text = Clean((string?)h["text"]);
            if (text == null)
            {
                continue;
            }

            var parsed = new DiagnosisHousekeepingItem
            {
                Category = Clean((string?)h["category"]) ?? "other",
                Text = Truncate(text, MaxStepChars),
            };
            // An invented id here rejects the whole answer, even though the item itself would only
            // have been dropped.
            ResolveEvidence(h["evidence"] as JArray, digest, parsed.Evidence, ungrounded);

            if (parsed.Evidence.Count == 0)
            {
                continue;
            }

            // Items in "other" are never merged with one another; every other category keeps only
            // its first item.
            var duplicate = string.Equals(parsed.Category, "other", StringComparison.OrdinalIgnoreCase)
                ? null
                : result.Housekeeping.FirstOrDefault(h =>
                    string.Equals(h.Category, parsed.Category, StringComparison.OrdinalIgnoreCase));

            if (duplicate is null)
            {
                result.Housekeeping.Add(parsed);
            }
            else
            {
                foreach (var evidence in parsed.Evidence)
                {
                    // The merged-into item keeps its own text, and only references it lacks are
                    // added. The combined evidence can therefore exceed the per-item cap of eight.
                    if (duplicate.Evidence.All(e => e.Reference != evidence.Reference))
                    {
                        duplicate.Evidence.Add(evidence);
                    }
                }
            }
        }

        // What the previous diagnosis said, and what became of it.
        var priorProblem = ReadPriorCauses(root, digest, result, ungrounded);

        var healthEvidence = root["healthEvidence"] as JArray;

        // A healthy machine is allowed to report that, with reasons - and it is the one
        // answer that does not need at least one cause: a clean bill of health is the
        // expected result on a good machine, and a model under "you must always return a
        // diagnosis" was inventing one rather than ever returning zero. That cannot be the
        // right trade when the result drives work on a machine.
        if (result.Healthy)
        {
            if (string.IsNullOrWhiteSpace(result.Summary))
            {
                return DiagnosisValidation.Reject("The model called the machine healthy without saying why, "
                    + "which is not an answer a technician can act on.");
            }

            // Health evidence is read only on this path, so it is ignored when the answer is not
            // marked healthy.
            ResolveEvidence(healthEvidence, digest, result.HealthEvidence, ungrounded);

            // Precedence: an invented id outranks the vacant health check because it points at the model,
            // not the collection.
            if (ungrounded.Count > 0)
            {
                return DiagnosisValidation.Reject(Invented(ungrounded));
            }

            if (result.HealthEvidence.Count == 0)
            {
                return DiagnosisValidation.Reject("The model called the machine healthy without citing what it checked. "
                    + "A clean bill of health nobody can check is worth no more than a diagnosis nobody can "
                    + "check, so it was rejected.");
            }

            // A cause that cited nothing is not an invented id - there was nothing in it to refuse -
            // so it slipped past the pass above, and on a healthy machine those are the causes that
            // must never reach a technician as a problem. Checked before the prior-cause pass,
            // which would otherwise name a problem that was never actually there.
            if (unanchored.Count > 0)
            {
                return DiagnosisValidation.Reject(Unanchored(unanchored));
            }

            if (priorProblem != null)
            {
                return DiagnosisValidation.Reject(priorProblem);
            }

            DemoteHousekeeping(result, digest);

            // A healthy answer keeps no cause that says the user is affected (risk and hygiene may stay).
            result.Causes.RemoveAll(c => c.Impact is DiagnosisImpact.AffectsUser);

            // Nothing left to explain on a healthy machine.
            result.Explanation = null;

            // Order runs after causes are removed, so the numbering and the shown-count cap apply
            // only to what remains.
            Order(result, digest);
            FillFleet(result, digest);

            return DiagnosisValidation.Accept(
                result,
                DiagnosticAnalysisStatus.Healthy);
        }

        // This counts the raw array before the five-cause cap and before any filtering, so an
        // array of blank entries gets past it and is rejected above instead for having no title.
        if (causes.Count == 0)
        {
            return DiagnosisValidation.Reject("The model returned no causes and did not report the machine healthy or the "
                + "evidence insufficient. One of the three has to be true.");
        }

        if (ungrounded.Count > 0)
        {
            return DiagnosisValidation.Reject(Invented(ungrounded));
        }

        if (unanchored.Count > 0)
        {
            return DiagnosisValidation.Reject(Unanchored(unanchored));
        }

        if (priorProblem != null)
        {
            return DiagnosisValidation.Reject(priorProblem);
        }

        // A cause that cites only housekeeping and no symptom is moved to the housekeeping list.
        var demoted = DemoteHousekeeping(result, digest);

        // This is checked after demotion: a non-empty answer can still end up empty here.
        if (result.Causes.Count == 0)
        {
            // Every cause was housekeeping: that describes a healthy machine, which the answer
            // should have said.
            return DiagnosisValidation.Reject(
                string.Format(
                    CultureInfo.InvariantCulture,
                    "Every cause the model gave was housekeeping with nothing tying it to a symptom ({0}). "
                        + "That describes a healthy machine with tidy-ups, so the answer should have said "
                        + "healthy; it was rejected rather than shown as a problem. Re-run it.",
                    string.Join("; ", demoted.Take(MaxCauses))));
        }

        // The diagnosis-wide explanation is still required and checked.
        var complaint = CheckExplanation(result.Explanation, digest);
        if (complaint != null)
        {
            return DiagnosisValidation.Reject(complaint);
        }

        Order(result, digest);
        FillFleet(result, digest);

        // A missing summary falls back to the top cause's title.
        if (string.IsNullOrWhiteSpace(result.Summary))
        {
            // Causes has at least one entry here, because the empty case was rejected above and
            // Order always keeps the first three.
            result.Summary = result.Causes[0].Title;
        }

        return DiagnosisValidation.Accept(
            result,
            DiagnosticAnalysisStatus.Completed);
    }

    /// <summary>What each prior cause turned out to be, and where that is known.</summary>
    /// <remarks>
    /// A repeat diagnosis that stays silent about what the previous one said reads as a fresh
    /// finding - a machine being looked at a second time with nobody able to tell what changed.
    /// So every cause from last time is either accounted for (resolved, replaced, still present,
    /// could-not-tell) or it is named as unaddressed.
    /// </remarks>
    /// <param name="root">The parsed answer, read for a <c>priorCauses</c> list.</param>
    private static string? ReadPriorCauses(
        JObject root,
        DiagnosisDigestIndex digest,
        DiagnosticAnalysisResult result,
        List<string> invented)
    {
        var seen = new Dictionary<string, DiagnosisPriorCauseStatus>(StringComparer.Ordinal);

        // Capped rather than trusted: a model echoing the whole document back is the most plausible
        // way this array misbehaves, and ten of them is already more accounting than a run produces.
        foreach (var item in (root["priorCauses"] as JArray ?? new JArray()).Take(10))
        {
            // "id" takes precedence; "reference" is read only when "id" is missing or blank.
            var cited = Clean((string?)item["id"]) ?? Clean((string?)item["reference"]);
            var resolved = digest.Resolve(cited);

            if (resolved == null)
            {
                // A blank id is recorded as "(blank)" so that the rejection message still shows
                // something was cited.
                invented.Add(string.IsNullOrWhiteSpace(cited) ? "(blank)" : cited!);
                continue;
            }

            // The kind is checked rather than taken as given: an id that resolves is not
            // necessarily one that was offered as a prior cause, and a status hung off the wrong
            // evidence is a correction that cannot be checked.
            if (resolved.Kind != "prior-cause" || seen.ContainsKey(resolved.Id))
            {
                continue;
            }

            var status = new DiagnosisPriorCauseStatus
            {
                Reference = resolved.Id,
                Title = digest.PriorCauseTitle(resolved.Id),
                Status = ParseEnum(
                    (string?)item["status"],
                    DiagnosisPriorCauseState.Unknown),
                Note = Clean((string?)item["note"]) is { } note ? Truncate(note, MaxStepChars) : null,
            };

            // Citations are optional here, but every one given is checked before it is kept.
            ResolveEvidence(item["evidence"] as JArray, digest, status.Evidence, invented);
            seen[resolved.Id] = status;
        }

        var unaccounted = new List<string>();

        foreach (var prior in digest.PriorCauses)
        {
            var title = digest.PriorCauseTitle(prior.Id);

            // Any status the parser could not read falls back to Unknown. That is treated the same
            // as giving no status at all.
            if (!seen.TryGetValue(prior.Id, out var status) ||
                status.Status == DiagnosisPriorCauseState.Unknown)
            {
                unaccounted.Add($"{prior.Id} ({title}) was not given a status");
                continue;
            }

            // "Could not tell" is a finding and needs no citation; every other answer is claiming
            // something about this machine, and a claim with nothing cited behind it is the same
            // thing the validator refuses on the cause list.
            var backed = status.Evidence.Count(e => e.Kind != "prior-feedback" && e.Kind != "prior-cause");
            if (status.Status != DiagnosisPriorCauseState.Uncertain && backed == 0)
            {
                unaccounted.Add($"{prior.Id} ({title}) is called {status.Status} "
                    + "without citing anything in this collection");
            }

            result.PriorCauses.Add(status);
        }

        if (unaccounted.Count == 0)
        {
            return null;
        }

        // At most five unaccounted causes are named in the message, however many there are.
        return $"The previous diagnosis's causes were not all accounted for: {string.Join("; ", unaccounted.Take(MaxCauses))}. "
            + "Saying what became of each is what a repeat run is for, so the diagnosis was rejected. Re-run it.";
    }

    /// <summary>Puts the causes in the order a technician works through them and numbers them from one.</summary>
    /// <remarks>
    /// Beyond the first few, a cause is kept only when it cites something new since the previous
    /// collection or something critical.
    /// </remarks>
    private static void Order(DiagnosticAnalysisResult result, DiagnosisDigestIndex digest)
    {
        // Sorted by impact tier, then by whether any citation is current, then by the model's rank
        // (0 or negative goes last), then by title with ordinal comparison so ties always come out
        // in the same order. The index filter runs after sorting, so the first three are always
        // kept. Any cause past the third survives only if it cites something new since the
        // previous collection or something critical, and the survivors are then capped at five.
        // For example, with six causes where only the sixth cites a Critical item, positions one
        // to three and that sixth cause are kept, and the fourth and fifth are dropped.
        var ranked = result.Causes
            .Select(c => new { Cause = c, Cited = Cited(c, digest) })
            .OrderBy(x => ImpactTier(x.Cause))
            .ThenBy(x => x.Cited.Any(digest.IsCurrent) ? 0 : 1)
            .ThenBy(x => x.Cause.Rank <= 0 ? int.MaxValue : x.Cause.Rank)
            .ThenBy(x => x.Cause.Title, StringComparer.Ordinal)
            .Where((x, i) => i < MaxCausesShown
                || x.Cited.Any(digest.IsNewSincePrevious)
                || x.Cited.Any(IsCritical))
            .Select(x => x.Cause)
            .Take(MaxCauses)
            .ToList();
        // Steps are de-duplicated after ordering and trimming, so the cause ranked first keeps its
        // steps and later ones lose the copies.
        RemoveRepeatedSteps(ranked);
        for (var index = 0; index < ranked.Count; index++)
        {
            // Ranks are renumbered from one, and the model's own rank is used only as a sort key
            // above.
            ranked[index].Rank = index + 1;
        }

        result.Causes.Clear();
        result.Causes.AddRange(ranked);
    }

    /// <summary>
    /// Evidence was already resolved when it was accepted, so re-resolving only recovers the digest
    /// items that carry severity and recency.
    /// </summary>
    private static List<DiagnosisDigestItem> Cited(DiagnosisCause cause, DiagnosisDigestIndex digest) =>
        cause.Evidence
            .Select(e => digest.Resolve(e.Reference))
            .Where(i => i != null)
            .Select(i => i!)
            .ToList();

    private static bool IsCritical(DiagnosisDigestItem item) =>
        string.Equals(item.Severity, "Critical", StringComparison.OrdinalIgnoreCase);

    // A risk carrying a rank note is ordered with the causes that affect the user.
    private static int ImpactTier(DiagnosisCause cause) =>
        cause.Impact == DiagnosisImpact.Risk && cause.RankNote != null
            ? ImpactOrder(DiagnosisImpact.AffectsUser)
            : ImpactOrder(cause.Impact);

    /// <summary>A list of causes that each tell the technician to do exactly what another one did first.</summary>
    /// <remarks>
    /// The model gives every cause its own confirm and fix steps, and across one diagnosis it is
    /// free to hand out the same advice several times - four "check the System and Security
    /// event logs" lines ahead of a harddisk problem was the run that produced this. The steps
    /// the technician follows are the first cause's; a step that merely repeats one of those is
    /// not a second step, it is the same work shown again.
    /// </remarks>
    private static void RemoveRepeatedSteps(List<DiagnosisCause> rankedCauses)
    {
        // Fix steps and confirm steps are compared only with their own kind.
        var seenFix = new HashSet<string>(StringComparer.Ordinal);
        var seenConfirm = new HashSet<string>(StringComparer.Ordinal);
        foreach (var cause in rankedCauses)
        {
            Dedupe(cause.ConfirmSteps, seenConfirm);
            Dedupe(cause.FixSteps, seenFix);
        }
    }

    private static void Dedupe(List<string> steps, HashSet<string> seen)
    {
        // This tracks what the current cause says, so a step repeated within one cause is removed
        // as well as one repeated from an earlier cause.
        var mine = new HashSet<string>(StringComparer.Ordinal);
        steps.RemoveAll(step =>
        {
            var key = NormaliseStep(step);
            // Matching uses the normalised key, not the raw text, so "Check the event log."
            // removes a later "check the event-log".
            return seen.Contains(key) || !mine.Add(key);
        });
        // These sets are added to only after the whole list is filtered. Confirm steps and fix
        // steps keep separate sets, so the same text can appear once as each.
        seen.UnionWith(mine);
    }

    /// <summary>Lower-cased, punctuation and spacing removed - the same advice said with different words.</summary>
    private static string NormaliseStep(string step) =>
        new(step.ToLowerInvariant().Where(char.IsLetterOrDigit).ToArray());

    /// <summary>maxWords words or fewer, with the rest gone to "..." so a model that ignored the limit is visibly cut rather than silently lengthened.</summary>
    private static string? TruncateWords(string? text, int maxWords)
    {
        if (text is null)
        {
            return null;
        }

        // Splitting on a null separator array splits on any whitespace, and empty entries are
        // dropped, so runs of spaces and newlines count as one break.
        var words = text.Split(null as char[], StringSplitOptions.RemoveEmptyEntries);
        // The words are re-joined with single spaces only when the text is cut; text within the
        // limit keeps its original spacing.
        return words.Length <= maxWords
            ? text
            : string.Join(" ", words.Take(maxWords)) + "...";
    }

    private static readonly Regex IdLikeToken = new(
        @"\b[A-Z][A-Z0-9]{1,15}\b",
        RegexOptions.CultureInvariant);

    // A sentence ends at a full stop, a question or an exclamation mark - but "1.241" and an
    // address like "e.g.4 Cache Files" are not ends, because the character after them is not the
    // start of new prose. A full stop that is not followed by a space still does not count.
    private static readonly Regex SentenceEnd = new(
        """[.!?](?=\s+[\p{Lu}\d"'(])""",
        RegexOptions.Compiled);

    /// <summary>Everything up to the end of the first sentence, or the whole string when it is one sentence.</summary>
    internal static string? FirstSentence(string? text)
    {
        if (text is null)
        {
            return null;
        }

        var end = SentenceEnd.Match(text);
        // The match index is the punctuation itself, so +1 keeps it. "Replace the disk. Then check
        // SMART." gives "Replace the disk."; "Version 1.241 is old" has no match and is returned
        // whole.
        return end.Success ? text[..(end.Index + 1)] : text;
    }

    private static string? CheckExplanation(string? explanation, DiagnosisDigestIndex digest)
    {
        if (string.IsNullOrWhiteSpace(explanation))
        {
            return "The answer has causes but no explanation - the paragraph that says what is most "
                + "likely going on and which causes are the same problem. It is required, so the "
                + "diagnosis was rejected. Re-run it.";
        }

        // Long enough to account for what is wrong, which is most of why a person reads the
        // explanation at all.
        if (explanation!.Length < MinExplanationChars)
        {
            return string.Format(
                CultureInfo.InvariantCulture,
                "The explanation is {0} characters - a title, not an account of what is wrong with the machine - so the diagnosis was rejected. Re-run it.",
                explanation.Length);
        }

        // A token counts only if the digest resolves it. An upper-case word such as "CPU" passes
        // this check only when the digest knows it as an id, and one resolving token is enough.
        if (!IdLikeToken.Matches(explanation).Cast<Match>().Any(m => digest.Resolve(m.Value) != null))
        {
            return "The explanation cites no evidence id, so nothing in it can be checked; the "
                + "diagnosis was rejected. Re-run it.";
        }

        return null;
    }

    private static List<string> DemoteHousekeeping(
        DiagnosticAnalysisResult result,
        DiagnosisDigestIndex digest)
    {
        var demoted = new List<string>();

        // The loop runs over a copy because causes are removed from the live list inside it.
        foreach (var cause in result.Causes.ToList())
        {
            var cited = cause.Evidence
                .Select(e => digest.Resolve(e.Reference))
                .Where(i => i != null)
                .Select(i => i!)
                .ToList();

            // This is the first cited item that has a housekeeping category, and that category
            // becomes the demoted item's category.
            var hasHousehold = cited.FirstOrDefault(i => i.Housekeeping != null);

            // What the cause is about is the symptoms it cites, not its own category.
            var symptoms = cited.Any(i => i.Housekeeping == null && DiagnosisHousekeeping.IsSymptomKind(i.Kind));

            // A cause stays a cause if it cites no housekeeping item, or if it cites any
            // non-housekeeping symptom alongside one. Only pure housekeeping citations demote it.
            if (hasHousehold == null || symptoms)
            {
                continue;
            }

            result.Causes.Remove(cause);
            demoted.Add(cause.Title);

            var citations = cause.Evidence.Select(e => e.Reference).ToHashSet(StringComparer.Ordinal);
            // The cause is still removed when it is not re-added as housekeeping, either because
            // the list is at its cap of six or because an existing item already cites one of the
            // same references. It is still listed in the returned titles.
            if (result.Housekeeping.Count < MaxHousekeeping &&
                !result.Housekeeping.Any(h => h.Evidence.Any(e => citations.Contains(e.Reference))))
            {
                var promoted = new DiagnosisHousekeepingItem
                {
                    Category = hasHousehold.Housekeeping!,
                    Text = cause.Title,
                };
                promoted.Evidence.AddRange(cause.Evidence);
                result.Housekeeping.Add(promoted);
            }
        }

        return demoted;
    }

    /// <summary>
    /// Lower sorts first. Any impact not listed sorts after hygiene.
    /// </summary>
    private static int ImpactOrder(DiagnosisImpact impact) => impact switch
    {
        DiagnosisImpact.AffectsUser => 0,
        DiagnosisImpact.Risk => 1,
        DiagnosisImpact.Hygiene => 2,
        _ => 3,
    };

    private static string Unanchored(List<string> unanchored) =>
        string.Format(
            CultureInfo.InvariantCulture,
            "These causes cite no evidence at all: {0}. A conclusion nobody can check is worse than none, so the diagnosis was rejected.",
            string.Join("; ", unanchored.Take(MaxCauses)));

    /// <summary>
    /// Every fleet pattern a cause referenced, pulled out into the result's own list by
    /// validated id rather than taken from anything the model wrote.
    /// </summary>
    /// <remarks>
    /// Redone here from citations the validator accepted rather than carried over from
    /// parsing. Never refused for being empty - most machines are in no pattern at all, and
    /// that is the ordinary case rather than a gap.
    /// </remarks>
    private static void FillFleet(DiagnosticAnalysisResult result, DiagnosisDigestIndex digest)
    {
        // Both lists are rebuilt from scratch, so running this a second time does not double them.
        result.FleetMatches.Clear();

        // Two causes looking at the same pattern cited it once.
        var known = new HashSet<string>(StringComparer.Ordinal);

        foreach (var cause in result.Causes)
        {
            cause.FleetReferences.Clear();

            foreach (var evidence in cause.Evidence.Where(e => e.Kind == "fleet"))
            {
                // The same fleet reference cited twice by one cause is kept once.
                if (string.IsNullOrEmpty(evidence.Reference) || cause.FleetReferences.Contains(evidence.Reference))
                {
                    continue;
                }

                cause.FleetReferences.Add(evidence.Reference);

                var digestItem = digest.FleetMatch(evidence.Reference);
                // A reference the digest cannot find as a fleet match stays in the cause's list
                // but adds no entry to the result's list.
                if (digestItem != null && known.Add(evidence.Reference))
                {
                    result.FleetMatches.Add(digestItem);
                }
            }
        }
    }

    private static void ResolveEvidence(
        JArray? cited,
        DiagnosisDigestIndex digest,
        List<DiagnosisEvidence> into,
        List<string> invented)
    {
        // Only the first eight citations are checked, so an invented id past the eighth is never
        // seen.
        foreach (var item in (cited ?? new JArray()).Take(MaxEvidencePerCause))
        {
            var reference = Clean((string?)item["id"]) ?? Clean((string?)item["reference"]);
            var resolved = digest.Resolve(reference);

            if (resolved == null)
            {
                // Every invented id is recorded even when it repeats; the message de-duplicates
                // them and shows at most ten.
                invented.Add(string.IsNullOrWhiteSpace(reference) ? "(blank)" : reference!);
                continue;
            }

            into.Add(new DiagnosisEvidence
            {
                Kind = resolved.Kind,
                Reference = resolved.Id,
                Label = resolved.Label,
                Collector = resolved.Collector,
                Artifact = resolved.Artifact,
                Note = Clean((string?)item["note"]),
            });
        }
    }

    private static string Invented(List<string> invented) =>
        string.Format(
            CultureInfo.InvariantCulture,
            "The diagnosis cited evidence it was not shown ({0}), so it was rejected rather than shown. " +
            "Re-run it; if it happens again the prompt or the model needs attention.",
            string.Join(", ", invented.Distinct().Take(10)));

    /// <summary>
    /// The answer a collection with no evidence in it gets.
    /// </summary>
    /// <remarks>
    /// A model handed an empty digest still writes about clock drift and framework patching -
    /// both true of most machines, and both the first things it reaches for. Letting it say so
    /// about a device that was never reached is the false diagnosis this exists to end.
    /// </remarks>
    public static DiagnosticAnalysisResult EmptyDigest(DiagnosisDigestIndex digest)
    {
        var result = new DiagnosticAnalysisResult
        {
            InsufficientEvidence = true,
            InsufficientEvidenceReason = DiagnosisPrompt.EmptyDigestReason(digest.Profile),
            Summary = "Not enough evidence in this bundle to identify a cause.",
        };

        CopyGaps(digest, result);
        // This matches the Validate path, so an empty digest still reports its gaps and omissions.
        result.Omissions.AddRange(digest.Omissions);
        return result;
    }

    /// <remarks>
    /// The gaps that apply and the ones that do not are kept apart, so neither is silently
    /// dropped.
    /// </remarks>
    private static void CopyGaps(DiagnosisDigestIndex digest, DiagnosticAnalysisResult result)
    {
        // Each gap goes to exactly one of the two lists, depending on its flag.
        result.Gaps.AddRange(digest.Gaps.Where(g => !g.NotApplicable).Select(g => g.Label));
        result.NotApplicable.AddRange(digest.Gaps.Where(g => g.NotApplicable).Select(g => g.Label));
    }

    private static IEnumerable<string> Steps(JToken? steps) =>
        (steps as JArray ?? new JArray())
        .Select(s => Clean((string?)s))
        .Where(s => s != null)
        .Select(s => Truncate(s!, MaxStepChars))
        .Take(MaxSteps);

    private static T ParseEnum<T>(string? value, T fallback) where T : struct
    {
        // Hyphens, underscores and spaces are removed before parsing, so "not-sure" and "not sure"
        // both try "notsure". Case is ignored.
        var cleaned = (Clean(value) ?? string.Empty).Replace("-", string.Empty).Replace("_", string.Empty).Replace(" ", string.Empty);
        // TryParse accepts numeric strings such as "7"; IsDefined keeps an undefined number from
        // getting through as a value.
        return cleaned.Length > 0 && Enum.TryParse<T>(cleaned, ignoreCase: true, out var parsed) && Enum.IsDefined(typeof(T), parsed)
            ? parsed
            : fallback;
    }

    /// <summary>
    /// The "..." is added after the cut, so a cut result is max + 3 characters long.
    /// </summary>
    private static string Truncate(string text, int max) => text.Length <= max ? text : text[..max] + "...";

    // Model answers frequently arrive fenced as markdown.
    private static string Unfence(string answer)
    {
        // Trimming comes first so that a fence preceded by whitespace is still recognised.
        var trimmed = answer.Trim();
        if (!trimmed.StartsWith("```", StringComparison.Ordinal))
        {
            return trimmed;
        }

        // The whole first line is dropped, including any language tag after the fence. A fence
        // with no newline is returned as it stands, and the JSON parse then fails.
        var firstBreak = trimmed.IndexOf('\n');
        if (firstBreak < 0)
        {
            return trimmed;
        }

        trimmed = trimmed[(firstBreak + 1)..];
        // The last fence is used, so backticks inside the JSON do not end it early. A missing
        // closing fence leaves the rest as it is.
        var lastFence = trimmed.LastIndexOf("```", StringComparison.Ordinal);
        return (lastFence >= 0 ? trimmed[..lastFence] : trimmed).Trim();
    }

    /// <summary>
    /// A value that does not parse falls back to Unknown.
    /// </summary>
    private static DiagnosisComponentKind ParseKind(string? value) =>
        Enum.TryParse<DiagnosisComponentKind>(Clean(value) ?? string.Empty, ignoreCase: true, out var kind)
            ? kind
            : DiagnosisComponentKind.Unknown;

    private static int Clamp(int value) => Math.Max(0, Math.Min(100, value));

    private static bool TryReadInt(JToken? token, out int? value)
    {
        try
        {
            value = (int?)token;
            return true;
        }
        catch (Exception error) when (error is FormatException or OverflowException or ArgumentException or InvalidCastException)
        {
            value = null;
            return false;
        }
    }

    private static string? Clean(string? value) =>
        string.IsNullOrWhiteSpace(value) ? null : value.Trim();
}
