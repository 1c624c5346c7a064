/*
 * Raises and retires ConnectWise tickets for expiring Azure application credentials, and mails an
 * Excel workbook of expiration and governance data. Ticket creation reduces the expiration records
 * to one per application ID, skips applications that already have a row in
 * AzureApplicationActiveTickets, and records each new ticket there. Closing walks that same table
 * and drops tickets whose application left the collected data or no longer expires within the
 * window. Both ticket paths stop when the ConnectWise client value is null, and test mode only
 * logs what would happen. The report path scopes governance data to the package's organizations,
 * then sends to a direct address and optionally to notification groups.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Text;
using System.Threading.Tasks;
using static TalleRex.Base.Extensions.StringExtensions;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.Code.Reports;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
	public partial class AzureApplicationsController : IAzureApplicationsController
	{
		#region Create Expiration Tickets

		private void CreateAzureAppsExpirationTickets(ApplicationExpiration[] azureExpiredAppsData, string mailTo, bool testMode, bool skipAfterHours)
		{
			// A null client disables the whole batch, so a single warning is written instead of
			// one per application.
			if (_connectWiseApiClient.Value == null)
			{
				_taskManager.WriteWarning("Ticket Creation is disabled. Please check ConnectWise Policy.");
				return;
			}

			using var db = _dbContextFactory.Create();

			// Distinct on ApplicationId yields one ticket per application even when several of its
			// credentials expire; two rows for the same app produce one ticket.
			foreach (var expiredAppId in (from et in azureExpiredAppsData select et.ApplicationId).Distinct())
			{
				// skip already created tickets
				var existedTicket = db.AzureApplicationActiveTickets.FirstOrDefault(t => t.ApplicationId == expiredAppId);
				
				// create a ticket
				if (existedTicket == null)
				{
					// The full array is passed because the callee picks which of the app's records
					// describes the ticket.
					CreateAzureAppsExpirationTicket(azureExpiredAppsData, mailTo, testMode, expiredAppId, db, skipAfterHours);
				}
			}
		}

		private void CreateAzureAppsExpirationTicket(ApplicationExpiration[] azureExpiredAppsData, string mailTo,
			bool testMode, string expiredAppId, EnterpriseServerContext db, bool skipAfterHours)
		{
			// The ID came from this same array, so at least one match exists and index 0 is safe.
			// Ordering by ExpirationDate picks the earliest record: of rows expiring in 10 and 3
			// days, the 3-day one is described. A null date sorts before any value.
			var expiredApp = azureExpiredAppsData.Where(x => x.ApplicationId == expiredAppId).OrderBy(x => x.ExpirationDate).ToArray()[0];

			// The summary doubles as the label in warnings, so a skipped app can still be
			// identified in the log.
			var ticketSummary = "Azure App Expiration:" + expiredApp.AppDisplayName + "/" + expiredApp.Organization.Name;

			// The check sits outside the try, so a missing company ID is logged as a warning
			// rather than an error, and no ticket row is saved.
			if (expiredApp.ConnectWiseCompanyId.IsNullOrEmpty())
			{
				_taskManager.WriteWarning($"Unable to create ticket for '{ticketSummary}'. ConnectWise CompanyId is empty. Please check Customer settings.");
				return;
			}

			// Failures from ConnectWise, the database or the import are caught per application, so
			// the caller's loop moves on to the next app.
			try
			{
				var ticketDescription = GetTicketDescription(expiredApp);

				if (!testMode)
				{
					// Creates a ConnectWise ticket
					var ticketId = CreateConnectWiseTicket(ticketSummary, ticketDescription, expiredApp.ConnectWiseCompanyId, mailTo);

					// Only a positive ticket ID is stored; without a stored row the next run
					// treats the app as ticketless and tries again.
					if (ticketId > 0)
					{
						// save ticket in the db to avoid creation of the ticket again
						db.AzureApplicationActiveTickets.Add(new AzureApplicationActiveTicketsEntity
						{
							Id = ticketId,
							ApplicationId = expiredAppId,
							CreatedTime = _clock.GetCurrentInstant().ToDateTimeUtc(),
							OrgItemId = expiredApp.Organization.Id
						});

						// Saving per ticket keeps earlier tickets recorded even if a later
						// application throws.
						db.SaveChanges();
					}

					// The import below blocks synchronously on its task, so each ticket is
					// imported before the next app is handled.
					_taskManager.Write($"Ticket for '{expiredApp.AppDisplayName}' created. {ticketDescription}, skipAfterHours {skipAfterHours}");

					// import ticket
					_azureIndexTicketImporter.ImportTicket(ticketId, skipAfterHours, _taskManager.TopTask)
						.GetAwaiter()
						.GetResult();
				}
				else
				{
					// Test mode creates neither a ticket nor a database row, so repeated test runs
					// keep reporting the same applications.
					_taskManager.Write($"Ticket for '{expiredApp.AppDisplayName}' will be created. {ticketDescription}. " + $"Assigned to '{mailTo}'");
				}
			}
			catch (Exception ex)
			{
				_taskManager.WriteError(ex, 
					$"CreateAzureAppsExpirationTickets. App:'{expiredApp.AppDisplayName}', " + $"Org:'{expiredApp.Organization.Name}'");
			}
		}

		/// <summary>
		/// The date uses the short date pattern of the current culture, so the ticket text follows
		/// the server's locale.
		/// </summary>
		private static string GetTicketDescription(ApplicationExpiration expiredApp)
		{
			var description = new StringBuilder();

			description.AppendLine("Azure App Expiration:");
			description.AppendLine($"Org:{expiredApp.Organization.Name};");
			description.AppendLine($"Application:{expiredApp.AppDisplayName};");
			description.AppendLine($"ResourceType:{expiredApp.ResourceType};");
			description.AppendLine($"ExpirationType:{expiredApp.ExpirationType};");
			description.AppendLine($"Name: {expiredApp.DisplayName}");
			description.AppendLine($"will expire on {expiredApp.ExpirationDate:d}");

			return description.ToString();
		}

		#endregion

		#region Close Expiration Tickets

		/// <summary>
		/// Unlike creation, a null client here returns silently without a warning.
		/// </summary>
		private void CloseAzureAppsExpirationTickets(List<ApplicationExpiration> azureAppsData, double daysToExpire, bool testMode)
		{
			if (_connectWiseApiClient.Value == null)
			{
				return;
			}

			// The table is materialized with ToList before the loop, so rows removed inside the
			// loop do not disturb the enumeration; the same context is handed to each call.
			using var db = _dbContextFactory.Create();

			// enumerate saved tickets
			foreach (var activeTicket in db.AzureApplicationActiveTickets.ToList())
			{
				CloseAzureAppsExpirationTicket(azureAppsData, daysToExpire, testMode, activeTicket, db);
			}
			
		}

		private void CloseAzureAppsExpirationTicket(List<ApplicationExpiration> azureAppsData, double daysToExpire,
			bool testMode, AzureApplicationActiveTicketsEntity activeTicket, EnterpriseServerContext db)
		{
			// find an app by ID in collected data
			// if app isn't in collection or no longer expires soon - remove its ticket
			var app = azureAppsData.Find(x => x.ApplicationId == activeTicket.ApplicationId);
			// The ticket stays open only while the app is still present and expires by now plus
			// daysToExpire. With 30 days, an app expiring in 20 days keeps its ticket, while one
			// renewed to 60 days out or missing from the data is closed. A null ExpirationDate
			// compares false, so that ticket is closed too.
			if (app != null && app.ExpirationDate <= _clock.GetCurrentInstant().ToDateTimeUtc().AddDays(daysToExpire))
			{
				return;
			}

			// The app may be null here, so the display name and organization parts come out empty
			// and only the ID identifies it.
			var appInfo = $"'{activeTicket.ApplicationId}/{app?.AppDisplayName}/{app?.Organization.Name}'";

			// If GetTicket finds nothing, the ConnectWise ticket is already gone; only the
			// database row is removed.
			try
			{
				// check if ticket exist. we need remove only real tickets!
				if (_connectWiseApiClient.Value.GetTicket(activeTicket.Id) != null)
				{
					// close ticket
					if (!testMode)
					{
						CloseConnectWiseTicket(activeTicket.Id);
						_taskManager.Write("Ticket was closed for App " + appInfo);
					}
					else
					{
						_taskManager.Write("Ticket will be closed for App " + appInfo);
					}
				}

				// remove from db
				if (!testMode)
				{
					// activeTicket was loaded through this same context, so Find returns that
					// tracked instance and Remove deletes its row.
					db.AzureApplicationActiveTickets.Remove(db.AzureApplicationActiveTickets.Find(activeTicket.Id) !);
					db.SaveChanges();

					_taskManager.Write("Ticket was removed from DB for App " + appInfo);
				}
				else
				{
					_taskManager.Write("Ticket will be removed from DB for App " + appInfo);
				}
			}
			catch (Exception ex)
			{
				_taskManager.WriteError(ex, "CloseAzureAppsExpirationTickets. " + appInfo);
			}
		}

		#endregion

		/// <summary>
		/// Reports go out through the package owner's "AzureAppsReportLetter" template; the owner's
		/// HtmlMail flag chooses between the HTML and text bodies.
		/// </summary>
		public async Task SendAppsExpirationNotifyMessage(IEnumerable<ApplicationExpiration> reportData,
			List<ConsentedAppReportItem> consentedAppsData, string mailTo,
			int scheduleId = 0, int organizationItemId = 0)
		{
			var admin = _packageController.Value.GetPackageOwner(_taskManager.TopTask.PackageId);

			var template = _userController.Value.GetMailTemplate(admin.Id, "AzureAppsReportLetter");
			var from = template.From;
			var cc = template.CC;
			var subject = template.Subject;
			var priority = template.Priority;
			var isHtml = admin.HtmlMail;
			var body = isHtml ? template.HtmlBody : template.TextBody;

			// The letter is built with an empty message list, so the template receives only the
			// user and organization values.
			var contentHashtable = new InfoMessagesLetter { User = admin, InfoMessages = new List<string>() }
				.GetTemplateHashtable(_userController.Value, _organizationController.Value);			
			
			body = _packageController.Value.EvaluateTemplate(body, contentHashtable);
			var cssParams = _userController.Value.GetUserGlobalMailCSSSettings(admin.Id);

			// generate Excel data for attachment
			var reportDataArray = reportData as ApplicationExpiration[] ?? reportData.ToArray();
			// An organizationItemId of zero or less widens the scope to every organization in the
			// package.
			var scopeOrgIds = GetReportScope(organizationItemId);
			_taskManager.Write($"Report scope: {scopeOrgIds.Count} organization(s)");
			var hygieneData = GetHygieneReportData(scopeOrgIds);
			var consentAuditData = GetConsentAuditReportData(scopeOrgIds);
			var activityData = GetActivityReportData(scopeOrgIds);
			var publisherData = GetPublisherReportData(scopeOrgIds);
			// All six data sets are fetched before any mail is sent, so a failure here aborts both
			// the direct and the group delivery.
			var excelReportGenerator = new ExcelReportGenerator(
				BuildReportSheets(reportDataArray, consentedAppsData, hygieneData, consentAuditData, activityData, publisherData));
			var attachedFileData = excelReportGenerator.Generate();

			// The first workbook stream is disposed in finally, only after the direct send has
			// used it.
			try
			{
				var attachments = PrepareReportAttachments(attachedFileData);

				_taskManager.WriteParameter("from", from);
				_taskManager.WriteParameter("to", mailTo);
				_taskManager.WriteParameter("subject", subject);

				// Send direct message to the user
				if (!String.IsNullOrEmpty(mailTo))
				{
					// An empty mailTo skips the direct message, but notification groups are still
					// served when scheduleId is set.
					_mailHelper.Value.SendMessage(from, mailTo, cc, subject, body, cssParams, priority, isHtml, attachments, template.AipLabelId);
				}

				// Send to the user groups
				if (scheduleId > 0)
				{
					// Group delivery failures are caught here, so they are logged without undoing
					// a direct message that already went out.
					try
					{
						// Generate a new report for notification groups
						var ngExcelReportGenerator = new ExcelReportGenerator(
							BuildReportSheets(reportDataArray, consentedAppsData, hygieneData, consentAuditData, activityData, publisherData));

						// A separate workbook stream is built from the same data for the group
						// attachment; the using declaration disposes it when this block ends.
						using var ngAttachedFileData = ngExcelReportGenerator.Generate();
						var ngAttachments = PrepareReportAttachments(ngAttachedFileData);

						// The address list is split on commas, trimmed and stripped of blanks:
						// "a@x, ,b@x" becomes two addresses, and a blank mailTo passes null.
						string[] toAddresses = string.IsNullOrWhiteSpace(mailTo)
							? null
							: mailTo.Split(',')
								.Select(e => e.Trim())
								.Where(e => !string.IsNullOrWhiteSpace(e))
								.ToArray();

						await _notificationGroupProcessor.Value.SendMessage(scheduleId, from, cc, string.Empty, subject, body,
							cssParams, priority, isHtml, ngAttachments, template.AipLabelId, toAddresses);
					}
					catch (Exception ex)
					{
						_taskManager.WriteError(ex, "Error sending notification group message");
					}
				}
			}
			finally
			{
				attachedFileData?.Dispose();
			}
		}

		/// <summary>
		/// Converts the expiration rows into columns, then delegates to the overload that assembles
		/// the sheets.
		/// </summary>
		private List<ExcelSheetReportData> BuildReportSheets(ApplicationExpiration[] expirationData,
			List<ConsentedAppReportItem> consentedAppsData,
			List<HygieneReportRow> hygieneData,
			List<ConsentAuditReportRow> consentAuditData,
			List<ActivityReportRow> activityData,
			List<PublisherReportRow> publisherData)
		{
			return BuildReportSheets(GenerateAppExpirationExcelReportData(expirationData), consentedAppsData,
				hygieneData, consentAuditData, activityData, publisherData);
		}

		private List<ExcelSheetReportData> BuildReportSheets(
			IEnumerable<ExcelSheetColumn> expirationColumns,
			List<ConsentedAppReportItem> consentedAppsData,
			List<HygieneReportRow> hygieneData,
			List<ConsentAuditReportRow> consentAuditData,
			List<ActivityReportRow> activityData,
			List<PublisherReportRow> publisherData)
		{
			// The expiration sheet is always first, even with no rows; each later sheet is
			// appended only when its data is non-empty, in this fixed order.
			var sheets = new List<ExcelSheetReportData>
			{
				new()
				{
					Name = "Expiration Report",
					Columns = expirationColumns
				}
			};

			if (consentedAppsData != null && consentedAppsData.Count > 0)
			{
				sheets.Add(new ExcelSheetReportData
				{
					Name = "Consented Apps Report",
					Columns = GenerateConsentedAppsExcelReportData(consentedAppsData)
				});
			}

			// governance sheets
			if (hygieneData != null && hygieneData.Count > 0)
			{
				sheets.Add(new ExcelSheetReportData
				{
					Name = "App Registration Hygiene",
					Columns = GenerateHygieneExcelReportData(hygieneData)
				});
			}

			if (consentAuditData != null && consentAuditData.Count > 0)
			{
				sheets.Add(new ExcelSheetReportData
				{
					Name = "Consent Audit",
					Columns = GenerateConsentAuditExcelReportData(consentAuditData)
				});
			}

			if (activityData != null && activityData.Count > 0)
			{
				sheets.Add(new ExcelSheetReportData
				{
					Name = "Activity",
					Columns = GenerateActivityExcelReportData(activityData)
				});
			}

			if (publisherData != null && publisherData.Count > 0)
			{
				sheets.Add(new ExcelSheetReportData
				{
					Name = "Publisher Trust",
					Columns = GeneratePublisherExcelReportData(publisherData)
				});
			}

			return sheets;
		}

		/// <summary>
		/// Wraps the stream as a single .xlsx attachment with the spreadsheet MIME type.
		/// </summary>
		private static Attachment[] PrepareReportAttachments(Stream stream)
		{
			return
			[
				new Attachment(stream, "AzureAppsReport.xlsx",
					"application/vnd.openxmlformats-officedocument.spreadsheetml.sheet")
			];
		}

		/// <summary>
		/// Rows are written in input order, with a bold organization header row whenever the
		/// organization ID differs from the previous item's. Input ordered A, A, B, A yields
		/// headers A, B, A, so callers should group by organization.
		/// </summary>
		private IEnumerable<ExcelSheetColumn> GenerateAppExpirationExcelReportData(
			IEnumerable<ApplicationExpiration> reportData)
		{
			var appColumn = new ExcelSheetColumn { Name = "Application", Width = 40, Values = [] };
			var typeColumn = new ExcelSheetColumn { Name = "Resource Type", Width = 20, Values = [] };
			var expTypeColumn = new ExcelSheetColumn { Name = "Expiration Type", Width = 30, Values = [] };
			var nameColumn = new ExcelSheetColumn { Name = "Name", Width = 60, Values = [] };
			var expDateColumn = new ExcelSheetColumn { Name = "Expiration Date", Width = 20, Values = [] };

			Organization prevOrg = null;

			foreach (ApplicationExpiration appExpItem in reportData)
			{
				// Every branch adds exactly one value to each of the five columns, keeping their
				// rows aligned.
				if (prevOrg == null || appExpItem.Organization.Id != prevOrg.Id) //new org
				{
					prevOrg = appExpItem.Organization;
					appColumn.Values.Add(ExcelReportGenerator.Bold + "Organization: " + prevOrg.Name);
					typeColumn.Values.Add(string.Empty);
					expTypeColumn.Values.Add(string.Empty);
					nameColumn.Values.Add(string.Empty);
					expDateColumn.Values.Add(string.Empty);
				}

				appColumn.Values.Add(appExpItem.AppDisplayName);
				typeColumn.Values.Add(appExpItem.ResourceType.ToString());
				expTypeColumn.Values.Add(appExpItem.ExpirationType.ToString());
				nameColumn.Values.Add(appExpItem.DisplayName);

				// Past-due dates are prefixed with the red marker; the comparison is in UTC while
				// the shown date is converted to server local time.
				var color = appExpItem.ExpirationDate < _clock.GetCurrentInstant().ToDateTimeUtc()
					? ExcelReportGenerator.Red
					: "";
				expDateColumn.Values.Add($"{color}{appExpItem.ExpirationDate.Value.ToLocalTime():d}");
			}

			return [appColumn, typeColumn, expTypeColumn, nameColumn, expDateColumn];
		}

		/// <summary>
		/// Null text fields become empty strings so all six columns keep the same row count;
		/// AdminConsented is rendered as Yes or No.
		/// </summary>
		private static IEnumerable<ExcelSheetColumn> GenerateConsentedAppsExcelReportData(
			List<ConsentedAppReportItem> reportItems)
		{
			var tenantColumn = new ExcelSheetColumn { Name = "Tenant/Customer", Width = 30, Values = [] };
			var appNameColumn = new ExcelSheetColumn { Name = "Application Name", Width = 40, Values = [] };
			var permissionsColumn = new ExcelSheetColumn { Name = "Permissions", Width = 50, Values = [] };
			var adminConsentedColumn = new ExcelSheetColumn { Name = "Admin Consented", Width = 15, Values = [] };
			var expirationColumn = new ExcelSheetColumn { Name = "Expiration", Width = 20, Values = [] };
			var justificationColumn = new ExcelSheetColumn { Name = "Justification", Width = 40, Values = [] };

			foreach (ConsentedAppReportItem item in reportItems)
			{
				tenantColumn.Values.Add(item.TenantName ?? string.Empty);
				appNameColumn.Values.Add(item.ApplicationName ?? string.Empty);
				permissionsColumn.Values.Add(item.Permissions ?? string.Empty);
				adminConsentedColumn.Values.Add(item.AdminConsented ? "Yes" : "No");
				expirationColumn.Values.Add(item.Expiration ?? string.Empty);
				justificationColumn.Values.Add(item.Justification ?? string.Empty);
			}

			return [tenantColumn, appNameColumn, permissionsColumn, adminConsentedColumn, expirationColumn, justificationColumn];
		}

		/// <summary>
		/// Collects the IDs of the package's organizations and narrows them to the requested
		/// organization when one is given.
		/// </summary>
		private List<int> GetReportScope(int organizationItemId)
		{
			var packageOrgIds = _organizationController.Value
				.GetOrganizations(_taskManager.TopTask.PackageId, true)
				.Select(o => o.Id);

			return NarrowReportScope(packageOrgIds, organizationItemId);
		}

		/// <summary>
		/// Narrows the report scope when a specific organization is requested. The organization must
		/// already be part of the supplied set. Returns an empty scope if the requested org is not
		/// in the supplied set, so the report never falls back to package-wide data.
		/// </summary>
		internal static List<int> NarrowReportScope(IEnumerable<int> packageOrgItemIds, int organizationItemId)
		{
			// A null source becomes an empty list and duplicates are dropped. For IDs 3, 5, 5:
			// organization 5 yields [5], organization 7 yields an empty list, and 0 yields [3, 5].
			var ids = (packageOrgItemIds ?? Enumerable.Empty<int>()).Distinct().ToList();
			if (organizationItemId <= 0)
				return ids;

			return ids.Where(id => id == organizationItemId).ToList();
		}

	}
}
