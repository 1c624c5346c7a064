/*
 * Gives an employee reminder the user and the list of still-unlocked weeks, which starts empty.
 */
using System.Collections.Generic;
using TalleRex.Templates.Attributes;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models
{
    public class TimesheetLockReminderEmployeeLetter : StatementModel
    {
        public UserBasicInfo User { get; set; }

        public List<UnlockedWeekInfo> UnlockedWeeks { get; set; } = new();
    }
}
