/*
 * Wraps remote esMicrosoftOnlineServices operations as client calls: data collection rule
 * associations, user auth methods, Azure plan subscriptions, snapshot and security scores, package
 * and add-on quotas, Defender incident counts, Windows Autopilot devices and profiles, and device
 * groups. Each method builds its URI from a route under esMicrosoftOnlineServices/ via
 * EnviromentHelper.GetUri and posts its arguments with SendPostRequestAsync. Most operations come
 * in pairs: a blocking form that runs the request through AsyncHelpers.RunSync, and an awaitable
 * form with the same route and payload. Both check response.IsSuccess, throw the exception from
 * response.GetException() on failure, and otherwise return response.Data or nothing. These methods
 * keep no state of their own, so they can be called in any order.
 */
using System;
using System.Threading.Tasks;
using TalleRex.Base.BaseProxy.Base.Models;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.Providers.Base.MicrosoftOnlineServices;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzurePlanSubscriptions;
using TalleRex.Providers.Base.MicrosoftOnlineServices.CustomerSnapshotReport;
using TalleRex.Providers.Base.MicrosoftOnlineServices.EntraAuthMethods;
using AsyncHelpers = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers;

namespace TalleRex.EnterpriseServer.Client;

public partial class esMicrosoftOnlineServices : TalleRex.Base.BaseProxy.Base.ServiceProxy
{
	/// <summary>
	/// Blocking call that posts the device Guid and objectId together and returns nothing on
	/// success; any failed response surfaces as an exception rather than a status value.
	/// </summary>
	public void RemoveDataCollectionRuleAssociation(Guid deviceGuid, string objectId)
	{
		// The anonymous object takes its property names from the variables, so the body carries
		// deviceGuid and objectId keys; renaming a parameter here renames the posted field.
		var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esMicrosoftOnlineServices/RemoveDataCollectionRuleAssociation"), new {deviceGuid, objectId}));
		if (!response.IsSuccess)
		{
			throw response.GetException();
		}
	}

	/// <summary>
	/// Awaitable twin of the method above; the route string and payload shape must stay identical
	/// in both so the two forms hit the same operation.
	/// </summary>
	public async Task RemoveDataCollectionRuleAssociationAsync(Guid deviceGuid, string objectId)
	{
		var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esMicrosoftOnlineServices/RemoveDataCollectionRuleAssociation"), new {deviceGuid, objectId});
		if (!response.IsSuccess)
		{
			throw response.GetException();
		}
	}

	/// <summary>
	/// Returns the AuthMethod array from response.Data for one user in an organization item, or
	/// throws when the response is not successful.
	/// </summary>
	public AuthMethod[] GetUserAuthMethods(int orgItemId, string userPrincipalName)
	{
		// The generic overload names the expected result type, AuthMethod[], first and the payload
		// type second; the payload is typed dynamic, so the anonymous object is accepted as is.
		var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<AuthMethod[], dynamic>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetUserAuthMethods"), new {orgItemId, userPrincipalName}));
		if (!response.IsSuccess)
		{
			throw response.GetException();
		}

		return response.Data;
	}

	/// <summary>
	/// Same request as GetUserAuthMethods, but awaited instead of run through AsyncHelpers.RunSync.
	/// </summary>
	public async Task<AuthMethod[]> GetUserAuthMethodsAsync(int orgItemId, string userPrincipalName)
	{
		var response = await SendPostRequestAsync<AuthMethod[], dynamic>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetUserAuthMethods"), new {orgItemId, userPrincipalName});
		if (!response.IsSuccess)
		{
			throw response.GetException();
		}

		return response.Data;
	}

	/// <summary>
	/// Asks for a new subscription with the given friendly name and alias, and hands back the
	/// NewCreatedSubscription object the response carries.
	/// </summary>
	public NewCreatedSubscription CreateSubscriptionInAzurePlan(int orgItemId, string subscriptionFriendlyName,
		string aliasForNewSubscription)
	{
		// All three arguments travel in one anonymous object, so the body has orgItemId,
		// subscriptionFriendlyName and aliasForNewSubscription keys.
		var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<NewCreatedSubscription, dynamic>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/CreateSubscriptionInAzurePlan"), new {orgItemId, subscriptionFriendlyName, aliasForNewSubscription}));
		if (!response.IsSuccess)
		{
			throw response.GetException();
		}

		return response.Data;
	}

