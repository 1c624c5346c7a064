/*
 * Adds flat descriptive fields to the base compliance flag and display name: identity, operating
 * system, version, join type, ownership, management agent, dates and serial number. Groups,
 * Organization and CustomerName are single strings rather than collections.
 */
namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD
{
    public class ManagedDeviceInfo : AadDevice
    {
        public string DeviceId { get; set; }
        public string ObjectId { get; set; }
        public bool Enabled { get; set; }
        public string OperatingSystem { get; set; }
        public string Version { get; set; }
        public string JoinType { get; set; }
        public string Owner { get; set; }
        public string UserPrincipalName { get; set; }
        public string ManagementAgent { get; set; }
        /// <summary>
        /// Registered and Activity are nullable, so a device with no recorded date keeps null
        /// instead of a default value.
        /// </summary>
        public System.DateTimeOffset? Registered { get; set; }
        public System.DateTimeOffset? Activity { get; set; }
        public string Groups { get; set; }
        public string Organization { get; set; }
        public string CustomerName { get; set; }
        public string Ownership { get; set; }
        public string SerialNumber { get; set; }
    }
}
