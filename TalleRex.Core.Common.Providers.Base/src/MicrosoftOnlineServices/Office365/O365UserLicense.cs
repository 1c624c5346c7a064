/*
 * Data contract for a license tied to an item and an account: SKU, offer id and URL, name,
 * external and add-on flags, and its service plans.
 */
using System;
using System.Collections.Generic;
using TalleRex.Core.Common.Attributes;

namespace TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.Office365
{
    [AutoDataContract]
    public class O365UserLicense
    {
        public O365UserLicense()
        {
            // ServicePlans starts as an empty list so plans can be added without a null check.
            ServicePlans = new List<O365LicenseServicePlan>();
        }
        public int Id { get; set; }
        public int ItemId { get; set; }
        public int AccountId { get; set; }
        public Guid SkuId { get; set; }

        public string OfferId { get; set; }
        public string OfferUrl { get; set; }
        public string Name { get; set; }
        public bool IsExternal { get; set; }
        public bool IsExternalExists { get; set; }
        public bool IsAddon { get; set; }

        public List<O365LicenseServicePlan> ServicePlans { get; set; }
    }
}
