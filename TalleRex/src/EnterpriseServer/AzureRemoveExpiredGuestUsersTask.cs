/*
 * Runs a scheduled job that removes expired Azure guest users and sends a report of the removal to
 * one configured address. DoWork looks up the owner of the task's package, logs the owner's user
 * name, has the guest users controller remove the users, and passes the returned report data with
 * owner and address to the report sender. Any exception is logged on the task and the end message
 * is written either way.
 */
namespace TalleRex.EnterpriseServer
{
    using System;

    public class AzureRemoveExpiredGuestUsersTask : SchedulerTask
    {
        private readonly Lazy<IPackageController> _packageController;
        private readonly Lazy<ITaskManager> _taskManager;
        private readonly Lazy<IGuestUsersController> _guestUsersController;

        public AzureRemoveExpiredGuestUsersTask(
            Lazy<IPackageController> packageController, 
            Lazy<ITaskManager> taskManager,
            Lazy<IGuestUsersController> guestUsersController)
        {
            this._packageController = packageController;
            this._guestUsersController = guestUsersController;
            this._taskManager = taskManager;
        }

        public override void DoWork()
        {
            try
            {
                this._taskManager.Value.Write($"Start {nameof(AzureRemoveExpiredGuestUsersTask)}");
                var topTask = this._taskManager.Value.TopTask;

                // The address is read before any removal, so a failure here means no removal is
                // attempted.
                var emailAddressToNotify = this._taskManager.Value.TopTask
                    .GetParamValue("EMAIL_ADDRESS_TO_NOTIFY").ToString();

                var owner = this._packageController.Value.GetPackageOwner(topTask.PackageId);
                this._taskManager.Value.WriteParameter("user", owner.Username);
                var reportData = this._guestUsersController.Value.RemoveExpiredAzureGuestUsers();
                this._guestUsersController.Value.SendRemoveExpiredAzureGuestUsersReport(owner, reportData, emailAddressToNotify);
            }
            catch (Exception ex)
            {
                this._taskManager.Value.WriteError(ex);
            }

            this._taskManager.Value.Write($"End {nameof(AzureRemoveExpiredGuestUsersTask)}");
        }
    }
}
