/*
 * Builds an Excel report of IP addresses by location and emails it as an attachment when the
 * scheduler runs the task. DoWork reads its parameters from the current top task and resolves the
 * owner of the task's package. It then asks the report logic for the workbook bytes, wraps them as
 * an attachment and hands them to the mail helper together with the owner and recipient. Every
 * step logs through the task manager, and any failure is caught and logged rather than rethrown.
 */
using TalleRex.EnterpriseServer.Extensions;
using TalleRex.CoreEnterpriseServer;
using TalleRex.CoreEnterpriseServer.Code.Servers;
using TalleRex.EnterpriseServer.Code.SchedulerTasks.Helpers;
using System;
using System.Collections.Generic;
using System.Net.Mail;

namespace TalleRex.EnterpriseServer
{
    public class LocationsIPAddressesReportTask : SchedulerTask
    {
        /// <summary>
        /// Attachment file name passed to AddExcelAttachment.
        /// </summary>
        private const string ReportName = "LocationsIPAddressesReport.xlsx";

        /// <summary>
        /// Dependencies are held as Lazy, so none is created until DoWork first reads its Value.
        /// </summary>
        private readonly Lazy<ITaskManager> _taskManager;
        private readonly Lazy<IPackageController> _packageController;
        private readonly Lazy<IMailHelper> _mailHelper;
        private readonly Lazy<IIPAddressesReportLogic> _ipAddressesReportLogic;

        public LocationsIPAddressesReportTask(
            Lazy<ITaskManager> taskManager,
            Lazy<IPackageController> packageController,
            Lazy<IMailHelper> mailHelper,
            Lazy<IIPAddressesReportLogic> ipAddressesReportLogic)
        {
            _taskManager = taskManager;
            _packageController = packageController;
            _mailHelper = mailHelper;
            _ipAddressesReportLogic = ipAddressesReportLogic;
        }

        public override void DoWork()
        {
            _taskManager.Value.Write("Start LocationsIPAddressesReportTask");

            try
            {
                var topTask = _taskManager.Value.TopTask;
                topTask.ItemName.SetItemName(_taskManager);

                var emailAddressToNotify = ScheduleTaskParametersHelper.GetStringParameter(topTask, "EMAIL_ADDRESS_TO_NOTIFY", _taskManager,  string.Empty);
                // This task has no default address: a blank or whitespace value ends the run here,
                // and the finally block still logs the end line.
                if (string.IsNullOrWhiteSpace(emailAddressToNotify))
                {
                    _taskManager.Value.Write("Please make sure you setup parameter:'EMAIL_ADDRESS_TO_NOTIFY and than run task again.");
                    return;
                }

                // Falls back to false when the parameter is absent, and the flag is passed
                // unchanged to the report logic.
                var includeAllIpAddresses = ScheduleTaskParametersHelper.GetBoolParameter(topTask, "INCLUDE_ALL_IP_ADDRESSES", _taskManager, false);

                _taskManager.Value.WriteParameter("EMAIL_ADDRESS_TO_NOTIFY", emailAddressToNotify);
                _taskManager.Value.WriteParameter("INCLUDE_ALL_IP_ADDRESSES", includeAllIpAddresses);

                // The package owner is passed to the mail helper along with the recipient address,
                // so the run needs a package whose owner can be resolved.
                var taskOwner = _packageController.Value.GetPackageOwner(topTask.PackageId);
                _taskManager.Value.WriteParameter("user", taskOwner.Username);

                var reportData = _ipAddressesReportLogic.Value.GenerateLocationsIPAddressesShedulerTaskReportExcel(includeAllIpAddresses);

                var attachments = new List<Attachment>();
                _mailHelper.Value.AddExcelAttachment(attachments, ReportName, reportData);

                _mailHelper.Value.SendMessageWithAttachedReport(
                    taskOwner,
                    "LocationsIPAddressesReportLetter",
                    emailAddressToNotify,
                    attachments);
            }
            catch (Exception ex)
            {
                _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.Write("End LocationsIPAddressesReportTask");
            }
        }
    }
}
