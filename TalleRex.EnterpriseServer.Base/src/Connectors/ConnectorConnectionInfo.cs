/*
 * An existing connector connection as shown to admins. It holds the settings, reasons for
 * unsupported settings, and whether a secret is stored without carrying the secret itself.
 */
using TalleRex.EnterpriseServer.Base.Common;

using System;
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.Connectors
{
    public class ConnectorConnectionInfo
    {
        public int Id { get; set; }
        public int OrgItemId { get; set; }
        public string ConnectorKey { get; set; } = string.Empty;
        public string DisplayName { get; set; } = string.Empty;
        public string ExternalOrgId { get; set; }
        public bool IsEnabled { get; set; }
        /// <summary>
        /// Settings and UnsupportedReasons both start empty; a key found in UnsupportedReasons maps
        /// to the reason that setting is unsupported.
        /// </summary>
        public Dictionary<string, string> Settings { get; set; } = [];
        /// <summary>Unsupported settings, keyed by the setting's key with
        /// the reason as value.</summary>
        public Dictionary<string, string> UnsupportedReasons { get; set; } = [];
        public bool SecretExists { get; set; }
        public string EntraAccessGroupId { get; set; }
        public string EntraAccessGroupName { get; set; }
        public DateTimeOffset CreatedAt { get; set; }
        public DateTimeOffset UpdatedAt { get; set; }
        /// <summary>
        /// A plain integer whose meaning is decided by the code that reads it.
        /// </summary>
        public int EffectiveCapabilities { get; set; }
    }
}
