/*
 * Template model that names the deleted account, the organization and the deleting user, and adds
 * an exception message, a details link and a list of archive entries.
 */
namespace TalleRex.CoreEnterpriseServer.Base.MailTemplate.Models
{
    using System.Collections.Generic;
    using TalleRex.CoreEnterpriseServer.MailTemplate.Models;

    public class DeleteAccountMessage : StatementModel
	{
        public string DeletedAccountDisplayName { get; set; }

        public string OrganizationName { get; set; }

        public string DeletedByUserDisplayName { get; set; }

        public string ExceptionMessage { get; set; }

        public string LinkToDeletedAccountDetails { get; set; }

        public List<AccountArchiveItem> Archives { get; set; }
    }

    /// <summary>
    /// One archive entry with a path, a name and a size, where the size is kept as a string.
    /// </summary>
    public class AccountArchiveItem
    {
        public string ArchivePath { get; set; }

        public string Name { get; set; }

        public string Size { get; set; }
    }
}
