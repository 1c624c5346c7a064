/*
 * Data model, deriving from StatementModel, for a backup report letter that lists users, each with
 * per-object backup records, plus a date and a result label. A report is filled once and then
 * narrowed into new letter instances. CloneByResultFlag narrows it by result flags, and
 * CloneForUser narrows it to one user. Both methods build new letters around the same record
 * objects and never change the source letter. The constructors start every list empty, so both
 * clone methods work on a fresh instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.CoreEnterpriseServer.Base.WindowsAgent;
using TalleRex.CoreTemplates.Attributes;

namespace TalleRex.CoreEnterpriseServer.MailTemplate.Models
{
    public class BackupReportNotificationsLetter : StatementModel
    {
        [ForeachStatement(Variable = "User")]
        public List<BackupReportNotificationsLetterUser> Users { get; set; }
        public string Date { get; set; }
        /// <summary>
        /// Starts as "All". It is only rewritten by CloneByResultFlag, so a letter built by
        /// CloneForUser keeps "All" whatever the source held.
        /// </summary>
        public string Result { get; set; } = "All";

        public BackupReportNotificationsLetter()
        {
            Users = new List<BackupReportNotificationsLetterUser>();
        }

        /// <summary>
        /// Builds the label from every enum member whose bits are all set in result, joined by ",
        /// ". Members come in the order Enum.GetValues returns them, which is ascending by unsigned
        /// value. For example, a result combining members A and B gives "A, B", plus any other
        /// member whose bits fall within that combination. Each user is cloned through
        /// BackupReportNotificationsLetterUser.CloneByResultFlag, so users with no matching records
        /// stay in the list with empty Records.
        /// </summary>
        public BackupReportNotificationsLetter CloneByResultFlag(
            BackupReportObjectResultFlag result)
        {
            return new BackupReportNotificationsLetter
            {
                Result = result == BackupReportObjectResultFlag.All ?
                    "All" :
                    String.Join(", ", ((BackupReportObjectResultFlag[])Enum.GetValues(typeof(BackupReportObjectResultFlag)))
                        .Where(o => (result & o) == o)
                        .Select(o => o.ToString())),
                Date = Date,
                Users = Users.Select(o => o.CloneByResultFlag(result)).ToList()
            };
        }

        /// <summary>
        /// Copies only Date and keeps every user whose Id equals userId, as the same object rather
        /// than a copy. No match gives an empty Users list, and users sharing the Id are all kept.
        /// </summary>
        public BackupReportNotificationsLetter CloneForUser(int userId)
        {
            return new BackupReportNotificationsLetter
            {
                Date = Date,
                Users = Users.Where(o => o.Id == userId).ToList()
            };
        }
    }

    public class BackupReportNotificationsLetterUser
    {
        /// <summary>
        /// An empty Records list lets CloneByResultFlag run on a fresh user without a null check.
        /// </summary>
        public BackupReportNotificationsLetterUser()
        {
            Records = new List<BackupReportNotificationsLetterUserItem>();
        }

        [ForeachStatement(Variable = "Record")]
        public List<BackupReportNotificationsLetterUserItem> Records { get; set; }

        public int Id { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Keeps a record only when all bits of its ResultFlag are inside result. A record whose
        /// ResultFlag is zero always passes, since zero ANDed with anything is zero. The record
        /// objects are shared with the source user, not copied.
        /// </summary>
        public BackupReportNotificationsLetterUser CloneByResultFlag(
            BackupReportObjectResultFlag result)
        {
            return new BackupReportNotificationsLetterUser
            {
                Id = Id,
                Name = Name,
                Records = Records.Where(o => (o.ResultFlag & result) == o.ResultFlag).ToList()
            };
        }
    }

    public class BackupReportNotificationsLetterUserItem
    {
        public string DeviceName { get; set; }

        public string ObjectName { get; set; }

        /// <summary>
        /// The copy counts and the date are strings, so any formatting is done before they are set.
        /// ResultFlag, not Result, is what the clone filters test.
        /// </summary>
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
