// EsMapper maps PeerRole to PeerRoleTiny by name.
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
