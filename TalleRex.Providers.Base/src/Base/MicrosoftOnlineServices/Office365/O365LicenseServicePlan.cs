using System;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.Office365 {

    /// <summary>
    /// Service plan of a license offer.
    /// </summary>
    [Serializable]
    public class O365LicenseServicePlan {

        public string OfferId { get; set; }

        /// <summary>
        /// ServicePlanName is the internal plan name; DisplayName is the readable one.
        /// </summary>
        public Guid ServicePlanId { get; set; }
        public string ServicePlanName { get; set; }

        /// <summary>
        /// Indicates whether the service plan is in use.
        /// </summary>
        public bool IsInUse { get; set; }

        public string DisplayName { get; set; }

        public string TargetType { get; set; }
    }
}
