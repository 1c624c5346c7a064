/*
 * Creates or resizes personal storage folders for a list of organization users. It spends a
 * free-space budget and a folder-count budget that are passed in as task parameters. Each user
 * ends up with a new folder, a resized existing folder, or an entry in the error list, and both
 * outcome lists grow as the loop runs. The finally block deletes the schedule and calls
 * SendNotifyMessage, which fills a mail template chosen by the package owner and mails the
 * initiator. Parameters and the organization are read before the try block, so a missing or
 * malformed value there ends the task before any schedule deletion or mail.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using TalleRex.CoreEnterpriseServer;
using TalleRex.CoreEnterpriseServer.MailTemplate;
using TalleRex.Core.Common;
using TalleRex.Core.Common.HostedSolution;
using TalleRex.Core.Common.Providers.Base.OS;
using TalleRex.Core.Common.ResultObjects;
using TalleRex.EnterpriseServer.Common.MailTemplate;
using TalleRex.CoreEnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using QuotaType = TalleRex.Core.Common.OS.QuotaType;

namespace TalleRex.EnterpriseServer
{
    public class CreatePersonalFolderTask : SchedulerTask
    {
        private readonly Lazy<SecurityContext> _securityContext;
        private readonly Lazy<IOrganizationController> _organizationController;
        private readonly Lazy<IPackageController> _packageController;
        private readonly Lazy<IEnterpriseStorageController> _enterpriseStorageController;
        private readonly Lazy<IUserController> _userController;
        private readonly Lazy<ITaskManager> _taskManager;
        private readonly Lazy<IMailHelper> _mailHelper;
        private readonly Lazy<IDataProvider> _dataProvider;

        public CreatePersonalFolderTask(Lazy<SecurityContext> securityContext,
            Lazy<IOrganizationController> organizationController, Lazy<IPackageController> packageController,
            Lazy<IEnterpriseStorageController> enterpriseStorageController, Lazy<IUserController> userController,
            Lazy<ITaskManager> taskManager, Lazy<IMailHelper> mailHelper, Lazy<IDataProvider> dataProvider)
        {
            _mailHelper = mailHelper;
            _taskManager = taskManager;
            _securityContext = securityContext;
            _dataProvider = dataProvider;
            _organizationController = organizationController;
            _packageController = packageController;
            _enterpriseStorageController = enterpriseStorageController;
            _userController = userController;
        }

        public override void DoWork()
        {
            _taskManager.Value.Write("Start CreatePersonalFolderTask");

            BackgroundTask topTask = _taskManager.Value.TopTask;

            // FOLDER_SIZE is subtracted directly from AVAILABLE_SPACE and FRSMQuotaMB below, so
            // all three must be in the same unit. A true FOLDER_QUOTA_TYPE selects a hard quota
            // and false selects a soft one.
            var folderSize = Convert.ToInt32(topTask.GetParamValue("FOLDER_SIZE").ToString());
            var folderQuotaType = Convert.ToBoolean(topTask.GetParamValue("FOLDER_QUOTA_TYPE")) ? QuotaType.Hard : QuotaType.Soft;
            // USER_IDS is a comma-separated list. Each entry is converted with Convert.ToInt32
            // inside the loop, so an empty or non-numeric entry throws there and the catch ends
            // the loop.
            var userIds = topTask.GetParamValue("USER_IDS").ToString().Split(',').ToList();
            var organizationId = Convert.ToInt32(topTask.GetParamValue("ITEM_ID"));
            var initiatorId = Convert.ToInt32(topTask.GetParamValue("INITIATOR_ID"));
            // These are running budgets: the loop decrements them as it creates or grows folders,
            // so later users see what earlier users have already used.
            int availableFreeSpace = Convert.ToInt32(topTask.GetParamValue("AVAILABLE_SPACE"));
            int availableFolderQuota = Convert.ToInt32(topTask.GetParamValue("AVAILABLE_NUMBER_FOLDERS"));
            var driveLetter = Convert.ToString(topTask.GetParamValue("DRIVE_LETTER"));

            // errorMessage accumulates text across users, and each WriteError below logs the whole
            // string accumulated so far.
            List<string> succesUsers = new List<string>();
            List<string> errorUsers = new List<string>();
            string errorMessage = "";

            Organization org = _organizationController.Value.GetOrganization(organizationId);
            // The package owner's mail template and HTML preference are used for the notification.
            UserInfo accountUser = _packageController.Value.GetPackageOwner(org.PackageId);

            try
            {
                foreach (string UserId in userIds)
                {
                    OrganizationUser user = _organizationController.Value.GetUserGeneralSettings(organizationId, Convert.ToInt32(UserId));
                    ResultObject result = new ResultObject();

                    // A null result means the user has no personal folder yet, so one is created.
                    // Otherwise the existing folder's quota is changed.
                    SystemFile systemFile = _enterpriseStorageController.Value.GetPersonalFolder(organizationId, Convert.ToInt32(UserId), true);
                    if (systemFile == null)
                    {
                        // Creating a folder needs room for the full size and at least one folder
                        // left. Example: space 1000, size 300 and quota 2 become 700/1 after the
                        // first user and 400/0 after the second. The third user then fails on
                        // quota even though 400 ≥ 300.
                        if ((availableFreeSpace - folderSize) >= 0 && availableFolderQuota > 0)
                        {
                            result = _enterpriseStorageController.Value.CreatePersonalFolder(organizationId, Convert.ToInt32(UserId), user.AccountName, folderSize, folderQuotaType, driveLetter);

                            // Budgets are spent only on success. A failed create leaves them
                            // unchanged and logs only the first error code.
                            if (result.IsSuccess)
                            {
                                availableFreeSpace -= folderSize;
                                availableFolderQuota--;
                                succesUsers.Add(user.AccountName);
                                _taskManager.Value.Write("Personal Folder with name '" + result.AdditionalInfo + "' was created for user '" + user.AccountName + "'");
                            }
                            else
                            {
                                errorUsers.Add(user.AccountName);
                                _taskManager.Value.WriteError("Can't create personal folder for " + user.AccountName + ". Error " + result.ErrorCodes.FirstOrDefault());
                            }
                        }
                        else
                        {
                            errorUsers.Add(user.AccountName);
                            errorMessage += "Can't create personal folder for " + user.AccountName + ". There is not available free disk space or folder quota. ";
                            _taskManager.Value.WriteError(errorMessage);
                        }
                    }
                    else if ((availableFreeSpace - (folderSize - systemFile.FRSMQuotaMB)) >= 0)
                    {
                        // The user is counted as a success once this call returns without
                        // throwing.
                        _enterpriseStorageController.Value.SetESGeneralSettings(organizationId, systemFile, false, folderSize, folderQuotaType, driveLetter);
                        availableFreeSpace -= (folderSize - systemFile.FRSMQuotaMB);
                        succesUsers.Add(user.AccountName);
                        _taskManager.Value.Write("Personal Folder was updated for user '" + user.AccountName + "'");
                    }
                    else
                    {
                        errorUsers.Add(user.AccountName);
                        errorMessage += "Can't update personal folder for " + user.AccountName + ". There is not available free disk space or folder quota. ";
                        _taskManager.Value.WriteError(errorMessage);
                    }

                }

            }
            catch (Exception ex)
            {
                // An exception ends the loop. Users not reached yet appear in neither list in the
                // notification.
                _taskManager.Value.WriteError(ex, "Can't create personal folder");
            }
            finally
            {
                _taskManager.Value.Write("End CreatePersonalFolderTask");
                BackgroundTaskLogRecord logRecord = new BackgroundTaskLogRecord();
                logRecord.Date = DateTime.Now;
                logRecord.Severity = 0;
                logRecord.Text = "finally create personal folder";
                // The schedule is deleted under the current security context's user id whatever
                // the outcome, so it does not run again.
                _dataProvider.Value.DeleteSchedule(_securityContext.Value.User.UserId, _taskManager.Value.TopTask.ScheduleId);
                // The mail is sent even after an exception and lists whatever successes and errors
                // were collected before it.
                SendNotifyMessage(initiatorId, accountUser.Id, succesUsers, errorUsers, errorMessage);
            }
        }

        /// <summary>
        /// Sends the notification to the initiator's email using the account user's
        /// "CreatePersonalFolder" template. The HTML or text body is chosen by that account user's
        /// HtmlMail setting, and its CSS settings are used too.
        /// </summary>
        private void SendNotifyMessage(int initiatorId, int accountId, List<string> succesUsers, List<string> errorUsers, string errorMessage)
        {
            UserInfoInternal initiator = _userController.Value.GetUser(initiatorId);
            UserInfo account = _userController.Value.GetUser(accountId);
            bool accountUserIsHtmlMail = account.HtmlMail;

            MailTemplateItem template = _userController.Value.GetMailTemplate(account.UserId, "CreatePersonalFolder");

            var from  = template.From;
            var cc    = template.CC;

            var result = "";
            // The result text is the success sentence followed by the error sentence, which
            // includes the accumulated errorMessage and a pointer to the Audit Log. If both lists
            // are empty, the result is an empty string.
            if (succesUsers.Count > 0)
                result += "Personal folders created for users: " + string.Join(", ", succesUsers) + ".";
            if (errorUsers.Count>0)
                result += "Error while creating personal folder for users: " + string.Join(", ", errorUsers) + ". " + errorMessage + "Please check Audit Log for details.";

            var model = new CreatePersonalFolder
            {
                Result = result,
                CustomerAccountNames = string.Join(", ", succesUsers) + string.Join(", ", errorUsers),
                UserAccountNames = string.Join(", ", succesUsers) + string.Join(", ", errorUsers)
            };

            var subject = template.Subject;
            var priority = template.Priority;
            var bodyTemplate = accountUserIsHtmlMail ? template.HtmlBody : template.TextBody;
            var to = initiator.Email;

            // The model is turned into a table of template values, and the body and subject are
            // both evaluated against that same table.
            var table = model.GetTemplateHashtable(_userController.Value, _organizationController.Value);

            bodyTemplate = _packageController.Value.EvaluateTemplate(bodyTemplate, table);
            subject = _packageController.Value.EvaluateTemplate(subject, table);

            // The recipient and the evaluated subject are recorded in the task log before sending.
            _taskManager.Value.WriteParameter("to", to);
            _taskManager.Value.WriteParameter("subject", subject);

            _mailHelper.Value.SendMessage(from, to, cc, subject, bodyTemplate, _userController.Value.GetUserGlobalMailCSSSettings(account.UserId), priority, accountUserIsHtmlMail);
        }
    }
}
