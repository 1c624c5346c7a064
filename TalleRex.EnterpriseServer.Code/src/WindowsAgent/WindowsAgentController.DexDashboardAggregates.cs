/*
 * Builds the DEX dashboard's summary numbers for one filter. The filter is turned into a device
 * filter and access-checked, and then one filtered device query feeds every aggregate, each run
 * against the same database context. The band counts and location options come from that base
 * query. The per-factor counts come from a band-filtered version of it, and the ranking from that
 * version further narrowed by the reasons mask. The ranking groups devices by organization when no
 * organization is selected and by location when one is, naming the groups with a second lookup
 * query.
 */
using TalleRex.Base;
using TalleRex.EnterpriseServer.Base.WindowsAgent.DeviceHealth;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using System;
using System.Linq;
using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Base.WindowsAgent;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent
{
    /// <summary>
    /// Controller that provides Windows Agent services.
    /// </summary>
    public partial class WindowsAgentController: IWindowsAgentController
    {
         /// <summary>
        /// Computes the aggregates the DEX dashboard renders from - band counts, per-factor device counts, location options and the ranking.
        /// The band counts ignore the band filter; the factor counts and the ranking honour it, and the ranking also honours the reasons mask.
        /// </summary>
        public DexDashboardAggregates GetDexDashboardAggregates(DexDashboardFilter filter)
        {
            var devicesFilter = BuildDexAggregatesFilter(filter);

            // The access check runs before any context is opened, so a disallowed filter fails
            // without touching the database.
            CheckDevicesFilterAccess(devicesFilter);

            using (var context = _dbContextFactory.Create())
            {
                // Every aggregate below is derived from this one query, so all of them see the
                // same set of accessible devices.
                var extendedQuery = GetDevicesFilteredQuery(context, devicesFilter);

                // Grouping on a constant puts every device in one group, so all six counts come
                // back in a single SQL row. With no matching devices there is no group,
                // FirstOrDefault returns null, and each count falls back to 0. For example, 7
                // devices with 3 Healthy and 2 unscored give Total 7, Healthy 3 and NoScore 2.
                var row = extendedQuery
                                .GroupBy(x => 1)
                                .Select(g => new
                                {
                                    Total = g.Count(),
                                    Healthy = g.Count(d => d.DexBand == (byte)DexBand.Healthy),
                                    Caution = g.Count(d => d.DexBand == (byte)DexBand.Caution),
                                    Degraded = g.Count(d => d.DexBand == (byte)DexBand.Degraded),
                                    Critical = g.Count(d => d.DexBand == (byte)DexBand.Critical),
                                    NoScore = g.Count(d => d.DexBand == null)
                                })
                                .FirstOrDefault();

                var result = new DexDashboardAggregates
                {
                    Total = row?.Total ?? 0,
                    Healthy = row?.Healthy ?? 0,
                    Caution = row?.Caution ?? 0,
                    Degraded = row?.Degraded ?? 0,
                    Critical = row?.Critical ?? 0,
                    NoScore = row?.NoScore ?? 0
                };

                // One query counts, for each of the ten reasons, how many filter-matching devices carry it - the per-factor counts part.
                var reasons = Enum.GetValues(typeof(DexReason)).Cast<DexReason>().Where(r => r != DexReason.None).ToArray();

                // The query below has one hand-written column per reason, so a new DexReason
                // member would go uncounted without any error; this guard makes that mismatch fail
                // loudly instead.
                if (reasons.Length != 10)
                {
                    throw new InvalidOperationException($"DexReason now has {reasons.Length} non-None members but GetDexDashboardAggregates only computes 10 - update the population-by-factor query below.");
                }

                // Devices the band filter excludes never count toward a factor population.
                var reasonsQuery = ApplyBandFilter(extendedQuery, filter.FilterBand, filter.FilterBands, filter.FilterNoScore);

                // Each column tests one bit of the DexReasons mask, so a device carrying Cpu and
                // Wifi is counted under both. The factor counts can therefore add up to more than
                // the number of devices. Devices with a null mask count under no factor.
                var reasonsRow = reasonsQuery
                                    .GroupBy(x => 1)
                                    .Select(g => new
                                    {
                                        Cpu = g.Count(d => d.DexReasons != null && (d.DexReasons.Value & (int)DexReason.Cpu) != 0),
                                        Memory = g.Count(d => d.DexReasons != null && (d.DexReasons.Value & (int)DexReason.Memory) != 0),
                                        DiskCapacity = g.Count(d => d.DexReasons != null && (d.DexReasons.Value & (int)DexReason.DiskCapacity) != 0),
                                        DiskPerformance = g.Count(d => d.DexReasons != null && (d.DexReasons.Value & (int)DexReason.DiskPerformance) != 0),
                                        DexEvents = g.Count(d => d.DexReasons != null && (d.DexReasons.Value & (int)DexReason.DexEvents) != 0),
                                        Connectivity = g.Count(d => d.DexReasons != null && (d.DexReasons.Value & (int)DexReason.Connectivity) != 0),
                                        Gpu = g.Count(d => d.DexReasons != null && (d.DexReasons.Value & (int)DexReason.Gpu) != 0),
                                        Hardware = g.Count(d => d.DexReasons != null && (d.DexReasons.Value & (int)DexReason.Hardware) != 0),
                                        Wifi = g.Count(d => d.DexReasons != null && (d.DexReasons.Value & (int)DexReason.Wifi) != 0),
                                        UpdateHealth = g.Count(d => d.DexReasons != null && (d.DexReasons.Value & (int)DexReason.UpdateHealth) != 0)
                                    })
                                    .FirstOrDefault();

                // When no device passes the band filter, FactorCounts is left as
                // DexDashboardAggregates created it.
                if (reasonsRow != null)
                {
                    result.FactorCounts[DexReason.Cpu] = reasonsRow.Cpu;
                    result.FactorCounts[DexReason.Memory] = reasonsRow.Memory;
                    result.FactorCounts[DexReason.DiskCapacity] = reasonsRow.DiskCapacity;
                    result.FactorCounts[DexReason.DiskPerformance] = reasonsRow.DiskPerformance;
                    result.FactorCounts[DexReason.DexEvents] = reasonsRow.DexEvents;
                    result.FactorCounts[DexReason.Connectivity] = reasonsRow.Connectivity;
                    result.FactorCounts[DexReason.Gpu] = reasonsRow.Gpu;
                    result.FactorCounts[DexReason.Hardware] = reasonsRow.Hardware;
                    result.FactorCounts[DexReason.Wifi] = reasonsRow.Wifi;
                    result.FactorCounts[DexReason.UpdateHealth] = reasonsRow.UpdateHealth;
                }

                // Location options: the distinct, sorted names of the locations the accessible devices belong to.
                result.LocationOptions = extendedQuery
                    .Where(d => d.OrganizationLocationId != null)
                    .Join(context.OrganizationLocations,
                          d => d.OrganizationLocationId,
                          l => (int?)l.Id,
                          (d, l) => l.LocationName)
                    .Distinct()
                    .OrderBy(v => v)
                    .ToArray();

                // The mask is applied on top of the band-filtered query, so the ranking honours
                // both filters while the factor counts above honour only the band.
                var rankingQuery = ApplyDexReasonsMaskFilter(reasonsQuery, filter.DexReasonsMask);

                // Without an org the ranking is per organization; with one it is per location.
                if (!filter.OrgItemId.HasValue)
                {
                    // Per-org rows are computed in SQL, then named and sorted client-side.
                    var rankingRows = rankingQuery
                        .Where(d => d.ItemID != null)
                        .GroupBy(d => d.ItemID.Value)
                        .Select(g => new
                        {
                            ItemId = g.Key,
                            DeviceCount = g.Count(),
                            AvgScore = g.Where(d => d.DexScoreOverall != null).Average(d => (double?)d.DexScoreOverall)
                        })
                        .ToList();

                    // Only organizations that actually appear in the ranking are looked up, which
                    // keeps the name query limited to those ids.
                    var orgItemIds = rankingRows.Select(r => r.ItemId).ToList();

                    var orgNames = context.ServiceItems
                        .Where(si => orgItemIds.Contains(si.ItemID))
                        .ToDictionary(si => si.ItemID, si => si.ItemName);

                    // An organization with no ServiceItems match is shown under its numeric id.
                    // AvgScore is null when none of that organization's devices has an overall
                    // score.
                    result.Ranking = rankingRows
                        .Select(r => new DexDashboardRankingRow
                        {
                            GroupName = orgNames.TryGetValue(r.ItemId, out var name) ? name : r.ItemId.ToString(),
                            AvgDexScoreOverall = r.AvgScore,
                            DeviceCount = r.DeviceCount,
                            OrgItemId = r.ItemId
                        })
                        .OrderByDescending(r => r.DeviceCount)
                        .ToArray();

                    // An organization-level ranking has no single organization whose locations
                    // could be counted, so this is always false here.
                    result.HasMultipleLocations = false;
                }
                else
                {
                    // Single org: group the ranking and its average score by OrganizationLocationID, with the names from OrganizationLocations.
                    var rankingRows = rankingQuery
                        .GroupBy(d => d.OrganizationLocationId)
                        .Select(g => new
                        {
                            LocationId = g.Key,
                            DeviceCount = g.Count(),
                            AvgScore = g.Where(d => d.DexScoreOverall != null).Average(d => (double?)d.DexScoreOverall)
                        })
                        .ToList();

                    // The null-key group is skipped here because it has no row in
                    // OrganizationLocations to look up.
                    var locationIds = rankingRows.Where(r => r.LocationId.HasValue).Select(r => r.LocationId.Value).ToList();

                    var locationNames = context.OrganizationLocations
                        .Where(l => locationIds.Contains(l.Id))
                        .ToDictionary(l => l.Id, l => l.LocationName);

                    // These rows leave OrgItemId unset, since every row belongs to the one
                    // selected organization.
                    result.Ranking = rankingRows
                        .Select(r => new DexDashboardRankingRow
                        {
                            GroupName = r.LocationId != null && locationNames.TryGetValue(r.LocationId.Value, out var name) ? name : null,
                            AvgDexScoreOverall = r.AvgScore,
                            DeviceCount = r.DeviceCount
                        })
                        .OrderByDescending(r => r.DeviceCount)
                        .ToArray();

                    // This counts every location registered to the organization, not only those
                    // with devices in the ranking. An organization with two locations but devices
                    // in just one still reports true.
                    result.HasMultipleLocations = context.OrganizationLocations.Count(l => l.ItemId == filter.OrgItemId.Value) > 1;
                }

                // The context is disposed when the using block ends. All queries have already run
                // by this point, since each ends in FirstOrDefault, ToArray, ToList or
                // ToDictionary.
                return result;
            }
        }
    }
}
