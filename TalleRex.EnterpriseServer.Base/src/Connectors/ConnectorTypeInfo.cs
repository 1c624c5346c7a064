/*
 * Describes one connector type: its settings and credential fields, and how it labels and requires
 * the connection-level external org id.
 */
using TalleRex.EnterpriseServer.Base.Common;

using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.Connectors
{
    public class ConnectorTypeInfo
    {
        public string ConnectorKey { get; set; } = string.Empty;
        public string DisplayName { get; set; } = string.Empty;
        /// <summary>
        /// A plain integer, like EffectiveCapabilities on a connection.
        /// </summary>
        public int Capabilities { get; set; }
        public List<ConnectorSettingDescriptorInfo> Settings { get; set; } = [];
        /// <summary>
        /// Connection-level external org identifier (e.g. Azure Tenant ID).
        /// </summary>
        public string ExternalOrgIdLabel { get; set; }
        public string ExternalOrgIdHelpText { get; set; }
        /// <summary>
        /// ExternalOrgIdRequired and ExternalOrgIdSupported are separate flags, and nothing here
        /// ties one to the other.
        /// </summary>
        public bool ExternalOrgIdRequired { get; set; }
        public bool ExternalOrgIdSupported { get; set; }
        public List<ConnectorCredentialDescriptorInfo> Credentials { get; set; } = [];
    }
}
