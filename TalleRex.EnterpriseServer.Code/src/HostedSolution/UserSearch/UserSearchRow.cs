using System.Collections.Generic;
using TalleRex.Providers.Base.HostedSolution;

namespace TalleRex.EnterpriseServer.Code.HostedSolution.UserSearch
{
    /// <summary>One user as the search sees it — the OrganizationUser itself plus its directory snapshot.</summary>
    public class UserSearchRow
    {
        public OrganizationUser User { get; set; }

        /// <summary>The user's UserDirectoryData record, or null when there is none.</summary>
        public UserDirectoryData? Directory { get; set; }

        /// <summary>The resolved manager, or null when none exists.</summary>
        public OrganizationUser? Manager { get; set; }

        /// <summary>The user's license assignments.</summary>
        public UserSearchLicense[] Licenses { get; set; }

        /// <summary>SkuIds of this user's license assignments.</summary>
        public HashSet<string>? LicenseSkuIds { get; set; }
    }
}
