/*
 * Outcomes in the ticket sync report. AutoClose carries the description "Auto-close".
 */
using System.ComponentModel;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Models;

public enum ConnectWiseSyncTicketsInfoReportDataItemAction
{
    Create,
    [Description("Auto-close")]
    AutoClose,
    Update,
    NotCreated
}
