// Read-only membership state of one Entra user in one Access Group.

using System;

using TalleRex.EnterpriseServer.Base.Common;

namespace TalleRex.EnterpriseServer.Base.Connectors
{
    public class ConnectorUserAccessGroupStatusInfo
    {
        /// <summary>
        /// Reports membership for one user in one group through one connection.
        /// </summary>
        public int ConnectionId { get; set; }
        public string ConnectionName { get; set; } = string.Empty;
        public string ConnectorKey { get; set; } = string.Empty;
        public string GroupId { get; set; } = string.Empty;
        public string GroupName { get; set; } = string.Empty;
        /// <summary>
        /// Membership answer; null when it could not be determined.
        /// </summary>
        public bool? IsMember { get; set; }
        /// <summary>
        /// The group status is kept apart from IsMember, so a group's state can be reported even
        /// when membership is unknown.
        /// </summary>
        public ConnectorAccessGroupStatus GroupStatus { get; set; }
        /// <summary>
        /// The time of the reading, which is null when none was taken.
        /// </summary>
        public DateTimeOffset? AsOf { get; set; }
    }
}
