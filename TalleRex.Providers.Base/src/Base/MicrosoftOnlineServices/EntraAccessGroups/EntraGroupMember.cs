/*
 * Identifies one member of an Entra group by object id, user principal name and display name.
 */
namespace TalleRex.Providers.Base.MicrosoftOnlineServices.EntraAccessGroups
{
    public class EntraGroupMember
    {
        public string ObjectId { get; set; }

        public string UserPrincipalName { get; set; }

        public string DisplayName { get; set; }
    }
}
