/*
 * Public-link data listing shared password ids and a recipient email. Both default to empty rather
 * than null, and a flag marks whether authorization is required.
 */
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.PublicLinks;

public class PasswordPublicLinkData
{
    public List<int> PasswordIds { get; set; } = new List<int>();
    public string SentToEmail { get; set; } = string.Empty;
    public bool RequiresAuthorization { get; set; }
}
