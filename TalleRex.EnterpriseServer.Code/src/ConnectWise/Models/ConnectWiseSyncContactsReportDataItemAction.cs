/*
 * Action taken on a synced contact in the report. Deactivate carries the description "Set
 * Inactive".
 */
using System.ComponentModel;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Models;

public enum ConnectWiseSyncContactsReportDataItemAction
{
    NoAction,
    Create,
    Update,
    [Description("Set Inactive")]
    Deactivate
}
