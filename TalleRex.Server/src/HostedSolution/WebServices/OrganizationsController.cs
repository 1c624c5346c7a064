using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Web.Http;
using TalleRex.Providers.Common;
using TalleRex.Providers.HostedSolution;
using TalleRex.Core.Web;
using TalleRex.Providers;
using TalleRex.Providers.OS;
using System.Collections.Generic;
using TalleRex.Core;
using TalleRex.Providers.Base.HostedSolution.ACL;
using TalleRex.Providers.Base.HostedSolution.Import;
using Organization = TalleRex.Providers.Base.HostedSolution.Organization;
using OrganizationPasswordSettings = TalleRex.Providers.Base.HostedSolution.OrganizationPasswordSettings;
using UserWithOrganizationId = TalleRex.Providers.Base.HostedSolution.UserWithOrganizationId;
using UserWithLastLogonDate = TalleRex.Providers.Base.HostedSolution.UserWithLastLogonDate;

namespace TalleRex.Providers.HostedSolution.WebServices
{
    /// <summary>
    /// Organizations API.
    /// </summary>
    [SecurityPolicy("ServerPolicy")]
    [RoutePrefix("Organizations")]
    [ToolboxItem(false)]
    [GeneratedCode("TalleRex", "2.0.0.2586")]
    [DebuggerStepThrough]
    [DesignerCategory("")]
    public class OrganizationsController : ApiController
    {
        #region Initialization
        Organizations _service = new Organizations();
        public OrganizationsController()
        {
        }
        #endregion

        // GET api/Organizations/OrganizationExists/{organizationId}
        [HttpGet, Route("OrganizationExists/{organizationId}")]
        public bool OrganizationExists(string organizationId)
        {
            return _service.OrganizationExists(organizationId);
        }

        // POST api/Organizations/CreateOrganization/{organizationId}
        [HttpPost, Route("CreateOrganization/{organizationId}")]
        public Organization CreateOrganization(string organizationId)
        {
            return _service.CreateOrganization(organizationId);
        }

        // DELETE (or GET, as TalleRex.CoreEsToServerProxy's client sends it) api/Organizations/DeleteOrganization/{organizationId}
        [HttpDelete, HttpGet, Route("DeleteOrganization/{organizationId}")]
        public void DeleteOrganization(string organizationId)
        {
            _service.DeleteOrganization(organizationId);
        }

        // POST api/Organizations/CreateLocation/{organizationId}/{locationId}
        [HttpPost, Route("CreateLocation/{organizationId}/{locationId}")]
        public OrganizationLocation CreateLocation(string organizationId, string locationId)
        {
            return _service.CreateLocation(organizationId, locationId);
        }

        // GET api/Organizations/GetLocationSettings/{organizationId}/{locationId}
        [HttpGet, Route("GetLocationSettings/{organizationId}/{locationId}")]
        public OrganizationLocation GetLocationSettings(string organizationId, string locationId)
        {
            return _service.GetLocationSettings(organizationId, locationId);
        }

        // POST api/Organizations/SetLocationSettings
        [FromBody]
        public class SetLocationSettingsArgs
        {
            public string organizationId { get; set; }
            public OrganizationLocation location;
        }
        [HttpPost, Route("SetLocationSettings")]
        public void SetLocationSettings([FromBody]SetLocationSettingsArgs body)
        {
            _service.SetLocationSettings(body.organizationId, body.location);
        }

        // DELETE api/Organizations/DeleteLocation/{organizationId}/{locationId}
        [HttpDelete, Route("DeleteLocation/{organizationId}/{locationId}")]
        public void DeleteLocation(string organizationId, string locationId)
        {
            _service.DeleteLocation(organizationId, locationId);
        }

        // POST api/Organizations/MoveUserToLocation
        [FromBody]
        public class MoveUserToLocationArgs
        {
            public string loginName { get; set; }
            public string organizationId { get; set; }
            public string locationId { get; set; }
            public string newName { get; set; }
        }
        [HttpPost, Route("MoveUserToLocation")]
        public void MoveUserToLocation([FromBody]MoveUserToLocationArgs body)
        {
            _service.MoveUserToLocation(body.loginName, body.organizationId, body.locationId, body.newName);
        }

