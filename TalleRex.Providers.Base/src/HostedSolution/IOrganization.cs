// The organization (Active Directory) contract that the server agent's "Organizations" service (TalleRex.Providers.WebServices) casts its
// provider to; its members are the calls of TalleRex.Server's OrganizationsController. The values that TalleRex.Providers.Base holds in
// TalleRex.Providers.Base.HostedSolution are named from there; OrganizationLocation, MappedDrive and
// PasswordPolicyResult carry no members here.
using System;
using System.Collections.Generic;
using TalleRex.Providers.Common;
using TalleRex.Providers.Base.HostedSolution.ACL;
using TalleRex.Providers.Base.HostedSolution.Import;
using Organization = TalleRex.Providers.Base.HostedSolution.Organization;
using OrganizationPasswordSettings = TalleRex.Providers.Base.HostedSolution.OrganizationPasswordSettings;
using UserWithOrganizationId = TalleRex.Providers.Base.HostedSolution.UserWithOrganizationId;
using UserWithLastLogonDate = TalleRex.Providers.Base.HostedSolution.UserWithLastLogonDate;

namespace TalleRex.Providers.HostedSolution
{
    public interface IOrganization
    {
        bool OrganizationExists(string organizationId);
        Organization CreateOrganization(string organizationId);
        void DeleteOrganization(string organizationId);
        OrganizationLocation CreateLocation(string organizationId, string locationId);
        OrganizationLocation GetLocationSettings(string organizationId, string locationId);
        void SetLocationSettings(string organizationId, OrganizationLocation location);
        void DeleteLocation(string organizationId, string locationId);
        void MoveUserToLocation(string loginName, string organizationId, string locationId, string newName);
        int CreateUser(string organizationId, string loginName, string displayName, string upn, string password, bool enabled);
        void AddProxyAddresses(string organizationId, string accountName, string primaryEmail, string[] alternativeEmails);
        void EnableUser(string loginName, string organizationId);
        void DisableUser(string loginName, string organizationId);
        void DeleteUser(string loginName, string organizationId);
        OrganizationUser GetUserGeneralSettings(string loginName, string organizationId);
        OrganizationUser[] GetUsersGeneralSettings(string[] loginNames, string organizationId);
        int CreateSecurityGroup(string organizationId, string groupName);
        OrganizationSecurityGroup GetSecurityGroupGeneralSettings(string groupName, string organizationId, bool notesOnly);
        string[] GetSecurityGroupsByMember(string accountName, string orgDistinguishedName);
        bool ValidateCredentials(string login, string password, string orgDistinguishedName);
        void DeleteSecurityGroup(string groupName, string organizationId);
        void SetSecurityGroupGeneralSettings(string organizationId, string groupName, string[] memberAccounts, string notes);
        void AddObjectToSecurityGroup(string organizationId, string accountName, string groupName);
        void DeleteObjectFromSecurityGroup(string organizationId, string accountName, string groupName);
        void SetUserGeneralSettings(string organizationId, string accountName, string displayName, string password, bool hideFromAddressBook, bool disabled, bool locked, string firstName, string initials, string lastName, string address, string city, string state, string zip, string country, string jobTitle, string company, string department, string office, string managerAccountName, string businessPhone, string fax, string homePhone, string mobilePhone, string pager, string webPage, string notes, string externalEmail, bool userMustChangePassword, bool passwordNeverExpires);
        void SetUserPasswordNeverExpires(string organizationId, string accountName, bool passwordNeverExpires);
        void SetUserGeneralSettingsNameOnly(string organizationId, string accountName, string firstName, string lastName);
        void SetUserGeneralSettingsOfficeOnly(string organizationId, string accountName, string office);
        ResultObject SetUserAzureAttributesSettings(string organizationId, string accountName, string displayName, string firstName, string lastName, string address, string city, string state, string zip, string country, string jobTitle, string department, string office, string managerAccountName, string businessPhone, string fax, string mobilePhone);
        void SetUserPassword(string organizationId, string accountName, string password);
        void SetUserPrincipalName(string organizationId, string accountName, string userPrincipalName);
        void DeleteOrganizationDomain(string organizationDistinguishedName, string domain);
        void CreateOrganizationDomain(string organizationDistinguishedName, string domain);
        TalleRex.Providers.ResultObjects.PasswordPolicyResult GetPasswordPolicy();
        string GetSamAccountNameByUserPrincipalName(string organizationId, string userPrincipalName);
        bool DoesSamAccountNameExist(string accountName);
        bool DoesSamAccountNameExistNotKnown(string accountName, string knownObject);
        bool DoesSamAccountNameExistInOrg(string accountName, string orgDistinguishedName);
        MappedDrive[] GetDriveMaps(string organizationId);
        int CreateMappedDrive(string organizationId, string drive, string labelAs, string path);
        void DeleteMappedDrive(string organizationId, string drive);
        void DeleteMappedDriveByPath(string organizationId, string path);
        void DeleteMappedDrivesGPO(string organizationId);
        void SetDriveMapsTargetingFilter(string organizationId, ExchangeAccount[] accounts, string folderName);
        void ChangeDriveMapFolderPath(string organizationId, string oldFolder, string newFolder);
        List<OrganizationUser> GetOrganizationUsersWithExpiredPassword(string organizationId, int daysBeforeExpiration, int defaultMaxDays);
        OrganizationUser[] GetOrganizationUsersPasswordNeverExpires(UserWithOrganizationId[] loginNamesByOrganizations);
        void ApplyPasswordSettings(string organizationId, OrganizationPasswordSettings passwordSettings);
        bool CheckPhoneNumberIsInUse(string phoneNumber, string userSamAccountName);
        OrganizationUser GetOrganizationUserWithExtraData(string loginName, string organizationId);
        OrganizationUserWhenChanged[] GetOrganizationUsersWhenChanged(string orgDistinguishedName);
        OrganizationUser[] GetOrganizationUsersWithExtraData(UserWithOrganizationId[] loginNamesByOrganizations);
        List<UserWithLastLogonDate> GetOrganizationUserLastLogons(string organizationId);
        List<DirectoryEntryForImport> FindOrgEntriesForImport(string organizationId, string locationId, string[] excludeNames);
        List<DirectoryEntryForImport> FindAllEntriesForImport(string organizationId, string[] excludeNames);
        AclTestResult[] GetAdAclIssues();
        void FixAdAclIssue(string ouPath);
        AclTestResult GetAclIssues(string organizationId, string[] rdsCollections);
        void FixAclIssues(string organizationId, string[] rdsCollections);
    }

    [Serializable]
    public class OrganizationLocation
    {
        // The location as the directory holds it (GetLocationSettings; the Office 365 sync describes administrative units by it).
        public string LocationId { get; set; }
        public string Address { get; set; }
        public string City { get; set; }
    }

    /// <summary>
    /// A drive letter mapped (with its label) to a cloud folder's path; Folder is the folder, when it still exists.
    /// </summary>
    [Serializable]
    public class MappedDrive
    {
        public string Path { get; set; }
        public string DriveLetter { get; set; }
        public string LabelAs { get; set; }
        public TalleRex.Providers.Base.OS.SystemFile Folder { get; set; }
    }

    public class OrganizationUserWhenChanged : OrganizationUser
    {
        /// <summary>
        /// Nullable, so an unknown change time can stay null.
        /// </summary>
        public DateTime? WhenChanged { get; set; }
    }
}

namespace TalleRex.Providers.ResultObjects
{
    [Serializable]
    public class PasswordPolicyResult : TalleRex.Providers.Common.ResultObject
    {
    }
}
