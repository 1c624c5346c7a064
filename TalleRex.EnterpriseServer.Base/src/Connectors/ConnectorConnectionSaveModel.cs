/*
 * The fields an admin submits to create or update a connector connection, including new secret
 * values or a request to clear them.
 */
using TalleRex.EnterpriseServer.Base.Common;

using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.Connectors
{
    public class ConnectorConnectionSaveModel
    {
        public int Id { get; set; }
        public int OrgItemId { get; set; }
        public string ConnectorKey { get; set; } = string.Empty;
        public string DisplayName { get; set; } = string.Empty;
        public string ExternalOrgId { get; set; }
        public bool IsEnabled { get; set; }
        /// <summary>
        /// Unlike the fields above it, Settings and Secret have no initializer, so they stay null
        /// unless the caller sets them.
        /// </summary>
        public Dictionary<string, string> Settings { get; set; }
        public string EntraAccessGroupId { get; set; }
        public Dictionary<string, string> Secret { get; set; }
        public bool ClearSecret { get; set; }
    }
}
