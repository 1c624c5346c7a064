/*
 * Carries two independent boolean flags for the reminder policy, both false until assigned.
 */
using PhoneNumbers;
using System.ComponentModel.DataAnnotations.Schema;
 
 

namespace TalleRex.EnterpriseServer.Base.Bot.Policy
{
    public class CheckInReminderSettings
    {
        public bool EnableCheckOutReminder { get; set; }
        public bool AllowEmojiReactionAsResponse { get; set; }
    }



}
