/*
 * Holds one device record from an Autopilot import, with identifiers, assigned user, serial
 * number, group tag, import status, and the hardware identifier as raw bytes.
 */
using System.ComponentModel.DataAnnotations;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD
{
    public class AutopilotImportedDevice
    {
        public string Id { get; set; }
        public string AssignedUserPrincipalName { get; set; }
        public byte[] HardwareIdentifier { get; set; }
        public string ImportId { get; set; }
        public string SerialNumber { get; set; }
        public string GroupTag { get; set; }
        public AutopilotDeviceImportStatus DeviceImportStatus { get; set; }
    }
}
