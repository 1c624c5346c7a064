/*
 * Result of creating a customer; both ids are nullable and stay null unless set.
 */
using System;
using TalleRex.Core.Common.Attributes;
using TalleRex.Core.Common.ResultObjects;

namespace TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.Office365
{
    [AutoDataContract]
    public class O365CustomerCreateResult : ResultObject
    {
        public Guid? CustomerId { get; set; }
        public Guid? TenantId { get; set; }
    }
}
