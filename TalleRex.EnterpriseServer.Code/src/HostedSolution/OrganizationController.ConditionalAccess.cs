using System.Collections.Generic;
using System.Data;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Base.o365;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using OrganizationAzureSecuritySettings = TalleRex.EnterpriseServer.Base.HostedSolution.OrganizationAzureSecuritySettings;
using ExchangeAccount = TalleRex.Providers.Base.HostedSolution.ExchangeAccount;
using ExchangeAccountType = TalleRex.Providers.Base.HostedSolution.ExchangeAccountType;
using System.Linq;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Tasks;
using Microsoft.Extensions.DependencyInjection;
using TalleRex.EnterpriseServer.Code.Background;

namespace TalleRex.EnterpriseServer.Code.HostedSolution;

/// <summary>
/// Members of the hidden Entra ID groups the organization's conditional access policies include (MFA enforcement,
/// legacy authentication block and the four identity protection policies): the whole group from the organization's
/// Azure security settings, or one account after its licences or location changed.
/// </summary>
public partial class OrganizationController
{
    private const string MfaEnforcementGroupName = "CYNEDEX MFA Enforcement";
    private const string BlockLegacyAuthenticationGroupName = "CYNEDEX Block Legacy Authentication Group";
    private const int ConditionalAccessGroupAttempts = 3;
    private const int ConditionalAccessGroupAttemptDelayMs = 5000;

    private IBackgroundController BackgroundController => _serviceProvider.GetRequiredService<IBackgroundController>();

    #region MFA enforcement

    /// <summary>
    /// With MFA enforced by the conditional access rule, the group holds the Microsoft 365 users of the chosen
    /// locations; given users' Entra ID levels, Entra ID Free users only when the settings include them.
    /// </summary>
    public void UpdateMFAGroupMembershipForConditionalAccessPolicy(int itemId, OrganizationAzureSecuritySettings azureSecuritySettings, Dictionary<int, SecurityComplianceUserEntraAdLevel> userEntraLevels = null)
    {
        if (azureSecuritySettings == null || !azureSecuritySettings.EmsSettingsEnforceMfaWithConditionalAccessRule)
            return;

        var users = ConditionalAccessUsersInScope(itemId, azureSecuritySettings.EmsSettingsEnforceMfaWithConditionalAccessRuleAllLocations ?? true,
            azureSecuritySettings.EmsSettingsEnforceMfaWithConditionalAccessRuleSelectedLocations, null);
        if (userEntraLevels != null && azureSecuritySettings.EmsSettingsIncludeEntraIdFreeUsersInMfaConditionalAccess != true)
            users = users.Where(u => !userEntraLevels.TryGetValue(u.AccountId, out var level) || level != SecurityComplianceUserEntraAdLevel.EntraIDFree).ToList();

        SetConditionalAccessGroupUsers(itemId, MfaEnforcementGroupName, users);
    }

    public void UpdateEnforceMFAConditionalAccessForO365User(int itemId, int accountId)
    {
        var account = _exchangeServerController.Value.GetAccount(itemId, accountId, false);
        if (account != null)
            UpdateEnforceMFAConditionalAccessForUser(itemId, account);
    }

    public void UpdateEnforceMFAConditionalAccessForUser(int itemId, ExchangeAccount account)
    {
        BackgroundController.Start<IOrganizationController>(x => x.UpdateEnforceMFAConditionalAccessForUserInternalBackground(itemId, account));
    }

    public void UpdateEnforceMFAConditionalAccessForUserInternalBackground(int itemId, ExchangeAccount account)
    {
        var settings = GetOrganizationAzureSecuritySettings(itemId);
        if (settings == null || !settings.EmsSettingsEnforceMfaWithConditionalAccessRule)
            return;

        UpdateConditionalAccessGroupMember(itemId, account, MfaEnforcementGroupName,
            IsInConditionalAccessScope(account, settings.EmsSettingsEnforceMfaWithConditionalAccessRuleAllLocations ?? true,
                settings.EmsSettingsEnforceMfaWithConditionalAccessRuleSelectedLocations, null));
    }

