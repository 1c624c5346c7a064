/*
 * Groups PeerRoleModuleModel entries under one display name, with a one-column layout flag. The
 * constructor starts Modules as an empty list, so callers can add to it directly.
 */
using System.Collections.Generic;

namespace TalleRex.Portal.Code.Models.PeerRoles
{
    public class PeerRoleModuleGroupModel
    {
        public PeerRoleModuleGroupModel()
        {
            Modules = new List<PeerRoleModuleModel>();
        }
        public string DisplayName { get; set; }
        public bool IsOneColumn { get; set; }
        public List<PeerRoleModuleModel> Modules { get; set; }
    }
}