        // POST api/Organizations/CreateUser
        [FromBody]
        public class CreateUserArgs
        {
            public string organizationId { get; set; }
            public string loginName { get; set; }
            public string displayName { get; set; }
            public string upn { get; set; }
            public string password { get; set; }
            public bool enabled;
        }
        [HttpPost, Route("CreateUser")]
        public int CreateUser([FromBody]CreateUserArgs body)
        {
            return _service.CreateUser(body.organizationId, body.loginName, body.displayName, body.upn, body.password, body.enabled);
        }

        // POST api/Organizations/AddProxyAddresses
        [FromBody]
        public class AddProxyAddressesArgs
        {
            public string organizationId { get; set; }
            public string accountName { get; set; }
            public string primaryEmail { get; set; }
            public string[] alternativeEmails { get; set; }
        }
        [HttpPost, Route("AddProxyAddresses")]
        public void AddProxyAddresses([FromBody]AddProxyAddressesArgs body)
        {
            _service.AddProxyAddresses(body.organizationId, body.accountName, body.primaryEmail, body.alternativeEmails);
        }

        // GET api/Organizations/EnableUser/{loginName}/{organizationId}
        [HttpGet, Route("EnableUser/{loginName}/{organizationId}")]
        public void EnableUser(string loginName, string organizationId)
        {
            _service.EnableUser(loginName, organizationId);
        }

        // GET api/Organizations/DisableUser/{loginName}/{organizationId}
        [HttpGet, Route("DisableUser/{loginName}/{organizationId}")]
        public void DisableUser(string loginName, string organizationId)
        {
            _service.DisableUser(loginName, organizationId);
        }

        // DELETE api/Organizations/DeleteUser/{loginName}/{organizationId}
        [HttpDelete, Route("DeleteUser/{loginName}/{organizationId}")]
        public void DeleteUser(string loginName, string organizationId)
        {
            _service.DeleteUser(loginName, organizationId);
        }

        // GET api/Organizations/GetUserGeneralSettings/{loginName}/{organizationId}
        [HttpGet, Route("GetUserGeneralSettings/{loginName}/{organizationId}")]
        public OrganizationUser GetUserGeneralSettings(string loginName, string organizationId)
        {
            return _service.GetUserGeneralSettings(loginName, organizationId);
        }

        // POST api/Organizations/GetUsersGeneralSettings
        [FromBody]
        public class GetUsersGeneralSettingsArgs
        {
            public string[] loginNames { get; set; }
            public string organizationId { get; set; }
        }
        [HttpPost, Route("GetUsersGeneralSettings")]
        public OrganizationUser[] GetUsersGeneralSettings([FromBody]GetUsersGeneralSettingsArgs body)
        {
            return _service.GetUsersGeneralSettings(body.loginNames, body.organizationId);
        }

        // POST api/Organizations/CreateSecurityGroup/{organizationId}/{groupName}
        [HttpPost, Route("CreateSecurityGroup/{organizationId}/{groupName}")]
        public int CreateSecurityGroup(string organizationId, string groupName)
        {
            return _service.CreateSecurityGroup(organizationId, groupName);
        }

        // GET api/Organizations/GetSecurityGroupGeneralSettings/{groupName}/{organizationId}/{notesOnly}
        [HttpGet, Route("GetSecurityGroupGeneralSettings/{groupName}/{organizationId}/{notesOnly}")]
        public OrganizationSecurityGroup GetSecurityGroupGeneralSettings(string groupName, string organizationId, bool notesOnly)
        {
            return _service.GetSecurityGroupGeneralSettings(groupName, organizationId, notesOnly);
        }

        // GET api/Organizations/GetSecurityGroupsByMember/{accountName}/{orgDistinguishedName}
        [HttpGet, Route("GetSecurityGroupsByMember/{accountName}/{orgDistinguishedName}")]
        public string[] GetSecurityGroupsByMember(string accountName, string orgDistinguishedName)
        {
            return _service.GetSecurityGroupsByMember(accountName, orgDistinguishedName);
        }

