using TalleRex.EnterpriseServer;
using TalleRex.EnterpriseServer.Base.DataBlocks;
using TalleRex.Portal.Code.Helpers.Email;
using TalleRex.Portal.SkinControls;
using TalleRex.EnterpriseServer.Base.DataBlocks.Devices;
using TalleRex.WebPortal;

namespace TalleRex.Portal.Code.Helpers
{
    /// <summary>
    /// Starts at 1, so an unset value of 0 matches no status.
    /// </summary>
    public enum DeviceStatus
    {
        Ok = 1,
        MissingCriticalUpdates = 2,
        MissingOptionalUpdates = 3,
        NoInfo = 4,
        Updating = 5
    }
}
