#nullable enable

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using TalleRex.EnterpriseServer.Base.ConnectWise.Api;

namespace TalleRex.EnterpriseServer.Code.SchedulingInvitations
{
    /// <summary>A technician the scheduling service weighed for the ticket (one entry of MembersAndScoresJson).</summary>
    public sealed class QualifiedCandidate
    {
        public string MemberId { get; set; } = string.Empty;
        public double? Score { get; set; }
    }

    /// <summary>One free slot of the merged calendar and the technician who offers it.</summary>
    public sealed class MergedSlot
    {
        public DateTime Start { get; set; }
        public DateTime End { get; set; }
        public string MemberId { get; set; } = string.Empty;
    }

    /// <summary>
    /// One calendar over the qualified technicians' free slots (SchedulingInvitationsController's customer pick).
    /// </summary>
    public static class MergedAvailability
    {
        /// <summary>
        /// The candidates stored from the scheduling service's AllCandidates (a raw JSON array), best score first. The member
        /// is read from "UserIdentifier" (the service's name for a member in SchedulingInfo) or "MemberId", case-insensitive;
        /// "Score" orders them; an entry whose "Qualified"/"IsQualified" is false, or without a member, is left out. Anything
        /// but an array reads as none.
        /// </summary>
        public static IReadOnlyList<QualifiedCandidate> ParseCandidates(string? json)
        {
            var result = new List<QualifiedCandidate>();
            if (string.IsNullOrWhiteSpace(json)) return result;
            try
            {
                using var doc = JsonDocument.Parse(json);
                if (doc.RootElement.ValueKind != JsonValueKind.Array) return result;
                foreach (var item in doc.RootElement.EnumerateArray())
                {
                    if (item.ValueKind != JsonValueKind.Object) continue;
                    var memberId = ReadString(item, "UserIdentifier") ?? ReadString(item, "MemberId");
                    if (string.IsNullOrWhiteSpace(memberId)) continue;
                    var qualified = ReadBool(item, "Qualified") ?? ReadBool(item, "IsQualified");
                    if (qualified == false) continue;
                    result.Add(new QualifiedCandidate { MemberId = memberId.Trim(), Score = ReadNumber(item, "Score") });
                }
            }
            catch (JsonException)
            {
                // Unreadable JSON offers no candidates; the assigned technician's calendar is shown instead.
                return new List<QualifiedCandidate>();
            }
            // Stable: equal or missing scores keep the service's order.
            return result.Select((c, i) => (c, i))
                .OrderByDescending(x => x.c.Score ?? double.MinValue).ThenBy(x => x.i)
                .Select(x => x.c).ToList();
        }

        /// <summary>
        /// Every candidate's free slots in one list by start time; a slot several technicians offer (same start and
        /// end) goes to the first of them in candidate order (ParseCandidates' order, best score first).
        /// </summary>
        public static IReadOnlyList<MergedSlot> Merge(
            IReadOnlyList<QualifiedCandidate> candidates,
            IReadOnlyDictionary<string, IEnumerable<CwScheduleEntry>> slotsByMember)
        {
            var merged = new List<MergedSlot>();
            var taken = new HashSet<(DateTime, DateTime)>();
            foreach (var candidate in candidates)
            {
                if (!slotsByMember.TryGetValue(candidate.MemberId, out var slots) || slots == null) continue;
                foreach (var slot in slots)
                {
                    // The same DateTime the per-technician calendar shows (GetCalendarData).
                    var start = slot.DateStart.DateTime;
                    var end = slot.DateEnd.DateTime;
                    if (taken.Add((start, end)))
                        merged.Add(new MergedSlot { Start = start, End = end, MemberId = candidate.MemberId });
                }
            }
            return merged.OrderBy(s => s.Start).ThenBy(s => s.End).ToList();
        }

        /// <summary>The technician whose merged slot starts at the chosen time; null when none does.</summary>
        public static string? ResolveTechnician(IReadOnlyList<MergedSlot> slots, DateTime selectedTime) =>
            slots.FirstOrDefault(s => s.Start == selectedTime)?.MemberId;

        private static JsonElement? Find(JsonElement item, string name)
        {
            foreach (var p in item.EnumerateObject())
                if (string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase)) return p.Value;
            return null;
        }

        private static string? ReadString(JsonElement item, string name)
        {
            var v = Find(item, name);
            if (v == null) return null;
            return v.Value.ValueKind switch
            {
                JsonValueKind.String => v.Value.GetString(),
                JsonValueKind.Number => v.Value.GetRawText(),
                _ => null
            };
        }

        private static bool? ReadBool(JsonElement item, string name)
        {
            var v = Find(item, name);
            return v?.ValueKind switch { JsonValueKind.True => true, JsonValueKind.False => false, _ => null };
        }

        private static double? ReadNumber(JsonElement item, string name)
        {
            var v = Find(item, name);
            if (v == null) return null;
            if (v.Value.ValueKind == JsonValueKind.Number && v.Value.TryGetDouble(out var d)) return d;
            if (v.Value.ValueKind == JsonValueKind.String && double.TryParse(v.Value.GetString(), global::System.Globalization.NumberStyles.Float, global::System.Globalization.CultureInfo.InvariantCulture, out d)) return d;
            return null;
        }
    }
}
