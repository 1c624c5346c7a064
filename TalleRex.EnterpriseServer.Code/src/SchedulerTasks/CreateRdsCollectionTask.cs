/*
 * Builds a Remote Desktop Services collection from the JSON RdsCollection in the DATA parameter. A
 * blank payload, or one that deserializes to null, is turned into an exception, so it takes the
 * same failure path as an error from CreateRdsCollectionTaskExecute. On failure the collection
 * named by COLLECTION_ID is cleaned up before the error is logged. Cancellation is rethrown
 * without cleanup, and the one-time schedule is deleted either way.
 */
using System;
using System.Threading.Tasks;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Code.Common.Extensions;
using TalleRex.EnterpriseServer.Code.SchedulerTasks.Helpers;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.RemoteDesktopServices;
using TalleRex.Providers.Base.RemoteDesktopServices;
using Newtonsoft.Json;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks
{
    public class CreateRdsCollectionTask : SchedulerTask
    {
        private readonly Defer<IRemoteDesktopServicesController> _remoteDesktopServicesController;
        private readonly ITaskManager _taskManager;

        public CreateRdsCollectionTask(Defer<IRemoteDesktopServicesController> remoteDesktopServicesController, ITaskManager taskManager)
        {
            _remoteDesktopServicesController = remoteDesktopServicesController;
            _taskManager = taskManager;
        }

        public override async Task DoWorkAsync()
        {
            // Returns at once; the rest of the method runs synchronously.
            await Task.CompletedTask;
            _taskManager.Write("Start CreateRdsCollectionTask");

            var topTask = _taskManager.TopTask;

            try
            {
                LogExtension.SetItemName(topTask.ItemName, _taskManager);
                var serializedData = ScheduleTaskParametersHelper.GetStringParameter(topTask, "DATA", _taskManager, string.Empty);
                RdsCollection rdsCollection = null;
                if (!string.IsNullOrWhiteSpace(serializedData))
                {
                    rdsCollection = JsonConvert.DeserializeObject<RdsCollection>(serializedData);
                }

                // Covers both a blank DATA and a payload that is the JSON literal null.
                if (rdsCollection == null)
                {
                    throw new Exception("Failed to load RDS Collection data");
                }

                _remoteDesktopServicesController.Value.CreateRdsCollectionTaskExecute(rdsCollection);
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // Cleanup uses the COLLECTION_ID parameter because the payload may not have
                // loaded; it is skipped when that parameter is missing.
                var collectionId = ScheduleTaskParametersHelper.GetIntParameter(topTask, "COLLECTION_ID", _taskManager, 0);
                if (collectionId > 0)
                {
                    // Runs before WriteError, so if cleanup throws, the original error is never
                    // logged and the cleanup exception leaves the method after the finally block.
                    _remoteDesktopServicesController.Value.CleanupRdsCollectionTaskExecute(collectionId);
                }
                _taskManager.WriteError(ex);
            }
            finally
            {
                _taskManager.TryDeleteOneTimeSchedule(topTask);
                _taskManager.Write("End CreateRdsCollectionTask");
            }
        }
    }
}
