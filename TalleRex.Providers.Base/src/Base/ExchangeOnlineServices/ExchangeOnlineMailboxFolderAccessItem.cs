/*
 * Describes one folder permission grant: the user and user id, the access rights text, and the
 * folder and mailbox identities, all kept as strings.
 */
using System;

namespace TalleRex.Providers.Base.ExchangeOnlineServices
{
    [Serializable]
    public class ExchangeOnlineMailboxFolderAccessItem
    {
        public string User { get; set; }
        public string AccessRights { get; set; }
        public string FolderIdentity { get; set; }
        public string MailboxIdentity { get; set; }
        public string UserId { get; set; }
    }
}
