/*
 * Reports an account deletion in an organization: who deleted it, any exception message, a link to
 * details and the account's archive items.
 */
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models
{
    public class DeleteAccountMessage : StatementModel
    {
        public string DeletedAccountDisplayName { get; set; }

        public string OrganizationName { get; set; }
        public string DeletedByUserDisplayName { get; set; }
        public string ExceptionMessage { get; set; }
        public string LinkToDeletedAccountDetails { get; set; }
        public List<AccountArchiveItem> Archives { get; set; }
    }
}
