/*
 * Client-side proxy calls for the esMicrosoftOnlineServices license, Intune and Azure workspace
 * endpoints, each built on the base ServiceProxy's SendPostRequestAsync and a path resolved
 * through EnviromentHelper.GetUri. Most operations come as a pair: a blocking method and an
 * awaitable Async method that post the same path with the same body. Every method checks the
 * response the same way. A response with IsSuccess false is turned into an exception by
 * GetException and thrown, and otherwise Data is returned to the caller. Single scalar or object
 * arguments are posted as the whole body, while several arguments are wrapped in an anonymous
 * object.
 */
using System;
using System.Threading.Tasks;

using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Base.Models;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.o365;
using TalleRex.EnterpriseServer.Base.Intune;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.Providers.Base.MicrosoftOnlineServices;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureRM;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;
using TalleRex.Providers.Base.ResultObjects;

namespace TalleRex.EnterpriseServer.Client
{
	public partial class esMicrosoftOnlineServices : TalleRex.Base.BaseProxy.Base.ServiceProxy
	{
        /// <summary>
        /// orgItemId is nullable, and a null value is placed into the wrapper as it is. This method
        /// does not replace it with a default before posting.
        /// </summary>
        public IntuneAppMembershipStatus[] GetIntuneAppDeviceSettingMembershipStatuses(int? orgItemId, int intuneAppId)
			{
				// Sync wrapper: AsyncHelpers.RunSync blocks the calling thread until the POST
				// completes, so this overload suits callers that cannot await. Multi-argument
				// calls wrap each parameter in an anonymous object whose property names carry the
				// TalleRex__ prefix plus the parameter name; renaming a parameter or property
				// changes the wire field name the server receives.
				var response = AsyncHelpers.RunSync(()=> SendPostRequestAsync<IntuneAppMembershipStatus[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetIntuneAppDeviceSettingMembershipStatuses"), new { TalleRex__orgItemId = orgItemId, TalleRex__intuneAppId = intuneAppId, }));
				// The success flag is checked before Data is read, so on failure the caller gets
				// an exception and never a partially filled array.
				if (!response.IsSuccess)
				{
					throw response.GetException();
				}
				// Data is handed back exactly as deserialized, with no checks or copying on the
				// client side.
				return response.Data;
			}
        /// <summary>
        /// This is the awaitable twin of the method above, with the same path and body. Because it
        /// is an async method, a failed response is raised as an exception when the returned task
        /// is awaited, not when the method is called.
        /// </summary>
        public async Task<IntuneAppMembershipStatus[]> GetIntuneAppDeviceSettingMembershipStatusesAsync(int? orgItemId, int intuneAppId)
			{
				var response = await SendPostRequestAsync<IntuneAppMembershipStatus[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetIntuneAppDeviceSettingMembershipStatuses"), new { TalleRex__orgItemId = orgItemId, TalleRex__intuneAppId = intuneAppId, });
				if (!response.IsSuccess)
				{
					throw response.GetException();
				}
				return response.Data;
			}
        /// <summary>
        /// The body carries two fields, TalleRex__license and TalleRex__isUserNew. The same
        /// O365UserLicense type is also used by the single-user external call and the bulk call
        /// below.
        /// </summary>
        public TalleRex.Providers.Base.ResultObjects.ResultObject AddO365LicenseToUser(O365UserLicense license, Boolean isUserNew)
			{
				var response = AsyncHelpers.RunSync(()=> SendPostRequestAsync<TalleRex.Providers.Base.ResultObjects.ResultObject, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/AddO365LicenseToUser"), new { TalleRex__license = license, TalleRex__isUserNew = isUserNew, }));
				if (!response.IsSuccess)
				{
					throw response.GetException();
				}
				return response.Data;
			}
        /// <summary>
        /// This is the awaitable form of AddO365LicenseToUser. The failure check and return path
        /// match the blocking overload.
        /// </summary>
        public async Task<TalleRex.Providers.Base.ResultObjects.ResultObject> AddO365LicenseToUserAsync(O365UserLicense license, Boolean isUserNew)
			{
				var response = await SendPostRequestAsync<TalleRex.Providers.Base.ResultObjects.ResultObject, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/AddO365LicenseToUser"), new { TalleRex__license = license, TalleRex__isUserNew = isUserNew, });
				if (!response.IsSuccess)
				{
					throw response.GetException();
				}
				return response.Data;
			}
        public TalleRex.Providers.Base.ResultObjects.ResultObject AddO365ExternalLicenseToUser(O365UserLicense license)
			{
				// Unlike the multi-argument calls, the single license object is posted as the
				// whole body with no TalleRex__ wrapper. Wrapping it would change the shape the
				// endpoint receives.
				var response = AsyncHelpers.RunSync(()=> SendPostRequestAsync<TalleRex.Providers.Base.ResultObjects.ResultObject, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/AddO365ExternalLicenseToUser"), license));
				if (!response.IsSuccess)
				{
					throw response.GetException();
				}
				return response.Data;
			}
        /// <summary>
        /// This is the awaitable form of the external-license call. Like the blocking overload, it
        /// posts the license object itself as the body.
        /// </summary>
        public async Task<TalleRex.Providers.Base.ResultObjects.ResultObject> AddO365ExternalLicenseToUserAsync(O365UserLicense license)
			{
				var response = await SendPostRequestAsync<TalleRex.Providers.Base.ResultObjects.ResultObject, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/AddO365ExternalLicenseToUser"), license);
				if (!response.IsSuccess)
				{
					throw response.GetException();
				}
				return response.Data;
			}
        /// <summary>
        /// A lone int is posted as the body itself rather than wrapped. For example, itemId 42
        /// sends the value 42 with no TalleRex__itemId field, so the server-side endpoint must
        /// accept a bare value.
        /// </summary>
        public O365OffersAndSubscriptions GetExternalLicensesOffersForTenant(int itemId)
			{
				var response = AsyncHelpers.RunSync(()=> SendPostRequestAsync<O365OffersAndSubscriptions, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetExternalLicensesOffersForTenant"), itemId));
				if (!response.IsSuccess)
				{
					throw response.GetException();
				}
				return response.Data;
			}
        /// <summary>
        /// This is the awaitable form of the offers lookup, sending the same bare itemId body.
        /// </summary>
        public async Task<O365OffersAndSubscriptions> GetExternalLicensesOffersForTenantAsync(int itemId)
			{
				var response = await SendPostRequestAsync<O365OffersAndSubscriptions, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetExternalLicensesOffersForTenant"), itemId);
				if (!response.IsSuccess)
				{
					throw response.GetException();
				}
				return response.Data;
			}
        /// <summary>
        /// The license and the accountIds array are posted together in a single request. The whole
        /// outcome comes back as one BulkAssignResultItem array, not as one call per account.
        /// </summary>
        public BulkAssignResultItem[] AddO365LicenseToUsers(O365UserLicense license, int[] accountIds)
			{
				var response = AsyncHelpers.RunSync(()=> SendPostRequestAsync<BulkAssignResultItem[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/AddO365LicenseToUsers"), new { TalleRex__license = license, TalleRex__accountIds = accountIds, }));
				if (!response.IsSuccess)
				{
					throw response.GetException();
				}
				return response.Data;
			}
        /// <summary>
        /// This is the awaitable bulk assignment. An empty or null accountIds array is passed
        /// through unchanged, because the client does no filtering.
        /// </summary>
        public async Task<BulkAssignResultItem[]> AddO365LicenseToUsersAsync(O365UserLicense license, int[] accountIds)
			{
				var response = await SendPostRequestAsync<BulkAssignResultItem[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/AddO365LicenseToUsers"), new { TalleRex__license = license, TalleRex__accountIds = accountIds, });
				if (!response.IsSuccess)
				{
					throw response.GetException();
				}
				return response.Data;
			}
        /// <summary>
        /// The body has four fields: the org item, the license, the target accounts and a
        /// selectedUser object. The selectedUser object is serialized alongside the others. The int
        /// result is returned exactly as the server sends it.
        /// </summary>
        public int RunAssignO365LicenseTask(int itemId, O365UserLicense license, int[] accountIds, UserInfo selectedUser)
			{
				var response = AsyncHelpers.RunSync(()=> SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/RunAssignO365LicenseTask"), new { TalleRex__itemId = itemId, TalleRex__license = license, TalleRex__accountIds = accountIds, TalleRex__selectedUser = selectedUser, }));
				if (!response.IsSuccess)
				{
					throw response.GetException();
				}
				return response.Data;
			}
        /// <summary>
        /// This is the awaitable form of RunAssignO365LicenseTask, sending the same four-field
        /// body.
        /// </summary>
        public async Task<int> RunAssignO365LicenseTaskAsync(int itemId, O365UserLicense license, int[] accountIds, UserInfo selectedUser)
			{
				var response = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/RunAssignO365LicenseTask"), new { TalleRex__itemId = itemId, TalleRex__license = license, TalleRex__accountIds = accountIds, TalleRex__selectedUser = selectedUser, });
				if (!response.IsSuccess)
				{
					throw response.GetException();
				}
				return response.Data;
			}
        /// <summary>
        /// The body is itemId plus the actionsData string array, the same shape
        /// ValidateO365LicenseChangePlan posts. The same array can therefore be sent to both
        /// endpoints unchanged.
        /// </summary>
        public int RunChangeO365ServicePlansTask(int itemId, string[] actionsData)
			{
				var response = AsyncHelpers.RunSync(()=> SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/RunChangeO365ServicePlansTask"), new { TalleRex__itemId = itemId, TalleRex__actionsData = actionsData, }));
				if (!response.IsSuccess)
				{
					throw response.GetException();
				}
				return response.Data;
			}
        /// <summary>
        /// This is the awaitable form of RunChangeO365ServicePlansTask.
        /// </summary>
        public async Task<int> RunChangeO365ServicePlansTaskAsync(int itemId, string[] actionsData)
			{
				var response = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/RunChangeO365ServicePlansTask"), new { TalleRex__itemId = itemId, TalleRex__actionsData = actionsData, });
				if (!response.IsSuccess)
				{
					throw response.GetException();
				}
				return response.Data;
			}
        /// <summary>
        /// This endpoint takes the identical two-field body used by RunChangeO365ServicePlansTask
        /// but returns an O365LicenseChangePlanValidation object. The client does not inspect that
        /// object, so any decision based on it is left to the caller.
        /// </summary>
        public O365LicenseChangePlanValidation ValidateO365LicenseChangePlan(int itemId, string[] actionsData)
			{
				var response = AsyncHelpers.RunSync(()=> SendPostRequestAsync<O365LicenseChangePlanValidation, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/ValidateO365LicenseChangePlan"), new { TalleRex__itemId = itemId, TalleRex__actionsData = actionsData, }));
				if (!response.IsSuccess)
				{
					throw response.GetException();
				}
				return response.Data;
			}
        /// <summary>
        /// This is the awaitable form of the change-plan validation.
        /// </summary>
        public async Task<O365LicenseChangePlanValidation> ValidateO365LicenseChangePlanAsync(int itemId, string[] actionsData)
			{
				var response = await SendPostRequestAsync<O365LicenseChangePlanValidation, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/ValidateO365LicenseChangePlan"), new { TalleRex__itemId = itemId, TalleRex__actionsData = actionsData, });
				if (!response.IsSuccess)
				{
					throw response.GetException();
				}
				return response.Data;
			}
        /// <summary>
        /// Like the other single-id lookups here, itemId is posted as the bare body value.
        /// </summary>
        public O365LicenseStatistics GetO365LicenseStatistics(int itemId)
			{
				var response = AsyncHelpers.RunSync(()=> SendPostRequestAsync<O365LicenseStatistics, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetO365LicenseStatistics"), itemId));
				if (!response.IsSuccess)
				{
					throw response.GetException();
				}
				return response.Data;
			}
        /// <summary>
        /// This is the awaitable statistics lookup, sending the same bare itemId body.
        /// </summary>
        public async Task<O365LicenseStatistics> GetO365LicenseStatisticsAsync(int itemId)
			{
				var response = await SendPostRequestAsync<O365LicenseStatistics, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetO365LicenseStatistics"), itemId);
				if (!response.IsSuccess)
				{
					throw response.GetException();
				}
				return response.Data;
			}
        /// <summary>
        /// A bare itemId body is posted, and the reconciliation object is returned unchanged when
        /// IsSuccess is true.
        /// </summary>
        public OrganizationLicenseReconciliation GetOrganizationLicenseReconciliation(int itemId)
			{
				var response = AsyncHelpers.RunSync(()=> SendPostRequestAsync<OrganizationLicenseReconciliation, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetOrganizationLicenseReconciliation"), itemId));
				if (!response.IsSuccess)
				{
					throw response.GetException();
				}
				return response.Data;
			}
        /// <summary>
        /// This is the awaitable form of the reconciliation lookup.
        /// </summary>
        public async Task<OrganizationLicenseReconciliation> GetOrganizationLicenseReconciliationAsync(int itemId)
			{
				var response = await SendPostRequestAsync<OrganizationLicenseReconciliation, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetOrganizationLicenseReconciliation"), itemId);
				if (!response.IsSuccess)
				{
					throw response.GetException();
				}
				return response.Data;
			}
        /// <summary>
        /// Each call fetches one page. The skuId, offerId, onlyUnmatched, cursor and pageSize
        /// values are forwarded unchanged, with no null or range check on this side. Moving through
        /// further pages is the caller's job, done by calling again with a different cursor.
        /// </summary>
        public OrganizationLicenseRowsPaged GetOrganizationLicensesPaged(int itemId, string skuId, string offerId, Boolean onlyUnmatched, string cursor, int pageSize)
			{
				var response = AsyncHelpers.RunSync(()=> SendPostRequestAsync<OrganizationLicenseRowsPaged, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetOrganizationLicensesPaged"), new { TalleRex__itemId = itemId, TalleRex__skuId = skuId, TalleRex__offerId = offerId, TalleRex__onlyUnmatched = onlyUnmatched, TalleRex__cursor = cursor, TalleRex__pageSize = pageSize, }));
				if (!response.IsSuccess)
				{
					throw response.GetException();
				}
				return response.Data;
			}
        /// <summary>
        /// This is the awaitable paged query, with the same six-field body as the blocking
        /// overload.
        /// </summary>
        public async Task<OrganizationLicenseRowsPaged> GetOrganizationLicensesPagedAsync(int itemId, string skuId, string offerId, Boolean onlyUnmatched, string cursor, int pageSize)
			{
				var response = await SendPostRequestAsync<OrganizationLicenseRowsPaged, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetOrganizationLicensesPaged"), new { TalleRex__itemId = itemId, TalleRex__skuId = skuId, TalleRex__offerId = offerId, TalleRex__onlyUnmatched = onlyUnmatched, TalleRex__cursor = cursor, TalleRex__pageSize = pageSize, });
				if (!response.IsSuccess)
				{
					throw response.GetException();
				}
				return response.Data;
			}
        /// <summary>
        /// Several organizations are covered by one request, because the orgItemIds array is sent
        /// whole. includeMicrosoftCounts is forwarded as a plain boolean field.
        /// </summary>
        public LicenseMismatchOrganization[] GetLicenseMismatchesAcrossOrgs(int[] orgItemIds, Boolean includeMicrosoftCounts)
			{
				var response = AsyncHelpers.RunSync(()=> SendPostRequestAsync<LicenseMismatchOrganization[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetLicenseMismatchesAcrossOrgs"), new { TalleRex__orgItemIds = orgItemIds, TalleRex__includeMicrosoftCounts = includeMicrosoftCounts, }));
				if (!response.IsSuccess)
				{
					throw response.GetException();
				}
				return response.Data;
			}
        /// <summary>
        /// This is the awaitable form of the cross-organization mismatch query.
        /// </summary>
        public async Task<LicenseMismatchOrganization[]> GetLicenseMismatchesAcrossOrgsAsync(int[] orgItemIds, Boolean includeMicrosoftCounts)
			{
				var response = await SendPostRequestAsync<LicenseMismatchOrganization[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetLicenseMismatchesAcrossOrgs"), new { TalleRex__orgItemIds = orgItemIds, TalleRex__includeMicrosoftCounts = includeMicrosoftCounts, });
				if (!response.IsSuccess)
				{
					throw response.GetException();
				}
				return response.Data;
			}
        /// <summary>
        /// A bare itemId is posted as the body. Any failure reported by the server surfaces here as
        /// a thrown exception, not only inside the returned ResultObject.
        /// </summary>
        public TalleRex.Providers.Base.ResultObjects.ResultObject CleanUpO365LocalOnly(int itemId)
			{
				var response = AsyncHelpers.RunSync(()=> SendPostRequestAsync<TalleRex.Providers.Base.ResultObjects.ResultObject, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/CleanUpO365LocalOnly"), itemId));
				if (!response.IsSuccess)
				{
					throw response.GetException();
				}
				return response.Data;
			}
        /// <summary>
        /// This is the awaitable form of CleanUpO365LocalOnly.
        /// </summary>
        public async Task<TalleRex.Providers.Base.ResultObjects.ResultObject> CleanUpO365LocalOnlyAsync(int itemId)
			{
				var response = await SendPostRequestAsync<TalleRex.Providers.Base.ResultObjects.ResultObject, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/CleanUpO365LocalOnly"), itemId);
				if (!response.IsSuccess)
				{
					throw response.GetException();
				}
				return response.Data;
			}
        /// <summary>
        /// The call posts a seven-field body: names for the resource group and workspace, a
        /// location, retentionInDays, the event log name array and the SkuNameEnum value.
        /// </summary>
        public TalleRex.Providers.Base.ResultObjects.ResultObject CreateOrUpdateAzureOMSWorkspace(int itemId, string resourceGroupName, string workspaceName, string azureLocation, int retentionInDays, string[] windowsEventLogNames, SkuNameEnum sku)
			{
				// None of the names, the location or the retention value is checked before
				// posting. For example, a retentionInDays of 0 or an empty windowsEventLogNames
				// array reaches the server unchanged.
				var response = AsyncHelpers.RunSync(()=> SendPostRequestAsync<TalleRex.Providers.Base.ResultObjects.ResultObject, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/CreateOrUpdateAzureOMSWorkspace"), new { TalleRex__itemId = itemId, TalleRex__resourceGroupName = resourceGroupName, TalleRex__workspaceName = workspaceName, TalleRex__azureLocation = azureLocation, TalleRex__retentionInDays = retentionInDays, TalleRex__windowsEventLogNames = windowsEventLogNames, TalleRex__sku = sku, }));
				if (!response.IsSuccess)
				{
					throw response.GetException();
				}
				return response.Data;
			}
	}
}
