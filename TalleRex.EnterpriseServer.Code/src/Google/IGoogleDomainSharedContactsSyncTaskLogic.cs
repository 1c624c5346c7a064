/*
 * Single entry point that runs the domain shared contacts sync from its input model.
 */
using TalleRex.EnterpriseServer.Code.Google.Models;

namespace TalleRex.EnterpriseServer.Code.Google
{
    public interface IGoogleDomainSharedContactsSyncTaskLogic
    {
        void Run(GoogleDomainSharedContactsSyncTaskInputDataModel inputData);
    }
}
