/*
 * Forwards dashboard, device-listing, problem-report and settings-profile operations to server
 * endpoints under the esWindowsAgent path. Each operation is one POST through the inherited
 * SendPostRequestAsync, sent to a URI built by EnviromentHelper.GetUri. A call either sends its
 * single argument as the whole request body, or packs its arguments into an anonymous object whose
 * property names become the body's fields. The reply wrapper is checked for IsSuccess: on failure
 * the exception it produces is thrown, otherwise its Data is returned unchanged. Blocking variants
 * run the same request through AsyncHelpers.RunSync, so the async and blocking forms of an
 * operation share one endpoint path and body shape.
 */
using System;
using System.Threading.Tasks;
using TalleRex.Base.BaseProxy.Base;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Diagnostics;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using TalleRex.Base.BaseProxy.Helpers;

namespace TalleRex.EnterpriseServer.Client
{
	public partial class esWindowsAgent: ServiceProxy
	{
		
		/// <summary>
		/// The filter goes out as the entire body rather than nested under a named field, so the
		/// endpoint receives the filter's own members at the top level.
		/// </summary>
		public async Task<DexDashboardAggregates> GetDexDashboardAggregatesAsync(DexDashboardFilter filter)
		{
			var result = await SendPostRequestAsync<DexDashboardAggregates, Object>(EnviromentHelper.GetUri("esWindowsAgent/GetDexDashboardAggregates"), filter);
			// A failed call never yields partial data. The wrapper's own exception is thrown, so
			// callers deal with errors by catching rather than by checking a return value.
			if (!result.IsSuccess) throw result.GetException();
			return result.Data;
		}
		
		public DeviceDexDiagnosticsResult GetDexDashboardDevicesPaged(DexDashboardFilter filter)
		{
			// RunSync blocks the calling thread until the POST completes and turns the
			// asynchronous send into a plain return value. The path string must stay identical to
			// the one in GetDexDashboardDevicesPagedAsync so that both forms reach the same
			// endpoint.
			var result = AsyncHelpers.RunSync(async () => await SendPostRequestAsync<DeviceDexDiagnosticsResult, Object>(EnviromentHelper.GetUri("esWindowsAgent/GetDexDashboardDevicesPaged"), filter));
			if (!result.IsSuccess) throw result.GetException();
			return result.Data;
		}
		
		public async Task<DeviceDexDiagnosticsResult> GetDexDashboardDevicesPagedAsync(DexDashboardFilter filter)
		{
			var result = await SendPostRequestAsync<DeviceDexDiagnosticsResult, Object>(EnviromentHelper.GetUri("esWindowsAgent/GetDexDashboardDevicesPaged"), filter);
			if (!result.IsSuccess) throw result.GetException();
			return result.Data;
		}
		
		public DeviceInfo[] GetMyManagedDevices(System.Int32 accountId)
		{
			// The account id is posted as a bare integer body, not wrapped in an object with an
			// accountId field as the multi-argument calls do. Changing this shape changes what the
			// endpoint must read.
			var result = AsyncHelpers.RunSync(async () => await SendPostRequestAsync<DeviceInfo[], Object>(EnviromentHelper.GetUri("esWindowsAgent/GetMyManagedDevices"), accountId));
			if (!result.IsSuccess) throw result.GetException();
			return result.Data;
		}
		
		public async Task<DeviceInfo[]> GetMyManagedDevicesAsync(System.Int32 accountId)
		{
			var result = await SendPostRequestAsync<DeviceInfo[], Object>(EnviromentHelper.GetUri("esWindowsAgent/GetMyManagedDevices"), accountId);
			if (!result.IsSuccess) throw result.GetException();
			return result.Data;
		}
		
