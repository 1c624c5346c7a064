using System;
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.Users.PeerRoles
{
    /// <summary>
    /// One page/control a peer role may reach, with its access as an int of RoleAccessType (the PeerRoleModules table).
    /// </summary>
    public class PeerRoleModule
    {
        public int Id { get; set; }
        public int PeerRoleId { get; set; }
        public string Page { get; set; }
        public string Control { get; set; }
        public int AccessType { get; set; }
        /// <summary>The key the portal's peer-role rules match by: "Page", or "Page.Control" for a control of it.</summary>
        public string PageControlName => string.IsNullOrEmpty(Control) ? Page : Page + "." + Control;
    }
}