    #endregion

    #region Legacy authentication block

    public void UpdateGroupMembershipForBlockLegacyAuthenticationConditionalAccessPolicy(int itemId, OrganizationAzureSecuritySettings azureSecuritySettings)
    {
        if (azureSecuritySettings == null || !azureSecuritySettings.EmsSettingsBlockLegacyAuthentication)
            return;

        SetConditionalAccessGroupUsers(itemId, BlockLegacyAuthenticationGroupName,
            ConditionalAccessUsersInScope(itemId, azureSecuritySettings.EmsSettingsBlockLegacyAuthenticationAllLocations ?? true,
                azureSecuritySettings.EmsSettingsBlockLegacyAuthenticationSelectedLocations, null));
    }

    public Task UpdateGroupMembershipForBlockLegacyAuthenticationConditionalAccessPolicyAsync(int itemId, OrganizationAzureSecuritySettings azureSecuritySettings)
    {
        return Task.Run(() => UpdateGroupMembershipForBlockLegacyAuthenticationConditionalAccessPolicy(itemId, azureSecuritySettings));
    }

    public void UpdateBlockLegacyAuthenticationAccessForO365User(int itemId, int accountId)
    {
        var account = _exchangeServerController.Value.GetAccount(itemId, accountId, false);
        if (account != null)
            UpdateBlockLegacyAuthenticationAccessForUser(itemId, account);
    }

    public void UpdateBlockLegacyAuthenticationAccessForUser(int itemId, ExchangeAccount account)
    {
        BackgroundController.Start<IOrganizationController>(x => x.UpdateBlockLegacyAuthenticationAccessForUserInternalBackground(itemId, account));
    }

    public void UpdateBlockLegacyAuthenticationAccessForUserInternalBackground(int itemId, ExchangeAccount account)
    {
        var settings = GetOrganizationAzureSecuritySettings(itemId);
        if (settings == null || !settings.EmsSettingsBlockLegacyAuthentication)
            return;

        UpdateConditionalAccessGroupMember(itemId, account, BlockLegacyAuthenticationGroupName,
            IsInConditionalAccessScope(account, settings.EmsSettingsBlockLegacyAuthenticationAllLocations ?? true,
                settings.EmsSettingsBlockLegacyAuthenticationSelectedLocations, null));
    }

    #endregion

    #region Identity protection (Entra ID P2 users only)

    public void UpdateGroupMembershipForLowRiskySignInRequireMfaConditionalAccessPolicy(int itemId, OrganizationAzureSecuritySettings azureSecuritySettings, HashSet<int> accountIdsWithP2 = null)
    {
        if (azureSecuritySettings == null || !azureSecuritySettings.IdentityProtectionLowRiskySignInRequireMfaEnabled)
            return;
        UpdateIdentityProtectionGroup(itemId, AzureConstants.IdentityProtectionConditionalAccessPolicy.LowRiskySignInRequireMfa.AzureHiddenGroupName,
            azureSecuritySettings.IdentityProtectionLowRiskySignInRequireMfaAllUsers, azureSecuritySettings.IdentityProtectionLowRiskySignInRequireMfaSelectedLocations, accountIdsWithP2);
    }

    public Task UpdateGroupMembershipForLowRiskySignInRequireMfaConditionalAccessPolicyAsync(int itemId, OrganizationAzureSecuritySettings azureSecuritySettings, HashSet<int> accountIdsWithP2 = null)
    {
        return Task.Run(() => UpdateGroupMembershipForLowRiskySignInRequireMfaConditionalAccessPolicy(itemId, azureSecuritySettings, accountIdsWithP2));
    }

    public void UpdateIdentityProtectionLowRiskySignInRequireMfaForO365User(int itemId, int accountId)
    {
        var account = _exchangeServerController.Value.GetAccount(itemId, accountId, false);
        if (account != null)
            UpdateIdentityProtectionLowRiskySignInRequireMfaForUser(itemId, account);
    }

