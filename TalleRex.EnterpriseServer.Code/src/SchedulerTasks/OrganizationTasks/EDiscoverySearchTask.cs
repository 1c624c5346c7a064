/*
 * Runs one eDiscovery search whose request id comes from the top background task's parameters,
 * logging the id before calling RunEDiscoverySearch. Non-cancellation errors are logged and End is
 * still written; cancellation propagates.
 */
using System.Globalization;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.Tasks;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks.OrganizationTasks;

/// <inheritdoc />
public class EDiscoverySearchTask : global::TalleRex.EnterpriseServer.Base.Scheduling.SchedulerTask
{
    private readonly Defer<IMicrosoftOnlineServicesController> _microsoftOnlineServicesController;
    private readonly ITaskManager _taskManager;

    /// <inheritdoc />
    public EDiscoverySearchTask(ITaskManager taskManager, Defer<IMicrosoftOnlineServicesController> microsoftOnlineServicesController)
    {
        _taskManager = taskManager;
        _microsoftOnlineServicesController = microsoftOnlineServicesController;
    }

    /// <inheritdoc />
    public override async Task DoWorkAsync()
    {
        await Task.CompletedTask;
        try
        {
            _taskManager.Write("Start EDiscoverySearchTask");

            // Parsed with the invariant culture. A missing parameter throws NullReferenceException
            // and a non-numeric one throws FormatException; either is logged and no search is run.
            var eDiscoverySearchRequestId = int.Parse(_taskManager.TopTask.GetParamValue(ScheduleTaskParamters.EDiscoverySearchTask.SearchRequestIdParameter).ToString(), CultureInfo.InvariantCulture);
            _taskManager.WriteParameter("SearchRequestId", eDiscoverySearchRequestId);

            _microsoftOnlineServicesController.Value.RunEDiscoverySearch(eDiscoverySearchRequestId);
        }
        catch (OperationCanceledException)
        {
            throw;
        }
        catch (Exception ex)
        {
            _taskManager.WriteError(ex);
        }
        _taskManager.Write("End EDiscoverySearchTask");
    }
}