        // POST api/Organizations/ValidateCredentials
        [FromBody]
        public class ValidateCredentialsArgs
        {
            public string login { get; set; }
            public string password { get; set; }
            public string orgDistinguishedName { get; set; }
        }
        [HttpPost, Route("ValidateCredentials")]
        public bool ValidateCredentials([FromBody]ValidateCredentialsArgs body)
        {
            return _service.ValidateCredentials(body.login, body.password, body.orgDistinguishedName);
        }

        // DELETE api/Organizations/DeleteSecurityGroup/{groupName}/{organizationId}
        [HttpDelete, Route("DeleteSecurityGroup/{groupName}/{organizationId}")]
        public void DeleteSecurityGroup(string groupName, string organizationId)
        {
            _service.DeleteSecurityGroup(groupName, organizationId);
        }

        // POST api/Organizations/SetSecurityGroupGeneralSettings
        [FromBody]
        public class SetSecurityGroupGeneralSettingsArgs
        {
            public string organizationId { get; set; }
            public string groupName { get; set; }
            public string[] memberAccounts { get; set; }
            public string notes { get; set; }
        }
        [HttpPost, Route("SetSecurityGroupGeneralSettings")]
        public void SetSecurityGroupGeneralSettings([FromBody]SetSecurityGroupGeneralSettingsArgs body)
        {
            _service.SetSecurityGroupGeneralSettings(body.organizationId, body.groupName, body.memberAccounts, body.notes);
        }

        // POST api/Organizations/AddObjectToSecurityGroup/{organizationId}/{accountName}/{groupName}
        [HttpPost, Route("AddObjectToSecurityGroup/{organizationId}/{accountName}/{groupName}")]
        public void AddObjectToSecurityGroup(string organizationId, string accountName, string groupName)
        {
            _service.AddObjectToSecurityGroup(organizationId, accountName, groupName);
        }

        // DELETE api/Organizations/DeleteObjectFromSecurityGroup/{organizationId}/{accountName}/{groupName}
        [HttpDelete, Route("DeleteObjectFromSecurityGroup/{organizationId}/{accountName}/{groupName}")]
        public void DeleteObjectFromSecurityGroup(string organizationId, string accountName, string groupName)
        {
            _service.DeleteObjectFromSecurityGroup(organizationId, accountName, groupName);
        }

        // POST api/Organizations/SetUserGeneralSettings
        [FromBody]
        public class SetUserGeneralSettingsArgs
        {
            public string organizationId { get; set; }
            public string accountName { get; set; }
            public string displayName { get; set; }
            public string password { get; set; }
            public bool hideFromAddressBook;
            public bool disabled;
            public bool locked;

            public string firstName { get; set; }
            public string initials { get; set; }
            public string lastName { get; set; }
            public string address { get; set; }
            public string city { get; set; }
            public string state { get; set; }
            public string zip { get; set; }
            public string country { get; set; }
            public string jobTitle { get; set; }
            public string company { get; set; }
            public string department { get; set; }
            public string office { get; set; }
            public string managerAccountName { get; set; }
            public string businessPhone { get; set; }
            public string fax { get; set; }
            public string homePhone { get; set; }
            public string mobilePhone { get; set; }
            public string pager { get; set; }
            public string webPage { get; set; }
            public string notes { get; set; }
            public string externalEmail { get; set; }
            public bool userMustChangePassword;
            public bool passwordNeverExpires;
        }
        [HttpPost, Route("SetUserGeneralSettings")]
        public void SetUserGeneralSettings([FromBody]SetUserGeneralSettingsArgs body)
        {
            _service.SetUserGeneralSettings(body.organizationId, body.accountName, body.displayName, body.password,
                    body.hideFromAddressBook, body.disabled, body.locked,
                    body.firstName, body.initials, body.lastName, body.address, body.city, body.state, body.zip, body.country, body.jobTitle,
                    body.company, body.department, body.office, body.managerAccountName,
                    body.businessPhone, body.fax, body.homePhone, body.mobilePhone, body.pager, body.webPage, body.notes, body.externalEmail,
                    body.userMustChangePassword, body.passwordNeverExpires);
        }