	public async Task<NewCreatedSubscription> CreateSubscriptionInAzurePlanAsync(int orgItemId,
		string subscriptionFriendlyName, string aliasForNewSubscription)
	{
		var response = await SendPostRequestAsync<NewCreatedSubscription, dynamic>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/CreateSubscriptionInAzurePlan"), new {orgItemId, subscriptionFriendlyName, aliasForNewSubscription});
		if (!response.IsSuccess)
		{
			throw response.GetException();
		}

		return response.Data;
	}

	/// <summary>
	/// Unlike the multi-argument calls, this one posts the bare itemId rather than wrapping it, so
	/// for itemId 42 the body is the value 42 itself, not an object with an itemId field.
	/// </summary>
	public CustomerSnapshotReportScoresModel GetCustomerSnapshotReportData(int itemId)
	{
		var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<CustomerSnapshotReportScoresModel, dynamic>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetCustomerSnapshotReportData"), itemId));
		if (!response.IsSuccess)
		{
			throw response.GetException();
		}

		return response.Data;
	}

	/// <summary>
	/// Awaitable form of the snapshot report request, sending the same unwrapped itemId.
	/// </summary>
	public async Task<CustomerSnapshotReportScoresModel> GetCustomerSnapshotReportDataAsync(int itemId)
	{
		var response = await SendPostRequestAsync<CustomerSnapshotReportScoresModel, dynamic>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetCustomerSnapshotReportData"), itemId);
		if (!response.IsSuccess)
		{
			throw response.GetException();
		}

		return response.Data;
	}

	/// <summary>
	/// Returns the same CustomerSnapshotReportScoresModel type as the snapshot report, but from its
	/// own GetSecurityScoresForWidget route.
	/// </summary>
	public CustomerSnapshotReportScoresModel GetSecurityScoresForWidget(int itemId)
	{
		var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<CustomerSnapshotReportScoresModel, dynamic>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetSecurityScoresForWidget"), itemId));
		if (!response.IsSuccess)
		{
			throw response.GetException();
		}

		return response.Data;
	}

	/// <summary>
	/// Awaitable form of the widget score request, with the same bare itemId body.
	/// </summary>
	public async Task<CustomerSnapshotReportScoresModel> GetSecurityScoresForWidgetAsync(int itemId)
	{
		var response = await SendPostRequestAsync<CustomerSnapshotReportScoresModel, dynamic>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetSecurityScoresForWidget"), itemId);
		if (!response.IsSuccess)
		{
			throw response.GetException();
		}

		return response.Data;
	}

	/// <summary>
	/// Posts the bare packageId and returns the QuotaValueInfo array from the response.
	/// </summary>
	public QuotaValueInfo[] GetPackageSoftwareQuotas(int packageId)
	{
		var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<QuotaValueInfo[], dynamic>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetPackageSoftwareQuotas"), packageId));
		if (!response.IsSuccess)
		{
			throw response.GetException();
		}

		return response.Data;
	}

	public async Task<QuotaValueInfo[]> GetPackageSoftwareQuotasAsync(int packageId)
	{
		var response = await SendPostRequestAsync<QuotaValueInfo[], dynamic>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetPackageSoftwareQuotas"), packageId);
		if (!response.IsSuccess)
		{
			throw response.GetException();
		}

		return response.Data;
	}

	/// <summary>
	/// Identical shape to GetPackageSoftwareQuotas, but the bare value posted is an add-on id and
	/// the route is GetPackageAddonSoftwareQuotas.
	/// </summary>
	public QuotaValueInfo[] GetPackageAddonSoftwareQuotas(int packageAddonId)
	{
		var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<QuotaValueInfo[], dynamic>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetPackageAddonSoftwareQuotas"), packageAddonId));
		if (!response.IsSuccess)
		{
			throw response.GetException();
		}

		return response.Data;
	}

	public async Task<QuotaValueInfo[]> GetPackageAddonSoftwareQuotasAsync(int packageAddonId)
	{
		var response = await SendPostRequestAsync<QuotaValueInfo[], dynamic>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetPackageAddonSoftwareQuotas"), packageAddonId);
		if (!response.IsSuccess)
		{
			throw response.GetException();
		}

		return response.Data;
	}

