/*
 * License on an account: ids, SKU, offer, name, flags for external and add-on state, and the
 * service plans it includes. The constructor starts ServicePlans as an empty list, so a license
 * can be built up one plan at a time.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace TalleRex.Providers.MicrosoftOnlineServices.Office365
{
    [DataContract]
    [AutoDataContract]
    public class O365UserLicense
    {
        public O365UserLicense()
        {
            ServicePlans = new List<O365LicenseServicePlan>();            
        }
        
        [DataMember]
        public int Id { set; get; }       

        [DataMember]
        public int ItemId { set; get; }       
        
        [DataMember]
        public int AccountId { set; get; }       
        
        [DataMember]
        public Guid SkuId { set; get; }

        [DataMember]
        public string OfferId { set; get; }

        [DataMember]
        public string OfferUrl { set; get; }

        [DataMember]
        public string Name { set; get; }

        /// <summary>
        /// This flag and the two after it default to false unless set.
        /// </summary>
        [DataMember]
        public bool IsExternal { set; get; }

        [DataMember]
        public bool IsExternalExists { set; get; }

        [DataMember]
        public bool IsAddon { set; get; }

        [DataMember]
        public List<O365LicenseServicePlan> ServicePlans { set; get; }        
    }
}
