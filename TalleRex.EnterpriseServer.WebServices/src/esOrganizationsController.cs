using System;
using System.Collections.Generic;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Web;
using TalleRex.Core;
using TalleRex.Core.Web;
using TalleRex.Providers.Common;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.Providers.OS;
using TalleRex.EnterpriseServer.Base.Scheduling.Models;
using TalleRex.Providers.HostedSolution.ACL;
using System.Web.Http;

namespace TalleRex.EnterpriseServer.WebServices
{
	[ToolboxItem(false)]
	[GeneratedCode("TalleRex", "2.0.0.2586")]
	[DebuggerStepThrough]
	[DesignerCategory("")]
	[RoutePrefix("esOrganizations")]
    [SecurityPolicy("ServerPolicy")]
	public class esOrganizationsController : ApiController
	{
		private esOrganizations _service = new esOrganizations();

		#region Mailboxes

		[Route("GetMailboxEmailAddresses/{itemId}/{accountId}")]
		[HttpGet]
		public ExchangeEmailAddress[] GetMailboxEmailAddresses(int itemId, int accountId)
		{
			return _service.GetMailboxEmailAddresses(itemId, accountId);
		}

		[Route("AddMailboxEmailAddress/{itemId}/{accountId}")]
		[HttpPost]
		[MethodAccess("SpaceExchangeServer", "users", RoleAccessType.Allow)]
		public int AddMailboxEmailAddress(int itemId, int accountId, [FromBody] string emailAddress)
		{
			return _service.AddMailboxEmailAddress(itemId, accountId, emailAddress);
		}

		[Route("SetMailboxPrimaryEmailAddress/{itemId}/{accountId}")]
		[HttpPatch]
		[MethodAccess("SpaceExchangeServer", "users", RoleAccessType.Allow)]
		public int SetMailboxPrimaryEmailAddress(int itemId, int accountId, [FromBody] string emailAddress)
		{
			return _service.SetMailboxPrimaryEmailAddress(itemId, accountId, emailAddress);
		}

		[Route("DeleteMailboxEmailAddresses/{itemId}/{accountId}")]
		[MethodAccess("SpaceExchangeServer", "users", RoleAccessType.Allow)]
		[HttpDelete]
		public int DeleteMailboxEmailAddresses(int itemId, int accountId, [FromBody] string[] emailAddresses)
		{
			return _service.DeleteMailboxEmailAddresses(itemId, accountId, emailAddresses);
		}

		#endregion Mailboxes

		#region Security Groups

		[Route("CreateSecurityGroup/{itemId}/{displayName}")]
		[HttpPost]
		[MethodAccess("SpaceExchangeServer", "secur_groups", RoleAccessType.Allow | RoleAccessType.Create | RoleAccessType.Own)]
		public int CreateSecurityGroup(int itemId, string displayName)
		{
			return _service.CreateSecurityGroup(itemId, displayName);
		}

		[Route("GetSecurityGroupGeneralSettings/{itemId}/{accountId}")]
		[HttpGet]
		[MethodAccess("SpaceExchangeServer", "secur_groups", RoleAccessType.View)]
		public Providers.HostedSolution.OrganizationSecurityGroup GetSecurityGroupGeneralSettings(int itemId, int accountId)
		{
			return _service.GetSecurityGroupGeneralSettings(itemId, accountId);
		}

		[Route("DeleteSecurityGroup/{itemId}/{accountId}")]
		[MethodAccess("SpaceExchangeServer", "secur_groups", RoleAccessType.Allow | RoleAccessType.Own | RoleAccessType.Delete)]
		[HttpDelete]
		public int DeleteSecurityGroup(int itemId, int accountId)
		{
			return _service.DeleteSecurityGroup(itemId, accountId);
		}


		[FromBody]
		public class SetSecurityGroupGeneralSettingsArgs
		{
			public int itemId;
			public int accountId;
			public string displayName { get; set; }
			public string[] memberAccounts { get; set; }
			public string notes { get; set; }
			public int organizationLocationId;
		}
		[Route("SetSecurityGroupGeneralSettings")]
		[HttpPost]
		[MethodAccess("SpaceExchangeServer", "secur_groups", RoleAccessType.Allow)]
		public int SetSecurityGroupGeneralSettings([FromBody] SetSecurityGroupGeneralSettingsArgs body)
		{
			return _service.SetSecurityGroupGeneralSettings(body.itemId, body.accountId, body.displayName, body.memberAccounts, body.notes, body.organizationLocationId);
		}


		[FromBody]
		public class GetOrganizationSecurityGroupsPagedArgs
		{
			public int itemId;
			public int startRow;
			public int maximumRows;
			public int organizationLocationId;
			public string filterColumn { get; set; }
			public string filterValue { get; set; }
			public string sortColumn { get; set; }
		}
		[Route("GetOrganizationSecurityGroupsPaged")]
		[HttpPost]
		public Providers.HostedSolution.ExchangeAccountsPaged GetOrganizationSecurityGroupsPaged([FromBody] GetOrganizationSecurityGroupsPagedArgs body)
		{
			return _service.GetOrganizationSecurityGroupsPaged(body.itemId, body.filterColumn, body.filterValue, body.sortColumn, body.startRow, body.maximumRows, body.organizationLocationId);
		}

		[Route("AddObjectToSecurityGroup/{itemId}/{accountId}/{groupName}")]
		[HttpPost]
		public int AddObjectToSecurityGroup(int itemId, int accountId, string groupName)
		{
			return _service.AddObjectToSecurityGroup(itemId, accountId, groupName);
		}

		[Route("DeleteObjectFromSecurityGroup/{itemId}/{accountId}/{groupName}")]
		[HttpDelete]
		public int DeleteObjectFromSecurityGroup(int itemId, int accountId, string groupName)
		{
			return _service.DeleteObjectFromSecurityGroup(itemId, accountId, groupName);
		}

		[Route("GetSecurityGroupsByMember/{itemId}/{accountId}")]
		[HttpGet]
		public Providers.HostedSolution.ExchangeAccount[] GetSecurityGroupsByMember(int itemId, int accountId)
		{
			return _service.GetSecurityGroupsByMember(itemId, accountId);
		}
		#endregion

		#region login

		[FromBody]
		public class ValidateCredentialsUnsafeArgs
		{
			public string login { get; set; }
			public string password { get; set; }
		}
		[Route("ValidateCredentialsUnsafe")]
		[HttpPost]
		public bool ValidateCredentialsUnsafe([FromBody] ValidateCredentialsUnsafeArgs body)
		{
			return _service.ValidateCredentialsUnsafe(body.login, body.password);
		}

		[Route("GetTwoFactorRequiredByLogin")]
		[HttpPost]
		public bool GetTwoFactorRequiredByLogin([FromBody] string login)
		{
			return _service.GetTwoFactorRequiredByLogin(login);
		}

		[Route("GetTwoFactorRequired")]
		[HttpGet]
		public bool GetTwoFactorRequired()
		{
			return _service.GetTwoFactorRequired();
		}

		[Route("IsExternalLoginMfaEnabled/{accountId}")]
		[HttpGet]
		public bool IsExternalLoginMfaEnabled(int accountId)
		{
			return _service.IsExternalLoginMfaEnabled(accountId);
		}

