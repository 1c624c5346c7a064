/*
 * Letter model whose lists carry ForeachStatementAttribute. Spaces declares the variable "Space",
 * and Plans and SpaceContexts name "Space" as their dependency, with the index "PlanId" or
 * "PackageId". Addons has no attribute, and Email, UserId and Settings are marked IgnoreStatement.
 */
using System.Collections.Generic;
using TalleRex.EnterpriseServer.MailTemplate.Models;
using TalleRex.Templates;
using TalleRex.Templates.Attributes;

namespace TalleRex.EnterpriseServer.MailTemplate.Models
{
    public class AccountSummaryLetter : StatementModel
    {
        public bool Signup { get; set; }

        [IgnoreStatementAttribute]
        public bool Email { get; set; }

        [IgnoreStatementAttribute]
        public int UserId { get; set; }

          [StatementAttribute(PropertyName = "user")]
          public UserInfoInternal User { get; set; }

          public string LogoUrl { get; set; }

          public string ProviderTitle { get; set; }

          [IgnoreStatementAttribute]
          public UserSettings Settings { get; set; }

          public UserInfo Reseller { get; set; }

          [ForeachStatementAttribute(Variable = "Space")]
          public IList<PackageInfo> Spaces { get; set; }

          [ForeachStatementAttribute(DependencyProperty = "Space", Index = "PlanId")]
          public IList<HostingPlanInfo> Plans { get; set; }

          public IList<PackageAddonInfo> Addons { get; set; }

          /// <summary>
          /// Unlike Plans, this list also gives a dotted InnerIndex path, "Package.PackageId", next
          /// to Index "PackageId".
          /// </summary>
          [ForeachStatementAttribute(DependencyProperty = "Space", Index = "PackageId", InnerIndex = "Package.PackageId")]
          public IList<PackageContext> SpaceContexts { get; set; }

        /// <summary>
        /// All four lists start empty, so they are non-null after construction unless a caller
        /// assigns null.
        /// </summary>
        public AccountSummaryLetter()
        {
            Spaces = new List<PackageInfo>();
            Plans = new List<HostingPlanInfo>();
            Addons = new List<PackageAddonInfo>();
            SpaceContexts = new List<PackageContext>();
        }
    }
}