        // PATCH api/Organizations/SetUserPasswordNeverExpires/{organizationId}/{accountName}/{passwordNeverExpires}
        [HttpPatch, Route("SetUserPasswordNeverExpires/{organizationId}/{accountName}/{passwordNeverExpires}")]
        public void SetUserPasswordNeverExpires(string organizationId, string accountName, bool passwordNeverExpires)
        {
            _service.SetUserPasswordNeverExpires(organizationId, accountName, passwordNeverExpires);
        }

        // POST api/Organizations/SetUserGeneralSettingsNameOnly
        [FromBody]
        public class SetUserGeneralSettingsNameOnlyArgs
        {
            public string organizationId { get; set; }
            public string accountName { get; set; }
            public string firstName { get; set; }
            public string lastName { get; set; }
        }
        [HttpPost, Route("SetUserGeneralSettingsNameOnly")]
        public void SetUserGeneralSettingsNameOnly([FromBody]SetUserGeneralSettingsNameOnlyArgs body)
        {
            _service.SetUserGeneralSettingsNameOnly(body.organizationId, body.accountName, body.firstName, body.lastName);
        }

        // POST api/Organizations/SetUserGeneralSettingsOfficeOnly
        [FromBody]
        public class SetUserGeneralSettingsOfficeOnlyArgs
        {
            public string organizationId { get; set; }
            public string accountName { get; set; }
            public string office { get; set; }
        }
        [HttpPost, Route("SetUserGeneralSettingsOfficeOnly")]
        public void SetUserGeneralSettingsOfficeOnly([FromBody]SetUserGeneralSettingsOfficeOnlyArgs body)
        {
            _service.SetUserGeneralSettingsOfficeOnly(body.organizationId, body.accountName, body.office);
        }

        // POST api/Organizations/SetUserAzureAttributesSettings
        [FromBody]
        public class SetUserAzureAttributesSettingsArgs
        {
            public string organizationId { get; set; }
            public string accountName { get; set; }
            public string displayName { get; set; }
            public string firstName { get; set; }
            public string lastName { get; set; }
            public string address { get; set; }
            public string city { get; set; }
            public string state { get; set; }
            public string zip { get; set; }
            public string country { get; set; }
            public string jobTitle { get; set; }
            public string department { get; set; }
            public string office { get; set; }
            public string managerAccountName { get; set; }
            public string businessPhone { get; set; }
            public string fax { get; set; }
            public string mobilePhone { get; set; }
        }
        [HttpPost, Route("SetUserAzureAttributesSettings")]
        public ResultObject SetUserAzureAttributesSettings([FromBody]SetUserAzureAttributesSettingsArgs body)
        {
            return _service.SetUserAzureAttributesSettings(body.organizationId, body.accountName, body.displayName,
                    body.firstName, body.lastName, body.address, body.city, body.state, body.zip, body.country, body.jobTitle,
                    body.department, body.office, body.managerAccountName,
                    body.businessPhone, body.fax, body.mobilePhone);
        }

        // POST api/Organizations/SetUserPassword
        [FromBody]
        public class SetUserPasswordArgs
        {
            public string organizationId { get; set; }
            public string accountName { get; set; }
            public string password { get; set; }
        }
        [HttpPost, Route("SetUserPassword")]
        public void SetUserPassword([FromBody]SetUserPasswordArgs body)
        {
            _service.SetUserPassword(body.organizationId, body.accountName, body.password);
        }

        // PATCH api/Organizations/SetUserPrincipalName/{organizationId}/{accountName}/{userPrincipalName}
        [HttpPatch, Route("SetUserPrincipalName/{organizationId}/{accountName}/{userPrincipalName}")]
        public void SetUserPrincipalName(string organizationId, string accountName, string userPrincipalName)
        {
            _service.SetUserPrincipalName(organizationId, accountName, userPrincipalName);
        }

