/*
 * Calls a set of remote POST endpoints under the esWindowsAgent route for device diagnostics, map
 * and location lookups, remote access user assignment, and application listing and export. Every
 * operation follows one pattern: build a URI from the route plus the operation name, send the
 * arguments as the request body, throw the exception given by the response when IsSuccess is
 * false, and otherwise return the response Data. Most operations come in pairs: a blocking method
 * that runs the request through AsyncHelpers.RunSync, and an awaitable Async method that sends the
 * same body to the same route. Each call stands alone, so the order of calls does not matter to
 * this code.
 */
using System;
using System.Collections.Generic;
using TalleRex.Base.BaseProxy.Base.Models;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.Providers.Base.HostedSolution;
using DeviceMapInfo = TalleRex.EnterpriseServer.Base.WindowsAgent.DeviceMapInfo;

namespace TalleRex.EnterpriseServer.Client
{
	public partial class esWindowsAgent : TalleRex.Base.BaseProxy.Base.ServiceProxy
	{
		/// <summary>
		/// The filter object is sent directly as the body rather than wrapped in an anonymous
		/// object, so its own properties form the top level of the payload, unlike the calls below
		/// that take more than one argument.
		/// </summary>
		public DeviceUpdateDiagnosticsResult GetDeviceUpdateDiagnostics(TalleRex.EnterpriseServer.Base.WindowsAgent.DevicesFilterPaged filter)
		{
			// The lambda delays the request until AsyncHelpers.RunSync invokes it. The blocking
			// and Async methods each write out the route string and body separately, so a change
			// to one has to be copied to the other or the two will post differently.
			var res = AsyncHelpers.RunSync(() => SendPostRequestAsync<TalleRex.EnterpriseServer.Base.WindowsAgent.DeviceUpdateDiagnosticsResult, object>(EnviromentHelper.GetUri($"esWindowsAgent/GetDeviceUpdateDiagnostics"), filter));
			// A failed response is never handed to the caller; the exception from GetException is
			// thrown instead. Data is read only after IsSuccess has been checked, so callers see
			// failures only as exceptions.
			if(!res.IsSuccess)
			{
				throw res.GetException();
			}
			return res.Data;
		}
		/// <summary>
		/// Awaitable version of the method above, with the same route, the same bare filter body
		/// and the same rule of throwing on failure.
		/// </summary>
		public async System.Threading.Tasks.Task<DeviceUpdateDiagnosticsResult> GetDeviceUpdateDiagnosticsAsync(TalleRex.EnterpriseServer.Base.WindowsAgent.DevicesFilterPaged filter)
		{
			var res = await SendPostRequestAsync<TalleRex.EnterpriseServer.Base.WindowsAgent.DeviceUpdateDiagnosticsResult, object>(EnviromentHelper.GetUri($"esWindowsAgent/GetDeviceUpdateDiagnostics"), filter);
			if(!res.IsSuccess)
			{
				throw res.GetException();
			}
			return res.Data;
		}
		/// <summary>
		/// The request body is a single object, so the two arguments are bundled into an anonymous
		/// object. Its property names, filter and geoLocationApiEnabled, are taken from the
		/// parameter names, so renaming a parameter also renames the body property.
		/// </summary>
		public TalleRex.EnterpriseServer.Base.WindowsAgent.DeviceMapInfo[] GetDevicesOnMapByFilter(TalleRex.EnterpriseServer.Base.WindowsAgent.DevicesFilterPaged filter, bool geoLocationApiEnabled)
		{
			var res = AsyncHelpers.RunSync(() => SendPostRequestAsync<TalleRex.EnterpriseServer.Base.WindowsAgent.DeviceMapInfo[], object>(EnviromentHelper.GetUri($"esWindowsAgent/GetDevicesOnMapByFilter"), new
			{
				filter,
				geoLocationApiEnabled
			}));
			if(!res.IsSuccess)
			{
				throw res.GetException();
			}
			return res.Data;
		}
		/// <summary>
		/// Must keep the same two-property body as the blocking version above, including the
		/// property names that come from the parameters.
		/// </summary>
		public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.WindowsAgent.DeviceMapInfo[]> GetDevicesOnMapByFilterAsync(TalleRex.EnterpriseServer.Base.WindowsAgent.DevicesFilterPaged filter, bool geoLocationApiEnabled)
		{
			var res = await SendPostRequestAsync<TalleRex.EnterpriseServer.Base.WindowsAgent.DeviceMapInfo[], object>(EnviromentHelper.GetUri($"esWindowsAgent/GetDevicesOnMapByFilter"), new
			{
				filter,
				geoLocationApiEnabled
			});
			if(!res.IsSuccess)
			{
				throw res.GetException();
			}
			return res.Data;
		}
		/// <summary>
		/// The bare int is the whole body. For an orgItemId of 7 the body is just the value 7, with
		/// no property name around it. The generic int result is read from Data only on success.
		/// </summary>
		public int GetDevicesCountByOrgItemId(int orgItemId)
		{
			var res = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri($"esWindowsAgent/GetDevicesCountByOrgItemId"), orgItemId));
			if(!res.IsSuccess)
			{
				throw res.GetException();
			}
			return res.Data;
		}
		public async System.Threading.Tasks.Task<int> GetDevicesCountByOrgItemIdAsync(int orgItemId)
		{
			var res = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri($"esWindowsAgent/GetDevicesCountByOrgItemId"), orgItemId);
			if(!res.IsSuccess)
			{
				throw res.GetException();
			}
			return res.Data;
		}
		/// <summary>
		/// Takes DevicesFilter rather than the DevicesFilterPaged used by the diagnostics and map
		/// calls, and sends it directly as the body.
		/// </summary>
		public OrganizationLocation[] GetDevicesOrgLocations(TalleRex.EnterpriseServer.Base.WindowsAgent.DevicesFilter filter)
		{
			var res = AsyncHelpers.RunSync(() => SendPostRequestAsync<OrganizationLocation[], object>(EnviromentHelper.GetUri($"esWindowsAgent/GetDevicesOrgLocations"), filter));
			if(!res.IsSuccess)
			{
				throw res.GetException();
			}
			return res.Data;
		}
		public async System.Threading.Tasks.Task<OrganizationLocation[]> GetDevicesOrgLocationsAsync(TalleRex.EnterpriseServer.Base.WindowsAgent.DevicesFilter filter)
		{
			var res = await SendPostRequestAsync<OrganizationLocation[], object>(EnviromentHelper.GetUri($"esWindowsAgent/GetDevicesOrgLocations"), filter);
			if(!res.IsSuccess)
			{
				throw res.GetException();
			}
			return res.Data;
		}
		/// <summary>
		/// Returns the OrganizationUser array given in the response for one device. The deviceId
		/// alone forms the body, just as orgItemId does in the count call above.
		/// </summary>
		public OrganizationUser[] GetDeviceRemoteAccessUsers(int deviceId)
		{
			var res = AsyncHelpers.RunSync(() => SendPostRequestAsync<OrganizationUser[], object>(EnviromentHelper.GetUri($"esWindowsAgent/GetDeviceRemoteAccessUsers"), deviceId));
			if(!res.IsSuccess)
			{
				throw res.GetException();
			}
			return res.Data;
		}
		public async System.Threading.Tasks.Task<OrganizationUser[]> GetDeviceRemoteAccessUsersAsync(int deviceId)
		{
			var res = await SendPostRequestAsync<OrganizationUser[], object>(EnviromentHelper.GetUri($"esWindowsAgent/GetDeviceRemoteAccessUsers"), deviceId);
			if(!res.IsSuccess)
			{
				throw res.GetException();
			}
			return res.Data;
		}
		/// <summary>
		/// Sends one device id together with an array of account ids. The non-generic
		/// SendPostRequestAsync overload is used because no Data is read back, so a successful call
		/// returns nothing and a failed one still throws.
		/// </summary>
		public void SetDeviceRemoteAccessUsers(int deviceId, int[] accountIds)
		{
			var res = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri($"esWindowsAgent/SetDeviceRemoteAccessUsers"), new
			{
				deviceId,
				accountIds
			}));
			if(!res.IsSuccess)
			{
				throw res.GetException();
			}
		}
		/// <summary>
		/// Awaitable version of SetDeviceRemoteAccessUsers, with the same deviceId and accountIds
		/// body.
		/// </summary>
		public async System.Threading.Tasks.Task SetDeviceRemoteAccessUsersAsync(int deviceId, int[] accountIds)
		{
			var res = await SendPostRequestAsync(EnviromentHelper.GetUri($"esWindowsAgent/SetDeviceRemoteAccessUsers"), new
			{
				deviceId,
				accountIds
			});
			if(!res.IsSuccess)
			{
				throw res.GetException();
			}
		}
		/// <summary>
		/// Takes arrays on both sides, and the body carries them under the names deviceIds and
		/// accountIds. A null or empty array is placed in the body as given, because nothing here
		/// checks the arrays.
		/// </summary>
		public void AddDeviceRemoteAccessUsers(int[] deviceIds, int[] accountIds)
		{
			var res = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri($"esWindowsAgent/AddDeviceRemoteAccessUsers"), new
			{
				deviceIds,
				accountIds
			}));
			if(!res.IsSuccess)
			{
				throw res.GetException();
			}
		}
		public async System.Threading.Tasks.Task AddDeviceRemoteAccessUsersAsync(int[] deviceIds, int[] accountIds)
		{
			var res = await SendPostRequestAsync(EnviromentHelper.GetUri($"esWindowsAgent/AddDeviceRemoteAccessUsers"), new
			{
				deviceIds,
				accountIds
			});
			if(!res.IsSuccess)
			{
				throw res.GetException();
			}
		}
		/// <summary>
		/// Has the same body shape as AddDeviceRemoteAccessUsers and is posted to the Remove route,
		/// so the route name is the only difference between the two calls.
		/// </summary>
		public void RemoveDeviceRemoteAccessUsers(int[] deviceIds, int[] accountIds)
		{
			var res = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri($"esWindowsAgent/RemoveDeviceRemoteAccessUsers"), new
			{
				deviceIds,
				accountIds
			}));
			if(!res.IsSuccess)
			{
				throw res.GetException();
			}
		}
		public async System.Threading.Tasks.Task RemoveDeviceRemoteAccessUsersAsync(int[] deviceIds, int[] accountIds)
		{
			var res = await SendPostRequestAsync(EnviromentHelper.GetUri($"esWindowsAgent/RemoveDeviceRemoteAccessUsers"), new
			{
				deviceIds,
				accountIds
			});
			if(!res.IsSuccess)
			{
				throw res.GetException();
			}
		}
		/// <summary>
		/// Goes the opposite way from the device-based remote access calls: one accountId goes in
		/// as the whole body, and an array of DeviceInfoLiteExt records comes out.
		/// </summary>
		public TalleRex.EnterpriseServer.Base.WindowsAgent.DeviceInfoLiteExt[] GetDevicesByRemoteAccessAccountId(int accountId)
		{
			var res = AsyncHelpers.RunSync(() => SendPostRequestAsync<TalleRex.EnterpriseServer.Base.WindowsAgent.DeviceInfoLiteExt[], object>(EnviromentHelper.GetUri($"esWindowsAgent/GetDevicesByRemoteAccessAccountId"), accountId));
			if(!res.IsSuccess)
			{
				throw res.GetException();
			}
			return res.Data;
		}
		public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.WindowsAgent.DeviceInfoLiteExt[]> GetDevicesByRemoteAccessAccountIdAsync(int accountId)
		{
			var res = await SendPostRequestAsync<TalleRex.EnterpriseServer.Base.WindowsAgent.DeviceInfoLiteExt[], object>(EnviromentHelper.GetUri($"esWindowsAgent/GetDevicesByRemoteAccessAccountId"), accountId);
			if(!res.IsSuccess)
			{
				throw res.GetException();
			}
			return res.Data;
		}
		/// <summary>
		/// orgItemId is int?, so a caller may pass null. The anonymous object then holds a null
		/// orgItemId next to id, and this method makes no check of its own.
		/// </summary>
		public ApplicationInfo GetApplicationById(int? orgItemId, int id)
		{
			var res = AsyncHelpers.RunSync(() => SendPostRequestAsync<ApplicationInfo, object>(EnviromentHelper.GetUri($"esWindowsAgent/GetApplicationById"), new
			{
				orgItemId,
				id
			}));
			if(!res.IsSuccess)
			{
				throw res.GetException();
			}
			return res.Data;
		}
		public async System.Threading.Tasks.Task<ApplicationInfo> GetApplicationByIdAsync(int? orgItemId, int id)
		{
			var res = await SendPostRequestAsync<ApplicationInfo, object>(EnviromentHelper.GetUri($"esWindowsAgent/GetApplicationById"), new
			{
				orgItemId,
				id
			});
			if(!res.IsSuccess)
			{
				throw res.GetException();
			}
			return res.Data;
		}
		/// <summary>
		/// All seven arguments go into the body by name, and none go into the URI. pageSize,
		/// pageIndex, searchColumn, searchInput and orderBy are passed on without any range or
		/// content check here.
		/// </summary>
		public PagedData<ApplicationInfo> GetApplicationsPaged(int? orgItemId, bool isIntuneAppsOnly, int pageSize, int pageIndex, string searchColumn, string searchInput, string orderBy)
		{
			// The property order of the anonymous object follows the parameter list. Its property
			// names must match what the route reads, so renaming a parameter changes the payload.
			var res = AsyncHelpers.RunSync(() => SendPostRequestAsync<PagedData<ApplicationInfo>, object>(EnviromentHelper.GetUri($"esWindowsAgent/GetApplicationsPaged"), new
			{
				orgItemId,
				isIntuneAppsOnly,
				pageSize,
				pageIndex,
				searchColumn,
				searchInput,
				orderBy
			}));
			if(!res.IsSuccess)
			{
				throw res.GetException();
			}
			return res.Data;
		}
		public async System.Threading.Tasks.Task<PagedData<ApplicationInfo>> GetApplicationsPagedAsync(int? orgItemId, bool isIntuneAppsOnly, int pageSize, int pageIndex, string searchColumn, string searchInput, string orderBy)
		{
			var res = await SendPostRequestAsync<PagedData<ApplicationInfo>, object>(EnviromentHelper.GetUri($"esWindowsAgent/GetApplicationsPaged"), new
			{
				orgItemId,
				isIntuneAppsOnly,
				pageSize,
				pageIndex,
				searchColumn,
				searchInput,
				orderBy
			});
			if(!res.IsSuccess)
			{
				throw res.GetException();
			}
			return res.Data;
		}
		/// <summary>
		/// intuneAppIds is sent as given next to the nullable orgItemId. The Dictionary&lt;int,
		/// int&gt; returned is exactly the response Data, read only after the success check.
		/// </summary>
		public Dictionary<int, int> GetApplicationIdsByIntuneAppIds(int? orgItemId, int[] intuneAppIds)
		{
			var res = AsyncHelpers.RunSync(() => SendPostRequestAsync<Dictionary<int, int>, object>(EnviromentHelper.GetUri($"esWindowsAgent/GetApplicationIdsByIntuneAppIds"), new
			{
				orgItemId,
				intuneAppIds
			}));
			if(!res.IsSuccess)
			{
				throw res.GetException();
			}
			return res.Data;
		}
		public async System.Threading.Tasks.Task<Dictionary<int, int>> GetApplicationIdsByIntuneAppIdsAsync(int? orgItemId, int[] intuneAppIds)
		{
			var res = await SendPostRequestAsync<Dictionary<int, int>, object>(EnviromentHelper.GetUri($"esWindowsAgent/GetApplicationIdsByIntuneAppIds"), new
			{
				orgItemId,
				intuneAppIds
			});
			if(!res.IsSuccess)
			{
				throw res.GetException();
			}
			return res.Data;
		}
		/// <summary>
		/// Uses the same paging, search and ordering parameters as GetApplicationsPaged, with
		/// applicationId in place of isIntuneAppsOnly. The body keeps that same by-name layout.
		/// </summary>
		public PagedData<ApplicationDeviceInfo> GetApplicationDevicesPaged(int? orgItemId, int applicationId, int pageSize, int pageIndex, string searchColumn, string searchInput, string orderBy)
		{
			var res = AsyncHelpers.RunSync(() => SendPostRequestAsync<PagedData<ApplicationDeviceInfo>, object>(EnviromentHelper.GetUri($"esWindowsAgent/GetApplicationDevicesPaged"), new
			{
				orgItemId,
				applicationId,
				pageSize,
				pageIndex,
				searchColumn,
				searchInput,
				orderBy
			}));
			if(!res.IsSuccess)
			{
				throw res.GetException();
			}
			return res.Data;
		}
		public async System.Threading.Tasks.Task<PagedData<ApplicationDeviceInfo>> GetApplicationDevicesPagedAsync(int? orgItemId, int applicationId, int pageSize, int pageIndex, string searchColumn, string searchInput, string orderBy)
		{
			var res = await SendPostRequestAsync<PagedData<ApplicationDeviceInfo>, object>(EnviromentHelper.GetUri($"esWindowsAgent/GetApplicationDevicesPaged"), new
			{
				orgItemId,
				applicationId,
				pageSize,
				pageIndex,
				searchColumn,
				searchInput,
				orderBy
			});
			if(!res.IsSuccess)
			{
				throw res.GetException();
			}
			return res.Data;
		}
		/// <summary>
		/// Returns the export as raw bytes taken from the response Data. This code neither names a
		/// file nor looks at the content. The nullable orgItemId alone forms the body.
		/// </summary>
		public byte[] ExportApplications(int? orgItemId)
		{
			var res = AsyncHelpers.RunSync(() => SendPostRequestAsync<byte[], object>(EnviromentHelper.GetUri($"esWindowsAgent/ExportApplications"), orgItemId));
			if(!res.IsSuccess)
			{
				throw res.GetException();
			}
			return res.Data;
		}
		public async System.Threading.Tasks.Task<byte[]> ExportApplicationsAsync(int? orgItemId)
		{
			var res = await SendPostRequestAsync<byte[], object>(EnviromentHelper.GetUri($"esWindowsAgent/ExportApplications"), orgItemId);
			if(!res.IsSuccess)
			{
				throw res.GetException();
			}
			return res.Data;
		}
		/// <summary>
		/// Like ExportApplications, but orgItemId and applicationId are bundled into one anonymous
		/// body object, so the export covers a single application.
		/// </summary>
		public byte[] ExportApplicationDevices(int? orgItemId, int applicationId)
		{
			var res = AsyncHelpers.RunSync(() => SendPostRequestAsync<byte[], object>(EnviromentHelper.GetUri($"esWindowsAgent/ExportApplicationDevices"), new
			{
				orgItemId,
				applicationId
			}));
			if(!res.IsSuccess)
			{
				throw res.GetException();
			}
			return res.Data;
		}
		public async System.Threading.Tasks.Task<byte[]> ExportApplicationDevicesAsync(int? orgItemId, int applicationId)
		{
			var res = await SendPostRequestAsync<byte[], object>(EnviromentHelper.GetUri($"esWindowsAgent/ExportApplicationDevices"), new
			{
				orgItemId,
				applicationId
			});
			if(!res.IsSuccess)
			{
				throw res.GetException();
			}
			return res.Data;
		}
		/// <summary>
		/// Takes no arguments, so an empty anonymous object is posted as the body, and the
		/// DeviceAppGroupInfo array comes back through the same check of the success flag.
		/// </summary>
		public DeviceAppGroupInfo[] GetDeviceAppGroups()
		{
			var res = AsyncHelpers.RunSync(() => SendPostRequestAsync<DeviceAppGroupInfo[], object>(EnviromentHelper.GetUri($"esWindowsAgent/GetDeviceAppGroups"), new
			{
			}));
			// Failure handling is the same as in every other operation here: the exception from
			// GetException is thrown before Data is touched.
			if(!res.IsSuccess)
			{
				throw res.GetException();
			}
			return res.Data;
		}
	}
}
