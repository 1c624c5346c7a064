/*
 * One role held by a user, given by principal and display name, with a Locked flag.
 */
namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzureRM;

public class AzureUserRoleAssignment
{
    public string UserPrincipalName { get; set; }
    public string UserDisplayName { get; set; }
    public string RoleName { get; set; }
    public bool Locked { get; set; }
}
