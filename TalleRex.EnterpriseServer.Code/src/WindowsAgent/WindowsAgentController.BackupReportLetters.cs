/*
 * Builds and sends backup-report notifications and resolves backup policy thresholds. A
 * notification model becomes an in-memory Excel workbook with a VM sheet and an O365 sheet, then
 * an Attachment or a byte array, and SendEmail fills the user's mail template around it. The
 * policy methods fill each null threshold from device or user settings. The history-item setter
 * does the reverse, clearing values that equal the policy so only overrides are stored. A devices
 * report combines managed devices, BitLocker key presence and, when available, unmanaged devices.
 */
using ConnectWiseProxy;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using TalleRex.Base.Common;
using TalleRex.Base.Defer;
using TalleRex.Base.Extensions;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.MailTemplate;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Base.Tasks;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.ExchangeServer;
using TalleRex.EnterpriseServer.Code.MailTemplate;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.EnterpriseServer.Code.WindowsAgent.Services;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using TalleRex.Providers.Base.OS;
using TalleRex.Providers.Base.ResultObjects;
using TalleRex.Base.Access;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Net.Mime;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Xml.Serialization;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.Azure.Devices;
using Microsoft.Azure.Devices.Shared;
using Microsoft.Graph.Models;
using TalleRex.EnterpriseServer.Base.WindowsAgent.DevicesReport;
using Newtonsoft.Json;
using OpenAI;
using OpenAI.Chat;
using Microsoft.Extensions.Hosting;
using Attachment = global::System.Net.Mail.Attachment;
using Workbook = DocumentFormat.OpenXml.Spreadsheet.Workbook;
using UserSettings = TalleRex.EnterpriseServer.Base.Users.UserSettings;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent
{
	public partial class WindowsAgentController : IWindowsAgentController
	{

		/// <summary>
		/// Returns null when no user has a row in either sheet, so callers can skip the attachment.
		/// Otherwise it returns an xlsx built from each user's Records and O365Records. The
		/// Attachment wraps a new MemoryStream over a copy of the bytes, because memoryStream is
		/// disposed when these using blocks end.
		/// </summary>
		private Attachment GenerateBackupReportNotificationsLetterAttachment(BackupReportNotificationsLetter model)
		{
			// Set by a data row in either sheet; header rows alone leave it false.
			var hasData = false;
			using (var memoryStream = new MemoryStream())
			{
				using (var document = SpreadsheetDocument.Create(memoryStream, SpreadsheetDocumentType.Workbook))
				{
					WorkbookPart workbookpart = document.AddWorkbookPart();
					workbookpart.Workbook = new Workbook();

					// Create Stylesheet
					WorkbookStylesPart stylePart = document.WorkbookPart.AddNewPart<WorkbookStylesPart>();
					// The stylesheet is created first because the header cells reference its style
					// index CELL_STYLE_BOLD_BORDER_ALL.
					stylePart.Stylesheet = OpenXMLUtils.GenerateStyleSheet();
					stylePart.Stylesheet.Save();

					var sheets = new Sheets();
					workbookpart.Workbook.AppendChild(sheets);

					// Incremented per sheet, giving 1 to "VM's" and 2 to "O365", so each Sheet has
					// a distinct id.
					uint sheetId = 1;

					var frozenPane = 1d;

					// This graphics object and font are passed to every SingleRow call, which
					// reports a width per column through its out list.
					var g = _exchangeServerController.Value.GetSimpleGraphics(GraphicsUnit.Pixel);
					var f = _exchangeServerController.Value.GetSimpleFont();
					List<double> mergedColumnWidths;

					#region WorkSheet Physical machines and VMs

					var worksheetPart = workbookpart.AddNewPart<WorksheetPart>();
					Columns cols = new Columns();
					SheetData sheetData = new SheetData();
					worksheetPart.Worksheet = new Worksheet();
					// Runs before cols and sheetData are appended, so whatever it adds to the
					// worksheet comes ahead of them in append order.
					OpenXMLUtils.AddFrozenHeaderRow(ref worksheetPart, frozenPane);
					worksheetPart.Worksheet.AppendChild(cols);
					worksheetPart.Worksheet.AppendChild(sheetData);

					// The relationship id ties the Sheet entry in the workbook to this worksheet
					// part.
					var part = workbookpart.GetIdOfPart(worksheetPart);

					var sheet = new Sheet()
					{
						Id = part,
						SheetId = sheetId++,
						Name = "VM's"
					};
					sheets.Append(sheet);

					// Row number handed to SingleRow: the header takes 1 and data rows take 2, 3
					// and so on.
					uint index = 1;
					// The header row also seeds mergedColumnWidths from the header texts before
					// any data row is measured.
					var row = _exchangeServerController.Value.SingleRow(g, f, out mergedColumnWidths, index++,
						"Customer",
						"Device",
						"VM",
						"Success Copies Count",
						"Warning Copies Count",
						"Error Copies Count",
						"Last Backup Date",
						"Number Of Days Since Last Seen",
						"Backup Copy RPO",
						"Result",
						"Result Reason",
						"Reason",
						"Notes",
						"Status");

					foreach (Cell cell in row.Elements<Cell>())
					{
						cell.StyleIndex = OpenXMLUtils.CELL_STYLE_BOLD_BORDER_ALL;
					}

					sheetData.AppendChild(row);

					// Users with null Records are skipped and the rest are flattened into
					// user/record pairs. For example, user A with two records and user B with one
					// give three rows, each starting with its owner's name.
					var rows = model.Users
						.Where(x => x.Records != null)
						.SelectMany(o => o.Records.Select(o1 => new { User = o, Record = o1 }));

					foreach (var rw in rows)
					{
						hasData = true;
						List<double> mergedColumnWidths2;
						var rec = rw.Record;
						var u = rw.User;

						row = _exchangeServerController.Value.SingleRow(g, f, out mergedColumnWidths2, index++,
							u.Name,
							rec.DeviceName,
							rec.ObjectName,
							rec.SuccessCopiesCount,
							rec.WarningCopiesCount,
							rec.ErrorCopiesCount,
							rec.LastBackupDate,
							rec.NumberOfDaysSinceLastSeen,
							rec.NumberOfDaysSinceLastBackup,
							rec.Result,
							rec.ResultReason,
							rec.Reason,
							rec.Notes,
							rec.Status);

						sheetData.AppendChild(row);

						// Folds this row's widths into the running list so the column widths set
						// below account for every row, not just the header.
						_exchangeServerController.Value.MergeColumnInfo(mergedColumnWidths, mergedColumnWidths2);
					}

					// One Column per width, with Min equal to Max so each covers a single 1-based
					// column; the third width applies to column 3 only.
					uint columnIndex2 = 1;
					foreach (double width in mergedColumnWidths)
					{
						Column column = new Column();
						column.Min = columnIndex2;
						column.Max = columnIndex2;
						column.BestFit = true;
						columnIndex2++;
						column.Width = width;
						column.CustomWidth = true;
						cols.AppendChild(column);
					}

					#endregion

					#region WorkSheet O365

					// The O365 sheet repeats the same steps with fresh Columns and SheetData. The
					// row index restarts at 1.
					worksheetPart = workbookpart.AddNewPart<WorksheetPart>();
					cols = new Columns();
					sheetData = new SheetData();
					worksheetPart.Worksheet = new Worksheet();
					OpenXMLUtils.AddFrozenHeaderRow(ref worksheetPart, frozenPane);
					worksheetPart.Worksheet.AppendChild(cols);
					worksheetPart.Worksheet.AppendChild(sheetData);

					part = workbookpart.GetIdOfPart(worksheetPart);

					sheet = new Sheet()
					{
						Id = part,
						SheetId = sheetId++,
						Name = "O365"
					};
					sheets.Append(sheet);

					index = 1;
					// The out parameter replaces mergedColumnWidths, so widths measured on the VM
					// sheet do not carry into this sheet.
					row = _exchangeServerController.Value.SingleRow(g, f, out mergedColumnWidths, index++,
						"Customer",
						"Device",
						"Object Type",
						"Object Name",
						"Result",
						"Result Reason",
						"Last Backup Date",
						"Last Seen Days",
						"Backup Copy RPO");

					foreach (Cell cell in row.Elements<Cell>())
					{
						cell.StyleIndex = OpenXMLUtils.CELL_STYLE_BOLD_BORDER_ALL;
					}

					sheetData.AppendChild(row);

					// Same pairing as the VM sheet, but over O365Records; users whose O365Records
					// is null contribute nothing.
					var o365Rows = model.Users
						.Where(x => x.O365Records != null)
						.SelectMany(o => o.O365Records.Select(o1 => new { User = o, Record = o1 }));

					foreach (var rw in o365Rows)
					{
						hasData = true;
						List<double> mergedColumnWidths2;
						var rec = rw.Record;
						var u = rw.User;

						row = _exchangeServerController.Value.SingleRow(g, f, out mergedColumnWidths2, index++,
							u.Name,
							rec.DeviceName,
							rec.ObjectType,
							rec.ObjectName,
							rec.ResultStr,
							rec.CategoryStr,
							rec.LastBackupDate,
							rec.LastSeenDaysCountStr,
							rec.LastBackupDaysCountStr);

						sheetData.AppendChild(row);

						_exchangeServerController.Value.MergeColumnInfo(mergedColumnWidths, mergedColumnWidths2);
					}

					columnIndex2 = 1;
					foreach (double width in mergedColumnWidths)
					{
						Column column = new Column();
						column.Min = columnIndex2;
						column.Max = columnIndex2;
						column.BestFit = true;
						columnIndex2++;
						column.Width = width;
						column.CustomWidth = true;
						cols.AppendChild(column);
					}

					#endregion

					// Saved while the document is still open, so the package contents are in
					// memoryStream before its bytes are copied below.
					document.Save();

					return hasData
						? new Attachment(new MemoryStream(memoryStream.ToArray()), "Report.xlsx")
						: null;
				}
			}
		}

		/// <summary>
		/// Gives an empty array rather than null when the report has no data rows. Otherwise it
		/// reads the attachment's whole content stream and disposes it.
		/// </summary>
		private byte[] GenerateBackupReportNotificationsLetterBytes(BackupReportNotificationsLetter model)
		{
			var attachment = GenerateBackupReportNotificationsLetterAttachment(model);
			if (attachment == null)
			{
				return Array.Empty<byte>();
			}

			using (var stream = attachment.ContentStream)
			{
				// Rewinds so the read covers the full stream regardless of its current position.
				stream.Position = 0;
				var bytes = new byte[stream.Length];
				stream.ReadExactly(bytes);

				return bytes;
			}
		}
		/// <summary>
		/// Does nothing when the settings are disabled. Any exception, including the last failed
		/// send, is logged as a warning and never reaches the caller.
		/// </summary>
		private void SendEmail(int userId, BackupReportNotificationSettings notificationSettings, string settingsName, TemplateHashtable hashTable, Attachment attachment)
		{
			try
			{
				if (!notificationSettings.Enabled)
				{
					return;
				}

				var user = _userController.Value.GetUser(userId);
				var settings = _userController.Value.GetMailTemplate(userId, settingsName);

				string subject = settings.Subject;
				bool isHtml = user.HtmlMail;
				string body = isHtml ? settings.HtmlBody : settings.TextBody;
				string from = settings.From;
				string to = notificationSettings.Email;
				MailPriority priority = settings.Priority;

				// A UserName supplied by the caller is kept; the user's first name is used only
				// when the key is absent.
				if (!hashTable.ContainsKey("UserName"))
				{
					hashTable.Add("UserName", user.FirstName);
				}

				// Only a string AiSummary is converted, and only for HTML mail. The caller's
				// hashTable is modified in place.
				if (isHtml && hashTable["AiSummary"] is string rawAiSummary)
				{
					hashTable["AiSummary"] = AiSummaryHtmlFormatter.ToHtml(rawAiSummary);
				}

				subject = _packageController.Value.EvaluateTemplate(subject, hashTable);
				body = _packageController.Value.EvaluateTemplate(body, hashTable);

				// No attachment is passed as null, not as an empty array.
				var attachments = attachment == null ? null : new[] { attachment };

				// Each failed attempt is logged with its number before the next try.
				CmdUtils.DoSeveralAttempts(() =>
				{
					var result = _mailHelper.Value.SendMessage(
						from,
						to,
						null,
						subject,
						body,
						_userController.Value.GetUserGlobalMailCSSSettings(userId),
						priority,
						isHtml,
						attachments,
						settings.AipLabelId);

					// A negative send result is turned into an exception so that DoSeveralAttempts
					// counts it as a failed attempt.
					if (result < 0)
					{
						throw BusinessErrorCodes.Exception(result);
					}
				},
				(ex, attempt, attemptCount) =>
				{
					_taskManager.Write($"SendEmail Error [UserId={userId}] (attempt {attempt} of {attemptCount}): {ex.Message}");
				});
			}
			catch (Exception ex)
			{
				_taskManager.WriteWarning($"SendEmail Error [UserId={userId}]: {ex}");
			}
		}

		/// <summary>
		/// Each null threshold on the stored item is filled from the device's policy settings. The
		/// Lazy loads those settings only if at least one field is null. For example, a null
		/// MaxLastSeenDaysCount with a policy value of 7 comes back as 7.
		/// </summary>
		public BackupReportObjectHistoryItem GetLastBackupReportObjectHistoryItem(int deviceId, Guid objectId, DateTime? date)
		{
			var item = _windowsAgentDataProvider.GetLastBackupReportObjectHistoryItem(deviceId, objectId, date);
			var policy = new Lazy<DeviceSettings>(() => GetDeviceSettingsWithPolicies(deviceId, false));

			item.MaxLastSeenDaysCount = item.MaxLastSeenDaysCount ?? policy.Value.VeeamMaxLastSeenDaysCount;
			item.MinRestorePointsCount = item.MinRestorePointsCount ?? policy.Value.VeeamMinRestorePointsCount;
			item.MinCopiesCount = item.MinCopiesCount ?? policy.Value.VeeamMinCopiesCount;
			item.MinRpoDaysAllowed = item.MinRpoDaysAllowed ?? policy.Value.VeeamMinRpoDaysAllowed;

			return item;
		}

		/// <summary>
		/// Clears any threshold equal to the device policy before storing, so only real overrides
		/// are saved and a later Get fills the cleared fields from the current policy. With a
		/// policy MinCopiesCount of 2, an item value of 2 is stored as null and 3 is stored as 3.
		/// </summary>
		public void SetLastBackupReportObjectHistoryItem(int deviceId, Guid objectId, BackupReportObjectHistoryItem item)
		{
			var policy = new Lazy<DeviceSettings>(() => GetDeviceSettingsWithPolicies(deviceId, false));

			if (item.MaxLastSeenDaysCount != null && item.MaxLastSeenDaysCount == policy.Value.VeeamMaxLastSeenDaysCount) item.MaxLastSeenDaysCount = null;
			if (item.MinRestorePointsCount != null && item.MinRestorePointsCount == policy.Value.VeeamMinRestorePointsCount) item.MinRestorePointsCount = null;
			if (item.MinCopiesCount != null && item.MinCopiesCount == policy.Value.VeeamMinCopiesCount) item.MinCopiesCount = null;
			if (item.MinRpoDaysAllowed != null && item.MinRpoDaysAllowed == policy.Value.VeeamMinRpoDaysAllowed) item.MinRpoDaysAllowed = null;

			_windowsAgentDataProvider.SetLastBackupReportObjectHistoryItem(deviceId, objectId, item);
		}

		public BackupReportPolicy GetBackupReportPolicyByDate(int? userId, DateTime date)
		{
			var policy = new Lazy<UserSettings>(() =>
			{
				// A null userId is treated as user 1.
				var id = userId ?? 1;
				// A user other than 1 without the device-backup override quota falls back to its
				// owner's settings. An owner id of 0 or null ends at user 1.
				if (id != 1 && CheckDeviceBackupSettingsOverrideQuotaByUserId(id) == false)
				{
					id = _userController.Value.GetUserOwnerById(id).GetValueOrDefault();
					if (id == 0)
					{
						id = 1;
					}
				}

				return _userController.Value.GetUserSettings(id, UserSettings.DEVICE_BACKUP_REPORT_POLICY);
			});

			// User 1 is queried as null at the data provider.
			var result = _windowsAgentDataProvider.GetBackupReportPolicyByDate(userId == 1 ? null : userId, date);
			// Each threshold comes from the stored policy, then from the user settings, then from
			// the fixed defaults 10, 1, 1 and 10.
			result.MaxLastSeenDaysCount = result.MaxLastSeenDaysCount ?? policy.Value.GetInt(UserSettings.DEVICE_BACKUP_REPORT_POLICY_MAX_LAST_SEEN_DAYS_COUNT, 10);
			result.MinRestorePointsCount = result.MinRestorePointsCount ?? policy.Value.GetInt(UserSettings.DEVICE_BACKUP_REPORT_POLICY_MIN_RESTORE_POINTS_COUNT, 1);
			result.MinValidCopyCount = result.MinValidCopyCount ?? policy.Value.GetInt(UserSettings.DEVICE_BACKUP_REPORT_POLICY_MIN_COPIES_COUNT, 1);
			result.MinRpoDaysAllowed = result.MinRpoDaysAllowed ?? policy.Value.GetInt(UserSettings.DEVICE_BACKUP_REPORT_POLICY_MIN_RPO_DAYS_ALLOWED, 10);
			// Unlike the thresholds, AllowCustomerOverride is always taken from the settings,
			// defaulting to true.
			result.AllowCustomerOverride = policy.Value.GetBoolOrDefault(UserSettings.DEVICE_BACKUP_REPORT_POLICY_ALLOW_CUSTOMER_OVERRIDE, defaultValue: true);
			return result;
		}

		/// <summary>
		/// Returns null if any step outside the unmanaged-device lookup throws; the error is
		/// written to the task log.
		/// </summary>
		public async Task<byte[]> GenerateDevicesReportFile(int itemId, int packageId, string directory, string file, bool excludeDeviceStorage, int organizationLocationId, bool groupByLocation)
		{
			var task = _taskManager.StartTask("DEVICES_REPORT", "GenerateDevicesReportFile");

			try
			{
				// Page 0 with size int.MaxValue fetches every device in one call.
				var devices = await GetDevicesPagedWithRealTimeInfo(itemId, "", "", "", 0, int.MaxValue, false, organizationLocationId, null, true);
				var includeBitLocker = !excludeDeviceStorage;

				var bitLockerDeviceIds = _windowsAgentService.Value.GetDeviceIdsWithSavedBitLockerKeys(
					devices.Items.Select(d => d.ID).ToArray());

				var devicesReportInfo = _windowsAgentService.Value.GetDevicesReport(
					devices.Items,
					bitLockerDeviceIds,
					includeBitLocker,
					false,
					groupByLocation).ToList();

				ManagedDeviceInfo[] unmanagedDevices = Array.Empty<ManagedDeviceInfo>();

				try
				{
					// Unmanaged devices are fetched only when the package has a Microsoft Online
					// service id above 0; otherwise null is passed on.
					if (_microsoftOnlineServicesController.Value.GetMosServiceId(packageId) > 0)
					{
						var unmanagedDevicePaged = await GetUnmanagedDevices(new UnmanagedDevicesFilterPaged
						{
							OrgItemId = itemId,
							Deleted = false,
							FilterValue = null,
							PageIndex = 0,
							PageSize = int.MaxValue,
							Status = UnmanagedDevicesFilter.All,
							ShowMdm = true,
							ShowMobile = true,
						});

						unmanagedDevices = unmanagedDevicePaged.Items;
					}
					else
					{
						unmanagedDevices = null;
					}
				}
				catch (Exception ex)
				{
					// A failed unmanaged-device lookup is logged and the report is still built
					// with the empty array.
					_taskManager.WriteError(ex);
				}

				var result = GenerateDevicesReportExcelData(devicesReportInfo, unmanagedDevices);

				return result.ToArray();
			}
			catch (Exception ex)
			{
				_taskManager.WriteError(ex);
			}
			finally
			{
				// The task is disposed on both success and failure.
				task?.Dispose();
			}

			return null;
		}
	}
}