		public ManagedDeviceInfo[] GetMyMobileDevices(System.Int32 orgItemId)
		{
			// Uses the same bare-integer body as GetMyManagedDevices, here carrying orgItemId, and
			// reads the reply as ManagedDeviceInfo elements instead of DeviceInfo.
			var result = AsyncHelpers.RunSync(async () => await SendPostRequestAsync<ManagedDeviceInfo[], Object>(EnviromentHelper.GetUri("esWindowsAgent/GetMyMobileDevices"), orgItemId));
			if (!result.IsSuccess) throw result.GetException();
			return result.Data;
		}
		
		public async Task<ManagedDeviceInfo[]> GetMyMobileDevicesAsync(System.Int32 orgItemId)
		{
			var result = await SendPostRequestAsync<ManagedDeviceInfo[], Object>(EnviromentHelper.GetUri("esWindowsAgent/GetMyMobileDevices"), orgItemId);
			if (!result.IsSuccess) throw result.GetException();
			return result.Data;
		}
		
		/// <summary>
		/// The four arguments travel together as one object and none is checked here, so a null
		/// reporterEmail or description reaches the server as a null field.
		/// </summary>
		public DeviceProblemReportResult ReportDeviceProblem(
			System.Guid           guid, 
			System.Int32        orgItemId, 
			System.String       reporterEmail, 
			System.String          description
		)
		{
			// The names on the left of each assignment, not the parameter variables, define the
			// body's fields. Renaming a parameter leaves the request unchanged as long as the
			// left-hand name stays.
			var result = AsyncHelpers.RunSync(async () => await SendPostRequestAsync<DeviceProblemReportResult, Object>(EnviromentHelper.GetUri("esWindowsAgent/ReportDeviceProblem"), new
			{
				guid           = guid, 
				orgItemId      = orgItemId, 
				reporterEmail  = reporterEmail, 
				description    = description
			}));
			if (!result.IsSuccess) throw result.GetException();
			return result.Data;
		}
		
		public async Task<DeviceProblemReportResult> ReportDeviceProblemAsync(
			System.Guid           guid, 
			System.Int32        orgItemId, 
			System.String       reporterEmail, 
			System.String          description
		)
		{
			// Builds the same four-field body as ReportDeviceProblem, so a field added to one must
			// be added to the other to keep both forms equivalent.
			var result = await SendPostRequestAsync<DeviceProblemReportResult, Object>(EnviromentHelper.GetUri("esWindowsAgent/ReportDeviceProblem"), new
			{
				guid           = guid, 
				orgItemId      = orgItemId, 
				reporterEmail  = reporterEmail, 
				description    = description
			});
			if (!result.IsSuccess) throw result.GetException();
			return result.Data;
		}
		
		/// <summary>
		/// Returns the list of settings keys supported by the remote Windows agents
		/// </summary>
		public WinAgentSettingsKeyInfo[] GetDeviceSettingsProfileKeys()
		{
			// An empty anonymous object is posted rather than null, so the request carries a body
			// with no fields. The keys come back as the array the server places in Data.
			var result = AsyncHelpers.RunSync(async () => await SendPostRequestAsync<WinAgentSettingsKeyInfo[], Object>(EnviromentHelper.GetUri("esWindowsAgent/GetDeviceSettingsProfileKeys"), new { }));
			if (!result.IsSuccess) throw result.GetException();
			return result.Data;
		}
		
		/// <summary>
		/// Returns the list of settings keys supported by the remote Windows agents
		/// </summary>
		public async Task<WinAgentSettingsKeyInfo[]> GetDeviceSettingsProfileKeysAsync()
		{
			var result = await SendPostRequestAsync<WinAgentSettingsKeyInfo[], Object>(EnviromentHelper.GetUri("esWindowsAgent/GetDeviceSettingsProfileKeys"), new { });
			if (!result.IsSuccess) throw result.GetException();
			return result.Data;
		}
		