		[Route("GetTwoFactorRequiredDefault")]
		[HttpGet]
		public string GetTwoFactorRequiredDefault()
		{
			return _service.GetTwoFactorRequiredDefault();
		}

		[FromBody]
		public class SendTwoFactorCodeArgs
		{
			public string login { get; set; }
			public string code { get; set; }
		}
		[Route("SendTwoFactorCode")]
		[HttpPost]
		public void SendTwoFactorCode([FromBody] SendTwoFactorCodeArgs body)
		{
			_service.SendTwoFactorCode(body.login, body.code);
		}

		[FromBody]
		public class ValidateCredentialsArgs
		{
			public string login { get; set; }
			public string password { get; set; }
		}
		[Route("ValidateCredentials")]
		[HttpPost]
		public bool ValidateCredentials([FromBody] ValidateCredentialsArgs body)
		{
			return _service.ValidateCredentials(body.login, body.password);
		}

		[Route("GetOrganizationDomainByDomain")]
		[HttpPost]
		public Providers.HostedSolution.OrganizationDomainName GetOrganizationDomainByDomain([FromBody] string login)
		{
			return _service.GetOrganizationDomainByDomain(login);
		}
		#endregion


		#region Mailboxes
		[FromBody]
		public class SearchOrganizationAccountsArgs
		{
			public int itemId;
			public bool includeOnlySecurityGroups;
			public string filterColumn { get; set; }
			public string filterValue { get; set; }
			public string sortColumn { get; set; }
		}
		[Route("SearchOrganizationAccounts")]
		[HttpPost]
		public List<Providers.HostedSolution.ExchangeAccount> SearchOrganizationAccounts([FromBody] SearchOrganizationAccountsArgs body)
		{
			return _service.SearchOrganizationAccounts(body.itemId, body.filterColumn, body.filterValue, body.sortColumn, body.includeOnlySecurityGroups);
		}

		[FromBody]
		public class SearchOrganizationAccountsWithFoldersPermissionsArgs
		{
			public int itemId;
			public bool includeOnlySecurityGroups;
			public string filterColumn { get; set; }
			public string filterValue { get; set; }
			public string sortColumn { get; set; }
		}
		[Route("SearchOrganizationAccountsWithFoldersPermissions")]
		[HttpPost]
		public List<Providers.HostedSolution.ExchangeAccount> SearchOrganizationAccountsWithFoldersPermissions([FromBody] SearchOrganizationAccountsWithFoldersPermissionsArgs body)
		{
			return _service.SearchOrganizationAccountsWithFoldersPermissions(body.itemId, body.filterColumn, body.filterValue, body.sortColumn, body.includeOnlySecurityGroups);
		}

		#endregion

		#region Security Groups

		[Route("GenerateSecurityGroupReport/{itemId}")]
		[HttpGet]
		public string GenerateSecurityGroupReport(int itemId)
		{
			return _service.GenerateSecurityGroupReport(itemId);
		}

		[Route("GetAdditionalGroups/{userId}")]
		[HttpGet]
		public List<Base.HostedSolution.AdditionalGroup> GetAdditionalGroups(int userId)
		{
			return _service.GetAdditionalGroups(userId);
		}

		[Route("UpdateAdditionalGroup/{groupId}/{groupName}")]
		[HttpPatch]
		public void UpdateAdditionalGroup(int groupId, string groupName)
		{
			_service.UpdateAdditionalGroup(groupId, groupName);
		}

		[Route("DeleteAdditionalGroup/{groupId}")]
		[HttpDelete]
		public void DeleteAdditionalGroup(int groupId)
		{
			_service.DeleteAdditionalGroup(groupId);
		}

		[Route("AddAdditionalGroup/{userId}/{groupName}")]
		[HttpPost]
		public int AddAdditionalGroup(int userId, string groupName)
		{
			return _service.AddAdditionalGroup(userId, groupName);
		}
		#endregion


		[Route("GetSupportServiceLevels")]
		[HttpGet]
		public Base.HostedSolution.ServiceLevel[] GetSupportServiceLevels()
		{
			return _service.GetSupportServiceLevels();
		}

		[FromBody]
		public class UpdateSupportServiceLevelArgs
		{
			public int levelID;
			public string levelName { get; set; }
			public string levelDescription { get; set; }
			public string color { get; set; }
		}
		[Route("UpdateSupportServiceLevel")]
		[HttpPost]
		public void UpdateSupportServiceLevel([FromBody] UpdateSupportServiceLevelArgs body)
		{
			_service.UpdateSupportServiceLevel(body.levelID, body.levelName, body.levelDescription, body.color);
		}

		[Route("DeleteSupportServiceLevel/{levelId}")]
		[HttpDelete]
		public ResultObject DeleteSupportServiceLevel(int levelId)
		{
			return _service.DeleteSupportServiceLevel(levelId);
		}

		
		[FromBody]
		public class AddSupportServiceLevelArgs
		{
			public string levelName { get; set; }
			public string levelDescription { get; set; }
			public string color { get; set; }
		}
		[Route("AddSupportServiceLevel")]
		[HttpPost]
		public int AddSupportServiceLevel([FromBody] AddSupportServiceLevelArgs body)
		{
			return _service.AddSupportServiceLevel(body.levelName, body.levelDescription, body.color);
		}

		[Route("GetSupportServiceLevel/{levelID}")]
		[HttpGet]
		public Base.HostedSolution.ServiceLevel GetSupportServiceLevel(int levelID)
		{
			return _service.GetSupportServiceLevel(levelID);
		}

		[Route("CheckIsServiceLevelRequired/{itemId}")]
		[HttpGet]
		public bool CheckIsServiceLevelRequired(int itemId)
		{
			return _service.CheckIsServiceLevelRequired(itemId);
		}

		[Route("AddOrganizationLocation/{itemId}")]
		[HttpPost]
		[MethodAccess("SpaceExchangeServer", "locations", RoleAccessType.Allow | RoleAccessType.Create | RoleAccessType.Own)]
		public int AddOrganizationLocation(int itemId, [FromBody] Providers.HostedSolution.OrganizationLocation location)
		{
			return _service.AddOrganizationLocation(itemId, location);
		}

		[Route("UpdateOrganizationLocation/{itemId}")]
		[HttpPatch]
		[MethodAccess("SpaceExchangeServer", "locations", RoleAccessType.Allow)]
		public int UpdateOrganizationLocation(int itemId, [FromBody] Providers.HostedSolution.OrganizationLocation location)
		{
			return _service.UpdateOrganizationLocation(itemId, location);
		}

		[Route("DeleteOrganizationLocation/{itemId}/{id}")]
		[HttpDelete]
		[MethodAccess("SpaceExchangeServer", "locations", RoleAccessType.Allow | RoleAccessType.Own | RoleAccessType.Delete)]
		public int DeleteOrganizationLocation(int itemId, int id)
		{
			return _service.DeleteOrganizationLocation(itemId, id);
		}

		[Route("GetOrganizationLocation/{itemId}/{id}")]
		[HttpGet]
		public Providers.HostedSolution.OrganizationLocation GetOrganizationLocation(int itemId, int id)
		{
			return _service.GetOrganizationLocation(itemId, id);
		}

		[Route("GetOrganizationLocationFast/{id}")]
		[HttpGet]
		public Providers.HostedSolution.OrganizationLocation GetOrganizationLocationFast(int id)
		{
			return _service.GetOrganizationLocationFast(id);
		}

