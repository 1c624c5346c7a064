/*
 * Data contract for a contract with a tenant, naming its display name, default domain and contract
 * type; TenantId is nullable.
 */
using System;
using TalleRex.Core.Common.Attributes;

namespace TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.Office365
{
    [AutoDataContract]
    public class O365Contract
    {
        public Guid? TenantId { get; set; }

        public string DisplayName { get; set; }

        public string DefaultDomainName { get; set; }

        public O365ContractTypes Type { get; set; }
    }
}