		/// <summary>
		/// When name is left at its default, null is still written into the body as the name field,
		/// alongside settingsId and changes.
		/// </summary>
		public ProfileSettingsEditResult UpdateDeviceSettingsProfileValues(
			System.Int32                            settingsId, 
			WinAgentSettingsValueChange[]             changes, 
			string                                       name = null
		)
		{
			var result = AsyncHelpers.RunSync(async () => await SendPostRequestAsync<ProfileSettingsEditResult, Object>(EnviromentHelper.GetUri("esWindowsAgent/UpdateDeviceSettingsProfileValues"), new
			{
				settingsId  = settingsId, 
				changes     = changes, 
				name        = name
			}));
			if (!result.IsSuccess) throw result.GetException();
			return result.Data;
		}
		
		public async Task<ProfileSettingsEditResult> UpdateDeviceSettingsProfileValuesAsync(
			System.Int32                            settingsId, 
			WinAgentSettingsValueChange[]             changes, 
			string                                       name = null
		)
		{
			// Mirrors the blocking overload's three-field body. The default for name is applied at
			// the call site, so both overloads post null when it is omitted.
			var result = await SendPostRequestAsync<ProfileSettingsEditResult, Object>(EnviromentHelper.GetUri("esWindowsAgent/UpdateDeviceSettingsProfileValues"), new
			{
				settingsId  = settingsId, 
				changes     = changes, 
				name        = name
			});
			if (!result.IsSuccess) throw result.GetException();
			return result.Data;
		}
		
		/// <summary>
		/// Creates a copy of an existing device settings profile, optionally on a different organization
		/// </summary>
		public System.Int32 CopyDeviceSettingsProfile(
			System.Int32    sourceSettingsId, 
			string          name, 
			System.Int32? orgItemId = null
		)
		{
			// Example: CopyDeviceSettingsProfile(12, "Copy") posts sourceSettingsId = 12, name =
			// "Copy" and orgItemId = null, then returns the integer the server places in Data. The
			// nullable orgItemId keeps "not given" distinct from 0.
			var result = AsyncHelpers.RunSync(async () => await SendPostRequestAsync<System.Int32, Object>(EnviromentHelper.GetUri("esWindowsAgent/CopyDeviceSettingsProfile"), new
			{
				sourceSettingsId  = sourceSettingsId, 
				name              = name, 
				orgItemId         = orgItemId
			}));
			if (!result.IsSuccess) throw result.GetException();
			return result.Data;
		}
		
		/// <summary>
		/// Creates a copy of an existing device settings profile, optionally on a different organization
		/// </summary>
		public async Task<System.Int32> CopyDeviceSettingsProfileAsync(
			System.Int32    sourceSettingsId, 
			string          name, 
			System.Int32? orgItemId = null
		)
		{
			var result = await SendPostRequestAsync<System.Int32, Object>(EnviromentHelper.GetUri("esWindowsAgent/CopyDeviceSettingsProfile"), new
			{
				sourceSettingsId  = sourceSettingsId, 
				name              = name, 
				orgItemId         = orgItemId
			});
			// The integer is returned straight from Data; a failed copy throws here before any
			// value reaches the caller.
			if (!result.IsSuccess) throw result.GetException();
			return result.Data;
		}
		
		/// <summary>
		/// deviceId and the whole DeviceSettingsEdit are sent as two sibling fields. The edit is
		/// therefore nested under "edit" rather than spread across the top level, as the dashboard
		/// filter is.
		/// </summary>
		public ProfileSettingsEditResult UpdateDeviceSettingValues(
			System.Int32              deviceId, 
			DeviceSettingsEdit            edit
		)
		{
			var result = AsyncHelpers.RunSync(async () => await SendPostRequestAsync<ProfileSettingsEditResult, Object>(EnviromentHelper.GetUri("esWindowsAgent/UpdateDeviceSettingValues"), new
			{
				deviceId  = deviceId, 
				edit      = edit
			}));
			if (!result.IsSuccess) throw result.GetException();
			return result.Data;
		}
		
