/*
 * Result of a customer creation that adds the new customer and tenant ids to ResultObject; both
 * ids are nullable and stay null unless set.
 */
using TalleRex.Providers.Common;
using System;
using System.Runtime.Serialization;

namespace TalleRex.Providers.MicrosoftOnlineServices.Office365
{
    [DataContract]
    [AutoDataContract]
    public class O365CustomerCreateResult: ResultObject
    {
        [DataMember]
        public Guid? CustomerId { get; set; }

        [DataMember]
        public Guid? TenantId { get; set; }
    }
}
