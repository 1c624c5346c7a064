using System;

namespace TalleRex.EnterpriseServer.Base.WindowsAgent
{
    /// <summary>
    /// The edits of a device's local user that the panel sends to the device.
    /// </summary>
    public class DeviceLocalUserToUpdate
    {
        public Guid Id { get; set; }
        public string FullName { get; set; }
        public string Description { get; set; }
        public bool PasswordChangeable { get; set; }
        public bool PasswordExpired { get; set; }
        public bool PasswordExpires { get; set; }
        public bool Disabled { get; set; }
    }
}
