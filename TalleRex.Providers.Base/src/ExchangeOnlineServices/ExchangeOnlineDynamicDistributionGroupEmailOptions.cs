/*
 * Serializable contract pairing a dynamic distribution group's Guid and display name with its list
 * of email addresses.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using TalleRex.Providers.Base.ExchangeOnlineServices;

namespace TalleRex.Providers.ExchangeOnlineServices
{
    [Serializable]
    [DataContract]
    [AutoDataContract]
    public class ExchangeOnlineDynamicDistributionGroupEmailOptions
    {
        [DataMember]
        public Guid Id { get; set; }
        [DataMember]
        public string DisplayName { get; set; }
        /// <summary>
        /// Not initialized here, so it is null until assigned.
        /// </summary>
        [DataMember]
        public List<ExchangeOnlineEmailAddress> EmailAddresses { get; set; }
    }
}
