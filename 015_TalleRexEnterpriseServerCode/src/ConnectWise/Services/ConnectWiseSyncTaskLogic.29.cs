using TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Services
{
    public partial class ConnectWiseSyncTaskLogic : IConnectWiseSyncTaskLogic
    {
    }
}
