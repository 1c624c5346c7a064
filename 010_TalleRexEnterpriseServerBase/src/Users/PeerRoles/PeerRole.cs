// PeerRole copied from 038_TalleRex/src/EnterpriseServer/Data/PeerRole.cs (columns only, namespace as 015/021 name it);
// PeerRoleTiny/PeerRoleViewTiny written from their callers (015 EsMapper.14 maps PeerRole to PeerRoleTiny by name).
namespace TalleRex.EnterpriseServer.Base.Users.PeerRoles
{
    public class PeerRole
    {
        public int Id { get; set; }
        public int OwnerUserId { get; set; }
        public string Name { get; set; }
        public bool Inheritable { get; set; }
    }

    public class PeerRoleTiny
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }

    public class PeerRoleViewTiny
    {
        public int Id { get; set; }
        public int OwnerUserId { get; set; }
        public string Name { get; set; }
        public bool Inheritable { get; set; }
    }
}
