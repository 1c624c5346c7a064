using System;
using System.Collections.Generic;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD
{
    /// <summary>
    /// The Entra application that reads Teams presence for a PBX: its ids, its secret and when it
    /// expires, whether it holds the permissions it needs, and the provider's diagnostic lines.
    /// </summary>
    [Serializable]
    public class TeamsPresenceAppInfo
    {
        public string AzureTenantId { get; set; }

        public string ApplicationClientId { get; set; }

        public string DisplayName { get; set; }

        [Common.SecretField]
        public string ClientSecret { get; set; }

        public DateTime? SecretExpirationUtc { get; set; }

        public List<string> PriorKeyIds { get; set; }

        public bool IsCompliant { get; set; }

        public List<string> MissingPermissions { get; set; }

        public List<string> Diagnostics { get; set; }
    }
}
