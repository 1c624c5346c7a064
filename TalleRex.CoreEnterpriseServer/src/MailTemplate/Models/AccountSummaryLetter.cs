/*
 * Holds the values for an account summary letter: user, reseller, spaces, plans, add-ons and space
 * contexts. ForeachStatement attributes make Spaces a loop variable named Space. Plans and
 * SpaceContexts are declared dependent on that Space, indexed by PlanId and by PackageId against
 * Package.PackageId.
 */
using System.Collections.Generic;
using TalleRex.CoreTemplates.Attributes;

namespace TalleRex.CoreEnterpriseServer.MailTemplate.Models
{
    public class AccountSummaryLetter : StatementModel
    {
        /// <summary>
        /// All four lists start empty, so a letter with nothing added still has non-null
        /// collections to loop over.
        /// </summary>
        public AccountSummaryLetter()
        {
            Spaces = new List<PackageInfo>();
            Plans = new List<HostingPlanInfo>();
            Addons = new List<PackageAddonInfo>();
            SpaceContexts = new List<PackageContext>();
        }

        public bool Signup { get; set; }

        [IgnoreStatement]
        public bool Email { get; set; }

        [IgnoreStatement]
        public int UserId { get; set; }

        [Statement(PropertyName = "user")]
        public UserInfoInternal User { get; set; }

        public string LogoUrl { get; set; }

        public string ProviderTitle { get; set; }

        [IgnoreStatement]
        public UserSettings Settings { get; set; }

        public UserInfo Reseller { get; set; }

        [ForeachStatement(Variable = "Space")]
        public IList<PackageInfo> Spaces { get; set; }

        [ForeachStatement(DependencyProperty = "Space", Index = "PlanId")]
        public IList<HostingPlanInfo> Plans { get; set; }

        public IList<PackageAddonInfo> Addons { get; set; }

        [ForeachStatement(DependencyProperty = "Space", Index = "PackageId", InnerIndex = "Package.PackageId")]
        public IList<PackageContext> SpaceContexts { get; set; }
    }
}