		[Route("GetDefaultLocationByUserId/{userid}")]
		[HttpGet]
		public Providers.HostedSolution.OrganizationLocation GetDefaultLocationByUserId(int userid)
		{
			return _service.GetDefaultLocationByUserId(userid);
		}

		[Route("GetOrganizationLocations/{itemId}")]
		[HttpGet]
		public List<Providers.HostedSolution.OrganizationLocation> GetOrganizationLocations(int itemId)
		{
			return _service.GetOrganizationLocations(itemId);
		}

		[Route("GetOrganizationLocationsFromDb/{itemId}/{withDefault?}")]
		[HttpGet]
		public List<Providers.HostedSolution.OrganizationLocation> GetOrganizationLocationsFromDb(int itemId, bool withDefault = true)
		{
			return _service.GetOrganizationLocationsFromDb(itemId, withDefault);
		}

		[Route("GetOrganizationEmailSignatures/{itemId}")]
		[HttpGet]
		public List<Providers.HostedSolution.EmailSignature> GetOrganizationEmailSignatures(int itemId)
		{
			return _service.GetOrganizationEmailSignatures(itemId);
		}

		[Route("GetEmailSignatureById/{id}")]
		[HttpGet]
		public Providers.HostedSolution.EmailSignature GetEmailSignatureById(int id)
		{
			return _service.GetEmailSignatureById(id);
		}

		[Route("AddEmailSignature")]
		[HttpPost]
		public void AddEmailSignature([FromBody] Providers.HostedSolution.EmailSignature signature)
		{
			_service.AddEmailSignature(signature);
		}

		[Route("UpdateEmailSignature")]
		[HttpPatch]
		public void UpdateEmailSignature([FromBody] Providers.HostedSolution.EmailSignature signature)
		{
			_service.UpdateEmailSignature(signature);
		}

		[Route("DeleteEmailSignature/{signatureId}/{itemId}")]
		[HttpDelete]
		public void DeleteEmailSignature(int signatureId, int itemId)
		{
			_service.DeleteEmailSignature(signatureId, itemId);
		}

		[Route("UpdateOrganizationUsersSignatures/{itemId}")]
		[HttpPatch]
		public void UpdateOrganizationUsersSignatures(int itemId)
		{
			_service.UpdateOrganizationUsersSignatures(itemId);
		}

		[Route("UpdateExchangeAccountEmailSignature/{accountId}/{itemId}")]
		[HttpPatch]
		public void UpdateExchangeAccountEmailSignature(int accountId, int itemId)
		{
			_service.UpdateExchangeAccountEmailSignature(accountId, itemId);
		}

		[Route("GetPeerAvailableOrganizationLocations/{peerUserId}")]
		[HttpGet]
		public List<Providers.HostedSolution.OrganizationLocation> GetPeerAvailableOrganizationLocations(int peerUserId)
		{
			return _service.GetPeerAvailableOrganizationLocations(peerUserId);
		}

		[Route("SetExchangeAccountLocationId/{itemId}/{accountId}/{id}")]
		[HttpPatch]
		public int SetExchangeAccountLocationId(int itemId, int accountId, int id)
		{
			return _service.SetExchangeAccountLocationId(itemId, accountId, id);
		}

		[Route("GetExchangeAccountLocationId/{itemId}/{accountId}")]
		[HttpGet]
		public int GetExchangeAccountLocationId(int itemId, int accountId)
		{
			return _service.GetExchangeAccountLocationId(itemId, accountId);
		}

		[Route("GetOrgDirectoryEntriesForImport/{itemId}/{locationId}/{filter}")]
		[HttpGet]
		public Providers.HostedSolution.DirectoryEntryForImport[] GetOrgDirectoryEntriesForImport(int itemId, int locationId, Providers.HostedSolution.DirectoryEntryForImportFilter filter)
		{
			return _service.GetOrgDirectoryEntriesForImport(itemId , locationId , filter);
		}

		[Route("GetAllDirectoryEntriesForImport/{itemId}/{filter}")]
		[HttpGet]
		public Providers.HostedSolution.DirectoryEntryForImport[] GetAllDirectoryEntriesForImport(int itemId, Providers.HostedSolution.DirectoryEntryForImportFilter filter)
		{
			return _service.GetAllDirectoryEntriesForImport(itemId, filter);
		}

		[FromBody]
		public class ImportDirectoryEntriesArgs
		{
			public int itemId;
			public int locationId;
			public int serviceLevelId;
			public List<Providers.HostedSolution.DirectoryEntryForImport> entries { get; set; }
		}
		[Route("ImportDirectoryEntries")]
		[HttpPost]
		[MethodAccess("SpaceExchangeServer", "users", RoleAccessType.Allow)]
		public int ImportDirectoryEntries([FromBody] ImportDirectoryEntriesArgs body)
		{
			return _service.ImportDirectoryEntries(body.itemId, body.entries, body.locationId, body.serviceLevelId);
		}

		#region Archiving

		[Route("GetExchangeAccountArchives/{itemId}/{accountId}")]
		[HttpGet]
		public List<Providers.HostedSolution.ExchangeAccountArchive> GetExchangeAccountArchives(int itemId, int accountId)
		{
			return _service.GetExchangeAccountArchives(itemId, accountId);
		}


		[Route("GetExchangeAccountArchivesById/{accountId}/{archiveId}")]
		[HttpGet]
		public Providers.HostedSolution.ExchangeAccountArchive GetExchangeAccountArchivesById(int accountId, int archiveId)
		{
			return _service.GetExchangeAccountArchivesById(accountId, archiveId);
		}

		[FromBody]
		public class GetOrgsWithArchivingArgs
		{
			public int storageSpaceId;
			public string filter { get; set; }
			public string sort { get; set; }
		}
		[Route("GetOrgsWithArchiving")]
		[HttpPost]
		public List<Base.HostedSolution.ArchiveWizardOrg> GetOrgsWithArchiving([FromBody] GetOrgsWithArchivingArgs body)
		{
			return _service.GetOrgsWithArchiving(body.storageSpaceId, body.filter, body.sort);
		}
		[Route("CreateNewArchiveFolders/{spaceId}")]
		[HttpPost]
		public void CreateNewArchiveFolders(int spaceId, [FromBody] int[] orgIds)
		{
			_service.CreateNewArchiveFolders(spaceId, orgIds);
		}

		[Route("RewriteArchiveFolderPaths/{spaceId}")]
		[HttpPost]
		public void RewriteArchiveFolderPaths(int spaceId, [FromBody] int[] orgIds)
		{
			_service.RewriteArchiveFolderPaths(spaceId, orgIds);
		}
		#endregion
		#region Repairs
		[Route("CheckServiceAclIssues/{serviceId}")]
		[HttpGet]
		[MethodAccess("Servers", RoleAccessType.View)]
		public AclTestResult[] CheckServiceAclIssues(int serviceId)
		{
			return _service.CheckServiceAclIssues(serviceId);
		}
		[Route("FixServiceAclIssue/{serviceId}")]
		[MethodAccess("Servers", RoleAccessType.Allow)]
		[HttpPost]
		public void FixServiceAclIssue(int serviceId,[FromBody] string ouPath)
		{
			_service.FixServiceAclIssue(serviceId, ouPath);
		}
		[Route("CheckAclIssues/{itemId}")]
		[HttpGet]
		[MethodAccess("Servers", RoleAccessType.View)]
		public AclTestResult CheckAclIssues(int itemId)
		{
			return _service.CheckAclIssues(itemId);
		}
		[Route("FixAclIssues/{itemId}")]
		[HttpGet]
		[MethodAccess("Servers", RoleAccessType.Allow)]
		public void FixAclIssues(int itemId)
		{
			_service.FixAclIssues(itemId);
		}
		#endregion
		#region Organizations		
		
