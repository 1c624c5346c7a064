using System;
using System.Runtime.Serialization;
using TalleRex.Providers.Common.Attributes;

namespace TalleRex.Providers.ExchangeOnlineServices
{
    /// <summary>
    /// Exchange Online Data Classification entity.
    /// </summary>
    [Serializable]
    [DataContract]
    [AutoDataContract]
    public class ExchangeOnlineDataClassification
    {
        /// <summary>
        /// Identity .
        /// </summary>
        [DataMember]
        [PsObjectProperty]
        public string Identity { get; set; }
        /// <summary>
        /// Name.
        /// </summary>
        [DataMember]
        [PsObjectProperty]
        public string Name { get; set; }
    }
}
