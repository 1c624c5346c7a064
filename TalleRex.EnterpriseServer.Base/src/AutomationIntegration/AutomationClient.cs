/*
 * Describes an automation connector client: its credentials, provider, active flag and redirect
 * URIs. ClientSecret carries the SecretField attribute, and ClientSecretExists is kept as a
 * separate flag beside it.
 */
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.AutomationIntegration
{
    public class AutomationClient
    {
        public int Id { get; set; }
        public string ClientId { get; set; }

        [Common.SecretField]
        public string ClientSecret { get; set; }

        public bool ClientSecretExists { get; set; }
        public AutomationConnectorProvider Provider { get; set; }
        public bool IsActive { get; set; }
        public List<AutomationClientRedirectUri> RedirectUris { get; set; }
    }

    public class AutomationClientRedirectUri
    {
        public int Id { get; set; }
        /// <summary>
        /// An int, unlike the string ClientId on AutomationClient.
        /// </summary>
        public int ClientId { get; set; }
        public string RedirectUri { get; set; }
    }
}
