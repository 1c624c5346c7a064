using TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Services.AzureImport
{
    // The parts of AzureIndexConnector read the constructor's fields under other names; these point at them.
    public partial class AzureIndexConnector
    {
        private IAzureIndexClient pen => _index;
        private IAzureIndexClient _client => _index;
        private IUserController peo => _userController;
        private IUserController _userSettingsService => _userController;
        private IEmbeddingService pep => _embeddingService;
        private ITaskManager peq => _taskManager;
        private ITaskManager _logger => _taskManager;
        private IConnectWiseController pes => _connectWiseController;
    }
}
