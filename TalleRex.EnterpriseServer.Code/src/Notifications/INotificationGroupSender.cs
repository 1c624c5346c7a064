/*
 * Declares one asynchronous send with explicit to, cc and bcc strings that returns an int, unlike
 * the processor's schedule sends, which return a plain Task.
 */
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Code.Notifications
{
    public interface INotificationGroupSender
    {
        Task<int> SendMessage(string from, string to, string cc, string bcc, string subject, string body, string css, global::System.Net.Mail.MailPriority priority, bool isHtml, global::System.Net.Mail.Attachment[] attachments, string aipProtect, string htmlFooter = null, string textFooter = null);
    }
}
