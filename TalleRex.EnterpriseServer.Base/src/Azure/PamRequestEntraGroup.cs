/*
 * Links one group id to a request by PamRequestId, keeping a copy of its display name, its
 * authentication flag and an optional end time.
 */
using System;

namespace TalleRex.EnterpriseServer.Base.Azure
{
    public class PamRequestEntraGroup
    {
        public int Id { get; set; }
        public int PamRequestId { get; set; }
        public string GroupId { get; set; }
        public string DisplayNameHistory { get; set; }
        public bool RequiredAuthenticationHistory { get; set; }

        public DateTimeOffset? EndDateTime { get; set; }
    }
}
