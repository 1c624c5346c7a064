/*
 * Describes one Entra group by object id and display name plus five independent flags. The flags
 * are plain bools, so any flag left unset reads as false.
 */
namespace TalleRex.Providers.Base.MicrosoftOnlineServices.EntraAccessGroups
{
    public class EntraGroupInfo
    {
        public string ObjectId { get; set; }

        public string DisplayName { get; set; }

        public bool SecurityEnabled { get; set; }

        public bool MailEnabled { get; set; }

        public bool IsDynamicMembership { get; set; }

        public bool IsOnPremisesSynced { get; set; }

        public bool IsRoleAssignable { get; set; }
    }
}
