// Read-only view of a connector's SAML SSO state for an org: the federation
// configuration the connector carries, its pinned certificate, and a health
// verdict.

using System;
using System.Collections.Generic;

using TalleRex.EnterpriseServer.Base.Common;

namespace TalleRex.EnterpriseServer.Base.Connectors
{
    /// <summary>Read-only diagnosis of one connector's SAML SSO state.</summary>
    public class ConnectorSsoInfo
    {
        /// <summary>
        /// Identifies the connection that this diagnosis applies to.
        /// </summary>
        public int ConnectionId { get; set; }
        public string ConnectionName { get; set; } = string.Empty;
        public string ConnectorKey { get; set; } = string.Empty;
        public List<string> AppliesTo { get; set; } = new();
        /// <summary>
        /// When IsSupported is false, UnsupportedReason says why, and the federation fields that
        /// follow may be left empty.
        /// </summary>
        public bool IsSupported { get; set; }
        public string UnsupportedReason { get; set; }
        public bool CanProvision { get; set; }
        /// <summary>
        /// Lists whatever bypasses the SSO. It starts empty rather than null.
        /// </summary>
        public List<string> BypassedBy { get; set; } = new();
        public string Protocol { get; set; }
        public string DisplayName { get; set; }
        public string IdentityProviderEntityId { get; set; }
        public string SignInUrl { get; set; }
        public string CertificateSubject { get; set; }
        public string CertificateThumbprint { get; set; }
        /// <summary>
        /// The expiry is a DateTime rather than a DateTimeOffset, unlike LastCheckedAt.
        /// DaysUntilExpiry counts the days left, so one expiring ten days after the check gives 10.
        /// </summary>
        public DateTime? CertificateExpiresAt { get; set; }
        public int? DaysUntilExpiry { get; set; }
        /// <summary>
        /// Health is a plain integer holding the verdict, and its meaning is defined elsewhere.
        /// </summary>
        public int Health { get; set; }
        public DateTimeOffset? LastCheckedAt { get; set; }
        public string ErrorMessage { get; set; }
        /// <summary>
        /// Findings are notes from the health check, and the list starts empty.
        /// </summary>
        public List<string> Findings { get; set; } = new();
    }

    /// <summary>
    /// Admin-form model for provisioning SAML SSO on a connector.
    /// </summary>
    public class ConnectorSsoProvisionModel
    {
        /// <summary>
        /// Targets one connection within one organization item.
        /// </summary>
        public int OrgItemId { get; set; }
        public int ConnectionId { get; set; }
        public string DisplayName { get; set; } = string.Empty;
        public string IdentityProviderEntityId { get; set; } = string.Empty;
        public string SignInUrl { get; set; } = string.Empty;
        /// <summary>
        /// SignOutUrl is optional, while the entity id and sign-in url default to empty strings.
        /// </summary>
        public string SignOutUrl { get; set; }
    }
}
