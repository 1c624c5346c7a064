/*
 * Emails account statements, each with a PDF attachment, for one hosting package on a scheduled
 * run. DoWorkAsync reads two task parameters, finds the package owner and fetches today's
 * statements. For each statement it builds a semicolon-separated recipient list, adding the admin
 * addresses when asked. SendMessage fills the owner's letter template and sends one message per
 * address. An exception other than cancellation stops the remaining statements and is logged, not
 * rethrown.
 */
using System.Net.Mail;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using TalleRex.Base.Common;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Common.OfflineDocuments;
using TalleRex.EnterpriseServer.Code.Common.OfflineDocuments.Models;
using TalleRex.EnterpriseServer.Code.Ecommerce;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks;

public class AccountStatementTask(
	Defer<IUserController> userController,
	Defer<IPackageController> packageController,
	ITaskManager taskManager,
	Defer<IMailHelper> mailHelper,
	Defer<IOrganizationController> organizationController,
	Defer<IEcommerceController> ecommerceController,
	IWebHostEnvironment hostingEnvironment)
	: SchedulerTask
{
	/// <summary>
	/// Names of the two top-task parameters read in DoWorkAsync. The code assumes both are set,
	/// since a missing value fails the null-forgiving ToString and is only logged.
	/// </summary>
	private static readonly string ADMIN_EMAIL_ADDRESSES_TO_NOTIFY = "ADMIN_EMAIL_ADDRESSES_TO_NOTIFY";
	private static readonly string NOTIFY_ON_ADMIN = "NOTIFY_ON_ADMIN";
	private readonly Defer<IEcommerceController> _ecommerceController = ecommerceController;
	private readonly IWebHostEnvironment _hostingEnvironment = hostingEnvironment;
	private readonly Defer<IMailHelper> _mailHelper = mailHelper;
	private readonly Defer<IOrganizationController> _organizationController = organizationController;
	private readonly Defer<IPackageController> _packageController = packageController;
	private readonly ITaskManager _taskManager = taskManager;
	private readonly Defer<IUserController> _userController = userController;

	public override async Task DoWorkAsync()
	{
		// Awaiting an already completed task only satisfies the async signature. All work below
		// runs synchronously.
		await Task.CompletedTask;
		try
		{
			_taskManager.Write("Start Account Statement");
			var task = _taskManager.TopTask;
			var adminEmails = task.GetParamValue(ADMIN_EMAIL_ADDRESSES_TO_NOTIFY)!.ToString()!;
			// bool.Parse accepts only true or false, in any case. Any other text throws
			// FormatException, which the general handler logs.
			var notifyToAdmin = bool.Parse(task.GetParamValue(NOTIFY_ON_ADMIN)!.ToString()!);
			_taskManager.WriteParameter("adminEmails", adminEmails);
			_taskManager.WriteParameter("notifyToAdmin", notifyToAdmin);

			var user = _packageController.Value.GetPackageOwner(task.PackageId);
			_taskManager.WriteParameter("user", user.Username);

			var result = _ecommerceController.Value.GetAccountStatementsSimple(task.PackageId, DateTime.Today);
			foreach (var subscriptionInfo in result)
			{
				var email = subscriptionInfo.Item1.Email;
				if (notifyToAdmin)
				{
					email += ";" + adminEmails;
				}

				SendMessage(user, email, subscriptionInfo.Item2);
			}
		}
		catch (OperationCanceledException)
		{
			throw;
		}
		catch (Exception ex)
		{
			_taskManager.WriteError(ex);
		}

		_taskManager.Write("End Account Statement");
	}

	private void SendMessage(
		TalleRex.EnterpriseServer.Base.Users.UserInfo user,
		string emails,
		AccountStatementViewModel accountStatement)
	{
		_taskManager.Write("SendMessage");
		// The template is loaded again for each statement, from the package owner rather than the
		// customer.
		var template = _userController.Value.GetMailTemplate(user.UserId, "AccountStatementLetter");

		// A disabled template skips all sending for this statement, so this line is logged once
		// per statement.
		if (!template.Enable)
		{
			_taskManager.Write("Mail template disabled. Letters will not be sent.");
			return;
		}

		var subject = template.Subject;
		var isHtml = user.HtmlMail;
		var body = isHtml ? template.HtmlBody : template.TextBody;
		var from = template.From;
		var cc = template.CC;
		var priority = template.Priority;
		var productName = $"{accountStatement.Customer.CompanyName} '{accountStatement.ProductName} id:{accountStatement.SubscriptionId}'";
		var templateHtModel = AccountStatementLetterExtension.GetModel(
				user.Id,
				productName,
				accountStatement.Date,
				_userController)
			.GetTemplateHashtable(
				_userController.Value,
				_organizationController.Value);

		subject = _packageController.Value.EvaluateTemplate(subject, templateHtModel);
		body = _packageController.Value.EvaluateTemplate(body, templateHtModel);

		_taskManager.WriteParameter("toEmails", emails);
		// RemoveEmptyEntries drops blanks from doubled or trailing separators, so an empty admin
		// list still leaves only the customer address.
		var addresses = emails.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
		foreach (var address in addresses)
		{
			_taskManager.WriteParameter("from", from);
			_taskManager.WriteParameter("email", address);
			_taskManager.WriteParameter("subject", subject);
			// A new PDF and stream are built for each address, because each attachment reads its
			// own stream and the using block disposes it after the send.
			var document = new AccountStatementPdfGenerator(
				accountStatement,
				_userController,
				_organizationController);
			using (var stream =
			       new MemoryStream(
				       document.GenerateDocument(_packageController, _hostingEnvironment)))
			{
				var attachment = PrepareAttachment(accountStatement, stream);
				var result = _mailHelper.Value.SendMessage(
					from,
					address,
					cc,
					subject,
					body,
					_userController.Value.GetUserGlobalMailCSSSettings(user.UserId),
					priority,
					isHtml,
					attachment,
					template.AipLabelId, null, null);
				// Zero counts as success. Any other code is logged with its value, and the loop
				// moves on to the next address.
				if (result == 0)
				{
					_taskManager.Write("SendMessage OK");
				}
				else
				{
					_taskManager.WriteError("SendMessage error ", "error code", result.ToString());
				}
			}
		}

		_taskManager.Write("End SendMessage");
	}

	private static Attachment[] PrepareAttachment(AccountStatementViewModel accountStatement, Stream stream)
	{
		// Returns a one-element array wrapping the caller's stream, which the caller still
		// disposes.
		List<Attachment> attachments = [];

		var filename = $"AccountStatement_{accountStatement.ProductName}_{accountStatement.Date}.pdf";
		var contentType = "application/pdf";

		var attachment = new Attachment(stream, filename, contentType);

		attachments.Add(attachment);

		return attachments.ToArray();
	}
}
