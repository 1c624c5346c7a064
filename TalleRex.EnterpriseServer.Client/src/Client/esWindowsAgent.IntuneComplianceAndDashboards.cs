/*
 * Forwards Intune compliance profile and setting operations, an organization lookup, and update
 * and DEX dashboard queries from the client to server endpoints under the esWindowsAgent path.
 * Each operation builds its URI by passing a relative endpoint path to EnviromentHelper.GetUri,
 * posts one request through the inherited SendPostRequestAsync, and then checks IsSuccess on the
 * response. A failed response is turned into an exception by GetException and thrown. A successful
 * one yields its Data, or nothing for the delete calls. Most operations come in pairs: a
 * synchronous method that wraps the request in AsyncHelpers.RunSync, and an Async method that
 * awaits the same request directly.
 */
using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Base.Models;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Client
{
	public partial class esWindowsAgent : ServiceProxy
	{
		/// <summary>
		/// Fetches one page of device compliance profiles. The five arguments travel as an
		/// anonymous object whose property names come from the parameter names, so renaming a
		/// parameter changes the field name the server receives. For example, pageSize 25 and
		/// pageIndex 3 are sent as pageSize=25 and pageIndex=3 exactly as given, with no range
		/// check or adjustment here.
		/// </summary>
		public global::TalleRex.EnterpriseServer.Base.Common.PagedData<global::TalleRex.EnterpriseServer.Base.WindowsAgent.IntuneComplianceDevicesProfile> GetIntuneComplianceProfiles(global::System.String filterValue, global::System.String orderBy, global::System.Int32 pageSize, global::System.Int32 pageIndex, global::TalleRex.EnterpriseServer.Base.WindowsAgent.IntuneCompliancePlatformType[] platforms)
		{
			// RunSync lets a synchronous caller wait on the same request that the Async twin
			// awaits. The endpoint string must stay identical in both methods, or the two paths
			// would reach different server actions.
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<global::TalleRex.EnterpriseServer.Base.Common.PagedData<global::TalleRex.EnterpriseServer.Base.WindowsAgent.IntuneComplianceDevicesProfile>, dynamic>(EnviromentHelper.GetUri("esWindowsAgent/GetIntuneComplianceProfiles"), new { filterValue, orderBy, pageSize, pageIndex, platforms, }));
			// The success check comes before Data is read, so a caller never receives Data from a
			// failed call.
			if (!response.IsSuccess)
			{
				// Throws whatever exception the response builds rather than one fixed type, so the
				// type a caller must catch depends on GetException.
				throw response.GetException();
			}
			return response.Data;
		}

		/// <summary>
		/// Same endpoint, body and error handling as the synchronous version, but awaited, so the
		/// calling thread is not held while the request runs.
		/// </summary>
		public async Task<global::TalleRex.EnterpriseServer.Base.Common.PagedData<global::TalleRex.EnterpriseServer.Base.WindowsAgent.IntuneComplianceDevicesProfile>> GetIntuneComplianceProfilesAsync(global::System.String filterValue, global::System.String orderBy, global::System.Int32 pageSize, global::System.Int32 pageIndex, global::TalleRex.EnterpriseServer.Base.WindowsAgent.IntuneCompliancePlatformType[] platforms)
		{
			var response = await SendPostRequestAsync<global::TalleRex.EnterpriseServer.Base.Common.PagedData<global::TalleRex.EnterpriseServer.Base.WindowsAgent.IntuneComplianceDevicesProfile>, dynamic>(EnviromentHelper.GetUri("esWindowsAgent/GetIntuneComplianceProfiles"), new { filterValue, orderBy, pageSize, pageIndex, platforms, });
			if (!response.IsSuccess)
			{
				throw response.GetException();
			}
			return response.Data;
		}

		/// <summary>
		/// Lists agentless compliance profiles with the same paging and filter fields as the device
		/// listing, plus orgItemId. The platforms array is passed as it is, with no null or empty
		/// check before sending.
		/// </summary>
		public global::TalleRex.EnterpriseServer.Base.Common.PagedData<global::TalleRex.EnterpriseServer.Base.WindowsAgent.IntuneComplianceAgentlessProfile> GetIntuneComplianceAgentlessProfiles(global::System.String filterValue, global::System.String orderBy, global::System.Int32 pageSize, global::System.Int32 pageIndex, global::TalleRex.EnterpriseServer.Base.WindowsAgent.IntuneCompliancePlatformType[] platforms, global::System.Int32 orgItemId)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<global::TalleRex.EnterpriseServer.Base.Common.PagedData<global::TalleRex.EnterpriseServer.Base.WindowsAgent.IntuneComplianceAgentlessProfile>, dynamic>(EnviromentHelper.GetUri("esWindowsAgent/GetIntuneComplianceAgentlessProfiles"), new { filterValue, orderBy, pageSize, pageIndex, platforms, orgItemId, }));
			if (!response.IsSuccess)
			{
				throw response.GetException();
			}
			return response.Data;
		}

		/// <summary>
		/// Async twin of the agentless listing. Keep its anonymous object in step with the
		/// synchronous one so both send the same six fields.
		/// </summary>
		public async Task<global::TalleRex.EnterpriseServer.Base.Common.PagedData<global::TalleRex.EnterpriseServer.Base.WindowsAgent.IntuneComplianceAgentlessProfile>> GetIntuneComplianceAgentlessProfilesAsync(global::System.String filterValue, global::System.String orderBy, global::System.Int32 pageSize, global::System.Int32 pageIndex, global::TalleRex.EnterpriseServer.Base.WindowsAgent.IntuneCompliancePlatformType[] platforms, global::System.Int32 orgItemId)
		{
			var response = await SendPostRequestAsync<global::TalleRex.EnterpriseServer.Base.Common.PagedData<global::TalleRex.EnterpriseServer.Base.WindowsAgent.IntuneComplianceAgentlessProfile>, dynamic>(EnviromentHelper.GetUri("esWindowsAgent/GetIntuneComplianceAgentlessProfiles"), new { filterValue, orderBy, pageSize, pageIndex, platforms, orgItemId, });
			if (!response.IsSuccess)
			{
				throw response.GetException();
			}
			return response.Data;
		}

		/// <summary>
		/// Uses the non-generic SendPostRequestAsync overload, so no payload is read back, and
		/// success shows only as the absence of an exception. The templateId goes as the bare body
		/// value rather than inside a named field as in the listing calls.
		/// </summary>
		public void DeleteIntuneComplianceTemplate(global::System.Int32 templateId)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esWindowsAgent/DeleteIntuneComplianceTemplate"), templateId));
			if (!response.IsSuccess)
			{
				throw response.GetException();
			}
		}

		/// <summary>
		/// Awaited form of the template delete, with the same bare-value body and the same
		/// exception on failure.
		/// </summary>
		public async Task DeleteIntuneComplianceTemplateAsync(global::System.Int32 templateId)
		{
			var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esWindowsAgent/DeleteIntuneComplianceTemplate"), templateId);
			if (!response.IsSuccess)
			{
				throw response.GetException();
			}
		}

		/// <summary>
		/// Takes no arguments but still posts an empty anonymous object as the body, the same shape
		/// the threshold read uses further down.
		/// </summary>
		public global::TalleRex.EnterpriseServer.Base.WindowsAgent.IntuneComplianceSetting[] GetIntuneComplianceSettings()
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<global::TalleRex.EnterpriseServer.Base.WindowsAgent.IntuneComplianceSetting[], dynamic>(EnviromentHelper.GetUri("esWindowsAgent/GetIntuneComplianceSettings"), new { }));
			if (!response.IsSuccess)
			{
				throw response.GetException();
			}
			return response.Data;
		}

		/// <summary>
		/// Async form of the settings read. The result array comes straight from Data with no
		/// copying or filtering.
		/// </summary>
		public async Task<global::TalleRex.EnterpriseServer.Base.WindowsAgent.IntuneComplianceSetting[]> GetIntuneComplianceSettingsAsync()
		{
			var response = await SendPostRequestAsync<global::TalleRex.EnterpriseServer.Base.WindowsAgent.IntuneComplianceSetting[], dynamic>(EnviromentHelper.GetUri("esWindowsAgent/GetIntuneComplianceSettings"), new { });
			if (!response.IsSuccess)
			{
				throw response.GetException();
			}
			return response.Data;
		}

		/// <summary>
		/// Sends templateId as a bare value, the same form the template delete uses, and returns
		/// the single device profile found in Data.
		/// </summary>
		public global::TalleRex.EnterpriseServer.Base.WindowsAgent.IntuneComplianceDevicesProfile GetIntuneComplianceProfile(global::System.Int32 templateId)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<global::TalleRex.EnterpriseServer.Base.WindowsAgent.IntuneComplianceDevicesProfile, dynamic>(EnviromentHelper.GetUri("esWindowsAgent/GetIntuneComplianceProfile"), templateId));
			if (!response.IsSuccess)
			{
				throw response.GetException();
			}
			return response.Data;
		}

		/// <summary>
		/// Awaited twin of the single-profile read, posting to the same endpoint.
		/// </summary>
		public async Task<global::TalleRex.EnterpriseServer.Base.WindowsAgent.IntuneComplianceDevicesProfile> GetIntuneComplianceProfileAsync(global::System.Int32 templateId)
		{
			var response = await SendPostRequestAsync<global::TalleRex.EnterpriseServer.Base.WindowsAgent.IntuneComplianceDevicesProfile, dynamic>(EnviromentHelper.GetUri("esWindowsAgent/GetIntuneComplianceProfile"), templateId);
			if (!response.IsSuccess)
			{
				throw response.GetException();
			}
			return response.Data;
		}

		/// <summary>
		/// Posts the whole profile object and returns the Int32 the server sends back unchanged.
		/// This method assigns no meaning to that number.
		/// </summary>
		public global::System.Int32 SetIntuneComplianceProfile(global::TalleRex.EnterpriseServer.Base.WindowsAgent.IntuneComplianceDevicesProfile profile)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<global::System.Int32, dynamic>(EnviromentHelper.GetUri("esWindowsAgent/SetIntuneComplianceProfile"), profile));
			if (!response.IsSuccess)
			{
				throw response.GetException();
			}
			return response.Data;
		}

		/// <summary>
		/// Async counterpart of the profile save. The returned Int32 is Data from the successful
		/// response.
		/// </summary>
		public async Task<global::System.Int32> SetIntuneComplianceProfileAsync(global::TalleRex.EnterpriseServer.Base.WindowsAgent.IntuneComplianceDevicesProfile profile)
		{
			var response = await SendPostRequestAsync<global::System.Int32, dynamic>(EnviromentHelper.GetUri("esWindowsAgent/SetIntuneComplianceProfile"), profile);
			if (!response.IsSuccess)
			{
				throw response.GetException();
			}
			return response.Data;
		}

		/// <summary>
		/// Deletes an agentless profile by posting profileId as a bare value through the no-result
		/// overload. Failure surfaces only as the thrown exception.
		/// </summary>
		public void DeleteIntuneComplianceAgentlessProfile(global::System.Int32 profileId)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esWindowsAgent/DeleteIntuneComplianceAgentlessProfile"), profileId));
			if (!response.IsSuccess)
			{
				throw response.GetException();
			}
		}

		/// <summary>
		/// Awaited form of the agentless delete, sharing its endpoint and body shape.
		/// </summary>
		public async Task DeleteIntuneComplianceAgentlessProfileAsync(global::System.Int32 profileId)
		{
			var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esWindowsAgent/DeleteIntuneComplianceAgentlessProfile"), profileId);
			if (!response.IsSuccess)
			{
				throw response.GetException();
			}
		}

		/// <summary>
		/// Saves an agentless profile by posting the object whole. The Int32 the server returns is
		/// passed through as is.
		/// </summary>
		public global::System.Int32 SetIntuneComplianceAgentlessProfile(global::TalleRex.EnterpriseServer.Base.WindowsAgent.IntuneComplianceAgentlessProfile profile)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<global::System.Int32, dynamic>(EnviromentHelper.GetUri("esWindowsAgent/SetIntuneComplianceAgentlessProfile"), profile));
			if (!response.IsSuccess)
			{
				throw response.GetException();
			}
			return response.Data;
		}

		/// <summary>
		/// Async counterpart of the agentless save, with identical endpoint and result handling.
		/// </summary>
		public async Task<global::System.Int32> SetIntuneComplianceAgentlessProfileAsync(global::TalleRex.EnterpriseServer.Base.WindowsAgent.IntuneComplianceAgentlessProfile profile)
		{
			var response = await SendPostRequestAsync<global::System.Int32, dynamic>(EnviromentHelper.GetUri("esWindowsAgent/SetIntuneComplianceAgentlessProfile"), profile);
			if (!response.IsSuccess)
			{
				throw response.GetException();
			}
			return response.Data;
		}

		/// <summary>
		/// Reads one agentless profile, sending profileId bare in the same way the agentless delete
		/// does.
		/// </summary>
		public global::TalleRex.EnterpriseServer.Base.WindowsAgent.IntuneComplianceAgentlessProfile GetIntuneComplianceAgentlessProfile(global::System.Int32 profileId)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<global::TalleRex.EnterpriseServer.Base.WindowsAgent.IntuneComplianceAgentlessProfile, dynamic>(EnviromentHelper.GetUri("esWindowsAgent/GetIntuneComplianceAgentlessProfile"), profileId));
			if (!response.IsSuccess)
			{
				throw response.GetException();
			}
			return response.Data;
		}

		/// <summary>
		/// Awaited twin of the agentless profile read.
		/// </summary>
		public async Task<global::TalleRex.EnterpriseServer.Base.WindowsAgent.IntuneComplianceAgentlessProfile> GetIntuneComplianceAgentlessProfileAsync(global::System.Int32 profileId)
		{
			var response = await SendPostRequestAsync<global::TalleRex.EnterpriseServer.Base.WindowsAgent.IntuneComplianceAgentlessProfile, dynamic>(EnviromentHelper.GetUri("esWindowsAgent/GetIntuneComplianceAgentlessProfile"), profileId);
			if (!response.IsSuccess)
			{
				throw response.GetException();
			}
			return response.Data;
		}

		/// <summary>
		/// Posts userId as a bare value and returns the OrgItemInfo array from Data as it arrives.
		/// </summary>
		public global::TalleRex.EnterpriseServer.Base.WindowsAgent.OrgItemInfo[] GetOrgsWithAgentDevices(global::System.Int32 userId)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<global::TalleRex.EnterpriseServer.Base.WindowsAgent.OrgItemInfo[], dynamic>(EnviromentHelper.GetUri("esWindowsAgent/GetOrgsWithAgentDevices"), userId));
			if (!response.IsSuccess)
			{
				throw response.GetException();
			}
			return response.Data;
		}

		/// <summary>
		/// Async form of the organization lookup, posting to the same endpoint with the same bare
		/// userId body.
		/// </summary>
		public async Task<global::TalleRex.EnterpriseServer.Base.WindowsAgent.OrgItemInfo[]> GetOrgsWithAgentDevicesAsync(global::System.Int32 userId)
		{
			var response = await SendPostRequestAsync<global::TalleRex.EnterpriseServer.Base.WindowsAgent.OrgItemInfo[], dynamic>(EnviromentHelper.GetUri("esWindowsAgent/GetOrgsWithAgentDevices"), userId);
			if (!response.IsSuccess)
			{
				throw response.GetException();
			}
			return response.Data;
		}

		/// <summary>
		/// Hands the filter object to the request as it is. Any defaults or limits it carries are
		/// set by its own type and by the server, not here.
		/// </summary>
		public global::TalleRex.EnterpriseServer.Base.WindowsAgent.UpdateDashboardAggregates GetUpdateDashboardAggregates(global::TalleRex.EnterpriseServer.Base.WindowsAgent.UpdateDashboardFilter filter)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<global::TalleRex.EnterpriseServer.Base.WindowsAgent.UpdateDashboardAggregates, dynamic>(EnviromentHelper.GetUri("esWindowsAgent/GetUpdateDashboardAggregates"), filter));
			if (!response.IsSuccess)
			{
				throw response.GetException();
			}
			return response.Data;
		}

		/// <summary>
		/// Awaited version of the aggregates query, sending the same filter object.
		/// </summary>
		public async Task<global::TalleRex.EnterpriseServer.Base.WindowsAgent.UpdateDashboardAggregates> GetUpdateDashboardAggregatesAsync(global::TalleRex.EnterpriseServer.Base.WindowsAgent.UpdateDashboardFilter filter)
		{
			var response = await SendPostRequestAsync<global::TalleRex.EnterpriseServer.Base.WindowsAgent.UpdateDashboardAggregates, dynamic>(EnviromentHelper.GetUri("esWindowsAgent/GetUpdateDashboardAggregates"), filter);
			if (!response.IsSuccess)
			{
				throw response.GetException();
			}
			return response.Data;
		}

		/// <summary>
		/// Posts the same UpdateDashboardFilter type as the aggregates call, but to a different
		/// endpoint. This method has no separate page arguments, so any paging values must travel
		/// inside the filter.
		/// </summary>
		public global::TalleRex.EnterpriseServer.Base.WindowsAgent.DeviceUpdateDiagnosticsResult GetDashboardDevicesPaged(global::TalleRex.EnterpriseServer.Base.WindowsAgent.UpdateDashboardFilter filter)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<global::TalleRex.EnterpriseServer.Base.WindowsAgent.DeviceUpdateDiagnosticsResult, dynamic>(EnviromentHelper.GetUri("esWindowsAgent/GetDashboardDevicesPaged"), filter));
			if (!response.IsSuccess)
			{
				throw response.GetException();
			}
			return response.Data;
		}

		/// <summary>
		/// Async twin of the paged device query, returning the DeviceUpdateDiagnosticsResult taken
		/// from Data.
		/// </summary>
		public async Task<global::TalleRex.EnterpriseServer.Base.WindowsAgent.DeviceUpdateDiagnosticsResult> GetDashboardDevicesPagedAsync(global::TalleRex.EnterpriseServer.Base.WindowsAgent.UpdateDashboardFilter filter)
		{
			var response = await SendPostRequestAsync<global::TalleRex.EnterpriseServer.Base.WindowsAgent.DeviceUpdateDiagnosticsResult, dynamic>(EnviromentHelper.GetUri("esWindowsAgent/GetDashboardDevicesPaged"), filter);
			if (!response.IsSuccess)
			{
				throw response.GetException();
			}
			return response.Data;
		}

		/// <summary>
		/// Reads the stored quality thresholds by posting an empty anonymous object, since the
		/// endpoint needs no input from the caller.
		/// </summary>
		public global::TalleRex.EnterpriseServer.Base.WindowsAgent.UpdateDashboardQualityThresholds GetUpdateDashboardQualityThresholds()
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<global::TalleRex.EnterpriseServer.Base.WindowsAgent.UpdateDashboardQualityThresholds, dynamic>(EnviromentHelper.GetUri("esWindowsAgent/GetUpdateDashboardQualityThresholds"), new { }));
			if (!response.IsSuccess)
			{
				throw response.GetException();
			}
			return response.Data;
		}

		/// <summary>
		/// Awaited form of the threshold read.
		/// </summary>
		public async Task<global::TalleRex.EnterpriseServer.Base.WindowsAgent.UpdateDashboardQualityThresholds> GetUpdateDashboardQualityThresholdsAsync()
		{
			var response = await SendPostRequestAsync<global::TalleRex.EnterpriseServer.Base.WindowsAgent.UpdateDashboardQualityThresholds, dynamic>(EnviromentHelper.GetUri("esWindowsAgent/GetUpdateDashboardQualityThresholds"), new { });
			if (!response.IsSuccess)
			{
				throw response.GetException();
			}
			return response.Data;
		}

		/// <summary>
		/// Posts the thresholds object whole and returns the server's Int32 result untouched.
		/// Nothing in this method reads or checks that value.
		/// </summary>
		public global::System.Int32 SaveUpdateDashboardQualityThresholds(global::TalleRex.EnterpriseServer.Base.WindowsAgent.UpdateDashboardQualityThresholds thresholds)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<global::System.Int32, dynamic>(EnviromentHelper.GetUri("esWindowsAgent/SaveUpdateDashboardQualityThresholds"), thresholds));
			if (!response.IsSuccess)
			{
				throw response.GetException();
			}
			return response.Data;
		}

		/// <summary>
		/// Async counterpart of the threshold save, posting to the same endpoint.
		/// </summary>
		public async Task<global::System.Int32> SaveUpdateDashboardQualityThresholdsAsync(global::TalleRex.EnterpriseServer.Base.WindowsAgent.UpdateDashboardQualityThresholds thresholds)
		{
			var response = await SendPostRequestAsync<global::System.Int32, dynamic>(EnviromentHelper.GetUri("esWindowsAgent/SaveUpdateDashboardQualityThresholds"), thresholds);
			if (!response.IsSuccess)
			{
				throw response.GetException();
			}
			return response.Data;
		}

		/// <summary>
		/// Sends the DexDashboardFilter to its own endpoint and returns the aggregates from Data.
		/// Like the other synchronous methods, it waits through RunSync until the response is
		/// available before checking IsSuccess.
		/// </summary>
		public global::TalleRex.EnterpriseServer.Base.WindowsAgent.DexDashboardAggregates GetDexDashboardAggregates(global::TalleRex.EnterpriseServer.Base.WindowsAgent.DexDashboardFilter filter)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<global::TalleRex.EnterpriseServer.Base.WindowsAgent.DexDashboardAggregates, dynamic>(EnviromentHelper.GetUri("esWindowsAgent/GetDexDashboardAggregates"), filter));
			if (!response.IsSuccess)
			{
				throw response.GetException();
			}
			return response.Data;
		}

	}
}
