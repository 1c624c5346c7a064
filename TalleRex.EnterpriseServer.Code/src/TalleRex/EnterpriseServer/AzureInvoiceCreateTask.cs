/*
 * Scheduled job that creates e-commerce invoices for the top task's package and queues a charge
 * task when any were produced. Exceptions are logged, not rethrown, so the end message is still
 * written.
 */
using TalleRex.EnterpriseServer.Code.Common;
using System;
using System.Linq;

namespace TalleRex.EnterpriseServer
{
    public class AzureInvoiceCreateTask : SchedulerTask
    {
        public override void DoWork()
        {
            try
            {
                TaskManager.Write("Start AzureInvoiceCreateTask");

                var topTask = TaskManager.TopTask;
                var user = PackageController.GetPackageOwner(topTask.PackageId);
                TaskManager.WriteParameter("user", user.Username);

                var creditCustomersInvoices = AzureSubscriptionsController.CreateECommerceInvoices(topTask.PackageId, false);
                var bankTransferCustomersInvoices = AzureSubscriptionsController.CreateECommerceInvoices(topTask.PackageId, true);
                // A charge task is queued only if at least one of the two invoice sets is
                // non-empty; when no new invoices exist, nothing is charged.
                if (creditCustomersInvoices.Any() || bankTransferCustomersInvoices.Any())
                {
                    Singleton<EcommerceController>.Inst.AddChargeTask(true, false);
                }
            }
            catch (Exception ex)
            {
                TaskManager.WriteError(ex);
            }

            TaskManager.Write("End AzureInvoiceCreateTask");
        }
    }
}