		[Route("GetAllOrganizations")]
		[HttpGet]
		public Providers.HostedSolution.Organization[] GetAllOrganizations()
		{
			return _service.GetAllOrganizations();
		}

		[Route("GetAllOrganizationsByUserId/{userId}")]
		[HttpGet]
		public Providers.HostedSolution.Organization[] GetAllOrganizationsByUserId(int userId)
		{
			return _service.GetAllOrganizationsByUserId(userId);
		}

		[Route("SetCreateNewUserTask")]
		[HttpPatch]
		public int SetCreateNewUserTask([FromBody] CreateUserTaskExecuteDataModel data)
		{
			return _service.SetCreateNewUserTask(data);
		}

		[Route("CheckPhoneNumberIsInUse/{itemId}/{userSamAccountName?}")]
		[HttpPost]
		public bool CheckPhoneNumberIsInUse(int itemId, [FromBody] string phoneNumber, [Optional]string userSamAccountName)
		{
			return _service.CheckPhoneNumberIsInUse(itemId, phoneNumber, userSamAccountName);
		}

		[Route("DeletePasswordresetAccessToken/{accessToken}")]
		[HttpDelete]
		public void DeletePasswordresetAccessToken(Guid accessToken)
		{
			_service.DeletePasswordresetAccessToken(accessToken);
		}

		[Route("SetAccessTokenResponse/{accessToken}")]
		[HttpPatch]
		public void SetAccessTokenResponse(Guid accessToken, [FromBody] string response)
		{
			_service.SetAccessTokenResponse(accessToken, response);
		}

		[Route("GetPasswordresetAccessToken/{token}")]
		[HttpGet]
		public Base.HostedSolution.AccessToken GetPasswordresetAccessToken(Guid token)
		{
			return _service.GetPasswordresetAccessToken(token);
		}

		[Route("UpdateOrganizationGeneralSettings/{itemId}")]
		[HttpPatch]
		public void UpdateOrganizationGeneralSettings(int itemId, [FromBody]Providers.HostedSolution.OrganizationGeneralSettings settings)
		{
			_service.UpdateOrganizationGeneralSettings(itemId, settings);
		}

		[Route("GetOrganizationGeneralSettings/{itemId}")]
		[HttpGet]
		public Providers.HostedSolution.OrganizationGeneralSettings GetOrganizationGeneralSettings(int itemId)
		{
			return _service.GetOrganizationGeneralSettings(itemId);
		}

		[Route("UpdateOrganizationO365Settings/{itemId}")]
		[HttpPatch]
		[MethodAccess("SpaceExchangeServer", "organization_settings_o365_settings", RoleAccessType.Allow)]
		public void UpdateOrganizationO365Settings(int itemId, [FromBody]Providers.HostedSolution.OrganizationO365Settings settings)
		{
			_service.UpdateOrganizationO365Settings(itemId, settings);
		}

		[Route("GetOrganizationO365Settings/{itemId}")]
		[HttpGet]
		public Providers.HostedSolution.OrganizationO365Settings GetOrganizationO365Settings(int itemId)
		{
			return _service.GetOrganizationO365Settings(itemId);
		}

		[Route("UpdateOrganizationPasswordSettings/{itemId}")]
		[HttpPatch]
		[MethodAccess("SpaceExchangeServer", "organization_settings_password_settings", RoleAccessType.Allow)]
		public void UpdateOrganizationPasswordSettings(int itemId, [FromBody] Providers.HostedSolution.OrganizationPasswordSettings settings)
		{
			_service.UpdateOrganizationPasswordSettings(itemId, settings);
		}

		[Route("UpdateOrganizationEmailSignatureSettings/{itemId}")]
		[HttpPatch]
		public void UpdateOrganizationEmailSignatureSettings(int itemId, [FromBody] Providers.HostedSolution.EmailSignatureSettings settings)
		{
			_service.UpdateOrganizationEmailSignatureSettings(itemId, settings);
		}

		[Route("GetWebDavSystemSettings")]
		[HttpGet]
		public SystemSettings GetWebDavSystemSettings()
		{
			return _service.GetWebDavSystemSettings();
		}

		[Route("RepairOrganizationsPasswordSettings")]
		[HttpGet]
		public string[] RepairOrganizationsPasswordSettings()
		{
			return _service.RepairOrganizationsPasswordSettings();
		}

		[Route("GetOrganizationPasswordSettings/{itemId}")]
		[HttpGet]
		public Providers.HostedSolution.OrganizationPasswordSettings GetOrganizationPasswordSettings(int itemId)
		{
			return _service.GetOrganizationPasswordSettings(itemId);
		}

		[Route("GetOrganizationEmailSignatureSettings/{itemId}")]
		[HttpGet]
		public Providers.HostedSolution.EmailSignatureSettings GetOrganizationEmailSignatureSettings(int itemId)
		{
			return _service.GetOrganizationEmailSignatureSettings(itemId);
		}


		[Route("CheckOrgIdExists/{orgId}")]
		[HttpGet]
		public bool CheckOrgIdExists(string orgId)
		{
			return _service.CheckOrgIdExists(orgId);
		}

		[FromBody]
		public class CreateOrganizationArgs
		{
			public int packageId;
			public string organizationID { get; set; }
			public string organizationName { get; set; }
			public string domainName { get; set; }
		}
		[Route("CreateOrganization")]
		[HttpPost]
		[MethodAccess("SpaceExchangeServer", "organizations", RoleAccessType.Allow | RoleAccessType.Create | RoleAccessType.Own)]
		public int CreateOrganization([FromBody] CreateOrganizationArgs body)
		{
			return _service.CreateOrganization(body.packageId, body.organizationID, body.organizationName, body.domainName);
		}

		[FromBody]
		public class GetRawOrganizationsPagedArgs
		{
			public int packageId;
			public bool recursive;
			public int startRow;
			public int maximumRows;
			public string filterColumn { get; set; }
			public string filterValue { get; set; }
			public string sortColumn { get; set; }
		}
		[Route("GetRawOrganizationsPaged")]
		[HttpPost]
		public DataSet GetRawOrganizationsPaged([FromBody] GetRawOrganizationsPagedArgs body)
		{
			return _service.GetRawOrganizationsPaged(body.packageId, body.recursive, body.filterColumn, body.filterValue, body.sortColumn, body.startRow, body.maximumRows);
		}

		[Route("GetOrganizations/{packageId}/{recursive}")]
		[HttpGet]
		public List<Providers.HostedSolution.Organization> GetOrganizations(int packageId, bool recursive)
		{
			return _service.GetOrganizations(packageId, recursive);
		}

		[Route("GetOrganizationsDevices")]
		[HttpGet]
		public List<Providers.HostedSolution.Organization> GetOrganizationsDevices()
		{
			return _service.GetOrganizationsDevices();
		}

