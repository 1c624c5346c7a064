using System;
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.Users.PeerRoles
{
    /// <summary>
    /// One page/control a peer role may reach, with its access as an int of RoleAccessType (the PeerRoleModules table). Written from its callers.
    /// </summary>
    public class PeerRoleModule
    {
        public int Id { get; set; }
        public int PeerRoleId { get; set; }
        public string Page { get; set; }
        public string Control { get; set; }
        public int AccessType { get; set; }
    }
}
