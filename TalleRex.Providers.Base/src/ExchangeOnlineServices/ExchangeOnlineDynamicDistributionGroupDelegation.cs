using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using TalleRex.Providers.Base.ExchangeOnlineServices;

namespace TalleRex.Providers.ExchangeOnlineServices
{
    /// <summary>
    ///     Exchange Online Dynamic Distribution Group Delegation management entity.
    /// </summary>
    [Serializable]
    [DataContract]
    [AutoDataContract]
    public class ExchangeOnlineDynamicDistributionGroupDelegation
    {
        /// <summary>
        ///     Guid of distribution group.
        /// </summary>
        [DataMember]
        public Guid Id { get; set; }

        /// <summary>
        /// DisplayName of distribution group principal.
        /// </summary>
        [DataMember]
        public string DisplayName { get; set; }

        /// <summary>
        ///     Distribution group Send As principals.
        /// </summary>
        [DataMember]
        public List<ExchangeOnlineAccount> SendAs { get; set; }

        /// <summary>
        /// Distribution group Send On Behalf principals.
        /// </summary>
        [DataMember]
        public List<ExchangeOnlineAccount> SendOnBehalf { get; set; }        
    }
}
