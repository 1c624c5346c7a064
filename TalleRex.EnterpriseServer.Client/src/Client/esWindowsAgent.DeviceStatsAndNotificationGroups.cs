/*
 * Client-side proxy calls that send device statistics, telemetry, DEX event, migration-log,
 * Autopatch status, unmanaged-device export, reboot-letter and notification-group requests to the
 * enterprise server as POST requests. Each call turns a fixed "esWindowsAgent/<operation>"
 * relative path into a URI with EnviromentHelper.GetUri, posts a body through the inherited
 * SendPostRequestAsync, and unwraps the returned ApiResponse. Calls with one argument post that
 * bare value, and calls with several arguments post an anonymous object whose property names come
 * from the parameter names. Synchronous variants pass the same request to AsyncHelpers.RunSync and
 * unwrap the result the same way as the async ones. A response whose IsSuccess is false becomes
 * the exception from GetException, so callers never get a failed response's Data. This part of the
 * class keeps no fields, so the calls are independent and can be made in any order.
 */
using System;
using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Base.Models;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.WindowsAgent.DeviceHealth;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Infos;
namespace TalleRex.EnterpriseServer.Client
{
	public partial class esWindowsAgent : ServiceProxy
	{

		// ----
		// GetDeviceStats (api)
		// public async System.Threading.Tasks.Task<DeviceStatsRollup> GetDeviceStatsAsync(Int32 deviceId)
		public async System.Threading.Tasks.Task<DeviceStatsRollup> GetDeviceStatsAsync(Int32 deviceId)
		{

			// The device id is posted as the whole request body, with no property name around it,
			// unlike the multi-argument calls further down.
			ApiResponse<DeviceStatsRollup> apiResponse = await SendPostRequestAsync<DeviceStatsRollup, object>(EnviromentHelper.GetUri("esWindowsAgent/GetDeviceStats"), deviceId);
			// A failed response is never handed back: the exception built by GetException
			// propagates out of the awaited task instead.
			if (!apiResponse.IsSuccess)
				throw apiResponse.GetException();
			
			// On success the payload is returned directly, with no null check in this method.
			return apiResponse.Data;

		}


		// ----
		// GetDeviceRollupIssue (api)
		// public Nullable<DexRollupIssue> GetDeviceRollupIssue(Int32 deviceId)
		public Nullable<DexRollupIssue> GetDeviceRollupIssue(Int32 deviceId)
		{

			// The synchronous variant wraps the same post in a delegate for RunSync, which hands
			// back the ApiResponse once the request has finished. The path string must stay
			// identical to the one in the async twin below, or the two variants would reach
			// different endpoints.
			ApiResponse<Nullable<DexRollupIssue>> apiResponse = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync<ApiResponse<Nullable<DexRollupIssue>>>(() => SendPostRequestAsync<Nullable<DexRollupIssue>, object>(EnviromentHelper.GetUri("esWindowsAgent/GetDeviceRollupIssue"), deviceId));
			if (!apiResponse.IsSuccess)
				throw apiResponse.GetException();
			
			// DexRollupIssue is wrapped in Nullable<T>, so it is a value type and the result can
			// carry no value; callers must check HasValue before reading Value.
			return apiResponse.Data;

		}


		// public Task<Nullable<DexRollupIssue>> GetDeviceRollupIssueAsync(Int32 deviceId)
		public async System.Threading.Tasks.Task<Nullable<DexRollupIssue>> GetDeviceRollupIssueAsync(Int32 deviceId)
		{

			// This uses the same endpoint path and bare-id body as the synchronous
			// GetDeviceRollupIssue above.
			ApiResponse<Nullable<DexRollupIssue>> apiResponse = await SendPostRequestAsync<Nullable<DexRollupIssue>, object>(EnviromentHelper.GetUri("esWindowsAgent/GetDeviceRollupIssue"), deviceId);
			if (!apiResponse.IsSuccess)
				throw apiResponse.GetException();
			
			return apiResponse.Data;

		}


		// ----
		// GetDeviceStatsYearly (api)
		// public DeviceStatsYearlySummary GetDeviceStatsYearly(Int32 deviceId)
		public DeviceStatsYearlySummary GetDeviceStatsYearly(Int32 deviceId)
		{

			// The yearly summary uses the same single-integer body shape as the other id-only
			// calls in this file.
			ApiResponse<DeviceStatsYearlySummary> apiResponse = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync<ApiResponse<DeviceStatsYearlySummary>>(() => SendPostRequestAsync<DeviceStatsYearlySummary, object>(EnviromentHelper.GetUri("esWindowsAgent/GetDeviceStatsYearly"), deviceId));
			if (!apiResponse.IsSuccess)
				throw apiResponse.GetException();
			
			return apiResponse.Data;

		}


