namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// Users.Email (TalleRex.EnterpriseServer.DataBase: stored encrypted, read through dbo.CYNEDEXDecryptString like FirstName), which PtoService's
    /// letters are sent to.
    /// </summary>
    public partial class UsersEntity
    {
        public string Email { get; set; }
    }
}
