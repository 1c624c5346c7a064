// The provider contract that the server agent's "CRM" service calls (cast from its configured provider);
// no folder of the first commit declares it. Its members are the calls of 044's controller.
using TalleRex.Providers.CRM;
using System;
using TalleRex.Providers.Common;
using TalleRex.Providers.HostedSolution;
using TalleRex.Providers.ResultObjects;

namespace TalleRex.Providers.CRM
{
    public interface ICRM
    {
        void CreateOrganization(System.Guid organizationId, string organizationUniqueName, string organizationFriendlyName, int baseLanguageCode, string ou, string baseCurrencyCode, string baseCurrencyName, string baseCurrencySymbol, string initialUserDomainName, string initialUserFirstName, string initialUserLastName, string initialUserPrimaryEmail, string organizationCollation, long maxSize);
        void GetSupportedCollationNames();
        void GetCurrencyList();
        void GetInstalledLanguagePacks();
        void DeleteOrganization(System.Guid orgId);
        void CreateCRMUser(OrganizationUser user, string orgName, System.Guid organizationId, System.Guid baseUnitId, int CALType);
        void GetOrganizationBusinessUnits(System.Guid organizationId, string orgName);
        void GetAllCrmRoles(string orgName, System.Guid businessUnitId);
        void GetCrmUserRoles(string orgName, System.Guid userId);
        void SetUserRoles(string orgName, System.Guid userId, System.Guid[] roles);
        void SetUserCALType(string orgName, System.Guid userId, int CALType);
        void GetCrmUserByDomainName(string domainName, string orgName);
        void GetCrmUserById(System.Guid crmUserId, string orgName);
        void ChangeUserState(bool disable, string orgName, System.Guid crmUserId);
        void GetDBSize(System.Guid organizationId);
        void GetMaxDBSize(System.Guid organizationId);
        void SetMaxDBSize(System.Guid organizationId, long maxSize);
    }
}