		// public Task<DeviceStatsYearlySummary> GetDeviceStatsYearlyAsync(Int32 deviceId)
		public async System.Threading.Tasks.Task<DeviceStatsYearlySummary> GetDeviceStatsYearlyAsync(Int32 deviceId)
		{

			ApiResponse<DeviceStatsYearlySummary> apiResponse = await SendPostRequestAsync<DeviceStatsYearlySummary, object>(EnviromentHelper.GetUri("esWindowsAgent/GetDeviceStatsYearly"), deviceId);
			if (!apiResponse.IsSuccess)
				throw apiResponse.GetException();
			
			return apiResponse.Data;

		}


		// ----
		// GetTelemetryAggregated (api)
		// public TelemetryAggregation[] GetTelemetryAggregated(Int32 deviceId, DateTime dateStart, DateTime dateEnd, String[] metrics, String bucket, String stat)
		public TelemetryAggregation[] GetTelemetryAggregated(Int32 deviceId, DateTime dateStart, DateTime dateEnd, String[] metrics, String bucket, String stat)
		{

			// Anonymous-object members named after variables take those variables' names, so the
			// body has the properties deviceId, dateStart, dateEnd, metrics, bucket and stat.
			// Renaming a parameter therefore also renames the posted field. The metrics array and
			// the bucket and stat strings go into the body as given, with no validation here.
			ApiResponse<TelemetryAggregation[]> apiResponse = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync<ApiResponse<TelemetryAggregation[]>>(() => SendPostRequestAsync<TelemetryAggregation[], object>(EnviromentHelper.GetUri("esWindowsAgent/GetTelemetryAggregated"), new { deviceId, dateStart, dateEnd, metrics, bucket, stat }));
			if (!apiResponse.IsSuccess)
				throw apiResponse.GetException();
			
			// The aggregation array is returned as received, one element per item the server sends
			// back.
			return apiResponse.Data;

		}


		// public Task<TelemetryAggregation[]> GetTelemetryAggregatedAsync(Int32 deviceId, DateTime dateStart, DateTime dateEnd, String[] metrics, String bucket, String stat)
		public async System.Threading.Tasks.Task<TelemetryAggregation[]> GetTelemetryAggregatedAsync(Int32 deviceId, DateTime dateStart, DateTime dateEnd, String[] metrics, String bucket, String stat)
		{

			// The async twin must build the same six-property object in the same way, so that both
			// variants post matching bodies.
			ApiResponse<TelemetryAggregation[]> apiResponse = await SendPostRequestAsync<TelemetryAggregation[], object>(EnviromentHelper.GetUri("esWindowsAgent/GetTelemetryAggregated"), new { deviceId, dateStart, dateEnd, metrics, bucket, stat });
			if (!apiResponse.IsSuccess)
				throw apiResponse.GetException();
			
			return apiResponse.Data;

		}


		// ----
		// GetDeviceDexEventCounts (api)
		// public DexEventCounts GetDeviceDexEventCounts(Int32 deviceId, DateTime dateStart, DateTime dateEnd, String groupBy, Nullable<Int32> minSeverity)
		public DexEventCounts GetDeviceDexEventCounts(Int32 deviceId, DateTime dateStart, DateTime dateEnd, String groupBy, Nullable<Int32> minSeverity)
		{

			// minSeverity is Nullable<Int32>. When the caller passes no value, the anonymous
			// object still has a minSeverity property, holding null, rather than leaving it out.
			ApiResponse<DexEventCounts> apiResponse = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync<ApiResponse<DexEventCounts>>(() => SendPostRequestAsync<DexEventCounts, object>(EnviromentHelper.GetUri("esWindowsAgent/GetDeviceDexEventCounts"), new { deviceId, dateStart, dateEnd, groupBy, minSeverity }));
			if (!apiResponse.IsSuccess)
				throw apiResponse.GetException();
			
			return apiResponse.Data;

		}


