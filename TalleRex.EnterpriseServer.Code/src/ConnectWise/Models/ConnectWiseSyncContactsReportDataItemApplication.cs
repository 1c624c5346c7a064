using System.ComponentModel;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Models;

public enum ConnectWiseSyncContactsReportDataItemApplication
{
    [Description("ConnectWise")]
    ConnectWise,
    /// <summary>
    /// The member is named Cynedex but reports show "Control Panel".
    /// </summary>
    [Description("Control Panel")]
    Cynedex
}
