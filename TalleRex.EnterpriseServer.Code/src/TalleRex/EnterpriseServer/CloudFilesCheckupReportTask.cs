/*
 * A scheduled job scans the shared and personal cloud folders of one organization, or all
 * organizations in a package, for names with disallowed characters or too many dots, or whose URL
 * is over 250 characters, and mails the findings as Excel reports. DoWork reads the recipient
 * email, organization item id and global-report flag from the top task. It builds one
 * CloudFilesReport per organization that has findings, using GetOrganizationFolders to list
 * folders and GetInvalidCloudFiles to walk each folder tree. Organizations that enable
 * notification and have a recipient get their own report, sent on separate tasks. DoWork waits for
 * those sends and can then mail one combined report through SendMessage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Threading.Tasks;
using System.IO;
using System.Net.Mail;

using TalleRex.EnterpriseServer;
using TalleRex.EnterpriseServer.Base.ExchangeServer;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.Providers.HostedSolution;
using TalleRex.Providers.StorageSpaces;
using TalleRex.EnterpriseServer.MailTemplate;
using TalleRex.EnterpriseServer.MailTemplate.Models;
using TalleRex.EnterpriseServer.Code;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.Code.ExchangeOnline.Managers;
using TalleRex.EnterpriseServer.Code.Reports;

namespace TalleRex.EnterpriseServer
{
	public class CloudFilesCheckupReportTask : SchedulerTask
	{
		/// <summary>
		/// Names of the top-task parameters this job reads.
		/// </summary>
		private static readonly string EMAIL = "EMAIL";
		private readonly string OrganizationItemId = "ORGANIZATION_ITEM_ID";
		private readonly string SendGlobalReport = "SEND_GLOBAL_REPORT";

		/// <summary>
		/// Characters that make a file or folder name reportable; HasInvalidChar tests each one as
		/// a substring.
		/// </summary>
		private readonly string[] INVALID_CHARS = { "~", "\"", "#", "%", "&", "*", ":", "<", ">", "?", "/", "\\", "{", "|", "}" };
		/// <summary>
		/// Limit on the encoded item URL, compared with a strict greater-than, so 250 characters
		/// pass and 251 are reported.
		/// </summary>
		private readonly int MAX_DEFINED_LENGTH = 250;

		public override void DoWork()
		{
			try
			{
				TaskManager.Write("Start CloudFilesCheckNameSpecialCharsAndLenghtTask");

				BackgroundTask topTask = TaskManager.TopTask;

				var user = PackageController.GetPackageOwner(topTask.PackageId);
				TaskManager.WriteParameter("user", user.Username);

				string email = topTask.GetParamValue(EMAIL).ToString();
				int itemId;
				// If the value is not a number, TryParse leaves itemId at 0, which the filter
				// below treats as every organization in the package.
				int.TryParse((string)topTask.GetParamValue(OrganizationItemId), out itemId);

				bool sendGlobalReport;
				// An absent or unparsable flag leaves sendGlobalReport false.
				bool.TryParse(Convert.ToString(topTask.GetParamValue(SendGlobalReport)), out sendGlobalReport);

				TaskManager.WriteParameter("email", email);
				TaskManager.WriteParameter("itemId", itemId);
				TaskManager.WriteParameter("sendGlobalReport", sendGlobalReport);

				var orgs = OrganizationController.GetOrganizations(topTask.PackageId, true);

				var items = new List<CloudFilesReport>();

				// cache
				var spaceServices = new Dictionary<int, StorageSpaceServices>();

				var targetOrganizations = orgs.Where(o => itemId == 0 || o.Id == itemId).ToArray();

				foreach (var org in targetOrganizations)
				{
					var folders = GetOrganizationFolders(org);

					if (folders.Any())
					{
						TaskManager.Write($"Org {org.Name} (Id: {org.Id}) has {folders.Count} cloud folders.");

						var orgSettings = OrganizationController.GetOrganizationGeneralSettings(org.Id);

						// The dedicated invalid-file-names address wins; when it is null or empty
						// the general notify addresses are used, and with no settings at all
						// mailTo is null.
						string mailTo = string.IsNullOrEmpty(orgSettings?.NotifyInvalidFileNamesEmail) ? orgSettings?.EmailAddressesToNotify : orgSettings?.NotifyInvalidFileNamesEmail;

						var report = new CloudFilesReport
						{
							OrganizationId = org.Id,
							OrganizationName = org.Name,
							MailTo = mailTo,
							EnableCustomerNotification = orgSettings?.NotifyInvalidFileNames ?? false,
							Items = new List<CloudFilesReportItem>()
						};

						// A folder is scanned only if someone will receive the result, either
						// through the global report or through this organization's own
						// notification; otherwise the organization is skipped.
						if (sendGlobalReport || report.EnableCustomerNotification)
						{
							foreach (CloudFilesReportItem folder in folders)
							{
								try
								{
									// A top-level folder is flagged for any dot in its name, while
									// files found deeper down may have one dot for an extension;
									// the folder is still scanned after being flagged.
									if (HasInvalidChar(folder.Name, INVALID_CHARS) ||
											folder.Name.Count(c => c == '.') > 0)
									{
										folder.ContainsSpecialChars = true;
										report.Items.Add(folder);
									}

									// Each storage space's service is looked up once and reused
									// from spaceServices for later folders on the same space; an
									// unknown space id throws, which skips only this folder
									// through the catch below.
									if (!spaceServices.ContainsKey(folder.StorageSpaceId))
									{
										var dataSpace = StorageSpacesController.GetStorageSpaceById(folder.StorageSpaceId);

										if (dataSpace == null)
										{
											throw new Exception($"Storage space with id={folder.StorageSpaceId} not found");
										}

										var spaceService = StorageSpacesController.GetStorageSpaceService(dataSpace.ServiceId);
										spaceServices.Add(folder.StorageSpaceId, spaceService);
									}

									var service = spaceServices[folder.StorageSpaceId];

									var files = GetInvalidCloudFiles(service, folder);

									report.Items.AddRange(files);
								}
								catch (Exception ex)
								{
									TaskManager.WriteError(ex);
								}
							}

							// Only organizations with at least one finding enter items, and that
							// list feeds both the per-organization mails and the global report.
							if (report.Items.Any())
							{
								items.Add(report);
							}
						}
					}
				}

				var tasks = new List<Task>();

				foreach (var report in items)
				{
					// A per-organization mail needs findings, notification enabled and a non-empty
					// recipient.
					if (report.Items.Any() && report.EnableCustomerNotification && !string.IsNullOrEmpty(report.MailTo))
					{
						var manager = new CloudFilesCheckupReportManager(new List<CloudFilesReport> { report });
						var excelColumns = manager.GenerateReportExcelData();

						var exportProc = new ExcelReportGenerator(new List<ExcelSheetReportData>
						{
							new ExcelSheetReportData
							{
								Name = "CloudFoldersAndFilesReport",
								Columns = excelColumns
							}
						});

						var ms = exportProc.Generate();

						// The attachment is prepared inside RunActionInsideTask, but the send
						// itself runs on a started Task that is collected in tasks, so
						// organizations are mailed in parallel and send exceptions are caught
						// inside that task.
						TaskManager.RunActionInsideTask(
							"CloudFilesCheckNameSpecialCharsAndLenghtTask", 
							"SEND_CUSTOMER_CLOUD_FILES_CHECKUP_REPORT",
							() =>
							{
								var orgModel = OrganizationCloudFilesCheckupReportLetterExtension.GetModel(user, report.OrganizationName, report.Items);
								var attachments = new List<Attachment>();

								// The file name carries the organization id and today's date in
								// yyyy-MM-dd form.
								PrepareExcelAttachment(
									$"CloudFilesCheckupReport_{report.OrganizationId}_{DateTime.Now.Date:yyyy-MM-dd}.xlsx",
									ms.ToArray(),
									attachments);

								var t = new Task(() =>
								{
									try
									{
										SendMessage(user, report.MailTo, attachments, orgModel, "OrganizationCloudFilesCheckupReportLetter");
									}
									catch
									{
									}
								});

								t.Start();

								tasks.Add(t);
							});

					}
				}

				// Blocks until every per-organization send has finished before the global report
				// is built.
				Task.WaitAll(tasks.ToArray());

				if (sendGlobalReport)
				{
					// With exactly one target organization the report takes its name; with zero or
					// several it is named "AllOrgs".
					var orgName = targetOrganizations.Length == 1 ? targetOrganizations.Single().Name : "AllOrgs";

					var manager = new CloudFilesCheckupReportManager(items);
					var excelColumns = manager.GenerateReportExcelData();

					var exportProc = new ExcelReportGenerator(new List<ExcelSheetReportData> {
						new ExcelSheetReportData
						{
							Name = "CloudFoldersAndFilesReport",
							Columns = excelColumns
						}
					});

					var ms = exportProc.Generate();

					// The global letter model carries an empty item list, so the findings reach
					// the recipient only through the Excel attachment.
					var orgModel = new OrganizationCloudFilesCheckupReportLetter
					{
						User = user,
						OrganizationName = orgName,
						Items = new List<OrganizationCloudFilesCheckupReportItem>()
					};

					var globalAttachments = new List<Attachment>();

					PrepareExcelAttachment(
						$"CloudFilesCheckupReport_{orgName}_{DateTime.Now.Date:yyyy-MM-dd}.xlsx",
						ms.ToArray(), globalAttachments);

					SendMessage(user, email, globalAttachments, orgModel, "CloudFilesCheckupReportLetter");
				}
			}
			catch (Exception ex)
			{
				// Any failure outside the per-folder loop ends the run here and is only logged;
				// the end marker below is written either way.
				TaskManager.WriteError(ex);
			}

			TaskManager.Write("End CloudFilesCheckNameSpecialCharsAndLenghtTask");
		}

		/// <summary>
		/// Walks every file and directory under the folder's UNC path. It returns one item for each
		/// entry that has an invalid character, too many dots or an over-long URL. Directories may
		/// contain no dots and files may contain one, so "report.v2.docx" is flagged while
		/// "report.docx" is not. An entry whose enumeration error is a PathTooLongException counts
		/// as over-long without its URL being measured.
		/// </summary>
		private List<CloudFilesReportItem> GetInvalidCloudFiles(
			StorageSpaceServices service,
			CloudFilesReportItem folder)
		{
			var files = new List<CloudFilesReportItem>();

			var serviceItems = service.GetFilesAndDirectoriesRecursive(folder.UncPath);

			foreach (var item in serviceItems)
			{
				var maxLengthExceedIgnore = false;

				if (!string.IsNullOrWhiteSpace(item.ErrorMessage))
				{
					TaskManager.WriteError($"Folder {item.File.Name}." + $"Error: {item.ErrorMessage}");

					if (item.ErrorType == typeof(PathTooLongException).Name)
					{
						maxLengthExceedIgnore = true;
					}
				}

				var invalidCharsExist = HasInvalidChar(item.File.Name, INVALID_CHARS);

				if (!invalidCharsExist)
				{
					var countDots = item.File.Name.Count(c => c == '.');

					invalidCharsExist = item.File.IsDirectory ? countDots > 0 : countDots > 1;
				}

				// The URL uses the path relative to the folder: the UNC prefix is removed,
				// backslashes become slashes and the rest is URL-encoded, so "sub\a b.txt" becomes
				// "sub%2fa+b.txt". The encoded characters count toward the 250 limit.
				var clearStr = HttpUtility.UrlEncode(item.File.FullName.Replace(folder.UncPath, string.Empty)
					.Replace("\\", "/"));
				var url = $"{folder.Url}/{clearStr}";

				if (!maxLengthExceedIgnore)
				{
					maxLengthExceedIgnore = ExceedMaximumLength(url, MAX_DEFINED_LENGTH);
				}

				if (invalidCharsExist || maxLengthExceedIgnore)
				{
					var resultItem = new CloudFilesReportItem
					{
						FolderType = folder.FolderType,
						Url = url,
						UncPath = item.File.FullName,
						ContainsSpecialChars = invalidCharsExist,
						ExceedMaximumLength = maxLengthExceedIgnore,
						Reason = item.ErrorMessage,
					};

					if (item.File.IsDirectory)
					{
						resultItem.FolderName = item.File.FullName;
						resultItem.ItemType = "FOLDER";

						// A directory that failed with a too-long path gets a fixed explanatory
						// name instead of its own.
						if (item.ErrorType != null && item.ErrorType == typeof(PathTooLongException).Name)
						{
							resultItem.Name = "There is one or more files or folder with long file name in the folder.";
						}
					}
					else
					{
						resultItem.Name = item.File.Name;
						// The folder name is the full path with the trailing backslash and file
						// name removed.
						resultItem.FolderName = item.File.FullName.Replace("\\" + item.File.Name, "");
						resultItem.ItemType = "FILE";
					}

					files.Add(resultItem);
				}
			}

			return files;
		}

		/// <summary>
		/// Returns the organization's shared folders followed by its personal folders, tagged
		/// SHARED or PERSONAL, each carrying the UNC path, URL and storage space id that the scan
		/// needs.
		/// </summary>
		private static List<CloudFilesReportItem> GetOrganizationFolders(Organization org)
		{
			var folders = new List<CloudFilesReportItem>();

			// SHARED FOLDERS
			var sharedFolders = EnterpriseStorageController.GetEnterpriseFolders(org.Id, false, false).ToList();

			folders.AddRange(sharedFolders.Select(f => new CloudFilesReportItem
				{
					FolderType = "SHARED",
					ItemType = "FOLDER",
					FolderName = f.FullName,
					Name = f.Name,
					Url = f.Url,
					UncPath = f.UncPath,
					StorageSpaceId = f.StorageSpaceId
				}));

			// PERSONAL FOLDERS
			var personalFolders = EnterpriseStorageController.GetPersonalFolders(org.Id, false).ToList();

			folders.AddRange(personalFolders.Select(f => new CloudFilesReportItem
				{
					FolderType = "PERSONAL",
					ItemType = "FOLDER",
					FolderName = f.FullName,
					Name = f.Name,
					Url = f.Url,
					UncPath = f.UncPath,
					StorageSpaceId = f.StorageSpaceId
				}));

			return folders;
		}

		/// <summary>
		/// Returns true at the first listed string found in the input; an empty list gives false.
		/// </summary>
		private static bool HasInvalidChar(string input, string[] invalidChars)
		{
			foreach (var invalidChar in invalidChars)
			{
				if (input.Contains(invalidChar))
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// A null or empty input counts as length 0 and so never exceeds the limit.
		/// </summary>
		private static bool ExceedMaximumLength(string input, int maxLength)
		{
			var name = 0;

			if (!string.IsNullOrEmpty(input))
			{
				name = input.Length;
			}

			return name > maxLength;
		}

		/// <summary>
		/// Loads the named template for the user and throws if it is missing. The user's HtmlMail
		/// setting chooses the body. Subject and body are filled from the model's hashtable, and
		/// the mail is sent with the attachments and the template's AIP label. A zero result is
		/// logged as success and any other value as an error code, without throwing.
		/// </summary>
		private void SendMessage(
			UserInfo user,
			string email,
			List<Attachment> attachments,
			OrganizationCloudFilesCheckupReportLetter model,
			string mailTemplate)
		{
			TaskManager.Write("SendMessage");

			// message properties
			var template = UserController.GetMailTemplate(user.UserId, mailTemplate);

			if (template == null)
			{
				throw new System.Data.ObjectNotFoundException(
					$"Mail template for user (id={user.UserId}) was not found.");
			}

			// From and CC fall back to empty strings when the template leaves them null.
			string from = template.From ?? string.Empty;
			string cc = template.CC ?? string.Empty;
			string subject = template.Subject;
			bool isHtml = user.HtmlMail;
			string body = isHtml ? template.HtmlBody : template.TextBody;
			var priority = template.Priority;

			var hashtable = model.GetTemplateHashtable();
			
			body = PackageController.EvaluateTemplate(body, hashtable);
			subject = PackageController.EvaluateTemplate(subject, hashtable);

			TaskManager.WriteParameter("from", from);
			TaskManager.WriteParameter("cc", cc);
			TaskManager.WriteParameter("email", email);
			TaskManager.WriteParameter("subject", subject);

			// send message
			int result = MailHelper.SendMessage(from, email, cc, subject, body,
				UserController.GetUserGlobalMailCSSSettings(user.UserId),
				priority, isHtml, attachments.ToArray(), template.AipLabelId);

			if (result == 0)
			{
				TaskManager.Write("SendMessage OK");
			}
			else
			{
				TaskManager.WriteError("SendMessage error ",
					"error code", result.ToString());
			}

			TaskManager.WriteParameter("", result);
			TaskManager.Write("End SendMessage");
		}
	}
}
