/*
 * Builds, for one finding signature, a list of each device's latest observation within a trailing
 * window of days. It reads the matching signature rows since the cutoff and keeps the newest row
 * per device. It then batch-loads device and organization details and merges them into result
 * records.
 */
using Microsoft.EntityFrameworkCore;

using TalleRex.EnterpriseServer.Base.WindowsAgent.Diagnostics;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent.Diagnostics;

public partial class DeviceDiagnosticBundleService : IDeviceDiagnosticBundleService
{
	/// <summary>
	/// Aggregates finding-signature rows into the analyzer's wire shape.
	/// </summary>
	public async Task<IReadOnlyList<DiagnosticSignatureFleetDevice>> GetSignatureFleetDevicesAsync(string signature, int days)
	{
		// Both the window and the stored times are UTC; for example, days = 7 keeps rows collected
		// at or after the instant seven days ago.
		var since = DateTime.UtcNow.AddDays(-days);
		await using var ctx = _dbContextFactory.Create();

		var rows = await ctx.DeviceDiagnosticFindingSignatures
			.AsNoTracking()
			.Where(s => s.Signature == signature && s.CollectedAtUtc >= since)
			.Select(s => new
			{
				s.DeviceId,
				s.OrgItemId,
				s.CollectedAtUtc,
				s.Count
			})
			.ToListAsync();

		// An empty result returns early and skips both lookup queries.
		if (rows.Count == 0)
			return Array.Empty<DiagnosticSignatureFleetDevice>();

		// Grouping runs in memory after ToListAsync, and only the newest row per device survives,
		// so older counts are dropped rather than summed.
		var deviceLatest = rows
			.GroupBy(r => r.DeviceId)
			.Select(g => g.OrderByDescending(r => r.CollectedAtUtc).First())
			.ToList();

		var deviceIds = deviceLatest.Select(r => r.DeviceId).ToList();
		var devices = await ctx.Device
			.AsNoTracking()
			.Where(d => deviceIds.Contains(d.ID))
			.Select(d => new { d.ID, d.Guid, d.FriendlyName, d.Name })
			.ToDictionaryAsync(d => d.ID);

		var orgIds = deviceLatest
			.Where(r => r.OrgItemId.HasValue)
			.Select(r => r.OrgItemId!.Value)
			.Distinct()
			.ToList();
		var orgs = await ctx.ServiceItems
			.AsNoTracking()
			.Where(s => orgIds.Contains(s.ItemID))
			.Select(s => new { s.ItemID, s.ItemName, s.PackageID })
			.ToDictionaryAsync(s => s.ItemID);

		return deviceLatest.Select(r =>
		{
			devices.TryGetValue(r.DeviceId, out var d);
			// Rows with no org id probe key 0, and a lookup that misses leaves the names null and
			// ResellerItemId 0.
			orgs.TryGetValue(r.OrgItemId ?? 0, out var org);

			// DeviceGuid holds Device.Guid.
			return new DiagnosticSignatureFleetDevice
			{
				DeviceGuid = d?.Guid.ToString(),
				DeviceName = d?.FriendlyName ?? d?.Name,
				OrgItemId = r.OrgItemId ?? 0,
				OrgName = org?.ItemName,
				ResellerItemId = org?.PackageID ?? 0,
				FeatureName = signature,
				State = "Observed",
				ObservedAtUtc = r.CollectedAtUtc,
				Count = (int)r.Count
			};
		}).ToList();
	}
}
