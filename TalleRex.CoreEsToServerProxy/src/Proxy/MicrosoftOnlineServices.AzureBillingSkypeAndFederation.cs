/*
 * Exposes blocking methods that forward Azure billing, Partner Center subscription, security
 * policy, Exchange Online signature, Skype Online and federation operations to a remote service
 * over HTTP. Each method builds a URL through EnviromentHelper and a request body, which is often
 * an anonymous object. It runs the async send through AsyncHelpers.RunSync so the caller gets an
 * ApiResponse back directly. It then either throws a plain Exception carrying the response's Error
 * text or returns Data. None of the shown methods read or write fields, so each call stands alone
 * and they can be made in any order.
 */
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.ExchangeOnlineServices;
using TalleRex.Providers.MicrosoftOnlineServices.AzureBilling;
using TalleRex.Providers.Base.MicrosoftOnlineServices.PartnerCenter;
using TalleRex.Providers.Base.MicrosoftOnlineServices.SecurityCenter;
using TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline;
using TalleRex.Providers.Base.ResultObjects;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using TalleRex.CoreEsToServerProxy.Proxy.Base;
using TalleRex.Base.BaseProxy.Base.Models;
using TalleRex.Core.Common.Extensions;

namespace TalleRex.CoreEsToServerProxy.Proxy
{
    public partial class MicrosoftOnlineServices : ServiceProxy
    {
        /// <summary>
        /// Granularity defaults to Daily when the caller leaves it out. The two UTC bounds are sent
        /// as given, and nothing here checks that start comes before end.
        /// </summary>
        public UtilizationRecord[] GetAzureUtilizationRecords(string customerId, string subscriptionId, DateTime startTimeUtc, DateTime endTimeUtc, UtilizationGranularity granularity = UtilizationGranularity.Daily)
        {
            // RunSync lets a synchronous API sit on top of the async send by handing back the
            // ApiResponse from the lambda's task.
            var response = AsyncHelpers.RunSync<ApiResponse<UtilizationRecord[]>>(() =>
            {
                // The anonymous object's member names become the JSON property names the backend
                // binds to, so renaming one silently drops that value from the request.
                var request = new
                {
                    CustomerId = customerId,
                    SubscriptionId = subscriptionId,
                    StartTimeUtc = startTimeUtc,
                    EndTimeUtc = endTimeUtc,
                    Granularity = granularity
                };

                return SendPostRequestAsync<UtilizationRecord[], object>(EnviromentHelper.GetAzureUtilizationRecords, request);
            });

            // Every failure surfaces as the base Exception type, so callers can tell failures
            // apart only by the message text taken from Error.
            if (!response.IsSuccess)
                throw new Exception(response.Error);

            // Data is returned without a null or empty check, so callers get whatever the backend
            // deserialized.
            return response.Data;
        }

        /// <summary>
        /// Unlike the time-range query above, Azure plan records are selected by currency and
        /// invoice period rather than start and end times.
        /// </summary>
        public UtilizationRecordAzurePlan[] GetAzurePlanUtilizationRecords(string customerId, string currency, AzurePlanInvoicePeriod period)
        {
            var response = AsyncHelpers.RunSync<ApiResponse<UtilizationRecordAzurePlan[]>>(() =>
            {
                var request = new
                {
                    CustomerId = customerId,
                    Currency = currency,
                    Period = period
                };

                return SendPostRequestAsync<UtilizationRecordAzurePlan[], object>(EnviromentHelper.GetAzurePlanUtilizationRecords, request);
            });

            if (!response.IsSuccess)
                throw new Exception(response.Error);

            return response.Data;
        }

        /// <summary>
        /// A GET request sends no body, so both identifiers travel only in the URL built by
        /// EnviromentHelper.GetCustomerSubscription.
        /// </summary>
        public PartnerSubscription GetCustomerSubscription(string customerId, string subscriptionId)
        {
            var response = AsyncHelpers.RunSync<ApiResponse<PartnerSubscription>>(() =>
            {
                return SendGetRequestAsync<PartnerSubscription>(EnviromentHelper.GetCustomerSubscription(customerId, subscriptionId));
            });

            if (!response.IsSuccess)
                throw new Exception(response.Error);

            return response.Data;
        }

        /// <summary>
        /// The endpoint is built from all three arguments, and the same values are also sent in the
        /// PATCH body. Both places must stay consistent if either side changes.
        /// </summary>
        public void UpdateSubscriptionFriendlyName(string customerId, string subscriptionId, string newFriendlyName)
        {
            var response = AsyncHelpers.RunSync<ApiResponse>(() =>
            {
                return SendPatchRequestAsync(EnviromentHelper.UpdateSubscriptionFriendlyName(customerId, subscriptionId, newFriendlyName),
                    new
                    {
                        customerId,
                        subscriptionId,
                        newFriendlyName
                    });
            });

            // With no return value, a completed call without an exception is the only sign that
            // the rename succeeded.
            if (!response.IsSuccess)
                throw new Exception(response.Error);
        }

