/*
 * Models a backup report email as a letter of users, each with device backup rows and O365 rows,
 * every row tagged with a BackupReportObjectResultFlag. CloneByResultFlag builds a copy trimmed to
 * the rows whose flags fall inside a requested set. CloneForUser builds a copy holding one user's
 * entry. Both copies share row objects with the source, and CloneForUser also shares the user
 * objects, so editing a row changes both letters.
 */
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.Templates.Attributes;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models
{
    public class BackupReportNotificationsLetter : StatementModel
    {
        public BackupReportNotificationsLetter()
        {
            Users = new List<BackupReportNotificationsLetterUser>();
        }

        /// <summary>
        /// Defaults to "All", the same text CloneByResultFlag writes for the All flag. CloneForUser
        /// leaves the copy at this default.
        /// </summary>
        public string Result { get; set; } = "All";

        [ForeachStatement(Variable = "User")]
        public List<BackupReportNotificationsLetterUser> Users { get; set; }

        public string Date { get; set; }
        
        public string AiSummary { get; set; }

        /// <summary>
        /// For a result of exactly All, the Result text is "All". Otherwise it lists every enum
        /// member whose bits all lie within result, joined by ", " in the order Enum.GetValues
        /// returns them, and a zero-valued member would always pass that test. Each user is cloned
        /// through the user-level filter, so a user whose rows all drop out stays in the list with
        /// empty lists. Date and AiSummary are copied.
        /// </summary>
        public BackupReportNotificationsLetter CloneByResultFlag(WindowsAgent.BackupReportObjectResultFlag result)
        {
            return new BackupReportNotificationsLetter()
            {
                Result =
                    result == WindowsAgent.BackupReportObjectResultFlag.All ? "All" :
                        string.Join(", ", Enum.GetValues(typeof(WindowsAgent.BackupReportObjectResultFlag)).Cast<WindowsAgent.BackupReportObjectResultFlag>().Where(o => (result & o) == o).Select(o => o.ToString())),
                Date = this.Date,
                AiSummary = this.AiSummary,
                Users = this.Users.Select(o => o.CloneByResultFlag(result)).ToList()
            };
        }

        /// <summary>
        /// Keeps only the users whose Id equals userId, in a new list that points at the same user
        /// objects. Duplicates of the id are all kept, and no match gives an empty list. Result
        /// stays "All", and AiSummary is not carried over.
        /// </summary>
        public BackupReportNotificationsLetter CloneForUser(int userId)
        {
            return new BackupReportNotificationsLetter()
            {
                Date = this.Date,
                Users = new List<BackupReportNotificationsLetterUser>(this.Users.Where(o => o.Id == userId))
            };
        }
    }

    public class BackupReportNotificationsLetterUser
    {
        /// <summary>
        /// Only Records is created here. O365Records stays null until assigned, and
        /// CloneByResultFlag handles that by substituting an empty list.
        /// </summary>
        public BackupReportNotificationsLetterUser()
        {
            this.Records = new List<BackupReportNotificationsLetterUserItem>();
        }

        [ForeachStatement(Variable = "Record")]
        public List<BackupReportNotificationsLetterUserItem> Records { get; set; }

        [ForeachStatement(Variable = "O365Record")]
        public List<BackupReportNotificationsLetterO365Item> O365Records { get; set; }

        public int Id { get; set; }

        public string Name { get; set; }

        public int TotalVms { get; set; }

        /// <summary>
        /// Count and RPO fields are preformatted strings that default to empty instead of null.
        /// </summary>
        public string OldestBackupCopyRpo { get; set; } = string.Empty;

        public string VmSuccessBackupCopyCountStr { get; set; } = string.Empty;

        public string VmWarningBackupCopyCountStr { get; set; } = string.Empty;

        public string VmFailedBackupCopyCountStr { get; set; } = string.Empty;

        public int TotalO365Accounts { get; set; }

        public string O365SuccessBackupCountStr { get; set; } = string.Empty;

        public string O365WarningBackupCountStr { get; set; } = string.Empty;

        public string O365FailedBackupCountStr { get; set; } = string.Empty;

        /// <summary>
        /// A row is kept when its ResultFlag bits are a subset of result. With result holding two
        /// flags, a row flagged with either one passes, a row with a third bit fails, and a row
        /// with flag zero always passes. Null lists come back empty. Totals and count strings are
        /// copied unchanged, not recomputed from the filtered rows.
        /// </summary>
        public BackupReportNotificationsLetterUser CloneByResultFlag(WindowsAgent.BackupReportObjectResultFlag result)
        {
            return new BackupReportNotificationsLetterUser()
            {
                Id = this.Id,
                Name = this.Name,
                Records = this.Records?.Where(o => (o.ResultFlag & result) == o.ResultFlag)?.ToList() ?? new List<BackupReportNotificationsLetterUserItem>(),
                O365Records = this.O365Records?.Where(o => (o.ResultFlag & result) == o.ResultFlag)?.ToList() ?? new List<BackupReportNotificationsLetterO365Item>(),
                TotalVms = this.TotalVms,
                OldestBackupCopyRpo = this.OldestBackupCopyRpo,
                VmSuccessBackupCopyCountStr = this.VmSuccessBackupCopyCountStr,
                VmWarningBackupCopyCountStr = this.VmWarningBackupCopyCountStr,
                VmFailedBackupCopyCountStr = this.VmFailedBackupCopyCountStr,
                TotalO365Accounts = this.TotalO365Accounts,
                O365SuccessBackupCountStr = this.O365SuccessBackupCountStr,
                O365WarningBackupCountStr = this.O365WarningBackupCountStr,
                O365FailedBackupCountStr = this.O365FailedBackupCountStr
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

        public string NumberOfDaysSinceLastBackup { get; set; }
        
        public string Result { get; set; }
        
        public WindowsAgent.BackupReportObjectResultFlag ResultFlag { get; set; }

        public string ResultReason { get; set; }

        public string Reason { get; set; }

        public string Status { get; set; }

        public string Notes { get; set; }
    }

    public class BackupReportNotificationsLetterO365Item
    {
        public string DeviceName { get; set; }

        public string ObjectName { get; set; }

        public string ObjectType { get; set; }

        public string ResultStr { get; set; }

        public string CategoryStr { get; set; }

        public string LastBackupDate { get; set; }

        public string LastSeenDaysCountStr { get; set; }

        public string LastBackupDaysCountStr { get; set; }

        public WindowsAgent.BackupReportObjectResultFlag ResultFlag { get; set; }
    }
}
