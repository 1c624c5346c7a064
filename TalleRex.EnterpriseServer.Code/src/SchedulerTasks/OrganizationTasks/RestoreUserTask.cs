/*
 * Restores an organization user account as a one-time scheduled job. The public constants give the
 * task id and parameter names that callers use when scheduling it. DoWorkAsync turns the
 * parameters into a RestoreUserTaskExecuteDataModel and passes it to the organization controller.
 * The one-time schedule is then deleted whether the run succeeds, fails or is cancelled, and
 * OnCancel deletes it as well.
 */
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Scheduling.Models;
using TalleRex.EnterpriseServer.Base.Tasks;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using System;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Code.Tasks;
using Newtonsoft.Json;
using TalleRex.EnterpriseServer.Code.SchedulerTasks.Helpers;
using TalleRex.EnterpriseServer.Base.Scheduling;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks.OrganizationTasks
{
    public class RestoreUserTask : SchedulerTask
    {
        public const string TaskId = "SCHEDULE_TASK_RESTORE_USER";

        public const string ItemIdParam = "ITEM_ID";

        public const string AccountIdParam = "ACCOUNT_ID";

        public const string RestoredByIdParam = "RESTORED_BY_ID";

        public const string SelectedLicenseOfferIdsParam = "SELECTED_LICENSE_OFFER_IDS";

        public const string ConfirmBillableSeatsParam = "CONFIRM_BILLABLE_SEATS";

        public const string RestoredAccountLinkParam = "RESTORED_ACCOUNT_LINK";

        private readonly Defer<IOrganizationController> _organizationController;
        private readonly ITaskManager _taskManager;

        public RestoreUserTask(Defer<IOrganizationController> organizationController, ITaskManager taskManager)
        {
            _taskManager = taskManager;
            _organizationController = organizationController;

        }

        public override async Task DoWorkAsync()
        {
            // Nothing else in the method is awaited, and this keeps the async override without an
            // async warning.
            await Task.CompletedTask;
            BackgroundTask oneTimeExecutionContext = _taskManager.TopTask;
            try
            {
                _taskManager.Write("Start RestoreUserTask");

                // Convert.ToInt32 gives 0 for a missing (null) value and throws FormatException
                // for text that is not a number, which the catch below logs.
                int accountId = Convert.ToInt32(oneTimeExecutionContext.GetParamValue(AccountIdParam), global::System.Globalization.CultureInfo.InvariantCulture);

                int itemId = Convert.ToInt32(oneTimeExecutionContext.GetParamValue(ItemIdParam), global::System.Globalization.CultureInfo.InvariantCulture);

                int restoredById = Convert.ToInt32(oneTimeExecutionContext.GetParamValue(RestoredByIdParam), global::System.Globalization.CultureInfo.InvariantCulture);

                // Convert.ToString gives an empty string for a missing value, so the empty checks
                // below cover an absent parameter.
                string selectedLicenseOfferIds = Convert.ToString(oneTimeExecutionContext.GetParamValue(SelectedLicenseOfferIdsParam), global::System.Globalization.CultureInfo.InvariantCulture);

                string confirmBillableSeats = Convert.ToString(oneTimeExecutionContext.GetParamValue(ConfirmBillableSeatsParam), global::System.Globalization.CultureInfo.InvariantCulture);
                // Empty means false. "True" or "false" in any case parse normally, and any other
                // text throws FormatException.
                bool confirmBillableSeatsValue = !string.IsNullOrEmpty(confirmBillableSeats) && Convert.ToBoolean(confirmBillableSeats, global::System.Globalization.CultureInfo.InvariantCulture);
                string restoredAccountLink = Convert.ToString(oneTimeExecutionContext.GetParamValue(RestoredAccountLinkParam), global::System.Globalization.CultureInfo.InvariantCulture);

                var inputData = new RestoreUserTaskExecuteDataModel
                {
                    AccountId = accountId,
                    ItemId = itemId,
                    RestoredBy = restoredById,

                    SelectedLicenseOfferIds = string.IsNullOrEmpty(selectedLicenseOfferIds) ? new string[] { } : selectedLicenseOfferIds.Split(','),
                    ConfirmBillableSeats = confirmBillableSeatsValue,
                    RestoredAccountLink = restoredAccountLink
                };

                _taskManager.WriteParameter("Input data", JsonConvert.SerializeObject(inputData, Formatting.Indented));

                // The controller call is synchronous, so the work finishes before the finally
                // block runs.
                _organizationController.Value.RestoreUserTaskExecute(inputData);
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
            }
            finally
            {
                _taskManager.TryDeleteOneTimeSchedule(oneTimeExecutionContext);
            }

            _taskManager.Write("End RestoreUserTask");
        }

        /// <summary>
        /// Cancellation can come without DoWorkAsync reaching its finally block, so the schedule is
        /// removed here too.
        /// </summary>
        public override void OnCancel(BackgroundTask backgroundTask)
        {
            base.OnCancel(backgroundTask);
            _taskManager.TryDeleteOneTimeSchedule(backgroundTask);
        }
    }
}
