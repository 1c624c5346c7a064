/*
 * Device record: display name and a nullable compliance flag that may be unknown.
 */
namespace TalleRex.Providers.MicrosoftOnlineServices.AzureAD
{
    public class AadDevice
    {
        public bool? IsCompliant { get; set; }

        public string DisplayName { get; set; }
    }
}
