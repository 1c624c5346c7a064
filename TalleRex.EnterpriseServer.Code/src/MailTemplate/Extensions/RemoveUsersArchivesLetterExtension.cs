/*
 * Sorts the log records of an archive-removal background task into categories for a summary letter
 * by matching each record's text against fixed prefixes. Errors and warnings come from records
 * with positive severity. Every other category takes only severity-0 records, after a leading
 * thread tag such as "T12 " has been stripped. The model also carries the overall result string
 * and, when the id resolves, the user.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Base.Tasks;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Users;

namespace TalleRex.EnterpriseServer.Code.MailTemplate.Extensions
{
	public static class RemoveUsersArchivesLetterExtension
	{
		/// <summary>
		/// Matching uses culture-sensitive, case-sensitive StartsWith, so log texts must begin with
		/// exactly these prefixes to be counted.
		/// </summary>
		public const string RemovedArchiveRecordPrefix = "Archive is removed success.";
		public const string ErrorMessagePrefix = "Error. ";
		public const string WarningMessagePrefix = "Warning. ";
		public const string NotAvailableArchiveFilePrefix = "File not exists or not available";
		public const string ArchiveImportedFromBlobPrefix = "Archive record is imported from Azure Blob";
		public const string ArchiveImportedFromLocalStoragePrefix = "Archive record is imported from Storage Spaces";
		public const string ArchiveUnmatchedPrefix = "Unmatched Archive";
		public const string OldProcessArchivePrefix = "Old process archive";

		public static RemoveUsersArchivesLetter GetModel(
			int userId,
			List<BackgroundTaskLogRecord> logRecords,
			string result,
			Defer<IUserController> userController)
		{
			var model = new RemoveUsersArchivesLetter
			{
				Result = result,
				ErrorMessages = logRecords.Where(r => r.Severity > 0 && (r.Text.StartsWith(ErrorMessagePrefix) || r.Text.StartsWith(WarningMessagePrefix)))
					.Select(r => r.Text).ToList(),
				RemovedArchives = logRecords.Select(RemoveThreadNumberFromRecord)
					.Where(r => r.Severity == 0 && r.Text.StartsWith(RemovedArchiveRecordPrefix))
					.Select(r => r.Text).ToList(),
				NotFoundArchives = logRecords.Select(RemoveThreadNumberFromRecord)
					.Where(r => r.Severity == 0 && r.Text.StartsWith(NotAvailableArchiveFilePrefix))
					.Select(r => r.Text).ToList(),
				ImportedArchives = logRecords.Select(RemoveThreadNumberFromRecord)
					.Where(
						r => r.Severity == 0 &&
						     (r.Text.StartsWith(ArchiveImportedFromBlobPrefix) || r.Text.StartsWith(ArchiveImportedFromLocalStoragePrefix)))
					.Select(r => r.Text)
					.ToList(),
				UnmatchedArchives = logRecords.Select(RemoveThreadNumberFromRecord).Where(r => r.Severity == 0 && r.Text.StartsWith(ArchiveUnmatchedPrefix))
					.Select(r => r.Text).ToList(),
				RemovedProcessArchives = logRecords.Select(RemoveThreadNumberFromRecord).Where(r => r.Severity == 0 && r.Text.StartsWith(OldProcessArchivePrefix))
					.Select(r => r.Text).ToList()
			};

			// The user lookup runs after all lists are built. An unknown id leaves User unset but
			// still returns the filled model.
			var user = userController.Value.GetUser(userId);
			if (user is null)
			{
				return model;
			}
			model.User = user;

			return model;
		}

		/// <summary>
		/// Writes the stripped text back onto r and returns r, which lets it be used directly
		/// inside Select.
		/// </summary>
		public static BackgroundTaskLogRecord RemoveThreadNumberFromRecord(BackgroundTaskLogRecord r)
		{
			// Removes only a leading "T", one or more digits and the whitespace after them. For
			// example, "T12  Old process archive" becomes "Old process archive", while text
			// without that tag at its start is left unchanged.
			r.Text = Regex.Replace(r.Text, @"^T\d+\s+", "");
			return r;
		}
	}
}
