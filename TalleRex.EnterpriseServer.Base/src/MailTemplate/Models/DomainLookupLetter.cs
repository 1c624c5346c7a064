/*
 * Mail model for DNS change reports: a user, the changed domains looped as 'Domain', and a
 * dictionary without attributes that maps integer keys to users.
 */
using System.Collections.Generic;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.Providers.Base.DomainLookup;
using TalleRex.Templates.Attributes;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models
{
    public class DomainLookupLetter : StatementModel
    {
        [Statement(PropertyName = "user")]
        public UserInfo User { get; set; }

        [ForeachStatement(Variable = "Domain")]
        public IEnumerable<DomainDnsChanges> Domains { get; set; }

        public Dictionary<int, UserInfo> DomainUsers { get; set; }
    }
}
