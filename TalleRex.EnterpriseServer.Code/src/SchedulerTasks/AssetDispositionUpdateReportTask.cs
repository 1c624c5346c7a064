/*
 * Builds and mails a report of the assets held by an organization's users, with collect,
 * decommission, unrecoverable and reassign links for each asset. DoWorkAsync checks the task
 * parameters, organization, package owner and portal URL in turn, logging an error and returning
 * at the first one that is missing. The package owner's mail template and logo then shape the
 * message. The report goes to each address one by one and then once more through the notification
 * group processor, and any failure other than cancellation is logged rather than rethrown.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Net.Mail;
using System.Threading.Tasks;
using TalleRex.Base.Defer;
using TalleRex.Base.Extensions;
using TalleRex.EnterpriseServer.Base.AssetManager;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Base.Tasks;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Common.Extensions;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.AssetManager;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.Code.Notifications;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.System;
using TalleRex.Providers.Base.HostedSolution;
using OrganizationUser = TalleRex.Providers.Base.HostedSolution.OrganizationUser;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks
{
	public class AssetDispositionUpdateReportTask : SchedulerTask
	{
		private readonly ITaskManager _taskManager;
		private readonly Defer<IPackageController> _packageController;
		private readonly Defer<IOrganizationController> _organizationController;
		private readonly Defer<IAssetManagerController> _assetManagerController;
		private readonly Defer<IUserController> _userController;
		private readonly Defer<IMailHelper> _mailHelper;
		private readonly Defer<ISystemController> _systemController;
		private readonly Defer<INotificationGroupProcessor> _notificationGroupProcessor;

		public AssetDispositionUpdateReportTask(ITaskManager taskManager, Defer<IPackageController> packageController,
			Defer<IOrganizationController> organizationController, Defer<IAssetManagerController> assetManagerController,
			Defer<IUserController> userController, Defer<IMailHelper> mailHelper, Defer<ISystemController> systemController,
			Defer<INotificationGroupProcessor> notificationGroupProcessor)
		{
			_taskManager = taskManager;
			_packageController = packageController;
			_organizationController = organizationController;
			_assetManagerController = assetManagerController;
			_userController = userController;
			_mailHelper = mailHelper;
			_systemController = systemController;
			_notificationGroupProcessor = notificationGroupProcessor;
		}

		public override async Task DoWorkAsync()
		{
			await Task.CompletedTask;
			_taskManager.Write("Start AssetDispositionUpdateReportTask");
			try
			{
				var task = _taskManager.TopTask;
				task.ItemName.SetItemName(_taskManager);

				//     Capture parameters from task
				var organizationId = task.GetParamValue(ScheduleTaskParamters.AssetDispositionUpdateReportTask.OrganizationId);
				// ToString covers both a missing value and a blank one; the numeric parse comes
				// later, after the recipient list is checked.
				if (string.IsNullOrWhiteSpace(organizationId?.ToString()))
				{
					_taskManager.WriteError(
						$"Task parameter '{ScheduleTaskParamters.AssetDispositionUpdateReportTask.OrganizationId}' is missing or empty");
					return;
				}

				var emailsToNotifyParamValue = task.GetParamValue("EMAIL_ADDRESS_TO_NOTIFY");
				// Comma-separated list with each entry trimmed, so "first, second" gives two
				// addresses; a null parameter yields an empty array and ends the task.
				var emailsToNotify = emailsToNotifyParamValue?.ToString()?.Split(',').Select(s => s.Trim()).ToArray() ??
				                     Array.Empty<string>();
				if (emailsToNotify.Length == 0)
				{
					_taskManager.WriteError(
						"Task parameter 'EMAIL_ADDRESS_TO_NOTIFY' is missing or empty — no recipients to send report to");
					return;
				}

				//     Get organization and finding the package owner for the email
				if (!int.TryParse(organizationId.ToString(), out var orgId))
				{
					// Reached for non-numeric IDs such as "12a", before the organization
					// controller is queried.
					_taskManager.WriteError($"Invalid organization ID: {organizationId}");
					return;
				}

				var org = _organizationController.Value.GetOrganization(orgId);
				if (org == null)
				{
					_taskManager.WriteError($"Organization not found for id: {organizationId}");
					return;
				}
				
				// The package owner's user ID selects the mail template, CSS settings and logo
				// used in SendReport, so the task stops without one.
				var user = _packageController.Value.GetPackageOwner(org.PackageId);
				if (user == null)
				{
					_taskManager.WriteError(
						$"Package owner not found for organization '{org.Name}' (PackageId: {org.PackageId})"
					);
					return;
				}
				
				// We obtain URLs for actions: Collect, Decommission, Reassign, Unrecoverable to enrich the email template.
				var portalUrl = _systemController.Value.GetSystemSettings("AccountSettings")?["PortalUrl"];
				// The null-conditional index leaves portalUrl null when the AccountSettings
				// section is absent, so that case and a blank PortalUrl both stop here.
				if (string.IsNullOrWhiteSpace(portalUrl))
				{
					_taskManager.WriteError(
						$"Portal URL is not configured in System Settings > Account Settings. Cannot generate asset action links.");
					return;
				}
				// A value that is not an absolute URI throws UriFormatException here, which the
				// general catch below logs.
				var baseSiteUri = new Uri(portalUrl);


				//     We get all users of the organization
				var orgUsers = await _organizationController.Value.GetOrganizationAllUsers(org.Id);
				if (orgUsers == null || !orgUsers.Any())
				{
					_taskManager.WriteError($"No users found for organization '{org.Name}' (Id: {org.Id})");
					return;
				}

				// Assets for all account IDs are fetched in one call; an organization whose users
				// hold no assets still gets a report, with an empty list.
				var userIds = orgUsers.Select(x => x.AccountId).ToList();
				var uncollectedAssetsReport = new AssetDispositionUpdateReport
				{
					UncollectedAssets = _assetManagerController.Value.GetUsersAssets(userIds)
						.Select(x => new AssetReportModel
						{
							AssetName = x.Name,
							CollectLink = GetAssetActionLink(baseSiteUri,"/documentation/asset-manager/assets/collect", x),
							DecommissionedLink = GetAssetActionLink(baseSiteUri, "/documentation/asset-manager/assets/decommission", x),
							UnrecoverableLink = GetAssetActionLink(baseSiteUri, "/documentation/asset-manager/assets/unrecover", x),
							ReassignLink = GetAssetActionLink(baseSiteUri, "/documentation/asset-manager/assets/reassign", x)
						}).ToList()
				};

				// The parameters and the built model are written to the task log before sending,
				// so the log shows what was mailed even when sending fails.
				_taskManager.WriteParameter(ScheduleTaskParamters.AssetDispositionUpdateReportTask.OrganizationId, organizationId);
				_taskManager.WriteParameter("EMAIL_ADDRESS_TO_NOTIFY", emailsToNotify);
				_taskManager.WriteParameter("emailModel", uncollectedAssetsReport);

				await SendReport(uncollectedAssetsReport, user, emailsToNotify, task.ScheduleId);

			}
			catch (OperationCanceledException)
			{
				// Cancellation is rethrown so the caller sees the task as cancelled; every other
				// exception is only logged, and the finally still writes the end marker.
				throw;
			}
			catch (Exception ex)
			{
				_taskManager.WriteError(ex, $"Unexpected error in AssetDispositionUpdateReportTask: {ex.GetType().Name}");
			}
			finally
			{
				_taskManager.Write("End AssetDispositionUpdateReportTask");
			}
		}

		private string GetAssetActionLink(Uri baseSiteUri, string relativePath, AssetManagerAsset asset)
		{
			// A relative path that starts with a slash replaces the whole path of the portal URL,
			// keeping only its scheme, host and port; the asset ID is then appended as the id
			// query parameter.
			var actionUri = new Uri(baseSiteUri, relativePath);
			return actionUri.AddQueryParam("id", asset.Id.ToString()).AbsoluteUri;
		}

		private async Task SendReport(AssetDispositionUpdateReport model, UserInfo user, string[] recipients, int scheduleId)
		{
			// The hashtable is filled from the model and the owner's logo, then applied to both
			// body and subject, so every recipient gets the same text.
			var hashtable = model.GetTemplateHashtable(_userController.Value, _organizationController.Value);
			hashtable.AddLogoUrl(user.Id);

			var myTemplate = _userController.Value.GetMailTemplate(user.UserId, "AssetDispositionUpdateReport");
			var from = myTemplate.From;
			var cc = myTemplate.CC;

			var subject = myTemplate.Subject;
			var body = myTemplate.HtmlBody;


			body = _packageController.Value.EvaluateTemplate(body, hashtable);
			subject = _packageController.Value.EvaluateTemplate(subject, hashtable);

			foreach (var recepient in recipients)
			{
				try
				{
					_taskManager.Write("Sending AssetDispositionUpdateReport");
					// Each recipient is sent separately inside its own try, so one failed address
					// is logged and the loop moves on to the rest.
					SendReport(from, recepient, subject, body, cc, user, myTemplate.AipLabelId);
					_taskManager.Write("AssetDispositionUpdateReport has been sent");
				}
				catch (Exception e)
				{
					_taskManager.WriteError(e);
				}
			}

			_taskManager.Write("Reports have been sent");

			try
			{
				var css = _userController.Value.GetUserGlobalMailCSSSettings(user.UserId);
				// After the per-address sends, the same evaluated message goes to the notification
				// group for this schedule with all recipients; a failure here only logs a warning.
				await _notificationGroupProcessor.Value.SendMessage(
					scheduleId,
					from,
					cc,
					string.Empty,
					subject,
					body,
					css,
					MailPriority.Normal,
					true,
					Array.Empty<Attachment>(),
					myTemplate.AipLabelId,
					recipients
				);
			}
			catch (Exception)
			{
				_taskManager.WriteWarning("Error sending notification group message");
			}
		}

		private void SendReport(string from, string email, string subject, string body, string cc,
			UserInfo user, string aipLabelId)
		{
			_taskManager.WriteParameter("from", from);
			_taskManager.WriteParameter("email", email);
			_taskManager.WriteParameter("subject", subject);
			_taskManager.WriteParameter("body", body);

			var messageId = _mailHelper.Value.SendMessage(from,
				email,
				cc,
				subject,
				body,
				_userController.Value.GetUserGlobalMailCSSSettings(user.UserId),
				MailPriority.Normal,
				true, Array.Empty<Attachment>(),
				aipLabelId);

			// A message ID of 0 is treated as success; any other value is logged as an error code,
			// formatted with the invariant culture.
			if (messageId == 0)
			{
				_taskManager.Write("SendMessage OK");
			}
			else
			{
				_taskManager.WriteError("SendMessage error ", "error code", messageId.ToString(CultureInfo.InvariantCulture));
			}

			_taskManager.WriteParameter("", messageId);
			_taskManager.Write("End SendMessage");
		}
	}
}
