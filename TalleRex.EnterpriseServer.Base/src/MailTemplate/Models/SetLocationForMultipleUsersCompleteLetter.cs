/*
 * Reports the result of assigning one location to many users. It holds the acting user, the
 * organization, the chosen location, an overall result, and one result line per user principal
 * name.
 */
using System.Collections.Generic;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Templates.Attributes;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models
{
    public class SetLocationForMultipleUsersCompleteLetter: StatementModel
    {
        [Statement(PropertyName = "User")]
        public UserInfo User { get; set; }

        [Statement(PropertyName = "Organization")]
        public Organization Organization { get; set; }

        [Statement(PropertyName = "Location")]
        public OrganizationLocation Location { get; set; }

        [Statement(PropertyName = "Result")]
        public string Result { get; set; }

        /// <summary>
        /// ResultItems has no default and stays null until assigned. StatementModel lists the
        /// fields of its item type, UserPrincipalName and Result, as the entries of the loop.
        /// </summary>
        [ForeachStatement(Variable = "ResultItems")]
        public List<SetLocationForMultipleUsersCompleteLetterResultItem> ResultItems { get; set; }
    }

    public class SetLocationForMultipleUsersCompleteLetterResultItem
    {
        public string UserPrincipalName { get; set; }
        public string Result { get; set; }
    }
}