		// public Task<DexEventCounts> GetDeviceDexEventCountsAsync(Int32 deviceId, DateTime dateStart, DateTime dateEnd, String groupBy, Nullable<Int32> minSeverity)
		public async System.Threading.Tasks.Task<DexEventCounts> GetDeviceDexEventCountsAsync(Int32 deviceId, DateTime dateStart, DateTime dateEnd, String groupBy, Nullable<Int32> minSeverity)
		{

			// Nothing here checks that dateStart precedes dateEnd or that groupBy is non-empty.
			// The range and the grouping are passed to the server unchanged.
			ApiResponse<DexEventCounts> apiResponse = await SendPostRequestAsync<DexEventCounts, object>(EnviromentHelper.GetUri("esWindowsAgent/GetDeviceDexEventCounts"), new { deviceId, dateStart, dateEnd, groupBy, minSeverity });
			if (!apiResponse.IsSuccess)
				throw apiResponse.GetException();
			
			return apiResponse.Data;

		}


		// ----
		// GetDeviceDexSummariesByFilter (api)
		// public DeviceDexSummary[] GetDeviceDexSummariesByFilter(DevicesFilterPaged filter, DateTime dateStart, DateTime dateEnd)
		public DeviceDexSummary[] GetDeviceDexSummariesByFilter(DevicesFilterPaged filter, DateTime dateStart, DateTime dateEnd)
		{

			// The filter is nested under a "filter" property next to the two dates rather than
			// merged with them, giving a body shaped like { filter = {...}, dateStart = ...,
			// dateEnd = ... }.
			ApiResponse<DeviceDexSummary[]> apiResponse = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync<ApiResponse<DeviceDexSummary[]>>(() => SendPostRequestAsync<DeviceDexSummary[], object>(EnviromentHelper.GetUri("esWindowsAgent/GetDeviceDexSummariesByFilter"), new { filter, dateStart, dateEnd }));
			if (!apiResponse.IsSuccess)
				throw apiResponse.GetException();
			
			// Even though the filter type is a paged one, the result comes back as a plain array,
			// not as a PagedData wrapper.
			return apiResponse.Data;

		}


		// public Task<DeviceDexSummary[]> GetDeviceDexSummariesByFilterAsync(DevicesFilterPaged filter, DateTime dateStart, DateTime dateEnd)
		public async System.Threading.Tasks.Task<DeviceDexSummary[]> GetDeviceDexSummariesByFilterAsync(DevicesFilterPaged filter, DateTime dateStart, DateTime dateEnd)
		{

			// The async twin builds the same three-property body as the synchronous version above.
			ApiResponse<DeviceDexSummary[]> apiResponse = await SendPostRequestAsync<DeviceDexSummary[], object>(EnviromentHelper.GetUri("esWindowsAgent/GetDeviceDexSummariesByFilter"), new { filter, dateStart, dateEnd });
			if (!apiResponse.IsSuccess)
				throw apiResponse.GetException();
			
			return apiResponse.Data;

		}


		// ----
		// GetDeviceAzureAdMigrationLog (api)
		// public DeviceAzureAdMigrationLogInfo[] GetDeviceAzureAdMigrationLog(Int32 deviceId)
		public DeviceAzureAdMigrationLogInfo[] GetDeviceAzureAdMigrationLog(Int32 deviceId)
		{

			// Like the other device-id lookups, this posts the bare integer and returns the log
			// entries as an array.
			ApiResponse<DeviceAzureAdMigrationLogInfo[]> apiResponse = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync<ApiResponse<DeviceAzureAdMigrationLogInfo[]>>(() => SendPostRequestAsync<DeviceAzureAdMigrationLogInfo[], object>(EnviromentHelper.GetUri("esWindowsAgent/GetDeviceAzureAdMigrationLog"), deviceId));
			if (!apiResponse.IsSuccess)
				throw apiResponse.GetException();
			
			return apiResponse.Data;

		}


		// public Task<DeviceAzureAdMigrationLogInfo[]> GetDeviceAzureAdMigrationLogAsync(Int32 deviceId)
		public async System.Threading.Tasks.Task<DeviceAzureAdMigrationLogInfo[]> GetDeviceAzureAdMigrationLogAsync(Int32 deviceId)
		{

			// This uses the same path and body as the synchronous GetDeviceAzureAdMigrationLog.
			ApiResponse<DeviceAzureAdMigrationLogInfo[]> apiResponse = await SendPostRequestAsync<DeviceAzureAdMigrationLogInfo[], object>(EnviromentHelper.GetUri("esWindowsAgent/GetDeviceAzureAdMigrationLog"), deviceId);
			if (!apiResponse.IsSuccess)
				throw apiResponse.GetException();
			
			return apiResponse.Data;

		}


