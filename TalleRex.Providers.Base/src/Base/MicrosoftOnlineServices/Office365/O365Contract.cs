/*
 * Contract record with a nullable tenant GUID, display and default domain names, and a contract
 * type.
 */
using System;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.Office365 {

    public class O365Contract {

        public Nullable<Guid> TenantId { get; set; }

        public string DisplayName { get; set; }

        public string DefaultDomainName { get; set; }

        public O365ContractTypes Type { get; set; }
    }
}
