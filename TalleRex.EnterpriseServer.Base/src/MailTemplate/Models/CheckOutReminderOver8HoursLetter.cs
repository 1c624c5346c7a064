/*
 * Holds the user to remind about checking out and the hour threshold to show. The class is marked
 * Serializable.
 */
using TalleRex.EnterpriseServer.Base.Users;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models
{
    [global::System.Serializable]
    public class CheckOutReminderOver8HoursLetter : StatementModel
    {
        public UserInfo User { get; set; }
        public int HoursThreshold { get; set; }
    }
}
