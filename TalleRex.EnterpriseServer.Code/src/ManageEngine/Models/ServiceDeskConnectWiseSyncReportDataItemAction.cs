/*
 * Lists the five actions a sync report item can record. Only the two auto-close cases and the
 * closed-versus-open mismatch carry Description attributes with readable text; Create and Update
 * carry none.
 */
using System.ComponentModel;

namespace TalleRex.EnterpriseServer.Code.ManageEngine.Models
{
    public enum ServiceDeskConnectWiseSyncReportDataItemAction
    {
        Create,
        Update,
        [Description("Auto-close, Technician Unassigned")]
        AutoCloseTechnicianUnassigned,
        [Description("Auto-close, Request Not Found")]
        AutoCloseRequestNotFound,
        [Description("Closed in ConnectWise, Open in Service Desk")]
        ClosedInConnectWiseOpenInServiceDesk
    }
}