        //POST api/Organizations/DeleteOrganizationDomain
        [FromBody]
        public class DeleteOrganizationDomainArgs
        {
            public string organizationDistinguishedName { get; set; }
            public string domain { get; set; }
        }
        [HttpPost, Route("DeleteOrganizationDomain")]
        public void DeleteOrganizationDomain([FromBody] DeleteOrganizationDomainArgs body)
        {
            _service.DeleteOrganizationDomain(body.organizationDistinguishedName, body.domain);
        }

        // POST api/Organizations/CreateOrganizationDomain
        [FromBody]
        public class CreateOrganizationDomainArgs
        {
            public string organizationDistinguishedName { get; set; }
            public string domain { get; set; }
        }
        [HttpPost, Route("CreateOrganizationDomain")]
        public void CreateOrganizationDomain([FromBody] CreateOrganizationDomainArgs body)
        {
            _service.CreateOrganizationDomain(body.organizationDistinguishedName, body.domain);
        }

        // GET api/Organizations/GetPasswordPolicy
        [HttpGet, Route("GetPasswordPolicy")]
        public TalleRex.Providers.ResultObjects.PasswordPolicyResult GetPasswordPolicy()
        {
            return _service.GetPasswordPolicy();
        }

        // GET api/Organizations/GetSamAccountNameByUserPrincipalName/{organizationId}/{userPrincipalName}
        [HttpGet, Route("GetSamAccountNameByUserPrincipalName/{organizationId}/{userPrincipalName}")]
        public string GetSamAccountNameByUserPrincipalName(string organizationId, string userPrincipalName)
        {
            return _service.GetSamAccountNameByUserPrincipalName(organizationId, userPrincipalName);
        }

        // GET api/Organizations/DoesSamAccountNameExist/{accountName}
        [HttpGet, Route("DoesSamAccountNameExist/{accountName}")]
        public bool DoesSamAccountNameExist(string accountName)
        {
            return _service.DoesSamAccountNameExist(accountName);
        }

        // POST api/Organizations/DoesSamAccountNameExistNotKnown
        [FromBody]
        public class DoesSamAccountNameExistNotKnownArgs
        {
            public string accountName { get; set; }
            public string knownObject { get; set; }
        }
        [HttpPost, Route("DoesSamAccountNameExistNotKnown")]
        public bool DoesSamAccountNameExistNotKnown([FromBody]DoesSamAccountNameExistNotKnownArgs body)
        {
            return _service.DoesSamAccountNameExistNotKnown(body.accountName, body.knownObject);
        }

        // GET api/Organizations/DoesSamAccountNameExistInOrg/{accountName}/{orgDistinguishedName}
        [HttpGet, Route("DoesSamAccountNameExistInOrg/{accountName}/{orgDistinguishedName}")]
        public bool DoesSamAccountNameExistInOrg(string accountName, string orgDistinguishedName)
        {
            return _service.DoesSamAccountNameExistInOrg(accountName, orgDistinguishedName);
        }

        // GET api/Organizations/GetDriveMaps/{organizationId}
        [HttpGet, Route("GetDriveMaps/{organizationId}")]
        public MappedDrive[] GetDriveMaps(string organizationId)
        {
            return _service.GetDriveMaps(organizationId);
        }

        // POST api/Organizations/CreateMappedDrive
        [FromBody]
        public class CreateMappedDriveArgs
        {
            public string organizationId { get; set; }
            public string drive { get; set; }
            public string labelAs { get; set; }
            public string path { get; set; }
        }
        [HttpPost, Route("CreateMappedDrive")]
        public int CreateMappedDrive([FromBody]CreateMappedDriveArgs body)
        {
            return _service.CreateMappedDrive(body.organizationId, body.drive, body.labelAs, body.path);
        }

        // POST api/Organizations/DeleteMappedDrive
        [FromBody]
        public class DeleteMappedDriveArgs
        {
            public string organizationId { get; set; }
            public string drive { get; set; }
        }
        [HttpPost, Route("DeleteMappedDrive")]
        public void DeleteMappedDrive([FromBody]DeleteMappedDriveArgs body)
        {
            _service.DeleteMappedDrive(body.organizationId, body.drive);
        }

