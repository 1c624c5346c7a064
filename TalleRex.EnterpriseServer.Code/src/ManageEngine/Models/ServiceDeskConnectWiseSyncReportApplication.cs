/*
 * Lists the two applications named in sync reports. Their Description attributes hold readable
 * display names.
 */
using System.ComponentModel;

namespace TalleRex.EnterpriseServer.Code.ManageEngine.Models
{
    public enum ServiceDeskConnectWiseSyncReportApplication
    {
        [Description("ConnectWise")]
        ConnectWise,
        [Description("ManageEngine Service Desk Plus")]
        ManageEngineSdp
    }
}
