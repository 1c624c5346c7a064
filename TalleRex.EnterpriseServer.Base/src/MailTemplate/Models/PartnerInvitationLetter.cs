/*
 * Partner invitation letter data: the partner id, invitation link, user, company name and
 * organization. None of these has an initial value, so each starts null.
 */
#nullable enable
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.Providers.Base.HostedSolution;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models;

public class PartnerInvitationLetter : StatementModel
{
    public string PartnerId { get; set; }

    public string PartnerInvitationLink { get; set; }

    public UserInfo User { get; set; }

    public string CompanyName { get; set; }

    public Organization Organization { get; set; }
}
