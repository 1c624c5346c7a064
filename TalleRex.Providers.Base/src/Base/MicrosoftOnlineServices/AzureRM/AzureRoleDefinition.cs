/*
 * Holds a role name and a Decription text.
 */
namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzureRM;

public class AzureRoleDefinition
{
    public string RoleName { get; set; }
    public string Decription { get; set; }
}
