/*
 * Holds a mailbox item class name with a 64-bit counter.
 */
namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.MailboxArchiving
{
    public class MissedMailboxItemClass
    {
        public string ClassName { get; set; }

        public long Counter { get; set; }
    }
}
