using System;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices
{
    /// <summary>
    /// An object of the tenant (a user, group or resource) that still uses a domain, so the domain
    /// cannot be removed yet.
    /// </summary>
    [Serializable]
    public class O365DomainDependencyInfo
    {
        public string Id { get; set; }

        public string Type { get; set; }

        public string DisplayName { get; set; }

        public string EmailOrUpn { get; set; }
    }
}
