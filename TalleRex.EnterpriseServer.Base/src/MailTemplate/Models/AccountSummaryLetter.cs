/*
 * Mail template model for an account summary, carrying the user, branding text, reseller and lists
 * of spaces, plans, addons and space contexts. Plans and SpaceContexts point by attribute to the
 * "Space" loop variable declared on Spaces.
 */
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.Templates.Attributes;
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models
{
    public class AccountSummaryLetter : StatementModel
    {
        #region constructor
        /// <summary>
        /// All four lists start empty rather than null, so a model built without data still has
        /// collections to read.
        /// </summary>
        public AccountSummaryLetter()
        {
            Spaces = new List<PackageInfo>();
            Plans = new List<HostingPlanInfo>();
            Addons = new List<PackageAddonInfo>();
            SpaceContexts = new List<PackageContext>();
        }
        #endregion

        #region properties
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

        /// <summary>
        /// DependencyProperty "Space" has to match the Variable on Spaces. Both are plain strings,
        /// so the compiler does not catch a rename of either one.
        /// </summary>
        [ForeachStatement(DependencyProperty = "Space", Index = "PlanId")]
        public IList<HostingPlanInfo> Plans { get; set; }

        public IList<PackageAddonInfo> Addons { get; set; }

        [ForeachStatement(DependencyProperty = "Space", Index = "PackageId", InnerIndex = "Package.PackageId")]
        public IList<PackageContext> SpaceContexts { get; set; }

        #endregion
    }
}
