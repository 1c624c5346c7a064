using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.Base.Access;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.Users.PeerRoles;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.Providers.Base.HostedSolution;

namespace TalleRex.EnterpriseServer.Code.HostedSolution;

/// <summary>
/// Which of the user-disable options are on by default in the control panel, and which ones a viewer is not allowed
/// to change.
/// </summary>
/// <remarks>
/// Sessions are revoked, mobile devices removed and the password reset by default. Licences stay with the account unless
/// an operator ticks the box deliberately.
/// </remarks>
public static class DisableUserOptionsPolicy
{
    /// <summary>
    /// The permission required to set a password when the account is disabled.
    /// </summary>
    public const PeerPerm SetPasswordPermission = PeerPerm.ResetPasswordAttempt;

    /// <summary>
    /// Off unless it is in <see cref="OnByDefault"/>.
    /// </summary>
    public static bool IsOnByDefault(DisableUserOption option) => OnByDefault.Contains(option);

    /// <summary>
    /// Builds the payload the control panel renders: the options selected by default and the ones locked for the viewer.
    /// </summary>
    public static DisableUserOptionsTemplate BuildTemplate(Func<PeerPerm, RoleAccessType, bool> hasPerm, PeerPermContext accountType)
    {
        ArgumentNullException.ThrowIfNull(hasPerm);

        return new()
        {
            IsAdmin = IsAdmin(accountType),
            CanSetPassword = hasPerm(SetPasswordPermission, RoleAccessType.Administrator),
            SelectedOptions = Enum.GetValues<DisableUserOption>().Where(IsOnByDefault).ToArray(),
            LockedOptions = LockedOptions(hasPerm)
        };
    }

    /// <summary>
    /// The options whose permission check returned <c>false</c> for the viewer.
    /// </summary>
    public static DisableUserOption[] LockedOptions(Func<PeerPerm, RoleAccessType, bool> hasPerm)
    {
        ArgumentNullException.ThrowIfNull(hasPerm);

        return StricterOptions
            .Where(o => !hasPerm(o.Value.Permission, o.Value.MinimumAccessType))
            .Select(o => o.Key)
            .OrderBy(o => o)
            .ToArray();
    }

    /// <summary>
    /// Overrides requested values the viewer is not entitled to.
    /// </summary>
    /// <remarks>
    /// Applied on the server independently of what the template reported. A locked option takes its default rather than
    /// the caller's value; an option left unspecified counts as <c>false</c>.
    /// </remarks>
    public static DisableUserOptions Normalize(DisableUserOptions requested, Func<PeerPerm, RoleAccessType, bool> hasPerm, PeerPermContext accountType)
    {
        ArgumentNullException.ThrowIfNull(requested);
        ArgumentNullException.ThrowIfNull(hasPerm);

        bool isAdmin = IsAdmin(accountType);
        DisableUserOption[] locked = LockedOptions(hasPerm);

        // A locked option ignores the request and takes its default. Both current locked options
        // are off by default, so they are forced to false.
        bool Pick(DisableUserOption option, bool? requestedValue) =>
            locked.Contains(option) ? IsOnByDefault(option) : requestedValue.GetValueOrDefault();

        // Computed first because Password depends on it.
        bool resetPassword = Pick(DisableUserOption.ResetPassword, requested.ResetPassword);

        return new DisableUserOptions
        {
            DisableUser = requested.DisableUser,
            // Only an administrator may set the ticket number and the reason.
            DisabledTicketNumber = isAdmin ? requested.DisabledTicketNumber : null,
            DisabledReason = isAdmin ? requested.DisabledReason : null,
            ResetPassword = resetPassword,
            // A password without the reset flag is dead data; drop it here rather than trust every consumer to look.
            Password = resetPassword && hasPerm(SetPasswordPermission, RoleAccessType.Administrator) ? requested.Password : null,
            RemoveAllMobileDevices = Pick(DisableUserOption.RemoveAllMobileDevices, requested.RemoveAllMobileDevices),
            RevokeAllSessions = Pick(DisableUserOption.RevokeAllSessions, requested.RevokeAllSessions),
            RemoveFromAllGroups = Pick(DisableUserOption.RemoveFromAllGroups, requested.RemoveFromAllGroups),
            HideFromGlobalAddressList = Pick(DisableUserOption.HideFromGlobalAddressList, requested.HideFromGlobalAddressList),
            RemoveAllRules = Pick(DisableUserOption.RemoveAllRules, requested.RemoveAllRules),
            DisableOneDriveSharing = Pick(DisableUserOption.DisableOneDriveSharing, requested.DisableOneDriveSharing),
            RemoveLicenses = Pick(DisableUserOption.RemoveLicenses, requested.RemoveLicenses),
            SuspendThirdPartyLicenses = Pick(DisableUserOption.SuspendThirdPartyLicenses, requested.SuspendThirdPartyLicenses)
        };
    }

    /// <summary>
    /// Generates a password that satisfies the organization's password policy, or <see langword="null"/> when there is no
    /// policy to satisfy.
    /// </summary>
    public static string? GeneratePassword(OrganizationPasswordSettings? settings, RandomPassword randomPassword)
    {
        ArgumentNullException.ThrowIfNull(randomPassword);

        // A maximum length of zero or below means no policy, so the caller gets null rather than a
        // password of length zero.
        if (settings == null || settings.MaximumLength <= 0)
        {
            return null;
        }

        var generated = randomPassword.GeneratePassword(
            settings.MaximumLength,
            settings.UppercaseLettersCount,
            settings.NumbersCount,
            settings.SymbolsCount);

        // An empty result from the generator is reported as null, so callers only need to check
        // one case.
        return string.IsNullOrEmpty(generated) ? null : generated;
    }

    private static bool IsAdmin(PeerPermContext accountType) => accountType == PeerPermContext.Administrator;

    private static readonly HashSet<DisableUserOption> OnByDefault =
    [
        DisableUserOption.ResetPassword,
        DisableUserOption.RemoveAllMobileDevices,
        DisableUserOption.RevokeAllSessions
    ];

    /// <summary>
    /// Options gated by a permission of their own, paired with the minimum access type required for it.
    /// </summary>
    private static readonly IReadOnlyDictionary<DisableUserOption, (PeerPerm Permission, RoleAccessType MinimumAccessType)> StricterOptions =
        new Dictionary<DisableUserOption, (PeerPerm, RoleAccessType)>
        {
            // Removing licences needs administrator access, while suspending third-party licences
            // only needs a system user.
            [DisableUserOption.RemoveLicenses] = (PeerPerm.License, RoleAccessType.Administrator),
            [DisableUserOption.SuspendThirdPartyLicenses] = (PeerPerm.ThirdPartyLicense, RoleAccessType.SysUser)
        };
}
