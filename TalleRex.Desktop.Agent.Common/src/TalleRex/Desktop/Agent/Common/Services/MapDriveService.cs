/*
 * Keeps the user's network drive mappings in line with the cloud folders the server lists for the
 * stored credentials. Remap reads current mappings through WMI and unmaps those whose letters
 * DataHelper does not record. It then unmaps mappings whose letters the server no longer lists and
 * maps each newly listed folder, picking another letter when the wanted one is taken. A failure on
 * one new folder is kept so the rest still run, and only the last one is rethrown at the end.
 * Unmap removes every drive that DataHelper records.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using TalleRex.Desktop.Agent.Common.Exceptions.Services;
using TalleRex.Desktop.Agent.Common.Helpers;
using TalleRex.Desktop.Agent.Common.Model;

namespace TalleRex.Desktop.Agent.Common.Services
{
	public static class MapDriveService
	{
		private const string ProviderNameKey = "ProviderName";
		private const string NameKey = "Name";

		public static void Unmap()
		{
			var knownDrives = DataHelper.Get();
			foreach (var knownDrive in knownDrives)
			{
				MapDriveHelper.UnmapDrive(knownDrive.UserDriveLetter);
			}
		}

		public static void Remap()
		{
			// A null result, from either a missing service manager or a missing value, converts to
			// false and stops here.
			if (!Convert.ToBoolean(AppHelper.GetServiceManager()?
				.GetHkcuKey("SYSTEM\\\\CurrentControlSet\\\\Services\\\\WebClient\\\\Parameters", "DriveMappingEnabled")))
			{
				Log.For(typeof(MapDriveService)).Info("Drive mapping disabled.");
				return;
			}

			Log.For(typeof(MapDriveService)).Info("Try to get credentials");
			var credentialService = new CredentialService();
			var credentials = credentialService.Get("SyteraMapDriveClient");

			// Missing credentials are thrown straight to the caller, unlike the per-drive errors
			// below.
			if (credentials == null)
			{
				throw new MapDriveServiceException("Credential not found");
			}

			ProcessHelper.StartProcess("cmd.exe", "/C net use", ProcessWindowStyle.Hidden, true, false, true);

			Log.For(typeof(MapDriveService)).Info("Try to get cloud folders");
			var rootFolders = MapDriveHelper.GetCloudFolders(credentials.Username, credentials.Password);

			// An empty list is only logged. The method continues, so every matching mapping is
			// then treated as stale and unmapped.
			if (!rootFolders.Any())
			{
				Log.For(typeof(MapDriveService)).Info("Current user has no active drives");
			}

			Log.For(typeof(MapDriveService)).Info("Try to get disks information");
			var queryScope = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_MappedLogicalDisk");

			var syteraProviderName = "fs.sytera.net";

			Log.For(typeof(MapDriveService)).Info($"Try to get disks letters for ProviderName: {syteraProviderName}");
			// Keeps mappings whose provider name contains the given text and takes the first
			// character of Name. For example, "Z:" becomes "Z".
			var mappedSyteraDiskLetters = queryScope.Get()
				.Cast<ManagementBaseObject>()
				.Select(queryObj => new { queryObj, providerName = queryObj[ProviderNameKey].ToString() })
				.Where(disk => disk.providerName.Contains(syteraProviderName))
				.Select(disk => disk.queryObj[NameKey].ToString().First().ToString())
				.ToList();

			Log.For(typeof(MapDriveService)).Info("Mapped Sytera Disk Letters:");
			mappedSyteraDiskLetters.ForEach(it => Log.For(typeof(MapDriveService)).Info(it));

			var knownDrives = DataHelper.Get();

			foreach (var mappedSyteraDiskLetter in mappedSyteraDiskLetters)
			{
				// Contains lets a bare letter such as "Z" match a stored "Z:". Letters DataHelper
				// does not know are unmapped here.
				if (knownDrives.Exists(drive => drive.UserDriveLetter.Contains(mappedSyteraDiskLetter))) continue;

				MapDriveHelper.UnmapDrive(mappedSyteraDiskLetter);
			}

			// Drops those same letters so the comparison below only covers known mappings.
			mappedSyteraDiskLetters.RemoveAll(letter => !knownDrives.Exists(drive => drive.UserDriveLetter.Contains(letter)));

			Log.For(typeof(MapDriveService)).Info("Mapped Sytera Disk Letters:");
			mappedSyteraDiskLetters.ForEach(it => Log.For(typeof(MapDriveService)).Info(it));

			var cloudDisksNames = rootFolders
				.Select(it => it.DriveLetter.First().ToString()).ToList();

			Log.For(typeof(MapDriveService)).Info("Cloud Folders Disk Letters:");
			cloudDisksNames.ForEach(it => Log.For(typeof(MapDriveService)).Info(it));

			// Example: mapped {Z, Y} and cloud {Y, X} give new {X} and remove {Z}.
			var newDiskNames = cloudDisksNames.Except(mappedSyteraDiskLetters).ToList();
			Log.For(typeof(MapDriveService)).Info("New Disk Letters:");
			newDiskNames.ForEach(it => Log.For(typeof(MapDriveService)).Info(it));

			var disksToRemove = mappedSyteraDiskLetters.Except(cloudDisksNames).ToList();

			Log.For(typeof(MapDriveService)).Info("Removed Disk Letters:");
			disksToRemove.ForEach(it => Log.For(typeof(MapDriveService)).Info(it));

			if (disksToRemove.Any())
			{
				foreach (var diskLetter in disksToRemove)
				{
					Log.For(typeof(MapDriveService)).Info($"Try to unmap disk: {diskLetter}");
					MapDriveHelper.UnmapDrive($"{diskLetter}:");
				}
			}

			Exception lastException = null;

			if (newDiskNames.Any())
			{
				foreach (var newDiskLetter in newDiskNames)
				{
					try
					{
						Log.For(typeof(MapDriveService)).Info($"Try to get folder for letter: {newDiskLetter}");
						// Compares the whole DriveLetter to the one-character name. No exact match
						// throws below, and more than one match throws from SingleOrDefault.
						// Either way the error is recorded for this letter.
						var cloudFolder = rootFolders.SingleOrDefault(it => it.DriveLetter == newDiskLetter.ToString());

						if (cloudFolder == null)
						{
							throw new MapDriveServiceException(
								$"Could not find cloud folder by disk name");
						}

						// Read fresh on each pass, so a letter mapped earlier in this loop counts
						// as taken.
						var occupiedDiskLetters = DriveInfo.GetDrives().Select(x => x.Name.ToUpper().First()).ToList();

						var newLetter = newDiskLetter;
						if (occupiedDiskLetters.Contains(newLetter[0]))
						{
							Log.For(typeof(MapDriveService)).Info($"Letter {newLetter} already occupied");
							// MapDrive receives both the wanted letter and the letter actually
							// used.
							newLetter = MapDriveHelper.GetAvailableDriveLetter(newDiskNames.Select(it => it[0]));
						}



						Log.For(typeof(MapDriveService)).Info($"Try to map disk: {newLetter} by url: {cloudFolder.Url}");
						var url = cloudFolder.Url.Split('/')[2];
						credentialService.Create(url, CredentialManagement.CredentialType.DomainPassword, credentials.Username,
							credentials.Password);

						MapDriveHelper.MapDrive(credentials.Username, credentials.Password, newDiskLetter, newLetter, cloudFolder.Url);
					}
					catch (Exception ex)
					{
						lastException = ex;
						Log.For(typeof(MapDriveService)).Error($"Skip error for letter: {newDiskLetter}", ex);
					}
				}
			}

			if (lastException != null)
			{
				// Earlier failures appear only in the log; the caller sees only the last one.
				throw lastException;
			}
		}
	}
}
