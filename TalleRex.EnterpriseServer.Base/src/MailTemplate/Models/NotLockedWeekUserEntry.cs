/*
 * Pairs a user with the weeks left unlocked; the week list starts empty.
 */
using System.Collections.Generic;
using TalleRex.EnterpriseServer.Base.CheckIn;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models;

public class NotLockedWeekUserEntry
{
    public UserBasicInfo User { get; set; }
    public List<UnlockedWeekInfo> UnlockedWeeks { get; set; } = new();
}
