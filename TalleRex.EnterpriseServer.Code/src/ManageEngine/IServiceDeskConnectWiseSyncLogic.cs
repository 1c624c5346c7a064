/*
 * Declares a single asynchronous entry point that runs the Service Desk and ConnectWise sync from
 * one input data model.
 */
using TalleRex.EnterpriseServer.Code.ManageEngine.Models;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Code.ManageEngine
{
    public interface IServiceDeskConnectWiseSyncLogic
    {
        Task Run(ServiceDeskConnectWiseSyncTaskInputDataModel inputData);
    }
}
