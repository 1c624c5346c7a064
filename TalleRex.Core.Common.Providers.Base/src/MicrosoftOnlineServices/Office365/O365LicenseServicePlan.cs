/*
 * Data contract for one service plan inside a license: offer id, plan id and name, display name,
 * target type and whether it is in use.
 */
using System;
using TalleRex.Core.Common.Attributes;

namespace TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.Office365
{
    [AutoDataContract]
    public class O365LicenseServicePlan
    {
        public string OfferId { get; set; }

        public Guid ServicePlanId { get; set; }

        public string ServicePlanName { get; set; }

        public bool IsInUse { get; set; }

        public string DisplayName { get; set; }

        public string TargetType { get; set; }
    }
}
