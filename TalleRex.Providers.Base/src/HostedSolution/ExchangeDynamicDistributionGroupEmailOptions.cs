/*
 * Holds the email address options of a dynamic distribution group: the group's id and display name
 * with a list of addresses, each flagged as primary or not.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using TalleRex.Providers.Common.Attributes;

namespace TalleRex.Providers.HostedSolution
{
    [DataContract]
    [AutoDataContract]
    [Serializable]
    public class ExchangeDynamicDistributionGroupEmailOptions
    {
        [DataMember]
        public Guid Id { get; set; }
        
        [DataMember]
        public string DisplayName { get; set; }

        [DataMember]
        public List<ExchangeDynamicDistributionGroupEmail> EmailAddresses { get; set; }
    }

    [DataContract]
    [AutoDataContract]
    [Serializable]
    public class ExchangeDynamicDistributionGroupEmail
    {
        /// <summary>
        /// Holds one address entry. Primary flags it as the primary one, and the type itself does
        /// not limit how many entries in a list set that flag.
        /// </summary>
        [DataMember]
        public string Email { get; set; }

        [DataMember]
        public bool Primary { get; set; }
    }
}