		[Route("GetCloudFoldersOrganizationsByUserId/{userId}")]
		[HttpGet]
		public List<Providers.HostedSolution.Organization> GetCloudFoldersOrganizationsByUserId(int userId)
		{
			return _service.GetCloudFoldersOrganizationsByUserId(userId);
		}

		[Route("GetCloudFoldersOrganizationsByUsers")]
		[HttpPost]
		public List<Providers.HostedSolution.Organization> GetCloudFoldersOrganizationsByUsers([FromBody] List<UserInfo> users)
		{
			return _service.GetCloudFoldersOrganizationsByUsers(users);
		}

		[Route("GetOrganizationById/{organizationId}")]
		[HttpGet]
		public Providers.HostedSolution.Organization GetOrganizationById(string organizationId)
		{
			return _service.GetOrganizationById(organizationId);
		}

		[FromBody]
		public class GetOrganizationUserSummuryLetterArgs
		{
			public int itemId;
			public int accountId;
			public bool pmm;
			public bool emailMode;
			public bool signup;
		}
		[Route("GetOrganizationUserSummuryLetter")]
		[HttpPost]
		public string GetOrganizationUserSummuryLetter([FromBody] GetOrganizationUserSummuryLetterArgs body)
		{
			return _service.GetOrganizationUserSummuryLetter(body.itemId, body.accountId, body.pmm, body.emailMode, body.signup);
		}

		[FromBody]
		public class SendOrganizationUserSummuryLetterArgs
		{
			public int itemId;
			public int accountId;
			public bool signup;
			public string to { get; set; }
			public string cc { get; set; }
		}
		[Route("SendOrganizationUserSummuryLetter")]
		[HttpPost]
		public int SendOrganizationUserSummuryLetter([FromBody] SendOrganizationUserSummuryLetterArgs body)
		{
			return _service.SendOrganizationUserSummuryLetter(body.itemId, body.accountId, body.signup, body.to, body.cc);
		}

		[Route("DeleteOrganization/{itemId}/{leaveUsersInO365}")]
		[HttpDelete]
		[MethodAccess("SpaceExchangeServer", "organizations", RoleAccessType.Allow | RoleAccessType.Own | RoleAccessType.Delete)]
		public int DeleteOrganization(int itemId, bool leaveUsersInO365)
		{
			return _service.DeleteOrganization(itemId, leaveUsersInO365);
		}

		[Route("GetOrganizationStatistics/{itemId}")]
		[HttpGet]
		public Base.HostedSolution.OrganizationStatistics GetOrganizationStatistics(int itemId)
		{
			return _service.GetOrganizationStatistics(itemId);
		}

		[Route("GetOrganizationStatisticsByOrganization/{itemId}")]
		[HttpGet]
		public Base.HostedSolution.OrganizationStatistics GetOrganizationStatisticsByOrganization(int itemId)
		{
			return _service.GetOrganizationStatisticsByOrganization(itemId);
		}

		[Route("GetOrganization/{itemId}")]
		[HttpGet]
		public Providers.HostedSolution.Organization GetOrganization(int itemId)
		{
			return _service.GetOrganization(itemId);
		}

		[Route("GetAccountIdByUserPrincipalName/{itemId}/{userPrincipalName}")]
		[HttpGet]
		public int GetAccountIdByUserPrincipalName(int itemId, string userPrincipalName)
		{
			return _service.GetAccountIdByUserPrincipalName(itemId, userPrincipalName);
		}

		[Route("SetDefaultOrganization/{newDefaultOrganizationId}/{currentDefaultOrganizationId}")]
		[HttpPatch]
		[MethodAccess("SpaceExchangeServer", "organizations", RoleAccessType.Allow)]
		public void SetDefaultOrganization(int newDefaultOrganizationId, int currentDefaultOrganizationId)
		{
            _service.SetDefaultOrganization(newDefaultOrganizationId, currentDefaultOrganizationId);
		}

		[Route("GetUserGeneralSettingsWithExtraData/{itemId}/{accountId}")]
		[HttpGet]
		public Providers.HostedSolution.OrganizationUser GetUserGeneralSettingsWithExtraData(int itemId, int accountId)
		{
			return _service.GetUserGeneralSettingsWithExtraData(itemId, accountId);
		}
		[FromBody]
		public class SendResetUserPasswordLinkSmsArgs
		{
			public int itemId;
			public int accountId;
			public string reason { get; set; }

			[DefaultFieldValue(true)]
			[OptionalField]
			public bool finalStep = true;
			[OptionalField]
			public string phoneTo;
		}
		[Route("SendResetUserPasswordLinkSms")]
		[HttpPost]
		public ResultObject SendResetUserPasswordLinkSms([FromBody] SendResetUserPasswordLinkSmsArgs body)
		{
			return _service.SendResetUserPasswordLinkSms(body.itemId, body.accountId, body.reason, body.finalStep, body.phoneTo);
		}

		[Route("SendResetUserPasswordPincodeSms/{token}")]
		[HttpPost]
		public ResultObject SendResetUserPasswordPincodeSms(Guid token, [Optional, FromBody]string phoneTo)
		{
			return _service.SendResetUserPasswordPincodeSms(token, phoneTo);
		}

		[Route("SendResetUserPasswordPincodeEmail/{token}")]
		[HttpPost]
		public ResultObject SendResetUserPasswordPincodeEmail(Guid token, [Optional, FromBody]string mailTo)
		{
			return _service.SendResetUserPasswordPincodeEmail(token, mailTo);
		}

		[FromBody]
		public class SendUserPasswordRequestSmsArgs
		{
			public int itemId;
			public int accountId;
			public string reason { get; set; }
			public string phoneTo { get; set; }
		}
		[Route("SendUserPasswordRequestSms")]
		[HttpPost]
		public ResultObject SendUserPasswordRequestSms([FromBody] SendUserPasswordRequestSmsArgs body)
		{
			return _service.SendUserPasswordRequestSms(body.itemId, body.accountId, body.reason, body.phoneTo);
		}

		[FromBody]
		public class SendUserPasswordRequestEmailArgs
		{
			public int itemId;
			public int accountId;
			public bool finalStep;
			public string reason { get; set; }
			public string mailTo { get; set; }
		}
		[Route("SendUserPasswordRequestEmail")]
		[HttpPost]
		public void SendUserPasswordRequestEmail([FromBody] SendUserPasswordRequestEmailArgs body)
		{
			_service.SendUserPasswordRequestEmail(body.itemId, body.accountId, body.reason, body.mailTo, body.finalStep);
		}

		[FromBody]
		public class SendLoginFailEmailNotificationArgs
		{
			public string login { get; set; }
			public string ip { get; set; }
		}
		[Route("SendLoginFailEmailNotification")]
		[HttpPost]
		public void SendLoginFailEmailNotification([FromBody] SendLoginFailEmailNotificationArgs body)
		{
			_service.SendLoginFailEmailNotification(body.login, body.ip);
		}

		[FromBody]
		public class SendLoginSuccessEmailNotificationArgs
		{
			public string login { get; set; }
			public string ip { get; set; }
		}
		[Route("SendLoginSuccessEmailNotification")]
		[HttpPost]
		public void SendLoginSuccessEmailNotification([FromBody] SendLoginSuccessEmailNotificationArgs body)
		{
			_service.SendLoginSuccessEmailNotification(body.login, body.ip);
		}

