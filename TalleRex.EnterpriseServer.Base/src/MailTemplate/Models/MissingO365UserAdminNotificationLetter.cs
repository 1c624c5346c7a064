/*
 * Admin letter that lists, per organization, the users missing from Microsoft 365 and from AD.
 * Both lists name their elements Missing and have no initializer, so they stay null until set.
 */
using System.Collections.Generic;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Templates.Attributes;
using TalleRex.EnterpriseServer.Base.Users;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models;

public class MissingO365UserAdminNotificationLetter : StatementModel
{
    [Statement(PropertyName = "user")]
    public UserInfoInternal User { get; set; }

    [ForeachStatement(Variable = "Missing")]
    public List<MissingUserItem> MissingUsers { get; set; }

    [ForeachStatement(Variable = "Missing")]
    public List<MissingUserItem> MissingADUsers { get; set; }
}

public class MissingUserItem
{
    /// <summary>
    /// UsersCount is set separately and is not derived from this sequence.
    /// </summary>
    [ForeachStatement(Variable = "UserInfo")]
    public IEnumerable<OrganizationUserExtra> InactiveUsers { get; set; }

    public string OrganizationName { get; set; }

    public int UsersCount { get; set; }
}
