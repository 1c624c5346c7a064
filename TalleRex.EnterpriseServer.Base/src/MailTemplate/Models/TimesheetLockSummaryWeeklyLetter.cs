/*
 * Summarizes weekly timesheet locking for one user. HasUnlockedWeeks is set by the caller rather
 * than derived from NotLockedWeekUsers, which starts empty.
 */
using System.Collections.Generic;
using TalleRex.Templates.Attributes;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models
{
    public class TimesheetLockSummaryWeeklyLetter : StatementModel
    {
        public UserBasicInfo User { get; set; }

        public string RunDate { get; set; }

        public bool HasUnlockedWeeks { get; set; }

        public List<NotLockedWeekUserEntry> NotLockedWeekUsers { get; set; } = new();
    }
}
