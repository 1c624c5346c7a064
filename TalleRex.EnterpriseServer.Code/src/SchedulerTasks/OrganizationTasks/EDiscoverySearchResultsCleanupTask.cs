/*
 * Scheduled job that calls CleanupExpiredEDiscoverySearchResults once, between Start and End log
 * lines named after the runtime type. Ordinary errors are logged and swallowed so End is still
 * written. Cancellation propagates and skips the End line.
 */
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Tasks;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks.OrganizationTasks;

/// <inheritdoc />
public class EDiscoverySearchResultsCleanupTask : global::TalleRex.EnterpriseServer.Base.Scheduling.SchedulerTask
{
    private readonly Defer<IOrganizationController> _organizationController;
    private readonly ITaskManager _taskManager;

    /// <inheritdoc />
    public EDiscoverySearchResultsCleanupTask(ITaskManager taskManager, Defer<IOrganizationController> organizationController)
    {
        _taskManager = taskManager;
        _organizationController = organizationController;
    }

    /// <inheritdoc />
    public override async Task DoWorkAsync()
    {
        await Task.CompletedTask;

        // GetType().Name gives the runtime class name, so a subclass would log its own name.
        _taskManager.Write("Start " + GetType().Name);

        try
        {
            _organizationController.Value.CleanupExpiredEDiscoverySearchResults();
        }
        catch (OperationCanceledException)
        {
            throw;
        }
        catch (Exception ex)
        {
            _taskManager.WriteError(ex);
        }

        _taskManager.Write("End " + GetType().Name);
    }
}
