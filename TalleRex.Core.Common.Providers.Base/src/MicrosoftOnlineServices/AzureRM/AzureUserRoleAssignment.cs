/*
 * Records which role a user holds by principal name and display name, with a Locked flag.
 */
namespace TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.AzureRM
{
    public class AzureUserRoleAssignment
    {
        public string UserPrincipalName { get; set; }
        public string UserDisplayName { get; set; }
        public string RoleName { get; set; }
        public bool Locked { get; set; }
    }
}