        // POST api/Organizations/DeleteMappedDriveByPath
        [FromBody]
        public class DeleteMappedDriveByPathArgs
        {
            public string organizationId { get; set; }
            public string path { get; set; }
        }
        [HttpPost, Route("DeleteMappedDriveByPath")]
        public void DeleteMappedDriveByPath([FromBody]DeleteMappedDriveByPathArgs body)
        {
            _service.DeleteMappedDriveByPath(body.organizationId, body.path);
        }

        // DELETE api/Organizations/DeleteMappedDrivesGPO/{organizationId}
        [HttpDelete, Route("DeleteMappedDrivesGPO/{organizationId}")]
        public void DeleteMappedDrivesGPO(string organizationId)
        {
            _service.DeleteMappedDrivesGPO(organizationId);
        }

        // POST api/Organizations/SetDriveMapsTargetingFilter
        [FromBody]
        public class SetDriveMapsTargetingFilterArgs
        {
            public string organizationId { get; set; }
            public ExchangeAccount[] accounts { get; set; }
            public string folderName { get; set; }
        }
        [HttpPost, Route("SetDriveMapsTargetingFilter")]
        public void SetDriveMapsTargetingFilter([FromBody]SetDriveMapsTargetingFilterArgs body)
        {
            _service.SetDriveMapsTargetingFilter(body.organizationId, body.accounts, body.folderName);
        }

        // POST api/Organizations/ChangeDriveMapFolderPath
        [FromBody]
        public class ChangeDriveMapFolderPathArgs
        {
            public string organizationId { get; set; }
            public string oldFolder { get; set; }
            public string newFolder { get; set; }
        }
        [HttpPost, Route("ChangeDriveMapFolderPath")]
        public void ChangeDriveMapFolderPath([FromBody]ChangeDriveMapFolderPathArgs body)
        {
            _service.ChangeDriveMapFolderPath(body.organizationId, body.oldFolder, body.newFolder);
        }

        // GET api/Organizations/GetOrganizationUsersWithExpiredPassword/{organizationId}/{daysBeforeExpiration}/{defaultMaxDays}
        [HttpGet, Route("GetOrganizationUsersWithExpiredPassword/{organizationId}/{daysBeforeExpiration}/{defaultMaxDays}")]
        public List<OrganizationUser> GetOrganizationUsersWithExpiredPassword(string organizationId, int daysBeforeExpiration, int defaultMaxDays)
        {
            return _service.GetOrganizationUsersWithExpiredPassword(organizationId, daysBeforeExpiration, defaultMaxDays);
        }

        // POST api/Organizations/GetOrganizationUsersPasswordNeverExpires
        [HttpPost, Route("GetOrganizationUsersPasswordNeverExpires")]
        public OrganizationUser[] GetOrganizationUsersPasswordNeverExpires([FromBody]UserWithOrganizationId[] loginNamesByOrganizations)
        {
            return _service.GetOrganizationUsersPasswordNeverExpires(loginNamesByOrganizations);
        }

        // POST api/Organizations/ApplyPasswordSettings
        [FromBody]
        public class ApplyPasswordSettingsArgs
        {
            public string organizationId { get; set; }
            public OrganizationPasswordSettings passwordSettings;
        }
        [HttpPost, Route("ApplyPasswordSettings")]
        public void ApplyPasswordSettings([FromBody]ApplyPasswordSettingsArgs body)
        {
            _service.ApplyPasswordSettings(body.organizationId, body.passwordSettings);
        }

        // POST api/Organizations/CheckPhoneNumberIsInUse
        [FromBody]
        public class CheckPhoneNumberIsInUseArgs
        {
            public string phoneNumber { get; set; }
            [OptionalField]
            public string userSamAccountName;
        }
        [HttpPost, Route("CheckPhoneNumberIsInUse")]
        public bool CheckPhoneNumberIsInUse([FromBody]CheckPhoneNumberIsInUseArgs body)
        {
            return _service.CheckPhoneNumberIsInUse(body.phoneNumber, body.userSamAccountName);
        }