		// ----
		// GetAutopatchDeviceStatus (api)
		// public AutopatchDeviceStatus GetAutopatchDeviceStatus(Int32 deviceId)
		public AutopatchDeviceStatus GetAutopatchDeviceStatus(Int32 deviceId)
		{

			// The Autopatch status is fetched with the same bare device id body.
			ApiResponse<AutopatchDeviceStatus> apiResponse = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync<ApiResponse<AutopatchDeviceStatus>>(() => SendPostRequestAsync<AutopatchDeviceStatus, object>(EnviromentHelper.GetUri("esWindowsAgent/GetAutopatchDeviceStatus"), deviceId));
			if (!apiResponse.IsSuccess)
				throw apiResponse.GetException();
			
			return apiResponse.Data;

		}


		// public Task<AutopatchDeviceStatus> GetAutopatchDeviceStatusAsync(Int32 deviceId)
		public async System.Threading.Tasks.Task<AutopatchDeviceStatus> GetAutopatchDeviceStatusAsync(Int32 deviceId)
		{

			ApiResponse<AutopatchDeviceStatus> apiResponse = await SendPostRequestAsync<AutopatchDeviceStatus, object>(EnviromentHelper.GetUri("esWindowsAgent/GetAutopatchDeviceStatus"), deviceId);
			if (!apiResponse.IsSuccess)
				throw apiResponse.GetException();
			
			return apiResponse.Data;

		}


		// ----
		// GetApplicationsWithBlockedUpdates (api)
		// public String[] GetApplicationsWithBlockedUpdates(Guid deviceGuid)
		public String[] GetApplicationsWithBlockedUpdates(Guid deviceGuid)
		{

			// This call identifies the device by a Guid instead of the integer id used elsewhere
			// in this file, and the Guid is posted as the whole body.
			ApiResponse<String[]> apiResponse = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync<ApiResponse<String[]>>(() => SendPostRequestAsync<String[], object>(EnviromentHelper.GetUri("esWindowsAgent/GetApplicationsWithBlockedUpdates"), deviceGuid));
			if (!apiResponse.IsSuccess)
				throw apiResponse.GetException();
			
			return apiResponse.Data;

		}


		// public Task<String[]> GetApplicationsWithBlockedUpdatesAsync(Guid deviceGuid)
		public async System.Threading.Tasks.Task<String[]> GetApplicationsWithBlockedUpdatesAsync(Guid deviceGuid)
		{

			// The async twin posts the same Guid body to the same path.
			ApiResponse<String[]> apiResponse = await SendPostRequestAsync<String[], object>(EnviromentHelper.GetUri("esWindowsAgent/GetApplicationsWithBlockedUpdates"), deviceGuid);
			if (!apiResponse.IsSuccess)
				throw apiResponse.GetException();
			
			return apiResponse.Data;

		}


		// ----
		// ExportUnmanagedDevices (api)
		// public Byte[] ExportUnmanagedDevices(Int32 orgItemId, UnmanagedDevicesFilterPaged filter)
		public Byte[] ExportUnmanagedDevices(Int32 orgItemId, UnmanagedDevicesFilterPaged filter)
		{

			// The organization item id and the filter are posted together. The result is a raw
			// byte array that this code does not parse or interpret.
			ApiResponse<Byte[]> apiResponse = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync<ApiResponse<Byte[]>>(() => SendPostRequestAsync<Byte[], object>(EnviromentHelper.GetUri("esWindowsAgent/ExportUnmanagedDevices"), new { orgItemId, filter }));
			if (!apiResponse.IsSuccess)
				throw apiResponse.GetException();
			
			return apiResponse.Data;

		}


		// public Task<Byte[]> ExportUnmanagedDevicesAsync(Int32 orgItemId, UnmanagedDevicesFilterPaged filter)
		public async System.Threading.Tasks.Task<Byte[]> ExportUnmanagedDevicesAsync(Int32 orgItemId, UnmanagedDevicesFilterPaged filter)
		{

			// The async export sends the same two-property body, and its bytes are returned to the
			// caller unchanged.
			ApiResponse<Byte[]> apiResponse = await SendPostRequestAsync<Byte[], object>(EnviromentHelper.GetUri("esWindowsAgent/ExportUnmanagedDevices"), new { orgItemId, filter });
			if (!apiResponse.IsSuccess)
				throw apiResponse.GetException();
			
			return apiResponse.Data;

		}


