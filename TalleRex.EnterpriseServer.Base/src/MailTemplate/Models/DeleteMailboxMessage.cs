/*
 * Carries the data for a mailbox-deletion mail: the deleted mailbox, its organization, the display
 * name of the user who deleted it, and an exception message.
 */
using TalleRex.Templates.Attributes;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models
{
#pragma warning disable 1591
    public class DeleteMailboxMessage : StatementModel
    {
        public string DeletedMailbox { get; set; }
        public string OrganizationName { get; set; }
        public string DeletedByUserDisplayName { get; set; }
        public string ExceptionMessage { get; set; }
    }
}
#pragma warning restore 1591
