/*
 * Mail template model for a role compliance report on one organization. It holds summary counts, a
 * list of affected users each with their own issue list, and a list of users whose settings could
 * not be verified.
 */
using TalleRex.Templates.Attributes;
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models
{
    public class ActiveUserRolesComplianceReportLetter : StatementModel
    {
        /// <summary>
        /// Both lists start empty, so an organization with no findings still yields empty
        /// collections rather than null.
        /// </summary>
        public ActiveUserRolesComplianceReportLetter()
        {
            Users = new List<ActiveUserRolesComplianceReportUser>();
            UnverifiedUsers = new List<ActiveUserRolesComplianceReportUnverifiedUser>();
        }

        public string OrganizationName { get; set; }
        /// <summary>
        /// No count property is derived from the lists; each is set on its own by whoever fills the
        /// model. Keeping them consistent with Users and UnverifiedUsers is the caller's job.
        /// </summary>
        public int AffectedUsersCount { get; set; }
        public int CheckedUsersCount { get; set; }
        public int IssuesCount { get; set; }
        /// <summary>
        /// Held as an already formatted string; this model does no date formatting.
        /// </summary>
        public string CheckedDateTime { get; set; }
        public int NewIssuesCount { get; set; }
        public int NewIssuesUsersCount { get; set; }
        public bool IsWeeklyDigest { get; set; }
        public int UnverifiedUsersCount { get; set; }

        public int MoreUsersCount { get; set; }
        public int MoreUnverifiedUsersCount { get; set; }

        public int UnchangedUsersCount { get; set; }
        public int UnchangedUnverifiedUsersCount { get; set; }

        /// <summary>
        /// The loop variable names AffectedUser, UnverifiedUser and the nested Issue are plain
        /// attribute strings, so the compiler does not check renames.
        /// </summary>
        [ForeachStatement(Variable = "AffectedUser")]
        public List<ActiveUserRolesComplianceReportUser> Users { get; set; }

        [ForeachStatement(Variable = "UnverifiedUser")]
        public List<ActiveUserRolesComplianceReportUnverifiedUser> UnverifiedUsers { get; set; }

        #region Nested classes

        /// <summary>
        /// IssuesCount, NewIssuesCount and MoreIssuesCount are stored values, not computed from
        /// Issues. The constructor starts Issues empty.
        /// </summary>
        public class ActiveUserRolesComplianceReportUser
        {
            public ActiveUserRolesComplianceReportUser()
            {
                Issues = new List<ActiveUserRolesComplianceReportIssue>();
            }

            public string DisplayName { get; set; }
            public string UserPrincipalName { get; set; }
            public string UserRoles { get; set; }
            public int IssuesCount { get; set; }
            public bool HasNewIssues { get; set; }
            public bool HasUnverifiedSettings { get; set; }
            public int NewIssuesCount { get; set; }
            public int MoreIssuesCount { get; set; }


            [ForeachStatement(Variable = "Issue")]
            public List<ActiveUserRolesComplianceReportIssue> Issues { get; set; }
        }

        public class ActiveUserRolesComplianceReportIssue
        {
            public string Description { get; set; }
            public bool IsConflict { get; set; }
            public bool IsNew { get; set; }
        }

        public class ActiveUserRolesComplianceReportUnverifiedUser
        {
            public string DisplayName { get; set; }
            public string UserPrincipalName { get; set; }
            public string UserRoles { get; set; }
            public string Reason { get; set; }
        }

        #endregion
    }
}
