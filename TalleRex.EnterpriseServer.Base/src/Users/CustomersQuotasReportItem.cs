/*
 * Shapes a per-customer quota report. Each item pairs a customer and a package with a list of
 * extended quota values, and that list is created empty so callers can append to it without a null
 * check. The extended value copies the base quota fields and adds a group name and the remaining
 * capacity. It recognises quotas in group 50 whose names carry the Office 365 prefix, and exposes
 * the rest of such a name as an offer ID, next to subscription and license counts.
 */
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.Virtualization;
using TalleRex.Providers.Base.HostedSolution;
using System;
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.Users
{
    public class CustomersQuotasReportItem
    {
        public UserInfo Customer { get; set; }
        public PackageInfo Package { get; set; }
        public List<QuotaValueInfoExtended> QuotasInfo { get; set; }

        public CustomersQuotasReportItem()
        {
            QuotasInfo = new List<QuotaValueInfoExtended>();
        }
    }

    public class QuotaValueInfoExtended : QuotaValueInfo
    {
        public const string Office365QuotaPrefix = "Mos.O.";
        public QuotaValueInfoExtended()
        {

        }
        /// <summary>
        /// Copies five base quota fields and starts an empty parent-chain list, while GroupName and
        /// the two count properties keep their defaults of null and zero. The parameterless
        /// constructor above leaves PossibleParentOfferIdsChains null.
        /// </summary>
        public QuotaValueInfoExtended(QuotaValueInfo quotaValueInfo)
        {
            this.QuotaName = quotaValueInfo.QuotaName;
            this.QuotaDescription = quotaValueInfo.QuotaDescription;
            this.QuotaAllocatedValue = quotaValueInfo.QuotaAllocatedValue;
            this.QuotaUsedValue = quotaValueInfo.QuotaUsedValue;
            this.GroupId = quotaValueInfo.GroupId;
            this.PossibleParentOfferIdsChains = new List<string>();
        }

        public string GroupName { get; set; }

        public int QuotaAvailableValue
        {
            get
            {
                // An allocated value of -1 passes through as -1. Otherwise the result is allocated
                // minus used: 10 allocated and 3 used gives 7, and the result goes negative when
                // used exceeds allocated.
                if (this.QuotaAllocatedValue != -1)
                    return this.QuotaAllocatedValue - this.QuotaUsedValue;
                else
                    return -1;
            }
        }

        public bool IsOffice365Quota
        {
            get
            {
                return this.GroupId == 50 && this.QuotaName.StartsWith(Office365QuotaPrefix);
            }
        }

        public string Office365OfferId
        {
            get
            {
                if (!this.IsOffice365Quota)
                    return "";
                // Replace strips every occurrence of the prefix, not only the leading one, so
                // "Mos.O.ABC" gives "ABC". A quota that does not match yields an empty string, not
                // null.
                return this.QuotaName.Replace(Office365QuotaPrefix, "");
            }
        }

        public List<string> PossibleParentOfferIdsChains { get; set; }

        public int O365SubscriptionQuantity { get; set; }

        public int O365AssignedLicenses { get; set; }

    }
}
