using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Base;
using TalleRex.EnterpriseServer.Base.WindowsAgent.DeviceHealth;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Infos;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.WindowsAgent.Helpers;
using Newtonsoft.Json;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent.DeviceHealth
{
	/// <summary>
	/// Persists the per-device health-score roll-ups, one JSON blob pair per
	/// device in the device's own Azure IoT Hub storage:
	///
	/// <code>
	/// device-stats/{deviceGuid}/current.json   latest scoreable day
	/// device-stats/{deviceGuid}/yearly.json    daily / monthly / trailing-year
	/// </code>
	///
	/// <para>
	/// Each experience day (UTC) in the requested window is rebuilt from scratch
	/// from the telemetry and DEX events read for the ingest window, so late
	/// arrivals are picked up when a day is rolled up again. Hardware facts
	/// (RAM, TPM, CPU compatibility, machine age) are read from the device's
	/// InfoJson.
	/// </para>
	/// </summary>
	public class DeviceStatsService : IDeviceStatsService
	{
		private const int SchemaVersion = 1;
		private const int MaxDailyPoints = 365;
		private const int MaxMonthlyPoints = 12;
		private const int MaxCriticalIncidents = 100;

		/// <summary>
		/// Used when a device has no explicit "orphaned after N days" setting.
		/// See <see cref="EffectiveOrphanDays"/>.
		/// </summary>
		private const int DefaultOrphanDays = 90;

		/// <summary>
		/// Slop added past the end of the last experience day so an event stamped
		/// shortly after midnight is still read.
		/// </summary>
		private const int LateArrivalGraceDays = 1;

		/// <summary>Optimistic concurrency attempts for the read-modify-write of yearly.json.</summary>
		private const int YearlyWriteAttempts = 4;

		private const double TelemetryIntervalMinutes = 5.0;

		/// <summary>RAM values this close to zero are treated as unknown, not tiny.</summary>
		private const double RamUnknownTolerance = 0.01;

		/// <summary>Length of a mean Gregorian year, in days.</summary>
		private const double DaysPerYear = 365.25;

		private const int MaxProblemDeviceNamesLogged = 200;

		private const int TopIssueTextMaxLength = 500;

		private const string RootPrefix = "device-stats/";

		private readonly IDbContextFactory _dbContextFactory;
		private readonly WindowsAgentDataProvider _windowsAgentDataProvider;
		private readonly AzureIoTHub _azureIoTHub;

		/// <summary>
		/// Notified from <see cref="UpdateDeviceInfoScore"/> whenever a device's
		/// score is recorded; resolved lazily through <see cref="Defer{T}"/>.
		/// </summary>
		private readonly Defer<IDeviceAutoDeepDiveService> _autoDeepDive;

		public DeviceStatsService(
			IDbContextFactory dbContextFactory,
			WindowsAgentDataProvider windowsAgentDataProvider,
			AzureIoTHub azureIoTHub,
			Defer<IDeviceAutoDeepDiveService> autoDeepDive)
		{
			_dbContextFactory = dbContextFactory;
			_windowsAgentDataProvider = windowsAgentDataProvider;
			_azureIoTHub = azureIoTHub;
			_autoDeepDive = autoDeepDive;
		}

		#region IDeviceStatsService

		/// <inheritdoc />
		public async Task<int> AggregateFleetAsync(IReadOnlyCollection<int> orgItemIds,
			DateTime windowStartUtc, DateTime windowEndUtc, ITaskManager taskManager,
			CancellationToken cancellationToken)
		{
			// Days run from the start date's midnight up to, but not including, the end date's
			// midnight. A window from 2024-03-01 10:00 to 2024-03-03 00:00 gives two days, 03-01
			// and 03-02. A window that begins and ends on the same date gives none.
			List<DateTime> experienceDays = EnumerateDays(windowStartUtc, windowEndUtc);

			if (experienceDays.Count == 0)
			{
				taskManager.WriteWarning($"DeviceStatsService: the requested window covers no whole day; " +
						$"nothing to do ({windowStartUtc:u} .. {windowEndUtc:u}).");

				return 0;
			}

			var devices = LoadActiveDevices(orgItemIds);

			taskManager.Write($"DeviceStatsService: {devices.Count} device(s) across {orgItemIds.Count} organization(s), " +
					$"rolling up {experienceDays.Count} experience day(s) " +
					$"{experienceDays[0]:yyyy-MM-dd} .. {experienceDays[^1]:yyyy-MM-dd}.");

			if (devices.Count == 0)
			{
				return 0;
			}

			DateTime ingestStartUtc = experienceDays[0];
			// The ingest window runs one day plus LateArrivalGraceDays past the last experience
			// day. For a last day of 03-02 it ends at 03-04 00:00, so a record that arrives just
			// after midnight is still read.
			DateTime ingestEndUtc = experienceDays[^1].AddDays(1 + LateArrivalGraceDays);
			DateTime nowUtc = DateTime.UtcNow;

			// The ingest end is capped at the current time, so the read never asks for the future.
			// Both the hardware age and the critical-update age are measured against this capped
			// end.
			if (ingestEndUtc > nowUtc)
				ingestEndUtc = nowUtc;

			// A device whose last check-in is older than its orphan threshold
			// is not rolled up; it is only logged and flagged below.
			var orphanedDevices = new List<DeviceRollupTarget>();

			// No IoT Hub identity at all: nothing here can receive the
			// device's telemetry.
			var noIoTIdentityDevices = new List<DeviceRollupTarget>();

			// The per-device connection string lookup
			// (WindowsAgentDataProvider) came back empty.
			var noConnectionStringDevices = new List<DeviceRollupTarget>();

			// A connection string was found, but AzureIoTHub[connectionString]
			// didn't resolve to a configured hub (IsNull).
			var hubNotConfiguredDevices = new List<DeviceRollupTarget>();

			// An exception escaped the per-device rollup for this device.
			var failedDevices = new List<DeviceRollupTarget>();

			var noScoreableDayDevices = new List<string>();

			// Devices are grouped by the IoT Hub connection string their stats
			// live in, so each hub's blobs are read once for all of its devices.
			var groupsByConnectionString = new Dictionary<string, List<DeviceRollupTarget>>(StringComparer.Ordinal);

			foreach (var device in devices)
			{
				if (device.IsOrphaned)
				{
					orphanedDevices.Add(device);
					continue;
				}

				if (string.IsNullOrEmpty(device.IoTName))
				{
					noIoTIdentityDevices.Add(device);
					continue;
				}

				string connectionString = _windowsAgentDataProvider.GetAzureIotConnectionString(device.Id);

				if (string.IsNullOrEmpty(connectionString))
				{
					noConnectionStringDevices.Add(device);
					continue;
				}

				// The grouping key is compared ordinally. Two connection strings that differ only
				// in case or whitespace become separate groups, and each group reads its blobs
				// separately.
				if (!groupsByConnectionString.TryGetValue(connectionString, out var group))
				{
					group = new List<DeviceRollupTarget>();
					groupsByConnectionString[connectionString] = group;
				}

				group.Add(device);
			}

			int processed = 0;
			int failed = 0;

			foreach (var hubGroup in groupsByConnectionString)
			{
				// Cancellation is checked once per hub and again per device. An
				// OperationCanceledException is rethrown and never counted as a device failure.
				cancellationToken.ThrowIfCancellationRequested();
				taskManager.InterruptionPoint();

				AzureIoTHubItem hub = _azureIoTHub[hubGroup.Key];

				if (hub.IsNull)
				{
					taskManager.WriteWarning($"DeviceStatsService: IoT connection is not configured for {hubGroup.Value.Count} device(s); skipping.");
					hubNotConfiguredDevices.AddRange(hubGroup.Value);
					continue;
				}

				// Empty IoT names were already diverted to noIoTIdentityDevices, so this filter is
				// a second guard on the names handed to the batch read.
				List<string> iotNames = hubGroup.Value.Select(d => d.IoTName).Where(n => !string.IsNullOrEmpty(n)).ToList();

				// One bucket set per device, keyed by its IoT Hub identity: that
				// is the identity the read callbacks hand back.
				var byDevice = new Dictionary<string, DeviceDayBuckets>(StringComparer.Ordinal);
				// A single day set is shared by every device's buckets. A record whose experience
				// day is not in it is rejected by AddTelemetry or AddDexEvent and counted as late.
				var experienceDaySet = new HashSet<DateTime>(experienceDays);

				foreach (string iotName in iotNames)
				{
					byDevice[iotName] = new DeviceDayBuckets(experienceDaySet);
				}

				int lateTelemetry = 0;
				int lateDex = 0;

				// One blob pass for the whole hub; records whose experience day
				// is outside the rolled-up range are counted and ignored.
				hub.ReadTelemetryAndDexBatch(iotNames, ingestStartUtc, ingestEndUtc,
					(ioTName, sample) =>
					{
						// The callbacks may hand back an identity that is not in byDevice. Such
						// records are dropped silently and are not counted as late.
						if (byDevice.TryGetValue(ioTName, out var buckets))
						{
							if (!buckets.AddTelemetry(sample))
								lateTelemetry++;
						}
					},
					(ioTName, dexEvent) =>
					{
						if (byDevice.TryGetValue(ioTName, out var buckets))
						{
							if (!buckets.AddDexEvent(dexEvent))
								lateDex++;
						}
					});
				taskManager.Write($"DeviceStatsService: read ingest window {ingestStartUtc:u} .. {ingestEndUtc:u} for " +
						$"{iotNames.Count} device(s) in a single blob pass.");

				if (lateTelemetry > 0 || lateDex > 0)
				{
					taskManager.Write($"DeviceStatsService: ignored {lateTelemetry} telemetry sample(s) " +
							$"and {lateDex} DEX event(s) whose experience day is outside the " +
							$"rolled-up range.");
				}

				foreach (DeviceRollupTarget device in hubGroup.Value)
				{
					cancellationToken.ThrowIfCancellationRequested();
					taskManager.InterruptionPoint();

					try
					{
						// When the device has no buckets, deviceBuckets stays null.
						// AggregateAndWriteDeviceAsync then reads null telemetry and DEX events
						// for every day through its null-conditional calls.
						byDevice.TryGetValue(device.IoTName, out DeviceDayBuckets deviceBuckets);

						bool wrote = await AggregateAndWriteDeviceAsync(hub, device, deviceBuckets,
							experienceDays, ingestStartUtc, ingestEndUtc);

						// A device that returns false is still counted in processed. It appears in
						// the no-scoreable-day log, not among the failures.
						if (!wrote)
						{
							noScoreableDayDevices.Add(device.Name ?? $"#{device.Id}");
						}

						processed++;
					}
					catch (OperationCanceledException)
					{
						throw;
					}
					catch (Exception e)
					{
						// A failure in one device is logged and the loop moves on to the next.
						// Days already written for that device before the exception stay in place.
						failed++;
						failedDevices.Add(device);

						taskManager.WriteError(e, $"DeviceStatsService: failed to roll up device {device.Id} " +
								$"({device.Name}); continuing.");
					}
				}
			}

			taskManager.Write($"DeviceStatsService: rolled up {processed} of {devices.Count} device(s) " +
					$"across {experienceDays.Count} day(s).");

			if (failed > 0)
			{
				taskManager.WriteWarning($"DeviceStatsService: {failed} device(s) failed and have NO rows " +
						$"for this run; their days remain missing until a backfill runs.");
			}

			LogProblemDevices(taskManager,
					"Device has not checked in for longer than its orphan threshold",
					orphanedDevices, isWarning: false);

			LogProblemDevices(taskManager,
					"Device has never been enrolled for telemetry (no IoT Hub identity)",
					noIoTIdentityDevices, isWarning: false);

			LogProblemDevices(taskManager,
					"Device has no Azure IoT connection string configured",
					noConnectionStringDevices);

			LogProblemDevices(taskManager,
					"IoT hub connection not configured",
					hubNotConfiguredDevices);

			LogProblemDevices(taskManager,
					"Rollup failed with an exception",
					failedDevices);

			LogProblemDevices(taskManager,
					"No scoreable day this run even with the never-scored-device relaxed fallback " +
					"(device stays on its last known score if it had one, or keeps showing no stats at all)",
					noScoreableDayDevices, isWarning: false);

			// Records each group's issue on the devices' info rows.
			SetRollupIssues(orphanedDevices, DexRollupIssue.DeviceOrphaned);
			SetRollupIssues(noIoTIdentityDevices, DexRollupIssue.NoIoTIdentity);
			SetRollupIssues(noConnectionStringDevices, DexRollupIssue.NoConnectionString);
			SetRollupIssues(hubNotConfiguredDevices, DexRollupIssue.HubNotConfigured);
			SetRollupIssues(failedDevices, DexRollupIssue.RollupFailed);

			return processed;
		}

		/// <summary>
		/// Logs one line for a problem group, listing at most
		/// <see cref="MaxProblemDeviceNamesLogged"/> device names.
		/// </summary>
		private static void LogProblemDevices(ITaskManager taskManager, string problem, List<string> deviceNames,
			bool isWarning = true)
		{
			if (deviceNames.Count == 0)
				return;

			// Only the first MaxProblemDeviceNamesLogged names are listed, and the rest are
			// counted. With 250 names the line lists 200 and ends with ", ... and 50 more".
			List<string> shownNames = deviceNames.Count > MaxProblemDeviceNamesLogged
					? deviceNames.Take(MaxProblemDeviceNamesLogged).ToList()
					: deviceNames;

			string moreSuffix = deviceNames.Count > shownNames.Count
					? $", ... and {deviceNames.Count - shownNames.Count} more"
					: "";

			string message = $"DeviceStatsService: {problem} (total {deviceNames.Count}): " +
					$"{string.Join(", ", shownNames)}{moreSuffix}";

			if (isWarning)
			{
				taskManager.WriteWarning(message);
				return;
			}

			taskManager.Write(message);
		}

		private static void LogProblemDevices(ITaskManager taskManager, string problem, List<DeviceRollupTarget> devices,
			bool isWarning = true)
		{
			LogProblemDevices(taskManager, problem, devices.Select(d => d.Name ?? $"#{d.Id}").ToList(), isWarning);
		}

		/// <summary>
		/// Persists <paramref name="issue"/> for <paramref name="devices"/> with a
		/// single SaveChanges, inserting a <see cref="DeviceInfoEntity"/> row for
		/// any device that doesn't have one yet.
		/// </summary>
		private void SetRollupIssues(List<DeviceRollupTarget> devices, DexRollupIssue issue)
		{
			if (devices.Count == 0)
				return;

			using var db = _dbContextFactory.Create();

			var ids = devices.Select(d => d.Id).ToList();

			// All existing rows are loaded in one query. A row inserted in the loop is added to
			// the dictionary, so a device listed twice gets only one new row.
			var existing = db.DeviceInfo.Where(x => ids.Contains(x.Id))
					.ToDictionary(x => x.Id);

			foreach (var device in devices)
			{
				if (!existing.TryGetValue(device.Id, out var entity))
				{
					entity = new DeviceInfoEntity { Id = device.Id, Guid = device.Guid };
					db.DeviceInfo.Add(entity);
					existing[device.Id] = entity;
				}

				// Only the issue column is written. The score columns of an existing row are left
				// as they were.
				entity.DexRollupIssue = (byte)issue;
			}

			db.SaveChanges();
		}

		/// <summary>
		/// Persists <paramref name="issue"/> for one device - the single-device
		/// counterpart of <see cref="SetRollupIssues(List{DeviceRollupTarget}, DexRollupIssue)"/>.
		/// </summary>
		private void SetRollupIssue(int deviceId, Guid deviceGuid, DexRollupIssue issue)
		{
			using var db = _dbContextFactory.Create();

			var entity = db.DeviceInfo.FirstOrDefault(x => x.Id == deviceId);

			if (entity == null)
			{
				entity = new DeviceInfoEntity { Id = deviceId, Guid = deviceGuid };
				db.DeviceInfo.Add(entity);
			}

			entity.DexRollupIssue = (byte)issue;
			db.SaveChanges();
		}

		/// <summary>
		/// One calendar day per element - midnight-aligned,
		/// inclusive of <paramref name="windowStartUtc"/>'s own date,
		/// exclusive of <paramref name="windowEndUtc"/>'s own date.
		/// </summary>
		internal static List<DateTime> EnumerateDays(DateTime windowStartUtc, DateTime windowEndUtc)
		{
			var days = new List<DateTime>();

			// Comparing dates, not timestamps, means a partial first day counts as a whole day,
			// while a partial last day is dropped.
			for (DateTime day = windowStartUtc.Date; day < windowEndUtc.Date; day = day.AddDays(1))
			{
				days.Add(day);
			}

			return days;
		}

		/// <summary>
		/// Builds one rollup per experience day. When no day is scoreable and the
		/// device has never been scored, the suppressed days are rescored without
		/// the sample coverage minimum. The latest scoreable day is written to
		/// current.json, every day is folded into yearly.json, and the latest day
		/// either updates the device's Device_Info score or flags it as having no
		/// scoreable day. Returns whether a scoreable day was found.
		/// </summary>
		private async Task<bool> AggregateAndWriteDeviceAsync(AzureIoTHubItem hub, DeviceRollupTarget device,
			DeviceDayBuckets buckets, List<DateTime> experienceDays, DateTime ingestStartUtc, DateTime ingestEndUtc)
		{
			// Hardware context is computed once for this device: InfoJson is
			// whole-device state, identical for every day of this run's window.
			var hardware = BuildHardwareContext(device.Info, ingestEndUtc);
			// Both contexts are measured against the capped ingest end, so every day in the run
			// shares the same hardware age and critical-update age.
			var updateHealth = BuildUpdateHealthContext(device, ingestEndUtc);

			var rollups = new List<DeviceStatsRollup>(experienceDays.Count);

			foreach (var experienceDay in experienceDays)
			{
				var dayEnd = experienceDay.AddDays(1);
				// A null buckets value gives null telemetry and events here. The aggregators then
				// receive null for that day.
				DeviceTelemetrySeries telemetry = buckets?.Telemetry(experienceDay);
				List<DeviceDexEventReportItem> dexEvents = buckets?.DexEvents(experienceDay);

				TelemetryAggregates aggregates = TelemetryAggregator.Aggregate(
						telemetry, experienceDay, dayEnd, TelemetryIntervalMinutes);

				DexStats dexStats = DexAggregator.Aggregate(dexEvents);

				DexScoreResult score = HealthScoreCalculator.Compute(aggregates, dexStats, hardware, updateHealth);

				rollups.Add(new DeviceStatsRollup
				{
					Meta = new DeviceStatsMeta
					{
						SchemaVersion = SchemaVersion,
						DeviceGuid = device.Guid,
						IoTDeviceId = device.IoTName,
						DeviceName = device.Name,
						WindowStartUtc = experienceDay,
						WindowEndUtc = dayEnd,
						IngestWindowStartUtc = ingestStartUtc,
						IngestWindowEndUtc = ingestEndUtc,
						GeneratedAtUtc = DateTime.UtcNow,
						TaskVersion = 3
					},
					HealthScore = score,
					Cpu = aggregates.Cpu,
					Memory = aggregates.Memory,
					Paging = aggregates.Paging,
					Drives = aggregates.Drives,
					Network = aggregates.Network,
					Gpu = aggregates.Gpu,
					Wifi = aggregates.Wifi,
					DiskQueue = aggregates.DiskQueue,
					Samples = aggregates.Samples,
					Dex = dexStats
				});
			}

			// The snapshot is the latest non-suppressed day, which need not be the last day in the
			// window.
			var currentSnapshot = rollups.LastOrDefault(r => !r.HealthScore.Suppressed);

			// A device that has never been scored and has no day dense enough to
			// score this run gets its suppressed days rescored without the
			// sample coverage minimum.
			if (currentSnapshot == null && !device.HasPriorScore)
			{
				foreach (var rollup in rollups)
				{
					if (rollup.HealthScore.Suppressed)
					{
						// The aggregates are rebuilt from the stored rollup fields rather than
						// recomputed from samples. With a coverage minimum of 0.0, a day is no
						// longer suppressed for sparse samples alone.
						rollup.HealthScore = HealthScoreCalculator.Compute(
								new TelemetryAggregates
								{
									Cpu = rollup.Cpu,
									Memory = rollup.Memory,
									Paging = rollup.Paging,
									Drives = rollup.Drives,
									Network = rollup.Network,
									Gpu = rollup.Gpu,
									Wifi = rollup.Wifi,
									DiskQueue = rollup.DiskQueue,
									Samples = rollup.Samples
								},
								rollup.Dex,
								hardware,
								updateHealth,
								minScoringCoverage: 0.0);
					}
				}

				currentSnapshot = rollups.LastOrDefault(r => !r.HealthScore.Suppressed);
			}

			if (currentSnapshot != null)
			{
				// When no day is scoreable, current.json is not written. The previous snapshot, if
				// any, stays in place.
				await hub.UploadDeviceStatsJsonAsync(CurrentPath(device.Guid), JsonConvert.SerializeObject(currentSnapshot));
			}

			// yearly.json receives every day, suppressed or not. It is written after current.json,
			// so a failure here leaves a new current.json beside an old yearly.json.
			await UpdateYearlyAsync(hub, device.Guid, rollups);

			// The latest day decides the device's stored score: a suppressed
			// day still reaches yearly.json above, but it never becomes the
			// device's reported score.
			var latest = rollups[^1];

			if (!latest.HealthScore.Suppressed)
			{
				UpdateDeviceInfoScore(device.Id, device.Guid, latest.HealthScore, latest.Meta.GeneratedAtUtc);
			}
			else
			{
				SetRollupIssue(device.Id, device.Guid, DexRollupIssue.InsufficientCoverage);
			}

			return currentSnapshot != null;
		}

		/// <summary>
		/// Folds one device's roll-ups into its yearly.json using an
		/// optimistic-concurrency retry on the blob's ETag.
		/// <paramref name="rollups"/> is one device's oldest-first batch
		/// (see <see cref="AggregateAndWriteDeviceAsync"/>).
		/// </summary>
		private async Task UpdateYearlyAsync(AzureIoTHubItem hub, Guid deviceGuid, List<DeviceStatsRollup> rollups)
		{
			string path = YearlyPath(deviceGuid);

			for (int attempt = 1; ; attempt++)
			{
				// Every attempt re-reads the blob and refolds all rollups onto the fresh copy.
				// This way a concurrent writer's days are kept rather than overwritten.
				var read = await hub.DownloadDeviceStatsJsonWithETagAsync(path);

				// A missing or empty blob deserialises to null. FoldIntoYearly then starts a new
				// summary.
				var existing = string.IsNullOrEmpty(read.Json)
						? null
						: JsonConvert.DeserializeObject<DeviceStatsYearlySummary>(read.Json);

				foreach (var rollup in rollups)
				{
					existing = FoldIntoYearly(existing, rollup, rollup.Meta.WindowStartUtc);
				}

				bool written = await hub.UploadDeviceStatsJsonIfMatchAsync(
						path, JsonConvert.SerializeObject(existing), read.ETag);

				if (written)
					return;

				// After YearlyWriteAttempts failed matches, the exception is caught per device in
				// AggregateFleetAsync and the device is counted as failed.
				if (attempt >= YearlyWriteAttempts)
				{
					throw new InvalidOperationException(
							$"Device-stats yearly summary for {deviceGuid:D} was modified concurrently by " +
							$"another writer {YearlyWriteAttempts} times in a row; giving up rather than " +
							$"overwriting the other writer's days. Check for duplicate rollup schedules.");
				}
			}
		}

		/// <summary>
		/// Pure folding logic kept separate from the blob plumbing above.
		/// </summary>
		private static DeviceStatsYearlySummary FoldIntoYearly(
			DeviceStatsYearlySummary existing, DeviceStatsRollup rollup, DateTime dayUtc)
		{
			var summary = existing ?? new DeviceStatsYearlySummary();

			var point = new DeviceStatsDailyPoint
			{
				DateUtc = dayUtc,
				ScoreOverall = rollup.HealthScore.Overall,
				Band = rollup.HealthScore.Band,
				Suppressed = rollup.HealthScore.Suppressed,
				CpuAvgPercent = rollup.Cpu?.AvgPercent ?? 0,
				CpuP95Percent = rollup.Cpu?.P95Percent ?? 0,
				MemoryP95UsedPercent = rollup.Memory?.P95UsedPercent ?? 0,
				WorstDriveFreePercent = HealthScoreCalculator.WorstDriveFreePercent(rollup.Drives),
				DiskQueueP95Length = rollup.DiskQueue?.P95Length ?? 0,
				GpuP95Percent = rollup.Gpu?.P95Percent ?? 0,
				DexTotalEvents = rollup.Dex?.TotalEvents ?? 0,
				DexCriticalEvents = rollup.Dex?.CriticalCount ?? 0,
				GapRatio = rollup.Samples?.GapRatio ?? 0
			};

			// Any existing point for the same date is replaced, so rolling up a day again never
			// duplicates it. The comparison uses dayUtc as given, which is midnight from
			// EnumerateDays.
			var daily = (summary.Daily ?? Array.Empty<DeviceStatsDailyPoint>())
					.Where(p => p.DateUtc.Date != dayUtc)
					.Append(point)
					.OrderBy(p => p.DateUtc)
					.ToList();

			// Only the newest MaxDailyPoints days are kept, by date. For example, 370 points are
			// cut to the last 365.
			if (daily.Count > MaxDailyPoints)
			{
				daily = daily.Skip(daily.Count - MaxDailyPoints).ToList();
			}

			summary.Daily = daily.ToArray();
			// Months are rebuilt from the trimmed daily list, so a month that is partly cut off
			// reports only its remaining days.
			summary.ByMonth = RollupMonths(daily, DateTime.UtcNow);

			// The 365-day cutoff is taken from the day being folded, not from today. When older
			// days are folded later, incidents pruned by a newer day are not restored.
			summary.CriticalIncidents365d = MergeCriticalIncidents(
					summary.CriticalIncidents365d, rollup.Dex?.CriticalEvents, dayUtc);

			// Meta holds the meta of the last rollup folded, which is the newest day of the batch.
			summary.Meta = rollup.Meta;

			return summary;
		}

		/// <summary>
		/// Rebuilds every month present in <paramref name="daily"/> from scratch,
		/// so a late day that revises an earlier month is reflected, and keeps the
		/// last <see cref="MaxMonthlyPoints"/> months.
		/// </summary>
		private static DeviceStatsMonthlyPoint[] RollupMonths(List<DeviceStatsDailyPoint> daily, DateTime todayUtc)
		{
			// DaysCovered counts suppressed days too. AvgScore, WorstBand and the averages use
			// scored days only, and they are 0 or default when none scored.
			return daily.GroupBy(p => new { p.DateUtc.Year, p.DateUtc.Month })
					.OrderBy(g => g.Key.Year).ThenBy(g => g.Key.Month)
					.Select(g =>
					{
						var scored = g.Where(p => !p.Suppressed).ToList();

						// Lowest known worst-drive free percentage among the
						// scored days; null when no drive was ever known.
						double? minDriveFree = null;

						foreach (var p in scored)
						{
							if (p.WorstDriveFreePercent is double freePercent
									&& (minDriveFree is null || freePercent < minDriveFree.Value))
							{
								minDriveFree = freePercent;
							}
						}

						return new DeviceStatsMonthlyPoint
						{
							Year = g.Key.Year,
							Month = g.Key.Month,
							DaysCovered = g.Count(),
							DaysMissing = MissingDaysInMonth(g.Key.Year, g.Key.Month, g.Select(p => p.DateUtc), todayUtc),
							DaysSuppressed = g.Count() - scored.Count,
							AvgScore = scored.Count > 0 ? Math.Round(scored.Average(p => p.ScoreOverall), 1) : 0,
							WorstBand = scored.Count > 0 ? scored.Max(p => p.Band) : default,
							AvgCpuP95Percent = scored.Count > 0 ? Math.Round(scored.Average(p => p.CpuP95Percent), 1) : 0,
							AvgMemoryP95UsedPercent = scored.Count > 0 ? Math.Round(scored.Average(p => p.MemoryP95UsedPercent), 1) : 0,
							MinDriveFreePercent = minDriveFree is double freeMin ? Math.Round(freeMin, 1) : null,
							DexTotalEvents = g.Sum(p => p.DexTotalEvents),
							DexCriticalEvents = g.Sum(p => p.DexCriticalEvents)
						};
					})
					.TakeLast(MaxMonthlyPoints)
					.ToArray();
		}

		/// <summary>
		/// Count of calendar days in (<paramref name="year"/>, <paramref name="month"/>) with no row at all in
		/// <paramref name="presentDays"/>. Days from <paramref name="todayUtc"/> onward are not counted,
		/// since they can't have been recorded yet.
		/// </summary>
		internal static int MissingDaysInMonth(int year, int month, IEnumerable<DateTime> presentDays, DateTime todayUtc)
		{
			var daySet = new HashSet<DateTime>(presentDays.Select(d => d.Date));
			// Counting stops at yesterday. A month that is still running counts only the days
			// before today, and a month wholly after yesterday counts zero.
			var monthEnd = new DateTime(year, month, DateTime.DaysInMonth(year, month));
			var monthStart = new DateTime(year, month, 1);
			var scheduleEnd = todayUtc.Date.AddDays(-1);

			if (monthEnd > scheduleEnd)
				monthEnd = scheduleEnd;

			int missing = 0;

			for (var day = monthStart; day <= monthEnd; day = day.AddDays(1))
			{
				if (!daySet.Contains(day))
					missing++;
			}

			return missing;
		}

		private static DexCriticalEvent[] MergeCriticalIncidents(
			DexCriticalEvent[] existing, DexCriticalEvent[] newEvents, DateTime dayUtc)
		{
			// Incidents older than 365 days before dayUtc are dropped. The newest
			// MaxCriticalIncidents are kept, newest first, and null entries are removed.
			var cutoff = dayUtc.AddDays(-365);

			return (existing ?? Array.Empty<DexCriticalEvent>())
					.Concat(newEvents ?? Array.Empty<DexCriticalEvent>())
					.Where(e => e != null && e.OccurredAt >= cutoff)
					.OrderByDescending(e => e.OccurredAt)
					.Take(MaxCriticalIncidents)
					.ToArray();
		}

		/// <summary>
		/// Persists a freshly computed (non-suppressed) health score onto the
		/// device's Device_Info row, inserting the row if the device has none
		/// yet, clears any rollup issue and notifies the auto deep-dive service
		/// of the recorded band.
		/// </summary>
		private void UpdateDeviceInfoScore(int deviceId, Guid deviceGuid, DexScoreResult score, DateTime generatedUtc)
		{
			using var db = _dbContextFactory.Create();

			var deviceInfo = db.DeviceInfo.FirstOrDefault(x => x.Id == deviceId);

			// The band as stored before this write; null for a new row or one
			// that was never scored.
			DexBand? previousBand = null;

			if (deviceInfo == null)
			{
				deviceInfo = new DeviceInfoEntity { Id = deviceId, Guid = deviceGuid };
				db.DeviceInfo.Add(deviceInfo);
			}
			else if (deviceInfo.DexGeneratedUtc.HasValue && deviceInfo.DexBand.HasValue)
			{
				// Only trusted when DexGeneratedUtc is also set.
				previousBand = (DexBand)deviceInfo.DexBand.Value;
			}

			deviceInfo.DexScoreOverall = score.Overall;
			deviceInfo.DexBand = (byte)score.Band;
			deviceInfo.DexReasons = (int)score.Reasons;

			deviceInfo.TopIssueFactor = score.WorstReason.HasValue ? (short?)score.WorstReason.Value : null;
			deviceInfo.TopIssueText = TruncateTopIssueText(score.TopIssues?.FirstOrDefault());

			deviceInfo.DexGeneratedUtc = generatedUtc;

			// This device's rollup just succeeded - clear any issue indicator
			// a previous run may have left.
			deviceInfo.DexRollupIssue = (byte)DexRollupIssue.None;

			// The deep-dive notice is sent only after the row is saved. If SaveChanges throws, no
			// notice is sent.
			db.SaveChanges();

			_autoDeepDive.Value.OnBandRecorded(deviceId, previousBand, score);
		}

		/// <summary>Cuts <paramref name="text"/> to at most <see cref="TopIssueTextMaxLength"/> characters.</summary>
		private static string TruncateTopIssueText(string text)
		{
			if (text == null || text.Length <= TopIssueTextMaxLength)
				return text;

			return text.Substring(0, TopIssueTextMaxLength);
		}

		#endregion

		#region Reading

		/// <inheritdoc />
		public async Task<DeviceStatsRollup> GetLatestAsync(Guid deviceGuid)
		{
			AzureIoTHubItem hub = ResolveHub(deviceGuid);

			if (hub == null)
				return null;

			string json = await hub.DownloadDeviceStatsJsonAsync(CurrentPath(deviceGuid));

			return string.IsNullOrEmpty(json) ? null : JsonConvert.DeserializeObject<DeviceStatsRollup>(json);
		}

		/// <inheritdoc />
		public async Task<DeviceStatsYearlySummary> GetYearlyAsync(Guid deviceGuid)
		{
			AzureIoTHubItem hub = ResolveHub(deviceGuid);

			if (hub == null)
				return null;

			string json = await hub.DownloadDeviceStatsJsonAsync(YearlyPath(deviceGuid));

			return string.IsNullOrEmpty(json) ? null : JsonConvert.DeserializeObject<DeviceStatsYearlySummary>(json);
		}

		/// <inheritdoc />
		public async Task<int> DeleteAllForDeviceAsync(Guid deviceGuid)
		{
			AzureIoTHubItem hub = ResolveHub(deviceGuid);

			if (hub == null)
				return 0;

			return await hub.DeleteDeviceStatsBlobsByPrefixAsync(DevicePrefix(deviceGuid));
		}

		#endregion

		#region Helpers

		private List<DeviceRollupTarget> LoadActiveDevices(IReadOnlyCollection<int> orgItemIds)
		{
			// The IDs are lifted to int? so that Contains matches the nullable OrganizationItemId
			// column.
			var ids = orgItemIds.Select(id => (int?)id).ToArray();
			var now = DateTime.UtcNow;

			using var db = _dbContextFactory.Create();

			// The query runs inside OpenCryptoKey. No decrypted setting values are read here. The
			// orphan threshold join below opens the key again for its own read.
			var rows = db.OpenCryptoKey(() =>
			{
				return db.Device
						.Where(d => ids.Contains(d.ItemID))
						.Select(d => new
						{
							Target = new DeviceRollupTarget
							{
								Id = d.ID,
								Guid = d.Guid,
								Name = d.Name,
								IoTName = d.IoTName,
								Info = EnterpriseServerContext.CYNEDEXDecryptBigString(d.DeviceInfo.Info),
								OsCaption = d.DeviceInfo.OsCaption,
								IsOperationSystemMeetSla = d.DeviceInfo.IsOperationSystemMeetSla,
								HasFailedUpdates = d.DeviceInfo.HasFailedUpdates,
								HasWuHealthError = d.DeviceInfo.HasWuHealthError,
								RebootPending = d.DeviceInfo.RebootPending,
								CriticalUpdatesEarliestDate = d.DeviceInfo.CriticalUpdatesEarliestDate,
								WuPolicyGpoManaged = d.DeviceInfo.WuPolicyGpoManaged,
								HasPriorScore = db.DeviceInfo.Any(i => i.Id == d.ID && i.DexScoreOverall != null)
							},
							d.LastHeartbeat
						})
						.ToList();
			});

			if (rows.Count == 0)
				return new List<DeviceRollupTarget>();

			// Every mapping is loaded into memory and then grouped. A device with several mappings
			// takes the first threshold found, and which one comes first is not specified.
			var orphanThresholdByDeviceId = db.OpenCryptoKey(() => db.DeviceSettingsMapping
					.Join(db.WinAgentSettingsValuesExpandedDecrypted, m => m.SettingId,
							s => s.SettingId, (m, s) => new { m.ID, s.NumberOfDaysBeforeOrphaned })
					.ToList())
					.GroupBy(x => x.ID)
					.ToDictionary(g => g.Key, g => g.First().NumberOfDaysBeforeOrphaned);

			foreach (var row in rows)
			{
				orphanThresholdByDeviceId.TryGetValue(row.Target.Id, out var configuredDays);
				int orphanDays = EffectiveOrphanDays(configuredDays);
				// A null LastHeartbeat compares false, so such a device is never marked orphaned.
				// The threshold is inclusive: a heartbeat exactly orphanDays old counts as
				// orphaned.
				row.Target.IsOrphaned = row.LastHeartbeat <= now.AddDays(-orphanDays);
			}

			return rows.Select(r => r.Target).ToList();
		}

		/// <summary>
		/// The orphan threshold to apply, or <see cref="DefaultOrphanDays"/> when
		/// this device's settings have no explicit (positive) value.
		/// </summary>
		internal static int EffectiveOrphanDays(int? configuredDays)
		{
			// Zero, negative and null all fall back to DefaultOrphanDays, so a device always has a
			// positive threshold.
			return configuredDays.HasValue && configuredDays.Value > 0 ? configuredDays.Value : DefaultOrphanDays;
		}

		/// <summary>
		/// Resolves a device GUID to its own IoT Hub.
		/// Null when the device, its connection string or the hub can't be found.
		/// </summary>
		private AzureIoTHubItem ResolveHub(Guid deviceGuid)
		{
			int deviceId;

			using (var db = _dbContextFactory.Create())
			{
				deviceId = db.Device.Where(d => d.Guid == deviceGuid).Select(d => d.ID).FirstOrDefault();
			}

			// FirstOrDefault gives 0 for an unknown GUID, so ID 0 means the device was not found.
			if (deviceId == 0)
				return null;

			string connectionString = _windowsAgentDataProvider.GetAzureIotConnectionString(deviceId);

			if (string.IsNullOrEmpty(connectionString))
				return null;

			AzureIoTHubItem hub = _azureIoTHub[connectionString];

			return hub.IsNull ? null : hub;
		}

		/// <summary>
		/// Reduces this device's InfoJson to the device-level facts the score
		/// calculator needs: total RAM, TPM presence, CPU compatibility and
		/// firmware age. Tolerant of every subfield being absent and of a wholly
		/// unparseable InfoJson - the score simply skips the factors whose
		/// inputs are missing.
		/// </summary>
		private static HardwareContext BuildHardwareContext(string infoJson, DateTime nowUtc)
		{
			var context = new HardwareContext();

			if (string.IsNullOrEmpty(infoJson))
				return context;

			SystemInfo systemInfo;

			try
			{
				// Only a JsonException is caught. Any other exception from deserialising
				// propagates to the caller.
				systemInfo = JsonConvert.DeserializeObject<AgentInfo>(infoJson)?.SystemInfo;
			}
			catch (JsonException)
			{
				return context;
			}

			if (systemInfo == null)
				return context;

			if (systemInfo.Tpm != null)
			{
				context.TpmPresent = systemInfo.Tpm.TpmPresent;
			}

			// A RAM value at or below RamUnknownTolerance leaves TotalRamGb unset. The score then
			// treats RAM as unknown instead of as tiny.
			if (systemInfo.System != null && systemInfo.System.TotalPhysicalMemoryGB > RamUnknownTolerance)
			{
				context.TotalRamGb = systemInfo.System.TotalPhysicalMemoryGB;
			}

			context.Win11CompatibleCpu = ParseWin11Compatible(systemInfo.System?.Windows11Compatibility);
			context.AgeYears = ParseAgeYears(systemInfo.Bios?.ReleaseDate, nowUtc);

			return context;
		}

		/// <summary>
		/// Reduces this device's already-loaded Windows servicing state to the
		/// <see cref="UpdateHealthContext"/> the score calculator needs.
		/// </summary>
		private static UpdateHealthContext BuildUpdateHealthContext(DeviceRollupTarget device, DateTime nowUtc)
		{
			var context = new UpdateHealthContext();

			// A device the agent never reported this OS state for at all
			// (OsCaption empty) gets an empty context.
			if (string.IsNullOrEmpty(device.OsCaption))
				return context;

			context.OsCaption = device.OsCaption;
			context.OsMeetsServicing = device.IsOperationSystemMeetSla;
			context.HasFailedUpdates = device.HasFailedUpdates;
			context.HasWuHealthError = device.HasWuHealthError;
			context.RebootPending = device.RebootPending;
			context.WuPolicyGpoManaged = device.WuPolicyGpoManaged;

			if (device.CriticalUpdatesEarliestDate.HasValue)
			{
				// The age is clamped at 0, so a future earliest date does not produce a negative
				// age. Whole days are counted between the dates.
				context.CriticalUpdateAgeDays = Math.Max(0,
						(int)(nowUtc.Date - device.CriticalUpdatesEarliestDate.Value.Date).TotalDays);
			}

			return context;
		}

		/// <summary>
		/// True for "Yes"/"Capable"/"Compatible", false for any other value,
		/// null for an empty value or "Unknown", so a device with no CPU info
		/// at all isn't treated as not capable.
		/// </summary>
		internal static bool? ParseWin11Compatible(string value)
		{
			value = value?.Trim();

			if (string.IsNullOrEmpty(value) || value.Equals("Unknown", StringComparison.OrdinalIgnoreCase))
				return null;

			// Any other non-empty value, such as "No", gives false.
			return value.Equals("Yes", StringComparison.OrdinalIgnoreCase)
					|| value.Equals("Capable", StringComparison.OrdinalIgnoreCase)
					|| value.Equals("Compatible", StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Years since <paramref name="releaseDate"/>; null when it is missing,
		/// unparseable or not in the past.
		/// </summary>
		private static double? ParseAgeYears(string releaseDate, DateTime nowUtc)
		{
			// AssumeUniversal treats a date with no zone as UTC, so the age is not shifted by the
			// server's time zone.
			if (string.IsNullOrEmpty(releaseDate) ||
					!DateTime.TryParse(releaseDate, CultureInfo.InvariantCulture,
							DateTimeStyles.AssumeUniversal, out var parsed))
			{
				return null;
			}

			// Ages are measured in mean years of DaysPerYear days. For example, 730.5 days is
			// exactly 2.0 years.
			double years = (nowUtc - parsed).TotalDays / DaysPerYear;

			// A release date of now or in the future gives null instead of a zero or negative age.
			return years > 0 ? years : null;
		}

		private static string CurrentPath(Guid deviceGuid)
		{
			return $"{RootPrefix}{deviceGuid:D}/current.json";
		}

		private static string YearlyPath(Guid deviceGuid)
		{
			return $"{RootPrefix}{deviceGuid:D}/yearly.json";
		}

		private static string DevicePrefix(Guid deviceGuid)
		{
			// The trailing slash keeps the prefix from matching another GUID that starts with the
			// same characters.
			return $"{RootPrefix}{deviceGuid:D}/";
		}

		#endregion

		private sealed class DeviceRollupTarget
		{
			public int Id { get; set; }

			public Guid Guid { get; set; }

			public string Name { get; set; }

			/// <summary>
			/// IoTName defaults to empty, and the projection overwrites it from the column. The
			/// IsNullOrEmpty check sends a device with no identity to noIoTIdentityDevices.
			/// </summary>
			public string IoTName { get; set; } = string.Empty;

			public string Info { get; set; }

			/// <summary>True when this device already has a stored health score
			/// - see <see cref="LoadActiveDevices"/>.
			/// </summary>
			public bool HasPriorScore { get; set; }

			/// <summary>
			/// True when this device's LastHeartbeat is older than its
			/// configured "orphaned after N days" setting (or the
			/// <see cref="DefaultOrphanDays"/> fallback when no setting exists).
			/// See <see cref="EffectiveOrphanDays"/>.
			/// </summary>
			public bool IsOrphaned { get; set; }

			// Windows servicing state used by BuildUpdateHealthContext.
			public string OsCaption { get; set; }

			public bool IsOperationSystemMeetSla { get; set; }

			public bool HasFailedUpdates { get; set; }

			public bool HasWuHealthError { get; set; }

			public bool RebootPending { get; set; }

			public DateTime? CriticalUpdatesEarliestDate { get; set; }

			public bool? WuPolicyGpoManaged { get; set; }
		}
	}
}
