/*
 * Pairs a set of users with an array of permissions.
 */
namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzureInformationProtection;

public class CustomPermissions
{
    public string[] Users { get; set; }
    public Permission[] Permissions { get; set; }
}
