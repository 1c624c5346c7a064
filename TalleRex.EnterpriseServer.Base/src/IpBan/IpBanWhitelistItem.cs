/*
 * One whitelisted IP address with its creation date and a note.
 */
using System;

namespace TalleRex.EnterpriseServer.Base.IpBan
{
    public class IpBanWhitelistItem
    {
        public string IpAddress { get; set; }

        public DateTime CreationDate { get; set; }

        public string Note { get; set; }
    }
}