        /// <summary>
        /// Takes no parameters and issues a GET to a fixed endpoint, so the profile returned is
        /// whatever the backend associates with its own partner context.
        /// </summary>
        public PartnerBillingProfile GetPartnerBillingProfile()
        {
            var response = AsyncHelpers.RunSync<ApiResponse<PartnerBillingProfile>>(() =>
            {
                return SendGetRequestAsync<PartnerBillingProfile>(EnviromentHelper.GetPartnerBillingProfile);
            });

            if (!response.IsSuccess)
                throw new Exception(response.Error);

            return response.Data;
        }

        /// <summary>
        /// Like the other void methods, this reports success only by not throwing.
        /// </summary>
        public void UpdateSubscriptionSecurityPolicy(OrganizationO365Settings orgSettings, SecurityPolicy securityPolicy)
        {
            var response = AsyncHelpers.RunSync<ApiResponse>(() =>
            {
                // The anonymous object's member names become the JSON property names, so
                // orgSettings and securityPolicy must match what the backend binds to; renaming
                // them breaks the call without a compile error.
                return SendPostRequestAsync(EnviromentHelper.UpdateSubscriptionSecurityPolicy,
                    new
                    {
                        orgSettings = orgSettings,
                        securityPolicy = securityPolicy,
                    });
            });

            if (!response.IsSuccess)
                throw new Exception(response.Error);
        }

        /// <summary>
        /// The backend answers with a string rather than a bool. The returned value is therefore
        /// whatever the ToBool extension makes of that text.
        /// </summary>
        public bool IsAssignApiAppWithRoleToSubscription(OrganizationO365Settings orgSettings, string role)
        {
            var response = AsyncHelpers.RunSync<ApiResponse<string>>(() =>
            {
                return SendPostRequestAsync<string, object>(EnviromentHelper.IsAssignApiAppWithRoleToSubscription,
                    new
                    {
                        orgSettings = orgSettings,
                        role = role
                    });
            });

            if (!response.IsSuccess)
                throw new Exception(response.Error);

            // ToBool is called on Data with no null check first, so a missing value goes to the
            // extension as null.
            return response.Data.ToBool();
        }

        /// <summary>
        /// The settings object is posted directly as the body rather than wrapped. The JSON
        /// therefore holds the settings' own properties at the top level, unlike the wrapped bodies
        /// elsewhere in this class.
        /// </summary>
        public BoolResult CheckAdminCredentials(OrganizationO365Settings o365Settings)
        {
            var response = AsyncHelpers.RunSync<ApiResponse<BoolResult>>(() =>
            {
                return SendPostRequestAsync<BoolResult, OrganizationO365Settings>(EnviromentHelper.CheckAdminCredentials, o365Settings);
            });

            if (!response.IsSuccess)
                throw new Exception(response.Error);

            return response.Data;
        }

        /// <summary>
        /// The read goes out as a POST because the organization settings have to travel in the
        /// request body alongside the subscription id.
        /// </summary>
        public SecurityPolicy GetSecurityPolicy(OrganizationO365Settings orgSettings, string subscriptionId)
        {
            var response = AsyncHelpers.RunSync<ApiResponse<SecurityPolicy>>(() =>
            {
                return SendPostRequestAsync<SecurityPolicy, object>(EnviromentHelper.GetSecurityPolicy,
                    new
                    {
                        orgSettings = orgSettings,
                        subscriptionId = subscriptionId
                    });
            });

            if (!response.IsSuccess)
                throw new Exception(response.Error);

            return response.Data;
        }

        /// <summary>
        /// The backend returns the new application's identifier as text. It is converted to a Guid
        /// here so callers get a typed value, or null.
        /// </summary>
        public Guid? CreateCSPBillingUsageApplicationForTenant(OrganizationO365Settings o365Settings)
        {
            var response = AsyncHelpers.RunSync<ApiResponse<string>>(() =>
            {
                return SendPostRequestAsync<string, OrganizationO365Settings>(EnviromentHelper.CreateCSPBillingUsageApplicationForTenant, o365Settings);
            });

            if (!response.IsSuccess)
                throw new Exception(response.Error);

            var result = response.Data;

            // A null Data short-circuits to null before ToNullableGuid runs, so a missing
            // identifier yields null rather than an exception.
            if (result == null)
                return null;

            // How an unparsable string is handled is left to ToNullableGuid.
            return result.ToNullableGuid();
        }

