/*
 * Mail template model for a backup report grouped by user, with helpers that copy it filtered by
 * result flags or narrowed to one user.
 */
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.Templates.Attributes;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models
{
    public class AzureBackupReportNotificationsLetter : StatementModel
    {
        #region Constructors
        public AzureBackupReportNotificationsLetter()
        {
            Users = new List<AzureBackupReportNotificationsLetterUser>();
        }
        #endregion

        #region Properties
        [ForeachStatement(Variable = "User")]
        public List<AzureBackupReportNotificationsLetterUser> Users { get; set; }
        public string Date { get; set; }
        public string Result { get; set; } = "All";
        public string AiSummary { get; set; }
        #endregion

        /// <summary>
        /// All gives the label "All". Otherwise the label lists every defined flag whose bits all
        /// lie in result: combining members worth 1 and 4 lists those, plus any member fitting
        /// inside 5, such as a zero member. Records are shared, not duplicated.
        /// </summary>
        public AzureBackupReportNotificationsLetter CloneByResultFlag(BackupReportObjectResultFlag result)
        {
            return new AzureBackupReportNotificationsLetter
            {
                Result = result == BackupReportObjectResultFlag.All
                    ? "All"
                    : string.Join(", ", Enum.GetValues(typeof(BackupReportObjectResultFlag)).Cast<BackupReportObjectResultFlag>()
                        .Where(o => (result & o) == o)
                        .Select(o => o.ToString())),
                Date = Date,
                AiSummary = AiSummary,
                Users = Users.Select(o => o.CloneByResultFlag(result)).ToList()
            };
        }

        /// <summary>
        /// Copies only Date and the users whose Id matches, sharing those user objects. Result
        /// falls back to "All", AiSummary stays null, and an unknown id gives an empty Users list.
        /// </summary>
        public AzureBackupReportNotificationsLetter CloneForUser(int userId)
        {
            return new AzureBackupReportNotificationsLetter
            {
                Date = Date,
                Users = Users.Where(o => o.Id == userId).ToList()
            };
        }
    }

    public class AzureBackupReportNotificationsLetterUser
    {
        public AzureBackupReportNotificationsLetterUser()
        {
            Records = new List<AzureBackupReportNotificationsLetterUserItem>();
        }

        [ForeachStatement(Variable = "Record")]
        public List<AzureBackupReportNotificationsLetterUserItem> Records { get; set; }
        public int Id { get; set; }
        public string Name { get; set; }

        /// <summary>
        /// A record stays when its flag bits all lie within result, so a record with flag 0 always
        /// stays. A user left with no records is still returned, with an empty list.
        /// </summary>
        public AzureBackupReportNotificationsLetterUser CloneByResultFlag(BackupReportObjectResultFlag result)
        {
            return new AzureBackupReportNotificationsLetterUser
            {
                Id = Id,
                Name = Name,
                Records = Records.Where(o => (o.ResultFlag & result) == o.ResultFlag).ToList()
            };
        }
    }
}
