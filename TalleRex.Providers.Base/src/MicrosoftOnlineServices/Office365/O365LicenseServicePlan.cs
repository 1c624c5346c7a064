/*
 * Data contract for a service plan within a license offer: the offer id, the plan id and name,
 * whether the plan is in use, a display name and a target type string.
 */
using System;
using System.Runtime.Serialization;

namespace TalleRex.Providers.MicrosoftOnlineServices.Office365
{
    [DataContract]
    [AutoDataContract]
    public class O365LicenseServicePlan
    {
        [DataMember]
        public string OfferId { get; set; }

        [DataMember]
        public Guid ServicePlanId { get; set; }

        [DataMember]
        public string ServicePlanName { get; set; }

        [DataMember]
        public bool IsInUse { get; set; }

        [DataMember]
        public string DisplayName { get; set; }

        [DataMember]
        public string TargetType { get; set; }
    }
}
