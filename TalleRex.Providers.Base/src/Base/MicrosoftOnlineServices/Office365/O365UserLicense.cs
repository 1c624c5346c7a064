/*
 * Serializable license record that ties a SKU Guid and an offer to item and account ids, along
 * with its service plans and resource groups.
 */
using System;
using System.Collections.Generic;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.Office365
{
    [Serializable]
    public class O365UserLicense
    {
        public O365UserLicense()
        {
            this.ServicePlans = new List<O365LicenseServicePlan>();
        }

        public int Id { get; set; }

        public int ItemId { get; set; }

        public int AccountId { get; set; }

        public Guid SkuId { get; set; }

        public string OfferId { get; set; }

        public string OfferUrl { get; set; }

        public string Name { get; set; }

        public bool IsExternal { get; set; }

        public bool IsAddon { get; set; }

        public List<O365LicenseServicePlan> ServicePlans { get; set; }

        /// <summary>
        /// The constructor sets ServicePlans to an empty list, but this stays null on a new
        /// instance.
        /// </summary>
        public List<O365ResourceGroup> ResourceGroups { get; set; }

    }
}
