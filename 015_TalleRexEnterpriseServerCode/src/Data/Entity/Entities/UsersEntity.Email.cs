namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// Users.Email (018: stored encrypted, read through dbo.CYNEDEXDecryptString like FirstName), which PtoService's
    /// letters are sent to.
    /// </summary>
    public partial class UsersEntity
    {
        public string Email { get; set; }
    }
}