		[Route("GetOrganizationsByServiceId/{serviceId}")]
		[HttpGet]
		[MethodAccess("Servers", RoleAccessType.View)]
		public Providers.HostedSolution.Organization[] GetOrganizationsByServiceId(int serviceId)
		{
			return _service.GetOrganizationsByServiceId(serviceId);
		}

		[Route("CheckRequiredManager/{serviceId}")]
		[HttpGet]
		public bool CheckRequiredManager(int serviceId)
		{
			return _service.CheckRequiredManager(serviceId);
		}

		#region Domains

		[Route("AddOrganizationDomain/{itemId}/{domainName}")]
		[HttpPost]
		public int AddOrganizationDomain(int itemId, string domainName)
		{
			return _service.AddOrganizationDomain(itemId, domainName);
		}

		[Route("ChangeOrganizationDomainType/{itemId}/{domainId}/{newDomainType}")]
		[HttpPatch]
		public int ChangeOrganizationDomainType(int itemId, int domainId, Providers.HostedSolution.ExchangeAcceptedDomainType newDomainType)
		{
			return _service.ChangeOrganizationDomainType(itemId, domainId, newDomainType);
		}

		[Route("GetOrganizationDomains/{itemId}")]
		[HttpGet]
		public List<Providers.HostedSolution.OrganizationDomainName> GetOrganizationDomains(int itemId)
		{
			return _service.GetOrganizationDomains(itemId);
		}

		[Route("GetOrganizationDomain/{itemId}/{domainId}")]
		[HttpGet]
		public Providers.HostedSolution.OrganizationDomainName GetOrganizationDomain(int itemId, int domainId)
		{
			return _service.GetOrganizationDomain(itemId, domainId);
		}

		[Route("DeleteOrganizationDomain/{itemId}/{domainId}")]
		[HttpDelete]
		public int DeleteOrganizationDomain(int itemId, int domainId)
		{
			return _service.DeleteOrganizationDomain(itemId, domainId);
		}

		[Route("SetOrganizationDefaultDomain/{itemId}/{domainId}")]
		[HttpPatch]
		public int SetOrganizationDefaultDomain(int itemId, int domainId)
		{
			return _service.SetOrganizationDefaultDomain(itemId, domainId);
		}

		[Route("GetOrganizationObjectsByDomain/{itemId}/{domainName}")]
		[HttpGet]
		public DataSet GetOrganizationObjectsByDomain(int itemId, string domainName)
		{
			return _service.GetOrganizationObjectsByDomain(itemId, domainName);
		}

		[Route("CheckDomainUsedByHostedOrganization/{itemId}/{domainId}")]
		[HttpGet]
		public bool CheckDomainUsedByHostedOrganization(int itemId, int domainId)
		{
			return _service.CheckDomainUsedByHostedOrganization(itemId, domainId);
		}
		#endregion
		#endregion

		#region Users
		[FromBody]
		public class CreateUserArgs
		{
			public int itemId;
			public bool sendNotification;
			public bool isO365Account;
			public bool? screenConnectAllowed;
			public int? deviceProfileOverride;
			public string displayName { get; set; }
			public string name { get; set; }
			public string domain { get; set; }
			public string password { get; set; }
			public string alternateEmail { get; set; }
			public string subscriberNumber { get; set; }
			public string to { get; set; }
			public string twoFactorProvider { get; set; }
		}
		[Route("CreateUser")]
		[HttpPost]
		[MethodAccess("SpaceExchangeServer", "users", RoleAccessType.Allow | RoleAccessType.Create | RoleAccessType.Own)]
		public int CreateUser([FromBody] CreateUserArgs body)
		{
			return _service.CreateUser(body.itemId, body.displayName, body.name, body.domain, body.password, body.alternateEmail, body.subscriberNumber, body.sendNotification, body.to, body.isO365Account, body.twoFactorProvider, body.screenConnectAllowed, body.deviceProfileOverride);
		}
		#region O365

		[Route("RenewPasswordForUser/{accountId}/{itemId}")]
		[HttpPatch]
		public void RenewPasswordForUser(int accountId, int itemId)
		{
			_service.RenewPasswordForUser(accountId, itemId);
		}

		[FromBody]
		public class SetUserPasswordAutorenewedArgs
		{
			public int itemId;
			public string upn { get; set; }
			public string password { get; set; }
		}
		[Route("SetUserPasswordAutorenewed")]
		[HttpPost]
		public void SetUserPasswordAutorenewed([FromBody] SetUserPasswordAutorenewedArgs body)
		{
			_service.SetUserPasswordAutorenewed(body.itemId, body.upn, body.password);
		}

		[FromBody]
		public class MoveUserAnotherOrganizationArgs
		{
			public int oldItemId;
			public int destinationItemID;
			public int accountId;
			public string displayName { get; set; }
			public string accountName { get; set; }
			public string domainName { get; set; }
			public string password { get; set; }
		}
		[Route("MoveUserAnotherOrganization")]
		[HttpPost]
		public int MoveUserAnotherOrganization([FromBody] MoveUserAnotherOrganizationArgs body)
		{
			return _service.MoveUserAnotherOrganization(body.oldItemId, body.destinationItemID, body.accountId, body.displayName, body.accountName, body.domainName, body.password);
		}

		[FromBody]
		public class ImportUserArgs
		{
			public int itemId;
			public string accountName { get; set; }
			public string displayName { get; set; }
			public string name { get; set; }
			public string domain { get; set; }
			public string password { get; set; }
			public string subscriberNumber { get; set; }
		}
		[Route("ImportUser")]
		[HttpPost]
		public int ImportUser([FromBody] ImportUserArgs body)
		{
			return _service.ImportUser(body.itemId, body.accountName, body.displayName, body.name, body.domain, body.password, body.subscriberNumber);
		}

		[FromBody]
		public class GetOrganizationDeletedUsersPagedArgs
		{
			public int itemId;
			public int startRow;
			public int maximumRows;
			public string filterColumn { get; set; }
			public string filterValue { get; set; }
			public string sortColumn { get; set; }
		}
		[Route("GetOrganizationDeletedUsersPaged")]
		[HttpPost]
		public Providers.HostedSolution.OrganizationDeletedUsersPaged GetOrganizationDeletedUsersPaged([FromBody] GetOrganizationDeletedUsersPagedArgs body)
		{
			return _service.GetOrganizationDeletedUsersPaged(body.itemId, body.filterColumn, body.filterValue, body.sortColumn, body.startRow, body.maximumRows);
		}

		[Route("GetOrganizationDeletedUser/{itemId}/{accountId}")]
		[HttpGet]
		public Providers.HostedSolution.OrganizationDeletedUser GetOrganizationDeletedUser(int itemId, int accountId)
		{
			return _service.GetOrganizationDeletedUser(itemId, accountId);
		}

