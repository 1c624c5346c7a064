/*
 * Runs a one-off background job that assigns one Office 365 license to a list of accounts in an
 * organization, then emails a per-user result report and removes its own schedule. DoWorkAsync
 * reads its inputs from the top task's parameters and deserializes the license and the account id
 * array from JSON. It sets the license display name from the offer that the organization's quotas
 * list, and returns early if CheckConcurrenceTasks reports a clash. Otherwise it calls
 * AddO365LicenseToUsers. The finally block sends the notification and deletes the schedule on
 * every exit path, including early return, errors and cancellation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.MailTemplate;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Base.Tasks;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;
using Newtonsoft.Json;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks;

public class AssignO365LicenseTask : SchedulerTask
{
	public const string ScheduleTaskId = "SCHEDULE_TASK_ASSIGN_O365_LICENSE";

	public const string ItemIDParameter = "ITEM_ID";

	public const string LicenseSerializedParameter = "LICENSE_SERIALIZED";

	public const string AccountIdsSerializedParameter = "ACCOUNT_IDS_SERIALIZED";

	public const string SelectedUserIdParameter = "SELECTED_USER_ID";

	public const string InitiatorEmailParameter = "INITIATOR_EMAIL";

	private readonly IDataProvider _dataProvider;

	private readonly Defer<IMailHelper> _mailHelper;

	private readonly Defer<IOffice365LicensesController> _office365LicensesController;

	private readonly Defer<IOrganizationController> _organizationController;

	private readonly Defer<IPackageController> _packageController;

	private readonly SecurityContext _securityContext;

	private readonly ITaskManager _taskManager;

	private readonly Defer<IUserController> _userController;

	public AssignO365LicenseTask(SecurityContext securityContext, Defer<IUserController> userController, Defer<IOrganizationController> organizationController, Defer<IPackageController> packageController, Defer<IOffice365LicensesController> office365LicensesController, ITaskManager taskManager, Defer<IMailHelper> mailHelper, IDataProvider dataProvider)
	{
		_securityContext = securityContext;
		_userController = userController;
		_organizationController = organizationController;
		_packageController = packageController;
		_office365LicensesController = office365LicensesController;
		_taskManager = taskManager;
		_mailHelper = mailHelper;
		_dataProvider = dataProvider;
	}

	public override async global::System.Threading.Tasks.Task DoWorkAsync()
	{
		// The awaited task is already complete, so everything after it runs synchronously on the
		// calling thread.
		await global::System.Threading.Tasks.Task.CompletedTask;
		UserInfo userInfo = null;
		string initiatorEmail = "";
		O365UserLicense license = null;
		List<BulkAssignResultItem> results = new List<BulkAssignResultItem>();
		BackgroundTask task = _taskManager.TopTask;
		try
		{
			_taskManager.Write("Start AssignO365LicenseTask");
			// A malformed number makes int.Parse throw, and the catch below turns that into a
			// failed result item.
			int itemId = int.Parse(task.GetParamValue("ITEM_ID").ToString());
			string licenseSerialized = task.GetParamValue("LICENSE_SERIALIZED").ToString();
			string accountIdsSerialized = task.GetParamValue("ACCOUNT_IDS_SERIALIZED").ToString();
			int targetUserId = int.Parse(task.GetParamValue("SELECTED_USER_ID").ToString());
			initiatorEmail = task.GetParamValue("INITIATOR_EMAIL").ToString();
			_taskManager.WriteParameter("licenseSerialized", licenseSerialized);
			license = JsonConvert.DeserializeObject<O365UserLicense>(licenseSerialized);
			OrganizationStatistics organizationStat = _organizationController.Value.GetOrganizationStatistics(itemId, withLog: false);
			// The predicate accepts an offer id only when the organization statistics hold a quota
			// named "Mos.O." plus that id, compared case-insensitively, so id "x1" matches quota
			// "MOS.O.X1".
			license.Name = _dataProvider.GetO365OfferById(license.OfferId, (string oid) => organizationStat.O365Offers.Any((QuotaValueInfo o) => o.QuotaName.Equals("Mos.O." + oid, StringComparison.InvariantCultureIgnoreCase))).DisplayName;
			int[] accountIds = JsonConvert.DeserializeObject<int[]>(accountIdsSerialized);
			_taskManager.WriteParameter("itemId", itemId);
			_taskManager.WriteParameter("license", license.Name);
			_taskManager.WriteParameter("selectedUserId", targetUserId);
			_taskManager.WriteParameter("accountIdsSerialized", string.Join(";", accountIds));
			Organization organization = _organizationController.Value.GetOrganization(itemId);
			// The owner found here becomes the customer in the notification and picks the mail
			// template, so a failure before this line leaves it null.
			userInfo = _packageController.Value.GetPackageOwner(organization.PackageId);
			// On an early return the finally block still runs with an empty result list, so isFail
			// is false and a "Success" mail listing no users is sent.
			if (ChangeO365LicensesTask.CheckConcurrenceTasks(itemId, _taskManager, _office365LicensesController.Value))
			{
				return;
			}
			results = _office365LicensesController.Value.AddO365LicenseToUsers(license, accountIds).ToList();
		}
		catch (OperationCanceledException)
		{
			throw;
		}
		catch (Exception e)
		{
			_taskManager.WriteError(e);
			// Storing the exception message as StatusCode is what marks the run as failed at the
			// isFail check in finally.
			results.Add(new BulkAssignResultItem
			{
				StatusCode = e.Message
			});
		}
		finally
		{
			_taskManager.Write("End AssignO365LicenseTask");
			// One result with a non-empty StatusCode is enough: for three results where only the
			// second carries an error text, isFail is true and the mail says "Fail".
			bool isFail = results.Any((BulkAssignResultItem item) => !string.IsNullOrEmpty(item.StatusCode));
			SendNotifyMessage(results, isFail, userInfo, initiatorEmail, license);
			// The schedule is deleted whatever the outcome, so the one-off job does not run again.
			_dataProvider.DeleteSchedule(1, task.ScheduleId);
		}
	}

	/// <summary>
	/// A cancelled job also removes its schedule; the null check skips deletion when no task is
	/// given.
	/// </summary>
	public override void OnCancel(BackgroundTask backgroundTask)
	{
		if (backgroundTask != null)
		{
			_dataProvider.DeleteSchedule(1, backgroundTask.ScheduleId);
		}
		base.OnCancel(backgroundTask);
	}

	/// <summary>
	/// The HTML/text choice and the fallback recipient come from the owner of the top task's
	/// package, while the template comes from the customer passed in, so the two users can differ.
	/// </summary>
	private void SendNotifyMessage(List<BulkAssignResultItem> assignLicenseResult, bool isFail, UserInfo customer, string initiatorEmail, O365UserLicense license)
	{
		UserInfo packageOwner = _packageController.Value.GetPackageOwner(_taskManager.TopTask.PackageId);
		bool htmlMail = packageOwner.HtmlMail;
		MailTemplateItem mailTemplate = _userController.Value.GetMailTemplate(customer.UserId, MailTemplateTypes.AssignOffice365License);
		string from = mailTemplate.From;
		string bcc = mailTemplate.CC;
		string subject = mailTemplate.Subject;
		MailPriority priority = mailTemplate.Priority;
		string body = (htmlMail ? mailTemplate.HtmlBody : mailTemplate.TextBody);
		Base.MailTemplate.Models.AssignLicenseToUsersLetter assignLicenseToUsersLetter = new Base.MailTemplate.Models.AssignLicenseToUsersLetter
		{
			Customer = customer,
			Result = (isFail ? "Fail" : "Success"),
			License = license
		};
		// Each result becomes one line of the letter, showing "Success Assigned" when StatusCode
		// is empty and the status text otherwise.
		assignLicenseToUsersLetter.UsersLogInfo = assignLicenseResult.Select((BulkAssignResultItem r) => new Base.MailTemplate.Models.UsersLogInfoLetter.UserLogInfo
		{
			UserPrincipalName = r.UserPrincipalName,
			Text = (string.IsNullOrEmpty(r.StatusCode) ? "Success Assigned" : r.StatusCode)
		}).ToList();
		// The initiator's address wins, and the package owner's email is used only when no
		// initiator email was given.
		string recipientEmail = (string.IsNullOrEmpty(initiatorEmail) ? packageOwner.Email : initiatorEmail);
		MailTemplate.TemplateHashtable templateHashtable = assignLicenseToUsersLetter.GetTemplateHashtable(_userController.Value, _organizationController.Value);
		// Body and subject are both expanded with the same hashtable, so placeholders resolve the
		// same way in each.
		body = _packageController.Value.EvaluateTemplate(body, templateHashtable);
		subject = _packageController.Value.EvaluateTemplate(subject, templateHashtable);
		_taskManager.WriteParameter("to", recipientEmail);
		_taskManager.WriteParameter("subject", subject);
		_mailHelper.Value.SendMessage(from, recipientEmail, bcc, subject, body, _userController.Value.GetUserGlobalMailCSSSettings(packageOwner.UserId), priority, htmlMail, null, null, null, null);
	}
}
