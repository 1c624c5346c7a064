/*
 * Serializable contract carrying a dynamic distribution group's Guid, display name and mail tip
 * text, with no logic of its own.
 */
using System;
using System.Runtime.Serialization;

namespace TalleRex.Providers.ExchangeOnlineServices
{
    [Serializable]
    [DataContract]
    [AutoDataContract]
    public class ExchangeOnlineDynamicDistributionGroupMailTip
    {
        [DataMember]
        public Guid Id { get; set; }
        [DataMember]
        public string DisplayName { get; set; }
        [DataMember]
        public string MailTip { get; set; }
    }
}
