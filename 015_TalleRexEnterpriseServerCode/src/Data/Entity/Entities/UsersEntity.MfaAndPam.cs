namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    // Users columns UserController writes outside the UpdateUser procedure (helper USER).
    public partial class UsersEntity
    {
        public bool? MfaPassed { get; set; }
        public string PAMIdentity { get; set; }
    }
}
