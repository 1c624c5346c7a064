/*
 * Describes a user who has not checked in, with contact details and the manager as an
 * OrganizationUser.
 */
using TalleRex.Providers.Base.HostedSolution;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models;

public sealed class NotCheckedInUser
{
    public string UserName { get; set; }

    public string Email { get; set; }

    public string FullName { get; set; }

    public OrganizationUser Manager { get; set; }
}