		[FromBody]
		public class GetOrganizationUsersPagedArgs
		{
			public int itemId;
			public int startRow;
			public int maximumRows;
			public int organizationLocationId;
			public int userStatus;
			public string filterColumn { get; set; }
			public string filterValue { get; set; }
			public string sortColumn { get; set; }
			public string[] organizationUsers { get; set; }
			public string userStatusParam { get; set; }
		}
		[Route("GetOrganizationUsersPaged")]
		[HttpPost]
		public Providers.HostedSolution.OrganizationUsersPaged GetOrganizationUsersPaged([FromBody] GetOrganizationUsersPagedArgs body)
		{
			return _service.GetOrganizationUsersPaged(body.itemId, body.filterColumn, body.filterValue, body.sortColumn, body.startRow, body.maximumRows, body.organizationLocationId, body.userStatus, body.organizationUsers, body.userStatusParam);
		}

		[FromBody]
		public class GetOrganizationUsersPagedWithOneDriveInfoArgs
		{
			public int itemId;
			public int startRow;
			public int maximumRows;
			public int organizationLocationId;
			public int userStatus;
			public string filterColumn { get; set; }
			public string filterValue { get; set; }
			public string sortColumn { get; set; }
			public string[] organizationUsers { get; set; }
		}
		[Route("GetOrganizationUsersPagedWithOneDriveInfo")]
		[HttpPost]
		public Providers.HostedSolution.OrganizationUsersPaged GetOrganizationUsersPagedWithOneDriveInfo([FromBody] GetOrganizationUsersPagedWithOneDriveInfoArgs body)
		{
			return _service.GetOrganizationUsersPagedWithOneDriveInfo(body.itemId, body.filterColumn, body.filterValue, body.sortColumn, body.startRow, body.maximumRows, body.organizationLocationId, body.userStatus, body.organizationUsers);
		}

		[FromBody]
		public class GetOrganizationUsersPagedWithOneDriveInfoAndItemsNumberArgs
		{
			public int itemId;
			public int startRow;
			public int maximumRows;
			public int organizationLocationId;
			public string filterColumn { get; set; }
			public string filterValue { get; set; }
			public string sortColumn { get; set; }
		}
		[Route("GetOrganizationUsersPagedWithOneDriveInfoAndItemsNumber")]
		[HttpPost]
		public Providers.HostedSolution.OrganizationUsersPaged GetOrganizationUsersPagedWithOneDriveInfoAndItemsNumber([FromBody] GetOrganizationUsersPagedWithOneDriveInfoAndItemsNumberArgs body)
		{
			return _service.GetOrganizationUsersPagedWithOneDriveInfoAndItemsNumber(body.itemId, body.filterColumn, body.filterValue, body.sortColumn, body.startRow, body.maximumRows, body.organizationLocationId);
		}

		[Route("GetUsersListFile/{itemId}")]
		[HttpGet]
		public byte[] GetUsersListFile(int itemId)
		{
			return _service.GetUsersListFile(itemId);
		}

		[FromBody]
		public class GenerateUsersListReportArgs
		{
			public int itemID;
			public int packageID;
			public string directory { get; set; }
			public string file { get; set; }
		}
		[Route("GenerateUsersListReport")]
		[HttpPost]
		public void GenerateUsersListReport([FromBody] GenerateUsersListReportArgs body)
		{
			_service.GenerateUsersListReport(body.itemID, body.packageID, body.directory, body.file);
		}

		[Route("GetUserGeneralSettings/{itemId}/{accountId}")]
		[HttpGet]
		[MethodAccess("SpaceExchangeServer", "users", RoleAccessType.View)]
		public Providers.HostedSolution.OrganizationUser GetUserGeneralSettings(int itemId, int accountId)
		{
			return _service.GetUserGeneralSettings(itemId, accountId);
		}

		[FromBody]
		public class SetUserGeneralSettingsArgs
		{
			public int itemId;
			public int accountId;
			public bool hideAddressBook;
			public bool disabled;
			public bool locked;
			public bool excludeFromIUReport;
			public int levelId;
			public bool isVIP;
			public bool userMustChangePassword;
			public bool passwordNeverExpires;
			public int organizationLocationId;
			public bool excludeFromMaichimpSync;
			public bool? screenConnectAllowed;
			public int? deviceProfileOverride;
			public bool autoRenewPassword;
			public bool savePasswordToVault;
			public bool excludeFromUsersWithoutManagerReport;
			public string displayName { get; set; }
			public string password { get; set; }
			public string alternateEmail { get; set; }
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
			public string subscriberNumber { get; set; }
			public string twoFactorProvider { get; set; }
		}
		[Route("SetUserGeneralSettings")]
		[HttpPost]
		[MethodAccess("SpaceExchangeServer", "users", RoleAccessType.Allow)]
		public int SetUserGeneralSettings([FromBody] SetUserGeneralSettingsArgs body)
		{
			return _service.SetUserGeneralSettings(
				body.itemId,
				body.accountId,
				body.displayName,
				body.password,
				body.alternateEmail,
				body.hideAddressBook,
				body.disabled,
				body.locked,
				body.excludeFromIUReport,
				body.firstName,
				body.initials,
				body.lastName,
				body.address,
				body.city,
				body.state,
				body.zip,
				body.country,
				body.jobTitle,
				body.company,
				body.department,
				body.office,
				body.managerAccountName,
				body.businessPhone,
				body.fax,
				body.homePhone,
				body.mobilePhone,
				body.pager,
				body.webPage,
				body.notes,
				body.externalEmail,
				body.subscriberNumber,
				body.levelId,
				body.isVIP,
				body.userMustChangePassword,
				body.passwordNeverExpires,
				body.organizationLocationId,
				body.twoFactorProvider,
				body.excludeFromMaichimpSync,
				body.screenConnectAllowed,
				body.deviceProfileOverride,
				body.autoRenewPassword,
				body.savePasswordToVault,
				body.excludeFromUsersWithoutManagerReport);
		}

		[Route("AddOrUpdateOrganizationUserDateProperty/{accountId}/{property}/{value}")]
		[HttpPost]
		public void AddOrUpdateOrganizationUserDateProperty(int accountId, Base.HostedSolution.UserProperty property, DateTime? value)
		{
			_service.AddOrUpdateOrganizationUserDateProperty(accountId, property, value);
		}

		[Route("AddOrUpdateOrganizationUserStringProperty/{accountId}/{property}")]
		[HttpPost]
		public void AddOrUpdateOrganizationUserStringProperty(int accountId, Base.HostedSolution.UserProperty property, [FromBody]string value)
		{
			_service.AddOrUpdateOrganizationUserStringProperty(accountId, property, value);
		}

		[Route("GetOrganizationUserDateProperty/{accountId}/{property}")]
		[HttpGet]
		public DateTime? GetOrganizationUserDateProperty(int accountId, Base.HostedSolution.UserProperty property)
		{
			return _service.GetOrganizationUserDateProperty(accountId, property);
		}

		[Route("GetOrganizationUserStringProperty/{accountId}/{property}")]
		[HttpGet]
		public string GetOrganizationUserStringProperty(int accountId, Base.HostedSolution.UserProperty property)
		{
			return _service.GetOrganizationUserStringProperty(accountId, property);
		}

		[FromBody]
		public class SetUsersOfficeArgs
		{
			public int itemId;
			public string office { get; set; }
			public string oldOffice { get; set; }
		}
		[Route("SetUsersOffice")]
		[HttpPost]
		[MethodAccess("SpaceExchangeServer", "users", RoleAccessType.Allow)]
		public void SetUsersOffice([FromBody] SetUsersOfficeArgs body)
		{
			_service.SetUsersOffice(body.itemId, body.office, body.oldOffice);
		}

