/*
 * Sends a task result notification mail. It loads the top task's effective user, renders the named
 * template owned by userId against a letter built from the ResultObject, and mails it to
 * notifyEmail or, when that is empty, to the effective user's address. The template comes from
 * userId, while the HTML flag, CSS and fallback address come from the effective user. Attachments
 * are passed through unchanged.
 */
using System.Net.Mail;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.Providers.Base.ResultObjects;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks.Helpers;

public class SentNotifications
{
    public static void SendNotifyMessage(Defer<IMailHelper> mailHelper, Defer<IPackageController> packageController,
        Defer<IOrganizationController> organizationController, ITaskManager taskManager,
        Defer<IUserController> userController,
        ResultObject result, bool isFail, int userId, string notifyEmail, string mailTemplateName,
        Attachment[] attachments = null)
    {
        TalleRex.EnterpriseServer.Base.Users.UserInfoInternal obj =
            userController.Value.GetUserInternally(taskManager.TopTask.EffectiveUserId);
        bool isHtml = obj.HtmlMail;
        
        TalleRex.EnterpriseServer.Base.MailTemplate.MailTemplateItem settings =
            userController.Value.GetMailTemplate(userId, mailTemplateName);

        string from = settings.From;
        string cc = settings.CC;
        string subj = settings.Subject;
        MailPriority priority = settings.Priority;
        // The body variant follows the effective user's HtmlMail flag, not the account that owns
        // the template.
        string body = isHtml ? settings.HtmlBody : settings.TextBody;
        
        // The result text is "Fail" or "Success" from isFail alone, whatever error codes result
        // holds.
        TaskResultInformationLetter msg = new() { Result = isFail ? "Fail" : "Success", IsFail = isFail };

        // Each error code is followed by a newline, so codes A and B give "A\nB\n", and no codes
        // give an empty string.
        msg.ErrorMessage = result.ErrorCodes.Aggregate("", (s, s1) => s + s1 + "\n");
        msg.InfoMessages = result.InfoMessages;
        msg.ActionsQuantity = TaskResultInformationLetter.GetActionsQuantity(result.InfoMessages, 3);

        // A null or empty notifyEmail falls back to the effective user's email.
        string email = string.IsNullOrEmpty(notifyEmail) ? obj.Email : notifyEmail;

        var hash = msg.GetTemplateHashtable(userController.Value, organizationController.Value);
        body = packageController.Value.EvaluateTemplate(body, hash);
        subj = packageController.Value.EvaluateTemplate(subj, hash);
        taskManager.WriteParameter("to", email);
        taskManager.WriteParameter("subject", subj);

        string css = userController.Value.GetUserGlobalMailCSSSettings(obj.UserId);

        // The send result is not inspected, and no footers are passed.
        mailHelper.Value.SendMessage(from, email, cc, subj, body, css, priority, isHtml, attachments, settings.AipLabelId);
    }
}
