/*
 * Holds optional hardware facts about a device, each nullable so an unknown value stays distinct
 * from false or zero.
 */
using TalleRex.EnterpriseServer.Base.WindowsAgent.DeviceHealth;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent.DeviceHealth
{
    public class HardwareContext
    {
        public bool? TpmPresent { get; set; }
        public bool? IsSsd { get; set; }
        public double? TotalRamGb { get; set; }
        public bool? Win11CompatibleCpu { get; set; }
        public bool? SecureBootOn { get; set; }
        public double? AgeYears { get; set; }
    }
}
