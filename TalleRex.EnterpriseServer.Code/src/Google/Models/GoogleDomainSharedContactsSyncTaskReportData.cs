/*
 * Collects the outcome of one shared contacts sync run: the package owner, organization, reporting
 * options, a per-user result list and an overall error text.
 */
using System.Collections.Generic;
using System.Linq;
using TalleRex.Base.Extensions;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.Providers.Base.HostedSolution;

namespace TalleRex.EnterpriseServer.Code.Google.Models
{
    public class GoogleDomainSharedContactsSyncTaskReportData
    {
        public UserInfo PackageOwner { get; set; }
        public Organization Organization { get; set; }

        public bool SendReportToCustomer { get; set; }
        public string SendReportToCustomerEmail { get; set; }

        public List<GoogleDomainSharedContactsSyncTaskReportDataUserInfo> Users { get; set; }

        public string ErrorMessage { get; set; }

        /// <summary>
        /// Status is matched case-insensitively, so "success" also counts. A status other than
        /// Success or Failed falls into neither count. A Users list set to null gives 0, not an
        /// exception.
        /// </summary>
        public int NumberOfUsersSuccessfullySynced => Users?.Count(x => x.Status.EqualsCI("Success")) ?? 0;
        public int NumberOfUsersFailedToSync => Users?.Count(x => x.Status.EqualsCI("Failed")) ?? 0;

        /// <summary>
        /// Starts with an empty list so that callers can add results without checking for null
        /// first.
        /// </summary>
        public GoogleDomainSharedContactsSyncTaskReportData() =>
            Users = new List<GoogleDomainSharedContactsSyncTaskReportDataUserInfo>();
    }
}
