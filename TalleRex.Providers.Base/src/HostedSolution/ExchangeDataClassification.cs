/*
 * Holds the identity and name of a data classification. Both are data members with a
 * PsObjectProperty attribute that takes null, and the class is also marked Serializable.
 */
using TalleRex.Providers.Common.Attributes;
using System;
using System.Runtime.Serialization;

namespace TalleRex.Providers.HostedSolution
{
    [Serializable]
    [DataContract]
    [AutoDataContract]
    public class ExchangeDataClassification
    {
        [PsObjectProperty(null)]
        [DataMember]
        public string Identity { get; set; }

        [DataMember]
        [PsObjectProperty(null)]
        public string Name { get; set; }
    }
}