        /// <summary>
        /// The settings are posted unwrapped, and the BoolResult from the backend is passed back
        /// unchanged.
        /// </summary>
        public BoolResult AssignSubscriptionsContributorRoleToTenantAdmin(OrganizationO365Settings o365Settings)
        {
            var response = AsyncHelpers.RunSync<ApiResponse<BoolResult>>(() =>
            {
                return SendPostRequestAsync<BoolResult, OrganizationO365Settings>(EnviromentHelper.AssignSubscriptionsContributorRoleToTenantAdmin, o365Settings);
            });

            if (!response.IsSuccess)
                throw new Exception(response.Error);

            return response.Data;
        }

        /// <summary>
        /// This is the counterpart to CreateCSPBillingUsageApplicationForTenant. It posts the same
        /// settings shape and returns the backend's BoolResult as is.
        /// </summary>
        public BoolResult RemoveCSPBillingUsageApplicationFromTenant(OrganizationO365Settings o365Settings)
        {
            var response = AsyncHelpers.RunSync<ApiResponse<BoolResult>>(() =>
            {
                return SendPostRequestAsync<BoolResult, OrganizationO365Settings>(EnviromentHelper.RemoveCSPBillingUsageApplicationFromTenant, o365Settings);
            });

            if (!response.IsSuccess)
                throw new Exception(response.Error);

            return response.Data;
        }

        #region ExchangeOnline

        /// <summary>
        /// Both the HTML and the plain text signature are sent together with the Exchange
        /// credentials in one body. The backend receives the credentials on every call, because
        /// nothing is cached here.
        /// </summary>
        public void SetMailboxSignature(string identity, string signatureHtml, string signatureText, ExchangeOnlineCredentials credentials)
        {
            var response = AsyncHelpers.RunSync<ApiResponse>(() =>
            {
                return SendPostRequestAsync(EnviromentHelper.MosSetMailboxSignature,
                    new
                    {
                        identity = identity,
                        signatureHtml = signatureHtml,
                        signatureText = signatureText,
                        credentials = credentials
                    });
            });

            // Success is signalled only by not throwing, as in the other void methods.
            if (!response.IsSuccess)
                throw new Exception(response.Error);
        }

        #endregion

        #region SkypeOnline

        /// <summary>
        /// Only the organization settings are posted, and the backend returns its full user list
        /// for that tenant.
        /// </summary>
        public SkypeOnlineUser[] GetSkypeOnlineUsers(OrganizationO365Settings o365Settings)
        {
            var response = AsyncHelpers.RunSync<ApiResponse<SkypeOnlineUser[]>>(() =>
            {
                return SendPostRequestAsync<SkypeOnlineUser[], OrganizationO365Settings>(EnviromentHelper.GetSkypeOnlineUsers, o365Settings);
            });

            if (!response.IsSuccess)
                throw new Exception(response.Error);

            return response.Data;
        }

        /// <summary>
        /// Although the name suggests a single user, the result type is an array. Both the user
        /// principal name and the object id are sent, and how they are matched is decided by the
        /// backend.
        /// </summary>
        public SkypeOnlineUser[] GetSkypeOnlineUser(OrganizationO365Settings o365Settings, string userPrincipalName, string objectId)
        {
            var response = AsyncHelpers.RunSync<ApiResponse<SkypeOnlineUser[]>>(() =>
            {
                return SendPostRequestAsync<SkypeOnlineUser[], object>(EnviromentHelper.GetSkypeOnlineUser,
                    new
                    {
                        o365Settings = o365Settings,
                        userPrincipalName = userPrincipalName,
                        objectId = objectId
                    });
            });

            if (!response.IsSuccess)
                throw new Exception(response.Error);

            return response.Data;
        }

        /// <summary>
        /// The organization id, user principal name and Azure object id all identify the target
        /// user in the body, next to the plan to apply.
        /// </summary>
        public BoolResult SetSkypeOnlineUserPlan(OrganizationO365Settings o365Settings, string organizationId, string userPrincipalName, string azureObjectId, SkypeOnlineUserPlan plan)
        {
            var response = AsyncHelpers.RunSync<ApiResponse<BoolResult>>(() =>
            {
                return SendPostRequestAsync<BoolResult, object>(EnviromentHelper.SetSkypeOnlineUserPlan,
                    new
                    {
                        o365Settings = o365Settings,
                        organizationId = organizationId,
                        userPrincipalName = userPrincipalName,
                        azureObjectId = azureObjectId,
                        plan = plan
                    });
            });

            if (!response.IsSuccess)
                throw new Exception(response.Error);

            return response.Data;
        }

