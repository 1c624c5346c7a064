/*
 * Builds a filtered device-status report across the package and emails it as an Excel attachment.
 * DoWork reads recipients, subject, extra text and several boolean flags from the top task, using
 * DevicesReportParametersTask names as parameter keys. It works out which report sections go into
 * the includes list and parses an optional maximum agent version. It fetches the filtered
 * statuses, renders them to a spreadsheet and passes the bytes to SendMessage. SendMessage
 * attaches the bytes, builds a letter model from the includes and fills the "DevicesReportLetter"
 * template, with provider title, logo URL and user added. It then sends the message. Exceptions in
 * DoWork are logged and not rethrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Mail;
using TalleRex.Core.Common.HostedSolution;
using TalleRex.CoreEnterpriseServer;
using TalleRex.CoreEnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Code.Common.Extensions;
using TalleRex.EnterpriseServer.Common.MailTemplate;
using TalleRex.CoreEnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using DateTime = System.DateTime;

namespace TalleRex.EnterpriseServer
{
    public class DevicesReportTask : SchedulerTask
    {
        private readonly Lazy<IPackageController> _packageController;
        private readonly Lazy<IWindowsAgentController> _windowsAgentController;
        private readonly Lazy<IUserController> _userController;
        private readonly Lazy<ITaskManager> _taskManager;
        private readonly Lazy<IOrganizationController> _organizationController;

        private readonly Lazy<IMailHelper> _mailHelper;

        public DevicesReportTask(Lazy<IPackageController> packageController,
                                Lazy<IWindowsAgentController> windowsAgentController,
                                Lazy<IUserController> userController,
                                Lazy<ITaskManager> taskManager,
                                Lazy<IOrganizationController> organizationController,
                                Lazy<IMailHelper> mailHelper)
        {
            _organizationController = organizationController;
            _taskManager = taskManager;
            _packageController = packageController;
            _windowsAgentController = windowsAgentController;
            _userController = userController;
            _mailHelper = mailHelper;
        }

        public override void DoWork()
        {
            _taskManager.Value.Write("Start DevicesReportTask");
            try
            {
                BackgroundTask topTask = _taskManager.Value.TopTask;

                // Each key is the enum name from ToString; if a parameter value is null, calling
                // ToString on it throws, and the catch below logs the error.
                var emailsStr = topTask.GetParamValue(DevicesReportParametersTask.EMAIL.ToString()).ToString();
                _taskManager.Value.WriteParameter("email(s)", emailsStr);

                var subjectReport = topTask.GetParamValue(DevicesReportParametersTask.SUBJECT.ToString()).ToString();
                _taskManager.Value.WriteParameter("subject", subjectReport);

                var additionalText = topTask.GetParamValue(DevicesReportParametersTask.ADDITIONAL_TEXT.ToString()).ToString();
                _taskManager.Value.WriteParameter("additional text", additionalText);

                UserInfo user = _packageController.Value.GetPackageOwner(topTask.PackageId);
                _taskManager.Value.WriteParameter("user", user.Username);

                // Convert.ToBoolean on a string accepts "True" or "False" in any letter case; any
                // other text throws FormatException.
                bool showDriveInfo = Convert.ToBoolean(topTask.GetParamValue(DevicesReportParametersTask.SHOW_DRIVE_INFO.ToString()).ToString());
                _taskManager.Value.WriteParameter("showDriveInfo", showDriveInfo);

                bool deviceUnknownLocations = Convert.ToBoolean(topTask.GetParamValue(DevicesReportParametersTask.UNKNOWN_LOCATION.ToString()).ToString());
                _taskManager.Value.WriteParameter("deviceUnknownLocations", deviceUnknownLocations);

                bool windowsIsNotActivated = Convert.ToBoolean(topTask.GetParamValue(DevicesReportParametersTask.NOT_ACTIVATED_WINDOWS.ToString()).ToString());
                _taskManager.Value.WriteParameter("windowsIsNotActivated", windowsIsNotActivated);

                var includeAll = Convert.ToBoolean(topTask.GetParamValue(DevicesReportParametersTask.INCLUDE_ALL.ToString()).ToString());
                _taskManager.Value.WriteParameter("includeAll", includeAll);

                // This list decides which sections the status query, the spreadsheet and the
                // letter model cover.
                var includes = new List<DevicesReportParametersTask>();
                if (includeAll)
                {
                    // With includeAll set, every value that GetParametersValues returns is taken,
                    // without reading the separate flags.
                    includes.AddRange(DevicesReportParametersTaskValues.GetParametersValues);
                }
                else
                {
                    foreach (var parameter in DevicesReportParametersTaskValues.GetParametersValues)
                    {
                        var paramValue = topTask.GetParamValue(parameter.ToString());
                        // MAX_AGENT_VERSION is always marked here because its parameter holds a
                        // version, not a boolean; any other parameter counts only when it is
                        // present and converts to true, so a null value leaves it out.
                        var value = (parameter == DevicesReportParametersTask.MAX_AGENT_VERSION || (!(paramValue is null) && Convert.ToBoolean(paramValue)));
                        includes.AddIfTrue(parameter, value);
                        _taskManager.Value.WriteParameter(parameter.ToString(), value.ToString());
                    }
                }

                // The null-conditional lets a missing version parameter become null instead of
                // throwing.
                var maxAgentVersion = topTask.GetParamValue(DevicesReportParametersTask.MAX_AGENT_VERSION.ToString())?.ToString();

                // Without a version the MAX_AGENT_VERSION entry is dropped, whether it came from
                // includeAll or from the loop above.
                if (string.IsNullOrEmpty(maxAgentVersion))
                {
                    includes.Remove(DevicesReportParametersTask.MAX_AGENT_VERSION);
                }

                // Start and finish timestamps are logged around each slow step so that their
                // duration can be read from the task log.
                _taskManager.Value.WriteParameter("START GET_DEVICES_STATUSES:", DateTime.Now);
                // Version parsing: empty gives null, "5" gives Version 5.0, and "5.2.1" is parsed
                // as written. A non-numeric value makes int.Parse throw, and a malformed dotted
                // value makes the Version constructor throw. Either error is caught and logged
                // below.
                DevicesStatusFiltered retBytes = _windowsAgentController.Value.GetDevicesStatusFiltered(
                    topTask.PackageId, 
                    includes, 
                    string.IsNullOrEmpty(maxAgentVersion) 
                        ? null 
                        : !maxAgentVersion.Contains(".") 
                            ? new Version(int.Parse(maxAgentVersion), 0)
                            : new Version(maxAgentVersion)
                        );

                _taskManager.Value.WriteParameter("FINISHED GET_DEVICES_STATUSES:", DateTime.Now);

                _taskManager.Value.WriteParameter("START GENERATE_DEVICES_REPORT:", DateTime.Now);
                // showDriveInfo is passed only to the spreadsheet builder, not to the status
                // query.
                MemoryStream stream = _windowsAgentController.Value.GenerateDevicesReportExcelData(retBytes, includes, showDriveInfo);
                _taskManager.Value.WriteParameter("FINISHED GENERATE_DEVICES_REPORT:", DateTime.Now);

                //Send message
                var periodTitle = $"{DateTime.Now.Date:yyyy-MM-dd}";
                // The report name always says AllOrgs, because this task queries by package, not
                // by organization.
                var reportFileName = $"DevicesReport_AllOrgs_{DateTime.Now.Date:yyyy-MM-dd}.xlsx";

                // The whole recipient string read from the EMAIL parameter is passed as one
                // address argument.
                SendMessage(user, emailsStr, periodTitle, reportFileName, stream.ToArray(), retBytes, includes, subjectReport, additionalText);
            }
            catch (Exception ex)
            {
                _taskManager.Value.WriteError(ex);
            }

            _taskManager.Value.Write("End DevicesReportTask");
        }

        /// <summary>
        /// Sends a separate message to each address in the list, trimming surrounding whitespace
        /// first. All calls share the same report bytes and filtered data, but each call builds its
        /// own attachment list.
        /// </summary>
        private void ProcessingEmails(List<string> emails,
                                        UserInfo user,
                                        string periodTitle,
                                        string reportFileName,
                                        byte[] reportData,
                                        DevicesStatusFiltered filterDevices,
                                        List<DevicesReportParametersTask> includes,
                                        string subject,
                                        string additionalText)
        {
            foreach (var email in emails)
            {
                _taskManager.Value.WriteParameter("START PROCESSING EMAIL:", DateTime.Now);
                _taskManager.Value.WriteParameter("EMAIL:", email);

                SendMessage(user,
                            email.Trim(),
                            periodTitle,
                            reportFileName,
                            reportData,
                            filterDevices,
                            includes,
                            subject,
                            additionalText);

                _taskManager.Value.WriteParameter("FINISHED PROCESSING EMAIL:", DateTime.Now);
            }
        }

        /// <summary>
        /// Builds and sends one message. A fresh attachment list is made from the report bytes on
        /// every call, so repeated calls never share Attachment objects.
        /// </summary>
        private void SendMessage(UserInfo user,
                                    string email,
                                    string periodTitle,
                                    string reportFileName,
                                    byte[] reportData,
                                    DevicesStatusFiltered filterDevices,
                                    List<DevicesReportParametersTask> includes,
                                    string subjectReport,
                                    string additionalText)
        {
            _taskManager.Value.WriteParameter("SendMessage to ", email);

            var attachments = new List<Attachment>();
            // PrepareExcelAttachment is inherited from the base task and adds the bytes to the
            // list under reportFileName.
            PrepareExcelAttachment(reportFileName, reportData, attachments);

            var letterTemplate = _userController.Value.GetMailTemplate(user.UserId, "DevicesReportLetter");

            var from = letterTemplate.From;
            var cc = letterTemplate.CC;
            // A non-empty subject from the task parameters overrides the template. An empty one
            // falls back to the template Subject, and then to "" when that is null.
            var subject = string.IsNullOrEmpty(subjectReport) ? letterTemplate.Subject ?? string.Empty : subjectReport;
            var isHtml = user.HtmlMail;
            var body = isHtml ? letterTemplate.HtmlBody : letterTemplate.TextBody;
            MailPriority priority = letterTemplate.Priority;

            // The letter model is derived from the includes, so the letter reflects the same
            // sections as the spreadsheet.
            var messageModel = includes.GetModel(filterDevices, periodTitle, additionalText, isHtml);
            var templateContext = messageModel.GetTemplateHashtable(_userController.Value, _organizationController.Value);
            // These context entries must be added before the evaluations below, since
            // EvaluateTemplate can only resolve placeholders present in the context.
            templateContext.AddProviderTitle(user.Id);
            templateContext.AddLogoUrl(user.Id);
            templateContext.Add("user", user);

            body = _packageController.Value.EvaluateTemplate(body, templateContext);
            subject = _packageController.Value.EvaluateTemplate(subject, templateContext);

            _taskManager.Value.WriteParameter("from", from);
            _taskManager.Value.WriteParameter("cc", cc);
            _taskManager.Value.WriteParameter("email", email);
            _taskManager.Value.WriteParameter("subject", subject);
            _taskManager.Value.WriteParameter("body", body);

            // The mail helper returns an int code; the branch below treats 0 as success and
            // anything else as an error.
            int result = _mailHelper.Value.SendMessage(from,
                                                        email,
                                                        cc,
                                                        subject,
                                                        body,
                                                        _userController.Value.GetUserGlobalMailCSSSettings(user.UserId),
                                                        priority,
                                                        isHtml,
                                                        attachments.ToArray(),
                                                        letterTemplate.AipLabelId);
            if (result != 0)
            {
                _taskManager.Value.WriteError("SendMessage error ", "error code", result.ToString());
            }
            else
            {
                _taskManager.Value.Write("SendMessage OK");
            }
            _taskManager.Value.WriteParameter("", result);
            _taskManager.Value.WriteParameter("End SendMessage to ", email);
        }
    }
}
