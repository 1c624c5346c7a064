using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using OrganizationUser = TalleRex.Providers.Base.HostedSolution.OrganizationUser;
using System.Linq;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;

namespace TalleRex.EnterpriseServer.Code.HostedSolution;

/// <summary>Two-factor requirements of panel and organization users, and the migration destination's users.</summary>
public partial class OrganizationController
{
    #region Two-factor requirement

    /// <summary>
    /// Whether an organization user must sign in with a second factor: the password policy of the
    /// organization's owner (the TalleRex policy's require-two-factor part), as UserController reads it.
    /// </summary>
    public bool GetTwoFactorRequiredByLogin(string login)
    {
        var itemId = GetOrganizationItemIdByLogin(login);
        if (!itemId.HasValue)
            return false;

        var org = GetOrganization(itemId.Value);
        var package = org == null ? null : _packageController.Value.GetPackage(org.PackageId);
        return package != null && _userController.Value.IsTwoFactorProviderRequired(package.UserId);
    }

    /// <summary>Whether the signed-in user must use a second factor (the user's password policy).</summary>
    public bool GetTwoFactorRequired()
    {
        return _userController.Value.IsCurrentUserTwoFactorProviderRequired();
    }

    /// <summary>
    /// The provider the signed-in user's policy requires: null when no second factor is required, an
    /// empty string when one is required with no provider set.
    /// </summary>
    public string GetTwoFactorRequiredDefault()
    {
        if (!_userController.Value.IsCurrentUserTwoFactorProviderRequired())
            return null;

        var userId = _securityContext.User.UserId;
        var text = _userController.Value.GetUserSettings(userId, UserSettings.TalleRex_POLICY)?[UserSettings.TALLEREX_POLICY_PASSWORD_POLICY];
        return UserPasswordPolicyHelper.ParseUserPasswordPolicy(text)?.MfaProvider ?? string.Empty;
    }

    #endregion

    #region Tenant migration

    /// <summary>
    /// The users of the organization this one migrates to (its general settings' migration mode and
    /// destination organization); none when no migration is set up.
    /// </summary>
    public OrganizationUser[] GetMigrationDestinationUsers(int orgItemId)
    {
        var settings = GetOrganizationGeneralSettings(orgItemId);
        if (settings == null || settings.OrgMigrationModeEnabled != true || !settings.OrgMigrationModeDestinationOrgItemId.HasValue)
            return Array.Empty<OrganizationUser>();

        return GetOrganizationUsers(settings.OrgMigrationModeDestinationOrgItemId.Value).ToArray();
    }

    #endregion
}
