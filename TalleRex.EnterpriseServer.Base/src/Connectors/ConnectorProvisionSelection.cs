/*
 * A connection id paired with the list of SKUs chosen on it; the list starts empty.
 */
using TalleRex.EnterpriseServer.Base.Common;

using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.Connectors
{
    public class ConnectorProvisionSelection
    {
        public int ConnectionId { get; set; }
        public List<string> Skus { get; set; } = new();
    }
}
