/*
 * Declares the Azure AD directory operations the provider uses, covering users, licences, groups,
 * domain DNS records, service principals and devices. By extending IAzureAuthenticator it makes
 * every implementation also supply authentication tokens. Many user and group methods take both a
 * principal name and an Azure object id. The Paged methods return sequences of read-only lists, so
 * results arrive in batches instead of as one list.
 */
using System.Collections.Generic;
using System.DirectoryServices.AccountManagement;
using Microsoft.Azure.ActiveDirectory.GraphClient;
using TalleRex.Providers.HostedSolution;
using TalleRex.Providers.MicrosoftOnlineServices.AzureAD;
using TalleRex.Providers.MicrosoftOnlineServices.Office365;
using TalleRex.Providers.o365.Api.Entities.GraphApi;
using TalleRex.Providers.o365.Api.Interfaces.Authenticator;

namespace TalleRex.Providers.o365.Api.Interfaces
{
    public interface IGraphApiClient : IAzureAuthenticator
    {
        IEnumerable<SpoUser> GetCompanyAdministrators();
        ITenantDetail GetTenantDetails();

        IUser GetUser(string userPrincipleName);
        /// <summary>
        /// immutableId defaults to null, so callers that lack one can leave it out.
        /// </summary>
        IUser GetUserByObjectId(string objectId, string userPrincipalName, string immutableId = null);
        void SetUserPassword(string userPrincipleName, string password, string azureObjectId);
        void SetUserEnabling(string userPrincipleName, string azureObjectId, bool isEnable);
        void DeleteUser(string userPrincipleName);
        /// <summary>
        /// Each element is one read-only batch of users; flattening with SelectMany gives every
        /// user in a single sequence.
        /// </summary>
        IEnumerable<IReadOnlyList<IUser>> GetUsersPaged();
        IEnumerable<IReadOnlyList<IContract>> GetContractsPaged();
        /// <summary>
        /// The manager is passed both by principal name and by object id; passwordNeverExpired
        /// defaults to false when omitted.
        /// </summary>
        IUser CreateUser(UserPrincipal user, bool syncImmutableId, string managerPrincipalName, string managerAzureObjectId, bool passwordNeverExpired = false);
        IUser CreateUserInAAD(string userPrincipalName, string country, bool passwordNeverExpired = false);
        void SetImmutableId(string userPrincipalName, System.Guid objectId);
        IEnumerable<IReadOnlyList<ISubscribedSku>> GetSubscribedSkusPaged();
        IEnumerable<AssignedLicense>  GetUserAssignedLicenses(string userPrincipalName, string azureObjectId);
        IEnumerable<AssignedLicense>  GetUserAssignedLicensesByObjectId(string objectId, string userPrincipalName);
        ISubscribedSku GetSubscribedSkuBySkuId(System.Guid skuId);
        void SyncAttributes(UserPrincipal user);
        void UpdateAttributesToNotEmpty(UserPrincipal user, string objectId, string managerPrincipalName, string managerObjectId, bool syncImmutableId);
        void UpdateAttributes(UserPrincipal adUser, OrganizationUser orgUser, string objectId, string managerPrincipalName, string managerObjectId, bool syncImmutableId);
        void UpdateEmptyAttributes(UserPrincipal adUser, OrganizationUser orgUser, string azureObjectId);
        void UpdateMobilePhone(string userPrincipalName, string objectId, string mobilePhone);
        void UpdateOffice(string userPrincipalName, string objectId, string office);
        string UpdateAttributesRemoteEmptyOnly(UserPrincipal adUser, string objectId, bool checkOnly);
        string SetAadUserLocationAttributes(UserPrincipal adUser,  string objectId);
        /// <summary>
        /// Overload taking a principal name and a function from one string to another in place of a
        /// UserPrincipal.
        /// </summary>
        string SetAadUserLocationAttributes(string userPrincipalName, System.Func<string, string> adAttribute, string objectId);
        OrganizationUser GetADUserFromAADUser(string userPrincipalName, string azureObjectId);

        Group GetGroup(string groupName);
        Group GetGroupByObjectId(string objectId, string groupName);
        List<IGroup> GetAllGroups();
        IEnumerable<AssignedLicense> GetAllLicenses();
        /// <summary>
        /// Omitting the optional flags passes mailEnabled false and securityEnabled true.
        /// </summary>
        void CreateGroup(string groupName, string description, string mailNickname, bool mailEnabled = false, bool securityEnabled = true);
        void DeleteGroup(string groupName);
        /// <summary>
        /// Takes the new and the old member lists side by side; deleteUnmatchedUsers defaults to
        /// false.
        /// </summary>
        List<string> SetGroupMembers(string groupName, List<ExchangeAccount> newMembers, List<ExchangeAccount> oldMembers, bool deleteUnmatchedUsers = false);
        /// <summary>
        /// objectId is optional and defaults to null when the caller has only the upn.
        /// </summary>
        void AddUserToGroup(Group group, string upn, string objectId = null);
        void RemoveUserFromGroup(Group group, IUser user);
        IEnumerable<IUser> GetGroupUsers(string groupName);

        IEnumerable<DomainDnsRecord> GetDomainDnsRecord(string domain);

        IServicePrincipal GetServicePrincipal(string appId);
        IServicePrincipal GetServicePrincipalByName(string appName);
        void NewServicePrincipal(string appId);

        /// <summary>
        /// Returns an array rather than a lazy sequence, so every device is held in memory at once.
        /// </summary>
        AadDevice[] GetAllDevices();
    }
}