	/// <summary>
	/// Two ids are needed here, so they are wrapped as packageId and orgItemId instead of being
	/// sent bare.
	/// </summary>
	public IncidentsCountModel GetMicrosoftDefenderIncidentsCount(int packageId, int orgItemId)
	{
		var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<IncidentsCountModel, dynamic>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetMicrosoftDefenderIncidentsCount"), new {packageId, orgItemId}));
		if (!response.IsSuccess)
		{
			throw response.GetException();
		}

		return response.Data;
	}

	public async Task<IncidentsCountModel> GetMicrosoftDefenderIncidentsCountAsync(int packageId, int orgItemId)
	{
		var response = await SendPostRequestAsync<IncidentsCountModel, dynamic>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetMicrosoftDefenderIncidentsCount"), new {packageId, orgItemId});
		if (!response.IsSuccess)
		{
			throw response.GetException();
		}

		return response.Data;
	}

	/// <summary>
	/// Returns response.Data as a bool; a failed request throws instead of yielding false, so false
	/// only comes from a successful response.
	/// </summary>
	public bool HasMicrosoftOnlineService(int orgItemId)
	{
		// The bare orgItemId is posted, and bool is the result type passed first to the generic
		// SendPostRequestAsync.
		var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, dynamic>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/HasMicrosoftOnlineService"), orgItemId));
		if (!response.IsSuccess)
		{
			throw response.GetException();
		}

		return response.Data;
	}

	public async Task<bool> HasMicrosoftOnlineServiceAsync(int orgItemId)
	{
		var response = await SendPostRequestAsync<bool, dynamic>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/HasMicrosoftOnlineService"), orgItemId);
		if (!response.IsSuccess)
		{
			throw response.GetException();
		}

		return response.Data;
	}

	/// <summary>
	/// orgItemId is optional; when left out it defaults to null and is still sent as an orgItemId
	/// property in the anonymous object. The string result is returned unchanged from
	/// response.Data.
	/// </summary>
	public string SyncDeviceWithWindowsAutopilot(Guid deviceGuid, int? orgItemId = null)
	{
		var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, dynamic>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/SyncDeviceWithWindowsAutopilot"), new{deviceGuid, orgItemId}));
		if (!response.IsSuccess)
		{
			throw response.GetException();
		}

		return response.Data;
	}

	/// <summary>
	/// Awaitable form with the same optional orgItemId default and the same payload.
	/// </summary>
	public async Task<string> SyncDeviceWithWindowsAutopilotAsync(Guid deviceGuid, int? orgItemId = null)
	{
		var response = await SendPostRequestAsync<string, dynamic>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/SyncDeviceWithWindowsAutopilot"), new{deviceGuid, orgItemId});
		if (!response.IsSuccess)
		{
			throw response.GetException();
		}

		return response.Data;
	}

	/// <summary>
	/// Posts the device Guid unwrapped, unlike RemoveDataCollectionRuleAssociation, which wraps its
	/// Guid together with objectId.
	/// </summary>
	public void DeleteAutopilotDevice(Guid deviceGuid)
	{
		// The non-generic SendPostRequestAsync overload is used because no result is read; only
		// IsSuccess and GetException are used.
		var response = AsyncHelpers.RunSync(() => SendPostRequestAsync( EnviromentHelper.GetUri("esMicrosoftOnlineServices/DeleteAutopilotDevice"), deviceGuid));
		if (!response.IsSuccess)
		{
			throw response.GetException();
		}
	}

	public async Task DeleteAutopilotDeviceAsync(Guid deviceGuid)
	{
		var response = await SendPostRequestAsync( EnviromentHelper.GetUri("esMicrosoftOnlineServices/DeleteAutopilotDevice"), deviceGuid);
		if (!response.IsSuccess)
		{
			throw response.GetException();
		}
	}

	/// <summary>
	/// Device group calls from here on share one payload shape, orgItemId plus templateId, and
	/// differ only in the route they post to.
	/// </summary>
	public void DeleteDevicesGroup(int orgItemId, int templateId)
	{
		var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esMicrosoftOnlineServices/DeleteDevicesGroup"), new {orgItemId, templateId}));
		if (!response.IsSuccess)
		{
			throw response.GetException();
		}
	}

	public async Task DeleteDevicesGroupAsync(int orgItemId, int templateId)
	{
		var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esMicrosoftOnlineServices/DeleteDevicesGroup"), new {orgItemId, templateId});
		if (!response.IsSuccess)
		{
			throw response.GetException();
		}
	}

