using System;

// Result types that the provider interfaces name.
namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD
{
    [Serializable]
    public class RiskySignInDeviceDetail
    {
        public string DeviceId { get; set; }

        public string OperatingSystem { get; set; }

        public string Browser { get; set; }

        public bool IsCompliant { get; set; }

        public bool IsManaged { get; set; }

        public string TrustType { get; set; }
    }

    /// <summary>Who raised a security alert: the product (Provider) and its maker (Vendor).</summary>
    [Serializable]
    public class SecurityAlertVendorInformation
    {
        public string Provider { get; set; }

        public string Vendor { get; set; }
    }
}