		// ----
		// SendRebootRequiredLetter (api)
		// public void SendRebootRequiredLetter(DeviceInfo_AppUpdateInfo[] appsUpdateInfo, Int32 deviceId)
		public void SendRebootRequiredLetter(DeviceInfo_AppUpdateInfo[] appsUpdateInfo, Int32 deviceId)
		{

			// Calls with no result use the non-generic SendPostRequestAsync, whose ApiResponse
			// carries no Data. Only the success flag is checked.
			ApiResponse apiResponse = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync<ApiResponse>(() => SendPostRequestAsync(EnviromentHelper.GetUri("esWindowsAgent/SendRebootRequiredLetter"), new { appsUpdateInfo, deviceId }));
			// Because a failure throws, a normal return from this void method means the response
			// reported success.
			if (!apiResponse.IsSuccess)
				throw apiResponse.GetException();
			

		}


		// public Task SendRebootRequiredLetterAsync(DeviceInfo_AppUpdateInfo[] appsUpdateInfo, Int32 deviceId)
		public async System.Threading.Tasks.Task SendRebootRequiredLetterAsync(DeviceInfo_AppUpdateInfo[] appsUpdateInfo, Int32 deviceId)
		{

			// The async twin posts the same { appsUpdateInfo, deviceId } body, and the array is
			// included as given.
			ApiResponse apiResponse = await SendPostRequestAsync(EnviromentHelper.GetUri("esWindowsAgent/SendRebootRequiredLetter"), new { appsUpdateInfo, deviceId });
			if (!apiResponse.IsSuccess)
				throw apiResponse.GetException();
			

		}


		// ----
		// GetDeviceNotificationGroups (api)
		// public Int32[] GetDeviceNotificationGroups(Int32 deviceId)
		public Int32[] GetDeviceNotificationGroups(Int32 deviceId)
		{

			// This returns only the ids of the device's notification groups, as an Int32 array.
			ApiResponse<Int32[]> apiResponse = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync<ApiResponse<Int32[]>>(() => SendPostRequestAsync<Int32[], object>(EnviromentHelper.GetUri("esWindowsAgent/GetDeviceNotificationGroups"), deviceId));
			if (!apiResponse.IsSuccess)
				throw apiResponse.GetException();
			
			return apiResponse.Data;

		}


		// public Task<Int32[]> GetDeviceNotificationGroupsAsync(Int32 deviceId)
		public async System.Threading.Tasks.Task<Int32[]> GetDeviceNotificationGroupsAsync(Int32 deviceId)
		{

			ApiResponse<Int32[]> apiResponse = await SendPostRequestAsync<Int32[], object>(EnviromentHelper.GetUri("esWindowsAgent/GetDeviceNotificationGroups"), deviceId);
			if (!apiResponse.IsSuccess)
				throw apiResponse.GetException();
			
			return apiResponse.Data;

		}


		// ----
		// GetDeviceLinkedGlobalNotificationGroups (api)
		// public NotificationGroupInfo[] GetDeviceLinkedGlobalNotificationGroups(Int32 deviceId)
		public NotificationGroupInfo[] GetDeviceLinkedGlobalNotificationGroups(Int32 deviceId)
		{

			// Unlike the id-only call above, this returns full NotificationGroupInfo records for
			// the groups linked to the device.
			ApiResponse<NotificationGroupInfo[]> apiResponse = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync<ApiResponse<NotificationGroupInfo[]>>(() => SendPostRequestAsync<NotificationGroupInfo[], object>(EnviromentHelper.GetUri("esWindowsAgent/GetDeviceLinkedGlobalNotificationGroups"), deviceId));
			if (!apiResponse.IsSuccess)
				throw apiResponse.GetException();
			
			return apiResponse.Data;

		}


		// public Task<NotificationGroupInfo[]> GetDeviceLinkedGlobalNotificationGroupsAsync(Int32 deviceId)
		public async System.Threading.Tasks.Task<NotificationGroupInfo[]> GetDeviceLinkedGlobalNotificationGroupsAsync(Int32 deviceId)
		{

			ApiResponse<NotificationGroupInfo[]> apiResponse = await SendPostRequestAsync<NotificationGroupInfo[], object>(EnviromentHelper.GetUri("esWindowsAgent/GetDeviceLinkedGlobalNotificationGroups"), deviceId);
			if (!apiResponse.IsSuccess)
				throw apiResponse.GetException();
			
			return apiResponse.Data;

		}


