/*
 * Sends a notification group's email by passing every argument unchanged to the deferred mail
 * helper on a thread-pool task, so callers get an awaitable count instead of blocking.
 */
using System.Net.Mail;
using System.Threading.Tasks;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Base.Tasks;

namespace TalleRex.EnterpriseServer.Code.Notifications
{
	public class NotificationGroupEmailSender : INotificationGroupSender
	{
		private readonly Defer<IMailHelper> _mailHelper;
		private readonly ITaskManager _taskManager;

		public NotificationGroupEmailSender(Defer<IMailHelper> mailHelper, ITaskManager taskManager)
		{
			_mailHelper = mailHelper;
			_taskManager = taskManager;
		}

		public Task<int> SendMessage(string? from, string to, string? cc, string? bcc, string? subject, string? body,
			string? css, MailPriority priority, bool isHtml, Attachment[] attachments, string aipProtect,
			string? htmlFooter = null, string? textFooter = null)
		{
			// Value is read inside the lambda, so the helper is obtained on the pool thread; any
			// exception it throws surfaces only when the returned task is awaited.
			return Task.Run(() => _mailHelper.Value.SendMessage(@from, to, cc, bcc, subject, body, css, priority, isHtml,
				attachments, aipProtect, htmlFooter, textFooter));
		}
	}
}
