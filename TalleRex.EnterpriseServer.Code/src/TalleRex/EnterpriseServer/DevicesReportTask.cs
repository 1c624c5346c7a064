/*
 * Builds an Excel report of Windows agent devices for the task's package and mails it as an
 * attachment. DoWork reads the recipients, subject, extra text and display flags, and builds the
 * list of report sections (includes), adding an agent version to compare against when one is
 * given. It fetches the filtered device statuses, writes the workbook to memory, and passes the
 * bytes and the same includes list to SendMessage. SendMessage attaches the workbook and fills the
 * "DevicesReportLetter" template. Any exception is logged and ends the run without being rethrown.
 */
namespace TalleRex.EnterpriseServer
{
    using TalleRex.EnterpriseServer.Base.WindowsAgent;
    using TalleRex.EnterpriseServer.Code.Common.Extensions;
    using TalleRex.EnterpriseServer.Code.HostedSolution;
    using TalleRex.EnterpriseServer.MailTemplate;
    using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Net.Mail;

    public class DevicesReportTask : SchedulerTask
    {
        public override void DoWork()
        {
            TaskManager.Write("Start DevicesReportTask");
            try
            {
                var task = TaskManager.TopTask;

                // The whole EMAIL value is passed to SendMessage as the recipient.
                var emailString = task.GetParamValue(DevicesReportParametersTask.EMAIL.ToString()).ToString();
                TaskManager.WriteParameter("email(s)", emailString);

                var subject = task.GetParamValue(DevicesReportParametersTask.SUBJECT.ToString()).ToString();
                TaskManager.WriteParameter("subject", subject);

                var additionalText = task.GetParamValue(DevicesReportParametersTask.ADDITIONAL_TEXT.ToString()).ToString();
                TaskManager.WriteParameter("additional text", additionalText);

                var user = PackageController.GetPackageOwner(task.PackageId);
                TaskManager.WriteParameter("user", user.Username);

                // Convert.ToBoolean accepts "True" or "False" in any letter case; other text
                // throws FormatException, which the outer catch logs.
                var showDriveInfo = Convert.ToBoolean(task.GetParamValue(DevicesReportParametersTask.SHOW_DRIVE_INFO.ToString()).ToString());
                TaskManager.WriteParameter("showDriveInfo", showDriveInfo);

                var showUnknownLocations = Convert.ToBoolean(task.GetParamValue(DevicesReportParametersTask.DEVICE_UNKNOWN_LOCATIONS.ToString()).ToString());
                TaskManager.WriteParameter("deviceUnknownLocations", showUnknownLocations);

                var showWindowNotActivated =
                    Convert.ToBoolean(task.GetParamValue(DevicesReportParametersTask.WINDOW_IS_NOT_ACTIVATED.ToString()).ToString());
                TaskManager.WriteParameter("windowsIsNotActivated", showWindowNotActivated);

                var includeAll = Convert.ToBoolean(task.GetParamValue(DevicesReportParametersTask.INCLUDE_ALL.ToString()).ToString());
                TaskManager.WriteParameter("includeAll", includeAll);

                // The section list drives the device query, the spreadsheet columns and the letter
                // model alike.
                var includes = new List<DevicesReportParametersTask>();

                if (includeAll)
                {
                    // With INCLUDE_ALL, every known section is taken without reading its own flag.
                    includes.AddRange(DevicesReportParametersTaskValues.GetParametersValues);
                }
                else
                {
                    foreach (var parameter in DevicesReportParametersTaskValues.GetParametersValues)
                    {
                        object paramRaw = task.GetParamValue(parameter.ToString());
                        // COMPARISON_AGENT_VERSION is always added at this point; every other
                        // section needs a non-null parameter that converts to true.
                        bool isParamExist = (parameter == DevicesReportParametersTask.COMPARISON_AGENT_VERSION) || ((paramRaw != null) && Convert.ToBoolean(paramRaw));
                        includes.AddIfTrue(parameter, isParamExist);

                        TaskManager.WriteParameter(parameter.ToString(), isParamExist.ToString());
                    }
                }

                var compareVersion = task.GetParamValue(DevicesReportParametersTask.COMPARISON_AGENT_VERSION.ToString())?.ToString();
                // Without a version to compare against, the comparison section is dropped in both
                // branches, so the query and report include it only when a version was given.
                if (String.IsNullOrEmpty(compareVersion))
                {
                    includes.Remove(DevicesReportParametersTask.COMPARISON_AGENT_VERSION);
                }

                TaskManager.WriteParameter("START GET_DEVICES_STATUSES:", DateTime.Now);

                // A value with a dot is parsed as-is, e.g. "10.2" gives 10.2. A bare number such
                // as "10" becomes Version(10, 0), because the Version string constructor needs at
                // least major and minor. Non-numeric text throws and is logged.
                DevicesStatusFiltered filterDevices =
                    WindowsAgentController.GetDevicesStatusFiltered(task.PackageId, includes,
                        String.IsNullOrEmpty(compareVersion)
                            ? null
                            : (compareVersion.Contains(".")
                                ? new Version(compareVersion) //major.minor
                                : new Version(int.Parse(compareVersion), 0)));
                TaskManager.WriteParameter("FINISHED GET_DEVICES_STATUSES:", DateTime.Now);

                TaskManager.WriteParameter("START GENERATE_DEVICES_REPORT:", DateTime.Now);
                // The workbook is generated once, and its bytes are reused for every message.
                MemoryStream memoryStream =
                    WindowsAgentController.GenerateDevicesReportExcelData(filterDevices, includes,
                        showDriveInfo);
                TaskManager.WriteParameter("FINISHED GENERATE_DEVICES_REPORT:", DateTime.Now);

                // The period title and the file name both use today's date, e.g.
                // DevicesReport_AllOrgs_ followed by yyyy-MM-dd and ".xlsx".
                string periodTitle = $"{DateTime.Now.Date:yyyy-MM-dd}";
                var reportFileName = $"DevicesReport_AllOrgs_{DateTime.Now.Date:yyyy-MM-dd}.xlsx";

                SendMessage(user, emailString, periodTitle, reportFileName,
                    memoryStream.ToArray(), filterDevices, includes, subject, additionalText);
            }
            catch (Exception ex)
            {
                TaskManager.WriteError(ex);
            }

            TaskManager.Write("End DevicesReportTask");
        }

