/*
 * Builds the result letter for removing user archives from a task's log records. Records with
 * positive severity become error messages. Severity-0 records that start with "Archive" become
 * names of removed archives. The user is then looked up, and the letter keeps User unset if the
 * lookup returns null.
 */
namespace TalleRex.CoreEnterpriseServer.Code.MailTemplate.Extensions
{
	using TalleRex.CoreEnterpriseServer.MailTemplate.Models;
	using System.Collections.Generic;
	using System.Linq;
	using System.Text.RegularExpressions;
	using System;

	public static class RemoveUsersArchivesLetterExtension
	{
		public static RemoveUsersArchivesLetter GetModel(int userId, List<BackgroundTaskLogRecord> logRecords, string result, Lazy<IUserController> userController)
		{
			var model = new RemoveUsersArchivesLetter()
				{
					Result = result,
					ErrorMessages = logRecords.Where(r => r.Severity > 0)
						.Select(r => r.Text)
						.ToList(),
					RemovedArchives = logRecords.Where(r => r.Severity == 0 && r.Text.StartsWith("Archive"))
						.Select(r => Regex.Replace(r.Text, @"^Archive\s", ""))
						.Select(r => Regex.Replace(r, @"\sis removed success$", ""))
						.ToList()
				};

			// Reading Value creates the controller on first use. The lookup happens only after the
			// lists are built.
			var admin = userController.Value.GetUser(userId);

			if (admin == null)
			{
				return model;
			}

			model.User = admin;

			return model;
		}
	}
}
