/*
 * Device update states numbered 1 to 5, leaving the default value 0 without a name.
 */
using TalleRex.EnterpriseServer;
using TalleRex.Portal.SkinControls;
using TalleRex.WebPortal;

namespace TalleRex.Portal.Code.Helpers
{
    public enum DeviceStatus
    {
        Ok = 1,
        MissingCriticalUpdates = 2,
        MissingOptionalUpdates = 3,
        NoInfo = 4,
        Updating = 5
    }
}
