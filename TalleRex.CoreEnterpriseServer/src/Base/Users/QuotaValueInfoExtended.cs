/*
 * Extends a quota value with derived availability and Office 365 offer details, copying selected
 * fields from an existing QuotaValueInfo.
 */
using System.Collections.Generic;

namespace TalleRex.CoreEnterpriseServer.Base.Users
{
    public class QuotaValueInfoExtended : QuotaValueInfo
    {
        public const string Office365QuotaPrefix = "Mos.O.";
        public QuotaValueInfoExtended(QuotaValueInfo quotaValueInfo)
        {
            QuotaName = quotaValueInfo.QuotaName;
            QuotaDescription = quotaValueInfo.QuotaDescription;
            QuotaAllocatedValue = quotaValueInfo.QuotaAllocatedValue;
            QuotaUsedValue = quotaValueInfo.QuotaUsedValue;
            GroupId = quotaValueInfo.GroupId;
            // Only name, description, allocated, used and group ID are copied, and other base
            // fields keep their defaults; a null argument throws NullReferenceException.
            PossibleParentOfferIdsChains = new List<string>();
        }

        public string GroupName { get; set; }
        public int QuotaAvailableValue {
            get {
                // An allocated value of -1 passes through as -1; otherwise the result is allocated
                // minus used, so 10 allocated with 4 used gives 6.
                return QuotaAllocatedValue != -1 ? QuotaAllocatedValue - QuotaUsedValue : -1;
            }
        }

        public bool IsOffice365Quota
        {
            get
            {
                // Requires group 50 and the Mos.O. prefix; with group 50 and a null QuotaName,
                // StartsWith throws.
                return GroupId == 50 && QuotaName.StartsWith(Office365QuotaPrefix);
            }
        }

        public string Office365OfferId
        {
            get
            {
                // Replace removes every occurrence, not only the leading one: "Mos.O.ABC" gives
                // "ABC", and non-Office quotas give an empty string.
                return !IsOffice365Quota ? "" : QuotaName.Replace(Office365QuotaPrefix, "");
            }
        }
        public List<string> PossibleParentOfferIdsChains { get; set; }

        public int O365SubscriptionQuantity { get; set; }
        public int O365AssignedLicenses { get; set; }
    }
}
