/*
 * Carries the values a privileged access request email template can read, and each Statement or
 * ForeachStatement attribute fixes the name the template uses. The request kind is derived rather
 * than stored. Shadow groups make it a PAM request, while Entra roles or Entra groups make it a
 * PIM request, and both can be true at once. The three collections start empty, so the derived
 * flags read false when a caller sets none of them. They must not be set to null, because the
 * flags read Count and Length directly.
 */
using System.Collections.Generic;
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Templates.Attributes;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models
{
    public class PrivilegedAccessRequestLetter : StatementModel
    {
        [Statement(PropertyName = "User")]
        public UserInfo User { get; set; }

        [Statement(PropertyName = "RequestUser")]
        public UserInfo RequestUser { get; set; }

        [Statement(PropertyName = "LinkedOrgUser")]
        public ExchangeAccount LinkedOrgUser { get; set; }

        [Statement(PropertyName = "ConfirmationLink")]
        public string ConfirmationLink { get; set; }

        [Statement(PropertyName = "ReasonForElevation")]
        public string ReasonForElevation { get; set; }

        [Statement(PropertyName = "IsPamRequest")]
        public bool IsPamRequest => Groups.Count > 0;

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

        [ForeachStatement(Variable = "Groups")]
        public List<PrivilegedAccessRequestLetterShadowGroup> Groups { get; set; } = [];

        [ForeachStatement(Variable = "EntraRoles")]
        public string[] EntraRoles { get; set; } = [];

        [ForeachStatement(Variable = "EntraGroups")]
        public string[] EntraGroups { get; set; } = [];
    }

    /// <summary>
    /// Only the display name of each shadow group is available to the template, once for each entry
    /// in Groups.
    /// </summary>
    public class PrivilegedAccessRequestLetterShadowGroup
    {
        public string DisplayName { get; set; }
    }
}