    public void UpdateIdentityProtectionLowRiskySignInRequireMfaForUser(int itemId, ExchangeAccount account)
    {
        BackgroundController.Start<IOrganizationController>(x => x.UpdateIdentityProtectionLowRiskySignInRequireMfaForUserInternalBackground(itemId, account));
    }

    public void UpdateIdentityProtectionLowRiskySignInRequireMfaForUserInternalBackground(int itemId, ExchangeAccount account)
    {
        var s = GetOrganizationAzureSecuritySettings(itemId);
        if (s == null || !s.IdentityProtectionLowRiskySignInRequireMfaEnabled)
            return;
        UpdateIdentityProtectionGroupMember(itemId, account, AzureConstants.IdentityProtectionConditionalAccessPolicy.LowRiskySignInRequireMfa.AzureHiddenGroupName,
            s.IdentityProtectionLowRiskySignInRequireMfaAllUsers, s.IdentityProtectionLowRiskySignInRequireMfaSelectedLocations);
    }

    public void UpdateGroupMembershipForLowRiskyUserRequirePwChangeConditionalAccessPolicy(int itemId, OrganizationAzureSecuritySettings azureSecuritySettings, HashSet<int> accountIdsWithP2 = null)
    {
        if (azureSecuritySettings == null || !azureSecuritySettings.IdentityProtectionLowRiskyUserRequirePwChangeEnabled)
            return;
        UpdateIdentityProtectionGroup(itemId, AzureConstants.IdentityProtectionConditionalAccessPolicy.LowRiskyUserRequirePwChange.AzureHiddenGroupName,
            azureSecuritySettings.IdentityProtectionLowRiskyUserRequirePwChangeAllUsers, azureSecuritySettings.IdentityProtectionLowRiskyUserRequirePwChangeSelectedLocations, accountIdsWithP2);
    }

    public Task UpdateGroupMembershipForLowRiskyUserRequirePwChangeConditionalAccessPolicyAsync(int itemId, OrganizationAzureSecuritySettings azureSecuritySettings, HashSet<int> accountIdsWithP2 = null)
    {
        return Task.Run(() => UpdateGroupMembershipForLowRiskyUserRequirePwChangeConditionalAccessPolicy(itemId, azureSecuritySettings, accountIdsWithP2));
    }

    public void UpdateIdentityProtectionLowRiskyUserRequirePwChangeForO365User(int itemId, int accountId)
    {
        var account = _exchangeServerController.Value.GetAccount(itemId, accountId, false);
        if (account != null)
            UpdateIdentityProtectionLowRiskyUserRequirePwChangeForUser(itemId, account);
    }

    public void UpdateIdentityProtectionLowRiskyUserRequirePwChangeForUser(int itemId, ExchangeAccount account)
    {
        BackgroundController.Start<IOrganizationController>(x => x.UpdateIdentityProtectionLowRiskyUserRequirePwChangeForUserInternalBackground(itemId, account));
    }

    public void UpdateIdentityProtectionLowRiskyUserRequirePwChangeForUserInternalBackground(int itemId, ExchangeAccount account)
    {
        var s = GetOrganizationAzureSecuritySettings(itemId);
        if (s == null || !s.IdentityProtectionLowRiskyUserRequirePwChangeEnabled)
            return;
        UpdateIdentityProtectionGroupMember(itemId, account, AzureConstants.IdentityProtectionConditionalAccessPolicy.LowRiskyUserRequirePwChange.AzureHiddenGroupName,
            s.IdentityProtectionLowRiskyUserRequirePwChangeAllUsers, s.IdentityProtectionLowRiskyUserRequirePwChangeSelectedLocations);
    }

    public void UpdateGroupMembershipForMedHighRiskySignInBlockConditionalAccessPolicy(int itemId, OrganizationAzureSecuritySettings azureSecuritySettings, HashSet<int> accountIdsWithP2 = null)
    {
        if (azureSecuritySettings == null || !azureSecuritySettings.IdentityProtectionMedHighRiskySignInBlockEnabled)
            return;
        UpdateIdentityProtectionGroup(itemId, AzureConstants.IdentityProtectionConditionalAccessPolicy.MedHighRiskySignInBlock.AzureHiddenGroupName,
            azureSecuritySettings.IdentityProtectionMedHighRiskySignInBlockAllUsers, azureSecuritySettings.IdentityProtectionMedHighRiskySignInBlockSelectedLocations, accountIdsWithP2);
    }

