using System;
using TalleRex.Core.Common.Extensions;
using TalleRex.Providers.MicrosoftOnlineServices.AzureBilling;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Common;
using TalleRex.Providers.Base.ExchangeOnlineServices;
using TalleRex.Providers.MicrosoftOnlineServices.Office365;
using TalleRex.Providers.MicrosoftOnlineServices.AzureAD;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureInformationProtection;
using TalleRex.CoreEsToServerProxy.Proxy.Base;
using TalleRex.Base.BaseProxy.Base.Models;
using AadDevice = TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD.AadDevice;

namespace TalleRex.CoreEsToServerProxy.Proxy
{
    // The enterprise server's Microsoft 365 controller (TalleRex.EnterpriseServer.Code) reads these results as the provider contract's types (Base).
    using BoolResult = TalleRex.Providers.Base.ResultObjects.BoolResult;
    using O365Profile = TalleRex.Providers.Base.MicrosoftOnlineServices.Office365.O365Profile;
    using ResultObject = TalleRex.Providers.Base.ResultObjects.ResultObject;
    using O365CustomerCreateResult = TalleRex.Providers.Base.MicrosoftOnlineServices.Office365.O365CustomerCreateResult;
    public partial class MicrosoftOnlineServices : ServiceProxy
    {
        /// <summary>
        /// Part of a partial class; every member follows one pattern: block on the async backend
        /// call, throw a plain Exception carrying response.Error when IsSuccess is false, otherwise
        /// return the payload. Callers must expect Exception rather than a typed error.
        /// </summary>
        public bool UpdateTransportRulePriority(ExchangeOnlineCredentials credentials,
                                    string identity, int priority)
        {
            // The backend answers with a string that is converted to bool below; the anonymous
            // object's property names (credentials, identity, priority) become the JSON field
            // names the endpoint reads, so renaming a parameter changes the request body.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(
                EnviromentHelper.MosUpdateTransportRulePriority, new
                {
                    credentials,
                    identity,
                    priority
                }));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
            // Success is judged twice: IsSuccess covers the transport and backend status, while
            // the returned text decides true or false, so a successful call can still yield false.
            return response.Data.ToBool();
        }

        /// <summary>
        /// accountName selects the mailbox and identity selects the rule within it; both travel in
        /// the body, since the endpoint path is fixed.
        /// </summary>
        public bool EnableMailboxRule(ExchangeOnlineCredentials credentials, string accountName, string identity)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(EnviromentHelper.MosEnableMailboxRule, new
                {
                    credentials,
                    accountName,
                    identity
                }));

            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
            return response.Data.ToBool();
        }

        public bool DisableMailboxRule(ExchangeOnlineCredentials credentials, string accountName, string identity)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(EnviromentHelper.MosDisableMailboxRule, new
                {
                    credentials,
                    accountName,
                    identity
                }));

            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
            return response.Data.ToBool();
        }

        /// <summary>
        /// Removal reports its outcome as text converted to bool; a failed request throws instead
        /// of returning false.
        /// </summary>
        public bool RemoveExchangeOnlineDynamicDistributionGroup(ExchangeOnlineCredentials credentials, string identity)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(EnviromentHelper.RemoveExchangeOnlineDynamicDistributionGroup, new
                {
                    credentials,
                    identity
                }));

            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
            return response.Data.ToBool();
        }

        /// <summary>
        /// identity is forwarded as given; the result array is returned as deserialized, so callers
        /// should allow for null as well as an empty array.
        /// </summary>
        public ExchangeOnlineDynamicDistributionGroup[] GetExchangeOnlineDynamicDistributionGroups(ExchangeOnlineCredentials credentials, string identity)
        {
            var response = AsyncHelpers.RunSync(()=> SendPostRequestAsync<ExchangeOnlineDynamicDistributionGroup[], object>(
                EnviromentHelper.GetExchangeOnlineDynamicDistributionGroups, new
                {
                    credentials,
                    identity
                }));

            if(!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
            return response.Data;
        }

        public bool UpdateExchangeOnlineDynamicDistributionGroup(ExchangeOnlineCredentials credentials , ExchangeOnlineDynamicDistributionGroup group)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(
                EnviromentHelper.UpdateExchangeOnlineDynamicDistributionGroup, new
                {
                    credentials,
                    group
                }));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
            return response.Data.ToBool();
        }

        /// <summary>
        /// Returns the backend's string reply as is, without conversion, unlike the update call,
        /// which converts its reply to bool.
        /// </summary>
        public string CreateExchangeOnlineDynamicDistributionGroup(ExchangeOnlineCredentials credentials, ExchangeOnlineDynamicDistributionGroup group)
        {
            var response = AsyncHelpers.RunSync(()=>SendPostRequestAsync<string, object>(
                EnviromentHelper.CreateExchangeOnlineDynamicDistributionGroup, new
                {
                    credentials,
                    group
                }));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
            return response.Data;
        }

        public ExchangeOnlineMailboxUsageLimitOnly GetExchangeOnlineMailboxUsageAndLimitOnly(ExchangeOnlineCredentials credentials, string mailboxName)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeOnlineMailboxUsageLimitOnly, object>(EnviromentHelper.GetExchangeOnlineMailboxUsageAndLimitOnly, new
                {
                    credentials,
                    mailboxName
                }));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
            return response.Data;
        }

        /// <summary>
        /// deltaUrl is passed through so the backend can continue an incremental listing; the
        /// UsersResponse is returned untouched for the caller to carry the next link forward.
        /// </summary>
        public UsersResponse GetAADUsers(Guid tenantId, string deltaUrl)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<UsersResponse, object>(EnviromentHelper.GetAADUsers, new
            {
                tenantId,
                deltaUrl
            }));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
            return response.Data;
        }

        public User GetAADUser(OrganizationO365Settings o365Settings, string userPrincipalName)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<User, object>(EnviromentHelper.GetAADUser, new
            {
                o365Settings,
                userPrincipalName
            }));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
            return response.Data;
        }

        /// <summary>
        /// Nothing is returned on success; only a failed response is surfaced, as an exception.
        /// </summary>
        public void SetAADUserDateProperty(OrganizationO365Settings o365Settings, string userPrincipalName, string propertyName, DateTime value)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<object>(EnviromentHelper.SetAADUserDateProperty, new 
            {
                o365Settings,
                userPrincipalName,
                propertyName,
                value
            }));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
        }

        /// <summary>
        /// A GET with no parameters; the endpoint alone determines the result.
        /// </summary>
        public string GetAzurePlanCatalogItemId()
        {
            var response = AsyncHelpers.RunSync(() => SendGetRequestAsync<string>(EnviromentHelper.GetAzurePlanCatalogItemId));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
            return response.Data;
        }

        public string SetAadUserLocationAttributes(string userPrincipalName, string azureObjectId, OrganizationO365Settings o365Settings)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(EnviromentHelper.SetAadUserLocationAttributes, new
            {
                userPrincipalName,
                azureObjectId,
                o365Settings
            }));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
            return response.Data;
        }

        public AadDevice[] GetAllDevices(OrganizationO365Settings o365Setting)
        {
            // The settings object is sent directly as the request body rather than wrapped, so the
            // backend receives its fields at the top level, unlike the wrapped calls around it.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<AadDevice[], OrganizationO365Settings>(EnviromentHelper.GetAllDevices, o365Setting));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
            return response.Data;
        }

        /// <summary>
        /// The whole document travels as a byte array inside the JSON body, and the protected file
        /// comes back the same way, so request and response size grow with the document.
        /// fileExtension is sent alongside because the bytes alone carry no file name.
        /// </summary>
        public byte[] AddAipLabelAndProtectDocument(byte[] document, Guid labelId, CustomPermissions customPermissions, string fileExtension)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<byte[], object>(EnviromentHelper.AddAipLabelAndProtectDocument, new
            {
                document,
                labelId,
                customPermissions,
                fileExtension
            }));
            if(!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
            return response.Data;
        }

        public BoolResult CustomerExist(Guid tenantId)
        {
            // tenantId is placed in the URL by EnviromentHelper, so this is a GET with no body.
            var response = AsyncHelpers.RunSync(() => SendGetRequestAsync<BoolResult>(EnviromentHelper.CustomerExist(tenantId)));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
            return response.Data;
        }

        public BoolResult IsAllowedDelegateAccessForCustomer(Guid tenantId)
        {
            var response = AsyncHelpers.RunSync(()=>SendGetRequestAsync<BoolResult>(EnviromentHelper.IsAllowedDelegateAccessForCustomer(tenantId)));
            if(!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
            return response.Data;
        }

        public O365Profile GetProfileByTenantId(Guid tenantId)
        {
            var response = AsyncHelpers.RunSync(()=>SendGetRequestAsync<O365Profile>(
                EnviromentHelper.GetProfileByTenantId(tenantId)));
            if(!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
            return response.Data;
        }

        /// <summary>
        /// The tenant and budget appear in both the URL built by EnviromentHelper and the PATCH
        /// body; changing one without the other can make them disagree.
        /// </summary>
        public void SetCustomerBudget(Guid tenantId, decimal budget)
        {
            var response = AsyncHelpers.RunSync(() => SendPatchRequestAsync(EnviromentHelper.SetCustomerBudget(tenantId, budget),
                new
                {
                    tenantId,
                    budget
                }));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
        }

        public decimal GetCustomerBudget(Guid tenantId)
        {
            // The budget comes back as text and is converted with ToDecimal; how malformed text is
            // handled is up to that extension.
            var response = AsyncHelpers.RunSync(() => SendGetRequestAsync<string>(EnviromentHelper.GetCustomerBudget(tenantId)));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
            return response.Data.ToDecimal();
        }

        public ResultObject UpdateProfile(Guid tenantId, O365Profile profile)
        {
            // Backend failure throws here, but a ResultObject is still returned on success, so
            // callers may need to inspect it as well.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ResultObject, object>(EnviromentHelper.UpdateProfile,
                new {
                            tenantId, 
                            profile 
                     }));
            if(!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
            return response.Data;
        }

        public O365CustomerCreateResult CreateCustomer(O365CreateCustomer customer)
        {
            // The customer object is the body itself, not wrapped in an anonymous object.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<O365CustomerCreateResult, O365CreateCustomer>(EnviromentHelper.CreateCustomer, customer));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
            return response.Data;
        }

        public string[] GetAzurePlanSubscriptions(string customerId, string subscriptionId)
        {
            var response = AsyncHelpers.RunSync(() => SendGetRequestAsync<string[]>(
                EnviromentHelper.GetAzurePlanSubscriptions(customerId, subscriptionId)));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
            return response.Data;
        }

        public bool CheckStatusProductUpgradeRequest(string tenantId, string upgradeId)
        {
            // The upgrade status is returned as text and reduced to a bool, so only the converted
            // outcome reaches the caller, not the raw status.
            var response = AsyncHelpers.RunSync(() => SendGetRequestAsync<string>(
                EnviromentHelper.CheckStatusProductUpgradeRequest(tenantId, upgradeId)));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
            return response.Data.ToBool();
        }

        public AzureProductUpgradesEligibility CheckProductUpgradeEligibility(string tenantId)
        {
            var response = AsyncHelpers.RunSync(() => SendGetRequestAsync<AzureProductUpgradesEligibility>(
                EnviromentHelper.CheckProductUpgradeEligibility(tenantId)));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
            return response.Data;
        }

        public string CreateProductUpgradeRequest(string tenantId)
        {
            // tenantId is sent twice, in the URL and as the raw string body.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, string>(
                EnviromentHelper.CreateProductUpgradeRequest(tenantId), tenantId));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
            return response.Data;
        }

        /// <summary>
        /// Only the customer record is deleted here; the partner relationship has its own call
        /// below, and each throws on failure independently.
        /// </summary>
        public void DeleteCustomer(Guid tenantId)
        {
            var response = AsyncHelpers.RunSync(() => SendDeleteRequestAsync(EnviromentHelper.DeleteCustomer(tenantId)));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
        }

        public void DeletePartnerCustomerRelationship(Guid tenantId)
        {

            var response = AsyncHelpers.RunSync(() => SendDeleteRequestAsync(EnviromentHelper.DeletePartnerCustomerRelationship(tenantId)));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
        }
    }
}