        /// <summary>
        /// The policy type and name are sent alongside the settings, and the reply is just a list
        /// of policy names as strings.
        /// </summary>
        public string[] GetSkypeOnlinePolicyList(OrganizationO365Settings o365Settings, LyncPolicyType type, string name)
        {
            var response = AsyncHelpers.RunSync<ApiResponse<string[]>>(() =>
            {
                return SendPostRequestAsync<string[], object>(EnviromentHelper.GetSkypeOnlinePolicyList,
                    new
                    {
                        o365Settings = o365Settings,
                        type = type,
                        name = name
                    });
            });

            if (!response.IsSuccess)
                throw new Exception(response.Error);

            return response.Data;
        }

        /// <summary>
        /// This uses the same identifying fields as SetSkypeOnlineUserPlan but returns one
        /// SkypeOnlineUser object rather than an array.
        /// </summary>
        public SkypeOnlineUser GetSkypeOnlineUserGeneralSettings(OrganizationO365Settings o365Settings, string organizationId, string userPrincipalName, string azureObjectId)
        {
            var response = AsyncHelpers.RunSync<ApiResponse<SkypeOnlineUser>>(() =>
            {
                return SendPostRequestAsync<SkypeOnlineUser, object>(EnviromentHelper.GetSkypeOnlineUserGeneralSettings,
                    new
                    {
                        o365Settings = o365Settings,
                        organizationId = organizationId,
                        userPrincipalName = userPrincipalName,
                        azureObjectId = azureObjectId
                    });
            });

            if (!response.IsSuccess)
                throw new Exception(response.Error);

            return response.Data;
        }

        /// <summary>
        /// The tenant's federation settings come back as one object, and the settings are posted
        /// unwrapped.
        /// </summary>
        public TenantFederationSettings GetFederationSettings(OrganizationO365Settings o365Settings)
        {
            var response = AsyncHelpers.RunSync<ApiResponse<TenantFederationSettings>>(() =>
            {
                return SendPostRequestAsync<TenantFederationSettings, OrganizationO365Settings>(EnviromentHelper.GetFederationSettings, o365Settings);
            });

            if (!response.IsSuccess)
                throw new Exception(response.Error);

            return response.Data;
        }

        /// <summary>
        /// The backend's copy of the settings after the update is returned, so callers can use it
        /// instead of assuming their input was stored unchanged.
        /// </summary>
        public TenantFederationSettings SetFederationSettings(OrganizationO365Settings o365Settings, TenantFederationSettings federationSettings)
        {
            var response = AsyncHelpers.RunSync<ApiResponse<TenantFederationSettings>>(() =>
            {
                return SendPostRequestAsync<TenantFederationSettings, object>(EnviromentHelper.SetFederationSettings,
                    new
                    {
                        o365Settings = o365Settings,
                        federationSettings = federationSettings
                    });
            });

            if (!response.IsSuccess)
                throw new Exception(response.Error);

            return response.Data;
        }

        /// <summary>
        /// Changing the access type returns a list of federation domains rather than a success
        /// flag.
        /// </summary>
        public FederationDomain[] SetFederationExternalAccessType(OrganizationO365Settings o365Settings, FederationExternalAccessType accessType)
        {
            var response = AsyncHelpers.RunSync<ApiResponse<FederationDomain[]>>(() =>
            {
                return SendPostRequestAsync<FederationDomain[], object>(EnviromentHelper.SetFederationExternalAccessType,
                    new
                    {
                        o365Settings = o365Settings,
                        accessType = accessType
                    });
            });

            if (!response.IsSuccess)
                throw new Exception(response.Error);

            return response.Data;
        }


        /// <summary>
        /// The flag is sent as a JSON boolean next to the settings. Only an exception signals
        /// failure.
        /// </summary>
        public void SetFederationAllowPublicUsers(OrganizationO365Settings o365Settings, bool allowPublicUsers)
        {
            var response = AsyncHelpers.RunSync<ApiResponse>(() =>
            {
                return SendPostRequestAsync(EnviromentHelper.SetFederationAllowPublicUsers,
                    new
                    {
                        o365Settings = o365Settings,
                        allowPublicUsers = allowPublicUsers
                    });
            });

            if (!response.IsSuccess)
                throw new Exception(response.Error);
        }

        /// <summary>
        /// This posts the settings unwrapped and returns the federation domain list as the backend
        /// sent it, the same shape SetFederationExternalAccessType returns.
        /// </summary>
        public FederationDomain[] GetFederationDomains(OrganizationO365Settings o365Settings)
        {
            var response = AsyncHelpers.RunSync<ApiResponse<FederationDomain[]>>(() =>
            {
                return SendPostRequestAsync<FederationDomain[], OrganizationO365Settings>(EnviromentHelper.GetFederationDomains, o365Settings);
            });

            if (!response.IsSuccess)
                throw new Exception(response.Error);

            return response.Data;
        }

        #endregion
    }
}