        // GET api/Organizations/GetOrganizationUserWithExtraData/{loginName}/{organizationId}
        [HttpGet, Route("GetOrganizationUserWithExtraData/{loginName}/{organizationId}")]
        public OrganizationUser GetOrganizationUserWithExtraData(string loginName, string organizationId)
        {
            return _service.GetOrganizationUserWithExtraData(loginName, organizationId);
        }

        // GET api/Organizations/GetOrganizationUsersWhenChanged/{orgDistinguishedName}
        [HttpGet, Route("GetOrganizationUsersWhenChanged/{orgDistinguishedName}")]
        public OrganizationUserWhenChanged[] GetOrganizationUsersWhenChanged(string orgDistinguishedName)
        {
            return _service.GetOrganizationUsersWhenChanged(orgDistinguishedName);
        }

        // POST api/Organizations/GetOrganizationUsersWithExtraData
        [HttpPost, Route("GetOrganizationUsersWithExtraData")]
        public OrganizationUser[] GetOrganizationUsersWithExtraData([FromBody]UserWithOrganizationId[] loginNamesByOrganizations)
        {
            return _service.GetOrganizationUsersWithExtraData(loginNamesByOrganizations);
        }

        // GET api/Organizations/GetOrganizationUserLastLogons/{organizationId}
        [HttpGet, Route("GetOrganizationUserLastLogons/{organizationId}")]
        public List<UserWithLastLogonDate> GetOrganizationUserLastLogons(string organizationId)
        {
            return _service.GetOrganizationUserLastLogons(organizationId);
        }

        // POST api/Organizations/FindOrgEntriesForImport
        [FromBody]
        public class FindOrgEntriesForImportArgs
        {
            public string organizationId { get; set; }
            public string locationId { get; set; }
            public string[] excludeNames { get; set; }
        }
        [HttpPost, Route("FindOrgEntriesForImport")]
        public List<DirectoryEntryForImport> FindOrgEntriesForImport([FromBody]FindOrgEntriesForImportArgs body)
        {
            return _service.FindOrgEntriesForImport(body.organizationId, body.locationId, body.excludeNames);
        }

        // POST api/Organizations/FindAllEntriesForImport
        [FromBody]
        public class FindAllEntriesForImportArgs
        {
            public string organizationId { get; set; }
            public string[] excludeNames { get; set; }
        }
        [HttpPost, Route("FindAllEntriesForImport")]
        public List<DirectoryEntryForImport> FindAllEntriesForImport([FromBody]FindAllEntriesForImportArgs body)
        {
            return _service.FindAllEntriesForImport(body.organizationId, body.excludeNames);
        }

        // GET api/Organizations/GetAdAclIssues
        [HttpGet, Route("GetAdAclIssues")]
        public AclTestResult[] GetAdAclIssues()
        {
            return _service.GetAdAclIssues();
        }

        // POST api/Organizations/FixAdAclIssue
        [HttpPost, Route("FixAdAclIssue")]
        public void FixAdAclIssue([FromBody]string ouPath)
        {
            _service.FixAdAclIssue(ouPath);
        }

        // POST api/Organizations/GetAclIssues
        [FromBody]
        public class GetAclIssuesArgs
        {
            public string organizationId { get; set; }
            public string[] rdsCollections { get; set; }
        }
        [HttpPost, Route("GetAclIssues")]
        public AclTestResult GetAclIssues([FromBody]GetAclIssuesArgs body)
        {
            return _service.GetAclIssues(body.organizationId, body.rdsCollections);
        }

        // POST api/Organizations/FixAclIssues
        [FromBody]
        public class FixAclIssuesArgs
        {
            public string organizationId { get; set; }
            public string[] rdsCollections { get; set; }
        }
        [HttpPost, Route("FixAclIssues")]
        public void FixAclIssues([FromBody]FixAclIssuesArgs body)
        {
            _service.FixAclIssues(body.organizationId, body.rdsCollections);
        }
    }
}