		// ----
		// GetNotificationGroupDevices (api)
		// public PagedData<DeviceInfo> GetNotificationGroupDevices(Int32 notificationGroupId, String filterValue, String orderBy, Int32 pageSize, Int32 pageIndex)
		public PagedData<DeviceInfo> GetNotificationGroupDevices(Int32 notificationGroupId, String filterValue, String orderBy, Int32 pageSize, Int32 pageIndex)
		{

			// filterValue, orderBy, pageSize and pageIndex are forwarded unchanged. Nothing here
			// rejects a pageSize of zero or a negative pageIndex, and nothing here fixes whether
			// page indexes start at zero or one.
			ApiResponse<PagedData<DeviceInfo>> apiResponse = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync<ApiResponse<PagedData<DeviceInfo>>>(() => SendPostRequestAsync<PagedData<DeviceInfo>, object>(EnviromentHelper.GetUri("esWindowsAgent/GetNotificationGroupDevices"), new { notificationGroupId, filterValue, orderBy, pageSize, pageIndex }));
			if (!apiResponse.IsSuccess)
				throw apiResponse.GetException();
			
			// The PagedData wrapper is returned as received, so any paging totals it carries come
			// from the server.
			return apiResponse.Data;

		}


		// public Task<PagedData<DeviceInfo>> GetNotificationGroupDevicesAsync(Int32 notificationGroupId, String filterValue, String orderBy, Int32 pageSize, Int32 pageIndex)
		public async System.Threading.Tasks.Task<PagedData<DeviceInfo>> GetNotificationGroupDevicesAsync(Int32 notificationGroupId, String filterValue, String orderBy, Int32 pageSize, Int32 pageIndex)
		{

			// The async twin builds the same five-property body, in the same property order as the
			// synchronous version.
			ApiResponse<PagedData<DeviceInfo>> apiResponse = await SendPostRequestAsync<PagedData<DeviceInfo>, object>(EnviromentHelper.GetUri("esWindowsAgent/GetNotificationGroupDevices"), new { notificationGroupId, filterValue, orderBy, pageSize, pageIndex });
			if (!apiResponse.IsSuccess)
				throw apiResponse.GetException();
			
			return apiResponse.Data;

		}


		// ----
		// DeleteDeviceNotificationGroupConnection (api)
		// public void DeleteDeviceNotificationGroupConnection(Int32 deviceId, Int32 notificationGroupId)
		public void DeleteDeviceNotificationGroupConnection(Int32 deviceId, Int32 notificationGroupId)
		{

			// Both ids are posted together as { deviceId, notificationGroupId }, so one call
			// targets a single device-group link.
			ApiResponse apiResponse = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync<ApiResponse>(() => SendPostRequestAsync(EnviromentHelper.GetUri("esWindowsAgent/DeleteDeviceNotificationGroupConnection"), new { deviceId, notificationGroupId }));
			if (!apiResponse.IsSuccess)
				throw apiResponse.GetException();
			

		}


		// public Task DeleteDeviceNotificationGroupConnectionAsync(Int32 deviceId, Int32 notificationGroupId)
		public async System.Threading.Tasks.Task DeleteDeviceNotificationGroupConnectionAsync(Int32 deviceId, Int32 notificationGroupId)
		{

			// The async twin sends the same pair of ids and, like the other void calls, returns
			// nothing on success.
			ApiResponse apiResponse = await SendPostRequestAsync(EnviromentHelper.GetUri("esWindowsAgent/DeleteDeviceNotificationGroupConnection"), new { deviceId, notificationGroupId });
			if (!apiResponse.IsSuccess)
				throw apiResponse.GetException();
			

		}


		// ----
		// SetDeviceNotificationGroups (api)
		// public void SetDeviceNotificationGroups(Int32 deviceId, Int32[] notificationGroupIds)
		public void SetDeviceNotificationGroups(Int32 deviceId, Int32[] notificationGroupIds)
		{

			// The whole notificationGroupIds array goes out in one request. An empty or null array
			// is passed through unchanged, and this method does not decide what the server does
			// with it.
			ApiResponse apiResponse = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync<ApiResponse>(() => SendPostRequestAsync(EnviromentHelper.GetUri("esWindowsAgent/SetDeviceNotificationGroups"), new { deviceId, notificationGroupIds }));
			// As with the other calls, an unsuccessful response is raised as the exception from
			// GetException rather than being ignored.
			if (!apiResponse.IsSuccess)
				throw apiResponse.GetException();
			

		}


	}
}
