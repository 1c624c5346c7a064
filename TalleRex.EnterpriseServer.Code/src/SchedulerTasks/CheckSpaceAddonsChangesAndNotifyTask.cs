/*
 * Runs a scheduled job that mails the space addon changes of a package and marks them as notified.
 * DoWorkAsync reads the target address from the EMAIL_ADDRESS_TO_NOTIFY parameter and asks the
 * report logic for letter models, each carrying a customer and its addon history. It stops early
 * when there are no models or no address is set. For each model it sends a templated mail and
 * then, as a separate step, flags every history entry as processed. A failure for one customer or
 * one step is logged without stopping the rest.
 */
using System;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Base.Tasks;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Common.Extensions;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MailTemplate;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Packages.Reports;
using TalleRex.EnterpriseServer.Code.SchedulerTasks.Helpers;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.Base.Defer;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks
{
    public class CheckSpaceAddonsChangesAndNotifyTask : SchedulerTask
    {
        /// <summary>
        /// Produces the letter models for a package; each model holds a customer and the history
        /// entries to report.
        /// </summary>
        private readonly Defer<ICheckSpaceAddonsChangesReportLogic> _checkSpaceAddonsChangesReportLogic;
        private readonly Defer<IMailHelper> _mailHelper;
        private readonly Defer<IOrganizationController> _organizationController;
        private readonly Defer<IPackageController> _packageController;
        private readonly ITaskManager _taskManager;
        private readonly Defer<IUserController> _userController;

        public CheckSpaceAddonsChangesAndNotifyTask(
            ITaskManager taskManager,
            Defer<ICheckSpaceAddonsChangesReportLogic> checkSpaceAddonsChangesReportLogic,
            Defer<IUserController> userController,
            Defer<IOrganizationController> organizationController,
            Defer<IPackageController> packageController,
            Defer<IMailHelper> mailHelper)
        {
            _taskManager = taskManager;
            _checkSpaceAddonsChangesReportLogic = checkSpaceAddonsChangesReportLogic;
            _userController = userController;
            _organizationController = organizationController;
            _packageController = packageController;
            _mailHelper = mailHelper;
        }

        public override async Task DoWorkAsync()
        {
            await Task.CompletedTask;
            _taskManager.Write("Start CheckSpaceAddonsChangesAndNotifyTask");
            try
            {
                BackgroundTask topTask = _taskManager.TopTask;

                LogExtension.SetItemName(topTask.ItemName, _taskManager);

                // The last argument, "", is used when the parameter is absent; the blank check
                // below then turns it into a warning.
                var emailAddressToNotify = ScheduleTaskParametersHelper.GetStringParameter(topTask, "EMAIL_ADDRESS_TO_NOTIFY", _taskManager, "");
                _taskManager.WriteParameter("EMAIL_ADDRESS_TO_NOTIFY", emailAddressToNotify);

                // This owner is passed to SendMessageBasedOnTemplate for every letter, and its
                // user name is logged.
                var owner = _packageController.Value.GetPackageOwner(topTask.PackageId);
                _taskManager.WriteParameter("user", owner.Username);

                var model = _checkSpaceAddonsChangesReportLogic.Value.GetSpaceAddonsChangesFormattedForLetter(topTask.PackageId);

                // Changes are checked before the address, so an empty report ends quietly even
                // when no address is set.
                if (model.Count == 0)
                {
                    _taskManager.Write("No changes have been applied to space addons. No emails will be sent.");
                    return;
                }

                // With no address, nothing is sent and no history entry is marked processed by
                // this run.
                if (string.IsNullOrWhiteSpace(emailAddressToNotify))
                {
                    _taskManager.WriteWarning("Please make sure you setup parameter:'EMAIL_ADDRESS_TO_NOTIFY'. No emails will be sent.");
                    return;
                }

                foreach (var m in model)
                {
                    // Each customer's mail has its own try, so a failed send is logged with the
                    // customer's name and id and the loop moves on.
                    try
                    {
                        var hashTable = m.GetTemplateHashtable(_userController.Value, _organizationController.Value);
                        _mailHelper.Value.SendMessageBasedOnTemplate(owner, "SpaceAddonsHistoryNotificationLetter", emailAddressToNotify, hashTable);
                    }
                    catch (Exception ex)
                    {
                        _taskManager.WriteError(ex, $"Error on sending email about customer:'{m.Customer.UserName}'. Customer Id:'{m.Customer.Id}'.");
                    }
                    // Marking runs even when the mail above failed, so a customer whose send threw
                    // still has its entries flagged. A failure while marking leaves the rest of
                    // that customer's entries unflagged.
                    try
                    {
                        foreach (var spaceAddonInfo in m.History)
                        {
                            _packageController.Value.UpdatePackageAddonHistorySetNotificationProcessed(spaceAddonInfo.PackageId, spaceAddonInfo.PackageAddonId);
                        }
                    }
                    catch (Exception ex)
                    {
                        _taskManager.WriteError(ex, $"Error on updating processed messages for customer:'{m.Customer.UserName}'. Customer Id:'{m.Customer.Id}'.");
                    }
                }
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
                // Written on every exit, including the two early returns.
                _taskManager.Write("End CheckSpaceAddonsChangesAndNotifyTask");
            }
        }
    }
}