		[Route("SetUserServiceLevel/{itemId}/{accountId}/{levelId}")]
		[HttpPatch]
		[MethodAccess("SpaceExchangeServer", "users", RoleAccessType.Allow)]
		public int SetUserServiceLevel(int itemId, int accountId, int levelId)
		{
			return _service.SetUserServiceLevel(itemId, accountId, levelId);
		}

		[FromBody]
		public class SetUserPrincipalNameArgs
		{
			public int itemId;
			public int accountId;
			public string userPrincipalName { get; set; }
			public Base.HostedSolution.InheritUPN inherit { get; set; }
		}
		[Route("SetUserPrincipalName")]
		[HttpPost]
		public int SetUserPrincipalName([FromBody] SetUserPrincipalNameArgs body)
		{
			return _service.SetUserPrincipalName(body.itemId, body.accountId, body.userPrincipalName, body.inherit);
		}

		[Route("SetUserPassword/{itemId}/{accountId}")]
		[HttpPatch]
		[MethodAccess("SpaceExchangeServer", "users", RoleAccessType.Allow)]
		public int SetUserPassword(int itemId, int accountId, [FromBody] string password)
		{
			return _service.SetUserPassword(itemId, accountId, password);
		}

		[FromBody]
		public class SearchAccountsArgs
		{
			public int itemId;
			public bool includeMailboxes;
			public string filterColumn { get; set; }
			public string filterValue { get; set; }
			public string sortColumn { get; set; }
		}
		[Route("SearchAccounts")]
		[HttpPost]
		public List<Providers.HostedSolution.OrganizationUser> SearchAccounts([FromBody] SearchAccountsArgs body)
		{
			return _service.SearchAccounts(body.itemId, body.filterColumn, body.filterValue, body.sortColumn, body.includeMailboxes);
		}

		[Route("SetDeletedUser")]
		[HttpPatch]
		[MethodAccess("SpaceExchangeServer", "deleted_users", RoleAccessType.Allow)]
		public int SetDeletedUser([FromBody] DeleteUserTaskExecuteDataModel data)
		{
			return _service.SetDeletedUser(data);
		}

		#region Mailbox Archive Download
		[FromBody]
		public class GetArchiveFileBinaryChunkByIdArgs
		{
			public int packageId;
			public int itemId;
			public int deleteAccountId;
			public int archiveId;
			public long offset;
			public int length;
		}
		[Route("GetArchiveFileBinaryChunkById")]
		[HttpPost]
		public byte[] GetArchiveFileBinaryChunkById([FromBody] GetArchiveFileBinaryChunkByIdArgs body)
		{
			return _service.GetArchiveFileBinaryChunkById(body.packageId, body.itemId, body.deleteAccountId, body.archiveId, body.offset, body.length);
		}

		[FromBody]
		public class DeleteMailboxArchiveArgs
		{
			public int packageId;
			public int itemId;
			public int deleteAccountId;
			public int archiveId;
		}
		[Route("DeleteMailboxArchive")]
		[HttpPost]
		public void DeleteMailboxArchive([FromBody] DeleteMailboxArchiveArgs body)
		{
			_service.DeleteMailboxArchive(body.packageId, body.itemId, body.deleteAccountId, body.archiveId);
		}

		[FromBody]
		public class GetMailboxArchiveFileInfoArgs
		{
			public int packageId;
			public int itemId;
			public int deleteAccountId;
			public int archiveId;
		}
		[Route("GetMailboxArchiveFileInfo")]
		[HttpPost]
		public SystemFile GetMailboxArchiveFileInfo([FromBody] GetMailboxArchiveFileInfoArgs body)
		{
			return _service.GetMailboxArchiveFileInfo(body.packageId, body.itemId, body.deleteAccountId, body.archiveId);
		}
		#endregion

		[FromBody]
		public class DeleteUserArgs
		{
			public int itemId;
			public int accountId;
			public bool leaveUserInO365;
			public bool deleteFromRemoteAd;
		}
		[Route("DeleteUser")]
		[HttpPost]
		[MethodAccess("SpaceExchangeServer", "users", RoleAccessType.Allow | RoleAccessType.Own | RoleAccessType.Delete)]
		public int DeleteUser([FromBody] DeleteUserArgs body)
		{
			return _service.DeleteUser(body.itemId, body.accountId, body.leaveUserInO365, body.deleteFromRemoteAd);
		}

		[Route("GetPasswordPolicy/{itemId}")]
		[HttpGet]
		public Providers.ResultObjects.PasswordPolicyResult GetPasswordPolicy(int itemId)
		{
			return _service.GetPasswordPolicy(itemId);
		}

		[FromBody]
		public class SendResetUserPasswordEmailArgs
		{
			public int itemId;
			public int accountId;
			public bool finalStep;
			public string reason { get; set; }
			public string mailTo { get; set; }
		}
		[Route("SendResetUserPasswordEmail")]
		[HttpPost]
		public void SendResetUserPasswordEmail([FromBody] SendResetUserPasswordEmailArgs body)
		{
			_service.SendResetUserPasswordEmail(body.itemId, body.accountId, body.reason, body.mailTo, body.finalStep);
		}


		[Route("SendNewO365UserEmail/{itemId}/{accountId}/{showPasswordResetLink}")]
		[HttpGet]
		public void SendNewO365UserEmail(int itemId, int accountId, bool showPasswordResetLink)
		{
			_service.SendNewO365UserEmail(itemId, accountId, showPasswordResetLink);
		}

		[Route("CreatePasswordResetAccessToken/{itemId}/{accountId}")]
		[HttpPost]
		public Base.HostedSolution.AccessToken CreatePasswordResetAccessToken(int itemId, int accountId)
		{
			return _service.CreatePasswordResetAccessToken(itemId, accountId);
		}


		[Route("SetUserCountry/{itemId}/{accountId}")]
		[HttpPatch]
		public int SetUserCountry(int itemId, int accountId, [FromBody] string country)
		{
			return _service.SetUserCountry(itemId, accountId, country);
		}

		[Route("AddAccountPasswordResetState")]
		[HttpPost]
		public void AddAccountPasswordResetState([FromBody] PasswordResetState passwordResetState)
		{
			_service.AddAccountPasswordResetState(passwordResetState);
		}

		[Route("RemoveAccountPasswordResetState/{accountId}/{isPasswordReseted}")]
		[HttpDelete]
		public void RemoveAccountPasswordResetState(int accountId, bool isPasswordReseted)
		{
			_service.RemoveAccountPasswordResetState(accountId, isPasswordReseted);
		}

		[Route("IsExistsAccountPasswordResetState/{accountId}")]
		[HttpGet]
		public bool IsExistsAccountPasswordResetState(int accountId)
		{
			return _service.IsExistsAccountPasswordResetState(accountId);
		}

		[Route("GetAccountByUserPrincipalName/{userPrincipalName}")]
		[HttpGet]
		[MethodAccess("SpaceExchangeServer", "users", RoleAccessType.View)]
		public Providers.HostedSolution.OrganizationUser GetAccountByUserPrincipalName(string userPrincipalName)
		{
			return _service.GetAccountByUserPrincipalName(userPrincipalName);
		}
		#endregion
		#endregion
	}
}
