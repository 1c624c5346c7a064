/*
 * Creates personal storage folders for a list of organization users, or resizes the ones that
 * already exist, and charges each change against a space budget and a folder-count budget passed
 * in as task parameters. DoWork reads the parameters and walks the user IDs in order. For each
 * user it creates a folder when none exists, or else updates the quota of the existing one, and
 * puts the account name on a success list or an error list. The finally block deletes the task's
 * schedule, so the task runs once. SendNotifyMessage then mails the outcome to the initiating user
 * through the package owner's "CreatePersonalFolder" template.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.Providers.HostedSolution;
using TalleRex.Providers.OS;
using TalleRex.Providers.Common;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Common;
using TalleRex.EnterpriseServer.Common.MailTemplate;
using TalleRex.EnterpriseServer.MailTemplate;
using TalleRex.EnterpriseServer.MailTemplate.Models;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using System.Net.Mail;

namespace TalleRex.EnterpriseServer
{
    public class CreatePersonalFolderTask : SchedulerTask
    {
        public override void DoWork()
        {
            TaskManager.Write("Start CreatePersonalFolderTask");
            BackgroundTask topTask = TaskManager.TopTask;
            // FOLDER_SIZE is compared against AVAILABLE_SPACE and subtracted from below. A true
            // FOLDER_QUOTA_TYPE selects a hard quota; false selects a soft one.
            int folderSize = Convert.ToInt32(topTask.GetParamValue("FOLDER_SIZE").ToString());
            QuotaType quotaType = Convert.ToBoolean(topTask.GetParamValue("FOLDER_QUOTA_TYPE")) ? QuotaType.Hard : QuotaType.Soft;
            // USER_IDS is a comma-separated list such as "12,15". Each entry is parsed inside the
            // loop, so an entry that is not a number throws there. The catch logs it and the
            // remaining users are skipped, but finally still sends the notification.
            List<string> userIds = topTask.GetParamValue("USER_IDS").ToString().Split(',').ToList();
            int itemId = Convert.ToInt32(topTask.GetParamValue("ITEM_ID"));
            int initiatorId = Convert.ToInt32(topTask.GetParamValue("INITIATOR_ID"));
            int availableSpace = Convert.ToInt32(topTask.GetParamValue("AVAILABLE_SPACE"));
            int availableNumberFolders = Convert.ToInt32(topTask.GetParamValue("AVAILABLE_NUMBER_FOLDERS"));
            string driveLetter = Convert.ToString(topTask.GetParamValue("DRIVE_LETTER"));

            List<string> succesUser = new List<string>();
            List<string> errorUser = new List<string>();
            string errorMassage = "";

            // This lookup runs before the try. If it fails, the finally block never runs, so the
            // schedule is not deleted and no notification is sent.
            var packageOwner = PackageController.GetPackageOwner(OrganizationController.GetOrganization(itemId).PackageId);
            try
            {
                foreach (string userId in userIds)
                {
                    var user = OrganizationController.GetUserGeneralSettings(itemId, Convert.ToInt32(userId));
                    ResultObject result = new ResultObject();
                    var personalFolder = EnterpriseStorageController.GetPersonalFolder(itemId, Convert.ToInt32(userId), true);
                    if (personalFolder == null)
                    {
                        // A new folder needs both the full size in space and one free folder slot.
                        // Example: space 500, size 200 and two slots let two users through,
                        // leaving 100 and 0; the third user is refused.
                        if (availableSpace - folderSize >= 0 && availableNumberFolders > 0)
                        {
                            result = EnterpriseStorageController.CreatePersonalFolder(itemId, Convert.ToInt32(userId), user.AccountName, folderSize, quotaType, driveLetter);

                            if (result.IsSuccess)
                            {
                                // The budgets shrink only after a successful create, so a failed
                                // create uses up neither space nor a slot.
                                availableSpace = availableSpace - folderSize;
                                availableNumberFolders--;
                                succesUser.Add(user.AccountName);
                                TaskManager.Write(String.Format("Personal Folder with name '{0}' was created for user '{1}'", result.AdditionalInfo, user.AccountName));
                            }
                            else
                            {
                                errorUser.Add(user.AccountName);
                                TaskManager.WriteError(String.Format("Can't create personal folder for {0}. Error {1}", user.AccountName, result.ErrorCodes.FirstOrDefault()));
                            }
                        }
                        else
                        {
                            errorUser.Add(user.AccountName);
                            // The text accumulates across users, so the notification carries every
                            // capacity refusal. Each WriteError logs all the text gathered so far.
                            errorMassage += String.Format("Can't create personal folder for {0}. There is not available free disk space or folder quota. ", user.AccountName);
                            TaskManager.WriteError(errorMassage);
                        }
                    }
                    else
                    {
                        // An existing folder is charged only the difference from its current
                        // quota. Example: quota 200, new size 300, space 1000 needs 100 and leaves
                        // 900. Shrinking gives space back. This branch neither needs nor uses a
                        // free slot.
                        if (availableSpace - (folderSize - personalFolder.FRSMQuotaMB) >= 0)
                        {
                            // An exception from this call leaves the loop through the catch, so
                            // later users are not processed.
                            EnterpriseStorageController.SetESGeneralSettings(itemId, personalFolder, false, folderSize, quotaType, driveLetter);
                            availableSpace = availableSpace - (folderSize - personalFolder.FRSMQuotaMB);
                            succesUser.Add(user.AccountName);
                            TaskManager.Write(String.Format("Personal Folder was updated for user '{0}'", user.AccountName));
                        }
                        else
                        {
                            errorUser.Add(user.AccountName);
                            errorMassage += String.Format("Can't update personal folder for {0}. There is not available free disk space or folder quota. ", user.AccountName);
                            TaskManager.WriteError(errorMassage);
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                // Names already placed on either list before the exception still reach the
                // notification.
                TaskManager.WriteError(exception, "Can't create personal folder");
            }
            finally
            {
                TaskManager.Write("End CreatePersonalFolderTask");
                BackgroundTaskLogRecord backgroundTaskLog = new BackgroundTaskLogRecord { Date = DateTime.Now, Severity = 0, Text = "finally create personal folder" };
                // Deleting the schedule makes this a one-shot task. It runs whether the loop
                // finished or threw.
                DataProvider.DeleteSchedule(SecurityContext.User.UserId, TaskManager.TopTask.ScheduleId);
                // The message goes to the initiator, but it uses the package owner's template and
                // mail format.
                SendNotifyMessage(initiatorId, packageOwner.Id, succesUser, errorUser, errorMassage);
            }
        }

        /// <summary>
        /// Builds a summary from the two name lists and the collected error text, fills the owner's
        /// "CreatePersonalFolder" template with it, and mails the result from the template's sender
        /// to the initiator's address.
        /// </summary>
        private void SendNotifyMessage(int initiatorId, int accountId, List<string> succesUsers, List<string> errorUsers, string errorMessage)
        {
            UserInfoInternal initiator = UserController.GetUser(initiatorId);
            UserInfoInternal account = UserController.GetUser(accountId);
            var isHtml = account.HtmlMail;

            MailTemplateItem template = UserController.GetMailTemplate(account.UserId, "CreatePersonalFolder");

            var from = template.From;
            var cc = template.CC;

            var result = "";

            // Each part is added only when its list is non-empty, so with both lists empty Result
            // is an empty string.
            if (succesUsers.Count > 0)
            {
                result = result + "Personal folders created for users: " + string.Join(", ", succesUsers) + ".";
            }
            if (errorUsers.Count > 0)
            {
                result = result + "Error while creating personal folder for users: " + string.Join(", ", errorUsers) + ". " + errorMessage + "Please check Audit Log for details.";
            }


            var model = new CreatePersonalFolder()
            {
                Result = result,
                CustomerAccountNames = string.Join(", ", succesUsers) + string.Join(", ", errorUsers),
                UserAccountNames = string.Join(", ", succesUsers) + string.Join(", ", errorUsers),
            };

            var subject = template.Subject;
            var priority = template.Priority;
            // The body format follows the package owner's HtmlMail setting, not the recipient's.
            var html = isHtml ? template.HtmlBody : template.TextBody;
            var to = initiator.Email;

            TemplateHashtable data = model.GetTemplateHashtable();
            html = PackageController.EvaluateTemplate(html, data);
            subject = PackageController.EvaluateTemplate(subject, data);

            TaskManager.WriteParameter("to", to);
            TaskManager.WriteParameter("subject", subject);

            // The message is sent with no attachments and no label, using the owner's global mail
            // CSS settings.
            MailHelper.SendMessage(@from, to, cc, subject, html, UserController.GetUserGlobalMailCSSSettings(account.UserId), priority, isHtml, (Attachment[])null, (string)null);

        }

    }
}
