/*
 * Looks up diagnostic bundles for a device and reads bounded text out of a collected bundle's zip
 * blob. GetInFlightBundleAsync returns the newest pending bundle seen within a time window, or
 * null if there is none. GetBundleRawArtifactsAsync first checks the bundle row and resolves
 * storage for its device. It then streams the archive once and fills a single result object with
 * findings.json and any entries whose leaf names were requested.
 */
using Azure.Storage.Blobs;

using Microsoft.EntityFrameworkCore;

using TalleRex.Base.Log;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Diagnostics;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;

using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent.Diagnostics
{
    using Log = TalleRex.Base.Log.Log;
	public partial class DeviceDiagnosticBundleService : IDeviceDiagnosticBundleService
	{
		/// <summary>
		/// Bounded read of the newest in-flight bundle awaiting device work.
		/// </summary>
		public async Task<InFlightDiagnosticBundle> GetInFlightBundleAsync(int deviceId)
		{
			await using EnterpriseServerContext db = _dbContextFactory.Create();

			// A bundle counts as in flight when either its request time or its last progress time
			// is after this cutoff, so an older request that is still reporting progress is kept.
			DateTime since = DateTime.UtcNow - InFlightDiagnosticBundle.Window;

			// When several bundles are pending, the latest by request time wins; the projection
			// fetches only the columns needed for the result.
			var row = await db.DeviceDiagnosticBundles
				.AsNoTracking()
				.Where(b => b.DeviceId == deviceId
					&& b.Status == (byte)DiagnosticBundleStatus.Pending
					&& (b.RequestedAtUtc >= since || b.ProgressAtUtc >= since))
				.OrderByDescending(b => b.RequestedAtUtc)
				.Select(b => new { b.Id, b.BundleGuid, b.Profile, b.RequestedAtUtc })
				.FirstOrDefaultAsync();

			return row == null
				? null
				: new InFlightDiagnosticBundle(row.Id, row.BundleGuid, (DiagnosticCollectionProfile)row.Profile, row.RequestedAtUtc);
		}

		/// <summary>Bounded, read-only view of a collected bundle's blob content.</summary>
		public async Task<DiagnosticBundleRawArtifacts> GetBundleRawArtifactsAsync(int bundleId, int? orgItemId, IReadOnlySet<string> rawArtifactLeafNames)
		{
			// This one instance is returned on every path, so a missing bundle, an org mismatch, a
			// status other than Available, or absent storage all yield an empty result.
			DiagnosticBundleRawArtifacts empty = new DiagnosticBundleRawArtifacts();

			await using EnterpriseServerContext db = _dbContextFactory.Create();

			DeviceDiagnosticBundlesEntity bundle = await db.DeviceDiagnosticBundles
				.FirstOrDefaultAsync(b => b.Id == bundleId);

			// A null orgItemId skips the ownership check.
			if (bundle == null || (orgItemId.HasValue && bundle.OrgItemId != orgItemId.Value)
				|| bundle.Status != (int)DiagnosticBundleStatus.Available)
				return empty;

			BundleStorage? storage = ResolveStorage(bundle.DeviceId);

			if (storage == null || string.IsNullOrEmpty(bundle.BlobName))
				return empty;

			try
			{
				BlobContainerClient container = new BlobContainerClient(storage.ConnectionString, bundle.BlobContainer);

				BlobClient blob = container.GetBlobClient(bundle.BlobName);

				await using Stream blobStream = await blob.OpenReadAsync();

				using ZipArchive zip = new ZipArchive(blobStream, ZipArchiveMode.Read);

				foreach (ZipArchiveEntry entry in zip.Entries)
				{
					// Backslashes are normalized so archives written with Windows separators still
					// match; the normalized path also becomes the RawArtifacts key.
					string normalizedEntryPath = entry.FullName.Replace('\\', '/');

					// Only a root-level findings.json matches here; a nested copy falls through to
					// the leaf-name check below.
					if (string.Equals(normalizedEntryPath, "findings.json", StringComparison.OrdinalIgnoreCase))
					{
						(string text, bool truncated) = await ReadEntryTextAsync(entry, MaxFindingsJsonBytes);

						empty.FindingsJsonFound = true;
						empty.FindingsJsonText = text;
						empty.FindingsJsonTruncated = truncated;

						continue;
					}

					// Match raw-export entries by leaf file name within any nesting depth.
					string leaf = normalizedEntryPath.Contains('/')
						? normalizedEntryPath.Substring(normalizedEntryPath.LastIndexOf('/') + 1)
						: normalizedEntryPath;

					if (rawArtifactLeafNames.Contains(leaf))
					{
						(string text, bool truncated) = await ReadEntryTextAsync(entry, MaxRawTimelineArtifactBytes);

						// Keying by full path keeps same-named files from different folders apart,
						// e.g. "a/events.csv" and "b/events.csv".
						empty.RawArtifacts[normalizedEntryPath] = new RawArtifactRead { Text = text, Truncated = truncated };
					}
				}
			}
			catch (Exception e)
			{
				Log.WriteError($"Could not read raw artifacts from bundle {bundleId}", e);

				// Artifacts read before the failure stay in the result alongside the error.
				empty.ReadError = e;
			}

			return empty;
		}
	}
}
