/*
 * Models a backup report as users holding per-object records, and derives narrower copies. One
 * keeps only records whose result flags fit a mask, and one keeps a single user. The copies share
 * record objects with the source.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.Templates.Attributes;

namespace TalleRex.EnterpriseServer.MailTemplate.Models 
{
	public class BackupReportNotificationsLetter : StatementModel 
	{
		public string Result { get; set; } = "All";

		[ForeachStatement(Variable = "User")]
		public List<BackupReportNotificationsLetterUser> Users { get; set; }

		public string Date { get; set; }

		public BackupReportNotificationsLetter()
		{
			Users = new List<BackupReportNotificationsLetterUser>();
		}

		/// <summary>
		/// Result becomes the names of every enum member whose bits all lie in the mask, joined by
		/// commas, including a zero-valued member if one exists; All maps straight to "All".
		/// </summary>
		public BackupReportNotificationsLetter CloneByResultFlag(BackupReportObjectResultFlag result)
		{
			return new BackupReportNotificationsLetter
			{
				Result = result == BackupReportObjectResultFlag.All ? "All" : string.Join(", ", Enum.GetValues(typeof(BackupReportObjectResultFlag)).Cast<BackupReportObjectResultFlag>().Where(o => (result & o) == o).Select(o => o.ToString())),
				Date = Date,
				Users = Users
					.Select(o => o.CloneByResultFlag(result))
					.ToList()
			};
		}

		/// <summary>
		/// Keeps every user with the given Id, duplicates included, and shares them with the
		/// source; Result is not copied and falls back to All.
		/// </summary>
		public BackupReportNotificationsLetter CloneForUser(int userId)
		{
			return new BackupReportNotificationsLetter
			{
				Date = Date,
				Users = Users
					.Where(o => o.Id == userId)
					.ToList()
			};
		}

	}

	public class BackupReportNotificationsLetterUser
	{
		[ForeachStatement(Variable = "Record")]
		public List<BackupReportNotificationsLetterUserItem> Records { get; set; }

		public int Id { get; set; }

		public string Name { get; set; }

		public BackupReportNotificationsLetterUser()
		{
			Records = new List<BackupReportNotificationsLetterUserItem>();
		}

		/// <summary>
		/// Keeps a record when its flag bits are a subset of the mask, so mask 5 keeps flags 1, 4
		/// and 5 but drops 2, and flag 0 always passes.
		/// </summary>
		public BackupReportNotificationsLetterUser CloneByResultFlag(BackupReportObjectResultFlag result)
		{
			return new BackupReportNotificationsLetterUser
			{
				Id = Id,
				Name = Name,
				Records = Records
					.Where(o => (o.ResultFlag & result) == o.ResultFlag)
					.ToList()
			};
		}
	}

	public class BackupReportNotificationsLetterUserItem
	{
		public string DeviceName { get; set; }

		public string ObjectName { get; set; }

		public string SuccessCopiesCount { get; set; }

		public string WarningCopiesCount { get; set; }

		public string ErrorCopiesCount { get; set; }

		public string LastBackupDate { get; set; }

		public string NumberOfDaysSinceLastSeen { get; set; }

		public string Result { get; set; }

		public BackupReportObjectResultFlag ResultFlag { get; set; }

		public string ResultReason { get; set; }

		public string Reason { get; set; }

		public string Status { get; set; }

		public string Notes { get; set; }
	}
}
