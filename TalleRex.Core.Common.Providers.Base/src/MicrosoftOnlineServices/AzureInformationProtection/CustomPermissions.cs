/*
 * Holds user strings alongside an array of Permission values.
 */
namespace TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.AzureInformationProtection
{
    public class CustomPermissions
    {
        public string[] Users { get; set; }
        public Permission[] Permissions { get; set; }
    }
}
