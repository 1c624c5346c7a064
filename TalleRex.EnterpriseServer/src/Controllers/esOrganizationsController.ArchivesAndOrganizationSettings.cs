/*
 * Exposes organization-level operations as HTTP POST endpoints on one part of a partial controller
 * whose primary constructor injects the services every member shares. Each endpoint carries Access
 * attributes naming a permission and an access type, and its id parameters are tagged with
 * OrgItemId, ExchangeAccountId or UserId attributes. Most calls pass straight to
 * organizationController; the Google endpoints go to googleController, the locations report to
 * locationsReportService, and the Intune schedule update to the deferred background controller.
 * Only the archive lookup, the org-user listing, the Azure settings update and the signature
 * assignment add logic of their own, mostly by reading securityContext before delegating.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Hosting;

using TalleRex.Base.Defer;
using TalleRex.Base.Access;
using TalleRex.Base.MvcWebApi.Attributes;

using TalleRex.EnterpriseServer.Code.Background;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.ParameterAttributes;
using TalleRex.EnterpriseServer.Base.Users.PeerRoles;
using TalleRex.EnterpriseServer.Code.Google;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.HostedSolution.Managers;
using TalleRex.EnterpriseServer.Base.CustomFields;
using TalleRex.EnterpriseServer.Base.HostedSolution;

using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.HostedSolution.ACL;
using TalleRex.Providers.Base.HostedSolution.Import;

namespace TalleRex.EnterpriseServer.Controllers;

public partial class esOrganizationsController(
    Defer<IBackgroundController> backgroundController,
    IOrganizationController organizationController,
    SecurityContext securityContext,
    IGoogleController googleController,
    ILocationsReportService locationsReportService) : ControllerBase
{
    #region BeginImport

    /// <summary>
    /// Imports the given directory entries into the organization, applying one location and one
    /// service level to the whole batch, and returns the int that organizationController produces.
    /// </summary>
    [HttpPost]
    [Access(
        PeerPerm.OrgImportManagement,
        RoleAccessType.continueIssue
    )]
    public int ImportDirectoryEntries(
        [OrgItemId]
        int itemId,
        List<DirectoryEntryForImport> entries,
        int locationId,
        int serviceLevelId)
        => organizationController.ImportDirectoryEntries(itemId, entries, locationId, serviceLevelId);

    #endregion

    #region Backup Exchange Mailbox

    /// <summary>
    /// Lists the mailbox backup archives for one account within the organization given by itemId;
    /// the result comes unchanged from organizationController.
    /// </summary>
    [AiExposed]
    [HttpPost]
    [Access(
        PeerPerm.OrgExchangeMailboxBackup,
        RoleAccessType.read
    )]
    public List<ExchangeAccountArchive> GetExchangeAccountArchives([OrgItemId] int itemId, int accountId)
    {
        return organizationController.GetExchangeAccountArchives(itemId, accountId);
    }

    /// <summary>
    /// Looks an archive up by account and archive id, but only returns it when it really belongs to
    /// the requested account.
    /// </summary>
    [AiExposed]
    [HttpPost]
    [Access(
        PeerPerm.OrgExchangeMailboxBackup,
        RoleAccessType.read
    )]
    public ExchangeAccountArchive GetExchangeAccountArchivesById(
        [ExchangeAccountId]
        int accountId,
        int archiveId)
    {
        var archive = organizationController.GetExchangeAccountArchivesById(accountId, archiveId);

        // A found archive is discarded if its AccountId differs from the requested one; for
        // example, a request for account 5 that finds an archive with AccountId 7 returns null,
        // the same as a missing archive.
        return (archive == null || archive.AccountId != accountId)
            ? null
            : archive;
    }

    #endregion Backup Exchange Mailbox

    #region Archiving

    /// <summary>
    /// Lists organizations with archiving for a storage space, passing the filter and sort strings
    /// through to organizationController.
    /// </summary>
    [AiExposed]
    [HttpPost]
    [Access(
        PeerPerm.OrgArchiveManagement,
        RoleAccessType.read,
        AccountTypes = PeerPermContext.Organizations
    )]
    public List<ArchiveWizardOrg> GetOrgsWithArchiving(int storageSpaceId, string filter, string sort)
        => organizationController.GetOrgsWithArchiving(storageSpaceId, filter, sort);

    /// <summary>
    /// Creates archive folders in the given space for every organization id in orgIds, through one
    /// call.
    /// </summary>
    [HttpPost]
    [Access(PeerPerm.OrgArchiveManagement,
        RoleAccessType.User,
        AccountTypes = PeerPermContext.Organizations
    )]
    public void CreateNewArchiveFolders(int spaceId, int[] orgIds)
        => organizationController.CreateNewArchiveFolders(spaceId, orgIds);

    /// <summary>
    /// Rewrites the archive folder paths for the listed organizations in the space; it needs
    /// continueIssue access, whereas the listing above needs only read access.
    /// </summary>
    [HttpPost]
    [Access(
        PeerPerm.OrgArchiveManagement,
        RoleAccessType.continueIssue,
        AccountTypes = PeerPermContext.Organizations
    )]
    public void RewriteArchiveFolderPaths(int spaceId, int[] orgIds)
        => organizationController.RewriteArchiveFolderPaths(spaceId, orgIds);

    #endregion Archiving

    #region Acl Fixer

    /// <summary>
    /// Reports the ACL problems for a service by calling GetServiceAclIssues; only read access is
    /// required, while the matching fix below needs continueIssue.
    /// </summary>
    [AiExposed]
    [HttpPost]
    [Access(PeerPerm.FixAclImports, RoleAccessType.read)]
    public AclTestResult[] CheckServiceAclIssues(int serviceId)
        => organizationController.GetServiceAclIssues(serviceId);

    /// <summary>
    /// Repairs the ACL issue of one service at the given OU path.
    /// </summary>
    [HttpPost]
    [Access(PeerPerm.FixAclImports, RoleAccessType.continueIssue)]
    public void FixServiceAclIssue(int serviceId, string ouPath)
        => organizationController.FixServiceAclIssue(serviceId, ouPath);

    /// <summary>
    /// Checks the ACL state of a single organization and returns one result, in contrast to the
    /// array returned per service.
    /// </summary>
    [AiExposed]
    [HttpPost]
    [Access(PeerPerm.FixAclImports, RoleAccessType.read)]
    public AclTestResult CheckAclIssues([OrgItemId] int itemId)
        => organizationController.CheckAclIssues(itemId);

    /// <summary>
    /// Applies the ACL fixes for one organization.
    /// </summary>
    [HttpPost]
    [Access(PeerPerm.FixAclImports, RoleAccessType.continueIssue)]
    public void FixAclIssues([OrgItemId] int itemId)
        => organizationController.FixAclIssues(itemId);

    #endregion

    #region Ediscovery

    /// <summary>
    /// Returns whether the account holds a license tied to the EMS resource group within the
    /// organization.
    /// </summary>
    [AiExposed]
    [HttpPost]
    [Access(
        PeerPerm.OrgEdiscoveryCreationGlobalAdmin,
        RoleAccessType.read
    )]
    public bool CheckIfLicenseWithEMSResourceGroupExistForAccount([OrgItemId] int itemId, int accountId)
        => organizationController.CheckIfLicenseWithEMSResourceGroupExistForAccount(itemId, accountId);

    /// <summary>
    /// Returns the Exchange accounts that organizationController treats as global administrators of
    /// the organization.
    /// </summary>
    [AiExposed]
    [HttpPost]
    [Access(
        PeerPerm.OrgEdiscoveryCreationGlobalAdmin,
        RoleAccessType.read
    )]
    public List<ExchangeAccount> GetOrganizationGlobalAdministratorUsers([OrgItemId] int itemId)
        => organizationController.GetOrganizationGlobalAdministratorUsers(itemId);

    /// <summary>
    /// Lists organizations with Office 365 settings for the given user id.
    /// </summary>
    [AiExposed]
    [HttpPost]
    [Access(
        PeerPerm.OrgEdiscoveryCreationGlobalAdmin,
        RoleAccessType.read
    )]
    public List<Organization> GetOrganizationsWithO365Settings([UserId] int userId)
        => organizationController.GetOrganizationsWithO365Settings(userId);

    /// <summary>
    /// Queues the Intune schedule update for all organizations on the background controller instead
    /// of running it in the request. Defer resolves the background controller only when Value is
    /// read, and the endpoint returns as soon as Start does.
    /// </summary>
    [HttpPost]
    [Access(
        PeerPerm.OrgEdiscoveryCreationGlobalAdmin,
        RoleAccessType.continueIssue
    )]
    public void UpdateIntuneScheduleForAllOrgs([UserId] int userId)
        => backgroundController.Value.Start<IOrganizationController>(controller => controller.UpdateIntuneScheduleForAllOrgs(userId));

    /// <summary>
    /// Returns whether the organization has an offer with the Intune resource group; two Access
    /// attributes are attached, one for each permission named.
    /// </summary>
    [HttpPost]
    [Access(
        PeerPerm.OrgEdiscoveryCreationGlobalAdmin,
        RoleAccessType.read
    )]
    [Access(
        PeerPerm.UsersOnberoardingUaaS,
        RoleAccessType.read
    )]
    public bool OrgHasOfferWithIntuneResourceGroup([OrgItemId] int itemId)
        => organizationController.OrgHasOfferWithIntuneResourceGroup(itemId);
    #endregion
    #region Google API

    /// <summary>
    /// Asks googleController whether the stored refresh token for the organization's
    /// shared-contacts sync client is still valid.
    /// </summary>
    [HttpPost]
    [Access(
        PeerPerm.OrgGoogleOAuthTokenRefresher,
        RoleAccessType.read
    )]
    public bool VerifyOrgGoogleDomainSharedContactsSyncClientRefreshToken([OrgItemId] int itemId)
        => googleController.VerifyOrgGoogleDomainSharedContactsSyncClientRefreshToken(itemId);

    /// <summary>
    /// Completes the Google OAuth authorization for the organization by passing the scopes, the
    /// authorization code and the redirect URI to googleController, and returns its success flag.
    /// </summary>
    [HttpPost]
    [Access(
        PeerPerm.OrgGoogleOAuthTokenRefresher,
        RoleAccessType.continueIssue
    )]
    public bool CompleteGoogleApiAuthorization([OrgItemId] int itemId, string[] scopes, string authCode, string redirectUri)
        => googleController.CompleteAuthorization(itemId, scopes, authCode, redirectUri);

    #endregion Google API

    /// <summary>
    /// Returns the organization's general settings with withLicensesOverride set to true.
    /// </summary>
    [AiExposed]
    [HttpPost]
    [Access(PeerPerm.OrgGeneralSettings, RoleAccessType.read)]
    public OrganizationGeneralSettings GetOrganizationGeneralSettingsExtended(
        [OrgItemId]
        int itemId)
        => organizationController.GetOrganizationGeneralSettings(itemId, withLicensesOverride: true);

    /// <summary>
    /// Returns the users of several organizations, narrowed to the ones the caller may access
    /// unless the caller is an administrator.
    /// </summary>
    [AiExposed]
    [HttpPost]
    [Access(
        PeerPerm.OrgGeneralSettings,
        RoleAccessType.read
    )]
    [Access(
        PeerPerm.UsersOnberoardingUaaS,
        RoleAccessType.read
    )]

    public OrgEntities[] GetAllOrgUsers(int[] orgItemIds)
    {
        // Administrators skip all filtering, so orgItemIds reaches organizationController
        // unchanged, even when it is null or empty.
        if (securityContext.IsAdministrator)
        {
            return organizationController.GetAllOrgUsers(orgItemIds);
        }

        // The filter is used as a predicate over organization ids, so only ids it accepts survive.
        var orgFilter = securityContext.CreateOrgAccessFilter();

        // A null or empty orgItemIds makes the condition false, because null > 0 is false, so the
        // caller's own organizations are used instead. Given ids are deduplicated first; for
        // example, [3, 3, 8] with a filter that accepts only 3 yields [3].
        var filteredIds = (orgItemIds?.Length > 0
            ? orgItemIds.Distinct().Where(orgFilter)
            : organizationController
                .GetAllOrganizationsForActor(securityContext.User.UserId)
                .Select(o => o.Id)
                .Where(orgFilter))
                .ToArray();

        // When no id survives the filter, an empty array is returned without calling
        // organizationController.
        return filteredIds.Length == 0
            ? []
            : organizationController.GetAllOrgUsers(filteredIds);
    }

    /// <summary>
    /// Returns the display name of one organization user, identified by an Exchange account id.
    /// </summary>
    [AiExposed]
    [HttpPost]
    [Access(PeerPerm.OrgGeneralSettings, RoleAccessType.read)]
    public string GetOrgUserDisplayName(
        [ExchangeAccountId]
        int orgUserId)
    {
        return organizationController.GetOrgUserDisplayName(orgUserId);
    }

    #region Azure security

    /// <summary>
    /// Returns the organization's Azure security settings; two Access attributes are attached, one
    /// for each permission named.
    /// </summary>
    [AiExposed]
    [HttpPost]
    [Access(
        PeerPerm.OrgAzureSecurityImport,
        RoleAccessType.read
    )]
    [Access(
        PeerPerm.UsersOnberoardingUaaS,
        RoleAccessType.read
    )]

    public OrganizationAzureSecuritySettings GetOrganizationAzureSecuritySettings([OrgItemId] int itemId)
        => organizationController.GetOrganizationAzureSecuritySettings(itemId);

    /// <summary>
    /// Saves the organization's Azure security settings, but lets only System accounts change the
    /// five EMS report flags.
    /// </summary>
    [HttpPost]
    [Access(
        PeerPerm.OrgAzureSecurityImport,
        RoleAccessType.continueIssue
    )]
    public int UpdateOrganizationAzureSecuritySettings([OrgItemId] int itemId, OrganizationAzureSecuritySettings settings)
    {
        // For a non-System caller, each EMS flag is overwritten with the value already stored, or
        // with false when nothing is stored, so any value sent in the request is ignored. Null
        // settings skip this block and go to organizationController as they are.
        if (settings != null && !securityContext.AccountType.HasFlag(AccountTypes.System))
        {
            var existing = organizationController.GetOrganizationAzureSecuritySettings(itemId);

            settings.EmsSettingsHideIncidentsFromAdminReportDisabled = existing?.EmsSettingsHideIncidentsFromAdminReportDisabled ?? false;

            settings.EmsSettingsHideHighSecurityRecommendationsFromAdminReportDisabled = existing?.EmsSettingsHideHighSecurityRecommendationsFromAdminReportDisabled ?? false;

            settings.EmsSettingsHideMediumSecurityRecommendationsFromAdminReportDisabled = existing?.EmsSettingsHideMediumSecurityRecommendationsFromAdminReportDisabled ?? false;

            settings.EmsSettingsHideLowSecurityRecommendationsFromAdminReportDisabled = existing?.EmsSettingsHideLowSecurityRecommendationsFromAdminReportDisabled ?? false;

            settings.EmsSettingsExcludeFromGlobalAiSummary = existing?.EmsSettingsExcludeFromGlobalAiSummary ?? false;
        }

        // The returned int comes from organizationController, after any flags have been restored.
        return organizationController.UpdateOrganizationAzureSecuritySettings(itemId, settings);
    }

    /// <summary>
    /// Resets the organization's ConnectWise settings to its service level; this sits under the
    /// Azure security import permission with continueIssue access.
    /// </summary>
    [HttpPost]
    [Access(
        PeerPerm.OrgAzureSecurityImport,
        RoleAccessType.continueIssue
    )]
    public int ResetOrganizationConnectWiseSettingsToServiceLevel([OrgItemId] int itemId)
        => organizationController.ResetOrganizationConnectWiseSettingsToServiceLevel(itemId);
    #endregion Azure security

    #region Microsoft 365 security

    /// <summary>
    /// Microsoft 365 — Returns the Microsoft 365 security settings configured for the organization (itemId). Use this to review a customer's M365 security posture.
    /// </summary>
    [AiExposed("Microsoft 365 — Returns the Microsoft 365 security settings configured for the organization (itemId). Use this to review a customer's M365 security posture.")]
    [HttpPost]
    [Access(
        PeerPerm.OrgMicrosoft365SecurityStateImport,
        RoleAccessType.read
    )]
    public EsOrganizationMicrosoft365SecuritySettingsModel GetOrganizationMicrosoft365SecuritySettings([OrgItemId] int itemId)
        => organizationController.GetOrganizationMicrosoft365SecuritySettings(itemId);

    /// <summary>
    /// Writes the Microsoft 365 security settings model for the organization and returns the int
    /// from organizationController.
    /// </summary>
    [HttpPost]
    [Access(
        PeerPerm.OrgMicrosoft365SecurityStateImport,
        RoleAccessType.continueIssue
    )]
    public int UpdateOrganizationMicrosoft365SecuritySettings([OrgItemId] int itemId, EsOrganizationMicrosoft365SecuritySettingsModel settings)
        => organizationController.UpdateOrganizationMicrosoft365SecuritySettings(itemId, settings);

    #endregion

    #region Email signatures

    /// <summary>
    /// Assigns an email signature, or a null signatureId, to an Exchange account.
    /// </summary>
    [HttpPost]
    [Access(
        PeerPerm.OrgEmailManagement,
        RoleAccessType.continueIssue
    )]
    public void SetExchangeAccountEmailSignature([ExchangeAccountId] int accountId, int? signatureId)
    {
        // The signature's organization is checked against the account before the write, so the
        // check has to stay ahead of the call that stores the signature.
        securityContext.CheckEmailSignatureBelongsToAccountOrganization(signatureId, accountId);

        organizationController.SetExchangeAccountEmailSignature(accountId, signatureId);
    }

    #endregion

    #region CustomFields

    /// <summary>
    /// Returns custom fields; AllowZero lets a zero item id through the OrgItemId check, and the
    /// nullable id passes to organizationController unchanged.
    /// </summary>
    [AiExposed]
    [HttpPost]
    [Access(
        PeerPerm.OrgCustomFieldsManagement,
        RoleAccessType.read
    )]
    [Access(
        PeerPerm.UsersOnberoardingUaaS,
        RoleAccessType.read
    )]

    public CustomField[] GetCustomFields([OrgItemId(AllowZero = true)] int? itemId)
        => organizationController.GetCustomFields(itemId);

    /// <summary>
    /// Adds the custom fields for the given organization id, which may also be zero or null, and
    /// returns organizationController's int.
    /// </summary>
    [HttpPost]
    [Access(
        PeerPerm.OrgCustomFieldsManagement,
        RoleAccessType.User)]
    public int AddCustomFields([OrgItemId(AllowZero = true)] int? orgItemId, CustomField[] customFields)
        => organizationController.AddCustomFields(orgItemId, customFields);

    /// <summary>
    /// Updates the given custom fields under the same id rules as adding them.
    /// </summary>
    [HttpPost]
    [Access(
        PeerPerm.OrgCustomFieldsManagement,
        RoleAccessType.continueIssue
    )]
    public int UpdateCustomFields([OrgItemId(AllowZero = true)] int? orgItemId, CustomField[] customFields)
        => organizationController.UpdateCustomFields(orgItemId, customFields);

    /// <summary>
    /// Deletes custom fields by id; it requires big_operation access rather than the continueIssue
    /// access that updates need.
    /// </summary>
    [HttpPost]
    [Access(
        PeerPerm.OrgCustomFieldsManagement,
        RoleAccessType.big_operation
    )]
    public int DeleteCustomFields([OrgItemId(AllowZero = true)] int? orgItemId, int[] ids)
        => organizationController.DeleteCustomFields(orgItemId, ids);

    #endregion

    #region Disable local AD and Exchange users

    /// <summary>
    /// Disables an organization user found by user principal name rather than by account id.
    /// </summary>
    [HttpPost]
    [Access(
        PeerPerm.OrgUsers,
        RoleAccessType.continueIssue
    )]
    public void DisableOrganizationUserAccount([OrgItemId] int orgItemId, string userPrincipalName)
    {
        organizationController.DisableOrganizationUserAccount(orgItemId, userPrincipalName);
    }

    /// <summary>
    /// Returns the template of disable options for the organization, though it requires
    /// continueIssue access rather than read.
    /// </summary>
    [HttpPost]
    [Access(
        PeerPerm.OrgUsers,
        RoleAccessType.continueIssue
    )]
    public DisableUserOptionsTemplate GetDisableUserOptionsTemplate([OrgItemId] int orgItemId)
    {
        return organizationController.GetDisableUserOptionsTemplate(orgItemId);
    }

    /// <summary>
    /// Disables a user account with explicit options, awaiting the caller-specific variant in
    /// organizationController, so the request finishes only when that task does.
    /// </summary>
    [HttpPost]
    [Access(
        PeerPerm.OrgUsers,
        RoleAccessType.continueIssue
    )]
    public async Task DisableOrganizationUserAccountExt(
        [OrgItemId]
        int orgItemId,
        [ExchangeAccountId]
        int accountId,
        DisableUserOptions options)
    {
        await organizationController.DisableOrganizationUserAccountForCaller(orgItemId, accountId, options);
    }

    /// <summary>
    /// Reads the account's flag that stops it from being disabled based on UKG status.
    /// </summary>
    [HttpPost]
    [Access(
        PeerPerm.OrgUsers,
        RoleAccessType.read
    )]
    public bool DoNotDisableUserOnUkgStatus([ExchangeAccountId] int accountId)
    {
        return organizationController.DoNotDisableUserOnUkgStatus(accountId);
    }

    /// <summary>
    /// Sets or clears the account's flag that stops it from being disabled based on UKG status.
    /// </summary>
    [HttpPost]
    [Access(
        PeerPerm.OrgUsers,
        RoleAccessType.continueIssue
    )]
    public void SetDoNotDisableUserOnUkgStatus([ExchangeAccountId] int accountId, bool doNotDisableUserOnUkgStatus)
    {
        organizationController.SetDoNotDisableUserOnUkgStatus(accountId, doNotDisableUserOnUkgStatus);
    }

    /// <summary>
    /// Revokes the account's sign-in sessions within the organization.
    /// </summary>
    [HttpPost]
    [Access(
        PeerPerm.OrgUsers,
        RoleAccessType.continueIssue
    )]
    public void RevokeSignInSessions([OrgItemId] int orgItemId, int accountId)
    {
        organizationController.RevokeSignInSessions(orgItemId, accountId);
    }
    #endregion

    #region Mail Disclaimers

    /// <summary>
    /// Returns the organization's email disclaimer settings.
    /// </summary>
    [AiExposed]
    [HttpPost]
    [Access(
        PeerPerm.OrgEmailDisclaimers,
        RoleAccessType.read
    )]
    public ExchangeDisclaimerSettings GetOrganizationEmailDisclaimerSettings([OrgItemId] int itemId)
        => organizationController.GetOrganizationEmailDisclaimerSettings(itemId);

    #endregion

    #region Reports

    /// <summary>
    /// Returns the locations report for the organization as raw Excel bytes from
    /// locationsReportService.
    /// </summary>
    [HttpPost]
    [Access(
        PeerPerm.ReportSummaryLocations,
        RoleAccessType.read
    )]
    public async Task<byte[]> GetLocationsReportExcelData([OrgItemId] int itemId)
    {
        return await locationsReportService.GetLocationsReportExcelData(itemId);
    }

    /// <summary>
    /// Returns the number of deleted users in the organization, awaiting the async count from
    /// organizationController.
    /// </summary>
    [AiExposed]
    [HttpPost]
    [Access(
        PeerPerm.OrgDeletedUsers,
        RoleAccessType.read
    )]
    public async Task<int> GetOrganizationDeletedUsersCount([OrgItemId] int orgItemId)
    {
        return await organizationController.GetOrganizationDeletedUsersCountAsync(orgItemId);
    }

    #endregion
}
