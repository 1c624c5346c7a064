/*
 * Runs a scheduled job that creates e-commerce invoices from Azure subscriptions for the top
 * task's package. It asks the subscriptions controller twice, once with the flag false and once
 * with it true, and queues a charge task only if either call produced invoices. Any exception is
 * written to the task log, and the end marker is written either way.
 */
using System;
using System.Linq;

namespace TalleRex.EnterpriseServer
{
    public class AzureInvoiceCreateTask : SchedulerTask
    {
        private readonly Lazy<IPackageController> _packageController;
        private readonly Lazy<IAzureSubscriptionsController> _azureSubscriptionsController;
        private readonly Lazy<IEcommerceController> _ecommerceController;
        private readonly Lazy<ITaskManager> _taskManager;

        public AzureInvoiceCreateTask(Lazy<IPackageController> packageController,
            Lazy<IAzureSubscriptionsController> azureSubscriptionsController, Lazy<ITaskManager> taskManager,
            Lazy<IEcommerceController> ecommerceController)
        {
            _ecommerceController = ecommerceController;
            _packageController = packageController;
            _azureSubscriptionsController = azureSubscriptionsController;
            _taskManager = taskManager;
        }

        public override void DoWork()
        {
            try
            {
                _taskManager.Value.Write("Start AzureInvoiceCreateTask");
                var topTask = _taskManager.Value.TopTask;

                var user = _packageController.Value.GetPackageOwner(topTask.PackageId);
                _taskManager.Value.WriteParameter("user", user.Username);

                // Both calls must finish before the check below. If either throws, no charge task
                // is queued for that run.
                var invoices = _azureSubscriptionsController.Value.CreateECommerceInvoices(topTask.PackageId, false);
                var reservationsInvoices = _azureSubscriptionsController.Value.CreateECommerceInvoices(topTask.PackageId, true);

                // Any invoice from either call is enough. A single charge task is queued, not one
                // per invoice.
                if (invoices.Any() || reservationsInvoices.Any())
                {
                    _ecommerceController.Value.AddChargeTask(true, false);
                }
            }
            catch (Exception ex)
            {
                _taskManager.Value.WriteError(ex);
            }
            // This sits outside the try, so the end marker is logged after both successful and
            // failed runs.
            _taskManager.Value.Write("End AzureInvoiceCreateTask");
        }
    }
}
