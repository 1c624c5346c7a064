/*
 * Extracts selected files from a diagnostic bundle's zip archive in Azure blob storage into a
 * local directory. It loads the bundle row, checks the optional organisation filter and status,
 * resolves storage for the device, then reads the blob as a streamed zip. Entries are filtered by
 * name and size, sorted newest first and capped at max, and each is copied under a running byte
 * limit. The written paths are returned, and an empty list if any check fails.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using Azure.Messaging.EventHubs.Producer;
using Azure.Messaging.EventHubs;
using Azure.Storage.Blobs;
using Azure.Storage.Blobs.Models;
using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent.Diagnostics;

public partial class DeviceDiagnosticBundleService : IDeviceDiagnosticBundleService
{
	public async Task<IReadOnlyList<string>?> TryDownloadBundleZipAsync(
		int bundleId,
		string targetDirectory,
		IReadOnlySet<string>? skipFileNames,
		int max,
		long maxBytesEach,
		int? orgItemId,
		CancellationToken cancellationToken)
	{
		var downloaded = new List<string>();

		await using var dbContext = this._dbContextFactory.Create();
		var row = await dbContext.DeviceDiagnosticBundles.FirstOrDefaultAsync(
			b => b.Id == bundleId,
			cancellationToken);

		// A bundle belonging to another organisation gives the same empty result as a missing one.
		if (row == null || (orgItemId.HasValue && row.OrgItemId != orgItemId.Value))
			return downloaded;

		// Any status other than 1 gives the empty list.
		if (row.Status != 1)
			return downloaded;

		var storage = this.ResolveStorage(row.DeviceId);
		if (storage == null || string.IsNullOrEmpty(row.BlobName))
			return downloaded;

		var blobClient = new BlobContainerClient(storage.ConnectionString, row.BlobContainer);
		var blob = blobClient.GetBlobClient(row.BlobName!);
		await using var remote = await blob.OpenReadAsync(cancellationToken: cancellationToken);
		using var archive = new ZipArchive(remote, ZipArchiveMode.Read);

		// Names ending in '/' are directory entries and are dropped. skipFileNames is matched
		// against the bare entry name. With max 3 and five eligible entries, the three with the
		// latest LastWriteTime are kept.
		var entries = archive.Entries
			.Where(e => !e.FullName.EndsWith('/')
				&& (skipFileNames == null || !skipFileNames.Contains(e.Name))
				&& e.Length <= maxBytesEach)
			.OrderByDescending(e => e.LastWriteTime)
			.Take(max)
			.ToList();

		foreach (var entry in entries)
		{
			cancellationToken.ThrowIfCancellationRequested();

			// Only the file name is kept, so folders inside the archive are not recreated under
			// targetDirectory.
			var fileNameOnly = Path.GetFileName(entry.Name);
			var outPath = Path.Combine(targetDirectory, fileNameOnly);
			long written = 0;
			var skipped = false;

			await using (var entryStream = entry.Open())
			{
				await using (var fileStream = File.Create(outPath))
				{
					var buffer = new byte[81920];
					int read;
					while ((read = await entryStream.ReadAsync(buffer, 0, buffer.Length, cancellationToken)) > 0)
					{
						written += read;
						// This counts the bytes actually decompressed, not the declared Length.
						// With a limit of 100000, two 81920-byte reads reach 163840, so the second
						// chunk is not written and the entry is skipped.
						if (written > maxBytesEach)
						{
							skipped = true;
							break;
						}

						await fileStream.WriteAsync(buffer, 0, read, cancellationToken);
					}
				}
			}

			if (skipped)
			{
				// The partial file is removed only after both streams have closed.
				File.Delete(outPath);

				continue;
			}

			downloaded.Add(outPath);
		}

		return downloaded;
	}
}
