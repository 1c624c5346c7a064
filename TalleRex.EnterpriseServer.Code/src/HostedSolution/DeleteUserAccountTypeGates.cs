using TalleRex.Providers.Base.HostedSolution;

namespace TalleRex.EnterpriseServer.Code.HostedSolution;

/// <summary>
/// Which <see cref="ExchangeAccountType"/>s receive each group of teardown actions when a tenant user is deleted.
/// </summary>
/// <remarks>
/// The two delete paths dispatch the same per-type branches, each gated by one of these. <c>DeleteUserTask.Run</c> uses
/// <see cref="DisablesOnPremisesMailbox"/>, <see cref="KeepsOnPremisesMailboxArchive"/> and
/// <see cref="DeletesFromAdInDeletionTask"/>; <c>HostedOrganizationController.DeleteUser</c> uses
/// <see cref="DeletesFromAdInDeleteUser"/>.
/// </remarks>
internal static class DeleteUserAccountTypeGates
{
    /// <summary>
    /// Accounts which must have their on-premises Exchange mailbox disabled when they are deleted.
    /// </summary>
    /// <remarks>
    /// It is inverted so that a future <see cref="ExchangeAccountType"/> value defaults to disabled instead of being
    /// skipped. <c>SharedMailboxWithAdfsPassword</c> is a named exclusion.
    /// </remarks>
    public static bool DisablesOnPremisesMailbox(ExchangeAccountType accountType) =>
        !accountType.IsUserOrOnlineMailbox() &&
        accountType != ExchangeAccountType.SharedMailboxWithAdfsPassword;

    /// <remarks>
    /// This branch is not part of the disable set: it clears the archive object on a mailbox which survives its deletion.
    /// </remarks>
    public static bool KeepsOnPremisesMailboxArchive(ExchangeAccountType accountType, bool enableOnPremisesMailboxArchive) =>
        !accountType.IsUserOrOnlineMailbox() && enableOnPremisesMailboxArchive;

    /// <summary>
    /// Account types whose AD object the deletion task removes; this set is separate from the
    /// mailbox disable set.
    /// </summary>
    public static bool DeletesFromAdInDeletionTask(ExchangeAccountType accountType) =>
        accountType.IsUserOrOnlineMailbox() ||
        accountType == ExchangeAccountType.AdfsUser ||
        accountType == ExchangeAccountType.SharedMailboxWithAdfsPassword;

    /// <remarks>
    /// Unlike <see cref="DeletesFromAdInDeletionTask"/>, <see cref="ExchangeAccountType.SharedMailboxWithAdfsPassword"/>
    /// is not included here.
    /// </remarks>
    public static bool DeletesFromAdInDeleteUser(ExchangeAccountType accountType) =>
        accountType.IsUserOrOnlineMailbox() || accountType == ExchangeAccountType.AdfsUser;
}