    public Task UpdateGroupMembershipForMedHighRiskySignInBlockConditionalAccessPolicyAsync(int itemId, OrganizationAzureSecuritySettings azureSecuritySettings, HashSet<int> accountIdsWithP2 = null)
    {
        return Task.Run(() => UpdateGroupMembershipForMedHighRiskySignInBlockConditionalAccessPolicy(itemId, azureSecuritySettings, accountIdsWithP2));
    }

    public void UpdateIdentityProtectionMedHighRiskySignInBlockForO365User(int itemId, int accountId)
    {
        var account = _exchangeServerController.Value.GetAccount(itemId, accountId, false);
        if (account != null)
            UpdateIdentityProtectionMedHighRiskySignInBlockForUser(itemId, account);
    }

    public void UpdateIdentityProtectionMedHighRiskySignInBlockForUser(int itemId, ExchangeAccount account)
    {
        BackgroundController.Start<IOrganizationController>(x => x.UpdateIdentityProtectionMedHighRiskySignInBlockForUserInternalBackground(itemId, account));
    }

    public void UpdateIdentityProtectionMedHighRiskySignInBlockForUserInternalBackground(int itemId, ExchangeAccount account)
    {
        var s = GetOrganizationAzureSecuritySettings(itemId);
        if (s == null || !s.IdentityProtectionMedHighRiskySignInBlockEnabled)
            return;
        UpdateIdentityProtectionGroupMember(itemId, account, AzureConstants.IdentityProtectionConditionalAccessPolicy.MedHighRiskySignInBlock.AzureHiddenGroupName,
            s.IdentityProtectionMedHighRiskySignInBlockAllUsers, s.IdentityProtectionMedHighRiskySignInBlockSelectedLocations);
    }

    public void UpdateGroupMembershipForMedHighRiskyUserBlockConditionalAccessPolicy(int itemId, OrganizationAzureSecuritySettings azureSecuritySettings, HashSet<int> accountIdsWithP2 = null)
    {
        if (azureSecuritySettings == null || !azureSecuritySettings.IdentityProtectionMedHighRiskyUserBlockEnabled)
            return;
        UpdateIdentityProtectionGroup(itemId, AzureConstants.IdentityProtectionConditionalAccessPolicy.MedHighRiskyUserBlock.AzureHiddenGroupName,
            azureSecuritySettings.IdentityProtectionMedHighRiskyUserBlockAllUsers, azureSecuritySettings.IdentityProtectionMedHighRiskyUserBlockSelectedLocations, accountIdsWithP2);
    }

    public Task UpdateGroupMembershipForMedHighRiskyUserBlockConditionalAccessPolicyAsync(int itemId, OrganizationAzureSecuritySettings azureSecuritySettings, HashSet<int> accountIdsWithP2 = null)
    {
        return Task.Run(() => UpdateGroupMembershipForMedHighRiskyUserBlockConditionalAccessPolicy(itemId, azureSecuritySettings, accountIdsWithP2));
    }

    public void UpdateIdentityProtectionMedHighRiskyUserBlockForO365User(int itemId, int accountId)
    {
        var account = _exchangeServerController.Value.GetAccount(itemId, accountId, false);
        if (account != null)
            UpdateIdentityProtectionMedHighRiskyUserBlockForUser(itemId, account);
    }

    public void UpdateIdentityProtectionMedHighRiskyUserBlockForUser(int itemId, ExchangeAccount account)
    {
        BackgroundController.Start<IOrganizationController>(x => x.UpdateIdentityProtectionMedHighRiskyUserBlockForUserInternalBackground(itemId, account));
    }

