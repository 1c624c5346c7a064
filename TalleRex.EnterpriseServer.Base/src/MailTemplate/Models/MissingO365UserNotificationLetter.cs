/*
 * Single-organization version of the missing-user letter. It holds two user sequences, both
 * iterated as Missing, and two counts that the caller sets; nothing here ties each count to its
 * sequence.
 */
using System.Collections.Generic;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Templates.Attributes;
using TalleRex.EnterpriseServer.Base.Users;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models;

public class MissingO365UserNotificationLetter : StatementModel
{
    [Statement(PropertyName = "user")]
    public UserInfoInternal User { get; set; }

    public string OrganizationName { get; set; }

    [ForeachStatement(Variable = "Missing")]
    public IEnumerable<OrganizationUserExtra> MissingUsers { get; set; }

    [ForeachStatement(Variable = "Missing")]
    public IEnumerable<OrganizationUserExtra> MissingADUsers { get; set; }

    public int MissingAADUsersCount { get; set; }

    public int MissingADUsersCount { get; set; }
}
