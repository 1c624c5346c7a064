/*
 * Builds an Excel report of location IP addresses and mails it to EMAIL_ADDRESS_TO_NOTIFY. It uses
 * the package owner's "LocationsIPAddressesReportLetter" template. Without that address the task
 * only logs a hint and stops. Exceptions are logged, and the finally block writes the end marker
 * on every path.
 */
using System;
using System.Collections.Generic;
using TalleRex.EnterpriseServer.Extensions;
using TalleRex.EnterpriseServer.Code.SchedulerTasks.Helpers;
using TalleRex.EnterpriseServer.Code.Servers;

namespace TalleRex.EnterpriseServer
{
    public class LocationsIPAddressesReportTask : SchedulerTask
    {
        /// <summary>
        /// This is the file name the report gets as an email attachment.
        /// </summary>
        private const string ReportName = "LocationsIPAddressesReport.xlsx";
        
        public override void DoWork()
        {
            TaskManager.Write("Start LocationsIPAddressesReportTask");
            try
            {
                var task = TaskManager.TopTask;
                LogExtension.SetItemName(task.ItemName);

                var emailToNotify = task.GetStringParameter("EMAIL_ADDRESS_TO_NOTIFY", "");
                // A blank address ends the run early. The finally block still writes the end
                // marker.
                if (string.IsNullOrWhiteSpace(emailToNotify))
                {
                    TaskManager.Write("Please make sure you setup parameter:'EMAIL_ADDRESS_TO_NOTIFY and than run task again.");
                    return;
                }

                // The default is false. The flag is passed unchanged to the report generator.
                var includeAllIpAddresses = task.GetBoolParameter("INCLUDE_ALL_IP_ADDRESSES", false);

                TaskManager.WriteParameter("EMAIL_ADDRESS_TO_NOTIFY", emailToNotify);
                TaskManager.WriteParameter("INCLUDE_ALL_IP_ADDRESSES", includeAllIpAddresses);

                //check package
                var packageOwner = PackageController.GetPackageOwner(task.PackageId);
                TaskManager.WriteParameter("user", packageOwner.Username);

                var report = IPAddressesReportLogic.GenerateLocationsIPAddressesShedulerTaskReportExcel(includeAllIpAddresses);
                
                var excelFiles = new List<System.Net.Mail.Attachment>();
                MailHelper.AddExcelAttachment(excelFiles, ReportName, report);
                // The package owner supplies the template context for the message, while the
                // attachment goes to the configured address.
                MailHelper.SendMessageWithAttachedReport(packageOwner, "LocationsIPAddressesReportLetter", emailToNotify, excelFiles);
            }
            catch (Exception ex)
            {
                TaskManager.WriteError(ex);
            }
            finally
            {
                TaskManager.Write("End LocationsIPAddressesReportTask");
            }
        }
    }
}
