/*
 * Summary letter that bundles an organization, the recipient UserInfo under the name user, and one
 * OrganizationUser account.
 */
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Templates.Attributes;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models;

public class OrganizationUserSummaryLetter : StatementModel
{
    public Organization Organization { get; set; }
    [Statement(PropertyName = "user")]
    public UserInfo User { get; set; }

    public OrganizationUser Account { get; set; }
}
