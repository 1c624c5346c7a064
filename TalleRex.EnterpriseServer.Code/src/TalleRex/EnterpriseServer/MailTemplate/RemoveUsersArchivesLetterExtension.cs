/*
 * Builds a letter reporting an archive removal run, splitting the task log into error messages and
 * removed archive names, and attaching the user when found.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Linq;
using TalleRex.EnterpriseServer.MailTemplate.Models;

namespace TalleRex.EnterpriseServer.MailTemplate
{
	public static class RemoveUsersArchivesLetterExtension
	{
		public static Models.RemoveUsersArchivesLetter GetModel(int userId, List<BackgroundTaskLogRecord> logRecords, string result)
		{
			// Severity above 0 marks an error. Severity 0 text starting with "Archive" is cut to
			// the name, so "Archive box1 is removed success" becomes "box1".
			var model = new RemoveUsersArchivesLetter
			{
                Result = result,
				ErrorMessages = logRecords
					.Where(r => r.Severity > 0)
					.Select(r => r.Text).ToList(),
				RemovedArchives = logRecords.Where(r => r.Severity == 0 && r.Text.StartsWith("Archive"))
					.Select(r => Regex.Replace(r.Text, "^Archive\\s", ""))
					.Select(r => Regex.Replace(r, "\\sis removed success$", "")).ToList(),
			};

			var user = UserController.GetUser(userId);
			// An unknown user still gets the model, just without User set.
			if (user == null)
			{
				return model;
			}

			model.User = user;

			return model;
		}
	}
}
