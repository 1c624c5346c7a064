/*
 * Creates or resizes personal storage folders for a batch of organization users, then emails the
 * task's initiator a summary. Size, quota type, user ids, organization item id, initiator,
 * remaining space, remaining folder count and drive letter all come from task parameters. Users
 * are handled in list order against running space and folder budgets, so each allocation reduces
 * what later users can get. A user with no folder gets one when both budgets allow. A user with a
 * folder gets its quota changed when space allows. Succeeded and failed account names and the
 * accumulated error text go to SendNotifyMessage, which the finally block calls after deleting the
 * schedule row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using System.Threading.Tasks;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Base.Tasks;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.HostedSolution.CynedexCloudFolders;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MailTemplate;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.EnterpriseServer.Code.Common.Extensions;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.OS;
using TalleRex.Providers.Base.ResultObjects;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks
{
    public class CreatePersonalFolderTask : SchedulerTask
    {
        private readonly IDataProvider _dataProvider;
        private readonly Defer<ICynedexCloudFoldersController> _enterpriseStorageController;
        private readonly Defer<IMailHelper> _mailHelper;
        private readonly Defer<IOrganizationController> _organizationController;
        private readonly Defer<IPackageController> _packageController;
        private readonly SecurityContext _securityContext;
        private readonly ITaskManager _taskManager;
        private readonly Defer<IUserController> _userController;

        #region Constructors

        public CreatePersonalFolderTask(SecurityContext securityContext, Defer<IOrganizationController> organizationController,
                                        Defer<IPackageController> packageController, Defer<ICynedexCloudFoldersController> enterpriseStorageController,
                                        Defer<IUserController> userController, ITaskManager taskManager, Defer<IMailHelper> mailHelper, IDataProvider dataProvider)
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

        #endregion

        public override async Task DoWorkAsync()
        {
            await Task.CompletedTask;
            _taskManager.Write("Start CreatePersonalFolderTask");

            BackgroundTask topTask = _taskManager.TopTask;

            // These parses and the organization and owner lookups below sit outside the try, so an
            // exception from any of them leaves the method before the finally block is entered.
            int folderSize = Convert.ToInt32((topTask.GetParamValue("FOLDER_SIZE")).ToString());
            // A true flag selects a hard quota and false a soft one; a string value must read
            // "True" or "False", in any letter case.
            QuotaType quotaType = Convert.ToBoolean(topTask.GetParamValue("FOLDER_QUOTA_TYPE"))
                                      ? QuotaType.Hard
                                      : QuotaType.Soft;
            // Ids are split on commas and handled in that order. For example "12,15,20" gives
            // three users. An entry that is not a number throws in the loop and ends the batch.
            List<string> userIds = topTask.GetParamValue("USER_IDS").ToString().Split(',').ToList();
            int itemId = Convert.ToInt32(topTask.GetParamValue("ITEM_ID"));
            int initiatorId = Convert.ToInt32(topTask.GetParamValue("INITIATOR_ID"));
            // Space is counted in the same unit as folderSize and the folder's FRSMQuotaMB. Both
            // budgets are local copies, so updates made here are not written back.
            int availableSpace = Convert.ToInt32(topTask.GetParamValue("AVAILABLE_SPACE"));
            int availableNumberFolders = Convert.ToInt32(topTask.GetParamValue("AVAILABLE_NUMBER_FOLDERS"));
            string driveLetter = Convert.ToString(topTask.GetParamValue("DRIVE_LETTER"));

            List<string> succesUsers = new List<string>();
            List<string> errorUsers = new List<string>();
            // Keeps growing across users, and the whole accumulated text is written at each budget
            // failure and appended to the email.
            string errorMessage = "";

            Organization organization = _organizationController.Value.GetOrganization(itemId);
            // The package owner, not the initiator, supplies the mail template, HTML preference
            // and CSS settings used in SendNotifyMessage.
            UserInfo userInfo = _packageController.Value.GetPackageOwner(organization.PackageId);

            try
            {
                foreach (string id in userIds)
                {
                    _taskManager.InterruptionPoint();
        
                    OrganizationUser user = _organizationController.Value.GetUserGeneralSettings(itemId, Convert.ToInt32(id));
                    ResultObject success = new ResultObject();

                    _taskManager.InterruptionPoint();

                    SystemFile folder = _enterpriseStorageController.Value.GetPersonalFolder(itemId, Convert.ToInt32(id), true);

                    // A null result from the lookup means the user has no personal folder yet.
                    if (folder == null) //Folder creation
                    {
                        // Example: availableSpace 500, folderSize 200 and one free folder lets a
                        // create go ahead, leaving 300 and 0. The next user without a folder is
                        // refused because the folder count is 0, even though space remains.
                        if ((availableSpace - folderSize) >= 0 && availableNumberFolders > 0)
                        {
                            success = _enterpriseStorageController.Value.CreatePersonalFolder(itemId, Convert.ToInt32(id), user.AccountName, folderSize, quotaType, driveLetter);
                            if (success.IsSuccess)
                            {
                                // Budgets are reduced only after a successful create, so a failed
                                // create uses up neither space nor a folder slot.
                                availableSpace -= folderSize;
                                availableNumberFolders--;
                                succesUsers.Add(user.AccountName);
                                _taskManager.Write($"Personal Folder with name '{success.AdditionalInfo}' was created for user '{user.AccountName}'");
                            }
                            else
                            {
                                errorUsers.Add(user.AccountName);
                                // Only the first error code is shown; with no codes,
                                // FirstOrDefault yields null and nothing follows "Error ".
                                _taskManager.WriteError("Can't create personal folder for " + user.AccountName + ". Error " + success.ErrorCodes.FirstOrDefault());
                            }
                        }
                        else
                        {
                            errorUsers.Add(user.AccountName);
                            errorMessage = errorMessage + "Can't create personal folder for " + user.AccountName + ". There is not available free disk space or folder quota. ";
                            _taskManager.WriteError(errorMessage);
                        }
                    }
                    else //Folder update
                    {
                        // Resize charges only the difference from the current quota; shrinking
                        // frees space. Example: 100 to 300 MB needs 200 MB, while 300 to 100 adds
                        // 200 MB back. No free folder slot is needed here, and the count is not
                        // decremented.
                        if ((availableSpace - (folderSize - folder.FRSMQuotaMB)) >= 0)
                        {
                            // The result of this call is not checked. The user counts as updated
                            // and the space is deducted whenever it returns without throwing.
                            _enterpriseStorageController.Value.SetESGeneralSettings(itemId, folder, false, folderSize, quotaType, driveLetter);
                            availableSpace -= (folderSize - folder.FRSMQuotaMB);
                            succesUsers.Add(user.AccountName);
                            _taskManager.Write("Personal Folder was updated for user '" + user.AccountName + "'");
                        }
                        else
                        {
                            errorUsers.Add(user.AccountName);
                            errorMessage = errorMessage + "Can't update personal folder for " + user.AccountName + ". There is not available free disk space or folder quota. ";
                            _taskManager.WriteError(errorMessage);
                        }
                    }
                }
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // An exception ends the loop, and users not yet reached appear in neither list.
                _taskManager.WriteError(ex, "Can't create personal folder");
            }
            finally
            {
                _taskManager.Write("End CreatePersonalFolderTask");
                // deletes schedule task
                _dataProvider.DeleteSchedule(_securityContext.User.UserId, _taskManager.TopTask.ScheduleId);
                // Runs only if the schedule deletion above does not throw. The package owner's id
                // selects the template, and the initiator receives the mail.
                SendNotifyMessage(initiatorId, userInfo.Id, succesUsers, errorUsers, errorMessage);
            }
        }

        /// <summary>
        /// Looks up the initiator, who is the recipient, and the package owner, whose
        /// CreatePersonalFolder template, HtmlMail flag and CSS settings shape the message. It
        /// builds a result summary from the two name lists and fills the template through a
        /// hashtable built from the model. It evaluates both subject and body, logs recipient and
        /// subject, and sends the mail with the template's From, CC and priority.
        /// </summary>
        private void SendNotifyMessage(int initiatorId, int accountId, List<string> succesUsers, List<string> errorUsers, string errorMessage)
        {
            UserInfoInternal currentUser = _userController.Value.GetUser(initiatorId);
            UserInfoInternal lastUser = _userController.Value.GetUser(accountId);
            bool htmlMail = lastUser.HtmlMail;
            global::TalleRex.EnterpriseServer.Base.MailTemplate.MailTemplateItem template = _userController.Value.GetMailTemplate(lastUser.UserId, "CreatePersonalFolder");
            string emailFrom = template.From;
            string emailFromCC = template.CC;

            string resultMess = "";

            // Example: successes u1 and u2 with no errors give "Personal folders created for
            // users: u1, u2." With both lists empty the result text stays empty.
            if (succesUsers.Count > 0)
            {
                resultMess = resultMess + "Personal folders created for users: " + string.Join(", ", succesUsers) + ".";
            }

            if (errorUsers.Count > 0)
            {
                // The accumulated budget messages from the loop are appended before the pointer to
                // the audit log.
                resultMess = resultMess + "Error while creating personal folder for users: " + string.Join(", ", errorUsers) + ". " + errorMessage + "Please check Audit Log for details.";
            }
            
            global::TalleRex.EnterpriseServer.Base.MailTemplate.Models.CreatePersonalFolder statementModel = new Base.MailTemplate.Models.CreatePersonalFolder
            {
                Result = resultMess,
                CustomerAccountNames = string.Join(", ", succesUsers) + string.Join(", ", errorUsers),
                UserAccountNames = string.Join(", ", succesUsers) + string.Join(", ", errorUsers),
            };

            // build message body
            string subject = template.Subject;
            MailPriority priority = template.Priority;
            // The owner's HtmlMail flag picks both the body variant and the HTML mode passed to
            // SendMessage.
            string body = htmlMail ? template.HtmlBody : template.TextBody;

            string emailTo = currentUser.Email;

            TemplateHashtable hashtable = statementModel.GetTemplateHashtable(_userController.Value, _organizationController.Value);

            // Subject and body are evaluated against the same hashtable, so both can use the
            // model's placeholders.
            body = _packageController.Value.EvaluateTemplate(body, hashtable);
            subject = _packageController.Value.EvaluateTemplate(subject, hashtable);

            _taskManager.WriteParameter("to", emailTo);
            _taskManager.WriteParameter("subject", subject);

            _mailHelper.Value.SendMessage(emailFrom, emailTo, emailFromCC, subject, body, _userController.Value.GetUserGlobalMailCSSSettings(lastUser.UserId), priority, htmlMail);
        }
    }
}
