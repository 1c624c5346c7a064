/*
 * Scheduled job that mails an Excel report of an Exchange Online organization's distribution
 * lists. It reads the target email, organization id and remove-after-run flag from the top task,
 * then resolves the package owner and the organization. It asks the report manager directly for
 * finished Excel bytes and passes them to OrganizationUsersReportTask for sending, even when they
 * are empty, after logging a warning. Errors are logged, and the schedule is deleted through the
 * data provider only when the flag was parsed as true.
 */
using System;
using TalleRex.CoreEnterpriseServer;
using TalleRex.EnterpriseServer.Code.ExchangeOnline.Managers;
using TalleRex.EnterpriseServer.Extensions;

namespace TalleRex.EnterpriseServer
{
    public class ExchangeOnlineDistributionListsReportTask : SchedulerTask
    {
        private readonly Lazy<SecurityContext> _securityContext;
        private readonly Lazy<IPackageController> _packageController;
        private readonly Lazy<IOrganizationController> _organizationController;
        private readonly Lazy<IDistributionListsExcelReportManager> _distributionListsExcelReportManager;
        private readonly Lazy<IUserController> _userController;
        private readonly Lazy<ITaskManager> _taskManager;
        private readonly Lazy<IDataProvider> _dataProvider;
        private readonly Lazy<IMailHelper> _mailHelper;

        public ExchangeOnlineDistributionListsReportTask(
            Lazy<SecurityContext> securityContext,
            Lazy<IPackageController> packageController,
            Lazy<IUserController> userController,
            Lazy<IOrganizationController> organizationController,
            Lazy<IDistributionListsExcelReportManager> distributionListsExcelReportManager,
            Lazy<ITaskManager> taskManager,
            Lazy<IDataProvider> dataProvider,
            Lazy<IMailHelper> mailHelper)
        {
            _mailHelper = mailHelper;
            _dataProvider = dataProvider;
            _taskManager = taskManager;
            _packageController = packageController;
            _organizationController = organizationController;
            _securityContext = securityContext;
            _distributionListsExcelReportManager = distributionListsExcelReportManager;
            _userController = userController;
        }

        public override void DoWork()
        {
            // Defaults to false, so a failure while reading the email or organization id leaves
            // the schedule in place.
            var removeScheduleAfterExecution = false;
            try
            {
                _taskManager.Value.Write("Start ExchangeOnlineDistributionListsReportTask");
                var taskParams = _taskManager.Value.TopTask;

                var emailAddress = taskParams.GetParamValue("EMAIL").ToString();
                var organizationId = taskParams.GetParamValue("ORGANIZATION_ID").ToString();

                removeScheduleAfterExecution = Utils.ParseBool(taskParams.GetParamValue("REMOVE_SCHEDULE_AFTER_EXECUTION"), false);

                _taskManager.Value.WriteParameter("email", emailAddress);
                _taskManager.Value.WriteParameter("organizationId", organizationId);
                _taskManager.Value.WriteParameter("removeScheduleAfterExecution", removeScheduleAfterExecution);

                var packageOwner = _packageController.Value.GetPackageOwner(taskParams.PackageId);
                _taskManager.Value.WriteParameter("user", packageOwner.Username);

                string itemName = taskParams.ItemName;
                var organization = _organizationController.Value.GetOrganizationById(organizationId);
                // No Exchange service check or separate stats step happens here. The manager
                // returns the Excel bytes in one call, keyed by the organization's numeric Id
                // rather than the string organizationId.
                var excelBytes = _distributionListsExcelReportManager.Value.GetReportExcelData(
                    organization.Id);

                // Records the task's item name through the shared task manager before any warning
                // is written.
                LogExtension.SetItemName(itemName, _taskManager);

                if (excelBytes.Length == 0)
                {
                    _taskManager.Value.WriteWarning("This organization has no Distribution Lists");
                }

                // Reuses the mail-sending code of OrganizationUsersReportTask by building an
                // instance from the same Lazy dependencies held here.
                var reportTask = new OrganizationUsersReportTask(_securityContext,
                    _packageController,
                    _mailHelper,
                    _organizationController,
                    _userController,
                    _taskManager,
                    _dataProvider);

                reportTask.SendMessageWithAttachedReport(
                    packageOwner,
                    emailAddress,
                    excelBytes,
                    organizationId,
                    organization.Name,
                    "ExchangeOnlineDistributionListsReportLetter",
                    "DistributionList");
            }
            catch (Exception ex)
            {
                _taskManager.Value.WriteError(ex);
            }
            finally
            {
                if (removeScheduleAfterExecution)
                {
                    // Because this runs in the finally block, the deletion also happens after a
                    // logged send failure, as long as the flag was already true.
                    _dataProvider.Value.DeleteSchedule(
                        _securityContext.Value.User.UserId,
                        _taskManager.Value.TopTask.ScheduleId);
                }
            }

            // This line is written after the finally block, so it is logged on both the success
            // path and the caught-error path.
            _taskManager.Value.Write("End ExchangeOnlineDistributionListsReportTask");
        }

    }
}
