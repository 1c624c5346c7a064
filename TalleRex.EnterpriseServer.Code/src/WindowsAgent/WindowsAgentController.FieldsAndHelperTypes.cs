/*
 * Holds static state and small helpers shared by every instance of the Windows agent controller.
 * The shared state is a process-wide memory cache, a thread-safe id-to-timestamp map, an HTTP
 * client and lookup sets of filter statuses and summary field names. ExportUnmanagedDevices
 * fetches all matching agentless devices as a single page and passes them to a report manager that
 * produces the byte output. The other helpers index backup failures three ways, test facet
 * selection and parse version strings, and the nested row types hold query results.
 */
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using TalleRex.EnterpriseServer.Code.WindowsAgent.Managers;
using TalleRex.EnterpriseServer.Code.WindowsAgent.Services;
using Microsoft.Extensions.Caching.Memory;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent
{
	public partial class WindowsAgentController : IWindowsAgentController
	{
		private static readonly IMemoryCache _agentHotPathCache = new MemoryCache(new MemoryCacheOptions());
		/// <summary>
		/// Thread-safe map from an integer id to a timestamp; being static, its entries outlive any
		/// single controller instance.
		/// </summary>
		private static readonly ConcurrentDictionary<int, DateTime> _missingUpdatesNotifyPushedUtc = new ConcurrentDictionary<int, DateTime>();
		/// <summary>
		/// One client is reused for all requests, and its 30-second timeout applies to each
		/// request.
		/// </summary>
		private static readonly HttpClient GeocodingClient = new HttpClient
		{
			Timeout = TimeSpan.FromSeconds(30)
		};

		public static readonly TimeSpan SettingsFailureCacheTime = TimeSpan.FromSeconds(30);

		public async Task<byte[]> ExportUnmanagedDevices(int orgItemId, UnmanagedDevicesFilterPaged filter)
		{
			// Copies the caller's filter but forces page 0 and a page size of int.MaxValue, so the
			// single page holds every match; orgItemId comes from the argument, not from the
			// filter.
			var rawDevices = (await GetUnmanagedDevices(new UnmanagedDevicesFilterPaged
			{
				OrgItemId = orgItemId,
				Deleted = filter.Deleted,
				FilterValue = filter.FilterValue,
				PageIndex = 0,
				PageSize = int.MaxValue,
				Status = filter.Status,
				ShowMdm = filter.ShowMdm,
				ShowMobile = filter.ShowMobile
			})).Items;
			// With no item list there is nothing to report, so an empty byte array is returned
			// instead of calling the report manager.
			if (rawDevices == null)
			{
				return Array.Empty<byte>();
			}
			var report = new AgentlessDevicesReportManager();
			return await report.GetReportData(rawDevices);
		}


		private WinAgentSettings LoadWinAgentSettings(int id)
		{
			return GetWinAgentSettings(id);
		}

		internal static bool IsAutopatchRing(DeviceUpdateRingState r)
		{
			// A null ring name makes the comparison null >= 0, which is false. The match is a
			// case-insensitive substring, so "windows autopatch - First" gives true.
			return r.RingName?.IndexOf("Windows Autopatch", StringComparison.OrdinalIgnoreCase) >= 0;
		}

		/// <summary>
		/// Adds the same item to the flat list, its package's list and its user's list, creating
		/// each keyed list on first use, so all three indexes stay consistent.
		/// </summary>
		private static void AddBackupFailure(int userId, BackupReportFailureItem item, ref BackupFailureCollections failures)
		{
			failures.allFailures.Add(item);
			List<BackupReportFailureItem> packageFailures;
			if (!failures.failuresByPackageId.TryGetValue(item.PackageId, out packageFailures))
			{
				packageFailures = new List<BackupReportFailureItem>();
				failures.failuresByPackageId[item.PackageId] = packageFailures;
			}

			packageFailures.Add(item);

			List<BackupReportFailureItem> userFailures;
			if (!failures.failuresByUserId.TryGetValue(userId, out userFailures))
			{
				userFailures = new List<BackupReportFailureItem>();
				failures.failuresByUserId[userId] = userFailures;
			}

			userFailures.Add(item);
		}


		private static bool IsFacetRequested(string name, ref FacetSelection selection)
		{
			// A null or empty facet list means every facet is requested. Otherwise the name must
			// match an entry ignoring case, so ["os"] selects "OS".
			return selection.facets == null || selection.facets.Length == 0 || selection.facets.Any(f =>
				string.Equals(f, name, StringComparison.OrdinalIgnoreCase));
		}


		internal static string FormatMissingNotificationGroups(IEnumerable<int> ids)
		{
			// For ids 3 and 7 this gives "Notification group(s) 3, 7 not found."
			return "Notification group(s) " + string.Join(", ", ids) + " not found.";
		}

		internal static int? GetMajorVersion(string build)
		{
			// "10.0.19045" gives 10. Version.TryParse needs at least two components, so "19045",
			// null or other unparsable text gives null.
			return Version.TryParse(build, out var version) ? version.Major : (int?)null;
		}

		private sealed class OsFamilyOption
		{
			public int Major { get; init; }
			public string OsName { get; init; } = string.Empty;
			public string Label { get; init; } = string.Empty;
			public OsFamilyServicing Servicing { get; init; } = new();
		}

		internal sealed class DeviceSettingsStatusRow
		{
			public int ID { get; set; }
			public int SettingId { get; set; }
			public DateTime LastHeartbeat { get; set; }
			public int? LowestDiskFreeSpace { get; set; }
			public bool IsOperationSystemMeetSla { get; set; }
			public DateTime? CriticalUpdatesEarliestDate { get; set; }
			public bool HasFailedUpdates { get; set; }
			public bool HasWuHealthError { get; set; }
			public bool? HasOptionalUpdate { get; set; }
			public bool RebootPending { get; set; }
			public int CloudUpdateReadiness { get; set; }
		}

		/// <summary>
		/// Listed filter statuses, kept in a hash set for constant-time membership checks.
		/// </summary>
		private static readonly HashSet<DeviceFilterStatus> SettingsDependentStatuses = new()
		{
			DeviceFilterStatus.ComplianceSla,
			DeviceFilterStatus.ComplianceMaintenance,
			DeviceFilterStatus.ComplianceUpdates,
			DeviceFilterStatus.HasManagedWindowsUpdateIssues,
			DeviceFilterStatus.HasWindowsUpdateErrors,
			DeviceFilterStatus.PendingReboot,
		};

		private static readonly string[] TechnologiesToSkip = new[]
		{
			"configManager"
		};

		private sealed class DexDashboardPagedRow
		{
			public int DeviceId { get; set; }
			public Guid Guid { get; set; }
			public string Name { get; set; }
			public DateTime LastHeartbeat { get; set; }
			public int OrgItemId { get; set; }
			public string OrganizationName { get; set; }
			public string LocationName { get; set; }
			public string CurrentUser { get; set; }
			public string OsCaption { get; set; }
			public int? DexScoreOverall { get; set; }
			public byte? DexBand { get; set; }
			public short? TopIssueFactor { get; set; }
			public string TopIssueText { get; set; }
			public byte? DexRollupIssue { get; set; }
			public string ScreenConnectId { get; set; }
			public int? SettingId { get; set; }
			public int DeviceType { get; set; }
		}

		/// <summary>
		/// The comparer ignores case, so "oscaption" counts as a member just like "OsCaption".
		/// </summary>
		private static readonly HashSet<string> InfoDerivedSummaryFields = new(StringComparer.OrdinalIgnoreCase)
		{
			"OsCaption",
			"OsBuild",
			"FeatureVersion",
			"Windows11Compatibility",
			"AzureAdJoined",
			"TotalPhysicalMemoryGb",
			"TpmPresent",
			"TpmVersion",
			"LowestFreeDiskGb",
			"PendingReboot",
			"UpdateStatus",
			"AgentVersion"
		};
	}
}
