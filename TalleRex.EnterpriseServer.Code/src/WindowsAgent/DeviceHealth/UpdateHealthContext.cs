/*
 * Holds optional update and servicing facts about a device, each nullable so an unknown value
 * stays null instead of defaulting to false or zero, plus a free-text OS caption.
 */
using TalleRex.EnterpriseServer.Base.WindowsAgent.DeviceHealth;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent.DeviceHealth
{
    public class UpdateHealthContext
    {
        public bool? OsMeetsServicing { get; set; }
        public bool? HasFailedUpdates { get; set; }
        public bool? HasWuHealthError { get; set; }
        public bool? RebootPending { get; set; }
        public int? CriticalUpdateAgeDays { get; set; }
        public bool? WuPolicyGpoManaged { get; set; }
        public string OsCaption { get; set; }
    }
}
