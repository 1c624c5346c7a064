/*
 * A week's start and end, both kept as strings.
 */
namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models
{
    public class UnlockedWeekInfo
    {
        public string WeekStart { get; set; }
        public string WeekEnd { get; set; }
    }
}
