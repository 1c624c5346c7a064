/*
 * Sends one mail template to a list of addresses on behalf of a user, logging each step to an
 * optional task manager. The template, footer and CSS settings are loaded once through the user
 * controller, then the mail helper is called once per address with the same content. Any exception
 * ends the run and is logged rather than thrown, so callers never see a failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Tasks;
using System.Net.Mail;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Code.Users;

namespace TalleRex.EnterpriseServer.Code.Common.Managers;

public class EmailManager
{
    /// <summary>
    /// taskManager may be null; every log call uses ?. so sending still works without it.
    /// </summary>
    public static void SendMessageByEmails(UserInfo user, List<string> emails, string mailTemplate, ITaskManager taskManager,
        Defer<IUserController> userController, Defer<IMailHelper> mailHelper)
    {
        // The catch below covers loading and sending alike, so an exception on one address stops
        // the loop and leaves later addresses unsent while earlier ones have already gone out.
        try
        {
            taskManager?.Write("SendMessage: " + mailTemplate);

            var templateItem = userController.Value.GetMailTemplate(user.UserId, mailTemplate);
            // A disabled template ends the call before any send, with nothing but a log line.
            if (!templateItem.Enable)
            {
                taskManager?.Write("SendMessage: " + mailTemplate + " is disabled, skipping.");
                return;
            }

            var htmlMail = user.HtmlMail;

            // The user's HtmlMail flag picks the body and is also passed to the sender, so the
            // body format and the declared mail format always match.
            var messageBody = htmlMail ? templateItem.HtmlBody : templateItem.TextBody;
            // A missing body becomes an empty string so the logged and sent body is never null.
            messageBody ??= string.Empty;

            var (footerStartContent, footerEndContent) = userController.Value.GetUserGlobalMailFooterSettings(user.UserId);
            var globalCSSStyleContent = userController.Value.GetUserGlobalMailCSSSettings(user.UserId);

            taskManager?.WriteParameter("from", templateItem.From);
            taskManager?.WriteParameter("cc", templateItem.CC);
            taskManager?.WriteParameter("subject", templateItem.Subject);
            taskManager?.WriteParameter("body", messageBody);

            taskManager?.Write("emails for notification");

            // An empty list sends nothing; a null list throws here and is caught below.
            foreach (var mail in emails)
            {
                var retCode = mailHelper.Value.SendMessage(
                    templateItem.From,
                    mail,
                    templateItem.CC,
                    templateItem.Subject,
                    messageBody,
                    globalCSSStyleContent,
                    templateItem.Priority,
                    htmlMail,
                    null,
                    null,
                    footerStartContent,
                    footerEndContent);

                // The helper reports success as 0; any other code is logged as an error and the
                // loop goes on to the next address.
                if (retCode == 0)
                {
                    taskManager?.Write("SendMessage for " + mail + " - OK");
                }
                else
                {
                    taskManager?.WriteError("SendMessage for " + mail + " - error", "error code", retCode.ToString());
                }

                taskManager?.WriteParameter("", retCode);
            }

            taskManager?.Write("End SendMessage: " + mailTemplate);
        }
        catch (Exception ex)
        {
            taskManager?.WriteError(ex);
        }
    }
}
