using System;
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.o365
{
    /// <summary>
    /// The check of a batch of licence changes against the package quotas (TalleRex.EnterpriseServer.Code's
    /// Office365LicensesController.ValidateO365LicenseChangePlan): allowed until a line blocks it; Blocks holds
    /// the reasons, Offers the demand per offer.
    /// </summary>
    [Serializable]
    public class O365LicenseChangePlanValidation
    {
        public bool IsAllowed { get; set; } = true;
        public List<string> Blocks { get; set; } = new List<string>();
        public List<O365OfferQuotaProjection> Offers { get; set; } = new List<O365OfferQuotaProjection>();
    }

    /// <summary>
    /// The seats a change plan asks and frees on one offer, and the quota they meet. SeatsAvailable is -1 when
    /// the quota is unlimited.
    /// </summary>
    [Serializable]
    public class O365OfferQuotaProjection
    {
        public string OfferId { get; set; }
        public string OfferName { get; set; }
        public int SeatsRequested { get; set; }
        public int SeatsReleased { get; set; }
        public int NetSeats { get; set; }
        public int QuotaUsed { get; set; }
        public int QuotaAllocated { get; set; }
        public int SeatsAvailable { get; set; }
        public bool ExceedsQuota { get; set; }
    }
}
