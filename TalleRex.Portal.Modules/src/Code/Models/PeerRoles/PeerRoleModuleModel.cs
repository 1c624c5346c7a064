/*
 * Extends PeerRoleModule with a display name and four flags for the view, edit, delete and create
 * permissions.
 */
using TalleRex.EnterpriseServer;

namespace TalleRex.Portal.Code.Models.PeerRoles
{
    public class PeerRoleModuleModel : PeerRoleModule
    {
        public string DisplayName { get; set; }
        public bool AllowView { get; set; }
        public bool AllowEdit { get; set; }
        public bool AllowDelete { get; set; }
        public bool AllowCreate { get; set; }
    }
}
