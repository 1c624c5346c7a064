/*
 * Sends two kinds of letters about users missing on either the Office 365 (AAD) side or the AD
 * side. The first goes to addresses from the task parameter and attaches a report covering every
 * organization, grouped under bold organization headers. The second goes to each affected
 * organization's own MailTo and attaches a report filtered to that organization. Report rows flow
 * from NotifyForMissingUsers through GenerateReportData and GenerateExcelReportData into
 * ExcelReportGenerator. The resulting xlsx bytes are attached to every recipient's message.
 * Subject and body come from stored mail templates, evaluated against a model built from the
 * missing-user lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using TalleRex.Core.Common.Extensions;
using TalleRex.Core.Common.HostedSolution;
using TalleRex.CoreEnterpriseServer;
using TalleRex.CoreEnterpriseServer.Base.Users;
using TalleRex.CoreEnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.CoreEnterpriseServer.MailTemplate;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.Code.Reports;

namespace TalleRex.EnterpriseServer
{
	public class MosMissingO365UserNotificationTask : SchedulerTask
	{
		private const string ReportName = "MissingUsers.xlsx";
		/// <summary>
		/// These sheet names are also compared by value below; only the AAD sheet gets the Country
		/// and Licenses columns.
		/// </summary>
		private const string MissingAADUsersSheet = "Missing AAD Users";
		private const string MissingADUsersSheet = "Missing AD Users";
		private const string DisplayNameColumn = "Display Name";
		private const string UserPrincipalNameColumn = "User Principal Name";
		private const string CountryColumn = "Country";
		private const string LicensesColumn = "Licenses";

		private readonly Lazy<IUserController> _userController;
		private readonly Lazy<IOffice365SyncController> _office365SyncController;
		private readonly Lazy<IPackageController> _packageController;
		private readonly Lazy<ITaskManager> _taskManager;
		private readonly Lazy<IOrganizationController> _organizationController;
		private readonly Lazy<IMailHelper> _mailHelper;

		public MosMissingO365UserNotificationTask(
			Lazy<IUserController> userController,
			Lazy<IOffice365SyncController> office365SyncController,
			Lazy<IPackageController> packageController,
			Lazy<ITaskManager> taskManager,
			Lazy<IOrganizationController> organizationController,
			Lazy<IMailHelper> mailHelper)
		{
			_taskManager = taskManager;
			_userController = userController;
			_office365SyncController = office365SyncController;
			_packageController = packageController;
			_organizationController = organizationController;
			_mailHelper = mailHelper;
		}

		public override void DoWork()
		{
			try
			{
				_taskManager.Value.Write("Start MosMissingO365UserNotificationTask");
				NotifyForMissingUsers();
			}
			catch (Exception ex)
			{
				_taskManager.Value.WriteError(ex);
			}
			_taskManager.Value.Write("End MosMissingO365UserNotificationTask");
		}


		/// <summary>
		/// Turns each (sheet name, org user lists) pair into one sheet, with organizations ordered
		/// by name. With orgId set, only that organization's entry is kept and no header rows are
		/// added. A sheet with no user rows is left out; for example, an empty AD list yields only
		/// the AAD sheet.
		/// </summary>
		private IEnumerable<ExcelSheetReportData> GenerateReportData(List<Tuple<string, List<InactiveOrganizationUsers>>> reportData, int? orgId = null)
		{
			var result = new List<ExcelSheetReportData>();

			foreach (var data in reportData)
			{
				var sheetName = data.Item1;
				var orgUsersList = data.Item2.OrderBy(u => u.OrganizationName).ToList();
				if (orgId.HasValue)
				{
					orgUsersList = orgUsersList.Where(u => u.OrganizationId == orgId.Value).ToList();
				}
				// A report for a single organization needs no organization header rows.
				var groupedByOrg = !orgId.HasValue;
				var sheet = GenerateExcelReportData(orgUsersList, groupedByOrg, sheetName);
				if (sheet != null)
				{
					result.Add(new ExcelSheetReportData
					{
						Name = sheetName,
						Columns = sheet
					});
				}
			}

			return result;
		}


		/// <summary>
		/// Builds parallel columns where index i of every column forms row i, so each branch must
		/// add to the same columns the same number of times. Returns null when no user row was
		/// produced.
		/// </summary>
		private IEnumerable<ExcelSheetColumn> GenerateExcelReportData(IList<InactiveOrganizationUsers> orgUsersList, bool groupedByOrg, string sheetName)
		{
			var displayNameColumn = new ExcelSheetColumn
			{
				Name = DisplayNameColumn,
				Width = 30,
				Values = new List<string>()
			};

			var userPrincipalNameColumn = new ExcelSheetColumn
			{
				Name = UserPrincipalNameColumn,
				Width = 30,
				Values = new List<string>()
			};
			
			var countryColumn = new ExcelSheetColumn
			{
				Name = CountryColumn,
				Width = 20,
				Values = new List<string>()
			};
			
			var licenseColumn = new ExcelSheetColumn
			{
				Name = LicensesColumn,
				Width = 60,
				Values = new List<string>()
			};

			foreach (var orgUsers in orgUsersList)
			{
				var locOrgUsersList = orgUsers.InactiveUsers.OrderBy(item => item.DisplayName).ToList();

				// An organization without users adds nothing, not even its header row.
				if (locOrgUsersList.Any())
				{
					if (groupedByOrg)
					{
						// Header row: the organization name, marked bold through the generator's
						// prefix, with empty cells in the other columns to keep the rows aligned.
						displayNameColumn.Values.Add(ExcelReportGenerator.Bold + orgUsers.OrganizationName);
						userPrincipalNameColumn.Values.Add(string.Empty);
						// Country and Licenses are filled only on the AAD sheet; on the AD sheet
						// they stay empty and are not returned.
						if (sheetName == MissingAADUsersSheet)
						{
							countryColumn.Values.Add(string.Empty);
							licenseColumn.Values.Add(string.Empty);
						}
					}
					displayNameColumn.Values.AddRange(locOrgUsersList.Select(u => u.DisplayName));
					userPrincipalNameColumn.Values.AddRange(locOrgUsersList.Select(u => u.UserPrincipalName));
					if (sheetName == MissingAADUsersSheet)
					{
						countryColumn.Values.AddRange(locOrgUsersList.Select(u => u.Country));
						// The Licenses column is filled from each user's Notes.
						licenseColumn.Values.AddRange(locOrgUsersList.Select(u => u.Notes));
					}
				}
			}

			// Display name is filled for every row, so an empty column means no rows at all; the
			// caller then drops the sheet.
			if (!displayNameColumn.Values.Any())
			{
				return null;
			}

			if (sheetName == MissingAADUsersSheet)
			{
				return new List<ExcelSheetColumn>
				{
					displayNameColumn,
					userPrincipalNameColumn,
					countryColumn,
					licenseColumn
				};
			}

			return new List<ExcelSheetColumn>
			{
				displayNameColumn,
				userPrincipalNameColumn
			};
		}
		
		/// <summary>
		/// Runs the admin pass, then the per-organization pass, using the effective user of the top
		/// task as sender context for both. A throw in the first pass skips the second pass, since
		/// the caller catches it.
		/// </summary>
		private void NotifyForMissingUsers()
		{
			var user = _userController.Value.GetUser(_taskManager.Value.TopTask.EffectiveUserId);
			
			// Chooses HtmlBody or TextBody in both passes and is passed to SendMessage as the
			// format flag.
			var isHtml = user.HtmlMail;

			// The admin pass queries both lists with true; the organization pass below re-queries
			// them with false.
			var missingO365Users = _office365SyncController.Value.GetMissingO365Users(true);
			var missingAdUsers = _office365SyncController.Value.GetMissingADUsers(true);

			var settings = _userController.Value.GetMailTemplate(user.UserId, "MissingO365UserAdminNotificationLetter");

			var from = settings.From;
			var bcc = settings.CC;
			var subject = settings.Subject;
			var body = isHtml ? settings.HtmlBody : settings.TextBody;
			var priority = settings.Priority;

			// The template is loaded either way, but nothing is sent when both lists are empty.
			if (missingO365Users.Any() || missingAdUsers.Any())
			{
				var templateData = StatementModelExtension.GetTemplateHashtable(
					MissingO365UserAdminNotificationLetterExtension.GetModel(user, missingO365Users, missingAdUsers),
					_userController.Value, _organizationController.Value);
				
				subject = _packageController.Value.EvaluateTemplate(subject, templateData);
				body = _packageController.Value.EvaluateTemplate(body, templateData);

				var addresses = _taskManager.Value.TopTask.GetParamValue("EMAIL_ADDRESSES_TO_NOTIFY");
				if (!string.IsNullOrEmpty(addresses?.ToString()))
				{
					var to = addresses.ToString().Split(';').Select(m => m.Trim()).ToArray();

					var data = new List<Tuple<string, List<InactiveOrganizationUsers>>>
					{
						new Tuple<string, List<InactiveOrganizationUsers>>(MissingADUsersSheet, missingAdUsers),
						new Tuple<string, List<InactiveOrganizationUsers>>(MissingAADUsersSheet, missingO365Users)
					};
					// The workbook is generated once, and its bytes are shared by all recipients.
					// Each message gets its own MemoryStream over that array, so every attachment
					// reads from the start.
					var report = new ExcelReportGenerator(GenerateReportData(data));
					var generatedData = report.Generate();
					var attachedFileData = generatedData.ToArray();

					Array.ForEach(to, t =>
					{
						_taskManager.Value.WriteParameter("to", t);
						_taskManager.Value.WriteParameter("subject", subject);

						var attachments = new[]
						{
							new Attachment(
								new System.IO.MemoryStream(attachedFileData), ReportName,
								"application/vnd.openxmlformats-officedocument.spreadsheetml.sheet")
						};

						_mailHelper.Value.SendMessage(from, t, bcc, subject, body,
							_userController.Value.GetUserGlobalMailCSSSettings(user.UserId), priority, isHtml,
							attachments, settings.AipLabelId);
					});
				}
			}


			// Reloads the template fields for the organization letter, replacing the admin values;
			// isHtml is kept from the same user.
			settings = _userController.Value.GetMailTemplate(user.UserId, "MissingO365UserNotificationLetter");

			from = settings.From;
			bcc = settings.CC;
			subject = settings.Subject;
			body = isHtml ? settings.HtmlBody : settings.TextBody;
			priority = settings.Priority;

			missingO365Users = _office365SyncController.Value.GetMissingO365Users(false);
			missingAdUsers = _office365SyncController.Value.GetMissingADUsers(false);

			// Visits every AAD-missing entry, plus the AD-missing entries whose organization has
			// no AAD entry, so an organization in both lists gets one letter. Example: AAD orgs
			// {1, 2} and AD orgs {2, 3} give the entries for 1 and 2 from AAD and 3 from AD.
			foreach (var missingUsers in missingO365Users.Union(missingAdUsers.Where(mu1 => missingO365Users.All(mu2 => mu1.OrganizationId != mu2.OrganizationId))))
			{
				// The model gets this organization's entry together with both full lists.
				var templateData = StatementModelExtension.GetTemplateHashtable(
					MissingO365UserNotificationLetterExtension.GetModel(user, missingUsers, missingO365Users, missingAdUsers),
					_userController.Value, _organizationController.Value);

				// The result is kept in separate variables so the unevaluated template is reused
				// for the next organization.
				var orgSubject = _packageController.Value.EvaluateTemplate(subject, templateData);
				var orgBody = _packageController.Value.EvaluateTemplate(body, templateData);

				// MailTo is trimmed, and a null or empty MailTo skips this organization.
				var addresses = missingUsers.MailTo?.Trim();

				if (!string.IsNullOrEmpty(addresses))
				{
					var to = addresses.Split(';').Select(m => m.Trim()).ToArray();
					var data = new List<Tuple<string, List<InactiveOrganizationUsers>>>
					{
						new Tuple<string, List<InactiveOrganizationUsers>>(MissingADUsersSheet, missingAdUsers),
						new Tuple<string, List<InactiveOrganizationUsers>>(MissingAADUsersSheet, missingO365Users)
					};
					// Filtered to this organization; in the example above, org 3's report has only
					// the AD sheet, since its AAD rows are empty.
					var report = new ExcelReportGenerator(GenerateReportData(data, missingUsers.OrganizationId));
					var generatedData = report.Generate();
					var attachedFileData  = generatedData.ToArray();

					Array.ForEach(to, t =>
					{
						_taskManager.Value.WriteParameter("to", t);
						_taskManager.Value.WriteParameter("subject", orgSubject);

						var attachments = new[]
						{
							new Attachment(
								new System.IO.MemoryStream(attachedFileData), ReportName,
								"application/vnd.openxmlformats-officedocument.spreadsheetml.sheet")
						};
						// Uses the per-organization subject and body, along with the template's
						// sender, copy address, priority and label.
						_mailHelper.Value.SendMessage(from, t, bcc, orgSubject, orgBody,
							_userController.Value.GetUserGlobalMailCSSSettings(user.UserId), priority, isHtml,
							attachments, settings.AipLabelId);
					});
				}
			}
		}


	}
}
