/*
 * Declares notification-group mail sending: send by schedule id, send to one group id, and read a
 * schedule's groups and recipients. The two schedule overloads differ in how already-sent
 * addresses arrive, as a string array or a single string. Only the array form also accepts
 * additionalManualEmails.
 */
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base.Users;

namespace TalleRex.EnterpriseServer.Code.Notifications
{
    public interface INotificationGroupProcessor
    {
        Task SendMessage(int scheduleId, string from, string cc, string bcc, string subject, string body, string css, global::System.Net.Mail.MailPriority priority, bool isHtml, global::System.Net.Mail.Attachment[] attachments, string aipProtect, string[] alreadySentEmails = null, string htmlFooter = null, string textFooter = null, string[] additionalManualEmails = null);

        Task SendMessage(int scheduleId, string from, string cc, string bcc, string subject, string body, string css, global::System.Net.Mail.MailPriority priority, bool isHtml, global::System.Net.Mail.Attachment[] attachments, string aipProtect, string alreadySentEmails, string htmlFooter = null, string textFooter = null);

        /// <summary>
        /// Group-keyed send that returns Task&lt;bool&gt; rather than a plain Task.
        /// </summary>
        Task<bool> SendMessageToGroup(int groupId, string from, string cc, string bcc, string subject, string body, string css, global::System.Net.Mail.MailPriority priority, bool isHtml, global::System.Net.Mail.Attachment[] attachments, string aipProtect, string htmlFooter = null, string textFooter = null);

        Task<bool> HasNotificationGroups(int scheduleId);

        /// <summary>
        /// Returns the recipients behind a schedule's groups. HasNotificationGroups answers only
        /// whether any groups exist.
        /// </summary>
        Task<NotificationGroupUserInfo[]> GetScheduleNotificationGroupRecipients(int scheduleId);
    }
}