    public void UpdateIdentityProtectionMedHighRiskyUserBlockForUserInternalBackground(int itemId, ExchangeAccount account)
    {
        var s = GetOrganizationAzureSecuritySettings(itemId);
        if (s == null || !s.IdentityProtectionMedHighRiskyUserBlockEnabled)
            return;
        UpdateIdentityProtectionGroupMember(itemId, account, AzureConstants.IdentityProtectionConditionalAccessPolicy.MedHighRiskyUserBlock.AzureHiddenGroupName,
            s.IdentityProtectionMedHighRiskyUserBlockAllUsers, s.IdentityProtectionMedHighRiskyUserBlockSelectedLocations);
    }

    /// <summary>Identity protection needs Entra ID P2: the group holds the P2-licensed users in scope (all users, or those of the selected locations).</summary>
    private void UpdateIdentityProtectionGroup(int itemId, string groupName, bool? allUsers, int[] selectedLocations, HashSet<int> accountIdsWithP2)
    {
        accountIdsWithP2 ??= GetAccountIdsWithResourceGroup(itemId, O365ResourceGroups.MicrosoftEntraIDP2);
        SetConditionalAccessGroupUsers(itemId, groupName, ConditionalAccessUsersInScope(itemId, allUsers ?? true, selectedLocations, accountIdsWithP2));
    }

    private void UpdateIdentityProtectionGroupMember(int itemId, ExchangeAccount account, string groupName, bool? allUsers, int[] selectedLocations)
    {
        var accountIdsWithP2 = GetAccountIdsWithResourceGroup(itemId, O365ResourceGroups.MicrosoftEntraIDP2);
        UpdateConditionalAccessGroupMember(itemId, account, groupName, IsInConditionalAccessScope(account, allUsers ?? true, selectedLocations, accountIdsWithP2));
    }

    #endregion

    #region Shared

    /// <summary>The organization's Microsoft 365 user accounts (mailboxes and users) a conditional access group covers.</summary>
    private List<ExchangeAccount> ConditionalAccessUsersInScope(int itemId, bool allLocations, IEnumerable<int> selectedLocations, HashSet<int> onlyAccountIds)
    {
        var accounts = ObjectUtils.CreateListFromDataReader<ExchangeAccount>(_dataProvider.SearchExchangeAccountsByTypes(_securityContext.User.UserId, itemId,
            ToAccountTypesParameter(new[] { ExchangeAccountType.Mailbox, ExchangeAccountType.User }), nameof(ExchangeAccount.IsO365Account), "1", null));
        return accounts.Where(a => IsInConditionalAccessScope(a, allLocations, selectedLocations, onlyAccountIds)).ToList();
    }

    private static bool IsInConditionalAccessScope(ExchangeAccount account, bool allLocations, IEnumerable<int> selectedLocations, HashSet<int> onlyAccountIds)
    {
        return account.IsO365Account
            && (allLocations || (selectedLocations != null && selectedLocations.Contains(account.OrganizationLocationId)))
            && (onlyAccountIds == null || onlyAccountIds.Contains(account.AccountId));
    }

    /// <summary>Replaces the hidden group's members.</summary>
    private void SetConditionalAccessGroupUsers(int itemId, string groupName, IEnumerable<ExchangeAccount> members)
    {
        _microsoftOnlineServicesController.Value.SetO365GroupUsers(itemId, groupName, members.ToList(), ConditionalAccessGroupAttempts, ConditionalAccessGroupAttemptDelayMs);
    }

    /// <summary>Adds the account to the hidden group when it is in scope, else removes it.</summary>
    private void UpdateConditionalAccessGroupMember(int itemId, ExchangeAccount account, string groupName, bool inScope)
    {
        if (inScope)
            _microsoftOnlineServicesController.Value.AddUserToO365GroupMember(itemId, groupName, account, ConditionalAccessGroupAttempts, ConditionalAccessGroupAttemptDelayMs);
        else
            _microsoftOnlineServicesController.Value.RemoveMemberFromO365Group(itemId, groupName, account);
    }

    #endregion
}
