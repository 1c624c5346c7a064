/*
 * Holds the primary and secondary shared keys of an OMS workspace.
 */
namespace TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.AzureRM
{
    public class AzureOmsWorkspaceSharedKeys
    {
        public string PrimarySharedKey {get; set; }
        public string SecondarySharedKey { get; set; }
    }
}