        /// <summary>
        /// Sends the same report to each address in the list, trimming each one and logging start
        /// and finish times.
        /// </summary>
        void ProcessingEmails(List<string> emails, UserInfo user, string periodTitle, string reportFileName, byte[] reportData,
            DevicesStatusFiltered filterDevices, List<DevicesReportParametersTask> includes, string subject, string additionalText)
        {
            foreach (var email in emails)
            {
                TaskManager.WriteParameter("START PROCESSING EMAIL:", DateTime.Now);
                TaskManager.WriteParameter("EMAIL:", email);
                SendMessage(user, email.Trim(), periodTitle, reportFileName, reportData, filterDevices, includes, subject, additionalText);
                TaskManager.WriteParameter("FINISHED PROCESSING EMAIL:", DateTime.Now);
            }
        }

        /// <summary>
        /// The subject is the subjectReport argument when it is non-empty; otherwise it is the
        /// template subject, or an empty string if that is null. Placeholders are then evaluated
        /// against the letter model.
        /// </summary>
        private void SendMessage(UserInfo user, string email, string periodTitle, string reportFileName,
            byte[] reportData, DevicesStatusFiltered filterDevices, List<DevicesReportParametersTask> includes,
            string subjectReport, string additionalText)
        {
            TaskManager.WriteParameter("SendMessage to ", email);

            var attachments = new List<Attachment>();
            PrepareExcelAttachment(reportFileName, reportData, attachments);

            //load mail template
            MailTemplateItem template = UserController.GetMailTemplate(user.UserId, "DevicesReportLetter");

            string from = template.From;
            string cc = template.CC;
            string subject = String.IsNullOrEmpty(subjectReport) ? template.Subject ?? string.Empty : subjectReport;
            var isHtml = user.HtmlMail;
            var body = isHtml ? template.HtmlBody : template.TextBody;
            var priority = template.Priority;

            var listModel = DevicesReportLetterExtension.GetModel(includes, filterDevices, periodTitle, additionalText, isHtml);
            var items = listModel.GetTemplateHashtable();
            // Adds the provider title, the logo URL and the user object to the template values, so
            // the letter can refer to them alongside the model's fields.
            items.AddProviderTitle(user.Id);
            items.AddLogoUrl(user.Id);
            items.Add("user", user);

            body = PackageController.EvaluateTemplate(body, items);
            subject = PackageController.EvaluateTemplate(subject, items);

            TaskManager.WriteParameter("from", from);
            TaskManager.WriteParameter("cc", cc);
            TaskManager.WriteParameter("email", email);
            TaskManager.WriteParameter("subject", subject);
            TaskManager.WriteParameter("body", body);

            // Passes the template's AipLabelId together with the Excel attachment.
            var result = MailHelper.SendMessage(
                from, email,
                cc,
                subject,
                body,
                UserController.GetUserGlobalMailCSSSettings(user.UserId),
                priority,
                isHtml,
                attachments.ToArray(),
                template.AipLabelId);

            // A result of 0 is logged as success; any other code is logged as an error, and the
            // method returns normally.
            if (result == 0)
            {
                TaskManager.Write("SendMessage OK");
            }
            else
            {
                TaskManager.WriteError("SendMessage error ", "error code", result.ToString());
            }
            TaskManager.WriteParameter(string.Empty, result);
            TaskManager.WriteParameter("End SendMessage to ", email);
        }
    }
}
