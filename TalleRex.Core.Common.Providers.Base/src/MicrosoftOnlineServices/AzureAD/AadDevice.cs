/*
 * Holds a device display name and a compliance flag that may be null.
 */
namespace TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.AzureAD
{
    public class AadDevice
    {
        public bool? IsCompliant { get; set; }
        public string DisplayName { get; set; }
    }
}
