/*
 * Base device shape with a nullable compliance flag and a display name, extended by
 * AadManagedDevice and ManagedDeviceInfo.
 */
using System.ComponentModel.DataAnnotations;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD
{
    public class AadDevice
    {
        public bool? IsCompliant { get; set; }
        public string DisplayName { get; set; }
    }
}
