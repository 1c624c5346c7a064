/*
 * Reports a reviewed request with the requester, the authorizer, the decision, comments and the
 * requested AD groups, Entra roles and Entra groups. The four flags are computed from the three
 * arrays on each read, so all three must be non-null by then.
 */
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.Templates.Attributes;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models;

public class PAMRequestReviewedAuthorizerLetter : StatementModel
{
    [Statement(PropertyName = "User")]
    public UserInfo User { get; set; } 

    [Statement(PropertyName = "RequestUser")]
    public UserInfo RequestUser { get; set; }

    [Statement(PropertyName = "AuthorizerUser")]
    public UserInfo AuthorizerUser { get; set; }

    [Statement(PropertyName = "IsApproved")]
    public bool IsApproved { get; set; }

    [Statement(PropertyName = "Comments")]
    public string Comments { get; set; }

    [Statement(PropertyName = "Groups")]
    public string[] Groups { get; set; }

    [Statement(PropertyName = "EntraRoles")]
    public string[] EntraRoles { get; set; }

    [Statement(PropertyName = "EntraGroups")]
    public string[] EntraGroups { get; set; }

    /// <summary>
    /// For example, Groups empty and EntraRoles holding one role gives IsPamRequest false and
    /// IsPimRequest true. Both flags are true when Groups and either Entra array are non-empty.
    /// </summary>
    [Statement(PropertyName = "IsPamRequest")]
    public bool IsPamRequest => Groups.Length > 0;

    [Statement(PropertyName = "EntraGroupsExists")]
    public bool EntraGroupsExists => EntraGroups.Length > 0;

    [Statement(PropertyName = "EntraRolesExists")]
    public bool EntraRolesExists => EntraRoles.Length > 0;

    [Statement(PropertyName = "IsPimRequest")]
    public bool IsPimRequest => EntraGroupsExists || EntraRolesExists;

    [Statement(PropertyName = "IP")]
    public string IP { get; set; }
    [Statement(PropertyName = "Location")]
    public IPGeolocationData Location { get; set; }
}
