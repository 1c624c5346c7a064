/*
 * Wraps CRM organization and user operations as blocking calls over the inherited ServiceProxy
 * request helpers. Each method picks an HTTP verb and takes the address from EnviromentHelper,
 * either a fixed member or one built from the method's arguments. It waits through
 * AsyncHelpers.RunSync, then returns Data on success or throws a plain Exception holding the
 * response's Error. Reads use GET with their arguments in the address, creates and role changes
 * use POST with an anonymous body, updates use PATCH, and removal uses DELETE. The two size reads
 * receive text and convert it to long.
 */
using TalleRex.Core.Common.Extensions;
using TalleRex.Providers.ResultObjects;
using TalleRex.Providers.HostedSolution;
using TalleRex.Providers.Common;
using TalleRex.CoreEsToServerProxy.Proxy.Base;
using System;

namespace TalleRex.CoreEsToServerProxy.Proxy
{
    public class CRM : ServiceProxy
    {
        public OrganizationResult CreateOrganization(Guid organizationId, string organizationUniqueName, string organizationFriendlyName,
            int baseLanguageCode, string ou,
            string baseCurrencyCode, string baseCurrencyName, string baseCurrencySymbol,
            string initialUserDomainName, string initialUserFirstName, string initialUserLastName, string initialUserPrimaryEmail,
            string organizationCollation, long maxSize)
        {
            // Every argument goes into one anonymous object whose property names are the parameter
            // names, so renaming a parameter renames the field sent. The long maxSize is passed
            // through unchanged.
            var apiResponse = AsyncHelpers.RunSync(() => SendPostRequestAsync<OrganizationResult, object>(EnviromentHelper.CreateOrganization,
                new { organizationId, organizationUniqueName, organizationFriendlyName,
                    baseLanguageCode, ou,
                    baseCurrencyCode, baseCurrencyName, baseCurrencySymbol,
                    initialUserDomainName, initialUserFirstName, initialUserLastName, initialUserPrimaryEmail,
                    organizationCollation, maxSize}));
            if (!apiResponse.IsSuccess)
            {
                throw new Exception(apiResponse.Error);
            }
            return apiResponse.Data;
        }

        public string[] GetSupportedCollationNames()
        {
            // Takes no arguments, so the address is a fixed EnviromentHelper member rather than a
            // method call.
            var apiResponse = AsyncHelpers.RunSync(() => SendGetRequestAsync<string[]>(EnviromentHelper.GetSupportedCollationNames));
            if (!apiResponse.IsSuccess)
            {
                throw new Exception(apiResponse.Error);
            }
            return apiResponse.Data;
        }

        public Currency[] GetCurrencyList()
        {
            var apiResponse = AsyncHelpers.RunSync(() => SendGetRequestAsync<Currency[]>(EnviromentHelper.GetCurrencyList));
            if (!apiResponse.IsSuccess)
            {
                throw new Exception(apiResponse.Error);
            }
            return apiResponse.Data;
        }

        public int[] GetInstalledLanguagePacks()
        {
            var apiResponse = AsyncHelpers.RunSync(() => SendGetRequestAsync<int[]>(EnviromentHelper.GetInstalledLanguagePacks));
            if (!apiResponse.IsSuccess)
            {
                throw new Exception(apiResponse.Error);
            }
            return apiResponse.Data;
        }

        public ResultObject DeleteOrganization(Guid orgId)
        {
            // DELETE carries no body here; the organization id only reaches the server through the
            // address that EnviromentHelper.DeleteOrganization builds from it.
            var apiResponse = AsyncHelpers.RunSync(() => SendDeleteRequestAsync<ResultObject>(EnviromentHelper.DeleteOrganization(orgId)));
            if (!apiResponse.IsSuccess)
            {
                throw new Exception(apiResponse.Error);
            }
            return apiResponse.Data;
        }

        public UserResult CreateCRMUser(OrganizationUser user, string orgName, Guid organizationId, Guid baseUnitId, int CALType)
        {
            // The whole OrganizationUser object is nested in the body under the property name
            // user, alongside the org name, both ids and CALType.
            var apiResponse = AsyncHelpers.RunSync(() => SendPostRequestAsync<UserResult, object>(EnviromentHelper.CreateCRMUser,
                new {user, orgName, organizationId, baseUnitId, CALType}));
            if (!apiResponse.IsSuccess)
            {
                throw new Exception(apiResponse.Error);
            }
            return apiResponse.Data;
        }

        public CRMBusinessUnitsResult GetOrganizationBusinessUnits(Guid organizationId, string orgName)
        {
            // GET sends no body, so organizationId and orgName reach the server only through the
            // address built by EnviromentHelper.GetOrganizationBusinessUnits.
            var apiResponse = AsyncHelpers.RunSync(() => SendGetRequestAsync<CRMBusinessUnitsResult>(EnviromentHelper.GetOrganizationBusinessUnits(organizationId, orgName)));
            if (!apiResponse.IsSuccess)
            {
                throw new Exception(apiResponse.Error);
            }
            return apiResponse.Data;
        }

