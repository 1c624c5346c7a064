/*
 * Letter model with display names, an organization name, an exception message, a link and a list
 * of archive items. AccountArchiveItem keeps Size as text, not a number, and Archives stays null
 * until assigned.
 */
using System.Collections.Generic;
using TalleRex.EnterpriseServer.MailTemplate.Models;

namespace TalleRex.EnterpriseServer.MailTemplate.Models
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

    public class AccountArchiveItem
    {
        public string ArchivePath { get; set; }

        public string Name { get; set; }

        public string Size { get; set; }
    }
}
