/*
 * Carries the values for the reply to a privileged access request: the approval decision, the
 * comments, and the group, Entra role and Entra group names.
 */
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.Templates.Attributes;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models
{
    public class PrivilegedAccessRequestReplyLetter : StatementModel
    {
        [Statement(PropertyName = "User")]
        public UserInfo User { get; set; }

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
        /// These arrays have no default, unlike those in the request letter. Groups, EntraRoles and
        /// EntraGroups must each be assigned, even if only as empty arrays, before any derived flag
        /// is read.
        /// </summary>
        [Statement(PropertyName = "IsPamRequest")]
        public bool IsPamRequest => Groups.Length > 0;

        [Statement(PropertyName = "EntraGroupsExists")]
        public bool EntraGroupsExists => EntraGroups.Length > 0;

        [Statement(PropertyName = "EntraRolesExists")]
        public bool EntraRolesExists => EntraRoles.Length > 0;

        [Statement(PropertyName = "IsPimRequest")]
        public bool IsPimRequest => EntraGroupsExists || EntraRolesExists;
    }
}
