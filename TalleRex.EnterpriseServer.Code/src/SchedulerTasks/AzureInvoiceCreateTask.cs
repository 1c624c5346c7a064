/*
 * Runs as a scheduled job that creates e-commerce invoices for one organization's Azure
 * subscriptions in the task's package and, when any invoice is returned, queues a charge task. The
 * organization comes from the ORGANIZATION_ITEM_ID task parameter, and the package owner is looked
 * up only to log its username.
 */
using TalleRex.Base;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Code.Ecommerce;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Scheduling;
using TalleRex.EnterpriseServer.Code.SchedulerTasks.Helpers;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks;

/// <summary>
/// Represents task that creates Azure invoice
/// </summary>
public class AzureInvoiceCreateTask : SchedulerTask
{
    private readonly Defer<IAzureSubscriptionsController> _azureSubscriptionsController;
    private readonly Defer<IEcommerceController> _ecommerceController;
    private readonly Defer<IPackageController> _packageController;
    private readonly ITaskManager _taskManager;
    public AzureInvoiceCreateTask(
        Defer<IPackageController> packageController,
        Defer<IAzureSubscriptionsController> azureSubscriptionsController,
        ITaskManager taskManager,
        Defer<IEcommerceController> ecommerceController)
    {
        _ecommerceController = ecommerceController;
        _packageController = packageController;
        _azureSubscriptionsController = azureSubscriptionsController;
        _taskManager = taskManager;
    }

    public override async Task DoWorkAsync()
    {
        await Task.CompletedTask;
        try
        {
            var taskManager = _taskManager;
            taskManager.Write("Start AzureInvoiceCreateTask");

            // check task parameters
            var task = _taskManager.TopTask;
            // Read through the shared parameter helper, which receives the task manager and the
            // extra value 80 as given.
            var organizationItemId = ScheduleTaskParametersHelper.GetIntParameter(task, "ORGANIZATION_ITEM_ID", _taskManager, 80);
            var user = _packageController.Value.GetPackageOwner(task.PackageId);
            _taskManager.WriteParameter("user", user.Username);

            // check if invoices were made,
            if (_azureSubscriptionsController.Value.CreateECommerceInvoices(task.PackageId, organizationItemId).Any())
                _ecommerceController.Value.AddChargeTask(true, false);
        }
        catch (OperationCanceledException)
        {
            // Cancellation is rethrown so a stopped task ends immediately; unlike other failures,
            // it also skips the end message below.
            throw;
        }
        catch (Exception ex)
        {
            // Any other error is logged and swallowed, so the task still writes its end message
            // and finishes normally.
            _taskManager.WriteError(ex);
        }
        _taskManager.Write("End AzureInvoiceCreateTask");
    }
}
