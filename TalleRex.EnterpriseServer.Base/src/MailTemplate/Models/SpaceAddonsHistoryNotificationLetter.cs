/*
 * Reports add-on changes as a list of history entries. Each entry pairs the add-on's old and new
 * state with the action, the person who modified it and the date. Every displayed value is a
 * string, so dates and quantities must be formatted before they reach the model. The constructor
 * starts History empty, and the template reaches the customer and the entries through the
 * lowercase names "customer" and "history".
 */
using System.Collections.Generic;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.Templates.Attributes;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models
{
    public class SpaceAddonsHistoryNotificationLetter : StatementModel
    {
        public SpaceAddonsHistoryNotificationLetter()
        {
            History = new List<CheckSpaceAddonsChangesReportDataFormattedSpaceAddonsInfo>();
        }

        [Statement(PropertyName = "customer")]
        public UserInfo Customer { get; set; }

        public string CustomerUsername { get; set; }

        public string CustomerName { get; set; }

        [ForeachStatement(Variable = "history")]
        public List<CheckSpaceAddonsChangesReportDataFormattedSpaceAddonsInfo> History { get; set; }
    }

    public class CheckSpaceAddonsChangesReportDataFormattedSpaceAddonsInfo
    {
        public string SpaceName { get; set; }

        /// <summary>
        /// PackageId and PackageAddonId are marked IgnoreStatement, so StatementModel omits them
        /// from the listed statements.
        /// </summary>
        [IgnoreStatement]
        public int PackageId { get; set; }
        [IgnoreStatement]
        public int PackageAddonId { get; set; }

        /// <summary>
        /// AddonInfoOld and AddonInfoNew share one type. StatementModel therefore builds that
        /// type's field list once and returns the cached list for the second property.
        /// </summary>
        [Statement(PropertyName = "AddonInfoOld")]
        public CheckSpaceAddonsChangesReportDataFormattedSpaceAddonInfo AddonInfoOld { get; set; }

        [Statement(PropertyName = "AddonInfoNew")]
        public CheckSpaceAddonsChangesReportDataFormattedSpaceAddonInfo AddonInfoNew { get; set; }

        public string Action { get; set; }

        public string ModifiedBy { get; set; }

        public string ModifiedDate { get; set; }
    }

    public class CheckSpaceAddonsChangesReportDataFormattedSpaceAddonInfo
    {
        public string AddonName { get; set; }

        public string Quantity { get; set; }

        public string CreatedDate { get; set; }

        public string Comments { get; set; }

        public string Status { get; set; }

        public string EcommerceManaged { get; set; }

        public string Ticket { get; set; }
    }
}
