/*
 * Scheduled job that builds an Excel report of an organization's distribution lists and mails it
 * to a configured address. It first checks that the package has an Exchange service; if it does
 * not, the job ends early and marks its schedule for removal. Otherwise it reads the email,
 * organization id and remove-after-run flag, fetches report data, turns non-empty data into Excel
 * bytes, and passes them to OrganizationUsersReportTask for sending. Errors are logged, and the
 * finally block deletes the schedule through the data provider when the flag is set.
 */
using System;
using System.Linq;
using TalleRex.Core.Common.HostedSolution;
using TalleRex.CoreEnterpriseServer;
using TalleRex.EnterpriseServer.Code.ExchangeOnline.Managers;
using TalleRex.EnterpriseServer.Code.Reports;
using TalleRex.EnterpriseServer.Extensions;

namespace TalleRex.EnterpriseServer
{
    public class ExchangeDistributionListsReportTask : SchedulerTask
    {
        private readonly Lazy<SecurityContext> _securityContext;
        private readonly Lazy<IPackageController> _packageController;
        private readonly Lazy<IOrganizationController> _organizationController;
        private readonly Lazy<IExchangeServerController> _exchangeServerController;
        private readonly Lazy<IDistributionListsExcelReportManager> _distributionListsExcelReportManager;
        private readonly Lazy<IUserController> _userController;
        private readonly Lazy<ITaskManager> _taskManager;
        private readonly Lazy<IDataProvider> _dataProvider;
        private readonly Lazy<IMailHelper> _mailHelper;

        public ExchangeDistributionListsReportTask(
            Lazy<SecurityContext> securityContext,
            Lazy<IPackageController> packageController,
            Lazy<IMailHelper> mailHelper,
            Lazy<IOrganizationController> organizationController,
            Lazy<IExchangeServerController> exchangeServerController,
            Lazy<ITaskManager> taskManager,
            Lazy<IDistributionListsExcelReportManager> distributionListsExcelReportManager,
            Lazy<IUserController> userController,
            Lazy<IDataProvider> dataProvider)
        {
            _securityContext = securityContext;
            _packageController = packageController;
            _organizationController = organizationController;
            _exchangeServerController = exchangeServerController;
            _distributionListsExcelReportManager = distributionListsExcelReportManager;
            _userController = userController;
            _taskManager = taskManager;
            _dataProvider = dataProvider;
            _mailHelper = mailHelper;
        }

        public override void DoWork()
        {
            // Starts as false, so an exception thrown before the flag is parsed keeps the
            // schedule.
            var removeScheduleAfterExecution = false;
            try
            {
                _taskManager.Value.Write("Start ExchangeDistributionListsReportTask");
                var taskParams = _taskManager.Value.TopTask;

                if (!_exchangeServerController.Value.CheckIfExchangeServiceExist(taskParams.PackageId))
                {
                    _taskManager.Value.Write(
                        $"Exchange service doesn't exist for package id:'{taskParams.PackageId}'. Removing sheduler...");
                    removeScheduleAfterExecution = true;
                    // This return still runs the finally block, which deletes the schedule, but it
                    // skips the closing "End" log line written after that block.
                    return;
                }

                // ToString throws NullReferenceException when either parameter value is null. The
                // catch logs it, and the schedule is kept because the flag is still false.
                string emailAddress = taskParams.GetParamValue("EMAIL").ToString();
                string organizationId = taskParams.GetParamValue("ORGANIZATION_ID").ToString();

                removeScheduleAfterExecution = Utils.ParseBool(taskParams.GetParamValue("REMOVE_SCHEDULE_AFTER_EXECUTION"), false);

                _taskManager.Value.WriteParameter("email", emailAddress);
                _taskManager.Value.WriteParameter("organizationId", organizationId);
                _taskManager.Value.WriteParameter("removeScheduleAfterExecution", removeScheduleAfterExecution);

                var packageOwner = _packageController.Value.GetPackageOwner(taskParams.PackageId);
                _taskManager.Value.WriteParameter("user", packageOwner.Username);

                string itemName = taskParams.ItemName;
                var organization = _organizationController.Value.GetOrganizationById(organizationId);
                // The controller takes the maximum result size as a string, so the number is
                // converted here.
                var maxResultSize = 3.ToString();
                var stats = _exchangeServerController.Value.GetDistributionListsReportData(organization.Id, maxResultSize);
                // An empty array stands for "no report". It stays empty when stats has no entries,
                // and the message is still sent with it.
                byte[] excelBytes = new byte[0];

                if (stats.Count > 0)
                {
                    // The report manager turns the stats into report content, and
                    // ExcelReportGenerator renders it; its output is copied into a byte array.
                    var generator = new ExcelReportGenerator(_distributionListsExcelReportManager.Value.GenerateReport(stats));
                    excelBytes = generator.Generate().ToArray();
                }

                LogExtension.SetItemName(itemName, _taskManager);

                if (excelBytes.Length == 0)
                {
                    _taskManager.Value.WriteWarning("This organization has no Distribution Lists");
                }

                // The sending logic lives in OrganizationUsersReportTask. A new instance is built
                // from the same Lazy objects this task holds, so both use the same task manager
                // and data provider.
                var reportTask = new OrganizationUsersReportTask(_securityContext,
                    _packageController,
                    _mailHelper,
                    _organizationController,
                    _userController,
                    _taskManager,
                    _dataProvider);
                
                // The last two arguments are literal keys. The Exchange Online variant of this
                // task passes a different first key and the same "DistributionList".
                reportTask.SendMessageWithAttachedReport(
                    packageOwner,
                    emailAddress,
                    excelBytes,
                    organizationId,
                    organization.Name,
                    "ExchangeDistributionListsReportLetter",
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
                    // The schedule is deleted through the data provider under the current security
                    // context's user id, not through the scheduler controller.
                    _dataProvider.Value.DeleteSchedule(
                        _securityContext.Value.User.UserId,
                        _taskManager.Value.TopTask.ScheduleId);
                }
            }

            _taskManager.Value.Write("End ExchangeDistributionListsReportTask");
        }
    }
}
