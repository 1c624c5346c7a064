namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    // Users columns UserController writes outside the UpdateUser procedure.
    public partial class UsersEntity
    {
        public bool? MfaPassed { get; set; }
        public string PAMIdentity { get; set; }
    }
}
