/*
 * Runs a scheduled OneDrive shortcut repair (or, in find-errors-only mode, a check) through the
 * SharePoint Online controller for one organization or for every organization in the task's
 * package, and emails each organization's log records as an HTML report. DoWorkAsync reads the
 * task parameters and loops over the organizations, turning any per-organization failure into a
 * single error record. SendMessage then converts the records into sorted report rows through
 * ToReportRow and picks a closing sentence with GetReportSummary. The class also holds folder
 * checks (CheckArchiveFolder, CheckFolder) that compare share, NTFS and WebDAV permissions against
 * expected sets and, unless only finding errors, revoke or grant the difference.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Principal;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Net;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.HostedSolution.CynedexCloudFolders;
using TalleRex.EnterpriseServer.Code.HostedSolution.CynedexStorageSpaces;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.SharePointOnline;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.EnterpriseServer.Code.MailTemplate;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.Base;
using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.Defer;
using TalleRex.Base.Extensions;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.OS;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks
{
	public class RepairSharepointOnlineOneDriveShortcutsTask : SchedulerTask
	{
		/// <summary>
		/// Each dependency except the task manager is held behind a Defer wrapper and is reached
		/// through Value at the point of use.
		/// </summary>
		private readonly Defer<ICynedexCloudFoldersController> _enterpriseStorageController;
		private readonly Defer<IMailHelper> _mailHelper;
		private readonly Defer<IOrganizationController> _organizationController;
		private readonly Defer<IPackageController> _packageController;
		private readonly Defer<ICynedexStorageSpacesController> _storageSpacesController;
		private readonly Defer<ISharePointOnlineController> _sharePointOnlineController;
		private readonly ITaskManager _taskManager;
		private readonly Defer<IUserController> _userController;

		public RepairSharepointOnlineOneDriveShortcutsTask(
			Defer<IOrganizationController> organizationController,
			Defer<ICynedexCloudFoldersController> enterpriseStorageController,
			Defer<IUserController> userController,
			Defer<IPackageController> packageController,
			ITaskManager taskManager,
			Defer<IMailHelper> mailHelper,
			Defer<ICynedexStorageSpacesController> storageSpacesController,
			Defer<ISharePointOnlineController> sharePointOnlineController)
		{
			_storageSpacesController = storageSpacesController;
			_sharePointOnlineController = sharePointOnlineController;
			_mailHelper = mailHelper;
			_taskManager = taskManager;
			_packageController = packageController;
			_organizationController = organizationController;
			_userController = userController;
			_enterpriseStorageController = enterpriseStorageController;
		}

		/// <summary>
		/// The one-time schedule is deleted in finally, so it goes away after success, failure and
		/// cancellation alike.
		/// </summary>
		public override async Task DoWorkAsync()
		{
			try
			{
				_taskManager.Write("Start RepairSharepointOnlineOneDriveShortcutsTask");

				var taskInfo = _taskManager.TopTask;
				// The package owner is the account that sends the report, and its name is written
				// to the task log.
				var user = _packageController.Value.GetPackageOwner(taskInfo.PackageId);

				_taskManager.WriteParameter("user", user.Username);

				var email = taskInfo.GetParamValue(ScheduleTaskParamters.RepairSharepointOnlineOneDriveShortcutsTask.EmailParameter)
					.ToString();
				// A missing or unparsable flag falls back to false, which means repair mode rather
				// than check-only mode.
				var findErrorsOnly = EsCodeCommonUtils.ParseBool(
					taskInfo.GetParamValue(ScheduleTaskParamters.RepairSharepointOnlineOneDriveShortcutsTask.FindErrorsOnlyParameter), false);
				// A failed parse leaves orgItemId at 0, and 0 selects every organization in the
				// package below.
				int.TryParse(taskInfo.GetParamValue(ScheduleTaskParamters.RepairSharepointOnlineOneDriveShortcutsTask.OrganizationIdParameter)
					.ToString(), out int orgItemId);

				_taskManager.WriteParameter("email", email);
				_taskManager.WriteParameter("findErrorsOnly", findErrorsOnly);
				_taskManager.WriteParameter("orgItemId", orgItemId);

				// A value of zero or less means all organizations of the package, and a positive
				// value means that single organization item.
				var orgs = orgItemId <= 0
					? _organizationController.Value.GetOrganizations(taskInfo.PackageId, true)
					: new List<Organization> { _organizationController.Value.GetOrganization(orgItemId) };

				foreach (var org in orgs)
				{
					// Checked between organizations, so a stop request lets the current
					// organization finish before the loop ends.
					_taskManager.InterruptionPoint();

					ExternalLog log;
					// A failure for one organization becomes a single error record, so its report
					// is still sent and the loop goes on to the next organization. Cancellation is
					// excluded so it can still end the task.
					try
					{
						log = await _sharePointOnlineController.Value.RepairSharepointOnlineOneDriveShortcuts(org.Id, findErrorsOnly);
					}
					catch (Exception ex) when (ex is not OperationCanceledException)
					{
						log = new ExternalLog()
							.Error($"Shortcut sync failed for the organization: {ex.Message}");
					}

					// A null log is treated as having no records, which suppresses the email for
					// that organization.
					var records = log?.Records ?? new List<ExternalLogRecord>();

					// Mail is sent only when a recipient was configured and there is at least one
					// record to report.
					if (!string.IsNullOrEmpty(email) && records.Count > 0)
					{
						// A send failure is only logged, so the remaining organizations are still
						// processed and reported.
						try
						{
							SendMessage(user, email, org, records, findErrorsOnly);
						}
						catch (Exception sendEx) when (sendEx is not OperationCanceledException)
						{
							_taskManager.WriteError(sendEx, $"Sending the Repair OneDrive Shortcuts report for organization '{org.Name}' failed");
						}
					}
				}
			}
			catch (OperationCanceledException)
			{
				// Cancellation is rethrown after finally runs, so the closing "End" line is not
				// written for a cancelled run.
				throw;
			}
			catch (Exception ex)
			{
				// Any other failure, such as in parameter reading or organization lookup, is
				// logged and swallowed, and the task then ends normally.
				_taskManager.WriteError(ex);
			}
			finally
			{
				_taskManager.TryDeleteOneTimeSchedule(_taskManager.TopTask);
			}

			_taskManager.Write("End RepairSharepointOnlineOneDriveShortcutsTask");
		}

		/// <summary>
		/// Builds a text report of share and NTFS permission differences on a folder. Unless
		/// findErrorsOnly is set, it also tries to revoke the excess and grant what is missing.
		/// Each of the four steps records its own success or failure, and a failure does not stop
		/// the later steps.
		/// </summary>
		private string CheckArchiveFolder(CachedSsService ss, bool findErrorsOnly, SystemFile folder)
		{
			// Well-known built-in accounts are translated to their local account names so their
			// NTFS entries can be dropped from the comparison.
			var excludeUsers = new[]
				{
					WellKnownSidType.BuiltinAdministratorsSid, WellKnownSidType.BuiltinUsersSid, WellKnownSidType.CreatorOwnerSid,
					WellKnownSidType.LocalSystemSid, WellKnownSidType.AuthenticatedUserSid
				}
				.Select(
					x => new SecurityIdentifier(x, null)
						.Translate(typeof(NTAccount)).Value
				)
				.ToArray();

			// Required entries must be present with exactly these rights. Accepted entries may be
			// present without being reported as excessive.
			var requiredNtfsPermissions = new[] { new FileSystemAccessPermission
				{
					AccountName = "Domain Admins",
					FileSystemRights = global::System.Security.AccessControl.FileSystemRights.ListDirectory |
									   global::System.Security.AccessControl.FileSystemRights.CreateFiles |
									   global::System.Security.AccessControl.FileSystemRights.AppendData |
									   global::System.Security.AccessControl.FileSystemRights.ReadExtendedAttributes |
									   global::System.Security.AccessControl.FileSystemRights.WriteExtendedAttributes |
									   global::System.Security.AccessControl.FileSystemRights.ExecuteFile |
									   global::System.Security.AccessControl.FileSystemRights.ReadAttributes |
									   global::System.Security.AccessControl.FileSystemRights.WriteAttributes |
									   global::System.Security.AccessControl.FileSystemRights.Delete |
									   global::System.Security.AccessControl.FileSystemRights.ReadPermissions |
									   global::System.Security.AccessControl.FileSystemRights.Synchronize
				}
			};

			// Accepted NTFS entries are the Exchange Servers entry plus the required set, so a
			// required entry is never excessive.
			var acceptedNtfsPermissions = new[] { new FileSystemAccessPermission
				{
					AccountName = "Exchange Servers",
					FileSystemRights = global::System.Security.AccessControl.FileSystemRights.ListDirectory |
									   global::System.Security.AccessControl.FileSystemRights.CreateFiles |
									   global::System.Security.AccessControl.FileSystemRights.AppendData |
									   global::System.Security.AccessControl.FileSystemRights.ReadExtendedAttributes |
									   global::System.Security.AccessControl.FileSystemRights.WriteExtendedAttributes |
									   global::System.Security.AccessControl.FileSystemRights.ExecuteFile |
									   global::System.Security.AccessControl.FileSystemRights.ReadAttributes |
									   global::System.Security.AccessControl.FileSystemRights.WriteAttributes |
									   global::System.Security.AccessControl.FileSystemRights.Delete |
									   global::System.Security.AccessControl.FileSystemRights.ReadPermissions |
									   global::System.Security.AccessControl.FileSystemRights.Synchronize
				}
			}.Union(requiredNtfsPermissions);

			var requiredSharePermissions = new[]
			{
				new ShareAccessPermission
				{
					AccountName = "Domain Admins",
					AccessRight = ShareAccessRight.FullControl
				}
			};

			// As with NTFS, the accepted share set is a superset of the required share set.
			var acceptedSharePermissions = new[] { new ShareAccessPermission
			{
				AccountName = "Exchange Servers",
				AccessRight = ShareAccessRight.FullControl
			} }.Union(requiredSharePermissions);

			var sharePermissions = ss.Service.GetSharedPermissions(ss.FileServer, folder.FullName);
			// NTFS entries are read from the local full path when no file server is set, and
			// through the UNC path otherwise.
			var ntfsPermissions = ss.Service.GetNtfsPermissions(null, string.IsNullOrEmpty(ss.FileServer) ? folder.FullName : folder.UncPath)
				.Where(x => !Array.Exists(excludeUsers, y => y == x.AccountName))
				.ToArray();

			var excessiveSharePermissions = GetExcessiveSharePermissions(sharePermissions, acceptedSharePermissions).ToList();

			// ExcludeUsers is a comma-separated provider setting. Entries are trimmed and empty
			// ones dropped, and a missing setting yields an empty list.
			var excludeUsersStr = ss.Service.Config.ProviderSettings["ExcludeUsers"];
			string[]? excludes = excludeUsersStr?.Split(',', StringSplitOptions.RemoveEmptyEntries).Select(x => x.Trim()).ToArray();
			if (excludes == null)
				excludes = Array.Empty<string>();

			_taskManager.Write("Archive Storage Service " + ss.Service.Config.ServerUrl + " has Exclude Users: " + string.Join(",", excludes));

			// Excluded accounts are matched case-insensitively against the whole account name, as
			// returned by the service.
			excessiveSharePermissions.RemoveAll(e => excludes.Any(x => x.EqualsCI(e.AccountName)));

			// Every entry is prefixed with a newline, so a non-empty report starts with a line
			// break. An empty list contributes an empty string.
			var excessiveSharePermissionReport = excessiveSharePermissions.Aggregate(string.Empty,
				(current, excessivePermission) => $"{current}{Environment.NewLine}" +
												  string.Format("Excessive share '{0}' permission(s) for the account '{1}'",
													  excessivePermission.AccessRight, excessivePermission.AccountName));

			// Revocation is by account name only, so all share rights of each listed account are
			// targeted.
			if (!findErrorsOnly && excessiveSharePermissions.Count > 0)
			{
				try
				{
					ss.Service.RevokeSharedPermissions(ss.FileServer, folder.FullName,
						excessiveSharePermissions.Select(x => x.AccountName).ToArray());

					excessiveSharePermissionReport += Environment.NewLine +
													  "Excessive share permission(s) were successfully removed.";
				}
				catch (Exception ex)
				{
					_taskManager.WriteError(ex);

					excessiveSharePermissionReport += Environment.NewLine +
													  "Exception was thrown when removing the excessive share permission(s). " +
													  "See details in audit logs.";
				}
			}

			// Missing required entries are computed from the share permissions read before any
			// revocation above.
			var missingSharePermissions = GetMissingSharePermissions(sharePermissions, requiredSharePermissions).ToList();
			missingSharePermissions.RemoveAll(p => excludes.Any(x => x.EqualsCI(p.AccountName)));
			excessiveSharePermissionReport += missingSharePermissions.Aggregate(string.Empty,
				(current, expectedPermission) => $"{current}{Environment.NewLine}" +
												 string.Format("Missing share '{0}' permission(s) for the account '{1}'",
													 expectedPermission.AccessRight, expectedPermission.AccountName));

			if (!findErrorsOnly && missingSharePermissions.Count > 0)
			{
				try
				{
					ss.Service.GrantSharedPermissions(ss.FileServer, folder.FullName, missingSharePermissions.ToArray());
					excessiveSharePermissionReport += Environment.NewLine +
													  "Missing share permission(s) were successfully added.";
				}
				catch (Exception ex)
				{
					_taskManager.WriteError(ex);

					excessiveSharePermissionReport += Environment.NewLine +
													  "Exception was thrown when adding the missing share permission(s). " +
													  "See details in audit logs.";
				}
			}

			// This uses the NTFS list read at the start, after the built-in accounts were filtered
			// out.
			var excessiveNtfsPermissions = GetExcessiveNtfsPermissions(ntfsPermissions, acceptedNtfsPermissions).ToList();
			excessiveNtfsPermissions.RemoveAll(p => excludes.Any(x => x.EqualsCI(p.AccountName)));
			excessiveSharePermissionReport += excessiveNtfsPermissions.Aggregate(string.Empty,
				(current, excessivePermission) => $"{current}{Environment.NewLine}" +
												  string.Format("Excessive ntfs '{0}' permission(s) for the account '{1}'",
													  excessivePermission.FileSystemRights, excessivePermission.AccountName));

			if (!findErrorsOnly && excessiveNtfsPermissions.Count > 0)
			{
				try
				{
					ss.Service.RevokeNtfsPermissions(null, folder.UncPath,
						excessiveNtfsPermissions.Select(x => x.AccountName).ToArray());

					excessiveSharePermissionReport += Environment.NewLine +
													  "Excessive ntfs permission(s) were successfully removed.";
				}
				catch (Exception ex)
				{
					_taskManager.WriteError(ex);

					excessiveSharePermissionReport += Environment.NewLine +
													  "Exception was thrown when removing the excessive ntfs permission(s). " +
													  "See details in audit logs.";
				}
			}

			var missingNtfsPermissions = GetMissingNtfsPermissions(ntfsPermissions, requiredNtfsPermissions).ToList();
			missingNtfsPermissions.RemoveAll(p => excludes.Any(x => x.EqualsCI(p.AccountName)));
			excessiveSharePermissionReport += missingNtfsPermissions.Aggregate(string.Empty,
				(current, expectedPermission) => $"{current}{Environment.NewLine}" +
												 string.Format("Missing ntfs '{0}' permission(s) for the account '{1}'",
													 expectedPermission.FileSystemRights, expectedPermission.AccountName));

			if (!findErrorsOnly && missingNtfsPermissions.Count > 0)
			{
				try
				{
					ss.Service.GrantNtfsPermissions(null, folder.UncPath, missingNtfsPermissions.ToArray());
					excessiveSharePermissionReport += Environment.NewLine +
													  "Missing ntfs permission(s) were successfully added.";
				}
				catch (Exception ex)
				{
					_taskManager.WriteError(ex);

					excessiveSharePermissionReport += Environment.NewLine +
													  "Exception was thrown when adding the missing ntfs permission(s). " +
													  "See details in audit logs.";
				}
			}

			// An empty string means no difference was found. All four sections are appended to
			// this one variable despite its share-only name.
			return excessiveSharePermissionReport;
		}

		/// <summary>
		/// A permission counts as excessive unless some accepted entry has the same account name
		/// and rights that contain all of its rights flags. The account name is compared after the
		/// domain prefix is stripped, using case-sensitive equality. For example, "DOM\Domain
		/// Admins" with ListDirectory|ReadAttributes matches the accepted "Domain Admins" set and
		/// is kept.
		/// </summary>
		private static FileSystemAccessPermission[] GetExcessiveNtfsPermissions(
			FileSystemAccessPermission[] permissions, IEnumerable<FileSystemAccessPermission> acceptedNtfsPermissions)
		{
			return permissions
				.Where(x =>
					!acceptedNtfsPermissions.Any(y =>
						y.AccountName == x.AccountName.Split('\\').Last() && y.FileSystemRights.HasFlag(x.FileSystemRights)
					)
				)
				.ToArray();
		}

		/// <summary>
		/// A required entry is missing unless an existing entry has the same stripped account name
		/// and exactly equal rights. If Domain Admins holds a wider rights set than required, that
		/// entry is still reported as missing.
		/// </summary>
		private static FileSystemAccessPermission[] GetMissingNtfsPermissions(
			FileSystemAccessPermission[] permissions, IEnumerable<FileSystemAccessPermission> requiredNtfsPermissions)
		{
			return requiredNtfsPermissions
				.Where(x => !Array.Exists(permissions, y =>
						y.AccountName.Split('\\').Last() == x.AccountName && y.FileSystemRights == x.FileSystemRights
					)
				)
				.ToArray();
		}

		/// <summary>
		/// Same rule as for NTFS, with share access rights: a subset of an accepted account's
		/// rights is acceptable.
		/// </summary>
		private static ShareAccessPermission[] GetExcessiveSharePermissions(
			ShareAccessPermission[] permissions, IEnumerable<ShareAccessPermission> acceptedSharePermissions)
		{
			return permissions
				.Where(x =>
					!acceptedSharePermissions.Any(y =>
						y.AccountName == x.AccountName.Split('\\').Last() && y.AccessRight.HasFlag(x.AccessRight)
					)
				)
				.ToArray();
		}

		/// <summary>
		/// Exact equality of access rights is required here too, so any different right for the
		/// required account is reported as missing.
		/// </summary>
		private static ShareAccessPermission[] GetMissingSharePermissions(
			ShareAccessPermission[] permissions, IEnumerable<ShareAccessPermission> requiredSharePermissions)
		{
			return requiredSharePermissions
				.Where(x => !Array.Exists(permissions, y =>
						y.AccountName.Split('\\').Last() == x.AccountName && y.AccessRight == x.AccessRight
					)
				)
				.ToArray();
		}

		/// <summary>
		/// Compares the folder's WebDAV rules with its NTFS entries and returns a text report. In
		/// repair mode it adds the NTFS-only accounts to the rules and asks the controller to fix
		/// the folder.
		/// </summary>
		private string CheckFolder(CachedSsService ss, Organization org, bool findErrorsOnly, SystemFile folder)
		{
			var folderBody = "";

			_taskManager.WriteParameter("Folder", folder.Name);
			_taskManager.WriteParameter("UncPath", folder.UncPath);

			var permissions = _enterpriseStorageController.Value.GetAllWebDavRules(org.Id, folder.Name);
			foreach (var permission in permissions)
			{
				// A rule is skipped as valid when it has a user or group id other than -1. Only
				// rules whose ids are absent or -1 are reported as wrong.
				if (permission.UserAccointId.HasValue)
				{
					if (permission.UserAccointId.Value != -1)
						continue;
				}

				if (permission.GroupAccountId.HasValue)
				{
					if (permission.GroupAccountId.Value != -1)
						continue;
				}

				var deleted = (permission.IsAccountDeleted ? " - account deleted" : "");
				folderBody += "WebDAV Permission is wrong: " + permission.Account + deleted + ".\r\n";
				_taskManager.WriteWarning("WebDAV Permission account " + permission.Account + " is not exists " + deleted);
				// The "*" account gets a hint in the report, because access for everyone may be
				// intended.
				if (permission.Account == "*")
				{
					folderBody += "Skip it if you really allow access to all." + "\r\n";
					_taskManager.Write("Skip it if you really allow access to all.");

				}
			}

			if (ss.Service.IsNtfsPermissionsHasIssues(folder.UncPath))
			{
				folderBody += "Folder has also wrong NTFS permission, please check\r\n";
				_taskManager.WriteWarning($"Folder {folder.FullName} ({folder.UncPath}) has also wrong NTFS permission, probably deleted user record");
			}

			// The two lists are copied so that mismatches can be found by removing the matched
			// entries.
			var folderNTFSPermissions = ss.Service.GetListOfFolderNtfsPermissions(folder.UncPath);

			var usersNotCreatedInWebDav = new List<UserPermission>(folderNTFSPermissions);
			var webDavRulesWithoutProperNTFSPermissions = new List<ESPermission>(permissions);


			var excludeUsersStr = ss.Service.Config.ProviderSettings["ExcludeUsers"];
			string[]? excludes = excludeUsersStr?.Split(',', StringSplitOptions.RemoveEmptyEntries).Select(x => x.Trim()).ToArray();
			if (excludes == null)
				excludes = Array.Empty<string>();

			_taskManager.Write("Storage Service " + ss.Service.Config.ServerUrl + " has Exclude Users: " + string.Join(",", excludes));

			// An NTFS entry is matched when its display name contains, case-insensitively, a
			// rule's UPN (or its account when there is no UPN), or contains an excluded name. This
			// is a substring test, not an equality test.
			usersNotCreatedInWebDav.RemoveAll(e =>
				permissions.Any(p => e.DisplayName.ContainsCI(p.UserPrincipalName ?? p.Account))
				|| excludes.Any(x => e.DisplayName.ContainsCI(x))
			);

			// A rule is matched when an NTFS entry maps to the same UPN (or the same account when
			// either UPN is absent) with the same Access string. Access holds "Read-Write" or
			// "Read-Only", as produced by GetUsersESPermissionsByUsersPermissions.
			webDavRulesWithoutProperNTFSPermissions.RemoveAll(e =>
				GetUsersESPermissionsByUsersPermissions(org.Id, folderNTFSPermissions.ToList())
					.Any(p =>
					{
						if (excludes.Any(x => x.EqualsCI(e.UserPrincipalName ?? e.Account)))
							return true;

						if (e.UserPrincipalName! != null && p.UserPrincipalName! != null)
							return e.UserPrincipalName.EqualsCI(p.UserPrincipalName) && e.Access == p.Access;
						else
							return (e.Account.EqualsCI(p.Account) && e.Access == p.Access);
					}
				)
			);

			// With no mismatch, only the WebDAV and NTFS warnings gathered above are returned.
			if (usersNotCreatedInWebDav.Count == 0 && webDavRulesWithoutProperNTFSPermissions.Count == 0)
				return folderBody;

			if (usersNotCreatedInWebDav.Count > 0)
			{
				folderBody += "NTFS permissions which aren't reflected in WebDAV Rules:\r\n";
				usersNotCreatedInWebDav.ToList().ForEach(x => folderBody += x.DisplayName + "\r\n");
			}

			if (webDavRulesWithoutProperNTFSPermissions.Count > 0)
			{
				folderBody += "WebDAV Rules which aren't reflected in NTFS permissions:\r\n";
				webDavRulesWithoutProperNTFSPermissions.ToList()
					.ForEach(x => folderBody += x.Account + " (" + x.UserPrincipalName + ", " + x.Access + ")\r\n");
			}

			// Repair keeps every existing rule and appends the NTFS-only accounts. Rules without
			// NTFS entries are not removed, and FixFolderPermissions runs after the new rule set
			// is saved.
			if (!findErrorsOnly)
			{
				var finalListOfESPermissions = new List<ESPermission>(permissions.ToList());
				finalListOfESPermissions.AddRange(GetUsersESPermissionsByUsersPermissions(org.Id, usersNotCreatedInWebDav));

				_enterpriseStorageController.Value.SetESFolderPermissionSettings(org.Id, folder.Name, new EsPermissionsWithHash
				{
					Permissions = finalListOfESPermissions.ToArray()
				});

				_enterpriseStorageController.Value.FixFolderPermissions(org.Id, folder.Name);
				folderBody += folder.FullName + " folder were successfully fixed.\r\n";
				_taskManager.Write("Fixed successfully");
			}

			return folderBody;
		}

		/// <summary>
		/// Maps NTFS entries to WebDAV rules by looking up each account in the organization.
		/// Unknown accounts and SharePoint Foundation users are skipped, so the result can be
		/// shorter than the input.
		/// </summary>
		private List<ESPermission> GetUsersESPermissionsByUsersPermissions(int itemId, List<UserPermission> users)
		{
			var permissions = new List<ESPermission>();
			foreach (var user in users)
			{
				var accountInfo = _organizationController.Value.GetAccountByAccountName(itemId, user.AccountName);

				if (accountInfo != null && accountInfo.AccountType != ExchangeAccountType.SharepointFoundationUser)
				{
					// Write access maps to "Read-Write" and anything else to "Read-Only". The rule
					// is a group rule only for security-group accounts.
					var permission = new ESPermission()
					{
						Access = user.Write ? "Read-Write" : "Read-Only",
						Account = accountInfo.AccountName,
						DisplayName = accountInfo.DisplayName,
						IsAccountDeleted = false,
						UserAccointId = accountInfo.AccountId,
						UserPrincipalName = accountInfo.UserPrincipalName,
						IsGroup = accountInfo.AccountType == ExchangeAccountType.SecurityGroup
					};
					permissions.Add(permission);
				}
			}

			return permissions;
		}

		private void SendMessage(UserInfo user, string email, Organization org, List<ExternalLogRecord> records, bool findErrorsOnly)
		{
			// Rows are sorted by level in descending enum order, then case-insensitively by
			// library and then by user, so records of the same level group together.
			var reportRows = records
				.Select(rec => (rec.Level, Row: ToReportRow(rec, findErrorsOnly)))
				.OrderByDescending(x => x.Level)
				.ThenBy(x => x.Row.Library, StringComparer.OrdinalIgnoreCase)
				.ThenBy(x => x.Row.User, StringComparer.OrdinalIgnoreCase)
				.Select(x => x.Row)
				.ToArray();

			var summary = GetReportSummary(records, findErrorsOnly);

			// The owner object is switched to HTML mail before the template is filled.
			user.HtmlMail = true;
			// Result is a flat HTML version of the report. The organization name is encoded here,
			// while the row fields were already encoded by ToReportRow.
			var template = new RepairOneDriveShortcutsReportLetter
			{
				Organization = org,
				Rows = reportRows,
				Summary = summary,
				Result = $"Organization: {WebUtility.HtmlEncode(org.Name)}<br/>"
						 + string.Concat(reportRows.Select(r => $"{r.StatusHtml} {r.LibraryLink} {r.User}: {r.Details}<br/>"))
						 + summary + " See the Audit Log for more detail."
			}.GetTemplateHashtable(_userController.Value, _organizationController.Value);

			_taskManager.WriteParameter("from", user.Email);
			_taskManager.WriteParameter("email", email);
			_taskManager.WriteParameter("organization", org.Name);
			_taskManager.WriteParameter("rows", reportRows.Length);

			_mailHelper.Value.SendMessageBasedOnTemplate(user, "RepairOneDriveShortcutsLetter", email, template);
		}

		/// <summary>
		/// The checks run in order. Check-only mode wins, then any error, then any info record. For
		/// example, in repair mode one Warning plus one Info record gives "Issues were fixed.",
		/// while warnings alone give the last message.
		/// </summary>
		private static string GetReportSummary(List<ExternalLogRecord> records, bool findErrorsOnly)
		{
			if (findErrorsOnly)
			{
				return "Find errors only mode. Issues were not fixed.";
			}

			if (records.Exists(r => r.Level == ExternalLogLevel.Error))
			{
				return "Some issues could not be fixed automatically.";
			}

			if (records.Exists(r => r.Level == ExternalLogLevel.Info))
			{
				return "Issues were fixed.";
			}

			return "Nothing was changed. See the warnings above.";
		}

		/// <summary>
		/// Warnings and errors keep their own labels. Every other level reads "Needs fix" in
		/// check-only mode and "Fixed" in repair mode.
		/// </summary>
		private static RepairOneDriveShortcutsReportRow ToReportRow(ExternalLogRecord rec, bool findErrorsOnly)
		{
			var (status, color) = rec.Level switch
			{
				ExternalLogLevel.Warning => ("Warning", "#d68910"),
				ExternalLogLevel.Error => ("Error", "#c0392b"),
				_ => findErrorsOnly
					? ("Needs fix", "#2471a3")
					: ("Fixed", "#1e8449")
			};

			var site = "";
			var list = "";
			var user = "";
			var details = rec.Message ?? "";

			// Messages of the form "[Site: S, List: Docs, UPN: U] Shortcut removed" yield site S,
			// list Docs, user U and details "Shortcut removed". The UPN part is optional. If the
			// message does not match, the whole message stays as details and site, list and user
			// stay empty.
			var match = ReportRecordContext.Match(details);
			if (match.Success)
			{
				site = match.Groups["site"].Value.Trim();
				list = match.Groups["list"].Value.Trim();
				user = match.Groups["upn"].Value.Trim();
				details = match.Groups["details"].Value;
			}

			// The values are encoded before they go into the link. The link text is the library,
			// or the site when no library was given, and without a site only the encoded library
			// text is shown.
			var siteEnc = WebUtility.HtmlEncode(site);
			var listEnc = WebUtility.HtmlEncode(list);

			return new RepairOneDriveShortcutsReportRow
			{
				Status = status,
				StatusHtml = $"<b style=\"color:{color}\">{status}</b>",
				SiteUrl = siteEnc,
				Library = listEnc,
				LibraryLink = string.IsNullOrEmpty(site)
					? listEnc
					: $"<a href=\"{siteEnc}\">{(string.IsNullOrEmpty(list) ? siteEnc : listEnc)}</a>",
				User = WebUtility.HtmlEncode(user),
				Details = WebUtility.HtmlEncode(details)
			};
		}

		// "[Site: <url>, List: <title>, UPN: <upn>] <details>"
		private static readonly Regex ReportRecordContext = new Regex(
			@"^\[Site: (?<site>[^,\]]*), List: (?<list>[^\]]*?)(?:, UPN: (?<upn>[^\]]*))?\]\s*" +
			@"(?<details>.*)$",
			RegexOptions.Singleline | RegexOptions.CultureInvariant);
	}
}
