/*
 * Holds a workspace's primary and secondary shared keys.
 */
namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzureRM;

public class AzureOmsWorkspaceSharedKeys
{
    public string PrimarySharedKey { get; set; }
    public string SecondarySharedKey { get; set; }
}
