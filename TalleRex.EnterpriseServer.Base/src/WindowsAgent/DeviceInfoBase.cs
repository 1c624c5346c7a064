using System;

namespace TalleRex.EnterpriseServer.Base.WindowsAgent
{
    /// <summary>
    /// What identifies a managed device: its row id, organization, package, guid and name. The
    /// enterprise server hands it out where the caller asked by guid; DeviceInfo adds the rest.
    /// </summary>
    [Serializable]
    public partial class DeviceInfoBase
    {
        public int ID { get; set; }
        public int ItemID { get; set; }
        public int? PackageId { get; set; }
        public Guid Guid { get; set; }
        public string Name { get; set; }
        // The agent's info JSON (withInfo reads), which GetDevice(guid, withInfo) fills
        // (MicrosoftOnlineServicesController.TargetTenantDeviceSetup/.DefenderVulnerabilitiesAndAutopilotSync read the hardware hash from it).
        public string Info { get; set; }
    }
}
