/*
 * Holds one cancellation record as a data contract: an IP, a product ID and a name, a cancelled
 * flag, two dates and a reason. The data contract serializer carries only the members marked
 * DataMember.
 */
using System;
using System.Runtime.Serialization;

namespace TalleRex.Providers.RootServers
{
    using System;
    using System.Runtime.Serialization;

    [DataContract]
    [AutoDataContract]
    public class Cancellation : ServerObject
    {
        [DataMember]
        public string IP { get; set; }

        [DataMember]
        public string ProductID { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public bool Cancelled { get; set; }

        [DataMember]
        public DateTime EarliestDate { get; set; }

        [DataMember]
        public DateTime Date { get; set; }

        [DataMember]
        public string Reason { get; set; }

        /// <summary>
        /// Returns ProductID unchanged, so two cancellations with the same ProductID report the
        /// same PrivateID; this computed property has no DataMember of its own.
        /// </summary>
        public override string PrivateID
        {
            get { return ProductID; }
        }
    }
}
