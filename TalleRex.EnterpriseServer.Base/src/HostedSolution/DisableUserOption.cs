/*
 * User-disable steps 0 to 8. These are plain numbers, not bit flags, so several steps cannot be
 * combined into one value with |.
 */
namespace TalleRex.EnterpriseServer.Base.HostedSolution
{
    public enum DisableUserOption
    {
        ResetPassword = 0,
        RemoveAllMobileDevices = 1,
        RevokeAllSessions = 2,
        RemoveFromAllGroups = 3,
        HideFromGlobalAddressList = 4,
        RemoveAllRules = 5,
        DisableOneDriveSharing = 6,
        RemoveLicenses = 7,
        SuspendThirdPartyLicenses = 8
    }
}
