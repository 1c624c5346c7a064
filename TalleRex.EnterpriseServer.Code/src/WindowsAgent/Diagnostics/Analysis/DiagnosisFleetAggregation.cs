using System;
using System.Collections.Generic;
using System.Linq;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent.Diagnostics.Analysis;

/// <summary>One mirrored finding signature of another device's bundle, as DiagnosisFleetLookup reads it.</summary>
public sealed record DiagnosisFleetSignatureRow(string Signature, int DeviceId, int? OrgItemId, DateTime CollectedAtUtc);

/// <summary>
/// Counts, per signature, the other devices that reported it within the lookup window: in the caller's organization
/// and elsewhere, when it was first seen, and whether it is rising (more devices in the last seven days than in the
/// seven before). A trend is stated only when the fleet has rows older than the window (anyOlderRows).
/// </summary>
public static class DiagnosisFleetAggregation
{
    public static IReadOnlyList<DiagnosisFleetSignatureStats> Aggregate(IEnumerable<DiagnosisFleetSignatureRow> rows, int deviceId,
        int? orgItemId, DateTime nowUtc, bool anyOlderRows)
    {
        var lastWeek = nowUtc.AddDays(-7);
        var weekBefore = nowUtc.AddDays(-14);
        return rows
            .Where(r => r.DeviceId != deviceId)
            .GroupBy(r => r.Signature, StringComparer.Ordinal)
            .Select(g =>
            {
                // A device counts once per signature, under the organization of its latest row.
                var devices = g.GroupBy(r => r.DeviceId).Select(d => d.OrderByDescending(r => r.CollectedAtUtc).First()).ToList();
                var sameOrg = orgItemId.HasValue ? devices.Count(d => d.OrgItemId == orgItemId) : 0;
                var recent = g.Where(r => r.CollectedAtUtc >= lastWeek).Select(r => r.DeviceId).Distinct().Count();
                var before = g.Where(r => r.CollectedAtUtc >= weekBefore && r.CollectedAtUtc < lastWeek).Select(r => r.DeviceId).Distinct().Count();
                return new DiagnosisFleetSignatureStats
                {
                    Signature = g.Key,
                    OtherDevices = devices.Count,
                    SameOrganization = sameOrg,
                    Elsewhere = devices.Count - sameOrg,
                    FirstSeenUtc = g.Min(r => r.CollectedAtUtc),
                    DevicesLastWeek = recent,
                    DevicesWeekBefore = before,
                    HasBaseline = anyOlderRows,
                    Rising = anyOlderRows && recent > before,
                };
            })
            .OrderByDescending(s => s.OtherDevices)
            .ThenBy(s => s.Signature, StringComparer.Ordinal)
            .ToList();
    }
}