        public CrmRolesResult GetAllCrmRoles(string orgName, Guid businessUnitId)
        {
            var apiResponse = AsyncHelpers.RunSync(() => SendGetRequestAsync<CrmRolesResult>(EnviromentHelper.GetAllCrmRoles(orgName, businessUnitId)));
            if (!apiResponse.IsSuccess)
            {
                throw new Exception(apiResponse.Error);
            }
            return apiResponse.Data;
        }

        public CrmRolesResult GetCrmUserRoles(string orgName, Guid userId)
        {
            var apiResponse = AsyncHelpers.RunSync(() => SendGetRequestAsync<CrmRolesResult>(EnviromentHelper.GetCrmUserRoles(orgName, userId)));
            if (!apiResponse.IsSuccess)
            {
                throw new Exception(apiResponse.Error);
            }
            return apiResponse.Data;
        }

        public ResultObject SetUserRoles(string orgName, Guid userId, Guid[] roles)
        {
            // The roles array is sent as given; an empty or null array is passed on unchanged,
            // since this method does no checking of its own.
            var apiResponse = AsyncHelpers.RunSync(() => SendPostRequestAsync<ResultObject, object>(EnviromentHelper.SetUserRoles, new {orgName, userId, roles}));
            if (!apiResponse.IsSuccess)
            {
                throw new Exception(apiResponse.Error);
            }
            return apiResponse.Data;
        }

        public ResultObject SetUserCALType(string orgName, Guid userId, int CALType)
        {
            // The same values go both into the address built by EnviromentHelper.SetUserCALType
            // and into the PATCH body, so both must be kept in step if either is changed.
            var apiResponse = AsyncHelpers.RunSync(() => SendPatchRequestAsync<ResultObject, object>(EnviromentHelper.SetUserCALType(orgName, userId, CALType), new {orgName, userId, CALType}));
            if (!apiResponse.IsSuccess)
            {
                throw new Exception(apiResponse.Error);
            }
            return apiResponse.Data;
        }

        public CrmUserResult GetCrmUserByDomainName(string domainName, string orgName)
        {
            var apiResponse = AsyncHelpers.RunSync(() => SendGetRequestAsync<CrmUserResult>(EnviromentHelper.GetCrmUserByDomainName(domainName, orgName)));
            if (!apiResponse.IsSuccess)
            {
                throw new Exception(apiResponse.Error);
            }
            return apiResponse.Data;
        }

        public CrmUserResult GetCrmUserById(Guid crmUserId, string orgName)
        {
            var apiResponse = AsyncHelpers.RunSync(() => SendGetRequestAsync<CrmUserResult>(EnviromentHelper.GetCrmUserById(crmUserId, orgName)));
            if (!apiResponse.IsSuccess)
            {
                throw new Exception(apiResponse.Error);
            }
            return apiResponse.Data;
        }

        public ResultObject ChangeUserState(bool disable, string orgName, Guid crmUserId)
        {
            // As with SetUserCALType, disable, orgName and crmUserId appear both in the address
            // and in the body.
            var apiResponse = AsyncHelpers.RunSync(() => SendPatchRequestAsync<ResultObject, object>(EnviromentHelper.ChangeUserState(disable, orgName, crmUserId), new {disable, orgName, crmUserId}));
            if (!apiResponse.IsSuccess)
            {
                throw new Exception(apiResponse.Error);
            }
            return apiResponse.Data;
        }

        public long GetDBSize(Guid organizationId)
        {
            // The size arrives as a string and is converted below, so the request is typed as
            // string rather than long.
            var apiResponse = AsyncHelpers.RunSync(() => SendGetRequestAsync<string>(EnviromentHelper.GetDBSize(organizationId)));
            if (!apiResponse.IsSuccess)
            {
                throw new Exception(apiResponse.Error);
            }
            // ToLong comes from TalleRex.Core.Common.Extensions; its handling of empty or
            // non-numeric text decides what callers get for a malformed size.
            return apiResponse.Data.ToLong();
        }

        public long GetMaxDBSize(Guid organizationId)
        {
            var apiResponse = AsyncHelpers.RunSync(() => SendGetRequestAsync<string>(EnviromentHelper.GetMaxDBSize(organizationId)));
            if (!apiResponse.IsSuccess)
            {
                throw new Exception(apiResponse.Error);
            }
            // Same string-to-long conversion as GetDBSize, applied to the limit instead of the
            // current size.
            return apiResponse.Data.ToLong();
        }

        public ResultObject SetMaxDBSize(Guid organizationId, long maxSize)
        {
            // Sends maxSize as a long in the body and also passes it to the address builder, while
            // GetDBSize and GetMaxDBSize receive sizes as text.
            var apiResponse = AsyncHelpers.RunSync(() => SendPatchRequestAsync<ResultObject, object>(EnviromentHelper.SetMaxDBSize(organizationId, maxSize), new {organizationId, maxSize}));
            if (!apiResponse.IsSuccess)
            {
                throw new Exception(apiResponse.Error);
            }
            return apiResponse.Data;
        }
    }
}
