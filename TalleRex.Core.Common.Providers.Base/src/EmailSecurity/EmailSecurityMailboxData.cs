/*
 * A per-mailbox record that pairs an account id and primary address with two independent on/off
 * flags.
 */
namespace TalleRex.Core.Common.Providers.Base.EmailSecurity
{
    public class EmailSecurityMailboxData
    {
        public int AccountId { get; set; }
        public string PrimaryEmailAddress { get; set; }
        public bool EmailSecurityEnabled { get; set; }
        public bool DailyJournalEmailEnabled { get; set; }
    }
}