		public async Task<ProfileSettingsEditResult> UpdateDeviceSettingValuesAsync(
			System.Int32              deviceId, 
			DeviceSettingsEdit            edit
		)
		{
			var result = await SendPostRequestAsync<ProfileSettingsEditResult, Object>(EnviromentHelper.GetUri("esWindowsAgent/UpdateDeviceSettingValues"), new
			{
				deviceId  = deviceId, 
				edit      = edit
			});
			if (!result.IsSuccess) throw result.GetException();
			return result.Data;
		}
		
		/// <summary>
		/// baselinePolicy is nullable here, so leaving it out posts a null field.
		/// CreateIntuneDeviceTemplateWithSettings differs: its non-nullable flag always sends true
		/// or false.
		/// </summary>
		public ProfileSettingsEditResult UpdateIntuneDeviceTemplateSettingValues(
			System.Int32                             templateId, 
			IntuneSettingValueChange[]                  changes, 
			string                                          name = null, 
			System.Boolean?                       baselinePolicy = null
		)
		{
			var result = AsyncHelpers.RunSync(async () => await SendPostRequestAsync<ProfileSettingsEditResult, Object>(EnviromentHelper.GetUri("esWindowsAgent/UpdateIntuneDeviceTemplateSettingValues"), new
			{
				templateId      = templateId, 
				changes         = changes, 
				name            = name, 
				baselinePolicy  = baselinePolicy
			}));
			if (!result.IsSuccess) throw result.GetException();
			return result.Data;
		}
		
		public async Task<ProfileSettingsEditResult> UpdateIntuneDeviceTemplateSettingValuesAsync(
			System.Int32                             templateId, 
			IntuneSettingValueChange[]                  changes, 
			string                                          name = null, 
			System.Boolean?                       baselinePolicy = null
		)
		{
			var result = await SendPostRequestAsync<ProfileSettingsEditResult, Object>(EnviromentHelper.GetUri("esWindowsAgent/UpdateIntuneDeviceTemplateSettingValues"), new
			{
				templateId      = templateId, 
				changes         = changes, 
				name            = name, 
				baselinePolicy  = baselinePolicy
			});
			if (!result.IsSuccess) throw result.GetException();
			return result.Data;
		}
		
		/// <summary>
		/// All four values are required and have no defaults. The settings array travels in the
		/// same request as name and platform, and platform is posted as its
		/// IntuneSettingsPlatformType value.
		/// </summary>
		public System.Int32 CreateIntuneDeviceTemplateWithSettings(
			System.String                            name, 
			IntuneSettingsPlatformType           platform, 
			System.Boolean                  baselinePolicy, 
			IntuneSettingValueChange[]             settings
		)
		{
			var result = AsyncHelpers.RunSync(async () => await SendPostRequestAsync<System.Int32, Object>(EnviromentHelper.GetUri("esWindowsAgent/CreateIntuneDeviceTemplateWithSettings"), new
			{
				name            = name, 
				platform        = platform, 
				baselinePolicy  = baselinePolicy, 
				settings        = settings
			}));
			// Returns the integer from Data only when IsSuccess holds; otherwise the wrapper's
			// exception is thrown, so a failed call never hands back a default 0.
			if (!result.IsSuccess) throw result.GetException();
			return result.Data;
		}
		
		public async Task<System.Int32> CreateIntuneDeviceTemplateWithSettingsAsync(
			System.String                            name, 
			IntuneSettingsPlatformType           platform, 
			System.Boolean                  baselinePolicy, 
			IntuneSettingValueChange[]             settings
		)
		{
			var result = await SendPostRequestAsync<System.Int32, Object>(EnviromentHelper.GetUri("esWindowsAgent/CreateIntuneDeviceTemplateWithSettings"), new
			{
				name            = name, 
				platform        = platform, 
				baselinePolicy  = baselinePolicy, 
				settings        = settings
			});
			if (!result.IsSuccess) throw result.GetException();
			return result.Data;
		}
		
