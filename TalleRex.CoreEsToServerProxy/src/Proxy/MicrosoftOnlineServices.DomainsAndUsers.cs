using System;
using System.Collections.Generic;
using TalleRex.Core.Common.Extensions;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices;
using CreateO365UserResult = TalleRex.Providers.HostedSolution.CreateO365UserResult;
using TalleRex.Providers.Base.ResultObjects;
using TalleRex.Providers.MicrosoftOnlineServices;
using TalleRex.Providers.MicrosoftOnlineServices.Office365;
using TalleRex.CoreEsToServerProxy.Proxy.Base;

namespace TalleRex.CoreEsToServerProxy.Proxy
{
    // This file imports Base.ResultObjects for its results; the project-wide ResultObject alias (Providers.Common) would hide it.
    using ResultObject = TalleRex.Providers.Base.ResultObjects.ResultObject;
    // The domain and contract results as the enterprise server's Microsoft 365 controller (TalleRex.EnterpriseServer.Code) reads them (Base).
    using O365DomainInfoResult = TalleRex.Providers.Base.MicrosoftOnlineServices.Office365.O365DomainInfoResult;
    using O365DomainVerificationDns = TalleRex.Providers.Base.MicrosoftOnlineServices.Office365.O365DomainVerificationDns;
    using O365ContractsResult = TalleRex.Providers.Base.MicrosoftOnlineServices.Office365.O365ContractsResult;
    public partial class MicrosoftOnlineServices : ServiceProxy
    {
        /// <summary>
        /// Posts orgSettings and domainName as one anonymous object, so the JSON property names
        /// come from the local variable names; renaming a parameter changes the request body the
        /// server receives.
        /// </summary>
        public O365DomainInfoResult AddO365Domain(OrganizationO365Settings orgSettings, string domainName)
        {
            // RunSync blocks the calling thread until the request completes, so each call in this
            // class is synchronous for its caller.
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<O365DomainInfoResult, object>(
                EnviromentHelper.AddO365Domain,
                new
                {
                    orgSettings,
                    domainName
                }));
            // A failed call never returns a result object here; the error text is rethrown as a
            // plain Exception, so callers must catch rather than inspect a status.
            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }
            return result.Data;
        }

        public ResultObject ChangeO365DomainType(OrganizationO365Settings orgSettings, string domainName, MosDomainTypes type)
        {
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<ResultObject, object>(
                EnviromentHelper.ChangeO365DomainType,
                new
                {
                    orgSettings,
                    domainName,
                    type
                }));
            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }
            return result.Data;
        }

        public O365DomainInfo GetO365Domain(OrganizationO365Settings orgSettings, string domainName)
        {
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<O365DomainInfo, object>(
                EnviromentHelper.GetO365Domain,
                new
                {
                    orgSettings,
                    domainName
                }));
            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }
            return result.Data;
        }

        public O365DomainVerificationDns GetO365DomainVerificationDns(OrganizationO365Settings orgSettings, string domainName)
        {
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<O365DomainVerificationDns, object>(
                EnviromentHelper.GetO365DomainVerificationDns,
                new
                {
                    orgSettings,
                    domainName
                }));
            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }
            return result.Data;
        }

        public ResultObject VerifyO365Domain(OrganizationO365Settings orgSettings, string domainName)
        {
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<ResultObject, object>(
                EnviromentHelper.VerifyO365Domain,
                new
                {
                    orgSettings,
                    domainName
                }));
            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }
            return result.Data;
        }

        /// <summary>
        /// Both userPrincipalName and azureObjectId are sent together; the server side decides
        /// which one to use, so passing null for either is forwarded as is.
        /// </summary>
        public CreateO365UserResult CreateO365User(OrganizationO365Settings orgSettings, string userPrincipalName, string azureObjectId, string orgDistinguishedName, string managerPrincipalName, string managerAzureObjectId, bool passwordNeverExpired)
        {
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<CreateO365UserResult, object>(
                EnviromentHelper.CreateO365User,
                new
                {
                    orgSettings,
                    userPrincipalName,
                    azureObjectId,
                    orgDistinguishedName,
                    managerPrincipalName,
                    managerAzureObjectId,
                    passwordNeverExpired
                }));
            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }
            return result.Data;
        }

        public CreateUserInAADResult CreateUserInAAD(OrganizationO365Settings orgSettings, string userPrincipalName, string country, bool passwordNeverExpired)
        {
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<CreateUserInAADResult, object>(
                EnviromentHelper.CreateUserInAAD,
                new
                {
                    orgSettings,
                    userPrincipalName,
                    country,
                    passwordNeverExpired
                }));
            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }
            return result.Data;
        }

        public IntResult RemoveO365User(OrganizationO365Settings orgSettings, string userPrincipalName, string azureObjectId)
        {
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<IntResult, object>(
                EnviromentHelper.RemoveO365User,
                new
                {
                    orgSettings,
                    userPrincipalName,
                    azureObjectId
                }));
            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }
            return result.Data;
        }

        /// <summary>
        /// The tenant id is nullable and is passed into the URL builder rather than the body, so a
        /// null tenant id produces whatever path that builder makes for it.
        /// </summary>
        public O365ApiClientCredentialResult GetO365ApiClientCredential(Guid? tenantId)
        {
            var result = AsyncHelpers.RunSync(() => SendGetRequestAsync<O365ApiClientCredentialResult>(EnviromentHelper.GetO365ApiClientCredential(tenantId)));
            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }
            return result.Data;
        }
        
        /// <summary>
        /// Sent as a GET even though it regenerates the credential, so repeating the call repeats
        /// the regeneration.
        /// </summary>
        public StringResultObject RegenerateO365ApiClientCredential(Guid? tenantId)
        {
            var result = AsyncHelpers.RunSync(() => SendGetRequestAsync<StringResultObject>(EnviromentHelper.RegenerateO365ApiClientCredential(tenantId)));
            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }
            return result.Data;
        }

        public ResultObject RemoveO365ApiClientCredential(Guid? tenantId)
        {
            // Uses the DELETE verb, the only method in this class that does.
            var result = AsyncHelpers.RunSync(() => SendDeleteRequestAsync<ResultObject>(EnviromentHelper.RemoveO365ApiClientCredential(tenantId)));
            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }
            return result.Data;
        }

        public O365RegisterNewApiClientResult O365RegisterNewApiClient(Guid? tenantId)
        {
            var result = AsyncHelpers.RunSync(() => SendGetRequestAsync<O365RegisterNewApiClientResult>(EnviromentHelper.O365RegisterNewApiClient(tenantId)));
            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }
            return result.Data;
        }

        public ResultObject RemoveO365Domain(OrganizationO365Settings orgSettings, string domainName)
        {
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<ResultObject, object>(
                EnviromentHelper.RemoveO365Domain,
                new
                {
                    orgSettings,
                    domainName
                }));
            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }
            return result.Data;
        }

        /// <summary>
        /// The password travels in the JSON request body, not the URL.
        /// </summary>
        public ResultObject SetO365UserPassword(OrganizationO365Settings orgSettings, string userPrincipalName, string password, string azureObjectId)
        {
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<ResultObject, object>(
                EnviromentHelper.SetO365UserPassword,
                new
                {
                    orgSettings,
                    userPrincipalName,
                    password,
                    azureObjectId
                }));
            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }
            return result.Data;
        }
        public ResultObject SetO365UserEnabling(OrganizationO365Settings orgSettings, string userPrincipalName, string azureObjectId, bool isEnable)
        {
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<ResultObject, object>(
                EnviromentHelper.SetO365UserEnabling,
                new
                {
                    orgSettings,
                    userPrincipalName,
                    azureObjectId,
                    isEnable
                }));
            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }
            return result.Data;
        }

        /// <summary>
        /// Parameter order differs from the domain methods (domainName first), and the body
        /// property is named o365Settings rather than orgSettings; both names must match what the
        /// server expects.
        /// </summary>
        public ResultObject SetO365PasswordPolicy(string domainName, OrganizationO365Settings o365Settings, OrganizationPasswordSettings pswSettings)
        {
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<ResultObject, object>(
                EnviromentHelper.SetO365PasswordPolicy,
                new
                {
                    domainName,
                    o365Settings,
                    pswSettings,
                }));
            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }
            return result.Data;
        }

        /// <summary>
        /// The body property is named value, so the server reads the flag under that name, not
        /// passwordNeverExpired.
        /// </summary>
        public ResultObject SetO365UserPasswordNeverExpire(string userPrincipalName, OrganizationO365Settings o365Settings, bool value)
        {
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<ResultObject, object>(
                EnviromentHelper.SetO365UserPasswordNeverExpire,
                new
                {
                    userPrincipalName,
                    o365Settings,
                    value,
                }));
            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }
            return result.Data;
        }

        /// <summary>
        /// Same as SetO365UserPasswordNeverExpire but also sends azureObjectId and targets a
        /// separate endpoint.
        /// </summary>
        public ResultObject SetO365UserPasswordNeverExpireUsingObjectId(string userPrincipalName, string azureObjectId, OrganizationO365Settings o365Settings, bool value)
        {
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<ResultObject, object>(
                EnviromentHelper.SetO365UserPasswordNeverExpireUsingObjectId,
                new
                {
                    userPrincipalName,
                    azureObjectId,
                    o365Settings,
                    value,
                }));
            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }
            return result.Data;
        }

        /// <summary>
        /// The whole OrganizationUser is serialized under the property name user, alongside the new
        /// principal name.
        /// </summary>
        public ResultObject SetO365UserPrincipalName(OrganizationUser user, string newUserPrincipalName, OrganizationO365Settings o365Settings)
        {
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<ResultObject, object>(
                EnviromentHelper.SetO365UserPrincipalName,
                new
                {
                    user,
                    newUserPrincipalName,
                    o365Settings
                }));
            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }
            return result.Data;
        }

        /// <summary>
        /// deleteUnmatchedUsers is forwarded unchanged; with true, users present in the tenant but
        /// absent from o365DbUsers may be removed by the server, so an empty or partial array is a
        /// risk.
        /// </summary>
        public SynchronizeO365UsersResult SynchronizeO365Users(OrganizationO365Settings orgSettings, OrganizationUser[] o365DbUsers, bool deleteUnmatchedUsers)
        {
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<SynchronizeO365UsersResult, object>(
                EnviromentHelper.SynchronizeO365Users,
                new
                {
                    orgSettings,
                    o365DbUsers,
                    deleteUnmatchedUsers

                }));
            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }
            return result.Data;
        }

        /// <summary>
        /// Takes no arguments; the server checks its own configured settings and reports through an
        /// IntResult.
        /// </summary>
        public IntResult VerifyServiceSettings()
        {
            var result = AsyncHelpers.RunSync(() => SendGetRequestAsync<IntResult>(EnviromentHelper.VerifyServiceSettings));
            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }
            return result.Data;
        }
        /// <summary>
        /// The response body is read as a string and converted with ToBool, so the result depends
        /// on how that extension maps the returned text.
        /// </summary>
        public bool VerifyRefreshToken()
        {
            var result = AsyncHelpers.RunSync(() => SendGetRequestAsync<string>(EnviromentHelper.VerifyRefreshToken));
            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }
            // result.Data can be null if the server returns an empty body; the outcome then
            // depends on ToBool's handling of null.
            return result.Data.ToBool();
        }

        public List<O365DomainInfo> GetO365AllTenantDomains(OrganizationO365Settings orgSettings)
        {
            // Unlike the other POST calls, the settings object is sent directly as the body rather
            // than wrapped, so its own properties form the top level of the JSON.
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<List<O365DomainInfo>, OrganizationO365Settings>(
                EnviromentHelper.GetO365AllTenantDomains,
                orgSettings));
            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }
            return result.Data;
        }

        public O365ContractsResult GetResellerContracts()
        {
            var result = AsyncHelpers.RunSync(() => SendGetRequestAsync<O365ContractsResult>(
                EnviromentHelper.GetResellerContracts));
            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }
            return result.Data;
        }
    }
}
