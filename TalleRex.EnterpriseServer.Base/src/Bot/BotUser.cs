using System;
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.Bot
{
    /// <summary>
    /// The chat assistant's profile of a directory user, as EsMapper.ToBotUser builds it from an
    /// OrganizationUserExtra (the members the map names).
    /// </summary>
    public class BotUser
    {
        public string PhoneNumber { get; set; }
        public string PhoneNumberExtension { get; set; }
        public string DirectPhoneExtension { get; set; }
        public string Location { get; set; }
        public string ManagerName { get; set; }
        public string ManagerEmail { get; set; }
        public List<string> ManagerOfLocations { get; set; }
        public bool HasSharedFolders { get; set; }
        public bool HasPersonalFolder { get; set; }
        public bool PasswordNeverExpires { get; set; }
        public DateTime? PasswordExpirationDateTime { get; set; }
    }
}