	/// <summary>
	/// Same orgItemId and templateId body as DeleteDevicesGroup, sent to the
	/// DeleteDeviceProfileGroups route.
	/// </summary>
	public void DeleteDeviceProfileGroups(int orgItemId, int templateId)
	{
		var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esMicrosoftOnlineServices/DeleteDeviceProfileGroups"), new {orgItemId, templateId}));
		if (!response.IsSuccess)
		{
			throw response.GetException();
		}
	}

	public async Task DeleteDeviceProfileGroupsAsync(int orgItemId, int templateId)
	{
		var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esMicrosoftOnlineServices/DeleteDeviceProfileGroups"), new {orgItemId, templateId});
		if (!response.IsSuccess)
		{
			throw response.GetException();
		}
	}

	/// <summary>
	/// Uses the same two ids as the delete calls, posted to CreateDevicesGroup, and returns nothing
	/// on success.
	/// </summary>
	public void CreateDevicesGroup(int orgItemId, int templateId)
	{
		var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esMicrosoftOnlineServices/CreateDevicesGroup"), new {orgItemId, templateId}));
		if (!response.IsSuccess)
		{
			throw response.GetException();
		}
	}

	public async Task CreateDevicesGroupAsync(int orgItemId, int templateId)
	{
		var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esMicrosoftOnlineServices/CreateDevicesGroup"), new {orgItemId, templateId});
		if (!response.IsSuccess)
		{
			throw response.GetException();
		}
	}

	/// <summary>
	/// Enable and Disable below share this payload and differ only in route; neither returns a
	/// value.
	/// </summary>
	public void EnableAutopatchDevicesGroup(int orgItemId, int templateId)
	{
		var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esMicrosoftOnlineServices/EnableAutopatchDevicesGroup"), new {orgItemId, templateId}));
		if (!response.IsSuccess)
		{
			throw response.GetException();
		}
	}

	public async Task EnableAutopatchDevicesGroupAsync(int orgItemId, int templateId)
	{
		var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esMicrosoftOnlineServices/EnableAutopatchDevicesGroup"), new {orgItemId, templateId});
		if (!response.IsSuccess)
		{
			throw response.GetException();
		}
	}

	/// <summary>
	/// Counterpart of EnableAutopatchDevicesGroup, with the same orgItemId and templateId payload.
	/// </summary>
	public void DisableAutopatchDevicesGroup(int orgItemId, int templateId)
	{
		var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esMicrosoftOnlineServices/DisableAutopatchDevicesGroup"), new {orgItemId, templateId}));
		if (!response.IsSuccess)
		{
			throw response.GetException();
		}
	}

	public async Task DisableAutopatchDevicesGroupAsync(int orgItemId, int templateId)
	{
		var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esMicrosoftOnlineServices/DisableAutopatchDevicesGroup"), new {orgItemId, templateId});
		if (!response.IsSuccess)
		{
			throw response.GetException();
		}
	}

	/// <summary>
	/// Takes names rather than a templateId: both the old and new group names and the template name
	/// travel in one object alongside orgItemId.
	/// </summary>
	public void RenameDevicesGroup(int orgItemId, string oldGroupName, string newGroupName, string templateName)
	{
		var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esMicrosoftOnlineServices/RenameDevicesGroup"), new {orgItemId, oldGroupName, newGroupName, templateName}));
		if (!response.IsSuccess)
		{
			throw response.GetException();
		}
	}

	public async Task RenameDevicesGroupAsync(int orgItemId, string oldGroupName, string newGroupName, string templateName)
	{
		var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esMicrosoftOnlineServices/RenameDevicesGroup"), new {orgItemId, oldGroupName, newGroupName, templateName});
		if (!response.IsSuccess)
		{
			throw response.GetException();
		}
	}

	/// <summary>
	/// Blocking request for Windows Autopilot profiles; includeAssignments is forwarded as a flag
	/// in the body together with orgItemId.
	/// </summary>
	public IntuneWindowsAutopilotProfile[] GetWindowsAutopilotProfiles(int orgItemId, bool includeAssignments)
	{
		var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<IntuneWindowsAutopilotProfile[], dynamic>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetWindowsAutopilotProfiles"), new {orgItemId, includeAssignments}));
		if (!response.IsSuccess)
		{
			throw response.GetException();
		}

		// Returns the profile array from response.Data after the IsSuccess check above.
		return response.Data;
	}
}
