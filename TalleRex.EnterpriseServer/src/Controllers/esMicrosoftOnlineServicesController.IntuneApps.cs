/*
 * Exposes Intune device-policy export, Intune device and compliance profile pushes, and Intune app
 * management as POST actions on the partial esMicrosoftOnlineServicesController. Every action
 * passes its arguments unchanged to the method of the same name on the
 * _microsoftOnlineServicesController field and hands back that method's result, so the work beyond
 * routing and the attribute checks happens in that object. Each action's Access attributes pair a
 * PeerPerm with a RoleAccessType: reads use See, and writes use Create, Edit or Delete. Where
 * present, OrgItemId attributes mark the argument that carries the organization. This file keeps
 * no state of its own and needs no particular order of calls.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using TalleRex.Base.Access;
using TalleRex.EnterpriseServer.Base.Intune;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.ParameterAttributes;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.Base.MvcWebApi.Attributes;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Base;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Base.Users.PeerRoles;

namespace TalleRex.EnterpriseServer.Controllers;

public partial class esMicrosoftOnlineServicesController : ControllerBase
{
    /// <summary>
    /// Returns the byte array that the delegate builds from a whole device-settings object. All
    /// three Access attributes ask only for See level, the same level the read actions below use.
    /// </summary>
    [HttpPost]
    [Access(PeerPerm.OrganizationProfileSettingsEdit, RoleAccessType.See)]
    [Access(PeerPerm.OrganizationUserSettingsEditPassword, RoleAccessType.See)]
    [Access(PeerPerm.OrganizationProfileSettingsProfileAccountSettingsEdit, RoleAccessType.See)]
    public async Task<byte[]> ExportIntuneDevicesPolicyFromDeviceSettings(DeviceIntuneSettings settings)
    {
        return await _microsoftOnlineServicesController.ExportIntuneDevicesPolicyFromDeviceSettings(settings);
    }

    /// <summary>
    /// Does the same export, but from a bare array of template settings plus a platform value. It
    /// has the same three See-level Access attributes as the action above, and both arguments reach
    /// the delegate as received.
    /// </summary>
    [HttpPost]
    [Access(PeerPerm.OrganizationProfileSettingsEdit, RoleAccessType.See)]
    [Access(PeerPerm.OrganizationUserSettingsEditPassword, RoleAccessType.See)]
    [Access(PeerPerm.OrganizationProfileSettingsProfileAccountSettingsEdit, RoleAccessType.See)]
    public async Task<byte[]> ExportIntuneDevicesPolicy(IntuneDeviceTemplateSetting[] settings,
        IntuneSettingsPlatformType platform)
    {
        return await _microsoftOnlineServicesController.ExportIntuneDevicesPolicy(settings, platform);
    }

    /// <summary>
    /// Here orgItemId is a non-nullable int with a bare OrgItemId attribute, unlike the nullable
    /// filters in the app region, so a caller always names one organization. The action needs Edit
    /// level on profile settings.
    /// </summary>
    [AiExposed("Intune — Pushes the Intune settings of the organization's device settings profile (templateId = the profile's settings id) to the organization's Microsoft 365 tenant as its Intune configuration profile, with its assignment. UpdateDeviceSettingsProfileValues already does this when it changes the Intune section; use this to push again, e.g. after a failed push.")]
    [HttpPost]
    [Access(PeerPerm.OrganizationProfileSettingsEdit, RoleAccessType.Edit)]
    public async Task SyncIntuneDevicesTemplateSettings(
        [OrgItemId] int orgItemId,
        int templateId)
    {
        await _microsoftOnlineServicesController.SyncIntuneDevicesTemplateSettings(orgItemId, templateId);
    }

    /// <summary>
    /// Handles the compliance section with the same argument shape and Edit-level Access attribute
    /// as the device-profile push above. Nothing here links the two, so either can be called
    /// without the other.
    /// </summary>
    [AiExposed("Intune — Pushes the Intune compliance settings of the organization's device settings profile (templateId = the profile's settings id) to the organization's Microsoft 365 tenant as its compliance policy, with its assignment. UpdateDeviceSettingsProfileValues already does this when it changes the compliance section; use this to push again.")]
    [HttpPost]
    [Access(PeerPerm.OrganizationProfileSettingsEdit, RoleAccessType.Edit)]
    public async Task SyncIntuneComplianceTemplateSettings(
        [OrgItemId] int orgItemId,
        int templateId)
    {
        await _microsoftOnlineServicesController.SyncIntuneComplianceTemplateSettings(orgItemId, templateId);
    }

    #region IntuneApp

    /// <summary>
    /// Gets an Intune app.
    /// </summary>
    /// <param name="orgItemId"> OrgItemId is an filter. Null value requires administrator access</param>
    /// <param name="id"> Identifier</param>
    [HttpPost]
    [Access(PeerPerm.SettingsEdit, RoleAccessType.See)]
    [Access(PeerPerm.OrganizationItemsEdit, RoleAccessType.See)]
    [AiExposed]
    public async Task<IntuneApp> GetIntuneApp([OrgItemId(PeerPerm.OrganizationItemsEdit, NullRequiresAdmin = true)] int? orgItemId, int id)
    {
        // Both the nullable filter and the id go through as they are, so any handling of a null
        // orgItemId rests with the delegate and the OrgItemId attribute.
        return await _microsoftOnlineServicesController.GetIntuneApp(orgItemId, id);
    }

    /// <summary>
    /// Gets Intune app list.
    /// </summary>
    /// <param name="orgItemId">OrgItemId is an filter. Null value requires administrator access</param>
    [HttpPost]
    [Access(PeerPerm.SettingsEdit, RoleAccessType.See)]
    [Access(PeerPerm.OrganizationItemsEdit, RoleAccessType.See)]
    [AiExposed]
    public async Task<List<IntuneApp>> GetIntuneApps([OrgItemId(PeerPerm.OrganizationItemsEdit, NullRequiresAdmin = true)] int? orgItemId)
    {
        return await _microsoftOnlineServicesController.GetIntuneApps(orgItemId);
    }

    /// <summary>
    /// Creates an Intune app
    /// </summary>
    /// <param name="intuneApp">Item object</param>
    /// <returns>Created item identifier</returns>
    [HttpPost]
    [Access(PeerPerm.SettingsEdit, RoleAccessType.Create)]
    [Access(PeerPerm.OrganizationItemsEdit, RoleAccessType.Create)]
    public async Task<int> CreateIntuneApp([OrgItemId(PeerPerm.OrganizationItemsEdit, RoleAccessType.Create, NullRequiresAdmin = true)] IntuneApp intuneApp)
    {
        // The OrgItemId attribute sits on the IntuneApp object itself rather than on an int, at
        // Create level. Only the object reaches the delegate, and the int the delegate returns is
        // passed back.
        return await _microsoftOnlineServicesController.CreateIntuneApp(intuneApp);
    }

    /// <summary>
    /// Updates an Intune app
    /// </summary>
    /// <param name="intuneApp">Item object</param>
    [HttpPost]
    [Access(PeerPerm.SettingsEdit, RoleAccessType.Edit)]
    [Access(PeerPerm.OrganizationItemsEdit, RoleAccessType.Edit)]
    public async Task UpdateIntuneApp([OrgItemId(PeerPerm.OrganizationItemsEdit, RoleAccessType.Edit, NullRequiresAdmin = true)] IntuneApp intuneApp)
    {
        // Takes the same shape as create, but at Edit level. Nothing is returned, so a caller
        // learns of failure only through an exception raised by the delegate, which the await
        // rethrows.
        await _microsoftOnlineServicesController.UpdateIntuneApp(intuneApp);
    }

    /// <summary>
    /// Deletes an Intune app
    /// </summary>
    /// <param name="orgItemId"> OrgItemId is an filter. Null value requires administrator access</param>
    /// <param name="id"> Identifier</param>
    [HttpPost]
    [Access(PeerPerm.SettingsEdit, RoleAccessType.Delete)]
    [Access(PeerPerm.OrganizationItemsEdit, RoleAccessType.Delete)]
    public async Task DeleteIntuneApp([OrgItemId(PeerPerm.OrganizationItemsEdit, RoleAccessType.Delete, NullRequiresAdmin = true)] int? orgItemId, int id)
    {
        await _microsoftOnlineServicesController.DeleteIntuneApp(orgItemId, id);
    }

    /// <summary>
    /// Detaches an Intune app.
    /// </summary>
    /// <param name="orgItemId"> OrgItemId is an filter. Null value requires administrator access</param>
    /// <param name="id"> Identifier</param>
    [HttpPost]
    [Access(PeerPerm.SettingsEdit, RoleAccessType.Delete)]
    [Access(PeerPerm.OrganizationItemsEdit, RoleAccessType.Delete)]
    public async Task DetachIntuneApp([OrgItemId(PeerPerm.OrganizationItemsEdit, RoleAccessType.Delete, NullRequiresAdmin = true)] int? orgItemId, int id)
    {
        // Shares the Delete level and the arguments of DeleteIntuneApp but calls DetachIntuneApp
        // on the delegate instead; in this file the two actions differ only there.
        await _microsoftOnlineServicesController.DetachIntuneApp(orgItemId, id);
    }

    /// <summary>
    /// Synchronizes apps status.
    /// </summary>
    /// <param name="orgItemId"> OrgItemId is an filter. Null value requires administrator access</param>
    /// <param name="skipNotChangedApps">Skip applications that have not changed status since last synchronization</param>
    [HttpPost]
    [Access(PeerPerm.SettingsEdit, RoleAccessType.Edit)]
    [Access(PeerPerm.OrganizationItemsEdit, RoleAccessType.Edit)]
    public async Task SyncIntuneApps([OrgItemId(PeerPerm.OrganizationItemsEdit, RoleAccessType.Edit, NullRequiresAdmin = true)] int? orgItemId,
        bool skipNotChangedApps)
    {
        // skipNotChangedApps is forwarded as given, and a null orgItemId reaches the delegate
        // unchanged.
        await _microsoftOnlineServicesController.SyncIntuneApps(orgItemId, skipNotChangedApps);
    }


    /// <summary>
    /// The reconcile actions take a single id and no orgItemId argument, so the one Access
    /// attribute is their only gate in this file. This one passes an account id.
    /// </summary>
    [HttpPost]
    [Access(PeerPerm.AccountsItemsEdit, RoleAccessType.Edit)]
    public async Task ReconcileAccountIntuneAppMemberships(int accountId)
    {
        await _microsoftOnlineServicesController.ReconcileAccountIntuneAppMemberships(accountId);
    }

    /// <summary>
    /// Keyed by app id instead of account id, and gated by SettingsEdit rather than
    /// AccountsItemsEdit.
    /// </summary>
    [HttpPost]
    [Access(PeerPerm.SettingsEdit, RoleAccessType.Edit)]
    public async Task ReconcileIntuneAppAccountMemberships(int intuneAppId)
    {
        await _microsoftOnlineServicesController.ReconcileIntuneAppAccountMemberships(intuneAppId);
    }

    /// <summary>
    /// This AiExposed attribute is separated from HttpPost by a blank line but still applies to the
    /// method. The read is keyed only by accountId and has no orgItemId argument.
    /// </summary>
    [AiExposed]

    [HttpPost]
    [Access(PeerPerm.AccountsItemsEdit, RoleAccessType.See)]
    public async Task<List<IntuneAppMembershipStatus>> GetAccountIntuneAppMembershipStatuses(int accountId)
    {
        return await _microsoftOnlineServicesController.GetAccountIntuneAppMembershipStatuses(accountId);
    }

    /// <summary>
    /// Looks up statuses by app rather than by account, and unlike the action above it takes a
    /// nullable orgItemId with its own OrgItemId attribute at See level on SettingsEdit.
    /// </summary>
    [AiExposed]

    [HttpPost]
    [Access(PeerPerm.SettingsEdit, RoleAccessType.See)]
    public async Task<List<IntuneAppMembershipStatus>> GetIntuneAppAccountMembershipStatuses([OrgItemId(PeerPerm.SettingsEdit, RoleAccessType.See, NullRequiresAdmin = true)] int? orgItemId, int intuneAppId)
    {
        return await _microsoftOnlineServicesController.GetIntuneAppAccountMembershipStatuses(orgItemId, intuneAppId);
    }

    /// <summary>
    /// Keyed by profileId and gated by the profile account-settings permission at Edit level.
    /// ReconcileIntuneAppPolicyMemberships below is its app-keyed counterpart under SettingsEdit.
    /// </summary>
    [HttpPost]
    [Access(PeerPerm.OrganizationProfileSettingsProfileAccountSettingsEdit, RoleAccessType.Edit)]
    public async Task ReconcilePolicyIntuneAppMemberships(int profileId)
    {
        await _microsoftOnlineServicesController.ReconcilePolicyIntuneAppMemberships(profileId);
    }

    [HttpPost]
    [Access(PeerPerm.SettingsEdit, RoleAccessType.Edit)]
    public async Task ReconcileIntuneAppPolicyMemberships(int intuneAppId)
    {
        await _microsoftOnlineServicesController.ReconcileIntuneAppPolicyMemberships(intuneAppId);
    }

    /// <summary>
    /// Returns statuses keyed by profile and has no orgItemId argument, like
    /// GetAccountIntuneAppMembershipStatuses.
    /// </summary>
    [AiExposed]

    [HttpPost]
    [Access(PeerPerm.OrganizationProfileSettingsProfileAccountSettingsEdit, RoleAccessType.See)]
    public async Task<List<IntuneAppMembershipStatus>> GetPolicyIntuneAppMembershipStatuses(int profileId)
    {
        return await _microsoftOnlineServicesController.GetPolicyIntuneAppMembershipStatuses(profileId);
    }

    /// <summary>
    /// Returns policy statuses keyed by app, with a nullable orgItemId like
    /// GetIntuneAppAccountMembershipStatuses.
    /// </summary>
    [AiExposed]

    [HttpPost]
    [Access(PeerPerm.SettingsEdit, RoleAccessType.See)]
    public async Task<List<IntuneAppMembershipStatus>> GetIntuneAppPolicyMembershipStatuses([OrgItemId(PeerPerm.SettingsEdit, RoleAccessType.See, NullRequiresAdmin = true)] int? orgItemId, int intuneAppId)
    {
        return await _microsoftOnlineServicesController.GetIntuneAppPolicyMembershipStatuses(orgItemId, intuneAppId);
    }

    [AiExposed]

    [HttpPost]
    [Access(PeerPerm.SettingsEdit, RoleAccessType.See)]
    [Access(PeerPerm.OrganizationItemsEdit, RoleAccessType.See)]
    public bool IsIntuneAppLogoEnabled()
    {
        // This is the only action here that is not async, so the delegate's bool is returned
        // directly with no task to await.
        return _microsoftOnlineServicesController.IsIntuneAppLogoEnabled();
    }

    /// <summary>
    /// orgItemId is a non-nullable int here, so a logo can only be set within a named organization.
    /// The string the delegate returns is passed back unchanged.
    /// </summary>
    [HttpPost]
    [Access(PeerPerm.SettingsEdit, RoleAccessType.Edit)]
    [Access(PeerPerm.OrganizationItemsEdit, RoleAccessType.Edit)]
    public async Task<string> SetIntuneAppLogo([OrgItemId] int orgItemId, int intuneAppId, byte[] logo)
    {
        return await _microsoftOnlineServicesController.SetIntuneAppLogo(orgItemId, intuneAppId, logo);
    }

    /// <summary>
    /// Keyed only by intuneAppId, with no organization argument, and the logo bytes come back as
    /// the delegate returns them.
    /// </summary>
    [HttpPost]
    [Access(PeerPerm.SettingsEdit, RoleAccessType.See)]
    [Access(PeerPerm.OrganizationItemsEdit, RoleAccessType.See)]
    public async Task<byte[]> GetIntuneAppLogo(int intuneAppId)
    {
        return await _microsoftOnlineServicesController.GetIntuneAppLogo(intuneAppId);
    }

    /// <summary>
    /// Returns IntuneAppOrg items rather than IntuneApp. The ByAccountId and ByPolicyId variants
    /// below each add one key to the same nullable orgItemId filter.
    /// </summary>
    [AiExposed]

    [HttpPost]
    [Access(PeerPerm.SettingsEdit, RoleAccessType.See)]
    [Access(PeerPerm.OrganizationItemsEdit, RoleAccessType.See)]
    public async Task<List<IntuneAppOrg>> GetOrgIntuneApps([OrgItemId(PeerPerm.OrganizationItemsEdit, NullRequiresAdmin = true)] int? orgItemId)
    {
        return await _microsoftOnlineServicesController.GetOrgIntuneApps(orgItemId);
    }

    [AiExposed]

    [HttpPost]
    [Access(PeerPerm.SettingsEdit, RoleAccessType.See)]
    [Access(PeerPerm.OrganizationItemsEdit, RoleAccessType.See)]
    public async Task<List<IntuneAppOrg>> GetOrgIntuneAppsByAccountId([OrgItemId(PeerPerm.OrganizationItemsEdit, NullRequiresAdmin = true)] int? orgItemId, int accountId)
    {
        return await _microsoftOnlineServicesController.GetOrgIntuneAppsByAccountId(orgItemId, accountId);
    }

    /// <summary>
    /// Unlike the other two GetOrgIntuneApps actions, this one asks for
    /// OrganizationProfileSettingsEdit instead of SettingsEdit, alongside OrganizationItemsEdit.
    /// </summary>
    [AiExposed]

    [HttpPost]
    [Access(PeerPerm.OrganizationProfileSettingsEdit, RoleAccessType.See)]
    [Access(PeerPerm.OrganizationItemsEdit, RoleAccessType.See)]
    public async Task<List<IntuneAppOrg>> GetOrgIntuneAppsByPolicyId([OrgItemId(PeerPerm.OrganizationItemsEdit, NullRequiresAdmin = true)] int? orgItemId, int profileId)
    {
        return await _microsoftOnlineServicesController.GetOrgIntuneAppsByPolicyId(orgItemId, profileId);
    }

    [HttpPost]
    [Access(PeerPerm.SettingsEdit, RoleAccessType.Edit)]
    [Access(PeerPerm.OrganizationItemsEdit, RoleAccessType.Edit)]
    public async Task SetIntuneAppsToAccount([OrgItemId(PeerPerm.OrganizationItemsEdit, RoleAccessType.Edit, NullRequiresAdmin = true)] int? orgItemId, int accountId, List<int> appIds)
    {
        // appIds is passed through unchanged, including when it is empty. This file does no
        // de-duplication or validation of the ids.
        await _microsoftOnlineServicesController.SetIntuneAppsToAccount(orgItemId, accountId, appIds);
    }

    /// <summary>
    /// Does for a policy what SetIntuneAppsToAccount does for an account, gated by
    /// OrganizationProfileSettingsEdit instead of SettingsEdit.
    /// </summary>
    [HttpPost]
    [Access(PeerPerm.OrganizationProfileSettingsEdit, RoleAccessType.Edit)]
    [Access(PeerPerm.OrganizationItemsEdit, RoleAccessType.Edit)]
    public async Task SetIntuneAppsToPolicy([OrgItemId(PeerPerm.OrganizationItemsEdit, RoleAccessType.Edit, NullRequiresAdmin = true)] int? orgItemId, int profileId, List<int> appIds)
    {
        await _microsoftOnlineServicesController.SetIntuneAppsToPolicy(orgItemId, profileId, appIds);
    }

    /// <summary>
    /// Returns bare account ids for one app, the same kind of list that SetIntuneAppAccountIds
    /// below accepts.
    /// </summary>
    [AiExposed]

    [HttpPost]
    [Access(PeerPerm.SettingsEdit, RoleAccessType.See)]
    [Access(PeerPerm.OrganizationItemsEdit, RoleAccessType.See)]
    public async Task<List<int>> GetAccountIdsByIntuneAppId([OrgItemId(PeerPerm.OrganizationItemsEdit, NullRequiresAdmin = true)] int? orgItemId, int intuneAppId)
    {
        return await _microsoftOnlineServicesController.GetAccountIdsByIntuneAppId(orgItemId, intuneAppId);
    }

    /// <summary>
    /// accountIds is forwarded unchanged. This action and SaveIntuneAppUsers have identical
    /// attributes and arguments and differ only in which delegate method they call.
    /// </summary>
    [HttpPost]
    [Access(PeerPerm.SettingsEdit, RoleAccessType.Edit)]
    [Access(PeerPerm.OrganizationItemsEdit, RoleAccessType.Edit)]
    public async Task SetIntuneAppAccountIds([OrgItemId(PeerPerm.OrganizationItemsEdit, RoleAccessType.Edit, NullRequiresAdmin = true)] int? orgItemId, int intuneAppId, List<int> accountIds)
    {
        await _microsoftOnlineServicesController.SetIntuneAppAccountIds(orgItemId, intuneAppId, accountIds);
    }

    [HttpPost]
    [Access(PeerPerm.SettingsEdit, RoleAccessType.Edit)]
    [Access(PeerPerm.OrganizationItemsEdit, RoleAccessType.Edit)]
    public async Task SaveIntuneAppUsers([OrgItemId(PeerPerm.OrganizationItemsEdit, RoleAccessType.Edit, NullRequiresAdmin = true)] int? orgItemId, int intuneAppId, List<int> accountIds)
    {
        // Nothing in this file tells this call apart from SetIntuneAppAccountIds, so choosing
        // between them depends on the delegate's behaviour.
        await _microsoftOnlineServicesController.SaveIntuneAppUsers(orgItemId, intuneAppId, accountIds);
    }

    #endregion
}