		/// <summary>
		/// Only profileId and changes are posted. No name field is sent, unlike the template and
		/// settings-profile updates above.
		/// </summary>
		public ProfileSettingsEditResult UpdateIntuneAgentlessDeviceProfileSettingValues(
			System.Int32                          profileId, 
			IntuneSettingValueChange[]              changes
		)
		{
			var result = AsyncHelpers.RunSync(async () => await SendPostRequestAsync<ProfileSettingsEditResult, Object>(EnviromentHelper.GetUri("esWindowsAgent/UpdateIntuneAgentlessDeviceProfileSettingValues"), new
			{
				profileId  = profileId, 
				changes    = changes
			}));
			if (!result.IsSuccess) throw result.GetException();
			return result.Data;
		}
		
		public async Task<ProfileSettingsEditResult> UpdateIntuneAgentlessDeviceProfileSettingValuesAsync(
			System.Int32                          profileId, 
			IntuneSettingValueChange[]              changes
		)
		{
			var result = await SendPostRequestAsync<ProfileSettingsEditResult, Object>(EnviromentHelper.GetUri("esWindowsAgent/UpdateIntuneAgentlessDeviceProfileSettingValues"), new
			{
				profileId  = profileId, 
				changes    = changes
			});
			if (!result.IsSuccess) throw result.GetException();
			return result.Data;
		}
		
		/// <summary>
		/// Creates a new Intune Agentless Device settings profile.
		/// </summary>
		public System.Int32 CreateIntuneAgentlessDeviceProfileWithSettings(
			System.Int32                                 orgItemId, 
			IntuneSettingsPlatformType               platform, 
			IntuneDeviceOwnershipType             ownership, 
			IntuneSettingValueChange[]                 settings
		)
		{
			// Sends orgItemId, platform, ownership and settings as four sibling fields. Compared
			// with the template create, ownership takes the place of name and baselinePolicy.
			var result = AsyncHelpers.RunSync(async () => await SendPostRequestAsync<System.Int32, Object>(EnviromentHelper.GetUri("esWindowsAgent/CreateIntuneAgentlessDeviceProfileWithSettings"), new
			{
				orgItemId   = orgItemId, 
				platform    = platform, 
				ownership   = ownership, 
				settings    = settings
			}));
			if (!result.IsSuccess) throw result.GetException();
			return result.Data;
		}
		
		/// <summary>
		/// Creates a new Intune Agentless Device settings profile.
		/// </summary>
		public async Task<System.Int32> CreateIntuneAgentlessDeviceProfileWithSettingsAsync(
			System.Int32                                 orgItemId, 
			IntuneSettingsPlatformType               platform, 
			IntuneDeviceOwnershipType             ownership, 
			IntuneSettingValueChange[]                 settings
		)
		{
			var result = await SendPostRequestAsync<System.Int32, Object>(EnviromentHelper.GetUri("esWindowsAgent/CreateIntuneAgentlessDeviceProfileWithSettings"), new
			{
				orgItemId   = orgItemId, 
				platform    = platform, 
				ownership   = ownership, 
				settings    = settings
			});
			if (!result.IsSuccess) throw result.GetException();
			return result.Data;
		}
		
		/// <summary>
		/// Posts templateId, changes and name. An omitted name goes out as null, just as it does in
		/// the device-template update.
		/// </summary>
		public ProfileSettingsEditResult UpdateIntuneComplianceProfileSettingValues(
			System.Int32                             templateId, 
			IntuneSettingValueChange[]                  changes, 
			System.String                                   name = null
		)
		{
			var result = AsyncHelpers.RunSync(async () => await SendPostRequestAsync<ProfileSettingsEditResult, Object>(EnviromentHelper.GetUri("esWindowsAgent/UpdateIntuneComplianceProfileSettingValues"), new
			{
				templateId  = templateId, 
				changes     = changes, 
				name        = name
			}));
			// Follows the same success check as the other calls: a failed update throws the
			// wrapper's exception, and Data is returned only on success.
			if (!result.IsSuccess) throw result.GetException();
			return result.Data;
		}
	}
}
