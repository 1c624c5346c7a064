// The provider contract that the server agent's "CRM" service calls (cast from its configured provider).
// Its members are the calls of TalleRex.Server's controller.
using TalleRex.Providers.CRM;
using System;
using TalleRex.Providers.Common;
using TalleRex.Providers.HostedSolution;
using TalleRex.Providers.ResultObjects;

namespace TalleRex.Providers.CRM
{
    public interface ICRM
    {
        TalleRex.Providers.Common.OrganizationResult CreateOrganization(System.Guid organizationId, string organizationUniqueName, string organizationFriendlyName, int baseLanguageCode, string ou, string baseCurrencyCode, string baseCurrencyName, string baseCurrencySymbol, string initialUserDomainName, string initialUserFirstName, string initialUserLastName, string initialUserPrimaryEmail, string organizationCollation, long maxSize);
        string[] GetSupportedCollationNames();
        TalleRex.Providers.HostedSolution.Currency[] GetCurrencyList();
        int[] GetInstalledLanguagePacks();
        TalleRex.Providers.Common.ResultObject DeleteOrganization(System.Guid orgId);
        UserResult CreateCRMUser(OrganizationUser user, string orgName, System.Guid organizationId, System.Guid baseUnitId, int CALType);
        CRMBusinessUnitsResult GetOrganizationBusinessUnits(System.Guid organizationId, string orgName);
        CrmRolesResult GetAllCrmRoles(string orgName, System.Guid businessUnitId);
        CrmRolesResult GetCrmUserRoles(string orgName, System.Guid userId);
        ResultObject SetUserRoles(string orgName, System.Guid userId, System.Guid[] roles);
        ResultObject SetUserCALType(string orgName, System.Guid userId, int CALType);
        CrmUserResult GetCrmUserByDomainName(string domainName, string orgName);
        CrmUserResult GetCrmUserById(System.Guid crmUserId, string orgName);
        ResultObject ChangeUserState(bool disable, string orgName, System.Guid crmUserId);
        long GetDBSize(System.Guid organizationId);
        long GetMaxDBSize(System.Guid organizationId);
        ResultObject SetMaxDBSize(System.Guid organizationId, long maxSize);
    }
}
