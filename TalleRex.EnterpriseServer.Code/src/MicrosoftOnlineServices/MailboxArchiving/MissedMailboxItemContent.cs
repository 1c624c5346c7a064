/*
 * Holds an integer id, an item class name and its content as a string.
 */
namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.MailboxArchiving
{
    public class MissedMailboxItemContent
    {
        public int Id { get; set; }

        public string ClassName { get; set; }

        public string Content { get; set; }
    }
}
