/*
 * Sends MFA warning emails for one package. It resolves the package owner and every organization
 * under the package, recursively. For each organization whose Azure security settings exist and
 * explicitly allow user emails, it fetches the user data from the compliance logic. It then emails
 * each listed user a templated warning, sent on behalf of the package owner. A failure for one
 * user or one organization is logged and the loop moves on, while cancellation ends the whole run.
 */
namespace TalleRex.EnterpriseServer.Code.EmsComplianceReport
{
	using Base.Users;
	using Common;
	using Code.Common;
	using Code.HostedSolution;
	using Code.Packages;
	using System;
	using global::System.Linq;
	using global::System.Collections.Generic;
	using Code.Tasks;
	using Code.Users;
	using MailTemplate.Extensions;
	using TalleRex.Base.Defer;
	using Base.MailTemplate.Models;

	public class UserMfaNotConfiguredTaskLogic : IUserMfaNotConfiguredTaskLogic
	{
		private const string ExcludeUserAccountsEndWith = ".onmicrosoft.com";
		private readonly Defer<IEmsComplianceReportLogic> _emsComplianceReportLogic;
		private readonly Defer<IMailHelper> _mailHelper;
		private readonly Defer<IOrganizationController> _organizationController;
		private readonly Defer<IPackageController> _packageController;
		private readonly ITaskManager _taskManager;
		private readonly Defer<IUserController> _userController;

		public UserMfaNotConfiguredTaskLogic(ITaskManager taskManager, Defer<IOrganizationController> organizationController,
				Defer<IEmsComplianceReportLogic> emsComplianceReportLogic, Defer<IMailHelper> mailHelper,
				Defer<IPackageController> packageController, Defer<IUserController> userController)
		{
			_taskManager = taskManager;
			_organizationController = organizationController;
			_emsComplianceReportLogic = emsComplianceReportLogic;
			_mailHelper = mailHelper;
			_packageController = packageController;
			_userController = userController;
		}

		/// <summary>
		/// Sends to users warning that their accounts do not have MFA configured.
		/// </summary>
		public void SendToUsersMfaNotConfiguredWarning(int parentPackageId)
		{
			// Get user account.
			var packageOwner = _packageController.Value.GetPackageOwner(parentPackageId);
			
			_taskManager.WriteParameter("user", packageOwner.Username);
			// The policy settings are read once and passed unchanged to the data query of every
			// organization.
			var assessmentSettings = _userController.Value.GetSecurityCompliancePolicySettingsInternal();
			var organizations = _organizationController.Value.GetOrganizations(parentPackageId, recursive: true);
			_taskManager.Write($"Organizations Count: {organizations.Count}.");
			foreach (var organization in organizations)
			{
				// Checks for task interruption before each organization, so a stop request is seen
				// between organizations rather than mid-organization.
				_taskManager.InterruptionPoint();
				_taskManager.Write($"Start for Organization Id:'{organization.Id}'. Org Name:'{organization.Name}'.");
				try
				{
					// Get Azure security settings.

					var settings = _organizationController.Value.GetOrganizationAzureSecuritySettings(organization.Id);

					// Organizations without Azure security settings are skipped, not treated as
					// errors.
					if (settings == null)
					{
						_taskManager.Write($"Azure Security settings doesn't exists for organization id:{organization.Id}.");
						continue;
					}

					// A null flag counts as true, so only an explicit false lets the emails go
					// out.
					if (settings.EmsSettingsDoNotSendMfaComplianceEmailToUsers.GetValueOrDefault(true))
					{
						_taskManager.Write($"'DoNotSendMfaComplianceEmailToUsers' option enabled for organization id:{organization.Id}");
						continue;
					}

					// Get users data.
					var mfaData = _emsComplianceReportLogic.Value.GetStrongAuthenticationData
						(organization.PackageId, organization.Id, settings, false, assessmentSettings);

					// Null data and an empty user list both fall to the else branch, which only
					// logs.
					if (mfaData != null && mfaData.UsersDataCount > 0)
					{
						// Skip 'onmicrosoft.com' emails.
						var users = mfaData.UsersData
							.Where(x => !string.IsNullOrWhiteSpace(x.UserPrincipalName) &&
							!x.UserPrincipalName.Trim().EndsWith(ExcludeUserAccountsEndWith, StringComparison.OrdinalIgnoreCase));

						// The user list is a deferred query, so this Count() and the Any() and
						// foreach below each enumerate the data again. Blank principal names are
						// also dropped here.
						_taskManager.Write($"Users count after excluding '{ExcludeUserAccountsEndWith}': {users.Count()}");

						if (!users.Any())
						{
							continue;
						}

						foreach (var user in users)
						{
							_taskManager.Write($"Sending warning message for account:'{user.UserPrincipalName}'. Organization id: {organization.Id}.");

							// Each send has its own try, so one failing address does not stop the
							// remaining users of the same organization.
							try
							{
								// Build template data.
								var templateHastable = new UserMfaNotConfiguredWarningLetter()
								{
									OrganizationName = _organizationController.Value.GetOrganizationDisplayNameForReports(organization.Id),
									UserData = new UserMfaNotConfugredWarningUserInfo()
									{
										FirstName = user.FirstName ?? string.Empty,
										LastName = user.LastName ?? string.Empty,
										Location = user.Location ?? string.Empty,
										MfaMethodType = user.MfaMethods != null && user.MfaMethods.Any()
										? string.Join(", ", user.MfaMethods.ToArray()) : string.Empty,
										MfaState = user.MfaState ?? string.Empty,
										MobileNumber = user.MobileNumber ?? string.Empty,
										OfficeNumber = user.OfficeNumber ?? string.Empty,
										UserPrincipalName = user.UserPrincipalName,
									}
								}.GetTemplateHashtable(_userController.Value, _organizationController.Value);

								// The message goes to the user's principal name as the address,
								// with the package owner as the sending account.
								_mailHelper.Value.SendMessageBasedOnTemplate(packageOwner, 
									"UserMfaNotConfiguredWarningLetter", user.UserPrincipalName, templateHastable);
							}
							catch(Exception ex)
							{
								_taskManager.WriteError(ex, $"Error sending warning message for accountId:'{user.AccountId}'. Organization id: {organization.Id}. Exception:{ex.Message}");
							}
						}
					}
					else
					{
						_taskManager.Write("No users with not configured MFA.");
					}
				}
				catch(OperationCanceledException)
				{
					// Cancellation is rethrown so it stops the whole task instead of being logged
					// as a per-organization error.
					throw;
				}
				catch (Exception ex)
				{
					// Any other failure is logged and the loop continues with the next
					// organization.
					_taskManager.WriteError(ex, $"Error sending warnings messages for organization id: {organization.Id}. Exception:{ex.Message}");
				}
			}
		}
	}
}
