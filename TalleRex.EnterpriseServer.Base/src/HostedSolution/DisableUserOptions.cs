/*
 * Options for disabling a user: DisableUser with a ticket number and reason, then one flag per
 * extra action, with Password beside ResetPassword.
 */
namespace TalleRex.EnterpriseServer.Base.HostedSolution
{
    public class DisableUserOptions
    {
        public bool DisableUser { get; set; }
        public string DisabledTicketNumber { get; set; }
        public string DisabledReason { get; set; }
        /// <summary>
        /// Each action flag is a nullable bool, so null stays distinct from an explicit false.
        /// </summary>
        public bool? RemoveAllMobileDevices { get; set; }
        public bool? RemoveAllRules { get; set; }
        public bool? ResetPassword { get; set; }
        public bool? RemoveFromAllGroups { get; set; }
        public bool? HideFromGlobalAddressList { get; set; }
        public string Password { get; set; }
        public bool? RevokeAllSessions { get; set; }
        public bool? DisableOneDriveSharing { get; set; }
        public bool? RemoveLicenses { get; set; }
        public bool? SuspendThirdPartyLicenses { get; set; }
    }
}
